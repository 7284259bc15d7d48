/*
 * Reads the two component license keys from appSettings each time they are accessed; a key that is
 * absent gives null.
 */
using System.Configuration;

namespace B1CustomerPortal.objects
{
    public class NSoftwareRuntimeLicenseProvider
    {
        public static string InPayLicenseKey { get { return ConfigurationManager.AppSettings["NSoftwareInPayLicenseKey"]; } }
        public static string InShipLicenseKey { get { return ConfigurationManager.AppSettings["NSoftwareInShipLicenseKey"]; } }
    }
}
