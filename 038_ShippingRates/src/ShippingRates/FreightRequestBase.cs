/*
 * Holds the shared inputs, results and XML-writing helpers for freight requests. Inputs arrive
 * through setters and through GetOptionValue, which both reads and writes named settings and
 * passes unknown names to the base class. Results such as Rates, TotalCharge, the weights and
 * errorLog are filled by a subclass such as FreightRateRequest after its call. That subclass
 * writes the request body with WriteAddress, WritePayment, WriteHandlingUnits, WriteCommodities
 * and WriteServiceOptions, and WriteCommodities has to come before WriteServiceOptions because it
 * sets hasDangerousGoods. CheckFault turns a SOAP fault in the reply into an EngineException, and
 * Reset clears the fields declared here before the base Reset.
 */
using System;

namespace ShippingRates
{
    /// <summary>
    /// Uses shipFromAddress, codAmountText, paymentType, errorLog and ResponseReader, which are not
    /// declared here and come from its base classes.
    /// </summary>
    internal class FreightRequestBase : UpsRequest
    {
        /// <summary>
        /// Result list filled from the response by the subclass; cleared by Reset.
        /// </summary>
        protected internal ItemList Rates = new ItemList();
        /// <summary>
        /// Items are cast to Commodity by WriteCommodities, so only Commodity objects may be added.
        /// </summary>
        protected internal ItemList Commodities = new ItemList();
        protected internal TextBuffer BillableWeight = new TextBuffer();
        protected internal TextBuffer TotalCharge = new TextBuffer();
        protected internal TextBuffer DimensionalWeight = new TextBuffer();
        protected internal ItemList Surcharges = new ItemList();
        protected internal ItemList Alerts = new ItemList();
        /// <summary>
        /// Items are cast to NotificationRecipient by WriteNotifications; any entry also makes
        /// WriteServiceOptions write its wrapper.
        /// </summary>
        protected internal ItemList ShipmentOptions = new ItemList();
        /// <summary>
        /// Raw option text; GetRequestOption sends it only when it is "1" or "2".
        /// </summary>
        protected internal TextBuffer RequestOption = new TextBuffer();
        /// <summary>
        /// Read by GetCodAmount and written by GetRegionName; FreightCodeTables.GetRequestFlagCode
        /// turns it into the CODBillingOption code.
        /// </summary>
        private int codBillingOption;
        /// <summary>
        /// Bit set read by WritePickupOptions, one indicator element per bit from 1 to 128.
        /// </summary>
        private int pickupOptions;
        /// <summary>
        /// Bit set read by WriteDeliveryOptions, one indicator element per bit from 1 to 512.
        /// </summary>
        private int deliveryOptions;
        /// <summary>
        /// The Address3 and Town buffers feed the third AddressLine and the Town element of the
        /// matching address; empty ones are left out of the XML.
        /// </summary>
        private TextBuffer senderTown = new TextBuffer();
        private TextBuffer recipientTown = new TextBuffer();
        private TextBuffer senderAddress3 = new TextBuffer();
        private TextBuffer recipientAddress3 = new TextBuffer();
        private TextBuffer payorAddress3 = new TextBuffer();
        private TextBuffer payorTown = new TextBuffer();
        private TextBuffer piecesToSort = new TextBuffer();
        /// <summary>
        /// Text ending in "%" is sent as a percentage, anything else as an amount in the request
        /// currency.
        /// </summary>
        private TextBuffer handlingCharge = new TextBuffer();
        /// <summary>
        /// Added to every generated e-mail notification when non-empty.
        /// </summary>
        private TextBuffer undeliverableEmail = new TextBuffer();
        private TextBuffer codRemitToTown = new TextBuffer();
        /// <summary>
        /// Semicolon-separated list of type:quantity pairs, parsed by WriteHandlingUnits.
        /// </summary>
        private TextBuffer handlingUnits = new TextBuffer();
        private TextBuffer codRemitToAddress3 = new TextBuffer();
        /// <summary>
        /// Filled by DefaultShipDate with the local date as yyyyMMdd when empty.
        /// </summary>
        private TextBuffer shipDate = new TextBuffer();
        private TextBuffer hazMatContactName = new TextBuffer();
        private TextBuffer hazMatContactPhone = new TextBuffer();
        /// <summary>
        /// When IsEmpty is false, WriteOverSeasLeg writes its dimensions and values and
        /// WriteServiceOptions writes its wrapper.
        /// </summary>
        private OverSeasLegHandle overSeasLeg = new OverSeasLegHandle();
        private ContactInfo payerContact = new ContactInfo();
        private ContactInfo alternatePayerContact = new ContactInfo();
        /// <summary>
        /// WriteCodOptions replaces remitToAddress with shipFromAddress and remitToContact with
        /// payerContact when they are blank, and the replacement stays in the fields.
        /// </summary>
        private AddressData remitToAddress = new AddressData();
        private ContactInfo remitToContact = new ContactInfo();
        /// <summary>
        /// Set to true by WriteCommodities when any commodity is hazardous and set back to false
        /// only by Reset, so it stays true for later requests on the same object.
        /// </summary>
        private bool hasDangerousGoods;
        /// <summary>
        /// Its payor type, read through GetPayerInfoAccount, chooses which payer WritePayment
        /// writes.
        /// </summary>
        private PayorData payerInformation = new PayorData();

