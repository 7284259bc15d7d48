/*
 * Wraps the licensing context's installed-module set behind the generic repository interface.
 * Reads go through List or Filter, while Add, Update and Delete only change tracking state, so
 * nothing is written until the context saves changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    class InstalledModulesRepository : IRepository<InstalledModule>
    {
        private welnoTraLicensingContainer Context { get; set; }
        public InstalledModulesRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraLicensingContainer)uow.Context;
        }

        public IEnumerable<InstalledModule> List()
        {
            return Context.InstalledModules.ToList();
        }

        /// <summary>
        /// Returns the query unexecuted, so each enumeration sends it to the database again.
        /// </summary>
        public IEnumerable<InstalledModule> Filter(System.Linq.Expressions.Expression<Func<InstalledModule, bool>> expression)
        {
            return Context.InstalledModules.Where(expression).AsEnumerable();
        }

        /// <summary>
        /// The code must parse as a 16-bit integer, or Convert.ToInt16 throws before the query.
        /// </summary>
        public InstalledModule GetByCode(string code)
        {
            // A null code converts to 0 rather than throwing, so the lookup is for Id 0.
            var id = Convert.ToInt16(code);
            return Filter(x => x.Id == id).FirstOrDefault();
        }


        public void Add(InstalledModule entity)
        {
            Context.InstalledModules.Add(entity);
        }

        public void Update(InstalledModule entity)
        {
            Context.InstalledModules.Attach(entity);
            // Flags every property as modified, so saving writes all columns. Attach throws if
            // another instance with this key is already tracked.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(InstalledModule entity)
        {
            Context.InstalledModules.Remove(entity);
        }


        public void Dispose() { }
    }
}
