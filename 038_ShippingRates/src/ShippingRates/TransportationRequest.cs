/*
 * Builds a freight shipment request as XML, passes it to the inherited request machinery, and
 * reads the reply back into the object's rates, totals, identifiers and document images.
 * FreightShipmentRequest holds the request settings, most of them reached by name through
 * GetOptionValue. GetShipperAddress drives one full round trip: it writes the Shipment element
 * through a fixed sequence of private writers, hands the text to PrepareTrackingRequest, runs
 * CheckFault, then runs ParseResponse. The Alerts collection holds PackageInfo document entries,
 * which are written into the request and later matched to returned images, while Surcharges holds
 * ReferenceInfo reference numbers. FreightCodeTables is a set of static lookups that turn small
 * integer settings into the codes and labels placed in or read from the messages.
 */
using System.ComponentModel;

namespace ShippingRates {
    #region FreightShipmentRequest
    /// <summary>
    /// Freight shipment request whose settings persist between calls until Reset; ParseResponse
    /// writes results into some of the same fields the request writers read.
    /// </summary>
    internal sealed class FreightShipmentRequest : FreightRequestBase {
        /// <summary>
        /// When true, the first reference written by WriteReferences carries a BarCodeIndicator
        /// element; it is set through the BarCodeReference option.
        /// </summary>
        private bool barCodeReference;
        #region Managed Fields
        /// <summary>
        /// Set only when the parent object passed to the constructor implements IInShipComponent;
        /// otherwise it stays null.
        /// </summary>
        internal IInShipComponent Context;
        /// <summary>
        /// Filled from the BOLID element of a reply; when not empty it is also sent as a type 01
        /// confirmation number inside ExistingShipmentID.
        /// </summary>
        private TextBuffer bolId = new TextBuffer();
        /// <summary>
        /// Filled from the ShipmentNumber element of a reply and sent in ExistingShipmentID when
        /// not empty, so after one call the next request on the same object refers to that shipment
        /// unless Reset runs first.
        /// </summary>
        private TextBuffer shipmentNumber = new TextBuffer();
        /// <summary>
        /// Pickup requester; WritePickupRequest emits a PickupRequest block only when R of its k()
        /// value is positive. Reset replaces it with a new instance.
        /// </summary>
        private ContactInfo requester = new ContactInfo();
        /// <summary>
        /// Optional shipment-level HandlingInstructions, written only when Q() is positive.
        /// </summary>
        private TextBuffer handlingInstructions = new TextBuffer();
        private TextBuffer deliveryInstructions = new TextBuffer();
        private TextBuffer pickupInstructions = new TextBuffer();
        /// <summary>
        /// Written both at shipment level by WriteInstructions and inside the packing list by
        /// WritePackingList.
        /// </summary>
        private TextBuffer specialInstructions = new TextBuffer();
        /// <summary>
        /// GetOptionValue gives no way to set this; only ParseResponse fills it, from
        /// PickupRequestConfirmationNumber.
        /// </summary>
        private TextBuffer pickupConfirmationNumber = new TextBuffer();
        /// <summary>
        /// Optional EarliestTimeReady for the pickup; the element is omitted when Q() is not
        /// positive.
        /// </summary>
        private TextBuffer pickupEarliestTime = new TextBuffer();
        /// <summary>
        /// Optional LatestTimeReady for the pickup, omitted on the same Q() check.
        /// </summary>
        private TextBuffer pickupLatestTime = new TextBuffer();
        #endregion

        #region Constructors
        /// <summary>
        /// Runs Reset so every buffer starts from a known state; an EngineException from Reset is
        /// swallowed so construction still succeeds.
        /// </summary>
        public FreightShipmentRequest(object parentInfo, object sibilingInfo)
            : base(parentInfo, sibilingInfo) {

            if (parentInfo is IInShipComponent) {
                Context = (IInShipComponent)parentInfo;
            }
            try {
                Reset();
            } catch (EngineException) {
            }
        }
        #endregion

        #region Manual Methods

        /// <summary>
        /// Returns the value held in bolId, which is the BOLID from the last reply or empty after
        /// Reset.
        /// </summary>
        public string GetCertify() {
            return bolId.k();
        }

        /// <summary>
        /// Returns the pickup requester contact, the same object WritePickupRequest reads, not the
        /// account credentials.
        /// </summary>
        public ContactInfo GetCredentials() {
            return requester;
        }

        public void SetRequester(ContactInfo value) {
            requester = value;
        }

        /// <summary>
        /// Stores the value in packageTotal, which GetShipperAddress passes to GetRequestOptionCode
        /// for the Service code: 0 gives 308, 1 gives 309, any other value an empty code.
        /// </summary>
        public void SetServiceCode(int value) {
            packageTotal = value;
        }

        /// <summary>
        /// Returns the shipment number read from the last reply, or empty after Reset.
        /// </summary>
        public string GetShipmentNumber() {
            return shipmentNumber.k();
        }

        /// <summary>
        /// Empties both collections, every instruction and identifier buffer and the bar code flag,
        /// then calls base.Reset last, so the base reset runs after the derived state is cleared.
        /// </summary>
        public override void Reset() {
            Surcharges.Clear();
            Alerts.Clear();
            bolId.V("");
            shipmentNumber.V("");
            handlingInstructions.V("");
            deliveryInstructions.V("");
            pickupInstructions.V("");
            specialInstructions.V("");
            requester = new ContactInfo();
            pickupConfirmationNumber.V("");
            pickupEarliestTime.V("");
            pickupLatestTime.V("");
            barCodeReference = false;
            base.Reset();
        }

