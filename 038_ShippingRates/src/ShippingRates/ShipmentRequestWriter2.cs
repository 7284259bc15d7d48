/*
 * Builds, sends and reads back freight shipment requests one package index at a time, and holds
 * the freight settings that feed them: payment type, trailer size, truck type, approver and
 * submitter contacts, duties payor, line items and statement types. GetWeightUnit covers every
 * package and ProcessPackage2 covers a single one. Both first run EnsurePackagingType and
 * EnsurePackageRateDetails, then have WriteShipmentRequest assemble a ProcessShipmentRequest, send
 * it, and read the ratings and COD return label for that index. WriteShipmentRequest draws on
 * WriteSpecialServices, WriteCustomsClearance and the base class's per-package output.
 * WriteFreightDetails adds pickup or express freight detail depending on CarrierCode. The setters
 * only store values, and nothing is sent until one of the processing methods runs.
 */
using System;

namespace ShippingRates
{
    /// <summary>
    /// The constructor calls Reset, so fields such as ServiceType start at their Reset values
    /// rather than at plain type defaults.
    /// </summary>
    sealed class ShipmentRequestWriter2 : ShipmentRequest
    {
        /// <summary>
        /// Raw payment code from SetPaymentType, returned by GetServerUrl. It is written only in
        /// the CarrierCode 4 branch of WriteFreightDetails, as Payment through
        /// LookupAlternatePersonName.
        /// </summary>
        int paymentType;

        /// <summary>
        /// Stored by SetItemCount and returned by GetVolumeUnit. It is written as TrailerSize
        /// through LookupHazardType in the express freight branch. Reset sets it to 0.
        /// </summary>
        int trailerSize;

        /// <summary>
        /// Stored by SetTruckType and returned by GetConnectionKey. It is written as TruckType
        /// through LookupCountryName. Reset sets it to 0.
        /// </summary>
        int truckType;

        /// <summary>
        /// Set only when the constructor's owner implements IEventNotifier. OnNotification forwards
        /// messages to it, and while it is null no message is forwarded.
        /// </summary>
        internal IEventNotifier notifier;

        /// <summary>
        /// Contact written under ApprovedBy in FreightPickupDetail. SetApprover replaces the
        /// reference, so later edits to the old object no longer reach the request.
        /// </summary>
        ContactInfo approver = new ContactInfo();

        /// <summary>
        /// Contact written under SubmittedBy in FreightPickupDetail. SetSubmitter replaces the
        /// reference in the same way SetApprover does.
        /// </summary>
        ContactInfo submitter = new ContactInfo();

        /// <summary>
        /// Payor written in the DutiesPayment block of customs clearance. Reset calls into this
        /// object instead of replacing it, so a reference obtained from GetDutiesPayment stays the
        /// one in use after a reset.
        /// </summary>
        PayorData dutiesPayment = new PayorData();

        FreightGuaranteeInfo freightGuarantee = new FreightGuaranteeInfo();

        /// <summary>
        /// Line items. Each entry is cast to LineItem when commodities or freight pickup LineItems
        /// are written. The list's count also decides whether the single-item shortcuts in
        /// WriteCommodities apply.
        /// </summary>
        ItemList lineItems = new ItemList();

        /// <summary>
        /// Text returned by GetSettings. When it is non-empty, WriteCustomsClearance writes it as
        /// StatementTypes inside DestinationControlDetail.
        /// </summary>
        TextBuffer statementTypes = new TextBuffer();

        /// <summary>
        /// When the owner implements IEventNotifier, it also serves as the notification sink. Any
        /// EngineException raised by Reset is caught here, so construction completes even if the
        /// reset stops partway.
        /// </summary>
        public ShipmentRequestWriter2(object owner, object context) : base(owner, context)
        {
            if (owner is IEventNotifier)
            {
                notifier = (IEventNotifier)owner;
            }
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }

        public PayorData GetDutiesPayment()
        {
            return dutiesPayment;
        }

        public void SetDutiesPayment(PayorData payment)
        {
            dutiesPayment = payment;
        }

