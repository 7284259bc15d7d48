// Stand-in for the SAP Business One UI API (SAPbouiCOM): matrix and grid with their columns, cells
// and row selection, written from their callers. A matrix holds its rows itself (row 1 is the
// first) and copies them from and to the data sources its columns are bound to; a grid shows the
// rows of a data table (row 0 is the first).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    public class Matrix : Control
    {
        internal readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
        private readonly List<int> selected = new List<int>();

        internal Matrix(Item item) : base(item)
        {
            Columns = new Columns(this);
            SelectionMode = BoMatrixSelect.ms_None;
        }

        public Columns Columns { get; private set; }
        public BoMatrixSelect SelectionMode { get; set; }

        public int RowCount
        {
            get { return Rows.Count; }
        }

        public int VisualRowCount
        {
            get { return Rows.Count; }
        }

        /// <summary>Adds rows at the position (after the last row when -1); columns bound to user data sources take their values.</summary>
        public void AddRow(int RowCount = 1, int Position = -1)
        {
            for (int i = 0; i < RowCount; i++)
            {
                var row = new Dictionary<string, string>();
                foreach (Column column in Columns.List.Where(c => c.DataBind.DataBound && string.IsNullOrEmpty(c.DataBind.TableName)))
                {
                    row[column.UniqueID] = Item.Form.DataSources.UserDataSources.Item(column.DataBind.Alias).Value;
                }
                Rows.Insert(Position < 0 || Position > Rows.Count ? Rows.Count : Position + i, row);
            }
        }

        public void DeleteRow(int Row)
        {
            Rows.RemoveAt(Index(Row));
            selected.Remove(Row);
            for (int i = 0; i < selected.Count; i++)
            {
                if (selected[i] > Row)
                {
                    selected[i]--;
                }
            }
        }

        public void Clear()
        {
            Rows.Clear();
            selected.Clear();
        }

        /// <summary>Replaces the rows with those of the data table or database data source the columns are bound to.</summary>
        public void LoadFromDataSource()
        {
            Clear();
            int count = Columns.List.Select(SourceRows).DefaultIfEmpty(0).Max();
            for (int r = 0; r < count; r++)
            {
                var row = new Dictionary<string, string>();
                foreach (Column column in Columns.List.Where(c => c.DataBind.DataBound))
                {
                    row[column.UniqueID] = SourceValue(column, r);
                }
                Rows.Add(row);
            }
        }

        /// <summary>Writes the rows back to the data tables and database data sources the columns are bound to.</summary>
        public void FlushToDataSource()
        {
            foreach (Column column in Columns.List.Where(c => c.DataBind.DataBound && !string.IsNullOrEmpty(c.DataBind.TableName)))
            {
                DataSources sources = Item.Form.DataSources;
                DBDataSource db = sources.DBDataSources.List.FirstOrDefault(d => d.TableName.Equals(column.DataBind.TableName, StringComparison.OrdinalIgnoreCase));
                DataTable table = db != null ? db.Rows : sources.DataTables.Item(column.DataBind.TableName);
                while (table.Rows.Count < Rows.Count)
                {
                    table.Rows.Add();
                }
                while (table.Rows.Count > Rows.Count)
                {
                    table.Rows.Remove(table.Rows.Count - 1);
                }
                for (int r = 0; r < Rows.Count; r++)
                {
                    table.SetValue(column.DataBind.Alias, r, Rows[r].TryGetValue(column.UniqueID, out string value) ? value : string.Empty);
                }
            }
        }

        private int SourceRows(Column column)
        {
            if (!column.DataBind.DataBound || string.IsNullOrEmpty(column.DataBind.TableName))
            {
                return 0;
            }
            DataSources sources = Item.Form.DataSources;
            DBDataSource db = sources.DBDataSources.List.FirstOrDefault(d => d.TableName.Equals(column.DataBind.TableName, StringComparison.OrdinalIgnoreCase));
            return db != null ? db.Size : sources.DataTables.Item(column.DataBind.TableName).Rows.Count;
        }

        private string SourceValue(Column column, int row)
        {
            DataSources sources = Item.Form.DataSources;
            if (string.IsNullOrEmpty(column.DataBind.TableName))
            {
                return sources.UserDataSources.Item(column.DataBind.Alias).Value;
            }
            DBDataSource db = sources.DBDataSources.List.FirstOrDefault(d => d.TableName.Equals(column.DataBind.TableName, StringComparison.OrdinalIgnoreCase));
            if (db != null)
            {
                return row < db.Size ? db.GetValue(column.DataBind.Alias, row) : string.Empty;
            }
            DataTable table = sources.DataTables.Item(column.DataBind.TableName);
            return row < table.Rows.Count ? Convert.ToString(table.GetValue(column.DataBind.Alias, row), CultureInfo.InvariantCulture) : string.Empty;
        }

        public void SelectRow(int Row, bool Select, bool MultiSelect)
        {
            Index(Row);
            if (!MultiSelect)
            {
                selected.Clear();
            }
            selected.Remove(Row);
            if (Select)
            {
                selected.Add(Row);
            }
        }

        public bool IsRowSelected(int Row)
        {
            return selected.Contains(Row);
        }

        /// <summary>The first selected row after StartRow, in selection or row order; -1 when there is none.</summary>
        public int GetNextSelectedRow(int StartRow = 0, BoOrderType OrderType = BoOrderType.ot_SelectionOrder)
        {
            IEnumerable<int> rows = OrderType == BoOrderType.ot_SelectionOrder ? selected : selected.OrderBy(r => r);
            return rows.Where(r => r > StartRow).DefaultIfEmpty(-1).First();
        }

        public void AutoResizeColumns()
        {
        }

        public void SetCellFocus(int Row, int ColumnIndex)
        {
            Index(Row);
        }

        internal int Index(int row)
        {
            if (row < 1 || row > Rows.Count)
            {
                throw new COMException("Row - The requested item does not exist: " + row, -7060);
            }
            return row - 1;
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            SelectionMode = (BoMatrixSelect)Form.Number(specific, "SelectionMode", (int)SelectionMode);
            foreach (XmlElement columnXml in specific.SelectNodes("columns/action[@type='add']/column"))
            {
                Column column = Columns.Add(columnXml.GetAttribute("uid"), (BoFormItemTypes)Form.Number(columnXml, "type", (int)BoFormItemTypes.it_EDIT));
                column.Read(columnXml);
            }
        }
    }

    public class Columns : System.Collections.IEnumerable
    {
        private readonly Matrix matrix;
        internal readonly List<Column> List = new List<Column>();

        public System.Collections.IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        internal Columns(Matrix matrix)
        {
            this.matrix = matrix;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public Column Item(object Index)
        {
            Column column = Index is string uid ? List.FirstOrDefault(c => c.UniqueID == uid) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (column == null)
            {
                throw new COMException("Column not found: " + Index, -7061);
            }
            return column;
        }

        public Column Add(string UniqueID, BoFormItemTypes Type)
        {
            var column = new Column(matrix, UniqueID, Type);
            List.Add(column);
            return column;
        }

        public void Remove(object Index)
        {
            Column column = Item(Index);
            List.Remove(column);
            matrix.Rows.ForEach(r => r.Remove(column.UniqueID));
        }
    }

    public class ColumnTitle
    {
        internal Action<BoGridSortType> Sorter;

        public string Caption { get; set; }
        public bool Sortable { get; set; }

        /// <summary>Sorts the rows by the column.</summary>
        public void Sort(BoGridSortType SortType)
        {
            Sorter?.Invoke(SortType);
        }
    }

    public class Column
    {
        private readonly Matrix matrix;

        internal Column(Matrix matrix, string uid, BoFormItemTypes type)
        {
            this.matrix = matrix;
            UniqueID = uid;
            Type = type;
            Visible = true;
            Editable = true;
            ValOn = "Y";
            ValOff = "N";
            TitleObject = new ColumnTitle();
            DataBind = new DataBind();
            ValidValues = new ValidValues();
            Cells = new Cells(matrix, this);
            if (type == BoFormItemTypes.it_LINKED_BUTTON)
            {
                ExtendedObject = new LinkedButton(null);
            }
        }

        /// <summary>The link arrow of a linked-button column.</summary>
        public object ExtendedObject { get; private set; }

        public string UniqueID { get; private set; }
        public BoFormItemTypes Type { get; private set; }
        public ColumnTitle TitleObject { get; private set; }
        public DataBind DataBind { get; private set; }
        public ValidValues ValidValues { get; private set; }
        public Cells Cells { get; private set; }
        public bool Visible { get; set; }
        public bool Editable { get; set; }
        public int Width { get; set; }
        public string Description { get; set; }
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public string ValOn { get; set; }
        public string ValOff { get; set; }
        public string ChooseFromListUID { get; set; }
        public string ChooseFromListAlias { get; set; }

        internal void Read(XmlElement xml)
        {
            TitleObject.Caption = Form.Attr(xml, "title", TitleObject.Caption);
            TitleObject.Sortable = Form.Attr(xml, "sortable", "0") == "1";
            Description = Form.Attr(xml, "description", Description);
            Visible = Form.Attr(xml, "visible", "1") != "0";
            Editable = Form.Attr(xml, "editable", "1") != "0";
            Width = Form.Number(xml, "width", Width);
            DisplayDesc = Form.Attr(xml, "disp_desc", "0") == "1";
            RightJustified = Form.Attr(xml, "right_just", "0") == "1";
            ValOn = Form.Attr(xml, "val_on", ValOn);
            ValOff = Form.Attr(xml, "val_off", ValOff);
            ChooseFromListUID = Form.Attr(xml, "ChooseFromListUID", ChooseFromListUID);
            ChooseFromListAlias = Form.Attr(xml, "ChooseFromListAlias", ChooseFromListAlias);
            var bind = xml.SelectSingleNode("databind") as XmlElement;
            if (bind != null && bind.GetAttribute("databound") == "1")
            {
                DataBind.SetBound(true, bind.GetAttribute("table"), bind.GetAttribute("alias"));
            }
            ValidValues.Read(xml);
        }
    }

    public class Cells
    {
        private readonly Matrix matrix;
        private readonly Column column;

        internal Cells(Matrix matrix, Column column)
        {
            this.matrix = matrix;
            this.column = column;
        }

        public int Count
        {
            get { return matrix.RowCount; }
        }

        /// <summary>The cell of the row (1 is the first).</summary>
        public Cell Item(object Index)
        {
            int row = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
            matrix.Index(row);
            return new Cell(matrix, column, row);
        }
    }

    public class Cell
    {
        private readonly Matrix matrix;
        private readonly Column column;
        private readonly int row;

        internal Cell(Matrix matrix, Column column, int row)
        {
            this.matrix = matrix;
            this.column = column;
            this.row = row;
        }

        /// <summary>The typed control of the cell, reading and writing the matrix row.</summary>
        public dynamic Specific
        {
            get
            {
                Control control;
                switch (column.Type)
                {
                    case BoFormItemTypes.it_CHECK_BOX:
                        control = new CheckBox(null) { ValOn = column.ValOn, ValOff = column.ValOff };
                        break;
                    case BoFormItemTypes.it_COMBO_BOX:
                        control = new ComboBox(null, column.ValidValues);
                        break;
                    default:
                        control = new EditText(null);
                        break;
                }
                control.Cell = new CellValue(matrix.Rows[matrix.Index(row)], column.UniqueID);
                return control;
            }
        }

        /// <summary>
        /// Clicks the cell as the user would: et_CLICK with the row and column, selecting the row when
        /// the matrix selects automatically, then et_ITEM_PRESSED (a check box cell's press is its
        /// change, see Item.UserAction); a double click or the link arrow then raise
        /// et_DOUBLE_CLICK or et_MATRIX_LINK_PRESSED before and after.
        /// </summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular, int Modifiers = 0)
        {
            matrix.Item.Form.ActiveItem = matrix.Item.UniqueID;
            if (matrix.Item.Clicked(row, column.UniqueID) && matrix.SelectionMode == BoMatrixSelect.ms_Auto)
            {
                matrix.SelectRow(row, true, false);
            }
            if (column.Type != BoFormItemTypes.it_CHECK_BOX && matrix.Item.Press(BoEventTypes.et_ITEM_PRESSED, row, column.UniqueID))
            {
                matrix.Item.Press(BoEventTypes.et_ITEM_PRESSED, row, column.UniqueID, false);
            }
            if (ClickType == BoCellClickType.ct_Double)
            {
                matrix.Item.UserAction(BoEventTypes.et_DOUBLE_CLICK, null, row, column.UniqueID);
            }
            else if (ClickType == BoCellClickType.ct_Linked)
            {
                matrix.Item.UserAction(BoEventTypes.et_MATRIX_LINK_PRESSED, null, row, column.UniqueID);
            }
        }

        private sealed class CellValue : IValueSource
        {
            private readonly Dictionary<string, string> values;
            private readonly string column;

            public CellValue(Dictionary<string, string> values, string column)
            {
                this.values = values;
                this.column = column;
            }

            public string Get()
            {
                return values.TryGetValue(column, out string value) ? value : string.Empty;
            }

            public void Set(string value)
            {
                values[column] = value;
            }
        }
    }

    /// <summary>A grid showing a data table's rows (row 0 is the first).</summary>
    public class Grid : Control
    {
        private DataTable dataTable;

        internal Grid(Item item) : base(item)
        {
            Columns = new GridColumns(this);
            Rows = new GridRows(this);
            CommonSetting = new CommonSetting(this);
        }

        public GridColumns Columns { get; private set; }
        public CommonSetting CommonSetting { get; private set; }
        public GridRows Rows { get; private set; }
        public BoMatrixSelect SelectionMode { get; set; }
        public int CollapseLevel { get; set; }

        public DataTable DataTable
        {
            get { return dataTable; }
            set
            {
                dataTable = value;
                Rows.Selected.Clear();
            }
        }

        public void AutoResizeColumns()
        {
        }

        /// <summary>The data table's row a grid row shows: the same, as sorting orders the table's rows.</summary>
        public int GetDataTableRowIndex(int RowIndex)
        {
            if (RowIndex < 0 || RowIndex >= Rows.Count)
            {
                throw new COMException("Row out of range: " + RowIndex, -7060);
            }
            return RowIndex;
        }

        public void SetCellFocus(int RowIndex, int ColumnIndex)
        {
            if (RowIndex < 0 || RowIndex >= Rows.Count)
            {
                throw new COMException("Row out of range: " + RowIndex, -7060);
            }
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            SelectionMode = (BoMatrixSelect)Form.Number(specific, "SelectionMode", (int)SelectionMode);
            CollapseLevel = Form.Number(specific, "CollapseLevel", CollapseLevel);
            if (specific.HasAttribute("DataTable") && specific.GetAttribute("DataTable").Length > 0)
            {
                DataTable = Item.Form.DataSources.DataTables.Item(specific.GetAttribute("DataTable"));
            }
        }
    }

    public class GridColumns
    {
        private const string RowsHeader = "RowsHeader";
        private readonly Grid grid;
        private readonly Dictionary<string, GridColumn> columns = new Dictionary<string, GridColumn>();

        internal GridColumns(Grid grid)
        {
            this.grid = grid;
        }

        public int Count
        {
            get { return grid.DataTable == null ? 0 : grid.DataTable.Columns.Count; }
        }

        /// <summary>The column of the grid's data table, or the row headers' (RowsHeader).</summary>
        public GridColumn Item(object Index)
        {
            if (grid.DataTable == null)
            {
                throw new COMException("The grid has no data table.", -7061);
            }
            string name = RowsHeader.Equals(Index) ? RowsHeader : grid.DataTable.Columns.Item(Index).Name;
            if (!columns.TryGetValue(name, out GridColumn column))
            {
                column = new EditTextColumn(this, name);
                columns[name] = column;
            }
            return column;
        }

        internal DataTable Table
        {
            get { return grid.DataTable; }
        }

        /// <summary>Orders the data table's rows by the column's values.</summary>
        internal void Sort(string uid, BoGridSortType type)
        {
            int index = grid.DataTable.Columns.IndexOf(uid);
            List<object[]> sorted = grid.DataTable.Data.OrderBy(r => r[index], Comparer<object>.Create(Compare)).ToList();
            if (type == BoGridSortType.gst_Descending)
            {
                sorted.Reverse();
            }
            grid.DataTable.Data.Clear();
            grid.DataTable.Data.AddRange(sorted);
        }

        private static int Compare(object a, object b)
        {
            if (a is IComparable ca && b != null && a.GetType() == b.GetType())
            {
                return ca.CompareTo(b);
            }
            return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }
    }

    public abstract class GridColumn
    {
        private readonly GridColumns owner;

        internal GridColumn(GridColumns owner, string uid)
        {
            this.owner = owner;
            UniqueID = uid;
            TitleObject = new ColumnTitle { Sorter = type => owner.Sort(uid, type) };
            Visible = true;
            Editable = true;
            Type = BoGridColumnType.gct_EditText;
        }

        internal DataTable Table
        {
            get { return owner.Table; }
        }

        public string UniqueID { get; private set; }
        public ColumnTitle TitleObject { get; private set; }
        public bool Visible { get; set; }
        public bool Editable { get; set; }
        public int Width { get; set; }
        public string Description { get; set; }
        public bool RightJustified { get; set; }
        public int BackColor { get; set; }
        public BoGridColumnType Type { get; set; }
    }

    public class EditTextColumn : GridColumn
    {
        internal EditTextColumn(GridColumns owner, string uid) : base(owner, uid) { }

        public string LinkedObjectType { get; set; }
        public string ChooseFromListUID { get; set; }

        public string GetText(int RowIndex)
        {
            return Convert.ToString(Table.GetValue(UniqueID, RowIndex), CultureInfo.InvariantCulture);
        }

        public void SetText(int RowIndex, string Text)
        {
            Table.SetValue(UniqueID, RowIndex, Text);
        }
    }

    /// <summary>A grid's row settings; its rows are numbered from 1 here.</summary>
    public class CommonSetting
    {
        private readonly Grid grid;
        internal readonly Dictionary<int, int> RowBackColors = new Dictionary<int, int>();

        internal CommonSetting(Grid grid)
        {
            this.grid = grid;
        }

        public void SetRowBackColor(int Row, int Color)
        {
            if (Row < 1 || Row > grid.Rows.Count)
            {
                throw new COMException("Row out of range: " + Row, -7060);
            }
            RowBackColors[Row] = Color;
        }
    }

    public class GridRows
    {
        private readonly Grid grid;
        internal readonly List<int> Selected = new List<int>();

        internal GridRows(Grid grid)
        {
            this.grid = grid;
            SelectedRows = new SelectedRows(this);
        }

        public int Count
        {
            get { return grid.DataTable == null ? 0 : grid.DataTable.Rows.Count; }
        }

        public SelectedRows SelectedRows { get; private set; }

        public bool IsSelected(int RowIndex)
        {
            return Selected.Contains(RowIndex);
        }
    }

    public class SelectedRows
    {
        private readonly GridRows rows;

        internal SelectedRows(GridRows rows)
        {
            this.rows = rows;
        }

        public int Count
        {
            get { return rows.Selected.Count; }
        }

        public void Add(int RowIndex)
        {
            if (RowIndex < 0 || RowIndex >= rows.Count)
            {
                throw new COMException("Row out of range: " + RowIndex, -7060);
            }
            if (!rows.Selected.Contains(RowIndex))
            {
                rows.Selected.Add(RowIndex);
            }
        }

        public void Remove(int RowIndex)
        {
            rows.Selected.Remove(RowIndex);
        }

        public void Clear()
        {
            rows.Selected.Clear();
        }

        /// <summary>The Index-th selected row, in selection or row order.</summary>
        public int Item(object Index, BoOrderType OrderType = BoOrderType.ot_SelectionOrder)
        {
            List<int> ordered = OrderType == BoOrderType.ot_SelectionOrder ? rows.Selected : rows.Selected.OrderBy(r => r).ToList();
            return ordered[Convert.ToInt32(Index, CultureInfo.InvariantCulture)];
        }
    }
}
