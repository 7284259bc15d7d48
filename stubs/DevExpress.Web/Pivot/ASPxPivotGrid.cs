// Stand-in for the DevExpress ASP.NET pivot grid (ASPxPivotGrid), written from the suite's caller
// (040 PivotItem). It groups the bound records by its row and column fields (date fields by year,
// quarter or month), totals the data fields in each cell (sum, count, average, min, max), adds
// group totals and grand totals, and renders an HTML table with paging and collapsible groups.
// Its layout (fields, areas, formats, options) and collapsed groups save to and load from text.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Utils;
using DevExpress.Web.Internal;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Data;
using DevExpress.XtraPivotGrid.Localization;

namespace DevExpress.Web.ASPxPivotGrid
{
    public delegate void PivotCellValueEventHandler(object sender, PivotCellValueEventArgs e);
    public delegate void PivotCellDisplayTextEventHandler(object sender, PivotCellDisplayTextEventArgs e);
    public delegate void PivotGridCustomCallbackEventHandler(object sender, PivotGridCustomCallbackEventArgs e);

    public class PivotCellValueEventArgs : EventArgs
    {
        public PivotCellValueEventArgs(PivotGridField dataField, object value, int columnIndex, int rowIndex)
        {
            DataField = dataField;
            Value = value;
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
        }

        public PivotGridField DataField { get; }

        public object Value { get; set; }

        public int ColumnIndex { get; }

        public int RowIndex { get; }
    }

    public class PivotCellDisplayTextEventArgs : EventArgs
    {
        public PivotCellDisplayTextEventArgs(PivotGridField dataField, object value, string displayText, int columnIndex, int rowIndex)
        {
            DataField = dataField;
            Value = value;
            DisplayText = displayText;
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
        }

        public PivotGridField DataField { get; }

        public object Value { get; }

        public string DisplayText { get; set; }

        public int ColumnIndex { get; }

        public int RowIndex { get; }
    }

