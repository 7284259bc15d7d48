/*
 * Plain data classes that XmlSerializer maps to and from a table document. The root element
 * carries a Uid attribute, a Columns list of Column elements and a Rows list of Row elements, and
 * each row holds a list of Cell elements. Column metadata is written as XML attributes, while a
 * cell's ColumnUid and Value become child elements because they have no attribute markers. A cell
 * refers to its column only through a matching Uid string, and nothing here checks that the column
 * exists or that rows and columns line up.
 */
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DataTable {
        
        private DataTableColumn[] columnsField;
        
        private DataTableRow[] rowsField;
        
        private string uidField;
        
        /// <summary>
        /// Each array entry is written as a "Column" element inside the Columns wrapper. With
        /// IsNullable=false, null entries are not written as nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Column", IsNullable=false)]
        public DataTableColumn[] Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        /// <summary>
        /// Each entry is written as a "Row" element inside the Rows wrapper, and cells are nested
        /// one level deeper in each row.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Row", IsNullable=false)]
        public DataTableRow[] Rows {
            get {
                return this.rowsField;
            }
            set {
                this.rowsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTableColumn {
        
        /// <summary>
        /// MaxLength and Type are bytes, so the XML values must fall in 0 to 255. A value such as
        /// 300 makes deserialization fail rather than being clipped.
        /// </summary>
        private byte maxLengthField;
        
        private byte typeField;
        
        private string uidField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MaxLength {
            get {
                return this.maxLengthField;
            }
            set {
                this.maxLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTableRow {
        
        private DataTableRowCell[] cellsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Cell", IsNullable=false)]
        public DataTableRowCell[] Cells {
            get {
                return this.cellsField;
            }
            set {
                this.cellsField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTableRowCell {
        
        /// <summary>
        /// Holds the Uid of the column this cell belongs to. Any lookup of the column by this value
        /// happens outside these classes.
        /// </summary>
        private string columnUidField;
        
        private string valueField;
        
        public string ColumnUid {
            get {
                return this.columnUidField;
            }
            set {
                this.columnUidField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
