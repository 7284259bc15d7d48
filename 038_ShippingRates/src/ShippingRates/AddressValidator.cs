/*
 * Checks, corrects and completes postal addresses through a remote shipping service, and keeps the
 * matches it gets back. HasCertifiedMailFlag picks the request: SOAP cleansing when
 * PostageProvider is 2, otherwise an XML address verify, ZIP lookup or city/state lookup. After
 * the reply, OnAfterCall, or ParseCleanseResponse for cleansing, fills cleanseResult and the match
 * flags, which callers read through GetMatches and GetRequestValue. All request methods share the
 * address and firmName fields, and test mode overwrites them.
 */
namespace ShippingRates
{
	// Validates addresses and looks up ZIP codes, cities and states.
	internal sealed class AddressValidator : StampsClient
	{
		public AddressValidator(object parent, object config) : base(parent, config)
		{
			// Field initializers run before this body, so Reset always finds its buffers. An
			// EngineException thrown here is swallowed, so construction still succeeds.
			try
			{
				Reset();
			}
			catch (EngineException)
			{
			}
		}

		public ItemList GetMatches()
		{
			// Returns the live list, which each reply clears and refills, so a held reference
			// changes after the next call.
			return cleanseResult;
		}

		public AddressData GetAddress()
		{
			return address;
		}

		public void SetAddress(AddressData value)
		{
			address = value;
		}

		public string GetFirmName()
		{
			return firmName.k();
		}

		public string GetRequestText()
		{
			// The path is "" plus "/[1]/ReturnText", so it reads ReturnText under the reply's
			// first child element.
			return GetValueOrDefault("", "/[1]/ReturnText");
		}

		public void SetFirmName(string value)
		{
			firmName.V(value);
		}

		// This method is reponsible for 'Verify'-ing the address.
		private void VerifyAddress()
		{
			// Test mode changes the endpoint and replaces the caller's street, city and state for
			// good, so they stay changed after the call.
			if (TestMode)
			{
				Connection.J("http://testing.shippingapis.com/ShippingAPITest.dll");
				address.KY("6406 Ivy Lane");
				address.KD("");
				address.Kc("Greenbelt");
				address.KQ("MD");
			}
			XmlWriter ee = new XmlWriter();
			// The user ID and password go into root attributes, so the same request opening is
			// built the same way in both lookup methods.
			ee.k("<AddressValidateRequest USERID=\"");
			ee.k(Connection.d());
			ee.k("\" PASSWORD=\"");
			ee.k(Connection.h());
			ee.k("\">\r\n<Address ID=\"0\">\r\n");
			ee.e("FirmName", firmName.k(), true);
			ee.e("Address1", address.v(), true);
			ee.e("Address2", address.k(), true);
			ee.e("City", address.J(), true);
			ee.e("State", address.R(), true);
			ee.e("Zip5", address.y(), true);
			ee.e("Zip4", address.Z(), true);
			ee.k("</Address>\r\n</AddressValidateRequest>");
			SendApiRequest(ee.k(), "Verify");
		}

		// This method is reponsible for 'ZipCodeLookup'-ing the zip code.
		private void LookupZipCode()
		{
			// Same test-mode overwrite as VerifyAddress. Unlike verify, this request sends no Zip5
			// or Zip4.
			if (TestMode)
			{
				Connection.J("http://testing.shippingapis.com/ShippingAPITest.dll");
				address.KY("6406 Ivy Lane");
				address.KD("");
				address.Kc("Greenbelt");
				address.KQ("MD");
			}
			XmlWriter ee = new XmlWriter();
			ee.k("<ZipCodeLookupRequest USERID=\"");
			ee.k(Connection.d());
			ee.k("\" PASSWORD=\"");
			ee.k(Connection.h());
			ee.k("\">\r\n<Address ID=\"0\">\r\n");
			ee.e("FirmName", firmName.k(), true);
			ee.e("Address1", address.v(), true);
			ee.e("Address2", address.k(), true);
			ee.e("City", address.J(), true);
			ee.e("State", address.R(), true);
			ee.k("</Address>\r\n</ZipCodeLookupRequest>");
			SendApiRequest(ee.k(), "ZipCodeLookup");
		}

