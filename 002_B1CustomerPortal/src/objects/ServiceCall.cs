/*
 * Builds the XML body for one new service call by filling a fixed template with the call's field
 * values. Callers fill the properties, usually through MapProperties from the manager's
 * new-service-call parameter dictionary, and then call ReturnFormattedXML. That method rebuilds
 * the string each time through the virtual ProcessXML, so a subclass can change how it is built.
 * Unset text fields start as empty strings, so they become empty elements in the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using B1CustomerPortal.objects.Services;

namespace B1CustomerPortal.objects
{
    public class ServiceCall
    {
        #region Protected Fields
        /// <summary>
        /// Placeholders {0} to {8} are, in order, subject, customer code, contact, manufacturer
        /// serial, internal serial, item code, status, priority and description, and ProcessXML
        /// must pass its arguments in exactly that order.
        /// </summary>
        protected const string RECEIPT_XML = "<BOM xmlns:b1Link='http://www.vendor.example/v1.0/b1Link'><BO><AdmInfo><Object>191</Object><Version>2</Version></AdmInfo><ServiceCalls><row><Subject>{0}</Subject><CustomerCode>{1}</CustomerCode><ContactCode>{2}</ContactCode><ManufacturerSerialNum>{3}</ManufacturerSerialNum><InternalSerialNum>{4}</InternalSerialNum><ItemCode>{5}</ItemCode><Status>{6}</Status><Priority>{7}</Priority><Description>{8}</Description></row></ServiceCalls></BO></BOM>";

        /// <summary>
        /// Created empty in the constructor, so ReturnLineXML can loop over it without a null
        /// check.
        /// </summary>
        protected List<ServiceCallLine> serviceCallLines;
        #endregion

        #region Public Properties

        public string CardCode
        {
            get { return cardCode; }
            set { cardCode = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string ContactCode
        {
            get { return contactCode; }
            set { contactCode = value; }
        }
        public string ManufacturerSerialNum
        {
            get { return manufacturerSerialNum; }
            set { manufacturerSerialNum = value; }
        }
        public string InternalSerialNum
        {
            get { return internalSerialNum; }
            set { internalSerialNum = value; }
        }
        public string ItemCode
        {
            get { return itemCode; }
            set { itemCode = value; }
        }
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        public string Priority
        {
            get { return priority; }
            set { priority = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string PriorityName
        {
            get { return priorityName; }
            set { priorityName = value; }
        }


        #endregion

        #region Protected Properties

        protected string cardCode = string.Empty;
        protected string subject = string.Empty;
        protected string contactCode = string.Empty;
        protected string manufacturerSerialNum = string.Empty;
        protected string internalSerialNum = string.Empty;
        protected string itemCode = string.Empty;
        /// <summary>
        /// Status starts at "-3" rather than empty, so a call that never sets it still writes that
        /// value.
        /// </summary>
        protected string status = "-3";
        protected string priority = string.Empty;
        protected string description = string.Empty;
        protected string priorityName = string.Empty;
        protected string formattedXML = string.Empty;

        #endregion

        #region Constructors
        public ServiceCall()
        {
            serviceCallLines = new List<ServiceCallLine>();
        }
        #endregion

        #region Protected Methods

        protected virtual void ProcessXML()
        {

            // Text fields are HTML-encoded so user text such as "A & B" becomes "A &amp; B" and
            // cannot break the XML, while status and priority are inserted as given.
            formattedXML = string.Format(RECEIPT_XML, HttpUtility.HtmlEncode(subject), HttpUtility.HtmlEncode(cardCode), HttpUtility.HtmlEncode(contactCode), HttpUtility.HtmlEncode(manufacturerSerialNum), HttpUtility.HtmlEncode(internalSerialNum), HttpUtility.HtmlEncode(itemCode), status, priority, HttpUtility.HtmlEncode(description));
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Method to return formatted XML
        /// </summary>
        /// <returns></returns>
        public string ReturnFormattedXML()
        {
            // Rebuilding before returning means property changes made since the previous call
            // always show up in the result.
            ProcessXML();
            return formattedXML;
        }

        /// <summary>
        /// Method That loops service call lines in collection
        /// </summary>
        /// <returns></returns>
        private string ReturnLineXML()
        {
            // Joins each line's XML in list order with no separator, so an empty list gives an
            // empty string.
            StringBuilder sb = new StringBuilder();

            foreach (ServiceCallLine serviceLine in serviceCallLines)
            {
                sb.Append(serviceLine.ReturnFormattedXML());

            }



            return sb.ToString();

        }

        /// <summary>
        /// method to map property values from the new service call parameters
        /// </summary>
        public virtual void MapProperties(ServiceCallsManager serviceCallManager)
        {
            // Each indexer lookup throws KeyNotFoundException if the key is missing, and each cast
            // throws InvalidCastException if the stored value has another type.
            Dictionary<string, object> parameters = serviceCallManager.NewServiceCallParameters;

            CardCode = (string)parameters["bpCode"];
            ContactCode = (string)parameters["contactCode"];
            Description = (string)parameters["description"];
            string attachmentPath = (string)parameters["attachmentPath"];
            // The note is added only when a file was posted and the path is not empty, so a
            // description of "Printer jam" with path "p" becomes "Printer jam", two line breaks,
            // then "Attachment Uploaded: p".
            if ((HttpPostedFile)parameters["postedFile"] != null
                && (string)parameters["attachmentPath"] != string.Empty)
            {
                // This appends to Description, so Description must be assigned before this step.
                Description += Environment.NewLine + Environment.NewLine + "Attachment Uploaded: " + attachmentPath;
            }
            Subject = (string)parameters["subject"];
            Priority = (string)parameters["priority"];
            PriorityName = (string)parameters["priorityName"];



        }
        #endregion
    }
}
