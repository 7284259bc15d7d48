/*
 * Lists pre-authorisation records from a resource query in a paged, sortable grid and lets the
 * user mark records so an update query changes their processing status. InitializeObject registers
 * the form and calls LoadScreen, which binds data sources and items and then calls
 * PopulateControls to set the default sort and status and load page one. Filter, search, sort and
 * paging actions all end in LoadDataToGrid, which builds SQL through ProcessQuery and GetFilters
 * and refills the DTPreAuth table. Paging and sort state are shared through private properties.
 * Closing the form releases its COM references.
 */
using SAPbouiCOM;
using SAPbobsCOM;
using System;
using System.Data;
using System.Reflection;
using log4net;
using melriNex.Helpers;
using melriNex.Utils;
using melreTro;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;

namespace melriNex.Forms
{
    public class ZEDS_PreAuthSummary : v33ParentSboForm
    {
        /// <summary>
        /// Unique form type identifier for this screen.
        /// </summary>
        public const string FORM_ID = "ZEDS_PreAuthPay";

        /// <summary>
        /// SAP B1 Data tables
        /// </summary>
        private const string DATATABLE_DTPREAUTH = "DTPreAuth";
        /// <summary>
        /// Column read from the first query record to get the row count across all pages; it is
        /// never written to the data table.
        /// </summary>
        private const string DATACOLUMN_DT_DTPREAUTH_TOTALROWS = "TotalRows";
        private const string DATACOLUMN_DTPREAUTH_SELECT = "Select";
        private const string DATACOLUMN_DTPREAUTH_TIMESTAMP = "Timestamp";
        private const string DATACOLUMN_DTPREAUTH_AUTHREF = "AuthRef";
        private const string DATACOLUMN_DTPREAUTH_ORDERNUM = "OrderNum";
        private const string DATACOLUMN_DTPREAUTH_CARDCODE = "CardCode";
        private const string DATACOLUMN_DTPREAUTH_BPNAME = "BPName";
        private const string DATACOLUMN_DTPREAUTH_PORTALUSR = "PortalUsr";
        private const string DATACOLUMN_DTPREAUTH_CARDTYPE = "CardType";
        private const string DATACOLUMN_DTPREAUTH_AUTHAMT = "AuthAmt";
        private const string DATACOLUMN_DTPREAUTH_CURRENCY = "Currency";
        private const string DATACOLUMN_DTPREAUTH_GATEWAY = "Gateway";
        private const string DATACOLUMN_DTPREAUTH_GATESTATS = "GateStats";
        private const string DATACOLUMN_DTPREAUTH_GATEMESS = "GateMess";
        private const string DATACOLUMN_DTPREAUTH_B1PAYSTAT = "B1PayStat";

        /// <summary>
        /// SAP B1 UserDatasource
        /// </summary>
        private const string USERDATASOURCE_UDSTATUS = "UDStatus";
        private const string USERDATASOURCE_UDSTART = "UDStart";
        private const string USERDATASOURCE_UDEND = "UDEnd";
        private const string USERDATASOURCE_UDSEARCH = "UDSearch";
        private const string USERDATASOURCE_UDSELECTALL = "UDSelAll";

        /// <summary>
        /// SAP B1 item Names
        /// </summary>
        private const string GRID_GRPREAUTH = "grPreAuth";
        private const string STATICTEXT_LBLFLTRES = "lblFltRes";
        private const string STATICTEXT_LBLSTATUS = "lblStatus";
        private const string STATICTEXT_LBLSTART = "lblStart";
        private const string STATICTEXT_LBLEND = "lblEnd";
        private const string COMBOBOX_CMBSTATUS = "cmbStatus";
        private const string STATICTEXT_LBLSEARCH = "lblSearch";
        private const string EDITTEXT_TXTSTART = "txtStart";
        private const string EDITTEXT_TXTEND = "txtEnd";
        private const string EDITTEXT_TXTSEARCH = "txtSearch";
        private const string BUTTON_BTNPROCES = "btnProces";
        private const string BUTTON_BTNCLOSE = "btnClose";
        private const string STATICTEXT_LBPAGING = "lbPaging";
        private const string BUTTON_BTNNEXT = "btnNext";
        private const string BUTTON_BTNPREV = "btnPrev";

        /// <summary>
        /// Status value that is the default combo selection, and the only status under which
        /// ProcessFilters enables the Process button.
        /// </summary>
        private const string PENDING_PROCESSING = "Pending";
        private const string DATACOLUMN_DTPREAUTH_CODE = "Code";
        private const string DATACOLUMN_DTPREAUTH_NAME = "Name";
        /// <summary>
        /// Status value meaning no status filter; ProcessStatusFilter adds no condition for it.
        /// </summary>
        private const string SHOW_ALL = "Show All";

