/*
 * Holds everything about one parcel: dimensions and weight, the charges returned for it, label and
 * document images, tracking status and twenty-six extra detail strings. Most strings live in
 * TextBuffers written with V() and read with k(). Image buffers are written with V() and then P()
 * unless a caller passes convert as false, and they are read back as bytes with i(). Every
 * constructor with arguments forwards to the sixteen-argument one. Dimensions exist both as ints
 * and as text, and the Get...Value methods prefer the text form.
 */
using System;

namespace ShippingRates {
	
  internal sealed class Package : ICloneable {
		
    protected TextBuffer packageId = new TextBuffer();
    protected TextBuffer reference = new TextBuffer();
    protected TextBuffer description = new TextBuffer();
    protected TextBuffer declaredValue = new TextBuffer();
    /// <summary>
    /// This buffer is public, so callers can reach it directly. SetLabelImage writes it, and
    /// GetLabelImage returns its i() bytes.
    /// </summary>
    public TextBuffer LabelImage = new TextBuffer();
    protected TextBuffer trackingNumber = new TextBuffer();
    protected TextBuffer baseCharge = new TextBuffer();
    protected TextBuffer insuredValue = new TextBuffer();
    protected TextBuffer netCharge = new TextBuffer();
    protected TextBuffer totalDiscount = new TextBuffer();
    protected TextBuffer contents = new TextBuffer();
    public TextBuffer SecondaryImage = new TextBuffer();
    protected TextBuffer serviceCode = new TextBuffer();
    protected TextBuffer surcharge = new TextBuffer();
    public TextBuffer DocumentImage = new TextBuffer();
    public TextBuffer EncodedData = new TextBuffer();
    /// <summary>
    /// Holds the entries added through AddDocumentImage. GetDocumentImage copies the entry picked
    /// by selectedImageIndex into DocumentImage.
    /// </summary>
    protected DelimitedParts documentImages = new DelimitedParts();
    protected TextBuffer groupId = new TextBuffer();
    protected TextBuffer status = new TextBuffer();
    protected TextBuffer deliveryDate = new TextBuffer();
    protected TextBuffer signedBy = new TextBuffer();
    protected TextBuffer dimensionUnit = new TextBuffer();
    protected TextBuffer weight = new TextBuffer();
    protected TextBuffer size = new TextBuffer();
    protected TextBuffer widthText = new TextBuffer();
    protected TextBuffer lengthText = new TextBuffer();
    protected TextBuffer heightText = new TextBuffer();
    protected TextBuffer girthText = new TextBuffer();
    /// <summary>
    /// One buffer is shared by GetGirthValue, GetHeightValue, GetLengthValue and GetWidthValue to
    /// build their fallback result, and each of them calls l() on it before use.
    /// </summary>
    protected TextBuffer scratch = new TextBuffer();
    /// <summary>
    /// extraDetail01 to extraDetail26 and the two indicators are protected internal. Other code in
    /// the assembly may assign them directly as well as through the setters.
    /// </summary>
    protected internal TextBuffer extraDetail01 = new TextBuffer();
    protected internal TextBuffer extraDetail02 = new TextBuffer();
    protected internal TextBuffer extraDetail03 = new TextBuffer();
    protected internal TextBuffer extraDetail04 = new TextBuffer();
    protected internal TextBuffer extraDetail05 = new TextBuffer();
    protected internal TextBuffer extraDetail06 = new TextBuffer();
    protected internal TextBuffer extraDetail07 = new TextBuffer();
    protected internal TextBuffer extraDetail08 = new TextBuffer();
    protected internal TextBuffer extraDetail09 = new TextBuffer();
    protected internal TextBuffer extraDetail10 = new TextBuffer();
    protected internal TextBuffer extraDetail11 = new TextBuffer();
    protected internal TextBuffer extraDetail12 = new TextBuffer();
    protected internal TextBuffer extraDetail13 = new TextBuffer();
    protected internal TextBuffer extraDetail14 = new TextBuffer();
    protected internal TextBuffer extraDetail15 = new TextBuffer();
    protected internal TextBuffer extraDetail16 = new TextBuffer();
    protected internal TextBuffer extraDetail17 = new TextBuffer();
    protected internal TextBuffer extraDetail18 = new TextBuffer();
    protected internal TextBuffer extraDetail19 = new TextBuffer();
    protected internal TextBuffer extraDetail20 = new TextBuffer();
    protected internal TextBuffer extraDetail21 = new TextBuffer();
    protected internal TextBuffer extraDetail22 = new TextBuffer();
    protected internal TextBuffer extraDetail23 = new TextBuffer();
    protected internal TextBuffer extraDetail24 = new TextBuffer();
    protected internal TextBuffer extraDetail25 = new TextBuffer();
    /// <summary>
    /// Both indicator flags start false and have plain getters and setters with no other effect.
    /// </summary>
    protected internal bool primaryIndicator = false;
    protected internal bool secondaryIndicator = false;
    protected internal TextBuffer extraDetail26 = new TextBuffer();

