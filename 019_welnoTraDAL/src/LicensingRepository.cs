/*
 * Reads and edits license containers in the licensing context, and can render one container as an
 * XmlDocument. GetLicenseXMLByCode first loads the assignment, container, info and module sets
 * into the context, so related records are already tracked when the chosen container is
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Xml;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    class LicensingRepository : IRepository<LicenseContainer>
    {
        private welnoTraLicensingContainer Context { get; set; }
        public LicensingRepository(UnitOfWork uow)
        {
            this.Context = (welnoTraLicensingContainer)uow.Context;
        }

        public IEnumerable<LicenseContainer> List()
        {
            return Context.LicenseContainers.ToList();
        }

        public IEnumerable<LicenseContainer> Filter(System.Linq.Expressions.Expression<Func<LicenseContainer, bool>> expression)
        {
            return Context.LicenseContainers.Where(expression).AsEnumerable();
        }

        public LicenseContainer GetByCode(string code)
        {
            // Parsing to Int16 limits this path to ids up to 32767, while GetByID accepts the full
            // int range.
            var id = Convert.ToInt16(code);
            return Filter(x => x.Id == id).FirstOrDefault();
        }
        public LicenseContainer GetByID(int code)
        {
            return Filter(x => x.Id == code).FirstOrDefault();
        }

        public void Add(LicenseContainer entity)
        {
            Context.LicenseContainers.Add(entity);
        }

        public void Update(LicenseContainer entity)
        {
            Context.LicenseContainers.Attach(entity);
            Context.Entry(entity).State = System.Data.Entity.EntityState.Modified;
        }

        public void Delete(LicenseContainer entity)
        {
            Context.LicenseContainers.Remove(entity);
        }

        public XmlDocument GetLicenseXMLByCode(int code) 
        {
            // Load reads each whole table into the context, and Entity Framework then links the
            // tracked entities through their navigation properties. These calls must come before
            // GetByID so that the fetched container's related entities are already linked.
            Context.LicenseAssignments.Load();
            Context.LicenseContainers.Load();
            Context.LicenseInfoes.Load();
            Context.LicenseModules.Load();

            XmlDocument xmlLic = GetByID(code).Serialize();

            return xmlLic;
        }
       

        public void Dispose() { }
    }
}
