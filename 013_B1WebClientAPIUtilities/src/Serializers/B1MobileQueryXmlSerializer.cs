using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Types;
using B1WebClientAPI.Utilities.Xml;

namespace B1WebClientAPI.Utilities.Serializers
{
    /// <summary>
    /// An XML serializer and deserializer for Eav Objects
    /// </summary>
    public class B1MobileQueryXmlSerializer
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
        public IEnumerable<MobileEavObject> Deserialize(XDocument doc)
        {
            var columns = doc.Descendants("column").Select(o => new MobileEavAttribute
            {
                Name = o.GetAttributeStringValue("name"),
                Alias = o.GetAttributeStringValue("alias"),
            Type = o.GetAttributeStringValue("type"),
                IsKey = o.GetAttributeBooleanValue("key")
            });

            // Columns are evaluated again for each row, because the column query is lazy; each row
            // gets one attribute per column, with null for a column the row lacks.
            return doc.Descendants("row").Select(o => new MobileEavObject
            {
                Attributes = columns.Select(c => new MobileEavAttribute
                {
                    Name = c.Name,
                    Value = FormatValue(c.Alias, o.GetElementStringValue(c.Name)),
                    Type = c.Type,
                    IsKey = c.IsKey,
                    ColumnType = DetermineMetaType(c.Alias),
                    Alias = FilterConventionSymbols(c.Alias)
                }).ToList()
            });

        }

        private MobileColumnType DetermineMetaType(string alias)
        {
            // Checks run in this order, so an alias holding both "!" and "*" counts as Header. A
            // null alias throws.
            if (alias.Contains("!"))
                return MobileColumnType.Header;
            if (alias.Contains("*"))
                return MobileColumnType.Summary;
            if (alias.Contains("^"))
                return MobileColumnType.Icon;
            if (alias.Contains(".Total"))
                return MobileColumnType.Total;
            return MobileColumnType.Default;
        }

        private string FormatValue(string alias, string value)
        {
            // decimal.Parse uses the current culture and throws on a non-numeric value; a null or
            // empty value is left as it is. "{0:C}" then formats with the current culture's
            // currency, e.g. 12.5 as "$12.50" under en-US.
            if (alias.Contains("$") && !String.IsNullOrEmpty(value))
            {
                var val = decimal.Parse(value);
                return String.Format("{0:C}", val);
            }
            return value;
        }

        private string FilterConventionSymbols(string alias)
        {
            // Only trailing markers are removed, so "Price$!" becomes "Price", while "!Price"
            // keeps its "!".
            return alias.TrimEnd('!', '*', '^', '$');
        }
    }
}