        #endregion

        #region Logic Methods
        /// <summary>
        /// Performs the whole shipment call: validates the account value, writes the request,
        /// passes it to PrepareTrackingRequest, checks for a fault and parses the reply.
        /// </summary>
        public void GetShipperAddress() {
            XmlWriter w = new XmlWriter();

            // Fails with error 528 before any XML is written when R of the account value from
            // credentials is zero.
            if (((IConfigurable)this).R(credentials.E()) == 0) {
                throw new EngineException(528, "The Account Number is required.");
            }

            WriteRequestStart(w, "FreightShipRequest", "http://www.ups.com/XMLSchema/XOLTWS/FreightShip/v1.0");
            w.i("RequestOption", GetRequestOption());
            // The closing Request tag is written as raw text right after RequestOption, so
            // RequestOption must stay between WriteRequestStart and this call.
            w.k("</Request>");
            // Each writer below appends to the same XmlWriter, so the order of these calls is the
            // element order inside Shipment.
            w.R("Shipment");
            WriteShipperAndShipTo(w);
            WritePayment(w);
            w.R("Service");
            // packageTotal comes from SetServiceCode; for example 1 gives the Service code 309.
            w.i("Code", FreightCodeTables.GetRequestOptionCode(packageTotal));
            w.C("Service");
            WriteHandlingUnits(w);
            WriteExistingShipmentId(w);
            WriteInstructions(w);
            // Passes false here, while WritePackingList passes true for its own commodity list.
            WriteCommodities(w, false);
            WriteReferences(w);
            WriteServiceOptions(w);
            WritePickupRequest(w);
            WriteDocuments(w);
            w.C("Shipment");
            WriteRequestEnd(w, "FreightShipRequest");
            // The full XML text is handed over only after the envelope has been closed by
            // WriteRequestEnd.
            PrepareTrackingRequest(w.k());
            // The fault check runs before parsing, so ParseResponse runs only when CheckFault
            // returns normally.
            CheckFault();
            ParseResponse();
        }

        /// <summary>
        /// Reads the reply in five passes: alerts into errorLog, rates into Rates, scalar totals
        /// and identifiers, returned images matched to Alerts entries by type code, and returned
        /// forms matched by form code. Each repeated element is probed with a 1-based index in the
        /// path until ResponseReader.jt throws EngineException, which ends that loop; the y helper
        /// is given the 0-based position, hence i - 1.
        /// </summary>
        private void ParseResponse() {
            // Earlier results are cleared first, so a reply with fewer rates leaves no stale
            // entries from the previous call.
            Rates.Clear();
            TotalCharge.l();
            BillableWeight.l();
            DimensionalWeight.l();
            bolId.l();
            shipmentNumber.l();
            int i = 1;
            // One path buffer is rebuilt from scratch with V at the start of every probe in all
            // four loops.
            TextBuffer xAccess = new TextBuffer();
            for (; ; ) {
                xAccess.V("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/common:Response/common:Alert[");
                xAccess.l(i);
                xAccess.k("]");
                try {
                    ResponseReader.jt(xAccess.k());
                } catch (EngineException) {
                    break;
                }
                if (i > 0) errorLog.k("\r\n");
                // Each alert is appended to errorLog as Code: [...] Description: [...], preceded
                // by a line break.
                errorLog.k("Code: [");
                errorLog.k(y("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/common:Response/common:Alert", i - 1, "/common:Code"));
                errorLog.k("]");
                errorLog.k(" Description: [");
                errorLog.k(y("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/common:Response/common:Alert", i - 1, "/common:Description"));
                errorLog.k("]");
                i++;
            }

            int rateIndex = 1;
            for (; ; ) {
                xAccess.V("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:Rate[");
                xAccess.l(rateIndex);
                xAccess.k("]");
                try {
                    ResponseReader.jt(xAccess.k());
                } catch (EngineException) {
                    break;
                }
                // The rate type code decides where the description comes from: known codes get the
                // fixed text from FreightCodeTables, and unknown codes fall back to the
                // description in the reply.
                string rateCode = y("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:Rate", rateIndex - 1, "/freightShip:Type/freightShip:Code");
                // For example, the code LIFTGATE is the entry at position 17 in
                // FindAccessorialIndex, so the note becomes LIFTGATE and the order number becomes
                // Liftgate Fee.
                int knownRate = FreightCodeTables.FindAccessorialIndex(rateCode);
                // The ReferenceInfo2 carries the rate code in its note, the description in its
                // order number and the factor value in its invoice number.
                ReferenceInfo2 rate = new ReferenceInfo2();
                rate.SetNote(rateCode);
                if (knownRate > -1) {
                    rate.SetOrderNumber(FreightCodeTables.GetAccessorialDescription(knownRate));
                } else {
                    rate.SetOrderNumber(y("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:Rate", rateIndex - 1, "/freightShip:Type/freightShip:Description"));
                }
                rate.SetInvoiceNumber(y("/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:Rate", rateIndex - 1, "/freightShip:Factor/freightShip:Value"));
                Rates.Add(rate);
                rateIndex++;
            }

            string strTotalCharge = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:TotalShipmentCharge/freightShip:MonetaryValue";
            string strBillableWeight = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:BillableShipmentWeight/freightShip:Value";
            string strDimensionalWeight = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:DimensionalWeight/freightShip:Value";
            string strBolId = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:BOLID";
            string strShipmentNumber = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:ShipmentNumber";
            string strPickupConfirmation = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:PickupRequestConfirmationNumber";
            // These overwrite the values cleared at the top of the method; bolId and
            // shipmentNumber then feed WriteExistingShipmentId on any later call.
            TotalCharge.V(U(strTotalCharge));
            BillableWeight.V(U(strBillableWeight));
            DimensionalWeight.V(U(strDimensionalWeight));
            bolId.V(U(strBolId));
            shipmentNumber.V(U(strShipmentNumber));
            pickupConfirmationNumber.V(U(strPickupConfirmation));

            string strDocuments = "/soapenv:Envelope/soapenv:Body/freightShip:FreightShipResponse/freightShip:ShipmentResults/freightShip:Documents";
            // One image buffer is reused across both document loops and is reloaded with V for
            // every entry.
            TextBuffer image = new TextBuffer();
            int imageIndex = 1;
            for (; ; ) {
                xAccess.V(strDocuments);
                // The Image and Forms child paths carry no namespace prefix, unlike the other
                // paths read in this method.
                xAccess.k("/Image[");
                xAccess.l(imageIndex);
                xAccess.k("]");
                try {
                    ResponseReader.jt(xAccess.k());
                } catch (EngineException) {
                    break;
                }
                TextBuffer typePath = new TextBuffer();
                TextBuffer typeCode = new TextBuffer();
                typePath.V(xAccess.k());
                typePath.k("/Type/Code");
                typeCode.V(U(typePath.k()));
                xAccess.k("/GraphicImage");
                image.V(U(xAccess.k()));
                // An image is kept only if its type code equals the F() code of an Alerts entry;
                // the first matching entry wins and unmatched images are dropped.
                int index = FindImageByCode(typeCode.k());
                if (index >= 0) {
                    PackageInfo info = (PackageInfo)Alerts.C(index);
                    image.P();
                    info.s(image.i());
                    // When R of the matched entry's P() value is positive, jp is also called with
                    // that value and the image.
                    if (((IConfigurable)this).R(info.P()) > 0) {
                        jp(info.P(), image);
                    }
                }
                imageIndex++;
            }

            int formIndex = 1;
            for (; ; ) {
                xAccess.V(strDocuments);
                xAccess.k("/Forms[");
                xAccess.l(formIndex);
                xAccess.k("]");
                try {
                    ResponseReader.jt(xAccess.k());
                } catch (EngineException) {
                    break;
                }
                TextBuffer formPath = new TextBuffer();
                formPath.V(xAccess.k());
                formPath.k("/Type/Code");
                string formCode = U(formPath.k());
                formPath.V(xAccess.k());
                formPath.k("/GraphicImage");
                image.V(U(formPath.k()));
                // Only forms with code 02 are kept, and they go to the first Alerts entry whose
                // w() is 4, the same entry type that makes WritePackingList emit a packing list.
                if (y(formCode, "02") == 0) {
                    int index = FindImageByType(4);
                    if (index >= 0) {
                        PackageInfo info = (PackageInfo)Alerts.C(index);
                        image.P();
                        info.s(image.i());
                        if (((IConfigurable)this).R(info.P()) > 0) {
                            jp(info.P(), image);
                        }
                    }
                }
                formIndex++;
            }
        }

