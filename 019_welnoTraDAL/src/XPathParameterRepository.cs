/*
 * Wraps the PortalXPathParams set of the welnoTraEntities context shared via a UnitOfWork. It
 * offers list, filter, lookup by code, and staged add, delete and update. Changes are saved only
 * by the UnitOfWork's Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;
using System.Linq.Expressions;

namespace welnoTra.DAL
{
    public class XPathParameterRepository : IRepository<PORTALXPATHPARAMS>, IDisposable
    {
        private welnoTraEntities Context { get; set; }

        public XPathParameterRepository(UnitOfWork uow)
        {
            // The cast throws InvalidCastException unless the UnitOfWork wraps a welnoTraEntities
            // context.
            this.Context = (welnoTraEntities)uow.Context;
        }

        public System.Collections.Generic.IEnumerable<PORTALXPATHPARAMS> List()
        {
            return Context.PortalXPathParams.ToList();
        }



        public System.Collections.Generic.IEnumerable<PORTALXPATHPARAMS> Filter(System.Linq.Expressions.Expression<Func<PORTALXPATHPARAMS, bool>> expression)
        {
            return Context.PortalXPathParams.Where(expression).AsEnumerable();
        }

        public PORTALXPATHPARAMS GetByCode(string code)
        {
            return this.Filter(x => x.Code == code).FirstOrDefault();
        }

        public void Add(PORTALXPATHPARAMS entity)
        {
            Context.PortalXPathParams.Add(entity);
        }

        public void Delete(PORTALXPATHPARAMS entity)
        {
            // Only marks the row for deletion; the row leaves the database at the next Commit.
            Context.PortalXPathParams.Remove(entity);
        }

        public void Update(PORTALXPATHPARAMS entity)
        {
            Context.PortalXPathParams.Attach(entity);
            // Attach throws if the context already tracks a different instance with the same key.
            // Setting Modified afterwards makes SaveChanges write every column.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Dispose()
        {

        }
    }
}
