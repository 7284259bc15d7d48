/*
 * Drives a small SAP Business One form where the user picks the matching rule and value for one
 * row of an expense type's matching-rule matrix. InitializeObject registers the form with the
 * add-on and binds the screen items. The caller then runs PopulateControls, which writes the row
 * into the form's one-row data table and fills both combo boxes. The value combo is filled by
 * querying segment codes or cost centres for that row. Pressing button 1 in OK or Update mode
 * hands the data table back to the parent ExpenseType form. Closing the form clears the
 * ManageChild registration and releases every COM reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;

namespace melriNex.Forms
{
    /// <summary>
    /// Form class built on v33ParentSboForm, which supplies SboForm, SBO_Application, SBO_Company
    /// and the item-event hooks overridden here.
    /// </summary>
    public class BRASANIX_ETMatchRule : melreTro.v33ParentSboForm
    {

        //Constants
        public const string FORM_ID = "BRASANIX_ETMatchRule";

        //Form-specific Data Action
        private const string DATATABLE_DTHDR = "DTHdr";
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_SEGMENT = "Segment";
        private const string DATACOLUMN_DTHDR_RULE = "Rule";
        private const string DATACOLUMN_DTHDR_VALUE = "Value";
        private const string DATACOLUMN_DTHDR_VALCODE = "ValCode";
        private const string DATACOLUMN_DTHDR_ROWID = "RowId";
        private const string DATACOLUMN_DTHDR_CODE = "RowId";

        // User Interface Data Action
        private const string STATICTEXT_TYPELBL = "TypeLbl";
        private const string STATICTEXT_SEGDIMLBL = "SegDimLbl";
        private const string STATICTEXT_VALUELBL = "ValueLbl";
        private const string STATICTEXT_RULELBL = "RuleLbl";
        private const string EDITTEXT_TYPETXT = "TypeTxt";
        private const string EDITTEXT_SEGDIMTXT = "SegDimTxt";
        private const string COMBOBOX_RULECMB = "RuleCmb";
        private const string COMBOBOX_VALUECMB = "ValueCmb";
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";

        //Forms Data Items
        private DataTable dDTHdr;

        //Form Items
        private Item itmTypeLbl;
        private StaticText sTypeLbl;
        private Item itmSegDimLbl;
        private StaticText sSegDimLbl;
        private Item itmValueLbl;
        private StaticText sValueLbl;
        private Item itmRuleLbl;
        private StaticText sRuleLbl;
        private Item itmTypeTxt;
        private EditText eTypeTxt;
        private Item itmSegDimTxt;
        private EditText eSegDimTxt;
        private Item itmRuleCmb;
        private ComboBox cRuleCmb;
        private Item itmValueCmb;
        private ComboBox cValueCmb;
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;

        /// <summary>
        /// Parent form, set in PopulateControls and used by the button 1 handler to write the
        /// edited row back, so it is null until PopulateControls has run.
        /// </summary>
        private BRASANIX_ExpenseType Father;
        /// <summary>
        /// Row number in the parent's matching-rule matrix that this form edits; passed back
        /// unchanged to UpdateMatchingRuleMatrix.
        /// </summary>
        private int iFatherRowId = 0;

        #region " !! READ THIS FIRST !! "
        /// <summary>
        /// Logger keyed to the declaring type found by reflection, so log lines from this form
        /// carry its full class name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public BRASANIX_ETMatchRule()
        {
        }
        #endregion

        /******************************************************
         * Actions handlers will call this function on startup 
         ******************************************************/
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {

            log.Debug("Initialise " + FORM_ID + " Form.");
            this.FormXMLFile = FORM_ID; /*This line will load the XML file the first time user call this form.*/

            // Initialize variables & objects of the parent object
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.MAXSIZED, FormUID);

            string sNameSpace = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". If the namespace has no ".Forms", IndexOf returns -1 and Remove throws
            // before the form is registered.
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);
            // Registers the form under the key "<form UniqueID>;<namespace>". SboForm is read
            // here, so this must follow the base InitializeObject call.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + sNameSpace, this);

            // Binds the item fields only after the form has been created and registered, because
            // LoadScreen reads items from SboForm.
            LoadScreen();
        }

        private void LoadScreen()
        {
            log.Debug("Loading " + FORM_ID + " screen items.");
            // Binds the form's XML-defined data table and each UI item to typed fields. Every
            // later method works through these fields rather than looking items up again.
            dDTHdr = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = (StaticText)itmTypeLbl.Specific;
            itmSegDimLbl = SboForm.Items.Item(STATICTEXT_SEGDIMLBL);
            sSegDimLbl = (StaticText)itmSegDimLbl.Specific;
            itmValueLbl = SboForm.Items.Item(STATICTEXT_VALUELBL);
            sValueLbl = (StaticText)itmValueLbl.Specific;
            itmRuleLbl = SboForm.Items.Item(STATICTEXT_RULELBL);
            sRuleLbl = (StaticText)itmRuleLbl.Specific;
            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = (EditText)itmTypeTxt.Specific;
            itmSegDimTxt = SboForm.Items.Item(EDITTEXT_SEGDIMTXT);
            eSegDimTxt = (EditText)itmSegDimTxt.Specific;
            itmRuleCmb = SboForm.Items.Item(COMBOBOX_RULECMB);
            cRuleCmb = (ComboBox)itmRuleCmb.Specific;
            itmValueCmb = SboForm.Items.Item(COMBOBOX_VALUECMB);
            cValueCmb = (ComboBox)itmValueCmb.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;
        }

        private void Release()
        {
            log.Debug("Release " + FORM_ID + " screen items.");
            // Each COM wrapper is released and its field nulled, so a second call to Release skips
            // everything already freed.
            if (dDTHdr != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHdr); dDTHdr = null; }
            if (itmTypeLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeLbl); itmTypeLbl = null; }
            if (sTypeLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sTypeLbl); sTypeLbl = null; }
            if (itmSegDimLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSegDimLbl); itmSegDimLbl = null; }
            if (sSegDimLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sSegDimLbl); sSegDimLbl = null; }
            if (itmValueLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmValueLbl); itmValueLbl = null; }
            if (sValueLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sValueLbl); sValueLbl = null; }
            if (itmRuleLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRuleLbl); itmRuleLbl = null; }
            if (sRuleLbl != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(sRuleLbl); sRuleLbl = null; }
            if (itmTypeTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeTxt); itmTypeTxt = null; }
            if (eTypeTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eTypeTxt); eTypeTxt = null; }
            if (itmSegDimTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSegDimTxt); itmSegDimTxt = null; }
            if (eSegDimTxt != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(eSegDimTxt); eSegDimTxt = null; }
            if (itmRuleCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRuleCmb); itmRuleCmb = null; }
            if (cRuleCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cRuleCmb); cRuleCmb = null; }
            if (itmValueCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itmValueCmb); itmValueCmb = null; }
            if (cValueCmb != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cValueCmb); cValueCmb = null; }
            if (itm1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm1); itm1 = null; }
            if (b1 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b1); b1 = null; }
            if (itm2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(itm2); itm2 = null; }
            if (b2 != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(b2); b2 = null; }
        }

        private void HandleException(string Message, Exception ex)
        {
            // Logs the message wrapped around the original exception, keeping the full chain and
            // stack in the log.
            log.Error(new Exception(Message, ex));
            StringBuilder sbErrMessage = new StringBuilder();
            sbErrMessage.Append(Message);
            if (ex != null)
                sbErrMessage.Append(": ");
            // Walks the InnerException chain so the user sees every nested message. For example,
            // Message "X", exception "A" with inner "B" gives "X: A; B; ".
            while (ex != null)
            {
                sbErrMessage.Append(ex.Message); //Printing the Exceptions Messages on the Front End
                sbErrMessage.Append("; ");
                ex = ex.InnerException;
            }
            // The same text goes to the status bar and to a one-button modal message box, so the
            // user must acknowledge it.
            SBO_Application.StatusBar.SetText(sbErrMessage.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbErrMessage.ToString(), 1, "&Ok", "", "");
        }

        /*******************************************************
         * Defining event handler for MY_FORM_TYPE.ItemEvent   *
         *******************************************************/
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // Only item presses on buttons 1 and 2 get specific handling here. Every other
                // before-event goes to the default handler, which lets it continue.
                if (pVal.EventType == SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
                {
                    switch(pVal.ItemUID)
                    {
                        case BUTTON_1:
                            BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        case BUTTON_2:
                            BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        default:
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); //case explicitly handada at child level
                            break;
                    }
                }
                else
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                }
            }
            catch (Exception ex)
            {
                // If a handler throws, BubbleEvent keeps the value it had on entry, and the error
                // is only reported.
                HandleException("Error in handle item event before", ex);
            }
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-events route button presses, the value combo's selection and the form
                // close. Everything else falls through to the default handler.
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
                    // Only the value combo reacts to selection. The rule combo has no handler, so
                    // its choice is not written into the data table by this form.
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_VALUECMB:
                                BubbleEvent = COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER(pVal);  
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_FORM_CLOSE:
                        // Clears the ManageChild registration before releasing the COM items.
                        // After Release the item fields are null.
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

        private void SetAsModal()
        {
            // Stores this form's UniqueID in the ManageChild singleton while the form is open;
            // ClearModal resets it to an empty string on close.
            ManageChild mc = ManageChild.GetInstance();
            mc.sgExpTypeMatchRule = SboForm.UniqueID;
        }

        public void PopulateControls(BRASANIX_ExpenseType father, int iRowId, string sCode, string sType, string sSegDim, string sRule, string sValue, string sValCode)
        {
            log.Debug("Populating " + FORM_ID + " controls.");
            SetAsModal();
            try
            {
                // Freezes the form while the caption may change. The label keeps its XML caption
                // unless the type is exactly "Dim".
                SboForm.Freeze(true);
                if( sType == "Dim")
                {
                    sSegDimLbl.Caption = "Dimension";
                }
                SboForm.Freeze(false);

                // Remembers the parent and its row number for the button 1 write-back.
                Father = father;
                iFatherRowId = iRowId;

                // Adds the single row used everywhere; every read and write in this form targets
                // row 0.
                dDTHdr.Rows.Add(1);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_ROWID, 0, iRowId);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_SEGMENT, 0, sSegDim);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_TYPE, 0, sType);
                dDTHdr.SetValue(DATACOLUMN_DTHDR_CODE, 0, sCode);

                // Type and RowId are written before the combos are loaded, because both loaders
                // read row 0 to decide what to offer.
                LoadComboBoxRule(sRule);
                LoadComboBoxValue(sValCode);

                // With AffectsFormMode off, choosing a combo entry does not switch the form out of
                // OK mode. Setting OK mode last also undoes any mode change caused by the writes
                // above.
                itmRuleCmb.AffectsFormMode = false;
                itmValueCmb.AffectsFormMode = false;

                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception Ex)
            {
                HandleException("Error populating form", Ex);
            }

        }

        //************************************************************
        //Handle events Implementation
        //************************************************************

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default before-handler: lets every unhandled event proceed.
            BubbleEvent = true;
        }//end function

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default after-handler: lets every unhandled event proceed.
            BubbleEvent = true;
        }//end function

        //ItemPressed Before
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            // The data table goes back to the parent only in OK or Update mode. In other modes the
            // press proceeds without writing back.
            if( SboForm.Mode == BoFormMode.fm_OK_MODE || SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                Father.UpdateMatchingRuleMatrix(dDTHdr, iFatherRowId);
            }
            // Always lets the press continue. In SAP Business One, item "1" is the standard OK
            // button, so the form's own OK handling follows the write-back.
            return true;
        }

        //ItemPressed After
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            // Nothing to do after button 1; returns true so the event continues.
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            // Button 2, the standard Cancel item, needs no work before the press; nothing is
            // written back to the parent.
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Nothing to do after button 2; returns true so the event continues.
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        #region ComboSelect

        //ComboSelect After
        public bool COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                // Copies the trimmed description of the chosen entry into the Value column, which
                // the parent receives on button 1. If nothing is selected or the write fails, the
                // error is shown and false is returned.
                dDTHdr.SetValue(DATACOLUMN_DTHDR_VALUE, 0, cValueCmb.Selected.Description.Trim());
                return true;
            }
            catch (Exception Ex)
            {
                HandleException("COMBOBOX_VALUECMB_COMBOSELECT_EVENT_AFTER.", Ex);
                return false;
            }
        }

        #endregion

        //************************************************************
        // Other functions
        //************************************************************

        private void LoadComboBoxRule(string pRule = "")
        {
            log.Debug("Loading Rules.");
            try
            {
                // Removes entries by index from the last to the first, so each removal leaves the
                // lower indexes unchanged and the list ends up empty.
                for (int i = cRuleCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cRuleCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }
                // A "Dim" row gets two rule choices, with "User Selected" first. Any other type
                // gets only "Fixed for Type".
                if(dDTHdr.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim() == "Dim")
                {
                    cRuleCmb.ValidValues.Add("User Selected", "User Selected");
                }
                cRuleCmb.ValidValues.Add("Fixed for Type", "Fixed for Type");
                // With an empty rule, the first entry is selected: "User Selected" for Dim, "Fixed
                // for Type" otherwise. With a given rule, it is selected unless it is "User
                // Selected" on a line whose type is not "Dim". In every other case the combo is left
                // with no selection.
                if (pRule != "")
                {
                    if (dDTHdr.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim() == "Dim" || pRule != "User Selected")
                    {
                        cRuleCmb.Select(pRule, BoSearchKey.psk_ByValue);                      
                    }
                }
                else
                {
                    cRuleCmb.Select(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception Ex)
            {
                // A failed Select, for example a rule value not in the list, is reported here, and
                // the combo stays as it was when the error occurred.
                HandleException("LoadCmbRule", Ex);
            }
        }

        private void LoadComboBoxValue(string pValCode)
        {
            log.Debug("Loading combobox value.");
            SAPbobsCOM.Recordset rst = null;

            try
            {
                // Empties the value combo from the end backwards before refilling it, so repeated
                // loads do not stack duplicates.
                for (int i = cValueCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cValueCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }               
                string SQL;
                // Type "Seg" lists account segment codes whose SegmentId equals the RowId column
                // of row 0. Any other type lists cost centres whose DimCode equals that same
                // column. Single quotes are doubled before the value is placed in the SQL string
                // literal.
                if (dDTHdr.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim() == "Seg")
                {
                    SQL = @"SELECT ""Code"", ""Name"" FROM OASC WHERE ""SegmentId""='" + dDTHdr.GetValue(DATACOLUMN_DTHDR_ROWID, 0).ToString().Trim().Replace("'", "''") + "'";
                }
                else
                {
                    // Only cost centres flagged 'Y' in U_ZEDS_WebAbv for this dimension are
                    // listed. Both queries alias their columns to Code and Name, so the loop below
                    // can read either result.
                    SQL = @"SELECT ""OcrCode"" AS ""Code"", ""OcrName"" AS ""Name"" FROM OOCR WHERE ""U_ZEDS_WebAbv""='Y' AND ""DimCode""='" + dDTHdr.GetValue(DATACOLUMN_DTHDR_ROWID, 0).ToString().Trim().Replace("'", "''") + "'";
                }

                // The recordset comes from the company connection and is released in the finally
                // block, whether the query succeeds or throws.
                rst = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rst.DoQuery(SQL);
                if (rst.RecordCount > 0)
                {
                    // Each result row becomes one combo entry, with Code as the value and Name as
                    // the description.
                    rst.MoveFirst();
                    while (!rst.EoF)
                    {
                        cValueCmb.ValidValues.Add(rst.Fields.Item("Code").Value.ToString(), rst.Fields.Item("Name").Value.ToString());
                        rst.MoveNext();
                    }
                    // An empty code or "Type Specific" selects the first entry; any other code is
                    // selected by value. A code missing from the list makes Select throw, which
                    // goes to the catch block below.
                    if (pValCode != "" && pValCode != "Type Specific")
                    {
                        cValueCmb.Select(pValCode, BoSearchKey.psk_ByValue); 
                    }
                    else
                    {
                        cValueCmb.Select(0, BoSearchKey.psk_Index); 
                    }
                }
                else
                {
                    // With no rows the combo stays empty and only a warning is shown, using the
                    // caption of the type label.
                    SBO_Application.StatusBar.SetSystemMessage("Must setup the default values for the " + sTypeLbl.Caption, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning, "", "", "", 0); 
                }
            }
            catch (Exception Ex)
            {
                // Query and combo errors are shown to the user and not rethrown, so
                // PopulateControls goes on to set the form mode.
                HandleException("LoadCmbValue", Ex);
            }
            finally { if (rst != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(rst); } }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            // Close handling only clears the ManageChild registration; COM cleanup is done
            // separately by Release in the after-event handler.
            ClearModal();
        }

        private void ClearModal()
        {
            // Resets the stored form UniqueID to an empty string, undoing SetAsModal.
            ManageChild mc = ManageChild.GetInstance();
            mc.sgExpTypeMatchRule = "";
        }


    } //end class
}
