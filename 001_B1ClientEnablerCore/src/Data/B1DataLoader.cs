/*
 * Fetches B1 data over HTTP for a URI path and chooses the B1Data subclass from the path prefix.
 * It hands the response text to that object's Init and can keep the result in the Enterprise
 * Library cache. Cache keys are "B1DATA_" plus the URI and expire at an absolute time. The
 * attached B1DataCacheRefreshAction calls RefreshB1DataCache, which refetches and re-adds the
 * entry, so an expired entry reloads itself. UpdateB1DataToServer posts XML for /udt paths. Each
 * request attaches credentials built from the stored user name, password and optional domain.
 */
using B1ServerEnabler.Utils;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using System.IO;
using System;
using System.Net;
using System.Text;

namespace B1ClientEnabler.Core.Data
{
	/// <summary>
	/// Loads B1 data for a particular URL from the server and keeps it in the cache.
	/// </summary>
	[Serializable]
	internal class B1DataLoader
	{
		/// <summary>
		/// RefreshB1DataCache strips this many characters to recover the URI, so every key must
		/// start with it, e.g. "B1DATA_/object/17" gives back "/object/17".
		/// </summary>
		private const string B1DATA_CACHE_PREFIX = "B1DATA_";
		
		private string _host;
		private string _userName;
		private string _password;
		private string _domain;
		
		#region Constructors

		/// <summary>
		/// Creates a loader for the given B1 host
		/// </summary>
		/// <param name="host"></param>
		internal B1DataLoader(string host, string userName, string password, String domain)
		{
			_host = host;
			_userName = userName;
			_password = password;
			_domain = domain;
		}
		
        #endregion
        
		#region Properties

		internal string Host
		{
			get { return _host; }
			set { _host = value; }
		}

		public string UserName {
			get { return _userName; }
			set { _userName = value; }
		}
		
		public string Password {
			get { return _password; }
			set { _password = value; }
		}

		public string Domain {
			get { return _domain; }
			set { _domain = value; }
		}
		#endregion

		#region instance methods

		#region cache manipulation methods
		internal B1Data RetrieveB1DataFromCache(string URI, B1Data theData, CacheManager cm)
		{
			// Uses the same prefixed key that CacheB1Data writes.
			theData = (B1Data)cm[B1DATA_CACHE_PREFIX + URI];
			return theData;
		}
		
		internal void CacheB1Data(string URI, B1Data theData, int cacheDurationSeconds)
		{
			CacheManager cm = CacheFactory.GetCacheManager() as CacheManager;
			// currently using AbsoluteTime for all Cache entries. We can make this configurable in the future if needed.
			AbsoluteTime expiration = new AbsoluteTime(new TimeSpan(0, 0, cacheDurationSeconds));
			// The action keeps this loader and the duration, so the refresh can refetch and re-add
			// the entry with the same lifetime.
			B1DataCacheRefreshAction action = new B1DataCacheRefreshAction(this, cacheDurationSeconds);
			cm.Add(B1DATA_CACHE_PREFIX + URI, theData, CacheItemPriority.Normal, action, expiration);
		}

		/// <summary>
		/// Called from B1DataCacheRefreshAction when the cache is expired
		/// </summary>
		/// <param name="removedKey"></param>
		/// <param name="refreshAction"></param>
		internal void RefreshB1DataCache(string removedKey, B1DataCacheRefreshAction refreshAction)
		{
			string uri = removedKey.Substring(B1DATA_CACHE_PREFIX.Length);
			// The refetch runs inside the cache's removal callback. If the server call throws, the
			// entry is not added again.
			B1Data refreshedData = GetB1DataFromServer(uri);
			AbsoluteTime expiration = new AbsoluteTime(new TimeSpan(0, 0, refreshAction.CacheDurationInSeconds));
			CacheManager cm = CacheFactory.GetCacheManager() as CacheManager;
			// Reusing the same action object means the next expiry repeats the same cycle.
			cm.Add(B1DATA_CACHE_PREFIX + uri, refreshedData, CacheItemPriority.Normal, refreshAction, expiration);
		}
		#endregion
		
