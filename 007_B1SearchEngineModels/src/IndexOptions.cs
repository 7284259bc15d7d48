/*
 * Holds the JSON-bound settings for an index: which source field is the key, which holds the
 * timestamp, which fields are indexed and how, where tags come from, the batch size and the folder
 * for index files. Each property reads its value from the JSON name given in its attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace B1SearchEngine.Models
{
    using Newtonsoft.Json;

    public class IndexOptions
    {
        /// <summary>
        /// Starts at the relative folder "Indexes\", so the path has a value even when the JSON
        /// omits it.
        /// </summary>
        string _indexFilesBasePath = BASE_INDEX_LOCATION;
        const string BASE_INDEX_LOCATION = @"Indexes\";

        [JsonProperty(PropertyName = "KeyField")]
        public string KeyField { get; set; }

        [JsonProperty(PropertyName = "TagsCollection")]
        public TagOptions TagsCollection { get; set; }

        [JsonProperty(PropertyName = "IndexedFields")]
        public IEnumerable<IndexField> IndexedFields { get; set; }

        [JsonProperty(PropertyName = "ReindexBatchSize")]
        public int ReindexBatchSize { get; set; }

        [JsonProperty(PropertyName = "B1TimeStampField")]
        public string B1TimeStampField { get; set; }

        [JsonProperty(PropertyName = "IndexFilesBasePath")]
        public string IndexFilesBasePath
        {
            get
            {
                return _indexFilesBasePath;
            }
            set
            {
                // A null or empty value is ignored, so an explicit "" or null in JSON keeps the
                // previous path rather than clearing it.
                if(!string.IsNullOrEmpty(value))
                {
                    _indexFilesBasePath = value;
                }
            }
        }
    }

    /// <summary>
    /// Describes one indexed field by its source name, display name, analyzer name (held as text)
    /// and whether it is sortable.
    /// </summary>
    public class IndexField
    {
        [JsonProperty(PropertyName = "Analyzer")]
        public string Analyzer { get; set; }

        [JsonProperty(PropertyName = "FieldName")]
        public string FieldName { get; set; }
        
        [JsonProperty(PropertyName = "FriendlyName")]
        public string FriendlyName { get; set; }

        [JsonProperty(PropertyName = "Sortable")]
        public bool Sortable { get; set; }
    }

    /// <summary>
    /// Names the collection and field that tags are taken from.
    /// </summary>
    public class TagOptions
    {
        [JsonProperty(PropertyName = "CollectionName")]
        public string CollectionName { get; set; }

        [JsonProperty(PropertyName = "TagField")]
        public string TagField { get; set; }
    }


}
