// Stand-in for the DevExpress ASP.NET list editors (ASPxComboBox, ASPxListBox, ListEditItem),
// written from the suite's callers (040 EmailReport/PivotItem/GridItem, 002 AddressSelection).
// Items come from markup, from code, or from DataSource through TextField/ValueField.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Internal;

namespace DevExpress.Web
{
    public class ListEditItem
    {
        private bool selected;

        public ListEditItem()
        {
        }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public ListEditItem(string text) : this(text, text)
        {
        }

        public string Text { get; set; }

        public object Value { get; set; }

        public string ImageUrl { get; set; }

        internal ASPxListEdit Owner { get; set; }

        /// <summary>Selecting an item of a combo box makes it the combo's one selected item.</summary>
        public bool Selected
        {
            get { return Owner != null ? Owner.IsSelected(this) : selected; }
            set
            {
                selected = value;
                if (Owner != null)
                {
                    Owner.SetSelected(this, value);
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
        private readonly ASPxListEdit owner;

        public ListEditItemCollection()
        {
        }

        internal ListEditItemCollection(ASPxListEdit owner)
        {
            this.owner = owner;
        }

        public ListEditItem Add(string text, object value)
        {
            var item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        public ListEditItem FindByValue(object value)
        {
            int index = IndexOfValue(value);
            return index < 0 ? null : this[index];
        }

        public ListEditItem FindByText(string text)
        {
            return this.FirstOrDefault(i => i.Text == text);
        }

        /// <summary>Values match by equality, or by text when the types differ ("1" finds 1).</summary>
        public int IndexOfValue(object value)
        {
            for (int i = 0; i < Count; i++)
            {
                var itemValue = this[i].Value;
                if (Equals(itemValue, value) || (itemValue != null && value != null && Convert.ToString(itemValue) == Convert.ToString(value)))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void InsertItem(int index, ListEditItem item)
        {
            bool selected = item.Selected;
            item.Owner = owner;
            base.InsertItem(index, item);
            if (owner != null)
            {
                owner.ItemInserted(index, selected);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (owner != null)
            {
                owner.ItemRemoved(index);
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            if (owner != null)
            {
                owner.ItemsCleared();
            }
            base.ClearItems();
        }
    }

    /// <summary>What a combo box and a list box share: items, data binding and selection.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public abstract class ASPxListEdit : ASPxEditBase
    {
        private readonly ListEditItemCollection items;
        private readonly List<int> selection = new List<int>();

        protected ASPxListEdit(HtmlTextWriterTag tag) : base(tag)
        {
            items = new ListEditItemCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListEditItemCollection Items
        {
            get { return items; }
        }

        public object DataSource { get; set; }

        public string TextField { get; set; }

        public string ValueField { get; set; }

        public string ImageUrlField { get; set; }

        /// <summary>The value type named in markup (e.g. "System.String"); values are kept as given.</summary>
        public string ValueType { get; set; }

        public bool AutoPostBack { get; set; }

        public event EventHandler SelectedIndexChanged;

        protected abstract bool MultiSelect { get; }

        public int SelectedIndex
        {
            get { return selection.Count > 0 ? selection[0] : -1; }
            set
            {
                selection.Clear();
                if (value >= 0 && value < items.Count)
                {
                    selection.Add(value);
                }
            }
        }

        public ListEditItem SelectedItem
        {
            get { return SelectedIndex >= 0 ? items[SelectedIndex] : null; }
            set { SelectedIndex = value == null ? -1 : items.IndexOf(value); }
        }

        /// <summary>The value of the selected item; setting it selects the item with that value.</summary>
        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set { SelectedIndex = value == null ? -1 : items.IndexOfValue(value); }
        }

        public override string Text
        {
            get { return SelectedItem == null ? base.Text : SelectedItem.Text; }
            set
            {
                base.Text = value;
                var item = items.FindByText(value);
                SelectedIndex = item == null ? -1 : items.IndexOf(item);
            }
        }

        /// <summary>Fills the items from DataSource: TextField/ValueField name the fields, by default the first ones.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            if (DataSource == null)
            {
                return;
            }
            var fields = DataHelper.GetFieldNames(DataSource);
            string textField = !string.IsNullOrEmpty(TextField) ? TextField : fields.FirstOrDefault();
            string valueField = !string.IsNullOrEmpty(ValueField) ? ValueField : textField;
            object selected = Value;
            items.Clear();
            foreach (var row in DataHelper.GetRows(DataSource))
            {
                bool simple = row is string || (row != null && row.GetType().IsPrimitive);
                object value = simple ? row : DataHelper.GetValue(row, valueField);
                string text = simple ? Convert.ToString(row) : Convert.ToString(DataHelper.GetValue(row, textField));
                var item = new ListEditItem(text, DataHelper.IsNull(value) ? null : value);
                if (!string.IsNullOrEmpty(ImageUrlField))
                {
                    item.ImageUrl = Convert.ToString(DataHelper.GetValue(row, ImageUrlField));
                }
                items.Add(item);
            }
            if (selected != null)
            {
                Value = selected;
            }
        }

        internal bool IsSelected(ListEditItem item)
        {
            return selection.Contains(items.IndexOf(item));
        }

        internal void SetSelected(ListEditItem item, bool value)
        {
            int index = items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            if (!MultiSelect && value)
            {
                selection.Clear();
            }
            if (value && !selection.Contains(index))
            {
                selection.Add(index);
            }
            if (!value)
            {
                selection.Remove(index);
            }
        }

        internal void ItemInserted(int index, bool selected)
        {
            for (int i = 0; i < selection.Count; i++)
            {
                if (selection[i] >= index)
                {
                    selection[i]++;
                }
            }
            if (selected)
            {
                SetSelected(items[index], true);
            }
        }

        internal void ItemRemoved(int index)
        {
            selection.Remove(index);
            for (int i = 0; i < selection.Count; i++)
            {
                if (selection[i] > index)
                {
                    selection[i]--;
                }
            }
        }

        internal void ItemsCleared()
        {
            selection.Clear();
        }

        internal List<int> Selection
        {
            get { return selection; }
        }

        /// <summary>Items and selection are kept across postbacks in view state.</summary>
        protected override object SaveViewState()
        {
            var list = items.Select(i => new Triplet(i.Text, i.Value, i.ImageUrl)).ToArray();
            return new Triplet(base.SaveViewState(), list, selection.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            var state = savedState as Triplet;
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state.First);
            items.Clear();
            foreach (Triplet item in (Triplet[])state.Second)
            {
                items.Add(new ListEditItem((string)item.First, item.Second) { ImageUrl = (string)item.Third });
            }
            selection.AddRange((int[])state.Third);
        }

        /// <summary>The posted values (one, or several for a multi-select list) select the matching items.</summary>
        protected override bool LoadPosted(string posted)
        {
            var before = string.Join(",", selection);
            selection.Clear();
            foreach (var value in (posted ?? string.Empty).Split(','))
            {
                int index = items.IndexOfValue(value);
                if (index >= 0 && !selection.Contains(index))
                {
                    selection.Add(index);
                }
            }
            return before != string.Join(",", selection);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (MultiSelect)
            {
                writer.AddAttribute("multiple", "multiple");
            }
            if (!Enabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
            if (AutoPostBack && Page != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, "change"));
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            for (int i = 0; i < items.Count; i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Convert.ToString(items[i].Value));
                if (selection.Contains(i))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(items[i].Text ?? string.Empty);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            }
            if (!ClientVisible)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            }
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }
        }
    }

    public class ASPxComboBox : ASPxListEdit
    {
        public ASPxComboBox() : base(HtmlTextWriterTag.Div)
        {
        }

        protected override bool MultiSelect
        {
            get { return false; }
        }

        /// <summary>Raised by a client PerformCallback(parameter).</summary>
        public event CallbackEventHandlerBase Callback;

        protected override void RaiseCallback(string parameter)
        {
            Callback?.Invoke(this, new CallbackEventArgsBase(parameter));
        }
    }

    public enum ListEditSelectionMode { Single, Multiple, CheckColumn }

    public class ASPxListBox : ASPxListEdit
    {
        public ASPxListBox() : base(HtmlTextWriterTag.Div)
        {
        }

        public ListEditSelectionMode SelectionMode { get; set; }

        protected override bool MultiSelect
        {
            get { return SelectionMode != ListEditSelectionMode.Single; }
        }

        /// <summary>The values of the selected items, in item order.</summary>
        public Collection<object> SelectedValues
        {
            get { return new Collection<object>(Selection.OrderBy(i => i).Select(i => Items[i].Value).ToList()); }
        }
    }
}