    public class PivotGridCustomCallbackEventArgs : EventArgs
    {
        public PivotGridCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; }
    }

    public class PivotGridWebOptionsView
    {
        public bool ShowColumnTotals { get; set; } = true;

        public bool ShowRowTotals { get; set; } = true;

        public bool ShowColumnGrandTotals { get; set; } = true;

        public bool ShowRowGrandTotals { get; set; } = true;

        public bool ShowFilterHeaders { get; set; } = true;

        public bool ShowHorizontalScrollBar { get; set; }
    }

    public class PivotGridWebOptionsCustomization
    {
        public bool AllowDrag { get; set; } = true;

        public bool AllowExpand { get; set; } = true;

        public bool AllowSort { get; set; } = true;

        public bool AllowFilter { get; set; } = true;
    }

    public class PivotGridWebOptionsPager
    {
        /// <summary>Rows of the data area per page; 0 shows all rows.</summary>
        public int RowsPerPage { get; set; } = 10;
    }

    public class PivotGridOptionsColumnLayout
    {
        public bool StoreAllOptions { get; set; }

        public bool StoreAppearance { get; set; }
    }

    public class PivotGridWebOptionsLayout
    {
        public PivotGridWebOptionsLayout()
        {
            Columns = new PivotGridOptionsColumnLayout();
        }

        /// <summary>The options a layout is loaded with by default.</summary>
        public static PivotGridWebOptionsLayout DefaultLayout
        {
            get { return new PivotGridWebOptionsLayout(); }
        }

        public bool StoreAllOptions { get; set; }

        public bool StoreAppearance { get; set; }

        public string LayoutVersion { get; set; }

        public PivotGridOptionsColumnLayout Columns { get; }
    }

    public class PivotGridWebOptionsChartDataSource
    {
        public bool ProvideColumnGrandTotals { get; set; }

        public bool ProvideRowGrandTotals { get; set; }

        public bool ProvideColumnTotals { get; set; }

        public bool ProvideRowTotals { get; set; }
    }

    public class PivotGridWebPrefilter
    {
        /// <summary>A filter on the records before grouping, in criteria text.</summary>
        public string CriteriaString { get; set; } = string.Empty;
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPivotGrid : ASPxWebControl, INamingContainer, IPostBackDataHandler
    {
        private readonly PivotGridFieldCollection fields;
        private readonly HashSet<string> collapsed = new HashSet<string>();
        private List<object> records;
        private int pageIndex;

        public ASPxPivotGrid()
        {
            fields = new PivotGridFieldCollection(this);
            OptionsView = new PivotGridWebOptionsView();
            OptionsCustomization = new PivotGridWebOptionsCustomization();
            OptionsPager = new PivotGridWebOptionsPager();
            OptionsLayout = new PivotGridWebOptionsLayout();
            OptionsChartDataSource = new PivotGridWebOptionsChartDataSource();
            Prefilter = new PivotGridWebPrefilter();
        }

        #region Properties and events

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridFieldCollection Fields
        {
            get { return fields; }
        }

        public object DataSource { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebOptionsView OptionsView { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebOptionsCustomization OptionsCustomization { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebOptionsPager OptionsPager { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebOptionsLayout OptionsLayout { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebOptionsChartDataSource OptionsChartDataSource { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PivotGridWebPrefilter Prefilter { get; }

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = Math.Max(0, value); }
        }

        /// <summary>The rows of the data area (groups, totals and grand total) over all pages.</summary>
        public int RowCount
        {
            get { return BuildModel().Rows.Count; }
        }

        public event PivotCellValueEventHandler CustomCellValue;

        public event PivotCellDisplayTextEventHandler CustomCellDisplayText;

        public event PivotGridCustomCallbackEventHandler CustomCallback;

        #endregion

        #region Data

        /// <summary>Raises DataBinding (where a page may set DataSource), then takes the source's records.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            records = DataHelper.GetRows(DataSource);
        }

        private List<object> Records
        {
            get
            {
                if (records == null)
                {
                    records = DataHelper.GetRows(DataSource);
                }
                var filter = CriteriaFilter.Parse(Prefilter.CriteriaString);
                return records.Where(r => filter.Fits(f => DataHelper.GetValue(r, f))).ToList();
            }
        }

        /// <summary>The field names of the data source.</summary>
        public string[] GetFieldList()
        {
            return DataHelper.GetFieldNames(DataSource).ToArray();
        }

        public List<PivotGridField> GetFieldsByArea(PivotArea area)
        {
            return fields.Where(f => f.Visible && f.Area == area).OrderBy(f => f.AreaIndex).ToList();
        }

        internal Type GetFieldType(string fieldName)
        {
            var table = DataSource as DataTable ?? (DataSource as DataView)?.Table ?? ((DataSource as DataSet)?.Tables.Count > 0 ? ((DataSet)DataSource).Tables[0] : null);
            if (table != null)
            {
                return table.Columns.Contains(fieldName) ? table.Columns[fieldName].DataType : null;
            }
            var value = DataHelper.GetRows(DataSource).Select(r => DataHelper.GetValue(r, fieldName)).FirstOrDefault(v => !DataHelper.IsNull(v));
            return value == null ? null : value.GetType();
        }

        /// <summary>A record's value for a field, grouped by the field's interval (e.g. a date's year).</summary>
        private static object GroupValue(object record, PivotGridField field)
        {
            var value = DataHelper.GetValue(record, field.FieldName);
            if (DataHelper.IsNull(value) || !(value is DateTime))
            {
                return DataHelper.IsNull(value) ? null : value;
            }
            var date = (DateTime)value;
            switch (field.GroupInterval)
            {
                case PivotGroupInterval.DateYear: return date.Year;
                case PivotGroupInterval.DateQuarter: return (date.Month - 1) / 3 + 1;
                case PivotGroupInterval.DateMonth: return date.Month;
                case PivotGroupInterval.DateDay: return date.Day;
                case PivotGroupInterval.Date: return date.Date;
                default: return date;
            }
        }

        private static string ValueText(PivotGridField field, object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (field.GroupInterval == PivotGroupInterval.DateMonth && value is int)
            {
                string format = string.IsNullOrEmpty(field.ValueFormat.FormatString) ? "MMMM" : field.ValueFormat.FormatString;
                return FormatInfo.Format(format, new DateTime(2000, (int)value, 1));
            }
            return field.ValueFormat.GetDisplayText(value);
        }

        /// <summary>One row or column of the data area: a group path, its total, or the grand total.</summary>
        internal class AxisItem
        {
            public object[] Path;
            public bool IsTotal;
            public bool IsGrandTotal;
            public bool HasChildren;
            public string Key;
        }

        internal class Model
        {
            public List<object> Records;
            public List<PivotGridField> RowFields;
            public List<PivotGridField> ColumnFields;
            public List<PivotGridField> DataFields;
            public List<AxisItem> Rows;
            public List<KeyValuePair<AxisItem, PivotGridField>> Columns;
        }

        private Model BuildModel()
        {
            var model = new Model
            {
                Records = Records,
                RowFields = GetFieldsByArea(PivotArea.RowArea),
                ColumnFields = GetFieldsByArea(PivotArea.ColumnArea),
                DataFields = GetFieldsByArea(PivotArea.DataArea)
            };
            model.Rows = BuildAxis("R", model.RowFields, model.Records, OptionsView.ShowRowTotals, OptionsView.ShowRowGrandTotals);
            var columnItems = BuildAxis("C", model.ColumnFields, model.Records, OptionsView.ShowColumnTotals, OptionsView.ShowColumnGrandTotals);
            model.Columns = new List<KeyValuePair<AxisItem, PivotGridField>>();
            foreach (var item in columnItems)
            {
                if (model.DataFields.Count == 0)
                {
                    model.Columns.Add(new KeyValuePair<AxisItem, PivotGridField>(item, null));
                }
                foreach (var dataField in model.DataFields)
                {
                    model.Columns.Add(new KeyValuePair<AxisItem, PivotGridField>(item, dataField));
                }
            }
            return model;
        }

        private List<AxisItem> BuildAxis(string axis, List<PivotGridField> axisFields, List<object> source, bool showTotals, bool showGrandTotal)
        {
            var items = new List<AxisItem>();
            if (axisFields.Count > 0)
            {
                AddGroups(axis, axisFields, source, 0, new object[0], showTotals, items);
            }
            if (axisFields.Count == 0 || showGrandTotal)
            {
                items.Add(new AxisItem { Path = new object[0], IsGrandTotal = true, Key = axis + ":*" });
            }
            return items;
        }

        private void AddGroups(string axis, List<PivotGridField> axisFields, List<object> source, int level, object[] prefix, bool showTotals, List<AxisItem> items)
        {
            var field = axisFields[level];
            var groups = source.GroupBy(r => GroupValue(r, field), new ValueComparer()).ToList();
            groups.Sort((a, b) => field.SortOrder == PivotSortOrder.Descending ? DataHelper.Compare(b.Key, a.Key) : DataHelper.Compare(a.Key, b.Key));
            foreach (var group in groups)
            {
                var path = prefix.Concat(new[] { group.Key }).ToArray();
                string key = PathKey(axis, path);
                bool last = level == axisFields.Count - 1;
                if (last || collapsed.Contains(key))
                {
                    items.Add(new AxisItem { Path = path, HasChildren = !last, Key = key });
                    continue;
                }
                AddGroups(axis, axisFields, group.ToList(), level + 1, path, showTotals, items);
                if (showTotals)
                {
                    // The group total follows its children, as in the control.
                    items.Add(new AxisItem { Path = path, HasChildren = true, Key = key, IsTotal = true });
                }
            }
        }

        private static string PathKey(string axis, object[] path)
        {
            return axis + ":" + string.Join("|", path.Select(v => Uri.EscapeDataString(Convert.ToString(v, CultureInfo.InvariantCulture))));
        }

        private sealed class ValueComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return x == null ? y == null : y != null && DataHelper.Compare(x, y) == 0;
            }

            public int GetHashCode(object obj)
            {
                return obj == null ? 0 : Convert.ToString(obj, CultureInfo.InvariantCulture).ToUpperInvariant().GetHashCode();
            }
        }

        private static bool Matches(object record, AxisItem item, List<PivotGridField> axisFields)
        {
            for (int i = 0; i < item.Path.Length; i++)
            {
                var value = GroupValue(record, axisFields[i]);
                if (value == null ? item.Path[i] != null : item.Path[i] == null || DataHelper.Compare(value, item.Path[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        private List<object> CellRecords(Model model, AxisItem row, AxisItem column)
        {
            return model.Records.Where(r => Matches(r, row, model.RowFields) && Matches(r, column, model.ColumnFields)).ToList();
        }

        /// <summary>The data field's summary over the records (Sum falls back to Count for non-numbers).</summary>
        private static object Summary(PivotGridField dataField, List<object> cellRecords)
        {
            var values = cellRecords.Select(r => DataHelper.GetValue(r, dataField.FieldName)).Where(v => !DataHelper.IsNull(v)).ToList();
            if (values.Count == 0)
            {
                return null;
            }
            var type = dataField.SummaryType;
            decimal number;
            bool numeric = values.All(v => !(v is string) && !(v is DateTime) && decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number));
            if (!numeric && (type == PivotSummaryType.Sum || type == PivotSummaryType.Average))
            {
                type = PivotSummaryType.Count;
            }
            switch (type)
            {
                case PivotSummaryType.Count: return values.Count;
                case PivotSummaryType.Average: return values.Average(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                case PivotSummaryType.Min: return values.Aggregate((x, y) => DataHelper.Compare(x, y) <= 0 ? x : y);
                case PivotSummaryType.Max: return values.Aggregate((x, y) => DataHelper.Compare(x, y) >= 0 ? x : y);
                default: return values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            }
        }

        private object CellValue(Model model, int columnIndex, int rowIndex)
        {
            var column = model.Columns[columnIndex];
            if (column.Value == null)
            {
                return null;
            }
            var value = Summary(column.Value, CellRecords(model, model.Rows[rowIndex], column.Key));
            var args = new PivotCellValueEventArgs(column.Value, value, columnIndex, rowIndex);
            CustomCellValue?.Invoke(this, args);
            return args.Value;
        }

        private string CellText(Model model, int columnIndex, int rowIndex)
        {
            var dataField = model.Columns[columnIndex].Value;
            var value = CellValue(model, columnIndex, rowIndex);
            var text = dataField == null ? string.Empty : dataField.CellFormat.GetDisplayText(value);
            var args = new PivotCellDisplayTextEventArgs(dataField, value, text, columnIndex, rowIndex);
            CustomCellDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }

        private static string GrandTotalText
        {
            get { return PivotGridLocalizer.GetString(PivotGridStringId.GrandTotal); }
        }

        /// <summary>The records behind one cell of the data area.</summary>
        public PivotDrillDownDataSource CreateDrillDownDataSource(int columnIndex, int rowIndex)
        {
            var model = BuildModel();
            if (rowIndex < 0 || rowIndex >= model.Rows.Count || columnIndex < 0 || columnIndex >= model.Columns.Count)
            {
                return new PivotDrillDownDataSource(new List<object>());
            }
            return new PivotDrillDownDataSource(CellRecords(model, model.Rows[rowIndex], model.Columns[columnIndex].Key));
        }

        #endregion

        #region Collapsed groups, layout and state

        public void CollapseAll()
        {
            var model = BuildModel();
            collapsed.Clear();
            CollapseLevel("R", model.RowFields, model.Records, 0, new object[0]);
            CollapseLevel("C", model.ColumnFields, model.Records, 0, new object[0]);
        }

        private void CollapseLevel(string axis, List<PivotGridField> axisFields, List<object> source, int level, object[] prefix)
        {
            if (level >= axisFields.Count - 1)
            {
                return;
            }
            foreach (var group in source.GroupBy(r => GroupValue(r, axisFields[level]), new ValueComparer()))
            {
                var path = prefix.Concat(new[] { group.Key }).ToArray();
                collapsed.Add(PathKey(axis, path));
                CollapseLevel(axis, axisFields, group.ToList(), level + 1, path);
            }
        }

        public void ExpandAll()
        {
            collapsed.Clear();
        }

        public string SaveCollapsedStateToString()
        {
            return string.Join("\n", collapsed.OrderBy(k => k, StringComparer.Ordinal));
        }

        public void LoadCollapsedStateFromString(string state)
        {
            collapsed.Clear();
            foreach (var key in (state ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collapsed.Add(key);
            }
        }

        /// <summary>The fields (areas, places, grouping, sorting, formats) and view options as text.</summary>
        public string SaveLayoutToString()
        {
            var layout = HttpUtility.ParseQueryString(string.Empty);
            layout["v"] = OptionsLayout.LayoutVersion ?? string.Empty;
            layout["fields"] = string.Join("|", fields.Select(f => string.Join("~", new[]
            {
                f.ID, f.FieldName, f.Caption, f.Area.ToString(), f.AreaIndex.ToString(CultureInfo.InvariantCulture), f.Visible ? "1" : "0",
                f.GroupInterval.ToString(), f.SortOrder.ToString(), f.SummaryType.ToString(),
                f.CellFormat.FormatType.ToString(), f.CellFormat.FormatString, f.ValueFormat.FormatType.ToString(), f.ValueFormat.FormatString
            }.Select(p => Uri.EscapeDataString(p ?? string.Empty)))));
            layout["view"] = string.Join(",", new[] { OptionsView.ShowColumnTotals, OptionsView.ShowRowTotals, OptionsView.ShowColumnGrandTotals, OptionsView.ShowRowGrandTotals, OptionsView.ShowFilterHeaders }.Select(b => b ? "1" : "0"));
            layout["rpp"] = OptionsPager.RowsPerPage.ToString(CultureInfo.InvariantCulture);
            return layout.ToString();
        }

        /// <summary>
        /// Loads a saved layout: fields with the same ID (else field name) are updated in place, fields
        /// the layout adds are created, and fields it lacks are removed. An empty layout changes nothing.
        /// </summary>
        public void LoadLayoutFromString(string layoutState, PivotGridWebOptionsLayout optionsLayout)
        {
            if (string.IsNullOrEmpty(layoutState))
            {
                return;
            }
            var layout = HttpUtility.ParseQueryString(layoutState);
            if (layout["fields"] == null)
            {
                throw new FormatException("The text is not a pivot grid layout.");
            }
            var kept = new List<PivotGridField>();
            foreach (var entry in layout["fields"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var p = entry.Split('~').Select(Uri.UnescapeDataString).ToArray();
                if (p.Length < 13)
                {
                    throw new FormatException("A pivot grid layout field is incomplete.");
                }
                string id = string.IsNullOrEmpty(p[0]) ? null : p[0];
                var field = fields.FirstOrDefault(f => id != null ? f.ID == id : f.ID == null && f.FieldName == p[1]);
                if (field == null)
                {
                    field = new PivotGridField { ID = id };
                    fields.Add(field);
                }
                field.FieldName = p[1];
                field.Caption = p[2].Length == 0 ? null : p[2];
                field.Area = (PivotArea)Enum.Parse(typeof(PivotArea), p[3]);
                field.AreaIndex = int.Parse(p[4], CultureInfo.InvariantCulture);
                field.Visible = p[5] == "1";
                field.GroupInterval = (PivotGroupInterval)Enum.Parse(typeof(PivotGroupInterval), p[6]);
                field.SortOrder = (PivotSortOrder)Enum.Parse(typeof(PivotSortOrder), p[7]);
                field.SummaryType = (PivotSummaryType)Enum.Parse(typeof(PivotSummaryType), p[8]);
                field.CellFormat.FormatType = (FormatType)Enum.Parse(typeof(FormatType), p[9]);
                field.CellFormat.FormatString = p[10];
                field.ValueFormat.FormatType = (FormatType)Enum.Parse(typeof(FormatType), p[11]);
                field.ValueFormat.FormatString = p[12];
                kept.Add(field);
            }
            foreach (var field in fields.Where(f => !kept.Contains(f)).ToList())
            {
                fields.Remove(field);
            }
            var view = (layout["view"] ?? string.Empty).Split(',');
            if (view.Length == 5)
            {
                OptionsView.ShowColumnTotals = view[0] == "1";
                OptionsView.ShowRowTotals = view[1] == "1";
                OptionsView.ShowColumnGrandTotals = view[2] == "1";
                OptionsView.ShowRowGrandTotals = view[3] == "1";
                OptionsView.ShowFilterHeaders = view[4] == "1";
            }
            int rows;
            if (int.TryParse(layout["rpp"], NumberStyles.Integer, CultureInfo.InvariantCulture, out rows))
            {
                OptionsPager.RowsPerPage = rows;
            }
        }

        private string SaveState()
        {
            var state = HttpUtility.ParseQueryString(string.Empty);
            state["pi"] = pageIndex.ToString(CultureInfo.InvariantCulture);
            state["cs"] = SaveCollapsedStateToString();
            return state.ToString();
        }

        protected override void LoadClientState(string state)
        {
            var values = HttpUtility.ParseQueryString(state ?? string.Empty);
            int.TryParse(values["pi"], NumberStyles.Integer, CultureInfo.InvariantCulture, out pageIndex);
            LoadCollapsedStateFromString(values["cs"]);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var state = postCollection[UniqueID + "$State"];
            if (state != null)
            {
                LoadClientState(state);
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        /// <summary>Client actions: "PAGE:n" and "TOGGLE:groupKey".</summary>
        protected override void RaisePostBack(string argument)
        {
            var parts = argument.Split(new[] { ':' }, 2);
            if (parts[0] == "PAGE")
            {
                PageIndex = int.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            else if (parts[0] == "TOGGLE" && OptionsCustomization.AllowExpand)
            {
                if (!collapsed.Remove(parts[1]))
                {
                    collapsed.Add(parts[1]);
                }
            }
        }

        protected override void RaiseCallback(string parameter)
        {
            CustomCallback?.Invoke(this, new PivotGridCustomCallbackEventArgs(parameter));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                Page.RegisterRequiresPostBack(this);
            }
        }

        #endregion

        #region Export and rendering

        /// <summary>The data area with its row and column headings, every row (no paging).</summary>
        internal ExportTable CreateExportTable()
        {
            var model = BuildModel();
            var table = new ExportTable();
            var header = new List<ExportCell> { new ExportCell(null, string.Join(" / ", model.RowFields.Select(f => f.Caption ?? f.FieldName))) };
            var columnIndexes = Enumerable.Range(0, model.Columns.Count).ToList();
            header.AddRange(columnIndexes.Select(c => new ExportCell(null, ColumnText(model, c))));
            table.Rows.Add(header);
            for (int r = 0; r < model.Rows.Count; r++)
            {
                var item = model.Rows[r];
                var row = new List<ExportCell> { new ExportCell(null, RowText(model, item)) };
                row.AddRange(columnIndexes.Select(c => new ExportCell(CellValue(model, c, r), CellText(model, c, r))));
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>A row's heading: its whole group path ("2023 / Qtr 1"), a group total, or the grand total.</summary>
        private static string RowText(Model model, AxisItem item)
        {
            return item.IsGrandTotal ? GrandTotalText
                : string.Join(" / ", item.Path.Select((v, i) => ValueText(model.RowFields[i], v))) + (item.IsTotal ? " " + PivotGridLocalizer.GetString(PivotGridStringId.Total) : string.Empty);
        }

        private string ColumnText(Model model, int columnIndex)
        {
            var column = model.Columns[columnIndex];
            string text = model.ColumnFields.Count == 0 ? string.Empty : column.Key.IsGrandTotal ? GrandTotalText
                : string.Join(" / ", column.Key.Path.Select((v, i) => ValueText(model.ColumnFields[i], v))) + (column.Key.IsTotal ? " " + PivotGridLocalizer.GetString(PivotGridStringId.Total) : string.Empty);
            if (column.Value != null && (model.DataFields.Count > 1 || text.Length == 0))
            {
                text = text.Length == 0 ? column.Value.Caption ?? column.Value.FieldName : text + " | " + (column.Value.Caption ?? column.Value.FieldName);
            }
            return text;
        }

        private string Action(string action)
        {
            return "ASPxRequest('" + ClientID + "','" + UniqueID + "','" + action.Replace("'", "%27") + "');return false;";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var model = BuildModel();
            writer.Write("<input type=\"hidden\" name=\"{0}$State\" value=\"{1}\" />", UniqueID, HttpUtility.HtmlAttributeEncode(SaveState()));
            if (OptionsView.ShowFilterHeaders)
            {
                writer.Write("<div class=\"dxpgFilterArea\">");
                foreach (var field in GetFieldsByArea(PivotArea.FilterArea))
                {
                    writer.Write("<span class=\"dxpgHeader\">{0}</span> ", HttpUtility.HtmlEncode(field.Caption ?? field.FieldName));
                }
                writer.Write("</div>");
            }
            int rowsPerPage = OptionsPager.RowsPerPage;
            int pageCount = rowsPerPage <= 0 ? 1 : Math.Max(1, (model.Rows.Count + rowsPerPage - 1) / rowsPerPage);
            int page = Math.Min(pageIndex, pageCount - 1);
            int first = rowsPerPage <= 0 ? 0 : page * rowsPerPage;
            int last = rowsPerPage <= 0 ? model.Rows.Count : Math.Min(model.Rows.Count, first + rowsPerPage);

            var html = new StringBuilder("<table class=\"dxpgControl\" cellspacing=\"0\"><tr><th>");
            html.Append(HttpUtility.HtmlEncode(string.Join(" / ", model.RowFields.Select(f => f.Caption ?? f.FieldName))));
            html.Append("</th>");
            for (int c = 0; c < model.Columns.Count; c++)
            {
                var item = model.Columns[c].Key;
                html.Append("<th>").Append(Toggle(item)).Append(HttpUtility.HtmlEncode(ColumnText(model, c))).Append("</th>");
            }
            html.Append("</tr>");
            for (int r = first; r < last; r++)
            {
                var item = model.Rows[r];
                int level = item.IsGrandTotal ? 0 : item.Path.Length - 1;
                html.Append(item.IsTotal || item.IsGrandTotal ? "<tr class=\"dxpgTotal\">" : "<tr>");
                html.AppendFormat("<th style=\"padding-left:{0}em\">", level);
                html.Append(Toggle(item)).Append(HttpUtility.HtmlEncode(model.RowFields.Count == 0 && item.IsGrandTotal ? string.Empty : RowText(model, item))).Append("</th>");
                for (int c = 0; c < model.Columns.Count; c++)
                {
                    html.Append("<td>").Append(HttpUtility.HtmlEncode(CellText(model, c, r))).Append("</td>");
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            writer.Write(html.ToString());
            if (pageCount > 1)
            {
                writer.Write("<div class=\"dxpgPager\">");
                for (int p = 0; p < pageCount; p++)
                {
                    writer.Write(p == page ? "<b>{1}</b> " : "<a href=\"#\" onclick=\"{0}\">{1}</a> ", Action("PAGE:" + p.ToString(CultureInfo.InvariantCulture)), p + 1);
                }
                writer.Write("</div>");
            }
        }

        private string Toggle(AxisItem item)
        {
            if (!item.HasChildren || !OptionsCustomization.AllowExpand || item.IsGrandTotal)
            {
                return string.Empty;
            }
            return "<a href=\"#\" class=\"dxpgToggle\" onclick=\"" + Action("TOGGLE:" + item.Key) + "\">" + (collapsed.Contains(item.Key) ? "[+]" : "[-]") + "</a> ";
        }

        #endregion
    }
}
