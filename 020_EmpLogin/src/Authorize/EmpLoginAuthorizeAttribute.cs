/*
 * Guards MVC actions for employee users. The effective user is the impersonated identity if one is
 * stored in session, otherwise the logged-in one. Each check first asks the shared session manager
 * whether a later login of the same user name has superseded this session. It then rejects
 * business partners and applies the attribute's role list. Failed checks give AJAX callers a 401
 * and redirect everyone else to the login page.
 */
using EmpLogin;
using System.Web;
using System.Web.Mvc;
using B1ClientEnabler.Core.Data;
using System.Linq;
using System.Web.UI.WebControls;
using System;
using System.Web.Routing;

namespace EmpLogin.Authorize
{
    public class EmpLoginAuthorizeAttribute : AuthorizeAttribute
    {
        public const string IMPERSONATION_SESSION_KEY = "IMPERSONATEB1USERSESSIONDATA";

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            B1AuthenticationResultData originalUser = httpContext.Session["B1USERSESSIONDATA"] as B1AuthenticationResultData;
            // Impersonation data wins over the original login, so session tracking and role checks
            // apply to the impersonated identity.
            B1AuthenticationResultData currentUser = httpContext.Session[IMPERSONATION_SESSION_KEY] as B1AuthenticationResultData ?? originalUser;

            if (currentUser == null)
            {
                return false;
            }

            // a hybrid user may be running in a session, but logged in
            // already as employee - let's check to see if this current
            // session sis still active as in there is not another login
            // of the same employee email
            bool sessionStillActive = EmpSessionManager.GetSessionManager().ProcessSession(currentUser, httpContext.Session.SessionID);
            if (!sessionStillActive)
            {
                httpContext.Session.Abandon();
                // The tracking entry is dropped as well, so if this session ID comes back it is
                // registered as a new session instead of being rejected again.
                EmpSessionManager.GetSessionManager().RemoveSession(httpContext.Session.SessionID);
                return false;
            }

            return this.Authorize(currentUser);
        }

        private bool Authorize(B1AuthenticationResultData authData)
        {
            if (authData == null)
            {
                return false;
            }
            // Any non-empty business partner type denies access, whatever roles the user holds.
            if (!string.IsNullOrEmpty(authData.B1BusinessPartnerType))
            {
                return false;
            }
            return HasAppropriateRole(authData);
        }

        private bool HasAppropriateRole(B1AuthenticationResultData authData)
        {
            // With no Roles on the attribute, any employee passes. Otherwise, for example, "Admin,
            // Sales" becomes {"Admin","Sales"} after trimming, and one case-sensitive match in the
            // user's roles grants access.
            if (string.IsNullOrWhiteSpace(Roles))
            {
                return true;
            }

            if (authData.Roles == null || authData.Roles.Length == 0)
            {
                return false;
            }

            //one role in common will result in a count > 0
            return Roles.Split(',').Select(r => r.Trim()).Intersect(authData.Roles).Count() > 0;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            if (filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.Result = new HttpStatusCodeResult(401, "Unauthorized");
            }
            else
            {
                // Non-AJAX requests go to Page/Login and carry the current path and query as
                // ReturnUrl.
                filterContext.Result = new RedirectToRouteResult(
                    new RouteValueDictionary
                {
                    { "action", "Login" },
                    { "controller", "Page" },
                    { "ReturnUrl", filterContext.HttpContext.Request.Url.PathAndQuery }
                });
            }
        }
    }
}
