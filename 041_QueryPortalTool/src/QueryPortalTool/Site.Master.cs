/*
 * Master page that sets header binding, user details, footer links and theme branding for every
 * page that uses it. Init data-binds the page header. On the first request, Load shows the display
 * name and the logout button only when authentication data exists. On every request, it hides the
 * footer when no portal configuration exists, otherwise sets the forgot-password link from
 * configuration, and then picks one of three branding sets.
 */
using B1ClientEnabler.Core.Data;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using welnoTra.BLL.Objects;
using Portals.Shared.Utility.Configuration;

namespace QueryPortalTool
{
    public class QueryPortalLogin : System.Web.UI.MasterPage
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected Panel jaltetoCSS;
        protected Panel v33JalteToCss;
        protected ContentPlaceHolder head;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Literal ltlEmployeePortal;
        protected Panel defaultLogo;
        protected Panel v33Logo;
        protected Panel jaltetoLogo;
        protected Literal lblWelcome;
        protected ContentPlaceHolder MainContent;
        protected System.Web.UI.HtmlControls.HtmlGenericControl footer;
        protected HyperLink forgotLink;
        protected Literal Literal2;
        protected Literal ltlAllRightsReserved;
        protected Label lblPackerName;
        protected Label lblLogInDate;
        protected B1ClientEnabler.Core.UI.B1LogoutButton logoutBtn;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Data-binding the header evaluates the binding expressions in the head, which
            // otherwise render empty; it runs after base.OnInit.
            this.Page.Header.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                B1AuthenticationResultData AuthData = B1AuthenticationResultData.CurrentAuthenticationResultData;

                // A null result means no signed-in user, so there is no name to show and no logout
                // button.
                if (AuthData == null)
                {
                    this.logoutBtn.Visible = false;
                }
                else
                {
                    this.lblPackerName.Text = AuthData.B1WebDisplayName; 
                    this.logoutBtn.Visible = true;
                }
            }

            // A missing configuration hides the whole footer, so forgotLink keeps its earlier
            // visibility in that case.
            if (Global.QueryPortalConfig == null)
            {
                footer.Visible = false;
            }
            else
            {
                forgotLink.Visible = Global.QueryPortalConfig.ForgotPassword;
            }

            // Show branding for Login
            ShowLoginBranding(); 
        }

        /// <summary>
        /// Configures the client side look of the login page 
        /// </summary>
        private void ShowLoginBranding()
        {
            // Every branch sets all five panels, so exactly one logo is visible. JalteToTheme
            // takes precedence over IsJalteTo, and a null configuration or both flags false
            // selects the default logo.
            if (Global.QueryPortalConfig != null && Global.QueryPortalConfig.JalteToTheme)
            {
                // Branding for JalteTo 
                jaltetoCSS.Visible = true;
                jaltetoLogo.Visible = true;

                v33Logo.Visible = false;
                v33JalteToCss.Visible = false;
                defaultLogo.Visible = false;               
            }
            else if (Global.QueryPortalConfig != null && !Global.QueryPortalConfig.JalteToTheme && Global.QueryPortalConfig.IsJalteTo)
            {
                // Branding for evbera Portals while JalteTo is not ready
                jaltetoCSS.Visible = false;
                jaltetoLogo.Visible = false;

                v33Logo.Visible = true;
                v33JalteToCss.Visible = true;
                defaultLogo.Visible = false;
            }
            else
            {
                // Branding for all EVBERA

                jaltetoCSS.Visible = false;
                jaltetoLogo.Visible = false;

                v33Logo.Visible = false;
                v33JalteToCss.Visible = false;
                defaultLogo.Visible = true;
            }
        }

        public string WebRoot
        {
            get
            {
                // Empty string at the site root, otherwise the virtual path.
                return Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath;
            }
        }
    }
}
