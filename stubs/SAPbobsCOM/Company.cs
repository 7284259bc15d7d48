// Stand-in for the SAP Business One DI API (SAPbobsCOM), written from its callers in 008, 016,
// 036, 042 and 043. It is not SAP Business One: it keeps each company's data in a local SQLite
// database file, read and written through Mono.Data.Sqlite.
//
// Setting: the environment variable SBO_DATA_DIR names the folder of the company database files.
// Company.Connect opens <SBO_DATA_DIR>/<CompanyDB>.db; the file must exist (an empty file is an
// empty company, which gets the metadata catalogue: OUTB, CUFD, UFD1, OUDO, UDO1, OQCN, OUQR).
// Server, UserName, passwords, language and licence server are kept as given.
// SQL given to Recordset.DoQuery runs as it is, but for the SQL Server forms SqlServerForms reads
// (TOP n, ISNULL, GETDATE); SQLite reads both [bracket] and "quoted" names.
// Business objects, user tables and metadata are stored in tables named as in a company database
// (OCRD, OITM, @UDT, CUFD, OUDO ...), with a column per field name; missing tables and columns
// are created when an object is first written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    /// <summary>
    /// Marks the first-commit NoPIA copies compiled into this assembly. They name
    /// [TypeIdentifier] inside namespace SAPbobsCOM, which binds to this class before the interop
    /// attribute of the same name; with the interop one, other assemblies could not see the types.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    /// <summary>A company database connection, as the DI API gives it.</summary>
    public class Company : ICompany
    {
        internal const string DataDirVariable = "SBO_DATA_DIR";

        private SqliteConnection db;

        static Company()
        {
            SqliteFunction.RegisterFunction(typeof(IsNullFunction));
            SqliteFunction.RegisterFunction(typeof(GetDateFunction));
        }

        private int lastErrorCode;
        private string lastErrorDescription = string.Empty;
        private string newObjectKey = string.Empty;
        private string newObjectType = string.Empty;

        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DbUserName { get; set; }
        public string DbPassword { get; set; }
        public bool UseTrusted { get; set; }
        public string LicenseServer { get; set; }
        public BoSuppLangs language { get; set; } = BoSuppLangs.ln_English;
        public BoDataServerTypes DbServerType { get; set; } = BoDataServerTypes.dst_MSSQL2012;
        public BoXmlExportTypes XmlExportType { get; set; }
        public bool XMLAsString { get; set; }
        public bool InTransaction { get; private set; }

        public bool Connected
        {
            get { return db != null; }
        }

        /// <summary>The company name from OADM, or the database name where OADM is absent.</summary>
        public string CompanyName
        {
            get { return ReadSetting("OADM", "CompnyName") ?? CompanyDB; }
        }

        /// <summary>The internal number of the connected user (OUSR.USERID of UserName).</summary>
        public int UserSignature
        {
            get
            {
                object id = TableExists("OUSR") ? Scalar("SELECT \"USERID\" FROM \"OUSR\" WHERE \"USER_CODE\" = @p0", UserName) : null;
                if (id == null)
                {
                    throw new COMException("User not found in OUSR: " + UserName, -1);
                }
                return Convert.ToInt32(id);
            }
        }

        /// <summary>The attachments folder from OADP, or empty.</summary>
        public string AttachMentPath
        {
            get { return ReadSetting("OADP", "AttachPath") ?? string.Empty; }
        }

        private string DatabaseFile
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable(DataDirVariable);
                return string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(CompanyDB) ? null : Path.Combine(dir, CompanyDB + ".db");
            }
        }

        /// <summary>Returns 0 when connected, else an error code that GetLastError explains.</summary>
        public int Connect()
        {
            ClearError();
            if (Connected)
            {
                return 0;
            }
            if (string.IsNullOrEmpty(CompanyDB))
            {
                return Fail(-101, "CompanyDB is not set.");
            }
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(DataDirVariable)))
            {
                return Fail(-102, "The environment variable " + DataDirVariable + " (the folder of the company databases) is not set.");
            }
            if (!File.Exists(DatabaseFile))
            {
                return Fail(-103, "Company database not found: " + DatabaseFile);
            }
            try
            {
                var conn = new SqliteConnection("Data Source=" + DatabaseFile + ";Version=3");
                conn.Open();
                db = conn;
                CreateCatalogue();
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(-104, "Could not open " + DatabaseFile + ": " + ex.Message);
            }
        }

        public void Disconnect()
        {
            if (db != null)
            {
                if (InTransaction)
                {
                    EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                db.Dispose();
                db = null;
            }
        }

        public void GetLastError(out int errCode, out string errMsg)
        {
            errCode = lastErrorCode;
            errMsg = lastErrorDescription;
        }

        public int GetLastErrorCode()
        {
            return lastErrorCode;
        }

        public string GetLastErrorDescription()
        {
            return lastErrorDescription;
        }

        public void StartTransaction()
        {
            if (InTransaction)
            {
                throw new COMException("A transaction is already open.", -1);
            }
            Execute("BEGIN");
            InTransaction = true;
        }

        public void EndTransaction(BoWfTransOpt endType)
        {
            if (!InTransaction)
            {
                throw new COMException("No transaction is open.", -1);
            }
            InTransaction = false;
            Execute(endType == BoWfTransOpt.wf_Commit ? "COMMIT" : "ROLLBACK");
        }

        /// <summary>Creates the object for the type; the callers assign it uncast or cast it.</summary>
        public dynamic GetBusinessObject(BoObjectTypes Object)
        {
            switch (Object)
            {
                case BoObjectTypes.BoRecordset: return new Recordset(this);
                case BoObjectTypes.BoBridge: return new SBObob(this);
                case BoObjectTypes.oUserTables: return new UserTablesMD(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                case BoObjectTypes.oUserObjectsMD: return new UserObjectsMD(this);
                case BoObjectTypes.oUserQueries: return new UserQueries(this);
                case BoObjectTypes.oQueryCategories: return new QueryCategories(this);
                case BoObjectTypes.oItems: return new Items(this);
                case BoObjectTypes.oBusinessPartners: return new BusinessPartners(this);
                case BoObjectTypes.oEmployeesInfo: return new EmployeesInfo(this);
                case BoObjectTypes.oJournalVouchers: return new JournalVouchers(this);
                case BoObjectTypes.oAttachments2: return new Attachments2(this);
            }
            string table = Documents.TableOf(Object);
            if (table != null)
            {
                return new Documents(this, Object, table);
            }
            throw new COMException("The stand-in does not hold business objects of type " + Object + ".", -1);
        }

        public dynamic GetBusinessObjectFromXML(string FileName, int Index)
        {
            XmlElement bo = BusinessObject.BoElement(LoadXml(FileName), Index);
            var obj = (BusinessObject)GetBusinessObject(BusinessObject.TypeOf(bo));
            obj.Read(bo);
            return obj;
        }

        public int GetXMLelementCount(string FileName)
        {
            return LoadXml(FileName).SelectNodes("/BOM/BO").Count;
        }

        public BoObjectTypes GetXMLobjectType(string FileName, int Index)
        {
            return BusinessObject.TypeOf(BusinessObject.BoElement(LoadXml(FileName), Index));
        }

        /// <summary>An XML schema of the object's fields, from its table's columns.</summary>
        public string GetBusinessObjectXmlSchema(BoObjectTypes Object)
        {
            return ((BusinessObject)GetBusinessObject(Object)).Schema();
        }

        public CompanyService GetCompanyService()
        {
            return new CompanyService(this);
        }

        public UserTables UserTables
        {
            get { return new UserTables(this); }
        }

        public string GetNewObjectKey()
        {
            return newObjectKey;
        }

        public void GetNewObjectCode(out string objectCode)
        {
            objectCode = newObjectKey;
        }

        public string GetNewObjectType()
        {
            return newObjectType;
        }

        internal XmlDocument LoadXml(string fileOrXml)
        {
            var doc = new XmlDocument();
            if (XMLAsString)
            {
                doc.LoadXml(fileOrXml);
            }
            else
            {
                doc.Load(fileOrXml);
            }
            return doc;
        }

        internal void SetNewObject(string key, BoObjectTypes type)
        {
            newObjectKey = key;
            newObjectType = ((int)type).ToString();
        }

        internal void ClearError()
        {
            lastErrorCode = 0;
            lastErrorDescription = string.Empty;
        }

        internal int Fail(int code, string description)
        {
            lastErrorCode = code;
            lastErrorDescription = description;
            return code;
        }

        internal SqliteConnection Db
        {
            get
            {
                if (db == null)
                {
                    throw new COMException("The company is not connected.", -1);
                }
                return db;
            }
        }

        internal SqliteCommand Command(string sql, params object[] values)
        {
            var cmd = Db.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.Add(new SqliteParameter("@p" + i, values[i] ?? DBNull.Value));
            }
            return cmd;
        }

        internal int Execute(string sql, params object[] values)
        {
            using (var cmd = Command(sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal object Scalar(string sql, params object[] values)
        {
            using (var cmd = Command(sql, values))
            {
                object value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        internal bool TableExists(string table)
        {
            return Scalar("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", table) != null;
        }

        internal List<string> Columns(string table)
        {
            var names = new List<string>();
            using (var cmd = Command("PRAGMA table_info(" + Quote(table) + ")"))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(1));
                }
            }
            return names;
        }

        /// <summary>
        /// Creates the table and any missing columns, typed from the row's values (the key column
        /// INTEGER when numbered); the key is the first column of a new table.
        /// </summary>
        internal void EnsureColumns(string table, Row row, string key, bool numberedKey)
        {
            var columns = new List<KeyValuePair<string, string>>();
            columns.Add(new KeyValuePair<string, string>(key, numberedKey ? "INTEGER" : "TEXT"));
            foreach (string name in row.Names)
            {
                columns.Add(new KeyValuePair<string, string>(name, SqlType(row[name])));
            }
            EnsureColumns(table, columns);
        }

        internal void EnsureColumns(string table, IEnumerable<KeyValuePair<string, string>> columns)
        {
            if (!TableExists(table))
            {
                KeyValuePair<string, string> first = columns.First();
                Execute("CREATE TABLE " + Quote(table) + " (" + Quote(first.Key) + " " + first.Value + ")");
            }
            var have = new HashSet<string>(Columns(table), StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> column in columns)
            {
                if (have.Add(column.Key))
                {
                    Execute("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Quote(column.Key) + " " + column.Value);
                }
            }
        }

        private static string SqlType(object value)
        {
            if (value is int || value is long || value is short)
            {
                return "INTEGER";
            }
            if (value is double || value is decimal || value is float)
            {
                return "REAL";
            }
            return string.Empty;
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The metadata catalogue every company database has (user tables, fields and their valid
        /// values, objects, query categories and queries): a new, empty company gets it here.
        /// </summary>
        private void CreateCatalogue()
        {
            EnsureColumns("OUTB", UserFieldsMD.Pairs("TableName TEXT", "Descr TEXT", "ObjectType INTEGER", "UsedInObj TEXT"));
            EnsureColumns("CUFD", UserFieldsMD.Pairs("TableID TEXT", "FieldID INTEGER", "AliasID TEXT", "Descr TEXT", "TypeID TEXT", "EditType TEXT", "SizeID INTEGER", "EditSize INTEGER", "Dflt TEXT", "NotNull TEXT", "IndexID TEXT", "RTable TEXT", "RField TEXT"));
            EnsureColumns("UFD1", UserFieldsMD.Pairs("TableID TEXT", "FieldID INTEGER", "IndexID INTEGER", "FldValue TEXT", "Descr TEXT"));
            EnsureColumns("OUDO", UserFieldsMD.Pairs("Code TEXT", "Name TEXT", "TableName TEXT", "TYPE INTEGER"));
            EnsureColumns("UDO1", UserFieldsMD.Pairs("Code TEXT", "SonNum INTEGER", "TableName TEXT"));
            EnsureColumns("OQCN", UserFieldsMD.Pairs("CategoryId INTEGER", "CatName TEXT", "PermMask TEXT"));
            EnsureColumns("OUQR", UserFieldsMD.Pairs("IntrnalKey INTEGER", "QCategory INTEGER", "QName TEXT", "QString TEXT"));
        }

        private string ReadSetting(string table, string column)
        {
            if (!Connected || !TableExists(table) || !Columns(table).Exists(c => c.Equals(column, StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }
            return Convert.ToString(Scalar("SELECT " + Quote(column) + " FROM " + Quote(table) + " LIMIT 1"));
        }
    }
}
