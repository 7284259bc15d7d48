namespace B1ServerEnabler.Utils.DTO
{
    using System.Collections.Generic;

    public class B1ObjectChildCollection
    {
        public string Name { get; set; }
        public string ElementName { get; set; }
        public List<FieldMeta> BaseFields { get; set; }
    }
}
