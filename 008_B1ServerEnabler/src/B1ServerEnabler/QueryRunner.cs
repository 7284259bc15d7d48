/*
 * Runs SQL against a B1 company database through ADO.NET and returns the results as XML strings.
 * It covers stored queries looked up by name in B1WebAPI categories of OUQR/OQCN, user-defined
 * field, table and object metadata, UDT rows with insert, update and batch writes, attachment
 * rows, and portal user accounts with password checks and lockout. Most reads open a fresh
 * SqlConnection, run in a ReadUncommitted transaction and commit it in a finally block. Querydata
 * output is built in two passes that share instance state: BuildHeaderXML appends column names,
 * schema mappers and DocEntry positions, and BuildRowXML reads them back by index, so Reset must
 * separate queries on one instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using B1ServerEnabler.Config;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Objects;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO;
using log4net;

namespace B1ServerEnabler
{
    /// <summary>
    /// Holds a connection string, a language and three lists of per-query column state.
    /// BuildHeaderXML and BuildRowXML change that state, so two querydata queries running at once
    /// on one instance would mix their columns. The batch code calls
    /// ReplaceKeyPlaceholdersWithNewKeyValues and AddInsertResultToNewKeyMap, which come from the
    /// QueryUtils base.
    /// </summary>
    public class QueryRunner : QueryUtils, IQueryRunner
    {
        #region Staic Strings
        /// <summary>
        /// Parent category name for stored queries. A category argument is joined to it with either
        /// an underscore or a space, so "Sales" matches a category named B1WebAPI_Sales or one
        /// named B1WebAPI Sales.
        /// </summary>
        private const string B1WEBAPI_CAT = "B1WebAPI";
        private const string TAGNAME_UDT_ENTRY = "UDTEntry";
        /// <summary>
        /// Returns the QString of the query whose name matches and whose category has either
        /// spelling of the B1WebAPI child category. RetrieveRawQuery treats zero rows and more than
        /// one row as errors.
        /// </summary>
        private const string SQL_GET_QUERY = "SELECT QString FROM OUQR O1 inner join OQCN T1 on O1.QCategory = T1.CategoryId where (T1.CatName = @CategoryUnder OR T1.CatName = @CategorySpace) AND (QName = @QueryName)";
        /// <summary>
        /// Same lookup as SQL_GET_QUERY, but it returns the internal key and the category id, which
        /// GetQueryKey reads as ints.
        /// </summary>
        private const string SQL_GET_QUERY_KEY = "SELECT IntrnalKey, QCategory FROM OUQR O1 inner join OQCN T1 on O1.QCategory = T1.CategoryId where (T1.CatName = @CategoryUnder OR T1.CatName = @CategorySpace) AND (QName = @QueryName)";
        /// <summary>
        /// Lists only the queries filed directly under the category named exactly B1WebAPI, not
        /// those under its child categories.
        /// </summary>
        private const string SQL_GET_ALL_QUERIES = "select T0.QName from OUQR T0 inner join OQCN T1 on T0.QCategory = T1.CategoryId where T1.CatName = 'B1WebAPI'";
        private const string SQL_GET_ALL_QUERIES_FOR_CATEGORY = "select T0.QName from OUQR T0 inner join OQCN T1 on T0.QCategory = T1.CategoryId where (T1.CatName = @CategoryUnder OR T1.CatName = @CategorySpace)";
        /// <summary>
        /// Cuts the prefix and separator off each category name. For CatName "B1WebAPI_Sales"
        /// (length 14), SUBSTRING starts at position 10 and asks for 6 characters, which yields
        /// "Sales" because SUBSTRING stops at the end of the text. A category named exactly
        /// B1WebAPI asks for 0 characters and yields an empty string.
        /// </summary>
        private const string SQL_GET_QUERY_CATEGORIES = "select Substring(T0.[CatName], 10, len(T0.[CatName]) - 8) as 'CategoryName' from oqcn T0 where CatName like 'B1WebAPI%'";        
        /// <summary>
        /// Computes the same trimmed CategoryName as above, followed by every OQCN column, for
        /// GetCategoriesMetadata.
        /// </summary>
        private const string SQL_GET_QUERY_CATEGORIES_META = "select Substring(T0.[CatName], 10, len(T0.[CatName]) - 8) as 'CategoryName', * from oqcn T0 where CatName like 'B1WebAPI%'";        
        private const string SQL_GET_DISTINCT_TABLE_CUSTOM_FIELDS = "SELECT DISTINCT T0.[TableID]  FROM CUFD T0";
        /// <summary>
        /// Descr falls back to the table name through ISNULL, so GetUDTListXML can read column 1
        /// with GetString without a null check.
        /// </summary>
        private const string SQL_GET_ALL_UDTS = "SELECT T0.[TableName], IsNull(T0.[Descr],T0.[TableName]) AS Descr, T0.[ObjectType] FROM OUTB T0";
        /// <summary>
        /// Keeps only the tables whose UsedInObj is neither NULL nor empty.
        /// </summary>
        private const string SQL_GET_ALL_UDO_UDTS = "SELECT T0.[TableName], IsNull(T0.[Descr],T0.[TableName]) AS Descr, T0.[ObjectType], T0.[UsedInObj] FROM OUTB T0 WHERE ISNULL(T0.[UsedInObj],'')<>''";
        private const string SQL_GET_ALL_UDOS = "select T0.Code, T0.Name, T0.TableName, T0.TYPE from oudo T0";
        private const string BASE_UDT_QUERY = "SELECT * FROM [@{0}] WHERE CODE = @key";
        private const string BASE_UDTDATA_QUERY = "SELECT * FROM [@{0}]";
        /// <summary>
        /// Returns one row per field, repeated once per valid value through the left join to UFD1.
        /// ValidValuesCount tells GetNextUDFMetaFromReader how many consecutive rows belong to one
        /// field, and ordering by the field keys and then T1.IndexID keeps those rows next to each
        /// other. Ordinals 0 to 15 are read by position, so the select list must keep this order.
        /// </summary>
        private const string SQL_GET_UDFMETAXMLFORB1TABLE = "SELECT T0.[TableID], T0.[FieldID], T0.[AliasID], T0.[Descr], T0.[TypeID], T0.[EditType], T0.[SizeID], T0.[Dflt], T0.[NotNull], T0.[IndexID], T0.[RTable], T0.[RField], (select COUNT (S0.[IndexID]) from UFD1 S0 where S0.[TableID] = T0.[TableID] AND S0.[FieldID] = T0.FieldID) as ValidValuesCount, T1.[IndexID], T1.[FldValue], T1.[Descr] from CUFD T0 left outer join UFD1 T1 on T1.TableID = T0.TableID AND T1.FieldID = T0.FieldID WHERE T0.[TableID] = @tableID order by T0.[IndexID], T0.[FieldID], T1.[IndexID]";
        /// <summary>
        /// Filters the same select down to one alias. The alias is compared with AliasID as stored;
        /// GetNextUDFMetaFromReader later adds the U_ prefix to that value.
        /// </summary>
        private const string SQL_GET_GETDUFMETAXMLFORSPECIFICUDF = "SELECT T0.[TableID], T0.[FieldID], T0.[AliasID], T0.[Descr], T0.[TypeID], T0.[EditType], T0.[SizeID], T0.[Dflt], T0.[NotNull], T0.[IndexID], T0.[RTable], T0.[RField], (select COUNT (S0.[IndexID]) from UFD1 S0 where S0.[TableID] = T0.[TableID] AND S0.[FieldID] = T0.FieldID) as ValidValuesCount, T1.[IndexID], T1.[FldValue], T1.[Descr] from CUFD T0 left outer join UFD1 T1 on T1.TableID = T0.TableID AND T1.FieldID = T0.FieldID WHERE T0.[TableID] = @tableID and T0.[AliasID] = @alias order by T0.[IndexID]";
        /// <summary>
        /// Reads the per-object field metadata rows. Ordinal 3, U_FieldMeta, holds the serialized
        /// XML that GetFieldMetaFromReader parses.
        /// </summary>
        private const string SQL_GET_FIELDMETAFORB1OBJECT = "SELECT [T0].[U_ObjectType], [T0].[U_B1TableName], [T0].[U_ParentB1TableName], [T0].[U_FieldMeta] FROM [@ZEDS_OBJECTMETA] T0 WHERE U_ObjectType = @objecttype";
        /// <summary>
        /// Looks up a stored procedure by exact name in SYSOBJECTS and returns its text; ISNULL
        /// turns a missing definition into an empty string. The view variant below differs only in
        /// xtype.
        /// </summary>
        private const string SQL_GET_SP_DEFINITION = "SELECT  name 'Name', 'SP' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM SYSOBJECTS WHERE xtype = 'P' and name = @ObjectName";
        private const string SQL_GET_VIEW_DEFINITION = "SELECT  name 'Name', 'View' Type, Isnull((SELECT OBJECT_DEFINITION (OBJECT_ID(name))), '') 'Definition' FROM  SYSOBJECTS WHERE  xtype = 'V' and name = @ObjectName";
        private const string UPDATE_UDT_SQL = "UPDATE [@{0}] SET {1} WHERE CODE = @key";
        /// <summary>
        /// {1} and {2} are the extra column and value lists, each starting with a comma. An entry
        /// with no extra fields therefore still yields a valid two-column insert.
        /// </summary>
        private const string INSERT_UDT_SQL = "INSERT INTO [@{0}] ([Code],[Name]{1}) VALUES (@key,@name{2})";
        /// <summary>
        /// Returns the largest Code cast to INTEGER, or 0 for an empty table. A non-numeric Code in
        /// that table makes the cast fail.
        /// </summary>
        private const string GET_MAXVALUE_SQL = "Select Coalesce(Max(Cast(Code As INTEGER)),0) FROM [@{0}]";
        /// <summary>
        /// Reads the sequencer's next value for a UDT under UPDLOCK and HOLDLOCK and increments it
        /// in the same transaction, so a concurrent caller waits until the increment commits. The
        /// value read is the key handed out, and the stored value moves one ahead. The table-name
        /// match ignores case on both sides.
        /// </summary>
        private const string GET_NEXT_UDT_ENTRY_KEY_SQL = "BEGIN TRANSACTION; SELECT [U_zed_NextKeyVal] FROM [@{0}] WITH (UPDLOCK, HOLDLOCK) WHERE UPPER([U_zed_UDTTableName]) =  UPPER(@udtType);UPDATE [@{0}] SET [U_zed_NextKeyVal] = [U_zed_NextKeyVal] + 1 WHERE UPPER([U_zed_UDTTableName]) =  UPPER(@udtType); COMMIT;";
        private const string ADD_UDT_ENTRY_KEY_SQL = "INSERT INTO [@{0}] (Code, Name, U_zed_NextKeyVal, U_zed_UDTTableName) VALUES (@code, @code, @key, @udtType)";
        /// <summary>
        /// {0} is the UDT name, {1} the key, {2} the action, {3} the status and {4} a reason. The
        /// insert variant below also repeats {1} in a key element, so callers learn a generated
        /// code.
        /// </summary>
        private const string UPDATE_UDT_RESULT_XML = @"<UDTEntryUpdate xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link"" b1Link:editLink=""/udt/{0}/{1}.aspx""><action>{2}</action><status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";
        /// <summary>
        /// UsrID and U_NAME come from a left join and may be NULL. GetAttachmentInfo(string,
        /// string) adds a line filter by replacing the text "order by" in this string, so the
        /// string must keep exactly one lowercase occurrence of that phrase.
        /// </summary>
        private const string GET_ATTACHMENT_INFO_SQL = "SELECT T0.[Line], T0.[srcPath], T0.[trgtPath], T0.[FileName], T0.[FileExt], T0.[Date], T0.[UsrID], T1.[U_NAME], T0.[Copied], T0.[Override] FROM ATC1 T0 LEFT JOIN OUSR T1 ON T0.[UsrID] = T1.[USERID] WHERE (T0.[AbsEntry] = @AbsEntry) order by T0.[Line]";
        private const string INSERT_UDT_RESULT_XML = @"<UDTEntryUpdate xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link"" b1Link:editLink=""/udt/{0}/{1}.aspx""><key>{1}</key><action>{2}</action><status>{3}</status><statusReason>{4}</statusReason></UDTEntryUpdate>";

        /// <summary>
        /// Loads the whole user row by name. The portal user methods read its columns through
        /// element names of the form _V33_B1PORTALUSER_&lt;column&gt;.
        /// </summary>
        private const string GET_B1PORTALUSER_QUERY = "SELECT * FROM _V33_B1PORTALUSER WHERE U_UserName = @U_UserName";
        private const string GET_B1PORTALUSERFOREDIT_QUERY = "SELECT * FROM _V33_B1PORTALUSER WHERE U_UserName = @U_UserName";
        /// <summary>
        /// Joins the user-role links to the users by U_ID and to the roles, filtered by user name,
        /// giving one role id and role name per row.
        /// </summary>
        private const string GET_B1PORTALUSERROLES_QUERY = "SELECT UR.U_RoleId, R.U_RoleName FROM _V33_B1PORTALUSERROLES UR INNER JOIN _V33_B1PORTALUSER U ON U.U_ID = UR.U_UserId INNER JOIN _V33_B1PORTALROLES R ON UR.U_RoleId = R.U_ID WHERE U.U_UserName = @U_UserName";
        /// <summary>
        /// Sets the new password and empties U_TempPass, so later logins skip the
        /// temporary-password branch of PerformAuthentication.
        /// </summary>
        private const string REPLACE_B1PORTALUSERTEMPPASSWORD_SQL = "UPDATE _V33_B1PORTALUSER SET U_Password = @newPassword, U_TempPass = '' WHERE U_UserName = @U_UserName";
        private const string REPLACE_B1PORTALUSERPASSWORD_SQL = "UPDATE _V33_B1PORTALUSER SET U_Password =@newPassword WHERE U_UserName = @U_UserName";
        private const string UPDATE_B1PORTALUSER_SQL = "UPDATE _V33_B1PORTALUSER SET U_FName = @U_FName, U_LName = @U_LName, U_Email = @U_Email,U_UserName = @U_UserName, U_TempPass = @U_TempPass,U_UserType = @U_UserType,U_UserKey = @U_UserKey,U_CustType = @U_CustType,U_Active = @U_Active, U_Locked = @U_Locked WHERE U_UserName = @U_UserName";
        private const string DELETE_B1PORTALUSER_SQL = "DELETE FROM _V33_B1PORTALUSER WHERE U_UserName = @U_UserName";
        /// <summary>
        /// Deletes one role link, found by joining to the user row by name.
        /// </summary>
        private const string DELETE_B1PORTALUSERROLE_SQL = "DELETE UR FROM _V33_B1PORTALUSERROLES AS UR INNER JOIN _V33_B1PORTALUSER U ON U.U_ID = UR.U_UserId WHERE UR.U_RoleId = @U_RoleId AND U.U_UserName = @U_UserName";
        /// <summary>
        /// Inserts one link per user row with the given name, taking U_UserId from U_ID. An unknown
        /// name inserts nothing and raises no error.
        /// </summary>
        private const string INSERT_B1PORTALUSERROLE_SQL = "INSERT INTO _V33_B1PORTALUSERROLES (U_RoleId, U_UserId)SELECT @U_RoleId AS Expr1, U_ID FROM _V33_B1PORTALUSER WHERE (U_UserName = @U_UserName)";
        /// <summary>
        /// Removes all of a user's role links. It joins through the user row, so it has to run
        /// before that row is deleted.
        /// </summary>
        private const string DELETE_B1PORTALUSERROLES_BYUSERNAME = "DELETE UR FROM _V33_B1PORTALUSERROLES AS UR INNER JOIN _V33_B1PORTALUSER U ON U.U_ID = UR.U_UserId WHERE U.U_UserName = @U_UserName";
        private const string INSERT_B1PORTALUSER_SQL = "INSERT INTO _V33_B1PORTALUSER(U_FName,U_LName,U_Email,U_UserName,U_Password,U_Salt,U_UserType,U_UserKey,U_CustType,U_Active,U_Locked) VALUES(@U_FName,@U_LName,@U_Email,@U_UserName,@U_Password,@U_Salt,@U_UserType,@U_UserKey,@U_CustType,@U_Active,@U_Locked)";
        private const string UPDATE_B1PORTALUSERLASTLOGIN_SQL = "UPDATE _V33_B1PORTALUSER SET U_LastLog = @lastLog, U_FailedRetries = 0, U_LockOutDate = @LockOutDate, U_Locked = 0 WHERE U_UserName = @U_UserName";
        /// <summary>
        /// Locks the account with the lockout time and sets the counter to zero, so counting starts
        /// over after the lock.
        /// </summary>
        private const string UPDATE_B1PORTALUSERFAILEDLOGIN_SQL = "UPDATE _V33_B1PORTALUSER SET U_LockOutDate =@LockOutDate, U_FailedRetries = 0, U_Locked = 1 WHERE U_UserName = @U_UserName";
        /// <summary>
        /// Increments the counter inside the database, so the stored value is used rather than the
        /// copy the caller read earlier.
        /// </summary>
        private const string UPDATE_B1PORTALUSERRETRIES_SQL = "UPDATE _V33_B1PORTALUSER SET U_FailedRetries = U_FailedRetries + 1 WHERE U_UserName = @U_UserName";
        /// <summary>
        /// Sets the counter to 1 rather than 0 because it runs on a failed attempt, and that
        /// attempt counts.
        /// </summary>
        private const string RESET_B1PORTALUSERRETRIES_SQL = "UPDATE _V33_B1PORTALUSER SET U_FailedRetries = 1, U_LockOutDate = @LockOutDate WHERE U_UserName = @U_UserName";

        /// <summary>
        /// {0} is the object name, {1} the message and {2} the stack trace; the message and stack
        /// trace sit in CDATA, so their characters are not escaped.
        /// </summary>
        private const string LOADLINKEDUSER_ERROR_TEMPLATE = "<error>Failed to load object of type [{0}] Exception <![CDATA[ Message={1} StackTrace={2}]]></error>";
        /// <summary>
        /// {0} is the user row content, {1} the role rows and {2} the linked object XML or an error
        /// element. A null {2} formats as an empty profile element.
        /// </summary>
        private const string B1PORTALUSER_XML_TEMPLATE = "<b1portaluser>{0}<roles>{1}</roles><profile>{2}</profile></b1portaluser>";

        /// <summary>
        /// These parameter names already include the @. GetQueryKey and RetrieveRawQuery pass them
        /// to AddWithValue as given, and LoadParametersIntoCommand keeps a leading @ when one is
        /// present.
        /// </summary>
        private const string PARAM_GET_QUERY = "@QueryName";
        private const string PARAM_OBJNAME = "@ObjectName";
        private const string PARAM_CATEGORY_UNDER = "@CategoryUnder";
        private const string PARAM_CATEGORY_SPACE = "@CategorySpace";

        /// <summary>
        /// Request keys that control the output instead of binding to SQL. RunQuery removes format
        /// and batch before the remaining entries become parameters.
        /// </summary>
        private const string FORMAT_PARAM = "format";
        private const string FORMAT_PARAM_DATASET = "dataset";
        private const string BATCH_PARAM = "batch";

        private const string SQL_LOOKUP_UDO_TYPE = "SELECT [TYPE] FROM [OUDO] WHERE Code = @UdoName";
        private const string GET_ATTACHMENT_DIRECTORY = "SELECT TOP 1 AttachPath FROM [OADP]";

        /// <summary>
        /// Public so callers can ask RunQuery for a single value through format=scalar.
        /// </summary>
        public const string FORMAT_PARAM_SCALAR = "scalar";

        /// <summary>
        /// Number of failures that triggers a lock. AuthenticateB1PortalUser locks the account when
        /// the stored count plus the current failure reaches this value.
        /// </summary>
        private const int MAXRETRIES = 3;
        /// <summary>
        /// How many minutes a lock lasts, measured in IsLockoutTimeExpired against the stored UTC
        /// lockout time.
        /// </summary>
        private const int LOCKOUTINMINUTES = 15;
        /// <summary>
        /// Status that InsertB1PortalUser returns, instead of inserting, when the user name is
        /// already taken.
        /// </summary>
        private const string USERNAME_EXISTS = "USERNAME_ALREADY_EXISTS";
        /// <summary>
        /// {0} is a PerformAuthentication result such as SUCCESS or LOCKED, {1} the time and {2}
        /// the user name, which also fills the display and edit link paths. The other result
        /// templates below use the same three slots.
        /// </summary>
        private const string AUTHENTICATION_RESULT_TEMPLATE = @"<authenticationresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><AuthenticationUTCTime>{1}</AuthenticationUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></authenticationresult>";
        private const string UPDATEPASSWORD_RESULT_TEMPLATE = @"<passwordupdateresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><UpdateUTCTime>{1}</UpdateUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></passwordupdateresult>";
        private const string UPDATEUSER_RESULT_TEMPLATE = @"<userupdateresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><UpdateUTCTime>{1}</UpdateUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></userupdateresult>";
        private const string INSERTUSER_RESULT_TEMPLATE = @"<userinsertresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><InsertUTCTime>{1}</InsertUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></userinsertresult>";
        private const string DELETE_RESULT_TEMPLATE = @"<deleteresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><DeleteUTCTime>{1}</DeleteUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></deleteresult>";
        private const string ADD_ROLE_RESULT_TEMPLATE = @"<addroleresult xmlns:b1Link=""http://www.vendor.example/v1.0/b1Link""><Status>{0}</Status><AddUTCTime>{1}</AddUTCTime><B1PortalUserName b1Link:linkType=""object"" b1Link:choices=""/query/GetAllB1PortalUsers.aspx"" b1Link:displayLink=""/user/{2}.aspx"" b1Link:editLink=""/user/{2}.aspx"">{2}</B1PortalUserName></addroleresult>";

        /// <summary>
        /// Finds the first bracketed run of word characters in a column alias. \w includes the
        /// underscore, so "Total [OINV_DocTotal]" captures OINV_DocTotal.
        /// </summary>
        private static Regex COLUMNNAME_OVERRIDE_REGEX = new Regex(@"\[(\w*)\]", RegexOptions.IgnoreCase);
        /// <summary>
        /// Splits a captured override into table and column; only a split into exactly two parts is
        /// used.
        /// </summary>
        private static char[] OVERRIDE_DELIMITERS = new char[] { '_' };

        /// <summary>
        /// Wraps raw query text in CDATA inside sql and querydefinition elements.
        /// </summary>
        private const string QUERY_DEFN_TEMPLATE = @"<querydefinition><sql><![CDATA[{0}]]></sql></querydefinition>";

        #endregion Staic Strings

        /// <summary>
        /// log4net logger named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Set through the ConnectionString property; every method builds its connections from it.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Passed to the schema mappers when they write links and to RunnerFactory when a linked
        /// user object is loaded.
        /// </summary>
        private string language;
        private string companyDbName;
        /// <summary>
        /// Connection details from the constructor, also read by MapperManager and IsHana. The
        /// parameterless constructor leaves it null.
        /// </summary>
        private CompanyConnectionInfo CCI;

        #region Query Specific Configuration Properties

        /// <summary>
        /// Column element names collected by BuildHeaderXML and read by position in BuildRowXML.
        /// </summary>
        public List<string> ColNames
        {
            get { return colNames; }
            set { colNames = value; }
        }

        /// <summary>
        /// Holds an ISchemaMapper, or null, for each written column, at the same positions as
        /// ColNames; a null entry still holds its slot.
        /// </summary>
        public IList Mappers
        {
            get { return mappers; }
            set { mappers = value; }
        }


        /// <summary>
        /// Maps a lower-cased base table name to the header position of that table's first DocEntry
        /// column. BuildRowXML uses it to build DocNum links from the DocEntry value.
        /// </summary>
        public Dictionary<string, int> DocEntryColumns
        {
            get { return docentryColumns; }
            set { docentryColumns = value; }
        }

        #endregion

        /// <summary>
        /// Backing state for the three properties above; Reset replaces all three with empty
        /// instances.
        /// </summary>
        private List<string> colNames = new List<string>();
        private IList mappers = new ArrayList();
        private Dictionary<string, int> docentryColumns = new Dictionary<string, int>();

        /// <summary>
        /// Leaves CCI, the connection string and the language unset. ConnectionString and Language
        /// must be assigned before any query runs.
        /// </summary>
        public QueryRunner() { }

        /// <summary>
        /// Takes the company database name from cci and builds a B1-type connection string from it
        /// through ConnectionStringUtil.
        /// </summary>
        public QueryRunner(CompanyConnectionInfo cci, string language)
        {
            this.CCI = cci;
            companyDbName = cci.CompanyDb;
            ConnectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1,  cci);
            this.language = language;
        }

        public string CompanyDbName
        {
            get { return companyDbName; }
            set { companyDbName = value; }
        }

        /// <summary>
        /// Looks up a stored query, turns its [%name] placeholders into SQL parameters and runs it
        /// in one of four output modes chosen by the format and batch request keys. The caller's
        /// parameters collection is changed: format and batch are removed, and in batch mode the
        /// batch field is set again for each group. skipB1LinksNamespace is passed on to the
        /// querydata writers.
        /// </summary>
        public string RunQuery(string category, string queryName, NameValueCollection parameters, bool skipB1LinksNamespace = true)
        {
            string returningXML = null;

            // The helpers open and close this connection themselves; the using block only disposes
            // it at the end.
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {

                // Removing format here keeps it out of the SQL parameters and out of the queryName
                // link. The dataset, scalar and querydata branches below read the local copy.
                String format = parameters[FORMAT_PARAM];
                parameters.Remove(FORMAT_PARAM);

                String batch = parameters[BATCH_PARAM];
                parameters.Remove(BATCH_PARAM);
                // A batch value selects a sibling stored query whose name ends in _Batch, so
                // Orders becomes Orders_Batch. The value itself names the parameter that
                // ExecuteSqlQueryAsBatchXML fills with each group's key.
                if (batch != null)
                {
                    queryName += "_Batch";
                }

                // Opens and closes sqlConnection itself, so each branch below can open it again.
                // An unknown or duplicated query name throws B1EnablerException here.
                string preparedB1Query = RetrieveB1SqlQuery(category, queryName, parameters, sqlConnection);

                // dataset wins over batch: when both keys are present, the _Batch query still
                // runs, but its rows come back as plain DataSet XML.
                if (format != null && FORMAT_PARAM_DATASET.Equals(format, StringComparison.OrdinalIgnoreCase))
                {
                    returningXML = ExecuteSqlQueryAsDatasetXML(preparedB1Query, parameters, sqlConnection);
                }
                else if(format != null && FORMAT_PARAM_SCALAR.Equals(format, StringComparison.OrdinalIgnoreCase))
                {
                    returningXML = string.Empty;
                    // Runs on a separate connection. No rows gives an empty string because
                    // ExecuteSqlQueryScalar maps null to string.Empty. A NULL cell also gives an
                    // empty string, because DBNull.Value.ToString() returns string.Empty.
                    returningXML = RunSQLQueryScalar(preparedB1Query, parameters).ToString();
                }
                else if (batch == null)
                {
                    // The link name is category/queryName, so Sales/Orders produces
                    // /query/Sales/Orders.aspx?... in the output.
                    returningXML = ExecuteSqlQueryAsXML(category + "/" + queryName, preparedB1Query, parameters, sqlConnection, skipB1LinksNamespace);
                }
                else
                {
                    // Groups rows by their first column, so the stored _Batch query must sort on
                    // that column for each group to come out in one piece.
                    returningXML = ExecuteSqlQueryAsBatchXML(category + "/" + queryName, preparedB1Query, batch, parameters, sqlConnection, skipB1LinksNamespace);                
                }

            }

            return returningXML;

        }

        /// <summary>
        /// Runs SQL that is already prepared and writes querydata XML with queryName as the link
        /// name. It does not call Reset, so the instance's column state must be empty or reset
        /// beforehand.
        /// </summary>
        public string RunSQLQuery(string queryname, string preparedQuery, NameValueCollection parameters)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = ExecuteSqlQueryAsXML(queryname, preparedQuery, parameters, sqlConnection, false);
            }

            return returningXML;
        }

        /// <summary>
        /// Returns the first column of the first row: string.Empty when there are no rows, and
        /// DBNull.Value when that cell is NULL.
        /// </summary>
        public object RunSQLQueryScalar(string preparedQuery, NameValueCollection parameters)
        {
            object returningObj = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningObj = ExecuteSqlQueryScalar(preparedQuery, parameters, sqlConnection);
            }

            return returningObj;
        }


        /// <summary>
        /// Returns DataSet XML with an inline schema that lists the query names under the bare
        /// B1WebAPI category.
        /// </summary>
        public string GetAllQueries()
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_ALL_QUERIES, null, sqlConnection);
            }

            return returningXML;
        }

        /// <summary>
        /// Returns DataSet XML of the category names with the B1WebAPI prefix cut off;
        /// SQL_GET_QUERY_CATEGORIES shows the arithmetic.
        /// </summary>
        public string GetCategories()
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_QUERY_CATEGORIES, null, sqlConnection);
            }

            return returningXML;
        }

        public string GetAllQueries(string category)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                NameValueCollection parameters = new NameValueCollection();
                // Binds both spellings of the category, so a child category named with either
                // separator is found.
                parameters.Add(PARAM_CATEGORY_UNDER, B1WEBAPI_CAT + "_" + category);
                parameters.Add(PARAM_CATEGORY_SPACE, B1WEBAPI_CAT + " " + category);

                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_ALL_QUERIES_FOR_CATEGORY, parameters, sqlConnection);
            }

            return returningXML;
        }


        /// <summary>
        /// Returns DataSet XML with Name, Type and Definition for the stored procedure of exactly
        /// this name; no match gives a DataSet with no rows.
        /// </summary>
        public string GetSPDefintion(string spname)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                NameValueCollection parameters = new NameValueCollection();
                parameters.Add(PARAM_OBJNAME, spname);

                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_SP_DEFINITION, parameters, sqlConnection);
            }

            return returningXML;
        }

        /// <summary>
        /// View counterpart of GetSPDefintion, with the same result shape.
        /// </summary>
        public string GetViewDefintion(string viewname)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                NameValueCollection parameters = new NameValueCollection();
                parameters.Add(PARAM_OBJNAME, viewname);

                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_VIEW_DEFINITION, parameters, sqlConnection);
            }

            return returningXML;
        }

        public string UpdateQuery(string category, int[] queryKey, string dataXML)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns the stored SQL of a query wrapped in a querydefinition element, without
        /// converting its [%name] placeholders.
        /// </summary>
        public string GetQueryDefinition(string category, string queryName)
        {
            String returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                //Needs to get you the <querydefintion />'s innerxml
                string queryDefintion = RetrieveRawQuery(category, queryName, sqlConnection);

                // RetrieveRawQuery already throws when no row matches; this check also rejects a
                // query whose stored text is empty.
                if (string.IsNullOrEmpty(queryDefintion))
                {
                    log.Error("Query \"" + category + "-->" + queryName + "\" was not found");
                    throw new B1EnablerException("Query \"" + category + "-->" + queryName + "\" was not found");
                }

                returningXML = string.Format(QUERY_DEFN_TEMPLATE, queryDefintion);
            }

            return returningXML;
        }


        /// <summary>
        /// Gets the Internalkey and Category of a Query. Used for CRUD operations.
        /// </summary>
        /// <param name="queryName"></param>
        /// <returns>int [] - {internalKey, category}</returns>
        public int[] GetQueryKey(string category, string queryName)
        {
            // Both slots start at -1, but a missing query throws before the method returns, so
            // callers receive either two real ids or an exception.
            int[] returningIntArray = new int[] { -1, -1 };

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                SqlDataReader rdr = null;
                SqlTransaction trans = null;
                try
                {
                    SqlCommand sqlCommand = new SqlCommand();
                    sqlCommand.Connection = sqlConnection;
                    sqlCommand.CommandText = SQL_GET_QUERY_KEY;
                    sqlCommand.Parameters.AddWithValue(PARAM_GET_QUERY, queryName);
                    sqlCommand.Parameters.AddWithValue(PARAM_CATEGORY_UNDER, B1WEBAPI_CAT + "_" + category);
                    sqlCommand.Parameters.AddWithValue(PARAM_CATEGORY_SPACE, B1WEBAPI_CAT + " " + category);

                    sqlConnection.Open();
                    // Reads run in a ReadUncommitted transaction, so they do not wait on writers'
                    // locks and may see uncommitted rows. The finally block commits the
                    // transaction whether or not an exception was thrown.
                    trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                    sqlCommand.Transaction = trans;
                    rdr = sqlCommand.ExecuteReader();
                    // More than one match happens, for example, when the same query name exists
                    // under both B1WebAPI_X and B1WebAPI X.
                    if (rdr.Read())
                    {
                        returningIntArray[0] = (int)rdr["IntrnalKey"];
                        returningIntArray[1] = (int)rdr["QCategory"];

                        //Ensure there was only one record.
                        if (rdr.Read())
                        {
                            log.Error("More than one instance of Query [" + queryName + "] was found.");
                            throw new B1EnablerException("More than one instance of Query [" + queryName + "] was found.");
                        }
                    }
                    else
                    {
                        log.Error("Query [" + queryName + "] not found. Ensure category is contained inside category labelled " + B1WEBAPI_CAT);
                        throw new B1EnablerException("Query [" + queryName + "] not found. Ensure category is contained inside category labelled " + B1WEBAPI_CAT);
                    }
                    rdr.Close();
                }
                finally
                {
                    if (rdr != null)
                    {
                        rdr.Close();
                    }

                    if (trans != null)
                    {
                        // The commit is also reached on the error path, after the reader is
                        // closed; SqlClient refuses to commit while a reader is still open on the
                        // connection.
                        trans.Commit();
                    }

                    sqlConnection.Close();
                }
            }

            return returningIntArray;
        }

        /// <summary>
        /// Gives the instance empty column-name, mapper and DocEntry state. This is needed between
        /// querydata queries because BuildHeaderXML appends to that state and BuildRowXML reads it
        /// from position 0.
        /// </summary>
        public void Reset()
        {
            ColNames = new List<string>();
            DocEntryColumns = new Dictionary<string, int>();
            Mappers = new ArrayList();
        }



        public string GetFieldMetaForB1Object(string objectType)
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            B1ObjectFields allFields = new B1ObjectFields();
            List<string> processedUDFs = new List<string>();

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                // MultipleActiveResultSets is appended before Open because the connection string
                // can only be changed while the connection is closed. GetUDFFieldsMeta opens its
                // own connection while this reader is still open.
                sqlConnection.ConnectionString = sqlConnection.ConnectionString + ";MultipleActiveResultSets=true;";
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_FIELDMETAFORB1OBJECT;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("objecttype", objectType);
                reader = sqlCommand.ExecuteReader();

                //The query order is going to be:
                //1. The parent document: BaseFieldMeta
                //2. P and then U fields.
                //3. The rows:  meta and then U fields.

                bool more = reader.Read();

                while (more)
                {
                    // Returns null when the XML cannot be parsed; such rows are logged there and
                    // skipped here.
                    BaseFieldMeta meta = GetFieldMetaFromReader(reader);

                    if (meta != null)
                    {
                        // An empty parent table name marks a header-level field.
                        if (string.IsNullOrWhiteSpace(meta.B1ParentTableName))
                        {
                            allFields.BaseFields.Add(meta);

                            // processedUDFs makes sure a table's UDF list is added at most once,
                            // even when several metadata rows name the same table.
                            if (processedUDFs.IndexOf(meta.B1TableName) == -1)
                            {
                                allFields.BaseFields.AddRange(GetUDFFieldsMeta(meta.B1TableName));
                                processedUDFs.Add(meta.B1TableName);
                            }
                        }
                        else
                        {
                            // A row for a child table already seen joins the existing collection;
                            // that table's UDFs were added when the collection was created.
                            B1ObjectChildCollection currentCollection = allFields.ChildCollections.Find(x => x.Name == meta.B1TableName);
                            if (currentCollection != null)
                            {
                                currentCollection.BaseFields.Add(meta);
                            }
                            else
                            {
                                // The first row of a child table creates the collection, named
                                // after the table, with the element name taken from that row's
                                // B1ParentElement.
                                B1ObjectChildCollection bcc = new B1ObjectChildCollection();
                                bcc.Name = meta.B1TableName;
                                bcc.BaseFields = new List<FieldMeta>();
                                bcc.ElementName = meta.B1ParentElement;
                                bcc.BaseFields.Add(meta);

                                if (processedUDFs.IndexOf(meta.B1TableName) == -1)
                                {
                                    bcc.BaseFields.AddRange(GetUDFFieldsMeta(meta.B1TableName));
                                    processedUDFs.Add(meta.B1TableName);
                                }

                                allFields.ChildCollections.Add(bcc);
                            }
                        }
                    }
                    more = reader.Read();
                }
            }

            return allFields.GetAsXMLString(true, false);
        }

        /// <summary>
        /// Returns one UDFMeta per user-defined field of a table, with all of its valid values.
        /// GetNextUDFMetaFromReader moves the shared reader past the extra valid-value rows, so
        /// this loop's own Read lands on the next field.
        /// </summary>
        private List<UDFMeta> GetUDFFieldsMeta(string table)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            List<UDFMeta> allUdfFields = new List<UDFMeta>();

            SqlTransaction trans = null;
            SqlDataReader reader = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {

                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_UDFMETAXMLFORB1TABLE;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("tableID", table);

                reader = sqlCommand.ExecuteReader();

                bool more = reader.Read();
                while (more)
                {

                    UDFMeta nextUdfField = GetNextUDFMetaFromReader(reader);

                    allUdfFields.Add(nextUdfField);

                    more = reader.Read();
                }
            }


            return allUdfFields;
        }

        /// <summary>
        /// Reads the fields the same way as GetUDFFieldsMeta, then serializes the list with
        /// XmlSerializer into a string without an XML declaration. The root element is the
        /// serializer's default name for List&lt;UDFMeta&gt;, ArrayOfUDFMeta.
        /// </summary>
        public string GetUDFMetaXMLForB1Table(string b1table)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            List<UDFMeta> allUDFFields = new List<UDFMeta>();

            SqlTransaction trans = null;
            SqlDataReader reader = null;


            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_UDFMETAXMLFORB1TABLE;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("tableID", b1table);

                reader = sqlCommand.ExecuteReader();

                bool more = reader.Read();
                while (more)
                {

                    UDFMeta nextUdfField = GetNextUDFMetaFromReader(reader);

                    allUDFFields.Add(nextUdfField);

                    more = reader.Read();
                }
            }


            XmlSerializer xSer = new XmlSerializer(typeof(List<UDFMeta>));
            XmlWriterSettings xSettings = new XmlWriterSettings();
            xSettings.OmitXmlDeclaration = true;
            xSettings.Encoding = Encoding.UTF8;
            XmlWriter xWtr = XmlWriter.Create(xmlBuilder, xSettings);
            xSer.Serialize(xWtr, allUDFFields);

            return xmlBuilder.ToString();
        }

        private SqlDataReader GetUDFMetaForB1TableSqlDataReader(string b1table)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            SqlTransaction trans = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {

                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_UDFMETAXMLFORB1TABLE;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("tableID", b1table);

                return sqlCommand.ExecuteReader();
            }
        }

        /// <summary>
        /// Returns one UDF of a table, serialized as a UDFMeta element. Only the first field
        /// matched by the alias is read, together with its valid-value rows.
        /// </summary>
        public string GetUDFMetaXMLForSpecificUDF(string b1table, string udfName)
        {
            StringBuilder xmlBuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;

            UDFMeta udfMeta = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {

                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_GETDUFMETAXMLFORSPECIFICUDF;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("tableID", b1table);
                sqlCommand.Parameters.AddWithValue("alias", udfName);

                reader = sqlCommand.ExecuteReader();

                // With no matching row, udfMeta stays null, and null is what gets passed to the
                // serializer.
                if (reader.Read())
                {

                    udfMeta = GetNextUDFMetaFromReader(reader);
                }
            }


            XmlSerializer xSer = new XmlSerializer(typeof(UDFMeta));
            XmlWriterSettings xSettings = new XmlWriterSettings();
            xSettings.OmitXmlDeclaration = true;
            xSettings.Encoding = Encoding.UTF8;
            XmlWriter xWtr = XmlWriter.Create(xmlBuilder, xSettings);
            xSer.Serialize(xWtr, udfMeta);

            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Deserializes ordinal 3 of a ZEDS_OBJECTMETA row into a BaseFieldMeta. A NULL or blank
        /// cell yields a new default BaseFieldMeta, and any exception yields null after it is
        /// logged.
        /// </summary>
        private BaseFieldMeta GetFieldMetaFromReader(SqlDataReader reader)
        {
            try
            {
                BaseFieldMeta returnVal = new BaseFieldMeta();
                string xml = reader.IsDBNull(3) ? "" : reader.GetString(3);
                if (!string.IsNullOrWhiteSpace(xml))
                {
                    returnVal = BaseSerializable<FieldMeta>.LoadFromXMLString(xml, false) as BaseFieldMeta;
                }
                return returnVal;
            }
            catch (Exception ex)
            {
                log.Error("Unable to load BaseFieldMeta from ZEDS_OBJECTMETA", ex);
                return null;
            }

        }

        /// <summary>
        /// Builds a UDFMeta from the current row by ordinal, then reads the field's remaining
        /// valid-value rows. Example: a field with three valid values arrives as three rows. Values
        /// are taken from row one, Read moves to row two and then to row three, and no Read follows
        /// the third, so the caller's Read reaches the next field. With no valid values, the left
        /// join supplies a single row, ValidValuesCount is 0 and no value is added.
        /// </summary>
        private UDFMeta GetNextUDFMetaFromReader(SqlDataReader reader)
        {
            object[] values = new object[16];
            reader.GetValues(values);

            UDFMeta udfMeta = new UDFMeta();

            udfMeta.B1TableName = reader.IsDBNull(0) ? null : reader.GetString(0);
            udfMeta.FieldNumber = reader.IsDBNull(1) ? (int)0 : reader.GetInt16(1);
            // The U_ prefix is added to AliasID, so AliasID Qty becomes FieldName U_Qty.
            udfMeta.FieldName = reader.IsDBNull(2) ? null : "U_" + reader.GetString(2);
            udfMeta.Description = reader.IsDBNull(3) ? null : reader.GetString(3);
            string typeStr = reader.IsDBNull(4) ? null : reader.GetString(4);
            // Only the first character is used, and its character code is cast to the enum. An
            // empty or NULL TypeID falls back to A; the edit type below works the same way with
            // Unknown as its fallback.
            udfMeta.UDFType = string.IsNullOrEmpty(typeStr) ? B1UDFTypeEnum.A : (B1UDFTypeEnum)typeStr[0];
            string editTypeStr = reader.IsDBNull(5) ? null : reader.GetString(5);
            udfMeta.EditType = string.IsNullOrEmpty(editTypeStr) ? B1EditTypeEnum.Unknown : (B1EditTypeEnum)editTypeStr[0];
            udfMeta.MaxSize = reader.IsDBNull(6) ? (int)0 : reader.GetInt16(6);
            udfMeta.DefaultValueString = reader.IsDBNull(7) ? null : reader.GetString(7);
            string reqStr = reader.IsDBNull(8) ? null : reader.GetString(8);
            // Only Y, in either case, counts as true; N, NULL or any other text is false. The
            // index flag below is read the same way.
            udfMeta.IsRequired = "Y".Equals(reqStr, StringComparison.InvariantCultureIgnoreCase);
            string idxStr = reader.IsDBNull(9) ? null : reader.GetString(9);
            udfMeta.IsIndexed = "Y".Equals(idxStr, StringComparison.InvariantCultureIgnoreCase);
            udfMeta.LinkedTable = reader.IsDBNull(10) ? null : reader.GetString(10);
            udfMeta.LinkedFieldNumber = reader.IsDBNull(11) ? (int)0 : reader.GetInt16(11);

            // Ordinal 12 is the COUNT subquery, which is never NULL, so it is read without a null
            // check.
            int numValidVals = reader.GetInt32(12);
            for (int i = 1; i <= numValidVals; i++)
            {
                UDFValidValue valVal = new UDFValidValue();
                valVal.Value = reader.IsDBNull(14) ? null : reader.GetString(14);
                valVal.Description = reader.IsDBNull(15) ? null : reader.GetString(15);

                udfMeta.ValidValues.Add(valVal);

                // The Read after the last valid value is skipped, so the reader stays on this
                // field's last row.
                if (i < numValidVals)
                {
                    reader.Read();
                }

            }

            return udfMeta;
        }

        /// <summary>
        /// Returns one UDT row as a UDTEntry element, or an empty UDTEntry when the key is not
        /// found.
        /// </summary>
        public string GetUDTRecordXML(string udtName, string key)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = RetrieveUDTRowAsXML(udtName, key, sqlConnection);
            }

            return returningXML;
        }

        /// <summary>
        /// Writes a UDOList with one UDO element per OUDO row, numbered from 1, each carrying a
        /// display link built from the code. TYPE "1" is labelled Master Data, and every other
        /// value gets the other label.
        /// </summary>
        public string GetUDOListXML()
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = new SqlConnection(ConnectionString);
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_ALL_UDOS;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("UDOList");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");
                int cnt = 1;
                while (reader.Read())
                {
                    xmlWriter.WriteStartElement("UDO");
                    xmlWriter.WriteAttributeString("id", cnt.ToString());
                    xmlWriter.WriteAttributeString("b1Link", "linkType", null, @"UDO");
                    string displayLink = "/udo/" + reader.GetString(0) + ".aspx";
                    xmlWriter.WriteAttributeString("b1Link", "displayLink", null, displayLink);
                    xmlWriter.WriteElementString("Code", reader.GetString(0));
                    xmlWriter.WriteElementString("Name", reader.GetString(1));
                    xmlWriter.WriteElementString("TableName", reader.GetString(2));
                    string udoType = reader.GetString(3).Equals("1") ? "Master Data" : "Documnent";
                    xmlWriter.WriteElementString("Type", udoType);
                    xmlWriter.WriteEndElement();
                    cnt++;
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();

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

            return strbuilder.ToString();
        }

        /// <summary>
        /// Writes a UDTList of every OUTB table with its table name, its description and its
        /// ObjectType column, each with a /udt/{name}.aspx display link.
        /// </summary>
        public string GetUDTListXML()
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = new SqlConnection(ConnectionString);
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_ALL_UDTS;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("UDTList");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");
                int cnt = 1;
                while (reader.Read())
                {
                    xmlWriter.WriteStartElement("UDT");
                    xmlWriter.WriteAttributeString("id", cnt.ToString());
                    xmlWriter.WriteAttributeString("b1Link", "linkType", null, @"UDT");
                    string displayLink = "/udt/" + reader.GetString(0) + ".aspx";
                    xmlWriter.WriteAttributeString("b1Link", "displayLink", null, displayLink);
                    xmlWriter.WriteElementString("TableName", reader.GetString(0));
                    xmlWriter.WriteElementString("Description", reader.GetString(1));
                    xmlWriter.WriteElementString("UsedInObject", reader.GetString(2));
                    xmlWriter.WriteEndElement();
                    cnt++;
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();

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

            return strbuilder.ToString();
        }


        /// <summary>
        /// Writes a UDFTableList of every table that has user-defined fields in CUFD, each linking
        /// to /udfmeta/{table}.aspx.
        /// </summary>
        public string GetUDFTableListXML()
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = new SqlConnection(ConnectionString);
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_DISTINCT_TABLE_CUSTOM_FIELDS;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("UDFTableList");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");
                int cnt = 1;
                while (reader.Read())
                {
                    xmlWriter.WriteStartElement("UDFTable");
                    xmlWriter.WriteAttributeString("id", cnt.ToString());
                    xmlWriter.WriteAttributeString("b1Link", "linkType", null, @"UDFTable");
                    string displayLink = "/udfmeta/" + reader.GetString(0) + ".aspx";
                    xmlWriter.WriteAttributeString("b1Link", "displayLink", null, displayLink);
                    xmlWriter.WriteElementString("TableName", reader.GetString(0));
                    xmlWriter.WriteEndElement();
                    cnt++;
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();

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

            return strbuilder.ToString();
        }

        /// <summary>
        /// Writes the UDTs tied to a UDO, using the same link scheme as GetUDTListXML plus the
        /// UsedInObj value.
        /// </summary>
        public string GetUDOUDTListXML()
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            SqlConnection sqlConnection = null;

            try
            {
                sqlConnection = new SqlConnection(ConnectionString);
                sqlConnection.Open();
                SqlCommand sqlCommand = sqlConnection.CreateCommand();

                sqlCommand.CommandText = SQL_GET_ALL_UDO_UDTS;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("udts");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");
                int cnt = 1;
                while (reader.Read())
                {
                    xmlWriter.WriteStartElement("udt");
                    xmlWriter.WriteAttributeString("id", cnt.ToString());
                    xmlWriter.WriteAttributeString("b1Link", "linkType", null, @"udt");
                    string displayLink = "/udt/" + reader.GetString(0) + ".aspx";
                    xmlWriter.WriteAttributeString("b1Link", "displayLink", null, displayLink);
                    xmlWriter.WriteElementString("TableName", reader.GetString(0));
                    xmlWriter.WriteElementString("Descr", reader.GetString(1));
                    xmlWriter.WriteElementString("ObjectType", reader.GetString(2));
                    xmlWriter.WriteElementString("UsedInObj", reader.GetString(3));
                    xmlWriter.WriteEndElement();
                    cnt++;
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();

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

            return strbuilder.ToString();
        }

        /// <summary>
        /// Returns every row of a UDT, one UDTEntry element per row inside UDTdata.
        /// </summary>
        public string GetUDTRecordsXML(string udtType)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = RetrieveUDTAsXML(udtType, sqlConnection);
            }

            return returningXML;
        }

        /// <summary>
        /// Inserts one UDT row in its own transaction and returns the insert result XML. A udtCode
        /// that is not blank becomes Code and Name, unless the data turns code generation off.
        /// </summary>
        public string InsertUDTRecordXML(string udtType, string dataXML, string udtCode = "")
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                // Any exception rolls back and is rethrown, so no row is written on failure. A key
                // taken from the sequencer before the failure stays taken, because GetNextKey
                // commits on its own connection.
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    returningXML = DoUDTRecordInsert(udtType, dataXML, trans, udtCode);
                    trans.Commit();
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            return returningXML;
        }

        private string DoUDTRecordInsert(string udtType, string dataXML, SqlTransaction trans, string udtCode = "")
        {
            bool generateCode = true; // Generating code if none is provided. 
            string returnCode = string.Empty;
            string name = string.Empty;

            XDocument xdoc = XDocument.Parse(dataXML);

            //check [May be overkill] if XML has "GenerateCode" attribute and use its value to determine if code should be generated or read from XML. 
            //This will also override the udtCode parameter.
            log.Debug("DoUDTRecordInsert check for Attribute Generate Code");
            // The GenerateCode attribute, read as true or false by Convert.ToBoolean, takes
            // precedence over both the default and the udtCode argument. Its value is read from
            // the root element.
            XElement generateCodeXel = xdoc.Descendants(TAGNAME_UDT_ENTRY).FirstOrDefault(el => el.Attribute("GenerateCode") != null);

            if (generateCodeXel != null)
            {
                log.Debug("DoUDTRecordInsert dataXML has the attribute GenerateCode Value. Value is " + generateCode.ToString());
                generateCode = Convert.ToBoolean(xdoc.Root.Attribute("GenerateCode").Value);
            }
            try
            {
                // With generation on, a udtCode that was supplied is used as it is; otherwise the
                // next sequencer key becomes both Code and Name.
                if (generateCode)
                {
                    returnCode = string.IsNullOrWhiteSpace(udtCode) ? GetNextKey(udtType) : udtCode;
                    name = returnCode;
                }
                else
                {
                    // With generation off, Code and Name come from the XML through
                    // QueryUtilities.ExtractUDTCodeName.
                    KeyValuePair<string, string> codeName = QueryUtilities.ExtractUDTCodeName(xdoc);
                    returnCode = codeName.Key.ToString();
                    name = codeName.Value.ToString();
                }

                //Load Eventual NameValueCollection with more command text and parameters than simple key.
                NameValueCollection parameters = new NameValueCollection();

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(dataXML);
                // ensure the document contains <UDTEntry> as the root tag
                string rootTag = xd.DocumentElement.LocalName;
                // The root check comes after the code decision, so with generation on the
                // sequencer is read before the document's root is validated.
                if (rootTag != TAGNAME_UDT_ENTRY)
                {
                    throw new B1EnablerException("Attempting to update a UDT with not UDT XML.  Root node of XML document was <" + rootTag + ">");
                }

                parameters.Add("key", returnCode);
                parameters.Add("name", name);

                XmlNodeList childNodes = xd.DocumentElement.ChildNodes;

                StringBuilder listFields = new StringBuilder();
                StringBuilder listValues = new StringBuilder();
                int fieldIndex = 0;
                // Code and Name children are skipped because their values are already bound as
                // @key and @name. Every other child becomes a bracketed column named after its
                // local name, plus a positional @fieldN parameter holding its inner text.
                foreach (XmlNode node in childNodes)
                {
                    if(node.LocalName != "Code" && node.LocalName != "Name")
                    {
                        string paramName = "field" + fieldIndex++;
                        listFields.Append(",[");
                        listFields.Append(EscapeTableName(node.LocalName));
                        listFields.Append("]");

                        listValues.Append(",@");
                        listValues.Append(paramName);
                        parameters.Add(paramName, node.InnerText);
                    }
                }

                // Only names reach the SQL text, escaped for bracket quoting; all values travel as
                // parameters.
                String sql = string.Format(INSERT_UDT_SQL, EscapeTableName(udtType), listFields.ToString(), listValues.ToString());

                ExecuteUpdateSql(sql, parameters, trans);

                // The result names the UDT and the code that was used, so a generated key is
                // reported back to the caller.
                return string.Format(INSERT_UDT_RESULT_XML, udtType, returnCode, "Insert", "Success", "");
            }
            catch (Exception e)
            {
                log.Error(e);
                throw e;
            }
        }


        /// <summary>
        /// Returns the next sequencer value for a UDT as an eight-digit string, so 42 becomes
        /// "00000042". The sequencer table is named from B1EnablerModule.UdtPrefix plus
        /// _UDT_SEQUENCER and is read on its own connection.
        /// </summary>
        private string GetNextKey(string udtType)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("udtType", udtType);
            object calcKey = RunSQLQueryScalar(string.Format(GET_NEXT_UDT_ENTRY_KEY_SQL, B1EnablerModule.UdtPrefix + "_UDT_SEQUENCER"), parameters);
            // When the sequencer has no row for this UDT, the scalar comes back as string.Empty. A
            // new row is then added with Code one above the highest numeric Code in the sequencer
            // and a stored next value of 2, while this call returns 1.
            if (calcKey == null || calcKey == "")
            {          
                string query = string.Format(GET_MAXVALUE_SQL, B1EnablerModule.UdtPrefix + "_UDT_SEQUENCER");
                // The max query yields an int column, which is cast directly; an empty sequencer
                // gives 0, so the first seed row gets Code 1.
                int maxInt = (int)RunSQLQueryScalar(query, null) + 1;

                NameValueCollection addParameters = new NameValueCollection();
                addParameters.Add("code", maxInt.ToString());
                addParameters.Add("key", "2");
                addParameters.Add("udtType", udtType);
                this.RunSQLQueryScalar(string.Format(ADD_UDT_ENTRY_KEY_SQL, B1EnablerModule.UdtPrefix + "_UDT_SEQUENCER"), addParameters);
            }
            // A NULL stored value also yields key 1.
            int nextKey = calcKey is DBNull || calcKey == "" ? 1 : (int)calcKey;
            return nextKey.ToString("00000000");
        }

        /// <summary>
        /// Updates one UDT row in its own transaction; on any failure it logs, rolls back and
        /// rethrows.
        /// </summary>
        public string UpdateUDTRecordXML(string udtType, string key, string dataXML)
        {
            string returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    returningXML = DoUDTRecordUpdate(udtType, key, dataXML, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                    throw;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            return returningXML;
        }

        private string DoUDTRecordUpdate(string udtType, string key, string dataXML, SqlTransaction trans)
        {
            try
            {
                NameValueCollection parameters = new NameValueCollection();

                //OK I'm resorting to using .NET XmlClasses as the use of XmlReader seems more complex and I'm struggling with the syntax

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(dataXML);
                // ensure the document contains <UDTEntry> as the root tag
                string rootTag = xd.DocumentElement.LocalName;
                if (rootTag != TAGNAME_UDT_ENTRY)
                {
                    throw new B1EnablerException("Attempting to update a UDT with not UDT XML.  Root node of XML document was <" + rootTag + ">");
                }

                XmlNodeList childNodes = xd.DocumentElement.ChildNodes;

                StringBuilder text = new StringBuilder();
                int fieldIndex = 0;
                foreach (XmlNode node in childNodes)
                {
                    string paramName = "field" + fieldIndex++;
                    text.Append("[");
                    text.Append(EscapeTableName(node.LocalName));
                    text.Append("] = @");
                    text.Append(paramName);
                    text.Append(", ");
                    parameters.Add(paramName, node.InnerText);
                }

                // Drops the trailing ", " after the last item. An entry with no child elements
                // leaves the builder empty, and the negative length then makes this call throw.
                string updateSqlClause = text.ToString(0, text.Length - 2);
                string sql = string.Format(UPDATE_UDT_SQL, EscapeTableName(udtType), updateSqlClause);

                parameters.Add("key", key);

                // Zero affected rows means the key does not exist; throwing lets the caller's
                // catch roll back the shared transaction.
                int rowChanged = ExecuteUpdateSql(sql, parameters, trans);
                if (rowChanged == 0)
                {
                    throw new B1EnablerException(string.Format("Failed to updated a record in table {0} with a key of {1}.", udtType, key));
                }

                return string.Format(UPDATE_UDT_RESULT_XML, udtType, key, "Update", "Success", "");
            }
            catch (Exception e)
            {
                log.Error(e);
                throw e;
            }
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside one [ ] quoted identifier, so a]b
        /// becomes a]]b; null passes through as null.
        /// </summary>
        private static string EscapeTableName(string tableName)
        {
            return tableName == null ? null : tableName.Replace("]", "]]");
        }

        /// <summary>
        /// Expects a parameter named UdoName, with or without the @, and returns OUDO's TYPE for
        /// that code. No match returns string.Empty, and a NULL TYPE makes the string cast throw.
        /// </summary>
        public string GetUdoType(NameValueCollection parameters)
        {
            Object returnObj = RunSQLQueryScalar(SQL_LOOKUP_UDO_TYPE, parameters);

            return (string)returnObj;
        }

        /// <summary>
        /// Runs the update inside a transaction owned by the caller, who commits or rolls back. The
        /// transaction must be a SqlTransaction, because any other type becomes null through the as
        /// cast.
        /// </summary>
        public string ProcessUdtTransactionalUpdate(string udtType, string key, string dataXML, System.Data.Common.DbTransaction trans)
        {
            return DoUDTRecordUpdate(udtType, key, dataXML, trans as SqlTransaction);
        }

        /// <summary>
        /// Insert counterpart of the method above. No udtCode is passed, so the code comes from the
        /// sequencer unless the data turns generation off.
        /// </summary>
        public string ProcessUdtTransactionalInsert(string udtType, string dataXML, System.Data.Common.DbTransaction trans)
        {
            return DoUDTRecordInsert(udtType, dataXML, trans as SqlTransaction);
        }

        /// <summary>
        /// Applies a Batch document of Action elements, in document order, inside one transaction.
        /// It returns a BatchResult with one ActionResult per action, keyed by the action's id. A
        /// failing action rolls back all earlier ones and the exception propagates, so no partial
        /// batch is committed.
        /// </summary>
        public string ProcessUDTBatchXML(string xml)
        {
            XElement results = new XElement("BatchResult");
            XDocument xdoc = XDocument.Parse(xml);

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    Dictionary<string, string> returnKeyRemap = new Dictionary<string, string>();

                    foreach (XElement action in xdoc.Element("Batch").Elements("Action"))
                    {
                        // id, method, type and udtType are required attributes; if one is missing,
                        // .Value throws a NullReferenceException, which rolls the batch back. key
                        // is optional.
                        string id = action.Attribute("id").Value;
                        string method = action.Attribute("method").Value;
                        string type = action.Attribute("type").Value;
                        string udtType = action.Attribute("udtType").Value;
                        string key = action.Attribute("key") == null ? null : action.Attribute("key").Value;
                        // Only the UDTEntry child is passed on, serialized back to text, because
                        // the placeholder replacement and the insert and update helpers work on a
                        // string.
                        string udtEntryXml = action.Element("UDTEntry").ToString();

                        // returnKeyRemap holds entries only from inserts earlier in this batch, so
                        // an action can refer to the keys of inserts that come before it, not
                        // after it.
                        udtEntryXml = ReplaceKeyPlaceholdersWithNewKeyValues(udtEntryXml, returnKeyRemap);

                        string actionResult = null;
                        if ("update".Equals(method, StringComparison.InvariantCultureIgnoreCase))
                        {
                            actionResult = DoUDTRecordUpdate(udtType, key, udtEntryXml, trans);
                        }
                        else if ("insert".Equals(method, StringComparison.InvariantCultureIgnoreCase))
                        {
                            actionResult = DoUDTRecordInsert(udtType, udtEntryXml, trans);
                            // An insert that has a key attribute records its outcome under that
                            // key through AddInsertResultToNewKeyMap, using the result XML that
                            // carries the code actually used.
                            if (key != null)
                            {
                                AddInsertResultToNewKeyMap(key, actionResult, returnKeyRemap);
                            }
                        }
                        else
                        {
                            throw new B1EnablerException(string.Format("Batch contained an unsupported method of {0}", method));
                        }

                        // The result XML is parsed back into an element so it nests as XML rather
                        // than escaped text, for example <ActionResult id="1"><UDTEntryUpdate
                        // ...>.
                        results.Add(new XElement("ActionResult", new XAttribute("id", id), XElement.Parse(actionResult)));
                    }

                    // The commit is reached only after every action has succeeded.
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                    throw;
                }

                return results.ToString();
            }
        }

        /// <summary>
        /// Builds a portal user document from three sources: the user row, the user's role rows,
        /// and the B1 object that U_UserKey links to, chosen by U_UserType and loaded through an
        /// ObjectRunner. Both SQL queries use the querydata path, so the instance's column state
        /// must be empty on entry. It is reset between the two queries and afterwards still holds
        /// the roles columns.
        /// </summary>
        public string GetB1PortalUserXML(string userName)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("U_UserName", userName);

            String userXML = null;
            String rolesXML = null;
            String objectXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                userXML = ExecuteSqlQueryAsXML("_GetB1PortalUser", GET_B1PORTALUSER_QUERY, parameters, sqlConnection);
                // Without this Reset, the role rows would be named after the user query's columns,
                // because BuildRowXML reads from position 0.
                Reset();

                rolesXML = ExecuteSqlQueryAsXML("_GetB1PortalUserRoles", GET_B1PORTALUSERROLES_QUERY, parameters, sqlConnection);
            }

            //Need to then auto process objects.
            XmlDocument userDoc = Utility.LoadXmlDocument(userXML);
            // Only the row with id 1 is used. Element names inside it follow GenerateColumnName's
            // table_column pattern, so these XPaths and PerformAuthentication depend on the base
            // table being reported as _V33_B1PORTALUSER, which gives names such as
            // _V33_B1PORTALUSER_U_UserType.
            String userDetailsXML = Utility.GetXPathStringValue(userDoc, "querydata/data/row[@id='1']");

            XmlDocument rolesDoc = Utility.LoadXmlDocument(rolesXML);
            String rolesDetailsXML = Utility.GetXPathStringValue(rolesDoc, "querydata/data");

            string userType = Utility.GetXPathStringValue(userDoc, "querydata/data/row[@id = '1']/_V33_B1PORTALUSER_U_UserType");
            string userKey = Utility.GetXPathStringValue(userDoc, "querydata/data/row[@id='1']/_V33_B1PORTALUSER_U_UserKey");

            // The linked object is loaded only when a key exists and the type is set to something
            // other than na, in any case; otherwise the profile stays empty.
            if (userKey != null && userType != null && userType != string.Empty && !userType.Equals("na", StringComparison.OrdinalIgnoreCase))
            {
                RunnerFactory rf = new RunnerFactory();
                ObjectRunner objRunner;
                using (objRunner = rf.GetObjectRunner(language))
                {
                    string objName = null;
                    // CUSTOMER and VENDOR both map to oBusinessPartners and HR maps to
                    // oEmployeesInfo. CUSTOM takes the object name from the user's U_CustType
                    // column. Any other type leaves objName null and loads nothing.
                    if (userType.Equals("CUSTOMER", StringComparison.OrdinalIgnoreCase) || userType.Equals("VENDOR", StringComparison.OrdinalIgnoreCase))
                    {
                        objName = "oBusinessPartners";
                    }
                    else if (userType.Equals("HR", StringComparison.OrdinalIgnoreCase))
                    {
                        objName = "oEmployeesInfo";
                    }
                    else if (userType.Equals("CUSTOM", StringComparison.OrdinalIgnoreCase))
                    {
                        objName = Utility.GetXPathStringValue(userDoc, "querydata/data/row[@id = '1']/_V33_B1PORTALUSER_U_CustType");
                    }

                    if (!string.IsNullOrEmpty(objName))
                    {
                        try
                        {
                            objectXML = objRunner.GetB1ObjectXMLForEdit(objName, userKey);
                        }
                        catch (Exception e)
                        {
                            log.Error(e);
                            // A failed object load does not fail the call; the error is embedded
                            // in the profile as an error element with the message and stack trace.
                            objectXML = string.Format(LOADLINKEDUSER_ERROR_TEMPLATE, objName, e.Message, e.StackTrace);
                        }
                    }
                    else
                    {
                        objectXML = null;
                    }
                }
            }

            return string.Format(B1PORTALUSER_XML_TEMPLATE, userDetailsXML, rolesDetailsXML, objectXML);
        }

        /// <summary>
        /// Returns the user row either as DataSet XML with an inline schema (format=dataset) or as
        /// querydata XML. From parameters only the format key is read, and parameters is not bound
        /// to SQL.
        /// </summary>
        public string GetB1PortalUserForEdit(string userName, NameValueCollection parameters)
        {
            NameValueCollection workingparams = new NameValueCollection();
            workingparams.Add("U_UserName", userName);


            String returningXML = null;
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                String format = parameters[FORMAT_PARAM];

                if (format != null && FORMAT_PARAM_DATASET.Equals(format, StringComparison.OrdinalIgnoreCase))
                {
                    returningXML = ExecuteSqlQueryAsDatasetXML(GET_B1PORTALUSER_QUERY, workingparams, sqlConnection);
                }
                else
                {
                    returningXML = ExecuteSqlQueryAsXML("_GetB1PortalUserForEdit", GET_B1PORTALUSER_QUERY, workingparams, sqlConnection);
                }
            }

            return returningXML;

        }

        /// <summary>
        /// Produces a blank user for an insert form. In dataset mode, the user query runs with the
        /// name "-1" to get the column schema. A default row is then added with empty text fields,
        /// user type CUSTOMER, active True and locked False, and the result is written back out
        /// with its schema.
        /// </summary>
        public string GetB1PortalUserForInsert(NameValueCollection parameters)
        {
            NameValueCollection workingparams = new NameValueCollection();
            workingparams.Add("U_UserName", "-1");

            String returningXML = null;
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                String format = parameters[FORMAT_PARAM];
                if (format != null && FORMAT_PARAM_DATASET.Equals(format, StringComparison.OrdinalIgnoreCase))
                {
                    returningXML = ExecuteSqlQueryAsDatasetXML(GET_B1PORTALUSER_QUERY, workingparams, sqlConnection);
                    DataSet dsEdit = new DataSet();
                    XmlReader xrEdit = new XmlTextReader(new StringReader(returningXML));
                    dsEdit.ReadXml(xrEdit);

                    // NewRow takes its columns from the schema read back from the query, so each
                    // column name set below must exist in the view, or the indexer throws.
                    DataRow newRow = dsEdit.Tables[0].NewRow();

                    newRow["U_FName"] = "";
                    newRow["U_LName"] = "";
                    newRow["U_Email"] = "";
                    newRow["U_UserName"] = "";
                    newRow["U_TempPass"] = "";
                    newRow["U_UserType"] = "CUSTOMER";
                    newRow["U_UserKey"] = "";
                    newRow["U_CustType"] = ""; 
                    newRow["U_Active"] = "True";
                    newRow["U_Locked"] = "False";

                    dsEdit.Tables[0].Rows.Add(newRow);

                    StringBuilder sb = new StringBuilder();

                    TextWriter xmlWriter = new StringWriter(sb);
                    dsEdit.WriteXml(xmlWriter, XmlWriteMode.WriteSchema);
                    xmlWriter.Close();

                    returningXML = sb.ToString();
                }
                else
                {

                    // In non-dataset mode, the method returns the querydata form of the "-1"
                    // lookup without a default row.
                    returningXML = ExecuteSqlQueryAsXML("_GetB1PortalUserForEdit", GET_B1PORTALUSER_QUERY, workingparams, sqlConnection);
                }
            }
            return returningXML;

        }

        /// <summary>
        /// Creates a portal user from DataSet XML unless the name already exists. Every column of
        /// the first row of the first table becomes a parameter of the same name, so the data must
        /// supply every parameter in INSERT_B1PORTALUSER_SQL. The U_Password value is replaced by a
        /// hash from Utility.ComputeHash, and a U_Salt parameter is added. Insert errors are
        /// logged, rolled back and rethrown.
        /// </summary>
        public string InsertB1PortalUser(string userName, NameValueCollection parameters, String datasetStr)
        {
            Boolean exists = false;
            string result = "TODO GET RESULT";
            NameValueCollection workParams = new NameValueCollection();
            workParams.Add("U_UserName", userName);
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                // Existence is checked with the name argument, while the inserted name comes from
                // the U_UserName column of the data; the two are expected to agree.
                exists = QueryHasRecords(GET_B1PORTALUSER_QUERY, workParams, sqlConnection);
            }

            if (!exists)
            {
                DataSet dsEdit = new DataSet();
                XmlReader xrEdit = new XmlTextReader(new StringReader(datasetStr));
                dsEdit.ReadXml(xrEdit);

                workParams = new NameValueCollection();
                foreach (DataColumn col in dsEdit.Tables[0].Columns)
                {
                    if (col.ColumnName == "U_Password")
                    {
                        workParams.Add("U_Salt", "TeMPvALUE");
                        String hashed = Utility.ComputeHash(dsEdit.Tables[0].Rows[0][col.ColumnName].ToString(), "SHA256", null);
                        workParams.Add(col.ColumnName, hashed);
                    }
                    else
                    {
                        workParams.Add(col.ColumnName, dsEdit.Tables[0].Rows[0][col.ColumnName].ToString());
                    }
                }

                result = "TODO GET RESULT";
                using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
                {
                    sqlConnection.Open();
                    SqlTransaction trans = sqlConnection.BeginTransaction();
                    try
                    {
                        ExecuteUpdateSql(INSERT_B1PORTALUSER_SQL, workParams, trans);
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        sqlConnection.Close();
                    }
                }
            }
            else
            {
                // A taken name returns USERNAME_ALREADY_EXISTS as the status, and nothing is
                // written.
                result = USERNAME_EXISTS;
            }

            // The "U" format converts to universal time and writes the current culture's full date
            // and time pattern.
            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(INSERTUSER_RESULT_TEMPLATE, result, updateUTCTime, userName);
        }

        /// <summary>
        /// Writes every column of the first row of the submitted DataSet to the user row whose
        /// U_UserName equals the one in that data; userName is only echoed in the result. Errors
        /// are logged and rolled back, not rethrown.
        /// </summary>
        public string UpdateB1PortalUser(string userName, NameValueCollection parameters, String datasetStr)
        {        
            DataSet dsEdit = new DataSet();
            XmlReader xrEdit = new XmlTextReader(new StringReader(datasetStr));
            dsEdit.ReadXml(xrEdit);

            NameValueCollection workParams = new NameValueCollection();
            // Every column becomes a parameter, so the data must include each name used in
            // UPDATE_B1PORTALUSER_SQL.
            foreach (DataColumn col in dsEdit.Tables[0].Columns)
            {            
                workParams.Add(col.ColumnName, dsEdit.Tables[0].Rows[0][col.ColumnName].ToString());
            }

            string result = "TODO GET RESULT";
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(UPDATE_B1PORTALUSER_SQL, workParams, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(UPDATEUSER_RESULT_TEMPLATE, result, updateUTCTime, userName);
        }

        /// <summary>
        /// Deletes a user's role links and then the user row, in one transaction. Errors are logged
        /// and rolled back, not rethrown.
        /// </summary>
        public string DeleteB1PortalUser(string userName, NameValueCollection parameters)
        {
            NameValueCollection workParams = new NameValueCollection();
            workParams.Add("U_UserName", userName);

            string result = "TODO GET RESULT";

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    // Roles go first because that delete finds them by joining to the user row by
                    // name, and once the user row is gone the join would find nothing.
                    ExecuteUpdateSql(DELETE_B1PORTALUSERROLES_BYUSERNAME, workParams, trans);
                    ExecuteUpdateSql(DELETE_B1PORTALUSER_SQL, workParams, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(DELETE_RESULT_TEMPLATE, result, updateUTCTime, userName);
        }

        /// <summary>
        /// Removes one role link; parameters must carry U_RoleId. U_UserName is added from the
        /// argument only when it is absent, so a value already in parameters wins, and the caller's
        /// collection is changed. All entries are bound.
        /// </summary>
        public string DeleteB1PortalUserRole(string userName, NameValueCollection parameters)
        {
            string result = "TODO GET RESULT";

            if (parameters["U_UserName"] == null)
            {
                parameters.Add("U_UserName", userName);
            }

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(DELETE_B1PORTALUSERROLE_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(DELETE_RESULT_TEMPLATE, result, updateUTCTime, userName);
        }

        /// <summary>
        /// Adds one role link, handling parameters the same way as DeleteB1PortalUserRole. The
        /// insert copies the user's U_ID, so an unknown user adds nothing.
        /// </summary>
        public string AddB1PortalUserRole(string userName, NameValueCollection parameters)
        {
            string result = "TODO GET RESULT";

            if (parameters["U_UserName"] == null)
            {
                parameters.Add("U_UserName", userName);
            }

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(INSERT_B1PORTALUSERROLE_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }

            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(ADD_ROLE_RESULT_TEMPLATE, result, updateUTCTime, userName);
        }

        /// <summary>
        /// Changes a password after checking oldPassword with PerformAuthentication. SUCCESSTEMP
        /// replaces the password and clears the temporary one, SUCCESS replaces only the password,
        /// and any other result writes nothing. The returned status is the authentication result,
        /// and failed checks here leave the retry counter unchanged.
        /// </summary>
        public string UpdateB1PortalUserPassword(string userName, NameValueCollection parameters)
        {
            XmlDocument userDoc = Utility.LoadXmlDocument(GetB1PortalUserXML(userName));
            string oldPassword = parameters["oldPassword"];
            string newPassword = parameters["newPassword"];
            string authResult = PerformAuthentication(userDoc, oldPassword);

            if ("SUCCESSTEMP".Equals(authResult) || "SUCCESS".Equals(authResult))
            {
                string  hashed = Utility.ComputeHash(newPassword, "SHA256", null);
         
                NameValueCollection updateParameters = new NameValueCollection();
                updateParameters.Add("U_UserName", userName);
                updateParameters.Add("newPassword", hashed);

                using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
                {
                    sqlConnection.Open();
                    SqlTransaction trans = sqlConnection.BeginTransaction();
                    try
                    {
                        if ("SUCCESSTEMP".Equals(authResult))
                        {
                            ExecuteUpdateSql(REPLACE_B1PORTALUSERTEMPPASSWORD_SQL, updateParameters, trans);
                        }
                        else
                        {
                            ExecuteUpdateSql(REPLACE_B1PORTALUSERPASSWORD_SQL, updateParameters, trans);
                        }
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                        trans.Rollback();
                    }
                    finally
                    {
                        sqlConnection.Close();
                    }
                }
            }

            string updateUTCTime = System.DateTime.Now.ToString("U");

            return string.Format(UPDATEPASSWORD_RESULT_TEMPLATE, authResult, updateUTCTime, userName);
        }

        /// <summary>
        /// Checks a password, then updates the login records. Success stamps the last login and
        /// clears the failures and the lock. FAIL either resets a lapsed lockout, locks the account
        /// or increments the counter. Example with MAXRETRIES 3 and a stored count of 0: the first
        /// failure makes it 1; at the second, 1 + 1 = 2 is below 3, so it becomes 2; at the third,
        /// 2 + 1 = 3 locks the account with the current UTC time and sets the count to 0. INACTIVE,
        /// LOCKED and INVALIDACCOUNT change nothing.
        /// </summary>
        public string AuthenticateB1PortalUser(string userName, NameValueCollection parameters)
        {
            string userDocStr = GetB1PortalUserXML(userName);
            string password = parameters["password"];
            XmlDocument userDoc = Utility.LoadXmlDocument(userDocStr);
            string result = PerformAuthentication(userDoc, password);

            DateTime currentTime = DateTime.Now.ToUniversalTime();

            if (result.Equals("SUCCESSTEMP") || result.Equals("SUCCESS"))
            {
                UpdateUserLastLogin(userName, currentTime.ToString());
            }

            if (result.Equals("FAIL"))
            {
                // The counter and lockout date come from the document read before this attempt, so
                // the check below adds one for the current failure.
                int failedRetries = Convert.ToInt32(Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_FailedRetries"));
                string failedLockoutDate = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_LockOutDate");

                // A lockout date older than LOCKOUTINMINUTES means a lock has lapsed. The count
                // restarts at 1, counting this failure, instead of locking again.
                if (failedLockoutDate.Length > 0 && IsLockoutTimeExpired(Convert.ToDateTime(failedLockoutDate)))
                {
                    ResetFailedLogin(userName);
                }
                else if ((failedRetries + 1) >= MAXRETRIES)
                {
                    // Stores the lock time as UTC text in the current culture's default format.
                    // IsLockoutTimeExpired later parses it with Convert.ToDateTime, which depends
                    // on the same culture.
                    UpdateUserLastFailed(userName, currentTime.ToString());
                }
                else
                {
                    IncrementFailedLogin(userName);
                }

            }

            // The reported time is the UTC instant of this attempt, in the current culture's
            // default format.
            return string.Format(AUTHENTICATION_RESULT_TEMPLATE, result, currentTime.ToString(), userName);

        }

        /// <summary>
        /// Returns the first AttachPath from OADP as text, or an empty string when OADP has no
        /// rows.
        /// </summary>
        public string GetAttachmentDirectory()
        {
            object returnObj = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returnObj = ExecuteSqlQueryScalar(GET_ATTACHMENT_DIRECTORY, null, sqlConnection);
            }
   
            return returnObj.ToString();
        }

        /// <summary>
        /// Decides an authentication status from the user document, in a fixed order. It returns
        /// INACTIVE unless U_Active is true, and LOCKED when U_Locked is not false and the lockout
        /// time is within LOCKOUTINMINUTES. Next, a non-empty temporary password is compared as
        /// plain text, giving SUCCESSTEMP or FAIL without looking at the stored hash. Then an empty
        /// password or salt gives INVALIDACCOUNT. Finally Utility.VerifyHash against U_Password
        /// gives SUCCESS or FAIL.
        /// </summary>
        private String PerformAuthentication(XmlDocument userDoc, string password) 
        {
            // The XPaths expect the user's column elements directly under b1portaluser, where
            // B1PORTALUSER_XML_TEMPLATE places the user row content.
            string active = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Active");
            // Case is ignored, so True or TRUE counts as active; anything else, including an empty
            // value, is inactive.
            if (!"true".Equals(active.ToLower()))
            {
                return "INACTIVE";
            }

            string locked = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Locked");
            // A locked account whose lockout time is empty or has lapsed falls through to the
            // password checks, and a successful login then clears the lock.
            if (!"false".Equals(locked.ToLower()))
            {
                string lockoutDate = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_LockOutDate");

                if (lockoutDate.Length > 0 && !IsLockoutTimeExpired(Convert.ToDateTime(lockoutDate)))
                {
                    return "LOCKED";
                }
            }

            string tmppassword = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_TempPass");
            if (!string.IsNullOrEmpty(tmppassword))
            {
                if (tmppassword.Equals(password))
                {
                    return "SUCCESSTEMP";
                }
                else
                {
                    return "FAIL";
                }
            }

            String hashed = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Password");
            String salt = Utility.GetXPathStringValue(userDoc, "/b1portaluser/_V33_B1PORTALUSER_U_Salt");

            // The salt is only tested for presence; VerifyHash receives the password, the
            // algorithm name and the stored hash.
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(salt))
            {
                return "INVALIDACCOUNT";
            }

            if (Utility.VerifyHash(password, "SHA256", hashed))
            {
                return "SUCCESS";
            }
            else
            {
                return "FAIL";
            }
        }

        /// <summary>
        /// Returns true once more than LOCKOUTINMINUTES have passed since lockoutDate, which is
        /// treated as UTC. Convert.ToInt32 rounds TotalMinutes to the nearest integer, with halves
        /// going to even. So 15.4 minutes rounds to 15 and is not expired, while 15.5 rounds to 16
        /// and is.
        /// </summary>
        private Boolean IsLockoutTimeExpired(DateTime lockoutDate)
        {
            DateTime lockoutTime = Convert.ToDateTime(lockoutDate);
            TimeSpan elapsed = new TimeSpan();
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            elapsed = now.Subtract(lockoutTime);

            if (Convert.ToInt32(elapsed.TotalMinutes) > LOCKOUTINMINUTES)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Records a successful login and unlocks the account. The null lockout date is sent as
        /// DBNull because LoadParametersIntoCommand maps null values to DBNull.Value. Errors are
        /// logged and rolled back, not rethrown, so authentication still returns its result.
        /// </summary>
        private void UpdateUserLastLogin(string userName, string dateTime)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("U_UserName", userName);
            parameters.Add("lastLog", dateTime);
            parameters.Add("LockOutDate", null);

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(UPDATE_B1PORTALUSERLASTLOGIN_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Adds one to U_FailedRetries inside the database, so the stored value is incremented
        /// rather than the value read earlier. Errors are logged and rolled back, not rethrown.
        /// </summary>
        private void IncrementFailedLogin(string userName)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("U_UserName", userName);

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(UPDATE_B1PORTALUSERRETRIES_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Restarts the count at 1 and clears the lockout date, for a failure after a lapsed lock.
        /// Errors are logged and rolled back.
        /// </summary>
        private void ResetFailedLogin(string userName)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("U_UserName", userName);
            parameters.Add("LockOutDate", null);

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(RESET_B1PORTALUSERRETRIES_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
        }

        /// <summary>
        /// Locks the account with dateTime as the start of the lockout and sets the counter to
        /// zero. Errors are logged and rolled back.
        /// </summary>
        private void UpdateUserLastFailed(string userName, string dateTime)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("U_UserName", userName);
            parameters.Add("LockOutDate", dateTime);

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteUpdateSql(UPDATE_B1PORTALUSERFAILEDLOGIN_SQL, parameters, trans);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    log.Error(e);
                    trans.Rollback();
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
        }

        //string key is just unqiue to udt type and following strategy on attachments of labelling keys "0000"
        private string RetrieveUDTRowAsXML(string udtName, string key, SqlConnection sqlConnection)
        {
            // Reads the row whose Code equals key and writes each column as an element named after
            // its base column; spaces become underscores, and COLUMN_n is used when the schema
            // gives no name. editLink is written only when the row exists, so a missing key
            // returns a bare UDTEntry. The connection is opened and closed here.
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                String query = string.Format(BASE_UDT_QUERY, EscapeTableName(udtName));
                sqlCommand.CommandText = query;
                sqlCommand.Parameters.AddWithValue("@key", key);

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                // KeyInfo makes GetSchemaTable report BaseColumnName for each column, and schema
                // row i describes reader ordinal i.
                reader = sqlCommand.ExecuteReader(CommandBehavior.KeyInfo);
                DataTable dataTable = reader.GetSchemaTable();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("UDTEntry");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");

                if (reader.Read())
                {
                    xmlWriter.WriteAttributeString("b1Link", "editLink", null, "/udt/" + udtName + "/" + key + ".aspx");
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    for (int i = 0; i < values.Length; i++)
                    {
                        // GetValues returns DBNull.Value, not null, for SQL NULLs, so every column
                        // passes this check and a NULL is written as an empty element.
                        if (values[i] != null)
                        {
                            string nodeName = dataTable.Rows[i]["BaseColumnName"] == System.DBNull.Value ? null : (string)dataTable.Rows[i]["BaseColumnName"];

                            string colName = string.IsNullOrEmpty(nodeName) ? "COLUMN_"+i : nodeName;
                            colName = colName.Replace(" ", "_");
                            xmlWriter.WriteStartElement(colName);
                            xmlWriter.WriteString(values[i].ToString());
                            xmlWriter.WriteEndElement();
                        }
                    }
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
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

            return strbuilder.ToString();
        }

        /// <summary>
        /// Applies the same column-to-element mapping as RetrieveUDTRowAsXML to every row of the
        /// UDT, inside UDTdata, in whatever order the server returns the rows.
        /// </summary>
        private string RetrieveUDTAsXML(string udtName, SqlConnection sqlConnection)
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                string query = string.Format(BASE_UDTDATA_QUERY, EscapeTableName(udtName));
                sqlCommand.CommandText = query;

                
                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader(CommandBehavior.KeyInfo);
                DataTable dataTable = reader.GetSchemaTable();

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("UDTdata");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");

                while (reader.Read())
                {
                    xmlWriter.WriteStartElement("UDTEntry");
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    for (int i = 0; i < values.Length; i++)
                    {
                        if (values[i] != null)
                        {
                            string nodeName = dataTable.Rows[i]["BaseColumnName"] == System.DBNull.Value ? null : (string)dataTable.Rows[i]["BaseColumnName"];

                            string colName = string.IsNullOrEmpty(nodeName) ? "COLUMN_" + i : nodeName;
                            colName = colName.Replace(" ", "_");
                            xmlWriter.WriteStartElement(colName);
                            xmlWriter.WriteString(values[i].ToString());
                            xmlWriter.WriteEndElement();
                        }
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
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

            return strbuilder.ToString();
        }

        /// <summary>
        /// Programmatically gets the B1 SBO Objects Choice's (Used for the Linking & Passthrough to List Choices on B1Link's XML Adapter on 
        /// Party Enabler Resources (i.e. System Objects) 
        /// </summary>
        /// <param name="b1ObjectTypeString">B1 Object (i.e. oBusinessPartners, _Activity, _Bins, _Warehouses etc</param>
        /// <param name="parameters">NameValueCollection of Filter Parameters</param>
        /// <returns>The XML with the SBO Object Choice's.</returns>
        public string GetB1ObjectChoices(string b1ObjectTypeString, NameValueCollection parameters)
        {
            MapperManager mm = new MapperManager(this.CCI);
            

            // MapperManager supplies the choices SQL for the object type. Its [%name] placeholders
            // are turned into @name parameters, which are filled from the request parameters.
            String queryStr = mm.GetB1ObjectChoicesSqlQuery(b1ObjectTypeString);

            String format = parameters[FORMAT_PARAM];

            if (format != null && FORMAT_PARAM_DATASET.Equals(format, StringComparison.OrdinalIgnoreCase))
            {
                // The format key is not removed here, so it is bound as @format and, in querydata
                // mode, also appears in the queryName link. The querydata path uses this
                // instance's column state as well.
                return ExecuteSqlQueryAsDatasetXML(PrepareSqlStatement(queryStr), parameters, new SqlConnection(ConnectionString));
            }
            else
            {
                return ExecuteSqlQueryAsXML("_GetB1ObjectChoicesFor" + b1ObjectTypeString, PrepareSqlStatement(queryStr), parameters, new SqlConnection(ConnectionString), false);
            }
        }

        public string GetAttachmentInfo(string absoluteEntry, string line)
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("AbsEntry", absoluteEntry);
            parameters.Add("Line", line);

            // Adds the line filter to the shared SQL, giving ... WHERE (T0.[AbsEntry] = @AbsEntry)
            // AND (T0.[Line] = @Line) order by T0.[Line].
            string lineSql = GET_ATTACHMENT_INFO_SQL.Replace("order by", "AND (T0.[Line] = @Line) order by");
            return ExecuteSqlQueryAsXML("_GetAttachmentInfo", lineSql, parameters, new SqlConnection(connectionString), false);
        }

        /// <summary>
        /// Loads every line of an attachment entry into Attachment objects, ordered by Line.
        /// </summary>
        public AttachmentInfo GetAttachmentInfo(int absoluteEntry)
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
             AttachmentInfo attachInfo = new  AttachmentInfo();
             attachInfo.AbsEntry = absoluteEntry;

              using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = GET_ATTACHMENT_INFO_SQL;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;
                sqlCommand.Parameters.AddWithValue("AbsEntry", absoluteEntry);

                reader = sqlCommand.ExecuteReader(CommandBehavior.KeyInfo);

                while (reader.Read())
                {
                    Attachment attach = new Attachment();
                    attach.AbsEntry = attachInfo.AbsEntry;
                    attach.Line = reader.GetInt32(0);
                    attach.SourcePath = reader.GetString(1);
                    attach.TargetPath = reader.GetString(2);
                    attach.FileName  = reader.GetString(3);
                    attach.FileExtension = reader.GetString(4);
                    attach.Date = reader.GetDateTime(5);
                    // Only UsrID and U_NAME are null-checked, because the OUSR join may not match.
                    // A NULL in any other column read here makes GetString, GetInt32 or
                    // GetDateTime throw.
                    attach.UserID = reader.IsDBNull(6) ? 0 :  reader.GetInt32(6);
                    attach.UserName = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                    string copiedFlag = reader.GetString(8);
                    attach.Copied = "Y".Equals(copiedFlag, StringComparison.CurrentCultureIgnoreCase);
                    string overrideFlag = reader.GetString(9);
                    attach.Override = "Y".Equals(overrideFlag, StringComparison.CurrentCultureIgnoreCase);

                    attachInfo.Attachments.Add(attach);
                }

            }

            return attachInfo;

        }

        /// <summary>
        /// Runs prepared SQL with its parameters in its own transaction and returns the number of
        /// affected rows. Failures roll back and are rethrown.
        /// </summary>
        public int RunUpdateSql(string preparedSql, NameValueCollection parameters)
        {
            int returningValue = -1;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                sqlConnection.Open();
                SqlTransaction trans = sqlConnection.BeginTransaction();
                try
                {
                    log.Debug("Starting Update SQL");

                    returningValue = ExecuteUpdateSql(preparedSql, parameters, trans);

                    trans.Commit();

                    log.Debug("Committed Updated SQL");

                }
                catch
                {
                    trans.Rollback();
                    log.Debug("Updated SQL failed.  Rolled back transaction.");
                    throw;
                }
            }

            return returningValue;
        }

        /// <summary>
        /// Runs a non-query on the transaction's own connection, which must already be open, and
        /// returns ExecuteNonQuery's row count.
        /// </summary>
        private int ExecuteUpdateSql(string preparedSql, NameValueCollection parameters, SqlTransaction trans)
        {
            SqlConnection sqlConnection = trans.Connection;

            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.Connection = sqlConnection;
            sqlCommand.Transaction = trans;
            sqlCommand.CommandText = preparedSql;

            LoadParametersIntoCommand(parameters, sqlCommand);

            return sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Fills a DataSet with the query argument and its parameters, opening and then closing the
        /// caller's connection.
        /// </summary>
        private DataSet ExecuteSqlQueryAsDataset(string preparedB1Query, string query, NameValueCollection parameters, SqlConnection sqlConnection)
        {
            DataSet dsResults = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = query;

                LoadParametersIntoCommand(parameters, sqlCommand);

                SqlDataAdapter da = new SqlDataAdapter(sqlCommand);

                dsResults = new DataSet();
                da.Fill(dsResults);
            }
            finally
            {
                sqlConnection.Close();
            }

            return dsResults;
        }

        /// <summary>
        /// Fills a DataSet from preparedB1Query on the caller's connection. The connection is
        /// opened before Fill and closed in the finally block.
        /// </summary>
        private DataSet ExecuteSqlQueryAsDataset(string preparedB1Query, NameValueCollection parameters, SqlConnection sqlConnection)
        {

            DataSet dsResults = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = preparedB1Query;

                LoadParametersIntoCommand(parameters, sqlCommand);

                SqlDataAdapter da = new SqlDataAdapter(sqlCommand);

                dsResults = new DataSet();
                da.Fill(dsResults);
            }
            finally
            {
                sqlConnection.Close();
            }

            return dsResults;

        }

        /// <summary>
        /// Public wrapper that supplies its own connection to the private DataSet XML writer.
        /// </summary>
        public string ExecuteSqlQueryAsDatasetXML(string preparedB1Query, NameValueCollection parameters)
        {
            string returningXML = string.Empty;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = ExecuteSqlQueryAsDatasetXML(preparedB1Query, parameters, sqlConnection);
            }

            return returningXML;
        }

        /// <summary>
        /// Fills a DataSet and writes it with WriteSchema, so the string holds an inline XSD
        /// followed by the rows. With the DataSet's default names, the root is NewDataSet and the
        /// result sets become Table, Table1 and so on. No transaction is started here, unlike the
        /// reader-based paths.
        /// </summary>
        private String ExecuteSqlQueryAsDatasetXML(string preparedB1Query, NameValueCollection parameters, SqlConnection sqlConnection)
        {
            String returningXML = null;

            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = preparedB1Query;

                LoadParametersIntoCommand(parameters, sqlCommand);

                SqlDataAdapter da = new SqlDataAdapter(sqlCommand);

                DataSet dsResults = new DataSet();
                da.Fill(dsResults);

                StringBuilder sb = new StringBuilder();
                TextWriter xmlWriter = new StringWriter(sb);
                dsResults.WriteXml(xmlWriter, XmlWriteMode.WriteSchema);
                xmlWriter.Close();
                returningXML = sb.ToString();

            }
            finally
            {
                sqlConnection.Close();
            }

            return returningXML;

        }

        /// <summary>
        /// Runs a scalar query in a ReadUncommitted transaction that is committed afterwards, so
        /// writing statements such as the sequencer update take effect before the method returns. A
        /// null result (no rows) becomes string.Empty, while a NULL cell stays DBNull.Value, which
        /// lets GetNextKey tell the two apart.
        /// </summary>
        private Object ExecuteSqlQueryScalar(string preparedQuery, NameValueCollection parameters, SqlConnection sqlConnection)
        {
            Object returningObj = null;
            SqlTransaction trans = null;

            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = preparedQuery;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                LoadParametersIntoCommand(parameters, sqlCommand);

                returningObj = sqlCommand.ExecuteScalar();
                if (returningObj == null)
                {
                    returningObj = string.Empty;
                }

            }
            finally
            {
                if (trans != null)
                {
                    trans.Commit();
                }

                sqlConnection.Close();
            }

            return returningObj;

        }

        /// <summary>
        /// Writes one querydata element for each run of equal first-column values, all inside a
        /// batch element. Example with first-column values A, A, B: the inner loop writes rows 1
        /// and 2 under a querydata whose link carries the batch field set to A, and stops when it
        /// reads B. The outer loop then starts a second querydata with row 1 for B. The first
        /// column is left out of the header and the rows, and the same header XML is repeated in
        /// every group.
        /// </summary>
        private string ExecuteSqlQueryAsBatchXML(string queryName, string preparedB1Query, string fieldToBatchOn, NameValueCollection parameters, SqlConnection sqlConnection, bool skipB1LinksNamespace = true)
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = preparedB1Query;

                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                LoadParametersIntoCommand(parameters, sqlCommand);

                reader = sqlCommand.ExecuteReader(CommandBehavior.KeyInfo);

                // The header is built once, before any Read, and fills the shared column state
                // that every group's rows use.
                string columnHeaderXML = BuildHeaderXML(reader, true);

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("batch");

                // Strips the suffix by length only, so Sales/Orders_Batch becomes Sales/Orders
                // whatever the suffix's case.
                string actualQueryName = queryName.Substring(0, queryName.Length - "_BATCH".Length);
                int rowNum = 1;

                bool more = reader.Read();

                // Both trackers start at the first row's value. With no rows they stay null and no
                // querydata is written, leaving an empty batch element.
                string previousRecordValue = more ? reader.GetValue(0).ToString() : null;
                string fieldToBatchOnValue = more ? reader.GetValue(0).ToString() : null;

                while (more)
                {

                    xmlWriter.WriteStartElement("querydata");
                    xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");
                    // Sets the batch field in the parameter collection so the link carries, for
                    // example, ?CardCode=C001 for the current group. The SQL was bound once,
                    // before the loop, and is not affected.
                    parameters.Remove(fieldToBatchOn);
                    parameters.Add(fieldToBatchOn, fieldToBatchOnValue);
                    string paramString = GenerateParamString(parameters);
                    xmlWriter.WriteAttributeString("queryName", "/query/" + actualQueryName + ".aspx?" + paramString);
                    xmlWriter.WriteRaw(columnHeaderXML);
                    xmlWriter.WriteStartElement("data");

                    rowNum = 1;

                    // Grouping compares the first column's ToString text. A NULL first column
                    // reads as an empty string and is grouped with other NULLs.
                    while (more && fieldToBatchOnValue != null && fieldToBatchOnValue.Equals(previousRecordValue))
                    {
                        BuildRowXML(reader, xmlWriter, rowNum, true);
                        ++rowNum;
                        previousRecordValue = reader.GetValue(0).ToString();
                        more = reader.Read();

                        if (more)
                        {
                            fieldToBatchOnValue = reader.GetValue(0).ToString();
                        }
                    }

                    // After the inner loop, fieldToBatchOnValue already holds the next group's
                    // value. Making it the previous value lets the next group's first row pass the
                    // equality test.
                    previousRecordValue = fieldToBatchOnValue;
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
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

            return strbuilder.ToString();

        }

        /// <summary>
        /// Writes querydata XML: the queryName link with sorted parameters, the columns header from
        /// BuildHeaderXML, then one row element per record, numbered from 1. The header must be
        /// built before the rows because BuildRowXML reads the names and mappers it appends.
        /// </summary>
        private string ExecuteSqlQueryAsXML(string queryName, string preparedB1Query, NameValueCollection parameters, SqlConnection sqlConnection, bool skipB1LinksNamespace = false)
        {
            StringBuilder strbuilder = new StringBuilder();
            SqlDataReader reader = null;
            SqlTransaction trans = null;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = preparedB1Query;
                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                LoadParametersIntoCommand(parameters, sqlCommand);

                reader = sqlCommand.ExecuteReader(CommandBehavior.KeyInfo);

                XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
                xmlWriter.WriteStartElement("querydata");
                xmlWriter.WriteAttributeString("xmlns", "b1Link", null, @"http://www.vendor.example/v1.0/b1Link");

                string paramString = GenerateParamString(parameters);
                xmlWriter.WriteAttributeString("queryName", "/query/" + queryName + ".aspx?" + paramString);

                // WriteRaw inserts the header string as it is; a separate XmlTextWriter produced
                // it.
                xmlWriter.WriteRaw(BuildHeaderXML(reader, false));

                xmlWriter.WriteStartElement("data");
                int rowNum = 1;
                while (reader.Read())
                {
                    BuildRowXML(reader, xmlWriter, rowNum, false);
                    ++rowNum;
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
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
            return strbuilder.ToString();
        }

        /// <summary>
        /// Builds the query-string part of a link from all parameters, sorted by key with the
        /// default string comparer and joined with &amp;, so {b=2, a=1} gives a=1&amp;b=2. Values
        /// are written as they are. A null or empty collection gives an empty string.
        /// </summary>
        private string GenerateParamString(NameValueCollection parameters)
        {
            if (parameters == null)
            {
                return string.Empty;
            }

            StringBuilder strBuilder = new StringBuilder();
            SortedList<string, string> sortedParams = new SortedList<string, string>();

            foreach (string key in parameters.Keys)
            {
                sortedParams.Add(key, parameters[key]);
            }
            int iter = 0;
            foreach (string sortedKey in sortedParams.Keys)
            {
                strBuilder.Append(sortedKey);
                strBuilder.Append("=");
                strBuilder.Append(sortedParams[sortedKey]);

                if (iter + 1 < sortedParams.Count)
                {
                    strBuilder.Append("&");
                }

                ++iter;
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Binds each key as a parameter, adding @ when it is missing, and sends null as
        /// DBNull.Value. A key added more than once to the NameValueCollection yields one parameter
        /// whose value is all of its values joined by commas. Every key is bound, whether or not
        /// the SQL text uses it.
        /// </summary>
        public static void LoadParametersIntoCommand(NameValueCollection parameters, SqlCommand sqlCommand)
        {
            if (parameters != null)
            {
                foreach (string key in parameters.Keys)
                {
                    string preformattedParameter = key.StartsWith("@") ? key : "@" + key;
                    if (parameters[key] == null)
                    {
                        sqlCommand.Parameters.AddWithValue(preformattedParameter, DBNull.Value);
                    }
                    else
                    {
                        sqlCommand.Parameters.AddWithValue(preformattedParameter, parameters[key]);
                    }
                }
            }

        }



        /// <summary>
        /// Writes one row element with one child per visible column. Each child is named from
        /// colNames and may be decorated by that column's schema mapper before its text is written.
        /// index counts only the columns written, so it lines up with the order in which
        /// BuildHeaderXML appended names and mappers; i stays the reader ordinal.
        /// </summary>
        private void BuildRowXML(SqlDataReader reader, XmlWriter xw, int rowNum, bool skipBatchColumn)
        {
            xw.WriteStartElement("row");
            xw.WriteAttributeString("id", rowNum.ToString());
            
            object[] values = new object[reader.FieldCount];
            reader.GetValues(values);
            int index = 0;
            // VisibleFieldCount leaves out the hidden key columns that KeyInfo can add, which
            // matches the IsHidden skip in BuildHeaderXML.
            for (int i = 0; i < reader.VisibleFieldCount; ++i)
            {
                if (values[i] != null)
                {
                    // In batch mode, ordinal 0 is the grouping column. It has no header entry, so
                    // it is skipped without advancing index.
                    if (skipBatchColumn && i == 0)
                    {
                        continue;
                    }
                    else
                    {
                        String currentColName = colNames[index];
                        if (currentColName.Length == 0)
                        {
                            currentColName = "NOBASE_TEXTCOLUMN";
                        }

                        currentColName = currentColName.Replace(" ", "_");
                        xw.WriteStartElement(currentColName);

                        if (mappers[index] != null)
                        {
                            ISchemaMapper mapper = (ISchemaMapper)mappers[index];

                            String dataVal = null;
                            // A DocNum column whose table also had a DocEntry column gets its link
                            // from the DocEntry value. docentryColumns stores header positions,
                            // and in batch mode these are one less than the reader ordinals. With
                            // reader columns [batchField, DocEntry, DocNum], DocEntry is header
                            // position 0 and is read from values[1].
                            if ("DocNum".Equals(mapper.ColumnName, StringComparison.CurrentCultureIgnoreCase)
                                 &&
                                 docentryColumns.ContainsKey(mapper.TableName.ToLower())
                                )
                            {
                                int docKeyIndex = docentryColumns[mapper.TableName.ToLower()];
                                dataVal = values[skipBatchColumn ? docKeyIndex + 1 : docKeyIndex].ToString();
                            }
                            else
                            {
                                dataVal = values[i].ToString();
                            }
                            (mappers[index] as ISchemaMapper).ProcessLinks(xw, dataVal, this.language);
                        }

                        // ProcessLinks runs while the element is still open and before
                        // WriteString, which is while XmlWriter still accepts attributes on the
                        // element.
                        xw.WriteString(values[i].ToString());
                        xw.WriteEndElement();
                        ++index;
                    }
                }
            }
            xw.WriteEndElement();
        }

        /// <summary>
        /// Writes the columns element from the reader's schema. Along the way it appends each
        /// column's element name to colNames, its schema mapper or null to mappers, and the first
        /// DocEntry position per table to docentryColumns. Hidden columns, and ordinal 0 in batch
        /// mode, get no entry.
        /// </summary>
        private string BuildHeaderXML(SqlDataReader reader, bool skipBatchColumn)
        {
            StringBuilder strbuilder = new StringBuilder();

            XmlWriter xmlWriter = new XmlTextWriter(new StringWriter(strbuilder));
            xmlWriter.WriteStartElement("columns");

            DataTable dataTable = reader.GetSchemaTable();
            if (dataTable != null)
            {
                MapperManager mm = new MapperManager(this.CCI);
                int processedColumns = 0;
                for (int i = 0; i < dataTable.Rows.Count; ++i)
                {
                    //Ensure IsHidden check as is here for customer keys are which sometimes bounce back as a column but don't need to be in XML recordset
                    bool? isHidden = dataTable.Rows[i]["IsHidden"] as Nullable<Boolean>;
                    if (isHidden == true)
                    {
                        continue;// Views that are considered hidden are basically table keys and we don't need to bother returning these, we have Lookup which is much better than na guess on table keys. 
                    }

                    if (skipBatchColumn && i == 0)
                    {
                        continue;
                    }
                    else
                    {
                        xmlWriter.WriteStartElement("column");

                        String baseTable = (dataTable.Rows[i]["BaseTableName"] == DBNull.Value ? null : (String)dataTable.Rows[i]["BaseTableName"]);
                        String baseName = dataTable.Rows[i]["BaseColumnName"] == DBNull.Value ? null : (string)dataTable.Rows[i]["BaseColumnName"];
                        string alias = dataTable.Rows[i]["ColumnName"] == DBNull.Value ? null : (string)dataTable.Rows[i]["ColumnName"];

                        // An alias containing [Table_Column] overrides the schema's base table and
                        // column. Example: alias "Customer [OCRD_CardCode]" names the column
                        // OCRD_CardCode and keeps the alias Customer. An override with more than
                        // one underscore, such as [OCRD_U_Code], splits into three parts; it is
                        // ignored for naming but still removed from the alias.
                        string columnNameOverride = ExtractColumnNameFromAlias(alias);

                        if (columnNameOverride != null)
                        {
                            string[] overrideParts = columnNameOverride.Split(OVERRIDE_DELIMITERS);
                            if (overrideParts.Length == 2)
                            {
                                baseTable = overrideParts[0];
                                baseName = overrideParts[1];
                            }
                        }

                        string colName = GenerateColumnName(baseTable, baseName);
                        // A duplicate name gets its header position appended: two columns named
                        // OINV_DocEntry at positions 0 and 3 become OINV_DocEntry and
                        // OINV_DocEntry_3.
                        colName = colNames.Contains(colName) ? colName + "_" + processedColumns : colName;
                        colNames.Add(colName);
                        xmlWriter.WriteAttributeString("name", colNames[processedColumns]);

                        // Strip the column name override if found to reset the column.
                        alias = RemoveColumnNameOverride(alias);
                        xmlWriter.WriteAttributeString("alias", alias);

                        Type type = (Type)dataTable.Rows[i]["DataType"];
                        xmlWriter.WriteAttributeString("type", type.Name);

                        bool? isKey = dataTable.Rows[i]["IsKey"] as Nullable<Boolean>;
                        xmlWriter.WriteAttributeString("key", isKey == true ? "true" : "false");

                        // Mappers are looked up only for columns that have a base table; computed
                        // columns get a null slot.
                        ISchemaMapper mapper = null;
                        if (!string.IsNullOrEmpty(baseTable))
                        {
                            mapper = (mm.GetSchemaMapper(baseTable, baseName));
                            // Only the first DocEntry of each table is recorded, under the
                            // lower-cased table name, for DocNum link building in BuildRowXML.
                            if ("docentry".Equals(baseName, StringComparison.CurrentCultureIgnoreCase)
                                &&
                                !docentryColumns.ContainsKey(baseTable.ToLower())
                               )
                            {
                                docentryColumns.Add(baseTable.ToLower(), processedColumns);
                            }
                        }

                        // A null is still added, so mappers keeps one slot per written column,
                        // aligned with colNames.
                        if (mapper != null)
                        {
                            mappers.Add(mapper);

                            if (mapper is ObjectSchemaMapper)
                            {
                                // Columns with an ObjectSchemaMapper also show their object type
                                // on the header column.
                                xmlWriter.WriteAttributeString("objType", ((ObjectSchemaMapper)mapper).ObjectType.ToString());
                            }
                        }
                        else
                        {
                            mappers.Add(null);
                        }

                        xmlWriter.WriteEndElement();
                        ++processedColumns;
                    }

                }
            }

            xmlWriter.WriteEndElement();

            return strbuilder.ToString();
        }

        private static string GenerateColumnName(string baseTableName, string baseColumnName)
        {

            if (!string.IsNullOrEmpty(baseTableName) && baseTableName.StartsWith("@"))
            {
                baseTableName = "udt_" + baseTableName.Substring(1);
            }

            string returningName = null;

            if (!string.IsNullOrEmpty(baseTableName) && !string.IsNullOrEmpty(baseColumnName))
            {
                returningName = baseTableName + "_" + baseColumnName;
            }
            else if (string.IsNullOrEmpty(baseTableName) && string.IsNullOrEmpty(baseColumnName))
            {
                returningName = "Column";
            }
            else if (string.IsNullOrEmpty(baseTableName))
            {
                returningName = baseColumnName;
            }
            else
            {
                returningName = baseTableName + "_Column";
            }

            returningName = returningName == null ? null : returningName.Replace(' ', '_'); //Dirty hack
            returningName =  RemoveInvalidCharsFromXMLTagName(returningName);

            return returningName;
        }

        /// <summary>
        /// Replaces each character of the listed set with an underscore, and adds a leading
        /// underscore when the name starts with a digit, hyphen, comma, space or period. For
        /// example, Qty% becomes Qty_ and 2ndCol becomes _2ndCol. The name must not be empty, since
        /// First() would throw.
        /// </summary>
        private static string RemoveInvalidCharsFromXMLTagName(string tagName)
        {
            string invalidChars = "!\"#$%&'()*+,/;<=>?@[\\]^`{|}~,";

            string fixedName = string.Concat(tagName.Select(c => invalidChars.Contains(c) ? '_' : c));

            fixedName = "1234567890-, .,".Contains(fixedName.First()) ? "_" + fixedName : fixedName;

            return fixedName;
        }

        /// <summary>
        /// Returns the text inside the first [word] group of an alias, or null when there is none;
        /// the alias must not be null.
        /// </summary>
        private static string ExtractColumnNameFromAlias(string columnAlias)
        {
            Match m = COLUMNNAME_OVERRIDE_REGEX.Match(columnAlias);

            if (!m.Success)
            {
                return null;
            }

            return m.Groups[1].ToString();
        }

        /// <summary>
        /// Removes the whole first bracketed override, brackets included, and trims the result, so
        /// "Customer [OCRD_CardCode]" becomes Customer. Replace also removes any repeat of the same
        /// bracketed text.
        /// </summary>
        private static string RemoveColumnNameOverride(string alias)
        {
            Match m = COLUMNNAME_OVERRIDE_REGEX.Match(alias);

            string remove = null;
            if (m.Success)
            {
                remove = m.ToString();
            }

            alias = string.IsNullOrEmpty(remove) ? alias : alias.Replace(remove, string.Empty);
            return alias.Trim();
        }

        /// <summary>
        /// Returns whether the query yields at least one row. Each key is always given an @ prefix,
        /// so keys passed here must not already start with @.
        /// </summary>
        private bool QueryHasRecords(string queryStr, NameValueCollection parameters, SqlConnection sqlConnection)
        {
            SqlDataReader reader = null;
            SqlTransaction trans = null;

            bool returnVal = false;
            try
            {
                sqlConnection.Open();

                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandText = queryStr;
                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;


                if (parameters != null)
                {
                    foreach (string key in parameters.Keys)
                    {
                        if (parameters[key] == null)
                        {
                            sqlCommand.Parameters.AddWithValue("@" + key, DBNull.Value);
                        }
                        else
                        {
                            sqlCommand.Parameters.AddWithValue("@" + key, parameters[key]);
                        }
                    }
                }

                reader = sqlCommand.ExecuteReader();
                returnVal = reader.HasRows;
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

            return returnVal;
        }

        /// <summary>
        /// Fetches the stored SQL and converts its placeholders into parameter names.
        /// </summary>
        private string RetrieveB1SqlQuery(string category, string queryName, NameValueCollection parameters, SqlConnection sqlConnection)
        {
            return PrepareSqlStatement(RetrieveRawQuery(category, queryName, sqlConnection));
        }

        private static string PrepareSqlStatement(string rawQuery)
        {
            string returningString = null;

            // limit this to alphanumeric characters
            string pattern = @"\[%[\w]*\]";
            RegexOptions options = ((RegexOptions.IgnoreCase | RegexOptions.Multiline) | RegexOptions.IgnorePatternWhitespace);
            Regex reg = new Regex(pattern, options);

            returningString = rawQuery;
            foreach (Object match in reg.Matches(rawQuery))
            {
                string value = ((Match)match).Value;
                if (value == null)
                {
                    break;
                }

                if (string.Empty.Equals(value))
                {
                    break;
                }

                // String.Replace changes every occurrence, so a placeholder used twice is
                // converted at its first match, and the later match finds nothing left to replace.
                string item = value.Replace("[%", "@").Replace("]", "");
                returningString = returningString.Replace(value, item);
            }

            return returningString;
        }

        /// <summary>
        /// Returns the QString of the single stored query that matches the name under either
        /// spelling of the category, and throws B1EnablerException when there is none or more than
        /// one. The connection is opened and closed here.
        /// </summary>
        private string RetrieveRawQuery(string category, String queryName, SqlConnection sqlConnection)
        {
            SqlDataReader reader = null;
            SqlTransaction trans = null;        
           
            string returningString = null;

            try
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.Connection = sqlConnection;
                sqlCommand.CommandText = SQL_GET_QUERY;
                sqlCommand.Parameters.AddWithValue(PARAM_GET_QUERY, queryName);
                sqlCommand.Parameters.AddWithValue(PARAM_CATEGORY_UNDER, B1WEBAPI_CAT+"_"+category);
                sqlCommand.Parameters.AddWithValue(PARAM_CATEGORY_SPACE, B1WEBAPI_CAT+" "+category);

                sqlConnection.Open();
                trans = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
                sqlCommand.Transaction = trans;

                reader = sqlCommand.ExecuteReader();

                if (reader.Read())
                {

                    returningString = (string)reader["QString"];

                    //Ensure there was only one record.
                    if (reader.Read())
                    {
                        log.Error("More than one instance of Query [" + category + "/" + queryName + "] was found.");
                        throw new B1EnablerException("More than one instance of Query [" + category + "/" + queryName + "] was found.");
                    }
                }
                else
                {
                    log.Error("Query [" + category + "/" + queryName + "] not found. Ensure category is contained inside category labelled " + B1WEBAPI_CAT);
                    throw new B1EnablerException("Query [" + category + "/" + queryName + "] not found. Ensure category is contained inside category labelled " + B1WEBAPI_CAT);
                }
                reader.Close();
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

            return returningString;
        }

        #region IQueryRunner Members

        /// <summary>
        /// Read by the schema mappers in BuildRowXML and by GetB1PortalUserXML when it creates an
        /// ObjectRunner.
        /// </summary>
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        /// <summary>
        /// Every method builds new SqlConnections from this value at the time it is called.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }

        #endregion

        /// <summary>
        /// Reads the flag from the connection info, so it needs the constructor that takes a
        /// CompanyConnectionInfo.
        /// </summary>
        public bool IsHana()
        {
            return this.CCI.IsHana;
        }

        /// <summary>
        /// Returns DataSet XML with each B1WebAPI category's trimmed name, followed by all of its
        /// OQCN columns.
        /// </summary>
        public string GetCategoriesMetadata()
        {
            String returningXML = null;

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                returningXML = ExecuteSqlQueryAsDatasetXML(SQL_GET_QUERY_CATEGORIES_META, null, sqlConnection);
            }

            return returningXML;
        }
    }
}
