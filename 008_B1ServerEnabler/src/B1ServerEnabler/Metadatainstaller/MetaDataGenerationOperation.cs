/*
 * Builds a zipped metadata installer package from a request document. The request is a
 * MetadataConfig document listing tables, fields, objects, queries, configuration records and SQL
 * scripts. GenerateMetaDataInstallerFile drives the whole path: it sets up the runners, creates a
 * timestamped working folder, and has createMetadataInstallFiles look up each listed item's
 * current definition and write XML files (plus an optional SQL file). It then zips the folder,
 * deletes it, and returns the zip as a base64 attachment XML fragment or an empty string. The
 * Create* methods read the qrun and or fields, so they only work after
 * GenerateMetaDataInstallerFile has set them. WriteFileAttachmentToResponse streams the zip
 * recorded in attach by the last generation on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using B1ServerEnabler.Objects;
using System.Xml.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Configuration;
using Ionic.Zip;

namespace B1ServerEnabler.Metadatainstaller
{
    /// <summary>
    /// Instances carry per-call state in qrun, or, factory and attach, and each generation call
    /// overwrites all four, so concurrent calls on one instance share them.
    /// </summary>
    public class MetaDataGenerationOperation
    {
        /// <summary>
        /// Null until GenerateMetaDataInstallerFile builds it from factory; every lookup of tables,
        /// fields, queries, scripts and config records goes through it.
        /// </summary>
        private IQueryRunner qrun;
        private ObjectRunner or;
        /// <summary>
        /// Set once by the constructor; written into the ConnectionInfo file by
        /// CreateConnectionInfoFile.
        /// </summary>
        private string CompanyName = string.Empty;
        /// <summary>
        /// A second factory, distinct from Runner, built per generation call from the CCI name;
        /// qrun comes from this one, not from Runner.
        /// </summary>
        private RunnerFactory factory;
        private const string DEFAULT_LANGUAGE = "en-us";
        /// <summary>
        /// The attachment from the latest CreateAttachmentResponse call; it is set even when no XML
        /// response is requested, so WriteFileAttachmentToResponse can still stream the zip.
        /// </summary>
        private Attachment attach;
        public RunnerFactory Runner;
        /// <summary>
        /// Runner is never null after construction: a missing factory is replaced by one built from
        /// the company name.
        /// </summary>
        public MetaDataGenerationOperation(string companyname, RunnerFactory factory = null)
        {
            if (factory == null)
            {
                this.Runner = new RunnerFactory(companyname);
            }
            else
            {
                this.Runner = factory;

            }
            this.CompanyName = companyname;
        }
        /// <summary>
        /// the input xml message should contain the below xml format
        ///  
        ///   <ZedFunction>
        ///              <type>Request</type>
        ///              <function>EXPORT_METADATA_INSTALLER_FILE</function>
        ///               <Record msgId="1234">
        ///                  <Values>
        ///                     <Value name="MetadataConfig"><![CDATA[<?xml version="1.0" encoding="UTF-8" ?><MetadataConfig>
        ///                           <ConfigRecs>
        ///                                 <ConfigTable name="@DATAXGEN">
        ///                                 <Record Code="DATAXGEN_1">
        ///                                 <Field name="U_API_TEMP_ID">1</Field>
        ///                                 <Field name="U_XGEN_INTERFACE">Invoice |3 |0-OINV|1-INV1</Field>
        ///                                 </Record>
        ///                                 <Record Code="DATAXGEN_2">
        ///                                 <Field name="U_API_TEMP_ID">2</Field>
        ///                                 <Field name="U_XGEN_INTERFACE">Invoice FcYM |3 |0-OINV|1-INV1</Field>
        ///                                 </Record>
        ///                                 </ConfigTable>
        ///                                 <ConfigTable name="@ATEMPLATES">
        ///                                 <Record Code="ATEMPLATES_1">
        ///                                 <Field name="U_API_TEMP_ID">1</Field>
        ///                                 <Field name="U_INTER_NAME">Sales_Invoices</Field>
        ///                                 </Record>
        ///                                 <Record Code="ATEMPLATES_2">
        ///                                 <Field name="U_API_TEMP_ID">2</Field>
        ///                                 <Field name="U_INTER_NAME">Sales_Invoices_FcYM</Field>
        ///                                 </Record>
        ///                                 </ConfigTable>
        ///                           </ConfigRecs>
        ///                           <UDT>
        ///                                 <UDTName>@DATAXGEN</UDTName>
        ///                                 <UDTName>@ATEMPLATES</UDTName>
        ///                                 <UDTName>@ADDONCFG</UDTName>
        ///                           </UDT>
        ///                           <CustomQryAndCats>
        ///                                 <row>
        ///                                 <CatName>Emailed Invoices</CatName>
        ///                                 <QName>Emailed_Invoices_Search</QName>
        ///                                 </row>
        ///                                 <row>
        ///                                 <CatName>Emailed Invoices</CatName>
        ///                                 <QName>Emailed_Invoices_Search_Keys</QName>
        ///                                 </row>
        ///                                 <row>
        ///                                 <CatName>Emailed Invoices</CatName>
        ///                                 <QName>Emailed_Invoices_Entry_Search</QName>
        ///                                 </row>
        ///                                 <row>
        ///                                 <CatName>XGEN_API_TMP</CatName>
        ///                                 <QName>SelectAllArtifactCodes</QName>
        ///                                 </row>
        ///                                 <row>
        ///                                 <CatName>XGEN_API_TMP</CatName>
        ///                                 <QName>SelectAllInterfaceCodes</QName>
        ///                                 </row>
        ///                           </CustomQryAndCats>
        ///                           <UDO>
        ///                                 <UDOName>DATAXGEN</UDOName>
        ///                           </UDO>
        ///                           <UDFs>
        ///                                 <UDFMeta>
        ///                                 <UDFType>A</UDFType>
        ///                                 <MaxSize>15</MaxSize>
        ///                                 <IsRequired>false</IsRequired>
        ///                                 <B1TableName>INV1</B1TableName>
        ///                                 <FieldName>U_API_TEMP_ID</FieldName>
        ///                                 </UDFMeta>
        ///                                 <UDFMeta>
        ///                                 <UDFType>A</UDFType>
        ///                                 <MaxSize>60</MaxSize>
        ///                                 <IsRequired>false</IsRequired>
        ///                                 <B1TableName>INV1</B1TableName>
        ///                                 <FieldName>U_XGEN_INTERFACE</FieldName>
        ///                                 </UDFMeta>
        ///                                 <UDFMeta>
        ///                                 <UDFType>A</UDFType>
        ///                                 <MaxSize>15</MaxSize>
        ///                                 <IsRequired>false</IsRequired>
        ///                                 <B1TableName>ORIN</B1TableName>
        ///                                 <FieldName>U_API_TEMP_ID</FieldName>
        ///                                 </UDFMeta>
        ///                                 <UDFMeta>
        ///                                 <UDFType>S</UDFType>
        ///                                 <MaxSize>45</MaxSize>
        ///                                 <IsRequired>false</IsRequired>
        ///                                 <B1TableName>ORIN</B1TableName>
        ///                                 <FieldName>U_API_TEMP_ID</FieldName>
        ///                                 </UDFMeta>
        ///                           </UDFs>
        ///                           <PostTransactionNotice>
        ///                                 <SQLScript><![CDATA[declare    @Object as varchar(30),        @ObjectType as varchar(30),        @transaction_type as varchar(1)        SET @Object = '203'         IF (@object_type = 'N/A') begin      select @ObjectType = Code from OCBT where DocType = @object_type and  ObjectCode = @object_name    END       declare @CMPSRC varchar(10)        set @CMPSRC ='MCP'		    --Triggering purchase deferral through PB        IF  (@transaction_type in ('A', 'U') and @ObjectType = '203')	    BEGIN		         SELECT @number = DocEntry FROM OPOR WITH(NOLOCK)   WHERE       ObjType = @objectcode AND DocNum = @number     SELECT @CMPSRC = CompnyAddr FROM OADM WITH(NOLOCK)                  EXECUTE SP_SBO_SEND_PURCHASE_DEFERRAL_MSG @number , @CMPSRC               END ]]></SQLScript>
        ///                           </PostTransactionNotice>
        ///                           <SQLScripts>
        ///                                 <SQLScript Name="SP_DATAXGEN_INV" Type="SP" />
        ///                                 <SQLScript Name="SP_DATAXGEN_CRN" Type="SP" />
        ///                           </SQLScripts>
        ///                     </MetadataConfig>
        ///                     ]]></Value>
        ///                  </Values>
        ///              </Record>
        ///   </ZedFunction>
        /// 
        /// </summary>
        /// <param name="inmessage"></param>
        /// <returns></returns>

        public string GenerateMetaDataInstallerFile(string inmessage, bool createresponse = true)
        {
            // The configured folder gets a MetadataGeneration subfolder with exactly one
            // separator, e.g. "C:\Data" and "C:\Data\" both become "C:\Data\MetadataGeneration\".
            string folderpathroot = ConfigurationManager.AppSettings["MetadataScriptsFolderPath"].ToString();
            folderpathroot = folderpathroot + (folderpathroot.EndsWith("\\") ? string.Empty : "\\") + @"MetadataGeneration\";
            // Directory.CreateDirectory also creates any missing parent folders of the configured
            // path.
            if (!Directory.Exists(folderpathroot))
            {
                Directory.CreateDirectory(folderpathroot);
            }
            // Order matters: the factory needs the name read through or, and qrun needs the
            // factory; all Create* methods called below depend on both fields being set here.
            or = Runner.GetObjectRunner(DEFAULT_LANGUAGE);
            factory = new RunnerFactory(or.CCI.Name);
            qrun = factory.GetQueryRunner();


            // The folder name comes from the local clock with this format pattern, so the working
            // folder and the zip derived from it share the same timestamp.
            string metadatafoldername = "MetadataGen_" + DateTime.Now.ToString("ddMMyyyyHHmmttss");
            string metafolderFullPath = folderpathroot + metadatafoldername;
            // The working folder must exist before createMetadataInstallFiles writes into it;
            // zipFiles deletes it again afterwards.
            Directory.CreateDirectory(metafolderFullPath);
            this.createMetadataInstallFiles(inmessage, metafolderFullPath);
            // zipFiles returns the zip path without its ".zip" extension, e.g.
            // "...\MetadataGen_X_zip" for the file "...\MetadataGen_X_zip.zip".
            string zippedFile = zipFiles(metafolderFullPath);
            // Appending "_zip" makes the name match the saved file, so the attachment is FileName
            // "MetadataGen_X_zip" with extension "zip".
            metadatafoldername = metadatafoldername + "_zip";
            // Returns the attachment XML when createresponse is true, otherwise an empty string
            // with attach still set.
            return CreateAttachmentResponse(folderpathroot, metadatafoldername, zippedFile, createresponse);

        }

        /// <summary>
        /// path is the MetadataGeneration root, metadatafolder the file name without extension, and
        /// zipfilefullname the full zip path without extension.
        /// </summary>
        private string CreateAttachmentResponse(string path, string metadatafolder, string zipfilefullname, bool createxmlresponse = true)
        {
            // attach is assigned before the early return so the file can be streamed later even
            // when no XML is built.
            attach = new Attachment() { FileName = metadatafolder, SourcePath = path, FileExtension = "zip", FullFilePath = zipfilefullname };
            if (!createxmlresponse)
            {
                return string.Empty;
            }
            StringBuilder sbout = new StringBuilder();
            // No WriteStartDocument call is made, so the result is an XML fragment rooted at
            // attachment with no declaration.
            XmlWriter xw = new XmlTextWriter(new StringWriter(sbout));
            xw.WriteStartElement("attachment");
            WriteAttachmentInformationToXMLStream(xw, attach);
            xw.WriteStartElement("fileContentsAsBase64");
            byte[] data = null;
            int fileSize = -1;
            // Rebuilds the real file path by re-adding the extension, giving the same
            // "..._zip.zip" file that zipFiles saved.
            using (FileStream datStream = new FileStream(attach.FullFilePath + "." + attach.FileExtension, FileMode.Open, FileAccess.Read))
            {
                // A zip larger than int.MaxValue bytes makes Convert.ToInt32 throw
                // OverflowException before anything is read.
                fileSize = Convert.ToInt32(datStream.Length);
                data = new byte[fileSize];
                datStream.Read(data, 0, fileSize);
            }

            // The whole zip is embedded as base64 text inside fileContentsAsBase64, so the
            // response grows by about a third over the file size.
            xw.WriteBase64(data, 0, fileSize);
            // The first call closes fileContentsAsBase64 and the second closes the attachment
            // root.
            xw.WriteEndElement();
            xw.WriteEndElement();

            return sbout.ToString();

        }

        /// <summary>
        /// Builds the archive from two flat folders: top-level files such as the post-transaction
        /// SQL go to the archive root, and the generated XML files go under Metadata\ConfigXML.
        /// </summary>
        private string zipFiles(string folderrootpath)
        {
            string configfolderpath = @"Metadata\ConfigXML";
            var configpath = Path.Combine(folderrootpath, configfolderpath);
            ZipFile zip = new ZipFile();
            AddFiles(ref zip, folderrootpath, string.Empty);
            AddFiles(ref zip, configpath, configfolderpath);
            string zipfile = folderrootpath + "_zip";
            // The zip is saved beside the working folder, e.g. root\MetadataGen_X becomes
            // root\MetadataGen_X_zip.zip, so deleting the folder below does not remove it.
            zip.Save(zipfile + ".zip");
            try
            {
                // Any failure to delete the working folder is swallowed, so the zip path is still
                // returned and the folder may stay on disk.
                Directory.Delete(folderrootpath, true);
            }
            catch
            {

            }
            return zipfile;
        }

        /// <summary>
        /// path is the directory name inside the archive, and an empty string places files at the
        /// root. Only the folder's own files are added, because GetFiles does not recurse into
        /// subfolders.
        /// </summary>
        private void AddFiles(ref ZipFile zip, string folderPath, string path)
        {
            DirectoryInfo info = new DirectoryInfo(folderPath);
            FileInfo[] files = info.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                zip.AddFile(files[i].FullName, path);
            }
        }

        /// <summary>
        /// Writes every install file for one request. The post-transaction script goes in the
        /// working folder itself and all XML files go in Metadata\ConfigXML beneath it.
        /// </summary>
        private void createMetadataInstallFiles(string inmessage, string folderrootpath)
        {
            // XPaths of the form "//MetadataConfig/..." used by the Create* methods match
            // MetadataConfig element nodes anywhere in this loaded document.
            string configfolderpath = folderrootpath + @"\Metadata\ConfigXML";
            XmlDocument xmlDoc = new XmlDocument();
            // Malformed input makes LoadXml throw XmlException before any file is written.
            xmlDoc.LoadXml(inmessage);
            CreatePostTrxnNoticeScript(xmlDoc, folderrootpath);
            // Created here because zipFiles later adds this folder's files, and each Create* call
            // below saves into it.
            Directory.CreateDirectory(configfolderpath);
            // Each of these methods saves its file even when its section is missing from the
            // request, producing a root element with no rows.
            this.CreateConfigFile(xmlDoc, configfolderpath);
            this.CreateCustomQryCats(xmlDoc, configfolderpath);
            this.CreateCustomQueryFile(xmlDoc, configfolderpath);
            this.CreateUDFMetaFile(xmlDoc, configfolderpath);
            this.CreateUDTFile(xmlDoc, configfolderpath);
            this.CreateUDOSchemaFile(xmlDoc, configfolderpath);
            this.CreateSQLScriptFile(xmlDoc, configfolderpath);
        }

        /// <summary>
        /// Produces a _ConnectionInfo.xml holding only a Company element with the company name
        /// given to the constructor.
        /// </summary>
        private void CreateConnectionInfoFile(string folderpath)
        {
            XmlDocument ciXmlDoc = new XmlDocument();
            XmlNode ciNode = ciXmlDoc.CreateElement("ConnectionInfo");
            ciXmlDoc.AppendChild(ciNode);

            XmlNode companynameNode = ciXmlDoc.CreateElement("Company");
            companynameNode.InnerText = this.CompanyName;
            ciNode.AppendChild(companynameNode);

            ciXmlDoc.Save(folderpath + @"\_ConnectionInfo.xml");
        }

        /// <summary>
        /// Writes one row per UDTName in request order, taking TableName and Description from the
        /// UDT list returned by qrun; a name listed twice yields two rows.
        /// </summary>
        private void CreateUDTFile(XmlDocument xmlDoc, string folderpath)
        {
            string xpath = "//MetadataConfig/UDT/UDTName";
            XmlNodeList udtnameNodes = xmlDoc.SelectNodes(xpath);
            XmlDocument udtdoc = new XmlDocument();

            XmlNode root = udtdoc.CreateElement("UDT");
            udtdoc.AppendChild(root);

            // The table list is fetched once per call and reused for every name.
            var ele = XElement.Parse(this.qrun.GetUDTListXML());

            string UDT = string.Empty;

            foreach (XmlNode n in udtnameNodes)
            {
                UDT = n.InnerXml;
                // Line breaks and surrounding whitespace are removed so formatted input still
                // matches, e.g. "\r\n  @DATAXGEN " becomes "@DATAXGEN".
                UDT = UDT.Replace("\r\n", string.Empty).Trim();
                XmlNode rowNode = udtdoc.CreateElement("row");
                // The row is attached to the document before its children are filled in.
                root.AppendChild(rowNode);

                // Every listed name must appear in the UDT list from qrun. Otherwise udtElement is null and
                // the next line throws.
                XElement udtElement = ele.Descendants("UDT").Where(item => (string)item.Element("TableName") == UDT).FirstOrDefault();
                XmlNode nameNode = udtdoc.CreateElement("TableName");
                nameNode.InnerText = udtElement.Element("TableName").Value;
                rowNode.AppendChild(nameNode);

                XmlNode descNode = udtdoc.CreateElement("Description");
                descNode.InnerText = udtElement.Element("Description").Value;
                rowNode.AppendChild(descNode);

                XmlNode objType = udtdoc.CreateElement("ObjectType");
                // The raw UsedInObject code is translated to a name by GetObjectTypeValue.
                objType.InnerText = this.GetObjectTypeValue(udtElement.Element("UsedInObject").Value);
                rowNode.AppendChild(objType);
            }

            udtdoc.Save(folderpath + @"\_AddonCfg_UDT.xml");
        }


        /// <summary>
        /// Maps the numeric codes "1" to "4" to object type names and passes any other value
        /// through unchanged, e.g. "3" gives "Document" and "7" stays "7".
        /// </summary>
        private string GetObjectTypeValue(string objectID)
        {
            string result = string.Empty;
            switch (objectID)
            {
                case "3": result = "Document";
                    break;
                case "4":
                    result = "DocumentLines";
                    break;
                case "1":
                    result = "MasterData";
                    break;
                case "2":
                    result = "MasterDataLines";
                    break;
                default:
                    result = objectID;
                    break;
            }

            return result;
        }
        /// <summary>
        /// For each requested UDFMeta, fetches the field's current definition from qrun and copies
        /// its children into a row. It then appends install-format elements derived from them. Only
        /// B1TableName, FieldName and RemoveOnly are read from the request; type, size and required
        /// flag come from the fetched definition.
        /// </summary>
        private void CreateUDFMetaFile(XmlDocument xmlDoc, string folderpath)
        {
            string xpath = "//MetadataConfig/UDFs/UDFMeta";
            XmlNodeList udfmetaNodes = xmlDoc.SelectNodes(xpath);
            XmlDocument udfdoc = new XmlDocument();

            XmlNode root = udfdoc.CreateElement("UDF");
            udfdoc.AppendChild(root);

            string udfxml = string.Empty;
            foreach (XmlNode n in udfmetaNodes)
            {
                udfxml = n.InnerXml;
                // The row is appended to the document only at the end of the loop body, so a
                // skipped entry leaves no empty row.
                XmlNode rowNode = udfdoc.CreateElement("row");

                string b1tablename = n.SelectSingleNode("B1TableName").InnerText;
                string fieldname = n.SelectSingleNode("FieldName").InnerText;
                // The "U_" prefix is dropped both for the lookup and for the FieldName written
                // out, e.g. "U_API_TEMP_ID" becomes "API_TEMP_ID"; names without the prefix stay
                // unchanged.
                if (fieldname.StartsWith("U_"))
                {
                    fieldname = fieldname.Substring(2, fieldname.Length - 2);
                }
                var metaxml = this.qrun.GetUDFMetaXMLForSpecificUDF(b1tablename, fieldname);

                //this is done because another xml lib is injecting extra space into xml which is breaking the udf install call,
                //hence we cannot take out the inner xml...
                XmlDocument innerxmlDoc = new XmlDocument();
                innerxmlDoc.LoadXml(metaxml);

                // Selected relative to the document, so this matches only when the fetched XML's
                // root element is UDFMeta.
                string innerxml = innerxmlDoc.SelectSingleNode("UDFMeta").InnerXml;

                // An empty definition skips only this entry. UDFs listed after it are still
                // written to the file.
                if (string.IsNullOrEmpty(innerxml))
                {
                    continue;
                }

                // Setting InnerXml copies the fetched child elements into a row owned by the
                // output document.
                rowNode.InnerXml = innerxml;
                #region ajust the metadata
                // The fetched definition must contain a FieldName element, which is overwritten
                // with the prefix-stripped name.
                rowNode.SelectSingleNode("FieldName").InnerText = fieldname;

                XmlNode tablenameNode = udfdoc.CreateElement("Table");
                // Assigned through InnerXml, so the table name is parsed as markup; plain names
                // are stored as text.
                tablenameNode.InnerXml = b1tablename;
                rowNode.AppendChild(tablenameNode);
                XmlNode ftypeNode = udfdoc.CreateElement("FieldType");
                ftypeNode.InnerXml = rowNode.SelectSingleNode("UDFType").InnerText;
                rowNode.AppendChild(ftypeNode);
                XmlNode lenNode = udfdoc.CreateElement("Length");
                lenNode.InnerXml = rowNode.SelectSingleNode("MaxSize").InnerText;
                rowNode.AppendChild(lenNode);
                XmlNode mandNode = udfdoc.CreateElement("Mandatory");
                // Only the exact lowercase text "true" gives "Y"; any other value, including
                // "True", gives "N".
                mandNode.InnerXml = rowNode.SelectSingleNode("IsRequired").InnerText == "true" ? "Y" : "N";
                rowNode.AppendChild(mandNode);
                // LinkedTable is always written empty.
                XmlNode lookupNode = udfdoc.CreateElement("LinkedTable");

                rowNode.AppendChild(lookupNode);
                XmlNode defaultNode = udfdoc.CreateElement("DefaultValue");
                // DefaultValueString is optional in the fetched definition; when absent,
                // DefaultValue is empty.
                defaultNode.InnerXml = rowNode.SelectSingleNode("DefaultValueString") != null ? rowNode.SelectSingleNode("DefaultValueString").InnerText : string.Empty;
                rowNode.AppendChild(defaultNode);
                XmlAttribute removeonly = udfdoc.CreateAttribute("RemoveOnly");
                // Read from the request entry, not the fetched definition; Convert.ToBoolean
                // accepts "true" or "false" in any case and throws FormatException for other text.
                bool isremoveonly = Convert.ToBoolean(n.SelectSingleNode("RemoveOnly").InnerText);
                removeonly.Value = isremoveonly == true ? "Yes" : "No";
                rowNode.Attributes.SetNamedItem(removeonly);
                XmlAttribute versionattrb = udfdoc.CreateAttribute("version");
                // Every row is stamped with version "1".
                versionattrb.Value = "1";               
                rowNode.Attributes.SetNamedItem(versionattrb);
                #endregion
                root.AppendChild(rowNode);
            }
            udfdoc.Save(folderpath + @"\_AddonCfg_UDF.xml");
        }



        /// <summary>
        /// Writes one row per UDOName, filled with the children of the BO element from the schema
        /// XML returned by GetUDOSchemaXML.
        /// </summary>
        private void CreateUDOSchemaFile(XmlDocument xmlDoc, string folderpath)
        {
            string xpath = "//MetadataConfig/UDO/UDOName";
            XmlNodeList udotablenameNodes = xmlDoc.SelectNodes(xpath);
            XmlDocument udoschemadoc = new XmlDocument();

            XmlNode root = udoschemadoc.CreateElement("UDO");
            udoschemadoc.AppendChild(root);

            string udotable = string.Empty;
            foreach (XmlNode n in udotablenameNodes)
            {
                udotable = n.InnerText;
                //build the schemaXML
                var udoschemaxml = this.or.GetUDOSchemaXML(udotable);
                XmlNode rowNode = udoschemadoc.CreateElement("row");
                //this is done because another xml lib is injecting extra space into xml which is breaking the udo install call,
                //hence we cannot take out the inner xml...
                XmlDocument innerxmlDoc = new XmlDocument();
                innerxmlDoc.LoadXml(udoschemaxml);
                // "//BOM/BO" picks the first BO under a BOM anywhere in the schema, so only that
                // object's children are copied.
                rowNode.InnerXml = innerxmlDoc.SelectSingleNode("//BOM/BO").InnerXml;

                root.AppendChild(rowNode);
            }
            udoschemadoc.Save(folderpath + @"\_AddonCfg_UDO.xml");

        }

        /// <summary>
        /// Writes one SQLScript element per request entry, in request order. Entries named CustomSP
        /// or CustomView carry their SQL inline. Others are fetched from qrun by Type, either a
        /// stored procedure or a view definition.
        /// </summary>
        private void CreateSQLScriptFile(XmlDocument xmlDoc, string folderpath)
        {
            string xpath = "//MetadataConfig/SQLScripts/SQLScript";
            XmlNodeList sqlscriptNodes = xmlDoc.SelectNodes(xpath);
            XmlDocument sqlscriptdoc = new XmlDocument();

            XmlNode root = sqlscriptdoc.CreateElement("SQLScripts");
            sqlscriptdoc.AppendChild(root);

            string sqlscript = string.Empty;
            foreach (XmlNode n in sqlscriptNodes)
            {
                //get the script xml
                string sqlname = n.Attributes["Name"].Value;
                if (sqlname == "CustomSP" || sqlname == "CustomView")
                {
                    sqlscript = n.InnerText;
                }
                else
                {
                    string sqltype = n.Attributes["Type"].Value;
                    // "SP" is matched case-sensitively, while a view is matched by exactly "V" or
                    // by "VIEW" in any case.
                    if (sqltype == "SP")
                    {
                        sqlscript = this.qrun.GetSPDefintion(sqlname);
                        // The definition is read from NewDataSet/Table/Definition, the layout of a
                        // DataSet written as XML; only the first Table element is used.
                        sqlscript = XDocument.Parse(sqlscript).Element("NewDataSet").Element("Table").Element("Definition").Value;
                    }
                    else if (sqltype == "V" || sqltype.ToUpper() == "VIEW")
                    {
                        sqlscript = this.qrun.GetViewDefintion(sqlname);
                        sqlscript = XDocument.Parse(sqlscript).Element("NewDataSet").Element("Table").Element("Definition").Value;
                    }
                }


                XmlNode rowNode = sqlscriptdoc.CreateElement("SQLScript");
                // An empty script yields an empty SQLScript element; otherwise the SQL sits in a
                // CDATA section so its quotes and angle brackets are kept as written.
                if (!string.IsNullOrEmpty(sqlscript))
                {
                    rowNode.AppendChild(sqlscriptdoc.CreateCDataSection(sqlscript));
                }
                root.AppendChild(rowNode);
            }
            sqlscriptdoc.Save(folderpath + @"\_AddonCfg_SQLScripts.xml");

        }

        /// <summary>
        /// Writes one row per distinct category name, in order of first appearance. For the sample
        /// request's five query rows in two categories, it writes two rows: "Emailed Invoices" and
        /// "XGEN_API_TMP".
        /// </summary>
        private void CreateCustomQryCats(XmlDocument xmlDoc, string folderpath)
        {
            string xpath = "//MetadataConfig/CustomQryAndCats/row";
            XmlNodeList catNodes = xmlDoc.SelectNodes(xpath);
            XmlDocument qdoc = new XmlDocument();

            XmlNode root = qdoc.CreateElement("CustomQryCats");
            qdoc.AppendChild(root);

            // Each category is matched on CategoryName; the output takes that entry's CatName and
            // PermMask. With no match, FirstOrDefault yields null for both.
            var ele = XElement.Parse(this.qrun.GetCategoriesMetadata());

            // Duplicate detection is an exact, case-sensitive comparison of the trimmed names.
            List<string> processedcats = new List<string>();
            string catname = string.Empty;
            foreach (XmlNode n in catNodes)
            {
                catname = n.SelectSingleNode("CatName").InnerText.Trim();
                if (processedcats.Contains(catname))
                {
                    continue;
                }
                XmlNode rowNode = qdoc.CreateElement("row");
                root.AppendChild(rowNode);

                XmlNode nameNode = qdoc.CreateElement("CatName");
                // The output CatName element receives the metadata's CatName value, not the
                // request text that was matched against CategoryName.
                string queryname = ele.Descendants("Table").Where(item => (string)item.Element("CategoryName") == catname).Select(item => (string)item.Element("CatName")).FirstOrDefault();
                nameNode.InnerText = queryname;
                rowNode.AppendChild(nameNode);

                XmlNode qkeyNode = qdoc.CreateElement("Mask");
                string querymask = ele.Descendants("Table").Where(item => (string)item.Element("CategoryName") == catname).Select(item => (string)item.Element("PermMask")).FirstOrDefault();
                qkeyNode.InnerText = querymask;
                rowNode.AppendChild(qkeyNode);

                processedcats.Add(catname);
            }

            qdoc.Save(folderpath + @"\_AddonCfg_CustomQryCats.xml");

        }


        /// <summary>
        /// Writes the post-transaction SQL to a .sql file in the working folder root, so it lands
        /// at the top of the zip. If several SQLScript nodes exist, the last one wins; with none or
        /// an empty script, no file is written.
        /// </summary>
        private void CreatePostTrxnNoticeScript(XmlDocument xmlDoc, string foldepath)
        {
            string xpath = "//MetadataConfig/PostTransactionNotice/SQLScript";
            XmlNodeList postTrxnNoticeSqlNode = xmlDoc.SelectNodes(xpath);
            string sqlscript = string.Empty;
            foreach (var node in postTrxnNoticeSqlNode)
            {
                // InnerText of the node returns the CDATA content as raw SQL without escaping.
                sqlscript = ((System.Xml.XmlNode)node).InnerText;
            }
            if (!string.IsNullOrEmpty(sqlscript))
            {
                // File.WriteAllText overwrites any existing file of that name and writes UTF-8
                // without a byte order mark.
                File.WriteAllText(foldepath + @"\SBO_SP_PostTransactionNotice update for Sybero.sql", sqlscript);
            }

        }


        /// <summary>
        /// Generate the 
        /// _AddonCfg_CustomQueries.xml
        /// 
        /// </summary>

        private void CreateCustomQueryFile(XmlDocument xmlDoc, string folderpath)
        {
            // The categories metadata is fetched here separately from CreateCustomQryCats and
            // reused for every row of this call.
            var ele = XElement.Parse(this.qrun.GetCategoriesMetadata());
            XmlDocument customquedoc = new XmlDocument();

            XmlNode root = customquedoc.CreateElement("BOM");
            customquedoc.AppendChild(root);
            XmlNode bo = customquedoc.CreateElement("BO");
            root.AppendChild(bo);
            XmlNode admInfoNode = customquedoc.CreateElement("AdmInfo");
            bo.AppendChild(admInfoNode);
            XmlNode objectNode = customquedoc.CreateElement("Object");
            // The object code is always written as "-1".
            objectNode.InnerText = "-1";
            admInfoNode.AppendChild(objectNode);

            XmlNode ouqrNode = customquedoc.CreateElement("OUQR");
            bo.AppendChild(ouqrNode);
            string xpath = "//MetadataConfig/CustomQryAndCats/row";
            XmlNodeList custqueryNodes = xmlDoc.SelectNodes(xpath);
            foreach (XmlNode n in custqueryNodes)
            {
                XmlNode rowNode = customquedoc.CreateElement("row");
                // Every row carries the same fixed attribute values: AlertQuery and SampleQuery
                // "no", RemoveOnly "NO".
                XmlAttribute any = customquedoc.CreateAttribute("AlertQuery");
                any.Value = "no";
                rowNode.Attributes.SetNamedItem(any);
                XmlAttribute samp = customquedoc.CreateAttribute("SampleQuery");
                samp.Value = "no";
                rowNode.Attributes.SetNamedItem(samp);
                XmlAttribute remo = customquedoc.CreateAttribute("RemoveOnly");
                remo.Value = "NO";
                rowNode.Attributes.SetNamedItem(remo);
                ouqrNode.AppendChild(rowNode);
                XmlNode qkeyNode = customquedoc.CreateElement("IntrnalKey");
                // IntrnalKey is written empty, as is ColumnSize below.
                rowNode.AppendChild(qkeyNode);

                // Unlike CreateCustomQryCats, this name is not trimmed, so it must match
                // CategoryName exactly.
                string catname = n.SelectSingleNode("CatName").InnerText;
                string queryname = n.SelectSingleNode("QName").InnerText;
                // The query definition is fetched once per row, so a query listed twice is fetched
                // and written twice.
                string queryDefinition = this.qrun.GetQueryDefinition(catname, queryname);
                // A CatName absent from the metadata leaves qdetails null, and reading CategoryId
                // from it then throws NullReferenceException.
                var qdetails = ele.Descendants("Table").Where(item => (string)item.Element("CategoryName") == catname).FirstOrDefault();
                XmlNode qcatNode = customquedoc.CreateElement("QCategory");
                qcatNode.InnerText = qdetails.Element("CategoryId").Value;
                rowNode.AppendChild(qcatNode);

                XmlNode qcatnameNode = customquedoc.CreateElement("QCatName");
                qcatnameNode.InnerText = qdetails.Element("CatName").Value;
                rowNode.AppendChild(qcatnameNode);


                XmlNode qnameNode = customquedoc.CreateElement("QName");
                qnameNode.InnerText = queryname;
                rowNode.AppendChild(qnameNode);

                XmlNode qscriptNode = customquedoc.CreateElement("QString");
                // The SQL text is read from the sql child of the definition's root element; an
                // empty value leaves QString empty.
                string qscript = XElement.Parse(queryDefinition).Element("sql").Value;
                if (!string.IsNullOrEmpty(qscript))
                {
                    qscriptNode.InnerText = qscript;
                }
                rowNode.AppendChild(qscriptNode);

                XmlNode qtypeNode = customquedoc.CreateElement("QType");
                // QType is fixed at "W" and DBType at "0" for every row.
                qtypeNode.InnerText = "W";
                rowNode.AppendChild(qtypeNode);

                XmlNode qsizeNode = customquedoc.CreateElement("ColumnSize");
                rowNode.AppendChild(qsizeNode);

                XmlNode qdbtypeNode = customquedoc.CreateElement("DBType");
                qdbtypeNode.InnerText = "0";
                rowNode.AppendChild(qdbtypeNode);
            }
            customquedoc.Save(folderpath + @"\_AddonCfg_CustomQueries.xml");
        }


        /// <summary>
        /// A single MD5 instance is shared by all instances of this class; the lock around
        /// ComputeHash serializes use because one hash object is not safe for parallel calls.
        /// </summary>
        private static MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();

        /// <summary>
        /// Writes the attachment's fields as child elements and adds a cache file name derived by
        /// hashing the file's identity, so a changed size or modification time yields a different
        /// cache name.
        /// </summary>
        private static void WriteAttachmentInformationToXMLStream(XmlWriter xw, Attachment att)
        {

            // The hash input joins name, extension, size and modification ticks with "~", e.g.
            // name "a", extension "zip", size 10 and ticks 5 give "a.zip~10~5".
            string _fileName = att.FileName + "." + att.FileExtension + "~" + att.FileSize.ToString() + "~" + att.FileModifiedOn.Ticks.ToString();

            // Encoding.ASCII turns each non-ASCII character into '?', so names differing only in
            // such characters hash identically.
            byte[] hasheddata = System.Text.Encoding.ASCII.GetBytes(_fileName);
            lock (hasher)
            {
                hasheddata = hasher.ComputeHash(hasheddata);
            }
            // MD5 gives 16 bytes, which base64 turns into 24 characters ending in "==". Replacing
            // '/' with '~' keeps the name usable as a file name, while '+' and '=' remain.
            string hashkey = Convert.ToBase64String(hasheddata).Replace('/', '~');
            string _cacheFileName = "cache_" + hashkey + "." + att.FileExtension;

            // WriteValue writes typed values such as numbers, booleans and dates in XML schema
            // text form rather than through ToString.
            xw.WriteStartElement("absEntry");
            xw.WriteValue(att.AbsEntry);
            xw.WriteEndElement();

            xw.WriteStartElement("lineNum");
            xw.WriteValue(att.Line);
            xw.WriteEndElement();

            xw.WriteElementString("fileName", att.FileName);

            xw.WriteElementString("fileExtension", att.FileExtension);

            xw.WriteStartElement("date");
            xw.WriteValue(att.Date);
            xw.WriteEndElement();

            xw.WriteStartElement("usrId");
            xw.WriteValue(att.UserID);
            xw.WriteEndElement();

            xw.WriteStartElement("copiedStr");
            xw.WriteValue(att.Copied);
            xw.WriteEndElement();

            xw.WriteStartElement("overrideStr");
            xw.WriteValue(att.Override);
            xw.WriteEndElement();

            xw.WriteStartElement("fileSizeInBytes");
            xw.WriteValue(att.FileSize);
            xw.WriteEndElement();

            xw.WriteStartElement("createdDate");
            xw.WriteValue(att.FileCreatedOn);
            xw.WriteEndElement();

            xw.WriteStartElement("modifiedDate");
            xw.WriteValue(att.FileModifiedOn);
            xw.WriteEndElement();

            xw.WriteElementString("cacheFileName", _cacheFileName);
        }


        /// <summary>
        /// Generate the 
        /// _AddonCfg_ConfigRecs.xml
        /// 
        /// </summary>

        private void CreateConfigFile(XmlDocument xmlDoc, string folderpath)
        {
            XmlDocument configdoc = new XmlDocument();

            XmlNode root = configdoc.CreateElement("ConfigRecs");
            configdoc.AppendChild(root);

            string xpath = "//MetadataConfig/ConfigRecs";
            // Without a ConfigRecs section, the file is still saved with an empty ConfigRecs root.
            if (xmlDoc.SelectNodes(xpath).Count > 0)
            {
                string xpathudt = "//MetadataConfig/ConfigRecs/ConfigTable";
                XmlNodeList udtNodes = xmlDoc.SelectNodes(xpathudt);
                foreach (XmlNode configTableNode in udtNodes)
                {
                    // Every ConfigTable needs a name attribute; it is copied to the output and
                    // used to select that table's records.
                    string udtname = configTableNode.Attributes["name"].Value;

                    XmlElement configtbl = configdoc.CreateElement(string.Empty, "ConfigTable", string.Empty);
                    root.AppendChild(configtbl);

                    configtbl.SetAttribute("name", udtname);
                    string xpathrec = "//Record";
                    // An XPath starting with "//" searches the whole request document, not just
                    // configTableNode. This returns every Record under every ConfigTable, so the
                    // parent-name check below is what keeps each record in its own table.
                    XmlNodeList recNodes = configTableNode.SelectNodes(xpathrec);
                    if (recNodes.Count > 0)
                    {
                        foreach (XmlNode recordNode in recNodes)
                        {
                            // With the sample's two tables of two records each, every table's loop
                            // visits all four records and keeps the two whose parent has its name.
                            if (recordNode.ParentNode.Attributes["name"].Value == udtname)
                            {
                                XmlElement rec = configdoc.CreateElement(string.Empty, "Record", string.Empty);
                                configtbl.AppendChild(rec);

                                // overwrite is copied only when the request record carries it;
                                // otherwise the output record has no such attribute.
                                if (recordNode.Attributes["overwrite"] != null)
                                {
                                    string overwrite = recordNode.Attributes["overwrite"].Value;
                                    rec.SetAttribute("overwrite", overwrite);
                                }

                                string recordCode = recordNode.Attributes["Code"].Value;
                                // One lookup per record; each request record needs a Code
                                // attribute.
                                string udtrecord = this.qrun.GetUDTRecordXML(udtname, recordCode);

                                //this is done because another xml lib is injecting extra space into xml which is breaking the install call,
                                //so we cannot take out the inner xml...
                                XmlDocument configxmlDoc = new XmlDocument();
                                configxmlDoc.LoadXml(udtrecord);

                                // Only the first UDTEntry is used, and each child element becomes
                                // a named Field, e.g. <U_API_TEMP_ID>1</U_API_TEMP_ID> becomes
                                // <Field name="U_API_TEMP_ID">1</Field>.
                                foreach (XmlNode fieldNode in configxmlDoc.SelectNodes("//UDTEntry")[0].ChildNodes)
                                {

                                    XmlElement field = configdoc.CreateElement(string.Empty, "Field", string.Empty);
                                    field.SetAttribute("name", fieldNode.Name);
                                    field.InnerText = fieldNode.InnerText;
                                    rec.AppendChild(field);
                                }
                            }
                        }
                    }
                }
            }
            configdoc.Save(folderpath + @"\_AddonCfg_ConfigRecs.xml");
        }


        /// <summary>
        /// Streams the zip from the last generation on this instance as a download. If no
        /// generation has set attach, it answers 404 and ends the response.
        /// </summary>
        public void WriteFileAttachmentToResponse(HttpResponse response)
        {
            if (attach == null)
            {
                response.StatusCode = 404;
                response.End();
                return;
            }
            // Rebuilds the same "..._zip.zip" path that CreateAttachmentResponse reads; the file
            // must still exist on disk.
            FileInfo fi = new FileInfo(attach.FullFilePath + "." + attach.FileExtension);
            response.ContentType = "application/octet-stream";
            // The download name is the zip's file name, e.g. "MetadataGen_X_zip.zip", and
            // content-length is its size in bytes.
            response.AddHeader("content-disposition", "attachment;filename=\"" + Path.GetFileName(fi.FullName) + "\"");
            response.AddHeader("content-length", fi.Length.ToString());
            // TransmitFile sends the file without loading it into memory, and Flush pushes the
            // buffered headers and content to the client.
            response.TransmitFile(fi.FullName);
            response.Flush();
        }
    }
}
