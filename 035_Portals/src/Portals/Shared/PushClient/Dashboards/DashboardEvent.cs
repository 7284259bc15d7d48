/*
 * Dashboard event whose text form is its JSON serialisation.
 */
using Newtonsoft.Json;

namespace Portals.Shared.PushClient.Dashboards
{
    public class DashboardEvent : BasePortalEvent
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
