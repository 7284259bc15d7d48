/*
 * Picks the landing content for the signed-in user and sends dashboard users on to the dashboard.
 * During Init the user's roles choose a user control by probing content/{role}.ascx files on disk,
 * falling back to content/default.ascx, and the breadcrumb is reset to a home entry at the
 * application root. During Load, a user who passes the dashboard data and role checks gets the
 * alternate breadcrumb home cookie. That user is redirected to ~/Dashboard/Index/ when the portal
 * configuration and its system currency are present; otherwise an alert names the missing setting.
 */
namespace QueryPortalTool
{
    using Portals.Shared.Dashboard.BLL;
    using Portals.Shared.Utility.Configuration;
    using B1ClientEnabler.Core.Data;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web.UI;
    using welnoTra.BLL.Objects;

    /// <summary>
    /// The default page class
    /// </summary>
    /// <seealso cref="BasePage" />
    public class _Default : BasePage
    {
        protected System.Web.UI.WebControls.Literal Literal1;
        protected B1ClientEnabler.Core.UI.B1Validator B1Validator1;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.WebControls.PlaceHolder cntHolder;

        /// <summary>
        /// The default content
        /// </summary>
        private static string DEF_CONTENT = "content/default.ascx";

        /// <summary>
        /// The role content
        /// </summary>
        private static string ROLE_CONTENT = "content/{0}.ascx";

        /// <summary>
        /// Logger instance
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Init" /> event to initialize the page.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        protected void Page_Init(object sender, EventArgs e)
        {
            B1AuthenticationResultData AuthData = B1AuthenticationResultData.CurrentAuthenticationResultData;
            // The control is added during Init so it joins the page lifecycle early enough for
            // view state and postback events; CurrentAuthenticationResultData must be set for this
            // request.
            Control loadControl = Page.LoadControl(LoadLandingPage(AuthData.Roles));

            this.cntHolder.Controls.Add(loadControl);

            BreadcrumbPageTitle = Resources.AppStrings.BreadcrumbHome;

            BreadcrumbUrl = string.Format("{0}://{1}{2}/", Request.Url.Scheme, Request.Url.Authority, Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath);

            BreadcrumbReset = true;
        }

        /// <summary>
        /// Loads the landing page.
        /// </summary>
        /// <param name="roles">The roles.</param>
        /// <returns>System.String.</returns>
        private string LoadLandingPage(string[] roles)
        {
            string control = string.Empty;

            // An empty roles array, or one whose first entry is empty, goes straight to the
            // default content; only the first entry is tested for emptiness.
            if (roles.Length > 0 && roles[0].Length > 0)
            {
                foreach(string role in roles)
                {
                    // Roles are tried in array order and the first one with an existing control
                    // file wins; for roles [" Sales ", "Admin"] the probes are content/Sales.ascx
                    // and then content/Admin.ascx.
                    control = string.Format(ROLE_CONTENT, role.Trim());

                    if (File.Exists(Server.MapPath(control)))
                    {
                        return control;
                    }
                }
            }

            // Reached when no role maps to an existing file.
            return DEF_CONTENT;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event to initialize the page.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserHasDashboard())
            {
                Portals.Shared.Breadcrumbs.Services.BreadcrumbHelper breadcrumbHelper = new Portals.Shared.Breadcrumbs.Services.BreadcrumbHelper();

                // The cookie is created once and left as it is on later visits.
                if (!breadcrumbHelper.DoesAlternateBreadcrumbHomeCookieExist())
                {
                    breadcrumbHelper.CreateAlternateBreadcrumbHomeCookie();
                }
                IPortalConfig portalConfig = ConfigUtility.GetPortalConfigFromContext();

                string PortalConfigErrorMsg = string.Empty;

                // A missing configuration takes priority, so its message is shown and the currency
                // check is not reached.
                if (portalConfig == null)
                {
                    PortalConfigErrorMsg = Resources.AppStrings.PortalConfigValidMsg;
                }
                else if (portalConfig.SystemCurrency == null)
                {
                    PortalConfigErrorMsg = Resources.AppStrings.PortalConfigSysCurrencyValidMsg;
                }

                if (!string.IsNullOrEmpty(PortalConfigErrorMsg))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + PortalConfigErrorMsg + "')", true);
                }

                // Redirect and alert are exclusive, since the redirect happens only when neither
                // error message was set. Passing false keeps the current response from being
                // ended, so the rest of the page lifecycle still runs.
                if ((portalConfig != null) && (portalConfig.SystemCurrency != null))
                {
                    
                    Response.Redirect("~/Dashboard/Index/", false);
                }
            }
        }

        /// <summary>
        /// Checks if the user has Dashboard roles
        /// </summary>
        /// <returns></returns>
        protected bool UserHasDashboardRole()
        {
            // A user qualifies only when at least one of their roles is listed in
            // DashboardManager.DashboardRoles and at least one is literally Dashboard or Dashboard
            // Admin; with Dashboard configured, roles [Sales, Dashboard] return true, while
            // [Sales] alone returns false at the first check.
            B1AuthenticationResultData AuthData = B1ClientEnabler.Core.Data.B1AuthenticationResultData.CurrentAuthenticationResultData;

            DashboardRole dashboardRole = new DashboardRole
            {
                UserRole = "Dashboard"
            };

            DashboardRole dashboardAdminRole = new DashboardRole
            {
                UserRole = "Dashboard Admin"
            };

            List<DashboardRole> rolesThatEnableDashboard = new List<DashboardRole>() { dashboardRole, dashboardAdminRole };

            //Matching users roles with roles that can access the Dashboard
            var roles = DashboardManager.DashboardRoles.Where(x => AuthData.Roles.Contains(x.UserRole));

            //If no roles match, return false
            if (roles == null || roles.Count() == 0 || !AuthData.Roles.Any((x) => roles.Any(y => y.UserRole == x)))
            {
                return false;
            }

            //Check if the user role has permission to access the Dashboard, else return false
            if (!AuthData.Roles.Any((x) => rolesThatEnableDashboard.Any(y => y.UserRole == x)))
            {
                return false;
            }

            //Otherwise return true
            return true;
        }

        /// <summary>
        /// Checks whether a dashboard is available to the current user
        /// </summary>
        [DashboardAuthorize]
        private bool UserHasDashboard()
        {
            // The conditions short-circuit left to right, so the role check runs only once
            // dashboards, roles and widgets are non-empty; the layouts collection need only exist
            // and may be empty.
            if (DashboardManager.Dashboards != null && DashboardManager.Dashboards.Count > 0 &&
                DashboardManager.DashboardRoles != null && DashboardManager.DashboardRoles.Count > 0 &&
                DashboardManager.DashboardLayouts != null && DashboardManager.Widgets != null &&
                DashboardManager.Widgets.Count > 0 && UserHasDashboardRole())
            {
                // When there is no layout for either the user's name or the Default key, this is
                // only logged and the method still returns true.
                if (DashboardManager.DashboardLayouts.Count == 0 || (!DashboardManager.DashboardLayouts.ContainsKey(B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName) && !DashboardManager.DashboardLayouts.ContainsKey("Default")))
                {
                    log.Debug($"No dashboard layouts available for user '{B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName}'. A global default layout may be set by a user with Dashboard Admin role. ");
                }
                return true;
            }
            return false;
        }
    }
}