    /// <summary>
    /// No constructor sets sequenceNumber, so it reads 0 until SetSequenceNumber or a direct
    /// assignment changes it.
    /// </summary>
    protected internal int sequenceNumber;
    protected int codType = 0;
    protected int girth;
    protected int height;
    protected int length;
    protected int packagingType;
    /// <summary>
    /// specialServices is a long. The overloads that take an int widen it when they pass it to the
    /// full constructor.
    /// </summary>
    protected long specialServices;
    protected bool nonStandard = false;
    /// <summary>
    /// Bit set read by HasOption1 to HasOption5, with one bit per method.
    /// </summary>
    protected int optionFlags;
    protected int labelType;
    protected int signatureType;
    protected int sizeCategory = 0;
    protected int width = 0;
    protected int quantity;
    /// <summary>
    /// Starts at 0 and is not checked when set; it is checked only when GetDocumentImage uses it.
    /// </summary>
    protected int selectedImageIndex = 0;
    protected int partyType = 0;
    protected int contentPlacement = 0;

    /// <summary>
    /// Sets weight to "0.0", quantity to 1 and the numeric fields it names to 0. The other text
    /// buffers keep what their field initializers built, and nothing here calls V() on them.
    /// </summary>
    public Package( ) {
      codType = 0;
      packagingType = 0;
      weight.V("0.0");
      signatureType = 0;
      width = sizeCategory = length = height = girth = 0;
      specialServices = 0;
      nonStandard = false;
      optionFlags = 0;
      labelType = 0;
      quantity = 1;
      selectedImageIndex = 0;
      this.partyType = 0;
      contentPlacement = 0;
    }

    /// <summary>
    /// Each shorter constructor forwards to the sixteen-argument one. It passes "" for missing
    /// strings, 0 or 0L for missing numbers, false for nonStandard, and "0.0" for weight when
    /// weight is not a parameter.
    /// </summary>
    public Package(int packagingType, String weight)
      : this(packagingType, weight, 0, 0, 0, "", "", 0L, "", false, "", 0, "", 0, "", "") {
    }

    /// <summary>
    /// Here three ints mean length, width and height, with packaging type 0. The four-int overload
    /// below puts packaging type first, so Package(2, 3, 4) and Package(1, 2, 3, 4) both set length
    /// to 2, taken from different positions.
    /// </summary>
    public Package(int length, int width, int height)
      : this(0, "0.0", length, width, height, "", "", 0L, "", false, "", 0, "", 0, "", "") {
    }

    public Package(int packagingType, int length, int width, int height)
      : this(packagingType, "0.0", length, width, height, "", "", 0L, "", false, "", 0, "", 0, "", "") {
    }

