/*
 * Stores thirty-six text values, six integers and a growing list of DocumentHeader records, each
 * reached through its own getter and setter. Text goes in through V() and comes out through k() on
 * a TextBuffer kept for that one value, while the integers are plain fields. AddHeader wraps four
 * strings in a new DocumentHeader and appends it to headers, and the index-based header getters
 * cast items back to read one string each. Reset calls l() on every text buffer, zeroes the
 * integers and calls Clear on the list, and Clone gives a shallow copy.
 */
using System;

namespace ShippingRates {
	
  internal sealed class AddOnInfo : ICloneable {

    /// <summary>
    /// Six plain integers with no range rule: the setters store any int as given, and the
    /// constructor and Reset set them to 0.
    /// </summary>
    protected int numericField1;
    protected int numericField2;
    protected int numericField3;
    protected int numericField4;
    protected int numericField5;
    protected int numericField6;
    /// <summary>
    /// List of DocumentHeader records. Only AddHeader adds to it and only Reset calls Clear on it,
    /// and the field itself is never reassigned after construction.
    /// </summary>
    protected ItemList headers = new ItemList();

    /// <summary>
    /// Thirty-six text slots follow, each in its own TextBuffer created here and never replaced
    /// later. Each one has exactly one getter and one setter, and Reset calls l() on all of them.
    /// </summary>
    protected TextBuffer textField01 = new TextBuffer();

    protected TextBuffer textField02 = new TextBuffer();

    protected TextBuffer textField03 = new TextBuffer();

    protected TextBuffer textField04 = new TextBuffer();

    protected TextBuffer textField05 = new TextBuffer();

    protected TextBuffer textField06 = new TextBuffer();

    protected TextBuffer textField07 = new TextBuffer();

    protected TextBuffer textField08 = new TextBuffer();

    protected TextBuffer textField09 = new TextBuffer();

    protected TextBuffer textField10 = new TextBuffer();

    protected TextBuffer textField11 = new TextBuffer();

    protected TextBuffer textField12 = new TextBuffer();

    protected TextBuffer textField13 = new TextBuffer();

    protected TextBuffer textField14 = new TextBuffer();

    protected TextBuffer textField15 = new TextBuffer();

    protected TextBuffer textField16 = new TextBuffer();

    protected TextBuffer textField17 = new TextBuffer();

    protected TextBuffer textField18 = new TextBuffer();

    protected TextBuffer textField19 = new TextBuffer();

    protected TextBuffer textField20 = new TextBuffer();

    protected TextBuffer textField21 = new TextBuffer();

    protected TextBuffer textField22 = new TextBuffer();

    protected TextBuffer textField23 = new TextBuffer();

    protected TextBuffer textField24 = new TextBuffer();

    protected TextBuffer textField25 = new TextBuffer();

    protected TextBuffer textField26 = new TextBuffer();

    protected TextBuffer textField27 = new TextBuffer();

    protected TextBuffer textField28 = new TextBuffer();

    protected TextBuffer textField29 = new TextBuffer();

    protected TextBuffer textField30 = new TextBuffer();

    protected TextBuffer textField31 = new TextBuffer();

    protected TextBuffer textField32 = new TextBuffer();

    protected TextBuffer textField33 = new TextBuffer();

    protected TextBuffer textField34 = new TextBuffer();

    protected TextBuffer textField35 = new TextBuffer();

    protected TextBuffer textField36 = new TextBuffer();
    /// <summary>
    /// Sets all six integers to 0, which the language already gives new int fields. The text
    /// buffers and the header list are already built by their field initializers before this body
    /// runs.
    /// </summary>
    public AddOnInfo() {
      numericField6 = numericField5 = numericField4 = numericField3 = numericField2 = numericField1 = 0;
    }

    /// <summary>
    /// Every text getter in this class returns what k() yields on its own buffer and reads no other
    /// field. The text getters are interleaved with the integer getters but share no state with
    /// them.
    /// </summary>
    public String GetTextField01() {
      return textField01.k();
    }

    public String GetTextField02() {
      return textField02.k();
    }

    public String GetTextField03() {
      return textField03.k();
    }

    public String GetTextField04() {
      return textField04.k();
    }

    public String GetTextField05() {
      return textField05.k();
    }

    /// <summary>
    /// Integer getters return the stored field directly, so a value that was never set reads 0.
    /// </summary>
    public int GetNumericField1() {
      return numericField1;
    }

