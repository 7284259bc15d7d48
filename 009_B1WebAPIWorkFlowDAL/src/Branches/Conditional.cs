namespace B1WebAPI.WorkFlow.DAL.Branches
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.XPath;
    using B1WebAPI.WorkFlow.DAL.Actions;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// A branch of a workflow: its actions run on the message, in order, when the XPath Condition
    /// selects something in the message XML; the branch's Name is the branch name they see.
    /// </summary>
    public class Conditional : BaseAction
    {
        public Conditional()
        {
            Actions = new List<BaseAction>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Condition { get; set; }

        public List<BaseAction> Actions { get; set; }

        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            if (XDocument.Parse(Message.MessageXML).XPathSelectElement(Condition) == null)
            {
                return string.Empty;
            }

            string result = string.Empty;
            foreach (BaseAction action in Actions)
            {
                action.WorkFlow = WorkFlow;
                action.OriginalMessage = OriginalMessage;
                action.ExecutingBranch = Name;
                result = action.ProcessMessage(Message, Variables, workFlowBatchID, Name);
            }
            return result;
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug("Branch " + Name + " done in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error("Branch " + Name + " failed in batch " + batchID, traceEx);
        }
    }
}
