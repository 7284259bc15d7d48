namespace B1ServerEnabler.Config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The enabler's configuration, kept as XmlSerializer XML in the file B1EnablerConfigManager
    /// reads.
    /// </summary>
    public class EnablerConfig
    {
        public EnablerConfigFilePaths FilePaths { get; set; }
        public string URLExtension { get; set; }
        public HttpHostSettings HttpHostSettings { get; set; }
        public List<CompanyConnectionInfo> CompanyList { get; set; } = new List<CompanyConnectionInfo>();

        /// <summary>
        /// The company of that name, ignoring case; null when there is none.
        /// </summary>
        public CompanyConnectionInfo GetCompanyConnectionInfoByName(string name)
        {
            return CompanyList.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The names of the companies whose AuthToken is the token.
        /// </summary>
        public IEnumerable<string> GetAllCompanyNamesForToken(string token)
        {
            return CompanyList.Where(c => !string.IsNullOrEmpty(c.AuthToken) && c.AuthToken == token).Select(c => c.Name);
        }
    }
}
