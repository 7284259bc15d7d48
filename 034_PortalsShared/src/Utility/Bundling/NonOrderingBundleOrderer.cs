using System.Collections.Generic;
using System.Web.Optimization;

namespace Portals.Shared.Utility.Bundling
{
    /// <summary>
    /// Keeps a bundle's files in the order they were included.
    /// </summary>
    public class NonOrderingBundleOrderer : IBundleOrderer
    {
        public IEnumerable<BundleFile> OrderFiles(BundleContext context, IEnumerable<BundleFile> files)
        {
            return files;
        }
    }
}
