/*
 * Shows one parameter row handed over by a welnoTra_MenuEntry form and lets the user choose its
 * value from a combo box filled from a user-defined table. InitializeObject registers the form
 * with the add-on and binds its COM item handles through LoadScreen. PopulateControls then stores
 * the caller, records this form in the ManageChild singleton, fills the one-row DTHDR table and
 * chooses update or OK mode. Pressing button 1 in update mode sends the chosen value back through
 * Father.UpdateParamMtx and closes the form. Closing clears the ManageChild entry and releases
 * every COM handle.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;
using melriNex.Helpers;
using Recordset = SAPbobsCOM.Recordset;

namespace melriNex.Forms
{
    public class ZEDS_MEPProfile : v33ParentSboForm
    {
        /// <summary>
        /// Also used as the FormXMLFile name in InitializeObject.
        /// </summary>
        public const string FORM_ID = "ZEDS_MEPProfile";

        /// <summary>
        /// LoadScreen and the event handlers look items and columns up by these ids, so they must
        /// match the form definition exactly.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_NAME = "Name";
        private const string DATACOLUMN_DTHDR_TYPE = "Type";
        private const string DATACOLUMN_DTHDR_VALUE = "Value";
        private const string DATACOLUMN_DTHDR_ROW = "Row";

        private const string STATICTEXT_NAMELBL = "NameLbl";
        private const string STATICTEXT_TYPELBL = "TypeLbl";
        private const string STATICTEXT_VALUELBL = "ValueLbl";
        private const string EDITTEXT_NAMETXT = "NameTxt";
        private const string EDITTEXT_TYPETXT = "TypeTxt";

        private const string COMBOBOX_VALUECMB = "ValueCmb";

        /// <summary>
        /// Only button 1 gets handling before a press; button 2 falls through with no action.
        /// </summary>
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// COM wrappers bound in LoadScreen and released and nulled in Release, so they are valid
        /// only between those two calls.
        /// </summary>
        private SAPbouiCOM.DataTable dDTHDR;
        private Item itmNameLbl;
        private StaticText sNameLbl;
        private Item itmTypeLbl;
        private StaticText sTypeLbl;
        private Item itmValueLbl;
        private StaticText sValueLbl;
        private Item itmNameTxt;
        private EditText eNameTxt;
        private Item itmTypeTxt;
        private EditText eTypeTxt;
        private Item itmValueCmb;
        private ComboBox cValueCmb;
        private Item itm2;
        private Button b2;
        private Item itm1;
        private Button b1;

        /// <summary>
        /// Caller set by PopulateControls and used when button 1 is pressed; it stays null until
        /// PopulateControls runs.
        /// </summary>
        welnoTra_MenuEntry Father;

        public ZEDS_MEPProfile()
        {
            
        }

        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_MEPProfile Form.");

            // FormXMLFile is assigned before the base InitializeObject call below.
            FormXMLFile = FORM_ID;

            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.stNaN, FormUID);
            string ns = this.GetType().Namespace;
            // Strips ".Forms" from the namespace, so "melriNex.Forms" becomes "melriNex". If
            // ".Forms" is absent, IndexOf returns -1 and Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // The SBOForms key is the form's unique id and the trimmed namespace joined by ';'.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }

        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_MEPProfile screen items.");

            // Binds the DTHDR data table and each item together with its typed Specific view, by
            // id.
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);

            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = (StaticText)itmNameLbl.Specific;

            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = (StaticText)itmTypeLbl.Specific;

            itmValueLbl = SboForm.Items.Item(STATICTEXT_VALUELBL);
            sValueLbl = (StaticText)itmValueLbl.Specific;

            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = (EditText)itmNameTxt.Specific;

            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = (EditText)itmTypeTxt.Specific;

            itmValueCmb = SboForm.Items.Item(COMBOBOX_VALUECMB);
            cValueCmb = (ComboBox)itmValueCmb.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;
        }

        /// <summary>
        /// Each handle is released once and its field nulled, so a second call skips whatever is
        /// already gone.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_MEPProfile screen items.");

            if (dDTHDR != null)
            {
                Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }

            if (itmNameLbl != null)
            {
                Marshal.ReleaseComObject(itmNameLbl);
                itmNameLbl = null;
            }

            if (sNameLbl != null)
            {
                Marshal.ReleaseComObject(sNameLbl);
                sNameLbl = null;
            }

            if (itmTypeLbl != null)
            {
                Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }

            if (sTypeLbl != null)
            {
                Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }

            if (itmValueLbl != null)
            {
                Marshal.ReleaseComObject(itmValueLbl);
                itmValueLbl = null;
            }

            if (sValueLbl != null)
            {
                Marshal.ReleaseComObject(sValueLbl);
                sValueLbl = null;
            }

            if (itmNameTxt != null)
            {
                Marshal.ReleaseComObject(itmNameTxt);
                itmNameTxt = null;
            }

            if (eNameTxt != null)
            {
                Marshal.ReleaseComObject(eNameTxt);
                eNameTxt = null;
            }

            if (itmTypeTxt != null)
            {
                Marshal.ReleaseComObject(itmTypeTxt);
                itmTypeTxt = null;
            }

            if (eTypeTxt != null)
            {
                Marshal.ReleaseComObject(eTypeTxt);
                eTypeTxt = null;
            }

            if (itmValueCmb != null)
            {
                Marshal.ReleaseComObject(itmValueCmb);
                itmValueCmb = null;
            }

            if (cValueCmb != null)
            {
                Marshal.ReleaseComObject(cValueCmb);
                cValueCmb = null;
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
        }

        /// <summary>
        /// Logs a wrapping exception, then shows the message with its inner chain in the status bar
        /// and a message box. For example, an outer "Bad" whose inner is "Null" yields "Error
        /// populating form: Bad; Null; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            // show status bar
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            // show message box
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Only an item press on button 1 is acted on. That handler's result becomes BubbleEvent,
        /// and on an exception BubbleEvent keeps its incoming value.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                BoEventTypes EventType = pVal.EventType;

                switch (EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Button cases do nothing here. Only a form close has an effect.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                BoEventTypes EventType = pVal.EventType;

                switch (EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                break;
                            case BUTTON_2:
                                break;
                        }
                        break;

                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        // Release runs after OnFormClose, and the item fields are null from then
                        // on.
                        Release();
                        BubbleEvent = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// Must run after InitializeObject, because dDTHDR is bound in LoadScreen. SetAsModal runs
        /// outside the try, so only the table and mode steps are caught.
        /// </summary>
        public void PopulateControls(welnoTra_MenuEntry father, string pName, string pType, int row, string pXPValueName)
        {
            log.Debug("Populating ZEDS_MEPProfile controls.");

            Father = father;

            SetAsModal();

            try
            {
                // Appends one row, and all values go to index 0, so the table is expected to start
                // empty. A second call would add another row while still writing to row 0.
                dDTHDR.Rows.Add(1);

                dDTHDR.SetValue(DATACOLUMN_DTHDR_NAME, 0, pName);
                dDTHDR.SetValue(DATACOLUMN_DTHDR_ROW, 0, row);

                // The Type column and the combo box are filled only for type "X". For any other
                // type both stay untouched.
                if (pType.Trim() == "X")
                {
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_TYPE, 0, "Profile");
                    LoadCmbParameterValue(pXPValueName);
                }

                // An en dash as the value name means no value has been chosen yet. The form then
                // opens in update mode, so button 1 will write back, and otherwise it opens in OK
                // mode.
                if (pXPValueName.Trim() == "–")
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else
                {
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Stores this form's unique id in the ManageChild singleton. ClearModal empties it again.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild MC = ManageChild.GetInstance();
            MC.sgMenuEntityForm = SboForm.UniqueID;
        }

        /// <summary>
        /// Both explicit handlers only let the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Only in update mode does the choice go back to Father. In OK mode the press just returns
        /// true. An exception returns false, which becomes BubbleEvent in HANDLE_ITEM_EVENT_BEFORE.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            string value = string.Empty;

            try
            {
                if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // Takes the selected entry's description, which is the Name column from the
                    // query, not the Code.
                    value = cValueCmb.Selected.Description.Trim();

                    // Passes the chosen name, the trimmed Value cell, the Row cell parsed as int,
                    // an empty string and "X". A non-numeric Row makes int.Parse throw, and the
                    // catch turns that into false.
                    Father.UpdateParamMtx(value,
                                          dDTHDR.GetValue(DATACOLUMN_DTHDR_VALUE, 0).ToString().Trim(),
                                          int.Parse(dDTHDR.GetValue(DATACOLUMN_DTHDR_ROW, 0).ToString()),
                                          "",
                                          "X");

                    // The form closes only after the write-back succeeds.
                    SboForm.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");

            ClearModal();
        }

        /// <summary>
        /// Resets the ManageChild entry that SetAsModal set.
        /// </summary>
        private void ClearModal()
        {
            ManageChild MC = ManageChild.GetInstance();
            MC.sgMenuEntityForm = "";
        }

        private void LoadCmbParameterValue(string pXPValueName)
        {
            log.Debug("Loading Parameters value.");

            Recordset recordSet = null;

            try
            {
                // Removes entries from the last index down, so the remaining indices stay valid.
                // With 3 entries it removes 2, 1, then 0.
                for (int i = cValueCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cValueCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                StringBuilder sbQuery = new StringBuilder();

                // Queries Code and Name from the table whose name UDTComplianceHelper.GetUDTPrefix
                // builds from "_PORTALXPATHPARAMS", put after "@" inside double quotes.
                sbQuery.Append("SELECT \"Code\", \"Name\" FROM \"@");
                sbQuery.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALXPATHPARAMS"));
                sbQuery.Append("\"");

                recordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                recordSet.DoQuery(sbQuery.ToString());

                // An empty result leaves the combo box empty and selects nothing.
                if (recordSet.RecordCount > 0)
                {
                    recordSet.MoveFirst();
                    while (!recordSet.EoF)
                    {
                        // Code becomes the entry value and Name its description.
                        cValueCmb.ValidValues.Add(recordSet.Fields.Item("Code").Value.ToString(),
                                              recordSet.Fields.Item("Name").Value.ToString());

                        recordSet.MoveNext();
                    }
                    if (pXPValueName.Trim() != "–")
                    {
                        // Selects by description, so pXPValueName has to equal one of the loaded
                        // Name values.
                        cValueCmb.Select(pXPValueName, BoSearchKey.psk_ByDescription);
                    }
                    else
                    {
                        // With the en dash marker, the first loaded entry is selected.
                        cValueCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbParameterValue", ex);
            }
            finally
            {
                // The recordset is released in finally, so it is freed on both success and error.
                if (recordSet != null)
                {
                    Marshal.ReleaseComObject(recordSet);
                    recordSet = null;
                }
            }

        }
    }
}
