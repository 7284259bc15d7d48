namespace B1ServerEnabler.Utils.DTO
{
    using System.Xml.Serialization;

    /// <summary>
    /// Metadata of one field of a B1 object: a base field (BaseFieldMeta, kept as XML in the
    /// ZEDS_OBJECTMETA table) or a user-defined one (UDFMeta). Stored and sent as
    /// &lt;FieldMeta xsi:type="..."&gt;.
    /// </summary>
    [XmlInclude(typeof(BaseFieldMeta))]
    [XmlInclude(typeof(UDFMeta))]
    public class FieldMeta : BaseSerializable<FieldMeta>
    {
        public string B1TableName { get; set; }
        public string FieldName { get; set; }
        public string Description { get; set; }
    }
}
