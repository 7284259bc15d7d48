/*
 * Holds the shared state for UPS requests and turns it into request XML, either as a SOAP envelope
 * or as plain XML with a separate AccessRequest block, depending on useSoap. WriteRequestStart
 * opens the request and WriteRequestEnd closes it with the same element name; in between,
 * WriteOptions, WriteCod and WritePhone add elements built from the flag, package, amount and
 * credential fields. PrepareTrackingRequest stores the request text and loads the reply, and
 * ParseResponse and the Find*Index searches then read that reply through axm. Static tables
 * convert between UPS service codes, abbreviations, numeric service values and display names, and
 * some results depend on the origin and destination countries. Reset restores the defaults, and
 * GetOptionValue reads and writes named settings as text.
 */
using System;

namespace ShippingRates{
	
	// Shared state and XML writing for requests to the UPS services.
	class UpsRequest : RequestBase
	{

		/// <summary>
		/// The cookie's fields carry the login. Name is sent as the access license number, Path as
		/// the user id and Comment as the password, and PrepareTrackingRequest passes Domain on.
		/// Reset clears the cookie, while SetCredentials replaces it outright.
		/// </summary>
		protected internal HttpCookie credentials = new HttpCookie();
		protected internal AddressData shipperAddress = new AddressData();
		protected internal AddressData shipToAddress = new AddressData();
		protected internal AddressData shipFromAddress = new AddressData();

		public TextBuffer requestBytes = new TextBuffer();
		public TextBuffer referenceNumber = new TextBuffer();
		public TextBuffer codAmountText = new TextBuffer();
		public TextBuffer currencyCodeText = new TextBuffer();
		public TextBuffer packageText = new TextBuffer();
		public TextBuffer requestXmlText = new TextBuffer();
		/// <summary>
		/// PrepareTrackingRequest fills this buffer with the text from base.X(). GetWeightUnit
		/// returns it for the FullResponse and RawResponse settings.
		/// </summary>
		public TextBuffer weightUnitText = new TextBuffer();
		public TextBuffer responseText = new TextBuffer();
		/// <summary>
		/// Collects the messages that ParseResponse builds for Warning-severity errors instead of
		/// throwing; the Warning setting reads it back.
		/// </summary>
		public TextBuffer errorLog = new TextBuffer();
		/// <summary>
		/// SetWeightUnit writes into this buffer, so the "LBS" default set by Reset lands here.
		/// </summary>
		public TextBuffer packageDescription = new TextBuffer();

		/// <summary>
		/// Holds the Package items that WriteCod looks up by index.
		/// </summary>
		public ItemList packages = new ItemList();

		/// <summary>
		/// Shared result buffers for FormatDate and FormatTime; each call rewrites the same buffer.
		/// </summary>
		internal TextBuffer formattedDate = new TextBuffer();
		internal TextBuffer formattedTime = new TextBuffer();

		public bool testMode;
		public bool certify;
		public bool pickupSet;
		/// <summary>
		/// Chooses between SOAP and plain XML in WriteRequestStart, WriteRequestEnd, WriteOptions,
		/// WriteCod, WritePhoneDefault and ParseResponse. Reset sets it to true, and the UseSOAP
		/// setting changes it.
		/// </summary>
		public bool useSoap;
		/// <summary>
		/// Reset sets this to true; in this class it is read and written only through the
		/// IncludeNegotiatedRates setting.
		/// </summary>
		public bool includeNegotiatedRates;

		/// <summary>
		/// In SOAP mode WriteCod passes this to GetFundsCode to pick the shipment-level funds code.
		/// </summary>
		public int paymentType;
		/// <summary>
		/// SetPickupType accepts only 0 to 6 for this field.
		/// </summary>
		public int pickupType;
		public int packageTotal;

		/// <summary>
		/// A bit set of special services. AddOptionFlag ORs bits in, WriteOptions tests them
		/// against the RequestBase masks, and Reset sets the field back to 0.
		/// </summary>
		public long optionFlags;

		public UpsRequest(object owner, object context) : base(owner, context) 
		{
		}

		// Gets the package list.
		public ItemList GetPackages()
		{
			return this.packages;
		}

		// Looks up the declared value type text for a code.
		public string GetPickupName(int code) 
		{
			return FreightCodeTables.GetDeclaredValueType(code);

		}

		// Looks up the return instruction text for a code.
		public string GetDeliveryName(int code) 
		{
			return FreightCodeTables.GetReturnInstruction(code);

		}

		// Looks up the notification code for a code.
		public string GetPackagingName(int code) 
		{
			return FreightCodeTables.GetNotificationCode(code);

		}

		// Looks up the image type code for a code.
		public string GetContainerName(int code) 
		{
			return FreightCodeTables.GetImageTypeCode(code);

		}

		// Looks up the frequency code for a code.
		public string GetCustomsName(int code) 
		{
			return FreightCodeTables.GetFrequencyCode(code);

		}

		// Looks up the pickup type code for a code.
		public string GetOriginName(int code) 
		{
			return FreightCodeTables.GetPickupTypeCode(code);

		}

		// Looks up the packaging type code for a code.
		public string GetDestinationName(int code) 
		{
			return FreightCodeTables.GetPackagingTypeCode(code);

		}

		// Looks up the packaging type name for a code.
		public string GetCountryName(int code) 
		{
			return FreightCodeTables.GetPackagingTypeName(code);

		}

		// Looks up the label format code for a code.
		public string GetRegionName(int code) 
		{
			return FreightCodeTables.GetLabelFormatCode(code);

		}

		// Looks up the package flag code for a code.
		public string GetAccountName(int code) 
		{
			return FreightCodeTables.GetPackageFlagCode(code);

		}

		// Looks up the rate type code for a code.
		public string GetFundsName(int code) 
		{
			// WriteCod uses this to get the CODFundsCode of a single package.
			return FreightCodeTables.GetRateTypeCode(code);

		}

