// Stand-in for SignalR's GlobalHost, connection manager, hub context, group manager and cookie
// (Microsoft.AspNet.SignalR.Core is not served here), written from 035_Portals' B1PushReceiver
// and hubs.
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        static readonly IConnectionManager _connectionManager = new ConnectionManager();

        public static IConnectionManager ConnectionManager
        {
            get { return _connectionManager; }
        }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }

        IGroupManager Groups { get; }
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);
    }

    public class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;
    }

    internal class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : IHub
        {
            return HubHost.For(typeof(T));
        }
    }
}
