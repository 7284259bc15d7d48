using System.Web;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Utility.Configuration
{
    /// <summary>
    /// The settings a site's start puts into application state (QPWEBCONFIG, CUSTCONFIG,
    /// VPWEBCONFIG, B2BCONFIG, EPZORDERPAD, CPZORDERPAD); null where the site has none.
    /// </summary>
    public class ConfigUtility
    {
        public static IPortalConfig GetPortalConfigFromContext()
        {
            var application = HttpContext.Current.Application;
            return (application[BaseConfig.EMPLOYEE_PORTAL_CONFIG] as IPortalConfig)
                ?? (application[BaseConfig.CUSTOMER_PORTAL_CONFIG] as IPortalConfig)
                ?? (application[BaseConfig.VENDOR_PORTAL_CONFIG] as IPortalConfig);
        }

        public static B2BConfig B2BConfig
        {
            get { return HttpContext.Current.Application[BaseConfig.B2B_CONFIG] as B2BConfig; }
        }

        /// <summary>
        /// The customer portal's order pad settings in the customer portal, the employee portal's
        /// elsewhere.
        /// </summary>
        public static OrderPadConfig OrderPadConfig
        {
            get
            {
                var key = PortalUtility.Environment == PortalType.CUSTOMER ? BaseConfig.CP_ORDERPAD_CONFIG : BaseConfig.EP_ORDERPAD_CONFIG;
                return HttpContext.Current.Application[key] as OrderPadConfig;
            }
        }
    }
}
