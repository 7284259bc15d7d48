/*
 * Builds one XML ship request per package for a carrier web service, sends it, and reads the
 * package ratings back, on top of the state kept by ShipmentRequest. Callers set values either
 * through the short setters or through GetParameter, which dispatches on a field name and also
 * grows or shrinks the freight commodity list. J and XX first run ValidateShipment, which may
 * change the currency, the service type or the packaging of every package, and reports each change
 * through OnNotification. WriteShipmentRequest then assembles the request, calling helpers for
 * special services, home delivery premium and freight detail. Reset puts the per-shipment state
 * back to its defaults.
 */
using System;

namespace ShippingRates {
    internal sealed class ShipmentRequestBuilder2 : ShipmentRequest {

#region Constructors

        /// <summary>
        /// Initializes the FedEx object.
        /// </summary>
        public ShipmentRequestBuilder2 (Object caller, Object collection) :
            base(caller, collection) {

            // When the caller implements IEventSink, notifications are routed to it. Any other
            // caller object leaves NotificationSink null, so OnNotification does nothing.
            if (caller is IEventSink)
                NotificationSink = (IEventSink) caller;

            // Reset puts the new instance into its default state. An EngineException thrown here
            // is swallowed so that construction still succeeds.
            try {
                    Reset();
            } catch(EngineException) {
            }

        }

#endregion

        /// <summary>
        /// Packaging codes stored on each package. GetPackagingTypeName turns them into request
        /// text, and any other value becomes FEDEX_ENVELOPE.
        /// </summary>
        private const int PackagingFedExPak = 11;
        private const int PackagingFedExBox = 12;
        private const int PackagingFedExTube = 28;
        private const int PackagingYourPackaging = 31;

        /// <summary>
        /// Service type codes translated by E. LookupCollectTerms accepts every one of them except
        /// 23 and 24, which WriteFreightDetails checks for.
        /// </summary>
        private const int ServiceTypeUnspecified = 0;
        private const int ServiceTypePriorityOvernight = 10;
        private const int ServiceTypeStandardOvernight = 11;
        private const int ServiceTypeFirstOvernight = 12;
        private const int ServiceTypeFedEx2Day = 13;
        private const int ServiceTypeExpressSaver = 14;
        private const int ServiceTypeGround = 15;
        private const int ServiceTypeGroundHomeDelivery = 16;
        private const int ServiceTypeOneDayFreight = 17;
        private const int ServiceTypeTwoDayFreight = 18;
        private const int ServiceTypeThreeDayFreight = 19;
        private const int ServiceTypeInternationalPriorityFreight = 23;
        private const int ServiceTypeInternationalEconomyFreight = 24;
        private const int ServiceTypeSmartPost = 26;
        private const int ServiceTypeFedEx2DayAm = 27;
        private const int ServiceTypeFirstFreight = 28;
        private const int ServiceTypeFreightEconomy = 30;
        private const int ServiceTypeFreightPriority = 31;

        /// <summary>
        /// Values that LookupCollectTerms stores in packageIndex. Ground services get 2 and every
        /// other accepted service gets 1.
        /// </summary>
        private const int CarrierCodeExpress = 1;
        private const int CarrierCodeGround = 2;

        /// <summary>
        /// Values of homeDeliveryPremiumType. Both select whether WriteHomeDeliveryPremium writes a
        /// date, a phone number or both.
        /// </summary>
        private const int HomeDeliveryAppointment = 0;
        private const int HomeDeliveryDateCertain = 1;

        /// <summary>
        /// Set by d, read by T and WriteHomeDeliveryPremium, and cleared to HomeDeliveryAppointment
        /// (0) by Reset.
        /// </summary>
        private int homeDeliveryPremiumType;
        /// <summary>
        /// trailerSize and truckType are written only inside ExpressFreightDetail. Reset sets both
        /// to 0.
        /// </summary>
        private int trailerSize;
        private int truckType;
        /// <summary>
        /// Receiver of the text passed to OnNotification. It is set only in the constructor.
        /// </summary>
        internal IEventSink NotificationSink;

#region Private Types

        /// <summary>
        /// Both buffers feed HomeDeliveryPremiumDetail. WriteHomeDeliveryPremium may also fill
        /// deliveryPhone from the payor when it is empty.
        /// </summary>
        private TextBuffer deliveryDate = new TextBuffer(), deliveryPhone = new TextBuffer();
        /// <summary>
        /// Commodity entries that GetParameter creates and edits. They are passed to
        /// WriteFreightLineItems together with the service type.
        /// </summary>
        protected internal ItemList FreightItems = new ItemList();

#endregion

#region Private Methods

