using B1ClientEnabler.Core.Data;
using B1WebClientAPI.DAL;
using B1WebClientAPI.DAL.Caching;
using log4net;
using Newtonsoft.Json;
using Portals.Shared;
using Portals.Shared.Breadcrumbs.Services;
using Portals.Shared.PushClient;
using QueryPortalTool.login;
using QueryPortalTool.objects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.WebControls;
using welnoTra.BLL.Objects;
using HttpUtility = System.Web.HttpUtility;
using B1Status = B1ClientEnabler.Core.Data.B1Status;

namespace QueryPortalTool
{
    public class Login : B1ClientEnabler.Core.UI.B1BasePage
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static SSOWSConfiguration _ssoConfig => Global.QueryPortalConfig != null ? Global.QueryPortalConfig.SSOWSConfig : null;

        private IUnitOfWork _uow = UnitOfWorkFactory.StartNew();

        protected Literal ltlTitle;
        protected B1ClientEnabler.Core.UI.B1Login b1LoginControl;
        protected B1ClientEnabler.Core.UI.B1DataSource b1LoginDataSource;
        protected B1ClientEnabler.Core.UI.B1DataSource ssoDatasource;
        protected Literal LiteralSessionEnd;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The timeout flag is shown only once. Removing it from the session means the message
            // does not appear again when the page is reloaded.
            if (Page.Session["ZED_TIMEOUT"] != null)
            {
                LiteralSessionEnd.Visible = true;
                Page.Session.Remove("ZED_TIMEOUT");
            }
            else LiteralSessionEnd.Visible = false;

