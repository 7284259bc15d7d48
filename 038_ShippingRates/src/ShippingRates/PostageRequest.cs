/*
 * Builds and sends postage and customs-form requests for international shipments and for shipments
 * that use the recipientApoFpoZip fields, and picks the request format from PostageProvider.
 * Provider 2 goes through CreateStampsIndicium as a SOAP call. Provider 1 either posts an XML
 * label request or writes a request file, depending on checks on Connection.E(). Any other
 * provider builds an INUSPS request chosen by internationalService. Per-shipment customs state
 * lives in private fields that the setters validate, the builders read and GetRequestValue exposes
 * by name. Reset restores the defaults from the constructor, and OnAfterCall copies postage,
 * barcodes and label or form images from each response into the package and into files.
 */
namespace ShippingRates {
    using System;
    using System.Windows.Forms;
    using System.Drawing;


    /// <summary>
    /// Members used here without a declaration, such as Packages, Connection, ToName, ToAddress,
    /// AlternateName, AlternateAddress, Response and PostageProvider, come from the base types.
    /// Every builder below reads them together with this class's own fields.
    /// </summary>
    internal sealed class PostageRequest : IndiciumRequest
    {
        /// <summary>
        /// Index 0..7, kept in range by SetContentsType. GetContentsTypeName turns it into
        /// provider-specific wording. Value 4 also makes the builders send the free-text
        /// contentTypeOther, as ContentTypeOther or OtherDescribe.
        /// </summary>
        private int contentsType;
        /// <summary>
        /// Not range-checked by SetDeliveryType. Only 0 and 1 get a name from GetDeliveryTypeName,
        /// so any other stored value writes an empty DeliveryType element in the CP72 request.
        /// </summary>
        private int deliveryType;
        /// <summary>
        /// Range 0..3, enforced by SetImageLayout, which matches the four names GetImageLayoutName
        /// knows. BuildInternationalRequest is the only builder that sends it.
        /// </summary>
        private int imageLayout;
        /// <summary>
        /// Range 0..2, enforced by SetNonDeliveryOption. Value 1 (Redirect) is the value that makes
        /// BuildInternationalRequest and CreateStampsIndicium add the alternate return address.
        /// </summary>
        private int nonDeliveryOption;
        /// <summary>
        /// SetInternationalService accepts only 78, 82, 83 or 84, and Reset sets 82. The value
        /// decides which INUSPS sender PurchasePostage calls, and it is the mail-class and
        /// service-code input for the label, file and SOAP builders.
        /// </summary>
        private int internationalService;
        /// <summary>
        /// Only 1 or 2 pass SetCustomsFormType. RequestEndiciaLabel turns them into the Form2976
        /// and Form2976A integrated form types.
        /// </summary>
        private int customsFormType;
        /// <summary>
        /// Reset sets -1, which RequestEndiciaLabel treats as automatic choice by weight. Any other
        /// value goes to GetDomesticMailClass, where a code outside its list gives an empty
        /// MailClass. GetRequestValue stores it with no range check.
        /// </summary>
        private int apoFpoServiceType;
        /// <summary>
        /// When true, BuildInternationalRequest swaps the two sender address lines in FromAddress1
        /// and FromAddress2. Reset sets it to false.
        /// </summary>
        private bool standardizeAddress;
        /// <summary>
        /// Read only for Priority Mail International (84), and only when an insured amount is
        /// present, to write Insured as Y or N. Reset sets it to true.
        /// </summary>
        private bool useInsurance;
        /// <summary>
        /// Customs line items shared by every builder. Each entry is cast to Commodity when read,
        /// and GetRequestValue's CommodityItemCode reaches into it by index. Reset clears it.
        /// </summary>
        private ItemList commodities = new ItemList();
        /// <summary>
        /// The six alternate return lines and altReturnCountry are written through setters such as
        /// CheckResponseError, ParseDouble and GetValue, and read back through getters such as
        /// GetRequestText and GetPackages. Those are the names every caller in this class uses.
        /// </summary>
        private TextBuffer altReturnAddress1 = new TextBuffer();
        private TextBuffer altReturnAddress2 = new TextBuffer();
        private TextBuffer altReturnAddress3 = new TextBuffer();
        private TextBuffer altReturnAddress4 = new TextBuffer();
        private TextBuffer altReturnAddress5 = new TextBuffer();
        private TextBuffer altReturnAddress6 = new TextBuffer();
        private TextBuffer altReturnCountry = new TextBuffer();
        private TextBuffer certificateNumber = new TextBuffer();
        private TextBuffer comments = new TextBuffer();
        private TextBuffer countryOfOrigin = new TextBuffer();
        /// <summary>
        /// Its Q() result decides whether OnAfterCall saves the CN22 or CP72 form images. It is
        /// written through SetSenderUrbanization and read through GetLabelFileName.
        /// </summary>
        private TextBuffer labelFileName = new TextBuffer();
        /// <summary>
        /// Filled by OnAfterCall with the CN22 or CP72 instructions image from the response, saved
        /// under the output file name, and handed out by GetLabelImageBytes through its i() result.
        /// </summary>
        private TextBuffer instructionsImage = new TextBuffer();
        private TextBuffer outputFilePath = new TextBuffer();
        /// <summary>
        /// When customsSigner.Q() is positive, both AppendLabelCustomsInfo and WriteDazzleFile add
        /// CustomsSigner together with CustomsCertify TRUE. It is set only through GetRequestValue
        /// and cleared by Reset.
        /// </summary>
        private TextBuffer customsSigner = new TextBuffer();
        /// <summary>
        /// emcaAccount and emcaPassword are sent as is by BuildInternationalRequest, as EMCAAccount
        /// and EMCAPassword. Reset does not touch them, so they keep their values across Reset
        /// calls.
        /// </summary>
        private TextBuffer emcaAccount = new TextBuffer();
        private TextBuffer emcaPassword = new TextBuffer();
        private TextBuffer holdForManifest = new TextBuffer();
        private TextBuffer hsTariffNumber = new TextBuffer();
        private TextBuffer insuredNumber = new TextBuffer();
        private TextBuffer invoiceNumber = new TextBuffer();
        private TextBuffer licenseNumber = new TextBuffer();
        private TextBuffer contentTypeOther = new TextBuffer();
        /// <summary>
        /// Written as POZipCode only by RequestEndiciaLabel and set only through GetRequestValue's
        /// POZipCode name. Reset does not clear it.
        /// </summary>
        private TextBuffer poZipCode = new TextBuffer();
        private TextBuffer recipientAddress3 = new TextBuffer();
        private TextBuffer recipientAddress4 = new TextBuffer();
        private TextBuffer recipientAddress5 = new TextBuffer();
        private TextBuffer recipientAddress6 = new TextBuffer();
        /// <summary>
        /// When recipientApoFpoZip.Q() is positive, RequestEndiciaLabel marks the label Domestic,
        /// picks a domestic MailClass and sends this code in place of ToAddress's postal code. CN22
        /// and CP72 send it as ToAPOFPOZip5.
        /// </summary>
        private TextBuffer recipientApoFpoZip = new TextBuffer();
        private TextBuffer recipientApoFpoZip4 = new TextBuffer();
        private TextBuffer toReference = new TextBuffer();
        private TextBuffer sdrInsuredValue = new TextBuffer();
        private TextBuffer fromCustomsReference = new TextBuffer();
        private TextBuffer eelPfc = new TextBuffer();
        private TextBuffer gxgFedexTrackingNumber = new TextBuffer();
        private TextBuffer gxgUspsTrackingNumber = new TextBuffer();
        /// <summary>
        /// Sent as RecipientTaxID in the label request's CustomsInfo section. It can only be set
        /// through GetRequestValue, and Reset leaves it untouched.
        /// </summary>
        private TextBuffer recipientTaxId = new TextBuffer();

        // Constructor
        public PostageRequest(object owner, object config)
            : base(owner, config)
        {
            // Reset sets every default here. If it throws an EngineException, the exception is
            // caught and construction completes, with the fields set before the throw keeping
            // their new values.
            try
            {
                this.Reset();
            }
            catch (EngineException)
            {
                return ;
            }
        }

        /// <summary>
        /// Returns the commodities list object itself, so items a caller adds through it are the
        /// ones every builder writes.
        /// </summary>
        public ItemList GetToName()
        {
            return commodities;
        }

        /// <summary>
        /// Returns the first alternate return line. BuildInternationalRequest writes it as
        /// AltReturnAddress1, and CreateStampsIndicium as RedirectTo Address1 when the option is
        /// Redirect.
        /// </summary>
        public string GetRequestText()
        {
            return altReturnAddress1.k();
        }

        public string GetReturnAddress22()
        {
            return altReturnAddress2.k();
        }

        public string GetReturnAddress3()
        {
            return altReturnAddress3.k();
        }

        public string GetToAddress()
        {
            return altReturnAddress4.k();
        }

        public string GetCustomsForms()
        {
            return altReturnAddress5.k();
        }

        public string GetPackages()
        {
            return altReturnAddress6.k();
        }

        /// <summary>
        /// Returns altReturnCountry as text. The builders reach a separate bool GetCertifyEnabled
        /// by casting this to StampsClient, and that one decides certify or test mode.
        /// </summary>
        public string GetCertifyEnabled()
        {
            return altReturnCountry.k();
        }

        /// <summary>
        /// No field backs this value. It comes from GetValueOrDefault with an empty first path and
        /// "/CustomsBarcodeNumber", like the other response-reading getters here.
        /// </summary>
        public string GetFirmName()
        {
            return this.GetValueOrDefault("", "/CustomsBarcodeNumber");
        }

        /// <summary>
        /// Returns certificateNumber. BuildInternationalRequest sends it as CertificateNumber for
        /// every service except First Class (83).
        /// </summary>
        public string GetToAddressText()
        {
            return certificateNumber.k();
        }

        public string GetComments()
        {
            return comments.k();
        }

        // Contents type: 0..7 corresponding to (Sample, Gift, Documents, ReturnedGoods, Other,
        //  Merchandise, HumanitarianDonation, DangerousGoods, respectively).
        public int GetContentsType()
        {
            return contentsType;
        }

        public string GetCountryOfOrigin()
        {
            return countryOfOrigin.k();
        }

        public string GetLabelFileName()
        {
            return labelFileName.k();
        }

        /// <summary>
        /// Gives the instructions image that OnAfterCall stored, through instructionsImage.i(), for
        /// callers that want the form instructions without reading the saved file.
        /// </summary>
        public byte[] GetLabelImageBytes()
        {
            return instructionsImage.i();
        }

        public string GetOutputFileName()
        {
            return outputFilePath.k();
        }

        public int GetDeliveryType()
        {
            return deliveryType;
        }

        public string GetEmcaAccount()
        {
            return emcaAccount.k();
        }

        public string GetEmcaPassword()
        {
            return emcaPassword.k();
        }

        public string GetHoldForManifest()
        {
            return this.holdForManifest.k();
        }

        public string GetHsTariffNumber()
        {
            // Tariff number (HS) to use in classification.
            return this.hsTariffNumber.k();
        }

        public int GetImageLayout()
        {
            return imageLayout;
        }

        public string GetParcelIndemnityCoverage()
        {
            // Specifies the Parcel Indemnity Coverage.
            return this.GetValueOrDefault("", "/ParcelIndemnityCoverage");
        }

        public string GetInsuredNumber()
        {
            return insuredNumber.k();
        }

        public string GetInvoiceNumber()
        {
            // Set to identify the number of the invoice under which this shipment is included.
            return invoiceNumber.k();
        }

        public string GetLicenseNumber()
        {
            // Specifies the License Number of the article.
            return licenseNumber.k();
        }

        public int GetNonDeliveryOption()
        {
            // The Non-Delivery Option to be used when the addressee is unknown or cannot
            // be found.
            return nonDeliveryOption;
        }

