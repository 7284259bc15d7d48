/*
 * Entity Framework context for the licensing tables: containers, assignments, modules, info,
 * installed modules, user and application assignments, and stored license files.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace welnoTra.BLL
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    [Serializable]
    
    public class welnoTraLicensingContainer : DbContext
    {
        /// <summary>
        /// Sets the connection string after the base constructor has made the connection, as in
        /// welnoTraEntities.
        /// </summary>
        public welnoTraLicensingContainer(string connStr)
        {
            this.Database.Connection.ConnectionString = connStr;
        }
        public welnoTraLicensingContainer()
            : base("name=welnoTraLicensingContainer")
        {
        }
    
        /// <summary>
        /// Throws so that the model must come from mapping metadata; if a Code First model is ever
        /// built, first use of the context fails.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<LicenseContainer> LicenseContainers { get; set; }
        public DbSet<LicenseAssignment> LicenseAssignments { get; set; }
        public DbSet<LicenseModule> LicenseModules { get; set; }
        public DbSet<LicenseInfo> LicenseInfoes { get; set; }
        public DbSet<InstalledModule> InstalledModules { get; set; }
        public DbSet<UserAssignment> UserAssignments { get; set; }
        public DbSet<ApplicationAssignment> ApplicationAssignments { get; set; }
        public DbSet<LicenseFiles> LicenseFiles { get; set; }
    }
}
