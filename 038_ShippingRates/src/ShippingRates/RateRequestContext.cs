/*
 * Builds the freight-rate request sections driven by service flags and reads rate replies back
 * into lists that named parameters can then query. WriteSpecialServiceTypes, WriteCodDetail,
 * WriteHomeDeliveryPremiumDetail and WriteFreightGuaranteeDetail each test the same
 * base.specialServiceFlags bits, so one flag can produce both a type element and a matching detail
 * block. WriteRequestedPackageLineItem writes one package, and it can change that package's flags
 * and the first package before writing. ParseRateReplies clears and refills RateReplies and
 * PackageRates, and the GetParameter branches index into those lists. Reset restores the defaults,
 * including "USD", "0.00" and "16".
 */
using System;
namespace ShippingRates {
/// <summary>
/// Extends FedExFreightRequest, and reads specialServiceFlags, shipDate, packages, useSoap and
/// packageCount from the base class.
/// </summary>
internal class RateRequestContext:FedExFreightRequest{
/// <summary>
/// Passed through LookupPackagingType as the shipment CodDetail CollectionType, and Reset sets it
/// to 0.
/// </summary>
protected internal int CollectionType;
protected internal int ItemCount;
/// <summary>
/// Value 1 writes both Date and PhoneNumber in the home-delivery block, 0 writes PhoneNumber only,
/// and any other value writes neither.
/// </summary>
protected internal int HomeDeliveryType;
protected internal int RateIndex;
/// <summary>
/// Value 0 selects per-reply parsing and the shipment-level DRY_ICE element. Values 15 and 16 drop
/// the COD collection amount, and 15 also drops the dangerous-goods Accessibility element.
/// </summary>
protected internal int ServiceMode;
/// <summary>
/// When true, ParseRateReplies also fills PackageRates. It is set and read only through the
/// "IncludePackageRates" parameter.
/// </summary>
protected internal bool IncludePackageRates;
protected  internal AddressData RequestedShipment=new AddressData();
protected internal AddressData RecipientAddress=new AddressData();
protected internal FreightGuaranteeInfo FreightGuarantee=new FreightGuaranteeInfo();
protected internal PayorData Payor=new PayorData();
/// <summary>
/// Holds one AddOnInfo per parsed rate reply. PackageRates holds one PackageRateDetail per reply,
/// and both are cleared at the start of each parse and by Reset.
/// </summary>
protected internal ItemList RateReplies=new ItemList();
protected internal ItemList PackageRates=new ItemList();
protected internal TextBuffer CodAmount=new TextBuffer();
/// <summary>
/// Reset sets this to "USD". GetServerUrl reads it, and that value is written as every Currency
/// element in the request.
/// </summary>
protected internal TextBuffer CurrencyCode=new TextBuffer();
protected internal TextBuffer HomeDeliveryDate=new TextBuffer();
protected internal TextBuffer HomeDeliveryPhone=new TextBuffer();
protected internal TextBuffer DryIceWeight=new TextBuffer();
protected internal TextBuffer CustomerTransactionId=new TextBuffer();
/// <summary>
/// Reset sets this to "16", and it is read and written through the "APIVersion" parameter.
/// </summary>
protected internal TextBuffer ApiVersion=new TextBuffer();
public RateRequestContext(object owner,object settings):base(owner,settings)
{
}
/// <summary>
/// Returns the RateReplies list itself, so a caller holding it sees the contents that a later
/// ParseRateReplies clears and refills.
/// </summary>
public ItemList GetVolumeUnit()
{
return RateReplies;
}
public AddressData GetRecipientAddress()
{
return RecipientAddress;
}
/// <summary>
/// Returns RequestedShipment, the same object that SetRequestedShipment replaces.
/// </summary>
public AddressData GetWeightUnit()
{
return RequestedShipment;
}
/// <summary>
/// These setters replace the held reference. Reset then acts on whichever instance is held at that
/// time.
/// </summary>
public void SetRecipientAddress(AddressData value)
{
RecipientAddress=value;
}
public void SetRequestedShipment(AddressData value)
{
RequestedShipment=value;
}
public void SetFreightGuarantee(FreightGuaranteeInfo value)
{
FreightGuarantee=value;
}
public FreightGuaranteeInfo GetFreightGuarantee()
{
return FreightGuarantee;
}
public PayorData GetPayor()
{
return Payor;
}
public virtual void SetPayor(PayorData value)
{
Payor=value;
} 
/// <summary>
/// Reads CodAmount. The next getters read CollectionType, CurrencyCode, ItemCount and
/// HomeDeliveryDate respectively.
/// </summary>
public string GetSizeUnit()
{
return CodAmount.k();
}
public int GetConnectionKey()
{
return CollectionType;
}
public string GetServerUrl()
{
return CurrencyCode.k();
}
public int GetRequestText()
{
return ItemCount;
}
public string GetProductVersionText()
{
return HomeDeliveryDate.k();
}
public string GetHomeDeliveryPhone()
{
return HomeDeliveryPhone.k();
}
public int GetHomeDeliveryType()
{
return HomeDeliveryType;
}
public string GetDryIceWeight()
{
return DryIceWeight.k();
}
public int GetRateIndex()
{
return RateIndex;
}
public int GetServiceMode()
{
return ServiceMode;
}
public string GetCustomerTransactionId()
{
return CustomerTransactionId.k();
}
/// <summary>
/// The COD amount block in WriteCodDetail is written only when CodAmount.Q() is positive.
/// </summary>
public void SetCodAmount(string value)
{
CodAmount.V(value);
}
public void SetCollectionType(int value)
{
CollectionType=value;
}
public void SetItemCount(int value)
{
ItemCount=value;
}
public void SetCurrencyCode(string value)
{
CurrencyCode.V(value);
}
public void SetHomeDeliveryDate(string value)
{
HomeDeliveryDate.V(value);
}
public void SetHomeDeliveryPhone(string value)
{
HomeDeliveryPhone.V(value);
}
public void SetHomeDeliveryType(int value)
{
HomeDeliveryType=value;
}
public void SetDryIceWeight(string value)
{
DryIceWeight.V(value);
}
public void SetRateIndex(int value)
{
RateIndex=value;
}
public void SetServiceMode(int value)
{
ServiceMode=value;
}
public void SetCustomerTransactionId(string value)
{
CustomerTransactionId.V(value);
}
/// <summary>
/// Each flag is tested on its own, in a fixed order, so several elements can be written in one call
/// and no flag excludes another.
/// </summary>
protected  internal void WriteSpecialServiceTypes(XmlWriter writer)
{
if((base.specialServiceFlags&RequestBase.aws)!=0L)
{
writer.k("<SpecialServiceTypes>BROKER_SELECT_OPTION</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.W)!=0L)
{
writer.k("<SpecialServiceTypes>CALL_BEFORE_DELIVERY</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.awt)!=0L)
{
writer.k("<SpecialServiceTypes>COD</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.awu)!=0L)
{
writer.k("<SpecialServiceTypes>CUSTOM_DELIVERY_WINDOW</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.awv)!=0L)
{
writer.k("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.aww)!=0L)
{
writer.k("<SpecialServiceTypes>DO_NOT_BREAK_DOWN_PALLETS</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.K)!=0L)
{
writer.k("<SpecialServiceTypes>DO_NOT_STACK_PALLETS</SpecialServiceTypes>\r\n");
}
// With ServiceMode other than 0, this shipment element is skipped and
// WriteRequestedPackageLineItem pushes dry ice onto each package instead.
if((base.specialServiceFlags&RequestBase.E)!=0L&&GetServiceMode()==0)
{
writer.k("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.awx)!=0L)
{
writer.k("<SpecialServiceTypes>EAST_COAST_SPECIAL</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.awy)!=0L)
{
writer.k("<SpecialServiceTypes>ELECTRONIC_TRADE_DOCUMENTS</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.r)!=0L)
{
writer.k("<SpecialServiceTypes>EVENT_NOTIFICATION</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.O)!=0L)
{
writer.k("<SpecialServiceTypes>FOOD</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axa)!=0L)
{
writer.k("<SpecialServiceTypes>FREIGHT_GUARANTEE</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axb)!=0L)
{
writer.k("<SpecialServiceTypes>FUTURE_DAY_SHIPMENT</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axc)!=0L)
{
writer.k("<SpecialServiceTypes>HOLD_AT_LOCATION</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.p)!=0L)
{
writer.k("<SpecialServiceTypes>HOME_DELIVERY_PREMIUM</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axe)!=0L)
{
writer.k("<SpecialServiceTypes>INSIDE_DELIVERY</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axf)!=0L)
{
writer.k("<SpecialServiceTypes>INSIDE_PICKUP</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axd)!=0L)
{
writer.k("<SpecialServiceTypes>INTERNATIONAL_CONTROLLED_EXPORT_SERVICE</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.Wt)!=0L)
{
writer.k("<SpecialServiceTypes>INTERNATIONAL_TRAFFIC_IN_ARMS_REGULATIONS</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axg)!=0L)
{
writer.k("<SpecialServiceTypes>LIFTGATE_DELIVERY</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axh)!=0L)
{
writer.k("<SpecialServiceTypes>LIFTGATE_PICKUP</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axi)!=0L)
{
writer.k("<SpecialServiceTypes>LIMITED_ACCESS_DELIVERY</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axj)!=0L)
{
writer.k("<SpecialServiceTypes>LIMITED_ACCESS_PICKUP</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axk)!=0L)
{
writer.k("<SpecialServiceTypes>PENDING_SHIPMENT</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.axl)!=0L)
{
writer.k("<SpecialServiceTypes>POISON</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.WL)!=0L)
{
writer.k("<SpecialServiceTypes>PROTECTION_FROM_FREEZING</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.WW)!=0L)
{
writer.k("<SpecialServiceTypes>RETURN_SHIPMENT</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.WX)!=0L)
{
writer.k("<SpecialServiceTypes>SATURDAY_DELIVERY</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.Wg)!=0L)
{
writer.k("<SpecialServiceTypes>SATURDAY_PICKUP</SpecialServiceTypes>\r\n");
}
if((base.specialServiceFlags&RequestBase.WY)!=0L)
{
writer.k("<SpecialServiceTypes>TOP_LOAD</SpecialServiceTypes>\r\n");
}
}
/// <summary>
/// Runs only when the awt flag is set, the same bit that writes the COD type element, so both
/// appear together.
/// </summary>
protected  internal void WriteCodDetail(XmlWriter writer)
{
if((base.specialServiceFlags&RequestBase.awt)!=0L)
{
writer.k("<CodDetail>\r\n");
// For example, with CodAmount "100.00" and ServiceMode 15, CollectionType, CodRecipient and
// ReferenceIndicator are still written but CodCollectionAmount is not.
if(CodAmount.Q()>0&&ServiceMode!=15&&ServiceMode!=16)
{
writer.k("<CodCollectionAmount>\r\n");
writer.i("Currency",GetServerUrl());
writer.i("Amount",CodAmount.k());
writer.k("</CodCollectionAmount>\r\n");
}
// The recipient address comes from RecipientAddress, so SetRecipientAddress must run before this
// if a different address is wanted.
writer.i("CollectionType",this.LookupPackagingType(CollectionType));
writer.k("<CodRecipient>");
this.y(writer,RecipientAddress,"Address");
writer.k("</CodRecipient>");
writer.i("ReferenceIndicator",GetIndiciaLabel(codReferenceIndicator));
writer.k("</CodDetail>\r\n");
}
}
/// <summary>
/// Runs only when flag p is set, the same bit that writes HOME_DELIVERY_PREMIUM.
/// </summary>
protected  internal void WriteHomeDeliveryPremiumDetail(XmlWriter writer)
{
if((base.specialServiceFlags&RequestBase.p)!=0L)
{
writer.k("<HomeDeliveryPremiumDetail>\r\n");
writer.i("HomeDeliveryPremiumType",ProcessPackage(HomeDeliveryType));
// For example, HomeDeliveryType 1 writes Date then PhoneNumber, and 0 writes only PhoneNumber.
if(HomeDeliveryType==1)
{
writer.i("Date",HomeDeliveryDate.k());
}
if(HomeDeliveryType==1||HomeDeliveryType==0)
{
writer.i("PhoneNumber",HomeDeliveryPhone.k());
}
writer.k("</HomeDeliveryPremiumDetail>\r\n");
}
}
/// <summary>
/// Uses flag axa, the same bit as the FREIGHT_GUARANTEE type element, and writes the Type and Date
/// held in FreightGuarantee.
/// </summary>
protected  internal void WriteFreightGuaranteeDetail(XmlWriter writer)
{
if((base.specialServiceFlags&RequestBase.axa)!=0L)
{
writer.k("<FreightGuaranteeDetail>\r\n");
writer.i("Type",this.LookupRoleType(FreightGuarantee.T()));
writer.i("Date",FreightGuarantee.q());
writer.k("</FreightGuaranteeDetail>\r\n");
}
}
/// <summary>
/// index is zero-based into packages, and SequenceNumber is index+1, so index 0 writes 1.
/// </summary>
protected  internal void WriteRequestedPackageLineItem(XmlWriter writer,int index)
{
writer.k("<RequestedPackageLineItems>\r\n");
writer.E("SequenceNumber",index+1);
Package item=(Package)packages.C(index);
writer.E("GroupPackageCount",item.FQ());
if(((IConfigurable)this).R(item.YX())!=0&&N(item.YX(),2)!=0.0)
{
writer.k("<InsuredValue>\r\n");
writer.i("Currency",GetServerUrl());
writer.i("Amount",item.YX());
writer.k("</InsuredValue>\r\n");
}
writer.k("<Weight>\r\n");
writer.i("Units",base.GetWeightUnit());
// This reads the base class value through base., not this class's GetProductVersionText. With
// exactly one package, that value is copied onto the first package by Wk when the package's FX()
// matches "0.0" or ServiceMode is 0, and this happens before the weight Value below is written
// from item.FX().
if(packages.r()==1&&((IConfigurable)this).R(base.GetProductVersionText())!=0&&this.y(base.GetProductVersionText(),"0.0")!=0)
{
Package first=(Package)packages.C(0);
if(this.y(first.FX(),"0.0")==0||GetServiceMode()==0)first.Wk(base.GetProductVersionText());
}
writer.e("Value",item.FX(),true);
writer.k("</Weight>\r\n");
// Dimensions and their unit are written only when YQ() equals 31.
if(item.YQ()==31)
{
writer.k("<Dimensions>\r\n");
writer.E("Length",item.Yw());
writer.E("Width",item.FU());
writer.E("Height",item.YF());
writer.i("Units",base.GetSizeUnit());
writer.k("</Dimensions>\r\n");
}
writer.k("<SpecialServicesRequested>\r\n");
// flags is a local copy of FF(). The two additions below are also passed to aE, but the detail
// sections from the COD check onward test item.FF() again rather than flags.
long flags=item.FF();
if(item.FO()!=0&&item.FO()!=4)
{
flags|=128L;
item.aE(flags);
}
// The shipment dry-ice flag is pushed onto the package as flag 4 when the mode is not 0. This
// covers the case where the shipment-level DRY_ICE above was skipped.
if((base.specialServiceFlags&RequestBase.E)!=0L&&GetServiceMode()!=0)
{
flags|=4L;
item.aE(flags);
}
// Elements follow this code order and not bit order, so bit 256 (ALCOHOL) is written before bit 1.
if((flags&256L)!=0L)
{
writer.k("<SpecialServiceTypes>ALCOHOL</SpecialServiceTypes>\r\n");
}
if((flags&1L)!=0L)
{
writer.k("<SpecialServiceTypes>APPOINTMENT_DELIVERY</SpecialServiceTypes>\r\n");
}
if((flags&2L)!=0L)
{
writer.k("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
}
if((flags&4L)!=0L)
{
writer.k("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
}
if((flags&8L)!=0L)
{
writer.k("<SpecialServiceTypes>PRIORITY_ALERT</SpecialServiceTypes>\r\n");
}
if((flags&16L)!=0L)
{
writer.k("<SpecialServiceTypes>NON_STANDARD_CONTAINER</SpecialServiceTypes>\r\n");
}
if((flags&128L)!=0L)
{
writer.k("<SpecialServiceTypes>SIGNATURE_OPTION</SpecialServiceTypes>\r\n");
}
// The currency, amount and collection type are written before the required-amount test.
// EngineException 530 is thrown when that test on w() is zero.
if((item.FF()&32L)!=0L)
{
writer.k("<SpecialServiceTypes>COD</SpecialServiceTypes>\r\n");
writer.k("<CodDetail><CodCollectionAmount>\r\n");
writer.i("Currency",GetServerUrl());
writer.e("Amount",item.w(),true);
writer.k("</CodCollectionAmount>\r\n");
writer.i("CollectionType",this.LookupPackagingType(item.R()));
if(((IConfigurable)this).R(item.w())==0)
{
throw new EngineException(530,"Package COD Amount is required to be provided for a COD package");
}
writer.k("</CodDetail>\r\n");
}
// For ServiceMode 15, the DangerousGoodsDetail element is written empty.
if((item.FF()&2L)!=0L)
{
writer.k("<DangerousGoodsDetail>\r\n");
if(GetServiceMode()!=15)
{
writer.i("Accessibility",item.d()?"ACCESSIBLE":"INACCESSIBLE");
}
writer.k("</DangerousGoodsDetail>\r\n");
}
if((item.FF()&4L)!=0L)
{
a(writer,index);
}
// The signature option name comes from FO() through LookupPrintedBillOfLading.
if((item.FF()&128L)!=0L)
{
writer.k("<SignatureOptionDetail>\r\n");
writer.i("OptionType",LookupPrintedBillOfLading(item.FO()));
writer.k("</SignatureOptionDetail>\r\n");
}
writer.k("</SpecialServicesRequested>\r\n");
writer.k("</RequestedPackageLineItems>\r\n");
}
/// <summary>
/// The whole block is written only when the test on Payor.y() is positive. PaymentType is always
/// SENDER, and two StreetLines elements come from separate payor fields.
/// </summary>
protected  internal void WriteShippingChargesPayment(XmlWriter writer)
{
if(((IConfigurable)this).R(Payor.y())>0)
{
writer.k("ShippingChargesPayment",true);
writer.i("PaymentType","SENDER");
writer.k("<Payor>\r\n");
writer.k("<ResponsibleParty>\r\n");
writer.e("AccountNumber",Payor.y(),true);
writer.k("<Contact>\r\n");
writer.e("PersonName",Payor.k(),true);
writer.k("</Contact>\r\n");
writer.k("<Address>");
writer.i("StreetLines",Payor.h());
writer.i("StreetLines",Payor.d());
writer.i("City",Payor.P());
writer.i("StateOrProvinceCode",Payor.o());
writer.i("PostalCode",Payor.T());
writer.e("CountryCode",Payor.F(),true);
writer.k("</Address>");
writer.k("</ResponsibleParty>\r\n");
writer.k("</Payor>\r\n");
writer.C("ShippingChargesPayment");
}
}
/// <summary>
/// useSoap selects the envelope prefix. Both forms end with "/", and the path helpers below build
/// on that.
/// </summary>
protected  internal string GetRateReplyBasePath()
{
return useSoap?"/Envelope/Body/RateReply/":"/RateReply/";
}
protected  internal string GetRatedShipmentBasePath()
{
return useSoap?"/Envelope/Body/RateReply/RateReplyDetails/":"/RateReply/RateReplyDetails/";
}
protected  internal string GetRateReplyValue(int replyIndex,int shipmentIndex,string path)
{
return this.m(this.GetRateReplyBasePath(),replyIndex,shipmentIndex,path);
}
protected  internal string GetRateReplyText(int replyIndex,string path)
{
return this.y(this.GetRateReplyBasePath(),replyIndex,path);
}
/// <summary>
/// shipmentIndex is made one-based for L, and 1 is taken from the result, so shipmentIndex 0 reads
/// the position that L returns for occurrence 1, less one.
/// </summary>
protected  internal string GetRatedShipmentText(string path,int replyIndex,int shipmentIndex)
{
return this.y(this.GetRatedShipmentBasePath(),L(this.GetRatedShipmentBasePath(),"RatedShipmentDetails",shipmentIndex+1)-1,path);
}
/// <summary>
/// Checks up to four consecutive RatedShipmentDetails positions from the one L finds for start+1.
/// It returns the one-based step at which the rate type matches, or 0 if none match; for example, a
/// match on the third step returns 3.
/// </summary>
protected  internal int FindPayorRateIndex(string rateType,string path,int start)
{
TextBuffer basePath=new TextBuffer();
basePath.k(this.GetRatedShipmentBasePath());
TextBuffer value=new TextBuffer();
int position=L(basePath.k(),"RatedShipmentDetails",start+1);
ResponseReader.jt(basePath.k());
for(int number=1;number<=4;number++)
{
value.V(this.y(basePath.k(),position-1,path));
if(this.y(value.k(),rateType)==0)
{
return number;
}
position++;
}
return 0;
}
/// <summary>
/// A package-level match is preferred. For example, package 0 and shipment 2 give 2, while package
/// 1 gives 1 whatever the shipment result.
/// </summary>
protected  internal int GetAccountPayorIndex()
{
int packageIndex=this.FindPayorRateIndex("PAYOR_ACCOUNT_PACKAGE","/ShipmentRateDetail/RateType",0);
int shipmentIndex=this.FindPayorRateIndex("PAYOR_ACCOUNT_SHIPMENT","/ShipmentRateDetail/RateType",0);
return packageIndex==0?shipmentIndex:packageIndex;
}
protected  internal int GetListPayorIndex()
{
int packageIndex=this.FindPayorRateIndex("PAYOR_LIST_PACKAGE","/ShipmentRateDetail/RateType",0);
int shipmentIndex=this.FindPayorRateIndex("PAYOR_LIST_SHIPMENT","/ShipmentRateDetail/RateType",0);
return packageIndex==0?shipmentIndex:packageIndex;
}
/// <summary>
/// Fills a single AddOnInfo when ServiceMode is non-zero, or one per RateReplyDetails node when it
/// is 0. Package rates are added only when IncludePackageRates is set.
/// </summary>
protected  internal void ParseRateReplies()
{
TextBuffer timestamp=new TextBuffer();
TextBuffer dayOfWeek=new TextBuffer();
TextBuffer transitTime=new TextBuffer();
RateReplies.Clear();
PackageRates.Clear();
AddOnInfo reply;
if(ServiceMode==0)
{
int count=this.i(this.GetRateReplyBasePath(),"RateReplyDetails");
for(int replyNumber=0;replyNumber<count;replyNumber++)
{
reply=new AddOnInfo();
int replyIndex=L(this.GetRateReplyBasePath(),"RateReplyDetails",replyNumber+1)-1;
reply.Xy(GetRateReplyText(replyIndex,"/ServiceType"));
reply.Xq(GetCountryIndex(reply.ib()));
reply.Xj(GetRateReplyText(replyIndex,"/RatedShipmentDetails/ShipmentRateDetail/RateScale"));
reply.Xm(GetRateReplyText(replyIndex,"/RatedShipmentDetails/ShipmentRateDetail/RateZone"));
transitTime.V(GetRateReplyText(replyIndex,"/TransitTime"));
dayOfWeek.V(GetRateReplyText(replyIndex,"/DeliveryDayOfWeek"));
timestamp.V(GetRateReplyText(replyIndex,"/DeliveryTimestamp"));
reply.Xi(GetRateReplyText(replyIndex,"/SignatureOption"));
TextBuffer rateType=new TextBuffer();
ResponseReader.jt(this.GetRateReplyBasePath());
int accountPackage=-1;
int accountShipment=-1;
int listPackage=-1;
int listShipment=-1;
// Five RatedShipmentDetails positions (0 to 4) are examined. A later match of the same rate type
// overwrites an earlier one, and -1 marks a type that was not found.
for(int detailNumber=0;detailNumber<=4;detailNumber++)
{
ResponseReader.jt(this.GetRateReplyBasePath());
int shipmentIndex=H(this.GetRateReplyBasePath(),replyIndex+1,"RatedShipmentDetails",detailNumber+1)-1;
rateType.V(GetRateReplyValue(replyIndex,shipmentIndex,"/ShipmentRateDetail/RateType"));
if(this.y(rateType.k(),"PAYOR_ACCOUNT_PACKAGE")==0)
{
accountPackage=shipmentIndex;
}
else if(this.y(rateType.k(),"PAYOR_ACCOUNT_SHIPMENT")==0)
{
accountShipment=shipmentIndex;
}
else if(this.y(rateType.k(),"PAYOR_LIST_PACKAGE")==0)
{
listPackage=shipmentIndex;
}
else if(this.y(rateType.k(),"PAYOR_LIST_SHIPMENT")==0)
{
listShipment=shipmentIndex;
}
}
// As in GetAccountPayorIndex, the package rate wins over the shipment rate. If both are -1, the
// matching fields below are left unset.
int accountIndex=(accountPackage==-1)?accountShipment:accountPackage;
int listIndex=(listPackage==-1)?listShipment:listPackage;
ResponseReader.jt(this.GetRateReplyBasePath());
if(accountIndex!=-1)
{
reply.Xl(GetRateReplyValue(replyIndex,accountIndex,"/EffectiveNetDiscount/Amount"));
reply.C(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/TotalBaseCharge/Amount"));
reply.s(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/TotalNetCharge/Amount"));
reply.d(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/TotalFreightDiscounts/Amount"));
reply.k(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/TotalSurcharges/Amount"));
reply.Eu(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/CurrencyExchangeRate/FromCurrency"));
reply.EX(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/CurrencyExchangeRate/IntoCurrency"));
reply.EE(GetRateReplyValue(replyIndex,accountIndex,"/ShipmentRateDetail/CurrencyExchangeRate/Rate"));
}
if(listIndex!=-1)
{
reply.Xd(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/TotalBaseCharge/Amount"));
reply.Xn(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/TotalNetCharge/Amount"));
reply.Xk(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/TotalFreightDiscounts/Amount"));
reply.XG(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/TotalSurcharges/Amount"));
reply.El(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/CurrencyExchangeRate/FromCurrency"));
reply.Ep(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/CurrencyExchangeRate/IntoCurrency"));
reply.EA(GetRateReplyValue(replyIndex,listIndex,"/ShipmentRateDetail/CurrencyExchangeRate/Rate"));
}
// The order matters. Transit time is first derived from the timestamp and shipDate, then the
// timestamp from transit time, then the day of week from transit time, which may have just been
// derived. So a reply with only a timestamp ends up with all three.
if(transitTime.Q()==0&&timestamp.Q()>0)
{
this.ComputeDaysBetween(transitTime,shipDate,timestamp);
}
if(timestamp.Q()==0&&transitTime.Q()>0)
{
this.FormatDate(timestamp,shipDate,transitTime);
}
if(dayOfWeek.Q()==0&&transitTime.Q()>0)
{
this.m(dayOfWeek,shipDate,transitTime);
}
reply.Xu(timestamp.k());
reply.XX(dayOfWeek.k());
reply.Xr(transitTime.k());
TextBuffer details=new TextBuffer();
// Collects the reply node text into details through w, using the one-based position returned by L.
w(this.GetRateReplyBasePath(),details,L(this.GetRateReplyBasePath(),"RateReplyDetails",replyNumber+1));
reply.h(details.k());
RateReplies.Add(reply);
}
}
else
{
reply=new AddOnInfo();
reply.Xi(s(this.GetRateReplyBasePath(),"RateReplyDetails/SignatureOption"));
transitTime.V(s(this.GetRateReplyBasePath(),"RateReplyDetails/TransitTime"));
timestamp.V(s(this.GetRateReplyBasePath(),"RateReplyDetails/DeliveryTimestamp"));
dayOfWeek.V(s(this.GetRateReplyBasePath(),"RateReplyDetails/DeliveryDayOfWeek"));
if(transitTime.Q()==0&&timestamp.Q()>0)
{
this.ComputeDaysBetween(transitTime,shipDate,timestamp);
}
if(timestamp.Q()==0&&transitTime.Q()>0)
{
this.FormatDate(timestamp,shipDate,transitTime);
}
if(dayOfWeek.Q()==0&&transitTime.Q()>0)
{
this.m(dayOfWeek,shipDate,transitTime);
}
int accountIndex=GetAccountPayorIndex()-1;
int listIndex=GetListPayorIndex()-1;
reply.Xu(timestamp.k());
reply.XX(dayOfWeek.k());
reply.Xr(transitTime.k());
reply.Xy(LookupAlternateState(ServiceMode));
reply.Xq(ServiceMode);
reply.Xj(GetRatedShipmentText("/ShipmentRateDetail/RateScale",0,accountIndex));
reply.Xm(GetRatedShipmentText("/ShipmentRateDetail/RateZone",0,accountIndex));
reply.Xi(s(this.GetRateReplyBasePath(),"RateReplyDetails/SignatureOption"));
reply.Xm(GetRatedShipmentText("/ShipmentRateDetail/RateZone",0,accountIndex));
reply.Xj(GetRatedShipmentText("/ShipmentRateDetail/RateScale",0,accountIndex));
reply.Xl(GetRatedShipmentText("/EffectiveNetDiscount/Amount",0,accountIndex));
reply.s(GetRatedShipmentText("/ShipmentRateDetail/TotalNetCharge/Amount",0,accountIndex));
reply.d(GetRatedShipmentText("/ShipmentRateDetail/TotalFreightDiscounts/Amount",0,accountIndex));
reply.C(GetRatedShipmentText("/ShipmentRateDetail/TotalBaseCharge/Amount",0,accountIndex));
reply.k(GetRatedShipmentText("/ShipmentRateDetail/TotalSurcharges/Amount",0,accountIndex));
reply.Xn(GetRatedShipmentText("/ShipmentRateDetail/TotalNetCharge/Amount",0,listIndex));
reply.Xk(GetRatedShipmentText("/ShipmentRateDetail/TotalFreightDiscounts/Amount",0,listIndex));
reply.Xd(GetRatedShipmentText("/ShipmentRateDetail/TotalBaseCharge/Amount",0,listIndex));
reply.XG(GetRatedShipmentText("/ShipmentRateDetail/TotalSurcharges/Amount",0,listIndex));
reply.Eu(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/FromCurrency",0,accountIndex));
reply.EX(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/IntoCurrency",0,accountIndex));
reply.EE(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/Rate",0,accountIndex));
reply.El(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/FromCurrency",0,listIndex));
reply.Ep(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/IntoCurrency",0,listIndex));
reply.EA(GetRatedShipmentText("/ShipmentRateDetail/CurrencyExchangeRate/Rate",0,listIndex));
RateReplies.Add(reply);
}
if(IncludePackageRates)
{
// Mode 0 walks every RateReplyDetails node, and other modes walk only the first.
int replyCount=(ServiceMode==0)?this.i(this.GetRateReplyBasePath(),"RateReplyDetails"):1;
TextBuffer path=new TextBuffer();
for(int replyNumber=1;replyNumber<=replyCount;replyNumber++)
{
PackageRateDetail detail=new PackageRateDetail();
path.V(this.GetRateReplyBasePath());
path.k("/RateReplyDetails[");
path.l(replyNumber);
path.k("]");
// replyLength and shipmentLength record the path length so iV can cut back to that prefix before
// each next segment is appended. This keeps the bracketed positions from piling up.
int replyLength=path.Q();
int shipmentCount=this.i(path.k(),"RatedShipmentDetails");
for(int shipmentNumber=1;shipmentNumber<=shipmentCount;shipmentNumber++)
{
path.iV(replyLength);
path.k("/RatedShipmentDetails[");
path.l(shipmentNumber);
path.k("]");
int shipmentLength=path.Q();
int ratedPackageCount=this.i(path.k(),"RatedPackages");
for(int packageNumber=1;packageNumber<=ratedPackageCount;packageNumber++)
{
path.iV(shipmentLength);
path.k("/RatedPackages[");
path.l(packageNumber);
path.k("]");
detail.R(detail.m()+1);
detail.P(detail.m()-1);
// XPath positions here are one-based, while d receives the zero-based packageNumber-1.
detail.d(packageNumber-1);
detail.C(s(path.k(),"/PackageRateDetail/RateType"));
detail.s(s(path.k(),"/PackageRateDetail/BaseCharge/Amount"));
detail.m(s(path.k(),"/PackageRateDetail/NetCharge/Amount"));
detail.l(s(path.k(),"/PackageRateDetail/TotalSurcharges/Amount"));
detail.B(s(path.k(),"/PackageRateDetail/TotalFreightDiscounts/Amount"));
}
}
if(detail.m()>0)
{
detail.P(0);
}
PackageRates.Add(detail);
}
}
}
/// <summary>
/// base.Reset runs first, and then this class's fields return to their defaults, ending with
/// SetPackageCount(0).
/// </summary>
public override void Reset()
{
base.Reset();
CodAmount.l();
CollectionType=0;
ServiceMode=0;
// The chained assignment sets both RateIndex and ItemCount to 0.
ItemCount=(RateIndex=0);
IncludePackageRates=false;
CurrencyCode.V("USD");
HomeDeliveryDate.l();
HomeDeliveryPhone.l();
HomeDeliveryType=0;
RequestedShipment.Lk();
RecipientAddress.Lk();
base.shipDate.l();
DryIceWeight.V("0.00");
ApiVersion.V("16");
RateReplies.Clear();
PackageRates.Clear();
CustomerTransactionId.l();
FreightGuarantee.h();
SetPackageCount(0);
}
/// <summary>
/// Each branch matches one name and then tests field.r(). When r() holds, the current value is
/// returned; otherwise a new value is stored and control falls to the final return "". Names not
/// matched here go to base.GetParameter.
/// </summary>
protected  internal override string GetParameter(FieldReader field)
{
int  index;
PackageRateDetail  detail;
bool  skip=!field.C("DryIceCount");
if(!skip)
{
skip=!field.r();
if(!skip)
{
// The count is held in the base packageCount buffer rather than in a field of this class.
return string.Concat("",packageCount.J());
}
packageCount.V(field.w());
}
else
{
skip=!field.C("DryIceWeight");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return this.GetDryIceWeightText();
}
SetDryIceWeightText(field.w());
}
else
{
skip=!field.C("CurrencyCode");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return this.GetServerUrl();
}
this.SetCurrencyCode(field.w());
}
else
{
skip=!field.C("CustomerTransactionId");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return this.GetCustomerTransactionId();
}
this.SetCustomerTransactionId(field.d());
}
else
{
// The six currency names are read-only. field.t() indexes RateReplies and the entry is cast to
// AddOnInfo, and a set request falls through to return "".
skip=!field.C("AccountFromCurrency");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).ic();
}
}
else
{
skip=!field.C("AccountIntoCurrency");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).iS();
}
}
else
{
skip=!field.C("AccountExchangeRate");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).iz();
}
}
else
{
skip=!field.C("ListFromCurrency");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).lk();
}
}
else
{
skip=!field.C("ListIntoCurrency");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).li();
}
}
else
{
skip=!field.C("ListExchangeRate");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return ((AddOnInfo)this.RateReplies.C(field.t())).ll();
}
}
else
{
skip=!field.C("APIVersion");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return this.ApiVersion.k();
}
this.ApiVersion.V(field.w());
}
else
{
skip=!field.C("IncludePackageRates");
if(!skip)
{
skip=!field.r();
if(!skip)
{
return string.Concat("",this.IncludePackageRates);
}
// This branch returns "" itself after storing, unlike the earlier set branches that fall through.
this.IncludePackageRates=field.h();
return "";
}
skip=!field.C("PackageRateDetails.Count");
if(!skip)
{
index=field.t();
// skip is true when the index is in range, so for example index 2 with two entries returns ""
// without reading the list.
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return string.Concat("",detail.m());
return "";
}
skip=!field.C("PackageRateDetails.Index");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return string.Concat("",detail.a());
// Index is the only package-rate name that accepts a value, which goes to P on the selected
// detail.
detail.P(field.e());
return "";
}
skip=!field.C("PackageRateDetails.BaseCharge");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return detail.F();
return "";
}
skip=!field.C("PackageRateDetails.NetCharge");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return detail.i();
return "";
}
skip=!field.C("PackageRateDetails.TotalSurcharges");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return detail.J();
return "";
}
skip=!field.C("PackageRateDetails.TotalDiscount");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return detail.R();
return "";
}
skip=!field.C("PackageRateDetails.RateType");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return string.Concat("",detail.d());
return "";
}
skip=!field.C("PackageRateDetails.PackageIndex");
if(!skip)
{
index=field.t();
skip=index>=0&&index<this.PackageRates.r();
if(!skip)return "";
detail=(PackageRateDetail)this.PackageRates.C(index);
skip=!field.r();
if(!skip)return string.Concat("",detail.P());
return "";
}
// Any name that none of the branches above matched is handled by the base class.
return base.GetParameter(field);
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
// Reached after a set for DryIceCount, DryIceWeight, CurrencyCode, CustomerTransactionId or
// APIVersion, and after a set on any read-only currency name.
return "";
} 
}
}