        /// <summary>
        /// Unknown codes, including 0, fall through to FEDEX_ENVELOPE, so this method never returns
        /// an empty string.
        /// </summary>
        private static string GetPackagingTypeName(int eType) {
            string sRet = "";
            switch (eType) {
                case (PackagingFedExPak) :
                    sRet = "FEDEX_PAK";
                    break;
                case (PackagingFedExBox) :
                    sRet = "FEDEX_BOX";
                    break;
                case (PackagingFedExTube) :
                    sRet = "FEDEX_TUBE";
                    break;
                case (PackagingYourPackaging) :
                    sRet = "YOUR_PACKAGING";
                    break;
                default :
                    sRet = "FEDEX_ENVELOPE";
                    break;
            }
            return sRet;
        }
        /// <summary>
        /// A non-empty hubId overrides the code and always yields SMART_POST. Codes with no case,
        /// such as 0 or 23, yield an empty string. For example, with hubId empty, 16 gives
        /// GROUND_HOME_DELIVERY.
        /// </summary>
        public string E(int eType) {
            if(hubId.Q() > 0) {
                return "SMART_POST";
            }
            string sRet = "";
            switch(eType) {
                case (ServiceTypePriorityOvernight) :
                    sRet = "PRIORITY_OVERNIGHT";
                    break;
                case (ServiceTypeStandardOvernight) :
                    sRet = "STANDARD_OVERNIGHT";
                    break;
                case (ServiceTypeFirstOvernight) :
                    sRet = "FIRST_OVERNIGHT";
                    break;
                case (ServiceTypeFedEx2Day) :
                    sRet = "FEDEX_2_DAY";
                    break;
                case (ServiceTypeFedEx2DayAm) :
                    sRet = "FEDEX_2_DAY_AM";
                    break;
                case (ServiceTypeExpressSaver) :
                    sRet = "FEDEX_EXPRESS_SAVER";
                    break;
                case (ServiceTypeGround) :
                    sRet = "FEDEX_GROUND";
                    break;
                case (ServiceTypeGroundHomeDelivery) :
                    sRet = "GROUND_HOME_DELIVERY";
                    break;
                case (ServiceTypeOneDayFreight) :
                    sRet = "FEDEX_1_DAY_FREIGHT";
                    break;
                case (ServiceTypeTwoDayFreight) :
                    sRet = "FEDEX_2_DAY_FREIGHT";
                    break;
                case (ServiceTypeThreeDayFreight) :
                    sRet = "FEDEX_3_DAY_FREIGHT";
                    break;
                case (ServiceTypeSmartPost) :
                    sRet = "SMART_POST";
                    break;
                case (ServiceTypeFirstFreight) :
                    sRet = "FEDEX_FIRST_FREIGHT";
                    break;
                case (ServiceTypeFreightEconomy) :
                    sRet = "FEDEX_FREIGHT_ECONOMY";
                    break;
                case (ServiceTypeFreightPriority) :
                    sRet = "FEDEX_FREIGHT_PRIORITY";
                    break;
                default:
                    sRet = "";
                    break;
            }
            return sRet;
        }
        public string U() {
            return bdi.k();
        }
        public int ProcessAllPackages() {
            return bcs;
        }
        public string GetDutiesPayment() {
            return deliveryDate.k();
        }
        public string GetNotificationText() {
            return deliveryPhone.k();
        }
        public int T() {
            return homeDeliveryPremiumType;
        }
        public void l(string value) {
            bdi.V(value);
        }
        public void F(int i) {
            bcs = i;
        }
        public void C(string value) {
            deliveryDate.V(value);
        }
        public void s(string value) {
            deliveryPhone.V(value);
        }
        /// <summary>
        /// Accepts HomeDeliveryAppointment (0) or HomeDeliveryDateCertain (1). Any other value
        /// writes neither the Date nor the PhoneNumber element.
        /// </summary>
        public void d(int i) {
            homeDeliveryPremiumType = i;
        }
        public void k(string value) {
            ReturnRma.V(value);
        }
        public void h(string value) {
            ReturnReason.V(value);
        }
        /// <summary>
        /// Validates and stores a service type, and also picks the packageIndex code. For example,
        /// 15 stores packageIndex 2 and 10 stores 1. A value of 23 throws error 528 and leaves
        /// ServiceType unchanged.
        /// </summary>
        public void LookupCollectTerms(int i) {
            bool flag = (i == ServiceTypeUnspecified) ||
                      (i == ServiceTypePriorityOvernight) ||
                      (i == ServiceTypeStandardOvernight) ||
                      (i == ServiceTypeSmartPost) ||
                      (i == ServiceTypeFirstOvernight) ||
                      (i == ServiceTypeFedEx2Day) ||
                      (i == ServiceTypeFedEx2DayAm) ||
                      (i == ServiceTypeExpressSaver) ||
                      (i == ServiceTypeOneDayFreight) ||
                      (i == ServiceTypeTwoDayFreight) ||
                      (i == ServiceTypeThreeDayFreight) ||
                      (i == ServiceTypeFirstFreight)  ||
                      (i == ServiceTypeFreightEconomy)  ||
                      (i == ServiceTypeFreightPriority)  ||
                      (i == ServiceTypeGround)  ||
                      (i == ServiceTypeGroundHomeDelivery);
            if(!flag) {
                throw new EngineException(528, "FedEx domestic service type is invalid.");
            }
            // Only the two ground services map to the ground code. Every other accepted value,
            // including 0, maps to the express code.
            flag = ((i == ServiceTypeGround) || (i == ServiceTypeGroundHomeDelivery));
            if(flag) {
                packageIndex = CarrierCodeGround;
            } else {
                packageIndex = CarrierCodeExpress;
            }
            ServiceType = i;
        }
        public void m(string value) {
            MerchantPhoneNumber.V(value);
        }

