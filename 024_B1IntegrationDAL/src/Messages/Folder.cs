/*
 * Holds one folder record as a ZedDataObject: name, parent folder, display name, a concurrency
 * Version and two int flags for system and archive folders. Init assigns all fields at once, and
 * Version changes only through Init or IncrementVersion. Equality and hashing go by Id alone. The
 * nested FolderType enum supplies fixed numbers that Message.CanChangeMessageData compares against
 * a folder's Id.
 */
using System; 
using System.Data.SqlClient; 
using ZedData; 

namespace B1IntegrationDAL.Messages
{ 
    public class Folder : ZedDataObject
    { 

        #region Fields
        private string name = string.Empty;
        private string parentfolder = string.Empty;
        private int version;
        private string displayName = string.Empty;
        private int systemFolder;
        private int archiveFolder;
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Folder() : base()
        {
        }
        #endregion

        #region Init Methods
        /// <summary>
        /// Initializes the object
        /// </summary>
        public void Init(int id, string Name, string Folder, int Version, string DisplayName, int SystemFolder, int ArchiveFolder)
        {
            // The parameter named Folder fills the parentfolder field, which is exposed as
            // ParentFolder.
            this.Id=id;
            this.name=Name;
            this.parentfolder=Folder;
            this.version=Version;
            this.displayName=DisplayName;
            this.systemFolder=SystemFolder;
            this.archiveFolder = ArchiveFolder;
        }

        #endregion
        /// <summary>
        /// Values run from 1 to 11 with none skipped. Message compares folder.Id with Unvalidated
        /// (4), so these numbers have to match the stored folder Ids.
        /// </summary>
        public enum FolderType
        {
            New = 1,
            NeedsAttention = 2,
            Failed = 3,
            Unvalidated = 4,
            DeletedItems = 5,
            Success = 6,
            Outbound = 7,
            B1Failed = 8,
            Sent = 9,
            B1NeedsAttention = 10,
            B1New = 11

        }
        #region Public Methods

        /// <summary>
        /// Increments the Version property used for concurrency.
        /// </summary>
        public int IncrementVersion()
        {
            // Returns the old Version and leaves the field one higher; for example, 0 returns 0
            // and Version becomes 1.
            return version++;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public string Name
        {
            get{return this.name ;}
            set{this.name  = value;}
        } 

        /// <summary>
        /// Gets or sets the ParentFolder
        /// </summary>
        public string ParentFolder
        {
            get{return this.parentfolder ;}
            set{this.parentfolder  = value;}
        } 

        /// <summary>
        /// Gets the Version
        /// </summary>
        public int Version
        {
            get{return this.version ;}
        } 

        /// <summary>
        /// Gets or sets the DisplayName
        /// </summary>
        public string DisplayName
        {
            get{return this.displayName ;}
            set{this.displayName  = value;}
        }

        /// <summary>
        /// Stored as an int, not a bool; no range is enforced here.
        /// </summary>
        public int SystemFolder
        {
            get
            {
                return systemFolder;
            }
            set
            {
                systemFolder = value;
            }
        }

        public int ArchiveFolder
        {
            get
            {
                return archiveFolder;
            }
            set
            {
                archiveFolder = value;
            }
        } 
        #endregion

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">obj</param>
        public override bool Equals(object obj)  
        {
            // Folders with equal Ids are equal whatever their names; null or any other type is
            // unequal.
            if (obj is Folder && ((Folder)obj).Id == this.Id)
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
            // The type name plus the Id gives equal hashes for equal Ids, as Equals requires.
            return ("B1IntegrationDAL.Messages.Folder" + this.Id.ToString()).GetHashCode();
        }
    }
} 
