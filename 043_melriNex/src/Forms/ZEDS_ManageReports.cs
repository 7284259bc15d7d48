/*
 * Runs a form that lists reports for the chosen application and category, and lets the user sort,
 * open, add and delete them and manage categories. InitializeObject registers the form and binds
 * its controls, then PopulateControls fills the application combo and the report matrix. Selecting
 * an application or category rebuilds a WHERE clause from the combos and a sort clause from the
 * sort fields, then reloads the matrix. Deleting a report checks its dependencies first: linked
 * menu entries block the delete, and query links or named layouts are removed in their own
 * transaction after the user confirms. The report's rows are then removed in a second transaction.
 * While a child category form is registered as modal, before-events of the types in FormEventTypes
 * are blocked.
 */
#pragma warning disable 612
using SAPbouiCOM;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using melreTro;
using melriNex.Forms.B1Forms.Interfaces;
using melriNex.Utils;
using Form = SAPbouiCOM.Form;
using Matrix = SAPbouiCOM.Matrix;
using System.Reflection;
using System.Runtime.InteropServices;
using melriNex.Helpers;
using melriNex.Objects;

namespace melriNex.Forms
{
    /// <summary>
    /// Implements IMenuFather, so child forms receive this instance and can call back into
    /// ReLoadParentData, ReloadCategories, SetParentModal and ClearParentModal.
    /// </summary>
    public class ZEDS_ManageReports : v33ParentSboForm, IMenuFather
    {
        #region Constants
        /// <summary>
        /// User data source bound to the category combo. LoadCategoriesCombo clears its value
        /// before rebuilding the list.
        /// </summary>
        private const string USERSDATASOURCE_CATS = "cats";
        /// <summary>
        /// Also assigned to FormXMLFile, so the form definition is loaded by this same name.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageReports";


        /// <summary>
        /// Data table behind the report matrix. Its rows are 0-based, while matrix rows start at 1,
        /// so every lookup by matrix row uses row - 1.
        /// </summary>
        private const string DATATABLE_DTREPORTS = "dtReports";
        private const string DATACOLUMN_DTREPORTS_APPLICATIONID = "ApplicationID";
        private const string DATACOLUMN_DTREPORTS_CODE = "Code";
        private const string DATACOLUMN_DTREPORTS_NAME = "Name";
        private const string DATACOLUMN_DTREPORTS_TYPE = "Type";
        private const string DATACOLUMN_DTREPORTS_CATEGORY = "Category";
        private const string DATACOLUMN_DTREPORTS_CATEGORYID = "CategoryID";
        private const string DATACOLUMN_DTREPORTS_ACTIVE = "Active";

        private const string COMBOBOX_CMBAPP = "cmbApp";
        private const string STATICTEXT_LBLAPP = "lblApp";

        private const string STATICTEXT_LBLCATEGORY = "lblCat";
        private const string COMBOBOX_CMBCAT = "cmbCat";

        private const string MATRIX_REPORTS = "mxReports";
        /// <summary>
        /// UIDs of the matrix columns. Name, Type and Category match the SORT_ constants, which
        /// lets a header's ColUID be stored directly as the sort column.
        /// </summary>
        private const string MATRIXCOLUMN_ITEM_4_Hash = "#";
        private const string MATRIXCOLUMN_ITEM_4_NAME = "Name";
        private const string MATRIXCOLUMN_ITEM_4_TYPE = "Type";
        private const string MATRIXCOLUMN_ITEM_4_CATEGORY = "Category";
        private const string MATRIXCOLUMN_ITEM_4_ACTIVE = "Active";

