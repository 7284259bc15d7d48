/*
 * Adds or edits one dashboard widget, stored as a row whose U_WidgetMeta column holds the widget's
 * JSON description, in a modal form opened from the dashboard form. The public PopulateControls
 * either prepares a blank add or loads the stored JSON into a single-row header data table, a
 * parameter matrix and a matrix of real-time update events. Combo selections cascade: a query
 * category reloads the query names, and a widget type reloads its description, sizes and default
 * parameters. On OK, the form checks the required fields, then SaveWidget runs AddUpdateHDRParams
 * inside a transaction, merging form state into the JSON and writing it back. LoadScreen must bind
 * the COM control fields before any other method runs, and Release frees them when the form
 * closes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using log4net;
using SAPbobsCOM;
using SAPbouiCOM;
using melriNex.Helpers;
using melriNex.Objects;
using melriNex.Utils;
using welnoTra.BLL.Objects.Dashboard;
using melreTro;

#endregion Using Directives

namespace melriNex.Forms
{
    /// <summary>
    /// Form controller for the widget editor. Its fields hold COM wrappers for the form's data
    /// tables and items, which LoadScreen binds and Release frees, plus the widget, dashboard and
    /// parent-form context that the public PopulateControls stores.
    /// </summary>
    public class ZEDS_AddEditWidgets : v33ParentSboForm
    {
        /// <summary>
        /// Used as the form definition file name in InitializeObject and as the label in log
        /// messages.
        /// </summary>
        public const String FORM_ID = "ZEDS_AddEditWidgets";

        /// <summary>
        /// The header table is used as a single row: PopulateControls adds row 0, and every header
        /// read and write in this class uses index 0.
        /// </summary>
        private const String DATATABLE_DTHEADER					= "DTHeader";
        private const String DATACOLUMN_DTHEADER_WIDGETNAME	    = "WidgetName";
        private const String DATACOLUMN_DTHEADER_DISPLAYLABEL   = "DisplayLabel";
        private const String DATACOLUMN_DTHEADER_QUERYCATEGORY  = "QueryCategory";
        private const String DATACOLUMN_DTHEADER_QUERYNAME	    = "QueryName";
        private const String DATACOLUMN_DTHEADER_QUERYREQ		= "QueryReq";
        private const String DATACOLUMN_DTHEADER_WIDGETTYPE     = "WidgetType";
        /// <summary>
        /// Cleared by the type combo's after-event before the type description is reloaded, so a
        /// type without metadata leaves it empty.
        /// </summary>
        private const String DATACOLUMN_DTHEADER_WIDGETTYPEDESC = "WidgetTypeDesc";
        private const String DATACOLUMN_DTHEADER_NUMBEROFCOLUMNS= "NumberofColumns";
        private const String DATACOLUMN_DTHEADER_RTUPDATES      = "RTUpdates";

        /// <summary>
        /// One row per widget parameter, in the order loaded. An empty value is shown as
        /// BLANK_TEXT_PARAM rather than as an empty cell.
        /// </summary>
        private const String DATATABLE_DTWPARAMS        = "DTWParams";
        private const String DATACOLUMN_DTWPARAMS_NAME  = "Name";
        private const String DATACOLUMN_DTWPARAMS_LABEL = "Label";
        private const String DATACOLUMN_DTWPARAMS_VALUE = "Value";
        private const String DATACOLUMN_DTWPARAMS_DATATYPE = "DataType";

        /// <summary>
        /// One row per object type and action pair that the push-events table tracks. Sel is 'Y'
        /// when the widget subscribes to that pair, and AddUpdateHDRParams turns these rows back
        /// into event subscriptions.
        /// </summary>
        private const String DATATABLE_DTRTUPDATE               = "DTRTUpdate";
        private const String DATACOLUMN_DTRTUPDATE_CODE         = "Code";
        private const String DATACOLUMN_DTRTUPDATE_OBJECT       = "Object";
        private const String DATACOLUMN_DTRTUPDATE_ACTION       = "Action";
        private const String DATACOLUMN_DTRTUPDATE_ACTIONDESC   = "ActionDesc";
        private const String DATACOLUMN_DTRTUPDATE_SEL          = "Sel";

        private const String MATRIX_WPRAMSMTX                    = "WPramsMtx";
        /// <summary>
        /// Row-number column of the parameter matrix; it has no data-table binding of its own here.
        /// </summary>
        private const String MATRIXCOLUMN_WPRAMSMTX_BLANK        = "V_-1";
        private const String MATRIXCOLUMN_WPRAMSMTX_NAME         = "Name";
        private const String MATRIXCOLUMN_WPRAMSMTX_LABEL        = "Label";
        private const String MATRIXCOLUMN_WPRAMSMTX_VALUE        = "Value";

        private const String MATRIX_UPDATEMTX                    = "UpdateMtx";
        private const String MATRIXCOLUMN_UPDATEMTX_BLANK        = "V_-1";
        private const String MATRIXCOLUMN_UPDATEMTX_CODE         = "Code";
        private const String MATRIXCOLUMN_UPDATEMTX_OBJECT       = "Object";
        private const String MATRIXCOLUMN_UPDATEMTX_ACTION       = "Action";
        private const String MATRIXCOLUMN_UPDATEMTX_SEL          = "Sel";

        /// <summary>
        /// Pressing item "1" runs the validate-and-save path in BUTTON_1_PRESSED_EVENT_AFTER; both
        /// handlers for item "2" only log and return true.
        /// </summary>
        private const String BUTTON_1               = "1";
        private const String BUTTON_2               = "2";

        private const String STATICTEXT_LBLWNAME     = "lblWName";
        private const String STATICTEXT_LBLWDLABEL   = "lblWDLabel";
        private const String STATICTEXT_LBLWQCAT     = "lblWQCat";
        private const String STATICTEXT_LBLREFRESH   = "lblRefresh";
        private const String STATICTEXT_LBLWQNAME    = "lblWQName";
        private const String STATICTEXT_LBLWFQCAT    = "lblWFQCat";
        private const String STATICTEXT_LBLWFQNAME   = "lblWFQName";
        private const String STATICTEXT_LBLWTYPE     = "lblWType";
        private const String STATICTEXT_LBLWPMTX     = "lblWPMtx";
        
        private const String EDITTEXT_TXTWNAME      = "txtWName";
        private const String EDITTEXT_TXTWDLABEL    = "txtWDLabel";

        private const String CHECKBOX_CHKRTUPD       = "chkRTUpd";

        private const String COMBOBOX_CMBWTYPE      = "cmbWType";
        private const String EDITTEXT_EXTWTYPE      = "extWType";
        private const String COMBOBOX_CMBWQCAT      = "cmbWQCat";
        private const String COMBOBOX_CMBWQNAME     = "cmbWQName";
        private const String STATICTEXT_LBLCOLUMNS   = "lblColumns";
        private const String COMBOBOX_CMBWSIZES      = "cmbWSizes";
        private const String LINKEDBUTTON_LKBQRY     = "lkbQry";
        private const String STATICTEXT_LBLQRYREQ    = "lblQryReq";
        private const String EDITTEXT_EXTQRYREQ     = "extQryReq";

        /// <summary>
        /// Label shown only on HANA databases, where the real-time updates checkbox is disabled.
        /// </summary>
        private const String STATICTEXT_LBSQLONLY    = "lbSQLOnly";

        /// <summary>
        /// When the application passed to PopulateControls equals this value, AddUpdateHDRParams
        /// checks that the chosen query uses a CardCode parameter before saving.
        /// </summary>
        private const String CUSTOMER_PORTAL_VALUE = "ZPORC";
        private const String MISSING_CARDCODE_FOR_CUSTOMER_PORTAL = "You do not have a CardCode parameter in your query.\nThis could expose unwanted data to the user.\nDo you wish to continue without the CardCode parameter?";
        /// <summary>
        /// Placeholders: {0} is the company user name, {1} the widget name and {2} the selected
        /// query's description.
        /// </summary>
        private const String USER_BYPASSED_CARDCODE_WARNING = "User: {0} bypassed CardCode warning message for dashboard: {1} Query: {2}";

        private DataTable				dDTHeader		= null;
        /// <summary>
        /// dDTWParams and mWPramsMtx are public, unlike the other control fields.
        /// </summary>
        public DataTable				dDTWParams		= null;
        private DataTable				dDTRTUpdate		= null;
        
        private Item                    itmWPramsMtx    = null;
        public	Matrix					mWPramsMtx		= null;

        private Item                    itmUpdateMtx    = null;
        private Matrix					mUpdateMtx		= null;
        
        private Item                    itm1        = null;
        private Button                  b1          = null;
        private Item                    itm2        = null;
        private Button                  b2          = null;

        private Item                    itmlblWName = null;
        private StaticText              slblWName   = null;

        private Item                    itmlblWDLabel   = null;
        private StaticText              slblWDLabel     = null;

        private Item                    itmlblWQCat = null;
        private StaticText              slblWQCat   = null;
        private Item                    itmlblRefresh   = null;
        private StaticText              slblRefresh     = null;

        private Item                    itmlblWQName= null;
        private StaticText              slblWQName  = null;

        private Item                    itmlblWType = null;
        private StaticText              slblWType = null;

        private Item                    itmlblWPMtx = null;
        private StaticText              slblWPMtx   = null;

        private Item                    itmtxtWName = null;
        private EditText                etxtWName   = null;

        private Item                    itmtxtWDLabel = null;
        private EditText                etxtWDLabel   = null;

        private Item                    itmchkRTUpd = null;
        private CheckBox                cchkRTUpd   = null;

        private Item                    itmcmbWType = null;
        private ComboBox                ccmbWType  = null;
        private Item                    itmextWType = null;
        private EditText                eextWType   = null;

        private Item                    itmcmbWQCat = null;
        private ComboBox                ccmbWQCat  = null;
        private Item                    itmcmbWQName= null;
        private ComboBox                ccmbWQName = null;

        private Item                    itmlblColumns = null;
        private StaticText              slblColumns   = null;
        private Item                    itmcmbWSizes  = null;
        private ComboBox                ccmbWSizes    = null;
        private Item                    itmLkbQry   = null;
        private LinkedButton            lLkbQry     = null;
        private Item                    itmlblQryReq = null;
        private StaticText              slblQryReq   = null;
        private Item                    itmextQryReq = null;
        private EditText                eextQryReq   = null;

        private Item                    itmlbSQLOnly = null;
        private StaticText              lbSQLOnly    = null;

        /// <summary>
        /// Parent dashboard form, set in PopulateControls. After a successful save, its
        /// LoadDashboardWidgets is called with sDBID, so it must be set before OK is pressed.
        /// </summary>
        private ZEDS_AddEditDashboards  Father                  = null;
        /// <summary>
        /// Query categories are listed under names that carry this prefix. BaseQueryName stores the
        /// category without it, and LoadWidgetHeader adds it back when it matches the category
        /// combo.
        /// </summary>
        private const String			B1WEBAPI_PREFIX			= "B1WebAPI_";
        /// <summary>
        /// Code of the widget being edited. It selects the stored meta and is the WHERE key of the
        /// UPDATE; a new row gets its code from SequenceHelper instead.
        /// </summary>
        private String                  sWID                    = String.Empty;
        private String                  _application            = String.Empty;
        /// <summary>
        /// Dashboard code written to U_DashboardID on insert and update, and passed back to the
        /// parent's LoadDashboardWidgets.
        /// </summary>
        public  String                  sDBID                   = String.Empty;
        /// <summary>
        /// JSON template deserialized when no stored row matches sWID. It gives an object with
        /// empty WidgetParams and AvailableSizes lists, so the later Count checks work, while
        /// EventSubscriptions stays null and is created on save.
        /// </summary>
        private const String            BLANK_WIDGETMETA        = "{\"BaseQueryName\":\"\",\"DisplayName\":\"\",\"EventSubscriptions\":null,\"EventSubscriptionsEnabled\":false,\"FilteredQueryName\":\"\",\"ID\":\"\",\"Name\":\"\",\"PreferredSize\":\"\",\"Type\":\"\",\"ViewName\":\"\",\"WidgetParams\":[],\"AvailableSizes\":[]}";
        /// <summary>
        /// Placeholder shown in the matrix for an empty parameter value. It is turned back into an
        /// empty value when the row's editor opens, and on save only for parameters whose data type
        /// is TYPE_TEXT; other types store the placeholder as is.
        /// </summary>
        private const String            BLANK_TEXT_PARAM        = "-";
        private const String            TYPE_TEXT               = "Text";

        /// <summary>
        /// Type code read from U_WidgetType by LoadWidgetHeader. AddMissingWidgetParams reads it,
        /// so in edit mode the header must load before the parameters.
        /// </summary>
        private String                  _widgetType             = null;

        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ZEDS_AddEditWidgets()
        {
        }

        #region Properties

        /// <summary>
        /// Table names are run through UDTComplianceHelper and then queried with the "@" user-table
        /// prefix in every SQL string below.
        /// </summary>
        private String UDT_DBWIDGETS
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_DBWIDGETS"); }
        }

        private String UDT_DBWIDGET_TYPES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_DBWIDGETTYPES"); }
        }

        private String UDT_PUSHEVENTS
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_PUSHEVENTS"); }
        }

        /// <summary>
        /// Shared company connection, used here only to find out the database server type for
        /// IsHana.
        /// </summary>
        public static SAPbobsCOM.Company Company
        {
            get { return dorneNoMenuOption.oThisCompany; }
        }

        /// <summary>
        /// True on HANA. PopulateControls then disables and unchecks the real-time updates checkbox
        /// and shows the SQL-only label, so EventSubscriptionsEnabled saves as false.
        /// </summary>
        private static bool IsHana
        {
            get { return Company.DbServerType == BoDataServerTypes.dst_HANADB; }
        }

        #endregion Properties

        #region Initialisation

        /// <summary>
        /// Loads the form, registers it with the add-on, then binds its controls. The registry key
        /// is the form UniqueID, a semicolon and the short assembly name; for a FullName of "Name,
        /// Version=..., Culture=..." the key becomes "&lt;UniqueID&gt;;Name".
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise " + FORM_ID + " Form.");

            // Assigned before the base initialisation, which receives the form type and UID.
            FormXMLFile = FORM_ID;
            base.InitializeObject(ParentAddOn, enSboFormTypes.enSFT_Normal, FormUID);

            string assemblyName = this.GetType().Assembly.FullName;
            // Keeps only the text before the first comma of the assembly's full name, which is its
            // simple name.
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(','));
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + assemblyName, this);

            // LoadScreen must run here, because the public PopulateControls and every handler use
            // the control fields it fills.
            LoadScreen();
        }

        /// <summary>
        /// Looks up each data table and item by its UID constant and casts its Specific object to
        /// the matching control type. A missing UID in the form definition makes the lookup throw,
        /// stopping initialisation.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading " + FORM_ID + " screen items.");

            dDTHeader       = SboForm.DataSources.DataTables.Item(DATATABLE_DTHEADER);
            dDTWParams      = SboForm.DataSources.DataTables.Item(DATATABLE_DTWPARAMS);
            dDTRTUpdate     = SboForm.DataSources.DataTables.Item(DATATABLE_DTRTUPDATE);

            itmWPramsMtx    = SboForm.Items.Item(MATRIX_WPRAMSMTX);
            mWPramsMtx      = (Matrix)itmWPramsMtx.Specific;
            itmUpdateMtx    = SboForm.Items.Item(MATRIX_UPDATEMTX);
            mUpdateMtx      = (Matrix)itmUpdateMtx.Specific;

            itm1            = SboForm.Items.Item(BUTTON_1);
            b1              = (Button)itm1.Specific;
            itm2            = SboForm.Items.Item(BUTTON_2);
            b2              = (Button)itm2.Specific;

            itmlblWName     = SboForm.Items.Item(STATICTEXT_LBLWNAME);
            slblWName       = (StaticText)itmlblWName.Specific;
            itmlblWDLabel   = SboForm.Items.Item(STATICTEXT_LBLWDLABEL);
            slblWDLabel     = (StaticText)itmlblWDLabel.Specific;
            itmlblWQCat     = SboForm.Items.Item(STATICTEXT_LBLWQCAT);
            slblWQCat       = (StaticText)itmlblWQCat.Specific;
            itmlblRefresh   = SboForm.Items.Item(STATICTEXT_LBLREFRESH);
            slblRefresh     = (StaticText)itmlblRefresh.Specific;
            itmlblWQName    = SboForm.Items.Item(STATICTEXT_LBLWQNAME);
            slblWQName      = (StaticText)itmlblWQName.Specific;
            itmlblWType     = SboForm.Items.Item(STATICTEXT_LBLWTYPE);
            slblWType       = (StaticText)itmlblWType.Specific;
            itmlblWPMtx     = SboForm.Items.Item(STATICTEXT_LBLWPMTX);
            slblWPMtx       = (StaticText)itmlblWPMtx.Specific;

            itmtxtWName     = SboForm.Items.Item(EDITTEXT_TXTWNAME);
            etxtWName       = (EditText)itmtxtWName.Specific;
            itmtxtWDLabel   = SboForm.Items.Item(EDITTEXT_TXTWDLABEL);
            etxtWDLabel     = (EditText)itmtxtWDLabel.Specific;

            itmchkRTUpd     = SboForm.Items.Item(CHECKBOX_CHKRTUPD);
            cchkRTUpd       = (CheckBox)itmchkRTUpd.Specific;

            itmcmbWType     = SboForm.Items.Item(COMBOBOX_CMBWTYPE);
            ccmbWType       = (ComboBox)itmcmbWType.Specific;
            itmextWType     = SboForm.Items.Item(EDITTEXT_EXTWTYPE);
            eextWType       = (EditText)itmextWType.Specific;

            itmcmbWQCat     = SboForm.Items.Item(COMBOBOX_CMBWQCAT);
            ccmbWQCat       = (ComboBox)itmcmbWQCat.Specific;
            itmcmbWQName    = SboForm.Items.Item(COMBOBOX_CMBWQNAME);
            ccmbWQName      = (ComboBox)itmcmbWQName.Specific;

            itmlblColumns   = SboForm.Items.Item(STATICTEXT_LBLCOLUMNS);
            slblColumns     = (StaticText)itmlblColumns.Specific;
            itmcmbWSizes    = SboForm.Items.Item(COMBOBOX_CMBWSIZES);
            ccmbWSizes      = (ComboBox)itmcmbWSizes.Specific;
            itmLkbQry       = SboForm.Items.Item(LINKEDBUTTON_LKBQRY);
            lLkbQry         = (LinkedButton)itmLkbQry.Specific;

            itmlbSQLOnly    = SboForm.Items.Item(STATICTEXT_LBSQLONLY);
            lbSQLOnly       = (StaticText)itmlbSQLOnly.Specific;

            itmlblQryReq    = SboForm.Items.Item(STATICTEXT_LBLQRYREQ);
            slblQryReq      = (StaticText)itmlblQryReq.Specific;
            itmextQryReq    = SboForm.Items.Item(EDITTEXT_EXTQRYREQ);
            eextQryReq      = (EditText)itmextQryReq.Specific;

            PopulateControls();
        }

        /// <summary>
        /// Frees the COM wrappers bound in LoadScreen and sets the fields to null. It runs on the
        /// form-close after-event, so no later handler may touch these fields.
        /// </summary>
        private void Release()
        {
            log.Debug("Release " + FORM_ID + " screen items.");

            ReleaseComObject(ref dDTHeader);
            ReleaseComObject(ref dDTWParams);
            ReleaseComObject(ref dDTRTUpdate);
            ReleaseComObject(ref itmWPramsMtx);
            ReleaseComObject(ref mWPramsMtx);
            ReleaseComObject(ref itmUpdateMtx);
            ReleaseComObject(ref mUpdateMtx);
            ReleaseComObject(ref itm1);
            ReleaseComObject(ref b1);
            ReleaseComObject(ref itm2);
            ReleaseComObject(ref b2);
            ReleaseComObject(ref itmlblWName);
            ReleaseComObject(ref slblWName);
            ReleaseComObject(ref itmlblWDLabel);
            ReleaseComObject(ref slblWDLabel);
            ReleaseComObject(ref itmlblWQCat);
            ReleaseComObject(ref slblWQCat);
            ReleaseComObject(ref itmlblRefresh);
            ReleaseComObject(ref slblRefresh);
            ReleaseComObject(ref itmlblWQName);
            ReleaseComObject(ref slblWQName);
            ReleaseComObject(ref itmlblWType);
            ReleaseComObject(ref slblWType);
            ReleaseComObject(ref itmlblWPMtx);
            ReleaseComObject(ref slblWPMtx);
            ReleaseComObject(ref itmtxtWName);
            ReleaseComObject(ref etxtWName);
            ReleaseComObject(ref itmtxtWDLabel);
            ReleaseComObject(ref etxtWDLabel);
            ReleaseComObject(ref itmchkRTUpd);
            ReleaseComObject(ref cchkRTUpd);
            ReleaseComObject(ref itmcmbWType);
            ReleaseComObject(ref ccmbWType);
            ReleaseComObject(ref itmextWType);
            ReleaseComObject(ref eextWType);
            ReleaseComObject(ref itmcmbWQCat);
            ReleaseComObject(ref ccmbWQCat);
            ReleaseComObject(ref itmcmbWQName);
            ReleaseComObject(ref ccmbWQName);
            ReleaseComObject(ref itmlblColumns);
            ReleaseComObject(ref slblColumns);
            ReleaseComObject(ref itmcmbWSizes);
            ReleaseComObject(ref ccmbWSizes);
            ReleaseComObject(ref itmLkbQry);
            ReleaseComObject(ref lLkbQry);
            ReleaseComObject(ref itmlblQryReq);
            ReleaseComObject(ref slblQryReq);
            ReleaseComObject(ref itmextQryReq);
            ReleaseComObject(ref eextQryReq);
        }

        /// <summary>
        /// The null check makes a second call for the same field do nothing. Setting the reference
        /// to null through ref clears the caller's field, not a copy.
        /// </summary>
        private static void ReleaseComObject<T>(ref T comObject) where T : class
        {
            if (comObject != null)
            {
                Marshal.ReleaseComObject(comObject);
                comObject = null;
            }
        }

        /// <summary>
        /// This is initially used when a new widger button is clicked in the Dashboard screen
        /// </summary>
        
        public void PopulateControls(ZEDS_AddEditDashboards father, String sDashboardCode, int row, String sWidgetCode, String actionType
        , String application)
        {
            log.Debug("Populating " + FORM_ID + " controls.");

            SetAsModal();
            Father  = father;
            sWID    = sWidgetCode;
            sDBID   = sDashboardCode;
            _application = application;

            try
            {
                // On HANA the checkbox is disabled and forced unchecked. Its value feeds
                // EventSubscriptionsEnabled when the widget is saved.
                itmchkRTUpd.Enabled = !IsHana;
                itmlbSQLOnly.Visible = IsHana;
                if(IsHana)
                {
                    cchkRTUpd.Checked = false;
                }

                // Suppresses redraw while many controls change. The finally block unfreezes the
                // form even when loading throws.
                SboForm.Freeze(true);

                // Creates row 0 of the header table. Every header SetValue and GetValue that
                // follows depends on this row existing.
                dDTHeader.Rows.Add(1);

                // Only the exact string "Add" starts a new widget; null or any other value runs
                // the edit branch with sWidgetCode.
                if (actionType == "Add")
                {
                    SboForm.Title = "Add Widget";
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    LoadQueryCategoryCombo(ccmbWQCat, itmcmbWQCat);
                    LoadWidgetTypesCombo();
                    // Fills the event matrix with every tracked object and action pair. With no
                    // stored meta found for the empty code, all rows stay at Sel 'N'.
                    LoadWidgetEvents(String.Empty);
                    etxtWName.Value = String.Empty;
                }
                else
                {
                    SboForm.Title = "Edit Widget";
                    // Order matters: LoadWidgetHeader sets _widgetType and the combo selections
                    // that LoadWidgetParams and LoadWidgetEvents rely on. That includes the
                    // AddUpdateHDRParams call that LoadWidgetEvents can make.
                    LoadWidgetHeader(sWidgetCode);
                    LoadWidgetParams(sWidgetCode);
                    LoadWidgetEvents(sWidgetCode);
                    // Set after loading. The combos are marked AffectsFormMode, so the mode is
                    // assigned only once all the loaded values are in place.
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

        private void PopulateControls()
        {
            log.Debug("Populating " + FORM_ID + " controls.");

            Recordset	rset = null;

            try
            {
            }
            catch (Exception exc)
            {
                HandleException("Error populating form", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        #endregion Initialisation

        #region Event Handlers

        #region Item Event Handlers

        #region Before Events

        /// <summary>
        /// Before-event router. Item-pressed events for the OK button, Cancel button and checkbox
        /// go to their handlers, whose return value becomes BubbleEvent. Returning false there
        /// stops the platform from processing the click; all other events get BubbleEvent true.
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
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CHKRTUPD:
                                BubbleEvent = CHECKBOX_CHKRTUPD_PRESSED_EVENT_BEFORE(pVal);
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
                // On an exception BubbleEvent keeps whatever value it held, and the error is
                // logged and shown to the user.
                HandleException("Error in handle item event before", ex);
            }
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion Before Events

        #region After Events

        /// <summary>
        /// After-event router for button and link clicks, matrix link arrows, combo selections and
        /// form close. Matrix links and combo selections from items other than the listed ones fall
        /// through without touching BubbleEvent.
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

                            case CHECKBOX_CHKRTUPD:
                                BubbleEvent = CHECKBOX_CHKRTUPD_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case LINKEDBUTTON_LKBQRY:
                                BubbleEvent = LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_WPRAMSMTX:
                                BubbleEvent = MATRIX_WPRAMSMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBWQCAT:
                                // Clears the bound query name before the name combo is reloaded,
                                // so a name from the previous category does not stay in the header
                                // row.
                                dDTHeader.SetValue(DATACOLUMN_DTHEADER_QUERYNAME, 0, String.Empty);
                                BubbleEvent = COMBOBOX_CMBWQCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;

                            case COMBOBOX_CMBWTYPE:
                                dDTHeader.SetValue(DATACOLUMN_DTHEADER_WIDGETTYPEDESC, 0, String.Empty);
                                BubbleEvent = COMBOBOX_CMBWTYPE_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // OnFormClose runs before Release, while the control fields are still bound.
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

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion After Events

        #endregion Item Event Handlers

        #region Button Event Handlers

        #region Before Event Handlers

        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        #endregion Before Event Handlers

        #region After Event Handlers

        /// <summary>
        /// Validates the header, then saves. The widget name and display label must be non-blank
        /// after trimming, and a query name must be selected with a non-empty description. That
        /// excludes the blank first entry that LoadQueryNameCombo adds.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            try
            {
                if (
                    ( dDTHeader.GetValue(DATACOLUMN_DTHEADER_WIDGETNAME, 0).ToString().Trim() == String.Empty
                     || dDTHeader.GetValue(DATACOLUMN_DTHEADER_DISPLAYLABEL, 0).ToString().Trim() == String.Empty ) 
                     || ccmbWQName.Selected == null
                       || ccmbWQName.Selected.Description == String.Empty
                    )
                {
                    SBO_Application.MessageBox("Widget Name, Display Label and Base query are required fields. Please make sure to complete them and try again.");
                    return false;
                }

                // NumberofColumns is filled from the type's PreferredSize when a type is chosen,
                // or from the stored PreferredSize in edit mode. It stays empty until one of those
                // happens.
                if (String.IsNullOrEmpty(dDTHeader.GetValue(DATACOLUMN_DTHEADER_NUMBEROFCOLUMNS, 0).ToString().Trim()))
                {
                    SBO_Application.MessageBox("Please select Number of Columns for this widget.");
                    return false;
                }

                // Add mode inserts a new row. Any other mode, OK or Update, updates the row keyed
                // by sWID.
                if (SaveWidget(SboForm.Mode == BoFormMode.fm_ADD_MODE))
                {
                    // Refreshes the parent's widget list before closing this form. Closing raises
                    // the form-close event, which releases this form's COM objects.
                    Father.LoadDashboardWidgets(sDBID);
                    SboForm.Close();
                    return true;
                }
                else
                    return false;
            }
            catch(Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
            }
        }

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

        #endregion After Event Handlers

        #endregion Button Event Handlers

        #region CheckBox Event Handlers

        #region Before Event Handlers

        public bool CHECKBOX_CHKRTUPD_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKRTUPD_PRESSED_EVENT_BEFORE");
            return true;
        }

        #endregion Before Event Handlers

        #region After Event Handlers

        public bool CHECKBOX_CHKRTUPD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKRTUPD_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion After Event Handlers

        #endregion CheckBox Event Handlers

        #region ComboBox Event Handlers

        #region Before Event Handlers

        #endregion Before Event Handlers

        #region After Event Handlers

        /// <summary>
        /// Reloads the query names for the chosen category's value, which is an OQCN CategoryId. If
        /// no item is selected, Selected is null and the exception is caught by the router.
        /// </summary>
        public bool COMBOBOX_CMBWQCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBWQCAT_COMBOSELECT_EVENT_AFTER");
            LoadQueryNameCombo(ccmbWQCat.Selected.Value.ToString(), ccmbWQName, itmcmbWQName);
            return true;
        }

        /// <summary>
        /// A type change reloads the description, the column count, the size list and the parameter
        /// rows from the type's metadata. Parameter values typed earlier are replaced by the type's
        /// defaults. Setting Active puts focus back on the type combo.
        /// </summary>
        public bool COMBOBOX_CMBWTYPE_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBWTYPE_COMBOSELECT_EVENT_AFTER");          
            LoadWidgetTypeDescColmunsQueryReqs(ccmbWType.Selected.Value.ToString());
            LoadAvailableSizesCombo(ccmbWType.Selected.Value.ToString());
            LoadWidgetTypeParams(ccmbWType.Selected.Value.ToString());
            ccmbWType.Active = true;
            return true;
        }

        #endregion After Event Handlers

        #endregion ComboBox Event Handlers

        #region Matrix Event Handlers

        #region Before Event Handlers

        #endregion Before Event Handlers

        #region After Event Handlers

        /// <summary>
        /// Opens the parameter editor for the clicked row. pVal.Row counts from 1 while data-table
        /// rows count from 0, so a click on matrix row 3 reads data-table row 2.
        /// </summary>
        public bool MATRIX_WPRAMSMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_WPRAMSMTX_LINK_PRESSED_EVENT_AFTER");

            String sname = String.Empty;
            String sdtype = String.Empty;
            String svalue = String.Empty;
            String sWType = String.Empty;
            int row = 0;

            try
            {
                row     = pVal.Row;
                sname     = dDTWParams.GetValue("Name", row - 1).ToString();
                sdtype    = dDTWParams.GetValue(DATACOLUMN_DTWPARAMS_DATATYPE, row - 1).ToString();
                svalue    = dDTWParams.GetValue("Value", row - 1).ToString();

                // The matrix placeholder is turned back into an empty string, so the editor
                // receives the real value.
                switch (svalue)
                {
                    case BLANK_TEXT_PARAM:
                        {
                            svalue = String.Empty;
                        }
                        break;
                }

                // The editor also receives the selected widget type code. If no type is selected,
                // this throws and the handler returns false after showing the error.
                sWType    = ccmbWType.Selected.Value.ToString();

                ZEDS_WidgetParam param = new ZEDS_WidgetParam();
                param.InitializeObject(m_ParentAddon, String.Empty);

                // Passes this form so the parameter editor can refer back to the row it was opened
                // from.
                param.PopulateControls(this, row, sname, svalue, sdtype, sWType);

                return true;
            }
            catch(Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        /// <summary>
        /// Opens the selected query through the application menus; see OpenQueryForm.
        /// </summary>
        public bool LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER");

            OpenQueryForm();

            return true;
        }

        #endregion After Event Handlers

        #endregion Matrix Event Handlers

        #endregion Event Handlers

        #region Internal Methods

        /// <summary>
        /// Logs the exception wrapped with the message, then shows the message and each nested
        /// exception's message in the status bar and a message box. For example, Message
        /// "GetWidgetMeta" with an outer "X" wrapping an inner "Y" produces "GetWidgetMeta: X; Y;
        /// ".
        /// </summary>
        private void HandleException(String Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder msg = new StringBuilder();
            msg.Append(Message);
            if (ex != null) msg.Append(": ");

            while (ex != null)
            {
                msg.Append(ex.Message);
                msg.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(msg.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(msg.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Doubles single quotes for use inside an SQL string literal, so O'Neil becomes O''Neil.
        /// Null comes back as null, and appending null to a StringBuilder or a string adds nothing.
        /// </summary>
        private static String EscapeSql(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Stores this form's UniqueID in the sgAddEditWidgetForm field of the shared ManageChild
        /// instance.
        /// </summary>
        private void SetAsModal()
        {
            ManageChild manager = ManageChild.GetInstance();
            manager.sgAddEditWidgetForm = SboForm.UniqueID;
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Fills the header from the stored widget row. Both the category and type combos are
        /// reloaded first, so the selections below find their values. The widget JSON is read with
        /// JavaScriptSerializer, and the type code comes from U_WidgetType.
        /// </summary>
        public void LoadWidgetHeader(String sWidgetCode)
        {
            log.Debug("LoadWidgetHeader");

            Recordset		rset  = null;
            StringBuilder   qry  = null;
            WidgetMeta      widget = null;

            try
            {
                LoadQueryCategoryCombo(ccmbWQCat, itmcmbWQCat);
                LoadWidgetTypesCombo();

                qry = new StringBuilder();
                qry.Append("SELECT \"Code\",\"Name\",\"U_WidgetType\",\"U_Name\",\"U_WidgetMeta\",\"U_DashboardID\" ");
                qry.Append("FROM \"@");
                qry.Append(UDT_DBWIDGETS);
                qry.Append("\" T1 ");
                qry.Append("WHERE \"Code\"='");
                qry.Append(EscapeSql(sWidgetCode));
                qry.Append("'");

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(qry.ToString());

                // MoveFirst places the recordset on the row matched by Code before its fields are
                // read.
                if (rset.Fields.Count > 0)
                {
                    rset.MoveFirst();

                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    widget = serializer.Deserialize<WidgetMeta>(rset.Fields.Item("U_WidgetMeta").Value.ToString());
					_widgetType = rset.Fields.Item("U_WidgetType").Value.ToString().Trim();

                    // Sizes stored on the widget take precedence over the type's list. Each size
                    // is added as both value and description, after a blank first entry when the
                    // combo is empty. For example, stored sizes [4, 12] give "", "4", "12", and
                    // the stored PreferredSize is then selected by value.
                    if (widget.AvailableSizes != null && widget.AvailableSizes.Count > 0)
                    {
                        if (ccmbWSizes.ValidValues.Count < 1)
                        {
                            ccmbWSizes.ValidValues.Add("", "");
                        }

                        foreach (int i in widget.AvailableSizes)
                        {
                            ccmbWSizes.ValidValues.Add(i.ToString(), i.ToString());
                        }
                    }
                    else
                    {
                        LoadAvailableSizesCombo(_widgetType);
                    }
                    ccmbWSizes.Select(widget.PreferredSize, BoSearchKey.psk_ByValue);

                    // Type holds the type's display name (WTypeDesc in AddUpdateHDRParams), while
                    // the combo values are type Codes, so the stored U_WidgetType code is used here.
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_WIDGETTYPE, 0, _widgetType);
                    ccmbWType.Select(_widgetType, BoSearchKey.psk_ByValue);

                    if (widget.BaseQueryName != String.Empty)
                    {
                        // The stored name is "Category/QueryName", as built in AddUpdateHDRParams.
                        // A query name containing '/' would be cut at the second segment. A value
                        // with no '/' makes baseQueryParts[1] throw.
                        String[] baseQueryParts = widget.BaseQueryName.Split('/');
                        // The stored category text is kept in the header row as it was saved,
                        // without the prefix.
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_QUERYCATEGORY, 0, baseQueryParts[0]);
                        // B1WEBAPI_PREFIX without its trailing underscore is "B1WebAPI". A
                        // category saved as exactly that name is matched as is; any other is
                        // prefixed again. For example, "Sales/Top Customers" selects the category
                        // described "B1WebAPI_Sales".
                        if (baseQueryParts[0] == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1))
                        {
                            // The combo values are OQCN CategoryId codes and the descriptions are
                            // category names, so the name is matched by description.
                            ccmbWQCat.Select(baseQueryParts[0], BoSearchKey.psk_ByDescription);
                        }
                        else
                        {
                            ccmbWQCat.Select(B1WEBAPI_PREFIX + baseQueryParts[0], BoSearchKey.psk_ByDescription);
                        }

                        // The name combo must be reloaded for the selected category before its
                        // query can be selected by description.
                        LoadQueryNameCombo(ccmbWQCat.Selected.Value, ccmbWQName, itmcmbWQName);
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_QUERYNAME, 0, baseQueryParts[1]);
                        ccmbWQName.Select(baseQueryParts[1], BoSearchKey.psk_ByDescription);
                    }

                    // Moves focus to the widget name field once the combos are set.
                    itmtxtWName.Click();

                    // The stored flag is mirrored as "Y"/"N" in the header row and also set on the
                    // checkbox directly.
                    if (widget.EventSubscriptionsEnabled == true)
                    {
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_RTUPDATES, 0, "Y");
                    }
                    else
                    {
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_RTUPDATES, 0, "N");
                    }

                    cchkRTUpd.Checked = widget.EventSubscriptionsEnabled;
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_NUMBEROFCOLUMNS, 0, widget.PreferredSize);
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_DISPLAYLABEL, 0, widget.DisplayName);
                    // The widget name comes from the U_Name column, not from the Name inside the
                    // JSON.
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_WIDGETNAME, 0, rset.Fields.Item("U_Name").Value.ToString().Trim());
                }
            }
            catch (Exception exc)
            {
                HandleException("Error populating Header", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
                qry    = null;
                widget = null;
            }
        }

        /// <summary>
        /// Fills the event matrix and ticks the widget's stored subscriptions. The query is a UNION
        /// ALL of five selects over the push-events table, one per tracked action: U Update, D
        /// Delete, C Cancel, L Close, A Add. So an object type tracking updates and deletes yields
        /// two rows, each starting with Sel 'N'.
        /// </summary>
        public void LoadWidgetEvents(String sWidgetCode)
        {
            log.Debug("LoadWidgetEvents");

            Recordset		rset  = null;
            String			Meta  = String.Empty;
            WidgetMeta      widget= null;
            bool            bNotFound = false;

            try
            {
                StringBuilder tsqlqry = new StringBuilder();
                tsqlqry.Append("Select \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_CODE + "\", \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_OBJECT + "\",'U' as \"" + DATACOLUMN_DTRTUPDATE_ACTION + "\",'Update' as \"" + DATACOLUMN_DTRTUPDATE_ACTIONDESC + "\",'N' as \"" + DATACOLUMN_DTRTUPDATE_SEL + "\" from \"@" + UDT_PUSHEVENTS + "\" ");
                tsqlqry.Append("Where \"U_TrackUpdates\" = 'Y' ");
                tsqlqry.Append("union all ");
                tsqlqry.Append("Select \"U_ObjectType\" as\"" + DATACOLUMN_DTRTUPDATE_CODE + "\", \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_OBJECT + "\",'D' as \"" + DATACOLUMN_DTRTUPDATE_ACTION + "\",'Delete' as \"" + DATACOLUMN_DTRTUPDATE_ACTIONDESC + "\",'N' as \"" + DATACOLUMN_DTRTUPDATE_SEL + "\" from \"@" + UDT_PUSHEVENTS + "\" ");
                tsqlqry.Append("Where \"U_TrackDeletes\" = 'Y' ");
                tsqlqry.Append("union all ");
                tsqlqry.Append("Select \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_CODE + "\", \"U_ObjectType\" as \""+ DATACOLUMN_DTRTUPDATE_OBJECT + "\", 'C' as \"" + DATACOLUMN_DTRTUPDATE_ACTION + "\",'Cancel' as \"" + DATACOLUMN_DTRTUPDATE_ACTIONDESC + "\",'N' as \"" + DATACOLUMN_DTRTUPDATE_SEL + "\" from \"@" + UDT_PUSHEVENTS + "\" ");
                tsqlqry.Append("Where \"U_TrackCancels\" = 'Y' ");
                tsqlqry.Append("union all ");
                tsqlqry.Append("Select \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_CODE + "\", \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_OBJECT + "\",'L' as \"" + DATACOLUMN_DTRTUPDATE_ACTION + "\",'Close' as \"" + DATACOLUMN_DTRTUPDATE_ACTIONDESC + "\",'N' as \"" + DATACOLUMN_DTRTUPDATE_SEL + "\" from \"@" + UDT_PUSHEVENTS + "\" ");
                tsqlqry.Append("Where \"U_TrackClosing\" = 'Y' ");
                tsqlqry.Append("union all ");
                tsqlqry.Append("Select \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_CODE + "\", \"U_ObjectType\" as \"" + DATACOLUMN_DTRTUPDATE_OBJECT + "\",'A' as \"" + DATACOLUMN_DTRTUPDATE_ACTION + "\",'Add' as \"" + DATACOLUMN_DTRTUPDATE_ACTIONDESC + "\",'N' as \"" + DATACOLUMN_DTRTUPDATE_SEL + "\" from \"@" + UDT_PUSHEVENTS + "\" ");
                tsqlqry.Append("Where \"U_TrackAdds\" = 'Y' ");
                // The Object column starts out holding the numeric object type. The loop below
                // replaces known codes with names, and any other code is shown as the number.
                dDTRTUpdate.ExecuteQuery(tsqlqry.ToString());
                SboForm.Freeze(true);
                // The matrix is loaded once here and again at the end, after names and selections
                // are set in the data table.
                mUpdateMtx.LoadFromDataSource();

                for (int i = dDTRTUpdate.Rows.Count - 1; i >= 0; i--)
                {
                    switch (dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_CODE, i).ToString().Trim())
                    {
                        //Please find below the object codes
                        //13-	Invoices
                        //14-	Sales Credit Note
                        //15-   Delivery
                        //16-   Sales Return
                        //17-	Orders
                        //18-	Purchase Invoice
                        //19-	Purchase Credit Note
                        //20 -	Goods Receipt Purchase Order
                        //21 -	Goods Returns
                        //22 -	Orders (Purchase)
                        //23 -	Sales Quotation
                        //59 -	Goods Receipt
                        //60 -	Goods Issue
                        //112 -	Draft
                        //163 -	Purchase Invoice Correction
                        //164 -	Reverse Purchase Invoice Correction
                        //165 -	Invoice Correction
                        //166 -	Reverse Invoice Correction
                        //203 -	Sales Down Payment
                        //204 -	Purchase Down Payment

                        case "13":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Invoices");
                            break;

                        case "14":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Sales Credit Note");
                            break;

                        case "15":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Sales Delivery Note");
                            break;

                        case "16":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Sales Return");
                            break;

                        case "17":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Sales Order");
                            break;

                        case "18":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Invoice");
                            break;

                        case "19":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Credit Note");
                            break;

                        case "20":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Delivery Note");
                            break;

                        case "21":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Return");
                            break;

                        case "22":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Order");
                            break;

                        case "23":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Sales Quotation");
                            break;

                        case "59":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Inventory Entry");
                            break;

                        case "60":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Inventory Exit");
                            break;

                        case "112":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Document Draft");
                            break;

                        case "163":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Invoice Correction");
                            break;

                        case "164":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Reverse Purchase Invoice Correction");
                            break;

                        case "165":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Invoice Correction");
                            break;

                        case "166":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Reverse Invoice Correction");
                            break;

                        case "203":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Down Payment");
                            break;

                        case "204":
                            dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_OBJECT, i, "Purchase Down Payment");
                            break;
                    }
                }

                // Each stored subscription ticks the rows whose code and action both match. For
                // example, ObjectType 17 with TransactionType "A" sets Sel 'Y' on the row with
                // Code "17" and Action "A".
                Meta = GetWidgetMeta(sWidgetCode);

                if (Meta.Trim().Length > 0)
                {
                    widget = new JavaScriptSerializer().Deserialize<WidgetMeta>(Meta);

                    if (widget.EventSubscriptions != null && widget.EventSubscriptions.Count > 0)
                    {
                        String sCode = String.Empty;
                        String sAction = String.Empty;

                        foreach (WidgetEventSubscription wes in widget.EventSubscriptions)
                        {
                            bool bfound = false;
                            sCode = wes.ObjectType.ToString();
                            sAction = wes.TransactionType;
                            
                            for (int i = dDTRTUpdate.Rows.Count - 1; i >= 0; i--)
                            {
                                if (sCode == dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_CODE, i).ToString().Trim()
                                    && sAction == dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_ACTION, i).ToString().Trim())
                                {
                                    dDTRTUpdate.SetValue(DATACOLUMN_DTRTUPDATE_SEL, i, "Y");
                                    bfound = true;
                                }
                            }

                            // A subscription with no matching row, such as an object type that no
                            // longer tracks that action, is remembered so the stored widget can be
                            // rewritten below.
                            if (!bfound)
                                bNotFound = true;
                        }
                    }
                }

                mUpdateMtx.LoadFromDataSource();

                // Rewrites the stored widget at load time. Subscriptions are rebuilt only from
                // ticked rows, so unmatched ones drop out of the meta. This relies on the header
                // and parameters having been loaded first, and it is not wrapped in SaveWidget's
                // transaction; any exception it rethrows is shown by the catch below.
                if (bNotFound)
                    AddUpdateHDRParams(SboForm.Mode == BoFormMode.fm_ADD_MODE);
            }
            catch (Exception exc)
            {
                HandleException("Error populating Widgets Param matrix", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                if (rset != null) Marshal.ReleaseComObject(rset);
                widget = null;
            }
        }

        /// <summary>
        /// Fills the parameter matrix from the stored widget JSON, after adding any parameters the
        /// widget type now defines but the stored JSON lacks. If the merged list is empty, the data
        /// table and matrix are left as they were.
        /// </summary>
        public void LoadWidgetParams(String sWidgetCode)
        {
            log.Debug("LoadWidgetParams");

            WidgetMeta      widget= null;
            String			Meta  = String.Empty;

            try
            {
                Meta = GetWidgetMeta(sWidgetCode);

                if (Meta.Trim().Length > 0)
                {
                    widget = new JavaScriptSerializer().Deserialize<WidgetMeta>(Meta);

                    AddMissingWidgetParams(widget);

                    if (widget.WidgetParams.Count > 0)
                    {
                        dDTWParams.Rows.Clear();
                        int i = 0;

                        foreach (WidgetParam param in widget.WidgetParams)
                        {
                            dDTWParams.Rows.Add(1);
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_NAME, i, param.Name);
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_LABEL, i, param.Label);

                            // An empty stored value is shown as the "-" placeholder; any other
                            // value is shown unchanged.
                            switch (param.Value)
                            {
                                case "":
                                        dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_VALUE, i, BLANK_TEXT_PARAM);
                                        break;
                                default:
                                        dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_VALUE, i, param.Value);
                                        break;
                            }
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_DATATYPE, i, param.DataType);

                            i++;
                        }

                        mWPramsMtx.LoadFromDataSource();
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException("Error populating Widgets Param matrix", exc);
            }
            finally
            {
                widget = null;
            }
        }

        // This function adds any new params that have been added on the Backend to the widget instance meta.
        private void AddMissingWidgetParams(WidgetMeta widgetMeta)
        {
            string typeMetaJSON = GetWidgetTypeMeta(_widgetType);

            WidgetType widgetType = new JavaScriptSerializer().Deserialize<WidgetType>(typeMetaJSON);

            var paramNames = widgetMeta.WidgetParams.Select(x => x.Name);

            foreach(var param in widgetType.Params)
            {
                if(!paramNames.Contains(param.Name))
                {
                    widgetMeta.WidgetParams.Add(new WidgetParam()
                    {
                        Choices = param.Choices.Select(x => new WidgetParamChoice() { Name = x.Name, Value = x.Value }).ToList(),
                        DataType = param.DataType,
                        DefaultValue = param.DefaultValue,
                        Label = param.Label,
                        Name = param.Name,
                        Value = param.DefaultValue
                    });
                }
            }
        }

        /// <summary>
        /// Replaces the parameter rows with the type's parameters and their defaults. The rows are
        /// cleared first, so an unknown type or an empty type meta, such as the blank combo entry,
        /// leaves an empty matrix.
        /// </summary>
        public void LoadWidgetTypeParams(String sWidgetType)
        {
            log.Debug("LoadWidgetTypeParams");

            WidgetType      widgetType = null;
            String			typeMeta   = String.Empty;

            try
            {
                SboForm.Freeze(true);
                typeMeta = GetWidgetTypeMeta(sWidgetType);
                dDTWParams.Rows.Clear();
                if (typeMeta.Length > 0)
                {
                    widgetType = new JavaScriptSerializer().Deserialize<WidgetType>(typeMeta);

                    if (widgetType.Params.Count > 0)
                    {
                        int i = 0;

                        foreach (WidgetParamMeta param in widgetType.Params)
                        {
                            dDTWParams.Rows.Add(1);
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_NAME, i, param.Name);
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_LABEL, i, param.Label);

                            switch (param.DefaultValue)
                            {
                                case "":
                                        dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_VALUE, i, BLANK_TEXT_PARAM);
                                        break;
                                default:
                                        dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_VALUE, i, param.DefaultValue);
                                        break;
                            }
                            dDTWParams.SetValue(DATACOLUMN_DTWPARAMS_DATATYPE, i, param.DataType);

                            i++;
                        }
                    }
                }
                // Reloaded even when no rows were added, so the matrix also shows the cleared
                // state.
                mWPramsMtx.LoadFromDataSource();
            }
            catch (Exception exc)
            {
                HandleException("Error populating Widgets Param matrix", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                widgetType = null;
            }
        }

        // Populate Query Category combobox
        private void LoadQueryCategoryCombo(ComboBox cCatCombo, Item iCatCombo)
        {
            log.Debug("Populating Query Category combobox.");
            
            Recordset		rset = null;

            try
            {
                iCatCombo.AffectsFormMode = true;
                for (int i = cCatCombo.ValidValues.Count - 1; i >= 0; i--)
                {
                    cCatCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                String query = "SELECT \"CategoryId\" AS \"Code\", \"CatName\" AS \"Name\" FROM OQCN WHERE \"CatName\" LIKE '%B1WebAPI%' ORDER BY \"CatName\"";

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query);

                if (rset.RecordCount > 0)
                {
                    cCatCombo.ValidValues.Add("", "");
                    rset.MoveFirst();
                    while (!rset.EoF)
                    {
                        cCatCombo.ValidValues.Add(rset.Fields.Item("Code").Value.ToString(), rset.Fields.Item("Name").Value.ToString());
                        rset.MoveNext();
                    }
                }

                if (cCatCombo.ValidValues.Count > 0)
                {
                    cCatCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadQueryCategoryCombo", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Populate Available Sizes combobox
        private void LoadAvailableSizesCombo(String sWidgetType)
        {
            log.Debug("Populating Available Sizes combobox.");
            
            String			typeMeta = String.Empty;
            WidgetType      widgetType = null;

            try
            {
                itmcmbWSizes.AffectsFormMode = true;
                for (int i = ccmbWSizes.ValidValues.Count - 1; i >= 1; i--)
                {
                    ccmbWSizes.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                // With no type code the list is just trimmed, and no type metadata is read.
                if (sWidgetType != String.Empty)
                {
                    typeMeta = GetWidgetTypeMeta(sWidgetType);

                    if (typeMeta.Trim().Length > 0)
                    {
                        if (ccmbWSizes.ValidValues.Count < 1)
                        {
                            ccmbWSizes.ValidValues.Add("", "");
                        }

                        widgetType = new JavaScriptSerializer().Deserialize<WidgetType>(typeMeta);

                        foreach (int i in widgetType.ValidSizes)
                        {
                            ccmbWSizes.ValidValues.Add(i.ToString(), i.ToString());
                        }
                    }
                }

                if (ccmbWSizes.ValidValues.Count > 0 && ccmbWSizes.Selected == null)
                {
                    ccmbWSizes.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadAvailableSizesCombo", exc);
            }
            finally
            {
                widgetType = null;
            }
        }

        // Populate Query Name combobox
        private void LoadQueryNameCombo(String sCatID, ComboBox cNameCombo, Item iNameCombo)
        {
            log.Debug("Populating Query Name combobox.");
            
            Recordset		rset = null;

            try
            {
                iNameCombo.AffectsFormMode = true;
                for (int i = cNameCombo.ValidValues.Count - 1; i >= 1; i--)
                {
                    cNameCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                if (sCatID != String.Empty)
                {
                    StringBuilder tsqlqry = new StringBuilder();
                    tsqlqry.Append("Select QT.\"IntrnalKey\" as \"Code\", ");
                    tsqlqry.Append("QT.\"QName\" as \"Name\" ");
                    tsqlqry.Append("From OUQR QT ");
                    tsqlqry.Append("Inner Join OQCN QC On QC.\"CategoryId\" = QT.\"QCategory\" ");
                    tsqlqry.Append("Where QC.\"CategoryId\"=' ");
                    tsqlqry.Append(EscapeSql(sCatID));
                    tsqlqry.Append("' ");
                    tsqlqry.Append("ORDER BY QT.\"QName\"");

                    rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    rset.DoQuery(tsqlqry.ToString());

                    if (rset.RecordCount > 0)
                    {
                        if (cNameCombo.ValidValues.Count < 1)
                        {
                            cNameCombo.ValidValues.Add("", "");
                        }

                        rset.MoveFirst();

                        while (!rset.EoF)
                        {
                            cNameCombo.ValidValues.Add(rset.Fields.Item("Code").Value.ToString(), rset.Fields.Item("Name").Value.ToString());
                            rset.MoveNext();
                        }
                    }
                }

                if (cNameCombo.ValidValues.Count > 0)
                {
                    cNameCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadQueryNameCombo", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Populate Widget Type combobox
        private void LoadWidgetTypesCombo()
        {
            log.Debug("Populating Widget Type combobox.");
            
            Recordset		rset = null;

            try
            {
                itmcmbWType.AffectsFormMode = true;
                for (int i = ccmbWType.ValidValues.Count - 1; i >= 0; i--)
                {
                    ccmbWType.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                StringBuilder tsqlqry = new StringBuilder();
                tsqlqry.Append("Select \"Code\", ");
                tsqlqry.Append("\"U_Name\" as \"Name\" ");
                tsqlqry.Append("From \"@");
                tsqlqry.Append(UDT_DBWIDGET_TYPES);
                tsqlqry.Append("\" ");
                tsqlqry.Append("ORDER BY \"U_Name\"");
                
                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(tsqlqry.ToString());

                if (rset.RecordCount > 0)
                {
                    ccmbWType.ValidValues.Add("", "");
                    rset.MoveFirst();
                    while (!rset.EoF)
                    {
                        ccmbWType.ValidValues.Add(rset.Fields.Item("Code").Value.ToString(), rset.Fields.Item("Name").Value.ToString());
                        rset.MoveNext();
                    }
                }

                if (ccmbWType.ValidValues.Count > 0)
                {
                    ccmbWType.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadWidgetTypeCombo", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Populate Widget Type description, Widget Columns selection and Query Requirements fields
        private void LoadWidgetTypeDescColmunsQueryReqs(String sWidgetType)
        {
            log.Debug("Populating Widget Type description field, Preferred Size combobox selection and Query Requirements field.");
            
            Recordset		rset     = null;
            String			typeMeta = String.Empty;

            try
            {
                typeMeta = GetWidgetTypeMeta(sWidgetType);

                if (typeMeta.Length > 0)
                {
                    WidgetType widgetType = new JavaScriptSerializer().Deserialize<WidgetType>(typeMeta);

                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_WIDGETTYPEDESC, 0, widgetType.Description);
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_NUMBEROFCOLUMNS, 0, widgetType.PreferredSize);
                    if (widgetType.QueryRequirements != null)
                    {
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_QUERYREQ, 0, widgetType.QueryRequirements);
                    }
                    else
                    {
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_QUERYREQ, 0, String.Empty);
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException("LoadWidgetTypeDescColmunsQueryReqs", exc);
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Create New / Update Widget
        private bool SaveWidget(bool isNew)
        {
            log.Debug("Save Widget");

            try
            {
                DataUtils.StartTransaction(SBO_Company);

                if (AddUpdateHDRParams(isNew))
                {
                    DataUtils.CommitTransaction(SBO_Company);
                    return true;
                }
                else
                {
                    DataUtils.CancelTransaction(SBO_Company);
                    return false;
                }
            }
            catch (Exception exc)
            {
                DataUtils.CancelTransaction(SBO_Company);
                HandleException("Error Saving Widget", exc);
                return false;
            }
        }

        // Add / Update Params
        private bool AddUpdateHDRParams(bool isNew)
        {
            log.Debug("AddUpdate Widget Header");
            
            Recordset		rset		= null;
            StringBuilder   query		= null;
            String          NextKey     = String.Empty;
            String          WName       = String.Empty;
            String          DLabel      = String.Empty;
            String          WTypeCode   = String.Empty;
            String          WTypeDesc   = String.Empty;
            String          Meta        = String.Empty;
            String          MetaNew     = String.Empty;
            String          typeMeta        = String.Empty;
            String          BaseQuery   = String.Empty;
            WidgetMeta      widgetMeta  = null;
            WidgetType      widgetType  = null;
            List<WidgetParam>      widgetParams = null;
            List<WidgetParamMeta>  paramMeta = null;
            WidgetParam     wparam         = null;
            List<WidgetEventSubscription>      subs         = null;
            WidgetEventSubscription            sub         = null;
            WidgetParamChoice widgetParamChoice = null;

            MemoryStream stream = null;
            DataContractJsonSerializer ser = null;
            StreamReader sr = null;

            try
            {
                WName       = dDTHeader.GetValue(DATACOLUMN_DTHEADER_WIDGETNAME, 0).ToString().Trim();
                DLabel      = dDTHeader.GetValue(DATACOLUMN_DTHEADER_DISPLAYLABEL, 0).ToString().Trim();
                // Selected is read without a null check. An exception here, as anywhere in this
                // method, is logged and rethrown to SaveWidget.
                WTypeCode   = ccmbWType.Selected.Value;
                WTypeDesc   = ccmbWType.Selected.Description;

                // Replace removes every occurrence of the prefix. For example, category
                // "B1WebAPI_Sales" with query "Top Customers" becomes "Sales/Top Customers", the
                // form that LoadWidgetHeader splits on '/'.
                BaseQuery = ccmbWQCat.Selected.Description.Replace(B1WEBAPI_PREFIX, String.Empty)
                    + "/"
                    + ccmbWQName.Selected.Description;

                if (_application == CUSTOMER_PORTAL_VALUE)
                {
                    // Both combo values are parsed as integers, the category id and the query key.
                    // If the query text lacks the CardCode marker, choosing No (button 2) cancels
                    // the save, while Yes logs the bypass and continues.
                    if (!QueryHasCardCodeParameter(int.Parse(ccmbWQCat.Selected.Value), int.Parse(ccmbWQName.Selected.Value)))
                    {
                        if (SBO_Application.MessageBox(MISSING_CARDCODE_FOR_CUSTOMER_PORTAL, 1, "Yes", "No", "") == 2)
                        {
                            return false;
                        }
                        log.Info(String.Format(USER_BYPASSED_CARDCODE_WARNING, SBO_Company.UserName, WName, ccmbWQName.Selected.Description));
                    }
                }
                
                // Re-reads the stored meta by sWID. With no matching row, BLANK_WIDGETMETA is used
                // instead.
                query = new StringBuilder();
                query.Append("Select \"U_WidgetMeta\" ");
                query.Append("From \"@"+ UDT_DBWIDGETS +"\" ");
                query.Append("Where \"Code\"='" + EscapeSql(sWID) + "'");

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query.ToString());

                if (rset.RecordCount > 0)
                {
                    Meta = rset.Fields.Item("U_WidgetMeta").Value.ToString();
                }
                else
                {
                    Meta = BLANK_WIDGETMETA;
                }

                widgetMeta     = new JavaScriptSerializer().Deserialize<WidgetMeta>(Meta);

                typeMeta = GetWidgetTypeMeta(WTypeCode);

                widgetType = new JavaScriptSerializer().Deserialize<WidgetType>(typeMeta);

                // The view name always follows the currently selected type.
                widgetMeta.ViewName = widgetType.ViewName;

                if (dDTWParams.Rows.Count > 0)
                {
                    // Both lists are sorted by name, so the saved parameters follow the type's
                    // parameter names in alphabetical order. For example, type parameters Title
                    // and Limit are saved as Limit, then Title. Form rows whose name is not among
                    // the type's parameters are not saved.
                    paramMeta = widgetType.Params.OrderBy(x => x.Name).ToList();
                    widgetParams = new List<WidgetParam>();
                    List<KeyValuePair<String,String>>        sLparams     = new List<KeyValuePair<string, string>>();
                    for (int i=0; i < dDTWParams.Rows.Count; i++)
                    {
                        string sPName = dDTWParams.GetValue(DATACOLUMN_DTWPARAMS_NAME, i).ToString().Trim();
                        string sPValue = dDTWParams.GetValue(DATACOLUMN_DTWPARAMS_VALUE, i).ToString().Trim();

                        sLparams.Add(new KeyValuePair<string, string>(sPName, sPValue));
                    }

                    // Sorted by name, the same way as paramMeta above.
                    sLparams = sLparams.OrderBy(x => x.Key).ToList();

                    int k = 0;
                    // Walks the type's parameters and looks up the form's row with the same name
                    // as index k. A type parameter with no row on the form is left out of the
                    // saved list.
                    foreach (WidgetParamMeta paramM in paramMeta)
                    {
                        k = sLparams.FindIndex(x => x.Key == paramM.Name);
                        if (k >= 0)
                        {
                            wparam = new WidgetParam();
                            wparam.Name = paramM.Name;
                            wparam.Label = paramM.Label;
                            wparam.DefaultValue = paramM.DefaultValue;

                            // Only Text parameters turn the "-" placeholder back into an empty
                            // value.
                            if(paramM.DataType == TYPE_TEXT && sLparams[k].Value == BLANK_TEXT_PARAM) {
                                wparam.Value = string.Empty;
                            } else {
                                wparam.Value = sLparams[k].Value;
                            }
                            wparam.DataType = paramM.DataType;
                            // Choices are copied from the type metadata, not from the form, so the
                            // type's current choices are saved.
                            wparam.Choices = new List<WidgetParamChoice>();
                            
                            foreach(WidgetParamChoicesMeta wpc in paramM.Choices)
                            {
                                widgetParamChoice      = new WidgetParamChoice();
                                widgetParamChoice.Name = wpc.Name;
                                widgetParamChoice.Value = wpc.Value;

                                wparam.Choices.Add(widgetParamChoice);
                            }

                            widgetParams.Add(wparam);
                        }
                        k++;
                    }
                    widgetMeta.WidgetParams = widgetParams;
                }
                else if (widgetMeta.WidgetParams.Count > 0)
                {
                    // With no parameter rows on the form, previously stored parameters are
                    // removed.
                    widgetMeta.WidgetParams.Clear();
                }

                // Copies the matrix cells, including the Sel checkboxes, into the data table.
                // Without this, ticks changed in the matrix would not be seen by the loop below.
                mUpdateMtx.FlushToDataSource();

                // When event rows exist, the stored subscriptions are replaced by the ticked rows,
                // with the code parsed as an integer. With no rows, the stored subscriptions are
                // left as they are.
                if (dDTRTUpdate.Rows.Count > 0)
                {
                    if (widgetMeta.EventSubscriptions == null)
                    {
                        widgetMeta.EventSubscriptions = new List<WidgetEventSubscription>();
                    }

                    subs = widgetMeta.EventSubscriptions;
                    subs.Clear();
                    
                    for (int i = 0; i <= dDTRTUpdate.Rows.Count - 1; i++)
                    {
                        switch (dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_SEL, i).ToString().Trim())
                        {
                            case "Y":
                                sub = new WidgetEventSubscription();
                                sub.ObjectType = int.Parse(dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_CODE, i).ToString().Trim());
                                sub.TransactionType = dDTRTUpdate.GetValue(DATACOLUMN_DTRTUPDATE_ACTION, i).ToString().Trim();
                                subs.Add(sub);
                                break;
                        }
                    }
                }

                widgetMeta.BaseQueryName = BaseQuery;
                widgetMeta.Name          = WName;
                widgetMeta.DisplayName   = DLabel;
                // Type receives the type's display name, while U_WidgetType below receives its
                // code.
                widgetMeta.Type          = WTypeDesc;
                widgetMeta.EventSubscriptionsEnabled = cchkRTUpd.Checked;

                // Sizes are copied from the type only when the widget stores none, so a widget
                // that already has sizes keeps them even if its type changes.
                if (widgetType != null && (widgetMeta.AvailableSizes == null || widgetMeta.AvailableSizes.Count <= 0))
                {
                    widgetMeta.AvailableSizes = widgetType.ValidSizes;
                }

                // The selected size value is used even when it is the blank first entry. The
                // type's preferred size is used only when nothing is selected.
                if (ccmbWSizes.Selected != null)
                {
                    widgetMeta.PreferredSize = ccmbWSizes.Selected.Value;
                }
                else if (widgetType != null)
                {
                    widgetMeta.PreferredSize = widgetType.PreferredSize.ToString().Trim();
                }

                // A new widget takes the next key for the table, used for the row's Code and Name
                // and as the JSON ID.
                if (isNew)
                {
                    NextKey = SequenceHelper.GetNextKey(UDT_DBWIDGETS).ToString();
                    widgetMeta.ID = NextKey;
                }

                stream = new MemoryStream();
                ser = new DataContractJsonSerializer(typeof(WidgetMeta));
                ser.WriteObject(stream, widgetMeta);

                stream.Position = 0;
                sr = new StreamReader(stream);
                MetaNew = sr.ReadToEnd();
                // DataContractJsonSerializer writes '/' as "\/". Replacing it stores "Sales/Top
                // Customers" rather than "Sales\/Top Customers", keeping the slash literal in the
                // stored JSON.
                MetaNew = MetaNew.Replace(@"\/", "/");

                query = new StringBuilder();
                if (isNew)
                {
                    query.Append("INSERT INTO \"@" + UDT_DBWIDGETS + "\" (\"Code\",\"Name\",\"U_WidgetType\",\"U_Name\",\"U_WidgetMeta\",\"U_DashboardID\") ");
                    query.Append("VALUES ('" + NextKey+ "','" + NextKey + "','" + EscapeSql(WTypeCode) + "','" + WName.ReplaceSingleQuotesForQuery() + "','" + MetaNew.ReplaceSingleQuotesForQuery() + "','" + EscapeSql(sDBID) + "')");
                }
                else
                {
                    query.Append("UPDATE \"@" + UDT_DBWIDGETS + "\"");
                    query.Append("SET \"U_WidgetType\" = '" + EscapeSql(WTypeCode) + "',\"U_Name\" = '" + WName.ReplaceSingleQuotesForQuery() + "',\"U_WidgetMeta\" = (N'" + MetaNew.ReplaceSingleQuotesForQuery() + "'),\"U_DashboardID\" ='" + EscapeSql(sDBID) + "' ");
                    query.Append("WHERE \"Code\"='" + EscapeSql(sWID) + "'");
                }
                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query.ToString());

                return true;
            }
            catch (Exception exc)
            {
                log.Error("AddUpdateHDRParams", exc);
                // Rethrown after logging so SaveWidget can roll back and report the error.
                throw;
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
                widgetMeta = null;
                
                stream = null;
                ser = null;
                sr = null;
                widgetType = null;
                widgetParams = null;
                paramMeta = null;
                wparam = null;
                widgetParamChoice = null;
            }
        }

        /// <summary>
        /// Looks up the query's SQL text with a resource query formatted with the category id and
        /// query key. It returns true only when the text contains "[%CardCode]", and false when no
        /// row comes back. Errors are logged and rethrown.
        /// </summary>
        private bool QueryHasCardCodeParameter(int categoryId, int queryKey)
        {
            try
            {
                using (RecordSetReader rsetReader = new RecordSetReader(SBO_Company))
                {
                    string sql = QueryHelper.GetGenericResourceQuery("Get_QueryString_By_Category_Query_Id");

                    Recordset rsetQueryString = rsetReader.GetRecordSet(
                        string.Format(sql, 
                            categoryId, 
                            queryKey
                        )
                    );

                    if (!rsetQueryString.EoF)
                    {
                        if (rsetQueryString.Fields.Item("QString").Value.ToString().Contains("[%CardCode]"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Error("Error running Get_QueryString_By_Category_Query_Id query", ex);
                throw;
            }
            
        }

        // Get Widget meta
        public String GetWidgetMeta(String sWidgetCode)
        {
            log.Debug("Getting Widget meta.");
            
            Recordset		rset = null;
            StringBuilder   query = null;
            String          Meta = String.Empty;

            try
            {
                query = new StringBuilder();
                query.Append("SELECT \"U_WidgetMeta\" ");
                query.Append("FROM \"@" + UDT_DBWIDGETS + "\" T1 ");
                query.Append("WHERE \"Code\"='" + EscapeSql(sWidgetCode) + "'");

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query.ToString());

                if (rset.RecordCount > 0)
                {
                    Meta = rset.Fields.Item("U_WidgetMeta").Value.ToString();
                }

                return Meta;
            }
            catch (Exception exc)
            {
                HandleException("GetWidgetMeta", exc);
                return String.Empty;
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Get Widget Type meta
        public String GetWidgetTypeMeta(String sWidgetType)
        {
            log.Debug("Getting Widget Type meta.");
            
            Recordset		rset    = null;
            StringBuilder   query   = null;
            String          Meta    = String.Empty;

            try
            {
                query = new StringBuilder();
                query.Append("Select \"U_WidgetTypeMeta\" ");
                query.Append("From \"@"+ UDT_DBWIDGET_TYPES +"\" ");
                query.Append("Where \"Code\"='" + EscapeSql(sWidgetType) + "'");

                rset = (Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rset.DoQuery(query.ToString());

                if (rset.RecordCount > 0)
                {
                    Meta = rset.Fields.Item("U_WidgetTypeMeta").Value.ToString();
                }

                return Meta;
            }
            catch (Exception exc)
            {
                HandleException("GetWidgetTypeMeta", exc);
                return String.Empty;
            }
            finally
            {
                if (rset != null) Marshal.ReleaseComObject(rset);
            }
        }

        // Open Query form by clicking on the linked button in the Query Name combobox description
        private void OpenQueryForm()
        {
            log.Debug("OpenQueryForm");
            
            XmlDocument			menuDoc = null;
            XmlNode				queryMenu = null;

            try
            {
                String queryName = ccmbWQName.Selected.Description.ToString();

                String menuxml;

                menuxml = SBO_Application.Menus.GetAsXML();
                menuDoc = new XmlDocument();
                menuDoc.LoadXml(menuxml);
                queryMenu = menuDoc.SelectSingleNode("//Menu[@String='" + queryName + "']");

                if (queryMenu != null)
                {
                    String menuId = queryMenu.Attributes.GetNamedItem("UniqueID").InnerText;
                    SBO_Application.ActivateMenuItem(menuId);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
            finally
            {
                menuDoc = null;
                queryMenu = null;
            }
        }

        #endregion Internal Methods
    }
}
