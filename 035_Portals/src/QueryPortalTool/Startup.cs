/*
 * OWIN startup that enables SignalR hubs at the default "/signalr" path.
 */
using Owin;

namespace QueryPortalTool
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.MapSignalR();
        }
    }
}