    public Package(int packagingType, String weight, int length, int width, int height)
      : this(packagingType, weight, length, width, height, "", "", 0L, "", false, "", 0, "", 0, "", "") {
    }

    public Package(int packagingType, String weight, int length, int width, int height, int specialServices, String insuredValue, String description, int codType, int signatureType)
      : this(packagingType, weight, length, width, height, "", "", specialServices, insuredValue, false, description, codType, "", signatureType, "", "") {
    }

    /// <summary>
    /// This overload and the next one take nonStandard instead of codType and pass codType as 0.
    /// </summary>
    public Package(String weight, int length, int width, int height, int specialServices, String insuredValue, String description, bool nonStandard, int signatureType)
      : this(0, weight, length, width, height, "", "", specialServices, insuredValue, nonStandard, description, 0, "", signatureType, "", "") {
    }
	
    public Package(String weight, int length, int width, int height, String trackingNumber, String contents, int specialServices, String insuredValue, String description, bool nonStandard, int signatureType, String groupId, String declaredValue)
      : this(0, weight, length, width, height, trackingNumber, contents, specialServices, insuredValue, nonStandard, description, 0, declaredValue, signatureType, groupId, "") {
    }

    public Package(int packagingType, String weight, int length, int width, int height, String trackingNumber, String contents, int specialServices, String insuredValue, String description, int codType, int signatureType, String groupId, String serviceCode)
      : this(packagingType, weight, length, width, height, trackingNumber, contents, specialServices, insuredValue, false, description, codType, "", signatureType, groupId, serviceCode) {
    }

    /// <summary>
    /// Full constructor: copies each argument into its field or buffer, sets quantity to 1, and
    /// sets girth, sizeCategory, optionFlags, labelType, selectedImageIndex, partyType and
    /// contentPlacement to 0. Girth and size category cannot be passed in here and need their
    /// setters.
    /// </summary>
    public Package(int packagingType, String weight, int length, int width, int height, String trackingNumber, String contents, long specialServices, String insuredValue, bool nonStandard, String description, int codType, String declaredValue, int signatureType, String groupId, String serviceCode) 
    {
      this.codType = codType;
      this.packagingType = packagingType;
      this.insuredValue.V(insuredValue);
      this.weight.V(weight);
      this.length = length;
      this.width = width;
      this.height = height;
      girth = sizeCategory = 0;
      this.trackingNumber.V(trackingNumber);
      this.contents.V(contents);
      this.specialServices = specialServices;
      this.description.V(description);
      this.nonStandard = nonStandard;
      optionFlags = 0;
      this.signatureType = signatureType;
      this.groupId.V(groupId);
      this.declaredValue.V(declaredValue);
      this.serviceCode.V(serviceCode);
      labelType = 0;
      quantity = 1;
      selectedImageIndex = 0;
      this.partyType = 0;
      contentPlacement = 0;
    }

