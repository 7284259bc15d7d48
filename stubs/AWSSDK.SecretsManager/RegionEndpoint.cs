// Stand-in for the AWS SDK's Amazon.RegionEndpoint (AWSSDK.Core), written from 034_PortalsShared's
// EmailUtility: a region known by its system name, e.g. "us-east-1".
namespace Amazon
{
    public class RegionEndpoint
    {
        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return new RegionEndpoint(systemName);
        }
    }
}
