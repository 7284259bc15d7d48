using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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
        public async Task Item_updates_go_to_the_search_engine_item_routes()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var requests = new List<string>();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                var server = Task.Run(() =>
                {
                    for (var i = 0; i < 2; i++)
                    {
                        var context = http.GetContext();
                        requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }
                });

                var service = new CatalogService("http://127.0.0.1:" + port + "/");
                dynamic item = new ExpandoObject();
                item.ItemCode = "A100";
                service.Update((ExpandoObject)item);
                service.Update("A100");
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(10000)));
            }

            Assert.Equal(new[] { "POST /api/items", "GET /api/items/A100/rebuild" }, requests);
        }
    }
}
