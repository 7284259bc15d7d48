/*
 * Runs SQL against an SAP Business One company database over ODBC and returns the results as XML
 * strings. Saved queries are looked up by category and name in OUQR/OQCN, their [%Name] tokens are
 * rewritten into positional ? markers bound from a NameValueCollection, and rows are rendered as
 * querydata XML, DataSet XML with schema, or a scalar. Most public calls build their own
 * OdbcConnection from the connection string set in the constructor, while the
 * ProcessUdtTransactional methods work inside a transaction the caller supplies. The private
 * helpers that take a connection open it and close it in a finally block, so one connection can
 * serve several helper calls in sequence. User-defined table rows are read, inserted and updated
 * from entry XML, with new codes drawn from a sequencer table, and metadata lists for UDOs, UDTs,
 * UDF tables and per-object fields are emitted as XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Odbc;
using System.Xml;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using log4net;
using System.Reflection;
using B1ServerEnabler.Util;
using B1ServerEnabler;
using B1ServerEnabler.Config;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Objects;
using B1ServerEnabler.Utils.DTO;

namespace B1ServerEnabler
{
    /// <summary>
    /// Executes prepared queries on a SAP Hana database
    /// </summary>
	public class HanaQueryRunner : QueryUtils, IQueryRunner
	{
        /// <summary>
        /// One logger shared by all instances, named after this class through reflection on the
        /// running method's declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string connectionString;
        private string language;
		/// <summary>
		/// Set by the constructor; every method that creates an OdbcConnection reads it here, so
		/// assigning a new value redirects all later calls.
		/// </summary>
		public string ConnectionString
		{
			get{ return connectionString; }
			set{ connectionString = value;}
		}
        /// <summary>
        /// Passed to BuildRowXML for each row of querydata output; no other code here reads it.
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value;}
        }
		#region Query Key
		#region Constructors and Private Member Variables

		private System.Collections.Generic.List<string> colNames = new System.Collections.Generic.List<string>();
		private IList mappers = new System.Collections.ArrayList();
		private System.Collections.Generic.Dictionary<string,int> docentryColumns = new System.Collections.Generic.Dictionary<string,int>();

        
        
        #region sql queries

        /// <summary>
        /// A query matches when its category is either B1WebAPI_ plus the category name or the
        /// second category value bound by the caller; the three ? markers are bound by position in
        /// that order.
        /// </summary>
        private const string SQL_GET_QUERY = @"SELECT ""QString"" FROM OUQR O1 INNER JOIN OQCN T1 ON O1.""QCategory"" = T1.""CategoryId"" WHERE (T1.""CatName"" = ? OR T1.""CatName"" = ?) AND (""QName"" = ?)";
        /// <summary>
        /// Same matching rules as SQL_GET_QUERY, but returns the internal key and category id
        /// instead of the query text.
        /// </summary>
        private const string SQL_GET_QUERY_KEY = @"SELECT ""IntrnalKey"", ""QCategory"" FROM OUQR O1 inner join OQCN T1 on O1.""QCategory"" = T1.""CategoryId"" where (T1.""CatName"" = ? OR T1.""CatName"" = ?) AND (""QName"" = ?)";
        /// <summary>
        /// Lists only queries filed directly in the category named exactly B1WebAPI.
        /// </summary>
        private const string SQL_GET_ALL_QUERIES = @"select T0.""QName"" from OUQR T0 inner join OQCN T1 on T0.""QCategory"" = T1.""CategoryId"" where T1.""CatName"" = 'B1WebAPI'";
        /// <summary>
        /// The two alternatives let a category be stored with either an underscore or a space after
        /// the B1WebAPI prefix.
        /// </summary>
        private const string SQL_GET_ALL_QUERIES_FOR_CATEGORY = "select T0.\"QName\" " +
                                                                "from OUQR T0 inner join OQCN T1 on T0.\"QCategory\" = T1.\"CategoryId\" " +
                                                                "where (T1.\"CatName\" = ? OR T1.\"CatName\" = ?)";
        /// <summary>
        /// Strips the prefix by starting at the tenth character, right after the nine characters of
        /// 'B1WebAPI_' or 'B1WebAPI '; for 'B1WebAPI_Sales' the result is 'Sales'.
        /// </summary>
        private const string SQL_GET_QUERY_CATEGORIES = "select Substring(T0.\"CatName\", 10, LENGTH(T0.\"CatName\") - 8) as \"CategoryName\" from oqcn T0 where \"CatName\" like 'B1WebAPI%'";
        private const string SQL_GET_QUERY_CATEGORIES_META = "select Substring(T0.\"CatName\", 10, LENGTH(T0.\"CatName\") - 8) as \"CategoryName\", T0.* from oqcn T0 where \"CatName\" like 'B1WebAPI%'";
        private const string SQL_GET_DISTINCT_TABLE_CUSTOM_FIELDS = @"SELECT DISTINCT T0.""TableID""  FROM CUFD T0";
        /// <summary>
        /// IFNULL falls back to the table name, so the Descr column is never null even when no
        /// description was entered.
        /// </summary>
        private const string SQL_GET_ALL_UDTS = @"SELECT T0.""TableName"", IFNULL(T0.""Descr"", T0.""TableName"") AS ""Descr"", T0.""ObjectType"" FROM OUTB T0";
        /// <summary>
        /// IFNULL(...,'')&lt;&gt;'' keeps only tables whose UsedInObj is set, treating null and
        /// empty text alike.
        /// </summary>
        private const string SQL_GET_ALL_UDO_UDTS = @"SELECT T0.""TableName"", IFNULL(T0.""Descr"", T0.""TableName"") AS ""Descr"", T0.""ObjectType"", T0.""UsedInObj"" FROM OUTB T0 WHERE IFNULL(T0.""UsedInObj"",'')<>''";
        private const string SQL_GET_ALL_UDOS = @"SELECT T0.""Code"", T0.""Name"", T0.""TableName"", T0.TYPE FROM OUDO T0";
        private const string BASE_UDT_QUERY = @"SELECT * FROM ""@{0}"" WHERE ""Code"" = ?";
        private const string BASE_UDTDATA_QUERY = @"SELECT * FROM ""@{0}""";
        private const string SQL_GET_FIELDMETAFORB1OBJECT = "SELECT T0.\"U_ObjectType\", T0.\"U_B1TableName\", T0.\"U_ParentB1TableName\", T0.\"U_FieldMeta\" FROM \"@ZEDS_OBJECTMETA\" T0 WHERE \"U_ObjectType\" = ?";
        /// <summary>
        /// The left join yields one row per valid value, or a single row with null value columns
        /// when a field has none; ValidValuesCount repeats the count on each of those rows, and the
        /// ORDER BY keeps a field's rows adjacent, which GetNextUDFMetaFromReader relies on when it
        /// reads ahead.
        /// </summary>
        private const string SQL_GET_UDFMETAXMLFORB1TABLE = "SELECT T0.\"TableID\", T0.\"FieldID\", T0.\"AliasID\", T0.\"Descr\", T0.\"TypeID\", T0.\"EditType\", T0.\"SizeID\", T0.\"Dflt\", T0.\"NotNull\", T0.\"IndexID\", T0.\"RTable\", T0.\"RField\", (SELECT COUNT(S0.\"IndexID\") FROM UFD1 S0 WHERE S0.\"TableID\" = T0.\"TableID\" AND S0.\"FieldID\" = T0.\"FieldID\") AS \"ValidValuesCount\", T1.\"IndexID\", T1.\"FldValue\", T1.\"Descr\" FROM CUFD T0 LEFT OUTER JOIN UFD1 T1 ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" WHERE upper(T0.\"TableID\") = upper(?) ORDER BY T0.\"IndexID\", T0.\"FieldID\", T1.\"IndexID\"";
        /// <summary>
        /// Same column layout as the per-table query, narrowed to one alias, so
        /// GetNextUDFMetaFromReader can read rows from both.
        /// </summary>
        private const string SQL_GET_GETDUFMETAXMLFORSPECIFICUDF = "SELECT T0.\"TableID\", T0.\"FieldID\", T0.\"AliasID\", T0.\"Descr\", T0.\"TypeID\", T0.\"EditType\", T0.\"SizeID\", T0.\"Dflt\", T0.\"NotNull\", T0.\"IndexID\", T0.\"RTable\", T0.\"RField\", (SELECT COUNT(S0.\"IndexID\") FROM UFD1 S0 WHERE S0.\"TableID\" = T0.\"TableID\" AND S0.\"FieldID\" = T0.\"FieldID\") AS \"ValidValuesCount\", T1.\"IndexID\", T1.\"FldValue\", T1.\"Descr\" FROM CUFD T0 LEFT OUTER JOIN UFD1 T1 ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" WHERE upper(T0.\"TableID\") = upper(?) AND upper(T0.\"AliasID\") = upper(?) ORDER BY T0.\"IndexID\"";
        /// <summary>
        /// The [%ObjectName] token is turned into a bound ? marker by LoadParametersIntoCommand,
        /// using the ObjectName entry the calling methods add.
        /// </summary>
        private const string SQL_GET_SP_DEFINITION = "SELECT PROCEDURE_NAME \"Name\", 'SP' \"Type\", " +
                                                      "cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" " +
                                                      "FROM \"PROCEDURES\" Where \"SCHEMA_NAME\" = 'SBODEMOUS_CONNECTORS' and PROCEDURE_NAME = [%ObjectName]";
        private const string SQL_GET_VIEW_DEFINITION = "SELECT VIEW_NAME \"Name\", 'View' \"Type\"," +
                                                      "cast(BINTOSTR(cast(DEFINITION as binary)) as varchar) \"Definition\" " +
                                                      "FROM \"PUBLIC\".\"VIEWS\" Where \"SCHEMA_NAME\" = 'SBODEMOUS_CONNECTORS' and  VIEW_NAME = [%ObjectName]";

        // UDT insert / update
        private const string UPDATE_UDT_SQL = "UPDATE \"@{0}\" SET {1} WHERE \"Code\" = ?";
        /// <summary>
        /// {1} and {2} receive parallel lists that each start with a comma, one quoted column and
        /// one ? per extra field, so with no extra fields the statement inserts only Code and Name.
        /// </summary>
        private const string INSERT_UDT_SQL = "INSERT INTO \"@{0}\" (\"Code\", \"Name\"{1}) VALUES (?,?{2})";
        /// <summary>
        /// Casts Code to INTEGER to find the highest numeric code; Coalesce turns an empty table
        /// into 0, so the first computed code is 1, and a non-numeric Code makes the cast fail in
        /// the database.
        /// </summary>
        private const string GET_MAXVALUE_SQL = "Select Coalesce(Max(Cast(\"Code\" As INTEGER)),0) FROM \"@{0}\"";
        /// <summary>
        /// Calls a stored procedure with one bound argument; in GetNextKey the ? receives the UDT
        /// type name.
        /// </summary>
        private const string GET_NEXT_UDT_ENTRY_KEY_SQL = "CALL GET_NEXT_UDT_ENTRY_KEY_SQL(?)";
        /// <summary>
        /// Four positional markers, filled in the order Code, Name, next key value and UDT table
        /// name.
        /// </summary>
        private const string ADD_UDT_ENTRY_KEY_SQL = "INSERT INTO \"@{0}\" (\"Code\", \"Name\", \"U_zed_NextKeyVal\", \"U_zed_UDTTableName\") VALUES (?, ?, ?, ?)";

        /// <summary>
        /// {0} UDT name, {1} key, {2} action, {3} status, {4} reason; {0} and {1} also form the
        /// editLink path.
        /// </summary>
        private const string UPDATE_UDT_RESULT_XML = "<UDTEntryUpdate xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\" " +
                                                    "b1Link:editLink=\"/udt/{0}/{1}.aspx\"><action>{2}</action>" +
                                                    "<status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";

        // ATTACHMENTS
        private const string GET_ATTACHMENT_INFO_SQL = "SELECT T0.\"Line\", T0.\"srcPath\", T0.\"trgtPath\", T0.\"FileName\", T0.\"FileExt\", " +
                                                        "T0.\"Date\", T0.\"UsrID\", T1.\"U_NAME\", T0.\"Copied\", T0.\"Override\" " +
                                                        "FROM ATC1 T0 LEFT JOIN OUSR T1 ON T0.\"UsrID\" = T1.\"USERID\" WHERE (T0.\"AbsEntry\" = ?) " +
                                                        "ORDER BY T0.\"Line\"";


        /// <summary>
        /// Same shape as the update result plus a key element; placeholder {1} is used twice, once
        /// in the editLink and once as the key text.
        /// </summary>
        private const string INSERT_UDT_RESULT_XML = "<UDTEntryUpdate xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\" " +
                                                    "b1Link:editLink=\"/udt/{0}/{1}.aspx\"><key>{1}</key>" +
                                                      "<action>{2}</action>" +
                                                      "<status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";

        private const string LOADLINKEDUSER_ERROR_TEMPLATE = "<error>Failed to load object of type [{0}] Exception <![CDATA[ Message={1} StackTrace={2}]]></error>";
        private const string B1PORTALUSER_XML_TEMPLATE = "<b1portaluser>{0}<roles>{1}</roles><profile>{2}</profile></b1portaluser>";

        private const string PARAM_GET_QUERY = "@QueryName";
        private const string PARAM_OBJNAME = "ObjectName";
        private const string PARAM_CATEGORY_UNDER = "@CategoryUnder";
        private const string PARAM_CATEGORY_SPACE = "@CategorySpace";

        // parameter keys (reserved)
        private const string FORMAT_PARAM = "format";
        /// <summary>
        /// Values of the reserved format key; dataset and scalar are matched ignoring case, and any
        /// other value falls back to querydata XML.
        /// </summary>
        private const string FORMAT_PARAM_DATASET = "dataset";
        private const string BATCH_PARAM = "batch";
        public const string FORMAT_PARAM_SCALAR = "scalar";

        // Udo Type check
        private const string SQL_LOOKUP_UDO_TYPE = "SELECT \"TYPE\" FROM \"OUDO\" WHERE \"Code\" = ?";
        /// <summary>
        /// TOP 1 without ORDER BY returns whichever OADP row the database yields first.
        /// </summary>
        private const string GET_ATTACHMENT_DIRECTORY = "SELECT TOP 1 \"AttachPath\" FROM \"OADP\"";

        private const int MAXRETRIES = 3;
        private const int LOCKOUTINMINUTES = 15;
        private const string USERNAME_EXISTS = "USERNAME_ALREADY_EXISTS";
        /// <summary>
        /// {0} status text, {1} UTC time, {2} portal user name, which is repeated inside the
        /// display and edit links.
        /// </summary>
        private const string AUTHENTICATION_RESULT_TEMPLATE = "<authenticationresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><AuthenticationUTCTime>{1}</AuthenticationUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></authenticationresult>";
        private const string UPDATEPASSWORD_RESULT_TEMPLATE = "<passwordupdateresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><UpdateUTCTime>{1}</UpdateUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></passwordupdateresult>";
        private const string UPDATEUSER_RESULT_TEMPLATE = "<userupdateresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><UpdateUTCTime>{1}</UpdateUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></userupdateresult>";
        private const string INSERTUSER_RESULT_TEMPLATE = "<userinsertresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><InsertUTCTime>{1}</InsertUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></userinsertresult>";
        private const string DELETE_RESULT_TEMPLATE = "<deleteresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><DeleteUTCTime>{1}</DeleteUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></deleteresult>";
        private const string ADD_ROLE_RESULT_TEMPLATE = "<addroleresult xmlns:b1Link=\"" + B1ServerEnabler.Utils.WireNamespaces.B1Link + "\"><Status>{0}</Status><AddUTCTime>{1}</AddUTCTime><B1PortalUserName b1Link:linkType=\"object\" b1Link:choices=\"/query/GetAllB1PortalUsers.aspx\" b1Link:displayLink=\"/user/{2}.aspx\" b1Link:editLink=\"/user/{2}.aspx\">{2}</B1PortalUserName></addroleresult>";
        /// <summary>
        /// Wraps stored query text in CDATA so its quotes and angle brackets need no escaping.
        /// </summary>
        private const string QUERY_DEFN_TEMPLATE = "<querydefinition><sql><![CDATA[{0}]]></sql></querydefinition>";

        /// <summary>
        /// Kept for building header XML, creating a MapperManager and answering IsHana.
        /// </summary>
        private CompanyConnectionInfo CCI;

        #endregion sql queries

        /// <summary>
        /// Builds the B1 ODBC connection string once; no connection is opened here, and each data
        /// method creates its own connection later.
        /// </summary>
        public HanaQueryRunner(CompanyConnectionInfo cci, string language)
        {
            CCI = cci;
            ConnectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1, cci);
            this.Language = language;
        }

        #endregion Constructors and Private Member Variables
        #region Query methods
        /// <summary>
        /// Looks up a saved query by category and name, then runs it with the remaining parameters.
        /// format and batch are removed from the caller's collection first, so they are not bound
        /// as SQL parameters and are gone from that collection afterwards. format=dataset gives
        /// DataSet XML with schema, format=scalar gives the first column of the first row as text,
        /// and anything else gives querydata XML named category/queryName.
        /// </summary>
        public string RunQuery(string category, string queryName, NameValueCollection parameters, bool skipB1LinksNamespace = true)
		{
			string result = null;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
			{
				// determine output format
				string formatStr = parameters[FORMAT_PARAM];
				parameters.Remove(FORMAT_PARAM);

                string batchStr = parameters[BATCH_PARAM];
                parameters.Remove(BATCH_PARAM);
                // Only the key's presence counts, so any batch value selects the _Batch variant,
                // e.g. Orders becomes Orders_Batch.
                if (batchStr != null)
                {
                    queryName += "_Batch";
                }
				
                // RetrieveRawQuery opens and closes sapConnection itself, which leaves it closed
                // so the executors below can open the same connection again.
                string preparedQuery = RetrieveB1SqlQuery(category, queryName, parameters, sapConnection);
				
				// The comparison ignores case, so Dataset or SCALAR also select those formats.
				if ((formatStr != null) && FORMAT_PARAM_DATASET.Equals(formatStr, StringComparison.OrdinalIgnoreCase)) {
					result = ExecuteSqlQueryAsDatasetXML(preparedQuery, parameters, sapConnection);
				} else if ((formatStr != null) && FORMAT_PARAM_SCALAR.Equals(formatStr, StringComparison.OrdinalIgnoreCase)) {
					result = string.Empty;
					// Runs on a new connection rather than sapConnection; a DBNull result prints
					// as an empty string, as does the string.Empty returned when there are no
					// rows.
					result = RunSQLQueryScalar(preparedQuery, parameters).ToString();
				} else {
					// category/queryName becomes part of the queryName link, e.g. Sales and
					// TopItems give /query/Sales/TopItems.aspx? followed by the parameters.
					result = ExecuteSqlQueryAsXML(category + "/" + queryName, preparedQuery, parameters, sapConnection, skipB1LinksNamespace);
				}
			}
			return result;
		}

        /// <summary>
        /// Returns the QString text of exactly one saved query; no match, or more than one, is
        /// logged and throws B1EnablerException. The passed connection is opened here and closed in
        /// the finally block in every case, so callers get it back closed.
        /// </summary>
        private string RetrieveRawQuery(string category, string queryName, DbConnection sqlConnection)
        {
            DbDataReader reader = null;
            string rawQuery = null;
			try
			{
                OdbcCommand getQueryCommand = new OdbcCommand()
				{
					Connection = (OdbcConnection)sqlConnection,
					CommandText = SQL_GET_QUERY
				};
                // The two @CatName parameters fill the two category markers by position; ODBC
                // binds ? markers by position, so their shared name does not matter.
                getQueryCommand.Parameters.Add("@CatName", OdbcType.VarChar).Value = "B1WebAPI_" + category;
                getQueryCommand.Parameters.Add("@CatName", OdbcType.VarChar).Value = B1WEBAPI_CAT;
				getQueryCommand.Parameters.Add("@QName", OdbcType.VarChar).Value = queryName;
				sqlConnection.Open();
				reader = getQueryCommand.ExecuteReader();
				if (reader.Read())
				{
					rawQuery = (string)reader["QString"];
					// A second row means the name exists more than once across the accepted
					// categories, and that is treated as an error rather than picking one row.
					if (reader.Read())
					{
						// THAT'S BAD
                        log.Error("More than one instance of Query [" + category + "/" + queryName + "] was found.");
                        throw new B1EnablerException("More than one instance of Query [" + category + "/" + queryName  + "] was found.");
					}
				}
				else
				{
					// LOG & ERROR
					log.Error("Query [" + category + "/" + queryName + "] not found. Ensure category is contained inside category labelled B1WebAPI");
					throw new B1EnablerException("Query [" + category + "/" + queryName + "] not found. Ensure category is contained inside category labelled B1WebAPI");
				}
				// Closing an already closed reader does nothing, so the second Close in the
				// finally block is harmless and covers the exception paths.
				reader.Close();
			}
			finally
			{
				if (reader != null) {
					reader.Close();
				}
				sqlConnection.Close();
			}
			return rawQuery;
        }

        /// <summary>
        /// Returns the PROCEDURES catalogue row for one procedure name as DataSet XML; the name
        /// reaches the SQL as a bound parameter through the [%ObjectName] token.
        /// </summary>
        public string GetSPWithFilter(string spname)
        {
            string result = null;

            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                NameValueCollection queryParameters = new NameValueCollection();
                queryParameters.Add(PARAM_OBJNAME, spname);
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_SP_DEFINITION, queryParameters, sapConnection);
             }
            return result;
        }

        /// <summary>
        /// Same pattern as GetSPWithFilter, run against the VIEWS catalogue.
        /// </summary>
        public string GetViewWithFilter(string viewname)
        {
            string result = null;

            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                NameValueCollection queryParameters = new NameValueCollection();
                queryParameters.Add(PARAM_OBJNAME, viewname);
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_VIEW_DEFINITION, queryParameters, sapConnection);
            }
            return result;
        }

		/// <summary>
		/// Runs the same statement and binding as GetSPWithFilter, so both return the same XML for
		/// the same name.
		/// </summary>
		public string GetSPDefintion(string spname)
		{
			string result = null;

			using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
			{
				NameValueCollection queryParameters = new NameValueCollection();
				queryParameters.Add(PARAM_OBJNAME, spname);

				result = ExecuteSqlQueryAsDatasetXML(SQL_GET_SP_DEFINITION, queryParameters, sapConnection);
			}
			return result;
		}

		/// <summary>
		/// Runs the same statement and binding as GetViewWithFilter.
		/// </summary>
		public string GetViewDefintion(string viewname)
		{
			string result = null;

			using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
			{
				NameValueCollection queryParameters = new NameValueCollection();
				queryParameters.Add(PARAM_OBJNAME, viewname);

				result = ExecuteSqlQueryAsDatasetXML(SQL_GET_VIEW_DEFINITION, queryParameters, sapConnection);
			}
			return result;
		}

        /// <summary>
        /// Fetches the stored text and passes it through PrepareSqlStatement, which hands it back
        /// unchanged, so the result is the stored query text.
        /// </summary>
        private string RetrieveB1SqlQuery(string category, string queryName, NameValueCollection parameters, DbConnection sqlConnection)
        {
            string preparedQuery = null;
            string rawQuery = RetrieveRawQuery(category, queryName, sqlConnection);
            preparedQuery = PrepareSqlStatement(rawQuery);
			return (preparedQuery);
        }

        /// <summary>
        /// Fills a DataSet from the prepared query and serialises it with an inline XSD schema, so
        /// a reader of the XML can rebuild the column types. Opens the given connection and always
        /// closes it; null parameters are accepted as long as the SQL has no [%Name] tokens.
        /// </summary>
        private string ExecuteSqlQueryAsDatasetXML(string preparedB1Query, NameValueCollection parameters, DbConnection sqlConnection)
        {
            string result = null;
            try
            {
                sqlConnection.Open();
                OdbcCommand sapCommand = (OdbcCommand)sqlConnection.CreateCommand();
                sapCommand.CommandText = preparedB1Query;
                LoadParametersIntoCommand(parameters, sapCommand);
                OdbcDataAdapter sapAdapter = new OdbcDataAdapter(sapCommand);
                DataSet dataSet = new DataSet();
                sapAdapter.Fill(dataSet);
                StringBuilder stringBuilder = new StringBuilder();
                TextWriter textWriter = new StringWriter(stringBuilder);
                // WriteSchema places the schema ahead of the data in the same document.
                dataSet.WriteXml(textWriter, XmlWriteMode.WriteSchema);
                textWriter.Close();
                result = stringBuilder.ToString();
            }
            finally
            {
                sqlConnection.Close();
            }

            return result;

        }

        /**
         * ADDED TO WORK WITH THE EDITS FOR AUTHENTICATION AND USER  
         */
		public string ExecuteSqlQueryAsDatasetXML(string preparedB1Query, NameValueCollection parameters)
        {
            string result = string.Empty;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryAsDatasetXML(preparedB1Query, parameters, sapConnection);
            }
            return result;
        }

		/// <summary>
		/// Returns the text unchanged; RetrieveB1SqlQuery and GetB1ObjectChoices pass their SQL
		/// through here before it is run.
		/// </summary>
		private static string PrepareSqlStatement(string rawQuery)
		{
			// we can preload entire queries here if we need do
			return rawQuery;
		}

        /// <summary>
        /// Quotes a table name for use inside a double-quoted identifier
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Doubles each embedded double quote so the name cannot end the surrounding quoted
            // identifier early: a"b becomes a""b. Null passes through as null.
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        #endregion Query methods
        #region UDT Methods

        /// <summary>
        /// Returns one UDT row as entry XML; the connection is created here and opened and closed
        /// by RetrieveUDTRowAsXML.
        /// </summary>
        public string GetUDTRecordXML(string udtName, string key)
		{
			string result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
			{
                result = RetrieveUDTRowAsXML(udtName, key, sqlConnection);
			}
			return result;
		}

        /// <summary>
        /// Returns every row of a UDT, each as an entry element inside a UDTdata element.
        /// </summary>
        public string GetUDTRecordsXML(string udtType)
        {
            string result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                result = RetrieveUDTAsXML(udtType, sqlConnection);
            }
            return result;
        }

        /// <summary>
        /// Reads all rows with KeyInfo so the schema table carries BaseColumnName, which names each
        /// child element. A blank base name becomes COLUMN_ plus the column index, and spaces
        /// become underscores, e.g. 'Unit Price' gives Unit_Price. An empty table still yields an
        /// empty UDTdata element.
        /// </summary>
        private string RetrieveUDTAsXML(string udtName, DbConnection sqlConnection)
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            try
            {
                sqlConnection.Open();
                OdbcCommand cmd = (OdbcCommand)sqlConnection.CreateCommand();
                // The table name is formatted into the statement, so QuoteIdentifier guards the
                // quoted identifier before it is placed after the @.
                string sql = String.Format(BASE_UDTDATA_QUERY, QuoteIdentifier(udtName));
                cmd.CommandText = sql;
                reader = cmd.ExecuteReader(CommandBehavior.KeyInfo);

                DataTable schemaTable = reader.GetSchemaTable();
                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("UDTdata");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);


                while (reader.Read())
                {
                    
                    writer.WriteStartElement(TAGNAME_UDT_ENTRY);
                    
                    // GetValues fills the array in column order, which matches the schema table
                    // rows by the same index i.
                    Object[] values = new Object[reader.FieldCount];
                    reader.GetValues(values);
                    for (int i = 0; i < values.Length; i++)
                    {
                        if (values[i] == null)
                        {
                            continue;
                        }

                        string baseColname = (schemaTable.Rows[i]["BaseColumnName"] == DBNull.Value) ? null : (string)schemaTable.Rows[i]["BaseColumnName"];
                        string refinedName = (string.IsNullOrEmpty(baseColname)) ? "COLUMN_" + i : baseColname;
                        refinedName = refinedName.Replace(" ", "_");
                        writer.WriteStartElement(refinedName);
                        // Database nulls arrive as DBNull, whose string form is empty, so such
                        // columns come out as empty elements.
                        writer.WriteString(values[i].ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                sqlConnection.Close();
            }

            return strBuilder.ToString();

        }

        /// <summary>
        /// Fetches the row whose Code equals key and writes its columns under one entry element
        /// with an editLink of /udt/{udtName}/{key}.aspx. When no row matches, the entry element is
        /// still written, holding only the namespace declaration and no editLink, so callers must
        /// test for child elements rather than for an empty string.
        /// </summary>
        private string RetrieveUDTRowAsXML(string udtName, string key, DbConnection sqlConnection)
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            try
            {
                sqlConnection.Open();
                OdbcCommand cmd = (OdbcCommand)sqlConnection.CreateCommand();
				string sql = String.Format(BASE_UDT_QUERY, QuoteIdentifier(udtName));
                cmd.CommandText = sql;
                // Only the key is bound as a parameter; the table name is part of the SQL text.
                cmd.Parameters.AddWithValue("@key", key);

                reader = cmd.ExecuteReader(CommandBehavior.KeyInfo);

                DataTable schemaTable = reader.GetSchemaTable();
                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement(TAGNAME_UDT_ENTRY);
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                if (reader.Read())
                {
                    // write out link stuff childnode for the UDT Entry
                    
                    writer.WriteAttributeString("b1Link", "editLink", null, "/udt/" + udtName + "/" + key + ".aspx");
                    
					Object[] values = new Object[reader.FieldCount];
					reader.GetValues(values);
					for (int i = 0; i < values.Length; i++)
					{
						if (values[i] == null)
						{
							continue;
						}

						string baseColname = (schemaTable.Rows[i]["BaseColumnName"] == DBNull.Value) ? null : (string)schemaTable.Rows[i]["BaseColumnName"];
						string refinedName = (string.IsNullOrEmpty(baseColname)) ? "COLUMN_" + i : baseColname;
						refinedName = refinedName.Replace(" ", "_");
						writer.WriteStartElement(refinedName);
						writer.WriteString(values[i].ToString());
						writer.WriteEndElement();
					}
                }
                writer.WriteEndElement();
                writer.Flush();
            }
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				sqlConnection.Close();
			}

            return strBuilder.ToString();
        }

        #endregion UDT Methods
        #region XML building methods

        /// <summary>
        /// Assigns new empty collections through the ColNames, DocEntryColumns and Mappers
        /// properties, replacing the existing instances rather than clearing them.
        /// </summary>
        public void Reset()
        {
            ColNames = new List<string>();
            DocEntryColumns = new Dictionary<string, int>();
            Mappers = new ArrayList();
        }

        /// <summary>
        /// Runs caller-supplied SQL and returns querydata XML; queryname only feeds the queryName
        /// attribute link.
        /// </summary>
        public string RunSQLQuery(string queryname, string preparedQuery, NameValueCollection parameters)
        {
            string result = null;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryAsXML(queryname, preparedQuery, parameters, sapConnection);
            }

            return result;
        }

        /// <summary>
        /// Produces querydata XML: a root carrying the b1Link namespace and a queryName link of
        /// /query/{name}.aspx?{params}, the header XML from BuildHeaderXML, then a data element
        /// with one BuildRowXML entry per row, numbered from 1. KeyInfo is requested so the reader
        /// exposes base column details for the header. The connection is opened here and closed in
        /// finally even on error.
        /// </summary>
        private string ExecuteSqlQueryAsXML(string queryName, string preparedB1Query, NameValueCollection parameters, DbConnection sqlConnection, bool skipB1LinksNamespace = false)
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            try
            {
                sqlConnection.Open();
                OdbcCommand sapCommand = (OdbcCommand)sqlConnection.CreateCommand();
                sapCommand.CommandText = preparedB1Query;
                // Must run before ExecuteReader because it rewrites CommandText, replacing [%Name]
                // tokens with ? markers.
                LoadParametersIntoCommand(parameters, sapCommand);
                reader = sapCommand.ExecuteReader(CommandBehavior.KeyInfo);
                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("querydata");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                // When called from RunQuery, the collection no longer holds format or batch, so
                // the link omits them.
                string paramString = GenerateParamString(parameters);
                writer.WriteAttributeString("queryName", "/query/" + queryName + ".aspx" + "?" + paramString);
                // write column headers
                writer.WriteRaw(BuildHeaderXML(reader, false, CCI));

                // Rows go inside data, after the header markup written raw just above, which is
                // inserted unescaped and so must be well-formed on its own; rowNum counts only
                // rows actually read.
                writer.WriteStartElement("data");
                int rowNum = 1;
                while (reader.Read())
                {
                    BuildRowXML(reader, writer, rowNum, false, Language);
                    rowNum++;
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                sqlConnection.Close();
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Assigns parameters to command
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="sqlCommand"></param>
        private void LoadParametersIntoCommand(NameValueCollection parameters, OdbcCommand sqlCommand)
        {
            // retrieve parameter names from query
            // AND NAMEVALUE COLLECTION
            string matchPattern = "\\[%[\\w]*\\]";
            // The pattern matches [% followed by word characters and ], so a token such as [%Card
            // Code] with a space is not recognised and stays in the SQL text. Each token found is
            // bound from parameters by its bare name, then every copy of it in CommandText becomes
            // ?, so markers line up with tokens in the order they appear.
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;

            Regex rx = new Regex(matchPattern, options);

            MatchCollection matches = rx.Matches(sqlCommand.CommandText);

            // Example: a=[%X] AND b=[%Y] OR c=[%X] gives matches X, Y, X; the first X pass turns
            // both X tokens into ?, the second X pass replaces nothing, and parameters X, Y, X
            // bind to the three markers in order.
            foreach (Match match in matches)
            {
                string raw = match.Value;
                if (raw == null)
                {
                    break;
                }

                if (string.Empty.Equals(raw))
                {
                    break;
                }

             
                string res = raw.Replace("[%", "").Replace("]", "");
    
                // A name missing from the collection binds as SQL NULL instead of failing; a key
                // added more than once yields its values joined by commas.
                if (parameters[res] == null)
                {
                    sqlCommand.Parameters.AddWithValue(res, DBNull.Value);
                }
                else
                {
                    sqlCommand.Parameters.AddWithValue(res, parameters[res]);
                }

                string queryParameter = "?";
                sqlCommand.CommandText = sqlCommand.CommandText.Replace(raw, queryParameter);
            }

            // Fallback for SQL written with bare ? markers: every entry is bound in the
            // collection's insertion order, so callers must add values in the order the markers
            // appear; the @ prefix has no effect on binding because ODBC binds ? markers by
            // position.
            if (parameters != null && matches.Count == 0 && parameters.Count > 0)
            {
                foreach (string name in parameters.Keys)
                {
                    string queryParameter = name.StartsWith("@") ? name : "@" + name;
                    if (parameters[name] == null)
                    {
                        sqlCommand.Parameters.AddWithValue(queryParameter, DBNull.Value);
                    }
                    else
                    {
                        sqlCommand.Parameters.AddWithValue(queryParameter, parameters[name]);
                    }
                }
            }

        }


        /// <summary>
        /// Returns the first column of the first row on a new connection; no rows gives
        /// string.Empty, and a null value gives DBNull.
        /// </summary>
        public object RunSQLQueryScalar(string preparedQuery, NameValueCollection parameters)
        {
            object result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryScalar(preparedQuery, parameters, sqlConnection);
            }

            return result;
        }

        private object ExecuteSqlQueryScalar(string preparedQuery, NameValueCollection parameters, OdbcConnection sqlConnection)
        {
            object result = null;
            try
            {
                sqlConnection.Open();
                OdbcCommand sapCommand = sqlConnection.CreateCommand();
                sapCommand.CommandText = preparedQuery;
                LoadParametersIntoCommand(parameters, sapCommand);
                // ExecuteScalar yields null when there are no rows; mapping that to string.Empty
                // means callers test for an empty string rather than null, as GetNextKey does.
                result = sapCommand.ExecuteScalar();
                if (result == null)
                {
                    result = string.Empty;
                }
            }
            finally
            {
                sqlConnection.Close();
            }

            return result;
        }

        #endregion XML building methods

        #region Update&Insert methods

        /// <summary>
        /// Runs one non-query statement on its own connection and returns the affected row count; a
        /// failure is logged and rethrown with its original stack.
        /// </summary>
        public int RunUpdateSql(string preparedSql, NameValueCollection parameters)
        {
            int result = -1;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                try
                {
                    log.Debug("Starting Update SQL");
                    result = ExecuteUpdateSql(preparedSql, parameters, sqlConnection);
                    log.Debug("Committed Updated SQL");
                }
                catch
                {
                    log.Debug("Updated SQL failed.  Rolled back transaction.");
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Binds the parameters and executes without attaching a transaction; the OdbcTransaction
        /// overload further down is the one used by UDT inserts and updates.
        /// </summary>
        private int ExecuteUpdateSql(string preparedSql, NameValueCollection parameters, OdbcConnection connection)
        {
            OdbcCommand sapCommand = connection.CreateCommand();
            sapCommand.Connection = connection;
            sapCommand.CommandText = preparedSql;
            LoadParametersIntoCommand(parameters, sapCommand);

            return sapCommand.ExecuteNonQuery();
        }

        #endregion Update&Insert methods

        #region Q & M

        // DATA MIGRATION & COMBINED QUERY & MAPPER METHODS FROM HERE...

        // COMING FROM QUERY AND MAPPER BELOW

        public string GetB1ObjectChoices(string b1ObjectTypeString, NameValueCollection parameters)
        {
            // MapperManager supplies the choice-list SQL for the object type string.
            // format=dataset gives DataSet XML; anything else gives querydata named
            // _GetB1ObjectChoicesFor plus the type. The connections created inline are opened and
            // closed by the executors.
            MapperManager mapperManager = new MapperManager(CCI);
            string sql = mapperManager.GetB1ObjectChoicesSqlQuery(b1ObjectTypeString);

            string formatStr = parameters[FORMAT_PARAM];

            if ((formatStr != null) && FORMAT_PARAM_DATASET.Equals(formatStr, StringComparison.OrdinalIgnoreCase))
            {
                return ExecuteSqlQueryAsDatasetXML(PrepareSqlStatement(sql), parameters, new OdbcConnection(ConnectionString));
            }

            return ExecuteSqlQueryAsXML("_GetB1ObjectChoicesFor" + b1ObjectTypeString, PrepareSqlStatement(sql), parameters, new OdbcConnection(ConnectionString));
        }

        // THIS IS TAKEN FROM THE B1 CLASS 
        public string InsertUDTRecordXML(string udtType, string dataXML, string udtCode = "")
        {
            // Inserts one UDT row inside a local transaction that is committed when
            // DoUDTRecordInsert returns, or rolled back with the exception rethrown. A non-blank
            // udtCode becomes the new Code when codes are generated.
            string result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    result = DoUDTRecordInsert(udtType, dataXML, trans, udtCode);
                    trans.Commit();
                }catch (Exception)
                {
                    trans.Rollback();
                    throw;
                }finally
                {
                    sqlConnection.Close();
                }
            }
            return result;
        }

		/// <summary>
		/// Turns entry XML into one INSERT on the caller's transaction and returns insert-result
		/// XML. Code and Name come either from a generated key (udtCode or GetNextKey, with Name
		/// equal to Code) or, with GenerateCode="false", from the document through
		/// ExtractUDTCodeName. Every other child element becomes a column of the same name with its
		/// inner text as value: children U_Qty=5 and U_Note=a with code 00000012 give ("Code",
		/// "Name","U_Qty","U_Note") VALUES (?,?,?,?) bound to 00000012, 00000012, 5, a.
		/// </summary>
		private string DoUDTRecordInsert(string udtType, string dataXML, OdbcTransaction trans, string udtCode = "")
        {
           log.Debug("DoUDTRecordInsert Hana Query Runner");

            bool generateCode = true;
            string code = string.Empty;
            string name = string.Empty;
            XDocument documentXDoc = XDocument.Parse(dataXML);
            log.Debug("DoUDTRecordInsert check for Attribute Generate Code");
            // Generation stays on unless the attribute is present; Convert.ToBoolean accepts true
            // or false in any letter case and throws FormatException for any other text.
            if (documentXDoc.Descendants(TAGNAME_UDT_ENTRY).FirstOrDefault(el => el.Attribute("GenerateCode") != null) != null)
            {
                log.Debug("DoUDTRecordInsert dataXML has the attribute GenerateCode Value. Value is " + generateCode.ToString());
                generateCode = Convert.ToBoolean(documentXDoc.Root.Attribute("GenerateCode").Value);
            }

            try
            {
                if (generateCode)
                {
                   // GetNextKey runs on its own connection, outside trans, so the sequencer query
                   // is not part of this insert's transaction.
                   code = String.IsNullOrWhiteSpace(udtCode) ? GetNextKey(udtType) : udtCode;
                    name = code;
                }
                else
                {
                    KeyValuePair<string, string> keyValues = QueryUtilities.ExtractUDTCodeName(documentXDoc);
                    code = keyValues.Key.ToString();
                    name = keyValues.Value.ToString();
                }

                NameValueCollection parameters = new NameValueCollection();

                XmlDocument dataDoc = new XmlDocument();
                dataDoc.LoadXml(dataXML);

                string rootNodeName = dataDoc.DocumentElement.LocalName;
                if (rootNodeName != TAGNAME_UDT_ENTRY)
                {
                    throw new B1EnablerException("Attempting to update a UDT with not UDT XML.  Root node of XML document was <" + rootNodeName + ">");
                }

                // key and keyName are added first so they bind to the two leading ? markers for
                // Code and Name; column values follow in element order.
                parameters.Add("key", code);
                parameters.Add("keyName", name);

                XmlNodeList nodes = dataDoc.DocumentElement.ChildNodes;
                StringBuilder listFields = new StringBuilder();
                StringBuilder listValues = new StringBuilder();
                foreach (XmlNode node in nodes)
                {
                    // Code and Name are skipped since those values are explicitly entered in the insert statement
                    if (node.LocalName != "Code" && node.LocalName != "Name")
                    {
                        listFields.Append(",\"");
                        listFields.Append(node.LocalName);
                        listFields.Append("\"");

                        listValues.Append(",?");

                        // A second element with the same name adds its value to the existing key,
                        // joined by a comma, instead of adding an entry, leaving fewer bound
                        // values than ? markers.
                        parameters.Add(node.LocalName, node.InnerText);
                    }
                }

                // udtType is upper-cased before quoting, so orders and ORDERS both target the
                // "@ORDERS" table.
                string sql = string.Format(INSERT_UDT_SQL, QuoteIdentifier(udtType.ToUpper()), listFields.ToString(), listValues.ToString());
                ExecuteUpdateSql(sql, parameters, trans);
                // The new code appears both in the editLink and in the key element; batches pass
                // this string to AddInsertResultToNewKeyMap.
                return String.Format(INSERT_UDT_RESULT_XML, udtType, code, "Insert", "Success","");
            }
            catch (Exception e)
            {
                log.Error(e);
                throw e;
            }
        }


        /// <summary>
        /// Asks the sequencer procedure for the next number for udtType. An empty answer means no
        /// sequencer row yet: the highest numeric Code in the sequencer table plus one becomes the
        /// new row's Code and Name, 2 is stored as its next value against udtType, and 1 is used
        /// now. The number is padded to eight digits, e.g. 42 becomes 00000042.
        /// </summary>
        private string GetNextKey(string udtType)
        {
            NameValueCollection parameters = new NameValueCollection();
			// to handle multiple UDT sequencers
            parameters.Add("udtTypeSelect", udtType);

            // The CALL has one bare ? marker, bound to udtTypeSelect by position through the
            // fallback in LoadParametersIntoCommand.
            object res = RunSQLQueryScalar(String.Format(GET_NEXT_UDT_ENTRY_KEY_SQL, string.Format("{0}_UDT_SEQUENCER", B1EnablerModule.UdtPrefix)), parameters);

            if (res == null || res as string == "")
            {
                string sqlMaxKey = String.Format(GET_MAXVALUE_SQL, string.Format("{0}_UDT_SEQUENCER", B1EnablerModule.UdtPrefix));
                // Null parameters are fine here because the MAX query has no markers;
                // Convert.ToInt32 accepts whatever numeric type the driver returns.
                int nextCode = Convert.ToInt32(RunSQLQueryScalar(sqlMaxKey, null)) + 1;

                NameValueCollection addParameters = new NameValueCollection();
                addParameters.Add("code", nextCode.ToString());
                addParameters.Add("code2", nextCode.ToString());
                addParameters.Add("key", "2");
                addParameters.Add("udtType", udtType);
                // The insert goes through RunSQLQueryScalar, so it runs on its own connection; its
                // four values bind in insertion order to Code, Name, U_zed_NextKeyVal and
                // U_zed_UDTTableName.
                RunSQLQueryScalar(String.Format(ADD_UDT_ENTRY_KEY_SQL, string.Format("{0}_UDT_SEQUENCER", B1EnablerModule.UdtPrefix)), addParameters);
            }
            // DBNull also gives 1 but adds no sequencer row; any other answer must box as Int32
            // for the cast to succeed.
            int keyNumber = (res is DBNull || res as string== "") ? 1 : (int)res;
            string keyString = keyNumber.ToString("00000000");

            return keyString;
        }

        /// <summary>
        /// Transaction-bound overload: ADO.NET requires a command on a connection with a pending
        /// local transaction to carry that transaction, so both Connection and Transaction come
        /// from trans.
        /// </summary>
        private int ExecuteUpdateSql(string preparedSql, NameValueCollection parameters, OdbcTransaction trans)
        {
			OdbcConnection conn = trans.Connection;
            OdbcCommand cmd = conn.CreateCommand();
            cmd.Connection = conn;
            cmd.Transaction = trans;
            cmd.CommandText = preparedSql;
            LoadParametersIntoCommand(parameters, cmd);

            return cmd.ExecuteNonQuery();
        }
        #endregion Q & M

        #region query search methods
        /// <summary>
        /// Names of the queries in the category named exactly B1WebAPI, as DataSet XML; null
        /// parameters are fine since the SQL has no markers.
        /// </summary>
        public string GetAllQueries()
        {
            string result = null;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_ALL_QUERIES, null, sapConnection);
            }

            return result;
        }

        /// <summary>
        /// Category names with the B1WebAPI prefix stripped, as DataSet XML.
        /// </summary>
        public string GetCategories()
        {
            string result = null;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_QUERY_CATEGORIES, null, sapConnection);
            }

            return result;
        }

        public string GetAllQueries(string category)
        {
            string result = null;
            using (OdbcConnection sapConnection = new OdbcConnection(ConnectionString))
            {
                NameValueCollection queryParameters = new NameValueCollection();
                queryParameters.Add("@1", "B1WebAPI_" + category);
                queryParameters.Add("@2", "B1WebAPI " + category);
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_ALL_QUERIES_FOR_CATEGORY, queryParameters, sapConnection);
            }

            return result;
        }

        #endregion query search methods

        #region Query Management Methods
        public string UpdateQuery(string category, int[] queryKey, string dataXML)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the stored text of one saved query wrapped in a querydefinition element.
        /// </summary>
        public string GetQueryDefinition(string category, string queryName)
        {
            string definition = null;
			using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                definition = RetrieveRawQuery(category, queryName, sqlConnection);
            }
            
			// RetrieveRawQuery already throws when no row is found, so this branch is reached only
			// for a query whose stored text is empty.
			if (string.IsNullOrEmpty(definition))
            {
            	log.Error("Query \"" + category + "-->" + queryName + "\" was not found");
				throw new B1EnablerException("Query \"" + category + "-->" + queryName + "\" was not found");
            }
			
			return string.Format(QUERY_DEFN_TEMPLATE, definition);
        }

        /// <summary>
        /// Returns IntrnalKey and QCategory of the single matching query as a two-element array,
        /// using the same two category alternatives as RetrieveRawQuery; zero or several matches
        /// throw instead of returning the -1 values.
        /// </summary>
        public int[] GetQueryKey(string category, string queryName)
        {
            int[] key = {-1, -1};
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                OdbcDataReader reader = null;
				try
			    {
                    OdbcCommand getQueryKeyCommand = new OdbcCommand();
                    getQueryKeyCommand.Connection = sqlConnection;
                    getQueryKeyCommand.CommandText = SQL_GET_QUERY_KEY;
                    getQueryKeyCommand.Parameters.Add("@CatName", OdbcType.VarChar).Value = "B1WebAPI_" + category;
                    getQueryKeyCommand.Parameters.Add("@CatName", OdbcType.VarChar).Value = B1WEBAPI_CAT;
                    getQueryKeyCommand.Parameters.Add("@QName", OdbcType.VarChar).Value = queryName;
                    sqlConnection.Open();
                    reader = getQueryKeyCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        // These casts require the driver to return both columns as Int32.
                        key[0] = (int)reader["IntrnalKey"];
                        key[1] = (int)reader["QCategory"];
                        if (reader.Read())
                        {
                            // THAT'S BAD
                            log.Error("More than one instance of Query [" + queryName + "] was found.");
                            throw new B1EnablerException("More than one instance of Query [" + queryName + "] was found.");
                        }
                    }
                    else
                    {
                        // LOG & ERROR
                        log.Error("Query [" + queryName + "] not found. Ensure category is contained inside category labelled B1WebAPI");
                        throw new B1EnablerException("Query [" + queryName + "] not found. Ensure category is contained inside category labelled B1WebAPI");
                    }
                    reader.Close();
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    sqlConnection.Close();
                }
            }
            return key;
        }

        #endregion Query Management Methods

        #region UdtManager
		#region Update Methods
		
        /// <summary>
        /// Updates one UDT row under a local transaction; commits on success, and logs, rolls back
        /// and rethrows on any failure.
        /// </summary>
        public string UpdateUDTRecordXML(string udtType, string key, string dataXML)
        {
            string result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    result = DoUDTRecordUpdate(udtType, key, dataXML, trans);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            return result;
        }

        public string DoUDTRecordUpdate(string udtType, string key, string dataXML, OdbcTransaction trans)
        {
            try
            {
                NameValueCollection parameters = new NameValueCollection();
                XmlDocument dataDoc = new XmlDocument();
                dataDoc.LoadXml(dataXML);


                string rootNodeName = dataDoc.DocumentElement.LocalName;
                if (rootNodeName != TAGNAME_UDT_ENTRY)
                {
                    throw new B1EnablerException("Attempting to update a UDT with not UDT XML.  Root node of XML document was <" + rootNodeName + ">");
                }
                XmlNodeList nodes = dataDoc.DocumentElement.ChildNodes;
                StringBuilder listFields = new StringBuilder();
                foreach (XmlNode node in nodes)
                {
                    listFields.Append("\"");
                    listFields.Append(node.LocalName);
                    listFields.Append("\" = ?");
                    listFields.Append(", ");

                    parameters.Add(node.LocalName, node.InnerText);
                }
                // Drops the trailing ", " left by the loop; an entry with no children has length
                // 0, so ToString(0, -2) throws ArgumentOutOfRangeException.
                string changedFields = listFields.ToString(0, listFields.Length - 2);

                string sql = String.Format(UPDATE_UDT_SQL, QuoteIdentifier(udtType.ToUpper()), changedFields);


                // Added after the field values so it binds to the WHERE marker, the last ? in the
                // statement.
                parameters.Add("key", key);

                log.Debug(sql);

                int result = ExecuteUpdateSql(sql, parameters, trans);
                if (result == 0)
                {
                    throw new B1EnablerException(String.Format("Failed to updated a record in table {0} with a key of {1}.", udtType, key));
                }

                return String.Format(UPDATE_UDT_RESULT_XML, udtType, key, "Update", "Success", "");

            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw ex;
            }
        }

        #endregion Update Methods

        #region Attachment
        /// <summary>
        /// Loads every line of attachment entry absoluteEntry, ordered by Line, into an
        /// AttachmentInfo; an entry with no lines adds no attachments. Columns are read by ordinal,
        /// so the column order in GET_ATTACHMENT_INFO_SQL must stay in step with the indexes below.
        /// </summary>
        public AttachmentInfo GetAttachmentInfo(int absoluteEntry) 
        {
            OdbcDataReader reader = null;
            AttachmentInfo result = new AttachmentInfo();
            result.AbsEntry = absoluteEntry;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                OdbcCommand cmd = new OdbcCommand();
                cmd.Connection = sqlConnection;
                cmd.CommandText = GET_ATTACHMENT_INFO_SQL;
                sqlConnection.Open();

                cmd.Parameters.AddWithValue("AbsEntry", absoluteEntry);
                reader = cmd.ExecuteReader(CommandBehavior.KeyInfo);
                while (reader.Read())
                {
                    Attachment attachment = new Attachment();
                    attachment.AbsEntry = result.AbsEntry;

                    attachment.Line = reader.GetInt32(0);
                    attachment.SourcePath = reader.GetString(1);
                    attachment.TargetPath = reader.GetString(2);
                    attachment.FileName = reader.GetString(3);
                    attachment.FileExtension = reader.GetString(4);
                    attachment.Date = reader.GetDateTime(5);
                    // UsrID and U_NAME may be null and map to 0 and an empty string; the other
                    // columns use typed getters, which throw on DBNull.
                    attachment.UserID = (reader.IsDBNull(6) ? 0 : reader.GetInt32(6));
                    attachment.UserName = (reader.IsDBNull(7) ? string.Empty : reader.GetString(7));

                    string copied = reader.GetString(8);
                    // Copied and Override are Y/N flags; anything but Y, in any letter case, reads
                    // as false.
                    attachment.Copied = "Y".Equals(copied, StringComparison.CurrentCultureIgnoreCase);

                    string overrideFile = reader.GetString(9);
                    attachment.Override = "Y".Equals(overrideFile, StringComparison.CurrentCultureIgnoreCase);

                    result.Attachments.Add(attachment);
                }
            }
            return result;
        }

        /// <summary>
        /// Single-line variant: the splice makes the filter (AbsEntry = ?) AND (Line = ?) before
        /// ORDER BY, and the two values bind in the order they were added. Returns querydata XML
        /// named _GetAttachmentInfo.
        /// </summary>
        public string GetAttachmentInfo(string absoluteEntry, string line) 
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("AbsEntry", absoluteEntry);
            parameters.Add("Line", line);
            string lineSql = GET_ATTACHMENT_INFO_SQL.Replace("ORDER BY", "AND (T0.\"Line\" = ?) ORDER BY");
            return ExecuteSqlQueryAsXML("_GetAttachmentInfo", lineSql, parameters, new OdbcConnection(ConnectionString));
        }
        #endregion Attachment

        
        /// <summary>
        /// Reads all UDFs of b1table, matched ignoring case, with their valid values, and
        /// serialises the list with XmlSerializer without an XML declaration. An exception while
        /// reading a field is logged and the loop continues with the next row.
        /// </summary>
        public string GetUDFMetaXMLForB1Table(string b1table) 
        {
            StringBuilder builder = new StringBuilder();
            List<UDFMeta> udts = new List<UDFMeta>();

            OdbcTransaction trans = null;
            OdbcDataReader reader = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_UDFMETAXMLFORB1TABLE;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                cmd.Parameters.AddWithValue("p0", b1table);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        UDFMeta udfMeta = GetNextUDFMetaFromReader(reader);
                        udts.Add(udfMeta);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                }
            }
            // XmlSerializer names the root after List<UDFMeta>, giving an ArrayOfUDFMeta element.
            XmlSerializer serializer = new XmlSerializer(typeof(List<UDFMeta>));

            XmlWriterSettings ws = new XmlWriterSettings();
            ws.OmitXmlDeclaration = true;
            ws.Encoding = Encoding.UTF8;
            XmlWriter writer = XmlWriter.Create(builder, ws);
            serializer.Serialize(writer, udts);
            return builder.ToString();
        }

        // gets UDF meta XML for a specific UDF
        public string GetUDFMetaXMLForSpecificUDF(string b1table, string udfName) 
        {
            // Serialises only the first field matching table and alias, both compared ignoring
            // case; with no match udfMeta stays null and that null is what gets serialised.
            StringBuilder builder = new StringBuilder();
            OdbcDataReader reader = null;
            OdbcTransaction trans = null;
            UDFMeta udfMeta = null;

            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_GETDUFMETAXMLFORSPECIFICUDF;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                cmd.Parameters.AddWithValue("tableID", b1table);
                cmd.Parameters.AddWithValue("alias", udfName);
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    udfMeta = GetNextUDFMetaFromReader(reader);
                }
            }

            XmlSerializer serializer = new XmlSerializer(typeof(UDFMeta));

            XmlWriterSettings ws = new XmlWriterSettings();
            ws.OmitXmlDeclaration = true;
            ws.Encoding = Encoding.UTF8;
            XmlWriter writer = XmlWriter.Create(builder, ws);
            serializer.Serialize(writer, udfMeta);
            return builder.ToString();
        }

        // reads all fields of a UDF's metadata, including its valid values
        private UDFMeta GetNextUDFMetaFromReader(OdbcDataReader reader)
        {
            object[] average = new Object[16];
            reader.GetValues(average);
            // Maps ordinals 0 to 11 of the current row onto the field's properties, then collects
            // valid values from columns 14 and 15, advancing the reader once for each extra value.
            UDFMeta udfMeta = new UDFMeta();
            udfMeta.B1TableName = (reader.IsDBNull(0)) ? null : reader.GetString(0);
            udfMeta.FieldNumber = (!reader.IsDBNull(1)) ? reader.GetInt16(1) : 0;
            // AliasID is stored without a prefix; the field name adds U_, so alias Qty becomes
            // U_Qty.
            udfMeta.FieldName = (reader.IsDBNull(2)) ? null : "U_" + reader.GetString(2);
            udfMeta.Description = (reader.IsDBNull(3)) ? null : reader.GetString(3);
            string fieldType = (reader.IsDBNull(4)) ? null : reader.GetString(4);
            // The first character of TypeID is cast to the enum by its character code, so the
            // enum's members must carry those codes; a null or empty TypeID gives Alpha, and
            // EditType likewise falls back to None.
            udfMeta.UDFType = (fieldType != null && fieldType.Length > 0) ? (B1UDFTypeEnum)fieldType[0] : B1UDFTypeEnum.Alpha;
            string editType = (reader.IsDBNull(5)) ? null : reader.GetString(5);
            udfMeta.EditType = (editType != null && editType.Length > 0) ? (B1EditTypeEnum)editType[0] : B1EditTypeEnum.None;
            udfMeta.MaxSize = (!reader.IsDBNull(6)) ? reader.GetInt16(6) : 0;
            udfMeta.DefaultValueString = (reader.IsDBNull(7)) ? null : reader.GetString(7);
            string fieldRequired = (reader.IsDBNull(8)) ? null : reader.GetString(8);
            // NotNull and IndexID hold Y or N; only Y, in any letter case, counts as true.
            udfMeta.IsRequired = "Y".Equals(fieldRequired, StringComparison.InvariantCultureIgnoreCase);
            string fieldIndexed = (reader.IsDBNull(9)) ? null : reader.GetString(9);
            udfMeta.IsIndexed = "Y".Equals(fieldIndexed, StringComparison.InvariantCultureIgnoreCase);
            udfMeta.LinkedTable = (reader.IsDBNull(10)) ? null : reader.GetString(10);
            udfMeta.LinkedFieldNumber = (!reader.IsDBNull(11)) ? reader.GetInt16(11) : 0;
            long validValueCount;
            // COUNT comes back as a 64-bit integer, hence GetInt64.
            validValueCount = reader.GetInt64(12);
            // With a count of 3 the loop takes a value from the current row, reads, takes the
            // second, reads, takes the third and stops on that row, so the caller's next Read
            // lands on the following field. A count of 0 reads nothing from the null-valued joined
            // row.
            for (int i = 1; i <= validValueCount; i++)
            {
                UDFValidValue validValue = new UDFValidValue();
                validValue.Value = (reader.IsDBNull(14)) ? null : reader.GetString(14);
                validValue.Description = (reader.IsDBNull(15)) ? null : reader.GetString(15);
                udfMeta.ValidValues.Add(validValue);
                if (i < validValueCount)
                    reader.Read();
            }
            return udfMeta;
        }

        /// <summary>
        /// Lists every OUDO row as a UDO element with a running id from 1 and a displayLink of
        /// /udo/{Code}.aspx; TYPE '1' is written as Master Data and any other value gets the other
        /// fixed label. The read runs inside a transaction that the finally block commits after
        /// closing the reader.
        /// </summary>
        public string GetUDOListXML() 
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            OdbcTransaction trans = null;
            OdbcConnection sqlConnection = null;
            try
            {
                sqlConnection = new OdbcConnection(ConnectionString);
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_ALL_UDOS;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                reader = cmd.ExecuteReader();

                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("UDOList");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                // dump out the results
                int id = 1;
                while (reader.Read())
                {
                    writer.WriteStartElement("UDO");
                    writer.WriteAttributeString("id", id.ToString());
                    writer.WriteAttributeString("b1Link", "linkType", null, "UDO");
                    string link = "/udo/" + reader.GetString(0) + ".aspx";
                    writer.WriteAttributeString("b1Link", "displayLink", null, link);
                    writer.WriteElementString("Code", reader.GetString(0));
                    writer.WriteElementString("Name", reader.GetString(1));
                    writer.WriteElementString("TableName", reader.GetString(2));
                    var typedesc = reader.GetString(3).Equals("1") ? "Master Data" : "Documnent";
                    writer.WriteElementString("Type", typedesc);
                    writer.WriteEndElement();
                    id++;
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (trans != null)
                {
                    trans.Commit();
                }
                sqlConnection.Close();
            }

            return strBuilder.ToString();
        }

        // gets the list of B1 defined UDTs
        public string GetUDTListXML()
        {
            // Lists every OUTB row as a UDT element with a running id from 1 and a
            // /udt/{TableName}.aspx displayLink; columns are read by ordinal in the order of
            // SQL_GET_ALL_UDTS.
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            OdbcTransaction trans = null;
            OdbcConnection sqlConnection = null;
            try
            {
                sqlConnection = new OdbcConnection(ConnectionString);
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_ALL_UDTS;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                reader = cmd.ExecuteReader();

                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("UDTList");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                // dump out the results
                int id = 1;
                while (reader.Read())
                {
                    writer.WriteStartElement("UDT");
                    writer.WriteAttributeString("id", id.ToString());
                    writer.WriteAttributeString("b1Link", "linkType", null, "UDT");
                    string link = "/udt/" + reader.GetString(0) + ".aspx";
                    writer.WriteAttributeString("b1Link", "displayLink", null, link);
                    writer.WriteElementString("TableName", reader.GetString(0));
                    writer.WriteElementString("Description", reader.GetString(1));
                    writer.WriteElementString("UsedInObject", reader.GetString(2));
                    writer.WriteEndElement();
                    id++;
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (trans != null)
                {
                    trans.Commit();
                }
                sqlConnection.Close();
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Lists each distinct table that has user fields in CUFD, linking to
        /// /udfmeta/{table}.aspx.
        /// </summary>
        public string GetUDFTableListXML()
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            OdbcTransaction trans = null;
            OdbcConnection sqlConnection = null;
            try
            {
                sqlConnection = new OdbcConnection(ConnectionString);
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_DISTINCT_TABLE_CUSTOM_FIELDS;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                reader = cmd.ExecuteReader();

                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("UDFTableList");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                // dump out the results
                int id = 1;
                while (reader.Read())
                {
                    writer.WriteStartElement("UDFTable");
                    writer.WriteAttributeString("id", id.ToString());
                    writer.WriteAttributeString("b1Link", "linkType", null, "UDFTable");
                    string link = "/udfmeta/" + reader.GetString(0) + ".aspx";
                    writer.WriteAttributeString("b1Link", "displayLink", null, link);
                    writer.WriteElementString("TableName", reader.GetString(0));
                    writer.WriteEndElement();
                    id++;
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (trans != null)
                {
                    trans.Commit();
                }
                sqlConnection.Close();
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Like GetUDTListXML but only for tables used by an object, with all four OUTB columns
        /// written under their own names.
        /// </summary>
        public string GetUDOUDTListXML()
        {
            StringBuilder strBuilder = new StringBuilder();
            OdbcDataReader reader = null;
            OdbcTransaction trans = null;
            OdbcConnection sqlConnection = null;
            try
            {
                sqlConnection = new OdbcConnection(ConnectionString);
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_ALL_UDO_UDTS;
                trans = sqlConnection.BeginTransaction();
                cmd.Transaction = trans;
                reader = cmd.ExecuteReader();

                XmlWriter writer = new XmlTextWriter(new StringWriter(strBuilder));
                writer.WriteStartElement("udts");
                writer.WriteAttributeString("xmlns", "b1Link", null, B1ServerEnabler.Utils.WireNamespaces.B1Link);
                // dump out the results
                int id = 1;
                while (reader.Read())
                {
                    writer.WriteStartElement("udt");
                    writer.WriteAttributeString("id", id.ToString());
                    writer.WriteAttributeString("b1Link", "linkType", null, "udt");
                    string link = "/udt/" + reader.GetString(0) + ".aspx";
                    writer.WriteAttributeString("b1Link", "displayLink", null, link);
                    writer.WriteElementString("TableName", reader.GetString(0));
                    writer.WriteElementString("Descr", reader.GetString(1));
                    writer.WriteElementString("ObjectType", reader.GetString(2));
                    writer.WriteElementString("UsedInObj", reader.GetString(3));
                    writer.WriteEndElement();
                    id++;
                }
                writer.WriteEndElement();
                writer.Flush();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (trans != null)
                {
                    trans.Commit();
                }
                sqlConnection.Close();
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Runs every Action under the Batch root in document order inside one transaction; any
        /// failure, including a missing id, method, type or udtType attribute, rolls all of them
        /// back and rethrows. method must be update or insert in any letter case, anything else
        /// throws. Each action's result XML is wrapped in an ActionResult carrying its id, and all
        /// are returned under BatchResult after the commit.
        /// </summary>
        public string ProcessUDTBatchXML(string xml)
        {
            XElement result = new XElement("BatchResult");
            XDocument dataXDoc = XDocument.Parse(xml);
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    Dictionary<string, string> newkeyMap = new Dictionary<string, string>();
                    foreach (XElement actionEl in dataXDoc.Element("Batch").Elements("Action"))
                    {
                        string id = actionEl.Attribute("id").Value;
                        string method = actionEl.Attribute("method").Value;
                        string type = actionEl.Attribute("type").Value;
                        string udtType = actionEl.Attribute("udtType").Value;
                        XAttribute keyAtt = actionEl.Attribute("key");
                        string key = (keyAtt == null) ? null : keyAtt.Value;

                        // Each action's entry XML is rewritten with the keys that earlier insert
                        // actions of this batch put into newkeyMap, so an action can refer to a
                        // row inserted before it.
                        string dataXML = actionEl.Element(TAGNAME_UDT_ENTRY).ToString();
                        dataXML = ReplaceKeyPlaceholdersWithNewKeyValues(dataXML, newkeyMap);

                        string actResultXML = null;
                        if ("update".Equals(method, StringComparison.InvariantCultureIgnoreCase))
                        {
                            actResultXML = DoUDTRecordUpdate(udtType, key, dataXML, trans);
                        }
                        else if ("insert".Equals(method, StringComparison.InvariantCultureIgnoreCase))
                        {
							// Inserts in a batch pass no udtCode, so codes come from GetNextKey
							// unless the entry sets GenerateCode="false".
							actResultXML = DoUDTRecordInsert(udtType, dataXML, trans);
                            if (key != null)
                            {
                                // Only inserts that carry a key attribute are recorded, for later
                                // actions to reference.
                                AddInsertResultToNewKeyMap(key, actResultXML, newkeyMap);
                            }
                        }
                        else
                        {
                            throw new B1EnablerException(string.Format("Batch contained an unsupported method of {0}", method));
                        }

                        result.Add(new XElement("ActionResult", new XAttribute("id", id), XElement.Parse(actResultXML)));
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    trans.Rollback();
                    throw;
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Parses the U_FieldMeta XML in column 3 into field metadata. Null or blank text gives a
        /// default BaseFieldMeta; a loaded object that is not a BaseFieldMeta gives null, and text
        /// that fails to load is logged and also gives null, which GetFieldMetaForB1Object skips.
        /// </summary>
        private BaseFieldMeta GetFieldMetaFromReader(OdbcDataReader reader)
        {
            try
            {
                BaseFieldMeta meta = new BaseFieldMeta();
                
                string fieldmetaXML = reader.IsDBNull(3) ? "" : reader.GetString(3);

                if (!string.IsNullOrWhiteSpace(fieldmetaXML))
                {
                    meta = BaseSerializable<FieldMeta>.LoadFromXMLString(fieldmetaXML, false) as BaseFieldMeta;
                    

                }

                return meta;
            }
            catch (Exception ex)
            {
                log.Error("Unable to load BaseFieldMeta from ZEDS_OBJECTMETA", ex);

                return null;
            }
        }

        /// <summary>
        /// Builds the field description of a B1 object type from its ZEDS_OBJECTMETA rows. Rows
        /// without a parent table are base fields; the others are grouped into child collections by
        /// table name, each created on first sight with the row's parent element name. The UDF
        /// metadata of each table is appended once, the first time that table appears, tracked in
        /// addedParents across both kinds. The result is serialised with GetAsXMLString(true,
        /// false).
        /// </summary>
        public string GetFieldMetaForB1Object(string objectType)
        {
            OdbcDataReader reader = null;
            B1ObjectFields fields = new B1ObjectFields();
            List<string> addedParents = new List<string>();
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.ConnectionString += ";MultipleActiveResultSets=true;";
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_FIELDMETAFORB1OBJECT;
                cmd.Parameters.AddWithValue("objecttype", objectType);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    
                    // Rows whose metadata could not be loaded come back null and are dropped.
                    BaseFieldMeta meta = GetFieldMetaFromReader(reader);
                    if (meta != null)
                    {
                        if (string.IsNullOrWhiteSpace(meta.B1ParentTableName))
                        {
                            //This is a base field and will be added directly to B1Object
                            fields.BaseFields.Add((FieldMeta)meta);

                            if (addedParents.IndexOf(meta.B1TableName) == -1)
                            {
                                // GetUDFFieldsMeta opens a separate connection, so the outer
                                // reader stays open while it runs.
                                fields.BaseFields.AddRange( GetUDFFieldsMeta(meta.B1TableName));
                                addedParents.Add(meta.B1TableName);
                            }
                        }
                        else
                        { 
                            //this is a child field, it needs to be added to a child collection.
                            B1ObjectChildCollection existingCollection = fields.ChildCollections.Find(x => x.Name == meta.B1TableName); 

                            if (existingCollection != null)
                            {
                                //We've already created the child Collection so just add the field to it.
                                existingCollection.BaseFields.Add((FieldMeta)meta);
                            }
                            else
                            {
                                //There is no existing child collection, create one and add it to the list.
                                 B1ObjectChildCollection collection = new B1ObjectChildCollection()
                                 {
                                     Name = meta.B1TableName,
                                     BaseFields = new List<FieldMeta>(),
                                     ElementName = meta.B1ParentElement
                                 };

                                 collection.BaseFields.Add((FieldMeta)meta);

                                 //Add UDF Field Meta
                                 if (addedParents.IndexOf(meta.B1TableName) == -1)
                                 {
                                     collection.BaseFields.AddRange(GetUDFFieldsMeta(meta.B1TableName));
                                     addedParents.Add(meta.B1TableName);
                                 }

                                fields.ChildCollections.Add(collection);

                            }
                        }

                       
                    }
                        
                }
            }
			return fields.GetAsXMLString(true, false);
        }

		
        /// <summary>
        /// Update inside a transaction owned by the caller, who commits or rolls back; a
        /// DbTransaction that is not an OdbcTransaction becomes null under the as cast.
        /// </summary>
        public string ProcessUdtTransactionalUpdate(string udtType, string key, string dataXML, DbTransaction trans)
        {
            return DoUDTRecordUpdate(udtType, key, dataXML, trans as OdbcTransaction);
        }

		/// <summary>
		/// Insert counterpart in the caller's transaction; codes are generated unless the entry
		/// sets GenerateCode="false".
		/// </summary>
		public string ProcessUdtTransactionalInsert(string udtType, string dataXML, DbTransaction trans)
        {
            return DoUDTRecordInsert(udtType, dataXML, trans as OdbcTransaction);
        }

        /// <summary>
        /// The lookup SQL has one bare ? marker, so the collection's first entry binds to the UDO
        /// code and the collection should hold just that code; an unknown code returns
        /// string.Empty.
        /// </summary>
        public string GetUdoType(NameValueCollection parameters)
        {
            return (string)RunSQLQueryScalar(SQL_LOOKUP_UDO_TYPE, parameters);
        }

        /// <summary>
        /// No markers, so the empty collection binds nothing; with no OADP row the result is
        /// string.Empty.
        /// </summary>
        public string GetAttachmentDirectory()
        {
            return (string)RunSQLQueryScalar(GET_ATTACHMENT_DIRECTORY, new NameValueCollection());
        }

        /// <summary>
        /// Reads the UDF metadata of one table on its own connection, with the same column layout
        /// and read-ahead as GetUDFMetaXMLForB1Table but no per-field error handling, so a read
        /// failure propagates to the caller.
        /// </summary>
        private List<UDFMeta> GetUDFFieldsMeta(string table)
        {
            List<UDFMeta> udts = new List<UDFMeta>();
            OdbcDataReader reader = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                sqlConnection.Open();
                OdbcCommand cmd = sqlConnection.CreateCommand();
                cmd.CommandText = SQL_GET_UDFMETAXMLFORB1TABLE;
                cmd.Parameters.AddWithValue("tableID", table);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    UDFMeta udfMeta = GetNextUDFMetaFromReader(reader);
                    udts.Add(udfMeta);
                }
            }
            
            return udts;
        }


        /// <summary>
        /// Answered from the connection info without touching the database.
        /// </summary>
        public bool IsHana()
        {
           return CCI.IsHana;
        }


        /// <summary>
        /// Like GetCategories but with every OQCN column returned beside the stripped name.
        /// </summary>
        public string GetCategoriesMetadata()
        {
            string result = null;
            using (OdbcConnection sqlConnection = new OdbcConnection(ConnectionString))
            {
                result = ExecuteSqlQueryAsDatasetXML(SQL_GET_QUERY_CATEGORIES_META, null, sqlConnection);
            }

            return result;
        }
        #endregion udt Manger
    }
	#endregion Query Key
}