        /// <summary>
        /// The pending-shipment check selects the root element name. WriteShipmentRequest uses it
        /// both to open and to close the request, so the two always match.
        /// </summary>
        private string GetRequestName() {
            return (IsPendingShipment()) ? "CreatePendingShipmentRequest" : "ProcessShipmentRequest";
        }

        /// <summary>
        /// The wrapper element is written only when at least one flag bit is set. With no bits set,
        /// none of the helper sections below are emitted, even if they hold data.
        /// </summary>
        private void WriteSpecialServices(XmlWriter eeIn) {
            if(specialServiceFlags != 0L) {
                eeIn.k("<SpecialServicesRequested>\r\n");
                // Sub-sections follow in a fixed order: the type list, then COD detail when the
                // awt bit is set, then hold at location, notifications, return, pending, home
                // delivery premium and freight guarantee.
                WriteSpecialServiceTypes(eeIn);
                if((specialServiceFlags & RequestBase.awt) != 0) {
                    WriteCodDetail(eeIn, -1);
                }
                WriteHoldAtLocation(eeIn);
                WriteEventNotifications(eeIn);
                WriteReturnShipment(eeIn);
                WritePendingShipment(eeIn);
                WriteHomeDeliveryPremium(eeIn);
                WriteFreightGuarantee(eeIn);
                eeIn.k("</SpecialServicesRequested>\r\n");
            }
        }

