// Stand-in for Microsoft.Web.Administration (IIS), written from its callers in
// 029_IIS7SetupUtilities. Not IIS: it keeps the server's configuration in one XML file laid out
// like applicationHost.config, and serves nothing.
using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Reads the file named by appSetting "ApplicationHostConfig" (default: applicationHost.config
    /// beside the program); a missing file starts empty. CommitChanges writes it back. A site's
    /// web configuration is kept in the same file as &lt;location path="site name"&gt;.
    /// </summary>
    public class ServerManager
    {
        private readonly string configPath;
        private readonly XmlDocument document = new XmlDocument();

        public ServerManager()
        {
            configPath = ConfigurationManager.AppSettings["ApplicationHostConfig"]
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config");
            if (File.Exists(configPath))
            {
                document.Load(configPath);
            }
            else
            {
                document.LoadXml("<configuration/>");
            }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(GetApplicationHostConfiguration().GetSection("system.applicationHost/sites").Element); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(GetApplicationHostConfiguration().GetSection("system.applicationHost/applicationPools").Element); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.DocumentElement, null);
        }

        public Configuration GetWebConfiguration(string siteName)
        {
            return new Configuration(document.DocumentElement, siteName);
        }

        public void CommitChanges()
        {
            document.Save(configPath);
        }
    }

    /// <summary>
    /// The sections of the file, or of one &lt;location&gt; in it. A section first asked for under
    /// a location starts as a copy of the server-wide one, as IIS inherits it.
    /// </summary>
    public class Configuration
    {
        private readonly XmlElement root;
        private readonly string defaultLocation;

        internal Configuration(XmlElement root, string defaultLocation)
        {
            this.root = root;
            this.defaultLocation = defaultLocation;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, defaultLocation);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XmlElement scope = root;
            if (!string.IsNullOrEmpty(locationPath))
            {
                scope = null;
                foreach (XmlElement location in root.SelectNodes("location"))
                {
                    if (location.GetAttribute("path") == locationPath)
                    {
                        scope = location;
                    }
                }
                if (scope == null)
                {
                    scope = (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement("location"));
                    scope.SetAttribute("path", locationPath);
                }
            }

            string[] names = sectionPath.Split('/');
            XmlElement section = scope;
            for (int i = 0; i < names.Length; i++)
            {
                XmlElement child = section[names[i]];
                if (child == null)
                {
                    XmlElement inherited = scope == root ? null : Find(root, names);
                    child = i == names.Length - 1 && inherited != null
                        ? (XmlElement)inherited.CloneNode(true)
                        : root.OwnerDocument.CreateElement(names[i]);
                    section.AppendChild(child);
                }
                section = child;
            }
            return new ConfigurationSection(section);
        }

        private static XmlElement Find(XmlElement scope, string[] names)
        {
            foreach (string name in names)
            {
                scope = scope == null ? null : scope[name];
            }
            return scope;
        }
    }
}
