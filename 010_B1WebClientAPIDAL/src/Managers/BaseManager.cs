/*
 * Sends HTTP requests to the service for the managers and returns the replies as XML documents or
 * JSON text. Each request first calls PrepareURI, which gets the current unit of work from the
 * registry's UOW manager and stores it in a field. PrepareURI also builds the address from that
 * unit's host, the path and the query parameters. Credentials are then read from the stored unit,
 * so PrepareURI must run first. XML GETs can use the cache named by CacheConfig; POSTs and JSON
 * requests bypass it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using B1WebClientAPI.Utilities.Uri;
using System.Net;
using B1WebClientAPI.DAL.Caching;
using B1ClientEnabler.Core;
using System.Runtime.Caching;
using System.IO;
using B1ClientEnabler.Core.UOW;

namespace B1WebClientAPI.DAL.Managers
{
    internal abstract class BaseManager
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        internal static XNamespace REPLY_NAMESPACE = B1ServerEnabler.Utils.WireNamespaces.B1Reply;

        /// <summary>
        /// When null, caching is off entirely; otherwise UseCache gates the read and LoadCache the
        /// write, and both need a CacheManager.
        /// </summary>
        internal RequestCacheConfig CacheConfig { get; set; }

        //The servie Credentials for access to the B1WebAPI.
        private ClientUOW uow;
        /// <summary>
        /// Overwritten by each request with its full address and shared by all calls on one
        /// instance.
        /// </summary>
        private Uri b1WebAPIURI;

        #region Executing Service Requests
        protected XDocument ExecuteRequest(UriPathBuilder pathBuilder, params KeyValuePair<string, object>[] parameters)
        {
            // Stays null on a cache miss, which triggers the web request; a hit is stored again
            // afterwards when LoadCache is set, restarting its expiry.
            XDocument returnDoc = null;
            b1WebAPIURI = PrepareURI(pathBuilder, parameters);
            log.Debug("GET URI: " + b1WebAPIURI.PathAndQuery);

            // The lookup key is the full URI string, query included, so the same path with
            // different parameters is cached separately.
            if (CacheConfig != null && CacheConfig.UseCache && CacheConfig.CacheManager != null)
                returnDoc = CacheConfig.CacheManager.RetrieveB1DataFromCache(b1WebAPIURI.ToString());
            //Get the data
            if (returnDoc == null)
            {
                //create the request
                var request = WebRequest.Create(b1WebAPIURI);
                request.Credentials = GetServiceCredentials(uow);
                //Make the call waiting for a response
                var response = request.GetResponse();
                // The whole reply stream is parsed before the response is closed; a body that is
                // not XML makes Load throw.
                returnDoc = XDocument.Load(response.GetResponseStream());
                response.Close();
            }
            //Cache the result if config says to
            if (CacheConfig != null && CacheConfig.LoadCache && returnDoc != null && CacheConfig.CacheManager != null)
                CacheConfig.CacheManager.CacheB1Data(b1WebAPIURI.ToString(), returnDoc, CacheConfig.CacheDurationInSeconds);

            //return the doc
            return returnDoc;
        }

        protected XDocument ExecuteRequest(UriPathBuilder pathBuilder, string xmlData, params KeyValuePair<string, object>[] parameters)
        {

            log.Debug("Posted XML: " + xmlData);

            b1WebAPIURI = PrepareURI(pathBuilder, parameters);
            //create the request
            var request = WebRequest.Create(b1WebAPIURI);
            request.Credentials = GetServiceCredentials(uow);
            request.Method = "POST";
            request.ContentType = "text/xml";
            byte[] requestData = System.Text.Encoding.UTF8.GetBytes(xmlData);
            // ContentLength counts UTF-8 bytes, not characters, and must be set before
            // GetRequestStream is called.
            request.ContentLength = requestData.Length;
            var requestBody = request.GetRequestStream();
            requestBody.Write(requestData, 0, requestData.Length);
            requestBody.Close();
            //Make the call waiting for a response
            var response = request.GetResponse();
            var returnDoc = XDocument.Load(response.GetResponseStream());
            response.Close();
            return returnDoc;
        }

        protected string ExecuteRequestJson(UriPathBuilder pathBuilder, params KeyValuePair<string, object>[] parameters)
        {
            string returnStr = string.Empty;
            b1WebAPIURI = PrepareURI(pathBuilder, parameters);

            if (string.IsNullOrWhiteSpace(returnStr))
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(b1WebAPIURI);
                
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Credentials = GetServiceCredentials(uow);
                var response = request.GetResponse();
                using (Stream responseStream = response.GetResponseStream())
                {
                    // The body is decoded as UTF-8 and returned unparsed.
                    returnStr = new StreamReader(responseStream, System.Text.Encoding.UTF8).ReadToEnd();
                }
                response.Close();
            }

            return returnStr;
        }




        #endregion Executing Service Requests

        #region Private Helper Methods

        /// <summary>
        /// Assists in the creation of consistent to B1WebAPI URIs.
        /// Automatically adds required params and formats backend url.
        /// </summary>
        /// <param name="pathBuilder">This is the TARGET_CONTROLLER_PATH</param>
        /// <param name="parameters">This is a key value pair of additonal query  parameters to build the query with. Things like orderBy.</param>
        /// <returns></returns>
        private Uri PrepareURI(UriPathBuilder pathBuilder, params KeyValuePair<string, object>[] parameters)
        {

            if (B1ClientRegistry.UOWManager != null)
            {
                uow = B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            }
            else
            {
                // Without a UOW manager in B1ClientRegistry no unit of work can be found, so every
                // request fails here until one is set.
                throw new B1ClientEnablerException("Required UOW Manager has not been set in B1ClientRegistery.");
            }

            
            UriBuilder uriBuilder = new UriBuilder(uow.Host);
            
            // Trim the host path's trailing slash before appending, so a host ending in "/" gives
            // no doubled slash when the builder path starts with one.
            uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + pathBuilder.Path;

            //Add in any query parameters
            if (parameters != null && parameters.Any())
            {
                // Pairs are written as key=value and joined with "&", and a null value becomes
                // empty, so ("top",10),("x",null) gives "top=10&x="; with no parameters the query
                // is set to null, clearing any query on the host.
                uriBuilder.Query = parameters.Select(o => string.Format("{0}={1}", o.Key, o.Value ?? "")).Aggregate((o, p) => o + "&" + p);
            }
            else
                uriBuilder.Query = null;

            return uriBuilder.Uri;
        }

        private static NetworkCredential GetServiceCredentials(ClientUOW uow)
        {
            return new NetworkCredential(uow.UserName, uow.Password);
        }
        #endregion Private Helper Methods

    }
}
