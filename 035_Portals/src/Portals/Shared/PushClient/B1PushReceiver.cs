/*
 * Connects to a remote B1EventHub and turns each incoming business event into dashboard
 * notifications. InitializeConnection must run first: it opens the connection, registers
 * ReceiveEvent as the handler and sets the throttle window. ReceiveEvent matches the event against
 * widget subscriptions, then pushes to each matching widget group through the local DashboardHub
 * context. Connection, proxy, threshold and the timestamp map are static and shared by all calls.
 */
using log4net;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Client;
using Portals.Shared.Dashboard.BLL;
using Portals.Shared.PushClient.Dashboards;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using welnoTra.BLL.Objects.Dashboard;

namespace Portals.Shared.PushClient
{
    public class B1PushReceiver
    {
        private static HubConnection _pushHubConnection = null;
        private static IHubProxy _b1EventHubProxy = null;

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Keys have the form "group|DocEntry-TransactionTypeObjectType" and map to the time that
        /// group was last recorded for that kind of event.
        /// </summary>
        private static Dictionary<string, DateTime> pushEvents = new Dictionary<string, DateTime>();
        private static int _pushThreshold = 0;

        public static void InitializeConnection(string b1WebAPIURL, string userName, string password, string pushThreshold)
        {
            try
            {
                log.Debug(string.Format("Connecting to: {0} - B1EventHub", b1WebAPIURL));
                _pushHubConnection = new HubConnection((b1WebAPIURL.EndsWith("/") ? b1WebAPIURL : b1WebAPIURL + "/") + "b1push/signalr");
                _b1EventHubProxy = _pushHubConnection.CreateHubProxy("B1EventHub");
                _b1EventHubProxy.On<B1Push.DTO.B1Event>("ReceiveEvent", (b1event) => { ReceiveEvent(b1event); });
                _pushHubConnection.StateChanged += _pushHubConnection_StateChanged;
                // Blocks until the connection has started; a failure lands in the catch and is
                // only logged, not rethrown.
                _pushHubConnection.Start().Wait();
                // A null or empty setting means a 30-second window.
                _pushThreshold = string.IsNullOrEmpty(pushThreshold) ? 30 : int.Parse(pushThreshold);
            }
            catch (Exception)
            {
                log.Error("Failed to connect to B1WebAPI B1EventHub at: " + _pushHubConnection.Url);
            }
        }

        static void _pushHubConnection_StateChanged(StateChange change)
        {
            var text = string.Format("PushHub State Changed from {0} to {1}", change.OldState, change.NewState);
            Console.WriteLine(text);
            log.Debug(text);
        }

        public static void ReceiveEvent(B1Push.DTO.B1Event pe)
        {
            log.Debug("Received B1Event: " + pe.ToString());
            try
            {
                log.Debug("Received Push Event from B1PushReceiver");

                List<string> groups = new List<string>();

                // Only widgets with subscriptions enabled and a non-null list are scanned; a
                // widget must match both object type and transaction type (compared as text) to be
                // selected.
                foreach (Widget w in DashboardManager.Widgets.FindAll(x => x.Meta.EventSubscriptionsEnabled && x.Meta.EventSubscriptions != null))
                {
                    foreach (WidgetEventSubscription wes in w.Meta.EventSubscriptions)
                    {
                        if (wes.ObjectType == pe.ObjectType)
                        {
                            if (wes.TransactionType == pe.TransactionType.ToString())
                            {
                                // A widget with several matching subscriptions is still added only
                                // once, so its group gets one push per event.
                                if (!groups.Exists(x => x == w.ID))
                                {
                                    groups.Add(w.ID);
                                }
                            }
                        }
                    }
                }

                DashboardEvent de;

                var context = GlobalHost.ConnectionManager
                        .GetHubContext<B1Push.Client.Hubs.DashboardHub>();

                foreach (string group in groups)
                {
                    de = new DashboardEvent()
                    {
                        Comments = "Test",
                        DocEntry = pe.KeyVals,
                        Group = group,
                        ObjectType = pe.ObjectType,
                        TransactionType = pe.TransactionType
                    };

                    // The lookup ignores DocEntry and matches on group plus transaction and object
                    // type, so any earlier document of the same kind counts as a recent push.
                    KeyValuePair<string, DateTime> evnt = pushEvents.Where(keyValuePair => keyValuePair.Key.StartsWith(group + "|") && keyValuePair.Key.Contains(de.TransactionType.ToString() + de.ObjectType.ToString())).ToList().FirstOrDefault();

                    if (evnt.Key != null)
                    {
                        // With the default 30 seconds, a push recorded at 10:00:00 suppresses
                        // another at 10:00:20, but allows one at 10:00:31.
                        if (DateTime.Now > evnt.Value.AddSeconds(_pushThreshold))
                        {
                            context.Clients.Group(group)
                                .DashboardEvent(de);
                        }
                    }
                    else if (evnt.Key == null)
                    {

                        //Push Notification to Dashboard group as a whole
                        context.Clients.Group(group)
                            .DashboardEvent(de);
                    }

                    // The old record is replaced whether or not this event was sent, so a
                    // suppressed event also restarts the window: an event at 10:00:20 pushes the
                    // next allowed time to 10:00:50.
                    if (evnt.Key != null && pushEvents.ContainsKey(evnt.Key))
                    {
                        pushEvents.Remove(evnt.Key);
                    }

                    pushEvents.Add(group + "|" + de.DocEntry + "-" + de.TransactionType.ToString() + de.ObjectType.ToString(), DateTime.Now);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to push B1Event.", e);
            }
        }
    }
}
