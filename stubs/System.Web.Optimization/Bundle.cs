// Stand-in for System.Web.Optimization's Bundle, ScriptBundle and StyleBundle (not served here),
// written from 041_QueryPortalTool's BundleConfig. A bundle keeps its include list and finds the
// files under the site's folder when rendered: "~/" is the site root, a file name may hold "*" or
// "{version}", and folder and file names match whatever their case on disk. Missing files are
// skipped, as the real bundles do. There is no minifying.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class Bundle
    {
        readonly List<Func<IEnumerable<BundleFile>>> _includes = new List<Func<IEnumerable<BundleFile>>>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; private set; }

        public IBundleOrderer Orderer { get; set; }

        public virtual Bundle Include(params string[] virtualPaths)
        {
            foreach (var virtualPath in virtualPaths)
            {
                var slash = virtualPath.LastIndexOf('/');
                var directory = virtualPath.Substring(0, slash + 1);
                var pattern = virtualPath.Substring(slash + 1);
                _includes.Add(() => Find(directory, pattern, SearchOption.TopDirectoryOnly));
            }
            return this;
        }

        public virtual Bundle IncludeDirectory(string directoryVirtualPath, string searchPattern, bool searchSubdirectories)
        {
            _includes.Add(() => Find(directoryVirtualPath, searchPattern,
                searchSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            return this;
        }

        internal IEnumerable<BundleFile> EnumerateFiles(BundleContext context)
        {
            var files = _includes.SelectMany(find => find()).ToList();
            return Orderer != null ? Orderer.OrderFiles(context, files) : files;
        }

        internal static string SiteRoot
        {
            get { return HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : AppDomain.CurrentDomain.BaseDirectory; }
        }

        static IEnumerable<BundleFile> Find(string directoryVirtualPath, string pattern, SearchOption option)
        {
            var root = SiteRoot;
            var directory = root;
            foreach (var name in directoryVirtualPath.TrimStart('~').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var exact = System.IO.Path.Combine(directory, name);
                directory = Directory.Exists(exact) ? exact : Directory.GetDirectories(directory)
                    .FirstOrDefault(d => string.Equals(System.IO.Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
                if (directory == null)
                {
                    return Enumerable.Empty<BundleFile>();
                }
            }

            var match = new Regex("^" + Regex.Escape(pattern).Replace(@"\{version}", @"\d+(\.\d+)*(-[A-Za-z][0-9A-Za-z-]*)?").Replace(@"\*", ".*") + "$",
                RegexOptions.IgnoreCase);
            return Directory.GetFiles(directory, "*", option)
                .Where(f => match.IsMatch(System.IO.Path.GetFileName(f)))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new BundleFile("~/" + f.Substring(root.Length).TrimStart(System.IO.Path.DirectorySeparatorChar).Replace(System.IO.Path.DirectorySeparatorChar, '/')))
                .ToList();
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class BundleFile
    {
        public BundleFile(string includedVirtualPath)
        {
            IncludedVirtualPath = includedVirtualPath;
        }

        public string IncludedVirtualPath { get; private set; }
    }

    public class BundleContext
    {
        public BundleContext(HttpContextBase context, BundleCollection collection, string bundleVirtualPath)
        {
            HttpContext = context;
            BundleCollection = collection;
            BundleVirtualPath = bundleVirtualPath;
        }

        public HttpContextBase HttpContext { get; private set; }

        public BundleCollection BundleCollection { get; private set; }

        public string BundleVirtualPath { get; private set; }
    }

    public interface IBundleOrderer
    {
        IEnumerable<BundleFile> OrderFiles(BundleContext context, IEnumerable<BundleFile> files);
    }
}
