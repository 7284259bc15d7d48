using B1WebAPI.WorkFlow.DAL.Entity;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace B1WebAPI.WorkFlow.DAL
{
    /// <summary>
    /// Class of Data Access Layer for Workflow Service Entity Framework context and provides all CRUD operations for each entity represented in the context
    /// </summary>
    public class welteviaWorkFlowService : IDisposable
    {
        /// <summary>
        /// Set only in the constructor and cleared on dispose; callers can read it to share the
        /// same change tracking.
        /// </summary>
        public DbContext Context { get; private set; }
        /// <summary>
        /// Guards Dispose so the context is released at most once.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// constructor that will create a new instance of DbContext for the WorkFlow service.
        /// </summary>
        /// <param name="connectionString"></param>
        public welteviaWorkFlowService(string connectionString)
        {
            // One context serves every repository this class creates, so entities loaded by one
            // method stay tracked and can be passed to any other method of the same instance.
            Context = new weltevia_WorkFlow(connectionString);
        }


        /// <summary>
        /// Commit the Work
        /// </summary>
        public void Commit()
        {
            // SaveChanges writes every pending change tracked by the shared context, including
            // changes made through other repositories or by the caller on loaded entities, not
            // only the entity just passed in.
            Context.SaveChanges();
        }

        #region WorkFlowMessage Methods
        /// <summary>
        /// Method to get the list of WorkVlow Messages from Database
        /// <returns>List of WorkFlow Messages</returns>
        /// </summary>
        public IEnumerable<WorkFlowMessage> GetWorkFlowMessages()
        {
            using (WorkFlowMessageRepository repository = new WorkFlowMessageRepository(Context))
            {
                // The repository is built over the shared context for this one call and disposed
                // when the call returns.
                return repository.List();
            }
        }


        /// <summary>
        /// Method to Add the new WorkFlow Message into Database
        /// </summary>
        /// <param name="message">WorkFlow Message</param>
        public void AddWorkFlowMessage(WorkFlowMessage message)
        {
            using (WorkFlowMessageRepository repository = new WorkFlowMessageRepository(Context))
            {
                // The caller's XML wins; MessageContainer is read only when MessageXML is null,
                // empty or whitespace, and must then be non-null or ToString throws.
                if (string.IsNullOrWhiteSpace(message.MessageXML))
                    message.MessageXML = message.MessageContainer.ToString();

                repository.Add(message);
                // Saved at once, so the message is written before this method returns, along with
                // any other pending change in the context.
                Commit();
            }
        }


        /// <summary>
        /// Method to Update the WorkFlow Message in Database
        /// </summary>
        /// <param name="message">WorkFlow Message</param>
        public void UpdateWorkFlowMessage(WorkFlowMessage message)
            {
                using (WorkFlowMessageRepository repository = new WorkFlowMessageRepository(Context))
                {
                    // Commit follows at once, so the update is persisted before the method
                    // returns.
                    repository.Update(message);
                    Commit();
            }
        }


        /// <summary>
        /// Method to Delete the WorkFlow Message in Database
        /// </summary>
        /// <param name="message">WorkFlow Message</param>
        public void DeleteWorkFlowMessage(WorkFlowMessage message)
        {
            using (WorkFlowMessageRepository repository = new WorkFlowMessageRepository(Context))
            {
                // Commit follows at once; the entity must belong to this context for the delete to
                // apply.
                repository.Delete(message);
                Commit();
            }
        }


        /// <summary>
        /// Method to filter workflow messages based on condition
        /// </summary>
        /// <param name="condition">Lambda Expression for filter condition</param>
        /// <returns></returns>
        public IEnumerable<WorkFlowMessage> FindWorkFlowMessages(Expression<Func<WorkFlowMessage, bool>> condition)
        {
            using (WorkFlowMessageRepository repository = new WorkFlowMessageRepository(Context))
            {
               return repository.Filter(condition);
            }
        }

        #endregion

        #region BatchLog Methods
        public void AddWorkFlowBatchLog(WorkFlowBatchLog message)
        {
            using (WorkFlowBatchLogRepository repository = new WorkFlowBatchLogRepository(Context))
            {
                repository.Add(message);
                Commit();
            }
        }

        public void UpdateWorkFlowBatchLog(WorkFlowBatchLog message)
        {
            using (WorkFlowBatchLogRepository repository = new WorkFlowBatchLogRepository(Context))
            {
                repository.Update(message);
                Commit();
            }
        }
        
        public void DeleteWorkFlowBatchLog(WorkFlowBatchLog message)
        {
            using (WorkFlowBatchLogRepository repository = new WorkFlowBatchLogRepository(Context))
            {
                repository.Delete(message);
                Commit();
            }
        }

        public IEnumerable<WorkFlowBatchLog> FindWorkFlowBatchLog(Expression<Func<WorkFlowBatchLog, bool>> condition)
        {
            using (WorkFlowBatchLogRepository repository = new WorkFlowBatchLogRepository(Context))
            {
                return repository.Filter(condition);
            }
        }

        /// <summary>
        /// Only the condition is applied here, with no ordering or count, so picking the last entry
        /// is up to the condition or the caller.
        /// </summary>
        public IEnumerable<WorkFlowBatchLog> GetLastWorkFlowBatchLog(Expression<Func<WorkFlowBatchLog, bool>> condition)
        {
            using (WorkFlowBatchLogRepository repository = new WorkFlowBatchLogRepository(Context))
            {
                return repository.Filter(condition);
            }
        }

        #endregion

        #region WorkFlowFolder Methods

         /// <summary>
        /// Get the workflow folder by folder name.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <returns>Workflow folder</returns>
        public WorkFlowFolder FindWorkFlowFolderByName(string folderName)
        {
            using (WorkFlowFolderRepository repository = new WorkFlowFolderRepository(Context))
            {
                return repository.GetByName(folderName);
            }
        }
        #endregion

        /// <summary>
        /// Search the Event Monitors
        /// </summary>
        /// <param name="condition">Search condition</param>
        /// <returns>List of the Event monitors</returns>
        public IEnumerable<WorkFlowEventMonitors> GetEventMonitors(Expression<Func<WorkFlowEventMonitors, bool>> condition)
        {
            using (WorkFlowEventMonitorRepository eventMonitorRepository = new WorkFlowEventMonitorRepository(Context))
            {
                return eventMonitorRepository.Filter(condition);
            }
        }

        #region WorkFlowMaster Methods

        /// <summary>
        /// Method to get the list of WorkVlow Masters from Database
        /// <returns>List of WorkFlow Masters</returns>
        /// </summary>
        public IEnumerable<WorkFlowMaster> GetWorkFlowMasters()
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                return repository.List();
            }
        }

        /// <summary>
        /// Method to Add the new WorkFlow Master into Database
        /// </summary>
        /// <param name="message">WorkFlow Master</param>
        public void AddWorkFlowMaster(WorkFlowMaster message)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                repository.Add(message);
                Commit();
            }
        }


        /// <summary>
        /// Method to Update the WorkFlow Master in Database
        /// </summary>
        /// <param name="message">WorkFlow Maste</param>
        public void UpdateWorkFlowMaster(WorkFlowMaster message)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                repository.Update(message);
                Commit();
            }
        }


        /// <summary>
        /// Method to Delete the WorkFlow Master in Database
        /// </summary>
        /// <param name="message">WorkFlow Master</param>
        public void DeleteWorkFlowMaster(WorkFlowMaster message)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                repository.Delete(message);
                Commit();
            }
        }


        /// <summary>
        /// Method to filter workflow masters based on condition
        /// </summary>
        /// <param name="condition">Lambda Expression for filter condition</param>
        /// <returns></returns>
        public IEnumerable<WorkFlowMaster> FindWorkFlowMaster(Expression<Func<WorkFlowMaster, bool>> condition)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                return repository.Filter(condition);
            }
        }

        /// <summary>
        /// Method to get the WorkFlow Master based On the WorkFlow Name
        /// </summary>
        /// <param name="name">WorkFlow Name</param>
        /// <returns>WorkFlow Master</returns>
        public WorkFlowMaster FindWorkFlowMasterByName(string name)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                return repository.GetByName(name);
            }
        }

        /// <summary>
        /// Method to get the WorkFlow Master based UI Code
        /// </summary>
        /// <param name="code">WorkFlow Code</param>
        /// <returns>WorkFlow Master</returns>
        public WorkFlowMaster FindWorkFlowMasterByCode(int code)
        {
            using (WorkFlowMasterRepository repository = new WorkFlowMasterRepository(Context))
            {
                // Looks up by the numeric code, not by name.
                return repository.GetByCode(code);
            }
        }

        #endregion

        #region Workflow Message Log
        /// <summary>
        /// Method to Add the new Workflow Message Log into Database
        /// </summary>
        /// <param name="message">WorkFlow Message Log</param>
        public void AddWorkFlowMessageLog(WorkFlowMessageLog message)
        {
            using (WorkFlowMessageLogRepository repository = new WorkFlowMessageLogRepository(Context))
            {
                repository.Add(message);
                Commit();
            }
        }
        #endregion

        #region Workflow Message Log
        /// <summary>
        /// Method to Update the Workflow Message Log in Database
        /// </summary>
        /// <param name="message">WorkFlow Message Log</param>
        public void UpdateWorkFlowBatchLog(WorkFlowMessageLog message)
        {
            // This overload is chosen by argument type and works on message logs, not batch logs,
            // despite its name.
            using (WorkFlowMessageLogRepository repository = new WorkFlowMessageLogRepository(Context))
            {
                repository.Update(message);
                Commit();
            }
        }
        #endregion

        #region;
        /// <summary>
        /// Method to Delete the WorkFlow Message Log in Database
        /// </summary>
        /// <param name="message">WorkFlow Message Log</param>
        public void DeleteWorkFlowBatchLog(WorkFlowMessageLog message)
        {
            // Chosen by argument type: this deletes a message log, not a batch log.
            using (WorkFlowMessageLogRepository repository = new WorkFlowMessageLogRepository(Context))
            {
                repository.Delete(message);
                Commit();
            }
        }
        #endregion

        #region;
        /// <summary>
        /// Method to find the workflow message logs based on certain condition via Lambda expression
        /// </summary>
        /// <param name="condition"></param>
        public IEnumerable<WorkFlowMessageLog> FindWorkFlowBatchLog(Expression<Func<WorkFlowMessageLog, bool>> condition)
        {
            // Chosen by argument type: this filters message logs, not batch logs.
            using (WorkFlowMessageLogRepository repository = new WorkFlowMessageLogRepository(Context))
            {
                return repository.Filter(condition);
            }
        }
        #endregion


        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~welteviaWorkFlowService()
        {
            Dispose(false);
        }

        /// <summary>
        /// disposing is true from Dispose and false from the finalizer.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            // Makes repeated calls no-ops, so Dispose can be called more than once.
            if (!isDisposed)
            {
                // Skipped on the finalizer path, because the context may already have been
                // finalized and must not be touched there.
                if (disposing)
                {
                    //dispose manged resources
                    if (Context != null)
                    {
                        //dispose the db Context
                        Context.Dispose();
                    }
                }
                isDisposed = true;
                // After this, Context is null, so any data method called on a disposed instance
                // fails with a NullReferenceException.
                Context = null;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            // The context is already released, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }
    }
}
