using System;
using System.Collections.Generic;

namespace ZedData
{
	/// <summary>
	/// Used when there are many objects that must be resolved.
	/// Forces lazy loading through the supplied loader.
	/// </summary>
	[Serializable()]
	public class ZedListPlaceHolder<T> : IZedListPlaceHolder where T : IZedDataObject
	{
		
		//
		// IMPLEMENTATION NOTE
		// ===================
		//
		// The ZedListPlaceHolder _must_ be declared in each ZedDataObject
		// subclass where it is being used in order for lazy-loading to work
		// properly. It MUST be named the same name as the field in the class's
		// manager which uses it.
		//

		protected LoadStatus loadStatus = LoadStatus.PENDING;

		/// <summary>
		/// Parent and loader are null when built with the loaded constructor; a ForceReload then
		/// would fail in Load.
		/// </summary>
		private IZedDataObject parent;
		private IZedLoader<IList<T>> loader;

		// The actual value
		private IList<T> value;

		// Saves the original value for each property so that
		// we can update, insert, and delete appropriately.
		private IList<T> original;

		protected RelationshipType rtype;

		/// <summary>
		/// Use this when creating an instance of this class outside of 
		/// manager's finder/loader method. The loader can be set via the
		/// public property.
		/// </summary>
		public ZedListPlaceHolder(RelationshipType rtype)
		{
			// Starting loaded with empty lists makes every item added later count as an insert.
			original = new List<T>();
			value = new List<T>();
			this.rtype = rtype;
			loadStatus = LoadStatus.LOADED;
		}

		/// <summary>
		/// Use this when creating an instance of this class from inside a
		/// manager loading method. The values are not loaded until they
		/// are first requested.
		/// </summary>
		public ZedListPlaceHolder(IZedLoader<IList<T>> loader, IZedDataObject parent, RelationshipType rtype)
		{
			loadStatus = LoadStatus.PENDING;
			this.loader = loader;
			this.parent = parent;
			this.rtype = rtype;
		}

		/// <summary>
		/// Forces the next request for the values to reload data
		/// from the loader.
		/// </summary>
		public void ForceReload()
		{
			loadStatus = LoadStatus.PENDING;
		}

		private void Load()
		{
			value = loader.Load();
			// A null load becomes an empty list so value is never null after loading.
			if (value == null) value = new List<T>();
			// A copy, so later changes to value show up as differences from the original.
			original = new List<T>(value);
			loadStatus = LoadStatus.LOADED;
		}

		public virtual IList<T> GetValue()
		{
			// Check for ready status. If pending, call on the loading function
			// to retreive the data.
			if (loadStatus != LoadStatus.LOADED)
			{
				Load();
			}

			return value;
		}

		/// <summary>
		/// Returns the list of objects that have been inserted since the last
		/// call to the loader.
		/// </summary>
		public virtual IList<T> GetInserts()
		{
			// Nothing can have changed before loading, so unloaded lists report null, not an empty
			// list.
			if (loadStatus != LoadStatus.LOADED) return null;

			IList<T> inserts = new List<T>();
			foreach (T obj in value)
			{
				// Contains uses the item's Equals, so duplicates or value-equal copies are not
				// counted as inserts.
				if (original == null || !original.Contains(obj))
					inserts.Add(obj);
			}

			return inserts;
		}

		/// <summary>
		/// Returns the list of objects that have been removed since the time 
		/// the last load function was called.
		/// </summary>
		public virtual IList<T> GetDeletes()
		{
			if (loadStatus != LoadStatus.LOADED) return null;

			// Returns null, not an empty list, when there was nothing to remove; DeleteLinks
			// accepts either.
			if (original == null || original.Count == 0) return null;

			IList<T> deletes = new List<T>();
			foreach (T obj in original)
			{
				if (!value.Contains(obj))
					deletes.Add(obj);
			}

			return deletes;
		}

		/// <summary>
		/// Used to empty out the original list when the insert/update/delete
		/// triggers are invoked.
		/// </summary>
		public void ResetOriginals()
		{
			// Call after saving so the next GetInserts and GetDeletes compare against what was
			// just written.
			if (value == null) return;
			original = new List<T>(value);
		}

		public IZedDataObject Parent
		{
			get { return parent; }
		}

		public RelationshipType RelationshipType
		{
			get { return rtype; }
		}

		public IList<T> Originals
		{
			get
			{
				if (loadStatus != LoadStatus.LOADED)
				{
					Load();
				}

				// A read-only copy, so callers cannot change the baseline used for change
				// tracking.
				return new List<T>(original).AsReadOnly();
			}
		}

		public IZedLoader<IList<T>> Loader
		{
			get { return loader; }
			set { loader = value; }
		}
		
	}
}
