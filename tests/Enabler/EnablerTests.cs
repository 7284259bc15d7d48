using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UOW;
using B1ExpensePortal.DOL;
using B1ServerEnabler;
using B1ServerEnabler.Processor;
using B1WebAPI.WorkFlow.DAL.MessageSources;
using B1WebClientAPI.DAL;
using B1WebClientAPI.DOL;
using SAPbobsCOM;
using Xunit;
using Suite.Tests.Client;

namespace Suite.Tests.Enabler
{
	/// <summary>
	/// The enabler (008 with 009): its own path parsing and dispatch (B1RequestFactory and the
	/// handlers, which the module runs once the licence check has passed) over the DI stand-in's
	/// company database, and the module itself refusing a request when no licence is installed.
	/// </summary>
	[Collection("SBO_DATA_DIR")]
	public class EnablerTests : IClassFixture<EnablerTests.EnablerFolder>
	{
		private readonly EnablerFolder folder;

		public EnablerTests(EnablerFolder folder)
		{
			this.folder = folder;
		}

		private Enabler enabler
		{
			get { return folder.Enabler; }
		}

		[Fact]
		public void XmlPathWithCompanyServesTheStaticFile()
		{
			Assert.Equal(new[] { "XmlPassthruRequest", "SBODEMO", "xml|Hello", "<hello>world</hello>" }, enabler.Run("SBODEMO/xml/Hello", "GET", null));
		}

		[Fact]
		public void ObjectDisplayReadsTheItemFromTheCompanyDatabase()
		{
			enabler.AddItem("A100", "Widget");

			string[] reply = enabler.Run("object/display/oItems/A100", "GET", null);

			Assert.Equal("ObjectRequest", reply[0]);
			Assert.Contains("<ItemName>Widget</ItemName>", reply[3]);
		}

		[Fact]
		public void OrderInsertedThroughTheDispatchIsShapedByTheShippedMapper()
		{
			string key = XElement.Parse(enabler.Run("uow/insert/oOrders", "POST",
				"<BOM><BO><AdmInfo><Object>17</Object></AdmInfo><Documents><row><CardCode>C20000</CardCode><DocType>dDocument_Items</DocType></row></Documents>" +
				"<Document_Lines><row><ItemCode>A100</ItemCode><Quantity>2</Quantity></row></Document_Lines></BO></BOM>")[3]).Element("key").Value;
			XNamespace link = "http://www.vendor.example/v1.0/b1Link";

			XElement display = XElement.Parse(enabler.Run("object/display/oOrders/" + key, "GET", null)[3]).Element("BO").Element("Documents").Element("row");
			XElement edit = XElement.Parse(enabler.Run("object/edit/oOrders/" + key, "GET", null)[3]).Element("BO").Element("Documents").Element("row");
			XElement blank = XElement.Parse(enabler.Run("object/new/oOrders", "GET", null)[3]).Element("BO").Element("Documents").Element("row");

			Assert.Equal("/object/display/oBusinessPartners/C20000.aspx", (string)display.Element("CardCode").Attribute(link + "displayLink"));
			Assert.Equal("Item", (string)display.Element("DocType").Attribute(link + "displayText"));
			Assert.Equal("/object/edit/oBusinessPartners/C20000.aspx", (string)edit.Element("CardCode").Attribute(link + "editLink"));
			// A new order gets the fields the mapper names, empty, with their choices and code set.
			Assert.Equal("/choices/oBusinessPartners.aspx", (string)blank.Element("CardCode").Attribute(link + "choices"));
			Assert.Equal("/codeSet/BoDocumentTypes.aspx", (string)blank.Element("DocType").Attribute(link + "codeSet"));
			Assert.Contains("<displayText>Service</displayText>", enabler.Run("codeSet/BoDocumentTypes", "GET", null)[3]);
		}

		[Fact]
		public void ActivityInsertWritesTheActivityToTheCompanyDatabase()
		{
			string[] reply = enabler.Run("activity/insert", "POST", "<Activity><Details>Call back</Details></Activity>");

			Assert.Equal("ActivityRequest", reply[0]);
			Assert.Equal("Call back", enabler.Scalar("SELECT Details FROM OCLG WHERE ActivityCode = " + System.Xml.Linq.XElement.Parse(reply[3]).Element("transactionId").Value));
		}

