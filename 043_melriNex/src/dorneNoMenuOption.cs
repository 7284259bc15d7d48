/*
 * Dispatches menu clicks from the add-on's main menu form inside SAP Business One, turning each
 * menu ID into a newly created screen. Two kinds of screens are opened: SBO forms, built by
 * calling InitializeObject with the parent add-on and an empty form ID, and Windows Forms dialogs,
 * shown modally on their own STA threads through OpenWindowsForm or LaunchBrowser. Before most
 * screens are opened, CheckForOpenInstance looks for a Windows Forms window of a given name and
 * brings it forward instead. InitializeObject has to run first, because it sets the add-on
 * reference and the static company and application fields that the menu handler and the static
 * message helpers rely on. One menu also lets the user pick a working language, which is saved per
 * SBO user in a user table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using log4net;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro;
using melriNex;
using melriNex.Forms;
using melriNex.Helpers;
using welnoTra.ServerManager.License;

namespace melriNex
{
    /// <summary>
    /// Menu controller for the add-on's main menu form. It inherits the SBO event routing from
    /// v33ParentSboForm and does real work only on form unload and after menu events.
    /// </summary>
    public class dorneNoMenuOption : v33ParentSboForm
    {
        /// <summary>
        /// The logger is named after this class, because a static initializer's declaring type is
        /// the class itself.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These static copies let the static ShowMessage and HandleException reach SBO. They stay
        /// null until InitializeObject runs, and the last instance to initialise overwrites them.
        /// </summary>
        public static SAPbobsCOM.Company oThisCompany;
        public static SAPbouiCOM.Application oThisApplication;
        /// <summary>
        /// Menu branches cast this to dorneNo_AddOn to read the connection strings and SQL
        /// password, so the add-on passed in must be of that type or the cast throws.
        /// </summary>
        private v33ParentSboAddOn m_SboAddon;
        private SAPbouiCOM.Form oSapMainMenuForm;
        /// <summary>
        /// The table and field below are where SetUserDefaultLanguage stores each SBO user's chosen
        /// language, keyed by user name.
        /// </summary>
        private const string USER_PREFERENCES_TABLE = "ZEDS_USERPREFS";
        private const string USER_DEFAULT_LANGUAGE = "U_DEFAULTLANG";
        private const string INVALID_USERNAME_MESSAGE = "Username does not exist.";
        private const string ERROR_SETTING_USER_LANGUAGE_MESSAGE = "Error setting user working language:";

        /// <summary>
        /// Guards the InterConnect manager menu. LaunchBrowser sets it to true on its worker thread
        /// and resets it in its finally block once the dialog closes.
        /// </summary>
        bool managerOpen = false;
        
        public dorneNoMenuOption()
        {

            
        }


        #region "Initialize Object" method 


        /// <summary>
        /// Registers this object with the base class as the main menu form type, then resolves the
        /// live SBO form for FormUID from the application's form collection.
        /// </summary>
        public override void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            base.InitializeObject((v33ParentSboAddOn)ParentAddOn, enSboFormTypes.zed_en_SboMainMenuForm, FormUID);
            m_SboAddon = (v33ParentSboAddOn)ParentAddOn;
            oSapMainMenuForm = (SAPbouiCOM.Form)m_SboAddon.SboApplication.Forms.Item(FormUID);

            // The static fields are copied after the base call, from the base SBO_Company and
            // SBO_Application properties.
            oThisCompany = SBO_Company;
            oThisApplication = SBO_Application;

            //Init UDT Def
            UDTComplianceHelper.InitialiseUDTPrefixes();

        }
        #endregion "Initialize Object" method

        #region "Event Handlers"

        /// <summary>
        /// Lets the base class do the unload work, but catches and logs any exception, including
        /// its inner exception, so an unload failure never reaches SBO. BubbleEvent keeps whatever
        /// value the base call left.
        /// </summary>
        public override void HANDLE_FORMUNLOAD_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            try
            {
                base.HANDLE_FORMUNLOAD_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
            }
            catch(Exception e)
            {
                log.Error(string.Format("Form unload error: {0}", e.Message.ToString()));

                if (e.InnerException != null)
                {
                    log.Error(string.Format("Inner exception: {0}", e.InnerException));
                }
            }
        }

        /// <summary>
        /// These empty overrides replace the base item handlers, so item events on the main menu
        /// form are not acted on here.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
        }
        #region "Menu Events"
        /// <summary>
        /// A chain of separate if statements, each matching one menu ID. All IDs are different, so
        /// at most one screen opens per event. Because &amp;&amp; short-circuits,
        /// CheckForOpenInstance only runs for the ID that matched. Shipping IDs are handled last,
        /// in HandleShippingMenus.
        /// </summary>
        public override void HANDLE_MENU_EVENT_AFTER(ref MenuEvent pVal, ref bool BubbleEvent)
        {
            if (pVal.MenuUID == "ZEDSB1MgrMenu" && managerOpen == false)
            {

                // The manager form gets both connection strings and the SBO application before it
                // is handed to another thread.
                frmMain oDocument = new frmMain();
                oDocument.ConnectionString = ((dorneNo_AddOn)m_SboAddon).Connectionstring;
                oDocument.B1ConnectionString = ((dorneNo_AddOn)m_SboAddon).B1connectionstring;
                oDocument.SboApplication = m_SboAddon.SboApplication;

                // ShowDialog blocks its thread until the form closes, so the form is shown on a
                // new STA thread, which Windows Forms requires, and this handler returns at once.
                // The flags true, true make LaunchBrowser show the form maximised, topmost and
                // without an owner.
                Thread thrdOrder = new Thread((x) => LaunchBrowser(oDocument, true, true));
                thrdOrder.SetApartmentState(ApartmentState.STA);
                thrdOrder.Start();
            }
            else if (pVal.MenuUID == "ZEDSB1MgrMenu")
            {
                SBO_Application.StatusBar.SetText("Only one copy of the InterConnect Manager AddOn can be opened! (Check bottom taskbar)", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                SBO_Application.MessageBox("Only one copy of the InterConnect Manager AddOn can be opened! (Check bottom taskbar)", 1, "OK", "", "");
            }

                if (pVal.MenuUID == "ZEDSMetaMenu" && !CheckForOpenInstance("B1MetaInstaller"))
                {
                    // The meta installer takes the DI API company object obtained from the UI
                    // application, plus the add-on's SQL password.
                    B1MetaInstaller meta = new B1MetaInstaller(((dorneNo_AddOn)m_SboAddon).Connectionstring, (SAPbobsCOM.Company)m_SboAddon.SboApplication.Company.GetDICompany(), ((dorneNo_AddOn)m_SboAddon).SqlPassword);
                    OpenWindowsForm(meta);
                }

           

            if (pVal.MenuUID == "ZEDSB1UserListMenu" && !CheckForOpenInstance("B1UserList"))
            {
                // Windows Forms screens such as this one are passed to OpenWindowsForm, which
                // maximises them and shows them modally on their own thread.
                B1UserList ul = new B1UserList(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);

                OpenWindowsForm(ul);

             
            }

            if (pVal.MenuUID == "ZEDSB1ViewHistory" && !CheckForOpenInstance("UserLoginHistory"))
            {
                // SBO forms are created and then opened through InitializeObject with an empty
                // form ID. CheckForOpenInstance only scans Windows Forms, so it does not find SBO
                // forms.
                welnoTra_LoginHistory lh = new welnoTra_LoginHistory();
                lh.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSDashboard" && !CheckForOpenInstance("ZEDS_Dashboard"))
            {
                ZEDS_Dashboard d = new ZEDS_Dashboard();
                d.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSB1UserRolesListMenu" && !CheckForOpenInstance("B1RoleList"))
            {
                welnoTra_WebRoles rList = new welnoTra_WebRoles();
                rList.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSB1ListMenuEntries" && !CheckForOpenInstance("B1ListMenuEntries"))
            {               
                    // The ManageChild singleton stores the UID of a manage-menu SBO form that is
                    // already open. A non-empty UID makes this branch select that form and set
                    // BubbleEvent to false instead of opening another one.
                    ManageChild mc = ManageChild.GetInstance();

                    if (mc.sgManageMenu != "")
                    {
                        BubbleEvent = false;
                        SBO_Application.Forms.Item(mc.sgManageMenu).Select();
                    }
                    else
                    {
                        // SetConnection is called after InitializeObject, so the connection string
                        // is supplied once the form already exists.
                        welnoTra_ManageMenu ml = new welnoTra_ManageMenu();
                        ml.InitializeObject(m_ParentAddon, string.Empty);
                        ml.SetConnection(((dorneNo_AddOn)m_SboAddon).Connectionstring);
                    }

                

            }

            if (pVal.MenuUID == "zedB1ListReportParameterMenu" && !CheckForOpenInstance("B1ListReportParameter"))
            {


                B1ListReportParameter blrp = new B1ListReportParameter(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);

                OpenWindowsForm(blrp);

            }

            if (pVal.MenuUID == "ZEDSLicenseAdmin" && !CheckForOpenInstance("frmLicenseAdministration"))
            {


                frmLicenseAdministration frm = new frmLicenseAdministration(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);

                OpenWindowsForm(frm);
            }

            if (pVal.MenuUID == "ZEDSLicenseRequest" && !CheckForOpenInstance("LicenseRequest"))
            { 
                LicenseRequest lr = new LicenseRequest(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);
                
                OpenWindowsForm(lr);
            }                    

            if (pVal.MenuUID == "ZEDSB1UsersBulkMenu" && !CheckForOpenInstance("B1UsersBulk"))
            {
                B1UsersBulk bUser = new B1UsersBulk(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);

                OpenWindowsForm(bUser);

            }

            if (pVal.MenuUID == "ZEDSB1CreditCardLog" && !CheckForOpenInstance("CreditCardLog"))
            {
                CreditCardLog ccLog = new CreditCardLog(m_SboAddon.SboApplication, ((dorneNo_AddOn)m_SboAddon).Connectionstring);

                OpenWindowsForm(ccLog); 
            }

            if (pVal.MenuUID == "ZEDSDefUserLang" && !CheckForOpenInstance("ZEDSDefUserLang"))
            {
                // The language editor is built by LoadEditForm. The string passed to
                // CheckForOpenInstance here matches the menu ID.
                LoadEditForm();
            }

            if (pVal.MenuUID == "ZEDSCustConfig" && !CheckForOpenInstance("CustomerPortal"))
            {
                welnoTra_CPSetup csSetup = new welnoTra_CPSetup();
                csSetup.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSQueryConfig" && !CheckForOpenInstance("PortalConfig"))
            {
                welnoTra_QPSetup qpSetup = new welnoTra_QPSetup();
                qpSetup.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSVendorConfig" && !CheckForOpenInstance("VPortalConfig"))
            {
                ZEDS_VPSetup vpSetup = new ZEDS_VPSetup();
                vpSetup.InitializeObject(m_ParentAddon, string.Empty);
            }
               
            // The employee and business-partner user lists use the same form class and differ only
            // in the mode set after InitializeObject. Neither branch checks for an open instance,
            // so each click opens another list.
            if (pVal.MenuUID == "ZEDSB1EmployeeUsersListMenu")
            {
                welnoTra_ListUsers sBPList = new welnoTra_ListUsers();
                sBPList.InitializeObject(m_ParentAddon, string.Empty);
                sBPList.SetFormMode(welnoTra_ListUsers.FormMode.EmployeeUsers);

            }

            if (pVal.MenuUID == "ZEDSB1BPUsersListMenu")
            {
                welnoTra_ListUsers sBPList = new welnoTra_ListUsers();
                sBPList.InitializeObject(m_ParentAddon, string.Empty);
                sBPList.SetFormMode(welnoTra_ListUsers.FormMode.BPUsers);

            }

            if (pVal.MenuUID == "ZEDSB1ManageExpTypes" && !CheckForOpenInstance("ManageExpTypes"))
            {
                ZEDS_MgExpTypes mUST = new ZEDS_MgExpTypes();
                mUST.InitializeObject(m_ParentAddon, string.Empty);
            }
            if (pVal.MenuUID == "ZEDSB1ManageExpTypesCat" && !CheckForOpenInstance("ManageExpTypesCat"))
            {
                ZEDS_ExpenseCategory mUST = new ZEDS_ExpenseCategory();
                mUST.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSB1ManageDashboard" && !CheckForOpenInstance("ManageDashboard"))
            {
                ZEDS_ManageDashboards mUST = new ZEDS_ManageDashboards();
                mUST.InitializeObject(m_ParentAddon, string.Empty);
            }
            if (pVal.MenuUID == "ZEDSB1ManageAdditionalFields" && !CheckForOpenInstance("ManageAdditionalFields"))
            {
                ZEDS_ManageAdditionalFields mUST = new ZEDS_ManageAdditionalFields();
                mUST.InitializeObject(m_ParentAddon, string.Empty);
            }

            // The four integration-configuration screens from here on also skip the open-instance
            // check, and each click creates a new form.
            if (pVal.MenuUID == "ZEDSzICListMap")
            {
                ZEDS_CONFTYPE_STP oDocument = new ZEDS_CONFTYPE_STP();
                oDocument.InitializeObject(m_ParentAddon, string.Empty);

            }
            if (pVal.MenuUID == "ZEDSzICCodeEntry")
            {
                ZEDS_INT_CONFIG oDocument = new ZEDS_INT_CONFIG();
                oDocument.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSzICMesssageMGR")
            {
                ZEDS_MESSAGEMGR oDocument = new ZEDS_MESSAGEMGR();
                oDocument.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSzICVRULES")
            {
                ZEDS_VRULES_CONFIG oDocument = new ZEDS_VRULES_CONFIG();
                oDocument.InitializeObject(m_ParentAddon, string.Empty);

            }

            if (pVal.MenuUID == "ZEDSManageMenu" && !CheckForOpenInstance("ManageMenu"))
            {
                ZEDS_ManageMenus mMenu = new ZEDS_ManageMenus();
                mMenu.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSManageTranslations" && !CheckForOpenInstance("ZEDSManageTranslations"))
            {
                BRASANIX_ManageTranslations mTrans = new BRASANIX_ManageTranslations();
                mTrans.InitializeObject(m_ParentAddon, string.Empty);
            }


            if (pVal.MenuUID == "ZEDSB1PortalViewer" && !CheckForOpenInstance("PortalViewer"))
            {
                ZEDS_PortalViewer mPortal = new ZEDS_PortalViewer();
                mPortal.InitializeObject(m_ParentAddon, string.Empty);

            }


            // The open-instance check here uses the name "ManageMenu", the same name as the
            // ZEDSManageMenu branch.
            if (pVal.MenuUID == "ZEDSManageReports" && !CheckForOpenInstance("ManageMenu"))
            {
                ZEDS_ManageReports mReports = new ZEDS_ManageReports();
                mReports.InitializeObject(m_ParentAddon, string.Empty);
                mReports.SetConnection(((dorneNo_AddOn)m_SboAddon).Connectionstring);
            }


            if (pVal.MenuUID == "ZEDSManageVariantTypes" && !CheckForOpenInstance("ZEDSManageVariantTypes"))
            {
                ZEDS_ManageVariantTypes mVariantTypes = new ZEDS_ManageVariantTypes();
                mVariantTypes.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "B2BGlobalConfig" && !CheckForOpenInstance("B2BSetup"))
            {
                ZEDS_B2BSetup mB2BSetup = new ZEDS_B2BSetup();
                mB2BSetup.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSCPOrderPad" && !CheckForOpenInstance("ZEDSCPOrderPad"))
            {
                // The two order-pad menu IDs build the same form class and differ only in
                // ConfigType, which is assigned before InitializeObject runs.
                ZEDS_OrderPad mOrderPad = new ZEDS_OrderPad();
                mOrderPad.ConfigType = Objects.B2B.OrderPadConfigType.CustomerPortal;
                mOrderPad.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSEPOrderPad" && !CheckForOpenInstance("ZEDSEPOrderPad"))
            {
                ZEDS_OrderPad mOrderPad = new ZEDS_OrderPad();
                mOrderPad.ConfigType = Objects.B2B.OrderPadConfigType.EmployeePortal;
                mOrderPad.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSManageStoreFronts" && !CheckForOpenInstance("ZEDSManageStoreFronts"))
            {
                ZEDS_ManageStoreFronts mSF = new ZEDS_ManageStoreFronts();
                mSF.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSManageProd")
            {
                ZEDS_ManageWebCats oDoc = new ZEDS_ManageWebCats();
                oDoc.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSManageColl")
            {
                ZEDS_ManageCollections oDoc = new ZEDS_ManageCollections();
                oDoc.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "ZEDSCPMediaManager" && !CheckForOpenInstance("ZEDSCPMediaManager"))
            {
                // The portal viewer is reused here as a media manager. File-browse mode, a hidden
                // save button and a title are all set before initialisation, and its open-instance
                // check uses a different name from the plain portal viewer.
                ZEDS_PortalViewer mPortal = new ZEDS_PortalViewer();
                mPortal.BrowserMode = melriNex.Forms.zed_BrowserMode.zed_en_FileBrowse;
                mPortal.HideSaveButton = true;
                mPortal.Title = "Manage Media";
                mPortal.InitializeObject(m_ParentAddon, string.Empty);
            }

            

            if (pVal.MenuUID == "ZEDSPreAuthPaymentsSummary" && !CheckForOpenInstance("ZEDSPreAuthPaymentsSummary"))
            {
                ZEDS_PreAuthSummary mPre = new ZEDS_PreAuthSummary();
                mPre.InitializeObject(m_ParentAddon, string.Empty);
            }

            // Called for every menu event, including ones this method already handled, because
            // HandleShippingMenus does its own ID matching.
            HandleShippingMenus(pVal);

        }

        /// <summary>
        /// Loads the portal languages, with query text chosen by whether the server is HANA, into
        /// code/name pairs and opens a combo editor preset to the current SelectedLanguage. If no
        /// code matches, Find returns a default pair whose Value is null, and that null is passed
        /// as the initial value.
        /// </summary>
        private void LoadEditForm()
        {
            ZEDS_EditValue oEditValueForm = new ZEDS_EditValue();
            List<KeyValuePair<string, string>> supportedLanguages = new List<KeyValuePair<string, string>>();
            Recordset oRSet = v33ParentSboForm.GetNewRecordSet();

            try
            {
                oRSet.DoQuery(QueryHelper.GetResourceQuery("SQL_LoadPortalLanguageChoices", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                // Each row adds one pair from its Code and Name columns; MoveNext advances until
                // EoF.
                while (!oRSet.EoF)
                {
                    supportedLanguages.Add(new KeyValuePair<string, string>(oRSet.Fields.Item("Code").Value.ToString(), oRSet.Fields.Item("Name").Value.ToString()));
                    oRSet.MoveNext();
                }

                KeyValuePair<string, string> selectedKvp = supportedLanguages.Find(x => x.Key == SelectedLanguage);

                // SetUserDefaultLanguage is handed to the editor as the callback for the value the
                // user chooses, and the supported languages fill the combo.
                oEditValueForm.InitializeObject(m_ParentAddon, string.Empty, EditFormValueType.Combo, this, SetUserDefaultLanguage, selectedKvp.Value, (List<string>)null, supportedLanguages);
                oEditValueForm.FormTitle = "Edit User Working Language";
            }
            catch(Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // The finally block releases the COM recordset straight away, whether or not the
                // query succeeded.
                if (oRSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRSet);
                    oRSet = null;
                }
            }
  
        }
		
        /// <summary>
        /// Saves the chosen language for the current SBO user. A string value is treated as a
        /// cancel and nothing is saved. Any other value is unboxed as a code/name pair.
        /// </summary>
        private void SetUserDefaultLanguage(Object newValue)
        {
            if (newValue.GetType() == typeof(string))
            {// user clicked cancel
                return;
            }

            KeyValuePair<string, string> newOrgnLevel = (KeyValuePair<string, string>)newValue;
            // The user table object is fetched before the try block, so the finally block can
            // release it on every path.
            UserTable userPrefTable = SBO_Company.UserTables.Item(USER_PREFERENCES_TABLE);

            try
            {
                // This is an upsert keyed by user name. If a row exists, only its language field
                // is updated. If not, a row is added with Code and Name both set to the user name.
                // For example, choosing ("EN", "English") stores "EN" in U_DEFAULTLANG.
                if (userPrefTable.GetByKey(SBO_Company.UserName))
                {
                    userPrefTable.UserFields.Fields.Item(USER_DEFAULT_LANGUAGE).Value = newOrgnLevel.Key;

                    // The DI API reports failure through a non-zero return code rather than by
                    // throwing, so the code is turned into an exception that HandleException
                    // reports.
                    if (userPrefTable.Update() != 0)
                        throw new Exception(string.Format(ERROR_SETTING_USER_LANGUAGE_MESSAGE, SBO_Company.UserName));


                }
                else
                {
                    userPrefTable.Code = SBO_Company.UserName;
                    userPrefTable.Name = SBO_Company.UserName;
                    userPrefTable.UserFields.Fields.Item(USER_DEFAULT_LANGUAGE).Value = newOrgnLevel.Key;
                    if (userPrefTable.Add() != 0)
                        throw new Exception(string.Format(ERROR_SETTING_USER_LANGUAGE_MESSAGE, SBO_Company.UserName));
                }

                // SelectedLanguage changes only after the update or add has succeeded. Any failure
                // skips this line.
                SelectedLanguage = newOrgnLevel.Key;
            }
            catch(Exception ex)
            {
                HandleException(ex.Message.ToString(), ex);
            }
            finally
            {
                if (userPrefTable != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(userPrefTable);
                    userPrefTable = null;
                }
            }
        }

        /// <summary>
        /// Opens the three shipping setup forms. None of them checks for an open instance first.
        /// </summary>
        private void HandleShippingMenus(MenuEvent pVal)
        {
            if (pVal.MenuUID == "B2BShippingGroups")
            {
                ZEDS_ShippingGroups mSHIP = new ZEDS_ShippingGroups();
                mSHIP.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "B2BShipRealTimeSetup")
            {
                BRASANIX_RealtimeCarrierConfig cConfig = new BRASANIX_RealtimeCarrierConfig();
                cConfig.InitializeObject(m_ParentAddon, string.Empty);
            }

            if (pVal.MenuUID == "B2BShipHandleSetup")
            {
                ZEDS_ManageShippingHandling cConfig = new ZEDS_ManageShippingHandling();
                cConfig.InitializeObject(m_ParentAddon, string.Empty);
            }
        }

        #endregion "Menu Events"

        #endregion "Event Handlers"

        /// <summary>
        /// Wraps a raw window handle as an IWin32Window so that a native window, such as the SBO
        /// client's main window, can be passed as the owner to ShowDialog.
        /// </summary>
        public class B1Window : IWin32Window
        {
            public virtual IntPtr Handle => _hwnd;
            IntPtr _hwnd;


            public B1Window(IntPtr handle)
            {
                _hwnd = handle;
            }

        }

        /// <summary>
        /// Sets maximised and topmost on the calling thread, then runs ShowDialog on a new STA
        /// thread so the SBO menu handler does not wait for the dialog to close.
        /// </summary>
        private void OpenWindowsForm (System.Windows.Forms.Form currentForm)
        {

            currentForm.WindowState = FormWindowState.Maximized;
            currentForm.TopMost = true;

            Thread thForm = new Thread(() => {
                    
               currentForm.ShowDialog();    
                       

            });
            thForm.SetApartmentState(ApartmentState.STA);
            thForm.Start();
            currentForm.Activate();
        }

        /// <summary>
        /// Runs on the worker thread started by the manager menu. managerOpen stays true for the
        /// whole time the dialog is open, and the finally block resets it even after an exception
        /// or when no SBO process is found.
        /// </summary>
        private void LaunchBrowser(System.Windows.Forms.Form currentForm, bool topMost, bool maximize)
        {
            log.Debug(DateTime.Now.ToString().Trim() + ":" + DateTime.Now.Millisecond.ToString().Trim() + " Create InterConnect Manager AddOn - LaunchBrowser()");
            try
            {
                managerOpen = true;
                // The process is found by name without its extension. If several SBO clients are
                // running, the first one returned supplies the owner window handle.
                Process[] process = Process.GetProcessesByName("SAP Business One");

                if (process.Length > 0)
                {
                    log.Debug(DateTime.Now.ToString().Trim() + ":" + DateTime.Now.Millisecond.ToString().Trim() + " Create InterConnect Manager AddOn - Create Windows Form()");
                    var oWindow = new B1Window(process[0].MainWindowHandle);
                   

                    // Maximised forms are shown without an owner. Only the non-maximised path
                    // passes the SBO main window as the owner.
                    if (topMost) currentForm.TopMost = true;

                    if (maximize) {
                        currentForm.WindowState = FormWindowState.Maximized;
                        currentForm.ShowDialog();
                    }
                    else
                       currentForm.ShowDialog(oWindow);

                    // This runs only after ShowDialog returns, which means the dialog has already
                    // closed.
                    currentForm.Select();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the SBO status bar and in a message box, and are also
                // logged.
                SBO_Application.StatusBar.SetText("An error has occured while processing the request. (" + ex.Message + ")", BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
                log.Error("Exception handling LaunchBrowser - welviFen Integration Manager Form", ex);
                SBO_Application.MessageBox("Exception handling LaunchBrowser - InterConnect Manager AddOn Form of type " + ex.GetType().ToString() + ": " + ex.Message, 1, "&Ok", "", "");
            }
            finally
            {
                managerOpen = false;
            }
           
        }

        /// <summary>
        /// Looks through the application's open Windows Forms for one whose Name property matches,
        /// rather than its title. A match is brought forward by briefly setting TopMost to true and
        /// then back to false, and the method returns true. An empty collection, no match or an
        /// exception all return false, so the caller opens a new form.
        /// </summary>
        private bool CheckForOpenInstance(string formName)
        {
            try
            { 
                if (System.Windows.Forms.Application.OpenForms.Count > 0)
                {
                    // The form is declared as dynamic, so its properties are resolved at run time.
                    dynamic form;

                    for (int x = 0; x < System.Windows.Forms.Application.OpenForms.Count; x++)
                    {
                        form = System.Windows.Forms.Application.OpenForms[x];

                        if (form.Name == formName)
                        {
                            
                            form.TopMost = true;
                            form.Focus();
                            form.BringToFront();
                            form.Activate();
                            form.TopMost = false;

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is shown in a message box and logged, and the method then falls
                // through to return false.
                MessageBox.Show("InterConnect Manager AddOn: Open Instance Check failed! " + ex.Message);
                log.Error(ex);               
            }

            return false;

        }

        /// <summary>
        /// Shows the same text on the status bar and in a modal box. It needs InitializeObject to
        /// have set oThisApplication first.
        /// </summary>
        public static void ShowMessage(string Message)
        {
            oThisApplication.StatusBar.SetText(Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
            oThisApplication.MessageBox(Message, 1, "&Ok");
        }

        /// <summary>
        /// Logs the error wrapped with Message, then builds one line that walks the InnerException
        /// chain. For example, "Error populating form" with exception "Query failed" and inner
        /// exception "Timeout" gives "Error populating form: Query failed; Timeout; ". A null
        /// exception leaves only Message.
        /// </summary>
        public static void HandleException(string Message, Exception ex)
        {
            // Wrapping the exception keeps the original as the inner exception, so the log holds
            // both the context text and the original stack trace.
            log.Error(new Exception(Message, ex));
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            stb.Append(Message);
            if (ex != null)
                stb.Append(": ");
            while (ex != null)
            {
                stb.Append(ex.Message);
                stb.Append("; ");
                ex = ex.InnerException;
            }
            oThisApplication.SetStatusBarMessage(stb.ToString(), BoMessageTime.bmt_Medium, true);
            oThisApplication.MessageBox(stb.ToString());
        }
    }
}
