/*
 * Deletes files in a directory tree when their content still matches a known MD5 digest stored for
 * their path relative to an install root. The constructor fills a table of relative paths and
 * digests. RemoveBaseCustomFiles records the root in a shared field, then walks the tree
 * recursively. For each file it builds the table key by cutting the root out of the full path,
 * hashes the file only if the key is listed, and deletes it on an exact digest match. A listed
 * file whose content has been changed is therefore kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace IIS7SetupUtilities
{
    public class InstallUtilities
    {


        #region classvariables

        /// <summary>
        /// Text cut out of each file's full path to form a _baseFiles key. RemoveBaseCustomFiles
        /// sets it before the walk. It must end with a backslash so that keys begin with
        /// "App_Code". String.Replace removes every occurrence, not just the prefix, and matches
        /// case-sensitively.
        /// </summary>
        private string _installRoot = "";


        /// <summary>
        /// Keys are root-relative paths with backslash separators. Values are 32-character
        /// lowercase hex MD5 digests, the same format HashFile(FileStream) produces. Both the key
        /// lookup and the digest comparison are ordinal and case-sensitive. Adding the same path
        /// twice makes the constructor throw ArgumentException.
        /// </summary>
        Dictionary<string, string> _baseFiles = new Dictionary<string, string>();


        #endregion

        #region constructor
        // *********************************constructor ****

        public InstallUtilities()
        {
            //set up base file dictionary
            _baseFiles.Add("App_Code\\Custom\\Controllers\\ExtController.cs", "422bde3985ee36ff64792f824c2a2b91");
            _baseFiles.Add("App_Code\\Custom\\Controllers\\OrderPadAuthorizeAttribute.cs", "0d70d16cca67244d0fb3d0b768b75823");
            _baseFiles.Add("App_Code\\Custom\\Controllers\\OrderPadController.cs", "1c05b515010349022da70b4817f64909");
            _baseFiles.Add("App_Code\\Custom\\Helpers\\HtmlHelpers.cs", "870cb91a85bed0656489cddaf3ac36a9");
            _baseFiles.Add("App_Code\\Custom\\Models\\BusinessOne\\BaseSalesOrder.cs", "c8cf047d1015099fad14a47214f324bb");
            _baseFiles.Add("App_Code\\Custom\\Models\\BusinessOne\\BaseSalesOrderExpense.cs", "8dbb3e09a91f098c0337a6ded59be10a");
            _baseFiles.Add("App_Code\\Custom\\Models\\BusinessOne\\BaseSalesOrderLine.cs", "c305f8900a3130678689be0ce0e4e9ac");
            _baseFiles.Add("App_Code\\Custom\\Models\\BusinessOne\\BaseSalesOrderTextLine.cs", "76d6967c3ee1fc77972a5046b6d3aebc");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\BusinessPartner.cs", "2439f6418833c7788acd566537243012");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\BusinessPartnerAddress.cs", "e3f550e863f10e5bb7ca90d7b77f4f86");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\BusinessPartnerContact.cs", "a99980ddfaf3b0039835b3c155c1c1a3");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\Config.cs", "73c7fb07928acc6fab00d1bd6e94040e");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\Country.cs", "fd0766af5721bc96dc035f74907c485e");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\Error.cs", "29b2be1632c1aede2c2134f557377f51");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\ExpenseLine.cs", "b07e1e705eab04f5cd57365dd28707ce");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\Item.cs", "b7653b3dc40c2233d612f3d1100768a4");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\Product.cs", "ad44344d1e378e4f077542c45625d51b");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\SalesOrderStatus.cs", "23a58b72ea2284586ccf681bc948381c");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\ShippingProvider.cs", "1528496d8a14a5d45b4d0af6b828ee0e");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\State.cs", "e689b55e376959157fa1c1b2559368d0");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\TaxCode.cs", "a6c18207f931f9a8368a97a84f44d71b");
            _baseFiles.Add("App_Code\\Custom\\Models\\Client\\TextLine.cs", "9f94fb66cb6e5f88e14dd8dba06239f9");
            _baseFiles.Add("App_Code\\Custom\\Models\\Mapping\\BooleanResolver.cs", "1c2b13a6dd83ca5cbfcb634072a4df21");
            _baseFiles.Add("App_Code\\Custom\\Models\\Mapping\\DateTypeConverter.cs", "3a7e722a271738d86427c9c141784f20");
            _baseFiles.Add("App_Code\\Custom\\Models\\Mapping\\OrderPadMapper.cs", "1bfaf690c5c82375b650e77eeb6e91ab");
            _baseFiles.Add("App_Code\\Custom\\Models\\Mapping\\PriceResolver.cs", "7625e7263aa90cb7abe8400fa81c154e");
            _baseFiles.Add("App_Code\\Custom\\Models\\Serialization\\DateTimeConverter.cs", "8fe54669650b8216768cee8b9bb294a1");
            _baseFiles.Add("App_Code\\Custom\\Models\\Serialization\\JsonDateTime.cs", "32dd7e33e22ee5172f17d7c6e00af0fe");
            _baseFiles.Add("App_Code\\Custom\\Models\\Serialization\\OrderPadJsonResult.cs", "382ade2c7d20855793592ceca4cbe2e8");

            _baseFiles.Add("App_Code\\Custom\\ViewModels\\OrderPadViewModel.cs", "40972e41821dedf232a02e3d96793795");
            _baseFiles.Add("App_Code\\Custom\\ViewModels\\SummaryModel.cs", "c1a1825c1fa0e851e48086d42a657146");

        }
        // *********************************constructor ****
        #endregion

        public void RemoveBaseCustomFiles(string directory, string root)
        {
            //loop from root, and hash each file that _baseFiles lists to find a match
            _installRoot = root;

            // The walk may start below the root. For example, with root "C:\\site\\" and directory
            // "C:\\site\\App_Code\\Custom", keys are still built relative to "C:\\site\\".
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
            RemoveFiles(di);
            


        }


        private void RemoveFiles(System.IO.DirectoryInfo d)
        {



            // A directory that does not exist is skipped silently, with no exception.
            if (d.Exists)
            {

                string hash;
                string sKey;
                string dlHash;
                // GetFileSystemInfos returns an array snapshot, so deleting a file inside the loop
                // does not disturb the enumeration.
                foreach (System.IO.FileSystemInfo fsi in d.GetFileSystemInfos())
                {


                    // Subdirectories are only descended into. They are never deleted, even when
                    // every file in them has been removed.
                    if ((fsi.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                    {

                        //recursively remove files
                        RemoveFiles(new System.IO.DirectoryInfo(fsi.FullName));
                    }
                    else
                    {
                        // For example, "C:\\site\\App_Code\\Custom\\Helpers\\HtmlHelpers.cs" with
                        // root "C:\\site\\" gives "App_Code\\Custom\\Helpers\\HtmlHelpers.cs".
                        sKey = fsi.FullName.Replace(_installRoot, "");
                        //lets perform some match checks
                        if (_baseFiles.ContainsKey(sKey))
                        {
                            dlHash = _baseFiles[sKey];
                            // Only files in the table are hashed, so an unrelated locked or large
                            // file is neither read nor able to abort the walk.
                            hash = HashFile(fsi.FullName);
                            // Deletes only on an exact digest match. An IOException while opening
                            // or deleting a listed file is not caught, so it ends the whole walk.
                            if (dlHash == hash) fsi.Delete();
                       }
                    }
                }
            }

        }

        /// <summary>
        /// Opens with FileShare.Read, so a file another process holds open for writing fails to
        /// open with an IOException. The stream is disposed once the digest string is built.
        /// </summary>
        public string HashFile(string filePath)
        {
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return HashFile(stream);
            }
        }

        private string HashFile(System.IO.FileInfo fi)
        {
            using (System.IO.FileStream stream = fi.OpenRead())
            {
                return HashFile(stream);
            }
        }


        /// <summary>
        /// Rewinds to the start, hashes the whole stream, and writes each byte as two lowercase hex
        /// digits. For example, byte 0x0A becomes "0a", giving 32 characters for the 16-byte
        /// digest. The stream is rewound again afterwards so a caller can reuse it. A null stream
        /// gives an empty string, which matches no table value.
        /// </summary>
        private string HashFile(FileStream stream)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            if (stream != null)
            {
                stream.Seek(0, SeekOrigin.Begin);
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(stream);

                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                }

                stream.Seek(0, SeekOrigin.Begin);
            }

            return sb.ToString();
        }

    }
}