        private const string BUTTON_BTNCLOSE = "btnClose";
        private const string BUTTON_BTNNEW = "btnNew";
        private const string BUTTON_BTNDEL = "btnDel";
        private const string DATATABLE_DTCAT = "dtCat";
        private const string BUTTON_BTNEDITCAT = "btnEdtCat";
        private const string TABLE_QUERYLINK = "ZEDS_QUERYLINK";
        private const string THUMBNAIL_UPLOAD = "V33_THUMBNAILS";
        private const string TABLE_NAMEDLAYOUTS = "ZEDS_NAMEDLAYOUTS";
        private const string TABLE_MENUMASTER = "ZEDS_MENUMASTER";
        /// <summary>
        /// Bullet line for one linked menu entry. {0} is the application name and {1} is the web
        /// name.
        /// </summary>
        private const string INVALID_MENU_ENTRY_ITEM = "• Menu Entry for {0} – {1}";
        private const string MORE_MENU_ENTRIES = "{0} more Menu Entries";
        private const string APPLICATION_NAME = "ApplicationName";
        private const string WEB_NAME = "WebName";
        /// <summary>
        /// {0} is the report name and {1} is the list of bullet lines, joined with newlines.
        /// </summary>
        private const string MENU_DEPENENCIES_MESSAGE = "Report {0} can’t be deleted.\nEnsure the following dependencies are removed before deleting this report:\n{1}";
        private const string CONFIGURATION_MESSAGE = "The following configuration was detected for this report:\n{0}";
        /// <summary>
        /// In this template and the next, {1} takes "s" when the count is above 1, and an empty
        /// string otherwise.
        /// </summary>
        private const string NAMED_LAYOUT_MESSAGE = "• Named Layout – {0} saved layout{1}";
        private const string NAMED_QUERY_LINK_MESSAGE = "• Query Links – {0} query link{1}";
        private const string FIELD_NAMED_LAYOUT_COUNT = "NamedLayoutCount";
        private const string FIELD_QUERY_LINK_COUNT = "QueryLinkCount";
        private const string REPORT_DELETED_MESSAGE = "Report successfully deleted.";
        private const string SELECT_REPORT_MESSAGE = "Please select a report to delete";
        private const string ERROR_DELETING_REPORT_MESSAGE = "Error deleting selected report.";
        private const string FIELD_CODE = "Code";
        private const string FIELD_NAME = "Name";
        /// <summary>
        /// Button captions for SBO MessageBox. The first button returns 1 and the second returns 2,
        /// so 1 means Yes and 2 means No.
        /// </summary>
        private const string RESPONSE_YES = "Yes";
        private const string RESPONSE_NO = "NO";
        private const string FIELD_QUERY_MASTER_ID = "U_QueryMasterId";
        private const string DELETE_REPORT_CONFIRMATION_MESSAGE = "Are you sure you wish to delete this report?";
        /// <summary>
        /// FILTER_WHERE starts the clause. FILTER_CATEGORY and FILTER_SBVIEWERS_WITH_APP take an
        /// existing clause as {0} and append an AND condition to it.
        /// </summary>
        private const string FILTER_WHERE = "WHERE mm.\"U_AppID\" = '{0}'";
        private const string FILTER_CATEGORY = "{0} AND \"U_CategoryId\" = '{1}'";
        /// <summary>
        /// Used alone when no application is selected, so it carries its own WHERE keyword.
        /// </summary>
        private const string FILTER_SBVIEWERS = "WHERE \"U_DisplayType\" <> 'V'";
        private const string FILTER_SBVIEWERS_WITH_APP = "{0} AND \"U_DisplayType\" <> 'V'";
        private const string SORT_NAME = "Name";
        private const string SORT_TYPE = "Type";
        private const string SORT_CATEGORY = "Category";
        private const string SORT_ASC = "Asc";
        private const string SORT_DESC = "Desc";
        /// <summary>
        /// Example: a sort column of Name with direction Desc gives Order by "Name" Desc.
        /// </summary>
        private const string SORT_REPORTS_ORDER_BY = "Order by \"{0}\" {1}";
        #endregion

        #region Fields
        private DataTable ddtReports;

        private Item itmcmbApp;
        private ComboBox ccmbApp;

        private Item itmlblApp;
        private StaticText slblApp;

        private Item itmlblCategory;
        private StaticText slblCategory;

        private Item itmcmbCat;
        private ComboBox ccmbCat;

        private Item itmmtxReports;
        private Matrix mmtxReports;

        private Item itmbtnClose;
        private Button bbtnClose;

        private Item itmbtnNew;
        private Button bbtnNew;

        private Item itmbtnDel;
        private Button bbtnDel;

        private Item itmbtnEditCat;
        private LinkedButton bbtnEditCat;

        private UserDataSource uCats;
        /// <summary>
        /// Key under which ManageChild.modals stores the UID of the open category form.
        /// Item_Before_Event looks up this key.
        /// </summary>
        private const string modalKey = "sgAddEditMenuCategoryForm";
        /// <summary>
        /// Holds the string passed to SetConnection.
        /// </summary>
        public string sConnectionString = string.Empty;

        #endregion

        #region Sort variables
        /// <summary>
        /// Sort state kept between reloads. It starts as Name ascending, and MATRIX_SORT changes
        /// it.
        /// </summary>
        private string _sortColumn = SORT_NAME;
        private string _sortDirection = SORT_ASC;
        #endregion

        #region Constructor
        public ZEDS_ManageReports()
        {
        }

        /// <summary>
        /// Sets FormXMLFile before base.InitializeObject, because the base call creates SboForm.
        /// SboForm.UniqueID is read only after that call.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_ManageReports Form.");
            this.FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.en_Single, FormUID);

