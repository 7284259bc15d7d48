/*
 * Signs the current user into an external reporting gateway and shows the requested report in an
 * iframe. It builds a profile from session data, or from the authentication payload XML on first
 * use, and caches it in the session under "ProfileKey". The profile is serialized to JSON,
 * encrypted with the configured client secret and posted to the gateway. A successful reply
 * supplies a one-time code that is added to the requested URL. Problems are only logged and leave
 * the frame without a src, except disabled integration, which also shows a message panel.
 */
using System;
using System.Net.Http;
using System.Web.UI;
using System.Xml.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

using log4net;
using System.Xml.XPath;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Portals.Shared.Models;
using Portals.Shared.Utility;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.Web;
using QueryPortalTool.login;
using welnoTra.BLL.Objects;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace QueryPortalTool.docviewers
{
    public partial class EmbeddedSyberoViewer : BasePage
    {
        /// <summary>
        /// The configuration object is captured once, when the class is first used, and shared by
        /// every request.
        /// </summary>
        private static readonly SSOWSConfiguration _ssoConfig = Global.QueryPortalConfig.SSOWSConfig;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        protected void Page_Load(object sender, EventArgs e)
        {
            BreadcrumbPageTitle = Resources.AppStrings.BreadcrumbExternalPage;
            BreadcrumbReset = false;
            BreadcrumbId = "Sybero Viewer";
            // There is no postback check, so the gateway is called again on every request to the
            // page.
            loadReport();
        }

        private void loadReport()
        {
            log.Debug(("Started loading report"));

            if (_ssoConfig.EnableSBIntegration)
            {
                // The client secret and the gateway URL are both required; when either is missing,
                // the else branch logs which one is absent.
                if (!string.IsNullOrEmpty(_ssoConfig.ClientSecret) && !string.IsNullOrEmpty(_ssoConfig.ReportingGSPostAPI))
                {
                    string requestedURL = string.Empty;
                    // Without a URL parameter, requestedURL stays empty and the later check also
                    // fails, so no frame source is set.
                    if (Request.QueryString["URL"] != null)
                    {
                        requestedURL = HttpUtility.UrlDecode(Request.QueryString["URL"].ToString());
                        log.Debug(string.Format("Fetched the requested URL: {0}", requestedURL));
                    }
                    var userData = B1AuthenticationResultData.CurrentAuthenticationResultData;
                    List<Profile> profileList = new List<Profile>();
                    // The profile is built once per session, so later changes in the
                    // authentication payload are not seen until the session is replaced.
                    if (Session["ProfileKey"] != null)
                    {
                        profileList = (List<Profile>)Session["ProfileKey"];
                        log.Debug(("Fetched user data from session"));
                    }
                    else
                    {
                        // The payload must contain a UserRoles element and a row element;
                        // XPathSelectElement returns null when either is absent, and reading Value
                        // or Elements on null throws.
                        var userDataDoc = XDocument.Parse(userData.PayloadXML);

                        var roles = userDataDoc.Root.XPathSelectElement("//UserRoles").Value;

                        if (!string.IsNullOrWhiteSpace(roles))
                        {
                            profileList.Add(new Profile { key = "UserRoles", value = roles });
                        }

                        // Each child of the first row with a non-blank value becomes an entry
                        // keyed by its local name, except U_v33_B1WebRoles. For example,
                        // <row><Dept>X</Dept><Code/></row> yields only Dept=X.
                        foreach (var node in userDataDoc.Root.XPathSelectElement("//row").Elements())
                        {
                            var nodeName = node.Name.LocalName;

                            if (!string.IsNullOrWhiteSpace(node.Value) && nodeName != "U_v33_B1WebRoles")
                            {
                                profileList.Add(new Profile { key = nodeName, value = node.Value });
                            }
                        }
                        Session["ProfileKey"] = profileList;
                        log.Debug(("user Profile added to the session"));
                    }

                    // user_name and email both carry the web user name. The timestamp is UTC in an
                    // invariant 12-hour format with AM/PM.
                    var userProfile = new UserProfile
                    {
                        client_id = _ssoConfig.ClientID,
                        user_name = userData.B1WebUserName,
                        email = userData.B1WebUserName,
                        requested_url = requestedURL,
                        timestamp = DateTime.UtcNow.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture),
                        profile = profileList
                    };

                    var jsonString = new JavaScriptSerializer().Serialize(userProfile);
                    log.Debug(string.Format("Generated user profile:", jsonString));

                    // The gateway has to decrypt this text with the same client secret.
                    var encryptedText = PortalUtility.EncryptText(jsonString, _ssoConfig.ClientSecret);
                    var payload = "{ \"client_id\": " + _ssoConfig.ClientID + ", \"payload\": \"" + encryptedText + "\" }";
                    log.Debug(string.Format("Generated user profile with ClientID {0} and payload {1} :", _ssoConfig.ClientID, encryptedText));

                    string reportingGatewayService = _ssoConfig.ReportingGSPostAPI;
                    if (!string.IsNullOrEmpty(reportingGatewayService))
                    {
                        // The reply must parse as a JSON object. The branch is taken only when its
                        // status is the boolean true, and the code is read from oneTimeCode.
                        dynamic result = JObject.Parse(PortalUtility.DoPostJson(payload, reportingGatewayService));

                        if (result != null && result.status == true)
                        {
                            string otc = result.oneTimeCode;
                            Uri frameUri;
                            // The one-time code goes only to an http(s) address on the host of the
                            // reporting gateway that issued it; any other address leaves the frame
                            // without a src.
                            if (!string.IsNullOrEmpty(otc) && Request.QueryString["URL"] != null
                                && Uri.TryCreate(HttpUtility.UrlDecode(Request.QueryString["URL"].ToString()), UriKind.Absolute, out frameUri)
                                && (frameUri.Scheme == Uri.UriSchemeHttp || frameUri.Scheme == Uri.UriSchemeHttps)
                                && string.Equals(frameUri.Host, new Uri(reportingGatewayService).Host, StringComparison.OrdinalIgnoreCase))
                            {
                                String url = HttpUtility.UrlDecode(Request.QueryString["URL"].ToString());
                                // The code is added as the query parameter sbotc, using & when the
                                // URL already has a query. For example, a URL ending in ?id=5
                                // becomes ?id=5&sbotc=CODE, and a URL with no query gets
                                // ?sbotc=CODE.
                                url = (url.Contains("?")) ? url + "&sbotc=" + otc : url + "?sbotc=" + otc;
                                iframe.Attributes["src"] = url;
                                log.Debug(("Sybero OTC generated"));
                            }
                        }
                        else
                        {
                            // This runs only when status is not true; a true status paired with a
                            // rejected URL or an empty code logs nothing.
                            log.Debug(("Sybero OTC validation failed"));
                        }

                    }
                    else
                    {
                        log.Debug(("Sybero Reporting gateway service URL is not configured"));
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_ssoConfig.ClientSecret))
                    {
                        log.Debug(("Sybero client secret is not configured"));
                    }
                    if (string.IsNullOrEmpty(_ssoConfig.ReportingGSPostAPI))
                    {
                        log.Debug(("Sybero reporting gateway service API is not configured"));
                    }
                }
            }
            else
            {
                log.Debug(("Sybero integration is not enabled."));
                // The message panel is made visible only in this branch.
                MessagePanel.Visible = true;

            }
        }
    }
}
