/*
 * Accepts an uploaded zip package of metadata scripts and saves it under a unique name in the
 * configured scripts folder. It then extracts the package into a sibling folder and hands the
 * first subfolder to MetaDataInstallerOperation. The operation's status text goes to lblmessage,
 * and its result goes to txtResult, reformatted as indented XML where it parses. Any exception
 * during saving, extraction or install is caught, and only its message is shown.
 */
using B1ServerEnabler.Metadatainstaller;
using B1ServerEnabler.Util;
using Ionic.Zip;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
namespace B1ServerWeb
{
    public partial class MetaDataInstaller : System.Web.UI.Page
    {
        protected void btnsave_Click(object sender, EventArgs e)
        {
            var sb = new StringBuilder();
            if (FileUpload1.HasFile)
            {
                try
                {
                    var scriptfilepath = ConfigurationManager.AppSettings["MetadataScriptsFolderPath"].ToString();
                    if (!Directory.Exists(scriptfilepath))
                    {
                        Directory.CreateDirectory(scriptfilepath);
                    }
                    var uploadedFile = new FileInfo(FileUpload1.FileName);
                    // The current tick count, as 8 bytes in Base64, with '/' and '+' swapped for
                    // '~' and '-' so the suffix can be used in a file name.
                    var uniqueFilenameExtension = Convert.ToBase64String(BitConverter.GetBytes(DateTime.Now.Ticks)).Replace('/', '~').Replace('+', '-');
                    // For example, pkg.zip becomes pkg_<suffix>.zip.
                    var filename = uploadedFile.Name.Replace(uploadedFile.Extension, string.Empty) + "_" + uniqueFilenameExtension + uploadedFile.Extension;
                    // This is plain concatenation, so MetadataScriptsFolderPath must end with a
                    // directory separator.
                    var fullname = scriptfilepath + filename;
                    FileUpload1.SaveAs(fullname);
                    var Destfiledir = scriptfilepath + Path.GetFileNameWithoutExtension(filename);
                    if (Directory.Exists(Destfiledir))
                        B1ServerEnabler.Util.Helper.DirectoryDelete(Destfiledir);
                    var zip = new ZipFile(fullname);
                    var destRoot = Path.GetFullPath(Destfiledir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // Every entry must resolve under destRoot; one that points elsewhere rejects
                    // the whole package before anything is extracted.
                    foreach (ZipEntry entry in zip.Entries)
                    {
                        var entryPath = Path.GetFullPath(Path.Combine(destRoot, entry.FileName));
                        if (!entryPath.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidOperationException("Invalid entry in package: " + entry.FileName);
                        }
                    }
                    zip.ExtractAll(Destfiledir);

                    var dinfo = new DirectoryInfo(Destfiledir);
                    // The package must contain a top-level folder; if it has none, dinfo is null
                    // and the resulting exception's message ends up in lblmessage.
                    dinfo = dinfo.GetDirectories().FirstOrDefault();
                    InstallMetadData(Destfiledir, dinfo.Name);
                }
                catch (Exception ex)
                {
                    lblmessage.Text = ex.Message;
                }
            }
            else
            {
                lblmessage.Text = sb.ToString();
            }
        }
        private void InstallMetadData(string Scriptfilepath, string dirName)
        {
            MetaDataInstallerOperation oper = new MetaDataInstallerOperation(Scriptfilepath + "\\" + dirName, null);
            string result = string.Empty;
            string processResult;
            // A return value of 0 from Process marks failure, and the returned text is then
            // prefixed with ErrorOccured.
            if (oper.Process(out processResult) == 0)
            {
                result = "ErrorOccured:" + processResult;
            }
            else
            {
                result = processResult;
            }
            lblmessage.Text = result;
            txtResult.Text = formatXMl(oper.Result);
        }
        private string formatXMl(string xmldata = "")
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, external entities and DTDs are not fetched while the
                // result is parsed; text that is not well-formed XML is returned unchanged.
                doc.XmlResolver = null;
                doc.LoadXml(xmldata);
                StringWriter sw = new StringWriter();
                doc.Save(sw);
                return sw.ToString();
            }
            catch
            {
                return xmldata;
            }
        }
    }
}
