/*
 * Builds a freight rate request as SOAP XML and turns the reply into the result fields inherited
 * from FreightRequestBase. RequestRates clears earlier results and writes the body through
 * inherited helpers in a fixed element order. It then passes the XML to PrepareTrackingRequest and
 * calls CheckFault, which throws if the reply is a SOAP fault. After that it reads ResponseReader:
 * Alert entries are joined into errorLog, each Rate element becomes a ReferenceInfo2 in Rates, and
 * the total charge and two weights are copied from fixed paths. serviceCode picks the Service code
 * and returns to 0 on Reset.
 */
namespace ShippingRates
{
    internal sealed class FreightRateRequest : FreightRequestBase
    {
        /// <summary>
        /// Holds the owner only when it implements IEventSource; for any other owner it stays null.
        /// </summary>
        internal IEventSource Connection;
        /// <summary>
        /// Index that FreightCodeTables.GetRequestOptionCode turns into the Service Code element;
        /// set through SetServiceCode and cleared to 0 by Reset.
        /// </summary>
        private int serviceCode;

        public FreightRateRequest(object owner, object context) : base(owner, context)
        {
            if (owner is IEventSource)
            {
                Connection = (IEventSource)owner;
            }
            // Reset runs so the request starts from a cleared state; an EngineException from it is
            // swallowed so construction still succeeds.
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }

        public int GetAlerts() { return serviceCode; }

        public void SetServiceCode(int value) { serviceCode = value; }

        public string GetShipFromName2() { return GetPayerName(); }

        public void SetShipFromName(string value) { SetPayerName(value); }

        public string GetReferenceNumber() { return GetAlternatePayerName(); }

        public void SetAlternatePayerName(string value) { base.SetAlternatePayerName(value); }

        /// <summary>
        /// Clears serviceCode, then the shared fields through FreightRequestBase.Reset, which
        /// chains on to its own base.
        /// </summary>
        public override void Reset()
        {
            serviceCode = 0;
            base.Reset();
        }

        public void RequestRates()
        {
            XmlWriter writer = new XmlWriter();
            // Checked before any result is cleared, so this error leaves the previous call's
            // results readable.
            if (!useSoap)
            {
                throw new EngineException(528, "Please make sure the config 'UseSOAP' is enabled.");
            }
            Rates.Clear();
            BillableWeight.Clear();
            DimensionalWeight.Clear();
            TotalCharge.Clear();
            TotalCharge.Clear();
            BillableWeight.Clear();
            DimensionalWeight.Clear();
            errorLog.Clear();
            WriteRequestStart(writer, "FreightRateRequest", "http://www.ups.com/XMLSchema/XOLTWS/FreightRate/v1.0");
            // GetRequestOption yields "1" or "2"; any other stored text is sent as "1".
            writer.WriteElement("RequestOption", GetRequestOption());
            writer.WriteRaw("</Request>");
            WriteAddress(writer, "ShipFrom", GetShipFromName2(), GetShipFromName(), GetShipFromLine1(), GetSenderAddress3(), GetShipFromCity(), GetShipFromPostalCode(), GetSenderTown(), GetShipFromCountry(), GetShipFromState(), "", "");
            WriteAddress(writer, "ShipTo", GetReferenceNumber(), GetShipToName(), GetShipToLine1(), GetRecipientAddress3(), GetShipToCity(), GetShipToPostalCode(), GetRecipientTown(), GetShipToCountry(), GetShipToState(), "", "");
            WritePayment(writer);
            writer.StartElement("Service");
            writer.WriteElement("Code", FreightCodeTables.GetRequestOptionCode(serviceCode));
            writer.EndElement("Service");
            WriteHandlingUnits(writer);
            // Must run before WriteServiceOptions, because it sets hasDangerousGoods, which
            // decides whether ShipmentServiceOptions and its DangerousGoods block are written;
            // false selects the full form with units, currency and NMFC prime and sub codes.
            WriteCommodities(writer, false);
            WriteServiceOptions(writer);
            WriteRequestEnd(writer, "FreightRateRequest");
            PrepareTrackingRequest(writer.GetXml());
            // Throws error 527 when the reply holds a SOAP fault, so the parsing below runs only
            // on a normal response.
            CheckFault();

            TextBuffer path = new TextBuffer();
            // XPath positions start at 1 while GetIndexedValue takes a 0-based index, hence
            // alertIndex - 1; the loop stops at the first Alert[n] that does not exist, so two
            // alerts give two "Code: [..] Description: [..]" entries joined by a line break.
            for (int alertIndex = 1; ; alertIndex++)
            {
                path.SetText("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/common:Response/common:Alert[");
                path.AppendNumber(alertIndex);
                path.Append("]");
                if (!ResponseReader.PathExists(path.GetText()))
                {
                    break;
                }
                if (alertIndex > 1)
                {
                    errorLog.Append("\r\n");
                }
                errorLog.Append("Code: [");
                errorLog.Append(GetIndexedValue("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/common:Response/common:Alert", alertIndex - 1, "/common:Code"));
                errorLog.Append("]");
                errorLog.Append(" Description: [");
                errorLog.Append(GetIndexedValue("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/common:Response/common:Alert", alertIndex - 1, "/common:Description"));
                errorLog.Append("]");
            }

            // Same 1-based walk over Rate elements; each one found becomes a ReferenceInfo2 with
            // its type code as the note.
            for (int rateIndex = 1; ; rateIndex++)
            {
                path.SetText("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:Rate[");
                path.AppendNumber(rateIndex);
                path.Append("]");
                if (!ResponseReader.PathExists(path.GetText()))
                {
                    break;
                }
                ReferenceInfo2 rate = new ReferenceInfo2();
                string rateCode = GetIndexedValue("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:Rate", rateIndex - 1, "/freightRate:Type/freightRate:Code");
                rate.SetNote(rateCode);
                // A code found in the accessorial table takes that table's description; otherwise
                // the Description from the response is used.
                int accessorialIndex = FreightCodeTables.FindAccessorialIndex(rateCode);
                if (accessorialIndex > -1)
                {
                    rate.SetOrderNumber(FreightCodeTables.GetAccessorialDescription(accessorialIndex));
                }
                else
                {
                    rate.SetOrderNumber(GetIndexedValue("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:Rate", rateIndex - 1, "/freightRate:Type/freightRate:Description"));
                }
                // The rate's Factor value is kept as the item's invoice number.
                rate.SetInvoiceNumber(GetIndexedValue("/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:Rate", rateIndex - 1, "/freightRate:Factor/freightRate:Value"));
                Rates.Add(rate);
            }

            string totalChargePath = "/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:TotalShipmentCharge/freightRate:MonetaryValue";
            string billableWeightPath = "/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:BillableShipmentWeight/freightRate:Value";
            string dimensionalWeightPath = "/soapenv:Envelope/soapenv:Body/freightRate:FreightRateResponse/freightRate:DimensionalWeight/freightRate:Value";
            // Read from single fixed paths after the loops; these buffers were cleared at the
            // start, so they hold only this response's values.
            TotalCharge.SetText(GetXPathValue(totalChargePath));
            BillableWeight.SetText(GetXPathValue(billableWeightPath));
            DimensionalWeight.SetText(GetXPathValue(dimensionalWeightPath));
        }
    }
}
