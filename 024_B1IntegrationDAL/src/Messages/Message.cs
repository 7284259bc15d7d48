using System; 
using System.Data.SqlClient; 
using ZedData; 

namespace B1IntegrationDAL.Messages
{ 
    /// <summary>
    /// A received business document, held in a folder and classified by a message type.
    /// </summary>
    public class Message : ZedDataObject
    { 
        #region Fields
        private DateTime dateReceived = DateTime.MinValue;
        private string documentId = string.Empty;
        private string transactionId = string.Empty;
        /// <summary>
        /// Typed as object so that it can carry whatever value the storage layer supplies, not only
        /// a string.
        /// </summary>
        private object xMLString = null;
        private string subject = string.Empty;
        private string linkedBusinessOneType = string.Empty;
        private string linkedBusinessOneKey = string.Empty;
        private string linkedBusinessOneTransactionType = string.Empty;
        private string processingMessage = string.Empty;
        private int archived;
        private int version;
        private Folder folder;
        private MessageType messageType;
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Message() : base()
        {
        }
        #endregion

        #region Init Methods
        /// <summary>
        /// Initializes the object
        /// </summary>
        public void Init(int id, DateTime DateReceived, string DocumentId, string TransactionId, object XMLString, string Subject, string LinkedBusinessOneType, string LinkedBusinessOneKey, string LinkedBusinessOneTransactionType, string ProcessingMessage, int Archived, int Version, Folder Folder, MessageType MessageType)
        {
            this.Id=id;
            this.dateReceived=DateReceived;
            this.documentId=DocumentId;
            this.transactionId=TransactionId;
            this.xMLString=XMLString;
            this.subject=Subject;
            this.linkedBusinessOneType=LinkedBusinessOneType;
            this.linkedBusinessOneKey=LinkedBusinessOneKey;
            this.linkedBusinessOneTransactionType=LinkedBusinessOneTransactionType;
            this.processingMessage=ProcessingMessage;
            this.archived=Archived;
            this.version=Version;
            this.folder=Folder;
            this.messageType=MessageType;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Increments the Version property used for concurrency.
        /// </summary>
        public int IncrementVersion()
        {
            return version++;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the DateReceived
        /// </summary>
        public DateTime DateReceived
        {
            get{return this.dateReceived ;}
            set{this.dateReceived  = value;}
        } 

        /// <summary>
        /// Gets or sets the DocumentId
        /// </summary>
        public string DocumentId
        {
            get{return this.documentId ;}
            set{this.documentId  = value;}
        } 

        /// <summary>
        /// Gets or sets the TransactionId
        /// </summary>
        public string TransactionId
        {
            get{return this.transactionId ;}
            set{this.transactionId  = value;}
        } 

        /// <summary>
        /// Gets or sets the XMLString
        /// </summary>
        public object XMLString
        {
            get{return this.xMLString ;}
            set{this.xMLString  = value;}
        } 

        /// <summary>
        /// Gets or sets the Subject
        /// </summary>
        public string Subject
        {
            get{return this.subject ;}
            set{this.subject  = value;}
        } 

        /// <summary>
        /// Gets or sets the LinkedBusinessOneType
        /// </summary>
        public string LinkedBusinessOneType
        {
            get{return this.linkedBusinessOneType ;}
            set{this.linkedBusinessOneType  = value;}
        } 

        /// <summary>
        /// Gets or sets the LinkedBusinessOneKey
        /// </summary>
        public string LinkedBusinessOneKey
        {
            get{return this.linkedBusinessOneKey ;}
            set{this.linkedBusinessOneKey  = value;}
        } 

        /// <summary>
        /// Gets or sets the LinkedBusinessOneTransactionType
        /// </summary>
        public string LinkedBusinessOneTransactionType
        {
            get{return this.linkedBusinessOneTransactionType ;}
            set{this.linkedBusinessOneTransactionType  = value;}
        } 

        /// <summary>
        /// Gets or sets the ProcessingMessage
        /// </summary>
        public string ProcessingMessage
        {
            get{return this.processingMessage ;}
            set{this.processingMessage  = value;}
        } 

        /// <summary>
        /// Gets or sets the Archived
        /// </summary>
        public int Archived
        {
            get{return this.archived ;}
            set{this.archived  = value;}
        } 

        /// <summary>
        /// Gets the Version
        /// </summary>
        public int Version
        {
            get{return this.version ;}
        } 

        /// <summary>
        /// Gets or sets the Folder
        /// </summary>
        public Folder Folder
        {
            get{return this.folder ;}
            set{this.folder  = value;}
        } 

        /// <summary>
        /// Gets or sets the MessageType
        /// </summary>
        public MessageType MessageType
        {
            get{return this.messageType ;}
            set{this.messageType  = value;}
        }

        /// <summary>
        /// Message data may be edited only while the message sits in the Unvalidated folder. A null
        /// folder gives false rather than an exception.
        /// </summary>
        public bool CanChangeMessageData
        {
            get
            {
                if (folder != null && folder.Id == Convert.ToInt32(Folder.FolderType.Unvalidated))
                    return true;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">obj</param>
        public override bool Equals(object obj)  
        {
            if (obj is Message && ((Message)obj).Id == this.Id)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets Hash Code
        /// </summary>
        public override int GetHashCode()  
        {
            return ("B1IntegrationDAL.Messages.Message" + this.Id.ToString()).GetHashCode();
        }
    }
} 
