/*
 * Fetches license data once per application and caches it in ASP.NET application state under
 * ZED_LICENSE. GetLicenseInformation returns the cached list of application names. On first use it
 * instead requests the license path through the current unit of work, parses the reply and stores
 * it.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml.Linq;

namespace B1ClientEnabler.Core.Data
{
    public class B1LicenseResultData : B1Data
    {
        public const string ZED_LICENSE = "ZSUITE_LIC";
        private const string B1WEBAPI_LICENSE = "/license/welnotra.aspx";

        public static B1LicenseResultData CurrentB1LicenseResultData
        {
            get
            {
                return (B1LicenseResultData)HttpContext.Current.Application[ZED_LICENSE];
            }
        }

        public List<string> Applications { get; private set; }



        public B1LicenseResultData()
        {
        }

        /// <summary>
        /// Order matters: Applications is filled before the object is added to application state,
        /// so later readers going through CurrentB1LicenseResultData see the parsed list.
        /// </summary>
        public static List<string> GetLicenseInformation()
        {
            if (CurrentB1LicenseResultData != null)
            {
                return CurrentB1LicenseResultData.Applications;
            }
            else if (B1ClientRegistry.UOWManager != null)
            {
                B1LicenseResultData licenseData = (B1LicenseResultData)B1ClientRegistry.UOWManager.GetCurrentUOW(true).GetB1Data(B1WEBAPI_LICENSE, true);
                licenseData.Applications = licenseData.ParseApplications();
                HttpContext.Current.Application.Add(ZED_LICENSE, licenseData);
            }
            return CurrentB1LicenseResultData.Applications;
        }

        private List<string> ParseApplications()
        {
            List<string> applications = new List<string>();
            XDocument document = XDocument.Parse(PayloadXML);
            // Descendants matches Application elements at any depth that have no namespace; each
            // element's text becomes one entry.
            foreach (XElement element in document.Descendants("Application"))
            {
                applications.Add(element.Value);
            }
            return applications;
        }


    }
}
