using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities.Xml;

namespace B1WebClientAPI.Utilities.Serializers
{
    /// <summary>
    /// An XML serializer and deserializer for Eav Objects
    /// </summary>
    public class B1QueryXmlSerializer
    {
        /// <summary>
        /// Serializes Eav Objects into XML
        /// </summary>
        /// <param name="o">The Eav Object to serialize</param>
        /// <returns>The XML version of the Gebneric Objects</returns>
        public XElement Serialize(EavObject o)
        {
            throw new NotSupportedException("Serialization of a query is not supported");
        }

        /// <summary>
        /// Deserializes XML into an Eav Object
        /// </summary>
        /// <param name="doc">The XML being deserialized</param>
        /// <returns>The Eav Object</returns>
        public IEnumerable<EavObject> Deserialize(XDocument doc)
        {
            // Lazy query: the column list is read once for each row enumerated, and again each
            // time the result is enumerated.
            var columns = doc.Descendants("column").Select(o => new EavAttribute
            {
                Name = o.GetAttributeStringValue("name"),
                Type = o.GetAttributeStringValue("type"),
                IsKey = o.GetAttributeBooleanValue("key")
            });

            return doc.Descendants("row").Select(o => new EavObject
            {
                Attributes = columns.Select(c => new EavAttribute
                {
                    Name = c.Name,
                    Value = o.GetElementStringValue(c.Name),
                    Type = c.Type,
                    IsKey = c.IsKey
                }).ToList()
            });

        }
    }
}
