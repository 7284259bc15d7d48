using System.Collections.Generic;

namespace B1WebClientAPI.DOL
{
    /// <summary>
    /// An untyped record as it travels on the wire: an element name, its field values and its
    /// child collections. Both lists start empty.
    /// </summary>
    public class EavObject
    {
        public EavObject()
        {
            Attributes = new List<EavAttribute>();
            Collections = new List<EavCollection>();
        }

        public string ElementName { get; set; }
        public IList<EavAttribute> Attributes { get; set; }
        public IList<EavCollection> Collections { get; set; }
    }

    /// <summary>
    /// One field: a null Value is a field sent or read as nil. Type and IsKey come from a query's
    /// column list.
    /// </summary>
    public class EavAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public bool IsKey { get; set; }
    }

    public class EavCollection
    {
        public string Name { get; set; }
        public IList<EavObject> Items { get; set; }
    }
}
