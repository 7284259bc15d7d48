/*
 * Opens SignalR client connections on demand and caches one proxy per hub name for the life of the
 * process. GetEventHubProxy is the entry point; it calls ConnectToHub only the first time a name
 * is seen. The cache is keyed by hub name alone, so a later call with a different baseUrl gets the
 * proxy created for the first one.
 */
using log4net;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Portals.Shared.PushClient
{
    public static class HubConnectionManager
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static Dictionary<string, IHubProxy> _hubProxies = new Dictionary<string, IHubProxy>();

        public static IHubProxy GetEventHubProxy(string hubName, string baseUrl)
        {
            try
            {
                if (!_hubProxies.ContainsKey(hubName))
                {
                    ConnectToHub(hubName, baseUrl);
                }
                // After a successful ConnectToHub the key exists, so this indexer does not fail
                // for that reason.
                return _hubProxies[hubName];
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to connect to {0} at {1}.", hubName, baseUrl), ex);
                // Failures from ConnectToHub have already been logged there and are logged again
                // here before rethrowing.
                throw ex;
            }
        }

        private static void ConnectToHub(string hubName, string baseUrl)
        {
            log.Debug(string.Format("Creating hub {0} on {1}.", hubName, baseUrl));
            try
            {
                baseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
                var pushHubConnection = new HubConnection(baseUrl + "signalr");
                IHubProxy eventHubProxy = pushHubConnection.CreateHubProxy(hubName);
                pushHubConnection.StateChanged += pushHubConnection_StateChanged;
                // Blocks until the connection starts; if it throws, the proxy is not cached, so
                // the next call tries again.
                pushHubConnection.Start().Wait();
                _hubProxies.Add(hubName, eventHubProxy);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to create hub {0} on {1}.", hubName, baseUrl), ex);
                throw ex;
            }
        }

        static void pushHubConnection_StateChanged(StateChange change)
        {
            var text = string.Format("PushHub State Changed from {0} to {1}", change.OldState, change.NewState);
            log.Debug(text);
        }
    }
}
