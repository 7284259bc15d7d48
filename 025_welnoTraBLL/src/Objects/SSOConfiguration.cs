/*
 * Two single sign-on settings holders. SSOConfiguration has a type selector plus certificate,
 * client and URL strings. Office365Configuration has tenant, client and URL strings, with defaults
 * only for the authorize URL and the scope.
 */
namespace welnoTra.BLL.Objects
{
    public class SSOConfiguration
    {
        public SSOType SSOType { get; set; }
        
        public string SamlCert { get; set; }

        public string ClientSecret { get; set; }

        public string ClientID { get; set; }

        /// <summary>
        /// DirectLogin is a string here but a bool in Office365Configuration.
        /// </summary>
        public string DirectLogin { get; set; }

        public string OktaAuthURL { get; set; }

        public string ClientOktaURL { get; set; }

        public string PortalRedirectURL { get; set; }

        public string RSAKeysURL { get; set; }

        public string AfterLogoutURL { get; set; }

    }

    public class Office365Configuration
    {
        public string ClientSecret { get; set; }

        public string ClientID { get; set; }

		public string TenantID { get; set; }

        public bool DirectLogin { get; set; }

        public string PortalLoginURL { get; set; }

        public string LogoutURL { get; set; }

        /// <summary>
        /// The default holds a literal {tenantId} token, and this class does not fill it from
        /// TenantID.
        /// </summary>
        public string AuthURL { get; set; } = "https://login.microsoftonline.com/{tenantId}/oauth2/v2.0/authorize";

        /// <summary>
        /// The default is the OpenID Connect "openid" scope.
        /// </summary>
        public string Scope { get; set; } = "openid";
	}
}
