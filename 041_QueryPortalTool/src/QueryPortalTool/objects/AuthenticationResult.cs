/*
 * Holds an HTTP status and a list of error messages for an authentication attempt; it starts as OK
 * with an empty list, and HasErrors reports whether any message was added.
 */
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace QueryPortalTool.objects
{
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
            Status = HttpStatusCode.OK;
            Errors = new List<string>();
        }
        public HttpStatusCode Status { get; set; }

        public List<string> Errors { get; set; }

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }
    }
}
