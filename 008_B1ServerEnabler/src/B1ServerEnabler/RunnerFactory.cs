using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Reflection;
using log4net;
using B1ServerEnabler.Config;
using B1ServerEnabler.Processor;
using B1ServerEnabler.Util;
using welnoTra.LicenseAPI;

namespace B1ServerEnabler
{
    /// <summary>
    /// Hands out connections and helpers for one configured company. The connected DI company
    /// objects are kept in a static map shared by every instance, so a connection opened through
    /// one factory is reused by the others with the same company name and language.
    /// </summary>
    public class RunnerFactory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region b1_connector constants
        private const string DEFAULT_LANGUAGE = "en-us";
        private const string BASE_CONNECTION_STRING = @"Data Source={0};Initial Catalog={1};User Id={2};Password={3};";
        private static string b1_Server = string.Empty;
        private static string b1_CompanyDB = string.Empty;
        private static string b1_UserName = string.Empty;
        private static string b1_Password = string.Empty;
        private static string b1_DbUserName = string.Empty;
        private static string b1_DbPassword = string.Empty;
        private static string b1_LicenseServer = string.Empty;
        private static string b1_ConnectionString = string.Empty;
        private static bool isConfigured = false;

        #endregion

        private SAPbobsCOM.Company m_SboCompany;
        /// <summary>
        /// Keyed by company name plus ":" plus language, for example "Main:en-us". A null language
        /// and an empty language both give "Main:", so they share one entry.
        /// </summary>
        private static readonly Dictionary<string, SAPbobsCOM.Company> companyMap = new Dictionary<string, SAPbobsCOM.Company>();
        private static readonly object lockObject = new object();
        private string company;

        /// <summary>
        /// With no company name, CurrentCompanyConnectionInfo falls back to the first company in
        /// the configuration.
        /// </summary>
        public RunnerFactory()
        {
        }

        /// <summary>
        /// Instantiate a Runner factory representing a given company DB.
        /// The version a which relies on the API_CONFIGURATION.xml
        /// config to represent multiple DB servers using a single API installation.
        /// </summary>
        /// <param name="company">Company key to be defined in the XML config file under APPLICATION_PATH/SETTINGS/API_CONFIGURATION.xml</param>
        public RunnerFactory(string company)
        {
            this.company = company;
        }

        /// <summary>
        /// Instantiate a new ObjectRunner based on the data in the 
        /// B1ConnectorConfiguration.config Configuration file.
        /// </summary>
        /// <returns>The Object Runner built from the configuration information. </returns>
        [Obsolete("Call GetObjectRunner(string)")]
        public ObjectRunner GetObjectRunner()
        {
            // An empty language gives the cache key "name:", the same entry that GetCompany() and
            // GetCompany(null) use.
            m_SboCompany = GetCompany(""); // Initialize the company object with an empty language.
            ObjectRunner toReturn = new ObjectRunner(m_SboCompany);
            toReturn.CCI = this.CurrentCompanyConnectionInfo;
            return toReturn;
        }


        /// <summary>
        /// Instantiate a new ObjectRunner based on the data in the 
        /// B1ConnectorConfiguration.config Configuration file.
        /// </summary>
        /// <param name="language">The language to be used for the operations of the runner.</param>
        /// <returns>The Object Runner built from the configuration information. </returns>
        public ObjectRunner GetObjectRunner(string language)
        {
            m_SboCompany = GetCompany(language);
            ObjectRunner toReturn = new ObjectRunner(language, m_SboCompany);
            toReturn.CCI = this.CurrentCompanyConnectionInfo;
            return toReturn;
        }

        public MessageRunner GetMessageRunner(string language)
        {
            m_SboCompany = GetCompany(language);
            return new MessageRunner(language, m_SboCompany);
        }

        /// <summary>
        /// Removes the company object for the current company from the cache
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public bool RemoveCompanyFromCache(string language = null)
        {
            // The key is built before GetCompany runs. If nothing was cached under it, GetCompany
            // connects a new object only for it to be released, and Remove then returns true.
            string key = GenerateCompanyCacheKey(CurrentCompanyConnectionInfo, language);
            SAPbobsCOM.Company toDestroy = this.GetCompany(language);
            // Every other holder of this cached object, including runners made earlier, keeps a
            // reference to a released COM object once this call returns.
            DistroyCompanyObject(toDestroy);
            lock (lockObject)
            {
                return companyMap.Remove(key);
            }
        }

        private void DistroyCompanyObject(SAPbobsCOM.Company companyObject)
        {
            if (companyObject.Connected)
            {
                companyObject.Disconnect();
            }
            // Releases the runtime wrapper at once instead of waiting for finalization. Setting
            // the parameter to null afterwards has no effect on the caller's variable.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(companyObject);
            companyObject = null;
        }

        public SAPbobsCOM.Company GetCompany()
        {
            return GetCompany(null);
        }

