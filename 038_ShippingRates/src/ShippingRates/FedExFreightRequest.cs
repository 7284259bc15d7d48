/*
 * Holds the state of one freight rate or ship request, writes it as XML into an XmlWriter, sends
 * it and interprets the reply. Reset must run first: it sets the defaults and creates the
 * ServiceClient in axm, which SendRequest and ParseNotifications navigate. The setters fill the
 * unit buffers, currency, flags, packages, shipmentDetail and connectionSettings, and the Write
 * methods read them back while emitting either SOAP-wrapped or plain XML depending on useSoap.
 * SendRequest validates the settings, rewrites the endpoint path to match useSoap, sends the text
 * and stores the reply. ThrowOnFault and ParseNotifications then turn faults and notifications
 * into exceptions or notification text.
 */
using System;

namespace ShippingRates
{
	internal class FedExFreightRequest : RequestBase
	{

		/// <summary>
		/// Both arguments go to RequestBase unchanged; no state is set here, so Reset has to run
		/// before the Write methods or SendRequest use axm.
		/// </summary>
		public FedExFreightRequest(object e, object ep) : base(e, ep)
		{
		}

		protected internal bool testMode = false;

		/// <summary>
		/// The field starts false, but Reset sets it to true. After a Reset the envelope methods
		/// emit SOAP and SendRequest expects the web-services endpoint unless a caller sets this
		/// back to false.
		/// </summary>
		protected internal bool useSoap = false;

		protected internal int packageIndex = 0;

		/// <summary>
		/// Zero means no AncillaryEndorsement block in WriteSmartPostDetail; 1 to 5 choose the
		/// endorsement text written there.
		/// </summary>
		protected internal int ancillaryEndorsement = 0;

		/// <summary>
		/// Read by WriteSmartPostDetail, where 0 to 4 map to an Indicia value. This numbering is
		/// separate from the labels GetIndiciaLabel returns for the same integers.
		/// </summary>
		protected internal int indicia = 0;

		protected internal int physicalPackaging = 0;

		protected internal int codReferenceIndicator = 0;

		/// <summary>
		/// Bit set built up by AddSpecialServiceFlag. The RequestBase.E bit decides whether the dry
		/// ice methods write a ShipmentDryIceDetail element.
		/// </summary>
		protected internal long specialServiceFlags = 0L;

		protected internal TextBuffer currency = new TextBuffer();

		protected internal TextBuffer packageCount = new TextBuffer();

		protected internal TextBuffer dryIceWeight = new TextBuffer();

		/// <summary>
		/// Keeps the text of the last request handed to SendRequest, so GetRequestText can return
		/// it after the send.
		/// </summary>
		protected internal TextBuffer lastRequest = new TextBuffer();

		protected internal TextBuffer responseBuffer = new TextBuffer();

		/// <summary>
		/// The ship date in yyyy-MM-dd form, read back through GetServerUrl despite that getter's
		/// name; WriteShipDateTime fills it when it is empty.
		/// </summary>
		protected internal TextBuffer shipDate = new TextBuffer();

		protected internal TextBuffer shipTime = new TextBuffer();

		/// <summary>
		/// lengthUnit, weightUnit and volumeUnit are kept as a matched set by SetSizeUnit,
		/// SetWeightUnit and SetVolumeUnit, and every Weight, Dimensions and Volume element takes
		/// its Units from them.
		/// </summary>
		protected internal TextBuffer lengthUnit = new TextBuffer();

		protected internal TextBuffer customerManifestId = new TextBuffer();

		protected internal TextBuffer hubId = new TextBuffer();

		protected internal TextBuffer productVersion = new TextBuffer();

		protected internal TextBuffer volumeUnit = new TextBuffer();

		protected internal TextBuffer notificationText = new TextBuffer();

		protected internal TextBuffer weightUnit = new TextBuffer();

		/// <summary>
		/// Source of every field written by WriteFreightBilling: account, billing contact,
		/// alternate billing, printed references, coverage and pallet data.
		/// </summary>
		protected internal FreightShipmentInfo shipmentDetail = new FreightShipmentInfo();

		private bool certified = false;

		/// <summary>
		/// Holds the credentials, account and meter values, client product data and the server URL.
		/// Judging by the ValidateRequiredFields messages, the URL is kept under SenderCompany.
		/// </summary>
		protected internal LabelRequestFields connectionSettings = new LabelRequestFields();

		protected internal ItemList packages = new ItemList();

		private TextBuffer pathBuffer = new TextBuffer();

		/// <summary>
		/// Set in SendRequest when the send fails with the 500 error text. ThrowOnFault then reads
		/// the reply with the detail/con:fault layout even in SOAP mode.
		/// </summary>
		private bool faultReceived = false;

		/// <summary>
		/// Collects WARNING and NOTE summaries from ParseNotifications; Reset does not clear it.
		/// </summary>
		public TextBuffer errors = new TextBuffer();

		/// <summary>
		/// Every method from here through LookupFlagCode passes its argument straight to one
		/// CodeTables method and returns that result, with no checking or caching in this class.
		/// </summary>
		public string LookupCarrierName(int index)
		{
			return CodeTables.E(index);
		}

		public string LookupPackagingType(int index)
		{
			return CodeTables.J(index);
		}

		public string LookupServiceType(int index)
		{
			return CodeTables.aH(index);
		}

		public int LookupCodeFromName(string name)
		{
			return CodeTables.aQ(name);
		}

		public string LookupWeightUnit(int index)
		{
			return CodeTables.ag(index);
		}

		public string LookupDimensionUnit(int index)
		{
			return CodeTables.k(index);
		}

		public int LookupIndexFromName(string name)
		{
			return CodeTables.aE(name);
		}

		public string LookupOptionCode(int index)
		{
			return CodeTables.aU(index);
		}

		public string ProcessPackage(int index)
		{
			return CodeTables.R(index);
		}

		public string LookupDetailCode(int index)
		{
			return CodeTables.aS(index);
		}

		public string SetItemCount(int index)
		{
			return CodeTables.aR(index);
		}

		public int GetLength(string name)
		{
			return CodeTables.aX(name);
		}

