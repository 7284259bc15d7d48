/*
 * Queues an XML payload for a business object as a new work-flow message in a named folder, and
 * returns the new message's id as a string. The company-name constructor must be used, since it
 * builds the RunnerFactory and the work-flow service; the parameterless one leaves both null.
 * Before storing, the incoming XML is made parseable: Referer and Entry-Point values are wrapped
 * in CDATA, DOCTYPE declarations are stripped, and external resolution is turned off.
 */
using System;
using System.Text;
using B1WebAPI.WorkFlow.DAL;
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Xml;
using log4net;
using System.Reflection;
using System.Text.RegularExpressions;  

namespace B1ServerEnabler
{
    public class WorkFlowMessageManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string companyName;
        private RunnerFactory rf;
        private welteviaWorkFlowService service;

        public WorkFlowMessageManager()
        {}

        public WorkFlowMessageManager(string companyName)
        {
            this.companyName = companyName;
            CreateServerObjects();
        }

        /// <summary>
        /// The runner factory must be created first, because the service's connection string is
        /// generated from it.
        /// </summary>
        private void CreateServerObjects()
        {
            log.Debug("Creating runner factory and UOW objects.");
            this.rf = new RunnerFactory(this.companyName);
            this.service = new welteviaWorkFlowService(this.rf.GenerateConnectionString());
            log.Debug("Successfully created runner factory and UOW objects.");
        }

        /// <summary>
        /// The new message starts with no branch, work flow, action index or retries. If no folder
        /// matches folderName, an exception is thrown and nothing is stored.
        /// </summary>
        public string InsertObjectIntoMessageQueue(string rawxml, string b1objectType, string documentID, string b1Key, string folderName, string transType = "A", string messageName = "")
        {
            log.Debug("Begin InsertObjectIntoMessageQueue " + DateTime.Now.ToString());
            string result = string.Empty;

            XmlDocument rawXmlDocument = this.LoadDocFromXmlString(rawxml);

            // The XML is stored as a .NET string, so the declaration is made to say UTF-16 to
            // match. The cast relies on the declaration being the document's first child when the
            // text begins with one.
            if (rawxml.Trim().StartsWith("<?xml version="))
            {
                ((System.Xml.XmlDeclaration)rawXmlDocument.FirstChild).Encoding = "UTF-16";
            }
            
            WorkFlowMessage workFlowMessage = new WorkFlowMessage();
            workFlowMessage.BranchName = string.Empty;
            workFlowMessage.WorkFlowName = string.Empty;
            workFlowMessage.ActionIndex = 0;
            workFlowMessage.SystemMessage = "New " + b1objectType + " Integration Message";
            // InnerXml includes the declaration, so the stored text keeps the updated encoding.
            workFlowMessage.MessageXML = rawXmlDocument.InnerXml;
            workFlowMessage.B1ObjectType = b1objectType;
            workFlowMessage.B1ObjectKey = b1Key;
            workFlowMessage.B1TransactionType = transType;
            workFlowMessage.MessageName = messageName;
            WorkFlowFolder wff = this.service.FindWorkFlowFolderByName(folderName);
            
            if (wff == null)
            {
                throw new Exception("Cannot find folder with name " + folderName);
            }
            
            workFlowMessage.WorkFlowFolder = wff;
            workFlowMessage.NextRetry = null;
            workFlowMessage.RetryCount = 0;
            workFlowMessage.DateCreated = DateTime.Now;
            workFlowMessage.DateModified = DateTime.Now;
            this.service.AddWorkFlowMessage(workFlowMessage);
            log.Debug("Message inserted at " + DateTime.Now.ToString() + " with id #" + workFlowMessage.Id.ToString());
            log.Debug("End InsertObjectIntoMessageQueue");
            return workFlowMessage.Id.ToString();
        }

        public void UpdateObjectInMessageQueue(string rawxml, string requestType, string transactionID)
        {
            throw new Exception("Not implemented");
        }

        public void DeleteObjectFromMessageQueue(string transactionID, string deleteRemarks, string requestType)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Loads the text into an XmlDocument with no resolver, so no external entities or DTDs are
        /// fetched.
        /// </summary>
        private XmlDocument LoadDocFromXmlString(string dataXML)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string safeXML = string.Empty;

            // For example, "<Referer>a&b</Referer>" becomes "<Referer><![CDATA[a&b]]></Referer>"
            // and loads without an error. Because ".+" does not cross newlines, only single-line
            // values are wrapped.
            Regex refererRegEx = new Regex("<Referer>(.+)</Referer>");
            safeXML = refererRegEx.Replace(dataXML, "<Referer><![CDATA[$1]]></Referer>");

            Regex entryPointRegEx = new Regex("<Entry-Point>(.+)</Entry-Point>");
            safeXML = entryPointRegEx.Replace(safeXML, "<Entry-Point><![CDATA[$1]]></Entry-Point>");

            // Any DOCTYPE up to its first '>' is removed before loading.
            safeXML = Regex.Replace(safeXML, "<!DOCTYPE.+?>", string.Empty);
            doc.LoadXml(safeXML);
            return doc;
        }
    }
}
