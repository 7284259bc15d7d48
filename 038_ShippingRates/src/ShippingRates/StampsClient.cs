/*
 * Client for a shipping-rate web service: it builds requests, sends them through the inherited
 * HTTP members and turns each reply into values or a ServiceException. Three ways to send exist.
 * An XML API post checks an /Error node. A form post checks caller-given code and message paths. A
 * SOAP call first obtains an Authenticator token, embeds it in the envelope and keeps whatever
 * token the reply returns for the next call. Every send clears ResponseBuffer and Response and
 * refills both from the reply body, and the GetValue-style readers then read from that shared
 * Response. Reset writes the endpoint, namespace and other defaults and empties the token. Around
 * this sit code-to-name tables for packages, services and add-ons, weight splitting into pounds
 * and ounces, and a named-property dispatcher.
 */
namespace ShippingRates
{
	using System;
	/// <summary>
	/// Settings written through the setters or GetRequestValue persist across calls until Reset.
	/// Each send overwrites ResponseBuffer and Response, so values from one reply must be read
	/// before the next send on the same instance.
	/// </summary>
	internal class StampsClient : ApiClientBase
	{
		/// <summary>
		/// Read and written through GetCertifyEnabled, SetCertifyEnabled and the Certify property;
		/// Reset sets it false.
		/// </summary>
		protected internal bool CertifyEnabled;
		protected internal bool TestMode;
		protected internal bool EscapeEndiciaXml;
		protected internal bool UseStandardPost;
		protected internal TextBuffer HeaderBuffer = new TextBuffer();
		/// <summary>
		/// Raw text of the latest reply. Each send clears it first and fills it before any error
		/// check runs, so a reply that causes an exception is still readable through GetResponseXml
		/// or the FullResponse property.
		/// </summary>
		protected internal TextBuffer ResponseBuffer = new TextBuffer();
		/// <summary>
		/// RequesterId is given a placeholder value by Reset and is meant to be replaced through
		/// the RequesterId property. RequestId is not touched by Reset, so its value carries over
		/// from one reset to the next.
		/// </summary>
		protected internal TextBuffer RequesterId = new TextBuffer();
		protected internal TextBuffer RequestId = new TextBuffer();
		/// <summary>
		/// Set through the EndiciaInsuranceType property without any range check; Reset returns it
		/// to 0.
		/// </summary>
		protected internal int EndiciaInsuranceType;
		/// <summary>
		/// Kept within 0 to 2 by SetPostageProvider, which is also the path taken by the
		/// PostageProvider property.
		/// </summary>
		protected internal int PostageProvider;
		protected internal ValueFormatter ValueFormatter = new ValueFormatter();
		/// <summary>
		/// Holds the endpoint in its tertiary text, which every send posts to. AuthenticateUser
		/// takes the integration id from its primary text, the user name from its quaternary text
		/// and the password from its secondary text.
		/// </summary>
		protected internal TextFieldSet Connection = new TextFieldSet();
		/// <summary>
		/// Used twice per SOAP call: as the prefix of the SOAPAction header and as the xmlns of the
		/// body's action element. Both come from this one value, so they always agree.
		/// </summary>
		protected internal TextBuffer SoapNamespace = new TextBuffer();
		/// <summary>
		/// Session token for SOAP calls. While it is empty, SendSoapRequest authenticates before
		/// sending. Any SOAP reply that carries a token replaces it, and the StampsAuthenticator
		/// property can read or overwrite it directly.
		/// </summary>
		protected internal TextBuffer Authenticator = new TextBuffer();
		protected internal TextBuffer AddOnVersion = new TextBuffer();
		/// <summary>
		/// Written as the optional DeclaredValue element by WriteShipmentDetails; Reset empties it.
		/// </summary>
		protected internal TextBuffer DeclaredValue = new TextBuffer();
		protected internal TextBuffer IntegratorTxId = new TextBuffer();
		/// <summary>
		/// Reset sets this to true, and WriteShipmentDetails writes it as "true" or "false".
		/// </summary>
		protected internal bool RectangularShaped;
		protected internal bool EndiciaInsuredMail;
		/// <summary>
		/// Bit values copied from SpecialServiceFlags when the type is first used. The flag tests
		/// below mask FeatureFlags with the named ones from DeclaredValueFlag and ExpressFlag
		/// through HazardousFlag.
		/// </summary>
		public static long FeatureFlag01 = SpecialServiceFlags.aws;
		public static long FeatureFlag02 = SpecialServiceFlags.W;
		public static long DeclaredValueFlag = SpecialServiceFlags.awt;
		public static long FeatureFlag03 = SpecialServiceFlags.awu;
		public static long FeatureFlag04 = SpecialServiceFlags.awv;
		public static long FeatureFlag05 = SpecialServiceFlags.aww;
		public static long FeatureFlag06 = SpecialServiceFlags.K;
		public static long FeatureFlag07 = SpecialServiceFlags.E;
		public static long FeatureFlag08 = SpecialServiceFlags.awx;
		public static long FeatureFlag09 = SpecialServiceFlags.awy;
		public static long FeatureFlag10 = SpecialServiceFlags.r;
		public static long FeatureFlag11 = SpecialServiceFlags.awz;
		public static long FeatureFlag12 = SpecialServiceFlags.O;
		public static long FeatureFlag13 = SpecialServiceFlags.axa;
		public static long FeatureFlag14 = SpecialServiceFlags.axb;
		public static long ExpressFlag = SpecialServiceFlags.axc;
		public static long FeatureFlag15 = SpecialServiceFlags.p;
		public static long FeatureFlag16 = SpecialServiceFlags.axe;
		public static long FeatureFlag17 = SpecialServiceFlags.axf;
		public static long FeatureFlag18 = SpecialServiceFlags.axg;
		public static long FeatureFlag19 = SpecialServiceFlags.axh;
		public static long FeatureFlag20 = SpecialServiceFlags.axi;
		public static long FeatureFlag21 = SpecialServiceFlags.axj;
		public static long FeatureFlag22 = SpecialServiceFlags.axk;
		public static long FeatureFlag23 = SpecialServiceFlags.axl;
		public static long FeatureFlag24 = SpecialServiceFlags.WL;
		public static long FeatureFlag25 = SpecialServiceFlags.WW;
		public static long FeatureFlag26 = SpecialServiceFlags.WX;
		public static long FeatureFlag27 = SpecialServiceFlags.Wg;
		public static long FeatureFlag28 = SpecialServiceFlags.WY;
		public static long InsuranceFlag = SpecialServiceFlags.WF;
		public static long DeliveryConfirmationFlag = SpecialServiceFlags.WK;
		public static long SignatureFlag = SpecialServiceFlags.WE;
		public static long CertifiedMailFlag = SpecialServiceFlags.Wa;
		public static long RegisteredMailFlag = SpecialServiceFlags.WN;
		public static long ReturnReceiptFlag = SpecialServiceFlags.Wr;
		public static long CodFlag = SpecialServiceFlags.WU;
		public static long HazardousFlag = SpecialServiceFlags.WO;
		public static long RestrictedDeliveryFlag = SpecialServiceFlags.WQ;
		/// <summary>
		/// Bitmask of requested special services. Each Has or Get test ANDs it with one static flag
		/// value and is true when they share at least one bit. SetFeatureFlags replaces the whole
		/// mask, and Reset zeroes it.
		/// </summary>
		protected internal long FeatureFlags;
		/// <summary>
		/// Parsed form of ResponseBuffer. Readers without an XmlResponse parameter read from this
		/// object, so they see only the most recent reply.
		/// </summary>
		protected internal XmlResponse Response;
		/// <summary>
		/// Only the reply parser is created here. The endpoint, namespace and other defaults are
		/// written by Reset, or separately through SetConnection and the StampsNamespace property.
		/// </summary>
		public StampsClient(object owner, object context) : base(owner, context)
		{
			Response = new XmlResponse(null, context);
		}
		public TextFieldSet GetConnection()
		{
			return Connection;
		}

		public void SetConnection(TextFieldSet connection)
		{
			Connection = connection;
		}

		public bool GetCertifyEnabled()
		{
			return CertifyEnabled;
		}

		public string GetResponseXml()
		{
			return ResponseBuffer.k();
		}

		public string GetRequestText()
		{
			return ApiHelpers.qd(this.VV());
		}

		public int GetCurrentPostages()
		{
			return PostageProvider;
		}

		public long GetMatches()
		{
			return FeatureFlags;
		}

		public void SetCertifyEnabled(bool value)
		{
			CertifyEnabled = value;
		}

		/// <summary>
		/// Accepts only 0, 1 or 2. For example, 3 or -1 throws ServiceException 528 and leaves the
		/// stored provider unchanged.
		/// </summary>
		public void SetPostageProvider(int provider)
		{
			if (!(provider < 0 ? false : provider < 3))
			{
				throw new ServiceException(528,"Invalid postage provider.");
			}
			PostageProvider = provider;
		}

