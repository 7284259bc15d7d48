namespace B1WebClientAPI.DAL.Caching
{
    /// <summary>
    /// Per-manager cache switches; both are on by default, but nothing is cached unless
    /// CacheManager is set.
    /// </summary>
    public class RequestCacheConfig
    {
        internal ICacheManager CacheManager {get;set;}
        /// <summary>
        /// An unset duration of 0 makes entries expire almost at once.
        /// </summary>
        public int CacheDurationInSeconds {get;set;}

        private bool loadCache = true;
        /// <summary>
        /// After you execute the query, should the result be cached?
        /// </summary>
        public bool LoadCache { get { return loadCache; } set { loadCache = value; } }
        
        private bool useCache = true;
        /// <summary>
        /// Before you execute query, should you check the cache?
        /// </summary>
        public bool UseCache { get { return useCache; } set { useCache = value; } }

    }
}
