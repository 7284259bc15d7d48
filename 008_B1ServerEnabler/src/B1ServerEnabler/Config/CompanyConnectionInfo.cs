namespace B1ServerEnabler.Config
{
    /// <summary>
    /// One company the enabler serves: its B1 login, its database, the integration (Zed)
    /// database and, for B1 Cloud, the licence database server.
    /// </summary>
    public class CompanyConnectionInfo
    {
        public string Name { get; set; }
        public string Server { get; set; }
        public string CompanyDb { get; set; }
        public string B1UserName { get; set; }
        public string B1Password { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public string LicenseServer { get; set; }
        public bool IsHana { get; set; }
        public bool IsB1Cloud { get; set; }
        public string ZedServer { get; set; }
        public string ZedDb { get; set; }
        public string ZedUserName { get; set; }
        public string ZedPassword { get; set; }
        public string ZedLicenseServer { get; set; }
        public string ZedLicenseDbUserName { get; set; }
        public string ZedLicenseDbPassword { get; set; }

        /// <summary>
        /// The token a caller sends in the zAuthToken header to act for this company.
        /// </summary>
        public string AuthToken { get; set; }
    }
}
