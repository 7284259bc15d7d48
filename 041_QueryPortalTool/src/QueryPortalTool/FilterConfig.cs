/*
 * Adds HandleErrorAttribute as a global filter, so every MVC action's unhandled exceptions go
 * through it.
 */
using System.Web;
using System.Web.Mvc;

namespace QueryPortalTool
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
