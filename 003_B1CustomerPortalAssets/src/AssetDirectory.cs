/*
 * Describes one configured asset directory and checks a file extension against that directory's
 * allow-list.
 */
using System;
using System.Linq;

namespace B1CustomerPortal.Assets
{
    public class AssetDirectory
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string FullPath { get; set; }

        public string Code { get; set; }

        public string[] AllowedExtensions { get; set; }

        public bool IsExtensionAllowed(string ext)
        {
            // When no list is set, every extension is refused.
            if(this.AllowedExtensions == null) return false;

            // One leading dot is removed, so ".PDF" and "pdf" both match a stored "pdf", because
            // the comparison ignores case.
            string testVal = ext.StartsWith(".") ? ext.Substring(1) : ext;

            return (this.AllowedExtensions.Count(n => n.Equals(testVal, StringComparison.InvariantCultureIgnoreCase)) > 0);
        }

        public string GetAllowedExtensionsAsString()
        {
            // Returns empty text rather than null when no list is set.
            return this.AllowedExtensions != null ? string.Join(", ", this.AllowedExtensions) : "";
        }
    }
}
