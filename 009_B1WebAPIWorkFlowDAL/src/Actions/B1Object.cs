namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using B1ServerEnabler.Mappers;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// Writes the message into B1 as a business object of type MessageType (a BoObjectTypes name)
    /// through the master's unit of work: the message (or its TransformRoot element) is turned
    /// into DI API XML by TransformXSLT; WebMethod "update" updates the object keyed by the
    /// message's B1ObjectKey, anything else adds one and keeps its new key on the message.
    /// </summary>
    public class B1Object : BaseAction
    {
        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            string source = string.IsNullOrEmpty(TransformRoot) ? Message.MessageXML : FindTransformRoot(Message);
            string b1Xml = string.IsNullOrEmpty(TransformXSLT) ? source : ApplyXsltToXml(Message.MessageName, TransformXSLT, source, true, workFlowBatchID, Message.WorkFlowBatchID);

            if ("update".Equals(WebMethod, StringComparison.OrdinalIgnoreCase))
            {
                WorkFlow.Master.UOW.UpdateB1ObjectFromXML(b1Xml, MessageType, KeyConverter.ConvertKeyToArray(Message.B1ObjectKey, MessageType));
            }
            else
            {
                KeyValuePair<string, string> result = WorkFlow.Master.UOW.InsertB1ObjectFromXML(b1Xml, MessageType);
                Message.B1ObjectKey = result.Key;
                Message.B1ObjectType = result.Value;
            }

            LogToTransactionFolder(Message, workFlowBatchID, branchName, false);
            return Message.B1ObjectKey;
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug("B1Object " + MessageType + " key " + message.B1ObjectKey + " written in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error("B1Object " + MessageType + " failed in batch " + batchID, traceEx);
        }
    }
}
