/*
 * Shows the expense type categories in a matrix and lets the user add, rename, delete and reorder
 * them. InitializeObject loads the form, registers it with the parent add-on and runs LoadScreen,
 * which binds the screen items and fills the matrix from the category table through the DTMtx data
 * table. The before-item handler blocks presses and link clicks while a child category form is
 * recorded as open. The after-item handler routes each button to its action: delete after a usage
 * check, open the add or update child form, or swap two rows and persist their sort order. Closing
 * the form releases every COM reference this class holds.
 */
using System;
using System.Reflection;
using SAPbouiCOM;
using melriNex.Helpers;
using System.Text;
using SAPbobsCOM;

namespace melriNex.Forms
{
	/// <summary>
	/// Form controller bound to the FORM_ID XML layout; every action works on the one selected
	/// matrix row and maps it to the data table.
	/// </summary>
	public class ZEDS_ExpenseCategory : melreTro.v33ParentSboForm
	{
		/// <summary>
		/// Logger named after the declaring type, shared by all instances of this form.
		/// </summary>
		protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used as the name of the XML layout file given to the base class.
        /// </summary>
        public const string FORM_ID = "BRASANIX_ExpenseCategory";

        /// <summary>
        /// Data table that feeds the matrix; its column names below must match the aliases produced
        /// by the load query so ExecuteQuery fills them.
        /// </summary>
        private const string DATATABLE_DTMTX = "DTMtx";
        private const string DATACOLUMN_DTMTX_CAT = "Cat";
        private const string DATACOLUMN_DTMTX_NRO = "Nro";
        private const string DATACOLUMN_DTMTX_CATID = "CatID";
        private const string DATACOLUMN_DTMTX_ORDER = "Order";
        private const string DATACOLUMN_DTMTX_ORGORDER = "OrgOrder";

        /// <summary>
        /// Item UIDs of the matrix and its columns as defined in the form layout.
        /// </summary>
        private const string MATRIX_CATMTX = "CatMtx";
        private const string MATRIXCOLUMN_CATMTX_V1 = "V_-1";
        private const string MATRIXCOLUMN_CATMTX_CAT = "Cat";
        private const string MATRIXCOLUMN_CATMTX_NRO = "Nro";
        private const string MATRIXCOLUMN_CATMTX_CATID = "CatID";
        private const string MATRIXCOLUMN_CATMTX_ORDER = "Order";
        private const string MATRIXCOLUMN_CATMTX_ORGORDER = "OrgOrder";

        /// <summary>
        /// Item UIDs of the buttons; the event handlers switch on these values to route presses.
        /// </summary>
        private const string BUTTON_DELCBTN = "DelCBtn";
        private const string BUTTON_ADDCBTN = "AddCBtn";
        private const string BUTTON_1 = "1";
        private const string BUTTON_DWNCBTN = "DwnCBtn";
        private const string BUTTON_UPCBTN = "UpCBtn";

        /// <summary>
        /// COM wrappers cached by LoadScreen and released one by one in Release after the form
        /// closes.
        /// </summary>
        private SAPbouiCOM.DataTable dDTMtx;
        private SAPbouiCOM.Item itmCatMtx;
        private SAPbouiCOM.Matrix mCatMtx;
        private SAPbouiCOM.Item itmDelCBtn;
        private SAPbouiCOM.Button bDelCBtn;
        private SAPbouiCOM.Item itmAddCBtn;
        private SAPbouiCOM.Button bAddCBtn;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itmDwnCBtn;
        private SAPbouiCOM.Button bDwnCBtn;
        private SAPbouiCOM.Item itmUpCBtn;
        private SAPbouiCOM.Button bUpCBtn;

        public ZEDS_ExpenseCategory()
        {

        }

        /// <summary>
        /// Must run before any event handling, because it creates SboForm and then caches the items
        /// that all handlers use.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_ExpenseCategory Form.");
            // The layout file name has to be set before the base initialisation, which loads the
            // form from it.
            base.FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enSysForm, FormUID);
            
