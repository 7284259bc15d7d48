/*
 * Holds the settings and results of one label (indicium) request for a postage provider, exposed
 * as named properties through GetRequestValue and typed getters and setters. After a call,
 * OnAfterCall copies the recipient name and address out of the response. ParseIndiciumResponse
 * reads the CreateIndiciumResponse section into the first package, the add-on list, the
 * transaction id, the label URL and the balance, and can save the label image to disk. The Write*
 * helpers and the Get*Name tables turn stored codes and flags into request XML or strings, and
 * PostageProvider picks the spelling for the provider in use. Reset returns most fields to their
 * defaults between requests.
 */
namespace ShippingRates {
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
internal class IndiciumRequest:StampsClient {
  protected internal int LabelImageResolution;
  protected internal int LabelImageRotation;
  /// <summary>
  /// Only SetImageType and Reset change this field, and SetImageType keeps it between 0 and 9.
  /// </summary>
  protected internal int ImageType;
  protected internal int LabelSize;
  protected internal int SortType;
  protected internal int EntryFacility;
  /// <summary>
  /// The property reads report CommercialPrice and EndiciaPrintConsolidatorLabel as lower-case
  /// "true"/"false", unlike the other flags here, which report "True"/"False".
  /// </summary>
  protected internal bool CommercialPrice;
  protected internal bool IncludePostage;
  protected internal bool UseStealth;
  protected internal bool ShowRatesFlag;
  protected internal bool Overwrite;
  protected internal bool UrbanizationFlag;
  /// <summary>
  /// The three COD flags below, together with ReturnName, ReturnAddress, UspsCa and
  /// OptionalEndorsement, only reach the request through WriteReturnAddress, and only when
  /// IncludeEndiciaCODForm is set.
  /// </summary>
  protected internal bool EndiciaPrintConsolidatorLabel;
  protected internal bool IncludeEndiciaCODForm;
  protected internal bool EndiciaCODAS3816;
  protected internal bool EndiciaCODPMExpressReturn;
  /// <summary>
  /// OnAfterCall overwrites ToName and ToAddress with the values the response returns, so values
  /// set before the call do not survive it.
  /// </summary>
  protected internal AddressData ToAddress=new AddressData();
  protected internal ContactInfo ToName=new ContactInfo();
  protected internal AddressData AlternateAddress=new AddressData();
  protected internal ContactInfo AlternateName=new ContactInfo();
  /// <summary>
  /// ParseIndiciumResponse writes the tracking number and label image onto the item at index 0 of
  /// Packages, and the PackageShippingLabel* and Package* properties index into this same list.
  /// </summary>
  protected internal ItemList Packages=new ItemList();
  protected internal ItemList PendingPackages=new ItemList();
  protected internal TextBuffer Reference=new TextBuffer();
  protected internal TextBuffer ImageData=new TextBuffer();
  protected internal TextBuffer PostageText=new TextBuffer();
  protected internal TextBuffer TrackingText=new TextBuffer();
  protected internal TextBuffer ServiceName=new TextBuffer();
  protected internal TextBuffer ToCountry=new TextBuffer();
  /// <summary>
  /// Set only by ParseIndiciumResponse from AvailablePostage; the PostageBalance property can read
  /// it but has no write branch.
  /// </summary>
  protected internal TextBuffer PostageBalance=new TextBuffer();
  protected internal TextBuffer RubberStamp1=new TextBuffer();
  protected internal TextBuffer RubberStamp2=new TextBuffer();
  protected internal TextBuffer RubberStamp3=new TextBuffer();
  protected internal TextBuffer SenderUrbanization=new TextBuffer();
  protected internal TextBuffer ShipDate=new TextBuffer();
  protected internal TextBuffer SenderCompany=new TextBuffer();
  protected internal TextBuffer CleanseHash=new TextBuffer();
  protected internal TextBuffer OverrideHash=new TextBuffer();
  /// <summary>
  /// StampsTxID and PackageLabelUrl are also filled only from the response and are read-only
  /// through GetRequestValue.
  /// </summary>
  protected internal TextBuffer StampsTxID=new TextBuffer();
  protected internal TextBuffer EndiciaCostCenter=new TextBuffer();
  protected internal TextBuffer PackageLabelUrl=new TextBuffer();
  protected internal TextBuffer AddOnTypes=new TextBuffer();
  /// <summary>
  /// Filled by ReadAddOn for each add-on entry in the response, and read back through
  /// WriteParameter by the AddOn* properties.
  /// </summary>
  protected internal AddOnInfo AddOnParameters=new AddOnInfo();
  protected internal AddressData ReturnAddress=new AddressData();
  protected internal ContactInfo ReturnName=new ContactInfo();
  protected internal TextBuffer UspsCa=new TextBuffer();
  protected internal TextBuffer OptionalEndorsement=new TextBuffer();
  protected internal TextBuffer EndiciaHazMatDescription=new TextBuffer();
  protected internal TextBuffer EndiciaHazMatPhone=new TextBuffer();
  protected internal TextBuffer EndiciaMailClass=new TextBuffer();
  public IndiciumRequest(Object owner, Object context):base(owner,context) { }
  public ItemList GetPendingPackages() {
    return PendingPackages;
  }
  public ItemList GetPackages() {
    return Packages;
  }
  public AddressData GetToAddress() {
    return ToAddress;
  }
  public ContactInfo GetToName() {
    return ToName;
  }
  /// <summary>
  /// Returns AlternateAddress, the same object SetAlternateAddress replaces and Reset passes to Lk.
  /// </summary>
  public AddressData GetResponseXml() {
    return AlternateAddress;
  }
  /// <summary>
  /// Returns AlternateName, the counterpart of SetAlternateName.
  /// </summary>
  public ContactInfo HasRegisteredMailFlag() {
    return AlternateName;
  }
  public void SetToAddress(AddressData value) {
    ToAddress=value;
  }
  public void SetToName(ContactInfo value) {
    ToName=value;
  }
  public void SetAlternateAddress(AddressData value) {
    AlternateAddress=value;
  }
  public void SetAlternateName(ContactInfo value) {
    AlternateName=value;
  }
  /// <summary>
  /// Returns the Reference text that SetReference stores.
  /// </summary>
  public String HasCertifiedMailFlag() {
    return Reference.k();
  }
  public String GetPostageText() {
    return PostageText.k();
  }
  /// <summary>
  /// Returns TrackingText; the ImageParameters property read goes through this method, and
  /// SetTrackingText is its write side.
  /// </summary>
  public String HasExpressFlag() {
    return TrackingText.k();
  }
  public int GetImageType() {
    return ImageType;
  }
  /// <summary>
  /// Returns the ServiceName text that SetServiceName stores.
  /// </summary>
  public String GetMatches() {
    return ServiceName.k();
  }
  /// <summary>
  /// Returns the ToCountry text that SetToCountry stores.
  /// </summary>
  public String GetCertifyEnabled() {
    return ToCountry.k();
  }
  public String GetToAddressText() {
    return ToAddress.P();
  }
  public String GetSenderUrbanization() {
    return SenderUrbanization.k();
  }
  public bool IsUrbanized() {
    return UrbanizationFlag;
  }
  public String GetShipDate() {
    return ShipDate.k();
  }
  public String GetSenderCompany() {
    return SenderCompany.k();
  }
  public bool IsIncludeEndiciaCODForm() {
    return IncludeEndiciaCODForm;
  }
  /// <summary>
  /// These Return* getters read the COD return fields filled by the SetEndiciaCOD* setters, and
  /// WriteReturnAddress uses them to build the COD3816 block.
  /// </summary>
  public String GetReturnName() {
    return ReturnName.E();
  }
  public String GetReturnCompany() {
    return ReturnName.k();
  }
  public String GetReturnAddress1() {
    return ReturnAddress.k();
  }
  public String GetReturnAddress2() {
    return ReturnAddress.v();
  }
  public String GetReturnCity() {
    return ReturnAddress.J();
  }
  public String GetReturnPostalCode() {
    return ReturnAddress.s();
  }
  public String GetReturnState() {
    return ReturnAddress.R();
  }
  public bool IsEndiciaCODAS3816() {
    return EndiciaCODAS3816;
  }
  public String GetUspsCa() {
    return UspsCa.k();
  }
  public bool IsEndiciaCODPmExpressReturn() {
    return EndiciaCODPMExpressReturn;
  }
  public String GetOptionalEndorsement() {
    return OptionalEndorsement.k();
  }
  public void SetReference(String value) {
    Reference.V(value);
  }
  /// <summary>
  /// Reset passes an empty string here; GetImageBytes later reads the same ImageData buffer.
  /// </summary>
  public void SetImageData(String value) {
    ImageData.V(value);
    ImageData.P();
  }
  public void SetPostageText(String value) {
    PostageText.V(value);
  }
  public void SetTrackingText(String value) {
    TrackingText.V(value);
  }
  /// <summary>
  /// Two checks run in turn: the value must be 0 to 9, and PostageProvider 2 rejects value 1, which
  /// GetImageFormatName spells "TIF". For example, 1 with PostageProvider 2 throws, while 1 with
  /// any other provider is stored.
  /// </summary>
  public void SetImageType(int value) {
    bool valid=value >= 0 && value < 10;
    if(!valid) {
      throw new EngineException(528,"Invalid Image Type");
    }
    // Reset always passes 0, which satisfies both checks, so the image type can never make Reset
    // throw.
    valid=PostageProvider != 2 || !(value == 1);
    if(!valid) {
      throw new EngineException(528,"The TIF image type is not supported in Stamps.com");
    }
    ImageType=value;
  }
  public void SetServiceName(String value) {
    ServiceName.V(value);
  }
  public void SetToCountry(String value) {
    ToCountry.V(value);
  }
  public void SetSenderUrbanization(String value) {
    SenderUrbanization.V(value);
  }
  public void SetUrbanized(bool value) {
    UrbanizationFlag=value;
  }
  /// <summary>
  /// Despite its name this stores its argument into ShipDate; Reset clears the date through it,
  /// ParseIndiciumResponse stores the response ShipDate through it, and ApplyShipDate reads the
  /// result.
  /// </summary>
  public void GetValue(String value) {
    ShipDate.V(value);
  }
  public void SetSenderCompany(String value) {
    SenderCompany.V(value);
  }
  public void SetIncludeEndiciaCODForm(bool value) {
    IncludeEndiciaCODForm=value;
  }
  /// <summary>
  /// Each SetEndiciaCOD* setter writes the same ReturnName or ReturnAddress member that the
  /// matching Return* getter above reads, and the matching property branches in GetRequestValue
  /// pair them up.
  /// </summary>
  public void SetEndiciaCODReturnName(String value) {
    ReturnName.l(value);
  }
  public void SetEndiciaCODReturnCompany(String value) {
    ReturnName.h(value);
  }
  public void SetEndiciaCODReturnAddress1(String value) {
    ReturnAddress.KY(value);
  }
  public void SetEndiciaCODReturnAddress2(String value) {
    ReturnAddress.KD(value);
  }
  public void SetEndiciaCODReturnCity(String value) {
    ReturnAddress.Kc(value);
  }
  public void SetEndiciaCODReturnPostalCode(String value) {
    ReturnAddress.Kr(value);
  }
  public void SetEndiciaCODReturnState(String value) {
    ReturnAddress.KQ(value);
  }
  public void SetEndiciaCODAS3816(bool value) {
    EndiciaCODAS3816=value;
  }
  public void SetEndiciaCODUspsCa(String value) {
    UspsCa.V(value);
  }
  public void SetEndiciaCODPmExpressReturn(bool value) {
    EndiciaCODPMExpressReturn=value;
  }
  public void SetEndiciaCODEndorsement(String value) {
    OptionalEndorsement.V(value);
  }
  public byte[] GetImageBytes() {
    return ImageData.i();
  }
  /// <summary>
  /// Restores per-request defaults: IncludePostage, UseStealth and Overwrite become true, the COD
  /// flags and urbanization become false, and the lists and text buffers are emptied. LabelSize,
  /// LabelImageResolution, LabelImageRotation, CommercialPrice, ShowRatesFlag, PostageBalance and
  /// the two hazardous-material buffers are not touched here and keep their earlier values.
  /// </summary>
  public override void Reset() {
    Reference.l();
    IncludePostage=true;
    UseStealth = true;
    SenderCompany.l();
    ToAddress.Lk();
    ToName.g();
    AlternateAddress.Lk();
    AlternateName.g();
    CleanseHash.l();
    OverrideHash.l();
    PackageLabelUrl.l();
    AddOnTypes.l();
    StampsTxID.l();
    EndiciaCostCenter.l();
    AddOnParameters.lu();
    SortType=0;
    EntryFacility=0;
    // These values go through the setters rather than straight to the buffers, so any extra step a
    // setter takes, such as the second ImageData call in SetImageData, also runs on reset.
    SetImageData("");
    SetPostageText("");
    SetSenderUrbanization("");
    SetTrackingText("");
    SetImageType(0);
    RubberStamp1.l();
    RubberStamp2.l();
    RubberStamp3.l();
    GetValue("");
    SetServiceName("");
    SetToCountry("");
    SetUrbanized(false);
    // Both package lists are emptied, so packages must be added again before ParseIndiciumResponse
    // reads item 0 of Packages.
    Packages.Clear();
    PendingPackages.Clear();
    Overwrite=true;
    EndiciaPrintConsolidatorLabel=false;
    ReturnAddress.Lk();
    ReturnName.g();
    UspsCa.l();
    OptionalEndorsement.l();
    IncludeEndiciaCODForm = false;
    EndiciaCODAS3816 = false;
    EndiciaCODPMExpressReturn = false;
    EndiciaMailClass.l();
    // The base class resets its own state only after this class's fields have been restored.
    base.Reset();
  }
  /// <summary>
  /// Runs after the call and copies the recipient out of the response into ToName and ToAddress.
  /// The same path buffer is passed with each element suffix, so every value is looked up under the
  /// same response node.
  /// </summary>
  public override void OnAfterCall() {
    TextBuffer path=new TextBuffer();
    Response.jt("/");
    path.J('/');
    path.k(Response.wv());
    ToName.l(GetValueOrDefault(path.k(),"/ToFirstName"));
    ToName.w(GetValueOrDefault(path.k(),"/ToLastName"));
    // A combined ToName value, when R on it is positive, replaces the separate first and last
    // names read just above.
    String fullName=GetValueOrDefault(path.k(),"/ToName");
    if(((IConfigurable)this).R(fullName) > 0) {
      TextBuffer firstName=new TextBuffer(),lastName=new TextBuffer();
      firstName.V(fullName);
      // If the result stored in space is greater than 0, firstName keeps the part before it and
      // lastName takes the text from that point; otherwise the whole value stays in firstName and
      // lastName is left empty.
      int space=firstName.R(" ");
      if(space > 0) {
        firstName.J(0,space - 1);
        lastName.V(fullName);
        lastName.P(space);
      }
      ToName.l(firstName.k());
      ToName.w(lastName.k());
    }
    ToName.h(GetValueOrDefault(path.k(),"/ToFirm"));
    ToAddress.KD(GetValueOrDefault(path.k(),"/ToAddress1"));
    ToAddress.KY(GetValueOrDefault(path.k(),"/ToAddress2"));
    ToAddress.Kc(GetValueOrDefault(path.k(),"/ToCity"));
    ToAddress.KQ(GetValueOrDefault(path.k(),"/ToState"));
    // The ZIP passed to Kr starts from ToZip5, and ToZip4 is added after a hyphen only when R on
    // it is positive, so a missing ZIP+4 leaves just the five-digit part.
    TextBuffer zip=new TextBuffer();
    zip.V(GetValueOrDefault(path.k(),"/ToZip5"));
    String zip4=GetValueOrDefault(path.k(),"/ToZip4");
    if(((IConfigurable)this).R(zip4) > 0) {
      zip.k("-");
      zip.k(zip4);
    }
    ToAddress.Kr(zip.k());
  }
  /// <summary>
  /// Writes a DateAdvance element giving how many days after today the ShipDate falls, and writes
  /// nothing when no ShipDate is set. ShipDate must be eight characters in yyyyMMdd order.
  /// </summary>
  protected internal void ApplyShipDate(XmlWriter writer) {
    if(((IConfigurable)this).R(GetShipDate()) == 0) {
      return;
    }
    // Today is formatted as MMddyyyy with the invariant culture, so its digits come in a fixed
    // order whatever the machine's locale. That order is why today is cut up differently from
    // ShipDate below.
    String today=DateTime.Now.ToString("MMddyyyy",CultureInfo.InvariantCulture);
    TextBuffer todayText=new TextBuffer();
    TextBuffer shipText=new TextBuffer();
    todayText.V(today);
    shipText.V(ShipDate.k());
    // Both strings must be exactly eight characters; anything else throws before the digits are
    // read.
    if(todayText.Q() != 8 || shipText.Q() != 8) {
      throw new EngineException(528,"Invalid ShipDate specified.  Please use the format \"yyyyMMdd\".");
    }
    TextBuffer part=new TextBuffer();
    // Today is read as month, day, year (offsets 0, 2, 4), while ShipDate is read as year, month,
    // day (offsets 0, 4, 6), to match the two formats.
    part.e(todayText.iu(0),2);
    int todayMonth=part.J();
    part.e(todayText.iu(2),2);
    int todayDay=part.J();
    part.e(todayText.iu(4),4);
    int todayYear=part.J();
    part.e(shipText.iu(0),4);
    int shipYear=part.J();
    part.e(shipText.iu(4),2);
    int shipMonth=part.J();
    part.e(shipText.iu(6),2);
    int shipDay=part.J();
    // Only coarse ranges are checked here: month 1 to 12, day 1 to 31, and a year of 2010 or
    // later.
    if(shipMonth < 1 || shipMonth > 12 || shipDay < 1 || shipDay > 31 || shipYear < 2010) {
      throw new EngineException(528,"Invalid ShipDate specified.  Please use the format \"yyyyMMdd\".");
    }
    DateTime todayDate=new DateTime(todayYear,todayMonth,todayDay,0,0,0);
    DateTime shipDate=new DateTime(shipYear,shipMonth,shipDay,0,0,0);
    // Only whole days count because both dates are built at midnight. For example, a ship date
    // three days ahead gives 3, a past date is raised to 0, and a date 150 days ahead is capped at
    // 99.
    int daysAhead=shipDate.Subtract(todayDate).Days;
    if(daysAhead < 0) {
      daysAhead = 0;
    }
    if(daysAhead > 99) {
      daysAhead = 99;
    }
    writer.E("DateAdvance",daysAhead);
  }
  /// <summary>
  /// Maps a package type code to the name the request uses; any code not listed returns an empty
  /// string.
  /// </summary>
  public String GetPackageTypeName(int value) {
    switch(value) {
    case 31:
      return "VARIABLE";
    case 4:
      return "FLAT RATE ENVELOPE";
    case 5:
      return "LEGAL FLAT RATE ENVELOPE";
    case 6:
      return "PADDED FLAT RATE ENVELOPE";
    case 7:
      return "GIFT CARD FLAT RATE ENVELOPE";
    case 10:
      return "SM FLAT RATE ENVELOPE";
    case 8:
      return "WINDOW FLAT RATE ENVELOPE";
    case 18:
      return "FLAT RATE BOX";
    case 19:
      return "SM FLAT RATE BOX";
    case 20:
      return "MD FLAT RATE BOX";
    case 21:
      return "LG FLAT RATE BOX";
    case 24:
      return "REGIONALRATEBOXA";
    case 25:
      return "REGIONALRATEBOXB";
    case 45:
      return "REGIONALRATEBOXC";
    case 26:
      return "RECTANGULAR";
    case 27:
      return "NONRECTANGULAR";
    }
    return "";
  }
  public String GetImageFormatName(int value) {
    switch(value) {
    case 0:
      return "None";
    case 1:
      return "TIF";
    case 2:
      // Code 2 is spelled "JPEG" for PostageProvider 1 and "JPG" for every other provider.
      return PostageProvider == 1 ? "JPEG" : "JPG";
    case 3:
      return "PDF";
    case 4:
      return "GIF";
    case 5:
      return "EPL2";
    case 6:
      return "PNG";
    case 7:
      return "ZPLII";
    case 8:
      return "PDFVector";
    case 9:
      return "PDFVectorWithFonts";
    default:
      return "";
    }
  }
  /// <summary>
  /// A second spelling of the image codes; 1, 8, 9 and any unlisted code have no entry here and
  /// return an empty string.
  /// </summary>
  public String GetImageFormatCode(int value) {
    switch(value) {
    case 0:
      return "Auto";
    case 2:
      return "Jpg";
    case 3:
      return "Pdf";
    case 4:
      return "Gif";
    case 5:
      return "Epl";
    case 6:
      return "Png";
    case 7:
      return "Zpl";
    }
    return "";
  }
  /// <summary>
  /// Maps resolution codes 1 to 3 to a DPI figure; 0 and any other code give an empty string.
  /// </summary>
  public String GetDpiName(int value) {
    switch(value) {
    case 1 :
      return "150";
    case 2 :
      return "203";
    case 3 :
      return "300";
    }
    return "";
  }
  /// <summary>
  /// PostageProvider 2 gets bare degrees and an empty string by default, while other providers get
  /// RotateN and "None". For example, 2 gives "180" for provider 2 and "Rotate180" otherwise.
  /// </summary>
  public String GetRotationName(int value) {
    switch(value) {
    case 1:
      return PostageProvider == 2 ? "90" : "Rotate90";
    case 2:
      return PostageProvider == 2 ? "180": "Rotate180";
    case 3:
      return PostageProvider == 2 ? "270": "Rotate270";
    default:
      return PostageProvider == 2 ? "": "None";
    }
  }
  /// <summary>
  /// Label size codes 0 to 12 map to names; any other code returns an empty string.
  /// </summary>
  public String GetLabelSizeName(int value) {
    switch(value) {
    case 0:
      return "4X6";
    case 1:
      return "4X5";
    case 2:
      return "4X4.5";
    case 3:
      return "DocTab";
    case 4:
      return "6x4";
    case 5:
      return "7x3";
    case 6:
      return "Dymo30384";
    case 7:
      return "EnvelopeSize10";
    case 8:
      return "Mailer7x5";
    case 9:
      return "7X4";
    case 10:
      return "8X3";
    case 11:
      return "Booklet";
    case 12:
      return "4x6c";
    }
    return "";
  }
  /// <summary>
  /// Label type codes 0 to 21 each map to one name; any other code returns an empty string.
  /// </summary>
  public String GetLabelTypeName(int value) {
    switch(value) {
    case 0:
      return "Normal";
    case 1:
      return "NormalLeft";
    case 2:
      return "NormalRight";
    case 3:
      return "Normal4X6";
    case 4:
      return "Normal6X4";
    case 5:
      return "Normal75X2";
    case 6:
      return "Normal4X675";
    case 7:
      return "NormalReceipt";
    case 8:
      return "Return";
    case 9:
      return "Return4X675";
    case 10:
      return "NormalCN22";
    case 11:
      return "NormalCP72";
    case 12:
      return "Normal4X6CN22";
    case 14:
      return "Normal4X6CP72";
    case 13:
      return "Normal6X4CN22";
    case 15:
      return "Normal6X4CP72";
    case 16:
      return "Normal4X675CN22";
    case 17:
      return "Normal4X675CP72";
    case 18:
      return "ReturnCN22";
    case 19:
      return "ReturnCP72";
    case 20:
      return "Return4X675CN22";
    case 21:
      return "Return4X675CP72";
    }
    return "";
  }
  /// <summary>
  /// Sort type codes 1 to 8 map to names, so 0, which Reset sets, yields an empty string.
  /// </summary>
  public String GetSortTypeName(int value) {
    switch(value) {
    case 1:
      return "BMC";
    case 2:
      return "FiveDigit";
    case 3:
      return "MixedBMC";
    case 4:
      return "Nonpresorted";
    case 5:
      return "Presorted";
    case 6:
      return "SCF";
    case 7:
      return "SinglePiece";
    case 8:
      return "ThreeDigit";
    }
    return "";
  }
  /// <summary>
  /// Entry facility codes 1 to 5 map to names; 0, the Reset default, yields an empty string.
  /// </summary>
  public String GetEntryFacilityName(int value) {
    switch(value) {
    case 1:
      return "DBMC";
    case 2:
      return "DDU";
    case 3:
      return "DSCF";
    case 4:
      return "OBMC";
    case 5:
      return "Other";
    }
    return "";
  }
  /// <summary>
  /// Splits text at separator and adds each piece to parts in order. parts is not cleared here, so
  /// the callers pass a new DelimitedParts each time.
  /// </summary>
  public void SplitValues(TextBuffer text,String separator,DelimitedParts parts) {
    StringTokenizer tokenizer=new StringTokenizer(text.k(),separator,false);
    while(tokenizer.C()) {
      parts.d(tokenizer.w());
    }
  }
  /// <summary>
  /// The AddOnType element is written between two writer calls that both use AddOnVersion's text,
  /// so each add-on gets its own wrapper.
  /// </summary>
  public void WriteAddOnType(XmlWriter writer,String addOnType) {
    writer.R(AddOnVersion.k());
    writer.i("AddOnType",addOnType);
    writer.C(AddOnVersion.k());
  }
  /// <summary>
  /// Splits the list at commas and writes one wrapped AddOnType per piece; for example, two
  /// comma-separated names give two blocks. Nothing is written unless Q() on the list is positive.
  /// </summary>
  public void WriteAddOns(XmlWriter writer,TextBuffer addOnTypes) {
    if(addOnTypes.Q() > 0) {
      DelimitedParts parts=new DelimitedParts();
      SplitValues(addOnTypes,",",parts);
      for(int i=0;i < parts.C();i++) {
        WriteAddOnType(writer,parts.o(i));
      }
    }
  }
  /// <summary>
  /// Splits the references at semicolons. The first piece is written as ReferenceID, and each later
  /// piece gets i + 1 added to that name, so the second piece gets 2 and the third gets 3.
  /// </summary>
  public void WriteReferenceIds(XmlWriter writer,String references) {
    if(((IConfigurable)this).R(references) > 0) {
      DelimitedParts parts=new DelimitedParts();
      TextBuffer text=new TextBuffer(),elementName=new TextBuffer();
      text.V(references);
      SplitValues(text,";",parts);
      for(int i=0;i < parts.C();i++) {
        elementName.V("ReferenceID");
        if(i > 0) {
          elementName.l(i + 1);
        }
        writer.i(elementName.k(),parts.o(i));
      }
    }
  }
  /// <summary>
  /// Reads the CreateIndiciumResponse section. Each part is tested with jK before jt and before any
  /// read, so a missing part is skipped and the fields it would fill keep their earlier values. The
  /// one exception is AddOnParameters, which is passed to lu first, as Reset also does.
  /// </summary>
  public void ParseIndiciumResponse() {
    String responsePath="/Envelope/Body/CreateIndiciumResponse";
    String ratePath="/Envelope/Body/CreateIndiciumResponse/Rate";
    String addOnsPath="/Envelope/Body/CreateIndiciumResponse/Rate/AddOns";
    String imagePath="/Envelope/Body/CreateIndiciumResponse/ImageData";
    String balancePath="/Envelope/Body/CreateIndiciumResponse/PostageBalance";
    TextBuffer itemPath=new TextBuffer();
    AddOnParameters.lu();
    // The results go onto the item at index 0 of Packages, so at least one package must be present
    // before this runs.
    Package firstPackage=(Package)Packages.C(0);
    if(Response.jK(responsePath)) {
      Response.jt(responsePath);
      firstPackage.az(GetValueOrDefault(responsePath,"/TrackingNumber"));
      StampsTxID.V(GetValueOrDefault(responsePath,"/StampsTxID"));
      PackageLabelUrl.V(GetValueOrDefault(responsePath,"/URL"));
      if(Response.jK(ratePath)) {
        Response.jt(ratePath);
        // The response ShipDate replaces the request value through GetValue, so a later
        // ApplyShipDate works from it.
        GetValue(GetValueOrDefault(ratePath,"/ShipDate"));
        if(Response.jK(addOnsPath)) {
          Response.jt(addOnsPath);
          // Each add-on is addressed by a 1-based index in brackets, for example /[1] for the
          // first of count entries, and ReadAddOn adds it to AddOnParameters.
          int count=Response.wc();
          for(int i=0;i < count;i++) {
            itemPath.V(addOnsPath);
            itemPath.k("/[");
            itemPath.l(i + 1);
            itemPath.k("]");
            Response.jt(itemPath.k());
            ReadAddOn(itemPath,AddOnParameters);
          }
        }
      }
      if(Response.jK(imagePath)) {
        Response.jt(imagePath);
        // The base64 image is stored on the first package, and the package's Ym() and e are then
        // passed to SaveImageFile, which returns at once for an empty name.
        firstPackage.ac(GetValueOrDefault(imagePath,"/base64Binary"));
        SaveImageFile(firstPackage.Ym(),firstPackage.e);
      }
      if(Response.jK(balancePath)) {
        Response.jt(balancePath);
        PostageBalance.V(GetValueOrDefault(balancePath,"/AvailablePostage"));
      }
    }
  }
  /// <summary>
  /// Used by the AddOn* property reads; AddOnCount passes index 0, and the others pass the
  /// property's own index.
  /// </summary>
  public void WriteParameter(TextBuffer output,String name,int index) {
    WriteAddOnField(output,name,index,AddOnParameters);
  }
  /// <summary>
  /// Writes the label bytes to fileName. It returns without doing anything when the name is empty
  /// or data is null, and throws code 8 when the file exists and Overwrite is false.
  /// </summary>
  public void SaveImageFile(String fileName,TextBuffer data) {
    if(fileName.Length == 0 ||data == null) {
      return;
    }
    ImageFile file=null;
    EngineException error=null;
    Boolean exists=new FileExistenceProbe(fileName).w();
    if(!Overwrite && exists) {
      throw new EngineException(8,"File \"" + fileName + "\" exists and Overwrite is set to false.");
    }
    // A failed open is reported as code 4 if the file already existed and code 3 if it did not; a
    // failed write is reported as code 6.
    try {
      file=new FileOutput(fileName);
    } catch (System.IO.IOException) {
      if(exists) {
        error=new EngineException(4,"Cannot open file \"" + fileName + "\".");
      }
      else {
        error=new EngineException(3,"Cannot create file \"" + fileName + "\"."); }
    }
    if(error == null) {
      try {
        file.Of(data.i());
      } catch (System.IO.IOException) {
        error=new EngineException(6,"Cannot write to file \"" + fileName + "\".");
      }
    }
    // The file is closed whenever it was opened, even after a failed write. A close failure is
    // ignored so that it cannot hide the first error.
    if(file != null) {
      try {
        file.L();
      } catch (System.IO.IOException) {
      }
    }
    file=null;
    // The first recorded error is thrown again only after the close, wrapped in a new
    // EngineException.
    if(error != null) {
      throw new EngineException(error);
    }

  }
  /// <summary>
  /// Writes nothing unless IncludeEndiciaCODForm is set; otherwise it writes a COD3816 block with
  /// every return field, empty ones included.
  /// </summary>
  protected internal void WriteReturnAddress(XmlWriter writer) {
    if(!IncludeEndiciaCODForm) {
      return;
    }
    writer.R("COD3816");
    writer.i("ReturnName",GetReturnName());
    writer.i("ReturnCompany",GetReturnCompany());
    writer.i("ReturnAddress1",GetReturnAddress1());
    writer.i("ReturnAddress2",GetReturnAddress2());
    writer.i("ReturnCity",GetReturnCity());
    writer.i("ReturnPostalCode",GetReturnPostalCode());
    writer.i("ReturnState",GetReturnState());
    // These two flags are written in upper case, "TRUE" or "FALSE", unlike the mixed-case property
    // values.
    writer.i("AS3816",IsEndiciaCODAS3816() ? "TRUE" : "FALSE");
    writer.i("USPSCA",GetUspsCa());
    writer.i("PMExpressReturn",IsEndiciaCODPmExpressReturn() ? "TRUE" : "FALSE");
    writer.i("OptionalEndorsement",GetOptionalEndorsement());
    writer.C("COD3816");
  }
  /// <summary>
  /// Writes attribute text that starts with a space. 0 writes nothing, 1 writes
  /// AdultSignature="ON", 4 writes SignatureConfirmation="OFF", and any other non-zero option
  /// writes SignatureConfirmation="ON".
  /// </summary>
  protected internal void WriteSignatureOption(XmlWriter writer,int option) {
    if(option != 0) {
      if(option == 1) {
        writer.k(" AdultSignature=\"ON\"");
      }
      else {
        writer.k(" SignatureConfirmation=\"");
        writer.k(option == 4 ? "OFF" : "ON");
        writer.k("\"");
      }
    }
  }
  /// <summary>
  /// Serves named properties. In each branch, when field.r() is true the current value is returned;
  /// otherwise the incoming value is stored. Names not matched here go to the base class.
  /// </summary>
  protected internal override String GetRequestValue(FieldReader field) {
    // ImageParameters reads and writes TrackingText, through HasExpressFlag and SetTrackingText.
    if(field.C("ImageParameters")) {
      if(field.r()) {
        return HasExpressFlag();
      }
      SetTrackingText(field.w());
    }
    else if(field.C("Overwrite")) {
      if(field.r()) {
        return Overwrite ? "True" : "False";
      }
      Overwrite=field.h();
    }
    else if(field.C("SenderUrbanization")) {
      if(field.r()) {
        return GetSenderUrbanization();
      }
      SetSenderUrbanization(field.w());
    }
    else if(field.C("PostageBalance")) {
      if(field.r()) {
        return PostageBalance.k();
      }
    }
    else if(field.C("LabelSize")) {
      if(field.r()) {
        return "" + LabelSize;
      }
      LabelSize=field.e();
    }
    else if(field.C("LabelImageResolution")) {
      if(field.r()) {
        return "" + LabelImageResolution;
      }
      LabelImageResolution=field.e();
    }
    else if(field.C("LabelImageRotation")) {
      if(field.r()) {
        return "" + LabelImageRotation;
      }
      LabelImageRotation=field.e();
    }
    else if(field.C("IncludePostage")) {
      if(field.r()) {
        return IncludePostage ? "True" : "False";
      }
      IncludePostage=field.h();
    }
    else if(field.C("UseStealth")) {
      if(field.r()) {
        return UseStealth ? "True" : "False";
      }
      UseStealth=field.h();
    }
    else if(field.C("SortType")) {
      if(field.r()) {
        return "" + SortType;
      }
      SortType=field.e();
    }
    else if(field.C("EntryFacility")) {
      if(field.r()) {
        return "" + EntryFacility;
      }
      EntryFacility=field.e();
    }
    else if(field.C("RubberStamp1")) {
      if(field.r()) {
        return RubberStamp1.k();
      }
      RubberStamp1.V(field.w());
    }
    else if(field.C("RubberStamp2")) {
      if(field.r()) {
        return RubberStamp2.k();
      }
      RubberStamp2.V(field.w());
    }
    else if(field.C("RubberStamp3")) {
      if(field.r()) {
        return RubberStamp3.k();
      }
      RubberStamp3.V(field.w());
    }
    else if(field.C("CommercialPrice")) {
      if(field.r()) {
        return CommercialPrice ? "true" : "false";
      }
      CommercialPrice=field.h();
    }
    else if(field.C("EndiciaPrintConsolidatorLabel")) {
      if(field.r()) {
        return EndiciaPrintConsolidatorLabel ? "true" : "false";
      }
      EndiciaPrintConsolidatorLabel=field.h();
    }
    else if(field.C("StampsTxID")) {
      if(field.r()) {
        return StampsTxID.k();
      }
    }
    else if(field.C("EndiciaCostCenter")) {
      if(field.r()) {
        return EndiciaCostCenter.k();
      }
      EndiciaCostCenter.V(field.w());
    }
    else if(field.C("CleanseHash")) {
      if(field.r()) {
        return CleanseHash.k();
      }
      CleanseHash.V(field.w());
    }
    else if(field.C("OverrideHash")) {
      if(field.r()) {
        return OverrideHash.k();
      }
      OverrideHash.V(field.w());
    }
    else if(field.C("PackageLabelUrl")) {
      if(field.r()) {
        return PackageLabelUrl.k();
      }
    }
    else if(field.C("AddOnCount")) {
      if(field.r()) {
        TextBuffer result=new TextBuffer();
        WriteParameter(result,"AddOnCount",0);
        return result.k();
      }
    }
    else if(field.C("AddOnType")) {
      if(field.r()) {
        TextBuffer result=new TextBuffer();
        WriteParameter(result,"AddOnType",field.t());
        return result.k();
      }
    }
    else if(field.C("AddOnAmount")) {
      if(field.r()) {
        TextBuffer result=new TextBuffer();
        WriteParameter(result,"AddOnAmount",field.t());
        return result.k();
      }
    }
    else if(field.C("AddOnAggregate")) {
      if(field.r()) {
        TextBuffer result=new TextBuffer();
        WriteParameter(result,"AddOnAggregate",field.t());
        return result.k();
      }
    }
    else if(field.C("AddOnTypeDescription")) {
      if(field.r()) {
        TextBuffer result=new TextBuffer();
        WriteParameter(result,"AddOnTypeDescription",field.t());
        return result.k();
      }
    }
    else if(field.C("AddOnTypes")) {
      if(field.r()) {
        return AddOnTypes.k();
      }
      AddOnTypes.V(field.w());
    }
    else if(field.C("IncludeEndiciaCODForm")) {
      if(field.r()) {
        return IsIncludeEndiciaCODForm() ? "True" : "False";
      }
      SetIncludeEndiciaCODForm(field.h());
      return "";
    }
    else if(field.C("EndiciaCODReturnName")) {
      if(field.r()) {
        return GetReturnName();
      }
      SetEndiciaCODReturnName(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnCompany")) {
      if(field.r()) {
        return GetReturnCompany();
      }
      SetEndiciaCODReturnCompany(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnAddress1")) {
      if(field.r()) {
        return GetReturnAddress1();
      }
      SetEndiciaCODReturnAddress1(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnAddress2")) {
      if(field.r()) {
        return GetReturnAddress2();
      }
      SetEndiciaCODReturnAddress2(field.w());
      return "";
    }
    else if(field.C("EndiciaHazMatDescription")) {
      if(field.r()) {
        return EndiciaHazMatDescription.k();
      }
      EndiciaHazMatDescription.V(field.w());
      return "";
    }
    else if(field.C("EndiciaHazMatPhone")) {
      if(field.r()) {
        return EndiciaHazMatPhone.k();
      }
      EndiciaHazMatPhone.V(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnCity")) {
      if(field.r()) {
        return GetReturnCity();
      }
      SetEndiciaCODReturnCity(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnPostalCode")) {
      if(field.r()) {
        return GetReturnPostalCode();
      }
      SetEndiciaCODReturnPostalCode(field.w());
      return "";
    }
    else if(field.C("EndiciaCODReturnState")) {
      if(field.r()) {
        return GetReturnState();
      }
      SetEndiciaCODReturnState(field.w());
      return "";
    }
    else if(field.C("EndiciaCODAS3816")) {
      if(field.r()) {
        return IsEndiciaCODAS3816() ? "True" : "False";
      }
      SetEndiciaCODAS3816(field.h());
      return "";
    }
    else if(field.C("EndiciaCODUSPSCA")) {
      if(field.r()) {
        return GetUspsCa();
      }
      SetEndiciaCODUspsCa(field.w());
      return "";
    }
    else if(field.C("EndiciaCODPMExpressReturn")) {
      if(field.r()) {
        return IsEndiciaCODPmExpressReturn() ? "True" : "False";
      }
      SetEndiciaCODPmExpressReturn(field.h());
      return "";
    }
    else if(field.C("EndiciaCODEndorsement")) {
      if(field.r()) {
        return GetOptionalEndorsement();
      }
      SetEndiciaCODEndorsement(field.w());
      return "";
    }
    else if(field.C("EndiciaMailClass")) {
      if(field.r()) {
        return EndiciaMailClass.k();
      }
      EndiciaMailClass.V(field.w());
      return "";
    }
    else if(field.C("PackageShippingLabelCount")) {
      int index=field.t();
      if(index > -1 && index < Packages.r()) {
        Package pkg=(Package)Packages.C(index);
        if(field.r()) {
          return pkg.Ya() + "";
        }
      }
      return "";
    }
    else if(field.C("PackageShippingLabelIndex")) {
      int index=field.t();
      if(index > -1 && index < Packages.r()) {
        Package pkg=(Package)Packages.C(index);
        if(field.r()) {
          return pkg.YB() + "";
        }
        pkg.aR(field.e());
      }
      return "";
    }
    else if(field.C("PackageWidth")) {
      if(field.r()) {
        return ((Package)Packages.C(field.t())).FI();
      }
      ((Package)Packages.C(field.t())).Wm(field.w());
      return "";
    }
    else if(field.C("PackageHeight")) {
      if(field.r()) {
        return ((Package)Packages.C(field.t())).YK();
      }
      ((Package)Packages.C(field.t())).aa(field.w());
      return "";
    }
    else if(field.C("PackageLength")) {
      if(field.r()) {
        return ((Package)Packages.C(field.t())).YU();
      }
      ((Package)Packages.C(field.t())).aS(field.w());
      return "";
    }
    else if(field.C("PackageGirth")) {
      if(field.r()) {
        return ((Package)Packages.C(field.t())).YO();
      }
      ((Package)Packages.C(field.t())).B(field.w());
      return "";
    }
    else {
      return base.GetRequestValue(field);
    }
    // Reached by write branches that store a value without returning, so a write always yields an
    // empty string.
    return "";
  }
}
}
