using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml.Linq;
using B1ClientEnabler.Core.Data;
using B1WebClientAPI.MVC.Controllers;
using B1WebClientAPI.MVC.Models;
using DevExpress.Web;
using Portals.Shared.Email;
using Portals.Shared.ReportEnabler;
using Portals.Shared.ReportEnabler.widgets;
using Suite.Tests.Portals;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.QueryPortal
{
	/// <summary>
	/// The query portal's MVC views (Views/: 012's Page controller, 034's document e-mail) and the
	/// report viewer's chart (040), in a copy of the site's web root (LoginTests.StartSite) against
	/// an enabler on 127.0.0.1. Each visit is signed in as the login leaves the session, which
	/// needs a licence the test enabler does not hold: the visits start below that check.
	/// </summary>
	public class PortalViewsTests : IDisposable
	{
		private static readonly string[] MenuColumns = { "MenuID", "CategoryName", "DisplayName", "QueryName", "QueryID", "U_DisplayType", "U_SecondsToCache", "U_DefaultView", "U_URL", "U_OpenNew", "U_System", "U_ROLENAME", "U_AvailableAll" };

		private readonly string root = Path.Combine(Path.GetTempPath(), "queryportal-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void ReportMenuListsTheEntriesTheUsersRolesMaySee()
		{
			string menu = PortalSites.DataSetPayload(PortalSites.Table("Table", MenuColumns,
				new object[] { "3", "Sales", "Sales by customer", "SalesByCustomer", "7", "G", "60", "", "", "", "N", "Sales", "N" },
				new object[] { "4", "Finance", "Ledger", "Ledger", "8", "G", "60", "", "", "", "N", "Finance", "N" },
				new object[] { "5", "Links", "Vendor site", "", "", "S", "0", "", "http://vendor.example/", "_blank", "N", "", "Y" }));
			string host;
			using (PortalSites.StartEnabler((method, path, body) => path.StartsWith("/query/_QPT_MENUS_LOCALE.aspx") ? menu : Answer(path), out host))
			{
				string page = LoginTests.StartSite<Site>(root, host).Visit("Page/GetMenu", null, "Sales");

				Assert.Contains("<a href=\"#\" class=\"grouplink\" onclick=\"ExpandCategory(this);\">Sales</a>", page);
				Assert.Contains("<a href=\"/reporting/viewer.aspx?TYPE=G&amp;QUERY=7&amp;b1datauri=/query/SalesByCustomer.aspx?format=dataset&amp;b1cachetime=60&amp;name=Sales+by+customer&amp;menuid=3&amp;SYSLEV=N\" target=\"\" onclick=\"SetSelectedItem(this);\">Sales by customer</a>", page);
				Assert.Contains("<a href=\"http://vendor.example/\" target=\"_blank\" onclick=\"SetSelectedItem(this);\">Vendor site</a>", page);
				Assert.DoesNotContain("Ledger", page);
			}
		}

		[Fact]
		public void MissingPageAndFailedActionShowTheirViews()
		{
			string host;
			using (PortalSites.StartEnabler((method, path, body) => Answer(path), out host))
			{
				Site site = LoginTests.StartSite<Site>(root, host);

				Assert.Contains("<h2>Page not found (404)</h2>", site.Visit("Page/Error404", null, "Sales"));
				// The menu query gives no table.
				Assert.Contains("<p class=\"error-message\">Cannot find table 0.</p>", site.Visit("Page/GetMenu", null, "Sales"));
			}
		}

		[Fact]
		public void BrutosUrlsReachTheBrutosRouteAndOthersKeepTheirs()
		{
			string host;
			using (PortalSites.StartEnabler((method, path, body) => Answer(path), out host))
			{
				Site site = LoginTests.StartSite<Site>(root, host);

				Assert.Equal(new[] { "Brutos/Index", "Brutos/Index", "Brutos/Index", "Page/GetMenu", "OrderPad/Create", "Report/View", "AdminApp/Index" },
					new[] { "Brutos", "Brutos/Plan", "Brutos/Plan/7", "Page/GetMenu", "OrderPad", "Report/View/3", "AdminApp/Plan" }.Select(site.RouteOf));
			}
		}

		[Fact]
		public void DocumentEmailIsRenderedAndSentWithTheDocumentAsPdf()
		{
			var smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			Task<string> mail = Task.Factory.StartNew(() => Receive(smtp), TaskCreationOptions.LongRunning);
			string stored = new XElement("UDTEntry", new XElement("Code", "ZQPCFG1"), new XElement("U_zed_Config", QueryPortalConfig.Serialize(new QueryPortalConfig
			{
				SMTP = "127.0.0.1", SMTP_Port = ((IPEndPoint)smtp.LocalEndpoint).Port.ToString(), SMTP_User = "portal", SMTP_Password = "secret", DefaultFromEmail = "portal@127.0.0.1"
			}))).ToString();
			string recipients = PortalSites.DataSetPayload(PortalSites.Table("Table", new[] { "Code", "Name", "Email", "Type" },
				new object[] { "C001", "Acme Buyer", "buyer@acme.example", "C" }, new object[] { "E1", "Jane Doe", "jane@vendor.example", "E" }));
			string host;
			using (PortalSites.StartEnabler((method, path, body) =>
				path.StartsWith("/udt/ZEDS_PORTAL_CONFIG/ZQPCFG1.aspx") ? stored
				: path.StartsWith("/query/QueryPortal/EmailRecipients.aspx") ? recipients
				: Answer(path), out host))
			{
				string reply = LoginTests.StartSite<Site>(root, host).Visit("DocumentEmail/EmailDocument", "DocumentSessionKey=doc1&DocumentType=13&DocumentNumber=1001&SelectedCustomer=C001"
					+ "&SelectedCustomerRecipientIds=buyer%40acme.example&SelectedCustomerRecipientIds=other%40elsewhere.example"
					+ "&Sender=jdoe&SenderName=Jane+Doe&Subject=Invoice+1001&AttachmentName=Invoice_1001.pdf&Message=Please+find+the+invoice+attached.",
					"Sales", "<table><tr><td>Invoice 1001</td><td>120.00</td></tr></table>");
				smtp.Stop();

				Assert.Contains("\"Success\":true", reply);
				Assert.Contains("RCPT TO:<buyer@acme.example>\n", mail.Result);
				Assert.DoesNotContain("other@elsewhere.example", mail.Result);
				Assert.Contains("Subject: Invoice 1001", mail.Result);
				Assert.Contains("<p style=\"white-space: pre-line\">Please find the invoice attached.</p>", mail.Result);
				Assert.Contains("name=Invoice_1001.pdf", mail.Result);
				Assert.Contains("JVBERi", mail.Result);
			}
		}

		[Fact]
		public void ChartOffersEachPaletteWithItsImage()
		{
			string host;
			using (PortalSites.StartEnabler((method, path, body) => Answer(path), out host))
			{
				string[] palettes = LoginTests.StartSite<Site>(root, host).ChartPalettes();

				Assert.Equal(new[] { "Default=images/Default.bmp", "Grayscale=images/Grayscale.bmp", "Warm=images/Warm.bmp", "Cool=images/Cool.bmp" }, palettes);
				Assert.Equal(4, Directory.GetFiles(Path.Combine(root, "reporting", "images"), "*.bmp").Length);
			}
		}

		[Fact]
		public void RazorViewAndExpenseViewRenderTheNamedPartialWithTheModel()
		{
			string host;
			using (PortalSites.StartEnabler((method, path, body) => Answer(path), out host))
			{
				Site site = LoginTests.StartSite<Site>(root, host);

				foreach (string view in new[] { "RazorView", "ExpenseView" })
				{
					Assert.Contains("<li><a href=\"/reporting/viewer.aspx\" target=\"_blank\" >Sales by customer</a></li>", site.ReportMenuThrough(view, "Sales by customer"));
				}
			}
		}

		[Fact]
		public void SyberoViewerSendsTheOneTimeCodeOnlyToTheGatewaysHost()
		{
			string host;
			using (var gateway = new LocalService(request => "{ \"status\": true, \"oneTimeCode\": \"otc1\" }"))
			{
				string stored = new XElement("UDTEntry", new XElement("Code", "ZQPCFG1"), new XElement("U_zed_Config", QueryPortalConfig.Serialize(new QueryPortalConfig
				{
					SSOWSConfig = new SSOWSConfiguration { EnableSBIntegration = true, ClientID = "7", ClientSecret = "secret", ReportingGSPostAPI = gateway.Url + "api/otc" }
				}))).ToString();
				using (PortalSites.StartEnabler((method, path, body) => path.StartsWith("/udt/ZEDS_PORTAL_CONFIG/ZQPCFG1.aspx") ? stored : Answer(path), out host))
				{
					Site site = LoginTests.StartSite<Site>(root, host);

					Assert.Equal(gateway.Url + "report/5?sbotc=otc1", site.SyberoFrame(gateway.Url + "report/5"));
					Assert.Null(site.SyberoFrame("http://reports.example/report/5"));
				}
			}
		}

		// The enabler's other answers: no settings stored, no licence, and empty query results.
		private static string Answer(string path)
		{
			return path.StartsWith("/udt/") ? "<UDTEntry />" : path.StartsWith("/query/") ? PortalSites.DataSetPayload() : "<Applications />";
		}

		// A mail server for one message, on a thread of its own (not the pool, which the site shares): what the client sends, line by line.
		internal static string Receive(TcpListener smtp)
		{
			var conversation = new StringBuilder();
			using (TcpClient client = smtp.AcceptTcpClient())
			using (var reader = new StreamReader(client.GetStream()))
			using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
			{
				writer.WriteLine("220 127.0.0.1");
				bool data = false;
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					conversation.Append(line).Append('\n');
					if (data)
					{
						data = line != ".";
						if (!data)
							writer.WriteLine("250 OK");
					}
					else if (line == "DATA")
					{
						data = true;
						writer.WriteLine("354 Go ahead");
					}
					else
					{
						writer.WriteLine(line == "QUIT" ? "221 Bye" : "250 OK");
					}
				}
			}
			return conversation.ToString();
		}

		/// <summary>The site's side: one visit per call, signed in as jdoe with the roles given.</summary>
		public class Site : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			/// <summary>
			/// A GET, or a form POST, of an MVC path through the site's routes and the controller
			/// they name; documentHtml is the document viewer's HTML kept in session as doc1.
			/// </summary>
			public string Visit(string path, string form, string roles, string documentHtml = null)
			{
				return Route(path, form, documentHtml, visit => SignIn(visit, roles));
			}

			/// <summary>Visit's request, in the session that signIn makes for it (002 shares it).</summary>
			internal static string Route(string path, string form, string documentHtml, Func<HttpWorkerRequest, HttpContext> signIn)
			{
				var output = new StringWriter();
				HttpContext context = signIn(new LoginTests.FormRequest(path, form, output));
				if (documentHtml != null)
				{
					DocumentEmailSessionManager.AddSessionDocument(documentHtml, "doc1");
				}
				var routing = new UrlRoutingModule();
				routing.PostResolveRequestCache(new HttpContextWrapper(context));
				routing.PostMapRequestHandler(new HttpContextWrapper(context));
				context.Handler.ProcessRequest(context);
				context.Response.Flush();
				return output.ToString();
			}

			/// <summary>The controller/action that the site's routes give the path.</summary>
			public string RouteOf(string path)
			{
				RouteData route = RouteTable.Routes.GetRouteData(new HttpContextWrapper(SignIn(new LoginTests.FormRequest(path, null, new StringWriter()), "Sales")));
				return route.Values["controller"] + "/" + route.Values["action"];
			}

			/// <summary>
			/// The Page controller's RazorView or ExpenseView (012's extensions, by name) of the
			/// report menu partial, its model one category with the entry given, rendered as an
			/// action's result is.
			/// </summary>
			public string ReportMenuThrough(string view, string entry)
			{
				var output = new StringWriter();
				HttpContext context = SignIn(new LoginTests.FormRequest("Page/GetMenu", null, output), "Sales");
				var controller = new PageController();
				var route = new RouteData();
				route.Values["controller"] = "Page";
				controller.ControllerContext = new ControllerContext(new HttpContextWrapper(context), route, controller);
				var menu = new ReportMenu { Items = new List<MenuItem> { new MenuItem { Text = "Sales", Children = new List<MenuItem> { new MenuItem { Text = entry, NavigateUrl = "~/reporting/viewer.aspx", Target = "_blank" } } } } };
				(view == "ExpenseView" ? controller.ExpenseView("_ReportMenu", menu) : controller.RazorView("_ReportMenu", menu)).ExecuteResult(controller.ControllerContext);
				context.Response.Flush();
				return output.ToString();
			}

			/// <summary>
			/// The report viewer (~/reporting/viewer.aspx) showing a chart: its init loads the pivot
			/// control where the site serves it, whose load fills the palette combo; each entry as
			/// name=image.
			/// </summary>
			public string[] ChartPalettes()
			{
				HttpContext context = SignIn(new PageRequest("reporting/viewer.aspx",
					"TYPE=C&QUERY=7&b1datauri=%2fquery%2fSalesReport.aspx%3fformat%3ddataset&b1cachetime=0&name=Sales&menuid=3"), "Sales");
				var page = (BaseReportPage)Open("~/reporting/viewer.aspx", context);
				CustomerPortal.CustomerPortalSite.Host.Call(page, "Page_Init", page, EventArgs.Empty);
				var pivot = (PivotItem)typeof(BaseReportPage).GetField("PageControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
				CustomerPortal.CustomerPortalSite.Host.Call(pivot, "Page_Init", pivot, EventArgs.Empty);
				CustomerPortal.CustomerPortalSite.Host.Call(pivot, "Page_Load", pivot, EventArgs.Empty);
				var palettes = (ASPxComboBox)typeof(PivotItem).GetField("cbPalleteOptions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pivot);
				return palettes.Items.Cast<ListEditItem>().Select(i => i.Text + "=" + i.ImageUrl).ToArray();
			}

			/// <summary>The Sybero viewer's frame address (null if none) for the URL given.</summary>
			public string SyberoFrame(string url)
			{
				HttpContext context = SignIn(new PageRequest("docviewers/EmbeddedSyberoViewer.aspx", "URL=" + HttpUtility.UrlEncode(url)), "Sales");
				context.Session["ProfileKey"] = new List<global::Portals.Shared.Models.Profile>();
				Page page = Open("~/docviewers/EmbeddedSyberoViewer.aspx", context);
				CustomerPortal.CustomerPortalSite.Host.Call(page, "Page_Load", page, EventArgs.Empty);
				var frame = (System.Web.UI.HtmlControls.HtmlGenericControl)typeof(QueryPortalTool.docviewers.EmbeddedSyberoViewer).GetField("iframe", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
				return frame.Attributes["src"];
			}

			// The page at the path, in the visit's context, up to its master page.
			private static Page Open(string path, HttpContext context)
			{
				var page = (Page)BuildManager.CreateInstanceFromVirtualPath(path, typeof(Page));
				typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
				CustomerPortal.CustomerPortalSite.Host.Call(page, "FrameworkInitialize");
				CustomerPortal.CustomerPortalSite.Host.Call(page, "OnPreInit", EventArgs.Empty);
				CustomerPortal.CustomerPortalSite.Host.Call(page, "ApplyMasterPage");
				return page;
			}

			// The first visit starts the site (its Global: routes, settings); each visit has a
			// session of its own holding the login's result.
			private static HttpContext SignIn(HttpWorkerRequest visit, string roles)
			{
				if (RouteTable.Routes.Count == 0)
				{
					HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Denied.aspx", string.Empty, new StringWriter()));
				}
				var context = new HttpContext(visit);
				SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
					new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
				HttpContext.Current = context;
				var user = new B1AuthenticationResultData();
				user.Init(Client.EnablerReplies.Envelope("OK", "<authenticationresult><Status>Success</Status><Reason>SUCCESS</Reason><B1WebUserName>jdoe</B1WebUserName>"
					+ "<B1WebDisplayName>Jane Doe</B1WebDisplayName><UserRoles>" + roles + "</UserRoles><NamedUserLicenses /></authenticationresult>"));
				context.Session["B1USERSESSIONDATA"] = user;
				return context;
			}

			// A page in a folder (SimpleWorkerRequest takes what follows the first slash as path info).
			private class PageRequest : SimpleWorkerRequest
			{
				private readonly string path;

				public PageRequest(string page, string query) : base(page, query, new StringWriter())
				{
					path = "/" + page;
				}

				public override string GetFilePath()
				{
					return path;
				}

				public override string GetUriPath()
				{
					return path;
				}

				public override string GetPathInfo()
				{
					return string.Empty;
				}
			}
		}
	}
}
