/*
 * Reads fields of an authentication result out of the XML held in the B1Data payload. Most
 * properties evaluate one XPath under authenticationresult, and the current user's instance is
 * taken from the ASP.NET session. The profile checks (CheckXpathExistence and CompareXpathValues)
 * do not query Payload. On first use they parse the LinkedB1Profile string into a separate XPath
 * document and then reuse it.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using B1ServerEnabler.Utils;

namespace B1ClientEnabler.Core.Data
{
	public class B1AuthenticationResultData : B1Data
	{
		/// <summary>
		/// Both Roles and NamedUserLicenses use this separator, so "Admin,Sales" becomes ["Admin",
		/// "Sales"].
		/// </summary>
		public static char[] ROLE_SPLITTER_CHAR_ARRAY = { ',' };

		/// <summary>
		/// Set only by GetXpathNav when it is still null, so later calls reuse the profile document
		/// that was parsed first.
		/// </summary>
		private XPathNavigator profile;

		public static B1AuthenticationResultData CurrentAuthenticationResultData
		{
			get {
				// Needs a current HTTP context with session state. It returns null when the key is
				// unset, and the cast throws if an object of another type is stored there.
				return (B1AuthenticationResultData)HttpContext.Current.Session["B1USERSESSIONDATA"];
			}
		}
		
		public bool AuthStatus
		{
			get {
				string authStatus = Utility.GetXPathStringValue(Payload, "authenticationresult/Status");
				// The comparison is case-sensitive, so only exactly "Success" returns true;
				// "success", an empty value or null all return false.
				if (! String.IsNullOrEmpty(authStatus) && authStatus.Equals("Success")) {
					return true;
				}
				return false;
			}
		}

		public AuthenticationResultsEnum AuthResult {
			get {
				string authResult = Utility.GetXPathStringValue(Payload, "authenticationresult/Reason");
				// Case-insensitive name lookup. An empty Reason or a text that is not a member
				// name throws instead of returning a default.
				return (AuthenticationResultsEnum)Enum.Parse(typeof(AuthenticationResultsEnum), authResult, true);
			}
		}
		
		public string AuthUTCTime {
			get {
				return Utility.GetXPathStringValue(Payload, "authenticationresult/AuthenticationUTCTime");
			}
		}
		
		public string B1WebUserName {
			get {
				return Utility.GetXPathStringValue(Payload, "authenticationresult/B1WebUserName");
			}
		}

		public string B1BusinessPartnerCode {
			get {
				// The leading slash anchors this path at the document root, while the paths
				// without it resolve from the Payload node. The two forms agree when Payload is
				// the document node.
				string xpathBPCode = "/authenticationresult/LinkedB1Profile/BOM/BO/BusinessPartners/row/CardCode";
				string val = Utility.GetXPathStringValue(Payload, xpathBPCode);
				if (!String.IsNullOrEmpty(val)){
					// Only the card code is entity-decoded, e.g. "A&amp;B" becomes "A&B". The card
					// name and other fields are returned as stored.
					val = HttpUtility.HtmlDecode(val);
				}
				return val;
			}
		}

		public string B1BusinessPartnerCardName {
			get {
				string xpathCardName = "/authenticationresult/LinkedB1Profile/BOM/BO/BusinessPartners/row/CardName";
				return Utility.GetXPathStringValue(Payload, xpathCardName);
			}
		}

		public string B1BusinessPartnerType {
			get {
				string xpathCardType = "/authenticationresult/LinkedB1Profile/BOM/BO/BusinessPartners/row/CardType";
				return Utility.GetXPathStringValue(Payload, xpathCardType);
			}
		}

		public string B1EmployeeSalesPersonCode {
			get {
				string xpathSalesPersonCode = "/authenticationresult/LinkedB1Profile/BOM/BO/EmployeesInfo/row/SalesPersonCode";
				return Utility.GetXPathStringValue(Payload, xpathSalesPersonCode);
			}
		}

		public string B1WebDisplayName {
			get {
				return Utility.GetXPathStringValue(Payload, "authenticationresult/B1WebDisplayName");
			}
		}

		public string B1BusinessPartnerCurrency
		{
			get
			{
				string xPathCurrency = "/authenticationresult/LinkedB1Profile/BOM/BO/BusinessPartners/row/Currency";
				return Utility.GetXPathStringValue(Payload, xPathCurrency);
			}
		}

		public string B1WebID {
			get {
				return Utility.GetXPathStringValue(Payload, "authenticationresult/B1WebID");
			}
		}

		public string B1UserBranch {
			get {
				// Evaluated relative to the LinkedB1Profile node. It picks the contact employee
				// row whose InternalCode equals the web ID and returns its text, or an empty
				// string when no row matches.
				string xpathBranchCode = string.Format(@"BOM/BO/ContactEmployees/row[InternalCode='{0}']/U_ZEDS_BPLId", B1WebID);
				return B1DataUtility.ExtractXpathParamValue(UserProfileNode, xpathBranchCode);
			}
		}

		public string[] Roles {
			get {
				string rolesValue = Utility.GetXPathStringValue(Payload, "authenticationresult/UserRoles");
				// Split keeps empty entries: "A,,B" gives ["A", "", "B"], and an empty value gives
				// a single empty string.
				return (rolesValue.Split(ROLE_SPLITTER_CHAR_ARRAY));
			}
		}

		public string[] NamedUserLicenses {
			get {
				string namedUserLicenseValue = Utility.GetXPathStringValue(Payload, "authenticationresult/NamedUserLicenses");
				return (namedUserLicenseValue.Split(ROLE_SPLITTER_CHAR_ARRAY));
			}
		}

		public XmlNode UserProfileNode {
			get {
                // Null when the payload has no LinkedB1Profile element. B1UserBranch and the
                // B1DataUtility lookups then pass that null on as their start node.
                return Payload.SelectSingleNode("/authenticationresult/LinkedB1Profile");
			}
		}

		public string SecurityQuestion
		{
			get
			{
				return Utility.GetXPathStringValue(Payload, "authenticationresult/SecurityQuestion");
			}
		}

		public string SecurityAnswer
		{
			get
			{
				return Utility.GetXPathStringValue(Payload, "authenticationresult/SecurityAnswer");
			}
		}

		public string TemporaryPassword
		{
			get
			{
				return Utility.GetXPathStringValue(Payload, "authenticationresult/B1TempPassword");
			}
		}

		public bool CheckXpathExistence(String xpath)
		{
			// Must run first so that profile is set before it is queried.
			GetXpathNav();
			
			bool node = false;
			//Check existence of the validator xpath in user profile xml
			if (profile.SelectSingleNode(xpath) != null)
				node = true;
			return node;
		}

		public bool CompareXpathValues(String xpath, string validatorValue)
		{
			GetXpathNav();
			
			bool condition = false;
			// The path resolves against the separately parsed profile document, so it is rooted at
			// that document's own root element and not at Payload.
			XPathNavigator node = profile.SelectSingleNode(xpath);
			// InnerXml is compared, so markup inside the node counts. An empty node never matches,
			// even when validatorValue is empty. Example: a node holding "C" compared with "C"
			// gives true.
			if (node != null && node.InnerXml.Length > 0 && validatorValue == node.InnerXml)
				condition = true;
			return condition;
		}

		private void GetXpathNav()
		{
			if (profile == null)
			{
				// The string value of LinkedB1Profile is parsed as a standalone XML document, so
				// it must be well-formed XML text or XPathDocument throws.
				XPathDocument profileDoc = new XPathDocument(new StringReader(Utility.GetXPathStringValue(Payload, "authenticationresult/LinkedB1Profile")));
				profile = profileDoc.CreateNavigator();
				profile.MoveToRoot();
			}
		}

	}
}
