/*
 * Maps Message objects to and from rows of [V33_Message] through ADO.NET, on top of the ZedManager
 * base class and its unit of work. Insert, Update and Delete run on the unit of work's current
 * transaction and throw unless exactly one row is affected, and updates carry a version check for
 * optimistic concurrency. Reads either open their own connection from the unit of work or go
 * through the base FindMany/FindOne helpers with LoadMessage as the loader. LoadMessage turns each
 * row into an object: it consults the unit-of-work cache, maps NULL columns to defaults, resolves
 * Folder and MessageType through their own managers, and stores the result back in the cache. Most
 * finders differ only in their WHERE clause and parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ZedData;
using B1IntegrationDAL.Messages;
using System.Reflection;
using log4net;
using System.Collections;

namespace B1IntegrationDAL
{	
	/// <summary>
	/// Every finder builds its objects through LoadMessage, so the same NULL defaults and cache
	/// behaviour apply whichever query found a row.
	/// </summary>
	public class MessageManager : ZedManager<Message >
	{
		protected static readonly log4net.ILog log = 
			log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            
        /// <summary>
        /// Unfiltered select over all fourteen message columns; FindAllMessages runs it as is.
        /// </summary>
        private const string BASEFIND_MESSAGE_SQL = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]";

        /// <summary>
        /// Same column list as the base select, narrowed to one Id; FindMessageById expects zero or
        /// one matching row.
        /// </summary>
        private const string FIND_MESSAGE_BY_ID_SQL = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message] " +
                                                "WHERE " +
                                                "[Id] = @Id";

        /// <summary>
        /// The WHERE clause matches both Id and the previous version, so a row changed by someone
        /// else since it was loaded is not touched and UpdateMessage sees zero affected rows.
        /// </summary>
        private const string UPDATE_MESSAGE_SQL = "UPDATE [V33_Message] SET " +
                                                "[DateReceived] = @DateReceived, " +
                                                "[MessageTypeId] = @MessageTypeId, " +
                                                "[DocumentId] = @DocumentId, " +
                                                "[TransactionId] = @TransactionId, " +
                                                "[XMLString] = @XMLString, " +
                                                "[Subject] = @Subject, " +
                                                "[FolderId] = @FolderId, " +
                                                "[LinkedBusinessOneType] = @LinkedBusinessOneType, " +
                                                "[LinkedBusinessOneKey] = @LinkedBusinessOneKey, " +
                                                "[LinkedBusinessOneTransactionType] = @LinkedBusinessOneTransactionType, " +
                                                "[ProcessingMessage] = @ProcessingMessage, " +
                                                "[Archived] = @Archived, " +
                                                "[Version] = @Version " +
                                                "WHERE " +
                                                "[Id] = @Id AND " +
                                                "[Version] = @Old_Version";

        /// <summary>
        /// Id is listed as an ordinary column, so the caller's object must already carry its Id
        /// before Insert is called.
        /// </summary>
        private const string INSERT_MESSAGE_SQL = "INSERT INTO [V33_Message] (" +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version]" +
                                                ") VALUES (" +
                                                "@Id, " +
                                                "@DateReceived, " +
                                                "@MessageTypeId, " +
                                                "@DocumentId, " +
                                                "@TransactionId, " +
                                                "@XMLString, " +
                                                "@Subject, " +
                                                "@FolderId, " +
                                                "@LinkedBusinessOneType, " +
                                                "@LinkedBusinessOneKey, " +
                                                "@LinkedBusinessOneTransactionType, " +
                                                "@ProcessingMessage, " +
                                                "@Archived, " +
                                                "@Version)";

        /// <summary>
        /// Deletes by Id alone, with no version check, unlike the update statement.
        /// </summary>
        private const string DELETE_MESSAGE_SQL = "DELETE FROM [V33_Message] WHERE " +
                                                "[Id] = @Id";


        /// <summary>
        /// The {0} placeholder receives the row limit through String.Format, and callers append
        /// their own WHERE clause after the FROM.
        /// </summary>
        private const string BASEFIND_MESSAGE_NUMRECORDS_SQL = "SELECT TOP {0} " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived]," +
                                                "[Version] " +
                                                "FROM [V33_Message]";

        public MessageManager()
		{
		}
		
		/// <summary>
		/// The unit of work passed here supplies the transaction for writes, the connections for
		/// reads and the object cache used by LoadMessage.
		/// </summary>
		public MessageManager(ZedUnitOfWork uow) : base(uow) 
		{
		}
		
		#region " ZedManager implementation "		
		/// <summary>
		/// Only Message instances are written; any other IZedDataObject returns without doing
		/// anything and without an error.
		/// </summary>
		public override void Insert(IZedDataObject obj)
		{
			
			if (obj is Message)
			{
				InsertMessage((Message)obj);
				return;
			}
		}
		/// <summary>
		/// Dispatches a Message to DeleteObject with its Id and the delete statement; other object
		/// types are ignored.
		/// </summary>
		public override void Delete(IZedDataObject obj)
		{
			if (obj is Message)
			{
				DeleteObject(((Message)obj).Id, DELETE_MESSAGE_SQL);
				return;
			}
		}
		/// <summary>
		/// Dispatches a Message to UpdateMessage, which performs the versioned update; other object
		/// types are ignored.
		/// </summary>
		public override void Update(IZedDataObject obj)
		{
			if (obj is Message)
			{
				UpdateMessage((Message)obj);
				return;
			}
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
		/// <summary>
		/// Executes any single-Id statement inside the current transaction and insists that it
		/// affect exactly one row.
		/// </summary>
		protected void DeleteObject(int id, string sql)
		{
			// A transaction must already be open on the unit of work: a null CurrentTransaction
			// makes the next line throw a NullReferenceException.
			SqlTransaction tx = this.UnitOfWork.CurrentTransaction;
			SqlConnection cnn = tx.Connection;
			SqlCommand cmd = new SqlCommand(sql, cnn, tx);
			
			cmd.Parameters.AddWithValue("@Id", id);
			
			int rows = cmd.ExecuteNonQuery();
			// Zero rows (the Id is already gone) and more than one row both raise the same generic
			// exception, leaving the transaction for the caller to roll back.
			if (rows != 1)
			{
				throw new Exception("DeleteObject failed");
			}
		}
		/// <summary>
		/// Writes a new row inside the unit of work's current transaction, so nothing is visible to
		/// other connections until that transaction commits.
		/// </summary>
		protected void InsertMessage(Message obj)
		{
			// IncrementVersion runs before @Version is bound, so the stored Version is whatever
			// the object holds after that call, and that change stays in memory even if the insert
			// later fails.
			obj.IncrementVersion();
			
			SqlTransaction tx = this.UnitOfWork.CurrentTransaction;
			SqlConnection cnn = tx.Connection;
			
			SqlCommand cmd = new SqlCommand(INSERT_MESSAGE_SQL, cnn, tx);
			// String properties are bound as they stand; only Folder and MessageType below are
			// mapped to DBNull explicitly.
			cmd.Parameters.AddWithValue("@Id", obj.Id);
			cmd.Parameters.AddWithValue("@DateReceived", obj.DateReceived);
			cmd.Parameters.AddWithValue("@DocumentId", obj.DocumentId);
			cmd.Parameters.AddWithValue("@TransactionId", obj.TransactionId);
			cmd.Parameters.AddWithValue("@XMLString", obj.XMLString);
			cmd.Parameters.AddWithValue("@Subject", obj.Subject);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneType", obj.LinkedBusinessOneType);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneKey", obj.LinkedBusinessOneKey);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneTransactionType", obj.LinkedBusinessOneTransactionType);
			cmd.Parameters.AddWithValue("@ProcessingMessage", obj.ProcessingMessage);
			cmd.Parameters.AddWithValue("@Archived", obj.Archived);
			cmd.Parameters.AddWithValue("@Version", obj.Version);

			// The foreign key comes from the related object's Id; with no Folder the column is
			// written as NULL.
			if (obj.Folder != null)
			{
				cmd.Parameters.AddWithValue("@FolderId", obj.Folder.Id);
			}
			else
			{
				cmd.Parameters.AddWithValue("@FolderId", DBNull.Value);
			}

			// Same rule for the message type: a null MessageType stores NULL in MessageTypeId.
			if (obj.MessageType != null)
			{
				cmd.Parameters.AddWithValue("@MessageTypeId", obj.MessageType.Id);
			}
			else
			{
				cmd.Parameters.AddWithValue("@MessageTypeId", DBNull.Value);
			}

			
			// A successful insert affects exactly one row; any other count is turned into an
			// exception.
			int rows = cmd.ExecuteNonQuery();
			if (rows != 1)
			{
				throw new Exception("InsertMessage failed");
			}
		}
		/// <summary>
		/// Writes every column back and relies on the version check in the UPDATE statement to
		/// detect concurrent changes.
		/// </summary>
		protected void UpdateMessage(Message obj)
		{		
			// The value returned by IncrementVersion is kept as oldVersion and later bound to
			// @Old_Version, while @Version receives the property's value after the call.
			int oldVersion = obj.IncrementVersion();
			
			SqlTransaction tx = this.UnitOfWork.CurrentTransaction;
			SqlConnection cnn = tx.Connection;
			
			SqlCommand cmd = new SqlCommand(UPDATE_MESSAGE_SQL, cnn, tx);
			cmd.Parameters.AddWithValue("@Id", obj.Id);
			cmd.Parameters.AddWithValue("@DateReceived", obj.DateReceived);
			cmd.Parameters.AddWithValue("@DocumentId", obj.DocumentId);
			cmd.Parameters.AddWithValue("@TransactionId", obj.TransactionId);
			cmd.Parameters.AddWithValue("@XMLString", obj.XMLString);
			cmd.Parameters.AddWithValue("@Subject", obj.Subject);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneType", obj.LinkedBusinessOneType);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneKey", obj.LinkedBusinessOneKey);
			cmd.Parameters.AddWithValue("@LinkedBusinessOneTransactionType", obj.LinkedBusinessOneTransactionType);
			cmd.Parameters.AddWithValue("@ProcessingMessage", obj.ProcessingMessage);
			cmd.Parameters.AddWithValue("@Archived", obj.Archived);
			cmd.Parameters.AddWithValue("@Version", obj.Version);

			if (obj.Folder != null)
			{
				cmd.Parameters.AddWithValue("@FolderId", obj.Folder.Id);
			}
			else
			{
				cmd.Parameters.AddWithValue("@FolderId", DBNull.Value);
			}

			if (obj.MessageType != null)
			{
				cmd.Parameters.AddWithValue("@MessageTypeId", obj.MessageType.Id);
			}
			else
			{
				cmd.Parameters.AddWithValue("@MessageTypeId", DBNull.Value);
			}

			// For example, if the row was loaded with Version 3 and oldVersion is 3, the WHERE
			// clause matches; if another writer already stored 4, no row matches.
			cmd.Parameters.AddWithValue("@Old_Version", oldVersion);

			
			int rows = cmd.ExecuteNonQuery();
			// Zero affected rows means the Id is missing or the version no longer matches, and
			// both cases surface as the same generic exception.
			if (rows != 1)
			{
				throw new Exception("UpdateMessage failed");
			}
		}
		
		/// <summary>
		/// Uses CacheRuleEnum.Default, so a Message already held by the unit of work is returned
		/// without a query.
		/// </summary>
		public Message FindMessageById(int id)
		{
			return FindMessageById(id, CacheRuleEnum.Default);
		}
		
		/// <summary>
		/// Returns the cached instance when the rule allows a cache lookup, otherwise reads the row
		/// on a separate connection and returns null when no row has the Id.
		/// </summary>
		public Message FindMessageById(int id, CacheRuleEnum cacheRule)
		{
			Message val = null;
			// Only Default and CacheOnly look in the cache here; under CacheOnly a cache miss
			// still falls through to the database query below.
			if(cacheRule == CacheRuleEnum.Default || cacheRule == CacheRuleEnum.CacheOnly)
			{
				val = this.UnitOfWork.RetrieveObject<Message>(id);
			}
			
			if(val != null)
			{
				return val;
			}
			
			// Reads use a connection generated by the unit of work rather than the transaction's
			// connection used by the write methods.
			SqlConnection cnn = this.UnitOfWork.GenerateConnection();
			SqlCommand cmd = new SqlCommand ();
			cmd.Connection = cnn;
			cmd.CommandText = FIND_MESSAGE_BY_ID_SQL;
			cmd.Parameters.AddWithValue("@Id", id);
			
			// The connection is opened before the try, so if Open throws there is nothing for the
			// finally block to close.
			cnn.Open();

			try
			{
				SqlDataReader row;
				row = cmd.ExecuteReader();
				// No row for the Id yields null rather than an exception.
				bool read = row.Read();
				if (! read)
				{
					cnn.Close();
					return null;
				}
			
				// The caller's cacheRule is passed on, so LoadMessage may return an instance
				// already cached for this Id instead of a new one.
				val = LoadMessage(row, cacheRule);
			
				// A second row for the same Id is treated as corrupt data and throws after the
				// first object has already been loaded and cached.
				read  = row.Read();
				if (read)
				{
					throw new Exception("More than one Message found with the id of "+ id);
				}
			
				cnn.Close();
			
				return val;
			}
			finally
			{
				// Runs on every exit path, including the early return and the exception above;
				// closing the connection also closes its open reader.
				cnn.Close();
			}
		}
		
		private void ReloadMessageFromDb(Message val)
		{
			SqlConnection cnn = this.UnitOfWork.GenerateConnection();
			SqlCommand cmd = new SqlCommand ();
			cmd.Connection = cnn;
			cmd.CommandText = FIND_MESSAGE_BY_ID_SQL;
			cmd.Parameters.AddWithValue("@Id", val.Id);
			
			cnn.Open();

			try
			{
				SqlDataReader row;
				row = cmd.ExecuteReader();
				bool read = row.Read();
				if (! read)
				{
					cnn.Close();
					return;
				}
			
				// Passing Default means that if another object with this id is already cached,
				// LoadMessage returns it and val is not overwritten; a cached val is refilled.
				LoadMessage(row, CacheRuleEnum.Default, val);
			
				read  = row.Read();
				if (read)
				{
					throw new Exception("More than one Message found with the id of "+ val.Id);
				}
			
				cnn.Close();
			}
			finally
			{
				cnn.Close();
			}
		}
		
		/// <summary>
		/// Creates a fresh Message for the row; whether it is filled or a cached instance is
		/// returned instead is decided by the three-argument overload.
		/// </summary>
		protected Message LoadMessage(SqlDataReader row, CacheRuleEnum cacheRule)
		{
			Message val = new Message();
			return LoadMessage(row, cacheRule, val);
		}
		
		/// <summary>
		/// When the cache rule allows it and the id is already cached under another instance, that
		/// instance is returned and the passed-in val is left untouched. This keeps a single object
		/// per id within the unit of work.
		/// </summary>
		protected Message LoadMessage(SqlDataReader row, CacheRuleEnum cacheRule, Message val)
		{
			// The Id is read first because it is the cache key and decides whether the rest of the
			// row is used at all.
			int valId = (int)row["Id"];
			Message Msg = null;
			// Under CacheAndUpdate this lookup is skipped entirely, so the row always refills val
			// and is stored again.
			if(cacheRule == CacheRuleEnum.Default || cacheRule == CacheRuleEnum.CacheOnly)
			{
				Msg = this.UnitOfWork.RetrieveObject<Message>(valId);
			}
			
			// A cached object that is the very instance passed in is refilled from the row instead
			// of being returned unchanged.
			if(Msg != null && Msg != val)
			{
				return Msg;
			}
			
			Msg = val;
			
			// NULL columns become defaults: DateTime.MinValue for the date, String.Empty for
			// strings and 0 for the integer columns.
			DateTime DateReceivedVal = (row["DateReceived"] == DBNull.Value) ? DateTime.MinValue : (System.DateTime)row["DateReceived"];
			string DocumentIdVal = (row["DocumentId"] == DBNull.Value)? String.Empty: (string)row["DocumentId"];
			string TransactionIdVal = (row["TransactionId"] == DBNull.Value)? String.Empty: (string)row["TransactionId"];
            // XMLString is the one column that maps NULL to null and is passed to Init as the raw
            // object without a cast.
            object xmlString = (row["XMLString"] == DBNull.Value) ? null : row["XMLString"];
			string SubjectVal = (row["Subject"] == DBNull.Value)? String.Empty: (string)row["Subject"];
			
			string LinkedBusinessOneTypeVal = (row["LinkedBusinessOneType"] == DBNull.Value)? String.Empty: (string)row["LinkedBusinessOneType"];
			string LinkedBusinessOneKeyVal = (row["LinkedBusinessOneKey"] == DBNull.Value)? String.Empty: (string)row["LinkedBusinessOneKey"];
			string LinkedBusinessOneTransactionTypeVal = (row["LinkedBusinessOneTransactionType"] == DBNull.Value)? String.Empty: (string)row["LinkedBusinessOneTransactionType"];
			string ProcessingMessageVal = (row["ProcessingMessage"] == DBNull.Value)? String.Empty: (string)row["ProcessingMessage"];
			// The direct (int) casts require Archived and Version to come back as SQL int; a
			// column of any other type would throw InvalidCastException here.
			int ArchivedVal = (row["Archived"] == DBNull.Value)? 0: (int)row["Archived"];
			int VersionVal = (row["Version"] == DBNull.Value)? 0: (int)row["Version"];
			
			// Related objects are looked up through managers sharing this unit of work, so each
			// row with a FolderId may trigger a further query or cache hit.
			Folder tmp_Folder= null;
			if (row["FolderId"] != DBNull.Value)
			{
                // A fresh FolderManager per row is bound to the same unit of work, so folders it
                // loads go into the same cache.
                FolderManager mgr = new FolderManager(this.UnitOfWork);
				tmp_Folder = mgr.FindFolderById((int)row["FolderId"]);
			}

			
			MessageType tmp_MessageType= null;
			// The message type is resolved the same way; a NULL MessageTypeId leaves MessageType
			// null on the object.
			if (row["MessageTypeId"] != DBNull.Value)
			{
                MessageTypeManager mgr = new MessageTypeManager(this.UnitOfWork);
				tmp_MessageType = mgr.FindMessageTypeById((int)row["MessageTypeId"]);
			}
			
			// Init receives every value at once, so the object is fully populated before it is put
			// in the cache.
			Msg.Init(valId, DateReceivedVal, DocumentIdVal, TransactionIdVal, xmlString, SubjectVal, LinkedBusinessOneTypeVal, LinkedBusinessOneKeyVal, LinkedBusinessOneTransactionTypeVal, ProcessingMessageVal, ArchivedVal, VersionVal, tmp_Folder, tmp_MessageType);
			
			// Storing after Init means the cache never holds a half-filled Message; the rule
			// passed in decides how StoreObject treats it.
			this.UnitOfWork.StoreObject(Msg, cacheRule);
			 
			return Msg;
		}
		
		/// <summary>
		/// Uses CacheRuleEnum.Default, so rows whose Id is already cached come back as the cached
		/// instances, not refreshed from the query.
		/// </summary>
		public IList<Message> FindMessageListByForeignKey(string fkcol, int id)
		{
			return FindMessageListByForeignKey(fkcol, id, CacheRuleEnum.Default);
		}
		
		/// <summary>
		/// Finds every message whose named column equals id, reading on a connection from the unit
		/// of work; no matching rows gives an empty list, not null.
		/// </summary>
		public IList<Message> FindMessageListByForeignKey(string fkcol, int id, CacheRuleEnum cacheRule)
		{
			SqlConnection cnn = this.UnitOfWork.GenerateConnection();
			SqlCommand cmd = new SqlCommand ();
			cmd.Connection = cnn;
			// The column name cannot be a parameter, so it is bracket-quoted with any ] doubled:
			// "Folder]Id" becomes [Folder]]Id], keeping the name inside one identifier; a null
			// fkcol becomes an empty name.
			cmd.CommandText = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [" + (fkcol ?? String.Empty).Replace("]", "]]") +"] = @id";
			// Only the value is parameterised; the column name is fixed into the SQL text above.
			cmd.Parameters.AddWithValue("@id", id);
			
			cnn.Open();

			try
			{
				SqlDataReader row;
				row = cmd.ExecuteReader();
			
				List<Message> valList = new List<Message>();
			
				// Each row goes through LoadMessage, so the list may mix freshly loaded objects
				// with instances already held by the unit of work.
				while (row.Read())
				{
					Message val = LoadMessage(row, cacheRule);
					valList.Add(val);
				}
			
				cnn.Close();
				return valList;
			}
			finally
			{
				cnn.Close();
			}
		}
		
		 
		/// <summary>
		/// Returns at most numRecords messages matching folder, message type and archived flag.
		/// </summary>
		public IList<Message> FindMessagesByFolderAndMessageType(int foldertypeid,  int messagetypeid, int archived, int numRecords)
		{
			string sql = BASEFIND_MESSAGE_NUMRECORDS_SQL;
                        // For example, numRecords 50 turns the template into SELECT TOP 50
                        // followed by the column list; because numRecords is an int, only digits,
                        // with a possible minus sign, reach the SQL text.
                        sql = String.Format(sql, numRecords.ToString());

                        // The query has no ORDER BY, so when more rows match than the TOP limit
                        // allows, which ones come back is left to the server.
                        sql = sql + "WHERE [FolderId]= @foldertypeid AND [MessageTypeId]= @messagetypeid AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			parameters.Add("@messagetypeid",  messagetypeid);
			parameters.Add("@archived",  archived);
			// FindMany runs the query with these parameters and builds each row with LoadMessage;
			// when LoadMessage receives CacheAndUpdate it skips the cache lookup and refills every
			// object from its row.
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
		 
		/// <summary>
		/// Same TOP-limited pattern as above, filtered only by folder and archived flag.
		/// </summary>
		public IList<Message> FindMessagesByFolder(int foldertypeid, int archived, int numRecords)
		{
			string sql = BASEFIND_MESSAGE_NUMRECORDS_SQL;
			sql = String.Format(sql, numRecords.ToString());
			sql = sql + "WHERE [FolderId]= @foldertypeid AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid", foldertypeid);
			parameters.Add("@archived", archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Returns every message matching folder, message type and archived flag, with no row
		/// limit.
		/// </summary>
		public IList<Message> FindMessagesByFolderAndMessageType(int foldertypeid, int messagetypeid, int archived)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid AND [MessageTypeId]= @messagetypeid AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			parameters.Add("@messagetypeid",  messagetypeid);
			parameters.Add("@archived",  archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Returns messages in the folder whatever their Archived value.
		/// </summary>
		public IList<Message> FindMessagesByFolder(int foldertypeid, int batchSize)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
		/// <summary>
		/// Reads [IntMessage] joined to [IntMessageType] rather than [V33_Message]; LoadMessage
		/// reads columns by name, so Message.* must expose the same column names as the view.
		/// </summary>
		public IList<Message> FindMessagesByFolderOrderByMsgTypeProcessOrder(int foldertypeid)
		{
			// Only unarchived messages are returned, ordered by the message type's ProcessOrder
			// and then by type Id, so types sharing a ProcessOrder keep a stable order.
			string sql = "SELECT Message.* FROM IntMessage AS Message INNER JOIN IntMessageType AS MessageType ON Message.MessageTypeId = MessageType.Id WHERE Message.FolderId= @foldertypeid " +
				" AND [Archived]=0 ORDER BY MessageType.ProcessOrder ASC,MessageType.Id ASC";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// All messages of one type, archived or not; the overload below adds the archived filter.
		/// </summary>
		public IList<Message> FindMessagesByMessageType(int messagetypeid)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [MessageTypeId]= @messagetypeid";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@messagetypeid",  messagetypeid);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Filters by message type and archived flag together.
		/// </summary>
		public IList<Message> FindMessagesByMessageType(int messagetypeid, int archived)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [MessageTypeId]= @messagetypeid AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@messagetypeid",  messagetypeid);
			parameters.Add("@archived",  archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
		/// <summary>
		/// Loads every row in the view with no filter, so each row costs a LoadMessage call plus
		/// its Folder and MessageType lookups.
		/// </summary>
		public IList<Message> FindAllMessages()
		{
			return this.FindMany(BASEFIND_MESSAGE_SQL, null, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
        /// <summary>
        /// Filters only on the Archived column, using the value given.
        /// </summary>
        public IList<Message> FindAllMessages(int archived)
        {
			string sql = "SELECT " +
																				"[Id], " +
																				"[DateReceived], " +
																				"[MessageTypeId], " +
																				"[DocumentId], " +
																				"[TransactionId], " +
																				"[XMLString], " +
																				"[Subject], " +
																				"[FolderId], " +
																				"[LinkedBusinessOneType], " +
																				"[LinkedBusinessOneKey], " +
																				"[LinkedBusinessOneTransactionType], " +
																				"[ProcessingMessage], " +
																				"[Archived], " +
																				"[Version] " +
																				"FROM [V33_Message]" +
				"WHERE [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@archived",  archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
        }

        public IList<Message> FindAllMessagesOrderbyMsgTypeProcessOrder()
        {
            // The Archived=0 test sits in the join's ON clause instead of a WHERE clause; for this
            // inner join the effect is the same, only unarchived messages, ordered by ProcessOrder
            // then type Id.
            return this.FindMany("SELECT Message.* FROM IntMessage AS Message INNER JOIN IntMessageType AS MessageType ON Message.MessageTypeId = MessageType.Id " + 
				" AND [Archived]=0 ORDER BY MessageType.ProcessOrder ASC,MessageType.Id ASC " ,null, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
        }

        /// <summary>
        /// Returns one message with the given type and document that is not in the DeletedItems or
        /// Success folder, or null when none exists.
        /// </summary>
        public Message FindActiveIntegrationMessage(string messageTypeId, string documentId)
        {
            // The two excluded folder ids are written into the SQL text as integer literals taken
            // from the enum, while type and document id are bound as parameters.
            string sql = "SELECT " +
                                "[Id], " +
                                "[DateReceived], " +
                                "[MessageTypeId], " +
                                "[DocumentId], " +
                                "[TransactionId], " +
                                "[XMLString], " +
                                "[Subject], " +
                                "[FolderId], " +
                                "[LinkedBusinessOneType], " +
                                "[LinkedBusinessOneKey], " +
                                "[LinkedBusinessOneTransactionType], " +
                                "[ProcessingMessage], " +
                                "[Archived], " +
                                "[Version] " +
                                "FROM [V33_Message]" +
                                    "WHERE [MessageTypeId]= @messageTypeId " +
                                    " AND [DocumentId]= @DocumentId" +
                                    " AND [FolderId] <> " + Convert.ToInt32(Folder.FolderType.DeletedItems) + 
                                    " AND [FolderId] <> " + Convert.ToInt32(Folder.FolderType.Success) + "";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // messageTypeId arrives as a string and is bound as such, so the server converts it
            // when comparing with MessageTypeId.
            parameters.Add("@messageTypeId", messageTypeId);
            parameters.Add("@DocumentId", documentId);
            IList<Message> message = this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);

            // With several matches the first row is returned, and with no ORDER BY which one that
            // is is left to the server.
            if (message.Count <= 0)
                return null;
            else
                return message[0];
            
        }

        /// <summary>
        /// Finds a message in the Success folder with the same document id whose type lists the
        /// given messageType as its LinkedMessageType.
        /// </summary>
        public Message FindRelatedMessageByDocumentId(string docId, int messageType)
        {
            // The subquery turns the given type into every type linked to it in V33_MessageType,
            // so one call can match several message types.
            string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
                "WHERE [FolderId]= " + Convert.ToInt32(Folder.FolderType.Success) + 
                " AND [DocumentId]=@DocumentId" +
                " AND [MessageTypeId] IN (SELECT Id From V33_MessageType Where LinkedMessageType = @MessageTypeId)";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@DocumentId", docId);
            parameters.Add("@MessageTypeId", messageType);
            // FindOne builds the result with LoadMessage; how it treats zero or several rows is
            // decided in the base class.
            return this.FindOne(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
        }
		
		
 
		/// <summary>
		/// Matches messages in one folder whose received date, ignoring the time of day, lies
		/// between fromdt and todt inclusive.
		/// </summary>
		public IList<Message> FindMessagesByFolderAndDate(int foldertypeid,  string fromdt,  string todt)
		{
			// dateadd(dd, datediff(dd,0,x),0) truncates DateReceived to midnight, so a message
			// received at 17:45 on the todt day still falls inside BETWEEN.
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid and dateadd(dd,datediff(dd,0,[DateReceived]),0) between @fromdt and @todt";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			// The dates are bound as strings, so SQL Server converts them to dates using its own
			// date-format settings.
			parameters.Add("@fromdt",  fromdt);
			parameters.Add("@todt",  todt);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Same day-range filter as the overload above, further limited by the Archived value.
		/// </summary>
		public IList<Message> FindMessagesByFolderAndDate(int foldertypeid,  string fromdt,  string todt, int archived)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid and dateadd(dd,datediff(dd,0,[DateReceived]),0) between @fromdt and @todt AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			parameters.Add("@fromdt",  fromdt);
			parameters.Add("@todt",  todt);
			parameters.Add("@archived",  archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Day-range filter combined with folder and message type.
		/// </summary>
		public IList<Message> FindMessagesByFolderMessageTypeDate(int foldertypeid, int messagetypeid, string fromdt,  string todt)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid AND [MessageTypeId]= @messagetypeid and dateadd(dd,datediff(dd,0,[DateReceived]),0) between @fromdt and @todt";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			parameters.Add("@messagetypeid",  messagetypeid);
			parameters.Add("@fromdt",  fromdt);
			parameters.Add("@todt",  todt);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		
 
		/// <summary>
		/// Day-range filter combined with folder, message type and archived flag; all five values
		/// are bound as parameters.
		/// </summary>
		public IList<Message> FindMessagesByFolderMessageTypeDate(int foldertypeid, int messagetypeid, string fromdt,  string todt, int archived)
		{
			string sql = "SELECT " +
                                                "[Id], " +
                                                "[DateReceived], " +
                                                "[MessageTypeId], " +
                                                "[DocumentId], " +
                                                "[TransactionId], " +
                                                "[XMLString], " +
                                                "[Subject], " +
                                                "[FolderId], " +
                                                "[LinkedBusinessOneType], " +
                                                "[LinkedBusinessOneKey], " +
                                                "[LinkedBusinessOneTransactionType], " +
                                                "[ProcessingMessage], " +
                                                "[Archived], " +
                                                "[Version] " +
                                                "FROM [V33_Message]" +
				"WHERE [FolderId]= @foldertypeid AND [MessageTypeId]= @messagetypeid and dateadd(dd,datediff(dd,0,[DateReceived]),0) between @fromdt and @todt AND [Archived]=@archived";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			
			parameters.Add("@foldertypeid",  foldertypeid);
			parameters.Add("@messagetypeid",  messagetypeid);
			parameters.Add("@fromdt",  fromdt);
			parameters.Add("@todt",  todt);
			parameters.Add("@archived",  archived);
			return this.FindMany(sql, parameters, new Loader<Message>(LoadMessage), CacheRuleEnum.CacheAndUpdate);
		}
		#endregion
    }
}