        /// <summary>
        /// Reads "/Notes" through GetValueOrDefault. No setter exists, so the value depends only on
        /// the last response.
        /// </summary>
        public string GetNotes()
        {
            return this.GetValueOrDefault("", "/Notes");
        }

        public string GetObservations()
        {
            // Set to identify observations.
            return this.GetValueOrDefault("", "/Observations");
        }

        public string GetContentTypeOther()
        {
            // Provides the contents description.
            return contentTypeOther.k();
        }

        public string GetProhibitions()
        {
            // Identifies other nonmailable items specifically prohibited from being mailed
            // under USPS regulations for the country of destination.
            return this.GetValueOrDefault("", "/Prohibitions");
        }

        public string GetToReference()
        {
            return toReference.k();
        }

        public string GetRegulations()
        {
            // Identifies remarks pertaining to the regulations of the country of origin.
            return this.GetValueOrDefault("", "/Regulations");
        }

        /// <summary>
        /// Reads "/CustomsForms" through GetValueOrDefault. It is separate from GetCustomsForms,
        /// which returns the fifth alternate return line.
        /// </summary>
        public string GetCustomsForms2()
        {
            return this.GetValueOrDefault("", "/CustomsForms");
        }

        public string GetRestrictions()
        {
            // Identifies remarks pertaining to restrictions by the country of origin or destination.
            return this.GetValueOrDefault("", "/Restrictions");
        }

        public string GetSdrValue()
        {
            return this.GetValueOrDefault("", "/SDRValue");
        }

        public string GetSdrInsuredValue()
        {
            // SDR value of parcel
            return sdrInsuredValue.k();
        }

        public string GetFromCustomsReference()
        {
            // Customer reference number.
            return fromCustomsReference.k();
        }

        /// <summary>
        /// Returns the stored internationalService code, not anything from the response. After
        /// validation this is 78, 82, 83 or 84.
        /// </summary>
        public int ReadResponseBody()
        {
            // International service type.
            return internationalService;
        }

        /// <summary>
        /// Reads "/TotalValue" through GetValueOrDefault. AppendCustomsValue computes its own total
        /// from the commodities instead of using this.
        /// </summary>
        public string HasHazardousFlag()
        {
            // Total value of customs approved items.
            return this.GetValueOrDefault("", "/TotalValue");
        }

        public string GetEelPfc()
        {
            // The Export License Exemption entry for International declared shipping.
            return eelPfc.k();
        }

        public int GetCustomsFormType()
        {
            // Customs form type.
            return customsFormType;
        }

        /// <summary>
        /// Stores the first alternate return line. Reset clears it with an empty string through
        /// this method, and GetRequestValue's AltReturnAddress1 writes it through here.
        /// </summary>
        public void CheckResponseError(string value)
        {
            altReturnAddress1.V(value);
        }

        /// <summary>
        /// Stores the second alternate return line. GetRequestValue's AltReturnAddress2 and Reset
        /// both route through this method.
        /// </summary>
        public void ParseDouble(string value)
        {
            altReturnAddress2.V(value);
        }

        public void SetReturnAddress3(string value)
        {
            altReturnAddress3.V(value);
        }

        /// <summary>
        /// Stores the fourth alternate return line, read back by GetToAddress and written as
        /// AltReturnAddress4.
        /// </summary>
        public void GetValue(string value)
        {
            altReturnAddress4.V(value);
        }

        public void SetReturnAddress5(string value)
        {
            altReturnAddress5.V(value);
        }

        public void SetServiceName(string value)
        {
            this.altReturnAddress6.V(value);
        }

        public void SetReturnCountry(string value)
        {
            altReturnCountry.V(value);
        }

        public void SetSenderCompany(string value)
        {
            certificateNumber.V(value);
        }

        public void SetComments(string value)
        {
            comments.V(value);
        }

        /// <summary>
        /// Accepts 0..7 and throws EngineException 528 otherwise. A value of 8 therefore fails and
        /// leaves the earlier contents type in place.
        /// </summary>
        public void SetContentsType(int value)
        {
            if (value < 0 || value >= 8)
                throw new EngineException(528, "Invalid value for contents type.");
            contentsType = value;
        }

        public void SetCountryOfOrigin(string value)
        {
            countryOfOrigin.V(value);
        }

        public void SetSenderUrbanization(string value)
        {
            labelFileName.V(value);
        }

        public void SetOutputFileName(string value)
        {
            outputFilePath.V(value);
        }

        /// <summary>
        /// Stores any integer. GetDeliveryTypeName later names only 0 (Airmail) and 1 (Surface).
        /// </summary>
        public void SetDeliveryType(int value)
        {
            // Type of USPS international service: GXG, Express, Priority, FirstClass.
            deliveryType = value;
        }

        public void SetHoldForManifest(string value)
        {
            holdForManifest.V(value);
        }

        public void SetHsTariffNumber(string value)
        {
            this.hsTariffNumber.V(value);
        }

        /// <summary>
        /// Accepts 0..3, the four layouts GetImageLayoutName can name. A value of 4 throws before
        /// the field changes.
        /// </summary>
        public void SetImageLayout(int value)
        {
            if (value < 0 || value >= 4)
                throw new EngineException(528, "Invalid Image Layout.");
            imageLayout = value;
        }

        public void SetInsuredNumber(string value)
        {
            insuredNumber.V(value);
        }

        public void SetInvoiceNumber(string value)
        {
            invoiceNumber.V(value);
        }

        public void SetLicenseNumber(string value)
        {
            licenseNumber.V(value);
        }

        public void SetNonDeliveryOption(int value)
        {
            // The Non-Delivery Option to be used when the addressee is unknown or cannot
            // be found.
            if (value < 0 || value >= 3)
                throw new EngineException(528, "Invalid Non Delivery Option.");
            // Assigned only after the range check, so a rejected value such as 3 leaves the
            // previous option in place.
            nonDeliveryOption = value;
        }

        public void SetContentTypeOther(string value)
        {
            // Provides the contents description.
            contentTypeOther.V(value);
        }

        public void SetToReference(string value)
        {
            toReference.V(value);
        }

        public void SetSdrInsuredValue(string value)
        {
            sdrInsuredValue.V(value);
        }

        public void SetFromCustomsReference(string value)
        {
            // Customer reference number.
            fromCustomsReference.V(value);
        }

        public void SetInternationalService(int value)
        {
            // Endicia international service type.
            if (value != 78 && // 'Global Express Guaranteed (GXG).
                value != 82 && // 'Express Mail International.
                value != 83 && // 'First Class Mail International.
                value != 84) // 'Priority Mail International.
                throw new EngineException(528, "USPS international service type is invalid.");
            // Assigned only after all four comparisons fail to reject it. A code such as 0 or 70
            // throws EngineException 528 and leaves the previous service unchanged.
            internationalService = value;
        }

        public void SetCustomsFormType(int value)
        {
            if (value != 1 &&
                value != 2)
                throw new EngineException(528, "USPS Endicia customs form type is invalid.");

            // Reached only for 1 or 2. Any other value throws, so the field always holds one of
            // the two codes RequestEndiciaLabel maps.
            customsFormType = value;
        }

        /// <summary>
        /// Builds a CN22 customs-form request and sends it through SendApiRequest. The StampsClient
        /// certify flag picks both the root element written here and the API name passed as tag2.
        /// Providers 1 and 2 are refused up front.
        /// </summary>
        public void BuildCustomsCn22Request()
        {
            if (PostageProvider == 1)
                throw new EngineException(528, "Endicia does not support this functionality.");

            if (PostageProvider == 2)
                throw new EngineException(528, "Stamps.com does not support this functionality.");

            XmlWriter sb = new XmlWriter();
            String tag, tag2;

            // Only the first package (index 0) supplies the gross weight, whatever the contents of
            // Packages.
            Package pi = (Package)(Packages.C(0));

            // tag is the root element name, written at the start and passed to sb.C at the end.
            // tag2 is the separate name given to SendApiRequest.
            if (((StampsClient)this).GetCertifyEnabled()) {
                tag = "CustomsCN22V2CertifyRequest";
                tag2 = "CustomsCN22V2Certify";
            } else {
                tag = "CustomsCN22V2Request";
                tag2 = "CustomsCN22V2";
            }

            // The opening tag is written in pieces, with USERID taken from Connection.d() and
            // PASSWORD from Connection.h() as attributes. The matching sb.C(tag) call comes after
            // the last element.
            sb.k("<"); sb.k(tag); sb.k(" USERID=\""); sb.k(Connection.d()); sb.k("\" PASSWORD=\""); sb.k(Connection.h()); sb.k("\">\n");
            sb.e("Option", ServiceName.k());

            // Sender information
            sb.e("FromFirstName", AlternateName.E());
            sb.e("FromLastName", AlternateName.y());
            sb.e("FromFirm", AlternateName.k());
            sb.e("FromAddress1", AlternateAddress.v());
            sb.e("FromAddress2", AlternateAddress.k());
            sb.e("FromUrbanization", SenderUrbanization.k());
            sb.e("FromCity", AlternateAddress.J());
            sb.e("FromState", AlternateAddress.R());
            sb.e("FromZip5", AlternateAddress.y());
            sb.e("FromZip4", AlternateAddress.Z());
            sb.e("FromPhone", AlternateName.P());

            // Addressee information
            sb.e("ToFirstName", ToName.E());
            sb.e("ToLastName", ToName.y());
            sb.e("ToFirm", ToName.k());
            sb.e("ToAddress3", ToAddress.k());
            sb.e("ToAddress4", ToAddress.v());
            sb.e("ToAddress5", recipientAddress3.k());
            sb.e("ToAddress6", this.recipientAddress4.k());
            // ToAddress.P() goes through GetCountryName before being written, so the request
            // carries a country name rather than the raw value.
            sb.e("ToCountry", GetCountryName(ToAddress.P()));
            sb.i("ToAPOFPOZip5", recipientApoFpoZip.k());
            sb.e("ToPhone", ToName.P());
            sb.e("ToFax", ToName.l());
            sb.e("ToEmail", ToName.i());

            // Passes andValue false, which AppendShippingContentsList forwards as the third
            // argument of each item's HSTariffNumber and CountryOfOrigin elements. CP72 passes
            // true instead.
            AppendShippingContentsList(sb, false);

            // Print date and other label information
            sb.N("GrossPounds", GetWeightPounds(pi.FX()));
            sb.N("GrossOunces", GetWeightOunces(pi.FX()));
            sb.e("ImageType", GetImageFormatName(this.GetImageType()));
            sb.e("ContentType", this.GetContentsTypeName(GetContentsType()));
            sb.e("HSTariffNumber", this.hsTariffNumber.k());
            sb.e("CountryOfOrigin", this.countryOfOrigin.k());
            sb.e("CustomerRefNo", Reference.k());
            sb.e("EELPFC", this.GetEelPfc());

            sb.C(tag);
            SendApiRequest(sb.k(), tag2);
        }

