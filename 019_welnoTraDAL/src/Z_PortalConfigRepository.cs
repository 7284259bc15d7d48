/*
 * Gives repository access to portal configuration rows in the main portal context, with lookup by
 * code or name. Reads hit the database, while add, update and delete change only tracking state
 * until the context saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Portal configuration repository. It needs a welnoTraEntities context from the unit of work,
    /// or the cast throws.
    /// </summary>
    public class Z_PortalConfigRepository : IRepository<Z_PORTAL_CONFIG>
    {
        private welnoTraEntities Context { get; set; }
        public Z_PortalConfigRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<Z_PORTAL_CONFIG> List()
        {
            return Context.Z_Portal_Configs.ToList();
        }

        public IEnumerable<Z_PORTAL_CONFIG> Filter(System.Linq.Expressions.Expression<Func<Z_PORTAL_CONFIG, bool>> expression)
        {
            // The result stays a deferred query, so enumerating it twice queries twice, and
            // enumerating it after the context is disposed fails.
            return Context.Z_Portal_Configs.Where(expression).AsEnumerable();
        }

        public Z_PORTAL_CONFIG GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }

        public Z_PORTAL_CONFIG GetByName(string name)
        {
            return Filter(x => x.Name == name).FirstOrDefault();
        }
     
        public void Add(Z_PORTAL_CONFIG entity)
        {
            Context.Z_Portal_Configs.Add(entity);
        }

        public void Delete(Z_PORTAL_CONFIG entity)
        {
            Context.Z_Portal_Configs.Remove(entity);
        }

        public void Update(Z_PORTAL_CONFIG entity)
        {
            Context.Z_Portal_Configs.Attach(entity);
            // All properties become modified, so a partly filled instance overwrites the stored
            // values with its own, defaults included.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }
       

        public void Dispose() { }
    }
}