		// Looks up the dimension code for a code.
		public string GetPaymentName(int code) 
		{
			return FreightCodeTables.GetDimensionCode(code);

		}

		// Looks up the indicator code for a code.
		public string GetFundsCode(int code) 
		{
			// WriteCod uses this for the shipment-level CODFundsCode in SOAP mode, passing
			// paymentType.
			return FreightCodeTables.GetIndicatorCode(code);

		}

		// Looks up the pickup type code for a code and flag.
		public string GetPickupCodeText(int code, bool flag) 
		{
			// The flag goes to the two-argument overload of GetPickupTypeCode, unlike
			// GetOriginName, which uses the one-argument form.
			return FreightCodeTables.GetPickupTypeCode(code, flag);

		}

		// Finds the index of the matching entry below a path in the reply.
		public int FindServiceIndex(string path, string elementName, string typeCode) 
		{
			int matches = 0;
			// found stays 0 unless an entry passes both tests, so 0 means both "no match" and "the
			// walk threw".
			int found = 0;
			int count = 0;
			try 
			{
				// The path is applied before the count is read, so the count and the bracket steps
				// refer to the entries under path.
				this.axm.jt(path);
				count = this.axm.wc();
				// Entries are numbered from 1 up to the count, the same numbers that go into the
				// "[index]" step strings.
				for (int index = 1; index <= count; index++) 
				{
					string item = "[" + index.ToString() + "]";
					this.axm.jt(item);
					// An entry qualifies when either name read from it passes the test against
					// elementName; only qualifying entries go on to the Type/Code test.
					if (this.y(this.axm.wv(), elementName) == 0 || this.y(this.axm.wB(), elementName) == 0) 
					{
						matches++;
						this.axm.jt("Type/Code");
						if (this.y(this.axm.wn(), typeCode) == 0) 
						{
							// The first entry whose Type/Code passes the test against typeCode
							// wins, and later entries are not visited. Example: with three entries
							// where entries 2 and 3 both qualify and match, the result is 2.
							found = index;
							break;
						}
					}
					this.axm.jt("..");
				}
			}
			catch (EngineException) 
			{
				// Any EngineException during the walk is caught and reported as 0, the same value
				// as no match.
				return 0;
			}
			return found;
		}

		// Finds the index of the matching entry below a numbered element in the reply.
		public virtual int FindServiceIndexAt(int position, string elementName, string typeCode) 
		{
			int matches = 0;
			int found = 0;
			int count = 0;
			// One buffer is reused to build each "[n]" step string.
			TextBuffer item = new TextBuffer();
			item.V("[");
			item.l(position);
			item.k("]");
			// This method has no exception handling; each step is checked first, and a failed
			// check on the position step ends the search with 0.
			if (!this.axm.jK(item.k())) 
			{
				return 0;
			}
			this.axm.jt(item.k());
			count = this.axm.wc();
			for (int index = 1; index <= count; index++) 
			{
				item.V("[");
				item.l(index);
				item.k("]");
				if (!this.axm.jK(item.k())) 
				{
					// A failed check on any child step returns 0 at once, even if a later entry
					// would have matched.
					return 0;
				}
				this.axm.jt(item.k());
				if (this.y(this.axm.wv(), elementName) == 0 || this.y(this.axm.wB(), elementName) == 0) 
				{
					matches++;
					this.axm.jt("Type/Code");
					if (this.y(this.axm.wn(), typeCode) == 0) 
					{
						found = index;
						break;
					}
				}
				this.axm.jt("..");
			}
			return found;
		}

		// Finds the index of the matching entry inside a row and column of the reply.
		public int FindPackageIndex(string path, int row, int column, string elementName, string typeCode) 
		{
			int matches = 0;
			int found = 0;
			int count = 0;
			try 
			{
				this.axm.jt(path);
				string item;
				// Row and column are joined into one step; for example, row 2 and column 3 give
				// "[2]/[3]", and the search runs over the entries under that cell.
				item = "[" + row.ToString() + "]/[" + column.ToString() + "]";
				this.axm.jt(item);
				count = this.axm.wc();
				for (int index = 1; index <= count; index++) 
				{
					item = "[" + index.ToString() + "]";
					this.axm.jt(item);
					if (this.y(this.axm.wv(), elementName) == 0 || this.y(this.axm.wB(), elementName) == 0) 
					{
						matches++;
						this.axm.jt("Type/Code");
						if (this.y(this.axm.wn(), typeCode) == 0) 
						{
							found = index;
							break;
						}
					}
					this.axm.jt("..");
				}
			}
			catch (EngineException) 
			{
				return 0;
			}
			return found;
		}

		// Writes a phone element, nested or flat.
		protected internal void WritePhone(string phone, XmlWriter writer, bool required, bool nested) 
		{
			// The nested form writes <Phone><Number>…</Number></Phone> and is skipped when the R
			// check on the phone is not positive and required is false. The flat form always
			// writes PhoneNumber and passes the required flag on.
			if (nested) 
			{
				if (this.R(phone) > 0 || required) 
				{
					writer.k("<Phone>\r\n");
					writer.e("Number", phone, required);
					writer.k("</Phone>\r\n");
				}
			}
			else 
			{
				writer.e("PhoneNumber", phone, required);
			}
		}

		// Writes an optional phone element in the current message format.
		protected internal void WritePhoneDefault(string phone, XmlWriter writer)
		{
			// SOAP requests get the nested form and plain XML the flat form, and the phone is
			// never marked required here.
			this.WritePhone(phone, writer, false, this.useSoap);
		}