		public void SetFeatureFlags(long flags)
		{
			FeatureFlags = flags;
		}

		/// <summary>
		/// Example: with FeatureFlags set to DeclaredValueFlag | CodFlag, both this test and
		/// HasCodFlag return true. Any other test returns true only if its mask shares a bit with
		/// one of those two.
		/// </summary>
		protected internal bool HasDeclaredValueFlag()
		{
			return !((FeatureFlags & DeclaredValueFlag) == 0L);
		}

		/// <summary>
		/// GetToAddress, GetCustomsForms, GetPendingPackages, GetPostageText and GetFirmName are
		/// flag tests like the Has methods. By their masks they report InsuranceFlag,
		/// DeliveryConfirmationFlag, SignatureFlag, ReturnReceiptFlag and RestrictedDeliveryFlag.
		/// </summary>
		protected internal bool GetToAddress()
		{
			return !((FeatureFlags & InsuranceFlag) == 0L);
		}

		protected internal bool GetCustomsForms()
		{
			return !((FeatureFlags & DeliveryConfirmationFlag) == 0L);
		}

		protected internal bool GetPendingPackages()
		{
			return !((FeatureFlags & SignatureFlag) == 0L);
		}

		protected internal bool HasExpressFlag()
		{
			return !((FeatureFlags & ExpressFlag) == 0L);
		}

		protected internal bool HasCertifiedMailFlag()
		{
			return !((FeatureFlags & CertifiedMailFlag) == 0L);
		}

		protected internal bool HasRegisteredMailFlag()
		{
			return !((FeatureFlags & RegisteredMailFlag) == 0L);
		}

		protected internal bool GetPostageText()
		{
			return !((FeatureFlags & ReturnReceiptFlag) == 0L);
		}

		protected internal bool GetFirmName()
		{
			return !((FeatureFlags & RestrictedDeliveryFlag) == 0L);
		}

		protected internal bool HasCodFlag()
		{
			return !((FeatureFlags & CodFlag) == 0L);
		}

		protected internal bool HasHazardousFlag()
		{
			return !((FeatureFlags & HazardousFlag) == 0L);
		}

		/// <summary>
		/// Restores the settings this class owns and then runs the base hook. Because the token is
		/// emptied, the next SendSoapRequest authenticates again. RequestId, PostageProvider and
		/// the static sequence counter keep their values.
		/// </summary>
		public virtual void Reset()
		{
			TestMode = false;
			EscapeEndiciaXml = false;
			UseStandardPost = false;
			RectangularShaped = true;
			Connection.ClearAll();
			Authenticator.l();
			ResponseBuffer.l();
			Response.ww();
			Response.Z(true);
			// The default endpoint is written into the same slot that every send method posts to.
			Connection.SetTertiaryText("https://secure.shippingapis.com/ShippingAPI.dll");
			SoapNamespace.V("http://stamps.com/xml/namespace/2015/05/swsim/swsimv45");
			AddOnVersion.V("AddOnV7");
			DeclaredValue.l();
			IntegratorTxId.l();
			RequesterId.V("YOUR_REQUESTER_ID");
			// With the mask at zero, every Has and Get flag test returns false until
			// SetFeatureFlags is called.
			FeatureFlags = 0L;
			SetCertifyEnabled(false);
			EndiciaInsuranceType = 0;
			EndiciaInsuredMail = true;
			this.OO(60);
			base.OG();
		}

		/// <summary>
		/// The lock object and the counter are static, so every instance in the process draws from
		/// one sequence. The counter starts from the value GetTimeStamp returns when the type is
		/// initialized.
		/// </summary>
		private static object SequenceLock = new object();
		public static long SequenceCounter = GetTimeStamp();
		public static long GetTimeStamp()
		{
			return TimeSource.t();
		}
		/// <summary>
		/// The lock makes the increment and the read one step, so two threads calling at once get
		/// different values. Each call returns the counter after adding one.
		/// </summary>
		public static long NextSequence()
		{
			lock (SequenceLock)
			{
				return ++SequenceCounter;
			}
		}
		/// <summary>
		/// Writes count bytes of value, lowest byte first, each as two lower-case hex digits with
		/// the high nibble first. Example: value 0x1234 with count 2 writes "34" and then, after
		/// the shift by 8, "12", giving "3412". Bytes past the value's width come out as "00" for
		/// non-negative input. The return value is always 0.
		/// </summary>
		public static int AppendHex(TextBuffer buffer, int value, int count)
		{
			for (int index = 0; index < count; index++, value >>= 8)
			{
				buffer.J(HexDigits[value >> 4 & 15]);
				buffer.J(HexDigits[value & 15]);
			}
			return 0;
		}

		/// <summary>
		/// Lower-case digit table indexed by a 4-bit nibble, 0 to 15.
		/// </summary>
		private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'}
;

		/// <summary>
		/// Empties the buffer and fills it with 32 hex characters: 4 rounds of 4 random bytes, each
		/// written as 2 characters.
		/// </summary>
		public int AppendRandomDigits(TextBuffer buffer)
		{
			int result = 0;

			buffer.l();
			using (System.Security.Cryptography.RandomNumberGenerator generator = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] randomBytes = new byte[4];
				for (int round = 0; round < 4; round++)
				{
					generator.GetBytes(randomBytes);
					// Masking with int.MaxValue clears the sign bit, so the value is never
					// negative. The last byte written in each round therefore starts with a digit
					// between 0 and 7.
					AppendHex(buffer, BitConverter.ToInt32(randomBytes, 0) & int.MaxValue, 4);
				}
			}
			return result;
		}

		/// <summary>
		/// Posts an XML API request: it sets the API and XML parameters, clears the previous reply,
		/// sends to the endpoint, stores and parses the body, and throws if the reply has an /Error
		/// element. OnAfterCall runs only when no error was found.
		/// </summary>
		public void SendApiRequest(string xml, string api)
		{
			l(0);
			T("API", api);
			T("XML", xml);
			Wn(0L);
			ResponseBuffer.l();
			Response.ww();
			Response.Z(true);

			// The send runs under the lock object inherited from ClientBase, so threads that share
			// that object cannot send at the same time. Reading the reply happens after the lock
			// is released.
			lock (((ClientBase)this).l)
			{
				base.P(Connection.GetTertiaryText());
				B(false, false);
			}

			ResponseBuffer.i(this.Vs());
			Response.jj(ResponseBuffer.k());
			// The reply is already stored at this point, so a failed call still leaves its text in
			// ResponseBuffer.
			CheckResponseError("/Error");
			OnAfterCall();
		}

		/// <summary>
		/// Posts one form-encoded parameter and then checks the reply for an error message at the
		/// caller-given paths. The method name becomes either a query string or a path segment
		/// after the endpoint. Example: method "Rates" gives the endpoint followed by
		/// "/?method=Rates" when asQuery is true, and by "/Rates" when it is false.
		/// </summary>
		public void PostFormRequest(string paramName, string paramValue, string method, bool asQuery, string codePath, 
			string messagePath)
		{
			l(0);
			T(paramName, paramValue);
			ac("application/x-www-form-urlencoded");
			Wn(0L);
			ResponseBuffer.l();
			Response.a();
			Response.Z(true);
			TextBuffer url = new TextBuffer();

			url.V(Connection.GetTertiaryText());
			// The "/" is appended only when this check on the endpoint fails, so the method name
			// is always placed after a separator.
			if (!url.d("/"))
			{
				url.k("/");
			}
			if (asQuery)
			{
				url.k("?method=");
				url.k(method);
			}
			else
			{
				url.k(method);
			}
			base.P(url.k());
			ResponseBuffer.k(ReadResponseBody());
			Response.jj(ResponseBuffer.k());
			uf(false);
			TextBuffer code = new TextBuffer();
			TextBuffer message = new TextBuffer();
			TextBuffer error = new TextBuffer();

			// Whether to throw depends only on the text found at messagePath. The text from
			// codePath only decorates the message of the 527 exception, and an empty message
			// counts as success even if a code is present.
			code.V(this.GetValueOrDefault("", codePath));
			message.V(this.GetValueOrDefault("", messagePath));
			if (message.Q() > 0)
			{
				error.J('[');
				error.k(code.k());
				error.k("] ");
				error.k(message.k());
				throw new ServiceException(527,error.k());
			}
		}

