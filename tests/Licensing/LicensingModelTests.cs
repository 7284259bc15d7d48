using System.Configuration;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using welnoTra.BLL;
using Xunit;

namespace Suite.Tests.Licensing
{
    /// <summary>
    /// The licensing context loads the shipped database-first model through the host's
    /// welnoTraLicensingContainer connection string (025's welnoTra.ConnectionStrings.config).
    /// </summary>
    public class LicensingModelTests
    {
        [Fact]
        public void The_licensing_context_maps_installed_modules_and_keeps_their_ids_as_given()
        {
            Assert.NotNull(ConfigurationManager.ConnectionStrings["welnoTraLicensingContainer"]);
            using (var context = new welnoTraLicensingContainer("Data Source=127.0.0.1;Initial Catalog=welnoTraLicensing;User Id=sa;Password=unused"))
            {
                var sql = context.InstalledModules.Where(x => x.Name == "ZQP").ToString();
                var workspace = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace;
                var id = workspace.GetItem<EntityType>("welnoTraLicensing.Store.InstalledModules", DataSpace.SSpace).Properties["Id"];

                Assert.Contains("FROM [dbo].[InstalledModules]", sql);
                Assert.False(id.IsStoreGeneratedIdentity);
            }
        }
    }
}