        /// <summary>
        /// Builds a CP72 customs-form request the same way as the CN22 one, but adds the sender
        /// customs reference, recipient postal code and city, ToReference, non-delivery option,
        /// alternate return address, insurance, postage, delivery type and document numbers, and
        /// passes andValue true.
        /// </summary>
        public void BuildCustomsCp72Request()
        {
            if (PostageProvider == 1)
                throw new EngineException(528, "Endicia does not support this functionality.");

            if (PostageProvider == 2)
                throw new EngineException(528, "Stamps.com does not support this functionality.");

            XmlWriter sb = new XmlWriter();
            String tag, tag2;

            Package pi = (Package)(Packages.C(0));

            if (((StampsClient)this).GetCertifyEnabled()) {
                tag = "CustomsCP72V3CertifyRequest";
                tag2 = "CustomsCP72V3Certify";
            } else {
                tag = "CustomsCP72V3Request";
                tag2 = "CustomsCP72V3";
            }

            // Same credential attributes as the CN22 opening tag, from Connection.d() and
            // Connection.h(). The root name here comes from the CP72 tag choice above.
            sb.k("<"); sb.k(tag); sb.k(" USERID=\""); sb.k(Connection.d()); sb.k("\" PASSWORD=\""); sb.k(Connection.h()); sb.k("\">\n");
            sb.e("Option", ServiceName.k());

            // Sender information
            sb.e("FromFirstName", AlternateName.E());
            sb.e("FromLastName", AlternateName.y());
            sb.e("FromFirm", AlternateName.k());
            sb.e("FromAddress1", AlternateAddress.v());
            sb.e("FromAddress2", AlternateAddress.k());
            sb.e("FromUrbanization", SenderUrbanization.k());
            sb.e("FromCity", AlternateAddress.J());
            sb.e("FromState", AlternateAddress.R());
            sb.e("FromZip5", AlternateAddress.y());
            sb.e("FromZip4", AlternateAddress.Z());
            sb.e("FromPhone", AlternateName.P());
            sb.e("FromCustomsReference", fromCustomsReference.k());

            // Addressee information
            sb.e("ToFirstName", ToName.E());
            sb.e("ToLastName", ToName.y());
            sb.e("ToFirm", ToName.k());
            sb.e("ToAddress3", ToAddress.k());
            sb.e("ToAddress4", ToAddress.v());
            sb.e("ToAddress5", recipientAddress3.k());
            sb.e("ToPostalCode", ToAddress.s());
            sb.e("ToCity", ToAddress.J());
            sb.e("ToCountry", GetCountryName(ToAddress.P()));
            sb.e("ToAPOFPOZip5", recipientApoFpoZip.k());
            sb.e("ToPhone", ToName.P());
            sb.e("ToFax", ToName.l());
            sb.e("ToEmail", ToName.i());
            sb.e("ToReference", toReference.k());
            // Only 0, 1 and 2 get a name here. SetNonDeliveryOption keeps the field in that range.
            sb.e("NonDeliveryOption", this.GetNonDeliveryOptionName(GetNonDeliveryOption()));

            // Alternate sender information (if NonDeliveryOption is Redirect.)
            sb.e("AltReturnAddress1", altReturnAddress1.k());
            sb.e("AltReturnAddress2", altReturnAddress2.k());
            sb.e("AltReturnAddress3", altReturnAddress3.k());
            sb.e("AltReturnAddress4", altReturnAddress4.k());
            sb.e("AltReturnAddress5", altReturnAddress5.k());
            sb.e("AltReturnAddress6", altReturnAddress6.k());
            sb.e("AltReturnCountry", altReturnCountry.k());

            AppendShippingContentsList(sb, true);

            // Print date and other label information
            sb.e("InsuredNumber", insuredNumber.k());
            sb.e("InsuredAmount", pi.YX());
            sb.e("SDRInsuredValue", sdrInsuredValue.k());
            sb.e("Postage", pi.YJ());
            sb.N("GrossPounds", GetWeightPounds(pi.FX()));
            sb.N("GrossOunces", GetWeightOunces(pi.FX()));
            // deliveryType is not validated by its setter, so an unnamed value writes an empty
            // DeliveryType here.
            sb.e("DeliveryType", GetDeliveryTypeName(GetDeliveryType()));

            sb.e("ContentType", this.GetContentsTypeName(GetContentsType()));
            sb.e("ContentTypeOther", contentTypeOther.k());
            sb.e("Comments", comments.k());
            sb.e("LicenseNumber", licenseNumber.k());
            sb.e("CertificateNumber", certificateNumber.k());
            sb.e("InvoiceNumber", invoiceNumber.k());

            sb.e("ImageType", GetImageFormatName(this.GetImageType()));
            sb.e("CustomerRefNo", Reference.k());
            sb.e("EELPFC", this.GetEelPfc());

            sb.C(tag);
            SendApiRequest(sb.k(), tag2);
        }

        /// <summary>
        /// Dispatches by PostageProvider. Provider 2 goes to CreateStampsIndicium for package 0.
        /// Provider 1 goes to RequestEndiciaLabel or WriteDazzleFile. Anything else sends the
        /// INUSPS request chosen by internationalService and then stores the returned postage.
        /// </summary>
        public void PurchasePostage()
        {
            if (PostageProvider == 2)
            {
                CreateStampsIndicium(0);
                return ;
            } else if (PostageProvider == 1) {
                // When o(Connection.E(), "http", 4) returns 0, the XML label request is posted.
                // Otherwise a positive R(Connection.E()) leads to a request file, and when neither
                // test holds, EngineException 152 is thrown.
                if (o(Connection.E(), "http", 4) == 0)
                    RequestEndiciaLabel(0);
                else if (((IConfigurable)this).R(Connection.E()) > 0)
                    this.WriteDazzleFile(0, 0);
                else
                    throw new EngineException(152, "Invalid server.");
            } else {
                // Each listed code builds and sends one request through BuildInternationalRequest
                // with the matching service code.
                switch(internationalService) {
                    case 82: // 'Express Mail International.
                        SendExpressIntl();
                        break;
                    case 83: // 'First Class Mail International.
                        SendFirstClassIntl();
                        break;
                    case 84: // 'Priority Mail International.
                        SendPriorityIntl();
                        break;
                }

                // Postage is read from "/Postage" after the call and passed to pi.an on the first
                // package. It runs after the switch whichever case ran.
                Package pi = (Package)(Packages.C(0));
                pi.an(this.GetValueOrDefault("", "/Postage"));
            }
        }

        /// <summary>
        /// Maps the four accepted international service codes to the MailClass text of the label
        /// request. Any other code gives an empty string.
        /// </summary>
        private string GetInternationalMailClass(int service)
        {
            switch (service) {
            case 82: // 'Express Mail International.
                return "ExpressMailInternational";
            case 84: // 'Priority Mail International.
                return "PriorityMailInternational";
            case 83: // 'First Class Mail International.
                return "FirstClassMailInternational";
            case 78: // 'Global Express Guaranteed (GXG).
                return "GXG";
            default:
                return "";
            }
        }

        /// <summary>
        /// Maps apoFpoServiceType to a domestic MailClass for labels that use recipientApoFpoZip.
        /// Codes not listed, such as 74 or 77, give an empty MailClass element.
        /// </summary>
        private string GetDomesticMailClass(int service)
        {
            switch (service) {
            case 70:
                return "Express";
            case 72:
                return "Priority";
            case 71:
                return "First";
            case 73:
                return "StandardPost";
            case 75:
                return "MediaMail";
            case 76:
                return "LibraryMail";
            case 79:
                return "ParcelSelect";
            case 80:
                return "CriticalMail";
            case 81:
                return "StandardMail";
            default:
                return "";
            }
        }