		// Translates a service value to the 3-digit service code.
		public static string MapServiceCode(int service, string originCountry, string destinationCountry, bool useOriginRules) 
		{
			// The country strings are wrapped in buffers so the country tests below can run on
			// them.
			TextBuffer origin = new TextBuffer();
			TextBuffer destination = new TextBuffer();
			origin.V(originCountry);
			destination.V(destinationCountry);
			// Most values map to one fixed code. 41, 44, 45, 46 and 50 depend on the countries and
			// useOriginRules, and any value not listed returns an empty string.
			switch (service) 
			{
				case 40:
					return "001";
				case 42:
					return "002";
				case 43:
					return "003";
				case 41:
					// From a CA origin, 41 gives "001" whatever useOriginRules is; from any other
					// origin it gives "007".
					if (origin.g("CA")) 
					{
						return "001";
					}
					return "007";
				case 44:
					// Example: 44 from CA to US with useOriginRules false gives "001". The same
					// trip with useOriginRules true, or a trip from any other origin, gives "007".
					if (!useOriginRules && origin.g("CA") && (destination.g("US") || destination.g("MX"))) 
					{
						return "001";
					}
					return "007";
				case 46:
					// 46 gives "002" only with useOriginRules, a CA origin and a CA, US or MX
					// destination. CA to GB with origin rules falls through to "008".
					if (useOriginRules && origin.g("CA") && (destination.g("CA") || destination.g("US") || destination.g("MX"))) 
					{
						return "002";
					}
					return "008";
				case 45:
					if (useOriginRules && origin.g("CA")) 
					{
						return "002";
					}
					return "008";
				case 47:
					return "011";
				case 48:
					return "012";
				case 49:
					return "013";
				// 51 and 52 both give "014", and 53 and 54 both give "054". Mapping back with
				// ClassifyPackageType picks one value of each pair from the origin country
				// instead.
				case 51:
					return "014";
				case 52:
					return "014";
				case 53:
					return "054";
				case 54:
					return "054";
				case 55:
					return "059";
				case 50:
					if (useOriginRules && origin.g("CA")) 
					{
						return "013";
					}
					return "065";
				case 56:
					return "082";
				case 57:
					return "083";
				case 58:
					return "084";
				case 59:
					return "085";
				case 60:
					return "086";
				case 62:
					return "092";
				case 63:
					return "093";
				case 64:
					return "094";
				case 65:
					return "095";
				case 61:
					return "096";
				// Values 35 to 39 map to two-character M codes rather than three digits.
				case 35:
					return "M2";
				case 36:
					return "M3";
				case 37:
					return "M4";
				case 38:
					return "M5";
				case 39:
					return "M6";
				default:
					return "";
			}
		}

		// Translates a service abbreviation or 2-digit code to the service value.
		public static int ClassifyService(string code, string originCountry, string destinationCountry) 
		{
			TextBuffer service = new TextBuffer();
			TextBuffer origin = new TextBuffer();
			TextBuffer destination = new TextBuffer();
			service.V(code);
			origin.V(originCountry);
			destination.V(destinationCountry);
			// The tests run in a fixed order and the first hit wins: letter abbreviations first,
			// then fixed two-digit codes, then the two-digit codes whose value depends on the
			// countries. Anything else returns 0.
			if (service.g("1DM") || service.g("1DMS")) 
			{
				return 51;
			}
			if (service.g("1DA") || service.g("1DAS")) 
			{
				return 40;
			}
			if (service.g("1DP")) 
			{
				return 49;
			}
			if (service.g("2DM")) 
			{
				return 55;
			}
			if (service.g("2DA") || service.g("2DAS")) 
			{
				return 42;
			}
			if (service.g("3DS")) 
			{
				return 48;
			}
			// Both "GND" and the single letter "G" select 43.
			if (service.g("GND") || service.g("G")) 
			{
				return 43;
			}
			if (service.g("EP")) 
			{
				return 53;
			}
			if (service.g("ES")) 
			{
				return 44;
			}
			if (service.g("SV")) 
			{
				return 50;
			}
			if (service.g("EX")) 
			{
				return 45;
			}
			if (service.g("ST")) 
			{
				return 47;
			}
			if (service.g("ND")) 
			{
				return 41;
			}
			if (service.g("02")) 
			{
				return 42;
			}
			if (service.g("03") || service.g("08") || service.g("25") || service.g("68")) 
			{
				return 47;
			}
			if (service.g("09") || service.g("06")) 
			{
				return 44;
			}
			if (service.g("10") || service.g("24")) 
			{
				return 41;
			}
			if (service.g("22")) 
			{
				return 54;
			}
			if (service.g("28")) 
			{
				return 50;
			}
			if (service.g("29")) 
			{
				return 61;
			}
			if (service.g("33")) 
			{
				return 48;
			}
			if (service.g("34")) 
			{
				return 56;
			}
			if (service.g("35")) 
			{
				return 57;
			}
			if (service.g("36")) 
			{
				return 58;
			}
			if (service.g("37")) 
			{
				return 59;
			}
			if (service.g("38")) 
			{
				return 60;
			}
			if (service.g("23")) 
			{
				// "23" gives 52 only for a CA to CA shipment and 54 in every other case.
				if (origin.g("CA") && destination.g("CA")) 
				{
					return 52;
				}
				return 54;
			}
			if (service.g("05")) 
			{
				if (origin.g("MX")) 
				{
					return 46;
				}
				return 45;
			}
			// Trace for "21": origin MX gives 54 and origin US gives 51. PR gives 51 to the US and
			// 53 elsewhere, CA gives 52 to the US, and every other case gives 53.
			if (service.g("21")) 
			{
				if (origin.g("MX")) 
				{
					return 54;
				}
				if (origin.g("US")) 
				{
					return 51;
				}
				if (origin.g("PR")) 
				{
					if (destination.g("US")) 
					{
						return 51;
					}
					return 53;
				}
				if (origin.g("CA") && destination.g("US")) 
				{
					return 52;
				}
				return 53;
			}
			// "01" gives 40 for PR to US, 41 from MX and 53 otherwise.
			if (service.g("01")) 
			{
				if (origin.g("PR") && destination.g("US")) 
				{
					return 40;
				}
				if (origin.g("MX")) 
				{
					return 41;
				}
				return 53;
			}
			return 0;
		}

