/*
 * Defines a named CSV import template, made of parsing options, skip rules and a column map, that
 * round-trips through XML with one shared XmlSerializer. GetConfig turns the options into the
 * CsvConfiguration that TemplateCSVLoader hands to CsvReader. That configuration is built with the
 * current culture, so CsvHelper converts amounts by the server culture, while dates are parsed
 * separately with the invariant culture.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using CsvHelper.Configuration;

namespace B1ExpensePortal.BLL.CCImport
{
    public class CsvTemplateDef
    {
        /// <summary>
        /// Created once for the type, because building an XmlSerializer is costly; ToXML and
        /// LoadFromXML both use this instance.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(CsvTemplateDef));

        public string Name { get; set; }
        public string Description { get; set; }
        public string CreditCardName { get; set; }

        /// <summary>
        /// Config, SkipRowRules and ColumnMap start as new instances, so a template whose XML lacks
        /// those elements still has working defaults.
        /// </summary>
        private CsvTemplateConfig _config = new CsvTemplateConfig();
        public CsvTemplateConfig Config
        {
            get
            {
                return _config;
            }
            set
            {
                _config = value;
            }
        }

        private List<SkipRowRule> _skipRowRules = new List<SkipRowRule>();
        public List<SkipRowRule> SkipRowRules
        {
            get
            {
                return _skipRowRules;
            }
            set
            {
                _skipRowRules = value;
            }
        }
        /// <summary>
        /// True when at least one rule exists, which lets the loader skip rule evaluation entirely.
        /// </summary>
        public bool HasSkipRules
        {
            get
            {
                return SkipRowRules.Count > 0;
            }
        }


        private ColNumMap _map = new ColNumMap();
        public ColNumMap ColumnMap
        {
            get
            {
                return _map;
            }
            set
            {
                _map = value;
            }
        }
        /// <summary>
        /// Return a CsvHelper style configuration the correlates to this config.
        /// </summary>
        /// <returns></returns>
        public CsvConfiguration GetConfig()
        {
            // The header options (IgnoreHeaderWhiteSpace, IsHeaderCaseSensitive, TrimHeaders) and
            // HasExcelSeparator have no CsvHelper setting any more; the loader reads by column number.
            return new CsvConfiguration(System.Globalization.CultureInfo.CurrentCulture) {
                AllowComments = this.Config.AllowComments ,
                Comment = this.Config.CommentCharacter,
                Delimiter = this.Config.Delimiter,
                HasHeaderRecord = this.Config.HasHeaderRecord,
                IgnoreBlankLines = this.Config.IgnoreBlankLines,
                Mode = this.Config.IgnoreQuotes ? CsvHelper.CsvMode.NoEscape : CsvHelper.CsvMode.RFC4180,
                Quote = this.Config.Quote,
                ShouldSkipRecord = a => this.Config.SkipEmptyRecords && System.Array.TrueForAll(a.Row.Parser.Record, string.IsNullOrEmpty),
                TrimOptions = this.Config.TrimFields ? TrimOptions.Trim : TrimOptions.None
            };
        }

        /// <summary>
        /// Utf8StringWriter makes the XML declaration name utf-8 instead of the StringWriter
        /// default of utf-16.
        /// </summary>
        public string ToXML()
        {
            using(StringWriter ms = new Utf8StringWriter())
            {
                serializer.Serialize(ms, this);
                return ms.ToString();
            }
        }

        /// <summary>
        /// XmlSerializer reports malformed or mismatched XML as an InvalidOperationException.
        /// Elements missing from the XML keep the defaults set by the property initializers.
        /// </summary>
        public static CsvTemplateDef LoadFromXML(string xml)
        {
            CsvTemplateDef ret = null;

            using (TextReader ts = new StringReader(xml))
            {
                ret = (CsvTemplateDef)serializer.Deserialize(ts);
            }

            return ret;
        }
    }
}