        /// <summary>
        /// Builds a LabelRequest XML for package pidx and posts it with PostFormRequest. It then
        /// saves each returned label image and copies tracking number, final postage, transaction
        /// id, postmark date and postage balance back onto the package and the shared fields. The
        /// elements included depend on recipientApoFpoZip, EndiciaMailClass, internationalService
        /// and the insurance and customs fields.
        /// </summary>
        private void RequestEndiciaLabel(int pidx)
        {
            XmlWriter sb = new XmlWriter();
            // EscapeEndiciaXml is handed to sb.P before any content is written, as WriteDazzleFile
            // also does for its request.
            sb.P(EscapeEndiciaXml);

            Package pi = (Package)(Packages.C(pidx));
            sb.V("<LabelRequest Test=\"");
            // The Test attribute is YES when the StampsClient certify flag is true and NO
            // otherwise.
            sb.k(((StampsClient)this).GetCertifyEnabled() ? "YES" : "NO");

            // When recipientApoFpoZip.Q() is positive, the label is Domestic. The same test later
            // picks the MailClass and the source of ToPostalCode, so the three stay consistent.
            if (recipientApoFpoZip.Q() > 0)
                sb.k("\" LabelType=\"Domestic\" LabelSubtype=\"Integrated\" LabelSize=\"");
            else
                sb.k("\" LabelType=\"International\" LabelSubtype=\"Integrated\" LabelSize=\"");

            sb.k(GetLabelSizeName(LabelSize));
            sb.k("\" ImageFormat=\"");
            sb.k(GetImageFormatName(ImageType));
            // ImageResolution is added only for a positive LabelImageResolution. Reset sets it to
            // 0, so by default the attribute is left out.
            if (LabelImageResolution > 0) {
                sb.k("\" ImageResolution=\"");
                sb.k(this.GetDpiName(LabelImageResolution));
            }
            sb.k("\" ImageRotation=\"");
            sb.k(GetRotationName(LabelImageRotation));
            sb.k("\">\r\n");

            sb.i("RequesterID", RequesterId.k());
            sb.i("AccountID", Connection.C());
            sb.i("PassPhrase", Connection.h());

            // MailClass precedence: an explicit EndiciaMailClass first, then the domestic choice
            // for recipientApoFpoZip, and last the international name from internationalService.
            if (EndiciaMailClass.Q() > 0)
                sb.i("MailClass", EndiciaMailClass.k());
            else if (recipientApoFpoZip.Q() > 0) {
                TextBuffer qga = new TextBuffer();
                qga.k(pi.FX());

                // With -1, qga is built from the weight text pi.FX(). The class is Priority when
                // qga.J() is 13 or more, and First otherwise, so a value of 12 gives First and 13
                // gives Priority.
                if (apoFpoServiceType == -1)
                    // Automatic
                    sb.i("MailClass", qga.J() >= 13 ? "Priority" : "First");
                else
                    sb.i("MailClass", this.GetDomesticMailClass(apoFpoServiceType));
            } else
                sb.i("MailClass", GetInternationalMailClass(internationalService));

            ApplyShipDate(sb);

            sb.i("WeightOz", pi.FX());
            this.WriteMailpieceShape(sb, pi);

            TextBuffer length = new TextBuffer();
            TextBuffer width = new TextBuffer();
            TextBuffer height = new TextBuffer();

            length.V(pi.YI());
            width.V(pi.FJ());
            height.V(pi.Yg());

            // MailpieceDimensions is written only if at least one of length, width and height has
            // a positive Q(). Each of the three is then written through sb.l, even when empty.
            if (length.Q() > 0 || width.Q() > 0 || height.Q() > 0) {
                sb.k("<MailpieceDimensions>\r\n");
                sb.l("Length", length);
                sb.l("Width", width);
                sb.l("Height", height);
                sb.k("</MailpieceDimensions>\r\n");
            }

            // Machinable comes straight from ShowRatesFlag, which Reset sets to true.
            // WriteDazzleFile writes the inverse as NonMachinable.
            sb.i("Machinable", ShowRatesFlag ? "TRUE" : "FALSE");
            sb.i("SortType", this.GetSortTypeName(SortType));
            sb.i("EntryFacility", this.GetEntryFacilityName(EntryFacility));
            // The three Express-only elements appear only for service 82. SignatureWaiver is TRUE
            // exactly when pi.FO() is 4, and the other two come from the StampsClient flags.
            if (internationalService == 82) {
                sb.i("SignatureWaiver", pi.FO() == 4 ? "TRUE" : "FALSE");
                sb.i("NoWeekendDelivery", ((StampsClient)this).HasRegisteredMailFlag() ? "TRUE" : "FALSE");
                sb.i("SundayHolidayDelivery", ((StampsClient)this).HasCertifiedMailFlag() ? "TRUE" : "FALSE");
            }

            // If insured mail is on, R(pi.YX()) is positive and no insurance type is chosen yet,
            // EndiciaInsuranceType becomes 2 before the Services element reads it. The change
            // stays on the object after this call.
            if (EndiciaInsuredMail && ((IConfigurable)this).R(pi.YX()) > 0 && EndiciaInsuranceType == 0)
                EndiciaInsuranceType = 2;

            // A consolidator label forces IncludePostage to FALSE whatever IncludePostage holds,
            // and only then is PrintConsolidatorLabel TRUE. Otherwise PrintConsolidatorLabel is
            // written empty.
            sb.i("IncludePostage", EndiciaPrintConsolidatorLabel ? "FALSE" : IncludePostage ? "TRUE" : "FALSE");
            sb.i("PrintConsolidatorLabel", EndiciaPrintConsolidatorLabel ? "TRUE" : "");

            // The HazardousMaterial block, with description and phone, is added only when R() of
            // the description text is positive.
            if (((IConfigurable)this).R(EndiciaHazMatDescription.k()) > 0)
            {
                sb.R("HazardousMaterial");
                sb.i("HazMatDescription", EndiciaHazMatDescription.k());
                sb.i("HazMatPhone", EndiciaHazMatPhone.k());
                sb.C("HazardousMaterial");
            }

            sb.i("Stealth", UseStealth ? "TRUE" : "FALSE");

            sb.k("<Services InsuredMail=\"");
            sb.k(this.GetPostageProviderName(EndiciaInsuranceType));
            sb.k("\"");
            // COD="ON" is added when R(pi.w()) is positive. The same pi.w() is written below as
            // CODAmount either way.
            if (((IConfigurable)this).R(pi.w()) > 0)
                sb.k(" COD=\"ON\"");

            this.WriteSignatureOption(sb, pi.FO());

            sb.k("/>\r\n");

            sb.i("CODAmount", pi.w());
            sb.i("InsuredValue", pi.YX());
            sb.i("TrackingNumber", pi.FC());
            sb.i("BarcodeFormat", "");
            sb.i("CostCenterAlphaNumeric", EndiciaCostCenter.k());

            AppendCustomsValue(sb);
            sb.i("Description", pi.T());

            // Codes 1 and 2 choose the integrated form type. Since SetCustomsFormType allows
            // nothing else and Reset sets 1, an IntegratedFormType element is written whenever the
            // field went through those paths.
            if (customsFormType == 1)
                sb.i("IntegratedFormType", "Form2976");
            else if (customsFormType == 2)
                sb.i("IntegratedFormType", "Form2976A");

            // Reference ids come from pi.YL(). PartnerTransactionID uses SenderCompany, which the
            // TransactionID from this same call later overwrites.
            this.WriteReferenceIds(sb, pi.YL());
            sb.e("PartnerCustomerID", Reference.k());
            sb.e("PartnerTransactionID", SenderCompany.k());
            sb.i("BpodClientDunsNumber", "");
            sb.i("RubberStamp1", RubberStamp1.k());
            sb.i("RubberStamp2", RubberStamp2.k());
            sb.i("RubberStamp3", RubberStamp3.k());
            sb.e("POZipCode", poZipCode.k());
            // The customs section, including the summed Value written earlier by
            // AppendCustomsValue, is placed before the sender and recipient blocks.
            AppendLabelCustomsInfo(sb);

            // Sender
            sb.i("FromName", AlternateName.o());
            sb.i("FromCompany", AlternateName.k());
            sb.i("ReturnAddress1", AlternateAddress.k());
            sb.i("ReturnAddress2", AlternateAddress.v());
            sb.i("FromCity", AlternateAddress.J());
            sb.i("FromState", AlternateAddress.R());
            sb.i("FromPostalCode", AlternateAddress.y());
            sb.i("FromZIP4", AlternateAddress.Z());
            sb.i("FromCountry", GetCountryName(AlternateAddress.P()));
            sb.i("FromPhone", AlternateName.P());
            sb.i("FromEMail", AlternateName.i());

            // Addressee
            sb.i("ToName", ToName.o());
            sb.i("ToCompany", ToName.k());
            sb.i("ToAddress1", ToAddress.k());
            sb.i("ToAddress2", ToAddress.v());
            sb.i("ToAddress3", recipientAddress3.k());
            sb.i("ToAddress4", this.recipientAddress4.k());
            sb.i("ToCity", ToAddress.J());
            sb.i("ToState", ToAddress.R());

            // For labels that use recipientApoFpoZip, the postal code comes from that field,
            // ToZIP4 is added only when recipientApoFpoZip4.Q() is positive, and no ToCountryCode
            // is written. Otherwise ToAddress supplies the postal code and the country code.
            if (recipientApoFpoZip.Q() > 0) {
                sb.i("ToPostalCode", recipientApoFpoZip.k());
                if (recipientApoFpoZip4.Q() > 0)
                    sb.i("ToZIP4", recipientApoFpoZip4.k());
            } else {
                sb.i("ToPostalCode", ToAddress.y());
                sb.e("ToCountryCode", ToAddress.P());
            }

            sb.i("ToPhone", ToName.P());
            sb.i("ToEMail", ToName.i());

            // The two GXG tracking numbers are sent only for service 78.
            if (internationalService == 78) {
                sb.i("GXGFedexTrackingNumber", gxgFedexTrackingNumber.k());
                sb.i("GXGUSPSTrackingNumber", gxgUspsTrackingNumber.k());
            }

            this.WriteReturnAddress(sb);

            sb.k("</LabelRequest>");
            // The finished XML is sent as the labelRequestXML form value to GetPostageLabelXML,
            // with "/Status" and "/ErrorMessage" passed as the response paths.
            PostFormRequest("labelRequestXML", sb.k(), "GetPostageLabelXML", false, "/Status", "/ErrorMessage");

            // Save the label.
            pi.Ka();
            TextBuffer qu = new TextBuffer();
            TextBuffer qv = new TextBuffer();

            // A consolidator label comes back as one Base64LabelImage saved under pi.Ym(). Every
            // other answer is walked as a list of Label elements, each saved to its own file.
            if (EndiciaPrintConsolidatorLabel) {
                this.Response.jt("/LabelRequestResponse/Base64LabelImage");
                qu.V(this.Response.wn());
                pi.aJ(qu.k());
                qu.P();

                qv.V(pi.Ym());
                this.SaveImageFile(qv.k(), qu);
            } else {
                this.Response.jt("/LabelRequestResponse/Label");

                // Labels are visited from 1 up to Response.wc() through the "[i]" selector, so
                // indexes are 1-based. Each image is passed to pi.aJ before it is saved.
                for (int i = 1; i <= this.Response.wc(); i++) {   // 'For Each Label Image
                    TextBuffer itag = new TextBuffer();
                    TextBuffer fileExtension = new TextBuffer();
                    TextBuffer tmpFile = new TextBuffer();

                    itag.V("[");
                    itag.l(i);
                    itag.k("]");
                    this.Response.jt(itag.k());

                    qu.V(this.Response.wn());
                    pi.aJ(qu.k());
                    qu.P();

                    qv.V(pi.Ym());
                    // fileExtension takes qv.k().Substring(pos), so with "label.png" and pos 5 it
                    // is ".png". The file name then becomes the part before pos, plus ".page", the
                    // index and that extension, for example label.page2.png for the second label.
                    int pos = qv.z(".");
                    if (pos != -1) {
                        fileExtension.V(qv.k().Substring(pos));
                        qv.iV(pos);
                    }

                    tmpFile.V(qv.k());
                    tmpFile.k(".page");
                    tmpFile.l(i);
                    tmpFile.k(fileExtension.k());

                    this.SaveImageFile(tmpFile.k(), qu);

                    // Each iteration ends with jt(".."), paired with the jt(itag) call at its
                    // start, before the next "[i]" selector is applied.
                    this.Response.jt("..");
                }
            }

            // Read attributes
            if (this.Response.jK("/LabelRequestResponse/TrackingNumber"))
                pi.az(this.GetValueOrDefault("/LabelRequestResponse", "/TrackingNumber"));
            else if (this.Response.jK("/LabelRequestResponse/PIC"))
                pi.az(this.GetValueOrDefault("/LabelRequestResponse", "/PIC"));

            pi.an(this.GetValueOrDefault("/LabelRequestResponse", "/FinalPostage"));
            // The returned TransactionID, postmark date and postage balance overwrite
            // SenderCompany, ShipDate and PostageBalance, which are shared with other requests on
            // this object.
            SenderCompany.V(this.GetValueOrDefault("/LabelRequestResponse", "/TransactionID"));
            ShipDate.V(this.GetValueOrDefault("/LabelRequestResponse", "/PostmarkDate"));
            PostageBalance.V(this.GetValueOrDefault("/LabelRequestResponse", "/PostageBalance"));
        }

        /// <summary>
        /// Builds the CreateIndicium SOAP body for package pidx: a Rate with add-ons, sender,
        /// recipient, customs lines, image and notification options, and the non-delivery option.
        /// It sends the body with SendSoapRequest and parses the answer right away with
        /// ParseIndiciumResponse.
        /// </summary>
        private void CreateStampsIndicium(int pidx)
        {
            // Build CreateIndicium request.
            XmlWriter sb = new XmlWriter();
            TextBuffer qga = new TextBuffer();
            TextBuffer qgb = new TextBuffer();

            Package pi = (Package)(Packages.C(pidx));
            // A new id is produced with AppendRandomDigits only when IntegratorTxId.Q() is 0 or
            // less, so an id already present is sent again as is.
            if (IntegratorTxId.Q() <= 0)
                this.AppendRandomDigits(IntegratorTxId);

            // qga holds the service code for internationalService and qgb the weight text pi.FX().
            // Both feed WriteShipmentDetails with ShowRatesFlag and the label type name.
            qga.k(this.GetServiceCode(internationalService));
            qgb.k(pi.FX());

            sb.i("IntegratorTxID", IntegratorTxId.k());

            // Rate structure:
            sb.R("Rate");
            sb.e("FromZIPCode", AlternateAddress.s(), false);
            sb.e("ToCountry", base.GetToAddressText(), false);
            this.WriteShipmentDetails(sb, ShipDate, pi, qga, qgb, ShowRatesFlag, this.GetLabelTypeName(LabelSize));
            sb.R("AddOns");

            // Insurance uses the add-on code chosen by EndiciaInsuranceType whenever R(pi.YX()) is
            // nonzero. The fixed US-A codes that follow each depend on one flag, and AddOnTypes
            // are appended after them inside the same AddOns element.
            if (((IConfigurable)this).R(pi.YX()) != 0)
                this.WriteAddOnType(sb, GetInsuranceAddOnCode(EndiciaInsuranceType));
            if (this.HasDeclaredValueFlag())
                this.WriteAddOnType(sb, "US-A-COD");
            if (((StampsClient)this).GetPostageText())
                this.WriteAddOnType(sb, "US-A-REG");
            if (((StampsClient)this).GetToAddress())
                this.WriteAddOnType(sb, "US-A-RD");
            if (base.GetCustomsForms())
                this.WriteAddOnType(sb, "US-A-RR");
            if (base.GetFirmName())
                this.WriteAddOnType(sb, "US-A-DC");
            if (((StampsClient)this).HasCertifiedMailFlag())
                this.WriteAddOnType(sb, "US-A-ESH");
            if (((StampsClient)this).HasRegisteredMailFlag())
                this.WriteAddOnType(sb, "US-A-NDW");

            this.WriteAddOns(sb, AddOnTypes);

            sb.C("AddOns");

            sb.C("Rate");

            // Sender
            sb.R("From");
            sb.e("FirstName", AlternateName.E());
            sb.e("MiddleName", AlternateName.J(), false);
            sb.e("LastName", AlternateName.y());
            sb.e("Company", AlternateName.k(), false);
            sb.e("Address1", AlternateAddress.k());
            sb.e("Address2", AlternateAddress.v(), false);
            sb.e("City", AlternateAddress.J(), false);
            sb.e("State", AlternateAddress.R(), false);
            sb.e("ZIPCode", AlternateAddress.y(), false);
            sb.e("ZIPCodeAddOn", AlternateAddress.Z(), false);
            sb.e("PhoneNumber", AlternateName.P(), false);
            sb.C("From");

            // Addressee
            sb.R("To");
            sb.e("FirstName", ToName.E());
            sb.e("MiddleName", ToName.J(), false);
            sb.e("LastName", ToName.y());
            sb.e("Company", ToName.k(), false);
            sb.e("Address1", ToAddress.k());
            sb.e("Address2", ToAddress.v(), false);
            sb.e("City", ToAddress.J(), false);
            sb.e("State", ToAddress.R(), false);
            sb.e("PostalCode", ToAddress.s(), false);
            sb.e("Country", ToAddress.P());
            sb.e("PhoneNumber", ToName.P(), false);
            sb.e("CleanseHash", CleanseHash.k(), false);
            sb.e("OverrideHash", OverrideHash.k(), false);
            sb.C("To");

            // The third false argument, used on many elements in this method, marks them the same
            // way as the other optional sender and recipient fields.
            sb.e("CustomerID", this.HasCertifiedMailFlag(), false);

            // The Customs block from AppendCustomsLines sits after the recipient. It leaves
            // CustomsLines out when there are no commodities, rather than writing it empty.
            AppendCustomsLines(sb);

            if (((StampsClient)this).GetCertifyEnabled()) {
                sb.i("SampleOnly", "true");
            }

            sb.e("ImageType", this.GetImageFormatCode(ImageType), false);

            // Shipment notification
            if (PendingPackages.r() > 0) {
                NotificationRecipient recipient = (NotificationRecipient)(PendingPackages.C(0));

                sb.R("ShipmentNotification");
                sb.i("Email", recipient.o());
                sb.C("ShipmentNotification");
            }

            // Label print options
            sb.e("rotationDegrees", GetRotationName(LabelImageRotation), false);

            // Other options
            sb.e("nonDeliveryOption", this.GetNonDeliveryOptionName(nonDeliveryOption), false);
            // Redirect (1) adds RedirectTo, built from the first two alternate return lines and
            // altReturnCountry. Return and Abandon send only the option name.
            if (nonDeliveryOption == 1) {
                // Redirect
                sb.R("RedirectTo");
                sb.e("Address1", GetRequestText());
                sb.e("Address2", GetReturnAddress22(), false);
                sb.e("Country", GetCertifyEnabled(), false);
                sb.C("RedirectTo");
            }

            // ReturnImageData is requested for every ImageType other than 0. Reset sets the image
            // type to 3 through SetImageType.
            if (ImageType != 0)
                sb.i("ReturnImageData", "true");

            // Now make the request.
            SendSoapRequest("CreateIndicium", sb.k(), sb.Q());
            this.ParseIndiciumResponse();
        }