		// Translates a 2-digit service code to the service value, depending on the countries.
		public static int ClassifyPackageType(string code, string originCountry, string destinationCountry, bool useOriginRules) 
		{
			TextBuffer service = new TextBuffer();
			TextBuffer origin = new TextBuffer();
			TextBuffer destination = new TextBuffer();
			service.V(code);
			origin.V(originCountry);
			destination.V(destinationCountry);
			// The CA rule for "01" must run before the plain "01" test, which returns 40 for every
			// origin. Example: "01" from CA to US gives 44 without origin rules and 41 with them,
			// while CA to FR gives 41 either way.
			if (service.g("01") && origin.g("CA")) 
			{
				if (useOriginRules || !destination.g("US") && !destination.g("MX")) 
				{
					return 41;
				}
				return 44;
			}
			if (service.g("01")) 
			{
				return 40;
			}
			// "02" from CA with origin rules gives 46 to CA, US or MX and 45 to anywhere else;
			// every other "02" gives 42.
			if (service.g("02") && origin.g("CA") && useOriginRules) 
			{
				if (destination.g("CA") || destination.g("US") || destination.g("MX")) 
				{
					return 46;
				}
				return 45;
			}
			if (service.g("02")) 
			{
				return 42;
			}
			if (service.g("03")) 
			{
				return 43;
			}
			// "07" gives 44 from US or PR, or from CA to US or MX when origin rules apply, and 41
			// in all other cases.
			if (service.g("07") && (origin.g("US") || origin.g("PR") || (useOriginRules && origin.g("CA") && (destination.g("US") || destination.g("MX")))))
			{
				return 44;
			}
			if (service.g("07")) 
			{
				return 41;
			}
			// "08" gives 46 from MX, from any origin IsEuCountry accepts, or from CA to CA, US or
			// MX without origin rules, and 45 otherwise. IsEuCountry receives the raw origin
			// string, not the buffer.
			if (service.g("08") && (origin.g("MX") || IsEuCountry(originCountry) || (!useOriginRules && origin.g("CA") && (destination.g("CA") || destination.g("US") || destination.g("MX"))))) 
			{
				return 46;
			}
			if (service.g("08")) 
			{
				return 45;
			}
			if (service.g("11")) 
			{
				return 47;
			}
			if (service.g("12")) 
			{
				return 48;
			}
			// "13" from CA with origin rules gives 50 and otherwise 49; "65", further down, also
			// gives 50 without any country test.
			if (service.g("13") && origin.g("CA") && useOriginRules) 
			{
				return 50;
			}
			if (service.g("13")) 
			{
				return 49;
			}
			// "14" gives 52 from CA and 51 elsewhere; "54" gives 54 from MX or PL and 53
			// elsewhere.
			if (service.g("14") && origin.g("CA")) 
			{
				return 52;
			}
			if (service.g("14")) 
			{
				return 51;
			}
			if (service.g("54") && (origin.g("MX") || origin.g("PL"))) 
			{
				return 54;
			}
			if (service.g("54")) 
			{
				return 53;
			}
			if (service.g("59")) 
			{
				return 55;
			}
			if (service.g("65")) 
			{
				return 50;
			}
			if (service.g("82")) 
			{
				return 56;
			}
			if (service.g("83")) 
			{
				return 57;
			}
			if (service.g("84")) 
			{
				return 58;
			}
			if (service.g("85")) 
			{
				return 59;
			}
			if (service.g("86")) 
			{
				return 60;
			}
			if (service.g("92")) 
			{
				return 62;
			}
			if (service.g("93")) 
			{
				return 63;
			}
			if (service.g("94")) 
			{
				return 64;
			}
			if (service.g("95")) 
			{
				return 65;
			}
			if (service.g("96")) 
			{
				return 61;
			}
			if (service.g("M2")) 
			{
				return 35;
			}
			if (service.g("M3")) 
			{
				return 36;
			}
			if (service.g("M4")) 
			{
				return 37;
			}
			if (service.g("M5")) 
			{
				return 38;
			}
			if (service.g("M6")) 
			{
				return 39;
			}
			// Codes that are not listed return 0.
			return 0;
		}

		// Tells whether the country code is in the European Union list.
		public static bool IsEuCountry(string country) 
		{
			// Returns true only when the code passes one of the listed tests, which include GB.
			// ClassifyPackageType uses it for the "08" rule.
			TextBuffer code = new TextBuffer();
			code.V(country);
			if (code.g("AT")) 
			{
				return true;
			}
			if (code.g("BE")) 
			{
				return true;
			}
			if (code.g("BG")) 
			{
				return true;
			}
			if (code.g("CY")) 
			{
				return true;
			}
			if (code.g("CZ")) 
			{
				return true;
			}
			if (code.g("DK")) 
			{
				return true;
			}
			if (code.g("DE")) 
			{
				return true;
			}
			if (code.g("EE")) 
			{
				return true;
			}
			if (code.g("ES")) 
			{
				return true;
			}
			if (code.g("FI")) 
			{
				return true;
			}
			if (code.g("FR")) 
			{
				return true;
			}
			if (code.g("GR")) 
			{
				return true;
			}
			if (code.g("HU")) 
			{
				return true;
			}
			if (code.g("IE")) 
			{
				return true;
			}
			if (code.g("IT")) 
			{
				return true;
			}
			if (code.g("LV")) 
			{
				return true;
			}
			if (code.g("LT")) 
			{
				return true;
			}
			if (code.g("LU")) 
			{
				return true;
			}
			if (code.g("MT")) 
			{
				return true;
			}
			if (code.g("NL")) 
			{
				return true;
			}
			if (code.g("PL")) 
			{
				return true;
			}
			if (code.g("PT")) 
			{
				return true;
			}
			if (code.g("RO")) 
			{
				return true;
			}
			if (code.g("SE")) 
			{
				return true;
			}
			if (code.g("SK")) 
			{
				return true;
			}
			if (code.g("SI")) 
			{
				return true;
			}
			if (code.g("GB")) 
			{
				return true;
			}
			return false;
		}

