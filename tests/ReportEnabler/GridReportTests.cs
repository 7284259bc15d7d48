using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.UOW;
using DevExpress.Data;
using DevExpress.Web;
using Portals.Shared.ReportEnabler;
using Portals.Shared.ReportEnabler.widgets;
using Suite.Tests.Portals;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.ReportEnabler
{
	/// <summary>
	/// The query portal's grid report (040's BaseReportPage and GridItem) over an enabler on
	/// 127.0.0.1. Mono's pages read the web configuration when made, so the viewer runs in an
	/// application domain of its own (a folder with a web.config and the assemblies in bin).
	/// </summary>
	public class GridReportTests : IDisposable
	{
		private const string REPORT = "TYPE=G&QUERY=7&b1datauri=%2fquery%2fSalesReport.aspx%3fformat%3ddataset&b1cachetime=0&name=Sales&menuid=3";

		private readonly string root = Path.Combine(Path.GetTempPath(), "reportviewer-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void FilteredSortedLayoutIsSavedReadBackAndExported()
		{
			var layouts = new List<XElement>();
			var posts = new List<string>();
			string host;
			using (PortalSites.StartEnabler((method, path, body) => Answer(method, path, body, layouts, posts), out host))
			{
				Viewer viewer = StartViewer();
				viewer.SaveFilteredSortedLayoutAs(host, "Big customers");
				string csv = viewer.ExportLayout(host, "Big customers");

				Assert.Equal("CardCode,CardName,DocTotal\r\nC003,Acorn Foods,300.00\r\nC001,Acme Corp,120.00\r\nC002,Bolt Works,80.50\r\n", csv.TrimStart('\uFEFF'));
				Assert.Equal(new[] { "POST /udt/ZEDS_NAMEDLAYOUTS.aspx", "POST /udt/ZEDS_NAMEDLAYOUTS/1.aspx" }, posts);

				// Saving as another layout's name updates that layout.
				var other = new XElement(layouts[0]);
				other.SetElementValue("Code", "2");
				other.SetElementValue("Name", "2");
				other.SetElementValue("U_zed_LayoutName", "All customers");
				layouts.Add(other);
				posts.Clear();

				viewer.SaveLayoutAs(host, "Big customers", "All customers");

				Assert.Equal(new[] { "POST /udt/ZEDS_NAMEDLAYOUTS/2.aspx" }, posts);
			}
		}

		// The enabler's side: the report's rows, no thumbnails, and the layouts table (posted
		// UDTEntry rows, read back by the query configuration).
		private static string Answer(string method, string path, string body, List<XElement> layouts, List<string> posts)
		{
			if (method == "POST")
			{
				posts.Add("POST " + path);
				var entry = XElement.Parse(body);
				entry.Elements().Where(e => e.Name == "Code" || e.Name == "Name").Remove();
				entry.AddFirst(new XElement("Code", "1"), new XElement("Name", "1"));
				layouts.RemoveAll(l => (string)l.Element("Code") == "1");
				layouts.Add(entry);
				return "<UDTEntryUpdate xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\" b1Link:editLink=\"/udt/ZEDS_NAMEDLAYOUTS/1.aspx\"><key>1</key><action>add</action><status>OK</status><statusReason/></UDTEntryUpdate>";
			}
			if (path.StartsWith("/query/_QPT_QUERY_CONFIG.aspx"))
			{
				var table = new DataTable("Table");
				foreach (string column in new[] { "Code", "Name", "U_zed_LayoutName", "U_zed_Layout", "U_zed_Global", "U_zed_ReportInstance", "U_zed_DisplayType", "U_zed_Query", "U_zed_PortalQueryID" })
				{
					table.Columns.Add(column);
				}
				foreach (XElement layout in layouts)
				{
					table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => (object)(string)layout.Element(c.ColumnName)).ToArray());
				}
				return PortalSites.DataSetPayload(table);
			}
			if (path.StartsWith("/query/SalesReport.aspx"))
			{
				var table = new DataTable("Table");
				table.Columns.Add("CardCode");
				table.Columns.Add("CardName");
				table.Columns.Add("DocTotal", typeof(decimal));
				table.Rows.Add("C001", "Acme Corp", 120m);
				table.Rows.Add("C002", "Bolt Works", 80.5m);
				table.Rows.Add("C003", "Acorn Foods", 300m);
				table.Rows.Add("C004", "Zenith Ltd", 45m);
				return PortalSites.DataSetPayload(table);
			}
			return PortalSites.DataSetPayload();
		}

		private Viewer StartViewer()
		{
			Directory.CreateDirectory(Path.Combine(root, "bin"));
			File.WriteAllText(Path.Combine(root, "web.config"), "<configuration />");
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				File.Copy(dll, Path.Combine(root, "bin", Path.GetFileName(dll)));
			}
			return Client.ClientSessions.KeepAppConfig(() => (Viewer)ApplicationHost.CreateApplicationHost(typeof(Viewer), "/", root));
		}

		/// <summary>
		/// ~/reporting/viewer.aspx with griditem.ascx, one visit each (a session of its own), built
		/// as their markup declares them and taken through the steps the page's life runs.
		/// </summary>
		public class Viewer : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			public void SaveFilteredSortedLayoutAs(string enablerHost, string layoutName)
			{
				GridItem grid = Open(enablerHost, REPORT, new StringWriter());
				Get<ASPxGridView>(grid, "gridReportCtrl").FilterExpression = "Contains([CardName], 'o')";
				((GridViewDataColumn)Get<ASPxGridView>(grid, "gridReportCtrl").Columns["DocTotal"]).SortOrder = ColumnSortOrder.Descending;
				Get<ASPxTextBox>(grid, "txtLayoutName").Text = layoutName;
				Call(grid, "btnSaveLayoutAsOk_Click", null, EventArgs.Empty);
				Call(grid, "Page_PreRender", grid, EventArgs.Empty);
			}

			/// <summary>Opens the report with the layout as its default view and saves it under another name.</summary>
			public void SaveLayoutAs(string enablerHost, string view, string layoutName)
			{
				GridItem grid = Open(enablerHost, REPORT + "&view=" + HttpUtility.UrlEncode(view), new StringWriter());
				Get<ASPxTextBox>(grid, "txtLayoutName").Text = layoutName;
				Call(grid, "btnSaveLayoutAsOk_Click", null, EventArgs.Empty);
			}

			/// <summary>Opens the report with the layout as its default view, saves it again and exports it as CSV.</summary>
			public string ExportLayout(string enablerHost, string layoutName)
			{
				var output = new StringWriter();
				GridItem grid = Open(enablerHost, REPORT + "&view=" + HttpUtility.UrlEncode(layoutName), output);
				Call(grid, "Page_PreRender", grid, EventArgs.Empty);
				Call(grid, "btnSave_Click", null, EventArgs.Empty);
				Call(grid, "buttonExport_Click", new Button { CommandName = "csv" }, EventArgs.Empty);
				HttpContext.Current.Response.Flush();
				return output.ToString();
			}

			private static GridItem Open(string enablerHost, string query, StringWriter output)
			{
				var context = new HttpContext(new SimpleWorkerRequest("reporting/viewer.aspx", query, output));
				SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
					new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
				HttpContext.Current = context;
				context.Session["B1ENABLERSETTINGS"] = new Dictionary<string, string> { { "HOST", enablerHost.TrimEnd('/') }, { "USERNAME", "portal" }, { "PASSWORD", "secret" } };
				var user = new B1AuthenticationResultData();
				user.Init(Client.EnablerReplies.Envelope("OK", "<authenticationresult><Status>Success</Status><B1WebUserName>jdoe</B1WebUserName><UserRoles>Report Editor</UserRoles></authenticationresult>"));
				context.Session["B1USERSESSIONDATA"] = user;
				B1ClientRegistry.UOWManager = new SessionUOWManager();
				BaseReportPage.config = new QueryPortalConfig
				{
					AllowLayoutEdit = true, LayoutEditRole = "Report Editor", ViewAdminRole = "Report Admin",
					SystemCurrency = new Currency { CurrencySymbol = "$", IsoCode = "USD", B1Code = "$", DecimalPlaces = 2 },
					SMTP = "127.0.0.1", SMTP_User = "portal", SMTP_Password = "secret", DefaultFromEmail = "portal@127.0.0.1"
				};

				// viewer.aspx: the page, its controls, and griditem.ascx in its report panel.
				var page = new BaseReportPage();
				typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
				Declare(page, typeof(BaseReportPage));
				Get<B1DataSource>(page, "B1ReportQuery").ReadFromURL = false;
				Get<B1DataSource>(page, "B1QueryConfig").ReadFromURL = false;
				Get<B1DataSource>(page, "B1QueryConfig").URI = "/query/_QPT_QUERY_CONFIG.aspx?format=dataset&[@QUERY]&[@TYPE]&[@name]";
				var grid = new GridItem { ID = "griditem" };
				Declare(grid, typeof(GridItem));
				Get<ASPxDropDownEdit>(grid, "ddeLayouts").Controls.Add(new ASPxGridView { ID = "dgvLayoutDropDown" });
				var report = Get<ASPxGridView>(grid, "gridReportCtrl");
				report.AutoGenerateColumns = false;
				report.Columns.Add(new GridViewDataColumn { Name = "colDocLink" });
				report.DataBinding += (sender, e) => Call(grid, "grid_DataBinding", sender, e);
				Get<ASPxGridViewExporter>(grid, "aspxGridViewExport").GridViewID = "gridReportCtrl";
				Get<HiddenField>(grid, "hdnFilterDefault").Value = "contains";
				Get<HiddenField>(grid, "hdnUntitled").Value = "Untitled";
				typeof(BaseReportPage).GetField("PageControl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, grid);
				Get<Panel>(page, "reportPanel").Controls.Add(grid);

				// Init (the page's part: the report's layouts from its query configuration), then Load.
				Call(grid, "Page_Init", grid, EventArgs.Empty);
				Call(Get<CustomParams>(grid, "customParams"), "OnInit", EventArgs.Empty);
				grid.LoadViewerSettings(page.LoadQueryConfigDataSet().Tables[0]);
				grid.AddCustomParamFields();
				Call(grid, "Page_Load", grid, EventArgs.Empty);
				return grid;
			}

			// Makes the controls a page or user control declares, as its markup does: each named after its field.
			private static void Declare(Control owner, Type type)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsFamily && typeof(Control).IsAssignableFrom(field.FieldType))
					{
						var control = (Control)Activator.CreateInstance(field.FieldType);
						control.ID = field.Name;
						owner.Controls.Add(control);
						field.SetValue(owner, control);
					}
				}
			}

			private static T Get<T>(Control owner, string field)
			{
				return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).GetValue(owner);
			}

			private static void Call(object target, string method, params object[] args)
			{
				target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
			}
		}
	}
}
