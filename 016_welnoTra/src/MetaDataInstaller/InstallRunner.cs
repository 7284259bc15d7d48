/*
 * Installs add-on metadata and SQL objects into an SAP Business One company from folders of XML
 * configuration files. Install walks the ConfigXML directory under FolderLocation, taking each
 * subfolder in sorted order, or the base directory itself when it has no subfolders. Each one goes
 * first to Configure, which loads the optional _AddonCfg_*.xml files into a V33_AddonConfig and
 * installs tables, fields, objects, query categories, queries and configuration records through
 * the DI company. It then goes to ExecSQLScripts, which runs that folder's SQL script list, with
 * extra drop and sequence handling on HANA. OCompany, CurrentCompanyConnectionInfo and the flags
 * are read without checks, so they must be set before Install or MergeTransactionProcedure is
 * called.
 */
namespace MetaDataInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml;

    using B1ServerEnabler;
    using B1ServerEnabler.Config;
    using B1ServerEnabler.Util;

    using SAPbobsCOM;

    using SBOAddonConfig;

    using welnoTra.ServerManager.TransactionMerger;

    using Company = SAPbobsCOM.Company;

    public class InstallRunner
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string CONNECTION_TABLE = "ZEDS_CONNECTIONS";

        public const string CONFIG_TABLE = "ZEDS_CONFIG";

        public const string CONNECT_FIELD = "CONNSTR";

        public const string LIC_CONNECT_FIELD = "LICCONNSTR";

        public const string COMP_CONNECT_FIELD = "COMPCONNSTR";

        public const string VALUE_COLUMN = "U_Z_Value";

        public const string TRUSTED_COLUMN = "U_Z_Trusted";

        /// <summary>
        /// An empty value makes Install fall back to the process's current directory. When queries
        /// are overwritten, this value is also the overwrite directory passed to V33_AddonConfig.
        /// </summary>
        private string folderLocation = string.Empty;

        /// <summary>
        /// Copied onto every V33_AddonConfig as InstalledVersion.
        /// </summary>
        private string currentVersion = string.Empty;

        /// <summary>
        /// The same company instance is handed to every V33_AddonConfig, and it supplies the
        /// recordset that runs the non-SqlClient SQL scripts.
        /// </summary>
        private Company oCompany;

        /// <summary>
        /// Set on each Install call and read by Configure to choose the overwrite directory.
        /// </summary>
        private bool overWriteQueries;

        /// <summary>
        /// When true, Configure also installs sample records and passes the flag to
        /// InstallCustomQueries.
        /// </summary>
        private bool runSampleData;

        /// <summary>
        /// Rebuilt for every processed folder, so only the last folder's instance remains
        /// afterwards.
        /// </summary>
        private V33_AddonConfig addonConfig;

        public bool RunSampleData
        {
            get
            {
                return this.runSampleData;
            }

            set
            {
                this.runSampleData = value;
            }
        }

        public Company OCompany
        {
            get
            {
                return this.oCompany;
            }

            set
            {
                this.oCompany = value;
            }
        }

        public string FolderLocation
        {
            get
            {
                return this.folderLocation;
            }

            set
            {
                this.folderLocation = value;
            }
        }

        public string CurrentVersion
        {
            get
            {
                return this.currentVersion;
            }

            set
            {
                this.currentVersion = value;
            }
        }

        public string Password { get; set; }

        /// <summary>
        /// Used by Install, Configure, ExecSQLScripts and MergeTransactionProcedure without a null
        /// check. IsHana selects the HANA file variants, and Name selects the object runner.
        /// </summary>
        public CompanyConnectionInfo CurrentCompanyConnectionInfo { private get; set; }

        public string LicConnectionString { private get; set; }

        public string CompConnectionString { private get; set; }

        /// <summary>
        /// overWrite is stored for Configure. An exception from any folder stops the loop, so later
        /// folders and the connection string step are not reached.
        /// </summary>
        public void Install(bool overWrite)
        {
            this.overWriteQueries = overWrite;
            this.folderLocation = this.folderLocation != string.Empty ? this.folderLocation : Environment.CurrentDirectory;
            // Directory.GetDirectories throws DirectoryNotFoundException if this ConfigXML
            // directory does not exist.
            var baseConfigDir = new DirectoryInfo(this.folderLocation + "\\ConfigXML\\");

            // Sorted by full path with the default string comparison, so folder names set the
            // install order. For example, "01_Base" runs before "02_Ext", but "10" sorts before
            // "2".
            List<string> folders = Directory.GetDirectories(baseConfigDir.FullName).OrderBy(x => x).ToList();

            // With no subfolders, the base directory itself is the single configuration set.
            // Configure returns true or throws, so its scripts always run after a successful
            // Configure.
            if (folders.Count <= 0)
            {
                if (this.Configure(baseConfigDir))
                {
                    this.ExecSQLScripts(baseConfigDir);
                }
            }
            else if (folders.Count > 0)
            {
                // Each folder's metadata and scripts are completed before the next folder starts,
                // so a later folder can rely on objects created by an earlier one.
                foreach (string folder in folders)
                {
                    var configDir = new DirectoryInfo(folder);

                    if (configDir.Exists && this.Configure(configDir))
                    {
                        this.ExecSQLScripts(configDir);
                    }
                }
            }

            // Runs once, after all folders. A failure here is only logged, so Install still
            // returns normally.
            ObjectRunner runner = new RunnerFactory(CurrentCompanyConnectionInfo.Name).GetObjectRunner();

            try
            {
                runner.AddConnectionStringsToZedsConnections(this.oCompany, CurrentCompanyConnectionInfo);
            }
            catch (Exception ex)
            {
                log.Error("Unable to add connection strings to @ZEDS_CONNECTIONS", ex);
            }

            // read all config files
            // then build SP and SQL scripts to do their magic
        }

        public void MergeTransactionProcedure()
        {
            // The merger reads SBO_SP_PostTransactionNotice from the database while it is being
            // constructed, so this throws if the procedure is absent. DoMerge throws
            // TransactionMergerException when the code cannot be merged automatically.
            TransactionMergerFactory.getTransactionMerger(CurrentCompanyConnectionInfo).DoMerge();
        }

        /// <summary>
        /// Every file is optional: a missing one leaves an empty XmlDocument for V33_AddonConfig.
        /// The method returns true on success and otherwise throws, so callers never see false.
        /// </summary>
        private bool Configure(DirectoryInfo currDir)
        {
            log.Debug("Loading XML configuration files for " + currDir);

            var udtDoc = new XmlDocument();

            if (File.Exists(currDir.FullName + "\\_AddonCfg_UDT.xml"))
            {
                udtDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_UDT.xml"));
            }

            var udfDoc = new XmlDocument();
            if (File.Exists(currDir.FullName + "\\_AddonCfg_UDF.xml"))
            {
                udfDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_UDF.xml"));
            }

            var udoDoc = new XmlDocument();
            if (File.Exists(currDir.FullName + "\\_AddonCfg_UDO.xml"))
            {
                udoDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_UDO.xml"));
            }

            var qcDoc = new XmlDocument();
            if (File.Exists(currDir.FullName + "\\_AddonCfg_CustomQryCats.xml"))
            {
                qcDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_CustomQryCats.xml"));
            }

            // On HANA only the _HANA variant is read. If it is absent, custom queries get an empty
            // document, with no fallback to the plain file.
            var cqDoc = new XmlDocument();

            // New with multiDb suppor
            if (!CurrentCompanyConnectionInfo.IsHana)
            {
                if (File.Exists(currDir.FullName + "\\_AddonCfg_CustomQueries.xml"))
                {
                    cqDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_CustomQueries.xml"));
                }
            }
            else
            {
                // HANA connection desired, use alternate configuration XML file if existent
                if (File.Exists(currDir.FullName + "\\_AddonCfg_CustomQueries_HANA.xml"))
                {
                    cqDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_CustomQueries_HANA.xml"));
                }
            }

            var ucDoc = new XmlDocument();

            // new with multiDb suppotr
            if (File.Exists(currDir.FullName + "\\_AddonCfg_ConfigRecs.xml"))
            {
                ucDoc.Load(new StreamReader(currDir.FullName + "\\_AddonCfg_ConfigRecs.xml"));
            }

            // An empty string means the overwrite directory is not used.
            string overWriteDir = this.overWriteQueries ? this.folderLocation : string.Empty;
            this.addonConfig = new V33_AddonConfig(udfDoc, udtDoc, udoDoc, ucDoc, cqDoc, qcDoc, this.oCompany, overWriteDir);
            this.addonConfig.InstalledVersion = this.currentVersion;

            // The same msg is passed by ref to every install step, so each exception text carries
            // whatever the failing step wrote into it.
            string msg = string.Empty;

            // The steps run in a fixed order. The first one that reports false throws, which skips
            // the remaining steps of this folder and, through Install, all later folders.
            log.Debug("Installing user tables");
            if (!this.addonConfig.InstallUserTables(ref msg))
            {
                throw new Exception("Error adding user tables: " + msg);
            }

            log.Debug("Installing user defined fields");
            if (!this.addonConfig.InstallUserFields(ref msg))
            {
                throw new Exception("Error adding user fields: " + msg);
            }

            log.Debug("Installing user defined objects");
            if (!this.addonConfig.InstallUserObjects(ref msg))
            {
                throw new Exception("Error adding user defined objects: " + msg);
            }

            log.Debug("Installing custom query categories");
            if (!this.addonConfig.InstallCustomQryCats(ref msg))
            {
                throw new Exception("Error adding query categories: " + msg);
            }

            log.Debug("Installing custom queries");
            if (!this.addonConfig.InstallCustomQueries(ref msg, this.runSampleData))
            {
                throw new Exception("Error adding custom queries: " + msg);
            }

            log.Debug("Installing configuration records");
            if (!this.addonConfig.InstallConfigRecs(ref msg))
            {
                throw new Exception("Error adding configuration records: " + msg);
            }

            // The sample file is loaded without an existence check, so with RunSampleData set
            // every processed folder needs _AddonCfg_SampleRecs.xml. XmlDocument.Load throws on a
            // missing file.
            if (this.runSampleData)
            {
                var sampleRecsDoc = new XmlDocument();
                sampleRecsDoc.Load(currDir.FullName + "\\_AddonCfg_SampleRecs.xml");

                log.Debug("Installing sample records");
                if (!this.addonConfig.InstallConfigRecs(ref msg, sampleRecsDoc))
                {
                    throw new Exception("Error adding sample records: " + msg);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the SQLScript nodes of a folder's script file in document order. HANA scripts get
        /// attribute-driven handling: they may be routed to a SqlClient connection, have an object
        /// dropped first, be created only when a sequence is absent, or be drop-only via
        /// removeOnly.
        /// </summary>
        private void ExecSQLScripts(DirectoryInfo currDir)
        {
            var sqlRecsDoc = new XmlDocument();

            // new with multiDb support
            if (!CurrentCompanyConnectionInfo.IsHana)
            {
                if (File.Exists(currDir.FullName + "\\_AddonCfg_SQLScripts.xml"))
                {
                    sqlRecsDoc.Load(currDir.FullName + "\\_AddonCfg_SQLScripts.xml");
                }
            }
            else
            {
                if (File.Exists(currDir.FullName + "\\_AddonCfg_SQLScripts_HANA.xml"))
                {
                    sqlRecsDoc.Load(currDir.FullName + "\\_AddonCfg_SQLScripts_HANA.xml");
                }
            }

            // If neither file was loaded, OuterXml is empty, so no recordset is created and
            // nothing runs.
            if (!string.IsNullOrWhiteSpace(sqlRecsDoc.OuterXml))
            {
                XmlNodeList scripts = sqlRecsDoc.SelectNodes("//SQLScripts/SQLScript");
                Recordset oRecordSet = (Recordset)oCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                try
                {
                    foreach (XmlNode script in scripts)
                    {
                        string sqlCommand = script.InnerText;
                        // A non-empty installOnDb sends the script through a SqlClient connection
                        // built from that attribute value. The continue below skips the DI drop,
                        // sequence and removeOnly handling, so removeOnly is not consulted on this
                        // path.
                        if (CurrentCompanyConnectionInfo.IsHana && script.Attributes["installOnDb"] != null && !string.IsNullOrEmpty(script.Attributes["installOnDb"].Value))
                        {
                            // we need to execute on offline connection. all others are executed by DI and we cannot issue create procedure in transaction 
                            using (SqlConnection sqlConnection = new SqlConnection(ConnectionStringUtil.BuildConnectionString(script.Attributes["installOnDb"].Value, this.CurrentCompanyConnectionInfo)))
                            {
                                sqlConnection.Open();
                                #region Drop procedure if existing

                                if (script.Attributes["procedureName"] != null && !string.IsNullOrEmpty(script.Attributes["procedureName"].Value))
                                {
                                    string procName = script.Attributes["procedureName"].Value.Trim();
                                    // "]" is doubled for the bracketed identifier, and then "'" is
                                    // doubled for the N'...' literal inside OBJECT_ID. For
                                    // example, a]b'c becomes [a]]b'c] as the identifier and
                                    // N'[dbo].[a]]b''c]' as the literal.
                                    string quotedProcName = procName.Replace("]", "]]");

                                    SqlCommand procCommand = sqlConnection.CreateCommand();
                                    procCommand.CommandText = string.Format("IF OBJECT_ID(N'[dbo].[{0}]', N'P') IS NOT NULL DROP PROCEDURE[dbo].[{1}];", quotedProcName.Replace("'", "''"), quotedProcName);
                                    procCommand.ExecuteNonQuery();
                                }
                                #endregion

                                SqlCommand command = sqlConnection.CreateCommand();
                                command.CommandText = sqlCommand;
                                command.ExecuteNonQuery();
                                continue;
                            }
                        }

                        #region Drop procedure on Hana

                        // Only the first non-empty attribute of procedureName, functionName and
                        // typeName triggers a drop. Drop errors are logged and ignored because the
                        // object may not exist yet on a first install. Embedded double quotes are
                        // doubled inside the quoted identifier.
                        if (CurrentCompanyConnectionInfo.IsHana && script.Attributes["procedureName"] != null && !string.IsNullOrEmpty(script.Attributes["procedureName"].Value))
                        {
                            string procName = script.Attributes["procedureName"].Value.Trim();
                            try
                            {
                                log.Debug("Dropping procedure " + procName);
                                oRecordSet.DoQuery("DROP PROCEDURE \"" + procName.Replace("\"", "\"\"") + "\"");
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error dropping procedure, this may be expected if it doesn't exist: " + ex.StackTrace);
                            }
                        }
                        else if (CurrentCompanyConnectionInfo.IsHana && script.Attributes["functionName"] != null && !string.IsNullOrEmpty(script.Attributes["functionName"].Value))
                        {
                            string functionName = script.Attributes["functionName"].Value.Trim();
                            try
                            {
                                log.Debug("Dropping function " + functionName);
                                oRecordSet.DoQuery("DROP FUNCTION \"" + functionName.Replace("\"", "\"\"") + "\"");
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error dropping function, this may be expected if it doesn't exist: " + ex.StackTrace);
                            }
                        }
                        else if (CurrentCompanyConnectionInfo.IsHana && script.Attributes["typeName"] != null && !string.IsNullOrEmpty(script.Attributes["typeName"].Value))
                        {
                            string typeName = script.Attributes["typeName"].Value.Trim();
                            try
                            {
                                log.Debug("Dropping type " + typeName);
                                oRecordSet.DoQuery("DROP TYPE \"" + typeName.Replace("\"", "\"\"") + "\"");
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error dropping type, this may be expected if it doesn't exist: " + ex.StackTrace);
                            }
                        }
                        #endregion
                        #region Check sequence exists

                        // A sequence is not dropped; its script runs only when no sequence with
                        // that name, matched case-insensitively, exists in the current schema.
                        // Both outcomes, and any error, continue to the next script, so the
                        // removeOnly check is never reached for sequence scripts.
                        if (CurrentCompanyConnectionInfo.IsHana && script.Attributes["sequenceName"] != null && !string.IsNullOrEmpty(script.Attributes["sequenceName"].Value))
                        {
                            string sequenceName = script.Attributes["sequenceName"].Value.Trim();
                            try
                            {
                                log.Debug("Check existence of Sequence " + sequenceName);
                                oRecordSet.DoQuery(string.Format(
                                    "select COUNT(*) as \"RecFound\" from SEQUENCES where UPPER(\"SEQUENCE_NAME\") = UPPER('{0}') and \"SCHEMA_NAME\" = CURRENT_SCHEMA;", sequenceName.Replace("'", "''")));

                                // An empty result is treated the same as a count of "0".
                                if (oRecordSet.RecordCount == 0 || oRecordSet.Fields.Item("RecFound").Value.ToString().Trim() == "0")
                                {
                                    log.Debug("Sequence doesn't exists, creating " + sequenceName);
                                    oRecordSet.DoQuery(sqlCommand);
                                }
                                else
                                {
                                    log.Debug("Sequence already exists. Skipping " + sequenceName);
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error checking sequence: " + ex.StackTrace);
                                continue;
                            }

                            continue;
                        }
                        #endregion

                        // removeOnly="YES", in any letter case, suppresses the script body. On
                        // HANA the drop above has already run, so the object is removed and not
                        // recreated; elsewhere such a script does nothing.
                        if (!(script.Attributes["removeOnly"] != null && script.Attributes["removeOnly"].Value.ToUpper() == "YES"))
                        {
                            log.Debug("Executing sql script" + sqlRecsDoc.BaseURI);
                            oRecordSet.DoQuery(sqlCommand);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The COM recordset is released whether the scripts succeed or throw.
                    Marshal.ReleaseComObject(oRecordSet);
                    oRecordSet = null;
                }
            }
        }
    }
}
