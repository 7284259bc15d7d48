/*
 * Shows a searchable list of employees or business-partner contacts, taken from a stored query,
 * and opens a web-user form for the one the user picks. InitializeObject registers the form with
 * the add-on, and LoadScreen binds the form's items to fields. SetFormMode must be called after
 * that: it sets the title and the query, then calls LoadQuery, which rebuilds the matrix columns
 * from whatever columns the query returns. Each key press in the Find box reruns the query with
 * the typed text put in, and Choose calls SelectUser, which reads the identifying cells of the
 * single selected row. On form close the SAPbouiCOM fields are released by reflection.
 */
using log4net;
using SAPbouiCOM;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// Item events arrive through the two HANDLE_ITEM_EVENT overrides. The handlers shown set
    /// BubbleEvent to true unless an exception stops them first.
    /// </summary>
    public class welnoTra_ListUsers : v33ParentSboForm
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public welnoTra_ListUsers() { }

        #endregion // Constructors

        #region Data Members

        /// <summary>
        /// One logger, named after this class, is shared by every instance.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The new modifier hides the base class's FORM_ID. InitializeObject also uses this value
        /// as FormXMLFile.
        /// </summary>
        public new const string FORM_ID = "ZEDS_ListUsers";
        /// <summary>
        /// UID of the form's data table, which receives the query results and feeds the matrix.
        /// </summary>
        private const string DATATABLE_QUERYDS = "QueryDS";

        /// <summary>
        /// The item UIDs below are looked up in LoadScreen and matched against pVal.ItemUID in the
        /// event switches, so they must match the form's items.
        /// </summary>
        private const string MATRIX_QUERY = "Query";
        private const string BUTTON_CLOSE = "Close";
        private const string STATICTEXT_FINDLBL = "FindLbl";
        private const string EDITTEXT_FIND = "Find";
        private const string BUTTON_CHOOSE = "Choose";

        private SAPbouiCOM.DataTable dQueryDS;

        private SAPbouiCOM.Item itmQuery;
        private SAPbouiCOM.Matrix mQuery;

        private SAPbouiCOM.Item itmClose;
        private SAPbouiCOM.Button bClose;

        private SAPbouiCOM.Item itmFindLbl;
        private SAPbouiCOM.StaticText sFindLbl;

        private SAPbouiCOM.Item itmFind;
        private SAPbouiCOM.EditText eFind;

        private SAPbouiCOM.Item itmChoose;
        private SAPbouiCOM.Button bChoose;

        /// <summary>
        /// Raw query text, which may hold the [%SearchString%] placeholder. It is read only through
        /// FormQuery.
        /// </summary>
        private string sQry;

        /// <summary>
        /// LoadQuery looks for these result column names, and it also uses them as matrix column
        /// UIDs, so SelectUser can fetch cells by these same names.
        /// </summary>
        private const string EMPID_UID = "EmpID";
        private const string CARD_CODE = "CardCode";
        private const string CONTACT_ID = "CntctCode";

        #endregion // Data Members

        #region Public Methods

        /// <summary>
        /// Method InitializeObject
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ListUsers Form.");
            // Assigned before the base call so that the base initialisation sees it.
            FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, default(melreTro.enSboFormTypes), FormUID);
            // base.GetType() still returns the runtime type, so this is this class's namespace,
            // not the base class's.
            string FormsNameSpace = base.GetType().Namespace;
            // This cuts the six characters of ".Forms" out of this class's namespace. For example,
            // melriNex.Forms becomes melriNex. If the namespace had no ".Forms", IndexOf would
            // return -1 and Remove would throw.
            FormsNameSpace = FormsNameSpace.Remove(FormsNameSpace.IndexOf(".Forms"), 6);

            // Registers this instance under the key "form unique ID;add-on namespace". For
            // example, a form with UID F_5 is stored as "F_5;melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + FormsNameSpace, this);
            // LoadScreen needs SboForm, which is only available after the base initialisation.
            this.LoadScreen();
        }

        #endregion // Public Methods

        #region Properties

        /// <summary>
        /// Set by SetFormMode. It decides which query runs, which record the first column links to,
        /// and which cells SelectUser reads.
        /// </summary>
        private FormMode Mode { get; set; }
        /// <summary>
        /// LoadQuery sets these when a result column has the matching name. They are combined with
        /// ||, so once true they stay true for the life of this instance.
        /// </summary>
        private bool ContainsEmpID { get; set; }
        private bool ContainsCardCode { get; set; }
        private bool ContainsContactID { get; set; }

        /// <summary>
        /// Actual Query property
        /// </summary>
        private string FormQuery
        {
            get
            {
                // Each read puts in the current Find text, with single quotes doubled so the text
                // stays inside a SQL string literal. For example, O'Neil becomes O''Neil. A null
                // Find value counts as empty.
                return sQry.Replace("[%SearchString%]", (this.eFind.Value ?? string.Empty).Replace("'", "''"));
            }
            set
            {
                // Stored as given. Because the substitution happens on read, the stored text keeps
                // its placeholder for later reruns.
                sQry = value;
            }
        }

        #endregion // Properties

        #region Methods

        #region Private Methods

        /// <summary>
        /// Private method LoadScreen
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_ListUsers screen items.");

            // Each lookup is by UID and fails if the form has no item with that UID.
            dQueryDS = this.SboForm.DataSources.DataTables.Item(DATATABLE_QUERYDS);

            //Query Matrix
            this.itmQuery = this.SboForm.Items.Item(MATRIX_QUERY);
            // Specific gives the typed UI object behind the generic Item, so each cast must match
            // the item's real type.
            this.mQuery = (SAPbouiCOM.Matrix)this.itmQuery.Specific;

            //Close Button
            this.itmClose = this.SboForm.Items.Item(BUTTON_CLOSE);
            this.bClose = (SAPbouiCOM.Button)this.itmClose.Specific;

            this.itmFindLbl = this.SboForm.Items.Item(STATICTEXT_FINDLBL);
            this.sFindLbl = (SAPbouiCOM.StaticText)this.itmFindLbl.Specific;

            this.itmFind = this.SboForm.Items.Item(EDITTEXT_FIND);
            this.eFind = (SAPbouiCOM.EditText)this.itmFind.Specific;

            this.itmChoose = this.SboForm.Items.Item(BUTTON_CHOOSE);
            this.bChoose = (SAPbouiCOM.Button)this.itmChoose.Specific;

            this.PopulateControls();
        }

        /// <summary>
        /// Method Release    
        /// </summary>
        private void Release()
        {
            try
            {
                // Lists the non-public instance fields declared on the runtime type. The filter
                // below keeps those whose type belongs to SAPbouiCOM, such as the items, the
                // controls and dQueryDS.
                System.Reflection.FieldInfo[] mas = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (System.Reflection.FieldInfo fi in mas)
                {
                    if (fi.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = fi.GetValue(this);
                        if (fieldValue != null)
                        {
                            // Releases the COM wrapper and nulls the field so that nothing uses
                            // the released object afterwards.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fi.GetValue(this));
                            fi.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // An exception on any field ends the loop early, so later fields stay unreleased,
                // and the error is only logged.
                string msg = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(msg, ex);
            }
        }

        /// <summary>
        /// Method HandleException   
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, System.Exception ex)
        {
            // Logs the exception wrapped with Message, then builds one text from Message and every
            // message in the inner-exception chain.
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            // For example, Message "Load failed" with exception A whose inner exception is B gives
            // "Load failed: A; B; ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            // The same text goes to the status bar, as a long-lived error, and to a modal box with
            // a single Ok button.
            this.SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            this.SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        #endregion // Private Methods

        #region Public Methods

        /// <summary>
        /// Handle form's Before Item Event
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                //Item pressed
                if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
                {
                    // Close and Choose get their own handlers, whose return value becomes
                    // BubbleEvent. Every other pressed item goes to the explicit handler.
                    switch (pVal.ItemUID)
                    {
                        case BUTTON_CLOSE: BubbleEvent = BUTTON_CLOSE_PRESSED_EVENT_BEFORE(pVal); break;
                        case BUTTON_CHOOSE: BubbleEvent = BUTTON_CHOOSE_PRESSED_EVENT_BEFORE(pVal); break;
                        default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;
                    }
                }
                else
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
            catch (Exception ex) { this.HandleException("Error in handle item event before", ex); }
        }

        /// <summary>
        /// Handle form's After Item Event
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // Presses go through the same button split as the before-events. Form close gets
                // cleanup, and everything else, including Find key presses, goes to the explicit
                // handler.
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_CLOSE: BubbleEvent = BUTTON_CLOSE_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_CHOOSE: BubbleEvent = BUTTON_CHOOSE_PRESSED_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;

                    // OnFormClose runs before Release, so any COM field it might use is still set.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        {
                            this.OnFormClose();
                            this.Release();
                            BubbleEvent = true;
                        }
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex) { this.HandleException("Error in handle item event after", ex); }
        }

        #endregion // Public Methods

        /// <summary>
        /// Method mtdPopulateControls
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_ListUsers controls.");
            SAPbobsCOM.Recordset rset = null;

            try
            {
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                // Releases the recordset only if one was assigned.
                if (rset != null)
                    Marshal.ReleaseComObject(rset);
            }
        }

        /// <summary>
        /// Set Form Mode and matching Form behaviour
        /// </summary>
        /// <param name="Mode"></param>
        internal void SetFormMode(FormMode Mode)
        {
            log.Debug("SetFormMode");
            // Mode is stored before the query loads because LoadQuery reads it to choose the
            // linked object.
            this.Mode = Mode;

            // Each mode sets the title, fetches a stored query by category and name through
            // QueryHelper, and loads it.
            switch (Mode)
            {
                case FormMode.EmployeeUsers:
                    RunEmployeeUsers();
                    break;
                case FormMode.BPUsers:
                    RunBPUsers();
                    break;
            }
        }

        /// <summary>
        /// The two kinds of list this form can show.
        /// </summary>
        internal enum FormMode
        {
            EmployeeUsers,
            BPUsers
        }

        /// <summary>
        /// Display and Launch functions for Employee Users
        /// </summary>
        private void RunEmployeeUsers()
        {
            log.Debug("RunEmployeeUsers");
            this.SboForm.Title = "List Employees";
            // The returned text may contain the [%SearchString%] placeholder, which FormQuery
            // fills on each read.
            this.FormQuery = melriNex.Helpers.QueryHelper.GetQuery("B1WebAPI_QueryPortal",
                                    "Employee Users List", this.SBO_Company);
            LoadQuery();
        }

        /// <summary>
        /// Display and Launch functions for BP Users
        /// </summary>
        private void RunBPUsers()
        {
            log.Debug("RunBPUsers");
            this.SboForm.Title = "List Business Partners";
            this.FormQuery = melriNex.Helpers.QueryHelper.GetQuery("B1WebAPI_QueryPortal",
                                    "BP Users List", this.SBO_Company);
            LoadQuery();
        }

        /// <summary>
        /// Load user defined query in to UDT
        /// </summary>
        private void LoadQuery()
        {
            // An empty query leaves the data table and the matrix as they were.
            if (!string.IsNullOrEmpty(this.FormQuery))
            {
                // Everything is rebuilt: the data table's rows and columns, then every matrix
                // column except the first, all under a frozen form.
                try 
                {
                    // Stop redrawing until load has complete
                    this.SboForm.Freeze(true);

                    // Clear datatable
                    this.dQueryDS.Clear();

                    // Remove all columns
                    while (this.dQueryDS.Columns.Count > 0)
                        this.dQueryDS.Columns.Remove(this.dQueryDS.Columns.Count - 1);

                    // Clear Matrix
                    this.mQuery.Clear();
                    // Stops at one column, so the matrix's first column survives each rebuild.
                    while (this.mQuery.Columns.Count > 1)
                        this.mQuery.Columns.Remove(this.mQuery.Columns.Count - 1);

                    // Running the query defines the data table's columns, which drive the loop
                    // below.
                    this.dQueryDS.ExecuteQuery(this.FormQuery);
                    // Added after the kept first column and before any result column.
                    mQuery.Columns.Add("RowCount", SAPbouiCOM.BoFormItemTypes.it_EDIT);
                    //Add columns
                    for (int i = 1; i <= this.dQueryDS.Columns.Count; i++)
                    {
                        // i counts from 1 for the first-column test, while data table columns are
                        // indexed from 0, hence i - 1.
                        string ColumnName = this.dQueryDS.Columns.Item(i - 1).Name;

                        ContainsEmpID = ContainsEmpID || ColumnName == EMPID_UID;
                        ContainsCardCode = ContainsCardCode || ColumnName == CARD_CODE;
                        ContainsContactID = ContainsContactID || ColumnName == CONTACT_ID;

                        SAPbouiCOM.Column col;
                        // The first result column becomes a linked button that links to a business
                        // partner or employee record, depending on Mode. Every other column is
                        // plain edit text.
                        if (i == 1)
                        {
                            col = this.mQuery.Columns.Add(ColumnName, SAPbouiCOM.BoFormItemTypes.it_LINKED_BUTTON);
                            // Set Linked object
                            switch (Mode)
                            {
                                case FormMode.BPUsers:
                                    ((SAPbouiCOM.LinkedButton)col.ExtendedObject).LinkedObject = SAPbouiCOM.BoLinkedObject.lf_BusinessPartner;
                                    break;
                                case FormMode.EmployeeUsers:
                                    ((SAPbouiCOM.LinkedButton)col.ExtendedObject).LinkedObject = SAPbouiCOM.BoLinkedObject.lf_EmployeeInfo;
                                    break;
                            }
                        }
                        else
                        {
                            col = this.mQuery.Columns.Add(ColumnName, SAPbouiCOM.BoFormItemTypes.it_EDIT);
                        }
                        // Bind column to Data source
                        col.DataBind.Bind(this.dQueryDS.UniqueID, ColumnName);
                        // Column UID, binding alias and caption all equal the result column name.
                        // For example, a result column CardCode yields matrix column CardCode
                        // bound to QueryDS.CardCode.
                        col.TitleObject.Caption = ColumnName;
                        // 80 is only a starting width. AutoResizeColumns resizes the columns once
                        // the data is loaded.
                        col.Width = 80;
                        col.TitleObject.Sortable = true;
                    }

                    // Load Matrix with data
                    this.mQuery.LoadFromDataSource();
                    this.mQuery.AutoResizeColumns();
                }
                catch (Exception ex)
                {
                    // Errors go to dorneNoMenuOption.HandleException, not to this class's own
                    // HandleException. The finally block still unfreezes the form.
                    dorneNoMenuOption.HandleException("Unable to load query", ex);
                }
                finally
                {
                    // Restart redraw
                    this.SboForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Reruns the query. Called each time the user changes the value in 'Find'
        /// </summary>
        private void ReRunQuery()
        {
            log.Debug("ReRunQuery");
            try
            {
                // Stop redrawing until load has complete
                this.SboForm.Freeze(true);

                // The columns from LoadQuery are kept and only the rows are fetched again with the
                // new Find text, so the query must return the same column names each time.
                this.dQueryDS.ExecuteQuery(this.FormQuery);
                this.mQuery.LoadFromDataSource();
                this.mQuery.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Unable to refresh query", ex);
            }
            finally
            {
                // Restart redraw
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Select a user and take appropriate action
        /// </summary>
        private void SelectUser()
        {
            log.Debug("SelectUser");
            List<int> Rows = new List<int>();
            // Matrix rows are numbered from 1.
            for (int i = 1; i <= this.mQuery.RowCount; i++)
            {
                if (this.mQuery.IsRowSelected(i)) Rows.Add(i);
            }
            // No selected row and several selected rows both give the same message.
            if (Rows.Count != 1)
            {
                dorneNoMenuOption.ShowMessage("You must select 1 User");
            }
            else
            {
                // Returns quietly unless the results had EmpID, or had both CardCode and
                // CntctCode.
                if (!ContainsEmpID && ( !ContainsCardCode || !ContainsContactID))
                    return;
                EditText et = null;
                try
                {
                    int EmpID = 0; string CardCode = string.Empty; string CntctCode = string.Empty; int ContactID = 0;
                    switch (Mode)
                    {
                        case FormMode.EmployeeUsers:
                            // Reads the cell through its column UID, which LoadQuery set to the
                            // result column name. The value must parse as an integer: "12" passes,
                            // but "" or "A1" stops here.
                            string EmpValue = ((EditText)this.mQuery.Columns.Item(EMPID_UID).Cells.Item(Rows[0]).Specific).Value;
                            if (!int.TryParse(EmpValue, out EmpID))
                            {
                                dorneNoMenuOption.HandleException(string.Format("EmpID: {0} does not appear to be valid!", EmpValue), null);
                                return;
                            }
                            break;
                        case FormMode.BPUsers:
                            CardCode = ((EditText)this.mQuery.Columns.Item(CARD_CODE).Cells.Item(Rows[0]).Specific).Value;
                            CntctCode = ((EditText)this.mQuery.Columns.Item(CONTACT_ID).Cells.Item(Rows[0]).Specific).Value;
                            // CardCode only has to be non-empty.
                            if (string.IsNullOrEmpty(CardCode))
                            {
                                dorneNoMenuOption.HandleException(string.Format("CardCode: {0} does not appear to be valid!", CardCode), null);
                                return;
                            }
                            // CntctCode must be non-empty and parse as an integer, which becomes
                            // ContactID.
                            if (string.IsNullOrEmpty(CntctCode) || !int.TryParse(CntctCode, out ContactID))
                            {
                                dorneNoMenuOption.HandleException(string.Format("ContactID: {0} does not appear to be valid!", CntctCode), null);
                                return;
                            }
                            break;
                    }

                    // SetType runs before InitializeObject, and SetEmployee or SetContact runs
                    // after it. An empty string is passed as the form UID.
                    welnoTra_WebUserBP WebUser = new welnoTra_WebUserBP();
                    if (Mode == FormMode.EmployeeUsers) WebUser.SetType("Employee");
                    else if (Mode == FormMode.BPUsers) WebUser.SetType("Contact");
                    WebUser.InitializeObject(this.m_ParentAddon, string.Empty);
                    if (Mode == FormMode.EmployeeUsers) WebUser.SetEmployee("Web User for Employee", EmpID);
                    else if (Mode == FormMode.BPUsers) WebUser.SetContact("BP User for Employee", CardCode, ContactID);
                }
                catch (Exception ex)
                {
                    dorneNoMenuOption.HandleException("Unable to launch Web User screen", ex);
                }
                finally
                {
                    if (et != null) { Marshal.ReleaseComObject(et); et = null; }
                }
            }
        }
        #region Explicit Event Handlers

        /// <summary>
        /// Every other before-event is let through unchanged.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Each key-down after-event on Find reruns the whole query with the box's current
            // value. Other items and events do nothing here.
            if (pVal.ItemUID == EDITTEXT_FIND
                && pVal.EventType == BoEventTypes.et_KEY_DOWN)
                ReRunQuery();

            BubbleEvent = true;
        }

        /// <summary>
        /// The before-press handlers only log and allow the press.
        /// </summary>
        public bool BUTTON_CLOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CLOSE_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_CLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CLOSE_PRESSED_EVENT_AFTER");
            // The close happens only after the press, once the before-event has let it through.
            CloseForm();
            return true;
        }

        public bool BUTTON_CHOOSE_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CHOOSE_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_CHOOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CHOOSE_PRESSED_EVENT_AFTER");
            // Choose acts after the press: SelectUser reads the selected row and opens the
            // web-user form.
            SelectUser();
            return true;
        }

        /// <summary>
        /// Called on form close, just before Release. It does nothing here.
        /// </summary>
        private void OnFormClose()
        {
        }

        #endregion // Explicit Event Handlers

        #endregion // Methods
    }
}
