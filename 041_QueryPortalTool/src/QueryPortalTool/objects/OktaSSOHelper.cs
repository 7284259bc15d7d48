/*
 * Finds the signed-in user's email for single sign-on from an identity provider response, then
 * passes it to SSOHelper.SSOLogin. SSOLogin first turns an error callback in the query string into
 * an exception, then branches on the configured SSOType. The JWT path takes an id_token posted in
 * the form, or exchanges an authorization code (matched to a random state kept in session) for an
 * access token, or else redirects the browser to the authorize URL. The SAML path reads a posted
 * SAMLResponse or redirects with a SAMLRequest. A posted id_token is checked against RSA keys
 * downloaded from the configured keys URL, trying key positions in turn, and an empty email sends
 * the browser to the failure page.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using Portals.Shared.SamlAuthRequest;
using Portals.Shared.SamlResponse;
using Portals.Shared.Utility;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using welnoTra.BLL.Objects;

namespace QueryPortalTool.objects
{
    public static class OktaSSOHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once by the static initializer when the class is first used, so config changes made
        /// after that are not seen here.
        /// </summary>
        private static readonly SSOConfiguration _ssoConfig = Global.QueryPortalConfig.SSOConfig;
        /// <summary>
        /// SSO_STATE is the session key that carries the state value from the redirect in GetJwt to
        /// the check in AuthCodeProvided.
        /// </summary>
        private const string SAMLTOKEN = "SAMLResponse", TOKEN = "id_token", SSO_FAILURE_PAGE = "~/Default.aspx", SSO_STATE = "OktaSSOState";


        /// <summary>
        /// Builds validation parameters whose signing key is the RSA key at position index in the
        /// JSON key set at RSAKeysURL, with the audience checked against ClientID. The key set is
        /// downloaded again on every call, so each retry in GetUserIdFromJwt_WithRSAKeyValidation
        /// makes a new HTTP request. When index is past the last key, SelectToken yields null and
        /// FromBase64Url throws on its Length.
        /// </summary>
        private static TokenValidationParameters CreateTokenValidationParams(int index, string oAuthToken)
        {
            var param = new TokenValidationParameters();

            var keysURL = _ssoConfig.RSAKeysURL;

            //Get public keys
            var uri = new Uri(keysURL);
            // ServicePointManager is static, so this sets the protocol for every later request in
            // the app domain, not just this one.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;//OS security upgrade no longer allows for SecurityProtocolType.Ssl3 or SecurityProtocolType.Tls

            var stream = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create(uri)).GetResponse()).GetResponseStream();
            var encode = Encoding.GetEncoding("utf-8");
            var reader = new StreamReader(stream, encode);
            var output = reader.ReadToEnd();
            reader.Close();

            // The body is expected to hold a keys array whose entries carry base64url n (modulus)
            // and e (exponent) strings.
            var JWTObject = JObject.Parse(output);

            // Using the JWT key to decode JWT; JWT Key is public.
            var tokenHandler = new JwtSecurityTokenHandler();
            // The parsed result is discarded; a malformed token throws here, before any key is
            // built.
            tokenHandler.ReadToken(oAuthToken);

            var n = (string)JWTObject.SelectToken($"keys[{index}].n");
            var e = (string)JWTObject.SelectToken($"keys[{index}].e");

            var key = new RSACryptoServiceProvider();
            key.ImportParameters(new RSAParameters()
            {
                Modulus = FromBase64Url(n),
                Exponent = FromBase64Url(e),
            });

            param.IssuerSigningKey = new RsaSecurityKey(key);
            param.ValidateIssuer = false;
            param.ValidateAudience = true;
            param.ValidAudience = _ssoConfig.ClientID;

            return param;
        }

        /// <summary>
        /// Validates the token with the key at keyIndex and returns its email-address claim. On a
        /// signature, audience or encryption-key error it calls itself with the next index, so a
        /// token signed by the third key fails at 0 and 1 and is accepted at 2. Any other error,
        /// including Single finding no such claim or more than one, is logged and null is returned.
        /// </summary>
        private static string GetUserIdFromJwt_WithRSAKeyValidation(string oAuthToken, int keyIndex)
        {
            string userId = null;

            // Called outside the try, so download and key-building errors, including running past
            // the last key, go to the caller instead of returning null.
            var param = CreateTokenValidationParams(keyIndex, oAuthToken);
            try
            {
                SecurityToken securityToken;
                userId = new JwtSecurityTokenHandler().ValidateToken(oAuthToken, param, out securityToken).Claims.Single(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress").Value;
            }
            catch (Exception exc)
            {
                if (exc is SecurityTokenInvalidSignatureException || exc is SecurityTokenInvalidAudienceException || exc is SecurityTokenEncryptionKeyNotFoundException)
                {
                    log.Debug("SSO Token Validation Failed. Trying again with the next key.", exc);

                    userId = GetUserIdFromJwt_WithRSAKeyValidation(oAuthToken, ++keyIndex);
                }
                else
                {
                    log.Debug(exc.Message);
                }
            }

            return userId;
        }


        /// <summary>
        /// Used on the code-exchange path (see GetJwt), where the signature is not checked. It
        /// returns the email-address claim, or the subject when that claim is absent;
        /// SingleOrDefault still throws if the claim appears twice.
        /// </summary>
        private static string GetUserIdFromJwt_NoValidation(string oAuthToken)
        {
            var jwtOToken = new JwtSecurityTokenHandler().ReadJwtToken(oAuthToken);
            var claim = jwtOToken.Claims.SingleOrDefault(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress");

            if(claim == null)
            {
                return jwtOToken.Subject;
            }

            return claim.Value;
        }
         

        /// <summary>
        /// Facilitates SSO login based on SSO Type set in the qp config file.
        /// </summary>
        public static void SSOLogin(B1DataSource b1LoginDataSource, Predicate<B1AuthenticationResultData> postAuthMethod)
        {
            // Runs first, so an error callback becomes an exception before any token lookup or
            // redirect.
            ThrowExceptionOnQueryStringError();

            string ssoToken;

            string email = string.Empty;

            switch (_ssoConfig.SSOType)
            {
                case welnoTra.BLL.Objects.SSOType.JWT_RSAKeyValidation:

                    bool rsaKeyValidationRequired;

                    ssoToken = GetJwt(out rsaKeyValidationRequired);

                    if (ssoToken != null)
                    {
                        log.Debug("oAuthToken found.");

                        // A posted id_token goes through key validation; an access token obtained
                        // by exchanging a code is only decoded.
                        email = rsaKeyValidationRequired ? GetUserIdFromJwt_WithRSAKeyValidation(ssoToken, 0) : GetUserIdFromJwt_NoValidation(ssoToken);
                    }

                    break;

                case welnoTra.BLL.Objects.SSOType.SAML:

                    // GetSamlToken returns null after it starts a redirect, which leaves email
                    // empty.
                    ssoToken = GetSamlToken();

                    if(ssoToken != null)
                    {
                        email = GetUserIdFromSamlToken(ssoToken, _ssoConfig.SamlCert);
                    }

                    break;

                default:

                    UnhandledSSOType(_ssoConfig.SSOType);

                    break;
            }

            // Email is empty when no token arrived, validation failed or returned null, or the
            // SAML response was not valid.
            if (string.IsNullOrEmpty(email))
            {
                try
                {
                    // Redirect ends the response by aborting the thread; the catch keeps that
                    // expected ThreadAbortException from being treated as a failure.
                    CurrentResponse.Redirect(SSO_FAILURE_PAGE);
                }
                catch (System.Threading.ThreadAbortException) { }

                return;
            }


            // SSOHelper maps the email to an employee and performs the portal login.
            SSOHelper.SSOLogin(b1LoginDataSource, postAuthMethod, email);
        }


        private static void UnhandledSSOType(SSOType type)
        {
            throw new ApplicationException($"Unhandled SSOType: {type}");
        }

        /// <summary>
        /// Returns the NameID when Response, built with the given certificate, reports the decoded
        /// XML valid; otherwise returns an empty string, which SSOLogin treats as failure.
        /// </summary>
        public static string GetUserIdFromSamlToken(string samlToken, string SamlCert)
        {
            var response = new Response(SamlCert);
            response.LoadXmlFromBase64(samlToken);

            if (!response.IsValid())
            {
                return string.Empty;
            }

            return response.GetNameID();
        }


        /// <summary>
        /// Checks in this order: a posted id_token (validated later against keys), then a code
        /// whose state matches the session, which is exchanged for an access token (no key
        /// validation). Otherwise it starts the authorization-code flow by redirecting and returns
        /// an empty string.
        /// </summary>
        private static string GetJwt(out bool rsaKeyValidationRequired)
        {
            rsaKeyValidationRequired = true;

            string authToken;

            if (AuthTokenProvided(out authToken))
            {
                return authToken;
            }

            string authCode;

            if (AuthCodeProvided(out authCode))
            {
                rsaKeyValidationRequired = false;

                return RequestAuthToken(authCode);
            }

            //Redirect to get User's consent
            var oktaAuthURL = _ssoConfig.OktaAuthURL;

            // 32 random bytes, URL-token encoded, form the state; it is stored in session so
            // AuthCodeProvided can compare it with the value returned on the callback.
            var stateBytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(stateBytes);
            }
            var state = HttpServerUtility.UrlTokenEncode(stateBytes);
            HttpContext.Current.Session[SSO_STATE] = state;

            // redirect_uri and state are URL-encoded here; ClientID is inserted as it is.
            var redirectURL =
                $"{oktaAuthURL}" +
                $"?client_id={_ssoConfig.ClientID}" +
                $"&response_type=code" +
                $"&scope=okta.users.read" +
				$"&redirect_uri={HttpUtility.UrlEncode(_ssoConfig.PortalRedirectURL)}" +
				$"&state={HttpUtility.UrlEncode(state)}";

            try
            {
                CurrentResponse.Redirect(redirectURL); return string.Empty;
            }
            catch (System.Threading.ThreadAbortException) { }

            return string.Empty;
        }

        static HttpRequest CurrentRequest => HttpContext.Current.Request;
        static HttpResponse CurrentResponse => HttpContext.Current.Response;

        /// <summary>
        /// The provider reports failures as error and error_description values in the query string.
        /// </summary>
        private static void ThrowExceptionOnQueryStringError()
		{
			var request = CurrentRequest;

            //check if this is an Okta response containing an error request
            if (request.QueryString["error"] != null)
			{
				string errorDescription = request.QueryString.Value("error_description");

				throw new ApplicationException($"Error returned by Okta: '{errorDescription}'.  {ErrorPossibleCause(errorDescription)}");
			}
		}

		/// <summary>
		/// Adds a hint only for an unsupported-response-type description; any other description
		/// gives an empty string.
		/// </summary>
		static string ErrorPossibleCause(string errorDescription)
		{
			if (errorDescription.Contains("The response type is not supported"))
			{
				string possibleCause = $"Authorization server is not configured to allow the portal to initiate login via a GET request to '{_ssoConfig.OktaAuthURL}' using response_type 'code'.  Is login only supported when a user clicks an Okta dashboard application tile?";

				return "Possible cause:  " + possibleCause;
			}

			return string.Empty;
		}




		/// <summary>
		/// The stored state is removed on every call, match or not, so a state value serves at most
		/// one callback and reloading the callback URL fails. Returns true only when a code is
		/// present and the query state equals a non-empty session state.
		/// </summary>
		private static bool AuthCodeProvided(out string authCode)
        {
            authCode = CurrentRequest.QueryString.Value("code");

            var session = HttpContext.Current.Session;
            var expectedState = session?[SSO_STATE] as string;
            session?.Remove(SSO_STATE);

            return !string.IsNullOrEmpty(authCode) && !string.IsNullOrEmpty(expectedState) && expectedState == CurrentRequest.QueryString["state"];
        }

        /// <summary>
        /// Reads id_token from the posted form body, not the query string.
        /// </summary>
        private static bool AuthTokenProvided(out string authToken)
        {
            authToken = CurrentRequest.Form[TOKEN];

            return !string.IsNullOrEmpty(authToken);
        }

        /// <summary>
        /// Derives the token endpoint by replacing the trailing /authorize of OktaAuthURL with
        /// /token, e.g. …/v1/authorize becomes …/v1/token; any other ending throws.
        /// </summary>
        static string RequestAuthToken(string authCode)
        {
            string endpoint;

            if (_ssoConfig.OktaAuthURL.EndsWith("/authorize"))
            {
                endpoint = _ssoConfig.OktaAuthURL.ReplaceLast("/authorize", "/token");
            }
            else
            {
                throw new ApplicationException($"Unexpected Authorization Url format.  Expected it to end with '{"/authorize"}'.  Check settings.  Current value is '{_ssoConfig.OktaAuthURL}'.");
            }

            //Get access token.

            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;//OS security upgrade no longer allows for SecurityProtocolType.Ssl3 or SecurityProtocolType.Tls

            var request = (HttpWebRequest)WebRequest.Create(endpoint);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "*/*";

            // The code and the client credentials are sent as a form body; only the redirect URI
            // is URL-encoded.
            var postData = $"grant_type=authorization_code&code={authCode}&redirect_uri={HttpContext.Current.Server.UrlEncode(_ssoConfig.PortalRedirectURL)}&client_id={_ssoConfig.ClientID}&client_secret={_ssoConfig.ClientSecret}"; ;

            request.ContentLength = postData.Length;
            using (var writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(postData.ToString());
            }

            var stream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            var encode = Encoding.GetEncoding("utf-8");
            var reader = new StreamReader(stream, encode);
            var output = reader.ReadToEnd();
            reader.Close();

            var JWTObject = JObject.Parse(output);

            // Returns the access_token field; a response without it makes ToString throw
            // NullReferenceException.
            return JWTObject["access_token"].ToString();
        }

        /// <summary>
        /// Returns the posted SAMLResponse, or starts a redirect to ClientOktaURL carrying a base64
        /// SAMLRequest and returns null.
        /// </summary>
        private static string GetSamlToken()
        {
            var samlToken = CurrentRequest.Form[SAMLTOKEN];

            if (samlToken == null)
            {
                var authRequest = new AuthRequest(_ssoConfig.OktaAuthURL, _ssoConfig.PortalRedirectURL);
                var request = authRequest.GetRequest(AuthRequest.AuthRequestFormat.Base64);

                CurrentResponse.Redirect(_ssoConfig.ClientOktaURL + "?SAMLRequest=" + System.Web.HttpContext.Current.Server.UrlEncode(request));
            }

            return samlToken;
        }


        /// <summary>
        /// Converts base64url to bytes by padding to a multiple of four and mapping _ and - back to
        /// / and +. For example, a 6-character input has 6 % 4 = 2, so "====".Substring(2) appends
        /// "==".
        /// </summary>
        static byte[] FromBase64Url(string base64Url)
        {
            string padded = base64Url.Length % 4 == 0
                ? base64Url : base64Url + "====".Substring(base64Url.Length % 4);
            string base64 = padded.Replace("_", "/")
                .Replace("-", "+");
            return Convert.FromBase64String(base64);
        }
    }
}
