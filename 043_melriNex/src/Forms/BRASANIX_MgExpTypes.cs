/*
 * Backs an SAP Business One add-on form that lists expense types, filtered by a category chosen in
 * a combo box, and lets the user add, open, delete and reorder them. InitializeObject registers
 * the form and calls LoadScreen, which binds the data tables, matrix, buttons and combo, then
 * PopulateControls fills the category combo. Item events arrive through HANDLE_ITEM_EVENT_BEFORE
 * and HANDLE_ITEM_EVENT_AFTER and are routed by item id to per-control handlers. DTHDR row 0 holds
 * the selected category and DTMatrix holds the grid rows, with the handlers mapping matrix row n
 * to data-table row n-1. Database changes run as SQL through Recordset objects, and two-statement
 * changes are wrapped in company transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using SAPbobsCOM;
using Spring.Context.Support;
using melreTro;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Form controller derived from v33ParentSboForm; each instance holds COM references to its own
    /// form's controls from LoadScreen until Release.
    /// </summary>
    public class ZEDS_MgExpTypes : v33ParentSboForm
    {

        #region Declaration

        /// <summary>
        /// Logger for this class; the new modifier hides the inherited log member so entries are
        /// tagged with this type.
        /// </summary>
        protected new static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType); 

        /// <summary>
        /// Form XML name assigned to FormXMLFile in InitializeObject.
        /// </summary>
        public const string FORM_ID = "BRASANIX_MgExpTypes";

        /// <summary>
        /// Expense type table, used with an @ prefix in the sort-order UPDATE statements and as the
        /// table argument of the sort-order resource queries.
        /// </summary>
        private const string UDT_EXPENSE_TYPE = "ZEDS_EXPTYPE";
        /// <summary>
        /// Category table read by LoadComboCategory to fill the combo, ordered by its U_SortOrder.
        /// </summary>
        private const string UDT_EXPENSE_CATEGORY = "ZEDS_EXPCATEGORY";
        
        #region Data Table

        /// <summary>
        /// Id of the form data table that backs the matrix; it is filled by ExecuteQuery in
        /// LoadManageExpenseTypesMatrix.
        /// </summary>
        private const string DATATABLE_DTMATRIX = "DTMatrix";

        /// <summary>
        /// Alias of the expense type code column; it is read to find the row to open, delete,
        /// reselect or save.
        /// </summary>
        private const string DATACOLUMN_DTMATRIX_CODE = "Code1";
        private const string DATACOLUMN_DTMATRIX_NAME = "Name";
        private const string DATACOLUMN_DTMATRIX_GLACC = "GLAcc";
        private const string DATACOLUMN_DTMATRIX_GLFACC = "GLFAcc";
        private const string DATACOLUMN_DTMATRIX_ACCNAME = "AccName";
        private const string DATACOLUMN_DTMATRIX_ACTIVE = "Active";
        /// <summary>
        /// Order is the sort-order value tied to a row position; OrgOrder moves with the other row
        /// data when rows are swapped, while Order stays where it is.
        /// </summary>
        private const string DATACOLUMN_DTMATRIX_ORDER = "Order";
        private const string DATACOLUMN_DTMATRIX_ORGORDER = "OrgOrder";

        /// <summary>
        /// Set in LoadScreen and released in Release.
        /// </summary>
        private SAPbouiCOM.DataTable dDTMatrix;

        #endregion

        #region Matrix

        private const string MATRIX_MATRIX = "Matrix";

        /// <summary>
        /// Spacer column set to width 20 in PopulateControls.
        /// </summary>
        private const string MATRIXCOLUMN_MATRIX_BLANK = "Blank";
        /// <summary>
        /// Name is the column whose cell is clicked to focus the row reselected after a delete. The
        /// Name, GLAcc, AccName and Active constants are also used as data-table column names in
        /// UpDownExpenseTypeOrder, where they hold the same strings as the matching DATACOLUMN
        /// constants.
        /// </summary>
        private const string MATRIXCOLUMN_MATRIX_NAME = "Name";
        private const string MATRIXCOLUMN_MATRIX_GLACC = "GLAcc";
        private const string MATRIXCOLUMN_MATRIX_ACCNAME = "AccName";
        private const string MATRIXCOLUMN_MATRIX_ACTIVE = "Active";

        private SAPbouiCOM.Item itmMatrix;
        private SAPbouiCOM.Matrix mMatrix;
        #endregion

        #region Buttons

        /// <summary>
        /// Button ids matched in the item event dispatchers; Up and Down are handled only in the
        /// after phase.
        /// </summary>
        private const string BUTTON_OK = "btOk";
        private const string BUTTON_ADDETBTN = "AddETBtn";
        private const string BUTTON_DELETBTN = "DelETBtn";
        private const string BUTTON_DOWNBTN = "DownBtn";
        private const string BUTTON_UPBTN = "UpBtn";

        /// <summary>
        /// OK button item and its Button object; pressing it closes the form.
        /// </summary>
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;

        private SAPbouiCOM.Item itmAddETBtn;
        private SAPbouiCOM.Button bAddETBtn;

        private SAPbouiCOM.Item itmDelETBtn;
        private SAPbouiCOM.Button bDelETBtn;

        private SAPbouiCOM.Item itmDownBtn;
        private SAPbouiCOM.Button bDownBtn;

        private SAPbouiCOM.Item itmUpBtn;
        private SAPbouiCOM.Button bUpBtn;
        #endregion

        #region DataTable DTHDR
        /// <summary>
        /// Header data table that gets one row in PopulateControls; its Category column at row 0
        /// holds the category that filters the matrix, and the value All means no filter.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_CAT = "Category";

        private SAPbouiCOM.DataTable dDTHDR;
        #endregion
        
        #region ComboBox

        /// <summary>
        /// Category combo; its selection event reloads the matrix.
        /// </summary>
        private const string COMBOBOX_CATCMB = "CatCmb";

        private SAPbouiCOM.Item itmCatCmb;
        private SAPbouiCOM.ComboBox cCatCmb;
        #endregion

        #region Static text

        private const string STATICTEXT_CATLBL = "CatLbl";

        private SAPbouiCOM.Item itmCatLbl;
        private SAPbouiCOM.StaticText sCatLbl;
        #endregion
        #endregion Declarations 

        #region Class Constructor

        public ZEDS_MgExpTypes()
        {

        }
        #endregion Class Constructor 

        #region Initialise Object

        /// <summary>
        /// Must be called once before any event is handled, because every handler uses the control
        /// references that LoadScreen sets.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_MgExpTypes Form.");
            // Assigned before the inherited initialisation call that follows; SboForm is used only
            // after that call.
            this.FormXMLFile = FORM_ID;

            this.InitializeObject(ParentAddOn, enSboFormTypes.sft_Default, FormUID);
            string ns = this.GetType().Namespace;
            // The ".Forms" suffix (6 characters) is removed so the form is registered under its
            // root namespace. For example, "melriNex.Forms" becomes "melriNex". This throws if the
            // namespace does not contain ".Forms".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Registers this instance in the add-on's form collection under the key
            // "<UniqueID>;melriNex", the form's unique id joined to the root namespace by a
            // semicolon.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + ns, this);

            // Controls can be bound only now that the form exists.
            LoadScreen();
        }

        #endregion

        #region Loading Screen ItemReferance

        /// <summary>
        /// Looks up each control by id and casts its Specific object to the concrete COM type. This
        /// method has no catch, so a missing id or a wrong type throws straight to the caller.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_MgExpTypes screen items.");

            /* DATATABLE */
            dDTMatrix = SboForm.DataSources.DataTables.Item(DATATABLE_DTMATRIX);
            
            /* MATRIX*/
            itmMatrix = SboForm.Items.Item(MATRIX_MATRIX);
            mMatrix = (Matrix)itmMatrix.Specific;

            /* BUTTON */
            itm2 = SboForm.Items.Item(BUTTON_OK);
            b2 = (Button)itm2.Specific;

            itmAddETBtn = SboForm.Items.Item(BUTTON_ADDETBTN);
            bAddETBtn = (Button)itmAddETBtn.Specific;

            itmDelETBtn = SboForm.Items.Item(BUTTON_DELETBTN);
            bDelETBtn = (Button)itmDelETBtn.Specific;

            itmDownBtn = SboForm.Items.Item(BUTTON_DOWNBTN);
            bDownBtn = (Button)itmDownBtn.Specific;

            itmUpBtn = SboForm.Items.Item(BUTTON_UPBTN);
            bUpBtn = (Button)itmUpBtn.Specific;
            
            /* DATATABLE */
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            
            /* COMBOBOX */
            itmCatCmb = SboForm.Items.Item(COMBOBOX_CATCMB);
            cCatCmb = (ComboBox)itmCatCmb.Specific;

            /* STATIC TEXT */
            itmCatLbl = SboForm.Items.Item(STATICTEXT_CATLBL);
            sCatLbl = (StaticText)itmCatLbl.Specific;

            // Runs last so the button, matrix, header table and combo references it uses are
            // already set.
            PopulateControls();
        }

        /// <summary>
        /// Releases the COM wrappers held in fields and sets each to null, so a second call skips
        /// them; it is called on form close.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_MgExpTypes screen items.");
            if (dDTMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMatrix); dDTMatrix = null; }
            if (itmMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMatrix); itmMatrix = null; }
            if (mMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(mMatrix); mMatrix = null; }
            if (itm2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2); itm2 = null; }
            if (b2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b2); b2 = null; }
            if (itmAddETBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddETBtn); itmAddETBtn = null; }
            if (bAddETBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddETBtn); bAddETBtn = null; }
            if (itmDelETBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelETBtn); itmDelETBtn = null; }
            if (bDelETBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelETBtn); bDelETBtn = null; }

        }
        #endregion Loading Screen ItemReferance

        #region Error Handling

        /// <summary>
        /// Logs the error wrapped in a new exception, then builds a message from Message followed
        /// by each message in the InnerException chain, for example "Load failed: Outer; Inner; ".
        /// With a null ex only Message is shown. The text appears both on the status bar and in a
        /// modal box.
        /// </summary>
        private void HandleException(String Message, System.Exception ex)
        {
            log.Error(new System.Exception(Message, ex));            
            StringBuilder s = new StringBuilder();
            s.Append(Message);
            if (ex != null)
                s.Append(": ");
            while (ex != null)
            {
                // append the current exception's message
                s.Append(ex.Message);
                s.Append("; ");                
                // next exception in the stack
                ex = ex.InnerException;
            }
            // show error and return
            SBO_Application.StatusBar.SetText(s.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            // Default button 1 is the only button, OK.
            SBO_Application.MessageBox(s.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, so it's becomes
        /// it''s; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
       
        #endregion Error Handling

        #region Handle Events

        #region ItemEventBefore
        /// <summary>
        /// Before-phase dispatcher. Only item-pressed events for OK, Add and Delete get their own
        /// handlers, and each handler's result becomes BubbleEvent. Every other event goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it through. An exception is reported and
        /// leaves BubbleEvent as it was.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_ADDETBTN:
                                BubbleEvent = BUTTON_ADDETBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DELETBTN:
                                BubbleEvent = BUTTON_DELETBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }
        #endregion ItemEventBefore

        #region ItemEventAfter
        /// <summary>
        /// After-phase dispatcher that routes button presses, the category combo selection and
        /// matrix link presses by item id, and handles form close by calling OnFormClose and then
        /// Release.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {

                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDETBTN:
                                BubbleEvent = BUTTON_ADDETBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELETBTN:
                                BubbleEvent = BUTTON_DELETBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DOWNBTN:
                                BubbleEvent = BUTTON_DWNBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPBTN:
                                BubbleEvent = BUTTON_UPBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CATCMB:
                                BubbleEvent = COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;


                    // Link presses on other items have no default branch and leave BubbleEvent
                    // unchanged.
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_MATRIX:
                                BubbleEvent = MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        // After Release the control fields are null, so no later handler of this
                        // instance can use them.
                        Release();
                        BubbleEvent = true;
                        break;

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        #endregion ItemEventAfter

        #endregion Handle Event

        #region Methods

        /// <summary>
        /// Sets button images from a Resources folder beside the add-on assembly, narrows the
        /// spacer column, creates the header row and fills the category combo. The matrix is not
        /// filled here. In this class that happens in the combo selection handler, RefreshMatrix
        /// and DeleteSelectedExpense.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_MgExpTypes controls.");
            SAPbobsCOM.Recordset rsTemp = null;
            try
            {
                string strLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                strLocation = System.IO.Path.GetDirectoryName(strLocation);
                // Each image path is the assembly's folder plus Resources and the file name, for
                // example <assembly folder>\Resources\plus.png.
                bAddETBtn.Image = strLocation + "\\Resources\\plus.png";
                bDelETBtn.Image = strLocation + "\\Resources\\minus.png";
                bUpBtn.Image = strLocation + "\\Resources\\up-arrow.png";
                bDownBtn.Image = strLocation + "\\Resources\\down-arrow.png";

                mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_BLANK).Width = 20;
                // Creates row 0 of DTHDR; every later read of the category column reads that row.
                dDTHDR.Rows.Add(1);

                LoadComboCategory();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }

        }
        #endregion Methods


        #region Event Handlers

        #region HANDLE_EXPLICIT_ITEM_EVENT
        /// <summary>
        /// Default before-phase handler; it lets every unrouted event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// A click on a matrix data row selects the whole row. The header (Row 0) and an empty
        /// matrix are ignored. The form is frozen while selecting so the change is drawn once.
        /// Every other event just continues.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(String FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case SAPbouiCOM.BoEventTypes.et_CLICK:

                    switch (pVal.ItemUID)
                    {
                        case MATRIX_MATRIX:
                            SboForm.Freeze(true);
                            if (mMatrix.VisualRowCount > 0 && pVal.Row > 0)
                            {
                                mMatrix.SelectRow(pVal.Row, true, false);
                            }
                            SboForm.Freeze(false);
                            break;
                    }
                    break; 
            }
            BubbleEvent = true;
        }
        #endregion HANDLE_EXPLICIT_ITEM_EVENT

        #region BUTTON_2
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            // OK closes the form once the press has been processed.
            SboForm.Close();
            return true;
        }
        #endregion

        #region BUTTON_ADDETBTN
        public bool BUTTON_ADDETBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDETBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Opens a BRASANIX_ExpenseType form in Add mode with row 0 and an empty code, passing this
        /// form and the current category from DTHDR row 0. On failure the error is shown and false
        /// is returned, which the dispatcher places into BubbleEvent.
        /// </summary>
        public bool BUTTON_ADDETBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDETBTN_PRESSED_EVENT_AFTER");
            try
            {
                BRASANIX_ExpenseType oExpenseType = new BRASANIX_ExpenseType();
                oExpenseType.InitializeObject(m_ParentAddon, string.Empty);
                oExpenseType.PopulateControls(0, "", "Add", this, dDTHDR.GetValue(DATACOLUMN_DTHDR_CAT, 0).ToString().Trim());
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error open Expense Type form.", ex);
                return false;
            }
        }
        #endregion BUTTON_ADDETBTN

        #region BUTTON_DELETBTN
        public bool BUTTON_DELETBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELETBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Acts only when a row is selected, since GetNextSelectedRow gives a 1-based row number
        /// and any value above zero means a selection. MessageBox returns 1 for the first button,
        /// Yes, and only then does the delete run.
        /// </summary>
        public bool BUTTON_DELETBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELMEBTN_PRESSED_EVENT_AFTER");
            if (mMatrix.VisualRowCount > 0)
            {
                if (mMatrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder) > 0)
                {
                    // Default button 2 is No.
                    int iResult = SBO_Application.MessageBox("Are you sure you want remove the Expense Type?", 2, "Yes", "No", "");
                    if (iResult == 1)
                    {
                        DeleteSelectedExpense();
                    }
                }
            }
            return true;
        }
        #endregion BUTTON_DELETBTN

        #region MATRIX_MATRIX
        /// <summary>
        /// pVal.Row is the 1-based matrix row, so its code sits in data-table row Row-1; a link on
        /// row 1 reads data row 0. The detail form opens in Update mode with that row number and
        /// code and an empty category.
        /// </summary>
        public bool MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_MATRIX_LINK_PRESSED_EVENT_AFTER");
            string sETCode = string.Empty;
            int iRow = 0;
            try
            {
                iRow = pVal.Row;
                sETCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - 1).ToString();
                BRASANIX_ExpenseType oExpenseType = new BRASANIX_ExpenseType();
                oExpenseType.InitializeObject(m_ParentAddon, string.Empty);
                oExpenseType.PopulateControls(iRow, sETCode, "Update", this, "");

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }
        #endregion MATRIX_MATRIX

        #region BUTTON_UPBTN
        public bool BUTTON_UPBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPBTN_PRESSED_EVENT_AFTER");
            // Up and Down share one routine that takes the direction as a string.
            UpDownExpenseTypeOrder("Up");
            return true;
        }
        #endregion BUTTON_UPBTN

        #region BUTTON_DWNBTN
        public bool BUTTON_DWNBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNBTN_PRESSED_EVENT_AFTER");
            UpDownExpenseTypeOrder("Down");
            return true;
        }
        #endregion BUTTON_DWNBTN
        #endregion

        #region Order Expense Type

        #region LoadManageExpenseTypesMatrix
        /// <summary>
        /// Rebuilds DTMatrix for the chosen category and reloads the matrix. The category All gives
        /// no WHERE clause, and any other value becomes an escaped filter on U_ExpCatCode. The
        /// resource query is chosen by database type. It receives, in order, the eight column
        /// aliases, the table prefix from UDTComplianceHelper and the WHERE clause, which is empty
        /// for All.
        /// </summary>
        private void LoadManageExpenseTypesMatrix()
        {
            log.Debug("Populating Expenpese Types matrix.");
            string sWhere = string.Empty;
            try
            {
                if (dDTHDR.GetValue(DATACOLUMN_DTHDR_CAT, 0).ToString().Trim() != "All")
                {
                    sWhere = " WHERE \"U_ExpCatCode\"='" + EscapeSql(dDTHDR.GetValue(DATACOLUMN_DTHDR_CAT, 0).ToString().Trim()) + "'";
                }
                // Assign a sort order to expense types that have none
                CheckETWithOutSortOrder();

                // Get resource query and corresponding format parameters
                var bIsHanaDB = (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                // Get the query
                var query = QueryHelper.GetResourceQuery(
                    "ZEDS_MgExpTypes_LoadManageExpenseTypesMatrix",
                    bIsHanaDB);

                // Run Query

                dDTMatrix.ExecuteQuery(string.Format(query,
                    DATACOLUMN_DTMATRIX_CODE,
                    DATACOLUMN_DTMATRIX_NAME,
                    DATACOLUMN_DTMATRIX_GLFACC,
                    DATACOLUMN_DTMATRIX_GLACC,
                    DATACOLUMN_DTMATRIX_ACCNAME,
                    DATACOLUMN_DTMATRIX_ACTIVE,
                    DATACOLUMN_DTMATRIX_ORDER,
                    DATACOLUMN_DTMATRIX_ORGORDER,
                    UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"),
                    sWhere
                    ));

                // Copies the data-table rows into the matrix; from here matrix row n shows data
                // row n-1.
                mMatrix.LoadFromDataSource();

                // Header sorting is turned off for every column because the handlers rely on
                // matrix row n matching data-table row n-1.
                for (int i = 0; i < mMatrix.Columns.Count; i++)
                {
                    mMatrix.Columns.Item(i).TitleObject.Sortable = false;
                }
                mMatrix.AutoResizeColumns();
            }
            catch (Exception ex)
            {
                HandleException("LoadManageExpenseTypesMatrix", ex);
            }
            finally
            {
                // The form is unfrozen here even when a caller froze it first, so a caller's work
                // after this call runs unfrozen.
                SboForm.Freeze(false);
            }
        }
        #endregion LoadManageExpenseTypesMatrix

        #region RefreshMatrix
        /// <summary>
        /// Public entry point that reloads the grid and selects each row whose trimmed code equals
        /// sETCode; data row i is matrix row i+1. If no code matches, nothing is selected. The
        /// freeze set here is already lifted by LoadManageExpenseTypesMatrix before the selection
        /// loop runs.
        /// </summary>
        public void RefreshMatrix(string sETCode)
        {
            log.Debug("RefreshMatrix");
            try
            {
                SboForm.Freeze(true);
                LoadManageExpenseTypesMatrix();

                for (int iRow = 0; iRow < dDTMatrix.Rows.Count; iRow++)
                {
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow).ToString().Trim() == sETCode)
                    {
                        mMatrix.SelectRow(iRow + 1, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to refresh the matrix.", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion RefreshMatrix

        #region DeleteSelectedExpense
        /// <summary>
        /// Deletes the selected expense type and its related UDF rows in one company transaction,
        /// reloads the grid and selects a neighbouring row. It returns true whether or not the
        /// delete succeeded. A failure rolls back an open transaction and is shown to the user.
        /// </summary>
        private bool DeleteSelectedExpense()
        {
            log.Debug("DeleteSelectedExpense");
            int iRow = 0;
            bool bRet = true;
            string sETCode = string.Empty;
            SAPbobsCOM.Recordset rsTemp = null;
            StringBuilder oQuery;
            int iSelectRow = 0;
            try
            {
                SboForm.Freeze(true);
                iRow = mMatrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                if (iRow > 0)
                {
                    // Both branches pick the row above the deleted one, so deleting row 3 of 5
                    // selects row 2 after the reload. A deleted first row gives 0, and the code
                    // below then selects row 1 if any rows remain.
                    if (iRow == mMatrix.VisualRowCount)
                    {
                        iSelectRow = iRow - 1;
                    }
                    else if (iRow < mMatrix.VisualRowCount)
                    {
                        iSelectRow = iRow - 1;
                    }

                    // The 1-based selected row maps to data row iRow-1.
                    sETCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - 1).ToString().Trim();
                    oQuery = new StringBuilder();
                    oQuery.Append("DELETE FROM \"@");
                    oQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                    oQuery.Append("\" WHERE \"Code\"='");
                    oQuery.Append(EscapeSql(sETCode));
                    oQuery.Append("'");

                    // Both DELETE statements share this transaction, so a failure in the second
                    // one lets the catch roll back the first.
                    SBO_Company.StartTransaction();
                    rsTemp = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    rsTemp.DoQuery(oQuery.ToString());

                    // Delete Related fields
                    oQuery.Length = 0;
                    oQuery.Append(GetDeleteSelectedFields(sETCode));
                    rsTemp.DoQuery(oQuery.ToString());


                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }
                    // Reloading also unfreezes the form.
                    LoadManageExpenseTypesMatrix();

                    if (iSelectRow > 0)
                    {
                        mMatrix.SelectRow(iSelectRow, true, false);
                        // Clicking the Name cell moves focus to the reselected row.
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_NAME).Cells.Item(iSelectRow).Click(BoCellClickType.ct_Regular);
                    }
                    else if (iSelectRow == 0 && mMatrix.RowCount > 0)
                    {
                        iSelectRow = 1;
                        mMatrix.SelectRow(iSelectRow, true, false);
                        mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_NAME).Cells.Item(iSelectRow).Click(BoCellClickType.ct_Regular);
                    }
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                return bRet;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the Expense Type.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion DeleteSelectedExpense

        #region GetDeleteSelectedFields
        /// <summary>
        /// Builds the DELETE for the related UDF rows whose U_ExpenseType equals the given code,
        /// escaped through EscapeSql. If building fails it returns an empty string.
        /// </summary>
        private string GetDeleteSelectedFields(string sExpenspeeTyID)
        {
            log.Debug("GetDeleteSelectedFields");
            try
            {
                StringBuilder oQuery = new StringBuilder();
                oQuery.Append("DELETE FROM \"@");
                oQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPENSE_UDFS"));
                oQuery.Append("\" WHERE \"U_ExpenseType\"='");
                oQuery.Append(EscapeSql(sExpenspeeTyID));
                oQuery.Append("'");
                return oQuery.ToString();
            }
            catch (Exception ex)
            {
                HandleException("Unable the SQL query.", ex);
                return "";
            }
        }
        #endregion GetDeleteSelectedFields

        #region UpDownExpenseTypeOrder
        /// <summary>
        /// Swaps the selected row with its neighbour in DTMatrix and saves both sort orders.
        /// newOrder and oldOrder are offsets from the 1-based selected row to the two 0-based data
        /// rows. Up on row 3 uses data rows 2 (3-1) and 1 (3-2), which are matrix rows 3 and 2.
        /// Down on row 3 uses data rows 2 and 3, which are matrix rows 3 and 4.
        /// </summary>
        private void UpDownExpenseTypeOrder(string actionType)
        {
            log.Debug("UpDownExpenseTypeOrder");
            int iRow = 0;
            string sETCode = string.Empty;
            string sNewName = string.Empty;
            string sNewGLFacc = string.Empty;
            string sGLAcc = string.Empty;
            string sAccName = string.Empty;
            string sACtive = string.Empty;

            string sNewOrder = string.Empty;
            string sNewOrderC = string.Empty;

            bool isValid = false;
            int newOrder = 0;
            int oldOrder = 0;
            try
            {
                iRow = mMatrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);

                // Up needs a selected row below the first, and Down needs a selected row above the
                // last. With no selection GetNextSelectedRow gives a value below 1, so neither
                // case applies.
                if (actionType == "Up" && iRow > 1 && mMatrix.VisualRowCount > 1 && iRow <= mMatrix.VisualRowCount)
                {
                    isValid = true;
                    newOrder = 1;
                    oldOrder = 2;
                }
                else if (actionType == "Down" && iRow > 0 && iRow < mMatrix.VisualRowCount)
                {
                    isValid = true;
                    newOrder = 1;
                    oldOrder = 0;
                }

                if (isValid)
                {
                    SboForm.Freeze(true);

                    // The selected row's values are kept here before the neighbour's values
                    // overwrite them.
                    sETCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - newOrder).ToString();
                    sNewName = dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_NAME, iRow - newOrder).ToString();
                    sNewGLFacc = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_GLFACC, iRow - newOrder).ToString();
                    sGLAcc = dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_GLACC, iRow - newOrder).ToString();
                    sAccName = dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_ACCNAME, iRow - newOrder).ToString();
                    sACtive = dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_ACTIVE, iRow - newOrder).ToString();
                    sNewOrder = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORDER, iRow - newOrder).ToString();
                    sNewOrderC = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORGORDER, iRow - newOrder).ToString();

                    // Every column except Order is exchanged, so each position keeps its Order
                    // value and the codes trade places.
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_CODE, iRow - newOrder, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_NAME, iRow - newOrder, dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_NAME, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_GLFACC, iRow - newOrder, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_GLFACC, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_GLACC, iRow - newOrder, dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_GLACC, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_ACCNAME, iRow - newOrder, dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_ACCNAME, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_ACTIVE, iRow - newOrder, dDTMatrix.GetValue(MATRIXCOLUMN_MATRIX_ACTIVE, iRow - oldOrder).ToString());
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORGORDER, iRow - newOrder, dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORGORDER, iRow - oldOrder).ToString());

                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_CODE, iRow - oldOrder, sETCode);
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_NAME, iRow - oldOrder, sNewName);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_GLFACC, iRow - oldOrder, sNewGLFacc);
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_GLACC, iRow - oldOrder, sGLAcc);
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_ACCNAME, iRow - oldOrder, sAccName);
                    dDTMatrix.SetValue(MATRIXCOLUMN_MATRIX_ACTIVE, iRow - oldOrder, sACtive);
                    dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ORGORDER, iRow - oldOrder, sNewOrderC);

                    // The matrix is refreshed before saving so it already shows the swapped rows.
                    mMatrix.LoadFromDataSource();

                    // Each code is saved with the Order of the position it now holds. If codes A
                    // (Order 5) and B (Order 6) swap, A is stored with 6 and B with 5.
                    SaveExpenseTypeOrder(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - newOrder).ToString(), int.Parse(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORDER, iRow - newOrder).ToString()),
                        dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_CODE, iRow - oldOrder).ToString(), int.Parse(dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ORDER, iRow - oldOrder).ToString()));

                    // The selection follows the moved row: Up selects row iRow-1 and Down selects
                    // row iRow+1.
                    if (actionType == "Up")
                    {
                        mMatrix.SelectRow(iRow - newOrder, true, false);
                    }
                    else
                    {
                        mMatrix.SelectRow(iRow + newOrder, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to change the Epexpense Type order", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion UpDownExpenseTypeOrder

        #region SaveExpenseTypeOrder
        /// <summary>
        /// This method will update the expense type UDT with the new sort order of two expense types.
        /// </summary>
        /// <param name="etCode1">First expense type code</param>
        /// <param name="newOrder1">Sort order for the first expense type</param>
        /// <param name="etCode2">Second expense type code</param>
        /// <param name="newOrder2">Sort order for the second expense type</param>
        /// <returns></returns>
        private bool SaveExpenseTypeOrder(string etCode1, int newOrder1, string etCode2, int newOrder2)
        {
            // The sort orders are numeric and are inserted unquoted; only the codes are escaped.
            log.Debug("SaveCatSaveExpenseTypeOrderegoryOrder.");
            SAPbobsCOM.Recordset rsTemp = null;
            try
            {
                StringBuilder oQuery = new StringBuilder();
                oQuery.Append("UPDATE \"@");
                oQuery.Append(UDT_EXPENSE_TYPE);
                oQuery.Append("\" ");
                oQuery.Append("SET \"U_SortOrder\" = ");
                oQuery.Append(newOrder1);
                oQuery.Append(" WHERE \"Code\"='");
                oQuery.Append(EscapeSql(etCode1));
                oQuery.Append("'");

                // Both UPDATE statements run in one company transaction, which is committed only
                // after the second has run.
                SBO_Company.StartTransaction();
                rsTemp = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsTemp.DoQuery(oQuery.ToString());

                oQuery.Length = 0;
                oQuery.Append("   ");
                oQuery.Append("UPDATE \"@");
                oQuery.Append(UDT_EXPENSE_TYPE);
                oQuery.Append("\" ");
                oQuery.Append("SET \"U_SortOrder\" = ");
                oQuery.Append(newOrder2);
                oQuery.Append(" WHERE \"Code\"='");
                oQuery.Append(EscapeSql(etCode2));
                oQuery.Append("'");

                rsTemp.DoQuery(oQuery.ToString());

                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error updating Expense Type Order", ex);
                return false;
            }
            finally
            {
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion SaveExpenseTypeOrder

        #region OnFormClose
        /// <summary>
        /// Called on form close, before Release; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion OnFormClose

        #region Misssing Set of Expense Types
        #region CheckETWithOutSortOrder
        /// <summary>
        /// This method will get all the Expense Type set into new column "U_SortOrder" of "@BRASANIX_EXPTYPE" which are not set yet
        /// </summary>
        private void CheckETWithOutSortOrder()
        {
            // Fills U_SortOrder for rows found by a resource query, giving each category a running
            // sequence.
            log.Debug("CheckETWithOutSortOrder.");
            SAPbobsCOM.Recordset rsTemp = null;
            try
            {
                StringBuilder oQuery = new StringBuilder();
                StringBuilder oSQLString = new StringBuilder();
                // iOrder carries the running order within the current category from one loop pass
                // to the next.
                int iOrder = 0;
                string sCode = string.Empty;
                string sCategory = string.Empty;
                rsTemp = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);

                // Get resource query and corresponding format parameters
                var bIsHanaDB = (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                // Get the query
                var query = QueryHelper.GetResourceQuery(
                    "ZEDS_MgExpTypes_CheckETWithOutSortOrder",
                    bIsHanaDB);

                // Run Query

                rsTemp.DoQuery(string.Format(query,
                    UDT_EXPENSE_TYPE
                    ));

                if (rsTemp.RecordCount > 0)
                {
                    rsTemp.MoveFirst();
                    while (!rsTemp.EoF)
                    {
                        // Consecutive rows of one category get consecutive orders starting from
                        // GetNextOrder, and a change of category fetches a new start. For example,
                        // rows A and B in category X and row C in Y, with GetNextOrder giving 5
                        // for X and 3 for Y, get 5, 6 and 3.
                        if (sCategory != rsTemp.Fields.Item("U_ExpCatCode").Value.ToString())
                        {
                            iOrder = 0;
                            sCategory = rsTemp.Fields.Item("U_ExpCatCode").Value.ToString();
                            iOrder = GetNextOrder(sCategory);
                        }
                        else
                        {
                            iOrder++;
                        }

                        sCode = rsTemp.Fields.Item("Code").Value.ToString();
                        oSQLString.Append(GetSQLStringSortOrder(sCode, iOrder.ToString()));
                        rsTemp.MoveNext();
                    }

                    // All UPDATE strings are appended one after another and run through a single
                    // DoQuery call; nothing runs when no rows were found.
                    if (oSQLString.ToString().Trim() != "")
                    {
                        rsTemp.DoQuery(oSQLString.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error checking ET without sort order", ex);
            }
            finally
            {
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion CheckETWithOutSortOrder

        #region GetSQLStringSortOrder
        /// <summary>
        /// Builds one UPDATE that sets U_SortOrder to sOrder for the given Code. sOrder is inserted
        /// unquoted, so it must be numeric text.
        /// </summary>
        private string GetSQLStringSortOrder(string sCode, string sOrder)
        {
            log.Debug("GetSQLStringSortOrder");

            StringBuilder oQuery;
            string sReturn = string.Empty;
            try
            {
                oQuery = new StringBuilder();
                oQuery.Append("UPDATE \"@");
                oQuery.Append(UDT_EXPENSE_TYPE);
                oQuery.Append("\" ");
                oQuery.Append("SET \"U_SortOrder\" = ");
                oQuery.Append(sOrder);
                oQuery.Append(" WHERE \"Code\"='");
                oQuery.Append(EscapeSql(sCode));
                oQuery.Append("'");
                sReturn = oQuery.ToString();
                return sReturn;
            }
            catch (Exception ex)
            {
                HandleException("Error creating SQL string", ex);
                return sReturn;
            }
        }
        #endregion GetSQLStringSortOrder

        #region GetNextOrder
        /// <summary>
        /// Returns the starting order for a category, taken from the Order column of the first row
        /// of the resource query. The default 1 is returned when the result has no columns, or when
        /// the query or the parse fails.
        /// </summary>
        private int GetNextOrder(string sCategory)
        {
            log.Debug("GetNextOrder.");
            SAPbobsCOM.Recordset rsTemp = null;
            StringBuilder oQuery;
            int iQuantity = 1;
            try
            {
                oQuery = new StringBuilder();
                rsTemp = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Get resource query and corresponding format parameters
                var bIsHanaDB = (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);

                // Get the query
                var query = QueryHelper.GetResourceQuery(
                    "ZEDS_MgExpTypes_GetNextOrder",
                    bIsHanaDB);

                // Run Query

                rsTemp.DoQuery(string.Format(query,
                    UDT_EXPENSE_TYPE,
                    EscapeSql(sCategory)
                    ));
                if (rsTemp.Fields.Count > 0)
                {
                    rsTemp.MoveFirst();
                    // The value must parse as an int; otherwise the catch shows the error and
                    // returns the default 1.
                    iQuantity = int.Parse(rsTemp.Fields.Item(DATACOLUMN_DTMATRIX_ORDER).Value.ToString());
                }
                return iQuantity;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Order value", ex);
                return iQuantity;
            }
            finally
            {
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion GetNextOrder

        #endregion Misssing Set of Expense Types
        #endregion Order Expense Type

        #region Expense Type Category

        #region COMBOBOX_CATCMB

        /// <summary>
        /// Any change of category reloads the grid with the new filter.
        /// </summary>
        public bool COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                LoadManageExpenseTypesMatrix();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
        }
        #endregion COMBOBOX_CATCMB

        #region LoadComboCategory
        /// <summary>
        /// Adds one combo entry per category row, with Code as the value and U_CategoryName as the
        /// description, in U_SortOrder order. When any entries exist, it selects the first one by
        /// index.
        /// </summary>
        private void LoadComboCategory()
        {
            log.Debug("Populating combobox Category.");
            SAPbobsCOM.Recordset rsTemp = null;
            try
            {
                StringBuilder oQuery = new StringBuilder();
                oQuery.Append("SELECT \"Code\",\"U_CategoryName\" FROM \"@");
                oQuery.Append(UDT_EXPENSE_CATEGORY);
                oQuery.Append("\" ORDER BY \"U_SortOrder\"");

                rsTemp = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsTemp.DoQuery(oQuery.ToString());
                if (rsTemp.RecordCount > 0)
                {
                    rsTemp.MoveFirst();
                    while (!rsTemp.EoF)
                    {
                        cCatCmb.ValidValues.Add(rsTemp.Fields.Item("Code").Value.ToString(), rsTemp.Fields.Item("U_CategoryName").Value.ToString());
                        rsTemp.MoveNext();
                    }
                }
                if (cCatCmb.ValidValues.Count > 0)
                {
                    // Selecting index 0 gives the combo a starting category.
                    cCatCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadComboCategory", ex);
            }
            finally
            {
                if (rsTemp != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsTemp);
            }
        }
        #endregion LoadComboCategory

        #endregion Expense Type Category
    }
}
