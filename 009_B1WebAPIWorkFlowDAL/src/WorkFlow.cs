using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using B1WebAPI.WorkFlow.DAL.Actions;
using B1WebAPI.WorkFlow.DAL.Entity;
using B1WebAPI.WorkFlow.DAL.MessageSources;

namespace B1WebAPI.WorkFlow.DAL
{
    /// <summary>
    /// A workflow as its XML describes it: a header, a message source, retry settings and the
    /// actions each message goes through in order. The master (its database row, with the service
    /// and runner) is attached after the XML is read.
    /// </summary>
    public class WorkFlow
    {
        public WorkFlow()
        {
            Header = new WorkFlowHeader();
            RetrySettings = new RetrySettings();
            Actions = new List<BaseAction>();
        }

        public WorkFlowHeader Header { get; set; }

        public RetrySettings RetrySettings { get; set; }

        /// <summary>Whether the actions need the company's unit of work.</summary>
        [XmlAttribute]
        public bool RequireCompany { get; set; }

        public MessageSource MessageSource { get; set; }

        public List<BaseAction> Actions { get; set; }

        [XmlIgnore]
        public WorkFlowMaster Master { get; set; }

        [XmlIgnore]
        public bool RetryMode { get; set; }

        [XmlIgnore]
        public string workFlowBatchID;

        /// <summary>
        /// Runs a stored message again, from the action it stopped at, in the message's batch.
        /// The first failing action that halts on failure stops the run and stores the message
        /// for the next retry (PersistMessage), or in the max-retry fail folder once MaxRetries
        /// are used up; a run through all actions moves it to the retry success folder.
        /// </summary>
        public void RetryExecute(WorkFlowMessage message)
        {
            workFlowBatchID = message.WorkFlowBatchID;
            for (int i = message.ActionIndex; i < Actions.Count; i++)
            {
                BaseAction action = Actions[i];
                action.WorkFlow = this;
                action.ActionIndex = i;
                action.OriginalMessage = message;
                try
                {
                    action.ProcessMessage(message, new NameValueCollection(), workFlowBatchID, message.BranchName);
                    action.DebugTrace(message, workFlowBatchID);
                }
                catch (Exception ex)
                {
                    action.ErrorTrace(message, ex, workFlowBatchID);
                    if (action.HaltOnFail)
                    {
                        action.PersistMessage(message, workFlowBatchID, message.BranchName, true, ex.Message);
                        if (message.RetryCount >= RetrySettings.MaxRetries)
                        {
                            MoveMessage(message, RetrySettings.MaxRetryFailFolder);
                        }
                        return;
                    }
                }
            }

            MoveMessage(message, RetrySettings.RetrySuccessFolder);
        }

        private void MoveMessage(WorkFlowMessage message, string folderName)
        {
            message.WorkFlowFolder = Master.Service.FindWorkFlowFolderByName(folderName);
            message.NextRetry = null;
            message.DateModified = DateTime.Now;
            Master.Service.UpdateWorkFlowMessage(message);
        }
    }

    /// <summary>The workflow's name.</summary>
    public class WorkFlowHeader
    {
        [XmlAttribute]
        public string Name { get; set; }
    }
}
