/*
 * Adds or edits one row of a user-defined locales table, holding a language name, an ISO code that
 * must be unique, and a Business One language code picked from a combo filled from OLNG.
 * InitializeObject names the layout, runs the base initializer, registers the instance in the
 * add-on's SBOForms collection and binds the screen items to fields. A caller then invokes the
 * three-argument PopulateControls with the parent list form, the record key and an action text,
 * which either clears the fields for "Add" or loads the existing record. Pressing Save runs the
 * whole save in the after-press handler: it validates input, checks the ISO code, runs an INSERT
 * or UPDATE, reloads the parent's matrix and closes the form. On form close the held COM
 * references are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SAPbouiCOM;
using SAPbobsCOM;
using melreTro;
using System.Reflection;
using System.Globalization;

namespace melriNex.Forms
{
    public class ZEDS_AddEditLocales : v33ParentSboForm
    {
        //Form and Form Elements
        public const string FORM_ID = "ZEDS_Locales";

        /// <summary>
        /// Single-row data table bound to the form. Save tests the controls for emptiness but takes
        /// the values it writes from row 0 of this table.
        /// </summary>
        private const string DATATABLE_DTLOCALE = "dtLocale";
        private const string DATACOLUMN_DTLOCALE_LANGNAME = "LangName";
        private const string DATACOLUMN_DTLOCALE_ISOCODE = "IsoCode";
        private const string DATACOLUMN_DTLOCALE_B1LANGUAGE = "B1Language";
        private const string STATICTEXT_LBLLANGNAM = "lblLangNam";
        private const string STATICTEXT_LBLISOCODE = "lblISOCode";
        private const string STATICTEXT_LBLB1LANG = "lblB1Lang";
        private const string EDITTEXT_TXTLANGNAM = "txtLangNam";
        private const string EDITTEXT_TXTISOCODE = "txtISOCode";
        private const string COMBOBOX_CMBB1LANG = "cmbB1Lang";
        /// <summary>
        /// These item UIDs are matched against pVal.ItemUID in both item-event handlers to route
        /// presses to the Save and Cancel methods.
        /// </summary>
        private const string BUTTON_2 = "2"; //Cancel
        private const string BUTTON_1 = "1"; //Save

        /// <summary>
        /// Filled by LoadScreen and released and set back to null by Release when the form closes,
        /// so none of these can be used after that point.
        /// </summary>
        private SAPbouiCOM.DataTable ddtLocale = null;

        private SAPbouiCOM.Item itmlblLangNam = null;
        private SAPbouiCOM.StaticText slblLangNam = null;
        private SAPbouiCOM.Item itmlblISOCode = null;
        private SAPbouiCOM.StaticText slblISOCode = null;
        private SAPbouiCOM.Item itmlblB1Lang = null;
        private SAPbouiCOM.StaticText slblB1Lang = null;

        private SAPbouiCOM.Item itmtxtLangNam = null;
        private SAPbouiCOM.EditText etxtLangNam = null;
        private SAPbouiCOM.Item itmtxtISOCode = null;
        private SAPbouiCOM.EditText etxtISOCode = null;

        private SAPbouiCOM.Item itmcmbB1Lang = null;
        private SAPbouiCOM.ComboBox ccmbB1Lang = null;

        private SAPbouiCOM.Item itm2 = null;
        private SAPbouiCOM.Button b2 = null;
        private SAPbouiCOM.Item itm1 = null;
        private SAPbouiCOM.Button b1 = null;

        /// <summary>
        /// Key of the record being edited. PopulateControls sets it, and an insert replaces it with
        /// the newly generated key.
        /// </summary>
        private string sLocaleID = string.Empty;
        /// <summary>
        /// ISO code loaded for an edited record; it stays empty on the Add path. Save accepts a
        /// duplicate match only when the entered code equals this value.
        /// </summary>
        private string _isoCache = string.Empty;
        /// <summary>
        /// Action text passed to PopulateControls. "Add" is the only value given special handling,
        /// and it also picks the mode Save restores after a duplicate error.
        /// </summary>
        private string _actionType = string.Empty;

        //References
        private ZEDS_ManageLocales Father;

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //Constructor
        public ZEDS_AddEditLocales()
        {
        }

        //Standard Addon Form Initialization Method
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_AddEditLocales Form.");

            //Call Parent Method To Initiate SBOForm Object
            FormXMLFile = "ZEDS_AddEditLocales";
            // FormXMLFile is assigned first so it is in place when the base initializer runs.
            // SboForm is used right after this call, so the call must succeed first.
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sSAP, FormUID);

            //Register This Form In ParentAddOn Collection
            string sAssemblyFullName = this.GetType().Assembly.FullName;
            // Keeps only the simple assembly name: everything from the first comma of the full
            // name is removed, so "melriNex, Version=..., Culture=..." becomes "melriNex". The
            // registration key is the form UID, a semicolon and that name.
            sAssemblyFullName = sAssemblyFullName.Remove(sAssemblyFullName.IndexOf(','));
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sAssemblyFullName, this);

            // LoadScreen reads items from SboForm, so it can only run after the base initializer
            // has created the form.
            LoadScreen();
        }

        //Load Screen Items To Object Items
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddEditLocales screen items.");

            //Assign Screen Elements To Class Items
            ddtLocale = SboForm.DataSources.DataTables.Item(DATATABLE_DTLOCALE);

            itmlblLangNam = SboForm.Items.Item(STATICTEXT_LBLLANGNAM);
            slblLangNam = (StaticText)itmlblLangNam.Specific;

            itmlblISOCode = SboForm.Items.Item(STATICTEXT_LBLISOCODE);
            slblISOCode = (StaticText)itmlblISOCode.Specific;

            itmlblB1Lang = SboForm.Items.Item(STATICTEXT_LBLB1LANG);
            slblB1Lang = (StaticText)itmlblB1Lang.Specific;

            itmtxtLangNam = SboForm.Items.Item(EDITTEXT_TXTLANGNAM);
            etxtLangNam = (EditText)itmtxtLangNam.Specific;

            itmtxtISOCode = SboForm.Items.Item(EDITTEXT_TXTISOCODE);
            etxtISOCode = (EditText)itmtxtISOCode.Specific;

            itmcmbB1Lang = SboForm.Items.Item(COMBOBOX_CMBB1LANG);
            ccmbB1Lang = (ComboBox)itmcmbB1Lang.Specific;

            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)itm2.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)itm1.Specific;

            //Populate Controls
            PopulateControls();
        }

        //Release Controls
        private void Release()
        {
            // Releases each COM wrapper held in a field and sets it to null, so fields already
            // cleared are skipped on a repeat call. In this class it is called only from the
            // form-close branch of HANDLE_ITEM_EVENT_AFTER.
            log.Debug("Release ZEDS_AddEditLocales screen items.");

            if (ddtLocale != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ddtLocale);
                ddtLocale = null;
            }

            if (itmlblLangNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblLangNam);
                itmlblLangNam = null;
            }
            if (slblLangNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblLangNam);
                slblLangNam = null;
            }
            if (itmlblISOCode != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblISOCode);
                itmlblISOCode = null;
            }
            if (slblISOCode != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblISOCode);
                slblISOCode = null;
            }
            if (itmlblB1Lang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblB1Lang);
                itmlblB1Lang = null;
            }
            if (slblB1Lang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblB1Lang);
                slblB1Lang = null;
            }

            if (itmtxtLangNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtLangNam);
                itmtxtLangNam = null;
            }
            if (etxtLangNam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtLangNam);
                etxtLangNam = null;
            }
            if (itmtxtISOCode != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtISOCode);
                itmtxtISOCode = null;
            }
            if (etxtISOCode != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtISOCode);
                etxtISOCode = null;
            }

            if (itmcmbB1Lang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbB1Lang);
                itmcmbB1Lang = null;
            }
            if (ccmbB1Lang != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbB1Lang);
                ccmbB1Lang = null;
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
        }

        //Handle General Exception
        private void HandleException(string Message, Exception ex)
        {
            // Logs a wrapping exception, then shows one combined text in both the status bar and a
            // modal box with a single Ok button.
            log.Error(new Exception(Message, ex));
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            // Appends each Message down the InnerException chain. For example, Message "Save
            // failed" with exception "A" whose inner exception is "B" gives "Save failed: A; B; ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        //Handle Before Item Events
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Only item-pressed events on buttons 1 and 2 get their own handlers, and their return
            // value becomes BubbleEvent; false stops Business One's default handling. All other
            // events go to the explicit handler, which lets them continue. After an exception,
            // BubbleEvent keeps whatever value it had on entry.
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_2: //Cancel
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1: //Save
                                // The before handler for Save always returns true, so no check
                                // blocks the press at this stage; all validation happens in the
                                // after phase.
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
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        //Handle After Item Events
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Routes after-events the same way as the before handler, and adds the form-close
            // case.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_2: //Cancel
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1: //Save
                                // The whole save runs here, after the press has been processed. A
                                // false return only sets BubbleEvent for this after event.
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release, so any close-time work can still reach the
                    // controls. After Release, the control fields are null.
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
            catch (System.Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }

        private string UDT_APPLOCALE
        {
            get
            {
                return Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_APPLOCALE");
            }
        }

        /// <summary>
        /// Table name built by the compliance helper from the base name. The queries wrap it as "@"
        /// plus this name inside double quotes.
        /// </summary>
        private string UDT_LOCALES
        {
            get
            {
                return Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_LOCALES");
            }
        }

        //Escape single quotes for SQL string literals
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so that a value stays inside its quoted SQL literal; for
            // example, it's becomes it''s. Null passes through as null, which string concatenation
            // in the queries turns into an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        //Populate Controls
        public void PopulateControls(ZEDS_ManageLocales father, string pLocaleID, string actionType)
        {
            log.Debug("Populating ZEDS_AddEditLocales controls.");
            // Must be called after InitializeObject, because it uses ddtLocale and the controls
            // bound by LoadScreen. Father is set only here, and Save relies on it.
            Father = father;
            sLocaleID = pLocaleID;

            try
            {
                SboForm.Freeze(true);
                // Adds the row that the rest of the form reads and writes at index 0.
                ddtLocale.Rows.Add(1);

                // The title is the action text plus a fixed suffix; for example, "Add" gives "Add
                // Supported Language".
                SboForm.Title = actionType + " Supported Language";
                _actionType = actionType;

                // Only the exact string "Add" takes the empty-record path. Any other action text
                // loads the record for sLocaleID.
                if (actionType == "Add")
                {
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    LoadB1LanguagesCombo(ccmbB1Lang, itmcmbB1Lang);
                    etxtISOCode.Value = string.Empty;
                    etxtLangNam.Value = string.Empty;
                }
                else
                {
                    LoadSupportedLanguage();
                    // The mode is set after the load, so the form ends in OK mode whatever the
                    // load changed.
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        //Populate Controls
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddEditLocales controls.");
            Recordset oRecordSet = null;
            try
            {
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }

        //Populate B1 Languages Combo
        private void LoadB1LanguagesCombo(ComboBox cB1LangCombo, SAPbouiCOM.Item iB1LangCombo)
        {
            log.Debug("Populating B1 Languages combobox.");
            Recordset oRecordSet = null;
            try
            {
                SboForm.Freeze(true);
                // With AffectsFormMode set, a user change in the combo can shift the form's mode
                // the way the edit fields do.
                iB1LangCombo.AffectsFormMode = true;

                int cntValidValues = cB1LangCombo.ValidValues.Count;
                for (int i = cntValidValues - 1; i >= 0; i += -1)
                {
                    cB1LangCombo.ValidValues.Remove(i, BoSearchKey.psk_ByDescription);
                }

                // Reads the company's language table OLNG. Each Code becomes a combo value and
                // each Name its description, ordered by Code.
                StringBuilder strSQL = new StringBuilder();
                strSQL.Append("Select \"Code\", ");
                strSQL.Append("\"Name\" ");
                strSQL.Append("From OLNG ");
                strSQL.Append("ORDER BY \"Code\"");

                oRecordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecordSet.DoQuery(strSQL.ToString());

                // An empty result leaves the combo with no entries, and Save's required-field
                // check then cannot pass.
                if (oRecordSet.RecordCount > 0)
                {
                    oRecordSet.MoveFirst();
                    while (!oRecordSet.EoF)
                    {
                        cB1LangCombo.ValidValues.Add(oRecordSet.Fields.Item("Code").Value.ToString(), oRecordSet.Fields.Item("Name").Value.ToString());
                        oRecordSet.MoveNext();
                    }
                }
            }
            catch (System.Exception ex)
            {
                HandleException("LoadB1LanguagesCombo", ex);
            }
            finally
            {
                SboForm.Freeze(false);

                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }

        public void LoadSupportedLanguage()
        {
            log.Debug("LoadSupportedLanguage");
            Recordset oRecordSet = null;
            StringBuilder strSQL = null;
            try
            {
                strSQL = new StringBuilder();
                strSQL.Append("Select \"U_LanguageName\", ");
                strSQL.Append("\"U_IsoCode\", \"U_B1Language\" ");
                // Reads the three user fields of the row whose Code matches sLocaleID.
                strSQL.Append("FROM \"@" + UDT_LOCALES + "\" WHERE \"Code\" = '" + EscapeSql(sLocaleID) + "' ");

                oRecordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecordSet.DoQuery(strSQL.ToString());

                if (oRecordSet.Fields.Count > 0)
                {
                    oRecordSet.MoveFirst();
                    // Values are trimmed and written to row 0 of the data table rather than
                    // directly to the controls.
                    ddtLocale.SetValue(DATACOLUMN_DTLOCALE_LANGNAME, 0, oRecordSet.Fields.Item("U_LanguageName").Value.ToString().Trim());
                    ddtLocale.SetValue(DATACOLUMN_DTLOCALE_ISOCODE, 0, oRecordSet.Fields.Item("U_IsoCode").Value.ToString().Trim());

                    // The combo is refilled before Select, because selecting by value needs that
                    // code among ValidValues. The same code is also written to the column that
                    // Save reads.
                    LoadB1LanguagesCombo(ccmbB1Lang, itmcmbB1Lang);
                    ccmbB1Lang.Select(oRecordSet.Fields.Item("U_B1Language").Value.ToString().Trim(), BoSearchKey.psk_ByValue);
                    ddtLocale.SetValue(DATACOLUMN_DTLOCALE_B1LANGUAGE, 0, oRecordSet.Fields.Item("U_B1Language").Value.ToString().Trim());
                    // Keeps the loaded code so that Save can tell an unchanged code from a clash
                    // with another record.
                    _isoCache = oRecordSet.Fields.Item("U_IsoCode").Value.ToString().Trim();
                }
            }
            catch (System.Exception ex)
            {
                HandleException("Error populating Locales form", ex);
            }
            finally
            {
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
                strSQL = null;
            }
        }

        private Boolean CheckDuplicateISOCode(string pISOCode)
        {
            // Returns true when any row already has this ISO code, including the record being
            // edited; Save uses _isoCache to exclude that case. On a query error it shows the
            // error and returns false, which Save treats as no duplicate.
            log.Debug("Checking duplicate ISO Code.");
            Recordset oRecordSet = null;
            try
            {
                SboForm.Freeze(true);

                StringBuilder strSQL = new StringBuilder();
                strSQL.Append("Select \"U_IsoCode\" ");
                strSQL.Append("FROM \"@" + UDT_LOCALES + "\" WHERE \"U_IsoCode\" = '" + EscapeSql(pISOCode) + "' ");

                oRecordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecordSet.DoQuery(strSQL.ToString());

                if (oRecordSet.RecordCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                HandleException("LoadB1LanguagesCombo", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);

                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
            }
        }

        /***********************************************************************************
         *                      EVENT HANDLER DEFINITIONS
         ***********************************************************************************/



        //********************************
        //** INSTANCE
        //************************

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every item event without its own handler continue to Business One's default
            // handling.
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal) //Cancel
        {
            // Returning true leaves the Cancel press to Business One's own handling.
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal) //Cancel
        {
            // Nothing extra happens after Cancel; the press continues unchanged.
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }


        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal) //Save
        {
            // Returns true without any check; all validation is in the after handler.
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal) //Save
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            Recordset oRecordSet = null;
            StringBuilder strSQL;
            string strKey = string.Empty;
            try
            {
                // All three inputs are required. The combo needs a selection, and both edit fields
                // are trimmed before the test, so input made only of spaces counts as empty.
                if (ccmbB1Lang.Selected != null && ccmbB1Lang.Value != string.Empty
                    && etxtLangNam.Value.ToString().Trim() != string.Empty && etxtISOCode.Value.ToString().Trim() != string.Empty)
                {
                    string lLangName = ddtLocale.GetValue(DATACOLUMN_DTLOCALE_LANGNAME, 0).ToString().Trim();
                    string lISOCode = ddtLocale.GetValue(DATACOLUMN_DTLOCALE_ISOCODE, 0).ToString().Trim();
                    // The B1 language code is parsed as an integer and printed back in invariant
                    // form, because it is written unquoted into the SQL. For example, " 03 "
                    // becomes "3"; a non-numeric value throws and ends in the catch block's error
                    // message.
                    string lB1Language = int.Parse(ddtLocale.GetValue(DATACOLUMN_DTLOCALE_B1LANGUAGE, 0).ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

                    // A duplicate is rejected only when it differs from the code loaded for this
                    // record. Editing a record loaded with "en" and saving "en" finds a match, but
                    // it equals _isoCache and passes. On the Add path _isoCache is empty, so any
                    // match fails.
                    if (CheckDuplicateISOCode(lISOCode) && (_isoCache != lISOCode))
                    {
                        SBO_Application.StatusBar.SetText("ISO Code must be unique. Please check if the ISO Code you've entered is in use and try again", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Puts the form back in the mode that matches the action, so it stays open
                        // for the user to correct the code.
                        SboForm.Mode = _actionType == "Add" ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                        return false;
                    }

                    strSQL = new StringBuilder();

                    // Add mode inserts. Every other mode, OK mode included, runs the UPDATE for
                    // sLocaleID.
                    switch (SboForm.Mode)
                    {
                        case BoFormMode.fm_ADD_MODE:
                            // The key from the sequence helper fills both Code and Name and
                            // becomes the new sLocaleID.
                            strKey = Helpers.SequenceHelper.GetNextKey(UDT_LOCALES).ToString();
                            strSQL.Append("INSERT INTO \"@" + UDT_LOCALES + "\" (\"Code\",\"Name\",\"U_LanguageName\",\"U_IsoCode\",\"U_B1Language\") ");
                            strSQL.Append("VALUES ('" + strKey + "','" + strKey + "','" + EscapeSql(lLangName) + "','" + EscapeSql(lISOCode) + "'," + lB1Language +")");
                            sLocaleID = strKey;
                            oRecordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                            oRecordSet.DoQuery(strSQL.ToString());
                            break;

                        default:
                            strSQL.Append("UPDATE \"@" + UDT_LOCALES + "\"");
                            strSQL.Append("SET \"U_LanguageName\" = '"+ EscapeSql(lLangName) +"',\"U_IsoCode\" = '"+ EscapeSql(lISOCode) + "',\"U_B1Language\" =" + lB1Language + " ");
                            strSQL.Append("WHERE \"Code\"='" + EscapeSql(sLocaleID) +"'");
                            oRecordSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                            oRecordSet.DoQuery(strSQL.ToString());
                            break;
                    }
                    //Reload parent form
                    Father.LoadLocalesMatrix();
                    // Nothing after this line uses the form's controls; the finally block only
                    // releases the local recordset.
                    SboForm.Close();

                    return true;
                }
                else
                {
                    // A failed required-field check keeps the form open and shows a long-lived
                    // status message.
                    SBO_Application.StatusBar.SetText("Language Name, ISO Code and B1 Language are required fields. Please enter the required information and try again", BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
                // The recordset is released on every exit, including the early return after a
                // duplicate.
                if (oRecordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecordSet);
                strSQL = null;
            }
        }

        /// <summary>
        /// Runs just before Release on form close. It only logs, so close-time work that still
        /// needs the controls belongs here.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
    }
}