        public FreightRequestBase(object owner, object context) : base(owner, context)
        {
        }

        public ItemList GetRates() { return Rates; }

        public ItemList GetSurcharges() { return Surcharges; }

        public ItemList GetCommodities() { return Commodities; }

        public ItemList GetAlerts() { return Alerts; }

        public ItemList GetShipmentOptions() { return ShipmentOptions; }

        /// <summary>
        /// Returns the billable shipment weight text read from the last rate response.
        /// </summary>
        public string GetPackages() { return BillableWeight.GetText(); }

        public string GetTotalCharge() { return TotalCharge.GetText(); }

        public string GetDimensionalWeight() { return DimensionalWeight.GetText(); }

        public int GetCodAmount() { return codBillingOption; }

        public OverSeasLegHandle GetDimensions() { return overSeasLeg; }

        public string GetSenderAddress3() { return senderAddress3.GetText(); }

        public string GetSenderTown() { return senderTown.GetText(); }

        public string GetRecipientAddress3() { return recipientAddress3.GetText(); }

        public string GetRecipientTown() { return recipientTown.GetText(); }

        public void GetRegionName(int value) { codBillingOption = value; }

        public void SetDimensions(OverSeasLegHandle value) { overSeasLeg = value; }

        public string GetHandlingUnits() { return handlingUnits.GetText(); }

        public void SetHandlingUnits(string value) { handlingUnits.SetText(value); }

        public ContactInfo GetPayerContact() { return payerContact; }

        /// <summary>
        /// These helpers read single fields of payerContact and alternatePayerContact; WritePayment
        /// passes the ones returning GetPhone and GetEmail as the Payer's phone and e-mail.
        /// </summary>
        public string GetPayerName() { return payerContact.GetName(); }

        public string GetPayerAddressLine() { return payerContact.GetEmail(); }

        public string GetPayerTown() { return payerContact.GetPhone(); }

        public void SetPayerContact(ContactInfo value) { payerContact = value; }

        public void SetPayerName(string value) { payerContact.SetName(value); }

        public ContactInfo GetAlternatePayerContact() { return alternatePayerContact; }

        public string GetAlternatePayerName() { return alternatePayerContact.GetName(); }

        public string GetAlternatePayerAddressLine() { return alternatePayerContact.GetEmail(); }

        public string GetAlternatePayerTown() { return alternatePayerContact.GetPhone(); }

        public void SetAlternatePayerContact(ContactInfo value) { alternatePayerContact = value; }

        public void SetAlternatePayerName(string value) { alternatePayerContact.SetName(value); }

        public AddressData GetRemitToAddress() { return remitToAddress; }

        public void SetRemitToAddress(AddressData value) { remitToAddress = value; }

        public ContactInfo GetRemitToContact() { return remitToContact; }

        public void SetRemitToContact(ContactInfo value) { remitToContact = value; }

        public PayorData GetPayerInformation() { return payerInformation; }

        /// <summary>
        /// Each helper returns one field of payerInformation; WritePayment uses them for a type 1
        /// payer.
        /// </summary>
        public string GetPayerInfoName() { return payerInformation.GetAddressLine1(); }

        public string GetPayerInfoAddress() { return payerInformation.GetAddressLine2(); }

        public string GetPayerInfoTown() { return payerInformation.GetCity(); }

        public string GetPayerInfoState() { return payerInformation.GetCountry(); }

        public string GetPayerInfoPostalCode() { return payerInformation.GetState(); }

        public string GetPayerInfoCountry() { return payerInformation.GetPostalCode(); }

        public string GetPayerInfoPhone() { return payerInformation.GetName(); }

        public int GetPayerInfoAccount() { return payerInformation.GetPayorType(); }

        public void SetPayerInformation(PayorData value) { payerInformation = value; }

        public string GetShipDate() { return shipDate.GetText(); }

        public string GetHazMatContactName() { return hazMatContactName.GetText(); }

        public void SetHazMatContactName(string value) { hazMatContactName.SetText(value); }

        public string GetHazMatContactPhone() { return hazMatContactPhone.GetText(); }

        public void SetHazMatContactPhone(string value) { hazMatContactPhone.SetText(value); }

        /// <summary>
        /// Any text other than "1" or "2", including empty, falls back to "1"; for example a stored
        /// "3" is sent and read back as "1".
        /// </summary>
        public string GetRequestOption()
        {
            if (CompareText(RequestOption.GetText(), "1") == 0 || CompareText(RequestOption.GetText(), "2") == 0)
            {
                return RequestOption.GetText();
            }
            else
            {
                return "1";
            }
        }