    public String GetPackageId() {
      return this.packageId.k();
    }
    public String GetReference() {
      return reference.k();
    }
    /// <summary>
    /// GetReference, GetCustomerReference and GetShipmentReference all read the same reference
    /// buffer, and the three matching setters all write it. Setting one therefore changes what all
    /// three return.
    /// </summary>
    public String GetCustomerReference() {
      return reference.k();
    }
    public String GetShipmentReference() {
      return reference.k();
    }
    public String GetDescription() {
      return description.k();
    }
    public String GetDeclaredValue() {
      return declaredValue.k();
    }
    public byte[] GetLabelImage() {
      return LabelImage.i();
    }
    public int GetCodType() {
      return codType;
    }
    public bool IsNonStandard() {
      return nonStandard;
    }
    public int GetOptionFlags() {
      return optionFlags;
    }
    public int GetLabelType() {
      return labelType;
    }
    /// <summary>
    /// Each HasOption method tests one bit of optionFlags: 1, 2, 4, 8 or 16. For optionFlags 5,
    /// HasOption1 and HasOption3 are true and the rest are false; higher bits are kept but not
    /// tested here.
    /// </summary>
    public bool HasOption1() {
      return (optionFlags & 1) != 0;
    }
    public bool HasOption2() {
      return (optionFlags & 2) != 0;
    }
    public bool HasOption3() {
      return (optionFlags & 4) != 0;
    }
    public bool HasOption4() {
      return (optionFlags & 8) != 0;
    }
    public bool HasOption5() {
      return (optionFlags & 16) != 0;
    }
    public String GetTrackingNumber() {
      return trackingNumber.k();
    }
    public int GetGirth() {
      return girth;
    }
    public String GetGirthText() {
      return girthText.k();
    }
    /// <summary>
    /// The text form wins: if girthText.Q() is above zero, its k() is returned. Otherwise scratch
    /// gets l() and, only for a positive girth, l(girth), and then scratch.k() is returned. For
    /// example, with girthText.Q() at 0 and girth 30, scratch gets l() and then l(30); with girth 0
    /// or below, only the first l() runs.
    /// </summary>
    public String GetGirthValue() {
      if (girthText.Q() > 0)
        return girthText.k();
      scratch.l();
      if (girth > 0)
        scratch.l(girth);
      return scratch.k();
    }
    public int GetHeight() {
      return height;
    }
    public String GetHeightText() {
      return heightText.k();
    }
    /// <summary>
    /// Follows the same steps as GetGirthValue, using heightText and height; the length and width
    /// versions below do the same with their own fields.
    /// </summary>
    public String GetHeightValue( ) {
      if (heightText.Q( ) > 0)
        return heightText.k( );
      scratch.l( );
      if (height > 0)
        scratch.l(height);
      return scratch.k( );
    }
    public String GetBaseCharge( ) {
      return baseCharge.k( );
    }
    public String GetInsuredValue( ) {
      return insuredValue.k( );
    }
    public int GetLength() {
      return length;
    }
    public String GetLengthText() {
      return lengthText.k();
    }
    public String GetLengthValue( ) {
      if (lengthText.Q( ) > 0)
        return lengthText.k( );
      scratch.l( );
      if (length > 0)
        scratch.l(length);
      return scratch.k( );
    }
    public String GetNetCharge() {
      return netCharge.k();
    }
    public int GetPackagingType() {
      return packagingType;
    }
    public String GetTotalDiscount() {
      return totalDiscount.k();
    }
    public String GetContents( ) {
      return contents.k( );
    }
    public byte[] GetSecondaryImage() {
      return SecondaryImage.i();
    }
    public String GetServiceCode( ) {
      return serviceCode.k( );
    }
    public String GetSurcharge( ) {
      return surcharge.k( );
    }
    /// <summary>
    /// When documentImages.C() is above zero, DocumentImage first gets l(). Then, if
    /// selectedImageIndex lies from 0 to C() minus 1, DocumentImage takes that entry through o()
    /// and goes through P(). For example, with three entries, index 2 loads entry 2, while index 3
    /// or -1 leaves only the l() call. With no entries, DocumentImage keeps what SetDocumentImage
    /// stored, and the result is DocumentImage.i() in every case.
    /// </summary>
    public byte[] GetDocumentImage( ) {
       if (documentImages.C( ) > 0) {
        DocumentImage.l( );

        if (selectedImageIndex > -1 && selectedImageIndex < documentImages.C( )) {
          DocumentImage.V(documentImages.o(selectedImageIndex));
          DocumentImage.P( );
        }
      }

      return DocumentImage.i( );
    }
    public int GetDocumentImageCount( ) {
      return documentImages.C( );
    }
    public int GetSelectedImageIndex( ) {
      return selectedImageIndex;
    }
    public int GetPartyType() {
      return this.partyType;
    }
    /// <summary>
    /// Only 0 gives "CONSUMER"; every other value, negative values included, gives "LICENSEE".
    /// </summary>
    public String GetPartyTypeName() {
      if (this.partyType == 0)
        return "CONSUMER";
      else
        return "LICENSEE";
    }
    /// <summary>
    /// Values 1 to 3 map to the three names. Both 0 and any value outside 1 to 3 give an empty
    /// string, so the result cannot tell an unset placement from an unknown one.
    /// </summary>
    public String GetContentPlacementName() {
      switch (contentPlacement) {
      case 0:
        return "";
      case 1:
        return "CONTENT_ON_SHIPPING_LABEL_ONLY";
      case 2:
        return "CONTENT_ON_SHIPPING_LABEL_PREFERRED";
      case 3:
        return "CONTENT_ON_SUPPLEMENTAL_LABEL_ONLY";
      default:
        return "";
      }
    }
	
