/*
 * Same in-session child-collection access as the B1 version, but for user-defined objects whose
 * parent is cached by SessionUDOObjectSource<TParent>. The collection property is found by
 * reflection from collectionName. Select can return the whole list or filter it by CollectionKey.
 * Insert and Update change only the cached list.
 */
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.DOL;
using System.Reflection;
using B1ServerEnabler.Utils.DTO;

namespace B1WebClientAPI.DAL
{
    public class CollectionUDOObjectSource<TParent, TChild>
        where TParent : UdoObject, new()
        where TChild : UdoObject, new()
    {
        public static IEnumerable<TChild> Select(string parentKey, string collectionName)
        {
            ICollection<TChild> childCollection = GetCollection(parentKey, collectionName);
            return childCollection.AsEnumerable();
        }

        /// <summary>
        /// If no child has childKey, the result is empty rather than null.
        /// </summary>
        public static IEnumerable<TChild> Select(string parentKey, string collectionName, int childKey)
        {
            // CollectionKey is unique within the collection, so this gives at most one child.
            IEnumerable<TChild> childCollection = GetCollection(parentKey, collectionName).Where(c => c.CollectionKey == childKey);
            return childCollection.AsEnumerable();
        }

        public static void Update(TChild formObj)
        {
            // The cached child is chosen by CollectionKey. It receives formObj's values through
            // Utility.Copy and takes formObj's attribute list by reference.
            TChild existingObj = CollectionUDOObjectSource<TParent, TChild>.GetCollection( formObj.ParentType.ToString( ), formObj.ParentCollectionName).Where( c => c.CollectionKey == formObj.CollectionKey).FirstOrDefault();
            Utility.Copy<TChild>(formObj, existingObj);
            existingObj.UserDefinedAttributes = formObj.UserDefinedAttributes;
        }

        public static void Insert(TChild formObj)
        {
            // Example: keys 0 and 2 give 3. An empty collection starts at 0.
            ICollection<TChild> collection = CollectionUDOObjectSource<TParent, TChild>.GetCollection( formObj.ParentType.ToString( ), formObj.ParentCollectionName);
            // The key is one more than the highest existing key, or 0 for the first child.
            formObj.CollectionKey = collection.Count == 0 ? 0 : collection.Max( c => c.CollectionKey ) + 1;
            collection.Add( formObj );
        }

        private static ICollection<TChild> GetCollection(string parentTypeStr, string collectionName)
        {
            // The parent comes from the session cache. If Select has not cached it yet, the
            // reflection read below has no instance to read from.
            TParent parentObj = SessionUDOObjectSource<TParent>.GetB1ObjectFromSession();

            // Reflection: Get Collection attribute based on the string name of the property
            PropertyInfo collectionProperty = typeof(TParent).GetProperty(collectionName);
            return (ICollection<TChild>)collectionProperty.GetValue(parentObj, null);
        }

    }
}
