namespace B1ServerEnabler.Utils.DTO
{
    /// <summary>
    /// A field of a B1 table; a field of a child table names its parent table and the element
    /// its rows sit under.
    /// </summary>
    public class BaseFieldMeta : FieldMeta
    {
        public string B1ParentTableName { get; set; }
        public string B1ParentElement { get; set; }
    }
}