            // Attached in OnInit so the handler is in place before the login control raises its
            // postback events.
            b1LoginControl.UserAuthenticated += b1LoginControl_UserAuthenticated;
        }

        protected void b1LoginControl_UserAuthenticated(object sender, B1ClientEnabler.Core.UI.LoginEventArgs e)
        {
            B1ClientEnabler.Core.UI.B1Login myLogin = sender as B1ClientEnabler.Core.UI.B1Login;

            // B1Status.OK here only means the authentication call itself completed. The
            // authResult checks below decide which failure text to show, and
            // DoPostAuthenticationSetup checks the stored result status again.
            if (e.status == B1Status.OK)
            {
                if (e.authResult == AuthenticationResultsEnum.InvalidPasswordPassed || e.authResult == AuthenticationResultsEnum.UserNotFound)
                    myLogin.FailureText = Resources.AppStrings.LblInvalidUserPassword;
                else if (e.authResult == AuthenticationResultsEnum.LOCKED)
                    myLogin.FailureText = Resources.AppStrings.LblAccountLocked;
                else if (e.authResult == AuthenticationResultsEnum.INACTIVE)
                    myLogin.FailureText = Resources.AppStrings.LblAccountInactive;
                else if (e.authResult == AuthenticationResultsEnum.INVALIDACCOUNT)
                    myLogin.FailureText = Resources.AppStrings.LblAccountNotConfigured;
                else if (e.authResult == AuthenticationResultsEnum.AUTH_FAIL_CPORTAL_LICENSE_INVALID)
                    myLogin.FailureText = Resources.AppStrings.LblAccountInvalid;

                // Uses the current authentication result rather than anything carried on the event
                // arguments.
                DoPostAuthenticationSetup(B1AuthenticationResultData.CurrentAuthenticationResultData);
            }
        }

        private bool DoPostAuthenticationSetup(B1AuthenticationResultData userData)
        {
            // A null userData gets past this check and is still put in the session. The hub
            // notification that follows would then throw, and the catch below only logs it.
            if (userData != null && userData.Status != B1Status.OK)
            {
                log.Debug(string.Format("User authentication failed for {0}.", userData.B1WebUserName));
                return false;
            }

            log.Debug("Add User to Session.");
            Page.Session.Add("B1USERSESSIONDATA", userData);

            try
            {
                Portals.Shared.PushClient.Hubs.BaseHub.NotifyLogin(Session.SessionID, new UserProfile { UserName = userData.B1WebUserName, FullName = userData.B1WebDisplayName, Roles = userData.Roles, UserId = userData.B1WebID });
            }
            catch (Exception ex)
            {
                log.Error("Unable to notify the Approvals Hub of the login.", ex);
            }

            bool doReset = false;
            BreadcrumbHelper helper = new BreadcrumbHelper();
            if (!helper.DoesBreadcrumbCookieExist())
            {
                //Generates a random guid one time and store it in a cookie used to keep track of breadcrumb states across all Portals for a users session.
                Guid guid = Guid.NewGuid();
                helper.CreateBreadcrumbCookie(guid.ToString());
                doReset = true;
            }

            //Now that the login is complete, cleanup the alternate breadcrumb home links cookie used to jump start calculated navigation in Query Portal.  This can only be used one time in the event that the user searches for the Query Portal application but is already logged in.
            if (helper.DoesAlternateBreadcrumbHomeCookieExist())
                helper.DeleteAlternateBreadcrumbHomeCookie();

            // A cookie created just now already starts a new breadcrumb state, so only an existing
            // one is reset, for the tab id given in the query string.
            if (!doReset)
            {
                Guid tabId = BreadcrumbHelper.GetTabIdGuid(Request.QueryString[BreadcrumbHelper.BREADCRUMB_TAB_ID_QRY_PARAM_NAME]);
                helper.Reset(tabId);
            }

            return true;
        }

        public async Task PageLoadAsync()
        {
            //gather url query string keys and value.   Only proceed if these values are not null.  Essentially making sure we arrive to this method after a callback from the external SybeRo WS
            string authCode = Request.QueryString["code"];
            string identityState = Request.QueryString["state"];

            // A null result is treated the same as a result that has errors.
            AuthenticationResult result = await LoginHelper.LoginWithSybero(authCode, identityState);

            if (result != null && !result.HasErrors)
            {
                if (Page.Session["ReturnUrl"] != null)
                {
                    string returnUrl = Page.Session["ReturnUrl"].ToString();
                    // The stored ReturnUrl came from the query string, so a non-local value is
                    // replaced with the default page rather than followed.
                    if (IsLocalUrl(returnUrl))
                        Response.Redirect("~" + returnUrl);
                    else
                        Response.Redirect("~/Default.aspx");
                }
                else
                    Response.Redirect("~/Default.aspx");
            }
            else
            {
                string failureText = "Login with Sybero failed.";
                b1LoginControl.FailureText = failureText;

                // Without errors, failureText stays at its base wording. Only the logged text gets
                // the error list, not the text shown on the control.
                string errors = result != null && result.HasErrors ? string.Join(";", result.Errors) : string.Empty;

                if (!string.IsNullOrEmpty(errors))
                    failureText += string.Format(" Error(s): {0}", errors);

                log.Error(failureText);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            //Check if Office 365 Enable

            switch (SSOHelper.GetActiveIDP())
            {
                case IDPType.Okta:
                    OktaSSOHelper.SSOLogin(b1LoginDataSource, DoPostAuthenticationSetup);
                    break;
                case IDPType.Office365:
                    Office365Helper.SSOLogin(b1LoginDataSource, DoPostAuthenticationSetup);
                    break;

            }

            //check to see if we are automatically being forwarded to this login page from an external application.  If so, invoke the SybeRo web service and redirect away to the SingleSignOn URL in SybeRo
            if ((Session["sbsso"] != null && Convert.ToBoolean(Session["sbsso"]) == true) ||
                (Request.QueryString["sbsso"] != null && Request.QueryString["sbsso"].ToLower() == "true"))
            {
                //gather url query string keys and value.   Only proceed if these values are not null.  Essentially making sure we arrive to this method after a callback from the external SybeRo WS
                if (Request.QueryString["code"] == null && Request.QueryString["state"] == null)
                {
                    //if sso is enabled keep going sending this attempted login off to the SybeRo SA Platform using cross site scripting.  then we will return here as a callback Page Load event
                    if (_ssoConfig != null && _ssoConfig.EnableSSO)
                    {
                        if (Request.QueryString["ReturnURL"] != null)
                        {
                            string returnPath = HttpUtility.UrlDecode(Request.QueryString["ReturnURL"]);
                            Page.Session.Add("ReturnUrl", returnPath);
                        }
                        // Cleared before redirecting so that the return from the Sybero callback
                        // does not send the user off to Sybero a second time.
                        Session["sbsso"] = false;   //ensures we dont try to SSO to sybero a second time
                        Response.Redirect(LoginHelper.GetSyberoLoginUrl());
                    }
                }
            }

            //pending SSO enabled.  callback from external SA Platform.  query string will exist.
            if (!IsPostBack && Request.QueryString["code"] != null && _ssoConfig != null && _ssoConfig.EnableSSO)
            {
                // Runs the task to its end here, so the redirect or the failure text is in place
                // before the rest of Page_Load runs.
                PageLoadAsync().GetAwaiter().GetResult();
            }

            if (Request.QueryString["ReturnURL"] != null)
            {
                string returnPath = HttpUtility.UrlDecode(Request.QueryString["ReturnURL"]);
                // Only the part after the first '?' is read for SSOToken. Anything after a second
                // '?' stays part of that query string.
                string[] returnPathArray = returnPath.Split('?');
                string returnPathQueryString = string.Empty;
                if (returnPathArray.Length > 1)
                    returnPathQueryString = returnPathArray[1];

                NameValueCollection returnQueryString = HttpUtility.ParseQueryString(returnPathQueryString);
                string token = returnQueryString["SSOToken"];
                if (token != null)
                {
                    // Caching is turned off so each token check goes to the database, and the
                    // result is never served from an earlier lookup.
                    RequestCacheConfig cacheConfig = new RequestCacheConfig
                    {
                        CacheDurationInSeconds = 0,
                        UseCache = false,
                        LoadCache = false
                    };

                    List<KeyValuePair<string, object>> param = new List<KeyValuePair<string, object>>();
                    // The token is URL-encoded again after the ReturnURL has been decoded, so the
                    // query service receives it in encoded form.
                    param.Add(new KeyValuePair<string, object>("Token", HttpUtility.UrlEncode(token)));

                    string userName = string.Empty;
                    string timeStamp = string.Empty;
                    DataSet sqlResults = _uow.QueryAsDataset("QueryPortal/SSOTokenCheck.aspx", cacheConfig, param.ToArray());

                    if (sqlResults.Tables.Count > 0)
                    {
                        DataTable tokens = sqlResults.Tables[0];
                        // Only the first row is read. Any further rows for the same token are
                        // ignored.
                        if (tokens.Rows.Count > 0)   //hopefully we will only ever get one row returned here
                        {
                            userName = tokens.Rows[0]["UserName"].ToString();
                            timeStamp = tokens.Rows[0]["TimeStamp"].ToString();
                        }
                    }

                    //if a query to the ze_token table returned a row, user has used this outside portal to login
                    if (!string.IsNullOrWhiteSpace(userName))
                    {
                        // Stays at the current time when TryParse fails, and tokenExpired stays
                        // false, so a token row with an unparseable TimeStamp still goes on to SSO
                        // login.
                        DateTime queryTimestamp = DateTime.Now;
                        bool tokenExpired = false;
                        if (DateTime.TryParse(timeStamp, out queryTimestamp))
                        {
                            DateTime oldestTimeStamp = DateTime.Now;  //get the datetime right now
                            oldestTimeStamp = oldestTimeStamp.AddHours(-24);  //look for any tokens in the table in the last 24 hours only
                            // The token counts as fresh only if it is strictly newer than now
                            // minus 24 hours. For example, at 10:00 a token stamped 10:01 the
                            // previous day passes, and one stamped 09:59 or exactly 10:00 is
                            // expired.
                            if (oldestTimeStamp.CompareTo(queryTimestamp) < 0)
                            {
                                log.Debug("Token newer than 24 hours.");
                            }
                            else
                            {
                                tokenExpired = true;
                            }
                        }

                        if (tokenExpired)
                        {
                            log.Debug("Token older than 24 hours.");
                        }
                        else
                        {
                        ssoDatasource.URI = string.Format("/user/ssologin.aspx?username={0}&loginobjecttype=oEmployeesInfo", userName);
                        ssoDatasource.DataBind();
                        B1AuthenticationResultData ssoResult = (B1AuthenticationResultData)ssoDatasource.B1Data;
                        if (ssoResult.Status == B1Status.OK)
                        {
                            log.Debug("SSO Complete.");

                            Page.Session.Add("B1USERSESSIONDATA", ssoResult);

                            if (IsLocalUrl(returnPath))
                                Response.Redirect(returnPath);
                            else
                                Response.Redirect("~/Default.aspx");
                        }
                        }
                    }
                }
            }

            Button loginBtn = (Button)b1LoginControl.MyTemplateContainer.FindControl("loginBtn");
            Literal FailureText = (Literal)b1LoginControl.MyTemplateContainer.FindControl("FailureText");
            TextBox userNameBox = (TextBox)b1LoginControl.MyTemplateContainer.FindControl("UserName");
            TextBox pwd = (TextBox)b1LoginControl.MyTemplateContainer.FindControl("Password");

            Control syberoLogin = b1LoginControl.MyTemplateContainer.FindControl("SyberoLogin");
            // SyberoLogin is hidden when the SSO configuration is null or SSO is turned off.
            syberoLogin.Visible = _ssoConfig != null && _ssoConfig.EnableSSO;

            // Without portal configuration the password fields and the login button are hidden,
            // and only the configuration error is shown.
            if (Global.QueryPortalConfig == null)
            {
                loginBtn.Visible = false;
                userNameBox.Visible = false;
                pwd.Visible = false;

                FailureText.Text = "<font color='red'><b>" + Resources.AppStrings.LblConfigFailed1 + "<br><br>" + Resources.AppStrings.LblConfigFailed2 + "</b></font>";
            }
        }

        /// <summary>
        /// Accepts only a relative URL with no leading "//", "/\" or "\", which browsers could
        /// treat as another host, and no control characters. Empty or whitespace input is rejected,
        /// so callers fall back to ~/Default.aspx.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            string trimmed = url.Trim();
            if (trimmed.StartsWith("//") || trimmed.StartsWith("/\\") || trimmed.StartsWith("\\"))
                return false;
            foreach (char c in trimmed)
            {
                if (char.IsControl(c))
                    return false;
            }
            Uri relative;
            return Uri.TryCreate(trimmed, UriKind.Relative, out relative);
        }
    }
}
