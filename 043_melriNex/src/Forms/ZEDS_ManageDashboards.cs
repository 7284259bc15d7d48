/*
 * Lists the portal dashboards stored in SAP Business One user tables for whichever licensed portal
 * application is picked in the combo, and lets the user add, open, delete and reorder them.
 * InitializeObject registers the form and calls LoadScreen, which binds the UI items and then runs
 * PopulateControls to check licensing, set button images and fill the application combo. Choosing
 * an application runs LoadDashboards, which fills the data table dDTDashb and copies it into the
 * matrix. The delete and reorder handlers read dashboard codes from that data table, so it must be
 * loaded first. Matrix rows are 1-based and data table rows are 0-based, which is why most lookups
 * subtract one.
 */
namespace melriNex.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Reflection;
    using Spring.Context;
    using Spring.Context.Support;
    using System.Runtime.InteropServices;
    using welnoTra.BLL.Objects;
    using welnoTra.BLL;
    using SAPbobsCOM;
    using System.Net;
    using melriNex.Helpers;
    using melriNex.Utils;

    /// <summary>
    /// One instance serves one open form; the add-edit form receives this instance as its parent so
    /// it can work with this list.
    /// </summary>
    public class ZEDS_ManageDashboards : melreTro.v33ParentSboForm
    {
        #region Fields

        /// <summary>
        /// Logger named after the declaring class, shared by all instances because the field is
        /// static.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger
        (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned to FormXMLFile before base initialization, so the form is built from the layout
        /// registered under this ID.
        /// </summary>
        public const string FORM_ID = "ZEDS_ManageDashboards";

        #region UI Elements
        /// <summary>
        /// The data table backing the matrix. LoadDashboards also reads the recordset fields by
        /// these column names, so the dashboard query must return columns named Code, Name, Desc,
        /// Active and Order.
        /// </summary>
        private const string DATATABLE_DTDASHB          = "DTDashb";
        private const string DATACOLUMN_DTDASHB_CODE    = "Code";
        private const string DATACOLUMN_DTDASHB_NAME    = "Name";
        private const string DATACOLUMN_DTDASHB_DESC    = "Desc";
        private const string DATACOLUMN_DTDASHB_ROLES   = "Roles";
        private const string DATACOLUMN_DTDASHB_ACTIVE  = "Active";
        private const string DATACOLUMN_DTDASHB_ORDER   = "Order";

        /// <summary>
        /// Matrix item and column UIDs; the Code column's cell is clicked after a delete to move
        /// focus.
        /// </summary>
        private const string MATRIX_DASHBMTX             = "DashbMtx";
        private const string MATRIXCOLUMN_DASHBMTX_BLANK = "V_-1";
        private const string MATRIXCOLUMN_DASHBMTX_CODE  = "Code";
        private const string MATRIXCOLUMN_DASHBMTX_NAME  = "Name";
        private const string MATRIXCOLUMN_DASHBMTX_DESC  = "Desc";
        private const string MATRIXCOLUMN_DASHBMTX_ROLES = "Roles";
        private const string MATRIXCOLUMN_DASHBMTX_ACTIVE = "Active";

        /// <summary>
        /// Item UIDs that the item event handlers switch on to pick a per-button method.
        /// </summary>
        private const string BUTTON_1           = "1";
        private const string BUTTON_ADDCBTN     = "AddCBtn";
        private const string BUTTON_DELCBTN     = "DelCBtn";
        private const string BUTTON_UPCBTN      = "UpCBtn";
        private const string BUTTON_DWNCBTN     = "DwnCBtn";

        private const string COMBO_APP = "cbApp";

        /// <summary>
        /// Used as the combo value, as the code passed to the license check, and as the value that
        /// LoadDashboards and ReloadDashboardsOnPortal compare against.
        /// </summary>
        private const string EMPLOYEE_PORTAL_VALUE = "ZQP";
        private const string EMPLOYEE_PORTAL_DESCRIPTION = "Employee Portal";

        /// <summary>
        /// Combo value and license code for the second portal; ReloadDashboardsOnPortal treats any
        /// value other than the employee portal one as this portal.
        /// </summary>
        private const string CUSTOMER_PORTAL_VALUE = "ZPORC";
        private const string CUSTOMER_PORTAL_DESCRIPTION = "Customer Portal";

        /// <summary>
        /// Shown on the status bar whenever the combo has no valid values, both at load and when
        /// add or link is attempted.
        /// </summary>
        private const string NO_LICENSED_APPLICATIONS = "No licensed applications.";

        #endregion

        #region UI Object Declarations

        /// <summary>
        /// Filled by LoadDashboards and rearranged by UpDownDashboardOrder; it is the source of
        /// every code used for delete, open and sort order.
        /// </summary>
        private SAPbouiCOM.DataTable dDTDashb;

        private SAPbouiCOM.Item itmDashbMtx;
        private SAPbouiCOM.Matrix mDashbMtx;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itmAddCBtn;
        private SAPbouiCOM.Button bAddCBtn;
        private SAPbouiCOM.Item itmDelCBtn;
        private SAPbouiCOM.Button bDelCBtn;
        private SAPbouiCOM.Item itmUpCBtn;
        private SAPbouiCOM.Button bUpCBtn;
        private SAPbouiCOM.Item itmDwnCBtn;
        private SAPbouiCOM.Button bDwnCBtn;

        private SAPbouiCOM.Item itmCbApp;
        private SAPbouiCOM.ComboBox cbApp;

        #endregion

        #region Actions
        /// <summary>
        /// Path appended to the portal's base address to ask the web portal to reload its
        /// dashboards.
        /// </summary>
        private const string RESET_DASHBOARD = "/Dashboard/RefreshDashboards";

        #endregion

        #region System Fields
        /// <summary>
        /// User field on the dashboard table that SaveDashboardSortOrder fills with each row's
        /// 0-based position.
        /// </summary>
        private const string FIELD_SORT_ORDER = "U_SortOrder";
        #endregion

        #endregion

        public string sBaseURLFromEPConfig = string.Empty;

        public ZEDS_ManageDashboards()
        { }

        #region Initialize

        /// <summary>
        /// Must run before any event reaches this form: it loads the layout through the base class,
        /// registers this handler in the add-on's form collection, and binds all UI fields.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialize ZEDS_ManageDashboards Form.");

            FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_InterMenu, FormUID);

            // The form must be registered under this key before LoadScreen runs so that events
            // raised during population can be routed back to this instance.
            string strNameSpace = GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The form is registered under the key "UniqueID;melriNex".
            strNameSpace = strNameSpace.Remove(strNameSpace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + strNameSpace, this);

            // LoadScreen ends by populating the controls, so the form is fully filled when
            // InitializeObject returns.
            LoadScreen();
        }

        /// <summary>
        /// Looks up each item by UID and keeps both the Item and its Specific control; an item
        /// missing from the layout makes Items.Item throw here.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_ManageDashboards screen items.");

            // The data table must exist in the form layout; it is not created in code.
            dDTDashb                        = SboForm.DataSources.DataTables.Item(DATATABLE_DTDASHB);
            itmDashbMtx                     = SboForm.Items.Item(MATRIX_DASHBMTX);
            // The as casts give null instead of throwing if an item's control type differs from
            // the one expected.
            mDashbMtx                       = itmDashbMtx.Specific as SAPbouiCOM.Matrix;
            itm1                            = SboForm.Items.Item(BUTTON_1);
            b1                              = itm1.Specific as SAPbouiCOM.Button;
            itmAddCBtn                      = SboForm.Items.Item(BUTTON_ADDCBTN);
            bAddCBtn                        = itmAddCBtn.Specific as SAPbouiCOM.Button;
            itmDelCBtn                      = SboForm.Items.Item(BUTTON_DELCBTN);
            bDelCBtn                        = itmDelCBtn.Specific as SAPbouiCOM.Button;
            itmUpCBtn                       = SboForm.Items.Item(BUTTON_UPCBTN);
            bUpCBtn                         = itmUpCBtn.Specific as SAPbouiCOM.Button;
            itmDwnCBtn                      = SboForm.Items.Item(BUTTON_DWNCBTN);
            bDwnCBtn                        = itmDwnCBtn.Specific as SAPbouiCOM.Button;
            itmCbApp                        = SboForm.Items.Item(COMBO_APP);
            cbApp                           = itmCbApp.Specific as SAPbouiCOM.ComboBox;

            // Runs last because it uses the bound button and combo fields.
            PopulateControls();
        }
        #endregion
        #region Finalize

        /// <summary>
        /// Called once the form is closing; every SAPbouiCOM reference held in a non-public
        /// instance field of this class is released and set to null, so any later use of those
        /// fields finds null.
        /// </summary>
        private void Release()
        {
            try
            {
                // Reflection covers every matching field without listing them; the static logger
                // and the public string field are not included by these flags and type checks.
                FieldInfo[] myFields = this.GetType()
                  .GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                // Matches by namespace text in the field type's full name, so both Item and Button
                // or Matrix wrappers are released.
                foreach (FieldInfo myField in myFields)
                    if (myField.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object val = myField.GetValue(this);
                        if (
                            val != null)
                        {
                            // Setting the field to null after release keeps a second call from
                            // releasing the same reference again.
                            Marshal.ReleaseComObject(myField.GetValue(this));
                            myField.SetValue(this, null);
                        }
                    }
            }
            catch (Exception ex)
            {
                // A failure is only logged; the remaining fields after the failing one are left
                // unreleased.
                string msg = String.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(msg, ex);
            }
        }

        #endregion

        #region GeneralMethods

        /// <summary>
        /// Logs the error wrapped with the context message, then shows the text on the status bar
        /// and in a modal box. The text joins the message with each exception's message down the
        /// inner chain, for example "Error populating matrix" with messages "A" then inner "B"
        /// becomes "Error populating matrix: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The wrapping exception carries both the context text and the original as its inner
            // exception, so the log keeps the full stack.
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // With a null exception only the context message is shown, without the colon.
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to both the status bar and a blocking message box, so the user
            // must confirm it before continuing.
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium);
            SBO_Application.MessageBox(sb.ToString());
        }

        #endregion

        #region HANDLE ITEM EVENTS

        /// <summary>
        /// Only item-pressed events for this form's five buttons get their own before-handlers;
        /// every other event is passed to the explicit handler, which lets it proceed.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {

                // Non-press events return straight away after the explicit handler, so the button
                // switch below sees only presses.
                if (pVal.EventType != SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                // Each button handler's return value becomes BubbleEvent; false would stop the
                // client from processing the press.
                switch (pVal.ItemUID)
                {
                    #region BUTTON_1
                    case BUTTON_1:
                        BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #endregion

                    #region BUTTON_ADDCBTN
                    case BUTTON_ADDCBTN:
                        BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #endregion

                    #region BUTTON_DELCBTN
                    case BUTTON_DELCBTN:
                        BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #endregion

                    #region BUTTON_UPCBTN
                    case BUTTON_UPCBTN:
                        BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #endregion

                    #region BUTTON_DWNCBTN
                    case BUTTON_DWNCBTN:
                        BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #endregion

                    // Presses on other items, such as the matrix or combo, fall through here and
                    // are allowed.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // On an exception BubbleEvent keeps whatever value it had when the event arrived.
                HandleException("Error in handle item event before", ex);
            }
        }


        /// <summary>
        /// Routes after-events by type and then by item UID: button presses, the application combo,
        /// matrix link arrows and form close each get their own handler; other types go to the
        /// explicit handler.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {

                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        // Same button routing as the before-handler, but here the real work runs
                        // because the client has already processed the press.
                        switch (pVal.ItemUID)
                        {
                            #region BUTTON_1
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion

                            #region BUTTON_ADDCBTN
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion

                            #region BUTTON_DELCBTN
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion

                            #region BUTTON_UPCBTN
                            case BUTTON_UPCBTN:
                                BubbleEvent = BUTTON_UPCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion

                            #region BUTTON_DWNCBTN
                            case BUTTON_DWNCBTN:
                                BubbleEvent = BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            #endregion

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // Only the application combo is handled; a combo select on any other item
                    // leaves BubbleEvent unchanged.
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch(pVal.ItemUID)
                        {
                            case COMBO_APP:
                                BubbleEvent = COMBO_APP_COMBO_SELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // Link arrows in the dashboard matrix open the clicked dashboard for editing.
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_DASHBMTX:
                                BubbleEvent = MATRIX_DASHBMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // OnFormClose runs before Release so it can still use the UI fields; Release
                    // then frees and clears them.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;

                    // Events of any other type are allowed through unchanged.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from any handler end here and are shown to the user, not rethrown.
                HandleException("Error in handle item event after", ex);
            }
        }

        #endregion

        #region TABLE NAMES

        /// <summary>
        /// Each table name is derived through UDTComplianceHelper from a fixed base name; the SQL
        /// in this form adds the "@" that SAP Business One uses for user table names.
        /// </summary>
        private string UDT_DASHBOARD
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_DASHBOARD"); }
        }

        private string UDT_DASHBOARD_ROLES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_DASHBOARDROLES"); }
        }

        private string UDT_USER_ROLES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_USERROLES"); }
        }

        private string UDT_DASHBOARD_WIDGETS
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_DBWIDGETS"); }
        }

        /// <summary>
        /// Portal configuration table name, derived the same way as the other table names.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }
        #endregion

        #region Populate Controls

        /// <summary>
        /// Runs once from LoadScreen: checks the licensing database connection, sets the images for
        /// the four small buttons and fills the application combo.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_ManageDashboards controls.");
            Recordset oRecordset = null;

            try
            {
                //validate licensing database connection based on system settings
                LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application, Values.ComponentCode.ZED_IPI);

                #region Load images
                //Load Images:
                string sAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Images are loaded from a Resources folder next to the add-on's own assembly, not
                // from the working directory.
                sAssemblyPath = System.IO.Path.GetDirectoryName(sAssemblyPath);
                bAddCBtn.Image = sAssemblyPath + "\\Resources\\plus.png";
                bDelCBtn.Image = sAssemblyPath + "\\Resources\\minus.png";
                bDwnCBtn.Image = sAssemblyPath + "\\Resources\\down-arrow.png";
                bUpCBtn.Image = sAssemblyPath + "\\Resources\\up-arrow.png";
                #endregion

                // Filling the combo is the last step, so it is skipped if the license check or
                // image loading throws.
                LoadAppCombo();
            }
            catch (Exception ex)
            {
                // The license check signals a failed connection by an exception with exactly this
                // message; then the form closes without showing an error, and any other message is
                // shown through HandleException.
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error populating form", ex);
                }
            }
            finally
            {
                if (oRecordset != null)
                    Marshal.ReleaseComObject(oRecordset);
            }
        }

        /// <summary>
        /// Adds one combo entry for each portal whose license check passes, employee portal first,
        /// and selects the first entry. With no licensed portal the combo stays empty and
        /// LoadDashboards never gets a selected value.
        /// </summary>
        private void LoadAppCombo()
        { 
            if (LicenseHelper.CheckApplicationLicense(SBO_Company, EMPLOYEE_PORTAL_VALUE, SBO_Application))
            {
                cbApp.ValidValues.Add(EMPLOYEE_PORTAL_VALUE, EMPLOYEE_PORTAL_DESCRIPTION);
            }

            if (LicenseHelper.CheckApplicationLicense(SBO_Company, CUSTOMER_PORTAL_VALUE, SBO_Application))
            {
                cbApp.ValidValues.Add(CUSTOMER_PORTAL_VALUE, CUSTOMER_PORTAL_DESCRIPTION);
            }

            // The empty-combo message is raised as an error on the status bar for a long display
            // time.
            if (cbApp.ValidValues.Count == 0)
            {
                SBO_Application.SetStatusBarMessage(NO_LICENSED_APPLICATIONS, SAPbouiCOM.BoMessageTime.bmt_Long, true);                
            }
            else if (cbApp.ValidValues.Count > 0)
            {
                // Selects index 0, which is the employee portal whenever it is licensed.
                cbApp.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
        }
        #endregion

        #region Item Events - Explicitly defined
        /// <summary>
        /// Fallback for events this form does not handle itself; it always lets them continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// After-event fallback, likewise always letting the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }
        #endregion

        #region ITEM EVENT METHODS

        /// <summary>
        /// The standard OK button has no custom logic; its before and after handlers only log and
        /// allow the press.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }


        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }


        public bool BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Opens the add-edit form in Add mode for the selected application; returns false if no
        /// application is licensed or the form cannot be opened.
        /// </summary>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_AFTER");

            try
            {
                // Without a licensed application there is no selected value to pass, so the add
                // form is not opened.
                if (cbApp.ValidValues.Count == 0)
                {
                    SBO_Application.SetStatusBarMessage(NO_LICENSED_APPLICATIONS, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                    return false;
                }

                // A new add-edit form is created on each press; the empty UID is passed on to its
                // own initialization.
                ZEDS_AddEditDashboards oAddEdit = new ZEDS_AddEditDashboards();
                oAddEdit.InitializeObject(m_ParentAddon, string.Empty);
                // Row 0 with empty code and name marks a new dashboard; this form is passed as the
                // parent, and the application value tells the add-edit form which portal it
                // belongs to.
                oAddEdit.PopulateControls(this, 0, string.Empty, string.Empty, "Add", cbApp.Selected.Value);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening Add-Edit Dashboard form.", ex);
                return false;
            }
        }


        public bool BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the selected dashboard and asks the portal to
        /// reload; the press is always allowed.
        /// </summary>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_AFTER");

            // The second argument makes the second button ("No") the default; MessageBox returns
            // the 1-based number of the clicked button.
            int iResult = SBO_Application.MessageBox("Are you sure you want remove the Dashboard?", 2, "Yes", "No", "");

            // Only "Yes" (button 1) deletes. The portal reload runs after every "Yes", even when
            // no row was selected or the delete failed, and its result is not checked here.
            if (iResult == 1)
            {
                //Process Deletion
                DeleteSelectedDashboard();
                //Reload dashboards on web portal
                ReloadDashboardsOnPortal();
            }

            return true;
        }


        public bool BUTTON_UPCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Moves the selected dashboard one row up and saves the new order; nothing happens if the
        /// move is not possible.
        /// </summary>
        public bool BUTTON_UPCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_UPCBTN_PRESSED_EVENT_AFTER");
            UpDownDashboardOrder("Up");
            return true;
        }

        public bool BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }


        /// <summary>
        /// Same as the up button but moves the selected dashboard one row down.
        /// </summary>
        public bool BUTTON_DWNCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNCBTN_PRESSED_EVENT_AFTER");
            UpDownDashboardOrder("Down");
            return true;
        }


        /// <summary>
        /// Each application change reloads the matrix with that application's dashboards.
        /// </summary>
        public bool COMBO_APP_COMBO_SELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            LoadDashboards();
            return true;
        }


        /// <summary>
        /// Opens the dashboard in the clicked matrix row in the add-edit form in Update mode;
        /// returns false when no application is licensed or opening fails.
        /// </summary>
        public bool MATRIX_DASHBMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_DASHBMTX_LINK_PRESSED_EVENT_AFTER");

            if (cbApp.ValidValues.Count == 0)
            {
                SBO_Application.SetStatusBarMessage(NO_LICENSED_APPLICATIONS, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                return false;
            }

            string sCode = string.Empty;
            string sName = string.Empty;
            int iRow = 0;

            try
            {
                // pVal.Row is the 1-based matrix row of the clicked link.
                iRow = pVal.Row;
                // The data table is 0-based, so matrix row 3 reads data table row 2.
                sCode = dDTDashb.GetValue(DATACOLUMN_DTDASHB_CODE, iRow - 1).ToString();
                sName = dDTDashb.GetValue(DATACOLUMN_DTDASHB_NAME, iRow - 1).ToString();

                ZEDS_AddEditDashboards oAddEdit = new ZEDS_AddEditDashboards();
                oAddEdit.InitializeObject(m_ParentAddon, string.Empty);
                // Passes the matrix row, code and name so the add-edit form knows which dashboard
                // it is editing, plus the application of the current list.
                oAddEdit.PopulateControls(this, iRow, sCode, sName, "Update", cbApp.Selected.Value);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        #endregion

        #region SQL FUNCTIONS

        /// <summary>
        /// Clears and refills the data table with the dashboards of the selected application, fills
        /// each row's roles from a second query, then copies the table into the matrix. Returns
        /// early when no application is selected, leaving the current rows untouched.
        /// </summary>
        public void LoadDashboards()
        {
            log.Debug("LoadDashboards");
            Recordset oRS = null;
            Recordset oRSRole = null;

            try
            {
                // Guards both a missing selection and an empty value, because both are used in the
                // query below.
                if (cbApp.Selected == null || string.IsNullOrEmpty(cbApp.Selected.Value))
                {
                    return;
                }
                //Fetch Dashboards and assign them to the matrix
                oRS = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);

                // The resource query takes the application value as {0} and an extra WHERE
                // fragment as {1}.
                string sQuery = Helpers.QueryHelper.GetGenericResourceQuery("_ZEDS_ManageReports_GET_DASHBOARD_ROLE_NAMES");
                // For the employee portal the fragment also matches dashboards whose U_Application
                // is NULL, so dashboards with no application show under the employee portal; for
                // other applications nothing is added.
                string sWhereAppend = cbApp.Selected.Value == EMPLOYEE_PORTAL_VALUE ? "OR \"U_Application\" IS NULL" : string.Empty;

                oRS.DoQuery(string.Format(sQuery, cbApp.Selected.Value, sWhereAppend));

                // Clearing happens only after the query succeeds, so a failing query leaves the
                // previous rows in place.
                dDTDashb.Rows.Clear();

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        // Each dashboard is appended as one row; Rows.Count - 1 below is always
                        // the index of that new row.
                        dDTDashb.Rows.Add(1);
                        dDTDashb.SetValue(DATACOLUMN_DTDASHB_CODE, dDTDashb.Rows.Count - 1, oRS.Fields.Item(DATACOLUMN_DTDASHB_CODE).Value.ToString());
                        dDTDashb.SetValue(DATACOLUMN_DTDASHB_NAME, dDTDashb.Rows.Count - 1, oRS.Fields.Item(DATACOLUMN_DTDASHB_NAME).Value.ToString());
                        dDTDashb.SetValue(DATACOLUMN_DTDASHB_DESC, dDTDashb.Rows.Count - 1, oRS.Fields.Item(DATACOLUMN_DTDASHB_DESC).Value.ToString());
                        dDTDashb.SetValue(DATACOLUMN_DTDASHB_ACTIVE, dDTDashb.Rows.Count - 1, oRS.Fields.Item(DATACOLUMN_DTDASHB_ACTIVE).Value.ToString());
                        dDTDashb.SetValue(DATACOLUMN_DTDASHB_ORDER, dDTDashb.Rows.Count - 1, oRS.Fields.Item(DATACOLUMN_DTDASHB_ORDER).Value.ToString());

                        //Get role names
                        string sRolesQueryLatest = B1ServerEnabler.Utils.Queries.getQuery(B1ServerEnabler.Utils.QueryName.SF_GetDashboardRoles);
                        // The dashboard name is inserted into the role query's [%P_Name]
                        // placeholder with single quotes doubled, so a name such as O'Neil stays
                        // inside the SQL string literal.
                        sRolesQueryLatest = sRolesQueryLatest.Replace("[%P_Name]", oRS.Fields.Item(DATACOLUMN_DTDASHB_NAME).Value.ToString().Replace("'", "''"));

                        // A new recordset is created for each dashboard's role lookup.
                        oRSRole = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                        oRSRole.DoQuery(sRolesQueryLatest);

                        if (oRSRole.RecordCount > 0)
                        {
                            oRSRole.MoveFirst();
                            while (!oRSRole.EoF)
                            {
                                // Each role name is put in front of the roles already collected,
                                // so roles returned in the order A, B, C are shown as "C, B, A".
                                string addComma = (string)dDTDashb.GetValue(DATACOLUMN_DTDASHB_ROLES, dDTDashb.Rows.Count - 1);
                                if (!string.IsNullOrEmpty(addComma))
                                {
                                    addComma = ", " + addComma;
                                }

                                string roleName = oRSRole.Fields.Item(DATACOLUMN_DTDASHB_NAME).Value.ToString();
                                dDTDashb.SetValue(DATACOLUMN_DTDASHB_ROLES, dDTDashb.Rows.Count - 1, roleName + addComma);

                                //Next Row
                                oRSRole.MoveNext();
                            }
                        }

                        //Next Row
                        oRS.MoveNext();
                    }
                }

                // The matrix shows nothing new until this copy from the data table runs; with no
                // dashboards it is loaded empty.
                mDashbMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("Error populating matrix", ex);
            }
            finally
            {
                oRS = null;
                oRSRole = null;
            }
        }

        /// <summary>
        /// Deletes the first selected dashboard together with its role and widget rows in one
        /// transaction, reloads the list and selects the row above the deleted one. Does nothing
        /// when no row is selected, and returns true in every case.
        /// </summary>
        private bool DeleteSelectedDashboard()
        {
            log.Debug("DeleteSelectedDashboard");

            int iRow = 0;
            bool ret = true;
            string sCode = string.Empty;
            Recordset recSet = null;
            StringBuilder sbDelete;
            int iNavigateToRow = 0;

            try
            {
                // Freezing stops the form from redrawing during the delete and reload; the finally
                // block always unfreezes it.
                SboForm.Freeze(true);

                // Returns the 1-based first selected row, or -1 when nothing is selected, which
                // the check below treats as nothing to delete.
                iRow = mDashbMtx.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                // A selected row greater than VisualRowCount leaves the row to focus at 0.
                if (iRow > 0)
                {
                    //Determine which row has to get focus after deletion
                    if (iRow == mDashbMtx.VisualRowCount)
                    {
                        // Both branches pick the row above the deleted one: deleting row 3 of 5
                        // focuses row 2 after the reload.
                        iNavigateToRow = iRow - 1;
                    }
                    else if (iRow < mDashbMtx.VisualRowCount)
                    {
                        iNavigateToRow = iRow - 1;
                    }

                    // The code is trimmed and its single quotes doubled before it goes into the
                    // SQL literals below.
                    sCode = dDTDashb.GetValue(DATACOLUMN_DTDASHB_CODE, iRow - 1).ToString().Trim().Replace("'", "''");

                    //Delete Record from Dashboards table
                    sbDelete = new StringBuilder();
                    // The dashboard row is matched by its Code; the role and widget rows below are
                    // matched by U_DashboardID holding the same code.
                    sbDelete.Append("DELETE FROM \"@");
                    sbDelete.Append(UDT_DASHBOARD);
                    sbDelete.Append("\" WHERE \"Code\"='");
                    sbDelete.Append(sCode);
                    sbDelete.Append("'");

                    // All three deletes run in one company transaction, so a failure in any of
                    // them rolls back the others in the catch block.
                    SBO_Company.StartTransaction();

                    recSet = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    recSet.DoQuery(sbDelete.ToString());

                    //Delete Dashboard Roles
                    sbDelete.Length = 0;
                    sbDelete.Append(" DELETE FROM \"@");
                    sbDelete.Append(UDT_DASHBOARD_ROLES);
                    sbDelete.Append("\" WHERE \"U_DashboardID\"='");
                    sbDelete.Append(sCode);
                    sbDelete.Append("'");
                    recSet.DoQuery(sbDelete.ToString());

                    //Delete Dashboard Widgets
                    sbDelete.Length = 0;
                    sbDelete.Append(" DELETE FROM \"@");
                    sbDelete.Append(UDT_DASHBOARD_WIDGETS);
                    sbDelete.Append("\" WHERE \"U_DashboardID\"='");
                    sbDelete.Append(sCode);
                    sbDelete.Append("'");
                    recSet.DoQuery(sbDelete.ToString());

                    // Commits only if the transaction is still open.
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }

                    // The list is rebuilt from the database, so the data table and matrix no
                    // longer contain the deleted row.
                    LoadDashboards();

                    // Selects the row above the deleted one and clicks its Code cell to move focus
                    // there.
                    if (iNavigateToRow > 0)
                    {
                        mDashbMtx.SelectRow(iNavigateToRow, true, false);
                        mDashbMtx.Columns.Item(MATRIXCOLUMN_DASHBMTX_CODE).Cells.Item(iNavigateToRow).Click();
                    }
                    else if (iNavigateToRow == 0 && mDashbMtx.RowCount > 0)
                    {
                        // When row 1 was deleted and rows remain, the new first row is selected
                        // instead, for example deleting row 1 of 3 selects the former row 2.
                        iNavigateToRow = 1;
                        mDashbMtx.SelectRow(iNavigateToRow, true, false);
                        mDashbMtx.Columns.Item(MATRIXCOLUMN_DASHBMTX_CODE).Cells.Item(iNavigateToRow).Click();
                    }
                    
                    // The success message is shown only after the delete, the reload and the
                    // reselection all complete.
                    SBO_Application.StatusBar.SetText("Operation Completed", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                }

                // The result is true whether or not a row was deleted.
                return ret;
            }
            catch (Exception ex)
            {
                // Rolls back any deletes already run if the transaction is still open, then
                // reports the error; true is still returned.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the Dashboard.", ex);
                return true;
            }
            finally
            {
                // Runs on every path, including the no-selection case, so the form never stays
                // frozen.
                SboForm.Freeze(false);
                if (recSet != null)
                {
                    Marshal.ReleaseComObject(recSet);
                }
            }
        }

        /// <summary>
        /// Swaps the selected dashboard with its neighbor in the data table, reloads the matrix,
        /// writes every row's position as its sort order and reselects the moved row. actionType
        /// must be exactly "Up" or "Down"; any other value, or a move past either end, does
        /// nothing.
        /// </summary>
        private void UpDownDashboardOrder(string actionType)
        {
            log.Debug("UpDownDashboardOrder");

            int rowIdx = 0;
            string selectedCode = string.Empty;
            string selectedDashboardName = string.Empty;
            string selectedDescription = string.Empty;
            string selectedRoles = string.Empty;
            string selectedActive = string.Empty;
            string selectedSortOrder = string.Empty;
            string otherSelectedSortOrder = string.Empty;
            bool moveUpDown = false;
            int changeRow = 0;
            int checkRow = 0;

            try
            {
                // 1-based selected matrix row, or -1 when nothing is selected.
                rowIdx = mDashbMtx.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                // Up needs a selected row below the first row and within the visible rows. With
                // changeRow 1 and checkRow 2, row 3 swaps data table index 2 with index 1.
                if (actionType == "Up" && rowIdx > 1 && mDashbMtx.VisualRowCount > 1 && !(rowIdx > mDashbMtx.VisualRowCount))
                {
                    moveUpDown = true;
                    changeRow = 1;
                    checkRow = 2;

                }
                else if(actionType == "Down" && rowIdx > 0 && rowIdx < mDashbMtx.VisualRowCount)
                {
                    // Down needs a selected row above the last visible row. With checkRow 0, row 3
                    // swaps data table index 2 with index 3.
                    moveUpDown = true;
                    changeRow = 1;
                    checkRow = 0;
                }

                // Freeze is turned on only when a move happens, but the finally block unfreezes in
                // every case.
                if (moveUpDown) {
                    SboForm.Freeze(true);
                    //Save Selected Dashboard to Temp Variables
                    selectedCode = dDTDashb.GetValue(DATACOLUMN_DTDASHB_CODE, rowIdx - changeRow).ToString();
                    // All columns of the selected row are copied to temporaries before the row is
                    // overwritten by its neighbor.
                    selectedDashboardName = dDTDashb.GetValue(DATACOLUMN_DTDASHB_NAME, rowIdx - changeRow).ToString();
                    selectedDescription = dDTDashb.GetValue(DATACOLUMN_DTDASHB_DESC, rowIdx - changeRow).ToString();
                    selectedRoles = dDTDashb.GetValue(DATACOLUMN_DTDASHB_ROLES, rowIdx - changeRow).ToString();
                    selectedActive = dDTDashb.GetValue(DATACOLUMN_DTDASHB_ACTIVE, rowIdx - changeRow).ToString();
                    selectedSortOrder = dDTDashb.GetValue(DATACOLUMN_DTDASHB_ORDER, rowIdx - changeRow).ToString();
                    // The neighbor's Order value is kept so it can be written back to the
                    // neighbor's position.
                    otherSelectedSortOrder = dDTDashb.GetValue(DATACOLUMN_DTDASHB_ORDER, rowIdx - checkRow).ToString();

                    //Store the value of the changeRow
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_CODE, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_CODE, rowIdx - checkRow).ToString());
                    // Copies every column except Order from the neighbor into the selected row's
                    // position.
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_NAME, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_NAME, rowIdx - checkRow).ToString());
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_DESC, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_DESC, rowIdx - checkRow).ToString());
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ROLES, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_ROLES, rowIdx - checkRow).ToString());
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ACTIVE, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_ACTIVE, rowIdx - checkRow).ToString());
                    // The Order cell of the selected position keeps its own value, so Order stays
                    // tied to the position and only the dashboard data moves.
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ORDER, rowIdx - changeRow, dDTDashb.GetValue(DATACOLUMN_DTDASHB_ORDER, rowIdx - changeRow).ToString());

                    // Writes the saved selected dashboard into the neighbor's position, completing
                    // the swap.
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_CODE, rowIdx - checkRow, selectedCode);
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_NAME, rowIdx - checkRow, selectedDashboardName);
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_DESC, rowIdx - checkRow, selectedDescription);
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ROLES, rowIdx - checkRow, selectedRoles);
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ACTIVE, rowIdx - checkRow, selectedActive);
                    // The neighbor position gets back its own Order value, leaving the Order
                    // column as it was.
                    dDTDashb.SetValue(DATACOLUMN_DTDASHB_ORDER, rowIdx - checkRow, otherSelectedSortOrder);

                    // The swap is made visible before the sort order is saved.
                    mDashbMtx.LoadFromDataSource();

                    //Update Dashboards Sort Order
                    SaveDashboardSortOrder();
                    // Reselects the moved dashboard at its new matrix row: one row up for Up, one
                    // row down for Down, so repeated presses keep moving the same dashboard.
                    if (actionType == "Up")
                    {
                        mDashbMtx.SelectRow(rowIdx - changeRow, true, false);
                    }
                    else
                    {
                        mDashbMtx.SelectRow(rowIdx + changeRow, true, false);
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException("Unable to change Dashboards sort order", ex);
            }
            finally
            {
                // Runs on every path, including when no move took place.
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes each data table row's 0-based index as the sort order of the dashboard in that
        /// row, all in one transaction, so four rows get 0, 1, 2 and 3 whatever their previous
        /// values. Any error cancels the whole transaction and is not shown to the user.
        /// </summary>
        private void SaveDashboardSortOrder()
        {
            try
            {
                // Must run after the data table has been reordered, since the table's row order is
                // what gets saved.
                DataUtils.StartTransaction(SBO_Company);

                // Every row is rewritten, not just the two swapped ones.
                for (int iRow = 0; iRow < dDTDashb.Rows.Count; iRow++)
                {
                    UpdateDashboardUDT(dDTDashb.GetValue(DATACOLUMN_DTDASHB_CODE, iRow).ToString(), iRow);
                }

                DataUtils.CommitTransaction(SBO_Company);
            }
            catch (Exception)
            {
                // The exception is swallowed, so the matrix keeps the new order even when the
                // database still has the old one.
                DataUtils.CancelTransaction(SBO_Company);
            }
        }

        /// <summary>
        /// Loads the dashboard record by code and sets its sort order field to the given number as
        /// a string; an unknown code throws, which cancels the whole save in
        /// SaveDashboardSortOrder.
        /// </summary>
        private void UpdateDashboardUDT(string code, int newOrder)
        {
            // The reader is disposed when the update finishes or throws.
            using (UserTableReader reader = new UserTableReader(SBO_Company))
            {
                UserTable oDashboardsUDT = reader.GetUserTable(UDT_DASHBOARD);

                // GetByKey returns false when no row has this code.
                if (!oDashboardsUDT.GetByKey(code))
                {
                    throw new Exception("Dashboard code does not exist.");
                }

                // The order is stored as text in the user field.
                oDashboardsUDT.UserFields.Fields.Item(FIELD_SORT_ORDER).Value = newOrder.ToString();
                oDashboardsUDT.Update();
            }
        }

        #endregion

        /// <summary>
        /// Hook run on form close before the COM references are released; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Reload dashboards on portal.
        /// </summary>
        public bool ReloadDashboardsOnPortal()
        {
            // Calls the refresh URL of the portal matching the selected application and returns
            // true only for a 200 response whose status text is "OK" in any case. Every failure,
            // including no selected application or an unreachable portal, is logged and gives
            // false.
            try
            {
                string baseURL = string.Empty;
                // Only the employee portal value uses its configuration; any other value reads the
                // customer portal configuration.
                if (cbApp.Selected.Value == EMPLOYEE_PORTAL_VALUE)
                {
                    QueryPortalConfig qpConfig = QPConfigUtils.GetEPConfig(SBO_Company);

                    baseURL = qpConfig.WebPortalAddress;
                }
                else
                {
                    CustomerPortalConfig cpConfig = CPConfigUtils.GetCPConfig(SBO_Company);

                    baseURL = cpConfig.CustomerPortalAddress;
                }

                log.Debug(string.Format("Calling ReloadDashboardsOnPortal on URL {0}", baseURL));

                // The refresh path is appended directly to the configured address, so the address
                // is expected to have no trailing slash.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(baseURL + RESET_DASHBOARD);

                // GetResponse sends a GET and throws WebException for error status codes, which
                // the catch below turns into false.
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // Both the numeric code and the status text must match.
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK && httpWebResponse.StatusDescription.ToUpper() == "OK")
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user is not told that the portal reload failed.
                log.Error(ex);
                return false;
            }
        }
    }
}
