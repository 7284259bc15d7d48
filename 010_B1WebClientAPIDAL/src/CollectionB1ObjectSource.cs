/*
 * Reads and edits one child collection of the TParent business object cached in the session. The
 * collection is found by reflection through the property named by collectionName. Insert and
 * Update change only that in-memory list and send nothing to the server. The parent must already
 * be cached by SessionB1ObjectSource<TParent>.
 */
using System.Collections.Generic;
using System.Linq;
using B1WebClientAPI.DOL;
using System.Reflection;
using B1ServerEnabler.Utils.DTO;

namespace B1WebClientAPI.DAL
{
    public class CollectionB1ObjectSource<TParent, TChild>
        where TParent : B1Object, new()
        where TChild : B1Object, new()
    {
        /// <summary>
        /// When INCLUDED_UDFS is given, each child gets it as IncludedUDFs. A child with no
        /// user-defined values also gets one empty-valued attribute for each entry whose value is
        /// not null.
        /// </summary>
        public static IEnumerable<TChild> Select(
            string parentKey, string collectionName, string UDF_META_KEY = null, Dictionary<string, UDFMeta> INCLUDED_UDFS = null)
        {
            ICollection<TChild> childCollection = GetCollection(parentKey, collectionName);

            if (INCLUDED_UDFS != null)
            {
                foreach (var child in childCollection)
                {
                    child.IncludedUDFs = INCLUDED_UDFS;
                    if (child.UserDefinedAttributes.Count == 0)
                    {
                        child.UserDefinedAttributes = INCLUDED_UDFS
                            .Where(p => p.Value != null)
                            .Select(t => new EavAttribute { Name = t.Key, Value = string.Empty }).ToList();
                    }
                }
            }
			return childCollection.AsEnumerable();
        }

        public static IEnumerable<TChild> Select(string parentKey, string collectionName)
        {
            ICollection<TChild> childCollection = GetCollection(parentKey, collectionName);
            return childCollection.AsEnumerable();
        }

        public static void Update(TChild formObj)
        {
            // The child is matched by CollectionKey only. Utility.Copy is given formObj first and
            // the cached child second, and then the attribute list is reassigned directly.
            TChild existingObj = CollectionB1ObjectSource<TParent, TChild>.GetCollection(formObj.ParentType.ToString(), formObj.ParentCollectionName).Where(c => c.CollectionKey == formObj.CollectionKey).FirstOrDefault();
            Utility.Copy<TChild>(formObj, existingObj);
            existingObj.UserDefinedAttributes = formObj.UserDefinedAttributes;
        }

        public static void Insert(TChild formObj)
        {
            // Example: existing keys 0, 1 and 4 give 5. Gaps left by removed children are never
            // reused.
            ICollection<TChild> collection = CollectionB1ObjectSource<TParent, TChild>.GetCollection(formObj.ParentType.ToString(), formObj.ParentCollectionName);
            // The key is one more than the highest existing key, or 0 for the first child.
            formObj.CollectionKey = collection.Count == 0 ? 0 : collection.Max(c => c.CollectionKey) + 1;
            collection.Add(formObj);
        }

        private static ICollection<TChild> GetCollection(string parentTypeStr, string collectionName)
        {
            // If no parent is cached, this is default(TParent). A property name that does not
            // exist makes GetProperty return null. The property's value must implement
            // ICollection<TChild>, or the cast throws.
            TParent parentObj = SessionB1ObjectSource<TParent>.GetB1ObjectFromSession();

            // Reflection: Get Collection attribute based on the string name of the property
            PropertyInfo collectionProperty = typeof(TParent).GetProperty(collectionName);
            return (ICollection<TChild>)collectionProperty.GetValue(parentObj, null);
        }

    }
}
