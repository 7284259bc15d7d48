// Stand-in for Lucene.Net.Linq's ReflectionDocumentMapper<T>, written from its callers in 006 (DynamicIndexItemMapper, SearchIndex).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Documents;
using Lucene.Net.Linq.Analysis;
using Lucene.Net.Linq.Mapping;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Util;

namespace Lucene.Net.Linq
{
    /// <summary>Passed to ToObject; the stand-in's queries carry nothing in it.</summary>
    public interface IQueryExecutionContext { }

    /// <summary>Writes every public property of T (less [IgnoreField] ones) as a field, and reads them back.</summary>
    public class ReflectionDocumentMapper<T>
    {
        private readonly (PropertyInfo Property, FieldAttribute Field)[] _fields;

        public PerFieldAnalyzer Analyzer { get; }

        public ReflectionDocumentMapper(LuceneVersion version) : this(version, null) { }

        public ReflectionDocumentMapper(LuceneVersion version, Analyzer externalAnalyzer)
        {
            var defaultAnalyzer = externalAnalyzer ?? new KeywordAnalyzer();
            Analyzer = new PerFieldAnalyzer(defaultAnalyzer);
            _fields = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetCustomAttribute<IgnoreFieldAttribute>() == null)
                .Select(p => (p, p.GetCustomAttribute<FieldAttribute>() ?? new FieldAttribute()))
                .ToArray();
            foreach (var f in _fields)
            {
                Analyzer.AddAnalyzer(f.Property.Name, f.Field.Analyzer == null ? defaultAnalyzer : CreateAnalyzer(f.Field.Analyzer, version));
            }
        }

        private static Analyzer CreateAnalyzer(Type type, LuceneVersion version)
        {
            return type.GetConstructor(new[] { typeof(LuceneVersion) }) != null
                ? (Analyzer)Activator.CreateInstance(type, version)
                : (Analyzer)Activator.CreateInstance(type);
        }

        public virtual void ToDocument(T source, Document target)
        {
            foreach (var f in _fields)
            {
                var value = f.Property.GetValue(source);
                if (value == null) continue;
                var text = f.Field.Converter != null
                    ? ((TypeConverter)Activator.CreateInstance(f.Field.Converter)).ConvertToInvariantString(value)
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
                var type = new FieldType { IsIndexed = true, IsTokenized = f.Field.IndexMode == IndexMode.Analyzed, IsStored = f.Field.Store == StoreMode.Yes };
                target.Add(new Field(f.Property.Name, text, type));
            }
        }

        public virtual void ToObject(Document source, IQueryExecutionContext context, T target)
        {
            foreach (var f in _fields.Where(x => x.Property.CanWrite))
            {
                var text = source.Get(f.Property.Name);
                if (text == null) continue;
                var value = f.Field.Converter != null
                    ? ((TypeConverter)Activator.CreateInstance(f.Field.Converter)).ConvertFromInvariantString(text)
                    : Convert.ChangeType(text, f.Property.PropertyType, CultureInfo.InvariantCulture);
                f.Property.SetValue(target, value);
            }
        }

        /// <summary>The documents holding the same [Field(Key = true)] values as item; null when T has no key.</summary>
        internal Query KeyQuery(T item)
        {
            var keys = _fields.Where(f => f.Field.Key).ToArray();
            if (keys.Length == 0) return null;
            var query = new BooleanQuery();
            foreach (var f in keys)
            {
                query.Add(new TermQuery(new Term(f.Property.Name, Convert.ToString(f.Property.GetValue(item), CultureInfo.InvariantCulture) ?? string.Empty)), Occur.MUST);
            }
            return query;
        }
    }
}
