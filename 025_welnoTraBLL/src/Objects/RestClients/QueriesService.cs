/*
 * Loads a query definitions document from the "Info/Queries" endpoint and returns it as a dynamic
 * object. Any response other than HTTP 200 raises a generic exception.
 */
using System;
using System.Dynamic;
using System.Net;
using Newtonsoft.Json;
using RestSharp;

namespace welnoTra.BLL.Objects.RestClients
{
    public class QueriesService
    {
        private readonly IRestClient _client;

        /// <summary>
        /// Accepts any IRestClient, so a different client can be supplied in place of a RestClient
        /// built from a base path.
        /// </summary>
        public QueriesService(IRestClient client)
        {
            _client = client;

        }

        public QueriesService(string apiBasePath)
        {
            _client = new RestClient(apiBasePath);
        }

        public ExpandoObject LoadQueries()
        {
            var req = new RestRequest("Info/Queries");
            var response = _client.Execute(req);
            // A failed transport gives a non-OK status code in RestSharp, so it ends in the same
            // exception as an error status.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<ExpandoObject>(response.Content);
            }
            throw new Exception("Error in service, please check url.\r\nAlso ensure all resx files are valid.");
        }
    }
}
