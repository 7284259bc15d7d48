/*
 * Runs a form where the user picks a user-defined field for an expense type, gives it a label and
 * a required flag, and passes the result to the owning BRASANIX_ExpenseType form. InitializeObject
 * loads and registers the form. The owner must then call PopulateControls, which fills the
 * field-name combo from the available-UDF table minus names already configured and, when editing,
 * preloads row 0 of the DTHdr data table. Pressing button 1 checks the label and then the field
 * name, against saved rows in the expense UDF table and the owner's grid. It then sends the values
 * to Father.RefreshMatrix and closes the form, after which every COM control wrapper is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SAPbobsCOM;
using SAPbouiCOM;
using welnoTra.BLL;
using melriNex.Helpers;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace melriNex.Forms
{
    public class ZEDS_ETypeField : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Used both as the form's UID constant and as the name of the form XML file loaded in
        /// InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_ETypeField";
        #region constantes
        /// <summary>
        /// The header data table holds a single row (index 0), added in PopulateControls. Every
        /// read and write in this class targets that row, so these column names must match the form
        /// XML.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHdr";
        private const string DATACOLUMN_DTHDR_FNAME = "Fname";
        private const string DATACOLUMN_DTHDR_LABEL = "Label";
        private const string DATACOLUMN_DTHDR_REQ = "Req";
        private const string DATACOLUMN_DTHDR_AUTOCOMP = "AutoComp";

        private const string STATICTEXT_FNAMELBL = "FNameLbl";
        private const string STATICTEXT_LABELLBL = "LabelLbl";

        private const string EDITTEXT_LABELTXT = "LabelTxt";

        private const string CHECKBOX_REQCHK = "ReqChk";
        private const string CHECKBOX_ACOMPCHK = "ACompChk";

        /// <summary>
        /// Item UIDs "1" and "2" are the form's two buttons. Only "1" gets explicit handling, in
        /// HANDLE_ITEM_EVENT_BEFORE.
        /// </summary>
        private const string BUTTON_2 = "2";
        private const string BUTTON_1 = "1";
        private const string COMBOBOX_FNAMECMB = "FNameCmb";
        #endregion

        #region Componentes de la pantalla
        private SAPbouiCOM.DataTable dDTHdr;
        private SAPbouiCOM.Item itmFNameLbl;
        private SAPbouiCOM.StaticText sFNameLbl;
        private SAPbouiCOM.Item itmLabelLbl;
        private SAPbouiCOM.StaticText sLabelLbl;

        private SAPbouiCOM.Item itmLabelTxt;
        private SAPbouiCOM.EditText eLabelTxt;

        private SAPbouiCOM.Item itmReqChk;
        private SAPbouiCOM.CheckBox cReqChk;
        
        private SAPbouiCOM.Item itmACompChk;
        private SAPbouiCOM.CheckBox cACompChk;

        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;

        private SAPbouiCOM.Item itmFNameCmb;
        private SAPbouiCOM.ComboBox cFNameCmb;
        #endregion
        /// <summary>
        /// Code of the record being edited. It stays empty in add mode, and
        /// CheckExpenseType_FieldName uses it to leave the edited record out of the duplicate
        /// count.
        /// </summary>
        private string sFieldID = string.Empty;
        /// <summary>
        /// Grid row of the field being edited in the owner form. It stays 0 in add mode and is
        /// passed to Father for both the duplicate check and RefreshMatrix.
        /// </summary>
        private int iRow = 0;

        /// <summary>
        /// Owner form set by PopulateControls. CheckExpenseType_FieldName, UpdateExpenseTypeField
        /// and AddExpenseTypeField all call into it, so it must be assigned before button 1 is
        /// pressed.
        /// </summary>
        private BRASANIX_ExpenseType Father;

        /// <summary>
        /// Expense type ID the field belongs to. It scopes the duplicate query and is passed back
        /// to Father.RefreshMatrix.
        /// </summary>
        private string sExpenseTypeFather = string.Empty;
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Table names without the "@" prefix, which the queries add when building the FROM clause.
        /// </summary>
        private const string UDT_EXPENSE_AVAILABLE_UDFS = "ZEDS_EXPAVAILUDFS";
        private const string UDT_EXPENSE_UDFS = "ZEDS_EXPENSE_UDFS";
        /// <summary>
        /// Inicialización del Form
        /// </summary>
        public ZEDS_ETypeField() : base() { }
        /// <summary>
        /// Initializes the Forms Instance
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ETypeField Form.");
            // FormXMLFile must be set before the base InitializeObject call, which loads the form
            // definition and creates SboForm.
            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sbNormal, FormUID);

            string ns = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". This will throw if the namespace no longer contains ".Forms".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);

            // Registers the form with the add-on under the key "<form UID>;<namespace>". For
            // example, a UID of F_1 gives "F_1;melriNex". The key uses the namespace trimmed
            // above.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // LoadScreen needs SboForm, so it can only run after the base initialization above.
            this.LoadScreen();
        }
        #region Methods
        /// <summary>
        /// Load screen elements
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ETypeField screen items.");

            // Looks up the data table and each item by UID, and casts Specific to the concrete
            // control type. A UID missing from the form XML throws here.
            dDTHdr          = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            itmFNameLbl     = SboForm.Items.Item(STATICTEXT_FNAMELBL);
            sFNameLbl       = (SAPbouiCOM.StaticText)itmFNameLbl.Specific;
            itmLabelLbl     = SboForm.Items.Item(STATICTEXT_LABELLBL);
            sLabelLbl       = (SAPbouiCOM.StaticText)itmLabelLbl.Specific;
            itmLabelTxt     = SboForm.Items.Item(EDITTEXT_LABELTXT);
            eLabelTxt       = (SAPbouiCOM.EditText)itmLabelTxt.Specific;
            itmReqChk       = SboForm.Items.Item(CHECKBOX_REQCHK);
            cReqChk         = (SAPbouiCOM.CheckBox)itmReqChk.Specific;
            itmACompChk     = SboForm.Items.Item(CHECKBOX_ACOMPCHK);
            cACompChk       = (SAPbouiCOM.CheckBox)itmACompChk.Specific;
            itm2            = SboForm.Items.Item(BUTTON_2);
            b2              = (SAPbouiCOM.Button)itm2.Specific;
            itm1            = SboForm.Items.Item(BUTTON_1);
            b1              = (SAPbouiCOM.Button)itm1.Specific;
            itmFNameCmb     = SboForm.Items.Item(COMBOBOX_FNAMECMB);
            cFNameCmb       = (SAPbouiCOM.ComboBox)itmFNameCmb.Specific;
        }

        /// <summary>
        /// Releases all form controls
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_ETypeField screen items.");

            // Each wrapper is released and nulled in turn. The null checks make a second call
            // harmless, and they skip anything LoadScreen never reached.
            if (dDTHdr != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHdr);
                dDTHdr = null;
            }
            if (itmFNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFNameLbl);
                itmFNameLbl = null;
            }
            if (sFNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sFNameLbl);
                sFNameLbl = null;
            }
            if (itmLabelLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLabelLbl);
                itmLabelLbl = null;
            }
            if (sLabelLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sLabelLbl);
                sLabelLbl = null;
            }
            if (itmLabelTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLabelTxt);
                itmLabelTxt = null;
            }
            if (eLabelTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eLabelTxt);
                eLabelTxt = null;
            }
            if (itmReqChk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmReqChk);
                itmReqChk = null;
            }
            if (cReqChk != null)
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cReqChk);
                cReqChk = null;
            }
            if (itmACompChk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmACompChk);
                itmACompChk = null;
            }
            if (cACompChk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cACompChk);
                cACompChk = null;
            }

            if (itm2 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }
            if (b2 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(b2);
                b2 = null;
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
            if (itmFNameCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFNameCmb);
                itmFNameCmb = null;
            }
            if (cFNameCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cFNameCmb);
                cFNameCmb = null;
            }
        }
        
        /// <summary>
        /// Logs the exception, then shows one text built from Message and the full InnerException
        /// chain, both in the status bar and in a message box with one button. For example, "Load
        /// failed" with an exception "A" wrapping "B" gives "Load failed: A; B; ". With a null
        /// exception only Message is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder lsMessage = new StringBuilder();
            lsMessage.Append(Message);
            if (ex != null)
                lsMessage.Append(": ");
            while (ex != null)
            {
                lsMessage.Append(ex.Message);
                lsMessage.Append("; ");
                ex = ex.InnerException;
            }

            this.SBO_Application.StatusBar.SetText(lsMessage.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            this.SBO_Application.MessageBox(lsMessage.ToString(), 1, "&Ok", "", "");
        }

        private static string EscapeSqlValue(object value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal.
            // Convert.ToString turns a null into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        private static string ToSqlInList(string values)
        {
            // Turns a comma-separated name list into quoted SQL literals. Each part is trimmed and
            // stripped of surrounding quotes, then already-doubled quotes are collapsed before
            // re-escaping, so pre-quoted input is not escaped twice. For example, "U_Cost,
            // 'U_Dept'" becomes "'U_Cost','U_Dept'".
            return string.Join(",", values.Split(',').Select(v => "'" + EscapeSqlValue(v.Trim().Trim('\'').Replace("''", "'")) + "'"));
        }
        #endregion
        #region Handles
        /// <summary>
        /// Sample for the Before events. The following events are defined:
        /// PRINT_EVENT, MENU_CLICK_EVENT, GOT_FOCUS_EVENT, LOST_FOCUS_EVENT, RIGHT_CLICK_EVENT
        /// CLICK_EVENT, ITEM_PRESSED_EVENT, KEY_DOWN_EVENT, COMBO_SELECT_EVENT, LOST_FOCUS_EVENT
        /// VALIDATE_EVENT, MATRIX_LINK_PRESSED_EVENT, MATRIX_COLLAPSE_PRESSED_EVENT, FORMAT_DISPLAY_CHANGED_AFTER_EVENT
        /// MATRIX_LOAD_AFTER_EVENT, MATRIX_SORT_BEFORE_EVENT, MATRIX_SORT_AFTER_EVENT
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            // Only a press of button 1 is validated. Its result becomes
                            // BubbleEvent, and false cancels the press, so a failed check keeps
                            // the form open.
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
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
                // On an exception BubbleEvent keeps the value it had on entry, so the event still
                // proceeds after the error is shown.
                HandleException("Error in handle item event before", ex);
            }
        }
        /// <summary>
        /// Sample for the After events. The following events are defined:
        /// PRINT_EVENT, MENU_CLICK_EVENT, GOT_FOCUS_EVENT, LOST_FOCUS_EVENT, RIGHT_CLICK_EVENT
        /// CLICK_EVENT, ITEM_PRESSED_EVENT, KEY_DOWN_EVENT, COMBO_SELECT_EVENT, LOST_FOCUS_EVENT
        /// VALIDATE_EVENT, MATRIX_LINK_PRESSED_EVENT, MATRIX_COLLAPSE_PRESSED_EVENT, FORMAT_DISPLAY_CHANGED_AFTER_EVENT
        /// MATRIX_LOAD_AFTER_EVENT, MATRIX_SORT_BEFORE_EVENT, MATRIX_SORT_AFTER_EVENT
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        string lsItemUID = pVal.ItemUID;
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                    // On close, OnFormClose runs first and Release second, since the controls are
                    // not used after they are released.
                    case BoEventTypes.et_FORM_CLOSE:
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
                HandleException("Error in handle item event after", ex);
            }
        }
        /// <summary>
        /// Stores this form's UID in the shared ManageChild instance's sgMenuEntityForm.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild oModalManage = ManageChild.GetInstance();
            oModalManage.sgMenuEntityForm = SboForm.UniqueID;
        }
        #region Populate Controls
        /// <summary>
        /// Prepares the form after InitializeObject. An actionType of exactly "Add" opens it empty
        /// for a new field. Any other value opens it for editing, using row, sExpTypeFieldID and
        /// the s* values. sConfiguredUDFs is a comma-separated list of field names to leave out of
        /// the combo.
        /// </summary>
        public void PopulateControls(BRASANIX_ExpenseType father, int row, string sExpTypeID, string sExpTypeFieldID, string actionType, string sFName = "", string sLabel = "", string sReq = "", string sAComp = "", string sConfiguredUDFs = "")
        {
            log.Debug("Populating ZEDS_ETypeField controls.");
            SetAsModal();
            Father = father;
            sExpenseTypeFather = sExpTypeID;

            try
            {
                // Freezing stops the form redrawing during the setup steps below. The finally
                // block always unfreezes it, even after an error.
                SboForm.Freeze(true);

                itmACompChk.Visible = false;

                // Creates row 0 of DTHdr. LoadHDRData and every later GetValue read index 0, so
                // this must happen before any of them.
                dDTHdr.Rows.Add();

                LoadComboFieldName(sConfiguredUDFs);

                // The combo was filled while AffectsFormMode was false (set in LoadComboFieldName)
                // so that filling it would not change the mode. From here on, a user selection
                // counts as a change again.
                itmFNameCmb.AffectsFormMode = true;
                SboForm.Mode = BoFormMode.fm_ADD_MODE;

                if (actionType == "Add")
                {
                    SboForm.Title = "Expense Type - New Field";
                }
                else
                {
                    iRow = row;
                    SboForm.Title = "Expense Type - Edit Field";
                    // OK mode is set again after the data load and the focus change, so the form
                    // opens unchanged. Until the user edits something and the form enters update
                    // mode, button 1 passes through without validation or saving.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                    sFieldID = sExpTypeFieldID;
                    LoadHDRData(sFName, sLabel, sReq, sAComp);
                    itmLabelTxt.Click();
                    // The field name cannot change while editing. Only the label and flags can be
                    // edited.
                    itmFNameCmb.Enabled = false;
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        /// <summary>
        /// Load Field Name combobox
        /// </summary>
        private void LoadComboFieldName(string sConfiguredUDFs)
        {
            log.Debug("Populating combobox Field Name.");
            SAPbobsCOM.Recordset rst = null;
            try
            {
                itmFNameCmb.AffectsFormMode = false;
                StringBuilder sbQry = new StringBuilder();
                sbQry.Append("SELECT \"Code\",\"U_FieldName\" FROM \"@");
                sbQry.Append(UDT_EXPENSE_AVAILABLE_UDFS);
                sbQry.Append("\"");
                if (sConfiguredUDFs.Trim() != "")
                {
                    sbQry.Append(" WHERE \"U_FieldName\" NOT IN(" + ToSqlInList(sConfiguredUDFs) + ")");
                }

                //Filter for the Field Names added to prevent the selection of these fields
                rst = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rst.DoQuery(sbQry.ToString());

                // With no matching rows the combo stays empty and nothing is selected. The field
                // name in DTHdr then stays empty.
                if (rst.RecordCount > 0)
                {
                    rst.MoveFirst();
                    while (!rst.EoF)
                    {
                        cFNameCmb.ValidValues.Add(rst.Fields.Item("U_FieldName").Value.ToString(), rst.Fields.Item("U_FieldName").Value.ToString());
                        rst.MoveNext();
                    }
                }
                if (cFNameCmb.ValidValues.Count > 0)
                {
                    // Selects the first entry by position (index 0), not by value.
                    cFNameCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadComboFieldName", ex);
            }
            finally
            {
                // The recordset is released in finally so the COM object is freed on both success
                // and error.
                if (rst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }
        /// <summary>
        /// Loads the header data into the controls
        /// </summary>
        /// <param name="sFName"></param>
        /// <param name="sLabel"></param>
        /// <param name="sReq"></param>
        /// <param name="sAComp"></param>
        private void LoadHDRData(string sFName, string sLabel, string sReq, string sAComp)
        {
            log.Debug("LoadHDRData.");
            try
            {
                dDTHdr.SetValue(DATACOLUMN_DTHDR_AUTOCOMP, 0, sAComp);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_FNAME, 0, sFName);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_LABEL, 0, sLabel);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_REQ, 0, sReq);
            }
            catch (Exception ex)
            {
                HandleException("Error loading Header data", ex);
            }
        }

        #endregion
        #region Item Event
        /// <summary>
        /// Sample Event Filter must be manually added in Initialize
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Sample Event Filter must be manually added in Initialize
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Returns true to let the press go on and false to cancel it. Update and add modes apply
        /// the same checks: the label must not be blank after trimming, and
        /// CheckExpenseType_FieldName must return true. On success the values go to Father and the
        /// form is closed inside this before-event. Any other mode returns true without doing
        /// anything.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
                bool bRC = true;
                try
                {
                    if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        if (dDTHdr.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString().Trim() == "")
                        {
                            SBO_Application.StatusBar.SetText("Must enter the Label field", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            bRC = false;
                        }
                        else
                        {
                            if(CheckExpenseType_FieldName())
                            {
                                // The return value of UpdateExpenseTypeField is not checked. The
                                // form closes even if the call reported an error.
                                UpdateExpenseTypeField();
                                SboForm.Close();
                                bRC = true;
                            }
                            else
                            {
                                SBO_Application.StatusBar.SetText("The Field Name already exist for the Expense Type", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                bRC = false;                           
                            }
                        }

                    }
                    else if (SboForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        if (dDTHdr.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString().Trim() == "")
                        {
                            SBO_Application.StatusBar.SetText("Must enter the Label field", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            bRC = false;
                        }
                        else
                        {
                            if(CheckExpenseType_FieldName())
                            {
                                // As with the update path, the form closes whether or not
                                // AddExpenseTypeField succeeded.
                                AddExpenseTypeField();
                                SboForm.Close();
                                bRC = true;
                            }
                            else
                            {
                                SBO_Application.StatusBar.SetText("The Field Name already exist for the Expense Type", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                bRC = false;                           
                            }
                        }
                    }
                    return bRC;
            }
                catch (Exception ex)
                {
                    HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                    // Any error cancels the press, so the form stays open.
                    return false;
                }
        }

        #endregion
        #region Adding & Updating
        /// <summary>
        /// Returns true when the chosen field name is free to use, despite the bExist name. It
        /// first counts saved rows in the expense UDF table with the same field name and expense
        /// type, leaving out the row whose Code equals sFieldID. Only when that count is 0 does it
        /// ask Father about unsaved grid rows. An error or an empty result returns false.
        /// </summary>
        private bool CheckExpenseType_FieldName()
        {
            log.Debug("CheckExpenseType_FieldName");
            SAPbobsCOM.Recordset rst = null;
            StringBuilder sbQry;
            int i = 0;
            bool bExist = false;
            string sActionType = "";
            try
            {
                // The action type tells Father whether iRow is a row being edited, which the grid
                // check must skip, or a new one.
                if (SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    sActionType = "Add";
                }
                else
                {
                    sActionType = "Update";
                    //Filter for validating not include the data row selected to update
                }
                sbQry = new StringBuilder();

                sbQry.Append(@"SELECT COUNT(""Name"")AS ""Count"" ");
                sbQry.Append(@"FROM ""@");
                sbQry.Append(UDT_EXPENSE_UDFS);
                sbQry.Append(@""" ");
                sbQry.Append(@"WHERE ""U_FieldName""='");
                sbQry.Append(EscapeSqlValue(dDTHdr.GetValue(DATACOLUMN_DTHDR_FNAME, 0)));
                sbQry.Append("' AND \"U_ExpenseType\"='");
                sbQry.Append(EscapeSqlValue(sExpenseTypeFather));
                sbQry.Append("' AND ");
                // Leaves out the record being edited. For example, editing Code "5" with its own
                // name unchanged finds no other row, so the count is 0. In add mode sFieldID is
                // empty.
                sbQry.Append(@"""Code"" <> '");
                sbQry.Append(EscapeSqlValue(sFieldID));
                sbQry.Append("'");

                rst = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rst.DoQuery(sbQry.ToString());

                if (rst.Fields.Count > 0)
                {
                    rst.MoveFirst();
                    // The count is parsed from its text form, which works for whichever numeric
                    // type the database returns.
                    i = int.Parse(rst.Fields.Item("Count").Value.ToString());
                    //Checking if there´s records for that field name
                    if (i == 0)
                    {
                        bExist = true;
                        //Checking if the FieldName was not add to the grid
                        bExist = Father.CheckExpenseType_FieldName(dDTHdr.GetValue(DATACOLUMN_DTHDR_FNAME, 0).ToString().Trim(), sFieldID, sActionType, iRow);
                    }
                    else
                    {
                        bExist = false;
                    }
                }
                else
                {
                    bExist = false;
                }
                return bExist;
            }
            catch (Exception ex)
            {
                HandleException("Error Checking Expense Type Field Name", ex);
                return false;
            }
            finally
            {
                if (rst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }
        /// <summary>
        /// Updates the Expense Type Field
        /// </summary>
        /// <returns></returns>
        private bool UpdateExpenseTypeField()
        {
            log.Debug("UpdateExpenseTypeField.");
            SAPbobsCOM.Recordset rst = null;
            StringBuilder sbQry;
            string sUDFType = string.Empty;
            try
            {
                sUDFType = GetUDFType();
                sbQry = new StringBuilder();
                Father.RefreshMatrix(sExpenseTypeFather, iRow, dDTHdr.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString(), dDTHdr.GetValue(DATACOLUMN_DTHDR_REQ, 0).ToString(), dDTHdr.GetValue(DATACOLUMN_DTHDR_FNAME, 0).ToString(), dDTHdr.GetValue(DATACOLUMN_DTHDR_AUTOCOMP, 0).ToString(), sUDFType, "Update");
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error updating Expense Type Field", ex);
                return false;
            }
            finally
            {
                if (rst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }

        /// <summary>
        /// Adds a new expense type field
        /// </summary>
        /// <returns></returns>
        private bool AddExpenseTypeField()
        {
            log.Debug("AddExpenseTypeField.");
            string sReq = string.Empty;
            string sAComp = string.Empty;
            string sUDFType = string.Empty;
            try
            {
                sUDFType = GetUDFType();
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_REQ, 0).ToString().Trim() == "Y")
                {
                    sReq = "Y";
                }
                else
                {
                    sReq = "N";
                }
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_AUTOCOMP, 0).ToString().Trim() == "Y")
                {
                    sAComp = "Y";
                }
                else
                {
                    sAComp = "N";
                }
                Father.RefreshMatrix(sExpenseTypeFather, iRow, dDTHdr.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString(), sReq, dDTHdr.GetValue(DATACOLUMN_DTHDR_FNAME, 0).ToString(), sAComp, sUDFType, "Add");

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error adding Expense Type Field", ex);
                return false;
            }
        }
        /// <summary>
        /// Gets the UDF type for the selected field in User Defined Fields in SBO
        /// </summary>
        /// <returns></returns>
        private string GetUDFType()
        {
            log.Debug("GetUDFType.");
            SAPbobsCOM.Recordset rst = null;
            StringBuilder sbQry;
            string sType = "";
            try
            {
                string _query = QueryHelper.GetResourceQuery("ZEDS_ETypeField_GetUDFType", base.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);


                rst = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The field name is escaped before formatting, since string.Format puts it
                // straight into the SQL text.
                rst.DoQuery(string.Format(_query, EscapeSqlValue(dDTHdr.GetValue(DATACOLUMN_DTHDR_FNAME, 0).ToString().Trim())));

                if (rst.Fields.Count > 0)
                {
                    rst.MoveFirst();
                    sType = rst.Fields.Item("U_Type").Value.ToString();
                }
                return sType;
            }
            catch (Exception ex)
            {
                HandleException("Error getting field type", ex);
                return sType;
            }
            finally
            {
                if (rst != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rst);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Only logs. It is called before Release when the form closes.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
    }
}
