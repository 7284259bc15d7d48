using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UOW;
using B1WebClientAPI.DAL;
using Portals.Shared.Menu;
using Suite.Tests.Client;
using Xunit;
using static Suite.Tests.Portals.PortalSites;

namespace Suite.Tests.Portals
{
    [Collection("B1ClientRegistry")]
    public class MenuManagerFactoryTests
    {
        [Theory]
        [InlineData("ZQP", typeof(EmployeePortalMenuManager))]
        [InlineData("ZPORC", typeof(CustomerPortalMenuManager))]
        [InlineData("ZB1VP", typeof(VendorPortalMenuManager))]
        [InlineData("ZXX", null)]
        public void EachPortalGetsItsMenuManagerLoadedWithItsReports(string applicationId, System.Type expected)
        {
            string previous = ConfigurationManager.AppSettings["ApplicationID"];
            var requests = new List<string>();
            string host;
            var listener = StartEnabler((method, path, body) =>
            {
                requests.Add(path);
                return path.StartsWith("/query/_QPT_REPORTS.aspx")
                    ? DataSetPayload(Table("Table", new[] { "QueryName", "U_SecondsToCache", "QueryID", "U_DisplayType", "DisplayName", "U_URL", "U_OpenNew", "MenuID", "U_DefaultView" },
                        new object[] { "Open Orders", "0", "12", "G", "Open orders", "", "N", "M1", "" }))
                    : DataSetPayload(Table("Table", new[] { "Code", "Name" }, new object[] { "M1", "Sales User" }));
            }, out host);
            B1ClientRegistry.UOWManager = new SessionUOWManager();
            try
            {
                UseApplication(applicationId);
                HttpContext context = ClientSessions.Start("menu", host);

                IMenuManager manager = MenuManagerFactory.GetMenuManager(UnitOfWorkFactory.StartNew(), log4net.LogManager.GetLogger("menu"));

                if (expected == null)
                {
                    Assert.Null(manager);
                    Assert.Empty(requests);
                    return;
                }
                Assert.IsType(expected, manager);
                Assert.Equal(new[] { "/query/_QPT_REPORTS.aspx?APPID=" + applicationId + "&format=dataset", "/query/PortalMenuRoles.aspx?format=dataset" }, requests);
                // Without a signed-in user the session lists no reports.
                Assert.Empty((string[])context.Session["Queries"]);
            }
            finally
            {
                UseApplication(previous);
                B1ClientRegistry.UOWManager = null;
                HttpContext.Current = null;
                listener.Dispose();
            }
        }

        [Fact]
        public void EntriesSharingACodeAreBothPlacedAfterTheirSibling()
        {
            // The same entry read twice with one field apart, which RemoveDuplicates keeps.
            var menu = new List<IMenuItem>
            {
                new MenuItem { Code = "S", DisplayName = "Sales", PreviousSibling = "", Active = "Y" },
                new MenuItem { Code = "O", DisplayName = "Orders", PreviousSibling = "S", Active = "Y", IsPinned = "N" },
                new MenuItem { Code = "O", DisplayName = "Orders", PreviousSibling = "S", Active = "Y", IsPinned = "Y" }
            }.RemoveDuplicates();

            List<IMenuItem> sorted = menu.SortByPreviousSibling();

            Assert.Equal(new[] { "S", "O", "O" }, sorted.Select(x => x.Code));
        }
    }
}
