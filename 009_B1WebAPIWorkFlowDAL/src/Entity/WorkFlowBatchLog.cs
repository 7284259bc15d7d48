namespace B1WebAPI.WorkFlow.DAL.Entity
{
    using System;

    /// <summary>
    /// One run (batch) of a workflow (table zed_WorkFlowBatchLogs).
    /// </summary>
    public class WorkFlowBatchLog
    {
        public int Id { get; set; }
        public string WorkFlowBatchID { get; set; }
        public string WorkFlowName { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
