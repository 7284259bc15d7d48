/*
 * Exposes portal application records from the main portal context through the generic repository.
 * It offers lookups by code, plus tracked add, update and delete that take effect when the context
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Portal application repository. It requires a welnoTraEntities context, or the cast throws.
    /// </summary>
    public class PortalApplicationRepository : IRepository<PORTALAPP>
    {
        private welnoTraEntities Context { get; set; }
        public PortalApplicationRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALAPP> List()
        {
            return Context.PortalApps.ToList();
        }

        public IEnumerable<PORTALAPP> Filter(System.Linq.Expressions.Expression<Func<PORTALAPP, bool>> expression)
        {
            return Context.PortalApps.Where(expression).AsEnumerable();
        }

        public PORTALAPP GetByCode(string code)
        {
            // The code comparison is done in the database, so case sensitivity follows its
            // collation. An unknown code yields null.
            return Filter(x => x.Code == code).FirstOrDefault();
        }
        public void Add(PORTALAPP entity)
        {
            Context.PortalApps.Add(entity);
        }

        public void Delete(PORTALAPP entity)
        {
            Context.PortalApps.Remove(entity);
        }

        public void Update(PORTALAPP entity)
        {
            Context.PortalApps.Attach(entity);
            // Setting Modified after Attach makes the save write every column from this instance,
            // including ones the caller left unset.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }
       

        public void Dispose() { }
    }
}
