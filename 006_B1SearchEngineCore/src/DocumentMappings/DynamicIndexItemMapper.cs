/*
 * Lucene document mapper that extends reflection-based mapping. Every key/value pair an
 * IDynamicIndexable source exposes is added as its own stored field, and the reflected properties
 * are mapped after that. Reading a document back into an object uses the base mapping unchanged.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Linq;
using Lucene.Net.Linq.Mapping;
using B1SearchEngine.Models.Interfaces;
using System;
using System.Collections.Generic;
using Version = Lucene.Net.Util.LuceneVersion;



namespace B1SearchEngine.Core.DocumentMappings
{
    public class DynamicIndexItemMapper<T> : ReflectionDocumentMapper<T> where T:new()
    {
        public DynamicIndexItemMapper(Version version) : base(version)
        {
        }
        public DynamicIndexItemMapper(Version version, Analyzer externalAnalyzer) : base(version, externalAnalyzer)
        {
            
        }
        /// <summary>
        /// Extends the standard ToDocument behavior for object that implement IDynamicIndex.
        /// </summary>
        public override void ToDocument(T source, Document target)
        {
            // Sources that don't implement IDynamicIndexable skip this step and get only the
            // reflected fields.
            IDynamicIndexable dynamicIndexTarget = source as IDynamicIndexable;
            if (dynamicIndexTarget != null)
            {
                foreach (KeyValuePair<string, string> dynamicField in dynamicIndexTarget.IndexFields)
                {
                    // A null value is stored as an empty string. Null or empty values are stored
                    // but not indexed, so they can't be matched, while other values are analyzed
                    // with the field's analyzer.
                    target.Add(new Field(dynamicField.Key, dynamicField.Value ?? string.Empty, Field.Store.YES, string.IsNullOrEmpty(dynamicField.Value) ? Field.Index.NO : Field.Index.ANALYZED));
                }
            }
            base.ToDocument(source, target);
        }
        public override void ToObject(Document source, IQueryExecutionContext context, T target)
        {
            base.ToObject(source, context, target);
        }
    }
}