        /// <summary>
        /// The attention name is built as raw text from the requester's E() and y() values joined
        /// by one space; email, name and phone follow as separate elements.
        /// </summary>
        private void WritePickupRequest(XmlWriter w) {
            if (((IConfigurable)this).R(requester.k()) > 0) {
                w.R("PickupRequest");
                w.R("Requester");
                w.k("<AttentionName>");
                w.k(requester.E());
                w.k(" ");
                w.k(requester.y());
                w.k("</AttentionName>\r\n");
                w.i("EMailAddress", requester.i());
                w.i("Name", requester.k());
                WritePhone(w, requester.P());
                w.C("Requester");
                // DefaultShipDate runs before GetShipDate, so the pickup date is read after any
                // defaulting.
                DefaultShipDate();
                w.i("PickupDate", GetShipDate());
                if (pickupEarliestTime.Q() > 0)
                    w.i("EarliestTimeReady", pickupEarliestTime.k());
                if (pickupLatestTime.Q() > 0)
                    w.i("LatestTimeReady", pickupLatestTime.k());
                w.C("PickupRequest");
            }
        }

        private void WritePackingReference(XmlWriter w, string label, string value) {
            w.R("Reference");
            w.i("Label", label);
            w.i("Value", value);
            w.C("Reference");
        }

