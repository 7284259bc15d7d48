/*
 * Reads and edits role matrix rows in the main portal context, found by code or by menu id and
 * role name together. Changes are held as tracking state until the context saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    /// <summary>
    /// Role matrix repository. It needs a welnoTraEntities context, or the constructor's cast
    /// throws.
    /// </summary>
    class PortalUserRoleMtxRepository : IRepository<PORTALUSERROLEMATRIX>
    {
        private welnoTraEntities Context { get; set; }
        public PortalUserRoleMtxRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraEntities)uow.Context;
        }

        public IEnumerable<PORTALUSERROLEMATRIX> List()
        {
            return Context.PortalUserRoleMTX.ToList();
        }

        public IEnumerable<PORTALUSERROLEMATRIX> Filter(System.Linq.Expressions.Expression<Func<PORTALUSERROLEMATRIX, bool>> expression)
        {
            return Context.PortalUserRoleMTX.Where(expression).AsEnumerable();
        }

        public PORTALUSERROLEMATRIX GetByCode(string code)
        {
            return Filter(x => x.Code == code).FirstOrDefault();
        }
        
        public PORTALUSERROLEMATRIX GetByMenuAndRol(string MenuCode,string RolCode)
        {
            // Both conditions must hold. If several rows share the same menu id and role name,
            // which one is returned is undefined because no order is given, and no match gives
            // null.
            return Filter(x => x.U_PortalMenuID == MenuCode && x.U_RoleName == RolCode).FirstOrDefault();
        }

        public void Add(PORTALUSERROLEMATRIX entity)
        {
            Context.PortalUserRoleMTX.Add(entity);
        }
        public void Delete(PORTALUSERROLEMATRIX entity)
        {
            Context.PortalUserRoleMTX.Remove(entity);
        }

        public void Update(PORTALUSERROLEMATRIX entity)
        {
            Context.PortalUserRoleMTX.Attach(entity);
            // Attach throws if an instance with the same key is already tracked, as happens after
            // loading that row through this context.
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }       

        public void Dispose() { }
    }
}