        // Writes the customs section of an Endicia label request
        // @param requestBuilder Endicia request being constructed
        private void AppendLabelCustomsInfo(XmlWriter requestBuilder)
        {
            // RestrictionType, RestrictionComments, ImportersCustomsReference and
            // NonDeliveryOption are written empty here. SendersCustomsReference comes from
            // Reference, not fromCustomsReference.
            requestBuilder.R("CustomsInfo");

            requestBuilder.i("RecipientTaxID", recipientTaxId.k());
            requestBuilder.i("ContentsType", this.GetContentsTypeName(GetContentsType()));
            requestBuilder.i("ContentsExplanation", comments.k());
            requestBuilder.i("RestrictionType", "");
            requestBuilder.i("RestrictionComments", "");
            requestBuilder.i("SendersCustomsReference", Reference.k());
            requestBuilder.i("ImportersCustomsReference", "");
            requestBuilder.i("LicenseNumber", licenseNumber.k());
            requestBuilder.i("CertificateNumber", certificateNumber.k());
            requestBuilder.i("InvoiceNumber", invoiceNumber.k());
            requestBuilder.i("NonDeliveryOption", "");
            requestBuilder.i("InsuredNumber", insuredNumber.k());
            requestBuilder.i("EelPfc", eelPfc.k());

            // When commodities.r() is not positive, an empty CustomsItems element is still
            // written, so the section always has an items element.
            if (commodities.r() > 0) {
                requestBuilder.k("<CustomsItems>\r\n");
                for (int i = 0; i < commodities.r(); i++) {
                    Commodity item = (Commodity)(commodities.C(i));
                    requestBuilder.k("<CustomsItem>\r\n");
                    requestBuilder.e("Description", item.y());
                    requestBuilder.N("Quantity", item.jc());
                    requestBuilder.e("Weight", item.jB());
                    requestBuilder.e("Value", item.jH());
                    requestBuilder.e("HSTariffNumber", item.E(), false);
                    requestBuilder.e("CountryOfOrigin", item.d(), false);
                    requestBuilder.e("ItemCode", item.jd(), false);
                    requestBuilder.k("</CustomsItem>\r\n");
                }
                requestBuilder.k("</CustomsItems>\r\n");
            } else
                requestBuilder.k("<CustomsItems/>\r\n");

            requestBuilder.C("CustomsInfo");

            // CustomsSigner and CustomsCertify are written after CustomsInfo is closed, so they
            // sit beside it rather than inside it.
            if (customsSigner.Q() > 0) {
                requestBuilder.i("CustomsSigner", customsSigner.k());
                requestBuilder.i("CustomsCertify", "TRUE");
            }
        }

        // Prepares a DAZzle label request and writes it to the output file
        // @param pidx Package index
        private void WriteDazzleFile(int pidx, int customsIndex)
        {
            // Builds a file-based request for package pidx and saves it to the path in
            // Connection.E(). Its OutputFile attribute is derived from that same path, and
            // customsIndex picks the form type.
            XmlWriter requestBuilder = new XmlWriter();
            requestBuilder.P(EscapeEndiciaXml);

            Commodity customsItem;
            Package pi = (Package)(Packages.C(pidx));
            requestBuilder.V("<DAZzle ");

            requestBuilder.k("Prompt=\"NO\" AbortOnError=\"NO\" Test=\"");
            requestBuilder.k(((StampsClient)this).GetCertifyEnabled() ? "YES" : "NO");

            requestBuilder.k("\" Start=\"PRINTING\" OutputFile=\"");

            TextBuffer outputFileName = new TextBuffer();
            // Built from Connection.E(), the same path the request file is saved to at the end,
            // cut by J at the position R(".xml") gives, with ".out.xml" appended last.
            outputFileName.V(Connection.E());
            outputFileName.J(0, outputFileName.R(".xml"));
            outputFileName.k(".out.xml");

            requestBuilder.k(outputFileName.k());
            requestBuilder.k("\" SkipUnverified=\"NO\" AutoClose=\"YES\" AutoPrintCustomsForms=\"YES\">\r\n");

            // One Package element with ID 1 is written whatever pidx is.
            requestBuilder.k("<Package ID=1>\r\n");

            // With no EndiciaMailClass, the class comes from internationalService. Codes 0, 78,
            // 82, 83 and 84 are listed, and any other code writes no MailClass.
            if (EndiciaMailClass.Q() == 0)
            {
                switch (internationalService)
                {
                    case 0:
                        requestBuilder.i("MailClass", "NONE");
                        break;
                    case 78: // 'Global Express Guaranteed (GXG).
                        requestBuilder.i("MailClass", "INTLGXG");
                        break;
                    case 83: // 'First Class Mail International.
                        requestBuilder.i("MailClass", "INTLFIRST");
                        break;
                    case 82: // 'Express Mail International.
                        requestBuilder.i("MailClass", "INTLEXPRESS");
                        break;
                    case 84: // 'Priority Mail International.
                        requestBuilder.i("MailClass", "INTLPRIORITY");
                        break;
                }
            }
            else
                requestBuilder.i("MailClass", EndiciaMailClass.k());
            this.ApplyShipDate(requestBuilder);

            // PackageType is mapped from pi.YQ(). Values not listed write no PackageType element.
            switch (pi.YQ())
            {
                case 1: requestBuilder.i("PackageType", "POSTCARD"); break;
                case 2: requestBuilder.i("PackageType", "ENVELOPE"); break;
                case 3: requestBuilder.i("PackageType", "FLAT"); break;
                case 18: requestBuilder.i("PackageType", "FLATRATEBOX"); break;
                case 4: requestBuilder.i("PackageType", "FLATRATEENVELOPE"); break;
                case 21: requestBuilder.i("PackageType", "FLATRATELARGEBOX"); break;
                case 26: requestBuilder.i("PackageType", "RECTPARCEL"); break;
                case 27: requestBuilder.i("PackageType", "NONRECTPARCEL"); break;
            }

            requestBuilder.i("WeightOz", pi.FX());
            requestBuilder.i("Width", pi.FJ());
            requestBuilder.i("Length", pi.YI());
            requestBuilder.i("Depth", pi.Yg());
            requestBuilder.i("NonMachinable", ShowRatesFlag ? "FALSE" : "TRUE");
            // OversizeRate is TRUE exactly when pi.FY() is 2.
            requestBuilder.i("OversizeRate", pi.FY() == 2 ? "TRUE" : "FALSE");
            requestBuilder.i("Stealth", UseStealth ? "TRUE" : "FALSE");
            requestBuilder.i("SignatureWaiver", pi.FO() == 4 ? "TRUE" : "FALSE");

            // These three elements are tied to the code 70, and ReturnToSender below to 78.
            if (internationalService == 70) {
                requestBuilder.i("ExpressMailPremiumService", this.HasCodFlag() ? "TRUE" : "FALSE");
                requestBuilder.i("NoHolidayDelivery", ((StampsClient)this).HasCertifiedMailFlag() ? "TRUE" : "FALSE");
                requestBuilder.i("NoWeekendDelivery", ((StampsClient)this).HasRegisteredMailFlag() ? "TRUE" : "FALSE");
            }

            if (internationalService == 78) {
                requestBuilder.i("ReturnToSender", "TRUE");
            }

            // The Services element turns each flag into ON or OFF. CertifiedMail is written as the
            // fixed text OFF, SignatureConfirmation is ON unless pi.FO() is 4, and COD follows
            // HasDeclaredValueFlag.
            requestBuilder.k("<Services RegisteredMail=\"");
            requestBuilder.k(((StampsClient)this).GetPostageText() ? "ON" : "OFF");
            requestBuilder.k("\" InsuredMail=\"");
            requestBuilder.k(GetPostageProviderName(EndiciaInsuranceType));
            requestBuilder.k("\" CertifiedMail=\"");
            requestBuilder.k("OFF");
            requestBuilder.k("\" RestrictedDelivery=\"");
            requestBuilder.k(((StampsClient)this).GetToAddress() ? "ON" : "OFF");
            requestBuilder.k("\" CertificateOfMailing=\"");
            requestBuilder.k(((StampsClient)this).GetPendingPackages() ? "ON" : "OFF");
            requestBuilder.k("\" ReturnReceipt=\"");
            requestBuilder.k(base.GetCustomsForms() ? "ON" : "OFF");
            requestBuilder.k("\" SignatureConfirmation=\"");
            requestBuilder.k(pi.FO() == 4 ? "OFF" : "ON");
            requestBuilder.k("\" COD=\"");
            requestBuilder.k(this.HasDeclaredValueFlag() ? "ON" : "OFF");
            requestBuilder.k("\" />");

            requestBuilder.i("CostCenter", EndiciaCostCenter.k());
            requestBuilder.i("Value", "");
            requestBuilder.i("Description", pi.T());

            // Customs form support
            switch (customsIndex)
            {
                // customsIndex 0..3 picks None, CN22, CP72 or GEM, and other values write no
                // CustomsFormType. PurchasePostage passes 0, so that path writes None.
                case 0: requestBuilder.i("CustomsFormType", "None"); break;
                case 1: requestBuilder.i("CustomsFormType", "CN22"); break;
                case 2: requestBuilder.i("CustomsFormType", "CP72"); break;
                case 3: requestBuilder.i("CustomsFormType", "GEM"); break;
            }

            // Element names get itemCount + 1 as a suffix, making them 1-based. The first
            // commodity writes CustomsQuantity, CustomsWeight, CustomsDescription, CustomsValue
            // and CustomsCountry with suffix 1.
            for(int itemCount = 0; itemCount < this.commodities.r(); itemCount++) {

                customsItem = (Commodity)(this.commodities.C(itemCount));

                TextBuffer sai = new TextBuffer();
                sai.V("CustomsQuantity");
                sai.l(itemCount + 1);
                requestBuilder.E(sai.k(), customsItem.jc());

                sai.V("CustomsWeight");
                sai.l(itemCount + 1);
                requestBuilder.i(sai.k(), customsItem.jB());

                sai.V("CustomsDescription");
                sai.l(itemCount + 1);
                requestBuilder.i(sai.k(), customsItem.y());

                sai.V("CustomsValue");
                sai.l(itemCount + 1);
                requestBuilder.i(sai.k(), customsItem.jH());

                sai.V("CustomsCountry");
                sai.l(itemCount + 1);
                requestBuilder.i(sai.k(), customsItem.d());
            }

            // ContentsType uses the upper-case file vocabulary when o(Connection.E(), "http", 4)
            // is nonzero, which is the branch that leads here.
            requestBuilder.i("ContentsType", this.GetContentsTypeName(GetContentsType()));

            if (customsSigner.Q() > 0)
            {
                requestBuilder.i("CustomsSigner", customsSigner.k());
                requestBuilder.i("CustomsCertify", "TRUE");
            }

            requestBuilder.i("EndorsementLine", "");
            this.WriteReferenceIds(requestBuilder, pi.YL());

            // Recipient
            requestBuilder.i("ToName", ToName.o());
            requestBuilder.i("ToTitle", "");
            requestBuilder.i("ToCompany", ToName.k());
            requestBuilder.i("ToAddress1", ToAddress.k());
            requestBuilder.i("ToAddress2", ToAddress.v());
            requestBuilder.i("ToCity", ToAddress.J());
            requestBuilder.i("ToState", ToAddress.R());
            requestBuilder.i("ToPostalCode", ToAddress.y());
            requestBuilder.i("ToZIP4", ToAddress.Z());
            requestBuilder.i("ToCountry", GetCountryName(ToAddress.P()));
            requestBuilder.i("ToDeliveryPoint", "");
            requestBuilder.i("ToCarrierRoute", "");
            requestBuilder.i("ToReturnCode", "");
            requestBuilder.i("ToEMail", ToName.i());
            requestBuilder.i("ToPhone", ToName.P());

            // Rubber stamps and return address lines are written as empty text here, while
            // RequestEndiciaLabel sends the configured RubberStamp values and WriteReturnAddress.
            requestBuilder.i("RubberStamp1", "");
            requestBuilder.i("RubberStamp2", "");
            requestBuilder.i("RubberStamp3", "");

            requestBuilder.i("ReturnAddress1", "");
            requestBuilder.i("ReturnAddress2", "");
            requestBuilder.i("ReturnAddress3", "");
            requestBuilder.i("ReturnAddress4", "");
            requestBuilder.i("ReturnAddress5", "");
            requestBuilder.i("ReturnAddress6", "");

            requestBuilder.k("</Package>\r\n</DAZzle>");

            // Save the request file.
            SaveImageFile(Connection.E(), requestBuilder);
        }

