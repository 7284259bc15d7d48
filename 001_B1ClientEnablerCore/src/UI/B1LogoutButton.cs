/*
 * Clears the user's session when clicked and sends the browser to a login page. base.OnClick runs
 * first, so Click handlers still see the session. With the SSOEnabled application flag set, the
 * button expires the SSO token cookie, clears the session and redirects to the SSO login URL.
 * Otherwise it clears the session and redirects to the configured LoginPageURI.
 */
using System;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.Configuration;
using B1ServerEnabler.Utils;
using System.Web;
namespace B1ClientEnabler.Core.UI
{
    [System.Web.UI.ToolboxData("<{0}:B1LogoutButton runat=server></{0}:B1LogoutButton>")]
    public class B1LogoutButton : LinkButton
    {
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            #region <SSO Configurations>

            // A missing SSOEnabled entry means disabled; a present entry must be a boxed bool.
            bool _ssoEnabled = HttpContext.Current.Application["SSOEnabled"] != null ? (bool)HttpContext.Current.Application["SSOEnabled"] : false;
            Page.Session["B1USERSESSIONDATA"] = null;

            //if single sign on enabled then do...

            if (_ssoEnabled)
            {
                string _tokenName = HttpContext.Current.Application["SSOTokenName"].ToString();

                string loginUrl = HttpContext.Current.Application["SSOLogin"].ToString();

                HttpCookie _cookie = null;

                if (!string.IsNullOrEmpty(_tokenName))
                {
                    // Sending a new cookie with the same name and an expiry a year in the past
                    // tells the browser to delete the stored token.
                    _cookie = new HttpCookie(_tokenName);
                }
                // If SSO is on but the token name is empty, there is no cookie and no redirect.
                // Only B1USERSESSIONDATA has been nulled, and the page continues.
                if (_cookie != null)
                {
                    _cookie.Expires = DateTime.Now.AddYears(-1);
                    Page.Response.Cookies.Add(_cookie);
                    Page.Session.Clear();
                    Page.Response.Redirect(SSOConstants.GetLoginUrl(this.Page.Request.IsSecureConnection,
                        this.Page.Request.Url.Host,this.Page.Request.Url.Port,loginUrl));
                }
            }
            else
            {
                Page.Session.Clear();
                //redirect to login url if SSO is not enabled
                B1ClientEnablerConfiguration b1ClientEnablerConfig = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
                Page.Response.Redirect(b1ClientEnablerConfig.LoginPageURI);
            }

            #endregion
        }
    }
}
