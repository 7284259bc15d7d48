/*
 * Maps MessagePoller objects to rows of the V33_MessagePoller table and back, as a ZedManager
 * working inside a unit of work. Writes (insert, update, delete) run on the unit of work's current
 * transaction, and each must affect exactly one row or an exception is thrown. Updates also use
 * the Version column as an optimistic check. Reads open their own connection, and every row passes
 * through LoadMessagePoller, which checks the unit-of-work cache by id, turns NULL columns into
 * defaults, resolves the two message-type links through MessageTypeManager and stores the result
 * back in the cache.
 */
using System;
using System.Collections.Generic;
using B1IntegrationDAL.Messages;
using ZedData;
using System.Data.SqlClient;

namespace B1IntegrationDAL
{
    public class MessagePollerManager : ZedManager<MessagePoller>
    {
        #region SQL
        /// <summary>
        /// Full column list shared by the list queries. LoadMessagePoller reads every one of these
        /// columns by name, so a column dropped from this list makes that row lookup throw.
        /// </summary>
        private const String BASEFIND_MESSAGEPOLLER_SQL = "SELECT [Id], [PollerName], [MessageTypeId], [PollerInterval], [LastPoll], [NextPoll], [SplitterXPath], [NotificationMessageTypeID], [Version], [LastRunSuccess],[LastRunMessages],[BodyXSLT],[OutBoundURI],[OutBoundURI_User],[OutBoundURI_Pass],[LastRunStatus],[InProcess] FROM [V33_MessagePoller]";
        private const String FIND_MESSAGEPOLLER_BY_ID_SQL = "SELECT [Id], [PollerName], [MessageTypeId], [PollerInterval], [LastPoll], [NextPoll], [SplitterXPath], [NotificationMessageTypeID], [Version],[LastRunSuccess],[LastRunMessages],[BodyXSLT],[OutBoundURI],[OutBoundURI_User],[OutBoundURI_Pass],[LastRunStatus],[InProcess]  FROM [V33_MessagePoller] WHERE [Id] = @Id";
        private const String UPDATE_MESSAGEPOLLER_SQL = "UPDATE [V33_MessagePoller] SET [PollerName] = @PollerName, [MessageTypeId] = @MessageTypeId, [PollerInterval] = @PollerInterval, [LastPoll] = @LastPoll, [NextPoll] = @NextPoll, [SplitterXPath] = @SplitterXPath, [NotificationMessageTypeID] = @NotificationMessageTypeID, [Version] = @Version,[LastRunSuccess] = @LastRunSuccess,[LastRunMessages] = @LastRunMessages,[BodyXSLT] = @BodyXSLT,[OutBoundURI] = @OutBoundURI,[OutBoundURI_User] = @OutBoundURI_User,[OutBoundURI_Pass] = @OutBoundURI_Pass, [LastRunStatus] = @LastRunStatus, [InProcess]= @InProcess WHERE [Id] = @Id AND [Version] = @Old_Version";
        /// <summary>
        /// Id is bound from the object rather than generated by the database, so the object must
        /// already carry its id before Insert.
        /// </summary>
        private const String INSERT_MESSAGEPOLLER_SQL = "INSERT INTO [V33_MessagePoller] ([Id], [PollerName], [MessageTypeId], [PollerInterval], [LastPoll], [NextPoll], [SplitterXPath], [NotificationMessageTypeID], [Version],[LastRunSuccess],[LastRunMessages],[BodyXSLT],[OutBoundURI],[OutBoundURI_User],[OutBoundURI_Pass],[LastRunStatus],[InProcess]) VALUES (@Id, @PollerName, @MessageTypeId, @PollerInterval, @LastPoll, @NextPoll, @SplitterXPath, @NotificationMessageTypeID, @Version,@LastRunSuccess,@LastRunMessages,@BodyXSLT,@OutBoundURI,@OutBoundURI_User,@OutBoundURI_Pass,@LastRunStatus, @InProcess)";
        private const String DELETE_MESSAGEPOLLER_SQL = "DELETE FROM [V33_MessagePoller] WHERE [Id] = @Id";
        #endregion
        #region constructors
        public MessagePollerManager() : base() { }

