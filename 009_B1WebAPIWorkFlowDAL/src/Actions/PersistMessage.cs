namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using System;
    using System.Collections.Specialized;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// Stores the message in the workflow database, in the CopyToFolder folder.
    /// </summary>
    public class PersistMessage : BaseAction
    {
        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            return base.PersistMessage(Message, workFlowBatchID, branchName, false);
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug("Message " + message.Id + " stored in " + CopyToFolder + " in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error("Message could not be stored in " + CopyToFolder + " in batch " + batchID, traceEx);
        }
    }
}
