using System.Configuration;

namespace B1CustomerPortal.Assets.Configuration
{
    public class AssetDirectoryInstanceElement : ConfigurationElement
    {
        [ConfigurationProperty("code", IsRequired = true)]
        public string Code
        {
            get { return (string)this["code"]; }
        }

        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("fileDir", IsRequired = true)]
        public string FileDir
        {
            get { return (string)this["fileDir"]; }
        }

        [ConfigurationProperty("allowedExtensions", DefaultValue = "")]
        public string AllowedExtensions
        {
            get { return (string)this["allowedExtensions"]; }
        }
    }
}
