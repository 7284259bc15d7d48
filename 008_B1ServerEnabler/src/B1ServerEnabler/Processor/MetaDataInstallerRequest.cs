/*
 * Installs metadata scripts into the current company from a zip file held in a configured folder.
 * The POST body names the zip in a uniqueFileName element. That name is appended to the
 * MetadataScriptsFolderPath setting and checked to resolve inside that folder. The zip is then
 * extracted into a folder of the same name without the extension, and the first subfolder of the
 * extraction is handed to MetaDataInstallerOperation. The outcome is returned as metadata status
 * XML and mirrored in ProcessingSuccessful.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using B1ServerEnabler.Objects;
using B1ServerEnabler.Util;
using log4net;
using System.Configuration;
using B1ServerEnabler.Utils;
using Ionic.Zip;
using System.IO;
using B1ServerEnabler.Metadatainstaller;


namespace B1ServerEnabler.Processor
{
    internal class MetaDataInstallerRequest : B1Request
    {
        public const string METADATA_XML_TEMPLATE = "<metadata><status>{0}</status><StatusDescription>{1}</StatusDescription></metadata>";
        public const string METADATA_STATUS_FAILURE = "failure";
        public const string METADATA_STATUS_SUCCESS = "success";

        public override string ProcessRequest()
        {
            return ProcessRequest_Post();
        }  

        private string ProcessRequest_Post()
        {
            // The setting is joined to the file name by plain concatenation, so it needs a
            // trailing directory separator.
            string MetaDataScriptsFolderPath = ConfigurationManager.AppSettings["MetadataScriptsFolderPath"].ToString();

            //Read the Service Layer payload
            string payload = this.DataXML;
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(payload);
            string xPath = "//uniqueFileName";
            XmlNodeList nodeCollection = xDoc.SelectNodes(xPath);

            // Only the first uniqueFileName element in document order is used.
            string MetaDataScriptsZipFilePath = MetaDataScriptsFolderPath + nodeCollection[0].InnerText;

            // For example, folder "C:\scripts\" and name "pkg.zip" give zip path
            // "C:\scripts\pkg.zip" and extraction folder "C:\scripts\pkg".
            string MetaDataScriptsFolderPathUnZipped = Path.ChangeExtension(MetaDataScriptsZipFilePath, null);

            // Both paths are checked after full resolution, so a name such as "..\other.zip"
            // resolves to "C:\other.zip", falls outside the folder and throws.
            if (!IsInsideFolder(MetaDataScriptsZipFilePath, MetaDataScriptsFolderPath) ||
                !IsInsideFolder(MetaDataScriptsFolderPathUnZipped, MetaDataScriptsFolderPath))
            {
                throw new B1EnablerException(String.Format(
                    "The file name '{0}' does not refer to a file in the metadata scripts folder.", nodeCollection[0].InnerText));
            }

            // Any earlier extraction with the same name is deleted first, so the unzip starts from
            // an empty folder.
            if (Directory.Exists(MetaDataScriptsFolderPathUnZipped))
            {                
                Helper.DirectoryDelete(MetaDataScriptsFolderPathUnZipped);
            }

            using (ZipFile zip = new ZipFile(MetaDataScriptsZipFilePath))
            {
                zip.ExtractAll(MetaDataScriptsFolderPathUnZipped);
            }

            DirectoryInfo rootOfDataDump = new DirectoryInfo(MetaDataScriptsFolderPathUnZipped);
            // The script root is the first subdirectory returned, so the archive needs at least
            // one top-level folder.
            rootOfDataDump = rootOfDataDump.GetDirectories().FirstOrDefault();

            //Specific Company B1 Database
            string CompanyScriptfilepath = MetaDataScriptsFolderPathUnZipped + "\\" + rootOfDataDump.Name;

            return InstallMetadData(CompanyScriptfilepath); 
            
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // An empty folder setting falls back to the current directory. A trailing separator is
            // appended so that "C:\scripts2\x" is not counted as inside "C:\scripts". The length
            // check rejects the folder itself, and case is ignored.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string InstallMetadData(string CompanyScriptfilepath)
        {
            MetaDataInstallerOperation operation = new MetaDataInstallerOperation(CompanyScriptfilepath, Company);
            string retVal = string.Empty;
            string retMsg;
            // A zero return from Process means failure and any other value means success; the
            // message is prefixed accordingly, e.g. "Success:" followed by retMsg.
            if (operation.Process(out retMsg) == 0)
            {
                this.ProcessingSuccessful = false;
                retVal = "ErrorOccured:" + retMsg;
                return String.Format(METADATA_XML_TEMPLATE, METADATA_STATUS_FAILURE, retVal);
            }
            else
            {
                this.ProcessingSuccessful = true;
                retVal = "Success:" + retMsg;
                return String.Format(METADATA_XML_TEMPLATE, METADATA_STATUS_SUCCESS, retVal);
            }
        }
    }
}
