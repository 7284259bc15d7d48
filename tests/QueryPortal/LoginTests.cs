using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Suite.Tests.Portals;
using Xunit;

namespace Suite.Tests.QueryPortal
{
	/// <summary>
	/// The query portal's login page (041) served through ASP.NET from a copy of the site's web
	/// root, its Global starting against an enabler on 127.0.0.1 that answers as 008 does: no
	/// settings stored unless the test stores them (an empty UDTEntry), and a licence reply that
	/// names no product.
	/// </summary>
	public class LoginTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "queryportal-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void RefusedPasswordShowsTheServersReason()
		{
			string host;
			using (LocalService enabler = PortalSites.StartEnabler((method, path, body) =>
				path.Contains("/user/login.aspx") ? "<authenticationresult><Status>Fail</Status><Reason>InvalidPasswordPassed</Reason></authenticationresult>"
				: path.Contains("/udt/") ? "<UDTEntry />"
				: "<Applications />", out host))
			{
				Site site = StartSite<Site>(root, host);
				string form = site.Request("login.aspx", null);
				string fields = string.Join("&", Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
					.Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value))));
				const string login = "ctl00$MainContent$b1LoginControl$ctl00$";

				string page = site.Request("login.aspx", fields + "&" + HttpUtility.UrlEncode(login + "UserName") + "=employee&"
					+ HttpUtility.UrlEncode(login + "Password") + "=wrong&" + HttpUtility.UrlEncode(login + "loginBtn") + "=Sign+In");

				Assert.Contains("<p class=\"failure\">Invalid user / password</p>", page);
			}
		}

		[Fact]
		public void PasswordReachesTheEnablerAsTyped()
		{
			string received = null, host;
			using (LocalService enabler = PortalSites.StartEnabler((method, path, body) =>
			{
				if (!path.Contains("/user/login.aspx"))
					return path.Contains("/udt/") ? "<UDTEntry />" : "<Applications />";
				received = HttpUtility.ParseQueryString(body)["password"];
				return "<authenticationresult><Status>Fail</Status><Reason>InvalidPasswordPassed</Reason></authenticationresult>";
			}, out host))
			{
				Site site = StartSite<Site>(root, host);
				string form = site.Request("login.aspx", null);
				string fields = string.Join("&", Regex.Matches(form, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
					.Select(m => m.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(m.Groups[2].Value))));
				const string login = "ctl00$MainContent$b1LoginControl$ctl00$";

				site.Request("login.aspx", fields + "&" + HttpUtility.UrlEncode(login + "UserName") + "=employee&"
					+ HttpUtility.UrlEncode(login + "Password") + "=" + HttpUtility.UrlEncode("Spring+2024") + "&" + HttpUtility.UrlEncode(login + "loginBtn") + "=Sign+In");

				// The enabler reads the login's values URL-decoded, so a plus in a password must reach it encoded.
				Assert.Equal("Spring+2024", received);
			}
		}

		[Fact]
		public void SettingsTheAddOnStoredReachTheLoginPage()
		{
			Assert.Contains("id=\"ctl00_forgotLink\"", LoginPage(welnoTra.BLL.Objects.QueryPortalConfig.Serialize(new welnoTra.BLL.Objects.QueryPortalConfig { ForgotPassword = true })));
		}

		[Fact]
		public void SettingsThatCannotBeReadAreNamedOnTheLoginPage()
		{
			Assert.Contains("The portal configuration could not be loaded.", LoginPage("not settings"));
		}

		// The login page, with the settings row the add-on stored (ZQPCFG1) holding the given text.
		private string LoginPage(string storedConfig)
		{
			string stored = new XElement("UDTEntry", new XElement("Code", "ZQPCFG1"), new XElement("U_zed_Config", storedConfig)).ToString();
			string host;
			using (LocalService enabler = PortalSites.StartEnabler((method, path, body) =>
				path.Contains("/udt/ZEDS_PORTAL_CONFIG/ZQPCFG1.aspx") ? stored
				: path.Contains("/udt/") ? "<UDTEntry />"
				: "<Applications />", out host))
			{
				return StartSite<Site>(root, host).Request("login.aspx", null);
			}
		}

		/// <summary>
		/// Copies the site's web root and its bin (found from this file's place in the repository)
		/// into root, names the enabler in web.config (and adds the settings given), and starts it
		/// in an application domain of its own, with T as the site's side.
		/// </summary>
		internal static T StartSite<T>(string root, string enablerHost, XElement settings = null, [CallerFilePath] string testFile = "")
		{
			string webRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "../../041_QueryPortalTool/src/QueryPortalTool"));
			foreach (string folder in Directory.GetDirectories(webRoot, "*", SearchOption.AllDirectories))
			{
				Directory.CreateDirectory(Path.Combine(root, folder.Substring(webRoot.Length + 1)));
			}
			foreach (string file in Directory.GetFiles(webRoot, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".cs") && !f.Contains("/logs/")))
			{
				string target = Path.Combine(root, file.Substring(webRoot.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			File.Copy(typeof(T).Assembly.Location, Path.Combine(root, "bin", Path.GetFileName(typeof(T).Assembly.Location)));
			XDocument config = XDocument.Load(Path.Combine(root, "web.config"));
			config.Root.Element("B1ClientEnablerConfiguration").SetAttributeValue("enablerHost", enablerHost.TrimEnd('/'));
			config.Root.Add(settings);
			config.Save(Path.Combine(root, "web.config"));
			return Client.ClientSessions.KeepAppConfig(() => (T)ApplicationHost.CreateApplicationHost(typeof(T), "/", root));
		}

		/// <summary>The site: a GET, or a form POST, through the ASP.NET pipeline and the page.</summary>
		public class Site : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			public string Request(string page, string form)
			{
				StringWriter output = new StringWriter();
				HttpRuntime.ProcessRequest(new FormRequest(page, form, output));
				return output.ToString();
			}
		}

		internal class FormRequest : SimpleWorkerRequest
		{
			private readonly byte[] body;

			public FormRequest(string page, string form, TextWriter output) : base(page, string.Empty, output)
			{
				body = form == null ? null : Encoding.UTF8.GetBytes(form);
			}

			public override string GetHttpVerbName()
			{
				return body == null ? "GET" : "POST";
			}

			public override string GetKnownRequestHeader(int index)
			{
				if (body != null && index == HeaderContentType)
					return "application/x-www-form-urlencoded";
				if (body != null && index == HeaderContentLength)
					return body.Length.ToString();
				return base.GetKnownRequestHeader(index);
			}

			public override byte[] GetPreloadedEntityBody()
			{
				return body;
			}

			public override bool IsEntireEntityBodyIsPreloaded()
			{
				return true;
			}
		}
	}
}
