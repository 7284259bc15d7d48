using System; 
using System.Data.SqlClient; 
using ZedData; 

namespace B1IntegrationDAL
{
    /// <summary>
    /// Registry that pairs each persisted data class with the manager class that reads and writes
    /// it.
    /// </summary>
    public class B1IntegrationUtility
    { 
        /// <summary>
        /// Returns the ManagedTypes for the assembly
        /// </summary>
        public static ZedManagedType[] ManagedTypes
        {
            get
            {
                 // Lazy initialisation without a lock: two threads racing here may both build the
                 // array, which is harmless because each build produces the same contents.
                 if(managedTypes == null)
                 {
                        LoadTypes();
                 }
                 return managedTypes;
            }
        }

        #region Type List Code
        private static ZedManagedType[] managedTypes;

        /// <summary>
        /// Load all the type list information for this assembly
        /// </summary>
        private static void LoadTypes()
		{
			// The array size must equal the number of registrations below; adding a type without
			// raising it throws IndexOutOfRangeException.
			managedTypes = new ZedManagedType[5];

			//Load managed type for Folder
			Type objectType; 
			Type managerType;
			objectType = typeof( B1IntegrationDAL.Messages.Folder);
			managerType = typeof(FolderManager);
			managedTypes[0] = new ZedManagedType(objectType, managerType);
			
			//Load managed type for MessageType
			objectType = typeof( B1IntegrationDAL.Messages.MessageType);
			managerType = typeof(MessageTypeManager);
			managedTypes[1] = new ZedManagedType(objectType, managerType);
			
			//Load managed type for Message
			objectType = typeof( B1IntegrationDAL.Messages.Message);
			managerType = typeof(MessageManager);
			managedTypes[2] = new ZedManagedType(objectType, managerType);
			
			//Load managed type for B1EventMonitor
			objectType = typeof( B1IntegrationDAL.Messages.B1EventMonitor);
			managerType = typeof(B1EventMonitorManager);
			managedTypes[3] = new ZedManagedType(objectType, managerType);
			
			//Load managed type for MessagePoller
			objectType = typeof( B1IntegrationDAL.Messages.MessagePoller);
			managerType = typeof(MessagePollerManager);
			managedTypes[4] = new ZedManagedType(objectType, managerType);
			
		}
        #endregion
	}
}