		[Fact]
		public void JournalVoucherInsertFillsEachLineFromItsOwnRow()
		{
			string[] reply = enabler.Run("ojv/insert", "POST",
				"<BOM><BO><JournalEntries><row><Memo>Accrual</Memo></row></JournalEntries><JournalEntries_Lines>" +
				"<row><AccountCode>_SYS00000000001</AccountCode><Debit>10</Debit></row>" +
				"<row><AccountCode>_SYS00000000002</AccountCode><Credit>10</Credit></row></JournalEntries_Lines></BO></BOM>");

			string batch = XElement.Parse(reply[3]).Element("transactionId").Value;
			Assert.Equal("_SYS00000000002", enabler.Scalar("SELECT AccountCode FROM BTF1 WHERE BatchNum = " + batch + " AND Line_ID = 1"));
		}

		[Fact]
		public void ActivityGetWithAnUnknownActionIsAnError()
		{
			Assert.Equal("B1ServerEnabler.B1EnablerException: GET URLs to ActivityRequest should have the format 'activity/get/{ActivityCode}.aspx', ActivityCode as int.  A URL of 'activity/show/5' was passed instead.",
				enabler.Run("activity/show/5", "GET", null)[3]);
		}

		[Fact]
		public void TransactionDeleteIsAnError()
		{
			Assert.Equal("B1ServerEnabler.B1EnablerException: TransactionRequest doesn't support the 'delete' action",
				enabler.Run("transaction/delete/Opportunity/15", "POST", "<x/>")[3]);
		}

		[Fact]
		public void MessageQueueProcessIsAnError()
		{
			Assert.Equal("B1ServerEnabler.B1EnablerException: MessageQueueRequest doesn't support the 'process' action",
				enabler.Run("messagequeue/process/oOrders", "POST", "<x/>")[3]);
		}

		[Fact]
		public void HanaCompanyGetsTheHanaChoicesQueryAfterASqlCompany()
		{
			Assert.Equal("SELECT ItemCode, ItemName FROM OITM", enabler.Choices(false, "oItems"));
			Assert.Equal("SELECT \"ItemCode\", \"ItemName\" FROM \"OITM\"", enabler.Choices(true, "oItems"));
		}

		[Fact]
		public void UdfMetaWithoutTableIsAnError()
		{
			Assert.Equal("B1ServerEnabler.B1EnablerException: Invalid URL.  '/udfmeta.aspx' is not supported.", enabler.Run("udfmeta", "GET", null)[3]);
		}

		[Fact]
		public void FieldUpdatedForANewerVersionIsCountedAsASuccess()
		{
			File.WriteAllText(Path.Combine(folder.Path, "UDFS.db"), string.Empty);
			var company = new Company { CompanyDB = "UDFS" };
			Assert.Equal(0, company.Connect());
			var udf = new System.Xml.XmlDocument();
			udf.LoadXml("<UDF><row version=\"2.0\"><Table>OITM</Table><FieldName>Grade</FieldName><Description>Grade</Description><FieldType>Alpha</FieldType>" +
				"<Length>10</Length><Mandatory>N</Mandatory><LinkedTable /><DefaultValue /><ValidValues /></row></UDF>");
			var config = new SBOAddonConfig.V33_AddonConfig(udf, null, null, null, null, null, company) { InstalledVersion = "1.0" };
			string msg = null;
			Assert.True(config.InstallUserFields(ref msg));

			// The field now exists, so the second install updates it.
			config.Result = string.Empty;
			Assert.True(config.InstallUserFields(ref msg));
			company.Disconnect();

			Assert.Contains("<Success>1</Success><Failed>0</Failed>", config.Result);
		}

		[Fact]
		public void ConfigRecordThatCannotBeWrittenFailsTheStepWithOneReport()
		{
			var config = ConfigRecs("RECS", "<Record><Field name=\"Code\" value=\"A\" /><Field name=\"U_Missing\" value=\"1\" /></Record>");
			string msg = null;

			Assert.False(config.InstallConfigRecs(ref msg));
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(config.Result, "<ConfigTable>"));
		}

