/*
 * Fills placeholders in request URIs and XSLT parameter lists from the logged-in user's
 * authentication result, from session variables and from the page query string. Parameter settings
 * are strings of name='xpath' pairs separated by semicolons, which the three regexes split and
 * parse. Each looked-up value replaces a "[@name]" token in the URI or becomes an XSLT parameter.
 * When no user is stored in the session, the profile-based steps return their input unchanged. A
 * separate check compares a profile value with a data value and throws on mismatch.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using B1ServerEnabler.Utils;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;

namespace B1ClientEnabler.Core.Data
{
	public static class B1DataUtility
	{
		/// <summary>
		/// Splits only on a semicolon that follows a quote, so "a='x';b='y'" becomes "a='x'" and
		/// "b='y'".
		/// </summary>
		private static Regex paramSplitRegex	= new Regex("(?<=');");
		/// <summary>
		/// Takes the word characters just before the equals sign, e.g. "b" from "b='y'".
		/// </summary>
		private static Regex paramNameRegex		= new Regex(@"\w*(?=\s*\=)");
		/// <summary>
		/// Takes the text between "='" and the last quote, e.g. "/a/b" from "x = '/a/b'".
		/// </summary>
		private static Regex paramXPathRegex	= new Regex(@"(?<=\=\s*').*(?=')");

		public static XsltArgumentList PopulateXsltVariablesWithParameters(string userProfileXsltParameter, string sessionParameters, string authResultXsltParameter)
		{
			XsltArgumentList argumentList = new XsltArgumentList();

			// Profile pairs are evaluated against the LinkedB1Profile node and auth-result pairs
			// against the whole payload. Both go into one list, so an auth-result parameter with
			// the same name replaces the profile one.
			if (userProfileXsltParameter.Length > 0)
				argumentList = PopulateXsltVariablesFromUser(userProfileXsltParameter);

			if (authResultXsltParameter.Length > 0)
				argumentList = PopulateXsltVariablesFromUser(authResultXsltParameter, true, argumentList);

			return argumentList;
		}

		private static XsltArgumentList PopulateXsltVariablesFromUser(string userXpathParameter)
		{
			return PopulateXsltVariablesFromUser(userXpathParameter, false);
		}

		private static XsltArgumentList PopulateXsltVariablesFromUser(string userXpathParameter, bool authResultData)
		{
			return PopulateXsltVariablesFromUser(userXpathParameter, authResultData, new XsltArgumentList());
		}

		private static XsltArgumentList PopulateXsltVariablesFromUser(string userXpathParameter, bool authResultData, XsltArgumentList argumentList)
		{
			// user not logged in
			if (String.IsNullOrEmpty(userXpathParameter)) {
				return argumentList;
			}
			
			B1AuthenticationResultData authResult = B1AuthenticationResultData.CurrentAuthenticationResultData;
			if (authResult == null) {
				return argumentList;
			}

			foreach (string xpathParamSetting in paramSplitRegex.Split(userXpathParameter))
			{
				string paramName = paramNameRegex.Match(xpathParamSetting).ToString();
				string paramXPath = paramXPathRegex.Match(xpathParamSetting).ToString();
			
				string paramValue = authResultData ? Utility.GetXPathStringValue(authResult.Payload, paramXPath) : ExtractXpathParamValue(authResult.UserProfileNode, paramXPath);
				// Empty or missing values are skipped, so an earlier value for that name, if any,
				// stays in place.
				if (!String.IsNullOrEmpty(paramValue)) {
					// XsltArgumentList.AddParam throws when the name already exists, so any
					// previous value is removed first.
					argumentList.RemoveParam(paramName, "");
					argumentList.AddParam(paramName, "", paramValue);
				}
			}
			return argumentList;
		}

		public static string PopulateUriWithParameters(string uriToModify, String userProfileXpathParameter, string sessionParameters, bool appendQryStrParams)
		{
			string modifiedURIString = uriToModify;

			// Order matters: profile values first, then session values, then the query string. A
			// token filled by an earlier step is gone before the later steps run.
			modifiedURIString = PopulateUserProfileXPathParameters(uriToModify, userProfileXpathParameter);
			
			if (sessionParameters != String.Empty)
				modifiedURIString = PopulateSessionParameters(modifiedURIString, sessionParameters);

			// The query-string step runs only when the caller asks for it and the current request
			// carries parameters.
			if (appendQryStrParams && HttpContext.Current.Request.QueryString.Count > 0)
				modifiedURIString = PopulateQueryStringParameters(modifiedURIString);

			return modifiedURIString;
		}

		private static string PopulateUserProfileXPathParameters(string uriToModify, string userProfileXpathParameter)
		{
			// user not logged in
			if (String.IsNullOrEmpty(userProfileXpathParameter)) {
				return uriToModify;
			}
			
			B1AuthenticationResultData authResult = B1AuthenticationResultData.CurrentAuthenticationResultData;
			if (authResult == null) {
				return uriToModify;
			}
			
			string modifiedURIString = uriToModify;

			foreach (string xpathParamSetting in paramSplitRegex.Split(userProfileXpathParameter))
			{
				string paramName	= paramNameRegex.Match(xpathParamSetting).ToString();
				string paramXPath	= paramXPathRegex.Match(xpathParamSetting).ToString();
				
				string paramValue = ExtractXpathParamValue(authResult.UserProfileNode, paramXPath);
				if (!String.IsNullOrEmpty(paramValue))
					modifiedURIString = UpdateURIWithValue(modifiedURIString, paramName, HttpUtility.UrlEncode(paramValue));
			}
			return modifiedURIString;
		}

		public static void TestUserProfileSecurity(B1Data data, string userSecurityTestXPath, string dataSecurityTestXPath)
		{
			// If either path is not configured, no check is made.
			if (String.IsNullOrEmpty(userSecurityTestXPath) || String.IsNullOrEmpty(dataSecurityTestXPath))
				return;

			B1AuthenticationResultData authResult = B1AuthenticationResultData.CurrentAuthenticationResultData;
			if (authResult == null)
				throw new B1ClientEnablerSecurityException("User must be logged on to perform data security checks.");
			
			string userSecurityTestValue = ExtractXpathParamValue(authResult.UserProfileNode, userSecurityTestXPath);
			if (String.IsNullOrEmpty(userSecurityTestValue))
				throw new B1ClientEnablerSecurityException("Security test userProfile[" + userSecurityTestXPath + "] was not found in the user profile.");

			string dataSecurityTestValue = ExtractXpathParamValue(data.Payload, dataSecurityTestXPath);
			if (String.IsNullOrEmpty(dataSecurityTestValue))
				throw new B1ClientEnablerSecurityException("Security test b1data[" + dataSecurityTestXPath + "] was not found in the data xml.");
			
			// Case-sensitive culture comparison. Any mismatch throws, so returning normally means
			// the check passed.
			if (!(string.Compare(userSecurityTestValue, dataSecurityTestValue)==0))
				throw new B1ClientEnablerSecurityException("Security test userProfile[" + userSecurityTestXPath + "] == b1Data[" + dataSecurityTestXPath + "] failed.");
		}


		/// <summary>
		/// An element yields its text only when its first child is a text node: a node with text
		/// "12" gives "12", a node whose first child is an element or CDATA gives "". Attributes
		/// and text nodes give their value, and an empty xpath or no match gives "".
		/// </summary>
		public static string ExtractXpathParamValue(XmlNode startNode, string xpath)
		{
			string xpathValue = string.Empty;
			if (! String.IsNullOrEmpty(xpath)) {
				XmlNode node = startNode.SelectSingleNode(xpath);
				if (node != null) {
					if (node.NodeType == XmlNodeType.Element) {
						if (node.HasChildNodes && node.FirstChild.NodeType == XmlNodeType.Text) {
							xpathValue = node.FirstChild.InnerText;
						}
					} else if (node.NodeType == XmlNodeType.Attribute || node.NodeType == XmlNodeType.Text) {
						xpathValue = node.Value;
					}
				}
			}
			return xpathValue;
		}

		private static string PopulateSessionParameters(string uriToModify, string sessionParameters)
		{
			foreach (string sessionParamSetting in paramSplitRegex.Split(sessionParameters))
			{
				string name = paramNameRegex.Match(sessionParamSetting).ToString();
				// Only the name of each setting is used. A missing session variable throws, so the
				// request is never sent with that token unfilled.
				if (HttpContext.Current.Session[name] != null)
				{
					string value = HttpContext.Current.Session[name].ToString();
					uriToModify = UpdateURIWithValue(uriToModify, name, HttpUtility.UrlEncode(value));
				}
				else
				{
					throw new B1ClientEnablerException("Session Var: " + name + " is null or empty. Cannot send request to server.");
				}
			}
			return uriToModify;
		}

		private static string UpdateURIWithValue(string uri, string name, string value)
		{
			StringBuilder sb = new StringBuilder(uri);
			
			string replaceString;
			if (uri.Contains("object")) {
				replaceString = value;
			} else {
				replaceString = name + "=" + value;
			}
			sb.Replace("[@" + name + "]", replaceString);
			return sb.ToString();
		}

		private static string PopulateQueryStringParameters(string uriToModify)
		{
			//query syntax for UI application plug points
			//http://host/applicationname/yourpage.aspx?B1:objtype=17&B1:cardcode=C20000&B1:docentry=10
			foreach (string paramKey in HttpContext.Current.Request.QueryString)
			{
				String paramValue = HttpContext.Current.Request.QueryString[paramKey];
				paramValue = HttpUtility.UrlEncode(paramValue);
				// Only keys with a matching "[@key]" token are substituted; other query-string
				// entries are ignored.
				if (uriToModify.Contains("[@" + paramKey + "]"))
				{
					uriToModify = UpdateURIWithValue(uriToModify, paramKey, paramValue);
				}
			}
			return uriToModify;
		}
	}
}