        /// <summary>
        /// Alternate billing shares the base shipmentDetail object, which also supplies Role and
        /// the express freight Dimensions. Swapping it here therefore changes those outputs as
        /// well.
        /// </summary>
        public FreightShipmentInfo GetAlternateBilling()
        {
            return shipmentDetail;
        }

        public void SetAlternateBilling(FreightShipmentInfo info)
        {
            shipmentDetail = info;
        }

        /// <summary>
        /// Returns the approver contact, the same object that SetApprover stores and that
        /// ApprovedBy is written from.
        /// </summary>
        public ContactInfo GetNotificationText()
        {
            return approver;
        }

        public void SetApprover(ContactInfo contact)
        {
            approver = contact;
        }

        public ContactInfo GetSubmitter()
        {
            return submitter;
        }

        public void SetSubmitter(ContactInfo contact)
        {
            submitter = contact;
        }

        /// <summary>
        /// Returns the list itself, so items a caller adds to it are the ones WriteCommodities and
        /// WriteFreightDetails iterate.
        /// </summary>
        public ItemList GetProductVersion()
        {
            return lineItems;
        }

        /// <summary>
        /// GetCurrency and SetPackageDescription both go through the same base object, bdi.
        /// </summary>
        public string GetCurrency()
        {
            return bdi.k();
        }

        /// <summary>
        /// Reads the base field bcs directly. SetTotalValue writes it with no range check.
        /// </summary>
        public int GetTotalValue()
        {
            return bcs;
        }

        public string GetSettings()
        {
            return statementTypes.k();
        }

        public int GetServerUrl()
        {
            return paymentType;
        }

        public int GetVolumeUnit()
        {
            return trailerSize;
        }

        public int GetConnectionKey()
        {
            return truckType;
        }

        public void SetPackageDescription(string value)
        {
            bdi.V(value);
        }

        public void SetTotalValue(int value)
        {
            bcs = value;
        }

        public void SetPaymentType(int value)
        {
            paymentType = value;
        }

        /// <summary>
        /// Accepts only eight codes: 17, 18, 19, 23, 24, 28, 30 and 31. Any other code, for example
        /// 20, throws EngineException 528 before ServiceType is assigned, so the previous value
        /// stays. Codes 23 and 24 later add customs clearance, and 23, 24 and 28 force packaging
        /// code 31.
        /// </summary>
        public void SetServiceType(int value)
        {
            bool flag = value == 17 || value == 18 || value == 19 || value == 28 || value == 30 || value == 31 || value == 24 || value == 23;
            if (!flag)
            {
                throw new EngineException(528, "FedEx Freight service type is invalid.");
            }
            ServiceType = value;
        }

        /// <summary>
        /// Stores into trailerSize, which GetVolumeUnit returns and the express freight branch
        /// writes as TrailerSize.
        /// </summary>
        public void SetItemCount(int value)
        {
            trailerSize = value;
        }

        public void SetTruckType(int value)
        {
            truckType = value;
        }

