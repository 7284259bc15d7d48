/*
 * Exposes the global configuration set of the main portal context through the generic repository.
 * It offers lookups by code or name, and records add, update and delete in the context until it
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Global configuration repository. The unit of work's context must be a welnoTraEntities for
    /// the cast to succeed.
    /// </summary>
    public class Z_CpGlobalConfigRepository : IRepository<Z_CPGLOBALCONFIG>
    {
        private welnoTraEntities Context { get; set; }
        public Z_CpGlobalConfigRepository(UnitOfWork uow)
        {
            // Throws InvalidCastException when the unit of work holds a different context type,
            // such as the licensing container.
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<Z_CPGLOBALCONFIG> List()
        {
            return Context.Z_CpGlobalConfigs.ToList();
        }

        public IEnumerable<Z_CPGLOBALCONFIG> Filter(System.Linq.Expressions.Expression<Func<Z_CPGLOBALCONFIG, bool>> expression)
        {
            return Context.Z_CpGlobalConfigs.Where(expression).AsEnumerable();
        }

        public Z_CPGLOBALCONFIG GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }

        public Z_CPGLOBALCONFIG GetByName(string name)
        {
            // Returns null when no row has this name. Equality is decided by the database, so it
            // follows the database collation.
            return Filter(x => x.Name == name).FirstOrDefault();
        }
     
        public void Add(Z_CPGLOBALCONFIG entity)
        {
            Context.Z_CpGlobalConfigs.Add(entity);
        }

        public void Delete(Z_CPGLOBALCONFIG entity)
        {
            // Deletion is only scheduled here, and Remove throws for an entity the context does
            // not track.
            Context.Z_CpGlobalConfigs.Remove(entity);
        }

        public void Update(Z_CPGLOBALCONFIG entity)
        {
            Context.Z_CpGlobalConfigs.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }
       

        public void Dispose() { }
    }
}
