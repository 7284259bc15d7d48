/*
 * Caches one user-defined object per type T in the session, keyed by T's full type name, and talks
 * to the server through the unit of work the session shares with the other sources. Select returns
 * the cached object when its ObjectKey matches. Otherwise it retrieves the object by UDO name and
 * key and caches it, replacing the previous one of that type. Select has no branch for new
 * objects. Update sends the cached object after copying form values onto it, so it needs a prior
 * Select or PutNewObjectIntoSession. Insert returns the new key read from the reply payload.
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
    public class SessionUDOObjectSource<T> where T : UdoObject, new()
    {
        public const string CURRENT_UDOOBJECT_UPDATEOBJECTS_SESSION_KEY = "currentUDOObjectUpdateObjects.SessionKey";
        /// <summary>
        /// Has the same value as in the B1 and UDT sources, so one unit of work serves all of them.
        /// </summary>
        public const string UNITOFWORK_SESSION_KEY = "UOW.SessionKey";

        public static T Select(string key, string udoName)
        {
            IDictionary<string, UdoObject> collection = GetObjectCollection();
            
            string typeFullName = typeof(T).ToString();
            UdoObject obj = collection.ContainsKey(typeFullName) ? collection[typeFullName] : null;
            // A different key replaces the cached object of this type.
            if ( obj == null || obj.ObjectKey != key)
            {
                //Not in memory, get it again and update
                obj = UnitOfWork.RetrieveUdoObject<T>(udoName, key);
				
                collection[typeFullName] = obj;
            }
            return (T)obj;
        }

        private static IDictionary<string, UdoObject> GetObjectCollection()
        {
            IDictionary<string, UdoObject> collection = (IDictionary<string, UdoObject>)HttpContext.Current.Session[CURRENT_UDOOBJECT_UPDATEOBJECTS_SESSION_KEY];
            if (collection == null)
            {
                collection = new Dictionary<string, UdoObject>();
                HttpContext.Current.Session.Add(CURRENT_UDOOBJECT_UPDATEOBJECTS_SESSION_KEY, collection);
            }
            return collection;
        }
		
        public static void Update(T formObj)
        {
            //Get UDOObject from Session
            T existingObj = GetB1ObjectFromSession();
			Utility.Copy(formObj, existingObj);
			
            // The UDO name and key come from the cached object, so the record updated is the one
            // Select loaded.
            B1Data res = UnitOfWork.UpdateUdoObject<T>(existingObj, existingObj.UdoName, existingObj.ObjectKey);
			if (res.Status == B1Status.ERROR)
            {
                throw new Exception(res.ErrorMessage);
            }
        }

        public static string Insert(T obj)
        {
            B1Data result = UnitOfWork.InsertUdoObject<T>(obj, obj.UdoName);
            // Only an ERROR status throws. Any other status falls through to reading the key.
            if (result.Status == B1Status.ERROR)
            {
                throw new Exception(result.ErrorMessage);
            }
            // The path has no prefix, so it matches only elements in no namespace. If the payload
            // has no such node, the result is an empty string.
            return result.GetXPathValueFromPayload("/UDOEntryUpdate/key");
        }

        //Session has a collection of T update objects (should only ever be 1 per type, but can have more)
        public static T GetB1ObjectFromSession()
        {
            IDictionary<string, UdoObject> collection = GetObjectCollection();

            string typeFullName = typeof(T).ToString();
            if (!collection.ContainsKey(typeFullName))
            {
                // Returns null when no object of this type has been cached in the session.
                return default(T);
            }
            return (T)collection[typeFullName];
        }

        public static void PutNewObjectIntoSession(T newObj)
        {
            string typeFullName = typeof(T).ToString();
            IDictionary<string, UdoObject> collection = GetObjectCollection();
            collection[typeFullName] = newObj;
        }

        private static IUnitOfWork UnitOfWork
        {
            get
            {
                IUnitOfWork uow = (IUnitOfWork)HttpContext.Current.Session[UNITOFWORK_SESSION_KEY];
                if (uow == null)
                {
                    // Created once and stored in the session for later calls.
                    uow = UnitOfWorkFactory.StartNew();
                    HttpContext.Current.Session.Add(UNITOFWORK_SESSION_KEY, uow);
                }

                return uow;
            }
        }
    }
}
