/*
 * Caches one user-defined table row per type T in the session, keyed by T's full type name, and
 * uses the unit of work the session shares with the B1 and UDO sources. Select returns the cached
 * row when its ObjectKey matches. Otherwise it retrieves the row by table name and key and caches
 * it. Update sends the cached row after copying form values onto it. If the cached row has no key,
 * Update inserts the form object instead. Insert uses the key the caller sets on the object.
 */
using System.Collections.Generic;
using System;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DAL;
using System.Web;
using log4net;
namespace B1WebClientAPI.DAL
{
    public class SessionUDTObjectSource<T> where T : UdtObject, new()
    {
        public const string CURRENT_UDTOBJECT_UPDATEOBJECTS_SESSION_KEY = "currentUDTObjectUpdateObjects.SessionKey";
        /// <summary>
        /// Has the same value as in the other session sources, so they share one unit of work.
        /// </summary>
        public const string UNITOFWORK_SESSION_KEY = "UOW.SessionKey";

        public static T Select(string key, string udtName)
        {
            IDictionary<string, UdtObject> collection = GetObjectCollection();
            
            string typeFullName = typeof(T).ToString();
            UdtObject obj = collection.ContainsKey(typeFullName) ? collection[typeFullName] : null;
            // A different key replaces the cached row of this type.
            if ( obj == null || obj.ObjectKey != key)
            {
                //Not in memory, get it again and update
                obj = UnitOfWork.RetrieveUdtObject<T>(udtName, key);
				
                collection[typeFullName] = obj;
            }
            return (T)obj;
        }

        private static IDictionary<string, UdtObject> GetObjectCollection()
        {
            IDictionary<string, UdtObject> collection = 
                (IDictionary<string, UdtObject>)HttpContext.Current.Session[CURRENT_UDTOBJECT_UPDATEOBJECTS_SESSION_KEY];
            if (collection == null)
            {
                collection = new Dictionary<string, UdtObject>();
                HttpContext.Current.Session.Add(CURRENT_UDTOBJECT_UPDATEOBJECTS_SESSION_KEY, collection);
            }
            return collection;
        }
		
        public static void Update(T formObj)
        {
            //Get UDTObject from Session
            T existingObj = GetB1ObjectFromSession();

            // A cached row with a null or empty key counts as unsaved.
            if (existingObj.ObjectKey == null || existingObj.ObjectKey == string.Empty)
            {
                // formObj itself is inserted, not the cached row, and the cache is left unchanged.
                SessionUDTObjectSource<T>.Insert(formObj);
                return;
            }

			Utility.Copy(formObj, existingObj);
			

            // The table name and key come from the cached row, so the row updated is the one
            // Select loaded.
            B1Data res = UnitOfWork.UpdateUdtObject<T>(existingObj, existingObj.UdtName, existingObj.ObjectKey);
			if (res.Status == B1Status.ERROR)
            {
                throw new Exception(res.ErrorMessage);
            }
        }

        public static void Insert(T obj)
        {
            // The caller's ObjectKey is passed to the insert along with the table name.
            B1Data result = UnitOfWork.InsertUdtObject<T>(obj, obj.UdtName, obj.ObjectKey);
            if (result.Status == B1Status.ERROR)
            {
                throw new Exception(result.ErrorMessage);
            }
        }

        //Session has a collection of UdtObject update objects (should only ever be 1 per type, but can have more)
        public static T GetB1ObjectFromSession()
        {
            IDictionary<string, UdtObject> collection = GetObjectCollection();

            string typeFullName = typeof(T).ToString();
            if (!collection.ContainsKey(typeFullName))
            {
                // Returns null when no row of this type has been cached in the session.
                return default(T);
            }
            return (T)collection[typeFullName];
        }

        public static void PutNewObjectIntoSession(T newObj)
        {
            string typeFullName = typeof(T).ToString();
            IDictionary<string, UdtObject> collection = GetObjectCollection();
            collection[typeFullName] = newObj;
        }

        private static IUnitOfWork UnitOfWork
        {
            get
            {
                IUnitOfWork uow = (IUnitOfWork)HttpContext.Current.Session[UNITOFWORK_SESSION_KEY];
                if (uow == null)
                {
                    // Created on first use and kept in the session for every later call.
                    uow = UnitOfWorkFactory.StartNew();
                    HttpContext.Current.Session.Add(UNITOFWORK_SESSION_KEY, uow);
                }

                return uow;
            }
        }
    }
}
