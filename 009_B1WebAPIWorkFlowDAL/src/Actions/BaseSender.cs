namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using System;
    using System.Collections.Specialized;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// Base of the actions that deliver a message out of B1 (the custom types of a workflow):
    /// the message, transformed by TransformXSLT when one is given, is handed to Send.
    /// </summary>
    public abstract class BaseSender : BaseAction
    {
        protected abstract string Send(string content, WorkFlowMessage message);

        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            string content = string.IsNullOrEmpty(TransformXSLT) ? Message.MessageXML : ApplyXsltToXml(Message.MessageName, TransformXSLT, Message.MessageXML, true, workFlowBatchID, Message.WorkFlowBatchID);
            string result = Send(content, Message);
            LogToTransactionFolder(Message, workFlowBatchID, branchName, false);
            return result;
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug(GetType().Name + " sent message " + message.Id + " in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error(GetType().Name + " failed to send message " + message.Id + " in batch " + batchID, traceEx);
        }
    }
}
