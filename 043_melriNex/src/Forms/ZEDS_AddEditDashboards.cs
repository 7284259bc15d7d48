using System;
using System.Text;
using System.Xml;
using System.Linq;
using melriNex.Objects;
using melriNex.Utils;
using melriNex;
using melriNex.Helpers;
using welnoTra.BLL.Objects;
using System.Net;
using System.IO;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Collections.Generic;
using B1ServerEnabler.Utils;

namespace melriNex.Forms
{
    /// <summary>
    /// Members such as SboForm, SBO_Application, SBO_Company, m_ParentAddon, FormXMLFile and
    /// base.InitializeObject are not declared in this class, so they come from
    /// melreTro.v33ParentSboForm. SBO_Application drives the user interface, and SBO_Company
    /// creates the recordsets and runs the transactions.
    /// </summary>
    public class ZEDS_AddEditDashboards : melreTro.v33ParentSboForm
    {
        #region Form Variable Definitions

        /// <summary>
        /// One logger for the class, named after the declaring type found through reflection, so
        /// every instance logs under the same name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used both as the identifier of the form and, in InitializeObject, as the name of the
        /// form layout file that the base class loads.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddEditDashboards";

        /// <summary>
        /// Id of the header data table. PopulateControls adds exactly one row to it, and every
        /// header read and write in this class uses row 0.
        /// </summary>
        const string DATATABLE_DTHEADER = "DTHeader";

        /// <summary>
        /// Column ids of the header table. AllowDF and Active hold "Y" or "N". DStartDate and
        /// DEndDate receive yyyyMMdd text when an existing dashboard is loaded. FDisplayName is
        /// saved as U_FilterParamLabel and FParamName as U_FilterParamName, while FCQCat and
        /// FCQuery hold the filter's query category and query.
        /// </summary>
        const string DATACOLUMN_DTHEADER_DISPLAYNAME = "DisplayName";
        const string DATACOLUMN_DTHEADER_DSTARTDATE = "DStartDate";
        const string DATACOLUMN_DTHEADER_DENDDATE = "DEndDate";
        const string DATACOLUMN_DTHEADER_FDISPLAYNAME = "FDisplayName";
        const string DATACOLUMN_DTHEADER_FPARAMNAME = "FParamName";
        const string DATACOLUMN_DTHEADER_FCHOICEQUERYCAT = "FCQCat";
        const string DATACOLUMN_DTHEADER_FCHOICEQUERY = "FCQuery";
        const string DATACOLUMN_DTHEADER_ALLOWDF = "AllowDF";
        const string DATACOLUMN_DTHEADER_ACTIVE = "Active";

        /// <summary>
        /// Id of the roles data table, which has one row per role of the current portal
        /// application.
        /// </summary>
        const string DATATABLE_DTROLES = "DTRoles";

        const string DATACOLUMN_DTROLES_CODE = "Code";
        const string DATACOLUMN_DTROLES_ROLE = "Role";
        /// <summary>
        /// Sel holds the current checkbox state of a role, "Y" or "N". OrgSel holds the state as
        /// last loaded or saved. AddUpdateRoles compares the two, so only roles whose state changed
        /// produce an INSERT or DELETE.
        /// </summary>
        const string DATACOLUMN_DTROLES_SEL = "Sel";
        const string DATACOLUMN_DTROLES_ORGSEL = "OrgSel";

        /// <summary>
        /// Id of the widget data table. LoadDashboardWidgets replaces its rows, and the widget
        /// matrix shows them in the same order, so matrix row n maps to data table row n - 1.
        /// </summary>
        const string DATATABLE_DTWIDGET = "DTWidget";

        const string DATACOLUMN_DTWIDGET_CODE = "Code";
        const string DATACOLUMN_DTWIDGET_NAME = "Name";
        const string DATACOLUMN_DTWIDGET_TYPE = "Type";
        const string DATACOLUMN_DTWIDGET_DASHBOARDID = "DashboardID";

        /// <summary>
        /// Matrix of the dashboard's widgets. A link press on a row opens that widget for editing,
        /// and the delete button removes the selected row.
        /// </summary>
        const string MATRIX_WIDGETMTX = "WidgetMtx";

        const string MATRIXCOLUMN_WIDGETMTX_BLANK = "V_-1";
        const string MATRIXCOLUMN_WIDGETMTX_CODE = "Code";
        const string MATRIXCOLUMN_WIDGETMTX_NAME = "Name";
        const string MATRIXCOLUMN_WIDGETMTX_LABEL = "Label";
        const string MATRIXCOLUMN_WIDGETMTX_TYPE = "Type";

        /// <summary>
        /// Matrix of roles with a Sel checkbox column. Edits made in it reach dDTRoles only after
        /// FlushToDataSource.
        /// </summary>
        const string MATRIX_ROLESMTX = "RolesMtx";

        const string MATRIXCOLUMN_ROLESMTX_BLANK = "V_-1";
        const string MATRIXCOLUMN_ROLESMTX_CODE = "Code";
        const string MATRIXCOLUMN_ROLESMTX_ROLE = "Role";
        const string MATRIXCOLUMN_ROLESMTX_SEL = "Sel";

        // Buttons
        const string BUTTON_1 = "1";
        /// <summary>
        /// Item ids "1" and "2" act here as the OK button, which validates and saves, and the
        /// Cancel button, whose handlers only log and return true.
        /// </summary>
        const string BUTTON_2 = "2";
        /// <summary>
        /// The add and delete widget buttons. PopulateControls gives them the plus.png and
        /// minus.png images from the Resources folder next to the add-on assembly.
        /// </summary>
        const string BUTTON_ADDCBTN = "AddCBtn";
        const string BUTTON_DELCBTN = "DelCBtn";

        //StaticText
        const string STATICTEXT_LBLDBNAME = "lblDBName";
        const string STATICTEXT_LBLSDATE = "lblSDate";
        const string STATICTEXT_LBLEDATE = "lblEDate";
        const string STATICTEXT_LBLROLES = "lblRoles";
        const string STATICTEXT_LBLFILTERS = "lblFilters";
        const string STATICTEXT_LBLFNAME = "lblFName";
        const string STATICTEXT_LBLFCHOICE = "lblFChoice";
        const string STATICTEXT_LBLPARAM = "lblParam";
        const string STATICTEXT_LBLWMTX = "lblWMtx";

        //EditText
        const string EDITTEXT_TXTDBDNAME = "txtDbdName";
        const string EDITTEXT_TXTSDATE = "txtSDate";
        const string EDITTEXT_TXTEDATE = "txtEDate";
        const string EDITTEXT_TXTFNAME = "txtFName";
        const string EDITTEXT_TXTPNAME = "txtPName";

        //Combobox
        const string COMBOBOX_CMBQCHOICE = "cmbCQry";
        const string COMBOBOX_CMBCQCAT = "cmbCQCat";

        //Checkbox
        const string CHECKBOX_CHKALLOWDF = "chkAllowDF";
        const string CHECKBOX_CHKACTIVE = "chkActive";

        //LinkedButton
        const string LINKEDBUTTON_LKBQRY = "lkbQry";

        //Portals
        const string EMPLOYEE_PORTAL_VALUE = "ZQP";
        /// <summary>
        /// _application is shown with the employee description only when it equals
        /// EMPLOYEE_PORTAL_VALUE. Any other value gets the customer description and, in
        /// ResetPortalConfig, the customer portal configuration. The CardCode check in AddUpdateHDR
        /// runs only for an exact CUSTOMER_PORTAL_VALUE.
        /// </summary>
        const string EMPLOYEE_PORTAL_DESCRIPTION = "Employee Portal";
        const string CUSTOMER_PORTAL_VALUE = "ZPORC";
        const string CUSTOMER_PORTAL_DESCRIPTION = "Customer Portal";
        /// <summary>
        /// Shown by AddUpdateHDR with Yes and No buttons when the text of a customer portal filter
        /// query lacks the [%CardCode] marker. No cancels the save; Yes continues and logs
        /// USER_BYPASSED_CARDCODE_WARNING.
        /// </summary>
        const string MISSING_CARDCODE_FOR_CUSTOMER_PORTAL = "You do not have a CardCode parameter in your query.\nThis could expose unwanted data to the user.\nDo you wish to continue without the CardCode parameter?";
        /// <summary>
        /// Format arguments, in order: the company user name, the dashboard display name and the
        /// description of the chosen query.
        /// </summary>
        const string USER_BYPASSED_CARDCODE_WARNING = "User: {0} bypassed CardCode warning message for dashboard: {1} Query: {2}";

        /// <summary>
        /// Header table: its single row holds the fields that AddUpdateHDR writes to the dashboard
        /// table.
        /// </summary>
        private DataTable dDTHeader;

        /// <summary>
        /// Roles table. LoadDashboardRoles appends its rows, and AddUpdateRoles compares them row
        /// by row.
        /// </summary>
        private DataTable dDTRoles;

        /// <summary>
        /// Widget table, filled by query on load and again after each deletion.
        /// </summary>
        private DataTable dDTWidget;

        //EditWidgetmatrix
        private Item itmWidgetMtx;
        /// <summary>
        /// Each control is held twice. The Item is used for Enabled, Click and AffectsFormMode, and
        /// its Specific object, cast to the control type, is used for values and selection.
        /// LoadScreen sets both and Release frees both.
        /// </summary>
        private Matrix mWidgetMtx;
        
        //EditRolesmatrix
        private Item itmRolesMtx;
        private Matrix mRolesMtx;

        //Buttons
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;
        private Item itmAddCBtn;
        private Button bAddCBtn;
        private Item itmDelCBtn;
        private Button bDelCBtn;

