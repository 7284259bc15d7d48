using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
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

        // Answers each request on a free port of 127.0.0.1, with Basic authentication, until closed;
        // host is the address the client is pointed at.
        public static HttpListener Listen(System.Func<HttpListenerContext, string> answer, out string host)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            var listener = new HttpListener { AuthenticationSchemes = AuthenticationSchemes.Basic };
            listener.Prefixes.Add(host);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    string reply;
                    try
                    {
                        reply = answer(context);
                    }
                    catch (System.Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        reply = ex.ToString();
                    }
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "text/xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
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
