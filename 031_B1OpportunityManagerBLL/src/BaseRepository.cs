namespace B1OpportunityManager.BLL
{
    using B1WebClientAPI.DAL;
    using B1WebClientAPI.DAL.Caching;

    /// <summary>
    /// Handles the base data access functionality for B1OpportunityManager. Provides query alias constants.
    /// </summary>
    public class BaseRepository
    {
        // B1 Query Stored Procedure Category alias
        public const string QUERY_CATEGORY = "OP/";

        /// <summary>
        /// Every repository instance gets its own unit of work and cache settings, so changes one
        /// method makes to CacheConfig carry over to later calls on the same instance only.
        /// </summary>
        public BaseRepository()
        {
            UnitOfWork = UnitOfWorkFactory.StartNew();
            CacheConfig = new RequestCacheConfig();
            // Requests are cached for one second by default. Methods that change CacheConfig later
            // on the same instance override this.
            CacheConfig.CacheDurationInSeconds = 1;
        }

        /// <summary>
        /// Handles the data contexts CRUD operations
        /// </summary>
        public IUnitOfWork UnitOfWork { get; private set; }

        /// <summary>
        /// Defines parameters for SAR Request caching
        /// </summary>
        public RequestCacheConfig CacheConfig { get; private set; }
    }
}
