/*
 * Holds integration flags and endpoint and client strings. With no constructor, every string
 * starts null and both flags false.
 */
namespace welnoTra.BLL.Objects
{
    public class SSOWSConfiguration
    {
        public bool EnableSBIntegration { get; set; }

        public bool EnableSSO { get; set; }

        public string RedirectEndpoint { get; set; }

        public string AuthURL { get; set; }

        public string TokenRetrievalURL { get; set; }

        public string ClientID { get; set; }

        public string ClientSecret { get; set; }

        public string ReportingGSPostAPI { get; set; }
    }
}
