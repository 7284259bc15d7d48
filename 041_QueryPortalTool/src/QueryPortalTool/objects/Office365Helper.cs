using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using welnoTra.BLL.Objects;

namespace QueryPortalTool.objects
{
    /// <summary>
    /// Office 365 sign-in for the login page: the user is sent to the tenant's authorize address
    /// (authorization code flow), and the code it returns is exchanged at the tenant's token
    /// address for the ID token whose user name logs the employee in (SSOHelper.SSOLogin).
    /// </summary>
    public static class Office365Helper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly HttpClient httpClient = new HttpClient();
        private const string SSO_FAILURE_PAGE = "~/Default.aspx", SSO_STATE = "Office365SSOState";

        public static void SSOLogin(B1DataSource b1LoginDataSource, Predicate<B1AuthenticationResultData> postAuthMethod)
        {
            Office365Configuration config = Global.QueryPortalConfig.Office365Config;
            HttpRequest request = HttpContext.Current.Request;
            string authUrl = config.AuthURL.Replace("{tenantId}", config.TenantID);

            if (request.QueryString["error"] != null)
            {
                throw new ApplicationException($"Error returned by Office 365: '{request.QueryString.Value("error_description")}'.");
            }

            string code = request.QueryString.Value("code");
            string expectedState = HttpContext.Current.Session[SSO_STATE] as string;
            HttpContext.Current.Session.Remove(SSO_STATE);
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(expectedState) || expectedState != request.QueryString["state"])
            {
                var stateBytes = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(stateBytes);
                }
                string state = HttpServerUtility.UrlTokenEncode(stateBytes);
                HttpContext.Current.Session[SSO_STATE] = state;
                string redirectURL = $"{authUrl}?client_id={Uri.EscapeDataString(config.ClientID)}&response_type=code" +
                    $"&scope={Uri.EscapeDataString(config.Scope)}&redirect_uri={Uri.EscapeDataString(config.PortalLoginURL)}&state={Uri.EscapeDataString(state)}";
                try
                {
                    HttpContext.Current.Response.Redirect(redirectURL);
                }
                catch (System.Threading.ThreadAbortException) { }
                return;
            }

            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", config.PortalLoginURL },
                { "client_id", config.ClientID },
                { "client_secret", config.ClientSecret },
                { "scope", config.Scope }
            });
            string reply = httpClient.PostAsync(authUrl.ReplaceLast("/authorize", "/token"), content).Result.Content.ReadAsStringAsync().Result;
            string idToken = (string)JObject.Parse(reply)["id_token"];

            string email = null;
            if (!string.IsNullOrEmpty(idToken))
            {
                var claims = new JwtSecurityTokenHandler().ReadJwtToken(idToken).Claims;
                email = claims.FirstOrDefault(x => x.Type == "email")?.Value ?? claims.FirstOrDefault(x => x.Type == "preferred_username")?.Value;
            }

            if (string.IsNullOrEmpty(email))
            {
                log.Debug("Office 365 returned no user name.");
                try
                {
                    HttpContext.Current.Response.Redirect(SSO_FAILURE_PAGE);
                }
                catch (System.Threading.ThreadAbortException) { }
                return;
            }

            SSOHelper.SSOLogin(b1LoginDataSource, postAuthMethod, email);
        }
    }
}
