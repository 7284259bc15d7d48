// Stand-in for the DevExpress WinForms grid (DevExpress.XtraGrid: GridControl, GridView, GridColumn),
// written from the suite's callers (037 frmLicenseAdministration, 043 BaseGridPage). GridControl is
// a DataGridView that shows its main view's columns (field, caption, width, order, read-only,
// check boxes for true/false fields, buttons for button-edit columns) and raises the view's events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class ViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var view in views)
            {
                Add(view);
            }
        }
    }

    public class GridControl : DataGridView
    {
        private BaseView mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            ViewCollection = new ViewCollection();
            RepositoryItems = new RepositoryItemCollection();
            CurrentCellDirtyStateChanged += OnDirtyStateChanged;
            CellContentClick += OnCellContentClick;
            CellFormatting += OnCellFormatting;
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (mainView != null)
                {
                    mainView.GridControl = this;
                }
            }
        }

        public ViewCollection ViewCollection { get; }

        public RepositoryItemCollection RepositoryItems { get; }

        private GridView View
        {
            get { return mainView as GridView; }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            BuildColumns();
            base.OnDataSourceChanged(e);
        }

        /// <summary>Shows the view's visible columns in VisibleIndex order.</summary>
        internal void BuildColumns()
        {
            if (View == null)
            {
                return;
            }
            Columns.Clear();
            var table = (DataSource as DataTable) ?? (DataSource as DataView)?.Table;
            foreach (var column in View.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                DataGridViewColumn shown;
                if (column.ColumnEdit is RepositoryItemButtonEdit)
                {
                    shown = new DataGridViewButtonColumn();
                }
                else if (table != null && table.Columns.Contains(column.FieldName) && table.Columns[column.FieldName].DataType == typeof(bool))
                {
                    shown = new DataGridViewCheckBoxColumn();
                }
                else
                {
                    shown = new DataGridViewTextBoxColumn();
                }
                shown.Name = column.Name;
                shown.DataPropertyName = column.FieldName;
                shown.HeaderText = column.Caption;
                shown.Tag = column;
                shown.ReadOnly = !column.OptionsColumn.AllowEdit || column.ColumnEdit is RepositoryItemButtonEdit;
                if (column.Width > 0)
                {
                    shown.Width = column.Width;
                }
                Columns.Add(shown);
            }
        }

        private GridColumn ColumnAt(int index)
        {
            return index < 0 || index >= Columns.Count ? null : Columns[index].Tag as GridColumn;
        }

        private RepositoryItem EditorOf(int rowIndex, GridColumn column)
        {
            return View.RaiseCustomRowCellEdit(rowIndex, column, column.ColumnEdit);
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (View == null || column == null || e.RowIndex < 0 || !(column.ColumnEdit is RepositoryItemButtonEdit))
            {
                return;
            }
            var button = (EditorOf(e.RowIndex, column) as RepositoryItemButtonEdit)?.Buttons.FirstOrDefault(b => b.Visible);
            e.Value = button == null ? string.Empty : button.Caption;
            e.FormattingApplied = true;
        }

        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            if (View == null || column == null || e.RowIndex < 0 || !(column.ColumnEdit is RepositoryItemButtonEdit))
            {
                return;
            }
            var editor = EditorOf(e.RowIndex, column) as RepositoryItemButtonEdit;
            var button = editor?.Buttons.FirstOrDefault(b => b.Visible && b.Enabled);
            if (button != null)
            {
                editor.RaiseButtonClick(button);
                InvalidateRow(e.RowIndex);
            }
        }

        /// <summary>A ticked or unticked box raises the view's CellValueChanging with the new value.</summary>
        private void OnDirtyStateChanged(object sender, EventArgs e)
        {
            if (View == null || !IsCurrentCellDirty || !(CurrentCell is DataGridViewCheckBoxCell))
            {
                return;
            }
            var column = ColumnAt(CurrentCell.ColumnIndex);
            int row = CurrentCell.RowIndex;
            object value = CurrentCell.EditedFormattedValue;
            CommitEdit(DataGridViewDataErrorContexts.Commit);
            BeginInvoke((MethodInvoker)(() => View.RaiseCellValueChanging(row, column, value)));
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    public class GridColumn
    {
        private bool visible;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn();
            OptionsFilter = new OptionsColumnFilter();
            VisibleIndex = -1;
        }

        public string Caption { get; set; }

        public string FieldName { get; set; }

        public string Name { get; set; }

        public int Width { get; set; }

        public int VisibleIndex { get; set; }

        /// <summary>Showing or hiding a column of a bound grid shows or hides it at once.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (View != null && View.GridControl != null && View.GridControl.DataSource != null)
                {
                    View.GridControl.BuildColumns();
                }
            }
        }

        public OptionsColumn OptionsColumn { get; }

        public OptionsColumnFilter OptionsFilter { get; }

        public RepositoryItem ColumnEdit { get; set; }

        public ShowButtonModeEnum ShowButtonMode { get; set; }

        internal GridView View { get; set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView view;

        internal GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns)
            {
                Add(column);
            }
        }

        public GridColumn ColumnByName(string columnName)
        {
            return this.FirstOrDefault(c => c.Name == columnName);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>A view of a grid's data: the columns and options the grid shows it with.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public GridControl GridControl { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsBehavior
    {
        public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;

        public bool AutoSelectAllInEditor { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;

        public bool AllowColumnResizing { get; set; } = true;

        public bool AllowFilter { get; set; } = true;

        public bool AllowGroup { get; set; } = true;

        public bool AllowQuickHideColumns { get; set; } = true;
    }

    public class GridOptionsFilter
    {
        public bool AllowColumnMRUFilterList { get; set; } = true;

        public bool AllowFilterEditor { get; set; } = true;

        public bool AllowMRUFilterList { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;

        public bool EnableAppearanceFocusedRow { get; set; } = true;

        public bool EnableAppearanceHideSelection { get; set; } = true;

        public bool UseIndicatorForSelection { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowGroupedColumns { get; set; }

        public bool ShowGroupPanel { get; set; } = true;
    }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
        {
            RowHandle = rowHandle;
            Column = column;
            RepositoryItem = repositoryItem;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        /// <summary>The editor of the cell; a handler may give another.</summary>
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public RowIndicatorCustomDrawEventArgs(ViewInfo.IndicatorObjectInfoArgs info, Rectangle bounds)
        {
            Info = info;
            Bounds = bounds;
            Painter = new ViewInfo.IndicatorObjectPainter();
        }

        public ViewInfo.IndicatorObjectInfoArgs Info { get; }

        public ViewInfo.IndicatorObjectPainter Painter { get; }

        public Rectangle Bounds { get; }

        public bool Handled { get; set; }
    }

    public class GridView : BaseView
    {
        public GridView()
        {
            Columns = new Columns.GridColumnCollection(this);
            OptionsBehavior = new GridOptionsBehavior();
            OptionsCustomization = new GridOptionsCustomization();
            OptionsFilter = new GridOptionsFilter();
            OptionsSelection = new GridOptionsSelection();
            OptionsView = new GridOptionsView();
        }

        public Columns.GridColumnCollection Columns { get; }

        public GridOptionsBehavior OptionsBehavior { get; }

        public GridOptionsCustomization OptionsCustomization { get; }

        public GridOptionsFilter OptionsFilter { get; }

        public GridOptionsSelection OptionsSelection { get; }

        public GridOptionsView OptionsView { get; }

        public event CustomRowCellEditEventHandler CustomRowCellEdit;

        public event CellValueChangedEventHandler CellValueChanging;

        /// <summary>The bound item of a row (a DataRowView for tables), null out of range.</summary>
        public object GetRow(int rowHandle)
        {
            return GridControl == null || rowHandle < 0 || rowHandle >= GridControl.Rows.Count ? null : GridControl.Rows[rowHandle].DataBoundItem;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            var row = GetRow(rowHandle) as DataRowView;
            if (row == null || !row.Row.Table.Columns.Contains(column.FieldName))
            {
                return null;
            }
            var value = row[column.FieldName];
            return value == DBNull.Value ? null : value;
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle) as DataRowView;
            if (row != null)
            {
                row[column.FieldName] = value ?? DBNull.Value;
                GridControl.InvalidateRow(rowHandle);
            }
        }

        public DataRow GetFocusedDataRow()
        {
            return GridControl == null || GridControl.CurrentRow == null ? null : (GridControl.CurrentRow.DataBoundItem as DataRowView)?.Row;
        }

        internal RepositoryItem RaiseCustomRowCellEdit(int rowHandle, GridColumn column, RepositoryItem item)
        {
            var args = new CustomRowCellEditEventArgs(rowHandle, column, item);
            CustomRowCellEdit?.Invoke(this, args);
            return args.RepositoryItem;
        }

        internal void RaiseCellValueChanging(int rowHandle, GridColumn column, object value)
        {
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class IndicatorObjectInfoArgs
    {
        public bool IsRowIndicator { get; set; }

        public int ImageIndex { get; set; }

        public Rectangle Bounds { get; set; }
    }

    public class IndicatorObjectPainter
    {
        /// <summary>Paints nothing: the stand-in grid draws its own row headers.</summary>
        public void DrawObject(IndicatorObjectInfoArgs info)
        {
        }
    }
}
