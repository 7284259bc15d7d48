using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IIS7SetupUtilities;
using IIS7SetupUtilities.Workers;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests.Stubs
{
	/// <summary>
	/// 029's workers against the IIS stand-in, whose configuration is applicationHost.config beside
	/// the test assembly.
	/// </summary>
	public class IIS7SetupTests
	{
		private static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config");

		[Fact]
		public async Task WebWorker_CreatesTheSiteWithItsOwnPoolBindingAndAnonymousAccess()
		{
			File.Delete(ConfigFile);
			WebsiteData data = new WebsiteData("B1CustomerPortal") { NewSiteName = "Portal Test", WebFilesLocation = "/tmp/portal-test", NewSitePort = 4299, RegLocation = "Software\\Suite.Tests\\IIS7Setup" };
			TaskCompletionSource<object> done = new TaskCompletionSource<object>();
			IIS7WebWorker worker = new IIS7WebWorker(data);
			worker.RunWorkerCompleted += (s, e) => done.SetResult(e.Error != null ? e.Error.Message : e.Result);
			worker.RunWorkerAsync();

			Assert.Null(await done.Task);
			XElement config = XElement.Load(ConfigFile);
			XElement site = config.Descendants("site").Single(s => (string)s.Attribute("name") == "Portal Test");
			Assert.Equal((long)site.Attribute("id"), data.WebsiteIndex);
			Assert.Equal("127.0.0.1:4299:localhost", (string)site.Element("bindings").Element("binding").Attribute("bindingInformation"));
			Assert.Equal("Portal Test", (string)site.Element("applicationDefaults").Attribute("applicationPool"));
			XElement pool = config.Descendants("applicationPools").Elements("add").Single();
			Assert.Equal("Classic", (string)pool.Attribute("managedPipelineMode"));
			Assert.Equal("v4.0", (string)pool.Attribute("managedRuntimeVersion"));
			XElement location = config.Elements("location").Single(l => (string)l.Attribute("path") == "Portal Test");
			Assert.Equal("true", (string)location.Descendants("anonymousAuthentication").Single().Attribute("enabled"));
			Assert.Equal("false", (string)location.Descendants("windowsAuthentication").Single().Attribute("enabled"));
			Assert.Equal("Portal Test", Registry.LocalMachine.OpenSubKey(data.RegLocation).GetValue("IISSiteName"));
		}

		[Fact]
		public void DeleteWebSite_RemovesTheSiteAndItsPoolButLeavesTheSharedDefaultPool()
		{
			new XElement("configuration", new XElement("system.applicationHost",
				new XElement("sites",
					Site("Old Portal", 5, "Old Portal"),
					Site("Default Web Site", 1, "DefaultAppPool")),
				new XElement("applicationPools",
					new XElement("add", new XAttribute("name", "DefaultAppPool")),
					new XElement("add", new XAttribute("name", "Old Portal"))))).Save(ConfigFile);

			Assert.True(new IIS7SetupUtilities.IIS7SetupUtilities().DeleteWebSite("Old Portal", "/"));

			XElement config = XElement.Load(ConfigFile);
			Assert.Equal(new[] { "Default Web Site" }, config.Descendants("site").Select(s => (string)s.Attribute("name")));
			Assert.Equal(new[] { "DefaultAppPool" }, config.Descendants("applicationPools").Elements("add").Select(p => (string)p.Attribute("name")));
			Assert.False(new IIS7SetupUtilities.IIS7SetupUtilities().DeleteWebSite("Old Portal", "/"));
		}

		[Fact]
		public void DeleteWebSite_KeepsARootInUseAndRemovesAChildWithItsOwnPool()
		{
			XElement portal = Site("Portal", 5, "Portal");
			portal.Add(new XElement("application", new XAttribute("path", "/Shop"), new XAttribute("applicationPool", "Shop")));
			new XElement("configuration", new XElement("system.applicationHost",
				new XElement("sites", portal),
				new XElement("applicationPools",
					new XElement("add", new XAttribute("name", "Portal")),
					new XElement("add", new XAttribute("name", "Shop"))))).Save(ConfigFile);

			Assert.True(new IIS7SetupUtilities.IIS7SetupUtilities().DeleteWebSite("Portal", "/"));
			Assert.Equal(new[] { "Portal", "Shop" }, XElement.Load(ConfigFile).Descendants("applicationPools").Elements("add").Select(p => (string)p.Attribute("name")));

			Assert.True(new IIS7SetupUtilities.IIS7SetupUtilities().DeleteWebSite("Portal", "/Shop"));
			XElement config = XElement.Load(ConfigFile);
			Assert.Equal(new[] { "/" }, config.Descendants("application").Select(a => (string)a.Attribute("path")));
			Assert.Equal(new[] { "Portal" }, config.Descendants("applicationPools").Elements("add").Select(p => (string)p.Attribute("name")));
		}

		[Fact]
		public void RemoveBaseCustomFiles_SkipsAnUnrelatedFileHeldOpenByAWriter()
		{
			string root = Path.Combine(Path.GetTempPath(), "iis7setup-remove-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(root);
			using (FileStream log = new FileStream(root + "site.log", FileMode.Create, FileAccess.Write, FileShare.None))
			{
				new InstallUtilities().RemoveBaseCustomFiles(root, root);
			}
			Directory.Delete(root, true);
		}

		private static XElement Site(string name, int id, string pool)
		{
			return new XElement("site", new XAttribute("name", name), new XAttribute("id", id),
				new XElement("application", new XAttribute("path", "/"), new XAttribute("applicationPool", pool),
					new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", "/tmp/" + id))));
		}
	}
}
