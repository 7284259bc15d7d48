// Stand-in for SignalR's Microsoft.AspNet.SignalR.Hubs types (Microsoft.AspNet.SignalR.Core is not
// served here), written from the hubs in 035_Portals.
using System;
using System.Collections.Generic;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHub
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class HubNameAttribute : Attribute
    {
        public HubNameAttribute(string hubName)
        {
            HubName = hubName;
        }

        public string HubName { get; private set; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId, IDictionary<string, Cookie> requestCookies)
        {
            ConnectionId = connectionId;
            RequestCookies = requestCookies ?? new Dictionary<string, Cookie>();
        }

        public string ConnectionId { get; private set; }

        public IDictionary<string, Cookie> RequestCookies { get; private set; }
    }

    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Group(string groupName, params string[] excludeConnectionIds);
    }
}
