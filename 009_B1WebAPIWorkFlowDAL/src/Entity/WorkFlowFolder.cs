namespace B1WebAPI.WorkFlow.DAL.Entity
{
    /// <summary>
    /// A named folder of the workflow queue (table zed_WorkFlowFolders), e.g. INCOMING, RETRY,
    /// SUCCESS, FAILURE, ARCHIVED.
    /// </summary>
    public class WorkFlowFolder
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
