/*
 * Exposes licensing data (license containers, installed modules, user and application assignments,
 * and license files) through one UnitOfWork. That UnitOfWork is built on a
 * welnoTraLicensingContainer from the given connection string. Each method creates a short-lived
 * repository on the same UnitOfWork, so all calls share one DbContext and its change tracker for
 * as long as the service lives. Every insert and delete commits immediately through SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using welnoTra.BLL;

namespace welnoTra.DAL
{
    public class welnoTraLicensingService
    {
        /// <summary>
        /// Created once in the constructor and reused by every method, so entities loaded by one
        /// call stay tracked for later calls.
        /// </summary>
        UnitOfWork uow { get; set; }

        public welnoTraLicensingService(string connStr)
        {
            // The container must be welnoTraLicensingContainer because the licensing repositories
            // cast the shared context to that type.
            uow = new UnitOfWork(new welnoTraLicensingContainer(connStr));
        }

        public IEnumerable<LicenseContainer> GetLicenseContainers()
        {
            using (LicensingRepository repo = new LicensingRepository(uow))
            {
                return repo.List().AsEnumerable();
            }
        }

        public IEnumerable<InstalledModule> GetClientInstalledModules()
        {
            using (InstalledModulesRepository repo = new InstalledModulesRepository(uow))
            {
                return repo.List().AsEnumerable();
            }
        }

        public IEnumerable<InstalledModule> FilterClientInstalledModules(System.Linq.Expressions.Expression<Func<InstalledModule, bool>> expression)
        {
            using (InstalledModulesRepository repo = new InstalledModulesRepository(uow))
            {
                return repo.Filter(expression).AsEnumerable();
            }
        }

        public LicenseContainer InsertLicense(LicenseContainer entity)
        {
            using (LicensingRepository repo = new LicensingRepository(uow))
            {
                repo.Add(entity);
                // SaveChanges saves every pending change in the shared context, not only the new
                // license. That includes edits the caller made to entities loaded earlier through
                // this service.
                uow.Commit();

                // The same instance passed in is returned, not one re-read from the database.
                return entity;
            }
        }

        public XmlDocument GetLicenseXMLByID(int code)
        {
            using (LicensingRepository repo = new LicensingRepository(uow))
            {
                return repo.GetLicenseXMLByCode(code);
            }
        }


        public IEnumerable<ApplicationAssignment> GetApplicationAssignmentForModule(int id, string type = "P")
        {
            using (ApplicationLicenseAssigmentRepository repo = new ApplicationLicenseAssigmentRepository(uow))
            {
                 // When type is left out, only rows whose Type is "P" match, so callers wanting
                 // another type must pass it.
                 return repo.Filter(x => x.InstalledModuleId== id && x.Type == type).AsEnumerable();
            }
        }

        public IEnumerable<UserAssignment> GetUserAssignmentForModule(int id, string type)
        {
            using (UserLicenseAssignmentRepository repo = new UserLicenseAssignmentRepository(uow))
            {
                // Filter defers its query, and the repository's empty Dispose leaves the context
                // open. The rows are therefore read when the caller enumerates, after this using
                // block has ended.
                return repo.Filter(x => x.InstalledModuleId == id && x.Type == type).AsEnumerable();
            }
        }

        public IEnumerable<ApplicationAssignment> GetAllApplicationAssignments()
        {
            using (ApplicationLicenseAssigmentRepository repo = new ApplicationLicenseAssigmentRepository(uow))
            {
                return repo.List().AsEnumerable();
            }
        }

        public IEnumerable<UserAssignment> GetAllUserAssignments()
        {
            using (UserLicenseAssignmentRepository repo = new UserLicenseAssignmentRepository(uow))
            {
                return repo.List().AsEnumerable();
            }
        }




        public void InsertInstalledModule(InstalledModule entity)
        {
            using (InstalledModulesRepository repo = new InstalledModulesRepository(uow))
            {
                repo.Add(entity);
                uow.Commit();
            }
        }

        public void DeleteInstalledModule(InstalledModule entity)
        {
            using (InstalledModulesRepository repo = new InstalledModulesRepository(uow))
            {
                repo.Delete(entity);
                uow.Commit();
            }
        }

        public void InsertUserAssignment(UserAssignment entity)
        {
            using (UserLicenseAssignmentRepository repo = new UserLicenseAssignmentRepository(uow))
            {
                repo.Add(entity);
                // If SaveChanges throws, the entity stays staged as Added in the shared context.
                // The next Commit from any method will send it again.
                uow.Commit();
            }
        }

        public void DeleteUserAssignment(UserAssignment entity)
        {
            using (UserLicenseAssignmentRepository repo = new UserLicenseAssignmentRepository(uow))
            {
                // The entity must already be tracked by the shared context, for example one
                // obtained from GetAllUserAssignments or FilterUserAssignments on this same
                // service.
                repo.Delete(entity);
                uow.Commit();
            }
        }

        public void InsertApplicationAssignment(ApplicationAssignment entity)
        {
            using (ApplicationLicenseAssigmentRepository repo = new ApplicationLicenseAssigmentRepository(uow))
            {
                repo.Add(entity);
                uow.Commit();
            }
        }

        public void DeleteApplicationAssignment(ApplicationAssignment entity)
        {
            using (ApplicationLicenseAssigmentRepository repo = new ApplicationLicenseAssigmentRepository(uow))
            {
                repo.Delete(entity);
                uow.Commit();
            }
        }

        public IEnumerable<UserAssignment> FilterUserAssignments(System.Linq.Expressions.Expression<Func<UserAssignment, bool>> expression)
        {
            using (UserLicenseAssignmentRepository repo = new UserLicenseAssignmentRepository(uow))
            {
                // The expression must be translatable by LINQ to Entities, because the repository
                // passes it to Where on the entity set.
                return repo.Filter(expression).AsEnumerable();
            }
        }

        public IEnumerable<ApplicationAssignment> FilterApplicationAssignments(System.Linq.Expressions.Expression<Func<ApplicationAssignment, bool>> expression)
        {
            using (ApplicationLicenseAssigmentRepository repo = new ApplicationLicenseAssigmentRepository(uow))
            {
                return repo.Filter(expression).AsEnumerable();
            }
        }

        public string GetSQLServerName()
        {
            // Read from the DataSource property of the shared context's connection rather than
            // from the database.
            return this.uow.Context.Database.Connection.DataSource;
        }

        public string GetLatestLicenseFile()
        {
            using (LicenseFileRepository repo = new LicenseFileRepository(uow))
            {
                // "Latest" means the last element in the order List returns. Nothing is sorted
                // here, so if List returns three files, the third is taken.
                welnoTra.BLL.LicenseFiles lic = repo.List().LastOrDefault();
                // An empty table yields string.Empty rather than null.
                if (lic != null)
                    return lic.LicenseFile;
                else
                    return string.Empty;
            }
        }

        public void AddLicenseFile(welnoTra.BLL.LicenseFiles entity)
        {
            using (LicenseFileRepository repo = new LicenseFileRepository(uow))
            {
                repo.Add(entity);
                uow.Commit();
            }
        }
    }
}