            string assemblyName = this.GetType().Assembly.FullName;
            // Keeps the text before the first comma of the assembly's full name, which is the
            // simple assembly name. The registration key is then "<form UID>;<simple name>".
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));

            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);

            // LoadScreen binds the control fields and then populates them, so every handler relies
            // on it having run.
            LoadScreen();
        }

        public void SetConnection(string connectionSring)
        {
            this.sConnectionString = connectionSring;
        }

        /// <summary>
        /// Caches each item and its typed Specific object under its XML UID. Release later frees
        /// every SAPbouiCOM field filled here.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageReports screen items.");
            this.ddtReports = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTREPORTS);

            this.itmcmbApp = this.SboForm.Items.Item(COMBOBOX_CMBAPP);
            this.ccmbApp = (ComboBox)this.itmcmbApp.Specific;
            this.itmlblApp = this.SboForm.Items.Item(STATICTEXT_LBLAPP);
            this.slblApp = (StaticText)this.itmlblApp.Specific;

            this.itmlblCategory = this.SboForm.Items.Item(STATICTEXT_LBLCATEGORY);
            this.slblCategory = (StaticText)this.itmlblCategory.Specific;
            this.itmcmbCat = this.SboForm.Items.Item(COMBOBOX_CMBCAT);
            this.ccmbCat = (ComboBox)this.itmcmbCat.Specific;

            this.itmmtxReports = this.SboForm.Items.Item(MATRIX_REPORTS);
            this.mmtxReports = (Matrix)this.itmmtxReports.Specific;

            this.itmbtnClose = this.SboForm.Items.Item(BUTTON_BTNCLOSE);
            this.bbtnClose = (Button)this.itmbtnClose.Specific;

            this.itmbtnNew = this.SboForm.Items.Item(BUTTON_BTNNEW);
            this.bbtnNew = (Button)this.itmbtnNew.Specific;

            this.itmbtnDel = this.SboForm.Items.Item(BUTTON_BTNDEL);
            this.bbtnDel = (Button)this.itmbtnDel.Specific;

            this.itmbtnEditCat = this.SboForm.Items.Item(BUTTON_BTNEDITCAT);
            this.bbtnEditCat = (LinkedButton)this.itmbtnEditCat.Specific;

            this.uCats = SboForm.DataSources.UserDataSources.Item(USERSDATASOURCE_CATS);

            PopulateControls();
        }
        /// <summary>
        /// Uses reflection over this class's non-public instance fields. Each field whose type name
        /// contains SAPbouiCOM and is not null gets its COM reference released, and the field is
        /// set to null. Private fields of the base class are not returned by GetFields on this
        /// type, so they are untouched. Failures are logged and not rethrown, so closing the form
        /// continues.
        /// </summary>
        private void Release()
        {
            try
            {
                FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (FieldInfo fi in fields)
                {
                    // This matches the Item, ComboBox, Matrix, DataTable and UserDataSource
                    // fields. The string and bool fields are skipped.
                    if (fi.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        var fieldValue = fi.GetValue(this);

                        if (fieldValue != null)
                        {

                            Marshal.ReleaseComObject(fi.GetValue(this));
                            fi.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string msg = string.Format("Release COM objects: {0}", e.Message.ToString());
                log.Error(msg, e);
            }
        }

        /// <summary>
        /// Logs a wrapped exception, then builds one text from the message and the whole
        /// inner-exception chain. Example: "Error populating form: outer msg; inner msg; ". The
        /// text is shown both on the status bar and in a one-button message box.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder message = new StringBuilder();
            message.Append(Message);
            if (ex != null)
                message.Append(": ");

            while (ex != null)
            {
                message.Append(ex.Message);
                message.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(message.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(message.ToString(), 1, "&Ok", "", "");
        }

        #endregion

        #region Form Event Handlers

        /// <summary>
        /// Every before-event goes through Item_Before_Event, which may set BubbleEvent to false
        /// while a modal child form is open.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            Item_Before_Event(FormUID, ref pVal, ref BubbleEvent);

        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                // A double-click on row 0 is a click on a column title. Only the Name, Type and
                // Category titles sort. Any double-click on the matrix returns here without
                // reaching the switch below.
                if (pVal.ItemUID == MATRIX_REPORTS)
                {
                    if (pVal.EventType == BoEventTypes.et_DOUBLE_CLICK)
                    {
                        if (pVal.Row == 0 && (pVal.ColUID.Equals(SORT_NAME) || pVal.ColUID.Equals(SORT_TYPE) || pVal.ColUID.Equals(SORT_CATEGORY)))
                        {
                            MATRIX_SORT(pVal);
                        }

                        BubbleEvent = true;

                        return;
                    }
                }

                // Each handler's return value becomes BubbleEvent. Unknown pressed items and
                // unhandled event types fall through to HANDLE_EXPLICIT_ITEM_EVENT_AFTER, which
                // sets it to true.
                switch (pVal.EventType)
                {
                    //Any Pressed Event
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case (MATRIX_REPORTS):
                                BubbleEvent = MATRIX_MTXREPORTS_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case (BUTTON_BTNCLOSE):
                                BubbleEvent = BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case (BUTTON_BTNNEW):
                                BubbleEvent = BUTTON_BTNNEW_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case (BUTTON_BTNDEL):
                                BubbleEvent = BUTTON_BTNDEL_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case (BUTTON_BTNEDITCAT):
                                BubbleEvent = BUTTON_BTNEDITCAT_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    //Any ComboSelect Event
                    case BoEventTypes.et_COMBO_SELECT:
                        // A combo select on any other item leaves BubbleEvent unchanged.
                        switch (pVal.ItemUID)
                        {
                            case (COMBOBOX_CMBAPP):
                                BubbleEvent = COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER(pVal);
                                break;

                            case (COMBOBOX_CMBCAT):
                                BubbleEvent = COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    //Any Form Event

                    #region Close Event
                    case BoEventTypes.et_FORM_CLOSE:
                        // Release nulls all control fields. Any handler that runs on this instance
                        // after close would find them null.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    #endregion

                    #region Link Pressed Event
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case (MATRIX_REPORTS):
                                BubbleEvent = MATRIX_MTXREPORTS_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;

                        }
                        break;
                    #endregion

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // On error, BubbleEvent keeps whatever value it held before the failing handler.
                this.HandleException("Error in handle item event after", ex);
            }
        }
        #endregion

        #region Initialise Data Fields
        /// <summary>
        /// Freezes the form so the three loads draw once, and unfreezes it in finally even on
        /// error. The application combo is loaded before the matrix because BuildFilter reads its
        /// value.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageReports controls.");

            try
            {
                SboForm.Freeze(true);

                LoadIcons();
                LoadApplicationsCombo();
                LoadReportsMatrix();

                #region Forcing a screen redraw - this isn't neccessary under normal circumstances.

                SboForm.Update();

                #endregion

            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadIcons()
        {
            this.bbtnNew.Image = ImageIcons.PlusIcon;
            this.bbtnDel.Image = ImageIcons.MinusIcon;
        }
        #endregion

        #region Events Handling

        /// <summary>
        /// Both explicit handlers always let the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNCLOSE_PRESSED_EVENT_AFTER");

            CloseForm();
            return true;

        }

        /// <summary>
        /// Clicking the current sort column toggles the direction; clicking another column keeps
        /// the direction. Example: from Name Asc, double-clicking Name gives Name Desc, and then
        /// double-clicking Type gives Type Desc.
        /// </summary>
        public bool MATRIX_SORT(ItemEvent pVal)
        {
            try
            {
                SboForm.Freeze(true);
                if (_sortColumn.Equals(pVal.ColUID))
                {
                    _sortDirection = _sortDirection.Equals(SORT_ASC) ? SORT_DESC : SORT_ASC;
                }
                _sortColumn = pVal.ColUID;
                LoadReportsMatrix();
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        public bool BUTTON_BTNEDITCAT_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNEDITCAT_PRESSED_EVENT_AFTER");

            return ManageMenuCategory();
        }



        public bool BUTTON_BTNDEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNDEL_PRESSED_EVENT_AFTER");

            return DeleteSelectedReport(pVal);
        }

        public bool BUTTON_BTNNEW_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTNNEW_PRESSED_EVENT_AFTER");

            return AddNewMenuItem();
        }

        public bool MATRIX_MTXREPORTS_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_MTXENTRIES_LINK_PRESSED_EVENT_AFTER");

            return SelectReport(ref pVal);
        }

        /// <summary>
        /// The delete button is hidden when the "#" column title (row 0) is pressed. Any other
        /// press on the matrix shows it again.
        /// </summary>
        public bool MATRIX_MTXREPORTS_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_MTXREPORTS_PRESSED_EVENT_AFTER");

            itmbtnDel.Visible = pVal.Row == 0 && pVal.ColUID == "#" ? false : true;

            return true;
        }

        public bool COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBAPP_COMBOSELECT_EVENT_AFTER");

            return SelectApplication();
        }

        public bool COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBCAT_COMBOSELECT_EVENT_AFTER");

            return SelectCategory();
        }
        #endregion

        #region Form Event Methods

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion

        #region Control Population Methods
        /// <summary>
        /// The default is an empty value. BuildFilter reads an empty application value as "no
        /// application filter".
        /// </summary>
        private void LoadApplicationsCombo()
        {
            log.Debug("Populating application combobox.");

            //Load the Combo Box for Applications
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, this.ccmbApp, "_ZEDS_MenuManager_LoadMenuApps", "All", string.Empty, false);
            ControlHelper.SetComboBoxDefault(SBO_Company, this.ccmbApp, string.Empty);
        }

        /// <summary>
        /// Current application and category values are formatted into the category query before the
        /// list is cleared. The list is reloaded and the value passed in is selected. A "New" entry
        /// is then appended; SelectCategory, ValidateCategory and ManageMenuCategory detect it as
        /// the add-category choice.
        /// </summary>
        private void LoadCategoriesCombo(string value = "")
        {
            log.Debug("Populating category combobox.");

            //Load the Combo Box for Categories
            string resource = string.Format(QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadCats", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB), this.ccmbApp.Value.Trim(), this.ccmbCat.Value.Trim());
            // Clearing the bound data source first keeps an old category value from outliving the
            // rebuilt list.
            this.uCats.Value = null;
            ControlHelper.ClearValidValues(ccmbCat);
            ControlHelper.LoadComboBoxFromQuery(SBO_Company, this.ccmbCat, resource, "All");
            ControlHelper.SetComboBoxDefault(SBO_Company, ccmbCat, value);
            ccmbCat.ValidValues.Add("New", "Add New Category");
        }

        /// <summary>
        /// The resource query takes the WHERE clause as {0} and the ORDER BY clause as {1}. If the
        /// query is empty, the thrown exception reaches the caller's HandleException.
        /// </summary>
        private void LoadReportsMatrix()
        {
            log.Debug("Load report matrix");

            //Load the Report matrix
            string resource = QueryHelper.GetGenericResourceQuery("_ZEDS_MenuManager_LoadReports");
            resource = string.Format(resource, BuildFilter(), SortReports());

            if (!string.IsNullOrEmpty(resource))
            {

                ControlHelper.LoadMatrixControl(ddtReports, mmtxReports, string.Format(resource, BuildFilter()), BoMatrixSelect.ms_Auto);
            }
            else
                throw new Exception("Query does not exist");
        }

        private string SortReports()
        {
            return string.Format(SORT_REPORTS_ORDER_BY, _sortColumn, _sortDirection);
        }

        /// <summary>
        /// With no application selected, the result is either nothing or FILTER_SBVIEWERS.
        /// FILTER_SBVIEWERS is used only when a portal config exists and its EnableSBIntegration is
        /// false. With an application, example: app "A'B" and category "7" give WHERE mm."U_AppID"
        /// = 'A''B' AND "U_CategoryId" = '7'. When integration is off, AND "U_DisplayType" &lt;&gt;
        /// 'V' is appended.
        /// </summary>
        private string BuildFilter()
        {

            welnoTra.BLL.Objects.QueryPortalConfig queryPortalConfig = ControlHelper.GetQueryPortalConfig(base.SBO_Company);

            if (string.IsNullOrEmpty(this.ccmbApp.Value))
            {
                // resets the view if the SBIntegration config is turned off so any legacy view records that are now are no longer relevant will not be displayed
                return queryPortalConfig != null && queryPortalConfig.SSOWSConfig.EnableSBIntegration == false ? FILTER_SBVIEWERS : string.Empty;
            }

            // Single quotes are doubled so the value stays inside the SQL string literal.
            string filter = string.Format(FILTER_WHERE, this.ccmbApp.Value.ToString().Replace("'", "''"));

            if (!string.IsNullOrEmpty(this.ccmbCat.Value.Trim()))
            {
                filter = string.Format(FILTER_CATEGORY, filter, this.ccmbCat.Value.Trim().Replace("'", "''"));
            }

            if (queryPortalConfig != null && queryPortalConfig.SSOWSConfig.EnableSBIntegration == false)
            {
                filter = string.Format(FILTER_SBVIEWERS_WITH_APP, filter);
            }
            return filter;

        }
        #endregion

        #region Business Methods

        /// <summary>
        /// Requires an application. ValidateCategory runs before the category is read, so when
        /// "New" was selected, the entry form gets the first list entry instead. Row 0 and "Add"
        /// open the entry form without a matrix row.
        /// </summary>
        private bool AddNewMenuItem()
        {
            if (ValidateNew() && ValidateCategory())
            {
                welnoTra_MenuEntry welnoTraMenuEntry = new welnoTra_MenuEntry();
                welnoTraMenuEntry.InitializeObject(m_ParentAddon, string.Empty);
                welnoTraMenuEntry.PopulateControls(this.ccmbApp.Value.Trim(), this, 0, "Add", this.ccmbCat.Value.Trim(), string.Empty, string.Empty);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the "New" choice with the list's first entry by index. It returns true in every
        /// case.
        /// </summary>
        private bool ValidateCategory()
        {
            if (ccmbCat.Value.Trim() == "New")
            {
                ccmbCat.Select(0, BoSearchKey.psk_Index);

            }

            return true;
        }

        /// <summary>
        /// Choosing No (button 2) leaves the grid unchanged and returns true. GetNextSelectedRow
        /// returns -1 when no row is selected, and a warning is shown. Example: selected matrix row
        /// 3 reads data table index 2. Only a successful delete shows the success text and reloads
        /// the matrix.
        /// </summary>
        private bool DeleteSelectedReport(ItemEvent pVal)
        {
            if (SBO_Application.MessageBox(DELETE_REPORT_CONFIRMATION_MESSAGE, 1, RESPONSE_YES, RESPONSE_NO) == 2)
            {
                return true;
            }

            SboForm.Freeze(true);

            try
            {
                int row = mmtxReports.GetNextSelectedRow();

                if (row != -1)
                {
                    string code = ddtReports.GetValue(DATACOLUMN_DTREPORTS_CODE, row - 1).ToString().Trim();
                    string reportName = ddtReports.GetValue(DATACOLUMN_DTREPORTS_NAME, row - 1).ToString().Trim();
                    // A blocked or declined delete returns false here without any message from
                    // this method, and the outer call still returns true.
                    if (DeleteReportItem(code, reportName))
                    {
                        SBO_Application.StatusBar.SetText(REPORT_DELETED_MESSAGE, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        LoadReportsMatrix();
                    }
                }
                else
                {
                    SBO_Application.StatusBar.SetText(SELECT_REPORT_MESSAGE, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dependency check or the deletes are reported here, and the
                // form is unfrozen in finally.
                HandleException(ERROR_DELETING_REPORT_MESSAGE, ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// Order matters here. Any linked menu entry stops the delete and lists the entries.
        /// Otherwise, query links and named layouts are removed after confirmation, and only then
        /// the report itself. Declining the confirmation aborts the whole delete.
        /// </summary>
        private bool DeleteReportItem(string code, string reportName)
        {
            List<ReportType> reportDependencies = GetReportDependencies(code);

            if (reportDependencies.Count > 0)
            {
                if (reportDependencies.Contains(ReportType.Menu))
                {
                    ShowLinkedMenuItemsMessage(code, reportName);
                    return false;
                }

                if (!DeleteDependencies(code))
                    return false;
            }

            return DeleteReport(code);
        }

        /// <summary>
        /// Reads the menu master record by code to get U_QueryMasterId. It then runs all five
        /// deletes in one transaction, so either all rows go or, on error, the transaction is
        /// cancelled and a wrapped exception is thrown.
        /// </summary>
        private bool DeleteReport(string code)
        {
            try
            {
                using (UserTableReader userTableReader = new UserTableReader(base.SBO_Company))
                {
                    //get the udt for the record being deleted

                    SAPbobsCOM.UserTable udt = userTableReader.GetUserTable(TABLE_MENUMASTER);
                    //set the correct record in context
                    udt.GetByKey(code);

                    // The transaction starts after the record is read, so only the deletes are
                    // inside it.
                    DataUtils.StartTransaction(SBO_Company);
                    using (RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                    {

                        string deleteQueryMasterReport = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_DeleteQueryMasterReport");
             
                        string deleteQueryParamReport = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_DeleteQueryParamReport");
             
                        string deleteUserParamsReport = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_DeleteUserParamsReport");
             
                        string deleteUserParamValReport = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_DeleteUserParamValReport");

                        string deleteMenuEntryReport = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_MenuEntryReport"); 

                        //delete all the rows based on the query master
                        recordSetReader.ExecuteQuery(string.Format(deleteQueryMasterReport, udt.UserFields.Fields.Item(FIELD_QUERY_MASTER_ID).Value.ToString()));
                        // The query master, query parameter and user parameter deletes are keyed
                        // on U_QueryMasterId. The menu entry delete below is keyed on the report
                        // code.
                        recordSetReader.ExecuteQuery(string.Format(deleteQueryParamReport, udt.UserFields.Fields.Item(FIELD_QUERY_MASTER_ID).Value.ToString()));
                        recordSetReader.ExecuteQuery(string.Format(deleteUserParamsReport, udt.UserFields.Fields.Item(FIELD_QUERY_MASTER_ID).Value.ToString()));
                        recordSetReader.ExecuteQuery(string.Format(deleteUserParamValReport, udt.UserFields.Fields.Item(FIELD_QUERY_MASTER_ID).Value.ToString()));
                        recordSetReader.ExecuteQuery(string.Format(deleteMenuEntryReport, code));
                    }
                    DataUtils.CommitTransaction(SBO_Company);

                }
            }
            catch (Exception ex)
            {
                DataUtils.CancelTransaction(SBO_Company);
                throw new Exception("Error deleting report.", ex);
            }
            return true;
        }

        /// <summary>
        /// Returns true when the configuration query finds no layouts or links, and false when the
        /// user declines. When confirmed, query links are deleted before named layouts, in one
        /// transaction.
        /// </summary>
        private bool DeleteDependencies(string code)
        {
            try
            {
                List<string> configuration = GetConfigurationList(code);
                if (configuration.Count > 0)
                {
                    // Button 1 is the Yes caption.
                    if (SBO_Application.MessageBox(string.Format(CONFIGURATION_MESSAGE, string.Join("\n", configuration)), 1, RESPONSE_YES, RESPONSE_NO) == 1)
                    {
                        DataUtils.StartTransaction(SBO_Company);

                        using (RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                        {
                            string deleteQueryLinks = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_DeleteQueryLinks");
                            string deleteNamedLayouts = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_NamedLayouts");
                            //delete Q-links first
                            recordSetReader.ExecuteQuery(string.Format(deleteQueryLinks, code));
                            //delete the linked layouts
                            recordSetReader.ExecuteQuery(string.Format(deleteNamedLayouts, code));
                        }

                        DataUtils.CommitTransaction(SBO_Company);
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                // As in DeleteReport, an error after StartTransaction rolls the transaction back.
                DataUtils.CancelTransaction(SBO_Company);
                throw new Exception("Error deleting named layout and query links report dependencies.", ex);
            }

            return true;
        }

        /// <summary>
        /// Reads one row holding two counts and turns each non-zero count into a bullet line.
        /// Example: counts 2 and 1 give "• Named Layout – 2 saved layouts" and "• Query Links – 1
        /// query link". An empty recordset gives an empty list, and int.Parse throws on a
        /// non-numeric count.
        /// </summary>
        private List<string> GetConfigurationList(string code)
        {
            List<string> configuration = new List<string>();
            using (RecordSetReader recordSetReader = new RecordSetReader(base.SBO_Company))
            {
                string namedLayouts = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_GetNamedLayoutsQueryLinksLinkedCount");
                SAPbobsCOM.Recordset recordset = recordSetReader.GetRecordSet(string.Format(namedLayouts, code));

                if (recordset.RecordCount > 0)
                {
                    int namedLayoutCount = int.Parse(recordset.Fields.Item(FIELD_NAMED_LAYOUT_COUNT).Value.ToString());
                    int queryLinkCount = int.Parse(recordset.Fields.Item(FIELD_QUERY_LINK_COUNT).Value.ToString());

                    if (namedLayoutCount > 0)
                        configuration.Add(string.Format(NAMED_LAYOUT_MESSAGE, namedLayoutCount, namedLayoutCount > 1 ? "s" : string.Empty));
                    if (queryLinkCount > 0)
                        configuration.Add(string.Format(NAMED_QUERY_LINK_MESSAGE, queryLinkCount, queryLinkCount > 1 ? "s" : string.Empty));
                }
            }
            return configuration;
        }

        /// <summary>
        /// Returns true when the count query finds no rows or the user confirms, and false when the
        /// user declines. On confirm, it loads the named layouts record keyed by the report code.
        /// </summary>
        private bool DeleteNamedLayouts(string code)
        {
            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(base.SBO_Company))
                {
                    string namedLayout = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_GetNamedLayoutsLinkedCount");
                    SAPbobsCOM.Recordset recordset = recordSetReader.GetRecordSet(string.Format(namedLayout, code));

                    if (recordset.RecordCount > 0)
                    {
                        if (base.SBO_Application.MessageBox(string.Format("There are {0} named layout dependencies linked to this report which will be deleted.\nDo you wish to continue?", recordset.Fields.Item("Count").Value.ToString()), 1, RESPONSE_YES, "No") == 1)
                        {
                            using (UserTableReader userTableReader = new UserTableReader(base.SBO_Company))
                            {
                                SAPbobsCOM.UserTable udt = userTableReader.GetUserTable(TABLE_NAMEDLAYOUTS);
                                udt.GetByKey(code);
                            }

                            return true;
                        }

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting named layout report dependencies.", ex);
            }
            return true;
        }

        /// <summary>
        /// Same prompt flow as DeleteNamedLayouts, for the query link table.
        /// </summary>
        private bool DeleteQueryLinks(string code)
        {
            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(base.SBO_Company))
                {
                    string queryLink = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_GetQueryLinksLinkedCount");
                    SAPbobsCOM.Recordset recordset = recordSetReader.GetRecordSet(string.Format(queryLink, code));

                    if (recordset.RecordCount > 0)
                    {
                        if (base.SBO_Application.MessageBox(string.Format("There are {0} query link dependencies linked to this report which will be deleted.\nDo you wish to continue?", recordset.Fields.Item("Count").Value.ToString()), 1, RESPONSE_YES, "No") == 1)
                        {
                            using (UserTableReader userTableReader = new UserTableReader(base.SBO_Company))
                            {
                                SAPbobsCOM.UserTable udt = userTableReader.GetUserTable(TABLE_QUERYLINK);
                                udt.GetByKey(code);
                            }

                            return true;
                        }

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting query link report dependencies.", ex);
            }
            return true;
        }

        /// <summary>
        /// Reads MenuCount, QueryLinkCount and LayoutCount from one row. Each count above zero adds
        /// its type, in the order Menu, QueryLink, Layout, so the list holds zero to three entries.
        /// Any failure, including a non-numeric count, is rethrown wrapped.
        /// </summary>
        private List<ReportType> GetReportDependencies(string code)
        {
            List<ReportType> reportDependencies = new List<ReportType>();

            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(base.SBO_Company))
                {
                    string getDependencies = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_GetDependencies");
                    SAPbobsCOM.Recordset recordset = recordSetReader.GetRecordSet(string.Format(getDependencies, code));
                    if (recordset.RecordCount > 0)
                    {
                        if (recordset.Fields.Item("MenuCount").Value != null && int.Parse(recordset.Fields.Item("MenuCount").Value.ToString()) > 0) reportDependencies.Add(ReportType.Menu);
                        if (recordset.Fields.Item(FIELD_QUERY_LINK_COUNT).Value != null && int.Parse(recordset.Fields.Item(FIELD_QUERY_LINK_COUNT).Value.ToString()) > 0) reportDependencies.Add(ReportType.QueryLink);
                        if (recordset.Fields.Item("LayoutCount").Value != null && int.Parse(recordset.Fields.Item("LayoutCount").Value.ToString()) > 0) reportDependencies.Add(ReportType.Layout);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting report dependencies.", ex);
            }
            return reportDependencies;
        }

        /// <summary>
        /// Builds one bullet line per linked menu entry from its application and web names. The
        /// dialog is shown only when at least one line was built.
        /// </summary>
        private void ShowLinkedMenuItemsMessage(string code, string reportName)
        {
            try
            {
                using (RecordSetReader recordSetReader = new RecordSetReader(base.SBO_Company))
                {
                    List<string> resultMessages = new List<string>();
                    string configuredMenuReports = QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_ConfiguredMenuReports");
                    SAPbobsCOM.Recordset recordset = recordSetReader.GetRecordSet(string.Format(configuredMenuReports, code));
                    if (recordset.RecordCount > 0)
                    {
                        while (!recordset.EoF)
                        {
                            resultMessages.Add(string.Format(INVALID_MENU_ENTRY_ITEM, recordset.Fields.Item(APPLICATION_NAME).Value, recordset.Fields.Item(WEB_NAME).Value));
                            if (recordset.RecordCount > 5)
                            {
                                resultMessages.Add(string.Format(MORE_MENU_ENTRIES, recordset.RecordCount - 5));
                                break;
                            }

                            recordset.MoveNext();
                        }
                    }

                    if (resultMessages.Count > 0)
                    {
                        base.SBO_Application.MessageBox(string.Format(MENU_DEPENENCIES_MESSAGE, reportName, string.Join("\n", resultMessages)), 1, "Ok", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading linked menu items message.", ex);
            }
        }

        /// <summary>
        /// Requires an application. Opens the category form with this form, the current application
        /// and category, and this form's position. If "New" is still selected, the selection moves
        /// back to the first entry so the add choice does not stay selected.
        /// </summary>
        private bool ManageMenuCategory()
        {

            if (!ValidateNew())
            {
                return false;
            }


            ZEDS_AddEditMenuCategory zEDS_AddEditMenuCategory = new ZEDS_AddEditMenuCategory();

            zEDS_AddEditMenuCategory.InitializeObject(m_ParentAddon, string.Empty);
            zEDS_AddEditMenuCategory.PopulateControls(this, this.ccmbApp.Value.Trim(), this.ccmbCat.Value.Trim(), this.SboForm.Top, this.SboForm.Left);

            if (this.ccmbCat.Selected != null && this.ccmbCat.Selected.Value == "New")
            {
                this.ccmbCat.Select(0, BoSearchKey.psk_Index);
            }


            return true;
        }



        /// <summary>
        /// Shared guard for adding entries and managing categories: an application must be chosen
        /// first.
        /// </summary>
        private bool ValidateNew()
        {
            if (string.IsNullOrEmpty(this.ccmbApp.Value.Trim()))
            {
                SBO_Application.StatusBar.SetText("Must select an Application", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
            else
            {
                return true;
            }


        }

        /// <summary>
        /// Only a link on the Name column opens the entry form; links on other columns do nothing
        /// and return true. Code and application ID come from the clicked data table row, not from
        /// the combos, so this also works with no application selected.
        /// </summary>
        private bool SelectReport(ref ItemEvent pVal)
        {
            int row = pVal.Row;

            try
            {
                SboForm.Freeze(true);

                switch (pVal.ColUID)
                {
                    case MATRIXCOLUMN_ITEM_4_NAME:

                        string sCode = this.ddtReports.GetValue(DATACOLUMN_DTREPORTS_CODE, row - 1).ToString();
                        string sApplicationID = this.ddtReports.GetValue(DATACOLUMN_DTREPORTS_APPLICATIONID, row - 1).ToString();

                        welnoTra_MenuEntry welnoTraMenuEntry = new welnoTra_MenuEntry();
                        welnoTraMenuEntry.InitializeObject(m_ParentAddon, string.Empty);
                        welnoTraMenuEntry.PopulateControls(sApplicationID, this, row, "Update", string.Empty, sCode, string.Empty);
                        break;
                }

                return true;

            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open the link button.", ex);

                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        /// <summary>
        /// Categories are reloaded before the matrix, so BuildFilter reads the category selection
        /// set by the reload rather than the previous application's.
        /// </summary>
        private bool SelectApplication()
        {
            try
            {
                SboForm.Freeze(true);

                LoadCategoriesCombo();
                LoadReportsMatrix();
                return (true);
            }
            catch (Exception ex)
            {
                this.HandleException("Error selecting application.", ex);

                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private bool SelectCategory()
        {
            try
            {
                SboForm.Freeze(true);
                // The "New" choice opens the category form instead of filtering; the matrix is not
                // reloaded for it.
                if (this.ccmbCat.Value.Trim() == "New")
                {
                    if (this.ValidateNew())
                    {
                        this.ManageMenuCategory();
                    }

                }
                else
                {

                    LoadReportsMatrix();
                }
                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Error selecting category.", ex);

                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        /// <summary>
        /// Stores the caller's override flag, then reloads the matrix with the current combo filter
        /// and sort state.
        /// </summary>
        public void ReLoadParentData(bool overrideModal)
        {
            try
            {
                overrideModalWarning = overrideModal;
                SboForm.Freeze(true);
                LoadReportsMatrix();
            }
            catch (Exception ex)
            {
                this.HandleException("Error reloading data.", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        public void SetData(Dictionary<string, string> data)
        {

        }

        /// <summary>
        /// Stores the override flag and rebuilds the category list, selecting value. The call is
        /// not frozen and does not reload the matrix.
        /// </summary>
        public void ReloadCategories(bool overrideModal, string value = "")
        {
            overrideModalWarning = overrideModal;
            LoadCategoriesCombo(value);
        }

        // This is to avoid the modal child form logic when coming from the parent Child form
        private bool overrideModalWarning { get; set; }
        /// <summary>
        /// Set by SetParentModal and cleared by ClearParentModal or by Item_Before_Event when no
        /// modal form is registered. Item_Before_Event reads it.
        /// </summary>
        private bool hasModal { get; set; }
        public void SetParentModal()
        {
            hasModal = true;
        }
        public void ClearParentModal()
        {
            hasModal = false;
        }

        private void ShowChildMessage()
        {
            this.SBO_Application.StatusBar.SetText("There is a modal form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);

        }

        /// <summary>
        /// Only event types in FormEventTypes are guarded. While hasModal is set and
        /// overrideModalWarning is false, the event is blocked. If ManageChild still holds a
        /// non-empty form UID under modalKey, a warning is shown and that form is brought forward.
        /// Otherwise hasModal is cleared, but the current event stays blocked. All other cases go
        /// to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE.
        /// </summary>
        private void Item_Before_Event(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            if (FormEventTypes.Contains(pVal.EventType))
            {
                if (hasModal && !overrideModalWarning)
                {
                    BubbleEvent = false;
                    ManageChild child = ManageChild.GetInstance();
                    if (child.modals.ContainsKey(modalKey) && !string.IsNullOrEmpty(child.modals[modalKey]))
                    {
                        ShowChildMessage();
                        SBO_Application.Forms.Item(child.modals[modalKey]).Select();
                    }
                    else
                    {
                        hasModal = false;
                    }
                }
                else
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
            else
                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);


        }
        #endregion

        /// <summary>
        /// Static logger named after the declaring type, shared by every instance of this form.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
#pragma warning restore 612
