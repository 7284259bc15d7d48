// Stand-in for the DevExpress ASP.NET grid columns, summaries and templates (GridViewColumn and its
// data, text, hyperlink and command kinds, ASPxSummaryItem), written from the suite's callers
// (040 GridItem/PivotItem, 002 Payment/RecentActivity).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;

namespace DevExpress.Web
{
    public enum AutoFilterCondition
    {
        Default, BeginsWith, EndsWith, Contains, DoesNotContain, Equals, Less, LessOrEqual, Greater,
        GreaterOrEqual, NotEqual, Like
    }

    public enum GridViewRowType { Data, Group, Header, Filter, Footer, EmptyDataRow, Preview, Detail }

    public class GridViewColumn
    {
        private Unit width = Unit.Empty;

        public GridViewColumn()
        {
            Visible = true;
            VisibleIndex = -1;
            ShowInCustomizationForm = true;
            HeaderStyle = new TableItemStyle();
            CellStyle = new TableItemStyle();
        }

        public string Caption { get; set; }

        public string Name { get; set; }

        public bool Visible { get; set; }

        /// <summary>The place among the shown columns; -1 keeps the collection order.</summary>
        public int VisibleIndex { get; set; }

        public Unit Width
        {
            get { return width; }
            set { width = value; }
        }

        public bool ShowInCustomizationForm { get; set; }

        public TableItemStyle HeaderStyle { get; }

        public TableItemStyle CellStyle { get; }

        public ASPxGridView Grid { get; internal set; }

        public override string ToString()
        {
            return !string.IsNullOrEmpty(Caption) ? Caption : Name ?? string.Empty;
        }
    }

    public class GridViewDataColumnSettings
    {
        public AutoFilterCondition AutoFilterCondition { get; set; }

        public ColumnFilterMode FilterMode { get; set; }

        public ColumnSortMode SortMode { get; set; }

        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowAutoFilter { get; set; } = DefaultBoolean.Default;
    }

    public class EditPropertiesBase
    {
        /// <summary>"N", "d" or "{0:0.00}"; empty shows the value's own text.</summary>
        public string DisplayFormatString { get; set; }

        public bool EncodeHtml { get; set; } = true;
    }

    public class TextBoxProperties : EditPropertiesBase
    {
    }

    public class HyperLinkProperties : EditPropertiesBase
    {
        /// <summary>The field whose value is shown as the link text.</summary>
        public string TextField { get; set; }

        public string Target { get; set; }

        /// <summary>Builds the address from the column value, e.g. "doc.aspx?id={0}".</summary>
        public string NavigateUrlFormatString { get; set; }

