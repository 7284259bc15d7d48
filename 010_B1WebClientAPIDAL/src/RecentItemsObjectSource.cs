/*
 * Keeps the recently opened items in the session as a dictionary from a caller-chosen key to a
 * name and URL. The dictionary is created and stored the first time it is asked for.
 */
using System.Collections.Generic;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DAL;
using System.Web;
namespace B1WebClientAPI.DAL
{
    public class RecentItemsObjectSource
    {
        public const string CURRENT_RECENT_OBJECTS_SESSION_KEY = "currentRecentObjects.SessionKey";
        public const string CURR_BP_KEY = "BPSESSKEY"; 
        public const string CURR_OPP_KEY = "OPPSESSKEY"; 
        private IDictionary<string, string> recentItems;

        public static IDictionary<string, RecentItem> Select()
        {
            return GetObjectCollection();
        }

        private static IDictionary<string, RecentItem> GetObjectCollection()
        {
            IDictionary<string, RecentItem> collection = 
                (IDictionary<string, RecentItem>)HttpContext.Current.Session[CURRENT_RECENT_OBJECTS_SESSION_KEY];
            if (collection == null)
            {
                collection = new Dictionary<string, RecentItem>();
                // Session.Add stores the new dictionary, so later calls in the same session get
                // this same instance.
                HttpContext.Current.Session.Add(CURRENT_RECENT_OBJECTS_SESSION_KEY, collection);
            }
            return collection;
        }

        public static void PutNewObjectIntoSession(string name, string url, string key)
        {
            RecentItem newObj = new RecentItem();
            // Code is always set to an empty string here, and only Name and URL carry data.
            newObj.Code = "";
            newObj.Name = name;
            newObj.URL = url;
            IDictionary<string, RecentItem> collection = GetObjectCollection();
            // The indexer replaces any item already stored under the same key instead of adding a
            // duplicate.
            collection[key] = newObj;
        }
    }

    public class RecentItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string URL { get; set; }
    }
}
