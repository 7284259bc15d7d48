/*
 * JSON result of the document email actions. A new instance reports Success true with an empty
 * error list; HasErrors follows the list, so code that adds an error must also set Success false
 * itself.
 */
using Portals.Shared.Models;
using System.Collections.Generic;

namespace Portals.Shared.Email.Models
{
    public class DocumentEmailStatusResult
    {
        public DocumentEmailStatusResult()
        {
            Success = true;
            Errors = new List<Error>();
        }

        public int ActivityCode
        {
            get;
            set;
        }

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }

        public bool Success
        {
            get;
            set;
        }

        public List<Error> Errors
        {
            get;
            set;
        }
    }
}