    public int GetNumericField2() {
      return numericField2;
    }

    public String GetTextField06() {
      return textField06.k();
    }

    public String GetTextField07() {
      return textField07.k();
    }

    public int GetNumericField3() {
      return numericField3;
    }

    public String GetTextField08() {
      return textField08.k();
    }

    public String GetTextField09() {
      return textField09.k();
    }

    public String GetTextField10() {
      return textField10.k();
    }

    public String GetTextField11() {
      return textField11.k();
    }

    public String GetTextField12() {
      return textField12.k();
    }

    public int GetNumericField4() {
      return numericField4;
    }

    public String GetTextField13() {
      return textField13.k();
    }

    public String GetTextField14() {
      return textField14.k();
    }

    public String GetTextField15() {
      return textField15.k();
    }

    public String GetTextField16() {
      return textField16.k();
    }

    public String GetTextField17() {
      return textField17.k();
    }

    public String GetTextField18() {
      return textField18.k();
    }

    public String GetTextField19() {
      return textField19.k();
    }

    public String GetTextField20() {
      return textField20.k();
    }

    public String GetTextField21() {
      return textField21.k();
    }

    public String GetTextField22() {
      return textField22.k();
    }

    public String GetTextField23() {
      return textField23.k();
    }

    public String GetTextField24() {
      return textField24.k();
    }

    public int GetNumericField5() {
      return numericField5;
    }

    public int GetNumericField6() {
      return numericField6;
    }

    public String GetTextField25() {
      return textField25.k();
    }

    public String GetTextField26() {
      return textField26.k();
    }

    public String GetTextField27() {
      return textField27.k();
    }

    public String GetTextField28() {
      return textField28.k();
    }

    public String GetTextField29() {
      return textField29.k();
    }

    public String GetTextField30() {
      return textField30.k();
    }

    public String GetTextField31() {
      return textField31.k();
    }

    public String GetTextField32() {
      return textField32.k();
    }

    public String GetTextField33() {
      return textField33.k();
    }

    public String GetTextField34() {
      return textField34.k();
    }

    public String GetTextField35() {
      return textField35.k();
    }

    public String GetTextField36() {
      return textField36.k();
    }

    /// <summary>
    /// Reports headers.r(). The four indexed getters below take an index into the same list.
    /// </summary>
    public int GetHeaderCount() {
      return headers.r();
    }

    /// <summary>
    /// Fetches the item with C(index) and casts it to DocumentHeader. Only AddHeader puts items
    /// into this list, and it always adds a DocumentHeader, so the cast matches what was stored.
    /// </summary>
    public String GetSedHeader(int index) {
      DocumentHeader header = (DocumentHeader) headers.C(index);
      return header.GetSedHeader();
    }

    /// <summary>
    /// Does the same lookup as GetSedHeader but reads the transport value. Calling all four indexed
    /// getters with one index reads the four strings of one record.
    /// </summary>
    public String GetTransportHeader(int index) {
      DocumentHeader header = (DocumentHeader) headers.C(index);
      return header.GetTransportHeader();
    }

    public String GetContainerHeader(int index) {
      DocumentHeader header = (DocumentHeader) headers.C(index);
      return header.GetContainerHeader();
    }

    public String GetAesHeader(int index) {
      DocumentHeader header = (DocumentHeader) headers.C(index);
      return header.GetAesHeader();
    }

    /// <summary>
    /// Every text setter hands its argument to V() on its own buffer with no check here, so null or
    /// empty strings reach V() unchanged.
    /// </summary>
    public void SetTextField01(string value) {
      textField01.V(value);
    }

    public void SetTextField02(string value) {
      textField02.V(value);
    }

    public void SetTextField03(string value) {
      textField03.V(value);
    }

    public void SetTextField04(string value) {
      textField04.V(value);
    }

    public void SetTextField05(string value) {
      textField05.V(value);
    }

    /// <summary>
    /// Integer setters accept any int, negative values included; nothing in this class checks the
    /// range.
    /// </summary>
    public void SetNumericField1(int value) {
      this.numericField1 = value;
    }

    public void SetNumericField2(int value) {
      this.numericField2 = value;
    }

    public void SetTextField06(string value) {
      textField06.V(value);
    }

    public void SetTextField07(string value) {
      textField07.V(value);
    }

    public void SetNumericField3(int value) {
      this.numericField3 = value;
    }

    public void SetTextField08(string value) {
      textField08.V(value);
    }

