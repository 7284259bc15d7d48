using System;

using System.Web;

using Portals.Shared.ReportEnabler.Configuration;


namespace Portals.Shared.ReportEnabler
{
    /// <summary>
    /// Base page for the portal: applies the configured theme, marks timed-out sessions and picks
    /// the master page before the page is built.
    /// </summary>
    public class BasePage : Portals.Shared.Breadcrumbs.BasePageBreadcrumb
    {
        /// <summary>
        /// Theme and MasterPageFile can only be set during PreInit; setting them later throws.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            this.Theme = Config.Instance.ActiveTheme;

            // A new session whose request still carries a session cookie means the previous
            // session expired.
            if (this.Session.IsNewSession)
            {
                //only for browser session timeout checking, we need to get the cookie from request to check the ASPSessionID
                string cookie = HttpContext.Current.Request.Headers["Cookie"];
                if ((null != cookie) && (cookie.IndexOf("ASP.NET_SessionId") > -1))
                {

                    //cookie available, set session timed out flag
                    this.Page.Session.Add("ZED_TIMEOUT", true);
                }
            }

            if (Session["CLIENT_TOUCH_ENABLED"] != null)
            {
                // Assumes CLIENT_SCREEN_WIDTH is stored whenever touch is flagged; a missing width
                // makes .Value throw.
                if ((Session["CLIENT_TOUCH_ENABLED"] as bool?).Value)
                {
                    if ((Session["CLIENT_SCREEN_WIDTH"] as int?).Value < 600)
                    {
                        if (Session["CLIENT_FULL_SCREEN"] != null)
                        {
                            if ((Session["CLIENT_FULL_SCREEN"] as bool?).Value)
                            {
                                //the client is in mobile mode, full screen.
                                this.MasterPageFile = "~/QueryPortalToolMobile.Master";
                            }
                            else this.MasterPageFile = "~/QueryPortalTool.Master"; //use normal
                        }
                        else this.MasterPageFile = "~/QueryPortalTool.Master"; //use normal
                    }
                }
            }


            // Forces uplevel rendering regardless of browser detection.
            this.Page.ClientTarget = "uplevel";

        }
    }
}
