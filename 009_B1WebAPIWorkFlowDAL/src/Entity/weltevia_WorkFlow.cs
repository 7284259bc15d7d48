namespace B1WebAPI.WorkFlow.DAL.Entity
{
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// The workflow database (SQL Server), database first: the model is the embedded
    /// weltevia_WorkFlow.csdl/.ssdl/.msl; the caller gives the plain SQL connection string.
    /// </summary>
    public class weltevia_WorkFlow : DbContext
    {
        private const string METADATA = "res://*/weltevia_WorkFlow.csdl|res://*/weltevia_WorkFlow.ssdl|res://*/weltevia_WorkFlow.msl";

        public weltevia_WorkFlow(string connectionString)
            : base(new EntityConnectionStringBuilder { Metadata = METADATA, Provider = "System.Data.SqlClient", ProviderConnectionString = connectionString }.ToString())
        {
        }

        /// <summary>
        /// Stops code-first model building: the mapping comes from the model files.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<WorkFlowMessage> WorkFlowMessages { get; set; }
        public DbSet<WorkFlowFolder> WorkFlowFolders { get; set; }
        public DbSet<WorkFlowMaster> WorkFlowMasters { get; set; }
        public DbSet<WorkFlowMessageLog> WorkFlowMessageLogs { get; set; }
        public DbSet<WorkFlowBatchLog> WorkFlowBatchLogs { get; set; }
        public DbSet<WorkFlowEventMonitors> WorkFlowEventMonitors { get; set; }
        public DbSet<WorkFlowState> WorkFlowStates { get; set; }
    }
}
