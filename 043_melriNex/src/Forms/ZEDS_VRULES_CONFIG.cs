/*
 * Edits one validation rule at a time on an SAP Business One form. The rule's header (name,
 * warning or error level, enabled flag) sits in the one-row DT data table, and its parameter lines
 * sit in DTMatrix behind the matrix. Choosing a rule in RuleCmb reloads both from the
 * @ZEDS_RULESDEF and @ZEDS_VALRULESCONFIG tables and refills the matrix combo columns. In update
 * mode, button 1 saves the header and each line that has a parameter inside one DI API
 * transaction, then reloads. The delete button removes a saved line from the database at once,
 * apart from any save. The IsAfterUpdate flag links a save to the combo-select handler, and
 * Release frees the COM references when the form closes.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Data;
using System.Text;
using melriNex.Helpers;
using System.Linq;
using System.Collections.Generic;

namespace melriNex.Forms
{
    /// <summary>
    /// Set up by InitializeObject, which names FORM_ID as FormXMLFile before the base
    /// initialisation; every handler below relies on the item and data-table fields that LoadScreen
    /// fills afterwards.
    /// </summary>
    public class ZEDS_VRULES_CONFIG : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Also used as the form XML file name set in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_VRULES_CONFIG";

        #region Constants

        //DataTable Constants
        private const string DATATABLE_DT = "DT";
        /// <summary>
        /// Column names of DT, which holds a single row at index 0; SRule in that row supplies the
        /// rule code for every rule-specific query, so it must hold the selected rule's code.
        /// </summary>
        private const string DATACOLUMN_DT_SRULE = "SRule";
        private const string DATACOLUMN_DT_RNAME = "RName";
        private const string DATACOLUMN_DT_VALLEVEL = "ValLevel";
        private const string DATACOLUMN_DT_ENABLED = "Enabled";

        private const string DATATABLE_DTMATRIX = "DTMatrix";
        private const string DATACOLUMN_DTMATRIX_CODE = "#";
        private const string DATACOLUMN_DTMATRIX_ID = "ID";
        private const string DATACOLUMN_DTMATRIX_TPID = "TPID";
        private const string DATACOLUMN_DTMATRIX_PARNAME = "ParName";
        private const string DATACOLUMN_DTMATRIX_TXTVAL = "TxtVal";

        //Form Item Uids
        private const string STATICTEXT_VLEVLBL = "VLevLbl";
        /// <summary>
        /// These item and matrix column UIDs must match those in the form definition, because
        /// LoadScreen looks each one up by UID.
        /// </summary>
        private const string COMBOBOX_VLEVCMB = "VLevCmb";
        private const string MATRIX_MATRIX = "Matrix";
        private const string MATRIXCOLUMN_MATRIX_CODE = "#";
        private const string MATRIXCOLUMN_MATRIX_ID = "ID";
        private const string MATRIXCOLUMN_MATRIX_TPID = "TPID";
        private const string MATRIXCOLUMN_MATRIX_PARNAME = "ParName";
        private const string MATRIXCOLUMN_MATRIX_TXTVAL = "TxtVal";
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        private const string BUTTON_ADDRBTN = "AddRBtn";
        private const string BUTTON_DELRBTN = "DelRBtn";
        private const string STATICTEXT_RULELBL = "RuleLbl";
        private const string COMBOBOX_RULECMB = "RuleCmb";
        private const string STATICTEXT_NAMELBL = "NameLbl";
        private const string EDITTEXT_NAMETXT = "NameTxt";
        private const string CHECKBOX_ENABCHK = "EnabChk";
        private const string STATICTEXT_13 = "13";

        #endregion

        #region Form Item SBO Variables

        //Datatables
        private SAPbouiCOM.DataTable dDT = null;
        /// <summary>
        /// Both data tables are fetched in LoadScreen and released in Release. Matrix edits reach
        /// dDTMatrix only through FlushToDataSource, so the code that reads it calls that first.
        /// </summary>
        private SAPbouiCOM.DataTable dDTMatrix = null;

        //Items
        private SAPbouiCOM.Item itmVLevLbl = null;
        private SAPbouiCOM.StaticText sVLevLbl = null;
        private SAPbouiCOM.Item itmVLevCmb = null;
        private SAPbouiCOM.ComboBox cVLevCmb = null;
        private SAPbouiCOM.Item itmMatrix = null;
        private SAPbouiCOM.Matrix mMatrix = null;
        private SAPbouiCOM.Item itm1 = null;
        private SAPbouiCOM.Button b1 = null;
        private SAPbouiCOM.Item itm2 = null;
        private SAPbouiCOM.Button b2 = null;
        private SAPbouiCOM.Item itmAddRBtn = null;
        private SAPbouiCOM.Button bAddRBtn = null;
        private SAPbouiCOM.Item itmRuleLbl = null;
        private SAPbouiCOM.StaticText sRuleLbl = null;
        private SAPbouiCOM.Item itmRuleCmb = null;
        private SAPbouiCOM.ComboBox cRuleCmb = null;
        private SAPbouiCOM.Item itmNameLbl = null;
        private SAPbouiCOM.StaticText sNameLbl = null;
        private SAPbouiCOM.Item itmNameTxt = null;
        private SAPbouiCOM.EditText eNameTxt = null;
        private SAPbouiCOM.Item itmEnabChk = null;
        private SAPbouiCOM.CheckBox cEnabChk = null;
        private SAPbouiCOM.Item itm13 = null;
        private SAPbouiCOM.StaticText s13 = null;
        /// <summary>
        /// Set by PopulateCmbSelectedRules just before it selects a rule by value after a save.
        /// RULECMB_COMBO_SELECT_EVENT_AFTER then skips its reload once and clears the flag, since
        /// SaveValues reloads the matrix itself.
        /// </summary>
        private bool IsAfterUpdate = false;
        #endregion

        /// <summary>
        /// One logger for the class, taken from the declaring type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ZEDS_VRULES_CONFIG() { }

        /// <summary>
        /// Entry point, called with the add-on and the form's unique ID. The base initialisation
        /// runs before SboForm is read for the registration key and by LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_VRULES_CONFIG Form.");

            FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.INACTIVE, FormUID);

            //Get the form ready for the fun...
            string txtNameSpace = this.GetType().Namespace;
            // Removes ".Forms" (6 characters) from the namespace. For example, "melriNex.Forms"
            // becomes "melriNex". The result is part of the key this form is registered under.
            txtNameSpace = txtNameSpace.Remove(txtNameSpace.IndexOf(".Forms"), 6);
            // For example, a form UID F_12 is registered under the key "F_12;melriNex" in the
            // add-on's SBOForms collection.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + txtNameSpace, this);

            // Binding and population happen last, once the form is registered.
            LoadScreen();
        }


        #region Load and Release
        /// <summary>
        /// Looks up each data table and item by its UID and keeps both the Item and its typed
        /// Specific object for use by the handlers.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_VRULES_CONFIG screen items.");
            //Load Form Items
            dDT = SboForm.DataSources.DataTables.Item(DATATABLE_DT);
            dDTMatrix = SboForm.DataSources.DataTables.Item(DATATABLE_DTMATRIX);
            itmVLevLbl = SboForm.Items.Item(STATICTEXT_VLEVLBL);
            sVLevLbl = (SAPbouiCOM.StaticText)itmVLevLbl.Specific;
            itmVLevCmb = SboForm.Items.Item(COMBOBOX_VLEVCMB);
            cVLevCmb = (SAPbouiCOM.ComboBox)itmVLevCmb.Specific;
            itmMatrix = SboForm.Items.Item(MATRIX_MATRIX);
            mMatrix = (SAPbouiCOM.Matrix)itmMatrix.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;
            itmAddRBtn = SboForm.Items.Item(BUTTON_ADDRBTN);
            bAddRBtn = (SAPbouiCOM.Button)itmAddRBtn.Specific;
            itmRuleLbl = SboForm.Items.Item(STATICTEXT_RULELBL);
            sRuleLbl = (SAPbouiCOM.StaticText)itmRuleLbl.Specific;
            itmRuleCmb = SboForm.Items.Item(COMBOBOX_RULECMB);
            cRuleCmb = (SAPbouiCOM.ComboBox)itmRuleCmb.Specific;
            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = (SAPbouiCOM.StaticText)itmNameLbl.Specific;
            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = (SAPbouiCOM.EditText)itmNameTxt.Specific;
            itmEnabChk = SboForm.Items.Item(CHECKBOX_ENABCHK);
            cEnabChk = (SAPbouiCOM.CheckBox)itmEnabChk.Specific;
            itm13 = SboForm.Items.Item(STATICTEXT_13);
            s13 = (SAPbouiCOM.StaticText)itm13.Specific;
           

            // Runs only after every field is set, because population reads cRuleCmb, cVLevCmb and
            // dDT.
            PopulateControls();
        }

        /// <summary>
        /// Releases every COM reference held in the fields and sets each field to null. The null
        /// checks let it run even when LoadScreen stopped part way. It is called on form close,
        /// after which the fields can no longer be used.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_VRULES_CONFIG screen items.");
            if (dDT != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDT); dDT = null; }
            if (dDTMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTMatrix); dDTMatrix = null; }
            if (itmVLevLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmVLevLbl); itmVLevLbl = null; }
            if (sVLevLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sVLevLbl); sVLevLbl = null; }
            if (itmVLevCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmVLevCmb); itmVLevCmb = null; }
            if (cVLevCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cVLevCmb); cVLevCmb = null; }
            if (itmMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmMatrix); itmMatrix = null; }
            if (mMatrix != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(mMatrix); mMatrix = null; }
            if (itm1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1); itm1 = null; }
            if (b1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b1); b1 = null; }
            if (itm2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2); itm2 = null; }
            if (b2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b2); b2 = null; }
            if (itmAddRBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddRBtn); itmAddRBtn = null; }
            if (bAddRBtn != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddRBtn); bAddRBtn = null; }
            if (itmRuleLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRuleLbl); itmRuleLbl = null; }
            if (sRuleLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sRuleLbl); sRuleLbl = null; }
            if (itmRuleCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRuleCmb); itmRuleCmb = null; }
            if (cRuleCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cRuleCmb); cRuleCmb = null; }
            if (itmNameLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameLbl); itmNameLbl = null; }
            if (sNameLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sNameLbl); sNameLbl = null; }
            if (itmNameTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameTxt); itmNameTxt = null; }
            if (eNameTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eNameTxt); eNameTxt = null; }
            if (itmEnabChk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnabChk); itmEnabChk = null; }
            if (cEnabChk != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cEnabChk); cEnabChk = null; }
            if (itm13 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm13); itm13 = null; }
            if (s13 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(s13); s13 = null; }
        }

        #endregion

        #region Error Handling
        /// <summary>
        /// Logs the exception wrapped with Message, then shows the message and the chain of inner
        /// messages both in the status bar and in a one-button message box. Example: Message "Error
        /// on AddUpdateEntry." with an exception "A" whose inner exception is "B" gives "Error on
        /// AddUpdateEntry.: A; B; ".
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder errMsg = new StringBuilder();
            errMsg.Append(Message);

            if (ex != null)
                errMsg.Append(": ");

            while (ex != null)
            {
                errMsg.Append(ex.Message);
                errMsg.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(errMsg.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(errMsg.ToString(), 1, "&Ok", "", "");
        }
        #endregion

        #region Handle Item Events
        /// <summary>
        /// Only item-pressed events for buttons 1 and 2 and the enabled checkbox get their own
        /// handler. That handler's return value becomes BubbleEvent, and false cancels the default
        /// action. Any other event goes to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which lets it
        /// through. If a handler throws, the error is shown and BubbleEvent keeps the value it had.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                SAPbouiCOM.BoEventTypes etype = pVal.EventType;
                // Combo selects are not routed here; they are handled only in the after-event.
                if (etype == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
                {
                    switch (pVal.ItemUID)
                    {
                        case BUTTON_1: BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal); break;
                        case BUTTON_2: BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal); break;
                        case CHECKBOX_ENABCHK: BubbleEvent = CHECKBOX_ENABCHK_PRESSED_EVENT_BEFORE(pVal); break;
                        default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;
                    }
                }
                else
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Presses of the two buttons, the add-row and delete-row buttons and the checkbox, a combo
        /// select on RuleCmb, and form close each have their own path. Everything else is passed to
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1: BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_2: BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_ADDRBTN: BubbleEvent = BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_DELRBTN: BubbleEvent = BUTTON_DELRBTN_PRESSED_EVENT_AFTER(pVal); break;
                            case CHECKBOX_ENABCHK: BubbleEvent = CHECKBOX_ENABCHK_PRESSED_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;

                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_RULECMB: BubbleEvent = RULECMB_COMBO_SELECT_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        }
                        break;

                    // OnFormClose runs before Release, so it can still use the item fields.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        //Do something before closing form
                        OnFormClose();

                        //Release memory
                        Release();

                        // The close is allowed to finish.
                        BubbleEvent = true;
                        break;

                    default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                }

            }
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        #region Populate Screen
        /// <summary>
        /// Runs once, from LoadScreen.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_VRULES_CONFIG controls.");
            Recordset oRS = null;
            try
            {
                // Creates row 0 of DT, the row that every GetValue(..., 0) on dDT reads; without
                // it those reads have no row.
                dDT.Rows.Add(1);
                PopulateCmbValidationLevel();
                // Filled last: with no rule argument it selects the first rule, so DT must already
                // have its row.
                PopulateCmbSelectedRules();
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }
        #endregion

        #region Explicit Item Event Handling

        /// <summary>
        /// These two defaults let every event without a specific handler proceed, by setting
        /// BubbleEvent to true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region Button Events
        /// <summary>
        /// Decides whether the press of button 1 goes ahead. In update mode, the press proceeds
        /// only if SaveValues commits. In OK mode the form is closed here and the press is
        /// cancelled. In any other mode doEvent stays false, so the press is cancelled as well.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            bool doEvent = false;

            try
            {
                if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    // A true result lets the press complete after the data has been committed and
                    // reloaded.
                    doEvent = SaveValues();
                }
                else if (SboForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    SboForm.Close();
                }
                return doEvent;
            }
            catch (Exception ex)
            {
                HandleException("Error on BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Button 2 and the after-press of button 1 are left unchanged; these handlers only log and
        /// let the event run.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Adds an entry line to the matrix. A failure is reported, and the after-event returns
        /// false.
        /// </summary>
        public bool BUTTON_ADDRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDRBTN_PRESSED_EVENT_AFTER");
            try
            {
                AddNewLine();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error BUTTON_ADDRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
        }

        /// <summary>
        /// The enabled checkbox needs no special handling; both of its handlers only log and allow
        /// the press.
        /// </summary>
        public bool CHECKBOX_ENABCHK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_ENABCHK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABCHK_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Combobox Events
        /// <summary>
        /// Loads the rule just selected: its header into DT, its lines into the matrix, then the TP
        /// and parameter combo lists. It then puts the cursor in the text-value cell of the last
        /// row, the blank entry row that LoadMatrix leaves at the end. The form is frozen during
        /// the load.
        /// </summary>
        public bool RULECMB_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("RULECMB_COMBO_SELECT_EVENT_AFTER");

            try
            {
                if (!IsAfterUpdate)
                {
                    SboForm.Freeze(true);
                    // Order matters. LoadHDRData refreshes DT row 0 from the database. LoadMatrix
                    // then leaves at least one matrix row, which the two combo fillers need
                    // because they reach the column combos through row 1.
                    LoadHDRData();
                    LoadMatrix();
                    PopulateCmbTP();
                    PopulateCmbParameters();
                    ((SAPbouiCOM.Column)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TXTVAL)).Cells.Item(mMatrix.RowCount).Click();
                    // Setting OK mode after the load means button 1 closes the form rather than
                    // saving until the user edits something.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
                else
                {
                    // This path follows a selection made by PopulateCmbSelectedRules after a save.
                    // Nothing is reloaded, and the flag is consumed so that the next user
                    // selection loads normally.
                    IsAfterUpdate = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error combo select event.", ex);
                return false;
            }
            finally { SboForm.Freeze(false); }
        }
        #endregion

        /// <summary>
        /// Deletes the selected matrix line after a Yes/No confirmation; an answer of 1 is the
        /// first button, "Yes". Nothing happens when the matrix is empty or no row is selected.
        /// </summary>
        public bool BUTTON_DELRBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELRBTN_PRESSED_EVENT_AFTER");
            try
            {
                if (mMatrix.VisualRowCount > 0)
                {
                    if (mMatrix.GetNextSelectedRow() > 0)
                    {
                        int ans = SBO_Application.MessageBox("Are you sure you want remove the Row?", 2, "Yes", "No");
                        if (ans == 1)
                        {
                            DeleteSelectedParameter();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error BUTTON_DELRBTN_PRESSED_EVENT_AFTER", ex);
                return false;
            }
        }

        private bool DeleteSelectedParameter()
        {
            log.Debug("DeleteSelectedParameter");
            int selRow = 0;
            bool done = true;
            string sCode = string.Empty;
            Recordset oRs = null;
            int gotoRow = 0;

            try
            {
                SboForm.Freeze(true);
                selRow = mMatrix.GetNextSelectedRow();
                if (selRow > 0)
                {
                    // Example: deleting row 3 of 5 gives gotoRow 2, and deleting row 1 gives 0,
                    // which is handled below by selecting the new row 1.
                    if (selRow == mMatrix.VisualRowCount)
                    {
                        gotoRow = (selRow - 1);
                    }
                    else if (selRow < mMatrix.VisualRowCount)
                    {
                        gotoRow = (selRow - 1);
                    }
                    // Pending matrix edits are flushed into DTMatrix first, so reloading the
                    // matrix after the removal keeps the unsaved edits of the other rows.
                    mMatrix.FlushToDataSource();
                    // Matrix rows are 1-based and data-table rows are 0-based, hence selRow - 1.
                    if (dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, selRow - 1).ToString().Trim() == "")
                    {
                        dDTMatrix.Rows.Remove(selRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    else
                    {
                        sCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, selRow - 1).ToString().Trim();
                        #region Delete DB Params
                        StringBuilder changes = new StringBuilder();
                        // The Code goes through EscapeSql, so a quote inside it stays within the
                        // string literal.
                        changes.Append(@"DELETE FROM ""@ZEDS_VALRULESCONFIG"" ");
                        changes.Append(@" WHERE ""Code""='");
                        changes.Append(EscapeSql(sCode)); changes.Append(@"'");
                        this.SBO_Company.StartTransaction();
                        oRs = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        oRs.DoQuery(changes.ToString());
                        #endregion

                        if (this.SBO_Company.InTransaction)
                        {
                            this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                        }
                        // The data-table row is removed only after the commit, so a failing delete
                        // leaves the line on screen.
                        dDTMatrix.Rows.Remove(selRow - 1);
                        mMatrix.LoadFromDataSource();
                    }
                    if (gotoRow > 0)
                    {
                        mMatrix.SelectRow(gotoRow, true, false);
                        ((SAPbouiCOM.Column)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_CODE)).Cells.Item(gotoRow).Click();
                    }
                    else if (gotoRow == 0 && mMatrix.RowCount > 0)
                    {
                        // The first row was deleted, so whatever is now row 1 is selected,
                        // provided any row is left.
                        gotoRow = 1;
                        mMatrix.SelectRow(gotoRow, true, false);
                        ((SAPbouiCOM.Column)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_CODE)).Cells.Item(gotoRow).Click();
                    }
                    this.SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                return done;
            }
            catch (System.Exception ex)
            {
                // Undoes a delete that started but failed before the commit.
                if (this.SBO_Company.InTransaction) { this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack); }
                HandleException("Unable to delete the Parameter", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (oRs != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs); }
            }
        }

        #region Combobox Functions

        /// <summary>
        /// Refills RuleCmb. It asks QueryHelper for the named resource query, with a flag saying
        /// whether the company database is HANA, and formats it with "ZEDS". Each record adds a
        /// Code/Name pair. With no sSelRule the first entry is selected; otherwise sSelRule is
        /// selected by value, after IsAfterUpdate has been set.
        /// </summary>
        private void PopulateCmbSelectedRules(string sSelRule = "")
        {
            log.Debug("PopulateCmbSelectedRules");

            Recordset oRS = null;
            string resourceName = string.Empty;

            try
            {
                // Values are removed from the last index down, so the indexes still to be removed
                // stay valid.
                int c;
                //Clear the combo
                for (c = cRuleCmb.ValidValues.Count - 1; c >= 0; c += -1)
                {
                    cRuleCmb.ValidValues.Remove(c, BoSearchKey.psk_Index);
                }

                oRS = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                resourceName = QueryHelper.GetResourceQuery("ZEDS_VRULES_CONFIG_PopulateCmbSelectedRules", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                oRS.DoQuery(string.Format(resourceName, "ZEDS"));

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        //Add to combo
                        cRuleCmb.ValidValues.Add(((object)oRS.Fields.Item("Code").Value).ToString(), ((object)oRS.Fields.Item("Name").Value).ToString());
                        oRS.MoveNext();
                    }
                }
                else
                {
                    // With no rule records, the user is told to create a rule definition first,
                    // and nothing is selected.
                    this.SBO_Application.MessageBox("Please enter a validation rule definition entry to get started with configuration!", 1, "Ok", "", "");
                }

                if (sSelRule == "")
                {
                    if (cRuleCmb.ValidValues.Count > 0)
                    { cRuleCmb.SelectExclusive(0, BoSearchKey.psk_Index); }
                }
                else
                {
                    if (cRuleCmb.ValidValues.Count > 0)
                    {
                        IsAfterUpdate = true;
                        // sSelRule must be one of the codes just added, because the combo holds no
                        // other values.
                        cRuleCmb.SelectExclusive(sSelRule, BoSearchKey.psk_ByValue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error Populating Selected Rules ComboBox", ex);
            }
            finally
            {
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Fixed level choices: WARN is shown as Warning and ERR as Error. LoadHDRData reads
        /// U_Validation into ValLevel, and UpdateRuleDefinition writes ValLevel back.
        /// </summary>
        private void PopulateCmbValidationLevel()
        {
            log.Debug("PopulateCmbValidationLevel");

            try
            {
                cVLevCmb.ValidValues.Add("WARN", "Warning");
                cVLevCmb.ValidValues.Add("ERR", "Error");
            }
            catch (System.Exception ex)
            {
                HandleException("Error Populating Validation Level ComboBox", ex);
            }
        }
        #endregion

        #region Load Data
        private void LoadHDRData()
        {
            StringBuilder qry = new StringBuilder();
            qry.Append(string.Empty);
            try
            {
                qry.Append(@"SELECT ");
                qry.Append(@" ""Code"" AS ""SRule"", ""Name"" AS ""RName"", ""U_Validation"" AS ""ValLevel"", ""U_Enabled"" AS ""Enabled"" ");
                qry.Append(@"FROM ""@ZEDS_RULESDEF"" WHERE ""Code""='" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim()) + "'");
                dDT.ExecuteQuery(qry.ToString());
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + qry.ToString());
                HandleException("Error populating matrix", ex);
            }
            finally { }
        }

        /// <summary>
        /// Rebuilds DTMatrix for the rule in DT row 0 and reloads the matrix. With no stored lines
        /// the matrix gets one empty row; otherwise it gets the stored lines plus one empty entry
        /// row. Example: a rule with 3 stored lines ends with 4 matrix rows, and row 4 is blank.
        /// Returns false only after a reported error.
        /// </summary>
        public bool LoadMatrix()
        {
            log.Debug("LoadMatrix");
            StringBuilder qry = new StringBuilder();
            qry.Append(string.Empty);
            try
            {
                // Pending edits are flushed before the rows are cleared; the emptied table is then
                // loaded, so the matrix starts with no rows.
                this.mMatrix.FlushToDataSource();
                while (this.dDTMatrix.Rows.Count > 0) dDTMatrix.Rows.Remove((this.dDTMatrix.Rows.Count - 1));
                this.mMatrix.LoadFromDataSource();

                // CheckQuantity uses the same join as the query below, so a non-zero count means
                // that query returns rows.
                if (CheckQuantity() == 0)
                {
                    // An empty row is still needed, because the combo fillers and the select
                    // handler's click reach cells through row 1 or the last row.
                    mMatrix.AddRow();
                    this.mMatrix.FlushToDataSource();
                }
                else
                {
                    qry.Append(@"SELECT ");
                    // The empty Code column fills the row-number column, while the record's Code
                    // goes to ID so that saves and deletes can target it.
                    qry.Append(@"'' AS ""Code"", T1.""Code"" AS ""ID"", T1.""U_TPID"" AS ""TPID"", ");
                    qry.Append(@"T1.""U_Parameter"" AS ""ParName"",T1.""U_TextValue"" AS ""TxtVal"" FROM  ");
                    qry.Append(@" ""@ZEDS_VALRULESCONFIG"" AS T1 INNER JOIN ""@ZEDS_CFGTYPEPARAMS"" AS T2 ");
                    qry.Append(@"ON T1.""U_Parameter""=T2.""Code"" AND ");
                    // A line belongs to a rule only through its parameter: U_Parameter must match
                    // a @ZEDS_CFGTYPEPARAMS Code whose U_RuleMaster is the rule. AddUpdateEntry
                    // stores no rule code, so this join is what ties saved lines back to their
                    // rule.
                    qry.Append(@" T2.""U_RuleMaster""='" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim()) + @"'");
                    dDTMatrix.ExecuteQuery(qry.ToString());
                    if (!dDTMatrix.IsEmpty)
                    {
                        // Adds the trailing blank row for a new entry; SaveValues skips it while
                        // it is still empty.
                        dDTMatrix.Rows.Add(1);
                    }
                    mMatrix.LoadFromDataSource();
                    mMatrix.AutoResizeColumns();

                    ((SAPbouiCOM.Column)mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_CODE)).Width = 20;
                    ((SAPbouiCOM.Column)mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_CODE)).Editable = false;

                    // These column and selection settings are applied only when stored lines
                    // exist; sorting is switched off on every column.
                    mMatrix.SelectionMode = SAPbouiCOM.BoMatrixSelect.ms_Auto;
                    foreach (SAPbouiCOM.Column column in mMatrix.Columns)
                    {
                        column.TitleObject.Sortable = false;
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + qry.ToString());
                HandleException("Error populating matrix", ex);
                return false;
            }
            finally { }
        }
        /// <summary>
        /// Appends an entry row only when the last row already has a text value, so repeated
        /// presses cannot stack blank rows. Otherwise nothing changes. The new DTMatrix row has all
        /// four value columns cleared, and its empty ID marks it as unsaved for SaveValues.
        /// </summary>
        public void AddNewLine()
        {
            log.Debug("AddNewLine");
            try
            {
                this.SboForm.Freeze(true);
                this.mMatrix.FlushToDataSource();
                // Reads the last DTMatrix row after the flush, so text just typed into the matrix
                // counts.
                if (!string.IsNullOrEmpty(this.dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TXTVAL, this.dDTMatrix.Rows.Count - 1).ToString().Trim()))
                {
                    // With no visible rows, the matrix row is added directly instead of through
                    // DTMatrix.
                    if (this.mMatrix.VisualRowCount == 0)
                    {
                        this.mMatrix.AddRow();
                    }
                    else
                    {
                        this.mMatrix.FlushToDataSource();
                        this.dDTMatrix.Rows.Add(1);
                        this.dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_ID, this.dDTMatrix.Rows.Count - 1, "");
                        this.dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TPID, this.dDTMatrix.Rows.Count - 1, "");
                        this.dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_PARNAME, this.dDTMatrix.Rows.Count - 1, "");
                        this.dDTMatrix.SetValue(DATACOLUMN_DTMATRIX_TXTVAL, this.dDTMatrix.Rows.Count - 1, "");
                        // After the reload, focus goes to the text-value cell of the last row,
                        // which is the new one.
                        this.mMatrix.LoadFromDataSource();
                    }
                    ((SAPbouiCOM.Column)this.mMatrix.Columns.Item(DATACOLUMN_DTMATRIX_TXTVAL)).Cells.Item(this.mMatrix.RowCount).Click();
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error adding row", ex);
            }
            finally { SboForm.Freeze(false); }
        }

        /// <summary>
        /// Counts the stored lines for the rule in DT row 0 through the same join that LoadMatrix
        /// uses. Returns 0 when the query gives no record or fails, and a failure is also shown, so
        /// LoadMatrix then shows a single blank row.
        /// </summary>
        private int CheckQuantity()
        {
            log.Debug("CheckQuantity");
            Recordset rs = null;
            //assume no data
            int iCount = 0;
            StringBuilder qry = new StringBuilder();
            try
            {
                //Check for exisiting config setups
                qry.Append(@"SELECT ");
                qry.Append(@"COUNT(*) AS ""COUNT"" FROM ");
                qry.Append(@" ""@ZEDS_VALRULESCONFIG"" AS T1 INNER JOIN ""@ZEDS_CFGTYPEPARAMS"" AS T2 ");
                qry.Append(@"ON T1.""U_Parameter""=T2.""Code"" AND ");
                qry.Append(@" T2.""U_RuleMaster""='" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim()) + @"'");
                rs = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery(qry.ToString());

                if (rs.RecordCount > 0)
                {
                    rs.MoveFirst();
                    iCount = (int)rs.Fields.Item("COUNT").Value;
                }
                return iCount;
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + qry.ToString());
                HandleException("Error on CheckQuantity.", ex);
                return iCount;
            }
            finally { if (rs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rs); }
        }

        /// <summary>
        /// Refills the valid values of the TP column combo, reached through the cell in row 1. The
        /// values come from the resource query ZEDS_INT_CONFIG_PopulateCmbTP formatted with "ZEDS",
        /// and each record adds its Code as the value and U_DisplayName as the description. The
        /// rule code is not passed in.
        /// </summary>
        private void PopulateCmbTP()
        {
            log.Debug("PopulateCmbTP");

            Recordset oRS = null;
            ComboBox oCombo;
            string resourceName = string.Empty;

            try
            {
                resourceName = QueryHelper.GetResourceQuery("ZEDS_INT_CONFIG_PopulateCmbTP", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                // Needs a row 1 in the matrix; LoadMatrix leaves at least one row.
                oCombo = (SAPbouiCOM.ComboBox)((SAPbouiCOM.Column)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_TPID)).Cells.Item(1).Specific;

                int c;
                //Clear the combo
                for (c = oCombo.ValidValues.Count - 1; c >= 0; c += -1)
                {
                    oCombo.ValidValues.Remove(c, BoSearchKey.psk_Index);
                }

                oRS = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRS.DoQuery(string.Format(resourceName, "ZEDS"));

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        //Add to combo
                        oCombo.ValidValues.Add(((object)oRS.Fields.Item("Code").Value).ToString(), ((object)oRS.Fields.Item("U_DisplayName").Value).ToString());
                        oRS.MoveNext();
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + resourceName);
                HandleException("Error Populating TP ComboBox", ex);
            }
            finally
            {
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Works like PopulateCmbTP for the parameter column, but the resource query receives both
        /// "ZEDS" and the current rule code from DT row 0 as format arguments. Each record adds its
        /// Code with TypeCode as the description.
        /// </summary>
        private void PopulateCmbParameters()
        {
            log.Debug("PopulateCmbParameters");

            Recordset oRS = null;
            ComboBox oCombo;

            string resourceName = string.Empty;

            try
            {
                oCombo = (SAPbouiCOM.ComboBox)((SAPbouiCOM.Column)mMatrix.Columns.Item(MATRIXCOLUMN_MATRIX_PARNAME)).Cells.Item(1).Specific;

                int c;
                //Clear the combo
                for (c = oCombo.ValidValues.Count - 1; c >= 0; c += -1)
                {
                    oCombo.ValidValues.Remove(c, BoSearchKey.psk_Index);
                }

                oRS = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                resourceName = QueryHelper.GetResourceQuery("ZEDS_VRULES_CONFIG_PopulateCmbParameters", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                oRS.DoQuery(string.Format(resourceName, "ZEDS", dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim()));

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        //Add to combo
                        oCombo.ValidValues.Add(((object)oRS.Fields.Item("Code").Value).ToString(), ((object)oRS.Fields.Item("TypeCode").Value).ToString());
                        oRS.MoveNext();
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + resourceName);
                HandleException("Error Populating Parameters ComboBox", ex);
            }
            finally
            {
                if (oRS != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        #endregion

        

        #region Save Data

        /// <summary>
        /// Saves the header and the entered lines in one transaction, after flushing matrix edits
        /// into DTMatrix. Lines with an empty parameter are skipped, a wholly blank last row ends
        /// the loop, and the first failed line stops it. On success the rule combo is refilled with
        /// the current rule kept selected, and the matrix is reloaded so new lines get their IDs.
        /// On failure everything is rolled back and false is returned.
        /// </summary>
        private bool SaveValues()
        {
            string sTPID = string.Empty;
            string sParName = string.Empty;
            string sTxtVal = string.Empty;
            string sMatCode = string.Empty;
            string sQry = string.Empty;
            int iRuleCount = 0;
            bool doEvent = true;
            bool done = false;
            try
            {
                this.mMatrix.FlushToDataSource();

                SBO_Company.StartTransaction();

                if (UpdateRuleDefinition())
                {
                    // Example: rows [ID 5, P1], [ID empty, P2] and a blank last row update record
                    // 5, insert P2 under a new number, then break on the blank row.
                    for (int i = 0; i < dDTMatrix.Rows.Count; i++)
                    {
                        
                        sTPID = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TPID, i).ToString().Trim();
                        sParName = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_PARNAME, i).ToString().Trim();
                        sTxtVal = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_TXTVAL, i).ToString().Trim();
                        sMatCode = dDTMatrix.GetValue(DATACOLUMN_DTMATRIX_ID, i).ToString().Trim();

                        // Only the last row can end the loop as wholly blank. A blank row
                        // elsewhere falls through to the parameter check and is logged and
                        // skipped.
                        if ((i + 1) == dDTMatrix.Rows.Count)
                        {
                            done = true;
                            if (sTPID.Trim() == "" && sTxtVal.Trim() == "" && sParName.Trim() == "")
                            {
                                break;
                            }
                        }
                        //process matrix rows
                        if (sParName.Trim() != "")
                        {
                            // AddUpdateEntry inserts when the ID is empty and updates otherwise.
                            doEvent = AddUpdateEntry(sMatCode, sTPID, sParName, sTxtVal);
                            if (!doEvent) break;
                        }
                        else
                        {
                            log.Debug("No param values exist for current rule!");
                        }
                    }
                }
                else
                {
                    doEvent = false;
                }
                // If UpdateRuleDefinition returns false, for example because the name is empty,
                // doEvent is false. The transaction is then rolled back and the form keeps the
                // edits.
                if (doEvent)
                {
                    if (this.SBO_Company.InTransaction)
                    {
                        this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                    }
                    doEvent = true;
                }
                else
                {
                    if (this.SBO_Company.InTransaction) { this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack); }
                    doEvent = false;
                    return doEvent;
                }

                // Passing the rule code keeps the same rule selected and sets IsAfterUpdate, so
                // the combo handler does not reload on top of the LoadMatrix call that follows.
                PopulateCmbSelectedRules(dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim());
                LoadMatrix();
                return doEvent;
            }
            catch (System.Exception ex)
            {
                if (this.SBO_Company.InTransaction) { this.SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack); }
                doEvent = false;
                HandleException("Error on Saving Values", ex);
                return doEvent;
            }
        }

        private bool UpdateRuleDefinition()
        {
            log.Debug("UpdateRuleDefinition");
            Recordset oRs = null;
            StringBuilder qry = new StringBuilder();
            try
            {
                if (dDT.GetValue(DATACOLUMN_DT_RNAME, 0).ToString().Trim() == "")
                {
                    itmNameTxt.Click();
                    return false;
                }

                qry.Append(@"UPDATE ""@ZEDS_RULESDEF"" ");
                // Every value passes through EscapeSql before it is placed between quotes.
                qry.Append(@" SET ""Name"" = '" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_RNAME, 0).ToString().Trim()) + @"', ""U_Enabled"" = '" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_ENABLED, 0).ToString().Trim()) + @"', ""U_Validation""= '" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_VALLEVEL, 0).ToString().Trim()) + @"'");
                qry.Append(@" WHERE ""Code"" = '" + EscapeSql(dDT.GetValue(DATACOLUMN_DT_SRULE, 0).ToString().Trim()) + "'");
                oRs = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

                oRs.DoQuery(qry.ToString());
                return true;
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + qry.ToString());
                HandleException("Error on UpdateRuleDefinition.", ex);
                return false;
            }
            finally
            { if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs); }
        }

        private bool AddUpdateEntry(string sCode, string sTPID, string sParName, string sTxtVal)
        {
            log.Debug("AddUpdateEntry");
            Recordset oRs = null;
            StringBuilder qry = new StringBuilder();
            try
            {
                if (sCode == "")
                {
                    int iNo = 0;
                    iNo = SequenceHelper.GetNextNo("@ZEDS_VALRULESCONFIG");
                    qry.Append(@"INSERT INTO ""@ZEDS_VALRULESCONFIG""(""Code"",""Name"",""U_TPID"",""U_Parameter"",""U_TextValue"") ");
                    qry.Append(@"VALUES ('" + iNo + @"','" + iNo + @"','" + EscapeSql(sTPID) + @"','" + EscapeSql(sParName) + @"','" + EscapeSql(sTxtVal) + @"')");
                }
                else
                {
                    qry.Append(@"UPDATE ""@ZEDS_VALRULESCONFIG"" ");
                    qry.Append(@" SET ""U_TPID"" = '" + EscapeSql(sTPID) + @"', ""U_Parameter"" = '" + EscapeSql(sParName) + @"', ""U_TextValue""= '" + EscapeSql(sTxtVal) + @"'");
                    qry.Append(@" WHERE ""Code"" = '" + EscapeSql(sCode) + @"'");
                }

                oRs = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRs.DoQuery(qry.ToString());
                return true;
            }
            catch (System.Exception ex)
            {
                log.Debug("Query: " + qry.ToString());
                HandleException("Error on AddUpdateEntry.", ex);
                return false;
            }
            finally
            { if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs); }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; for example, it's becomes
        /// it''s. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        
        #endregion

        /// <summary>
        /// Hook called on form close, before Release; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
    }
}