		// Gets the service name for a service value.
		public static string GetServiceName(int service) 
		{
			// Covers the same values that MapServiceCode handles, 35 to 65, and returns an empty
			// string for anything else.
			switch (service) 
			{
				case 40:
					return "UPS Next Day Air®";
				case 41:
					return "UPS Express";
				case 42:
					return "UPS 2nd Day Air®";
				case 43:
					return "UPS Ground";
				case 44:
					return "UPS Worlwide Express";
				case 45:
					return "UPS Worldwide Expedited";
				case 46:
					return "UPS Expedited";
				case 47:
					return "UPS Standard";
				case 48:
					return "UPS 3-Day Select®";
				case 49:
					return "UPS Next Day Air Saver®";
				case 50:
					return "UPS Saver";
				case 51:
					return "UPS Next Day Air® Early A.M.";
				case 52:
					return "UPS Express Early A.M.";
				case 53:
					return "UPS Worldwide Express Plus";
				case 54:
					return "UPS Express Plus";
				case 55:
					return "UPS 2nd Day Air A.M.®";
				case 56:
					return "UPS Today Standard";
				case 57:
					return "UPS Today Dedicated Courrier";
				case 58:
					return "UPS Today Intercity";
				case 59:
					return "UPS Today Express";
				case 60:
					return "UPS Today Express Saver";
				case 62:
					return "UPS SurePost® Less than 1 lb";
				case 63:
					return "UPS SurePost® 1 lb or Greater";
				case 64:
					return "UPS SurePost® BPM";
				case 65:
					return "UPS SurePost® Media";
				case 61:
					return "UPS Worldwide Express Freight";
				case 35:
					return "UPS First-Class Mail";
				case 36:
					return "UPS Priority Mail";
				case 37:
					return "UPS Expedited Mail Innovations";
				case 38:
					return "UPS Priority Mail Innovations";
				case 39:
					return "UPS Economy Mail Innovations";
				default:
					return "";
			}
		}

		// Writes the <COD> element for a package, or for the shipment when the index is negative.
		protected internal void WriteCod(XmlWriter writer, int index) 
		{
			Package package;
			// A non-negative index writes the COD of the Package at that position; a negative
			// index writes the shipment COD from codAmountText.
			if (index >= 0) 
			{
				package = ((Package)this.packages.C(index));
				// Nothing is written when the package amount is empty by the R check or its N
				// result is 0.0.
				if (this.R(package.w()) > 0 && this.N(package.w(), 2) != 0.0) 
				{
					writer.k("<COD>\r\n");
					// Plain XML needs the fixed CODCode 3 element; SOAP writes an empty string
					// here instead.
					writer.k(this.useSoap ? "" : "<CODCode>3</CODCode>\r\n");
					// The funds code comes from GetFundsName applied to the package's own value,
					// while the currency is the request-wide currency code.
					writer.i("CODFundsCode", this.GetFundsName(package.R()));
					writer.k("<CODAmount>\r\n");
					writer.i("CurrencyCode", this.GetCurrencyCode());
					writer.e("MonetaryValue", package.w(), true);
					writer.k("</CODAmount>\r\n</COD>\r\n");
				}
			}
			else 
			{
				if (this.codAmountText.Q() > 0 && this.N(this.codAmountText.k(), 2) != 0.0) 
				{
					writer.k("<COD>\r\n");
					writer.k(this.useSoap ? "" : "<CODCode>3</CODCode>\r\n");
					// At shipment level SOAP derives the funds code from paymentType through
					// GetFundsCode, while plain XML always sends "9".
					writer.i("CODFundsCode", this.useSoap ? this.GetFundsCode(this.paymentType) : "9");
					writer.k("<CODAmount>\r\n");
					writer.i("CurrencyCode", this.GetCurrencyCode());
					writer.e("MonetaryValue", this.codAmountText.k(), true);
					writer.k("</CODAmount>\r\n</COD>\r\n");
				}
			}
		}

		// Formats a yyyyMMdd value as MM-dd-yyyy.
		public string FormatDate(string value) 
		{
			this.formattedDate.l();
			if (this.R(value) > 0) 
			{
				// For non-empty input, the pieces at positions 4 to 6, 6 to 8 and 0 to 4 are
				// joined with dashes, so eight characters abcdefgh come out as ef-gh-abcd.
				this.formattedDate.V(HttpHelper.i(value, 4, 6));
				this.formattedDate.k("-");
				this.formattedDate.k(HttpHelper.i(value, 6, 8));
				this.formattedDate.k("-");
				this.formattedDate.k(HttpHelper.i(value, 0, 4));
			}
			return this.formattedDate.k();
		}

		// Formats an HHmm value as HH:mm.
		public string FormatTime(string value) 
		{
			this.formattedTime.l();
			if (this.R(value) > 0) 
			{
				// Positions 0 to 2 and 2 to 4 are joined with a colon, so a four-character value
				// abcd becomes ab:cd.
				this.formattedTime.V(HttpHelper.i(value, 0, 2));
				this.formattedTime.k(":");
				this.formattedTime.k(HttpHelper.i(value, 2, 4));
			}
			return this.formattedTime.k();
		}

		// Gets the shipper address.
		public AddressData GetShipperAddress() 
		{
			return this.shipperAddress;
		}

		// Sets the shipper address. 
		public void SetShipperAddress(AddressData value) 
		{
			this.shipperAddress = value;
		}

		// Gets the ship-from address.
		public AddressData GetShipFromAddress() 
		{
			return this.shipFromAddress;
		}

		// Sets the ship-from address. 
		public void SetShipFromAddress(AddressData value) 
		{
			this.shipFromAddress = value;
		}

		// Gets the ship-to address.
		public AddressData GetShipToAddress() 
		{
			return this.shipToAddress;
		}

