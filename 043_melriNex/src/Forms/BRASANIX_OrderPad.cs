using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using log4net;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects.B2B;
using melriNex.Utils;
using welnoTra.BLL.Objects;
using static welnoTra.DAL.welnoTraService;

namespace melriNex.Forms
{
    public class ZEDS_OrderPad : v33ParentSboForm
    {
        /// <summary>
        /// One logger shared by all instances, named after the type that GetCurrentMethod reports
        /// for the static initializer, so every Debug and Error call in this form logs under that
        /// type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string FORM_ID = "BRASANIX_OrderPad";

        #region Member variables

        //Order Pad 10 - user define tables
        private string UDT_PORTAL_CONFIG
        {
            // The table name is computed by UDTComplianceHelper on every read rather than stored;
            // SaveSettings uses it to open the user table that holds the serialized Config row for
            // each portal.
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }

        private string UDT_ORDERPADUDFS
        {
            // Name of the additional fields user table, also computed on every read. It is used in
            // the SQL built by LoadAdditionalFieldsMatrix, DeleteSelectedAdditionalField and
            // SaveAdditionalFieldOrder, and it is handed to every add/edit form this form opens,
            // so both forms work on the same table.
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_CPORDERPADUDFS"); }
        }

        private const string CUSTOMER_PORTAL_CONFIG = "ZCPCFG1";
        private const string EMPLOYEE_PORTAL_CONFIG = "ZQPCFG1";
        /// <summary>
        /// Decides which portal the form edits. It picks the load method in LoadSettings, the row
        /// key in SaveSettings, which folder and Available to Promise controls show, and which
        /// discount and checkout options appear. It is read while InitializeObject loads the
        /// screen, so the caller must set it before calling InitializeObject.
        /// </summary>
        public OrderPadConfigType ConfigType { get; set; }

        private const string TEMPLATECONTEXT_PRODUCTDETAILS = "ProductDetails";
        private const string TEMPLATECONTEXT_SEARCH = "Search";

        /// <summary>
        /// Caption for the QuickAdd checkbox; ConfigureEmployeePortalOrderPad fills {0} with a
        /// suffix that depends on ConfigType, so the caption names the category that belongs to the
        /// portal being edited.
        /// </summary>
        private const string QUICK_ADD_CHECK_CAPTION = "Enable QuickAdd Query (This is the query named 'QuickAdd' in the category 'B1WebAPI_{0}')";

        // XML field name
        private const string UDF_ZED_CONFIG = "U_zed_Config";

        // Object classes
        private OrderPadConfig Config { get; set; }

        #region Max Discount and UOP10 Member Variables

        /// <summary>
        /// Discount controls and their data source are shown only for the employee portal;
        /// ConfigureEmployeePortalOrderPad toggles their visibility and GetOrderPad reads them only
        /// in that case.
        /// </summary>
        private UserDataSource uDiscountDS;
        private Item itmlblMaxDis;
        private StaticText slblMaxDis;
        private Item itmlineDis;
        private EditText elineDis;
        private Item itmlblLineDis;
        private StaticText slblLineDis;

        /// <summary>
        /// Each control is kept as an Item and a typed specific object. The Item is used for
        /// visibility, enabled state and focus, and the specific object gives the typed value,
        /// caption or selection.
        /// </summary>
        private Item itmPadFld;
        private Item itmchDiscount;
        private CheckBox cchDiscount;
        private Folder fPadFld;
        private Item itmOPFld;
        private Folder fOPFld;
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;
        private Item itmDispInvChk;
        private CheckBox cDispInvChk;
        private Item itmDefBckLbl;
        private StaticText sDefBckLbl;
        
        private Item itmAllowBOLbl;
        private StaticText sAllowBOLbl;
        
        private Item itmAvlTrhLbl;
        private StaticText sAvlTrhLbl;
        private Item itmInvLockLbl;
        private StaticText sInvLockLbl;
        private Item itmQCatLbl;
        private StaticText sQCatLbl;

        private Item itmQueryLbl;
        private StaticText sQueryLbl;
        private Item itmAllowBOCbo;
        private ComboBox cAllowBOCbo;
        private Item itmQCatCbo;
        private ComboBox cQCatCbo;
        private Item itmQueryCbo;
        private ComboBox cQueryCbo;
        private Item itmAvlTrhTxt;
        private EditText eAvlTrhTxt;
        private Item itmQueryLnk;
        private LinkedButton lQueryLnk;
        private Item itmDummTxt;
        private EditText eDummTxt;

        /// <summary>
        /// Form data tables. DTHDR gets exactly one row in PopulateControls so that LoadComboQuery
        /// can clear its Query cell at index 0. OAFHDR and OAFLNS are refilled by SQL in
        /// LoadAdditionalFieldsMatrix and back the header and line matrices, using column names
        /// that match the SQL aliases.
        /// </summary>
        private DataTable dDTHDR;
        private DataTable dOAFHDR;
        private DataTable dOAFLNS;
        private UserDataSource uFolderDS;
        private UserDataSource uG_DINVAVL;
        private UserDataSource uAV_DINV;
        private UserDataSource uAV_QUERY;

        /// <summary>
        /// UIDs of data sources and items in the form layout. Each must match an ID defined there,
        /// because LoadScreen looks up every one of them by this exact string.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string USERDATASOURCE_FOLDERDS = "FolderDS";
        private const string USERDATASOURCE_G_DINVAVL = "G_DINVAVL";
        private const string USERDATASOURCE_AV_DINV = "AV_DINV";
        private const string DATACOLUMN_DTHDR_QUERY = "Query";
        private const string DATATABLE_OAFHDR = "OAFHDR";
        /// <summary>
        /// The header and line tables use identical column name strings, which is why the methods
        /// that accept either table index it with the OAFHDR constants only.
        /// </summary>
        private const string DATACOLUMN_OAFHDR_CODE = "Code";
        private const string DATACOLUMN_OAFHDR_FIELDNAME = "FieldName";
        private const string DATACOLUMN_OAFHDR_LABEL = "Label";
        private const string DATACOLUMN_OAFHDR_REQ = "Req";
        private const string DATACOLUMN_OAFHDR_ORDER = "Order";
        private const string DATATABLE_OAFLNS = "OAFLNS";
        private const string DATACOLUMN_OAFLNS_CODE = "Code";
        private const string DATACOLUMN_OAFLNS_FIELDNAME	= "FieldName";
        private const string DATACOLUMN_OAFLNS_LABEL = "Label";
        private const string DATACOLUMN_OAFLNS_REQ = "Req";
        private const string DATACOLUMN_OAFLNS_ORDER = "Order";
        private const string USERDATASOURCE_AV_QUERY = "AV_QUERY";
        private const string FOLDER_PADFLD = "PadFld";
        private const string FOLDER_OPFLD = "OPFld";
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        private const string CHECKBOX_DISPINVCHK = "DispInvChk";
        private const string STATICTEXT_DEFBCKLBL = "DefBckLbl";
        private const string STATICTEXT_ALLOWBOLBL = "AllowBOLbl";
        private const string STATICTEXT_AVLTRHLBL = "AvlTrhLbl";
        private const string STATICTEXT_INVLOCKLBL = "InvLockLbl";
        private const string STATICTEXT_QCATLBL = "QCatLbl";
        private const string STATICTEXT_QUERYLBL = "QueryLbl";
        private const string COMBOBOX_ALLOWBOCBO = "AllowBOCbo";
        private const string COMBOBOX_QCATCBO = "QCatCbo";
        private const string COMBOBOX_QUERYCBO = "QueryCbo";
        private const string EDITTEXT_AVLTRHTXT = "AvlTrhTxt";
        private const string LINKEDBUTTON_QUERYLNK = "QueryLnk";
        private const string EDITTEXT_DUMMTXT = "DummTxt";

        #endregion

        #region Order Pad Variables

        /// <summary>
        /// User data sources behind the order pad checkboxes. Each holds "Y" or "N"; SetOrderPad
        /// writes them from Config and GetOrderPad reads them back into Config.
        /// </summary>
        private UserDataSource uO_EPDS;
        private UserDataSource uO_ECADS;
        private UserDataSource uO_ECADTS;
        private UserDataSource uO_ACREOR;
        private UserDataSource uO_ACREQT;
        private UserDataSource uO_AEDOR;
        private UserDataSource uO_ACANQT;
        private UserDataSource uO_ACANOR;
        private UserDataSource uO_AEDQT;
        private UserDataSource uO_NUNODS;
        private UserDataSource uO_NSEODS;
        private UserDataSource uO_NISEODS;
        private UserDataSource uO_EXSLTDS;
        private UserDataSource uO_SOCXDS;
        private UserDataSource uO_NAOPFDS;
        private UserDataSource uO_EQAQRY;
        private UserDataSource uO_SMPCHK;
        private UserDataSource uO_UOP10;
        private UserDataSource uO_TXTLNS;

        private const string USERDATASOURCE_O_EPDS = "O_EPDS";
        private const string USERDATASOURCE_O_ECADS = "O_ECADS";
        private const string USERDATASOURCE_O_ECADTS = "O_ECADTS";
        private const string USERDATASOURCE_O_ACREOR = "O_ACREOR";
        private const string USERDATASOURCE_O_ACREQT = "O_ACREQT";
        private const string USERDATASOURCE_O_AEDOR = "O_AEDOR";
        private const string USERDATASOURCE_O_ACNQT = "O_ACNQT";
        private const string USERDATASOURCE_O_ACNOR = "O_ACNOR";
        private const string USERDATASOURCE_O_AEDQT = "O_AEDQT";
        private const string USERDATASOURCE_O_NUNODS = "O_NUNODS";
        private const string USERDATASOURCE_O_NSEODS = "O_NSEODS";
        private const string USERDATASOURCE_O_NISEODS = "O_NISEODS";
        private const string USERDATASOURCE_O_EXSLTDS = "O_EXSLTDS";
        private const string USERDATASOURCE_O_SOCXDS = "O_SOCXDS";
        private const string USERDATASOURCE_O_NAOPFDS = "O_NAOPFDS";
        private const string USERDATASOURCE_O_EQAQRY = "O_EQAQRY";
        private const string USERDATASOURCE_O_SMPCHKOUT = "uO_SMCK";
        private const string USERDATASOURCE_O_UOP10 = "O_UOP10";
        private const string USERDATASOURCE_O_ENABLETEXTLINES = "uO_TXTLNS";
        private const string CHECKBOX_ENABLE_TEXTLINES = "cbTxtLns";
        private const string STATICTEXT_O_ORDTYPLB = "O_OrdTypLb";
        private const string STATICTEXT_O_NOTLB = "O_NotLb";
        private const string STATICTEXT_O_OP10LB = "O_Op10Lb";
        private const string COMBOBOX_O_ORDERTYP = "O_OrderTyp";
        private const string CHECKBOX_O_ENBLPREV = "O_EnblPrev";
        private const string CHECKBOX_O_EBLCUSTA = "O_EblCustA";
        private const string STATICTEXT_O_DFTTXLBL = "O_DftTxLbl";
        private const string COMBOBOX_O_DFTTAXCO = "O_DftTaxCo";
        private const string CHECKBOX_O_NTFYUSR = "O_NtfyUsr";
        private const string CHECKBOX_O_NTFYSLEM = "O_NtfySlEm";
        private const string CHECKBOX_O_NTFYINSS = "O_NtfyInsS";
        private const string STATICTEXT_O_INSSLSLB = "O_InsSlsLb";
        private const string EDITTEXT_O_INSSLSEM = "O_InsSlsEm";
        private const string CHECKBOX_O_ENBORDPA = "O_EnbOrdPa";
        private const string CHECKBOX_O_STPORDCR = "O_StpOrdCr";
        private const string CHECKBOX_O_NTFYADMF = "O_NtfyAdmF";
        private const string STATICTEXT_O_ADMEMLLB = "O_AdmEmlLb";
        private const string EDITTEXT_O_ADMEML = "O_AdmEml";
        private const string CHECKBOX_O_ALLOWOR = "O_AllowOr";
        private const string CHECKBOX_O_ALLOWQT = "O_AllowQt";
        private const string CHECKBOX_O_ALLOWCANCELORDER = "O_CancOr";
        private const string CHECKBOX_O_ALLOWCANCELQT = "O_CancQt";
        private const string CHECKBOX_O_EDITOR = "O_EditOr";
        private const string CHECKBOX_O_EDITQT = "O_EditQt";
        private const string CHECKBOX_O_EQAQ = "O_Eqaq";
        private const string CHECKBOX_O_SMPCHKOUT = "O_SMCK";
        private const string BUTTON_O_HELPB = "O_HelpB";
        private const string CHECKBOX_CHDISCOUNT = "chDiscount";
        private const string EDITTEXT_ORDERDIS = "orderDis";
        private const string STATICTEXT_LBLMAXDIS = "lblMaxDis";
        private const string EDITTEXT_LINEDIS = "lineDis";
        private const string STATICTEXT_LBLLINEDIS = "lblLineDis";
        private const string CHECKBOX_O_UOP10 = "O_Uop10";
        private const string STATICTEXT_OAFHDRLBL = "OAFHDRlbl";
        private const string MATRIX_AFHDRMTX = "AFHdrMtx";
        private const string MATRIXCOLUMN_AFHDRMTX_BLANK = "V_-1";
        private const string MATRIXCOLUMN_AFHDRMTX_CODE = "Code";
        private const string MATRIXCOLUMN_AFHDRMTX_FIELDNAME = "FieldName";
        private const string MATRIXCOLUMN_AFHDRMTX_LABEL = "Label";
        private const string MATRIXCOLUMN_AFHDRMTX_REQ = "Req";
        private const string MATRIXCOLUMN_AFHDRMTX_ORDER = "Order";
        private const string BUTTON_ADDAFHBTN = "AddAFHBtn";
        private const string BUTTON_DELAFHBTN = "DelAFHBtn";
        private const string BUTTON_UPAFHBTN = "UpAFHBtn";
        private const string BUTTON_DWNAFHBTN = "DwnAFHBtn";
        private const string STATICTEXT_OAFLNSLBL = "OAFLNSlbl";
        private const string MATRIX_AFLNSMTX = "AFLnsMtx";
        private const string MATRIXCOLUMN_AFLNSMTX_BLANK = "V_-1";
        private const string MATRIXCOLUMN_AFLNSMTX_CODE = "Code";
        private const string MATRIXCOLUMN_AFLNSMTX_FIELDNAME = "FieldName";
        private const string MATRIXCOLUMN_AFLNSMTX_LABEL = "Label";
        private const string MATRIXCOLUMN_AFLNSMTX_REQ = "Req";
        private const string MATRIXCOLUMN_AFLNSMTX_ORDER = "Order";
        private const string BUTTON_ADDAFLBTN = "AddAFLBtn";
        private const string BUTTON_DELAFLBTN = "DelAFLBtn";
        private const string BUTTON_UPAFLBTN = "UpAFLBtn";
        private const string BUTTON_DWNAFLBTN = "DwnAFLBtn";
        private const string USERDATASOURCE_DISCOUNTDS = "DiscountDS";
        private const string CHECKBOX_EblCustT = "O_EblCustT";

