namespace B1WebAPI.WorkFlow.DAL.Entity
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// A message of the workflow queue (table zed_WorkFlowMessages), in a folder, with the B1
    /// object it concerns and where its workflow stands.
    /// </summary>
    public class WorkFlowMessage
    {
        public int Id { get; set; }
        public string MessageName { get; set; }
        public string MessageXML { get; set; }
        public string TransformedXML { get; set; }
        public string SystemMessage { get; set; }
        public string B1ObjectType { get; set; }
        public string B1ObjectKey { get; set; }
        public string B1TransactionType { get; set; }
        public string WorkFlowName { get; set; }
        public string BranchName { get; set; }
        public string WorkFlowBatchID { get; set; }
        public int ActionIndex { get; set; }
        public int RetryCount { get; set; }
        public DateTime? NextRetry { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public int Archived { get; set; }

        public virtual WorkFlowFolder WorkFlowFolder { get; set; }
        public virtual WorkFlowMaster WorkFlowMaster { get; set; }
        public virtual WorkFlowState WorkFlowState { get; set; }

        /// <summary>The message XML as parsed by the message source (not stored).</summary>
        public XElement MessageContainer { get; set; }

        /// <summary>The message's key, as the message logs name it (not stored).</summary>
        public int WorkFlowMessageId
        {
            get { return Id; }
        }
    }
}
