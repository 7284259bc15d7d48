/*
 * Runs a single sign-on flow against Sybero and then logs the user into the B1WebAPI.
 * GetSyberoLoginUrl builds the authorization URL and stores a random state value in the session.
 * LoginWithSybero later checks that state. It exchanges the returned code for a token through
 * GetToken, reads the email claim, and passes it to DoSSOLogin, which saves the B1 authentication
 * data in the session. The same session must therefore serve both the URL request and the
 * callback. B1EnablerSetup separately loads the per-company, per-user enabler settings from
 * UserInfo.json into the session and starts the Global components.
 */
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using QueryPortalTool.objects;
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using welnoTra.BLL.Objects;

namespace QueryPortalTool.login
{
    public class LoginHelper
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One HttpClient is shared by every request in the process. GetToken resets its default
        /// Accept header on each call, so that header applies to all users of this client.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Read once, when the class is first used. Later changes to Global.QueryPortalConfig are
        /// not picked up here.
        /// </summary>
        private static readonly SSOWSConfiguration _ssoConfig = Global.QueryPortalConfig.SSOWSConfig;

        /// <summary>
        /// Parses the whole UserInfo.json file from the application root. A missing file throws
        /// from StreamReader, and a top-level value that is not a JSON object fails the JObject
        /// cast.
        /// </summary>
        public static JObject ReadJsonInfo()
        {
            var directoryPath = HttpRuntime.AppDomainAppPath;
            var filePath = directoryPath + "\\UserInfo.json";
            JObject data = new JObject();

            using (StreamReader reader = new StreamReader(filePath))
            {
                data = (JObject)JsonConvert.DeserializeObject(reader.ReadToEnd());
            }
            return data;
        }

