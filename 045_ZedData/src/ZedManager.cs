using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;

namespace ZedData
{
	/// <summary>
	/// ZedManager is an abstract class that contains functions used by 
	/// managers for insert, update, and delete calls to the database.
	/// 
	/// Managers which extend ZedManager must implement the Insert, Update and Delete
	/// methods. This class contains functions that the Insert, Update,
	/// Delete, and Find family methods can use, but managers that extend ZedManager 
	/// _must_ implement those basic operations.
	/// </summary>
	public abstract class ZedManager<T> : IZedManager where T : IZedDataObject
	{
		//
		// Miscellaneous constants
		//

		public const int NULL_ID = -1;

		//
		// SQL constants
		//
		private const String DELETE_LINK_SQL = "DELETE FROM [{0}] WHERE ([{1}] = {2}) AND ([{3}] IN ({4}))";
		/// <summary>
		/// Each link row is inserted with its own parameterised command, so one failed row can be
		/// reported by its ids.
		/// </summary>
		private const String INSERT_LINK_SQL = "INSERT INTO [{0}] ([{1}], [{2}]) VALUES (@ParentId, @ChildId)";

		/// <summary>
		/// May be null when the parameterless constructor is used; set it through UnitOfWork before
		/// any register, find or link call.
		/// </summary>
		private ZedUnitOfWork uow;
		private IZedRemoteServerSession remoteSession;

		public abstract void Update(IZedDataObject obj);
		public abstract void Insert(IZedDataObject obj);
		public abstract void Delete(IZedDataObject obj);
		public abstract void Update(IZedDataObject obj, IZedRemoteServerSession session);
		public abstract void Insert(IZedDataObject obj, IZedRemoteServerSession session);
		public abstract void Delete(IZedDataObject obj, IZedRemoteServerSession session);

		public ZedManager(ZedUnitOfWork uow)
		{
			this.uow = uow;
		}

		public ZedManager()
		{
		}

		public ZedManager(ZedUnitOfWork uow, IZedRemoteServerSession remoteSession)
		{
			this.uow = uow;
			this.remoteSession = remoteSession;
		}

		/// <summary>
		/// Null objects are ignored rather than registered, which holds for all three register
		/// methods.
		/// </summary>
		public virtual void RegisterDelete(IZedDataObject obj)
		{
			if (obj != null)
			{
				UnitOfWork.RegisterDelete(obj);
			}
		}

		public virtual void RegisterInsert(T obj)
		{
			if (obj != null)
			{
				UnitOfWork.RegisterInsert(obj);
			}
		}

		public virtual void RegisterUpdate(T obj)
		{
			if (obj != null)
			{
				UnitOfWork.RegisterUpdate(obj);
			}
		}

		/// <summary>
		/// Creates a SQL command object using the given sql string and
		/// all supplied parameters.
		/// </summary>
		protected SqlCommand CreateSqlCommand(String sql, Dictionary<String, Object> parameters)
		{
			// Each command gets a fresh connection from the unit of work, outside any current
			// transaction.
			SqlConnection conn = UnitOfWork.GenerateConnection();
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
			command.CommandText = sql;

			if (parameters != null)
			{
				// Keys are used as parameter names, so they should carry the leading "@" that the
				// SQL text uses.
				foreach (String param in parameters.Keys)
				{
					command.Parameters.AddWithValue(param, parameters[param]);
				}
			}

			return command;
		}

		public T FindOne(String sql, Dictionary<String, Object> parameters, Loader<T> loaderMethod, CacheRuleEnum cacheRule)
		{
			SqlCommand command = CreateSqlCommand(sql, parameters);
			// The reader is not closed on its own; closing the connection ends it, so the finally
			// block closes the connection on every path, a throw from the loader or reader included.
			command.Connection.Open();
			try
			{
				SqlDataReader reader = command.ExecuteReader();
				if (!reader.Read())
				{
					return default(T);
				}
				T result = loaderMethod(reader, cacheRule);
				// A second row means the query was not unique; the first row is already loaded, and
				// its type names the error.
				if (reader.Read())
				{
					throw new ZedDataException("FindOne expected to find a unqiue " + result.GetType().Name + ", but more than one was found.");
				}
				return result;
			}
			finally
			{
				command.Connection.Close();
			}
		}