        /// <summary>
        /// Configures and returns a SAP Company object based
        /// on the paramaters set for the current RunnerFactory instance.
        /// </summary>
        /// <param name="lang">Language to use when connecting to the SAP company object.</param>
        /// <returns>Instance of configured SAP Company DI Object.</returns>
        public SAPbobsCOM.Company GetCompany(string lang)
        {
            CompanyConnectionInfo cci = this.CurrentCompanyConnectionInfo;
            string cacheKey = GenerateCompanyCacheKey(cci, lang);

            // Every read and write of the map runs under the lock. The check inside the lock stops
            // two threads that both missed from connecting twice and then failing on Add with a
            // duplicate key.
            lock (lockObject)
            {
            if (!companyMap.ContainsKey(cacheKey))
            {
                lock (lockObject)
                {
                    if (!companyMap.ContainsKey(cacheKey))
                    {
                        SAPbobsCOM.Company sboCompany = new SAPbobsCOM.Company();
                        sboCompany.Server = cci.Server;
                        sboCompany.CompanyDB = cci.CompanyDb;
                        sboCompany.UserName = cci.B1UserName;
                        sboCompany.Password = cci.B1Password;
                        sboCompany.UseTrusted = false;
                        sboCompany.DbUserName = cci.DbUserName;
                        sboCompany.DbPassword = cci.DbPassword;
                        sboCompany.language = SAPbobsCOM.BoSuppLangs.ln_English;
                        sboCompany.LicenseServer = cci.LicenseServer;
                        // The database type must be set before Connect. For SQL Server this opens
                        // a separate SQL query to read the server version.
                        this.ConfigureDatabaseType(sboCompany);

                        // Connect returns 0 on success. On failure the error is read before the
                        // object is released, because GetLastError needs the live object, and
                        // nothing is cached, so the next call tries again.
                        if (sboCompany.Connect() != 0)
                        {
                            int errCode = 0;
                            string errMsg = string.Empty;
                            sboCompany.GetLastError(out errCode, out errMsg);
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(sboCompany);
                            throw new Exception("Exception GetCompany():" + errCode.ToString() + " - " + errMsg);
                        }

                        // Set only after a successful connect, so every cached object exports
                        // nodes as properties.
                        sboCompany.XmlExportType = SAPbobsCOM.BoXmlExportTypes.xet_NodesAsProperties;
                        companyMap.Add(cacheKey, sboCompany);
                    }
                }
            }
            return companyMap[cacheKey];
            }
        }

        private string GenerateCompanyCacheKey(CompanyConnectionInfo cci, string lang)
        {
            // A company name containing ":" can produce the same key as a different name and
            // language pair.
            return cci.Name + ":" + lang;
        }

        /// <summary>
        /// Attempts to determine the current database server version and 
        /// sets the company db server type accordingly. If it can not determine the 
        /// server version it will assume the db server is either SQLServer2005 or
        /// HANA (based on the API_CONFIGURATION.XML settings).
        /// </summary>
        /// <param name="company">SAP Company DI object</param>
        public void ConfigureDatabaseType(SAPbobsCOM.Company company)
        { 
            try
            {
                if(this.CurrentCompanyConnectionInfo.IsHana)
                {
                    company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_HANADB;
                    return;
                }

                IQueryRunner queryRunner = GetQueryRunner(DEFAULT_LANGUAGE);
                // get the version major from the server version 
                NameValueCollection NVC = new NameValueCollection();
                object result = queryRunner.RunSQLQueryScalar(@"SELECT SERVERPROPERTY('ProductVersion')", NVC);
                // Takes the digits before the first dot of ProductVersion, for example
                // "13.0.5026.0" gives 13. A value with no dot makes Substring throw, which lands
                // in the outer catch and selects 2005.
                int majorVersion = Convert.ToInt32(result.ToString().Substring(0, result.ToString().IndexOf(".")));

                #region UPDATE   
                try
                {
                    //Sets the server type to the appropriate server type enum based on 
                    //the value of the result as parsed by the string.IndexOf(".") underneath.
                    switch (majorVersion)
                    {
                        // SQL Server 2019 must be treated differently because the compiler will not let us use the enum type 
                        // without updating the SAP DI API  (The enum value does not exist in 9.2 PL08)
                        case (15):
                            try
                            {
                                // Parsed by name because the enum member may not exist in the
                                // installed DI API. If it is missing, the error is logged and
                                // DbServerType is left as it was.
                                company.DbServerType = (SAPbobsCOM.BoDataServerTypes)Enum.Parse(typeof(SAPbobsCOM.BoDataServerTypes), "dst_MSSQL2019");
                            }
                            catch (Exception e)
                            {
                               
                                string errorString = string.Format("SQL Server 2019 is not supported for this version of B1WebAPI. An exception occured parsing BoDataServerTypes enum: {0}", e.Message);
                                log.Error(errorString);
                            }
                            break;
                        case (14):
                            company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2017;
                            break;
                        case (13):
                            company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016;
                            break;
                        case (11):
                            company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012;
                            break;
                        case (12):
                            company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2014;
                            break;
                    }
                }
                catch (Exception e)
                {

                }

                //Did not pass select case.  If version is 2008.
                if (majorVersion != 11 && majorVersion != 12 && majorVersion != 13 && majorVersion != 14 && majorVersion != 15)
                {

                    if (majorVersion == 10)
                    {
                        company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008;
                    }
                    else //Default to 2005 if we are not already specified as using a later version of MSSQL.
                    {
                        company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2005;
                    }
                }
                #endregion UPDATE   
            }
            catch (Exception ex)
            {
                // don't report the error, fall back to SQL Server 2005
                company.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2005;
            }
            finally
            { }
        }