        public static void B1EnablerSetup(string userEmail)
        {
            dynamic companyProfile = HttpContext.Current.Session["CompanyProfile"];
            JObject infoList = ReadJsonInfo();

            B1ClientEnablerConfiguration b1_enabler_config = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
            // This replaces the value returned by GetB1ClientEnablerConfig, so only the JSON entry
            // for this user is used.
            b1_enabler_config = infoList[companyProfile][userEmail].ToObject<B1ClientEnablerConfiguration>();
            HttpContext.Current.Session["B1Enabler"] = b1_enabler_config;

            // A ClientUOW is built only when a UOW manager is registered. Otherwise null is stored
            // under B1UOW.
            ClientUOW UOW = null;
            if (B1ClientRegistry.UOWManager != null)
            {
                UOW = new ClientUOW(b1_enabler_config.EnablerHost, b1_enabler_config.EnablerUserName, b1_enabler_config.EnablerPassword);
                UOW.Host = b1_enabler_config.EnablerHost;
                UOW.UserName = b1_enabler_config.EnablerUserName;
                UOW.Password = b1_enabler_config.EnablerPassword;
            }

            HttpContext.Current.Session["B1UOW"] = UOW;

            // Get B1 License Data on start up
            try
            {
                // License lookup failures are only logged, so setup still goes on to the Global
                // initializers below.
                log.Debug("Start of Get B1WebAPI license details");
                B1LicenseResultData.GetLicenseInformation();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            Global.InitializeGLAccountDeterminationAPI();
            Global.InitializeCreditCardImporterFactory();
            Global.InitializeDashboards();
        }

        #region Login
        /// <summary>
        /// Reports failure through the Status and Errors of the returned AuthenticationResult
        /// instead of throwing. A state mismatch or missing user id gives BadRequest, and any
        /// exception, such as a token with no email claim, gives InternalServerError.
        /// </summary>
        public static async Task<AuthenticationResult> LoginWithSybero(string code, string state)
        {
            var returnResult = new AuthenticationResult();
            try
            {
                var expectedState = HttpContext.Current.Session["SyberoOAuthState"] as string;
                // The state is removed before the comparison, so each value can be used once. A
                // repeated callback, or one with no prior GetSyberoLoginUrl call in this session,
                // fails the check.
                HttpContext.Current.Session.Remove("SyberoOAuthState");
                if (string.IsNullOrEmpty(expectedState) || !string.Equals(expectedState, state, StringComparison.Ordinal))
                {
                    var stateErrorMsg = "The state parameter does not match the login request.";
                    log.Error(stateErrorMsg);
                    returnResult.Errors.Add(stateErrorMsg);
                    returnResult.Status = System.Net.HttpStatusCode.BadRequest;
                    return returnResult;
                }

                // GetUserId returns an empty string when the token exchange fails, because
                // CanReadToken rejects an empty token.
                var userId = await GetUserId(code);
                if (!string.IsNullOrEmpty(userId))
                {
                    returnResult = DoSSOLogin(userId);
                }
                else
                {
                    var errorMsg = $"Required user id parameter is could not be determined.";
                    log.Error(errorMsg);
                    returnResult.Errors.Add(errorMsg);
                    returnResult.Status = System.Net.HttpStatusCode.BadRequest;
                }
            }
            catch (Exception ex)
            {
                var errorMsg = $"An exception occured: {ex.Message}";
                log.Error(errorMsg, ex);
                returnResult.Errors.Add(errorMsg);
                returnResult.Status = System.Net.HttpStatusCode.InternalServerError;
            }

            return returnResult;
        }

        static string GetRedirectUri()
        {
            var currentContext = HttpContext.Current;
            var request = currentContext.Request;
            var appPath = request.ApplicationPath;
            var scheme = request.Url.Scheme;
            var authority = request.Url.Authority;
            var redirectEndpoint = _ssoConfig.RedirectEndpoint;

            return string.Format("{0}://{1}{2}/{3}", scheme, authority, appPath == "/" ? string.Empty : appPath, redirectEndpoint);
        }

        /// <summary>
        /// Each call overwrites the stored state, so only the most recently issued URL can complete
        /// a login. authUrl is used as given and has "?" appended to it.
        /// </summary>
        public static string GetSyberoLoginUrl()
        {
            var authUrl = _ssoConfig.AuthURL;
            var clientId = _ssoConfig.ClientID;
            var redirectUri = GetRedirectUri();
            var stateBytes = new byte[32];
            using (var rng = new RNGCryptoServiceProvider()) { rng.GetBytes(stateBytes); }
            // The 32 random bytes become 64 uppercase hex characters once BitConverter's dashes
            // are removed.
            var state = BitConverter.ToString(stateBytes).Replace("-", string.Empty);
            HttpContext.Current.Session["SyberoOAuthState"] = state;

            // Construct the redirect URL using string.Format with additional parameters
            string redirectUrl = string.Format("{0}?client_id={1}&redirect_uri={2}&state={3}",
                                                authUrl,
                                                Uri.EscapeDataString(clientId),
                                                Uri.EscapeDataString(redirectUri),
                                                Uri.EscapeDataString(state));

            return redirectUrl;
        }
        #endregion

        #region External Api functions

        /// <summary>
        /// The token is only decoded to read its claims. First throws if there is no email claim,
        /// and that exception reaches LoginWithSybero's catch.
        /// </summary>
        private static async Task<string> GetUserId(string code)
        {
            var token = await GetToken(code);

            var handler = new JwtSecurityTokenHandler();

            if (!handler.CanReadToken(token))
            {
                log.Error("Invalid token returned from Sybero");
                return string.Empty;
            }

            var jsonToken = handler.ReadJwtToken(token);
            var email = jsonToken.Claims.First(x => x.Type == "email").Value;
            // When the Sybero:OverrideUser setting is true, the email is replaced by a configured
            // user for the CompanyA and CompanyB profiles. Other profiles keep the token's email.
            // A missing setting counts as false.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["Sybero:OverrideUser"] ?? "false"))
            {
                var companyProfile = HttpContext.Current.Session["CompanyProfile"] as string;
                if (companyProfile.Equals("CompanyA", StringComparison.InvariantCultureIgnoreCase)) { email = ConfigurationManager.AppSettings["Sybero:CompanyAUser"]; }
                if (companyProfile.Equals("CompanyB", StringComparison.InvariantCultureIgnoreCase)) { email = ConfigurationManager.AppSettings["Sybero:CompanyBUser"]; }
            }

            return email;
        }

        /// <summary>
        /// Posts the client credentials, redirect URI and code as JSON and returns the token
        /// string, or an empty string on any failure.
        /// </summary>
        public static async Task<string> GetToken(string code)
        {
            var methodName = "GetToken";
            log.InfoFormat("Begin {0}", methodName);

            var result = string.Empty;
            var redirectUri = GetRedirectUri();
            var uri = _ssoConfig.TokenRetrievalURL;

            // Only exceptions are retried: 3 retries after the first try, waiting 1, 2 and then 3
            // seconds, so up to 4 attempts in all. A non-success HTTP status does not throw from
            // SendAsync, so it is not retried.
            var waitAndRetryPolicy = Policy.Handle<Exception>().WaitAndRetryAsync(
                   retryCount: 3,
                   retryAttempt => TimeSpan.FromSeconds(retryAttempt),
                   (exception, waitDuration, retryCount, context) =>
                   {
                       log.InfoFormat("Failed attempt: {0}. Waited for {1}. Exception: {2} - {3}", retryCount, waitDuration, exception.Message, exception.StackTrace);
                   });

            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpResponseMessage response = null;
            try
            {
                await waitAndRetryPolicy.ExecuteAsync(async () =>
                {
                    // A new request message is built for each attempt because an
                    // HttpRequestMessage cannot be sent twice.
                    using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri))
                    {
                        var content = new SyberoTokenRequest
                        {
                            ClientId = _ssoConfig.ClientID,
                            Secret = _ssoConfig.ClientSecret,
                            RedirectUri = redirectUri,
                            Code = code
                        };

                        requestMessage.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");

                        response = await httpClient.SendAsync(requestMessage);
                    }
                });
                log.DebugFormat("response status = {0} | {1}", (int)response.StatusCode, response.ReasonPhrase);
            }
            catch (Exception ex)
            {
                // If every attempt threw, response is still null here, and the null branch below
                // logs that case.
                log.Error(string.Format("Error attempting to get token. {0}{1}", ex.Message, ex.InnerException != null ? " - " + ex.InnerException.Message : string.Empty), ex);
            }

