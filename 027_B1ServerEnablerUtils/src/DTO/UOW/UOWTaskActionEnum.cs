namespace B1ServerEnabler.Utils.DTO.UOW
{
    using System.Xml.Serialization;

    /// <summary>
    /// What a unit-of-work task does; on the wire "insert" or "update". I and U are the same
    /// values under the enabler's short names.
    /// </summary>
    public enum UOWTaskActionEnum
    {
        [XmlEnum("insert")]
        Insert,
        [XmlEnum("update")]
        Update,
        I = Insert,
        U = Update
    }
}