        /// <summary>
        /// Each set bit adds one SpecialServiceTypes element, in the order of these checks. For
        /// example, flags with the W and WX bits set write CALL_BEFORE_DELIVERY and then
        /// SATURDAY_DELIVERY.
        /// </summary>
        private void WriteSpecialServiceTypes(XmlWriter eeIn) {
            if((specialServiceFlags & RequestBase.aws) != 0) {
                eeIn.k("<SpecialServiceTypes>BROKER_SELECT_OPTION</SpecialServiceTypes>\r\n");
            }
           if((specialServiceFlags & RequestBase.W) != 0) {
                eeIn.k("<SpecialServiceTypes>CALL_BEFORE_DELIVERY</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.awv) != 0) {
                eeIn.k("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.aww) != 0) {
                eeIn.k("<SpecialServiceTypes>DO_NOT_BREAK_DOWN_PALLETS</SpecialServiceTypes>\r\n");
            }
             if((specialServiceFlags & RequestBase.K) != 0) {
                eeIn.k("<SpecialServiceTypes>DO_NOT_STACK_PALLETS</SpecialServiceTypes>\r\n");
            }
            // DRY_ICE is listed only while GetServiceType() returns ServiceTypeUnspecified (0).
            // Otherwise the bit still affects packaging in ValidateShipment but adds no type
            // element here.
            if((specialServiceFlags & RequestBase.E) != 0 && GetServiceType() == ServiceTypeUnspecified) {
                eeIn.k("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.awx) != 0) {
                eeIn.k("<SpecialServiceTypes>EAST_COAST_SPECIAL</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.r) != 0) {
                eeIn.k("<SpecialServiceTypes>EVENT_NOTIFICATION</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.O) != 0) {
                eeIn.k("<SpecialServiceTypes>FOOD</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axa) != 0) {
                eeIn.k("<SpecialServiceTypes>FREIGHT_GUARANTEE</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axb) != 0) {
                eeIn.k("<SpecialServiceTypes>FUTURE_DAY_SHIPMENT</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axc) != 0) {
                eeIn.k("<SpecialServiceTypes>HOLD_AT_LOCATION</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.p) != 0) {
                eeIn.k("<SpecialServiceTypes>HOME_DELIVERY_PREMIUM</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axe) != 0) {
                eeIn.k("<SpecialServiceTypes>INSIDE_DELIVERY</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axf) != 0) {
                eeIn.k("<SpecialServiceTypes>INSIDE_PICKUP</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axg) != 0) {
                eeIn.k("<SpecialServiceTypes>LIFTGATE_DELIVERY</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axh) != 0) {
                eeIn.k("<SpecialServiceTypes>LIFTGATE_PICKUP</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axi) != 0) {
                eeIn.k("<SpecialServiceTypes>LIMITED_ACCESS_DELIVERY</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axj) != 0) {
                eeIn.k("<SpecialServiceTypes>LIMITED_ACCESS_PICKUP</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axk) != 0) {
                eeIn.k("<SpecialServiceTypes>PENDING_SHIPMENT</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.axl) != 0) {
                eeIn.k("<SpecialServiceTypes>POISON</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.WL) != 0) {
                eeIn.k("<SpecialServiceTypes>PROTECTION_FROM_FREEZING</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.WW) != 0) {
                eeIn.k("<SpecialServiceTypes>RETURN_SHIPMENT</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.WX) != 0) {
                eeIn.k("<SpecialServiceTypes>SATURDAY_DELIVERY</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.Wg) != 0) {
                eeIn.k("<SpecialServiceTypes>SATURDAY_PICKUP</SpecialServiceTypes>\r\n");
            }
            if((specialServiceFlags & RequestBase.WY) != 0) {
                eeIn.k("<SpecialServiceTypes>TOP_LOAD</SpecialServiceTypes>\r\n");
            }
        }
        /// <summary>
        /// Writes nothing unless the p bit is set, the same bit that makes WriteSpecialServiceTypes
        /// list HOME_DELIVERY_PREMIUM.
        /// </summary>
        private void WriteHomeDeliveryPremium(XmlWriter eeIn) {
            if((specialServiceFlags & RequestBase.p) != 0) {
                eeIn.k("<HomeDeliveryPremiumDetail>\r\n");
                eeIn.i("HomeDeliveryPremiumType", ProcessPackage(homeDeliveryPremiumType));
                // Only the date-certain type (1) carries a Date.
                if(homeDeliveryPremiumType == HomeDeliveryDateCertain) {
                    eeIn.e("Date", deliveryDate.k(), true);
                }
                eeIn.i("DeliveryInstructions", GetDeliveryInstructions());
                // An appointment (0) or date-certain (1) delivery needs a phone number.
                if(homeDeliveryPremiumType == HomeDeliveryDateCertain || homeDeliveryPremiumType == HomeDeliveryAppointment) {
                    // An empty phone falls back to the payor's number. That number is stored in
                    // deliveryPhone, so later reads through GetNotificationText return it until it
                    // is overwritten or Reset runs.
                    if(GetLength(deliveryPhone.k()) == 0) {
                        deliveryPhone.V(Payor.P());
                    }
                    eeIn.e("PhoneNumber", deliveryPhone.k(), true);
                }
                eeIn.k("</HomeDeliveryPremiumDetail>\r\n");
            }
        }

        /// <summary>
        /// Returns the packaging code of the first package only. ValidateShipment and
        /// WriteShipmentRequest treat this value as the packaging for the whole shipment.
        /// </summary>
        public int GetConnectionKey() {
            Package pkg = (Package) packages.C(0);
            return pkg.YQ();
        }

        /// <summary>
        /// Applies one packaging code to every package, so the first-package check in
        /// GetConnectionKey then holds for all of them.
        /// </summary>
        public void Xu(int packagingType) {
            for(int i = 0; i < packages.r(); i++) {
                Package pkg = (Package) packages.C(i);
                pkg.aP(packagingType);
            }
        }

        /// <summary>
        /// Adjusts the shipment before any request is written, rather than rejecting it, and
        /// announces each change. The only failure it raises is error 528, for a home-delivery
        /// shipment whose payor address check fails.
        /// </summary>
        private void ValidateShipment() {
            // When both addresses are in Canada, the currency is set to CAD.
            bool flag = (y(SenderAddress.P(), "CA") != 0) || (y(PayorAddress.P(), "CA") != 0);
            if(!flag) {
                SetCurrency("CAD");
            }
            // Ground and the 1, 2 and 3 day freight services accept only YOUR_PACKAGING (31). For
            // example, ServiceType 15 with a first package of 11 sets every package to 31 and
            // sends a notice.
            flag = !((ServiceType == ServiceTypeGround) ||
                 (ServiceType == ServiceTypeGroundHomeDelivery) ||
                 (ServiceType == ServiceTypeOneDayFreight) ||
                 (ServiceType == ServiceTypeTwoDayFreight) ||
                 (ServiceType == ServiceTypeThreeDayFreight)) ||
                 GetConnectionKey() == PackagingYourPackaging;
            if(!flag) {
                Xu(PackagingYourPackaging);
                notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for selected service type. \r\n");
                OnNotification(notificationText.k());
            }
            // Dry ice, the E bit, forces YOUR_PACKAGING in the same way, whatever the service
            // type.
            flag = ((specialServiceFlags & RequestBase.E) == 0) || GetConnectionKey() == PackagingYourPackaging;
            if(!flag) {
                Xu(PackagingYourPackaging);
                notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for Dry Ice shipment(s). \r\n");
                OnNotification(notificationText.k());
            }
            // Home delivery premium can override the service type chosen earlier and requires a
            // residential address. It runs after the packaging checks, so a forced change to
            // Ground Home Delivery still gets its own packaging check below.
            flag = ((specialServiceFlags & RequestBase.p) == 0);
            if(!flag) {
                flag = (ServiceType == ServiceTypeGroundHomeDelivery);
                if(!flag) {
                    ServiceType = ServiceTypeGroundHomeDelivery;
                    notificationText.V("HD special service you selected is available for Ground Home Delivery Premium service type only. Service type was automatically changed to Ground Home Delivery type. \r\n");
                    OnNotification(notificationText.k());
                }
                // LL() on the payor address must return true, or the whole request stops with
                // error 528 before anything is sent.
                flag = PayorAddress.LL();
                if(!flag) {
                    throw new EngineException(528, "Ground Home Delivery must be designated as residential delivery.");
                }
                flag = (GetConnectionKey() == PackagingYourPackaging);
                if(!flag) {
                    Xu(PackagingYourPackaging);
                    notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for Ground Home Delivery. ");
                    OnNotification(notificationText.k());
                }
            }
        }

#endregion

#region Public Methods

        /// <summary>
        /// Clears the base state and every buffer held here, empties the freight items, and makes
        /// Priority Overnight (10) the default service type.
        /// </summary>
        public override void Reset() {
            base.Reset();
            bdc.l();
            hubId.l();
            customerManifestId.l();
            bdd.l();
            weightUnit.l();
            bde.l();
            bdf.l();
            bdg.l();
            bdh.l();
            bdi.l();
            FreightItems.Clear();
            deliveryDate.l();
            deliveryPhone.l();
            ReturnRma.l();
            ReturnReason.l();
            MerchantPhoneNumber.l();
            CodRecipientResidential = false;
            bcs = 0;
            homeDeliveryPremiumType = 0;
            ServiceType = ServiceTypePriorityOvernight;
            trailerSize = 0;
            truckType = 0;
        }

        /// <summary>
        /// Validation and rate-detail setup run once, then each package gets its own request and
        /// response in index order. An exception on one package stops the loop, so the packages
        /// after it are not sent.
        /// </summary>
        public void J() {
            ValidateShipment();
            EnsurePackageRateDetails();
            // A new XmlWriter for each package keeps one request's text out of the next request.
            for(int i = 0; i < packages.r(); i++) {
                XmlWriter request = new XmlWriter();
                WriteShipmentRequest(request, i);
                SendRequest(request.k());
                ReadPackageRatings(i);
                ProcessCodReturnLabel(i);
            }
        }

        /// <summary>
        /// Sends the request for one package only. An index outside 0 to count-1 throws error 432
        /// before any validation or network call.
        /// </summary>
        public void XX(int i) {
            if(i < 0 || i >= packages.r()) {
                throw new EngineException(432, "No packages exists for the specified index.");
            }
            XmlWriter request = new XmlWriter();
            EnsurePackageRateDetails();
            ValidateShipment();
            WriteShipmentRequest(request, i);
            SendRequest(request.k());
            ReadPackageRatings(i);
            ProcessCodReturnLabel(i);
        }

        /// <summary>
        /// Assembles the whole request for package i. The elements inside RequestedShipment are
        /// written in this fixed sequence, and package-specific content is added only through w and
        /// X with index i.
        /// </summary>
        private void WriteShipmentRequest(XmlWriter eeIn, int i) {
            E(eeIn, GetRequestName(), GetApiNamespace());
            WriteAuthentication(eeIn);
            eeIn.k("<TransactionDetail>\r\n");
            // An empty customer transaction id is replaced by the literal "test ship".
            eeIn.i("CustomerTransactionId", CustomerTransactionId.Q() > 0 ? GetCustomerTransactionId() : "test ship");
            eeIn.k("</TransactionDetail>\r\n");
            // Only the major version comes from ApiVersion. The intermediate and minor parts are
            // always written as 0.
            eeIn.k("<Version>\r\n<ServiceId>ship</ServiceId>\r\n<Major>");
            eeIn.k(ApiVersion.k());
            eeIn.k("</Major>\r\n<Intermediate>0</Intermediate>\r\n<Minor>0</Minor>\r\n</Version>\r\n");
            eeIn.k("<RequestedShipment>\r\n");
            WriteShipDate(eeIn, "ShipTimestamp", false);
            eeIn.i("DropoffType", LookupDimensionUnit(GetDropoffType()));
            eeIn.i("ServiceType", E(GetServiceType()));
            // The packaging element reflects the first package, whatever index i is.
            eeIn.i("PackagingType", GetPackagingTypeName(GetConnectionKey()));
            eeIn.k("<TotalWeight>\r\n");
            eeIn.i("Units", ((FedExFreightRequest)this).GetWeightUnit());
            eeIn.i("Value", GetProductVersionText());
            eeIn.k("</TotalWeight>\r\n");
            // Insured value is sent only when sD() is non-empty and N parses it, with 2 as its
            // second argument, to a nonzero number. A value of "0" or an empty value therefore
            // leaves the element out.
            bool flag = (GetLength(sD()) > 0) && (N(sD(), 2) != 0.0);
            if(flag) {
                eeIn.k("<TotalInsuredValue>\r\n");
                eeIn.i("Currency", ((FedExFreightRequest)this).GetCurrency());
                eeIn.i("Amount", sD());
                eeIn.k("</TotalInsuredValue>\r\n");
            }
            eeIn.i("PreferredCurrency", ((FedExFreightRequest)this).GetCurrency());
            eeIn.k("<Shipper>\r\n");
            T(eeIn, Sender);
            y(eeIn, SenderAddress, "Address");
            eeIn.k("</Shipper>\r\n");
            eeIn.k("<Recipient>\r\n");
            T(eeIn, Payor);
            y(eeIn, PayorAddress, "Address");
            eeIn.k("</Recipient>\r\n");
            // Origin is written only when all four CodRecipientAddress parts are non-empty. A
            // single missing part drops the whole Origin element.
            flag = ((GetLength(CodRecipientAddress.k()) != 0) &&
                  (GetLength(CodRecipientAddress.J()) != 0) &&
                  (GetLength(CodRecipientAddress.R()) != 0)) &&
                  (GetLength(CodRecipientAddress.s()) != 0);
            if(flag) {
                eeIn.k("<Origin>\r\n");
                T(eeIn, ShipperAddressContact);
                y(eeIn, CodRecipientAddress, "Address");
                eeIn.k("</Origin>\r\n");
            }
            eeIn.k("<ShippingChargesPayment>\r\n");
            eeIn.i("PaymentType", LookupPostalCode(PayorPhone.J()));
            q(PayorPhone, eeIn);
            eeIn.k("</ShippingChargesPayment>\r\n");
            WriteSpecialServices(eeIn);
            WriteExpressFreight(eeIn);
            WriteFreightLineItems(eeIn, ServiceType, FreightItems);
            eeIn.i("DeliveryInstructions", GetDeliveryInstructions());
            // The element is written only when GetBlockVisibility() is true, so its value is
            // always "1".
            flag = GetBlockVisibility();
            if(flag) {
                eeIn.i("BlockInsightVisibility", (GetBlockVisibility() == true) ? "1" : "0");
            }
            // A non-empty hubId adds SmartPost detail and also makes E return SMART_POST for the
            // ServiceType element above.
            flag = hubId.Q() > 0;
            if(flag) {
                WriteSmartPostDetail(eeIn);
            }
            w(eeIn, i);
            eeIn.i("RateRequestTypes", LookupAlternateStreetLine(GetRateType()));
            // Multi-package requests refer back to a master tracking number, but only once one is
            // known. With one package, or with an empty number, the element is left out.
            flag = (packages.r() > 1) && (GetLength(GetMasterTrackingNumber()) != 0);
            if(flag) {
                eeIn.k("<MasterTrackingId>\r\n");
                eeIn.i("TrackingIdType", GetNaftaDate());
                eeIn.i("FormId", GetMasterFormId());
                eeIn.i("TrackingNumber", GetMasterTrackingNumber());
                eeIn.k("</MasterTrackingId>\r\n");
            }
            // PackageCount is the full package count even though this request carries only package
            // i.
            eeIn.E("PackageCount", packages.r());
            X(eeIn, i);
            eeIn.k("</RequestedShipment>\r\n");
            B(eeIn, GetRequestName());
        }

        /// <summary>
        /// Sends a pickup request that holds only authentication and transaction detail, and
        /// returns whatever ReadPickupFault puts into rv. If nothing is read, the result is an
        /// empty string.
        /// </summary>
        public string GetProductVersion() {
            string rv = "";
            XmlWriter eeIn = new XmlWriter();
            E(eeIn, "CreatePickupRequest", "http://fedex.com/ws/pickup/v5");
            WriteAuthentication(eeIn);
            WriteTransactionDetail(eeIn);
            B(eeIn, "CreatePickupRequest");
            SendRequest(eeIn.k());
            ReadPickupFault(ref rv);
            return rv;
        }

        protected internal override void WriteFreightDetails(XmlWriter eeIn) {
            // Express freight detail is written only for the express carrier code combined with
            // one of these freight services. The dimensions come from the first package alone.
            if (CarrierCode == CarrierCodeExpress && (ServiceType == ServiceTypeOneDayFreight  || ServiceType == ServiceTypeTwoDayFreight || ServiceType == ServiceTypeThreeDayFreight || ServiceType == ServiceTypeFirstFreight || ServiceType == ServiceTypeInternationalEconomyFreight || ServiceType == ServiceTypeInternationalPriorityFreight)) {
                Package pkg = (Package) packages.C(0);
                eeIn.k("<ExpressFreightDetail>\r\n");
                eeIn.i("Service", LookupAlternateState(ServiceType));
                eeIn.i("BookingNumber", GetBookingNumber());
                eeIn.k("<Dimensions>\r\n");
                eeIn.E("Length", pkg.Yw());
                eeIn.E("Width", pkg.FU());
                eeIn.E("Height", pkg.YF());
                eeIn.i("Units", GetSizeUnit());
                eeIn.k("</Dimensions>\r\n");
                eeIn.i("TruckType", LookupCountryName(truckType));
                eeIn.i("TrailerSize", LookupHazardType(trailerSize));
                eeIn.k("</ExpressFreightDetail>\r\n");
            }
        }

        /// <summary>
        /// Handles get and set by field name. When item.r() is true the stored value is returned.
        /// Otherwise the value from item is stored and the method returns an empty string at the
        /// end. Names not matched here go to the base class.
        /// </summary>
        protected internal override string GetParameter(FieldReader item) {
            if (item.C("RMANumber")) {
                if (item.r()) return GetReturnRma();
                else k(item.w());
            } else if (item.C("RMAReason")) {
                if (item.r()) return GetReturnReason();
                else h(item.w());
            } else if (item.C("MerchantPhoneNumber")) {
                if (item.r()) return GetMerchantPhoneNumber();
                else m(item.d());
            } else if (item.C("FreightAccountNumber")) {
                if (item.r()) return shipmentDetail.i();
                else shipmentDetail.P(item.w());
            } else if (item.C("FreightClientDiscountPercent")) {
                if (item.r()) return shipmentDetail.l();
                else shipmentDetail.d(item.w());
            } else if (item.C("FreightCollectTermsType")) {
                if (item.r()) return "" + shipmentDetail.E() + "";
                else shipmentDetail.m(item.e());
            } else if (item.C("FreightComment")) {
                if (item.r()) return shipmentDetail.y();
                else shipmentDetail.B(item.w());
            } else if (item.C("FreightDeclaredValue")) {
                if (item.r()) return shipmentDetail.P();
                else shipmentDetail.U(item.w());
            } else if (item.C("FreightDeclaredValueUnits")) {
                if (item.r()) return shipmentDetail.o();
                else shipmentDetail.E(item.w());
            } else if (item.C("FreightHazardousMaterialsOfferor")) {
                if (item.r()) return shipmentDetail.d();
                else shipmentDetail.s(item.w());
            } else if (item.C("FreightLiabilityCoverageAmount")) {
                if (item.r()) return shipmentDetail.h();
                else shipmentDetail.N(item.w());
            } else if (item.C("FreightLiabilityCoverageType")) {
                if (item.r()) return "" + shipmentDetail.R() + "";
                else shipmentDetail.Z(item.e());
            } else if (item.C("FreightPalletWeight")) {
                if (item.r()) return shipmentDetail.T();
                else shipmentDetail.jA(item.w());
            } else if (item.C("FreightRole")) {
                if (item.r()) return "" + shipmentDetail.ik() + "";
                else shipmentDetail.jj(item.e());
            } else if (item.C("FreightShipmentLength")) {
                if (item.r()) return "" + shipmentDetail.ii() + "";
                else shipmentDetail.jK(item.e());
            } else if (item.C("FreightShipmentWidth")) {
                if (item.r()) return "" + shipmentDetail.il() + "";
                else shipmentDetail.jP(item.e());
            } else if (item.C("FreightShipmentHeight")) {
                if (item.r()) return "" + shipmentDetail.iQ() + "";
                else shipmentDetail.jt(item.e());
            } else if (item.C("FreightTotalHandlingUnits")) {
                if (item.r()) return "" + shipmentDetail.iu() + "";
                else shipmentDetail.jf(item.e());
            } else if (item.C("FreightBillingPersonName")) {
                if (item.r()) return shipmentDetail.iE();
                else shipmentDetail.jL(item.w());
            } else if (item.C("FreightBillingCompanyName")) {
                if (item.r()) return shipmentDetail.iV();
                else shipmentDetail.jd(item.w());
            } else if (item.C("FreightBillingPhone")) {
                if (item.r()) return shipmentDetail.iA();
                else shipmentDetail.jm(item.w());
            } else if (item.C("FreightBillingFax")) {
                if (item.r()) return shipmentDetail.iy();
                else shipmentDetail.jB(item.w());
            } else if (item.C("FreightBillingEmail")) {
                if (item.r()) return shipmentDetail.@in();
                else shipmentDetail.jQ(item.w());
            } else if (item.C("FreightBillingAddress1")) {
                if (item.r()) return shipmentDetail.iJ();
                else shipmentDetail.jr(item.w());
            } else if (item.C("FreightBillingAddress2")) {
                if (item.r()) return shipmentDetail.iP();
                else shipmentDetail.jG(item.w());
            } else if (item.C("FreightBillingCity")) {
                if (item.r()) return shipmentDetail.ix();
                else shipmentDetail.jo(item.w());
            } else if (item.C("FreightBillingState")) {
                if (item.r()) return shipmentDetail.io();
                else shipmentDetail.jU(item.w());
            } else if (item.C("FreightBillingCountryCode")) {
                if (item.r()) return shipmentDetail.ig();
                else shipmentDetail.jE(item.w());
            } else if (item.C("FreightBillingZipCode")) {
                if (item.r()) return shipmentDetail.id();
                else shipmentDetail.jX(item.w());
            } else if (item.C("FreightAlternateBillingAccountNumber")) {
                if (item.r()) return shipmentDetail.iW();
                else shipmentDetail.jI(item.w());
            } else if (item.C("FreightAlternateBillingPersonName")) {
                if (item.r()) return shipmentDetail.ib();
                else shipmentDetail.jH(item.w());
            } else if (item.C("FreightAlternateBillingCompanyName")) {
                if (item.r()) return shipmentDetail.ih();
                else shipmentDetail.jY(item.w());
            } else if (item.C("FreightAlternateBillingStreetAddress")) {
                if (item.r()) return shipmentDetail.@if();
                else shipmentDetail.js(item.w());
            } else if (item.C("FreightAlternateBillingCity")) {
                if (item.r()) return shipmentDetail.iR();
                else shipmentDetail.jV(item.w());
            } else if (item.C("FreightAlternateBillingState")) {
                if (item.r()) return shipmentDetail.iM();
                else shipmentDetail.jN(item.w());
            } else if (item.C("FreightAlternateBillingCountryCode")) {
                if (item.r()) return shipmentDetail.iT();
                else shipmentDetail.jc(item.w());
            } else if (item.C("FreightAlternateBillingZipCode")) {
                if (item.r()) return shipmentDetail.ic();
                else shipmentDetail.jW(item.w());
            } else if (item.C("FreightItemCount")) {
                // Resizes FreightItems to the requested count. For example, with 2 items a request
                // for 5 adds 3 new Commodity objects, a request for 1 calls E(1), and a request
                // for 2 changes nothing.
                if (item.r()) return "" + FreightItems.r() + "";
                int count = FreightItems.r();
                int requested = item.e();
                if (count > requested) {
                    FreightItems.E(item.e());
                } else {
                    for (int i = requested; i > count; i--) {
                        Commodity commodity = new Commodity();
                        FreightItems.Add(commodity);
                    }
                }
            } else if (item.C("FreightItemClass")) {
                // The FreightItem fields pick the commodity at index item.t(). Entries exist only
                // after FreightItemCount has grown the list to cover that index.
                if (item.r()) return ((Commodity) FreightItems.C(item.t())).w();
                else ((Commodity) FreightItems.C(item.t())).w(item.w());
            } else if (item.C("FreightItemPackagingType")) {
                if (item.r()) return "" + ((Commodity) FreightItems.C(item.t())).o() + "";
                else ((Commodity) FreightItems.C(item.t())).s(item.e());
            } else if (item.C("FreightItemDescription")) {
                if (item.r()) return ((Commodity) FreightItems.C(item.t())).y();
                else ((Commodity) FreightItems.C(item.t())).k(item.w());
            } else if (item.C("FreightItemWeight")) {
                if (item.r()) return ((Commodity) FreightItems.C(item.t())).jB();
                else ((Commodity) FreightItems.C(item.t())).LA(item.w());
            } else if (item.C("FreightItemLength")) {
                if (item.r()) return "" + ((Commodity) FreightItems.C(item.t())).jq() + "";
                else ((Commodity) FreightItems.C(item.t())).LR(item.e());
            } else if (item.C("FreightItemHeight")) {
                if (item.r()) return "" + ((Commodity) FreightItems.C(item.t())).jF() + "";
                else ((Commodity) FreightItems.C(item.t())).Ls(item.e());
            } else if (item.C("FreightItemWidth")) {
                if (item.r()) return "" + ((Commodity) FreightItems.C(item.t())).jK() + "";
                else ((Commodity) FreightItems.C(item.t())).Ln(item.e());
            } else if (item.C("FreightItemVolume")) {
                // This getter builds its string from jo(). The other numeric item getters build
                // theirs the same way.
                if (item.r()) return "" + ((Commodity) FreightItems.C(item.t())).jo();
                else ((Commodity) FreightItems.C(item.t())).LG(item.w());
            } else {
                return base.GetParameter(item);
            }

            return "";
        }

        /// <summary>
        /// A notice is forwarded only while tp is null and a sink was supplied to the constructor.
        /// In every other case the text is dropped here.
        /// </summary>
        public override void OnNotification(string i) {
            if ((tp == null) && (NotificationSink != null)) {
                NotificationSink.FireNotification(i);
            }
        }
    
#endregion

}
}
