/*
 * Caches one business object per type T in the session, keyed by T's full type name. Retrieves,
 * updates and inserts go through a unit of work that is also held in the session. Select returns
 * the cached object when its ObjectKey matches. Otherwise it retrieves the object, or creates a
 * blank one for key "-1", and caches it in place of any other object of that type. Update works on
 * the cached object, so Select or PutNewObjectIntoSession must run first. The unit-of-work key
 * string matches the one in the UDO and UDT sources, so all three share one unit of work per
 * session.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DAL;
using System.Web;


namespace B1WebClientAPI.DAL
{
    public class SessionB1ObjectSource<T> where T : B1Object, new()
    {
        public const string CURRENT_B1OBJECT_UPDATEOBJECTS_SESSION_KEY = "currentB1ObjectUpdateObjects.SessionKey";
        /// <summary>
        /// The UDO and UDT sources use the same value, so they read and create the same session
        /// entry.
        /// </summary>
        public const string UNITOFWORK_SESSION_KEY = "UOW.SessionKey";

        public static T Select(string key, string UDF_META_KEY = null, Dictionary<string, UDFMeta> INCLUDED_UDFS = null)
        {
            IDictionary<string, B1Object> collection = GetObjectCollection();
            
            // Type.ToString gives the full name including its namespace, so each closed T has its
            // own cache slot.
            string typeFullName = typeof(T).ToString();
            B1Object obj = collection.ContainsKey(typeFullName) ? collection[typeFullName] : null;
            // Asking for a different key replaces the cached object of this type, and any edits
            // made to the old one are dropped from the cache.
            if ( obj == null || obj.ObjectKey != key)
            {
                //Not in memory, get it again and add
                if (key != "-1")
                {
                    obj = UnitOfWork.RetrieveB1Object<T>(B1ObjectActionType.Retrieve, key);
                }
                else
                {
                    // The key "-1" yields a new, unsaved object. When INCLUDED_UDFS is given and
                    // the object has no attributes, it gets one empty-valued attribute for each
                    // entry whose value is not null.
                    obj = Activator.CreateInstance<T>( );
                    if (obj.UserDefinedAttributes.Count == 0 && INCLUDED_UDFS != null) 
                    { 
                       obj.UserDefinedAttributes = INCLUDED_UDFS
                            .Where(p => p.Value != null)
                            .Select(t => new EavAttribute { Name = t.Key, Value = string.Empty }).ToList();
                    }
                }

                if (INCLUDED_UDFS != null)
                {
                    obj.IncludedUDFs = INCLUDED_UDFS;
                }
                // Cached whether it was retrieved or newly created, so a later Select with the
                // same key returns this instance.
                collection[typeFullName] = obj;
            }
	 		return (T)obj;
        }

        private static IDictionary<string, B1Object> GetObjectCollection()
        {
            IDictionary<string, B1Object> collection = (IDictionary<string, B1Object>)HttpContext.Current.Session[CURRENT_B1OBJECT_UPDATEOBJECTS_SESSION_KEY];
            if (collection == null)
            {
                collection = new Dictionary<string, B1Object>();
                HttpContext.Current.Session.Add(CURRENT_B1OBJECT_UPDATEOBJECTS_SESSION_KEY, collection);
            }
            return collection;
        }
		
        public static void Update(T formObj)
        {
            //Get Busines Object from Session
            T existingObj = GetB1ObjectFromSession();
			// The cached object, not formObj, is what the unit of work receives next.
			Utility.Copy(formObj, existingObj);

            B1Data result = UnitOfWork.UpdateB1Object<T>(existingObj, B1ObjectActionType.Update);
            // Only ERROR raises an exception here. Any other status returns normally.
            if (result.Status == B1Status.ERROR)
            {
                throw new Exception(result.ErrorMessage);
            }
        }

        public static void Insert(T obj)
        {
            // The inserted object is not put into the session cache.
            B1Data result = UnitOfWork.InsertB1Object<T>(obj, B1ObjectActionType.Insert);
            if (result.Status == B1Status.ERROR)
            {
                throw new Exception(result.ErrorMessage);
            }
        }

        //Session has a collection of T update objects (should only ever be 1 per type, but can have more)
        public static T GetB1ObjectFromSession()
        {
            IDictionary<string, B1Object> collection = GetObjectCollection();

            string typeFullName = typeof(T).ToString();
            if (!collection.ContainsKey(typeFullName))
            {
                // Null for a reference type, which tells callers that nothing of this type is
                // cached.
                return default(T);
            }
            return (T)collection[typeFullName];
        }

        public static void PutNewObjectIntoSession(T newObj)
        {
            string typeFullName = typeof(T).ToString();
            IDictionary<string, B1Object> collection = GetObjectCollection();
            collection[typeFullName] = newObj;
        }

        private static IUnitOfWork UnitOfWork
        {
            get
            {
                // Created on first use and stored, so every call in the session works through the
                // same unit of work.
                IUnitOfWork uow = (IUnitOfWork)HttpContext.Current.Session[UNITOFWORK_SESSION_KEY];
                if (uow == null)
                {
                    uow = UnitOfWorkFactory.StartNew();
                    HttpContext.Current.Session.Add(UNITOFWORK_SESSION_KEY, uow);
                }
                return uow;
            }
        }
    }
}
