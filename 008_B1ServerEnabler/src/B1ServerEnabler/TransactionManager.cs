using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;
using System.Reflection;

using ZedData;
using B1ServerEnabler.Utils;
using log4net;
using Ionic.Zip;
using SAPbobsCOM;

using B1IntegrationDAL.Messages;
using Message = B1IntegrationDAL.Messages.Message;

namespace B1ServerEnabler
{
    public class TransactionManager
    {
        /// <summary>
        /// This is set only by the string constructor. The parameterless constructor creates none
        /// of the DAL objects, so the queue methods fail on an instance built that way.
        /// </summary>
        private string companyName;

        private RunnerFactory rf;
        /// <summary>
        /// The sequencer, unit of work and managers are created once per instance. Every queue call
        /// on an instance commits through the same unit of work.
        /// </summary>
        private ZedData.ZedTableUniqueSequencer sequencer;
        private ZedData.ZedUnitOfWork uow;
        private B1IntegrationDAL.MessageManager mman;
        private B1IntegrationDAL.FolderManager foldMan;
        private B1IntegrationDAL.MessageTypeManager typeMan;
        private B1IntegrationDAL.Messages.MessageType msgtype;

        public TransactionManager()
        {
        }

        public TransactionManager(string companyName)
        {
            this.companyName = companyName;

            this.CreateServerObjects();
        }

        private B1IntegrationDAL.Messages.MessageType FindMessageTypeFromRequest(string reqType)
        {
            IList<B1IntegrationDAL.Messages.MessageType> types =  this.typeMan.FindMessageTypeByName(reqType);
            if (types.Count == 0)
            {
                throw new Exception("Message Type Not Found!" + reqType);
            }

            //return the first one
            return types[0];
        }

        private void CreateServerObjects()
        {
            log.Debug("Creating runner factory and UOW objects.");

            this.rf = new RunnerFactory(this.companyName);

            // The sequencer and the unit of work share one connection string and the same managed
            // types, so ids assigned by the sequencer match the tables the unit of work writes.
            this.sequencer = new ZedTableUniqueSequencer(this.rf.GenerateConnectionString(),
                B1IntegrationDAL.B1IntegrationUtility.ManagedTypes,
                1);

            this.uow = new ZedUnitOfWork(this.rf.GenerateConnectionString(),
                B1IntegrationDAL.B1IntegrationUtility.ManagedTypes,
                this.sequencer);

            this.mman = new B1IntegrationDAL.MessageManager(this.uow);

            this.foldMan = new B1IntegrationDAL.FolderManager(this.uow);

            this.typeMan = new B1IntegrationDAL.MessageTypeManager(this.uow);

            log.Debug("Successfully created runner factory and UOW objects.");
        }

        #region Methods for managing integration framework transactions

        /// <summary>
        /// Inserts into the Business1Integration Message Queue database the serialized object contained in the supplied xml string.  
        /// These objects are moved into the SAP database periodically by the B1IntegrationService. 
        /// </summary>
        /// <param name="rawxml">A well formed xml object string to be added into the m_message table as NEW.</param>
        /// <param name="requestType">The name of the message type of the request.</param>
        /// <param name="setFolder">Not used; the message is always placed in the new document folder.</param>
        /// <param name="b1Key">The SAP key, used both as document id and as linked Business One key.</param>
        /// <param name="uowCommit">Not used; the unit of work is always committed.</param>
        /// <returns>The transaction ID of the message added into the database.</returns>
        public string InsertObjectIntoMessageQueue(string rawxml, string requestType, bool setFolder, string b1Key, bool uowCommit)
        {
            // A null folder makes the full overload use the new-document folder, and b1Key doubles
            // as the document id.
            return this.InsertObjectIntoMessageQueue(rawxml,requestType, null, b1Key, b1Key, uowCommit);
        }