        /// <summary>
        /// Written only when an Alerts entry of type 4 exists; it repeats ShipFrom and ShipTo, then
        /// adds at most two references, the commodities, special instructions and the summed
        /// totals.
        /// </summary>
        private void WritePackingList(XmlWriter w) {
            int packingListIndex = FindImageByType(4);
            if (packingListIndex >= 0) {
                w.R("PackingList");
                WriteAddress(w, "ShipFrom", GetPayerName(), shipFromAddress.k(), shipFromAddress.v(), GetSenderAddress3(), shipFromAddress.J(),
                    shipFromAddress.R(), GetSenderTown(), shipFromAddress.s(), shipFromAddress.P(), GetPayerTown(), GetPayerAddressLine());
                WriteAddress(w, "ShipTo", GetAlternatePayerName(), shipToAddress.k(), shipToAddress.v(), GetRecipientAddress3(), shipToAddress.J(),
                    shipToAddress.R(), GetRecipientTown(), shipToAddress.s(), shipToAddress.P(), GetAlternatePayerTown(), GetAlternatePayerAddressLine());
                // The i < 2 bound caps the packing list at two references even when Surcharges
                // holds more.
                for (int i = 0; i < Surcharges.r() && i < 2; i++) {
                    ReferenceInfo reference = (ReferenceInfo)Surcharges.C(i);
                    WritePackingReference(w, FreightCodeTables.GetReferenceNumberCode(reference.R()), reference.g());
                }
                w.R("HandlingUnit");
                WriteCommodities(w, true);
                if (specialInstructions.Q() > 0)
                    w.i("SpecialInstructions", specialInstructions.k());
                // Totals are integer sums over every commodity: two commodities with jy() of 3 and
                // 2 and a() of 100 and 50 give 5 pieces and a weight of 150.
                int totalPieces = 0;
                int totalWeight = 0;
                for (int i = 0; i < Commodities.r(); i++) {
                    Commodity commodity = (Commodity)Commodities.C(i);
                    totalPieces += commodity.jy();
                    totalWeight += commodity.a();
                }
                w.E("TotalNumberOfPieces", totalPieces);
                w.E("TotalWeight", totalWeight);
                w.R("UnitOfMeasurement");
                w.i("Code", GetPackageDescription());
                w.C("UnitOfMeasurement");
                w.i("CurrencyCode", GetCurrencyCode());
                w.C("HandlingUnit");
                w.C("PackingList");
            }
        }

        /// <summary>
        /// Maps a print size setting to length and width: 0 gives 4 by 6, 1 gives 4 by 8, 2 gives 8
        /// by 11, and any other value writes 0 by 0.
        /// </summary>
        private void WritePrintSize(XmlWriter w, int printSize) {
            int length = 0;
            int width = 0;
            if (printSize == 0) {
                length = 4;
                width = 6;
            } else if (printSize == 1) {
                length = 4;
                width = 8;
            } else if (printSize == 2) {
                length = 8;
                width = 11;
            }
            w.R("PrintSize");
            w.E("Length", length);
            w.E("Width", width);
            w.C("PrintSize");
        }

        /// <summary>
        /// Writes one Image element for each Alerts entry whose s() is false; the format code is
        /// always 01, and LabelsPerPage, PrintFormat and PrintSize are added only when C() is true.
        /// </summary>
        private void WriteImages(XmlWriter w) {
            for (int i = 0; i < Alerts.r(); i++) {
                PackageInfo info = (PackageInfo)Alerts.C(i);
                if (!info.s()) {
                    w.R("Image");
                    w.R("Type");
                    w.i("Code", info.F());
                    w.C("Type");
                    if (info.C())
                        w.i("LabelsPerPage", info.T());
                    w.R("Format");
                    w.i("Code", "01");
                    w.C("Format");
                    if (info.C()) {
                        w.R("PrintFormat");
                        w.i("Code", FreightCodeTables.GetPrintFormatCode(info.o()));
                        w.C("PrintFormat");
                        WritePrintSize(w, info.l());
                    }
                    w.C("Image");
                }
            }
        }

        /// <summary>
        /// Documents is left out entirely when Alerts is empty, so no packing list can be written
        /// then.
        /// </summary>
        private void WriteDocuments(XmlWriter w) {
            if (Alerts.r() > 0) {
                w.R("Documents");
                WriteImages(w);
                WritePackingList(w);
                w.C("Documents");
            }
        }

        /// <summary>
        /// ShipperNumber sits between ShipFrom and ShipTo and carries the same account value that
        /// GetShipperAddress checks.
        /// </summary>
        private void WriteShipperAndShipTo(XmlWriter w) {
            WriteAddress(w, "ShipFrom", GetPayerName(), shipFromAddress.k(), shipFromAddress.v(), GetSenderAddress3(), shipFromAddress.J(),
                shipFromAddress.R(), GetSenderTown(), shipFromAddress.s(), shipFromAddress.P(), GetPayerTown(), GetPayerAddressLine());

            w.i("ShipperNumber", credentials.E());
            WriteAddress(w, "ShipTo", GetAlternatePayerName(), shipToAddress.k(), shipToAddress.v(), GetRecipientAddress3(), shipToAddress.J(),
                shipToAddress.R(), GetRecipientTown(), shipToAddress.s(), shipToAddress.P(), GetAlternatePayerTown(), GetAlternatePayerAddressLine());
        }

        /// <summary>
        /// Emitted when either identifier is non-empty; each part inside is then written only if it
        /// has content.
        /// </summary>
        private void WriteExistingShipmentId(XmlWriter w) {
            if (shipmentNumber.Q() > 0 || bolId.Q() > 0) {
                w.R("ExistingShipmentID");
                if (shipmentNumber.Q() > 0)
                    w.i("ShipmentNumber", shipmentNumber.k());
                if (bolId.Q() > 0) {
                    w.R("ConfirmationNumber");
                    w.R("Type");
                    w.i("Code", "01");
                    w.C("Type");
                    w.i("Value", bolId.k());
                    w.C("ConfirmationNumber");
                }
                w.C("ExistingShipmentID");
            }
        }

        private void WriteInstructions(XmlWriter w) {
            if (handlingInstructions.Q() > 0)
                w.i("HandlingInstructions", handlingInstructions.k());
            if (deliveryInstructions.Q() > 0)
                w.i("DeliveryInstructions", deliveryInstructions.k());
            if (pickupInstructions.Q() > 0)
                w.i("PickupInstructions", pickupInstructions.k());
            if (specialInstructions.Q() > 0)
                w.i("SpecialInstructions", specialInstructions.k());
        }

