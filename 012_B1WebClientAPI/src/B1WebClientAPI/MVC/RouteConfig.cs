/*
 * Registers MVC URL routing. Handler requests ending in .axd bypass MVC. "/" maps to Home/Index,
 * and "/Page/Login" to the Page controller's Login action with optional id.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace B1WebClientAPI.MVC
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );

        }
    }
}
