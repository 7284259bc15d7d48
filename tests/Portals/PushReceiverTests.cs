using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using B1Push.Client.Hubs;
using B1Push.DTO;
using Microsoft.AspNet.SignalR;
using Portals.Shared.Dashboard.BLL;
using Portals.Shared.PushClient;
using Portals.Shared.PushClient.Approvals;
using Portals.Shared.PushClient.Dashboards;
using Portals.Shared.PushClient.Hubs;
using welnoTra.BLL.Objects.Dashboard;
using Xunit;
using static B1ServerEnabler.Utils.Utility;

namespace Suite.Tests.Portals
{
    [Collection("B1ClientRegistry")]
    public class PushReceiverTests
    {
        private static Widget Widget(string id, int objectType, string transactionType)
        {
            return new Widget
            {
                DashboardID = "D1",
                ID = id,
                Meta = new WidgetMeta
                {
                    EventSubscriptionsEnabled = true,
                    EventSubscriptions = new List<WidgetEventSubscription> { new WidgetEventSubscription { ObjectType = objectType, TransactionType = transactionType } }
                }
            };
        }

        [Fact]
        public void B1EventGoesToTheGroupsOfTheWidgetsSubscribedToIt()
        {
            PortalSites.UseApplication("ZQP");
            DashboardManager.Dashboards = new List<DashboardView> { new DashboardView { ID = "D1", ApplicationId = "ZQP" } };
            DashboardManager.Widgets = new List<Widget> { Widget("orders", 17, "A"), Widget("invoices", 13, "A"), Widget("closedOrders", 17, "L") };

            // A page on the dashboard joins the groups of the widgets it shows.
            var received = new List<DashboardEvent>();
            using (var page = InProcessConnection.Connect<DashboardHub>((method, args) => received.Add((DashboardEvent)args[0])))
            {
                page.Invoke("Subscribe", new List<string> { "orders", "invoices", "closedOrders" });

                B1PushReceiver.ReceiveEvent(new B1Event { ObjectType = 17, TransactionType = SBOTransactionTypeEnum.A, KeyVals = "412" });
            }

            var dashboardEvent = Assert.Single(received);
            Assert.Equal("orders", dashboardEvent.Group);
            Assert.Equal("412", dashboardEvent.DocEntry);
            Assert.Equal(SBOTransactionTypeEnum.A, dashboardEvent.TransactionType);
        }

        [Fact]
        public void EveryWidgetSubscribedToAnEventGetsItWithinTheThreshold()
        {
            PortalSites.UseApplication("ZQP");
            DashboardManager.Dashboards = new List<DashboardView> { new DashboardView { ID = "D1", ApplicationId = "ZQP" } };
            DashboardManager.Widgets = new List<Widget> { Widget("openQuotes", 23, "U"), Widget("quoteTotals", 23, "U") };
            // The threshold the portal passes at start (InitializeConnection) when it names none.
            var threshold = typeof(B1PushReceiver).GetField("_pushThreshold", BindingFlags.NonPublic | BindingFlags.Static);
            threshold.SetValue(null, 30);

            var received = new List<DashboardEvent>();
            try
            {
                using (var page = InProcessConnection.Connect<DashboardHub>((method, args) => received.Add((DashboardEvent)args[0])))
                {
                    page.Invoke("Subscribe", new List<string> { "openQuotes", "quoteTotals" });

                    B1PushReceiver.ReceiveEvent(new B1Event { ObjectType = 23, TransactionType = SBOTransactionTypeEnum.U, KeyVals = "77" });
                }
            }
            finally
            {
                threshold.SetValue(null, 0);
            }

            Assert.Equal(new[] { "openQuotes", "quoteTotals" }, received.Select(e => e.Group));
        }

        [Fact]
        public void AClientCannotSignItsSessionInAsAnotherUser()
        {
            // A visitor's page names its own session and another user's name to the hub.
            var cookies = new Dictionary<string, Cookie> { { "ASP.NET_SessionId", new Cookie("ASP.NET_SessionId", "visitor-session") } };
            var received = new List<object>();
            using (var visitor = InProcessConnection.Connect<UserApprovalHub>((method, args) => received.Add(args[0]), cookies))
            {
                Record.Exception(() => visitor.Invoke("NotifyLogin", "visitor-session", new UserProfile { UserName = "approver" }));
            }

            using (var visitor = InProcessConnection.Connect<UserApprovalHub>((method, args) => received.Add(args[0]), cookies))
            {
                GlobalHost.ConnectionManager.GetHubContext<UserApprovalHub>().Clients.Group("approver").ApprovalEvent(new ApprovalEvent { DocEntry = "5" });
            }

            Assert.Empty(received);
        }

        [Fact]
        public void LoginsNotifiedAtOnceFromManyRequestsAreAllTaken()
        {
            // Login pages of several visitors tell the hub of their logins at the same time.
            Parallel.For(0, 20000, i => BaseHub.NotifyLogin("session-" + (i % 8), new UserProfile { UserName = "user-" + (i % 8) }));
        }
    }
}
