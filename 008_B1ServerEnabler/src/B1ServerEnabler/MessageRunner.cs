/*
 * Wraps the SAPbobsCOM messages service of one company, which the constructor fetches once and
 * every other method reuses. Each method gets a COM object from that service, turns it into an XML
 * string, and releases the object in a finally block so it is freed even when a call throws. The
 * string is then parsed with LINQ to XML and written out again. Sending fills a message from
 * caller XML. Reading finds one inbox message by its numeric code. The inbox, outbox and sent
 * lists are wrapped under a named root, and the schema call returns the message interface's XML
 * schema.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using SAPbobsCOM;
using System.Xml.Linq;
namespace B1ServerEnabler
{
    public class MessageRunner : IDisposable
    {

        public string Language { get; set; }
        public SAPbobsCOM.Company runnerCompany { get; set; }
        private CompanyService companySvc;
        private MessagesService messageSvc;
        /// <summary>
        /// The company and messages service objects are kept for the runner's lifetime and shared
        /// by all calls.
        /// </summary>
        public MessageRunner(string language, SAPbobsCOM.Company m_SboCompany)
        {
            Language = language;

            runnerCompany = m_SboCompany;
            companySvc = runnerCompany.GetCompanyService();
            messageSvc = (MessagesService)companySvc
                .GetBusinessService(ServiceTypes.MessagesService);

        }
        /// <summary>
        /// Builds an empty message from the service, fills it from the caller's XML, sends it, and
        /// returns the header the service gives back.
        /// </summary>
        public string SendMessage(string messageXML)
        {
            string returnvar = null;
            Message msg = null;
            MessageHeader msgHdr = null;

            try
            {
                msg = (Message)messageSvc.GetDataInterface(
                    MessagesServiceDataInterfaces.msdiMessage);

                msg.FromXMLString(messageXML);
                msgHdr = messageSvc.SendMessage(msg);
                // If any earlier step throws, the exception leaves the method after the finally
                // block, so the parse below never sees a null string.
                returnvar = msgHdr.ToXMLString();
            }
            finally
            {
                if (msg != null) Marshal.ReleaseComObject(msg);
                if (msgHdr != null) Marshal.ReleaseComObject(msgHdr);
            }

            // Re-serialising through the root element returns just the element, without any XML
            // declaration.
            return XDocument.Parse(returnvar).Root.ToString();


        }

        /// <summary>
        /// int.Parse throws FormatException on a non-numeric id before any service call is made.
        /// </summary>
        internal string getMessageById(string messageId)
        {
         
            int msgId = int.Parse(messageId);

            MessageHeader headerItem = null;
            Message target = null;

            string returnvar = null;
            try
            {
                
                // Only the inbox is searched, by matching each header's Code against the parsed
                // id; Cast is needed to run LINQ over the COM collection.
                headerItem = messageSvc.GetInbox()
                    .Cast<MessageHeader>()
                    .Where(n => n.Code == msgId)
                    .FirstOrDefault();

                target = messageSvc.GetMessage(headerItem);

                returnvar = target.ToXMLString();



            }
            finally
            {
                if (headerItem != null) Marshal.ReleaseComObject(headerItem);
                if (target != null) Marshal.ReleaseComObject(target);

            }
            return XDocument.Parse(returnvar).Root.ToString();

        }

        internal string GetInBoxXML()
        {
            MessageHeaders result = null;

            string returnvar = null;
            try
            {


                result = messageSvc.GetInbox();
                returnvar = result.ToXMLString();


            }
            finally
            {
                if (result != null) Marshal.ReleaseComObject(result);


            }
            return FormatReturnXML(returnvar, "inbox");
        }
        internal string GetOutBoxXML()
        {
            MessageHeaders result = null;

            string returnvar = null;
            try
            {


                result = messageSvc.GetOutbox();
                returnvar = result.ToXMLString();


            }
            finally
            {
                if (result != null) Marshal.ReleaseComObject(result);


            }

            return FormatReturnXML(returnvar, "outbox");
        }

        /// <summary>
        /// Nests the parsed list XML as the only child of a new element, e.g. tag "inbox" around
        /// "&lt;X/&gt;" gives "&lt;inbox&gt;&lt;X /&gt;&lt;/inbox&gt;", so callers can tell which
        /// list they got.
        /// </summary>
        private static string FormatReturnXML(string xml, string tag)
        {
            var headerXml = XElement.Parse(xml);
            var result = new XElement(tag);
            result.Add(headerXml);
            return result.ToString();
        }

        internal string GetSentXML()
        {
            MessageHeaders result = null;

            string returnvar = null;
            try
            {


                result = messageSvc.GetSentMessages();
                returnvar = result.ToXMLString();


            }
            finally
            {
                if (result != null) Marshal.ReleaseComObject(result);


            }
            return FormatReturnXML(returnvar, "sent");
        }
         
        /// <summary>
        /// Returns the schema text of the message data interface, so callers can check XML before
        /// passing it to SendMessage.
        /// </summary>
        internal string GetMessageSchema()
        {

            Message messageDataInterfaceItem = null;

            string returnvar = null;
            try
            {
                messageDataInterfaceItem = (Message)messageSvc.GetDataInterface(
                    MessagesServiceDataInterfaces.msdiMessage);

                returnvar = messageDataInterfaceItem.GetXMLSchema();

            }
            finally
            {
                if (messageDataInterfaceItem != null) Marshal.ReleaseComObject(messageDataInterfaceItem);
            }
            return XDocument.Parse(returnvar).Root.ToString();
        }






        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion
    }
}
