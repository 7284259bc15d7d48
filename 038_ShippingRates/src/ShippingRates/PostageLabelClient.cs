/*
 * Builds, sends and reads back postage-label, delivery and signature confirmation,
 * merchandise-return and carrier-pickup requests for several postage back ends. PostageProvider
 * picks the format. A value of 2 uses the SOAP CreateIndicium and CarrierPickup calls. A value of
 * 1 uses Endicia-style XML posted as a form, or a DAZzle file handed to SaveImageFile. Any other
 * value uses the USERID/PASSWORD XML sent through SendApiRequest. Setters and GetRequestValue fill
 * the private option fields, Reset restores their defaults, and ProcessPackages or
 * ProcessAllPackages sends each package to one label builder. Every builder reads its results
 * through GetValueOrDefault once its call returns, so those results must be taken before another
 * request runs.
 */
namespace ShippingRates {
	internal sealed class PostageLabelClient : IndiciumRequest {
		/// <summary>
		/// Sent as AddressServiceRequested ("True"/"False") in the delivery and signature
		/// confirmation requests; Reset clears it.
		/// </summary>
		private bool addressServiceRequested;
		/// <summary>
		/// Reset sets this to false and only the Endicia label request reads it, as AutomationRate.
		/// </summary>
		private bool automationRate;
		/// <summary>
		/// Reset makes this true; it is read and written through the "AllowBadAddress" field and
		/// sent as AllowNonCleansedDestAddr in the merchandise return request.
		/// </summary>
		private bool allowBadAddress;
		/// <summary>
		/// Sent as RMABarcode in the merchandise return request.
		/// </summary>
		private bool rmaBarcode;
		/// <summary>
		/// Written as StandardizeAddress only in the Express Mail request that is not the
		/// hold-for-pickup variant.
		/// </summary>
		private bool standardizeAddress;
		/// <summary>
		/// Adds ReplyPostage TRUE to an Endicia label only when labelType is 0 or 2, the service is
		/// not 70 and GetCustomsForms is false.
		/// </summary>
		private bool replyPostage;
		/// <summary>
		/// When true, the Endicia label sends an empty POZipCode plus PrintScanBasedPaymentLabel
		/// instead of poZipCode.
		/// </summary>
		private bool printScanBasedLabel;
		/// <summary>
		/// This and the next three counts become the four Package/Count blocks of the USPS pickup
		/// schedule and change requests; ParsePickupResponse zeroes all four and then refills them
		/// from the reply.
		/// </summary>
		private int expressMailCount;
		private int internationalCount;
		private int otherPackageCount;
		private int priorityMailCount;
		/// <summary>
		/// Endicia label type: 0 writes "Default", 1 "CertifiedMail" and also turns on
		/// CertifiedMail in Services, 2 "DestinationConfirm"; any other value leaves the LabelType
		/// attribute empty. Set only through the "EndiciaLabelType" field.
		/// </summary>
		private int labelType;
		/// <summary>
		/// Pickup location code; SetPackageLocation keeps it within 0 to 9, and 0 maps to an empty
		/// name in every name table.
		/// </summary>
		private int packageLocation;
		/// <summary>
		/// Reset makes this 72; SetServiceType admits 70 to 81 except 77 and 78, and the label
		/// builders branch on 70, 79 and 81.
		/// </summary>
		private int serviceType;
		/// <summary>
		/// Sent as EstimatedWeight in the USPS pickup requests and as TotalWeightOfPackagesLbs in
		/// the SOAP pickup.
		/// </summary>
		private int estimatedWeight;
		/// <summary>
		/// Supplies the PDUPOBox, PDUCity, PDUState and ZIP fields of the merchandise return
		/// request.
		/// </summary>
		private AddressData pduAddress = new AddressData();
		/// <summary>
		/// Supplies the PermitIssuingPO city, state and ZIP of the merchandise return request.
		/// </summary>
		private AddressData permitAddress = new AddressData();
		/// <summary>
		/// Filled from CarrierRoute in pickup replies and exposed through the "CarrierRoute" field.
		/// </summary>
		private TextBuffer carrierRoute = new TextBuffer();
		/// <summary>
		/// This account and the password below are sent as EMCAAccount and EMCAPassword in the
		/// Express Mail request.
		/// </summary>
		private TextBuffer emcaAccount = new TextBuffer();
		private TextBuffer emcaPassword = new TextBuffer();
		/// <summary>
		/// Sent as FacilityID only in the hold-for-pickup Express Mail request.
		/// </summary>
		protected internal TextBuffer facilityId = new TextBuffer();
		/// <summary>
		/// Filled from /InsuranceCost after a merchandise return; nothing in this class sends it.
		/// </summary>
		private TextBuffer insuranceCost = new TextBuffer();
		/// <summary>
		/// Sent as PermitNumber in the merchandise return request.
		/// </summary>
		private TextBuffer permitNumber = new TextBuffer();
		/// <summary>
		/// Filled from /Zone after a merchandise return.
		/// </summary>
		private TextBuffer zone = new TextBuffer();
		/// <summary>
		/// Sent as POZipCode in the Endicia label unless printScanBasedLabel is set.
		/// </summary>
		private TextBuffer poZipCode = new TextBuffer();
		private TextBuffer rmaNumber = new TextBuffer();
		/// <summary>
		/// Sent as Extension or PhoneExt in pickup requests and refilled from pickup replies.
		/// </summary>
		private TextBuffer phoneExtension = new TextBuffer();
		/// <summary>
		/// Sent with pickup requests; the SOAP pickup adds it only when packageLocation is 9.
		/// </summary>
		private TextBuffer specialInstructions = new TextBuffer();

		/// <summary>
		/// Runs Reset so every option starts at its default; an EngineException thrown by Reset is
		/// caught so construction still completes.
		/// </summary>
		public PostageLabelClient(object owner, object context) : base(owner, context) {
			try {
				// Reset calls base.Reset first, so base defaults are in place before this class
				// sets its own.
				Reset();
			} catch (EngineException) {
				// So error doesn't display
			}
		}

		/// <summary>
		/// Returns the PDU address object itself, so changes to it show up in the next merchandise
		/// return request.
		/// </summary>
		public AddressData GetMatches() {
			return pduAddress;
		}

		public void SetPduAddress(AddressData address) {
			pduAddress = address;
		}

		/// <summary>
		/// Returns the permit address object used by the merchandise return request.
		/// </summary>
		public AddressData HasCertifiedMailFlag() {
			return permitAddress;
		}

		public void SetPermitAddress(AddressData address) {
			permitAddress = address;
		}

		public bool IsAddressServiceRequested() {
			return addressServiceRequested;
		}

		/// <summary>
		/// Reads /Postnet from the latest response with an empty root path.
		/// </summary>
		public string GetCurrentPostages() {
			return this.GetValueOrDefault("", "/Postnet");
		}

		/// <summary>
		/// Returns the Express Mail pickup count.
		/// </summary>
		public int GetToAddressText() {
			return this.expressMailCount;
		}

		/// <summary>
		/// Returns the International pickup count.
		/// </summary>
		public int HasDeclaredValueFlag() {
			return internationalCount;
		}

		/// <summary>
		/// Returns the OtherPackages pickup count.
		/// </summary>
		public int GetRequestText() {
			return otherPackageCount;
		}

		/// <summary>
		/// Returns the Priority Mail pickup count.
		/// </summary>
		public int GetResponseXml() {
			return priorityMailCount;
		}

		public string GetEmcaAccount() {
			return emcaAccount.k();
		}

		public string GetEmcaPassword() {
			return emcaPassword.k();
		}

		public string GetInsuranceCost() {
			return insuranceCost.k();
		}

		public int GetPackageLocation() {
			return packageLocation;
		}

		public string GetPermitNumber() {
			return permitNumber.k();
		}

		public string GetZone() {
			return zone.k();
		}

		/// <summary>
		/// Reads /GetPostnet from the latest response; the "Postnet" field in GetRequestValue
		/// returns this value.
		/// </summary>
		public string GetPostnetResponse() {
			return this.GetValueOrDefault("", "/GetPostnet");
		}

		public bool IsRmaBarcodeEnabled() {
			return rmaBarcode;
		}

		public string GetRmaNumber() {
			return rmaNumber.k();
		}

		public int GetServiceType() {
			return serviceType;
		}

		public bool IsStandardizeAddress() {
			return standardizeAddress;
		}

		public int GetEstimatedWeight() {
			return estimatedWeight;
		}

		public void SetAddressServiceRequested(bool value) {
			addressServiceRequested = value;
		}

		public void SetExpressMailCount(int count) {
			this.expressMailCount = count;
		}

		public void SetInternationalCount(int count) {
			internationalCount = count;
		}

		public void SetOtherPackageCount(int count) {
			otherPackageCount = count;
		}

		public void SetPriorityMailCount(int count) {
			priorityMailCount = count;
		}

		public void SetEmcaAccount(string value) {
			emcaAccount.V(value);
		}

		public void SetEmcaPassword(string value) {
			emcaPassword.V(value);
		}

		public void SetPackageLocation(int location) {
			// Accepts 0 to 9 only: 0 and 9 pass, while -1 or 10 throw error 432 and
			// packageLocation keeps its old value.
			if (!(location < 0 ? false : location < 10)) {
				throw new EngineException(432, "Invalid Package Location. Please see help files for more information.");
			}

			packageLocation = location;
		}

		public void SetPermitNumber(string value) {
			permitNumber.V(value);
		}

		public void SetRmaBarcodeEnabled(bool value) {
			rmaBarcode = value;
		}

		public void SetRmaNumber(string value) {
			rmaNumber.V(value);
		}

		public void SetServiceType(int type) {
			// Passes only 70 to 81 without 77 and 78. For 77 the range test fails and the method
			// throws; for 78 the range test passes but the type==78 test throws; for 75 both tests
			// pass and the value is stored; 69 or 82 throw error 528.
			if (!(!(type >= 70 && type <= 81 && type != 77) ? false : !(type == 78))) {
				throw new EngineException(528, "Invalid Service Type.");
			}

			serviceType = type;
		}

		public void SetStandardizeAddress(bool value) {
			standardizeAddress = value;
		}

		public void SetEstimatedWeight(int weight) {
			estimatedWeight = weight;
		}

