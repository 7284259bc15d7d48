// Stand-in for System.Web.Optimization's BundleCollection, BundleTable, Scripts and Styles (not
// served here), written from 041_QueryPortalTool's BundleConfig and the site markup. Render
// writes one tag per file of each named bundle (a path that names no bundle gets a tag of its
// own). The stand-in serves no combined bundle, so EnableOptimizations does not change the tags.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class BundleCollection : IEnumerable<Bundle>
    {
        readonly List<Bundle> _bundles = new List<Bundle>();

        public void Add(Bundle bundle)
        {
            _bundles.RemoveAll(b => string.Equals(b.Path, bundle.Path, StringComparison.OrdinalIgnoreCase));
            _bundles.Add(bundle);
        }

        public Bundle GetBundleFor(string bundleVirtualPath)
        {
            return _bundles.FirstOrDefault(b => string.Equals(b.Path, bundleVirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<Bundle> GetEnumerator()
        {
            return _bundles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class BundleTable
    {
        static readonly BundleCollection _bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return _bundles; }
        }

        public static bool EnableOptimizations { get; set; }

        internal static IHtmlString Render(string tagFormat, string[] paths)
        {
            var html = new StringBuilder();
            var http = HttpContext.Current != null ? new HttpContextWrapper(HttpContext.Current) : null;
            foreach (var path in paths)
            {
                var bundle = Bundles.GetBundleFor(path);
                var files = bundle != null
                    ? bundle.EnumerateFiles(new BundleContext(http, Bundles, path)).Select(f => f.IncludedVirtualPath)
                    : new[] { path };
                foreach (var file in files)
                {
                    html.AppendFormat(tagFormat, HttpUtility.UrlPathEncode(ToUrl(file))).Append(Environment.NewLine);
                }
            }
            return new HtmlString(html.ToString());
        }

        static string ToUrl(string virtualPath)
        {
            if (!virtualPath.StartsWith("~/"))
            {
                return virtualPath;
            }
            var application = HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationVirtualPath : "/";
            return application.TrimEnd('/') + virtualPath.Substring(1);
        }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTable.Render("<script src=\"{0}\"></script>", paths);
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleTable.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }
}
