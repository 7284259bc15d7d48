/*
 * Runs an SAP Business One form for managing translations: label sets per language, held by a
 * translation web service, and translated copies of saved queries, held in query categories in the
 * company database. On load, query definitions come from a query service and are matched against
 * database rows; languages come from the translation service plus a locale lookup. Picking a
 * language rebuilds both grids from three per-language label caches (working, last-saved snapshot,
 * pending changes) and the query lists. Copy and add actions open a picker whose callback updates
 * the caches or writes categories and queries inside one database transaction. Update sends
 * pending labels per language to the service; closing the form releases every SAP UI COM field by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using System.Drawing;
using System.Web.Configuration;
using System.Dynamic;
using SAPbouiCOM;
using SAPbobsCOM;
using Newtonsoft.Json;
using melreTro;
using melriNex.Utils;
using melriNex.Objects;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Screen controller for the translations form; each SAP UI item is resolved once in
    /// LoadScreen, and item events are routed through the two HANDLE_ITEM_EVENT overrides to
    /// handlers that mostly return true, letting the event continue.
    /// </summary>
    public class BRASANIX_ManageTranslations : v33ParentSboForm
    {
        #region Constants/Privates
        // Item constants
        public const string FORM_ID = "BRASANIX_Translations";
        //--User Data Sources
        private const string DATATABLE_DTAPPSET = "dtAppSet";
        /// <summary>
        /// Column names of the label grid's data table; ClearRecreateGlobalGrid re-adds them after
        /// every clear, so they must match the grid column UIDs used there.
        /// </summary>
        private const string DATACOLUMN_DTAPPSET_NAME = "Name";
        private const string DATACOLUMN_DTAPPSET_COMMENT = "Comment";
        private const string DATACOLUMN_DTAPPSET_VALUE = "Value";
        private const string DATATABLE_DTQUERIES = "dtQueries";
        private const string DATACOLUMN_DTQUERIES_QUERY = "Query";
        private const string DATACOLUMN_DTQUERIES_EXISTS = "Exists";
        private const string USERDATASOURCE_UDAPP = "udApp";
        private const string USERDATASOURCE_UDLANG = "udLang";
        private const string USERDATASOURCE_UD_2 = "UD_2";
        private const string USERDATASOURCE_TBGLOBAL = "tbGlobal";
        
        //--Static Texts
        private const string STATICTEXT_LBAPP = "lbApp";
        
        //--Combos
        private const string COMBOBOX_CBAPP = "cbApp";
        private const string COMBOBOX_CBLANG = "cbLang";
        
        //--Statics Text
        private const string STATICTEXT_LBLANG = "lbLang";
        
        //--Folder
        private const string FOLDER_TBGLOBAL = "tbGlobal";
        private const string FOLDER_TBQUERIES = "tbQueries";
        
        //--Buttons
        private const string BUTTON_BTCANCEL = "btCancel";
        private const string BUTTON_BTUPDATE = "btUpdate";

        //--Grids
        private const string GRID_GRAPPSET = "grAppSet";
        private const string GRID_GRQUERIES = "grQueries";
        
        //--Buttons
        private const string BUTTON_2 = "2";
        private const string BUTTON_BTCOPYQRY = "btCopyQry";
        
        //--Static Texts
        private const string STATICTEXT_LBQUERY = "lbQuery";
        
        //--Static Texts
        private const string STATICTEXT_LBQRYVAL = "lbQryVal";
        
        //--Static Texts
        private const string STATICTEXT_LBDESC = "lbDesc";
        
        //--Edit Texts
        private const string EDITTEXT_TXDESC = "txDesc";
        
        //--Static Texts
        private const string STATICTEXT_LBREQ = "lbReq";
        
        //--Edit Texts
        private const string EDITTEXT_EDREQ = "edReq";

        //--Buttons
        private const string BUTTON_BTCOPYSET = "btCopySet";

        //--Statics Text
        private const string STATICTEXT_LBWARNING = "lbWarning";

        //--Buttons
        private const string BUTTON_ADD_LANGUAGE = "btAddLang";

        //--User Data Sources
        private const string USERDATASOURCE_FOLDERDS = "FolderDS";

        // Controls
        private System.Collections.Generic.List<KeyValuePair<string, string>> languages = new System.Collections.Generic.List<KeyValuePair<string, string>>();
        /// <summary>
        /// Working label set per language: key is the combo value (empty string for the default
        /// language), value an ExpandoObject mapping label name to an object with at least Value
        /// and Comment. Grid rows and edits are read from here.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _globalSettingsCache = new Dictionary<string, Object>();
        /// <summary>
        /// Snapshot per language of the labels as last loaded or saved; CancelGlobalSettingsUpdate
        /// rebuilds the working entry from it, and UpdateGlobalSettings refreshes it after a
        /// successful send.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _globalSettingsOriginalCache = new Dictionary<string, Object>();
        /// <summary>
        /// Pending changes per language, sent by UpdateGlobalSettings; an entry holds only edited
        /// labels after AddUpdateLabel, or a whole copied set after CopyLanguageLabelsUpdateCache.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _globalSettingsSaveCache = new Dictionary<string, Object>();
        /// <summary>
        /// Query definitions from the query service, keyed by query name; each value is read
        /// dynamically for Description and Requirements, and the key set decides which queries
        /// appear in the grid.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _queriesFromService = new Dictionary<string, Object>();
        /// <summary>
        /// Database query rows whose names are in the service set, with category and language split
        /// out of the category name; rebuilt by LoadQueriesFromDatabase and read by most query
        /// actions.
        /// </summary>
        private System.Collections.Generic.List<TranslationQuery> _queriesFromSQL = new System.Collections.Generic.List<TranslationQuery>();

        // Managed controls
        private DataTable ddtAppSet;
        private DataTable ddtQueries;
        private Item itmudApp;
        private UserDataSource uudApp;
        private Item itmudLang;
        private UserDataSource uudLang;
        private Item itmUD_2;
        private UserDataSource uUD_2;
        private Item itmtbGlobal;
        private UserDataSource utbGlobal;
        private Item itmlbApp;
        private StaticText slbApp;
        private Item itmcbApp;
        private ComboBox ccbApp;
        private Item itmcbLang;
        private ComboBox ccbLang;
        private Item itmlbLang;
        private StaticText slbLang;
        private Folder ftbGlobal;
        private Item itmtbQueries;
        private Folder ftbQueries;
        private Item itmbtCancel;
        private Button bbtCancel;
        private Item itmbtUpdate;
        private Button bbtUpdate;
        private Item itmgrAppSet;
        private Grid ggrAppSet;
        private Item itmgrQueries;
        private Grid ggrQueries;
        private Item itm2;
        private Button b2;
        private Item itmbtCopyQry;
        private Button bbtCopyQry;
        private Item itmlbQuery;
        private StaticText slbQuery;
        private Item itmlbQryVal;
        private StaticText slbQryVal;
        private Item itmlbDesc;
        private StaticText slbDesc;
        private Item itmtxDesc;
        private EditText etxDesc;
        private Item itmlbReq;
        private StaticText slbReq;
        private Item itmedReq;
        private EditText eedReq;
        private Item itmbtCopySet;
        private Button bbtCopySet;
        private Item itmlbWarning;
        private StaticText slbWarning;
        private Item itmbtAddLanguage;
        private Button bbtAddLanguage;
        private UserDataSource uFolderDS;

        // Constants
        private const string TABLENAME_QUERY_CATEGORY = "OQCN";
        private const string DATA_FIELD_CATEGORY_AUTH_ID = "AUTHGRPID";

        // Class Variables   
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Methods

        /// <summary>
        /// The form is not usable until InitializeObject has been called.
        /// </summary>
        public BRASANIX_ManageTranslations()
        {
        }

        /// <summary>
        /// Loads the form from its XML definition through the base class, registers this instance
        /// with the add-on, then binds controls and fills them; base.InitializeObject must run
        /// first because SboForm is used afterwards.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_Translations Form.");

            // Call Base Class Method
            FormXMLFile = "BRASANIX_ManageTranslations";
            base.InitializeObject(ParentAddOn, enSboFormTypes.sNormal, FormUID);

            // Get Form Type
            string assemblyName = this.GetType().Assembly.FullName;
            // Keeps the text before the first comma of the assembly full name, which is the simple
            // assembly name.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));

            // The add-on's form registry is keyed as "<form unique ID>;<assembly name>", so events
            // for this form instance can be found by both parts.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);

            // Load Screen
            LoadScreen();
        }

        /// <summary>
        /// Binds every managed field to its form data source or item, casting each item's Specific
        /// to its control type; all later methods assume these fields are set, so PopulateControls
        /// is called last.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_Translations screen items.");

            // Set managed variables
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            ddtAppSet = SboForm.DataSources.DataTables.Item(DATATABLE_DTAPPSET);
            ddtQueries = SboForm.DataSources.DataTables.Item(DATATABLE_DTQUERIES);
            uudApp = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDAPP);
            uudLang = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UDLANG);
            uUD_2 = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UD_2);
            utbGlobal = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TBGLOBAL);

            //----------------------------------
            // lbApp
            //----------------------------------
            itmlbApp = SboForm.Items.Item(STATICTEXT_LBAPP);

            slbApp = (StaticText)(itmlbApp.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // cbApp
            //----------------------------------
            itmcbApp = SboForm.Items.Item(COMBOBOX_CBAPP);

            ccbApp = (ComboBox)(itmcbApp.Specific);

            //----------------------------------
            // cbLang
            //----------------------------------
            itmcbLang = SboForm.Items.Item(COMBOBOX_CBLANG);

            ccbLang = (ComboBox)(itmcbLang.Specific);

            //----------------------------------
            // lbLang
            //----------------------------------
            itmlbLang = SboForm.Items.Item(STATICTEXT_LBLANG);

            slbLang = (StaticText)(itmlbLang.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // tbGlobal
            //----------------------------------
            itmtbGlobal = SboForm.Items.Item(FOLDER_TBGLOBAL);

            ftbGlobal = (Folder)(itmtbGlobal.Specific);

            //----------------------------------
            // tbQueries
            //----------------------------------
            itmtbQueries = SboForm.Items.Item(FOLDER_TBQUERIES);

            ftbQueries = (Folder)(itmtbQueries.Specific);

            //----------------------------------
            // btCancel
            //----------------------------------
            itmbtCancel = SboForm.Items.Item(BUTTON_BTCANCEL);

            bbtCancel = (Button)(itmbtCancel.Specific);

            //----------------------------------
            // btUpdate
            //----------------------------------
            itmbtUpdate = SboForm.Items.Item(BUTTON_BTUPDATE);

            bbtUpdate = (Button)(itmbtUpdate.Specific);

            //----------------------------------
            // grAppSet
            //----------------------------------
            itmgrAppSet = SboForm.Items.Item(GRID_GRAPPSET);

            ggrAppSet = (Grid)(itmgrAppSet.Specific);

            //----------------------------------
            // grQueries
            //----------------------------------
            itmgrQueries = SboForm.Items.Item(GRID_GRQUERIES);

            ggrQueries = (Grid)(itmgrQueries.Specific);

            //----------------------------------
            // 2
            //----------------------------------
            itm2 = SboForm.Items.Item(BUTTON_2);

            b2 = (Button)(itm2.Specific);

            //----------------------------------
            // btCopyQry
            //----------------------------------
            itmbtCopyQry = SboForm.Items.Item(BUTTON_BTCOPYQRY);

            bbtCopyQry = (Button)(itmbtCopyQry.Specific);

            //----------------------------------
            // lbQuery
            //----------------------------------
            itmlbQuery = SboForm.Items.Item(STATICTEXT_LBQUERY);

            slbQuery = (StaticText)(itmlbQuery.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // lbQryVal
            //----------------------------------
            itmlbQryVal = SboForm.Items.Item(STATICTEXT_LBQRYVAL);

            slbQryVal = (StaticText)(itmlbQryVal.Specific);

            //----------------------------------
            // lbDesc
            //----------------------------------
            itmlbDesc = SboForm.Items.Item(STATICTEXT_LBDESC);

            slbDesc = (StaticText)(itmlbDesc.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // txDesc
            //----------------------------------
            itmtxDesc = SboForm.Items.Item(EDITTEXT_TXDESC);

            etxDesc = (EditText)(itmtxDesc.Specific);

            //----------------------------------
            // lbReq
            //----------------------------------
            itmlbReq = SboForm.Items.Item(STATICTEXT_LBREQ);

            slbReq = (StaticText)(itmlbReq.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // edReq
            //----------------------------------
            itmedReq = SboForm.Items.Item(EDITTEXT_EDREQ);

            eedReq = (EditText)(itmedReq.Specific);

            //----------------------------------
            // btCopySet
            //----------------------------------
            itmbtCopySet = SboForm.Items.Item(BUTTON_BTCOPYSET);

            bbtCopySet = (Button)(itmbtCopySet.Specific);

            //----------------------------------
            // lbWarning
            //----------------------------------
            itmlbWarning = SboForm.Items.Item(STATICTEXT_LBWARNING);

            slbWarning = (StaticText)(itmlbWarning.Specific);
            //! Not assigned to datasource

            //----------------------------------
            // btAddLang
            //----------------------------------
            itmbtAddLanguage = SboForm.Items.Item(BUTTON_ADD_LANGUAGE);

            bbtAddLanguage = (Button)(itmbtAddLanguage.Specific);

            // Load comboboxes
            PopulateControls();

        }

        /// <summary>
        /// Removing references to SAP.
        /// </summary>
        private void Release()
        {
            // Errors are logged and swallowed, so closing the form never fails here; any field
            // released before the error stays null.
            try
            {
                // Get all the members that are for UI objects.
                System.Reflection.FieldInfo[] oFields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                // Only non-public instance fields of this class are scanned; the static logger and
                // the constant item IDs are not affected.
                foreach (System.Reflection.FieldInfo oField in oFields)
                {
                    // Matches fields whose type lives in the SAP UI interop namespace, such as
                    // Item, Grid, DataTable and UserDataSource; strings, lists and dictionaries
                    // are left alone.
                    if (oField.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        // Remove reference.
                        object oTempObject = oField.GetValue(this);
                        if (oTempObject != null)
                        {
                            // Each COM reference is released and the field nulled, so a field
                            // touched after the form closes will fail with a null reference rather
                            // than a stale COM object.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(oField.GetValue(this));
                            oField.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sErrorMsg = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(sErrorMsg, ex);
            }
        }

        /// <summary>
        /// Logs the error wrapped with the message, then shows the message plus the whole inner
        /// exception chain both on the status bar and in a dialog, and unfreezes the form so
        /// callers can return straight after it.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            // Show message
            System.Text.StringBuilder sb = new StringBuilder();
            // For "Error saving" with an outer exception "A" holding inner "B", the text becomes
            // "Error saving: A; B; "; with a null exception it is just the message.
            sb.Append(Message);
            if (ex != null) sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            this.SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            this.SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
            // Unfreezing here is why callers that return early after a failure still leave the
            // form usable.
            this.SboForm.Freeze(false);
        }

        #region Override Methods

        /// <summary>
        /// Before-handler: link-arrow presses on either grid open this add-on's own editor or the
        /// SAP query, and setting BubbleEvent to false cancels SAP's default linked-object handling
        /// for that press.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                BoEventTypes et = pVal.EventType;
                switch (et)
                {
                    // The grid link arrows exist because ClearRecreateGlobalGrid and
                    // ClearRecreateQueriesGrid give the first column a linked object type.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:

                        switch(pVal.ItemUID)
                        {
                            case GRID_GRAPPSET:
                                GRID_GRAPPSET_LINK_PRESSED_BEFORE(pVal);
                                BubbleEvent = false;
                                break;
                            case GRID_GRQUERIES:
                                GRID_GRQUERIES_LINK_PRESSED_BEFORE(pVal);
                                BubbleEvent = false;
                                break;
                            default:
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
        /// After-handler for combo selections, button presses and form close; each handler's return
        /// value is written back to BubbleEvent, and exceptions from any handler end up in
        /// HandleException.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CBAPP: BubbleEvent = COMBOBOX_CBAPP_COMBOSELECT_EVENT_AFTER(pVal); break;
                            case COMBOBOX_CBLANG: BubbleEvent = COMBOBOX_CBLANG_COMBOSELECT_EVENT_AFTER(pVal); break;
                            default:
                                break;
                        }
                        break;
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTUPDATE: BubbleEvent = BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_2: BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTCOPYQRY: BubbleEvent = BUTTON_BTCOPYQRY_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTCOPYSET: BubbleEvent = BUTTON_BTCOPYSET_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_ADD_LANGUAGE: BubbleEvent = BUTTON_ADD_LANGUAGE_PRESSED_EVENT_AFTER(pVal); break;
                            // A press on the queries grid, such as a row header click, goes to
                            // SelectQuery to show that query's description and requirements.
                            case GRID_GRQUERIES: BubbleEvent = MATRIX_LINK_PRESSED_AFTER(pVal); break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release, while the controls are still bound.
                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        this.Release();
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

        private bool IsAddMode { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the form on first load inside a freeze; the order matters, and any exception stops
        /// the remaining steps and is reported through HandleException.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_Translations controls.");

            SboForm.Freeze(true);
            try
            {
                // Throws when the service or the database returns no queries, in which case the
                // tab, icons and combos below are not set up.
                LoadAllAvailableTranslationQueries();
                // Clicking the global tab makes it the visible tab when the form opens.
                itmtbGlobal.Click(BoCellClickType.ct_Regular);
                LoadIcons();
                // Fills the languages list that LoadLocaleComboChoices reads, so it must run
                // first.
                LoadConfiguredLanguages();
                LoadLocaleComboChoices();
                LoadApplicationsCombo();
                itmtxDesc.Enabled = false;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            SboForm.Freeze(false);
        }

        #region Item Event Handles

        #region Explicit Item Event Handles

        #region Before Action Event Handle

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion

        #region After Action Event Handle

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #endregion

        #region Button Handles

        #region Cancel Button Handle

        /// <summary>
        /// Cancel restores the selected language's labels from the saved snapshot and rebuilds the
        /// grid.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");
            return CancelChanges();
        }

        #endregion

        #region Update Button Handle

        /// <summary>
        /// Sends every pending label change, for all languages in the combo, to the translation
        /// service.
        /// </summary>
        public bool BUTTON_BTUPDATE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATE_PRESSED_EVENT_AFTER");
            return UpdateGlobalSettings();
        }

        #endregion

        #region Button 2

        /// <summary>
        /// Only logs; returning true lets SAP continue with the button's default handling.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion

        #region Copy Query Button

        /// <summary>
        /// Opens a picker of source languages that have queries; the copy itself happens in
        /// CopyQueriesUpdate after a choice.
        /// </summary>
        public bool BUTTON_BTCOPYQRY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCOPYQRY_PRESSED_EVENT_AFTER");
            return CopyLanguageQueries();
        }

        #endregion

        #region Copy Set Button

        /// <summary>
        /// Opens a picker of source languages; the copy itself happens in
        /// CopyLanguageLabelsUpdateCache after a choice.
        /// </summary>
        public bool BUTTON_BTCOPYSET_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCOPYSET_PRESSED_EVENT_AFTER");
            return CopyLanguageProperties();
        }

        #endregion

        #region Add Language Button

        /// <summary>
        /// Opens the picker of locales that can be added, then reloads the configured languages
        /// list.
        /// </summary>
        public bool BUTTON_ADD_LANGUAGE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADD_LANGUAGE_PRESSED_EVENT_AFTER");
            return AddLanguage();
        }

        #endregion

        #endregion

        #region Grid Handles

        #region Update Application Setup Grid Button 

        /// <summary>
        /// Opens the label editor for the clicked row of the label grid.
        /// </summary>
        public void GRID_GRAPPSET_LINK_PRESSED_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_PRODFMTX_LINK_PRESSED_EVENT_AFTER");
            LoadEditLabelForm(pVal.Row);
        }

        #endregion

        #region Link Pressed Event

        /// <summary>
        /// Opens the SAP saved query for the clicked row, if it exists for the selected language.
        /// </summary>
        public void GRID_GRQUERIES_LINK_PRESSED_BEFORE(ItemEvent pVal)
        {
            log.Debug("GRID_GRQUERIES_LINK_PRESSED_BEFORE");
            LoadQueryForm(pVal.Row);
        }

        #endregion

        #endregion

        #region ComboBox Hanldes

        #region cbApp Combo Select Event

        /// <summary>
        /// A new application selection resets the language combo to its first entry.
        /// </summary>
        public bool COMBOBOX_CBAPP_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCOPYSET_PRESSED_EVENT_AFTER");
            return SelectApplication();
        }

        #endregion

        #region cbLang Combo Select Event

        /// <summary>
        /// A language selection rebuilds both grids for that language.
        /// </summary>
        public bool COMBOBOX_CBLANG_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CBTEMPL_COMBOSELECT_EVENT_AFTER");
            return SelectLanguage();
        }

        #endregion

        #endregion

        #region Form Close

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion

        #region Query Management

        /// <summary>
        /// Returns SelectQuery's result, which is always true.
        /// </summary>
        public bool MATRIX_LINK_PRESSED_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_LINK_PRESSED_AFTER");

            return SelectQuery(pVal);
        }

        /// <summary>
        /// Opens the saved query for the grid row by finding its entry in the SAP menu tree and
        /// activating that menu item; rows marked "N" only show a hint to use the copy button.
        /// </summary>
        private void LoadQueryForm(int iRow)
        {
            try
            {
                // "N" is set by QueriesLanguageSelected when no database query with this name
                // exists for the selected language.
                if (ddtQueries.GetValue(DATACOLUMN_DTQUERIES_EXISTS, iRow).ToString() == "N")
                {
                    SBO_Application.MessageBox("This query does not exist, to add missing queries please use the copy query button.", 1, "Ok", "", "");
                    return;
                }

                string queryName = ddtQueries.GetValue(DATACOLUMN_DTQUERIES_QUERY, iRow).ToString();

                // The whole SAP menu is read as XML to find the menu UID of the query; the query's
                // category name and its own name are both menu captions.
                string xmlMenu = SBO_Application.Menus.GetAsXML();

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlMenu);

                // Only a query in the selected language's category is opened; with no match in the
                // cache nothing happens and no message is shown.
                var query =  _queriesFromSQL
                    .Where(x => x.Name == queryName && x.Language == ccbLang.Selected.Value)
                    .FirstOrDefault();

                if(query != null)
                {
                    
                    // Looks for a menu captioned with the query name anywhere beneath a menu
                    // captioned with the full category name, e.g. "B1WebAPI_Orders_fr-FR"
                    // containing "Order list".
                    var foundQueryMenu = xmlDoc.SelectNodes("//Menu[@String='" + query.FullCategory + "']//Menu[@String='" + queryName + "']");
                    // Queries added in this session are in the database but not yet in the
                    // client's loaded menu, so no node is found for them.
                    if (foundQueryMenu.Count == 0)
                    {
                        SBO_Application.MessageBox("You must restart SAP Business One before opening\u00A0newly copied queries", 1, "Ok", "", "");
                        return;
                    }
                    // Uses the first match's UniqueID attribute; activating that menu opens the
                    // query as the SAP client would.
                    SBO_Application.ActivateMenuItem(foundQueryMenu.Item(0).Attributes.GetNamedItem("UniqueID").InnerText);
                }
            }
            catch(Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
        }

        #endregion

        #region Application Setup Management

        /// <summary>
        /// Applies one edited label: merges it into the pending changes for the selected language,
        /// updates the displayed value, redraws the grid and enables Update and Cancel.
        /// LoadEditLabelForm hands this form to the editor as TranslationsFather. Returns false
        /// after reporting any error.
        /// </summary>
        public bool AddUpdateLabel(StoreFrontLabelDetails labelDetails, bool isAdd)
        {
            bool retVal = true;

            SboForm.Freeze(true);

            try
            {
                //Add to appropriate language cache
                if (_globalSettingsSaveCache.ContainsKey(ccbLang.Selected.Value))
                {
                    // The pending entry for a language is an ExpandoObject of label name to label
                    // object, so it can be read as a dictionary.
                    IDictionary<string, object> labels = _globalSettingsSaveCache[ccbLang.Selected.Value] as ExpandoObject;
                    if (labels.ContainsKey(labelDetails.Name))
                    {
                        UpdateLabelInSaveCache(labelDetails);
                    } else
                    {
                        AddLabelToSaveCache(labelDetails);
                    }
                }
                else
                {
                    AddLabelToSaveCache(labelDetails);
                }

                //Update local cache
                UpdateLocalCache(labelDetails);

                //Update the grid
                ClearRecreateGlobalGrid();
                // The grid is rebuilt from the working cache, which UpdateLocalCache has just
                // changed.
                PopulateGlobalSettingsGrid();

                //Make changed button available
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                // Update and Cancel stay enabled until the changes are sent or cancelled, both of
                // which disable them again.
                itmbtUpdate.Enabled = true;
                itmbtCancel.Enabled = true;
            }
            catch (Exception ex)
            {
                HandleException("Error updating label.", ex);
                return false;
            }

            SboForm.Freeze(false);

            return retVal;
        }

        #endregion

        #region Load Event Functions

        /// <summary>
        /// Resets the language combo when an application is chosen; nothing else changes here, and
        /// it always returns true.
        /// </summary>
        private bool SelectApplication()
        {
            SboForm.Freeze(true);

            //Reset language to blank
            //Clear everything out
            if(ccbLang.Selected != null && !String.IsNullOrEmpty(ccbLang.Selected.Value))
            {
                // Index 0 is the first combo entry; LoadConfiguredLanguages puts the default
                // language with an empty value first.
                ccbLang.Select(0, BoSearchKey.psk_Index);
            }

            SboForm.Freeze(false);
            return true;
        }

        /// <summary>
        /// Rebuilds both grids for the newly selected language: empty the data tables and re-add
        /// their columns, then fill them from the label cache and the query lists; errors are
        /// reported and return false, and the finally block always unfreezes.
        /// </summary>
        private bool SelectLanguage()
        {
            try
            {
                SboForm.Freeze(true);

                // The columns have to exist again before any row is added, since ClearRecreate
                // methods clear the whole data table.
                ClearRecreateGlobalGrid();
                ClearRecreateQueriesGrid();

                SboForm.Freeze(false);
                SboForm.Freeze(true);

                // Labels are fetched from the service only the first time a language is selected;
                // later selections reuse the cache, including unsaved edits.
                GlobalAppLanguageSelected();
                QueriesLanguageSelected();
            }
            catch(Exception ex)
            {
                HandleException("Error selecting language.", ex);
                return false;
            }
            finally
            {
                //Finished loading
                SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// This method loads the form when the selected language has changed.
        /// </summary>
        private void GlobalAppLanguageSelected()
        {
            // Ensures the selected language's labels are cached, then fills the label grid from
            // the cache.
            LoadGlobalSettingsFromServiceToCache();
            PopulateGlobalSettingsGrid();

            //Can be 1 as the default language will always be in the combobox
            itmbtCopySet.Enabled = ccbLang.ValidValues.Count > 1;
        }

        /// <summary>
        /// This method loads the form when the selected language has changed.
        /// </summary>
        private void QueriesLanguageSelected()
        {
            // Builds one grid row per query defined by the service, in service key order, marked
            // "Y" when the selected language already has a database query with that name and "N"
            // otherwise.
            List<TranslationQuery> gridQueries = new List<TranslationQuery>();
            var selectedLanguage = ccbLang.Selected.Value;

            // For the default language the selected value is empty, matching queries whose
            // category name has no language part.
            var existingQueries = _queriesFromSQL.Where(x => x.Language == selectedLanguage);
            var templateQueries = _queriesFromService.Keys.ToList();

            // For service queries "A" and "B" with only "A" stored for "fr-FR", selecting "fr-FR"
            // gives rows A/Y and B/N.
            foreach (string query in templateQueries)
            {
                gridQueries.Add(new TranslationQuery()
                {
                    Name = query,
                    Exists = existingQueries.Where(x => x.Name == query).FirstOrDefault() != null ? "Y" : "N"
                });
            }

            PopulateQueriesGrid(gridQueries);
        }

        /// <summary>
        /// On a row header click with a valid row, shows the selected query's description and
        /// requirements from the service definition and puts its name in the caption; any other
        /// press on the grid clears these fields.
        /// </summary>
        private bool SelectQuery(ItemEvent pVal)
        {
            string sColUID = pVal.ColUID;
            int iRow = pVal.Row;

            // Row -1 is the header row, so only data rows are accepted.
            if (sColUID == "RowsHeader" && iRow > -1)
            {
                string query = ddtQueries.GetValue(DATACOLUMN_DTQUERIES_QUERY, iRow).ToString();
                // The grid row's name is always a service key, because QueriesLanguageSelected
                // builds rows from those keys.
                dynamic row = _queriesFromService[query];

                etxDesc.Value = row.Description;
                eedReq.Value = row.Requirements;
                slbQryVal.Caption = query;
                itmlbQryVal.BackColor = ColorUtils.Disabled;
            }
            else
            {
                etxDesc.Value = string.Empty;
                eedReq.Value = string.Empty;
                slbQryVal.Caption = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Adds all rows in one call and then fills them by index; with an empty list nothing is
        /// added and the grid stays empty.
        /// </summary>
        private void PopulateQueriesGrid(List<TranslationQuery> gridQueries)
        {
            if (gridQueries.Count > 0)
            {
                ddtQueries.Rows.Add(gridQueries.Count);
                var iRow = 0;

                foreach (TranslationQuery dr in gridQueries)
                {
                    ddtQueries.SetValue(DATACOLUMN_DTQUERIES_QUERY, iRow, dr.Name);
                    ddtQueries.SetValue(DATACOLUMN_DTQUERIES_EXISTS, iRow, dr.Exists);
                    iRow++;
                }
            }
        }

        /// <summary>
        /// Empties the query data table, re-adds its two columns and sets grid column widths; must
        /// run before PopulateQueriesGrid.
        /// </summary>
        private void ClearRecreateQueriesGrid()
        {
            ddtQueries.Clear();

            // The Exists column is one character wide because it only ever holds "Y" or "N".
            ddtQueries.Columns.Add(DATACOLUMN_DTQUERIES_QUERY, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 254);
            ddtQueries.Columns.Add(DATACOLUMN_DTQUERIES_EXISTS, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 1);

            //RowsHeader
            ggrQueries.Columns.Item("RowsHeader").Width = 20;

            //Query
            EditTextColumn colQuery = (EditTextColumn)ggrQueries.Columns.Item(DATACOLUMN_DTQUERIES_QUERY);
            colQuery.LinkedObjectType = "4";
            ggrQueries.Columns.Item(DATACOLUMN_DTQUERIES_QUERY).Width = 167;

            //Exists
            ggrQueries.Columns.Item(DATACOLUMN_DTQUERIES_EXISTS).Width = 40;
        }
        #endregion

        #region Button Event Functions

        /// <summary>
        /// Checks that an application and a non-default target language are chosen, then opens the
        /// source-language picker for labels; the form is unfrozen in every case.
        /// </summary>
        private bool CopyLanguageProperties()
        {
            SboForm.Freeze(true);
            try
            {
                // On failure a dialog has already been shown, and false is returned without
                // opening the picker.
                if (!ValidateAppLanguageSelections())
                {
                    return false;
                }
                LoadLanguagesToCopyFromForm(false);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error copying language properties.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Same checks as CopyLanguageProperties, then opens the source-language picker restricted
        /// to languages that have queries.
        /// </summary>
        private bool CopyLanguageQueries()
        {
            SboForm.Freeze(true);
            try
            {
                if (!ValidateAppLanguageSelections())
                {
                    return false;
                }
                LoadLanguagesToCopyFromForm(true);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error copying language queries.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Discards unsaved label edits for the selected language only; pending changes for other
        /// languages stay and are still sent by Update.
        /// </summary>
        private bool CancelChanges()
        {
            try
            {
                SboForm.Freeze(true);

                // The data table is cleared before the cache is restored, so
                // PopulateGlobalSettingsGrid can add rows to an empty table.
                ClearRecreateGlobalGrid();
                CancelGlobalSettingsUpdate();
                PopulateGlobalSettingsGrid();

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error canceling changes", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Opens the add-language picker and reloads the languages list from the service and locale
        /// data; errors are reported and return false.
        /// </summary>
        private bool AddLanguage()
        {
            SboForm.Freeze(true);

            try
            {
                // The language is created later, in AddFileTranslation, when the picker returns a
                // choice.
                LoadLanguagesToAddForm();
                LoadConfiguredLanguages();
            }
            catch (Exception ex)
            {
                HandleException("Error adding language.", ex);
                return false;
            }

            SboForm.Freeze(false);

            return true;
        }

        #endregion

        #endregion

        #region Helper Methods

        /// <summary>
        /// Sets the add-language button's image from the shared icon set.
        /// </summary>
        private void LoadIcons()
        {
            bbtAddLanguage.Image = Objects.ImageIcons.PlusIcon;
        }

        /// <summary>
        /// Makes sure the working and snapshot caches hold the selected language: a cached language
        /// is left as is, otherwise the service's JSON is deserialized twice so the two caches get
        /// separate objects and editing one never changes the other.
        /// </summary>
        private void LoadGlobalSettingsFromServiceToCache()
        {
            dynamic globalSettings = new ExpandoObject();
            dynamic globalSettingsOriginal = new ExpandoObject();

            // Only the working cache is checked here; the snapshot is added in the same branch as
            // the working entry.
            if (_globalSettingsCache.ContainsKey(ccbLang.Selected.Value))
            {
                globalSettings = _globalSettingsCache[ccbLang.Selected.Value];
            }
            else
            {
                var service = TranslationServiceUtils.InitService(SBO_Company);
                var jsonResult = service.LoadResourceFileTranslations(ccbLang.Selected.Value);
                try
                {
                    // A deserialization failure, or a key already present in either dictionary, is
                    // wrapped with a message pointing at the inner exception.
                    _globalSettingsCache.Add(ccbLang.Selected.Value, JsonConvert.DeserializeObject<ExpandoObject>(jsonResult));
                    _globalSettingsOriginalCache.Add(ccbLang.Selected.Value, JsonConvert.DeserializeObject<ExpandoObject>(jsonResult));
                }
                catch (Exception ex)
                {
                    throw new Exception("Error in translation service. Please see inner exception for details.", ex);
                }
            }
        }

        /// <summary>
        /// Shows a dialog and returns false when no application is chosen or the selected language
        /// is the default (empty value); copying always targets the selected language.
        /// </summary>
        private bool ValidateAppLanguageSelections()
        {
            //Trying to copy to an application and no app has been selected
            if (ccbApp.Selected == null || String.IsNullOrEmpty(ccbApp.Selected.Value))
            {
                SBO_Application.MessageBox("Please select an Application.", 1, "Ok", "", "");
                return false;
            }

            //Trying to clone to an application and no appropriate language has been selected
            else if (ccbLang.Selected == null || String.IsNullOrEmpty(ccbLang.Selected.Value))
            {
                // The default language has an empty value, so an empty selection means the default
                // is the copy target.
                SBO_Application.MessageBox("Cannot copy to default language.", 1, "Ok", "", "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empties the label data table and re-adds Name, Value and Comment columns of 254
        /// characters; all three grid columns are made read-only, so labels change only through the
        /// edit form.
        /// </summary>
        private void ClearRecreateGlobalGrid()
        {
            // Clearing removes the columns as well, which is why they are added again straight
            // after.
            ddtAppSet.Clear();

            // 254 is also the limit PopulateGlobalSettingsGrid truncates values and comments to.
            ddtAppSet.Columns.Add(DATACOLUMN_DTAPPSET_NAME, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 254);
            ddtAppSet.Columns.Add(DATACOLUMN_DTAPPSET_VALUE, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 254);
            ddtAppSet.Columns.Add(DATACOLUMN_DTAPPSET_COMMENT, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 254);

            //RowsHeader
            ggrAppSet.Columns.Item("RowsHeader").Width = 20;

            //Name
            EditTextColumn colName = (EditTextColumn)ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_NAME);
            colName.LinkedObjectType = "4";
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_NAME).Width = 135;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_NAME).Editable = false;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_NAME).BackColor = ColorUtils.Disabled;

            //Value
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_VALUE).Width = 200;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_VALUE).Editable = false;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_VALUE).BackColor = ColorUtils.Disabled;

            //Comment
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_COMMENT).Width = 135;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_COMMENT).Editable = false;
            ggrAppSet.Columns.Item(DATACOLUMN_DTAPPSET_COMMENT).BackColor = ColorUtils.Disabled;
        }

        /// <summary>
        /// Loads the languages list into the language combo and selects the entry with the empty
        /// value, i.e. the default language.
        /// </summary>
        private void LoadLocaleComboChoices()
        {
            // LoadConfiguredLanguages must have filled the languages list before this call.
            ControlHelper.LoadComboBoxFromList(SBO_Company, ccbLang, languages, false);
            ControlHelper.SetComboBoxDefault(SBO_Company, ccbLang, string.Empty, BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// Rebuilds the languages list: the default language first, with an empty key, then each
        /// language the translation service has a resource file for, named through a locale lookup
        /// in the database.
        /// </summary>
        private void LoadConfiguredLanguages()
        {
            var service = TranslationServiceUtils.InitService(SBO_Company);
            var langs = service.LoadResourceFileLanguages();

            // If the service reports no languages, the existing list is kept unchanged, not
            // cleared.
            if (langs.Length == 0)
            {
                return;
            }

            // Clearing only after the check above keeps the previous list when the service returns
            // nothing.
            languages.Clear();
            // Each code has single quotes doubled and the codes are joined with "','" to fill the
            // placeholder in the resource query, e.g. ["fr-FR","de-DE"] gives fr-FR','de-DE.
            string queryList = String.Join("','", langs.Select(x => EscapeSqlValue(x)));

            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                // The empty key is the value the rest of the form uses for the default language,
                // e.g. in QueriesLanguageSelected and ValidateAppLanguageSelections.
                languages.Add(new KeyValuePair<string, string>(string.Empty, "English"));

                var query = string.Format(QueryHelper.GetGenericResourceQuery("SQL_LoadLanguageChoicesFromLocaleByIso"), queryList);
                Recordset rs = reader.GetRecordSet(query);
                
                var queryLocales = new List<string>();

                // Codes are normalized by FormatLocale, so "fr-fr" and "FR-FR" both become "fr-FR"
                // and only the first row for a code is kept.
                while (!rs.EoF)
                {
                    var localeCode = FormatLocale(rs.Fields.Item("Code").Value.ToString());

                    //Handles for the duplicates with the en-US and en-GB
                    if (!queryLocales.Contains(localeCode))
                    {
                        languages.Add(new KeyValuePair<string, string>(localeCode, rs.Fields.Item("Name").Value.ToString()));
                    }
                    queryLocales.Add(localeCode);

                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Fills the application combo from a named resource query and preselects the single
        /// application when there is only one.
        /// </summary>
        private void LoadApplicationsCombo()
        {
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccbApp, "_ZEDS_MenuManager_LoadLicensedApps", true);
            
            //Only one app -> select it
            if (ccbApp.ValidValues.Count == 2)
            {
                // With two entries the entry at index 1 is the only application, so it is chosen;
                // otherwise the empty value is selected.
                ControlHelper.SetComboBoxDefault(SBO_Company, ccbApp, "1", BoSearchKey.psk_Index);
            }
            else
                ControlHelper.SetComboBoxDefault(SBO_Company, ccbApp, string.Empty, BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// Writes one grid row per label of the selected language, in cache key order; the data
        /// table must have been cleared and its columns re-added first.
        /// </summary>
        private void PopulateGlobalSettingsGrid()
        {
            // Throws if the selected language has not been cached, so GlobalAppLanguageSelected
            // loads it first; a non-Expando value leaves the grid empty.
            IDictionary<string, object> newCache = _globalSettingsCache[ccbLang.Selected.Value] as ExpandoObject;



            if (newCache != null)
            {
                // Adds all rows at once, then sets each by index.
                ddtAppSet.Rows.Add(newCache.Count);
                int iRow = 0;
                foreach (var data in newCache.Keys)
                {
                    dynamic row = newCache[data];
                    ddtAppSet.SetValue(DATACOLUMN_DTAPPSET_NAME, iRow, data);
                    // Texts over 254 characters are cut to 251 plus "...", e.g. a 300-character
                    // comment becomes exactly 254 characters, fitting the column size; shorter
                    // texts are stored as they are.
                    ddtAppSet.SetValue(DATACOLUMN_DTAPPSET_COMMENT, iRow, row.Comment.Length <= 254 ? row.Comment : row.Comment.Substring(0, 251) + "...");
                    ddtAppSet.SetValue(DATACOLUMN_DTAPPSET_VALUE, iRow, row.Value.Length <= 254 ? row.Value : row.Value.Substring(0, 251) + "...");
                    iRow++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the selected language's working labels from its snapshot through a JSON
        /// round-trip, so the restored set shares no objects with the snapshot, and drops that
        /// language's pending changes.
        /// </summary>
        private void CancelGlobalSettingsUpdate()
        {
            if (ccbLang.Selected != null)
            {
                // Throws if no snapshot exists for the selected language.
                var serializedCache = JsonConvert.SerializeObject(_globalSettingsOriginalCache[ccbLang.Selected.Value]);
                _globalSettingsCache[ccbLang.Selected.Value] = JsonConvert.DeserializeObject<ExpandoObject>(serializedCache);
                _globalSettingsSaveCache.Remove(ccbLang.Selected.Value);
                itmbtUpdate.Enabled = false;
                itmbtCancel.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the label edit form with the clicked row's name, comment and value, so the edit
        /// form starts from the grid text, which is truncated for texts over 254 characters.
        /// </summary>
        private void LoadEditLabelForm(int iRow)
        {
            BRASANIX_AddEditLabels addEditLabels = new BRASANIX_AddEditLabels();

            // Type is always "System" for labels edited from this grid.
            addEditLabels.LabelDetails = new StoreFrontLabelDetails()
            {
                Name = ddtAppSet.GetValue(DATACOLUMN_DTAPPSET_NAME, iRow).ToString(),
                Type = "System",
                Comment = ddtAppSet.GetValue(DATACOLUMN_DTAPPSET_COMMENT, iRow).ToString(),
                Value = ddtAppSet.GetValue(DATACOLUMN_DTAPPSET_VALUE, iRow).ToString()
            };
            addEditLabels.TranslationsFather = this;
            addEditLabels.InitializeObject(m_ParentAddon, string.Empty);
            addEditLabels.SetFormType();
        }

        /// <summary>
        /// Overwrites name, type, value and comment of a label already pending for the selected
        /// language; the caller checks that both the language entry and the label exist.
        /// </summary>
        private void UpdateLabelInSaveCache(StoreFrontLabelDetails labelDetails)
        {
            // The pending labels are ExpandoObjects, so the same object is read as a dictionary
            // here and changed dynamically below.
            IDictionary<string, object> currentLanguageLabels = _globalSettingsSaveCache[ccbLang.Selected.Value] as ExpandoObject;
            dynamic label = currentLanguageLabels[labelDetails.Name] as ExpandoObject;

            label.Name = labelDetails.Name;
            label.Type = labelDetails.Type;
            label.Value = labelDetails.Value;
            label.Comment = labelDetails.Comment;
        }

        /// <summary>
        /// Adds a label as a new object with Name, Type, Value and Comment to the selected
        /// language's pending changes, creating that language's entry on first use.
        /// </summary>
        private void AddLabelToSaveCache(StoreFrontLabelDetails labelDetails)
        {
            IDictionary<string, Object> newLabelDetails = new ExpandoObject();
            newLabelDetails.Add("Name", labelDetails.Name);
            newLabelDetails.Add("Type", labelDetails.Type);
            newLabelDetails.Add("Value", labelDetails.Value);
            newLabelDetails.Add("Comment", labelDetails.Comment);

            // The label must not yet be in the pending entry, because Add throws on a duplicate
            // key; AddUpdateLabel checks this first.
            if (_globalSettingsSaveCache.ContainsKey(ccbLang.Selected.Value))
            {
                IDictionary<string, object> label = _globalSettingsSaveCache[ccbLang.Selected.Value] as ExpandoObject;
                label.Add(labelDetails.Name, newLabelDetails);
            }
            else
            {
                IDictionary<string, Object> languageLabels = new ExpandoObject();
                languageLabels.Add(labelDetails.Name, newLabelDetails);
                _globalSettingsSaveCache.Add(ccbLang.Selected.Value, languageLabels);
            }
        }

        /// <summary>
        /// Changes only the displayed Value of an existing label in the selected language's working
        /// cache; a name not in the cache is ignored, and the comment is not changed here.
        /// </summary>
        private void UpdateLocalCache(StoreFrontLabelDetails labelDetails)
        {
            if (ccbLang.Selected != null && _globalSettingsCache.ContainsKey(ccbLang.Selected.Value))
            {
                IDictionary<string, object> cacheLabels = _globalSettingsCache[ccbLang.Selected.Value] as ExpandoObject;
                if (cacheLabels.ContainsKey(labelDetails.Name))
                {
                    dynamic cacheLabel = cacheLabels[labelDetails.Name];

                    // The label object is shared with the dictionary, so changing it changes the
                    // cache directly.
                    cacheLabel.Value = labelDetails.Value;
                }
            }
        }

        /// <summary>
        /// Sends pending label changes for every language in the combo; for each one sent, the
        /// working labels become the new snapshot and the pending entry is removed; then Update and
        /// Cancel are disabled.
        /// </summary>
        private bool UpdateGlobalSettings()
        {
            bool retVal = false;

            SboForm.Freeze(true);

            try
            {
                // Each combo value is checked, not only the selected one, so edits made under
                // several languages are all sent.
                for (int i = 0; i < ccbLang.ValidValues.Count; i++)
                {
                    if (_globalSettingsSaveCache.ContainsKey(ccbLang.ValidValues.Item(i).Value))
                    {
                        // The label objects are changed in place below, so the pending entry loses
                        // its Name keys even if the service call then fails.
                        IDictionary<string, object> languageLabels = _globalSettingsSaveCache[ccbLang.ValidValues.Item(i).Value] as ExpandoObject;
                        foreach (var lbl in languageLabels)
                        {
                            IDictionary<string, object> currentLabel = lbl.Value as ExpandoObject;
                            //Have to do this or Json serializer chucks a wobbly on the service side
                            currentLabel.Remove("Name");
                        }

                        // Each language gets its own service call; a failure part-way leaves
                        // earlier languages sent and cleared and later ones still pending.
                        var service = TranslationServiceUtils.InitService(SBO_Company);

                        // The request body has the language value and the labels keyed by name,
                        // e.g. {"Language":"fr-FR","Resources":{"Title":{...}}}.
                        IDictionary<string, object> jsonBody = new ExpandoObject();
                        jsonBody.Add("Language", ccbLang.ValidValues.Item(i).Value);
                        jsonBody.Add("Resources", languageLabels);

                        //Call servie and update app setup 
                        var jsonResult = service.UpdateFileTranslations(jsonBody as ExpandoObject);

                        //Set cache objects
                        var serializedCache = JsonConvert.SerializeObject(_globalSettingsCache[ccbLang.ValidValues.Item(i).Value]);
                        // The JSON round-trip gives the snapshot its own objects, separate from
                        // the working cache.
                        _globalSettingsOriginalCache[ccbLang.ValidValues.Item(i).Value] = JsonConvert.DeserializeObject<ExpandoObject>(serializedCache);

                        //Clear the save cache, all committed to the database
                        _globalSettingsSaveCache.Remove(ccbLang.ValidValues.Item(i).Value);
                    }
                }

                // Reached only if every pending language was sent without error.
                itmbtUpdate.Enabled = false;
                itmbtCancel.Enabled = false;
                retVal = true;
            }
            catch (Exception ex)
            {
                HandleException("Error saving global settings", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return retVal;
        }

        /// <summary>
        /// Lists every locale from the database, normalized and deduplicated by code, and opens a
        /// combo picker whose choice is passed to AddFileTranslation.
        /// </summary>
        private void LoadLanguagesToAddForm()
        {
            ZEDS_EditValue editValue = new ZEDS_EditValue();

            var distinctibleLanguages = new Dictionary<string, string>();

            try
            {
                using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                {
                    // This query has no filter argument; locales already in the combo are not
                    // removed here, and AddFileTranslation adds a combo value only if it is
                    // absent.
                    Recordset rs = reader.GetRecordSet(QueryHelper.GetGenericResourceQuery("SQL_LoadLanguageChoicesFromLocale"));

                    while (!rs.EoF)
                    {
                        //Handles for the duplicates with the en-US and en-GB
                        var localeCode = FormatLocale(rs.Fields.Item("Code").Value.ToString());
                        // The first name seen for a normalized code is kept; later rows with the
                        // same code are skipped.
                        if (!distinctibleLanguages.ContainsKey(localeCode))
                        {
                            distinctibleLanguages.Add(localeCode, rs.Fields.Item("Name").Value.ToString());
                        }

                        rs.MoveNext();
                    }
                }

                // Shown only when the locale query returns no rows.
                if (distinctibleLanguages.Count == 0)
                {
                    SBO_Application.MessageBox("All configured languages have been loaded.", 1, "Ok", "", "");
                    return;
                }

                //Remember the last one selected
                var kvpLanguage = distinctibleLanguages.FirstOrDefault(x => x.Key == SelectedLanguage);

                // Picker choices are code/name pairs; the preselection is the name of the code
                // matching SelectedLanguage, or null when none matches.
                editValue.InitializeObject(m_ParentAddon, string.Empty, EditFormValueType.Combo, this, AddFileTranslation, kvpLanguage.Value, null, distinctibleLanguages.ToList());
                editValue.FormTitle = "Select Language To Add";
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Opens the source-language picker for a copy into the selected language; the target is
        /// always left out, and for queries only languages with at least one query are offered. The
        /// callback is CopyQueriesUpdate or CopyLanguageLabelsUpdateCache.
        /// </summary>
        private void LoadLanguagesToCopyFromForm(bool copyQueries = false)
        {
            ZEDS_EditValue editValue = new ZEDS_EditValue();

            List<KeyValuePair<string, string>> validValues = new List<KeyValuePair<string, string>>();
            // Walks the languages list filled by LoadConfiguredLanguages, so the default language
            // with an empty key can be a source.
            languages.ForEach(x =>
            {
                //Don't add a language selection that is the same as the locale you are copying to
                if (!copyQueries || (copyQueries && LanguageHasQueries(x.Key) ))
                {
                    if (x.Key != ccbLang.Selected.Value)
                    {
                        validValues.Add(x);
                    }
                }
            });

            // Only the queries copy stops on an empty list; a labels copy opens the picker even
            // with no choices.
            if (validValues.Count == 0 & copyQueries)
            {
                SBO_Application.MessageBox("There are no languages with configured queries to load.", 1, "Ok", "", "");
                return;
            }

            //Remember the last one selected
            var kvpLanguage = validValues.Find(x => x.Key == SelectedLanguage);

            // Find returns a pair with a null value when nothing matches, so the picker then opens
            // with no preselection.
            if (copyQueries)
            {
                editValue.InitializeObject(m_ParentAddon, string.Empty, EditFormValueType.Combo, this, CopyQueriesUpdate, kvpLanguage.Value, null, validValues);
            }
            else
            {
                editValue.InitializeObject(m_ParentAddon, string.Empty, EditFormValueType.Combo, this, CopyLanguageLabelsUpdateCache, kvpLanguage.Value, null, validValues);
            }

            editValue.FormTitle = "Select Language To Copy From";
        }

        /// <summary>
        /// True when at least one service-defined query name has a database row for the given
        /// language; an empty language string means the default language's queries.
        /// </summary>
        private bool LanguageHasQueries(string language)
        {
            var retVal = false;
            var existingQueries = _queriesFromSQL.Where(x => x.Language == language);
            var templateQueries = _queriesFromService.Keys.ToList();

            foreach (string query in templateQueries)
            {
                if (existingQueries.Any(x => x.Name == query))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// This method is needs to copy the queries for from one language to another.
        /// 
        /// The complicated part is that due to the queries being stored in the query categories
        /// if the copy to language doesn't exist in the query category, we have to add the missing 
        /// categories and queries.
        /// </summary>
        /// <param name="newValue"></param>
        private void CopyQueriesUpdate(object newValue)
        {
            // The picker passes back the chosen code/name pair; the target is the currently
            // selected language.
            var language = (KeyValuePair<string, string>)newValue;

            // Button 2 is "No", so only "Yes" goes on to write the queries.
            if (SBO_Application.MessageBox($"Are you sure you want to copy the queries from {language.Value} to {ccbLang.Selected.Description}?\r\nThis will overwrite all the {ccbLang.Selected.Description} queries.", 2, "Yes", "No", "") == 2)
            {
                SBO_Application.StatusBar.SetText($"Copy cancelled at users request. No queries updated.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                return;
            }

            // The source code is normalized the same way as category language parts before it is
            // matched against the query cache.
            AddMissingCategoriesAndQueries(FormatLocale(language.Key));

            // Reloads both query caches so the grid and later copies see the new categories and
            // queries.
            LoadAllAvailableTranslationQueries();
            // Re-selects the current language after the reload; the combo value itself does not
            // change.
            ccbLang.Select(ccbLang.Selected.Value, BoSearchKey.psk_ByValue);

            SBO_Application.StatusBar.SetText($"Queries successfully copied.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
        }

        /// <summary>
        /// Returns each distinct full category name used by the language's queries, in first-seen
        /// order.
        /// </summary>
        private List<string> GetUniqueLoadedCategoriesByLanguage(string language)
        {
            var queriesInLanguage = _queriesFromSQL.Where(x => x.Language == language).ToList();
            var catNames = new List<string>();
            foreach (var query in queriesInLanguage)
            {
                // Compares whole names, so "B1WebAPI_Orders" and "B1WebAPI_Orders_fr-FR" count as
                // different categories.
                if (catNames.Where(x => x == query.FullCategory).FirstOrDefault() == null)
                {
                    catNames.Add(query.FullCategory);
                }
            }

            return catNames;
        }

        /// <summary>
        /// Copies the source language's queries into the selected language inside one database
        /// transaction: each source category is mapped to its target name, created if missing with
        /// the next free category number, and its queries are added or overwritten. Any failure
        /// rolls everything back and is rethrown.
        /// </summary>
        private void AddMissingCategoriesAndQueries(string language)
        {
            try
            {
                // All category and query writes below share this transaction, so a failure undoes
                // them together.
                DataUtils.StartTransaction(SBO_Company);

                // Read once; later new categories use following numbers by incrementing catId.
                int catId = GetNextCategoryNo();

                var catNames = GetUniqueLoadedCategoriesByLanguage(language);

                foreach (string category in catNames)
                {
                    string catName = string.Empty;

                    // Default-language categories have no language part, so the target code is
                    // appended, e.g. "B1WebAPI_Orders" becomes "B1WebAPI_Orders_fr-FR".
                    if (string.IsNullOrEmpty(language))
                    {
                        catName = $"{category}_{ccbLang.Selected.Value}";
                    }
                    else
                    {
                        // Every occurrence of the source code is replaced, e.g.
                        // "B1WebAPI_Orders_de-DE" becomes "B1WebAPI_Orders_fr-FR".
                        catName = category.Replace(language, ccbLang.Selected.Value);
                    }

                    // Existence is judged from the in-memory query cache, i.e. by categories that
                    // already hold at least one listed query.
                    var categoryExists = _queriesFromSQL.Where(x => x.FullCategory == catName).FirstOrDefault();

                    // For a new category the short category name is taken from the source name,
                    // e.g. "B1WebAPI_Orders_de-DE" gives "Orders", the same part
                    // LoadQueriesFromDatabase stores as Category.
                    if (categoryExists == null)
                    {
                        //This means the category does not exist yet
                        AddNewCategory(catId, catName);

                        //This means we need to add all queries in the category
                        AddMissingQueries(catId, category.Replace("B1WebAPI", string.Empty).Split('_')[1], language);

                        //We have added a new category, this iterate the catId
                        catId++;
                    }
                    else
                    {
                        // An existing target category supplies its own number and short name.
                        AddMissingQueries(int.Parse(categoryExists.CategoryId), categoryExists.Category, language);
                    }
                }

                // Commits only after every category has been handled.
                DataUtils.CommitTransaction(SBO_Company);
            }
            catch(Exception ex)
            {
                // Rolls back before rethrowing, so no partial copy stays in the database.
                DataUtils.CancelTransaction(SBO_Company);
                throw new Exception("Error adding missing categories.", ex);
            }
        }
        /// <summary>
        /// Inserts the category row unless one with this number and name is found, then on a
        /// release whose version starts with "93" adds a permission row for the category for each
        /// authorization group the resource query returns.
        /// </summary>
        private void AddNewCategory(int categoryId, string catName)
        {
            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                //Check the category does not already exist for another language version
                var query = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_CheckCategoryExists");
                // The name has single quotes doubled before being placed in the query text.
                var rs = reader.GetRecordSet(String.Format(query, categoryId, EscapeSqlValue(catName)));

                //No category in query category table match catId and name, so add it
                if (rs.EoF)
                {
                    reader.ExecuteQuery(String.Format(QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_AddMissingCategory"), categoryId, EscapeSqlValue(catName)));
                }

                //Auth add
                query = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_CheckB1Version");
                // The version check runs even when the category already existed, so permissions
                // are added in both cases.
                rs = reader.GetRecordSet(query);

                //B1 Version 9.3
                if (!rs.EoF && rs.Fields.Item("Version").Value.ToString().Length > 1 && rs.Fields.Item("Version").Value.ToString().Substring(0, 2) == "93")
                {
                    //Get all the..authorisations in B1 and add the query category
                    query = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_GetCategoryIDList");
                    // Each returned row supplies an authorization group id, read from the
                    // AUTHGRPID field.
                    rs = reader.GetRecordSet(String.Format(query, categoryId, EscapeSqlValue(catName)));

                    // One permission insert per returned row.
                    while (!rs.EoF)
                    {
                        query = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_AddCategoryPermissions");
                        reader.ExecuteQuery(String.Format(query, rs.Fields.Item(DATA_FIELD_CATEGORY_AUTH_ID).Value, categoryId));
                        rs.MoveNext();
                    }
                }
            }
        }

        /// <summary>
        /// This method takes all the queries in the dictionary 
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="categoryName"></param>
        /// <param name="language"></param>
        private void AddMissingQueries(int categoryId, string categoryName, string language)
        {
            // Copies every source-language query of one short category into the given target
            // category: queries the target language lacks are inserted with new query numbers, or
            // overwritten if the category already holds a row with that name; queries it has are
            // overwritten with the source text.
            var catQueries = _queriesFromSQL.Where(x => x.Category == categoryName && x.Language == language).ToList();
            var existingQueries = _queriesFromSQL.Where(x => x.Category == categoryName && x.Language == ccbLang.Selected.Value).ToList();
            // Read once; queryNo then increases by one for each query the target language lacks.
            int queryNo = GetNextQueryNo();

            //Iterate through all queries in this particular category, checking if we already have a version of it in the
            //chosen language.
            foreach (var query in catQueries)
            {
                // Whether the target already has the query is checked against the in-memory cache,
                // by short category, target language and name.
                if (_queriesFromSQL.Where(x => x.Category == categoryName && x.Language == ccbLang.Selected.Value && x.Name == query.Name).FirstOrDefault() == null)
                {
                    using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                    {
                        string sqlFormat = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_CheckQueryExists");

                        //Check the query does not already exist in the same category B1 Version (it's there but bollocksed up)
                        var existsRs = reader.GetRecordSet(String.Format(sqlFormat, categoryId, EscapeSqlValue(query.Name)));

                        // No row with this name in the category, so a new query row is inserted
                        // with the source text and the next number.
                        if (existsRs.EoF)
                        {
                            var rs = reader.GetRecordSet(String.Format(sqlFormat, categoryId, EscapeSqlValue(query.Name)));
                            sqlFormat = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_AddMissingQuery");
                            reader.ExecuteQuery(String.Format(sqlFormat, queryNo, categoryId, EscapeSqlValue(query.Name), query.QueryString.ReplaceSingleQuotesForQuery()));
                        }
                        else
                        {
                            // A row already exists in the database though not in the cache, so its
                            // text is replaced, using the internal key of the found row.
                            sqlFormat = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_UpdateExistingQuery");
                            var updateRs = reader.GetRecordSet(String.Format(sqlFormat, query.QueryString.Replace("'", "''"), existsRs.Fields.Item("IntrnalKey").Value));
                        }

                    }
                    // Incremented even when an existing row was updated instead of inserted.
                    queryNo++;
                }
                else
                {
                    // The target language already has this query, so its text is overwritten with
                    // the source text by internal key.
                    var internalKey = existingQueries
                        .Where(x => x.Name == query.Name)
                        .Select(x => x.InternalKey).FirstOrDefault();

                    if (internalKey != null)
                    {
                        using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                        {
                            string sqlFormat = QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_UpdateExistingQuery");
                            var updateRs = reader.GetRecordSet(String.Format(sqlFormat, query.QueryString.Replace("'", "''"), internalKey));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one more than the number the resource query reports, choosing the HANA or
        /// non-HANA variant by server type; with no row it returns 1.
        /// </summary>
        private int GetNextCategoryNo()
        {
            int retVal = 0;
            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                // The number is read as text and parsed, so a non-numeric value throws.
                Recordset rs = reader.GetRecordSet(
                    QueryHelper.GetResourceQuery("ZEDS_ManageTranslations_GetNextCategoryNo",
                    SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                );

                if (!rs.EoF)
                {
                    retVal = int.Parse(rs.Fields.Item("CategoryId").Value.ToString());
                }
            }
            return retVal + 1;
        }

        /// <summary>
        /// Same as GetNextCategoryNo but reads the QueryId field for saved queries.
        /// </summary>
        private int GetNextQueryNo()
        {
            int retVal = 0;
            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                Recordset rs = reader.GetRecordSet(
                    QueryHelper.GetResourceQuery("ZEDS_ManageTranslations_GetNextQueryNo", 
                    SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                );

                if (!rs.EoF)
                {
                    retVal = int.Parse(rs.Fields.Item("QueryId").Value.ToString());
                }
            }
            return retVal + 1;
        }


        /// <summary>
        /// Copies a whole label set from the chosen language into the selected one: the target's
        /// working labels are replaced and the full set becomes its pending change, to be sent when
        /// Update is pressed.
        /// </summary>
        private void CopyLanguageLabelsUpdateCache(object newValue)
        {
            var language = (KeyValuePair<string, string>)newValue;

            // Button 2 is "No", which cancels with a status message and leaves every cache
            // unchanged.
            if (SBO_Application.MessageBox($"Are you sure you want to copy the properties from {language.Value} to {ccbLang.Selected.Description}?\r\nThis will overwrite all the {ccbLang.Selected.Description} properties.", 2, "Yes", "No", "") == 2)
            {
                SBO_Application.StatusBar.SetText($"Copy cancelled at users request. No properties updated.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                return;
            }

            // Enabled before any copying, so they stay enabled even if the service call below
            // throws.
            itmbtUpdate.Enabled = true;
            itmbtCancel.Enabled = true;

            string serialized = string.Empty;

            // A source language already in the cache is copied from there, including unsaved
            // edits; otherwise the chosen language's translations are loaded from the service.
            if (_globalSettingsCache.ContainsKey(FormatLocale(language.Key)))
            {
                serialized = JsonConvert.SerializeObject(_globalSettingsCache[FormatLocale(language.Key)]);
            }
            else
            {
                // A source loaded this way also gets a snapshot if it has none, but it is not
                // added to the working cache.
                var service = TranslationServiceUtils.InitService(SBO_Company);
                serialized = service.LoadResourceFileTranslations(FormatLocale(language.Key));
                if (!_globalSettingsOriginalCache.ContainsKey(FormatLocale(language.Key)))
                {
                    _globalSettingsOriginalCache.Add(FormatLocale(language.Key), JsonConvert.DeserializeObject<ExpandoObject>(serialized));
                }
            }

            // Add the new language to the save cache.
            if (_globalSettingsSaveCache.ContainsKey(ccbLang.Selected.Value))
            {
                _globalSettingsSaveCache.Remove(ccbLang.Selected.Value);
            }
            // Any edits already pending for the target are dropped; the whole copied set is
            // pending instead.
            _globalSettingsSaveCache.Add(ccbLang.Selected.Value, JsonConvert.DeserializeObject<ExpandoObject>(serialized));
            // Separate deserializations give the pending and working entries independent objects;
            // the target's snapshot is left alone, so Cancel restores the target's pre-copy
            // labels.
            _globalSettingsCache[ccbLang.Selected.Value] = JsonConvert.DeserializeObject<ExpandoObject>(serialized);

            // Re-selects the current language after the caches change; the combo value itself
            // stays the same.
            ccbLang.Select(ccbLang.Selected.Value, BoSearchKey.psk_ByValue);

            SBO_Application.StatusBar.SetText($"Language properties successfully copied.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

        }

        /// <summary>
        /// Callback from the add-language picker: asks the translation service to create a file for
        /// the normalized locale, adds it to the language combo if needed, selects it and offers to
        /// copy labels into it. Errors are wrapped and rethrown to the picker's caller.
        /// </summary>
        private void AddFileTranslation(object newValue)
        {
            try
            {
                SBO_Application.StatusBar.SetText($"Adding language... Please wait", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);

                var language = (KeyValuePair<string, string>)newValue;

                //Create the translations file for the language
                var service = TranslationServiceUtils.InitService(SBO_Company);

                IDictionary<string, object> jsonBody = new ExpandoObject();
                // The body carries only the locale, e.g. {"Language":"fr-FR"}.
                jsonBody.Add("Language", FormatLocale(language.Key));

                service.CreateTranslationsFile(jsonBody as ExpandoObject);

                //Add language to the combobox
                if (!ControlHelper.ValidValuesHasValue(ccbLang, FormatLocale(language.Key), BoSearchKey.psk_ByValue))
                {
                    // Only added when no combo entry has this value, so adding an existing
                    // language does not create a duplicate entry.
                    ccbLang.ValidValues.Add(FormatLocale(language.Key), language.Value);
                }

                // Selecting the new value makes it the copy target if the user accepts below.
                ccbLang.Select(FormatLocale(language.Key), BoSearchKey.psk_ByValue);
                SBO_Application.StatusBar.SetText($"Language successfully added.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                // Button 1 is "Yes"; it opens the source picker for a labels copy into the new
                // language.
                if (SBO_Application.MessageBox($"Would you like to copy the properties from an existing language into this new language?", 2, "Yes", "No", "") == 1)
                {
                    LoadLanguagesToCopyFromForm(false);
                }

                //Can be >2 due to only English by default and then the added one
                itmbtCopySet.Enabled = ccbLang.ValidValues.Count > 2;

            }
            catch (Exception ex)
            {
                throw new Exception("Error saving global settings", ex);
            }
        }

        /// <summary>
        /// Normalizes a locale code to lower-case language and upper-case region, e.g. "EN-us" to
        /// "en-US" and "FR" to "fr"; null or empty is returned unchanged.
        /// </summary>
        private string FormatLocale(string locale)
        {
            if (String.IsNullOrEmpty(locale))
            {
                return locale;
            }

            // Without a hyphen the whole code is lower-cased.
            var retVal = locale.ToLower();

            // Only the first two hyphen parts are kept, so "a-b-c" becomes "a-B".
            if (locale.Contains("-"))
            {
                var part = locale.Split('-');
                retVal = $"{part[0].ToLower()}-{part[1].ToUpper()}";
            }

            return retVal;
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes O''Neil;
        /// null passes through.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        #endregion

        #region Queries

        /// <summary>
        /// Loads the service's query definitions, then the matching database rows; throws when the
        /// service gives none, which stops form population or a copy refresh.
        /// </summary>
        private void LoadAllAvailableTranslationQueries()
        {
            //Load from Service  
            LoadQueriesFromService();

            // Also reached when the service returned null, since LoadQueriesFromService then keeps
            // the previous dictionary.
            if (_queriesFromService.Count == 0)
            {
                throw new Exception("No queries to display, please check webservice.");
            }

            // The escaped names are joined with "','" to fill the resource query's placeholder,
            // e.g. a, b gives a','b.
            var queries = String.Join("','", _queriesFromService.Keys.Select(x => EscapeSqlValue(x)));

            LoadQueriesFromDatabase(queries);
        }

        /// <summary>
        /// Reads the saved queries whose names are in the given list and rebuilds the SQL cache,
        /// splitting each category name into category and language parts.
        /// </summary>
        private void LoadQueriesFromDatabase(string queries)
        {
            using (RecordSetReader reader = new RecordSetReader(SBO_Company))
            {
                Recordset rs = reader.GetRecordSet(String.Format(QueryHelper.GetGenericResourceQuery("ZEDS_ManageTranslations_LoadUpdatableQueries"), queries));

                // Thrown before the cache is cleared, so the previous cache stays when no rows
                // come back.
                if (rs.EoF)
                {
                    throw new Exception("No queries in query table.");
                }
                _queriesFromSQL.Clear();

                while (!rs.EoF)
                {
                    // "B1WebAPI_Orders_fr-FR" gives ["", "Orders", "fr-FR"]: Category "Orders",
                    // Language "fr-FR"; "B1WebAPI_Orders" gives Language "", the default language.
                    var category = ConvertCategoryToArray(rs.Fields.Item("CatName").Value.ToString());
                    _queriesFromSQL.Add(new TranslationQuery()
                    {
                        InternalKey = rs.Fields.Item("IntrnalKey").Value.ToString(),
                        Name = rs.Fields.Item("QName").Value.ToString(),
                        QueryString = rs.Fields.Item("QString").Value.ToString(),
                        CategoryId = rs.Fields.Item("QCategory").Value.ToString(),
                        FullCategory = rs.Fields.Item("CatName").Value.ToString(),
                        Category = category.Length > 1 ? category[1] : string.Empty,
                        Language = category.Length > 2 ? category[2] : string.Empty
                    });
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Replaces the service query dictionary only when the service returns a result; a null
        /// result keeps what was loaded before.
        /// </summary>
        private void LoadQueriesFromService()
        {
            var service = QueriesServiceUtils.InitService(SBO_Company);
            var queries = service.LoadQueries();
            if (queries != null)
            {
                _queriesFromService = queries;
            } 
        }

        /// <summary>
        /// Removes the "B1WebAPI" text and splits the rest on underscores; an empty remainder gives
        /// an empty array, so the caller stores empty category and language.
        /// </summary>
        private string[] ConvertCategoryToArray(string category)
        {
            // Every occurrence is removed, so the leading underscore left behind makes element 0
            // empty and puts the category at index 1.
            category = category.Replace("B1WebAPI", string.Empty);

            if (category.Length > 0)
            {
                return category.Split('_');
            }
            else
                return new string[0];
        }

        #endregion

        #endregion

        #endregion
    }
}
