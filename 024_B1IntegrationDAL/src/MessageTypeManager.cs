/*
 * Maps MessageType objects to and from rows of the V33_MessageType table for the ZedData
 * unit-of-work framework. Insert, Update and Delete run inside the unit of work's current
 * transaction and require exactly one affected row. Update also matches on the old Version for
 * optimistic concurrency. Reads open their own connection and check the unit of work's object
 * cache first when the cache rule allows. Each row becomes a MessageType through LoadMessageType,
 * which caches the object before resolving its linked MessageType with a nested lookup. List
 * finders either read rows themselves or pass a query, parameters and LoadMessageType to the base
 * class's FindMany.
 */
using System; 
using System.Collections; 
using System.Collections.Generic;
using System.Data.SqlClient; 
using log4net;
using ZedData; 
using B1IntegrationDAL.Messages;

namespace B1IntegrationDAL
{
    /// <summary>
    /// The SQL statements below, the parameter lists in InsertMessageType and UpdateMessageType,
    /// and LoadMessageType all name the same columns, so a column added to the table must be added
    /// in each of them.
    /// </summary>
    public class MessageTypeManager : ZedManager<MessageType>
    {
        // Table Name: V33_MessageType
        const string BASEFIND_MESSAGETYPE_SQL =""
		+"SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
		+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
		+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
        + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType]";