		/// <summary>
		/// Sends one SOAP action. It authenticates first when no token is held, wraps the token and
		/// the caller's content in the envelope, posts it, turns any error in the reply into an
		/// exception and finally stores a new token if the reply carries one.
		/// </summary>
		public void SendSoapRequest(string action, string content, int option)
		{
			if (Authenticator.Q() == 0)
			{
				this.AuthenticateUser();
			}
			TextBuffer header = new TextBuffer();
			XmlRequestWriter writer = new XmlRequestWriter();

			base.OG();
			ac("text/xml; charset=utf-8");
			// The header value is the namespace, a slash and the action, wrapped in quotes and
			// ended with CRLF. It has to name the same action as the body element that
			// WriteSoapHeader opens.
			header.V("SOAPAction: \"");
			header.k(SoapNamespace.k());
			header.k("/");
			header.k(action);
			header.k("\"\r\n");
			Wa(header.k());
			Wn(0L);
			ResponseBuffer.l();
			Response.a();
			Response.Z(true);
			// Order matters here: the header opens the action element, the Authenticator element
			// and the caller's content go inside it, and the footer closes it with the same action
			// name.
			WriteSoapHeader(action, writer);
			writer.i("Authenticator",Authenticator.k());
			writer.t(content,option);
			this.WriteSoapFooter(action, writer);
			aQ(ApiHelpers.qH(writer.k()));

			// A ServiceException from the transport is sent to HandleSoapError, which throws the
			// error found in the reply body if there is one, so that error replaces the generic
			// transport failure.
			try
			{
				KW(Connection.GetTertiaryText());
			}
			catch (ServiceException error)
			{
				HandleSoapError(error);
			}
			ResponseBuffer.k(ReadResponseBody());
			Response.jj(ResponseBuffer.k());
			uf(false);
			// The error check runs before the token is read, so a call that fails here leaves the
			// previously held token in place.
			ThrowIfFieldPresent("",Response);
			ReadAuthenticator(action);
		}

		/// <summary>
		/// Always throws. If the reply body that arrived with the failure passes the field check,
		/// it throws that error with code 527; otherwise it rethrows a wrapper around the original
		/// transport exception.
		/// </summary>
		public void HandleSoapError(ServiceException error)
		{
			ResponseBuffer.k(ReadResponseBody());
			Response.jj(ResponseBuffer.k());
			ThrowIfFieldPresent("",Response);
			throw new ServiceException((Exception)error);
		}

		public string ReadResponseBody()
		{
			return ApiHelpers.qO(this.Vs());
		}

