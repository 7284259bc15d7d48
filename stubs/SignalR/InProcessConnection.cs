// Stand-in part of SignalR's server (Microsoft.AspNet.SignalR.Core is not served here). The real
// server takes client connections over HTTP; here a client connects to a hub inside the process:
// it receives what the hub sends to it (method name and arguments) and can call the hub's methods.
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Microsoft.AspNet.SignalR
{
    public sealed class InProcessConnection : IDisposable
    {
        readonly Type _hubType;
        readonly HubHost _host;
        readonly Action<string, object[]> _receive;
        readonly IDictionary<string, Cookie> _cookies;

        InProcessConnection(Type hubType, Action<string, object[]> receive, IDictionary<string, Cookie> cookies)
        {
            _hubType = hubType;
            _host = HubHost.For(hubType);
            _receive = receive;
            _cookies = cookies;
            ConnectionId = Guid.NewGuid().ToString();
        }

        public string ConnectionId { get; private set; }

        public static InProcessConnection Connect<THub>(Action<string, object[]> receive, IDictionary<string, Cookie> cookies = null) where THub : Hub
        {
            var connection = new InProcessConnection(typeof(THub), receive, cookies);
            connection._host.Attach(connection);
            connection.CreateHub().OnConnected().Wait();
            return connection;
        }

        public object Invoke(string method, params object[] args)
        {
            var target = _hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name.Equals(method, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length && m.DeclaringType != typeof(object));
            if (target == null)
            {
                throw new InvalidOperationException(string.Format("'{0}' method could not be resolved.", method));
            }
            try
            {
                return target.Invoke(CreateHub(), args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal void Receive(string method, object[] args)
        {
            _receive(method, args);
        }

        public void Dispose()
        {
            CreateHub().OnDisconnected(true).Wait();
            _host.Detach(this);
        }

        Hub CreateHub()
        {
            var hub = (Hub)Activator.CreateInstance(_hubType);
            hub.Context = new HubCallerContext(ConnectionId, _cookies);
            hub.Clients = _host;
            hub.Groups = _host;
            return hub;
        }
    }
}
