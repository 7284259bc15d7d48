using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using System.IO;
using System.Xml;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Config;
using System.Collections.Specialized;
using System.Dynamic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Xml.Linq;


namespace B1ServerEnabler
{
    /// <summary>
    /// Contains methods for processing query DataReaders.
    /// </summary>
    public class QueryUtils
    {
	    /// <summary>
	    /// Category name and UDT element tag shared by callers of this class.
	    /// </summary>
	    internal const string B1WEBAPI_CAT = "B1WebAPI";
        internal const string TAGNAME_UDT_ENTRY = "UDTEntry";

        /// <summary>
        /// Utility method to join list of query parameters into a string for HTTP GET.
        /// </summary>
        /// <param name="parameters">Key value pair of parameters and their values.</param>
        /// <returns>Parameters string.</returns>
        internal string GenerateParamString(NameValueCollection parameters)
        {
            if (parameters == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            SortedList<string, string> sortedParams = new SortedList<string, string>();
            foreach (string key in parameters.Keys)
            {
                sortedParams.Add(key, parameters[key]);
            }

            int i = 0;
            foreach (string key in sortedParams.Keys)
            {
                sb.Append(key);
                sb.Append("=");
                sb.Append(sortedParams[key]);
                // The separator goes between pairs only, so there is no trailing "&".
                if (i + 1 < sortedParams.Count)
                {
                    sb.Append("&");
                }

                i++;
            }

	        return sb.ToString();
        }

        /// <summary>
        /// Build a XML string that contains the column metadata of the query result.
        /// </summary>
        /// <param name="reader"><code>DbDataReader</code> for the query.</param>
        /// <param name="skipBatchColumn">If true, then the first column of batch type should be skipped.</param>
        /// <param name="CCI">Company connection info required by mapper manager.</param>
        /// <returns>XML string containing column metadata.</returns>
        internal string BuildHeaderXML(DbDataReader reader, bool skipBatchColumn, CompanyConnectionInfo CCI)
        {
            StringBuilder output = new StringBuilder();
            XmlWriter xw = new XmlTextWriter(new StringWriter(output));

            xw.WriteStartElement("columns");

            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable != null)
            {
                MapperManager mm = new MapperManager(CCI);

                // Counts the emitted columns; it differs from i by one when the batch column is
                // skipped.
                int colname_pos = 0;

                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    if (skipBatchColumn && i == 0)
                    {
                        // This column is the "batch" type column.
                        continue;
                    }

                    xw.WriteStartElement("column");

                    string baseTableName = 
                        (schemaTable.Rows[i]["BaseTableName"] == DBNull.Value)
                        ? null
                        : (string)schemaTable.Rows[i]["BaseTableName"];

                    string baseColumnName =
                        (schemaTable.Rows[i]["BaseColumnName"] == DBNull.Value)
                        ? null
                        : (string)schemaTable.Rows[i]["BaseColumnName"];

                    string columnName =
                        (schemaTable.Rows[i]["ColumnName"] == DBNull.Value)
                        ? null
                        : (string)schemaTable.Rows[i]["ColumnName"];

                    string columnNameOverride = ExtractColumnNameFromAlias(columnName);

                    // An alias such as "Name [OCRD_CardName]" overrides the base table and column;
                    // an override without exactly one underscore is ignored.
                    if (columnNameOverride != null)
                    {
                        // columnName has [override]
                        // e.g. OCRD_Name as [override.column]
                        string[] columnNameOverrideSplit = columnNameOverride.Split(OVERRIDE_DELIMITERS);
                        if (columnNameOverrideSplit.Length == 2)
                        {
                            // include override for table
                            baseTableName = columnNameOverrideSplit[0];
                            baseColumnName = columnNameOverrideSplit[1];
                        }

                    }

                    string generatedColumnName = GenerateColumnName(baseTableName, baseColumnName);
                    // Duplicate names get the position appended, e.g. a second "OCRD_CardCode" at
                    // position 3 becomes "OCRD_CardCode_3".
                    generatedColumnName = (colNames.Contains(generatedColumnName)) ? generatedColumnName + "_"+colname_pos : generatedColumnName;
                    colNames.Add(generatedColumnName);
                    xw.WriteAttributeString("name", colNames[colname_pos]);

                    // Remove override from alias
                    // e.g OCRD_Name [override.column]
                    columnName = RemoveColumnNameOverride(columnName);
                    xw.WriteAttributeString("alias", columnName);

                    Type datatype = (Type)schemaTable.Rows[i]["DataType"];
                    xw.WriteAttributeString("type", datatype.Name);

                    // IsKey may be DBNull for computed columns, which is treated as false.
                    bool isKey = (schemaTable.Rows[i]["IsKey"] as bool?) ?? false;
                    xw.WriteAttributeString("key", isKey ? "true" : "false");

                    ISchemaMapper mapper = null;

                    if (!String.IsNullOrEmpty(baseTableName) && !String.IsNullOrEmpty(baseColumnName))
                    {
                        mapper = mm.GetSchemaMapper(baseTableName, baseColumnName);
                        // Remembers where DocEntry of each table sits so a DocNum column of the
                        // same table can link by DocEntry; only the first one per table is kept.
                        if ("docentry".Equals(baseColumnName, StringComparison.CurrentCultureIgnoreCase) && !docentryColumns.ContainsKey(baseTableName.ToLower()))
                        {
                            docentryColumns.Add(baseTableName.ToLower(), colname_pos);
                        }
                    }

                    if (mapper != null)
                    {
                        mappers.Add(mapper);
                        if (mapper is ObjectSchemaMapper)
                        {
                            xw.WriteAttributeString("objType", ((ObjectSchemaMapper)mapper).ObjectType.ToString());
                        }
                    }
                    else
                    {
                        // A null placeholder keeps mappers aligned with colNames by position.
                        mappers.Add(null);
                    }

                    xw.WriteEndElement();
                    colname_pos++;
                }
            }

