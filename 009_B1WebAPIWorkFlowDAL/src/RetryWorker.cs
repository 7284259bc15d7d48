/*
 * Timer callback that retries workflow messages which sit in the retry folder and whose NextRetry
 * time has come. Execute pauses the timer, reloads each due message and gets its workflow XML from
 * the saved state or else from its master. It rebuilds the WorkFlow with this worker's service,
 * runner, unit of work, directory and configurations, then calls RetryExecute. A message with no
 * XML at all is moved to the FAILURE folder instead. An error on one message is logged and the
 * loop goes on. The timer restarts in finally, using RetryInterval seconds as both delay and
 * period. Runner, Service, WorkFlowTimer and RetryFolder must be set before the first tick.
 */
using B1ServerEnabler;
using B1ServerEnabler.UOW;
using B1WebAPI.WorkFlow.DAL.Entity;
using B1WebAPI.WorkFlow.DAL.MessageSources;
using B1WebAPI.WorkFlow.DAL.Utility;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

namespace B1WebAPI.WorkFlow.DAL
{
    public class RetryWorker
    {
        private WorkFlowFolder maxRetryFailFolder = null;
        /// <summary>
        /// Name of the folder that receives messages with no workflow XML at all.
        /// </summary>
        private const string FAILED = "FAILURE";
        private WorkFlowFolder retryFolder;
        /// <summary>
        /// Static, so it is shared by every instance; each Execute call replaces it with the logger
        /// for its runner's company.
        /// </summary>
        protected static ILog log;
        private List<WorkFlowMessage> messages;

        public welteviaWorkFlowService Service { get; set; }
        public RunnerFactory Runner { get; set; }
        public UnitOfWork UOW { get; set; }
        public Dictionary<string, MessageSourceConfig> Configurations { get; set; }
        public Timer WorkFlowTimer { get; set; }
        public string WorkFlowDirectory { get; set; }
        public long RetryInterval { get; set; }
        public string RetryFolder { get; set; }
        public NameValueCollection CustomClasses { get; set; }

        public RetryWorker()
        {

        }

        public void Execute(Object stateInfo)
        {
            log = B1ServerEnabler.Utils.CompanyLoggerFactory.GetLogger(Runner.CurrentCompanyConnectionInfo.Name);

            // The folder is looked up once and then cached; if the name is not found it stays
            // null, and the lookup is tried again on the next run.
            if (retryFolder == null)
            {
                retryFolder = Service.FindWorkFlowFolderByName(RetryFolder);
            }

            log.Debug("Start retry worker execution at " + DateTime.Now.ToString());

            try
            {
                // Passing Infinite for both the delay and the period stops the timer, so a long
                // run cannot overlap the next tick.
                WorkFlowTimer.Change(Timeout.Infinite, Timeout.Infinite);
                messages = new List<WorkFlowMessage>();
                // Only messages whose NextRetry is at or before the current time are taken.
                messages = Service.FindWorkFlowMessages(x => x.WorkFlowFolder.Id == retryFolder.Id && x.NextRetry <= DateTime.Now).ToList();

                foreach (var message in messages)
                {
                    log.Debug("Reload of message " + message.Id);
                    // Reload refreshes the entity from the database and drops unsaved changes in
                    // the context, so the retry starts from the latest stored state.
                    Service.Context.Entry(message).Reload();

                    try
                    {
                        log.Debug("Automated retry of message ID " + message.Id);
                        // Saved state XML is preferred; the master is used only when that XML is
                        // blank and a master is attached.
                        string xml = message.WorkFlowState != null ? message.WorkFlowState.WorkFlowXML : string.Empty;
                        if (string.IsNullOrWhiteSpace(xml) && message.WorkFlowMaster != null)
                        {
                            log.Debug("Message does not have any workflow state saved, loading from workflow master.");
                            if (string.IsNullOrWhiteSpace(message.WorkFlowMaster.WorkFlowDirectory))
                            {
                                // A blank master directory is filled with the worker's directory
                                // before the XML is loaded from it.
                                message.WorkFlowMaster.WorkFlowDirectory = WorkFlowDirectory;
                            }
                            xml = message.WorkFlowMaster.ReturnWorkFlowXML();
                            // The new batch id is the first 12 characters of a GUID string, for
                            // example "3f2b8c1d-9a4e": 8 hex digits, a hyphen and 3 more digits.
                            message.WorkFlowBatchID = Guid.NewGuid().ToString().Substring(0, 12);
                        }

                        // With no workflow XML at all, the message goes to the FAILURE folder,
                        // looked up through this worker's service.
                        if (string.IsNullOrWhiteSpace(xml))
                        {
                            log.Error("Message does not have any workflow information saved! Moving to failed folder.");
                            maxRetryFailFolder = Service.FindWorkFlowFolderByName(FAILED);
                            message.WorkFlowFolder = maxRetryFailFolder;
                            message.DateModified = DateTime.Now;
                            message.SystemMessage = "Message does not have any workflow information saved! Moving to failed folder.";
                            Service.UpdateWorkFlowMessage(message);
                        }
                        else
                        {
                            // Master is set before its properties are filled in, and
                            // MessageSource.WorkFlow is set before InitializeMessageSource,
                            // because source initialization such as Message's reads
                            // WorkFlow.Master.Service.
                            WorkFlow workFlow = WorkFlowUtility<WorkFlow>.Deserialize(xml, null);
                            workFlow.Master = message.WorkFlowMaster;
                            workFlow.Master.Service = Service;
                            workFlow.Master.Runner = Runner;
                            // The unit of work is passed on only when the workflow needs a
                            // company.
                            if (workFlow.RequireCompany) workFlow.Master.UOW = UOW;
                            workFlow.Master.WorkFlowDirectory = WorkFlowDirectory;
                            workFlow.Master.Configurations = Configurations;
                            workFlow.RetryMode = true;
                            workFlow.MessageSource.WorkFlow = workFlow;
                            workFlow.MessageSource.InitializeMessageSource();
                            workFlow.RetryExecute(message);
                        }
                    }
                    catch (Exception msgEx)
                    {
                        // A failure on one message is only logged, so the rest of the batch still
                        // runs.
                        log.Error("Unhandled exception in retry message ID " + message.Id, msgEx);
                    }
                }
            }
            catch (Exception ex)
            {
                //Catch Any Error
                log.Error(ex);
            }
            finally
            {
                log.Debug("Finish retry worker execution at " + DateTime.Now.ToString());
                // RetryInterval is in seconds; for example 300 becomes 300000 ms for both the
                // delay and the period, and values above about 2147483 seconds overflow Int32 and
                // throw.
                WorkFlowTimer.Change(Convert.ToInt32(RetryInterval * 1000), Convert.ToInt32(RetryInterval * 1000));
            }
        }
    }
}