		/// <summary>
		/// Maps a two-letter code to a country name by comparing it against each entry in order;
		/// the first match wins. Input for which R does not return 2 comes back unchanged, and so
		/// does any unmatched code. Example: "DE" gives "Germany", and "XX" gives "XX".
		/// </summary>
		public string GetCountryName(string code)
		{
			if (((ClientBase)this).R(code) != 2)
			{
				return code;
			}
			if (S("AD",code) == 0)
			{
				return "Andorra";
			}
			if (S("AE",code) == 0)
			{
				return "United Arab Emirates";
			}
			if (S("AF",code) == 0)
			{
				return "Afghanistan";
			}
			if (S("AI",code) == 0)
			{
				return "Anguilla";
			}
			if (S("AL",code) == 0)
			{
				return "Albania";
			}
			if (S("AM",code) == 0)
			{
				return "Armenia";
			}
			if (S("AN",code) == 0)
			{
				return "Netherlands Antilles";
			}
			if (S("AO",code) == 0)
			{
				return "Angola";
			}
			if (S("AR",code) == 0)
			{
				return "Argentina";
			}
			if (S("AS",code) == 0)
			{
				return "American Samoa";
			}
			if (S("AT",code) == 0)
			{
				return "Austria";
			}
			if (S("AU",code) == 0)
			{
				return "Australia";
			}
			if (S("AW",code) == 0)
			{
				return "Aruba";
			}
			if (S("AZ",code) == 0)
			{
				return "Azerbaijan";
			}
			if (S("BA",code) == 0)
			{
				return "Bosnia-Herzegovina";
			}
			if (S("BB",code) == 0)
			{
				return "Barbados";
			}
			if (S("BD",code) == 0)
			{
				return "Bangladesh";
			}
			if (S("BE",code) == 0)
			{
				return "Belgium";
			}
			if (S("BF",code) == 0)
			{
				return "Burkina Faso";
			}
			if (S("BG",code) == 0)
			{
				return "Bulgaria";
			}
			if (S("BH",code) == 0)
			{
				return "Bahrain";
			}
			if (S("BI",code) == 0)
			{
				return "Burundi";
			}
			if (S("BJ",code) == 0)
			{
				return "Benin";
			}
			if (S("BM",code) == 0)
			{
				return "Bermuda";
			}
			if (S("BN",code) == 0)
			{
				return "Brunei Darussalam";
			}
			if (S("BO",code) == 0)
			{
				return "Bolivia";
			}
			if (S("BR",code) == 0)
			{
				return "Brazil";
			}
			if (S("BS",code) == 0)
			{
				return "Bahamas";
			}
			if (S("BT",code) == 0)
			{
				return "Bhutan";
			}
			if (S("BW",code) == 0)
			{
				return "Botswana";
			}
			if (S("BY",code) == 0)
			{
				return "Belarus";
			}
			if (S("BZ",code) == 0)
			{
				return "Belize";
			}
			if (S("CA",code) == 0)
			{
				return "Canada";
			}
			if (S("CD",code) == 0)
			{
				return "Congo, Democratic";
			}
			if (S("CG",code) == 0)
			{
				return "Congo";
			}
			if (S("CH",code) == 0)
			{
				return "Switzerland";
			}
			if (S("CI",code) == 0)
			{
				return "Ivory Coast";
			}
			if (S("CK",code) == 0)
			{
				return "Cook Islands";
			}
			if (S("CL",code) == 0)
			{
				return "Chile";
			}
			if (S("CM",code) == 0)
			{
				return "Cameroon";
			}
			if (S("CN",code) == 0)
			{
				return "China";
			}
			if (S("CO",code) == 0)
			{
				return "Colombia";
			}
			if (S("CR",code) == 0)
			{
				return "Costa Rica";
			}
			if (S("CS",code) == 0)
			{
				return "Serbia, Montenegro";
			}
			if (S("CV",code) == 0)
			{
				return "Cape Verde";
			}
			if (S("CY",code) == 0)
			{
				return "Cyprus";
			}
			if (S("CZ",code) == 0)
			{
				return "Czech Republic";
			}
			if (S("DE",code) == 0)
			{
				return "Germany";
			}
			if (S("DJ",code) == 0)
			{
				return "Djibouti";
			}
			if (S("DK",code) == 0)
			{
				return "Denmark";
			}
			if (S("DM",code) == 0)
			{
				return "Dominica";
			}
			if (S("DO",code) == 0)
			{
				return "Dominican Republic";
			}
			if (S("EC",code) == 0)
			{
				return "Ecuador";
			}
			if (S("EE",code) == 0)
			{
				return "Estonia";
			}
			if (S("EG",code) == 0)
			{
				return "Egypt";
			}
			if (S("ER",code) == 0)
			{
				return "Eritrea";
			}
			if (S("ES",code) == 0)
			{
				return "Spain";
			}
			if (S("ET",code) == 0)
			{
				return "Ethiopia";
			}
			if (S("FI",code) == 0)
			{
				return "Finland";
			}
			if (S("FJ",code) == 0)
			{
				return "Fiji";
			}
			if (S("FM",code) == 0)
			{
				return "Micronesia";
			}
			if (S("FR",code) == 0)
			{
				return "France";
			}
			if (S("GA",code) == 0)
			{
				return "Gabon";
			}
			if (S("GB",code) == 0)
			{
				return "United Kingdom";
			}
			if (S("GD",code) == 0)
			{
				return "Grenada";
			}
			if (S("GE",code) == 0)
			{
				return "Georgia";
			}
			if (S("GF",code) == 0)
			{
				return "French Guiana";
			}
			if (S("GH",code) == 0)
			{
				return "Ghana";
			}
			if (S("GI",code) == 0)
			{
				return "Gibraltar";
			}
			if (S("GL",code) == 0)
			{
				return "Greenland";
			}
			if (S("GM",code) == 0)
			{
				return "Gambia";
			}
			if (S("GN",code) == 0)
			{
				return "Guinea";
			}
			if (S("GP",code) == 0)
			{
				return "Guadeloupe";
			}
			if (S("GQ",code) == 0)
			{
				return "Equatorial Guinea";
			}
			if (S("GR",code) == 0)
			{
				return "Greece";
			}
			if (S("GT",code) == 0)
			{
				return "Guatemala";
			}
			if (S("GU",code) == 0)
			{
				return "Guam";
			}
			if (S("GY",code) == 0)
			{
				return "Guyana";
			}
			if (S("HK",code) == 0)
			{
				return "Hong Kong";
			}
			if (S("HN",code) == 0)
			{
				return "Honduras";
			}
			if (S("HR",code) == 0)
			{
				return "Croatia";
			}
			if (S("HT",code) == 0)
			{
				return "Haiti";
			}
			if (S("HU",code) == 0)
			{
				return "Hungary";
			}
			if (S("ID",code) == 0)
			{
				return "Indonesia";
			}
			if (S("IE",code) == 0)
			{
				return "Ireland";
			}
			if (S("IL",code) == 0)
			{
				return "Israel";
			}
			if (S("IN",code) == 0)
			{
				return "India";
			}
			if (S("IQ",code) == 0)
			{
				return "Iraq";
			}
			if (S("IS",code) == 0)
			{
				return "Iceland";
			}
			if (S("IT",code) == 0)
			{
				return "Italy";
			}
			if (S("JM",code) == 0)
			{
				return "Jamaica";
			}
			if (S("JO",code) == 0)
			{
				return "Jordan";
			}
			if (S("JP",code) == 0)
			{
				return "Japan";
			}
			if (S("KE",code) == 0)
			{
				return "Kenya";
			}
			if (S("KG",code) == 0)
			{
				return "Kyrgyzstan";
			}
			if (S("KH",code) == 0)
			{
				return "Cambodia";
			}
			if (S("KN",code) == 0)
			{
				return "Nevis";
			}
			if (S("KR",code) == 0)
			{
				return "South Korea";
			}
			if (S("KW",code) == 0)
			{
				return "Kuwait";
			}
			if (S("KY",code) == 0)
			{
				return "Cayman Islands";
			}
			if (S("KZ",code) == 0)
			{
				return "Kazakhstan";
			}
			if (S("LA",code) == 0)
			{
				return "Laos";
			}
			if (S("LB",code) == 0)
			{
				return "Lebanon";
			}
			if (S("LC",code) == 0)
			{
				return "Saint Lucia";
			}
			if (S("LI",code) == 0)
			{
				return "Liechtenstein";
			}
			if (S("LK",code) == 0)
			{
				return "Sri Lanka";
			}
			if (S("LR",code) == 0)
			{
				return "Liberia";
			}
			if (S("LS",code) == 0)
			{
				return "Lesotho";
			}
			if (S("LT",code) == 0)
			{
				return "Lithuania";
			}
			if (S("LU",code) == 0)
			{
				return "Luxembourg";
			}
			if (S("LV",code) == 0)
			{
				return "Latvia";
			}
			if (S("MA",code) == 0)
			{
				return "Morocco";
			}
			if (S("MC",code) == 0)
			{
				return "Monaco";
			}
			if (S("MD",code) == 0)
			{
				return "Moldova";
			}
			if (S("MG",code) == 0)
			{
				return "Madagascar";
			}
			if (S("MH",code) == 0)
			{
				return "Marshall Islands";
			}
			if (S("MK",code) == 0)
			{
				return "Macedonia";
			}
			if (S("ML",code) == 0)
			{
				return "Mali";
			}
			if (S("MN",code) == 0)
			{
				return "Mongolia";
			}
			if (S("MO",code) == 0)
			{
				return "Macau";
			}
			if (S("MP",code) == 0)
			{
				return "Northern Mariana Islands";
			}
			if (S("MQ",code) == 0)
			{
				return "Martinique";
			}
			if (S("MR",code) == 0)
			{
				return "Mauritania";
			}
			if (S("MS",code) == 0)
			{
				return "Montserrat";
			}
			if (S("MT",code) == 0)
			{
				return "Malta";
			}
			if (S("MU",code) == 0)
			{
				return "Mauritius";
			}
			if (S("MV",code) == 0)
			{
				return "Maldives";
			}
			if (S("MW",code) == 0)
			{
				return "Malawi";
			}
			if (S("MX",code) == 0)
			{
				return "Mexico";
			}
			if (S("MY",code) == 0)
			{
				return "Malaysia";
			}
			if (S("MZ",code) == 0)
			{
				return "Mozambique";
			}
			if (S("NA",code) == 0)
			{
				return "Namibia";
			}
			if (S("NC",code) == 0)
			{
				return "New Caledonia";
			}
			if (S("NE",code) == 0)
			{
				return "Niger";
			}
			if (S("NG",code) == 0)
			{
				return "Nigeria";
			}
			if (S("NI",code) == 0)
			{
				return "Nicaragua";
			}
			if (S("NL",code) == 0)
			{
				return "Netherlands";
			}
			if (S("NO",code) == 0)
			{
				return "Norway";
			}
			if (S("NP",code) == 0)
			{
				return "Nepal";
			}
			if (S("NZ",code) == 0)
			{
				return "New Zealand";
			}
			if (S("OM",code) == 0)
			{
				return "Oman";
			}
			if (S("PA",code) == 0)
			{
				return "Panama";
			}
			if (S("PE",code) == 0)
			{
				return "Peru";
			}
			if (S("PF",code) == 0)
			{
				return "French Polynesia";
			}
			if (S("PG",code) == 0)
			{
				return "Papua New Guinea";
			}
			if (S("PH",code) == 0)
			{
				return "Philippines";
			}
			if (S("PK",code) == 0)
			{
				return "Pakistan";
			}
			if (S("PL",code) == 0)
			{
				return "Poland";
			}
			if (S("PR",code) == 0)
			{
				return "Puerto Rico";
			}
			if (S("PT",code) == 0)
			{
				return "Portugal";
			}
			if (S("PW",code) == 0)
			{
				return "Palau";
			}
			if (S("PY",code) == 0)
			{
				return "Paraguay";
			}
			if (S("QA",code) == 0)
			{
				return "Qatar";
			}
			if (S("RE",code) == 0)
			{
				return "Reunion";
			}
			if (S("RO",code) == 0)
			{
				return "Romania";
			}
			if (S("RU",code) == 0)
			{
				return "Russia";
			}
			if (S("RW",code) == 0)
			{
				return "Rwanda";
			}
			if (S("SA",code) == 0)
			{
				return "Saudi Arabia";
			}
			if (S("SC",code) == 0)
			{
				return "Seychelles";
			}
			if (S("SE",code) == 0)
			{
				return "Sweden";
			}
			if (S("SG",code) == 0)
			{
				return "Singapore";
			}
			if (S("SI",code) == 0)
			{
				return "Slovenia";
			}
			if (S("SK",code) == 0)
			{
				return "Slovak Republic";
			}
			if (S("SN",code) == 0)
			{
				return "Senegal";
			}
			if (S("SR",code) == 0)
			{
				return "Suriname";
			}
			if (S("SV",code) == 0)
			{
				return "El Salvador";
			}
			if (S("SZ",code) == 0)
			{
				return "Swaziland";
			}
			if (S("TC",code) == 0)
			{
				return "Turks and Caicos Islands";
			}
			if (S("TD",code) == 0)
			{
				return "Chad";
			}
			if (S("TG",code) == 0)
			{
				return "Togo";
			}
			if (S("TH",code) == 0)
			{
				return "Thailand";
			}
			if (S("TL",code) == 0)
			{
				return "East Timor";
			}
			if (S("TM",code) == 0)
			{
				return "Turkmenistan";
			}
			if (S("TN",code) == 0)
			{
				return "Tunisia";
			}
			if (S("TO",code) == 0)
			{
				return "Tonga";
			}
			if (S("TR",code) == 0)
			{
				return "Turkey";
			}
			if (S("TT",code) == 0)
			{
				return "Trinidad and Tobago";
			}
			if (S("TW",code) == 0)
			{
				return "Taiwan";
			}
			if (S("TZ",code) == 0)
			{
				return "Tanzania";
			}
			if (S("UA",code) == 0)
			{
				return "Ukraine";
			}
			if (S("UG",code) == 0)
			{
				return "Uganda";
			}
			if (S("US",code) == 0)
			{
				return "United States";
			}
			if (S("UY",code) == 0)
			{
				return "Uruguay";
			}
			if (S("UZ",code) == 0)
			{
				return "Uzbekistan";
			}
			if (S("VC",code) == 0)
			{
				return "Saint Vincent and the Grenadines";
			}
			if (S("VE",code) == 0)
			{
				return "Venezuela";
			}
			if (S("VG",code) == 0)
			{
				return "British Virgin Islands";
			}
			if (S("VI",code) == 0)
			{
				return "Virgin Islands (US)";
			}
			if (S("VN",code) == 0)
			{
				return "Vietnam";
			}
			if (S("VU",code) == 0)
			{
				return "Vanuatu";
			}
			if (S("WF",code) == 0)
			{
				return "Wallis and Futuna Islands";
			}
			if (S("WS",code) == 0)
			{
				return "Samoa";
			}
			if (S("YE",code) == 0)
			{
				return "Yemen";
			}
			if (S("ZA",code) == 0)
			{
				return "South Africa";
			}
			if (S("ZM",code) == 0)
			{
				return "Zambia";
			}
			if (S("ZW",code) == 0)
			{
				return "Zimbabwe";
			}
			return code;
		}

		/// <summary>
		/// If the response has the given path, the value there becomes the message of a 527
		/// exception. If the path is absent, the method returns normally.
		/// </summary>
		public void ThrowIfFieldPresent(string path, XmlResponse response)
		{
			if (response.jK(path))
			{
				response.jt(path);
				throw new ServiceException(527,response.wn());
			}
		}

