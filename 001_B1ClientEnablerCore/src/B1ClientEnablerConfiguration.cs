using System.Configuration;

namespace B1ClientEnabler.Core
{
    /// <summary>
    /// The client's configuration section: where the enabler is and the credentials to call it
    /// with, and the login, default and change-password pages of the site.
    /// <code>
    /// &lt;section name="B1ClientEnablerConfiguration" type="B1ClientEnabler.Core.B1ClientEnablerConfiguration, B1ClientEnabler.Core"/&gt;
    /// &lt;B1ClientEnablerConfiguration enablerHost="http://127.0.0.1:8080" enablerUserName="..." enablerPassword="..."
    ///     loginPageURI="~/login.aspx" defaultPageURI="~/Default.aspx" changePasswordPageURI="~/ChangePassword.aspx"/&gt;
    /// </code>
    /// </summary>
    public class B1ClientEnablerConfiguration : ConfigurationSection
    {
        public const string SECTION_NAME = "B1ClientEnablerConfiguration";

        /// <summary>
        /// The section from the application's configuration, or null when it has none.
        /// </summary>
        public static B1ClientEnablerConfiguration GetB1ClientEnablerConfig()
        {
            return (B1ClientEnablerConfiguration)ConfigurationManager.GetSection(SECTION_NAME);
        }

        [ConfigurationProperty("enablerHost")]
        public string EnablerHost
        {
            get { return (string)this["enablerHost"]; }
            set { this["enablerHost"] = value; }
        }

        [ConfigurationProperty("enablerDomain")]
        public string EnablerDomain
        {
            get { return (string)this["enablerDomain"]; }
            set { this["enablerDomain"] = value; }
        }

        [ConfigurationProperty("enablerUserName")]
        public string EnablerUserName
        {
            get { return (string)this["enablerUserName"]; }
            set { this["enablerUserName"] = value; }
        }

        [ConfigurationProperty("enablerPassword")]
        public string EnablerPassword
        {
            get { return (string)this["enablerPassword"]; }
            set { this["enablerPassword"] = value; }
        }

        [ConfigurationProperty("loginPageURI")]
        public string LoginPageURI
        {
            get { return (string)this["loginPageURI"]; }
            set { this["loginPageURI"] = value; }
        }

        [ConfigurationProperty("defaultPageURI")]
        public string DefaultPageURI
        {
            get { return (string)this["defaultPageURI"]; }
            set { this["defaultPageURI"] = value; }
        }

        [ConfigurationProperty("changePasswordPageURI")]
        public string ChangePasswordPageURI
        {
            get { return (string)this["changePasswordPageURI"]; }
            set { this["changePasswordPageURI"] = value; }
        }

        /// <summary>
        /// Sends the login as a GET with the credentials in the query string instead of a POST.
        /// </summary>
        [ConfigurationProperty("useLegacyLogin")]
        public bool? UseLegacyLogin
        {
            get { return (bool?)this["useLegacyLogin"]; }
            set { this["useLegacyLogin"] = value; }
        }
    }
}
