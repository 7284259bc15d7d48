/*
 * Holds four strings (host, domain, username and password), set through the constructor or the
 * properties. IUOWManager returns this type from GetCurrentEnablerSettings.
 */
namespace B1ClientEnabler.Core.Data
{
    public class EnablerSettings
    {
        private string _host;
        private string _domain;
        private string _username;
        private string _password;

        /// <summary>
        /// Leaves all four values null until the properties are set.
        /// </summary>
        public EnablerSettings()
        {
        }

        public EnablerSettings(string host, string domain, string username, string password)
        {
            _host = host;
            _domain = domain;
            _username = username;
            _password = password;
        }

        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
    }
}