        /// <summary>
        /// Binds the manager to an existing unit of work, whose current transaction and cache the
        /// methods below use; LoadMessagePoller passes the same unit of work on to
        /// MessageTypeManager.
        /// </summary>
        public MessagePollerManager(ZedUnitOfWork uow)
            : base(uow)
        {
        }
        #endregion
        #region generic methods
        /// <summary>
        /// Objects of any other type are ignored without error; the same type check guards Delete
        /// and Update.
        /// </summary>
        public override void Insert(IZedDataObject obj)
        {
            if (obj is MessagePoller)
            {
                this.InsertMessagePoller((MessagePoller)obj);
            }
        }
        public override void Delete(IZedDataObject obj)
        {
            if (obj is MessagePoller)
            {
                // Deletes by Id alone, with no Version check, so a row changed since it was loaded
                // is still removed.
                this.DeleteObject(((MessagePoller)obj).Id, DELETE_MESSAGEPOLLER_SQL);
            }
        }
        public override void Update(IZedDataObject obj)
        {
            if (obj is MessagePoller)
            {
                this.UpdateMessagePoller((MessagePoller)obj);
            }
        }
        /// <summary>
        /// The remote-session overloads always throw, so callers must use the session-less Insert,
        /// Update and Delete.
        /// </summary>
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
            // A current transaction must be open on the unit of work. Its connection is reused so
            // that the delete commits or rolls back together with that transaction.
            SqlTransaction trans = base.UnitOfWork.CurrentTransaction;
            SqlConnection conn = trans.Connection;
            SqlCommand cmd = new SqlCommand(sql, conn, trans);
            cmd.Parameters.AddWithValue("@Id", id);
            // Exactly one affected row is required; deleting an id that no longer exists affects 0
            // rows and throws.
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("DeleteObject failed");
            }
        }

        #endregion
        /// <summary>
        /// Insert message poller
        /// </summary>
        /// <param name="obj"></param>
        protected void InsertMessagePoller(MessagePoller obj)
        {
            // IncrementVersion is called before the Version parameter is bound, so the row is
            // stored with the value the object holds after that call. The raised value stays on
            // the object even if the insert throws.
            obj.IncrementVersion();
            SqlTransaction trans = base.UnitOfWork.CurrentTransaction;
            SqlConnection conn = trans.Connection;
            SqlCommand cmd = new SqlCommand(INSERT_MESSAGEPOLLER_SQL, conn, trans);
            // String fields are bound as the object holds them. LoadMessagePoller turns NULL text
            // columns into empty strings, so a poller that is loaded and saved again writes empty
            // strings where the column was NULL.
            cmd.Parameters.AddWithValue("@Id", obj.Id);
            cmd.Parameters.AddWithValue("@PollerName", obj.PollerName);
            cmd.Parameters.AddWithValue("@PollerInterval", obj.PollerInterval);
            cmd.Parameters.AddWithValue("@LastPoll", obj.LastPoll);
            cmd.Parameters.AddWithValue("@NextPoll", obj.NextPoll);
            cmd.Parameters.AddWithValue("@SplitterXPath", obj.SplitterXPath);
            cmd.Parameters.AddWithValue("@Version", obj.Version);
            cmd.Parameters.AddWithValue("@LastRunSuccess", obj.LastRunSuccess);
            cmd.Parameters.AddWithValue("@LastRunMessages", obj.LastRunMessages);
            cmd.Parameters.AddWithValue("@BodyXSLT", obj.BodyXSLT);
            cmd.Parameters.AddWithValue("@OutBoundURI", obj.OutBoundURI);
            cmd.Parameters.AddWithValue("@OutBoundURI_User", obj.OutBoundURI_User);
            cmd.Parameters.AddWithValue("@OutBoundURI_Pass", obj.OutBoundURI_Pass);
            cmd.Parameters.AddWithValue("@LastRunStatus", obj.LastRunStatus);
            cmd.Parameters.AddWithValue("@InProcess", obj.InProcess);
            // The two message-type links are stored as foreign-key ids. A null link is written as
            // DBNull so the column is NULL, and LoadMessagePoller then leaves that link null when
            // reading.
            if (obj.LinkedMessageType != null)
            {
                cmd.Parameters.AddWithValue("@MessageTypeId", obj.LinkedMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@MessageTypeId", DBNull.Value);
            }
            if (obj.NotificationMessageType != null)
            {
                cmd.Parameters.AddWithValue("@NotificationMessageTypeID", obj.NotificationMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@NotificationMessageTypeID", DBNull.Value);
            }
            // Any count other than one, including 0, raises an exception to the caller; the
            // transaction itself is not touched here.
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("InsertMessagePoller failed");
            }
        }
        /// <summary>
        ///Update message poller
        /// </summary>
        /// <param name="obj"></param>
        protected void UpdateMessagePoller(MessagePoller obj)
        {
            // The value returned by IncrementVersion is bound as @Old_Version, while the object's
            // new Version is written. For example, if the call returns 4 and the object now holds
            // 5, the statement sets Version to 5 only where the stored Version is 4.
            int old_version = obj.IncrementVersion();
            SqlTransaction trans = base.UnitOfWork.CurrentTransaction;
            SqlConnection conn = trans.Connection;
            SqlCommand cmd = new SqlCommand(UPDATE_MESSAGEPOLLER_SQL, conn, trans);
            cmd.Parameters.AddWithValue("@Id", obj.Id);
            cmd.Parameters.AddWithValue("@PollerName", obj.PollerName);
            cmd.Parameters.AddWithValue("@PollerInterval", obj.PollerInterval);
            cmd.Parameters.AddWithValue("@LastPoll", obj.LastPoll);
            cmd.Parameters.AddWithValue("@NextPoll", obj.NextPoll);
            cmd.Parameters.AddWithValue("@SplitterXPath", obj.SplitterXPath);
            cmd.Parameters.AddWithValue("@Version", obj.Version);
            cmd.Parameters.AddWithValue("@LastRunSuccess", obj.LastRunSuccess);
            cmd.Parameters.AddWithValue("@LastRunMessages", obj.LastRunMessages);
            cmd.Parameters.AddWithValue("@BodyXSLT", obj.BodyXSLT);
            cmd.Parameters.AddWithValue("@OutBoundURI", obj.OutBoundURI);
            cmd.Parameters.AddWithValue("@OutBoundURI_User", obj.OutBoundURI_User);
            cmd.Parameters.AddWithValue("@OutBoundURI_Pass", obj.OutBoundURI_Pass);
            cmd.Parameters.AddWithValue("@LastRunStatus", obj.LastRunStatus);
            cmd.Parameters.AddWithValue("@InProcess", obj.InProcess);
            if (obj.LinkedMessageType != null)
            {
                cmd.Parameters.AddWithValue("@MessageTypeId", obj.LinkedMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@MessageTypeId", DBNull.Value);
            }
            if (obj.NotificationMessageType != null)
            {
                cmd.Parameters.AddWithValue("@NotificationMessageTypeID", obj.NotificationMessageType.Id);
            }
            else
            {
                cmd.Parameters.AddWithValue("@NotificationMessageTypeID", DBNull.Value);
            }

            // Old_Version is bound last, but any order would work, since SqlClient matches
            // parameters by name.
            cmd.Parameters.AddWithValue("@Old_Version", old_version);
            // Zero rows means either the id is missing or the version check failed; the object
            // still carries the raised version when this throws.
            if (cmd.ExecuteNonQuery() != 1)
            {
                throw new Exception("UpdateMessagePoller failed");
            }
        }

        /// <summary>
        /// Find message poller by the Id
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public MessagePoller FindMessagePollerById(int id)
        {
            // Uses LookInCache, so an object already held by the unit of work is returned without
            // a database query.
            return FindMessagePollerById(id, ZedData.CacheRuleEnum.LookInCache);
        }
        /// <summary>
        /// Finds the message poller by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="cacheRule">The cache rule.</param>
        /// <returns></returns>
        public MessagePoller FindMessagePollerById(int id, CacheRuleEnum cacheRule)
        {
            MessagePoller val = null;
            // Only these two rules consult the cache; with any other rule the row is always read
            // from the database. A cache hit is returned as it is, even under
            // LoadAndOverwriteIfFoundInCache, so no reload happens here.
            if (cacheRule == CacheRuleEnum.LookInCache || cacheRule == CacheRuleEnum.LoadAndOverwriteIfFoundInCache)
            {
                val = this.UnitOfWork.RetrieveObject<MessagePoller>(id);
            }
            if (val != null)
            {
                return val;
            }
            // Reads use a connection from GenerateConnection and a command with no transaction,
            // unlike the write methods, which use CurrentTransaction.
            SqlConnection conn = this.UnitOfWork.GenerateConnection();
            SqlCommand findCmd = new SqlCommand();
            findCmd.Connection = conn;
            findCmd.CommandText = FIND_MESSAGEPOLLER_BY_ID_SQL;
            findCmd.Parameters.AddWithValue("@Id", id);
            conn.Open();
            try
            {
                SqlDataReader row = findCmd.ExecuteReader();
                // No matching row gives null rather than an exception.
                if (!row.Read())
                {
                    conn.Close();
                    return null;
                }
                // LoadMessagePoller checks the cache again by the row's id and stores the new
                // object under cacheRule.
                val = this.LoadMessagePoller(row, cacheRule, new MessagePoller());
                // Id is expected to be unique. A second row raises an exception.
                if (row.Read())
                {
                    throw new Exception("More than one MessagePoller found with the id of " + id);
                }
                conn.Close();
                return val;
            }
            finally
            {
                // The finally block closes the connection on every path, including when the reader
                // or LoadMessagePoller throws; after the earlier Close calls this is a second
                // close, which SqlConnection allows.
                conn.Close();
            }
        }

        /// <summary>Update a MessagePoller from the database, in case the MessagePoller was updated outside the scope of this DAL
        /// </summary>
        /// <param name="val"></param>
        public void ReloadMessagePollerFromDb(MessagePoller val)
        {
            // Refills the given object in place from its row, using val.Id as the key.
            SqlConnection conn = this.UnitOfWork.GenerateConnection();
            SqlCommand findCmd = new SqlCommand();
            findCmd.Connection = conn;
            findCmd.CommandText = FIND_MESSAGEPOLLER_BY_ID_SQL;
            findCmd.Parameters.AddWithValue("@Id", val.Id);
            conn.Open();
            try
            {
                SqlDataReader row = findCmd.ExecuteReader();
                // If the row no longer exists, the object is left unchanged and no error is
                // raised.
                if (!row.Read())
                {
                    conn.Close();
                    return;
                }
                // Because LookInCache is used, the object is refilled only when it is itself the
                // cached instance for its id or when nothing is cached. If the unit of work holds
                // a different instance with the same id, that instance is returned and discarded
                // here, and val keeps its old values.
                this.LoadMessagePoller(row, ZedData.CacheRuleEnum.LookInCache, val);
                // A second row for the same id is treated as an error, as in
                // FindMessagePollerById.
                if (row.Read())
                {
                    throw new Exception("More than one MessagePoller found with the id of " + val.Id);
                }
                conn.Close();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>Loads a MessagePoller from the database from a safe read row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected MessagePoller LoadMessagePoller(SqlDataReader row, CacheRuleEnum cacheRule)
        {
            // Always loads into a fresh object: on a cache hit the cached instance is returned;
            // otherwise the new object is filled and cached.
            return this.LoadMessagePoller(row, cacheRule, new MessagePoller());
        }
        /// <summary>Loads a MessagePoller from the database from a safe read row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected MessagePoller LoadMessagePoller(SqlDataReader row, CacheRuleEnum cacheRule, MessagePoller val)
        {
            // The Id is read first so the unit-of-work cache can be checked before any other
            // column is read. When val is the cached copy for this id it is refilled from the row;
            // a different cached copy with the same id is returned and val is left untouched.
            int val_Id = (int)row["Id"];
            MessagePoller outval = null;
            if (cacheRule == CacheRuleEnum.LookInCache || cacheRule == CacheRuleEnum.LoadAndOverwriteIfFoundInCache)
            {
                outval = this.UnitOfWork.RetrieveObject<MessagePoller>(val_Id);
            }
            // Returning here skips both the column reads and the StoreObject call below.
            if (outval != null && outval != val)
            {
                //found in cache
                return outval;
            }
            outval = val;
            // NULL columns become defaults: an empty string for text, 0 for integers and
            // DateTime.MinValue for dates. A non-null value of another SQL type fails its cast
            // with an exception.
            string val_PollerName = (row["PollerName"] == DBNull.Value) ? String.Empty : (String)row["PollerName"];
            int val_PollerInterval = (row["PollerInterval"] == DBNull.Value) ? 0 : (int)row["PollerInterval"];
            DateTime val_LastPoll = (row["LastPoll"] == DBNull.Value) ? System.DateTime.MinValue : (DateTime)row["LastPoll"];
            DateTime val_NextPoll = (row["NextPoll"] == DBNull.Value) ? System.DateTime.MinValue : (DateTime)row["NextPoll"];
            String val_SplitterXPath = (row["SplitterXPath"] == DBNull.Value) ? String.Empty : (String)row["SplitterXPath"];
            int val_Version = (row["Version"] == DBNull.Value) ? 0 : (int)row["Version"];
            int val_LastRunSuccess = (row["LastRunSuccess"] == DBNull.Value) ? 0 : (int)row["LastRunSuccess"];
            int val_LastRunMessages = (row["LastRunMessages"] == DBNull.Value) ? 0 : (int)row["LastRunMessages"];
            // Each link is resolved through a new MessageTypeManager on the same unit of work, so
            // FindMessageTypeById shares this manager's cache; every row can cost up to two such
            // lookups.
            MessageType val_LinkedMessageType = null;
            if (row["MessageTypeId"] != DBNull.Value)
            {
                MessageTypeManager messageTypeMngr = new MessageTypeManager(base.UnitOfWork);
                val_LinkedMessageType = messageTypeMngr.FindMessageTypeById((int)row["MessageTypeId"]);
            }
            MessageType val_NotificationMessageType = null;
            if (row["NotificationMessageTypeID"] != DBNull.Value)
            {
                MessageTypeManager messageTypeMngr = new MessageTypeManager(base.UnitOfWork);
                val_NotificationMessageType = messageTypeMngr.FindMessageTypeById((int)row["NotificationMessageTypeID"]);
            }
            string val_BodyXSLT = (row["BodyXSLT"] == DBNull.Value) ? String.Empty : (String)row["BodyXSLT"];
            string val_OutBoundURI = (row["OutBoundURI"] == DBNull.Value) ? String.Empty : (String)row["OutBoundURI"];
            string val_OutBoundURI_User = (row["OutBoundURI_User"] == DBNull.Value) ? String.Empty : (String)row["OutBoundURI_User"];
            string val_OutBoundURI_Pass = (row["OutBoundURI_Pass"] == DBNull.Value) ? String.Empty : (String)row["OutBoundURI_Pass"];
            string val_LastRunStatus = (row["LastRunStatus"] == DBNull.Value) ? String.Empty : (String)row["LastRunStatus"];
            int val_InProcess =  (row["InProcess"] == DBNull.Value) ? 0 : (int)row["InProcess"];
            // Init takes every column in one call, in a parameter order that differs from the
            // SELECT column order, so a new column must be passed in the position Init expects.
            outval.Init(val_Id, val_PollerName, val_PollerInterval, val_LastPoll, val_NextPoll, val_SplitterXPath, val_Version, val_LinkedMessageType, val_NotificationMessageType, val_LastRunSuccess, val_LastRunMessages,val_BodyXSLT, val_OutBoundURI, val_OutBoundURI_User, val_OutBoundURI_Pass, val_LastRunStatus, val_InProcess);
            // The object is stored in the unit-of-work cache under the caller's rule, so later
            // lookups by this id can return it.
            this.UnitOfWork.StoreObject(outval, cacheRule);
            return outval;
        }
        /// <summary>
        /// Finds all message pollers.
        /// </summary>
        /// <returns></returns>
        public IList<MessagePoller> FindMessagePollerList()
        {
            // Uses LookInCache, so rows whose id is already cached yield the cached instances
            // rather than fresh data.
            return this.FindMessagePollerList(CacheRuleEnum.LookInCache);
        }
        /// <summary>
        /// Finds all message pollers.
        /// </summary>
        /// <returns></returns>
        public IList<MessagePoller> FindMessagePollerList(CacheRuleEnum cacheRule)
        {
            SqlConnection conn = this.UnitOfWork.GenerateConnection();
            SqlCommand findCmd = new SqlCommand();
            findCmd.Connection = conn;
            findCmd.CommandText = MessagePollerManager.BASEFIND_MESSAGEPOLLER_SQL;
            conn.Open();
            try
            {
                // Every row in the view is loaded, with no filter or paging.
                SqlDataReader row = findCmd.ExecuteReader();
                List<MessagePoller> MessagePollers = new List<MessagePoller>();
                while (row.Read())
                {
                    MessagePoller MessagePoller = this.LoadMessagePoller(row, cacheRule, new MessagePoller());
                    MessagePollers.Add(MessagePoller);
                }
                conn.Close();
                // An empty table gives null, not an empty list, so callers must check for null
                // before iterating.
                if (MessagePollers.Count == 0)
                {
                    return null;
                }
                return MessagePollers;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Finds all with a specific foreign key.
        /// </summary>
        /// <param name="fkcol">The fkcol.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IList<MessagePoller> FindMessagePollerListByForeignKey(string fkcol, int id)
        {
            return this.FindMessagePollerListByForeignKey(fkcol, id, CacheRuleEnum.LookInCache);
        }
        /// <summary>
        /// Finds all with a specific foreign key.
        /// </summary>
        /// <param name="fkcol">The fkcol.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IList<MessagePoller> FindMessagePollerListByForeignKey(string fkcol, int id, CacheRuleEnum cacheRule)
        {
            SqlConnection conn = this.UnitOfWork.GenerateConnection();
            SqlCommand findCmd = new SqlCommand();
            findCmd.Connection = conn;
            // The column name is placed into the SQL text inside square brackets, with each
            // closing bracket doubled and a null name turned into an empty name; only the id value
            // is a parameter. For example, fkcol MessageTypeId with id 7 filters on
            // [MessageTypeId] = 7.
            findCmd.CommandText = "SELECT [Id], [PollerName], [MessageTypeId], [PollerInterval], [LastPoll], [NextPoll], [SplitterXPath], [NotificationMessageTypeID], [Version], [LastRunSuccess],[LastRunMessages],[BodyXSLT],[OutBoundURI],[OutBoundURI_User],[OutBoundURI_Pass],[LastRunStatus],[InProcess] FROM [V33_MessagePoller]"
+ "WHERE [" + (fkcol ?? String.Empty).Replace("]", "]]") + "] = @id";
            findCmd.Parameters.AddWithValue("@id", id);
            conn.Open();
            try
            {
                SqlDataReader row = findCmd.ExecuteReader();
                List<MessagePoller> MessagePollers = new List<MessagePoller>();
                while (row.Read())
                {
                    MessagePoller MessagePoller = this.LoadMessagePoller(row, cacheRule, new MessagePoller());
                    MessagePollers.Add(MessagePoller);
                }
                conn.Close();
                // As in FindMessagePollerList, no matching rows gives null.
                if (MessagePollers.Count == 0)
                {
                    return null;
                }
                return MessagePollers;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Selects pollers whose NextPoll is at or before dateTime and whose InProcess equals
        /// inProcess. For example, a dateTime of 10:00 matches a poller with NextPoll 09:59 or
        /// 10:00 but not one with 10:01.
        /// </summary>
        public IList<MessagePoller> FindMessagePollerListByDate(DateTime dateTime, int inProcess)
        {
            String sql = "SELECT [Id], [PollerName], [MessageTypeId], [PollerInterval], [LastPoll], [NextPoll], [SplitterXPath], [NotificationMessageTypeID], [Version], [LastRunSuccess],[LastRunMessages],[BodyXSLT],[OutBoundURI],[OutBoundURI_User],[OutBoundURI_Pass],[LastRunStatus],[InProcess] FROM [V33_MessagePoller]"
+ "WHERE [NextPoll] <= @NextPoll AND [InProcess] = @InProcess";
            Dictionary<String, Object> loSQLParameters = new Dictionary<String, Object>();
            loSQLParameters.Add("@NextPoll", dateTime);
            loSQLParameters.Add("@InProcess", inProcess);

            // Loading is left to the base FindMany, with LoadMessagePoller as the row loader and
            // LookInCache, so pollers already in the cache may come back as the cached instances.
            return base.FindMany(sql, loSQLParameters, LoadMessagePoller, CacheRuleEnum.LookInCache);

        }
        /// <summary>
        /// Finds all pollers.
        /// </summary>
        /// <returns></returns>
        public IList<MessagePoller> FindAllPollers()
        {

            // Runs the same query as FindMessagePollerList but through the base FindMany, so the
            // result for an empty table depends on FindMany rather than on the explicit null check
            // used there.
            return base.FindMany(BASEFIND_MESSAGEPOLLER_SQL, null, LoadMessagePoller, CacheRuleEnum.LookInCache);
        }

    }
}
