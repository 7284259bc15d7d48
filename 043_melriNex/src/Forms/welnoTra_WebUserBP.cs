/*
 * Drives a UI API form that maintains a web-portal login for an employee (OHEM) or a
 * business-partner contact (OCPR). It covers the email used as user name, a temporary password,
 * the login flag and the web roles per portal application. Employees also get expense-portal
 * settings: vendor codes, a default expense category and segment/dimension defaults.
 * InitializeObject binds the controls and prepares the data tables. SetEmployee or SetContact then
 * loads the record, builds one roles data table per application and fills the matrices. The OK
 * button in update mode writes everything back through SaveEmployee or SaveBP, while license
 * checks decide tab visibility and expense-portal assignment, and a pins tab counts and deletes
 * the user's menu favourites.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using System.Reflection;
using SAPbouiCOM;
using SAPbobsCOM;
using Microsoft.VisualBasic;
using System.Collections;
using System.Linq;
using welnoTra.BLL;
using welnoTra.LicenseAPI;
using welnoTra.BLL.Objects;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Each instance owns one form. The UI references below are resolved once in LoadScreen and
    /// released on form close. sFType and UserId decide which record kind the save, role and pin
    /// queries work on.
    /// </summary>
    public class welnoTra_WebUserBP : melreTro.v33ParentSboForm
    {
       
        /// <summary>
        /// The form id is also assigned as the form XML file name in InitializeObject. Every item,
        /// data-table and column id below has to match that XML, or LoadScreen and the bindings
        /// fail when they look the id up.
        /// </summary>
        public const string FORM_ID = "ZEDS_WebUserBP";

        /// <summary>
        /// DTApp holds one row per portal application (App name, Code, SelAll flag). Its Code also
        /// names that application's roles table, built as "dTR" plus the code.
        /// </summary>
        private const string DATATABLE_DTAPP = "DTApp";
        private const string DATACOLUMN_DTAPP_APP = "App";
        private const string DATACOLUMN_DTAPP_CODE = "Code";
        private const string DATACOLUMN_DTAPP_SELALL = "SelAll";
        /// <summary>
        /// DTHDR is a single-row header table: PopulateControls adds row 0, and every read or write
        /// below uses index 0. Its columns hold the user name, password, flags, vendor codes,
        /// default category and branch.
        /// </summary>
        private const string DATATABLE_DTHDR = "DTHDR";
        private const string DATACOLUMN_DTHDR_USERNAME = "UserName";
        private const string DATACOLUMN_DTHDR_PASSWORD = "Password";
        private const string DATACOLUMN_DTHDR_ACCENABLED = "AccEnabled";
        private const string DATACOLUMN_DTHDR_SELALL = "SelAll";
        private const string DATACOLUMN_DTHDR_EEUSER = "EEUser";
        private const string DATACOLUMN_DTHDR_EVENDOR = "EVendor";
        private const string DATACOLUMN_DTHDR_CICRED = "CICred";
        private const string DATACOLUMN_DTHDR_BRANCH = "Branch";

        /// <summary>
        /// DTRoles gets one row in PopulateControls, but SetRole binds the roles matrix to the
        /// per-application "dTR" tables rather than to this one.
        /// </summary>
        private const string DATATABLE_DTROLES = "DTRoles";
        private const string DATACOLUMN_DTROLES_SEL = "Sel";
        private const string DATACOLUMN_DTROLES_ROLES = "Roles";

        private const string STATICTEXT_USERLBL = "UserLbl";
        /// <summary>
        /// Data-table and control references are filled in LoadScreen and set to null again by
        /// Release when the form closes.
        /// </summary>
        private SAPbouiCOM.DataTable dDTApp;
        private SAPbouiCOM.DataTable dDTHDR;
        private SAPbouiCOM.DataTable dDTRoles;
        private SAPbouiCOM.Item itmUserLbl;
        private SAPbouiCOM.StaticText sUserLbl;

        private const string STATICTEXT_PWDLBL = "PwdLbl";
        private SAPbouiCOM.Item itmPwdLbl;
        private SAPbouiCOM.StaticText sPwdLbl;

        private const string CHECKBOX_ACCCHK = "AccChk";
        private SAPbouiCOM.Item itmAccChk;
        private SAPbouiCOM.CheckBox cAccChk;

        private const string MATRIX_APPMTX = "AppMtx";
        private const string MATRIXCOLUMN_APPMTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_APPMTX_APP = "App";
        private const string MATRIXCOLUMN_APPMTX_CODE = "Code";
        private SAPbouiCOM.Item itmAppMtx;
        private SAPbouiCOM.Matrix mAppMtx;

        /// <summary>
        /// Item ids "1" and "2" are the standard OK/Update and Cancel buttons of a UI API form.
        /// </summary>
        private const string BUTTON_1 = "1";
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;

        private const string BUTTON_2 = "2";
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;

        private const string MATRIX_ROLESMTX = "RolesMtx";
        private const string MATRIXCOLUMN_ROLESMTX_BLANK = "Blank";
        private const string MATRIXCOLUMN_ROLESMTX_SEL = "Sel";
        private const string MATRIXCOLUMN_ROLESMTX_ROLES = "Roles";
        private SAPbouiCOM.Item itmRolesMtx;
        private SAPbouiCOM.Matrix mRolesMtx;

        private const string CHECKBOX_SELALLCHK = "SelAllChk";
        private SAPbouiCOM.Item itmSelAllChk;
        private SAPbouiCOM.CheckBox cSelAllChk;

        private const string EDITTEXT_PWDTXT = "PwdTxt";
        private SAPbouiCOM.Item itmPwdTxt;
        private SAPbouiCOM.EditText ePwdTxt;

        private const string EDITTEXT_USERTXT = "UserTxt";
        private SAPbouiCOM.Item itmUserTxt;
        private SAPbouiCOM.EditText eUserTxt;

        private const string FOLDER_ROLES = "Roles";
        private SAPbouiCOM.Item itmRoles;
        private SAPbouiCOM.Folder fRoles;

        private const string FOLDER_EXPUSER = "ExpUser";
        private SAPbouiCOM.Item itmExpUser;
        private SAPbouiCOM.Folder fExpUser;

        private const string FOLDER_CUSTPORTAL = "CustPortal";


        private const string CHOOSEFROMLIST_CFLVEND1 = "CFLVend1";
        private const string CHOOSEFROMLIST_CFLVEND2 = "CFLVend2";

        private const string EDITTEXT_EMPVTXT = "EmpVTxt";
        private SAPbouiCOM.Item itmEmpVTxt;
        private SAPbouiCOM.EditText eEmpVTxt;

        private const string EDITTEXT_CCREDTXT = "CCredTxt";
        private SAPbouiCOM.Item itmCCredTxt;
        private SAPbouiCOM.EditText eCCredTxt;
        private const string STATICTEXT_EEUSLBL = "EEUsLbl";
        private SAPbouiCOM.Item itmEEUsLbl;
        private SAPbouiCOM.StaticText sEEUsLbl;

        /// <summary>
        /// Both vendor lists receive a CardType equal to S condition in SetConditions.
        /// </summary>
        private SAPbouiCOM.ChooseFromList cCFLVend1;
        private SAPbouiCOM.ChooseFromList cCFLVend2;

        private const string CHECKBOX_EEUSCHK = "EEUsChk";
        private SAPbouiCOM.Item itmEEUsChk;
        private SAPbouiCOM.CheckBox cEEUsChk;

        private const string STATICTEXT_DEFECATLBL = "DefECatLbl";
        private SAPbouiCOM.Item itmDefECatLbl;
        private SAPbouiCOM.StaticText sDefECatLbl;

        private const string COMBOBOX_DEFECATCMB = "DefECatCmb";
        private const string DATACOLUMN_DTHDR_DECATEGORY = "DECategory";
        private SAPbouiCOM.Item itmDefECatCmb;
        private SAPbouiCOM.ComboBox cDefECatCmb;

        private const string CHECKBOX_ALLOSEGCHK = "AllOSegChk";
        private const string DATACOLUMN_DTHDR_ALLOSEGCHK = "AllOSegChk";
        private SAPbouiCOM.Item itmAllOSegChk;
        private SAPbouiCOM.CheckBox cAllOSegChk;

        private const string MATRIX_SEGDIMMTX = "SegDimMtx";
        private const string MATRIXCOLUMN_SEGDIMMTX_TYPE = "Type";
        private const string MATRIXCOLUMN_SEGDIMMTX_SEGDIM = "SegDim";
        private const string MATRIXCOLUMN_SEGDIMMTX_RULE = "Rule";
        private const string MATRIXCOLUMN_SEGDIMMTX_DEFVAL = "DefVal";
        private const string MATRIXCOLUMN_SEGDIMMTX_DVCODE = "DVCode";
        private const string MATRIXCOLUMN_SEGDIMMTX_CODE = "Code";
        private SAPbouiCOM.Item itmSegDimMtx;
        private SAPbouiCOM.Matrix mSegDimMtx;

        /// <summary>
        /// DTRMtx holds the segment/dimension matrix. It has one row per mapping rule whose source
        /// is "From User", holding Type ("Seg" or "Dim"), SegDim, the mapping Code, the default
        /// value code (DVCode) and its description (DefVal).
        /// </summary>
        private const string DATATABLE_DTRMTX = "DTRMtx";
        private const string DATACOLUMN_DTRMTX_TYPE = "Type";
        private const string DATACOLUMN_DTRMTX_SEGDIM = "SegDim";
        private const string DATACOLUMN_DTRMTX_RULE = "Rule";
        private const string DATACOLUMN_DTRMTX_DEFVAL = "DefVal";
        private const string DATACOLUMN_DTRMTX_DVCODE = "DVCode";
        private const string DATACOLUMN_DTRMTX_CODE = "Code";
        private SAPbouiCOM.DataTable dDTRMtx;

        private SAPbouiCOM.Item itmCustPortal;
        private SAPbouiCOM.Folder fCustPortal;


        private const string COMBOBOX_BRANCHCMB = "BranchCmb";
        private SAPbouiCOM.Item itmBranchCmb;
        private SAPbouiCOM.ComboBox cBranchCmb;
       
        /// <summary>
        /// DI API objects for the loaded record. SetEmployee fills oEmpInfo, while the SetContact
        /// overloads fill oBPInfo and leave oCntInfo on the matching contact line, which the save
        /// methods then write through.
        /// </summary>
        private SAPbobsCOM.EmployeesInfo oEmpInfo;
        private SAPbobsCOM.BusinessPartners oBPInfo;
        private SAPbobsCOM.ContactEmployees oCntInfo;

        /// <summary>
        /// Recreated from the connection string in the connections table each time a license check
        /// runs, so it reflects the licensing store at that moment.
        /// </summary>
        welnoTra.LicenseAPI.LicenseManager licenseManager;
        IEnumerable<InstalledModule> InstalledModules;

        /// <summary>
        /// Set to "Employee" or "Contact" by the Set methods. The save, role and pin code treat any
        /// value other than "Contact" as an employee.
        /// </summary>
        private string sFType = String.Empty;

        private string connectionString = String.Empty;

        private string sUEmailID = String.Empty;

        /// <summary>
        /// User-defined field names read from and written to the employee or contact record; the
        /// Y/N flags are compared as strings.
        /// </summary>
        private const string UDF_LOGIN_ENABLED = "U_v33_IsLoginEnabled";
        private const string UDF_TEMP_PASSWORD = "U_v33_TempPassword";
        private const string UDF_BRANCH_ID = "U_ZEDS_BPLId";
        private const string UDF_VENDOR_CODE = "U_ZEDS_VendorCode";
        private const string UDF_CI_VENDOR_CODE = "U_ZEDS_CIVendorCode";
        private const string UDF_ALLOW_EXPENSE_USER = "U_ZEDS_AllowExpUser";
        private const string UDF_DEF_EXP_CATEGORY = "U_ZEDS_DfltExpCat";
        private const string UDF_WEB_ROLES = "U_v33_B1WebRoles";
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";

        /// <summary>
        /// Application code whose roles table ("dTR" plus this code) holds the Expense User and GL
        /// Override roles that the two checkboxes keep in sync.
        /// </summary>
        private const string sDTExpenseUserRole = "ZQP";
        private const string sExpenseUserRole = "Expense User";

        /// <summary>
        /// Value and description of the first branch combo entry; SaveBP turns it into an empty
        /// branch field.
        /// </summary>
        private const string sUseAllBranch = "Use All Branches";

        private const string sGLOverrideRole = "GL Override";

        /// <summary>
        /// Names compared with InstalledModule.Name from the license manager: the first gates
        /// expense-user assignment, the second the customer portal tab.
        /// </summary>
        private const string sExpenseUserRoleModule = "ZB1EPE";
        private const string sCustomerPortalModule = "ZPORC";

        /// <summary>
        /// {0} receives the comma-joined list of rejected characters, with the space written as "
        /// Space".
        /// </summary>
        const string INVALID_CHARACTERS = "Invalid characters detected, please do not use: {0}";

        private const string UDT_EXPENSE_CATEGORY = "ZEDS_EXPCATEGORY";
        /// <summary>
        /// Table name passed to the sequence helper for new segment/dimension row codes; the rows
        /// themselves go to the prefixed portal seg/dim table.
        /// </summary>
        private const string UDT_WEB_USER_SEG_DIM = "ZEDS_EXPUSERSEGDIM";

        private const string STATICTEXT_PINS = "lbPins";
        private const string BUTTON_DELETE_PINS = "btDelPins";
        private SAPbouiCOM.Item itmLbPins;
        private SAPbouiCOM.StaticText sLbPins;

        private SAPbouiCOM.Item itmBtnReset;
        private SAPbouiCOM.Button bBtnReset;
        /// <summary>
        /// {0} is the count from GetPinCountByUser; a count of 3 gives "3 menu items have been
        /// pinned by this user."
        /// </summary>
        private const string PINNED_USER_MESSAGE = "{0} menu items have been pinned by this user.";

        public welnoTra_WebUserBP()
        {
        }

        /// <summary>
        /// Loads the form from its XML, registers it with the add-on under
        /// "&lt;FormUID&gt;;&lt;namespace&gt;", then binds all controls. PopulateControls runs
        /// inside this call and reads sFType, so SetType has to be called before InitializeObject
        /// to affect which tab is hidden.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_WebUserBP Form.");

            this.FormXMLFile = FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enbTemplate, FormUID);

            string sFormNameSpace = this.GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". The form is then registered under the key "<FormUID>;melriNex".
            sFormNameSpace = sFormNameSpace.Remove(sFormNameSpace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sFormNameSpace, this);

            LoadScreen();
        }

        /// <summary>
        /// Stores the record kind for PopulateControls: "Employee" keeps the expense tab and hides
        /// the customer portal tab, and any other value hides the expense tab.
        /// </summary>
        public void SetType(string sType)
        {
            sFType = sType;
        }

        /// <summary>
        /// Resolves every item by its XML id and keeps the typed Specific object for later use; an
        /// id that is not on the form makes the lookup fail here before any data loads.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_WebUserBP screen items.");

            // The three header data tables come from the form XML; the per-application roles
            // tables are added later in CreatePopulateRolesDT.
            dDTApp = SboForm.DataSources.DataTables.Item(DATATABLE_DTAPP);
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dDTRoles = SboForm.DataSources.DataTables.Item(DATATABLE_DTROLES);
            itmUserLbl = SboForm.Items.Item(STATICTEXT_USERLBL);
            sUserLbl = ((SAPbouiCOM.StaticText)(itmUserLbl.Specific));
            itmPwdLbl = SboForm.Items.Item(STATICTEXT_PWDLBL);
            sPwdLbl = ((SAPbouiCOM.StaticText)(itmPwdLbl.Specific));
            itmAccChk = SboForm.Items.Item(CHECKBOX_ACCCHK);
            cAccChk = ((CheckBox)(itmAccChk.Specific));
            itmAppMtx = SboForm.Items.Item(MATRIX_APPMTX);
            mAppMtx = ((Matrix)(itmAppMtx.Specific));
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = ((Button)(itm1.Specific));
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = ((Button)(itm2.Specific));
            itmRolesMtx = SboForm.Items.Item(MATRIX_ROLESMTX);
            mRolesMtx = ((Matrix)(itmRolesMtx.Specific));
            itmSelAllChk = SboForm.Items.Item(CHECKBOX_SELALLCHK);
            cSelAllChk = ((CheckBox)(itmSelAllChk.Specific));
            itmPwdTxt = SboForm.Items.Item(EDITTEXT_PWDTXT);
            ePwdTxt = ((EditText)(itmPwdTxt.Specific));
            itmUserTxt = SboForm.Items.Item(EDITTEXT_USERTXT);
            eUserTxt = ((EditText)(itmUserTxt.Specific));
            itmRoles = SboForm.Items.Item(FOLDER_ROLES);
            fRoles = ((Folder)(itmRoles.Specific));
            itmExpUser = SboForm.Items.Item(FOLDER_EXPUSER);
            fExpUser = ((Folder)(itmExpUser.Specific));
            itmEmpVTxt = SboForm.Items.Item(EDITTEXT_EMPVTXT);
            eEmpVTxt = ((EditText)(itmEmpVTxt.Specific));
            itmCCredTxt = SboForm.Items.Item(EDITTEXT_CCREDTXT);
            eCCredTxt = ((EditText)(itmCCredTxt.Specific));
            cCFLVend1 = SboForm.ChooseFromLists.Item(CHOOSEFROMLIST_CFLVEND1);
            cCFLVend2 = SboForm.ChooseFromLists.Item(CHOOSEFROMLIST_CFLVEND2);
            itmEEUsLbl = SboForm.Items.Item(STATICTEXT_EEUSLBL);
            sEEUsLbl = ((SAPbouiCOM.StaticText)(itmUserLbl.Specific));
            itmEEUsChk = SboForm.Items.Item(CHECKBOX_EEUSCHK);
            cEEUsChk = ((CheckBox)(itmEEUsChk.Specific));
            itmDefECatLbl = SboForm.Items.Item(STATICTEXT_DEFECATLBL);
            sDefECatLbl = ((SAPbouiCOM.StaticText)(itmDefECatLbl.Specific));
            itmDefECatCmb = SboForm.Items.Item(COMBOBOX_DEFECATCMB);
            cDefECatCmb = ((ComboBox)(itmDefECatCmb.Specific));
            itmAllOSegChk = SboForm.Items.Item(CHECKBOX_ALLOSEGCHK);
            cAllOSegChk = ((CheckBox)(itmAllOSegChk.Specific));
            itmSegDimMtx = SboForm.Items.Item(MATRIX_SEGDIMMTX);
            mSegDimMtx = ((Matrix)(itmSegDimMtx.Specific));
            dDTRMtx = SboForm.DataSources.DataTables.Item(DATATABLE_DTRMTX);
            itmCustPortal = SboForm.Items.Item(FOLDER_CUSTPORTAL);
            fCustPortal = ((Folder)(itmCustPortal.Specific));
            itmBranchCmb = SboForm.Items.Item(COMBOBOX_BRANCHCMB);
            cBranchCmb = ((ComboBox)(itmBranchCmb.Specific));

            itmBtnReset = SboForm.Items.Item(BUTTON_DELETE_PINS);
            bBtnReset = ((Button)(itmBtnReset.Specific));

            itmLbPins = SboForm.Items.Item(STATICTEXT_PINS);
            sLbPins = ((StaticText)(itmLbPins.Specific));

            // PopulateControls uses the references resolved above, so it runs last.
            PopulateControls();
        }

        /// <summary>
        /// Finds this class's fields whose type name contains SAPbouiCOM, releases each non-null
        /// COM wrapper and sets the field to null. Errors are only logged, so closing the form is
        /// never interrupted by a failed release.
        /// </summary>
        private void Release()
        {
            try
            {
                FieldInfo[] oFormInfo = this.GetType().GetFields(BindingFlags.NonPublic);

                foreach (FieldInfo oField in oFormInfo)
                {
                    // Only UI API fields are matched; the DI API record objects are not touched
                    // here.
                    if (oField.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = oField.GetValue(this);
                        if (fieldValue != null)
                        {
                            Marshal.ReleaseComObject(oField.GetValue(this));
                            oField.SetValue(this, null);
                        }
                    }
                }
            }
            catch (System.Exception er)
            {
                string msg = string.Format("Release COM objects: {0}", er.Message.ToString());
                log.Error(msg, er);
            }
        }

        /// <summary>
        /// Logs the wrapped exception, then shows one text built from the message and the whole
        /// InnerException chain in the status bar and a modal box. For example, "Error saving
        /// changes" with an outer "A" wrapping "B" gives "Error saving changes: A; B; ".
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message,ex));
            StringBuilder sbMessage = new StringBuilder();

            sbMessage.Append(Message);
            if (ex != null) sbMessage.Append(": ");

            while (ex != null)
            {
                sbMessage.Append(ex.Message);
                sbMessage.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to both places; the message box has a single "&Ok" button and
            // waits for the user.
            SBO_Application.StatusBar.SetText(sbMessage.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbMessage.ToString(), 1, "&Ok", "", "");
        }

        #region Overrides
        /// <summary>
        /// Before-handler, where setting BubbleEvent to false cancels the default UI action. While
        /// the segment/dimension child form is open, its id is non-empty in ManageChild. In that
        /// state, item presses, clicks, double-clicks, validation, link presses and closing put a
        /// warning on the status bar and bring the child form to the front.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            ManageChild mc = ManageChild.GetInstance();

            try
            {
                switch (pVal.EventType)
                {
                    #region BoEventType.et_ITEM_PRESSED
                    case BoEventTypes.et_ITEM_PRESSED:
                        #region Focus Segment & Dimension
                        // This break leaves the event-type switch, so no per-item press handler
                        // runs while the child form is open.
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgWebUserSegDim).Select();
                            break;
                        }
                        #endregion

                        // Folder presses only switch pane levels: Roles is 1, ExpUser 2,
                        // CustPortal 3 and the "Pins" folder 4. Items placed on a pane show only
                        // at that level.
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_ACCCHK:
                                // The handler's return value becomes BubbleEvent, so false cancels
                                // the press; BUTTON_1 returns false when a save fails.
                                BubbleEvent = CHECKBOX_ACCCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case CHECKBOX_SELALLCHK:
                                BubbleEvent = CHECKBOX_SELALLCHK_PRESSED_EVENT_BEFORE(pVal);
                                break;
                            case FOLDER_ROLES:
                                SboForm.PaneLevel = 1;
                                BubbleEvent = true;
                                break;
                            case FOLDER_EXPUSER:
                                SboForm.PaneLevel = 2;
                                BubbleEvent = true;
                                break;
                            case FOLDER_CUSTPORTAL:
                                SboForm.PaneLevel = 3;
                                BubbleEvent = true;
                                break;
                            case "Pins":
                                SboForm.PaneLevel = 4;
                                BubbleEvent = true;
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_ITEM_PRESSED

                    #region BoEventType.et_FORM_LOAD
                    case BoEventTypes.et_FORM_LOAD:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_APPMTX:
                                BubbleEvent = MATRIX_APPMTX_SORT_EVENT_BEFORE(pVal);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_FORM_LOAD

                    #region BoEventType.et_DOUBLE_CLICK
                    case BoEventTypes.et_DOUBLE_CLICK:
                        #region Focus Segment & Dimension
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgWebUserSegDim).Select();
                        }
                        #endregion

                        switch (pVal.ItemUID)
                        {
                            // The double-click handler always returns true, so it sets BubbleEvent
                            // to true.
                            case MATRIX_APPMTX:
                                BubbleEvent = MATRIX_APPMTX_DOUBLE_CLICK_EVENT_BEFORE(pVal);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_DOUBLE_CLICK

                    #region BoEventType.et_FORM_CLOSE
                    // Cancelling the close while the child form is open keeps this form and its
                    // data alive.
                    case BoEventTypes.et_FORM_CLOSE:
                       
                        #region Focus Segment & Dimension
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgWebUserSegDim).Select();
                        }
                        #endregion
                        break;
                    #endregion BoEventType.et_FORM_CLOSE

                    #region BoEventType.et_CLICK
                    case BoEventTypes.et_CLICK:
                        #region Focus Segment & Dimension
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgWebUserSegDim).Select();
                        }
                        #endregion
                        break;
                    #endregion BoEventType.et_CLICK

                    #region BoEventType.et_VALIDATE
                    case BoEventTypes.et_VALIDATE:
                        #region Focus Segment & Dimension
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgExpTypeMatchRule).Select();
                        }
                        #endregion
                        break;
                    #endregion BoEventType.et_VALIDATE

                    #region BoEventType.et_MATRIX_LINK_PRESSED
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        #region Focus Segment & Dimension
                        if (mc.sgWebUserSegDim != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("GL Account Segment & Cost Center Dimension");
                            SBO_Application.Forms.Item(mc.sgWebUserSegDim).Select();
                        }
                        #endregion
                        break;
                    #endregion BoEventType.et_MATRIX_LINK_PRESSED

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (System.Exception er)
            {
                this.HandleException("Error in handle item event before", er);
            }
        }

        /// <summary>
        /// After-handler that sends presses, choose-from-list selections and segment/dimension link
        /// presses to the handlers below. When the form closes it releases the DI and UI COM
        /// objects, and any exception goes through HandleException.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    #region BoEventType.et_ITEM_PRESSED
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_ACCCHK:
                                BubbleEvent = CHECKBOX_ACCCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELETE_PINS:
                                BubbleEvent = BUTTON_DELETE_PINS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_SELALLCHK:
                                BubbleEvent = CHECKBOX_SELALLCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_EEUSCHK:
                                // Ticking the expense-user box mirrors its value into the Expense
                                // User role.
                                BubbleEvent = CHECKBOX_EEUSCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_ALLOSEGCHK:
                                // Ticking AllOSegChk mirrors its value into the GL Override role.
                                BubbleEvent = CHECKBOX_ALLOSEGCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_ITEM_PRESSED

                    #region BoEventType.et_FORM_CLOSE
                    case BoEventTypes.et_FORM_CLOSE:
                        // The employee DI object is released first, then the UI API fields.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    #endregion BoEventType.et_FORM_CLOSE

                    #region BoEventType.et_CHOOSE_FROM_LIST
                    case BoEventTypes.et_CHOOSE_FROM_LIST:
                        switch (pVal.ItemUID)
                        {
                            case EDITTEXT_EMPVTXT:
                                BubbleEvent = EDITTEXT_EMPVTXT_CHOOSE_FROM_LIST_AFTER(pVal);
                                break;
                            case EDITTEXT_CCREDTXT:
                                BubbleEvent = EDITTEXT_CCREDTXT_CHOOSE_FROM_LIST_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_CHOOSE_FROM_LIST

                    #region BoEventType.et_MATRIX_LINK_PRESSED
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_SEGDIMMTX:
                                // Opens the child form for the clicked segment/dimension row.
                                BubbleEvent = MATRIX_SEGDIMMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion BoEventType.et_MATRIX_LINK_PRESSED

                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (System.Exception er)
            {
                this.HandleException("Error in handle item event after", er);
            }
        }
        #endregion

        #region Form Data
        /// <summary>
        /// Only shows the warning; the callers also set BubbleEvent to false and focus the child
        /// form.
        /// </summary>
        private void ShowChildMessage(string type)
        {
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }


        /// <summary>
        /// Resolved through UDTComplianceHelper on every access, so the table name follows whatever
        /// prefix the helper returns.
        /// </summary>
        private string UDT_PORTAL_CONFIG 
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        /// <summary>
        /// Holds the employee number or the contact's internal code. The pin queries are formatted
        /// with it, so it must be set before ConfigurePinTab runs.
        /// </summary>
        private int UserId { get; set; }

        /// <summary>
        /// Runs once from LoadScreen. It adds the single header and roles rows, selects the Roles
        /// folder, binds the applications matrix and sets the vendor list conditions, then hides
        /// the tab that does not apply to sFType. For employees it also reads the portal config XML
        /// and disables the credit-card vendor field when AllowCompCreditCards is false.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_WebUserBP controls.");

            SAPbobsCOM.UserTable oConfigTable = null;

            try
            {
                // An exception whose message is exactly LicensingDBConnectionFailed closes the
                // form in the catch block instead of showing an error.
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);
                SboForm.Freeze(true);
                // Bound controls read row 0 of these tables, so each needs that row before any
                // value is written.
                dDTHDR.Rows.Add();
                dDTRoles.Rows.Add();
                // Raises the Roles folder press, whose before-handler sets pane level 1.
                itmRoles.Click();
                BindDataColumns();
                SetConditions();

                // Only "Employee" keeps the expense tab; an empty sFType (SetType not called) is
                // handled like a contact here.
                if (sFType != "Employee")
                {
                    itmExpUser.Enabled = false;
                    itmExpUser.Visible = false;
                }
                else
                {
                    itmCustPortal.Enabled = false;
                    itmCustPortal.Visible = false;

                    oConfigTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                    string configXml = string.Empty;

                    // The portal configuration is one row under the fixed key "ZQPCFG1". A missing
                    // row leaves configXml empty and the defaults apply.
                    if (oConfigTable.GetByKey("ZQPCFG1"))
                        configXml = ((string)oConfigTable.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value);

                    if (!string.IsNullOrEmpty(configXml))
                    {
                        // Deserialized only when the XML is non-empty; otherwise the credit-card
                        // field keeps its state.
                        QueryPortalConfig portalConfig = BaseConfig<QueryPortalConfig>.Deserialize(configXml);
                        
                        if (portalConfig.AllowCompCreditCards == false)
                        {
                            itmCCredTxt.Enabled = false;
                        }
                    }
                }

                // Freeze(true) and Freeze(false) are paired on both the normal and the error path
                // so the form does not stay frozen.
                SboForm.Refresh();
                SboForm.Freeze(false);

            }
            catch (Exception er)
            {
                SboForm.Refresh();
                SboForm.Freeze(false);
                if (er.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error populating form", er);
                }
            }
        }

        /// <summary>
        /// Clears both matrices and binds the application matrix columns by position: columns 0 and
        /// 2 show Code and column 1 shows App. The roles matrix is bound later, in SetRole.
        /// </summary>
        private void BindDataColumns()
        {
            #region Clear the data sources
            log.Debug("BinDataColumns");
            mAppMtx.Clear();
            mRolesMtx.Clear();
            #endregion Clear the data sources

            #region Set up the binding for the Matrixes
            //
            //-- App Matrix
            //
            SAPbouiCOM.Column oColumn = mAppMtx.Columns.Item(0);
            oColumn.DataBind.Bind(dDTApp.UniqueID, DATACOLUMN_DTAPP_CODE);
            oColumn = mAppMtx.Columns.Item(1);
            oColumn.DataBind.Bind(dDTApp.UniqueID, DATACOLUMN_DTAPP_APP);
            oColumn = mAppMtx.Columns.Item(2);
            oColumn.DataBind.Bind(dDTApp.UniqueID, DATACOLUMN_DTAPP_CODE);
            #endregion Set up the binding for the Matrixes
        }

        /// <summary>
        /// Loads employee EmployeeNo: email, password, login flag and vendor codes from its user
        /// fields, the expense-portal license state, categories and segment/dimension defaults. It
        /// then lists all portal applications, builds each application's roles table and opens on
        /// the first application. The form ends in OK mode, so later edits move it to update mode,
        /// and an unknown employee only shows a message.
        /// </summary>
        public void SetEmployee(string FormTitle, int EmployeeNo)
        {
            sFType = "Employee";
            log.Debug("SetEmployee");
            string sTitle = FormTitle + ": {0} {1}";
            Recordset oRecordset = null;

            try
            {
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);

                SboForm.Freeze(true);

                // oEmpInfo keeps this employee loaded; SaveEmployee later writes to the same
                // object.
                oEmpInfo = (EmployeesInfo)SBO_Company.GetBusinessObject(BoObjectTypes.oEmployeesInfo);
                if (oEmpInfo.GetByKey(EmployeeNo))
                {
                    // License data comes from a separate store whose connection string is read
                    // from the connections table.
                    connectionString = dorneNo_AddOn.GetLicConnectionString(SBO_Company.UserTables.Item("ZEDS_CONNECTIONS"));
                    licenseManager = new LicenseManager(connectionString, false);
                    this.InstalledModules = licenseManager.GetInstalledModules();

                    string sModuleName = sExpenseUserRoleModule;
                    InstalledModule moduleToCheck = null;
                    bool IsModuleInstalled = false;
                    foreach (InstalledModule module in InstalledModules)
                    {
                        if (module.Name == sModuleName)
                        {
                            moduleToCheck = module;
                            IsModuleInstalled = true;
                            break;
                        }
                    }

                    // The warning label shows only when the module is installed, no assignment is
                    // left (count 0) and this email is not already assigned. With free assignments
                    // or no module it is hidden. When the employee is already assigned, the label
                    // keeps its current state.
                    if (IsModuleInstalled)
                    {
                        if (licenseManager.CheckAvailableAssignments(moduleToCheck, "P") != 0)
                        {
                            itmEEUsLbl.Visible = false;
                        }
                        else
                        {
                            if (!licenseManager.IsUserAssigned(moduleToCheck, oEmpInfo.eMail, SBO_Application.Company.DatabaseName, "P"))
                            {
                                itmEEUsLbl.Visible = true;
                            }
                        }
                    }
                    else
                    {
                        itmEEUsLbl.Visible = false;
                    }


                    eUserTxt.Value = oEmpInfo.eMail;
                    ePwdTxt.Value = ((string)oEmpInfo.UserFields.Fields.Item(UDF_TEMP_PASSWORD).Value);
                    // Only the exact string "Y" ticks the box; "N", blank or any other value leave
                    // it unticked.
                    cAccChk.Checked = ((string)oEmpInfo.UserFields.Fields.Item(UDF_LOGIN_ENABLED).Value) == "Y";
                    eCCredTxt.Value = ((string)oEmpInfo.UserFields.Fields.Item(UDF_CI_VENDOR_CODE).Value);
                    eEmpVTxt.Value = ((string)oEmpInfo.UserFields.Fields.Item(UDF_VENDOR_CODE).Value);
                    // The flag goes into the header table because CheckUncheckUserExpenseRole and
                    // SaveEmployee read it from there.
                    if (((string)oEmpInfo.UserFields.Fields.Item(UDF_ALLOW_EXPENSE_USER).Value).Trim() == "Y")
                    {
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_EEUSER, 0, "Y");
                    }
                    else
                    {
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_EEUSER, 0, "N");
                    }

                    // The category code is trimmed; an empty value makes LoadComboCategory select
                    // the first category.
                    LoadComboCategory(((string)oEmpInfo.UserFields.Fields.Item(UDF_DEF_EXP_CATEGORY).Value).Trim());
                    LoadSegDimMatrix(EmployeeNo.ToString());

                    cEEUsChk.Checked = ((string)oEmpInfo.UserFields.Fields.Item(UDF_ALLOW_EXPENSE_USER).Value).Trim() == "Y";

                    SboForm.Title = string.Format(sTitle, oEmpInfo.FirstName, oEmpInfo.LastName);

                    // Lists every portal application with SelAll starting as 'N'.
                    // CreatePopulateRolesDT builds one table per row returned here, so it must run
                    // after this query.
                    StringBuilder sb = new StringBuilder();
                    sb.Append("SELECT \"Name\" as \"");
                    sb.Append(DATACOLUMN_DTAPP_APP);
                    sb.Append("\", \"Code\" as \"");
                    sb.Append(DATACOLUMN_DTAPP_CODE);
                    sb.Append("\", 'N' as \"");
                    sb.Append(DATACOLUMN_DTAPP_SELALL);
                    sb.Append("\" FROM \"@");
                    sb.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALAPPS"));
                    sb.Append("\"");

                    dDTApp.ExecuteQuery(sb.ToString());
                    // Width 0 hides the Code column, while SetRole can still read the code from
                    // its cells.
                    mAppMtx.Columns.Item(DATACOLUMN_DTAPP_CODE).Width = 0;
                    mAppMtx.LoadFromDataSource();

                    SAPbouiCOM.ColumnTitle oColumnTitle = mAppMtx.Columns.Item(DATACOLUMN_DTAPP_APP).TitleObject;
                    oColumnTitle.Sortable = false;

                    // Must run after dDTApp is filled and before IsCheckedGLOverride, which reads
                    // the expense application's roles table.
                    CreatePopulateRolesDT();

                    // GL OVERRIDE //
                    if (IsCheckedGLOverride())
                    {
                        // The checkbox and the header value are both set, so a later save or sync
                        // sees the same Y.
                        cAllOSegChk.Checked = true;
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_ALLOSEGCHK, 0, "Y");
                    }

                    // Clicking cell 1 of the App column raises the after-click handler, which
                    // binds the first application's roles through SetRole.
                    SboForm.Freeze(false);
                    itmRoles.Click();
                    mAppMtx.Columns.Item(DATACOLUMN_DTAPP_APP).Cells.Item(1).Click();

                    // UserId has to be set before ConfigurePinTab, which formats the pin count
                    // query with it.
                    UserId = EmployeeNo;
                    ConfigurePinTab();
                }
                else
                {
                    dorneNoMenuOption.ShowMessage("Employee Info could not be retrieved");
                }
                // OK mode marks the loaded values as unchanged; BUTTON_1 saves only from update
                // mode.
                SboForm.Mode = BoFormMode.fm_OK_MODE;
                itmSelAllChk.Refresh();
            }
            catch (Exception er)
            {
                if (er.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Unable to check the Customer Portal - Branch", er);
                }
            }
            finally
            {
                if (oRecordset != null)
                {
                    Marshal.ReleaseComObject(oRecordset);
                    oRecordset = null;
                }
            }
        }

        /// <summary>
        /// Loads the contact named Contact of business partner CardCode. Lines are scanned in order
        /// and the first with an exactly equal Name wins, giving UserId its internal code. It then
        /// fills the login fields, lists applications, builds roles tables and fills the branch
        /// combo. An unknown partner or contact shows a message, and the finally block sets OK mode
        /// in every case, including the early return.
        /// </summary>
        public void SetContact(string FormTitle, string CardCode, string Contact)
        {
            sFType = "Contact";
            log.Debug("SetContact");
            string sTitle = FormTitle + ": {0} {1}";
            Recordset oRecordset = null;

            try
            {
                SboForm.Freeze(true);

                oBPInfo = (BusinessPartners)SBO_Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                if (oBPInfo.GetByKey(CardCode))
                {
                    oCntInfo = oBPInfo.ContactEmployees;
                    bool IsFound = false;
                    for (int i = 0; i <= oCntInfo.Count - 1; i++)
                    {
                        // SetCurrentLine leaves oCntInfo on the matched line, which SaveBP later
                        // writes to; without a match the method returns before reading any field.
                        oCntInfo.SetCurrentLine(i);

                        if (oCntInfo.Name == Contact)
                        {
                            UserId = oCntInfo.InternalCode;
                            IsFound = true;
                            break;
                        }
                    }

                    if (!IsFound)
                    {
                        dorneNoMenuOption.ShowMessage("Contact Info could not be retrieved");
                        return;
                    }

                    int iInternalCode = 0;
                    int.TryParse(Contact, out iInternalCode);

                    ConfigurePinTab();

                    // Unlike the employee path, no vendor, category or segment fields are loaded
                    // for a contact.
                    eUserTxt.Value = oCntInfo.E_Mail;
                    ePwdTxt.Value = ((string)oCntInfo.UserFields.Fields.Item(UDF_TEMP_PASSWORD).Value);
                    cAccChk.Checked = ((string)oCntInfo.UserFields.Fields.Item(UDF_LOGIN_ENABLED).Value) == "Y";

                    SboForm.Title = string.Format(sTitle, oCntInfo.Name, "");

                    StringBuilder sb = new StringBuilder();
                    sb.Append("SELECT \"Name\" as \"");
                    sb.Append(DATACOLUMN_DTAPP_APP);
                    sb.Append("\", \"Code\" ");
                    sb.Append(", 'N' as \"");
                    sb.Append(DATACOLUMN_DTAPP_SELALL);
                    sb.Append("\" FROM \"@");
                    sb.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALAPPS"));
                    sb.Append("\"");

                    dDTApp.ExecuteQuery(sb.ToString());
                    mAppMtx.LoadFromDataSource();

                    CreatePopulateRolesDT();

                    // The branch id stored on the contact preselects the combo; "0" or empty
                    // selects "Use All Branches".
                    CheckCustomerPortalBranch(CardCode, ((string)oCntInfo.UserFields.Fields.Item(UDF_BRANCH_ID).Value));
                    SboForm.Freeze(false);
                    mAppMtx.Columns.Item(DATACOLUMN_DTAPP_APP).Cells.Item(1).Click();
                }
                else
                {
                    dorneNoMenuOption.ShowMessage("BP Info could not be retrieved");
                }

            }
            catch (Exception er)
            {
                HandleException("Unable to retrieve BP Data", er);
            }
            finally
            {
                SboForm.Mode = BoFormMode.fm_OK_MODE;
                if (oRecordset != null)
                {
                    Marshal.ReleaseComObject(oRecordset);
                    oRecordset = null;
                }
            }
        }

        /// <summary>
        /// Same as the name-based overload, but it matches the contact by InternalCode and sets
        /// UserId after the lists are built. The finally block also unfreezes the form, which
        /// covers the early return after a failed match.
        /// </summary>
        public void SetContact(string FormTitle, string CardCode, int Contact)
        {
            sFType = "Contact";
            log.Debug("SetContact");
            string sTitle = FormTitle + ": {0} {1}";
            Recordset oRecordset = null;

            try
            {
                SboForm.Freeze(true);

                oBPInfo = (BusinessPartners)SBO_Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                if (oBPInfo.GetByKey(CardCode))
                {
                    oCntInfo = oBPInfo.ContactEmployees;
                    bool IsFound = false;
                    for (int i = 0; i <= oCntInfo.Count - 1; i++)
                    {
                        oCntInfo.SetCurrentLine(i);
                        if (oCntInfo.InternalCode == Contact)
                        {
                            IsFound = true;
                            break;
                        }
                    }

                    if (!IsFound)
                    {
                        dorneNoMenuOption.ShowMessage("Contact Info could not be retrieved");
                        return;
                    }

                    eUserTxt.Value = oCntInfo.E_Mail;
                    ePwdTxt.Value = ((string)oCntInfo.UserFields.Fields.Item(UDF_TEMP_PASSWORD).Value);
                    cAccChk.Checked = ((string)oCntInfo.UserFields.Fields.Item(UDF_LOGIN_ENABLED).Value) == "Y";
                    SboForm.Title = string.Format(sTitle, oCntInfo.Name, "");

                    StringBuilder sb = new StringBuilder();
                    sb.Append("SELECT \"Name\" as \"");
                    sb.Append(DATACOLUMN_DTAPP_APP);
                    sb.Append("\", \"Code\" ");
                    sb.Append(", 'N' as \"");
                    sb.Append(DATACOLUMN_DTAPP_SELALL);
                    sb.Append("\" FROM \"@");
                    sb.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALAPPS"));
                    sb.Append("\"");

                    dDTApp.ExecuteQuery(sb.ToString());
                    mAppMtx.LoadFromDataSource();

                    CreatePopulateRolesDT();

                    CheckCustomerPortalBranch(CardCode, ((string)oCntInfo.UserFields.Fields.Item(UDF_BRANCH_ID).Value));
                    SboForm.Freeze(false);
                    mAppMtx.Columns.Item(DATACOLUMN_DTAPP_APP).Cells.Item(1).Click();

                    UserId = Contact;
                    ConfigurePinTab();
                }
                else
                {
                    dorneNoMenuOption.ShowMessage("BP Info could not be retrieved");
                }

            }
            catch (Exception er)
            {
                HandleException("Unable to retrieve BP Data", er);
            }
            finally
            {
                SboForm.Mode = BoFormMode.fm_OK_MODE;
                if (oRecordset != null)
                {
                    Marshal.ReleaseComObject(oRecordset);
                    oRecordset = null;
                }

                SboForm.Freeze(false);
            }
        }

        //
        //-- check if portal-branch is using or if customer contact have assigned branch
        //
        public void CheckCustomerPortalBranch(string BPCode, string BPLId)
        {
            // Fills the branch combo only when the customer portal module is installed; otherwise
            // it hides and disables the customer portal tab. A licensing connection failure closes
            // the form.
            log.Debug("CheckCustomerPortalBranch");
            try
            {
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);

                connectionString = dorneNo_AddOn.GetLicConnectionString(SBO_Company.UserTables.Item("ZEDS_CONNECTIONS"));
                licenseManager = new LicenseManager(connectionString, false);
                this.InstalledModules = licenseManager.GetInstalledModules();

                bool IsModuleInstalled = false;
                foreach (InstalledModule module in InstalledModules)
                {
                    if(module.Name == sCustomerPortalModule)
                    {
                        IsModuleInstalled = true;
                        PopulateCmbAssignedBranch(BPCode, BPLId);
                        break;
                    }
                }

                if(!IsModuleInstalled)
                {
                    itmCustPortal.Enabled = false;
                    itmCustPortal.Visible = false;
                }
            }
            catch (Exception er)
            {
                if (er.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Unable to check the Customer Portal - Branch", er);
                }
            }
        }

        /// <summary>
        /// Builds one roles data table per application, named "dTR" plus its code, with a Sel
        /// column (1 character) and a Roles column (up to 254). Each table lists that application's
        /// roles from the portal roles table, with Sel 'Y' when the name appears in the user's
        /// stored role list. For example, a stored list of 'Approver' ticks only that row.
        /// </summary>
        private void CreatePopulateRolesDT()
        {
            log.Debug("CreatePopulateRolesDT");
            SAPbouiCOM.DataTable oDT = null;
            string sUID = String.Empty;
            string sActive = String.Empty;
            string sID = String.Empty;

            try
            {
                //
                // Get the list of roles this user already has
                //
                if (sFType == "Contact")
                {
                    sID = oCntInfo.InternalCode.ToString();
                }
                else
                {
                    sID = oEmpInfo.EmployeeID.ToString();
                }
                sActive = GetActiveRoles(sID);

                for (int i = 0; i < dDTApp.Rows.Count; i++)
                {
                    // For example, an application code ABC gives the table "dTRABC".
                    sUID = "dTR" + ((string)dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, i));
                    SboForm.DataSources.DataTables.Add(sUID);
                    oDT = SboForm.DataSources.DataTables.Item(sUID);
                    oDT.Columns.Add(DATACOLUMN_DTROLES_SEL, BoFieldsType.ft_AlphaNumeric, 1);
                    oDT.Columns.Add(DATACOLUMN_DTROLES_ROLES, BoFieldsType.ft_AlphaNumeric, 254);
                    StringBuilder sb = new StringBuilder();

                    sb.Append("SELECT ");
                    sb.Append("\"Name\" AS \"");
                    sb.Append(DATACOLUMN_DTROLES_ROLES);
                    sb.Append("\", ");
                    // With no stored roles the IN list would be empty, so every row gets the
                    // literal 'N' instead.
                    if (sActive != "")
                    {
                        sb.Append("CASE WHEN \"Name\" IN(");
                        sb.Append(sActive);
                        sb.Append(")");
                        sb.Append("THEN 'Y' ");
                        sb.Append("ELSE 'N' ");
                        sb.Append("END ");
                    }
                    else
                    {
                        sb.Append("'N' ");
                    }

                    sb.Append("AS \"");
                    sb.Append(DATACOLUMN_DTROLES_SEL);
                    sb.Append("\" FROM \"@");
                    sb.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES"));
                    sb.Append("\" ");
                    sb.Append("WHERE \"U_ApplicationID\" = '");
                    sb.Append((string)dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, i));
                    sb.Append("'");

                    // On HANA the sort uses Lower("Name"), so letter case does not change the
                    // order; other servers sort by Name.
                    if (SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                    {
                        sb.Append(" order by Lower(\"Name\")");
                    }
                    else
                    {
                        sb.Append(" order by \"Name\"");
                    }

                    // ExecuteQuery fills the new table's two columns from the "Roles" and "Sel"
                    // aliases above.
                    oDT.ExecuteQuery(sb.ToString());
                }
            }
            catch (Exception er)
            {
                HandleException("Unable to create/populate Roles Data Tables", er);
            }
            finally
            {
                oDT = null;
            }
        }

        /// <summary>
        /// AppRow is the 1-based matrix row. It saves pending role ticks into the currently bound
        /// table, then binds the roles matrix to the clicked application's table and reloads it. It
        /// also copies that application's SelAll flag into the header and selects the row. For
        /// example, clicking row 2 with Code X binds "dTRX" and reads dDTApp row 1.
        /// </summary>
        private void SetRole(int AppRow)
        {
            log.Debug("SetRole");
            EditText oText;
            Column oColumn;
            string sUID = "dTR";

            // Header clicks (0) and rows outside the matrix are ignored.
            if ((AppRow >= 1) && (AppRow <= mAppMtx.RowCount))
            {
                // The flush must come before the new binding, or ticks made on the previous
                // application would be lost.
                mRolesMtx.FlushToDataSource();
                mRolesMtx.Clear(); //-- clear data on table
                oText = (EditText)mAppMtx.Columns.Item(DATACOLUMN_DTAPP_CODE).Cells.Item(AppRow).Specific;
                sUID = sUID + oText.Value;
                oColumn = mRolesMtx.Columns.Item(0);
                oColumn.DataBind.Bind(sUID, DATACOLUMN_DTROLES_ROLES);
                oColumn = mRolesMtx.Columns.Item(1);
                oColumn.DataBind.Bind(sUID, DATACOLUMN_DTROLES_SEL);
                oColumn = mRolesMtx.Columns.Item(2);
                oColumn.DataBind.Bind(sUID, DATACOLUMN_DTROLES_ROLES);

                mRolesMtx.LoadFromDataSource();

                // The header SelAll follows the chosen application, so the select-all box reflects
                // that application only.
                dDTHDR.SetValue(DATACOLUMN_DTHDR_SELALL, 0, dDTApp.GetValue(DATACOLUMN_DTAPP_SELALL, (AppRow - 1)));
                mAppMtx.SelectRow(AppRow, true, false);
            }
        }

        /// <summary>
        /// Returns the user's stored roles as a quoted, comma-separated list for an SQL IN clause.
        /// The comma-separated field is split, blank entries are dropped and single quotes are
        /// doubled. For example, "Approver, ,Bob's" gives "'Approver','Bob''s'"; no record or an
        /// empty field gives "".
        /// </summary>
        private string GetActiveRoles(string sID)
        {
            string strRole = String.Empty;
            string[] arrRoles;
            
            StringBuilder sbSQLQuery = new StringBuilder();
            Recordset rs = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);

            // sFType picks the table: contacts are looked up by CntctCode in OCPR, everything else
            // by empID in OHEM.
            if (sFType == "Contact")
            {
                sbSQLQuery.Append("SELECT \"");
                sbSQLQuery.Append(UDF_WEB_ROLES);
                sbSQLQuery.Append("\" FROM OCPR ");
                sbSQLQuery.Append("WHERE \"CntctCode\"= '");
                sbSQLQuery.Append(sID);
                sbSQLQuery.Append("'");
            }
            else
            {
                sbSQLQuery.Append("SELECT \"");
                sbSQLQuery.Append(UDF_WEB_ROLES);
                sbSQLQuery.Append("\" FROM OHEM ");
                sbSQLQuery.Append("WHERE \"empID\"= '");
                sbSQLQuery.Append(sID);
                sbSQLQuery.Append("'");
            }

            rs.DoQuery(sbSQLQuery.ToString());

            // When more than one row comes back, the values are joined with commas before the
            // split.
            if (rs.RecordCount > 0)
            {
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    if (strRole.Trim() == "")
                    {
                        strRole = (string)rs.Fields.Item(UDF_WEB_ROLES).Value;
                    }
                    else
                    {
                        strRole = strRole + "," + (string)rs.Fields.Item(UDF_WEB_ROLES).Value;
                    }
                    rs.MoveNext();
                }
            }

            arrRoles = strRole.Split(',');
            strRole = string.Empty;
            foreach (string role in arrRoles)
            {
                if (role.Trim() != "")
                {
                    if (strRole == "")
                    {
                        strRole = "'" + role.Replace("'", "''") + "'";
                    }
                    else
                    {
                        strRole = strRole + ",'" + role.Replace("'", "''") + "'";
                    }
                }
            }

            return strRole;
        }

        /// <summary>
        /// Saves the contact. It rejects passwords containing &lt; &gt; # &amp; + or a space, then
        /// gathers the ticked roles from every application's table. It writes branch, password,
        /// login flag and roles to oCntInfo and updates the whole business partner. It returns
        /// false on a validation or update failure, which cancels the OK press.
        /// </summary>
        private bool SaveBP()
        {
            log.Debug("SaveObject");
            SAPbouiCOM.DataTable oDT;
            string sUID = String.Empty;
            string sRoles = string.Empty;
            int iRetCode = 0;
            string sErrDesc = String.Empty;

            try
            {
                List<string> arrInvalidChars = new List<string>() { "<", ">", "#", "&", "+", " " };

                if (ValidationHelper.HasInvalidCharactersInList(dDTHDR.GetValue(DATACOLUMN_DTHDR_PASSWORD, 0).ToString(), arrInvalidChars))
                {
                     // The message lists the rejected characters, with the space shown as "
                     // Space".
                     this.SBO_Application.MessageBox(string.Format(INVALID_CHARACTERS, String.Join(",", arrInvalidChars).Replace(" "," Space")), 1, "Ok", "", "");
                    return false;
                }

                // The flush must come first so ticks on the currently shown application reach its
                // data table before the loop reads them.
                mRolesMtx.FlushToDataSource();
                SBO_Application.StatusBar.SetText("Updating BP Contact...", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_None);
                SboForm.Freeze(true);

                // Application A with Approver ticked and application B with Viewer ticked give
                // "Approver,Viewer"; the order follows application rows, then role rows.
                for (int i = 0; i < dDTApp.Rows.Count; i++)
                {
                    sUID = "dTR" + (string)dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, i);
                    oDT = SboForm.DataSources.DataTables.Item(sUID);
                    for (int j = 0; j < oDT.Rows.Count; j++)
                    {
                        if (((string)oDT.GetValue(DATACOLUMN_DTROLES_SEL, j)).Trim() == "Y")
                        {
                            if (sRoles == "")
                            {
                                sRoles = ((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, j)).Trim();
                            }
                            else
                            {
                                sRoles = sRoles + "," + ((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, j)).Trim();
                            }
                        }
                    }
                }

                // "Use All Branches" clears the branch field, a blank selection leaves it
                // unchanged, and any other value is stored as the branch id.
                if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_BRANCH, 0)) == sUseAllBranch)
                {
                    oCntInfo.UserFields.Fields.Item(UDF_BRANCH_ID).Value = "";
                }
                else if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_BRANCH, 0)).Trim() != "")
                {
                    oCntInfo.UserFields.Fields.Item(UDF_BRANCH_ID).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_BRANCH, 0));
                }

                // The password is always written, even when it is empty.
                oCntInfo.UserFields.Fields.Item(UDF_TEMP_PASSWORD).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_PASSWORD, 0));
                // The login flag is written only when it is exactly Y or N; any other value leaves
                // the stored flag as it was.
                if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0)).Trim() == "Y" || ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0)).Trim() == "N")
                {
                    oCntInfo.UserFields.Fields.Item(UDF_LOGIN_ENABLED).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0));
                }
                oCntInfo.UserFields.Fields.Item(UDF_WEB_ROLES).Value = sRoles;

                // Contact lines belong to the partner, so the partner object is updated;
                // GetLastErrorDescription explains a non-zero return code.
                iRetCode = oBPInfo.Update();

               
                if (iRetCode != 0)
                {
                    sErrDesc = SBO_Company.GetLastErrorDescription();
                    SboForm.Freeze(false);
                    SBO_Application.StatusBar.SetText("Error Updating Contact: " + sErrDesc, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    return false;
                }
                else
                {
                    SboForm.Freeze(false);
                    SBO_Application.StatusBar.SetText("BP Contact Updated", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    return true;
                }
            }
            catch (Exception er)
            {
                HandleException("Error saving changes", er);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Saves the employee in a fixed order. It checks the password, requires a vendor when
        /// expense user is on, gathers roles, sets fields, checks license availability and adds or
        /// removes the Expense User role. Next it updates the employee, inserts or updates the
        /// segment/dimension row, and assigns or releases the license. A failure before Update
        /// stores nothing; the later steps run only after the update succeeds.
        /// </summary>
        private bool SaveEmployee()
        {
            log.Debug("SaveEmployee");
            SAPbouiCOM.DataTable oDT;
            string sUID = String.Empty;
            string sRoles = String.Empty;
            int iRetCode = 0;
            string sErrDesc = String.Empty;
            //
            //-- expense user
            //
            SAPbobsCOM.UserTable oConfigTable = null;
            bool bExpUser = false;
            string sEmailID = string.Empty;
            bool IsModuleInstalled = false;

            try
            {
                List<string> arrInvalidChars = new List<string>() { "<", ">", "#", "&", "+", " " };

                if (ValidationHelper.HasInvalidCharactersInList(dDTHDR.GetValue(DATACOLUMN_DTHDR_PASSWORD, 0).ToString(), arrInvalidChars))
                {
                    this.SBO_Application.MessageBox(string.Format(INVALID_CHARACTERS, String.Join(",", arrInvalidChars).Replace(" ", " Space")), 1, "Ok", "", "");
                    return false;
                }

                mRolesMtx.FlushToDataSource();
                SBO_Application.StatusBar.SetText("Updating Employee...", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_None);

                //
                //-- check if enable expense user is checked, then vendor is mandatory
                //
                if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0)).Trim() == "Y")
                {
                    if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EVENDOR, 0)).Trim() == "")
                    {
                        SBO_Application.StatusBar.SetText("Must insert the Employee Vendor", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                }

                for (int i = 0; i < dDTApp.Rows.Count; i++)
                {
                    sUID = "dTR" + (string)dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, i);
                    oDT = SboForm.DataSources.DataTables.Item(sUID);
                    for (int j = 0; j < oDT.Rows.Count; j++)
                    {
                        if (((string)oDT.GetValue(DATACOLUMN_DTROLES_SEL, j)).Trim() == "Y")
                        {
                            if (sRoles == "")
                            {
                                sRoles = ((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, j)).Trim();
                            }
                            else
                            {
                                sRoles = sRoles + "," + ((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, j)).Trim();
                            }
                        }
                    }
                }

                // Password and both vendor codes are copied from the header row every time,
                // including empty values.
                oEmpInfo.UserFields.Fields.Item(UDF_TEMP_PASSWORD).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_PASSWORD, 0));
                oEmpInfo.UserFields.Fields.Item(UDF_VENDOR_CODE).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EVENDOR, 0));
                oEmpInfo.UserFields.Fields.Item(UDF_CI_VENDOR_CODE).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_CICRED, 0));
                // The trimmed email is the user name for the license check, assignment and release
                // below.
                sEmailID = oEmpInfo.eMail.ToString().Trim();

                // bExpUser follows the header value only when it is Y or N; otherwise it stays
                // false.
                if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0)).Trim() == "Y" || ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0)).Trim() == "N")
                {
                    oEmpInfo.UserFields.Fields.Item(UDF_ALLOW_EXPENSE_USER).Value = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0));
                    if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0)).Trim() == "Y")
                    {
                        // True when an assignment is free or this email already holds one;
                        // otherwise the save stops before Update.
                        if (!CheckExpensePortalLicenseQtyAndAssigned(sEmailID))
                        {
                            SBO_Application.StatusBar.SetText("No license availables for Expense Portal. Please uncheck the Enabled Expend User check box to continue.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return false;
                        }

                        bExpUser = true;
                    }
                    else
                    {
                        bExpUser = false;
                    }
                }

                if (((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0)).Trim() == "Y" || ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0)).Trim() == "N")
                {
                    // As with contacts, the login flag is written only for Y or N.
                    oEmpInfo.UserFields.Fields.Item(UDF_LOGIN_ENABLED).Value = ((System.String)dDTHDR.GetValue(DATACOLUMN_DTHDR_ACCENABLED, 0));
                }
                //
                //-- update the default expense category code
                //
                oEmpInfo.UserFields.Fields.Item(UDF_DEF_EXP_CATEGORY).Value = ((System.String)dDTHDR.GetValue(DATACOLUMN_DTHDR_DECATEGORY, 0));

                //
                //-- expense user
                //
                if (!sRoles.Contains(sExpenseUserRole) && bExpUser == true)
                {
                    if (sRoles == "")
                    {
                        sRoles = sExpenseUserRole;
                    }
                    else
                    {
                        sRoles = sRoles + "," + sExpenseUserRole;
                    }
                }

                // Removal covers every position: "A,Expense User,B" becomes "A,B", "Expense
                // User,B" becomes "B", "A,Expense User" becomes "A", and "Expense User" alone
                // becomes "".
                if(sRoles.Contains(sExpenseUserRole) && bExpUser == false)
                {
                    sRoles = sRoles.Replace("," + sExpenseUserRole + ",", ",");
                    sRoles = sRoles.Replace(sExpenseUserRole + ",", "");
                    sRoles = sRoles.Replace("," + sExpenseUserRole, "");
                    sRoles = sRoles.Replace(sExpenseUserRole, "");
                }

                // The final role list replaces the stored one; roles from every application are
                // saved together.
                oEmpInfo.UserFields.Fields.Item(UDF_WEB_ROLES).Value = sRoles;

                // Everything set on oEmpInfo above is stored by this single call.
                iRetCode = oEmpInfo.Update();

                if (iRetCode != 0)
                {
                    sErrDesc = SBO_Company.GetLastErrorDescription();
                    SBO_Application.StatusBar.SetText("Error Updating Employee: " + sErrDesc, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                //
                //-- ADD NEW TO SEG DIM
                // 
                if (CheckSegDimIsAdd(oEmpInfo.EmployeeID.ToString().Trim())) 
                {
                    AddSegDim(oEmpInfo.EmployeeID.ToString().Trim());
                }
                else //-- UPDATE 
                {
                    UpdateSegDim(oEmpInfo.EmployeeID.ToString().Trim());
                }

                //-- ASSIGN EXP PORTAL MODULE TO LICENSING SERVER
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);

                connectionString = dorneNo_AddOn.GetLicConnectionString(SBO_Company.UserTables.Item("ZEDS_CONNECTIONS"));
                licenseManager = new LicenseManager(connectionString, false);
                this.InstalledModules = licenseManager.GetInstalledModules();

                string sModuleName = sExpenseUserRoleModule;
                InstalledModule moduleToCheck = null;
                IsModuleInstalled = false;
                foreach (InstalledModule module in InstalledModules)
                {
                    if (module.Name == sModuleName)
                    {
                        moduleToCheck = module;
                        IsModuleInstalled = true;
                        break;
                    }
                }

                // With a free assignment the email is assigned and the warning hidden; with none
                // left the label is shown and nothing is assigned. When the employee is not an
                // expense user, the email is unassigned whenever the module is installed.
                if (bExpUser && IsModuleInstalled)
                {
                    if (licenseManager.CheckAvailableAssignments(moduleToCheck, "P") != 0)
                    {
                        itmEEUsLbl.Visible = false;
                        licenseManager.AssignUser(moduleToCheck, sEmailID, SBO_Application.Company.DatabaseName, "P");
                        if(licenseManager.IsUserAssigned(moduleToCheck, sEmailID, SBO_Application.Company.DatabaseName, "P"))
                        {
                        }
                    }
                    else
                    {
                        itmEEUsLbl.Visible = true;
                    }
                    
                }
                else
                {
                    if(IsModuleInstalled)
                    {
                        licenseManager.UnassignUser(moduleToCheck, sEmailID, SBO_Application.Company.DatabaseName, "P");
                    }
                }

                SBO_Application.StatusBar.SetText("Employee Updated", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);

                return true;
            }
            catch (Exception er)
            {
                // Only the licensing connection failure closes the form; other errors show a
                // message, and every error returns false, which cancels the OK press.
                if (er.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error saving changes", er);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true when the expense-portal module reports any available assignment, or when
        /// sUserID is already assigned in the current company database. Errors return false, and a
        /// licensing connection failure also closes the form.
        /// </summary>
        private bool CheckExpensePortalLicenseQtyAndAssigned(string sUserID)
        {
            log.Debug("CheckExpensePortalLicenseQtyAndAssigned");

            bool bReturn = false;

            try
            {
                melriNex.Helpers.LicenseHelper.ValidateLicensingDatabaseConnection(SBO_Company, SBO_Application);

                connectionString = dorneNo_AddOn.GetLicConnectionString(SBO_Company.UserTables.Item("ZEDS_CONNECTIONS"));
                licenseManager = new LicenseManager(connectionString, false);
                this.InstalledModules = licenseManager.GetInstalledModules();

                string sModuleName = sExpenseUserRoleModule;
                InstalledModule moduleToCheck = null;
                foreach (InstalledModule module in InstalledModules)
                {
                    if (module.Name == sModuleName)
                    {
                        moduleToCheck = module;
                        break;
                    }
                }

                // Any non-zero count counts as available; only 0 leads to the already-assigned
                // check.
                if (licenseManager.CheckAvailableAssignments(moduleToCheck, "P") != 0)
                {
                    bReturn = true;
                }
                else
                {
                    if (licenseManager.IsUserAssigned(moduleToCheck, sUserID, SBO_Application.Company.DatabaseName, "P"))
                    {
                        bReturn = true;
                    }
                    else
                    {
                        bReturn = false;
                    }
                }

                return bReturn;
            }
            catch (Exception er)
            {
                if (er.Message == "LicensingDBConnectionFailed")
                {
                    CloseForm();
                }
                else
                {
                    HandleException("Error CheckExpensePortalLicenseQtyAndAssigned", er);
                }
                return bReturn;
            }
        }

        /// <summary>
        /// Applies the header SelAll value to the selected application's SelAll flag and to every
        /// role row in its table, then reloads the roles matrix. GetNextSelectedRow returns a
        /// 1-based matrix row, so one is subtracted for data-table indexes.
        /// </summary>
        private void SelectAllRoles()
        {
            string sUID = String.Empty;
            log.Debug("SelectAllRoles");
            SAPbouiCOM.DataTable oDT;
            string checkedValue = String.Empty;

            try
            {
                SboForm.Freeze(true);
                checkedValue = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_SELALL, 0));
                // The flag is kept per application, so switching applications in SetRole restores
                // each application's own select-all state.
                dDTApp.SetValue(DATACOLUMN_DTHDR_SELALL, (mAppMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1), checkedValue);
                sUID = "dTR" + ((string)dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, (mAppMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1)));
                oDT = SboForm.DataSources.DataTables.Item(sUID);
                for (int i = 0; i < oDT.Rows.Count; i++)
                {
                    oDT.SetValue(DATACOLUMN_DTROLES_SEL, i, checkedValue);
                }
                mRolesMtx.LoadFromDataSource();
            }
            catch (Exception er)
            {
                HandleException("Error selecting all rows", er);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Copies the header expense-user value into the Sel cell of the Expense User role in the
        /// expense application's table, then reloads the roles matrix. The reload shows the change
        /// when that application is the one currently bound.
        /// </summary>
        private void CheckUncheckUserExpenseRole()
        {

            string sUID = String.Empty;
            log.Debug("CheckUncheckUserExpenseRole");
            SAPbouiCOM.DataTable oDT;
            string checkedValue = String.Empty;

            try
            {
                SboForm.Freeze(true);
                checkedValue = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_EEUSER, 0));
                sUID = "dTR" + sDTExpenseUserRole;
                oDT = SboForm.DataSources.DataTables.Item(sUID);
                for (int i = 0; i < oDT.Rows.Count; i++)
                {
                    // Roles are matched by trimmed name, and every row with that name gets the
                    // value.
                    if(((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, i)).Trim() == sExpenseUserRole)
                    {
                        oDT.SetValue(DATACOLUMN_DTROLES_SEL, i, checkedValue);
                    }
                }
                mRolesMtx.LoadFromDataSource();
            }
            catch (Exception er)
            {
                HandleException("Error checking/unchecking expense user role", er);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region Item Event Handling
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BoEventTypes OEventType = pVal.EventType;

            switch (OEventType)
            {
                #region BoEventType.et_CLICK
                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case MATRIX_APPMTX:
                            switch (pVal.Row.ToString())
                            {
                                case "-1":
                                    BubbleEvent = false;
                                    break;
                                case "0":
                                    BubbleEvent = false;
                                    break;
                            }
                            break;
                    }
                    break;
                #endregion BoEventType.et_CLICK
            }

            BubbleEvent = true;
        }

        /// <summary>
        /// Handles items without their own case. A click on the application matrix rebinds the
        /// roles. A press on a role's Sel cell that leaves the role unticked clears both SelAll
        /// flags, so select-all no longer shows as on.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case MATRIX_APPMTX:
                            SboForm.Freeze(true);
                            SetRole(pVal.Row);
                            itmSelAllChk.Refresh();
                            SboForm.Freeze(false);
                            break;
                    }
                    break;
                case BoEventTypes.et_ITEM_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case MATRIX_ROLESMTX:
                            if (pVal.Row > 0 && pVal.ColUID == DATACOLUMN_DTROLES_SEL)
                            {
                                // The flush comes first so the table holds the value after the
                                // press; Row is 1-based and the table index is Row - 1.
                                mRolesMtx.FlushToDataSource();
                                string sUID = "dTR" + dDTApp.GetValue(DATACOLUMN_DTAPP_CODE, mAppMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1);
                                if (SboForm.DataSources.DataTables.Item(sUID).GetValue(DATACOLUMN_DTROLES_SEL, pVal.Row - 1).ToString() == "N")
                                {
                                    dDTHDR.SetValue(DATACOLUMN_DTHDR_SELALL, 0, "N");
                                    dDTApp.SetValue(DATACOLUMN_DTAPP_SELALL, (mAppMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1), "N");
                                }
                            }
                            break;
                    }
                    break;
            }
            BubbleEvent = true;
        }

        public bool CHECKBOX_ACCCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ACCCHK_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_ACCCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ACCCHK_PRESSED_EVENT_AFTER");

            return true;
        }

        /// <summary>
        /// Saves only in update mode; in any other mode the press goes ahead unchanged. The result
        /// becomes BubbleEvent, so a failed save cancels the OK press.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                if (sFType == "Contact")
                {
                    return SaveBP();
                }
                else
                {
                    return SaveEmployee();
                }
            }
            else
                return true;
        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            return true;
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

        /// <summary>
        /// Asks for confirmation, where button 1 is "Yes". After a successful delete it refreshes
        /// the pin tab, which re-reads the count and sets the button state.
        /// </summary>
        public bool BUTTON_DELETE_PINS_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            if (SBO_Application.MessageBox("This action cannot be undone!\nAre you sure you wish to delete all the Menu Favorites for this user?", 1, "Yes", "No") == 1)
            {
                if (DeleteMenuPinsByUserId())
                {
                    this.ConfigurePinTab();
                    SBO_Application.SetStatusBarMessage("All this users Menu Favorites have been removed from all applications!", BoMessageTime.bmt_Short, false);
                }
            }

            return true;
        }

        public bool CHECKBOX_SELALLCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_SELALLCHK_PRESSED_EVENT_BEFORE");

            return true;
        }

        public bool CHECKBOX_SELALLCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_SELALLCHK_PRESSED_EVENT_AFTER");
            SelectAllRoles();

            return true;
        }

        public bool CHECKBOX_EEUSCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_EEUSCHK_PRESSED_EVENT_AFTER");
            CheckUncheckUserExpenseRole();


            return true;
        }

        public bool MATRIX_APPMTX_SORT_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_APPMTX_SORT_EVENT_BEFORE");

            return true;
        }

        public bool MATRIX_APPMTX_DOUBLE_CLICK_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_APPMTX_DOUBLE_CLICK_EVENT_BEFORE");

            return true;
        }
        #endregion

        /// <summary>
        /// Stores the first column of the first selected supplier row as the employee vendor code
        /// and switches the form from OK to update mode so the change can be saved. A null
        /// selection (list cancelled) returns false.
        /// </summary>
        public bool EDITTEXT_EMPVTXT_CHOOSE_FROM_LIST_AFTER(ItemEvent pVal)
        {
            log.Debug("EDITTEXT_EMPVTXT_CHOOSE_FROM_LIST_AFTER");

            IChooseFromListEvent oCFLEvento = null;
            string sCFL_ID = null;
            SAPbouiCOM.DataTable oDataTable = null;

            try
            {
                oCFLEvento = ((IChooseFromListEvent)(pVal));
                sCFL_ID = oCFLEvento.ChooseFromListUID;
                oDataTable = oCFLEvento.SelectedObjects;
                if ((oDataTable == null))
                {
                    return false;
                }
                // Writing to the header row updates the bound text field and gives SaveEmployee
                // its vendor value.
                dDTHDR.SetValue(DATACOLUMN_DTHDR_EVENDOR, 0, oDataTable.GetValue(0, 0));
                if ((SboForm.Mode == BoFormMode.fm_OK_MODE))
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                return true;
            }
            catch (Exception er)
            {
                HandleException("Error EDITTEXT_EMPVTXT_CHOOSE_FROM_LIST_AFTER", er);
                return false;
            }
        }

        /// <summary>
        /// Same pattern for the company credit-card vendor, except that it sets update mode without
        /// checking the current mode.
        /// </summary>
        public bool EDITTEXT_CCREDTXT_CHOOSE_FROM_LIST_AFTER(ItemEvent pVal)
        {
            log.Debug("EDITTEXT_CCREDTXT_CHOOSE_FROM_LIST_AFTER");

            IChooseFromListEvent oCFLEvento = null;
            string sCFL_ID = null;
            SAPbouiCOM.DataTable oDataTable = null;

            try
            {
                oCFLEvento = ((IChooseFromListEvent)(pVal));
                sCFL_ID = oCFLEvento.ChooseFromListUID;
                oDataTable = oCFLEvento.SelectedObjects;
                if ((oDataTable == null))
                {
                    return false;
                }
                dDTHDR.SetValue(DATACOLUMN_DTHDR_CICRED, 0, oDataTable.GetValue(0, 0));
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;

                return true;
            }
            catch (Exception er)
            {
                HandleException("Error EDITTEXT_CCREDTXT_CHOOSE_FROM_LIST_AFTER", er);
                return false;
            }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            if (oEmpInfo != null)
            {
                Marshal.ReleaseComObject(oEmpInfo);
                oEmpInfo = null;
            }
        }

        /// <summary>
        /// Restricts both vendor choose-from-lists to business partners whose CardType is S
        /// (suppliers). Each new condition is added to the list's existing conditions.
        /// </summary>
        private void SetConditions()
        {
            log.Debug("SetConditions");
            Conditions oCons = null;
            SAPbouiCOM.Condition oCon = null;

            try
            {
                oCons = cCFLVend1.GetConditions();
                oCon = oCons.Add();
                oCon.Alias = "CardType";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                oCon.CondVal = "S";
                cCFLVend1.SetConditions(oCons);

                oCons = cCFLVend2.GetConditions();
                oCon = oCons.Add();
                oCon.Alias = "CardType";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                oCon.CondVal = "S";
                cCFLVend2.SetConditions(oCons);
            }
            catch (Exception er)
            {
                HandleException("Error setting conditions", er);
            }
        }

        /// <summary>
        /// Fills the default expense category combo from the category table in U_SortOrder order,
        /// with Code as value and U_CategoryName as description. It then selects sDefCategory or,
        /// when that is empty, the first entry; with no categories nothing is selected.
        /// </summary>
        private void LoadComboCategory(string sDefCategory = "")
        {
            log.Debug("Populating combobox category.");
            SAPbobsCOM.Recordset rsResultSet = null;

            try
            {
                StringBuilder sbGetCategory = new StringBuilder();

                sbGetCategory.Append("SELECT \"Code\",\"U_CategoryName\" FROM \"@");
                sbGetCategory.Append(UDT_EXPENSE_CATEGORY);
                sbGetCategory.Append("\" ORDER BY \"U_SortOrder\"");

                rsResultSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsResultSet.DoQuery(sbGetCategory.ToString());

                if (rsResultSet.RecordCount > 0)
                {
                    rsResultSet.MoveFirst();
                    while (!rsResultSet.EoF)
                    {
                        // Each call adds to ValidValues, so the combo is expected to start empty.
                        cDefECatCmb.ValidValues.Add(((string)rsResultSet.Fields.Item("Code").Value), ((string)rsResultSet.Fields.Item("U_CategoryName").Value));
                        rsResultSet.MoveNext();
                    }
                }

                if (cDefECatCmb.ValidValues.Count > 0)
                {
                    if (sDefCategory != "")
                    {
                        cDefECatCmb.SelectExclusive(sDefCategory, BoSearchKey.psk_ByValue);
                    }
                    else
                    {
                        cDefECatCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }
                }
            }
            catch (Exception er)
            {
                HandleException("LoadComboCategory", er);
            }
            finally
            {
                if(rsResultSet != null) Marshal.ReleaseComObject(rsResultSet);
            }
        }

        /// <summary>
        /// Rebuilds DTRMtx. It clears the table from the last row down, reads the portal config and
        /// adds one row per mapping rule whose Source is "From User", loading that row's stored
        /// default right away. Finally it hides the Code, Rule and DVCode columns.
        /// </summary>
        private void LoadSegDimMatrix(string sEmpID)
        {
            log.Debug("LoadSegDimMatrix");

            // Removing from the end keeps the indexes of the remaining rows valid.
            for (int i = dDTRMtx.Rows.Count - 1; i >= 0; i--)
            {
                dDTRMtx.Rows.Remove(i);
            }

            //
            //-- get the seg dim configurations 
            //
            SAPbobsCOM.UserTable oConfigTable = null;
            oConfigTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
            string configXml = string.Empty;


            if (oConfigTable.GetByKey("ZQPCFG1"))
                configXml = ((string)oConfigTable.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value);

            QueryPortalConfig portalConfig = BaseConfig<QueryPortalConfig>.Deserialize(configXml);

            portalConfig.ExpenseGLMapping.SegDimMappingRule.ForEach(p =>
            {
                if (p.Source == "From User")
                {
                    dDTRMtx.Rows.Add();
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_TYPE, dDTRMtx.Rows.Count - 1, p.Type);
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_SEGDIM, dDTRMtx.Rows.Count - 1, p.SegDim);
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_RULE, dDTRMtx.Rows.Count - 1, "");
                    dDTRMtx.SetValue(DATACOLUMN_DTRMTX_CODE, dDTRMtx.Rows.Count - 1, p.Code);

                    // The loader writes to the last row, so it must be called right after that row
                    // is added.
                    LoadSegDimMatrixValuesFromDB(p.Type, p.Code, sEmpID);
                }
            });

            mSegDimMtx.LoadFromDataSource();
            // Width 0 hides these columns, while the link handler and the save methods still read
            // their values.
            mSegDimMtx.Columns.Item(DATACOLUMN_DTRMTX_CODE).Width = 0;
            mSegDimMtx.Columns.Item(DATACOLUMN_DTRMTX_RULE).Width = 0;
            mSegDimMtx.Columns.Item(DATACOLUMN_DTRMTX_DVCODE).Width = 0;
            mSegDimMtx.AutoResizeColumns();

        }

        /// <summary>
        /// Reads the employee's stored default for one segment or dimension from the portal seg/dim
        /// table, with column names built from the mapping code. For example, type "Dim" with code
        /// 3 reads U_Dimension_3 and U_ValDim_3; any other type uses U_Segment_ and U_ValSeg_. A
        /// non-empty value fills DVCode and its description on the last DTRMtx row.
        /// </summary>
        private void LoadSegDimMatrixValuesFromDB(string sType, string sSegDimCode, string sEmpID)
        {
            log.Debug("Loading matching rule matrix");

            Recordset oRecordset = null;
            try
            {
                #region Load data from share server

                StringBuilder sbSQL = new StringBuilder();


                string codeColumn = "U_Segment_" + sSegDimCode;
                string valueColumn = "U_ValSeg_" + sSegDimCode;

                if (sType == "Dim")
                {
                    codeColumn = "U_Dimension_" + sSegDimCode;
                    valueColumn = "U_ValDim_" + sSegDimCode;
                }

                sbSQL.Append("SELECT ");
                // The aliases SegDimCode and ValSegDim give fixed field names whatever the code,
                // so the reader below does not depend on it.
                sbSQL.Append("T1.\"" + codeColumn + "\" AS \"SegDimCode\", T1.\"" + valueColumn + "\" AS \"ValSegDim\" ");
                sbSQL.Append(" FROM \"@");
                sbSQL.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM"));
                sbSQL.Append("\" T1 ");
                sbSQL.Append(" WHERE T1.\"U_EmpID\"='");
                sbSQL.Append(sEmpID);
                sbSQL.Append("'");

                oRecordset = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecordset.DoQuery(sbSQL.ToString());

                if (oRecordset.RecordCount > 0)
                {
                    oRecordset.MoveFirst();
                    if (((string)oRecordset.Fields.Item("ValSegDim").Value).ToString() != "")
                    {
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1, ((string)oRecordset.Fields.Item("ValSegDim").Value).ToString());
                        dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, dDTRMtx.Rows.Count - 1, GetDefaultValueDescription(sType, sSegDimCode, dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, dDTRMtx.Rows.Count - 1).ToString()));
                    }
                }                   

                #endregion Load data from share server
            }
            catch (Exception er)
            {
                HandleException("LoadSegDimMatrixValues", er);
            }
            finally
            {
                if (oRecordset != null) Marshal.ReleaseComObject(oRecordset);
            }
        }

        /// <summary>
        /// Looks up the display name for a value code: the OASC query for "Seg" and the OOCR query
        /// otherwise, each in its HANA or non-HANA form. The query is formatted with {0} as the
        /// mapping code and {1} as the value code, and the Name of the first row is returned. No
        /// row or an error gives "".
        /// </summary>
        private string GetDefaultValueDescription(string sType, string sSegDimCode, string sCode)
        {
            log.Debug("GetDefaultValueDescription");
            string sDefaultValueDescription = "";
            Recordset oRecordset = null;
            
            try
            {
                string sQuery = string.Empty;

                if (sType == "Seg")
                {
                    sQuery = QueryHelper.GetResourceQuery("welnoTra_WebUserBP_GetDefaultValueDescription_OASC", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                }
                else
                {
                    sQuery = QueryHelper.GetResourceQuery("welnoTra_WebUserBP_GetDefaultValueDescription_OOCR", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                }

                oRecordset = GetNewRecordSet();
                oRecordset.DoQuery(string.Format(sQuery, sSegDimCode, sCode));

                if (oRecordset.RecordCount > 0)
                {
                    oRecordset.MoveFirst();
                    sDefaultValueDescription = ((String)oRecordset.Fields.Item("Name").Value).ToString();
                }
                return sDefaultValueDescription;

            }
            catch (Exception er)
            {
                HandleException("Loading default value description", er);
                return sDefaultValueDescription;               
            }
            finally 
            {
                if (oRecordset != null) Marshal.ReleaseComObject(oRecordset);
            }
        }

        /// <summary>
        /// Opens the segment/dimension child form for the clicked row. It passes this form, the
        /// zero-based row and that row's Code, Type, SegDim, DefVal and DVCode.
        /// </summary>
        public bool MATRIX_SEGDIMMTX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_SEGDIMMTX_LINK_PRESSED_EVENT_AFTER");

            int iRow = 0;
            try
            {

                iRow = pVal.Row - 1;
                ZEDS_WebUserSegDim oZEDS_WebUserSegDim = new ZEDS_WebUserSegDim();
                oZEDS_WebUserSegDim.InitializeObject(m_ParentAddon, string.Empty);

                oZEDS_WebUserSegDim.PopulateControls(
                    this,
                    iRow,
                    (string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_CODE, iRow),
                    (string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, iRow),
                    (string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_SEGDIM, iRow),
                    (string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DEFVAL, iRow),
                    (string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, iRow));

                return true;
            }
            catch (Exception er)
            {
                HandleException("Unable to open the link button.", er);
                return false;
            }
        }

        /// <summary>
        /// Keeps the GL Override role in step with the checkbox through CheckUncheckGLOverride.
        /// </summary>
        public bool CHECKBOX_ALLOSEGCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_EEUSCHK_PRESSED_EVENT_AFTER");
            CheckUncheckGLOverride();

            return true;
        }

        /// <summary>
        /// Writes a chosen default into zero-based row iRow, taking the description from "Value"
        /// and the code from "ValCode" in row 0 of dtWebUserSegDim. It then reloads the matrix and
        /// switches OK mode to update mode so the change can be saved.
        /// </summary>
        public void UpdateMatchingRuleMatrix(SAPbouiCOM.DataTable dtWebUserSegDim, int iRow)
        {
            try
            {
                SboForm.Freeze(true);

                dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DEFVAL, iRow, ((string)dtWebUserSegDim.GetValue("Value", 0)).ToString());
                dDTRMtx.SetValue(DATACOLUMN_DTRMTX_DVCODE, iRow, ((string)dtWebUserSegDim.GetValue("ValCode", 0)).ToString());

                mSegDimMtx.LoadFromDataSource();

                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception er)
            {
                HandleException("Error updating matching rule", er);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Counts the employee's rows in the portal seg/dim table and returns true for zero,
        /// meaning a new row is needed. The count is parsed from the "Count" alias, and errors
        /// return false.
        /// </summary>
        private bool CheckSegDimIsAdd(string sEmpID)
        {
            log.Debug("CheckSegDimIsAdd.");

            SAPbobsCOM.Recordset oRecordSet = null;
            StringBuilder sqlstr;
            int iCount = 0;
            bool bIsAdd = false;

            try
            {
                sqlstr = new StringBuilder();
                sqlstr.Append("SELECT COUNT(*)AS \"Count\" ");
                sqlstr.Append("FROM \"@");
                sqlstr.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM"));
                sqlstr.Append("\" ");
                sqlstr.Append(" WHERE \"U_EmpID\"='");
                sqlstr.Append(sEmpID);
                sqlstr.Append("'");

                oRecordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRecordSet.DoQuery(sqlstr.ToString());

                if (oRecordSet.Fields.Count > 0)
                {
                    oRecordSet.MoveFirst();
                    iCount = int.Parse(oRecordSet.Fields.Item("Count").Value.ToString());

                    if (iCount == 0)
                    {
                        bIsAdd = true;
                    }
                    else
                    {
                        bIsAdd = false;
                    }
                }
                else
                {
                    bIsAdd = false;
                }

                return bIsAdd;

            }
            catch (Exception er)
            {
                HandleException("Error checking if action is add or update on the SegDim matrix", er);
                return false;
            }
            finally
            {
                if (oRecordSet != null) Marshal.ReleaseComObject(oRecordSet);
            }
        }

        /// <summary>
        /// Inserts one row for the employee, using a new sequence number as both Code and Name, and
        /// each DTRMtx row adds a code column and a value column. For example, a Seg row with code
        /// 1 and value A plus a Dim row with code 2 and value B produce U_Segment_1, U_ValSeg_1,
        /// U_Dimension_2 and U_ValDim_2 with '1', 'A', '2', 'B'. Nothing is inserted when DTRMtx is
        /// empty, and true is still returned.
        /// </summary>
        private bool AddSegDim(string sEmpID)
        {
            log.Debug("AddSegDim");

            SAPbobsCOM.Recordset oRecordSet = null;
            StringBuilder sqlstr, valuesSql;
            string segmentPrefix = "U_Segment_";
            string dimensionPrefix = "U_Dimension_";
            string segmentValuePrefix = "U_ValSeg_";
            string dimensionValuePrefix = "U_ValDim_";

            string sCode = "";
            string sValCode = "";

            int iCode = 0;

            try
            {
                #region Insert

                if (dDTRMtx.Rows.Count > 0)
                {
                    // The number is fetched only when there are rows to insert.
                    iCode = melriNex.Helpers.SequenceHelper.GetNextNo(UDT_WEB_USER_SEG_DIM);

                    sqlstr = new StringBuilder();
                    sqlstr.Append("INSERT INTO \"@");
                    sqlstr.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM"));
                    sqlstr.Append("\" (\"Code\",\"Name\",\"U_EmpID\"");

                    valuesSql = new StringBuilder();
                    valuesSql.Append(" VALUES ('");
                    valuesSql.Append(iCode.ToString());
                    valuesSql.Append("','");
                    valuesSql.Append(iCode.ToString());
                    valuesSql.Append("','");
                    valuesSql.Append(sEmpID);
                    valuesSql.Append("'");

                    for (int iRow = 0; iRow < dDTRMtx.Rows.Count; iRow++)
                    {
                        sCode = ((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_CODE, iRow)).Trim();
                        // Single quotes in value codes are doubled so they fit inside the SQL
                        // string literals.
                        sValCode = ((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, iRow)).Trim().Replace("'", "''");

                        if (((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, iRow)).Trim() == "Seg")
                        {
                            sqlstr.Append(",\"" + segmentPrefix + sCode + "\",\"" + segmentValuePrefix + sCode + "\"");
                            valuesSql.Append(",'" + sCode + "','" + sValCode + "'");
                        }
                        else
                        {
                            sqlstr.Append(",\"" + dimensionPrefix + sCode + "\",\"" + dimensionValuePrefix + sCode + "\"");
                            valuesSql.Append(",'" + sCode + "','" + sValCode + "'");
                        }
                    }

                    sqlstr.Append(")");
                    valuesSql.Append(")");
                    // The column list and the VALUES list are built in the same loop, so their
                    // entries stay in the same order.
                    sqlstr.Append(" " + valuesSql.ToString());

                    oRecordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRecordSet.DoQuery(sqlstr.ToString());
                }

                return true;

                #endregion Insert
            }
            catch (Exception er)
            {
                HandleException("Error adding GL account segment and cost center dimension for Web User", er);
                return false;
            }
            finally
            {
                if (oRecordSet != null) Marshal.ReleaseComObject(oRecordSet);
            }
        }

        /// <summary>
        /// Rewrites the employee's existing row with one pair of assignments per DTRMtx row, for
        /// example "U_Segment_1" = '1', "U_ValSeg_1" = 'A', matched on U_EmpID. An empty DTRMtx
        /// runs no statement and returns true.
        /// </summary>
        private bool UpdateSegDim(string sEmpID)
        {
            log.Debug("AddSegDim");

            SAPbobsCOM.Recordset oRecordSet = null;
            StringBuilder updateSql;
            string segmentPrefix = "U_Segment_";
            string dimensionPrefix = "U_Dimension_";
            string segmentValuePrefix = "U_ValSeg_";
            string dimensionValuePrefix = "U_ValDim_";

            string sCode = "";
            string sValCode = "";

            try
            {
                #region Update
                updateSql = new StringBuilder();
                updateSql.Append("");

                if (dDTRMtx.Rows.Count > 0)
                {
                    updateSql.Append(" UPDATE \"@");
                    updateSql.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM"));
                    updateSql.Append("\" SET ");

                    for (int iRow = 0; iRow < dDTRMtx.Rows.Count; iRow++)
                    {
                        sCode = ((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_CODE, iRow)).Trim();
                        sValCode = ((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_DVCODE, iRow)).Trim().Replace("'", "''");

                        // Adds the separator between rows only; each row's own two assignments are
                        // joined inside the branch below.
                        if (iRow > 0)
                        {
                            updateSql.Append(", ");
                        }

                        if (((string)dDTRMtx.GetValue(DATACOLUMN_DTRMTX_TYPE, iRow)).Trim() == "Seg")
                        {
                            updateSql.Append("\"" + segmentPrefix + sCode + "\" = '" + sCode + "', ");
                            updateSql.Append("\"" + segmentValuePrefix + sCode + "\" = '" + sValCode + "' ");
                        }
                        else
                        {
                            updateSql.Append("\"" + dimensionPrefix + sCode + "\" = '" + sCode + "', ");
                            updateSql.Append("\"" + dimensionValuePrefix + sCode + "\" = '" + sValCode + "' ");
                        }
                    }

                    // Every row with this U_EmpID receives the same values.
                    updateSql.Append("WHERE \"U_EmpID\"='");
                    updateSql.Append(sEmpID);
                    updateSql.Append("'");

                    oRecordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    oRecordSet.DoQuery(updateSql.ToString());
                }

                return true;

                #endregion Update

            }
            catch (Exception er)
            {
                HandleException("Error updating GL account segment and cost center dimension for Web User", er);
                return false;
            }
            finally
            {
                if (oRecordSet != null) Marshal.ReleaseComObject(oRecordSet);
            }
        }

        /// <summary>
        /// Works like the expense-user sync: copies the AllOSegChk header value into the Sel cell
        /// of the GL Override role in the expense application's table, then reloads the roles
        /// matrix.
        /// </summary>
        private void CheckUncheckGLOverride()
        {
            string sUID = String.Empty;
            log.Debug("CheckUncheckGLOverride");
            SAPbouiCOM.DataTable oDT;
            string checkedValue = String.Empty;

            try
            {
                SboForm.Freeze(true);
                checkedValue = ((string)dDTHDR.GetValue(DATACOLUMN_DTHDR_ALLOSEGCHK, 0));
                sUID = "dTR" + sDTExpenseUserRole;
                oDT = SboForm.DataSources.DataTables.Item(sUID);
                for (int i = 0; i < oDT.Rows.Count; i++)
                {
                    if (((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, i)).Trim() == sGLOverrideRole)
                    {
                        oDT.SetValue(DATACOLUMN_DTROLES_SEL, i, checkedValue);
                    }
                }
                mRolesMtx.LoadFromDataSource();
            }
            catch (Exception er)
            {
                HandleException("Error checking/unchecking GL Override role", er);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true when the GL Override role is ticked in the expense application's roles
        /// table. When that table does not exist, because the application was not listed, the
        /// lookup throws; this is logged and gives false instead of an error box.
        /// </summary>
        private bool IsCheckedGLOverride()
        {
            string sUID = String.Empty;
            log.Debug("IsCheckedGLOverride");
            SAPbouiCOM.DataTable oDT;
            bool bSelected = false;

            try
            {
                sUID = "dTR" + sDTExpenseUserRole;
                oDT = null;
                try 
                {
                    oDT = SboForm.DataSources.DataTables.Item(sUID);
                }
                catch(Exception er) 
                {
                    log.Error("Roles not returned for Employee Portal.", er);

                    return bSelected;
                }
                for (int i = 0; i < oDT.Rows.Count; i++)
                {
                    if (((string)oDT.GetValue(DATACOLUMN_DTROLES_ROLES, i)).Trim() == sGLOverrideRole
                        && ((string)oDT.GetValue(DATACOLUMN_DTROLES_SEL, i)).Trim() == "Y")
                    {
                        bSelected = true;
                        break;
                    }
                }

                return bSelected;
            }
            catch (Exception er)
            {
                HandleException("Error reviewing GL Override role", er);
                return bSelected;
            }
        }

        /// <summary>
        /// Reads the company's multi-branch flag from OADM; only "Y" returns true, and errors
        /// return false.
        /// </summary>
        private bool CheckMultiBranch()
        {
            log.Debug("CheckMultiBranch");
            SAPbobsCOM.Recordset rsResultSet = null;
            string multiBranch = "";
            bool bIsMulti = false;

            try
            {
                rsResultSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsResultSet.DoQuery("SELECT \"MltpBrnchs\" AS \"MltpBrnchs\" FROM OADM");

                if (rsResultSet.Fields.Count > 0)
                {
                    rsResultSet.MoveFirst();
                    multiBranch = (string)rsResultSet.Fields.Item("MltpBrnchs").Value;

                    if (multiBranch == "Y")
                    {
                        bIsMulti = true;
                    }
                    else
                    {
                        bIsMulti = false;
                    }
                }

                return bIsMulti;
            }
            catch (Exception er)
            {
                HandleException("Error checking multi branch is turned on", er);
                return false;
            }
            finally
            {
                if(rsResultSet != null) Marshal.ReleaseComObject(rsResultSet);
            }
        }

        /// <summary>
        /// Fills the branch combo: first the "Use All Branches" entry, then each branch linked to
        /// the partner through CRD8 joined to OBPL, with BPLId as value and BPLName as description.
        /// sPrevValue is selected when it is set and not "0"; otherwise index 0, the all-branches
        /// entry, is chosen.
        /// </summary>
        private void PopulateCmbAssignedBranch(string sCardCode, string sPrevValue)
        {
            log.Debug("PopulateCmbAssignedBranch");
            SAPbobsCOM.Recordset rsResultSet = null;
            
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT T1.\"BPLId\", \"BPLName\" FROM CRD8 T1 INNER JOIN OBPL T2 ON T1.\"BPLId\"=T2.\"BPLId\" ");
                sb.Append("WHERE \"CardCode\"='");
                // The card code is trimmed and passed through ReplaceSingleQuotesForQuery before
                // it goes into the SQL text.
                sb.Append(melriNex.Objects.ExtensionMethods.ReplaceSingleQuotesForQuery(sCardCode.Trim()));
                sb.Append("'");

                // Added before the query, so this entry is always index 0 and is present even when
                // the partner has no branches.
                cBranchCmb.ValidValues.Add(sUseAllBranch, sUseAllBranch);

                rsResultSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rsResultSet.DoQuery(sb.ToString());

                if (rsResultSet.RecordCount > 0)
                {
                    rsResultSet.MoveFirst();
                    while (!rsResultSet.EoF)
                    {
                        cBranchCmb.ValidValues.Add(rsResultSet.Fields.Item("BPLId").Value.ToString(), rsResultSet.Fields.Item("BPLName").Value.ToString());
                        rsResultSet.MoveNext();
                    }
                }

                if (cBranchCmb.ValidValues.Count > 0)
                {
                    if (sPrevValue != string.Empty && sPrevValue != "0")
                    {
                        cBranchCmb.SelectExclusive(sPrevValue, BoSearchKey.psk_ByValue);
                    }
                    else
                    {
                        cBranchCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }
                }
            }
            catch (Exception er)
            {
                HandleException("Unable to populate combo box assigned branch", er);
            }
            finally
            {
                if (rsResultSet != null) Marshal.ReleaseComObject(rsResultSet);
            }
        }

        

        /// <summary>
        /// Shows how many menu items the user has pinned and enables the delete button only when
        /// the count is above zero.
        /// </summary>
        private void ConfigurePinTab()
        {
            int pinCount = this.GetPinCountByUser();
            sLbPins.Caption = string.Format(PINNED_USER_MESSAGE, pinCount);
            itmBtnReset.Enabled = pinCount > 0;
        }

        /// <summary>
        /// Picks the contact or employee query by sFType and formats it with UserId as {0}. It then
        /// reads "Count"; an unparseable value or an error leaves the result at 0.
        /// </summary>
        private int GetPinCountByUser()
        {
            int result = 0;

            try
            {
                using (RecordSetReader rsr = new RecordSetReader(SBO_Company))
                {
                    string resourcequery = this.sFType == "Contact" ? "WebUser_GetPinCountByUserIdContact" : "WebUser_GetPinCountByUserIdEmployee";

                    Recordset rs = rsr.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery(resourcequery), this.UserId));
                    int.TryParse(rs.Fields.Item("Count").Value.ToString(), out result);
                }
            }
            catch (Exception e)
            {
                this.HandleException("Error loading pin count.", e);
            }

            return result;
        }

        /// <summary>
        /// Runs the delete query for the contact or employee identified by UserId and returns true
        /// when it runs without an exception. An error shows a message and returns false, so the
        /// pin tab is not refreshed.
        /// </summary>
        private bool DeleteMenuPinsByUserId()
        {
            try
            {
                using (RecordSetReader rsr = new RecordSetReader(SBO_Company))
                {
                    string resourcequery = this.sFType == "Contact" ? "WebUser_DeleteMenuPinsByUserIdContact" : "WebUser_DeleteMenuPinsByUserIdEmployee";
                    rsr.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery(resourcequery), this.UserId));

                    return true;
                }
            }
            catch (Exception er)
            {
                this.HandleException(string.Format("Error deleteing Menu Favorites for user: {0}.", this.UserId), er);
            }
            return false;
        }

        /// <summary>
        /// A single log4net logger for this class, named after the declaring type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