            xw.WriteEndElement();

            return output.ToString();
        }

    
        /// <summary>
        /// Extract the column name out of the alias if the alias has the column name override.
        /// </summary>
        /// <param name="columnAlias">The column alias.</param>
        /// <returns>The override value, null if not present.</returns>
        internal static String ExtractColumnNameFromAlias(String columnAlias)
        {
            // Throws if columnAlias is null, since Regex.Match rejects null input.
            Match match = COLUMNNAME_OVERRIDE_REGEX.Match(columnAlias);

            if (!match.Success)
            {
                return null;
            }
            return match.Groups[1].ToString();
        }

        /// <summary>
        /// Generates a XML element name for the column using the table and column names.
        /// </summary>
        internal static string GenerateColumnName(string baseTableName, string baseColumnName)
        {
            // User-defined tables start with "@", which is not valid in a tag name, so "@ABC"
            // becomes "udt_ABC".
            if (!String.IsNullOrEmpty(baseTableName) && baseTableName.StartsWith("@"))
            {
                baseTableName = "udt_" + baseTableName.Substring(1);
            }

            string columnName = null;
            if (!String.IsNullOrEmpty(baseTableName) && !String.IsNullOrEmpty(baseColumnName))
            {
                columnName = baseTableName + "_" + baseColumnName;
            }
            else if (String.IsNullOrEmpty(baseTableName) && String.IsNullOrEmpty(baseColumnName))
            {
                columnName = "Column";
            }
            else if (String.IsNullOrEmpty(baseTableName))
            {
                columnName = baseColumnName;
            }
            else
            {
                columnName = baseTableName + "_Column";
            }

            columnName = columnName == null ? null : columnName.Replace(' ', '_');
            columnName = RemoveInvalidCharsFromXMLTagName(columnName);
            return columnName;
        }

        /// <summary>
        /// Remove the column name override from column alias.
        /// </summary>
        /// <param name="alias">The column alias.</param>
        /// <returns>The column alias with override removed.</returns>
        internal static string RemoveColumnNameOverride(string alias)
        {
            // Only the first bracketed part is located, but every occurrence of that same text is
            // removed.
            Match match = COLUMNNAME_OVERRIDE_REGEX.Match(alias);

            string columnOverrideText = match.Success ? match.ToString() : null;

            alias = string.IsNullOrEmpty(columnOverrideText) ? alias : alias.Replace(columnOverrideText, string.Empty);

            return alias.Trim();
        }

        /// <summary>
        /// Removes invalid XML chars for tag names.
        /// </summary>
        /// <returns></returns>
        internal static string RemoveInvalidCharsFromXMLTagName(string tagName)
        {
            // Replaces the invalid xml characters with _ character.
            // characters are as provided by MSDN info on HTML Escape Codes

            const string invalidChars = "!\"#$%&'()*+,/;<=>?@[\\]^`{|}~,";

            // Throws on an empty string because First() needs at least one character.
            string cleanedTag = new string(tagName.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());

            // xml tag names also cannot start with non alpha characters or _ character, so appending _ character
            cleanedTag = "1234567890-, .,".Contains(cleanedTag.First())
                             ? "_" + cleanedTag
                             : cleanedTag;

            return cleanedTag;
        }