        public string InsertObjectIntoMessageQueue(string rawxml, string requestType, Folder folder, string documentID, string b1Key, bool uowCommit)
        {
            log.Debug("Begin InsertObjectIntoMessageQueue " + DateTime.Now.ToString());
            string transid = string.Empty;

            // This throws when no message type matches the name. When several match, the first is
            // used and kept in a field shared by later calls.
            this.msgtype = FindMessageTypeFromRequest(requestType);

            XmlDocument xmldoc = LoadDocFromXmlString(rawxml);

            // When the raw text begins with an XML declaration, the loaded document's first child
            // is that declaration, and its encoding is rewritten to UTF-16 before InnerXml is
            // stored. The cast assumes no whitespace or comment precedes the declaration once
            // trimmed.
            if (rawxml.Trim().StartsWith("<?xml version=")) ((XmlDeclaration)xmldoc.FirstChild).Encoding = "UTF-16";

            string docid = ExtractPayloadId(xmldoc, this.msgtype.DocumentIdXPath);

            Message existingmessage = null;

            // Both a null and an empty payload id skip the lookup, so such payloads always become
            // new messages.
            if (docid != null && docid != string.Empty)
            {
                existingmessage = this.mman.FindActiveIntegrationMessage(this.msgtype.Id.ToString(), docid);
            }

            // A message is written only when none is active for this type and document id, or the
            // active one still allows its data to change. Otherwise the else branch logs and
            // throws, and nothing is registered or committed.
            if (existingmessage == null || existingmessage.CanChangeMessageData)
            {
                transid = Guid.NewGuid().ToString();

                //new message
                if (existingmessage == null)
                {
                    existingmessage = new Message();
                    existingmessage.TransactionId = transid;
                    // The id is assigned from the sequencer before RegisterInsert, so the unit of
                    // work sees a keyed object at commit.
                    this.sequencer.SetNextId(existingmessage);
                    this.uow.RegisterInsert(existingmessage);
                }
                else //update existing
                {
                    // An update keeps the existing transaction id, so callers get the same id back
                    // on every resubmission. The fresh Guid generated above is then discarded.
                    transid = existingmessage.TransactionId;
                    this.uow.RegisterUpdate(existingmessage);
                }

                //setting new or updated message
                existingmessage.DateReceived = DateTime.Now;

                // An empty documentID falls back to the id read from the payload. A null
                // documentID is not equal to string.Empty, so it is stored as null rather than
                // falling back.
                if (documentID != string.Empty)
                {
                    existingmessage.DocumentId = documentID;
                }
                else
                {
                    existingmessage.DocumentId = docid;
                }

                // An empty b1Key leaves any existing linked key on an updated message untouched. A
                // null b1Key is stored.
                if (b1Key != string.Empty)
                {
                    existingmessage.LinkedBusinessOneKey = b1Key;
                }

                existingmessage.XMLString = xmldoc.InnerXml;
                existingmessage.Subject = "New " + requestType + " Integration Message";
                existingmessage.ProcessingMessage = "Waiting to be processed by the B1Integration Service.";
                //set the folder
                if (folder != null)
                {
                    existingmessage.Folder = folder;
                }
                else
                {
                    existingmessage.Folder = this.foldMan.FindFolderById(Convert.ToInt32(Folder.FolderType.New));
                }

                existingmessage.MessageType = this.msgtype;
                existingmessage.Archived = 0;

                this.uow.Commit();                

            }
            else
            {
                string message = "The transaction with document id #" + existingmessage.DocumentId
                   + " and transaction ID #" + existingmessage.TransactionId
                   + " cannot be updated. Message with ID #" + existingmessage.Id.ToString()
                   + " already exists in queue.";

                log.Error(message);

                throw new Exception(message);
            }

            log.Debug("End InsertObjectIntoMessageQueue");

            return transid;
        }

        /// <summary>
        /// NOT IMPLEMENTED.
        /// </summary>
        /// <param name="rawxml"></param>
        /// <param name="requestType"></param>
        public void UpdateObjectInMessageQueue(string rawxml, string requestType, string transactionID)
        {
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// NOT IMPLEMENTED.
        /// </summary>
        /// <param name="transactionID"></param>
        public void DeleteObjectFromMessageQueue(string transactionID, string deleteRemarks, string requestType)
        {
            throw new Exception("Not implemented");
        }

        #endregion
            
        #region Methods for managing B1 Objects

        /// <summary>
        /// Inserts a new B1 object in the B1 database, directly from an xml string 
        /// using the SAPbobsCOM dll.
        /// </summary>
        /// <param name="rawxml">The xml object to insert into B1.</param>
        /// <param name="objectTypeString">The type of object to insert (as string).</param>
        /// <returns>The new object's key in B1.</returns>
        public string InsertB1ObjectFromXML(string rawxml, string objectTypeString)
        {
            log.Debug("TransactionManager.InsertB1ObjectFromXML: starting method");

            string newObjectKey = string.Empty;
            // SBO links are stripped from the XML before the DI API reads it.
            string newRawXml = Utility.StripSboLinks(rawxml);
            BoObjectTypes objectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), objectTypeString, true);

