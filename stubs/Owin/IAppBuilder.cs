// Stand-in for Owin's IAppBuilder (the Owin package is not served here), written from its caller
// 035_Portals QueryPortalTool.Startup, which only hands it to SignalR's MapSignalR.
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }
}
