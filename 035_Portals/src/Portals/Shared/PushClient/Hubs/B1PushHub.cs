/*
 * A SignalR hub named "B1Push" that broadcasts each pushed event to every connected client through
 * their ReceivePush callback, logging connection lifecycle changes.
 */
using log4net;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Reflection;
using System.Threading.Tasks;
using welnoTra.BLL.Objects.Dashboard;

namespace Portals.Shared.PushClient.Hubs
{
    [HubName("B1Push")]
    public class B1PushHub : Hub
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override Task OnConnected()
        {
            log.Debug("B1Push hub connected");
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            log.Debug("B1Push hub disconnected");
            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            log.Debug("B1Push hub reconnected");
            return base.OnReconnected();
        }

        public void Push(B1Push.DTO.B1Event pe)
        {
            log.Debug("Pushing: " + pe.ToString());
            // Clients.All sends to every connection on this hub, including the caller.
            Clients.All.ReceivePush(pe);
        }
    }
}
