/*
 * Fills in the shared page chrome for every page that uses this master. OnInit works out the
 * application root first, and Page_Load later uses it to build plugin script paths. On the first
 * load only, Page_Load reads the current authentication data to choose between the logout button
 * and the logout link and to set the display name. On that load it also writes header and footer
 * plugin scripts into two literals. On every request it then sets link visibility from user roles
 * and configuration flags, picks the branding, toggles the scheduler panels and sets the logout
 * URL.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Portals.Shared.Utility;
using Portals.Shared;
using System.Web.UI.HtmlControls;
using Portals.Shared.Locale;
using QueryPortalTool.objects;

namespace QueryPortalTool
{
    public partial class QueryPortalToolMaster : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Assigned only inside the first-load branch of Page_Load, so on a postback this field
        /// stays null for the new page instance.
        /// </summary>
        B1ClientEnabler.Core.Data.B1AuthenticationResultData currentUser;
        /// <summary>
        /// Maps a root application "/" to empty so that appending "/assets/..." never yields
        /// "//assets"; an app at "/portal" gives "/portal/assets/...".
        /// </summary>
        private string _webRoot = String.Empty;

        protected void Page_PageInit(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Evaluates the head's data-binding expressions during init, before Page_Load runs.
            Page.Header.DataBind();

            _webRoot = Request.ApplicationPath == "/" ? String.Empty : Request.ApplicationPath;
        }

        /// <summary>
        /// Uses the same rule as _webRoot but is worked out on every read, so it also works before
        /// OnInit has set the field.
        /// </summary>
        public string WebRoot
        {
            get
            {
                if (Request.ApplicationPath == "/")
                {
                    return "";
                }
                else
                {
                    return Request.ApplicationPath;
                }
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks the labels and plugin literals are not rebuilt here, but the link,
            // branding and panel settings below still run.
            if (!IsPostBack)
            {

                currentUser = B1ClientEnabler.Core.Data.B1AuthenticationResultData.CurrentAuthenticationResultData;
                if (currentUser == null)
                {
                    // For an anonymous visitor only the logout button is hidden; the name and date
                    // labels keep their markup text.
                    logoutBtn.Visible = false;

                }
                else if (Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("orderpad/create")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("orderpad/summary")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("orderpad/update")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("/order")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("/quote")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("/obeerorder")
                || Request.CurrentExecutionFilePath.ToLowerInvariant().Contains("/dashboard")
                    )
                { //hiding logout for orderpad10

                    // Paths are lowercased before matching, so "/OrderPad/Create.aspx" matches
                    // "orderpad/create"; on these pages the hlLogout link replaces the button and
                    // no login date is shown.
                    logoutBtn.Visible = false;
                    lblPackerName.Text = currentUser.B1WebDisplayName;
                    hlLogout.Visible = true;
                }
                else
                { 
                    lblPackerName.Text = currentUser.B1WebDisplayName;
                    try
                    {
                        // Only a FormatException is swallowed, and the date label then keeps its
                        // markup text.
                        lblLogInDate.Text = Convert.ToDateTime(currentUser.AuthUTCTime).ToLocalTime().ToString();
                    }
                    catch (FormatException)
                    {
                    }
                    logoutBtn.Visible = true;
                } 
                // When no plugins are configured, both snippet literals keep their markup content.
                var plugins = Global.QueryPortalConfig.PluginConfig.Plugins;
                if (plugins != null) {
                    string script = String.Empty;
                    StringBuilder sbHeader = new StringBuilder();
                    StringBuilder sbFooter = new StringBuilder();
                    foreach (var plugin in plugins)
                    {
                        // A snippet that already holds a closing script tag is emitted as is;
                        // otherwise a tag loads a per-plugin file, e.g. id 7 under "/portal" gives
                        // "/portal/assets/js/userscrtipts/plugin_7.js".
                        if (!plugin.Snippet.Contains("</script>"))
                        {
                            var scriptLoc = _webRoot + "/assets/js/userscrtipts/" + Server.UrlEncode("plugin_" + plugin.PluginId) + ".js";
                            script = "<script id='plugin_" + plugin.PluginId + "' src='" + scriptLoc + "'></script>";
                        }
                        else
                        {
                            script = plugin.Snippet;
                        }
                        // Placement is compared case-insensitively; inactive plugins and any other
                        // placement value are dropped even though their tag was built.
                        if (plugin.Active && plugin.HeaderOrFooter.ToLower() == "header")
                        {
                            sbHeader.Append(script);
                        }
                        else if (plugin.Active && plugin.HeaderOrFooter.ToLower() == "footer")
                        {
                            sbFooter.Append(script);
                        }
                    }
                    // Tags are joined in configuration order with no separator.
                    this.litSnippetHdr.Text = sbHeader.ToString();
                    this.litSnippetFtr.Text = sbFooter.ToString();
                }

            }
            // These run on postbacks too, so role- and config-driven visibility is applied again
            // on each request.
            ShowAddOnLinks();
            ShowBranding();
            EnableBrutos();
            hlLogout.NavigateUrl = SSOHelper.GetLogoutUrl();
        }
        private void ShowBranding()
        {


            // Both branches set every logo control and the extra stylesheet, so nothing depends on
            // the markup defaults.
            if (Global.QueryPortalConfig.IsJalteTo)
            {
                v33Logo.Visible = true;
                v33JalteToCss.Visible = true;
                v33Logo2.Visible = true;

                defaultLogo.Visible = false;
                defaultLogo2.Visible = false;
            }
            else
            {
                v33Logo.Visible = false;
                v33JalteToCss.Visible = false;
                v33Logo2.Visible = false;

                defaultLogo.Visible = true;
                defaultLogo2.Visible = true;
            }

        }

        private void EnableBrutos()
        {
            // The panels need both the config flag and the "Brutos Scheduler" role.
            if (Global.QueryPortalConfig.EnableBrutos && PortalUtility.HasUserRole("Brutos Scheduler"))
            {
                B1SecurityPanelScheSide.Visible = true;
                B1SecurityPanelScheTop.Visible = true;
            }
            else
            {
                B1SecurityPanelScheSide.Visible = false;
                B1SecurityPanelScheTop.Visible = false;
            }
        }

        private void ShowAddOnLinks()
        {
            // Any one of the three sales roles enables the lead, customer-select and order links;
            // the role checks stop at the first match.
            bool hasRole = PortalUtility.HasUserRole("Sales User") || PortalUtility.HasUserRole("Sales Manager") || PortalUtility.HasUserRole("Sales Exec");
            //Leads
            if (hlNewLead != null && hlCustomerSelect != null)
            {
                hlNewLead.Visible = hasRole;
                hlCustomerSelect.Visible = hasRole;
                // Light header
                h2NewLead.Visible = hasRole;
                h2CustomerSelect.Visible = hasRole;

                // Top Header
                hlNewLeadT.Visible = hasRole;
                hlCustomerSelectT.Visible = hasRole;
            }
            //Order Pad
            if (hlOrderPad != null && hlQuotePad != null && h2OrderPad != null && h2QuotePad != null)
            {
                // When neither orders nor quotes may be created, the order and quote links keep
                // their markup visibility and targets.
                if (Global.OrderPadConfig.AllowCreatingOrders || Global.OrderPadConfig.AllowCreatingQuotes)
                {
                    // In JalteTo mode the entries open the customer selector with the jalteto
                    // keys; the top-header order and quote links keep their markup targets.
                    if (Global.QueryPortalConfig.IsJalteTo)
                    {
                        hlOrderPad.NavigateUrl = "javascript:loadCustomerSelector('jalteto_order')";
                        hlQuotePad.NavigateUrl = "javascript:loadCustomerSelector('jalteto_quote')";
                        h2OrderPad.NavigateUrl = "javascript:loadCustomerSelector('jalteto_order')";
                        h2QuotePad.NavigateUrl = "javascript:loadCustomerSelector('jalteto_quote')";

                        // Only sales users get the order links, and only when orders are allowed;
                        // the quote links are hidden in all three headers, and without a sales
                        // role visibility is left as declared.
                        if(hasRole){
                        hlOrderPad.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        hlJalteToOrder.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        hlQuotePad.Visible = false;

                        hlOrderPadT.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        hlJalteToOrderT.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        hlQuotePadT.Visible = false;
                        
                        // Light header
                        h2OrderPad.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        h2JalteToOrder.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                        h2QuotePad.Visible = false;
                    }
                    }
                    else
                    {
                        // Targets are rewritten only for OrderPad10; otherwise the links keep
                        // their markup targets.
                        if (Global.OrderPadConfig.UseOrderPad10)
                        {
                            hlOrderPad.NavigateUrl = "javascript:loadCustomerSelector('orderpad10')";
                            hlQuotePad.NavigateUrl = "javascript:loadCustomerSelector('quotepad10')";
                            hlOrderPadT.NavigateUrl = "javascript:loadCustomerSelector('orderpad10')";
                            hlQuotePadT.NavigateUrl = "javascript:loadCustomerSelector('quotepad10')";
                            // Light Header
                            h2OrderPad.NavigateUrl = "javascript:loadCustomerSelector('orderpad10')";
                            h2QuotePad.NavigateUrl = "javascript:loadCustomerSelector('quotepad10')";
                        }
                        // E.g. orders allowed, quotes not, and a sales user: the order links show
                        // and the quote links hide in all three headers.
                        if (hasRole)
                        {
                            hlOrderPad.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                            hlQuotePad.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                            // Top Header
                            hlOrderPadT.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                            hlQuotePadT.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                            // Light header
                            h2OrderPad.Visible = Global.OrderPadConfig.AllowCreatingOrders;
                            h2QuotePad.Visible = Global.OrderPadConfig.AllowCreatingQuotes;
                        }
                    }
                    // Runs after the role-based settings and replaces them for these two lead
                    // links, so a user with no sales role still sees them while DisableLead is
                    // false.
                    hlNewLeadT.Visible = !Global.QueryPortalConfig.DisableLead;
                    // Light header
                    h2NewLead.Visible = !Global.QueryPortalConfig.DisableLead;
                }
            }
            //Delivery
            if (hlDelivery != null)
            {
                // Each delivery link needs signature capture enabled and the "Delivery" role; the
                // role is checked again for each link.
                hlDelivery.Visible = Global.QueryPortalConfig.EnableSignatureCapture && PortalUtility.HasUserRole("Delivery");
                hlDeliveryT.Visible = Global.QueryPortalConfig.EnableSignatureCapture && PortalUtility.HasUserRole("Delivery");
                h2Delivery.Visible = Global.QueryPortalConfig.EnableSignatureCapture && PortalUtility.HasUserRole("Delivery");
            }

            if (hldashboard != null) {
                // The dashboard role is read once and used for both links.
                var hasDashboardRole = PortalUtility.HasDashboardRole();
                hldashboard.Visible = hasDashboardRole;
                h2dashboard.Visible = hasDashboardRole;        
            }
        }
    }
}
