/*
 * Builds a DynamicIndexItem from a JSON object, using the field paths in the IndexOptions given at
 * construction; writing JSON back is not supported. ReadJson collects the configured fields, the
 * key, the timestamp and the tags, then joins the field values into the search text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace B1SearchEngine.Models
{
    public class DynamicIndexItemConverter : JsonConverter
    {
        private IndexOptions _options;

        public DynamicIndexItemConverter(IndexOptions options)
        {
            this._options = options;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObj = JObject.Load(reader);
            // A path that matches nothing maps to an empty string, so each configured field gets
            // an entry; duplicate field names make ToDictionary throw.
            var fields = _options.IndexedFields.ToDictionary(selector => selector.FieldName, selector =>
            jObj.SelectTokens(selector.FieldName).Count() > 0 ? jObj.SelectToken(selector.FieldName).ToString() : string.Empty);

            var key = (string)jObj.SelectToken(_options.KeyField);
            var b1TimeStamp = (string)jObj.SelectToken(_options.B1TimeStampField);
            long b1TimeStampValue = -1;
            // A missing or non-numeric timestamp leaves the value at 0, since TryParse overwrites
            // the -1.
            long.TryParse(b1TimeStamp, out b1TimeStampValue);
            var tags = string.Empty;
            var tagToken = jObj.SelectToken(_options.TagsCollection.CollectionName);
            if (tagToken != null && tagToken.Count() > 0)
            {
                // A lone tag object is wrapped in brackets so it deserializes like an array.
                var tagsData = JsonConvert.DeserializeObject<IEnumerable<IDictionary<string, object>>>
                    (tagToken.ToString().StartsWith("[") ? tagToken.ToString() : string.Format("[{0}]", tagToken.ToString()))
                    .Select(x => x[_options.TagsCollection.TagField] as string).ToList();
                var tagIndex = 0;
                foreach (var tag in tagsData)
                {
                    // Tags become tag0, tag1 and so on; a configured field with such a name makes
                    // Add throw.
                    fields.Add(string.Format("tag{0}", tagIndex++), tag);
                }
                tags = string.Join(",", tagsData);
            }

            return new DynamicIndexItem
            {
                Key = key,
                B1TimeStamp = b1TimeStampValue,
                SearchText = string.Join(" ", fields.Values),
                ObjectData = jObj.ToString(Formatting.None),
                IndexFields = fields,
                Tags = tags
            };
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DynamicIndexItem);
        }
    }
}
