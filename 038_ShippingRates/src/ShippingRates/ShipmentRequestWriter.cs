/*
 * Builds an XML shipment request from the shipment state held in the base class, in either a SOAP
 * "ShipmentRequest" form or a plain "ShipmentConfirmRequest" form chosen by useSoap. The
 * constructor keeps an optional event sink and resets state. WriteShipmentRequest then writes the
 * request header, shipper, ship-to, ship-from, payment, rating, service, package and
 * service-option sections in a fixed order. GetOptionValue adds get-or-set handling for two named
 * options and passes every other name to the base class.
 */
namespace ShippingRates
{
    internal sealed class ShipmentRequestWriter : ShipmentRequestBase
    {
        /// <summary>
        /// Set only when the first constructor argument implements IShipEventSink; otherwise it
        /// stays null.
        /// </summary>
        internal IShipEventSink context;

        public ShipmentRequestWriter(object obj, object obj1) : base(obj, obj1)
        {
            if (obj is IShipEventSink)
            {
                context = (IShipEventSink)obj;
            }
            // An EngineException thrown by Reset is caught and ignored, so construction still
            // completes.
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }

        /// <summary>
        /// The stored code is compared against fixed values in WriteShipmentRequest to choose the
        /// "OZS" description, the PoBoxIndicator element and the USPS-specific fields.
        /// </summary>
        public void GetDeliveryName(int i)
        {
            packageTotal = i;
        }

        public override void Reset()
        {
            CD.l();
            base.Reset();
        }

        public void GetExportDetails()
        {
            Hg();
        }