		/// <summary>
		/// Fills the format's placeholder with index + 1, so callers pass zero-based indexes
		/// against one-based paths. Example: "/Result[%d]/Error" with index 0 checks
		/// "/Result[1]/Error".
		/// </summary>
		public void ReadErrorForIndex(string pathFormat, int index, XmlResponse response)
		{
			string path;
			path = this.FormatIndexed(pathFormat,new int[]{index + 1});
			ThrowOnResponseError(path,response);
		}

		public void CheckResponseError(string path)
		{
			ThrowOnResponseError(path,Response);
		}

		/// <summary>
		/// Throws 527 when the error element at path exists, and returns quietly otherwise. The
		/// Number and Description children are each read inside a try, so a missing child just
		/// leaves its part out of the message. If neither can be read, the fixed default text is
		/// used.
		/// </summary>
		public void ThrowOnResponseError(string path, XmlResponse response)
		{
			long errorNumber = 0L;
			string message;

			if (response.jK(path))
			{
				message = "Error response returned from server, but no error number or description given.";
				try
				{
					response.jt(path + "/Number");
					message = "[" + response.wn() + "] ";
					// errorNumber stays 0 when Number is missing or cannot be converted, so the
					// special case below is skipped.
					errorNumber = ((ClientBase)this).a(response.wn());
				}
				catch (ServiceException)
				{
				}
				// For this one number the server's description is not read at all; the fixed text
				// about package dimensions follows the bracketed number instead.
				if (errorNumber == -2147219494L)
				{
					message += "Package dimensions exceed maximum allowed.";
				}
				else
				{
					try
					{
						response.jt(path + "/Description");
						message += response.wn();
					}
					catch (ServiceException)
					{
					}
				}
				throw new ServiceException(527,message);
			}
		}

		/// <summary>
		/// Thin wrappers over ValueFormatter. Those without an XmlResponse argument read the last
		/// reply held in Response; the others read whatever parsed document the caller passes, such
		/// as one built for a single item.
		/// </summary>
		public string GetValue(string path)
		{
			return ValueFormatter.T(Response,path);
		}

		public string GetStringValue(string path, XmlResponse response)
		{
			return ValueFormatter.T(response,path);
		}

		public int GetIntValue(string path, int index, XmlResponse response)
		{
			return ((ClientBase)this).a(ValueFormatter.c(response,path,index));
		}

		public string GetStringIndexed(string path, int index)
		{
			return ValueFormatter.c(Response,path,index);
		}

		public string GetStringIndexedFrom(string path, int index, XmlResponse response)
		{
			return ValueFormatter.c(response,path,index);
		}

		public string GetValueOrDefault(string basePath, string path)
		{
			return ValueFormatter.t(Response,basePath,path);
		}

		public string GetFormattedValue(string path, int index, int subIndex, XmlResponse response)
		{
			return ValueFormatter.c(response,path,index,subIndex);
		}

		/// <summary>
		/// Returns 0 for null input or when R returns 0 for the text. Anything else goes to
		/// double.Parse, which uses the current culture and throws FormatException for text that is
		/// not a number.
		/// </summary>
		public double ParseDouble(string text)
		{
			double value = 0d;

			if (((object)text == null ? false : !(((ClientBase)this).R(text) == 0)))
			{
				value = double.Parse(text);
			}
			return value;
		}

		/// <summary>
		/// Empty hook that subclasses can override. It is called only by SendApiRequest, after a
		/// reply without an /Error element.
		/// </summary>
		public virtual void OnAfterCall()
		{
		}

		/// <summary>
		/// Treats the text as mixed units only when both the "lbs" and the "oz" checks return a
		/// value above 0. Otherwise the weight is handled as a single number of ounces.
		/// </summary>
		private bool HasPoundsAndOunces(string weight)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(weight);
			if (buffer.R("lbs") > 0 && buffer.R("oz") > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The integer that J returns is taken as total ounces and divided by 16 using integer
		/// division. Example: 40 gives 2 pounds; the ounces part below gives the 8 that remain.
		/// </summary>
		private int GetPoundsPart(string weight)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(weight);
			int ounces = buffer.J();
			return (int)(ounces / 16);
		}

