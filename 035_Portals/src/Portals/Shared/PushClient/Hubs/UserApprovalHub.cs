/*
 * Puts each connection into a SignalR group named after the user whose ASP.NET session cookie
 * matches an entry that NotifyLogin stored in the shared sessions map, and Push then sends an
 * approval event to every group it lists. A login must be recorded before the page connects, or
 * that connection joins no group.
 */
using log4net;
using Microsoft.AspNet.SignalR.Hubs;
using Portals.Shared.PushClient.Approvals;
using System.Reflection;
using System.Threading.Tasks;

namespace Portals.Shared.PushClient.Hubs
{
    [HubName("Approvals")]
    public class UserApprovalHub : BaseHub
    {
        /// <summary>
        /// Hides the base logger so that entries from this hub carry this class's name.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override Task OnConnected()
        {
            if (Context.RequestCookies.ContainsKey("ASP.NET_SessionId") && Context.RequestCookies["ASP.NET_SessionId"] != null)
            {
                var sessionId = Context.RequestCookies["ASP.NET_SessionId"].Value;
                lock (sessions)
                {
                    // With no recorded login for this session, the connection joins no group and
                    // gets no group-addressed pushes.
                    if (sessions.ContainsKey(sessionId) && sessions[sessionId] != null)
                    {
                        Groups.Add(Context.ConnectionId, sessions[sessionId].UserName);
                    }
                }
            }
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            log.Debug("UserApproval hub disconnected");
            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            log.Debug("UserApproval hub reconnected");
            return base.OnReconnected();
        }

        public void Push(ApprovalEvent ae)
        {         
            // An event that lists several groups is sent once to each of them.
            foreach (string group in ae.Groups)
            {
                log.Debug(string.Format("Pushing approval alert to group {0}, event {1}.", group, ae.ToString()));
                Clients.Group(group).ApprovalEvent(ae);             
            }
        }
    }
}
