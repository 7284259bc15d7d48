using System.Collections.Generic;
using System.Dynamic;
using welnoTra.BLL.Objects.RestClients;
using Xunit;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// CatalogService calls the search engine's item routes (api/items, api/items/{code}/rebuild).
    /// </summary>
    public class CatalogServiceTests
    {
        [Fact]
        public void Item_updates_go_to_the_search_engine_item_routes()
        {
            var requests = new List<string>();
            using (var searchEngine = new LocalService(request => { requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath); return ""; }))
            {
                var service = new CatalogService(searchEngine.Url);
                dynamic item = new ExpandoObject();
                item.ItemCode = "A100";
                service.Update((ExpandoObject)item);
                service.Update("A100");
            }

            Assert.Equal(new[] { "POST /api/items", "GET /api/items/A100/rebuild" }, requests);
        }
    }
}