    public String GetEncodedData() {
      return EncodedData.k();
    }
    public String GetGroupId() {
      return groupId.k();
    }
    public String GetStatus() {
      return status.k();
    }
    public int GetSignatureType() {
      return signatureType;
    }
    public int GetSizeCategory() {
      return sizeCategory;
    }
    public long GetSpecialServices() {
      return specialServices;
    }
    public String GetDeliveryDate() {
      return deliveryDate.k();
    }
    public String GetSignedBy() {
      return signedBy.k();
    }
    public String GetDimensionUnit() {
      return dimensionUnit.k();
    }
    public String GetWeight() {
      return weight.k();
    }
    public String GetSize() {
      return size.k();
    }
    public int GetWidth() {
      return width;
    }
    public String GetWidthText() {
      return widthText.k();
    }
    public String GetWidthValue() {
      if (widthText.Q() > 0)
        return widthText.k();
      scratch.l();
      if (width > 0)
        scratch.l(width);
      return scratch.k();
    }
    public int GetQuantity() {
      return quantity;
    }
    public int GetSequenceNumber() {
      return sequenceNumber;
    }
    public String GetExtraDetail01() {
      return extraDetail01.k();
    }
    public String GetExtraDetail02() {
      return extraDetail02.k();
    }
    public String GetExtraDetail03() {
      return extraDetail03.k();
    }
    public String GetExtraDetail04() {
      return extraDetail04.k();
    }
    public String GetExtraDetail05() {
      return extraDetail05.k();
    }
    public String GetExtraDetail06() {
      return extraDetail06.k();
    }
    public String GetExtraDetail07() {
      return extraDetail07.k();
    }
    public String GetExtraDetail08() {
      return extraDetail08.k();
    }
    public String GetExtraDetail09() {
      return extraDetail09.k();
    }
    public String GetExtraDetail10() {
      return extraDetail10.k();
    }
    public String GetExtraDetail11() {
      return extraDetail11.k();
    }
    public String GetExtraDetail12() {
      return extraDetail12.k();
    }
    public String GetExtraDetail13() {
      return extraDetail13.k();
    }
    public String GetExtraDetail14() {
      return extraDetail14.k();
    }
    public String GetExtraDetail15() {
      return extraDetail15.k();
    }
    public String GetExtraDetail16() {
      return extraDetail16.k();
    }
    public String GetExtraDetail17() {
      return extraDetail17.k();
    }
    public String GetExtraDetail18() {
      return extraDetail18.k();
    }
    public String GetExtraDetail19() {
      return extraDetail19.k();
    }
    public String GetExtraDetail20() {
      return extraDetail20.k();
    }
    public String GetExtraDetail21() {
      return extraDetail21.k();
    }
    public String GetExtraDetail22() {
      return extraDetail22.k();
    }
    public String GetExtraDetail23() {
      return extraDetail23.k();
    }
    public String GetExtraDetail24() {
      return extraDetail24.k();
    }
    public String GetExtraDetail25() {
      return extraDetail25.k();
    }
    public bool GetPrimaryIndicator() {
      return primaryIndicator;
    }
    public bool GetSecondaryIndicator() {
      return secondaryIndicator;
    }
    public String GetExtraDetail26() {
      return extraDetail26.k();
    }

