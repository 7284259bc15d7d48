// Stand-in for the SAP Business One UI API (SAPbouiCOM), written from its callers in 042 and 043.
// It is not the SAP Business One client: it is an in-process, windowless client that holds the
// forms, items, data sources and menus the add-on creates (from the XML batches it passes to
// LoadBatchActions: .srf form XML and menu XML) and raises the client's events to the add-on.
//
// Connecting: SboGuiApi.Connect takes the connection string the client would pass on the command
// line; for the stand-in it is "key=value;" pairs naming the company to open through the DI
// stand-in, e.g. "CompanyDB=SBODEMO;UserName=manager;Server=127.0.0.1" (see the DI stand-in's
// Company.cs for where company databases live). Application.Company.GetDICompany returns that
// company, connected.
//
// What the user would do is done through the client's own API calls: Application.ActivateMenuItem
// (a menu click), Item.Click (an item press), ComboBox.Select, Form.Close, and, for the events with
// no such call, Application.RightClick, Application.RaiseAppEvent, Form.RaiseDataEvent and
// Item.UserAction. The client's own menus and the windows they open are in ClientMenus.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace SAPbouiCOM
{
    /// <summary>
    /// Marks the first-commit NoPIA copies compiled into this assembly. They name
    /// [TypeIdentifier] inside namespace SAPbouiCOM, which binds to this class before the interop
    /// attribute of the same name; with the interop one, other assemblies could not see the types.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    public delegate void _IApplicationEvents_ItemEventEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_MenuEventEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void _IApplicationEvents_AppEventEventHandler(BoAppEventTypes EventType);
    public delegate void _IApplicationEvents_FormDataEventEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);
    public delegate void _IApplicationEvents_RightClickEventEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);

    /// <summary>Connects an add-on to the client.</summary>
    public class SboGuiApi
    {
        private Application application;

        public string AddonIdentifier { get; set; }

        public void Connect(string ConnectionString)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in (ConnectionString ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    settings[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
            }
            if (!settings.ContainsKey("CompanyDB"))
            {
                throw new COMException("The connection string names no CompanyDB.", -7201);
            }
            application = new Application(settings);
        }

        public Application GetApplication(int Index = -1)
        {
            if (application == null)
            {
                throw new COMException("Not connected: call Connect first.", -7201);
            }
            return application;
        }
    }

    /// <summary>Named by the callers in an alias only.</summary>
    public interface IApplication
    {
    }

    /// <summary>The client's company, as the add-on sees it (Application.Company).</summary>
    public class UICompany
    {
        private readonly Dictionary<string, string> settings;
        private SAPbobsCOM.Company diCompany;

        internal UICompany(Dictionary<string, string> settings)
        {
            this.settings = settings;
        }

        public string DatabaseName
        {
            get { return settings["CompanyDB"]; }
        }

        public string UserName
        {
            get { return settings.TryGetValue("UserName", out string user) ? user : string.Empty; }
        }

        /// <summary>The DI company of the client's session, connected on first use.</summary>
        public object GetDICompany()
        {
            if (diCompany == null)
            {
                var company = new SAPbobsCOM.Company();
                company.CompanyDB = DatabaseName;
                company.UserName = UserName;
                company.Server = settings.TryGetValue("Server", out string server) ? server : string.Empty;
                company.Password = settings.TryGetValue("Password", out string password) ? password : string.Empty;
                if (company.Connect() != 0)
                {
                    throw new COMException(company.GetLastErrorDescription(), company.GetLastErrorCode());
                }
                diCompany = company;
            }
            return diCompany;
        }
    }

    public class StatusBar
    {
        /// <summary>The last text shown.</summary>
        public string Text { get; private set; }

        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            this.Text = Text;
        }

        public void SetSystemMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error, string Param1 = "", string Param2 = "", string Param3 = "", int Param4 = 0)
        {
            this.Text = Text;
        }
    }

    /// <summary>The client: forms, menus, status bar, message boxes, event filters and events.</summary>
    public class Application : IApplication
    {
        private EventFilters filters;
        private string lastBatchResults = "<Result><errors></errors></Result>";

        internal Application(Dictionary<string, string> settings)
        {
            Company = new UICompany(settings);
            Forms = new Forms(this);
            // The client's main menu (form type 169) is open for the whole session.
            Forms.List.Add(new Form(this, "MainMenu", "169", 1));
            Menus = new Menus(this, null);
            StatusBar = new StatusBar();
            ClientMenus.Load(this);
        }

        public event _IApplicationEvents_ItemEventEventHandler ItemEvent;
        public event _IApplicationEvents_MenuEventEventHandler MenuEvent;
        public event _IApplicationEvents_AppEventEventHandler AppEvent;
        public event _IApplicationEvents_FormDataEventEventHandler FormDataEvent;
        public event _IApplicationEvents_RightClickEventEventHandler RightClickEvent;

        public UICompany Company { get; private set; }
        public Forms Forms { get; private set; }
        public Menus Menus { get; private set; }
        public StatusBar StatusBar { get; private set; }
        public BoLanguages Language { get; set; } = BoLanguages.ln_English;

        /// <summary>The texts of the message boxes shown, oldest first.</summary>
        public List<string> MessageBoxes { get; } = new List<string>();

        /// <summary>The buttons the user will press on the next message boxes (1 is the first), in order.</summary>
        public Queue<int> MessageBoxAnswers { get; } = new Queue<int>();

        /// <summary>The box returns the user's next answer (MessageBoxAnswers); with none, its default button.</summary>
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            MessageBoxes.Add(Text);
            return MessageBoxAnswers.Count > 0 ? MessageBoxAnswers.Dequeue() : DefaultBtn;
        }

        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true)
        {
            StatusBar.SetText(Text, Seconds, IsError ? BoStatusBarMessageType.smt_Error : BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>From now on only the events the filters name reach the add-on.</summary>
        public void SetFilter(EventFilters Filters = null)
        {
            filters = Filters;
        }

        /// <summary>Builds the forms and menus an XML batch describes; errors are kept for GetLastBatchResults.</summary>
        public void LoadBatchActions(ref string XmlStr)
        {
            var errors = new List<string>();
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(XmlStr);
                foreach (XmlElement action in doc.SelectNodes("/Application/forms/action"))
                {
                    foreach (XmlElement formXml in action.SelectNodes("form"))
                    {
                        try
                        {
                            Forms.Load(action.GetAttribute("type"), formXml);
                        }
                        catch (Exception ex)
                        {
                            errors.Add("Form " + formXml.GetAttribute("uid") + ": " + ex.Message);
                        }
                    }
                }
                foreach (XmlElement action in doc.SelectNodes("/Application/Menus/action"))
                {
                    Menus.Load(action, errors);
                }
            }
            catch (XmlException ex)
            {
                errors.Add(ex.Message);
            }
            var result = new XmlDocument();
            XmlElement list = (XmlElement)result.AppendChild(result.CreateElement("Result")).AppendChild(result.CreateElement("errors"));
            foreach (string error in errors)
            {
                list.AppendChild(result.CreateElement("error")).InnerText = error;
            }
            lastBatchResults = result.OuterXml;
        }

        public string GetLastBatchResults()
        {
            return lastBatchResults;
        }

        /// <summary>
        /// Clicks the menu: the menu event before, the client's own action for its menus (see
        /// ClientMenus), the menu event after. A menu the active form disabled (Form.EnableMenu)
        /// does nothing.
        /// </summary>
        public void ActivateMenuItem(string MenuUID)
        {
            MenuItem menu = Menus.Find(MenuUID);
            if (menu == null)
            {
                throw new COMException("Menu not found: " + MenuUID, -7000);
            }
            if (!menu.Enabled || (Forms.ActiveForm.MenuStates.TryGetValue(MenuUID, out bool enabled) && !enabled))
            {
                return;
            }
            var before = new MenuEvent(MenuUID, true);
            if (RaiseMenu(before))
            {
                menu.Run?.Invoke();
                RaiseMenu(new MenuEvent(MenuUID, false));
            }
        }

        /// <summary>The rows of the SQL, run against the company database; names gets the column names.</summary>
        internal List<object[]> Query(string sql, List<string> names = null)
        {
            var company = (SAPbobsCOM.Company)Company.GetDICompany();
            var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(sql);
            for (int i = 0; names != null && i < rs.Fields.Count; i++)
            {
                names.Add(rs.Fields.Item(i).Name);
            }
            var rows = new List<object[]>();
            for (; !rs.EoF; rs.MoveNext())
            {
                var row = new object[rs.Fields.Count];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = rs.Fields.Item(i).Value;
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>Whether the company database holds the table yet (the DI stand-in makes a table when it is first written).</summary>
        internal bool TableExists(string table)
        {
            return Convert.ToInt32(Query("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = '" + table.Replace("'", "''") + "' COLLATE NOCASE")[0][0]) > 0;
        }

        /// <summary>Right-clicks an item of a form (the add-on's RightClickEvent).</summary>
        public bool RightClick(string FormUID, string ItemUID, int Row = -1, string ColUID = "")
        {
            var info = new ContextMenuInfo { FormUID = FormUID, ItemUID = ItemUID, Row = Row, ColUID = ColUID, EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = true };
            bool bubble = true;
            if (RightClickEvent != null && Passes(BoEventTypes.et_RIGHT_CLICK, Forms.Item(FormUID).TypeEx))
            {
                RightClickEvent(ref info, out bubble);
            }
            return bubble;
        }

        /// <summary>Raises an application event (shutdown, company or language change ...).</summary>
        public void RaiseAppEvent(BoAppEventTypes EventType)
        {
            AppEvent?.Invoke(EventType);
        }

        internal bool RaiseMenu(MenuEvent menuEvent)
        {
            bool bubble = true;
            if (MenuEvent != null && Passes(BoEventTypes.et_MENU_CLICK, null))
            {
                MenuEvent(ref menuEvent, out bubble);
            }
            return bubble;
        }

        /// <summary>Raises an item event to the add-on; false when it stopped the action.</summary>
        internal bool RaiseItem(Form form, ItemEvent itemEvent)
        {
            itemEvent.FormUID = form.UniqueID;
            itemEvent.FormTypeEx = form.TypeEx;
            itemEvent.FormMode = (int)form.Mode;
            bool bubble = true;
            if (ItemEvent != null && Passes(itemEvent.EventType, form.TypeEx))
            {
                ItemEvent(form.UniqueID, ref itemEvent, out bubble);
            }
            return bubble;
        }

        internal bool RaiseFormData(BusinessObjectInfo info, string formType)
        {
            bool bubble = true;
            if (FormDataEvent != null && Passes(info.EventType, formType))
            {
                FormDataEvent(ref info, out bubble);
            }
            return bubble;
        }

        /// <summary>With filters set, an event passes when a filter names its type and either no form types or this one.</summary>
        private bool Passes(BoEventTypes type, string formType)
        {
            if (filters == null)
            {
                return true;
            }
            EventFilter filter = filters.Filters.FirstOrDefault(f => f.EventType == type);
            return filter != null && (formType == null || filter.FormTypes.Count == 0 || filter.FormTypes.Contains(formType));
        }
    }

    public class EventFilters
    {
        internal readonly List<EventFilter> Filters = new List<EventFilter>();

        public int Count
        {
            get { return Filters.Count; }
        }

        public EventFilter Add(BoEventTypes EventType)
        {
            var filter = new EventFilter(EventType);
            Filters.Add(filter);
            return filter;
        }

        public EventFilter Item(object Index)
        {
            return Index is BoEventTypes type ? Filters.First(f => f.EventType == type) : Filters[Convert.ToInt32(Index)];
        }
    }

    /// <summary>One event type and the form types it is wanted for.</summary>
    public class EventFilter
    {
        internal readonly List<string> FormTypes = new List<string>();

        internal EventFilter(BoEventTypes type)
        {
            EventType = type;
        }

        public BoEventTypes EventType { get; private set; }

        public int Count
        {
            get { return FormTypes.Count; }
        }

        public void AddEx(string FormType)
        {
            FormTypes.Add(FormType);
        }

        public FilterFormType Item(int Index)
        {
            return new FilterFormType(FormTypes[Index]);
        }
    }

    public class FilterFormType
    {
        internal FilterFormType(string value)
        {
            StringValue = value;
        }

        public string StringValue { get; private set; }
    }

    public class ItemEvent
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public int FormMode { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; } = string.Empty;
        public int Row { get; internal set; } = -1;
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public int PopUpIndicator { get; internal set; }
        public bool InnerEvent { get; internal set; }
    }

    /// <summary>Item event arguments of the form designer's handlers.</summary>
    public class SBOItemEventArg : ItemEvent
    {
    }

    /// <summary>The item event of a choose-from-list: the objects chosen.</summary>
    public interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }

    public class ChooseFromListEvent : ItemEvent, IChooseFromListEvent
    {
        public string ChooseFromListUID { get; internal set; }
        public DataTable SelectedObjects { get; internal set; }
    }

    /// <summary>A progress bar of the status bar.</summary>
    public class ProgressBar
    {
        public int Maximum { get; set; }
        public int Value { get; set; }
        public string Text { get; set; }

        public void Stop()
        {
        }
    }

    public class ProgressBarEvent
    {
        public bool BeforeAction { get; internal set; }
    }

    public class MenuEvent
    {
        internal MenuEvent(string menuUID, bool before)
        {
            MenuUID = menuUID;
            BeforeAction = before;
        }

        public string MenuUID { get; private set; }
        public bool BeforeAction { get; private set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public string ObjectKey { get; internal set; }
    }

    public class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; }
        public int Row { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    /// <summary>The client's menus, or a menu's sub-menus.</summary>
    public class Menus
    {
        private readonly Application application;
        private readonly MenuItem owner;
        internal readonly List<MenuItem> List = new List<MenuItem>();

        internal Menus(Application application, MenuItem owner)
        {
            this.application = application;
            this.owner = owner;
        }

        internal Application Application
        {
            get { return application; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        public MenuItem Item(object Index)
        {
            MenuItem menu = Index is string uid ? (owner == null ? Find(uid) : List.FirstOrDefault(m => m.UID == uid)) : List[Convert.ToInt32(Index)];
            if (menu == null)
            {
                throw new COMException("Menu not found: " + Index, -7000);
            }
            return menu;
        }

        public bool Exists(string UniqueID)
        {
            return Find(UniqueID) != null;
        }

        public void RemoveEx(string UniqueID)
        {
            MenuItem menu = Find(UniqueID);
            if (menu == null)
            {
                throw new COMException("Menu not found: " + UniqueID, -7000);
            }
            menu.Parent.List.Remove(menu);
        }

        /// <summary>The menus as menu XML, as LoadBatchActions reads it.</summary>
        public string GetAsXML()
        {
            var doc = new XmlDocument();
            XmlElement menus = (XmlElement)doc.AppendChild(doc.CreateElement("Application")).AppendChild(doc.CreateElement("Menus"));
            Write(menus);
            return doc.OuterXml;
        }

        private void Write(XmlElement menus)
        {
            XmlElement action = (XmlElement)menus.AppendChild(menus.OwnerDocument.CreateElement("action"));
            action.SetAttribute("type", "add");
            foreach (MenuItem menu in List)
            {
                XmlElement element = (XmlElement)action.AppendChild(menus.OwnerDocument.CreateElement("Menu"));
                element.SetAttribute("UniqueID", menu.UID);
                element.SetAttribute("String", menu.String);
                element.SetAttribute("Type", menu.Type.ToString());
                element.SetAttribute("Enabled", menu.Enabled ? "1" : "0");
                element.SetAttribute("Checked", menu.Checked ? "1" : "0");
                element.SetAttribute("FatherUID", owner == null ? string.Empty : owner.UID);
                if (menu.SubMenus.Count > 0)
                {
                    menu.SubMenus.Write((XmlElement)element.AppendChild(menus.OwnerDocument.CreateElement("Menus")));
                }
            }
        }

        /// <summary>Any menu below these, by unique id.</summary>
        internal MenuItem Find(string uid)
        {
            foreach (MenuItem menu in List)
            {
                if (menu.UID == uid)
                {
                    return menu;
                }
                MenuItem found = menu.SubMenus.Find(uid);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads one action of menu XML. Added menus go under FatherUID, or at the top when the
        /// client has no such menu (the client's own menus, as 43520 for the main menu).
        /// </summary>
        internal void Load(XmlElement action, List<string> errors)
        {
            string type = action.GetAttribute("type");
            foreach (XmlElement element in action.SelectNodes("Menu"))
            {
                string uid = element.GetAttribute("UniqueID");
                if (type == "remove")
                {
                    MenuItem old = Find(uid);
                    if (old == null)
                    {
                        errors.Add("Menu " + uid + " not found.");
                    }
                    else
                    {
                        old.Parent.List.Remove(old);
                    }
                    continue;
                }
                if (Find(uid) != null)
                {
                    errors.Add("Menu " + uid + " already exists.");
                    continue;
                }
                MenuItem father = owner == null && element.HasAttribute("FatherUID") ? Find(element.GetAttribute("FatherUID")) : owner;
                Menus parent = father == null ? this : father.SubMenus;
                var menu = new MenuItem(application, parent, uid)
                {
                    String = element.GetAttribute("String"),
                    Type = int.TryParse(element.GetAttribute("Type"), out int menuType) ? menuType : 1,
                    Enabled = element.GetAttribute("Enabled") != "0",
                    Checked = element.GetAttribute("Checked") == "1",
                };
                int position = int.TryParse(element.GetAttribute("Position"), out int p) ? p : -1;
                parent.List.Insert(position >= 0 && position <= parent.List.Count ? position : parent.List.Count, menu);
                foreach (XmlElement subAction in element.SelectNodes("Menus/action"))
                {
                    menu.SubMenus.Load(subAction, errors);
                }
            }
        }
    }

    public class MenuItem
    {
        private readonly Application application;
        private readonly Menus subMenus;

        internal MenuItem(Application application, Menus parent, string uid)
        {
            this.application = application;
            Parent = parent;
            UID = uid;
            subMenus = new Menus(application, this);
        }

        internal Menus Parent { get; private set; }

        /// <summary>What the client does when its own menu is clicked (none for the add-on's).</summary>
        internal Action Run;

        /// <summary>Fills the sub-menus from the company when they are first looked at.</summary>
        internal Action<Menus> Fill;

        public string UID { get; private set; }
        public string String { get; set; }
        public int Type { get; set; }
        public bool Enabled { get; set; }
        public bool Checked { get; set; }

        public Menus SubMenus
        {
            get
            {
                Action<Menus> fill = Fill;
                Fill = null;
                fill?.Invoke(subMenus);
                return subMenus;
            }
        }

        public void Activate()
        {
            application.ActivateMenuItem(UID);
        }
    }
}
