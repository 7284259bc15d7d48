/*
 * Wraps RestSharp calls to a catalog web API rooted at the given base path, mostly under
 * "api/items". Items can be posted, rebuilt one at a time, rebuilt all at once in the background,
 * fetched by id or searched, and the JSON results are read with Json.NET into ExpandoObject or
 * typed lists. Several private or public data methods return null, so their public getters fall
 * back to fixed lists instead of calling the service. CollectionSearch also records the URL it
 * requested in RequestURL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;
using log4net;
using System.Reflection;

namespace welnoTra.BLL.Objects.RestClients
{
    public class CatalogService
    {
        /// <summary>
        /// One logger, named after this class, is shared by all instances.
        /// </summary>
        protected static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);        
        private RestClient _client;
        /// <summary>
        /// Only CollectionSearch sets this. It holds the URL of the most recent collection query.
        /// </summary>
        public string RequestURL { get; set; }
        
        public CatalogService(string apiBasePath)
        {
            _client = new RestClient(apiBasePath);
        }
        
        /// <summary>
        /// Posts the whole object as the JSON body to "api/items", and ignores the response.
        /// </summary>
        public void Update(ExpandoObject item)
        {
            RestRequest req = new RestRequest("api/items", Method.POST);
            // The ExpandoObject's dynamic members are serialized as the properties of one JSON
            // object.
            req.AddJsonBody(item);
            _client.Execute(req);
        }
        
        /// <summary>
        /// Asks the service to re-index this one item from its data.
        /// </summary>
        public void Update(string itemCode)
        {
            _log.Debug("Building request");
            // This is a GET on the item's rebuild path. The response is only written to the debug
            // log, so a failed call does not raise an error here.
            RestRequest req = new RestRequest(String.Format("api/items/{0}/rebuild", itemCode), Method.GET);
            _log.Debug(string.Format("Request resource: {0}",  req.Resource));
            var response = _client.Execute(req);
            _log.Debug(string.Format("Service Response: {0}, {1}, {2}", response.StatusCode, response.StatusDescription, response.Content));
        }
        
        public void UpdateAllProducts()
        {
            RestRequest req = new RestRequest(String.Format("api/items/update"), Method.GET);
            //response handler
            Action<IRestResponse> responseAction = response =>
            {
                Logit(response);
            };
            // ExecuteAsync returns at once, so this method finishes before the server answers, and
            // the logging callback runs when the response arrives.
            _client.ExecuteAsync(req, responseAction);
        }
        
        //Just used to log
        private void Logit(IRestResponse response)
        {
            _log.Debug(string.Format("Service Response: {0}, {1}, {2}", response.StatusCode, response.StatusDescription, response.Content));
        }

        public ExpandoObject GetProduct(String productId)
        {
            // With no method given, RestSharp sends a GET. The status is not checked, so the body
            // is deserialized whatever it contains.
            var req = new RestRequest("api/items/" + productId);
            var result = _client.Execute(req);
            return JsonConvert.DeserializeObject<ExpandoObject>(result.Content);
        }

        public IEnumerable<ExpandoObject> GetProductListByCollection(string collectionName)
        {            
            // Always returns null, so callers must handle a null sequence.
            return null;
        }

        public List<string> GetCollectionList()
        {
            // Returns a fixed list of three values without calling the service.
            return new List<string>
            {
                "1",
                "2",
                "3",
            };
        }

        public IEnumerable<ExpandoObject> GetCollections()
        {
            return null;
        }

        public List<string> GetWebCodesFromCollection(string collection)
        {

            var resultList = new List<string>();
            var webCodes = CollectionSearch(collection);
            // A null search result gives an empty list rather than null. Each hit contributes its
            // ItemCode in the order the service returned them.
            if (webCodes != null)
            {
                webCodes.ForEach( x => resultList.Add(x.ItemCode));
            }

            return resultList;
        }

        public List<ItemSearchResult> CollectionSearch(string collection)
        {
            var req = new RestRequest(string.Format("api/items?query={0}", collection));
            // Built with the same query text as the request, and recorded whatever the outcome of
            // the call.
            RequestURL = _client.BaseUrl + "/" + string.Format("api/items?query={0}", collection);
            var jsonString = _client.Execute(req).Content;
            return JsonConvert.DeserializeObject<List<ItemSearchResult>>(jsonString);
        }

        public List<string> GetWebCodesFromSearch(string query) 
        {
            // Each search hit must have a "Code" entry. A missing key throws KeyNotFoundException.
            return ProductSearch(query).Select( x => ((IDictionary<string, object>)x)["Code"].ToString()).ToList();
        }

        public IEnumerable<ExpandoObject> ProductSearch(string query) 
        {
            // A "*" is appended to the query, so "shoe" is sent as query=shoe*, whereas
            // CollectionSearch sends its text unchanged.
            var req = new RestRequest(string.Format("api/items?query={0}*", query));
            var jsonString = _client.Execute(req).Content;
            return JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(jsonString);
        }

        public SortFieldInfo CollectionSortFieldList()
        {
            var req = new RestRequest("api/items/indexdetails");
            var jsonString = _client.Execute(req).Content;
            return JsonConvert.DeserializeObject<SortFieldInfo>(jsonString);
        }

        public List<string> GetSmartFilterFieldsList()
        {
            var items = SmartFilterFieldsList();
            // SmartFilterFieldsList always returns null, so the three fixed field names are what
            // callers receive.
            if (items == null)
            {
                return new List<string>
                {
                    "WebName",
                    "Help Text",
                    "Description",
                };
            }

            // When a list is present, each element must have a "Field" entry.
            return items.Select(x => ((IDictionary<string, object>)x)["Field"].ToString()).ToList();
        }

        public IEnumerable<ExpandoObject> SmartFilterFieldsList()
        {
            return null;
        }

        public List<string> GetTemplateNameList()
        {
            // TempalteNameList always returns null, so the fixed template names are returned.
            var items = TempalteNameList();
            if (items == null)
            {
                return new List<string>
                {
                    "Template1",
                    "Template2",
                    "Template3",
                };
            }

            return items.Select(x => ((IDictionary<string, object>)x)["Name"].ToString()).ToList();
        }


        private IEnumerable<ExpandoObject> TempalteNameList()
        {
            return null;
        }

        public List<ItemSearchResult> GetSmartFilterResultList(string FilterSearchString)
        {
            // The filter string is passed through unchanged as the "query" value of a collection
            // search.
            return CollectionSearch(FilterSearchString);
        }

        private IEnumerable<ExpandoObject> SmartFilterResultList(string FilterSearchString)
        {
            return null;
        }

        public Dictionary<string, string> GetStorefrontList()
        {
            var returnDictionary = new Dictionary<string, string>();
            var items = StorefrontList();
            // StorefrontList always returns null, so this branch fills the dictionary with three
            // fixed id-to-name pairs.
            if (items == null)
            {
                returnDictionary.Add("1", "storefront1");
                returnDictionary.Add("2", "storefront2");
                returnDictionary.Add("3", "storefront3");
            }

            return returnDictionary;
        }

        private IEnumerable<ExpandoObject> StorefrontList()
        {
            return null;
        }
    }
}
