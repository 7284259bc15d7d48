/*
 * Shows full-screen toggle buttons to phone clients and keeps the chosen mode in Session under
 * CLIENT_FULL_SCREEN. A client counts as a phone when the touch flag held in Session is true and
 * the stored screen width is below 600. Each button handler flips the flag and redirects to the
 * same URL, so the page reloads in the new mode.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QueryPortalTool.content
{
    public class MobileFullScreen : System.Web.UI.UserControl
    {
        protected Button enable;
        protected Button disable;

        protected void Page_Load(object sender, EventArgs e)
        {
            // For clients that are not phones the control's visibility is left unchanged here.
            if (IsPhone())
            {
                this.Visible = true;
                ToggleButtonVisibility();
            }
        }

        protected void EnableFullScreen(object sender, EventArgs e)
        {
            IsFullScreen = true;
            ToggleButtonVisibility();
            // The redirect makes a fresh request that renders the new mode.
            Response.Redirect(Request.Url.AbsoluteUri);
        }

        protected void DisableFullScreen(object sender, EventArgs e)
        {
            IsFullScreen = false;
            ToggleButtonVisibility();
            Response.Redirect(Request.Url.AbsoluteUri);
        }

        private void ToggleButtonVisibility()
        {
            enable.Visible = !IsFullScreen.Value;
            disable.Visible = IsFullScreen.Value;
        }

        /// <summary>
        /// Reading the flag stores false first if it is absent, so a new session starts out of full
        /// screen.
        /// </summary>
        public bool? IsFullScreen
        {
            get
            {
                if (Session["CLIENT_FULL_SCREEN"] == null)
                {
                    Session["CLIENT_FULL_SCREEN"] = false;
                }
                return Session["CLIENT_FULL_SCREEN"] as bool?;
            }
            set
            {
                Session["CLIENT_FULL_SCREEN"] = value;
            }
        }

        private bool IsPhone()
        {
            if (Session["CLIENT_TOUCH_ENABLED"] != null)
            {
                if ((Session["CLIENT_TOUCH_ENABLED"] as bool?).Value)
                {
                    // For example, width 480 counts as a phone, while 600 or more does not.
                    if ((Session["CLIENT_SCREEN_WIDTH"] as int?).Value < 600)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
