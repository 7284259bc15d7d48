/*
 * Authenticates ASP.NET requests either by a zAuthToken header or by HTTP Basic credentials, and
 * sets the resulting principal as the request user. Both paths read their expected values from
 * B1EnablerConfigManager.EnablerConfig. The authenticate handler acts only while the request is
 * not yet authenticated. Any 401 response gets a Basic challenge naming REALM.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using B1ServerEnabler.Util;
using System.Reflection;
using System.Security.Principal;
using System.Web.Security;
using B1ServerEnabler.Config;

namespace B1ServerEnabler
{
    public class B1AuthenticationModule: IHttpModule
    {
        protected string REALM = @"SelriRo B1 Server Enabler";

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
            context.EndRequest += new EventHandler(context_EndRequest);
            // The authenticate handler is also attached here, so it runs twice per request. Its
            // IsAuthenticated check makes the later run do nothing once a user with an
            // authenticated identity has been set.
            context.BeginRequest += new EventHandler(context_AuthenticateRequest);
            context.BeginRequest += new EventHandler(context_BeginRequest);
            context.AuthorizeRequest += new EventHandler(context_AuthorizeRequest);
        }
       
        void context_AuthorizeRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;

        }

        public void Dispose()
        {
            
        }

        void context_AuthenticateRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;

            if (!application.Context.Request.IsAuthenticated)
            {
                string authHeader = application.Request.ServerVariables["HTTP_AUTHORIZATION"];
                // With no Authorization header the client may be sending zAuthToken instead. A
                // header with a scheme other than Basic leaves the request unauthenticated.
                if (authHeader == null)
                {
                    SetTokenAuthentication(application);
                }
                else
                { // BASIC authentication
                    // Upper-casing the first five characters makes "Basic", "basic" and "BASIC"
                    // all match.
                    if (authHeader.Substring(0, 5).ToUpper() == "BASIC")
                    {
                        SetBasicAuthentication(application);
                    }
                }
            }
        }


        
        /// <summary>
        /// Decodes the credentials and installs a principal if they match the configured host
        /// credentials. Example: "Basic dXNlcjpwYXNz" gives Substring(6) "dXNlcjpwYXNz", which
        /// decodes to "user:pass" and splits into ["user", "pass"].
        /// </summary>
        private void SetBasicAuthentication(HttpApplication application)
        {
            string authHeader = application.Request.ServerVariables["HTTP_AUTHORIZATION"];
            
            string[] credentials =
                (Base64Decode(authHeader.Substring(6))).Split(':');

                GenericPrincipal principal = Authenticate(credentials);

                if (principal != null)
                {
                    FormsAuthentication.Authenticate(credentials[0], credentials[1]);
                    application.Context.User = principal;
                }
            
        }

        /// <summary>
        /// When AuthenticateToken yields a principal, this looks up the company named in the URL
        /// path. It passes that company's B1 user name and password to
        /// FormsAuthentication.Authenticate before setting the user.
        /// </summary>
        private void SetTokenAuthentication(HttpApplication application)
        {

            GenericPrincipal principal = AuthenticateToken(application);

            if (principal != null)
            {
                var companyName = EnablerInterfaceUtility.ReturnCompanyName(application.Request.Url.AbsolutePath);
                var b1User = B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.GetCompanyConnectionInfoByName(companyName);
                
                FormsAuthentication.Authenticate(b1User.B1UserName, b1User.B1Password);
                application.Context.User = principal;
            }

        }


        /// <summary>
        /// Grants the single role "*" only when both credentials equal the HttpHostSettings
        /// username and password, each read through Cryptex.Unlock. Otherwise it returns null, so
        /// no user is set.
        /// </summary>
        private GenericPrincipal Authenticate(String[] Credentials)
        {
            GenericPrincipal principal = null;
            string[] roles = {"*"};
           if (Credentials[0] == melreTro.Cryptex.Unlock(B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Username) &&
                Credentials[1] == melreTro.Cryptex.Unlock(B1EnablerConfigManager.EnablerConfig.HttpHostSettings.Password))
            {
                principal = new GenericPrincipal(new GenericIdentity(Credentials[0]), roles);
                
            }
            return principal;
        }

        /// <summary>
        /// Returns null when the token is missing or empty, or when no configured company is tied
        /// to it. Otherwise the identity is the B1 user of the company named in the URL path, and
        /// the roles are every company the token maps to.
        /// </summary>
        private GenericPrincipal AuthenticateToken(HttpApplication application)
        {
            var tokenString = ReturnRequestHeaderToken(application);

            if (String.IsNullOrEmpty(tokenString))
                return null;


            var possibleCompanyNames = B1EnablerConfigManager.EnablerConfig.GetAllCompanyNamesForToken(tokenString).ToArray();

            if (possibleCompanyNames.Length == 0)
                return null;

            var companyName = EnablerInterfaceUtility.ReturnCompanyName(application.Context.Request.Url.AbsolutePath);
            var b1User = B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.GetCompanyConnectionInfoByName(companyName);

            var principal = new GenericPrincipal(new GenericIdentity( b1User.B1UserName), possibleCompanyNames);

            return principal;
            
        }

        /// <summary>
        /// Returns an empty string when the header is absent, which AuthenticateToken treats as no
        /// token.
        /// </summary>
        private String ReturnRequestHeaderToken(HttpApplication application)
        {

            var allKeys = application.Context.Request.Headers.AllKeys;

            var tokenString = string.Empty;

            if (allKeys.Contains("zAuthToken"))
                tokenString = application.Context.Request.Headers.Get("zAuthToken");


            return tokenString;
        }

        
        /// <summary>
        /// Turns Base64 into bytes, sizes a char array from the UTF-8 decoder's count and fills it.
        /// Failures such as malformed Base64 are logged and rethrown as a plain Exception carrying
        /// only the original message.
        /// </summary>
        string Base64Decode(string EncodedData)
        {
            try
            {
                System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
                System.Text.Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte =
                    Convert.FromBase64String(EncodedData);
                int charCount =
                    utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length,
                    decoded_char, 0);
                return new String(decoded_char);
            }
            catch (Exception e)
            {
                log.Error(e);
                throw new Exception("Error in base64Decode" 
                   + e.Message);
            }
        }
        /// <summary>
        /// Adding the Basic challenge to a 401 prompts clients to resend with credentials.
        /// </summary>
        void context_EndRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            if (application.Response.StatusCode == 401)
            { 
                application.Response.AddHeader("WWW-Authenticate", "BASIC Realm=" + REALM);
            }
        }
    }

    

}
