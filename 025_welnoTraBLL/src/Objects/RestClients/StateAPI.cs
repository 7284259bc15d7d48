/*
 * Client for a state cache endpoint at "/api/state", placed below any path the host URL already
 * has. Cache posts a value wrapped in a CachedItem, and GetCachedItem fetches one by id as a query
 * parameter. Both go through Execute, which builds a fresh RestClient on BaseURL, adds the
 * AddOnAuthorize header and turns a RestSharp error into an ApplicationException.
 */
using System;
using RestSharp;
using welnoTra.BLL.Objects.RestClients.DOL;

namespace welnoTra.BLL.Objects.RestClients
{
    public class StateAPI
    {
        private string _addOnAuthorizeKey;
        public Uri BaseURL { get; set; }
        private const string _resource = "/api/state";

        public StateAPI(string host, string addOnAuthorizeKey)
        {
            var uriBuilder = new Uri(host);

            var uriAnyPath = uriBuilder.AbsolutePath.Length > 1 ? uriBuilder.AbsolutePath : string.Empty;

            var resource = new Uri(string.Format("{0}{1}", uriAnyPath, _resource), UriKind.Relative);

            BaseURL = new Uri(uriBuilder,resource);
            _addOnAuthorizeKey = addOnAuthorizeKey;
        }

        public CachedItem Cache(object val)
        {
            var request = new RestRequest(Method.POST);
            // RootElement tells RestSharp's deserializer which element of the response holds the
            // data: "CachedItem" for the post and "Item" for the get.
            request.RootElement = "CachedItem";
            request.RequestFormat = DataFormat.Json;

            var cachedItem = new CachedItem() { Value = val };
            request.AddBody(cachedItem);
            return Execute<CachedItem>(request);
        }

        public CachedItem GetCachedItem(string id)
        {
            var request = new RestRequest(Method.GET);
            request.RootElement = "Item";
            request.RequestFormat = DataFormat.Json;
            request.AddParameter("id", id, ParameterType.QueryString);
            return Execute<CachedItem>(request);
        }

        public T Execute<T>(RestRequest request) where T : new()
        {
            // Each call gets a new client, and because the requests have no resource they go to
            // BaseURL itself.
            var client = new RestClient();
            client.BaseUrl = BaseURL;
            request.AddHeader("AddOnAuthorize", _addOnAuthorizeKey);
            var response = client.Execute<T>(request);

            // Only transport or deserialization errors are thrown. A non-success HTTP status
            // without an exception still returns response.Data, which may be left at its default.
            if (response.ErrorException != null)
            {
                throw new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException);
            }
            return response.Data;
        }
    }
}
