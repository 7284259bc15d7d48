/*
 * Wraps the menu master set of the main portal context. It offers full listing, expression
 * filtering and single lookups by code or name, plus add, update and delete that are held as
 * tracking state until the context saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Menu master repository. The unit of work's context must be a welnoTraEntities for the
    /// constructor's cast.
    /// </summary>
    public class PortalMenuRepository : IRepository<PORTALMENUMASTER>
    {
        private welnoTraEntities Context { get; set; }
        public PortalMenuRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALMENUMASTER> List()
        {
            return Context.PortalMenuMasters.ToList();
        }

        public IEnumerable<PORTALMENUMASTER> Filter(System.Linq.Expressions.Expression<Func<PORTALMENUMASTER, bool>> expression)
        {
            return Context.PortalMenuMasters.Where(expression).AsEnumerable();
        }

        public PORTALMENUMASTER GetByCode(string code)
        {
            // FirstOrDefault runs on the enumerable from Filter, so the SQL carries no row limit.
            // Reading stops after the first row, and null comes back when none match.
            return Filter(x => x.Code == code).FirstOrDefault();
        }
        
        public PORTALMENUMASTER GetByName(string name)
        {
            return Filter(x => x.Name == name).FirstOrDefault();
        }

        public void Add(PORTALMENUMASTER entity)
        {
            Context.PortalMenuMasters.Add(entity);
        }

        public void Delete(PORTALMENUMASTER entity)
        {
            Context.PortalMenuMasters.Remove(entity);
        }

        public void Update(PORTALMENUMASTER entity)
        {
            Context.PortalMenuMasters.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }
       

        /// <summary>
        /// Does nothing, so the context taken from the unit of work stays open for its other users.
        /// </summary>
        public void Dispose() { }
    }
}