        /// <summary>
        /// Buffers are emptied with Clear or SetText(""), lists with Clear, and the contact,
        /// address and payer objects with their own Reset; the inherited codAmountText, errorLog
        /// and paymentType are cleared here too, and base.Reset() runs last.
        /// </summary>
        public override void Reset()
        {
            Rates.Clear();
            Commodities.Clear();
            Surcharges.Clear();
            Alerts.Clear();
            ShipmentOptions.Clear();
            BillableWeight.Clear();
            TotalCharge.Clear();
            codAmountText.Clear();
            DimensionalWeight.Clear();
            handlingUnits.Clear();
            errorLog.Clear();
            overSeasLeg.Reset();
            payerInformation.Reset();
            senderAddress3.Clear();
            recipientAddress3.Clear();
            senderTown.Clear();
            recipientTown.Clear();
            payorAddress3.Clear();
            payorTown.Clear();
            payerContact.Reset();
            alternatePayerContact.Reset();
            remitToAddress.Reset();
            remitToContact.Reset();
            RequestOption.Clear();
            shipDate.Clear();
            piecesToSort.SetText("");
            undeliverableEmail.SetText("");
            codRemitToAddress3.SetText("");
            codRemitToTown.SetText("");
            handlingCharge.SetText("");
            hazMatContactName.SetText("");
            hazMatContactPhone.SetText("");
            errorLog.SetText("");
            pickupOptions = 0;
            deliveryOptions = 0;
            codBillingOption = 0;
            paymentType = 0;
            hasDangerousGoods = false;
            base.Reset();
        }

