/*
 * A selectable email recipient that extends Choice with an id, an address and a Type code;
 * DocumentEmailRecipientType defines "E" for employee and "C" for customer.
 */
using Portals.Shared.Models;

namespace Portals.Shared.Email.Models
{
    public class DocumentEmailRecipient : Choice
    {
        public string Id
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }
    }

    public class DocumentEmailRecipientType
    {
        public const string EMPLOYEE = "E";
        public const string CUSTOMER = "C";
    }

}
