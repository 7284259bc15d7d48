using System;

using System.Web.UI;
using System.Web.UI.WebControls;

using B1ClientEnabler.Core.Data;


namespace EmpLogin
{
    /// <summary>
    /// Sends employees to RedirectURL, and ends impersonating sessions that a newer login of the
    /// same employee has displaced.
    /// </summary>
    public class EmpRedirector : WebControl
    {
        public string RedirectURL { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Redirect(url) ends the response by default, so the return only guards against code
            // after it.
            if (IsEmployeeUser((B1AuthenticationResultData)Page.Session["B1USERSESSIONDATA"]))
            {
                Page.Response.Redirect(RedirectURL);
                return;
            }

            // a hybrid user may be running in a session, but logged in
            // already as employee - let's check to see if this current
            // session sis still active as in there is not another login
            // of the same employee email
            B1AuthenticationResultData currentUser = (B1AuthenticationResultData)Page.Session["IMPERSONATEB1USERSESSIONDATA"];
            if (currentUser != null)
            {
                bool sessionStillActive = EmpSessionManager.GetSessionManager().ProcessSession(currentUser, Page.Session.SessionID);

                if (!sessionStillActive)
                {
                    // Abandon keeps the SessionID readable for the rest of this request, so the
                    // removal below still finds the record.
                    Page.Session.Abandon();
                    EmpSessionManager.GetSessionManager().RemoveSession(Page.Session.SessionID);
                    Page.Response.Redirect(RedirectURL);
                }
            }
        }


        /// <summary>
        /// An employee is a logged-in user with no business partner type; null or a non-empty type
        /// means not an employee.
        /// </summary>
        private static bool IsEmployeeUser(B1AuthenticationResultData currentUser)
        {
            bool isEmployee = true;
            if (currentUser == null)
            {
                isEmployee = false;
            }
            else if (!string.IsNullOrEmpty(currentUser.B1BusinessPartnerType))
            {
                isEmployee = false;
            }

            return isEmployee;
        }
    }
}
