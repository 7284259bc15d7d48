/*
 * Gives repository access to query parameter records in the main portal context, found by code or
 * by parameter name. Add, Update and Delete only set tracking state until the context saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Query parameter repository. It needs a welnoTraEntities context, or the cast throws.
    /// </summary>
    public class ParameterRepository : IRepository<PORTALQUERYPARAM>
    {
        private welnoTraEntities Context { get; set; }
        public ParameterRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALQUERYPARAM> List()
        {
            // ToList runs the query at once and returns a snapshot, unlike Filter, whose result
            // runs again on each enumeration.
            return Context.PortalQueryParam.ToList();
        }

        public IEnumerable<PORTALQUERYPARAM> Filter(System.Linq.Expressions.Expression<Func<PORTALQUERYPARAM, bool>> expression)
        {
            return Context.PortalQueryParam.Where(expression).AsEnumerable();
        }

        public PORTALQUERYPARAM GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }

        public PORTALQUERYPARAM GetByName(string name)
        {
            // Matches on U_ParamName. With no match this returns null, and with duplicates it
            // returns the first row the database sends back, in no set order.
            return Filter(x => x.U_ParamName == name).FirstOrDefault();
        }
        public void Add(PORTALQUERYPARAM entity)
        {
            Context.PortalQueryParam.Add(entity);
        }

        public void Delete(PORTALQUERYPARAM entity)
        {
            Context.PortalQueryParam.Remove(entity);
        }

        public void Update(PORTALQUERYPARAM entity)
        {
            Context.PortalQueryParam.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }
       

        public void Dispose() { }
    }
}
