/*
 * Renders a login form from a layout template and checks credentials through a B1DataSource. A
 * successful login stores the returned B1AuthenticationResultData in session under
 * B1USERSESSIONDATA, and a failed one removes that entry. OnInit builds the template so the Login
 * button's Click reaches OnAuthenticate. OnPreRender can also log in without the button, either
 * from an SSO cookie or from reset-password query values. EnablerAuthenticate sets the data source
 * URI, binds it and maps the result to the failure text, the two must-change flags and
 * UserAuthenticated. DoRedirection then sends the user to the change-password page or to a return
 * or default page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SqlServer.Server;
using B1ClientEnabler.Core.Data;
using IIS7SetupUtilities.Utilities;
using B1ClientEnabler.Core.Configuration;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using B1ServerEnabler.Utils;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// B1Login is a wrapper class around a standard Panel. Its job is to require a user to log in
    /// before viewing the underlying templated output; the methods used to retreive the template 
    /// container are part of this class.
    /// </summary>

    [
    ParseChildren(true)
    ]
    public class B1Login : Control, INamingContainer, IB1WebControl
    {
        /// <summary>
        /// Stored and returned by XPath only; nothing else in this control reads it.
        /// </summary>
        private string xPath = String.Empty;
        private string xmlDataSourceID = String.Empty;
        /// <summary>
        /// Stays -1 until a page sets RenderOrder.
        /// </summary>
        private int renderOrder = -1;
        /// <summary>
        /// Passed with XMLDataSourceID to B1ControlUtility.GetB1DataSourceFromControl to find the
        /// data source that carries the login request.
        /// </summary>
        private string userControlID = String.Empty;
        /// <summary>
        /// Found in OnPreRender, or looked up when EnablerAuthenticate first needs it. On a button
        /// postback, Click fires before PreRender, so the lookup in EnablerAuthenticate is the one
        /// that applies.
        /// </summary>
        private B1DataSource textData;
        private string returnToURL = String.Empty;
        /// <summary>
        /// The SSO path redirects here when the request has no local ReturnUrl. DoRedirection
        /// overwrites it with a decoded return or default URL whenever that URL is non-empty.
        /// </summary>
        private string destinationPageUrl = String.Empty;
        // These are our four strings we use to verify a good authentication return.
        public const string AUTH_STATUS_SUCCESS = "SUCCESS";
        public const string AUTH_STATUS_SUCCESSTEMP = "SUCCESSTEMP";
        public const string AUTH_STATUS_FAIL = "FAIL";
        public const string AUTH_STATUS_LOCKED = "LOCKED";
        public const string AUTH_STATUS_INACTIVE = "INACTIVE";
        public const string AUTH_STATUS_INVALIDACCOUNT = "INVALIDACCOUNT";
        /// <summary>
        /// Request key for the page to return to after login; OnPreRender and DoRedirection only
        /// follow it when IsLocalUrl accepts it.
        /// </summary>
        public const string LOGIN_RETURNTO = "ReturnUrl";
        /// <summary>
        /// When this query key is present, OnPreRender logs in from the "user" and "pass" query
        /// values. DoRedirection also appends RSTPASS=ZED to the change-password URL.
        /// </summary>
        public const string RESET_PASS = "RSTPASS";
        /// <summary>
        /// EnablerAuthenticate sets this to true for SUCCESSTEMP and SUCCESSRESET, and
        /// DoRedirection reads it. No code in this class sets it back to false.
        /// </summary>
        private bool mustChangePassword = false;
        /// <summary>
        /// Set to true for SUCCESSSSO, and for SUCCESS or SUCCESS_NO_SEC_QA when the security
        /// question or answer is blank. It sends DoRedirection to the change-password page.
        /// </summary>
        private bool mustSetSecurity = false;
        /// <summary>
        /// Sent as loginobjecttype in both request URLs. The SSO path switches it to "oEmployees"
        /// when the ticket's contact type is "internal".
        /// </summary>
        private string loginObjectType = "oBusinessPartners";
        public string LoginObjectType
        {
            get { return loginObjectType; }
            set { loginObjectType = value; }
        }

        private string portalConfigKey = String.Empty;

        public string PortalConfigKey
        {
            get { return portalConfigKey; }
            set { portalConfigKey = value; }
        }

        /// <summary>
        /// Raised for SUCCESS and SUCCESS_NO_SEC_QA and for each listed failure result. It is not
        /// raised for ERROR, NOT_LICENSED, the vendor rejection, or the SUCCESSTEMP, SUCCESSSSO and
        /// SUCCESSRESET results.
        /// </summary>
        public event EventHandler<LoginEventArgs> UserAuthenticated;


        protected virtual void OnUserAuthenticated(LoginEventArgs e)
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            EventHandler<LoginEventArgs> handler = UserAuthenticated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// When set to "true" in any letter case, only results whose B1BusinessPartnerType is
        /// "cSupplier" may log in.
        /// </summary>
        public string VendorOnly { get; set; }
        public const string VENDOR_MESS = "Account type must be a vendor, please review login information!";

        #region Login Template elements


        /// <summary>
        /// Reads the template's "Password" TextBox. It needs CreateChildControls to have built
        /// myTemplateContainer, and it throws when the TextBox is missing.
        /// </summary>
        private string Password
        {
            get
            {
                ITextControl txtControl = myTemplateContainer.PasswordTextBox;
                if (txtControl != null && txtControl.Text != null)
                {
                    return txtControl.Text;
                }
                throw new Exception("Required password textbox not found!");
            }
        }

        /// <summary>
        /// Same contract as Password, for the TextBox with ID "UserName".
        /// </summary>
        private string UserName
        {
            get
            {
                ITextControl txtControl = myTemplateContainer.UserNameTextBox;
                if (txtControl != null && txtControl.Text != null)
                {
                    return txtControl.Text;
                }
                throw new Exception("Required username textbox not found!");
            }
        }
        // see http://www.codeproject.com/KB/aspnet/wcto.aspx 
        // for info on TemplateContainer()
        [TemplateContainer(typeof(LayoutTemplateContainer))]
        public ITemplate LayOutTemplate
        {
            get
            {
                return this.layoutTemplate;
            }
            set
            {
                this.layoutTemplate = value;

            }
        }

        /// <summary>
        /// When no template is set, CreateChildControls builds nothing and myTemplateContainer
        /// stays null, so the credential and FailureText members fail.
        /// </summary>
        private ITemplate layoutTemplate;
        LayoutTemplateContainer myTemplateContainer;

        /// <summary>
        /// The getter throws when the "FailureText" Literal is missing. The setter writes straight
        /// to that Literal, so it also needs the Literal to exist.
        /// </summary>
        public string FailureText
        {
            get
            {
                Literal theFailureTextBox = myTemplateContainer.FailureTextBox;
                if (theFailureTextBox != null && theFailureTextBox.Text != null)
                {
                    return theFailureTextBox.Text;
                }
                throw new Exception("Required Literal FailureText not found!");
            }
            set
            {
                myTemplateContainer.FailureTextBox.Text = value;
            }
        }

        public LayoutTemplateContainer MyTemplateContainer
        {
            get { return myTemplateContainer; }
        }

        public bool MustSetSecurity
        {
            get
            {
                return mustSetSecurity;
            }
            set
            {
                mustSetSecurity = value;
            }
        }

        /// <summary>
        /// Public so the page can set a fallback target. DoRedirection replaces it before
        /// redirecting unless both ReturnUrl and DefaultPageURI are empty.
        /// </summary>
        public string DestinationPageUrl
        {
            get { return destinationPageUrl; }
            set { destinationPageUrl = value; }
        }

        public bool MustChangePassword
        {
            get
            {
                return mustChangePassword;
            }
            set
            {
                mustChangePassword = value;
            }
        }
        #endregion
        /// <summary>
        /// An empty VendorOnly turns the supplier-only check off by default.
        /// </summary>
        public B1Login()
        {
            VendorOnly = string.Empty;
        }



        #region ASP.NET control methods and events

        /// <summary>
        /// The template is instantiated into a new container and added to Controls, and then the
        /// Click of the Button with ID "loginBtn" is hooked. A template without that button throws
        /// at the hook-up line.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (layoutTemplate != null)
            {
                myTemplateContainer = new LayoutTemplateContainer(this);
                this.layoutTemplate.InstantiateIn(myTemplateContainer);
                Controls.Add(myTemplateContainer);

                // Login button is required in the layout template
                this.myTemplateContainer.LoginButton.Click += new EventHandler(this.OnAuthenticate);
            }
        }

        /// <summary>
        /// Makes sure the template controls exist before any binding expressions inside them are
        /// evaluated.
        /// </summary>
        protected override void OnDataBinding(EventArgs e)
        {
            EnsureChildControls();
            base.OnDataBinding(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Registration happens only when a data source ID is set. Without one, textData stays
            // null until EnablerAuthenticate looks it up.
            if (XMLDataSourceID.Length > 0)
            {
                // Find the XML data source and register this control with it                
                textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page, userControlID, XMLDataSourceID);

                if (textData != null)
                {
                    textData.RegisterControl(this);
                }
            }
           

            // The base PreRender runs before the SSO and reset handling. Response.Redirect(url)
            // ends the response, so after an SSO redirect the reset section never runs.
            base.OnPreRender(e);
           


            #region <SSO Configurations>

            // A missing SSOEnabled application entry counts as disabled. A present entry must be a
            // boxed bool, or the cast throws.
            bool _ssoEnabled = HttpContext.Current.Application["SSOEnabled"] != null ? (bool)HttpContext.Current.Application["SSOEnabled"] : false;

            //if single sign on enabled then do...
            if (_ssoEnabled)
            {
                // With SSO on, SSOTokenName and SSOLogin must exist in application state, since
                // ToString on a missing entry throws.
                string _tokenName = HttpContext.Current.Application["SSOTokenName"].ToString();

                string loginUrl = HttpContext.Current.Application["SSOLogin"].ToString();

                HttpCookie cookie = null;
                
                if (!string.IsNullOrEmpty(_tokenName))
                {
                    cookie = Page.Request.Cookies[_tokenName];
                }

                // A cookie that is missing or empty sends the user to the SSO login URL. Otherwise
                // its value is decrypted with RMEncryption, using the request host as the key.
                if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
                {
                    //decrypt ticket
                    string ticket = RMEncryption.DecryptString(cookie.Value, Page.Request.Url.Host);

                    // The ticket is split on commas, and fields 2, 3 and 13 are read. A ticket
                    // with fewer than 14 fields throws IndexOutOfRangeException here.
                    string[] tokens = ticket.Split(',');

                    string b1loginname = string.Empty;
                    string contacttype = string.Empty;
                    string b1contactcode = string.Empty;

                    b1loginname = tokens[2];
                    contacttype = tokens[3];

                    b1contactcode = tokens[13];
                    // if there is a valid token in cookie, login to self service
                    if (!string.IsNullOrEmpty(b1contactcode))
                    {
                        // An "internal" contact logs in as oEmployees; every other contact type
                        // keeps the current loginObjectType.
                        if (contacttype == "internal")
                        {
                            loginObjectType = "oEmployees";
                        }

                        // The contact code is passed as sid with no password. Success redirects to
                        // a local ReturnUrl (Page.Request searches query, form, cookies and server
                        // variables) or to DestinationPageUrl. Failure does not redirect, so the
                        // page renders with FailureText set and PreRender goes on to the reset
                        // check.
                        if (EnablerAuthenticate(b1contactcode, string.Empty, _ssoEnabled))

                            if (Page.Request[LOGIN_RETURNTO] != null && IsLocalUrl(Page.Request[LOGIN_RETURNTO].ToString()))
                            {
                                Page.Response.Redirect(Page.Request[LOGIN_RETURNTO].ToString());
                            }
                            else
                            {
                                Page.Response.Redirect(this.DestinationPageUrl);
                            }

                    }
                    else
                    {
                        // An empty contact code in the ticket is handled like a missing cookie:
                        // the user goes to the SSO login URL built from the request scheme, host
                        // and port.
                        Page.Response.Redirect(SSOConstants.GetLoginUrl(Page.Request.IsSecureConnection, Page.Request.Url.Host, Page.Request.Url.Port, loginUrl));
                    }

                }
                else
                {
                    Page.Response.Redirect(SSOConstants.GetLoginUrl(Page.Request.IsSecureConnection, Page.Request.Url.Host, Page.Request.Url.Port, loginUrl));
                }
            }

            #endregion </SSO Configurations>

            #region <Password Reset Procedure>

            // This automatic login runs on every request whose query string contains RSTPASS,
            // postbacks included.
            if (Page.Request.QueryString[RESET_PASS] != null)
            {

                //decrypt password and set the text to username and password
                string password = string.Empty;

                // If decryption fails, the exception is swallowed and the password stays empty, so
                // the login attempt still runs and fails normally.
                try
                {
                    password = RMEncryption.DecryptString(Page.Request.QueryString["pass"], "RESET_PASSWORD_KEY_PLACEHOLDER");
                }
                catch (Exception)
                {
                }
                // The user name comes unchanged from the "user" query value; each TextBox is only
                // filled when it is found.
                ITextControl txtControl = myTemplateContainer.UserNameTextBox;
                if (txtControl != null && txtControl.Text != null)
                {
                    string username = Page.Request.QueryString["user"];
                    txtControl.Text = username;
                }

                ITextControl txtControlpass = myTemplateContainer.PasswordTextBox;
                if (txtControlpass != null && txtControlpass.Text != null)
                {                   
                    txtControlpass.Text = password;
                }

                // OnAuthenticate ignores sender and e, so null arguments are enough. It reads the
                // values just written into the TextBoxes.
                this.OnAuthenticate(null, null);

            }


            #endregion </Password Reset Procedure>
        }

        /// <summary>
        /// Building the child controls during Init means the Login button exists with its Click
        /// handler attached before postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }
        #endregion /ASP.NET control methods and events


        #region Authentication methods

        /// <summary>
        /// Reads the credentials from the template TextBoxes. On success it redirects; on failure
        /// the page simply continues and shows whatever EnablerAuthenticate put into FailureText.
        /// </summary>
        protected void OnAuthenticate(Object sender, EventArgs e)
        {
            B1ClientEnablerConfiguration b1ClientEnablerConfig = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
            if (EnablerAuthenticate(UserName,Password,false))
            {
                DoRedirection();
            }
        }

        /// <summary>
        /// Takes the credentials as arguments instead of reading the template. On success it
        /// redirects the same way as a button login.
        /// </summary>
        public void MobileAuthenticate(String userName, String password)
        {
            if (EnablerAuthenticate(userName, password, false))
            {
                DoRedirection();
            }
            else
            {
                Page.Request.QueryString.Add("LOGINFAIL", "Y");
            }
        }

        /// <summary>
        /// Example: with MustChangePassword set and ChangePasswordPageURI "~/Change.aspx", a reset
        /// request goes to "~/Change.aspx?RSTPASS=ZED". Without either flag,
        /// ReturnUrl=%2Forders%2Flist.aspx decodes to "/orders/list.aspx", which passes IsLocalUrl
        /// and becomes the target.
        /// </summary>
        private void DoRedirection()
        {
            B1ClientEnablerConfiguration b1ClientEnablerConfig =
    B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();

            if (MustChangePassword || MustSetSecurity)
            {
                string changePasswordURL = b1ClientEnablerConfig.ChangePasswordPageURI;

                if (Page.Request.QueryString[RESET_PASS] != null)
                {
                    changePasswordURL = changePasswordURL + "?RSTPASS=ZED";
                }

                Page.Response.Redirect(changePasswordURL);
            }
            else
            {

                // A ReturnUrl query value takes priority; DefaultPageURI is the fallback.
                string retUrl = Page.Request.QueryString[LOGIN_RETURNTO] == null ? b1ClientEnablerConfig.DefaultPageURI : Page.Request.QueryString[LOGIN_RETURNTO];

                if (retUrl.Length > 0)
                {
                    string decodedUrl = HttpUtility.UrlDecode(retUrl);
                    // Only a value taken from the query is checked. A non-local one such as
                    // "//other.host/x" is replaced by the decoded DefaultPageURI, and
                    // DefaultPageURI itself is never checked.
                    if (Page.Request.QueryString[LOGIN_RETURNTO] != null && !IsLocalUrl(decodedUrl))
                    {
                        decodedUrl = HttpUtility.UrlDecode(b1ClientEnablerConfig.DefaultPageURI);
                    }
                    DestinationPageUrl = decodedUrl;
                }

                Page.Response.Redirect(DestinationPageUrl);
            }
        }

        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || char.IsWhiteSpace(url[0]) || char.IsControl(url[0]))
            {
                return false;
            }
            if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
            {
                return false;
            }
            Uri relativeUri;
            return Uri.TryCreate(url, UriKind.Relative, out relativeUri);
        }

        /// <summary>
        /// The first argument is the user name for a password login and the SSO contact code when
        /// sso is true.
        /// </summary>
        private bool EnablerAuthenticate(string b1contactcode, string password, bool sso)
        {
            bool authenticated = false;

            if (textData == null)
            {
                textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page, userControlID, XMLDataSourceID);
            }

            string PORTAL_CONFIG_KEY = "PORTAL_CONFIG_KEY";
            // A PORTAL_CONFIG_KEY entry must exist in application state, or ToString throws. It is
            // read even on the SSO path, which does not use it.
            string CONFIG_KEY = HttpContext.Current.Application[PORTAL_CONFIG_KEY].ToString();

            // Example: user "a b", password "p&1", type oBusinessPartners and key K give
            // "/user/login.aspx?username=a+b&password=p%261&loginobjecttype=oBusinessPartners&portalconfigkey=K".
            // Only the user name and the password are URL-encoded.
            string userLoginUrlPattern = "/user/login.aspx?username={0}&password={1}&loginobjecttype={2}&portalconfigkey={3}";
            string ssologinUrlPattern = "/user/ssologin.aspx?sid={0}&loginobjecttype={1}";

            textData.URI = sso ? string.Format(ssologinUrlPattern, HttpUtility.UrlEncode(b1contactcode), loginObjectType) :
                                 string.Format(userLoginUrlPattern, HttpUtility.UrlEncode(b1contactcode), HttpUtility.UrlEncode(password), loginObjectType, CONFIG_KEY);

            // After DataBind, B1Data must hold a B1AuthenticationResultData; any other type makes
            // the cast throw InvalidCastException.
            textData.DataBind();

            B1AuthenticationResultData authenticationResults = (B1AuthenticationResultData)textData.B1Data;

            // The order of the checks matters. Service errors and licence failures come first,
            // then the vendor rule, then the success cases. That way a valid non-supplier is
            // rejected before anything is stored in session.
            if (authenticationResults.Status == B1Status.ERROR)
            {
                FailureText = authenticationResults.ErrorXML;
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");
            }
            else if (authenticationResults.Status == B1Status.NOT_LICENSED)
            {
                FailureText = authenticationResults.PayloadXML;
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");
            }
            else if (authenticationResults.AuthResult != AuthenticationResultsEnum.FAIL && 
                     authenticationResults.AuthResult != AuthenticationResultsEnum.INVALIDACCOUNT &&
                     authenticationResults.AuthResult != AuthenticationResultsEnum.INACTIVE && 
                     !string.IsNullOrWhiteSpace(VendorOnly) && VendorOnly.ToUpper() == "TRUE" && authenticationResults.B1BusinessPartnerType != "cSupplier")
            {                
                // Example: VendorOnly "TRUE", AuthResult SUCCESS and partner type "cCustomer" give
                // VENDOR_MESS, false, and no event. FAIL, INVALIDACCOUNT and INACTIVE skip this
                // rule and keep their own handling.
                FailureText = VENDOR_MESS;
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");
            }
            else if ((authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSTEMP)
            || (authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSSSO)
            || (authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSRESET)
            )
            {		
                // Temporary, SSO and reset successes store the session and set a flag for
                // DoRedirection, but they raise no UserAuthenticated event.
                FailureText = "";
                if ((authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSTEMP)
                    || (authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSRESET))
                {
                    mustChangePassword = true;
                }
                if ((authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESSSSO))
                {
                    mustSetSecurity = true;
                }

                authenticated = true;
                Page.Session.Add("B1USERSESSIONDATA", authenticationResults);
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESS || authenticationResults.AuthResult == AuthenticationResultsEnum.SUCCESS_NO_SEC_QA)
            {
                //this condiion is for users authenticated without security questions

                if (string.IsNullOrWhiteSpace(authenticationResults.SecurityAnswer) || string.IsNullOrWhiteSpace(authenticationResults.SecurityQuestion))
                {
                    // A blank security question or answer forces the security setup page, even
                    // though the login succeeded.
                    mustSetSecurity = true;
                }

                authenticated = true;
                // The event is raised only after the session entry is stored, so handlers can read
                // B1USERSESSIONDATA.
                Page.Session.Add("B1USERSESSIONDATA", authenticationResults);

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status
                });
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.FAIL
                || authenticationResults.AuthResult == AuthenticationResultsEnum.INVALIDACCOUNT)
            {
                // This branch and the failure branches below it leave FailureText unchanged.
                // Handlers of UserAuthenticated can tell the cases apart by authResult.
                authenticated = false;   // but we did get a FAIL message back :)
                Page.Session.Remove("B1USERSESSIONDATA");

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status,
                    authResult = authenticationResults.AuthResult
                });
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.INACTIVE)
            {
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status,
                    authResult = authenticationResults.AuthResult
                });
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.LOCKED)
            {
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status,
                    authResult = authenticationResults.AuthResult
                });
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.SUBACCEXPIRED)
            {
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status,
                    authResult = authenticationResults.AuthResult
                });
            }
            else if (authenticationResults.AuthResult == AuthenticationResultsEnum.IMPORTED)
            {
                authenticated = false;
                Page.Session.Remove("B1USERSESSIONDATA");

                //OnUserAuthenticate is raised
                OnUserAuthenticated(new LoginEventArgs()
                {
                    status = authenticationResults.Status,
                    authResult = authenticationResults.AuthResult
                });
            }


            // Any AuthResult that no branch covers returns false without touching the session.
            return authenticated;
        }

        #endregion  /Authentication methods

        #region Local members and classes

        
        public int RenderOrder
        {
            get
            {
                return renderOrder;
            }
            set
            {
                renderOrder = value;
            }
        }

        public string UserControlID
        {
            get
            {
                return userControlID;
            }
            set
            {
                userControlID = value;
            }
        }
        /// <summary>
        /// When empty, OnPreRender skips registration, but EnablerAuthenticate still passes this
        /// value to the lookup.
        /// </summary>
        public string XMLDataSourceID
        {
            get
            {
                return xmlDataSourceID;
            }
            set
            {
                xmlDataSourceID = value;
            }

        }

        /// <summary>
        /// This property and those after it, apart from XPath, throw on both get and set, so any
        /// caller reading them through the control's interface gets an exception.
        /// </summary>
        public string DisplayURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string ChoicesURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string EditURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string CodeSetURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string XPath
        {
            get { return xPath; }
            set { xPath = value; }
        }
        public B1Cache CacheType
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public int CacheDuration
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public B1Data B1Data
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        
        public string UniqueXPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion /Local members and classes




    }

    /// <summary>
    /// This class is instantiated when the .ui file is instantiated; this becomes the 
    /// container for the templated output.
    /// 
    /// Use FindControl at page-time to get the controls from this class.
    /// Thanks to http://www.codeproject.com/KB/aspnet/wcto.aspx
    /// </summary>
    public class LayoutTemplateContainer : Control, INamingContainer
    {
        private B1Login parent;
        private Control failureTextBox;
        private Control loginButton;

        /// <summary>
        /// Created only by B1Login.CreateChildControls; the template's controls become children of
        /// this naming container.
        /// </summary>
        public LayoutTemplateContainer(B1Login parent)
        {
            this.parent = parent;
        }
        /// <summary>
        /// FindControl searches inside this naming container, so template IDs only need to be
        /// unique within it. A missing ID returns null, and a control of another type makes the
        /// cast throw.
        /// </summary>
        public TextBox PasswordTextBox
        {
            get
            {
                return (TextBox)FindControl("Password");
            }
        }
        public TextBox UserNameTextBox
        {
            get
            {
                return (TextBox)FindControl("UserName");
            }
        }
        /// <summary>
        /// Returns the Literal with ID "FailureText". The setter stores into a field that this
        /// getter never reads.
        /// </summary>
        public Literal FailureTextBox
        {
            get
            {
                return (Literal)FindControl("FailureText");
            }
            set
            {
                this.failureTextBox = value;
            }
        }
        /// <summary>
        /// The Button with ID "loginBtn" is the one whose Click B1Login wires to OnAuthenticate.
        /// </summary>
        public Button LoginButton
        {
            get
            {
                return (Button)FindControl("loginBtn");
            }
            set
            {
                this.loginButton = value;
            }
        }
    }


    /// <summary>
    /// status is always filled in. authResult is only set on failure events, so on SUCCESS events
    /// it holds the enum's default value.
    /// </summary>
    public class LoginEventArgs : System.EventArgs
    {
        public B1Status status { get; set; }
        public AuthenticationResultsEnum authResult { get; set; }
    }
}