        /// <summary>
        /// Uses the same column list as the base query, narrowed to one Id; both
        /// FindMessageTypeById and ReloadMessageTypeFromDb run it.
        /// </summary>
        const string FIND_MESSAGETYPE_BY_ID_SQL =""
		+"SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
		+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
		+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
        + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType] WHERE [Id] = @Id";

        const string UPDATE_MESSAGETYPE_SQL =""
		+"UPDATE [V33_MessageType] SET [Name] = @Name, [DisplayName] = @DisplayName,"
        + " [MessageSource] = @MessageSource, [Version] = @Version, [DocumentIdXPath] = @DocumentIdXPath,"
		+"[SQLStatement] = @SQLStatement, [ProcessOrder] = @ProcessOrder,[BodyXSLT] = @BodyXSLT,"
		+"[OutBoundURI] = @OutBoundURI,[B1ObjectType] = @B1ObjectType,"
		+"[LinkedMessageType] = @LinkedMessageType, [OutBoundURI_XPATH] = @OutBoundURI_XPATH,"
		+"[GenerateB1Alert] = @GenerateB1Alert,"
        + "[B1AlertUser]= @B1AlertUser,[OutBoundURI_User] = @OutBoundURI_User,[OutBoundURI_Pass] = @OutBoundURI_Pass WHERE [Id] = @Id AND [Version] = @Old_Version";

        /// <summary>
        /// Id is written from obj.Id, so the object must carry its key before Insert is called.
        /// </summary>
        const string INSERT_MESSAGETYPE_SQL = "INSERT INTO [V33_MessageType] ([Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
		+" [SQLStatement], [ProcessOrder],[BodyXSLT],[B1ObjectType],[LinkedMessageType],"
		+"[OutBoundURI],[OutBoundURI_XPATH],[GenerateB1Alert],"
        + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass]) VALUES (@Id, @Name, @DisplayName, @MessageSource, @Version, @DocumentIdXPath, @SQLStatement, @ProcessOrder,@BodyXSLT,@B1ObjectType,@LinkedMessageType,"
		+" @OutBoundURI,@OutBoundURI_XPATH,@GenerateB1Alert,"
        + "@B1AlertUser,@OutBoundURI_User,@OutBoundURI_Pass)";

        /// <summary>
        /// Deletes by key alone, with no Version check.
        /// </summary>
        const string DELETE_MESSAGETYPE_SQL = "DELETE FROM [V33_MessageType] WHERE [Id] = @Id";

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MessageTypeManager() : base()
        {
        }

        /// <summary>
        /// Binds this manager to an existing unit of work, so it shares that unit's transaction and
        /// object cache. LoadMessageType uses this constructor to build the nested manager for
        /// linked types.
        /// </summary>
        public MessageTypeManager(ZedUnitOfWork uow)
            : base(uow)
        {
        }

        #region Abstract Methods
        /// <summary>
        /// Abstract function to Insert the object to the persistence layer
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Insert(IZedDataObject obj)
        {
            // Objects of any other type are ignored without error, and Delete and Update below do
            // the same.
            if (obj is MessageType)
                InsertMessageType((MessageType)obj);
        }


        /// <summary>
        /// Calls the delete command on the CommandBase
        /// </summary>
        public override void Delete(IZedDataObject obj)
        {
            // Only the Id is taken from the object; its other fields play no part in the delete.
            if (obj is MessageType)
                DeleteObject(((MessageType)obj).Id, DELETE_MESSAGETYPE_SQL);
        }

        /// <summary>
        /// Abstract function to update the object in the persistence layer
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Update(IZedDataObject obj)
        {
            // The object's Version is raised before the statement runs; see UpdateMessageType.
            if (obj is MessageType)
                UpdateMessageType((MessageType)obj);
        }

        public override void Delete(IZedDataObject obj, IZedRemoteServerSession session)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Insert(IZedDataObject obj, IZedRemoteServerSession session)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Update(IZedDataObject obj, IZedRemoteServerSession session)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected void DeleteObject(int id, string sql)
        {
            SqlTransaction tx = UnitOfWork.CurrentTransaction;
            SqlConnection conn = tx.Connection;
            SqlCommand cmd = new SqlCommand(sql, conn, tx);
            cmd.Parameters.AddWithValue("@Id", id);
            // Exactly one row must be removed; zero rows, as for an Id that is not in the table,
            // throw.
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("DeleteObject failed");
            }
        }

        protected void InsertMessageType(MessageType obj)
        {
            // IncrementVersion returns the old value and raises the field, so a new object at
            // Version 0 is written with Version 1.
            obj.IncrementVersion();
            SqlTransaction tx = UnitOfWork.CurrentTransaction;
            SqlConnection conn = tx.Connection;
            SqlCommand cmd = new SqlCommand(INSERT_MESSAGETYPE_SQL, conn, tx);
            cmd.Parameters.AddWithValue("@Id", obj.Id);
            cmd.Parameters.AddWithValue("@Name", obj.Name);
            cmd.Parameters.AddWithValue("@DisplayName", obj.DisplayName);
            cmd.Parameters.AddWithValue("@MessageSource", obj.MessageSource);
            cmd.Parameters.AddWithValue("@Version", obj.Version);
            cmd.Parameters.AddWithValue("@DocumentIdXPath", obj.DocumentIdXPath);
            cmd.Parameters.AddWithValue("@SQLStatement", obj.SQLStatement);
            cmd.Parameters.AddWithValue("@ProcessOrder", obj.ProcessOrder);
            cmd.Parameters.AddWithValue("@BodyXSLT", obj.BodyXSLT);
			cmd.Parameters.AddWithValue("@B1ObjectType", obj.B1ObjectType);
			// A missing link is written as SQL NULL; otherwise only the linked type's Id is
			// stored.
			if (obj.LinkedMessageType != null)
            {
                cmd.Parameters.AddWithValue("@LinkedMessageType", obj.LinkedMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@LinkedMessageType", DBNull.Value);
            }
			cmd.Parameters.AddWithValue("@OutBoundURI", obj.OutBoundURI);
			cmd.Parameters.AddWithValue("@OutBoundURI_XPATH", obj.OutBoundURI_XPATH);
			cmd.Parameters.AddWithValue("@GenerateB1Alert", obj.GenerateB1Alert);
            cmd.Parameters.AddWithValue("@B1AlertUser", obj.B1AlertUser);
            cmd.Parameters.AddWithValue("@OutBoundURI_User", obj.OutBoundURI_User);
            cmd.Parameters.AddWithValue("@OutBoundURI_Pass", obj.OutBoundURI_Pass);
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("InsertMessageType failed");
            }
        }

        protected void UpdateMessageType(MessageType obj)
        {
            // oldversion keeps the value loaded from the database, and obj.Version now holds the
            // next one. For example, at Version 3 the statement sends @Version 4 and @Old_Version
            // 3. The in-memory Version stays raised even if the statement then fails.
            int oldversion = obj.IncrementVersion();
            SqlTransaction tx = UnitOfWork.CurrentTransaction;
            SqlConnection conn = tx.Connection;
            SqlCommand cmd = new SqlCommand(UPDATE_MESSAGETYPE_SQL, conn, tx);
            cmd.Parameters.AddWithValue("@Id", obj.Id);
            cmd.Parameters.AddWithValue("@Name", obj.Name);
            cmd.Parameters.AddWithValue("@DisplayName", obj.DisplayName);
            cmd.Parameters.AddWithValue("@MessageSource", obj.MessageSource);
            cmd.Parameters.AddWithValue("@Version", obj.Version);
            cmd.Parameters.AddWithValue("@DocumentIdXPath", obj.DocumentIdXPath);
            cmd.Parameters.AddWithValue("@SQLStatement", obj.SQLStatement);
            cmd.Parameters.AddWithValue("@ProcessOrder", obj.ProcessOrder);
            cmd.Parameters.AddWithValue("@BodyXSLT", obj.BodyXSLT);
            cmd.Parameters.AddWithValue("@B1ObjectType", obj.B1ObjectType);
            if (obj.LinkedMessageType != null)
            {
                cmd.Parameters.AddWithValue("@LinkedMessageType", obj.LinkedMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@LinkedMessageType", DBNull.Value);
            }
            cmd.Parameters.AddWithValue("@OutBoundURI", obj.OutBoundURI);
            cmd.Parameters.AddWithValue("@OutBoundURI_XPATH", obj.OutBoundURI_XPATH);
            cmd.Parameters.AddWithValue("@GenerateB1Alert", obj.GenerateB1Alert);
            cmd.Parameters.AddWithValue("@B1AlertUser", obj.B1AlertUser);
            cmd.Parameters.AddWithValue("@OutBoundURI_User", obj.OutBoundURI_User);
            cmd.Parameters.AddWithValue("@OutBoundURI_Pass", obj.OutBoundURI_Pass);
            cmd.Parameters.AddWithValue("@Old_Version", oldversion);
            // One row means the Id existed and still had the old Version; zero rows means either a
            // missing row or a concurrent change.
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("UpdateMessageType failed");
            }
        }
        #endregion
        #region Finders

        /// <summary>
        /// Find a single object by its primary key using the default cache rule.
        /// </summary>
        /// <param name="id">id</param>
        public MessageType FindMessageTypeById(int id)
        {
            // The default rule ObjAndReference lets a cached instance be returned without a query.
            return FindMessageTypeById(id, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// Find a single object by its primary key.
        /// </summary>
        /// <param name="id">id</param>
        public MessageType FindMessageTypeById(int id, CacheRuleEnum cacheRule)
        {
            MessageType val = null;
            // Only the two reference rules consult the cache; any other rule always queries the
            // database.
            if(cacheRule == CacheRuleEnum.ObjAndReference || cacheRule == CacheRuleEnum.ObjAndClonedReference)
            {
                val = UnitOfWork.RetrieveObject<MessageType>(id);
            }
            if(val != null)
            {
                return val;
            }
            // Reads use a fresh connection from the unit of work, not the current transaction, and
            // the finally block closes it on every path, including the duplicate-Id exception.
            SqlConnection conn = UnitOfWork.GenerateConnection();
           
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = FIND_MESSAGETYPE_BY_ID_SQL;
            cmd.Parameters.AddWithValue("@Id", id);
            conn.Open();
            try
            {
                SqlDataReader row = cmd.ExecuteReader();
                // An id with no row yields null, not an exception.
                if (!row.Read())
                {
                    conn.Close();
                    return null;
                }
                // LoadMessageType also stores the object in the cache and loads its linked type
                // before the duplicate check below runs.
                val = LoadMessageType(row, cacheRule, new MessageType());
                // Id is expected to be unique, so a second row is treated as corrupt data.
                if (row.Read())
                {
                   throw new Exception("More than one MessageType found with the id of " + id);
                }
                conn.Close();
                return val;
            }
            finally
            {
                conn.Close();
            }
        }
        
        /// <summary>
        /// Method to reload the contents of a MessageType from the database
        /// </summary>
        /// <param name="val">val</param>
        private void ReloadMessageTypeFromDb(MessageType val)
        {
            // Runs the same query as FindMessageTypeById but skips the first cache lookup and
            // fills the given instance in place.
            SqlConnection conn = UnitOfWork.GenerateConnection();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = FIND_MESSAGETYPE_BY_ID_SQL;
            cmd.Parameters.AddWithValue("@Id", val.Id);
            conn.Open();
            try
            {
                SqlDataReader row = cmd.ExecuteReader();
                // If the row is gone, val keeps its current values.
                if (!row.Read())
                {
                    conn.Close();
                    return;
                }
                // The rule is fixed to ObjAndReference. The return value is discarded, so only
                // what is written into val itself takes effect.
                LoadMessageType(row, CacheRuleEnum.ObjAndReference, val);
                if (row.Read())
                {
                    throw new Exception("More than one MessageType found with the id of " + val.Id);
                }
                conn.Close();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Load a MessageType from the data reader
        /// </summary>
        /// <param name="row">row</param>
        protected MessageType LoadMessageType(SqlDataReader row, CacheRuleEnum cacheRule)
        {
            // Starts from a fresh instance, so the result is either that new object or an instance
            // already cached under the same Id.
            return LoadMessageType(row, cacheRule, new MessageType());
        }

        /// <summary>
        /// Load a MessageType from the data reader
        /// </summary>
        /// <param name="row">row</param>
        protected MessageType LoadMessageType(SqlDataReader row, CacheRuleEnum cacheRule, MessageType val)
        {
            // Id is cast directly, so that column must be a non-null int; the other columns allow
            // NULL.
            int id = (int)row["Id"];
            MessageType storedVal = null;
            // On a cache hit for another instance that instance is returned and the passed-in val
            // is left untouched; a cached val itself is refilled from the row.
            if(cacheRule == CacheRuleEnum.ObjAndReference || cacheRule == CacheRuleEnum.ObjAndClonedReference)
            {
                storedVal = UnitOfWork.RetrieveObject<MessageType>(id);
            }
            if(storedVal != null && storedVal != val)
            {
                return storedVal;
            }
            // From here on, val is the object being filled, whether it was new or was found in the
            // cache as this same instance.
            storedVal = val;
            string Name;
            // For these fields, NULL text columns become empty strings and NULL numeric columns
            // become 0, so the string fields never hold null after a load.
            Name = (row["Name"] == DBNull.Value) ? string.Empty : (string)row["Name"];
            string DisplayName;
            DisplayName = (row["DisplayName"] == DBNull.Value) ? string.Empty : (string)row["DisplayName"];
            string MessageSource;
            MessageSource = (row["MessageSource"] == DBNull.Value) ? string.Empty : (string)row["MessageSource"];
            int Version;
            Version = (row["Version"] == DBNull.Value) ? 0 : (int)row["Version"];
            string DocumentIdXPath;
            DocumentIdXPath = (row["DocumentIdXPath"] == DBNull.Value) ? string.Empty : (string)row["DocumentIdXPath"];
            string B1DocumentTypeId;
            B1DocumentTypeId = (row["B1DocumentTypeId"] == DBNull.Value) ? string.Empty : (string)row["B1DocumentTypeId"];
            string SQLStatement;
            SQLStatement = (row["SQLStatement"] == DBNull.Value) ? string.Empty : (string)row["SQLStatement"];
            int ProcessOrder;
            ProcessOrder = (row["ProcessOrder"] == DBNull.Value) ? 0 : (int)row["ProcessOrder"];
            string BodyXSLT;
            BodyXSLT = (row["BodyXSLT"] == DBNull.Value) ? string.Empty : (string)row["BodyXSLT"];
			string B1ObjectType;
			B1ObjectType = (row["B1ObjectType"] == DBNull.Value) ? string.Empty : (string)row["B1ObjectType"];
			MessageType LinkedMessageType = null;
			// The linked type is resolved eagerly with a nested query on a separate connection
			// while this reader is still open, after this object is cached. A chain of links loads
			// the whole chain, and a link that cycles back finds the first object in the cache.
			string OutBoundURI;
			OutBoundURI = (row["OutBoundURI"] == DBNull.Value) ? string.Empty : (string)row["OutBoundURI"];
			string OutBoundURI_XPATH;
			OutBoundURI_XPATH = (row["OutBoundURI_XPATH"] == DBNull.Value) ? string.Empty : (string)row["OutBoundURI_XPATH"];
			int GenerateB1Alert;
			GenerateB1Alert = (row["GenerateB1Alert"] == DBNull.Value) ? 0 : (int)row["GenerateB1Alert"];
            string B1AlertUser;
            B1AlertUser = (row["B1AlertUser"] == DBNull.Value) ? string.Empty : (string)row["B1AlertUser"];
            string OutboundUri_User;
            OutboundUri_User = (row["OutBoundURI_User"] == DBNull.Value) ? string.Empty : (string)row["OutBoundURI_User"];
            string OutboundUri_Pass;
            OutboundUri_Pass = (row["OutBoundURI_Pass"] == DBNull.Value) ? string.Empty : (string)row["OutBoundURI_Pass"];
            // The first Init passes a null link, so the object is complete enough to cache before
            // the nested lookup runs.
            storedVal.Init(id, Name, DisplayName, MessageSource, Version, DocumentIdXPath, B1DocumentTypeId, SQLStatement, ProcessOrder, BodyXSLT, B1ObjectType, LinkedMessageType, OutBoundURI, OutBoundURI_XPATH, GenerateB1Alert, B1AlertUser, OutboundUri_User, OutboundUri_Pass);
            // The object is stored in the cache after Init and before its link is resolved, so a
            // cyclic link reuses this instance.
            UnitOfWork.StoreObject(storedVal, cacheRule);
            if (row["LinkedMessageType"] != DBNull.Value)
            {
                // The nested manager shares this UnitOfWork and therefore the same cache, which
                // lets a cyclic link stop at the instance already stored.
                MessageTypeManager mtmanager = new MessageTypeManager(UnitOfWork);
                // The link is always looked up with the default ObjAndReference rule, whatever
                // rule this row was loaded with. A linked Id with no row leaves the link null.
                LinkedMessageType = mtmanager.FindMessageTypeById((int)row["LinkedMessageType"]);
                // Init is called again with the same values plus the resolved link; a row with no
                // link keeps the null from the first call.
                storedVal.Init(id, Name, DisplayName, MessageSource, Version, DocumentIdXPath, B1DocumentTypeId, SQLStatement, ProcessOrder, BodyXSLT, B1ObjectType, LinkedMessageType, OutBoundURI, OutBoundURI_XPATH, GenerateB1Alert, B1AlertUser, OutboundUri_User, OutboundUri_Pass);
            }
            return storedVal;
        }

        /// <summary>
        /// Find all objects whose foreign key column matches the id
        /// </summary>
        /// <param name="fkcol">fkcol</param>
        /// <param name="id">id</param>
        public IList<MessageType> FindMessageTypeListByForeignKey(string fkcol, int id)
        {
            return FindMessageTypeListByForeignKey(fkcol, id, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// fkcol names the column to match. For example, ("LinkedMessageType", 7) returns every
        /// type whose link points to type 7.
        /// </summary>
        public IList<MessageType> FindMessageTypeListByForeignKey(string fkcol, int id, CacheRuleEnum cacheRule)
        {
            SqlConnection conn = UnitOfWork.GenerateConnection();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // A column name cannot be a SQL parameter, so it is wrapped in brackets with any ]
            // doubled (for example, a]b becomes [a]]b]); the id stays a parameter.
            cmd.CommandText = BASEFIND_MESSAGETYPE_SQL + "WHERE [" + fkcol.Replace("]", "]]") + "] = @id";
            cmd.Parameters.AddWithValue("@id", id);
            conn.Open();
            try
            {
                SqlDataReader row = cmd.ExecuteReader();
                List<MessageType> valList = new List<MessageType>();
                // No matching rows gives an empty list, not null. Each row's linked type is loaded
                // by a nested query while this reader is still open.
                while (row.Read())
                {
                    MessageType val = LoadMessageType(row,cacheRule, new MessageType());
                    valList.Add(val);
                }
                conn.Close();
                return valList;
            }
            finally
            {
                conn.Close();
            }
        }

		/// <summary>
		/// The value is matched as a string against B1DocumentTypeId. The query and its parameter
		/// go to the base class's FindMany, which builds each object with LoadMessageType through
		/// the cache.
		/// </summary>
		public IList<MessageType> FindMessageTypeByB1DocumentType(string b1documenttypeid)
        {
			string findMessageType_SQL =""
            +"SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
			+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
			+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
            + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType]"
            +"WHERE [B1DocumentTypeId] = @b1documenttypeid";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@b1documenttypeid",b1documenttypeid);
            return FindMany(findMessageType_SQL, param, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// Name is compared for equality only, so the result can hold several types that share a
        /// name, or none.
        /// </summary>
        public IList<MessageType> FindMessageTypeByName(string name)
        {
			string findMessageType_SQL =""
            + "SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
			+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
			+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
            + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType]"
            + "WHERE [Name] = @objName";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@objName", name);
            return FindMany(findMessageType_SQL, param, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// With no filter and null parameters, every row in the table is returned, each passed
        /// through the cache.
        /// </summary>
        public IList<MessageType> FindAllMessageTypes()
        {
            return FindMany(BASEFIND_MESSAGETYPE_SQL, null, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// Runs the same unfiltered base query as FindAllMessageTypes.
        /// </summary>
        public IList<MessageType> FindAllMessageTypesForOutGoing()
        {
		    string findMessageType_SQL = BASEFIND_MESSAGETYPE_SQL;
            return FindMany(findMessageType_SQL, null, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// Returns every type except the one with the given Id; for example, 5 yields all rows
        /// whose Id is not 5.
        /// </summary>
        public IList<MessageType> FindAllMessageTypesForLinking(int currentMessageType)
        {
			string findMessageType_SQL =""
            + "SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
			+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
			+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
            + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType]"
            + "WHERE [ID] <> @currentMessageType";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@currentMessageType", currentMessageType);
             return FindMany(findMessageType_SQL, param, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        /// <summary>
        /// Uses the same query and parameter as FindAllMessageTypesForLinking: all types whose Id
        /// differs from currentMessageType.
        /// </summary>
        public IList<MessageType> FindAllMessageTypesForNotification(int currentMessageType)
        {
			string findMessageType_SQL =""
            + "SELECT [Id], [Name], [DisplayName], [MessageSource], [Version], [DocumentIdXPath],"
			+" [B1DocumentTypeId], [SQLStatement], [ProcessOrder],[BodyXSLT],"
			+"[OutBoundURI],[B1ObjectType],[LinkedMessageType],[OutBoundURI_XPATH],[GenerateB1Alert],"
            + "[B1AlertUser],[OutBoundURI_User],[OutBoundURI_Pass] FROM [V33_MessageType]"
            + "WHERE [ID] <> @currentMessageType";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@currentMessageType", currentMessageType);
            return FindMany(findMessageType_SQL, param, LoadMessageType, CacheRuleEnum.ObjAndReference);
        }

        #endregion
    }
}
