// Stand-in for the DevExpress ASP.NET grid event arguments and handlers, written from the handlers
// in the suite's callers (040 GridItem/PivotItem, 002 Payment).
using System;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Web
{
    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);
    public delegate void ASPxGridViewTableDataCellEventHandler(object sender, ASPxGridViewTableDataCellEventArgs e);
    public delegate void ASPxGridViewSummaryDisplayTextEventHandler(object sender, ASPxGridViewSummaryDisplayTextEventArgs e);
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);
    public delegate void ASPxGridViewCustomButtonCallbackEventHandler(object sender, ASPxGridViewCustomButtonCallbackEventArgs e);
    public delegate void ASPxGridViewCustomButtonEventHandler(object sender, ASPxGridViewCustomButtonEventArgs e);
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        private readonly ASPxGridView grid;

        public ASPxGridViewTableRowEventArgs(ASPxGridView grid, TableRow row, GridViewRowType rowType, int visibleIndex)
        {
            this.grid = grid;
            Row = row;
            RowType = rowType;
            VisibleIndex = visibleIndex;
        }

        public TableRow Row { get; }

        public GridViewRowType RowType { get; }

        public int VisibleIndex { get; }

        public object KeyValue
        {
            get { return grid.GetRowKey(VisibleIndex); }
        }

        public object GetValue(string fieldName)
        {
            return grid.GetRowValues(VisibleIndex, fieldName);
        }
    }

    public class ASPxGridViewTableDataCellEventArgs : EventArgs
    {
        private readonly ASPxGridView grid;

        public ASPxGridViewTableDataCellEventArgs(ASPxGridView grid, TableCell cell, GridViewDataColumn column, int visibleIndex, object cellValue)
        {
            this.grid = grid;
            Cell = cell;
            DataColumn = column;
            VisibleIndex = visibleIndex;
            CellValue = cellValue;
        }

        public TableCell Cell { get; }

        public GridViewDataColumn DataColumn { get; }

        public int VisibleIndex { get; }

        public object CellValue { get; }

        public object KeyValue
        {
            get { return grid.GetRowKey(VisibleIndex); }
        }

        public object GetValue(string fieldName)
        {
            return grid.GetRowValues(VisibleIndex, fieldName);
        }
    }

    public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
    {
        public ASPxGridViewSummaryDisplayTextEventArgs(ASPxSummaryItem item, object value, string text)
        {
            Item = item;
            Value = value;
            Text = text;
            IsTotalSummary = true;
            VisibleIndex = -1;
        }

        public ASPxSummaryItem Item { get; }

        public object Value { get; }

        public string Text { get; set; }

        public bool IsTotalSummary { get; }

        public int VisibleIndex { get; }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; }
    }

    public class ASPxGridViewCustomButtonCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomButtonCallbackEventArgs(string buttonID, int visibleIndex)
        {
            ButtonID = buttonID;
            VisibleIndex = visibleIndex;
        }

        public string ButtonID { get; }

        public int VisibleIndex { get; }
    }

    /// <summary>Lets the page set a custom button's text, visibility and state for one row.</summary>
    public class ASPxGridViewCustomButtonEventArgs : EventArgs
    {
        public ASPxGridViewCustomButtonEventArgs(GridViewCommandColumn column, GridViewCommandColumnCustomButton button, int visibleIndex)
        {
            Column = column;
            ButtonID = button.ID;
            Text = button.Text;
            VisibleIndex = visibleIndex;
            Visible = DefaultBoolean.Default;
            Enabled = true;
        }

        public GridViewCommandColumn Column { get; }

        public string ButtonID { get; }

        public int VisibleIndex { get; }

        public string Text { get; set; }

        public DefaultBoolean Visible { get; set; }

        public bool Enabled { get; set; }
    }

    /// <summary>Asks the page to compare two rows of a column whose SortMode is Custom.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridViewDataColumn column, object value1, object value2, int listSourceRowIndex1, int listSourceRowIndex2, ColumnSortOrder sortOrder)
        {
            Column = column;
            Value1 = value1;
            Value2 = value2;
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
            SortOrder = sortOrder;
        }

        public GridViewDataColumn Column { get; }

        public object Value1 { get; }

        public object Value2 { get; }

        public int ListSourceRowIndex1 { get; }

        public int ListSourceRowIndex2 { get; }

        public ColumnSortOrder SortOrder { get; }

        /// <summary>Set by the page: below zero puts row 1 first (for an ascending sort).</summary>
        public int Result { get; set; }

        public bool Handled { get; set; }
    }
}
