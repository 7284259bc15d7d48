namespace B1ServerEnabler.Utils.DTO
{
    using System.Collections.Generic;

    /// <summary>
    /// A user-defined field as CUFD and UFD1 describe it.
    /// </summary>
    public class UDFMeta : FieldMeta
    {
        public int FieldNumber { get; set; }
        public B1UDFTypeEnum UDFType { get; set; }
        public B1EditTypeEnum EditType { get; set; }
        public int MaxSize { get; set; }
        public string DefaultValueString { get; set; }
        public bool IsRequired { get; set; }
        public bool IsIndexed { get; set; }
        public string LinkedTable { get; set; }
        public int LinkedFieldNumber { get; set; }
        public List<UDFValidValue> ValidValues { get; set; } = new List<UDFValidValue>();
    }
}
