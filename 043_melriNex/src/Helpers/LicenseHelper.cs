using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using log4net;
using welnoTra.LicenseAPI;

namespace melriNex.Helpers
{
    /// <summary>
    /// Licence checks against the licensing database, whose connection string is the LICCONNSTR
    /// row of ZEDS_CONNECTIONS. An application (ZB1CPB2B, ZPORC, ZPORCO, ZQP, ...) is licensed
    /// only while the installed licence validates and a module of that name is assigned to the
    /// company and not expired.
    /// </summary>
    public class LicenseHelper
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public const string CONNECTIONS_TABLE = "ZEDS_CONNECTIONS";

        /// <summary>
        /// The message callers match to close their form (and the host to end the start).
        /// </summary>
        public const string LICENSING_DB_CONNECTION_FAILED = "LicensingDBConnectionFailed";

        private const string LICENSING_DATABASE_ERROR = "Error connecting to Licensing Database.\n" +
            "Please verify the database is installed and running, then restart the Add-on.";

        public static bool CheckApplicationLicense(SAPbobsCOM.Company company, string applicationCode, SAPbouiCOM.Application application)
        {
            try
            {
                return GetLicensedApplications(company).Contains(applicationCode);
            }
            catch (Exception ex)
            {
                log.Error("Licence check failed for " + applicationCode, ex);
                application.StatusBar.SetText("The licence for " + applicationCode + " could not be checked: " + ex.Message,
                    SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                return false;
            }
        }

        /// <summary>
        /// Opens the licensing database once; when that fails the user is told and an exception
        /// with the message LicensingDBConnectionFailed is thrown. The component code names the
        /// part asking, for the log.
        /// </summary>
        public static void ValidateLicensingDatabaseConnection(SAPbobsCOM.Company company, SAPbouiCOM.Application application, string componentCode = "")
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(GetConnectionString(company)))
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                log.Error("Licensing database connection failed " + componentCode, ex);
                application.MessageBox(LICENSING_DATABASE_ERROR, 1, "OK", "", "");
                throw new Exception(LICENSING_DB_CONNECTION_FAILED, ex);
            }
        }

        /// <summary>
        /// The names of the licensed modules valid for the company; none when the installed
        /// licence does not validate.
        /// </summary>
        internal static List<string> GetLicensedApplications(SAPbobsCOM.Company company)
        {
            LicenseManager manager = new LicenseManager(GetConnectionString(company), false);
            if (!manager.ValidateLicense())
            {
                log.Warn("Installed licence not valid: " + string.Concat(manager.ValidationErrors));
                return new List<string>();
            }
            return manager.GetValidModules(company.CompanyDB).Select(module => module.Name).ToList();
        }

        private static string GetConnectionString(SAPbobsCOM.Company company)
        {
            string connectionString = dorneNo_AddOn.GetLicConnectionString(company.UserTables.Item(CONNECTIONS_TABLE));
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception("No licensing database connection (" + CONNECTIONS_TABLE + " LICCONNSTR).");
            }
            return connectionString;
        }
    }
}