        /// <summary>
        /// Writes one Commodities section per line item, in list order. An empty list writes
        /// nothing. Each section carries pieces, description, country, weight, quantity and unit
        /// price. A CustomsValue is added unless the description is the no-commercial-value marker.
        /// </summary>
        void WriteCommodities(XmlWriter writer)
        {
            for (int i = 0; i < lineItems.r(); i++)
            {
                LineItem item = (LineItem)lineItems.C(i);
                writer.k("Commodities", true);
                writer.k("NumberOfPieces", false);
                writer.l(item.v());
                writer.C("NumberOfPieces");
                writer.i("Description", item.R());
                writer.e("CountryOfManufacture", item.B(), true);

                // HarmonizedCode is written only for non-document shipments.
                bool flag = !IncludeDocuments;
                if (flag)
                {
                    writer.i("HarmonizedCode", item.o());
                }

                // Single-item case: exactly one line item, one package and one piece. Here the
                // shipment-level GetProductVersionText result is passed to the item before the
                // Weight block is written. The same three-way test reappears for CustomsValue
                // below.
                flag = lineItems.r() == 1 && packages.r() == 1 && item.v() == 1;
                if (flag)
                {
                    item.nT(GetProductVersionText());
                }

                writer.k("Weight", true);
                writer.i("Units", ((FedExFreightRequest)this).GetWeightUnit());
                writer.i("Value", item.KQ());
                writer.C("Weight");

                writer.E("Quantity", item.Z());
                writer.i("QuantityUnits", item.KD());

                // This test and the CustomsValue test below use opposite results of the same y
                // call on the description. Each item therefore takes exactly one of the two paths,
                // and this branch runs before UnitPrice is written.
                flag = y(item.R(), "Correspondence/No Commercial Value") == 0;
                if (flag)
                {
                    qk("0.00");
                    item.nF("0.00");
                }

                writer.k("UnitPrice", true);
                writer.i("Currency", ((FedExFreightRequest)this).GetCurrency());
                writer.i("Amount", item.KP());
                writer.C("UnitPrice");

                flag = y(item.R(), "Correspondence/No Commercial Value") != 0;
                if (flag)
                {
                    writer.k("CustomsValue", true);
                    writer.i("Currency", ((FedExFreightRequest)this).GetCurrency());

                    TextBuffer ap = new TextBuffer();
                    // In the single-item case, the amount is the shipment-level
                    // GetCustomsValueAmount, so it matches the figure used in ExportDetail.
                    flag = lineItems.r() == 1 && packages.r() == 1 && item.v() == 1;
                    if (flag)
                    {
                        ap.V(GetCustomsValueAmount());
                    }
                    else
                    {
                        // Otherwise the amount is built from the value written as the UnitPrice
                        // Amount, run through N and multiplied by the value written as Quantity.
                        // For example, an N result of 1250 with Quantity 3 gives num 3750. num is
                        // then handed to X together with the reused buffer ap.
                        int num = 1;
                        ap.V(item.KP());
                        num = this.N(ap) * item.Z();
                        ap.l();
                        X(num, ap);
                    }

                    writer.i("Amount", ap.k());
                    writer.C("CustomsValue");
                }

                writer.C("Commodities");
            }
        }

        /// <summary>
        /// Writes nothing when no special service flag is set. Otherwise the type list comes first,
        /// then COD detail only when the awt flag is set, then the remaining detail writers in this
        /// fixed order. All of them go inside one SpecialServicesRequested section.
        /// </summary>
        void WriteSpecialServices(XmlWriter writer)
        {
            bool flag = specialServiceFlags != 0L;
            if (flag)
            {
                writer.R("SpecialServicesRequested");
                WriteSpecialServiceTypes(writer);

                flag = (specialServiceFlags & RequestBase.awt) != 0L;
                if (flag)
                {
                    WriteCodDetail(writer, -1);
                }

                WriteHoldAtLocation(writer);
                WriteEventNotifications(writer);
                WriteReturnShipment(writer);
                WritePendingShipment(writer);
                WriteExportControl(writer);
                WriteTrafficInArms(writer);
                WriteDryIceDetail(writer);
                WriteFreightGuarantee(writer);
                WriteEtdDetail(writer);
                writer.C("SpecialServicesRequested");
            }
        }