		public string LookupCollectTerms(int index)
		{
			return CodeTables.aO(index);
		}

		public string LookupRoleType(int index)
		{
			return CodeTables.ac(index);
		}

		public string LookupPackagingDescription(int index)
		{
			return CodeTables.at(index);
		}

		public string LookupLengthText(int index)
		{
			return CodeTables.aJ(index);
		}

		public string LookupHeightText(int index)
		{
			return CodeTables.aa(index);
		}

		public string LookupTotalHandlingText(int index)
		{
			return CodeTables.ak(index);
		}

		public string LookupPersonName(int index)
		{
			return CodeTables.aW(index);
		}

		public string LookupCompanyName(int index)
		{
			return CodeTables.am(index);
		}

		public string LookupPhoneNumber(int index)
		{
			return CodeTables.aL(index);
		}

		public string LookupStreetLine(int index)
		{
			return CodeTables.Wk(index);
		}

		public string LookupEmailAddress(int index)
		{
			return CodeTables.Wa(index);
		}

		public string LookupStreetLine1(int index)
		{
			return CodeTables.WW(index);
		}

		public string LookupStreetLine2(int index)
		{
			return CodeTables.Wm(index);
		}

		public string LookupCity(int index)
		{
			return CodeTables.P(index);
		}

		public string LookupStateCode(int index)
		{
			return CodeTables.d(index);
		}

		public string LookupCountryCode(int index)
		{
			return CodeTables.aV(index);
		}

		public string LookupPostalCode(int index)
		{
			return CodeTables.U(index);
		}

		public string LookupAlternateAccount(int index)
		{
			return CodeTables.az(index);
		}

		public string LookupAlternatePersonName(int index)
		{
			return CodeTables.aB(index);
		}

		public string LookupAlternateCompanyName(int index)
		{
			return CodeTables.g(index);
		}

		public string LookupAlternateStreetLine(int index)
		{
			return CodeTables.X(index);
		}

		public string LookupAlternateCity(int index)
		{
			return CodeTables.an(index);
		}

		public string GetOptionalLookup(int index, bool optional)
		{
			return CodeTables.k(index, optional);
		}

		public string LookupAlternateState(int index)
		{
			return CodeTables.a(index);
		}

		public int GetCountryIndex(string name)
		{
			return CodeTables.m(name);
		}

		public string LookupAlternatePostalCode(int index)
		{
			return CodeTables.ad(index);
		}

		public string LookupPrintedBillOfLading(int index)
		{
			return CodeTables.F(index);
		}

		public int GetPrintedConsigneeIdIndex(string name)
		{
			return CodeTables.i(name);
		}

		public string LookupPrintedShipperId(int index)
		{
			return CodeTables.B(index);
		}

		public string LookupHazardType(int index)
		{
			return CodeTables.aP(index);
		}

		public string LookupEndorsementType(int index)
		{
			return CodeTables.aF(index);
		}

		public int ComputeDayOffset(string name)
		{
			return CodeTables.ai(name);
		}

		public string LookupCountryName(int index)
		{
			return CodeTables.aY(index);
		}

		public string LookupFlagCode(int index, bool optional)
		{
			return CodeTables.w(index, optional);
		}

		/// <summary>
		/// Values outside 0 to 4 fall to the default and return an empty string, the same as 0; for
		/// example, 3 gives REFERENCE and 7 gives an empty string.
		/// </summary>
		public string GetIndiciaLabel(int value)
		{
			switch (value)
			{
				case 0:
					return "";
				case 1:
					return "INVOICE";
				case 2:
					return "PO";
				case 3:
					return "REFERENCE";
				case 4:
					return "TRACKING";
				default:
					return "";
			}
		}

		public LabelRequestFields GetSettings()
		{
			return connectionSettings;
		}

		/// <summary>
		/// The object is stored by reference, not copied. Later setters on this class, and the
		/// Clear call in Reset, act on the same instance the caller passed in.
		/// </summary>
		public void SetSettings(LabelRequestFields value)
		{
			connectionSettings = value;
		}

		public bool IsCertified()
		{
			return certified;
		}

		public string GetCurrency()
		{
			return currency.k();
		}

		public string GetConnectionKey()
		{
			return connectionSettings.GetReference();
		}

		/// <summary>
		/// Reads SenderPhone from connectionSettings. WriteAuthentication treats SenderPhone and
		/// Reference (set via SetConnectionKey) as the user credential pair when both are present.
		/// </summary>
		public string GetAccountNumber()
		{
			return connectionSettings.GetSenderPhone();
		}

		public string GetProductId()
		{
			return connectionSettings.GetNote();
		}

		public string GetProductVersion()
		{
			return connectionSettings.GetServiceCode();
		}

		public string GetRequestText()
		{
			return lastRequest.k();
		}

		public string GetResponseText()
		{
			return responseBuffer.k();
		}

		public string GetServerUrl()
		{
			return shipDate.k();
		}

		public string GetShipTime()
		{
			return shipTime.k();
		}

		public string GetSizeUnit()
		{
			return lengthUnit.k();
		}

		public string GetProductVersionText()
		{
			return productVersion.k();
		}

		public string GetWeightUnit()
		{
			return weightUnit.k();
		}

		public string GetVolumeUnit()
		{
			return volumeUnit.k();
		}

		public string GetNotificationText()
		{
			return notificationText.k();
		}

		/// <summary>
		/// The count is kept in a TextBuffer and read back as an integer through J.
		/// WriteShipmentDryIce writes PackageCount only when this is above zero.
		/// </summary>
		public int GetPackageCount()
		{
			return packageCount.J();
		}

		public string GetDryIceWeightText()
		{
			return dryIceWeight.k();
		}

		public long GetSpecialServiceFlags()
		{
			return specialServiceFlags;
		}

		public ItemList GetPackages()
		{
			return packages;
		}

		public void SetCertified(bool value)
		{
			certified = value;
		}

		public void SetCurrency(string value)
		{
			currency.V(value);
		}

		public void SetConnectionKey(string value)
		{
			connectionSettings.SetReference(value);
		}