        /// <summary>
        /// HANA paging template: {1} is the page size and {2} the offset, so for page 2 it yields
        /// "... limit 26 offset 26".
        /// </summary>
        private const string PAGING_HANA = "{0} limit {1} offset {2}";
        /// <summary>
        /// SQL Server paging template, whose argument order is the reverse of PAGING_HANA: {1} is
        /// the offset and {2} the page size. It needs the ORDER BY that ProcessQuery appends first.
        /// </summary>
        private const string PAGING_SQL = "{0} OFFSET {1} ROWS FETCH NEXT {2} ROWS ONLY";
        /// <summary>
        /// The column name is wrapped in double quotes, so the value in SortColumn must match a
        /// result column name exactly.
        /// </summary>
        private const string ORDER_BY = " ORDER BY \"{0}\" {1}";

        private const string BUTTON_BTNAPPLYFILTER = "btAppFltr";
        private const string BUTTON_BTNSEARCH = "btSearch";
        private const string CHECKBOX_CHECKALL = "chkAll";
        private const string BUTTON_BTCLEAR_FILTER = "btClearFl";

        private const string SORT_ASC = "ASC";
        private const string SORT_DESC = "DESC";

        /// <summary>
        /// One logger shared by all instances of this form class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SAPbouiCOM.DataTable dDTPreAuth;
        private SAPbouiCOM.UserDataSource uUDStatus;
        private SAPbouiCOM.UserDataSource uUDStart;
        private SAPbouiCOM.UserDataSource uUDEnd;
        private SAPbouiCOM.UserDataSource uUDSearch;
        private SAPbouiCOM.UserDataSource uUDSelectAll;

        private SAPbouiCOM.Item itmgrPreAuth;
        private SAPbouiCOM.Grid ggrPreAuth;

        private SAPbouiCOM.Item itmlblFltRes;
        private SAPbouiCOM.StaticText slblFltRes;

        private SAPbouiCOM.Item itmlblStatus;
        private SAPbouiCOM.StaticText slblStatus;

        private SAPbouiCOM.Item itmlblStart;
        private SAPbouiCOM.StaticText slblStart;

        private SAPbouiCOM.Item itmlblEnd;
        private SAPbouiCOM.StaticText slblEnd;

        private SAPbouiCOM.Item itmcmbStatus;
        private SAPbouiCOM.ComboBox ccmbStatus;

        private SAPbouiCOM.Item itmlblSearch;
        private SAPbouiCOM.StaticText slblSearch;

        private SAPbouiCOM.Item itmtxtStart;
        private SAPbouiCOM.EditText etxtStart;

        private SAPbouiCOM.Item itmtxtEnd;
        private SAPbouiCOM.EditText etxtEnd;

        private SAPbouiCOM.Item itmtxtSearch;
        private SAPbouiCOM.EditText etxtSearch;

        private SAPbouiCOM.Item itmbtnProces;
        private SAPbouiCOM.Button bbtnProces;

        private SAPbouiCOM.Item itmbtnClose;
        private SAPbouiCOM.Button bbtnClose;

        private SAPbouiCOM.Item itmbtnNext;
        private SAPbouiCOM.Button bbtnNext;

        private SAPbouiCOM.Item itmbtnPrev;
        private SAPbouiCOM.Button bbtnPrev;

        private SAPbouiCOM.Item itmlbPaging;
        private SAPbouiCOM.StaticText slbPaging;

        private SAPbouiCOM.Item itmbtnApplyFilter;
        private SAPbouiCOM.Button bbtnApplyFilter;

        private SAPbouiCOM.Item itmbtnSearch;
        private SAPbouiCOM.Button bbtnSearch;

        private SAPbouiCOM.Item itmchkAll;
        private SAPbouiCOM.CheckBox cchkAll;

        private SAPbouiCOM.Item itmbtnClearFilter;
        private SAPbouiCOM.Button bbtnClearFilter;

        /// <summary>
        /// Page size; ResetPaging sets it to 26.
        /// </summary>
        private int Fetch { get; set; }
        /// <summary>
        /// Number of rows skipped before the current page, always CurrentPage minus one times Fetch
        /// while only PrevPage, NextPage and ResetPaging change it.
        /// </summary>
        private int OffSet { get; set; }
        /// <summary>
        /// Page count computed by LoadDataToGrid from TotalRows; NextPage uses it as the upper
        /// bound.
        /// </summary>
        private int TotalPages { get; set; }
        /// <summary>
        /// One-based page number shown in the paging caption.
        /// </summary>
        private int CurrentPage { get; set; }
        private string PagingQuery { get; set; }
        /// <summary>
        /// Picks between the HANA and SQL Server SQL dialects in ProcessQuery and
        /// ProcessDateFilter.
        /// </summary>
        private bool IsHana { get { return SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB; } }
        /// <summary>
        /// Either SORT_ASC or SORT_DESC; GRID_DOUBLE_CLICK flips it on each header double-click.
        /// </summary>
        private string SortDirection { get; set; }
        private string SortColumn { get; set; }


        public ZEDS_PreAuthSummary()
        {
        }

