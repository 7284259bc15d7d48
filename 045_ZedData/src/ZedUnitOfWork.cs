/*
 * Collects objects registered for insert, update or delete in per-type lists and writes them all
 * in one SQL transaction on Commit. Only types added through AppendClassToUpdateOrder can be
 * registered, and each write goes through a new instance of that type's manager class. Inserts run
 * first, then updates, then deletes, and deletes walk the type lists in reverse. Two identity maps
 * keyed by id and runtime type hold the stored objects, and many-to-many list placeholders found
 * on registered objects have their originals reset after each commit.
 */
namespace ZedData {
	
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.Reflection;
	using ZedData.AuthenticatedSession;

	[Serializable]
	public class ZedUnitOfWork {

		/// <summary>
		/// This is the exact field type DiscoverManyToManyPlaceholders matches; fields declared
		/// with another generic argument are not picked up.
		/// </summary>
		public static Type PLACEHOLDER_TYPE = typeof(ZedListPlaceHolder<IZedDataObject>);

		/// <summary>
		/// Set by Commit(session) and kept for later commits; when it is set, each manager call
		/// receives it.
		/// </summary>
		private IZedRemoteServerSession authSession;
		private string connectionString;
		private IZedSequencer sequencer;
		/// <summary>
		/// Marked NonSerialized, so a deserialized unit of work has neither a connection nor a
		/// transaction.
		/// </summary>
		[NonSerialized()]
		private SqlConnection curConnection;
		[NonSerialized()]
		private SqlTransaction curTrans;
		/// <summary>
		/// Holds one list per managed type, created by AppendClassToUpdateOrder; the registration
		/// methods index these by type and fail for a type that was never appended.
		/// </summary>
		private IDictionary<ZedManagedType, IList<IZedDataObject>> inserts = new Dictionary<ZedManagedType, IList<IZedDataObject>>();
		private IDictionary<ZedManagedType, IList<IZedDataObject>> updates = new Dictionary<ZedManagedType, IList<IZedDataObject>>();
		private IDictionary<ZedManagedType, IList<IZedDataObject>> deletes = new Dictionary<ZedManagedType, IList<IZedDataObject>>();
		private IDictionary<Type, ZedManagedType> managedTypes = new Dictionary<Type, ZedManagedType>();
		/// <summary>
		/// The identity map filled by StoreObject with CacheRuleEnum.On; tempCache holds the Temp
		/// entries and is searched second.
		/// </summary>
		private IDictionary<IdTypeKey, IZedDataObject> cache = new Dictionary<IdTypeKey, IZedDataObject>();
		private IDictionary<IdTypeKey, IZedDataObject> tempCache = new Dictionary<IdTypeKey, IZedDataObject>();
		private IList<IZedListPlaceHolder> manyToManyPlaceHolders = new List<IZedListPlaceHolder>();

		public ZedUnitOfWork() { }
		public ZedUnitOfWork(string constring) {
			connectionString = constring;
		}
		public ZedUnitOfWork(string constring, IZedSequencer sequencer) {
			connectionString = constring;
			this.sequencer = sequencer;
		}
		/// <summary>
		/// No sequencer is set here, so registering an object with Id 0 throws until Sequencer is
		/// assigned.
		/// </summary>
		public ZedUnitOfWork(string constring, ZedManagedType[] types) {
			connectionString = constring;
			foreach (ZedManagedType type in types) {
				AppendClassToUpdateOrder(type);
			}
		}
		public ZedUnitOfWork(string constring, ZedManagedType[] types, IZedSequencer sequencer) {
			connectionString = constring;
			foreach (ZedManagedType type in types) {
				AppendClassToUpdateOrder(type);
			}
			this.sequencer = sequencer;
		}

		public SqlConnection CurrentConnection {
			get { return curConnection; }
			set { curConnection = value; }
		}

		public SqlTransaction CurrentTransaction {
			get { return curTrans; }
			set { curTrans = value; }
		}

		public IZedSequencer Sequencer {
			get { return sequencer; }
			set { sequencer = value; }
		}

		public SqlConnection GenerateConnection() {
			return new SqlConnection(connectionString);
		}

		public ZedManagedType[] ManagedTypes {
			get {
				List<ZedManagedType> list = new List<ZedManagedType>(managedTypes.Values);
				return list.ToArray();
			}
		}