		public void SetAccountNumber(string value)
		{
			connectionSettings.SetSenderPhone(value);
		}

		public void SetProductId(string value)
		{
			connectionSettings.SetNote(value);
		}

		public void SetProductVersion(string value)
		{
			connectionSettings.SetServiceCode(value);
		}

		public void SetShipDate(string value)
		{
			shipDate.V(value);
		}

		public void SetShipTime(string value)
		{
			shipTime.V(value);
		}

		public void SetProductVersionText(string value)
		{
			productVersion.V(value);
		}

		/// <summary>
		/// The buffer is emptied before the count is added, so repeated calls replace the previous
		/// count instead of adding to it.
		/// </summary>
		public void SetPackageCount(int count)
		{
			packageCount.l();
			packageCount.l(count);
		}

		public void SetDryIceWeightText(string value)
		{
			dryIceWeight.V(value);
		}

		/// <summary>
		/// Flags can only be added here. A flag that is already set stays set, and only Reset
		/// clears the whole set back to zero.
		/// </summary>
		public void AddSpecialServiceFlag(long flag)
		{
			specialServiceFlags |= flag;
		}

		/// <summary>
		/// Setting IN also sets LB and CUBIC_FT, and CM also sets KG and CUBIC_M. Any other value
		/// changes only the length unit and leaves the other two as they were, so the three units
		/// can end up mixed.
		/// </summary>
		public void SetSizeUnit(string value)
		{
			TextBuffer unit = new TextBuffer();
			unit.V(value);
			lengthUnit.V(unit.k());
			if (unit.g("IN"))
			{
				weightUnit.V("LB");
				volumeUnit.V("CUBIC_FT");
			}
			else
			{
				if (unit.g("CM"))
				{
					weightUnit.V("KG");
					volumeUnit.V("CUBIC_M");
				}
			}
		}

		/// <summary>
		/// Same pairing as SetSizeUnit from the weight side: LB brings IN and CUBIC_FT, KG brings
		/// CM and CUBIC_M, and other values touch only the weight unit.
		/// </summary>
		public void SetWeightUnit(string value)
		{
			TextBuffer unit = new TextBuffer();
			unit.V(value);
			weightUnit.V(unit.k());
			if (unit.g("LB"))
			{
				lengthUnit.V("IN");
				volumeUnit.V("CUBIC_FT");
			}
			else
			{
				if (unit.g("KG"))
				{
					lengthUnit.V("CM");
					volumeUnit.V("CUBIC_M");
				}
			}
		}

		/// <summary>
		/// CUBIC_FT brings LB and IN, CUBIC_M brings KG and CM; an unrecognised volume unit leaves
		/// the weight and length units unchanged.
		/// </summary>
		public void SetVolumeUnit(string value)
		{
			TextBuffer unit = new TextBuffer();
			unit.V(value);
			volumeUnit.V(unit.k());
			if (unit.g("CUBIC_FT"))
			{
				weightUnit.V("LB");
				lengthUnit.V("IN");
			}
			else
			{
				if (unit.g("CUBIC_M"))
				{
					weightUnit.V("KG");
					lengthUnit.V("CM");
				}
			}
		}

		/// <summary>
		/// Returns the request to its defaults: SOAP on, USD currency, pound-based units, empty
		/// request and response text, a fresh ServiceClient, version 1.0, no flags, no packages and
		/// a cleared shipmentDetail.
		/// </summary>
		public override void Reset()
		{
			aF(4);
			testMode = false;
			useSoap = true;
			axo = true;
			connectionSettings.Clear();
			currency.V("USD");
			aV("");
			// One call sets all three units, because SetWeightUnit("LB") also sets IN and
			// CUBIC_FT.
			SetWeightUnit("LB");
			lastRequest.l();
			responseBuffer.l();
			notificationText.l();
			// A new client replaces any earlier one, so navigation state left over from a previous
			// response is dropped.
			axm = new ServiceClient(null, ((IConfigurable)this).l);
			axm.a();
			axm.Z(true);
			OO(60);
			ancillaryEndorsement = 0;
			customerManifestId.l();
			hubId.l();
			indicia = 0;
			physicalPackaging = 0;
			codReferenceIndicator = 0;
			productVersion.V("1.0");
			packageCount.l();
			dryIceWeight.l();
			specialServiceFlags = 0L;
			packages.Clear();
			faultReceived = false;
			shipmentDetail.k();
			// The base class reset runs last, after this class has set its own fields.
			base.C();
		}

		/// <summary>
		/// The caller's buffer is overwritten and used as scratch, and its result is returned as a
		/// string. Values too short to reach the threshold of ten come back as given.
		/// </summary>
		public static string GetDatePart(string value, TextBuffer buffer)
		{
			buffer.V("");
			buffer.V(value);
			if (buffer.Q() >= 10)
			{
				buffer.J(0, 10);
			}
			return buffer.k();
		}

		/// <summary>
		/// Like GetDatePart, this reuses the caller's buffer. Only values longer than ten are
		/// changed, by P(11); shorter ones are returned unchanged.
		/// </summary>
		public static string GetTimePart(string value, TextBuffer buffer)
		{
			buffer.V("");
			buffer.V(value);
			if (buffer.Q() > 10)
			{
				buffer.P(11);
			}
			return buffer.k();
		}

