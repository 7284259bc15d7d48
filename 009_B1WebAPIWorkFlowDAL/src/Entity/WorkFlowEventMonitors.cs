namespace B1WebAPI.WorkFlow.DAL.Entity
{
    /// <summary>
    /// A B1 object type whose events a workflow watches (table zed_WorkFlowEventMonitors).
    /// </summary>
    public class WorkFlowEventMonitors
    {
        public int Id { get; set; }
        public string B1ObjectType { get; set; }
        public string WorkFlowName { get; set; }
    }
}
