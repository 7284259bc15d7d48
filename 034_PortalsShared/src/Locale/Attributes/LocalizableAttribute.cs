using System.Web;
using System.Web.Mvc;
using Portals.Shared.Utility;

namespace Portals.Shared.Locale.Attributes
{
    public class LocalizableAttribute: ActionFilterAttribute
    {
        /// <summary>
        /// Set the Locale Culture Info for this thread if the user has it in their cookie.
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Only the customer portal applies the cookie culture; other portals keep the thread's
            // existing culture.
            if (PortalUtility.Environment == PortalType.CUSTOMER && HttpContext.Current.Request.Cookies["Locale"] != null)
            {
                var localeHelper = new LocaleHelper();
                localeHelper.SetCulture(HttpContext.Current.Request.Cookies["Locale"].Value);
            }
        }
    }
}