        // Writes the total customs value of the commodities
        // @param sb Endicia request being constructed
        private void AppendCustomsValue(XmlWriter sb)
        {
            // totalValue collects the customs value of all commodities in hundredths, so the whole
            // and fractional parts of each item's jH() text can be added as integers.
            int totalValue = 0;

            for (int i = 0; i < commodities.r(); i++)
            {
                Commodity item = (Commodity)(commodities.C(i));

                // The a() result for the value text is multiplied by 100 before being added, so it
                // counts in the same hundredths as the fraction digits added below.
                totalValue += ((IConfigurable)this).a(item.jH()) * 100;

                TextBuffer cents = new TextBuffer();
                cents.V(item.jH());
                // When T('.') finds a dot, the text after it is taken as hundredths. More than two
                // characters are cut with Substring(0, 2) and a single character gets "0" added,
                // so ".5" adds 50 and ".125" adds 12.
                if (cents.T('.') > -1)
                {
                    cents.P(cents.T('.') + 1);
                    if (cents.Q() > 2)
                        cents.V(cents.k().Substring(0, 2));
                    else if (cents.Q() == 1)
                        cents.k("0");
                    totalValue += (cents.Q() == 0) ? 0 : ((IConfigurable)this).a(cents.k());
                }
            }

            // The total is written as whole.hundredths. For 1205 the whole part is (1205 - 5) /
            // 100 = 12 and the remainder is 5, which is below 10, so the l(0) call runs before it
            // and the result is 12.05.
            TextBuffer formattedValue = new TextBuffer();
            formattedValue.l((totalValue - totalValue % 100) / 100);
            formattedValue.k(".");
            if (totalValue % 100 < 10)
                formattedValue.l(0);
            formattedValue.l(totalValue % 100);

            // Only the summed Value is written here. The per-item values go out separately in
            // AppendLabelCustomsInfo.
            sb.i("Value", formattedValue.k());

            return;
        }

        /// <summary>
        /// The three INUSPS senders differ only in the type code given to BuildInternationalRequest
        /// and in the API name. That name gains Certify when the StampsClient certify flag is true,
        /// matching the root element the builder picks.
        /// </summary>
        private void SendFirstClassIntl()
        {
            XmlWriter sb = new XmlWriter();

            this.BuildInternationalRequest(sb, 83);

            if (((StampsClient)this).GetCertifyEnabled())
                this.SendApiRequest(sb.k(), "FirstClassMailIntlCertify");
            else
                this.SendApiRequest(sb.k(), "FirstClassMailIntl");
        }

        /// <summary>
        /// Priority Mail International (84) is also the only type for which
        /// BuildInternationalRequest may write the Insured element.
        /// </summary>
        private void SendPriorityIntl()
        {
            XmlWriter sb = new XmlWriter();

            this.BuildInternationalRequest(sb, 84);

            if (((StampsClient)this).GetCertifyEnabled())
                this.SendApiRequest(sb.k(), "PriorityMailIntlCertify");
            else
                this.SendApiRequest(sb.k(), "PriorityMailIntl");
        }

        /// <summary>
        /// Express Mail International (82) is the service Reset selects, so it is the default path
        /// from PurchasePostage.
        /// </summary>
        private void SendExpressIntl()
        {
            XmlWriter sb = new XmlWriter();

            this.BuildInternationalRequest(sb, 82);

            if (((StampsClient)this).GetCertifyEnabled())
                this.SendApiRequest(sb.k(), "ExpressMailIntlCertify");
            else
                this.SendApiRequest(sb.k(), "ExpressMailIntl");
        }

        // Builder function for INUSPS requests. This function handles all combinations
        // of international requests and certify requests.
        private void BuildInternationalRequest(XmlWriter sb, int type /* Int32 */)
        {
            // request is the root element name: the service name, then Certify when certified,
            // then Request. For 84 under certify that gives PriorityMailIntlCertifyRequest, and
            // the same name closes the element at the end.
            TextBuffer request = new TextBuffer();

            switch(type) {
            case 83: request.V("FirstClassMailIntl"); break;
            case 84: request.V("PriorityMailIntl"); break;
            case 82: request.V("ExpressMailIntl"); break;
            // Codes other than 82, 83 and 84 throw EngineException 508 before anything is written
            // to sb.
            default: throw new EngineException(508, "Invalid Request Type.");
            }

            if (((StampsClient)this).GetCertifyEnabled())
                request.k("Certify");
            request.k("Request");

            sb.k("<"); sb.k(request.k()); sb.k(" USERID=\""); sb.k(Connection.d()); sb.k("\" PASSWORD=\""); sb.k(Connection.h()); sb.k("\">\n");
            // Revision is fixed at 2. Option and ImageParameters come from GetMatches() and
            // HasExpressFlag(), not from this class's fields.
            sb.i("Revision", "2");
            sb.i("Option", GetMatches());
            sb.i("ImageParameters", this.HasExpressFlag());

            // Sender information
            sb.e("FromFirstName", AlternateName.E());
            sb.i("FromMiddleInitial", AlternateName.J());
            sb.e("FromLastName", AlternateName.y());
            sb.i("FromFirm", AlternateName.k());
            // standardizeAddress swaps which of AlternateAddress.v() and AlternateAddress.k()
            // fills FromAddress1 and which fills FromAddress2.
            sb.e("FromAddress1", standardizeAddress ? AlternateAddress.v() : AlternateAddress.k());
            sb.e("FromAddress2", standardizeAddress ? AlternateAddress.k() : AlternateAddress.v());
            sb.i("FromUrbanization", GetSenderUrbanization());
            sb.e("FromCity", AlternateAddress.J());
            sb.e("FromState", AlternateAddress.R());
            sb.e("FromZip5", AlternateAddress.y());
            sb.i("FromZip4", AlternateAddress.Z());
            sb.e("FromPhone", AlternateName.P());
            // First Class (83) skips every type != 83 block: the customs references, non-delivery
            // option, alternate return address, insurance number and amount, comments, license,
            // certificate, invoice, POZipCode and CommercialPrice. It receives Container near the
            // end instead.
            if (type != 83)
                sb.i("FromCustomsReference", this.GetFromCustomsReference());

            // Addressee information
            sb.e("ToFirstName", ToName.E());
            sb.e("ToLastName", ToName.y());
            sb.e("ToFirm", ToName.k());
            sb.e("ToAddress1", ToAddress.k());
            sb.i("ToAddress2", ToAddress.v());
            sb.i("ToAddress3", recipientAddress3.k());
            sb.e("ToCity", ToAddress.J());
            sb.i("ToProvince", ToAddress.R());
            sb.e("ToCountry", GetCountryName(ToAddress.P()));
            sb.e("ToPostalCode", ToAddress.s());
            sb.i("ToPOBoxFlag", ToAddress.LD() ? "Y" : "N");
            sb.i("ToPhone", ToName.P());
            sb.i("ToFax", ToName.l());
            sb.i("ToEmail", ToName.i());

            // Label information
            Package pi = (Package)(Packages.C(0));

            // For 82 and 84, Container is written here from pi.YQ() through GetContainerName. For
            // 83 the same element is written later, in the else branch near the end.
            if (type != 83) {
                sb.i("ToCustomsReference", GetToReference());
                sb.i("NonDeliveryOption", this.GetNonDeliveryOptionName(GetNonDeliveryOption()));

                // Alternate sender is only specified if NonDeliveryOption is Redirect.
                if (GetNonDeliveryOption() == 1) {
                    sb.i("AltReturnAddress1", GetRequestText());
                    sb.i("AltReturnAddress2", GetReturnAddress22());
                    sb.i("AltReturnAddress3", GetReturnAddress3());
                    sb.i("AltReturnAddress4", GetToAddress());
                    sb.i("AltReturnAddress5", GetCustomsForms());
                    sb.i("AltReturnAddress6", GetPackages());
                    sb.i("AltReturnCountry", GetCertifyEnabled());
                }

                sb.i("Container", this.GetContainerName(pi.YQ()));
            }

            // Items are written with andValue true, so their HSTariffNumber and CountryOfOrigin
            // get the same third argument as in CP72.
            this.AppendShippingContents(sb);

            // Insured is written only for Priority (84), and only when R(pi.YX()) is positive and
            // y(pi.YX(), "0.00") is nonzero. useInsurance then picks Y or N, and in every other
            // case the element is left out.
            if (type == 84) {
                if (((IConfigurable)this).R(pi.YX()) > 0 && this.y(pi.YX(), "0.00") != 0) {
                    if (useInsurance)
                        sb.i("Insured", "Y");
                    else
                        sb.i("Insured", "N");
                }
            }

            if (type != 83) {
                sb.i("InsuredNumber", GetInsuredNumber());
                sb.i("InsuredAmount", pi.YX());
            }

            // Separate the postage and the gross weight
            sb.e("Postage", pi.YJ());
            sb.E("GrossPounds", GetWeightPounds(pi.FX()));
            sb.E("GrossOunces", GetWeightOunces(pi.FX()));

            sb.i("ContentType", this.GetContentsTypeName(GetContentsType()));
            // ContentTypeOther is sent only with contents type 4 (Other), so text stored for other
            // types is ignored.
            if (GetContentsType() == 4)
                sb.i("ContentTypeOther", GetContentTypeOther());

            // Agreement is written as the fixed value Y on every request.
            sb.i("Agreement", "Y");

            if (type != 83) {
                sb.i("Comments", GetComments());

                sb.i("LicenseNumber", GetLicenseNumber());
                sb.i("CertificateNumber", GetToAddressText());
                sb.i("InvoiceNumber", GetInvoiceNumber());
            }

            // Print options
            sb.i("ImageType", this.GetImageFormatName(this.GetImageType()));
            sb.i("ImageLayout", this.GetImageLayoutName(GetImageLayout()));
            sb.i("CustomerRefNo", this.HasCertifiedMailFlag());

            if (type != 83)
                sb.i("POZipCode", base.GetCertifyEnabled());

            // LabelDate comes from GetShipDate(). The EMCA fields, HoldForManifest and EELPFC are
            // copied from their buffers without checks.
            sb.i("LabelDate", this.GetShipDate());
            sb.i("EMCAAccount", GetEmcaAccount());
            sb.i("EMCAPassword", GetEmcaPassword());
            sb.i("HoldForManifest", GetHoldForManifest());
            sb.i("EELPFC", this.GetEelPfc());

            if (type != 83)
                sb.i("CommercialPrice", CommercialPrice ? "true" : "false");
            else {
                // Container type. Only required for First Class Intl.
                sb.i("Container", this.GetContainerName(pi.YQ()));
            }

            // WriteDimensions adds the package dimensions as the last child, just before the root
            // element is closed.
            this.WriteDimensions(pi, sb);

            sb.C(request.k());
        }