		public IList<T> FindMany(String sql, Dictionary<String, Object> parameters, Loader<T> loaderMethod, CacheRuleEnum cacheRule)
		{
			IList<T> list = new List<T>();
			SqlCommand command = CreateSqlCommand(sql, parameters);
			command.Connection.Open();
			try
			{
				SqlDataReader reader = command.ExecuteReader();
				while (reader.Read())
				{
					T item = loaderMethod(reader, cacheRule);
					list.Add(item);
				}
			}
			finally
			{
				command.Connection.Close();
			}
			return list;
		}

		/// <summary>
		/// Deletes mappings between the given parent and the objects in the
		/// supplied delete list.
		/// </summary>
		/// <param name="mapTableName">
		/// Name of the SQL table being manipulated
		/// </param>
		/// <param name="parentIdColumn">
		/// Name of the column containing the parent's Id value
		/// </param>
		/// <param name="childIdColumn">
		/// Name of the column containing the child's Id value
		/// </param>
		/// <param name="parent">
		/// The parent whose links are being removed
		/// </param>
		/// <param name="deletes">
		/// The list of children whose links are being removed
		/// </param>
		protected void DeleteLinks(String mapTableName, String parentIdColumn, String childIdColumn, IZedDataObject parent, IList<T> deletes)
		{
			// Returning here keeps the IN list from being empty, which would make invalid SQL.
			if (deletes == null || deletes.Count == 0) return;
			// Link changes run on the unit of work's current transaction, so a failure can be
			// rolled back with the rest.
			SqlTransaction xact = uow.CurrentTransaction;
			SqlConnection conn = xact.Connection;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (T obj in deletes)
			{
				builder.Append(obj.Id);
				builder.Append(", ");
			}
			// Trims the trailing ", "; ids 4, 7 and 9 give "4, 7, 9".
			String strIds = builder.ToString(0, builder.Length - 2);
			String sql = String.Format(DELETE_LINK_SQL, mapTableName, parentIdColumn, parent.Id.ToString(), childIdColumn, strIds);
			SqlCommand command = new SqlCommand(sql, conn, xact);
			int outcome = command.ExecuteNonQuery();
			// Any row count other than the number of children throws, including when a child is
			// listed twice or has no link.
			if (outcome != deletes.Count) throw new Exception("DeleteObject failed");
		}

		protected void InsertLinks(String mapTableName, String parentIdColumn, String childIdColumn, IZedDataObject parent, IList<T> inserts)
		{
			if (inserts == null || inserts.Count == 0) return;
			SqlTransaction xact = uow.CurrentTransaction;
			SqlConnection conn = xact.Connection;
			String sql = String.Format(INSERT_LINK_SQL, mapTableName, parentIdColumn, childIdColumn);
			foreach (T obj in inserts)
			{
				SqlCommand command = new SqlCommand(sql, conn, xact);
				command.Parameters.AddWithValue("@ParentId", parent.Id);
				command.Parameters.AddWithValue("@ChildId", obj.Id);
				int outcome = command.ExecuteNonQuery();
				// Exactly one row is expected per link; any other count aborts the remaining
				// inserts.
				if (outcome != 1) throw new Exception("InsertLink (" + parent.Id + "," + obj.Id + ") failed");
			}
		}

		protected ZedListPlaceHolder<T> ExtractPlaceHolder(Object obj, String fieldName)
		{
			// Reflection finds the placeholder by field name, so the entity's field must share the
			// manager's name for it.
			FieldInfo field = obj.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			if (field == null) return null;
			// Throws if the field holds some other type; a missing field yields null instead.
			return (ZedListPlaceHolder<T>) field.GetValue(obj);
		}

		public ZedUnitOfWork UnitOfWork
		{
			get { return uow; }
			set { uow = value; }
		}
	}
}