		private int GetOuncesPart(string weight)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(weight);
			int ounces = buffer.J();
			return ounces % 16;
		}

		protected internal int GetWeightPounds(string weight)
		{
			return GetWeightPoundsInto(weight,null);
		}

		/// <summary>
		/// For a single number, the pound part comes from GetPoundsPart, and when a buffer is
		/// passed it receives that value. For mixed text, the input is split on spaces and the
		/// token just before the first token containing "lbs" is returned. Example: "2 lbs 8 oz"
		/// gives 2. Text with no such token gives 0.
		/// </summary>
		protected internal int GetWeightPoundsInto(string weight, TextBuffer result)
		{
			StringTokenizer tokenizer;
			TextBuffer previous;
			TextBuffer token;

			if (!HasPoundsAndOunces(weight))
			{
				if (result == null)
				{
					return this.GetPoundsPart(weight);
				}
				result.l();
				return result.l(this.GetPoundsPart(weight));
			}
			tokenizer = new StringTokenizer();
			previous = new TextBuffer();
			tokenizer.l(weight," ");
			while (tokenizer.C())
			{
				token = new TextBuffer();
				token.V(tokenizer.a());
				if (token.R("lbs") > -1)
				{
					if (result == null)
					{
						// int.Parse accepts only an integer in the previous token; a decimal pound
						// value such as "2.5" is not accepted here.
						return int.Parse(previous.k());
					}
					return result.V(previous.k());
				}
				previous.V(token.k());
			}
			return 0;
		}

		/// <summary>
		/// Combines both parts into total ounces. Example: "2 lbs 8 oz" gives 2 * 16 + 8 = 40, and
		/// a plain "40" gives 2 * 16 + 8 = 40 as well.
		/// </summary>
		protected internal int GetTotalOunces(string weight)
		{
			return GetWeightPounds(weight) * 16 + GetWeightOunces(weight);
		}

		protected internal int GetWeightOunces(string weight)
		{
			return GetWeightOuncesInto(weight,null);
		}

		/// <summary>
		/// Mirrors GetWeightPoundsInto but looks for the token before the first "oz" token.
		/// Example: "2 lbs 8 oz" gives 8.
		/// </summary>
		protected internal int GetWeightOuncesInto(string weight, TextBuffer result)
		{
			StringTokenizer tokenizer;
			TextBuffer previous;
			TextBuffer token;

			if (!HasPoundsAndOunces(weight))
			{
				if (result == null)
				{
					return GetOuncesPart(weight);
				}
				result.l();
				// With a buffer, the remainder is found by subtracting the whole-pound part from
				// the parsed number, using integer division. For an input whose value is 40, 40 /
				// 16 * 16 is 32, so 8 is written.
				return result.E(this.ParseDouble(weight) - ((ClientBase)this).a(weight) / 16 * 16);
			}
			tokenizer = new StringTokenizer();
			previous = new TextBuffer();
			tokenizer.l(weight," ");
			while (tokenizer.C())
			{
				token = new TextBuffer();
				token.V(tokenizer.a());
				if (token.R("oz") > -1)
				{
					if (result == null)
					{
						return int.Parse(previous.k());
					}
					return result.V(previous.k());
				}
				previous.V(token.k());
			}
			return 0;
		}

		/// <summary>
		/// Writes a MailpieceShape element for the package type code. Code 31 defers to the
		/// package's size sub-kind (0 to 3). Any code not listed, including sub-kinds outside 0 to
		/// 3, writes no element at all.
		/// </summary>
		protected internal void WriteMailpieceShape(XmlRequestWriter writer, Package package)
		{
			int type = package.YQ();
			switch (type)
			{
				case 1:

					writer.i("MailpieceShape","Card");
					break;

				case 2:

					writer.i("MailpieceShape","Letter");
					break;

				case 3:

					writer.i("MailpieceShape","Flat");
					break;

				case 4:

					writer.i("MailpieceShape","FlatRateEnvelope");
					break;

				case 19:

					writer.i("MailpieceShape","SmallFlatRateBox");
					break;

				case 20:

					writer.i("MailpieceShape","MediumFlatRateBox");
					break;

				case 21:

					writer.i("MailpieceShape","LargeFlatRateBox");
					break;

				case 5:

					writer.i("MailpieceShape","FlatRateLegalEnvelope");
					break;

				case 6:

					writer.i("MailpieceShape","FlatRatePaddedEnvelope");
					break;

				case 7:

					writer.i("MailpieceShape","FlatRateGiftCardEnvelope");
					break;

				case 8:

					writer.i("MailpieceShape","FlatRateWindowEnvelope");
					break;

				case 9:

					writer.i("MailpieceShape","FlatRateCardboardEnvelope");
					break;

				case 10:

					writer.i("MailpieceShape","SmallFlatRateEnvelope");
					break;

				case 22:

					writer.i("MailpieceShape","DVDFlatRateBox");
					break;

				case 23:

					writer.i("MailpieceShape","LargeVideoFlatRateBox");
					break;

				case 24:

					writer.i("MailpieceShape","RegionalRateBoxA");
					break;

				case 25:

					writer.i("MailpieceShape","RegionalRateBoxB");
					break;

				case 45:

					writer.i("MailpieceShape","RegionalRateBoxC");
					break;

				case 31:

					switch (type = package.FY())
					{
						case 0:

							writer.i("MailpieceShape","Parcel");
							break;

						case 1:

							writer.i("MailpieceShape","LargeParcel");
							break;

						case 2:

							writer.i("MailpieceShape","OversizedParcel");
							break;

						case 3:

							writer.i("MailpieceShape","IrregularParcel");
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Display name for a package type code, used as PackageType in WriteShipmentDetails. Codes
		/// 18 and 20 both map to "Flat Rate Box", code 31 maps by size sub-kind with "Package" as
		/// its fallback, and unlisted codes give an empty string.
		/// </summary>
		protected internal string GetMailpieceName(int type, Package package)
		{
			switch (type)
			{
				case 1:

					return "Postcard";

				case 2:

					return "Letter";

				case 3:

					return "Large Envelope or Flat";

				case 4:

					return "Flat Rate Envelope";

				case 6:

					return "Flat Rate Padded Envelope";

				case 5:

					return "Legal Flat Rate Envelope";

				case 18:

					return "Flat Rate Box";

				case 19:

					return "Small Flat Rate Box";

				case 21:

					return "Large Flat Rate Box";

				case 20:

					return "Flat Rate Box";

				case 24:

					return "Regional Rate Box A";

				case 25:

					return "Regional Rate Box B";

				case 45:

					return "Regional Rate Box C";

				case 46:

					return "Thick Envelope";

				case 31:

					switch (type = package.FY())
					{
						case 0:

							return "Package";

						case 1:

							return "Large Package";

						case 2:

							return "Oversized Package";

						default:

							return "Package";
					}
			}
			return "";
		}

		/// <summary>
		/// Reverse of GetMailpieceName: the first branch whose check matches the name sets the type
		/// code, and an unmatched name sets 0. The three package names also set the size sub-kind
		/// before type 31. "Flat Rate Box" always comes back as 18, so code 20 does not survive a
		/// round trip.
		/// </summary>
		protected internal void ParseMailpieceName(string name, Package package)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.k(name);
			if (buffer.o("Postcard"))
			{
				package.aP(1);
			}
			else if (buffer.o("Letter"))
			{
				package.aP(2);
			}
			else if (buffer.o("Large Envelope or Flat"))
			{
				package.aP(3);
			}
			else if (buffer.o("Flat Rate Envelope"))
			{
				package.aP(4);
			}
			else if (buffer.o("Flat Rate Padded Envelope"))
			{
				package.aP(6);
			}
			else if (buffer.o("Legal Flat Rate Envelope"))
			{
				package.aP(5);
			}
			else if (buffer.o("Flat Rate Box"))
			{
				package.aP(18);
			}
			else if (buffer.o("Small Flat Rate Box"))
			{
				package.aP(19);
			}
			else if (buffer.o("Large Flat Rate Box"))
			{
				package.aP(21);
			}
			else if (buffer.o("Regional Rate Box A"))
			{
				package.aP(24);
			}
			else if (buffer.o("Regional Rate Box B"))
			{
				package.aP(25);
			}
			else if (buffer.o("Regional Rate Box C"))
			{
				package.aP(45);
			}
			else if (buffer.o("Thick Envelope"))
			{
				package.aP(46);
			}
			else if (buffer.o("Package"))
			{
				package.aU(0);
				package.aP(31);
			}
			else if (buffer.o("Large Package"))
			{
				package.aU(1);
				package.aP(31);
			}
			else if (buffer.o("Oversized Package"))
			{
				package.aU(2);
				package.aP(31);
			}
			else
			{
				package.aP(0);
			}
		}

		/// <summary>
		/// Type 1 selects the "US-A-INS" add-on. Type 0 and every other value select "SC-A-INS".
		/// </summary>
		protected internal string GetInsuranceAddOnCode(int type)
		{
			switch (type)
			{
				case 0:

					return "SC-A-INS";

				case 1:

					return "US-A-INS";

				default:

					return "SC-A-INS";
			}
		}

		/// <summary>
		/// Sizes 1 and 2 both map to "LARGE"; 0 and any other value map to "REGULAR".
		/// </summary>
		protected internal string GetSizeCode(int size)
		{
			switch (size)
			{
				case 0:

					return "REGULAR";

				case 1:

					return "LARGE";

				case 2:

					return "LARGE";

				default:

					return "REGULAR";
			}
		}

		/// <summary>
		/// Maps 0 to 3 to provider names and any other value to an empty string.
		/// </summary>
		public string GetPostageProviderName(int provider)
		{
			switch (provider)
			{
				case 0:

					return "OFF";

				case 1:

					return "ON";

				case 2:

					return "ENDICIA";

				case 3:

					return "USPSONLINE";

				default:

					return "";
			}
		}

		/// <summary>
		/// Writes Size, then Width, Length and Height, which are required only for the large size
		/// code as judged by y. Girth is required only when the size is large and the package type
		/// is 27 or 31.
		/// </summary>
		protected internal void WriteDimensions(Package package, XmlRequestWriter writer)
		{
			string size = GetSizeCode(package.FY());
			writer.i("Size",size);
			this.WriteDimension(writer,"Width",package.FJ(),this.y(size,"LARGE") == 0);
			this.WriteDimension(writer,"Length",package.YI(),this.y(size,"LARGE") == 0);
			this.WriteDimension(writer,"Height",package.Yg(),this.y(size,"LARGE") == 0);
			bool girthRequired = this.y(size,"LARGE") == 0 && (package.YQ() == 27 || package.YQ() == 31);
			TextBuffer girth = new TextBuffer();

			girth.V(package.YY());
			if (girth.Q() > 0)
			{
				this.WriteDimension(writer,"Girth",girth.k(),girthRequired);
			}
			else
			{
				// With no girth supplied, it is computed as 2 × width + 2 × height; empty or null
				// sides count as 0 through ParseDouble. Example: width 10 and height 6 give 32.
				double computedGirth = 2d * this.ParseDouble(package.FJ()) + 2d * this.ParseDouble(package.Yg());
				girth.l();
				girth.E(computedGirth);
				this.WriteDimension(writer,"Girth",girth.k(),girthRequired);
			}
		}

		/// <summary>
		/// An optional dimension is left out when it is empty or "0". A required one is always
		/// written, even when empty.
		/// </summary>
		protected internal void WriteDimension(XmlRequestWriter writer, string name, string value, bool required)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(value);
			if (!required)
			{
				if (buffer.Q() > 0 && !buffer.o("0"))
				{
					writer.B(name,buffer,required);
				}
			}
			else
			{
				writer.B(name,buffer,required);
			}
		}

		/// <summary>
		/// Opens the envelope and the body, then the action element in SoapNamespace.
		/// WriteSoapFooter must be called with the same action to close them in reverse order.
		/// </summary>
		protected internal void WriteSoapHeader(string action, XmlRequestWriter writer)
		{
			writer.V("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			writer.k("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n");
			writer.k("<soap:Body>\r\n");
			writer.k("<");
			writer.k(action);
			writer.k(" xmlns=\"");
			writer.k(SoapNamespace.k());
			writer.k("\">\r\n");
		}

		protected internal void WriteSoapFooter(string action, XmlRequestWriter writer)
		{
			writer.k("</");
			writer.k(action);
			writer.k(">\r\n");
			writer.k("</soap:Body>\r\n");
			writer.k("</soap:Envelope>\r\n");
		}

		/// <summary>
		/// Exchanges the credentials held in Connection for a token. Unlike SendSoapRequest, a
		/// transport failure here is not caught, so the ServiceException from the send reaches the
		/// caller as is. If the reply holds no token, the method throws 527.
		/// </summary>
		protected internal void AuthenticateUser()
		{
			XmlRequestWriter writer = new XmlRequestWriter();
			TextBuffer header = new TextBuffer();

			WriteSoapHeader("AuthenticateUser",writer);
			writer.R("Credentials");
			writer.i("IntegrationID",Connection.GetPrimaryText());
			writer.i("Username",Connection.GetQuaternaryText());
			writer.i("Password",Connection.GetSecondaryText());
			writer.C("Credentials");
			this.WriteSoapFooter("AuthenticateUser",writer);
			base.OG();
			ac("text/xml; charset=utf-8");
			header.V("SOAPAction: \"");
			header.k(SoapNamespace.k());
			header.k("/AuthenticateUser\"\r\n");
			Wa(header.k());
			Wn(0L);
			ResponseBuffer.l();
			Response.a();
			Response.Z(true);
			aQ(ApiHelpers.qH(writer.k()));
			KW(Connection.GetTertiaryText());
			ResponseBuffer.k(ReadResponseBody());
			Response.jj(ResponseBuffer.k());
			uf(false);
			ReadAuthenticator("AuthenticateUser");
			if (Authenticator.Q() == 0)
				throw new ServiceException(527, "Can't get Stamps Authenticator, please check your user credential."); 
		}

		/// <summary>
		/// Numeric service id to wire code; unknown ids give an empty string. ParseServiceCode and
		/// GetServiceName use the same ids.
		/// </summary>
		protected internal string GetServiceCode(int service)
		{
			switch (service)
			{
				case 71:

					return "US-FC";

				case 75:

					return "US-MM";

				case 73:

					return "US-PP";

				case 72:

					return "US-PM";

				case 70:

					return "US-XM";

				case 84:

					return "US-PMI";

				case 83:

					return "US-FCI";

				case 82:

					return "US-EMI";

				case 80:

					return "US-CM";

				case 79:

					return "US-PS";

				case 76:

					return "US-LM";

				case 112:

					return "DHL-PE";

				case 113:

					return "DHL-PG";

				case 114:

					return "DHL-PPE";

				case 115:

					return "DHL-PPG";

				case 116:

					return "DHL-BPME";

				case 117:

					return "DHL-BPMG";

				case 118:

					return "DHL-MPE";

				case 119:

					return "DHL-MPG";

				default:

					return "";
			}
		}

		/// <summary>
		/// Fixed description for an add-on code, checked in listed order; the first match wins and
		/// any other code gives "Unknown". ReadAddOn stores this text next to each add-on it reads.
		/// </summary>
		protected internal string GetAddOnDescription(string code)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(code);
			if (buffer.o("SC-A-HP"))
			{
				return "Specifying Hidden Postage will generate a shipping label indicium that does not show the actual postage amount. This option is useful for customers who wish to hide the actual postage amount from the recipients of packages.";
			}
			if (buffer.o("SC-A-INS"))
			{
				return "Stamps.com insurance add-on. Similar to USPS only lower cost and less paperwork.";
			}
			if (buffer.o("SC-A-INSRM"))
			{
				return "Stamps.com insurance add-on for use with USPS Registered Mail. Currently unsupported.";
			}
			if (buffer.o("US-A-CM"))
			{
				return "USPS Certified Mail.";
			}
			if (buffer.o("US-A-COD"))
			{
				return "USPS Collect on Delivery.";
			}
			if (buffer.o("US-A-DC"))
			{
				return "Include Delivery Confirmation service. If the service is free of charge, it will be automatically added even if the caller does not request it.";
			}
			if (buffer.o("US-A-ESH"))
			{
				return "Guaranteed Priority Mail Express delivery on a Sunday or holiday, incurring an additional fee.";
			}
			if (buffer.o("US-A-INS"))
			{
				return "USPS Insurance.";
			}
			if (buffer.o("US-A-NDW"))
			{
				return "Instruct the USPS not to attempt Priority Mail Express delivery on a Saturday (formerly weekend) when a business may be closed.";
			}
			if (buffer.o("US-A-RD"))
			{
				return "USPS Restricted Delivery (delivery to specifically named person only).";
			}
			if (buffer.o("US-A-REG"))
			{
				return "USPS Registered Mail.";
			}
			if (buffer.o("US-A-RR"))
			{
				return "USPS Return Receipt Requested.";
			}
			if (buffer.o("US-A-RRM"))
			{
				return "USPS Return Receipt for Merchandise.";
			}
			if (buffer.o("US-A-SC"))
			{
				return "Include Signature Confirmation service.";
			}
			if (buffer.o("US-A-SH"))
			{
				return "USPS surcharge for shipping \"special handling\" items.";
			}
			if (buffer.o("US-A-WDS"))
			{
				return "Priority Mail Express item can be delivered without obtaining a signature. This AddOn is deprecated from SwsimV26 onwards.";
			}
			if (buffer.o("US-A-SR"))
			{
				return "Priority Mail Express item can be delivered only after obtaining a signature. This AddOn is available from SwsimV26 onwards.";
			}
			if (buffer.o("US-A-NND"))
			{
				return "USPS notice of non-delivery. This AddOn is available from SwsimV11 onwards.";
			}
			if (buffer.o("US-A-RRE"))
			{
				return "Electronic Return Receipt (ERR) is a USPS Extra Service that includes Signature proof of delivery. This AddOn is available from SwsimV29 onwards.";
			}
			if (buffer.o("US-A-LANS"))
			{
				return "Mailable Live Animals without charge. This AddOn is available from SwsimV34 onwards.";
			}
			if (buffer.o("US-A-LAWS"))
			{
				return "Mailable Live Animals with charge. This AddOn is available from SwsimV34 onwards.";
			}
			if (buffer.o("US-A-HM"))
			{
				return "Hazardous materials. This AddOn is available from SwsimV34 onwards.";
			}
			if (buffer.o("US-A-CR"))
			{
				return "Cremated remains. This AddOn is available from SwsimV34 onwards.";
			}
			if (buffer.o("US-A-1030"))
			{
				return "The delivery option allows customers to send domestic Priority Mail Express packages to most locations in the U.S. by 10:30 a.m. This AddOn is available from SwsimV34 onwards.";
			}
			if (buffer.o("US-A-ASR"))
			{
				return "The service requires the signature of someone who is 21 years of age or older at therecipient's address. This AddOn is available from SwsimV36 onward.";
			}
			if (buffer.o("US-A-ASRD"))
			{
				return "The service requires the signature of a specific addressee (or authorized agent), who must be 21 years of age or older. This AddOn is available from SwsimV36 onward.";
			}
			return "Unknown";
		}

		/// <summary>
		/// Wire code back to the numeric service id, checked in listed order with the first match
		/// winning; an unmatched code gives 0.
		/// </summary>
		protected internal int ParseServiceCode(string code)
		{
			TextBuffer buffer = new TextBuffer();

			buffer.V(code);
			if (buffer.o("US-FC"))
			{
				return 71;
			}
			if (buffer.o("US-MM"))
			{
				return 75;
			}
			if (buffer.o("US-PP"))
			{
				return 73;
			}
			if (buffer.o("US-PM"))
			{
				return 72;
			}
			if (buffer.o("US-PMI"))
			{
				return 84;
			}
			if (buffer.o("US-FCI"))
			{
				return 83;
			}
			if (buffer.o("US-CM"))
			{
				return 80;
			}
			if (buffer.o("US-PS"))
			{
				return 79;
			}
			if (buffer.o("US-LM"))
			{
				return 76;
			}
			if (buffer.o("US-XM"))
			{
				return 70;
			}
			if (buffer.o("US-EMI"))
			{
				return 82;
			}
			if (buffer.o("DHL-PE"))
			{
				return 112;
			}
			if (buffer.o("DHL-PG"))
			{
				return 113;
			}
			if (buffer.o("DHL-PPE"))
			{
				return 114;
			}
			if (buffer.o("DHL-PPG"))
			{
				return 115;
			}
			if (buffer.o("DHL-BPME"))
			{
				return 116;
			}
			if (buffer.o("DHL-BPMG"))
			{
				return 117;
			}
			if (buffer.o("DHL-MPE"))
			{
				return 118;
			}
			if (buffer.o("DHL-MPG"))
			{
				return 119;
			}
			return 0;
		}

		/// <summary>
		/// Display name for a numeric service id; unknown ids give an empty string.
		/// </summary>
		protected internal string GetServiceName(int service)
		{
			switch (service)
			{
				case 71:

					return "USPS First-Class Mail";

				case 75:

					return "USPS Media Mail";

				case 73:

					return "USPS Parcel Post";

				case 72:

					return "USPS Priority Mail";

				case 70:

					return "USPS Priority Mail Express";

				case 84:

					return "USPS Priority Mail International";

				case 83:

					return "USPS First Class Mail International";

				case 82:

					return "USPS Priority Mail Express International";

				case 80:

					return "USPS Critical Mail";

				case 79:

					return "USPS Parcel Select";

				case 76:

					return "USPS Library Mail";

				case 112:

					return "DHL SM Parcels Expedited";

				case 113:

					return "DHL SM Parcels Ground";

				case 114:

					return "DHL SM Parcel Plus Expedited";

				case 115:

					return "DHL SM Parcel Plus Ground";

				case 116:

					return "DHL SM BPM Expedited";

				case 117:

					return "DHL SM BPM Ground";

				case 118:

					return "DHL SM Marketing Parcel Expedited";

				case 119:

					return "DHL SM Marketing Parcel Ground";

				default:

					return "";
			}
		}

		/// <summary>
		/// Writes the shipment fields into an open request body. A missing ship date throws 528
		/// before anything is written. The weight text is split into WeightLb and WeightOz, and
		/// dimensions are written only when all three are present.
		/// </summary>
		protected internal void WriteShipmentDetails(XmlRequestWriter writer, TextBuffer shipDate, Package package, TextBuffer serviceType, TextBuffer weight, bool machinable, 
			string printLayout)
		{
			if (shipDate.Q() == 0)
			{
				throw new ServiceException(528,"ShipDate is required.");
			}
			bool hasDimensions = false;
			TextBuffer value = new TextBuffer();

			writer.e("ServiceType",serviceType.k(),true);
			writer.e("PrintLayout",printLayout,false);
			// One buffer is reused for both parts: each call fills it and the value is written
			// before the next call refills it.
			GetWeightPoundsInto(weight.k(),value);
			writer.i("WeightLb",value.k());
			GetWeightOuncesInto(weight.k(),value);
			writer.i("WeightOz",value.k());
			writer.e("PackageType",this.GetMailpieceName(package.YQ(),package),false);
			TextBuffer length = new TextBuffer();
			TextBuffer width = new TextBuffer();
			TextBuffer height = new TextBuffer();

			length.V(package.YI());
			width.V(package.FJ());
			height.V(package.Yg());
			// If any of the three sides is empty, no dimension elements are written and
			// DimWeighting is left out.
			if (length.Q() > 0 && width.Q() > 0 && height.Q() > 0)
			{
				writer.l("Length",length);
				writer.l("Width",width);
				writer.l("Height",height);
				hasDimensions = true;
			}
			writer.e("ShipDate",shipDate.k(),true);
			writer.e("InsuredValue",package.YX(),false);
			writer.e("CODValue",package.w(),false);
			writer.e("DeclaredValue",DeclaredValue.k(),false);
			// NonMachinable is the inverse of the machinable argument: passing true writes
			// "false".
			writer.i("NonMachinable",machinable ? "false" : "true");
			writer.i("RectangularShaped",RectangularShaped ? "true" : "false");
			if (hasDimensions)
			{
				writer.i("DimWeighting","Y");
			}
		}

		/// <summary>
		/// Reads one add-on under path: its type and amount, plus the aggregate string from the
		/// current Response position. It pairs them with the fixed description for the type and
		/// appends the entry to addOns.
		/// </summary>
		protected internal void ReadAddOn(TextBuffer path, AddOnInfo addOns)
		{
			string aggregate = Response.wo();
			string type = this.GetValueOrDefault(path.k(),"/AddOnType");
			string amount = this.GetValueOrDefault(path.k(),"/Amount");
			string description = GetAddOnDescription(type);
			addOns.w(aggregate,amount,type,description);
		}

		/// <summary>
		/// Writes one property of the add-on at index, or the count, into result; a field name that
		/// matches no branch writes nothing. Only indexes above the count are rejected, with code
		/// 432.
		/// </summary>
		protected internal void WriteAddOnField(TextBuffer result, string field, int index, AddOnInfo addOns)
		{
			if (index > addOns.lQ())
				throw new ServiceException(432,"Invalid AddOnIndex (out of bounds)."); 
			TextBuffer name = new TextBuffer();

			name.V(field);
			if (name.g("AddOnCount"))
			{
				result.l(addOns.lQ());
			}
			else if (name.g("AddOnType"))
			{
				result.k(addOns.X(index));
			}
			else if (name.g("AddOnAmount"))
			{
				result.k(addOns.E(index));
			}
			else if (name.g("AddOnAggregate"))
			{
				result.k(addOns.l(index));
			}
			else if (name.g("AddOnTypeDescription"))
			{
				result.k(addOns.F(index));
			}
		}

		/// <summary>
		/// Looks for the token at "/Envelope/Body/" + action + "Response/Authenticator". Example:
		/// action "AuthenticateUser" checks
		/// "/Envelope/Body/AuthenticateUserResponse/Authenticator". If the element is absent, the
		/// stored token is kept.
		/// </summary>
		private void ReadAuthenticator(string action)
		{
			TextBuffer path = new TextBuffer();

			path.V("/Envelope/Body/");
			path.k(action);
			path.k("Response/Authenticator");
			if (Response.jK(path.k()))
			{
				Response.jt(path.k());
				Authenticator.V(Response.wn());
			}
		}

		/// <summary>
		/// Named-property dispatcher. In each branch, when r is true the current value is returned
		/// as text; otherwise the request's value is stored and an empty string is returned. Names
		/// that no branch matches go to the base class.
		/// </summary>
		protected internal override string GetRequestValue(RequestContext request)
		{
			if (request.C("FullRequest") || request.C("RawRequest"))
			{
				if (request.r())
				{
					return GetRequestText();
				}
				return "";
			}
			if (request.C("FullRequestFriendly"))
			{
				if (request.r())
				{
					return ApiHelpers.q(3,GetRequestText());
				}
				return "";
			}
			if (request.C("FullResponse") || request.C("RawResponse"))
			{
				if (request.r())
				{
					return GetResponseXml();
				}
				return "";
			}
			// XPath returns an empty string when r is true. Otherwise it returns the value at the
			// given path in the last reply, or an empty string if that path is absent.
			if (request.C("XPath"))
			{
				if (request.r())
				{
					return "";
				}
				if (Response.jK(request.w()))
				{
					Response.jt(request.w());
					return Response.wn();
				}
			}
			else if (request.C("Certify"))
			{
				if (request.r())
				{
					return GetCertifyEnabled() ? "True" : "False";
				}
				SetCertifyEnabled(request.h());
			}
			else if (request.C("TESTMODE"))
			{
				if (!request.r())
				{
					TestMode = request.h();
				}
				else
				{
					return TestMode ? "True" : "False";
				}
			}
			else if (request.C("EscapeEndiciaXML"))
			{
				if (!request.r())
				{
					EscapeEndiciaXml = request.h();
				}
				else
				{
					return EscapeEndiciaXml ? "True" : "False";
				}
			}
			else if (request.C("RequesterId"))
			{
				if (request.r())
				{
					return RequesterId.k();
				}
				RequesterId.V(request.d());
			}
			else if (request.C("RequestId"))
			{
				if (request.r())
				{
					return RequestId.k();
				}
				RequestId.V(request.d());
			}
			else if (request.C("UseStandardPost"))
			{
				if (request.r())
				{
					return this.UseStandardPost ? "True" : "False";
				}
				this.UseStandardPost = request.h();
			}
			else if (request.C("PostageProvider"))
			{
				if (request.r())
				{
					return "" + PostageProvider;
				}
				// Going through the setter keeps the 0 to 2 range check, so an invalid value
				// throws 528 here too.
				SetPostageProvider(request.e());
			}
			else if (request.C("StampsNamespace"))
			{
				if (request.r())
				{
					return SoapNamespace.k();
				}
				SoapNamespace.V(request.w());
			}
			else if (request.C("StampsAuthenticator"))
			{
				if (request.r())
				{
					return Authenticator.k();
				}
				Authenticator.V(request.w());
			}
			else if (request.C("DeclaredValue"))
			{
				if (request.r())
				{
					return DeclaredValue.k();
				}
				DeclaredValue.V(request.w());
			}
			else if (request.C("IntegratorTxID"))
			{
				if (request.r())
				{
					return IntegratorTxId.k();
				}
				IntegratorTxId.V(request.w());
			}
			else if (request.C("RectangularShaped"))
			{
				if (request.r())
				{
					return "" + RectangularShaped;
				}
				RectangularShaped = request.h();
			}
			else if (request.C("EndiciaInsuredMail"))
			{
				if (request.r())
				{
					return EndiciaInsuredMail ? "true" : "false";
				}
				EndiciaInsuredMail = request.h();
				return "";
			}
			else if (request.C("EndiciaInsuranceType"))
			{
				if (request.r())
				{
					return "" + EndiciaInsuranceType;
				}
				EndiciaInsuranceType = request.e();
			}
			else
			{
				return base.GetRequestValue(request);
			}
			return "";
		}

		/// <summary>
		/// Turns each integer into text and substitutes them in order. Example:
		/// "/Rate[%d]/AddOn[%d]" with {2, 1} gives "/Rate[2]/AddOn[1]".
		/// </summary>
		public string FormatIndexed(string format, int[] values)
		{
			string[] texts = new string[values.Length];
			for (int index = 0; index < values.Length; index++)
			{
				texts[index] = "" + values[index];
			}
			return FormatPlaceholders(format,texts);
		}

		/// <summary>
		/// Each '%' and the one character after it are replaced by the next value. Once the values
		/// run out, further placeholders are dropped and leave nothing behind. A '%' at the very
		/// end is also dropped, since the extra skip simply ends the loop.
		/// </summary>
		public string FormatPlaceholders(string format, string[] values)
		{
			string result = "";
			int valueIndex = 0;
			for (int position = 0; position < format.Length; position++)
			{
				if (format[position] == '%')
				{
					if (valueIndex < values.Length)
					{
						result += values[valueIndex];
					}
					valueIndex++;
					position++;
				}
				else
				{
					result += format[position];
				}
			}
			return result;
		}
	}
}