    public void SetTextField09(string value) {
      textField09.V(value);
    }

    public void SetTextField10(string value) {
      textField10.V(value);
    }

    public void SetTextField11(string value) {
      textField11.V(value);
    }

    public void SetTextField12(string value) {
      textField12.V(value);
    }

    public void SetNumericField4(int value) {
      this.numericField4 = value;
    }

    public void SetTextField13(string value) {
      textField13.V(value);
    }

    public void SetTextField14(string value) {
      textField14.V(value);
    }

    public void SetTextField15(string value) {
      textField15.V(value);
    }

    public void SetTextField16(string value) {
      textField16.V(value);
    }

    public void SetTextField17(string value) {
      textField17.V(value);
    }

    public void SetTextField18(string value) {
      textField18.V(value);
    }

    public void SetTextField19(string value) {
      textField19.V(value);
    }

    public void SetTextField20(string value) {
      textField20.V(value);
    }

    public void SetTextField21(string value) {
      textField21.V(value);
    }

    public void SetTextField22(string value) {
      textField22.V(value);
    }

    public void SetTextField23(string value) {
      textField23.V(value);
    }

    public void SetTextField24(string value) {
      textField24.V(value);
    }

    public void SetNumericField5(int value) {
      this.numericField5 = value;
    }

    public void SetNumericField6(int value) {
      this.numericField6 = value;
    }

    public void SetTextField25(String value) {
      textField25.V(value);
    }

    public void SetTextField26(String value) {
      textField26.V(value);
    }

    public void SetTextField27(string value) {
      textField27.V(value);
    }

    public void SetTextField28(string value) {
      textField28.V(value);
    }

    public void SetTextField29(string value) {
      textField29.V(value);
    }

    public void SetTextField30(string value) {
      textField30.V(value);
    }

    public void SetTextField31(string value) {
      textField31.V(value);
    }

    public void SetTextField32(string value) {
      textField32.V(value);
    }

    public void SetTextField33(string value) {
      textField33.V(value);
    }

    public void SetTextField34(string value) {
      textField34.V(value);
    }

    public void SetTextField35(string value) {
      textField35.V(value);
    }

    public void SetTextField36(string value) {
      textField36.V(value);
    }

    /// <summary>
    /// Builds a fresh DocumentHeader on each call and appends it, so two calls with equal arguments
    /// add two records. The parameter order is container, transport, sedHeader, aesHeader, which
    /// differs from the getter order above; swapping two arguments files the strings under the
    /// wrong getters.
    /// </summary>
    public void AddHeader(string containerHeader, string transportHeader, string sedHeader, string aesHeader) {
      DocumentHeader header = new DocumentHeader();
      header.SetContainerHeader(containerHeader);
      header.SetTransportHeader(transportHeader);
      header.SetSedHeader(sedHeader);
      header.SetAesHeader(aesHeader);
      this.headers.Add((object)header);
    }

    /// <summary>
    /// Touches every field except the header list object itself: l() on all thirty-six buffers, 0
    /// for the six integers, and Clear on headers. Afterward the integers read 0, just as in a new
    /// instance.
    /// </summary>
    public void Reset() {
      textField01.l();
      textField02.l();
      textField03.l();
      textField04.l();
      this.textField05.l();
      // The integers are zeroed between the buffer calls. Moving this line changes nothing,
      // because no call in Reset reads them.
      numericField6 = numericField5 = numericField4 = numericField3 = numericField2 = numericField1 = 0;
      textField06.l();
      textField07.l();
      textField08.l();
      textField09.l();
      textField10.l();
      textField11.l();
      textField12.l();
      textField13.l();
      textField14.l();
      textField15.l();
      textField16.l();
      textField17.l();
      textField18.l();
      textField19.l();
      textField20.l();
      textField21.l();
      textField22.l();
      textField23.l();
      textField24.l();
      textField25.l();
      textField26.l();
      textField27.l();
      textField28.l();
      textField29.l();
      textField30.l();
      textField31.l();
      textField32.l();
      textField33.l();
      textField34.l();
      textField35.l();
      textField36.l();
      // The list object is kept, so an AddHeader call after Reset appends to this same list.
      headers.Clear();
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy that copies every field as it stands. Each
    /// reference-type field of the clone, meaning the buffers and the header list if those types
    /// are classes, therefore points at the same object as in the original.
    /// </summary>
    public object Clone() {
      return MemberwiseClone();
    }

  }

}
