/*
 * Builds XML request bodies for shipments and manifests sent to a REST shipping service, and
 * copies the XML replies back into Package and Manifest objects. The protected internal fields
 * hold the parties, item lists and text settings. The getters, setters and ResolveField expose
 * those fields, and Reset restores their defaults before the base class resets. Most request and
 * reply paths fork on R(Settings.g()) > 0, which selects contract element names such as
 * /shipment-info over non-contract ones such as /non-contract-shipment-info. FetchShipmentLabels
 * always ends by calling FetchShipmentPrices for the same Shipments index, and FindManifests and
 * TransmitManifest rebuild Manifests, whose entries FetchManifest later reads by index.
 */
using System;

namespace ShippingRates
{
	/// <summary>
	/// All methods share the fields below. Request data is placed in them first, the Write*Xml
	/// helpers then read it out, and the Fetch* and manifest methods write reply data back into
	/// them or into the Package and Manifest items they hold.
	/// </summary>
	class ShipmentRequest3 : IShipDateProvider
	{
		/// <summary>
		/// Reset sets this to 1. No other method in this class reads or writes it.
		/// </summary>
		protected internal int ProcessingMode;
		/// <summary>
		/// GetPaymentMethodName turns this into text: 1 gives "CreditCard", and any other value
		/// gives "Account". The setter does not range-check it, and Reset sets it to 0.
		/// </summary>
		protected internal int PaymentType;
		/// <summary>
		/// SetLabelImageType keeps this between 0 and 2, and Reset sets it to 1. GetLabelFormat
		/// maps 1 to "PDF" and 2 to "ZPL" when ShipmentVersion is at least 6.
		/// </summary>
		protected internal int LabelImageType;
		/// <summary>
		/// This value is not validated. GetLabelSizeText maps 1 to "4x6" and every other value,
		/// including the Reset default of 0, to "8.5x11".
		/// </summary>
		protected internal int LabelSize;
		/// <summary>
		/// Reset sets this to 8. Its number is built into both media types and both namespaces, and
		/// GetLabelFormat returns "" whenever it is below 6. ResolveField("ShipmentVersion")
		/// assigns it directly with no range check.
		/// </summary>
		protected internal int ShipmentVersion;
		/// <summary>
		/// Written into the COD option as option-qualifier-1 in the form "true" or "false". Reset
		/// sets it back to false.
		/// </summary>
		protected internal bool CodIncludePostage;
		protected internal bool ShowPackagingInstructions;
		/// <summary>
		/// The COD remittance party can be read and written only through the CODRecipient* names in
		/// ResolveField. Reset leaves both this field and CodRecipientContact unchanged.
		/// </summary>
		protected internal SearchCriteria CodRecipientAddress= new SearchCriteria();
		protected internal ContactInfo CodRecipientContact= new ContactInfo();
		protected internal SearchCriteria SenderAddress= new SearchCriteria();
		protected internal ContactInfo SenderContact= new ContactInfo();
		protected internal SearchCriteria ReceiverAddress= new SearchCriteria();
		protected internal ContactInfo ReceiverContact= new ContactInfo();
		protected internal SearchCriteria ManifestAddress= new SearchCriteria();
		protected internal ContactInfo ManifestContact= new ContactInfo();
		/// <summary>
		/// Filled by FindManifests and TransmitManifest with one Manifest for each link the reply
		/// reports. FetchManifest then casts the entry at a given index back to Manifest.
		/// </summary>
		protected internal ItemList Manifests= new ItemList();
		/// <summary>
		/// Each entry is cast to Package by index in WriteOptionsXml, FetchShipmentLabels,
		/// FetchShipmentPrices and ResolveField. An entry of any other type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		protected internal ItemList Shipments= new ItemList();
		/// <summary>
		/// WriteNotificationsXml casts each entry to NotificationRecipient, so every item added
		/// here must be of that type.
		/// </summary>
		protected internal ItemList Notifications= new ItemList();
		protected internal TextBuffer CodRemittanceLabelLink= new TextBuffer();
		/// <summary>
		/// When this holds text, FetchShipmentLabels passes the codRemittanceLabel data to jp with
		/// this value. When it is empty, the data is stored in CodRemittanceLabelLink. Reset leaves
		/// it unchanged.
		/// </summary>
		protected internal TextBuffer CodRemittanceLabelUrl= new TextBuffer();
		protected internal TextBuffer FreeFormNote= new TextBuffer();
		protected internal TextBuffer CommercialInvoiceLink= new TextBuffer();
		protected internal TextBuffer ReturnLabelLink = new TextBuffer();
		/// <summary>
		/// Holds a comma-separated list that TransmitManifest splits into group-id elements. Text
		/// with no comma becomes a single group-id.
		/// </summary>
		protected internal TextBuffer GroupIds= new TextBuffer();
		/// <summary>
		/// Holds a comma-separated list, set through ResolveField("ExcludedShipments"). The
		/// excluded-shipments block is written only when this holds text. Reset leaves it
		/// unchanged.
		/// </summary>
		protected internal TextBuffer ExcludedShipmentIds= new TextBuffer();
		protected internal TextBuffer ManifestArtifactFile= new TextBuffer();
		/// <summary>
		/// When this holds text, FetchManifest passes the artifact data to jp with it. When it is
		/// empty, the data goes into ManifestArtifactFile.
		/// </summary>
		protected internal TextBuffer ManifestArtifactLink= new TextBuffer();
		protected internal TextBuffer ShipmentId= new TextBuffer();
		protected internal TextBuffer RequestedShippingPoint= new TextBuffer();
		protected internal TextBuffer SpareBuffer= new TextBuffer();
		protected internal TextBuffer OptionalNote= new TextBuffer();
		protected internal TextBuffer D2POOfficeId= new TextBuffer();
		protected internal TextBuffer PaidByCustomerNumber= new TextBuffer();
		/// <summary>
		/// WriteSettlementInfoXml writes a settlement-info block when this holds text, even in
		/// non-contract mode.
		/// </summary>
		protected internal TextBuffer PromoCode= new TextBuffer();
		/// <summary>
		/// Owner and state go straight to the base constructor, and the field initializers above
		/// have already created every buffer, party object and list.
		/// </summary>
		public ShipmentRequest3(object owner, object state) : base(owner, state)
		{
		}
		/// <summary>
		/// The address, contact and list getters return the field itself, so a caller that changes
		/// the returned object changes this request's state.
		/// </summary>
		public SearchCriteria GetSenderAddress()
		{
			return SenderAddress;
		}
		public ContactInfo GetSenderContact()
		{
			return SenderContact;
		}
		public SearchCriteria GetReceiverAddress()
		{
			return ReceiverAddress;
		}
		public ContactInfo GetReceiverContact()
		{
			return ReceiverContact;
		}
		public SearchCriteria GetManifestAddress()
		{
			return ManifestAddress;
		}
		public ContactInfo GetManifestContact()
		{
			return ManifestContact;
		}
		public ItemList GetManifests()
		{
			return Manifests;
		}
		public ItemList GetNotifications()
		{
			return Notifications;
		}
		public ItemList GetShipments()
		{
			return Shipments;
		}
		public string GetCommercialInvoiceLink()
		{
			return CommercialInvoiceLink.k();
		}
		public string GetReturnLabelLink()
		{
			return ReturnLabelLink.k();
		}
		public bool GetCodIncludePostage()
		{
			return CodIncludePostage;
		}
		public string GetGroupIds()
		{
			return GroupIds.k();
		}
		public int GetLabelImageType()
		{
			return LabelImageType;
		}
		public string GetManifestArtifactFile()
		{
			return ManifestArtifactFile.k();
		}
		public string GetManifestArtifactLink()
		{
			return ManifestArtifactLink.k();
		}
		public int GetPaymentType()
		{
			return PaymentType;
		}
		public string GetRequestedShippingPoint()
		{
			return RequestedShippingPoint.k();
		}
		/// <summary>
		/// These convenience getters read single parts of SenderAddress and ManifestAddress. They
		/// follow any replacement made through SetSenderAddress or SetManifestAddress because they
		/// look the field up on each call.
		/// </summary>
		public string GetSenderAddressLine1()
		{
			return SenderAddress.GetStreet();
		}
		public string GetSenderCity()
		{
			return SenderAddress.GetCity();
		}
		public string GetSenderCountryCode()
		{
			return SenderAddress.GetCountry();
		}
		public string GetSenderProvince()
		{
			return SenderAddress.GetProvince();
		}
		public string GetSenderPostalCode()
		{
			return SenderAddress.GetPostalCode();
		}
		public string GetManifestAddressLine1()
		{
			return ManifestAddress.GetStreet();
		}
		public string GetManifestCity()
		{
			return ManifestAddress.GetCity();
		}
		/// <summary>
		/// The company and phone come from the same ContactInfo members that
		/// WriteContactAndAddressXml writes as company and phone.
		/// </summary>
		public string GetManifestCompany()
		{
			return ManifestContact.k();
		}
		public string GetManifestPhone()
		{
			return ManifestContact.P();
		}
		public string GetManifestProvince()
		{
			return ManifestAddress.GetProvince();
		}
		public string GetManifestPostalCode()
		{
			return ManifestAddress.GetPostalCode();
		}
		public string GetShipmentId()
		{
			return ShipmentId.k();
		}
		public string GetD2POOfficeId()
		{
			return D2POOfficeId.k();
		}
		public int GetLabelSize()
		{
			return LabelSize;
		}
		/// <summary>
		/// These setters swap in the caller's object. References obtained earlier from the matching
		/// getter still point to the old one.
		/// </summary>
		public void SetSenderAddress(SearchCriteria value)
		{
			SenderAddress = value;
		}
		public void SetSenderContact(ContactInfo value)
		{
			SenderContact = value;
		}
		public void SetReceiverAddress(SearchCriteria value)
		{
			ReceiverAddress = value;
		}
		public void SetReceiverContact(ContactInfo value)
		{
			ReceiverContact = value;
		}
		public void SetManifestAddress(SearchCriteria value)
		{
			ManifestAddress = value;
		}
		public void SetManifestContact(ContactInfo value)
		{
			ManifestContact = value;
		}
		/// <summary>
		/// Unlike SetSenderAddress, this keeps the existing SearchCriteria instance and calls
		/// LoadFrom on it. References obtained from GetSenderAddress therefore still refer to the
		/// live field.
		/// </summary>
		public void SetSenderAddressFrom(AddressData value)
		{
			SenderAddress.LoadFrom(value);
		}
		public void SetManifestAddressFrom(AddressData value)
		{
			ManifestAddress.LoadFrom(value);
		}
		public void SetCodIncludePostage(bool value)
		{
			CodIncludePostage = value;
		}
		public void SetReturnLabelLink(string value)
		{
			ReturnLabelLink.V(value);
		}
		public void SetGroupIds(string value)
		{
			GroupIds.V(value);
		}
		public void SetLabelImageType(int value)
		{
			// Accepts 0, 1 and 2 only. For example, -1 makes value < 0 true, the inner expression
			// false and the test true, so it throws; 3 fails value < 3 and also throws error 528.
			// The field keeps its old value when the call throws.
			if (!(value < 0 ? false : value < 3))
			{
				throw new EngineException(528, "Invalid Image Type");
			}
			LabelImageType = value;
		}
		public void SetLabelSize(int value)
		{
			LabelSize = value;
		}
		public void SetManifestArtifactLink(string value)
		{
			ManifestArtifactLink.V(value);
		}
		public void SetPaymentType(int value)
		{
			PaymentType = value;
		}
		public void SetRequestedShippingPoint(string value)
		{
			RequestedShippingPoint.V(value);
		}
		public void SetShipmentId(string value)
		{
			ShipmentId.V(value);
		}
		public void SetD2POOfficeId(string value)
		{
			D2POOfficeId.V(value);
		}
		/// <summary>
		/// Writes one party block named elementName. The same name is passed to writer.R first and
		/// writer.C last, and "address-details" is handled the same way inside it. Which optional
		/// children appear depends on elementName compared against the literals below through
		/// this.y.
		/// </summary>
		protected internal void WriteContactAndAddressXml(XmlWriter writer, SearchCriteria address, ContactInfo contact, string elementName)
		{
			writer.R(elementName);
			writer.i("name", contact.o());
			writer.i("company", contact.k());
			// Only "sender" gets a contact-phone, written through writer.e with true. Only
			// "destination" gets client-voice-number. Any other elementName gets no phone element.
			bool skip = !(this.y(elementName, "sender") == 0);
			if (!skip)
			{
				writer.e("contact-phone", contact.P(), true);
			}
			else
			{
				skip = !(this.y(elementName, "destination") == 0);
				if (!skip)
				{
					writer.i("client-voice-number", contact.P());
				}
			}
			// address-line-1 goes through writer.e with true, while the other address parts go
			// through writer.i. The two writer calls are kept apart on purpose, so keep this split
			// when adding fields.
			writer.R("address-details");
			writer.e("address-line-1", address.GetStreet(), true);
			writer.i("address-line-2", address.GetUnit());
			writer.i("city", address.GetCity());
			writer.i("prov-state", address.GetProvince());
			// Writes country-code for the sender when a contract id is set, and for every other
			// party except return-recipient. It never writes it for cod-remittance, because the
			// final "|| == 0" term overrides the rest.
			skip = !((this.y(elementName, "sender") != 0 || R(Settings.g()) > 0) && this.y(elementName, "return-recipient") != 0) || this.y(elementName, "cod-remittance") == 0;
			if (!skip)
			{
				writer.e("country-code", address.GetCountry(), true);
			}
			writer.i("postal-zip-code", address.GetPostalCode());
			writer.C("address-details");
			writer.C(elementName);
		}
		/// <summary>
		/// Writes one notification element for each NotificationRecipient in Notifications order,
		/// starting at index 0. No enclosing element is written here. An empty list writes nothing.
		/// </summary>
		protected internal void WriteNotificationsXml(XmlWriter writer)
		{
			for (int index = 0;index < Notifications.r();index++)
			{
				NotificationRecipient recipient = (NotificationRecipient)Notifications.C(index);
				writer.R("notification");
				writer.i("email", recipient.o());
				// The three flags are written as the lowercase literals "true" and "false".
				// bool.ToString() would give "True" or "False" instead.
				writer.i("on-shipment", recipient.N() ? "true" : "false");
				writer.i("on-exception", recipient.h() ? "true" : "false");
				writer.i("on-delivery", recipient.B() ? "true" : "false");
				writer.C("notification");
			}
		}
		/// <summary>
		/// Splits the references text at ';' into customer-ref-1 and customer-ref-2. Text after a
		/// second ';' is not used.
		/// </summary>
		protected internal void WriteReferencesXml(XmlWriter writer, string references)
		{
			TextBuffer buffer = new TextBuffer();
			TextBuffer firstReference = new TextBuffer();
			TextBuffer secondReference = new TextBuffer();
			int firstEnd = 0;
			int secondEnd = 0;
			buffer.V(references);
			firstEnd = buffer.R(";");
			// When the search result is not above 0, a ';' is passed to buffer.k and the search is
			// run again. This gives firstEnd a result for input that has no separator.
			bool found = firstEnd > 0;
			if (!found)
			{
				buffer.k(";");
				firstEnd = 0;
				firstEnd = buffer.R(";");
			}
			buffer.J(0, firstEnd);
			firstReference.V(buffer.k());
			// The second reference is parsed only when R(references) is greater than firstEnd + 1.
			// Otherwise secondReference stays as it was built, and customer-ref-2 is written from
			// it anyway.
			found = R(references) <= firstEnd + 1;
			if (!found)
			{
				buffer.V(references);
				// The second search starts at firstEnd + 1, just past the first separator. If it
				// finds nothing above 0, a ';' is again passed to buffer.k before the search is
				// retried.
				secondEnd = buffer.r(";", firstEnd + 1);
				found = secondEnd > 0;
				if (!found)
				{
					buffer.k(";");
					secondEnd = 0;
					secondEnd = buffer.r(";", firstEnd + 1);
				}
				buffer.J(firstEnd + 1, secondEnd);
				secondReference.V(buffer.k());
			}
			// The references block is written on every call, with both customer-ref elements, even
			// when references has no text.
			writer.k("references", true);
			writer.i("customer-ref-1", firstReference.k());
			writer.i("customer-ref-2", secondReference.k());
			writer.C("references");
		}
		/// <summary>
		/// The settlement-info block is skipped only when both conditions hold: non-contract mode
		/// and an empty PromoCode. In non-contract mode with a promo code, the block holds only
		/// promo-code.
		/// </summary>
		protected internal void WriteSettlementInfoXml(XmlWriter writer)
		{
			bool skip = R(Settings.g()) <= 0 && !(PromoCode.Q() > 0);
			if (!skip)
			{
				writer.R("settlement-info");
				writer.e("promo-code", PromoCode.k(), false);
				// paid-by-customer, contract-id and intended-method-of-payment are written only in
				// contract mode. contract-id uses Settings.g(), the same value that selects the
				// mode.
				skip = R(Settings.g()) <= 0;
				if (!skip)
				{
					writer.i("paid-by-customer", PaidByCustomerNumber.k());
					writer.i("contract-id", Settings.g());
					writer.i("intended-method-of-payment", GetPaymentMethodName(this.GetPaymentType()));
				}
				writer.C("settlement-info");
			}
		}
		/// <summary>
		/// Writes the options block for the Package at index. The block is left out only when M is
		/// at most 0 or equal to RequestBase.WW, FO() is not 1, 2, 4 or 6, and R(package.YX()) is
		/// 0. An M outside those values opens the block even if none of the flag bits tested below
		/// is set.
		/// </summary>
		protected internal void WriteOptionsXml(XmlWriter writer, int index)
		{
			Package package = (Package)Shipments.C(index);
			bool skip = (M <= 0L || M == RequestBase.WW) && (package.FO() != 2 && package.FO() != 1 && package.FO() != 6 && package.FO() != 4) && R(package.YX()) == 0;
			if (!skip)
			{
				writer.k("options", true);
				// The FO() value decides which options appear, in this order: 2 gives SO; 1 gives
				// SO and then PA18; 6 gives SO and then PA19; 4 gives LAD alone. Any other value
				// gives none of them.
				skip = package.FO() != 2 && package.FO() != 1 && !(package.FO() == 6);
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "SO");
					writer.C("option");
				}
				skip = !(package.FO() == 1);
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "PA18");
					writer.C("option");
				}
				skip = !(package.FO() == 6);
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "PA19");
					writer.C("option");
				}
				skip = !(package.FO() == 4);
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "LAD");
					writer.C("option");
				}
				// COV is written whenever R(package.YX()) is not 0, and that same text becomes
				// option-amount.
				skip = R(package.YX()) == 0;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "COV");
					writer.i("option-amount", package.YX());
					writer.C("option");
				}
				// The remaining options each depend on one bit of M: awt gives COD, WB gives HFP,
				// WV gives DNS, Wj gives D2PO, Ws gives RASE, Wz gives RTS, and XL gives ABAN.
				// They are written in that order whenever their bits are set together.
				skip = (M & RequestBase.awt) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "COD");
					writer.i("option-amount", package.w());
					writer.i("option-qualifier-1", CodIncludePostage ? "true" : "false");
					// option-qualifier-2 comes from GetPaymentQualifierCode(package.R()). For
					// example, 2 gives "MOCC", while 0 or 5 give "" and the element is still
					// written.
					writer.i("option-qualifier-2", GetPaymentQualifierCode(package.R()));
					writer.C("option");
				}
				skip = (M & RequestBase.WB) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "HFP");
					writer.C("option");
				}
				skip = (M & RequestBase.WV) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "DNS");
					writer.C("option");
				}
				skip = (M & RequestBase.Wj) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "D2PO");
					// The office id comes from D2POOfficeId, which Reset leaves unchanged. Set it
					// before writing a D2PO shipment.
					writer.i("option-qualifier-2", this.GetD2POOfficeId());
					writer.C("option");
				}
				skip = (M & RequestBase.Ws) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "RASE");
					writer.C("option");
				}
				skip = (M & RequestBase.Wz) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "RTS");
					writer.C("option");
				}
				skip = (M & RequestBase.XL) == 0L;
				if (!skip)
				{
					writer.k("option", true);
					writer.i("option-code", "ABAN");
					writer.C("option");
				}
				writer.C("options");
			}
		}
		/// <summary>
		/// Reads the reply for the Package at index: first the identifiers, then five linked
		/// documents, then the prices. Each fetched document is either passed to jp with a
		/// destination text or stored on the Package or on this object.
		/// </summary>
		protected internal void FetchShipmentLabels(int index)
		{
			Package package = (Package)Shipments.C(index);
			long deadline;
			TextBuffer mediaType, href, path, data;
			// Contract replies carry tracking-pin, return-tracking-pin and shipment-id under
			// /shipment-info. Non-contract replies are read for tracking-pin and shipment-id only,
			// so package.aQ is not called.
			bool skip = R(Settings.g()) <= 0;
			if (!skip)
			{
				package.az(U("/shipment-info/tracking-pin"));
				package.aQ(U("/shipment-info/return-tracking-pin"));
				SetShipmentId(U("/shipment-info/shipment-id"));
			}
			else
			{
				package.az(U("/non-contract-shipment-info/tracking-pin"));
				SetShipmentId(U("/non-contract-shipment-info/shipment-id"));
			}
			// Calls rd() repeatedly until TimeSource.t() passes the value it had here plus 500.
			// This wait runs on every call, before any label link is read.
			deadline = TimeSource.t() + 500L;
			while (TimeSource.t() < deadline)
			{
				rd();
			}
			mediaType = new TextBuffer();
			href = new TextBuffer();
			path = new TextBuffer();
			data = new TextBuffer();
			// The label, returnLabel, codRemittanceReturnLabel, codRemittanceLabel and
			// commercialInvoice links are handled in that order with the same steps. Each one runs
			// only if axm.jK(path) is true for its link path. The href and media-type are read,
			// this.P fills data, and the l() calls on the buffers between links keep one link's
			// values from carrying into the next.
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='label']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='label']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				// A label goes to jp with package.Ym() when that text is set. Otherwise it is
				// stored with package.N, and the same fallback pattern is used for package.Ys()
				// and package.U() in the next two links.
				skip = R(package.Ym()) <= 0;
				if (!skip)
				{
					jp(package.Ym(), data);
				}
				else
				{
					package.N(data.k(), false);
				}
			}
			mediaType.l();
			href.l();
			data.l();
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='returnLabel']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='returnLabel']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				skip = R(package.Ys()) <= 0;
				if (!skip)
				{
					jp(package.Ys(), data);
				}
				else
				{
					package.o(data.k(), false);
				}
			}
			mediaType.l();
			href.l();
			data.l();
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='codRemittanceReturnLabel']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='codRemittanceReturnLabel']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				skip = R(package.U()) <= 0;
				if (!skip)
				{
					jp(package.U(), data);
				}
				else
				{
					package.i(data.k());
				}
			}
			mediaType.l();
			href.l();
			data.l();
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='codRemittanceLabel']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='codRemittanceLabel']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				skip = this.CodRemittanceLabelUrl.Q() <= 0;
				if (!skip)
				{
					jp(this.CodRemittanceLabelUrl.k(), data);
				}
				else
				{
					CodRemittanceLabelLink.V(data.k());
				}
			}
			mediaType.l();
			href.l();
			data.l();
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='commercialInvoice']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='commercialInvoice']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				skip = ReturnLabelLink.Q() <= 0;
				if (!skip)
				{
					jp(ReturnLabelLink.k(), data);
				}
				else
				{
					CommercialInvoiceLink.y(data.i());
				}
			}
			// Prices are fetched for the same index only after all label links, so callers that
			// need prices must go through this method or call FetchShipmentPrices themselves.
			FetchShipmentPrices(index);
		}
		/// <summary>
		/// Copies the tax and amount values from the price document into the Package at index. It
		/// then adds up the option prices and adjustments into separate charge and credit totals,
		/// which are stored on the Package as text.
		/// </summary>
		protected internal void FetchShipmentPrices(int index)
		{
			TextBuffer mediaType = new TextBuffer();
			TextBuffer href = new TextBuffer();
			TextBuffer path = new TextBuffer();
			TextBuffer data = new TextBuffer();
			Package package = (Package)Shipments.C(index);
			ServiceClient reply;
			TextBuffer amount, credits, charges;
			int creditTotal, chargeTotal, position, dot;
			// Contract mode follows the 'price' link, while non-contract mode follows the
			// 'receipt' link. If neither link is present, href keeps its new empty state and the
			// amount block below is skipped.
			bool skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-info/links/link[@rel='price']");
			else
				path.V("/non-contract-shipment-info/links/link[@rel='receipt']");
			skip = !axm.jK(path.k());
			if (!skip)
			{
				axm.jt(path.k());
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
			}
			skip = href.Q() <= 0;
			if (!skip)
			{
				this.P(href, mediaType, data);
				// A separate ServiceClient parses the price document, so the five amount lookups
				// do not use axm.
				reply = new ServiceClient(null, new object());
				reply.a();
				reply.Z(true);
				reply.s(true);
				reply.jj(data.k());
				reply.jt("/");
				package.aF(reply.wo());
				// The five values map in this order: pre-tax-amount or base-amount to package.k;
				// gst to package.a; hst to package.m; pst to package.d; due-amount or
				// charge-amount to package.an.
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/pre-tax-amount");
				else
					path.V("/non-contract-shipment-receipt/cc-receipt-details/base-amount");
				package.k(F(reply, path.k()));
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/gst-amount");
				else
					path.V("/non-contract-shipment-receipt/cc-receipt-details/gst-amount");
				package.a(F(reply, path.k()));
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/hst-amount");
				else
					path.V("/non-contract-shipment-receipt/cc-receipt-details/hst-amount");
				package.m(F(reply, path.k()));
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/pst-amount");
				else
					path.V("/non-contract-shipment-receipt/cc-receipt-details/pst-amount");
				package.d(F(reply, path.k()));
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/due-amount");
				else
					path.V("/non-contract-shipment-receipt/cc-receipt-details/charge-amount");
				package.an(F(reply, path.k()));
			}
			amount = new TextBuffer();
			credits = new TextBuffer();
			charges = new TextBuffer();
			creditTotal = 0;
			chargeTotal = 0;
			// The XPath positions start at 1, so the loop builds paths such as
			// ".../priced-option[1]/option-price" and then [2], stopping at the first position for
			// which axm.jK is false.
			position = 1;
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-price/priced-options/priced-option[");
			else
				path.V("/non-contract-shipment-receipt/priced-options/priced-option[");
			path.l(position);
			path.k("]/option-price");
			while (axm.jK(path.k()))
			{
				amount.V(U(path.k()));
				// Every option-price text is split at its '.' into the part before and the part
				// after. The two parts are joined again, and amount.J() then adds the result to
				// chargeTotal. The adjustment loop below handles its costs the same way.
				path.V(amount.k());
				dot = 0;
				dot = amount.R(".");
				amount.J(0, dot);
				amount.k(path.iu(dot + 1));
				chargeTotal += amount.J();
				position++;
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/priced-options/priced-option[");
				else
					path.V("/non-contract-shipment-receipt/priced-options/priced-option[");
				path.l(position);
				path.k("]/option-price");
			}
			position = 1;
			skip = R(Settings.g()) <= 0;
			if (!skip)
				path.V("/shipment-price/adjustments/adjustment[");
			else
				path.V("/non-contract-shipment-receipt/adjustments/adjustment[");
			path.l(position);
			path.k("]/adjustment-cost");
			while (axm.jK(path.k()))
			{
				amount.V(U(path.k()));
				path.V(amount.k());
				dot = 0;
				dot = amount.R(".");
				amount.J(0, dot);
				amount.k(path.iu(dot + 1));
				// Adjustment costs for which amount.h("-") is true have amount.iA(1) applied and
				// are added to creditTotal. All other adjustments go into chargeTotal along with
				// the option prices.
				skip = !amount.h("-");
				if (!skip)
				{
					amount.iA(1);
					creditTotal += amount.J();
				}
				else
				{
					chargeTotal += amount.J();
				}
				position++;
				skip = R(Settings.g()) <= 0;
				if (!skip)
					path.V("/shipment-price/adjustments/adjustment[");
				else
					path.V("/non-contract-shipment-receipt/adjustments/adjustment[");
				path.l(position);
				path.k("]/adjustment-cost");
			}
			// Both totals start at 0, so a reply with no priced options and no adjustments still
			// stores the text that k produces for 0.
			k(creditTotal, credits);
			k(chargeTotal, charges);
			package.ag(credits.k());
			package.aB(charges.k());
		}
		protected internal string GetLabelFormat(int value)
		{
			// Label formats are named only from ShipmentVersion 6 upward. With the Reset default
			// of 8, value 1 gives "PDF" and value 2 gives "ZPL". Value 0, any other value, or any
			// version below 6 gives "".
			if (!(ShipmentVersion < 6))
			{
				switch (value)
				{
				case 1:
					return "PDF";
				case 2:
					return "ZPL";
				case 0:
				default:
					return "";
				}
			}
			return "";
		}
		protected internal string GetLabelSizeText(int value)
		{
			// Only 1 selects "4x6". Case 0 breaks out to the same "8.5x11" that every other value
			// gets.
			switch (value)
			{
			case 1:
				return "4x6";
			case 0:
				break;
			}
			return "8.5x11";
		}
		protected internal string GetPaymentMethodName(int value)
		{
			switch (value)
			{
			case 1:
				return "CreditCard";
			case 0:
				break;
			}
			return "Account";
		}
		/// <summary>
		/// 3 and 4 both give "CHQ", 1 gives "CSH" and 2 gives "MOCC". Any other value, including 0,
		/// gives an empty string.
		/// </summary>
		protected internal string GetPaymentQualifierCode(int value)
		{
			switch (value)
			{
			case 1:
				return "CSH";
			case 2:
				return "MOCC";
			case 4:
				return "CHQ";
			case 3:
				return "CHQ";
			default:
				return "";
			}
		}
		/// <summary>
		/// Restores this class's defaults and then calls base.Reset last. The receiver party, COD
		/// recipient, ExcludedShipmentIds, D2POOfficeId, ReturnLabelLink, CommercialInvoiceLink and
		/// the COD remittance label texts keep their values across a reset.
		/// </summary>
		public override void Reset()
		{
			GroupIds.l();
			CodIncludePostage = false;
			FreeFormNote.l();
			ProcessingMode = 1;
			SenderAddress.Reset();
			SenderContact.g();
			ManifestAddress.Reset();
			ManifestContact.g();
			ShowPackagingInstructions = false;
			// Goes through the setter, so the default of 1 passes the 0 to 2 range check.
			SetLabelImageType(1);
			Shipments.Clear();
			PaymentType = 0;
			ManifestArtifactFile.l();
			Manifests.Clear();
			ManifestArtifactLink.l();
			Notifications.Clear();
			RequestedShippingPoint.l();
			axo = true;
			ShipmentId.l();
			OptionalNote.l();
			LabelSize = 0;
			// This default version of 8 sets the version numbers in both media types and
			// namespaces, and it also makes GetLabelFormat return names.
			ShipmentVersion = 8;
			PaidByCustomerNumber.l();
			PromoCode.l();
			base.Reset();
		}
		/// <summary>
		/// Voids a shipment through its own ClientBase request, owned by this object, using the
		/// shipment media type for the current ShipmentVersion. The method always returns 0 unless
		/// it throws.
		/// </summary>
		public int VoidShipment(string shipmentId)
		{
			int result = 0;
			ClientBase request = new ClientBase(this, new object());
			TextBuffer mediaType = new TextBuffer();
			AppendShipmentMediaType(mediaType);
			request.ag(mediaType.k());
			request.Wn(0L);
			request.aE(0);
			request.aL(Settings.a());
			request.aV(Settings.F());
			TextBuffer url = new TextBuffer();
			url.V(Settings.E());
			// A '/' is added only when Settings.E() does not already end with one, so the base
			// never has a doubled or missing slash. Settings.X() then appears twice, giving the
			// form base/rs/X/X/shipment/shipmentId.
			bool endsWithSlash = url.d("/");
			if (!endsWithSlash)
				url.k("/");
			url.k("rs/");
			url.k(Settings.X());
			url.k("/");
			url.k(Settings.X());
			url.k("/shipment/");
			url.k(shipmentId);
			try
			{
				request.m(url.k());
			}
			catch (EngineException ex)
			{
				// The counts 24 and 25 are the character lengths of the two literals passed with
				// them. Both cases become error 527 with a specific message, and any other
				// EngineException is rethrown.
				bool other = !(o("HTTP protocol error. 404", ex.w(), 24) == 0);
				if (!other)
					throw new EngineException(527, "The resource was not found so the shipment id is incorrect or the shipment has already been voided.");
				other = !(o("HTTP protocol error. 8064", ex.w(), 25) == 0);
				if (!other)
					throw new EngineException(527, "The shipment has been transmitted and cannot be voided.");
				throw ex;
			}
			return result;
		}
		/// <summary>
		/// Follows the stored links of the Manifest at index. It fetches the manifest document,
		/// then its artifact and details documents, and copies about thirty details values into
		/// that Manifest. It always returns 0 unless it throws.
		/// </summary>
		public int FetchManifest(int index)
		{
			int result = 0;
			TextBuffer data = new TextBuffer();
			TextBuffer mediaType = new TextBuffer();
			TextBuffer href = new TextBuffer();
			Manifest manifest = (Manifest)Manifests.C(index);
			href.V(manifest.kq());
			mediaType.V(manifest.Z());
			this.P(href, mediaType, data);
			axp.V(href.k());
			I.V(data.k());
			axm.a();
			axm.Z(true);
			axm.s(true);
			axm.jj(data.k());
			href.l();
			mediaType.l();
			data.l();
			ServiceClient details;
			bool skip = !axm.jK("/manifest/links/link[@rel='artifact']");
			if (!skip)
			{
				axm.jt("/manifest/links/link[@rel='artifact']");
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
				// When ManifestArtifactLink holds text, the artifact goes to jp with it. Otherwise
				// it is stored in ManifestArtifactFile.
				skip = ManifestArtifactLink.Q() <= 0;
				if (!skip)
				{
					jp(ManifestArtifactLink.k(), data);
				}
				else
				{
					ManifestArtifactFile.y(data.i());
				}
			}
			href.l();
			mediaType.l();
			data.l();
			skip = !axm.jK("/manifest/links/link[@rel='details']");
			if (!skip)
			{
				axm.jt("/manifest/links/link[@rel='details']");
				href.V(axm.U("href"));
				mediaType.V(axm.U("media-type"));
				this.P(href, mediaType, data);
			}
			// details is built and every value below is read from it even when no details link was
			// found. In that case details is built from data as it stood after the l() call.
			details = new ServiceClient(null, new object());
			details.a();
			details.Z(true);
			details.s(true);
			details.jj(data.k());
			manifest.qn(F(details, "/manifest-details/po-number"));
			manifest.qE(F(details, "/manifest-details/final-shipping-point"));
			manifest.qi(F(details, "/manifest-details/shipping-point-name"));
			manifest.qp(F(details, "/manifest-details/shipping-point-id"));
			manifest.a(F(details, "/manifest-details/mailed-by-customer"));
			manifest.qa(F(details, "/manifest-details/mailed-on-behalf-of"));
			manifest.qt(F(details, "/manifest-details/paid-by-customer"));
			manifest.qO(F(details, "/manifest-details/customer-ref"));
			manifest.qd(F(details, "/manifest-details/manifest-date"));
			manifest.qf(F(details, "/manifest-details/manifest-time"));
			manifest.qc(F(details, "/manifest-details/contract-id"));
			manifest.U(F(details, "/manifest-details/cc-receipt-details/merchant-name"));
			manifest.Z(F(details, "/manifest-details/cc-receipt-details/merchant-url"));
			manifest.qy(F(details, "/manifest-details/cc-receipt-details/name-on-card"));
			manifest.v(F(details, "/manifest-details/cc-receipt-details/auth-code"));
			manifest.k(F(details, "/manifest-details/cc-receipt-details/auth-timestamp"));
			manifest.g(F(details, "/manifest-details/manifest-pricing-info/base-cost"));
			manifest.qW(F(details, "/manifest-details/manifest-pricing-info/automation-discount"));
			manifest.qg(F(details, "/manifest-details/manifest-pricing-info/options-and-surcharges"));
			manifest.qS(F(details, "/manifest-details/manifest-pricing-info/gst"));
			manifest.qm(F(details, "/manifest-details/manifest-pricing-info/hst"));
			manifest.qL(F(details, "/manifest-details/manifest-pricing-info/pst"));
			manifest.qj(F(details, "/manifest-details/manifest-pricing-info/total-due-cpc"));
			manifest.qq(F(details, "/manifest-details/manifest-address/manifest-name"));
			manifest.y(F(details, "/manifest-details/manifest-address/address-line-1"));
			manifest.q(F(details, "/manifest-details/manifest-address/address-line-2"));
			manifest.d(F(details, "/manifest-details/manifest-address/city"));
			manifest.E(F(details, "/manifest-details/manifest-address/prov-state"));
			manifest.m(F(details, "/manifest-details/manifest-address/country-code"));
			manifest.i(F(details, "/manifest-details/manifest-address/postal-zip-code"));
			return result;
		}
		/// <summary>
		/// Searches manifests between the two dates. The dates are added to the relative URL
		/// exactly as passed, and Manifests is then rebuilt from the reply. It always returns 0
		/// unless it throws.
		/// </summary>
		public int FindManifests(string startDate, string endDate)
		{
			int result = 0;
			TextBuffer url = new TextBuffer();
			TextBuffer mediaType = new TextBuffer();
			url.V("rs/");
			url.k(Settings.X());
			url.k("/");
			url.k(Settings.X());
			url.k("/manifest?start=");
			url.k(startDate);
			url.k("&end=");
			url.k(endDate);
			AppendManifestMediaType(mediaType);
			ag(mediaType.k());
			this.q(url.k());
			o();
			TextBuffer path = new TextBuffer();
			url.l();
			// Manifests is cleared only after the request steps have run, so an exception raised
			// by them leaves the earlier list in place.
			Manifests.Clear();
			int count = this.i("/manifests/", "link");
			int position = 1;
			// One Manifest is added for each of the count positions, including those whose
			// "/manifests/[n]" path gives false from axm.jK. For a count of 3, the paths are [1],
			// [2] and [3], and Manifests ends with 3 entries.
			while (position <= count)
			{
				Manifest manifest = new Manifest();
				path.V("/manifests/[");
				path.l(position);
				path.k("]");
				bool skip = !axm.jK(path.k());
				if (!skip)
				{
					axm.jt(path.k());
					manifest.qr(axm.U("href"));
					manifest.qH(axm.U("media-type"));
				}
				Manifests.Add(manifest);
				position++;
			}
			return result;
		}
		/// <summary>
		/// Builds a transmit-set document from GroupIds, RequestedShippingPoint, PaymentType, the
		/// manifest party and ExcludedShipmentIds. It sends the document to the manifest resource
		/// and rebuilds Manifests from the reply in the same way as FindManifests.
		/// </summary>
		public int TransmitManifest()
		{
			XmlWriter writer = new XmlWriter();
			TextBuffer ids = new TextBuffer();
			TextBuffer header = new TextBuffer();
			int result = 0;
			AppendManifestNamespace(ids);
			// The root element name carries its own xmlns attribute. The namespace text comes from
			// AppendManifestNamespace, which is filled into ids before ids is reused for the group
			// list.
			header.V("transmit-set xmlns=\"");
			header.i(ids.i());
			header.k("\"");
			writer.k(header.k(), true);
			writer.k("group-ids", true);
			ids.V(GroupIds.k());
			int comma = ids.R(",");
			int previous = -1;
			TextBuffer url;
			int count, position;
			Manifest manifest;
			bool skip = comma >= 0;
			if (!skip)
			{
				writer.e("group-id", GroupIds.k(), true);
			}
			else
			{
				while (comma >= 0)
				{
					// previous starts at -1, so the first segment begins at index 0. Each step
					// reloads ids from GroupIds, moves previous to the current comma and searches
					// again from the character after it. The tail after the last comma is written
					// through writer.e with true.
					skip = previous + 1 >= comma - 1;
					if (!skip)
					{
						ids.J(previous + 1, comma - 1);
						writer.i("group-id", ids.k());
					}
					ids.V(GroupIds.k());
					previous = comma;
					comma = ids.r(",", previous + 1);
					skip = comma >= 0;
					if (!skip)
					{
						ids.P(previous + 1);
						writer.e("group-id", ids.k(), true);
					}
				}
			}
			writer.C("group-ids");
			writer.i("requested-shipping-point", RequestedShippingPoint.k());
			writer.i("detailed-manifests", "true");
			writer.i("method-of-payment", GetPaymentMethodName(PaymentType));
			// manifest-name, address-line-2 and country-code go through writer.i. Company, phone
			// and the other address parts go through writer.e with true.
			writer.k("manifest-address", true);
			writer.i("manifest-name", ManifestContact.o());
			writer.e("manifest-company", ManifestContact.k(), true);
			writer.e("phone-number", ManifestContact.P(), true);
			writer.k("address-details", true);
			writer.e("address-line-1", ManifestAddress.GetStreet(), true);
			writer.i("address-line-2", ManifestAddress.GetUnit());
			writer.e("city", ManifestAddress.GetCity(), true);
			writer.e("prov-state", ManifestAddress.GetProvince(), true);
			writer.i("country-code", ManifestAddress.GetCountry());
			writer.e("postal-zip-code", ManifestAddress.GetPostalCode(), true);
			writer.C("address-details");
			writer.C("manifest-address");
			// The excluded-shipments block appears only when ExcludedShipmentIds holds text, and
			// its list is split with the same comma walk used for group ids.
			skip = ExcludedShipmentIds.Q() <= 0;
			if (!skip)
			{
				writer.k("excluded-shipments", true);
				ids.V(ExcludedShipmentIds.k());
				comma = ids.R(",");
				previous = -1;
				skip = comma >= 0;
				if (!skip)
				{
					writer.e("shipment-id", ExcludedShipmentIds.k(), true);
				}
				else
				{
					while (comma >= 0)
					{
						skip = previous + 1 >= comma - 1;
						if (!skip)
						{
							ids.J(previous + 1, comma - 1);
							writer.i("shipment-id", ids.k());
						}
						ids.V(ExcludedShipmentIds.k());
						previous = comma;
						comma = ids.r(",", previous + 1);
						skip = comma >= 0;
						if (!skip)
						{
							ids.P(previous + 1);
							writer.e("shipment-id", ids.k(), true);
						}
					}
				}
				writer.C("excluded-shipments");
			}
			writer.C("transmit-set");
			// The url buffer first carries the manifest media type, which is passed to both ag and
			// ac. It is then rebuilt as rs/X/X/manifest for X, which sends the written document.
			url = new TextBuffer();
			AppendManifestMediaType(url);
			ag(url.k());
			ac(url.k());
			url.V("rs/");
			url.k(Settings.X());
			url.k("/");
			url.k(Settings.X());
			url.k("/manifest");
			X(url.k(), writer.k());
			o();
			Manifests.Clear();
			count = this.i("/manifests/", "link");
			position = 1;
			while (position <= count)
			{
				manifest = new Manifest();
				ids.V("/manifests/[");
				ids.l(position);
				ids.k("]");
				skip = !axm.jK(ids.k());
				if (!skip)
				{
					axm.jt(ids.k());
					manifest.qr(axm.U("href"));
					manifest.qH(axm.U("media-type"));
				}
				Manifests.Add(manifest);
				position++;
			}
			return result;
		}
		/// <summary>
		/// The media type is built from "application/vnd.cpc.shipment-v", ShipmentVersion and
		/// "+xml", in that order. With version 8 it ends in "shipment-v8+xml". The method always
		/// returns 0.
		/// </summary>
		protected internal int AppendShipmentMediaType(TextBuffer buffer)
		{
			int result = 0;
			buffer.V("application/vnd.cpc.shipment-v");
			buffer.l(ShipmentVersion);
			buffer.k("+xml");
			return result;
		}
		/// <summary>
		/// This is built the same way as the shipment media type but with "manifest-v". Because
		/// FindManifests and TransmitManifest use it, changing ShipmentVersion changes what they
		/// request.
		/// </summary>
		protected internal int AppendManifestMediaType(TextBuffer buffer)
		{
			int result = 0;
			buffer.V("application/vnd.cpc.manifest-v");
			buffer.l(ShipmentVersion);
			buffer.k("+xml");
			return result;
		}
		/// <summary>
		/// Ends with "manifest-v" followed by ShipmentVersion and has no "+xml" suffix.
		/// TransmitManifest places it in the xmlns attribute of transmit-set.
		/// </summary>
		protected internal int AppendManifestNamespace(TextBuffer buffer)
		{
			int result = 0;
			buffer.V("http://www.canadapost.ca/ws/manifest-v");
			buffer.l(ShipmentVersion);
			return result;
		}
		protected internal int AppendShipmentNamespace(TextBuffer buffer)
		{
			int result = 0;
			buffer.V("http://www.canadapost.ca/ws/shipment");
			// Versions 2 and below get a bare shipment namespace. From 3 upward, "-v" and the
			// version are added, so version 8 ends in "shipment-v8".
			if (ShipmentVersion > 2)
			{
				buffer.k("-v");
				buffer.l(ShipmentVersion);
			}
			return result;
		}
		/// <summary>
		/// Maps property names to fields through a chain of field.C checks. For each match,
		/// field.r() being true selects the read branch, which returns the value; otherwise the
		/// write branch stores the input and returns "". Names not matched here go to
		/// base.ResolveField.
		/// </summary>
		protected internal override string ResolveField(FieldReader field)
		{
			// The three tax names and PackageReturnTrackingNumber are read-only. They read the
			// Package at field.t() in Shipments, and a write returns "" without storing anything.
			bool mismatch = !field.C("CanadaGstAmount");
			if (!mismatch)
			{
				mismatch = !field.r();
				if (!mismatch)
				{
					return ((Package)Shipments.C(field.t())).g();
				}
				else
					return "";
			}
			else
			{
				mismatch = !field.C("CanadaHstAmount");
				if (!mismatch)
				{
					mismatch = !field.r();
					if (!mismatch)
					{
						return ((Package)Shipments.C(field.t())).C();
					}
					else
						return "";
				}
				else
				{
					mismatch = !field.C("CanadaPstAmount");
					if (!mismatch)
					{
						mismatch = !field.r();
						if (!mismatch)
						{
							return ((Package)Shipments.C(field.t())).X();
						}
						else
							return "";
					}
					else
					{
						mismatch = !field.C("CODIncludePostage");
						if (!mismatch)
						{
							mismatch = !field.r();
							if (!mismatch)
							{
								// Bool reads are built with "" + value, so they return "True" or
								// "False". The XML writers use lowercase literals instead.
								return "" + GetCodIncludePostage();
							}
							else
							{
								SetCodIncludePostage(field.h());
								return "";
							}
						}
						else
						{
							// The CODRecipient names map Address1 to the street, Address2 to the
							// unit, and City, Province and PostalCode to the matching parts.
							// Company, Name and Phone go to the CodRecipientContact members that
							// WriteContactAndAddressXml writes as company, name and phone.
							mismatch = !field.C("CODRecipientAddress1");
							if (!mismatch)
							{
								mismatch = !field.r();
								if (!mismatch)
								{
									return CodRecipientAddress.GetStreet();
								}
								else
								{
									CodRecipientAddress.SetStreet(field.w());
									return "";
								}
							}
							else
							{
								mismatch = !field.C("CODRecipientAddress2");
								if (!mismatch)
								{
									mismatch = !field.r();
									if (!mismatch)
									{
										return CodRecipientAddress.GetUnit();
									}
									else
									{
										CodRecipientAddress.SetUnit(field.w());
										return "";
									}
								}
								else
								{
									mismatch = !field.C("CODRecipientCity");
									if (!mismatch)
									{
										mismatch = !field.r();
										if (!mismatch)
										{
											return CodRecipientAddress.GetCity();
										}
										else
										{
											CodRecipientAddress.SetCity(field.w());
											return "";
										}
									}
									else
									{
										mismatch = !field.C("CODRecipientCompany");
										if (!mismatch)
										{
											mismatch = !field.r();
											if (!mismatch)
											{
												return CodRecipientContact.k();
											}
											else
											{
												CodRecipientContact.h(field.w());
												return "";
											}
										}
										else
										{
											mismatch = !field.C("CODRecipientName");
											if (!mismatch)
											{
												mismatch = !field.r();
												if (!mismatch)
												{
													return CodRecipientContact.o();
												}
												else
												{
													CodRecipientContact.l(field.w());
													return "";
												}
											}
											else
											{
												mismatch = !field.C("CODRecipientPhone");
												if (!mismatch)
												{
													mismatch = !field.r();
													if (!mismatch)
													{
														return CodRecipientContact.P();
													}
													else
													{
														CodRecipientContact.v(field.w());
														return "";
													}
												}
												else
												{
													mismatch = !field.C("CODRecipientProvince");
													if (!mismatch)
													{
														mismatch = !field.r();
														if (!mismatch)
														{
															return CodRecipientAddress.GetProvince();
														}
														else
														{
															CodRecipientAddress.SetProvince(field.w());
															return "";
														}
													}
													else
													{
														mismatch = !field.C("CODRecipientPostalCode");
														if (!mismatch)
														{
															mismatch = !field.r();
															if (!mismatch)
															{
																return CodRecipientAddress.GetPostalCode();
															}
															else
															{
																CodRecipientAddress.SetPostalCode(field.w());
																return "";
															}
														}
														else
														{
															mismatch = !field.C("ExcludedShipments");
															if (!mismatch)
															{
																mismatch = !field.r();
																if (!mismatch)
																{
																	return ExcludedShipmentIds.k();
																}
																else
																{
																	ExcludedShipmentIds.V(field.w());
																	return "";
																}
															}
															else
															{
																mismatch = !field.C("PackageReturnTrackingNumber");
																if (!mismatch)
																{
																	mismatch = !field.r();
																	if (!mismatch)
																	{
																		return ((Package)Shipments.C(field.t())).YN();
																	}
																	else
																		return "";
																}
																else
																{
																	mismatch = !field.C("ShowPackagingInstructions");
																	if (!mismatch)
																	{
																		mismatch = !field.r();
																		if (!mismatch)
																		{
																			return "" + ShowPackagingInstructions;
																		}
																		else
																		{
																			ShowPackagingInstructions = field.h();
																			return "";
																		}
																	}
																	else
																	{
																		mismatch = !field.C("LabelSize");
																		if (!mismatch)
																		{
																			mismatch = !field.r();
																			if (!mismatch)
																			{
																				return "" + GetLabelSize();
																			}
																			else
																			{
																				SetLabelSize(field.e());
																				return "";
																			}
																		}
																		else
																		{
																			// A write goes through SetLabelImageType, so values
																			// outside 0 to 2 throw error 528. LabelSize and
																			// ShipmentVersion above store any integer.
																			mismatch = !field.C("LabelImageType");
																			if (!mismatch)
																			{
																				mismatch = !field.r();
																				if (!mismatch)
																				{
																					return "" + GetLabelImageType();
																				}
																				else
																				{
																					SetLabelImageType(field.e());
																					return "";
																				}
																			}
																			else
																			{
																				// Writing this changes the version used in every
																				// media type, in the namespaces and in
																				// GetLabelFormat, with no range check.
																				mismatch = !field.C("ShipmentVersion");
																				if (!mismatch)
																				{
																					mismatch = !field.r();
																					if (!mismatch)
																					{
																						return "" + ShipmentVersion;
																					}
																					else
																					{
																						ShipmentVersion = field.e();
																						return "";
																					}
																				}
																				else
																				{
																					mismatch = !field.C("D2POOfficeID");
																					if (!mismatch)
																					{
																						mismatch = !field.r();
																						if (!mismatch)
																						{
																							return GetD2POOfficeId();
																						}
																						else
																						{
																							SetD2POOfficeId(field.w());
																							return "";
																						}
																					}
																					else
																					{
																						mismatch = !field.C("PaidByCustomer");
																						if (!mismatch)
																						{
																							mismatch = !field.r();
																							if (!mismatch)
																							{
																								return PaidByCustomerNumber.k();
																							}
																							else
																							{
																								PaidByCustomerNumber.V(field.w());
																								return "";
																							}
																						}
																						else
																						{
																							mismatch = !field.C("PromoCode");
																							if (!mismatch)
																							{
																								mismatch = !field.r();
																								if (!mismatch)
																								{
																									return PromoCode.k();
																								}
																								else
																								{
																									PromoCode.V(field.w());
																									return "";
																								}
																							}
																							else
																							return base.ResolveField(field);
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
}