        /// <summary>
        /// Initialises the form and registers it with the parent add-on
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            // Sets the layout file name and then calls the base initialisation; SboForm is used
            // only after that call.
            log.Debug("Initialise ZEDS_PreAuthSummary Form.");
            // ReSharper disable once InconsistentNaming
            this.FormXMLFile = "ZEDS_PreAuthSummary";

            base.InitializeObject(ParentAddOn, enSboFormTypes.enNonSystem, FormUID);

            // The assembly full name is cut at its first comma to leave only the simple name,
            // which joins the form's UniqueID with a semicolon to form the key under which the
            // form is registered with the parent add-on.
            string AddOnName = this.GetType().Assembly.FullName;
            AddOnName = AddOnName.Remove(AddOnName.IndexOf(','));
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + AddOnName, this);

            // LoadScreen must run after the base call, because it reads SboForm's data sources and
            // items.
            LoadScreen();
        }

        /// <summary>
        /// Binds each data table, user data source and item to its field by UID; every later method
        /// relies on these fields, so this must finish before PopulateControls loads data.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_PreAuthSummary screen items.");

            dDTPreAuth = SboForm.DataSources.DataTables.Item(DATATABLE_DTPREAUTH);

            uUDStatus = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDSTATUS);
            uUDStart = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDSTART);
            uUDEnd = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDEND);
            uUDSearch = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDSEARCH);
            uUDSelectAll = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDSELECTALL);

            itmgrPreAuth = SboForm.Items.Item(GRID_GRPREAUTH); ggrPreAuth = ((Grid)(itmgrPreAuth.Specific));

            itmlblFltRes = SboForm.Items.Item(STATICTEXT_LBLFLTRES); slblFltRes = ((StaticText)(itmlblFltRes.Specific));

            itmlblStatus = SboForm.Items.Item(STATICTEXT_LBLSTATUS); slblStatus = ((StaticText)(itmlblStatus.Specific));

            itmlblStart = SboForm.Items.Item(STATICTEXT_LBLSTART); slblStart = ((StaticText)(itmlblStart.Specific));

            itmlblEnd = SboForm.Items.Item(STATICTEXT_LBLEND); slblEnd = ((StaticText)(itmlblEnd.Specific));

            itmcmbStatus = SboForm.Items.Item(COMBOBOX_CMBSTATUS); ccmbStatus = ((ComboBox)(itmcmbStatus.Specific));

            itmlblSearch = SboForm.Items.Item(STATICTEXT_LBLSEARCH); slblSearch = ((StaticText)(itmlblSearch.Specific));

            itmtxtStart = SboForm.Items.Item(EDITTEXT_TXTSTART); etxtStart = ((EditText)(itmtxtStart.Specific));

            itmtxtEnd = SboForm.Items.Item(EDITTEXT_TXTEND); etxtEnd = ((EditText)(itmtxtEnd.Specific));

            itmtxtSearch = SboForm.Items.Item(EDITTEXT_TXTSEARCH); etxtSearch = ((EditText)(itmtxtSearch.Specific));

            itmbtnProces = SboForm.Items.Item(BUTTON_BTNPROCES); bbtnProces = ((Button)(itmbtnProces.Specific));

            itmbtnClose = SboForm.Items.Item(BUTTON_BTNCLOSE); bbtnClose = ((Button)(itmbtnClose.Specific));

            itmbtnNext = SboForm.Items.Item(BUTTON_BTNNEXT); bbtnNext = ((Button)(itmbtnNext.Specific));

            itmbtnPrev = SboForm.Items.Item(BUTTON_BTNPREV); bbtnPrev = ((Button)(itmbtnPrev.Specific));

            itmlbPaging = SboForm.Items.Item(STATICTEXT_LBPAGING); slbPaging = ((StaticText)(itmlbPaging.Specific));

            itmbtnApplyFilter = SboForm.Items.Item(BUTTON_BTNAPPLYFILTER); bbtnApplyFilter = ((Button)(itmbtnApplyFilter.Specific));

            itmbtnSearch = SboForm.Items.Item(BUTTON_BTNSEARCH); bbtnSearch = ((Button)(itmbtnSearch.Specific));

            itmchkAll = SboForm.Items.Item(CHECKBOX_CHECKALL); cchkAll = ((CheckBox)(itmchkAll.Specific));

            itmbtnClearFilter = SboForm.Items.Item(BUTTON_BTCLEAR_FILTER); bbtnClearFilter = ((Button)(itmbtnClearFilter.Specific));

            PopulateControls();
        }

        /// <summary>
        /// Uses reflection over this class's non-public instance fields and releases every non-null
        /// field whose type comes from SAPbouiCOM, then nulls it. After this runs those fields are
        /// null, so no handler may use them. An exception ends the loop; it is logged and the
        /// remaining fields keep their references.
        /// </summary>
        private void Release()
        {
            try
            {
                System.Reflection.FieldInfo[] fields = this.GetType().GetFields(
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                foreach (System.Reflection.FieldInfo field in fields)
                {
                    if (field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object value = field.GetValue(this);
                        if (value == null)
                        {
                            continue;
                        }
                        // Releases the COM wrapper so the UI object is not held until garbage
                        // collection.
                        Marshal.ReleaseComObject(field.GetValue(this));
                        field.SetValue(this, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // The local string hides the static logger, so the logger is reached through the
                // class name below.
                string log = string.Format("Release COM objects: {0}", ex.Message.ToString());
                ZEDS_PreAuthSummary.log.Error(log, ex);
            }
        }

        /// <summary>
        /// Raises and logs error messages including the trace
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, Exception ex)
        {
            // The full exception is logged, wrapped with the message as its outer text, before the
            // user-facing text is built.
            log.Error(new Exception(Message, ex));

            StringBuilder errorMsg = new StringBuilder();
            errorMsg.Append(Message);
            if (ex != null)
                errorMsg.Append(": ");
            // Adds each message down the InnerException chain. For the message "Error loading
            // grid" with an exception "A" whose inner exception is "B", the text is "Error loading
            // grid: A; B; ".
            while (ex != null)
            {
                errorMsg.Append(ex.Message);
                errorMsg.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar briefly and to a modal box with one Ok button.
            SBO_Application.StatusBar.SetText(errorMsg.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(errorMsg.ToString(), 1, "&Ok", "", "");
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // noop
        }

        /// <summary>
        /// Routes after-events to per-item handlers by event type and item UID; each handler
        /// returns true, so BubbleEvent stays true. Any exception from a handler, including grid
        /// loads and updates, is caught here and shown through HandleException.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBSTATUS:
                                BubbleEvent = COMBOBOX_CMBSTATUS_COMBO_SELECT_AFTER(pVal);
                                break;
                        }
                        break;
                    case SAPbouiCOM.BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_CHECKALL:
                                BubbleEvent = CHECK_ALL_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_DOUBLE_CLICK:
                        // Row -1 is the column header row, so only a header double-click on a
                        // named column, and not the row-header column, starts a sort.
                        if (pVal.ItemUID == GRID_GRPREAUTH && pVal.Row == -1 && pVal.ColUID != "RowsHeader" && !string.IsNullOrEmpty(pVal.ColUID))
                        {
                            BubbleEvent = GRID_DOUBLE_CLICK(pVal);
                        }
                        break;

                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCLEAR_FILTER:
                                BubbleEvent = BUTTON_BTCLEARFILTER_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNPROCES:
                                BubbleEvent = BUTTON_BTNPROCES_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNCLOSE:
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNNEXT:
                                BubbleEvent = BUTTON_BTNNEXT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNPREV:
                                BubbleEvent = BUTTON_BTNPREV_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNAPPLYFILTER:
                                BubbleEvent = BUTTON_BTNAPPLYFILTER_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTNSEARCH:
                                BubbleEvent = BUTTON_BTNSEARCH_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case BoEventTypes.et_FORM_CLOSE:

                        // OnFormClose runs before Release because Release nulls the COM fields.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    case BoEventTypes.et_KEY_DOWN:
                        break;
                    case BoEventTypes.et_GOT_FOCUS:
                        break;
                    case BoEventTypes.et_LOST_FOCUS:
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }

        }

        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");
            this.CloseForm();
            return true;
        }

        public bool BUTTON_BTNNEXT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNNEXT_PRESSED_EVENT_AFTER");
            NextPage();
            return true;
        }
        public bool BUTTON_BTNPREV_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNPREV_PRESSED_EVENT_AFTER");
            PrevPage();
            return true;
        }
        public bool BUTTON_BTNAPPLYFILTER_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNPAPPLYFILTER_PRESSED_EVENT_AFTER");
            ApplyFilter();
            return true;
        }
        public bool BUTTON_BTNSEARCH_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNSEARCH_PRESSED_EVENT_AFTER");
            Search();
            return true;
        }

        /// <summary>
        /// Writes "Y" to every row's Select column when the checkbox reads unchecked at the time
        /// this handler runs, and "N" otherwise. It changes only the rows of the page now loaded.
        /// </summary>
        public bool CHECK_ALL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECK_ALL_PRESSED_EVENT_AFTER");
            var chkAll = ((SAPbouiCOM.CheckBox)this.SboForm.Items.Item(CHECKBOX_CHECKALL).Specific);
            // Freezing stops the grid redrawing once per row while the loop writes every row.
            SboForm.Freeze(true);
            for (var i = 0; i <= dDTPreAuth.Rows.Count - 1; i++)
            {
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_SELECT, i, !chkAll.Checked ? "Y" : "N");
            }

            SboForm.Freeze(false);
            return true;
        }

        /// <summary>
        /// Method triggered when the combo_select event occurs for the status combo box.
        /// </summary>
        /// <param name="pVal">The eventargs member passed to the post action event handler</param>
        /// <returns>True</returns>
        /// <remarks></remarks>
        public bool COMBOBOX_CMBSTATUS_COMBO_SELECT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNPROCES_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Custom sorting columns.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool GRID_DOUBLE_CLICK(SAPbouiCOM.ItemEvent pVal)
        {
            // Takes the double-clicked column as sort column and flips the direction, then reloads
            // from page one through ApplyFilter.
            log.Debug("GRID_PREAUTH_SORT");

            SortColumn = pVal.ColUID;
            // The direction flips even when the column changes. The first sort default is DESC, so
            // the first header double-click on any column sorts it ascending.
            SortDirection = SortDirection == SORT_ASC ? SORT_DESC : SORT_ASC;
            ApplyFilter();

            return true;
        }

        /// <summary>
        /// Method triggered when the pressed event occurs for the Clear filter button. Reloads the grid
        /// with all filter data cleared.
        /// </summary>
        /// <param name="pVal">The eventargs that were passed in for the Item_event method</param>
        /// <returns>True</returns>
        /// <remarks></remarks>
        public bool BUTTON_BTCLEARFILTER_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCLEARFILTER_PRESSED_EVENT_AFTER");
            ClearFilter();
            return true;
        }

        /// <summary>
        /// This will loop through each row in the grid and check the row Select column for selected
        /// records. Any selected records are passed to the processing status update so the queue processor
        /// can pick them up.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_BTNPROCES_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNPROCES_PRESSED_EVENT_AFTER");
            ProcessSelections();
            return true;
        }

        /// <summary>
        /// Load the pre-auth data to the grid
        /// </summary>
        private void PopulateControls()
        {
            // Sets the default sort of newest Timestamp first, page one, and the Pending status,
            // then loads the grid through ApplyFilter.
            log.Debug("Populating ZEDS_PreAuthSummary controls.");

            SortDirection = SORT_DESC;
            SortColumn = DATACOLUMN_DTPREAUTH_TIMESTAMP;

            ResetPaging();

            PagingQuery = string.Empty;
            ccmbStatus.Select(PENDING_PROCESSING, BoSearchKey.psk_Index);

            ApplyFilter();
        }

        /// <summary>
        /// Core method for loading pre auth items. Calls ProcessQuery to get the query based on filters and paging. 
        /// Output is executed and the recordset is processed by ProcessGridColumns.
        /// </summary>
        private void LoadDataToGrid()
        {
            // Clears the data table, runs the built query and copies each valid record into it,
            // then updates the page count, caption and navigation buttons. The freeze is undone in
            // finally whether or not the load fails.
            SboForm.Freeze(true);

            try
            {
                using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                {
                    DataUtils.ClearDatatable(dDTPreAuth);

                    string query = ProcessQuery();
                    Recordset rs = reader.GetRecordSet(query);

                    if (rs.RecordCount > 0)
                    {
                        //update paging info
                        int iTotalRows = (int)rs.Fields.Item(DATACOLUMN_DT_DTPREAUTH_TOTALROWS).Value;
                        // Ceiling division of the total by the page size: 60 rows with Fetch 26
                        // give 60 / 26 = 2 with remainder 8, so TotalPages becomes 3.
                        TotalPages = iTotalRows / Fetch;

                        int remainder = iTotalRows % Fetch;
                        if (remainder > 0)
                        {
                            TotalPages += 1;
                        }

                        // A rejected record does not advance iRowAt, so the next valid record
                        // takes the same index and the data table keeps no gaps.
                        bool anyInvalidRecords = false;
                        int iRowAt = 0;
                        while (!rs.EoF)
                        {
                            if (!ProcessGridColumns(rs, iRowAt))
                            {
                                anyInvalidRecords = true;
                            }
                            else
                            {
                                iRowAt++;
                            }

                            rs.MoveNext();
                        }

                        if (anyInvalidRecords)
                        {
                            SBO_Application.SetStatusBarMessage("Found invalid data in Pre-auth results. Invalid records have been removed which may affect paging results.", BoMessageTime.bmt_Short, true);
                        }

                        // The count shown is the query's total, which still includes any records
                        // that were rejected.
                        slbPaging.Caption = string.Format("Found: {0} items. Page {1} of {2}", iTotalRows, CurrentPage, TotalPages);

                        // Prev is off on page one, and Next is off on the last page; with 3 pages,
                        // page 3 disables Next.
                        itmbtnPrev.Enabled = (CurrentPage == 1) ? false : true;
                        itmbtnNext.Enabled = (CurrentPage < TotalPages) ? true : false;
                    }
                    else
                    {
                        // With no records both navigation buttons and the Process button are
                        // disabled. Only ProcessFilters enables Process again.
                        slbPaging.Caption = "No items returned";
                        itmbtnPrev.Enabled = false;
                        itmbtnNext.Enabled = false;
                        itmbtnProces.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading grid", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Fill the grid row with the current recordset data. Records without a valid timestamp,
        /// card code or BP name are skipped.
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="iRowAt"></param>
        /// <returns>bool</returns>
        private bool ProcessGridColumns(Recordset rs, int iRowAt)
        {
            // Adds one row and fills it from the current record only when Timestamp parses as a
            // date and CardCode and BPName are non-empty; it returns false without adding a row
            // otherwise. Every new row starts with Select set to "N".
            DateTime dt;
            //Protect against grids with null timestamps. (i.e. records that could not be formatted to date)
            if (DateTime.TryParse(rs.Fields.Item(DATACOLUMN_DTPREAUTH_TIMESTAMP).Value.ToString(), out dt) && !string.IsNullOrEmpty(rs.Fields.Item(DATACOLUMN_DTPREAUTH_CARDCODE).Value.ToString()) && !string.IsNullOrEmpty(rs.Fields.Item(DATACOLUMN_DTPREAUTH_BPNAME).Value.ToString()))
            {
                // Rows.Add comes first so that index iRowAt exists before the SetValue calls
                // below.
                dDTPreAuth.Rows.Add(1);
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_CODE, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_CODE).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_NAME, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_NAME).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_SELECT, iRowAt, "N");
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_TIMESTAMP, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_TIMESTAMP).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_AUTHREF, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_AUTHREF).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_ORDERNUM, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_ORDERNUM).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_CARDCODE, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_CARDCODE).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_BPNAME, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_BPNAME).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_PORTALUSR, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_PORTALUSR).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_CARDTYPE, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_CARDTYPE).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_AUTHAMT, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_AUTHAMT).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_CURRENCY, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_CURRENCY).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_GATEWAY, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_GATEWAY).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_GATESTATS, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_GATESTATS).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_GATEMESS, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_GATEMESS).Value.ToString());
                dDTPreAuth.SetValue(DATACOLUMN_DTPREAUTH_B1PAYSTAT, iRowAt, rs.Fields.Item(DATACOLUMN_DTPREAUTH_B1PAYSTAT).Value.ToString());
                return true; //Valid Data
            }
            else
            {
                return false;// No Timestamp or cardcode or card name so this is will cause an exception on the grid.
            }

        }

        /// <summary>
        /// Dynamically build the query based on updated filter values.
        /// </summary>
        /// <returns></returns>
        private string ProcessQuery()
        {
            // Builds the statement in three steps: the WHERE text from GetFilters is put into the
            // resource query's {0} placeholder, the ORDER BY is appended, and the vendor paging
            // clause wraps the result.
            string sortOrder = string.Format(ORDER_BY, SortColumn, SortDirection);

            string query = QueryHelper.GetGenericResourceQuery("ZEDS_PreAuthSummary_LoadPreAuthSummaryData");
            query = String.Format(query, string.Format("{0}", GetFilters()));

            query = string.Format(query + sortOrder); //This has to be done after the query has been queried for the total rows count

            // On HANA with default paging this gives "<query> limit 26 offset 0"; on SQL Server it
            // gives "<query> OFFSET 0 ROWS FETCH NEXT 26 ROWS ONLY".
            query = IsHana ? string.Format(PAGING_HANA, query, Fetch, OffSet) : string.Format(PAGING_SQL, query, OffSet, Fetch); //Paging requires different syntax based on DB vendor.

            return query;
        }

        /// <summary>
        /// The sql WHERE clause is dynamically generated based on user modified filters
        /// </summary>
        /// <returns></returns>
        private string GetFilters()
        {
            // Returns either an empty string or " WHERE " followed by the conditions joined with
            // AND. Without search text, status and date conditions apply; with search text, only
            // the AuthRef prefix condition applies.
            List<string> filterList = new List<string>();

            if (string.IsNullOrEmpty(uUDSearch.Value))
            {
                ProcessStatusFilter(filterList);
                ProcessDateFilter(filterList);
            }
            else
            {
                // Search text overrides the other filters, so the status and date sources are
                // cleared here to keep the controls showing what the query uses.
                uUDStatus.Value = SHOW_ALL;
                uUDEnd.Value = string.Empty;
                uUDStart.Value = string.Empty;

                if (!string.IsNullOrEmpty(uUDSearch.Value))
                {
                    // Prefix match on U_AuthRef with single quotes doubled, so a search for ab'c
                    // becomes like 'ab''c%'.
                    filterList.Add(String.Format(" \"U_AuthRef\" like '{0}%'", uUDSearch.Value.Replace("'", "''")));
                }
            }

            string whereClause = string.Empty;
            if (filterList.Count > 0)
            {
                // The first condition gets no AND before it. For status Pending and a start date
                // only, the result is " WHERE  \"U_ProcessingStatus\"='Pending' AND  CONVERT(...)
                // > '...'".
                foreach (string filter in filterList)
                {
                    if (!string.IsNullOrEmpty(whereClause) && filterList.Count > 1)
                    {
                        whereClause += " AND ";
                    }
                    whereClause += string.Format("{0}", filter);
                }

                whereClause = String.Format(" WHERE {0}", whereClause);
            }

            return whereClause;
        }


        /// <summary>
        /// Adds no condition when the status is empty or Show All. "Failed" is matched as the
        /// stored value 'NA'; any other status is compared literally with quotes doubled.
        /// </summary>
        private void ProcessStatusFilter(List<string> filterList)
        {
            if (!string.IsNullOrEmpty(uUDStatus.Value) && uUDStatus.Value != SHOW_ALL)
            {
                if (uUDStatus.Value == "Failed")
                    filterList.Add(String.Format(" \"U_ProcessingStatus\"='NA'", uUDStatus.Value));
                else
                    filterList.Add(String.Format(" \"U_ProcessingStatus\"='{0}'", uUDStatus.Value.Replace("'", "''")));
            }
        }

        /// <summary>
        /// Exactly one of the three branches can match: start date only, end date only, or both.
        /// Bounds are exclusive, with the start at 00:00:00 and the end at 23:59:59 of the given
        /// day.
        /// </summary>
        private void ProcessDateFilter(List<string> filterList)
        {

            if (!string.IsNullOrEmpty(uUDStart.Value) && string.IsNullOrEmpty(uUDEnd.Value))
            {
                if (IsHana)
                {
                    // HANA gets the date rebuilt from fixed positions of the entered text, so an
                    // entry laid out as AB/CD/EFGH becomes "EFGH-AB-CD 00:00:00". Input shorter
                    // than ten characters makes Substring throw, which the event handler catches.
                    string value = String.Format(@"{0}-{1}-{2} 00:00:00", uUDStart.Value.Substring(6, 4), uUDStart.Value.Substring(0, 2), uUDStart.Value.Substring(3, 2));
                    filterList.Add(String.Format(@" TO_TIMESTAMP(""U_Timestamp"", 'YYYY-MM-DD HH24:MI:SS') > TO_TIMESTAMP('{0}', 'YYYY-MM-DD HH24:MI:SS')", value.Replace("'", "''")));
                }
                else
                {
                    // SQL Server receives the entered date text as it stands, followed by the time
                    // of day.
                    filterList.Add(String.Format(@" CONVERT(datetime, ""U_Timestamp"") > '{0} 00:00:00'", uUDStart.Value.Replace("'", "''")));
                }
            }

            if (string.IsNullOrEmpty(uUDStart.Value) && !string.IsNullOrEmpty(uUDEnd.Value))
            {
                if (IsHana)
                {
                    // Same character rearrangement as the start date, but with the end-of-day
                    // time.
                    string value = String.Format(@"{0}-{1}-{2} 23:59:59", uUDEnd.Value.Substring(6, 4), uUDEnd.Value.Substring(0, 2), uUDEnd.Value.Substring(3, 2));
                    filterList.Add(String.Format(@"TO_TIMESTAMP(""U_Timestamp"", 'YYYY-MM-DD HH24:MI:SS') < TO_TIMESTAMP('{0}', 'YYYY-MM-DD HH24:MI:SS')", value.Replace("'", "''")));
                }
                else
                {
                    filterList.Add(String.Format(@" CONVERT(datetime, ""U_Timestamp"") < '{0} 23:59:59'", uUDEnd.Value.Replace("'", "''")));
                }
            }

            if (!string.IsNullOrEmpty(uUDStart.Value) && !string.IsNullOrEmpty(uUDEnd.Value))
            {
                if (IsHana)
                {
                    // Both ends are rearranged as above and combined into one condition, so they
                    // count as a single list entry.
                    string startDate = String.Format(@"{0}-{1}-{2} 00:00:00", uUDStart.Value.Substring(6, 4), uUDStart.Value.Substring(0, 2), uUDStart.Value.Substring(3, 2));
                    string endDate = String.Format(@"{0}-{1}-{2} 23:59:59", uUDEnd.Value.Substring(6, 4), uUDEnd.Value.Substring(0, 2), uUDEnd.Value.Substring(3, 2));
                    filterList.Add(String.Format(@" TO_TIMESTAMP(""U_Timestamp"", 'YYYY-MM-DD HH24:MI:SS') > TO_TIMESTAMP('{0}', 'YYYY-MM-DD HH24:MI:SS') AND TO_TIMESTAMP(""U_Timestamp"", 'YYYY-MM-DD HH24:MI:SS') < TO_TIMESTAMP('{1}', 'YYYY-MM-DD HH24:MI:SS')", startDate.Replace("'", "''"), endDate.Replace("'", "''")));
                }
                else
                {
                    filterList.Add(String.Format(@" CONVERT(datetime, ""U_Timestamp"") > '{0} 00:00:00' and  CONVERT(datetime, ""U_Timestamp"") < '{1} 23:59:59'", uUDStart.Value.Replace("'", "''"), uUDEnd.Value.Replace("'", "''")));
                }
            }
        }

        /// <summary>
        /// Clears the search text box. Sets the date range inputs to an empty string and sets the status combo and drop down 
        /// back to the default values. This method resets the filter options by calling ResetFilterOptions
        /// </summary>
        private void ClearFilter()
        {
            // Clears search text and dates, returns the status to Pending and reloads from page
            // one.
            uUDSearch.Value = string.Empty;
            ResetFilterOptions();
            ccmbStatus.Select(PENDING_PROCESSING, BoSearchKey.psk_Index);
            ProcessFilters();
        }

        /// <summary>
        /// Call processfilters after resetting the search criteria.
        /// </summary>
        private void ApplyFilter()
        {
            // Clearing the search text makes GetFilters use the status and date filters instead of
            // the AuthRef search.
            uUDSearch.Value = string.Empty;
            ProcessFilters();
        }

        /// <summary>
        /// Resets filter options and sets the status combo to show all then calls Processfilters
        /// </summary>
        private void Search()
        {
            // Keeps the search text but clears the dates and sets the status to Show All;
            // GetFilters then applies only the AuthRef condition.
            ResetFilterOptions();
            ccmbStatus.Select(SHOW_ALL, BoSearchKey.psk_Index);
            ProcessFilters();
        }

        /// <summary>
        /// Reloads the grid and resets paging, also resets the select all checkbox and enables the process button
        /// only when pending items are shown
        /// </summary>
        private void ProcessFilters()
        {
            // Clears the select-all checkbox, enables Process only when Pending is the chosen
            // status, returns to page one and reloads the grid.
            uUDSelectAll.Value = "N";
            itmbtnProces.Enabled = (uUDStatus.Value == PENDING_PROCESSING);
            ResetPaging();

            LoadDataToGrid();
        }

        /// <summary>
        /// Resets the date range input values to empty strings.
        /// </summary>
        private void ResetFilterOptions()
        {
            uUDStart.Value = string.Empty;
            uUDEnd.Value = string.Empty;
        }

        /// <summary>
        /// Core method for processing selections. This method will process all items checked on the form 
        /// and update their processing status so the queue processor can action the selections.
        /// </summary>
        private void ProcessSelections()
        {

            // Reads the Select column of every grid row and gathers the Code of each row marked
            // "Y". When at least one row is marked, it runs the status update and reloads the
            // current page. Nothing happens when no row is marked.
            SboForm.Freeze(true);

            try
            {
                List<string> itemsToUpdate = new List<string>();

                for (int i = 0; i <= ggrPreAuth.Rows.Count - 1; i++)
                {
                    string selectedValue = ggrPreAuth.DataTable.GetValue(DATACOLUMN_DTPREAUTH_SELECT, i).ToString();
                    if (selectedValue == "Y")
                    {
                        itemsToUpdate.Add(ggrPreAuth.DataTable.GetValue(DATACOLUMN_DTPREAUTH_CODE, i).ToString());
                    }
                }

                if (itemsToUpdate.Count > 0)
                {
                    UpdateProcessingStatus(itemsToUpdate);
                    // The reload keeps the current OffSet, so it shows the same page with the
                    // changed records re-filtered.
                    LoadDataToGrid();
                }
            }
            catch (Exception ex)
            {
                HandleException("Error processing selections.", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Batch updates the processing status of the selections by running the update query for their codes.
        /// </summary>
        /// <param name="itemsToUpdate">List of strings, each string represents a valid line item Code. Code is the key we use to identify the records.</param>
        private void UpdateProcessingStatus(List<string> itemsToUpdate)
        {
            // Codes have single quotes doubled and are joined with "','", so the codes A and B'C
            // become A','B''C. The resource query must supply the outer quotes around {0}.
            string processItems = String.Join("','", itemsToUpdate.Select(item => item.Replace("'", "''")));
            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                string queryProcessing = QueryHelper.GetGenericResourceQuery("ZEDS_PreAuthSummary_UpdateProcessingStatus");
                string execQuery = string.Format(queryProcessing, processItems);
                // The statement runs through the recordset reader; its result is not read.
                reader.GetRecordSet(execQuery);
            }
        }

        /// <summary>
        /// Runs on form close.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Clears the paging values back to their default values, could be modified to support record limitations as we
        /// are currently using fixed value of 26
        /// </summary>
        private void ResetPaging()
        {
            // Back to page one with a page size of 26 and no known page count; LoadDataToGrid sets
            // TotalPages again.
            OffSet = 0;
            Fetch = 26;
            CurrentPage = 1;
            TotalPages = 0;
        }

        /// <summary>
        /// Click event for previous page button
        /// </summary>
        private void PrevPage()
        {
            // Does nothing on page one. Otherwise it clears select-all, steps the page and offset
            // back by one page and reloads.
            if (CurrentPage > 1)
            {
                uUDSelectAll.Value = "N";
                CurrentPage -= 1;
                OffSet -= Fetch;
                LoadDataToGrid();
            }
        }

        /// <summary>
        /// Click event for next page button
        /// </summary>
        private void NextPage()
        {
            // Does nothing on the last known page. Otherwise it moves one page on, so page 2 at
            // offset 26 becomes page 3 at offset 52, clears select-all and reloads.
            if (CurrentPage < TotalPages)
            {
                uUDSelectAll.Value = "N";
                CurrentPage += 1;
                OffSet += Fetch;
                LoadDataToGrid();
            }
        }
    }
}