        private Item itmO_OrdTypLb;
        private StaticText sO_OrdTypLb;
        private Item itmO_NotLb;
        private StaticText sO_NotLb;
        private Item itmO_Op10Lb;
        private StaticText sO_Op10Lb;
        private Item itmO_OrderTyp;
        private ComboBox cO_OrderTyp;
        private Item itmO_EnblPrev;
        private CheckBox cO_EnblPrev;
        private Item itmO_EblCustA;
        private CheckBox cO_EblCustA;
        private Item itmO_DftTxLbl;
        private StaticText sO_DftTxLbl;
        private Item itmO_DftTaxCo;
        private ComboBox cO_DftTaxCo;
        private Item itmO_NtfyUsr;
        private CheckBox cO_NtfyUsr;
        private Item itmO_NtfySlEm;
        private CheckBox cO_NtfySlEm;
        private Item itmO_NtfyInsS;
        private CheckBox cO_NtfyInsS;
        private Item itmO_InsSlsLb;
        private StaticText sO_InsSlsLb;
        private Item itmO_InsSlsEm;
        private EditText eO_InsSlsEm;
        private Item itmO_EnbOrdPa;
        private CheckBox cO_EnbOrdPa;
        private Item itmO_StpOrdCr;
        private CheckBox cO_StpOrdCr;
        private Item itmO_NtfyAdmF;
        private CheckBox cO_NtfyAdmF;
        private Item itmO_AdmEmlLb;
        private StaticText sO_AdmEmlLb;
        private Item itmO_AdmEml;
        private EditText eO_AdmEml;

        private Item itmO_AllowOr;
        private CheckBox cO_AllowOr;
        private Item itmO_AllowQt;
        private CheckBox cO_AllowQt;
        private Item itmO_AllowCancellingQt;
        private CheckBox cO_AllowCancellingQt;
        private Item itmO_AllowCancellingOr;
        private CheckBox cO_AllowCancellingOr;
        private Item itmO_EditOr;
        private CheckBox cO_EditOr;
        private Item itmO_EditQt;
        private CheckBox cO_EditQt;
        private Item itmO_Eqaq;
        private CheckBox cO_Eqaq;
        private Item itmO_SmpChkOut;
        private Item itmorderDis;
        private EditText eorderDis;
        private CheckBox cO_SmpChkOut;
        private Item itmO_HelpB;
        private Button bO_HelpB;
        private Item itmO_Uop10;
        private CheckBox cO_Uop10;
        private Item itmOAFHDRlbl;
        private StaticText sOAFHDRlbl;
        private Item itmAFHdrMtx;
        private Matrix mAFHdrMtx;
        private Item itmAddAFHBtn;
        private Button bAddAFHBtn;
        private Item itmDelAFHBtn;
        private Button bDelAFHBtn;
        private Item itmUpAFHBtn;
        private Button bUpAFHBtn;
        private Item itmDwnAFHBtn;
        private Button bDwnAFHBtn;
        private Item itmOAFLNSlbl;
        private StaticText sOAFLNSlbl;
        private Item itmAFLnsMtx;
        private Matrix mAFLnsMtx;
        private Item itmAddAFLBtn;
        private Button bAddAFLBtn;
        private Item itmDelAFLBtn;
        private Button bDelAFLBtn;
        private Item itmUpAFLBtn;
        private Button bUpAFLBtn;
        private Item itmDwnAFLBtn;
        private Button bDwnAFLBtn;
        private Item itmEblCustT;
        private CheckBox cbEblCustT;

        /// <summary>
        /// Available to promise
        /// </summary>
        private UserDataSource uEnbATP;
        /// <summary>
        /// Hold the Available to Promise validation level, category and query.
        /// LoadAvailableToPromiseOptions fills them and GetOrderPad reads them, both only for the
        /// employee portal.
        /// </summary>
        private UserDataSource uDSValLevel;
        private UserDataSource uDSATPQueryCat;
        private UserDataSource uDSATPQuery;

        private const string USERDATASOURCE_DSAVAILABLETOPROMISE = "EnAvlProm";
        private const string USERDATASOURCE_DSVALIDATIONLEVEL = "DSValLev";
        private const string USERDATASOURCE_DSATPQUERYCAT = "DSATPCat";
        private const string USERDATASOURCE_DSATPQUERY = "DSATPQry";

        private const string CHECKBOX_CHKENABLEATP = "chkATP";
        private const string COMBOBOX_CBVALIDATIONLEVEL = "cbValLev";
        private const string COMBOBOX_CBATPCAT = "cbATPCat";
        private const string COMBOBOX_CBATPQUERY = "cbATPQuery";
        private const string LINKEDBUTTON_LKBATPQRY = "lkbATPQry";
        private const string EDITTEXT_QUERYATPDESC = "txATPDesc";
        private const string STATICTEXT_LBLVALLEV = "lbValLev";
        private const string STATICTEXT_LBLATPQRY = "lbATPQry";
        private const string STATICTEXT_LBLATPCAT = "lbATPCat";
        private const string STATICTEXT_LBLATPQUERY = "lbATPQuery";
        private const string ATP_BORDER = "PrmBorder";

        private Item itmchkEnATP;
        private CheckBox cchkEnATP;
        private Item itmcbValLevel;
        private ComboBox ccbValLevel;
        private Item itmcbATPCat;
        private ComboBox ccbATPCat;
        private Item itmcbATPQuery;
        private ComboBox ccbATPQuery;
        private Item itmTxtATPDesc;
        private EditText eTxtATPDesc;
        private Item itmLkbATPQry;
        private LinkedButton lLkbATPQry;

        /// <summary>
        /// Labels and the border are kept only as Item references, because the code only toggles
        /// their visibility in HideAvailableToPromise and ShowAvailableToPromise.
        /// </summary>
        private Item itmValLev;
        private Item itmATPQry;
        private Item itmATPCat;
        private Item itmATPQuery;
        private Item itmPrmBorder;

        private Item itmChkEblTxtLns;
        private CheckBox cChkEblTxtLns;

        #endregion

        private string sBaseURLFromCPConfig = string.Empty;

        /// <summary>
        /// Optional callback supplied through InitializeObjectWithCallback. OnFormClose invokes it
        /// when the form closes, before Release nulls the COM fields.
        /// </summary>
        System.Action UpdateFromConfig = null;

        #endregion

        #region Licenses

        private bool HasB2BLicense
        {
            // Each license property asks LicenseHelper again on every read and caches nothing, so
            // SetOrderPad and GetOrderPad each trigger their own B2B license check.
            get { return LicenseHelper.CheckApplicationLicense(SBO_Company, B2B_APPLICATION, SBO_Application); }
        }

        private bool HasOrderPadLicense
        {
            get { return LicenseHelper.CheckApplicationLicense(SBO_Company, ORDERPAD_APPLICATION, SBO_Application); }
        }

        private bool HasCustomerPortalLicense
        {
            get { return LicenseHelper.CheckApplicationLicense(SBO_Company, CUSTOMER_PORTAL_APPLICATION, SBO_Application); }
        }

        private bool HasEmployeePortalLicense
        {
            get { return LicenseHelper.CheckApplicationLicense(SBO_Company, EMPLOYEE_PORTAL_APPLICATION, SBO_Application); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Does nothing. All setup happens in InitializeObject, which must run before any event
        /// handler, because the handlers use the fields that LoadScreen binds.
        /// </summary>
        public ZEDS_OrderPad()
        {
        }

        #endregion

        #region Override methods

        /// <summary>
        /// This function handle the form initialization
        /// </summary>
        /// <param name="ParentAddOn"></param>
        /// <param name="FormUID"></param>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise BRASANIX_OrderPad Form.");

            // FORM_ID is assigned as the form's XML name before the inherited InitializeObject
            // runs with the simple form type.
            FormXMLFile = FORM_ID;

            InitializeObject(ParentAddOn, enSboFormTypes.TypeSimple, FormUID);

            string ns = this.GetType().Namespace;
            // Removes ".Forms" (6 characters) from the namespace to get the add-on root. For
            // example "melriNex.Forms" becomes "melriNex", and the registry key becomes
            // "<UniqueID>;melriNex".
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Registers this instance in the parent add-on's SBOForms. The key is the form's
            // UniqueID and the add-on root joined by a semicolon, and it can only be built after
            // the inherited InitializeObject has created SboForm.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // Binding and population run last, once SboForm exists and the form is registered.
            LoadScreen();
        }

        /// <summary>
        /// Initializes the form and registers a callback run when the form closes
        /// </summary>
        /// <param name="parentAddOn"></param>
        /// <param name="FormUID"></param>
        /// <param name="Callback"></param>
        public void InitializeObjectWithCallback(v33ParentSboAddOn parentAddOn, string FormUID, System.Action Callback)
        {
            // The callback is stored before initialization, so it is already in place even if the
            // form closes straight after loading.
            UpdateFromConfig = Callback;
            InitializeObject(parentAddOn, FormUID);
        }

        /// <summary>
        /// This function load the screen fields and populate the initial data
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading BRASANIX_OrderPad screen items.");

            #region User Data Sources

            #region Folder user data source

            // Data sources are fetched first and items after them. Every field is assigned before
            // PopulateControls, which reads and writes them.
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);

            #endregion

            #region Discount settings user data source

            // These three data tables must exist in the form layout; DTHDR has no rows at this
            // point.
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dOAFHDR = SboForm.DataSources.DataTables.Item(DATATABLE_OAFHDR);
            dOAFLNS = SboForm.DataSources.DataTables.Item(DATATABLE_OAFLNS);

            #endregion

            #region Inventory availability user data source

