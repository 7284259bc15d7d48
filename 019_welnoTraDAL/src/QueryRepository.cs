/*
 * Provides read and write access to PORTALQUERYMASTER rows through the welnoTraEntities context
 * shared by a UnitOfWork. Reads query that context directly. Add, Delete and Update only stage
 * changes in its change tracker, and nothing reaches the database until the UnitOfWork's Commit
 * calls SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;
using System.Linq.Expressions;

namespace welnoTra.DAL
{
    public class QueryRepository : IRepository<PORTALQUERYMASTER>, IDisposable
    {
        private welnoTraEntities Context { get; set; }

        public QueryRepository(UnitOfWork uow)
        {
            // The cast throws InvalidCastException unless the UnitOfWork wraps a welnoTraEntities
            // context.
            this.Context = (welnoTraEntities)uow.Context;
        }

        public System.Collections.Generic.IEnumerable<PORTALQUERYMASTER> List()
        {
            // ToList runs the query at once and loads every row into memory.
            return Context.PortalQueryMasters.ToList();
        }



        public System.Collections.Generic.IEnumerable<PORTALQUERYMASTER> Filter(System.Linq.Expressions.Expression<Func<PORTALQUERYMASTER, bool>> expression)
        {
            // The query is deferred: the SQL runs when the caller enumerates, so the context must
            // still be alive then. The expression must also be translatable by LINQ to Entities.
            return Context.PortalQueryMasters.Where(expression).AsEnumerable();
        }

        public PORTALQUERYMASTER GetByCode(string code)
        {
            return this.Filter(x => x.Code == code).FirstOrDefault();
        }

        public void Add(PORTALQUERYMASTER entity)
        {
            Context.PortalQueryMasters.Add(entity);
        }

        public void Delete(PORTALQUERYMASTER entity)
        {
            Context.PortalQueryMasters.Remove(entity);
        }

        public void Update(PORTALQUERYMASTER entity)
        {
            Context.PortalQueryMasters.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Dispose()
        {

        }
    }
}
