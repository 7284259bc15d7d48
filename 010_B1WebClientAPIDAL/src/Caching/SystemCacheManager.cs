/*
 * Keeps reply XML documents in the process-wide default MemoryCache, keyed by request URI string,
 * each entry expiring a fixed time after it is stored.
 */
using System;
using System.Runtime.Caching;
using System.Xml.Linq;

namespace B1WebClientAPI.DAL.Caching
{
    /// <summary>
    /// This class manages the caching of B1WebEnablerResult to .NET sytem cache.
    /// </summary>
    public class SystemCacheManager : ICacheManager
    {
        public XDocument RetrieveB1DataFromCache(string URI)
        {
            var cache = MemoryCache.Default;
        
            // A missing or expired key, or a non-XDocument entry, yields null, which callers treat
            // as a cache miss.
            return cache[URI] as XDocument;
        }

        public void CacheB1Data(string URI, XDocument theData, int cacheDurationSeconds)
        {
            var cache = MemoryCache.Default;
            var policy = new CacheItemPolicy();
            // Absolute expiration: the entry drops out cacheDurationSeconds after this call,
            // however often it is read.
            policy.AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(cacheDurationSeconds);
      
            cache.Set(URI, theData, policy);
        }

        public void RefreshB1DataCache(string removedKey)
        {
            throw new NotImplementedException();
        }
    }
}
