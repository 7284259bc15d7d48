using System;
using System.ComponentModel;

namespace ShippingRates {
/// <summary>
/// Holds the result of one tracking request: every shipment's bookmark and, for the selected
/// shipment, per-package values in parallel lists indexed by package position, plus shared
/// shipment-level buffers.
/// </summary>
internal  sealed class TrackingSession : UpsRequest {
static public string GetCustomsName(int code) {
return FreightCodeTables.GetContainerCode(code);
}
static public string ShipmentTypeName(int code) {
return FreightCodeTables.GetWeightUnitCode(code);
}
private int identifierType;
protected internal ItemList Activities=new ItemList();
private DelimitedParts statusDescriptions=new DelimitedParts();
private DelimitedParts referenceNumbers=new DelimitedParts();
private DelimitedParts deliveryDates=new DelimitedParts();
private DelimitedParts deliveryTimes=new DelimitedParts();
private DelimitedParts returnAddress1=new DelimitedParts();
private DelimitedParts returnAddress2=new DelimitedParts();
private DelimitedParts returnAddress3=new DelimitedParts();
private DelimitedParts returnCities=new DelimitedParts();
private DelimitedParts returnCountryCodes=new DelimitedParts();
private DelimitedParts returnStates=new DelimitedParts();
private DelimitedParts returnPostalCodes=new DelimitedParts();
private DelimitedParts signedForNames=new DelimitedParts();
private DelimitedParts signatureImages=new DelimitedParts();
private DelimitedParts signatureFiles=new DelimitedParts();
private DelimitedParts podImages=new DelimitedParts();
private DelimitedParts podFiles=new DelimitedParts();
private DelimitedParts trackingNumbers=new DelimitedParts();
private DelimitedParts packageWeights=new DelimitedParts();
private DelimitedParts bookmarks=new DelimitedParts();
private TextBuffer shipmentId=new TextBuffer();
private int packageCount;
private TextBuffer requestOption=new TextBuffer();
private TextBuffer serviceDescription=new TextBuffer();
private TextBuffer scheduledDeliveryDate=new TextBuffer();
private TextBuffer scheduledDeliveryTime=new TextBuffer();
private TextBuffer pickupDate=new TextBuffer();
private TextBuffer endDate=new TextBuffer();
private TextBuffer beginDate=new TextBuffer();
private TextBuffer referenceNumberValue=new TextBuffer();
private TextBuffer shipperNumber=new TextBuffer();
private TextBuffer shipmentWeight=new TextBuffer();
private int packageIndex;
private int shipmentCount;
private int shipmentIndex;
private TextBuffer signatureText=new TextBuffer();
private int bookmarkIndex;
private int shipmentType;
internal TextBuffer SignatureImageBuffer=new TextBuffer();
internal TextBuffer PodImageBuffer=new TextBuffer();
/// <summary>
/// The do/while(false) lets an EngineException from Reset end construction quietly, leaving
/// whatever state Reset reached.
/// </summary>
public TrackingSession(Object owner,Object host):base(owner,host) {
do {
try {
Reset();
}
catch (EngineException) {
break;
}
}while(false);
}
public ItemList GetPackages() {
return Activities;
}
public int GetIdentifierType() {
return identifierType;
}
public String GetShipFromAddress() {
return shipmentId.k();
}
public int GetPackageCount() {
return packageCount;
}
public int GetPackageIndex() {
return packageIndex;
}
public String GetStatusDescription() {
// Every per-package getter reads the slot at packageIndex, so SelectPackage must be called first
// to move off package 0.
return statusDescriptions.o(packageIndex);
}
public String GetCertify() {
return referenceNumbers.o(packageIndex);
}
public String GetDeliveryDate() {
return deliveryDates.o(packageIndex);
}
public String GetDeliveryTime() {
return deliveryTimes.o(packageIndex);
}
public String GetShipToAddress() {
return returnAddress1.o(packageIndex);
}
public String GetShipperAddress() {
return returnAddress2.o(packageIndex);
}
public String GetRecipientCity() {
return returnCities.o(packageIndex);
}
public String GetReferenceNumber() {
return returnCountryCodes.o(packageIndex);
}
public String GetCodAmount() {
return returnStates.o(packageIndex);
}
public String GetRecipientPostalCode() {
return returnPostalCodes.o(packageIndex);
}
public String GetSignedForByName() {
return signedForNames.o(packageIndex);
}
public String GetSignatureFileContents() {
return signatureFiles.o(packageIndex);
}
public String GetPodFileContents() {
return podFiles.o(packageIndex);
}
public String GetTrackingNumber() {
return trackingNumbers.o(packageIndex);
}
public String GetPackageWeight() {
return packageWeights.o(packageIndex);
}
public String GetScheduledDeliveryDate() {
return scheduledDeliveryDate.k();
}
public String GetScheduledDeliveryTime() {
return scheduledDeliveryTime.k();
}
public String GetServiceDescription() {
return serviceDescription.k();
}
public String GetPickupDate() {
return pickupDate.k();
}
public String GetEndDate() {
return endDate.k();
}
public String GetBeginDate() {
return beginDate.k();
}
public String GetReferenceNumberValue() {
return referenceNumberValue.k();
}
public String GetShipperNumber() {
return shipperNumber.k();
}
public String GetShipmentWeight() {
return shipmentWeight.k();
}
/// <summary>
/// Reads the SignatureRequired code of package index and maps "A" and "S" to text; any other code
/// is returned unchanged, and an empty code gives an empty string.
/// </summary>
public String GetContainerName(int index) {
signatureText.l();
signatureText.V(GetPackageValue("/PackageServiceOptions/SignatureRequired/Code",index));
// The code is normalised here before comparing it against the single-letter codes.
signatureText.V();
if (y(signatureText.k(),"A") == 0) {
signatureText.V("Adult Signature Required");
}
else {
if (y(signatureText.k(),"S") == 0) {
signatureText.V("Signature Required");
}
}
return signatureText.k();
}
public byte[] GetSignatureImageBytes() {
// The stored image text is converted to bytes on each call, so the buffer always reflects the
// current package.
SignatureImageBuffer.V(signatureImages.o(packageIndex));
return SignatureImageBuffer.i();
}
public byte[] GetPodImageBytes() {
PodImageBuffer.V(podImages.o(packageIndex));
return PodImageBuffer.i();
}
/// <summary>
/// Writes the current package's signature image to fileName, then records fileName in the same
/// package slot so it can be read back through PackageSignatureFile.
/// </summary>
public void SetSignatureFile(String fileName) {
do {
SignatureImageBuffer.V(signatureImages.o(packageIndex));
// The stored image text is converted in the buffer before it is written out.
SignatureImageBuffer.P();
jp(fileName,SignatureImageBuffer);
signatureFiles.s(packageIndex,fileName);
}while(false);
}
public void SetPodFile(String fileName) {
PodImageBuffer.V(podImages.o(packageIndex));
PodImageBuffer.P();
jp(fileName,PodImageBuffer);
podFiles.s(packageIndex,fileName);
}
public void SetIdentifierType(int value) {
// Only 0 to 3 are accepted; 0 and 1 write tracking and shipment numbers, 2 writes a reference
// number.
if (value < 0 || value >= 4) {
throw new EngineException(528,"Identifier Type is invalid.");
}
this.identifierType=value;
}
/// <summary>
/// Changing package rebuilds the activity list from the current shipment, so Activities always
/// describes the selected package. The index is not range-checked.
/// </summary>
public void SelectPackage(int index) {
packageIndex=index;
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
// Response paths are 1-based, so shipment index 0 becomes Shipment[1].
path.l(shipmentIndex+1);
path.k("]/");
LoadActivities(path);
}
public void SetEndDate(String value) {
endDate.V(value);
}
public void SetBeginDate(String value) {
beginDate.V(value);
}
public void SetShipperNumber(String value) {
shipperNumber.V(value);
}
private String GetResponseRoot() {
// SOAP responses wrap the payload in an envelope, so every response path is built from this root.
if (useSoap) {
return "/Envelope/Body/TrackResponse/";
}
else {
return "/TrackResponse/";
}
}
private void LoadShipFromAddress() {
int addressIndex=0;
if (useSoap) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]");
// In SOAP, addresses are a list tagged by type; "01" picks the ship-from entry. The 1-based search
// result is made 0-based for the read.
addressIndex=FindServiceIndex(path.k(),"ShipmentAddress","01")-1;
shipFromAddress.KY(y(path.k(),addressIndex,"/Address/AddressLine[1]"));
shipFromAddress.KD(y(path.k(),addressIndex,"/Address/AddressLine[2]"));
shipFromAddress.Kc(y(path.k(),addressIndex,"/Address/City"));
shipFromAddress.KQ(y(path.k(),addressIndex,"/Address/StateProvinceCode"));
shipFromAddress.Kr(y(path.k(),addressIndex,"/Address/PostalCode"));
shipFromAddress.KH(y(path.k(),addressIndex,"/Address/CountryCode"));
}
else {
shipFromAddress.KY(GetShipmentValue("/Shipper/Address/AddressLine1"));
shipFromAddress.KD(GetShipmentValue("/Shipper/Address/AddressLine2"));
shipFromAddress.Kc(GetShipmentValue("/Shipper/Address/City"));
shipFromAddress.KQ(GetShipmentValue("/Shipper/Address/StateProvinceCode"));
shipFromAddress.Kr(GetShipmentValue("/Shipper/Address/PostalCode"));
shipFromAddress.KH(GetShipmentValue("/Shipper/Address/CountryCode"));
}
}
private void LoadShipToAddress() {
int addressIndex=0;
if (useSoap) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]");
// Type "02" picks the ship-to entry from the same address list.
addressIndex=FindServiceIndex(path.k(),"ShipmentAddress","02")-1;
shipToAddress.KY(y(path.k(),addressIndex,"/Address/AddressLine[1]"));
shipToAddress.KD(y(path.k(),addressIndex,"/Address/AddressLine[2]"));
shipToAddress.Kc(y(path.k(),addressIndex,"/Address/City"));
shipToAddress.KQ(y(path.k(),addressIndex,"/Address/StateProvinceCode"));
shipToAddress.Kr(y(path.k(),addressIndex,"/Address/PostalCode"));
shipToAddress.KH(y(path.k(),addressIndex,"/Address/CountryCode"));
}
else {
shipToAddress.KY(GetShipmentValue("/ShipTo/Address/AddressLine1"));
shipToAddress.KD(GetShipmentValue("/ShipTo/Address/AddressLine2"));
shipToAddress.Kc(GetShipmentValue("/ShipTo/Address/City"));
shipToAddress.KQ(GetShipmentValue("/ShipTo/Address/StateProvinceCode"));
shipToAddress.Kr(GetShipmentValue("/ShipTo/Address/PostalCode"));
shipToAddress.KH(GetShipmentValue("/ShipTo/Address/CountryCode"));
}
}
private String GetShipmentValue(String field) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]");
return s(path.k(),field);
}
private String GetPackageValue(String field,int index) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]/");
// The position of the (index+1)th Package element is looked up first, so index counts Package
// elements only.
return y(path.k(),L(path.k(),"Package",index+1)-1,field);
}
private String GetPackageReferenceValue(String field,int referenceIndex,int index) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]/");
int packagePos=L(path.k(),"Package",index+1);
// The package path and its bracketed position are passed to the reader before the nested
// ReferenceNumber lookup.
ResponseReader.jt(path.k());
TextBuffer indexText=new TextBuffer();
indexText.V("[");
indexText.l(packagePos);
indexText.k("]");
ResponseReader.jt(indexText.k());
return m(path.k(),packagePos-1,H(path.k(),packagePos,"ReferenceNumber",referenceIndex+1)-1,field);
}
private String GetActivityValue(String field,int activityIndex,int index) {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]/");
int packagePos=L(path.k(),"Package",index+1);
ResponseReader.jt(path.k());
TextBuffer indexText=new TextBuffer();
indexText.V("[");
indexText.l(packagePos);
indexText.k("]");
ResponseReader.jt(indexText.k());
return m(path.k(),packagePos-1,H(path.k(),packagePos,"Activity",activityIndex+1)-1,field);
}
private void LoadPackages(TextBuffer path) {
int index=0;
int offset=0;
int slot=0;
int packageOffset=0;
int activityOffset=0;
int signatureDocument=0;
int podDocument=0;
// Every per-package list is sized to the package count up front, so each later write by index
// lands inside the list.
packageCount=i(path.k(),"Package");
this.statusDescriptions.h(packageCount);
this.referenceNumbers.h(packageCount);
this.deliveryDates.h(packageCount);
this.deliveryTimes.h(packageCount);
this.returnAddress1.h(packageCount);
returnAddress2.h(packageCount);
returnAddress3.h(packageCount);
returnCities.h(packageCount);
returnCountryCodes.h(packageCount);
returnStates.h(packageCount);
returnPostalCodes.h(packageCount);
signedForNames.h(packageCount);
signatureImages.h(packageCount);
signatureFiles.h(packageCount);
podImages.h(packageCount);
podFiles.h(packageCount);
trackingNumbers.h(packageCount);
packageWeights.h(packageCount);
for (index=0; index < packageCount; index++) {
// When the response gives no description, a built-in text is chosen from message codes 01 to 03;
// any other code leaves the slot empty.
if (R(GetPackageValue("/Message/Description",index)) == 0) {
if ((y(GetPackageValue("/Message/Code",index),"01")) == 0) {
statusDescriptions.s(index,"On Time: Your package is in the UPS system and is On-Time with a scheduled delivery date.");
}
else {
if ((y(GetPackageValue("/Message/Code",index),"02")) == 0) {
statusDescriptions.s(index,"Rescheduled: Your package is in the UPS system and has a rescheduled delivery date.");
}
else {
if ((y(GetPackageValue("/Message/Code",index),"03")) == 0) {
statusDescriptions.s(index,"Returned: Your package has been returned to shipper.");
}
}
}
}
else {
statusDescriptions.s(index,GetPackageValue("/Message/Description",index));
}
if (useSoap) {
offset=L(path.k(),"Package",index+1)-1;
// Address type "04" selects the return address of each package.
slot=FindServiceIndex(path.k()+"["+(offset+1)+"]","PackageAddress","04")-1;
deliveryDates.s(index,FormatDate(GetPackageValue("/DeliveryDetail/Date",index)));
deliveryTimes.s(index,FormatTime(GetPackageValue("/DeliveryDetail/Time",index)));
returnAddress1.s(index,g(path.k(),offset,slot,"/Address/AddressLine[1]"));
returnAddress2.s(index,g(path.k(),offset,slot,"/Address/AddressLine[2]"));
returnAddress3.s(index,g(path.k(),offset,slot,"/Address/AddressLine[3]"));
returnCities.s(index,g(path.k(),offset,slot,"/Address/City"));
returnCountryCodes.s(index,g(path.k(),offset,slot,"/Address/CountryCode"));
returnStates.s(index,g(path.k(),offset,slot,"/Address/StateProvinceCode"));
returnPostalCodes.s(index,g(path.k(),offset,slot,"/Address/PostalCode"));
// Signature and proof-of-delivery documents are looked up under the first activity of each
// package.
packageOffset=L(path.k(),"Package",index+1)-1;
activityOffset=H(path.k(),packageOffset+1,"Activity",1)-1;
// Document type "01" is the signature image and "02" the proof-of-delivery letter; both come from
// the Content element.
signatureDocument=FindPackageIndex(path.k(),packageOffset+1,activityOffset+1,"Document","01")-1;
podDocument=FindPackageIndex(path.k(),packageOffset+1,activityOffset+1,"Document","02")-1;
signatureImages.s(index,w(path.k(),packageOffset,activityOffset,signatureDocument,"/Content"));
podImages.s(index,w(path.k(),packageOffset,activityOffset,podDocument,"/Content"));
}
else {
deliveryDates.s(index,FormatDate(GetPackageValue("/RescheduledDeliveryDate",index)));
deliveryTimes.s(index,FormatTime(GetPackageValue("/RescheduledDeliveryTime",index)));
returnAddress1.s(index,GetPackageValue("/ReturnTo/Address/AddressLine1",index));
returnAddress2.s(index,GetPackageValue("/ReturnTo/Address/AddressLine2",index));
returnAddress3.s(index,GetPackageValue("/ReturnTo/Address/AddressLine3",index));
returnCities.s(index,GetPackageValue("/ReturnTo/Address/City",index));
returnCountryCodes.s(index,GetPackageValue("/ReturnTo/Address/CountryCode",index));
returnStates.s(index,GetPackageValue("/ReturnTo/Address/StateProvinceCode",index));
returnPostalCodes.s(index,GetPackageValue("/ReturnTo/Address/PostalCode",index));
// Without SOAP the images are read from the first activity of each package.
signatureImages.s(index,GetActivityValue("/ActivityLocation/SignatureImage/GraphicImage",0,index));
podImages.s(index,GetActivityValue("/ActivityLocation/PODLetter/HTMLImage",0,index));
}
signedForNames.s(index,GetActivityValue("/ActivityLocation/SignedForByName",0,index));
trackingNumbers.s(index,GetPackageValue("/TrackingNumber",index));
packageWeights.s(index,GetPackageValue("/PackageWeight/Weight",index));
slot=d(path.k(),"ReferenceNumber",L(path.k(),"Package",index+1));
TextBuffer references=new TextBuffer();
for (offset=0; offset < slot; offset++) {
references.k(GetPackageReferenceValue("/Value",offset,index));
// Values are joined with ", " only between items; no references leaves an empty string.
if (offset < slot - 1) {
references.k(", ");
}
}
referenceNumbers.s(index,references.k());
}
}
private void LoadActivities(TextBuffer path) {
int position=0;
int activityOffset=0;
int packageOffset=0;
int activityCount=0;
// The activity count is read once relative to the package's position; positions are then
// recomputed each pass.
position=L(path.k(),"Package",GetPackageIndex()+1)+1;
activityCount=d(path.k(),"Activity",position-1);
Activities.Clear();
int activity=0;
for (activity=0; activity < activityCount; activity++) {
position=L(path.k(),"Package",GetPackageIndex()+1);
packageOffset=position-1;
ResponseReader.jt(path.k());
TextBuffer indexText=new TextBuffer();
indexText.V("[");
indexText.l(position);
indexText.k("]");
ResponseReader.jt(indexText.k());
activityOffset=H(path.k(),position,"Activity",activity+1)-1;
// An HttpRequestData serves as the activity record; its setters are reused as fields: date, time,
// location, status description, status code, address lines, city, state, country and postal code.
HttpRequestData entry=new HttpRequestData();
entry.SetMethod(FormatDate(m(path.k(),packageOffset,activityOffset,"/Date")));
entry.SetAuthorization(FormatTime(m(path.k(),packageOffset,activityOffset,"/Time")));
entry.SetReferer(m(path.k(),packageOffset,activityOffset,"/ActivityLocation/Description"));
// The SOAP and non-SOAP schemas place status and address lines at different paths, so each has its
// own element path.
entry.SetCookie(m(path.k(),packageOffset,activityOffset,useSoap ? "/Status/Description" : "/Status/StatusType/Description"));
entry.SetBody(m(path.k(),packageOffset,activityOffset,useSoap ? "/Status/Type" : "/Status/StatusType/Code"));
entry.SetUrl(m(path.k(),packageOffset,activityOffset,useSoap ? "/ActivityLocation/Address/AddressLine[1]" : "/ActivityLocation/Address/AddressLine1"));
entry.SetHost(m(path.k(),packageOffset,activityOffset,useSoap ? "/ActivityLocation/Address/AddressLine[2]" : "/ActivityLocation/Address/AddressLine2"));
entry.SetPath(m(path.k(),packageOffset,activityOffset,"/ActivityLocation/Address/City"));
entry.SetUserAgent(m(path.k(),packageOffset,activityOffset,"/ActivityLocation/Address/StateProvinceCode"));
entry.SetFragment(m(path.k(),packageOffset,activityOffset,"/ActivityLocation/Address/CountryCode"));
entry.SetCharset(m(path.k(),packageOffset,activityOffset,"/ActivityLocation/Address/PostalCode"));
Activities.Add(entry);
}
}
public override void Reset() {
base.Reset();
identifierType=0;
shipmentId.l();
// The default request option asks for the activity history.
requestOption.V("Activity");
shipmentIndex=shipmentCount=packageIndex=packageCount=0;
bookmarkIndex=-1;
this.statusDescriptions.h();
this.referenceNumbers.h();
this.deliveryDates.h();
this.deliveryTimes.h();
this.returnAddress1.h();
this.returnAddress2.h();
this.returnAddress3.h();
this.returnCities.h();
this.returnCountryCodes.h();
this.returnStates.h();
this.returnPostalCodes.h();
this.signedForNames.h();
this.signatureImages.h();
this.signatureFiles.h();
this.podImages.h();
this.podFiles.h();
this.trackingNumbers.h();
this.packageWeights.h();
serviceDescription.l();
scheduledDeliveryDate.l();
this.scheduledDeliveryTime.l();
pickupDate.l();
endDate.l();
beginDate.l();
this.bookmarks.h();
referenceNumberValue.l();
shipperNumber.l();
Activities.Clear();
shipmentWeight.l();
shipmentType=0;
}
/// <summary>
/// Builds and sends one track request, then records every shipment's bookmark and loads shipment 0.
/// </summary>
public void SendTrackRequest(String identifier) {
XmlWriter request=new XmlWriter();
WriteRequestStart(request,"TrackRequest","http://www.ups.com/XMLSchema/XOLTWS/Track/v2.0");
request.k("<TransactionReference>\r\n");
request.k("<CustomerContext>Track</CustomerContext>\r\n");
request.k("</TransactionReference>\r\n");
// RequestAction is written only for the non-SOAP request.
request.k(useSoap ? "" : "<RequestAction>Track</RequestAction>\r\n");
request.k("<RequestOption>");
request.k(requestOption.k());
request.k("</RequestOption>\r\n");
request.k("</Request>\r\n");
WriteTrackingIdentifiers(request,identifier);
request.k("<IncludeFreight>02</IncludeFreight>\r\n");
WriteRequestEnd(request,"TrackRequest");
PrepareTrackingRequest(request.k());
// Error details are read from the Fault for SOAP and from the Response element otherwise.
ParseResponse(useSoap ? "/Envelope/Body/Fault/detail/Errors/" : "/TrackResponse/Response/");
shipmentCount=i(GetResponseRoot(),"Shipment");
bookmarks.h(shipmentCount);
int shipment=0;
for (shipment=0; shipment < shipmentCount; shipment++) {
bookmarks.s(shipment,this.y(GetResponseRoot(),L(GetResponseRoot(),"Shipment",shipment+1)-1,"/CandidateBookmark"));
}
shipmentIndex=0;
// -1 means no bookmark is sent with the next request.
bookmarkIndex=-1;
LoadShipment();
}
/// <summary>
/// Loads all values for shipmentIndex; activities are loaded before packages because package
/// loading reads activity values.
/// </summary>
private void LoadShipment() {
TextBuffer path=new TextBuffer();
path.V(GetResponseRoot());
path.k("Shipment[");
path.l(shipmentIndex+1);
path.k("]/");
shipperNumber.V(GetShipmentValue(useSoap ? "/ShipperNumber" : "/Shipper/ShipperNumber"));
LoadShipFromAddress();
LoadShipToAddress();
packageDescription.V(GetShipmentValue("/ShipmentWeight/UnitOfMeasurement/Code"));
// When the shipment has no weight unit, the first package's unit is used.
if (R(GetPackageDescription()) == 0) {
packageDescription.V(GetPackageValue("/PackageWeight/UnitOfMeasurement/Code",0));
}
LoadActivities(path);
LoadPackages(path);
serviceDescription.V(GetShipmentValue("/Service/Description"));
pickupDate.V(FormatDate(GetShipmentValue("/PickupDate")));
int detailIndex=0;
if (useSoap) {
// Delivery detail type "03" holds the scheduled date and time in SOAP responses.
detailIndex=FindServiceIndex(path.k(),"DeliveryDetail","03")-1;
scheduledDeliveryDate.V(FormatDate(y(path.k(),detailIndex,"/Date")));
scheduledDeliveryTime.V(FormatTime(y(path.k(),detailIndex,"/Time")));
}
else {
scheduledDeliveryDate.V(FormatDate(GetShipmentValue("/ScheduledDeliveryDate")));
scheduledDeliveryTime.V(FormatTime(GetShipmentValue("/ScheduledDeliveryTime")));
}
shipmentWeight.V(GetShipmentValue("/ShipmentWeight/Weight"));
shipmentId.V(GetShipmentValue(useSoap ? "/InquiryNumber/Value" : "/ShipmentIdentificationNumber"));
referenceNumberValue.V(GetShipmentValue("/ReferenceNumber/Value"));
}
private void WriteTrackingIdentifiers(XmlWriter writer,string identifier) {
if (useSoap) {
// Reference-number inquiries (type 2) send ReferenceNumber instead of InquiryNumber and
// TrackingOption.
if (GetIdentifierType() != 2) {
writer.i("InquiryNumber",identifier);
writer.i("TrackingOption",GetCustomsName(GetIdentifierType()));
}
if (bookmarkIndex >= 0) {
writer.i("CandidateBookMark",bookmarks.o(bookmarkIndex));
}
if (GetIdentifierType() == 2) {
writer.k("<ReferenceNumber>\r\n");
writer.i("Value",identifier);
writer.k("</ReferenceNumber>\r\n");
if (R(GetBeginDate()) > 0) {
writer.k("<PickupDateRange>\r\n");
writer.e("BeginDate",GetBeginDate(),true);
writer.e("EndDate",GetEndDate(),true);
writer.k("</PickupDateRange>\r\n");
}
if (R(GetShipperNumber()) != 0) {
writer.e("ShipperNumber",GetShipperNumber(),true);
}
// Ship-from and ship-to filters are written only when their postal code is set.
if (R(shipFromAddress.s()) > 0) {
writer.k("<ShipFrom>\r\n");
writer.k("<Address>\r\n");
writer.i("PostalCode",shipFromAddress.s());
writer.i("CountryCode",shipFromAddress.P());
writer.k("</Address>\r\n");
writer.k("</ShipFrom>\r\n");
}
if (R(shipToAddress.s()) > 0) {
writer.k("<ShipTo>\r\n");
writer.k("<Address>\r\n");
writer.i("PostalCode",shipToAddress.s());
writer.i("CountryCode",shipToAddress.P());
writer.k("</Address>\r\n");
writer.k("</ShipTo>\r\n");
}
}
}
else {
if (GetIdentifierType() == 0) {
writer.e("TrackingNumber",identifier,true);
}
if (GetIdentifierType() == 1) {
writer.e("ShipmentIdentificationNumber",identifier,true);
}
if (bookmarkIndex >= 0) {
writer.i("CandidateBookMark",bookmarks.o(bookmarkIndex));
}
if (GetIdentifierType() == 2) {
writer.k("<ReferenceNumber>\r\n");
writer.e("Value",identifier,true);
writer.k("</ReferenceNumber>\r\n");
}
if (R(GetBeginDate()) > 0) {
writer.k("<PickupDateRange>\r\n");
writer.e("BeginDate",GetBeginDate(),true);
writer.e("EndDate",GetEndDate(),true);
writer.k("</PickupDateRange>\r\n");
}
if (R(GetShipperNumber()) != 0) {
writer.e("ShipperNumber",GetShipperNumber(),true);
}
// The non-SOAP request filters by destination only, taken from the ship-to postal and country
// codes.
if (R(shipToAddress.s()) > 0) {
writer.e("DestinationPostalCode",shipToAddress.s(),true);
writer.e("DestinationCountryCode",shipToAddress.P(),true);
}
}
writer.k("<ShipmentType>\r\n");
writer.i("Code",ShipmentTypeName(shipmentType));
writer.k("</ShipmentType>\r\n");
}
/// <summary>
/// Answers a named option: when option.r() is true the value is returned, otherwise the option is
/// set. Options not handled here are passed to the base class, and a set always returns "".
/// </summary>
protected internal override String GetOptionValue(FieldReader option) {
if (option.C("PackageReturnAddress1")) {
if (option.r()) {
return GetShipToAddress();
}
}
else {
if (option.C("PackageReturnAddress2")) {
if (option.r()) {
return GetShipperAddress();
}
}
else {
if (option.C("PackageReturnCity")) {
if (option.r()) {
return GetRecipientCity();
}
}
else {
if (option.C("PackageReturnState")) {
if (option.r()) {
return GetCodAmount();
}
}
else {
if (option.C("PackageReturnCountryCode")) {
if (option.r()) {
return GetReferenceNumber();
}
}
else {
if (option.C("PackageReturnZipCode")) {
if (option.r()) {
return GetRecipientPostalCode();
}
}
else {
if (option.C("PackageRescheduledDeliveryDate")) {
if (option.r()) {
return GetDeliveryDate();
}
}
else {
if (option.C("PackageRescheduledDeliveryTime")) {
if (option.r()) {
return GetDeliveryTime();
}
}
else {
if (option.C("PackageSignature")) {
if (option.r()) {
// Image options return the bytes encoded as text by HttpHelper.qd.
return HttpHelper.qd(GetSignatureImageBytes());
}
}
else {
if (option.C("PackagePOD")) {
if (option.r()) {
return HttpHelper.qd(GetPodImageBytes());
}
}
else {
if (option.C("PackagePODFile")) {
if (option.r()) {
return GetPodFileContents();
}
else {
this.SetPodFile(option.w());
}
}
else {
if (option.C("PackageSignatureFile")) {
if (option.r()) {
return GetSignatureFileContents();
}
else {
this.SetSignatureFile(option.w());
}
}
else {
if (option.C("WeightUnit")) {
if (option.r()) {
return GetPackageDescription();
}
}
else {
if (option.C("ShipmentCount")) {
if (option.r()) {
return IConfigurable.P(shipmentCount);
}
}
else {
if (option.C("ShipmentIndex")) {
if (option.r()) {
return IConfigurable.P(shipmentIndex);
}
// Setting ShipmentIndex reloads every shipment and package value from the current response.
shipmentIndex=option.e();
LoadShipment();
}
else {
if (option.C("ShipmentBookmarkIndex")) {
if (option.r()) {
if (bookmarkIndex < 0) {
return "";
}
return IConfigurable.P(bookmarkIndex);
}
// The bookmark index only takes effect on the next request; the current shipment is reloaded now.
bookmarkIndex=option.e();
LoadShipment();
}
else {
if (option.C("ShipmentBookmark")) {
if (option.r()) {
if (shipmentIndex == -1) {
return "";
}
return bookmarks.o(shipmentIndex);
}
}
else {
if (option.C("RequestOption")) {
if (option.r()) {
return requestOption.k();
}
requestOption.V(option.d());
}
else {
if (option.C("SignatureRequired")) {
if (option.r()) {
return GetContainerName(option.t());
}
}
else {
if (option.C("EventStatusCode")) {
if (option.r()) {
// Reads the status code of activity option.t(); the index must lie inside the loaded activity
// list.
return ((HttpRequestData)Activities.C(option.t())).GetBody();
}
}
else {
return base.GetOptionValue(option);
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
return "";
}
}
}