		/// <summary>
		/// With both SenderPhone and Reference present, it writes a CspCredential holding
		/// RecipientCompany and SenderName, then a UserCredential holding SenderPhone and
		/// Reference. Otherwise it writes a single UserCredential from RecipientCompany and
		/// SenderName.
		/// </summary>
		protected internal void WriteAuthentication(XmlWriter writer)
		{
			writer.k("<WebAuthenticationDetail>\r\n");
			if (((IConfigurable)this).R(connectionSettings.GetSenderPhone()) > 0 && ((IConfigurable)this).R(connectionSettings.GetReference()) > 0)
			{
				writer.k("<CspCredential>\r\n");
				writer.i("Key", connectionSettings.GetRecipientCompany());
				writer.i("Password", connectionSettings.GetSenderName());
				writer.k("</CspCredential>\r\n<UserCredential>\r\n");
				writer.i("Key", connectionSettings.GetSenderPhone());
				writer.i("Password", connectionSettings.GetReference());
			}
			else
			{
				writer.k("<UserCredential>\r\n");
				writer.i("Key", connectionSettings.GetRecipientCompany());
				writer.i("Password", connectionSettings.GetSenderName());
			}
			writer.k("</UserCredential>\r\n</WebAuthenticationDetail>\r\n<ClientDetail>\r\n");
			writer.i("AccountNumber", connectionSettings.GetRecipientName());
			writer.i("MeterNumber", connectionSettings.GetRecipientPhone());
			// The client product id and version are written only as a pair; if either is empty,
			// both are left out.
			if (((IConfigurable)this).R(connectionSettings.GetNote()) > 0 && ((IConfigurable)this).R(connectionSettings.GetServiceCode()) > 0)
			{
				writer.i("ClientProductId", connectionSettings.GetNote());
				writer.i("ClientProductVersion", connectionSettings.GetServiceCode());
			}
			// The language and locale are fixed at en and us and cannot be set from outside.
			writer.k("<Localization>\r\n");
			writer.i("LanguageCode", "en");
			writer.i("LocaleCode", "us");
			writer.k("</Localization>\r\n");
			writer.k("</ClientDetail>\r\n");
		}

		/// <summary>
		/// Two StreetLines entries are always passed to the writer, from address.k() and
		/// address.v(). Residential is written as the literal text true or false.
		/// </summary>
		protected internal void WriteAddress(XmlWriter writer, AddressData address, string elementName)
		{
			writer.k(elementName, true);
			writer.i("StreetLines", address.k());
			writer.i("StreetLines", address.v());
			writer.i("City", address.J());
			writer.i("StateOrProvinceCode", address.R());
			writer.i("PostalCode", address.s());
			writer.i("CountryCode", address.P());
			writer.i("Residential", address.LL() ? "true" : "false");
			writer.C(elementName);
		}

		protected internal void WriteShipDate(XmlWriter writer, string elementName, bool useCurrent)
		{
			WriteShipDateTime(writer, elementName, useCurrent, false);
		}

