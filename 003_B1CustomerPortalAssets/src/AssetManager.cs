/*
 * Static file operations on plain paths: listing a directory's files as Asset records, writing a
 * base64 payload to disk, and deleting a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace B1CustomerPortal.Assets
{
    public class AssetManager
    {
        public static List<Asset> GetAssetsForDir(string path, string dirCode)
        {
            DirectoryInfo info = new DirectoryInfo(path);

            // A missing directory throws instead of returning an empty list.
            if(!info.Exists)
            {
                throw new Exception(string.Format("Failed to get Assets for directory '{0}'. That path does not exist.", path));
            }

            // Files are sorted by name before numbering, so Index is each file's zero-based
            // position in that order. The MIME type is looked up from the file name's extension.
            return info.GetFiles().OrderBy(m => m.Name).Select((n, i) => new Asset { 
                FileName = n.Name, 
                FileType = MimeMapping.GetMimeMapping(n.Name),
                DateCreated = n.CreationTime,
                DateModified = n.LastWriteTime,
                SizeInBytes = n.Length,
                Index = i,
                DirCode = dirCode
            }).ToList();
        }

        public static void UploadFile64(string fullFileName, string contents)
        {
            // Accepts a data URL such as "data:image/png;base64,AAAA". The text after "base64," (7
            // characters) is decoded, and without that marker the whole string is decoded.
            int marker = contents.IndexOf("base64,");
            int pos = marker >= 0 ? marker + 7 : 0;

            // Decoding happens before the write, so invalid base64 throws without touching the
            // file. A valid payload replaces any existing file.
            File.WriteAllBytes(fullFileName, Convert.FromBase64String(contents.Substring(pos)));
        }

        public static void DeleteFile(string fullFileName)
        {
            FileInfo fileInfo = new FileInfo(fullFileName);

            // A missing file throws instead of the call silently doing nothing.
            if(!fileInfo.Exists)
            {
                throw new Exception(string.Format("Cannot delete this file as it does not exist."));
            }

            fileInfo.Delete();
        }
    }
}
