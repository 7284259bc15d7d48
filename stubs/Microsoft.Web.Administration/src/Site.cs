// Stand-in for Microsoft.Web.Administration (IIS), written from its callers in
// 029_IIS7SetupUtilities: sites and their applications, as <site> elements of
// system.applicationHost/sites.
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XmlElement element) : base(element, "site", e => new Site(e))
        {
        }

        public Site this[string name]
        {
            get { return Find("name", name); }
        }

        /// <summary>
        /// A new site gets the next free id, a root application on physicalPath and one http
        /// binding on the port for every address.
        /// </summary>
        public Site Add(string name, string physicalPath, int port)
        {
            Site site = CreateElement("site");
            site["name"] = name;
            site["id"] = this.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
            site.Applications.Add("/", physicalPath);
            ConfigurationElementCollection bindings = site.GetCollection("bindings");
            ConfigurationElement binding = bindings.Add(bindings.CreateElement("binding"));
            binding["protocol"] = "http";
            binding["bindingInformation"] = "*:" + port + ":";
            return Add(site);
        }
    }

    public class Site : ConfigurationElement
    {
        internal Site(XmlElement element) : base(element)
        {
        }

        public long Id
        {
            get { return Get("id", 0L); }
            set { this["id"] = value; }
        }

        public string Name
        {
            get { return Get<string>("name", null); }
            set { this["name"] = value; }
        }

        public bool ServerAutoStart
        {
            get { return Get("serverAutoStart", true); }
            set { this["serverAutoStart"] = value; }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }

        public ApplicationDefaults ApplicationDefaults
        {
            get { return new ApplicationDefaults(Child("applicationDefaults")); }
        }

        public SiteTraceFailedRequestsLogging TraceFailedRequestsLogging
        {
            get { return new SiteTraceFailedRequestsLogging(Child("traceFailedRequestsLogging")); }
        }
    }

    public class ApplicationDefaults : ConfigurationElement
    {
        internal ApplicationDefaults(XmlElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            get { return Get<string>("applicationPool", null); }
            set { this["applicationPool"] = value; }
        }
    }

    public class SiteTraceFailedRequestsLogging : ConfigurationElement
    {
        internal SiteTraceFailedRequestsLogging(XmlElement element) : base(element)
        {
        }

        public bool Enabled
        {
            get { return Get("enabled", false); }
            set { this["enabled"] = value; }
        }

        public string Directory
        {
            get { return Get<string>("directory", null); }
            set { this["directory"] = value; }
        }
    }

    public class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XmlElement site) : base(site, "application", e => new Application(e))
        {
        }

        public Application this[string path]
        {
            get { return Find("path", path); }
        }

        public Application Add(string path, string physicalPath)
        {
            Application application = CreateElement("application");
            application["path"] = path;
            ConfigurationElement directory = application.GetCollection().Add(application.GetCollection().CreateElement("virtualDirectory"));
            directory["path"] = "/";
            directory["physicalPath"] = physicalPath;
            return Add(application);
        }
    }

    public class Application : ConfigurationElement
    {
        internal Application(XmlElement element) : base(element)
        {
        }

        /// <summary>
        /// Not set on the application, it is the site's default pool, else IIS's DefaultAppPool.
        /// </summary>
        public string ApplicationPoolName
        {
            get
            {
                XmlElement defaults = Element.ParentNode["applicationDefaults"];
                string inherited = defaults != null && defaults.HasAttribute("applicationPool") ? defaults.GetAttribute("applicationPool") : "DefaultAppPool";
                return Get("applicationPool", inherited);
            }
            set { this["applicationPool"] = value; }
        }
    }
}
