// Stand-in part of SignalR's server (Microsoft.AspNet.SignalR.Core is not served here): one host
// per hub name holds the hub's in-process connections and groups, and sends each client call
// (Clients.All.x(...), Clients.Group(g).x(...)) to the connections it names.
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    // IHubConnectionContext<object> is IHubConnectionContext<dynamic> at run time; C# lets a class
    // implement it only under the first name.
    internal sealed class HubHost : IHubContext, IHubConnectionContext<object>, IGroupManager
    {
        static readonly Dictionary<string, HubHost> _hosts = new Dictionary<string, HubHost>(StringComparer.OrdinalIgnoreCase);

        readonly Dictionary<string, InProcessConnection> _connections = new Dictionary<string, InProcessConnection>();
        readonly Dictionary<string, HashSet<string>> _groups = new Dictionary<string, HashSet<string>>();

        public static HubHost For(Type hubType)
        {
            var attribute = hubType.GetCustomAttribute<HubNameAttribute>();
            var name = attribute != null ? attribute.HubName : hubType.Name;
            lock (_hosts)
            {
                HubHost host;
                if (!_hosts.TryGetValue(name, out host))
                {
                    host = new HubHost();
                    _hosts.Add(name, host);
                }
                return host;
            }
        }

        public IHubConnectionContext<dynamic> Clients
        {
            get { return this; }
        }

        public IGroupManager Groups
        {
            get { return this; }
        }

        public object All
        {
            get { return new ClientProxy(this, null, new string[0]); }
        }

        public object Group(string groupName, params string[] excludeConnectionIds)
        {
            return new ClientProxy(this, groupName, excludeConnectionIds ?? new string[0]);
        }

        public Task Add(string connectionId, string groupName)
        {
            lock (this)
            {
                HashSet<string> members;
                if (!_groups.TryGetValue(groupName, out members))
                {
                    members = new HashSet<string>();
                    _groups.Add(groupName, members);
                }
                members.Add(connectionId);
            }
            return Task.CompletedTask;
        }

        internal void Attach(InProcessConnection connection)
        {
            lock (this)
            {
                _connections[connection.ConnectionId] = connection;
            }
        }

        internal void Detach(InProcessConnection connection)
        {
            lock (this)
            {
                _connections.Remove(connection.ConnectionId);
                foreach (var members in _groups.Values)
                {
                    members.Remove(connection.ConnectionId);
                }
            }
        }

        List<InProcessConnection> Targets(string groupName, string[] excluded)
        {
            lock (this)
            {
                IEnumerable<string> ids = _connections.Keys;
                if (groupName != null)
                {
                    HashSet<string> members;
                    ids = _groups.TryGetValue(groupName, out members) ? members.Where(_connections.ContainsKey) : Enumerable.Empty<string>();
                }
                return ids.Except(excluded).Select(id => _connections[id]).ToList();
            }
        }

        sealed class ClientProxy : DynamicObject
        {
            readonly HubHost _host;
            readonly string _groupName;
            readonly string[] _excluded;

            public ClientProxy(HubHost host, string groupName, string[] excluded)
            {
                _host = host;
                _groupName = groupName;
                _excluded = excluded;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                foreach (var connection in _host.Targets(_groupName, _excluded))
                {
                    connection.Receive(binder.Name, args);
                }
                result = Task.CompletedTask;
                return true;
            }
        }
    }
}
