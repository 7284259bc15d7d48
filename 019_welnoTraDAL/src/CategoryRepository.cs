using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Category repository. The unit of work's context must be a welnoTraEntities, or the
    /// constructor's cast throws.
    /// </summary>
    public class CategoryRepository : IRepository<PORTALCATEGORY>
    {
        private welnoTraEntities Context { get; set; }
        public CategoryRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALCATEGORY> List()
        {
            return Context.PortalCategories.ToList();
        }

        public IEnumerable<PORTALCATEGORY> Filter(System.Linq.Expressions.Expression<Func<PORTALCATEGORY, bool>> expression)
        {
            return Context.PortalCategories.Where(expression).AsEnumerable();
        }

        public PORTALCATEGORY GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }
        
        /// <summary>
        /// Returns the first match when names repeat, and null when none does.
        /// </summary>
        public PORTALCATEGORY GetByName(string name)
        {
            return Filter(x => x.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when no category has a menu order, as on an empty table, because
        /// Max then yields null.
        /// </summary>
        public int GetTopOrder()
        {
            return Context.PortalCategories.Max(x => x.U_MenuOrder) ?? 0;
        }

        public void Add(PORTALCATEGORY entity)
        {
            Context.PortalCategories.Add(entity);
        }

        /// <summary>
        /// Attaching marks the whole entity as modified, so unset properties overwrite stored
        /// values on save.
        /// </summary>
        public void Update(PORTALCATEGORY entity)
        {
            Context.PortalCategories.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(PORTALCATEGORY entity)
        {
            Context.PortalCategories.Remove(entity);
        }
       

        public void Dispose() { }
    }
}