		public void AppendClassToUpdateOrder(ZedManagedType managedType) {
			// Dictionary.Add throws ArgumentException if the entity type is already managed,
			// before any list is created.
			managedTypes.Add(managedType.EntityType, managedType);
			inserts.Add(managedType, new List<IZedDataObject>());
			updates.Add(managedType, new List<IZedDataObject>());
			deletes.Add(managedType, new List<IZedDataObject>());
		}

		public void AppendClassToUpdateOrder(Type entityType, Type managerType) {
			ZedManagedType type = new ZedManagedType(entityType, managerType);
			managedTypes.Add(entityType, type);
			inserts.Add(type, new List<IZedDataObject>());
			updates.Add(type, new List<IZedDataObject>());
			deletes.Add(type, new List<IZedDataObject>());
		}

		/// <summary>
		/// Looks in the main map, then the temp map, keyed on typeof(T), so an object stored under
		/// a subclass type is not found through a base T; a miss in both casts the null that
		/// TryGetValue leaves.
		/// </summary>
		public T RetrieveObject<T>(int id) where T : IZedDataObject {
			IdTypeKey key = new IdTypeKey(id, typeof(T));
			IZedDataObject value;

			if (!cache.TryGetValue(key, out value)) {
				tempCache.TryGetValue(key, out value);
			}
			return (T)value;
		}

		/// <summary>
		/// Uses the same lookup keyed by the argument's runtime type and id, and returns the mapped
		/// instance, which may be a different object with that id; a null argument gives
		/// default(T).
		/// </summary>
		public T RetrieveObject<T>(T obj) where T : IZedDataObject {
			if (obj == null) return default(T);
			IdTypeKey key = new IdTypeKey(obj.Id, obj.GetType());
			IZedDataObject value;
			if (!cache.TryGetValue(key, out value)) {
				tempCache.TryGetValue(key, out value);
			}
			return (T)value;
		}

		public void StoreObject(IZedDataObject obj){
			StoreObject(obj, CacheRuleEnum.On);
		}
		public void StoreObject(IZedDataObject obj, CacheRuleEnum cacheRule){
			// Off stores nothing; On chooses the main map and Temp chooses the temp map, through a
			// local variable that shadows the field.
			if (cacheRule == CacheRuleEnum.Off) return;
			IdTypeKey key = new IdTypeKey(obj.Id, obj.GetType());
			IDictionary<IdTypeKey, IZedDataObject> tempCache = null;
			if (cacheRule == CacheRuleEnum.On) tempCache = this.cache;
			if (cacheRule == CacheRuleEnum.Temp) tempCache = this.tempCache;
			// A key already in the chosen map is first removed from both maps, so Add cannot throw
			// on a duplicate; storing with On an object already in cache also drops any temp-map
			// entry for it.
			if (tempCache.ContainsKey(key)) {
				RemoveObject(obj);
			}
			tempCache.Add(key, obj);
		}

		public void RemoveObject(IZedDataObject obj) {
			IdTypeKey key = new IdTypeKey(obj.Id, obj.GetType());
			cache.Remove(key);
			tempCache.Remove(key);
		}

		public string ConnectionString {
			get { return connectionString; }
		}

		#region register methods

		/// <summary>
		/// Uses the list's Contains, so the object's own Equals decides what counts as registered;
		/// an unmanaged runtime type throws KeyNotFoundException from GetManagedType.
		/// </summary>
		private bool AlreadyRegistered(IDictionary<ZedManagedType, IList<IZedDataObject>> dictionary, IZedDataObject obj) {
			ZedManagedType type = GetManagedType(obj);
			return dictionary[type].Contains(obj);
		}
		private ZedManagedType GetManagedType(IZedDataObject obj) {
			return managedTypes[obj.GetType()];
		}

		public void RegisterInsert(IZedDataObject obj) {
			RegisterInsert(obj, CacheRuleEnum.On);
		}

		public void RegisterInsert(IZedDataObject obj, CacheRuleEnum cacheRule) {
			if (obj == null) throw new ZedDataException("Cannot <RegisterInsert> a null object.");
			// An Id of 0 counts as unassigned and must be filled in by the sequencer before the
			// object can be queued.
			if (obj.Id == 0) {
				if (sequencer != null) {
					sequencer.SetNextId(obj);
				} else {
					throw new ZedDataException("Cannot <RegisterInsert> an object with no id unless the Unit of Work has an internal sequencer.");
				}
			}
			// An object may sit in only one of the three lists; these checks throw instead of
			// moving it.
			if (AlreadyRegistered(updates, obj)) throw new ZedDataException("Cannot <RegisterInsert> an object that has already been registered for Update.");
			if (AlreadyRegistered(deletes, obj)) throw new ZedDataException("Cannot <RegisterInsert> an object that has already been registered for Deletion.");
			if (AlreadyRegistered(inserts, obj)) throw new ZedDataException("<RegisterInsert> has already been called for this object.");

			ZedManagedType type = GetManagedType(obj);
			inserts[type].Add(obj);
			StoreObject(obj, cacheRule);
			DiscoverManyToManyPlaceholders(obj);
		}

