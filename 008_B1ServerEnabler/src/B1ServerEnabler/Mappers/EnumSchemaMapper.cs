/*
 * Maps one database column that holds codes to a code set. When a row is serialized, it writes
 * b1Link attributes on the current element of the caller's XmlWriter: the link type, the code-set
 * page path, and the display text found by the column's stored (db) value. MapperManager builds
 * instances from mapper files and caches them under the lowercased table_column key.
 */
using System;
using System.Xml;

namespace B1ServerEnabler.Mappers
{
    class EnumSchemaMapper : ISchemaMapper
    {
        private string tableName;
        private string columnName;
        private string b1Enum;

        public EnumSchemaMapper() { }

        public EnumSchemaMapper(string b1Enum)
        {
            this.b1Enum = b1Enum;
        }


        public EnumSchemaMapper(string b1Enum, string tableName, string columnName)
        {
            this.b1Enum = b1Enum;
            this.tableName = tableName;
            this.columnName = columnName;
        }

        #region ISchemaMapper Members

        string ISchemaMapper.TableName
        {
            get
            {
                return this.tableName;
            }
            set
            {
                this.tableName = value;
            }
        }

        string ISchemaMapper.ColumnName
        {
            get
            {
                return this.columnName;
            }
            set
            {
                this.columnName = value;
            }
        }

        /// <summary>
        /// The writer must be at a point where attributes can be written; a null or empty value
        /// still gets the linkType and codeSet attributes but no displayText.
        /// </summary>
        void ISchemaMapper.ProcessLinks(XmlWriter xw, string dataVal, string language)
        {
            xw.WriteAttributeString("b1Link", "linkType", null, "enum");
            string codeSetUrl = "/codeSet/" + b1Enum + ".aspx";
            xw.WriteAttributeString("b1Link", "codeSet", null, codeSetUrl);
            if (dataVal != null && !String.Empty.Equals(dataVal))
            {
                string displayText = CodeSetManager.GetDisplayByDbValue(b1Enum, dataVal, language);
                xw.WriteAttributeString("b1Link", "displayText", null, displayText);
            }
        }
        #endregion
    }
}
