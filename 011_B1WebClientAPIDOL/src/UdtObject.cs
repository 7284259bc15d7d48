using System.Collections.Generic;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL.Reflection;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// A row of a user-defined table, mapped by the UdtObject* attributes. Fields read with no
    /// property whose names start with "U_" are kept as user-defined and written back as they are.
    /// </summary>
    public class UdtObject
    {
        public UdtObject()
        {
            Attributes = new List<EavAttribute>();
            Collections = new List<EavCollection>();
            UserDefinedAttributes = new List<EavAttribute>();
            UserDefinedCollections = new List<EavCollection>();
        }

        public int CollectionKey { get; set; }
        public List<EavAttribute> Attributes { get; set; }
        public List<EavCollection> Collections { get; set; }
        public List<EavAttribute> UserDefinedAttributes { get; set; }
        public List<EavCollection> UserDefinedCollections { get; set; }

        /// <summary>
        /// The table name; by default the class's element name.
        /// </summary>
        public virtual string UdtName
        {
            get { return GetType().GetElementName(); }
        }

        /// <summary>
        /// The UdtKey values in KeyOrder joined with "~"; null when no key is set.
        /// </summary>
        public string ObjectKey
        {
            get { return this.GetKeyString<UdtKeyAttribute>(k => k.KeyOrder); }
        }
    }
}
