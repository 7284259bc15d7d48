using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SearchEngine.Tests
{
    /// <summary>
    /// A loopback server answering GET /query/{name}.aspx like the B1 Server Enabler does with
    /// accept=application/json: Basic login, then the JSON envelope with the query's rows.
    /// </summary>
    public sealed class FakeEnabler : IDisposable
    {
        public const string UserName = "manager", Password = "secret";
        private readonly HttpListener _listener = new HttpListener();
        public Dictionary<string, string> Rows { get; } = new Dictionary<string, string>();
        public string Status { get; set; } = "OK";
        public List<string> Requests { get; } = new List<string>();
        public string Url { get; }

        public FakeEnabler()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); } catch { return; }
                string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
                if (context.Request.Headers["Authorization"] != expected)
                {
                    context.Response.StatusCode = 401;
                    context.Response.Close();
                    continue;
                }
                Requests.Add(context.Request.Url.PathAndQuery);
                string name = context.Request.Url.AbsolutePath.Replace("/query/", "").Replace(".aspx", "");
                Rows.TryGetValue(name, out var rows);
                string body = "{\"response\":{\"@requestType\":\"schema\",\"uri\":\"" + context.Request.Url.AbsolutePath + "\",\"status\":\"" + Status + "\","
                    + "\"payload\":{\"@schemaDigest\":\"0\",\"querydata\":{\"@queryName\":\"/query/" + name + ".aspx\",\"data\":" + (rows ?? "null") + "}},\"error\":null}}";
                if (rows != null) body = body.Replace("\"data\":" + rows, "\"data\":{\"row\":" + rows + "}");
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
