// Stand-in for Enterprise Library Caching's CacheItemRemovedReason, written from 001's refresh
// action: why an item left the cache.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemRemovedReason
    {
        Expired,
        Removed,
        Scavenged,
        Unknown
    }
}
