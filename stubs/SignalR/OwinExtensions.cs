// Stand-in for SignalR's MapSignalR extension (Microsoft.AspNet.SignalR.Core is not served here),
// written from 035_Portals QueryPortalTool.Startup. The stand-in has no HTTP transport: hubs are
// reached in-process (InProcessConnection), so mapping records the endpoint and nothing more.
using System;

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }
            builder.Properties["signalr.path"] = "/signalr";
            return builder;
        }
    }
}
