namespace B1WebAPI.WorkFlow.DAL.Entity
{
    /// <summary>
    /// Class holding the saved state of a workflow, kept for suspended workflows to resume
    /// </summary>
    public class WorkFlowState
    {
        /// <summary>
        /// unique identifier of the workflow state
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// workflow
        /// </summary>
        public int WorkFlowId { get; set; }

        /// <summary>
        /// XML of the workflow state
        /// </summary>
        public string WorkFlowXML { get; set; }

        /// <summary>
        /// workflow message associated with this workflow state
        /// </summary>
        public virtual WorkFlowMessage WorkFlowMessage { get; set; }
    }
}