        /// <summary>
        /// Each flag bit tested here adds one preformatted SpecialServiceTypes line. The output
        /// order is fixed by this method, not by the order in which flags were set. Bits not tested
        /// here add nothing to the list.
        /// </summary>
        void WriteSpecialServiceTypes(XmlWriter writer)
        {
            bool flag = (specialServiceFlags & RequestBase.aws) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>BROKER_SELECT_OPTION</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.awv) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.aww) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>DO_NOT_BREAK_DOWN_PALLETS</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.K) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>DO_NOT_STACK_PALLETS</SpecialServiceTypes>\r\n");
            }

            // DRY_ICE is listed whenever the dry ice flag is set, alongside the WriteDryIceDetail
            // output.
            flag = (specialServiceFlags & RequestBase.E) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
            }

            // Electronic trade documents are listed only when the flag is set and
            // GetShippingDocumentTypes returns nonzero. If the flag is set but that call returns
            // zero, nothing is written for it.
            flag = (specialServiceFlags & RequestBase.awy) != 0L;
            if (flag)
            {
                flag = GetShippingDocumentTypes() != 0;
                if (flag)
                {
                    writer.k("<SpecialServiceTypes>ELECTRONIC_TRADE_DOCUMENTS</SpecialServiceTypes>\r\n");
                }
            }

            flag = (specialServiceFlags & RequestBase.r) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>EVENT_NOTIFICATION</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.O) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>FOOD</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axa) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>FREIGHT_GUARANTEE</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axb) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>FUTURE_DAY_SHIPMENT</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axc) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>HOLD_AT_LOCATION</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axe) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>INSIDE_DELIVERY</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axf) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>INSIDE_PICKUP</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.Wt) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>INTERNATIONAL_TRAFFIC_IN_ARMS_REGULATIONS</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axd) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>INTERNATIONAL_CONTROLLED_EXPORT_SERVICE</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axg) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>LIFTGATE_DELIVERY</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axh) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>LIFTGATE_PICKUP</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axi) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>LIMITED_ACCESS_DELIVERY</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axj) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>LIMITED_ACCESS_PICKUP</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.axl) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>POISON</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.WL) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>PROTECTION_FROM_FREEZING</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.WX) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>SATURDAY_DELIVERY</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.Wg) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>SATURDAY_PICKUP</SpecialServiceTypes>\r\n");
            }

            flag = (specialServiceFlags & RequestBase.WY) != 0L;
            if (flag)
            {
                writer.k("<SpecialServiceTypes>TOP_LOAD</SpecialServiceTypes>\r\n");
            }
        }

        /// <summary>
        /// Called only for service types 23 and 24. The parts are written in this order: brokers
        /// (only when the aws flag is set), brokerage type, duties payment, document content and
        /// customs value, then insurance, the commercial invoice for non-document shipments,
        /// commodities and export detail.
        /// </summary>
        void WriteCustomsClearance(XmlWriter writer)
        {
            writer.k("CustomsClearanceDetail", true);
            bool flag = (specialServiceFlags & RequestBase.aws) != 0L;
            if (flag)
            {
                WriteBrokers(writer);
            }

            writer.i("ClearanceBrokerage", LookupCarrierName(GetClearanceBrokerageType()));

            writer.k("DutiesPayment", true);
            writer.i("PaymentType", LookupPostalCode(dutiesPayment.J()));
            q(dutiesPayment, writer);
            writer.C("DutiesPayment");

            writer.i("DocumentContent", GetIncludeDocuments() ? "DOCUMENTS_ONLY" : "NON_DOCUMENTS");
            WriteCustomsValue(writer);

            // InsuranceCharges appears when its amount is nonzero under N(…, 2), or when the code
            // later written as TermsOfSale is 4 or 5. Those terms therefore get the element even
            // with a zero amount.
            flag = N(CustomsValue.U(), 2) != 0d || CustomsValue.h() == 4 || CustomsValue.h() == 5;
            if (flag)
            {
                writer.k("InsuranceCharges", true);
                writer.i("Currency", ((FedExFreightRequest)this).GetCurrency());
                writer.e("Amount", CustomsValue.U(), true);
                writer.C("InsuranceCharges");
            }

            flag = !GetIncludeDocuments();
            if (flag)
            {
                writer.k("CommercialInvoice", true);
                writer.i("Comments", CustomsValue.w());

                // FreightCharge follows the same rule, with terms codes 3, 4, 5 or 6.
                flag = N(CustomsValue.P(), 2) != 0d || CustomsValue.h() == 3 || CustomsValue.h() == 6 || CustomsValue.h() == 4 || CustomsValue.h() == 5;
                if (flag)
                {
                    writer.k("FreightCharge", true);
                    writer.i("Currency", ((FedExFreightRequest)this).GetCurrency());
                    writer.e("Amount", CustomsValue.P(), true);
                    writer.C("FreightCharge");
                }

                writer.i("SpecialInstructions", InvoiceSpecialInstructions.k());
                writer.i("Purpose", LookupAlternateCompanyName(CustomsValue.q()));

                // The INVOICE_NUMBER reference is written unconditionally inside the commercial
                // invoice. The P_O_NUMBER reference is written only when its value has length.
                writer.k("CustomerReferences", true);
                writer.e("CustomerReferenceType", "INVOICE_NUMBER", true);
                writer.e("Value", CustomsValue.F(), true);
                writer.C("CustomerReferences");

                flag = GetLength(CustomsValue.v()) > 0;
                if (flag)
                {
                    writer.k("CustomerReferences", true);
                    writer.e("CustomerReferenceType", "P_O_NUMBER", true);
                    writer.e("Value", CustomsValue.v(), true);
                    writer.C("CustomerReferences");
                }

                writer.i("TermsOfSale", LookupPrintedShipperId(CustomsValue.h()));
                writer.C("CommercialInvoice");
            }

            WriteCommodities(writer);
            // ap holds the shipment-level customs amount. The B13A test divides N(ap) by 100 in
            // integer arithmetic: an N result of 199999 gives 1999 and fails the 2000 threshold,
            // while 200000 passes.
            TextBuffer ap = new TextBuffer();
            ap.V(GetCustomsValueAmount());
            writer.k("ExportDetail", true);

            // B13AFilingOption is written for every non-document shipment. For document shipments
            // it is written only when the threshold passes, y returns 0 for the sender against CA,
            // and y returns nonzero for the recipient (PayorAddress) against each of CA, US, PR
            // and VI.
            flag = !GetIncludeDocuments() || (N(ap) / 100 >= 2000 && y(SenderAddress.P(), "CA") == 0 && y(PayorAddress.P(), "CA") != 0 && y(PayorAddress.P(), "US") != 0 && y(PayorAddress.P(), "PR") != 0 && y(PayorAddress.P(), "VI") != 0);
            if (flag)
            {
                writer.i("B13AFilingOption", GetB13AFiling());
            }

            // Runs only for the MANUALLY_ATTACHED option, and before ExportComplianceStatement is
            // written.
            flag = y(GetB13AFiling(), "MANUALLY_ATTACHED") == 0;
            if (flag)
            {
                YR("");
            }

            writer.i("ExportComplianceStatement", GetRemarks());

            // PermitNumber is written only for non-document shipments whose sender passes the same
            // CA test.
            flag = !GetIncludeDocuments() && y(SenderAddress.P(), "CA") == 0;
            if (flag)
            {
                writer.i("PermitNumber", GetPermitNumber());
            }

            // DestinationControlDetail is written only when GetSettings, the statementTypes text,
            // is non-empty.
            flag = GetLength(GetSettings()) != 0;
            if (flag)
            {
                writer.k("DestinationControlDetail", true);
                writer.i("StatementTypes", GetSettings());
                writer.C("DestinationControlDetail");
            }

            writer.C("ExportDetail");
            writer.i("RegulatoryControls", GetRegulatoryControlType());
            writer.C("CustomsClearanceDetail");
        }

        /// <summary>
        /// The freight fields are reset first and base.Reset runs last. ServiceType returns to 17,
        /// one of the codes SetServiceType accepts.
        /// </summary>
        public override void Reset()
        {
            DispatchDate.l();
            dutiesPayment.Z();
            statementTypes.l();
            freightGuarantee.h();
            ServiceType = 17;
            trailerSize = 0;
            truckType = 0;
            base.Reset();
        }

        /// <summary>
        /// Ships every package. Packaging and rate details are settled once, then each index has
        /// its own request built, sent and read back in order. If a later index throws, the
        /// requests for earlier indexes have already been sent.
        /// </summary>
        public void GetWeightUnit()
        {
            EnsurePackagingType();
            EnsurePackageRateDetails();

            for (int i = 0; i < packages.r(); i++)
            {
                // Each package gets a fresh writer, so each request holds only that index's
                // content.
                XmlWriter writer = new XmlWriter();
                WriteShipmentRequest(writer, i);
                SendRequest(writer.k());
                ReadPackageRatings(i);
                ProcessCodReturnLabel(i);
            }
        }

        /// <summary>
        /// Looks only at the package at index 0. Code 31 is required for service types 23, 24 and
        /// 28, and also when the dry ice flag is set. In those cases aP(31) is applied and a
        /// notification describes the change.
        /// </summary>
        void EnsurePackagingType()
        {
            Package package = (Package)packages.C(0);

            bool flag = ServiceType == 28 || ServiceType == 24 || ServiceType == 23;
            if (flag)
            {
                flag = package.YQ() != 31;
                if (flag)
                {
                    for (int i = 0; i < packages.r(); i++)
                    {
                        package.aP(31);
                    }

                    // The message is added to notificationText and the buffer's text is passed to
                    // OnNotification, which forwards it only under the conditions checked there.
                    notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for selected service type. \r\r\n");
                    OnNotification(notificationText.k());
                }
            }

            flag = ((specialServiceFlags & RequestBase.E) != 0L) && (package.YQ() != 31);
            if (flag)
            {
                for (int i = 0; i < packages.r(); i++)
                {
                    package.aP(31);
                }

                notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for Dry Ice shipment(s). \r\r\n");
                OnNotification(notificationText.k());
            }
        }

        /// <summary>
        /// Single-package counterpart of GetWeightUnit. The index must lie in 0..count-1; with 3
        /// packages, for example, 0, 1 and 2 are accepted. Any other index throws EngineException
        /// 432 before anything is written or sent.
        /// </summary>
        public void ProcessPackage2(int index)
        {
            bool flag = index >= 0 && index < packages.r();
            if (!flag)
            {
                throw new EngineException(432, "No packages exists for the specified index.");
            }

            XmlWriter writer = new XmlWriter();
            EnsurePackagingType();
            EnsurePackageRateDetails();
            WriteShipmentRequest(writer, index);
            SendRequest(writer.k());
            ReadPackageRatings(index);
            ProcessCodReturnLabel(index);
        }

        /// <summary>
        /// Builds the full ProcessShipmentRequest for one package index. The header, parties,
        /// payment, special services, freight detail and customs parts come out the same for every
        /// index. Only base.w and X receive the index.
        /// </summary>
        void WriteShipmentRequest(XmlWriter writer, int index)
        {
            Package package = (Package)packages.C(0);
            E(writer, "ProcessShipmentRequest", GetApiNamespace());
            WriteAuthentication(writer);
            writer.k("TransactionDetail", true);
            // When CustomerTransactionId.Q() is 0 or less, the literal test ship is sent in place
            // of the id.
            writer.i("CustomerTransactionId", CustomerTransactionId.Q() <= 0 ? "test ship" : GetCustomerTransactionId());
            writer.C("TransactionDetail");

            writer.k("Version", true);
            writer.i("ServiceId", "ship");
            // Major comes from ApiVersion. Intermediate and Minor are fixed at 0.
            writer.l("Major", ApiVersion);
            writer.i("Intermediate", "0");
            writer.i("Minor", "0");
            writer.C("Version");

            writer.R("RequestedShipment");

            WriteShipDate(writer, "ShipTimestamp", false);
            writer.i("DropoffType", LookupDimensionUnit(GetDropoffType()));
            writer.i("ServiceType", LookupAlternateState(GetServiceType()));
            // PackagingType is taken from the first package only, after EnsurePackagingType has
            // had its chance to adjust it.
            writer.i("PackagingType", LookupStateCode(package.YQ()));
            writer.R("TotalWeight");
            writer.i("Units", ((FedExFreightRequest)this).GetWeightUnit());
            writer.i("Value", GetProductVersionText());
            writer.C("TotalWeight");

            // TotalInsuredValue is omitted when sD() is empty or is zero under N(…, 2).
            bool flag = GetLength(sD()) > 0 && N(sD(), 2) != 0d;
            if (flag)
            {
                writer.k("TotalInsuredValue", true);
                writer.i("Currency", ((FedExFreightRequest)this).GetCurrency());
                writer.i("Amount", sD());
                writer.C("TotalInsuredValue");
            }

            writer.i("PreferredCurrency", ((FedExFreightRequest)this).GetCurrency());

            writer.k("Shipper", true);
            flag = SenderTinType.Q() > 0;
            if (flag)
            {
                writer.k("Tins", true);
                writer.i("TinType", GetSenderTinType());
                writer.i("Number", GetSenderTinNumber());
                writer.C("Tins");
            }

            T(writer, base.Sender);
            y(writer, SenderAddress, "Address");
            writer.C("Shipper");

            writer.k("Recipient", true);
            // Recipient TINs are read from the raw fields, while the shipper's go through
            // GetSenderTinType and GetSenderTinNumber.
            flag = RecipientTinType.Q() > 0;
            if (flag)
            {
                writer.k("Tins", true);
                writer.i("TinType", RecipientTinType.k());
                writer.i("Number", RecipientTinNumber.k());
                writer.C("Tins");
            }

            // Recipient content comes from Payor and PayorAddress. PayorAddress is also used as
            // the Destination of freight line items.
            T(writer, Payor);
            y(writer, PayorAddress, "Address");
            writer.C("Recipient");

            // Origin is written only when all four tested parts of CodRecipientAddress have
            // length. If any one of them is empty, the whole Origin section is dropped.
            flag = GetLength(CodRecipientAddress.k()) != 0 && GetLength(CodRecipientAddress.J()) != 0 && GetLength(CodRecipientAddress.R()) != 0 && GetLength(CodRecipientAddress.s()) != 0;
            if (flag)
            {
                writer.k("Origin", true);
                T(writer, ShipperAddressContact);
                y(writer, CodRecipientAddress, "Address");
                writer.C("Origin");
            }


            writer.k("ShippingChargesPayment", true);
            writer.i("PaymentType", LookupPostalCode(PayorPhone.J()));
            q(PayorPhone, writer);
            writer.C("ShippingChargesPayment");

            WriteSpecialServices(writer);

            WriteExpressFreight(writer);
            d(writer, ServiceType, lineItems);
            writer.i("DeliveryInstructions", GetDeliveryInstructions());

            // Customs clearance applies only to service types 23 and 24, both of which also force
            // packaging code 31.
            flag = ServiceType == 23 || ServiceType == 24;
            if (flag)
            {
                WriteCustomsClearance(writer);
            }

            flag = GetBlockVisibility();
            if (flag)
            {
                writer.i("BlockInsightVisibility", "1");
            }

            base.w(writer, index);
            WriteShippingDocuments(writer);

            writer.i("RateRequestTypes", LookupAlternateStreetLine(GetRateType()));

            // MasterTrackingId is written only for multi-package shipments that already have a
            // master tracking number. A single-package shipment never gets it.
            flag = packages.r() > 1 && GetLength(GetMasterTrackingNumber()) != 0;
            if (flag)
            {
                writer.k("MasterTrackingId", true);
                writer.i("TrackingIdType", GetNaftaDate());
                writer.i("FormId", GetMasterFormId());
                writer.i("TrackingNumber", GetMasterTrackingNumber());
                writer.C("MasterTrackingId");
            }

            // PackageCount is the total number of packages, not the index being sent.
            writer.E("PackageCount", packages.r());
            X(writer, index);

            writer.C("RequestedShipment");
            B(writer, "ProcessShipmentRequest");
        }

        /// <summary>
        /// Builds a pickup creation request with only authentication and transaction detail, sends
        /// it at once, and returns whatever ReadPickupFault stores through the ref argument. The
        /// argument starts as an empty string.
        /// </summary>
        public string BuildPickupRequest()
        {
            string empty = "";
            XmlWriter writer = new XmlWriter();
            E(writer, "CreatePickupRequest", "http://fedex.com/ws/pickup/v5");
            WriteAuthentication(writer);
            WriteTransactionDetail(writer);
            B(writer, "CreatePickupRequest");
            SendRequest(writer.k());
            ReadPickupFault(ref empty);
            return empty;
        }

        /// <summary>
        /// Two branches keyed on CarrierCode. Code 4 writes FreightPickupDetail. Code 1 with an
        /// express-eligible service type writes ExpressFreightDetail. Any other carrier code writes
        /// nothing here.
        /// </summary>
        protected internal override void WriteFreightDetails(XmlWriter writer)
        {
            bool flag = CarrierCode == 4;
            if (flag)
            {
                writer.R("FreightPickupDetail");

                writer.R("ApprovedBy");
                writer.e("PersonName", approver.o(), true);
                writer.i("CompanyName", approver.k());
                writer.i("PhoneNumber", approver.P());
                writer.i("EMailAddress", approver.i());
                writer.C("ApprovedBy");

                writer.i("Payment", LookupAlternatePersonName(paymentType));
                writer.i("Role", LookupLengthText(shipmentDetail.ik()));

                // AlternateBilling is written only when shipmentDetail's account number, iW, has
                // length. The contact and address that follow come from the same object.
                flag = GetLength(shipmentDetail.iW()) > 0;
                if (flag)
                {
                    writer.R("AlternateBilling");
                    writer.i("AccountNumber", shipmentDetail.iW());
                    writer.R("Contact");
                    writer.i("PersonName", shipmentDetail.ib());
                    writer.i("CompanyName", shipmentDetail.ih());
                    writer.C("Contact");
                    writer.R("Address");
                    writer.i("StreetLines", shipmentDetail.@if());
                    writer.i("City", shipmentDetail.iR());
                    writer.i("StateOrProvinceCode", shipmentDetail.iM());
                    writer.i("PostalCode", shipmentDetail.ic());
                    writer.i("CountryCode", shipmentDetail.iT());
                    writer.C("Address");
                    writer.C("AlternateBilling");
                }

                writer.R("SubmittedBy");
                writer.e("PersonName", submitter.o(), true);
                writer.i("CompanyName", submitter.k());
                writer.i("PhoneNumber", submitter.P());
                writer.i("EMailAddress", submitter.i());
                writer.C("SubmittedBy");

                // Writes one LineItems entry per line item, with SequenceNumber counting from 1
                // (three items give 1, 2 and 3). Each entry repeats the service and uses the
                // recipient address as Destination.
                for (int i = 0; i < lineItems.r(); i++)
                {
                    LineItem item = (LineItem)lineItems.C(i);
                    writer.R("LineItems");
                    writer.i("Service", LookupAlternateState(ServiceType));
                    writer.E("SequenceNumber", i + 1);
                    y(writer, PayorAddress, "Destination");
                    writer.i("Packaging", LookupCountryCode(item.y()));

                    writer.R("Weight");
                    writer.i("Units", weightUnit.k());
                    writer.i("Value", item.KQ());
                    writer.C("Weight");

                    writer.E("TotalHandlingUnits", item.a());
                    writer.i("PurchaseOrderNumber", item.J());

                    // When flags are set, the special service type list and the freight guarantee
                    // are written again inside each line item, separately from the shipment-level
                    // section.
                    flag = specialServiceFlags > 0L;
                    if (flag)
                    {
                        writer.R("SpecialServicesRequested");
                        WriteSpecialServiceTypes(writer);
                        writer.C("SpecialServicesRequested");

                        WriteFreightGuarantee(writer);
                    }

                    writer.i("Description", item.R());
                    writer.C("LineItems");
                }

                writer.C("FreightPickupDetail");
            }

            // Service types 30 and 31 pass SetServiceType but are not in this list, so they get no
            // ExpressFreightDetail.
            flag = CarrierCode == 1 && (ServiceType == 17 || ServiceType == 18 || ServiceType == 19 || ServiceType == 28 || ServiceType == 24 || ServiceType == 23);
            if (flag)
            {
                writer.R("ExpressFreightDetail");
                writer.i("Service", LookupAlternateState(ServiceType));
                writer.i("BookingNumber", GetBookingNumber());
                writer.R("Dimensions");
                // Dimensions come from shipmentDetail, the same object SetAlternateBilling
                // replaces.
                writer.E("Length", shipmentDetail.ii());
                writer.E("Width", shipmentDetail.il());
                writer.E("Height", shipmentDetail.iQ());
                writer.i("Units", GetSizeUnit());
                writer.C("Dimensions");
                writer.i("TruckType", LookupCountryName(truckType));
                writer.i("TrailerSize", LookupHazardType(trailerSize));
                writer.C("ExpressFreightDetail");
            }
        }

        protected internal override string GetParameter(FieldReader field)
        {
            return base.GetParameter(field);
        }

        /// <summary>
        /// Forwards only when tp is null and a notifier exists. While tp is set, messages stay in
        /// notificationText and are not forwarded from here.
        /// </summary>
        public override void OnNotification(string message)
        {
            bool flag = (tp != null) || (notifier == null);
            if (!flag)
            {
                notifier.FireNotification(message);
            }
        }
    }
}
