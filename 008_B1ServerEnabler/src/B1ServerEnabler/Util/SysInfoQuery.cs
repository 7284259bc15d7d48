/*
 * Collects system information for one configured company connection into a SysInfo object, which
 * can also be returned as XML. GetSysInfo fills it in a fixed order: values from the company's
 * config, version and machine details from the common database, license details from the company
 * database, license assignments from the license database, and finally this assembly's version.
 * Each database step builds its own connection string through ConnectionStringUtil, runs named
 * queries chosen for SQL Server or HANA, and copies the first row, or every row for license
 * assignments, into SysInfo. Errors from the license database step are logged and swallowed;
 * errors from the other database steps reach the caller.
 */
using B1ServerEnabler.Config;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;

namespace B1ServerEnabler.Util
{
    /// <summary>
    /// Purpose: Provide a wrapper class for querying the system info of a company connection
    /// </summary>
    /// <seealso href="SysInfoQuery.cs"/>
    public class SysInfoQuery
    {
        /// <summary>
        /// These names label the two queries and are also used to find their result tables in the
        /// returned DataSet, so they have to match.
        /// </summary>
        private const string SRGC_INFO = "SRGC_INFO";
        private const string SEWHW_INFO = "SEWHW_INFO";
        /// <summary>
        /// Set once in the constructor and read by every query step, to pick the connection, the
        /// SQL dialect and the CompanyDb parameter.
        /// </summary>
        private CompanyConnectionInfo companyConnection;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initializes a new instance of the <see cref="SysInfoQuery"/> class.
        /// </summary>
        /// <param name="cci">The cci.</param>
        /// <seealso href="SysInfoQuery.cs"/>
        public SysInfoQuery(CompanyConnectionInfo cci)
        {
            this.companyConnection = cci;
        }

        /// <summary>
        /// Gets the information as XML.
        /// </summary>
        /// <seealso href="SysInfoQuery.cs"/>
        public string GetInfoAsXML()
        {
            SysInfo si = GetSysInfo();
            // Builds a fresh SysInfo on every call, so each XML result reflects the current
            // database state.
            return si.GetAsXMLString(true, false);
        }

        /// <summary>
        /// Gets the sys info dto.
        /// </summary>
        /// <seealso href="SysInfoQuery.cs"/>
        public SysInfo GetSysInfo()
        {
            log.Debug( "Beginning GetSysInfo() call on SysInfoQuery");
            SysInfo si = new SysInfo();
            AddB1EnablerCompanyConnectinInfo(si);
            AddSboCommonInfo(si);
            AddDatabaseInfo(si);
            try
            {
                // Only this step is wrapped, so a missing or unreachable license database still
                // leaves the other information filled in; the failure is logged at Debug level.
                AddWelnoTraLicenseInfo(si);
            }
            catch (Exception ex)
            {
                log.Debug("Error calling AddWelnoTraLicenseInfo(si)", ex);
            }
            GetAssemblyVersion(si);
            return si;
        }

        #region b1enabler connection config info
        private void AddB1EnablerCompanyConnectinInfo(SysInfo si)
        {
            si.DbName = companyConnection.CompanyDb;
            si.IsHana = companyConnection.IsHana;
            si.B1EnablerCompanyConnectionName = companyConnection.Name;
        }
        #endregion
        #region sbocommon info
        private void AddSboCommonInfo(SysInfo si)
        {
            log.Debug("Getting SAP Info");

            // Uses the SBOCOMMON connection, which points at the common database and not at the
            // company database.
            string connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.SBOCOMMON, companyConnection);

            QueryInstance SRGCInfoQuery = GetSRGCQuery();

            QueryInstance SEWHWInfoQuery = GetSEWHWQuery();

            //execute queries
            SqlHelperRunnerFactory shrf = new SqlHelperRunnerFactory();
            // Both queries run in one call and each adds its own table to the returned DataSet.
            DataSet results = shrf.CreateSqlHelper(companyConnection, connectionString).ExecuteQueries(new QueryInstance[] { SRGCInfoQuery, SEWHWInfoQuery });

            //copy query results to dto object
            CopySBOCommonQueriesDatasetToSysInfo(results, si);
        }

        private QueryInstance GetSRGCQuery()
        {
            string sqlQuery = Queries.getQuery(QueryName.SYS_INFO_SRCG, companyConnection.IsHana);
            // CompanyDb is passed as a query parameter so the shared common tables can be filtered
            // to this company.
            return new QueryInstance(SRGC_INFO, sqlQuery)
            {
                Params = 
                    {
                        {"CompanyDb", companyConnection.CompanyDb}
                    }
            };
        }

        private QueryInstance GetSEWHWQuery()
        {
            string sqlQuery = Queries.getQuery(QueryName.SYS_INFO_SEWHW, companyConnection.IsHana);
            return new QueryInstance(SEWHW_INFO, sqlQuery)
            {
                Params = 
                    {
                        {"CompanyDb", companyConnection.CompanyDb}
                    }
            };
        }


        /// <summary>
        /// Maps a DataSet with 2 tables in it containig query results for "SRGC_INFO" and "SEWHW_INFO" to the Output sysInfo object.
        /// </summary>
        /// <param name="results"></param>
        /// <param name="si"></param>
        private void CopySBOCommonQueriesDatasetToSysInfo(DataSet results, SysInfo si)
        {
            // SRGC Results to map
            DataTable srgcTable = results.Tables[SRGC_INFO];
            // Tables are looked up by query name; an empty table leaves these SysInfo fields
            // unset, and only the first row is read.
            if (srgcTable.Rows.Count > 0)
            {
                DataRow srgcRow = srgcTable.Rows[0];
                si.CompanyName = srgcRow.Field<string>("cmpName");
                si.B1Version = srgcRow.Field<string>("versStr");
                si.B1Localization = srgcRow.Field<string>("LOC");
            }
            // SEWHW Results to map
            DataTable sewhwTable = results.Tables[SEWHW_INFO];
            if (sewhwTable.Rows.Count > 0)
            {
                DataRow sewhwRow = sewhwTable.Rows[0];
                si.MachineName = sewhwRow.Field<string>("MachineNam");
                si.OsType = sewhwRow.Field<string>("Ostype");
                si.OsVersion = sewhwRow.Field<string>("OsVersion");
            }
        }
        #endregion