            uG_DINVAVL = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_G_DINVAVL);
            uAV_DINV = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AV_DINV);
            uAV_QUERY = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AV_QUERY);

            #endregion

            #region Order Pad - User data source

            uO_EPDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_EPDS);
            uO_ECADS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ECADS);
            uO_ECADTS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ECADTS);
            uO_ACREOR = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ACREOR);
            uO_ACREQT = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ACREQT);
            uO_AEDOR = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_AEDOR);
            uO_ACANQT = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ACNQT);
            uO_ACANOR = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ACNOR);
            uO_AEDQT = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_AEDQT);

            uDiscountDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DISCOUNTDS);
            
            uO_NUNODS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_NUNODS);
            uO_NSEODS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_NSEODS);
            uO_NISEODS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_NISEODS);
            uO_EXSLTDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_EXSLTDS);
            uO_SOCXDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_SOCXDS);
            uO_NAOPFDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_NAOPFDS);
            uO_EQAQRY = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_EQAQRY);
            uO_SMPCHK = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_SMPCHKOUT);
            uO_UOP10 = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_UOP10);
            uO_TXTLNS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_O_ENABLETEXTLINES);
            #endregion
            #endregion

            #region Get controls

            #region Folders

            // PadFld is selected once loading is done. OPFld holds the additional field matrices
            // and is made visible only for the customer portal.
            itmPadFld = SboForm.Items.Item(FOLDER_PADFLD);
            fPadFld = (Folder)(itmPadFld.Specific);
            itmOPFld = SboForm.Items.Item(FOLDER_OPFLD);
            fOPFld = (Folder)(itmOPFld.Specific);

            #endregion

            #region Ok / Cancel buttons

            // Button 1 is intercepted in HANDLE_ITEM_EVENT_BEFORE so that it saves in update mode;
            // button 2 is never blocked.
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = (Button)(itm1.Specific);
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = (Button)(itm2.Specific);

            #endregion

            #region Inventory availability settings

            itmDispInvChk = SboForm.Items.Item(CHECKBOX_DISPINVCHK);
            cDispInvChk = (CheckBox)(itmDispInvChk.Specific);

            itmDefBckLbl = SboForm.Items.Item(STATICTEXT_DEFBCKLBL);
            sDefBckLbl = (StaticText)(itmDefBckLbl.Specific);

            itmAllowBOLbl = SboForm.Items.Item(STATICTEXT_ALLOWBOLBL);
            sAllowBOLbl = (StaticText)(itmAllowBOLbl.Specific);

            itmAvlTrhLbl = SboForm.Items.Item(STATICTEXT_AVLTRHLBL);
            sAvlTrhLbl = (StaticText)(itmAvlTrhLbl.Specific);

            itmInvLockLbl = SboForm.Items.Item(STATICTEXT_INVLOCKLBL);
            sInvLockLbl = (StaticText)(itmInvLockLbl.Specific);

            itmQCatLbl = SboForm.Items.Item(STATICTEXT_QCATLBL);
            sQCatLbl = (StaticText)(itmQCatLbl.Specific);

            #endregion

            #region Discount settings

            itmchDiscount = SboForm.Items.Item(CHECKBOX_CHDISCOUNT);
            cchDiscount = (CheckBox)(itmchDiscount.Specific);

            itmorderDis = SboForm.Items.Item(EDITTEXT_ORDERDIS);
            eorderDis = (EditText)(itmorderDis.Specific);

            itmlblMaxDis = SboForm.Items.Item(STATICTEXT_LBLMAXDIS);
            slblMaxDis = (StaticText)(itmlblMaxDis.Specific);

            itmlineDis = SboForm.Items.Item(EDITTEXT_LINEDIS);
            elineDis = (EditText)(itmlineDis.Specific);

            itmlblLineDis = SboForm.Items.Item(STATICTEXT_LBLLINEDIS);
            slblLineDis = (StaticText)(itmlblLineDis.Specific);

            #endregion

            #region Inventory availability combo boxes

            itmQueryLbl = SboForm.Items.Item(STATICTEXT_QUERYLBL);
            sQueryLbl = (StaticText)(itmQueryLbl.Specific);

            itmAllowBOCbo = SboForm.Items.Item(COMBOBOX_ALLOWBOCBO);
            cAllowBOCbo = (ComboBox)(itmAllowBOCbo.Specific);

            itmQCatCbo = SboForm.Items.Item(COMBOBOX_QCATCBO);
            cQCatCbo = (ComboBox)(itmQCatCbo.Specific);

            itmQueryCbo = SboForm.Items.Item(COMBOBOX_QUERYCBO);
            cQueryCbo = (ComboBox)(itmQueryCbo.Specific);

            itmAvlTrhTxt = SboForm.Items.Item(EDITTEXT_AVLTRHTXT);
            eAvlTrhTxt = (EditText)(itmAvlTrhTxt.Specific);

            itmQueryLnk = SboForm.Items.Item(LINKEDBUTTON_QUERYLNK);
            lQueryLnk = (LinkedButton)(itmQueryLnk.Specific);

            #endregion

            #region Used to disable the enabled controls

            // The dummy edit text gives EnableDisableInventoryAv somewhere to move focus before it
            // disables the availability controls.
            itmDummTxt = SboForm.Items.Item(EDITTEXT_DUMMTXT);
            eDummTxt = (EditText)(itmDummTxt.Specific);

            #endregion
           
            #region Order Pad - Controls

            // Each cast must match the item type in the layout; casting a specific object to the
            // wrong control interface throws an InvalidCastException and stops loading.
            itmO_OrdTypLb = SboForm.Items.Item(STATICTEXT_O_ORDTYPLB); 
            sO_OrdTypLb = (StaticText)(itmO_OrdTypLb.Specific);
            itmO_NotLb = SboForm.Items.Item(STATICTEXT_O_NOTLB); 
            sO_NotLb = (StaticText)(itmO_NotLb.Specific);
            itmO_Op10Lb = SboForm.Items.Item(STATICTEXT_O_OP10LB); 
            sO_Op10Lb = (StaticText)(itmO_Op10Lb.Specific);
            itmO_OrderTyp = SboForm.Items.Item(COMBOBOX_O_ORDERTYP); 
            cO_OrderTyp = (ComboBox)(itmO_OrderTyp.Specific);
            itmO_EnblPrev = SboForm.Items.Item(CHECKBOX_O_ENBLPREV); 
            cO_EnblPrev = (CheckBox)(itmO_EnblPrev.Specific);
            itmO_EblCustA = SboForm.Items.Item(CHECKBOX_O_EBLCUSTA); 
            cO_EblCustA = (CheckBox)(itmO_EblCustA.Specific);
            itmO_DftTxLbl = SboForm.Items.Item(STATICTEXT_O_DFTTXLBL); 
            sO_DftTxLbl = (StaticText)(itmO_DftTxLbl.Specific);
            itmO_DftTaxCo = SboForm.Items.Item(COMBOBOX_O_DFTTAXCO); 
            cO_DftTaxCo = (ComboBox)(itmO_DftTaxCo.Specific);
            itmO_NtfyUsr = SboForm.Items.Item(CHECKBOX_O_NTFYUSR); 
            cO_NtfyUsr = (CheckBox)(itmO_NtfyUsr.Specific);
            itmO_NtfySlEm = SboForm.Items.Item(CHECKBOX_O_NTFYSLEM); 
            cO_NtfySlEm = (CheckBox)(itmO_NtfySlEm.Specific);
            itmO_NtfyInsS = SboForm.Items.Item(CHECKBOX_O_NTFYINSS); 
            cO_NtfyInsS = (CheckBox)(itmO_NtfyInsS.Specific);
            itmO_InsSlsLb = SboForm.Items.Item(STATICTEXT_O_INSSLSLB); 
            sO_InsSlsLb = (StaticText)(itmO_InsSlsLb.Specific);
            itmO_InsSlsEm = SboForm.Items.Item(EDITTEXT_O_INSSLSEM); 
            eO_InsSlsEm = (EditText)(itmO_InsSlsEm.Specific);
            itmO_EnbOrdPa = SboForm.Items.Item(CHECKBOX_O_ENBORDPA); 
            cO_EnbOrdPa = (CheckBox)(itmO_EnbOrdPa.Specific);
            itmO_StpOrdCr = SboForm.Items.Item(CHECKBOX_O_STPORDCR); 
            cO_StpOrdCr = (CheckBox)(itmO_StpOrdCr.Specific);
            itmO_NtfyAdmF = SboForm.Items.Item(CHECKBOX_O_NTFYADMF); 
            cO_NtfyAdmF = (CheckBox)(itmO_NtfyAdmF.Specific);
            itmO_AdmEmlLb = SboForm.Items.Item(STATICTEXT_O_ADMEMLLB); 
            sO_AdmEmlLb = (StaticText)(itmO_AdmEmlLb.Specific);
            itmO_AdmEml = SboForm.Items.Item(EDITTEXT_O_ADMEML); 
            eO_AdmEml = (EditText)(itmO_AdmEml.Specific);
            itmO_AllowOr = SboForm.Items.Item(CHECKBOX_O_ALLOWOR); 
            cO_AllowOr = (CheckBox)(itmO_AllowOr.Specific);
            itmO_AllowQt = SboForm.Items.Item(CHECKBOX_O_ALLOWQT); 
            cO_AllowQt = (CheckBox)(itmO_AllowQt.Specific);
            itmO_AllowCancellingQt = SboForm.Items.Item(CHECKBOX_O_ALLOWCANCELQT); 
            cO_AllowCancellingQt = (CheckBox)(itmO_AllowCancellingQt.Specific);
            itmO_AllowCancellingOr = SboForm.Items.Item(CHECKBOX_O_ALLOWCANCELORDER); 
            cO_AllowCancellingOr = (CheckBox)(itmO_AllowCancellingOr.Specific);
            itmO_EditOr = SboForm.Items.Item(CHECKBOX_O_EDITOR); 
            cO_EditOr = (CheckBox)(itmO_EditOr.Specific);
            itmO_EditQt = SboForm.Items.Item(CHECKBOX_O_EDITQT); 
            cO_EditQt = (CheckBox)(itmO_EditQt.Specific);
            itmO_Eqaq = SboForm.Items.Item(CHECKBOX_O_EQAQ); 
            cO_Eqaq = (CheckBox)(itmO_Eqaq.Specific);
            itmO_SmpChkOut = SboForm.Items.Item(CHECKBOX_O_SMPCHKOUT); 
            cO_SmpChkOut = (CheckBox)(itmO_SmpChkOut.Specific);
            itmO_HelpB = SboForm.Items.Item(BUTTON_O_HELPB); 
            bO_HelpB = (Button)(itmO_HelpB.Specific);

            // Order Pad 10 checkbox, followed by two additional field blocks, each a label, a
            // matrix and add, delete, up and down buttons, one block for header fields and one for
            // line fields.
            itmO_Uop10 = SboForm.Items.Item(CHECKBOX_O_UOP10);
            cO_Uop10 = (CheckBox)(itmO_Uop10.Specific);
            itmOAFHDRlbl = SboForm.Items.Item(STATICTEXT_OAFHDRLBL) ;
            sOAFHDRlbl = (StaticText)(itmOAFHDRlbl.Specific);
            itmAFHdrMtx = SboForm.Items.Item(MATRIX_AFHDRMTX);
            mAFHdrMtx = (Matrix)(itmAFHdrMtx.Specific);
            itmAddAFHBtn = SboForm.Items.Item(BUTTON_ADDAFHBTN);
            bAddAFHBtn = (Button)(itmAddAFHBtn.Specific);
            itmDelAFHBtn = SboForm.Items.Item(BUTTON_DELAFHBTN);
            bDelAFHBtn = (Button)(itmDelAFHBtn.Specific);
            itmUpAFHBtn = SboForm.Items.Item(BUTTON_UPAFHBTN);
            bUpAFHBtn = (Button)(itmUpAFHBtn.Specific);
            itmDwnAFHBtn = SboForm.Items.Item(BUTTON_DWNAFHBTN);
            bDwnAFHBtn = (Button)(itmDwnAFHBtn.Specific);
            itmOAFLNSlbl = SboForm.Items.Item(STATICTEXT_OAFLNSLBL);
            sOAFLNSlbl = (StaticText)(itmOAFLNSlbl.Specific);
            itmAFLnsMtx = SboForm.Items.Item(MATRIX_AFLNSMTX);
            mAFLnsMtx = (Matrix)(itmAFLnsMtx.Specific);
            itmAddAFLBtn = SboForm.Items.Item(BUTTON_ADDAFLBTN);
            bAddAFLBtn = (Button)(itmAddAFLBtn.Specific);
            itmDelAFLBtn = SboForm.Items.Item(BUTTON_DELAFLBTN);
            bDelAFLBtn = (Button)(itmDelAFLBtn.Specific);
            itmUpAFLBtn = SboForm.Items.Item(BUTTON_UPAFLBTN);
            bUpAFLBtn = (Button)(itmUpAFLBtn.Specific);
            itmDwnAFLBtn = SboForm.Items.Item(BUTTON_DWNAFLBTN);
            bDwnAFLBtn = (Button)(itmDwnAFLBtn.Specific);
            itmEblCustT = SboForm.Items.Item(CHECKBOX_EblCustT);
            cbEblCustT = (CheckBox)(itmEblCustT.Specific);
            #endregion
            #region Available to Promise
            // Used for datasource link.
            uEnbATP = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSAVAILABLETOPROMISE);
            // These data sources carry the Available to Promise settings between the controls and
            // Config.
            uDSValLevel = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSVALIDATIONLEVEL);
            uDSATPQueryCat = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSATPQUERYCAT);
            uDSATPQuery = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSATPQUERY);

            // Query description
            itmTxtATPDesc = SboForm.Items.Item(EDITTEXT_QUERYATPDESC);
            eTxtATPDesc = (EditText)(itmTxtATPDesc.Specific);

            // Controls
            itmchkEnATP = SboForm.Items.Item(CHECKBOX_CHKENABLEATP);
            cchkEnATP = (CheckBox)(itmchkEnATP.Specific);
            itmcbValLevel = SboForm.Items.Item(COMBOBOX_CBVALIDATIONLEVEL);
            ccbValLevel = (ComboBox)(itmcbValLevel.Specific);
            itmcbATPCat = SboForm.Items.Item(COMBOBOX_CBATPCAT);
            ccbATPCat = (ComboBox)(itmcbATPCat.Specific);
            itmcbATPQuery = SboForm.Items.Item(COMBOBOX_CBATPQUERY);
            ccbATPQuery = (ComboBox)(itmcbATPQuery.Specific);
            itmLkbATPQry = SboForm.Items.Item(LINKEDBUTTON_LKBATPQRY);
            lLkbATPQry = (LinkedButton)(itmLkbATPQry.Specific);

            // Labels
            itmValLev = SboForm.Items.Item(STATICTEXT_LBLVALLEV);
            itmATPQry = SboForm.Items.Item(STATICTEXT_LBLATPQRY);
            itmATPCat = SboForm.Items.Item(STATICTEXT_LBLATPCAT);
            itmATPQuery = SboForm.Items.Item(STATICTEXT_LBLATPQUERY);

            // BOx border
            itmPrmBorder = SboForm.Items.Item(ATP_BORDER);
            #endregion

            // The text lines checkbox is shown only for the employee portal, by
            // ConfigureEmployeePortalOrderPad.
            itmChkEblTxtLns = SboForm.Items.Item(CHECKBOX_ENABLE_TEXTLINES);
            cChkEblTxtLns = (CheckBox)(itmChkEblTxtLns.Specific);

            #endregion

            // Population runs only after every field above is bound, because it reads and writes
            // all of them.
            PopulateControls();
        }

        /// <summary>
        /// Populates the controls with the current settings
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating BRASANIX_OrderPad controls.");

            try
            {
                // Checks the licensing database first. The catch below closes the form only when
                // an exception carries exactly the message "LicensingDBConnectionFailed".
                LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application, string.Empty);

                // Freezes drawing while many controls change. The success path unfreezes at the
                // end, and the general catch unfreezes before it reports the error.
                SboForm.Freeze(true);

                // Adds a single row to DTHDR so that LoadComboQuery can write its Query cell at
                // row index 0.
                dDTHDR.Rows.Add(1);

                // Combo boxes get their valid values before LoadSettings, because SetAvailability
                // and SetOrderPad select entries by value and can only select values that already
                // exist.
                LoadComboxAllowBackOrders();
                LoadComboQueryCategory();
                LoadComboOrderType();
                LoadComboDefaultTaxCode();
                // LoadSettings fills Config. SetupAvailableToPromise reads Config later, so it
                // must come after this call.
                LoadSettings();
                LoadIcons();
                // Runs after the settings are loaded, so the inventory controls are enabled or
                // disabled to match the display inventory checkbox as it stands after loading.
                EnableDisableInventoryAv();

                fPadFld.Select();

                // Shows or hides the Available to Promise section depending on ConfigType and, for
                // the employee portal, fills it from Config.
                SetupAvailableToPromise();

                // Needs ConfigType; shows the additional fields folder and loads its matrices.
                ConfigureAdditionalFields();

                // The form ends in OK mode, so BUTTON_1_PRESSED_EVENT_BEFORE saves only after
                // something has put the form into update mode.
                SboForm.Mode = BoFormMode.fm_OK_MODE;
                SboForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Only an exception whose message equals this literal closes the form; any other
                // error leaves the form open and is reported to the user.
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    SboForm.Freeze(false);
                    HandleException("Error populating form", ex);
                }
            }
        }

        /// <summary>
        /// Release COM objects
        /// </summary>
        private void Release()
        {
            try
            {
                // Collects every non-public instance field by reflection, so UI fields added to
                // this class later are released without any change here.
                FieldInfo[] fis = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (FieldInfo fi in fis)
                {
                    // Matches on the declared type's full name, so Item, CheckBox, Matrix,
                    // DataTable, UserDataSource and the other UI API types qualify, while
                    // SAPbobsCOM types and plain values do not.
                    if (fi.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = fi.GetValue(this);
                        if (fieldValue != null)
                        {
                            // Each non-null COM reference is released and the field is set to
                            // null. After Release any code that touches these fields gets null;
                            // Release runs only on et_FORM_CLOSE.
                            Marshal.ReleaseComObject(fi.GetValue(this));
                            fi.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure stops the loop at that field and is only logged, not shown to the
                // user.
                string message = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(message, ex);
            }
        }

        /// <summary>
        /// Handle form's exceptions.
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ex"></param>
        private void HandleException(string Message, Exception ex)
        {
            // Logs a new exception wrapping the original, so the log entry carries both the
            // context message and the original exception with its stack.
            log.Error(new Exception(Message, ex));

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null) sb.Append(": ");

            // Walks the InnerException chain. For example, the message "Error populating form"
            // with an outer "A" and an inner "B" gives "Error populating form: A; B; ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // Shows the same text in the status bar and in a modal message box with a single Ok
            // button, so the call blocks until the user dismisses it.
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// This function handle the item pre events
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // Only presses of button 1, button 2 and the display inventory checkbox have
                // before-handlers. Their return value becomes BubbleEvent, and false stops the
                // platform from processing the press.
                if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED)
                {
                    switch (pVal.ItemUID)
                    {
                        case BUTTON_1:
                            BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        case BUTTON_2:
                            BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        case CHECKBOX_DISPINVCHK:
                            BubbleEvent = CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        default:
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                            break;
                    }
                }
                else
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
            catch (Exception ex)
            {
                // After an exception BubbleEvent is left as it was when the exception occurred;
                // the error is reported to the user.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// This function handle the item post events
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                // Dispatches after-events first by event type and then by item UID; each handler's
                // return value is assigned to BubbleEvent.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_CHKENABLEATP:
                                BubbleEvent = CHECKBOX_CHECKBOX_CHKENBATP_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_O_UOP10:
                                BubbleEvent = CHECKBOX_CHECKBOX_CHKUOP10_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_LKBATPQRY:
                                BubbleEvent = LINKEDBUTTON_LKBATPQRY_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_O_HELPB:
                                BubbleEvent = BUTTON_O_HELPB_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDAFHBTN:
                                BubbleEvent = BUTTON_ADDAFHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELAFHBTN:
                                BubbleEvent = BUTTON_DELAFHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPAFHBTN:
                                BubbleEvent = BUTTON_UPAFHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNAFHBTN:
                                BubbleEvent = BUTTON_DWNAFHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_ADDAFLBTN:
                                BubbleEvent = BUTTON_ADDAFLBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELAFLBTN:
                                BubbleEvent = BUTTON_DELAFLBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPAFLBTN:
                                BubbleEvent = BUTTON_UPAFLBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNAFLBTN:
                                BubbleEvent = BUTTON_DWNAFLBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_DISPINVCHK:
                                BubbleEvent = CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_QUERYLNK:
                                BubbleEvent = LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // Only the two category combos react to a selection; a combo select on any
                    // other item falls through without changing BubbleEvent.
                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_QCATCBO:
                                BubbleEvent = COMBOBOX_QCATCBO_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CBATPCAT:
                                BubbleEvent = COMBOBOX_CBATPCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // Link arrows in the header and line matrices open the add/edit form for the
                    // clicked row.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_AFHDRMTX:
                                BubbleEvent = MATRIX_AFHDRMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case MATRIX_AFLNSMTX:
                                BubbleEvent = MATRIX_AFLNSMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    // On close the optional callback runs first, then Release frees this form's UI
                    // COM fields, and the close is allowed to proceed.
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

        #endregion
        /// <summary>
        /// Shows the additional fields folder only for the customer portal and loads the header and
        /// line matrices only in that case; for the employee portal the matrices stay empty.
        /// </summary>
        private void ConfigureAdditionalFields()
        {
            itmOPFld.Visible = ConfigType == OrderPadConfigType.CustomerPortal;

            if (ConfigType == OrderPadConfigType.CustomerPortal)
            {
                LoadAdditionalFieldsMatrix(LOCATION_HEADER);
                LoadAdditionalFieldsMatrix(LOCATION_LINE);
            }
        }
        /// <summary>
        /// Setup Available To Promise section
        /// </summary>
        private void SetupAvailableToPromise()
        {
            // Available to Promise applies only to the employee portal.
            // LoadAvailableToPromiseOptions needs Config, which PopulateControls has already
            // loaded through LoadSettings.
            if (ConfigType == OrderPadConfigType.EmployeePortal)
            {
                ShowAvailableToPromise();
                LoadAvailableToPromiseOptions();
            }
            else
                HideAvailableToPromise();
        }

        /// <summary>
        /// Hide Available to Promise controls
        /// </summary>
        private void HideAvailableToPromise()
        {
            // Hides the ten Available to Promise items, labels and border together;
            // ShowAvailableToPromise sets the same ten items visible, and the query link button is
            // left unchanged by both.
            itmchkEnATP.Visible = false;
            itmcbValLevel.Visible = false;
            itmcbATPCat.Visible = false;
            itmcbATPQuery.Visible = false;
            itmTxtATPDesc.Visible = false;
            itmValLev.Visible = false;
            itmATPQry.Visible = false;
            itmATPCat.Visible = false;
            itmATPQuery.Visible = false;
            itmPrmBorder.Visible = false;
        }

        /// <summary>
        /// Show Available To Promise controls
        /// </summary>
        private void ShowAvailableToPromise()
        {
            itmchkEnATP.Visible = true;
            itmcbValLevel.Visible = true;
            itmcbATPCat.Visible = true;
            itmcbATPQuery.Visible = true;
            itmTxtATPDesc.Visible = true;
            itmValLev.Visible = true;
            itmATPQry.Visible = true;
            itmATPCat.Visible = true;
            itmATPQuery.Visible = true;
            itmPrmBorder.Visible = true;
        }

        /// <summary>
        /// Icons come from the shared ImageIcons: help on the help button, and plus, minus, down
        /// and up on both sets of matrix buttons.
        /// </summary>
        private void LoadIcons()
        {
            bO_HelpB.Image = Objects.ImageIcons.HelpIcon;
            bAddAFHBtn.Image = Objects.ImageIcons.PlusIcon;
            bDelAFHBtn.Image = Objects.ImageIcons.MinusIcon;
            bDwnAFHBtn.Image = Objects.ImageIcons.DownIcon;
            bUpAFHBtn.Image = Objects.ImageIcons.UpIcon;
            bAddAFLBtn.Image = Objects.ImageIcons.PlusIcon;
            bDelAFLBtn.Image = Objects.ImageIcons.MinusIcon;
            bDwnAFLBtn.Image = Objects.ImageIcons.DownIcon;
            bUpAFLBtn.Image = Objects.ImageIcons.UpIcon;
        }

        /// <summary>
        /// The events HANDLE_EXPLICIT_ITEM_EVENT_BEFORE and HANDLE_EXPLICIT_ITEM_EVENT_AFTER are being used
        /// to handle the current form item events. If the current form doesn't handle any items these must be left
        /// as they are. Do not delete these events unless the current form will handle item events.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every before-event that has no handler of its own bubble.
            BubbleEvent = true;
        }

        /// <summary>
        /// The events HANDLE_EXPLICIT_ITEM_EVENT_BEFORE and HANDLE_EXPLICIT_ITEM_EVENT_AFTER are being used
        /// to handle the current form item events. If the current form doesn't handle any items these must be left
        /// as they are. Do not delete these events unless the current form will handle item events.
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="pVal"></param>
        /// <param name="BubbleEvent"></param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Likewise for after-events: the platform continues with its default handling.
            BubbleEvent = true;
        }

        #region Button 1 and Button 2

        /// <summary>
        /// Saves the settings when the form is in update mode
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            try
            {
                // In update mode the press is handled here. Settings are saved and, on success,
                // the form returns to OK mode so the next press goes through to the platform.
                if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    if (SaveSettings())
                        SboForm.Mode = BoFormMode.fm_OK_MODE;

                    // Returns false even when saving succeeds, so this press never reaches the
                    // platform's default handling; a failed save leaves the form in update mode
                    // with the edits intact.
                    return false;
                }

                // Outside update mode the press proceeds normally.
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
                // Any exception cancels the press.
                return false;
            }
        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Cancel Button pre events
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Button 2 is never blocked; when the form then closes, et_FORM_CLOSE runs the
            // callback and Release.
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Checkbox Display Inventory Pre Event
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Lets the checkbox change go through; the dependent controls are updated in the
            // after-event.
            log.Debug("CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Checkbox Display Inventory Post Event
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER");
            // Re-evaluates which inventory availability controls are enabled now that the checkbox
            // has changed state.
            EnableDisableInventoryAv();
            return true;
        }

        #endregion

        #region Availability ComboBoxes

        /// <summary>
        /// Combo Category Post Event
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool COMBOBOX_QCATCBO_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_QCATCBO_COMBOSELECT_EVENT_AFTER");
            // Uses the selected category value as the filter; LoadComboQuery also clears the query
            // chosen before, so a new category starts with no query selected.
            SboForm.Freeze(true);
            LoadComboQuery((cQCatCbo.Selected.Value.ToString()));
            SboForm.Freeze(false);
            return true;
        }

        #endregion

        #region QueryLnk

        /// <summary>
        /// Opens SBO query link.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER");
            // Opens the platform query whose menu entry text equals the selected query's
            // description.
            OpenQueryForm();
            return true;
        }

        #endregion

        #region Button Help

        public bool BUTTON_O_HELPB_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_O_HELPB_PRESSED_EVENT_AFTER");

            // Process.Start hands the help address to the operating system, which opens it with
            // the default handler; any failure is reported and the press returns false.
            try
            {
                // Weblink to help page
                System.Diagnostics.Process.Start(HELP_URL);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening help page.", ex);
                return false;
            }
        }
        #endregion

        #region Additional Fields Button

        public bool MATRIX_AFHDRMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_AFHDRMTX_LINK_PRESSED_EVENT_AFTER");

            string aFieldCode = string.Empty;
            string fieldName = string.Empty;
            int row = 0;

            try
            {
                // pVal.Row is the 1-based matrix row while the data table is 0-based, so clicking
                // row 3 reads the code and field name at index 2.
                row = pVal.Row;
                aFieldCode = dOAFHDR.GetValue(DATACOLUMN_OAFHDR_CODE, row - 1).ToString();
                fieldName = dOAFHDR.GetValue(DATACOLUMN_OAFHDR_FIELDNAME, row - 1).ToString();

                // Opens a separate add/edit form in update mode for the header location. It
                // receives this form, the row, the code, the field name and the table name, so it
                // can work on the same record.
                BRASANIX_AddEditAdditionalFields frmAdd = new BRASANIX_AddEditAdditionalFields();
                frmAdd.UDT_ORDERPADUDFS = UDT_ORDERPADUDFS;
                frmAdd.InitializeObject(m_ParentAddon, string.Empty);
                frmAdd.PopulateControls(this, row, aFieldCode, fieldName, "Update" , LOCATION_HEADER);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        public bool MATRIX_AFLNSMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_AFLNSMTX_LINK_PRESSED_EVENT_AFTER");

            string aFieldCode = string.Empty;
            string fieldName = string.Empty;
            int row = 0;

            try
            {
                row = pVal.Row;
                // Same as the header link, but reading the line table and passing LOCATION_LINE.
                aFieldCode = dOAFLNS.GetValue(DATACOLUMN_OAFLNS_CODE, row - 1).ToString();
                fieldName = dOAFLNS.GetValue(DATACOLUMN_OAFLNS_FIELDNAME, row - 1).ToString();

                BRASANIX_AddEditAdditionalFields frmAdd = new BRASANIX_AddEditAdditionalFields();
                frmAdd.UDT_ORDERPADUDFS = UDT_ORDERPADUDFS;
                frmAdd.InitializeObject(m_ParentAddon, string.Empty);
                frmAdd.PopulateControls(this, row, aFieldCode, fieldName, "Update", LOCATION_LINE);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to open the link button.", ex);
                return false;
            }
        }

        public bool BUTTON_ADDAFHBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDAFHBTN_PRESSED_EVENT_AFTER");

            try
            {
                // Row 0, an empty code and an empty field name together with "Add" open the
                // add/edit form for a new header field.
                BRASANIX_AddEditAdditionalFields frmAdd = new BRASANIX_AddEditAdditionalFields();
                frmAdd.UDT_ORDERPADUDFS = UDT_ORDERPADUDFS;
                frmAdd.InitializeObject(m_ParentAddon, string.Empty);
                frmAdd.PopulateControls(this, 0, string.Empty, string.Empty, "Add", LOCATION_HEADER);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening Add-Edit Additional fields form.", ex);
                return false;
            }
        }

        public bool BUTTON_DELAFHBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELAFHBTN_PRESSED_EVENT_AFTER");

            // Asks for confirmation only when a header row is selected; with no selection nothing
            // happens.
            if (mAFHdrMtx.GetNextSelectedRow() > 0)
            {
                // MessageBox returns 1 for the first button, Yes, so only that answer deletes.
                int answer = SBO_Application.MessageBox("Are you sure you want remove the Additional Field?", 2, "Yes", "No");

                if (answer == 1)
                {
                    DeleteSelectedAdditionalField(LOCATION_HEADER);
                    // Sets update mode after the delete, although the row has already been removed
                    // from the database by then.
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

            return true;
        }

        public bool BUTTON_UPAFHBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_UPAFHBTN_PRESSED_EVENT_AFTER");
            // Swaps the selected header field with the one above and saves both sort orders; see
            // UpDownAdditionalFieldOrder.
            UpDownAdditionalFieldOrder(LOCATION_HEADER, "Up");
            return true;
        }

        public bool BUTTON_DWNAFHBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNAFHBTN_PRESSED_EVENT_AFTER");
            // Swaps the selected header field with the one below and saves both sort orders.
            UpDownAdditionalFieldOrder(LOCATION_HEADER, "Down");
            return true;
        }

        public bool BUTTON_DELAFLBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELAFLBTN_PRESSED_EVENT_AFTER");

            // The line delete asks for confirmation without checking the selection first;
            // DeleteSelectedAdditionalField then deletes nothing when no row is selected.
            int answer = SBO_Application.MessageBox("Are you sure you want remove the Additional Field?", 2, "Yes", "No");

            if (answer == 1)
            {
                DeleteSelectedAdditionalField(LOCATION_LINE);
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            return true;
        }

        public bool BUTTON_ADDAFLBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDAFLBTN_PRESSED_EVENT_AFTER");

            try
            {
                BRASANIX_AddEditAdditionalFields frmAdd = new BRASANIX_AddEditAdditionalFields();
                frmAdd.UDT_ORDERPADUDFS = UDT_ORDERPADUDFS;
                frmAdd.InitializeObject(m_ParentAddon, string.Empty);
                // Opens the add/edit form for a new line field, the counterpart of the header add
                // button.
                frmAdd.PopulateControls(this, 0, string.Empty, string.Empty, "Add", LOCATION_LINE);

                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening Add-Edit Additional fields form.", ex);
                return false;
            }
        }

        public bool BUTTON_UPAFLBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_UPAFLBTN_PRESSED_EVENT_AFTER");
            // Up and down for line fields work exactly like the header ones, but on the line table
            // and matrix.
            UpDownAdditionalFieldOrder(LOCATION_LINE, "Up");
            return true;
        }

        public bool BUTTON_DWNAFLBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNAFLBTN_PRESSED_EVENT_AFTER");
            UpDownAdditionalFieldOrder(LOCATION_LINE, "Down");
            return true;
        }