		[Fact]
		public void OverwrittenConfigRecordIsCountedAsASuccess()
		{
			var config = ConfigRecs("RECU", "<Record overwrite=\"Y\"><Field name=\"Code\" value=\"A\" /><Field name=\"Name\" value=\"Alpha\" /></Record>");
			string msg = null;
			Assert.True(config.InstallConfigRecs(ref msg));

			// The record now exists, so the second install updates it.
			config.Result = string.Empty;
			Assert.True(config.InstallConfigRecs(ref msg));

			Assert.Contains("<Success>1</Success><Failed>0</Failed>", config.Result);
		}

		[Fact]
		public void ExistingQueryWithASlashInItsNameIsBackedUpAndUpdated()
		{
			File.WriteAllText(Path.Combine(folder.Path, "QRYS.db"), string.Empty);
			var company = new Company { CompanyDB = "QRYS" };
			Assert.Equal(0, company.Connect());
			var cats = new System.Xml.XmlDocument();
			cats.LoadXml("<CustomQryCats><row><CatName>Sales</CatName><Mask>Y</Mask></row></CustomQryCats>");
			var queries = new System.Xml.XmlDocument();
			queries.LoadXml("<OUQR><row><QCatName>Sales</QCatName><QName>Open A/R Invoices</QName><QString>SELECT 1</QString></row></OUQR>");
			var config = new SBOAddonConfig.V33_AddonConfig(null, null, null, null, queries, cats, company, folder.Path);
			string msg = null;
			Assert.True(config.InstallCustomQryCats(ref msg));
			Assert.True(config.InstallCustomQueries(ref msg, false));

			// The query now exists, so the second install backs it up and updates it.
			config.Result = string.Empty;
			Assert.True(config.InstallCustomQueries(ref msg, false), msg);
			company.Disconnect();

			Assert.Contains("<Success>1</Success><Failed>0</Failed>", config.Result);
		}

		/// <summary>A config writer for the records given, over a new company database with the user table CFG.</summary>
		private SBOAddonConfig.V33_AddonConfig ConfigRecs(string database, string records)
		{
			File.WriteAllText(Path.Combine(folder.Path, database + ".db"), string.Empty);
			var company = new Company { CompanyDB = database };
			Assert.Equal(0, company.Connect());
			var udt = new System.Xml.XmlDocument();
			udt.LoadXml("<UDT><row><TableName>CFG</TableName><Description>Config</Description></row></UDT>");
			var recs = new System.Xml.XmlDocument();
			recs.LoadXml("<ConfigRecs><ConfigTable name=\"CFG\">" + records + "</ConfigTable></ConfigRecs>");
			var config = new SBOAddonConfig.V33_AddonConfig(null, udt, null, recs, null, null, company);
			string msg = null;
			Assert.True(config.InstallUserTables(ref msg));
			config.Result = string.Empty;
			return config;
		}

		[Fact]
		public void PathWithoutRequestTypeIsLeftToTheSite()
		{
			Assert.Null(enabler.Run("Default", "GET", null));
		}

		[Fact]
		public void ClientInsertsAPurchaseOrderAndReadsItBackThroughTheEnablersDispatch()
		{
			// The enabler's dispatch answers on 127.0.0.1 as the module does once its licence check
			// has passed: the path without the feed base path and the URL extension.
			var listener = new LocalService(request =>
			{
				string path = request.Url.AbsolutePath;
				return enabler.Reply(path.Substring(1, path.Length - 1 - ".aspx".Length), request.HttpMethod, request.HttpMethod == "POST" ? request.Body : null, request.Url.PathAndQuery);
			}, basicLogin: true);
			B1ClientRegistry.UOWManager = new SessionUOWManager();
			try
			{
				ClientSessions.Start("order", listener.Url);
				IUnitOfWork uow = UnitOfWorkFactory.StartNew();
				var order = new PurchaseOrder { CardCode = "V10000", Comments = "Rush" };
				order.Lines.Add(new PurchaseOrder.Line { ItemDescription = "Taxi", AccountCode = "_SYS00000000001", Quantity = 1 });

				B1Data reply = uow.InsertB1Object(order, B1ObjectActionType.Insert);

				Assert.Equal(B1Status.OK, reply.Status);
				string key = reply.GetXPathValueFromPayload("/uow/key");
				Assert.Equal("Rush", enabler.Scalar("SELECT Comments FROM OPOR WHERE DocEntry = " + key));
				PurchaseOrder read = uow.RetrieveB1Object<PurchaseOrder>(B1ObjectActionType.Display, key);
				Assert.Equal("V10000", read.CardCode);
				Assert.Equal("Taxi", Assert.Single(read.Lines).ItemDescription);
			}
			finally
			{
				B1ClientRegistry.UOWManager = null;
				HttpContext.Current = null;
				listener.Dispose();
			}
		}