		// This method is reponsible for 'CityStateLookup'-ing the address.
		private void LookupCityState(string a)
		{
			// The given ZIP is stored in the address first, so the Zip5 element reads it back. In
			// test mode it is replaced before the request is built.
			address.Kr(a);
			if (TestMode)
			{
				Connection.J("http://testing.shippingapis.com/ShippingAPITest.dll");
				address.Kr("90210");
			}
			XmlWriter ee = new XmlWriter();
			ee.k("<CityStateLookupRequest USERID=\"");
			ee.k(Connection.d());
			ee.k("\" PASSWORD=\"");
			ee.k(Connection.h());
			ee.k("\">\r\n<ZipCode ID=\"0\">\r\n");
			ee.e("Zip5", address.y(), true);
			ee.k("</ZipCode>\r\n</CityStateLookupRequest>");
			SendApiRequest(ee.k(), "CityStateLookup");
		}

		// This method builds and sends the address cleansing request, then parses the response.
		private void CleanseAddress()
		{
			XmlWriter ee = new XmlWriter();
			ee.R("Address");
			ee.e("FullName", fullName.k(), true);
			ee.i("Company", firmName.k());
			ee.e("Address1", address.k(), true);
			ee.i("Address2", address.v());
			ee.e("City", address.J(), true);
			ee.e("State", address.R(), true);
			ee.e("ZIPCode", address.s(), true);
			ee.C("Address");
			// Parsing runs right after the SOAP send. Since PostageProvider is 2 on this path,
			// OnAfterCall goes on to ParseCleanseResponse.
			SendSoapRequest("CleanseAddress", ee.k(), ee.Q());
			OnAfterCall();
		}

		private int ParseResidentialIndicator(string value)
		{
			TextBuffer ap = new TextBuffer();
			ap.k(value);
			// "yes" gives 0, "no" gives 1, and any other value, including an empty one, gives 2.
			if (ap.g("yes"))
			{
				return 0;
			}
			if (ap.g("no"))
			{
				return 1;
			}
			return 2;
		}

		public new void HasCertifiedMailFlag()
		{
			// The checks run in order. Provider 2 always cleanses. Otherwise a positive R of
			// address.k() sends verify, an R of zero for address.s() sends a ZIP lookup, and
			// anything else looks up city and state by address.s().
			bool flag = PostageProvider == 2;
			if (flag)
			{
				CleanseAddress();
			}
			else
			{
				flag = ((IConfigurable)this).R(address.k()) > 0;
				if (flag)
				{
					VerifyAddress();
				}
				else
				{
					flag = ((IConfigurable)this).R(address.s()) == 0;
					if (flag)
					{
						LookupZipCode();
					}
					else
					{
						LookupCityState(address.s());
					}
				}
			}
		}

		// Resets the object.
		public override void Reset()
		{
			address.KY("");
			address.KD("");
			address.Kc("");
			address.KQ("");
			address.Kr("");
			SetFirmName("");
			addressMatch = false;
			cityStateZipOk = false;
			isPoBox = false;
			// Hashes, name and flags are cleared here, but the match list is not. Old matches stay
			// until the next reply is parsed.
			cleanseHashes.h();
			overrideHashes.h();
			fullName.l();
			residentialIndicator = 0;
			base.Reset();
		}