#endregion

        /// <summary>
        /// Set update button mode
        /// </summary>
        public void SetUpdateButton()
        {
            // Puts the form into update mode so the next press of button 1 is intercepted and
            // saves. It is public so that other code holding a reference to this form can mark it
            // as changed.
            SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }
        #region Functions

        /// <summary>
        /// Application codes that the license properties pass to LicenseHelper.
        /// </summary>
        private const string ORDERPAD_APPLICATION = "ZPORCO";
        private const string CUSTOMER_PORTAL_APPLICATION = "ZPORC";
        private const string EMPLOYEE_PORTAL_APPLICATION = "ZQP";
        private const string B2B_APPLICATION = "ZB1CPB2B";
        private const string HELP_URL = "https://productdocs.example";
        /// <summary>
        /// Location strings select the header or the line table and matrix, and they are also the
        /// U_Type values that LoadAdditionalFieldsMatrix filters on.
        /// </summary>
        private const string LOCATION_HEADER = "Header";
        private const string LOCATION_LINE = "Line";

        /// <summary>
        /// This function bind the combo boxes
        /// </summary>
        private void BindComboBoxes()
        {
            log.Debug("BindComboBoxes");

            try
            {
                // Wraps the back order combo load with error reporting.
                LoadComboxAllowBackOrders();
            }
            catch (Exception ex)
            {
                HandleException("Unable to Bin Combo Boxes", ex);
            }
        }

        /// <summary>
        /// Load Combobox AllowBackOrders
        /// </summary>
        private void LoadComboxAllowBackOrders()
        {
            log.Debug("LoadComboxAllowBackOrders");

            // Back orders use a two-value combo: SetAvailability selects "Y" or "N", and
            // GetAvailability treats only "Y" as true.
            cAllowBOCbo.ValidValues.Add("Y", "Yes");
            cAllowBOCbo.ValidValues.Add("N", "No");
        }

        /// <summary>
        /// Load Combobox Category
        /// </summary>
        private void LoadComboQueryCategory()
        {
            log.Debug("Populating combobox Query Categories.");

            Recordset boRecordSet = null;

            try
            {
                // Lists only query categories whose name contains B1WebAPI, sorted by the name
                // with that text removed, so the categories sort by their remaining text.
                string sQuery = "SELECT \"CategoryId\", \"CatName\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' ORDER BY REPLACE(\"CatName\",'B1WebAPI','')";

                boRecordSet = (Recordset)(SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset));
                boRecordSet.DoQuery(sQuery);

                if (boRecordSet.RecordCount > 0)
                {
                    boRecordSet.MoveFirst();

                    while (!boRecordSet.EoF)
                    {
                        // Each category becomes a combo entry with its key as the value and its
                        // name as the description; Config.QueryCategory stores that value.
                        cQCatCbo.ValidValues.Add((boRecordSet.Fields.Item("CategoryID").Value).ToString(), (boRecordSet.Fields.Item("CatName").Value).ToString());
                        boRecordSet.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadComboQueryCategory", ex);
            }
            finally
            {
                // Releases the recordset COM object whether or not the query succeeded.
                if (boRecordSet != null)
                    Marshal.ReleaseComObject(boRecordSet);
            }
        }

        /// <summary>
        /// Load Combo Query.
        /// </summary>
        /// <param name="qCatID"></param>
        private void LoadComboQuery(string qCatID)
        {
            log.Debug("Populating combobox Query.");

            Recordset boRecordSet = null;

            try
            {
                // Removes the existing entries from the last index down, because removing by index
                // from the front would shift the entries still left; for three entries the indices
                // removed are 2, 1, 0.
                for (int i = cQueryCbo.ValidValues.Count - 1; i >= 0; i += -1)
                    cQueryCbo.ValidValues.Remove(i, BoSearchKey.psk_Index);

                int categoryId;
                // A category value that does not parse leaves categoryId at 0, and only a number
                // is concatenated into the SQL.
                int.TryParse(qCatID, out categoryId);

                string sQuery = "SELECT * FROM OUQR WHERE \"QCategory\" = " + categoryId + " ORDER BY \"QName\"";

                boRecordSet = (Recordset)(SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset));
                boRecordSet.DoQuery(sQuery);

                if (boRecordSet.RecordCount > 0)
                {
                    // A blank entry comes first so the user can choose no query; it is added only
                    // when the category has at least one query.
                    cQueryCbo.ValidValues.Add(string.Empty, string.Empty);  
                    boRecordSet.MoveFirst();

                    while (!boRecordSet.EoF)
                    {
                        cQueryCbo.ValidValues.Add((boRecordSet.Fields.Item("IntrnalKey").Value).ToString(), (boRecordSet.Fields.Item("QName").Value).ToString());
                        boRecordSet.MoveNext();
                    }
                }

                // Whenever the list has entries, the chosen query is cleared both in AV_QUERY and
                // in DTHDR row 0, so a category change never keeps a query from another category.
                // SetAvailability selects the saved query after this call.
                if (cQueryCbo.ValidValues.Count > 0)
                {
                    uAV_QUERY.Value =string.Empty ;
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_QUERY, 0, string.Empty);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadComboQuery", ex);
            }
            finally
            {
                if (boRecordSet != null)
                    Marshal.ReleaseComObject(boRecordSet);
            }
        }

        /// <summary>
        /// Load combo box order types
        /// </summary>
        private void LoadComboOrderType()
        {
            log.Debug("LoadComboOrderType");

            // Order types come from QueryHelper; each key becomes the combo value that
            // Config.OrderType stores.
            QueryHelper.GetOrderPadOrderTypes().ForEach(op =>
                cO_OrderTyp.ValidValues.Add(op.TypeKey, op.TypeName)
            );
        }

        /// <summary>
        /// Load combo box combo box default tax code
        /// </summary>
        private void LoadComboDefaultTaxCode()
        {
            log.Debug("LoadComboDefaultTaxCode");

            Recordset boRecordSet = null;

            try
            {
                // The recordset comes from GetNewRecordSet and is released and nulled in the
                // finally block.
                boRecordSet = GetNewRecordSet();

                StringBuilder sSqlquery = new StringBuilder();
                // Each tax code row adds its Code as the value and its Name as the description;
                // the Rate column is selected but not used.
                sSqlquery.Append("SELECT \"Code\",\"Name\",\"Rate\" FROM OSTC");

                boRecordSet.DoQuery(sSqlquery.ToString());
                // On an empty result EoF is already true, so the loop adds nothing.
                boRecordSet.MoveFirst();

                while (!boRecordSet.EoF)
                {

                    string Name = boRecordSet.Fields.Item("Name").Value.ToString();
                    string Code = boRecordSet.Fields.Item("Code").Value.ToString();

                    cO_DftTaxCo.ValidValues.Add(Code, Name);
                    boRecordSet.MoveNext();
                }

            }
            catch (Exception ex)
            {
                HandleException("Unable to load Combo Box DefaultTaxCode", ex);
            }
            finally
            {
                if (boRecordSet != null)
                {
                    Marshal.ReleaseComObject(boRecordSet);
                    boRecordSet = null;
                }
            }
        }

        /// <summary>
        /// Opens SBO selected query.
        /// </summary>
        private void OpenQueryForm()
        {
            log.Debug("OpenQuerForm");

            try
            {
                // Matches the selected query's description, which is the query name, against the
                // String attribute of every menu in the client's menu XML. The first match is
                // activated by its UniqueID, and no match does nothing.
                string selCmb = cQueryCbo.Selected.Description.ToString();
                string xml = SBO_Application.Menus.GetAsXML();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlNode node = doc.SelectSingleNode("//Menu[@String='" + selCmb + "']");
                if (node != null)
                {
                    string menuID = node.Attributes.GetNamedItem("UniqueID").InnerText;
                    SBO_Application.ActivateMenuItem(menuID);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
        }

        /// <summary>
        /// This function enable / disable the controls
        /// </summary>
        private void EnableDisableInventoryAv()
        {
            log.Debug("EnableSingleSignOn");
            bool isEnable = true;

            // When display inventory is off, focus moves to the dummy field first, so none of the
            // four controls about to be disabled holds focus.
            if (cDispInvChk.Checked == false)
            {
                itmDummTxt.Click();
                isEnable = false;
            }

            // All four availability controls share one enabled state; unchecking the box disables
            // back orders, threshold, category and query together.
            itmAllowBOCbo.Enabled = isEnable;
            itmAvlTrhTxt.Enabled = isEnable;
            itmQCatCbo.Enabled = isEnable;
            itmQueryCbo.Enabled = isEnable;
        }

        private bool SaveSettings()
        {
            log.Debug("Save settings");
            try
            {
                // Copies controls into Config before serializing. Errors there are reported inside
                // those methods; an order pad error also stops the save.
                GetAvailability();
                GetOrderPad();

                using (UserTableReader userTableReader = new UserTableReader(SBO_Company))
                {
                    int resultCode = 0;

                    // Opens the portal config user table; the using block disposes the reader once
                    // the write has finished.
                    var udt = userTableReader.GetUserTable(UDT_PORTAL_CONFIG);

                    // Each portal has a single row, keyed "CPZORDERPAD" for the customer portal
                    // and "EPZORDERPAD" otherwise. An existing row is updated, and a missing one
                    // is added with the same Code and Name.
                    if (udt.GetByKey(ConfigType == OrderPadConfigType.CustomerPortal ? "CPZORDERPAD" : "EPZORDERPAD"))
                    {
                        // The whole Config is serialized into the one field U_zed_Config, so every
                        // setting is written together.
                        udt.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = OrderPadConfig.Serialize(Config);
                        resultCode = udt.Update();
                    }
                    else
                    {
                        udt.Code = ConfigType == OrderPadConfigType.CustomerPortal ? "CPZORDERPAD" : "EPZORDERPAD";
                        udt.Name = ConfigType == OrderPadConfigType.CustomerPortal ? "CPZORDERPAD" : "EPZORDERPAD";
                        udt.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = OrderPadConfig.Serialize(Config);
                        resultCode = udt.Add();
                    }

                    // Update and Add return 0 on success; any other code is replaced by the
                    // company's last error text and thrown to the catch below.
                    if (resultCode != 0)
                    {
                        string sErrMsg = string.Empty;

                        SBO_Company.GetLastError(out resultCode, out sErrMsg);
                        throw new Exception(sErrMsg);
                    }
                }

                // The portal is asked to reload its configuration only after the row is written.
                // If that request throws, the catch below returns false even though the table row
                // is already saved.
                ResetPortalConfig();
                SBO_Application.StatusBar.SetText("Config changes updated.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);

                return true;
            }
            catch (Exception ex)
            {
                SBO_Application.StatusBar.SetText("Config changes failed.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // Reported through dorneNoMenuOption instead of this form's HandleException.
                dorneNoMenuOption.HandleException("Unable to save settings.", ex);
                // Returning false keeps the form in update mode.
                return false;
            }
        }

        private void ResetPortalConfig()
        {
            log.Debug("Reset Portal Config");
            try
            {
                string webAddress = string.Empty;

                // The reset address is built from the matching portal's own config, with
                // "/ResetConfig.ashx" appended to that portal's base address.
                if (ConfigType == OrderPadConfigType.CustomerPortal)
                {
                    CustomerPortalConfig config = CPConfigUtils.GetCPConfig(SBO_Company);
                    webAddress = config.CustomerPortalAddress + "/ResetConfig.ashx";
                }
                else
                {
                    QueryPortalConfig config = QPConfigUtils.GetEPConfig(SBO_Company);
                    webAddress = config.WebPortalAddress + "/ResetConfig.ashx";
                }

                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webAddress);
                // Sends a GET request synchronously. Statuses such as 404 or 500 make GetResponse
                // throw a WebException, which is wrapped and rethrown below; only a status of
                // exactly 200 shows the success message.
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                response.Close();

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    SBO_Application.MessageBox("Site configuration successfully refreshed.");
                }
                else
                {
                    SBO_Application.MessageBox("Unable to reset site configuration. Please check the portal web address setting.");
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure so that SaveSettings reports it as a failed save.
                throw new Exception("Error resetting portal config", ex);
            }
        }

        /// <summary>
        /// This function loads the current settings
        /// </summary>
        private void LoadSettings()
        {
            log.Debug("LoadSettings");
            try
            {
                // Loads the stored config for the current portal. A null result is replaced by a
                // default OrderPadConfig, so the Set methods and later saves always have an object
                // to work on.
                Config = ConfigType == OrderPadConfigType.CustomerPortal
                    ? PortalConfig.GetCPOrderPadConfig(SBO_Company)
                    : PortalConfig.GetEPOrderPadConfig(SBO_Company);

                if (Config == null)
                {
                    Config = new OrderPadConfig();
                }

                SetAvailability();  //Inventory Availability
                SetOrderPad();
            }
            catch (Exception ex)
            {
                // A licensing connection failure one level down is rethrown so that
                // PopulateControls sees it; any other error is shown, and loading continues with
                // whatever Config holds.
                if (ex.InnerException != null && ex.InnerException.Message == "LicensingDBConnectionFailed")
                {
                    throw;
                }
                else
                    HandleException("Unable to load current settings", ex);
            }
        }

        private void GetAvailability()
        {
            log.Debug("GetAvailability");
            try
            {
                //Enable Inventory Availability
                Config.DisplayInventoryAvailability = uAV_DINV.Value == "Y" ? true : false;
                // When no back order value is selected it counts as false; only "Y" counts as
                // true.
                Config.AllowBackOrders = cAllowBOCbo.Selected == null ? false : cAllowBOCbo.Selected.Value == "Y" ? true : false;
                Config.AvailabilityThreshold = eAvlTrhTxt.Value;
                // Empty selections are stored as empty strings, not null.
                Config.QueryCategory = cQCatCbo.Selected == null ? string.Empty : cQCatCbo.Selected.Value;
                Config.Query = cQueryCbo.Selected == null ? string.Empty : cQueryCbo.Selected.Value;
            }
            catch (Exception ex)
            {
                HandleException("Unable to get availability settings", ex);
            }
        }

        private void GetOrderPad()
        {
            log.Debug("GetOrderPad");
            try
            {
                // Order type and default tax code are copied only when something is selected, so
                // an empty selection keeps the value Config already had.
                if (cO_OrderTyp.Selected != null) //Order type
                {
                    Config.OrderType = cO_OrderTyp.Selected.Value;
                }

                // Each flag is true only for the exact value "Y"; any other value, including an
                // empty one, stores false.
                Config.EnablePreview = uO_EPDS.Value == "Y" ? true : false;
                Config.EnableCustomAddress = uO_ECADS.Value == "Y" ? true : false;
                Config.EnableCustomAddressTaxSelection = uO_ECADTS.Value == "Y" ? true : false;
                Config.AllowCreatingOrders = uO_ACREOR.Value == "Y" ? true : false;
                Config.AllowCreatingQuotes = uO_ACREQT.Value == "Y" ? true : false;
                Config.AllowEditingOrders = uO_AEDOR.Value == "Y" ? true : false;
                Config.AllowEditingQuotes = uO_AEDQT.Value == "Y" ? true : false;
                Config.AllowCancellingOrders = uO_ACANOR.Value == "Y" ? true : false;
                Config.AllowCancellingQuotes = uO_ACANQT.Value == "Y" ? true : false;

                if (cO_DftTaxCo.Selected != null)
                {
                    Config.CustomAddressDefaultTax = cO_DftTaxCo.Selected.Value;
                }

                Config.NotifyUserOrder = uO_NUNODS.Value == "Y" ? true : false;
                Config.NotifySalesOrder = uO_NSEODS.Value == "Y" ? true : false;
                Config.NotifyInsideSalesOrder = uO_NISEODS.Value == "Y" ? true : false;
                Config.InsideSalesEmail = eO_InsSlsEm.Value;
                Config.EnableXSLTProcessing = uO_EXSLTDS.Value == "Y" ? true : false;
                Config.StopOrderProcessingOnFail = uO_SOCXDS.Value == "Y" ? true : false;
                Config.NotifyAdminOrderFail = uO_NAOPFDS.Value == "Y" ? true : false;
                Config.AdminOrderEmail = eO_AdmEml.Value;
                Config.EnableQuickAddQuery = uO_EQAQRY.Value == "Y" ? true : false;
                Config.UseOrderPad10 = uO_UOP10.Value == "Y" ? true : false;
                Config.EnableTextLines = uO_TXTLNS.Value == "Y" ? true : false;

                // Simple checkout is read only with a B2B license; without one, Config keeps its
                // loaded value even though SetOrderPad showed the box as "Y".
                if (HasB2BLicense)
                {
                    Config.EnableSimpleCheckout = uO_SMPCHK.Value == "Y" ? true : false;
                }

                // Discount values apply only to the employee portal. An empty text stores 0, and
                // text that Convert.ToDecimal cannot parse throws, which is reported and rethrown
                // so the save stops.
                if(ConfigType == OrderPadConfigType.EmployeePortal)
                {
                    Config.AllowDiscounting = uDiscountDS.Value == "Y" ? true : false;
                    Config.MaximumOrderDiscount = string.IsNullOrEmpty(eorderDis.Value) ? 0 : Convert.ToDecimal(eorderDis.Value);
                    Config.MaximumLineDiscount = string.IsNullOrEmpty(elineDis.Value) ? 0 : Convert.ToDecimal(elineDis.Value);
                }

                #region Available to promise

                if (ConfigType == OrderPadConfigType.EmployeePortal)
                {
                    Config.EnableAvailableToPromise = uEnbATP.Value == "Y";
                    Config.ValidationLevel = uDSValLevel.Value;
                    // The category is stored without its B1WebAPI_ prefix, so "B1WebAPI_Stock"
                    // becomes "Stock"; LoadAvailableToPromiseOptions adds the prefix back before
                    // it selects the category.
                    Config.AvaiableToPromiseQueryCategory = !string.IsNullOrEmpty(uDSATPQueryCat.Value) ? uDSATPQueryCat.Value.Replace("B1WebAPI_", string.Empty) : string.Empty;
                    Config.AvailableToPromiseQuery = uDSATPQuery.Value;
                }

                #endregion
            }
            catch (Exception ex)
            {
                HandleException("Unable to get Order Pad config settings", ex);
                // Rethrows after reporting, so SaveSettings aborts before it writes anything.
                throw;
            }
        }

        private void SetAvailability()
        {
            log.Debug("SetAvailability");
            try
            {
                if (Config != null)
                {
                    //Inventory Availability
                    uAV_DINV.Value = Config.DisplayInventoryAvailability ? "Y" : "N";
                    eAvlTrhTxt.Value = Config.AvailabilityThreshold;
                    // Selects by value, so the Y and N entries from LoadComboxAllowBackOrders must
                    // already exist.
                    cAllowBOCbo.Select(Config.AllowBackOrders ? "Y" : "N");

                    // The saved category is selected first, then its queries are loaded, then the
                    // saved query is selected; the query entries exist only after LoadComboQuery
                    // has run for that category.
                    if (!string.IsNullOrWhiteSpace(Config.QueryCategory))
                    {
                        cQCatCbo.Select(Config.QueryCategory);
                    }

                    if ((cQCatCbo.Selected != null) && (!string.IsNullOrWhiteSpace(cQCatCbo.Selected.Value)))
                    {
                        // LoadComboQuery clears the selected query, which is why the saved query
                        // has to be selected after this call.
                        LoadComboQuery(cQCatCbo.Selected.Value.ToString());
                    }

                    if (!string.IsNullOrWhiteSpace(Config.Query))
                    {
                        cQueryCbo.Select(Config.Query);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to load the Availability settings", ex);
            }
        }

        private void SetOrderPad()
        {
            log.Debug("SetOrderPad");
            try
            {
                if (Config != null)
                {
                    if (!string.IsNullOrWhiteSpace(Config.OrderType))
                    {
                        // The saved order type is selected only if one is present, and it must be
                        // one of the values added by LoadComboOrderType.
                        cO_OrderTyp.Select(Config.OrderType); //Order type
                    }

                    uO_EPDS.Value = Config.EnablePreview ? "Y" : "N";
                    uO_ECADS.Value = Config.EnableCustomAddress ? "Y" : "N";
                    uO_ECADTS.Value = Config.EnableCustomAddressTaxSelection ? "Y" : "N";
                    uO_ACREOR.Value = Config.AllowCreatingOrders ? "Y" : "N";
                    uO_ACREQT.Value = Config.AllowCreatingQuotes ? "Y" : "N";
                    uO_AEDOR.Value = Config.AllowEditingOrders ? "Y" : "N";
                    uO_AEDQT.Value = Config.AllowEditingQuotes ? "Y" : "N";
                    uO_ACANOR.Value = Config.AllowCancellingOrders ? "Y" : "N";
                    uO_ACANQT.Value = Config.AllowCancellingQuotes ? "Y" : "N";

                    if (!string.IsNullOrWhiteSpace(Config.CustomAddressDefaultTax))  //Default tax code
                    {
                        cO_DftTaxCo.Select(Config.CustomAddressDefaultTax);
                    }

                    uO_NUNODS.Value = Config.NotifyUserOrder ? "Y" : "N";
                    uO_NSEODS.Value = Config.NotifySalesOrder ? "Y" : "N";
                    uO_NISEODS.Value = Config.NotifyInsideSalesOrder ? "Y" : "N";
                    eO_InsSlsEm.Value = Config.InsideSalesEmail;
                    uO_EXSLTDS.Value = Config.EnableXSLTProcessing ? "Y" : "N";
                    uO_SOCXDS.Value = Config.StopOrderProcessingOnFail ? "Y" : "N";
                    uO_NAOPFDS.Value = Config.NotifyAdminOrderFail ? "Y" : "N";
                    uO_EQAQRY.Value = Config.EnableQuickAddQuery ? "Y" : "N";
                    uO_UOP10.Value = Config.UseOrderPad10 ? "Y" : "N";
                    eO_AdmEml.Value = Config.AdminOrderEmail;
                    uO_TXTLNS.Value = Config.EnableTextLines ? "Y" : "N";

                    // With Order Pad 10 in use, editing orders and quotes is disabled and both
                    // edit flags are forced to N, overriding the loaded values;
                    // CHECKBOX_CHECKBOX_CHKUOP10_PRESSED_EVENT_AFTER applies the same rule when
                    // the box is clicked.
                    itmO_EditOr.Enabled = !Config.UseOrderPad10;
                    itmO_EditQt.Enabled = !Config.UseOrderPad10;

                    if(Config.UseOrderPad10)
                    {
                        uO_AEDOR.Value = "N";
                        uO_AEDQT.Value = "N";
                    }

                    // Simple checkout can be edited only with a B2B license.
                    if (HasB2BLicense)
                    {
                        itmO_SmpChkOut.Enabled = true;
                        uO_SMPCHK.Value = Config.EnableSimpleCheckout ? "Y" : "N";
                    }
                    else
                    {
                        itmO_SmpChkOut.Enabled = false;
                        uO_SMPCHK.Value = "Y"; // to get the enable as true
                    }

                    // Runs last because it overrides visibility and, for the employee portal,
                    // unchecks simple checkout and fills the discount fields from Config.
                    ConfigureEmployeePortalOrderPad();
                }
            }
            catch (Exception ex)
            {
                HandleException("Unable to load the Order Pad configuration settings", ex);
            }
        }

        /// <summary>
        /// Added discounts' visbility for EP Admin. Made simple checkbox for CP only to hide it from admin EP.
        /// </summary>
        private void ConfigureEmployeePortalOrderPad()
        {
            // The employee portal shows discounts, the custom address tax checkbox, cancellation
            // and text lines, and hides simple checkout and sales employee notification; the
            // customer portal does the reverse. The Order Pad 10 checkbox is hidden in both cases.
            if (ConfigType == OrderPadConfigType.EmployeePortal)
            {
                itmchDiscount.Visible = true;
                itmorderDis.Visible = true;
                itmlblMaxDis.Visible = true;
                itmlineDis.Visible = true;
                itmlblLineDis.Visible = true;
                itmEblCustT.Visible = true; // Custom Address for Tax
                itmO_SmpChkOut.Visible = false;
                itmO_Uop10.Visible = false;
                itmO_AllowCancellingQt.Visible = true;
                itmO_AllowCancellingOr.Visible = true;
                itmChkEblTxtLns.Visible = true;
                itmO_NtfySlEm.Visible = false;

                cO_SmpChkOut.Checked = false;

                uDiscountDS.Value = Config.AllowDiscounting ? "Y" : "N";
                // Discount limits are written with decimal.ToString in the current culture, the
                // same culture Convert.ToDecimal uses when GetOrderPad reads them back.
                eorderDis.Value = Config.MaximumOrderDiscount.ToString();
                elineDis.Value = Config.MaximumLineDiscount.ToString();
                cO_SmpChkOut.Checked = false;
                cO_Eqaq.Caption =
                    string.Format(QUICK_ADD_CHECK_CAPTION, "SU");
            }
            else
            {
                itmchDiscount.Visible = false;
                itmorderDis.Visible = false;
                itmlblMaxDis.Visible = false;
                itmlineDis.Visible = false;
                itmlblLineDis.Visible = false;
                itmEblCustT.Visible = false;
                itmO_SmpChkOut.Visible = true;
                itmO_Uop10.Visible = false;
                itmChkEblTxtLns.Visible = false;
                itmO_NtfySlEm.Visible = true;
                itmO_AllowCancellingQt.Visible = false;
                itmO_AllowCancellingOr.Visible = false;
                cO_Eqaq.Caption =
                    string.Format(QUICK_ADD_CHECK_CAPTION, "CP");
                
            }
        }

        private void OnFormClose()
        {
            // The callback runs only if one was given through InitializeObjectWithCallback.
            if(UpdateFromConfig != null)
            {
                UpdateFromConfig();
            }

            log.Debug("OnFormClose");
        }

        #endregion

        #region Additional Fields Matrix

        /// <summary>
        /// Load Additional Fields Matrix.
        /// </summary>
        /// <param name="sLocation"></param>
        public void LoadAdditionalFieldsMatrix(string sLocation)
        {
            log.Debug("LoadAdditionalFieldsMatrix");

            try
            {
                StringBuilder SQL = new StringBuilder();

                // Builds a query that renames the table's columns to the data table's column
                // names, so ExecuteQuery fills the columns the matrix is bound to. For the header
                // location it filters on U_Type = 'Header' and orders by U_SortOrder.
                SQL.Append("SELECT \"Code\" AS \""); SQL.Append(DATACOLUMN_OAFHDR_CODE); SQL.Append("\", \"U_Field\" AS \""); SQL.Append(DATACOLUMN_OAFHDR_FIELDNAME);
                SQL.Append("\", \"U_Label\" AS \""); SQL.Append(DATACOLUMN_OAFHDR_LABEL); SQL.Append("\", \"U_IsRequired\" AS \""); SQL.Append(DATACOLUMN_OAFHDR_REQ);
                SQL.Append("\", \"U_SortOrder\" AS \""); SQL.Append(DATACOLUMN_OAFHDR_ORDER); SQL.Append("\" FROM \"@"); SQL.Append(UDT_ORDERPADUDFS); SQL.Append("\" ");
                // Single quotes in the location are doubled and a null location becomes an empty
                // string, which keeps the SQL literal well formed.
                SQL.Append("WHERE \"U_Type\" = '"); SQL.Append((sLocation ?? string.Empty).Replace("'", "''")); SQL.Append("' ");
                SQL.Append("ORDER BY \"U_SortOrder\"");

                // The same SQL serves both tables because their column names are identical; a
                // location other than Header or Line runs no query at all.
                switch (sLocation)
                {
                    case LOCATION_HEADER:
                        dOAFHDR.ExecuteQuery(SQL.ToString());
                        mAFHdrMtx.LoadFromDataSource();
                        break;
                    case LOCATION_LINE:
                        dOAFLNS.ExecuteQuery(SQL.ToString());
                        mAFLnsMtx.LoadFromDataSource();
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error populating matrix - " + sLocation, ex);
            }
        }

        /// <summary>
        /// Delete Selected Additional Field.
        /// </summary>
        /// <param name="sLocation"></param>
        /// <returns></returns>
        private bool DeleteSelectedAdditionalField(string sLocation)
        {
            log.Debug("DeleteSelectedAdditionalField");

            int row = 0;
            bool success = true;
            string aFieldCode = string.Empty;
            Recordset boRecordSet = null;
            Matrix mtx = null;
            DataTable dt = null;
            System.Text.StringBuilder SQL = null;
            int prevRow = 0;

            try
            {
                SboForm.Freeze(true);

                // Picks the matrix and data table for the location; since both tables share column
                // names, the OAFHDR constants below work for either one.
                switch (sLocation)
                {
                    case LOCATION_HEADER:
                        {
                            mtx = mAFHdrMtx;
                            dt = dOAFHDR;
                        }
                        break;
                    case LOCATION_LINE:
                        {
                            mtx = mAFLnsMtx;
                            dt = dOAFLNS;
                        }
                        break;
                }

                // Nothing is deleted unless a row is selected.
                row = mtx.GetNextSelectedRow();

                if (row > 0)
                {
                    // Both branches give the row above the deleted one: deleting row 3 of 5 later
                    // selects row 2, and deleting row 1 gives 0.
                    if (row == mtx.VisualRowCount)
                        prevRow = row - 1;
                    else if (row < mtx.VisualRowCount)
                        prevRow = row - 1;

                    // The code is read from the 0-based data table at row - 1 and trimmed before
                    // it is used as the DELETE key.
                    aFieldCode = dt.GetValue(DATACOLUMN_OAFHDR_CODE, row - 1).ToString().Trim();

                    SQL = new System.Text.StringBuilder();
                    SQL.Append("DELETE FROM \"@");SQL.Append(UDT_ORDERPADUDFS);SQL.Append("\" WHERE \"");SQL.Append(DATACOLUMN_OAFHDR_CODE);
                    SQL.Append("\"='");SQL.Append(aFieldCode.Replace("'", "''"));SQL.Append("'");

                    // The DELETE runs inside a company transaction. It is committed if the
                    // transaction is still open, and rolled back in the catch.
                    SBO_Company.StartTransaction();

                    boRecordSet = (Recordset)(SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset));
                    boRecordSet.DoQuery(SQL.ToString());

                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }

                    // Reloads the matrix from the table so the deleted row disappears and the rows
                    // below it move up.
                    LoadAdditionalFieldsMatrix(sLocation);

                    // Selects and clicks the row above the deleted one. When the first row was
                    // deleted and rows remain, row 1 is selected instead, and an empty matrix
                    // selects nothing.
                    if (prevRow > 0)
                    {
                        mtx.SelectRow(prevRow, true, false);
                        mtx.Columns.Item(DATACOLUMN_OAFHDR_CODE).Cells.Item(prevRow).Click(BoCellClickType.ct_Regular);
                    }
                    else if (prevRow == 0 && mtx.RowCount > 0)
                    {
                        prevRow = 1;
                        mtx.SelectRow(prevRow, true, false);
                        mtx.Columns.Item(DATACOLUMN_OAFHDR_CODE).Cells.Item(prevRow).Click(BoCellClickType.ct_Regular);
                    }

                    SBO_Application.StatusBar.SetText("Operation Completed", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                }

                return success;

            }
            catch (Exception exc)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                HandleException("Unable to delete the Additional Field.", exc);
                return true;
            }
            finally
            {
                // Unfreezes the form and releases the recordset on every path.
                SboForm.Freeze(false);
                if (boRecordSet != null) Marshal.ReleaseComObject(boRecordSet);
                mtx = null;
                dt = null;
                SQL = null;
            }
        }

        /// <summary>
        /// Up Down Additional Field Order.
        /// </summary>
        /// <param name="sLocation"></param>
        /// <param name="actionType"></param>
        private void UpDownAdditionalFieldOrder(string sLocation, string actionType)
        {
            log.Debug("UpDownAdditionalFieldOrder");

            int row = 0;
            string tmpAFCode = string.Empty;
            string tmpFldName = string.Empty;
            string tmpLabel = string.Empty;
            string tmpIsReq = string.Empty;
            string tmpOrder = string.Empty;
            string tmpPrevOrder = string.Empty;
            bool isRowValid = false;
            Int32 rowResCom = 0;
            Int32 rowSel = 0;
            Matrix mtx = null;
            DataTable dt = null;

            try
            {
                switch (sLocation)
                {
                    case LOCATION_HEADER:
                        {
                            mtx = mAFHdrMtx;
                            dt = dOAFHDR;
                        }
                        break;
                    case LOCATION_LINE:
                        {
                            mtx = mAFLnsMtx;
                            dt = dOAFLNS;
                        }
                        break;
                }

                // The selected row is 1-based, while the data table indices used below are
                // 0-based.
                row = mtx.GetNextSelectedRow();

                //Validation of Action Type and Operation Method to Perform
                //Valid if button Up and number row selected between 2 and rows Count and rows on screen greater than 1 and not exceed Rows Count 
                //Valid if button Down and number row selected between 1 and 2 less than rows Count and Rows count in screen greater than 1 and not exceed Rows count               
                if (actionType == "Up" && ((row > 1) && (mtx.VisualRowCount > 1)) && (row <= mtx.VisualRowCount))
                {
                    // Up pairs the selected row with the one above it: rowSel 1 gives index row -
                    // 1 and rowResCom 2 gives index row - 2. With three rows, Up is allowed only
                    // on rows 2 and 3.
                    isRowValid = true;
                    rowSel = 1;
                    rowResCom = 2;
                }
                else if (actionType == "Down" && (row > 0 && row < mtx.VisualRowCount))
                {
                    // Down pairs the selected row with the one below it, at indices row - 1 and
                    // row. With three rows, Down is allowed only on rows 1 and 2, and nothing
                    // happens when no row is selected.
                    isRowValid = true;
                    rowSel = 1;
                    rowResCom = 0;
                }

                if (isRowValid)
                {
                    SboForm.Freeze(true);

                    // Copies the selected row's values aside before they are overwritten with the
                    // neighbour's.
                    tmpAFCode = dt.GetValue(DATACOLUMN_OAFHDR_CODE, row - rowSel).ToString();
                    tmpFldName = dt.GetValue(DATACOLUMN_OAFHDR_FIELDNAME, row - rowSel).ToString();
                    tmpLabel = dt.GetValue(DATACOLUMN_OAFHDR_LABEL, row - rowSel).ToString();
                    tmpIsReq = dt.GetValue(DATACOLUMN_OAFHDR_REQ, row - rowSel).ToString();
                    tmpOrder = dt.GetValue(DATACOLUMN_OAFHDR_ORDER, row - rowSel).ToString();
                    tmpPrevOrder = dt.GetValue(DATACOLUMN_OAFHDR_ORDER, row - rowResCom).ToString();

                    // Code, field name, label and required flag move between the two rows, while
                    // each position keeps its own Order value. For example, moving the field at
                    // order 30 up past the one at 20 gives it 20, and the other field gets 30.
                    dt.SetValue(DATACOLUMN_OAFHDR_CODE, row - rowSel, dt.GetValue(DATACOLUMN_OAFHDR_CODE, row - rowResCom).ToString());
                    dt.SetValue(DATACOLUMN_OAFHDR_FIELDNAME, row - rowSel, dt.GetValue(DATACOLUMN_OAFHDR_FIELDNAME, row - rowResCom).ToString());
                    dt.SetValue(DATACOLUMN_OAFHDR_LABEL, row - rowSel, dt.GetValue(DATACOLUMN_OAFHDR_LABEL, row - rowResCom).ToString());
                    dt.SetValue(DATACOLUMN_OAFHDR_REQ, row - rowSel, dt.GetValue(DATACOLUMN_OAFHDR_REQ, row - rowResCom).ToString());
                    dt.SetValue(DATACOLUMN_OAFHDR_ORDER, row - rowSel, dt.GetValue(DATACOLUMN_OAFHDR_ORDER, row - rowSel).ToString());

                    dt.SetValue(DATACOLUMN_OAFHDR_CODE, row - rowResCom, tmpAFCode);
                    dt.SetValue(DATACOLUMN_OAFHDR_FIELDNAME, row - rowResCom, tmpFldName);
                    dt.SetValue(DATACOLUMN_OAFHDR_LABEL, row - rowResCom, tmpLabel);
                    dt.SetValue(DATACOLUMN_OAFHDR_REQ, row - rowResCom, tmpIsReq);
                    dt.SetValue(DATACOLUMN_OAFHDR_ORDER, row - rowResCom, tmpPrevOrder);

                    // Redraws the matrix from the swapped data table before the new orders are
                    // saved.
                    mtx.LoadFromDataSource();

                    // Writes both fields' new sort orders by code. An Order value that is not an
                    // integer makes Int32.Parse throw, which the catch reports.
                    SaveAdditionalFieldOrder(sLocation, dt.GetValue(DATACOLUMN_OAFHDR_CODE, row - rowSel).ToString(), Int32.Parse(dt.GetValue(DATACOLUMN_OAFHDR_ORDER, row - rowSel).ToString()),
                    dt.GetValue(DATACOLUMN_OAFHDR_CODE, row - rowResCom).ToString(), Int32.Parse(dt.GetValue(DATACOLUMN_OAFHDR_ORDER, row - rowResCom).ToString()));

                    // Moves the selection along with the field, to row - 1 for Up and row + 1 for
                    // Down.
                    if (actionType == "Up")
                        mtx.SelectRow(row - rowSel, true, false);
                    else
                        mtx.SelectRow(row + rowSel, true, false);
                }
            }
            catch (Exception exc)
            {
                HandleException("Unable to change Additional Fields sort order", exc);
            }
            finally
            {
                SboForm.Freeze(false);
                mtx = null;
                dt = null;
            }
        }

        /// <summary>
        /// Save Additional Field Order.
        /// </summary>
        /// <returns></returns>
        private bool SaveAdditionalFieldOrder(string sLocation, string aFieldCode1, int newOrder1, string aFieldCode2, int newOrder2)
        {
            log.Debug("SaveAdditionalFieldOrder.");
            Recordset boRecordSet = null;
            try
            {
                StringBuilder SQL = new StringBuilder();
                // Sends two UPDATE statements, separated by spaces, in one DoQuery call, each
                // setting U_SortOrder for one code. Quotes in the codes are doubled and a null
                // code becomes empty.
                SQL.Append("UPDATE \"@"); SQL.Append(UDT_ORDERPADUDFS);SQL.Append("\" ");SQL.Append("SET \"U_SortOrder\" = ");SQL.Append(newOrder1);
                SQL.Append(" WHERE \"Code\"='");SQL.Append((aFieldCode1 ?? string.Empty).Replace("'", "''"));SQL.Append("'");SQL.Append("   ");
                SQL.Append("UPDATE \"@"); SQL.Append(UDT_ORDERPADUDFS); SQL.Append("\" ");SQL.Append("SET \"U_SortOrder\" = ");SQL.Append(newOrder2);
                SQL.Append(" WHERE \"Code\"='");SQL.Append((aFieldCode2 ?? string.Empty).Replace("'", "''"));SQL.Append("'");

                boRecordSet = (Recordset)(SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset));
                boRecordSet.DoQuery(SQL.ToString());
                
                return true;
            }
            catch (Exception exc)
            {
                HandleException("Error updating Additional Field Order", exc);
                return false;
            }
            finally
            {
                if (boRecordSet != null)
                {
                    Marshal.ReleaseComObject(boRecordSet);
                }
            }
        }

        #endregion

        #region Available to Promise

        /// <summary>
        /// Fills the Available to Promise section from Config, and is called only for the employee
        /// portal after LoadSettings. The order matters: the enable flag is set before the combos
        /// are enabled, the category is chosen before its queries load, and the query is chosen
        /// last.
        /// </summary>
        private void LoadAvailableToPromiseOptions()
        {
            // Select settings
            uEnbATP.Value = Config.EnableAvailableToPromise ? "Y" : "N";
            // Fixed help text describing the columns and parameters that the chosen query must
            // provide.
            eTxtATPDesc.Value = "Required fields:\r\n ItemCode nvarchar(50), Available int\r\nRequired Paramaters:\r\n ItemCodes (list of item codes) nvarchar(max),\r\n CardCode nvarchar(15), DeliveryDate datetime";
            
            // Applies the enable flag just set, so the three combos start enabled only when it is
            // "Y".
            EnableDisableAvailableToPromise();

            // Clears the validation level list before adding the two levels, so a repeated call
            // does not add them twice.
            ControlHelper.ClearValidValues(ccbValLevel);
            ccbValLevel.ValidValues.Add("Warning Only", "Warning Only");
            ccbValLevel.ValidValues.Add("Block Backorders", "Block Backorders");

            if (!string.IsNullOrEmpty(Config.ValidationLevel))
            {
                ControlHelper.SetComboBoxDefault(SBO_Company, ccbValLevel, Config.ValidationLevel);
            }

            // Load query categories into dropdown
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccbATPCat, "welnoTra_QPSetup_LoadQryCategories", true, "Code", "Name", false);

            // The stored category lacks the B1WebAPI_ prefix, so it is added back before the value
            // is passed to SetComboBoxDefault; for example "Stock" becomes "B1WebAPI_Stock".
            if (!string.IsNullOrEmpty(Config.AvaiableToPromiseQueryCategory))
            {
                string cat = !string.IsNullOrEmpty(Config.AvaiableToPromiseQueryCategory) ? $"B1WebAPI_{Config.AvaiableToPromiseQueryCategory}" : string.Empty;
                ControlHelper.SetComboBoxDefault(SBO_Company, ccbATPCat, cat);
            }

            // Query list for selected query category
            LoadCategoryQueries();

            // Select query
            if (!string.IsNullOrEmpty(Config.AvailableToPromiseQuery))
            {
                ControlHelper.SetComboBoxDefault(SBO_Company, ccbATPQuery, Config.AvailableToPromiseQuery);
            }
        }

        /// <summary>
        /// Combo Query Category Post-event, load into Query category.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool COMBOBOX_CBATPCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            try
            {
                // Reloads the query list for the newly chosen category; the finally block
                // unfreezes even when loading throws.
                SboForm.Freeze(true);
                LoadCategoryQueries();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error selecting available to promise query categories", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Enable / Disable Available to promise.
        /// </summary>
        private void EnableDisableAvailableToPromise()
        {
            // Clicking the admin email field moves focus off the Available to Promise combos
            // before their enabled state changes; all three are enabled only when the flag is "Y".
            itmO_AdmEml.Click();
            itmcbValLevel.Enabled = uEnbATP.Value == "Y";
            itmcbATPCat.Enabled = uEnbATP.Value == "Y";
            itmcbATPQuery.Enabled = uEnbATP.Value == "Y";
        }

        /// <summary>
        /// Opens ATP query link.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool LINKEDBUTTON_LKBATPQRY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_LKBATPQRY_PRESSED_EVENT_AFTER");
            
            try
            {
                SboForm.Freeze(true);
                // Passes the descriptions of both selections, the category name and the query
                // name, to LoadQueryForm, which looks for the query menu inside the category menu.
                LoadQueryForm(ccbATPCat.Selected.Description, ccbATPQuery.Selected.Description);
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening query.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        #region Post Events

        /// <summary>
        /// Enable Available to Promise checkbox post event.
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_CHECKBOX_CHKENBATP_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHECKBOX_CHKENBATP_PRESSED_EVENT_AFTER");

            try
            {
                SboForm.Freeze(true);
                // Applies the new checkbox state to the three dependent combos.
                EnableDisableAvailableToPromise();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error enabling/disabling signature to capture", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        } 

        #endregion
        
        public bool CHECKBOX_CHECKBOX_CHKUOP10_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHECKBOX_CHKUOP10_PRESSED_EVENT_AFTER");

            // The edit checkboxes are enabled only while Order Pad 10 is unchecked, and both edit
            // flags are reset to N on every click, whether the box was checked or unchecked.
            itmO_EditOr.Enabled = !cO_Uop10.Checked;
            itmO_EditQt.Enabled = !cO_Uop10.Checked;
            
            uO_AEDOR.Value = "N";
            uO_AEDQT.Value = "N";

            return true;
        }
        #region Private
        private void LoadQueryForm(string categoryName, string queryName)
        {
            log.Debug("OpenQueryForm");

            try
            {
                string xml = SBO_Application.Menus.GetAsXML();
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                // Looks for a menu titled with the query name nested anywhere under a menu titled
                // with the category name, so queries with the same name in different categories
                // are told apart; the first match is activated.
                XmlNodeList  nodes = doc.SelectNodes($"//Menu[@String='{categoryName}']//Menu[@String='{queryName}']");
                if (nodes.Count > 0)
                {
                    SBO_Application.ActivateMenuItem(nodes.Item(0).Attributes.GetNamedItem("UniqueID").InnerText);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
        }

        /// <summary>
        /// Load combo category query
        /// </summary>
        private void LoadCategoryQueries()
        {
            // An empty category description clears the query list. Otherwise the resource query,
            // in its HANA form when the database server is HANA, is formatted with the category
            // description, and its Code and Name columns fill the combo.
            if (string.IsNullOrEmpty(this.ccbATPCat.Selected.Description))
                ControlHelper.ClearValidValues(this.ccbATPQuery);
            else
            {
                string qry = QueryHelper.GetResourceQuery("welnoTra_QPSetup_LoadQryByCat", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                ControlHelper.LoadComboBoxFromQuery(this.SBO_Company, ccbATPQuery, string.Format(qry, ccbATPCat.Selected.Description), true, "Code", "Name");
            }
        }
        #endregion

        #endregion

    }
}
