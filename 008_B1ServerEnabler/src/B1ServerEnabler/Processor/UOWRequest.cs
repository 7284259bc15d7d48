/****************************************************
 * Purpose: This file deals with a specific incoming request
 *          from the UI.
 * **************************************************/
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils;
using System.Xml;
using System.Runtime.Remoting;
using B1ServerEnabler.UOW;
using B1ServerEnabler.Utils.DTO.UOW;
using System.Web;
using B1ServerEnabler.Mappers;
using SAPbobsCOM;
namespace B1ServerEnabler.Processor {
    ///***********************************************************
    /// <summary>This class processes a UOW request.</summary>
    ///***********************************************************
    public class UOWRequest : B1Request {
        #region Constants
        /// <summary>
        /// Tokens[1] is compared with these values by ordinal, case-sensitive equality, so a token
        /// such as "Commit" matches no branch below.
        /// </summary>
        public const string UOW_NEW_TOKEN = "new";
        public const string UOW_IMMEDIATE_UPDATE_TOKEN = "update";
        public const string UOW_IMMEDIATE_INSERT_TOKEN = "insert";
        public const string UOW_IMMEDIATE_DELETE_TOKEN = "delete";
        public const string UOW_IMMEDIATE_PREVIEW_TOKEN = "preview";
        public const string UOW_IMMEDIATE_DRAFT_TOKEN = "draft";
        public const string UOW_REGISTERUPDATE_TOKEN = "registerupdate";
        public const string UOW_REGISTERINSERT_TOKEN = "registerinsert";
        public const string UOW_COMMIT_TOKEN = "commit";
        public const string UOW_ROLLBACK_TOKEN = "rollback";
        /// <summary>
        /// Placeholders are {0} transaction id, {1} action token and {2} status; the results
        /// element stays empty.
        /// </summary>
        public const string UOW_XML_TEMPLATE = "<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results/></uow>";
        /// <summary>
        /// Used only by the immediate insert: {1} carries the HTML-encoded key of the new object
        /// and {4} the object type string returned by the insert.
        /// </summary>
        public const string UOW_XML_INSERTRESULT_TEMPLATE = "<uow><transactionId>{0}</transactionId><key>{1}</key><action>{2}</action><status>{3}</status><objecttype>{4}</objecttype><results/></uow>";
        /// <summary>
        /// Used only by commit: {3} and {4} receive results.Inserts and results.Updates in their
        /// string form inside the inserts and updates elements.
        /// </summary>
        public const string UOW_XML_WITH_RESULTS_TEMPLATE = "<uow><transactionId>{0}</transactionId><action>{1}</action><status>{2}</status><results><inserts>{3}</inserts><updates>{4}</updates></results></uow>";
        public const string UOW_STATUS_SUCCESS = "success";
        public const string UOW_STATUS_FAILURE = "failure";
        #endregion Constants
        #region Members
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Members
        #region Methods       
        ///***********************************************************
        /// <summary>Process a transaction actions request.</summary>
        /// <returns>The response XML for the UI.</returns>
        ///***********************************************************
        public override string ProcessRequest() {
            // Stays null when no branch matches the action token, so an unrecognised action
            // returns null rather than a failure XML.
            string responseXML = null;
            // A UOW Action Token (e.g., update, insert, commit, rollback, start new)
            string uowActionToken = Tokens[1];            
            // Declared outside the try so the outer catch can still report the transaction id of a
            // unit of work obtained before the failure.
            UnitOfWork uow = null;                        
            try {
                // Create a specific UnitOfWork for this operation
                if (uowActionToken == UOW_NEW_TOKEN) {                    
                    // Creates a unit of work bound to Company and a freshly generated connection
                    // string; the response carries its TransactionId, and the register, commit and
                    // rollback branches later look a unit of work up by a guid token.
                    uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
                    responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);                    
                }
                // Register an Update with UnitOfWork by GUID
                else if (uowActionToken == UOW_REGISTERUPDATE_TOKEN) {
                    // For registerupdate the tokens are action, object type, key and guid at
                    // indexes 1 to 4; fewer tokens throw before any unit of work is found, so the
                    // failure response has an empty transaction id.
                    string boType = Tokens[2];
                    string keyStr = Tokens[3];
                    string guid = Tokens[4];
                    uow = UnitOfWork.RetrieveUnitOfWorkByGuid(guid);
                    // The update is only queued on the retrieved unit of work, and the key string
                    // is passed as is, whereas the immediate update and delete branches convert it
                    // with KeyConverter first.
                    UOWTask task = new UOWTask(DataXML, UOWTaskActionEnum.Update, UOWTaskTypeEnum.B1Object, boType, keyStr);
                    uow.EnqueueUOWTask(task);
                    responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);
                }
                // Register an Insert with UnitOfWork by GUID
                else if (uowActionToken == UOW_REGISTERINSERT_TOKEN) {                    
                    string boType = Tokens[2];
                    // An insert has no key token, so the guid sits at Tokens[3], one position
                    // earlier than in registerupdate.
                    string guid = Tokens[3];
                    uow = UnitOfWork.RetrieveUnitOfWorkByGuid(guid);
                    // The key is null because the object does not exist yet.
                    UOWTask task = new UOWTask(DataXML, UOWTaskActionEnum.Insert, UOWTaskTypeEnum.B1Object, boType, null);
                    uow.EnqueueUOWTask(task);
                    responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);
                }
                // Commit the UnitOfWork by GUID
                else if (uowActionToken == UOW_COMMIT_TOKEN) {
                    string guid = Tokens[2];
                    uow = UnitOfWork.RetrieveUnitOfWorkByGuid(guid);
                    // The batch results of the commit supply the inserts and updates sections of
                    // the response.
                    BatchCommitResults results = uow.Commit();                    
                    responseXML = string.Format(UOW_XML_WITH_RESULTS_TEMPLATE, 
                                                new object[]{uow.TransactionId, 
                                                             uowActionToken,
                                                             UOW_STATUS_SUCCESS,
                                                             results.Inserts,
                                                             results.Updates});
                }
                // Rollback a UnitOfWork by GUID
                else if (uowActionToken == UOW_ROLLBACK_TOKEN) {
                    string guid = Tokens[2];
                    uow = UnitOfWork.RetrieveUnitOfWorkByGuid(guid);
                    uow.Rollback();
                    responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);
                }
                // Updates an existing B1 object on-the-fly (no UOW tracking)
                else if (uowActionToken == UOW_IMMEDIATE_UPDATE_TOKEN) {             
                    // Each immediate action builds a new unit of work just to run one operation;
                    // its TransactionId still appears in the response but is not reused by later
                    // requests.
                    uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
                    string boType = Tokens[2];
                    // The key string is turned into key parts for this object type before the
                    // inner try, so a conversion failure reaches only the outer catch.
                    object[] keyParts = KeyConverter.ConvertKeyToArray(Tokens[3], boType);
                    try {                        
                        uow.UpdateB1ObjectFromXML(DataXML, boType, keyParts);
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);
                    } catch (System.Exception ex) {
                        // The exception is logged here and, once rethrown, logged again by the
                        // outer catch, which also rebuilds the failure string.
                        log.Error(ex);
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_FAILURE);
                        throw ex;
                    }                    
                }
                // Inserts a new B1 object on-the-fly (no UOW tracking)
                else if (uowActionToken == UOW_IMMEDIATE_INSERT_TOKEN) {
                    uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
                    string boType = Tokens[2];
                    try {                        
                        KeyValuePair<string, string> results = uow.InsertB1ObjectFromXML(DataXML, boType);
                        // Encoding keeps markup characters in the key from breaking the XML
                        // response; for example a key A&B is written as A&amp;B.
                        string keyStr = HttpUtility.HtmlEncode(results.Key);             
                        responseXML = string.Format(UOW_XML_INSERTRESULT_TEMPLATE, new object[] {
                                                                                    uow.TransactionId,
                                                                                    keyStr,
                                                                                    uowActionToken, 
                                                                                    UOW_STATUS_SUCCESS, 
                                                                                    results.Value});
                    } catch(System.Exception ex) {
                        log.Error(ex);
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_FAILURE);
                        throw ex;
                    }
                }
                // Deletes a B1 object on-the-fly (no UOW tracking)
                else if (uowActionToken == UOW_IMMEDIATE_DELETE_TOKEN) {
                    uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
                    string boType = Tokens[2];
                    object[] keyParts = KeyConverter.ConvertKeyToArray(Tokens[3], boType);                    
                    try {
                        uow.RemoveB1Object(boType, keyParts);
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_SUCCESS);
                    } catch (System.Exception ex) {
                        log.Error(ex);
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_FAILURE);
                        throw ex;
                    }                    
                }
                // Previews a B1 object, returning only the values of the DTO, without actually persisting it in DB
                else if (uowActionToken == UOW_IMMEDIATE_PREVIEW_TOKEN) {
                    uow = UnitOfWork.GetNewUnitOfWork(Company, Runner.GenerateConnectionString());
                    // The token must name a member of PreviewableB1ObjectsEnum, and also of
                    // BoObjectTypes for the parse below.
                    string objectToken = Tokens[2];
                    try {
                        //Check to see if object is supported:
                        if (!Enum.IsDefined(typeof(PreviewableB1ObjectsEnum), objectToken)) {
                            throw new B1EnablerException("Previewing objects of type [" + objectToken + "] is not supported.");
                        }
                        BoObjectTypes boObjectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), objectToken, true);
                        bool isDocument = Enum.IsDefined(typeof(B1DocumentTypesEnum), objectToken);
                        // Document types are inserted as drafts rather than as their real type,
                        // while every other previewable type is inserted as itself.
                        BoObjectTypes objectTypeToInstaniate = isDocument ? BoObjectTypes.oDrafts : boObjectType;
                        string objectTypeToInstaniateStr = Enum.GetName(typeof(BoObjectTypes), objectTypeToInstaniate);
                        string xmlData = DataXML;
                        //Add the object code if the object is a document:
                        if (isDocument) {
                            // For documents the request XML is rewritten before insertion: the
                            // object code under AdmInfo is overwritten and a DocObjectCode element
                            // is appended to the document row.
                            XmlDocument document = Utility.LoadXmlDocument(DataXML);
                            //Update the ObjectCode to be 112
                            Utility.SetXPathStringValue(document, "/BOM/BO/AdmInfo/Object", "112");
                            //Add the document type:
                            XmlNode documentRowNode = document.SelectSingleNode("/BOM/BO/Documents/row");
                            // If the XML has no /BOM/BO/Documents/row node, SelectSingleNode
                            // returns null and AppendChild throws, which lands in the catch below.
                            XmlNode docType = document.CreateNode(XmlNodeType.Element, "DocObjectCode", null);
                            // DocObjectCode holds the integer value of the BoObjectTypes member
                            // named by the token, so the draft records which document type it
                            // stands for.
                            docType.InnerText = ((int)boObjectType).ToString();
                            documentRowNode.AppendChild(docType);                            
                            xmlData = document.OuterXml;
                        }
                        // results.Key is the key of the inserted draft or object, used both to
                        // read it back and to remove it.
                        KeyValuePair<string,string> results = uow.InsertB1ObjectFromXML(xmlData, objectTypeToInstaniateStr);
                        // The object runner is disposed by the using block; the response is the
                        // XML read back from the database for the inserted object, not the request
                        // XML.
                        using (ObjectRunner objectRunner = Runner.GetObjectRunner(Language)) {
                            //Retrieve from DB:
                            responseXML = objectRunner.GetB1ObjectXML(objectTypeToInstaniateStr, results.Key, false);
                        }
                        //Do not call rollback, because the SDK does not allow to persist
                        //changes in the draft in the same connection session:
                        uow.RemoveB1Object(objectTypeToInstaniateStr, new object[]{results.Key});
                    }catch(System.Exception ex){
                        log.Error(ex);
                        // The failure response uses the plain template without key or object type.
                        responseXML = string.Format(UOW_XML_TEMPLATE, uow.TransactionId, uowActionToken, UOW_STATUS_FAILURE);
                        throw ex;
                    }                    
                }
            } catch (System.Exception ex) {
                log.Error(ex);
                // uow is null when the failure came before any unit of work was created or
                // retrieved, such as a missing token; string.Format renders that null as an empty
                // transactionId element.
                string uowGuid = uow != null ? uow.TransactionId.ToString() : null;                
                responseXML = string.Format(UOW_XML_TEMPLATE, uowGuid, uowActionToken, UOW_STATUS_FAILURE);
                // After logging, the exception propagates to the caller of ProcessRequest.
                throw ex;
            }
            // Reached only on success, or with null for an unrecognised action token.
            return responseXML;
        }
        #endregion Methods
    }
}