		/// <summary>
		/// Send the data request to the B1 server and populate the B1Data type matching the URI.
		/// </summary>
		/// <param name="URI"></param>
		/// <returns></returns>
		internal B1Data GetB1DataFromServer(string URI)
		{
			B1Data data = null;
			
			// Prefixes are tested in order, and "/query" and "/choices" both map to QueryData. An
			// unmatched prefix throws before any request is made.
			if (URI.StartsWith("/object"))
				data = new ObjectData();
			else if (URI.StartsWith("/query") || URI.StartsWith("/choices"))
				data = new QueryData();
			else if (URI.StartsWith("/codeSet"))
				data = new CodeSetData();
			else if (URI.StartsWith("/xml"))
				data = new GenericXMLData();
			else if (URI.StartsWith("/uow"))
				data = new UnitOfWorkData();
			else if (URI.StartsWith("/user"))
				data = new B1AuthenticationResultData();
            else if (URI.StartsWith("/udt"))
                data = new UDTData();
			else if (URI.StartsWith("/license"))
				data = new B1LicenseResultData();
            else if (URI.StartsWith("/udo"))
                data = new UDOData();
            else if (URI.StartsWith("/sysinfo"))
                data = new B1SysInfoData();
			else throw new B1ClientEnablerException("Requested an unsupported B1Data type [" + URI + "]");
				
			// No separator is inserted, so the leading slash of URI joins it to Host.
			string fullURI = Host + URI;
			bool makeGetRequest = true;

			HttpWebRequest req = null;
			if (URI.StartsWith("/user")) {
				B1ClientEnablerConfiguration config = B1ClientEnablerConfiguration.GetB1ClientEnablerConfig();
                // A missing configuration or an unset flag both select the non-legacy POST path.
                bool useLegacyLogin = config != null && config.UseLegacyLogin.HasValue ? config.UseLegacyLogin.Value : false;
				if (! useLegacyLogin) {
					makeGetRequest = false;
					string postURI = fullURI;
					string postParams = string.Empty;
					// check if there are parameters to POST as content
					int paramsIndex = fullURI.IndexOf("?");
					if (paramsIndex > -1)
					{
						postURI = fullURI.Substring(0, paramsIndex);
						postParams = fullURI.Substring(paramsIndex + 1);
					}
					req = (HttpWebRequest)HttpWebRequest.Create(postURI);
					req.Method = "POST"; byte[] bytes = Encoding.UTF8.GetBytes(postParams);
					req.GetRequestStream().Write(bytes, 0, bytes.Length);
				}
			}
			if (makeGetRequest) {
				req = (HttpWebRequest)HttpWebRequest.Create(fullURI);
			}
			//Supports Authentication if user name and password provided
			if (UserName != null && ! _userName.Equals(String.Empty))    {
				if (Domain != null && ! _domain.Equals(String.Empty)) {
					req.Credentials = new NetworkCredential(UserName, Password, Domain);
				} else {
					req.Credentials = new NetworkCredential(UserName, Password);
				}
			}
			
			Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
			string responseXml;
			// HttpWebRequest throws WebException for error status codes, so in that case no
			// response text reaches Init.
			using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
			{
				Stream resstream = res.GetResponseStream();
				using (StreamReader responseReader =	new StreamReader(resstream, enc))
				{
					responseXml = responseReader.ReadToEnd();
				}
			}
			
			// The full response text goes to the instance chosen from the prefix above.
			data.Init(responseXml);
			
			return data;
		}

		internal B1Data UpdateB1DataToServer(string URI, string dataXML)
		{
			B1Data data = null;
			
			// Only /udt paths can be updated; any other prefix throws before any request is made.
			if (URI.StartsWith("/udt"))
                data = new UDTData();
			else throw new B1ClientEnablerException("Requested an unsupported B1Data type [" + URI + "]");

			WebRequest req = HttpWebRequest.Create(Host + URI);
			req.Method = "POST";
			
			req.ContentType = "text/xml";
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(dataXML);
			// ContentLength must equal the number of bytes written below, and both come from the
			// same UTF-8 encoding of dataXML.
			req.ContentLength = bytes.Length;
			
			if (UserName != null && ! _userName.Equals(String.Empty)) {
				if (Domain != null && ! _domain.Equals(String.Empty)) {
					req.Credentials = new NetworkCredential(UserName, Password, Domain);
				} else {
					req.Credentials = new NetworkCredential(UserName, Password);
				}
			}
			
			Stream outPutStream = req.GetRequestStream();
			outPutStream.Write(bytes, 0, bytes.Length);
			// The body is written and the stream closed before GetResponse sends the request and
			// waits for the reply.
			outPutStream.Close();
			
			Encoding enc = Encoding.GetEncoding("utf-8");
			string responseXml;
			using (WebResponse res = req.GetResponse())
			{
				Stream resstream = res.GetResponseStream();
				using (StreamReader responseReader =	new StreamReader(resstream, enc))
				{
					responseXml = responseReader.ReadToEnd();
				}
			}
			
			data.Init(responseXml);

			return data;
		}
		#endregion
	}
}
