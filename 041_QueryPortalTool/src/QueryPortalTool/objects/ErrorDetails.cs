/*
 * Pairs an HTTP status code with a message and turns itself into a JSON string through Json.NET.
 */
using System.Net;
using System.Web;
using Newtonsoft.Json;

namespace QueryPortalTool.objects
{
    public class ErrorDetails
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            // With default settings the enum is written as its number, e.g.
            // {"StatusCode":404,"Message":"..."}.
            return JsonConvert.SerializeObject(this);
        }
    }
}
