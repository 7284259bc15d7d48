// Stand-in for the SAP Business One UI API (SAPbouiCOM): the typed items Item.Specific gives
// (static text, edit text, button, combo box, check box, option button, folder, linked button,
// picture, web browser), their binding to data sources and their valid values, written from their
// callers. Matrix and grid are in Matrix.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    /// <summary>Where a control's value lives: its own field, a data source it is bound to, or a matrix cell.</summary>
    internal interface IValueSource
    {
        string Get();
        void Set(string value);
    }

    /// <summary>The common part of the typed items.</summary>
    public abstract class Control
    {
        private string own = string.Empty;
        internal IValueSource Cell;

        internal Control(Item item)
        {
            Item = item;
            DataBind = new DataBind();
        }

        public Item Item { get; private set; }
        public DataBind DataBind { get; private set; }

        internal static object Create(Item item)
        {
            switch (item.Type)
            {
                case BoFormItemTypes.it_EDIT:
                case BoFormItemTypes.it_EXTEDIT: return new EditText(item);
                case BoFormItemTypes.it_BUTTON: return new Button(item);
                case BoFormItemTypes.it_COMBO_BOX: return new ComboBox(item);
                case BoFormItemTypes.it_CHECK_BOX: return new CheckBox(item);
                case BoFormItemTypes.it_OPTION_BUTTON: return new OptionBtn(item);
                case BoFormItemTypes.it_FOLDER: return new Folder(item);
                case BoFormItemTypes.it_LINKED_BUTTON: return new LinkedButton(item);
                case BoFormItemTypes.it_PICTURE: return new PictureBox(item);
                case BoFormItemTypes.it_WEB_BROWSER: return new WebBrowser(item);
                case BoFormItemTypes.it_MATRIX: return new Matrix(item);
                case BoFormItemTypes.it_GRID: return new Grid(item);
                default: return new StaticText(item);
            }
        }

        /// <summary>The value shown: a matrix cell's, a bound data source's (user, database or data table), or the control's own.</summary>
        internal string RawValue
        {
            get
            {
                if (Cell != null)
                {
                    return Cell.Get();
                }
                if (DataBind.DataBound && Item != null)
                {
                    DataSources sources = Item.Form.DataSources;
                    if (string.IsNullOrEmpty(DataBind.TableName))
                    {
                        return sources.UserDataSources.Item(DataBind.Alias).Value;
                    }
                    DBDataSource db = sources.DBDataSources.List.FirstOrDefault(d => d.TableName.Equals(DataBind.TableName, StringComparison.OrdinalIgnoreCase));
                    if (db != null)
                    {
                        return db.Size == 0 ? string.Empty : db.GetValue(DataBind.Alias, db.Offset);
                    }
                    DataTable table = sources.DataTables.Item(DataBind.TableName);
                    object cell = table.Rows.Count == 0 ? null : table.GetValue(DataBind.Alias, 0);
                    return cell is DateTime date ? date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : Convert.ToString(cell, CultureInfo.InvariantCulture);
                }
                return own;
            }
            set
            {
                value = value ?? string.Empty;
                if (Cell != null)
                {
                    Cell.Set(value);
                    return;
                }
                if (DataBind.DataBound && Item != null)
                {
                    DataSources sources = Item.Form.DataSources;
                    if (string.IsNullOrEmpty(DataBind.TableName))
                    {
                        sources.UserDataSources.Item(DataBind.Alias).Value = value;
                        return;
                    }
                    DBDataSource db = sources.DBDataSources.List.FirstOrDefault(d => d.TableName.Equals(DataBind.TableName, StringComparison.OrdinalIgnoreCase));
                    if (db != null)
                    {
                        if (db.Size == 0)
                        {
                            db.InsertRecord(0);
                        }
                        db.SetValue(DataBind.Alias, db.Offset, value);
                        return;
                    }
                    DataTable table = sources.DataTables.Item(DataBind.TableName);
                    if (table.Rows.Count == 0)
                    {
                        table.Rows.Add();
                    }
                    table.SetValue(DataBind.Alias, 0, value);
                    return;
                }
                own = value;
            }
        }

        /// <summary>Reads the item's databind and specific elements of the form's XML.</summary>
        internal virtual void Read(XmlElement item)
        {
            var bind = item.SelectSingleNode("databind") as XmlElement;
            if (bind != null && bind.GetAttribute("databound") == "1")
            {
                DataBind.SetBound(true, bind.GetAttribute("table"), bind.GetAttribute("alias"));
            }
            var specific = item.SelectSingleNode("specific") as XmlElement;
            if (specific != null)
            {
                ReadSpecific(specific);
            }
        }

        internal virtual void ReadSpecific(XmlElement specific)
        {
        }

        /// <summary>What a press of the item does (a check box toggles, a folder or option is selected); false when the action failed.</summary>
        internal virtual bool Pressed()
        {
            return true;
        }
    }

    /// <summary>Named by the callers in casts of DataBind.</summary>
    public interface IDataBind
    {
        string Alias { get; }
    }

    public class DataBind : IDataBind
    {
        public bool DataBound { get; private set; }
        public string TableName { get; private set; }
        public string Alias { get; private set; }

        /// <summary>Binds to a data table column or a database data source field (UID) or, with an empty UID, a user data source (alias).</summary>
        public void Bind(string UID, string alias)
        {
            SetBound(true, UID, alias);
        }

        public void SetBound(bool Bound, string TableName = "", string Alias = "")
        {
            DataBound = Bound;
            this.TableName = TableName ?? string.Empty;
            this.Alias = Alias ?? string.Empty;
        }
    }

    public class StaticText : Control
    {
        internal StaticText(Item item) : base(item) { }

        public string Caption { get; set; }

        internal override void ReadSpecific(XmlElement specific)
        {
            Caption = Form.Attr(specific, "caption", Caption);
        }
    }

    public class EditText : Control
    {
        internal EditText(Item item) : base(item) { }

        public string Value
        {
            get { return RawValue; }
            set { RawValue = value; }
        }

        public string String
        {
            get { return RawValue; }
            set { RawValue = value; }
        }

        public bool Active { get; set; }
        public string ChooseFromListUID { get; set; }
        public string ChooseFromListAlias { get; set; }
        public bool IsPassword { get; set; }

        internal override void ReadSpecific(XmlElement specific)
        {
            ChooseFromListUID = Form.Attr(specific, "ChooseFromListUID", ChooseFromListUID);
            ChooseFromListAlias = Form.Attr(specific, "ChooseFromListAlias", ChooseFromListAlias);
            IsPassword = Form.Attr(specific, "IsPassword", "0") == "1";
        }
    }

    public class Button : Control
    {
        internal Button(Item item) : base(item) { }

        public string Caption { get; set; }
        public string Image { get; set; }
        public string ChooseFromListUID { get; set; }

        internal override void ReadSpecific(XmlElement specific)
        {
            Caption = Form.Attr(specific, "caption", Caption);
            Image = Form.Attr(specific, "image", Image);
            ChooseFromListUID = Form.Attr(specific, "ChooseFromListUID", ChooseFromListUID);
        }

        /// <summary>
        /// Button "1" of a form in find mode finds the record (Form.Find); in add or update mode on
        /// the form of a user-defined object it adds or updates the record (Form.Save); on another
        /// form in update mode it puts the form in OK mode.
        /// </summary>
        internal override bool Pressed()
        {
            if (Item.UniqueID != "1")
            {
                return true;
            }
            if (Item.Form.Mode == BoFormMode.fm_FIND_MODE)
            {
                Item.Form.Find();
            }
            else if (Item.Form.ObjectType.Length > 0 && (Item.Form.Mode == BoFormMode.fm_ADD_MODE || Item.Form.Mode == BoFormMode.fm_UPDATE_MODE))
            {
                return Item.Form.Save();
            }
            else if (Item.Form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Item.Form.Mode = BoFormMode.fm_OK_MODE;
            }
            return true;
        }
    }

    public class ValidValue
    {
        internal ValidValue(string value, string description)
        {
            Value = value;
            Description = description;
        }

        public string Value { get; private set; }
        public string Description { get; private set; }
    }

    public class ValidValues : System.Collections.IEnumerable
    {
        internal readonly List<ValidValue> List = new List<ValidValue>();

        public System.Collections.IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        public int Count
        {
            get { return List.Count; }
        }

        public ValidValue Add(string Value, string Description)
        {
            if (List.Any(v => v.Value == Value))
            {
                throw new COMException("Valid value already exists: " + Value, -7050);
            }
            var valid = new ValidValue(Value, Description);
            List.Add(valid);
            return valid;
        }

        public ValidValue Item(object Index)
        {
            return List[IndexOf(Index, BoSearchKey.psk_Index)];
        }

        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            List.RemoveAt(IndexOf(Index, SearchKey));
        }

        internal int IndexOf(object index, BoSearchKey key)
        {
            int found;
            if (key == BoSearchKey.psk_ByValue || (key == BoSearchKey.psk_Index && index is string))
            {
                found = List.FindIndex(v => v.Value == Convert.ToString(index, CultureInfo.InvariantCulture));
            }
            else if (key == BoSearchKey.psk_ByDescription)
            {
                found = List.FindIndex(v => v.Description == Convert.ToString(index, CultureInfo.InvariantCulture));
            }
            else
            {
                found = Convert.ToInt32(index, CultureInfo.InvariantCulture);
            }
            if (found < 0 || found >= List.Count)
            {
                throw new COMException("Valid value not found: " + index, -7050);
            }
            return found;
        }

        internal void Read(XmlElement specific)
        {
            foreach (XmlElement v in specific.SelectNodes("ValidValues/action[@type='add']/ValidValue"))
            {
                Add(v.GetAttribute("value"), v.GetAttribute("description"));
            }
        }
    }

    /// <summary>A combo box: its value is the value of the valid value selected.</summary>
    public class ComboBox : Control
    {
        internal ComboBox(Item item) : this(item, new ValidValues()) { }

        internal ComboBox(Item item, ValidValues validValues) : base(item)
        {
            ValidValues = validValues;
        }

        public ValidValues ValidValues { get; private set; }

        public string Value
        {
            get { return RawValue; }
        }

        /// <summary>The valid value whose value is the combo's value, or null.</summary>
        public ValidValue Selected
        {
            get { return ValidValues.List.FirstOrDefault(v => v.Value == RawValue); }
        }

        public bool Active { get; set; }
        public int TabOrder { get; set; }

        /// <summary>
        /// Selects the valid value. A selection the add-on's code makes in a combo item raises
        /// et_COMBO_SELECT as the user's does (an inner event), when it changes the value.
        /// </summary>
        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            int index = ValidValues.IndexOf(Index, SearchKey);
            string value = ValidValues.List[index].Value;
            if (Item == null || Item.Acting == BoEventTypes.et_COMBO_SELECT || value == RawValue)
            {
                RawValue = value;
                return;
            }
            Item.Act(BoEventTypes.et_COMBO_SELECT, () => RawValue = value, -1, string.Empty, index, true);
        }

        /// <summary>Selects the valid value (the client raises no combo event for it).</summary>
        public void SelectExclusive(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            RawValue = ValidValues.List[ValidValues.IndexOf(Index, SearchKey)].Value;
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            ValidValues.Read(specific);
        }
    }

    public class CheckBox : Control
    {
        internal CheckBox(Item item) : base(item)
        {
            ValOn = "Y";
            ValOff = "N";
        }

        public string Caption { get; set; }
        public string ValOn { get; set; }
        public string ValOff { get; set; }

        public bool Checked
        {
            get { return RawValue == ValOn; }
            set { RawValue = value ? ValOn : ValOff; }
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            Caption = Form.Attr(specific, "caption", Caption);
            ValOn = Form.Attr(specific, "val_on", ValOn);
            ValOff = Form.Attr(specific, "val_off", ValOff);
        }

        internal override bool Pressed()
        {
            Checked = !Checked;
            return true;
        }
    }

    /// <summary>Option buttons of one group share a bound value: selecting one sets it to its ValOn.</summary>
    public class OptionBtn : Control
    {
        private bool selected;

        internal OptionBtn(Item item) : base(item)
        {
            ValOn = item.UniqueID;
            ValOff = string.Empty;
        }

        public string Caption { get; set; }
        public string ValOn { get; set; }
        public string ValOff { get; set; }
        internal string Group;

        public bool Selected
        {
            get { return DataBind.DataBound ? RawValue == ValOn : selected; }
            set
            {
                if (value)
                {
                    Select();
                }
                else
                {
                    selected = false;
                    if (DataBind.DataBound && RawValue == ValOn)
                    {
                        RawValue = ValOff;
                    }
                }
            }
        }

        public void Select()
        {
            foreach (OptionBtn other in Item.Form.Items.List.Select(i => i.Specific).OfType<OptionBtn>().Where(o => o != this && o.Group != null && o.Group == Group))
            {
                other.selected = false;
            }
            selected = true;
            if (DataBind.DataBound)
            {
                RawValue = ValOn;
            }
        }

        /// <summary>Puts this button in the group of the item named.</summary>
        public void GroupWith(string ItemUID)
        {
            var other = (OptionBtn)Item.Form.Items.Item(ItemUID).Specific;
            other.Group = other.Group ?? other.Item.UniqueID;
            Group = other.Group;
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            Caption = Form.Attr(specific, "caption", Caption);
            ValOn = Form.Attr(specific, "val_on", ValOn);
            ValOff = Form.Attr(specific, "val_off", ValOff);
        }

        internal override bool Pressed()
        {
            Select();
            return true;
        }
    }

    /// <summary>Folders of one group: selecting one unselects the others.</summary>
    public class Folder : Control
    {
        internal string Group;

        internal Folder(Item item) : base(item) { }

        public string Caption { get; set; }
        public bool Selected { get; private set; }
        public int Pane { get; set; }

        /// <summary>With it, selecting the folder shows its pane (Form.PaneLevel = Pane).</summary>
        public bool AutoPaneSelection { get; set; }

        public void Select()
        {
            if (AutoPaneSelection)
            {
                Item.Form.PaneLevel = Pane;
            }
            foreach (Folder other in Item.Form.Items.List.Select(i => i.Specific).OfType<Folder>().Where(f => f != this && f.Group != null && f.Group == Group))
            {
                other.Selected = false;
            }
            Selected = true;
        }

        public void GroupWith(string ItemUID)
        {
            var other = (Folder)Item.Form.Items.Item(ItemUID).Specific;
            other.Group = other.Group ?? other.Item.UniqueID;
            Group = other.Group;
        }

        internal override void ReadSpecific(XmlElement specific)
        {
            Caption = Form.Attr(specific, "caption", Caption);
            Pane = Form.Number(specific, "pane", Pane);
            AutoPaneSelection = Form.Attr(specific, "AutoPaneSelection", AutoPaneSelection ? "1" : "0") == "1";
        }

        internal override bool Pressed()
        {
            Select();
            return true;
        }
    }

    public class LinkedButton : Control
    {
        internal LinkedButton(Item item) : base(item) { }

        public BoLinkedObject LinkedObject { get; set; }
        public string LinkedObjectType { get; set; }

        internal override void ReadSpecific(XmlElement specific)
        {
            LinkedObjectType = Form.Attr(specific, "LinkedObjectType", Form.Attr(specific, "linkedObject", LinkedObjectType));
            if (int.TryParse(LinkedObjectType, out int type))
            {
                LinkedObject = (BoLinkedObject)type;
            }
        }
    }

    public class PictureBox : Control
    {
        internal PictureBox(Item item) : base(item) { }

        public string Picture { get; set; }

        internal override void ReadSpecific(XmlElement specific)
        {
            Picture = Form.Attr(specific, "picture", Picture);
        }
    }

    public class WebBrowser : Control
    {
        internal WebBrowser(Item item) : base(item) { }

        public string Url { get; set; }
    }
}