		// Parses the address cleansing response.
		public void ParseCleanseResponse()
		{
			TextBuffer ap = new TextBuffer();
			// Every match field is cleared before reading, so a reply without an Address or
			// CandidateAddresses node leaves an empty list and false flags.
			addressMatch = false;
			cityStateZipOk = false;
			cleanseHashes.h();
			overrideHashes.h();
			cleanseResult.Clear();
			ap.k("/Envelope/Body/CleanseAddressResponse");
			// Each flag is true only when its comparison with "true" returns 0.
			addressMatch = S(GetValueOrDefault(ap.k(), "/AddressMatch"), "true") == 0;
			cityStateZipOk = y(GetValueOrDefault(ap.k(), "/CityStateZipOK"), "true") == 0;
			isPoBox = y(GetValueOrDefault(ap.k(), "/IsPOBox"), "true") == 0;
			residentialIndicator = ParseResidentialIndicator(GetValueOrDefault(ap.k(), "/ResidentialDeliveryIndicator"));
			bool flag = !Response.jK("/Envelope/Body/CleanseAddressResponse/Address");
			LargeTextRecord bi;
			int count;
			int num;
			if (!flag)
			{
				bi = new LargeTextRecord();
				Response.jt("/Envelope/Body/CleanseAddressResponse/Address");
				bi.SetText11(Response.wo());
				bi.SetText05(GetValueOrDefault(ap.k(), "/Address/Company"));
				bi.SetText01(GetValueOrDefault(ap.k(), "/Address/Address1"));
				bi.SetText02(GetValueOrDefault(ap.k(), "/Address/Address2"));
				bi.SetText04(GetValueOrDefault(ap.k(), "/Address/City"));
				bi.SetText09(GetValueOrDefault(ap.k(), "/Address/State"));
				bi.SetText10(GetValueOrDefault(ap.k(), "/Address/ZIPCode"));
				cleanseResult.Add(bi);
				cleanseHashes.d(GetValueOrDefault(ap.k(), "/Address/CleanseHash"));
				overrideHashes.d(GetValueOrDefault(ap.k(), "/Address/OverrideHash"));
			}
			flag = !Response.jK("/Envelope/Body/CleanseAddressResponse/CandidateAddresses");
			if (!flag)
			{
				Response.jt("/Envelope/Body/CleanseAddressResponse/CandidateAddresses");
				count = Response.wc();
				// Candidate paths are 1-based. With num 0 the path ends in "/[1]". With two
				// candidates and a main address, the list holds three entries and each hash list
				// holds three parts in the same order.
				for (num = 0; num < count; num++)
				{
					bi = new LargeTextRecord();
					// The buffer is reset to the candidates path on each pass, so the index
					// suffixes do not pile up.
					ap.V("/Envelope/Body/CleanseAddressResponse/CandidateAddresses");
					ap.k("/[");
					ap.l(num + 1);
					ap.k("]");
					Response.jt(ap.k());
					bi.SetText11(Response.wo());
					bi.SetText05(GetValueOrDefault(ap.k(), "/Company"));
					bi.SetText01(GetValueOrDefault(ap.k(), "/Address1"));
					bi.SetText02(GetValueOrDefault(ap.k(), "/Address2"));
					bi.SetText04(GetValueOrDefault(ap.k(), "/City"));
					bi.SetText09(GetValueOrDefault(ap.k(), "/State"));
					bi.SetText10(GetValueOrDefault(ap.k(), "/ZIPCode"));
					cleanseResult.Add(bi);
					cleanseHashes.d(GetValueOrDefault(ap.k(), "/CleanseHash"));
					overrideHashes.d(GetValueOrDefault(ap.k(), "/OverrideHash"));
				}
			}
		}

