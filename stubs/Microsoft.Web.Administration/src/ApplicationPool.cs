// Stand-in for Microsoft.Web.Administration (IIS), written from its callers in
// 029_IIS7SetupUtilities: application pools, as <add> elements of
// system.applicationHost/applicationPools.
using System.Xml;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem,
        LocalService,
        NetworkService,
        SpecificUser,
        ApplicationPoolIdentity
    }

    public class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XmlElement element) : base(element, "add", e => new ApplicationPool(e))
        {
        }

        public ApplicationPool this[string name]
        {
            get { return Find("name", name); }
        }

        public ApplicationPool Add(string name)
        {
            ApplicationPool pool = CreateElement("add");
            pool["name"] = name;
            return Add(pool);
        }
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XmlElement element) : base(element)
        {
        }

        public string Name
        {
            get { return Get<string>("name", null); }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return Get("managedPipelineMode", ManagedPipelineMode.Integrated); }
            set { this["managedPipelineMode"] = value; }
        }

        public bool Enable32BitAppOnWin64
        {
            get { return Get("enable32BitAppOnWin64", false); }
            set { this["enable32BitAppOnWin64"] = value; }
        }

        public string ManagedRuntimeVersion
        {
            get { return Get<string>("managedRuntimeVersion", null); }
            set { this["managedRuntimeVersion"] = value; }
        }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(Child("processModel")); }
        }

        public ApplicationPoolRecycling Recycling
        {
            get { return new ApplicationPoolRecycling(Child("recycling")); }
        }
    }

    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XmlElement element) : base(element)
        {
        }

        public long MaxProcesses
        {
            get { return Get("maxProcesses", 1L); }
            set { this["maxProcesses"] = value; }
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return Get("identityType", ProcessModelIdentityType.ApplicationPoolIdentity); }
            set { this["identityType"] = value; }
        }

        public bool LoadUserProfile
        {
            get { return Get("loadUserProfile", false); }
            set { this["loadUserProfile"] = value; }
        }
    }

    public class ApplicationPoolRecycling : ConfigurationElement
    {
        internal ApplicationPoolRecycling(XmlElement element) : base(element)
        {
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart
        {
            get { return new ApplicationPoolPeriodicRestart(Child("periodicRestart")); }
        }
    }

    public class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        internal ApplicationPoolPeriodicRestart(XmlElement element) : base(element)
        {
        }

        public long Memory
        {
            get { return Get("memory", 0L); }
            set { this["memory"] = value; }
        }

        public long PrivateMemory
        {
            get { return Get("privateMemory", 0L); }
            set { this["privateMemory"] = value; }
        }
    }
}
