// Stand-in for Enterprise Library Caching's CacheManager, written from its callers (001, 008).
// Items live in a System.Runtime.Caching MemoryCache: AbsoluteTime and SlidingTime become the
// entry's absolute and sliding expiration, NotRemovable keeps it from being evicted, and the
// refresh action is called when the item leaves the cache (expired, removed, replaced or
// evicted), as Enterprise Library does.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    using System.Runtime.Caching;
    using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;

    public class CacheManager : ICacheManager
    {
        private readonly MemoryCache cache = new MemoryCache("EnterpriseLibrary.Caching");

        /// <summary>
        /// The item under the key, or null when there is none or it has expired.
        /// </summary>
        public object this[string key]
        {
            get { return cache.Get(key); }
        }

        /// <summary>
        /// Adds the item, or replaces the one under the same key, with normal priority and no
        /// expiration.
        /// </summary>
        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            CacheItemPolicy policy = new CacheItemPolicy();
            if (scavengingPriority == CacheItemPriority.NotRemovable)
            {
                policy.Priority = System.Runtime.Caching.CacheItemPriority.NotRemovable;
            }
            foreach (ICacheItemExpiration expiration in expirations ?? new ICacheItemExpiration[0])
            {
                AbsoluteTime absolute = expiration as AbsoluteTime;
                SlidingTime sliding = expiration as SlidingTime;
                if (absolute != null)
                {
                    policy.AbsoluteExpiration = absolute.AbsoluteExpirationTime;
                }
                else if (sliding != null)
                {
                    policy.SlidingExpiration = sliding.ItemSlidingExpiration;
                }
            }
            if (refreshAction != null)
            {
                policy.RemovedCallback = arguments => refreshAction.Refresh(arguments.CacheItem.Key, arguments.CacheItem.Value, RemovedReason(arguments.RemovedReason));
            }
            cache.Set(key, value, policy);
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }

        private static CacheItemRemovedReason RemovedReason(CacheEntryRemovedReason reason)
        {
            switch (reason)
            {
                case CacheEntryRemovedReason.Expired:
                    return CacheItemRemovedReason.Expired;
                case CacheEntryRemovedReason.Removed:
                    return CacheItemRemovedReason.Removed;
                case CacheEntryRemovedReason.Evicted:
                case CacheEntryRemovedReason.CacheSpecificEviction:
                    return CacheItemRemovedReason.Scavenged;
                default:
                    return CacheItemRemovedReason.Unknown;
            }
        }
    }
}
