/*
 * Reads and writes PORTALUSERROLE rows on the welnoTraEntities context shared through a
 * UnitOfWork. Lookups by code or name both wrap Filter and return the first match or null. Add,
 * Delete and Update only stage changes until the UnitOfWork commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;
using System.Linq.Expressions;

namespace welnoTra.DAL
{
    public class UserRepository : IRepository<PORTALUSERROLE>, IDisposable
    {
        private welnoTraEntities Context { get; set; }

        public UserRepository(UnitOfWork uow)
        {
            // The cast throws InvalidCastException unless the UnitOfWork wraps a welnoTraEntities
            // context.
            this.Context = (welnoTraEntities)uow.Context;
        }

        public System.Collections.Generic.IEnumerable<PORTALUSERROLE> List()
        {
            return Context.PortalUserRoles.ToList();
        }



        public System.Collections.Generic.IEnumerable<PORTALUSERROLE> Filter(System.Linq.Expressions.Expression<Func<PORTALUSERROLE, bool>> expression)
        {
            return Context.PortalUserRoles.Where(expression).AsEnumerable();
        }

        public System.Collections.Generic.IEnumerable<PORTALUSERROLE> FilterByApp(System.Linq.Expressions.Expression<Func<PORTALUSERROLE, bool>> expression)
        {
            // Runs exactly the same query as Filter, so any filtering by application has to come
            // from the caller's expression.
            return Context.PortalUserRoles.Where(expression).AsEnumerable();
        }

        public PORTALUSERROLE GetByCode(string code)
        {
            return this.Filter(x => x.Code == code).FirstOrDefault();
        }


        public PORTALUSERROLE GetByName(string name)
        {
            // Name is not a key here. If several roles share a name, the one returned follows
            // database order, because nothing is sorted.
            return this.Filter(x => x.Name == name).FirstOrDefault();

        }

        public void Add(PORTALUSERROLE entity)
        {
            Context.PortalUserRoles.Add(entity);
        }

        public void Delete(PORTALUSERROLE entity)
        {
            // EF requires the entity to be tracked by this context already, for example one loaded
            // through this repository.
            Context.PortalUserRoles.Remove(entity);
        }

        public void Update(PORTALUSERROLE entity)
        {
            Context.PortalUserRoles.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Dispose()
        {

        }
    }
}