            log.Debug("TransactionManager.InsertB1ObjectFromXML: Getting RunnerFactory");
            RunnerFactory rf = new RunnerFactory(this.companyName);
            log.Debug("TransactionManager.InsertB1ObjectFromXML: Getting B1 Company Object");
            SAPbobsCOM.Company company = rf.GetCompany();
            
            // The company object from the factory is locked so that concurrent calls on it do not
            // interleave transactions or the XMLAsString setting.
            lock (company)
            {
                log.Debug("TransactionManager.InsertB1ObjectFromXML: Starting Transaction");
                company.StartTransaction();

                object businessObject = null;

                try
                {
                    log.Debug(string.Format("TransactionManager.InsertB1ObjectFromXML: Getting a {0} object from DI-API", objectTypeString));
                    businessObject = company.GetBusinessObject(objectType);

                    Type objectTypeReflector = businessObject.GetType();

                    DataBrowser dataBrowser = (DataBrowser)objectTypeReflector.InvokeMember("Browser", BindingFlags.GetProperty, null, businessObject, null);

                    // XMLAsString must be set before ReadXml, so that the first argument is taken
                    // as XML text rather than a file path.
                    company.XMLAsString = true;
                    dataBrowser.ReadXml(newRawXml, 0);

                    log.Debug("TransactionManager.InsertB1ObjectFromXML: Adding object to B1");
                    //Add method returns 0 as success, an error code as fail
                    int result = (int)objectTypeReflector.InvokeMember("Add", BindingFlags.InvokeMethod, null, businessObject, null);
                    // Add returns 0 on success. Any other value is turned into an exception
                    // carrying the DI API's last error code and text, which triggers rollback
                    // below.
                    if (result != 0)
                    {
                        int errcode = 0;
                        string errmsg = string.Empty;
                        company.GetLastError(out errcode, out errmsg);
                        throw new Exception(errcode.ToString() + " - " + errmsg);
                    }

                    log.Debug("TransactionManager.InsertB1ObjectFromXML: Starting commit");
                    // The transaction is ended only if still open, so a commit never runs without
                    // an active transaction.
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }
                    log.Debug("TransactionManager.InsertB1ObjectFromXML: commit completed");

                    log.Debug("TransactionManager.InsertB1ObjectFromXML: Getting new object key");
                    // The new key is read after the commit. It is the code the DI API reports for
                    // the last added object.
                    company.GetNewObjectCode(out newObjectKey);

                    return newObjectKey;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    // Rollback is guarded by InTransaction, because the failure may come after the
                    // commit already ended the transaction.
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_RollBack);
                    }
                    // `throw ex` resets the stack trace to this line; the original is only in the
                    // logged exception.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Updates an existing B1 object in the B1 database, directly from 
        /// an xml string using the SAPbobsCOM dll.
        /// </summary>
        /// <param name="rawxml">The xml string to use for the update.</param>
        /// <param name="objectTypeString">The type of object to update as string.</param>
        /// <param name="key">The key of the object to update as array of objects.</param>
        public void UpdateB1ObjectFromXML(string rawxml, string objectTypeString, object[] key)
        {
            string newRawXml = Utility.StripSboLinks(rawxml);
            BoObjectTypes objectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), objectTypeString, true);

            RunnerFactory rf = new RunnerFactory(this.companyName);
            SAPbobsCOM.Company company = rf.GetCompany();
            lock (company)
            {
                company.StartTransaction();

                object businessObject = null;

                try
                {
                    businessObject = company.GetBusinessObject(objectType);

                    Type objectTypeReflector = businessObject.GetType();

                    //Get the object by key first
                    objectTypeReflector.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, businessObject, key);

                    DataBrowser dataBrowser = (DataBrowser)objectTypeReflector.InvokeMember("Browser", BindingFlags.GetProperty, null, businessObject, null);

                    company.XMLAsString = true;
                    dataBrowser.ReadXml(newRawXml, 0);

                    //Update method returns 0 as success, an error code as fail
                    int result = (int)objectTypeReflector.InvokeMember("Update", BindingFlags.InvokeMethod, null, businessObject, null);
                    if (result != 0)
                    {
                        int errcode = 0;
                        string errmsg = string.Empty;
                        company.GetLastError(out errcode, out errmsg);
                        throw new Exception(errcode.ToString() + " - " + errmsg);
                    }

                    //commit transaction
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_RollBack);
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Updates an existing B1 object in the B1 database with the data in the xml string, or if the record doesn't exist
        /// add a new record to the B1 database directly from the xml string using the SAPbobsCOM dll.
        /// </summary>
        /// <param name="rawxml">The xml string to use for the update.</param>
        /// <param name="objectTypeString">The type of object to update as string.</param>
        /// <param name="key">The key of the object to update as array of objects.</param>
        public void InsertOrUpdateB1ObjectFromXML(string rawxml, string objectTypeString, object[] key)
        {
            string newRawXml = Utility.StripSboLinks(rawxml);
            BoObjectTypes objectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), objectTypeString, true);

            RunnerFactory rf = new RunnerFactory(this.companyName);
            SAPbobsCOM.Company company = rf.GetCompany();
            lock (company)
            {
                company.StartTransaction();

                object businessObject = null;
                Type objectTypeReflector = null;

                try
                {
                    businessObject = company.GetBusinessObject(objectType);

                    objectTypeReflector = businessObject.GetType();

                    //Get the object by key first
                    bool objExists = (bool)objectTypeReflector.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, businessObject, key);

                    DataBrowser dataBrowser = (DataBrowser)objectTypeReflector.InvokeMember("Browser", BindingFlags.GetProperty, null, businessObject, null);

                    company.XMLAsString = true;
                    // The XML is read over the loaded record when it exists, or over a blank
                    // object when it does not.
                    dataBrowser.ReadXml(newRawXml, 0);

                    int result;

                    if (objExists)
                    {
                        //Update method returns 0 as success, an error code as fail
                        result = (int)objectTypeReflector.InvokeMember("Update", BindingFlags.InvokeMethod, null, businessObject, null);
                    }
                    else
                    {
                        result = (int)objectTypeReflector.InvokeMember("Add", BindingFlags.InvokeMethod, null, businessObject, null);
                    }

                    if (result != 0)
                    {
                        int errcode = 0;
                        string errmsg = string.Empty;
                        company.GetLastError(out errcode, out errmsg);
                        throw new Exception(errcode.ToString() + " - " + errmsg);
                    }

                    //commit transaction
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_RollBack);
                    }
                    throw ex;
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Utility method to load xml string into an xml document.
        /// </summary>
        /// <param name="dataXML">Well formed xml string object.</param>
        /// <returns>An instance of the supplied xml document.</returns>
        private XmlDocument LoadDocFromXmlString(string dataXML)
        {
            XmlDocument actionDoc = new XmlDocument();
            actionDoc.XmlResolver = null;
            string preparedXml = string.Empty;

            // Referer and Entry-Point values are wrapped in CDATA so that characters such as an
            // ampersand in them do not break parsing. The match is greedy and per line, so two
            // such elements on one line merge into one capture.
            System.Text.RegularExpressions.Regex refererRegex = new System.Text.RegularExpressions.Regex("<Referer>(.+)</Referer>");
            preparedXml = refererRegex.Replace(dataXML, "<Referer><![CDATA[$1]]></Referer>");
            System.Text.RegularExpressions.Regex entryPointRegex = new System.Text.RegularExpressions.Regex("<Entry-Point>(.+)</Entry-Point>");
            preparedXml = entryPointRegex.Replace(preparedXml, "<Entry-Point><![CDATA[$1]]></Entry-Point>");

            //strip out DTD to avoid resolver issues
            preparedXml = System.Text.RegularExpressions.Regex.Replace(preparedXml, "<!DOCTYPE.+?>", string.Empty);

            actionDoc.LoadXml(preparedXml);

            return actionDoc;
        }

        private static string ExtractPayloadId(XmlDocument doc, string documentidxpath)
        {
            string payLoadId = string.Empty;
            try
            {
                //Utililize the document id xpath if supplied for the message type we are looking up
                if (documentidxpath != string.Empty)
                {
                    // If the XPath matches nothing, node is null. The resulting exception is
                    // caught below, and an empty id is returned.
                    XmlNode node = doc.SelectSingleNode(documentidxpath);

                    payLoadId = node.Value != null ? node.Value : node.InnerText;
                }
                else
                {
                    XmlElement root = doc.DocumentElement;

                    log.Debug("Node: " + root.Name.ToString());
                    // When the root carries no id attribute, the result stays empty. With
                    // duplicate names, the last match wins.
                    for (int i = 0; i <= root.Attributes.Count - 1; i++)
                    {
                        string name = root.Attributes.Item(i).Name;
                        if (name == "id")
                        {
                            payLoadId = root.Attributes.Item(i).Value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return payLoadId;
        }

        #endregion

        #region Logger
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