    public void SetPackageId(String value) {
      packageId.V(value);
    }
    public void SetReference(String value) {
      reference.V(value);
    }
    public void SetCustomerReference(String value) {
      reference.V(value);
    }
    public void SetShipmentReference(String value) {
      reference.V(value);
    }
    public void SetDescription(String value) {
      description.V(value);
    }
    public void SetDeclaredValue(String value) {
      declaredValue.V(value);
    }
    /// <summary>
    /// The single-argument image setters pass convert as true, so P() runs after V(). Call the
    /// two-argument form with false to store a value without P(); SetSecondaryImage and
    /// SetDocumentImage follow the same pattern.
    /// </summary>
    public void SetLabelImage(String value) {
      SetLabelImage(value, true);
    }
    public void SetLabelImage(String value, bool convert) {
      LabelImage.V(value);
      if (convert)
        LabelImage.P();
    }
    public void SetCodType(int value) {
      codType = value;
    }
    public void SetNonStandard(bool value) {
      nonStandard = value;
    }
    public void SetOptionFlags(int value) {
      optionFlags = value;
    }
    public void SetLabelType(int value) {
      labelType = value;
    }
    public void SetTrackingNumber(String value) {
      trackingNumber.V(value);
    }
    public void SetGirth(int value) {
      girth = value;
    }
    public void SetGirthText(String value) {
      girthText.V(value);
    }
    public void SetHeight(int value) {
      height = value;
    }
    public void SetHeightText(String value) {
      heightText.V(value);
    }
    public void SetBaseCharge(String value) {
      baseCharge.V(value);
    }
    public void SetInsuredValue(String value) {
      insuredValue.V(value);
    }
    public void SetLength(int value) {
      length = value;
    }
    public void SetLengthText(String value) {
      lengthText.V(value);
    }
    public void SetNetCharge(String value) {
      netCharge.V(value);
    }
    public void SetPackagingType(int value) {
      packagingType = value;
    }
    public void SetTotalDiscount(String value) {
      totalDiscount.V(value);
    }
    public void SetContents(String value) {
      contents.V(value);
    }
    public void SetSecondaryImage(String value) {
      SetSecondaryImage(value, true);
    }
    public void SetSecondaryImage(String value, bool convert) {
      SecondaryImage.V(value);
      if (convert)
        this.SecondaryImage.P();
    }
    public void SetServiceCode(String value) {
      serviceCode.V(value);
    }
    public void SetSurcharge(String value) {
      surcharge.V(value);
    }
    public void SetDocumentImage(String value) {
      SetDocumentImage(value, true);
    }
    /// <summary>
    /// ClearDocumentImages and AddDocumentImage act on the list that GetDocumentImage draws from,
    /// not on DocumentImage itself. A value from SetDocumentImage is what GetDocumentImage returns
    /// only while documentImages.C() is zero.
    /// </summary>
    public void ClearDocumentImages() {
      documentImages.h();
    }
    public void AddDocumentImage(string value) {
      documentImages.d(value);
    }
    public void SetDocumentImage(string value, bool convert) {
      DocumentImage.V(value);
      if (convert)
        DocumentImage.P();
    }
    /// <summary>
    /// Stored without a range check; GetDocumentImage checks the index against the list each time
    /// it runs.
    /// </summary>
    public void SetSelectedImageIndex(int value) {
      selectedImageIndex = value;
    }
    /// <summary>
    /// There is no convert flag here, unlike the image setters: P() runs after every V().
    /// </summary>
    public void SetEncodedData(string value) {
      EncodedData.V(value);
      EncodedData.P();
    }
    public void SetPartyType(int value) {
      this.partyType = value;
    }
    public void SetGroupId(string value) {
      groupId.V(value);
    }
    public void SetStatus(string value) {
      status.V(value);
    }
    public void SetSignatureType(int value) {
      signatureType = value;
    }
    public void SetSizeCategory(int value) {
      sizeCategory = value;
    }
    public void SetSpecialServices(long value) {
      specialServices = value;
    }
    public void SetDeliveryDate(string value) {
      deliveryDate.V(value);
    }
    public void SetSignedBy(string value) {
      signedBy.V(value);
    }
    public void SetDimensionUnit(string value) {
      dimensionUnit.V(value);
    }
    public void SetWeight(string value) {
      weight.V(value);
    }
    public void SetSize(string value) {
      size.V(value);
    }
    public void SetWidth(int value) {
      width = value;
    }
    public void SetWidthText(string value) {
      this.widthText.V(value);
    }
    /// <summary>
    /// Any int is stored. Constructors start quantity at 1, not 0.
    /// </summary>
    public void SetQuantity(int value) {
      quantity = value;
    }
    public void SetSequenceNumber(int value) {
      sequenceNumber = value;
    }
    public void SetExtraDetail01(string value) {
      extraDetail01.V(value);
    }
    public void SetExtraDetail02(string value) {
      extraDetail02.V(value);
    }
    public void SetExtraDetail03(string value) {
      extraDetail03.V(value);
    }
    public void SetExtraDetail04(string value) {
      extraDetail04.V(value);
    }
    public void SetExtraDetail05(string value) {
      extraDetail05.V(value);
    }
    public void SetExtraDetail06(string value) {
      extraDetail06.V(value);
    }
    public void SetExtraDetail07(string value) {
      extraDetail07.V(value);
    }
    public void SetExtraDetail08(string value) {
      extraDetail08.V(value);
    }
    public void SetExtraDetail09(string value) {
      extraDetail09.V(value);
    }
    public void SetExtraDetail10(string value) {
      extraDetail10.V(value);
    }
    public void SetExtraDetail11(string value) {
      extraDetail11.V(value);
    }
    public void SetExtraDetail12(string value) {
      extraDetail12.V(value);
    }
    public void SetExtraDetail13(string value) {
      extraDetail13.V(value);
    }
    public void SetExtraDetail14(string value) {
      extraDetail14.V(value);
    }
    public void SetExtraDetail15(string value) {
      extraDetail15.V(value);
    }
    public void SetExtraDetail16(string value) {
      extraDetail16.V(value);
    }
    public void SetExtraDetail17(string value) {
      extraDetail17.V(value);
    }
    public void SetExtraDetail18(string value) {
      extraDetail18.V(value);
    }
    public void SetExtraDetail19(string value) {
      extraDetail19.V(value);
    }
    public void SetExtraDetail20(string value) {
      extraDetail20.V(value);
    }
    public void SetExtraDetail21(string value) {
      extraDetail21.V(value);
    }
    public void SetExtraDetail22(string value) {
      extraDetail22.V(value);
    }
    public void SetExtraDetail23(string value) {
      extraDetail23.V(value);
    }
    public void SetExtraDetail24(string value) {
      extraDetail24.V(value);
    }
    public void SetExtraDetail25(string value) {
      extraDetail25.V(value);
    }
    public void SetPrimaryIndicator(bool value) {
      primaryIndicator = value;
    }
    public void SetSecondaryIndicator(bool value) {
      secondaryIndicator = value;
    }
    public void SetExtraDetail26(string value) {
      extraDetail26.V(value);
    }
    /// <summary>
    /// Returns null whatever the object's state.
    /// </summary>
    public string GetReserved() {
      return null;
    }
    /// <summary>
    /// MemberwiseClone copies fields as they stand. The ints, bools and the long are independent in
    /// the clone, while each buffer and the documentImages list refer to the same objects as in the
    /// original when those types are classes.
    /// </summary>
    public object Clone() {
      return MemberwiseClone();
    }
	
  }

}
