/*
 * Extends the standard login status control so that logging out first removes the
 * B1USERSESSIONDATA session entry and then runs the base logging-out handling; the load and
 * logged-out overrides only call the base class.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace B1ClientEnabler.Core.UI
{
    public class B1LogInStatus : LoginStatus
    {
        public B1LogInStatus()
        {
        }


        protected override void OnLoggingOut(LoginCancelEventArgs e)
        {
            if (Page.Session["B1USERSESSIONDATA"] != null)
            {
                Page.Session.Remove("B1USERSESSIONDATA");
            }
            
            base.OnLoggingOut(e);
        }

        protected override void OnLoad(EventArgs e)
        {            
            base.OnLoad(e);
        }

        protected override void OnLoggedOut(EventArgs e)
        {
            base.OnLoggedOut(e);
        }
    }
}