            string FormNamespace = this.GetType().Namespace;
            // Remove ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The call throws if the namespace does not contain ".Forms".
            FormNamespace = FormNamespace.Remove(FormNamespace.IndexOf(".Forms"), 6);
            // Registers this instance in the parent add-on under a key of the form's unique ID, a
            // semicolon and the trimmed namespace, for example "<uid>;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + FormNamespace, this);
            LoadScreen();
        }


        /// <summary>
        /// Looks up each item by UID and casts its Specific object to the matching control type; a
        /// UID absent from the layout makes the lookup throw, so this method and the layout must
        /// agree.
        /// </summary>
        private void LoadScreen()
		{
            log.Debug("Loading BRASANIX_ExpenseCategory screen items.");
            dDTMtx = SboForm.DataSources.DataTables.Item(DATATABLE_DTMTX);
            itmCatMtx = SboForm.Items.Item(MATRIX_CATMTX);
            mCatMtx = (SAPbouiCOM.Matrix)itmCatMtx.Specific;
            itmDelCBtn = SboForm.Items.Item(BUTTON_DELCBTN);
            bDelCBtn = (SAPbouiCOM.Button)itmDelCBtn.Specific;
            itmAddCBtn = SboForm.Items.Item(BUTTON_ADDCBTN);
            bAddCBtn = (SAPbouiCOM.Button)itmAddCBtn.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            itmDwnCBtn = SboForm.Items.Item(BUTTON_DWNCBTN);
            bDwnCBtn = (SAPbouiCOM.Button)itmDwnCBtn.Specific;
            itmUpCBtn = SboForm.Items.Item(BUTTON_UPCBTN);
            bUpCBtn = (SAPbouiCOM.Button)itmUpCBtn.Specific;
            // Filling runs last because it sets images on the cached buttons and loads the cached
            // data table and matrix.
            PopulateControls();
		}

        /// <summary>
        /// Releases each cached COM object and nulls the field, so the null checks make a second
        /// call harmless.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_ExpenseCategory screen items.");
            if (dDTMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMtx);
                dDTMtx = null;
            }
            if (itmCatMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCatMtx);
                itmCatMtx = null;
            }
            if (mCatMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mCatMtx);
                mCatMtx = null;
            }
            if (itmDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelCBtn);
                itmDelCBtn = null;
            }
            if (bDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelCBtn);
                bDelCBtn = null;
            }
            if (itmAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddCBtn);
                itmAddCBtn = null;
            }
            if (bAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddCBtn);
                bAddCBtn = null;
            }
            if (itm1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }
            if (b1 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b1);
                b1 = null;
            }
            if (itmDwnCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDwnCBtn);
                itmDwnCBtn = null;
            }
            if (bDwnCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDwnCBtn);
                bDwnCBtn = null;
            }
            if (itmUpCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUpCBtn);
                itmUpCBtn = null;
            }
            if (bUpCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bUpCBtn);
                bUpCBtn = null;
            }
        }

        /// <summary>
        /// Logs the exception, then shows the message plus the chain of inner exception messages on
        /// the status bar and in a message box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(Message);
            if (ex != null) strBuilder.Append(": ");
            // Walks the inner exception chain; for Message "X", an exception "A" and its inner
            // "B", the text becomes "X: A; B; ".
            for (; ex != null; ex = ex.InnerException)
            {
                strBuilder.Append(ex.Message);
                strBuilder.Append("; ");
            }
            SBO_Application.StatusBar.SetText(strBuilder.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(strBuilder.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Runs before the platform handles an item event; setting BubbleEvent to false stops the
        /// platform's own processing of it.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            ManageChild manageChild = ManageChild.GetInstance();
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        // A non-empty value from ManageChild means a child category form is open;
                        // the press is cancelled and that form, found by this value as its UID, is
                        // brought to the front.
                        if (manageChild.sgExpTypeCategory != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense Type Category");
                            SBO_Application.Forms.Item(manageChild.sgExpTypeCategory.ToString()).Select();
                            // Leaves the outer switch so the button routing below is skipped while
                            // the child form is open.
                            break;
                        }
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Link arrows in the matrix are blocked the same way, so only one child form
                    // can be opened from here at a time.
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                        if (manageChild.sgExpTypeCategory != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense Type Category");
                            SBO_Application.Forms.Item(manageChild.sgExpTypeCategory.ToString()).Select();
                        }
                        break;
                    // Other event types are passed on with BubbleEvent set to true.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Runs after the platform handled the event; button presses, matrix links and form close
        /// are routed, everything else goes to the explicit handler.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                        // Only the category matrix has link handling; links from other items fall
                        // through with BubbleEvent untouched.
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_CATMTX:
                                BubbleEvent = MATRIX_CATMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release so any close work can still use the cached
                    // controls.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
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
                this.HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Warning shown on the status bar when an action is refused because a child form is open.
        /// </summary>
        private void ShowChildMessage(string type)
        {
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }

        /// <summary>
        /// Name of the categories user table with the prefix from UDTComplianceHelper; queries put
        /// it after "@".
        /// </summary>
        private string UDT_EXPENSE_TYPE_CATEGORIES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("_PORTALEXPCATEGORY"); }
        }

        /// <summary>
        /// Name of the expense types user table, prefixed the same way; used to count types per
        /// category.
        /// </summary>
        private string UDT_EXPENSE_TYPE
        {
            get { return UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"); }
        }

        /// <summary>
        /// Sets the button images from the Resources folder beside the executing assembly, then
        /// fills the matrix; any failure is shown through HandleException instead of propagating.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_ExpenseCategory controls.");
            SAPbobsCOM.Recordset oRecSet = null;
            try
            {
                //Set the icons of the buttons
                string assemblyFolder = System.Reflection.Assembly.GetExecutingAssembly().Location;
                assemblyFolder = System.IO.Path.GetDirectoryName(assemblyFolder);
                // Images are looked up by full path, so the four png files must be deployed in
                // Resources next to the add-on assembly.
                bAddCBtn.Image = assemblyFolder + "\\Resources\\plus.png";
                bDelCBtn.Image = assemblyFolder + "\\Resources\\minus.png";
                bDwnCBtn.Image = assemblyFolder + "\\Resources\\down-arrow.png";
                bUpCBtn.Image = assemblyFolder + "\\Resources\\up-arrow.png";

                LoadExpTypesCat();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRecSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSet);
            }           
        }

        /// <summary>
        /// Default before-handler: lets every event not routed above continue normally.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Default after-handler: a click on a matrix row selects that whole row so the delete,
        /// move and link actions can find it with GetNextSelectedRow.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
            BoEventTypes eventType = pVal.EventType;
            switch (eventType)
            {
                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case MATRIX_CATMTX:
                            SboForm.Freeze(true);
                            // Skips clicks that carry no data row (row 0 or less) and clicks on an
                            // empty matrix.
                            if (mCatMtx.VisualRowCount > 0 && pVal.Row > 0)
                            {
                                // Selecting with the second argument true and the third false
                                // makes the clicked row the single selection.
                                mCatMtx.SelectRow(pVal.Row, true, false);
                            }
                            SboForm.Freeze(false);
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        public bool BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_BEFORE");
			return true;
		}

        /// <summary>
        /// Deletes only after CheckExpenseTypeCategory reports no use of the category and the user
        /// answers Yes; it always returns true, so the press is never cancelled.
        /// </summary>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_AFTER");
            if (CheckExpenseTypeCategory())
            {
                int btnResult = SBO_Application.MessageBox("Are you sure you want remove the Expense Type Category?", 2, "Yes", "No", "");
                // MessageBox returns the 1-based index of the pressed button, so 1 is "Yes".
                if (btnResult == 1)
                {
                    DeleteSelectedExpenseTypeCategory();
                }
            }
            else
            {
                SBO_Application.MessageBox("The selected Expense Type Category cannot be removed because it has Expense Types and/or Users assigned", 1, "Ok", "", "");
            }
			return true;
		}

        /// <summary>
        /// Returns true when the selected category is unused, false when it is used; with no row
        /// selected the result stays true.
        /// </summary>
        private bool CheckExpenseTypeCategory()
        {
            log.Debug("CheckExpenseTypeCategory");
            SAPbobsCOM.Recordset oRecSet = null;
            int selectedRow = 0;
            string etc = "";
            bool result = true;
            int count = 0;
            try
            {
                // Returns the first selected row as a 1-based matrix index; a value not above zero
                // means nothing is selected.
                selectedRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                if (selectedRow > 0)
                {
                    // Matrix rows are 1-based and data table rows 0-based, so matrix row 3 reads
                    // data row 2.
                    etc = dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - 1).ToString();
                    StringBuilder sqlCount = new StringBuilder();

                    // Adds the number of expense types in the category to the number of OHEM rows
                    // whose default category is this code; single quotes are doubled so a code
                    // like O'X stays inside the literal.
                    sqlCount.Append("SELECT SUM(\"Cnt\") as \"Count\" FROM ( SELECT COUNT(*) as \"Cnt\" FROM \"@");
                    sqlCount.Append(UDT_EXPENSE_TYPE);
                    sqlCount.Append("\" WHERE \"U_ExpCatCode\"='" + etc.Replace("'", "''") + "'");

                    sqlCount.Append(" UNION SELECT COUNT(*) as \"Cnt\" FROM OHEM WHERE ");
                    sqlCount.Append("\"U_ZEDS_DfltExpCat\"='" + etc.Replace("'", "''") + "') AS \"All\"");

                    oRecSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRecSet.DoQuery(sqlCount.ToString());
                    // The sum is read from the first record; a count of 0 means the category can
                    // be removed.
                    if (oRecSet.Fields.Count > 0)
                    {
                        oRecSet.MoveFirst();
                        count += int.Parse(oRecSet.Fields.Item("Count").Value.ToString());
                    }
                    if (count == 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to check the category.", ex);
                return true;
            }
            finally
            {
                if (oRecSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSet);
                
            }
        }

        /// <summary>
        /// Deletes the selected category row from the categories table, reloads the matrix and
        /// moves the selection to a nearby row.
        /// </summary>
        private bool DeleteSelectedExpenseTypeCategory()
        {
            log.Debug("DeleteSelectedExpenseTypeCategory");
            int selectedRow = 0;
            bool result = true;
            string etcCode = string.Empty;
            SAPbobsCOM.Recordset oRecSet = null;
            StringBuilder sqlDeleteExpenseTypeCategory;
            int selectedRowAfterDelete = 0;
            try
            {
                SboForm.Freeze(true);
                selectedRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                if (selectedRow > 0)
                {
                    // Both branches pick the row above the deleted one: deleting row 3 of 5 or row
                    // 5 of 5 leaves rows 2 and 4 selected respectively; deleting row 1 yields 0,
                    // handled after the reload.
                    if (selectedRow == mCatMtx.VisualRowCount)
                    {
                        selectedRowAfterDelete = selectedRow - 1;
                    }
                    else if (selectedRow < mCatMtx.VisualRowCount)
                    {
                        selectedRowAfterDelete = selectedRow - 1;
                    }
                    // Code is trimmed before it goes into the WHERE clause, unlike in the usage
                    // check.
                    etcCode = dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - 1).ToString().Trim();
                    sqlDeleteExpenseTypeCategory = new StringBuilder();
                    sqlDeleteExpenseTypeCategory.Append("DELETE FROM \"@");
                    sqlDeleteExpenseTypeCategory.Append(UDT_EXPENSE_TYPE_CATEGORIES);
                    sqlDeleteExpenseTypeCategory.Append("\" WHERE \"Code\"='");
                    sqlDeleteExpenseTypeCategory.Append(etcCode.Replace("'", "''"));
                    sqlDeleteExpenseTypeCategory.Append("'");
                    // The delete runs inside a company transaction; it is committed only if still
                    // open, and the catch block rolls back an open one.
                    SBO_Company.StartTransaction();
                    oRecSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRecSet.DoQuery(sqlDeleteExpenseTypeCategory.ToString());
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }
                    // Reload is needed because the data table still holds the deleted row and
                    // later row numbers shift by one.
                    LoadExpTypesCat();
                    if (selectedRowAfterDelete > 0)
                    {
                        mCatMtx.SelectRow(selectedRowAfterDelete, true, false);
                        // Clicking the name cell after selecting also moves focus to the row, as a
                        // user click would.
                        mCatMtx.Columns.Item(MATRIXCOLUMN_CATMTX_CAT).Cells.Item(selectedRowAfterDelete).Click(BoCellClickType.ct_Regular, 0);
                    }
                    else if (selectedRowAfterDelete == 0 && mCatMtx.RowCount > 0)
                    {
                        selectedRowAfterDelete = 1;
                        mCatMtx.SelectRow(selectedRowAfterDelete, true, false);
                        mCatMtx.Columns.Item(MATRIXCOLUMN_CATMTX_CAT).Cells.Item(selectedRowAfterDelete).Click(BoCellClickType.ct_Regular, 0);
                    }
                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                this.HandleException("Unable to delete the Expense Type Category.", ex);
                // Failures are reported and the method still returns true; Freeze(false) in
                // finally always unfreezes the form.
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (oRecSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSet);
            }
        }

        public bool BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE");
			return true;
		}

        /// <summary>
        /// Opens the add/update child form in "Add" mode with row 0 and empty code and name,
        /// passing this form so the child can refer back to it.
        /// </summary>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_AFTER");
            try
            {
                ZEDS_ExpCategoryAddUdp brasanix_ExpCategoryAddUpd = new ZEDS_ExpCategoryAddUdp();
                brasanix_ExpCategoryAddUpd.InitializeObject(this.m_ParentAddon, string.Empty);
                brasanix_ExpCategoryAddUpd.PopulateControls(this, 0, "", "", "Add");
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error open Expense Type form.", ex);
                return false;
            }
		}

        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
			return true;
		}

        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
			return true;
		}

        public bool BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE");
			return true;
		}

        /// <summary>
        /// Moves the selected category one row down; the swap and save are in
        /// UpDownExpenseTypeCategoryOrder.
        /// </summary>
        public bool BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_AFTER");
            UpDownExpenseTypeCategoryOrder("Down");
			return true;
		}

        public bool BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
		{
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_BEFORE");
            return true;
		}

        /// <summary>
        /// Moves the selected category one row up.
        /// </summary>
        public bool BUTTON_UPCBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
		{
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_AFTER");
            UpDownExpenseTypeCategoryOrder("Up");
			return true;
		}

        /// <summary>
        /// Opens the child form in "Update" mode for the row whose link arrow was pressed, using
        /// the code and name from the data table row pRow - 1.
        /// </summary>
        public bool MATRIX_CATMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_CATMTX_LINK_PRESSED_EVENT_AFTER");
            string etcCode = string.Empty;
            string etcName = string.Empty;
            int selectedRow = 0;
            try
            {
                selectedRow = pVal.Row;
                etcCode = dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - 1).ToString();
                etcName = dDTMtx.GetValue(DATACOLUMN_DTMTX_CAT, selectedRow - 1).ToString();
                ZEDS_ExpCategoryAddUdp brasanix_ExpTypeAddUpd = new ZEDS_ExpCategoryAddUdp();
                brasanix_ExpTypeAddUpd.InitializeObject(this.m_ParentAddon, string.Empty);
                brasanix_ExpTypeAddUpd.PopulateControls(this, selectedRow, etcCode, etcName, "Update");
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        /// <summary>
        /// Reloads the data table from the categories table ordered by U_SortOrder and pushes it
        /// into the matrix; public so it can be called again after changes.
        /// </summary>
        public void LoadExpTypesCat()
		{
            log.Debug("LoadExpTypesCat");
            try
            {
                StringBuilder sqlLoadMtx = new StringBuilder();
                sqlLoadMtx.Append("SELECT \"U_CategoryName\" AS \"");
                sqlLoadMtx.Append(DATACOLUMN_DTMTX_CAT);
                // Correlated subquery filling Nro with the number of expense types whose
                // U_ExpCatCode equals the category's Code.
                sqlLoadMtx.Append("\", (SELECT COUNT(*) AS \"Count\" FROM \"@" + UDT_EXPENSE_TYPE + "\" WHERE \"U_ExpCatCode\"=T1.\"Code\") AS \"");
                sqlLoadMtx.Append(DATACOLUMN_DTMTX_NRO);
                sqlLoadMtx.Append("\"");
                sqlLoadMtx.Append(", \"Code\" AS \"");
                sqlLoadMtx.Append(DATACOLUMN_DTMTX_CATID);
                sqlLoadMtx.Append("\"");
                // U_SortOrder is read twice: Order keeps the sort value of each row position,
                // OrgOrder travels with the category when rows are swapped.
                sqlLoadMtx.Append(", \"U_SortOrder\" AS \"");
                sqlLoadMtx.Append(DATACOLUMN_DTMTX_ORDER);
                sqlLoadMtx.Append("\"");
                sqlLoadMtx.Append(", \"U_SortOrder\" AS \"");
                sqlLoadMtx.Append(DATACOLUMN_DTMTX_ORGORDER);
                sqlLoadMtx.Append("\"");
                sqlLoadMtx.Append(" FROM \"@");
                sqlLoadMtx.Append(UDT_EXPENSE_TYPE_CATEGORIES);
                sqlLoadMtx.Append("\" T1 ");
                sqlLoadMtx.Append("ORDER BY \"U_SortOrder\"");
                // ExecuteQuery replaces the table's rows, and LoadFromDataSource shows them;
                // without the second call the matrix keeps the old rows.
                dDTMtx.ExecuteQuery(sqlLoadMtx.ToString());
                mCatMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating matrix", ex);
            }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Swaps the selected row with its neighbour in the data table and writes the new sort
        /// orders; actionType must be exactly "Up" or "Down", other values do nothing.
        /// </summary>
        private void UpDownExpenseTypeCategoryOrder(string actionType)
        {
            log.Debug("UpDownExpenseTypeOrder");
            int selectedRow = 0;
            string etcCode = string.Empty;
            string etcName = string.Empty;
            string etcNumber = string.Empty;
            string etcOrder = string.Empty;
            string etcOrgOrder = string.Empty;
            bool doAction = false;
            int selectedRowExtra = 0;
            int selectedRowOperative = 0;
            try
            {
                selectedRow = mCatMtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                // Up needs a selected row below the first; for row 3, Extra 1 and Operative 2
                // address data rows 2 (selected) and 1 (the row above).
                if (actionType == "Up" && selectedRow > 1 && mCatMtx.VisualRowCount > 1 && selectedRow <= mCatMtx.VisualRowCount)
                {
                    doAction = true;
                    selectedRowExtra = 1;
                    selectedRowOperative = 2;
                }
                else if (actionType == "Down" && selectedRow > 0 && selectedRow < mCatMtx.VisualRowCount)
                {
                    doAction = true;
                    selectedRowExtra = 1;
                    selectedRowOperative = 0;
                }
                if (doAction)
                {
                    SboForm.Freeze(true);

                    // Holds the values of the first row so they can be written into the second
                    // after it is overwritten.
                    etcCode = dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowExtra).ToString();
                    etcName = dDTMtx.GetValue(DATACOLUMN_DTMTX_CAT, selectedRow - selectedRowExtra).ToString();
                    etcNumber = dDTMtx.GetValue(DATACOLUMN_DTMTX_NRO, selectedRow - selectedRowExtra).ToString();
                    etcOrder = dDTMtx.GetValue(DATACOLUMN_DTMTX_ORDER, selectedRow - selectedRowExtra).ToString();
                    etcOrgOrder = dDTMtx.GetValue(DATACOLUMN_DTMTX_ORGORDER, selectedRow - selectedRowExtra).ToString();

                    // Order is left out of the swap, so each position keeps its sort value and the
                    // moved categories take the value of the position they land in.
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowExtra, dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowOperative).ToString());
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_CAT, selectedRow - selectedRowExtra, dDTMtx.GetValue(DATACOLUMN_DTMTX_CAT, selectedRow - selectedRowOperative).ToString());
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_NRO, selectedRow - selectedRowExtra, dDTMtx.GetValue(DATACOLUMN_DTMTX_NRO, selectedRow - selectedRowOperative).ToString());
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_ORGORDER, selectedRow - selectedRowExtra, dDTMtx.GetValue(DATACOLUMN_DTMTX_ORGORDER, selectedRow - selectedRowOperative).ToString());

                    dDTMtx.SetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowOperative, etcCode);
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_CAT, selectedRow - selectedRowOperative, etcName);
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_NRO, selectedRow - selectedRowOperative, etcNumber);
                    dDTMtx.SetValue(DATACOLUMN_DTMTX_ORGORDER, selectedRow - selectedRowOperative, etcOrgOrder);

                    mCatMtx.LoadFromDataSource();

                    // Writes each category code with the Order now on its row; with orders 1,2,3
                    // and row 3 moved up, the code from row 3 is saved with 2 and the code from
                    // row 2 with 3.
                    SaveExpenseTypeCategoryOrder(dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowExtra).ToString(), int.Parse(dDTMtx.GetValue(DATACOLUMN_DTMTX_ORDER, selectedRow - selectedRowExtra).ToString()), dDTMtx.GetValue(DATACOLUMN_DTMTX_CATID, selectedRow - selectedRowOperative).ToString(), int.Parse(dDTMtx.GetValue(DATACOLUMN_DTMTX_ORDER, selectedRow - selectedRowOperative).ToString()));

                    // The selection follows the moved category: Up from row 3 selects row 2, Down
                    // from row 3 selects row 4.
                    if (actionType == "Up")
                    {
                        mCatMtx.SelectRow(selectedRow - selectedRowExtra, true, false);
                    }
                    else
                    {
                        mCatMtx.SelectRow(selectedRow + selectedRowExtra, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to change the Expense Type Category sort order", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Updates U_SortOrder for two category codes inside one transaction, so both changes are
        /// committed or rolled back together; returns false after a rollback.
        /// </summary>
        private bool SaveExpenseTypeCategoryOrder(string etcCode1, int newOrder1, string etcCode2, int newOrder2)
        {
            log.Debug("SaveExpenseTypeCategoryOrder.");
            SAPbobsCOM.Recordset oRecSet = null;
            try
            {
                StringBuilder sqlSaveOrder = new StringBuilder();
                sqlSaveOrder.Append("UPDATE \"@");
                sqlSaveOrder.Append(UDT_EXPENSE_TYPE_CATEGORIES);
                sqlSaveOrder.Append("\" ");
                sqlSaveOrder.Append("SET \"U_SortOrder\" = ");
                sqlSaveOrder.Append(newOrder1);
                sqlSaveOrder.Append(" WHERE \"Code\"='");
                sqlSaveOrder.Append(etcCode1.Replace("'", "''"));
                sqlSaveOrder.Append("'");

                SBO_Company.StartTransaction();
                oRecSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecSet.DoQuery(sqlSaveOrder.ToString());

                // Length 0 empties the builder so the second UPDATE is built from scratch and
                // reuses the same recordset.
                sqlSaveOrder.Length = 0;

                sqlSaveOrder.Append("   ");

                sqlSaveOrder.Append("UPDATE \"@");
                sqlSaveOrder.Append(UDT_EXPENSE_TYPE_CATEGORIES);
                sqlSaveOrder.Append("\" ");
                sqlSaveOrder.Append("SET \"U_SortOrder\" = ");
                sqlSaveOrder.Append(newOrder2);
                sqlSaveOrder.Append(" WHERE \"Code\"='");
                sqlSaveOrder.Append(etcCode2.Replace("'", "''"));
                sqlSaveOrder.Append("'");

                oRecSet.DoQuery(sqlSaveOrder.ToString());

                // Commit only when the transaction is still open; the catch rolls back an open one
                // and reports the error through HandleException.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                this.HandleException("Error updating Expense Type Category Order", ex);
                return false;
            }
            finally
            {
                if (oRecSet != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSet);
            }
        }
    }
}
