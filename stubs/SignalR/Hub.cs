// Stand-in for SignalR's Hub base class (Microsoft.AspNet.SignalR.Core is not served here),
// written from the hubs in 035_Portals. A hub instance is made for each call or connection event,
// as the real server does.
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub : IHub
    {
        public IHubConnectionContext<dynamic> Clients { get; set; }

        public HubCallerContext Context { get; set; }

        public IGroupManager Groups { get; set; }

        public virtual Task OnConnected()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnDisconnected(bool stopCalled)
        {
            return Task.CompletedTask;
        }

        public virtual Task OnReconnected()
        {
            return Task.CompletedTask;
        }
    }
}