		[Fact]
		public void RequestIsRefusedAsNotLicensedWhenNoLicenceIsInstalled()
		{
			string bin = Path.Combine(folder.Path, "bin");
			Directory.CreateDirectory(bin);
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
			}
			Site site = ClientSessions.KeepAppConfig(() => (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", folder.Path));
			// The site, with the module, answers the client on 127.0.0.1.
			var listener = new LocalService(request => site.Get(request.Url.AbsolutePath.TrimStart('/'), request.Url.Query.TrimStart('?')), basicLogin: true);
			B1ClientRegistry.UOWManager = new SessionUOWManager();
			try
			{
				ClientSessions.Start("unlicensed", listener.Url);

				var error = Assert.Throws<B1WebClientException>(() => new UnitOfWork().RetrieveB1ObjectForXML<PurchaseOrder>(B1ObjectActionType.Display, 1));

				Assert.Contains("license could not be found", error.Message);
			}
			finally
			{
				B1ClientRegistry.UOWManager = null;
				HttpContext.Current = null;
				listener.Dispose();
			}
		}

		[Fact]
		public void AnonymousSftpSourceOpensItsSessionWithoutCredentials()
		{
			var server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			try
			{
				var source = new SFTPXmlFile { AnonymousAuthentication = true, Host = "127.0.0.1", Port = ((IPEndPoint)server.LocalEndpoint).Port, InputFolder = "in" };
				Task<WorkFlowResponse> read = Task.Run(() => source.GetMessages("B-1"));
				Task<TcpClient> accepted = server.AcceptTcpClientAsync();

				// The client reaches the server and sends its SSH identification.
				Assert.Same(accepted, Task.WhenAny(accepted, read).Result);
				using (TcpClient client = accepted.Result)
				{
					Assert.StartsWith("SSH-2.0-", new StreamReader(client.GetStream()).ReadLine());
				}
				read.Wait();
			}
			finally
			{
				server.Stop();
			}
		}

		/// <summary>
		/// The enabler in an application domain of its own, configured from a folder made for it:
		/// the enabler's config, the company database and static XML; the mapper files and code
		/// sets are the ones 017's web root ships.
		/// </summary>
		public class EnablerFolder : IDisposable
		{
			public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "enabler-" + Guid.NewGuid().ToString("N"));
			private readonly AppDomain domain;

			public EnablerFolder()
			{
				string webRoot = WebRoot();
				Directory.CreateDirectory(System.IO.Path.Combine(Path, "xml"));
				File.WriteAllText(System.IO.Path.Combine(Path, "SBODEMO.db"), string.Empty);
				File.WriteAllText(System.IO.Path.Combine(Path, "xml", "Hello.xml"), "<hello>world</hello>");
				File.WriteAllText(System.IO.Path.Combine(Path, "EnablerConfig.xml"),
					"<EnablerConfig><FilePaths><FeedBasePath>/</FeedBasePath><StaticXmlBasePath>" + Path + "/xml/</StaticXmlBasePath>" +
					"<MapperFileLocation>" + webRoot + "/mappers/</MapperFileLocation><CodeSetBasePath>" + webRoot + "/codesets/</CodeSetBasePath>" +
					"</FilePaths><URLExtension>.aspx</URLExtension>" +
					"<CompanyList><CompanyConnectionInfo><Name>SBODEMO</Name><Server>127.0.0.1</Server><CompanyDb>SBODEMO</CompanyDb>" +
					"<B1UserName>manager</B1UserName><IsHana>false</IsHana><ZedServer>127.0.0.1</ZedServer><ZedDb>SBODEMO</ZedDb>" +
					"<ZedLicenseServer>127.0.0.1</ZedLicenseServer></CompanyConnectionInfo></CompanyList></EnablerConfig>");
				File.WriteAllText(System.IO.Path.Combine(Path, "web.config"),
					"<configuration><appSettings><add key=\"enabler.config.key\" value=\"" + Path + "/EnablerConfig.xml\" /></appSettings>" +
					"<system.web><httpModules><add name=\"B1EnablerModule\" type=\"B1ServerEnabler.B1EnablerModule, B1ServerEnabler\" /></httpModules></system.web></configuration>");
				Environment.SetEnvironmentVariable("SBO_DATA_DIR", Path);

				domain = AppDomain.CreateDomain(Path, null, new AppDomainSetup
				{
					ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
					ConfigurationFile = System.IO.Path.Combine(Path, "web.config")
				});
				Enabler = (Enabler)domain.CreateInstanceAndUnwrap(typeof(Enabler).Assembly.FullName, typeof(Enabler).FullName);
			}

			public Enabler Enabler { get; private set; }

			/// <summary>017's web root, found from this file's place in the repository.</summary>
			private static string WebRoot([CallerFilePath] string testFile = "")
			{
				return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(testFile), "../../017_B1ServerWeb/src/B1ServerWeb"));
			}

			public void Dispose()
			{
				AppDomain.Unload(domain);
				Environment.SetEnvironmentVariable("SBO_DATA_DIR", null);
				Directory.Delete(Path, true);
			}
		}

		/// <summary>The enabler in its test domain.</summary>
		public class Enabler : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			/// <summary>
			/// Dispatches the path as the module does once the licence check has passed: the handler's
			/// class, company, tokens and reply (or its exception), or null when no handler takes it.
			/// </summary>
			public string[] Run(string path, string method, string body)
			{
				B1Request request = B1RequestFactory.GetRequest(path, new NameValueCollection(), method, body, "text/xml", "text/xml");
				if (request == null)
				{
					return null;
				}
				string reply;
				try
				{
					reply = request.ProcessRequest();
				}
				catch (Exception ex)
				{
					reply = ex.GetType().FullName + ": " + ex.Message;
				}
				return new[] { request.GetType().Name, request.Company, string.Join("|", request.Tokens), reply };
			}

			/// <summary>
			/// The module's reply once its licence check has passed: the dispatch in the module's own
			/// XML envelope, with its error text when the handler throws.
			/// </summary>
			public string Reply(string path, string method, string body, string uri)
			{
				B1Request request = B1RequestFactory.GetRequest(path, new NameValueCollection(), method, body, "text/xml", "text/xml");
				string status = "OK", payload, error = string.Empty;
				try
				{
					payload = request.ProcessRequest();
				}
				catch (Exception ex)
				{
					status = "ERROR";
					payload = error = string.Format(Module("ERROR_TEMPLATE"), HttpUtility.HtmlEncode(ex.Message), ex.GetType(), HttpUtility.HtmlEncode(ex.StackTrace));
				}
				return string.Format(Module("XML_ENVELOPE_TEMPLATE"), "schema", HttpUtility.HtmlEncode(uri), status, payload, error, string.Empty);
			}

			private static string Module(string template)
			{
				return (string)typeof(B1EnablerModule).GetField(template, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			}

			/// <summary>The choices query the mappers give a company of the database kind named.</summary>
			public string Choices(bool isHana, string type)
			{
				return new B1ServerEnabler.Mappers.MapperManager(new B1ServerEnabler.Config.CompanyConnectionInfo { IsHana = isHana }).GetB1ObjectChoicesSqlQuery(type);
			}

			public void AddItem(string code, string name)
			{
				Items item = (Items)new RunnerFactory().GetCompany().GetBusinessObject(BoObjectTypes.oItems);
				item.ItemCode = code;
				item.ItemName = name;
				Assert.Equal(0, item.Add());
			}

			public string Scalar(string sql)
			{
				Recordset records = (Recordset)new RunnerFactory().GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset);
				records.DoQuery(sql);
				return records.Fields.Item(0).Value.ToString();
			}
		}

		/// <summary>The enabler's site: a request through the ASP.NET pipeline and its modules.</summary>
		public class Site : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			public string Get(string page, string query)
			{
				StringWriter output = new StringWriter();
				HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, output));
				return output.ToString();
			}
		}
	}
}
