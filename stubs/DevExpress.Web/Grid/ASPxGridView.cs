// Stand-in for the DevExpress ASP.NET grid (ASPxGridView), written from the suite's callers (040
// GridItem/PivotItem, 002 Payment/RecentActivity/ServiceCallDetails). It binds its data source,
// filters (FilterExpression and the filter row), sorts (by value, display text or CustomColumnSort),
// pages, totals its summaries, renders an HTML table, and raises the events its callers handle.
// Paging, sorting, filtering and custom buttons reach it from the page as callbacks or postbacks.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Web.Internal;
using DevExpress.Web.Localization;
using DevExpress.XtraGrid;

namespace DevExpress.Web
{
    public class ASPxGridViewSettings
    {
        public bool ShowFilterRow { get; set; }

        public bool ShowGroupPanel { get; set; }

        public bool ShowGroupedColumns { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowColumnHeaders { get; set; } = true;
    }

    public enum GridViewPagerMode { ShowPager, ShowAllRecords }

    public class ASPxGridViewPagerSettings
    {
        public int PageSize { get; set; } = 10;

        public GridViewPagerMode Mode { get; set; }

        public bool AlwaysShowPager { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class ASPxGridViewBehaviorSettings
    {
        public bool AllowGroup { get; set; } = true;

        public bool AllowSort { get; set; } = true;

        public bool AllowFocusedRow { get; set; }
    }

    public class ASPxGridViewTextSettings
    {
        public string EmptyDataRow { get; set; } = "No data to display";
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : ASPxWebControl, INamingContainer, IPostBackDataHandler
    {
        private readonly GridViewColumnCollection columns;
        private readonly ASPxSummaryItemCollection totalSummary = new ASPxSummaryItemCollection();
        private readonly List<KeyValuePair<string, ColumnSortOrder>> sorting = new List<KeyValuePair<string, ColumnSortOrder>>();
        private readonly Dictionary<string, string> filterRow = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> pendingColumnLayout = new Dictionary<string, string[]>();
        private readonly Dictionary<int, List<GridViewDataItemTemplateContainer>> cellTemplates = new Dictionary<int, List<GridViewDataItemTemplateContainer>>();
        private GridViewFooterRowTemplateContainer footerTemplate;
        private List<object> rows;
        private List<int> visibleRows;
        private string filterExpression = string.Empty;
        private int pageIndex;

        public ASPxGridView()
        {
            columns = new GridViewColumnCollection(this);
            Settings = new ASPxGridViewSettings();
            SettingsPager = new ASPxGridViewPagerSettings();
            SettingsBehavior = new ASPxGridViewBehaviorSettings();
            SettingsText = new ASPxGridViewTextSettings();
            Templates = new GridViewTemplates();
            AutoGenerateColumns = true;
        }

        #region Properties

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxSummaryItemCollection TotalSummary
        {
            get { return totalSummary; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewSettings Settings { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewPagerSettings SettingsPager { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewBehaviorSettings SettingsBehavior { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewTextSettings SettingsText { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewTemplates Templates { get; }

        public object DataSource { get; set; }

        public string KeyFieldName { get; set; }

        public bool AutoGenerateColumns { get; set; }

        /// <summary>The row filter in criteria text; setting it clears the filter row.</summary>
        public string FilterExpression
        {
            get { return filterExpression; }
            set
            {
                filterExpression = value ?? string.Empty;
                filterRow.Clear();
                visibleRows = null;
            }
        }

        public int PageIndex
        {
            get { return Math.Max(0, Math.Min(pageIndex, PageCount - 1)); }
            set { pageIndex = Math.Max(0, value); }
        }

        public int PageCount
        {
            get
            {
                int size = PageSize;
                return size <= 0 ? 1 : Math.Max(1, (VisibleRowCount + size - 1) / size);
            }
        }

        /// <summary>The rows left after the filter, over all pages.</summary>
        public int VisibleRowCount
        {
            get { return VisibleRows.Count; }
        }

        private int PageSize
        {
            get { return SettingsPager.Mode == GridViewPagerMode.ShowAllRecords ? 0 : SettingsPager.PageSize; }
        }

        #endregion

        #region Events

        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;

        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;

        public event ASPxGridViewTableDataCellEventHandler HtmlDataCellPrepared;

        public event ASPxGridViewSummaryDisplayTextEventHandler SummaryDisplayText;

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public event ASPxGridViewCustomButtonCallbackEventHandler CustomButtonCallback;

        public event ASPxGridViewCustomButtonEventHandler CustomButtonInitialize;

        public event CustomColumnSortEventHandler CustomColumnSort;

        #endregion

        #region Data

        /// <summary>Raises DataBinding (where a page may set DataSource), then takes the source's rows.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            rows = DataHelper.GetRows(DataSource);
            visibleRows = null;
            if (AutoGenerateColumns && columns.Count == 0)
            {
                foreach (var field in DataHelper.GetFieldNames(DataSource))
                {
                    columns.Add(new GridViewDataTextColumn { FieldName = field, Caption = field });
                }
            }
        }

        private List<object> Rows
        {
            get
            {
                if (rows == null)
                {
                    rows = DataHelper.GetRows(DataSource);
                }
                return rows;
            }
        }

        /// <summary>List-source indexes of the filtered rows in sorted order.</summary>
        private List<int> VisibleRows
        {
            get
            {
                if (visibleRows == null)
                {
                    var filter = CriteriaFilter.Parse(filterExpression);
                    var list = Enumerable.Range(0, Rows.Count).Where(i => filter.Fits(f => FilterValue(i, f))).ToList();
                    if (sorting.Count > 0 || DataColumns.Any(c => c.GroupIndex >= 0))
                    {
                        list.Sort(CompareRows);
                    }
                    visibleRows = list;
                }
                return visibleRows;
            }
        }

        private IEnumerable<GridViewDataColumn> DataColumns
        {
            get { return columns.OfType<GridViewDataColumn>(); }
        }

        private GridViewDataColumn ColumnOf(string fieldName)
        {
            return DataColumns.FirstOrDefault(c => c.FieldName == fieldName);
        }

        private object ValueOf(int listIndex, string fieldName)
        {
            return DataHelper.GetValue(Rows[listIndex], fieldName);
        }

        private string DisplayTextOf(int listIndex, GridViewDataColumn column)
        {
            return column.GetDisplayText(ValueOf(listIndex, column.FieldName), f => ValueOf(listIndex, f));
        }

        private object FilterValue(int listIndex, string fieldName)
        {
            var column = ColumnOf(fieldName);
            return column != null && column.Settings.FilterMode == ColumnFilterMode.DisplayText
                ? DisplayTextOf(listIndex, column)
                : ValueOf(listIndex, fieldName);
        }

        private int CompareRows(int a, int b)
        {
            var order = DataColumns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex)
                .Select(c => new KeyValuePair<string, ColumnSortOrder>(c.FieldName, GetSortOrder(c.FieldName) == ColumnSortOrder.Descending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending))
                .Concat(sorting);
            foreach (var sort in order)
            {
                var column = ColumnOf(sort.Key);
                int result;
                if (column != null && column.Settings.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
                {
                    var args = new CustomColumnSortEventArgs(column, ValueOf(a, sort.Key), ValueOf(b, sort.Key), a, b, sort.Value);
                    CustomColumnSort(this, args);
                    result = args.Handled ? args.Result : DataHelper.Compare(args.Value1, args.Value2);
                }
                else if (column != null && column.Settings.SortMode == ColumnSortMode.DisplayText)
                {
                    result = string.Compare(DisplayTextOf(a, column), DisplayTextOf(b, column), StringComparison.CurrentCultureIgnoreCase);
                }
                else
                {
                    result = DataHelper.Compare(ValueOf(a, sort.Key), ValueOf(b, sort.Key));
                }
                if (result != 0)
                {
                    return sort.Value == ColumnSortOrder.Descending ? -result : result;
                }
            }
            return a.CompareTo(b);
        }

        internal ColumnSortOrder GetSortOrder(string fieldName)
        {
            return sorting.Where(s => s.Key == fieldName).Select(s => s.Value).FirstOrDefault();
        }

        internal void SetSortOrder(string fieldName, ColumnSortOrder order, int sortIndex)
        {
            sorting.RemoveAll(s => s.Key == fieldName);
            if (order != ColumnSortOrder.None)
            {
                int index = sortIndex < 0 || sortIndex > sorting.Count ? sorting.Count : sortIndex;
                sorting.Insert(index, new KeyValuePair<string, ColumnSortOrder>(fieldName, order));
            }
            visibleRows = null;
        }

        /// <summary>The value of one field (or an array of values for several) of a shown row; null out of range.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            if (visibleIndex < 0 || visibleIndex >= VisibleRows.Count || fieldNames == null)
            {
                return null;
            }
            int listIndex = VisibleRows[visibleIndex];
            if (fieldNames.Length == 1)
            {
                return ValueOf(listIndex, fieldNames[0]);
            }
            return fieldNames.Select(f => ValueOf(listIndex, f)).ToArray();
        }

        internal object GetRowKey(int visibleIndex)
        {
            return string.IsNullOrEmpty(KeyFieldName) ? null : GetRowValues(visibleIndex, KeyFieldName);
        }

        #endregion

        #region Layout and state

        /// <summary>The page, page size, sorting, filter and each column's visibility, width and place, as text.</summary>
        public string SaveClientLayout()
        {
            var layout = SaveState();
            layout["cols"] = string.Join("|", columns.Select(c => string.Join("~", Escape(ColumnKey(c)), c.Visible ? "1" : "0", Escape(c.Width.ToString(CultureInfo.InvariantCulture)), c.VisibleIndex.ToString(CultureInfo.InvariantCulture))));
            return layout.ToString();
        }

        /// <summary>Restores what SaveClientLayout wrote; columns not yet in the grid take theirs when added.</summary>
        public void LoadClientLayout(string layoutData)
        {
            if (string.IsNullOrEmpty(layoutData))
            {
                return;
            }
            var layout = HttpUtility.ParseQueryString(layoutData);
            LoadState(layout);
            pendingColumnLayout.Clear();
            foreach (var entry in (layout["cols"] ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('~').Select(Uri.UnescapeDataString).ToArray();
                pendingColumnLayout[parts[0]] = parts;
            }
            foreach (var column in columns)
            {
                ApplyColumnLayout(column);
            }
        }

        internal void ApplyColumnLayout(GridViewColumn column)
        {
            string[] parts;
            if (pendingColumnLayout.TryGetValue(ColumnKey(column), out parts) && parts.Length >= 4)
            {
                column.Visible = parts[1] == "1";
                column.Width = string.IsNullOrEmpty(parts[2]) ? Unit.Empty : Unit.Parse(parts[2], CultureInfo.InvariantCulture);
                column.VisibleIndex = int.Parse(parts[3], CultureInfo.InvariantCulture);
            }
        }

        private static string ColumnKey(GridViewColumn column)
        {
            var data = column as GridViewDataColumn;
            return data != null && !string.IsNullOrEmpty(data.FieldName) ? data.FieldName : column.Name ?? column.Caption ?? string.Empty;
        }

        private static string Escape(string text)
        {
            return Uri.EscapeDataString(text ?? string.Empty).Replace("'", "%27");
        }

        private NameValueCollection SaveState()
        {
            var state = HttpUtility.ParseQueryString(string.Empty);
            state["pi"] = pageIndex.ToString(CultureInfo.InvariantCulture);
            state["ps"] = SettingsPager.PageSize.ToString(CultureInfo.InvariantCulture);
            state["s"] = string.Join("|", sorting.Select(s => Escape(s.Key) + "~" + (s.Value == ColumnSortOrder.Descending ? "d" : "a")));
            state["fe"] = filterExpression;
            state["fr"] = string.Join("|", filterRow.Select(f => Escape(f.Key) + "~" + Escape(f.Value)));
            return state;
        }

        private void LoadState(NameValueCollection state)
        {
            int number;
            if (int.TryParse(state["pi"], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                pageIndex = number;
            }
            if (int.TryParse(state["ps"], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                SettingsPager.PageSize = number;
            }
            sorting.Clear();
            foreach (var entry in (state["s"] ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('~');
                sorting.Add(new KeyValuePair<string, ColumnSortOrder>(Uri.UnescapeDataString(parts[0]), parts.Length > 1 && parts[1] == "d" ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending));
            }
            FilterExpression = state["fe"];
            foreach (var entry in (state["fr"] ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('~');
                filterRow[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            visibleRows = null;
        }

        protected override void LoadClientState(string state)
        {
            LoadState(HttpUtility.ParseQueryString(state ?? string.Empty));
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

        /// <summary>Client actions: "PAGE:n", "SORT:field", "FILTER:field:text", "CBTN:buttonId:visibleIndex".</summary>
        protected override void RaisePostBack(string argument)
        {
            var parts = argument.Split(new[] { ':' }, 3);
            switch (parts[0])
            {
                case "PAGE":
                    PageIndex = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    break;
                case "SORT":
                    string field = Uri.UnescapeDataString(parts[1]);
                    var order = GetSortOrder(field) == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                    sorting.Clear();
                    SetSortOrder(field, order, 0);
                    break;
                case "FILTER":
                    ApplyFilterRow(Uri.UnescapeDataString(parts[1]), parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "CBTN":
                    CustomButtonCallback?.Invoke(this, new ASPxGridViewCustomButtonCallbackEventArgs(Uri.UnescapeDataString(parts[1]), int.Parse(parts[2], CultureInfo.InvariantCulture)));
                    break;
            }
        }

        protected override void RaiseCallback(string parameter)
        {
            CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs(parameter));
        }

        /// <summary>Sets one filter-row text and builds FilterExpression from all of them.</summary>
        private void ApplyFilterRow(string fieldName, string text)
        {
            var values = new Dictionary<string, string>(filterRow);
            values[fieldName] = text ?? string.Empty;
            var conditions = new List<string>();
            foreach (var value in values.Where(v => v.Value.Length > 0))
            {
                var column = ColumnOf(value.Key);
                var condition = column == null ? AutoFilterCondition.Default : column.Settings.AutoFilterCondition;
                if (condition == AutoFilterCondition.Default)
                {
                    condition = AutoFilterCondition.BeginsWith;
                }
                conditions.Add(CriteriaFilter.Build(value.Key, condition, value.Value));
            }
            FilterExpression = string.Join(" And ", conditions);
            foreach (var value in values)
            {
                filterRow[value.Key] = value.Value;
            }
            pageIndex = 0;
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

        #region Templates and rendering

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            List<GridViewDataItemTemplateContainer> containers;
            if (!cellTemplates.TryGetValue(visibleIndex, out containers))
            {
                return null;
            }
            return containers.Where(c => column == null || c.Column == column).Select(c => c.FindControl(id)).FirstOrDefault(c => c != null);
        }

        public Control FindFooterRowTemplateControl(string id)
        {
            return FooterTemplate == null ? null : FooterTemplate.FindControl(id);
        }

        private GridViewFooterRowTemplateContainer FooterTemplate
        {
            get
            {
                if (footerTemplate == null && Templates.FooterRow != null)
                {
                    footerTemplate = new GridViewFooterRowTemplateContainer(this) { ID = "footer" };
                    Templates.FooterRow.InstantiateIn(footerTemplate);
                    Controls.Add(footerTemplate);
                    footerTemplate.DataBind();
                }
                return footerTemplate;
            }
        }

        private List<GridViewColumn> ShownColumns
        {
            get
            {
                return columns.Select((c, i) => new { c, i }).Where(x => x.c.Visible)
                    .OrderBy(x => x.c.VisibleIndex < 0 ? int.MaxValue : x.c.VisibleIndex).ThenBy(x => x.i)
                    .Select(x => x.c).ToList();
            }
        }

        private string Action(string action)
        {
            return "ASPxRequest('" + ClientID + "','" + UniqueID + "','" + action.Replace("'", "%27") + "');return false;";
        }

        /// <summary>Builds the table for the current page; the row and cell events fire here.</summary>
        private Table BuildTable()
        {
            Controls.Clear();
            cellTemplates.Clear();
            var table = new Table { CssClass = "dxgvTable" };
            table.Attributes["cellspacing"] = "0";
            Controls.Add(table);
            var shown = ShownColumns;

            if (Settings.ShowColumnHeaders)
            {
                var header = new TableHeaderRow { CssClass = "dxgvHeaderRow" };
                foreach (var column in shown)
                {
                    var cell = new TableHeaderCell();
                    cell.MergeStyle(column.HeaderStyle);
                    if (!column.Width.IsEmpty)
                    {
                        cell.Width = column.Width;
                    }
                    var data = column as GridViewDataColumn;
                    string caption = HttpUtility.HtmlEncode(data != null && string.IsNullOrEmpty(column.Caption) ? data.FieldName : column.Caption);
                    if (data != null && SettingsBehavior.AllowSort && FormatInfo.IsTrue(data.Settings.AllowSort, true) && !string.IsNullOrEmpty(data.FieldName))
                    {
                        var order = GetSortOrder(data.FieldName);
                        cell.Text = "<a href=\"#\" onclick=\"" + Action("SORT:" + Escape(data.FieldName)) + "\">" + caption + "</a>"
                            + (order == ColumnSortOrder.Ascending ? " &#9650;" : order == ColumnSortOrder.Descending ? " &#9660;" : string.Empty);
                    }
                    else
                    {
                        cell.Text = caption;
                    }
                    header.Cells.Add(cell);
                }
                table.Rows.Add(header);
            }

            if (Settings.ShowFilterRow)
            {
                var filter = new TableRow { CssClass = "dxgvFilterRow" };
                foreach (var column in shown)
                {
                    var cell = new TableCell();
                    var data = column as GridViewDataColumn;
                    if (data != null && !string.IsNullOrEmpty(data.FieldName) && FormatInfo.IsTrue(data.Settings.AllowAutoFilter, true))
                    {
                        string value;
                        filterRow.TryGetValue(data.FieldName, out value);
                        var condition = data.Settings.AutoFilterCondition == AutoFilterCondition.Default ? AutoFilterCondition.BeginsWith : data.Settings.AutoFilterCondition;
                        ASPxGridViewStringId titleId;
                        string title = Enum.TryParse("AutoFilter" + condition, out titleId) ? ASPxGridViewLocalizer.GetString(titleId) : condition.ToString();
                        cell.Text = "<input type=\"text\" title=\"" + HttpUtility.HtmlAttributeEncode(title) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value ?? string.Empty)
                            + "\" onchange=\"" + Action("FILTER:" + Escape(data.FieldName) + ":").Replace("');return false;", "'+this.value);return false;") + "\" />";
                    }
                    filter.Cells.Add(cell);
                }
                table.Rows.Add(filter);
            }

            int first = PageSize <= 0 ? 0 : PageIndex * PageSize;
            int last = PageSize <= 0 ? VisibleRowCount : Math.Min(VisibleRowCount, first + PageSize);
            for (int visibleIndex = first; visibleIndex < last; visibleIndex++)
            {
                BuildDataRow(table, visibleIndex, shown);
            }
            if (VisibleRowCount == 0)
            {
                var empty = new TableRow { CssClass = "dxgvEmptyDataRow" };
                empty.Cells.Add(new TableCell { ColumnSpan = Math.Max(1, shown.Count), Text = HttpUtility.HtmlEncode(SettingsText.EmptyDataRow) });
                table.Rows.Add(empty);
            }

            if (Settings.ShowFooter)
            {
                var footer = new TableFooterRow { CssClass = "dxgvFooter" };
                foreach (var column in shown)
                {
                    var cell = new TableCell();
                    cell.Text = string.Join("<br />", totalSummary.Where(s => SummaryColumn(s) == column).Select(SummaryText));
                    footer.Cells.Add(cell);
                }
                if (FooterTemplate != null)
                {
                    var cell = new TableCell { ColumnSpan = Math.Max(1, shown.Count) };
                    footer.Cells.Clear();
                    cell.Controls.Add(FooterTemplate);
                    footer.Cells.Add(cell);
                }
                table.Rows.Add(footer);
            }
            return table;
        }

        private void BuildDataRow(Table table, int visibleIndex, List<GridViewColumn> shown)
        {
            int listIndex = VisibleRows[visibleIndex];
            object dataItem = Rows[listIndex];
            var row = new TableRow { CssClass = visibleIndex % 2 == 0 ? "dxgvDataRow" : "dxgvDataRow dxgvDataRowAlt" };
            var containers = new List<GridViewDataItemTemplateContainer>();
            cellTemplates[visibleIndex] = containers;
            var prepared = new List<KeyValuePair<TableCell, GridViewDataColumn>>();
            foreach (var column in shown)
            {
                var cell = new TableCell();
                cell.MergeStyle(column.CellStyle);
                row.Cells.Add(cell);
                var data = column as GridViewDataColumn;
                if (data != null)
                {
                    if (data.DataItemTemplate != null)
                    {
                        var container = new GridViewDataItemTemplateContainer(this, dataItem, visibleIndex, data) { ID = "cell" + visibleIndex + "_" + columns.IndexOf(column) };
                        data.DataItemTemplate.InstantiateIn(container);
                        cell.Controls.Add(container);
                        containers.Add(container);
                    }
                    else
                    {
                        cell.Text = CellHtml(listIndex, data);
                    }
                    prepared.Add(new KeyValuePair<TableCell, GridViewDataColumn>(cell, data));
                }
                else if (column is GridViewCommandColumn)
                {
                    cell.Text = CommandHtml((GridViewCommandColumn)column, visibleIndex);
                }
            }
            // The row's controls must be in the page before templates bind and the events look them up.
            table.Rows.Add(row);
            foreach (var container in containers)
            {
                container.DataBind();
            }
            HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs(this, row, GridViewRowType.Data, visibleIndex));
            foreach (var cell in prepared)
            {
                HtmlDataCellPrepared?.Invoke(this, new ASPxGridViewTableDataCellEventArgs(this, cell.Key, cell.Value, visibleIndex, ValueOf(listIndex, cell.Value.FieldName)));
            }
            HtmlRowPrepared?.Invoke(this, new ASPxGridViewTableRowEventArgs(this, row, GridViewRowType.Data, visibleIndex));
        }

        private string CellHtml(int listIndex, GridViewDataColumn column)
        {
            string text = DisplayTextOf(listIndex, column);
            string html = column.PropertiesEdit.EncodeHtml ? HttpUtility.HtmlEncode(text) : text;
            var link = column as GridViewDataHyperLinkColumn;
            if (link == null)
            {
                return html;
            }
            var value = ValueOf(listIndex, column.FieldName);
            if (DataHelper.IsNull(value))
            {
                return html;
            }
            string url = FormatInfo.Format(string.IsNullOrEmpty(link.PropertiesHyperLinkEdit.NavigateUrlFormatString) ? "{0}" : link.PropertiesHyperLinkEdit.NavigateUrlFormatString, value);
            string target = string.IsNullOrEmpty(link.PropertiesHyperLinkEdit.Target) ? string.Empty : " target=\"" + HttpUtility.HtmlAttributeEncode(link.PropertiesHyperLinkEdit.Target) + "\"";
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\"" + target + ">" + html + "</a>";
        }

        private string CommandHtml(GridViewCommandColumn column, int visibleIndex)
        {
            var html = new System.Text.StringBuilder();
            foreach (var button in column.CustomButtons)
            {
                var args = new ASPxGridViewCustomButtonEventArgs(column, button, visibleIndex);
                CustomButtonInitialize?.Invoke(this, args);
                if (!FormatInfo.IsTrue(args.Visible, button.Visible))
                {
                    continue;
                }
                string text = HttpUtility.HtmlEncode(args.Text ?? string.Empty);
                if (args.Enabled)
                {
                    html.Append("<a class=\"dxbButton\" href=\"#\" onclick=\"" + Action("CBTN:" + Escape(button.ID) + ":" + visibleIndex.ToString(CultureInfo.InvariantCulture)) + "\">" + text + "</a> ");
                }
                else
                {
                    html.Append("<span class=\"dxbButton dxbDisabled\">" + text + "</span> ");
                }
            }
            return html.ToString();
        }

        private GridViewColumn SummaryColumn(ASPxSummaryItem item)
        {
            return columns[string.IsNullOrEmpty(item.ShowInColumn) ? item.FieldName : item.ShowInColumn];
        }

        /// <summary>The total of one summary item over the filtered rows, e.g. a decimal Sum.</summary>
        private object GetTotalSummaryValue(ASPxSummaryItem item)
        {
            var values = VisibleRows.Select(i => ValueOf(i, item.FieldName)).Where(v => !DataHelper.IsNull(v)).ToList();
            switch (item.SummaryType)
            {
                case SummaryItemType.Count:
                    return values.Count;
                case SummaryItemType.Sum:
                    return values.Sum(v => Convert.ToDecimal(v, CultureInfo.CurrentCulture));
                case SummaryItemType.Average:
                    return values.Count == 0 ? (object)null : values.Average(v => Convert.ToDecimal(v, CultureInfo.CurrentCulture));
                case SummaryItemType.Min:
                    return values.Count == 0 ? null : values.Aggregate((x, y) => DataHelper.Compare(x, y) <= 0 ? x : y);
                case SummaryItemType.Max:
                    return values.Count == 0 ? null : values.Aggregate((x, y) => DataHelper.Compare(x, y) >= 0 ? x : y);
                default:
                    return null;
            }
        }

        private string SummaryText(ASPxSummaryItem item)
        {
            object value = GetTotalSummaryValue(item);
            string text = string.IsNullOrEmpty(item.DisplayFormat)
                ? item.SummaryType + "=" + FormatInfo.Format((SummaryColumn(item) as GridViewDataColumn)?.PropertiesEdit.DisplayFormatString, value)
                : FormatInfo.Format(item.DisplayFormat, value);
            var args = new ASPxGridViewSummaryDisplayTextEventArgs(item, value, text);
            SummaryDisplayText?.Invoke(this, args);
            return HttpUtility.HtmlEncode(args.Text);
        }

        /// <summary>The shown data columns and all filtered, sorted rows (every page) for an export.</summary>
        internal ExportTable CreateExportTable()
        {
            var shown = ShownColumns.OfType<GridViewDataColumn>().Where(c => !string.IsNullOrEmpty(c.FieldName)).ToList();
            var table = new ExportTable();
            table.Rows.Add(shown.Select(c => new ExportCell(null, string.IsNullOrEmpty(c.Caption) ? c.FieldName : c.Caption)).ToList());
            foreach (int listIndex in VisibleRows)
            {
                table.Rows.Add(shown.Select(c => new ExportCell(ValueOf(listIndex, c.FieldName), DisplayTextOf(listIndex, c))).ToList());
            }
            return table;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var table = BuildTable();
            writer.Write("<input type=\"hidden\" name=\"{0}$State\" value=\"{1}\" />", UniqueID, HttpUtility.HtmlAttributeEncode(SaveState().ToString()));
            table.RenderControl(writer);
            if (SettingsPager.Visible && PageSize > 0 && (PageCount > 1 || SettingsPager.AlwaysShowPager))
            {
                writer.Write("<div class=\"dxgvPager\">");
                for (int page = 0; page < PageCount; page++)
                {
                    if (page == PageIndex)
                    {
                        writer.Write("<b class=\"dxpCurrentPageNumber\">{0}</b> ", page + 1);
                    }
                    else
                    {
                        writer.Write("<a href=\"#\" onclick=\"{0}\">{1}</a> ", Action("PAGE:" + page.ToString(CultureInfo.InvariantCulture)), page + 1);
                    }
                }
                writer.Write("</div>");
            }
        }

        #endregion
    }
}
