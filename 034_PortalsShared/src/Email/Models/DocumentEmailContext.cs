/*
 * Identifies the document being emailed and is posted to both controller actions: card code and
 * owner feed the dialog model, type picks template and names, and the session key locates the
 * HTML.
 */
namespace Portals.Shared.Email.Models
{
    public class DocumentEmailContext
    {
        public string CardCode
        {
            get;
            set;
        }

        public string DocumentKey
        {
            get;
            set;
        }

        public string DocumentNumber
        {
            get;
            set;
        }

        public string DocumentType
        {
            get;
            set;
        }

        public string DocumentSessionKey
        {
            get;
            set;
        }

        public string DocumentOwner
        {
            get;
            set;
        }
    }
}
