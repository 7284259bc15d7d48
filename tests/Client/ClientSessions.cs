using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;

namespace Suite.Tests.Client
{
    // A request with its own session, as ASP.NET gives each visitor, for the client's
    // per-session unit of work; the session names the enabler the way a portal does
    // (Session["B1ENABLERSETTINGS"]).
    internal static class ClientSessions
    {
        static ClientSessions()
        {
            // The first request built starts Mono's HttpRuntime, which puts the web configuration
            // system in place of the application's (App.config) for the whole process; the tests
            // run outside a site, so the application's is put back.
            KeepAppConfig(() => new HttpRequest("", "http://127.0.0.1/", ""));
        }

        // Runs what starts Mono's HttpRuntime (a request, an application host) and puts the
        // application's configuration back.
        public static T KeepAppConfig<T>(System.Func<T> start)
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object appConfig = configSystem.GetValue(null);
            try
            {
                return start();
            }
            finally
            {
                configSystem.SetValue(null, appConfig);
            }
        }

        public static HttpContext Start(string sessionId, string enablerHost, string user = "portal", string password = "secret")
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/default.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(sessionId,
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["B1ENABLERSETTINGS"] = new Dictionary<string, string> { { "HOST", enablerHost }, { "USERNAME", user }, { "PASSWORD", password } };
            HttpContext.Current = context;
            return context;
        }
    }
}
