/*
 * Data shapes for variant items. Up to four attributes, each a field and a display name, are
 * grouped per item or cached per code and language. A grid transfer object pairs header texts with
 * rows that carry four attribute values.
 */
using System.Collections.Generic;

namespace melriNex.Objects
{
    public class VariantTypeObj
    {
        public VariantAttribute Attribute1 { get; set; }
        public VariantAttribute Attribute2 { get; set; }
        public VariantAttribute Attribute3 { get; set; }
        public VariantAttribute Attribute4 { get; set; }
    }

    public class VariantCache
    {
        public string Code { get; set; }
        public string Langauage { get; set; }
        public VariantTypeObj Details { get; set; }
    }

    public class VariantAttribute
    {
        public string Field { get; set; }
        public string Name { get; set; }
    }

    public class VariantWebItemDTO
    { 
        public List<string> GridHeaders { get; set; }
        public List<VariantItem> Items { get; set; }
    }

    public class VariantItem
    { 
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string Attrib1 { get; set; }
        public string Attrib2 { get; set; }
        public string Attrib3 { get; set; }
        public string Attrib4 { get; set; }
    }

    public class VariantWebItem
    {
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public VariantTypeObj Details { get; set; }

        /// <summary>
        /// Fields is a free-form map kept alongside the four fixed attribute slots in Details.
        /// </summary>
        public Dictionary<string, string> Fields { get; set; }
    }
}
