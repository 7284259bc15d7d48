using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Xunit;

namespace Suite.Tests.ServerWeb
{
	/// <summary>
	/// The enabler's admin site (017): its pages served through ASP.NET from a copy of the site's
	/// web root (markup, web.config, App_Data) with the site's assemblies in bin. The copy's
	/// web.config leaves the enabler's module out: the pages sit behind its licence check, whose
	/// refusal tests/Enabler covers.
	/// </summary>
	public class ServerWebTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "serverweb-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		[Fact]
		public void ConfigurationPageShowsTheEnablerConfiguration()
		{
			string page = StartSite().Get("B1EnablerConfig.aspx");

			Assert.Contains("id=\"ctl00_MainContent_tbConfigTextbox\"", page);
			Assert.Contains("&lt;Name&gt;SBODEMO&lt;/Name&gt;", page);
			Assert.Contains("&lt;Host&gt;http://127.0.0.1:8017&lt;/Host&gt;", page);
		}

		/// <summary>
		/// Copies the site's web root (found from this file's place in the repository) and starts
		/// it in an application domain of its own.
		/// </summary>
		private Site StartSite([CallerFilePath] string testFile = "")
		{
			string webRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "../../017_B1ServerWeb/src/B1ServerWeb"));
			foreach (string file in Directory.GetFiles(webRoot, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".cs") && !f.Contains("/bin/") && !f.Contains("/logs/")))
			{
				string target = Path.Combine(root, file.Substring(webRoot.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			XDocument config = XDocument.Load(Path.Combine(root, "web.config"));
			config.Descendants("add").Single(a => (string)a.Attribute("name") == "B1EnablerModule").Remove();
			config.Save(Path.Combine(root, "web.config"));
			Directory.CreateDirectory(Path.Combine(root, "bin"));
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				File.Copy(dll, Path.Combine(root, "bin", Path.GetFileName(dll)));
			}
			return Client.ClientSessions.KeepAppConfig(() => (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", root));
		}

		/// <summary>The site: a GET through the ASP.NET pipeline, its modules and the page.</summary>
		public class Site : MarshalByRefObject
		{
			// The site's domain keeps this host for the whole test, however long a page takes to compile.
			public override object InitializeLifetimeService()
			{
				return null;
			}

			public string Get(string page)
			{
				StringWriter output = new StringWriter();
				HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, string.Empty, output));
				return output.ToString();
			}
		}
	}
}