        //Statictexts 
        private Item itmlblDBName;
        private StaticText slblDBName;
        private Item itmlblSDate;
        private StaticText slblSDate;
        private Item itmlblEDate;
        private StaticText slblEDate;
        private Item itmlblRoles;
        private StaticText slblRoles;
        private Item itmlblFilters;
        private StaticText slblFilters;
        private Item itmlblFName;
        private StaticText slblFName;
        private Item itmlblFChoice;
        private StaticText slblFChoice;
        private Item itmlblParam;
        private StaticText slblParam;
        private Item itmlblWMtx;
        private StaticText slblWMtx;

        //EditText
        private Item itmtxtDbdName;
        private EditText etxtDbdName;
        private Item itmtxtSDate;
        private EditText etxtSDate;
        private Item itmtxtEDate;
        private EditText etxtEDate;
        private Item itmtxtFName;
        private EditText etxtFName;
        private Item itmcmbCQry;
        private ComboBox ecmbCQry;
        private Item itmtxtPName;
        private EditText etxtPName;

        //Combobox
        private Item itmcmbCQCat;
        private SAPbouiCOM.ComboBox ccmbCQCat;

        //Checkbox
        private Item itmchkAllowDF;
        private SAPbouiCOM.CheckBox cchkAllowDF;
        private Item itmchkActive;
        private SAPbouiCOM.CheckBox cchkActive;

        //LinkedButton
        private Item itmLkbQry;
        private LinkedButton lLkbQry;

        /// <summary>
        /// Parent manage-dashboards form, set by the public PopulateControls. Successful saves call
        /// its LoadDashboards and closing calls its ReloadDashboardsOnPortal, so it must be set
        /// before either happens.
        /// </summary>
        private ZEDS_ManageDashboards Father;

        //string 
        private string sDBID = string.Empty;
        private string sBaseURLFromEPConfig = string.Empty;
        /// <summary>
        /// Portal application code passed in by the parent. It replaces the application placeholder
        /// in both role queries and is saved as U_Application.
        /// </summary>
        private string _application = string.Empty;
        /// <summary>
        /// LoadDashboardHeader treats a stored default start date whose year, as text, equals this
        /// value as no default range.
        /// </summary>
        private const string NULL_DATE_YEAR = "1900";
        /// <summary>
        /// Prefix of category descriptions in the query category combo. It is removed when the
        /// filter is saved as "category/query" and added back when an existing filter is selected
        /// again; for example, a category described as B1WebAPI_Sales with query Open Orders is
        /// saved as Sales/Open Orders.
        /// </summary>
        private const string B1WEBAPI_PREFIX = "B1WebAPI_";
        /// <summary>
        /// Title patterns whose {0} is the portal description, giving for example Edit Employee
        /// Portal Dashboard.
        /// </summary>
        private const string ADD_DASHBOARD_TITLE = "Add {0} Dashboard";
        private const string EDIT_DASHBOARD_TITLE = "Edit {0} Dashboard";

        #endregion

        #region Constructors and destructors

        public ZEDS_AddEditDashboards()
        {
        }
        #endregion

        #region Form Controll and Object Handling
        /// <summary>
        /// Must run before the public PopulateControls. It sets FormXMLFile before calling the base
        /// initializer so the base loads this form's layout. It then registers the instance in
        /// ParentAddOn.SBOForms under "&lt;form unique id&gt;;&lt;namespace root&gt;" and binds the
        /// controls through LoadScreen.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_AddEditDashboards Form.");

            this.FormXMLFile = ZEDS_AddEditDashboards.FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.None, FormUID);

