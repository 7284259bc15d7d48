using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Portals.Shared.Breadcrumbs.Services;
using Portals.Shared.Menu;
using Xunit;

namespace Suite.Tests.Portals
{
    [Collection("B1ClientRegistry")]
    public class BreadcrumbTests
    {
        // A request from a browser that holds the breadcrumb cookie (its instance id). Mono's
        // HttpCookie, and its cache on first use with an expiration, read the web configuration
        // of the current request, which a request made outside a site has not: both are first
        // used while no request is current.
        private static BreadcrumbHelper Request()
        {
            HttpContext context = Client.ClientSessions.Start("breadcrumbs", "http://127.0.0.1/");
            HttpContext.Current = null;
            var cookie = new HttpCookie("BreadcrumbCookie", Guid.NewGuid().ToString());
            HttpRuntime.Cache.Insert("warm", cookie, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(1));
            HttpContext.Current = context;
            context.Request.Cookies.Add(cookie);
            PortalSites.UseStrings(new Dictionary<string, string> { { "BreadcrumbHome", "Home" } });
            return new BreadcrumbHelper();
        }

        [Fact]
        public void GoingBackToAnEarlierPageCutsTheTrailThere()
        {
            try
            {
                BreadcrumbHelper helper = Request();
                Guid tab = Guid.NewGuid();
                helper.Add(tab, "orders", "Orders", "http://127.0.0.1/orders?tabId=" + tab);
                helper.Add(tab, "order", "Order 412", "http://127.0.0.1/orders/412?tabId=" + tab);
                Assert.Equal(new[] { "Home", "Orders", "Order 412" }, helper.Retrieve(tab).Select(b => b.Title));

                helper.Add(tab, "orders", "Orders", "http://127.0.0.1/orders?tabId=" + tab);
                Assert.Equal(new[] { "Home", "Orders" }, helper.Retrieve(tab).Select(b => b.Title));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void ReachingAResetPageLeavesHomeAndThatPage()
        {
            try
            {
                BreadcrumbHelper helper = Request();
                Guid tab = Guid.NewGuid();
                helper.Add(tab, "orders", "Orders", "http://127.0.0.1/orders?tabId=" + tab, confirmed: true);
                helper.Add(tab, "dashboard", "Dashboard", "http://127.0.0.1/dashboard?tabId=" + tab, reset: true);

                var trail = helper.RetrieveWithReset(tab, "http://127.0.0.1/dashboard?tabId=" + tab);
                Assert.Equal(new[] { "Home", "Dashboard" }, trail.Select(b => b.Title));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void MenuEntryTitleNamesItsParentsFirst()
        {
            var menu = new List<IMenuItem>
            {
                new MenuItem { Code = "S", DisplayName = "Sales", Parent = "", Children = new List<IMenuItem>
                {
                    new MenuItem { Code = "O", DisplayName = "Orders", Parent = "S", Children = new List<IMenuItem>
                    {
                        new MenuItem { Code = "OO", DisplayName = "Open orders", Parent = "O" }
                    } }
                } }
            };
            // The dashboard's widget links carry this title (DashboardManager.GetWidgetLinkURL).
            IMenuItem openOrders = menu[0].Children[0].Children[0];
            Assert.Equal("Sales - Orders - Open orders", BreadcrumbHelper.GetBreadcrumbForMenuEntry(menu, openOrders));
        }
    }
}