        /// <summary>
        /// One method serves both directions: when option.IsSetting() is false it returns the
        /// current value, otherwise it stores the new value and returns an empty string; unmatched
        /// names go to base.GetOptionValue.
        /// </summary>
        protected internal override string GetOptionValue(FieldReader option)
        {
            // Warning is read-only: it returns the alert text gathered in errorLog, and an attempt
            // to set it is ignored.
            if (option.IsNamed("Warning"))
            {
                if (!option.IsSetting())
                {
                    return errorLog.GetText();
                }
                return "";
            }
            if (option.IsNamed("SenderAddress3"))
            {
                if (!option.IsSetting())
                {
                    return senderAddress3.GetText();
                }
                senderAddress3.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("RecipientAddress3"))
            {
                if (!option.IsSetting())
                {
                    return recipientAddress3.GetText();
                }
                recipientAddress3.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("SenderTown"))
            {
                if (!option.IsSetting())
                {
                    return senderTown.GetText();
                }
                senderTown.SetText(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("RecipientTown"))
            {
                if (!option.IsSetting())
                {
                    return recipientTown.GetText();
                }
                recipientTown.SetText(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("PayorAddress3"))
            {
                if (!option.IsSetting())
                {
                    return payorAddress3.GetText();
                }
                payorAddress3.SetText(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("PayorTown"))
            {
                if (!option.IsSetting())
                {
                    return payorTown.GetText();
                }
                payorTown.SetText(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("PickupOptions"))
            {
                if (!option.IsSetting())
                {
                    // Read back as a decimal string, so with flags 1 and 4 set it reads as "5".
                    return "" + pickupOptions;
                }
                pickupOptions = option.GetIntValue();
                return "";
            }
            if (option.IsNamed("DeliveryOptions"))
            {
                if (!option.IsSetting())
                {
                    return "" + deliveryOptions;
                }
                deliveryOptions = option.GetIntValue();
                return "";
            }
            if (option.IsNamed("CurrencyCode"))
            {
                if (!option.IsSetting())
                {
                    return GetCurrencyCode();
                }
                SetCurrencyCode(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("WeightUnit"))
            {
                if (!option.IsSetting())
                {
                    // Reading WeightUnit returns GetPackageDescription(), the same value
                    // WriteCommodities sends as the weight unit and GetDimensionUnit tests for
                    // "LBS".
                    return GetPackageDescription();
                }
                SetWeightUnit(option.GetTextValue());
                return "";
            }
            if (option.IsNamed("PiecesToSort"))
            {
                if (!option.IsSetting())
                {
                    return piecesToSort.GetText();
                }
                piecesToSort.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("UndeliverableEmail"))
            {
                if (!option.IsSetting())
                {
                    return undeliverableEmail.GetText();
                }
                undeliverableEmail.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("CODRemitToAddress3"))
            {
                if (!option.IsSetting())
                {
                    return codRemitToAddress3.GetText();
                }
                codRemitToAddress3.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("CODRemitToTown"))
            {
                if (!option.IsSetting())
                {
                    return codRemitToTown.GetText();
                }
                codRemitToTown.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("HandlingCharge"))
            {
                if (!option.IsSetting())
                {
                    return handlingCharge.GetText();
                }
                handlingCharge.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("ShipDate"))
            {
                if (!option.IsSetting())
                {
                    return shipDate.GetText();
                }
                shipDate.SetText(option.GetValue());
                return "";
            }
            if (option.IsNamed("RequestOption"))
            {
                if (!option.IsSetting())
                {
                    // Reads the filtered value, so after setting "7" the stored text is "7" but
                    // the read returns "1".
                    return GetRequestOption();
                }
                RequestOption.SetText(option.GetValue());
                return "";
            }
            return base.GetOptionValue(option);
        }

        /// <summary>
        /// Writes one party element: Name, an Address block, then optional attention, phone and
        /// e-mail. The first AddressLine, City and CountryCode are always written even when empty,
        /// while the second and third lines, StateProvinceCode, Town, PostalCode, Phone and
        /// EMailAddress appear only when TextLength finds them non-empty.
        /// </summary>
        protected internal void WriteAddress(XmlWriter writer, string elementName, string name, string addressLine1, string addressLine2, string addressLine3, string city, string state, string town, string postalCode, string countryCode, string phone, string email)
        {
            writer.StartElement(elementName);
            writer.WriteElement("Name", name);
            writer.StartElement("Address");
            writer.WriteElement("AddressLine", addressLine1);
            if (((IConfigurable)this).TextLength(addressLine2) > 0)
            {
                writer.WriteElement("AddressLine", addressLine2);
            }
            if (((IConfigurable)this).TextLength(addressLine3) > 0)
            {
                writer.WriteElement("AddressLine", addressLine3);
            }
            writer.WriteElement("City", city);
            if (((IConfigurable)this).TextLength(state) > 0)
            {
                writer.WriteElement("StateProvinceCode", state);
            }
            if (((IConfigurable)this).TextLength(town) > 0)
            {
                writer.WriteElement("Town", town);
            }
            if (((IConfigurable)this).TextLength(postalCode) > 0)
            {
                writer.WriteElement("PostalCode", postalCode);
            }
            writer.WriteElement("CountryCode", countryCode);
            writer.EndElement("Address");
            // Only a ShipFrom element repeats the name as AttentionName.
            if (CompareText(elementName, "ShipFrom") == 0)
            {
                writer.WriteElement("AttentionName", name);
            }
            if (((IConfigurable)this).TextLength(phone) > 0)
            {
                WritePhone(writer, phone);
            }
            if (((IConfigurable)this).TextLength(email) > 0)
            {
                writer.WriteElement("EMailAddress", email);
            }
            writer.EndElement(elementName);
        }

        /// <summary>
        /// Splits the phone at the first dash: "5551234-89" gives Number 5551234 and Extension 89,
        /// "555-1234" gives Number 555 and Extension 1234, and a trailing dash leaves an empty
        /// extension, so no Extension element is written.
        /// </summary>
        protected internal void WritePhone(XmlWriter writer, string phone)
        {
            writer.StartElement("Phone");
            TextBuffer buffer = new TextBuffer();
            buffer.SetText(phone);
            string number = phone;
            string extension = "";
            int dashIndex = buffer.IndexOf("-");
            if (dashIndex > -1)
            {
                extension = buffer.SubstringFrom(dashIndex + 1);
                buffer.KeepRange(0, dashIndex);
                number = buffer.GetText();
            }
            writer.WriteElement("Number", number);
            if (((IConfigurable)this).TextLength(extension) > 0)
            {
                writer.WriteElement("Extension", extension);
            }
            writer.EndElement("Phone");
        }

        /// <summary>
        /// Splits text on the delimiter into trimmed items. Runs of delimiters add nothing, since
        /// an empty item is skipped; for "a: 2 ;;b" with ';' the result is "a: 2" and "b". An item
        /// of spaces only is not empty before trimming, so it is added as an empty string.
        /// </summary>
        protected internal void WriteDelimitedItems(DelimitedParts parts, string text, char delimiter)
        {
            // The output is emptied first, so a reused DelimitedParts never keeps items from an
            // earlier split.
            parts.Clear();
            TextBuffer source = new TextBuffer();
            TextBuffer item = new TextBuffer();
            source.SetText(text);
            for (int index = 0; index < source.Length(); index++)
            {
                char current = source.CharAt(index);
                if (current == delimiter)
                {
                    if (item.Length() == 0)
                    {
                        continue;
                    }
                    // Whitespace is trimmed only at the ends of an item when it is added, so
                    // spaces inside an item stay.
                    item.Trim();
                    parts.Add(item.GetText());
                    item.Clear();
                }
                else
                {
                    item.AppendChar(current);
                }
            }
            // Text after the last delimiter has no closing delimiter, so it is added here.
            if (item.Length() > 0)
            {
                item.Trim();
                parts.Add(item.GetText());
            }
        }

        /// <summary>
        /// "LBS" as the weight unit maps to inches; any other value, empty included, maps to
        /// centimetres.
        /// </summary>
        protected internal string GetDimensionUnit()
        {
            if (CompareText(GetPackageDescription(), "LBS") == 0)
            {
                return "IN";
            }
            else
            {
                return "CM";
            }
        }

        /// <summary>
        /// Throws EngineException 527 when the reply holds a SOAP fault and returns quietly when it
        /// does not.
        /// </summary>
        protected internal void CheckFault()
        {
            string faultPath = "/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode";
            TextBuffer message = new TextBuffer();
            // SelectPath throwing EngineException means no faultcode node exists, which is taken
            // as a normal reply.
            try
            {
                ResponseReader.SelectPath(faultPath);
            }
            catch (EngineException)
            {
                return;
            }
            string faultCode = GetXPathValue("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode");
            string faultString = GetXPathValue("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring");
            int errorCount = 0;
            // The message starts with the fault code and string, then adds an Error Detail section
            // only when details exist.
            message.Append("Fault Code: ");
            message.Append(faultCode);
            message.Append("Fault String: ");
            message.Append(faultString);
            // Error details are optional: if the Errors node cannot be selected, the count stays 0
            // and only the fault code and string are reported.
            try
            {
                ResponseReader.SelectPath("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/err:Errors");
                errorCount = ResponseReader.GetChildCount();
            }
            catch (EngineException)
            {
            }
            if (errorCount > 0)
            {
                message.Append("\r\n\r\nError Detail:");
            }
            // Counts from 1 up to the child count and passes errorIndex - 1 as GetIndexedValue's
            // 0-based index; each detail adds a Severity, Error Code and Description line.
            for (int errorIndex = 1; errorIndex <= errorCount; errorIndex++)
            {
                string severity = GetIndexedValue("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/err:Errors/err:ErrorDetail", errorIndex - 1, "/Severity");
                string errorCode = GetIndexedValue("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/err:Errors/err:ErrorDetail", errorIndex - 1, "/err:PrimaryErrorCode/err:Code");
                string description = GetIndexedValue("/soapenv:Envelope/soapenv:Body/soapenv:Fault/detail/err:Errors/err:ErrorDetail", errorIndex - 1, "/err:PrimaryErrorCode/err:Description");
                message.Append("\r\n\nSeverity: [" + severity + "] ");
                message.Append("Error Code: [" + errorCode + "] ");
                message.Append("Description: [" + description + "]");
            }
            // Reached whenever a faultcode node exists, with or without details.
            throw new EngineException(527, message.GetText());
        }

        /// <summary>
        /// Writes PaymentInformation with a Payer chosen by payer type: 0 pairs payerContact's name
        /// with the ship-from address, 2 pairs alternatePayerContact's name with ship-to data, and
        /// 1 uses payerInformation with payorAddress3 and payorTown. For 0 and 2 the last two
        /// arguments are the contact's phone and e-mail.
        /// </summary>
        protected internal void WritePayment(XmlWriter writer)
        {
            writer.StartElement("PaymentInformation");
            int payerType = GetPayerInfoAccount();
            if (payerType == 0)
            {
                WriteAddress(writer, "Payer", payerContact.GetName(), shipFromAddress.GetLine1(), shipFromAddress.GetLine2(), senderAddress3.GetText(), GetShipFromCity(), GetShipFromPostalCode(), senderTown.GetText(), GetShipFromCountry(), GetShipFromState(), GetPayerTown(), GetPayerAddressLine());
            }
            else if (payerType == 2)
            {
                WriteAddress(writer, "Payer", alternatePayerContact.GetName(), GetShipToName(), GetShipToLine1(), recipientAddress3.GetText(), GetShipToCity(), GetShipToPostalCode(), recipientTown.GetText(), GetShipToCountry(), GetShipToState(), GetAlternatePayerTown(), GetAlternatePayerAddressLine());
            }
            else if (payerType == 1)
            {
                // The type 1 payer is written without phone or e-mail.
                WriteAddress(writer, "Payer", GetPayerInfoPhone(), GetPayerInfoName(), GetPayerInfoAddress(), payorAddress3.GetText(), GetPayerInfoTown(), GetPayerInfoPostalCode(), payorTown.GetText(), GetPayerInfoCountry(), GetPayerInfoState(), "", "");
            }
            writer.StartElement("ShipmentBillingOption");
            // The billing option code follows the payer type even when no Payer element was
            // written, as happens for any type other than 0, 1 or 2.
            writer.WriteElement("Code", FreightCodeTables.GetPaymentTypeCode(payerType));
            writer.EndElement("ShipmentBillingOption");
            writer.EndElement("PaymentInformation");
        }

        /// <summary>
        /// Writes one Commodity element per entry in Commodities, in list order. With compact false
        /// it writes a UnitOfMeasurement with the weight, a CurrencyCode with the value, and
        /// separate NMFC prime and sub codes; with compact true it writes bare weight and value
        /// text and only the prime code as NMFCCommodityCode.
        /// </summary>
        protected internal void WriteCommodities(XmlWriter writer, bool compact)
        {
            for (int index = 0; index < Commodities.GetCount(); index++)
            {
                Commodity commodity = (Commodity)Commodities.GetItem(index);
                writer.StartElement("Commodity");
                writer.WriteElement("Description", commodity.GetDescription());
                writer.StartElement("Weight");
                if (!compact)
                {
                    writer.StartElement("UnitOfMeasurement");
                    writer.WriteElement("Code", GetPackageDescription());
                    writer.EndElement("UnitOfMeasurement");
                    writer.WriteElement("Value", commodity.GetWeight());
                }
                else
                {
                    writer.WriteValue(commodity.GetWeightValue());
                }
                writer.EndElement("Weight");
                // NumberOfPieces is left out when the count is 0 or below.
                if (commodity.GetPieceCount() > 0)
                {
                    writer.WriteNumberElement("NumberOfPieces", commodity.GetPieceCount());
                }
                writer.StartElement("PackagingType");
                writer.WriteElement("Code", FreightCodeTables.GetPackageAbbreviation(commodity.GetPackagingType()));
                writer.EndElement("PackagingType");
                // Besides marking the commodity, this flags the request so WriteServiceOptions
                // later writes the DangerousGoods contact block.
                if (commodity.IsHazardous())
                {
                    writer.WriteEmptyElement("DangerousGoodsIndicator");
                    hasDangerousGoods = true;
                }
                // CommodityValue is skipped entirely when the commodity has no value text.
                if (((IConfigurable)this).TextLength(commodity.GetValue()) > 0)
                {
                    writer.StartElement("CommodityValue");
                    if (!compact)
                    {
                        writer.WriteElement("CurrencyCode", GetCurrencyCode());
                        writer.WriteElement("MonetaryValue", commodity.GetValue());
                    }
                    else
                    {
                        writer.WriteRaw(commodity.GetValue());
                    }
                    writer.EndElement("CommodityValue");
                }
                // FreightClass is written in both forms, empty or not.
                writer.WriteElement("FreightClass", commodity.GetFreightClass());
                if (!compact)
                {
                    writer.StartElement("NMFCCommodity");
                    writer.WriteElement("PrimeCode", commodity.GetNmfcPrimeCode());
                    writer.WriteElement("SubCode", commodity.GetNmfcSubCode());
                    writer.EndElement("NMFCCommodity");
                }
                else
                {
                    writer.WriteElement("NMFCCommodityCode", commodity.GetNmfcPrimeCode());
                }
                writer.EndElement("Commodity");
            }
        }

        /// <summary>
        /// Only the first two units are written; with "a:1;b:2;c:3" the third entry is ignored
        /// without error. Each unit written is parsed and checked by WriteHandlingUnit.
        /// </summary>
        protected internal void WriteHandlingUnits(XmlWriter writer)
        {
            DelimitedParts units = new DelimitedParts();
            WriteDelimitedItems(units, handlingUnits.GetText(), ';');
            for (int index = 0; index < units.GetCount() && index < 2; index++)
            {
                WriteHandlingUnit(writer, units.GetItem(index));
            }
        }

        /// <summary>
        /// The ShipmentServiceOptions wrapper is written only when at least one option is present:
        /// notification entries, pickup or delivery flags, an overseas leg, a COD amount, dangerous
        /// goods, pieces to sort or a handling charge. Each writer inside checks its own condition,
        /// so only the options present produce elements, in the fixed order below.
        /// </summary>
        protected internal void WriteServiceOptions(XmlWriter writer)
        {
            if (!(ShipmentOptions.GetCount() <= 0 && pickupOptions <= 0 && deliveryOptions <= 0 && overSeasLeg.IsEmpty() && codAmountText.Length() <= 0 && !hasDangerousGoods && piecesToSort.Length() <= 0 && handlingCharge.Length() <= 0))
            {
                writer.StartElement("ShipmentServiceOptions");
                WriteNotifications(writer);
                WritePickupOptions(writer);
                WriteDeliveryOptions(writer);
                WriteOverSeasLeg(writer);
                WriteCodOptions(writer);
                WriteDangerousGoods(writer);
                WriteSortingAndSegregating(writer);
                WriteHandlingCharge(writer);
                writer.EndElement("ShipmentServiceOptions");
            }
        }

        /// <summary>
        /// Leaves a ship date that is already set untouched; otherwise stores today's local date
        /// formatted yyyyMMdd.
        /// </summary>
        protected internal void DefaultShipDate()
        {
            if (((IConfigurable)this).TextLength(GetShipDate()) == 0)
            {
                shipDate.SetText(DateTime.Now.ToString("yyyyMMdd"));
            }
        }

        /// <summary>
        /// Each recipient yields one EMailInformation per flag set, with code "001" for ship, "002"
        /// for exception, "003" for delivery and "004" for arrival; a recipient with all four flags
        /// produces four entries.
        /// </summary>
        private void WriteNotifications(XmlWriter writer)
        {
            for (int index = 0; index < ShipmentOptions.GetCount(); index++)
            {
                NotificationRecipient recipient = (NotificationRecipient)ShipmentOptions.GetItem(index);
                if (recipient.NotifyOnShip())
                {
                    WriteEmailNotification(writer, "001", recipient.GetRawXml(), recipient.GetEmail(), recipient.GetMessage());
                }
                if (recipient.NotifyOnException())
                {
                    WriteEmailNotification(writer, "002", recipient.GetRawXml(), recipient.GetEmail(), recipient.GetMessage());
                }
                if (recipient.NotifyOnDelivery())
                {
                    WriteEmailNotification(writer, "003", recipient.GetRawXml(), recipient.GetEmail(), recipient.GetMessage());
                }
                if (recipient.NotifyOnArrival())
                {
                    WriteEmailNotification(writer, "004", recipient.GetRawXml(), recipient.GetEmail(), recipient.GetMessage());
                }
            }
        }

        /// <summary>
        /// Each bit adds one empty indicator element: 1 holiday, 2 inside, 4 lift gate, 8
        /// residential, 16 weekend, 32 hold at airport, 64 from door, 128 limited access;
        /// pickupOptions = 5 writes HolidayPickupIndicator and LiftGateRequiredIndicator.
        /// </summary>
        private void WritePickupOptions(XmlWriter writer)
        {
            if (pickupOptions != 0)
            {
                writer.StartElement("PickupOptions");
                if ((pickupOptions & 1) != 0)
                {
                    writer.WriteEmptyElement("HolidayPickupIndicator");
                }
                if ((pickupOptions & 2) != 0)
                {
                    writer.WriteEmptyElement("InsidePickupIndicator");
                }
                if ((pickupOptions & 4) != 0)
                {
                    writer.WriteEmptyElement("LiftGateRequiredIndicator");
                }
                if ((pickupOptions & 8) != 0)
                {
                    writer.WriteEmptyElement("ResidentialPickupIndicator");
                }
                if ((pickupOptions & 16) != 0)
                {
                    writer.WriteEmptyElement("WeekendPickupIndicator");
                }
                if ((pickupOptions & 32) != 0)
                {
                    writer.WriteEmptyElement("HoldAtAirportForPickup");
                }
                if ((pickupOptions & 64) != 0)
                {
                    writer.WriteEmptyElement("PickupFromDoorIndicator");
                }
                if ((pickupOptions & 128) != 0)
                {
                    writer.WriteEmptyElement("LimitedAccessPickupIndicator");
                }
                writer.EndElement("PickupOptions");
            }
        }

        private void WriteDeliveryOptions(XmlWriter writer)
        {
            if (deliveryOptions != 0)
            {
                writer.StartElement("DeliveryOptions");
                // Bit 32 is tested first, so CallBeforeDeliveryIndicator comes before the others;
                // deliveryOptions = 40 (32 + 8) writes CallBeforeDeliveryIndicator, then
                // ResidentialDeliveryIndicator.
                if ((deliveryOptions & 32) != 0)
                {
                    writer.WriteEmptyElement("CallBeforeDeliveryIndicator");
                }
                if ((deliveryOptions & 1) != 0)
                {
                    writer.WriteEmptyElement("HolidayDeliveryIndicator");
                }
                if ((deliveryOptions & 2) != 0)
                {
                    writer.WriteEmptyElement("InsideDeliveryIndicator");
                }
                if ((deliveryOptions & 4) != 0)
                {
                    writer.WriteEmptyElement("LiftGateRequiredIndicator");
                }
                if ((deliveryOptions & 8) != 0)
                {
                    writer.WriteEmptyElement("ResidentialDeliveryIndicator");
                }
                if ((deliveryOptions & 16) != 0)
                {
                    writer.WriteEmptyElement("WeekendDeliveryIndicator");
                }
                if ((deliveryOptions & 64) != 0)
                {
                    writer.WriteEmptyElement("ConstructionSiteDeliveryIndicator");
                }
                if ((deliveryOptions & 128) != 0)
                {
                    writer.WriteEmptyElement("SaturdayDeliveryIndicator");
                }
                if ((deliveryOptions & 256) != 0)
                {
                    writer.WriteEmptyElement("DeliveryToDoorIndicator");
                }
                if ((deliveryOptions & 512) != 0)
                {
                    writer.WriteEmptyElement("LimitedAccessDeliveryIndicator");
                }
                writer.EndElement("DeliveryOptions");
            }
        }

        private void WriteOverSeasLeg(XmlWriter writer)
        {
            if (!overSeasLeg.IsEmpty())
            {
                writer.StartElement("OverSeasLeg");
                writer.StartElement("Dimensions");
                // A non-empty volume replaces height, length and width; the unit comes from
                // GetDimensionUnit, so "LBS" weights give inches.
                if (((IConfigurable)this).TextLength(overSeasLeg.GetVolume()) != 0)
                {
                    writer.WriteElement("Volume", overSeasLeg.GetVolume());
                }
                else
                {
                    writer.WriteNumberElement("Height", overSeasLeg.GetHeight());
                    writer.WriteNumberElement("Length", overSeasLeg.GetLength());
                    writer.WriteNumberElement("Width", overSeasLeg.GetWidth());
                }
                writer.StartElement("UnitOfMeasurement");
                writer.WriteElement("Code", GetDimensionUnit());
                writer.EndElement("UnitOfMeasurement");
                writer.EndElement("Dimensions");
                // Cube and CWT are each written only when set, but the Value element itself is
                // always written.
                writer.StartElement("Value");
                if (((IConfigurable)this).TextLength(overSeasLeg.GetCubeValue()) != 0)
                {
                    writer.StartElement("Cube");
                    writer.WriteElement("CurrencyCode", GetCurrencyCode());
                    writer.WriteElement("MonetaryValue", overSeasLeg.GetCubeValue());
                    writer.EndElement("Cube");
                }
                if (((IConfigurable)this).TextLength(overSeasLeg.GetCwtValue()) != 0)
                {
                    writer.StartElement("CWT");
                    writer.WriteElement("CurrencyCode", GetCurrencyCode());
                    writer.WriteElement("MonetaryValue", overSeasLeg.GetCwtValue());
                    writer.EndElement("CWT");
                }
                writer.EndElement("Value");
                writer.EndElement("OverSeasLeg");
            }
        }

        private void WriteCodOptions(XmlWriter writer)
        {
            // COD is written only when an amount is set; paymentType picks the payment method code
            // and codBillingOption the billing option code.
            if (codAmountText.Length() > 0)
            {
                writer.StartElement("COD");
                writer.StartElement("CODValue");
                writer.WriteElement("CurrencyCode", GetCurrencyCode());
                writer.WriteElement("MonetaryValue", codAmountText.GetText());
                writer.EndElement("CODValue");
                writer.StartElement("CODPaymentMethod");
                writer.WriteElement("Code", FreightCodeTables.GetRateLetterCode(paymentType));
                writer.EndElement("CODPaymentMethod");
                writer.StartElement("CODBillingOption");
                writer.WriteElement("Code", FreightCodeTables.GetRequestFlagCode(codBillingOption));
                writer.EndElement("CODBillingOption");
                if (((IConfigurable)this).TextLength(remitToAddress.GetLine1()) == 0 && ((IConfigurable)this).TextLength(remitToAddress.GetCity()) == 0 && ((IConfigurable)this).TextLength(remitToAddress.GetState()) == 0 && ((IConfigurable)this).TextLength(remitToAddress.GetPostalCode()) == 0)
                {
                    remitToAddress = shipFromAddress;
                }
                if (((IConfigurable)this).TextLength(remitToContact.GetName()) == 0)
                {
                    remitToContact = payerContact;
                }
                WriteAddress(writer, "RemitTo", remitToContact.GetName(), remitToAddress.GetLine1(), remitToAddress.GetLine2(), codRemitToAddress3.GetText(), remitToAddress.GetCity(), remitToAddress.GetState(), codRemitToTown.GetText(), remitToAddress.GetPostalCode(), remitToAddress.GetCountry(), remitToContact.GetPhone(), remitToContact.GetEmail());
                writer.EndElement("COD");
            }
        }

        private void WriteDangerousGoods(XmlWriter writer)
        {
            // Both hazardous-material contact fields are required once any commodity is hazardous;
            // a missing one throws 528 before the DangerousGoods element is started.
            if (hasDangerousGoods)
            {
                if (hazMatContactName.Length() == 0)
                {
                    throw new EngineException(528, "The HazMatContactName is required for the dangerous goods.");
                }
                if (hazMatContactPhone.Length() == 0)
                {
                    throw new EngineException(528, "The HazMatContactPhone is required for the dangerous goods.");
                }
                writer.StartElement("DangerousGoods");
                writer.WriteElement("Name", hazMatContactName.GetText());
                // The phone goes through WritePhone, so a dash splits it into number and
                // extension.
                WritePhone(writer, hazMatContactPhone.GetText());
                writer.EndElement("DangerousGoods");
            }
        }

        private void WriteSortingAndSegregating(XmlWriter writer)
        {
            if (piecesToSort.Length() > 0)
            {
                writer.StartElement("SortingAndSegregating");
                writer.WriteElement("Quantity", piecesToSort.GetText());
                writer.EndElement("SortingAndSegregating");
            }
        }

        private void WriteHandlingCharge(XmlWriter writer)
        {
            TextBuffer percentage;
            if (handlingCharge.Length() > 0)
            {
                writer.StartElement("HandlingCharge");
                // A trailing "%" marks a percentage: "12.5%" is sent as Percentage 12.5, while
                // "40" is sent as an Amount of 40 in the request currency.
                if (handlingCharge.EndsWith("%"))
                {
                    percentage = new TextBuffer();
                    percentage.SetText(handlingCharge.GetText());
                    // KeepRange(0, Length - 1) drops only the final "%".
                    percentage.KeepRange(0, percentage.Length() - 1);
                    writer.WriteElement("Percentage", percentage.GetText());
                }
                else
                {
                    writer.StartElement("Amount");
                    writer.WriteElement("CurrencyCode", GetCurrencyCode());
                    writer.WriteElement("MonetaryValue", handlingCharge.GetText());
                    writer.EndElement("Amount");
                }
                writer.EndElement("HandlingCharge");
            }
        }

        private void WriteEmailNotification(XmlWriter writer, string code, string rawXml, string email, string text)
        {
            // Non-empty raw XML is written as-is in place of the whole generated block, so code,
            // email, text and the undeliverable address are not used for that entry.
            if (((IConfigurable)this).TextLength(rawXml) > 0)
            {
                writer.WriteRaw(rawXml);
            }
            else
            {
                writer.StartElement("EMailInformation");
                writer.StartElement("EMailType");
                writer.WriteElement("Code", code);
                writer.EndElement("EMailType");
                writer.StartElement("EMail");
                writer.WriteElement("EMailAddress", email);
                writer.WriteElement("EMailText", text);
                if (undeliverableEmail.Length() > 0)
                {
                    writer.WriteElement("UndeliverableEMailAddress", undeliverableEmail.GetText());
                }
                writer.EndElement("EMail");
                writer.EndElement("EMailInformation");
            }
        }

        private void WriteHandlingUnit(XmlWriter writer, string unit)
        {
            DelimitedParts parts = new DelimitedParts();
            TextBuffer message = new TextBuffer();
            // The unit is split on ':' into type and quantity; parts after the second are ignored.
            WriteDelimitedItems(parts, unit, ':');
            int typeIndex = FreightCodeTables.FindPackageTypeIndex(parts.GetItem(0));
            // Fewer than two parts, or a type not found in the package type table, throws 528 with
            // the unit text in the message.
            if (parts.GetCount() < 2 || typeIndex < 0)
            {
                message.SetText("Invalid HandlingUnit data [");
                message.Append(unit);
                message.Append("].");
                throw new EngineException(528, message.GetText());
            }
            // Types at table index 0 to 3 go in HandlingUnitOne and any later index in
            // HandlingUnitTwo; the type code and quantity are written as given.
            string elementName = typeIndex < 4 ? "HandlingUnitOne" : "HandlingUnitTwo";
            writer.StartElement(elementName);
            // Quantity is the second part as text and is not checked to be a number.
            writer.WriteElement("Quantity", parts.GetItem(1));
            writer.StartElement("Type");
            writer.WriteElement("Code", parts.GetItem(0));
            writer.EndElement("Type");
            writer.EndElement(elementName);
        }
    }
}