            string ns = GetType().Namespace;
            // Removes the first ".Forms" from the namespace, so melriNex.Forms becomes melriNex.
            // If the namespace had no ".Forms", IndexOf would return -1 and Remove would throw, so
            // the class must stay in such a namespace.
            ns = ns.Remove(ns.IndexOf(".Forms"), ".Forms".Length);

            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }

        /// <summary>
        /// Loads the screen items.
        /// </summary>
        private void LoadScreen()
        {
            // Looks up each data table and item by its id and keeps the COM object, plus the cast
            // control for items, in a field so handlers avoid repeated lookups. Every field set
            // here must also be freed in Release.
            log.Debug("Loading ZEDS_AddEditDashboards screen items.");
            dDTHeader = SboForm.DataSources.DataTables.Item(DATATABLE_DTHEADER);
            dDTRoles = SboForm.DataSources.DataTables.Item(DATATABLE_DTROLES); 
            dDTWidget = SboForm.DataSources.DataTables.Item(DATATABLE_DTWIDGET);
            
            itmWidgetMtx = SboForm.Items.Item(MATRIX_WIDGETMTX);
            mWidgetMtx = (SAPbouiCOM.Matrix)itmWidgetMtx.Specific;

            itmRolesMtx = SboForm.Items.Item(MATRIX_ROLESMTX);
            mRolesMtx = (SAPbouiCOM.Matrix)itmRolesMtx.Specific;

            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (SAPbouiCOM.Button)itm1.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (SAPbouiCOM.Button)itm2.Specific;
            itmAddCBtn = SboForm.Items.Item(BUTTON_ADDCBTN);
            bAddCBtn = (SAPbouiCOM.Button)itmAddCBtn.Specific;
            itmDelCBtn = SboForm.Items.Item(BUTTON_DELCBTN);
            bDelCBtn = (SAPbouiCOM.Button)itmDelCBtn.Specific;

            itmlblDBName = SboForm.Items.Item(STATICTEXT_LBLDBNAME);
            slblDBName = (SAPbouiCOM.StaticText)itmlblDBName.Specific;
            itmlblSDate = SboForm.Items.Item(STATICTEXT_LBLSDATE);
            slblSDate = (SAPbouiCOM.StaticText)itmlblSDate.Specific;
            itmlblEDate = SboForm.Items.Item(STATICTEXT_LBLEDATE);
            slblEDate = (SAPbouiCOM.StaticText)itmlblEDate.Specific;
            itmlblRoles = SboForm.Items.Item(STATICTEXT_LBLROLES);
            slblRoles = (SAPbouiCOM.StaticText)itmlblRoles.Specific;
            itmlblFilters = SboForm.Items.Item(STATICTEXT_LBLFILTERS);
            slblFilters = (SAPbouiCOM.StaticText)itmlblFilters.Specific;
            itmlblFName = SboForm.Items.Item(STATICTEXT_LBLFNAME);
            slblFName = (SAPbouiCOM.StaticText)itmlblFName.Specific;
            itmlblFChoice = SboForm.Items.Item(STATICTEXT_LBLFCHOICE);
            slblFChoice = (SAPbouiCOM.StaticText)itmlblFChoice.Specific;
            itmlblParam = SboForm.Items.Item(STATICTEXT_LBLPARAM);
            slblParam = (SAPbouiCOM.StaticText)itmlblParam.Specific;
            itmlblWMtx = SboForm.Items.Item(STATICTEXT_LBLWMTX);
            slblWMtx = (SAPbouiCOM.StaticText)itmlblWMtx.Specific;

            itmtxtDbdName = SboForm.Items.Item(EDITTEXT_TXTDBDNAME);
            etxtDbdName = (SAPbouiCOM.EditText)itmtxtDbdName.Specific;
            itmtxtSDate = SboForm.Items.Item(EDITTEXT_TXTSDATE);
            etxtSDate = (SAPbouiCOM.EditText)itmtxtSDate.Specific;
            itmtxtEDate = SboForm.Items.Item(EDITTEXT_TXTEDATE);
            etxtEDate = (SAPbouiCOM.EditText)itmtxtEDate.Specific;
            itmtxtFName = SboForm.Items.Item(EDITTEXT_TXTFNAME);
            etxtFName = (SAPbouiCOM.EditText)itmtxtFName.Specific;
            itmcmbCQry = SboForm.Items.Item(COMBOBOX_CMBQCHOICE);
            ecmbCQry = (SAPbouiCOM.ComboBox)itmcmbCQry.Specific;
            itmtxtPName = SboForm.Items.Item(EDITTEXT_TXTPNAME);
            etxtPName = (SAPbouiCOM.EditText)itmtxtPName.Specific;
            itmcmbCQCat = SboForm.Items.Item(COMBOBOX_CMBCQCAT);
            ccmbCQCat = (SAPbouiCOM.ComboBox)itmcmbCQCat.Specific;
            itmchkAllowDF = SboForm.Items.Item(CHECKBOX_CHKALLOWDF);
            cchkAllowDF = (SAPbouiCOM.CheckBox)itmchkAllowDF.Specific;
            itmchkActive = SboForm.Items.Item(CHECKBOX_CHKACTIVE);
            cchkActive = (SAPbouiCOM.CheckBox)itmchkActive.Specific;
            itmLkbQry = SboForm.Items.Item(LINKEDBUTTON_LKBQRY);
            lLkbQry = (SAPbouiCOM.LinkedButton)itmLkbQry.Specific;

            // Calls the parameterless overload. The dashboard data is loaded later, through the
            // public overload that takes the parent form.
            PopulateControls(); 
        }

        /// <summary>
        /// Release items.
        /// </summary>
        private void Release()
        {
            // Releases the COM wrapper of each field bound in LoadScreen and sets the field to
            // null, so a second call does nothing. It runs in the form-close branch after
            // OnFormClose; any handler that used these fields later would find them null.
            log.Debug("Release ZEDS_AddEditDashboards screen items.");
            if (dDTHeader != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHeader);
                dDTHeader = null;
            }

            if (dDTRoles != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTRoles);
                dDTRoles = null;
            }

            if (dDTWidget != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTWidget);
                dDTWidget = null;
            }

            if (itmWidgetMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWidgetMtx);
                itmWidgetMtx = null;
            }

            if (mWidgetMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mWidgetMtx);
                mWidgetMtx = null;
            }

            if (itmRolesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRolesMtx);
                itmRolesMtx = null;
            }

            if (mRolesMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mRolesMtx);
                mRolesMtx = null;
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

            if (itmAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAddCBtn);
                itmAddCBtn = null;
            }

            if (bAddCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bAddCBtn);
                bAddCBtn = null;
            }

            if (itmDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDelCBtn);
                itmDelCBtn = null;
            }

            if (bDelCBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bDelCBtn);
                bDelCBtn = null;
            }

            if (itmlblDBName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblDBName);
                itmlblDBName = null;
            }

            if (slblDBName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblDBName);
                slblDBName = null;
            }

            if (itmlblSDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblSDate);
                itmlblSDate = null;
            }

            if (slblSDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblSDate);
                slblSDate = null;
            }

            if (itmlblEDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblEDate);
                itmlblEDate = null;
            }

            if (slblEDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblEDate);
                slblEDate = null;
            }

            if (itmlblRoles != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblRoles);
                itmlblRoles = null;
            }

            if (slblRoles != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblRoles);
                slblRoles = null;
            }

            if (itmlblFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblFilters);
                itmlblFilters = null;
            }

            if (slblFilters != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblFilters);
                slblFilters = null;
            }

            if (itmlblFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblFName);
                itmlblFName = null;
            }

            if (slblFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblFName);
                slblFName = null;
            }

            if (itmlblFChoice != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblFChoice);
                itmlblFChoice = null;
            }

            if (slblFChoice != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblFChoice);
                slblFChoice = null;
            }

            if (itmlblParam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblParam);
                itmlblParam = null;
            }

            if (slblParam != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblParam);
                slblParam = null;
            }

            if (itmlblWMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblWMtx);
                itmlblWMtx = null;
            }

            if (slblWMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblWMtx);
                slblWMtx = null;
            }

            if (itmtxtDbdName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtDbdName);
                itmtxtDbdName = null;
            }

            if (etxtDbdName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtDbdName);
                etxtDbdName = null;
            }

            if (itmtxtSDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtSDate);
                itmtxtSDate = null;
            }

            if (etxtSDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtSDate);
                etxtSDate = null;
            }

            if (itmtxtEDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtEDate);
                itmtxtEDate = null;
            }

            if (etxtEDate != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtEDate);
                etxtEDate = null;
            }

            if (itmtxtFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtFName);
                itmtxtFName = null;
            }

            if (etxtFName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtFName);
                etxtFName = null;
            }

            if (itmcmbCQry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbCQry);
                itmcmbCQry = null;
            }

            if (ecmbCQry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ecmbCQry);
                ecmbCQry = null;
            }

            if (itmtxtPName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmtxtPName);
                itmtxtPName = null;
            }

            if (etxtPName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(etxtPName);
                etxtPName = null;
            }

            if (itmcmbCQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmcmbCQCat);
                itmcmbCQCat = null;
            }

            if (ccmbCQCat != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ccmbCQCat);
                ccmbCQCat = null;
            }

            if (itmchkAllowDF != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkAllowDF);
                itmchkAllowDF = null;
            }

            if (cchkAllowDF != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkAllowDF);
                cchkAllowDF = null;
            }

            if (itmchkActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkActive);
                itmchkActive = null;
            }

            if (cchkActive != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkActive);
                cchkActive = null;
            }

            if (itmLkbQry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLkbQry);
                itmLkbQry = null;
            }

            if (lLkbQry != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(lLkbQry);
                lLkbQry = null;
            }
        }

        /// <summary>
        /// For each exception: Append error message.
        /// Then show "Error" to user.
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, Exception ex)
        {
            // Logs the message with the original exception wrapped as its inner exception, then
            // shows one text both on the status bar and in a modal box. The text joins the message
            // with the whole inner-exception chain: "Error saving" with exception A whose inner
            // exception is B gives "Error saving: A; B; ". Nothing is rethrown, so each caller
            // chooses its own return value.
            log.Error(new Exception(Message, ex));

            StringBuilder errorString = new StringBuilder();
            errorString.Append(Message);

            // The colon is added only when there is an exception to describe; a null ex leaves the
            // bare message.
            if (ex != null)
                errorString.Append(": ");

            while (ex != null)
            {
                errorString.Append(ex.Message);
                errorString.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(errorString.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(errorString.ToString(), 1, "&Ok", "", "");

        }

        /// <summary>
        /// Routes item events before they are handled.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Only et_ITEM_PRESSED on the four buttons and the allow-date-filter checkbox reaches
            // a named before-handler, and each of those returns true, so no before-event is
            // blocked. Other items and event types fall to HANDLE_EXPLICIT_ITEM_EVENT_BEFORE,
            // which also sets BubbleEvent to true. An exception is reported through
            // HandleException and leaves BubbleEvent unchanged.
            log.Debug("Handle Item Event Before");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_CHKALLOWDF:
                                BubbleEvent = CHECKBOX_CHKALLOWDF_PRESSED_EVENT_BEFORE(pVal);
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
        /// Routes item events after they are handled.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // After-events are routed the same way, with each handler's result written into
            // BubbleEvent. The link button has a handler only here, so its before-event takes the
            // default branch.
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDCBTN:
                                BubbleEvent = BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELCBTN:
                                BubbleEvent = BUTTON_DELCBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CHKALLOWDF:
                                BubbleEvent = CHECKBOX_CHKALLOWDF_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_LKBQRY:
                                BubbleEvent = LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // Link presses reach a handler only for the widget matrix; on any other item
                    // this event type changes nothing.
                    case SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case MATRIX_WIDGETMTX:
                                BubbleEvent = MATRIX_WIDGETMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }

                        break;

                    // Combo selections are handled only for the category combo; the query combo's
                    // selection is written to the form without code here.
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:

                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBCQCAT:
                                // The stored query choice is cleared before the query combo is
                                // rebuilt for the new category, so a query from the previous
                                // category does not stay in the header row.
                                dDTHeader.SetValue(DATACOLUMN_DTHEADER_FCHOICEQUERY, 0, string.Empty);
                                BubbleEvent = COMBOBOX_CMBCQCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // OnFormClose runs first because it needs Father. Release then frees the
                    // controls, so nothing after this point may use the control fields.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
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
        /// Table names are resolved on every access through UDTComplianceHelper.GetUDTPrefix. The
        /// result is placed after "@" inside double quotes when SQL is built.
        /// </summary>
        private string UDT_DASHBOARD
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_DASHBOARD");
            }
        }

        private string UDT_DASHBOARD_ROLES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_DASHBOARDROLES");
            }
        }

        private string UDT_USER_ROLES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_USERROLES");
            }
        }

        private string UDT_DBWIDGETS
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_DBWIDGETS");
            }
        }
        private string UDT_DBWIDGET_TYPES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("ZEDS_DBWIDGETTYPES");
            }
        }

        /// <summary>
        /// Entry point the parent uses after InitializeObject. An actionType equal to "Add"
        /// (case-sensitive) opens an empty dashboard in add mode; any other value loads dashboard
        /// sDashboardCode and opens in OK mode. The form is frozen while loading and unfrozen in
        /// finally even when loading fails. A failure is reported and the form stays open with
        /// whatever was loaded.
        /// </summary>
        public void PopulateControls(ZEDS_ManageDashboards father, int row, string sDashboardCode, string sDashboardName, string actionType, string application)
        {
            log.Debug("Populating ZEDS_AddEditDashboards controls.");
            // Registers this form with ManageChild before anything else is loaded.
            SetAsModal();
            Father = father;
            sDBID = sDashboardCode;
            _application = application;
            string portalDescription = _application == EMPLOYEE_PORTAL_VALUE ? EMPLOYEE_PORTAL_DESCRIPTION : CUSTOMER_PORTAL_DESCRIPTION;
            try
            {
                SboForm.Freeze(true);

                // The images are found by file path in a Resources folder beside the running
                // assembly, so the add-on must be deployed with that folder.
                string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                assemblyLocation = System.IO.Path.GetDirectoryName(assemblyLocation);
                bAddCBtn.Image = assemblyLocation + "\\Resources\\plus.png";
                bDelCBtn.Image = assemblyLocation + "\\Resources\\minus.png";

                // Adds the single header row. Every later header read and write uses row 0, so
                // this must run before any of them.
                dDTHeader.Rows.Add(1);

                if (actionType == "Add")
                {
                    SboForm.Title = string.Format(ADD_DASHBOARD_TITLE, portalDescription);
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    // Add-mode defaults: allow-date-filter is off with its column set to "N", the
                    // date fields stay disabled until the checkbox is ticked, Active is "Y", and
                    // the category combo is filled. Every role starts unticked, because an empty
                    // code skips the assigned-roles lookup.
                    cchkAllowDF.Checked = false;
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_ALLOWDF, 0, "N");
                    itmtxtSDate.Enabled = false;
                    itmtxtEDate.Enabled = false;
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_ACTIVE, 0, "Y");
                    LoadChoicesQueryCategoryCombo(ccmbCQCat, itmcmbCQCat);
                    LoadDashboardRoles(string.Empty);
                    etxtDbdName.Value = string.Empty;
                }
                else
                {
                    SboForm.Title = string.Format(EDIT_DASHBOARD_TITLE, portalDescription);

                    // Header, widgets and roles are loaded with the edited code. Each loader
                    // reports its own errors and returns normally, so a failure in one does not
                    // stop the next.
                    LoadDashboardHeader(sDashboardCode);
                    LoadDashboardWidgets(sDashboardCode);
                    LoadDashboardRoles(sDashboardCode);

                    // Set after the loaders, because the combos are marked as affecting the form
                    // mode, and selecting values while loading would otherwise leave the form in
                    // update mode.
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
            log.Debug("Populating ZEDS_AddEditDashboards controls.");
            SAPbobsCOM.Recordset rsUsers = null;
            try
            {

            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rsUsers != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsUsers);
            }

        }

        /// <summary>
        /// Sets the result cancel status on hand events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            // Default for events without a named handler: lets the event continue.
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #endregion


        #region BUTTON_1

        /// <summary>
        /// Sets the result cancel status on hand events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            // Nothing is checked before OK is pressed; validation and saving happen in the
            // after-event.
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// OK Button.
        /// Validates and saves the dashboard.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Save sequence: ValidateForm (a name and at least one role), then the date rule, then
            // the filter rule, then SaveDashboard. The date rule accepts allow-date-filter "Y"
            // with both dates filled, or any other value with both dates empty; allow "N" with
            // only a start date fails. The filter rule accepts the four filter fields all empty or
            // all filled, so a display name without a query fails. Each failure shows a message
            // and returns false.
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            

            try
            {
                if (!ValidateForm()) 
                {
                    return false;
                }

                // The allow flag comes from the header table, while the dates are read straight
                // from the edit texts.
                string sAllowDateFilt = dDTHeader.GetValue(DATACOLUMN_DTHEADER_ALLOWDF, 0).ToString().Trim();
                string sDStart = etxtSDate.Value.ToString().Trim();
                string sDEnd = etxtEDate.Value.ToString().Trim();
                if ((sAllowDateFilt == "Y" && sDStart != string.Empty && sDEnd != string.Empty)
                    || (sAllowDateFilt != "Y" && sDStart == string.Empty && sDEnd == string.Empty)) 
                {
                    string sDNameFilt = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FDISPLAYNAME, 0).ToString().Trim();
                    string sPNameQuer = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FPARAMNAME, 0).ToString().Trim();
                    string sCatQuer = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FCHOICEQUERYCAT, 0).ToString().Trim();
                    string sQuer = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FCHOICEQUERY, 0).ToString().Trim();

                    // Joining the four trimmed values and testing the length catches the all-empty
                    // case in one check.
                    if ((sDNameFilt + sPNameQuer + sCatQuer + sQuer).Trim().Length == 0 
                        || (sDNameFilt != string.Empty && sPNameQuer != string.Empty && sCatQuer != string.Empty && sQuer != string.Empty))
                    {
                        // The form mode picks the statement: add mode inserts, any other mode
                        // updates.
                        bool bDBRes = SaveDashboard(SboForm.Mode == BoFormMode.fm_ADD_MODE) ;
                        if (bDBRes)
                        {
                            // After a successful save the parent list is reloaded and the form
                            // goes to OK mode. Because sDBID now holds the code and the form is no
                            // longer in add mode, later saves take the UPDATE path.
                            Father.LoadDashboards();
                            SboForm.Mode = BoFormMode.fm_OK_MODE;
                            return true;
                        }
                        // On a failed or declined save, an add-mode form stays in add mode and any
                        // other mode becomes update mode, keeping the changes pending for another
                        // try.
                        SboForm.Mode = (SboForm.Mode == BoFormMode.fm_ADD_MODE) ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                        return false;


                    }
                    else 
                    {
                        SBO_Application.MessageBox("Filter information missing. All filter related fileds are required. Please enter the required information and try again",
                            1, "Ok", "", "");
                        return false;
                    }
                }
                else
                {
                    SBO_Application.MessageBox("In order to allow Date filtering, checkbox selection and all date related fileds are required. Please enter the required information and try again",
                        1, "Ok", "", "");
                    return false;
                }       
            }
            catch (Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
                
            }
        }

        private bool ValidateForm()
        {
            // The name is read from the edit text and trimmed. Roles are checked only when a name
            // is present.
            if (etxtDbdName.Value.ToString().Trim().Equals(string.Empty))
            {
                SBO_Application.MessageBox("Dashboard Name is a required field. Please enter the required information and try again.",
                    1, "Ok", "", "");
                return false;
            }
            else
            {
                return ValidatieRoles();
            }
        }

        private bool ValidatieRoles()
        {
            // Copies the matrix checkboxes into dDTRoles first; without this, ticks made since the
            // last load would be missed. The loop returns true at the first row whose Sel is "Y".
            mRolesMtx.FlushToDataSource();
            for (int i = 0; i < dDTRoles.Rows.Count; i++)
            {
                if (dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString() == "Y")
                {
                    return true;
                }
            }
            
            // Reached when no role row has Sel "Y", including when the roles table is empty.
            SBO_Application.MessageBox("At least one role is required for this dashboard.",
                    1, "Ok", "", "");
            return false;
        }
        #endregion

        #region BUTTON_2

        /// <summary>
        /// Sets the result cancel status on hand events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Cancel Button.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_2_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            
            return true;
        }
        #endregion

        #region BUTTON_ADDCBTN

        /// <summary>
        /// Sets the result cancel status on hand events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Add Widget Button.
        /// Saves a new dashboard first if needed, then opens the widget form.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_ADDCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Widgets are stored against a dashboard code, so a new dashboard must be saved first.
            // In add mode the user is asked: No returns false without saving. Yes runs checks like
            // the OK button's and, on success, saves as an add, reloads the parent, switches to OK
            // mode and opens ZEDS_AddEditWidgets in add mode with the new code. In any other mode
            // the widget form opens at once with the current sDBID, without saving header changes.
            log.Debug("BUTTON_ADDCBTN_PRESSED_EVENT_AFTER");

            try
            {
                if (SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    int answer = SBO_Application.MessageBox("In order to add a widget the dashboard needs to be saved. Do you want to save it and continue?", 2, "Yes", "No");

                    if (answer == 1)
                    {
                        if (!ValidateForm())
                        {
                            return false;
                        }

                        if (etxtDbdName.Value.ToString().Trim() != string.Empty) 
                        {
                            string sAllowDateFilt = dDTHeader.GetValue(DATACOLUMN_DTHEADER_ALLOWDF, 0).ToString().Trim();
                            string sDStart = etxtSDate.Value.ToString().Trim();
                            string sDEnd = etxtEDate.Value.ToString().Trim();
                            // Same date rule as the OK button.
                            if ((sAllowDateFilt == "Y" && sDStart != string.Empty && sDEnd != string.Empty)
                                || (sAllowDateFilt != "Y" && sDStart == string.Empty && sDEnd == string.Empty))
                            {
                                string sDNameFilt = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FDISPLAYNAME, 0).ToString().Trim();
                                string sPNameQuer = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FPARAMNAME, 0).ToString().Trim();
                                string sQuer = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FCHOICEQUERY, 0).ToString().Trim();

                                // This filter rule checks three fields: display name, parameter
                                // name and query. It does not check the category field, which the
                                // OK button also checks.
                                if ((sDNameFilt + sPNameQuer + sQuer).Trim().Length == 0 
                                    || (sDNameFilt != string.Empty && sPNameQuer != string.Empty && sQuer != string.Empty))
                                {
                                    bool bDBRes = SaveDashboard(true);
                                    if (bDBRes) 
                                    {
                                        Father.LoadDashboards();

                                        SboForm.Mode = BoFormMode.fm_OK_MODE;

                                        // The widget form receives this form, the code
                                        // AddUpdateHDR has just stored in sDBID, row 0 and an
                                        // empty widget code.
                                        ZEDS_AddEditWidgets oW = new ZEDS_AddEditWidgets();
                                        oW.InitializeObject(m_ParentAddon, string.Empty);
                                        oW.PopulateControls(this, sDBID, 0, string.Empty, "Add", _application);

                                        return true;
                                    }

                                    // A failed or declined save leaves the form in add mode and
                                    // opens no widget form.
                                    return false;
                                }
                                else
                                {
                                    SBO_Application.MessageBox("Filter information missing. All filter related fileds are required. Please enter the required information and try again",
                                        1, "Ok", "", "");
                                    return false;
                                }
                            }
                            else
                            {
                                SBO_Application.MessageBox("Date filtering is allowed. All date related fileds are required. Please enter the required information and try again",
                                    1, "Ok", "", "");
                                return false;
                            }
                        }
                        else 
                        {
                            SBO_Application.MessageBox("Dashboard Name is a required field. Please enter the required information and try again",
                                1, "Ok", "", "");
                            return false;
                        }
                    }

                    // Reached when the user answers No.
                    return false;
                }
                else 
                {
                    // Outside add mode sDBID already holds the dashboard's code, so no save is
                    // needed before the widget form opens.
                    ZEDS_AddEditWidgets oW = new ZEDS_AddEditWidgets();
                    oW.InitializeObject(m_ParentAddon, string.Empty);
                    oW.PopulateControls(this, sDBID, 0, string.Empty, "Add", _application);

                    return true;
                }
               
            }
            catch (Exception ex)
            {
                HandleException("Error opening Add-Edit Widget form.", ex);
                return false;
            }
      

        }
        #endregion

        #region BUTTON_DELCBTN

        /// <summary>
        /// Sets the result cancel status on hand events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Delete Widget Button.
        /// Removes the selected widget after confirmation.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_DELCBTN_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DELCBTN_PRESSED_EVENT_AFTER");
            // Deletes only after Yes (button 1). The return value is true either way.
            int answer = SBO_Application.MessageBox("Are you sure you want remove the selected Widget from your dashboard?", 2, "Yes", "No");

            if (answer == 1)
            {
                DeleteSelectedWidget();
            }
            return true;
        }
        #endregion

        #region MATRIX_WIDGETMTX

        /// <summary>
        /// pVal.Row is the 1-based matrix row and the widget table is 0-based, so matrix row 3
        /// reads data table row 2. The widget form opens in update mode with that row and widget
        /// code. Errors are reported and return false.
        /// </summary>
        public bool MATRIX_WIDGETMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_WIDGETMTX_LINK_PRESSED_EVENT_AFTER");
            string sWidgetCode = string.Empty;
            int iRow = 0;
            try
            {
                iRow = pVal.Row;
                sWidgetCode = dDTWidget.GetValue(DATACOLUMN_DTWIDGET_CODE, (iRow - 1)).ToString();

                ZEDS_AddEditWidgets oW = new ZEDS_AddEditWidgets();
                oW.InitializeObject(m_ParentAddon, string.Empty);
                oW.PopulateControls(this, sDBID, iRow, sWidgetCode, "Update", _application);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }
        #endregion

        #region COMBOBOX_CMBCQCAT

        /// <summary>
        /// Rebuilds the query-name combo from the category combo's selected value, which is the
        /// CategoryId that LoadChoicesQueryCategoryCombo added. The after-event router has already
        /// cleared the stored query before this runs.
        /// </summary>
        public bool COMBOBOX_CMBCQCAT_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CMBCQCAT_COMBOSELECT_EVENT_AFTER");

            LoadChoicesQueryNameCombo(ccmbCQCat.Selected.Value.ToString(), ecmbCQry, itmcmbCQry);

            return true;
        }
        #endregion

        #region CHECKBOX_CHKALLOWDF

        public bool CHECKBOX_CHKALLOWDF_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKALLOWDF_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHKALLOWDF_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKALLOWDF_PRESSED_EVENT_AFTER");
            // Ticking enables both date fields. Unticking clears them, moves focus to the name
            // field so neither date field holds focus when it is disabled, and keeps the form
            // frozen meanwhile.
            if (cchkAllowDF.Checked)
            {
                itmtxtSDate.Enabled = true;
                itmtxtEDate.Enabled = true;
            }
            else 
            {
                SboForm.Freeze(true);
                etxtSDate.Value = string.Empty;
                etxtEDate.Value = string.Empty;
                itmtxtDbdName.Click();
                itmtxtSDate.Enabled = false;
                itmtxtEDate.Enabled = false;
                SboForm.Freeze(false);
            }
            return true;
        }
        #endregion

        #region LINKEDBUTTON_LKBQRY

        /// <summary>
        /// Opens, through the application's menu, the saved query chosen in the query combo.
        /// </summary>
        public bool LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER");

            OpenQueryForm();

            return true;
        }
        #endregion

        #region GENERAL METHODS

        /// <summary>
        /// Registers this form as the current child of the manage dashboards window.
        /// </summary>
        private void SetAsModal()
        {
            // Stores this form's unique id in the sgManageDahsboardForm property of the shared
            // ManageChild instance.
            ManageChild manager = ManageChild.GetInstance();
            manager.sgManageDahsboardForm = SboForm.UniqueID;
        }

        /// <summary>
        /// On Form Close event
        /// </summary>
        private void OnFormClose()
        {
            // Asks the parent to refresh the dashboards on the portal. It runs on every close,
            // whether or not anything was saved.
            log.Debug("OnFormClose");
            Father.ReloadDashboardsOnPortal();
        }

        /// <summary>
        /// Load dashboard header
        /// </summary>
        public void LoadDashboardHeader(string sDashboardCode)
        {
            // Fills the header row from the stored dashboard: default dates, display name, filter
            // fields and flags. It also rebuilds the category and query combos from the stored
            // "category/query" text. Errors, including a malformed filter text, are reported
            // through HandleException, and the header may then be only partly filled.
            log.Debug("LoadDashboardHeader");
            SAPbobsCOM.Recordset rsData = null;
            try
            {
                DateTime dDStart;
                DateTime dDEnd;
                string sDStart = string.Empty;
                string sDEnd = string.Empty;

                // The resource query is chosen by name and by whether the database is HANA; the
                // dashboard code fills its {0} placeholder.
                string sQuery = QueryHelper.GetResourceQuery("_ZEDS_AddEditDashboards_LoadDashboardHeader", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rsData = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsData.DoQuery(string.Format(sQuery, sDashboardCode));

                // Fields.Count counts the result's columns. MoveFirst positions on the first
                // returned row.
                if (rsData.Fields.Count > 0)
                {
                    rsData.MoveFirst();
                    // Both default dates are cast straight to DateTime, so the query must return
                    // U_DefStartDate and U_DefEndDate as date columns.
                    dDStart = (DateTime)rsData.Fields.Item("U_DefStartDate").Value;
                    dDEnd = (DateTime)rsData.Fields.Item("U_DefEndDate").Value;
                    // A start year equal to NULL_DATE_YEAR means no default range: the date
                    // strings stay empty and both date fields are disabled. Otherwise both dates
                    // are written as yyyyMMdd text.
                    if (dDStart.Year.ToString() != NULL_DATE_YEAR && dDStart.Year.ToString() != NULL_DATE_YEAR)
                    {
                        sDStart = dDStart.ToString("yyyyMMdd");
                        sDEnd = dDEnd.ToString("yyyyMMdd");
                    }
                    else 
                    {
                        itmtxtSDate.Enabled = false;
                        itmtxtEDate.Enabled = false;
                    }
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_DSTARTDATE, 0, sDStart);
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_DENDDATE, 0, sDEnd);
                    // The remaining header columns are copied after trimming; AllowDF and Active
                    // keep the stored "Y" or "N".
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_DISPLAYNAME, 0, rsData.Fields.Item("U_DisplayName").Value.ToString().Trim());
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_FDISPLAYNAME, 0, rsData.Fields.Item("U_FilterParamLabel").Value.ToString().Trim());
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_FPARAMNAME, 0, rsData.Fields.Item("U_FilterParamName").Value.ToString().Trim());
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_ALLOWDF, 0, rsData.Fields.Item("U_AllowDateFiltering").Value.ToString().Trim());
                    dDTHeader.SetValue(DATACOLUMN_DTHEADER_ACTIVE, 0, rsData.Fields.Item("U_Active").Value.ToString().Trim());

                    //Select Category
                    LoadChoicesQueryCategoryCombo(ccmbCQCat, itmcmbCQCat);
                    // An empty stored filter skips all combo selection, leaving the category combo
                    // on the entry LoadChoicesQueryCategoryCombo selected.
                    if (rsData.Fields.Item("U_FilterParamQry").Value.ToString().Trim() != string.Empty)
                    {
                        // Expects exactly one '/'. If the stored value has no '/', filterQueryParts[1]
                        // throws, and the error is reported as a header load failure.
                        string[] filterQueryParts = rsData.Fields.Item("U_FilterParamQry").Value.ToString().Trim().Split('/');
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_FCHOICEQUERYCAT, 0, filterQueryParts[0]);
                        // A stored category equal to the prefix without its trailing underscore,
                        // B1WebAPI, is looked up as is. Any other category is looked up with the
                        // prefix added back, so Sales is searched as B1WebAPI_Sales. Both lookups
                        // go by description.
                        if (filterQueryParts[0] == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1))
                        {
                            ccmbCQCat.Select(filterQueryParts[0], BoSearchKey.psk_ByDescription);
                        }
                        else 
                        {
                            ccmbCQCat.Select(B1WEBAPI_PREFIX + filterQueryParts[0], BoSearchKey.psk_ByDescription);
                        }
                        
                        //Select Query
                        LoadChoicesQueryNameCombo(dDTHeader.GetValue(DATACOLUMN_DTHEADER_FCHOICEQUERYCAT, 0).ToString().Trim(),
                            ecmbCQry, itmcmbCQry);
                        // The query combo has just been rebuilt from the category value read back
                        // from the header row after the category Select. The query part is stored
                        // in the header and selected in that combo by its description, which is
                        // the query name.
                        dDTHeader.SetValue(DATACOLUMN_DTHEADER_FCHOICEQUERY, 0, filterQueryParts[1]);
                        ecmbCQry.Select(filterQueryParts[1], BoSearchKey.psk_ByDescription);
                    }
                    
                    // Leaves focus on the name field.
                    itmtxtDbdName.Click();
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating Header", ex);
            }
            finally
            {
                if (rsData != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsData);
            }
        }

         /// <summary>
        /// Load dashboard widgets
        /// </summary>
        public void LoadDashboardWidgets(string sDashboardCode)
        {
            log.Debug("LoadDashboardWidgets");

            try
            {
                // ExecuteQuery replaces the widget table's rows with the query result, and
                // LoadFromDataSource copies them into the matrix; the matrix shows a change only
                // after both. DeleteSelectedWidget calls this method again after a deletion.
                string sQuery = QueryHelper.GetResourceQuery("LoadDashboardWidgetsByDashboardID", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                
                dDTWidget.ExecuteQuery(string.Format(sQuery, sDashboardCode));
                mWidgetMtx.LoadFromDataSource();
                
            }
            catch (Exception ex)
            {
                HandleException("Error populating Widgets matrix", ex);
            }
        }

        /// <summary>
        /// Appends one row per role of the current application to dDTRoles, then shows them in the
        /// matrix. Sel and OrgSel are "Y" for roles already assigned to the dashboard and "N"
        /// otherwise. Rows are appended without clearing, so the method is meant to run once per
        /// form. With an empty dashboard code the assigned-roles query is skipped and every role
        /// starts unticked.
        /// </summary>
        public void LoadDashboardRoles(string sDashboardCode)
        {
            log.Debug("LoadDashboardRoles");

            //Recordset to obtain all roles
            SAPbobsCOM.Recordset oRecSetDB = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            SAPbobsCOM.Recordset oRecSetDBRoleq = null;
            // Both role queries come from Queries.getQuery, and their [% ... %] placeholders are
            // filled by plain text replacement.
            var roleQuery = Queries.getQuery(QueryName.EP_Roles);
            roleQuery = roleQuery.Replace("[% APPLICATION_ID %]", _application);
            try
            {                               
                //Roles already assigned to the dashboard
                IList<string> lRoles = new List<string>();

                if (sDashboardCode != string.Empty)
                {
                    oRecSetDBRoleq = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    var existingRolesQuery = Queries.getQuery(QueryName.EP_RolesDashboard);
                    existingRolesQuery = existingRolesQuery.Replace("[% d_code %]", sDashboardCode);
                    existingRolesQuery = existingRolesQuery.Replace("[% APPLICATION_ID %]", _application);
                    oRecSetDBRoleq.DoQuery(existingRolesQuery);

                    oRecSetDBRoleq.MoveFirst();
                    // Collects the ROLE_CODE of every role already linked to this dashboard for
                    // the application.
                    while (!oRecSetDBRoleq.EoF)
                    {
                        string sRoleCode = oRecSetDBRoleq.Fields.Item("ROLE_CODE").Value.ToString();
                        lRoles.Add(sRoleCode);
                        oRecSetDBRoleq.MoveNext();
                    }
                }                

                oRecSetDB.DoQuery(roleQuery);
                if (oRecSetDB.RecordCount > 0)
                {
                    oRecSetDB.MoveFirst();
                    while (!oRecSetDB.EoF)
                    {
                        string userRoleCode = oRecSetDB.Fields.Item("Code").Value.ToString();
                        dDTRoles.Rows.Add(1);
                        // The row just added is the last one, at Rows.Count - 1.
                        dDTRoles.SetValue(DATACOLUMN_DTROLES_CODE, dDTRoles.Rows.Count - 1, userRoleCode);
                        dDTRoles.SetValue(DATACOLUMN_DTROLES_ROLE, dDTRoles.Rows.Count - 1, oRecSetDB.Fields.Item("Role").Value.ToString());
                        // Sel and OrgSel start equal, so a save changes nothing for a role until
                        // its checkbox is toggled.
                        if (lRoles.Any(x => x == userRoleCode))
                        {
                            dDTRoles.SetValue(DATACOLUMN_DTROLES_SEL, dDTRoles.Rows.Count - 1, "Y");
                            dDTRoles.SetValue(DATACOLUMN_DTROLES_ORGSEL, dDTRoles.Rows.Count - 1, "Y");
                        }
                        else
                        { 
                            dDTRoles.SetValue(DATACOLUMN_DTROLES_SEL, dDTRoles.Rows.Count - 1, "N");
                            dDTRoles.SetValue(DATACOLUMN_DTROLES_ORGSEL, dDTRoles.Rows.Count -1, "N");
                        }
                        oRecSetDB.MoveNext();
                    }
                }

                // Shows the filled roles table in the matrix.
                mRolesMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("Error populating Roles matrix", ex);
            }
            finally 
            {
                oRecSetDB = null;
                oRecSetDBRoleq = null;
            }
            

        }

        /// <summary>
        /// Popualte Query Category Combo;
        /// </summary>
        /// <param name="cCatCombo"></param>
        /// <param name="iCatCombo"></param>
        private void LoadChoicesQueryCategoryCombo(SAPbouiCOM.ComboBox cCatCombo, SAPbouiCOM.Item iCatCombo)
        {
            // Rebuilds the category combo. Values are removed from the last index down, so each
            // removal leaves the lower indexes to be removed in place. Categories whose name
            // contains B1WebAPI are then listed with CategoryId as value and name as description,
            // and index 0 is selected. The blank first entry is added only when at least one
            // category exists; with none the combo stays empty and nothing is selected.
            log.Debug("Populating Query Category combobox.");
            SAPbobsCOM.Recordset rsCats = null;
            try
            {
                SboForm.Freeze(true);
                // Changing this combo moves the form out of OK mode, which marks the dashboard as
                // changed.
                iCatCombo.AffectsFormMode = true;

                // Remove Combo Values.
                for (int i = cCatCombo.ValidValues.Count - 1; i >= 0; i += -1)
                    cCatCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);

                //Get categories of queries
                string sQry;
                sQry = "SELECT \"CategoryId\" AS \"Code\", \"CatName\" AS \"Name\" FROM OQCN WHERE \"CatName\" LIKE '%B1WebAPI%' ORDER BY \"CatName\"";

                rsCats = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsCats.DoQuery(sQry);

                if (rsCats.RecordCount > 0)
                {
                    cCatCombo.ValidValues.Add("", "");
                    rsCats.MoveFirst();
                    while (!rsCats.EoF)
                    {
                        cCatCombo.ValidValues.Add(rsCats.Fields.Item("Code").Value.ToString(), rsCats.Fields.Item("Name").Value.ToString());
                        rsCats.MoveNext();
                    }
                }

                if (cCatCombo.ValidValues.Count > 0)
                {
                    // When categories exist, index 0 is the blank entry, so the combo starts with
                    // no category chosen.
                    cCatCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadQueryCategoryCombo", ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form usable even when the query fails.
                SboForm.Freeze(false);
                if (rsCats != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsCats);
            }
        }

        /// <summary>
        /// Asks the portal to reload its configuration by requesting ResetConfig.ashx under the
        /// employee or customer portal address from the stored configuration.
        /// HttpWebRequest.GetResponse throws for error status codes, so those reach the catch; the
        /// StatusCode check shows a message for any other non-200 answer. Failures are rethrown
        /// wrapped, and SaveDashboard reports them without undoing the save.
        /// </summary>
        private void ResetPortalConfig()
        {
            log.Debug("Reset Portal Config");

            try
            {
                string resetConfigUrl = string.Empty;
                if (_application == EMPLOYEE_PORTAL_VALUE)
                {
                    QueryPortalConfig epConfig = QPConfigUtils.GetEPConfig(SBO_Company);
                    resetConfigUrl = epConfig.WebPortalAddress + "/ResetConfig.ashx";
                }
                else 
                {
                    CustomerPortalConfig cpConfig = CPConfigUtils.GetCPConfig(SBO_Company);
                    resetConfigUrl = cpConfig.CustomerPortalAddress + "/ResetConfig.ashx";
                }
                var request = (HttpWebRequest)WebRequest.Create(resetConfigUrl);

                var response = (HttpWebResponse)request.GetResponse();
                response.Close();

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    SBO_Application.MessageBox("Unable to reset site configuration. Please check the portal web address setting.", 1, "Ok", "", "");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error resetting portal config", ex);
            }
        }

        /// <summary>
        /// Writes header and roles in one transaction opened through DataUtils. Roles are written
        /// after the header because AddUpdateHDR sets sDBID for a new dashboard. The transaction
        /// commits only when AddUpdateHDR returns true; false, from a declined CardCode warning,
        /// rolls back the role changes as well. Any exception rolls back, is reported, and returns
        /// false.
        /// </summary>
        private bool SaveDashboard(bool isAdd)
        {
            log.Debug("Saving New Dashboard");

            try
            {
                string sActionType = isAdd ? "Add" : "Update";
                DataUtils.StartTransaction(SBO_Company);

                bool bAddUpdtHDR = AddUpdateHDR(sActionType);

                AddUpdateRoles(sActionType);
              

                if (bAddUpdtHDR)
                {
                    DataUtils.CommitTransaction(SBO_Company);
                    // After the commit each row's OrgSel takes its Sel value, so the next save
                    // writes only roles changed since this one.
                    for (int i = 0; i < dDTRoles.Rows.Count; i++)
                        dDTRoles.SetValue(DATACOLUMN_DTROLES_ORGSEL, i, dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString());
                    // If the reset throws after the commit, the error is reported but the save
                    // still counts as done, because the data is already saved.
                    try
                    {
                        ResetPortalConfig();
                    }
                    catch (Exception resetEx)
                    {
                        HandleException("Error resetting portal config", resetEx);
                    }
                    return true;
                }
                else
                {
                    DataUtils.CancelTransaction(SBO_Company);
                    return false;
                }
            }

            catch (Exception ex)
            {
                DataUtils.CancelTransaction(SBO_Company);
                HandleException("SaveNewDashboard", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds and runs one INSERT (action "Add") or UPDATE of the dashboard row from the header
        /// table and the combos. A new row gets a key from SequenceHelper, used as both Code and
        /// Name, plus the next sort order. An update matches Code to sDBID and leaves U_SortOrder
        /// unchanged. Returns false only when the user declines the CardCode warning; errors are
        /// logged and rethrown so SaveDashboard rolls back.
        /// </summary>
        private bool AddUpdateHDR(string action)
        {
            log.Debug("AddUpdate Dashboard Headers");
            SAPbobsCOM.Recordset rsDashboard = null;
            StringBuilder strSQLBldr;
            string sDashboardID = "";
            int iOrder = 0;
            //1. Get Data
            string sDisplayName = string.Empty;
            DateTime dDStart;
            DateTime dDEnd;
            string sDatesInsert = string.Empty;
            string sDatesUpdate = string.Empty;
            string sFilterDName = string.Empty;
            string sFilterPName = string.Empty;
            string sOrder = string.Empty;
            string sFilter = string.Empty;
            string sAllowFilt = string.Empty;
            string sActive = string.Empty;
            try
            {
                //Information related.
                sDisplayName = dDTHeader.GetValue(DATACOLUMN_DTHEADER_DISPLAYNAME, 0).ToString().Trim();

                string sStart = etxtSDate.Value.ToString().Trim();
                string sEnd = etxtEDate.Value.ToString().Trim();
                // If either edit text is empty, both dates are written as NULL.
                if (sStart == string.Empty || sEnd == string.Empty)
                {
                    dDStart = DateTime.Now;
                    dDEnd = DateTime.Now;
                    // sDatesInsert is spliced into the INSERT value list and sDatesUpdate into the
                    // UPDATE SET list. This keeps a single branch for both statements.
                    sDatesInsert = "NULL,NULL";
                    sDatesUpdate = "\"U_DefStartDate\" = NULL, \"U_DefEndDate\" = NULL";
                }
                else
                {
                    // With both dates present, the stored text is parsed with DateTime.Parse and
                    // rewritten as quoted yyyy-MM-dd literals.
                    dDStart = DateTime.Parse(dDTHeader.GetValue(DATACOLUMN_DTHEADER_DSTARTDATE, 0).ToString().Trim());
                    dDEnd = DateTime.Parse(dDTHeader.GetValue(DATACOLUMN_DTHEADER_DENDDATE, 0).ToString().Trim());
                    string sStartDate = dDStart.ToString("yyyy-MM-dd");
                    string sEndDate = dDEnd.ToString("yyyy-MM-dd");
                    sDatesInsert = "'" + sStartDate + "','" + sEndDate + "'";
                    sDatesUpdate = "\"U_DefStartDate\" = '" + sStartDate + "',\"U_DefEndDate\" = '" + sEndDate + "'";
                }

                //Filter Data
                sFilterDName = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FDISPLAYNAME, 0).ToString().Trim();
                sFilterPName = dDTHeader.GetValue(DATACOLUMN_DTHEADER_FPARAMNAME, 0).ToString().Trim();
                // The filter text is built only when both combos have a non-empty selection;
                // otherwise U_FilterParamQry is saved as an empty string.
                if (ccmbCQCat.Selected != null && ccmbCQCat.Selected.Value != string.Empty
                    && ecmbCQry.Selected != null && ecmbCQry.Selected.Value != string.Empty)
                {
                    sFilter = ccmbCQCat.Selected.Description.Replace(B1WEBAPI_PREFIX, string.Empty) + "/" + ecmbCQry.Selected.Description;
                    if (_application == CUSTOMER_PORTAL_VALUE)
                    {
                        // The combo values are the CategoryId and the query's IntrnalKey, parsed
                        // as integers to look up the query text.
                        if (!QueryHasCardCodeParameter((int.Parse(ccmbCQCat.Selected.Value)), int.Parse(ecmbCQry.Selected.Value)))
                        {
                            // Answer 2 is No, which ends the save with false; Yes continues and
                            // leaves an info log entry.
                            if (SBO_Application.MessageBox(MISSING_CARDCODE_FOR_CUSTOMER_PORTAL, 1, "Yes", "No") == 2)
                            {
                                return false;
                            }
                            else
                            {
                                log.Info(string.Format(USER_BYPASSED_CARDCODE_WARNING, SBO_Company.UserName, sDisplayName, ecmbCQry.Selected.Description));
                            }
                        }
                    }
                    
                }
                sAllowFilt = dDTHeader.GetValue(DATACOLUMN_DTHEADER_ALLOWDF, 0).ToString().Trim();
                sActive = dDTHeader.GetValue(DATACOLUMN_DTHEADER_ACTIVE, 0).ToString().Trim();

                //2. Save the data.
                strSQLBldr = new StringBuilder();
                if (action == "Add")
                {
                    // The sort order is taken only for new dashboards.
                    sDashboardID = SequenceHelper.GetNextKey(this.UDT_DASHBOARD).ToString();
                    iOrder = GetNextDashboardOrder();
                    sOrder = iOrder.ToString();
                    strSQLBldr.Append("INSERT INTO \"@");
                    strSQLBldr.Append(this.UDT_DASHBOARD);
                    strSQLBldr.Append("\" (\"Code\",\"Name\",\"U_DisplayName\",\"U_DefStartDate\",\"U_DefEndDate\",\"U_FilterParamName\",\"U_FilterParamLabel\",\"U_FilterParamQry\",\"U_SortOrder\",\"U_AllowDateFiltering\",\"U_Active\",\"U_Application\") ");
                    // Text fields pass through ReplaceSingleQuotesForQuery before going inside
                    // quoted SQL literals, and sDatesInsert supplies both date values in place.
                    strSQLBldr.Append("VALUES ('" + sDashboardID + "','" + sDashboardID + "','" + sDisplayName.ReplaceSingleQuotesForQuery() + "'," + sDatesInsert + ",'"
                    + sFilterPName.ReplaceSingleQuotesForQuery() + "','" + sFilterDName.ReplaceSingleQuotesForQuery() + "','"
                    + sFilter.ReplaceSingleQuotesForQuery() + "','" + sOrder.ReplaceSingleQuotesForQuery() + "','" + sAllowFilt.ReplaceSingleQuotesForQuery() + "','" + sActive + "','" + _application + "')");
                    // Stores the new key so AddUpdateRoles, the widget form and later updates use
                    // it.
                    sDBID = sDashboardID;
                }
                else
                {
                    strSQLBldr.Append("UPDATE \"@");
                    strSQLBldr.Append(this.UDT_DASHBOARD);
                    strSQLBldr.Append("\"");
                    strSQLBldr.Append("SET \"U_DisplayName\" = '" + sDisplayName.ReplaceSingleQuotesForQuery() + "'," + sDatesUpdate + ",\"U_FilterParamName\" ='"
                    + sFilterPName.ReplaceSingleQuotesForQuery() + "',\"U_FilterParamLabel\" ='" + sFilterDName.ReplaceSingleQuotesForQuery() + "',\"U_FilterParamQry\" ='"
                    + sFilter.ReplaceSingleQuotesForQuery() + "',\"U_AllowDateFiltering\" ='" + sAllowFilt.ReplaceSingleQuotesForQuery() + "',\"U_Active\" ='" + sActive + "',"
                    + "\"U_Application\" ='" + _application + "' ");
                    strSQLBldr.Append("WHERE \"Code\"='" + sDBID + "'");
                }

                rsDashboard = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsDashboard.DoQuery(strSQLBldr.ToString());

                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error Adding/Updating dashboard.", ex);
                // Rethrown after logging, so SaveDashboard's catch cancels the transaction and
                // reports the error.
                throw;
            }
            finally
            {
                // Eliminate unmanaged Objects.
                if (rsDashboard != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsDashboard);
            }
        }

        private bool QueryHasCardCodeParameter(int categoryId, int queryKey)
        {
            try
            {
                // The using block disposes RecordSetReader when the lookup ends.
                using (RecordSetReader rsReader = new RecordSetReader(SBO_Company))
                {
                    var query = QueryHelper.GetGenericResourceQuery("Get_QueryString_By_Category_Query_Id");
                    var formattedQuery = string.Format(query, categoryId, queryKey);
                    SAPbobsCOM.Recordset rs = rsReader.GetRecordSet(formattedQuery);
                    if (!rs.EoF)
                    {
                        var qString = rs.Fields.Item("QString").Value.ToString();
                        // The check is a plain, case-sensitive substring test for [%CardCode]. A
                        // lookup that returns no row also gives false.
                        if (qString.Contains("[%CardCode]"))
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

        /// <summary>
        /// Writes role changes for sDBID. A row with Sel "Y" and OrgSel "N" inserts a role row
        /// under the next key; a row with Sel "N" and OrgSel "Y" deletes the matching role row;
        /// unchanged rows are skipped. There is no catch, so a failure propagates to SaveDashboard,
        /// which rolls back.
        /// </summary>
        private void AddUpdateRoles(string actionType)
        {
            log.Debug("Adding Updating Dashboard Roles.");
            SAPbobsCOM.Recordset oRecSetAdd = null;
            StringBuilder sbSQL = new StringBuilder();
            string sChildDBID = "";
            string sRoleCode = string.Empty;

            try
            {
                // Flushes again, so the saved state matches the checkboxes even if they changed
                // after validation.
                mRolesMtx.FlushToDataSource();

                sbSQL = new StringBuilder();


                for (int i = 0; i < dDTRoles.Rows.Count; i++)
                {
                    if (dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString() == "Y" && dDTRoles.GetValue(DATACOLUMN_DTROLES_ORGSEL, i).ToString() == "N")
                    {
                        sChildDBID = SequenceHelper.GetNextKey(this.UDT_DASHBOARD_ROLES);
                        sbSQL.Append(GetStringInsertDashboardRole(sChildDBID, sDBID, dDTRoles.GetValue(DATACOLUMN_DTROLES_CODE, i).ToString()));
                    }
                    else if (dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString() == "N" && dDTRoles.GetValue(DATACOLUMN_DTROLES_ORGSEL, i).ToString() == "Y")
                    {
                        sRoleCode = dDTRoles.GetValue(DATACOLUMN_DTROLES_CODE, i).ToString();

                        // A role row without a code produces no DELETE.
                        if (sRoleCode != "")
                        {
                            sbSQL.Append(" DELETE FROM \"@");
                            sbSQL.Append(this.UDT_DASHBOARD_ROLES);
                            sbSQL.Append("\" WHERE \"U_UserRoleID\" ='");
                            sbSQL.Append(sRoleCode + "' ");
                            sbSQL.Append("AND \"U_DashboardID\" ='");
                            sbSQL.Append(sDBID + "'  ");
                        }
                    }
                    // Each row's statement runs at once and the builder is cleared for the next
                    // row, so each executed batch holds at most one statement.
                    if (sbSQL.ToString().Trim() != "")
                    {
                        oRecSetAdd = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        oRecSetAdd.DoQuery(sbSQL.ToString());
                    }
                    sbSQL.Clear();
                }
            }
            finally
            {
                // Eliminate unmanaged Objects.
                if (oRecSetAdd != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRecSetAdd);
            }
        }

        /// <summary>
        /// Returns the "Order" value of a resource query as the sort order for a new dashboard. It
        /// starts at 1, and returns 1 after reporting the error when the query fails or its value
        /// does not parse.
        /// </summary>
        private int GetNextDashboardOrder()
        {
            log.Debug("GetNextDashboardOrder.");
            SAPbobsCOM.Recordset rsData = null;
            int iOrder = 1;
            try
            {
                string sQuery = QueryHelper.GetResourceQuery("_ZEDS_AddEditDashboards_GetNextDashboardOrder", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                rsData = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsData.DoQuery(sQuery);

                if (rsData.Fields.Count > 0)
                {
                    rsData.MoveFirst();
                    iOrder = int.Parse(rsData.Fields.Item("Order").Value.ToString());
                }
                return iOrder;
            }
            catch (Exception ex)
            {
                HandleException("Error geting next Dahsboard Order value", ex);
                return iOrder;
            }
            finally
            {
                if (rsData != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsData);
            }
        }
        /// <summary>
        /// Returns one INSERT for the dashboard-roles table, with Code and Name both set to the new
        /// key and U_UserRoleID set to the role code.
        /// </summary>
        private string GetStringInsertDashboardRole(string Code, string DashboardID, string rCode)
        {
            string retVal = string.Empty;
            try
            {
                retVal = " INSERT INTO \"@" + UDT_DASHBOARD_ROLES + "\" (\"Code\",\"Name\",\"U_DashboardID\",\"U_UserRoleID\") VALUES ('" +
                 Code + "','" + Code + "','" + sDBID + "','" + rCode + "') ";

                return retVal;
            }
            catch (Exception)
            {
                return retVal;
            }
        }
        /// <summary>
        /// Deletes the first selected widget row from the widgets table inside a transaction,
        /// reloads the matrix and selects a nearby row. With no row selected nothing happens. A
        /// failure rolls back if a transaction is open and is reported. The method returns true in
        /// every case.
        /// </summary>
        private bool DeleteSelectedWidget()
        {
            log.Debug("DeleteSelectedWidget");
            int iRow = 0;
            bool bRetVal = true;
            string sChildDBID = string.Empty;
            SAPbobsCOM.Recordset rsData = null;
            StringBuilder strSQLBldr;
            int iRowToSelect = 0;

            try
            {
                SboForm.Freeze(true);
                // A result that is not positive means no row is selected, and the method skips to
                // its return.
                iRow = mWidgetMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);

                if (iRow > 0)
                {

                    // The row to select after the reload is the one above the deleted row:
                    // deleting row 3 selects row 2. Deleting row 1 gives 0, which the code below
                    // handles by selecting the new first row if any rows remain.
                    if (iRow == mWidgetMtx.VisualRowCount)
                    {
                        iRowToSelect = iRow - 1;
                    }
                    else if (iRow < mWidgetMtx.VisualRowCount)
                    {
                        iRowToSelect = iRow - 1;
                    }

                    // Matrix rows are 1-based and the widget table is 0-based, hence iRow - 1.
                    sChildDBID = dDTWidget.GetValue(DATACOLUMN_DTWIDGET_CODE, (iRow - 1)).ToString().Trim();
                    strSQLBldr = new StringBuilder();
                    strSQLBldr.Append("DELETE FROM \"@");
                    strSQLBldr.Append(this.UDT_DBWIDGETS);
                    strSQLBldr.Append("\" WHERE \"Code\"='");
                    strSQLBldr.Append(sChildDBID);
                    strSQLBldr.Append("'");
                    // The transaction is started on the company object directly and committed only
                    // if it is still open after the DELETE.
                    SBO_Company.StartTransaction();
                    rsData = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

                    rsData.DoQuery(strSQLBldr.ToString());

                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }
                    // Reloading the widget table and matrix removes the deleted row before a new
                    // row is selected.
                    LoadDashboardWidgets(sDBID);

                    // Clicking the code cell as well as selecting the row moves focus to the new
                    // selection.
                    if (iRowToSelect > 0)
                    {
                        mWidgetMtx.SelectRow(iRowToSelect, true, false);
                        ((SAPbouiCOM.Column)mWidgetMtx.Columns.Item(MATRIXCOLUMN_WIDGETMTX_CODE)).Cells.Item(iRowToSelect).Click();
                    }
                    else if (iRowToSelect == 0 && mWidgetMtx.RowCount > 0)
                    {
                        iRowToSelect = 1;
                        mWidgetMtx.SelectRow(iRowToSelect, true, false);
                        ((SAPbouiCOM.Column)mWidgetMtx.Columns.Item(MATRIXCOLUMN_WIDGETMTX_CODE)).Cells.Item(iRowToSelect).Click();
                    }
                    
                    SBO_Application.StatusBar.SetText("Operation Completed", (BoMessageTime.bmt_Short), (BoStatusBarMessageType.smt_Success));

                }
                return bRetVal;
            }
            catch (Exception ex)
            {
                // Rolls back only when the failure happened while the transaction was still open.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                HandleException("Unable to delete the Widget.", ex);
                return true;
            }
            finally
            {
                SboForm.Freeze(false);
                if (rsData != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsData);
            }
        }

        /// <summary>
        /// Popualte Query Name Combo.
        /// </summary>
        private void LoadChoicesQueryNameCombo(string sCatID, SAPbouiCOM.ComboBox cNameCombo, SAPbouiCOM.Item iNameCombo)
        {
            // Rebuilds the query-name combo for one category. It removes every value except index
            // 0, then adds that category's queries with IntrnalKey as value and QName as
            // description, ordered by name, and selects index 0. A blank first entry is added only
            // when the combo is empty; an empty sCatID only clears the list.
            log.Debug("Populating Filter Choice Query Name combobox.");
            SAPbobsCOM.Recordset rsCats = null;
            try
            {
                SboForm.Freeze(true);
                // Changing this combo moves the form out of OK mode.
                iNameCombo.AffectsFormMode = true;

                // Remove Combo Values.
                for (int i = cNameCombo.ValidValues.Count - 1; i >= 1; i += -1)
                    cNameCombo.ValidValues.Remove(i, BoSearchKey.psk_Index);

                if (sCatID != string.Empty)
                {
                    StringBuilder strSQLBldr = new StringBuilder();
                    strSQLBldr.Append("Select QT.\"IntrnalKey\" as \"Code\", ");
                    strSQLBldr.Append("QT.\"QName\" as \"Name\" ");
                    strSQLBldr.Append("From OUQR QT ");
                    strSQLBldr.Append("Inner Join OQCN QC On QC.\"CategoryId\" = QT.\"QCategory\" ");
                    strSQLBldr.Append("Where QC.\"CategoryId\"=' ");
                    strSQLBldr.Append(sCatID);
                    strSQLBldr.Append("' ");
                    strSQLBldr.Append("ORDER BY QT.\"QName\"");

                    rsCats = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    rsCats.DoQuery(strSQLBldr.ToString());

                    if (rsCats.RecordCount > 0)
                    {
                        // Index 0 is kept by the removal loop above, so the blank entry is added
                        // only the first time.
                        if (cNameCombo.ValidValues.Count < 1)
                        {
                            cNameCombo.ValidValues.Add("", "");
                        }
                        rsCats.MoveFirst();
                        while (!rsCats.EoF)
                        {
                            cNameCombo.ValidValues.Add(rsCats.Fields.Item("Code").Value.ToString(), rsCats.Fields.Item("Name").Value.ToString());
                            rsCats.MoveNext();
                        }
                    }
                }

                if (cNameCombo.ValidValues.Count > 0)
                {
                    cNameCombo.SelectExclusive(0, BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadChoicesQueryNameCombo", ex);
            }
            finally
            {
                SboForm.Freeze(false);
                if (rsCats != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsCats);
            }
        }

        /// <summary>
        /// Get the query category
        /// </summary>
        /// <param name="sQueryCode"></param>
        /// <returns></returns>
        private string GetQueryCategory(string sQueryCode)
        {
            // Returns the CategoryId of the saved query with the given IntrnalKey, or an empty
            // string when no row is found or the query fails.
            log.Debug("Getting Query Category.");
            SAPbobsCOM.Recordset rsData = null;
            string sRetVal = string.Empty;
            try
            {
                StringBuilder strSQLBldr = new StringBuilder();
                strSQLBldr = new StringBuilder();
                strSQLBldr.Append("SELECT \"CategoryId\" AS \"Code\" ");
                strSQLBldr.Append("From OQCN QC ");
                strSQLBldr.Append("INNER JOIN OUQR QT ON QT.\"QCategory\" = QC.\"CategoryId\" ");
                strSQLBldr.Append("Where \"IntrnalKey\"='");
                strSQLBldr.Append(sQueryCode);
                strSQLBldr.Append("'");

                rsData = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsData.DoQuery(strSQLBldr.ToString());

                if (rsData.RecordCount > 0)
                {
                    sRetVal = rsData.Fields.Item("Code").Value.ToString();
                }
                return sRetVal;
            }
            catch (Exception ex)
            {
                HandleException("GetQueryCategory", ex);
                return string.Empty;
            }
            finally
            {
                if (rsData != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rsData);
            }
        }

        /// <summary>
        /// Looks through the application's menu XML for the menu whose String attribute equals the
        /// selected query's description, and activates it by its UniqueID. No match does nothing,
        /// and errors are reported.
        /// </summary>
        private void OpenQueryForm()
        {

            log.Debug("OpenQueryForm");
            XmlDocument oXDoc = null;
            XmlNode oXNode = null;
            try
            {
                string sMenuName = ecmbCQry.Selected.Description.ToString();
                string sMenusXml = SBO_Application.Menus.GetAsXML();
                oXDoc = new XmlDocument();
                oXDoc.LoadXml(sMenusXml);
                // The first menu whose String attribute matches is used, wherever it sits in the
                // menu tree.
                oXNode = oXDoc.SelectSingleNode("//Menu[@String='" + sMenuName + "']");
                if (oXNode != null)
                {
                    string sMenuId = oXNode.Attributes.GetNamedItem("UniqueID").InnerText;
                    SBO_Application.ActivateMenuItem(sMenuId);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
            finally
            {
                oXDoc = null;
                oXNode = null;
            }
        }
        #endregion


    }
}
