/*
 * Form model for the document email dialog, returned by the controller's Index action and posted
 * back to EmailDocument. DocumentEmailHelper.GetDocumentEmailViewModel fills the recipient lists,
 * selections, customers, sender and show flags. SetAdditionalModelProperties then sets
 * AttachmentName and Subject from the document type and number. The posted-back values are what
 * EmailDocument uses to build and send the PDF.
 */
using Portals.Shared.Models;
using System.Collections.Generic;

namespace Portals.Shared.Email.Models
{
    public class DocumentEmailViewModel
    {
        public List<DocumentEmailRecipient> EmployeeRecipients
        {
            get;
            set;
        }

        public List<string> SelectedEmployeeRecipientIds
        {
            get;
            set;
        }

        public string DefaultEmployeeRecipientId
        {
            get;
            set;
        }

        public bool ShowEmployeeRecipients
        {
            get;
            set;
        }

        public List<DocumentEmailRecipient> CustomerRecipients
        {
            get;
            set;
        }

        public List<string> SelectedCustomerRecipientIds
        {
            get;
            set;
        }

        public List<Choice> Customers
        {
            get;
            set;
        }

        public string SelectedCustomer
        {
            get;
            set;
        }

        public string SelectedCustomerName
        {
            get;
            set;
        }

        public bool ShowCustomers
        {
            get;
            set;
        }

        public string Sender
        {
            get;
            set;
        }

        public string SenderName
        {
            get;
            set;
        }

        public bool CopyToSender
        {
            get;
            set;
        }

        public string FromDisplay
        {
            get;
            set;
        }

        /// <summary>
        /// This is set in Index and read back in EmailDocument as the PDF file name, so whatever
        /// value the client posts is used as it stands.
        /// </summary>
        public string AttachmentName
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
    }
}
