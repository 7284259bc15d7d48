using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Options;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace B1SearchEngine.Services
{
    /// <summary>
    /// Reads the items to index from the B1 Server Enabler's stored queries
    /// (GET {Host}/query/{name}.aspx?...&amp;accept=application/json, Basic login). Each query's
    /// columns are the item's JSON fields; the counts query returns the IndexItemCounts columns.
    /// </summary>
    public class B1EnablerIndexDataService : IIndexDataService
    {
        private const string ALL_ITEMS_QUERY = "SearchEngineItems";
        private const string ITEM_QUERY = "SearchEngineItem";                   // @ItemCode
        private const string ITEM_COUNTS_QUERY = "SearchEngineItemCounts";
        private const string ITEMS_BETWEEN_QUERY = "SearchEngineItemsBetween";  // @StartNum, @EndNum
        private const string ITEMS_TO_UPDATE_QUERY = "SearchEngineItemsToUpdate"; // @LastB1TimeStamp

        private readonly B1Enabler _options;
        private readonly HttpClient _client = new HttpClient();

        public B1EnablerIndexDataService(IOptions<B1Enabler> optionsAccessor)
        {
            _options = optionsAccessor.Value;
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_options.UserName}:{_options.Password}")));
        }

        public string GetAll() => RunQuery(ALL_ITEMS_QUERY);

        public string Get(string itemCode) => RunQuery(ITEM_QUERY, ("ItemCode", itemCode));

        public IndexItemCounts GetNumberOfItems()
        {
            string counts = RunQuery(ITEM_COUNTS_QUERY);
            return counts == null ? null : JsonConvert.DeserializeObject<IndexItemCounts>(counts);
        }

        public string GetItemsBetween(int startNum, int endNum) => RunQuery(ITEMS_BETWEEN_QUERY, ("StartNum", startNum.ToString()), ("EndNum", endNum.ToString()));

        public string GetItemsToUpdate(long lastB1TimeStamp) => RunQuery(ITEMS_TO_UPDATE_QUERY, ("LastB1TimeStamp", lastB1TimeStamp.ToString()));

        /// <summary>
        /// The reply's rows as JSON: an object for one row, an array for more, null for none.
        /// </summary>
        private string RunQuery(string queryName, params (string Name, string Value)[] parameters)
        {
            var query = parameters.Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value ?? string.Empty))
                .Concat(new[] { "accept=application/json" });
            string reply = _client.GetStringAsync($"{_options.Host.TrimEnd('/')}/query/{queryName}.aspx?{string.Join("&", query)}").GetAwaiter().GetResult();
            JToken response = JObject.Parse(reply)["response"];
            if ((string)response["status"] != "OK")
            {
                throw new InvalidOperationException($"Query {queryName} answered {response["status"]}: {response["error"]}");
            }
            return response.SelectToken("payload.querydata.data.row")?.ToString(Formatting.None);
        }
    }
}