		// Sets the ship-to address. 
		public void SetShipToAddress(AddressData value) 
		{
			this.shipToAddress = value;
		}

		// Gets the credentials.
		public HttpCookie GetCredentials() 
		{
			return this.credentials;
		}

		// Sets the credentials.
		public void SetCredentials(HttpCookie value) 
		{
			this.credentials = value;
		}

		// Accessor for certification.
		public bool GetCertify() 
		{
			return this.certify;
		}

		// Gets the request bytes.
		public byte[] GetRequestBytes() 
		{
			return this.requestBytes.i();
		}

		// Gets the reference number.
		public string GetReferenceNumber()
		{
			return this.referenceNumber.k();
		}

		// Gets the COD amount.
		public string GetCodAmount()
		{
			return this.codAmountText.k();
		}

		// Gets the payment type.
		public int GetPaymentType()
		{
			return this.paymentType;
		}

		// Gets the currency code.
		public string GetCurrencyCode()
		{
			return this.currencyCodeText.k();
		}

		// Gets the pickup flag.
		public bool GetPickupSet()
		{
			return this.pickupSet;
		}
		// Gets the text held in the weight unit buffer.
		public string GetWeightUnit()
		{
			return this.weightUnitText.k();
		}
		// Gets the request XML.
		public string GetRequestXml()
		{
			return this.requestXmlText.k();
		}

		// Gets the pickup type.
		public int GetPickupType()
		{
			return this.pickupType;
		}


		// Gets a field of the ship-to address. 
		public string GetShipToName()
		{
			return this.shipToAddress.k();
		}

		// Gets a field of the ship-to address. 
		public string GetShipToLine1()
		{
			return this.shipToAddress.v();
		}

		// Gets a field of the ship-to address. 
		public string GetShipToCity()
		{
			return this.shipToAddress.J();
		}

		// Gets a field of the ship-to address. 
		public string GetShipToState()
		{
			return this.shipToAddress.P();
		}

		// Gets a field of the ship-to address. 
		public string GetShipToPostalCode()
		{
			return this.shipToAddress.R();
		}

