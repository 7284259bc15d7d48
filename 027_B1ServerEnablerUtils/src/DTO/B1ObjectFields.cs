namespace B1ServerEnabler.Utils.DTO
{
    using System.Collections.Generic;

    /// <summary>
    /// The fields of a B1 object: those of its header table and, per child table, those of its
    /// rows.
    /// </summary>
    public class B1ObjectFields : BaseSerializable<B1ObjectFields>
    {
        public List<FieldMeta> BaseFields { get; set; } = new List<FieldMeta>();
        public List<B1ObjectChildCollection> ChildCollections { get; set; } = new List<B1ObjectChildCollection>();
    }
}
