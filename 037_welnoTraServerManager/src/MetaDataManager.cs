/*
 * Reads the newest metadata version for a module from an XML file under the Metadata folder beside
 * the executable, reads the installed version from a company's BRASANIX_APPS query, and reports an
 * update when the file version is strictly newer. One shared instance is reached through
 * InitializeManager. File reads are serialized by a lock and retried through WaitForReadOnFile,
 * whose wait and attempt count come from the exe's appSettings or fall back to 500 ms and 10
 * attempts. CreateFileWatcher lets a caller react to changes in that folder.
 */
using B1ServerEnabler.Config;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Util;
using log4net;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Configuration;
using welnoTra.LicenseAPI;
using welnoTra.BLL;

namespace welnoTra.ServerManager
{
    public class MetaDataManager
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static MetaDataManager dataManager;
        public static bool UpdateInProgress { get; set; }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static MetaDataManager InitializeManager()
        {
            if (dataManager == null)
            {
                dataManager = new MetaDataManager();
            }
            return dataManager;
        }

        /// <summary>
        /// Read once, when the single instance is constructed.
        /// </summary>
        EnablerConfig enablerConfig = B1EnablerConfigManager.EnablerConfig;

        private MetaDataManager()
        {
        }

        /// <summary>
        /// Serializes reads of the metadata file inside this process, since WaitForReadOnFile opens
        /// it with FileShare.None and a second concurrent open would fail and retry.
        /// </summary>
        private object aLock = new object();