        // Displays the contents listing.
        public void AppendShippingContents(XmlWriter sb)
        {
            // Always passes andValue true. CN22 calls AppendShippingContentsList directly to pass
            // false.
            AppendShippingContentsList(sb, true);
        }

        public void AppendShippingContentsList(XmlWriter sb, bool andValue)
        {
            // When commodities.r() is not positive, an empty ShippingContents element is written,
            // so the request still carries the element. Otherwise there is one ItemDetail per
            // commodity, with net weight from jB() split into pounds and ounces and the country
            // turned into a name.
            if (this.commodities.r() > 0) {
                sb.k("<ShippingContents>\r\n");

                for (int i = 0; i < this.commodities.r(); i++) {
                    Commodity item = (Commodity)(this.commodities.C(i));

                    sb.k("<ItemDetail>\r\n");
                    sb.e("Description", item.y());
                    sb.N("Quantity", item.jc());
                    sb.e("Value", item.jH());
                    sb.N("NetPounds", GetWeightPounds(item.jB()));
                    sb.N("NetOunces", GetWeightOunces(item.jB()));
                    sb.e("HSTariffNumber", item.E(), andValue);
                    sb.e("CountryOfOrigin", GetCountryName(item.d()), andValue);
                    sb.k("</ItemDetail>\r\n");
                }

                sb.k("</ShippingContents>\r\n");
            } else
                sb.k("<ShippingContents/>\r\n");
        }

        // Writes the Customs section of a Stamps.com request
        // @param requestBuilder Stamps.com request being constructed
        public void AppendCustomsLines(XmlWriter requestBuilder)
        {
            // Builds the Customs element for CreateStampsIndicium. OtherDescribe is added for
            // contents type 4, and CustomsLines is left out entirely when commodities.r() is not
            // positive, unlike the other builders, which write an empty element.
            requestBuilder.R("Customs");

            requestBuilder.i("ContentType", this.GetContentsTypeName(GetContentsType()));
            requestBuilder.e("Comments", comments.k(), false);

            requestBuilder.e("LicenseNumber", licenseNumber.k(), false);
            requestBuilder.e("CertificateNumber", certificateNumber.k(), false);
            requestBuilder.e("InvoiceNumber", invoiceNumber.k(), false);

            // Split the OtherContent tag out ContentType is 'Other'.
            if (GetContentsType() == 4)
                requestBuilder.i("OtherDescribe", GetContentTypeOther());

            if (this.commodities.r() > 0) {
                requestBuilder.R("CustomsLines");

                for (int i = 0; i < commodities.r(); i++) {
                    Commodity item = (Commodity)(this.commodities.C(i));

                    requestBuilder.R("CustomsLine");
                    requestBuilder.e("Description", item.y());
                    requestBuilder.N("Quantity", item.jc());
                    // Value is written through sb.i here, while Description and the weights go
                    // through sb.e and sb.N. The weights pass false as the optional marker.
                    requestBuilder.i("Value", item.jH());
                    requestBuilder.N("WeightLb", GetWeightPounds(item.jB()), false);
                    requestBuilder.N("WeightOz", GetWeightOunces(item.jB()), false);
                    requestBuilder.C("CustomsLine");
                }

                requestBuilder.C("CustomsLines");
            }

            requestBuilder.C("Customs");
        }

        public override void OnAfterCall()
        {
            // Runs after a response: it reads postage, then either label pages or customs-form
            // images, under a base path built from '/' and Response.wv(), saves them, and calls
            // base.OnAfterCall last.
            TextBuffer postageKey = new TextBuffer();
            Package pi = (Package)(Packages.C(0));

            this.Response.jt("/");
            postageKey.J('/');
            postageKey.k(this.Response.wv());
            // Postage is stored on the first package before any image handling, whatever kind of
            // answer came back.
            pi.an(this.GetValueOrDefault(postageKey.k(), "/Postage"));
            this.Response.jt("/");
            pi.Ka();

            // A LabelImage answer is treated as a label. CN22V2FormImage or CP72V3Page1Image mark
            // a customs-form answer. A response with none of these only updates the postage.
            if (this.Response.jK("LabelImage"))
            {
                TextBuffer qga = new TextBuffer();
                pi.az(this.GetValueOrDefault(postageKey.k(), "/BarcodeNumber"));
                qga.V(this.GetValueOrDefault(postageKey.k(), "/LabelImage"));
                pi.aJ(qga.k());
                qga.P();

                int count = 0;
                if (qga.Q() > 0)
                {
                    int pageCount;
                    // The page count is found by probing Page6Image down to Page2Image and
                    // stopping at the first whose R() is positive. If only Page3Image is present,
                    // count is 3 and pages 2 and 3 are saved. If none is present, the loop ends at
                    // 1 and no extra pages are saved.
                    for (pageCount = 6; pageCount > 1; pageCount--)
                    {
                        string pageImageKey = "/Page" + pageCount + "Image";
                        if (((IConfigurable)this).R(GetValueOrDefault(postageKey.k(), pageImageKey)) > 0)
                            break;
                    }

                    count = pageCount;
                }

                // Save the label pages when a label file name is set.
                if (((IConfigurable)this).R(pi.Ym()) > 0)
                {
                    TextBuffer name = new TextBuffer();
                    TextBuffer ext = new TextBuffer();
                    TextBuffer fileName = new TextBuffer();

                    name.V(pi.Ym());
                    int pos = name.z(".");
                    if (pos != -1)
                    {
                        ext.V(name.k().Substring(pos));
                        name.iV(pos);
                    }

                    this.SaveImageFile(pi.Ym(), qga);

                    for (int i = 2; i <= count; i++) {
                        TextBuffer itag = new TextBuffer();
                        fileName.V(name.k());
                        fileName.k(".page");
                        fileName.l(i);
                        fileName.k(ext.k());

                        itag.V("/Page"); itag.l(i); itag.k("Image");
                        qga.V(GetValueOrDefault(postageKey.k(), itag.k()));
                        pi.aJ(qga.k());
                        qga.P();

                        this.SaveImageFile(fileName.k(), qga);
                    }
                }
            }
            else if (this.Response.jK("CN22V2FormImage") || this.Response.jK("CP72V3Page1Image"))
            {
                // For a customs-form answer, the CN22 image and all five CP72 page images are read
                // and passed to pi.aJ. Whether the CN22 image has a positive Q() decides which
                // instructions image is kept and whether one file or five page files are saved.
                TextBuffer cn22Image = new TextBuffer();
                TextBuffer cp72Image1 = new TextBuffer(), cp72Image2 = new TextBuffer(), cp72Image3 = new TextBuffer(), cp72Image4 = new TextBuffer(), cp72Image5 = new TextBuffer();

                cn22Image.V(this.GetValueOrDefault(postageKey.k(), "/CN22V2FormImage"));
                pi.aJ(cn22Image.k());
                cn22Image.P();

                if (cn22Image.Q() > 0)
                {
                    this.instructionsImage.V(this.GetValueOrDefault(postageKey.k(), "/CN22V2InstructionsImage"));
                    this.instructionsImage.P();
                }
                else
                {
                    this.instructionsImage.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3InstructionsImage"));
                    this.instructionsImage.P();
                }

                cp72Image1.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3Page1Image"));
                pi.aJ(cp72Image1.k());
                cp72Image1.P();
                cp72Image2.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3Page2Image"));
                pi.aJ(cp72Image2.k());
                cp72Image2.P();
                cp72Image3.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3Page3Image"));
                pi.aJ(cp72Image3.k());
                cp72Image3.P();
                cp72Image4.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3Page4Image"));
                pi.aJ(cp72Image4.k());
                cp72Image4.P();
                cp72Image5.V(this.GetValueOrDefault(postageKey.k(), "/CP72V3Page5Image"));
                pi.aJ(cp72Image5.k());
                cp72Image5.P();

                // Form images are saved only when labelFileName.Q() is positive. CN22 goes
                // straight to the label file name, while CP72 always writes five files, .page1 to
                // .page5, including pages that came back empty.
                if (this.labelFileName.Q() > 0)
                {
                    if (cn22Image.Q() != 0)
                        this.SaveImageFile(this.GetLabelFileName(), cn22Image);
                    else
                    {
                        TextBuffer name = new TextBuffer();
                        TextBuffer ext = new TextBuffer();
                        TextBuffer fileName = new TextBuffer();

                        name.V(this.GetLabelFileName());
                        int pos = name.z(".");
                        if (pos != -1)
                        {
                            ext.V(name.k().Substring(pos));
                            name.iV(pos);
                        }

                        for (int i = 1; i <= 5; i++)
                        {
                            fileName.V(name.k());
                            fileName.k(".page");
                            fileName.l(i);
                            fileName.k(ext.k());

                            switch (i)
                            {
                                case 1: this.SaveImageFile(fileName.k(), cp72Image1); break;
                                case 2: this.SaveImageFile(fileName.k(), cp72Image2); break;
                                case 3: this.SaveImageFile(fileName.k(), cp72Image3); break;
                                case 4: this.SaveImageFile(fileName.k(), cp72Image4); break;
                                case 5: this.SaveImageFile(fileName.k(), cp72Image5); break;
                            }
                        }
                    }
                }

                // The instructions image is saved under the output file name whether or not a
                // label file name was set.
                this.SaveImageFile(this.GetOutputFileName(), this.instructionsImage);
            }

            // The base handler runs after both branches and after the postage update.
            base.OnAfterCall();
        }

