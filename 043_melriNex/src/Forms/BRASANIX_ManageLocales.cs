/*
 * Shows a form that lists locale records from a user-defined locales table, joined to the B1
 * language table OLNG, and lets the user open an add/edit locale form or delete the selected
 * locale. InitializeObject loads the form layout, registers this instance with the parent add-on
 * and binds the control fields in LoadScreen. The opener then calls PopulateControls(pFather,
 * pAppID), which stores the parent setup form and app ID, sets the button images and fills the
 * matrix. Item events are routed by event type and item UID to per-button handlers, and each
 * handler's return value becomes BubbleEvent. A delete removes the locale from the app-locale link
 * table and then from the locales table in one transaction, and closing the form releases the COM
 * references held in the control fields.
 */
using System;
using System.Data;
using System.Reflection;
using welnoTra.DAL;
using SAPbobsCOM;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace melriNex.Forms
{
    /// <summary>
    /// B1 Integration Manage Locales Form
    /// </summary>
    public class ZEDS_ManageLocales : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Assigned to FormXMLFile in InitializeObject, so it also selects the form layout file
        /// that the base class loads.
        /// </summary>
        public const string FORM_ID = "BRASANIX_ManageLocales";
        
        #region "Constants"
        // DataTable constants
        private const string DATATABLE_DTLOCALES = "DTLocales";
        /// <summary>
        /// The SELECT in LoadLocalesMatrix uses these constants as column aliases, so the data
        /// table gets columns with exactly these names, and GetValue reads the Code column by the
        /// same name; renaming one constant changes both the query and every read.
        /// </summary>
        private const string DATACOLUMN_DTLOCALES_CODE = "Code";
        private const string DATACOLUMN_DTLOCALES_NAME = "Name";
        private const string DATACOLUMN_DTLOCALES_ISO = "ISO";
        private const string DATACOLUMN_DTLOCALES_B1LANG = "B1Lang";

        // Labels
        private const string STATICTEXT_LOCALESLBL = "LocalesLbl";
        // Matrix
        private const string MATRIX_LOCALESMTX = "LocalesMtx";
        private const string MATRIXCOLUMN_LOCALESMTX_V_0 = "V_0";
        private const string MATRIXCOLUMN_LOCALESMTX_CODE = "Code";
        private const string MATRIXCOLUMN_LOCALESMTX_NAME = "Name";
        private const string MATRIXCOLUMN_LOCALESMTX_ISO = "ISO";
        private const string MATRIXCOLUMN_LOCALESMTX_B1LANG = "B1Lang";
        // Buttons
        // Language button
        private const string BUTTON_ALOCALEBTN = "ALocaleBtn";
        private const string BUTTON_RLOCALEBTN = "RLocaleBtn";
        // Language
        private const string BUTTON_1 = "1";

        #endregion "Constants"

        #region "Controls"
        /// <summary>
        /// Filled by LoadLocalesMatrix. Its row indices are 0-based while matrix rows are 1-based,
        /// so matrix row n is read as data table row n - 1 throughout.
        /// </summary>
        private SAPbouiCOM.DataTable dDTLocales;
        private SAPbouiCOM.Item itmLocalesLbl;
        private SAPbouiCOM.StaticText sLocalesLbl;
        private SAPbouiCOM.Item itmLocalesMtx;
        /// <summary>
        /// Item and Specific fields are separate COM references to the same control, and Release
        /// frees each of them.
        /// </summary>
        private SAPbouiCOM.Matrix mLocalesMtx;
        private SAPbouiCOM.Item itmALocaleBtn;
        private SAPbouiCOM.Button bALocaleBtn;
        private SAPbouiCOM.Item itmRLocaleBtn;
        private SAPbouiCOM.Button bRLocaleBtn;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        #endregion "Controls"

        #region "Variables"
        /// <summary>
        /// Both are set only by PopulateControls(pFather, pAppID). The OK button's before-handler
        /// calls fFather.LoadSupportedLanguagesMatrix(sAppID), so that overload must have run
        /// before OK is pressed.
        /// </summary>
        private string sAppID = string.Empty;
        private welnoTra_CPSetup fFather = null;
        #endregion "Variables"

        #region "Initialization"
        /// <summary>
        /// Does no setup; InitializeObject must be called before the form or any handler is used.
        /// </summary>
        public ZEDS_ManageLocales()
        {
        }
        
        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            #region "Variable Declaration"
            string AssemblyPath = null;

            #endregion "Variable Declaration"
            log.Debug("Initialise BRASANIX_ManageLocales Form.");
            FormXMLFile = FORM_ID;
            // The base InitializeObject creates SboForm, which must exist before the next lines
            // read SboForm.UniqueID and LoadScreen fetches its items.
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_Parent, FormUID);

            AssemblyPath = GetType().Assembly.FullName;
            // The assembly full name is cut at the first comma, keeping only the simple name; for
            // example "melriNex, Version=..." becomes "melriNex".
            AssemblyPath = AssemblyPath.Remove(AssemblyPath.IndexOf(','));
            // Registers this instance with the parent add-on under the key "formUID;assemblyName",
            // for example "F_15;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + AssemblyPath, this);

            // Binds the control fields. This must happen before PopulateControls(pFather, pAppID),
            // which sets images on bALocaleBtn and bRLocaleBtn and loads mLocalesMtx.
            LoadScreen();

        }

        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_ManageLocales screen items.");

            //Labels
            dDTLocales = SboForm.DataSources.DataTables.Item(DATATABLE_DTLOCALES);

            // Each control is fetched as its Item wrapper and then cast from Specific to its typed
            // interface; both are kept so Release can free them separately.
            itmLocalesLbl = SboForm.Items.Item(STATICTEXT_LOCALESLBL);
            sLocalesLbl = (SAPbouiCOM.StaticText)itmLocalesLbl.Specific;

            //Matrix
            itmLocalesMtx = SboForm.Items.Item(MATRIX_LOCALESMTX);
            mLocalesMtx = (SAPbouiCOM.Matrix)itmLocalesMtx.Specific;
            // Buttons
            // Language
            itmALocaleBtn = SboForm.Items.Item(BUTTON_ALOCALEBTN);
            bALocaleBtn = (SAPbouiCOM.Button)itmALocaleBtn.Specific;

            itmRLocaleBtn = SboForm.Items.Item(BUTTON_RLOCALEBTN);
            bRLocaleBtn = (SAPbouiCOM.Button)itmRLocaleBtn.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;

            // The parameterless overload has an empty body, so the screen stays empty until the
            // opener calls the two-argument overload.
            PopulateControls();
        }

        /// <summary>
        /// Called from the form-close branch after OnFormClose. Each reference is released and set
        /// to null, so a second call skips every field. After this runs, any handler that touches
        /// these fields finds null.
        /// </summary>
        private void Release()
        {
            log.Debug("Release BRASANIX_ManageLocales screen items.");

            if (dDTLocales != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTLocales);
                dDTLocales = null;
            }
            if (itmLocalesLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLocalesLbl);
                itmLocalesLbl = null;
            }
            if (sLocalesLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sLocalesLbl);
                sLocalesLbl = null;
            }
            if (itmLocalesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLocalesMtx);
                itmLocalesMtx = null;
            }
            if (mLocalesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mLocalesMtx);
                mLocalesMtx = null;
            }
            if (itmALocaleBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmALocaleBtn);
                itmALocaleBtn = null;
            }
            if (bALocaleBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bALocaleBtn);
                bALocaleBtn = null;
            }
            if (itmRLocaleBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRLocaleBtn);
                itmRLocaleBtn = null;
            }
            if (bRLocaleBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bRLocaleBtn);
                bRLocaleBtn = null;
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

        /// <summary>
        /// Logs the message wrapped around ex, then builds text from the message and each exception
        /// down the InnerException chain. For example, "Unable to delete Locale." with an outer and
        /// an inner exception becomes "Unable to delete Locale.: Outer msg; Inner msg; ". If ex is
        /// null, only the message is shown. The text appears both in the status bar and in a
        /// one-button modal box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {

            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion "Initialization"

        #region "Event Handler"
        /// <summary>
        /// Item event handler before the event has taken place in the user interface.
        /// </summary> 
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // For the three known buttons, BubbleEvent takes the handler's result, and false
                // stops the platform's own processing of the press. Other items and event types go
                // to the explicit handler, which sets BubbleEvent to true.
                switch (pVal.EventType)
                {
                    #region "Button"
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_ALOCALEBTN:
                                BubbleEvent = BUTTON_ALOCALEBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_RLOCALEBTN:
                                BubbleEvent = BUTTON_RLOCALEBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion "Button"

                    #region "Matrix"
                    // Link presses on the locales matrix are handled in this before phase, and the
                    // handler's return becomes BubbleEvent. Link presses on other items leave
                    // BubbleEvent as the platform passed it.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_LOCALESMTX:
                                BubbleEvent = MATRIX_LOCALESMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                break;
                        }
                        break;
                    #endregion "Matrix"
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }

            }
            catch (Exception ex)
            { HandleException("Error in handle item event before", ex); }
        }

        /// <summary>
        /// Item event handler after the event has taken place in the user interface.
        /// </summary> 
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-phase routing mirrors the before phase, and form close is also handled
                // here.
                switch (pVal.EventType)
                {
                    #region "Button"
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_ALOCALEBTN:
                                BubbleEvent = BUTTON_ALOCALEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_RLOCALEBTN:
                                BubbleEvent = BUTTON_RLOCALEBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion "Button"
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose runs before Release, because Release nulls the control
                        // fields.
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
            { HandleException("Error in handle item event after", ex); }
        }
        #endregion "Event Handler"

        #region "App User Defined Table"
        /// <summary>
        /// Each table name is passed through GetUDTPrefix. The queries put "@" before the result,
        /// which is how B1 user-defined tables are named in SQL.
        /// </summary>
        private string UDT_APPLOCALE
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_APPLOCALE");
            }
        }

        private string UDT_LOCALES
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_LOCALES");
            }

        }

        private string UDT_MENU
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix("ZEDS_MENU");
            }
        }

        #endregion "App User Defined Table"

        #region "Validation/Populate Methods"
        /// <summary>
        /// Stores the parent form and app ID, then points the add and remove buttons at plus.png
        /// and minus.png in a Resources folder beside the executing assembly. For example, an
        /// assembly at "D:\AddOn\melriNex.dll" gives "D:\AddOn\Resources\plus.png". Then it fills
        /// the matrix. Errors are shown through HandleException and do not propagate.
        /// </summary>
        public void PopulateControls(welnoTra_CPSetup pFather, string pAppID)
        {
            log.Debug("Populating BRASANIX_ManageLocales controls.");
            SAPbobsCOM.Recordset RecPopulate = null;
            fFather = pFather;
            sAppID = pAppID;
            try
            {
                string strPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                strPath = System.IO.Path.GetDirectoryName(strPath);
                bALocaleBtn.Image = strPath + "\\Resources\\plus.png";
                bRLocaleBtn.Image = strPath + "\\Resources\\minus.png";
                LoadLocalesMatrix();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (RecPopulate != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(RecPopulate);
            }
        }

        public void PopulateControls()
        {
        }

        /// <summary>
        /// Returns true when at least one app-locale row has U_LocaleID equal to pLocaleID. Null
        /// becomes an empty string, and single quotes are doubled, so O'X is queried as 'O''X'. If
        /// the query throws, the error is shown and false is returned. The form is frozen during
        /// the query and always unfrozen in finally.
        /// </summary>
        private bool CheckMenuLocale(string pLocaleID)
        {
            log.Debug("Check if Locale is associated with any menu.");
            SAPbobsCOM.Recordset RecStatus = null;

            try
            {
                SboForm.Freeze(true);

                System.Text.StringBuilder strQuery = new System.Text.StringBuilder();
                strQuery.Append("Select \"U_LocaleID\" ");
                strQuery.Append("FROM \"@");
                strQuery.Append(UDT_APPLOCALE);
                strQuery.Append("\" WHERE \"U_LocaleID\" = '");
                strQuery.Append((pLocaleID ?? string.Empty).Replace("'", "''"));
                strQuery.Append("' ");

                RecStatus = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                RecStatus.DoQuery(strQuery.ToString());
                if (RecStatus.RecordCount > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                HandleException("LoadB1LanguagesCombo", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
                if (RecStatus != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(RecStatus);
            }
        }
        #endregion "Validation/Populate Methods"

        #region "Event methods"
        /// <summary>
        /// The before and after explicit handlers always let the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool BUTTON_ALOCALEBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_ALOCALEBTN_PRESSED_EVENT_BEFORE");
            return true;
        }
        /// <summary>
        /// Opens the add/edit form in "Add" mode with an empty locale ID and passes this form to
        /// it. The opened form is not tracked here. On failure it shows the error and returns
        /// false, which becomes BubbleEvent.
        /// </summary>
        public bool BUTTON_ALOCALEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ALOCALEBTN_PRESSED_EVENT_AFTER");
            int intRow = 0;
            try
            {
                intRow = pVal.Row;

                ZEDS_AddEditLocales brasanixAddEditLocaleForm = new ZEDS_AddEditLocales();
                brasanixAddEditLocaleForm.InitializeObject(m_ParentAddon, string.Empty);
                brasanixAddEditLocaleForm.PopulateControls(this, string.Empty, "Add");

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open Add/Edit locales form.", ex);
                return false;
            }
        }

        public bool BUTTON_RLOCALEBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_RLOCALEBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// GetNextSelectedRow(0, ...) gives the first selected matrix row (1-based), so the check
        /// &gt; 0 requires a selection. The selected row n is read from data table row n - 1. A
        /// locale still referenced in the app-locale table is refused with a message, and the
        /// return value false becomes BubbleEvent. Otherwise the user confirms, and MessageBox
        /// returns 1 for the first button, "Yes". The handler returns true when nothing is selected
        /// or the user answers No.
        /// </summary>
        public bool BUTTON_RLOCALEBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_RLOCALEBTN_PRESSED_EVENT_AFTER");
            string strLocaleName = string.Empty;

            if (mLocalesMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) > 0)
            {
                strLocaleName = dDTLocales.GetValue(DATACOLUMN_DTLOCALES_CODE, mLocalesMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1).ToString().Trim();

                //Check if Locale is not associated with any menu
                if (CheckMenuLocale(strLocaleName))
                {
                    SBO_Application.MessageBox("Locale is associated with a menu. Please make sure there's no association with the selected Locale and try again", 1, "Ok", "", "");
                    return false;
                }
                //Else continue with the record deletion
                else
                {
                    int intResult;
                    intResult = SBO_Application.MessageBox("Are you sure you want remove the selected Locale?", 2, "Yes", "No", "");
                    if (intResult == 1)
                    {
                        DeleteSelectedLocale();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Item "1" is the form's OK button. Before the platform handles it, the parent form's
        /// supported-languages matrix is reloaded for sAppID, so fFather must already be set.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            fFather.LoadSupportedLanguagesMatrix(sAppID);
            return true;
        }

        /// <summary>
        /// Does nothing beyond logging and lets the event continue.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }

        //Add/Edit Locale Matrix Link
        public bool MATRIX_LOCALESMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_LOCALESMTX_LINK_PRESSED_EVENT_AFTER");
            string strLocaleID = string.Empty;
            int intRow = 0;
            try
            {
                // pVal.Row is the 1-based matrix row of the clicked link. For example, row 2 reads
                // Code from data table row 1, and that code opens the add/edit form in "Update"
                // mode.
                intRow = pVal.Row;
                strLocaleID = dDTLocales.GetValue(DATACOLUMN_DTLOCALES_CODE, intRow - 1).ToString();

                ZEDS_AddEditLocales brasanixAddEditLocaleForm = new ZEDS_AddEditLocales();
                brasanixAddEditLocaleForm.InitializeObject(m_ParentAddon, string.Empty);
                brasanixAddEditLocaleForm.PopulateControls(this, strLocaleID, "Update");

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        #endregion

        #region "DB Queries"
        //Delete LocaleID from App Locales table and Locales table
        private bool DeleteSelectedLocale()
        {
            // Deletes the link rows in the app-locale table before the locales row, both inside
            // one company transaction. It commits only when a transaction is still open and rolls
            // back on any exception. Both paths return true. The form is frozen for the whole
            // operation and unfrozen in finally.
            log.Debug("DeleteSelectedLocale");
            int intRow = 0;
            bool bolResult = true;
            string strLocaleID = string.Empty;
            SAPbobsCOM.Recordset RecLocale = null;
            System.Text.StringBuilder strQuery;
            int intVirtualRow = 0;
            try
            {
                SboForm.Freeze(true);

                // 1-based index of the first selected row, or no deletion when the value is not
                // above zero.
                intRow = mLocalesMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                if (intRow > 0)
                {

                    //Check which row is selected
                    if (intRow == mLocalesMtx.VisualRowCount)
                    {
                        // Both branches target the row above the deleted one. Selecting row 3 of 5
                        // gives 2; selecting row 1 gives 0. If the selection is beyond
                        // VisualRowCount, the value stays 0.
                        intVirtualRow = intRow - 1;
                    }
                    else if (intRow < mLocalesMtx.VisualRowCount)
                    {
                        intVirtualRow = intRow - 1;
                    }

                    // The code is trimmed and has its quotes doubled in both DELETE statements, so
                    // the same key is matched in both tables.
                    strLocaleID = dDTLocales.GetValue(DATACOLUMN_DTLOCALES_CODE, intRow - 1).ToString().Trim();

                    strQuery = new System.Text.StringBuilder();
                    strQuery.Append("DELETE FROM \"@");
                    strQuery.Append(UDT_APPLOCALE);
                    strQuery.Append("\" WHERE \"U_LocaleID\"='");
                    strQuery.Append(strLocaleID.Replace("'", "''"));
                    strQuery.Append("'");

                    // StartTransaction groups both DELETE statements, so a failure in the second
                    // rolls back the first in the catch block.
                    SBO_Company.StartTransaction();
                    RecLocale = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    RecLocale.DoQuery(strQuery.ToString());

                    strQuery = new System.Text.StringBuilder();
                    strQuery.Append("DELETE FROM \"@");
                    strQuery.Append(UDT_LOCALES);
                    strQuery.Append("\" WHERE \"Code\"='");
                    strQuery.Append(strLocaleID.Replace("'", "''"));
                    strQuery.Append("'");

                    RecLocale = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    RecLocale.DoQuery(strQuery.ToString());

                    if (SBO_Company.InTransaction) { SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit); }

                    // Reloads the matrix from the database after the commit, so the deleted locale
                    // disappears before a row is reselected.
                    LoadLocalesMatrix();

                    // Reselects the row above the deleted one. When that index is 0, the first row
                    // is selected instead, provided any rows remain; for example, deleting the
                    // only locale leaves nothing selected.
                    if (intVirtualRow > 0)
                    {
                        mLocalesMtx.SelectRow(intVirtualRow, true, false);
                    }
                    else if (intVirtualRow == 0 && mLocalesMtx.RowCount > 0)
                    {
                        intVirtualRow = 1;
                        mLocalesMtx.SelectRow(intVirtualRow, true, false);
                    }

                    SBO_Application.StatusBar.SetText("Operation Completed", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                return bolResult;
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction) { SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack); }
                HandleException("Unable to delete Locale.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (RecLocale != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(RecLocale);
                strQuery = null;
            }
        }

        //Retrieving the current Locales for the matrix
        public void LoadLocalesMatrix()
        {
            // Rebuilds the data table from a query that aliases Code, U_LanguageName, U_IsoCode
            // and the OLNG Name to the data column constants, then refreshes the matrix from it.
            // Because of the INNER JOIN on U_B1Language = OLNG.Code, a locale whose B1 language
            // code has no OLNG row is not listed. It is also called after every delete.
            log.Debug("LoadLocalesMatrix");

            try
            {
                System.Text.StringBuilder strQuery;

                strQuery = new System.Text.StringBuilder();
                strQuery.Append("SELECT \"LCL\".\"Code\" AS \"");
                strQuery.Append(DATACOLUMN_DTLOCALES_CODE);
                strQuery.Append("\", \"LCL\".\"U_LanguageName\" AS \"");
                strQuery.Append(DATACOLUMN_DTLOCALES_NAME);
                strQuery.Append("\", \"LCL\".\"U_IsoCode\" AS \"");
                strQuery.Append(DATACOLUMN_DTLOCALES_ISO);
                strQuery.Append("\", \"OLNG\".\"Name\" AS \"");
                strQuery.Append(DATACOLUMN_DTLOCALES_B1LANG);
                strQuery.Append("\" FROM \"@");
                strQuery.Append(UDT_LOCALES);
                strQuery.Append("\" AS \"LCL\" ");
                strQuery.Append("INNER JOIN \"OLNG\" ON \"OLNG\".\"Code\" = \"LCL\".\"U_B1Language\" ");

                // ExecuteQuery replaces the data table's columns and rows with the result;
                // LoadFromDataSource then copies them into the matrix.
                dDTLocales.ExecuteQuery(strQuery.ToString());
                mLocalesMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            { HandleException("Error populating locales matrix", ex); }
        }

        #endregion DB Queries

        #region "Form Event Methods"
        /// <summary>
        /// Only logs the close; releasing the control references is done by Release, which runs
        /// right after it.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion "Form Event Methods"

        #region class members

        /// <summary>
        /// One logger named after this class, shared by all instances, and used by every method for
        /// debug and error entries.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        
    }
}
