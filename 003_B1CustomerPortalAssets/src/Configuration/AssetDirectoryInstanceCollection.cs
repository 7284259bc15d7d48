/*
 * Tells the configuration system how to create and key the directory elements listed inside the
 * section.
 */
using System.Configuration;

namespace B1CustomerPortal.Assets.Configuration
{
    public class AssetDirectoryInstanceCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new AssetDirectoryInstanceElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The configuration system uses each entry's Name to tell entries apart.
            return ((AssetDirectoryInstanceElement)element).Name;
        }
    }
}
