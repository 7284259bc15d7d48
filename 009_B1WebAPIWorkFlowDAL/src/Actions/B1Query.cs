namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using B1WebAPI.WorkFlow.DAL.Entity;

    /// <summary>
    /// Runs the B1 query named by the parameter "QueryName" (category "Category", when given) with
    /// the other action parameters, and makes its result the message.
    /// </summary>
    public class B1Query : BaseAction
    {
        public override string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName)
        {
            NameValueCollection queryParameters = new NameValueCollection();
            ActionParameters.Where(p => p.Name != "QueryName" && p.Name != "Category").ToList().ForEach(p => queryParameters.Add(p.Name, p.Value));
            Parameter query = ActionParameters.Single(p => p.Name == "QueryName");
            Parameter category = ActionParameters.SingleOrDefault(p => p.Name == "Category");

            string result = WorkFlow.Master.Runner.GetQueryRunner().RunQuery(category == null ? string.Empty : category.Value, query.Value, queryParameters, true);
            Message.MessageXML = string.IsNullOrEmpty(TransformXSLT) ? result : ApplyXsltToXml(Message.MessageName, TransformXSLT, result, true, workFlowBatchID, Message.WorkFlowBatchID);
            LogToTransactionFolder(Message, workFlowBatchID, branchName, false);
            return Message.MessageXML;
        }

        public override void DebugTrace(WorkFlowMessage message, string batchID)
        {
            log.Debug("B1Query run in batch " + batchID);
        }

        public override void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID)
        {
            log.Error("B1Query failed in batch " + batchID, traceEx);
        }
    }
}