		/// <summary>
		/// When the stored date is empty, or useCurrent is true, the stored date is replaced with
		/// today. A missing time becomes midnight, or the current time when useCurrent is set.
		/// These values stay in the fields after the call, so later calls reuse them.
		/// </summary>
		protected internal void WriteShipDateTime(XmlWriter writer, string elementName, bool useCurrent, bool dateOnly)
		{
			System.DateTime dt;
			string offset;
			if (((IConfigurable)this).R(GetServerUrl()) == 0 || useCurrent)
			{
				SetShipDate(System.DateTime.Now.ToString("yyyy-MM-dd"));
			}
			if (!dateOnly && ((IConfigurable)this).R(GetShipTime()) == 0 && !useCurrent)
			{
				SetShipTime("00:00:00");
			}
			else
			{
				// When useCurrent is true and a time is already stored, that time is kept and only
				// the date moves to today.
				if (!dateOnly && ((IConfigurable)this).R(GetShipTime()) == 0 && useCurrent)
				{
					SetShipTime(System.DateTime.Now.ToString("HH:mm:ss"));
				}
			}
			if (dateOnly)
			{
				writer.k(elementName, false);
				writer.k(GetServerUrl());
				writer.C(elementName);
			}
			else
			{
				// DateTime.ParseExact throws a FormatException if the stored date or time does not
				// match yyyy-MM-dd and HH:mm:ss. The parsed value is used only to pick the UTC
				// offset for that local moment, so daylight saving follows the ship date.
				dt = System.DateTime.ParseExact(GetServerUrl() + GetShipTime(), "yyyy-MM-ddHH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				offset = FormatUtcOffset(dt);
				// The output takes the form date, then T, then time, then offset, for example
				// yyyy-MM-ddTHH:mm:ss-05:00.
				writer.k(elementName, false);
				writer.k(GetServerUrl());
				writer.k("T");
				writer.k(GetShipTime());
				writer.k(offset);
				writer.C(elementName);
			}
		}

		/// <summary>
		/// Uses the machine's current time zone. For example, an offset of minus five hours gives
		/// -05:00, because D2 keeps the minus sign, and plus five and a half hours gives +05:30.
		/// The minutes are made positive so the sign appears only once.
		/// </summary>
		public string FormatUtcOffset(System.DateTime time)
		{
			System.TimeZone tz = System.TimeZone.CurrentTimeZone;
			System.TimeSpan ts = tz.GetUtcOffset(time);
			string result = (ts.Hours < 0 ? "" : "+") + ts.Hours.ToString("D2") + ":";
			int minutes = (ts.Minutes < 0 ? ts.Minutes * -1 : ts.Minutes);
			result += minutes.ToString("D2");
			return result;
		}

		protected internal void WriteFreightLineItems(XmlWriter writer, int service, ItemList items)
		{
			// Only service codes 30, 31, 24 and 23 produce output; any other code writes nothing.
			// Every item must be a Commodity, or the cast throws InvalidCastException.
			if (service == 30 || service == 31 || service == 24 || service == 23)
			{
				writer.k("FreightShipmentDetail", true);
				WriteFreightBilling(writer);
				// Each item becomes its own LineItems element. Volume is added only when the
				// item's jo() value passes the R check.
				for(int i = 0;i < items.r();i++)
				{
					Commodity commodity = (Commodity)items.C(i);
					writer.k("LineItems", true);
					writer.i("FreightClass", SetItemCount(GetLength(commodity.w())));
					writer.i("Packaging", this.LookupPackagingDescription(commodity.o()));
					writer.E("Pieces", commodity.jy());
					writer.i("Description", commodity.y());
					writer.k("Weight", true);
					writer.l("Units", weightUnit);
					writer.i("Value", commodity.jB());
					writer.C("Weight");
					writer.k("Dimensions", true);
					writer.E("Length", commodity.jq());
					writer.E("Width", commodity.jK());
					writer.E("Height", commodity.jF());
					writer.l("Units", lengthUnit);
					writer.C("Dimensions");
					if (((IConfigurable)this).R(commodity.jo()) > 0)
					{
						writer.k("Volume", true);
						writer.l("Units", volumeUnit);
						writer.i("Value", commodity.jo());
						writer.C("Volume");
					}
					writer.C("LineItems");
				}
				writer.C("FreightShipmentDetail");
			}
		}

		/// <summary>
		/// Narrower than WriteFreightLineItems: only codes 31 and 30 write anything, and the items
		/// must be LineItem objects.
		/// </summary>
		protected internal void WriteLineItems(XmlWriter writer, int service, ItemList items)
		{
			if (service == 31 || service == 30)
			{
				writer.k("FreightShipmentDetail", true);
				WriteFreightBilling(writer);
				for(int i = 0;i < items.r();i++)
				{
					LineItem lineItem = (LineItem)items.C(i);
					writer.k("LineItems", true);
					writer.i("FreightClass", SetItemCount(lineItem.P()));
					writer.E("HandlingUnits", lineItem.a());
					writer.i("Packaging", this.LookupCountryCode(lineItem.y()));
					writer.E("Pieces", lineItem.v());
					writer.i("NmfcCode", lineItem.h());
					// Five HazardousMaterials entries are passed to the writer on every line item,
					// each with an empty value when its flag is off.
					writer.i("HazardousMaterials", lineItem.X() ? "HAZARDOUS_MATERIALS" : "");
					writer.i("HazardousMaterials", lineItem.l() ? "LITHIUM_BATTERY_EXCEPTION" : "");
					writer.i("HazardousMaterials", lineItem.N() ? "ORM_D" : "");
					writer.i("HazardousMaterials", lineItem.KR() ? "REPORTABLE_QUANTITIES" : "");
					writer.i("HazardousMaterials", lineItem.Ky() ? "SMALL_QUANTITY_EXCEPTION" : "");
					writer.i("PurchaseOrderNumber", lineItem.J());
					writer.i("Description", lineItem.R());
					writer.k("Weight", true);
					writer.l("Units", weightUnit);
					writer.i("Value", lineItem.KQ());
					writer.C("Weight");
					writer.k("Dimensions", true);
					writer.E("Length", lineItem.Ko());
					writer.E("Width", lineItem.KF());
					writer.E("Height", lineItem.KX());
					writer.l("Units", lengthUnit);
					writer.C("Dimensions");
					if (((IConfigurable)this).R(lineItem.Kl()) > 0)
					{
						writer.k("Volume", true);
						writer.l("Units", volumeUnit);
						writer.i("Value", lineItem.Kl());
						writer.C("Volume");
					}
					writer.C("LineItems");
				}
				writer.C("FreightShipmentDetail");
			}
		}

		/// <summary>
		/// Writes the children of FreightShipmentDetail without opening or closing it. Callers must
		/// already have opened that element, as both line item writers do.
		/// </summary>
		protected internal void WriteFreightBilling(XmlWriter writer)
		{
			writer.i("FedExFreightAccountNumber", shipmentDetail.i());
			writer.k("FedExFreightBillingContactAndAddress", true);
			writer.k("Contact", true);
			writer.i("PersonName", shipmentDetail.iE());
			writer.i("CompanyName", shipmentDetail.iV());
			writer.i("PhoneNumber", shipmentDetail.iA());
			writer.i("EMailAddress", shipmentDetail.@in());
			writer.C("Contact");
			writer.k("Address", true);
			writer.i("StreetLines", shipmentDetail.iJ());
			writer.i("StreetLines", shipmentDetail.iP());
			writer.i("City", shipmentDetail.ix());
			writer.i("StateOrProvinceCode", shipmentDetail.io());
			writer.i("PostalCode", shipmentDetail.id());
			writer.i("CountryCode", shipmentDetail.ig());
			writer.C("Address");
			writer.C("FedExFreightBillingContactAndAddress");
			// AlternateBilling is written only when its account number is present; its contact and
			// address fields are not checked one by one.
			if (((IConfigurable)this).R(shipmentDetail.iW()) > 0)
			{
				writer.k("AlternateBilling", true);
				writer.i("AccountNumber", shipmentDetail.iW());
				writer.k("Contact", true);
				writer.i("PersonName", shipmentDetail.ib());
				writer.i("CompanyName", shipmentDetail.ih());
				writer.C("Contact");
				writer.k("Address", true);
				writer.i("StreetLines", shipmentDetail.@if());
				writer.i("City", shipmentDetail.iR());
				writer.i("StateOrProvinceCode", shipmentDetail.iM());
				writer.i("PostalCode", shipmentDetail.ic());
				writer.i("CountryCode", shipmentDetail.iT());
				writer.C("Address");
				writer.C("AlternateBilling");
			}
			// Each printed reference is a separate PrintedReferences element, written only when
			// its value is present: bill of lading, consignee id and shipper id, in that order.
			if (((IConfigurable)this).R(shipmentDetail.iS()) > 0)
			{
				writer.k("PrintedReferences", true);
				writer.i("Type", "BILL_OF_LADING");
				writer.i("Value", shipmentDetail.iS());
				writer.C("PrintedReferences");
			}
			if (((IConfigurable)this).R(shipmentDetail.iz()) > 0)
			{
				writer.k("PrintedReferences", true);
				writer.i("Type", "CONSIGNEE_ID_NUMBER");
				writer.i("Value", shipmentDetail.iz());
				writer.C("PrintedReferences");
			}
			if (((IConfigurable)this).R(shipmentDetail.lk()) > 0)
			{
				writer.k("PrintedReferences", true);
				writer.i("Type", "SHIPPER_ID_NUMBER");
				writer.i("Value", shipmentDetail.lk());
				writer.C("PrintedReferences");
			}
			writer.i("Role", LookupLengthText(shipmentDetail.ik()));
			writer.i("CollectTermsType", LookupCollectTerms(shipmentDetail.E()));
			// DeclaredValueUnits is tied to the declared amount: when P() is empty, neither the
			// amount nor the units are written.
			if (((IConfigurable)this).R(shipmentDetail.P()) > 0)
			{
				writer.k("DeclaredValuePerUnit", true);
				writer.l("Currency", currency);
				writer.i("Amount", shipmentDetail.P());
				writer.C("DeclaredValuePerUnit");
				writer.i("DeclaredValueUnits", shipmentDetail.o());
			}
			if (((IConfigurable)this).R(shipmentDetail.h()) > 0)
			{
				writer.k("LiabilityCoverageDetail", true);
				writer.i("CoverageType", this.LookupPhoneNumber(shipmentDetail.R()));
				writer.k("CoverageAmount", true);
				writer.l("Currency", currency);
				writer.i("Amount", shipmentDetail.h());
				writer.C("CoverageAmount");
				writer.C("LiabilityCoverageDetail");
			}
			writer.E("TotalHandlingUnits", shipmentDetail.iu());
			writer.i("ClientDiscountPercent", shipmentDetail.l());
			if (((IConfigurable)this).R(shipmentDetail.T()) > 0)
			{
				writer.k("PalletWeight", true);
				writer.l("Units", weightUnit);
				writer.i("Value", shipmentDetail.T());
				writer.C("PalletWeight");
			}
			// ShipmentDimensions needs all three measures above zero. For example, a length of 48,
			// width 40 and height 0 leaves the element out entirely.
			if (shipmentDetail.ii() > 0 && shipmentDetail.il() > 0 && shipmentDetail.iQ() > 0)
			{
				writer.k("ShipmentDimensions", true);
				writer.E("Length", shipmentDetail.ii());
				writer.E("Width", shipmentDetail.il());
				writer.E("Height", shipmentDetail.iQ());
				writer.l("Units", lengthUnit);
				writer.C("ShipmentDimensions");
			}
			writer.i("Comment", shipmentDetail.y());
			writer.i("HazardousMaterialsEmergencyContactNumber", shipmentDetail.g());
			writer.i("HazardousMaterialsOfferor", shipmentDetail.d());
		}

		/// <summary>
		/// Emits SmartPostDetail from the indicia and ancillaryEndorsement fields together with the
		/// hub and manifest ids. An indicia outside 0 to 4 leaves the Indicia element empty.
		/// </summary>
		protected internal void WriteSmartPostDetail(XmlWriter writer)
		{
			writer.R("SmartPostDetail");
			writer.k("Indicia", false);
			switch (this.indicia)
			{
				case 0:
					writer.k("MEDIA_MAIL");
					break;
				case 4:
					writer.k("PARCEL_RETURN");
					break;
				case 1:
					writer.k("PARCEL_SELECT");
					break;
				case 2:
					writer.k("PRESORTED_BOUND_PRINTED_MATTER");
					break;
				case 3:
					writer.k("PRESORTED_STANDARD");
					break;
			}
			writer.C("Indicia");
			// A nonzero endorsement also adds the delivery confirmation special service; with 0,
			// both are left out. Values above 5 write an empty AncillaryEndorsement element.
			if (this.ancillaryEndorsement != 0)
			{
				writer.k("AncillaryEndorsement", false);
				switch (this.ancillaryEndorsement)
				{
					case 1:
						writer.k("ADDRESS_CORRECTION");
						break;
					case 2:
						writer.k("CARRIER_LEAVE_IF_NO_RESPONSE");
						break;
					case 3:
						writer.k("CHANGE_SERVICE");
						break;
					case 4:
						writer.k("FORWARDING_SERVICE");
						break;
					case 5:
						writer.k("RETURN_SERVICE");
						break;
				}
				writer.C("AncillaryEndorsement");
				writer.i("SpecialServices", "USPS_DELIVERY_CONFIRMATION");
			}
			writer.i("HubId", hubId.k());
			writer.i("CustomerManifestId", customerManifestId.k());
			writer.C("SmartPostDetail");
		}

		/// <summary>
		/// When CountDryIcePackages finds none, the shipment-level total from WriteShipmentDryIce
		/// is used. Otherwise the detail is written only when the RequestBase.E flag is set, with
		/// the package count and a KG total from ComputeDryIcePackageWeight.
		/// </summary>
		protected internal void WriteDryIceDetail(XmlWriter writer)
		{
			if (this.CountDryIcePackages() == 0)
			{
				this.WriteShipmentDryIce(writer);
			}
			else
			{
				if (((this.specialServiceFlags & RequestBase.E) != 0L))
				{
					writer.k("<ShipmentDryIceDetail>\r\n");
					int count = this.CountDryIcePackages();
					if (count > 0)
					{
						TextBuffer totalWeight = new TextBuffer();
						this.ComputeDryIcePackageWeight(totalWeight);
						writer.E("PackageCount", count);
						writer.k("<TotalWeight>\r\n");
						writer.i("Units", "KG");
						writer.i("Value", totalWeight.k());
						writer.k("</TotalWeight>\r\n");
					}
					writer.k("</ShipmentDryIceDetail>\r\n");
				}
			}
		}

		/// <summary>
		/// Mirrors WriteDryIceDetail for one package: with no dry ice packages counted, the weight
		/// comes from WriteDryIceWeight; otherwise the package's own Fw() value is written in KG,
		/// and nothing is written when that value is empty.
		/// </summary>
		protected internal void WritePackageDryIce(XmlWriter writer, int index)
		{
			if (this.CountDryIcePackages() == 0)
			{
				this.WriteDryIceWeight(writer, index);
			}
			else
			{
				Package package = (Package)this.packages.C(index);
				if (((IConfigurable)this).R(package.Fw()) > 0)
				{
					writer.k("<DryIceWeight>\r\n");
					writer.i("Units", "KG");
					writer.i("Value", package.Fw());
					writer.k("</DryIceWeight>\r\n");
				}
			}
		}

		private void WriteDryIceWeight(XmlWriter writer, int index)
		{
			// The index must be within the package list, and the entry must be a Package, or the
			// cast fails.
			Package package = (Package)this.packages.C(index);
			writer.k("<DryIceWeight>\r\n");
			TextBuffer weight = new TextBuffer();
			int factor = 1;
			// The factor starts at 1 and becomes 454 when the current weight unit compares equal
			// to LB. It is then multiplied by N of the weight text and handed to L to produce the
			// KG value.
			if (this.y(this.GetWeightUnit(), "LB") == 0)
			{
				factor = 454;
			}
			// With exactly one package, a shipment-level dry ice weight and an empty package
			// value, the shipment value is copied into the package, so the package keeps it after
			// this call.
			if (((this.packages.r() == 1) && (((IConfigurable)this).R(this.GetDryIceWeightText()) != 0)) && ((IConfigurable)this).R(package.FX()) == 0)
			{
				package.Wk(this.GetDryIceWeightText());
			}
			string text = "";
			// The shipment-level weight wins over the package's own value whenever both are
			// present.
			if (((IConfigurable)this).R(this.GetDryIceWeightText()) != 0)
			{
				text = this.GetDryIceWeightText();
			}
			else
			{
				text = package.FX();
			}
			if (((IConfigurable)this).R(text) != 0)
			{
				weight.V(text);
				factor *= this.N(weight);
				weight.l();
				this.L(factor, weight);
				writer.i("Units", "KG");
				writer.i("Value", weight.k());
				writer.k("</DryIceWeight>\r\n");
			}
			else
			{
				// Error 593 is raised when neither the shipment nor the package supplies a dry ice
				// weight.
				throw new EngineException(593, "Dry Ice Weight is required to be provided for package containing Dry Ice in a MPS shipment request.");
			}
		}

		/// <summary>
		/// Written only when the RequestBase.E flag is set. The weight uses the current weight
		/// unit, unlike the per-package paths, which always write KG.
		/// </summary>
		private void WriteShipmentDryIce(XmlWriter writer)
		{
			if (((this.specialServiceFlags & RequestBase.E) != 0L))
			{
				writer.k("<ShipmentDryIceDetail>\r\n");
				if (this.GetPackageCount() > 0)
				{
					writer.E("PackageCount", this.GetPackageCount());
				}
				if ((((IConfigurable)this).R(this.GetDryIceWeightText()) == 0) && (this.GetPackageCount() == this.packages.r()))
				{
					this.SetDryIceWeightText(this.GetProductVersionText());
				}
				if (((IConfigurable)this).R(this.GetDryIceWeightText()) != 0)
				{
					writer.k("<TotalWeight>\r\n");
					writer.i("Units", this.GetWeightUnit());
					writer.e("Value", this.GetDryIceWeightText(), true);
					writer.k("</TotalWeight>\r\n");
				}
				writer.k("</ShipmentDryIceDetail>\r\n");
			}
		}

		/// <summary>
		/// Must be paired with WriteEnvelopeEnd using the same operation name and the same useSoap
		/// setting, or the closing tags will not match the opening ones.
		/// </summary>
		protected internal void WriteEnvelopeStart(XmlWriter writer, string operation, string ns)
		{
			if (this.useSoap)
			{
				writer.k("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns=\"");
				writer.k(ns);
				writer.k("\">\r\n");
				writer.k("   <soapenv:Header/>\r\n");
				writer.k("   <soapenv:Body>\r\n");
				writer.k("     <");
				writer.k(operation);
				writer.k(">\r\n");
			}
			else
			{
				writer.k("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
				writer.k("<");
				writer.k(operation);
				writer.k(" xmlns=\"");
				writer.k(ns);
				writer.k("\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n");
			}
		}

		protected internal void WriteEnvelopeEnd(XmlWriter writer, string operation)
		{
			if (this.useSoap)
			{
				writer.k("     </");
				writer.k(operation);
				writer.k(">\r\n");
				writer.k("   </soapenv:Body>\r\n");
				writer.k("</soapenv:Envelope>\r\n");
			}
			else
			{
				writer.k("     </");
				writer.k(operation);
				writer.k(">\r\n");
			}
		}

		/// <summary>
		/// Checks run in this order, and each throws 593 at the first failure: two specific gateway
		/// addresses are rejected outright, then the server URL, password, developer key and
		/// account number must each be present. It is virtual, so derived requests can add checks.
		/// </summary>
		public virtual void ValidateRequiredFields()
		{
			if (S(connectionSettings.GetSenderCompany(), "https://gateway.fedex.com:443/GatewayDC") == 0 || S(connectionSettings.GetSenderCompany(), "https://gatewaybeta.fedex.com:443/GatewayDC") == 0)
			{
				throw new EngineException(593, "The specified URL is invalid for this version of the FedEx API.");
			}
			if (((IConfigurable)this).R(connectionSettings.GetSenderCompany()) == 0)
			{
				throw new EngineException(593, "You must specify the Server URL.");
			}
			if (((IConfigurable)this).R(connectionSettings.GetSenderName()) == 0)
			{
				throw new EngineException(593, "Authentication failed. Password is missing.");
			}
			if (((IConfigurable)this).R(connectionSettings.GetRecipientCompany()) == 0)
			{
				throw new EngineException(593, "Authentication failed. Developer Key is missing.");
			}
			if (((IConfigurable)this).R(connectionSettings.GetRecipientName()) == 0)
			{
				throw new EngineException(593, "You must specify the Account Number.");
			}
		}

		protected internal void SendRequest(string request)
		{
			this.ValidateRequiredFields();
			// The endpoint is rewritten to match the mode. In SOAP mode a final path segment of
			// xml becomes web-services, and in plain mode the reverse happens. The result is saved
			// back into connectionSettings, so it persists for later sends.
			if (this.useSoap)
			{
				TextBuffer url = new TextBuffer();
				url.V(this.connectionSettings.GetSenderCompany());
				int slash = url.z("/");
				url.P(slash + 1);
				if (this.y(url.k(), "xml") == 0)
				{
					url.V(this.connectionSettings.GetSenderCompany());
					url.J(0, slash + 1);
					url.k("web-services");
					this.connectionSettings.SetSenderCompany(url.k());
				}
			}
			else
			{
				TextBuffer url2 = new TextBuffer();
				url2.V(this.connectionSettings.GetSenderCompany());
				int slash2 = url2.z("/");
				url2.P(slash2 + 1);
				if (this.y(url2.k(), "web-services") == 0)
				{
					url2.V(this.connectionSettings.GetSenderCompany());
					url2.J(0, slash2 + 1);
					url2.k("xml");
					this.connectionSettings.SetSenderCompany(url2.k());
				}
			}
			// The request text is stored before sending, and the response buffer and client are
			// reset, so nothing from an earlier exchange survives into this one.
			this.lastRequest.V(request);
			this.B(this.lastRequest);
			this.Wn(0L);
			this.responseBuffer.l();
			this.axm.a();
			this.axm.Z(true);
			this.axm.s(true);
			try
			{
				this.KW(this.connectionSettings.GetSenderCompany());
			}
			catch (EngineException ex)
			{
				// Only error 151 with the exact 500 Internal Server Error text counts as a fault
				// reply. Its body is loaded into the client and checked by ThrowOnFault; any other
				// EngineException propagates unchanged.
				if (ex.R() == 151 && this.y(ex.w(), "HTTP protocol error. 500 Internal Server Error.") == 0)
				{
					this.faultReceived = true;
					this.responseBuffer.k(base.X());
					this.axm.jj(this.responseBuffer.k());
					this.uf(false);
					// In SOAP mode the fault is looked for under the envelope body path, and in
					// plain mode under the soapenv:Fault path.
					this.ThrowOnFault(this.useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");
				}
				else
				{
					throw ex;
				}
			}
			this.responseBuffer.k(base.X());
			this.axm.jj(this.responseBuffer.k());
			this.uf(false);
		}

		/// <summary>
		/// Reads the code and description from one of two layouts. If a code is found but no
		/// description, faultstring is used instead. When either is present it throws 527 with text
		/// like "cause: [code] description", where the cause part comes only from the detail/cause
		/// layout; when neither is present it returns without throwing.
		/// </summary>
		public void ThrowOnFault(string faultPath)
		{
			TextBuffer code = new TextBuffer();
			TextBuffer description = new TextBuffer();
			TextBuffer message = new TextBuffer();
			// The con: namespaced layout applies in plain mode, and in SOAP mode once SendRequest
			// has set faultReceived.
			if (!this.useSoap || this.faultReceived)
			{
				code.V(this.s(faultPath, "detail/con:fault/con:errorCode"));
				description.V(this.s(faultPath, "detail/con:fault/con:reason"));
				description.k(this.s(faultPath, "detail/con:fault/con:details/con1:ValidationFailureDetail/con1:message"));
			}
			else
			{
				code.V(this.s(faultPath, "detail/code"));
				message.V(this.s(faultPath, "detail/cause"));
				description.V(this.s(faultPath, "detail/desc"));
			}
			if (code.Q() > 0 && description.Q() == 0)
			{
				description.V(this.s(faultPath, "faultstring"));
			}
			if (code.Q() > 0 || description.Q() > 0)
			{
				if (message.Q() > 0)
				{
					message.k(": ");
				}
				message.J('[');
				message.k(code.k());
				message.k("] ");
				message.k(description.k());
				throw new EngineException(527, message.k());
			}
		}

		/// <summary>
		/// Navigates axm to path and reads HighestSeverity. If that is not SUCCESS, it reads
		/// Severity, Code and Message from the first Notifications element and builds a summary
		/// such as "WARNING: [5] text". Any EngineException during navigation makes the method
		/// return quietly, with no notification and no throw.
		/// </summary>
		public void ParseNotifications(string path)
		{
			this.pathBuffer.l();
			TextBuffer highestSeverity = new TextBuffer();
			TextBuffer code = new TextBuffer();
			TextBuffer message = new TextBuffer();
			TextBuffer severity = new TextBuffer();
			TextBuffer summary = new TextBuffer();
			bool succeeded = false;
			bool flag;
			try
			{
				this.axm.jt(path);
				this.pathBuffer.k("HighestSeverity");
				highestSeverity.V(this.U(this.pathBuffer.k()));
				flag = this.y(highestSeverity.k(), "SUCCESS") == 0;
				if (flag)
				{
					succeeded = true;
				}
				else
				{
					this.axm.jt(path);
					flag = this.axm.jK("Notifications");
					if (flag)
					{
						this.axm.jt("Notifications");
						severity.V(this.U("Severity"));
						flag = this.y(severity.k(), "SUCCESS") == 0;
						if (flag)
						{
							succeeded = true;
						}
						else
						{
							// Code and Message are read after stepping up from the Notifications
							// node, so they are looked up relative to the parent level and not
							// inside the notification itself.
							this.axm.jt("../");
							code.V(this.U("Code"));
							this.axm.jt("../");
							message.V(this.U("Message"));
						}
					}
					flag = this.y(severity.k(), "SUCCESS") != 0 && (code.Q() > 0 || message.Q() > 0 || severity.Q() > 0);
					if (flag)
					{
						summary.k(severity.k());
						summary.k(": ");
						summary.J('[');
						summary.k(code.k());
						summary.k("] ");
						summary.k(message.k());
						summary.k("  ");
					}
					severity.l();
					code.l();
					message.l();
				}
				this.axm.jt("..");
			}
			catch (EngineException)
			{
				return;
			}
			// An empty HighestSeverity counts like SUCCESS: the summary, usually empty in that
			// case, is appended to notificationText and nothing is raised.
			flag = succeeded || highestSeverity.Q() <= 0;
			if (!flag)
			{
				// WARNING and NOTE are not fatal. The summary is passed to errors and
				// notificationText, and OnNotification fires when there is text; any other
				// severity, such as ERROR, throws 527 carrying the summary.
				if (this.y(highestSeverity.k(), "WARNING") == 0 || this.y(highestSeverity.k(), "NOTE") == 0)
				{
					this.errors.ik(summary);
					this.notificationText.ik(summary);
					bool hasText = this.notificationText.Q() > 0;
					if (hasText)
					{
						this.OnNotification(this.notificationText.k());
					}
				}
				else
				{
					throw new EngineException(527, summary.k());
				}
			}
			else
			{
				this.notificationText.k(summary.k());
			}
		}

		public void GetDayOfWeek(AP result, AP date, AP offset)
		{
		}
	}
}
