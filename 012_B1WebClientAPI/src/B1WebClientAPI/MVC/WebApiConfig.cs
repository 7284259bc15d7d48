/*
 * Registers the Web API route: "api/Orders/5" targets the Orders controller with id 5, and
 * "api/Orders" leaves id unset.
 */
using System.Web.Http;

namespace B1WebClientAPI.MVC
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
