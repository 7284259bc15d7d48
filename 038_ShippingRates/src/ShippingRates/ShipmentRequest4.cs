/*
 * Builds and sends a Canada Post shipment request for one package, on top of ShipmentRequest3.
 * CreateShipment hands off to SubmitShipment, which first runs ValidateShipment. It then writes
 * the XML body as a contract "shipment" or a "non-contract-shipment", chosen by one configured
 * value. A customs section is added when commodities exist, and an optional return-spec may
 * follow. The body is posted to a path that matches the chosen kind, and the labels are fetched.
 * Customs settings live in this class's fields and in the commodities list, and ResolveField
 * exposes them by name before deferring to the base class.
 */
namespace ShippingRates
{
    internal sealed class ShipmentRequest4 : ShipmentRequest3
    {
        private int reasonForExportIndex;
        private int serviceType;
        private bool showPostageRate;
        private bool showInsuredValue;
        /// <summary>
        /// Set only when the owner passed to the constructor implements IShipComponent4; otherwise
        /// it stays null.
        /// </summary>
        internal IShipComponent4 hostContext;

        private TextBuffer currencyCode = new TextBuffer();
        private TextBuffer conversionFromCad = new TextBuffer();
        private TextBuffer reasonForExportDescription = new TextBuffer();
        private TextBuffer certificateNumber = new TextBuffer();
        private TextBuffer licenceNumber = new TextBuffer();
        private TextBuffer invoiceNumber = new TextBuffer();
        /// <summary>
        /// Commodity entries, read and written by index through the commodity accessors and
        /// serialized by WriteSkuListXml. A non-empty list is what turns on the customs section in
        /// SubmitShipment.
        /// </summary>
        private ItemList commodities = new ItemList();

        /// <summary>
        /// Reset runs here so a new instance starts with the same values as a reset one, such as
        /// currency "CAD". An EngineException from it is swallowed so construction still succeeds.
        /// </summary>
        public ShipmentRequest4(object owner, object settings) : base(owner, settings)
        {
            if (owner is IShipComponent4)
            {
                hostContext = (IShipComponent4)owner;
            }
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }

        /// <summary>
        /// Returns the commodities list object itself, so changes the caller makes act on this
        /// request's list.
        /// </summary>
        public ItemList GetSenderAddress()
        {
            return commodities;
        }

        /// <summary>
        /// Each index-based accessor casts the entry at that position to Commodity and reads or
        /// writes one of its fields. The index is not checked here.
        /// </summary>
        public string GetProvinceOfOrigin(int index)
        {
            return ((Commodity)commodities.C(index)).ja();
        }

        public string GetSku(int index)
        {
            return ((Commodity)commodities.C(index)).jp();
        }

        public int GetUnitCount(int index)
        {
            return ((Commodity)commodities.C(index)).jI();
        }

        /// <summary>
        /// Returns reasonForExportIndex, the value GetReasonForExportCode turns into the
        /// reason-for-export code.
        /// </summary>
        public int GetManifests()
        {
            return reasonForExportIndex;
        }

        /// <summary>
        /// Returns serviceType, the value that ValidateShipment checks through a(...) and
        /// SubmitShipment writes as service-code.
        /// </summary>
        public int GetNotifications()
        {
            return serviceType;
        }

        public void SetOriginProvince(int index, string value)
        {
            ((Commodity)commodities.C(index)).Ly(value);
        }

        public void SetSku(int index, string value)
        {
            ((Commodity)commodities.C(index)).Lt(value);
        }

        public void SetUnitCount(int index, int value)
        {
            ((Commodity)commodities.C(index)).Le(value);
        }

        public void SetReasonForExportIndex(int value)
        {
            reasonForExportIndex = value;
        }

        /// <summary>
        /// Only 0 or a value from 95 to 110 inclusive is accepted. For example, 95, 100 and 110
        /// pass, while 94 or 111 throws EngineException 528 and leaves serviceType unchanged.
        /// </summary>
        public void SetServiceType(int value)
        {
            if (!(value == 0 || (value >= 95 && value <= 110)))
            {
                throw new EngineException(528, "Only international services for Canada Post are supported.");
            }
            serviceType = value;
        }