            if (response != null)
            {
                // The body is read before the status check so that error responses can be parsed
                // by HandleErrorResponse.
                var responseContent = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    log.Debug("Successfully executed get token action.");

                    // A body that deserializes to null leaves result as the empty string.
                    var token = JsonConvert.DeserializeObject<SyberoTokenResponse>(responseContent);
                    if (token != null)
                    {
                        result = token.Token;
                    }
                }
                else
                {
                    HandleErrorResponse(response, responseContent);
                }
            }
            else
            {
                log.Error("Failed to get token. Response is null.");
            }

            log.InfoFormat("End {0}", methodName);

            return result;
        }

        /// <summary>
        /// Only logs the failure. For some statuses it parses the body and, when the body's own
        /// status matches and its message has a known prefix, strips that prefix and the single
        /// quotes. Example: a 400 with message "BadRequestException message 'code expired'" is
        /// logged as "Failed to execute get token action. code expired".
        /// </summary>
        private static void HandleErrorResponse(HttpResponseMessage response, string responseContent)
        {
            var errorMessage = string.Format("Failed to execute get token action. Status Code = {0} ReasonPhrase = {1}", (int)response.StatusCode, response.ReasonPhrase);
            var errorDetailMessage = string.Empty;
            ErrorDetails details;

            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.Forbidden:
                    details = GetErrorDetails(responseContent);
                    if (details.StatusCode == System.Net.HttpStatusCode.Forbidden && details.Message.StartsWith("Aws User profile exception", StringComparison.InvariantCultureIgnoreCase))
                    {
                        errorDetailMessage = details.Message.Replace("Aws User profile exception ", string.Empty).Replace("'", string.Empty);
                    }
                    break;
                case System.Net.HttpStatusCode.NotFound:
                    details = GetErrorDetails(responseContent);
                    if (details.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        if (details.Message.StartsWith("InvalidOperationException", StringComparison.InvariantCultureIgnoreCase))
                        {
                            errorDetailMessage = details.Message.Replace("InvalidOperationException '", string.Empty).Replace("'", string.Empty);
                        }
                        if (details.Message.StartsWith("HttpRequestException message", StringComparison.InvariantCultureIgnoreCase))
                        {
                            errorDetailMessage = details.Message.Replace("HttpRequestException message '", string.Empty).Replace("'", string.Empty);
                        }
                    }
                    break;
                case System.Net.HttpStatusCode.BadRequest:
                    details = GetErrorDetails(responseContent);
                    if (details.StatusCode == System.Net.HttpStatusCode.BadRequest && details.Message.StartsWith("BadRequestException message", StringComparison.InvariantCultureIgnoreCase))
                    {
                        errorDetailMessage = details.Message.Replace("BadRequestException message '", string.Empty).Replace("'", string.Empty);
                    }
                    break;
                case System.Net.HttpStatusCode.InternalServerError:
                    details = GetErrorDetails(responseContent);
                    // OK and NoContent are the sentinel values GetErrorDetails returns for an
                    // unparseable or empty body, so in those cases the default status message is
                    // kept.
                    if (details.StatusCode != System.Net.HttpStatusCode.OK && details.StatusCode != System.Net.HttpStatusCode.NoContent)
                    {
                        errorDetailMessage = details.Message;
                    }
                    break;
                // These statuses, and any status not listed, keep the default message with the
                // code and reason phrase.
                case System.Net.HttpStatusCode.Unauthorized:
                case System.Net.HttpStatusCode.PaymentRequired:
                    break;
            }

            if (!string.IsNullOrEmpty(errorDetailMessage)) { errorMessage = string.Format("Failed to execute get token action. {0}", errorDetailMessage); }
            log.Error(errorMessage);
        }

        /// <summary>
        /// Starts from status OK with an empty message, which stays in place if deserialization
        /// throws. An empty body is marked NoContent instead.
        /// </summary>
        private static ErrorDetails GetErrorDetails(string responseContent)
        {
            var result = new ErrorDetails { StatusCode = System.Net.HttpStatusCode.OK, Message = string.Empty };
            if (!string.IsNullOrEmpty(responseContent))
            {
                try
                {
                    // Parse the error
                    result = JsonConvert.DeserializeObject<ErrorDetails>(responseContent);
                }
                catch (Exception ex)
                {
                    var errorMessage = string.Format("Error attempting to de-serialize the error details. Error message = {0}{1}", ex.Message, ex.InnerException != null ? string.Format(" - {0}", ex.InnerException.Message) : string.Empty);
                    log.Error(errorMessage, ex);
                }
            }
            else
            {
                result.StatusCode = System.Net.HttpStatusCode.NoContent;
            }

            return result;
        }

        #endregion

        #region login functions

        /// <summary>
        /// Uses the registry's current UOW rather than the B1UOW session entry. Login failure gives
        /// Unauthorized, and a failed or unlicensed B1 request or a missing UOW gives
        /// InternalServerError. On success, no status or errors are set here.
        /// </summary>
        private static AuthenticationResult DoSSOLogin(string userId)
        {
            var returnValue = new AuthenticationResult();

            ClientUOW UOW = B1ClientRegistry.UOWManager?.GetCurrentUOW();
            if (UOW != null)
            {
                string connectionRequest = $"/user/ssologin.aspx?username={userId}&loginobjecttype=oEmployeesInfo";

                // doB1 connection
                log.Debug($"Initiating B1WebAPI login request");
                B1Data ssoresultdata = UOW.GetB1Data(connectionRequest);
                if (ssoresultdata.Status == B1Status.OK)
                {
                    log.Debug($"B1WebAPI login request ok");
                    // The cast expects the ssologin response to come back as
                    // B1AuthenticationResultData. Any other type throws, and LoginWithSybero's
                    // catch reports it.
                    B1AuthenticationResultData authResultData = (B1AuthenticationResultData)ssoresultdata;
                    if (AuthenticationSuccessful(authResultData.AuthResult))
                    {
                        log.DebugFormat("User {0} successfully authenticated. Adding user auth data to session.", userId);
                        System.Web.HttpContext.Current.Session.Add("B1USERSESSIONDATA", authResultData);
                    }
                    else
                    {
                        // authentication failed
                        var authResult = Enum.GetName(typeof(AuthenticationResultsEnum), authResultData.AuthResult);
                        var errorMsg = string.Format("Failed to authenticate portal user {0}. Authentication result = {1}", userId, authResult);
                        log.Error(errorMsg);
                        returnValue.Errors.Add(errorMsg);
                        returnValue.Status = System.Net.HttpStatusCode.Unauthorized;
                    }
                }
                else
                {
                    string msg = "B1WebAPI login request failed";
                    // An ERROR status reports ErrorXML and NOT_LICENSED reports PayloadXML. Any
                    // other non-OK status keeps the generic message.
                    if (ssoresultdata.Status == B1Status.ERROR) msg = $"B1WebAPI login request failed: {ssoresultdata.ErrorXML}";
                    else if (ssoresultdata.Status == B1Status.NOT_LICENSED) msg = $"B1WebAPI login request failed: {ssoresultdata.PayloadXML}";
                    log.Error(msg);
                    returnValue.Errors.Add(msg);
                    returnValue.Status = System.Net.HttpStatusCode.InternalServerError;
                }
            }
            else
            {
                var errorMsg = "Required UOW Manager has not been set in B1ClientRegistry.";
                log.Error(errorMsg);
                returnValue.Errors.Add(errorMsg);
                returnValue.Status = System.Net.HttpStatusCode.InternalServerError;
            }

            return returnValue;
        }

        /// <summary>
        /// Only these four enum values count as a successful login. Every other result, including
        /// unknown values, is treated as a failure.
        /// </summary>
        private static bool AuthenticationSuccessful(AuthenticationResultsEnum authResult)
        {
            switch (authResult)
            {
                case AuthenticationResultsEnum.SUCCESS:
                case AuthenticationResultsEnum.SuccessTempPassword:
                case AuthenticationResultsEnum.SuccessDirect:
                case AuthenticationResultsEnum.SuccessPwdExpired: // also SuccessPwdReset
                    return true;
            }
            return false;
        }


        #endregion
    }
}
