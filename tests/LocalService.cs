using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Suite.Tests
{
    /// <summary>
    /// A service on this machine for the tests (an enabler, a portal, a search engine, a carrier):
    /// plain HTTP/1.1 on a free port of 127.0.0.1, each request answered by a function of it, until
    /// disposed. Its accept loop and each connection (kept open between requests, as HTTP/1.1 has
    /// them) have threads of their own and block on their sockets alone, never on the thread pool,
    /// which the sites in process and the tests beside them share: it answers however busy the
    /// pool is.
    /// </summary>
    internal sealed class LocalService : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<LocalRequest, string> answer;
        private readonly bool basicLogin;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <param name="answer">the reply's body (null: 404); it may set the request's StatusCode and ContentType.</param>
        /// <param name="basicLogin">asks a request without credentials for them (401, Basic), as a site with Basic authentication does.</param>
        public LocalService(Func<LocalRequest, string> answer, bool basicLogin = false)
        {
            this.answer = answer;
            this.basicLogin = basicLogin;
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            new Thread(Accept) { IsBackground = true, Name = "LocalService " + Url }.Start();
        }

        /// <summary>Its address, ending with a slash.</summary>
        public string Url { get; }

        /// <summary>The requests answered, in order (those asked for credentials are not among them).</summary>
        public List<LocalRequest> Requests { get; } = new List<LocalRequest>();

        /// <summary>A free port of this machine, taken and let go, for a service another program starts.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // One connection: its requests in turn, until the caller closes it or asks to, or the
        // service is disposed.
        private void Serve(TcpClient client)
        {
            lock (clients)
            {
                clients.Add(client);
            }
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string connection;
                    LocalRequest request;
                    do
                    {
                        request = LocalRequest.Read(stream, Url);
                        byte[] content = Encoding.UTF8.GetBytes(Answer(request));
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + request.StatusCode + " " + (HttpStatusCode)request.StatusCode + "\r\n"
                            + (request.StatusCode == 401 ? "WWW-Authenticate: Basic realm=\"local\"\r\n" : string.Empty)
                            + "Content-Type: " + request.ContentType + "\r\nContent-Length: " + content.Length + "\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(content, 0, content.Length);
                    }
                    while (!request.Headers.TryGetValue("Connection", out connection) || !connection.Equals("close", StringComparison.OrdinalIgnoreCase));
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    // The caller closed the connection, or the service was disposed.
                }
            }
            lock (clients)
            {
                clients.Remove(client);
            }
        }

        private string Answer(LocalRequest request)
        {
            if (basicLogin && request.User == null)
            {
                request.StatusCode = 401;
                return string.Empty;
            }
            lock (Requests)
            {
                Requests.Add(request);
            }
            string body;
            try
            {
                body = answer(request);
            }
            catch (Exception ex)
            {
                request.StatusCode = 500;
                return ex.ToString();
            }
            if (body == null)
            {
                request.StatusCode = 404;
            }
            return body ?? string.Empty;
        }
    }

    /// <summary>A request to a LocalService, and the status and content type of its reply.</summary>
    internal sealed class LocalRequest
    {
        public string HttpMethod { get; private set; }
        /// <summary>The path and query as sent.</summary>
        public string RawUrl { get; private set; }
        public Uri Url { get; private set; }
        public string Body { get; private set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The Basic credentials sent, or null.</summary>
        public string User { get; private set; }
        public string Password { get; private set; }
        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; } = "text/xml";

        internal static LocalRequest Read(Stream stream, string serviceUrl)
        {
            var request = new LocalRequest();
            string[] requestLine = ReadLine(stream).Split(' ');
            request.HttpMethod = requestLine[0];
            request.RawUrl = requestLine[1];
            request.Url = new Uri(new Uri(serviceUrl), request.RawUrl);
            for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            string value;
            if (request.Headers.TryGetValue("Authorization", out value) && value.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(6).Trim()));
                request.User = credentials.Substring(0, credentials.IndexOf(':'));
                request.Password = credentials.Substring(credentials.IndexOf(':') + 1);
            }
            // No "100 Continue" is sent for "Expect: 100-continue": Mono's client sends the body
            // without waiting for it, and now and then lost a reply that came close behind it.
            var body = new MemoryStream();
            if (request.Headers.TryGetValue("Content-Length", out value))
            {
                Copy(stream, body, int.Parse(value));
            }
            request.Body = Encoding.UTF8.GetString(body.ToArray());
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                {
                    throw new IOException("The connection closed within the request.");
                }
                line.Append((char)b);
            }
            return line.ToString().TrimEnd('\r');
        }

        private static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                int read = from.Read(buffer, 0, Math.Min(count, buffer.Length));
                if (read <= 0)
                {
                    throw new IOException("The connection closed within the request.");
                }
                to.Write(buffer, 0, read);
                count -= read;
            }
        }
    }
}
