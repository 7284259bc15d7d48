/*
 * Installs B1 metadata into one or more companies from folders of XML files. If the given
 * directory has no subdirectories, Process treats it as a single company folder; otherwise each
 * subdirectory is its own company folder. For each folder it connects, runs Configure to install
 * user tables, fields, objects, query categories, queries and configuration records, and then runs
 * the folder's SQL scripts. The connected company lives in the oCompany field, which
 * ConnectToCompany sets through CurrentCompanyConnectionInfo and the other steps read, so
 * connecting must come first. Per-step XML output collects in Result, and a status text is
 * returned through the out parameter.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;
using B1ServerEnabler.Config;

using SAPbobsCOM;
using System.Web;

namespace B1ServerEnabler.Metadatainstaller
{
    public class MetaDataInstallerOperation
    {
        /// <summary>
        /// Set by CurrentCompanyConnectionInfo, read by Configure and ExecSQLScripts, and cleared
        /// after each company in the multi-folder loop.
        /// </summary>
        Company oCompany;
        SBOAddonConfig.V33_AddonConfig addonConfig;

        public string currDirectory;
        public string defaultCompanyName;
        /// <summary>
        /// Configure replaces this with the add-on configuration result, ExecSQLScripts appends a
        /// ConfigTable element, and Process finally wraps the whole in a Result element.
        /// </summary>
        public string Result;


        /// <summary>
        /// defaultCompName is used only when a folder has no _ConnectionInfo.xml. When it is also
        /// null or empty, the company comes from the default RunnerFactory.
        /// </summary>
        public MetaDataInstallerOperation(string currDir, string defaultCompName = null)
        {
            currDirectory = currDir;
            defaultCompanyName = defaultCompName;
        }

        /// <summary>
        /// Returns 1 when every folder finished. Returns 0 on the first exception, which stops the
        /// remaining folders; error then holds the exception message followed by the messages of
        /// companies already done. For example, if the second company fails, error is
        /// "&lt;message&gt;;  &lt;first company name&gt;-Metadata Installed Successfully;" plus a
        /// newline.
        /// </summary>
        public int Process(out string error)
        {
            string errorStr = string.Empty;
            DirectoryInfo di;
            try
            {
                di = new DirectoryInfo(currDirectory);
                DirectoryInfo[] dInfo = di.GetDirectories();

                // With no subdirectories, the directory itself holds the configuration files.
                if (dInfo.Length == 0)
                {
                    ConnectToCompany();
                    if (Configure(di))
                    {
                        ExecSQLScripts(di);
                    }
                    oCompany.Disconnect();
                    errorStr = oCompany.CompanyName + "-" + "Metadata Installed Successfully";
                }
                else if (dInfo.Length > 0)
                {
                    // Each loop connects a new company into oCompany and disconnects and releases
                    // it before the next one.
                    foreach (DirectoryInfo subDir in dInfo)
                    {
                        ConnectToCompany(subDir.FullName);
                        if (Configure(subDir))
                        {
                            ExecSQLScripts(subDir);
                        }
                        errorStr = errorStr + oCompany.CompanyName + "-" + "Metadata Installed Successfully" + ";" + Environment.NewLine;
                        oCompany.Disconnect();
                        // Frees the COM object before the next company is connected into the same
                        // field.
                        Marshal.ReleaseComObject(oCompany);
                        oCompany = null;
                    }
                }

                // A null Result formats as empty, giving "<Result></Result>". This wrap is skipped
                // when an exception is thrown.
                Result = string.Format("<Result>{0}</Result>",Result);

                error = errorStr;
                return 1;
            }
            catch (Exception ex)
            {
                error = ex.Message + ";  " + errorStr;
                return 0;
            }
            finally
            {
                // Runs on success and failure alike, and disconnects a company left connected, for
                // example after Configure threw.
                if (oCompany != null && oCompany.Connected)
                {
                    oCompany.Disconnect();
                }
            }
        }

        /// <summary>
        /// Resolves the company name in this order: the Company element of the folder's
        /// _ConnectionInfo.xml, else defaultCompanyName, else the name of the default
        /// RunnerFactory's company. Any failure, including no matching configuration entry, is
        /// rethrown with an "Error connecting to company" prefix.
        /// </summary>
        private bool ConnectToCompany(string dirFullName = null)
        {
            string currCompany = defaultCompanyName;

            // With no folder given, the base directory is used, as in the single-folder case.
            if (string.IsNullOrEmpty(dirFullName))
            {
                dirFullName = currDirectory;
            }

            try
            {
                Type companyType = System.Type.GetTypeFromCLSID(new Guid("632F4591-AA62-4219-8FB6-22BCF5F60100"));
                oCompany = (Company)Activator.CreateInstance(companyType);

                if (File.Exists(dirFullName + "\\_ConnectionInfo.xml"))
                {
                    XmlDocument docConInfo = new XmlDocument();
                    docConInfo.Load(dirFullName + "\\_ConnectionInfo.xml");

                    if (docConInfo != null)
                    {
                        currCompany = docConInfo.SelectSingleNode("//Company").InnerText;
                    }
                }

                if (string.IsNullOrEmpty(currCompany))
                {
                    RunnerFactory rf = new RunnerFactory();
                    currCompany = rf.GetObjectRunner().CCI.Name;
                }

                if (!CurrentCompanyConnectionInfo(currCompany))
                {
                    throw new Exception("Couldn't find Connection Info");
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error connecting to company: " + ex.Message);
            }
        }

        /// <summary>
        /// Connects the first configured company whose name matches, ignoring case. A failed
        /// Connect releases the COM object, clears oCompany and throws with B1's error code and
        /// message. No match returns false without touching oCompany.
        /// </summary>
        public bool CurrentCompanyConnectionInfo(string companyname)
        {
            RunnerFactory rf = new RunnerFactory(companyname);
            foreach (var cci in B1EnablerConfigManager.EnablerConfig.CompanyList)
            {
                if (cci.Name.Equals(companyname, StringComparison.CurrentCultureIgnoreCase))
                {
                    Type companyType = System.Type.GetTypeFromCLSID(new Guid("632F4591-AA62-4219-8FB6-22BCF5F60100"));
                    oCompany = (Company)Activator.CreateInstance(companyType);
                    oCompany.Server = cci.Server;
                    oCompany.CompanyDB = cci.CompanyDb;
                    oCompany.UserName = cci.B1UserName;
                    oCompany.Password = cci.B1Password;
                    oCompany.UseTrusted = false;
                    oCompany.DbUserName = cci.DbUserName;
                    oCompany.DbPassword = cci.DbPassword;
                    oCompany.language = BoSuppLangs.ln_English;
                    oCompany.LicenseServer = cci.LicenseServer;

                    // The database type is set before Connect is called.
                    rf.ConfigureDatabaseType(oCompany);

                    if (oCompany.Connect() != 0)
                    {
                        int errCode;
                        string errMsg;
                        oCompany.GetLastError(out errCode, out errMsg);
                        Marshal.ReleaseComObject(oCompany);
                        oCompany = null;
                        throw new Exception("Exception GetCompany():" + errCode.ToString() + " - " + errMsg);
                    }
                    else
                    {
                        oCompany.XmlExportType = BoXmlExportTypes.xet_NodesAsProperties;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Every file except _AddonCfg_UDO.xml is required: XmlDocument.Load throws when one is
        /// missing, which aborts this company. A missing UDO file is replaced by an empty UDO
        /// element. This method never returns false, so failures always surface as exceptions.
        /// </summary>
        private bool Configure(System.IO.DirectoryInfo currDir)
        {
            XmlDocument docUDT = new XmlDocument();
            docUDT.Load(currDir.FullName + "\\_AddonCfg_UDT.xml");

            XmlDocument docUDF = new XmlDocument();
            docUDF.Load(currDir.FullName + "\\_AddonCfg_UDF.xml");

            XmlDocument docUDO = new XmlDocument();
            if (File.Exists(currDir.FullName + "\\_AddonCfg_UDO.xml"))
            {
                docUDO.Load(currDir.FullName + "\\_AddonCfg_UDO.xml");
            }
            else
            {
                docUDO.LoadXml("<UDO></UDO>");
            }

            XmlDocument docQryCat = new XmlDocument();
            docQryCat.Load(currDir.FullName + "\\_AddonCfg_CustomQryCats.xml");

            XmlDocument docQueries = new XmlDocument();
            docQueries.Load(currDir.FullName + "\\_AddonCfg_CustomQueries.xml");

            XmlDocument docConfigRecs = new XmlDocument();
            docConfigRecs.Load(currDir.FullName + "\\_AddonCfg_ConfigRecs.xml");

            addonConfig = new SBOAddonConfig.V33_AddonConfig(docUDF, docUDT, docUDO, docConfigRecs, docQueries, docQryCat, oCompany);

            string result = "";
            // The install steps run in a fixed order and share the result string. The first step
            // to report failure throws with its message, and later steps do not run. This method
            // does not undo the steps already done.
            if (!addonConfig.InstallUserTables(ref result))
            {
                throw new Exception("Error adding user tables: " + result);
            }
            if (!addonConfig.InstallUserFields(ref result))
            {
                throw new Exception("Error adding user fields: " + result);
            }
            if (!addonConfig.InstallUserObjects(ref result))
            {
                throw new Exception("Error adding user defined objects: " + result);
            }
            if (!addonConfig.InstallCustomQryCats(ref result))
            {
                throw new Exception("Error adding query categories: " + result);
            }
            if (!addonConfig.InstallCustomQueries(ref result, true))
            {
                throw new Exception("Error adding custom queries: " + result);
            }
            if (!addonConfig.InstallConfigRecs(ref result))
            {
                throw new Exception("Error adding configuration records: " + result);
            }

            // This assigns rather than appends, so it replaces any earlier content; ExecSQLScripts
            // adds to it afterwards.
            this.Result = addonConfig.Result;
            return true;
        }

        /// <summary>
        /// Runs each SQLScripts/SQLScript node of _AddonCfg_SQLScripts.xml through one Recordset
        /// and records the outcome as a ConfigTable element with TotalRecs, Success and Failed
        /// counts. A failing script is counted and described, not rethrown, so the remaining
        /// scripts still run. For five scripts of which two fail, the element shows 5, 3 and 2,
        /// plus a Details element with two Detail entries.
        /// </summary>
        private void ExecSQLScripts(DirectoryInfo currDir)
        {
            XmlDocument tableResults = new XmlDocument();
            XmlNode node = tableResults.CreateElement("ConfigTable");
            tableResults.AppendChild(node);
            XmlNode sqlScriptNode = tableResults.CreateElement("SQLScript");
            tableResults.AppendChild(node);
            XmlNode totalRecsNode = tableResults.CreateElement("TotalRecs");
            node.AppendChild(totalRecsNode);
            XmlNode successNode = tableResults.CreateElement("Success");
            node.AppendChild(successNode);
            XmlNode failedNode = tableResults.CreateElement("Failed");
            node.AppendChild(failedNode);
            string failedWithDetails = string.Empty;
            int success = 0;
            int failed = 0;
            int totalrecs = 0;

            XmlDocument docSQLScripts = new XmlDocument();
            docSQLScripts.Load(currDir.FullName + "\\_AddonCfg_SQLScripts.xml");
            XmlNodeList nl = docSQLScripts.SelectNodes("//SQLScripts/SQLScript");

            Recordset rs = (Recordset)this.oCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            totalrecs = nl.Count;
            foreach (XmlNode scrNode in nl)
            {
                string sql = scrNode.InnerText;
                try
                {
                    // Any CDATA markers left in the text are stripped, so only the statement
                    // itself reaches DoQuery.
                    sql = sql.Replace("<![CDATA[", string.Empty);
                    sql = sql.Replace("]]>", string.Empty);
                    rs.DoQuery(sql);
                    success += 1;
                }
                catch (Exception sqlexec)
                {
                    failed += 1;
                    // The script text and the exception message are encoded so they can sit inside
                    // the hand-built Detail XML.
                    sql = HttpUtility.HtmlEncode(sql);
                    failedWithDetails += "<Detail>" + "<Script>" + sql + "</Script>" + "<FailureReason>" + HttpUtility.HtmlEncode(sqlexec.Message) + "</FailureReason>" + "</Detail>";
                }
            }

            totalRecsNode.InnerText = totalrecs.ToString();
            successNode.InnerText = success.ToString();
            failedNode.InnerText = failed.ToString();
            // Details is added only when at least one script failed.
            if (!string.IsNullOrEmpty(failedWithDetails))
            {
                XmlNode failedDetailsnN = tableResults.CreateElement("Details");
                node.AppendChild(failedDetailsnN);
                // Setting InnerXml parses the string, so the failure message is encoded before
                // it is added.
                failedDetailsnN.InnerXml = failedWithDetails;
            }

            Result = Result + tableResults.OuterXml;
        }

        //From MSDN: Valid XML characters are TAB, LF, CR, and all characters from the space character (0x20) and higher (excluding the noncharacters 0xFFFE and 0xFFFF). 

        private static string RemoveInvalidXmlChars(string text)
        {
            var validXmlChars = text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray();
            return new string(validXmlChars);
        }

    }
}
