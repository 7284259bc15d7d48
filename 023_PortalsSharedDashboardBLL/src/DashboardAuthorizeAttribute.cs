/*
 * Authorization attribute for dashboard actions, built on the B1 attribute. Authorize and HasRole
 * simply pass their arguments to the base implementation. Two helpers read PortalConfig to report
 * whether expense requests and expense claims are allowed, so derived attributes can check those
 * settings.
 */
using System.Security.Principal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using System.Web.Mvc;
using System.Security.Cryptography;
using B1WebClientAPI.MVC;
using B1ClientEnabler.Core.Data;

namespace Portals.Shared.Dashboard.BLL
{
    public class DashboardAuthorizeAttribute : B1AuthorizeAttribute
    {
        protected override bool Authorize(B1AuthenticationResultData authData)
        {
            return base.Authorize(authData);
        }

		protected bool IsExpenseRequestEnabled()
        {
            return PortalConfig.AllowExpenseRequest;
        }

        protected bool IsExpenseClaimEnabled()
        {
            return PortalConfig.AllowExpenseClaims;
        }

        protected bool HasRole(string Roles, B1AuthenticationResultData authData)
        {
            return base.HasRole(Roles, authData);
        }      
    }
}
