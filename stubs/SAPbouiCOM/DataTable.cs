// Stand-in for the SAP Business One UI API (SAPbouiCOM): a form's data tables, written from their
// callers. ExecuteQuery runs the given SQL through the DI stand-in's company database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    public class DataTables
    {
        private readonly Form form;
        internal readonly List<DataTable> List = new List<DataTable>();

        internal DataTables(Form form)
        {
            this.form = form;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public DataTable Item(object Index)
        {
            DataTable table = Index is string uid ? List.FirstOrDefault(t => t.UniqueID == uid) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (table == null)
            {
                throw new COMException("Data table not found: " + Index, -7030);
            }
            return table;
        }

        public DataTable Add(string UID)
        {
            if (List.Any(t => t.UniqueID == UID))
            {
                throw new COMException("Data table already exists: " + UID, -7030);
            }
            var table = new DataTable(form, UID);
            List.Add(table);
            return table;
        }
    }

    /// <summary>Columns and rows of values held by a form.</summary>
    public class DataTable
    {
        private readonly Form form;
        internal readonly List<object[]> Data = new List<object[]>();

        internal DataTable(Form form, string uid)
        {
            this.form = form;
            UniqueID = uid;
            Columns = new DataColumns(this);
            Rows = new DataRows(this);
        }

        public string UniqueID { get; private set; }
        public DataColumns Columns { get; private set; }
        public DataRows Rows { get; private set; }

        public bool IsEmpty
        {
            get { return Data.Count == 0; }
        }

        /// <summary>Replaces the columns and rows with the result of the SQL, run against the company database.</summary>
        public void ExecuteQuery(string Query)
        {
            var names = new List<string>();
            Fill(names, form.Application.Query(Query, names));
        }

        /// <summary>Replaces the columns and rows with those given.</summary>
        internal void Fill(List<string> names, List<object[]> rows)
        {
            Columns.List.Clear();
            Data.Clear();
            foreach (string name in names)
            {
                Columns.List.Add(new DataColumn(this, name, BoFieldsType.ft_AlphaNumeric, 0));
            }
            Data.AddRange(rows);
        }

        /// <summary>The cell's value; an unset cell reads as its column type's empty value.</summary>
        public object GetValue(object Column, int rowIndex)
        {
            int column = Columns.IndexOf(Column);
            object value = Data[Row(rowIndex)][column];
            if (value != null)
            {
                return value;
            }
            switch (Columns.List[column].Type)
            {
                case BoFieldsType.ft_Integer:
                case BoFieldsType.ft_ShortNumber:
                    return 0;
                case BoFieldsType.ft_Float:
                case BoFieldsType.ft_Quantity:
                case BoFieldsType.ft_Price:
                case BoFieldsType.ft_Rate:
                case BoFieldsType.ft_Measure:
                case BoFieldsType.ft_Sum:
                case BoFieldsType.ft_Percent:
                    return 0.0;
                default:
                    return string.Empty;
            }
        }

        /// <summary>Sets the cell; a date column takes a date or its text (yyyyMMdd or ISO), an empty text clears it.</summary>
        public void SetValue(object Column, int rowIndex, object Value)
        {
            int column = Columns.IndexOf(Column);
            if (Columns.List[column].Type == BoFieldsType.ft_Date && Value is string text)
            {
                Value = text.Trim().Length == 0 ? null : (object)DateTime.ParseExact(text.Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            Data[Row(rowIndex)][column] = Value;
        }

        public void Clear()
        {
            Columns.List.Clear();
            Data.Clear();
        }

        /// <summary>The table as XML: its columns (unless data only) and rows.</summary>
        public string GetAsXML(BoDataTableXmlSelect Select = BoDataTableXmlSelect.dxs_All)
        {
            var doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("DataTable"));
            root.SetAttribute("Uid", UniqueID);
            if (Select == BoDataTableXmlSelect.dxs_All)
            {
                XmlElement columns = (XmlElement)root.AppendChild(doc.CreateElement("Columns"));
                foreach (DataColumn column in Columns.List)
                {
                    XmlElement c = (XmlElement)columns.AppendChild(doc.CreateElement("Column"));
                    c.SetAttribute("Uid", column.Name);
                    c.SetAttribute("Type", ((int)column.Type).ToString(CultureInfo.InvariantCulture));
                    c.SetAttribute("MaxLength", column.MaxLength.ToString(CultureInfo.InvariantCulture));
                }
            }
            XmlElement rows = (XmlElement)root.AppendChild(doc.CreateElement("Rows"));
            foreach (object[] data in Data)
            {
                XmlElement cells = (XmlElement)rows.AppendChild(doc.CreateElement("Row")).AppendChild(doc.CreateElement("Cells"));
                for (int i = 0; i < data.Length; i++)
                {
                    XmlElement cell = (XmlElement)cells.AppendChild(doc.CreateElement("Cell"));
                    cell.AppendChild(doc.CreateElement("ColumnUid")).InnerText = Columns.List[i].Name;
                    cell.AppendChild(doc.CreateElement("Value")).InnerText = Convert.ToString(data[i], CultureInfo.InvariantCulture);
                }
            }
            return doc.OuterXml;
        }

        /// <summary>Reads XML as GetAsXML writes it: the rows (data only, into the columns held) or columns and rows.</summary>
        public void LoadSerializedXML(BoDataTableXmlSelect Select, string XML)
        {
            var doc = new XmlDocument();
            doc.LoadXml(XML);
            if (Select == BoDataTableXmlSelect.dxs_All)
            {
                Clear();
                foreach (XmlElement column in doc.SelectNodes("/DataTable/Columns/Column"))
                {
                    Columns.Add(column.GetAttribute("Uid"), (BoFieldsType)Form.Number(column, "Type", 1), Form.Number(column, "MaxLength", 0));
                }
            }
            Data.Clear();
            foreach (XmlElement rowXml in doc.SelectNodes("/DataTable/Rows/Row"))
            {
                Rows.Add();
                foreach (XmlElement cell in rowXml.SelectNodes("Cells/Cell"))
                {
                    SetValue(cell.SelectSingleNode("ColumnUid").InnerText, Data.Count - 1, cell.SelectSingleNode("Value").InnerText);
                }
            }
        }

        private int Row(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= Data.Count)
            {
                throw new COMException("Row out of range: " + rowIndex, -7031);
            }
            return rowIndex;
        }
    }

    public class DataColumns
    {
        private readonly DataTable table;
        internal readonly List<DataColumn> List = new List<DataColumn>();

        internal DataColumns(DataTable table)
        {
            this.table = table;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0)
        {
            if (List.Any(c => c.Name == UID))
            {
                throw new COMException("Column already exists: " + UID, -7031);
            }
            List.Add(new DataColumn(table, UID, ColFieldType, MaxLength));
            for (int i = 0; i < table.Data.Count; i++)
            {
                object[] row = table.Data[i];
                Array.Resize(ref row, List.Count);
                table.Data[i] = row;
            }
            return List[List.Count - 1];
        }

        public DataColumn Item(object Index)
        {
            return List[IndexOf(Index)];
        }

        public void Remove(object Index)
        {
            int index = IndexOf(Index);
            List.RemoveAt(index);
            for (int i = 0; i < table.Data.Count; i++)
            {
                table.Data[i] = table.Data[i].Where((v, c) => c != index).ToArray();
            }
        }

        internal int IndexOf(object column)
        {
            int index = column is string name ? List.FindIndex(c => c.Name == name) : Convert.ToInt32(column);
            if (index < 0 || index >= List.Count)
            {
                throw new COMException("Column not found: " + column, -7031);
            }
            return index;
        }
    }

    public class DataColumn
    {
        internal DataColumn(DataTable table, string name, BoFieldsType type, int maxLength)
        {
            Name = name;
            Type = type;
            MaxLength = maxLength;
            Cells = new DataCells(table, name);
        }

        public DataCells Cells { get; private set; }

        public string Name { get; private set; }
        public BoFieldsType Type { get; private set; }
        public int MaxLength { get; private set; }
    }

    /// <summary>The values of a data table column (row 0 is the first).</summary>
    public class DataCells
    {
        private readonly DataTable table;
        private readonly string column;

        internal DataCells(DataTable table, string column)
        {
            this.table = table;
            this.column = column;
        }

        public DataCell Item(object Index)
        {
            return new DataCell(table, column, Convert.ToInt32(Index, CultureInfo.InvariantCulture));
        }
    }

    public class DataCell
    {
        private readonly DataTable table;
        private readonly string column;
        private readonly int row;

        internal DataCell(DataTable table, string column, int row)
        {
            this.table = table;
            this.column = column;
            this.row = row;
        }

        public dynamic Value
        {
            get { return table.GetValue(column, row); }
            set { table.SetValue(column, row, (object)value); }
        }
    }

    public class DataRows
    {
        private readonly DataTable table;

        internal DataRows(DataTable table)
        {
            this.table = table;
        }

        public int Count
        {
            get { return table.Data.Count; }
        }

        public void Add(int Count = 1)
        {
            for (int i = 0; i < Count; i++)
            {
                table.Data.Add(new object[table.Columns.Count]);
            }
        }

        public void Remove(int RowIndex)
        {
            table.Data.RemoveAt(RowIndex);
        }

        public void Clear()
        {
            table.Data.Clear();
        }

        internal void Insert(int rowIndex)
        {
            table.Data.Insert(Math.Min(Math.Max(rowIndex, 0), table.Data.Count), new object[table.Columns.Count]);
        }
    }
}
