using System.Collections.Generic;
using B1ClientEnabler.Core.Data;

namespace B1WebClientAPI.MVC.Models
{
    /// <summary>
    /// Whether the enabler's licence (/license/welnotra.aspx, B1LicenseResultData) holds an
    /// application: the portals' application codes as the pages test them (ZPORC, ZPORCO, ZQP,
    /// V33.TM). Nothing in the suite names the B2B code; ZB2B is refused unless the enabler
    /// reports it.
    /// </summary>
    public static class License
    {
        public const string CUSTOMER_PORTAL = "ZPORC";
        public const string ORDER_PAD = "ZPORCO";
        public const string EMPLOYEE_PORTAL = "ZQP";
        public const string TIME_MATERIAL = "V33.TM";
        public const string B2B = "ZB2B";

        public static bool IsCustomerPortalLicensed()
        {
            return IsLicensed(CUSTOMER_PORTAL);
        }

        public static bool IsOrderPadLicensed()
        {
            return IsLicensed(ORDER_PAD);
        }

        public static bool IsEmployeePortalLicensed()
        {
            return IsLicensed(EMPLOYEE_PORTAL);
        }

        public static bool IsTimeMaterialLicensed()
        {
            return IsLicensed(TIME_MATERIAL);
        }

        public static bool IsB2BLicensed()
        {
            return IsLicensed(B2B);
        }

        private static bool IsLicensed(string application)
        {
            List<string> applications = B1LicenseResultData.GetLicenseInformation();
            return applications != null && applications.Contains(application);
        }
    }
}
