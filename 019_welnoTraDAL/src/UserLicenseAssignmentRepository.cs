/*
 * Gives access to UserAssignment records through the licensing context held by a UnitOfWork. The
 * licensing service creates one of these per call on its single shared UnitOfWork. Add, Update and
 * Delete only stage changes, and the caller must Commit the UnitOfWork to save them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;
using System.Linq.Expressions;

namespace welnoTra.DAL
{
    /// <summary>
    /// Internal repository for user licence assignments. It needs a UnitOfWork built on
    /// welnoTraLicensingContainer, not on welnoTraEntities.
    /// </summary>
    class UserLicenseAssignmentRepository : IRepository<UserAssignment>, IDisposable
    {
        private welnoTraLicensingContainer Context { get; set; }

        public UserLicenseAssignmentRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraLicensingContainer)uow.Context;
        }

        public System.Collections.Generic.IEnumerable<UserAssignment> List()
        {
            return Context.UserAssignments.ToList();
        }

        public System.Collections.Generic.IEnumerable<UserAssignment> Filter(System.Linq.Expressions.Expression<Func<UserAssignment, bool>> expression)
        {
            return Context.UserAssignments.Where(expression).AsEnumerable();
        }

        public UserAssignment GetByCode(string code)
        {
            // Convert.ToInt16 maps null to 0, throws FormatException for non-numeric text, and
            // throws OverflowException outside -32768 to 32767. For example, "42" becomes Id 42.
            var id = Convert.ToInt16(code);
            return this.Filter(x => x.Id == id).FirstOrDefault();
        }

        public void Add(UserAssignment entity)
        {
            Context.UserAssignments.Add(entity);
        }

        public void Update(UserAssignment entity)
        {
            Context.UserAssignments.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(UserAssignment entity)
        {
            Context.UserAssignments.Remove(entity);
        }

        /// <summary>
        /// Does nothing, so the shared context stays open for queries that Filter returns and the
        /// caller enumerates later.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
