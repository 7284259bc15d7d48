// Stand-in for Lucene.Net.Linq's mapping attributes, written from their callers in 007 (DynamicIndexItem, IndexItem).
using System;

namespace Lucene.Net.Linq.Mapping
{
    public enum StoreMode { Yes, No }

    public enum IndexMode { Analyzed, NotAnalyzed }

    /// <summary>Maps a property onto a Lucene field; properties without it are mapped with the defaults.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldAttribute : Attribute
    {
        public FieldAttribute() { }
        public FieldAttribute(IndexMode indexMode) { IndexMode = indexMode; }

        public IndexMode IndexMode { get; set; } = IndexMode.Analyzed;
        public StoreMode Store { get; set; } = StoreMode.Yes;
        public bool Key { get; set; }
        /// <summary>Analyzer type, made with a (LuceneVersion) or a parameterless constructor.</summary>
        public Type Analyzer { get; set; }
        /// <summary>A TypeConverter type turning the value to and from the stored string.</summary>
        public Type Converter { get; set; }
    }

    /// <summary>Leaves a property out of the document.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreFieldAttribute : Attribute { }
}
