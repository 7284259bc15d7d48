/*
 * Pairs one company's connection info with its licensed modules. Serialize writes each module name
 * as an Application element under LicenseData. VerifyLicense in B1EnablerModule creates one of
 * these for each licensed company.
 */
#region REQUIRED NAMESPACES

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1ServerEnabler.Config;
using welnoTra.BLL;

#endregion

namespace B1ServerEnabler
{
    public class B1EnablerLicense
    {
        internal CompanyConnectionInfo B1EnablerInfo { get; set; }

        internal List<InstalledModule> LicensedApps { get; set; }

        internal B1EnablerLicense()
        {
            // Starting with an empty list lets Serialize run before any modules are set, which
            // gives an empty LicenseData element.
            this.LicensedApps = new List<InstalledModule>();
        }

        internal XDocument Serialize()
        {
            return new XDocument(new[] { new XElement("LicenseData", this.LicensedApps.Select(o => new XElement("Application", o.Name)).ToArray()) });
        }
    }
}