        /// <summary>
        /// Writes every Surcharges entry with its code from GetReferenceNumberCode: R() of 1 gives
        /// 28 and 2 gives OTHER, while values outside 0 to 8 give an empty code.
        /// </summary>
        private void WriteReferences(XmlWriter w) {
            for (int i = 0; i < Surcharges.r(); i++) {
                ReferenceInfo reference = (ReferenceInfo)Surcharges.C(i);
                w.R("Reference");
                w.R("Number");
                w.i("Code", FreightCodeTables.GetReferenceNumberCode(reference.R()));
                w.i("Value", reference.g());
                w.C("Number");
                // Only the first reference can carry the bar code indicator.
                if (i == 0 && barCodeReference)
                    w.d("BarCodeIndicator");
                w.E("NumberOfCartons", reference.C());
                w.R("Weight");
                w.R("UnitOfMeasurement");
                w.i("Code", GetPackageDescription());
                w.C("UnitOfMeasurement");
                w.i("Value", reference.X());
                w.C("Weight");
                w.C("Reference");
            }
        }

        /// <summary>
        /// Returns the first Alerts index whose w() equals type, or -1 when no entry matches or the
        /// list is empty.
        /// </summary>
        private int FindImageByType(int type) {
            for (int i = 0; i < Alerts.r(); i++) {
                PackageInfo info = (PackageInfo)Alerts.C(i);
                if (info.w() == type)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first Alerts index whose F() code compares equal to code through y, or -1
        /// when none does.
        /// </summary>
        private int FindImageByCode(string code) {
            for (int i = 0; i < Alerts.r(); i++) {
                PackageInfo info = (PackageInfo)Alerts.C(i);
                if (y(info.F(), code) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Handles options by name: when field.r() is true it returns the current value, otherwise
        /// it stores field.d() (field.h() for the boolean options) and returns an empty string.
        /// Names not handled here fall through to base.GetOptionValue.
        /// </summary>
        protected internal override string GetOptionValue(FieldReader field)
        {
            if (field.C("HandlingInstructions"))
            {
                if (field.r())
                    return handlingInstructions.k();
                else
                {
                    handlingInstructions.V(field.d());
                    return ("");
                }
            }
            else if (field.C("DeliveryInstructions"))
            {
                if (field.r())
                    return deliveryInstructions.k();
                else
                {
                    deliveryInstructions.V(field.d());
                    return ("");
                }

            }
            else if (field.C("PickupInstructions"))
            {
                if (field.r())
                    return pickupInstructions.k();
                else
                {
                    pickupInstructions.V(field.d());
                    return ("");
                }

            }
            else if (field.C("SpecialInstructions"))
            {
                if (field.r())
                    return specialInstructions.k();
                else
                {
                    specialInstructions.V(field.d());
                    return ("");
                }

            }
            else if (field.C("PickupEarliestTime"))
            {
                if (field.r())
                    return pickupEarliestTime.k();
                else
                {
                    pickupEarliestTime.V(field.d());
                    return ("");
                }

            }
            else if (field.C("PickupLatestTime"))
            {
                if (field.r())
                    return pickupLatestTime.k();
                else
                {
                    pickupLatestTime.V(field.d());
                    return ("");
                }

            }
            else if (field.C("BarCodeReference"))
            {
                if (field.r())
                    return IConfigurable.V(barCodeReference);
                else
                {
                    barCodeReference = field.h();
                    return ("");
                }

            }
            else if (field.C("PickupRequestConfirmationNumber"))
            {
                if (field.r())
                    return pickupConfirmationNumber.k();
                else
                {
                    return ("");
                }

            }
            else if (field.C("Overwrite"))
            {
                if (field.r())
                    return axo ? "True" : "False";
                else
                {
                    axo = field.h();
                    return ("");
                }

            }
            else
                return base.GetOptionValue(field);
        }
        #endregion
    }
    /// <summary>
    /// Static lookups from integer settings to protocol codes or labels. Most return an empty
    /// string for an unlisted value; GetPackagingTypeCode falls back to 00 and GetPackagingTypeName
    /// to UNKNOWN. FreightShipmentRequest calls GetRequestOptionCode, FindAccessorialIndex,
    /// GetAccessorialDescription, GetReferenceNumberCode and GetPrintFormatCode.
    /// </summary>
    internal sealed class FreightCodeTables
    {
        /// <summary>
        /// Maps 0 through 5 to 01, 03, 06, 07, 19 and 20; there is also a two-argument overload
        /// with a different scheme.
        /// </summary>
        public static string GetPickupTypeCode(int b) {
            switch (b) {
                case 0:
                    return "01";
                case 1:
                    return "03";
                case 2:
                    return "06";
                case 3:
                    return "07";
                case 4:
                    return "19";
                case 5:
                    return "20";
                default:
                    return "";

            }

        }

        /// <summary>
        /// Maps 0 through 3 to 00, 01, 04 and 53.
        /// </summary>
        public static string GetBillingCode(int b) {
            switch (b) {
                case 0:
                    return "00";
                case 1:
                    return "01";
                case 2:
                    return "04";
                case 3:
                    return "53";
                default:
                    return "";

            }

        }

        /// <summary>
        /// The input numbers are not contiguous: 2 gives 01, 31 gives 02, 15 gives 2a, and any
        /// unlisted number gives 00 instead of an empty code.
        /// </summary>
        public static string GetPackagingTypeCode(int b)
        {
            switch (b)
            {
                case 2:
                    return "01";
                case 31:
                    return "02";
                case 28:
                    return "03";
                case 11:
                    return "04";
                case 12:
                    return "21";
                case 14:
                    return "24";
                case 13:
                    return "25";
                case 30:
                    return "30";
                case 15:
                    return "2a";
                case 16:
                    return "2b";
                case 17:
                    return "2c";
                case 33:
                    return "56";
                case 34:
                    return "57";
                case 35:
                    return "58";
                case 36:
                    return "59";
                case 37:
                    return "60";
                case 38:
                    return "61";
                case 39:
                    return "62";
                case 40:
                    return "63";
                case 41:
                    return "64";
                case 42:
                    return "65";
                case 43:
                    return "66";
                case 44:
                    return "67";
                default:
                    return "00";
            }
        }


        /// <summary>
        /// Uses the same input numbers as GetPackagingTypeCode, so 30 gives the code 30 there and
        /// the name Pallet here.
        /// </summary>
        public static string GetPackagingTypeName(int b) {
            switch (b) {
                case 2:
                    return "UPS Letter";
                case 28:
                    return "Tube";
                case 11:
                    return "Pak";
                case 12:
                    return "Express Box";
                case 14:
                    return "25KG Box";
                case 13:
                    return "10KG Box";
                case 30:
                    return "Pallet";
                case 15:
                    return "Small Express Box";
                case 16:
                    return "Medium Express Box";
                case 17:
                    return "Large Express Box";
                case 31:
                    return "Customer Supplied Package";
                case 33:
                    return "Flats";
                case 34:
                    return "Parcels";
               case 35:
                    return "Bound and Printed Matter";
                case 36:
                    return "First Class";
                case 37:
                    return "Priority";
                case 38:
                    return "Machinables";
                case 39:
                    return "Irregulars";
                case 40:
                    return "Parcel Post";
                case 41:
                    return "Bound and Printed Matter Parcel";
                case 42:
                    return "Media Mail";
                case 43:
                    return "Bound and Printed Matter Flat";
                case 44:
                    return "Standard Flat";
                default:
                    return "UNKNOWN";

            }

        }

        /// <summary>
        /// The mapping does not follow input order: 5 gives 4, 4 gives 1, 2 gives 2 and 1 gives 3.
        /// </summary>
        public static string GetDimensionCode(int b) {
            switch (b) {
                case 5:
                    return "4";
                case 4:
                    return "1";
                case 2:
                    return "2";
                case 1:
                    return "3";
                default:
                    return "";

            }

        }

        /// <summary>
        /// Only 0 and 1 are known, giving 1 and 9.
        /// </summary>
        public static string GetIndicatorCode(int b) {
            switch (b) {
                case 0:
                    return "1";
                case 1:
                    return "9";
                default:
                    return "";

            }

        }

        /// <summary>
        /// 0 gives 0 and 2 gives 8; 1 is not listed and so gives an empty code.
        /// </summary>
        public static string GetRateTypeCode(int b) {
            switch (b) {
                case 0:
                    return "0";
                case 2:
                    return "8";
                default:
                    return "";

            }

        }

        /// <summary>
        /// Tests bits in a fixed priority, and the first set bit among 0x1, 0x2, 0x4 and 0x10
        /// decides: 3 gives 6 because 0x1 is checked first, 0x14 gives 8, and 0x8 alone gives an
        /// empty code.
        /// </summary>
        public static string GetPackageFlagCode(int b) {
            if ((b & 0x0001) != 0) {
                return "6";

            } else if ((b & 0x0002) != 0) {
                return "7";

            } else if ((b & 0x0004) != 0) {
                return "8";

            } else if ((b & 0x0010) != 0) {
                return "2";

            } else


                return "";

        }

        public static string GetShipmentPurpose(int b) {
            switch (b) {
                case 0:
                    return "SALE";
                case 1:
                    return "GIFT";
                case 7:
                    return "SAMPLE";
                case 4:
                    return "RETURN ";
                case 5:
                    return "REPAIR";
                case 8:
                    return "INTERCOMPANYDATA";
                default:
                    return "";

            }

        }

        /// <summary>
        /// 0 gives Yes; 1 through 3 give No with the number in brackets.
        /// </summary>
        public static string GetYesNoText(int b) {
            switch (b) {
                case 0:
                    return "Yes";
                case 1:
                    return "No[1]";
                case 2:
                    return "No[2]";
                case 3:
                    return "No[3]";
                default:
                    return "";

            }

        }

        /// <summary>
        /// The numbering starts with FCA at 0, FOB at 1 and FAS at 2, then runs from CFR at 3 to
        /// EXW at 12.
        /// </summary>
        public static string GetIncotermCode(int b) {
            switch (b) {
                case 3:
                    return "CFR";
                case 4:
                    return "CIF";
                case 5:
                    return "CIP";
                case 6:
                    return "CPT ";
                case 7:
                    return "DAF";
                case 8:
                    return "DDP";
                case 9:
                    return "DDU";
                case 10:
                    return "DEQ";
                case 11:
                    return "DES";
                case 12:
                    return "EXW ";
                case 2:
                    return "FAS";
                case 0:
                    return "FCA";
                case 1:
                    return "FOB";
                default:
                    return "";

            }

        }

        public static string GetModeCode(int b) {
            switch (b) {
                case 0:
                    return "D";
                case 1:
                    return "F";
                case 2:
                    return "M";
                default:
                    return "";

            }

        }

        /// <summary>
        /// Maps 0 through 4 to the label formats GIF, EPL, SPL, ZPL and STARPL.
        /// </summary>
        public static string GetLabelFormatCode(int b) {
            switch (b) {
                case 0:
                    return "GIF";
                case 1:
                    return "EPL";
                case 2:
                    return "SPL";
                case 3:
                    return "ZPL";
                case 4:
                    return "STARPL"; 
            default:
                    return "";
            }

        }

        /// <summary>
        /// Numbering starts at 1; 0 and values above 18 give an empty code.
        /// </summary>
        public static string GetExemptionCode(int b) {

            switch (b) {
                case 1:
                    return "NLR";
                case 2:
                    return "AGR";
                case 3:
                    return "APR";
                case 4:
                    return "AVS";
                case 5:
                    return "BAG";
                case 6:
                    return "CIV";
                case 7:
                    return "CTP";
                case 8:
                    return "ENC";
                case 9:
                    return "GBS";
                case 10:
                    return "GFT";
                case 11:
                    return "GOV";
                case 12:
                    return "KMI";
                case 13:
                    return "LVS";
                case 14:
                    return "RPL";
                case 15:
                    return "TMP";
                case 16:
                    return "TSPA";
                case 17:
                    return "TSR";
                case 18:
                    return "TSU";
                default:
                    return "";

            }


        }

        /// <summary>
        /// Maps 0 through 6 to 70, 36, 37, 62, 63, 67 and 68.
        /// </summary>
        public static string GetDocumentCode(int b) {

            switch (b) {
                case 0:
                    return "70";
                case 1:
                    return "36";
                case 2:
                    return "37";
                case 3:
                    return "62";
                case 4:
                    return "63";
                case 5:
                    return "67";
                case 6:
                    return "68";

                default:
                    return "";

            }


        }

        /// <summary>
        /// Both 2 and any unlisted value give an empty code, while 3 gives 03.
        /// </summary>
        public static string GetContainerCode(int b) {

            switch (b) {
                case 0:
                    return "01";
                case 1:
                    return "02";

                case 2:
                    return "";
                case 3:
                    return "03";

                default:
                    return "";

            }


        }

        public static string GetWeightUnitCode(int b) {

            switch (b) {
                case 0:
                    return "01";
                case 1:
                    return "02";

                case 2:
                    return "03";

                default:
                    return "";

            }


        }

        /// <summary>
        /// Maps 0, 1 and 2 to 10, 30 and 40.
        /// </summary>
        public static string GetPaymentTypeCode(int b) {

            switch (b) {
                case 0:
                    return "10";
                case 1:
                    return "30";
                case 2:
                    return "40";

                default:
                    return "";

            }
        }

        /// <summary>
        /// Supplies the Service code in GetShipperAddress from the value stored by SetServiceCode.
        /// </summary>
        public static string GetRequestOptionCode(int b) {

            switch (b) {
                case 0:
                    return "308";
                case 1:
                    return "309";

                default:
                    return "";

            }

        }

        /// <summary>
        /// Holds six codes that also appear in GetPackageAbbreviation but in a different order, so
        /// the two numberings cannot be swapped.
        /// </summary>
        public static int FindPackageTypeIndex(string b) {

            DelimitedParts hm = new DelimitedParts();
            hm.d("SKD");
            hm.d("CBY");
            hm.d("PLT");
            hm.d("TOT");
            hm.d("LOO");
            hm.d("OTH");
            return hm.q(b);
        }

        /// <summary>
        /// 36 abbreviations numbered 0 to 35 in alphabetical order.
        /// </summary>
        public static string GetPackageAbbreviation(int b) {
            switch (b) {
                case 0:
                    return "BAG";
                case 1:
                    return "BAL";
                case 2:
                    return "BAR";
                case 3:
                    return "BDL";
                case 4:
                    return "BIN";
                case 5:
                    return "BOX";
                case 6:
                    return "BSK";
                case 7:
                    return "BUN";
                case 8:
                    return "CAB";
                case 9:
                    return "CAN";
                case 10:
                    return "CAR";
                case 11:
                    return "CAS";
                case 12:
                    return "CBY";
                case 13:
                    return "CON";
                case 14:
                    return "CRT";
                case 15:
                    return "CSK";
                case 16:
                    return "CTN";
                case 17:
                    return "CYL";
                case 18:
                    return "DRM";
                case 19:
                    return "LOO";
                case 20:
                    return "OTH";
                case 21:
                    return "PAL";
                case 22:
                    return "PCS";
                case 23:
                    return "PKG";
                case 24:
                    return "PLN";
                case 25:
                    return "PLT";
                case 26:
                    return "RCK";
                case 27:
                    return "REL";
                case 28:
                    return "ROL";
                case 29:
                    return "SKD";
                case 30:
                    return "SPL";
                case 31:
                    return "TBE";
                case 32:
                    return "TNK";
                case 33:
                    return "UNT";
                case 34:
                    return "VPK";
                case 35:
                    return "WRP";
                default:
                    return "";

            }

        }

        /// <summary>
        /// 0 gives R, 1 gives C and 2 gives M.
        /// </summary>
        public static string GetRateLetterCode(int b) {

            switch (b) {
                case 1:
                    return "C";
                case 2:
                    return "M";
                case 0:
                    return "R";

                default:
                    return "";

            }


        }

        /// <summary>
        /// The order is reversed relative to the input: 1 gives 01 and 0 gives 02.
        /// </summary>
        public static string GetRequestFlagCode(int b) {

            switch (b) {
                case 1:
                    return "01";
                case 0:
                    return "02";

                default:
                    return "";

            }


        }
        /// <summary>
        /// ParseResponse uses the returned value as an index into GetAccessorialDescription, so the
        /// order of these d calls must match its cases; adding or removing an entry shifts every
        /// later description.
        /// </summary>
        public static int FindAccessorialIndex(string b) {
           
            DelimitedParts hm = new DelimitedParts();
            hm.d("2");
            hm.d("ADV_NOTF");
            hm.d("AFTR_DSCNT");
            hm.d("CA_BORDER");
            hm.d("CA_CSTM_MNFST");
            hm.d("COD");
            hm.d("CON_ST_DEL");
            hm.d("DEFICITRATE");
            hm.d("");
            hm.d("DFCT_AMT");
            hm.d("DSCNT");
            hm.d("DSCNT_RATE");
            hm.d("HAZMAT");
            hm.d("HICST");
            hm.d("HOL_WE_PU_DEL");
            hm.d("INSD_PU_DEL");
            hm.d("L_UPGF_016");
            hm.d("LIFTGATE");
            hm.d("LND_GROSS");
            hm.d("MINCHARGE");
            hm.d("OFUELSURCHG");
            hm.d("RESI_PU_DEL");
            hm.d("RMTLOC");
            hm.d("SORTSEG");
            hm.d("TOTI");
            hm.d("TOTO");
            return hm.q(b);
        }

        /// <summary>
        /// Case numbers mirror the order of the FindAccessorialIndex entries: 0, Fuel Surcharge,
        /// pairs with the first entry, and 25, Total Ocean Charges, pairs with TOTO.
        /// </summary>
        public static string GetAccessorialDescription(int b) {
            switch (b) {
                case 0:
                    return "Fuel Surcharge";
                case 1:
                    return "Arrival Notification";
                case 2:
                    return "Amount after Discount";
                case 3:
                    return "Border Processing Fee";
                case 4:
                    return "Custom Manifest Fee";
                case 5:
                    return "Collect on Delivery fee";
                case 6:
                    return "Construction Site Delivery";
                case 7:
                    return "Deficit Rate";
                case 8:
                    return "Deficit Weight";
                case 9:
                    return "Deficit Charge";
                case 10:
                    return "Discounted Amount";
                case 11:
                    return "Discount Rate (as a percentage)";
                case 12:
                    return "Hazardous Materials Charge";
                case 13:
                    return "High Cost Service Area Surcharge";
                case 14:
                    return "Holiday/Weekend Pickup or Delivery";
                case 15:
                    return "Inside Pickup/Delivery";
                case 16:
                    return "Custom Charge";
                case 17:
                    return "Liftgate Fee";
                case 18:
                    return "Gross Charges";
                case 19:
                    return "Minimum Charge Applies";
                case 20:
                    return "Ocean Fuel Surcharge";
                case 21:
                    return "Residential Pickup/Delivery";
                case 22:
                    return "Remote Location Fee";
                case 23:
                    return "Sorting and Segregation";
                case 24:
                    return "Total Island Charges";
                case 25:
                    return "Total Ocean Charges";
                default:
                    return "";
            }

        }
        /// <summary>
        /// Used for both the shipment references and the packing list references.
        /// </summary>
        public static string GetReferenceNumberCode(int b)
        {
            switch (b)
            {
                case 0:
                    return "57";
                case 1:
                    return "28";
                case 2:
                    return "OTHER";
                case 3:
                    return "PM";
                case 4:
                    return "PROJ";
                case 5:
                    return "QUOTE";
                case 6:
                    return "SID";
                case 7:
                    return "TASK";
                case 8:
                    return "VPRC";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Supplies the PrintFormat code in WriteImages: 0 gives 01 and 1 gives 02.
        /// </summary>
        public static string GetPrintFormatCode(int b)
        {
            switch (b)
            {
                case 0:
                    return "01";
                case 1:
                    return "02";
                default:
                    return "";
            }

        }
        public static string GetImageTypeCode(int b) {
            switch (b) {
                case 0:
                    return "01";
                case 1:
                    return "02";                
                default:
                    return "";
            }
        }

        public static string GetNotificationCode(int b) {
            switch (b) {
                case 0:
                    return "01";
                case 1:
                    return "02";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Returns fixed instruction text for 0 and 1, and an empty string for anything else.
        /// </summary>
        public static string GetReturnInstruction(int b) {
            switch (b) {
                case 0:
                    return "Exchange like item only.";
                case 1:
                    return "Driver instructions inside";
                default:
                    return "";
            }
        }
        public static string GetDeclaredValueType(int b)
        {
            switch (b)
            {
                case 0:
                    return "Declared Value";
                case 1:
                    return "Shipper Declared Value";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Unlike the one-argument overload, 1 through 4 give the digits themselves, and 0 gives 5
        /// unless c is true, in which case it gives an empty code.
        /// </summary>
        public static string GetPickupTypeCode(int b, bool c) {
            switch (b) {
                case 1:
                    return "1";
                case 2:
                    return "2";
                case 3:
                    return "3";
                case 4:
                    return "4";
                case 0:
                    if (c)
                        return "";
                    else
                        return "5";
                default:
                    return "";
            }
        }
        /// <summary>
        /// 1 and 2 map to themselves and 0 maps to 3.
        /// </summary>
        public static string GetFrequencyCode(int b) {
            switch (b) {
                case 1:
                    return "1";
                case 2:
                    return "2";
                case 0:
                    return "3";
                default:
                    return "";
            }
        }
    }


    #endregion
   
}