        /// <summary>
        /// Instantiate a new PushProcessor based on the data in the 
        /// B1ConnectorConfiguration.config Configuration file.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public PushProcessor GetPushProcessor(string language = DEFAULT_LANGUAGE)
        {
            IQueryRunner queryRunner = GetQueryRunner(language);
            return new PushProcessor(language, queryRunner);
        }

        public IQueryRunner GetQueryRunner()
        {
            return GetQueryRunner(DEFAULT_LANGUAGE);
        }

        /// <summary>
        /// A new runner is built on every call and nothing is cached. Which runner is used depends
        /// only on the IsHana flag of the configuration.
        /// </summary>
        public IQueryRunner GetQueryRunner(string language)
        {
            IQueryRunner queryRunner;
            if (this.CurrentCompanyConnectionInfo.IsHana)
            {
                queryRunner = new HanaQueryRunner(this.CurrentCompanyConnectionInfo, language);
            }
            else
            {
                queryRunner = new QueryRunner(this.CurrentCompanyConnectionInfo, language);
            }

            return queryRunner;
        }

        public LicenseManager GetLicenseManager(string language)
        {
            var enablerConfig = B1EnablerConfigManager.EnablerConfig;
            CompanyConnectionInfo cci = this.CurrentCompanyConnectionInfo;

            // The enablerConfig local is not used. The connection string comes from the company
            // info alone, and the language argument is ignored.
            return new LicenseManager(ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.LICENCE, cci), true);
        }

        public B1WebUserManager GetB1WebUserManager()
        {
            return GetB1WebUserManager(DEFAULT_LANGUAGE, false);
        }

        /// <summary>
        /// The hana argument is not used; the query runner type follows the company configuration.
        /// </summary>
        public B1WebUserManager GetB1WebUserManager(string language, bool hana)
        {
            IQueryRunner queryRunner = this.GetQueryRunner(language);
            // This also replaces m_SboCompany with the cached connection for this language,
            // connecting it if needed.
            ObjectRunner objectRunner = this.GetObjectRunner(language);
            LicenseManager licenseManager = this.GetLicenseManager(language);

            return new B1WebUserManager(language, queryRunner, objectRunner, licenseManager, this.CurrentCompanyConnectionInfo);
        }

        /// <summary>
        /// Looked up again from configuration on every read. Names are matched ignoring case and
        /// the last match wins. An unknown name returns null, which later causes a
        /// NullReferenceException in the callers.
        /// </summary>
        public CompanyConnectionInfo CurrentCompanyConnectionInfo
        {
            get
            {
                var enablerConfig = B1EnablerConfigManager.EnablerConfig;
                CompanyConnectionInfo returnCCI = null;
                if (string.IsNullOrEmpty(company))
                {
                    returnCCI = enablerConfig.CompanyList[0];
                }
                else
                {
                    foreach (CompanyConnectionInfo cci in enablerConfig.CompanyList)
                    {
                        if (cci.Name.Equals(company, StringComparison.CurrentCultureIgnoreCase))
                        {
                            returnCCI = cci;
                        }
                    }
                }

                return returnCCI;
            }
        }

        public string GenerateConnectionString()
        {
            CompanyConnectionInfo cci = this.CurrentCompanyConnectionInfo;

            return ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.ZED, cci);
        }

        /// <summary>
        /// Builds the same connection as GetCompany but never caches it, so each call opens a new
        /// connection. The caller owns it and must disconnect and release it.
        /// </summary>
        public SAPbobsCOM.Company GetWorkFlowCompany(string lang)
        {
            CompanyConnectionInfo cci = this.CurrentCompanyConnectionInfo;
            SAPbobsCOM.Company sboCompany = new SAPbobsCOM.Company();
            sboCompany.Server = cci.Server;
            sboCompany.CompanyDB = cci.CompanyDb;
            sboCompany.UserName = cci.B1UserName;
            sboCompany.Password = cci.B1Password;
            sboCompany.UseTrusted = false;
            sboCompany.DbUserName = cci.DbUserName;
            sboCompany.DbPassword = cci.DbPassword;
            sboCompany.language = SAPbobsCOM.BoSuppLangs.ln_English;
            sboCompany.LicenseServer = cci.LicenseServer;
            this.ConfigureDatabaseType(sboCompany);

            if (sboCompany.Connect() != 0)
            {
                int errCode = 0;
                string errMsg = string.Empty;
                sboCompany.GetLastError(out errCode, out errMsg);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sboCompany);
                throw new Exception("Exception GetCompany():" + errCode.ToString() + " - " + errMsg);
            }

            sboCompany.XmlExportType = SAPbobsCOM.BoXmlExportTypes.xet_NodesAsProperties;
            return sboCompany;
        }
    }

}
