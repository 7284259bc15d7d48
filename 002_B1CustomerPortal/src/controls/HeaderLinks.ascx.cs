/*
 * Chooses the header's account links: all hidden under direct SSO login, otherwise change password
 * plus the logout control suited to a Web Forms or MVC page.
 */
using System;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System.Web.Mvc;

namespace B1CustomerPortal.controls
{
    public partial class HeaderLinks : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Exact, case-sensitive string match; any other value keeps the links.
            if(Global.CustomerPortalConfig.SSOConfig.DirectLogin == "true")
            {
                hlChangePassword.Visible = false;
                hlLogout.Visible = false;
                logoutBtn.Visible = false;
                return;
            }

            if (Page is B1BasePage)
            {
                logoutBtn.Visible = true;
                hlLogout.Visible = false;
            }
            else if (Page is ViewPage)
            {
                logoutBtn.Visible = false;
                hlLogout.Visible = true;
            }           

            hlChangePassword.Visible = true;         
        }
    }
}
