/*
 * Decides whether an MVC request may proceed from the B1AuthenticationResultData stored in
 * session, and redirects requests it refuses. AuthorizeCore first copies the query-portal and
 * customer-portal configs from application state into instance fields, then checks the session
 * entry and its AuthResult, then calls the virtual Authorize hook. HandleUnauthorizedRequest reads
 * the same session key to tell an expired session from a refused one. The licence helpers are
 * public and independent of the authorization path.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Reflection;
using log4net;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1WebClientAPI.MVC.Models;
using welnoTra.BLL.Objects;

namespace B1WebClientAPI.MVC
{
    public class B1AuthorizeAttribute : AuthorizeAttribute
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
     
        private QueryPortalConfig _portalConfig;
        /// <summary>
        /// Returns the config stored by the most recent AuthorizeCore call; before any call it
        /// builds a new default instance on each read, not a cached one.
        /// </summary>
        public QueryPortalConfig PortalConfig
        {
            get
            {
                if (this._portalConfig != null)
                    return this._portalConfig;
                else
                    return new QueryPortalConfig();

                
            }
        }

        private CustomerPortalConfig _cpConfig;
        /// <summary>
        /// Same pattern as PortalConfig: the value from the last AuthorizeCore call, otherwise a
        /// fresh default on every read.
        /// </summary>
        public CustomerPortalConfig CustomerPortalConfig
        {
            get
            {
                if (this._cpConfig != null)
                    return this._cpConfig;
                else
                    return new CustomerPortalConfig();


            }
        }



        protected sealed override bool AuthorizeCore(HttpContextBase httpContext)
        {
            // Route data must hold a "controller" value, otherwise ToString throws before any
            // check runs.
            String controllerName = httpContext.Request.RequestContext.RouteData.Values["controller"].ToString();

            // The configs are loaded before the session test, so they are refreshed even when the
            // request is then refused.
            if ((QueryPortalConfig)httpContext.Application["QPWEBCONFIG"] != null)
                this._portalConfig = (QueryPortalConfig)httpContext.Application["QPWEBCONFIG"];
            else
                this._portalConfig = new QueryPortalConfig(); 
        

            if ((CustomerPortalConfig)httpContext.Application["CUSTCONFIG"] != null)
                this._cpConfig = (CustomerPortalConfig)httpContext.Application["CUSTCONFIG"];
            else
                this._cpConfig = new CustomerPortalConfig(); 

            // A missing entry, or one of another type, gives null and so refusal;
            // HandleUnauthorizedRequest then treats it as an expired session.
            var adata = httpContext.Session["B1USERSESSIONDATA"] as B1AuthenticationResultData;
            if (adata == null)
                return false;
            //This here is a work around to a chicken and egg situation of accessing an Error page that displays when there is authentication issues.
            if (!controllerName.Equals("Menu") && !controllerName.Equals("Breadcrumb"))
            {
                if (adata.AuthResult == AuthenticationResultsEnum.AUTH_FAIL_ALREADY_LOGGED_IN ||
                    adata.AuthResult == AuthenticationResultsEnum.AUTH_FAIL_CPORTAL_LICENSE_INVALID ||
                    adata.AuthResult == AuthenticationResultsEnum.AUTH_FAIL_ERROR)
                    return false;
            }
            

            // adata is non-null here, so the base Authorize always returns true at this point;
            // only an override can refuse.
            return Authorize(adata); 
            
        }
 
        //
        // Summary:
        //	  This method override will return TRUE as long as a session[] value for B1USERSESSIONDATA exists and is populated.
        // B1AuthenticationResultData is stored in the session as a result of the success of the authentication in
        // the Login() method in controller Pages (shared)
        protected virtual bool Authorize(B1AuthenticationResultData authData)
        {
            return authData != null;
        }

        //
        // Summary:
        //     Check Role in RolesList extending by AppUserRoles
        //     AppUserRoles are taken from authData.Roles
 
        protected virtual bool HasRole(string Roles, B1AuthenticationResultData authData)
        {
            // An empty Roles string allows any user. For Roles "Admin" and user roles
            // ["Sales","Admin"], the cross join finds one match and returns true.
            if (Roles.Length > 0)
            {
                var controllerRoles = Roles.Split(',')
                                        .Select(a => a.Trim())
                                        .Where(a => a.Length > 0)
                                        .ToArray();

                // Matching is a case-sensitive exact test. With Roles "Sales, Admin", a user
                // role "SalesManager" does not match "Sales". An empty entry, such as one left by a
                // trailing comma, is ignored. A null authData.Roles throws.
                return authData.Roles.SelectMany(aRole => controllerRoles, (aRole, cRole) => new { aRole, cRole })
                .Where(a => a.aRole.Equals(a.cRole))
                .Select(a => a.aRole)
                .Distinct()
                .ToArray().Length != 0;            
            }
            else
                return true;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            // Check Session is Expired
            var auth = filterContext.HttpContext.Session["B1USERSESSIONDATA"] as B1AuthenticationResultData; 
            if (auth == null)
            {
                // Ajax callers get a bare 401 instead of a redirect, since an HTML login page is
                // of no use to a script.
                if (filterContext.HttpContext.Request.IsAjaxRequest())
                    filterContext.Result = new HttpStatusCodeResult(401, "Unauthorized");
                else
                {
                    // The original path and query travel as ReturnUrl so the login page can send
                    // the user back.
                    filterContext.Result = new RedirectToRouteResult(

                        new RouteValueDictionary{ 
                        { "action", "Login" },
                        { "controller", "Page" },
                        { "ReturnUrl", filterContext.RequestContext.HttpContext.Request.Url.PathAndQuery }
                    });
                }
            }
            else
            {
                // Session data exists, so the user is signed in but refused, either by a failed
                // AuthResult or by an override of Authorize; the attempt is logged and the user
                // goes to Page/Default instead of the login page.
                log.Info(
                    string.Format(
                        "{0} - ID: {1} requested access to {2} with {3} role(s)",
                        auth.B1WebID,
                        auth.B1WebUserName,
                        filterContext.HttpContext.Request.Url.PathAndQuery,
                        auth.Roles == null ? string.Empty : string.Join(",", auth.Roles))
                );

                filterContext.Result = new RedirectToRouteResult(

                            new RouteValueDictionary {           
                { "action", "Default" },
                { "controller", "Page" }
            });
            }
        }



        public bool IsLicensedSalesUser(B1AuthenticationResultData userAuthData)
        {
            if (userAuthData != null)
            {

                // License codes match ignoring case; a null userAuthData gives false.
                foreach (string license in userAuthData.NamedUserLicenses)
                {
                    if (license.Equals("ZB1EPS", StringComparison.InvariantCultureIgnoreCase)) 
                        return true; 
                }
                return false;
            }
            return false;
        }
        public bool IsLicensedExpenseUser(B1AuthenticationResultData userAuthData)
        {
            if (userAuthData != null)
            {
                foreach (string license in userAuthData.NamedUserLicenses)
                {
                    if (license.Equals("ZB1EPE", StringComparison.InvariantCultureIgnoreCase)) 
                        return true; 
                }
            }
            return false; 
        }
        public bool IsLicencedTimeMaterialUser(B1AuthenticationResultData userAuthData)
        {
            // A global time-and-material licence grants access to every user before the user's own
            // named licences are checked.
            if (Models.License.IsTimeMaterialLicensed())
                return true;

            if (userAuthData != null)
            {
                foreach (string license in userAuthData.NamedUserLicenses)
                {
                    if (license.Equals("V33.TM", StringComparison.InvariantCultureIgnoreCase)) 
                        return true; 
                }
            }
            return false;
        }
        public bool IsCustomerPortalLicensed()
        {
            return Models.License.IsCustomerPortalLicensed(); 
        }

        public bool IsCustomerPortalOrderPadLicensed()
        {
            return Models.License.IsOrderPadLicensed();
        }

        public bool IsB2BLicensed()
        {
            return Models.License.IsB2BLicensed();
        }

        public bool IsEmployeePortalLicensed()
        {
            // Returns true unconditionally, with no licence lookup.
            return true;
        }
    }
}
