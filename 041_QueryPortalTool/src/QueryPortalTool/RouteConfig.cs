/*
 * Maps URLs to MVC controllers. Routes are tried in registration order and the first match wins.
 * Handler extensions and the empty path never reach MVC. ServerRouteConstraint turns a test on the
 * request URL into a route constraint; here it keeps /adminapp URLs away from the general routes
 * so the AdminApp catch-all takes them. Brutos is kept out of the generic routes by a controller
 * pattern and has its own catch-all.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace QueryPortalTool
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd, .aspx, .ashx and .svc resources, WebForm1.aspx among them, skip
            // MVC and go to their usual handlers.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.aspx/{*pathInfo}");
            routes.IgnoreRoute("{resource}.ashx/{*pathInfo}");
            routes.IgnoreRoute("{resource}.svc/{*pathInfo}");

            // Handle cases when app runs empty / without virtual directory
            routes.IgnoreRoute("");

            // The action is the file name before .cshtml. For example, orderpad/Edit.cshtml runs
            // OrderPad's Edit action.
            routes.MapRoute(
                "DefaultExtensionRoute", // Route name
                "orderpad/{action}.cshtml", // URL with parameters
                new { controller = "OrderPad", action = "Create", id = UrlParameter.Optional }  // Parameter defaults
            );

            // Page/Index/5 goes to the Page controller, which is looked up first in
            // B1WebClientAPI.MVC.Controllers, ahead of same-named controllers elsewhere.
            routes.MapRoute(
                "Page",
                "Page/{action}/{id}",
                new
                    {
                        area = "",
                        controller = "Page",
                        action = "Index",
                        id = UrlParameter.Optional
                    },
                new[] { "B1WebClientAPI.MVC.Controllers" }
            );

            // Sales User login
            routes.MapRoute(
                 "SalesUser_login",
                 "SalesUser/Page/Login",
                 new { controller = "SalesUser", action = "Page", id = "Login" },
                 new string[] { "B1SalesUser.MVC.Controllers" }
            );

            // The test runs on the path plus the query, lowercased, so
            // /DelegateLogin/Index?next=/AdminApp is rejected as well.
            routes.MapRoute(
                "DelegateLogin",
                "DelegateLogin/{action}/{id}",
                new { controller = "DelegateLogin", action = "Index", id = "" },
                constraints: new { predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // Catches every controller/action/id URL outside AdminApp and Brutos. The Expense,
            // Dashboard and SalesUser routes below use the same pattern, so for matching they only
            // apply when a URL falls through this one; each leaves the Brutos controller to the
            // Brutos route.
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new
                {
                    controller = "OrderPad",
                    action = "Create",
                    id = UrlParameter.Optional
                },
                constraints: new { controller = "(?!Brutos$).*", predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // Expense
            routes.MapRoute(
                "Expense",
                "{controller}/{action}/{id}",
                new { controller = "Expense", action = "Index", id = UrlParameter.Optional },
                constraints: new { controller = "(?!Brutos$).*", predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // Routing anchors the controller pattern at both ends. Brutos fails the lookahead and
            // is refused, but a name such as BrutosAdmin passes.
            routes.MapRoute(
                "Dashboard",
                "{controller}/{action}/{id}",
                new { controller = "Dashboard", action = "Index", id = "" },
                constraints: new { controller = "(?!Brutos$).*", predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // All four segments are needed: id and breadcrumbTitle have no defaults, and an
            // optional segment can be dropped only from the end. An example is
            // menu/report/sales/7/list/Top. The three-segment generic routes cannot take a
            // six-segment URL, so the routes above do not hide this one.
            routes.MapRoute(
                "ReportRedirect",
                "menu/report/{type}/{id}/{breadcrumbType}/{breadcrumbTitle}",
                new {controller = "Menu", action = "Report", type = UrlParameter.Optional , breadcrumbType = UrlParameter.Optional },
                constraints: new { predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // Sales User
            routes.MapRoute(
                "SalesUser",
                "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = "" },
                constraints: new { controller = "(?!Brutos$).*", predicate = new ServerRouteConstraint(url => !url.PathAndQuery.ToLower().Contains("/adminapp")) }
            );

            // Admin setup
            routes.MapRoute(
                "AdminApp",
                "AdminApp/{*url}",
                new { controller = "AdminApp", action = "Index" }
            );

            // Catch-all: /Brutos/a/b runs Brutos Index with url set to a/b. The generic routes
            // refuse the Brutos controller, so these URLs end up here.
            routes.MapRoute(
                "Brutos",
                "Brutos/{*url}",
                new { controller = "Brutos", action = "Index", id = UrlParameter.Optional }
            );

        }
    }

    /// <summary>
    /// The wrapped test sees the whole request URL, whereas a regex constraint sees only one route
    /// value. The key it is stored under, predicate, names no URL parameter.
    /// </summary>
    public class ServerRouteConstraint : IRouteConstraint
    {
        private readonly Func<Uri, bool> _predicate;

        public ServerRouteConstraint(Func<Uri, bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Match(HttpContextBase httpContext, Route route, string parameterName,
             RouteValueDictionary values, RouteDirection routeDirection)
        {
            // The route, parameter name, values and direction are ignored, so link generation is
            // judged by the current request's URL too. While an /adminapp page is being served,
            // these routes are skipped when links are built.
            return _predicate(httpContext.Request.Url);
        }
    }
}
