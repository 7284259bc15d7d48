/*
 * Gives repository access to license file records in the licensing context. A record is looked up
 * by its numeric id, either as a string through GetByCode or directly through GetById, and changes
 * stay in the context until it saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    class LicenseFileRepository : IRepository<LicenseFiles>
    {
        private welnoTraLicensingContainer Context { get; set; }
        public LicenseFileRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraLicensingContainer)uow.Context;
        }

        public IEnumerable<LicenseFiles> List()
        {
            return Context.LicenseFiles.ToList();
        }

        public IEnumerable<LicenseFiles> Filter(System.Linq.Expressions.Expression<Func<LicenseFiles, bool>> expression)
        {
            return Context.LicenseFiles.Where(expression).AsEnumerable();
        }

        public LicenseFiles GetByCode(string code)
        {
            // Throws FormatException for non-numeric text and OverflowException outside the Int16
            // range. GetById takes an int and skips this parsing.
            var id = Convert.ToInt16(code);
            return Filter(x => x.Id == id).FirstOrDefault();
        }
        public LicenseFiles GetById(int id)
        {
            return Filter(x => x.Id == id).FirstOrDefault();
        }


        public void Add(LicenseFiles entity)
        {
            Context.LicenseFiles.Add(entity);
        }

        public void Update(LicenseFiles entity)
        {
            Context.LicenseFiles.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(LicenseFiles entity)
        {
            // Remove only works on an entity this context already tracks, such as one returned by
            // List or Filter.
            Context.LicenseFiles.Remove(entity);
        }


        public void Dispose() { }
    }
}
