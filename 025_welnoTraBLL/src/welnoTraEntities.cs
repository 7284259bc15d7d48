/*
 * Entity Framework context exposing the portal apps, menus, categories, roles, queries, sequencer
 * and config rows as DbSets.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace welnoTra.BLL
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class welnoTraEntities : DbContext
    {
        /// <summary>
        /// The base default constructor runs first; the connection string is then replaced on the
        /// connection it created.
        /// </summary>
        public welnoTraEntities(string connStr)
        {
            this.Database.Connection.ConnectionString = connStr;
        }
        /// <summary>
        /// The name= form requires a connection string called welnoTraEntities in the application
        /// config; Entity Framework throws if it is missing.
        /// </summary>
        public welnoTraEntities()
            : base("name=welnoTraEntities")
        {
        }
    
        /// <summary>
        /// Throwing here means the model must come from mapping metadata. If Entity Framework ever
        /// builds a Code First model for this context, the first use fails.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<PORTALMENUMASTER> PortalMenuMasters { get; set; }
        public DbSet<PORTALQUERYMASTER> PortalQueryMasters { get; set; }
        public DbSet<PORTALUSERROLE> PortalUserRoles { get; set; }
        public DbSet<PORTALCATEGORY> PortalCategories { get; set; }
        public DbSet<Z_UDT_SEQUENCER> Z_Udt_Sequencers { get; set; }
        public DbSet<PORTALAPP> PortalApps { get; set; }
        public DbSet<PORTALQUERYPARAM> PortalQueryParam { get; set; }
        public DbSet<PORTALXPATHPARAMS> PortalXPathParams { get; set; }
        public DbSet<PORTALPARENTSMENU> PortalParentsMenu { get; set; }
        public DbSet<PORTALUSERROLEMATRIX> PortalUserRoleMTX { get; set; }
        public DbSet<Z_CPGLOBALCONFIG> Z_CpGlobalConfigs { get; set; }
        public DbSet<Z_PORTAL_CONFIG> Z_Portal_Configs { get; set; }

    }
}
