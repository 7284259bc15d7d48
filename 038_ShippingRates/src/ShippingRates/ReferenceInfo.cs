/*
 * Holds one reference entry: text and description strings in TextBuffers and two integer codes,
 * and Clone makes a shallow MemberwiseClone copy.
 */
using System;

namespace ShippingRates {
	
  internal sealed class ReferenceInfo : ICloneable {
		
    protected TextBuffer text = new TextBuffer();

    protected TextBuffer description = new TextBuffer();

    /// <summary>
    /// referenceType and labelPosition start at 0 by language default, and their setters store any
    /// int without a check.
    /// </summary>
    protected int referenceType;

    protected int labelPosition;

    public ReferenceInfo() {
    }

    public String GetText() {
      return text.k();
    }

    public String GetDescription() {
      return description.k();
    }

    public int GetReferenceType() {
      return referenceType;
    }

    public int GetLabelPosition() {
      return labelPosition;
    }

    public void SetText(String value) {
      text.V(value);
    }

    public void SetReferenceType(int value) {
      referenceType = value;
    }

    public void SetDescription(String value) {
      description.V(value);
    }

    public void SetLabelPosition(int value) {
      labelPosition = value;
    }

    public object Clone() {
      return MemberwiseClone();
    }

  }

}
