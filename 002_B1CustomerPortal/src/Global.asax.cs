using System;
using System.Configuration;
using System.Reflection;
using System.Web;
using System.Web.Routing;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using B1CustomerPortal.objects;
using B1WebClientAPI.MVC;
using B1WebClientAPI.MVC.Models;
using log4net;
using Portals.Shared.Dashboard.BLL;
using welnoTra.BLL;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    /// <summary>
    /// The site's start (Global.asax): one enabler unit of work per session, the routes of the
    /// shared MVC controllers (012), and the portal, B2B and order pad settings the add-on stores
    /// in the enabler's portal config table (the U_zed_Config XML of rows ZCPCFG1, ZB2BCFG1,
    /// CPZORDERPAD, EPZORDERPAD), kept in application state (CUSTCONFIG, B2BCONFIG, CPZORDERPAD,
    /// EPZORDERPAD); Reset.axd clears them and loads them again.
    /// </summary>
    public class Global : HttpApplication
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string PORTAL_CONFIG_URI = "/udt/ZEDS_PORTAL_CONFIG/{0}.aspx";
        private const string PORTAL_CONFIG_KEY = "PORTAL_CONFIG_KEY";

        public static CustomerPortalConfig CustomerPortalConfig { get; set; }

        public static B2BConfig B2BConfig { get; set; }

        /// <summary>
        /// The customer portal's order pad (CPZORDERPAD).
        /// </summary>
        public static OrderPadConfig OrderPadConfig { get; set; }

        /// <summary>
        /// Whether the enabler's licence holds the B2B application.
        /// </summary>
        public static bool HasB2BLicense
        {
            get { return License.IsB2BLicensed(); }
        }

        /// <summary>
        /// appSettings B1WEBAPI2, false when unset.
        /// </summary>
        public static bool B1WebAPI2
        {
            get { return ConfigurationManager.AppSettings["B1WEBAPI2"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["B1WEBAPI2"]); }
        }

        protected void Application_Start(object sender, EventArgs e)
        {
            B1ClientRegistry.UOWManager = new SessionUOWManager();
            // B1Login sends it with every login so the enabler applies this portal's password rules.
            Application[PORTAL_CONFIG_KEY] = Z_PORTAL_CONFIG.CP_CONFIG_MENU_ENTRY;
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            LoadConfigOptions();
        }

        /// <summary>
        /// Takes each setting from application state, else from the enabler (and keeps it there);
        /// one the enabler cannot give is left at its defaults.
        /// </summary>
        public static void LoadConfigOptions()
        {
            CustomerPortalConfig = LoadConfig<CustomerPortalConfig>(BaseConfig<CustomerPortalConfig>.CUSTOMER_PORTAL_CONFIG, Z_PORTAL_CONFIG.CP_CONFIG_MENU_ENTRY);
            B2BConfig = LoadConfig<B2BConfig>(BaseConfig<B2BConfig>.B2B_CONFIG, Z_PORTAL_CONFIG.B2B_CONFIG_MENU_ENTRY);
            OrderPadConfig = LoadConfig<OrderPadConfig>(BaseConfig<OrderPadConfig>.CP_ORDERPAD_CONFIG, Z_PORTAL_CONFIG.CP_ORDERPAD_CONFIG);
            LoadConfig<OrderPadConfig>(BaseConfig<OrderPadConfig>.EP_ORDERPAD_CONFIG, Z_PORTAL_CONFIG.EP_ORDERPAD_CONFIG);
        }

        /// <summary>
        /// Loads the dashboards, widgets and layouts again.
        /// </summary>
        public static void InitializeDashboards()
        {
            DashboardManager.Initialized = false;
            DashboardManager.Initialize();
        }

        private static T LoadConfig<T>(string key, string row) where T : BaseConfig<T>, new()
        {
            HttpApplicationState application = HttpContext.Current.Application;
            T config = application[key] as T;
            if (config == null)
            {
                config = ReadConfig<T>(row);
                if (config == null)
                {
                    return new T();
                }
                application[key] = config;
            }
            return config;
        }

        private static T ReadConfig<T>(string key) where T : BaseConfig<T>
        {
            try
            {
                B1Data data = B1ClientRegistry.UOWManager.GetCurrentUOW(true).GetB1Data(string.Format(PORTAL_CONFIG_URI, key));
                if (data.Status == B1Status.OK)
                {
                    ZEDS_CPGLOBALCONFIG row = new ZEDS_CPGLOBALCONFIG();
                    row.LoadFromXML(data.PayloadXML);
                    if (!string.IsNullOrEmpty(row.zed_Config))
                    {
                        return BaseConfig<T>.Deserialize(row.zed_Config);
                    }
                }
                log.Warn("No portal settings " + key + " from the enabler: " + data.Status);
            }
            catch (Exception ex)
            {
                log.Error("Failed to read the portal settings " + key, ex);
            }
            return null;
        }
    }
}
