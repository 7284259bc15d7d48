/*
 * Builds database connection strings for a company from its CompanyConnectionInfo, and creates the
 * matching ADO.NET connection and data adapter objects. The main BuildConnectionString overload
 * works in two stages. First it picks the driver, server, database and credentials from the
 * requested ConnectionStringType and whether the company runs on HANA. Then it formats them into
 * one of the template constants. SBOCOMMON strings go through a separate helper, which shares the
 * HANA tenant-splitting logic with the B1 type. GetConnectionType and GetAdapter must be called
 * with the same isHana flag that decided the string format, so an ODBC string goes to an
 * OdbcConnection and a SqlClient string to a SqlConnection.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using B1ServerEnabler.Config;
using System.Reflection;

namespace B1ServerEnabler.Util
{
    public class ConnectionStringUtil
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection when the class is
        /// first used.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod ().DeclaringType );
        /// <summary>
        /// The ZED and B1 SQL templates are identical, and both take positional arguments server,
        /// database, user and password; changing one does not change the other.
        /// </summary>
        public const string ZED_BASE_CONNECTION_STRING = "Data Source={0};Initial Catalog={1};User Id={2};Password={3};";
        public const string B1_SQL_BASE_CONNECTION_STRING = "Data Source={0};Initial Catalog={1};User Id={2};Password={3};";
        /// <summary>
        /// Doubled braces in String.Format output a literal brace, so driver "HDBODBC" becomes
        /// "Driver={HDBODBC};" before the SERVERNODE, CS, UID and PWD parts.
        /// </summary>
        public const string B1_HANA_BASE_CONNECTION_STRING = "Driver={{{0}}};SERVERNODE={1};CS={2};UID={3};PWD={4};";
        /// <summary>
        /// Same as the base HANA template, plus a sixth argument that fills DATABASENAME with the
        /// tenant name.
        /// </summary>
        public const string B1_HANA_MULTI_TENANT_CONNECTION_STRING = "Driver={{{0}}};SERVERNODE={1};CS={2};UID={3};PWD={4};DATABASENAME={5}";
        public const string EXCEPTION_HANA_NOT_SUPPORTED_FOR_B1CLOUD = "HANA is not supported for B1 Cloud installations";

        public const string SQL_SERVER_DRIVER = "SQL Server";

        /// <summary>
        /// The aliases share the numeric value of LICENCE or B1, so a caller passing License,
        /// LicenseDatabase, Native or Offline takes exactly the same branches as the value it
        /// aliases.
        /// </summary>
        public enum ConnectionStringType
        {
            ZED
            , LICENCE
            , B1
            , SBOCOMMON
            , DEFAULT
            , LICENSE_DEFAULT // License for default connection info
            , License = LICENCE // the names 016, 017 and 037 use
            , LicenseDatabase = LICENCE
            , Native = B1
            , Offline = B1
        };

        /// <summary>
        /// Thrown when the company info is null, when the string type name is not recognised, and
        /// when a company is set up as both B1 Cloud and HANA.
        /// </summary>
        public class ConnectionStringException : Exception
        {
            public  ConnectionStringException()
            {
            }
            public ConnectionStringException(string msg)
                : base(msg)
            {
            }
        }

        /// <summary>
        /// Only "zed" is accepted, compared case-insensitively under the current culture; any other
        /// name, including an empty one, throws ConnectionStringException. A null type throws from
        /// the Equals call.
        /// </summary>
        public static string BuildConnectionString(string type, CompanyConnectionInfo currentCompanyConnectionInfo)
        {
            if (type.Equals("zed", StringComparison.CurrentCultureIgnoreCase))
            {
                return BuildConnectionString(ConnectionStringType.ZED, currentCompanyConnectionInfo);
            }
            else
            {
                throw new ConnectionStringException("connection string type '" + type + "' not supported");
            }
        }
        /// <summary>
        /// Uses the DEFAULT type, which connects to a server without naming a database.
        /// </summary>
        public static string BuildConnectionString(CompanyConnectionInfo currentCompanyConnectionInfo)
        {
            return BuildConnectionString(ConnectionStringType.DEFAULT, currentCompanyConnectionInfo);
        }

        /// <summary>
        /// Constructs a connection string based on the requested connection string type and the company's database type.
        /// </summary>
        public static string BuildConnectionString(ConnectionStringType type, CompanyConnectionInfo currentCompanyConnectionInfo)
        {
            // These locals start empty, so any part a branch does not set is written as an empty
            // value; for example, both DEFAULT branches leave databaseName empty and produce
            // "Initial Catalog=;".
            string generatedConnectionString="";
            string driverName="";
            string server="";
            string databaseName="";
            string username="";
            string password="";

            if (currentCompanyConnectionInfo == null)
            {
                log.Error("currentCompanyConnectionInfo parameter not spefified or is null in BuildConnectionString()");
                throw new ConnectionStringException("Error when trying to build connection string.");
            }

            if (type == ConnectionStringType.SBOCOMMON)
            {
                // SBOCOMMON returns here, before the B1 Cloud and HANA check, so that combination
                // is not rejected for this type.
                return BuildSBOCommonConnectionString(currentCompanyConnectionInfo);
            }

            //Check if using HANA and B1 Cloud - invalid config.
            if (currentCompanyConnectionInfo.IsB1Cloud && currentCompanyConnectionInfo.IsHana)
            {
                throw new ConnectionStringException(EXCEPTION_HANA_NOT_SUPPORTED_FOR_B1CLOUD);
            }

            // The first stage only gathers values: for B1 it picks just the driver, and for the
            // other types it picks the server, database and credentials.
            if (type == ConnectionStringType.B1 && currentCompanyConnectionInfo.IsHana)
            {
                driverName = GetHanaDriverString();
            }
            else if (type == ConnectionStringType.B1 && !currentCompanyConnectionInfo.IsHana)
            {
                driverName = SQL_SERVER_DRIVER;
            }
            else if (type == ConnectionStringType.ZED && currentCompanyConnectionInfo.IsHana)
            {
                // For HANA companies the ZED database is reached through the separate Zed* server
                // and login settings, not the company's own server.
                server = currentCompanyConnectionInfo.ZedServer;
                databaseName = currentCompanyConnectionInfo.ZedDb;
                username = currentCompanyConnectionInfo.ZedUserName;
                password = currentCompanyConnectionInfo.ZedPassword;
            }
            else if (type == ConnectionStringType.ZED && !currentCompanyConnectionInfo.IsHana)
            {
                server = currentCompanyConnectionInfo.Server;
                databaseName = currentCompanyConnectionInfo.CompanyDb;
                username = currentCompanyConnectionInfo.DbUserName;
                password = currentCompanyConnectionInfo.DbPassword;
            }
            else if (type == ConnectionStringType.LICENCE && currentCompanyConnectionInfo.IsHana)
            {
                server = currentCompanyConnectionInfo.ZedServer;
                databaseName = "welnoTraLicensing";
                username = currentCompanyConnectionInfo.ZedUserName;
                password = currentCompanyConnectionInfo.ZedPassword;
            }
            else if (type == ConnectionStringType.LICENCE && !currentCompanyConnectionInfo.IsHana)
            {
                // On B1 Cloud the license database sits on the configured Zed license server with
                // its own login; otherwise it is on the company's server with the company's login.
                server = currentCompanyConnectionInfo.IsB1Cloud ? currentCompanyConnectionInfo.ZedLicenseServer : currentCompanyConnectionInfo.Server;
                databaseName = "welnoTraLicensing";
                username = currentCompanyConnectionInfo.IsB1Cloud ? currentCompanyConnectionInfo.ZedLicenseDbUserName : currentCompanyConnectionInfo.DbUserName;
                password = currentCompanyConnectionInfo.IsB1Cloud ? currentCompanyConnectionInfo.ZedLicenseDbPassword : currentCompanyConnectionInfo.DbPassword;
            }
            else if (type == ConnectionStringType.DEFAULT && currentCompanyConnectionInfo.IsHana)
            {
                // DEFAULT sets no database name, so the resulting string names only the server and
                // the login.
                server = currentCompanyConnectionInfo.ZedServer;
                username = currentCompanyConnectionInfo.ZedUserName;
                password = currentCompanyConnectionInfo.ZedPassword;
            }
            else if (type == ConnectionStringType.DEFAULT && !currentCompanyConnectionInfo.IsHana)
            {
                server = currentCompanyConnectionInfo.Server;
                username = currentCompanyConnectionInfo.DbUserName;
                password = currentCompanyConnectionInfo.DbPassword;
            }
            else if (type == ConnectionStringType.LICENSE_DEFAULT && !currentCompanyConnectionInfo.IsHana)
            {
                // Same server and login choice as the LICENCE branch, but with no database name.
                server = currentCompanyConnectionInfo.IsB1Cloud?currentCompanyConnectionInfo.ZedLicenseServer : currentCompanyConnectionInfo.Server;
                username = currentCompanyConnectionInfo.IsB1Cloud ? currentCompanyConnectionInfo.ZedLicenseDbUserName : currentCompanyConnectionInfo.DbUserName;
                password = currentCompanyConnectionInfo.IsB1Cloud ? currentCompanyConnectionInfo.ZedLicenseDbPassword : currentCompanyConnectionInfo.DbPassword;
            }
            



            // The second stage formats the string: only B1 uses company fields directly and can
            // produce the ODBC format.
            if (type == ConnectionStringType.B1 && currentCompanyConnectionInfo.IsHana)
            {
                // The company's Server value may hold "tenant@node", which
                // BuildB1HanaConnectionString splits into the multi-tenant form.
                generatedConnectionString = BuildB1HanaConnectionString(driverName, currentCompanyConnectionInfo.Server, currentCompanyConnectionInfo.CompanyDb, currentCompanyConnectionInfo.DbUserName, currentCompanyConnectionInfo.DbPassword);
            }
            else if (type == ConnectionStringType.B1 && !currentCompanyConnectionInfo.IsHana)
            {
                generatedConnectionString = String.Format(B1_SQL_BASE_CONNECTION_STRING, 
                    currentCompanyConnectionInfo.Server, 
                    currentCompanyConnectionInfo.CompanyDb, 
                    currentCompanyConnectionInfo.DbUserName, 
                    currentCompanyConnectionInfo.DbPassword);
            }
            else if (type == ConnectionStringType.ZED || type == ConnectionStringType.LICENCE || type == ConnectionStringType.DEFAULT || type == ConnectionStringType.LICENSE_DEFAULT)
            {
                // These four types always use the SqlClient-style template, even for HANA
                // companies; only the source of server and login differs.
                generatedConnectionString = String.Format(ZED_BASE_CONNECTION_STRING, server, databaseName, username, password);
            }

            return generatedConnectionString;
        }

        /// <summary>
        /// Connects to the common database with the company's server and login, using the HANA
        /// driver and the ODBC format when IsHana is set.
        /// </summary>
        private static string BuildSBOCommonConnectionString(CompanyConnectionInfo currentCompanyConnectionInfo)
        {
            string driver = currentCompanyConnectionInfo.IsHana ? GetHanaDriverString() : SQL_SERVER_DRIVER;

            string server = currentCompanyConnectionInfo.Server;
            string database = currentCompanyConnectionInfo.IsHana ? "SBOCOMMON" : "SBO-COMMON";
            string username = currentCompanyConnectionInfo.DbUserName;
            string password = currentCompanyConnectionInfo.DbPassword;

            if (currentCompanyConnectionInfo.IsHana)
            {
                return BuildB1HanaConnectionString(driver, server, database, username, password);
            }

            return String.Format(B1_SQL_BASE_CONNECTION_STRING,
                server,
                database, // SQL Server has a dash where as the HANA version doesn't.
                username,
                password);
        }

        private static string BuildB1HanaConnectionString(string driver, string server, string database, string username, string password)
        {
            // A value such as "TEN@host:30013" splits into tenant "TEN" and node "host:30013",
            // giving SERVERNODE=host:30013 and DATABASENAME=TEN. A value with no '@' splits into
            // one part and is used whole as SERVERNODE.
            string[] serverInfo = server.Split('@');

            if (serverInfo.Length > 1)
            {
                // Server based on <Tenant>@<serverNode>
                string tenant = serverInfo[0];
                string serverNode = serverInfo[1];
                return String.Format(B1_HANA_MULTI_TENANT_CONNECTION_STRING,
                   driver,
                   serverNode,
                   database,
                   username,
                   password,
                   tenant);
            }
            else
            {
                return String.Format(B1_HANA_BASE_CONNECTION_STRING,
                    driver,
                    server,
                    database,
                    username,
                    password);
            }
        }

        #region Constructs HANA Driver connection strings
        /// <summary>
        /// depedning on the architecture (32/64bit) return the correct hana driver string.
        /// </summary>
        private static string GetHanaDriverString()
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the driver name
            // follows the bitness of the running process.
            return IntPtr.Size == 4 ? "HDBODBC32" : "HDBODBC";
        }
        #endregion

        #region ADO.Net helpers
        /// <summary>
        /// returns the appropriate connection type dependent on the type of database we're using.
        /// </summary>
        public static DbConnection GetConnectionType(string connectionString, bool isHana)
        {
            // The connection is created but not opened; the caller owns it and must open and
            // dispose it.
            DbConnection connection;
            if (isHana)
            {
                connection = new OdbcConnection(connectionString);
            }
            else
            {
                connection = new SqlConnection(connectionString);
            }
            return connection;
        }

        public static DbDataAdapter GetAdapter(DbCommand command, bool isHana)
        {
            DbDataAdapter adapter;
            if (isHana)
            {
                // The command must be the concrete type matching isHana; an SqlCommand passed with
                // isHana true, or the reverse, throws InvalidCastException on the cast.
                adapter = new OdbcDataAdapter((OdbcCommand)command);   
            }
            else
            {
                adapter = new SqlDataAdapter((SqlCommand)command);
            }
            return adapter;
        }
        #endregion
    }
}
