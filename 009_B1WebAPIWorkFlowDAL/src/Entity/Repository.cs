namespace B1WebAPI.WorkFlow.DAL.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// The entities of one set of the workflow context. The context belongs to the service that
    /// hands it in, so disposing a repository leaves it open.
    /// </summary>
    public abstract class Repository<EntityType> : IRepository<EntityType> where EntityType : class
    {
        protected Repository(DbContext context)
        {
            Context = context;
        }

        protected DbContext Context { get; private set; }

        protected DbSet<EntityType> Set
        {
            get { return Context.Set<EntityType>(); }
        }

        public IEnumerable<EntityType> List()
        {
            return Set.ToList();
        }

        public IEnumerable<EntityType> Filter(Expression<Func<EntityType, bool>> expression)
        {
            return Set.Where(expression).ToList();
        }

        public EntityType GetByCode(int code)
        {
            return Set.Find(code);
        }

        public void Add(EntityType entity)
        {
            Set.Add(entity);
        }

        public void Update(EntityType entity)
        {
            Context.Entry(entity).State = EntityState.Modified;
        }

        public void Delete(EntityType entity)
        {
            Set.Remove(entity);
        }

        public void Dispose()
        {
        }
    }

    public class WorkFlowMessageRepository : Repository<WorkFlowMessage>
    {
        public WorkFlowMessageRepository(DbContext context) : base(context) { }
    }

    public class WorkFlowMessageLogRepository : Repository<WorkFlowMessageLog>
    {
        public WorkFlowMessageLogRepository(DbContext context) : base(context) { }
    }

    public class WorkFlowBatchLogRepository : Repository<WorkFlowBatchLog>
    {
        public WorkFlowBatchLogRepository(DbContext context) : base(context) { }
    }

    public class WorkFlowEventMonitorRepository : Repository<WorkFlowEventMonitors>
    {
        public WorkFlowEventMonitorRepository(DbContext context) : base(context) { }
    }

    public class WorkFlowFolderRepository : Repository<WorkFlowFolder>
    {
        public WorkFlowFolderRepository(DbContext context) : base(context) { }

        public WorkFlowFolder GetByName(string name)
        {
            return Set.FirstOrDefault(f => f.Name == name);
        }
    }

    public class WorkFlowMasterRepository : Repository<WorkFlowMaster>
    {
        public WorkFlowMasterRepository(DbContext context) : base(context) { }

        public WorkFlowMaster GetByName(string name)
        {
            return Set.FirstOrDefault(m => m.Name == name);
        }
    }
}
