/*
 * Carries the export details of one shipment: nine text values in TextBuffers, an override flag
 * and two integer codes. Every constructor with arguments forwards to the ten-argument one,
 * filling omitted strings with "" and an omitted license code with 0. The parameterless
 * constructor and Reset both set the transportation mode to "Air". Only SetInBondCode and
 * SetLicenseExceptionCode check ranges, throwing EngineException with code 528; the constructors
 * store their codes unchecked.
 */
using System;

namespace ShippingRates {
	
  internal sealed class ExportInfo : ICloneable {
		

    protected TextBuffer sedSchedule = new TextBuffer();

    protected bool inBondOverride;

    protected TextBuffer freightDescription = new TextBuffer();

    protected TextBuffer usppiId = new TextBuffer();

    protected int inBondCode;

    protected TextBuffer entryNumber = new TextBuffer();

    protected TextBuffer authorizationNumber = new TextBuffer();

    protected TextBuffer orderNumber = new TextBuffer();

    protected TextBuffer transportationMode = new TextBuffer();
    protected int licenseExceptionCode;


    /// <summary>
    /// Default state is no override, mode "Air" and both codes 0. Reset sets these same four fields
    /// to the same values.
    /// </summary>
    public ExportInfo() {
      inBondOverride = false;
      transportationMode.V("Air");
      licenseExceptionCode = inBondCode = 0;
    }

    /// <summary>
    /// Each shorter overload passes "" for whichever of freightDescription, entryNumber, usppiId
    /// and sedSchedule it lacks, and 0 for a missing license code. For example, this first overload
    /// passes "" for all four strings.
    /// </summary>
    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, int licenseExceptionCode, String orderNumber)
      : this(inBondOverride, authorizationNumber, transportationMode, inBondCode, "", "", "", licenseExceptionCode, "", orderNumber) {
    }

    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, int licenseExceptionCode, String sedSchedule, String orderNumber)
      : this(inBondOverride, authorizationNumber, transportationMode, inBondCode, "", "", "", licenseExceptionCode, sedSchedule, orderNumber) {
    }

    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, String entryNumber, String usppiId, String orderNumber)
      : this(inBondOverride, authorizationNumber, transportationMode, inBondCode, "", entryNumber, usppiId, 0, "", orderNumber) {
    }

    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, String freightDescription, int licenseExceptionCode, String sedSchedule, String orderNumber)
      : this(inBondOverride, authorizationNumber, transportationMode, inBondCode, freightDescription, "", "", licenseExceptionCode, sedSchedule, orderNumber) {
    }

    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, String freightDescription, String entryNumber, String usppiId, String orderNumber)
      : this(inBondOverride, authorizationNumber, transportationMode, inBondCode, freightDescription, entryNumber, usppiId, 0, "", orderNumber) {
    }

    /// <summary>
    /// Assigns each argument straight to its field or buffer. inBondCode and licenseExceptionCode
    /// bypass the setters' range checks, so an inBondCode of 9 is kept here, while SetInBondCode(9)
    /// would throw.
    /// </summary>
    public ExportInfo(bool inBondOverride, String authorizationNumber, String transportationMode, int inBondCode, String freightDescription, String entryNumber, String usppiId, int licenseExceptionCode, String sedSchedule, String orderNumber) {
      this.inBondOverride = inBondOverride;
      this.authorizationNumber.V(authorizationNumber);
      this.transportationMode.V(transportationMode);
      this.inBondCode = inBondCode;
      this.freightDescription.V(freightDescription);
      this.entryNumber.V(entryNumber);
      this.usppiId.V(usppiId);
      this.licenseExceptionCode = licenseExceptionCode;
      this.sedSchedule.V(sedSchedule);
      this.orderNumber.V(orderNumber);
    }

    public String GetSedSchedule() {
      return sedSchedule.k();
    }
    public String GetFreightDescription() {
      return freightDescription.k();
    }
    public int GetLicenseExceptionCode() {
      return licenseExceptionCode;
    }
    public bool GetInBondOverride() {
      return inBondOverride;
    }
    public int GetInBondCode() {
      return inBondCode;
    }
    public String GetUsppiId() {
      return usppiId.k();
    }
    public String GetEntryNumber() {
      return entryNumber.k();
    }
    public String GetAuthorizationNumber() {
      return authorizationNumber.k();
    }
    public String GetOrderNumber() {
      return orderNumber.k();
    }
    public String GetTransportationMode() {
      return transportationMode.k();
    }

    public void SetSedSchedule(string value) {
      sedSchedule.V(value);
    }

    public void SetFreightDescription(string value) {
      freightDescription.V(value);
    }

    /// <summary>
    /// Accepts 0 through 18. A value of 18 is stored, while 19 or -1 throws EngineException(528);
    /// the old value stays because the assignment comes after the check.
    /// </summary>
    public void SetLicenseExceptionCode(int value) {
      if (value < 0 || value >= 19)
        throw new EngineException(528, "Invalid license exception code for the requested SED.");
      licenseExceptionCode = value;
    }

    public void SetInBondOverride(bool value) {
      inBondOverride = value;
    }

    /// <summary>
    /// Accepts 0 through 6. A value of 7 throws EngineException with the same code, and the stored
    /// inBondCode stays unchanged.
    /// </summary>
    public void SetInBondCode(int value) {
      if (value < 0 || value >= 7)
        throw new EngineException(528, "Invalid InBond code for the requested SED.");
      inBondCode = value;
    }

    public void SetUsppiId(string value) {
      usppiId.V(value);
    }

    public void SetEntryNumber(String value) {
      entryNumber.V(value);
    }

    public void SetAuthorizationNumber(String value) {
      authorizationNumber.V(value);
    }

    public void SetOrderNumber(string value) {
      orderNumber.V(value);
    }

    public void SetTransportationMode(string value) {
      transportationMode.V(value);
    }

    /// <summary>
    /// Unlike the other buffers, the transportation mode is not given l() but is set to "Air"
    /// through V(), matching the parameterless constructor.
    /// </summary>
    public void Reset() {
      sedSchedule.l();
      freightDescription.l();
      licenseExceptionCode = 0;
      inBondOverride = false;
      inBondCode = 0;
      usppiId.l();
      entryNumber.l();
      authorizationNumber.l();
      orderNumber.l();
      transportationMode.V("Air");
    }

    /// <summary>
    /// Makes a shallow copy with MemberwiseClone. The bool and the ints are copied by value, and
    /// each buffer field of the clone refers to the same object as in the original if TextBuffer is
    /// a class.
    /// </summary>
    public object Clone() {
      return MemberwiseClone();
    }

  }

}
