/*
 * Holds one name and value pair, each string kept in a TextBuffer that is written through V() and
 * read through k(), and Clone makes a shallow MemberwiseClone copy.
 */
using System;

namespace ShippingRates {
	
  internal sealed class FormField : ICloneable {
    protected TextBuffer name = new TextBuffer();
    protected TextBuffer value = new TextBuffer();
    public FormField() {
    }
    public String GetName() {
      return name.k();
    }
    public void SetName(String name) {
      this.name.V(name);
    }
    public String GetValue() {
      return value.k();
    }
    public void SetValue(String value) {
      this.value.V(value);
    }
    public object Clone() {
      return MemberwiseClone();
    }
  }

}