        /// <summary>
        /// Writes one item per commodity, in list order. province-of-origin is added only when
        /// y(item.d(), "CA") returns 0, where item.d() is the value just written as
        /// country-of-origin.
        /// </summary>
        private void WriteSkuListXml(XmlWriter writer)
        {
            writer.k("sku-list", true);
            for (int i = 0; i < commodities.r(); i++)
            {
                Commodity item = (Commodity)commodities.C(i);
                writer.k("item", true);
                writer.i("hs-tariff-code", item.E());
                writer.e("sku", item.jp(), true);
                writer.N("customs-number-of-units", item.jy(), true);
                writer.e("customs-description", item.y(), true);
                writer.e("unit-weight", item.jB(), true);
                writer.e("customs-value-per-unit", item.jV(), true);
                writer.e("customs-unit-of-measure", item.jE(), false);
                writer.i("country-of-origin", item.d());
                if (y(item.d(), "CA") == 0)
                {
                    writer.e("province-of-origin", item.ja(), true);
                }
                writer.C("item");
            }
            writer.C("sku-list");
        }

        /// <summary>
        /// Maps the stored reason index to its export code. For example, 0 gives "GIF" and 4 gives
        /// "SOG", while anything outside 0 to 5, such as -1 or 6, gives "".
        /// </summary>
        private string GetReasonForExportCode(int index)
        {
            switch (index)
            {
                case 0:
                    return "GIF";
                case 1:
                    return "DOC";
                case 2:
                    return "SAM";
                case 3:
                    return "REP";
                case 4:
                    return "SOG";
                case 5:
                    return "OTH";
                default:
                    return "";
            }
        }

        /// <summary>
        /// base.Reset runs first, then the customs fields are cleared. Currency goes back to "CAD",
        /// so SubmitShipment leaves out conversion-from-cad until another currency is set. Both
        /// show flags drop to false, and the reason index drops to 0, whose code is "GIF".
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            commodities.Clear();
            CommercialInvoiceLink.l();
            ReturnLabelLink.l();
            conversionFromCad.l();
            reasonForExportDescription.l();
            currencyCode.V("CAD");
            certificateNumber.l();
            licenceNumber.l();
            invoiceNumber.l();
            reasonForExportIndex = 0;
            showInsuredValue = false;
            showPostageRate = false;
        }

        public int CreateShipment(int index)
        {
            return SubmitShipment(index);
        }