		// Gets a field of the ship-to address. 
		public string GetShipToCountry()
		{
			return this.shipToAddress.s();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromName()
		{
			return this.shipFromAddress.k();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromLine1()
		{
			return this.shipFromAddress.v();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromCity()
		{
			return this.shipFromAddress.J();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromState()
		{
			return this.shipFromAddress.P();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromPostalCode()
		{
			return this.shipFromAddress.R();
		}

		// Gets a field of the ship-from address. 
		public string GetShipFromCountry()
		{
			return this.shipFromAddress.s();
		}

		// Gets the package total.
		public int GetPackageTotal()
		{
			return this.packageTotal;
		}

		// Gets the option flags.
		public long GetOptionFlags()
		{
			return this.optionFlags;
		}

		// Gets the access license number.
		public string GetAccessLicense()
		{
			// The Name of the credentials cookie holds the license number; GetPassword and
			// GetUsername read Comment and Path in the same way.
			return this.credentials.GetName();
		}

		// Gets the password.
		public string GetPassword()
		{
			return this.credentials.GetComment();
		}

		// Gets the user name.
		public string GetUsername()
		{
			return this.credentials.GetPath();
		}

		// Gets the collected warnings.
		public string GetErrorLog()
		{
			return this.errorLog.k();
		}

		// Gets the text held in the package description buffer.
		public string GetPackageDescription()
		{
			return this.packageDescription.k();
		}

		// Mutator for certification.
		public void SetCertify(bool value) 
		{
			this.certify = value;
		}

		// Sets the reference number.
		public void SetReferenceNumber(string value) 
		{
			this.referenceNumber.V(value);
		}

		// Sets the COD amount.
		public void SetCodAmount(string value) 
		{
			this.codAmountText.V(value);
		}

		// Sets the payment type.
		public void SetPaymentType(int value) 
		{
			this.paymentType = value;
		}

		// Sets the currency code. 
		public void SetCurrencyCode(string value) 
		{
			// Goes through the base class's B helper rather than writing the buffer directly,
			// unlike the other text setters here.
			this.B(this.currencyCodeText, value);
		}

		// Sets the pickup type.
		public void SetPickupType(int value) 
		{
			// Only 0 to 6 are accepted. 7 or a negative value throws EngineException 528 and
			// leaves the stored type unchanged.
			if (value < 0 || value >= 7) 
			{
				throw new EngineException(528, "Pickup Type is invalid.");
			}
			this.pickupType = value;
		}

		// Adds to the option flags.
		public void AddOptionFlag(long value) 
		{
			// Bits only accumulate here; to clear them a caller needs Reset, which sets
			// optionFlags to 0.
			this.optionFlags |= value;
		}

		// Sets the text of the package description buffer.
		public void SetWeightUnit(string value) 
		{
			// Writes packageDescription, so GetPackageDescription returns this value and
			// GetWeightUnit does not.
			this.packageDescription.V(value);
		}

		// Restores properties to their default values.
		public override void Reset() 
		{
			// useSoap and includeNegotiatedRates default to true, and testMode and pickupSet to
			// false.
			this.testMode = false;
			this.axo = true;
			this.pickupSet = false;
			this.includeNegotiatedRates = true;
			this.useSoap = true;
			this.credentials.Clear();
			this.requestXmlText.l();
			this.responseText.l();
			this.weightUnitText.l();
			this.errorLog.l();
			this.axm.a();
			this.axm.Z(true);
			this.shipperAddress.Lk();
			this.shipFromAddress.Lk();
			this.shipToAddress.Lk();
			// The chained assignment sets packageTotal, pickupType and paymentType all to 0.
			this.packageTotal = (this.pickupType = (this.paymentType = 0));
			this.optionFlags = 0L;
			// The defaults go through the setters, so SetWeightUnit stores "LBS" and
			// SetCurrencyCode stores "USD". The base class's C runs last.
			this.SetWeightUnit("LBS");
			this.SetCurrencyCode("USD");
			this.OO(60);
			base.C();
		}

		// Writes the initial part of the SOAP or plain XML envelope.
		protected internal void WriteRequestStart(XmlWriter writer, string element, string ns) 
		{
			if (this.useSoap == false)
			{
				// Plain XML output is two XML documents back to back: an AccessRequest that
				// carries the credentials, then the request element with xml:lang. ns is not
				// written in this branch.
				writer.k("<?xml version=\"1.0\"?>\r\n<AccessRequest xml:lang=\"en-US\">\r\n");
				writer.i("AccessLicenseNumber", credentials.GetName());
				writer.i("UserId", credentials.GetPath());
				writer.i("Password", credentials.GetComment());
				writer.k("</AccessRequest>\r\n");
				writer.k("<?xml version=\"1.0\"?>\r\n");
				writer.k("<");
				writer.k(element);
				writer.k(" xml:lang=\"en-US\">\r\n");
				writer.k("<Request>\r\n");
			}
			else
			{
				// SOAP output opens the envelope, writes the UPSSecurity header from the
				// credentials, then opens the body, the request element in namespace ns and a
				// Request element in the UPS common namespace. Callers write the request content
				// before calling WriteRequestEnd with the same element name.
				writer.k("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n");
				this.WriteSecurityHeader(writer);
				writer.k("<soap:Body>\r\n");
				writer.k("<");
				writer.k(element);
				writer.k(" xmlns=\"");
				writer.k(ns);
				writer.k("\">\r\n");
				writer.k("<Request xmlns=\"http://www.ups.com/XMLSchema/XOLTWS/Common/v1.0\">\r\n");
			}
		}

		// Ends the SOAP or Plain XML envelope.
		protected internal void WriteRequestEnd(XmlWriter writer, string element) 
		{
			// SOAP closes the request element, the body and the envelope. Plain XML closes only
			// the request element, because WriteRequestStart already closed the AccessRequest
			// document.
			if (this.useSoap) 
			{
				writer.k("     </");
				writer.k(element);
				writer.k(">\r\n");
				writer.k("   </soap:Body>\r\n");
				writer.k("</soap:Envelope>\r\n");
				return;
			}
			writer.k("     </");
			writer.k(element);
			writer.k(">\r\n");
		}

		// Writes special services.
		protected internal void WriteOptions(XmlWriter writer) 
		{
			// Each service is written as an empty indicator element when its bit is set in
			// optionFlags, in this fixed order. Only Saturday delivery uses a different element
			// name for plain XML.
			if ((this.optionFlags & (long)RequestBase.WX) != 0L) 
			{
				writer.k(this.useSoap ? "<SaturdayDeliveryIndicator/>\r\n" : "<SaturdayDelivery/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.Wm) != 0L) 
			{
				writer.k("<ReturnOfDocumentIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.Wd) != 0L) 
			{
				writer.k("<ImportControlIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.Wp) != 0L) 
			{
				writer.k("<CommercialInvoiceRemovalIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.WC) != 0L) 
			{
				writer.k("<UPScarbonneutralIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.WH) != 0L) 
			{
				writer.k("<ExchangeForwardIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.axc) != 0L) 
			{
				writer.k("<HoldForPickupIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.Wi) != 0L) 
			{
				writer.k("<DropoffAtUPSFacilityIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.axh) != 0L) 
			{
				writer.k("<LiftGateForPickUpIndicator/>\r\n");
			}
			if ((this.optionFlags & (long)RequestBase.axg) != 0L) 
			{
				writer.k("<LiftGateForDeliveryIndicator/>\r\n");
			}
		}

		// Writes the security header.
		protected internal void WriteSecurityHeader(XmlWriter writer) 
		{
			// WriteRequestStart calls this in SOAP mode. Username, Password and
			// AccessLicenseNumber come from the Path, Comment and Name of the credentials cookie.
			writer.k("<soap:Header>\r\n");
			writer.k("<UPSSecurity xmlns=\"http://www.ups.com/XMLSchema/XOLTWS/UPSS/v1.0\">\r\n");
			writer.k("UsernameToken", true);
			writer.i("Username", this.GetUsername());
			writer.i("Password", this.GetPassword());
			writer.C("UsernameToken");
			writer.k("ServiceAccessToken", true);
			writer.i("AccessLicenseNumber", this.GetAccessLicense());
			writer.C("ServiceAccessToken");
			writer.k("</UPSSecurity>\r\n");
			writer.k("</soap:Header>\r\n");
		}

		// Submits the request text and loads the reply into the reader.
		public void PrepareTrackingRequest(string request) 
		{
			// The request text is kept so that the FullRequest and RawRequest settings can return
			// it afterwards.
			this.requestXmlText.V(request);
			this.B(this.requestXmlText);
			this.Wn(0L);
			this.weightUnitText.l();
			this.axm.a();
			this.axm.Z(true);
			this.axm.s(true);
			// The Domain value of the credentials is passed to KW before base.X() is called.
			this.KW(this.credentials.GetDomain());
			// The text from base.X() goes into weightUnitText and is passed to axm. GetWeightUnit
			// returns that same text for FullResponse and RawResponse.
			this.weightUnitText.k(base.X());
			this.axm.jj(this.weightUnitText.k());
			this.uf(false);
		}

		// Read the response.
		public void ParseResponse(string path) 
		{
			// A missing path is fatal only for plain XML; in SOAP mode the error fields are still
			// read under the path, and the Severity test decides.
			if (!this.axm.jK(path) && !this.useSoap) 
			{
				throw new EngineException(527, "Unable to parse response from server.");
			}
			TextBuffer errorPath = new TextBuffer();
			errorPath.V(path);
			// Error fields are read under the path plus "ErrorDetail/" for SOAP or "Error/" for
			// plain XML.
			errorPath.k(useSoap?"ErrorDetail/":"Error/");
			bool failed = false;
			// Plain XML counts as failed unless the ResponseStatusCode test against "1" gives 0
			// and the ErrorSeverity test against "Warning" does not. SOAP counts as failed
			// whenever the Severity test against "Success" is nonzero.
			if ((!this.useSoap && !(this.y(this.s(errorPath.k(), "ResponseStatusCode"), "1") == 0 && this.y(this.s(errorPath.k(), "ErrorSeverity"), "Warning") != 0)) || (this.useSoap && this.y(this.s(errorPath.k(), "Severity"), "Success") != 0))
			{
				failed = true;
			}
			if (failed) 
			{
				TextBuffer severity = new TextBuffer();
				TextBuffer code = new TextBuffer();
				TextBuffer description = new TextBuffer();
				TextBuffer digest = new TextBuffer();
				TextBuffer message = new TextBuffer();
				TextBuffer location = new TextBuffer();
				TextBuffer attribute = new TextBuffer();
				TextBuffer retrySeconds = new TextBuffer();
				// Each field is read under a SOAP or a plain XML element name; MinimumRetrySeconds
				// uses the same name in both formats.
				severity.V(this.s(errorPath.k(), useSoap?"Severity":"ErrorSeverity"));
				code.V(this.s(errorPath.k(), useSoap?"PrimaryErrorCode/Code":"ErrorCode"));
				description.V(this.s(errorPath.k(), useSoap?"PrimaryErrorCode/Description":"ErrorDescription"));
				digest.V(this.s(errorPath.k(), useSoap?"PrimaryErrorCode/Digest":"ErrorDigest"));
				location.V(this.s(errorPath.k(), useSoap?"Location/XPathOfElement":"ErrorLocation/ErrorLocationElementName"));
				attribute.V(this.s(errorPath.k(), useSoap?"Location/LocationElementName":"ErrorLocation/ErrorLocationAttributeName"));
				retrySeconds.V(this.s(errorPath.k(), "MinimumRetrySeconds"));
				// A message is built only when the code, description or severity has text. Its
				// pieces run in order: severity, "Error:", the code in brackets, the description
				// and a period, then the optional digest, retry seconds, and location with
				// attribute name.
				if (code.Q() > 0 || description.Q() > 0 || severity.Q() > 0)
				{
					message.k(severity.k());
					message.k("Error:");
					message.J('[');
					message.k(code.k());
					message.k("] ");
					message.k(description.k());
					message.J('.');
					if (digest.Q() > 0)
					{
						digest.o();
						message.k(" ");
						message.k(digest.k());
					}
					if (retrySeconds.Q() > 0)
					{
						message.k(" Number of seconds to wait until retry: ");
						message.k(retrySeconds.k());
						message.J('.');
					}
					if (location.Q() > 0)
					{
						message.k("\n Error occurred on: ");
						message.k(location.k());
						if (attribute.Q() > 0)
						{
							message.k(" (Attribute Name: ");
							message.k(attribute.k());
							message.J(')');
						}
					}
					if (message.Q() > 0)
					{
						// A severity whose test against "Warning" is nonzero throws
						// EngineException 527 with the message. Warnings are added to errorLog
						// instead, and parsing returns normally.
						if (this.y(severity.k(), "Warning") != 0)
						{
							throw new EngineException(527, message.k());
						}
						this.errorLog.ik(message);
					}
				}
			}
		}

		// Gets or sets the specified setting.
		protected internal override string GetOptionValue(FieldReader setting) 
		{
			// Setting names are tested in order. Each branch returns the current value when
			// setting.r() is true; otherwise it stores the value from the setting and falls
			// through to return an empty string.
			if (setting.C("FullRequest") || setting.C("RawRequest")) 
			{
				if (setting.r()) 
				{
					return this.GetRequestXml();
				}
				return "";
			}
			// FullResponse and RawResponse return, through GetWeightUnit, the text that
			// PrepareTrackingRequest stored; setting them stores nothing.
			if (setting.C("FullResponse") || setting.C("RawResponse")) 
			{
				if (setting.r()) 
				{
					return this.GetWeightUnit();
				}
				return "";
			}
			if (setting.C("Warning")) 
			{
				if (setting.r()) 
				{
					return this.GetErrorLog();
				}
				return "";
			}
			// XPath does nothing when setting.r() is true. Otherwise the text of the setting is
			// used as a path, and when the check on it passes, the text found there is returned;
			// in every other case the result is an empty string.
			if (setting.C("XPath")) 
			{
				if (setting.r()) 
				{
					return "";
				}
				if (this.axm.jK(setting.w())) 
				{
					this.axm.jt(setting.w());
					return this.axm.wn();
				}
			}
			else if (setting.C("Certify")) 
			{
				if (setting.r()) 
				{
					return this.GetCertify() ? "True" : "False";
				}
				// Certify, TESTMODE, UseSOAP and IncludeNegotiatedRates all take their new value
				// from setting.h().
				this.SetCertify(setting.h());
			}
			else if (setting.C("TESTMODE")) 
			{
				if (!setting.r()) 
				{
					this.testMode = setting.h();
				}
				else 
				{
					return this.testMode ? "True" : "False";
				}
			}
			else if (setting.C("UseSOAP")) 
			{
				if (!setting.r()) 
				{
					this.useSoap = setting.h();
				}
				else 
				{
					return this.useSoap ? "True" : "False";
				}
			}
			else if (setting.C("CurrencyCode")) 
			{
				if (setting.r()) 
				{
					return this.GetCurrencyCode();
				}
				this.SetCurrencyCode(setting.w());
			}
			else if (setting.C("IncludeNegotiatedRates")) 
			{
				if (setting.r()) 
				{
					// Concatenating the bool gives "True" or "False", the same forms that the
					// other flag settings return.
					return "" + this.includeNegotiatedRates;
				}
				this.includeNegotiatedRates = setting.h();
			}
			else
			{
				// Any name not matched above goes to the base class.
				return base.GetOptionValue(setting);
			}
			return "";
		} 
	}
}