        /// <summary>
        /// Build a XML string that contains the row data of the query result.
        /// </summary>
        /// <param name="reader"><code>DbDataReader</code> for the query.</param>
        /// <param name="xw"><code>XmlWriter</code> instance to write the XML string to.</param>
        /// <param name="rowNum">The row number for the resultset used as identifier.</param>
        /// <param name="skipBatchColumn">If true, then the first column of batch type should be skipped.</param>
        /// <param name="language">The language.</param>
        internal void BuildRowXML(DbDataReader reader, XmlWriter xw, int rowNum, bool skipBatchColumn, string language)
        {
                xw.WriteStartElement("row");
                xw.WriteAttributeString("id", rowNum.ToString());

                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                int colname_pos = 0;

                for (int i = 0; i < values.Length; i++)
                {
                    // GetValues returns DBNull rather than null for database nulls, so those
                    // values are still written out as empty text.
                    if (values[i] != null)
                    {
                        if (skipBatchColumn && i == 0)
                        {
                            // This column is the "type/batch" column.
                            continue;
                        }

                        string columnName = colNames[colname_pos];

                        // Some data types (such as numbers, text and date) do not have a valid table and column name
                        // i.e. base_table would be ''.
                        // In such cases, we have to provide a "default" column names
                        // as you can't have an empty XML tag name and element names cannot have white space.
                        if (columnName.Length == 0)
                            columnName = "NOBASE_TEXTCOLUMN";
                        columnName = columnName.Replace(" ", "_");
                        
                        xw.WriteStartElement(columnName);
                        if (mappers[colname_pos] != null)
                        {
                            // If the returned column is mapped to a business object, then write out the link.
                            ISchemaMapper mapper = (ISchemaMapper)mappers[colname_pos];
                            string objKeyValue = null;
                            // A DocNum is not the object key; when DocEntry of the same table was
                            // selected its value is used for the link instead.
                            if ("DocNum".Equals(mapper.ColumnName, StringComparison.CurrentCultureIgnoreCase) && docentryColumns.ContainsKey(mapper.TableName.ToLower()))
                            {
                                // This is DocNum, and the query selected DocEntry from this object ok!
                                // so, use docentry for linking.
                                int docentryPos = docentryColumns[mapper.TableName.ToLower()];
                                objKeyValue = values[skipBatchColumn ? docentryPos + 1 : docentryPos].ToString();
                            }
                            else
                            {
                                objKeyValue = values[i].ToString();
                            }

                            ((ISchemaMapper)mappers[colname_pos]).ProcessLinks(xw, objKeyValue, language);
                        }
                        xw.WriteString(values[i].ToString());

                        xw.WriteEndElement();
                        colname_pos++;
                    }
                }

                xw.WriteEndElement();
        }
        private Dictionary<string, int> docentryColumns = new Dictionary<string, int>();

        public List<string> ColNames { get { return colNames; } set { colNames = value; } }
        public IList Mappers { get { return mappers; } set { mappers = value; } }
        public Dictionary<string, int> DocEntryColumns { get { return docentryColumns; } set { docentryColumns = value; } }


        /// <summary>
        /// Replaces key placeholders ( ie. "{1}")i n this udt xml with the corresponding value in the provided key map.
        /// </summary>
        /// <param name="udtXML">The udt xml.</param>
        /// <param name="newKeyMap">The new key map.</param>
        /// <returns>The udt xml with placeholders replaced.</returns>
        internal string ReplaceKeyPlaceholdersWithNewKeyValues(string udtXML, Dictionary<string, string> newKeyMap)
        {
            if (newKeyMap.Count == 0)
            {
                return udtXML;
            }

            foreach (KeyValuePair<string, string> keyValue in newKeyMap)
            {
                string placeholder = @"\{"+keyValue.Key+@"\}";
                string keyReplacement = keyValue.Value;

                udtXML = Regex.Replace(udtXML, placeholder, keyReplacement);
            }

            return udtXML;
        }


        /// <summary>
        /// Method runner should report back result of add operation to determine the new key.
        /// Future commands in this batch can use the new key to add children to this key combo.
        /// </summary>
        /// <param name="key">The key in Batch DataXML file ( i.e. in {1} this would be 1))</param>
        /// <param name="elementResult">The XML returned by run and serialize..</param>
        /// <param name="newKeyMap">The new key map. Will be edited automatically by call do not cascade changes back.</param>
        internal void AddInsertResultToNewKeyMap(string key, string elementResult, Dictionary<string, string> newKeyMap)
        {
            if (newKeyMap.ContainsKey(key))
            {
                throw new B1EnablerException("The Batch contained a duplicate insert key placeholder of '"+ key+"'.");
            }

            string newKey = XDocument.Parse(elementResult).Descendants("key").Select(n => (string)n).FirstOrDefault();
            newKeyMap.Add(key, newKey);
        }
        internal List<String> colNames = new List<String>();
        internal IList mappers = new ArrayList();
        internal static Regex COLUMNNAME_OVERRIDE_REGEX = new Regex(@"\[(\w*)\]", RegexOptions.IgnoreCase);
        internal static char[] OVERRIDE_DELIMITERS = new char[]{ '_'};

    }

}