        /// <summary>
        /// Checks the required values in a fixed order and throws EngineException 593 at the first
        /// one for which R returns 0. Only the earliest missing property is reported per call.
        /// </summary>
        private void ValidateShipment(Package package)
        {
            IConfigurable config = this;
            if (config.R(H.a()) == 0)
            {
                throw new EngineException(593, "UserId is a required property.");
            }
            if (config.R(H.F()) == 0)
            {
                throw new EngineException(593, "Password is a required property.");
            }
            if (config.R(H.X()) == 0)
            {
                throw new EngineException(593, "AccountNumber is a required property.");
            }
            if (config.R(a(GetNotifications())) == 0)
            {
                throw new EngineException(593, "You must specify a ServiceType.");
            }
            if (config.R(GetManifestCompany()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderCompany.");
            }
            if (config.R(GetManifestPhone()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderPhone.");
            }
            if (config.R(GetManifestAddressLine1()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderAddress1.");
            }
            if (config.R(GetManifestCity()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderCity.");
            }
            if (config.R(GetManifestProvince()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderProvince.");
            }
            if (config.R(GetManifestPostalCode()) == 0)
            {
                throw new EngineException(593, "You must specify a SenderPostalCode.");
            }
            if (config.R(GetSenderAddressLine1()) == 0)
            {
                throw new EngineException(593, "You must specify a RecipientAddress1.");
            }
            if (config.R(GetSenderCity()) == 0)
            {
                throw new EngineException(593, "You must specify a RecipientCity.");
            }
            if (config.R(GetSenderCountryCode()) == 0)
            {
                throw new EngineException(593, "You must specify a RecipientCountryCode.");
            }
            if (config.R(package.FX()) == 0)
            {
                throw new EngineException(593, "You must specify a weight for this package in kilograms (i.e. 99.999).");
            }
        }

        /// <summary>
        /// Validation runs before any XML is built, so a missing property aborts the call before a
        /// request is sent.
        /// </summary>
        private int SubmitShipment(int index)
        {
            Package package = (Package)Shipments.C(index);
            ValidateShipment(package);
            XmlWriter writer = new XmlWriter();
            // True when R gives a positive value for H.g(). This one flag selects the root
            // element, the contract-only elements, whether a return-spec can be written and the
            // request path below.
            bool contract = ((IConfigurable)this).R(H.g()) > 0;
            if (contract)
            {
                // The contract root carries a namespace that AppendShipmentNamespace supplies, so
                // the root text is assembled in a buffer before being passed to the writer.
                TextBuffer root = new TextBuffer();
                TextBuffer ns = new TextBuffer();
                AppendShipmentNamespace(ns);
                root.V("shipment xmlns=\"");
                root.k(ns.k());
                root.k("\"");
                writer.k(root.k(), true);
                writer.i("group-id", GetGroupIds());
                writer.i("requested-shipping-point", GetRequestedShippingPoint());
                writer.i("expected-mailing-date", ((IShipDateProvider)this).A.k());
            }
            else
            {
                writer.k("non-contract-shipment xmlns=\"http://www.canadapost.ca/ws/ncshipment-v4\"", true);
            }
            writer.k("delivery-spec", true);
            writer.i("service-code", a(serviceType));
            WriteContactAndAddressXml(writer, ManifestAddress, ManifestContact, "sender");
            WriteContactAndAddressXml(writer, SenderAddress, base.SenderContact, "destination");
            WriteOptionsXml(writer, index);
            writer.R("parcel-characteristics");
            writer.i("weight", package.FX());
            // Dimensions are written only when all three measures are positive. Example: 30, 20
            // and 10 are written, while 30, 0 and 10 leave the whole dimensions element out.
            if (package.Yw() > 0 && package.FU() > 0 && package.YF() > 0)
            {
                writer.R("dimensions");
                writer.E("length", package.Yw());
                writer.E("width", package.FU());
                writer.E("height", package.YF());
                writer.C("dimensions");
            }
            // YQ() drives three flags: 2 marks a document (written for non-contract shipments
            // only), 0 marks unpackaged, and 28 marks a mailing tube. Every other value writes
            // "false" for each flag that is written.
            if (!contract)
            {
                writer.i("document", package.YQ() == 2 ? "true" : "false");
            }
            writer.i("unpackaged", package.YQ() == 0 ? "true" : "false");
            writer.i("mailing-tube", package.YQ() == 28 ? "true" : "false");
            writer.C("parcel-characteristics");
            WriteNotificationsXml(writer);
            if (contract)
            {
                writer.R("print-preferences");
                writer.i("output-format", GetLabelSizeText(GetLabelSize()));
                writer.C("print-preferences");
            }
            writer.R("preferences");
            writer.i("show-packing-instructions", ShowPackagingInstructions ? "true" : "false");
            writer.i("show-postage-rate", showPostageRate ? "true" : "false");
            writer.i("show-insured-value", showInsuredValue ? "true" : "false");
            writer.C("preferences");
            WriteReferencesXml(writer, package.YL());
            // Customs is written only when at least one commodity exists. Within it,
            // conversion-from-cad is added only when y(currencyCode, "CAD") is non-zero.
            if (commodities.r() > 0)
            {
                writer.k("customs", true);
                writer.e("currency", currencyCode.k(), true);
                if (y(currencyCode.k(), "CAD") != 0)
                {
                    writer.e("conversion-from-cad", conversionFromCad.k(), true);
                }
                writer.e("reason-for-export", GetReasonForExportCode(reasonForExportIndex), true);
                writer.i("other-reason", reasonForExportDescription.k());
                WriteSkuListXml(writer);
                writer.e("certificate-number", certificateNumber.k(), false);
                writer.e("licence-number", licenceNumber.k(), false);
                writer.e("invoice-number", invoiceNumber.k(), false);
                writer.C("customs");
            }
            WriteSettlementInfoXml(writer);
            writer.C("delivery-spec");
            // A return-spec needs both the WW bit in M and a contract shipment, so a non-contract
            // request never gets one.
            if ((M & RequestBase.WW) != 0L && contract)
            {
                IConfigurable config = this;
                // If any of the four ReceiverAddress parts gives R equal to 0, ManifestAddress is
                // used instead, and a contact whose P() gives 0 is replaced by ManifestContact.
                // These are assignments to the properties, so the fallback values remain on the
                // object after the call.
                bool addressComplete = config.R(ReceiverAddress.C()) != 0 && config.R(ReceiverAddress.a()) != 0
                    && config.R(ReceiverAddress.B()) != 0 && config.R(ReceiverAddress.T()) != 0;
                if (!addressComplete)
                {
                    ReceiverAddress = ManifestAddress;
                }
                if (config.R(ReceiverContact.P()) == 0)
                {
                    ReceiverContact = ManifestContact;
                }
                writer.k("return-spec", true);
                writer.i("service-code", a(serviceType));
                WriteContactAndAddressXml(writer, ReceiverAddress, ReceiverContact, "return-recipient");
                writer.i("return-notification", ReceiverContact.i());
                writer.C("return-spec");
            }
            // Closes whichever root was opened above, chosen by the same contract flag.
            writer.C(contract ? "shipment" : "non-contract-shipment");
            // The contract path is assembled from "rs/", H.X(), "/", H.X() again and "/shipment".
            // The non-contract path uses "rs/", H.X() and "/ncshipment". In each branch, ag and ac
            // receive the same media type.
            TextBuffer path = new TextBuffer();
            if (contract)
            {
                TextBuffer mediaType = new TextBuffer();
                AppendShipmentMediaType(mediaType);
                ag(mediaType.k());
                ac(mediaType.k());
                path.V("rs/");
                path.k(H.X());
                path.k("/");
                path.k(H.X());
                path.k("/shipment");
            }
            else
            {
                ag("application/vnd.cpc.ncshipment-v4+xml");
                ac("application/vnd.cpc.ncshipment-v4+xml");
                path.V("rs/");
                path.k(H.X());
                path.k("/ncshipment");
            }
            // The body is sent first, then o() runs, then FetchShipmentLabels reads labels for the
            // same index. The returned value is axq as those calls leave it.
            X(path.k(), writer.k());
            o();
            FetchShipmentLabels(index);
            return axq;
        }

        /// <summary>
        /// Every recognised name follows one pattern. When field.r() is true, the current value
        /// comes back as text; otherwise the value from the reader is stored and "" is returned.
        /// Unrecognised names fall through to base.ResolveField.
        /// </summary>
        protected internal override string ResolveField(FieldReader field)
        {
            if (field.C("CommodityOriginProvince"))
            {
                if (field.r())
                {
                    return GetProvinceOfOrigin(field.t());
                }
                SetOriginProvince(field.t(), field.w());
                return "";
            }
            if (field.C("CommoditySKU"))
            {
                if (field.r())
                {
                    return GetSku(field.t());
                }
                SetSku(field.t(), field.w());
                return "";
            }
            if (field.C("ConversionFromCAD"))
            {
                if (field.r())
                {
                    return conversionFromCad.k();
                }
                conversionFromCad.V(field.w());
                return "";
            }
            if (field.C("CurrencyCode"))
            {
                if (field.r())
                {
                    return currencyCode.k();
                }
                currencyCode.V(field.w());
                return "";
            }
            if (field.C("ReasonForExportDescription"))
            {
                if (field.r())
                {
                    return reasonForExportDescription.k();
                }
                reasonForExportDescription.V(field.w());
                return "";
            }
            // string.Concat renders the boolean as "True" or "False" when it is read back.
            if (field.C("ShowInsuredValue"))
            {
                if (field.r())
                {
                    return string.Concat("", showInsuredValue);
                }
                showInsuredValue = field.h();
                return "";
            }
            if (field.C("ShowPostageRate"))
            {
                if (field.r())
                {
                    return string.Concat("", showPostageRate);
                }
                showPostageRate = field.h();
                return "";
            }
            if (field.C("CertificateNumber"))
            {
                if (field.r())
                {
                    return certificateNumber.k();
                }
                certificateNumber.V(field.w());
                return "";
            }
            if (field.C("LicenceNumber"))
            {
                if (field.r())
                {
                    return licenceNumber.k();
                }
                licenceNumber.V(field.w());
                return "";
            }
            if (field.C("invoiceNumber"))
            {
                if (field.r())
                {
                    return invoiceNumber.k();
                }
                invoiceNumber.V(field.w());
                return "";
            }
            // CommodityUnitMeasure reads and writes the commodity unit count. It is stored as an
            // integer from field.e() and returned as its decimal text.
            if (field.C("CommodityUnitMeasure"))
            {
                if (field.r())
                {
                    return string.Concat(GetUnitCount(field.t()), "");
                }
                SetUnitCount(field.t(), field.e());
                return "";
            }
            return base.ResolveField(field);
        }
    }
}
