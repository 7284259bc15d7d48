/*
 * Holds one event-monitor record as a ZedDataObject: an object type number, display text, an
 * action code, an active flag, a concurrency Version and an optional linked MessageType. Init sets
 * all fields at once, and Version changes only through Init or IncrementVersion. Equality and
 * hashing go by Id alone. GetActionTypes builds the fixed list of action codes with their display
 * labels as B1ActionType pairs.
 */
using System; 
using System.Data.SqlClient; 
using ZedData; 
using System.Collections.Generic;

namespace B1IntegrationDAL.Messages
{ 
    public class B1EventMonitor : ZedDataObject
    { 

        #region Fields
        private string displayText = string.Empty;
        private string action = string.Empty;
        private int objectType;
        private int activeFlag;
        private int version;
        private MessageType linkedMessageType;
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public B1EventMonitor() : base()
        {
        }
        #endregion

        #region Init Methods
        /// <summary>
        /// Initializes the object
        /// </summary>
        public void Init(int id, int ObjectType, string DisplayText, string Action, int ActiveFlag, int Version, MessageType LinkedMessageType)
        {
            // Init replaces every field, Id and Version included, without checks; a null
            // LinkedMessageType is stored as null.
            this.Id=id;
            this.objectType=ObjectType;
            this.displayText=DisplayText;
            this.action=Action;
            this.activeFlag=ActiveFlag;
            this.version=Version;
            this.linkedMessageType=LinkedMessageType;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Increments the Version property used for concurrency.
        /// </summary>
        public int IncrementVersion()
        {
            // This is a post-increment: it returns the old Version and leaves the field one
            // higher, so at 2 it returns 2 and Version becomes 3.
            return version++;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ObjectType
        /// </summary>
        public int ObjectType
        {
            get{return this.objectType ;}
            set{this.objectType  = value;}
        } 

        /// <summary>
        /// Gets or sets the DisplayText
        /// </summary>
        public string DisplayText
        {
            get{return this.displayText ;}
            set{this.displayText  = value;}
        } 

        /// <summary>
        /// Gets or sets the Action
        /// </summary>
        public string Action
        {
            get{return this.action ;}
            set{this.action  = value;}
        } 

        /// <summary>
        /// Gets or sets the ActiveFlag
        /// </summary>
        public int ActiveFlag
        {
            get{return this.activeFlag ;}
            set{this.activeFlag  = value;}
        } 

        /// <summary>
        /// Gets the Version
        /// </summary>
        public int Version
        {
            // There is no setter; outside code changes Version only through Init or
            // IncrementVersion.
            get{return this.version ;}
        } 

        /// <summary>
        /// Gets or sets the LinkedMessageType
        /// </summary>
        public MessageType LinkedMessageType
        {
            get{return this.linkedMessageType ;}
            set{this.linkedMessageType  = value;}
        } 

        
        #endregion

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">obj</param>
        public override bool Equals(object obj)  
        {
            // Two monitors are equal when their Ids match, whatever their other fields hold; null
            // or any object that is not a B1EventMonitor is unequal.
            if (obj is B1EventMonitor && ((B1EventMonitor)obj).Id == this.Id)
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
            // Prefixing the type name keeps hashing consistent with Equals, since equal Ids give
            // equal strings and so equal hashes.
            return ("B1IntegrationDAL.Messages.B1EventMonitor" + this.Id.ToString()).GetHashCode();
        }

        public static List<B1ActionType> GetActionTypes()
        {
            // A new list is built on each call, so a caller may change it without affecting
            // others. It holds five entries in the order A, U, D, C, L.
            List<B1ActionType> ListOfActions = new List<B1ActionType>();
            B1ActionType ActionA = new B1ActionType("A","Add");
            ListOfActions.Add(ActionA);
            B1ActionType ActionU = new B1ActionType("U","Update");
            ListOfActions.Add(ActionU);
            B1ActionType ActionD = new B1ActionType("D","Delete");
            ListOfActions.Add(ActionD);
            B1ActionType ActionC = new B1ActionType("C", "Cancel");
            ListOfActions.Add(ActionC);
            B1ActionType ActionL = new B1ActionType("L", "Close");
            ListOfActions.Add(ActionL);
            return ListOfActions;
        }
    }
    /// <summary>
    /// Pairs a one-letter action code with its display label; both default to empty strings until
    /// the constructor sets them.
    /// </summary>
    public class B1ActionType
    {
        public B1ActionType(string value, string display)
        {
            ActionValue = value;
            ActionDisplay = display;
        }

        private string actionValue = string.Empty;
        public string ActionValue
        {
            get { return actionValue; }
            set { actionValue = value; }
        }

        private string actionDisplay = string.Empty;
        public string ActionDisplay
        {
            get { return actionDisplay; }
            set { actionDisplay = value; }
        }


    }
} 