		// This method parses the response and checks it for errors.
		public override void OnAfterCall()
		{
			bool flag = PostageProvider == 2;
			if (flag)
			{
				ParseCleanseResponse();
			}
			else
			{
				XmlPathNavigator root = new XmlPathNavigator();
				cleanseResult.Clear();
				Response.jt("/");
				root.V("/");
				root.V(Response.wv());
				XmlPathNavigator errorPath = new XmlPathNavigator();
				TextBuffer ap = new TextBuffer();
				LargeTextRecord bi = new LargeTextRecord();
				errorPath.V(root.l());
				errorPath.V("/[1]/Error");
				// The error node is checked before any field is read, so an error reply is caught
				// before a record is added.
				CheckResponseError(errorPath.l());
				bi.SetText05(GetValueOrDefault(root.l(), "/[1]/FirmName"));
				bi.SetText01(GetValueOrDefault(root.l(), "/[1]/Address2"));
				bi.SetText02(GetValueOrDefault(root.l(), "/[1]/Address1"));
				bi.SetText04(GetValueOrDefault(root.l(), "/[1]/City"));
				bi.SetText09(GetValueOrDefault(root.l(), "/[1]/State"));
				ap.V(GetValueOrDefault(root.l(), "/[1]/Zip5"));
				string text = GetValueOrDefault(root.l(), "/[1]/Zip4");
				// Zip4 is appended with a hyphen only when its R value is positive. For example,
				// Zip5 "20770" and Zip4 "1441" give "20770-1441", and with no Zip4 the result
				// stays "20770".
				flag = ((IConfigurable)this).R(text) > 0;
				if (flag)
				{
					ap.k("-");
					ap.k(text);
				}
				bi.SetText10(ap.k());
				// The non-cleanse path always yields exactly one record.
				cleanseResult.Add(bi);
			}
		}

		// This method gets or sets the named value.
		protected internal override string GetRequestValue(FieldReader af)
		{
			// A known name returns its value only when af.r() is true. Otherwise it falls through
			// to the empty string at the end. Bools come back as "True" or "False".
			bool flag = af.C("AddressMatch");
			if (flag)
			{
				flag = af.r();
				if (flag)
				{
					return "" + addressMatch;
				}
			}
			else
			{
				flag = af.C("CityStateZipOK");
				if (flag)
				{
					flag = af.r();
					if (flag)
					{
						return "" + cityStateZipOk;
					}
				}
				else
				{
					flag = af.C("CleanseHash");
					if (flag)
					{
						flag = af.r();
						if (flag)
						{
							// af.t() selects which stored hash is returned, in the same order as
							// cleanseResult.
							return cleanseHashes.o(af.t());
						}
					}
					else
					{
						flag = af.C("OverrideHash");
						if (flag)
						{
							flag = af.r();
							if (flag)
							{
								return overrideHashes.o(af.t());
							}
						}
						else
						{
							flag = af.C("FullName");
							if (flag)
							{
								flag = af.r();
								if (flag)
								{
									return fullName.k();
								}
								// FullName is the only name here that stores a value, taken from
								// af.w(), when af.r() is false.
								fullName.V(af.w());
							}
							else
							{
								flag = af.C("IsPOBox");
								if (flag)
								{
									flag = af.r();
									if (flag)
									{
										return "" + isPoBox;
									}
								}
								else
								{
									flag = af.C("ResidentialDeliveryIndicator");
									if (flag)
									{
										flag = af.r();
										if (flag)
										{
											return "" + residentialIndicator;
										}
									}
									else
									{
										// Names not handled here go to the base class.
										return base.GetRequestValue(af);
									}
								}
							}
						}
					}
				}
			}
			return "";
		}

		// Our cleanse result.
		private ItemList cleanseResult = new ItemList();

		// Our address.
		private AddressData address = new AddressData();

		// Firm name.
		private TextBuffer firmName = new TextBuffer();

		// Cleanse hashes of the matched addresses.
		private DelimitedParts cleanseHashes = new DelimitedParts();

		// Override hashes of the matched addresses.
		private DelimitedParts overrideHashes = new DelimitedParts();

		// Full name of the addressee.
		private TextBuffer fullName = new TextBuffer();

		/// <summary>
		/// Set by ParseCleanseResponse from AddressMatch and cleared by Reset.
		/// </summary>
		private bool addressMatch;

		private bool cityStateZipOk;

		private bool isPoBox;

		/// <summary>
		/// Holds 0, 1 or 2, as returned by ParseResidentialIndicator.
		/// </summary>
		private int residentialIndicator;
	}
}
