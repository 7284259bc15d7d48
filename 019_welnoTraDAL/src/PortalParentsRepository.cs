/*
 * Provides repository access to parent menu records in the main portal context, with lookup by
 * code and tracked add, update and delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Parent menu repository. The unit of work's context must be a welnoTraEntities for the cast.
    /// </summary>
    public class PortalParentsRepository : IRepository<PORTALPARENTSMENU>
    {
        private welnoTraEntities Context { get; set; }
        public PortalParentsRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALPARENTSMENU> List()
        {
            return Context.PortalParentsMenu.ToList();
        }

        public IEnumerable<PORTALPARENTSMENU> Filter(System.Linq.Expressions.Expression<Func<PORTALPARENTSMENU, bool>> expression)
        {
            // Unlike the other Filter methods, ToList runs the query here at once and loads every
            // match into memory. As a result, GetByCode fetches all rows with that code before
            // taking the first.
            return Context.PortalParentsMenu.Where(expression).ToList();
        }

        public PORTALPARENTSMENU GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }
        public void Add(PORTALPARENTSMENU entity)
        {
            Context.PortalParentsMenu.Add(entity);
        }
        public void Delete(PORTALPARENTSMENU entity)
        {
            // Remove needs an entity this context tracks, and the row is deleted only when the
            // context saves.
            Context.PortalParentsMenu.Remove(entity);
        }

        public void Update(PORTALPARENTSMENU entity)
        {
            Context.PortalParentsMenu.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }


        public void Dispose() { }
    }
}