        #region b1 database attributes
        private void AddDatabaseInfo(SysInfo si)
        {
            log.Debug("Getting Database Info");

            // The B1 connection points at the company database itself, through ODBC for HANA and
            // SqlClient otherwise.
            string connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1, companyConnection);

            QueryInstance B1DBInfoQuery = GetB1InfoQuery();

            //execute queries
            SqlHelperRunnerFactory shrf = new SqlHelperRunnerFactory();
            DataSet results = shrf.CreateSqlHelper(companyConnection, connectionString).ExecuteQueries(new QueryInstance[] { B1DBInfoQuery });

            //copy query results to dto object
            CopyB1ResultsDatasetToSysInfo(results, si);
        }
        #endregion

        #region assembly info
        private void GetAssemblyVersion(SysInfo si)
        {
            string assemblyVersion = "";
            try
            {
                // Reads the version of the assembly that declares this class; if that fails the
                // version stays an empty string.
                assemblyVersion = Assembly.GetAssembly(MethodBase.GetCurrentMethod().DeclaringType).GetName().Version.ToString();

            }
            catch (Exception ex) { log.Error("Error occurred while trying to get Assembly version information.", ex); }
            si.B1ServerEnablerVersion = assemblyVersion;
        }


        #endregion

        #region b1 db helper methods
        private QueryInstance GetB1InfoQuery()
        {

            string sqlQuery = Queries.getQuery(QueryName.SYS_INFO_B1, companyConnection.IsHana);

            return new QueryInstance("B1SysInfo", sqlQuery);
        }

        private void CopyB1ResultsDatasetToSysInfo(DataSet results, SysInfo si)
        {
            // Results of query to map
            DataTable dt = results.Tables[0];
            // Reads only the first row of the first table. Field<DateTime> throws if SignDate is
            // null, while the string fields just become null.
            if (dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];

                si.Licensor = row.Field<string>("Licensor");	//ADM1
                si.Licensee = row.Field<string>("Licensee");    //ADM1
                si.InstallNumber = row.Field<string>("InstallNo"); //ADM1
                si.EulaDate = row.Field<DateTime>("SignDate"); //ADM1

            }
        }
        #endregion

        #region welnotra license helper methods

        private void AddWelnoTraLicenseInfo(SysInfo si)
        {
            log.Debug("Getting welnoTra License Info");
            // uses special LICENCE connection branch based on additional config
            string connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.LICENCE, companyConnection);

            QueryInstance getWelnotraLicenseInfo = GetWelnotraLicenseInfoQuery();
            //execute queries
            var shelper = new SQLHelper(connectionString);
            DataSet results = shelper.ExecuteQueries(new QueryInstance[] { getWelnotraLicenseInfo });
            CopyLicenseInfoDatasetToSysInfo(results, si);
        }

        private QueryInstance GetWelnotraLicenseInfoQuery()
        {

            string sqlQuery = Queries.getQuery(QueryName.ZED_SYS_INFO_LICENSE, companyConnection.IsHana);

            return new QueryInstance("zedLicenseInfo", sqlQuery){
                    Params = 
                        {
                            {"CompanyDb", companyConnection.CompanyDb}
                        }
                };
        }


        private void CopyLicenseInfoDatasetToSysInfo(DataSet results, SysInfo si)
        {
            List<ZedLicenseAssignmentInfo> licenseinfo = new List<ZedLicenseAssignmentInfo>();
            //MainLicense Information
            DataTable dtLicenseDetails = results.Tables[0];
            if (dtLicenseDetails.Rows.Count > 0)
            {
                // The license id comes from the first row only; every row, the first one included,
                // then becomes an assignment entry.
                si.ZedLicenseId = dtLicenseDetails.Rows[0].Field<int>("LicenseAssignmentId");
                foreach (DataRow r in dtLicenseDetails.Rows)
                {
                    licenseinfo.Add(GenerateZedLicenseInfoFromTableRow(r));
                }
            }
            // The list is assigned even when empty, so ZedLicenseAssignments is never left null
            // after this step runs.
            si.ZedLicenseAssignments = licenseinfo;
        }

        //maps a Zed License "Module" (addon) to the correct internal dto 
        //ZedLicenseAssignmentInfo
        private ZedLicenseAssignmentInfo GenerateZedLicenseInfoFromTableRow(DataRow row)
        {
            // Every column is read with a non-nullable type except the two strings, so a null in
            // IsPerUser, either date or either count throws InvalidCastException.
            return new ZedLicenseAssignmentInfo()
            {
                ProductCode = row.Field<string>("Name"),
                Product = row.Field<string>("DisplayName"),
                IsPerUser = row.Field<bool>("IsPerUser"),
                LicenseCreateDate = row.Field<DateTime>("CreationDate"),
                LicenseExpiryDate = row.Field<DateTime>("ExpiryDate"),
                NumProdAssigned = row.Field<int>("NumProd"),
                NumDevAssigned = row.Field<int>("NumDev")
            };
        }

        #endregion
    }
}
