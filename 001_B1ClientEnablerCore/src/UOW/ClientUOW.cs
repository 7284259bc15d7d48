using System;
using B1ClientEnabler.Core.Data;
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace B1ClientEnabler.Core.UOW
{
    /// <summary>
    /// One client's unit of work with the enabler: the host and credentials its requests go to,
    /// and the B1 data read from there, kept in the application cache when asked.
    /// </summary>
    [Serializable]
    public class ClientUOW
    {
        private B1DataLoader loader;

        public ClientUOW(string host, string userName, string password)
            : this(host, userName, password, null)
        {
        }

        public ClientUOW(string host, string userName, string password, string domain)
        {
            loader = new B1DataLoader(host, userName, password, domain);
            CacheDuration = (int)B1Cache.CacheLevel.Short;
        }

        public string Host
        {
            get { return loader.Host; }
            set { loader.Host = value; }
        }

        public string UserName
        {
            get { return loader.UserName; }
            set { loader.UserName = value; }
        }

        public string Password
        {
            get { return loader.Password; }
            set { loader.Password = value; }
        }

        public string Domain
        {
            get { return loader.Domain; }
            set { loader.Domain = value; }
        }

        /// <summary>
        /// Seconds a cached reply is kept when the caller gives no duration.
        /// </summary>
        public int CacheDuration { get; set; }

        public B1Data GetB1Data(string uri)
        {
            return GetB1Data(uri, false);
        }

        public B1Data GetB1Data(string uri, bool useCache)
        {
            return GetB1Data(uri, useCache, CacheDuration);
        }

        /// <summary>
        /// Reads the URI (relative to Host) from the cache when useCache is set and it is there,
        /// else from the enabler; an OK reply read from the enabler is then cached.
        /// </summary>
        public B1Data GetB1Data(string uri, bool useCache, int cacheDurationSeconds)
        {
            B1Data data = null;
            if (useCache)
            {
                data = loader.RetrieveB1DataFromCache(uri, data, (CacheManager)CacheFactory.GetCacheManager());
            }
            if (data == null)
            {
                data = loader.GetB1DataFromServer(uri);
                if (useCache && data.Status == B1Status.OK)
                {
                    loader.CacheB1Data(uri, data, cacheDurationSeconds);
                }
            }
            data.UOW = this;
            return data;
        }

        public void CacheB1Data(string uri, B1Data data, int cacheDurationSeconds)
        {
            loader.CacheB1Data(uri, data, cacheDurationSeconds);
        }

        public void SetEnablerSettings(EnablerSettings enablerSettings)
        {
            Host = enablerSettings.Host;
            Domain = enablerSettings.Domain;
            UserName = enablerSettings.Username;
            Password = enablerSettings.Password;
        }
    }
}
