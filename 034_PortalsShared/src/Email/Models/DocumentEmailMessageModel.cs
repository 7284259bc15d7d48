/*
 * Input to DocumentMailer.DocumentEmailMessage and model of its view; subject, recipients,
 * attachment name and media type are copied onto the mail message; ToAddresses must be non-null
 * with valid addresses; Bcc is a single optional address.
 */
using System.Collections.Generic;

namespace Portals.Shared.Email.Models
{
    public class DocumentEmailMessageModel
    {
        public string FromAddress
        {
            get;
            set;
        }

        public string FromName
        {
            get;
            set;
        }

        public List<string> ToAddresses
        {
            get;
            set;
        }

        public string Bcc
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public string AttachmentName
        {
            get;
            set;
        }

        public string AttachmentType
        {
            get;
            set;
        }
    }
}
