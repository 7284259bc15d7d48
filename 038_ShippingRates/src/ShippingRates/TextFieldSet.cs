using System;

namespace ShippingRates {
/// <summary>
/// Holds four independent text fields.
/// </summary>
internal  sealed class TextFieldSet:ICloneable {
private TextBuffer primaryText=new TextBuffer();
private TextBuffer secondaryText=new TextBuffer();
private TextBuffer tertiaryText=new TextBuffer();
private TextBuffer quaternaryText=new TextBuffer();
public TextFieldSet() {
}
public String GetPrimaryText() {
return primaryText.k();
}
public String GetSecondaryText() {
return secondaryText.k();
}
public String GetTertiaryText() {
return tertiaryText.k();
}
public String GetQuaternaryText() {
return quaternaryText.k();
}
public void SetPrimaryText(String value) {
primaryText.V(value);
}
public void SetSecondaryText(String value) {
secondaryText.V(value);
}
public void SetTertiaryText(String value) {
tertiaryText.V(value);
}
public void SetQuaternaryText(String value) {
quaternaryText.V(value);
}
public void ClearAll() {
primaryText.l();
secondaryText.l();
tertiaryText.l();
quaternaryText.l();
}
/// <summary>
/// Returns a shallow copy: the clone shares the same TextBuffer instances, so a setter on either
/// object changes both.
/// </summary>
public Object Clone() {
return MemberwiseClone();
}
}
}
