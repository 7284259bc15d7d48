// Stand-in for Enterprise Library Caching's ICacheItemRefreshAction, written from 001's
// B1DataCacheRefreshAction: called when an item leaves the cache.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public interface ICacheItemRefreshAction
    {
        void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
    }
}
