using System;
using System.Collections.Generic;
using System.Linq;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL.Reflection;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// Base of a typed business object mapped by the B1Object* attributes. Attributes and
    /// Collections keep every field and collection read from the enabler; those with no property
    /// whose names start with "U_" are also kept as user-defined.
    /// </summary>
    public class B1Object
    {
        public B1Object()
        {
            // A new object holds a full record, so it can be inserted; a read sets the mode it was
            // read in.
            AccessType = B1ObjectActionType.FullRecord;
            Attributes = new List<EavAttribute>();
            Collections = new List<EavCollection>();
            UserDefinedAttributes = new List<EavAttribute>();
            UserDefinedCollections = new List<EavCollection>();
        }

        public B1ObjectActionType AccessType { get; set; }

        /// <summary>
        /// The position of this object in its parent's collection.
        /// </summary>
        public int CollectionKey { get; set; }

        public List<EavAttribute> Attributes { get; set; }
        public List<EavCollection> Collections { get; set; }
        public List<EavAttribute> UserDefinedAttributes { get; set; }
        public List<EavCollection> UserDefinedCollections { get; set; }

        /// <summary>
        /// The user-defined fields a page works with, by field name; null sends none back.
        /// </summary>
        public Dictionary<string, UDFMeta> IncludedUDFs { get; set; }

        /// <summary>
        /// The user-defined fields written back with the object: those named in IncludedUDFs.
        /// </summary>
        public IEnumerable<EavAttribute> IncludedUserDefinedAttributes
        {
            get
            {
                return IncludedUDFs == null ? Enumerable.Empty<EavAttribute>()
                    : UserDefinedAttributes.Where(a => IncludedUDFs.ContainsKey(a.Name));
            }
        }

        public B1ObjectType B1ObjectType
        {
            get { return GetType().GetObjectType(); }
        }

        /// <summary>
        /// The B1ObjectKey values in KeyOrder joined with "~", as the enabler reads keys; null when
        /// no key is set.
        /// </summary>
        public string ObjectKey
        {
            get { return this.GetKeyString<B1ObjectKeyAttribute>(k => k.KeyOrder); }
        }

        public virtual Type ParentType
        {
            get { return null; }
        }

        public virtual string ParentCollectionName
        {
            get { return null; }
        }
    }
}