        /// <summary>
        /// Returns 0.0 when the file is missing, the record is absent or the text does not parse,
        /// so a missing or broken file never reports an update: no parsed Version is less than 0.0.
        /// </summary>
        public Version LoadLatestMetaVersionFromFile(string moduleName)
        {

            // Module names containing these markers are folded to the shared folder and product
            // name, so a name that contains "V33.TM" reads the V33.TM file.
            if (moduleName.Contains("V33.TM"))
                moduleName = "V33.TM";
            else if (moduleName.Contains("zIC"))
                moduleName = "zIC";

            Version v = new Version();
            var metaFile = Path.GetDirectoryName(Application.ExecutablePath) + string.Format("\\\\Metadata\\{0}\\ConfigXML\\_AddonCfg_ConfigRecs.xml", moduleName);
            lock (aLock)
            {

                if (!File.Exists(metaFile))
                {
                    return v;
                }

                try
                {

                    using (var stream = WaitForReadOnFile(metaFile))
                    {
                        // Finds the Record that has a Field with name U_Product and value
                        // moduleName, then takes the value of its U_Version Field. If there is no
                        // match, SingleOrDefault yields null and .Attribute throws. More than one
                        // match also throws. The outer catch logs both cases.
                        var versionText = XDocument.Load(stream).Elements("ConfigRecs").Elements("ConfigTable").Elements("Record").Where(x => x.Elements("Field").Any(y => (string)y.Attribute("name") == "U_Product" && (string)y.Attribute("value") == moduleName)).Elements("Field").Where(x => (string)x.Attribute("name") == "U_Version").SingleOrDefault().Attribute("value").Value;

                        try
                        {
                            v = new Version(versionText);
                        }
                        catch (Exception)
                        {
                            log.WarnFormat("Unable to convert version {0} from file {1} to a number.", versionText, metaFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Error reading file {0}", metaFile), ex);
                }
                
            }
            return v;
        }


        private LicenseManager SetupLicenseManager(CompanyConnectionInfo cci)
        {
            // Throws before any license or database work when no company is configured, so every
            // update check fails fast in that case.
            if (enablerConfig.CompanyList.Count() <= 0)
            {
                log.Error("No companies configured, unable to check for metadata updates.");
                throw new MetaDataManagerException("No companies configured, unable to check for metadata updates.");
            }

            // The connection string comes from the first configured company, whichever company is
            // passed in.
            string _connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.License, enablerConfig.CompanyList[0]);

            
            LicenseManager licenseManager = new LicenseManager(_connectionString, false);
            return licenseManager;
        }

        public bool MetaUpdateAvialableForModule(CompanyConnectionInfo cci, string moduleName)
        {
            bool updateNeeded = false;

            var licenseManager = SetupLicenseManager(cci);
            // True only when the file version is strictly greater. For example, a database value
            // of 1.2 against a file value of 1.3 gives true, and equal versions give false.
            if (CurrentMetaDataVersion(moduleName, cci) < LoadLatestMetaVersionFromFile(moduleName))
            {
                updateNeeded = true;
            }


            return updateNeeded;
        }

        public bool MetaUpdateAvailable(CompanyConnectionInfo cci = null)
        {
            bool updateNeeded = false;

            var licenseManager = SetupLicenseManager(cci);
            // A null argument checks each configured company in turn.
            if (cci != null)
            {
                updateNeeded = CheckCompanyForUpdate(licenseManager, cci);
            }
            else{

                foreach (var comp in enablerConfig.CompanyList)
                {
                    updateNeeded = CheckCompanyForUpdate(licenseManager, comp);
                }
            }

            return updateNeeded;
        }

        public Version CurrentMetaDataVersion(string moduleName, CompanyConnectionInfo comp)
        {
            Version v = new Version();
            try
            {
                
                
                // SingleOrDefault throws if two rows share the same Code. That exception reaches
                // the outer catch and is rethrown unless its message mentions _APPS.
                var currentApp = QueryUtilities.GetDataTableFromQuery(QueryName.V33BrasanixAPPS, comp)
                                    .AsEnumerable()
                                    .SingleOrDefault(x => x.Field<string>("Code") == moduleName);

                if (currentApp == null)
                {
                    log.WarnFormat("Unable to find module {0} in @BRASANIX_APPS", moduleName);
                }
                else
                {
                    var version = currentApp.Field<string>("U_Version");
                    // "N/A" means no metadata has been installed. It maps to 0.0, so any file
                    // version above 0.0 counts as newer.
                    if (version == "N/A")
                    {
                        v = new Version();
                    }
                    else
                    {
                        try
                        {
                            v = new Version(version);
                        }
                        catch (Exception)
                        {
                            log.WarnFormat("Unable to convert current meta version from BRASANIX_APPS to a Version. The current version detected is {0} for {1}", version, currentApp);
                        }
                    }
                }


                return v;
            }
            catch (Exception ex)
            {
                // A message that mentions _APPS is taken to mean the table is not installed, and
                // 0.0 is returned instead of failing.
                if (ex.Message.Contains("_APPS"))
                {
                    log.Debug("@BRASANIX_APPS not installed");
                    return v;
                }
                throw ex;
            }

        }

        private bool CheckCompanyForUpdate(LicenseManager licenseManager, CompanyConnectionInfo comp)
        {
            try
            {
                bool updateNeeded = false;
                var addons = QueryUtilities.GetDataTableFromQuery(QueryName.V33BrasanixAPPS, comp);
                var products = licenseManager.GetInstalledModules();
                // A row counts when its U_Product matches an installed module's name and its
                // version, looked up by Code, is below the file version for that module name. Each
                // candidate row runs another query and another file read.
                if (addons.AsEnumerable().Where(i => products.Any(m => m.Name == i.Field<string>("U_Product") && this.CurrentMetaDataVersion(i.Field<string>("Code"), comp) < this.LoadLatestMetaVersionFromFile(m.Name))).Count() > 0)
                {
                    updateNeeded = true;
                    log.Debug("Metadata update availlable for company " + comp.Name);
                }
                return updateNeeded;

            }
            catch(DirectoryNotFoundException ex)
            {
                log.Debug("Directory not found while checking for update.", ex);
                return false;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("_APPS"))
                {
                    log.Debug("@BRASANIX_APPS not installed");
                    return false;
                }
                throw ex;
            }
        }



        private void myWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            string fileEvent = e.FullPath;
        }