		/// <summary>
		/// Builds one V4 delivery or signature confirmation request for the package at index, with
		/// requestName as the root element and apiName as the API called. It only sends the
		/// request; the calling label method reads the reply.
		/// </summary>
		private void SendConfirmationRequest(string requestName, string apiName, int index) {
			XmlWriter request = new XmlWriter();
			Package package = (Package) Packages.C(index);
			package.ac("");
			SetImageData("");
			package.az("");
			// The opening tag is written by hand so the USERID and PASSWORD attributes from
			// Connection sit on the root element; request.C(requestName) at the end closes it with
			// the same name.
			request.k("<");
			request.k(requestName);
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">\r\n");
			request.e("Option", ServiceName.k(), true);
			request.e("ImageParameters", TrackingText.k(), true);
			request.e("FromName", base.AlternateName.o(), true);
			request.e("FromFirm", base.AlternateName.k(), true);
			request.e("FromAddress1", base.AlternateAddress.v(), true);
			request.e("FromAddress2", base.AlternateAddress.k(), true);
			request.e("FromCity", base.AlternateAddress.J(), true);
			request.e("FromState", base.AlternateAddress.R(), true);
			request.e("FromZip5", base.AlternateAddress.y(), true);
			request.e("FromZip4", base.AlternateAddress.Z(), true);
			request.e("ToName", ToName.o(), true);
			request.e("ToFirm", ToName.k(), true);
			request.e("ToAddress1", ToAddress.v(), true);
			request.e("ToAddress2", ToAddress.k(), true);
			request.e("ToCity", ToAddress.J(), true);
			request.e("ToState", ToAddress.R(), true);
			request.e("ToZip5", ToAddress.y(), true);
			request.e("ToZip4", ToAddress.Z(), true);
			// Weight is sent only in ounces, taken from GetTotalOunces of the package weight.
			request.N("WeightInOunces", GetTotalOunces(package.FX()), true);
			// GetServiceTypeName gives an empty name here for 70 and 79 to 81, since it returns
			// names for them only when PostageProvider is 1.
			request.e("ServiceType", GetServiceTypeName(serviceType), true);
			// WaiverOfSignature is always sent as an empty element.
			request.k("<WaiverOfSignature></WaiverOfSignature>\r\n");
			request.i("SeparateReceiptPage", UrbanizationFlag ? "True" : "False");
			// The POZipCode value comes from ToCountry.
			request.e("POZipCode", ToCountry.k(), true);
			request.e("ImageType", GetImageFormatName(ImageType), true);
			request.e("LabelDate", base.ShipDate.k(), true);
			request.e("CustomerRefNo", Reference.k(), true);
			request.i("AddressServiceRequested", addressServiceRequested ? "True" : "False");
			// Sender entries (Lu 2) and recipient entries (Lu 1) each add a name and email pair in
			// list order, and entries with any other Lu value add nothing. Two sender entries
			// therefore write SenderName twice.
			for (int i = 0; i < PendingPackages.r(); i++) {
				NotificationRecipient recipient = (NotificationRecipient) PendingPackages.C(i);
				if (recipient.Lu() == 2) {
					request.i("SenderName", recipient.C());
					request.i("SenderEMail", recipient.o());
				} else if (recipient.Lu() == 1) {
					request.i("RecipientName", recipient.C());
					request.i("RecipientEMail", recipient.o());
				}
			}

			request.i("Container", this.GetPackageTypeName(package.YQ()));
			this.WriteDimensions(package, request);
			request.i("CommercialPrice", CommercialPrice ? "true" : "false");
			request.C(requestName);
			SendApiRequest(request.k(), apiName);
		}

		/// <summary>
		/// Builds the shorter V3 PIC request, which carries only the origin and destination ZIP5,
		/// service, date, reference and notifications. It names no package, and the callers read
		/// the confirmation number into package 0.
		/// </summary>
		private void SendPicRequest(string requestName, string apiName) {
			XmlWriter request = new XmlWriter();
			SetImageData("");
			request.k("<");
			request.k(requestName);
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">\r\n");
			request.e("FromZip5", base.AlternateAddress.y(), true);
			request.e("ToZip5", ToAddress.y(), true);
			request.e("ServiceType", GetServiceTypeName(GetServiceType()), true);
			request.k("<WaiverOfSignature></WaiverOfSignature>\r\n");
			request.e("POZipCode", ToCountry.k(), true);
			request.e("LabelDate", base.ShipDate.k(), true);
			request.e("CustomerRefNo", Reference.k(), true);
			for (int i = 0; i < PendingPackages.r(); i++) {
				NotificationRecipient recipient = (NotificationRecipient) PendingPackages.C(i);
				if (recipient.Lu() == 2) {
					request.i("SenderName", recipient.C());
					request.i("SenderEMail", recipient.o());
				} else if (recipient.Lu() == 1) {
					request.i("RecipientName", recipient.C());
					request.i("RecipientEMail", recipient.o());
				}
			}