		public void RegisterDelete(IZedDataObject obj) {
			RegisterDelete(obj, CacheRuleEnum.On);
		}

		public void RegisterDelete(IZedDataObject obj, CacheRuleEnum cacheRule) {
			if (obj == null) throw new ZedDataException("Cannot <RegisterDelete> a null object.");
			if (obj.Id == 0) throw new ZedDataException("Cannot <RegisterDelete> an object without an Id.");
			ZedManagedType type = GetManagedType(obj);
			// Deleting wins over earlier registrations, so an object registered for insert and
			// then delete ends up only in deletes; a repeated delete call changes nothing.
			if (AlreadyRegistered(updates, obj)) updates[type].Remove(obj);
			if (AlreadyRegistered(inserts, obj)) inserts[type].Remove(obj);
			if (!AlreadyRegistered(deletes, obj)) {
				deletes[type].Add(obj);
				StoreObject(obj, cacheRule);
				DiscoverManyToManyPlaceholders(obj);
			}
		}

		public void RegisterUpdate(IZedDataObject obj) {
			RegisterUpdate(obj, CacheRuleEnum.On);
		}

		public void RegisterUpdate(IZedDataObject obj, CacheRuleEnum cacheRule){
			if (obj == null) throw new ZedDataException("Cannot <RegisterUpdate> a null object.");
			if (obj.Id == 0) {
				if (sequencer != null) {
					sequencer.SetNextId(obj);
					// The new id is set first, so RegisterInsert skips its own sequencer call;
					// that call uses the default On rule, not cacheRule.
					RegisterInsert(obj);
					return;
				} else {
					throw new ZedDataException("Cannot <RegisterUpdate> an object with no id unless the Unit of Work has an internal sequencer.");
				}
			}
			if (AlreadyRegistered(deletes, obj)) throw new ZedDataException("Cannot <RegisterUpdate> an object that has already been registered for Deletion.");
			// An object already queued for update or insert is left where it is and not stored
			// again.
			if (!AlreadyRegistered(updates, obj) && !AlreadyRegistered(inserts, obj)) {
				ZedManagedType type = GetManagedType(obj);
				updates[type].Add(obj);
				StoreObject(obj, cacheRule);
				DiscoverManyToManyPlaceholders(obj);
			}
		}

		#endregion

		#region commit methods

		public void Commit() {
			Commit(true);
		}

		/// <summary>
		/// The session is kept on the field, so later Commit() calls without a session also pass it
		/// to the managers.
		/// </summary>
		public void Commit(IZedRemoteServerSession session) {
			this.authSession = session;
			Commit(true);
		}

		/// <summary>
		/// Each commit uses a fresh connection and transaction; any failure rolls back and is
		/// rethrown wrapped in a ZedDataException.
		/// </summary>
		public void Commit(bool clearCacheData) {
			SqlConnection connection = GenerateConnection();
			try {
				connection.Open();
				CurrentTransaction = connection.BeginTransaction();
				DoInserts();
				DoUpdates();
				DoDeletes();
				CurrentTransaction.Commit();
			} catch (Exception ex) {
				// If Open or BeginTransaction failed, this call has no transaction, so the error
				// is wrapped without a rollback.
				if (CurrentTransaction != null) {
					CurrentTransaction.Rollback();
					throw new ZedDataException("Error occurred during commit.  The transaction has been rolled back.", ex);
				}
				throw new ZedDataException("Error occurred during commit.", ex);
			} finally {
				// This block runs after success and failure alike, so registrations are dropped
				// even after a rollback; true also empties both identity maps.
				if (clearCacheData) {
					ResetUOW();
				} else {
					ClearTransactionCaches();
				}
				CurrentTransaction = null;
				if (connection.State == ConnectionState.Open) connection.Close();
				ResetManyToManyPlaceholders();
			}
		}

		private void Rollback() {
			ClearTransactionCaches();
		}

		private void ClearTransactionCaches() {
			// Only the lists are emptied; the per-type keys stay, so AlreadyRegistered and the
			// register methods keep working.
			foreach (IList<IZedDataObject> list in inserts.Values) {
				list.Clear();
			}
			foreach (IList<IZedDataObject> list in updates.Values) {
				list.Clear();
			}
			foreach (IList<IZedDataObject> list in deletes.Values) {
				list.Clear();
			}
		}

