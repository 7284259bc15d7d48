using System.Linq;
using System.Xml.Linq;
using log4net;


namespace B1WebClientAPI.DAL.Caching
{
    /// <summary>
    /// Cache of query results as XDocument, keyed by the query URI.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// Retrieves B1 query from the cache if configured
        /// </summary>
        /// <param name="URI">B1 Query</param>
        XDocument RetrieveB1DataFromCache(string URI);

        /// <summary>
        /// Caches B1 Query Data for future use.
        /// </summary>
        /// <param name="URI">B1 Query</param>
        /// <param name="theData">B1 Result set as XDocument</param>
        void CacheB1Data(string URI, XDocument theData, int cacheDurationSeconds);

        /// <summary>
        /// Takes the key of an entry that was removed from the cache.
        /// </summary>
        void RefreshB1DataCache(string removedKey);
    }
}
