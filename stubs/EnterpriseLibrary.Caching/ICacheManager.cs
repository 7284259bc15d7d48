// Stand-in for Enterprise Library Caching's ICacheManager, written from its callers (001, 008),
// which use it through CacheManager: Add, the indexer and Remove.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public interface ICacheManager
    {
        object this[string key] { get; }

        void Add(string key, object value);

        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);

        void Remove(string key);
    }
}
