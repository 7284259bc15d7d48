using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using B1ExpensePortal.BLL.CCImport;
using B1ExpensePortal.BLL.GL;
using Portals.Shared.Dashboard.BLL;
using Portals.Shared.PushClient;
using QueryPortalTool.objects;
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;
using welnoTra.BLL;
using welnoTra.BLL.Objects;

namespace QueryPortalTool
{
    /// <summary>
    /// The query portal's application: registers the unit of work manager, routes, bundles and
    /// filters, reads the portal settings the add-on stores in the enabler's portal config table
    /// and puts them where the pages (Global.*) and the shared code (Application[...]) read them,
    /// and starts the push receiver and the report localizers.
    /// </summary>
    public class Global : HttpApplication
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The user table of the portals' settings; each portal's settings XML is the
        /// U_zed_Config of its row.
        /// </summary>
        private const string PORTAL_CONFIG_UDT = "ZEDS_PORTAL_CONFIG";
        private const string PORTAL_CONFIG_KEY = "PORTAL_CONFIG_KEY";

        /// <summary>
        /// The employee portal's settings; null until they are read (or when the enabler could not
        /// be reached).
        /// </summary>
        public static QueryPortalConfig QueryPortalConfig { get; set; }

        public static OrderPadConfig OrderPadConfig { get; set; }

        /// <summary>
        /// The ASP.NET theme of the pages (appSetting ActiveTheme); none when not set.
        /// </summary>
        public static string ActiveTheme { get; set; }

        public static GLDeterminationAPI GLAccountDeterminationAPI { get; private set; }

        protected void Application_Start(object sender, EventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();

            B1ClientRegistry.UOWManager = new SessionUOWManager();
            // B1Login sends it with every login so the enabler applies this portal's password rules.
            Application[PORTAL_CONFIG_KEY] = Z_PORTAL_CONFIG.CONFIG_MENU_ENTRY;
            ActiveTheme = ConfigurationManager.AppSettings["ActiveTheme"];

            AuthConfig.RegisterAuth();
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            BundleConfig.RegisterBundles(BundleTable.Bundles);

            Portals.Shared.ReportEnabler.objects.GridLocalizer.Activate();
            Portals.Shared.ReportEnabler.objects.EditorsLocalizer.Activate();
            Portals.Shared.ReportEnabler.objects.PivotLocalizer.Activate();

            LoadConfigOptions();

            B1ClientEnablerConfiguration enabler = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
            B1PushReceiver.InitializeConnection(enabler.EnablerHost, enabler.EnablerUserName, enabler.EnablerPassword, null);
        }

        /// <summary>
        /// Settings that could not be read at start (the enabler was not reachable) are read again
        /// on the next request.
        /// </summary>
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            if (QueryPortalConfig == null)
            {
                LoadConfigOptions();
            }
        }

        /// <summary>
        /// Keeps the failure for the error page (ErrorPage.aspx), which names an enabler that
        /// cannot be reached.
        /// </summary>
        protected void Application_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError();
            if (error != null)
            {
                log.Error("Unhandled error.", error);
                Application["WELNOTRA_ERR"] = error.GetBaseException();
            }
        }

        /// <summary>
        /// Reads the employee portal, order pad and B2B settings from the enabler. A portal whose
        /// settings the enabler does not give (none stored yet, or the reply is not OK) runs on the
        /// defaults, as the add-on's setup form starts from them; an enabler that cannot be reached
        /// leaves them unread and keeps the error for the error page.
        /// </summary>
        public static void LoadConfigOptions()
        {
            HttpApplicationState application = HttpContext.Current.Application;
            try
            {
                QueryPortalConfig = ReadConfig(Z_PORTAL_CONFIG.CONFIG_MENU_ENTRY, QueryPortalConfig.Deserialize) ?? new QueryPortalConfig();
                OrderPadConfig = ReadConfig(Z_PORTAL_CONFIG.EP_ORDERPAD_CONFIG, OrderPadConfig.Deserialize) ?? new OrderPadConfig();

                application[BaseConfig.EMPLOYEE_PORTAL_CONFIG] = QueryPortalConfig;
                application[BaseConfig.EP_ORDERPAD_CONFIG] = OrderPadConfig;
                application[BaseConfig.B2B_CONFIG] = ReadConfig(Z_PORTAL_CONFIG.B2B_CONFIG_MENU_ENTRY, B2BConfig.Deserialize);
            }
            catch (Exception ex)
            {
                log.Error("Failed to read the portal settings from the enabler.", ex);
                QueryPortalConfig = null;
                application["WELNOTRA_ERR"] = ex;
            }
        }

        /// <summary>
        /// The settings stored under the key, or null when the enabler gives none.
        /// </summary>
        private static T ReadConfig<T>(string key, Func<string, T> deserialize) where T : class
        {
            ClientUOW uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            B1Data reply = uow.GetB1Data(string.Format("/udt/{0}/{1}.aspx", PORTAL_CONFIG_UDT, key));
            if (reply.Status != B1Status.OK)
            {
                log.WarnFormat("The enabler gave no settings for {0} ({1}): {2}", key, reply.Status, reply.Status == B1Status.ERROR ? reply.ErrorXML : reply.PayloadXML);
                return null;
            }

            // A key with no row gives an empty UDTEntry.
            if (reply.GetXPathNodeFromPayload("/UDTEntry/*") == null)
            {
                return null;
            }
            Z_QPGLOBALCONFIG row = new Z_QPGLOBALCONFIG();
            row.LoadFromXML(reply.PayloadXML);
            return string.IsNullOrEmpty(row.zed_Config) ? null : deserialize(row.zed_Config);
        }

        public static void InitializeDashboards()
        {
            DashboardManager.Initialize();
        }

        public static void InitializeGLAccountDeterminationAPI()
        {
            GLDeterminationAPI api = new GLDeterminationAPI();
            api.Initialize();
            GLAccountDeterminationAPI = api;
        }

        public static void InitializeCreditCardImporterFactory()
        {
            CreditCardImportFactory.Initialize();
        }
    }
}