        protected internal override void WriteShipmentRequest(XmlWriter ee)
        {
            // The current description is saved here and written back at the end, so the "OZS"
            // override lasts only while this request is written.
            TextBuffer ap = new TextBuffer();
            ap.V(packageDescription.k());
            // Codes 62 and 35 always force "OZS". Code 37 forces it only when the first package's
            // YQ() is 38, 39 or 44.
            if (packageTotal == 62 || packageTotal == 35)
            {
                packageDescription.V("OZS");
            }
            else if (packageTotal == 37)
            {
                Package bg = (Package)packages.C(0);
                if (bg.YQ() == 38 || bg.YQ() == 39 || bg.YQ() == 44)
                {
                    packageDescription.V("OZS");
                }
            }
            WriteRequestStart(ee, useSoap ? "ShipmentRequest" : "ShipmentConfirmRequest", "http://www.ups.com/XMLSchema/XOLTWS/Ship/v1.0");
            // The plain form gets a literal RequestAction element here; the SOAP form gets an
            // empty string.
            ee.k(useSoap ? "" : "<RequestAction>ShipConfirm</RequestAction>\r\n");
            ee.R("RequestOption");
            ee.k(HB());
            ee.C("RequestOption");
            ee.e("SubVersion", HO(), false);
            ee.R("TransactionReference");
            ee.i("CustomerContext", useSoap ? "Shipment Request" : "Ship Confirm Request");
            ee.C("TransactionReference");
            ee.C("Request");
            ee.R("Shipment");
            if (y(shipFromAddress.P(), shipToAddress.P()) != 0)
            {
                ee.e("Description", HT(), false);
            }
            if (r || bmx || bmy || k || (optionFlags & RequestBase.WW) != 0)
            {
                hf(ee);
            }
            // bmo falls back to L when R returns zero for all of k, o and P, or nonzero for i.
            // shipperAddress falls back to shipFromAddress by the same pattern. Both replacements
            // are stored in the fields, so they last beyond this call.
            if ((((IConfigurable)this).R(bmo.k()) == 0 && ((IConfigurable)this).R(bmo.o()) == 0 && ((IConfigurable)this).R(bmo.P()) == 0) || ((IConfigurable)this).R(bmo.i()) != 0)
            {
                bmo = L;
            }
            if ((((IConfigurable)this).R(shipperAddress.k()) == 0 && ((IConfigurable)this).R(shipperAddress.J()) == 0 && ((IConfigurable)this).R(shipperAddress.R()) == 0) || ((IConfigurable)this).R(shipperAddress.s()) != 0)
            {
                shipperAddress = shipFromAddress;
            }
            ee.R("Shipper");
            j(ee, bmo, true);
            v(ee, shipperAddress, bmc.k());
            ee.C("Shipper");
            ee.R("ShipTo");
            v(ee, bmp);
            B(ee, shipToAddress, true, paymentType.k());
            // Written only for codes 62, 63, 64 and 65.
            if (packageTotal == 63 || packageTotal == 65 || packageTotal == 62 || packageTotal == 64)
            {
                ee.d("PoBoxIndicator");
            }
            ee.C("ShipTo");
            ee.R("ShipFrom");
            v(ee, L);
            v(ee, shipFromAddress, W.k());
            ee.C("ShipFrom");
            // With SOAP and bnb both set, hT writes the payment section, and the same condition
            // adds FRSShipmentIndicator below.
            if (useSoap && bnb)
            {
                hT(ee);
            }
            else
            {
                ee.R("PaymentInformation");
                Q(ee, bmq, "01");
                ee.C("PaymentInformation");
            }
            // The rating block is opened only when at least one indicator will go inside it, so it
            // is never written empty.
            if (includeNegotiatedRates || (useSoap && bnb))
            {
                ee.R(useSoap ? "ShipmentRatingOptions" : "RateInformation");
                if (includeNegotiatedRates)
                {
                    ee.d("NegotiatedRatesIndicator");
                }
                if (useSoap && bnb)
                {
                    ee.d("FRSShipmentIndicator");
                }
                ee.C(useSoap ? "ShipmentRatingOptions" : "RateInformation");
            }
            ee.R("Service");
            hn(ee);
            ee.C("Service");
            w(ee, false);
            ee.E("NumPiecesInShipment", packages.r());
            // For codes 35, 36 and 37, SubClassification is "MA" when bmv is set and "IR"
            // otherwise. IrregularIndicator is added only in the "IR" case.
            if (packageTotal == 35 || packageTotal == 36 || packageTotal == 37)
            {
                ee.i("USPSEndorsement", GetPickupCodeText(m, false));
                ee.i("SubClassification", bmv ? "MA" : "IR");
                ee.i("CostCenter", bmf.k());
                ee.i("PackageID", K.k());
                if (!bmv)
                {
                    ee.i("IrregularIndicator", GetCustomsName(bne));
                }
            }
            ee.R("ShipmentServiceOptions");
            WriteServiceOptions(ee);
            ee.C("ShipmentServiceOptions");
            hY(ee);
            hd(ee);
            // Shipment is closed before ha runs, so whatever ha writes falls outside Shipment but
            // inside the request.
            ee.C("Shipment");
            ha(ee);
            WriteRequestEnd(ee, useSoap ? "ShipmentRequest" : "ShipmentConfirmRequest");
            packageDescription.V(ap.k());
        }

        private void WriteServiceOptions(XmlWriter ee)
        {
            WriteOptions(ee);
            // -1 is the argument this writer always passes to WriteCod.
            WriteCod(ee, -1);
            hL(ee);
            hU(ee);
            hb(ee);
        }

        /// <summary>
        /// For both named options, r() selects a read, which returns the current value. Otherwise
        /// w() is stored through a or X, and "" is returned. For example, reading
        /// ShipmentDescription returns HT(), the same text written as Description.
        /// </summary>
        protected internal override string GetOptionValue(FieldReader af)
        {
            if (af.C("TotalCustomsValue"))
            {
                if (af.r())
                {
                    return Hl();
                }
                a(af.w());
                return "";
            }
            else
            {
                if (!af.C("ShipmentDescription"))
                {
                    return base.GetOptionValue(af);
                }
                if (af.r())
                {
                    return HT();
                }
                X(af.w());
                return "";
            }
        }
    }
}