        public void CreateFileWatcher(System.IO.FileSystemEventHandler callBack)
        {
            FileSystemWatcher myWatcher;


            // Watches every subfolder of Metadata beside the executable. The watcher is not
            // stored, so it may be collected, and then it stops raising events.
            myWatcher = new System.IO.FileSystemWatcher(Path.GetDirectoryName(Application.ExecutablePath) + "\\Metadata\\");
            myWatcher.IncludeSubdirectories = true;
            myWatcher.EnableRaisingEvents = true;

            // Only Changed events are forwarded. Files that are created, deleted or renamed do not
            // reach the callback.
            myWatcher.Changed += new System.IO.FileSystemEventHandler(callBack.Invoke);

        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it. LoadLatestMetaVersionFromFile
        /// does this with using.
        /// </summary>
        private FileStream WaitForReadOnFile(string file)
        {
            // Settings are read from the exe config on every call, so edits take effect on the
            // next read.
            var settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;

            int waitTime = GetDefaultIntegerValues(settings, SettingOptions.MetaFileReadWait);
            int attemptCount = GetDefaultIntegerValues(settings, SettingOptions.MetaFileReadAttempts);

            FileStream fs = null;


            int count = 0;
            while (true)
            {
                count++;
                try
                {
                    // FileShare.None makes the open fail while any other handle is open on the
                    // file, which is used here to wait until a writer has finished.
                    fs = new FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None, 100);
                    // Reading one byte confirms the file is readable. Resetting Position lets
                    // XDocument.Load start at the beginning.
                    fs.ReadByte();
                    fs.Position = 0;
                    break;
                }
                catch (Exception ex)
                {
                    log.DebugFormat("WaitForFile {0} failed to get an exclusive lock: {1}", file, ex.ToString());

                    // count is incremented before each try. With the default 10 attempts, tries 1
                    // to 10 fail and sleep, and the 11th failure throws. That is 11 opens and ten
                    // 500 ms waits, about 5 seconds.
                    if (count > attemptCount)
                    {
                        log.WarnFormat("WaitForFile {0} giving up after 10 tries", file, ex);
                        throw new Exception(String.Format("Unable to open file {0}", file));
                    }
                    System.Threading.Thread.Sleep(waitTime);
                }
            }
            log.DebugFormat("WaitForFile {0} returning true after {1} tries", file, count);
            return fs;
        }







        /// <summary>
        /// A missing key or a value that does not convert falls back to a built-in default. For
        /// example, "abc" raises FormatException and "3000000000" raises OverflowException, and
        /// both return the default.
        /// </summary>
        private int GetDefaultIntegerValues(KeyValueConfigurationCollection settings, SettingOptions setting)
        {

            var settingElement = settings[setting.ToString()];
            var settingValue = settingElement == null ? null : settingElement.Value;

            if (settingValue != null)
            {
                try
                {
                    return Convert.ToInt32(settingValue);
                }
                catch (OverflowException)
                {
                    log.WarnFormat("The {0} value {1} is outside the range of the Int32 type.", settingValue.GetType().Name, settingValue);
                }
                catch (FormatException)
                {
                    log.WarnFormat("The {0} value {1} is not in a recognizable format.", settingValue.GetType().Name, settingValue);
                }
                catch (InvalidCastException)
                {
                    log.WarnFormat("No conversion to an Int32 exists for the {0} value {1}.", settingValue.GetType().Name, settingValue);
                }
            }
            log.WarnFormat("Setting {0} not found or could not be converted, using default values", setting);
            if (setting == SettingOptions.MetaFileReadWait)
            {
                return 500;
            }
            if (setting == SettingOptions.MetaFileReadAttempts)
            {
                return 10;
            }
            // Only the wait and attempt settings have defaults. Any other option with no usable
            // value throws.
            log.ErrorFormat("setting option {0} not supported.", setting);
            throw new Exception(String.Format("Setting option {0} not supported.", setting));
        }


    }
}
