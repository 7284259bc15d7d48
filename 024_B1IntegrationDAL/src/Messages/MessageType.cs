using System;
using ZedData;

namespace B1IntegrationDAL.Messages
{
    /// <summary>
    /// Classification of a Message
    /// </summary>
    public class MessageType : ZedDataObject
    {

        #region Fields
        private string name = string.Empty;
        private string displayName = string.Empty;
        private string messageSource = string.Empty;
        private int version = 0;
        private string documentIdXPath = string.Empty;
        private string sQLStatement = String.Empty;
        int processOrder = 0; //Indicates the process order that documents should be generated based on tied ins to other messageTypes
        string bodyXSLT = string.Empty;
        string b1ObjectType = string.Empty;
        MessageType linkedMessageType = null;
        string outBoundURI = string.Empty;
        string outBoundURI_XPATH = string.Empty;
        int generateB1Alert = 0;
        string b1AlertUser = string.Empty;

        string outBoundURI_User = string.Empty;
        string outBoundURI_Pass = string.Empty;
        #endregion

        #region Begin Constructor/Destructor
        /// <summary>
        /// Begin Constructor/Destructor
        /// </summary>
        public MessageType() { }
        #endregion

        #region Business Logic

        /// <summary>
        /// B1DocumentTypeId is accepted but not stored. The arguments must be passed in this exact
        /// positional order, because several neighbouring ones share a type and a swap would not
        /// cause a compile error.
        /// </summary>
        public void Init(int id, string Name, string DisplayName, string MessageSource, int Version, string DocumentIdXPath, string B1DocumentTypeId, string SQLStatement, int ProcessOrder, string BodyXSLT, string B1ObjectType, MessageType linkedMessType, string outBoundURI, string outBoundURI_XPATH, int generateB1Alert, string b1AlertUser,  string outBoundURI_User, string outBoundURI_Pass)
        {
            this.Id = id;
            this.name = Name;
            this.displayName = DisplayName;
            this.messageSource = MessageSource;
            this.version = Version;
            this.documentIdXPath = DocumentIdXPath;
            this.sQLStatement = SQLStatement;
            this.processOrder = ProcessOrder;
            this.bodyXSLT = BodyXSLT;
            this.b1ObjectType = B1ObjectType;
            this.linkedMessageType = linkedMessType;
            this.outBoundURI = outBoundURI;
            this.outBoundURI_XPATH = outBoundURI_XPATH;
            this.generateB1Alert = generateB1Alert;
            this.b1AlertUser = b1AlertUser;
            this.outBoundURI_User = outBoundURI_User;
            this.outBoundURI_Pass = outBoundURI_Pass;
        }

        /// <summary>
        /// Postfix increment, so this returns the value before the bump. From 0 it returns 0 and
        /// leaves Version at 1.
        /// </summary>
        public int IncrementVersion()
        {
            return version++;
        }

        public override bool Equals(object obj)
        {
            // Two message types are equal when their Ids match, whatever their names or settings.
            if (obj is MessageType && ((MessageType)obj).Id == Id)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The type-name prefix keeps this hash apart from a MessagePoller with the same Id. Id 5
        /// hashes the string "B1IntegrationDAL.Messages.MessageType5".
        /// </summary>
        public override int GetHashCode()
        {
            return String.Concat("B1IntegrationDAL.Messages.MessageType", Id).GetHashCode();
        }

        #endregion

        #region Properties
        /// <summary>
        /// The 'technical' name for a message
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// The 'friendly' name for a message that can be defined when setting up an integration.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        /// <summary>
        /// 'Push' or 'Poll'
        /// </summary>
        public string MessageSource
        {
            get { return messageSource; }
            set { messageSource = value; }
        }
        /// <summary>
        /// No setter; the value changes only through Init or IncrementVersion.
        /// </summary>
        public int Version
        {
            get { return version; }
        }

        /// <summary>
        /// XPath of the input document that yields the document Id
        /// </summary>
        public string DocumentIdXPath
        {
            get { return documentIdXPath; }
            set { documentIdXPath = value; }
        }
        /// <summary>
        /// SQL Statement that will be run to generate input message (if applicable). 
        /// This functionality is helpfull for message types that do not have a data source (UserTable, or otherwise)
        /// - i.e. Inventory Push, Financial Push (Trial Balance Push), Who's in Who's out etc.
        /// </summary>
        public string SQLStatement
        {
            get { return sQLStatement; }
            set { sQLStatement = value; }
        }
        /// <summary>
        /// Defines how documents will be processed relative to one another - to guarantee the integrity of 
        /// key relationships i.e. Employee Job Titles, etc
        /// </summary>
        public int ProcessOrder
        {
            // The class holds only the number. Ordering between message types is applied by
            // whoever reads it.
            get { return processOrder; }
            set { processOrder = value; }
        }
        /// <summary>
        /// XSL Used to translate the output of a Poller or incoming webservice call
        /// </summary>
        public string BodyXSLT
        {
            get { return bodyXSLT; }
            set { bodyXSLT = value; }
        }
        /// <summary>
        /// URI of webservice that outputs documents to B1/Datev etc (Generic Integration Client) 
        /// </summary>
        public string OutBoundURI
        {
            get { return outBoundURI; }
            set { outBoundURI = value; }
        }
        /// <summary>
        /// B1 Related... B1 Object Type
        /// </summary>
        public string B1ObjectType
        {
            get { return b1ObjectType; }
            set { b1ObjectType = value; }
        }
        /// <summary>
        /// This can point to another MessageType, or back to itself, because nothing here prevents
        /// a cycle. Equals and GetHashCode use only the Id, so they do not follow the link.
        /// </summary>
        public MessageType LinkedMessageType
        {
            get { return linkedMessageType; }
            set { linkedMessageType = value; }
        }
        /// <summary>
        /// XPath that yields the outboundURI. This can be used if the web service will not result in a single outboundURI
        /// i.e. Multiple Datev Companies. If a message destination will always be to the same place, there is no need to specify
        /// this XPath. In addition this value will only be used if no outputUri can be yielded from the message poller
        /// </summary>
        public string OutBoundURI_XPATH
        {
            // Only read when the poller yields no outbound URI.
            get { return outBoundURI_XPATH; }
            set { outBoundURI_XPATH = value; }
        }
        /// <summary>
        /// An int flag, with 0 as the default.
        /// </summary>
        public int GenerateB1Alert
        {
            get { return generateB1Alert; }
            set { generateB1Alert = value; }
        }
        public string B1AlertUser
        {
            get { return b1AlertUser; }
            set { b1AlertUser = value; }
        }
        public string OutBoundURI_User
        {
            get { return outBoundURI_User; }
            set { outBoundURI_User = value; }
        }

        public string OutBoundURI_Pass
        {
            get { return outBoundURI_Pass; }
            set { outBoundURI_Pass = value; }
        }
        #endregion

    }
}
