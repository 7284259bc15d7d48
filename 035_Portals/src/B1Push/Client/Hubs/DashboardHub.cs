/*
 * A SignalR hub that lets browser connections join groups named after widgets and relays dashboard
 * events to one group at a time. Subscribe must run before a connection can receive anything,
 * because Push and the server-side sender both target groups. The connect, disconnect and
 * reconnect overrides only log before deferring to the base hub.
 */
using log4net;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Portals.Shared.PushClient.Dashboards;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace B1Push.Client.Hubs
{
    [HubName("Dashboard")]
    public class DashboardHub : Portals.Shared.PushClient.Hubs.BaseHub
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override Task OnConnected()
        {
            log.Debug("Dashboard hub connected");
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            log.Debug("Dashboard hub disconnected");
            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            log.Debug("Dashboard hub reconnected");
            return base.OnReconnected();
        }

        /// <summary>
        /// Forwards the event to every connection in de.Group via the client-side DashboardEvent
        /// callback; a group with no members simply receives nothing.
        /// </summary>
        public void Push(DashboardEvent de)
        {
            log.Debug("Received Push Event from B1PushReceiver");
          
            Clients.Group(de.Group)
                .DashboardEvent(de);
        }

        /// <summary>
        /// Each entry becomes a group name, so a connection subscribed to widgets "A" and "B" gets
        /// events for both; a null list throws.
        /// </summary>
        public void Subscribe(List<string> widgets)
        {
            foreach (var widget in widgets)
            {
                Groups.Add(Context.ConnectionId, widget);
            }
        }

        public void ReceiveEvent(DashboardEvent pe)
        {
        }
    }
}
