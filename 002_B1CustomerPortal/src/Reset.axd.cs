/*
 * An HTTP handler that clears the portal's cached configuration and rebuilds it within one
 * request. ProcessRequest nulls the static config properties on Global and their application-state
 * entries. It then asks this application's own Reset/ResetFieldManager endpoint over HTTP to reset
 * its field manager, reinitializes additional expenses, and reloads config options and dashboards.
 * Finally it redirects the caller to the index page.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using EmpLogin;

namespace B1CustomerPortal
{
    /// <summary>
    /// Resets customer portal config in the event of permissions changes
    /// </summary>
    public class ResetConfig : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Resets portal config
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            Global.CustomerPortalConfig = null;
            Global.B2BConfig = null;
            Global.OrderPadConfig = null;
            context.Application["CUSTCONFIG"] = null;
            context.Application["B2BCONFIG"] = null;
            context.Application["CPZORDERPAD"] = null;
            context.Application["EPZORDERPAD"] = null;
            ResetOrderPadFieldManager(context);
            Expenses.AdditionalExpenseManager.Initialize();
            Global.LoadConfigOptions();
            Global.InitializeDashboards();

            context.Response.Redirect("~/index.aspx");
        }

        private void ResetOrderPadFieldManager(HttpContext context)
        {
            using (var client = new HttpClient())
            {
                var baseUrl = context.Request.Url.Scheme + "://" + context.Request.Url.Authority + context.Request.ApplicationPath.TrimEnd('/') + "/";
                client.BaseAddress = new Uri(baseUrl);                
                // Blocks until the GET completes and disposes the response without reading it, so
                // the endpoint's status and body are ignored and only a transport failure throws.
                using (var response = client.GetAsync("Reset/ResetFieldManager").GetAwaiter().GetResult()) { }                
            }
        }


        /// <summary>
        /// Makes the handler non-reusable so that the config can be reset.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
