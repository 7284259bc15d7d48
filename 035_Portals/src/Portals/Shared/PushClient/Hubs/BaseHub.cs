using log4net;
using Microsoft.AspNet.SignalR;
using System.Collections.Generic;
using System.Reflection;

namespace Portals.Shared.PushClient.Hubs
{
    public abstract class BaseHub : Hub
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected static readonly Dictionary<string, UserProfile> sessions = new Dictionary<string, UserProfile>();

        // Called by the login page in the hub's own site with the user it has just authenticated;
        // static, so that it is not a hub method a connected client can invoke.
        public static void NotifyLogin(string sessionId, UserProfile user)
        {
            log.Debug("Notify Login: " + user.UserName + ".");
            lock (sessions)
            {
                if (sessions.ContainsKey(sessionId))
                {
                    sessions.Remove(sessionId);
                }
                sessions.Add(sessionId, user);
            }
        }

        public void SessionEnd(string id, string loginUrl)
        {
            lock (sessions)
            {
                if (sessions.ContainsKey(id))
                {
                    log.Debug(string.Format("Session time notification sent to {0}.", sessions[id].UserName));
                    Clients.Group(sessions[id].UserName).SessionEndEvent(loginUrl);
                }
            }
        }
    }
}
