/*
 * Defines the document shapes that Lucene.Net.Linq maps to index fields through attributes. One
 * shape is a dynamic document with a key, tags, search text, a timestamp and object data; the
 * other is a fixed item shape. An ExpandoObject becomes a DynamicIndexItem by a JSON round trip.
 * Tags are split by a comma-only tokenizer, and price lists are held as JSON text by a type
 * converter.
 */
using B1SearchEngine.Models.Interfaces;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Linq.Mapping;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace B1SearchEngine.Models
{
    public class DynamicIndexItem : IDynamicIndexable
    {
        public DynamicIndexItem()
        {
            // Starting with an empty dictionary keeps IndexFields non-null unless a caller later
            // assigns null.
            IndexFields = new Dictionary<string, string>();
        }

        /// <summary>
        /// Kept off the Lucene document, so these values are never indexed directly from this
        /// property.
        /// </summary>
        [IgnoreField]
        public IDictionary<string, string> IndexFields { get; set; }

        [Field(Analyzer = typeof(TagsAnalyzer), Store = StoreMode.Yes)]
        public string Tags { get; set; }
        /// <summary>
        /// Marks the document key that Lucene.Net.Linq uses to identify a document.
        /// </summary>
        [Field(Key = true)]
        public string Key { get; set; }

        [Field(Analyzer = typeof(StandardAnalyzer))]
        public string SearchText { get; set; }

        [Field(Lucene.Net.Linq.Mapping.IndexMode.Analyzed, Store = StoreMode.Yes)]
        public long B1TimeStamp { get; set; }

        [Field(Lucene.Net.Linq.Mapping.IndexMode.Analyzed, Store = StoreMode.Yes)]
        public string ObjectData { get; set; }
    }

    public static class ExpandoExtensions
    {
        public static DynamicIndexItem ToDynamicIndexable(this ExpandoObject expando, IndexOptions options)
        {
            // The expando is serialized to JSON text and then read back, so the options-aware
            // converter works on JSON tokens rather than on the dynamic object.
            return JsonConvert.DeserializeObject<DynamicIndexItem>(JsonConvert.SerializeObject(expando),new DynamicIndexItemConverter(options));
        }
    }

    public class TagsAnalyzer : Lucene.Net.Analysis.Analyzer
    {

        // Lucene 4.8 reuses the components per thread itself (the old ReusableTokenStream's job).
        protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
        {
            // The tokenizer is the whole chain, with no lowercasing or other filter. Tags
            // therefore match only with the same case and spacing.
            return new TokenStreamComponents(new CommaTokenizer(reader));
        }
    }
    public class CommaTokenizer : Lucene.Net.Analysis.Util.CharTokenizer
    {
        private TextReader reader;

        public CommaTokenizer(TextReader reader)
            : base(Lucene.Net.Util.LuceneVersion.LUCENE_30, reader)
        {
            this.reader = reader;
        }

        protected override bool IsTokenChar(int c)
        {
            // Every character except a comma belongs to a token. For example, "red, blue" yields
            // "red" and " blue", keeping the leading space.
            return c != ',';
        }
    }

    public class IndexItem
    {
        public string FrgnName { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItmsGrpNam { get; set; }
        public decimal OnHand { get; set; }
        public string Tags { get; set; }
        /// <summary>
        /// The array is kept in one field as JSON text, produced and parsed by
        /// JsonConverter&lt;T&gt;.
        /// </summary>
        [Field(Converter = typeof(JsonConverter<Pricelist[]>))]
        public Pricelist[] PriceLists { get; set; }
        public string SalUnitMsr { get; set; }

        [Field(Analyzer = typeof(StandardAnalyzer))]
        public string SearchText
        {
            get
            {
                // Null parts become empty strings. With ItemName "Bolt", ItemCode "B1", a null
                // group and FrgnName "Perno", this gives "Bolt B1  Perno", with a double space.
                return string.Join(" ", ItemName, ItemCode, ItmsGrpNam, FrgnName);
            }
        }
    }

    public class Pricelist
    {
        public string Currency { get; set; }
        public decimal Factor { get; set; }
        public string ListName { get; set; }
        public decimal Price { get; set; }
    }


    public class JsonConverter<T> : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Only string input is parsed as JSON; any other input type falls to the base
                // converter.
                return JsonConvert.DeserializeObject<T>(value.ToString());
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The destination type is not consulted; the value is always returned as JSON text.
            return JsonConvert.SerializeObject(value);
        }
    }
}
