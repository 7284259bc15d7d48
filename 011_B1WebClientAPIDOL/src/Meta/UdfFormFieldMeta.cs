/*
 * Plain settable holder pairing a form label and required and active flags with a UDFMeta record.
 */
using B1ServerEnabler.Utils.DTO;

namespace B1WebClientAPI.DOL.Meta
{
    public class UdfFormFieldMeta
    {
        public string Label { get; set; }
        public bool IsRequired { get; set; }
        public bool IsActive { get; set; }
        public UDFMeta B1FieldMetaData { get; set; }
    }
}
