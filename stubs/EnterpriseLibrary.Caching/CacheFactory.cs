// Stand-in for Enterprise Library Caching's CacheFactory, written from its callers (001, 008):
// GetCacheManager() hands out the application's one default cache manager.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public static class CacheFactory
    {
        private static readonly CacheManager DefaultCacheManager = new CacheManager();

        public static ICacheManager GetCacheManager()
        {
            return DefaultCacheManager;
        }
    }
}