			request.C(requestName);
			SendApiRequest(request.k(), apiName);
		}

		/// <summary>
		/// Chooses the certify or standard V4 delivery confirmation API, sends the request, then
		/// stores the receipt as image data, the number and label on the package, and saves the
		/// label image.
		/// </summary>
		private void CreateDeliveryConfirmationLabel(int index) {
			if (((StampsClient) this).GetCertifyEnabled()) {
				SendConfirmationRequest("DelivConfirmCertifyV4.0Request", "DelivConfirmCertifyV4", index);
			} else {
				SendConfirmationRequest("DeliveryConfirmationV4.0Request", "DeliveryConfirmationV4", index);
			}

			// Response results are read relative to a root path made of "/" followed by the name
			// Response gives after moving to "/", so the paths below work for both the certify and
			// standard reply roots.
			TextBuffer root = new TextBuffer();
			Package package = (Package) Packages.C(index);
			((StampsClient) this).Response.jt("/");
			root.J('/');
			root.k(((StampsClient) this).Response.wv());
			SetImageData(this.GetValueOrDefault(root.k(), "/DeliveryConfirmationReceipt"));
			package.az(this.GetValueOrDefault(root.k(), "/DeliveryConfirmationNumber"));
			string label = this.GetValueOrDefault(root.k(), "/DeliveryConfirmationLabel");
			package.ac(label);
			// The label image is saved only after the package has its new label value, because
			// SaveImageFile is given package fields.
			SaveImageFile(package.Ym(), package.e);
		}

		/// <summary>
		/// Sends a PIC request and stores the returned DeliveryConfirmationNumber on package 0,
		/// whatever package was used before.
		/// </summary>
		private void GetDeliveryConfirmationNumber() {
			if (((StampsClient) this).GetCertifyEnabled()) {
				SendPicRequest("DeliveryConfirmPICCertifyV3.0Request", "DeliveryConfirmPICCertifyV3");
			} else {
				SendPicRequest("DeliveryConfirmationPICV3.0Request", "DeliveryConfirmationPICV3");
			}

			TextBuffer root = new TextBuffer();
			Package package = (Package) Packages.C(0);
			((StampsClient) this).Response.jt("/");
			root.J('/');
			root.k(((StampsClient) this).Response.wv());
			package.az(this.GetValueOrDefault(root.k(), "/DeliveryConfirmationNumber"));
		}

		/// <summary>
		/// Works like CreateDeliveryConfirmationLabel but uses the signature confirmation APIs and
		/// their SignatureConfirmation reply names.
		/// </summary>
		private void CreateSignatureConfirmationLabel(int index) {
			if (((StampsClient) this).GetCertifyEnabled()) {
				SendConfirmationRequest("SigConfirmCertifyV4.0Request", "SignatureConfirmationCertifyV4", index);
			} else {
				SendConfirmationRequest("SignatureConfirmationV4.0Request", "SignatureConfirmationV4", index);
			}

			TextBuffer root = new TextBuffer();
			Package package = (Package) Packages.C(index);
			((StampsClient) this).Response.jt("/");
			root.J('/');
			root.k(((StampsClient) this).Response.wv());
			// Receipt Label
			SetImageData(this.GetValueOrDefault(root.k(), "/SignatureConfirmationReceipt"));
			// Confirmation Number
			package.az(this.GetValueOrDefault(root.k(), "/SignatureConfirmationNumber"));
			// Confirm Label
			string label = this.GetValueOrDefault(root.k(), "/SignatureConfirmationLabel");
			package.ac(label);
			SaveImageFile(package.Ym(), package.e);
		}

		/// <summary>
		/// Signature counterpart of GetDeliveryConfirmationNumber, always writing into package 0.
		/// </summary>
		private void GetSignatureConfirmationNumber() {
			if (((StampsClient) this).GetCertifyEnabled()) {
				SendPicRequest("SignatureConfirmPICCertifyV3.0Request", "SignatureConfirmPICCertifyV3");
			} else {
				SendPicRequest("SignatureConfirmationPICV3.0Request", "SignatureConfirmationPICV3");
			}

			TextBuffer root = new TextBuffer();
			Package package = (Package) Packages.C(0);
			((StampsClient) this).Response.jt("/");
			root.J('/');
			root.k(((StampsClient) this).Response.wv());
			// Confirmation Number
			package.az(this.GetValueOrDefault(root.k(), "/SignatureConfirmationNumber"));
		}

		/// <summary>
		/// Builds an Express Mail label request in one of four forms, picked by HasExpressFlag
		/// (hold for pickup) and GetCertifyEnabled. After the call it reads the receipt,
		/// confirmation number and label from the matching EM or EMHFP reply names and saves the
		/// label image.
		/// </summary>
		private void CreateExpressMailLabel(int index) {
			XmlWriter request = new XmlWriter();
			Package package = (Package) Packages.C(index);
			TextBuffer requestName = new TextBuffer();
			string apiName = "";
			// With HasExpressFlag set, the HoldForPickupExpress APIs are used; otherwise the
			// ExpressMailLabel APIs are used. Certify mode adds the Certify variant in both cases.
			if (((StampsClient) this).HasExpressFlag()) {
				if (((StampsClient) this).GetCertifyEnabled()) {
					requestName.V("HoldForPickupExpressCertifyRequest");
					apiName = "HoldForPickupExpressCertify";
				} else {
					requestName.V("HoldForPickupExpressRequest");
					apiName = "HoldForPickupExpress";
				}
			} else {
				if (((StampsClient) this).GetCertifyEnabled()) {
					requestName.V("ExpressMailLabelCertifyRequest");
					apiName = "ExpressMailLabelCertify";
				} else {
					requestName.V("ExpressMailLabelRequest");
					apiName = "ExpressMailLabel";
				}
			}

			package.ac("");
			SetImageData("");
			package.az("");
			request.k("<");
			request.k(requestName.k());
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">\r\n");
			request.e("Option", ServiceName.k(), true);
			// Revision is fixed at 2 for every Express Mail variant.
			request.i("Revision", "2");
			request.e("EMCAAccount", emcaAccount.k(), true);
			request.e("EMCAPassword", emcaPassword.k(), true);
			request.e("ImageParameters", TrackingText.k(), true);
			// From Address
			request.e("FromFirstName", base.AlternateName.E(), true);
			request.e("FromLastName", base.AlternateName.y(), true);
			request.e("FromFirm", base.AlternateName.k(), true);
			request.e("FromAddress1", base.AlternateAddress.v(), true);
			request.e("FromAddress2", base.AlternateAddress.k(), true);
			request.e("FromCity", base.AlternateAddress.J(), true);
			request.e("FromState", base.AlternateAddress.R(), true);
			request.e("FromZip5", base.AlternateAddress.y(), true);
			request.e("FromZip4", base.AlternateAddress.Z(), true);
			request.e("FromPhone", base.AlternateName.P(), true);
			// Hold for pickup waives both contact preferences and places POZipCode straight after
			// the sender fields. The plain label sends POZipCode later, after SeparateReceiptPage.
			if (((StampsClient) this).HasExpressFlag()) {
				request.i("FromContactPreference", "WAIVED");
				request.e("FromContactMessaging", "", true);
				request.e("POZipCode", ToCountry.k(), true);
			}

			// To Address
			request.e("ToFirstName", ToName.E(), true);
			request.e("ToLastName", ToName.y(), true);
			request.e("ToFirm", ToName.k(), true);
			request.e("ToAddress1", ToAddress.v(), true);
			request.e("ToAddress2", ToAddress.k(), true);
			request.e("ToCity", ToAddress.J(), true);
			request.e("ToState", ToAddress.R(), true);
			request.e("ToZip5", ToAddress.y(), true);
			request.e("ToZip4", ToAddress.Z(), true);
			// The plain label sends the recipient phone, while hold for pickup sends waived
			// contact preference and the FacilityID instead.
			if (!((StampsClient) this).HasExpressFlag()) {
				request.e("ToPhone", ToName.P(), true);
			} else {
				request.i("ToContactPreference", "WAIVED");
				request.e("ToContactMessaging", "", true);
				request.i("FacilityID", facilityId.k());
			}

			request.N("WeightInOunces", GetTotalOunces(package.FX()), true);
			// These four options go only into the plain Express label; WaiverOfSignature is TRUE
			// only when the package's FO value is 4.
			if (!((StampsClient) this).HasExpressFlag()) {
				request.i("SundayHolidayDelivery", ((StampsClient) this).HasCertifiedMailFlag() ? "TRUE" : "FALSE");
				request.i("StandardizeAddress", standardizeAddress ? "TRUE" : "FALSE");
				request.i("WaiverOfSignature", package.FO() == 4 ? "TRUE" : "FALSE");
				request.i("NoWeekend", ((StampsClient) this).HasRegisteredMailFlag() ? "TRUE" : "FALSE");
			}

			// SeparateReceiptPage follows IsUrbanized here, while the confirmation requests use
			// UrbanizationFlag.
			request.i("SeparateReceiptPage", IsUrbanized() ? "True" : "False");
			if (!((StampsClient) this).HasExpressFlag()) {
				request.e("POZipCode", ToCountry.k(), true);
			}

			request.i("ImageType", GetImageFormatName(this.GetImageType()));
			request.e("LabelDate", base.ShipDate.k(), true);
			request.e("CustomerRefNo", Reference.k(), true);
			// Delivery notifications
			for (int i = 0; i < PendingPackages.r(); i++) {
				NotificationRecipient recipient = (NotificationRecipient) PendingPackages.C(i);
				if (recipient.Lu() == 2) {
					request.i("SenderName", recipient.C());
					request.i("SenderEMail", recipient.o());
				} else {
					if (recipient.Lu() == 1) {
						request.i("RecipientName", recipient.C());
						request.i("RecipientEMail", recipient.o());
					}
				}
			}

			request.i("Container", this.GetPackageTypeName(package.YQ()));
			// Size comes from the package's FY code, and Width, Length and Height are flagged true
			// only when FY is 1.
			request.e("Size", GetSizeCode(package.FY()), true);
			request.e("Width", package.FJ(), package.FY() == 1);
			request.e("Length", package.YI(), package.FY() == 1);
			request.e("Height", package.Yg(), package.FY() == 1);
			// Handle Girth generation
			TextBuffer girth = new TextBuffer();
			girth.V(package.YY());
			if (girth.Q() > 0) {
				// The Girth flag is true only when FY is 1 and the package type YQ is 27.
				request.B("Girth", girth, package.FY() == 1 && package.YQ() == 27);
			} else {
				// Calculation for girth
				double girthValue = 2 * this.ParseDouble(package.FJ()) + 2 * this.ParseDouble(package.Yg());
				girth.l();
				girth.E(girthValue);
				request.B("Girth", girth, package.FY() == 1 && package.YQ() == 27);
			}

			// The closing tag uses requestName before that buffer is reused below as the reply
			// root path.
			request.C(requestName.k());
			SendApiRequest(request.k(), apiName);
			((StampsClient) this).Response.jt("/");
			// requestName now becomes "/" plus the reply's root name, so the EM or EMHFP paths
			// below are read under whichever root came back.
			requestName.V("/");
			requestName.k(((StampsClient) this).Response.wv());
			string label = "";
			if (!((StampsClient) this).HasExpressFlag()) {
				// Receipt Label
				SetImageData(this.GetValueOrDefault(requestName.k(), "/EMReceipt"));
				// Tracking Number
				package.az(this.GetValueOrDefault(requestName.k(), "/EMConfirmationNumber"));
				// EM Label
				label = this.GetValueOrDefault(requestName.k(), "/EMLabel");
			} else {
				// Receipt Label
				SetImageData(this.GetValueOrDefault(requestName.k(), "/EMHFPReceipt"));
				// Tracking Number
				package.az(this.GetValueOrDefault(requestName.k(), "/EMHFPConfirmationNumber"));
				// EM Label
				label = this.GetValueOrDefault(requestName.k(), "/EMHFPLabel");
			}

			package.ac(label);
			SaveImageFile(package.Ym(), package.e);
		}

		/// <summary>
		/// Builds the merchandise return request for package 0 only, even when reached from
		/// CreateUspsLabel with another index. The sender becomes the customer, ToName and
		/// ToAddress the retailer, and the permit and PDU addresses come from their own fields.
		/// </summary>
		public void RequestMerchandiseReturn() {
			XmlWriter request = new XmlWriter();
			Package package = (Package) Packages.C(0);
			TextBuffer requestName = new TextBuffer();
			string apiName = "";
			if (((StampsClient) this).GetCertifyEnabled()) {
				requestName.V("EMRSV4.0CertifyRequest");
				apiName = "MerchReturnCertifyV4";
			} else {
				requestName.V("EMRSV4.0Request");
				apiName = "MerchandiseReturnV4";
			}

			package.ac("");
			SetImageData("");
			package.az("");
			request.k("<");
			request.k(requestName.k());
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">\r\n");
			// Option is always LEFTWINDOW, unlike the other USPS requests, which send ServiceName.
			request.e("Option", "LEFTWINDOW", true);
			// Customer Information
			request.e("CustomerName", base.AlternateName.o(), true);
			request.e("CustomerAddress1", base.AlternateAddress.v(), true);
			request.e("CustomerAddress2", base.AlternateAddress.k(), true);
			request.e("CustomerCity", base.AlternateAddress.J(), true);
			request.e("CustomerState", base.AlternateAddress.R(), true);
			request.e("CustomerZip5", base.AlternateAddress.y(), true);
			request.e("CustomerZip4", base.AlternateAddress.Z(), true);
			// Retailer Information
			if (((IConfigurable) this).R(ToName.o()) > 0) {
				request.e("RetailerName", ToName.o(), true);
			} else {
				request.e("RetailerName", ToName.k(), true);
			}

			request.e("RetailerAddress", ToAddress.k(), true);
			request.e("PermitNumber", permitNumber.k(), true);
			request.e("PermitIssuingPOCity", permitAddress.J(), true);
			request.e("PermitIssuingPOState", permitAddress.R(), true);
			// The permit issuing ZIP is taken with s(), while the PDU ZIP uses the separate ZIP5
			// and ZIP4 parts.
			request.e("PermitIssuingPOZip5", permitAddress.s(), true);
			request.e("PDUPOBox", pduAddress.k(), true);
			request.e("PDUCity", pduAddress.J(), true);
			request.e("PDUState", pduAddress.R(), true);
			request.e("PDUZip5", pduAddress.y(), true);
			request.e("PDUZip4", pduAddress.Z(), true);
			request.e("ServiceType", GetServiceTypeName(GetServiceType()), true);
			// DeliveryConfirmation follows GetFirmName, the same test CreateUspsLabel uses to pick
			// delivery confirmation.
			request.i("DeliveryConfirmation", GetFirmName() ? "True" : "False");
			request.e("InsuranceValue", package.YX(), true);
			// Both WeightInPounds and WeightInOunces are derived from the same package weight,
			// through GetWeightPounds and GetTotalOunces.
			request.N("WeightInPounds", GetWeightPounds(package.FX()), true);
			request.N("WeightInOunces", GetTotalOunces(package.FX()), true);
			request.e("RMA", rmaNumber.k(), true);
			// RMAPICFlag is always sent as False.
			request.e("RMAPICFlag", "False", true);
			request.e("ImageType", GetImageFormatName(ImageType), true);
			for (int i = 0; i < PendingPackages.r(); i++) {
				NotificationRecipient recipient = (NotificationRecipient) PendingPackages.C(i);
				if (recipient.Lu() == 2) {
					request.i("SenderName", recipient.C());
					request.i("SenderEMail", recipient.o());
				} else if (recipient.Lu() == 1) {
					request.i("RecipientName", recipient.C());
					request.i("RecipientEMail", recipient.o());
				}
			}

			request.i("RMABarcode", rmaBarcode ? "True" : "False");
			request.i("AllowNonCleansedDestAddr", this.allowBadAddress ? "True" : "False");
			request.C(requestName.k());
			SendApiRequest(request.k(), apiName);
			((StampsClient) this).Response.jt("/");
			requestName.V("/");
			requestName.k(((StampsClient) this).Response.wv());
			package.az(this.GetValueOrDefault(requestName.k(), "/DeliveryConfirmationNumber"));
			zone.V(this.GetValueOrDefault("", "/Zone"));
			insuranceCost.V(this.GetValueOrDefault("", "/InsuranceCost"));
			string label = this.GetValueOrDefault(requestName.k(), "/MerchandiseReturnLabel");
			package.ac(label);
			SaveImageFile(package.Ym(), package.e);
		}

		/// <summary>
		/// Sends every package in order to the builder for PostageProvider: 2 goes to
		/// CreateIndicium, 1 to the Endicia label or DAZzle file, and anything else to
		/// CreateUspsLabel. With no packages the loop does nothing and no error is raised.
		/// </summary>
		public void ProcessAllPackages() {
			for (int i = 0; i < Packages.r(); i++) {
				if (PostageProvider == 2) {
					this.CreateIndicium(i);
				} else if (PostageProvider == 1) {
					// The endpoint type is chosen by the o check of Connection.E() against "http"
					// over 4 characters. A result of 0 sends an Endicia form request, otherwise
					// Connection.E() is treated as a DAZzle file name, and error 152 is thrown
					// when R finds it not above 0.
					if (o(Connection.E(), "http", 4) == 0) {
						CreateEndiciaLabel(i);
					} else {
						if (((IConfigurable) this).R(Connection.E()) > 0) {
							CreateDazzleFile(i);
						} else {
							throw new EngineException(152, "Invalid server.");
						}
					}
				} else {
					CreateUspsLabel(i);
				}
			}
		}

		/// <summary>
		/// Handles only package 0 with the same provider choice as ProcessAllPackages, but first
		/// throws error 528 when no package is present.
		/// </summary>
		public void ProcessPackages() {
			if (Packages.r() < 1) {
				throw new EngineException(528, "Package missing.");
			}

			if (PostageProvider == 2) {
				// Verify via XML parser
				this.CreateIndicium(0);
			} else if (PostageProvider == 1) {
				if (o(Connection.E(), "http", 4) == 0) {
					CreateEndiciaLabel(0);
				} else {
					if (((IConfigurable) this).R(Connection.E()) <= 0) {
						throw new EngineException(152, "Invalid server.");
					}

					CreateDazzleFile(0);
				}
			} else {
				CreateUspsLabel(0);
			}
		}

		/// <summary>
		/// Chooses one USPS request per package in this order: FeatureFlag25 set in FeatureFlags
		/// gives merchandise return, service 70 gives Express Mail, GetFirmName or a package FO of
		/// 4 gives delivery confirmation, and anything else gives signature confirmation.
		/// Afterwards it saves any receipt image and copies /Postage to the package.
		/// </summary>
		private void CreateUspsLabel(int index) {
			Package package = (Package) Packages.C(index);
			if ((FeatureFlags & StampsClient.FeatureFlag25) != 0L) {
				RequestMerchandiseReturn();
			} else if (serviceType == 70) {
				CreateExpressMailLabel(index);
			} else if (GetFirmName() || package.FO() == 4) {
				// Delivery Confirmation
				CreateDeliveryConfirmationLabel(index);
			} else {
				// Signature Confirmation
				CreateSignatureConfirmationLabel(index);
			}

			// A receipt image is saved only when one was received (ImageData Q above 0), under the
			// name from GetPostageText.
			if (ImageData.Q() > 0) {
				SaveImageFile(GetPostageText(), ImageData);
			}

			package.an(this.GetValueOrDefault("", "/Postage"));
		}

		/// <summary>
		/// Builds an Endicia LabelRequest for one package, posts it as the labelRequestXML form
		/// field, and reads back one or several label images, the tracking number, final postage,
		/// transaction id, postmark date and balance.
		/// </summary>
		private void CreateEndiciaLabel(int index) {
			XmlWriter request = new XmlWriter();
			// EscapeEndiciaXml is applied to the writer before any content is written.
			request.P(EscapeEndiciaXml);
			Package package = (Package) Packages.C(index);
			request.V("<LabelRequest Test=\"");
			// The Test attribute is YES in certify mode, so certify mode asks for test labels.
			request.k(((StampsClient) this).GetCertifyEnabled() ? "YES" : "NO");
			request.k("\" LabelType=\"");
			switch (labelType) {
				case 0:
					request.k("Default");
					break;
				case 1:
					request.k("CertifiedMail");
					break;
				case 2:
					request.k("DestinationConfirm");
					break;
			}

			request.k("\" LabelSize=\"");
			request.k(GetLabelSizeName(LabelSize));
			request.k("\" ImageFormat=\"");
			request.k(GetImageFormatName(ImageType));
			// ImageResolution is added only for a positive LabelImageResolution; Reset sets it to
			// 0, so by default the attribute is left out.
			if (base.LabelImageResolution > 0) {
				request.k("\" ImageResolution=\"");
				request.k(this.GetDpiName(base.LabelImageResolution));
			}

			request.k("\" ImageRotation=\"");
			request.k(GetRotationName(LabelImageRotation));
			request.k("\">\r\n");
			request.l("RequesterID", RequesterId);
			// Account
			request.i("AccountID", Connection.C());
			// Account Password
			request.i("PassPhrase", Connection.h());
			// A non-empty EndiciaMailClass (Q not 0) overrides the name derived from serviceType.
			request.i("MailClass", EndiciaMailClass.Q() == 0 ? GetServiceTypeName(serviceType) : EndiciaMailClass.k());
			ApplyShipDate(request);
			request.E("WeightOz", GetTotalOunces(package.FX()));
			this.WriteMailpieceShape(request, package);
			// If dimensions are set
			TextBuffer length, width, height;
			length = new TextBuffer();
			width = new TextBuffer();
			height = new TextBuffer();
			length.V(package.YI());
			width.V(package.FJ());
			height.V(package.Yg());
			// MailpieceDimensions is written only when at least one of length, width or height is
			// present, and then all three are written, empty ones included.
			if (length.Q() > 0 || width.Q() > 0 || height.Q() > 0) {
				request.k("<MailpieceDimensions>\r\n");
				request.l("Length", length);
				request.l("Width", width);
				request.l("Height", height);
				request.k("</MailpieceDimensions>\r\n");
			}

			request.i("AutomationRate", this.automationRate ? "TRUE" : "FALSE");
			request.i("Machinable", ShowRatesFlag ? "TRUE" : "FALSE");
			// For services 81 and 79 SortType and EntryFacility are written with the true flag;
			// other services write them without it.
			if (serviceType == 81 || serviceType == 79) {
				request.e("SortType", this.GetSortTypeName(SortType), true);
				request.e("EntryFacility", this.GetEntryFacilityName(base.EntryFacility), true);
			} else {
				request.i("SortType", this.GetSortTypeName(SortType));
				request.i("EntryFacility", this.GetEntryFacilityName(base.EntryFacility));
			}

			// Express Mail (70) adds the signature waiver (package FO 4), no-weekend and
			// Sunday/holiday options.
			if (serviceType == 70) {
				request.i("SignatureWaiver", package.FO() == 4 ? "TRUE" : "FALSE");
				request.i("NoWeekendDelivery", ((StampsClient) this).HasRegisteredMailFlag() ? "TRUE" : "FALSE");
				request.i("SundayHolidayDelivery", ((StampsClient) this).HasCertifiedMailFlag() ? "TRUE" : "FALSE");
			}

			// When insured mail is on, the package has an insured value and no insurance type is
			// chosen, the type is set to 2. This changes EndiciaInsuranceType itself, so it stays
			// 2 on later calls.
			if (EndiciaInsuredMail && ((IConfigurable) this).R(package.YX()) > 0 && EndiciaInsuranceType == 0) {
				EndiciaInsuranceType = 2;
			}

			// PrintConsolidatorLabel forces IncludePostage to FALSE; otherwise IncludePostage
			// decides TRUE or FALSE.
			request.i("IncludePostage", EndiciaPrintConsolidatorLabel ? "FALSE" : IncludePostage ? "TRUE" : "FALSE");
			request.i("PrintConsolidatorLabel", EndiciaPrintConsolidatorLabel ? "TRUE" : "");
			// The HazardousMaterial block is written only when a hazmat description is present.
			if (((IConfigurable) this).R(base.EndiciaHazMatDescription.k()) > 0) {
				// Hazmat Information
				request.R("HazardousMaterial");
				request.i("HazMatDescription", base.EndiciaHazMatDescription.k());
				request.i("HazMatPhone", EndiciaHazMatPhone.k());
				request.C("HazardousMaterial");
			}

			if (labelType == 0 || labelType == 2) {
				if (serviceType != 70 && !GetCustomsForms() && replyPostage) {
					request.i("ReplyPostage", "TRUE");
				}
			}

			request.i("Stealth", UseStealth ? "TRUE" : "FALSE");
			// The Services element always carries InsuredMail. CertifiedMail is added only for
			// labelType 1 and COD only when the package's COD amount w() is present, and
			// WriteSignatureOption adds the signature attributes before the tag closes.
			request.k("<Services");
			if (labelType == 1) {
				request.k(" CertifiedMail=\"ON\"");
			}

			request.k(" InsuredMail=\"");
			request.k(GetPostageProviderName(EndiciaInsuranceType));
			request.k("\"");
			if (((IConfigurable) this).R(package.w()) > 0) {
				request.k(" COD=\"ON\"");
			}

			WriteSignatureOption(request, package.FO());
			request.k("/>\r\n");
			// COD Amount
			request.i("CODAmount", package.w());
			// Insured Amount
			request.i("InsuredValue", package.YX());
			// Tracking Number
			request.i("TrackingNumber", package.FC());
			request.i("BarcodeFormat", "");
			// Customer Options
			request.i("CostCenterAlphaNumeric", base.EndiciaCostCenter.k());
			// Mail Piece Information
			request.i("Value", "");
			// Item Description
			request.i("Description", package.T());
			this.WriteReferenceIds(request, package.YL());
			request.e("PartnerCustomerID", Reference.k(), true);
			request.e("PartnerTransactionID", SenderCompany.k(), true);
			request.i("BpodClientDunsNumber", "");
			// Rubber Stamps
			request.i("RubberStamp1", RubberStamp1.k());
			request.i("RubberStamp2", base.RubberStamp2.k());
			request.i("RubberStamp3", RubberStamp3.k());
			// Scan-based payment labels send an empty POZipCode; otherwise the configured
			// poZipCode is sent.
			if (this.printScanBasedLabel) {
				request.e("POZipCode", "", true);
				request.i("PrintScanBasedPaymentLabel", "true");
			} else {
				request.e("POZipCode", poZipCode.k(), true);
			}

			request.i("FromName", base.AlternateName.o());
			request.i("FromCompany", base.AlternateName.k());
			request.i("ReturnAddress1", base.AlternateAddress.k());
			request.i("ReturnAddress2", base.AlternateAddress.v());
			request.i("FromCity", base.AlternateAddress.J());
			request.i("FromState", base.AlternateAddress.R());
			request.i("FromPostalCode", base.AlternateAddress.y());
			request.i("FromZIP4", base.AlternateAddress.Z());
			request.i("FromCountry", GetCountryName(base.AlternateAddress.P()));
			request.i("FromPhone", base.AlternateName.P());
			request.i("FromEMail", base.AlternateName.i());
			request.i("ToName", ToName.o());
			request.i("ToCompany", ToName.k());
			request.i("ToAddress1", ToAddress.k());
			request.i("ToAddress2", ToAddress.v());
			request.i("ToCity", ToAddress.J());
			request.i("ToState", ToAddress.R());
			request.i("ToPostalCode", ToAddress.y());
			request.i("ToZIP4", ToAddress.Z());
			request.i("ToDeliveryPoint", "");
			request.i("ToCountry", GetCountryName(ToAddress.P()));
			request.i("ToPhone", ToName.P());
			request.i("ToEMail", ToName.i());
			this.WriteReturnAddress(request);
			request.k("</LabelRequest>");
			// The reply is checked against /Status and /ErrorMessage, the paths PostFormRequest is
			// given for status and error text.
			PostFormRequest("labelRequestXML", request.k(), "GetPostageLabelXML", false, "/Status", "/ErrorMessage");
			// A single Base64LabelImage is stored on the package and saved under the package's
			// file name. Only when it is absent are the Label list entries each saved as their own
			// page file.
			if (((StampsClient) this).Response.jK("/LabelRequestResponse/Base64LabelImage")) {
				((StampsClient) this).Response.jt("/LabelRequestResponse/Base64LabelImage");
				package.ac(((StampsClient) this).Response.wn());
				SaveImageFile(package.Ym(), package.e);
			} else {
				// Multiple label images
				if (((StampsClient) this).Response.jK("/LabelRequestResponse/Label")) {
					((StampsClient) this).Response.jt("/LabelRequestResponse/Label");
					// Pages are numbered from 1 to the count Response reports, matching the
					// 1-based "[page]" paths.
					for (int page = 1; page <= ((StampsClient) this).Response.wc(); page++) {
						TextBuffer path = new TextBuffer();
						TextBuffer image = new TextBuffer();
						TextBuffer baseName = new TextBuffer();
						TextBuffer extension = new TextBuffer();
						TextBuffer fileName = new TextBuffer();
						path.V("[");
						path.l(page);
						path.k("]");
						((StampsClient) this).Response.jt(path.k());
						image.V(((StampsClient) this).Response.wn());
						image.P();
						baseName.V(package.Ym());
						// When the file name has a dot (dot not -1), the text from the dot on is
						// kept as the extension and the page file name is rebuilt as base,
						// ".page", page number and extension; with no dot the page suffix simply
						// goes on the end.
						int dot = baseName.z(".");
						if (dot != -1) {
							extension.V(baseName.k().Substring(dot));
							baseName.iV(dot);
						}

						fileName.V(baseName.k());
						fileName.k(".page");
						fileName.l(page);
						fileName.k(extension.k());
						SaveImageFile(fileName.k(), image);
						((StampsClient) this).Response.jt("..");
					}
				}
			}

			// TrackingNumber is preferred; PIC is read only when TrackingNumber is absent, and
			// with neither present the package number is left unchanged.
			if (((StampsClient) this).Response.jK("/LabelRequestResponse/TrackingNumber")) {
				package.az(this.GetValueOrDefault("/LabelRequestResponse", "/TrackingNumber"));
			} else {
				if (((StampsClient) this).Response.jK("/LabelRequestResponse/PIC")) {
					package.az(this.GetValueOrDefault("/LabelRequestResponse", "/PIC"));
				}
			}

			package.an(this.GetValueOrDefault("/LabelRequestResponse", "/FinalPostage"));
			// SenderCompany, sent above as PartnerTransactionID, is replaced by the reply's
			// TransactionID, and ShipDate by the PostmarkDate.
			SenderCompany.V(this.GetValueOrDefault("/LabelRequestResponse", "/TransactionID"));
			base.ShipDate.V(this.GetValueOrDefault("/LabelRequestResponse", "/PostmarkDate"));
			PostageBalance.V(this.GetValueOrDefault("/LabelRequestResponse", "/PostageBalance"));
		}

		/// <summary>
		/// Writes a DAZzle XML job for one package and passes it to SaveImageFile under the
		/// Connection.E() name. No network request is made here.
		/// </summary>
		private void CreateDazzleFile(int index) {
			XmlWriter request = new XmlWriter();
			request.P(EscapeEndiciaXml);
			Package package = (Package) Packages.C(index);
			request.V("<DAZzle ");
			// The job is set for no prompt, no abort on error, printing start, auto close and
			// automatic customs forms, with Test following certify mode.
			request.k("Prompt=\"NO\" AbortOnError=\"NO\" Test=\"");
			request.k(((StampsClient) this).GetCertifyEnabled() ? "YES" : "NO");
			request.k("\" Start=\"PRINTING\" OutputFile=\"");
			// The OutputFile attribute is built from the Connection.E() name and ends in
			// ".out.xml".
			TextBuffer outputFile = new TextBuffer();
			outputFile.V(Connection.E());
			outputFile.J(0, outputFile.R(".xml"));
			outputFile.k(".out.xml");
			request.k(outputFile.k());
			request.k("\" SkipUnverified=\"NO\" AutoClose=\"YES\" AutoPrintCustomsForms=\"YES\">\r\n" + "<Package ID=1>\r\n");
			// Without an EndiciaMailClass override, only service types 0, 70 to 73, 75 and 76
			// write a MailClass. Types such as 74 or 79 to 81 write none.
			if (EndiciaMailClass.Q() == 0) {
				switch (serviceType) {
					case 0:
						request.i("MailClass", "NONE");
						break;
					case 71:
						request.i("MailClass", "FIRST");
						break;
					case 72:
						request.i("MailClass", "PRIORITY");
						break;
					case 73:
						request.i("MailClass", "PARCELPOST");
						break;
					case 75:
						request.i("MailClass", "MEDIAMAIL");
						break;
					case 76:
						request.i("MailClass", "LIBRARYMAIL");
						break;
					case 70:
						request.i("MailClass", "EXPRESS");
						break;
				}
			} else
				request.i("MailClass", EndiciaMailClass.k());
			ApplyShipDate(request);
			// Other package attributes
			switch (package.YQ()) {
				case 1:
					request.i("PackageType", "POSTCARD");
					break;
				case 2:
					request.i("PackageType", "ENVELOPE");
					break;
				case 3:
					request.i("PackageType", "FLAT");
					break;
				case 18:
					request.i("PackageType", "FLATRATEBOX");
					break;
				case 4:
					request.i("PackageType", "FLATRATEENVELOPE");
					break;
				case 21:
					request.i("PackageType", "FLATRATELARGEBOX");
					break;
				case 26:
					request.i("PackageType", "RECTPARCEL");
					break;
				case 27:
					request.i("PackageType", "NONRECTPARCEL");
					break;
				default:
					break;
			}

			// WeightOz is the raw package weight here, not GetTotalOunces as in the Endicia label
			// request.
			request.i("WeightOz", package.FX());
			request.i("Width", package.FJ());
			request.i("Length", package.YI());
			request.i("Depth", package.Yg());
			// NonMachinable is the inverse of ShowRatesFlag, which the Endicia label sends
			// directly as Machinable. OversizeRate is TRUE only for FY code 2.
			request.i("NonMachinable", ShowRatesFlag ? "FALSE" : "TRUE");
			request.i("OversizeRate", package.FY() == 2 ? "TRUE" : "FALSE");
			request.i("Stealth", UseStealth ? "TRUE" : "FALSE");
			request.i("SignatureWaiver", package.FO() == 4 ? "TRUE" : "FALSE");
			// Express Mail (70) adds premium service from HasCodFlag plus the holiday and weekend
			// options.
			if (serviceType == 70) {
				request.i("ExpressMailPremiumService", this.HasCodFlag() ? "TRUE" : "FALSE");
				request.i("NoHolidayDelivery", ((StampsClient) this).HasCertifiedMailFlag() ? "TRUE" : "FALSE");
				request.i("NoWeekendDelivery", ((StampsClient) this).HasRegisteredMailFlag() ? "TRUE" : "FALSE");
			}

			// Each Services attribute is written as ON or OFF. SignatureConfirmation is OFF
			// exactly when the package FO is 4, the same case that sets SignatureWaiver TRUE.
			request.k("<Services RegisteredMail=\"");
			request.k(((StampsClient) this).GetPostageText() ? "ON" : "OFF");
			request.k("\" InsuredMail=\"");
			request.k(GetPostageProviderName(EndiciaInsuranceType));
			request.k("\" CertifiedMail=\"");
			request.k(labelType == 1 ? "ON" : "OFF");
			request.k("\" RestrictedDelivery=\"");
			request.k(((StampsClient) this).GetToAddress() ? "ON" : "OFF");
			request.k("\" CertificateOfMailing=\"");
			request.k(((StampsClient) this).GetPendingPackages() ? "ON" : "OFF");
			request.k("\" ReturnReceipt=\"");
			request.k(GetCustomsForms() ? "ON" : "OFF");
			request.k("\" SignatureConfirmation=\"");
			request.k(package.FO() == 4 ? "OFF" : "ON");
			request.k("\" COD=\"");
			request.k(base.HasDeclaredValueFlag() ? "ON" : "OFF");
			request.k("\" />\r\n");
			// Cost center and/or account number for package
			request.i("CostCenterAlphaNumeric", base.EndiciaCostCenter.k());
			// Mail piece information
			request.i("Value", "");
			request.i("Description", package.T());
			this.WriteReferenceIds(request, package.YL());
			// Recipient details
			request.i("ToName", ToName.o());
			request.i("ToTitle", "");
			request.i("ToCompany", ToName.k());
			request.i("ToAddress1", ToAddress.k());
			request.i("ToAddress2", ToAddress.v());
			request.i("ToCity", ToAddress.J());
			request.i("ToState", ToAddress.R());
			request.i("ToPostalCode", ToAddress.y());
			request.i("ToZIP4", ToAddress.Z());
			request.i("ToCountry", GetCountryName(ToAddress.P()));
			request.i("ToDeliveryPoint", "");
			request.i("ToCarrierRoute", "");
			request.i("ToReturnCode", "");
			request.i("ToEMail", ToName.i());
			request.i("ToPhone", ToName.P());
			// Rubber Stamps
			request.i("RubberStamp1", "");
			request.i("RubberStamp2", "");
			request.i("RubberStamp3", "");
			request.i("ReturnAddress1", "");
			request.i("ReturnAddress2", "");
			request.i("ReturnAddress3", "");
			request.i("ReturnAddress4", "");
			request.i("ReturnAddress5", "");
			request.i("ReturnAddress6", "");
			request.k("</Package>\r\n" + "</DAZzle>");
			// The writer itself is passed as the content saved under the Connection.E() name.
			SaveImageFile(Connection.E(), (TextBuffer) request);
		}

		/// <summary>
		/// Picks the delivery PIC call when package 0 has FO 4 and the signature PIC call
		/// otherwise, then returns package 0's FC value after the call.
		/// </summary>
		public string GetConfirmationTrackingNumber() {
			// Get Confirmation Number from Package
			string trackingNumber = "";
			Package package = (Package) Packages.C(0);
			if (package.FO() == 4) {
				GetDeliveryConfirmationNumber();
			} else {
				GetSignatureConfirmationNumber();
			}

			trackingNumber = package.FC();
			return trackingNumber;
		}

		/// <summary>
		/// Provider 1 uses CancelPickupXml. Every other provider, 2 included, sends the USPS
		/// CarrierPickupCancel request and returns /Status read with an empty root.
		/// </summary>
		public string CancelCarrierPickup(string confirmationNumber) {
			string status = "";
			if (PostageProvider == 1) {
				return this.CancelPickupXml(confirmationNumber);
			} else {
				// Build request
				string apiName = "CarrierPickupCancel";
				XmlWriter request = new XmlWriter();
				TextBuffer requestName = new TextBuffer();
				requestName.k(apiName);
				requestName.k("Request");
				request.k("<");
				request.k(requestName.k());
				request.k(" USERID=\"");
				request.k(Connection.d());
				request.k("\" PASSWORD=\"");
				request.k(Connection.h());
				request.k("\">");
				request.e("FirmName", base.AlternateName.k(), true);
				request.e("SuiteOrApt", base.AlternateAddress.v(), true);
				request.e("Address2", base.AlternateAddress.k(), true);
				request.e("Urbanization", "", true);
				request.e("City", base.AlternateAddress.J(), true);
				request.e("State", base.AlternateAddress.R(), true);
				request.e("ZIP5", base.AlternateAddress.y(), true);
				request.e("ZIP4", base.AlternateAddress.Z(), true);
				request.e("ConfirmationNumber", confirmationNumber, true);
				request.C(requestName.k());
				SendApiRequest(request.k(), apiName);
				// ParsePickupResponse runs before the status is read and refills the sender name,
				// address, phone, date and pickup counts from the reply.
				ParsePickupResponse();
				((StampsClient) this).Response.jt("/");
				requestName.V("/");
				requestName.k(((StampsClient) this).Response.wv());
				// Status code
				status = this.GetValueOrDefault("", "/Status");
				return status;
			}
		}

		/// <summary>
		/// Sends an Endicia CarrierPickupCancel with the account, test flag and sender address, and
		/// returns /Response/Status.
		/// </summary>
		public string CancelPickupXml(string confirmationNumber) {
			string status = "";
			XmlWriter request = new XmlWriter();
			request.P(EscapeEndiciaXml);
			request.k("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			request.k("<CarrierPickupCancel>\r\n");
			request.e("AccountID", Connection.C(), true);
			request.e("PassPhrase", Connection.h(), true);
			request.i("Test", TestMode ? "Y" : "N");
			request.e("CompanyName", base.AlternateName.k(), true);
			request.e("SuiteOrApt", base.AlternateAddress.v(), true);
			request.e("Address", base.AlternateAddress.k(), true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP5", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), true);
			request.e("ConfirmationNumber", confirmationNumber, true);
			request.k("</CarrierPickupCancel>\r\n");
			// Errors are taken from /Response/Error/Number and /Response/Error/Description; this
			// reply is not passed to ParsePickupResponse.
			PostFormRequest("XMLInput", request.k(), "CarrierPickupCancel", true, "/Response/Error/Number", "/Response/Error/Description");
			((StampsClient) this).Response.jt("/");
			status = this.GetValueOrDefault("", "/Response/Status");
			return status;
		}

		/// <summary>
		/// Provider 1 uses ChangeCarrierPickupXml, and all others send the USPS CarrierPickupChange
		/// request and return /Status after ParsePickupResponse refills the pickup fields.
		/// </summary>
		public string ChangeCarrierPickup(string confirmationNumber) {
			string status = "";
			if (PostageProvider == 1) {
				return this.ChangeCarrierPickupXml(confirmationNumber);
			} else {
				// Build request
				string apiName = "CarrierPickupChange";
				XmlWriter request = new XmlWriter();
				TextBuffer requestName = new TextBuffer();
				requestName.k(apiName);
				requestName.k("Request");
				request.k("<");
				request.k(requestName.k());
				request.k(" USERID=\"");
				request.k(Connection.d());
				request.k("\" PASSWORD=\"");
				request.k(Connection.h());
				request.k("\">");
				request.e("FirstName", base.AlternateName.E(), true);
				request.e("LastName", base.AlternateName.y(), true);
				request.e("FirmName", base.AlternateName.k(), true);
				request.e("SuiteOrApt", base.AlternateAddress.v(), true);
				request.e("Address2", base.AlternateAddress.k(), true);
				request.e("Urbanization", "", true);
				request.e("City", base.AlternateAddress.J(), true);
				request.e("State", base.AlternateAddress.R(), true);
				request.e("ZIP5", base.AlternateAddress.y(), true);
				request.e("ZIP4", base.AlternateAddress.Z(), true);
				request.e("Phone", base.AlternateName.P(), true);
				request.e("Extension", phoneExtension.k(), true);
				// Here is the start of the package elements (ServiceType and Count)
				request.k("<Package><ServiceType>ExpressMail</ServiceType><Count>");
				request.l(this.expressMailCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>International</ServiceType><Count>");
				request.l(internationalCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>OtherPackages</ServiceType><Count>");
				request.l(otherPackageCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>PriorityMail</ServiceType><Count>");
				request.l(priorityMailCount);
				request.k("</Count></Package>");
				request.N("EstimatedWeight", estimatedWeight, true);
				// (1=Frontdoor, 2=Backdoor, 3=Sidedoor, 4=KnockorRing, 5=MailRoom, 6=Office, 7=Reception, 8=InAtMailBox, 9=Other)
				request.e("PackageLocation", this.GetPackageLocationName(packageLocation), true);
				request.e("SpecialInstructions", specialInstructions.k(), true);
				request.e("ConfirmationNumber", confirmationNumber, true);
				request.C(requestName.k());
				SendApiRequest(request.k(), apiName);
				ParsePickupResponse();
				((StampsClient) this).Response.jt("/");
				requestName.V("/");
				requestName.k(((StampsClient) this).Response.wv());
				// Status code
				status = this.GetValueOrDefault("", "/Status");
				return status;
			}
		}

		/// <summary>
		/// Sends the Endicia CarrierPickupChange, which has no package counts or weight, then
		/// stores the returned CarrierRoute and Date and returns /Response/Status.
		/// </summary>
		public string ChangeCarrierPickupXml(string confirmationNumber) {
			string status = "";
			XmlWriter request = new XmlWriter();
			request.P(EscapeEndiciaXml);
			request.k("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			request.k("<CarrierPickupChange>\r\n");
			request.e("AccountID", Connection.d(), true);
			request.e("PassPhrase", Connection.h(), true);
			request.i("Test", TestMode ? "Y" : "N");
			request.e("FirstName", base.AlternateName.E(), true);
			request.e("LastName", base.AlternateName.y(), true);
			request.e("CompanyName", base.AlternateName.k(), true);
			request.e("SuiteOrApt", base.AlternateAddress.v(), true);
			request.e("Address", base.AlternateAddress.k(), true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP5", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), true);
			request.e("Phone", base.AlternateName.P(), true);
			request.e("Extension", phoneExtension.k(), true);
			// PostageProvider is 1 on this path, so GetPackageLocationName gives the two-letter
			// location codes.
			request.e("PackageLocation", this.GetPackageLocationName(packageLocation), true);
			request.i("SpecialInstructions", specialInstructions.k());
			request.e("ConfirmationNumber", confirmationNumber, true);
			request.k("</CarrierPickupChange>\r\n");
			PostFormRequest("XMLInput", request.k(), "CarrierPickupChange", true, "/Response/Error/Number", "/Response/Error/Description");
			((StampsClient) this).Response.jt("/");
			carrierRoute.V(this.GetValueOrDefault("", "/Response/CarrierRoute"));
			base.ShipDate.V(this.GetValueOrDefault("", "/Response/Date"));
			status = this.GetValueOrDefault("", "/Response/Status");
			return status;
		}

		/// <summary>
		/// Sends a USPS CarrierPickupAvailability request for the sender address whatever
		/// PostageProvider holds. Its only result is what ParsePickupResponse stores.
		/// </summary>
		public void CheckPickupAvailability() {
			string apiName = "CarrierPickupAvailability";
			XmlWriter request = new XmlWriter();
			TextBuffer requestName = new TextBuffer();
			requestName.k(apiName);
			requestName.k("Request");
			request.k("<");
			request.k(requestName.k());
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">");
			request.e("FirmName", base.AlternateName.k(), true);
			request.e("SuiteOrApt", base.AlternateAddress.v(), true);
			request.e("Address2", base.AlternateAddress.k(), true);
			request.e("Urbanization", "", true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP5", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), true);
			request.C(requestName.k());
			SendApiRequest(request.k(), apiName);
			ParsePickupResponse();
		}

		/// <summary>
		/// Sends a USPS CarrierPickupInquiry for one confirmation number and loads the reply into
		/// the sender, location, count and date fields through ParsePickupResponse.
		/// </summary>
		public void InquireCarrierPickup(string confirmationNumber) {
			string apiName = "CarrierPickupInquiry";
			XmlWriter request = new XmlWriter();
			TextBuffer requestName = new TextBuffer();
			requestName.k(apiName);
			requestName.k("Request");
			request.k("<");
			request.k(requestName.k());
			request.k(" USERID=\"");
			request.k(Connection.d());
			request.k("\" PASSWORD=\"");
			request.k(Connection.h());
			request.k("\">");
			request.e("FirmName", base.AlternateName.k(), true);
			request.e("SuiteOrApt", base.AlternateAddress.v(), true);
			request.e("Address2", base.AlternateAddress.k(), true);
			request.e("Urbanization", "", true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP5", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), true);
			request.e("ConfirmationNumber", confirmationNumber, true);
			request.C(requestName.k());
			SendApiRequest(request.k(), apiName);
			// Populate our package details
			ParsePickupResponse();
		}

		/// <summary>
		/// Provider 1 uses SchedulePickupXml, 2 uses SchedulePickupSoap, and all others send the
		/// USPS CarrierPickupSchedule with the four package counts. Each form returns the
		/// confirmation number, or an empty string when the reply has none.
		/// </summary>
		public string SchedulePickup() {
			string confirmationNumber = "";
			if (PostageProvider == 1) {
				// ConfirmationNumber
				return SchedulePickupXml();
			} else if (PostageProvider == 2) {
				// ConfirmationNumber
				return SchedulePickupSoap();
			} else {
				// Build request
				string apiName = "CarrierPickupSchedule";
				XmlWriter request = new XmlWriter();
				TextBuffer requestName = new TextBuffer();
				requestName.k(apiName);
				requestName.k("Request");
				request.k("<");
				request.k(requestName.k());
				request.k(" USERID=\"");
				request.k(Connection.d());
				request.k("\" PASSWORD=\"");
				request.k(Connection.h());
				request.k("\">");
				request.e("FirstName", base.AlternateName.E(), true);
				request.e("LastName", base.AlternateName.y(), true);
				request.e("FirmName", base.AlternateName.k(), true);
				request.e("SuiteOrApt", base.AlternateAddress.v(), true);
				request.e("Address2", base.AlternateAddress.k(), true);
				request.e("Urbanization", "", true);
				request.e("City", base.AlternateAddress.J(), true);
				request.e("State", base.AlternateAddress.R(), true);
				request.e("ZIP5", base.AlternateAddress.y(), true);
				request.e("ZIP4", base.AlternateAddress.Z(), true);
				request.e("Phone", base.AlternateName.P(), true);
				request.e("Extension", phoneExtension.k(), true);
				// Here is the start of the package elements (ServiceType and Count)
				request.k("<Package><ServiceType>ExpressMail</ServiceType><Count>");
				request.l(this.expressMailCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>International</ServiceType><Count>");
				request.l(internationalCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>OtherPackages</ServiceType><Count>");
				request.l(otherPackageCount);
				request.k("</Count></Package>");
				request.k("<Package><ServiceType>PriorityMail</ServiceType><Count>");
				request.l(priorityMailCount);
				request.k("</Count></Package>");
				request.N("EstimatedWeight", estimatedWeight, true);
				// (1=Frontdoor, 2=Backdoor, 3=Sidedoor, 4=KnockorRing, 5=MailRoom, 6=Office, 7=Reception, 8=InAtMailBox, 9=Other)
				request.e("PackageLocation", this.GetPackageLocationName(packageLocation), true);
				request.e("SpecialInstructions", specialInstructions.k(), true);
				request.C(requestName.k());
				SendApiRequest(request.k(), apiName);
				ParsePickupResponse();
				((StampsClient) this).Response.jt("/");
				// The confirmation number is read under the reply root, built as "/" plus the name
				// Response gives, unlike the cancel and change status reads.
				requestName.V("/");
				requestName.k(((StampsClient) this).Response.wv());
				// Confirmation Number
				confirmationNumber = this.GetValueOrDefault(requestName.k(), "/ConfirmationNumber");
				return confirmationNumber;
			}
		}

		/// <summary>
		/// Sends an Endicia CarrierPickupRequest and stores the returned CarrierRoute and Date
		/// before returning /Response/ConfirmationNumber.
		/// </summary>
		public string SchedulePickupXml() {
			string confirmationNumber = "";
			XmlWriter request = new XmlWriter();
			request.P(EscapeEndiciaXml);
			request.k("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			request.k("<CarrierPickupRequest>\r\n");
			request.e("AccountID", Connection.d(), true);
			request.e("PassPhrase", Connection.h(), true);
			request.i("Test", TestMode ? "Y" : "N");
			request.e("FirstName", base.AlternateName.E(), true);
			request.e("LastName", base.AlternateName.y(), true);
			request.e("CompanyName", base.AlternateName.k(), true);
			request.e("SuiteOrApt", base.AlternateAddress.v(), true);
			request.e("Address", base.AlternateAddress.k(), true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP5", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), true);
			request.e("Phone", base.AlternateName.P(), true);
			request.e("Extension", phoneExtension.k(), true);
			// (1=Frontdoor, 2=Backdoor, 3=Sidedoor, 4=KnockorRing, 5=MailRoom, 6=Office, 7=Reception, 8=InAtMailBox, 9=Other)
			request.e("PackageLocation", this.GetPackageLocationName(packageLocation), true);
			request.i("SpecialInstructions", specialInstructions.k());
			request.k("</CarrierPickupRequest>\r\n");
			PostFormRequest("XMLInput", request.k(), "CarrierPickupRequest", true, "/Response/Error/Number", "/Response/Error/Description");
			((StampsClient) this).Response.jt("/");
			carrierRoute.V(this.GetValueOrDefault("", "/Response/CarrierRoute"));
			base.ShipDate.V(this.GetValueOrDefault("", "/Response/Date"));
			confirmationNumber = this.GetValueOrDefault("", "/Response/ConfirmationNumber");
			return confirmationNumber;
		}

		/// <summary>
		/// Sends a SOAP CarrierPickup body built from bare elements; SendSoapRequest is given the
		/// body and the value from request.Q.
		/// </summary>
		public string SchedulePickupSoap() {
			string confirmationNumber = "";
			// Create SOAP Request
			XmlWriter request = new XmlWriter();
			string responsePath = "/Envelope/Body/CarrierPickupResponse";
			request.e("FirstName", base.AlternateName.E(), true);
			request.e("LastName", base.AlternateName.y(), true);
			// Fields passed false here, such as Company, ZIP4 and PhoneExt, are treated
			// differently from the true-flagged required fields by the writer.
			request.e("Company", base.AlternateName.k(), false);
			request.e("Address", base.AlternateAddress.k(), true);
			request.e("City", base.AlternateAddress.J(), true);
			request.e("State", base.AlternateAddress.R(), true);
			request.e("ZIP", base.AlternateAddress.y(), true);
			request.e("ZIP4", base.AlternateAddress.Z(), false);
			request.e("PhoneNumber", base.AlternateName.P(), true);
			request.e("PhoneExt", phoneExtension.k(), false);
			// The piece count is fixed at "1", and the four pickup counts are not used in this
			// form.
			request.e("NumberOfPriorityMailPieces", "1", false);
			request.N("TotalWeightOfPackagesLbs", estimatedWeight, true);
			// (1=Frontdoor, 2=Backdoor, 3=Sidedoor, 4=KnockorRing, 5=MailRoom, 6=Office, 7=Reception, 8=InAtMailBox, 9=Other)
			request.e("PackageLocation", GetPackageLocationSoapName(packageLocation), true);
			// Only include special instructions if location is OTHER (9)
			if (packageLocation == 9) {
				request.e("SpecialInstruction", specialInstructions.k(), true);
			}

			SendSoapRequest("CarrierPickup", request.k(), request.Q());
			// Parse pickup date and confirmation
			if (((StampsClient) this).Response.jK(responsePath)) {
				((StampsClient) this).Response.jt(responsePath);
				// Pickup Date
				base.ShipDate.V(this.GetValueOrDefault(responsePath, "/PickupDate"));
				// Confirmation Number
				confirmationNumber = this.GetValueOrDefault(responsePath, "/ConfirmationNumber");
			}

			return confirmationNumber;
		}

		/// <summary>
		/// Runs base.Reset first, then restores this class's defaults: USPS provider (0), Priority
		/// service (72), no feature flags, label type and location 0, zero pickup counts and
		/// weight, cleared text and addresses, and ShowRatesFlag and allowBadAddress set to true.
		/// </summary>
		public override void Reset() {
			base.Reset();
			standardizeAddress = rmaBarcode = addressServiceRequested = false;
			ShowRatesFlag = allowBadAddress = true;
			automationRate = false;
			carrierRoute.l();
			priorityMailCount = otherPackageCount = internationalCount = expressMailCount = 0;
			facilityId.l();
			labelType = 0;
			insuranceCost.l();
			ServiceName.l();
			LabelSize = 0;
			base.LabelImageResolution = 0;
			LabelImageRotation = 0;
			packageLocation = 0;
			permitAddress.Lk();
			permitNumber.l();
			zone.l();
			pduAddress.Lk();
			// PostageProvider 0 sends labels through CreateUspsLabel and pickups through the USPS
			// requests.
			PostageProvider = 0;
			poZipCode.l();
			rmaNumber.l();
			estimatedWeight = 0;
			// Clearing FeatureFlags turns off the FeatureFlag25 bit, so CreateUspsLabel does not
			// send merchandise returns after a reset.
			FeatureFlags = 0;
			phoneExtension.l();
			// 72 is within the SetServiceType range and maps to "Priority" for every provider.
			serviceType = 72;
			specialInstructions.l();
			replyPostage = false;
			this.printScanBasedLabel = false;
		}

		public override void OnAfterCall() {
			base.OnAfterCall();
		}

		/// <summary>
		/// Copies the sender fields, location, date, carrier route and weight from a USPS pickup
		/// reply, then reparses the reply's Package elements with a separate ServiceClient to
		/// refill the four pickup counts.
		/// </summary>
		private void ParsePickupResponse() {
			TextBuffer root = new TextBuffer();
			TextBuffer value = new TextBuffer();
			ServiceClient parser = new ServiceClient(null, new object());
			((StampsClient) this).Response.jt("/");
			root.k("/");
			root.k(((StampsClient) this).Response.wv());
			base.AlternateName.l(this.GetValueOrDefault(root.k(), "/FirstName"));
			base.AlternateName.w(this.GetValueOrDefault(root.k(), "/LastName"));
			base.AlternateName.h(this.GetValueOrDefault(root.k(), "/FirmName"));
			base.AlternateAddress.KD(this.GetValueOrDefault(root.k(), "/SuiteOrApt"));
			base.AlternateAddress.KY(this.GetValueOrDefault(root.k(), "/Address2"));
			base.AlternateAddress.Kc(this.GetValueOrDefault(root.k(), "/City"));
			base.AlternateAddress.KQ(this.GetValueOrDefault(root.k(), "/State"));
			// ZIP5 and ZIP4 are joined with "-" only when R reports ZIP4 as above 0, so a reply
			// with no ZIP4 stores the ZIP5 alone.
			value.V(this.GetValueOrDefault(root.k(), "/ZIP5"));
			string zip4 = this.GetValueOrDefault(root.k(), "/ZIP4");
			if (((IConfigurable) this).R(zip4) > 0) {
				value.k("-");
				value.k(zip4);
			}

			base.AlternateAddress.Kr(value.k());
			base.AlternateName.v(this.GetValueOrDefault(root.k(), "/Phone"));
			phoneExtension.V(this.GetValueOrDefault(root.k(), "/Extension"));
			specialInstructions.V(this.GetValueOrDefault(root.k(), "/SpecialInstructions"));
			carrierRoute.V(this.GetValueOrDefault(root.k(), "/CarrierRoute"));
			base.ShipDate.V(this.GetValueOrDefault(root.k(), "/Date"));
			value.V(this.GetValueOrDefault(root.k(), "/EstimatedWeight"));
			estimatedWeight = value.J();
			// ParsePackageLocation only returns 0 to 9, so this call never makes
			// SetPackageLocation throw; an unknown name stores 0.
			this.SetPackageLocation(this.ParsePackageLocation(this.GetValueOrDefault(root.k(), "/PackageLocation")));
			// The counts are zeroed before parsing, so any service type missing from the reply, or
			// a reply with no Package elements at all, leaves its count at 0.
			SetExpressMailCount(0);
			SetPriorityMailCount(0);
			SetOtherPackageCount(0);
			SetInternationalCount(0);
			TextBuffer packages, response;
			int start, end;
			packages = new TextBuffer();
			packages.k("<Packages>");
			response = new TextBuffer();
			// The raw reply text is searched for the Package tags. When either is missing the
			// method returns, leaving the zeroed counts.
			response.ik(ResponseBuffer);
			start = response.R("<Package>");
			end = response.z("</Package>");
			if (start == -1 || end == -1) {
				return;
			}

			// The offset of 10 matches the length of "</Package>", so the slice kept for the
			// synthetic <Packages> wrapper includes the last closing tag.
			response.J(start, end + 10);
			packages.k(response.k());
			packages.k("</Packages>");
			parser.ww();
			parser.Z(true);
			parser.jj(packages.k());
			parser.jt("/Packages");
			TextBuffer path, type;
			path = new TextBuffer();
			type = new TextBuffer();
			int count = parser.wc();
			// Each entry is read with a 1-based "[i+1]" path for its ServiceType and Count.
			// Unknown types are skipped, and int.Parse throws on a non-numeric count.
			for (int i = 0; i < count; i++) {
				// Get service type
				path.V("/Packages/[");
				path.l(i + 1);
				path.k("]/ServiceType");
				parser.jt(path.k());
				type.V(parser.wn());
				// Get count
				path.V("/Packages/[");
				path.l(i + 1);
				path.k("]/Count");
				parser.jt(path.k());
				if (type.g("ExpressMail")) {
					SetExpressMailCount(int.Parse(parser.wn()));
				} else if (type.g("PriorityMail")) {
					SetPriorityMailCount(int.Parse(parser.wn()));
				} else if (type.g("International")) {
					SetInternationalCount(int.Parse(parser.wn()));
				} else if (type.g("OtherPackages")) {
					SetOtherPackageCount(int.Parse(parser.wn()));
				}
			}
		}

		/// <summary>
		/// Maps a service code to its API name. Provider 1 gets single-word names. Other providers
		/// get spaced names, an empty name for 70 and 79 to 81, and "Standard Post" or "Parcel
		/// Post" for 73 by UseStandardPost. Codes not listed, such as 74, 77 and 78, return "".
		/// </summary>
		private string GetServiceTypeName(int type) {
			switch (type) {
				case 70:
					return (PostageProvider == 1) ? "Express" : "";
				case 72:
					return "Priority";
				case 71:
					// For example, 71 gives "First" when PostageProvider is 1 and "First Class"
					// otherwise.
					return (PostageProvider == 1) ? "First" : "First Class";
				case 73:
					return (PostageProvider == 1) ? "StandardPost" : ((StampsClient) this).UseStandardPost ? "Standard Post" : "Parcel Post";
				case 75:
					return (PostageProvider == 1) ? "MediaMail" : "Media Mail";
				case 76:
					return (PostageProvider == 1) ? "LibraryMail" : "Library Mail";
				case 79:
					return (PostageProvider == 1) ? "ParcelSelect" : "";
				case 80:
					return (PostageProvider == 1) ? "CriticalMail" : "";
				case 81:
					return (PostageProvider == 1) ? "StandardMail" : "";
				default:
					return "";
			}
		}

		/// <summary>
		/// Provider 1 gets two-letter location codes and the others get full names; 0 and any value
		/// outside 1 to 9 give "".
		/// </summary>
		private string GetPackageLocationName(int location) {
			switch (location) {
				case 0:
					return "";
				case 1:
					return (PostageProvider == 1) ? "fd" : "Front Door";
				case 2:
					return (PostageProvider == 1) ? "bd" : "Back Door";
				case 3:
					return (PostageProvider == 1) ? "sd" : "Side Door";
				case 4:
					return (PostageProvider == 1) ? "kd" : "Knock on Door/Ring Bell";
				case 5:
					return (PostageProvider == 1) ? "mr" : "Mail Room";
				case 6:
					return (PostageProvider == 1) ? "of" : "Office";
				case 7:
					return (PostageProvider == 1) ? "rc" : "Reception";
				case 8:
					return (PostageProvider == 1) ? "im" : "In/At Mailbox";
				case 9:
					return (PostageProvider == 1) ? "ot" : "Other";
				default:
					return "";
			}
		}

		/// <summary>
		/// SOAP pickup names for codes 1 to 9 as single words; 0 and out-of-range values give "".
		/// </summary>
		private string GetPackageLocationSoapName(int location) {
			switch (location) {
				case 0:
					return "";
				case 1:
					return "FrontDoor";
				case 2:
					return "BackDoor";
				case 3:
					return "SideDoor";
				case 4:
					return "KnockOnDoorOrRingBell";
				case 5:
					return "MailRoom";
				case 6:
					return "Office";
				case 7:
					return "Reception";
				case 8:
					return "InOrAtMailbox";
				case 9:
					return "Other";
				default:
					return "";
			}
		}

		/// <summary>
		/// Turns a location name back into a code from 1 to 9 using the same full-name literals
		/// GetPackageLocationName emits for providers other than 1. When no branch matches, such as
		/// for the provider 1 two-letter codes, it returns 0.
		/// </summary>
		private int ParsePackageLocation(string name) {
			if (S(name, "Front Door") == 0) {
				return 1;
			} else if (S(name, "Back Door") == 0) {
				return 2;
			} else if (S(name, "Side Door") == 0) {
				return 3;
			} else if (S(name, "Knock on Door/Ring Bell") == 0) {
				return 4;
			} else if (S(name, "Mail Room") == 0) {
				return 5;
			} else if (S(name, "Office") == 0) {
				return 6;
			} else if (S(name, "Reception") == 0) {
				return 7;
			} else if (S(name, "In/At Mailbox") == 0) {
				return 8;
			} else if (S(name, "Other") == 0) {
				return 9;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Builds the SOAP CreateIndicium body for one package, made of a Rate block with add-ons,
		/// From and To addresses, image options and an optional notification, then sends it and
		/// hands the reply to ParseIndiciumResponse.
		/// </summary>
		private void CreateIndicium(int index) {
			XmlWriter request = new XmlWriter();
			TextBuffer serviceCode = new TextBuffer();
			TextBuffer weight = new TextBuffer();
			Package package = (Package) Packages.C(index);
			NotificationRecipient recipient;
			// An integrator transaction id is generated only when none is set; once filled it is
			// reused by later indicium calls until something clears it.
			if (IntegratorTxId.Q() <= 0) {
				AppendRandomDigits(IntegratorTxId);
			}

			serviceCode.k(GetServiceCode(serviceType));
			weight.k(package.FX());
			request.i("IntegratorTxID", IntegratorTxId.k());
			request.R("Rate");
			// Sender and Origin
			request.e("FromZIPCode", base.AlternateAddress.s(), false);
			// Destination
			request.e("ToZIPCode", ToAddress.s(), false);
			// ServiceType and updateWeight
			WriteShipmentDetails(request, base.ShipDate, package, serviceCode, weight, ShowRatesFlag, this.GetLabelTypeName(LabelSize));
			request.R("AddOns");
			// Insurance is added only when R finds the insured value not 0, and the add-on code
			// follows EndiciaInsuranceType.
			if (((IConfigurable) this).R(package.YX()) != 0) {
				WriteAddOnType(request, GetInsuranceAddOnCode(EndiciaInsuranceType));
			}

			// Each enabled option adds its fixed US-A add-on code in this order, and WriteAddOns
			// then appends the configured AddOnTypes inside the same AddOns element.
			if (base.HasDeclaredValueFlag()) {
				WriteAddOnType(request, "US-A-COD");
			}

			if (((StampsClient) this).GetPostageText()) {
				WriteAddOnType(request, "US-A-REG");
			}

			if (((StampsClient) this).GetToAddress()) {
				WriteAddOnType(request, "US-A-RD");
			}

			if (GetCustomsForms()) {
				WriteAddOnType(request, "US-A-RR");
			}

			if (GetFirmName()) {
				WriteAddOnType(request, "US-A-DC");
			}

			if (((StampsClient) this).HasCertifiedMailFlag()) {
				WriteAddOnType(request, "US-A-ESH");
			}

			if (((StampsClient) this).HasRegisteredMailFlag()) {
				WriteAddOnType(request, "US-A-NDW");
			}

			this.WriteAddOns(request, AddOnTypes);
			request.C("AddOns");
			request.C("Rate");
			request.R("From");
			// First Name and Last Name
			request.e("FirstName", base.AlternateName.E(), true);
			request.e("MiddleName", base.AlternateName.J(), false);
			request.e("LastName", base.AlternateName.y(), true);
			request.e("Company", base.AlternateName.k(), false);
			request.e("Address1", base.AlternateAddress.k(), true);
			request.e("Address2", base.AlternateAddress.v(), false);
			request.e("City", base.AlternateAddress.J(), false);
			request.e("State", base.AlternateAddress.R(), false);
			request.e("ZIPCode", base.AlternateAddress.y(), false);
			request.e("ZIPCodeAddOn", base.AlternateAddress.Z(), false);
			request.e("PhoneNumber", base.AlternateName.P(), false);
			request.C("From");
			// Who are we sending to?
			request.R("To");
			request.e("FirstName", ToName.E(), true);
			request.e("MiddleName", ToName.J(), false);
			request.e("LastName", ToName.y(), true);
			request.e("Company", ToName.k(), false);
			request.e("Address1", ToAddress.k(), true);
			request.e("Address2", ToAddress.v(), false);
			request.e("City", ToAddress.J(), false);
			request.e("State", ToAddress.R(), false);
			request.e("ZIPCode", ToAddress.y(), false);
			request.e("ZIPCodeAddOn", ToAddress.Z(), false);
			request.e("PhoneNumber", ToName.P(), false);
			request.e("CleanseHash", CleanseHash.k(), false);
			request.e("OverrideHash", OverrideHash.k(), false);
			request.C("To");
			// CustomerID takes its value from base.HasCertifiedMailFlag.
			request.e("CustomerID", base.HasCertifiedMailFlag(), false);
			// Certify mode marks the indicium as SampleOnly.
			if (((StampsClient) this).GetCertifyEnabled()) {
				request.i("SampleOnly", "true");
			}

			request.e("ImageType", this.GetImageFormatCode(ImageType), false);
			// Notification
			if (PendingPackages.r() > 0) {
				recipient = (NotificationRecipient) PendingPackages.C(0);
				request.R("ShipmentNotification");
				request.i("Email", recipient.o());
				request.C("ShipmentNotification");
			}

			request.e("rotationDegrees", GetRotationName(LabelImageRotation), false);
			// Support for return image data
			if (ImageType != 0) {
				request.i("ReturnImageData", "true");
			}

			SendSoapRequest("CreateIndicium", request.k(), request.Q());
			ParseIndiciumResponse();
		}

		/// <summary>
		/// Handles the named option fields this class adds and passes any other name to
		/// base.GetRequestValue. For a handled field, when field.r() is true the current value is
		/// returned as text; otherwise the field's value is stored and "" is returned.
		/// </summary>
		protected internal override string GetRequestValue(FieldReader field) {
			if (field.C("EMCAAccount")) {
				if (field.r()) {
					return this.GetEmcaAccount();
				}

				SetEmcaAccount(field.w());
			} else if (field.C("EMCAPassword")) {
				if (field.r()) {
					return GetEmcaPassword();
				}

				SetEmcaPassword(field.w());
			} else if (field.C("Postnet")) {
				if (field.r()) {
					return GetPostnetResponse();
				}
			} else if (field.C("AllowBadAddress")) {
				if (field.r()) {
					// Booleans come back as "True" or "False", and writes go through field.h().
					return this.allowBadAddress ? "True" : "False";
				}

				this.allowBadAddress = field.h();
			} else if (field.C("CarrierRoute")) {
				if (field.r()) {
					return carrierRoute.k();
				}

				carrierRoute.V(field.d());
			} else if (field.C("SpecialInstructions")) {
				if (field.r()) {
					return specialInstructions.k();
				}

				specialInstructions.V(field.d());
			} else if (field.C("SenderPhoneExt")) {
				if (field.r()) {
					return phoneExtension.k();
				}

				phoneExtension.V(field.d());
			} else if (field.C("EndiciaLabelType")) {
				if (field.r()) {
					// The label type comes back as its decimal number; the write stores field.e()
					// without a range check, so values other than 0 to 2 produce an empty
					// LabelType.
					return "" + labelType;
				}

				labelType = field.e();
			} else if (field.C("FacilityId")) {
				if (field.r()) {
					return facilityId.k();
				}

				facilityId.V(field.d());
			} else if (field.C("EndiciaReplyPostage")) {
				if (field.r()) {
					return replyPostage ? "True" : "False";
				}

				replyPostage = field.h();
			} else if (field.C("EndiciaPrintScanBasedLabel")) {
				if (field.r()) {
					return this.printScanBasedLabel ? "True" : "False";
				}

				this.printScanBasedLabel = field.h();
			} else if (field.C("POZipCode")) {
				if (field.r()) {
					return poZipCode.k();
				}

				poZipCode.V(field.w());
			} else {
				return base.GetRequestValue(field);
			}

			// Reached only after a write to one of the fields handled above.
			return "";
		}
	}
}
