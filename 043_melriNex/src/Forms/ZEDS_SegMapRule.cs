/*
 * Runs a modal dialog where the user edits the mapping rule for one segment or dimension row of a
 * parent setup form, and hands the result back to that form. InitializeObject must run first: it
 * loads the form, registers it with the add-on and binds the item fields that every later method
 * uses. PopulateControls then fills a single-row data table with the row's values and fills the
 * Source combo. The combos cascade: picking a Source rebuilds the Rule list, and picking a Rule
 * rebuilds the Default Value list, sometimes from a database query. Pressing OK passes the data
 * table and row id back to the parent and closes the form, and the close event unregisters the
 * form and frees its COM wrappers.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using log4net;
using SAPbobsCOM;
using SAPbouiCOM;

using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// Event handling comes through the overridden HANDLE_ITEM_EVENT_BEFORE/AFTER hooks of the base
    /// form. All rule data lives in row 0 of the DTRULE data table, not in separate fields.
    /// </summary>
    public class ZEDS_SegMapRule : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Passed as the form XML file name when the base class is initialised.
        /// </summary>
        public const string FORM_ID = "ZEDS_SegMapRule";

        /// <summary>
        /// Data table defined in the form XML. PopulateControls adds exactly one row, and every
        /// read and write in this class uses row index 0.
        /// </summary>
        private const string DATATABLE_DTRULE = "DTRULE";
        private const string DATACOLUMN_DTRULE_SEGDIM = "SegDim";
        private const string DATACOLUMN_DTRULE_SOURCE = "Source";
        private const string DATACOLUMN_DTRULE_RULE = "Rule";
        private const string DATACOLUMN_DTRULE_DEFVAL = "DefVal";
        private const string DATACOLUMN_DTRULE_CODE = "Code";
        /// <summary>
        /// Holds the row type. Only "Dim" and "Seg" are compared against, and "Dim" switches the
        /// form to dimension wording and options.
        /// </summary>
        private const string DATACOLUMN_DTRULE_TYPE = "Type";
        /// <summary>
        /// Description of the chosen default value. It is written from the Default Value combo's
        /// selected description and cleared whenever no value can apply.
        /// </summary>
        private const string DATACOLUMN_DTRULE_VALUEDES = "ValueDes";

        private const string BUTTON_1 = "1"; //OK
        private const string BUTTON_2 = "2"; //Cancel
        private const string STATICTEXT_SRCLBL = "SrcLbl";
        private const string STATICTEXT_RULELBL = "RuleLbl";
        private const string STATICTEXT_DEFVALLBL = "DefValLbl";
        private const string STATICTEXT_SEGLBL = "SegLbl";
        private const string EDITTEXT_SEGTXT = "SegTxt";
        private const string COMBOBOX_SRCCMB = "SrcCmb";
        private const string COMBOBOX_RULECMB = "RuleCmb";
        private const string COMBOBOX_DEFVALCMB = "DefValCmb";
        /// <summary>
        /// LoadCmbRule and LoadCmbDefaultValue click this item to move focus off a combo just
        /// before that combo is disabled.
        /// </summary>
        private const string EDITTEXT_DUMTXT = "DumTxt"; //Dummy space to make the combo default value value unselectable

        /// <summary>
        /// COM wrapper for the DTRULE table. It is bound in LoadScreen and passed whole to the
        /// parent form when OK is pressed.
        /// </summary>
        private DataTable dDTRULE;
        /// <summary>
        /// Each Item field is paired with its typed Specific wrapper. Both are fetched in
        /// LoadScreen and released one by one in Release.
        /// </summary>
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;
        private Item itmSrcLbl;
        private StaticText sSrcLbl;
        private Item itmRuleLbl;
        private StaticText sRuleLbl;
        private Item itmDefValLbl;
        private StaticText sDefValLbl;
        private Item itmSegLbl;
        private StaticText sSegLbl;
        private Item itmSegTxt;
        private EditText eSegTxt;
        private Item itmSrcCmb;
        private ComboBox cSrcCmb;
        private Item itmRuleCmb;
        private ComboBox cRuleCmb;
        private Item itmDefValCmb;
        private ComboBox cDefValCmb;
        private Item itmDumTxt;
        private EditText eDumTxt;

        /// <summary>
        /// Parent form that receives the edited row. It is set only in PopulateControls, so
        /// pressing OK before that call throws inside the OK handler.
        /// </summary>
        private welnoTra_QPSetup Father;
        /// <summary>
        /// Row index in the parent that this rule belongs to. It is sent back unchanged with the
        /// data table.
        /// </summary>
        private int iFatherRowId = 0;
        #region Initialization
        public ZEDS_SegMapRule()
        {
        }
        /// <summary>
        /// Must be called before PopulateControls, because it creates the SBO form and fills every
        /// item field through LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_SegMapRule Form.");
            base.FormXMLFile = FORM_ID;
            //The second argument always be en.SboFormTypes.un
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.un, FormUID);

            //This is to let the systen know that this form is the sub form modal of which form.
            string sNameSpace = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so
            // "melriNex.Forms" becomes "melriNex". If the namespace
            // ever lacks ".Forms", IndexOf returns -1 and Remove throws.
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);
            // Registers the form under a key of its unique form id plus the root namespace, for
            // example "F_20;melriNex", so the add-on can route this form's events here.
            ParentAddOn.SBOForms.Add(base.SboForm.UniqueID + ";" + sNameSpace, this);
            // Runs after the base call because the items can only be looked up once base.SboForm
            // exists.
            LoadScreen();
        }
        /// <summary>
        /// Looks up each item by its XML id and casts its Specific object. An id missing from the
        /// form XML makes Items.Item throw, and this method has no handler of its own.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_SegMapRule screen items.");
            dDTRULE = base.SboForm.DataSources.DataTables.Item(DATATABLE_DTRULE);
            itm1 = base.SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;
            itm2 = base.SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;
            itmSrcLbl = base.SboForm.Items.Item(STATICTEXT_SRCLBL);
            sSrcLbl = (StaticText)itmSrcLbl.Specific;
            itmRuleLbl = base.SboForm.Items.Item(STATICTEXT_RULELBL);
            sRuleLbl = (StaticText)itmRuleLbl.Specific;
            itmDefValLbl = base.SboForm.Items.Item(STATICTEXT_DEFVALLBL);
            sDefValLbl = (StaticText)itmDefValLbl.Specific;
            itmSegLbl = base.SboForm.Items.Item(STATICTEXT_SEGLBL);
            sSegLbl = (StaticText)itmSegLbl.Specific;
            itmSegTxt = base.SboForm.Items.Item(EDITTEXT_SEGTXT);
            eSegTxt = (EditText)itmSegTxt.Specific;
            itmSrcCmb = base.SboForm.Items.Item(COMBOBOX_SRCCMB);
            cSrcCmb = (ComboBox)itmSrcCmb.Specific;
            itmRuleCmb = base.SboForm.Items.Item(COMBOBOX_RULECMB);
            cRuleCmb = (ComboBox)itmRuleCmb.Specific;
            itmDefValCmb = base.SboForm.Items.Item(COMBOBOX_DEFVALCMB);
            cDefValCmb = (ComboBox)itmDefValCmb.Specific;
            itmDumTxt = base.SboForm.Items.Item(EDITTEXT_DUMTXT);
            eDumTxt = (EditText)itmDumTxt.Specific;
        }
        /// <summary>
        /// Releases each COM wrapper and sets the field to null. The null checks let a second call
        /// skip objects that are already gone. It is called from the form-close branch of
        /// HANDLE_ITEM_EVENT_AFTER, after OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_SegMapRule screen items.");
            if (dDTRULE != null)
            {
                Marshal.ReleaseComObject(dDTRULE);
                dDTRULE = null;
            }
            if (itm1 != null)
            {
                Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }
            if (b1 != null)
            {
                Marshal.ReleaseComObject(b1);
                b1 = null;
            }
            if (itm2 != null)
            {
                Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }
            if (b2 != null)
            {
                Marshal.ReleaseComObject(b2);
                b2 = null;
            }
            if (itmSrcLbl != null)
            {
                Marshal.ReleaseComObject(itmSrcLbl);
                itmSrcLbl = null;
            }
            if (sSrcLbl != null)
            {
                Marshal.ReleaseComObject(sSrcLbl);
                sSrcLbl = null;
            }
            if (itmRuleLbl != null)
            {
                Marshal.ReleaseComObject(itmRuleLbl);
                itmRuleLbl = null;
            }
            if (sRuleLbl != null)
            {
                Marshal.ReleaseComObject(sRuleLbl);
                sRuleLbl = null;
            }
            if (itmDefValLbl != null)
            {
                Marshal.ReleaseComObject(itmDefValLbl);
                itmDefValLbl = null;
            }
            if (sDefValLbl != null)
            {
                Marshal.ReleaseComObject(sDefValLbl);
                sDefValLbl = null;
            }
            if (itmSegLbl != null)
            {
                Marshal.ReleaseComObject(itmSegLbl);
                itmSegLbl = null;
            }
            if (sSegLbl != null)
            {
                Marshal.ReleaseComObject(sSegLbl);
                sSegLbl = null;
            }
            if (itmSegTxt != null)
            {
                Marshal.ReleaseComObject(itmSegTxt);
                itmSegTxt = null;
            }
            if (eSegTxt != null)
            {
                Marshal.ReleaseComObject(eSegTxt);
                eSegTxt = null;
            }
            if (itmSrcCmb != null)
            {
                Marshal.ReleaseComObject(itmSrcCmb);
                itmSrcCmb = null;
            }
            if (cSrcCmb != null)
            {
                Marshal.ReleaseComObject(cSrcCmb);
                cSrcCmb = null;
            }
            if (itmRuleCmb != null)
            {
                Marshal.ReleaseComObject(itmRuleCmb);
                itmRuleCmb = null;
            }
            if (cRuleCmb != null)
            {
                Marshal.ReleaseComObject(cRuleCmb);
                cRuleCmb = null;
            }
            if (itmDefValCmb != null)
            {
                Marshal.ReleaseComObject(itmDefValCmb);
                itmDefValCmb = null;
            }
            if (cDefValCmb != null)
            {
                Marshal.ReleaseComObject(cDefValCmb);
                cDefValCmb = null;
            }
        }
        /// <summary>
        /// Logs the error, then shows one text both on the status bar and in a message box. The
        /// text chains the message and every inner exception. For example, "LoadCmbValue" with
        /// exception "A" wrapping "B" gives "LoadCmbValue: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            base.SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            base.SBO_Application.MessageBox(sb.ToString());
        }
        #endregion
        #region Handle Events
        /// <summary>
        /// Routes before-events. Presses on buttons 1 and 2 go to their own handlers, whose return
        /// value decides whether the event goes on. Anything else goes to the explicit handler,
        /// which lets it through. If an exception is caught, BubbleEvent keeps the value it came in
        /// with.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                // The parent is updated here, while the form and its data table
                                // are still open. The close itself happens in the after-event.
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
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
        /// <summary>
        /// Routes after-events. Button presses and the three combo selections go to their handlers,
        /// and form close runs the cleanup. Other events fall through to the explicit handler.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_SRCCMB:
                                // A Source selection rebuilds the Rule list, which in turn drives
                                // the Default Value list through the Rule combo's own selection
                                // event.
                                BubbleEvent = COMBOBOX_SRCCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_RULECMB:
                                BubbleEvent = COMBOBOX_RULECMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_DEFVALCMB:
                                BubbleEvent = COMBOBOX_DEFVALCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose clears the shared registration first, then Release frees the
                        // COM objects. After this branch the item fields are null.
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
        #endregion

        #region Open Form Handler
        /// <summary>
        /// Stores this form's unique id in the shared ManageChild instance. ClearModal empties that
        /// slot again when the form closes.
        /// </summary>
        private void SetAsModal()
        {
            //For those that need to communicate back. 
            ManageChild mgrChild = ManageChild.GetInstance();
            mgrChild.sgSegDimMappingRule = base.SboForm.UniqueID;
        }
        /// <summary>
        /// Fills the dialog for one parent row. The data table must be empty on entry, because a
        /// row is added and only row 0 is written. It is expected to run once, right after
        /// InitializeObject.
        /// </summary>
        public void PopulateControls(welnoTra_QPSetup father, int iRowId, string sCode, string sType, string sSegDim, string sSource, string sRule, string sDefValue)
        {
            log.Debug("Populating ZEDS_SegMapRule controls.");
            bool isDimension = false;
            // Called outside the try block, so a failure here reaches the caller instead of
            // HandleException.
            SetAsModal();
            try
            {
                // Freezing the form stops it from redrawing while the title and label text are
                // changed.
                base.SboForm.Freeze(true);
                if (sType == "Dim")
                {
                    isDimension = true;
                    // Only a "Dim" type changes the text. For example, a title such as "Segment
                    // Mapping Rule" becomes "Dimension Mapping Rule". Any other type keeps the XML
                    // captions.
                    base.SboForm.Title = base.SboForm.Title.Replace("Segment", "Dimension");
                    sSegLbl.Caption = "Dimension";
                }
                base.SboForm.Freeze(false);

                iFatherRowId = iRowId;
                Father = father;

                // Adds the single row that every later read and write treats as index 0.
                dDTRULE.Rows.Add();
                dDTRULE.SetValue(DATACOLUMN_DTRULE_CODE, 0, sCode);
                dDTRULE.SetValue(DATACOLUMN_DTRULE_TYPE, 0, sType);
                dDTRULE.SetValue(DATACOLUMN_DTRULE_SEGDIM, 0, sSegDim);
                // isDimension is passed explicitly, so the optional parameter's default of true is
                // never used from here. A "Dim" row gets five source options and any other type
                // gets three.
                LoadCmbSource(sSource, isDimension);
                // An empty rule or default value is not written, so that column keeps whatever
                // value the new row started with.
                if (sRule != "")
                {
                    dDTRULE.SetValue(DATACOLUMN_DTRULE_RULE, 0, sRule);
                }
                if (sDefValue != "")
                {
                    dDTRULE.SetValue(DATACOLUMN_DTRULE_DEFVAL, 0, sDefValue);
                }

                // With AffectsFormMode off, edits in these four items do not switch the form out
                // of the OK mode set just below. That mode is one of the two the OK handler
                // accepts.
                itmRuleCmb.AffectsFormMode = false;
                itmSrcCmb.AffectsFormMode = false;
                itmDefValCmb.AffectsFormMode = false;
                itmSegTxt.AffectsFormMode = false;
                base.SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }
        #endregion

        #region Handle Individual Events
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        /// <summary>
        /// Sends the data table back to the parent only in OK or Update mode. It always returns
        /// true, so the press goes on to the after-event, which closes the form.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            if (base.SboForm.Mode == BoFormMode.fm_OK_MODE || base.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // Passes the live data table wrapper, not a copy of its values, together with the
                // row index captured in PopulateControls.
                Father.UpdateExpenseGLMapping(dDTRULE, iFatherRowId);
            }
            return true;
        }
        /// <summary>
        /// Closes the form explicitly. This raises the form-close event handled in
        /// HANDLE_ITEM_EVENT_AFTER.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            base.SboForm.Close();
            return true;
        }
        /// <summary>
        /// Cancel adds no logic of its own. Returning true lets the platform's default handling of
        /// the button go ahead.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        /// <summary>
        /// Rebuilds the Rule list for the newly selected source. A failure is reported and returns
        /// false, which stops the event from going on.
        /// </summary>
        public bool COMBOBOX_SRCCMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_SRCCMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                LoadCmbRule(cSrcCmb.Selected.Value);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("COMBOBOX_SRCCMB_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
        }
        /// <summary>
        /// Rebuilds the Default Value list for the newly selected rule, and the Default Value
        /// column is cleared as part of that rebuild.
        /// </summary>
        public bool COMBOBOX_RULECMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_RULECMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                LoadCmbDefaultValue(cRuleCmb.Selected.Value);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("COMBOBOX_RULECMB_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
        }
        /// <summary>
        /// Copies the trimmed description of the chosen default value into the ValueDes column. The
        /// value itself is not written here.
        /// </summary>
        public bool COMBOBOX_DEFVALCMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_DEFVALCMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                dDTRULE.SetValue(DATACOLUMN_DTRULE_VALUEDES, 0, cDefValCmb.Selected.Description.Trim());
                return true;
            }
            catch (Exception ex)
            {
                HandleException("COMBOBOX_DEFVALCMB_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
        }
        #endregion

        #region Combo Box Population
        /// <summary>
        /// Rebuilds the Source list from scratch, then selects either the given value or the first
        /// entry. If the value is not in the list, for example "Prompt" on a non-dimension row,
        /// Select throws and the error is reported through HandleException.
        /// </summary>
        private void LoadCmbSource(string pSelectedVal = "", bool bIsDimension = true)
        {
            log.Debug("Loading Sources.");
            try
            {
                // Removes entries from the last index down, because each removal shifts the
                // positions of the entries after it.
                for (int index = cSrcCmb.ValidValues.Count - 1; index >= 0; index += -1)
                {
                    cSrcCmb.ValidValues.Remove(index, BoSearchKey.psk_Index);
                }

                cSrcCmb.ValidValues.Add("From User", "From User");
                cSrcCmb.ValidValues.Add("From Type", "From Type");
                // Only dimension rows get the Prompt and Ignore sources. The value "Prompt" is
                // shown to the user as "Prompt User".
                if (bIsDimension)
                {
                    cSrcCmb.ValidValues.Add("Prompt", "Prompt User");
                    cSrcCmb.ValidValues.Add("Ignore", "Ignore");
                }

                cSrcCmb.ValidValues.Add("Fixed", "Fixed");
                // An empty value means no prior source was stored, so the first entry, "From
                // User", is selected.
                if (pSelectedVal != "")
                {
                    cSrcCmb.Select(pSelectedVal, BoSearchKey.psk_ByValue);
                }
                else
                {
                    cSrcCmb.Select(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbSource", ex);
            }
        }
        /// <summary>
        /// Rebuilds the Rule list for a source. The combo is left enabled only when the user has a
        /// real choice. For example, "From User" on a "Dim" row offers Assigned and Default and
        /// stays enabled, while "Fixed" offers only Assigned and is disabled.
        /// </summary>
        private void LoadCmbRule(string pSelectedSource = "")
        {
            log.Debug("LoadCmbRule");
            bool haveRropDown = false;
            try
            {
                // Enabled first so the list can be changed and selected. The final enabled state
                // is set at the end of the method.
                itmRuleCmb.Enabled = true;
                for (int index = cRuleCmb.ValidValues.Count - 1; index >= 0; index += -1)
                {
                    cRuleCmb.ValidValues.Remove(index, BoSearchKey.psk_Index);
                }

                // A source that is not listed here adds no entries, so Select(0) below throws and
                // the error goes to HandleException.
                switch (pSelectedSource)
                {
                    case "From User":
                        if (dDTRULE.GetValue(DATACOLUMN_DTRULE_TYPE, 0).ToString().Trim() == "Dim")
                        {
                            cRuleCmb.ValidValues.Add("Assigned", "Assigned");
                        }
                        cRuleCmb.ValidValues.Add("Default", "Default");
                        haveRropDown = true;
                        break;
                    case "From Type":
                        cRuleCmb.ValidValues.Add("Type Specific", "Type Specific");
                        break;
                    // The Prompt source depends on the row type read back from the data table: a
                    // "Dim" row gets two choices, and any other row gets a single Default entry.
                    case "Prompt":
                        if (dDTRULE.GetValue(DATACOLUMN_DTRULE_TYPE, 0).ToString().Trim() == "Dim")
                        {
                            cRuleCmb.ValidValues.Add("Required Field", "Required Field");
                            cRuleCmb.ValidValues.Add("Optional Field", "Optional Field");
                            haveRropDown = true;
                        }
                        else
                        {
                            cRuleCmb.ValidValues.Add("Default", "Default");
                        }
                        break;
                    case "Ignore":
                        cRuleCmb.ValidValues.Add("No", "No");
                        break;
                    case "Fixed":
                        cRuleCmb.ValidValues.Add("Assigned", "Assigned");
                        break;
                    default:
                        break;
                }
                // Always selects the first rule, so a source with a single rule picks it
                // automatically.
                cRuleCmb.Select(0, BoSearchKey.psk_Index);

                //Need this to remove the cursor in the combo box
                if (!haveRropDown)
                {
                    itmDumTxt.Click();
                }
                // Disabling comes after the dummy click, so focus has already left the combo when
                // it is locked.
                itmRuleCmb.Enabled = haveRropDown;
            }
            catch (Exception ex)
            {
                HandleException("Loading Rule combobox", ex);
            }
        }
        /// <summary>
        /// Rebuilds the Default Value list for a rule and clears the stored default first. Only the
        /// Assigned and Default rules load a list from the database and leave the combo enabled.
        /// Every other rule leaves at most one fixed entry, with the combo disabled.
        /// </summary>
        private void LoadCmbDefaultValue(string pSelectedRule = "")
        {
            log.Debug("LoadCmbDefaultValue");
            bool haveSqlProcess = false;
            string sSQL = "";
            try
            {
                itmDefValCmb.Enabled = true;
                for (int index = cDefValCmb.ValidValues.Count - 1; index >= 0; index += -1)
                {
                    cDefValCmb.ValidValues.Remove(index, BoSearchKey.psk_Index);
                }
                // Clears the old default so a value chosen under a previous rule cannot stay once
                // the rule changes.
                dDTRULE.SetValue(DATACOLUMN_DTRULE_DEFVAL, 0, "");

                switch (pSelectedRule)
                {
                    case "Assigned":
                    case "Default":
                        // A "Seg" row reads segment values keyed by the row's code. Any other type
                        // reads distribution-rule codes for that dimension code, filtered to rows
                        // whose U_ZEDS_WebAbv is 'Y'.
                        if (dDTRULE.GetValue(DATACOLUMN_DTRULE_TYPE, 0).ToString().Trim() == "Seg")
                        {
                            // The code is trimmed and any single quote in it is doubled before it
                            // goes into the string literal. For example, a code of O'B becomes
                            // 'O''B' in the query.
                            sSQL = "SELECT \"Code\", \"Name\" FROM OASC WHERE \"SegmentId\"='" + dDTRULE.GetValue(DATACOLUMN_DTRULE_CODE, 0).ToString().Trim().Replace("'", "''") + "'";
                        }
                        else
                        {
                            sSQL = "SELECT \"OcrCode\" AS \"Code\", \"OcrName\" AS \"Name\" FROM OOCR WHERE \"U_ZEDS_WebAbv\"='Y' AND \"DimCode\"='" + dDTRULE.GetValue(DATACOLUMN_DTRULE_CODE, 0).ToString().Trim().Replace("'", "''") + "'";
                        }
                        LoadCmbValue(sSQL);
                        haveSqlProcess = true;
                        break;
                    // The Required and Optional rules take no default value, so the description is
                    // cleared and the list stays empty.
                    case "Required Field":
                        dDTRULE.SetValue(DATACOLUMN_DTRULE_VALUEDES, 0, "");
                        break;
                    case "Optional Field":
                        dDTRULE.SetValue(DATACOLUMN_DTRULE_VALUEDES, 0, "");
                        break;
                    case "Type Specific":
                        cDefValCmb.ValidValues.Add("Type Specific", "Type Specific");
                        break;
                    case "No":
                        cDefValCmb.ValidValues.Add("No", "No");
                        break;
                    default:
                        break;
                }
                // The count check covers rules that leave the list empty, such as Required Field
                // or a query that returns no rows. There, Select(0) would throw.
                if (cDefValCmb.ValidValues.Count > 0)
                {
                    cDefValCmb.Select(0, BoSearchKey.psk_Index);
                }

                //Need this to remove the cursor in the combo box
                if (!haveSqlProcess)
                {
                    itmDumTxt.Click();
                }
                // The combo stays enabled only after a query load, even if that query returned
                // nothing.
                itmDefValCmb.Enabled = haveSqlProcess;
            }
            catch (Exception ex)
            {
                HandleException("Loading default value combobox", ex);
            }
        }
        /// <summary>
        /// Runs the query and adds each row to the Default Value combo as a code and name pair.
        /// Both queries in LoadCmbDefaultValue alias their columns to "Code" and "Name", which are
        /// the field names read here. When there are no rows, it clears the description and shows a
        /// warning instead.
        /// </summary>
        private void LoadCmbValue(string sSQL)
        {
            log.Debug("Loading combobox value.");
            Recordset oRecordSet = null;
            try
            {
                oRecordSet = (Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Runs the query against the company database through a Recordset created from the
                // current company connection.
                oRecordSet.DoQuery(sSQL);

                if (oRecordSet.RecordCount > 0)
                {
                    oRecordSet.MoveFirst();
                    while (!oRecordSet.EoF)
                    {
                        // DATACOLUMN_DTRULE_CODE is used here only because its text, "Code",
                        // matches the query's column alias.
                        cDefValCmb.ValidValues.Add(oRecordSet.Fields.Item(DATACOLUMN_DTRULE_CODE).Value.ToString(), oRecordSet.Fields.Item("Name").Value.ToString());
                        oRecordSet.MoveNext();
                    }
                }
                else
                {
                    // With no values set up for this segment or dimension, the description is
                    // emptied and a status-bar warning refers to the current label caption.
                    dDTRULE.SetValue(DATACOLUMN_DTRULE_VALUEDES, 0, "");
                    base.SBO_Application.StatusBar.SetSystemMessage("Must setup the default values for the " + sSegLbl.Caption ?? "", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbValue", ex);
            }
            finally
            {
                // Released in finally so the Recordset COM object is freed whether the query
                // succeeds or throws.
                if (oRecordSet != null) Marshal.ReleaseComObject(oRecordSet);
            }
        }
        #endregion

        #region Function  
        /// <summary>
        /// Runs on the form-close event before Release, while the items are still available.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            ClearModal();
        }
        /// <summary>
        /// Empties the shared ManageChild slot that SetAsModal filled, so no form id stays recorded
        /// once this dialog is closed.
        /// </summary>
        private void ClearModal()
        {
            ManageChild mgrChild = ManageChild.GetInstance();
            mgrChild.sgSegDimMappingRule = "";
        }
        #endregion    
        /// <summary>
        /// One static logger is shared by all instances of this form class and named after the
        /// declaring type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
