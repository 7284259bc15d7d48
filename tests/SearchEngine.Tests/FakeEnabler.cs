using System;
using System.Collections.Generic;
using Suite.Tests;

namespace SearchEngine.Tests
{
    /// <summary>
    /// A loopback server answering GET /query/{name}.aspx like the B1 Server Enabler does with
    /// accept=application/json: Basic login, then the JSON envelope with the query's rows.
    /// </summary>
    public sealed class FakeEnabler : IDisposable
    {
        public const string UserName = "manager", Password = "secret";
        private readonly LocalService _service;
        public Dictionary<string, string> Rows { get; } = new Dictionary<string, string>();
        public string Status { get; set; } = "OK";
        public List<string> Requests { get; } = new List<string>();
        public string Url => _service.Url;

        public FakeEnabler()
        {
            _service = new LocalService(Answer);
        }

        private string Answer(LocalRequest request)
        {
            request.ContentType = "application/json";
            if (request.User != UserName || request.Password != Password)
            {
                request.StatusCode = 401;
                return "";
            }
            lock (Requests) Requests.Add(request.Url.PathAndQuery);
            string name = request.Url.AbsolutePath.Replace("/query/", "").Replace(".aspx", "");
            Rows.TryGetValue(name, out var rows);
            string body = "{\"response\":{\"@requestType\":\"schema\",\"uri\":\"" + request.Url.AbsolutePath + "\",\"status\":\"" + Status + "\","
                + "\"payload\":{\"@schemaDigest\":\"0\",\"querydata\":{\"@queryName\":\"/query/" + name + ".aspx\",\"data\":" + (rows ?? "null") + "}},\"error\":null}}";
            if (rows != null) body = body.Replace("\"data\":" + rows, "\"data\":{\"row\":" + rows + "}");
            return body;
        }

        public void Dispose() => _service.Dispose();
    }
}