        public override void Reset()
        {
            // Restores defaults, using the validating setters where they exist. The values chosen
            // here (contents type 0, image layout 0, non-delivery option 0, customs form 1) must
            // stay inside those setters' ranges, or Reset throws. poZipCode, recipientTaxId, the
            // EMCA fields and holdForManifest are not touched.
            commodities.Clear();
            customsSigner.l();

            CheckResponseError("");
            ParseDouble("");
            SetReturnAddress3("");
            GetValue("");
            SetReturnAddress5("");
            this.SetServiceName("");
            SetReturnCountry("");
            SetSenderCompany("");
            SetComments("");
            SetContentsType(0);

            countryOfOrigin.l();

            labelFileName.l();

            instructionsImage.l();
            outputFilePath.l();

            deliveryType = 0;

            this.hsTariffNumber.l();

            SetImageLayout(0);
            SetInsuredNumber("");
            SetInvoiceNumber("");

            LabelSize = 0;

            LabelImageResolution = 0;

            LabelImageRotation = 0;

            SetLicenseNumber("");
            // Image type 3 is the default. Any type other than 0 makes CreateStampsIndicium ask
            // for ReturnImageData.
            this.SetImageType(3);
            ShowRatesFlag = true;

            SetNonDeliveryOption(0);

            SetContentTypeOther("");
            SetToReference("");

            recipientAddress3.l();

            this.recipientAddress4.l();
            recipientAddress5.l();
            recipientAddress6.l();
            recipientApoFpoZip.l();
            recipientApoFpoZip4.l();

            SetFromCustomsReference("");

            // Assigned directly rather than through SetInternationalService, so 82 (Express Mail
            // International) is the starting service without a check.
            internationalService = 82;

            sdrInsuredValue.l();
            eelPfc.l();

            standardizeAddress = false;
            useInsurance = true;

            SetCustomsFormType(1);

            // -1 selects the weight-based automatic mail class in RequestEndiciaLabel.
            apoFpoServiceType = -1;

            gxgFedexTrackingNumber.l();
            gxgUspsTrackingNumber.l();

            // base.Reset runs after this class's own fields have their defaults.
            base.Reset();
        }

        /// <summary>
        /// Maps image layout 0..3 to the ImageLayout text of BuildInternationalRequest. Other
        /// values give an empty string.
        /// </summary>
        private string GetImageLayoutName(int value)
        {
            switch (value) {
            case 0: return "ONEPERFILE";
            case 1: return "ALLINONEFILE";
            case 2: return "TRIMONEPERFILE";
            case 3: return "TRIMALLINONEFILE";
            default: return "";
            }
        }

        /// <summary>
        /// The same 0..7 index gives four vocabularies. Stamps.com uses words with spaces. The
        /// Endicia http branch uses mixed-case names, and its file branch upper-case ones. The USPS
        /// branch uses names where 3 is RETURN and 6 is HUMANITARIAN.
        /// </summary>
        private string GetContentsTypeName(int value)
        {
            if (PostageProvider == 2) { // Stamps.com
                switch (value)
                {
                    case 0: return "Commercial Sample";
                    case 1: return "Gift";
                    case 2: return "Document";
                    case 3: return "Returned Goods";
                    case 4: return "Other";
                    case 5: return "Merchandise";
                    case 6: return "Humanitarian Donation";
                    case 7: return "Dangerous Goods";
                    default: return "";
                }
            } else if (PostageProvider == 1) { // Endicia
                // Uses the same o(Connection.E(), "http", 4) test as PurchasePostage, so the names
                // match the request type that provider 1 builds.
                if (o(Connection.E(), "http", 4) == 0) {
                    switch (value) {
                    case 0: return "Sample";
                    case 1: return "Gift";
                    case 2: return "Documents";
                    case 3: return "ReturnedGoods";
                    case 4: return "Other";
                    case 5: return "Merchandise";
                    case 6: return "HumanitarianDonation";
                    case 7: return "DangerousGoods";
                    default: return "";
                    }
                } else {
                    switch (value) {
                    case 0: return "SAMPLE";
                    case 1: return "GIFT";
                    case 2: return "DOCUMENTS";
                    case 3: return "RETURNEDGOODS";
                    case 4: return "OTHER";
                    case 5: return "MERCHANDISE";
                    case 6: return "HUMANITARIANDONATION";
                    case 7: return "DANGEROUSGOODS";
                    default: return "";
                    }
                }
            } else { // USPS
                switch(value) {
                    case 0: return "SAMPLE";
                    case 1: return "GIFT";
                    case 2: return "DOCUMENTS";
                    case 3: return "RETURN";
                    case 4: return "OTHER";
                    case 5: return "MERCHANDISE";
                    case 6: return "HUMANITARIAN";
                    case 7: return "DANGEROUSGOODS";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// Maps package type codes from pi.YQ() to Container text. 0 and any unlisted code both
        /// give an empty Container.
        /// </summary>
        private string GetContainerName(int value)
        {
            switch (value) {
            case 0: return "";
            case 4: return "FLATRATEENV";
            case 5: return "LEGALFLATRATEENV";
            case 6: return "PADDEDFLATRATEENV";
            case 18: return "FLATRATEBOX";
            case 21: return "LGFLATRATEBOX";
            case 20: return "MDFLATRATEBOX";
            case 19: return "SMFLATRATEBOX";
            case 23: return "LGVIDEOBOX";
            case 22: return "DVDBOX";
            case 8: return "WINDOWFLATRATEENV";
            case 10: return "SMFLATRATEENV";
            case 7: return "GIFTCARDFLATRATEENV";
            case 26: return "RECTANGULAR";
            case 27: return "NONRECTANGULAR";
            case 31: return "VARIABLE";
            default: return "";
            }
        }

        /// <summary>
        /// The index matches the range SetNonDeliveryOption enforces: 0 Return, 1 Redirect, 2
        /// Abandon. Anything else gives an empty string.
        /// </summary>
        private string GetNonDeliveryOptionName(int value)
        {
            switch (value) {
            case 0: return "Return";
            case 1: return "Redirect";
            case 2: return "Abandon";
            default: return "";
            }
        }

        private string GetDeliveryTypeName(int value)
        {
            // 0 => "Airmail", 1 => "Surface"
            switch (value) {
            case 0: return "Airmail";
            case 1: return "Surface";
            default: return "";
            }
        }

        // Gets or sets configuration values by name
        protected internal override string GetRequestValue(FieldReader sender)
        {
            // Each named setting is both read and written here. When sender.r() is true the
            // current value is returned. Otherwise the value from sender.w() (or sender.e() or
            // sender.h() for numbers and booleans) is stored and the method falls through to the
            // empty string at the end. Unknown names go to the base class.
            if (sender.C("AltReturnAddress1"))
            {
                if (!sender.r())
                    CheckResponseError(sender.w());
                else
                    return GetRequestText();
            }
            else if (sender.C("AltReturnAddress2"))
            {
                if (!sender.r())
                    this.ParseDouble(sender.w());
                else
                    return GetReturnAddress22();
            }
            else if (sender.C("AltReturnAddress3"))
            {
                if (!sender.r())
                    this.SetReturnAddress3(sender.w());
                else
                    return this.GetReturnAddress3();
            }
            else if (sender.C("AltReturnAddress4"))
            {
                if (!sender.r())
                    GetValue(sender.w());
                else
                    return GetToAddress();
            }
            else if (sender.C("AltReturnAddress5"))
            {
                if (!sender.r())
                    SetReturnAddress5(sender.w());
                else
                    return GetCustomsForms();
            }
            else if (sender.C("AltReturnAddress6"))
            {
                if (!sender.r())
                    this.SetServiceName(sender.w());
                else
                    return GetPackages();
            }
            else if (sender.C("AltReturnCountry"))
            {
                if (!sender.r())
                    SetReturnCountry(sender.w());
                else
                    return GetCertifyEnabled();
            }
            else if (sender.C("OtherContents"))
            {
                if (!sender.r())
                    SetContentTypeOther(sender.w());
                else
                    return GetContentTypeOther();
            }
            else if (sender.C("HoldForManifest"))
            {
                if (!sender.r())
                    SetHoldForManifest(sender.w());
                else
                    return GetHoldForManifest();
            }
            else if (sender.C("SenderUrbanization"))
            {
                // SenderUrbanization is stored through the base setter, not in a field of this
                // class, and read back through GetSenderUrbanization.
                if (!sender.r())
                    base.SetSenderUrbanization(sender.w());
                else
                    return GetSenderUrbanization();
            }
            else if (sender.C("RecipientAddress3"))
            {
                if (!sender.r())
                    recipientAddress3.V(sender.w());
                else
                    return recipientAddress3.k();
            }
            else if (sender.C("POZipCode"))
            {
                if (!sender.r())
                    poZipCode.V(sender.w());
                else
                    return poZipCode.k();
            }
            else if (sender.C("RecipientAddress4"))
            {
                if (!sender.r())
                    this.recipientAddress4.V(sender.w());
                else
                    return this.recipientAddress4.k();
            }
            else if (sender.C("RecipientAddress5"))
            {
                if (!sender.r())
                    recipientAddress5.V(sender.w());
                else
                    return recipientAddress5.k();
            }
            else if (sender.C("RecipientAddress6"))
            {
                if (!sender.r())
                    recipientAddress6.V(sender.w());
                else
                    return recipientAddress6.k();
            }
            else if (sender.C("RecipientAPOFPOZip"))
            {
                if (!sender.r())
                    recipientApoFpoZip.V(sender.w());
                else
                    return recipientApoFpoZip.k();
            }
            else if (sender.C("CustomsSigner"))
            {
                if (!sender.r())
                    customsSigner.V(sender.w());
                else
                    return customsSigner.k();
            }
            else if (sender.C("EELPFC"))
            {
                if (!sender.r())
                    eelPfc.V(sender.w());
                else
                    return this.GetEelPfc();
            }
            else if (sender.C("CustomsFormType"))
            {
                // CustomsFormType goes through the validating setter, so 3 throws EngineException
                // 528. APOFPOServiceType below is stored with no check.
                if (!sender.r())
                    SetCustomsFormType(sender.e());
                else
                    return "" + this.GetCustomsFormType();
            }
            else if (sender.C("StandardizeAddress"))
            {
                // Boolean settings are read back as the text True or False.
                if (!sender.r())
                    this.standardizeAddress = sender.h();
                else
                    return standardizeAddress ? "True" : "False";
            }
            else if (sender.C("UseInsurance"))
            {
                if (!sender.r())
                    this.useInsurance = sender.h();
                else
                    return this.useInsurance ? "True" : "False";
            }
            else if (sender.C("RecipientAPOFPOZip4"))
            {
                if (!sender.r())
                    recipientApoFpoZip4.V(sender.w());
                else
                    return recipientApoFpoZip4.k();
            }
            else if (sender.C("APOFPOServiceType"))
            {
                if (!sender.r())
                    apoFpoServiceType = sender.e();
                else
                    return "" + apoFpoServiceType;
            }
            else if (sender.C("GXGFedexTrackingNumber"))
            {
                if (!sender.r())
                    this.gxgFedexTrackingNumber.V(sender.w());
                else
                    return gxgFedexTrackingNumber.k();
            }
            else if (sender.C("GXGUSPSTrackingNumber"))
            {
                if (!sender.r())
                    this.gxgUspsTrackingNumber.V(sender.w());
                else
                    return gxgUspsTrackingNumber.k();
            }
            else if (sender.C("RecipientTaxId"))
            {
                if (!sender.r())
                    recipientTaxId.V(sender.w());
                else
                    return recipientTaxId.k();
            }
            else if (sender.C("CommodityItemCode"))
            {
                // CommodityItemCode picks a commodity by the sender.t() index and casts it to
                // Commodity, both for setting through Lb and for reading through jd.
                if (!sender.r())
                    ((Commodity)(commodities.C(sender.t()))).Lb(sender.w());
                else
                    return ((Commodity)(this.commodities.C(sender.t()))).jd();
            }
            else
                return base.GetRequestValue(sender);
            // Reached after every successful set and after a few reads that fall through, so a set
            // always returns an empty string.
            return "";
        }
    }

}