		public void ResetUOW() {
			ClearTransactionCaches();
			cache.Clear();
			tempCache.Clear();
		}

		public void ClearTempIdentityMap() {
			tempCache.Clear();
		}

		private void DoInserts() {
			if (CurrentTransaction == null) throw new Exception("Cannot DoInserts() outside the context of a Commit()");
			// Each object gets a new manager from GetManager, which points the manager at this
			// unit of work; a failure is wrapped with the object's type and id and aborts the
			// commit.
			foreach (IList<IZedDataObject> list in inserts.Values) {
				foreach (IZedDataObject obj in list) {
					IZedManager manager = GetManager(obj);
					try {
						if (authSession != null) {
							manager.Insert(obj, authSession);
						} else {
							manager.Insert(obj);
						}
					} catch (Exception ex) {
						throw new ZedDataException("Failed on insert of " + obj.GetType().ToString() + "[" + obj.Id + "]", ex);
					}	
				}
			}
		}

		private void DoUpdates() {
			if (CurrentTransaction == null) throw new Exception("Cannot DoUpdates() outside the context of a Commit()");
			foreach (IList<IZedDataObject> list in updates.Values) {
				foreach (IZedDataObject obj in list) {
					IZedManager manager = GetManager(obj);
					try {
						if (authSession != null) {
							manager.Update(obj, authSession);
						} else {
							manager.Update(obj);
						}
					} catch (Exception ex) {
						throw new ZedDataException("Failed on update of " + obj.GetType().ToString() + "[" + obj.Id + "]", ex);
					}	
				}
			}
		}

		private void DoDeletes() {
			if (CurrentTransaction == null) throw new Exception("Cannot DoDeletes() outside the context of a Commit()");
			// The per-type lists are copied and reversed, so deletes walk the types in the reverse
			// of the deletes dictionary's own order.
			List<IList<IZedDataObject>> list = new List<IList<IZedDataObject>>(deletes.Values);
			list.Reverse();
			foreach (IList<IZedDataObject> group in list) {
				foreach (IZedDataObject obj in group) {
					IZedManager manager = GetManager(obj);
					try {
						if (authSession != null) {
							manager.Delete(obj, authSession);
						} else {
							manager.Delete(obj);
						}
					} catch (Exception ex) {
						throw new ZedDataException("Failed on delete of " + obj.GetType().ToString() + "[" + obj.Id + "]", ex);
					}	
					// Reached only after a successful delete; the object then leaves both identity
					// maps.
					RemoveObject(obj);
				}
			}
		}

		#endregion

		public IZedManager GetManager(IZedDataObject obj) {
			// ManagerType needs a public parameterless constructor for Activator.CreateInstance; a
			// fresh manager is made per call and linked back to this unit of work.
			IZedManager manager = (IZedManager)Activator.CreateInstance(GetManagedType(obj).ManagerType);
			manager.UnitOfWork = this;
			return manager;
		}

		//this method determines if any managed fields (which are not relation-ship fields) hold 
		//placeholders that point to M:M relationships.
		//if it finds any, it stores them in the manyToManyPlaceHolders list so that they can be 'reset'
		//at the end of a commit.  This is done so we don't have a big 'joined list' that would be
		//held by the UOW and never released
		private void DiscoverManyToManyPlaceholders(IZedDataObject obj) {
			// GetFields with these flags returns public and non-public instance fields, but not
			// private fields declared on base classes.
			FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			foreach (FieldInfo f in fields) {
				// Only an exact match with PLACEHOLDER_TYPE counts; fields typed as a subclass or
				// an interface are skipped.
				if (f.FieldType == PLACEHOLDER_TYPE) {
					IZedListPlaceHolder lp = (IZedListPlaceHolder)f.GetValue(obj);
					// A field of the placeholder type that holds null is skipped.
					if (lp != null && lp.RelationshipType == RelationshipType.ManyToMany) {
						// Contains keeps one entry per placeholder, judged by its Equals, so each
						// is reset once per commit.
						if (!manyToManyPlaceHolders.Contains(lp)) {
							manyToManyPlaceHolders.Add(lp);
						}
					}
				}
			}
		}

		private void ResetManyToManyPlaceholders() {
			foreach (IZedListPlaceHolder lp in manyToManyPlaceHolders) {
				lp.ResetOriginals();
			}
		}
	}
}