        public string TextFormatString { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        private ColumnSortOrder sortOrder;
        private EditPropertiesBase properties;

        public GridViewDataColumn()
        {
            Settings = new GridViewDataColumnSettings();
            SortIndex = -1;
            GroupIndex = -1;
        }

        public string FieldName { get; set; }

        public GridViewDataColumnSettings Settings { get; }

        public UnboundColumnType UnboundType { get; set; }

        public int GroupIndex { get; set; }

        public int SortIndex { get; set; }

        /// <summary>Kept by the grid (by field name) once the column is in a grid.</summary>
        public ColumnSortOrder SortOrder
        {
            get { return Grid != null && !string.IsNullOrEmpty(FieldName) ? Grid.GetSortOrder(FieldName) : sortOrder; }
            set
            {
                sortOrder = value;
                if (Grid != null && !string.IsNullOrEmpty(FieldName))
                {
                    Grid.SetSortOrder(FieldName, value, SortIndex);
                }
            }
        }

        internal ColumnSortOrder PendingSortOrder
        {
            get { return sortOrder; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EditPropertiesBase PropertiesEdit
        {
            get { return properties ?? (properties = CreateProperties()); }
        }

        protected virtual EditPropertiesBase CreateProperties()
        {
            return new EditPropertiesBase();
        }

        /// <summary>The text a cell shows for a value (before HtmlDataCellPrepared may change it).</summary>
        public virtual string GetDisplayText(object value, Func<string, object> rowValue)
        {
            return FormatInfo.Format(PropertiesEdit.DisplayFormatString, value);
        }

        public override string ToString()
        {
            return !string.IsNullOrEmpty(Caption) ? Caption : !string.IsNullOrEmpty(Name) ? Name : FieldName ?? string.Empty;
        }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TextBoxProperties PropertiesTextEdit
        {
            get { return (TextBoxProperties)PropertiesEdit; }
        }

        protected override EditPropertiesBase CreateProperties()
        {
            return new TextBoxProperties();
        }
    }

    public class GridViewDataHyperLinkColumn : GridViewDataColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HyperLinkProperties PropertiesHyperLinkEdit
        {
            get { return (HyperLinkProperties)PropertiesEdit; }
        }

        protected override EditPropertiesBase CreateProperties()
        {
            return new HyperLinkProperties();
        }

        /// <summary>A link column shows its TextField value, else its own value.</summary>
        public override string GetDisplayText(object value, Func<string, object> rowValue)
        {
            var text = string.IsNullOrEmpty(PropertiesHyperLinkEdit.TextField) ? value : rowValue(PropertiesHyperLinkEdit.TextField);
            return FormatInfo.Format(PropertiesHyperLinkEdit.TextFormatString ?? PropertiesEdit.DisplayFormatString, text);
        }
    }

    public class GridViewCommandColumnCustomButton
    {
        public string ID { get; set; }

        public string Text { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class GridViewCommandColumnCustomButtonCollection : Collection<GridViewCommandColumnCustomButton>
    {
    }

    /// <summary>A column of buttons; a click raises the grid's CustomButtonCallback.</summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        private readonly GridViewCommandColumnCustomButtonCollection buttons = new GridViewCommandColumnCustomButtonCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewCommandColumnCustomButtonCollection CustomButtons
        {
            get { return buttons; }
        }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        private readonly ASPxGridView grid;

        public GridViewColumnCollection(ASPxGridView grid)
        {
            this.grid = grid;
        }

        /// <summary>The column with this name, field name or caption; null when there is none.</summary>
        public GridViewColumn this[string name]
        {
            get
            {
                return this.FirstOrDefault(c => c.Name == name)
                    ?? this.OfType<GridViewDataColumn>().FirstOrDefault(c => c.FieldName == name)
                    ?? this.FirstOrDefault(c => c.Caption == name);
            }
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            item.Grid = grid;
            base.InsertItem(index, item);
            grid.ApplyColumnLayout(item);
            var data = item as GridViewDataColumn;
            if (data != null && data.PendingSortOrder != ColumnSortOrder.None && !string.IsNullOrEmpty(data.FieldName))
            {
                grid.SetSortOrder(data.FieldName, data.PendingSortOrder, data.SortIndex);
            }
        }

        protected override void SetItem(int index, GridViewColumn item)
        {
            item.Grid = grid;
            base.SetItem(index, item);
        }
    }

    public class ASPxSummaryItem
    {
        public string FieldName { get; set; }

        public SummaryItemType SummaryType { get; set; }

        /// <summary>"{0:c}" or "Sum={0}"; empty shows "Sum=value".</summary>
        public string DisplayFormat { get; set; }

        /// <summary>The column under which the total shows; empty uses the column of FieldName.</summary>
        public string ShowInColumn { get; set; }

        public string Tag { get; set; }
    }

    public class ASPxSummaryItemCollection : Collection<ASPxSummaryItem>
    {
    }

    /// <summary>The container a data item template is built in: one per cell.</summary>
    public class GridViewDataItemTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        public GridViewDataItemTemplateContainer(ASPxGridView grid, object dataItem, int visibleIndex, GridViewDataColumn column)
        {
            Grid = grid;
            DataItem = dataItem;
            VisibleIndex = visibleIndex;
            Column = column;
        }

        public ASPxGridView Grid { get; }

        public object DataItem { get; }

        public int VisibleIndex { get; }

        public GridViewDataColumn Column { get; }

        public object KeyValue
        {
            get { return Grid.GetRowKey(VisibleIndex); }
        }

        public string Text
        {
            get { return Convert.ToString(Internal.DataHelper.GetValue(DataItem, Column.FieldName)); }
        }

        int IDataItemContainer.DataItemIndex
        {
            get { return VisibleIndex; }
        }

        int IDataItemContainer.DisplayIndex
        {
            get { return VisibleIndex; }
        }
    }

    public class GridViewFooterRowTemplateContainer : Control, INamingContainer
    {
        public GridViewFooterRowTemplateContainer(ASPxGridView grid)
        {
            Grid = grid;
        }

        public ASPxGridView Grid { get; }
    }

    public class GridViewTemplates
    {
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewFooterRowTemplateContainer))]
        public ITemplate FooterRow { get; set; }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate EmptyDataRow { get; set; }
    }
}
