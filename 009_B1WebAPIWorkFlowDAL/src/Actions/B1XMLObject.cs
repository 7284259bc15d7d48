namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using System;
    using System.Collections.Specialized;
    using B1ServerEnabler;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// Reads the B1 object the message names (B1ObjectType, B1ObjectKey) as DI API XML and makes
    /// it the message, transformed by TransformXSLT when one is given.
    /// </summary>
    public class B1XMLObject : BaseAction
    {
        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            string objectXml;
            using (ObjectRunner runner = WorkFlow.Master.Runner.GetObjectRunner(null))
            {
                objectXml = runner.GetB1ObjectXML(Message.B1ObjectType, Message.B1ObjectKey, false);
            }

            Message.MessageXML = string.IsNullOrEmpty(TransformXSLT) ? objectXml : ApplyXsltToXml(Message.MessageName, TransformXSLT, objectXml, true, workFlowBatchID, Message.WorkFlowBatchID);
            LogToTransactionFolder(Message, workFlowBatchID, branchName, false);
            return Message.MessageXML;
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug("B1XMLObject " + message.B1ObjectType + " key " + message.B1ObjectKey + " read in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error("B1XMLObject " + message.B1ObjectType + " key " + message.B1ObjectKey + " failed in batch " + batchID, traceEx);
        }
    }
}
