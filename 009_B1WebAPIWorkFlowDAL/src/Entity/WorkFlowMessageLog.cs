namespace B1WebAPI.WorkFlow.DAL.Entity
{
    /// <summary>
    /// One action step done on a message (table zed_WorkFlowMessageLog).
    /// </summary>
    public class WorkFlowMessageLog
    {
        public int Id { get; set; }
        public int WorkFlowMessageId { get; set; }
        public string WorkFlowBatchId { get; set; }
        public int ActionIndex { get; set; }
        public string ActionType { get; set; }
        public string ActionXslt { get; set; }
        public string BranchName { get; set; }
        public string SourceXML { get; set; }
        public string TransformedXML { get; set; }
        public string Status { get; set; }

        public virtual WorkFlowMessage WorkFlowMessage { get; set; }
    }
}
