using System.Collections.Generic;
using System.Linq;
using System.Web;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using Newtonsoft.Json.Linq;
using Portals.Shared.Dashboard.BLL;
using Suite.Tests.Client;
using Xunit;
using static Suite.Tests.Portals.PortalSites;

namespace Suite.Tests.Portals
{
    [Collection("B1ClientRegistry")]
    public class DashboardManagerTests
    {
        private const string WIDGET_META = "{\"ID\":\"W{0}\",\"Name\":\"W{0}\",\"PreferredSize\":\"3\",\"WidgetParams\":[],\"EventSubscriptionsEnabled\":false}";

        // The enabler's stored queries under Dashboard/ (dashboards with their roles, layouts,
        // widgets) and its UDT writes; every write's path and body is kept.
        private static string Answer(string method, string path, string body, List<string> writes)
        {
            if (method == "POST")
            {
                writes.Add(path + " " + body);
                return path == "/udt/ZEDS_DBLAYOUTS.aspx"
                    ? "<UDTEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udt/ZEDS_DBLAYOUTS/00000007.aspx\"><key>00000007</key><action>Insert</action><status>Success</status><statusReason></statusReason></UDTEntryUpdate>"
                    : "<UDTEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"" + path + "\"><action>Update</action><status>Success</status><statusReason></statusReason></UDTEntryUpdate>";
            }
            if (path.StartsWith("/query/Dashboard/Dashboards.aspx"))
            {
                return DataSetPayload(
                    Table("Table", new[] { "Code", "Name", "U_DisplayName", "U_Application", "U_DefStartDate", "U_DefEndDate", "U_FilterParamName", "U_FilterParamLabel", "U_FilterParamQry", "U_AllowDateFiltering" },
                        new object[] { "D1", "Sales", "Sales dashboard", "ZQP", null, null, "", "", "", "N" }),
                    Table("Table1", new[] { "U_DashboardID", "Name" }, new object[] { "D1", "Dashboard" }));
            }
            if (path.StartsWith("/query/Dashboard/Dashboard Layouts.aspx"))
            {
                return DataSetPayload(Table("Table", new[] { "Code", "U_UserID", "U_Layout" },
                    new object[] { "00000001", "Default", "{\"DashboardID\":\"D1\",\"Rows\":[{\"RowID\":\"r1\",\"WidgetViewMeta\":[{\"WidgetID\":\"W1\",\"WidgetSize\":2}]}]}" }));
            }
            if (path.StartsWith("/query/Dashboard/Dashboard Widgets.aspx"))
            {
                return DataSetPayload(Table("Table", new[] { "U_DashboardID", "Code", "U_WidgetMeta", "U_WidgetTypeMeta" },
                    new object[] { "D1", "W1", WIDGET_META.Replace("{0}", "1"), "{}" },
                    new object[] { "D1", "W2", WIDGET_META.Replace("{0}", "2"), "{}" }));
            }
            return "";
        }

        private static B1AuthenticationResultData User(string name, string roles)
        {
            var data = new B1AuthenticationResultData();
            data.Init(EnablerReplies.Envelope("OK", "<authenticationresult><Status>Success</Status><Reason>Success</Reason><B1WebUserName>" + name + "</B1WebUserName><B1WebID>7</B1WebID><UserRoles>" + roles + "</UserRoles></authenticationresult>"));
            return data;
        }

        [Fact]
        public void UsersLayoutIsLoadedAndSavedThroughTheEnabler()
        {
            UseApplication("ZQP");
            var writes = new List<string>();
            string host;
            var listener = StartEnabler((method, path, body) => Answer(method, path, body, writes), out host);
            B1ClientRegistry.UOWManager = new SessionUOWManager();
            try
            {
                ClientSessions.Start("dashboard", host);
                DashboardManager.Initialized = false;
                DashboardManager.Initialize();
                Assert.True(DashboardManager.Initialized);

                // With no layout of their own, a user gets the default one, sized from it.
                var user = User("jdoe", "Sales User,Dashboard");
                DashboardView view = DashboardManager.GetDashboard("", user, new DashboardConfig(), "No dashboard");
                Assert.Equal("D1", view.SelectedDashboard);
                Assert.Equal("W1", view.Layout.Rows.Single().WidgetViewMeta.Single().WidgetID);
                Assert.Equal(new[] { "col-md-4", "col-md-6" }, view.Widgets.Select(w => w.CssClass));

                // Another user's request for the same dashboard leaves the first user's view as it was.
                DashboardView other = DashboardManager.GetDashboard("D1", User("asmith", "Sales User"), new DashboardConfig(), "No dashboard");
                Assert.Equal(("jdoe", "asmith"), (view.UserName, other.UserName));

                // The page posts the default layout back with a widget added: saving it adds a row
                // for the user, then writes the layout under the key the enabler gave.
                var row = new Row { RowID = "r1" };
                row.WidgetViewMeta.Add(new WidgetViewMeta { WidgetID = "W1", WidgetSize = 2 });
                row.WidgetViewMeta.Add(new WidgetViewMeta { WidgetID = "W2", WidgetSize = 3 });
                var layout = new DashboardLayout { Code = view.Layout.Code, DashboardID = "D1", Rows = new List<Row> { row } };
                Assert.True(DashboardManager.SaveLayout(layout, "D1", "jdoe"));

                Assert.Equal(2, writes.Count);
                Assert.StartsWith("/udt/ZEDS_DBLAYOUTS.aspx <UDTEntry>", writes[0]);
                Assert.Contains("<U_UserID>jdoe</U_UserID>", writes[0]);
                Assert.StartsWith("/udt/ZEDS_DBLAYOUTS/00000007.aspx ", writes[1]);
                var stored = JObject.Parse(System.Xml.Linq.XElement.Parse(writes[1].Substring(writes[1].IndexOf(' ') + 1)).Element("U_Layout").Value);
                Assert.Equal("00000007", (string)stored["Code"]);
                Assert.Equal(5, (int)stored["Rows"][0]["ColumnCount"]);

                // The user's own layout is what they get from now on.
                view = DashboardManager.GetDashboard("D1", user, new DashboardConfig(), "No dashboard");
                Assert.Equal("00000007", view.Layout.Code);
                Assert.Equal(new[] { "W1", "W2" }, view.Layout.Rows.Single().WidgetViewMeta.Select(w => w.WidgetID));
            }
            finally
            {
                B1ClientRegistry.UOWManager = null;
                HttpContext.Current = null;
                listener.Dispose();
            }
        }
    }
}
