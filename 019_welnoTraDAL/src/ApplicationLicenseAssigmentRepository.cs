using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Repository over the licensing container's assignment set. The unit of work's context must be
    /// a welnoTraLicensingContainer, or the constructor's cast throws.
    /// </summary>
    class ApplicationLicenseAssigmentRepository : IRepository<ApplicationAssignment>
    {
        private welnoTraLicensingContainer Context { get; set; }
        public ApplicationLicenseAssigmentRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraLicensingContainer)uow.Context;
        }

        public IEnumerable<ApplicationAssignment> List()
        {
            return Context.ApplicationAssignments.ToList();
        }

        public IEnumerable<ApplicationAssignment> Filter(System.Linq.Expressions.Expression<Func<ApplicationAssignment, bool>> expression)
        {
            return Context.ApplicationAssignments.Where(expression).AsEnumerable();
        }

        /// <summary>
        /// Parses code with Convert.ToInt16 before the query, so a non-numeric or
        /// out-of-range code such as "40000" fails instead of returning null.
        /// </summary>
        public ApplicationAssignment GetByCode(string code)
        {
            var id = Convert.ToInt16(code);
            return Filter(x => x.Id == id).FirstOrDefault();
        }


        public void Add(ApplicationAssignment entity)
        {
            Context.ApplicationAssignments.Add(entity);
        }

        /// <summary>
        /// Attach then Modified marks every column changed, so all of them are written on save, not
        /// just the edited ones.
        /// </summary>
        public void Update(ApplicationAssignment entity)
        {
            Context.ApplicationAssignments.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(ApplicationAssignment entity)
        {
            Context.ApplicationAssignments.Remove(entity);
        }


        public void Dispose() { }
    }
}
