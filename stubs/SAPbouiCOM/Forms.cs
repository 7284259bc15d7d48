// Stand-in for the SAP Business One UI API (SAPbouiCOM): forms, items and data sources, written
// from their callers. A form is built from the form XML of a batch (.srf): its attributes, its
// user and database data sources, data tables, choose-from-lists and items with their specifics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    /// <summary>The open forms of the client.</summary>
    public class Forms
    {
        private readonly Application application;
        internal readonly List<Form> List = new List<Form>();

        internal Forms(Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>The form last opened or selected.</summary>
        public Form ActiveForm
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new COMException("No form is open.", -7010);
                }
                return List[List.Count - 1];
            }
        }

        public Form Item(object Index)
        {
            Form form = Index is string uid ? List.FirstOrDefault(f => f.UniqueID == uid) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (form == null)
            {
                throw new COMException("Form - Invalid Form: " + Index, -7010);
            }
            return form;
        }

        /// <summary>The count-th open form of the type (1 is the first).</summary>
        public Form GetForm(string Type, int Count)
        {
            List<Form> ofType = List.Where(f => f.TypeEx == Type).ToList();
            int index = Count < 1 ? ofType.Count - 1 : Count - 1;
            if (index < 0 || index >= ofType.Count)
            {
                throw new COMException("Form - Not found: type " + Type + ", count " + Count, -7010);
            }
            return ofType[index];
        }

        public Form GetFormByTypeAndCount(int Type, int TypeCount)
        {
            return GetForm(Type.ToString(CultureInfo.InvariantCulture), TypeCount);
        }

        /// <summary>Adds or updates the form the XML describes; the form, though the add-on may have closed it as it loaded.</summary>
        internal Form Load(string actionType, XmlElement xml)
        {
            string uid = xml.GetAttribute("uid");
            Form form = List.FirstOrDefault(f => f.UniqueID == uid);
            if (actionType == "update")
            {
                if (form == null)
                {
                    throw new COMException("Form - Invalid Form: " + uid, -7010);
                }
                form.Read(xml);
                return form;
            }
            if (string.IsNullOrEmpty(uid))
            {
                throw new COMException("The form has no uid.", -7010);
            }
            if (form != null)
            {
                throw new COMException("Form - Already exists: " + uid, -7010);
            }
            string type = xml.HasAttribute("FormType") ? xml.GetAttribute("FormType") : xml.GetAttribute("appformnumber");
            form = new Form(application, uid, type, List.Count(f => f.TypeEx == type) + 1);
            List.Add(form);
            form.Read(xml);
            application.RaiseItem(form, new ItemEvent { EventType = BoEventTypes.et_FORM_LOAD, ActionSuccess = true });
            return form;
        }
    }

    /// <summary>Named by the callers in a cast to read UniqueID.</summary>
    public interface IForm
    {
        string UniqueID { get; }
    }

    public class Form : IForm
    {
        private readonly Application application;

        internal Form(Application application, string uid, string type, int typeCount)
        {
            this.application = application;
            UniqueID = uid;
            TypeEx = type;
            TypeCount = typeCount;
            Items = new Items(this);
            DataSources = new DataSources(this);
            ChooseFromLists = new ChooseFromLists();
            Mode = BoFormMode.fm_OK_MODE;
        }

        internal Application Application
        {
            get { return application; }
        }

        public string UniqueID { get; private set; }
        public string TypeEx { get; private set; }
        public int TypeCount { get; private set; }
        public int Type
        {
            get { return int.TryParse(TypeEx, out int type) ? type : 0; }
        }

        public string Title { get; set; }
        public BoFormMode Mode { get; set; }
        public bool Visible { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int ClientWidth { get; set; }
        public int ClientHeight { get; set; }
        public int PaneLevel { get; set; }
        public string DefButton { get; set; }
        public string ActiveItem { get; set; }
        public bool AutoManaged { get; set; }
        public int SupportedModes { get; set; }
        public bool Frozen { get; private set; }
        /// <summary>The user-defined object whose form this is (the form's ObjectType), or empty.</summary>
        internal string ObjectType { get; private set; }
        public bool Selected { get; private set; }
        public Items Items { get; private set; }
        public DataSources DataSources { get; private set; }
        public ChooseFromLists ChooseFromLists { get; private set; }
        internal readonly Dictionary<string, bool> MenuStates = new Dictionary<string, bool>();

        public void Freeze(bool newVal)
        {
            Frozen = newVal;
        }

        public void Refresh()
        {
        }

        public void Update()
        {
        }

        /// <summary>Brings the form to the front: it becomes the active form.</summary>
        public void Select()
        {
            application.Forms.List.Remove(this);
            application.Forms.List.Add(this);
            Selected = true;
        }

        public void EnableMenu(string MenuUID, bool EnableFlag)
        {
            MenuStates[MenuUID] = EnableFlag;
        }

        /// <summary>Closes the form as the user would: et_FORM_CLOSE before and after, then et_FORM_UNLOAD; a form already closed throws.</summary>
        public void Close()
        {
            if (!application.Forms.List.Contains(this))
            {
                throw new COMException("Form - Invalid Form: " + UniqueID, -7010);
            }
            if (!application.RaiseItem(this, new ItemEvent { EventType = BoEventTypes.et_FORM_CLOSE, BeforeAction = true }))
            {
                return;
            }
            application.Forms.List.Remove(this);
            application.RaiseItem(this, new ItemEvent { EventType = BoEventTypes.et_FORM_CLOSE, ActionSuccess = true });
            application.RaiseItem(this, new ItemEvent { EventType = BoEventTypes.et_FORM_UNLOAD, ActionSuccess = true });
        }

        /// <summary>
        /// What button "1" does in find mode: finds the rows of the first database data source whose
        /// fields equal the values of the items bound to it that hold one, and shows the first in OK
        /// mode; with none the status bar says so and the form stays in find mode.
        /// </summary>
        internal void Find()
        {
            DBDataSource source = DataSources.DBDataSources.List.FirstOrDefault();
            if (source == null)
            {
                return;
            }
            var conditions = new Conditions();
            foreach (Control control in Items.List.Select(i => i.Specific).OfType<Control>().Where(c => c.DataBind.DataBound && source.TableName.Equals(c.DataBind.TableName, StringComparison.OrdinalIgnoreCase)))
            {
                string value = control.RawValue;
                if (value.Length > 0)
                {
                    Condition condition = conditions.Add();
                    condition.Alias = control.DataBind.Alias;
                    condition.CondVal = value;
                    condition.Operation = BoConditionOperation.co_EQUAL;
                }
            }
            if (application.TableExists(source.TableName))
            {
                source.Query(conditions);
            }
            else
            {
                source.Clear();
            }
            if (source.Size == 0)
            {
                application.StatusBar.SetText("No matching records found", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            // The other database data sources hold the found record's lines (a user-defined
            // object's child tables, keyed by its Code or DocEntry).
            string key = source.Rows.Columns.List.Any(c => c.Name == "Code") ? "Code" : "DocEntry";
            foreach (DBDataSource lines in DataSources.DBDataSources.List.Skip(1))
            {
                if (application.TableExists(lines.TableName))
                {
                    var condition = new Conditions();
                    Condition byKey = condition.Add();
                    byKey.Alias = key;
                    byKey.CondVal = source.GetValue(key, 0);
                    lines.Query(condition);
                }
            }
            Items.List.Select(i => i.Specific).OfType<Matrix>().Where(m => m.Columns.List.Any(c => c.DataBind.DataBound && DataSources.DBDataSources.List.Any(d => d.TableName.Equals(c.DataBind.TableName, StringComparison.OrdinalIgnoreCase)))).ToList().ForEach(m => m.LoadFromDataSource());
            Mode = BoFormMode.fm_OK_MODE;
        }

        /// <summary>
        /// What button "1" does in add or update mode on the form of a user-defined object: adds or
        /// updates the record its database data sources hold (the first the header, the others the
        /// lines of the object's child tables) through the object's general service. After an add
        /// the form is empty for the next one; after an update it is in OK mode. A failure is on the
        /// status bar and the form keeps its mode and data.
        /// </summary>
        internal bool Save()
        {
            var company = (SAPbobsCOM.Company)application.Company.GetDICompany();
            try
            {
                SAPbobsCOM.GeneralService service = company.GetCompanyService().GetGeneralService(ObjectType);
                var data = (SAPbobsCOM.GeneralData)service.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralData);
                DBDataSource header = DataSources.DBDataSources.List[0];
                foreach (DataColumn column in header.Rows.Columns.List.Where(c => header.Size > 0 && header.GetValue(c.Name, header.Offset).Length > 0))
                {
                    data.SetProperty(column.Name, header.GetValue(column.Name, header.Offset));
                }
                foreach (DBDataSource lines in DataSources.DBDataSources.List.Skip(1))
                {
                    SAPbobsCOM.GeneralDataCollection child = data.Child(lines.TableName.TrimStart('@'));
                    for (int row = 0; row < lines.Size; row++)
                    {
                        SAPbobsCOM.GeneralData line = child.Add();
                        foreach (DataColumn column in lines.Rows.Columns.List.Where(c => c.Name.StartsWith("U_") && lines.GetValue(c.Name, row).Length > 0))
                        {
                            line.SetProperty(column.Name, lines.GetValue(column.Name, row));
                        }
                    }
                }
                if (Mode == BoFormMode.fm_ADD_MODE)
                {
                    service.Add(data);
                    DataSources.DBDataSources.List.ForEach(d => d.Clear());
                    Items.List.Select(i => i.Specific).OfType<Matrix>().ToList().ForEach(m => m.Clear());
                }
                else
                {
                    service.Update(data);
                    Mode = BoFormMode.fm_OK_MODE;
                }
                return true;
            }
            catch (COMException ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
        }

        /// <summary>Raises a form data event (add, update, load) for the form's business object.</summary>
        public bool RaiseDataEvent(BoEventTypes EventType, string ObjectKey, bool BeforeAction)
        {
            var info = new BusinessObjectInfo { FormUID = UniqueID, FormTypeEx = TypeEx, EventType = EventType, ObjectKey = ObjectKey, BeforeAction = BeforeAction, ActionSuccess = !BeforeAction };
            return application.RaiseFormData(info, TypeEx);
        }

        /// <summary>Reads the form element of a batch (.srf): attributes, data sources, choose-from-lists, items.</summary>
        internal void Read(XmlElement xml)
        {
            Title = Attr(xml, "title", Title);
            Visible = Attr(xml, "visible", Visible ? "1" : "0") != "0";
            Left = Number(xml, "left", Left);
            Top = Number(xml, "top", Top);
            Width = Number(xml, "width", Width);
            Height = Number(xml, "height", Height);
            ClientWidth = Number(xml, "client_width", ClientWidth);
            ClientHeight = Number(xml, "client_height", ClientHeight);
            PaneLevel = Number(xml, "pane", PaneLevel);
            DefButton = Attr(xml, "default_button", DefButton);
            AutoManaged = Attr(xml, "AutoManaged", AutoManaged ? "1" : "0") == "1";
            SupportedModes = Number(xml, "SupportedModes", SupportedModes);
            ObjectType = Attr(xml, "ObjectType", ObjectType ?? string.Empty);
            if (xml.HasAttribute("mode"))
            {
                Mode = (BoFormMode)Number(xml, "mode", 1);
            }
            foreach (XmlElement ds in xml.SelectNodes("datasources/userdatasources/action[@type='add']/datasource"))
            {
                DataSources.UserDataSources.Add(ds.GetAttribute("uid"), (BoDataType)Number(ds, "type", (int)BoDataType.dt_SHORT_TEXT), Number(ds, "size", 0));
            }
            foreach (XmlElement ds in xml.SelectNodes("datasources/dbdatasources/action[@type='add']/datasource"))
            {
                DataSources.DBDataSources.Add(ds.GetAttribute("tablename"));
            }
            foreach (XmlElement dt in xml.SelectNodes("datasources/DataTables/DataTable"))
            {
                DataTable table = DataSources.DataTables.Add(dt.GetAttribute("Uid"));
                foreach (XmlElement column in dt.SelectNodes("Columns/Column"))
                {
                    table.Columns.Add(column.GetAttribute("Uid"), (BoFieldsType)Number(column, "Type", 1), Number(column, "MaxLength", 0));
                }
                XmlNode query = dt.SelectSingleNode("Query");
                if (query != null && query.InnerText.Trim().Length > 0)
                {
                    table.ExecuteQuery(query.InnerText);
                }
            }
            foreach (XmlElement cfl in xml.SelectNodes("ChooseFromListCollection/action[@type='add']/ChooseFromList"))
            {
                ChooseFromLists.Add(cfl.GetAttribute("UniqueID"), cfl.GetAttribute("ObjectType"));
            }
            foreach (XmlElement itemXml in xml.SelectNodes("items/action[@type='add']/item"))
            {
                Item item = Items.Add(itemXml.GetAttribute("uid"), (BoFormItemTypes)Number(itemXml, "type", (int)BoFormItemTypes.it_STATIC));
                item.Read(itemXml);
            }
            foreach (XmlElement itemXml in xml.SelectNodes("items/action[@type='update']/item"))
            {
                Items.Item(itemXml.GetAttribute("uid")).Read(itemXml);
            }
            foreach (XmlElement itemXml in xml.SelectNodes("items/action[@type='remove']/item"))
            {
                Items.List.Remove(Items.Item(itemXml.GetAttribute("uid")));
            }
        }

        internal static string Attr(XmlElement xml, string name, string current)
        {
            return xml.HasAttribute(name) ? xml.GetAttribute(name) : current;
        }

        internal static int Number(XmlElement xml, string name, int current)
        {
            return int.TryParse(xml.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : current;
        }
    }

    public class Items
    {
        private readonly Form form;
        internal readonly List<Item> List = new List<Item>();

        internal Items(Form form)
        {
            this.form = form;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public Item Item(object Index)
        {
            Item item = Index is string uid ? List.FirstOrDefault(i => i.UniqueID == uid) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (item == null)
            {
                throw new COMException("Item - Invalid item: " + Index, -7020);
            }
            return item;
        }

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            if (List.Any(i => i.UniqueID == UniqueID))
            {
                throw new COMException("Item - Already exists: " + UniqueID, -7020);
            }
            var item = new Item(form, UniqueID, Type);
            List.Add(item);
            return item;
        }
    }

    /// <summary>An item of a form; Specific gives the typed control.</summary>
    public class Item
    {
        internal Item(Form form, string uid, BoFormItemTypes type)
        {
            Form = form;
            UniqueID = uid;
            Type = type;
            Visible = true;
            Enabled = true;
            Specific = Control.Create(this);
        }

        internal Form Form { get; private set; }
        public string UniqueID { get; private set; }
        public BoFormItemTypes Type { get; private set; }
        public dynamic Specific { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public int FromPane { get; set; }
        public int ToPane { get; set; }
        public bool AffectsFormMode { get; set; }
        public string LinkTo { get; set; }
        public string Description { get; set; }
        public bool DisplayDesc { get; set; }
        public bool RightJustified { get; set; }
        public int TextStyle { get; set; }
        public int FontSize { get; set; }
        public int ForeColor { get; set; }
        public int BackColor { get; set; }

        /// <summary>
        /// Clicks the item as the user would (it takes the focus): et_CLICK, then et_ITEM_PRESSED for
        /// a button, check box, option button, folder or linked button. Then the client's own buttons
        /// act: "2" (Cancel), and "1" pressed in OK mode, close the form; "1" pressed in update mode
        /// returns it to OK mode.
        /// </summary>
        public void Click(BoCellClickType ClickType = BoCellClickType.ct_Regular)
        {
            if (!Enabled)
            {
                return;
            }
            Form.ActiveItem = UniqueID;
            if (!Clicked(-1, string.Empty))
            {
                return;
            }
            if (Type == BoFormItemTypes.it_BUTTON || Type == BoFormItemTypes.it_CHECK_BOX || Type == BoFormItemTypes.it_OPTION_BUTTON || Type == BoFormItemTypes.it_FOLDER || Type == BoFormItemTypes.it_LINKED_BUTTON)
            {
                BoFormMode mode = Form.Mode;
                if (!Press(BoEventTypes.et_ITEM_PRESSED, -1, string.Empty, true))
                {
                    return;
                }
                bool done = (Specific as Control)?.Pressed() ?? true;
                if (Type == BoFormItemTypes.it_CHECK_BOX || Type == BoFormItemTypes.it_OPTION_BUTTON)
                {
                    Changed();
                }
                Press(BoEventTypes.et_ITEM_PRESSED, -1, string.Empty, false, 0, false, done);
                if (Type == BoFormItemTypes.it_BUTTON && Form.Application.Forms.List.Contains(Form))
                {
                    if (UniqueID == "2" || (UniqueID == "1" && mode == BoFormMode.fm_OK_MODE))
                    {
                        Form.Close();
                    }
                    else if (UniqueID == "1" && mode == BoFormMode.fm_UPDATE_MODE && Form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
            }
        }

        /// <summary>The user changed the item's value: a form in OK mode goes to update mode when the item affects it.</summary>
        internal void Changed()
        {
            if (AffectsFormMode && Form.Mode == BoFormMode.fm_OK_MODE)
            {
                Form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// What the user does to the item beyond a click (no client API call does it): raises the
        /// event before, makes the change when the add-on lets it, then raises the event after;
        /// false when the add-on stopped it. E.g. et_COMBO_SELECT around choosing a valid value
        /// (PopUpIndicator its index), et_VALIDATE after typing a value (the value changed as
        /// Changed says).
        /// </summary>
        public bool UserAction(BoEventTypes EventType, Action Change = null, int Row = -1, string ColUID = "", int PopUpIndicator = 0)
        {
            return Act(EventType, Change, Row, ColUID, PopUpIndicator, false);
        }

        /// <summary>The event of an action in progress on the item (its change is being made).</summary>
        internal BoEventTypes? Acting { get; private set; }

        /// <summary>UserAction, or with inner the same action made by the add-on's code (InnerEvent).</summary>
        internal bool Act(BoEventTypes type, Action change, int row, string column, int popUp, bool inner)
        {
            if (!Press(type, row, column ?? string.Empty, true, popUp, inner))
            {
                return false;
            }
            BoEventTypes? outer = Acting;
            Acting = type;
            try
            {
                change?.Invoke();
            }
            finally
            {
                Acting = outer;
            }
            if (!inner && (type == BoEventTypes.et_VALIDATE || type == BoEventTypes.et_COMBO_SELECT || (type == BoEventTypes.et_ITEM_PRESSED && row > 0)))
            {
                Changed();
            }
            Press(type, row, column ?? string.Empty, false, popUp, inner);
            return true;
        }

        /// <summary>
        /// What the user does with the item's choose-from-list (the ChooseFromListUID of its edit
        /// text or button): et_CHOOSE_FROM_LIST before; when the add-on lets the list open, the user
        /// picks the rows of the list's object with these keys (among those its conditions let
        /// through), and the event after carries them as SelectedObjects (null when none is found);
        /// false when the add-on stopped it.
        /// </summary>
        public bool ChooseFromList(params string[] Keys)
        {
            string uid = Specific is EditText edit ? edit.ChooseFromListUID : ((Button)Specific).ChooseFromListUID;
            ChooseFromList list = Form.ChooseFromLists.Item(uid);
            if (!Form.Application.RaiseItem(Form, new ChooseFromListEvent { ItemUID = UniqueID, EventType = BoEventTypes.et_CHOOSE_FROM_LIST, BeforeAction = true, ChooseFromListUID = uid }))
            {
                return false;
            }
            string[] source = ChooseFromListObjects[list.ObjectType];
            string sql = "SELECT * FROM \"" + source[0] + "\" WHERE \"" + source[1] + "\" IN ('" + string.Join("', '", Keys.Select(k => k.Replace("'", "''"))) + "')";
            Conditions conditions = list.GetConditions();
            var chosen = new DataTable(Form, uid);
            chosen.ExecuteQuery(conditions.Count > 0 ? sql + " AND (" + conditions.ToSql() + ")" : sql);
            Form.Application.RaiseItem(Form, new ChooseFromListEvent { ItemUID = UniqueID, EventType = BoEventTypes.et_CHOOSE_FROM_LIST, ActionSuccess = true, ChooseFromListUID = uid, SelectedObjects = chosen.Rows.Count > 0 ? chosen : null });
            return true;
        }

        /// <summary>The table and key of the objects the layouts' choose-from-lists name: 1 the chart of accounts.</summary>
        private static readonly Dictionary<string, string[]> ChooseFromListObjects = new Dictionary<string, string[]>
        {
            { "1", new[] { "OACT", "AcctCode" } },
        };

        /// <summary>Raises an item event of this item; before-events return false when the add-on stopped the action, after-events tell whether it succeeded.</summary>
        internal bool Press(BoEventTypes type, int row, string column, bool before = true, int popUp = 0, bool inner = false, bool success = true)
        {
            var itemEvent = new ItemEvent { ItemUID = UniqueID, EventType = type, Row = row, ColUID = column, BeforeAction = before, ActionSuccess = !before && success, PopUpIndicator = popUp, InnerEvent = inner };
            return Form.Application.RaiseItem(Form, itemEvent);
        }

        /// <summary>A click on the item (or on its cell): et_CLICK before and, when the add-on lets it, after.</summary>
        internal bool Clicked(int row, string column)
        {
            return Press(BoEventTypes.et_CLICK, row, column) && Press(BoEventTypes.et_CLICK, row, column, false);
        }

        public void Refresh()
        {
        }

        public void Update()
        {
        }

        /// <summary>Reads an item element of a form's XML.</summary>
        internal void Read(XmlElement xml)
        {
            Left = Form.Number(xml, "left", Left);
            Top = Form.Number(xml, "top", Top);
            Width = Form.Number(xml, "width", Width);
            Height = Form.Number(xml, "height", Height);
            Visible = Form.Attr(xml, "visible", Visible ? "1" : "0") != "0";
            Enabled = Form.Attr(xml, "enabled", Enabled ? "1" : "0") != "0";
            FromPane = Form.Number(xml, "from_pane", FromPane);
            ToPane = Form.Number(xml, "to_pane", ToPane);
            AffectsFormMode = Form.Attr(xml, "AffectsFormMode", AffectsFormMode ? "1" : "0") == "1";
            LinkTo = Form.Attr(xml, "linkto", LinkTo);
            Description = Form.Attr(xml, "description", Description);
            DisplayDesc = Form.Attr(xml, "disp_desc", DisplayDesc ? "1" : "0") == "1";
            RightJustified = Form.Attr(xml, "right_just", RightJustified ? "1" : "0") == "1";
            ((Control)Specific).Read(xml);
        }
    }

    public class DataSources
    {
        internal DataSources(Form form)
        {
            UserDataSources = new UserDataSources();
            DBDataSources = new DBDataSources(form);
            DataTables = new DataTables(form);
        }

        public UserDataSources UserDataSources { get; private set; }
        public DBDataSources DBDataSources { get; private set; }
        public DataTables DataTables { get; private set; }
    }

    public class UserDataSources
    {
        internal readonly List<UserDataSource> List = new List<UserDataSource>();

        public int Count
        {
            get { return List.Count; }
        }

        public UserDataSource Item(object Index)
        {
            UserDataSource ds = Index is string uid ? List.FirstOrDefault(d => d.UID == uid) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (ds == null)
            {
                throw new COMException("Data source not found: " + Index, -7030);
            }
            return ds;
        }

        public UserDataSource Add(string UID, BoDataType DataType, int Length = 0)
        {
            var ds = new UserDataSource(UID, DataType, Length);
            List.Add(ds);
            return ds;
        }
    }

    /// <summary>A named value of a form; items bound to it show and set it.</summary>
    public class UserDataSource
    {
        internal UserDataSource(string uid, BoDataType type, int length)
        {
            UID = uid;
            DataType = type;
            Length = length;
            // A number starts at zero, as the client shows it.
            Value = type == BoDataType.dt_LONG_NUMBER ? "0"
                : type >= BoDataType.dt_SUM && type <= BoDataType.dt_PERCENT ? "0.0" : string.Empty;
        }

        public string UID { get; private set; }
        public BoDataType DataType { get; private set; }
        public int Length { get; private set; }

        public string Value { get; set; }

        public string ValueEx
        {
            get { return Value; }
            set { Value = value; }
        }
    }

    public class DBDataSources
    {
        private readonly Form form;
        internal readonly List<DBDataSource> List = new List<DBDataSource>();

        internal DBDataSources(Form form)
        {
            this.form = form;
        }

        public int Count
        {
            get { return List.Count; }
        }

        public DBDataSource Item(object Index)
        {
            DBDataSource ds = Index is string table ? List.FirstOrDefault(d => d.TableName.Equals(table, StringComparison.OrdinalIgnoreCase)) : (Convert.ToInt32(Index) < List.Count ? List[Convert.ToInt32(Index)] : null);
            if (ds == null)
            {
                throw new COMException("Data source not found: " + Index, -7030);
            }
            return ds;
        }

        public DBDataSource Add(string TableName)
        {
            var ds = new DBDataSource(form, TableName);
            List.Add(ds);
            return ds;
        }
    }

    /// <summary>Rows of a company table, read through the DI stand-in (Query) and kept in memory.</summary>
    public class DBDataSource
    {
        private readonly Form form;
        internal readonly DataTable Rows;

        /// <summary>The data source has the table's fields, and no rows until queried; a table the company does not hold yet has none.</summary>
        internal DBDataSource(Form form, string table)
        {
            this.form = form;
            TableName = table;
            Rows = new DataTable(form, table);
            if (form.Application.TableExists(table))
            {
                Rows.ExecuteQuery("SELECT * FROM \"" + table.Replace("\"", "\"\"") + "\" WHERE 1 = 0");
            }
        }

        public string TableName { get; private set; }
        public int Offset { get; set; }

        public int Size
        {
            get { return Rows.Rows.Count; }
        }

        /// <summary>Reads the table's rows that meet the conditions (all rows without).</summary>
        public void Query(Conditions Conditions = null)
        {
            string sql = "SELECT * FROM \"" + TableName.Replace("\"", "\"\"") + "\"";
            if (Conditions != null && Conditions.Count > 0)
            {
                sql += " WHERE " + Conditions.ToSql();
            }
            Rows.ExecuteQuery(sql);
            Offset = 0;
        }

        /// <summary>A field by name (in any case, as the database names it) or position.</summary>
        public string GetValue(object Index, int RecordNumber)
        {
            return Convert.ToString(Rows.GetValue(Field(Index), RecordNumber), CultureInfo.InvariantCulture);
        }

        /// <summary>Sets a field of the record; a field the company's table does not hold yet is added to the data source.</summary>
        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            if (Index is string field && !Rows.Columns.List.Any(c => c.Name.Equals(field, StringComparison.OrdinalIgnoreCase)))
            {
                Rows.Columns.Add(field, BoFieldsType.ft_AlphaNumeric);
            }
            Rows.SetValue(Field(Index), RecordNumber, NewVal);
        }

        private object Field(object index)
        {
            return index is string field ? Rows.Columns.List.FirstOrDefault(c => c.Name.Equals(field, StringComparison.OrdinalIgnoreCase))?.Name ?? field : index;
        }

        public void InsertRecord(int RecordNumber)
        {
            Rows.Rows.Insert(RecordNumber);
        }

        public void RemoveRecord(int RecordNumber)
        {
            Rows.Rows.Remove(RecordNumber);
        }

        public void Clear()
        {
            Rows.Rows.Clear();
        }
    }

    public class ChooseFromLists
    {
        internal readonly List<ChooseFromList> List = new List<ChooseFromList>();

        public ChooseFromList Item(object Index)
        {
            ChooseFromList cfl = Index is string uid ? List.FirstOrDefault(c => c.UniqueID == uid) : List[Convert.ToInt32(Index)];
            if (cfl == null)
            {
                throw new COMException("Choose from list not found: " + Index, -7040);
            }
            return cfl;
        }

        internal ChooseFromList Add(string uid, string objectType)
        {
            var cfl = new ChooseFromList(uid, objectType);
            List.Add(cfl);
            return cfl;
        }
    }

    public class ChooseFromList
    {
        private Conditions conditions = new Conditions();

        internal ChooseFromList(string uid, string objectType)
        {
            UniqueID = uid;
            ObjectType = objectType;
        }

        public string UniqueID { get; private set; }
        public string ObjectType { get; private set; }

        public Conditions GetConditions()
        {
            return conditions;
        }

        public void SetConditions(Conditions Conditions)
        {
            conditions = Conditions ?? new Conditions();
        }
    }

    public class Conditions
    {
        internal readonly List<Condition> List = new List<Condition>();

        public int Count
        {
            get { return List.Count; }
        }

        public Condition Add()
        {
            var condition = new Condition();
            List.Add(condition);
            return condition;
        }

        public Condition Item(int Index)
        {
            return List[Index];
        }

        /// <summary>The conditions as an SQL condition, values quoted.</summary>
        internal string ToSql()
        {
            var sql = new System.Text.StringBuilder();
            for (int i = 0; i < List.Count; i++)
            {
                Condition c = List[i];
                sql.Append("\"" + c.Alias.Replace("\"", "\"\"") + "\"" + (c.Operation == BoConditionOperation.co_NOT_EQUAL ? " <> " : " = ") + "'" + (c.CondVal ?? string.Empty).Replace("'", "''") + "'");
                if (i < List.Count - 1)
                {
                    sql.Append(c.Relationship == BoConditionRelationship.cr_OR ? " OR " : " AND ");
                }
            }
            return sql.ToString();
        }
    }

    public class ConditionsClass : Conditions
    {
    }

    public class Condition
    {
        public string Alias { get; set; }
        public BoConditionOperation Operation { get; set; }
        public string CondVal { get; set; }
        public BoConditionRelationship Relationship { get; set; }
    }
}
