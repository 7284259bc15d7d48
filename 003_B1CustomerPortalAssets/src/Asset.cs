/*
 * Plain data record for one file in a listing, plus a display helper that turns the byte count
 * into kilobyte text.
 */
using System;

namespace B1CustomerPortal.Assets
{
    public class Asset
    {
        public string FileName { get; set; }

        public string FileType { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateModified { get; set; }

        public long SizeInBytes { get; set; }

        /// <summary>
        /// Integer division rounds down, so 1500 bytes gives "1 KB" and anything under 1024 bytes
        /// gives "0 KB".
        /// </summary>
        public string SizeInKB { get { return (SizeInBytes / 1024) + " KB"; } }

        public int Index { get; set; }

        public string DirCode { get; set; }
    }
}
