/*
 * Reads the "assetDirectoryConfig" section and turns each of its elements into an AssetDirectory.
 * The static constructor does this once, on first use of the type, and the resulting list is
 * cached for the life of the process. GetConfiguredAssetDirectories then returns that same list on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace B1CustomerPortal.Assets.Configuration
{
    public class AssetDirectoryConfigSection : ConfigurationSection
    {
        private static List<AssetDirectory> _assetDirs;

        /// <summary>
        /// The empty property name and IsDefaultCollection let the elements sit directly inside the
        /// section, with no wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public AssetDirectoryInstanceCollection Instances
        {
            set { this[""] = value; }
            get { return (AssetDirectoryInstanceCollection)this[""]; }
        }

        static AssetDirectoryConfigSection()
        {
            List<AssetDirectory> assetDirs = new List<AssetDirectory>();

            // If the section is absent, section is null and the loop throws. Every later use of
            // the type then fails with a TypeInitializationException.
            var section = (AssetDirectoryConfigSection)ConfigurationManager.GetSection("assetDirectoryConfig");

            foreach (AssetDirectoryInstanceElement instance in section.Instances)
            {
                AssetDirectory assetDir = new AssetDirectory
                {
                    Code = instance.Code,
                    Name = instance.Name,
                    Path = instance.FileDir,
                    AllowedExtensions = instance.AllowedExtensions.Split(',')
                };

                assetDirs.Add(assetDir);
            }

            _assetDirs = assetDirs;
        }

        public static List<AssetDirectory> GetConfiguredAssetDirectories()
        {
            // Returns the shared list itself, so a caller that changes it changes it for all
            // callers.
            return _assetDirs;
        }
    }
}
