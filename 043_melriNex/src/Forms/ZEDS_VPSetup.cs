/*
 * Drives a settings form in the SAP Business One client that edits one serialized
 * VendorPortalConfig string held in a user-table row keyed "ZVPCFG1". InitializeObject loads and
 * registers the form, then LoadScreen binds each data source and control to a field and calls
 * PopulateControls to fill the role lists and copy the stored settings in. Item events arrive
 * through HANDLE_ITEM_EVENT_BEFORE and HANDLE_ITEM_EVENT_AFTER, which choose a handler by item
 * UID. OK runs SaveSettings, which writes the row and asks the portal over HTTP to reload its
 * configuration. Closing the form runs Release, which nulls the control fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using welnoTra.BLL.Objects;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Form class built on melreTro.v33ParentSboForm. SboForm, SBO_Application, SBO_Company,
    /// FormXMLFile, CloseForm and GetNewRecordSet are not declared here and come from that base.
    /// All state is per instance except the static logger, and the control fields are usable only
    /// between LoadScreen and Release.
    /// </summary>
    public class ZEDS_VPSetup : melreTro.v33ParentSboForm

    {
        /// <summary>
        /// One logger for the type, named from the declaring type found by reflection. Handlers
        /// write Debug traces to it, and error paths log through HandleException or log.Error.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Variables
        /// <summary>
        /// Also assigned to FormXMLFile in InitializeObject, before the base initialiser runs.
        /// </summary>
        public const string FORM_ID = "ZEDS_VPSetup";

        /// <summary>
        /// The ids below must match the items and data sources on the loaded form. LoadScreen looks
        /// each one up by name, and a missing id makes that lookup fail.
        /// </summary>
        const string DATATABLE_DTORDERL = "dtOrderL";
        const string DATACOLUMN_DTORDERL_MAXORDER = "MaxOrder";

        /// <summary>
        /// The code reads and writes "Y" or "N" in these data sources rather than asking the
        /// checkbox controls. Every test compares with "Y", so any other value, empty included,
        /// counts as off.
        /// </summary>
        const string USERDATASOURCE_FOLDERDS = "FolderDS";
        const string USERDATASOURCE_RESETPWDS = "ResetPWDS";
        const string USERDATASOURCE_RPTVIEWDS = "RptViewDS";
        const string USERDATASOURCE_LSTVIEWDS = "LstViewDS";
        const string USERDATASOURCE_ENBSSLDS = "EnbSslDS";
        const string USERDATASOURCE_CUSTADDDS = "CustAddDS";
        const string USERDATASOURCE_DISCOUNTDS = "DiscountDS";
        const string USERDATASOURCE_NOTESLDS = "noteSlDS";
        const string USERDATASOURCE_NOTEINDS = "noteInDS";
        const string USERDATASOURCE_ENORPAD = "EnOrPad";
        const string USERDATASOURCE_ENQUOTE = "EnQuote";

        /// <summary>
        /// Folder tab UIDs. SetPaneLevel turns a press on General, ReportView or EmailSetup into
        /// pane level 1, 2 or 3.
        /// </summary>
        const string FOLDER_GENERAL = "General";
        const string FOLDER_REPORTVIEW = "ReportView";
        const string FOLDER_EMAILSETUP = "EmailSetup";

        const string CHECKBOX_PASSWDRST = "PasswdRst";

        const string EDITTEXT_WEBADDRESS = "WebAddress";
        const string STATICTEXT_WEBADDRLBL = "WebAddrLbl";

        /// <summary>
        /// UIDs of the OK and Cancel buttons, matched as strings in both item-event switches.
        /// </summary>
        const string BUTTON_OK = "1";
        const string BUTTON_CANCEL = "2";

        const string STATICTEXT_WEBDESCLBL = "WebDescLbl";
        const string STATICTEXT_REPRTLBL = "ReprtLbl";

        const string CHECKBOX_ENBLRPTEDT = "EnblRptEdt";

        const string STATICTEXT_LMTRPTLBL = "LmtRptLbl";
        /// <summary>
        /// Both role combo boxes are filled from the same role query. SetReportViewSettingsActive
        /// enables or disables them together.
        /// </summary>
        const string COMBOBOX_LMTRPTCB = "LmtRptCb";
        const string STATICTEXT_LMTTRPDES = "LmtTrpDes";

        const string STATICTEXT_RPTVWADLBL = "RptVwAdLbl";
        const string COMBOBOX_RPTVWADM = "RptVwAdm";
        const string STATICTEXT_RPTVWADMDE = "RptVwAdmDe";

        const string CHECKBOX_DISPLASTV = "DispLastV";
        const string STATICTEXT_DISLSTVDES = "DisLstVDes";

        const string STATICTEXT_DFTFROMLBL = "DftFromLbl";
        const string EDITTEXT_DFTFROM = "DftFrom";

        const string STATICTEXT_SMTPLBL = "SmtpLbl";
        const string EDITTEXT_SMTP = "Smtp";

        const string STATICTEXT_ADVLBL = "AdvLbl";

        const string STATICTEXT_USRNAMELBL = "UsrNameLbl";
        const string EDITTEXT_USERNAME = "UserName";

        const string STATICTEXT_PASSWD = "Passwd";
        const string EDITTEXT_PASSWORD = "Password";

        const string STATICTEXT_DOMAINLBL = "DomainLbl";
        const string EDITTEXT_DOMAIN = "Domain";

        const string STATICTEXT_PORTLBL = "PortLbl";
        const string EDITTEXT_PORT = "Port";

        const string CHECKBOX_ENABLESSL = "EnableSsl";

        /// <summary>
        /// Edit box used only as a focus target. CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE clicks
        /// it, and a click on it reapplies the combo boxes' enabled state.
        /// </summary>
        const string EDITTEXT_DUMMY = "Dummy";

        /// <summary>
        /// Each control is kept twice: as its generic Item, used for Enabled, DisplayDesc and
        /// Click, and as the typed object from Item.Specific, used for values and selection.
        /// LoadScreen sets both and Release frees both.
        /// </summary>
        SAPbouiCOM.Item itmFolderDS;
        SAPbouiCOM.UserDataSource uFolderDS;

        SAPbouiCOM.Item itmResetPWDS;
        SAPbouiCOM.UserDataSource uResetPWDS;

        SAPbouiCOM.Item itmRptViewDS;
        SAPbouiCOM.UserDataSource uRptViewDS;

        SAPbouiCOM.Item itmLstViewDS;
        SAPbouiCOM.UserDataSource uLstViewDS;

        SAPbouiCOM.Item itmEnbSslDS;
        SAPbouiCOM.UserDataSource uEnbSslDS;

        SAPbouiCOM.Item itmCustAddDS;
        SAPbouiCOM.UserDataSource uCustAddDS;

        SAPbouiCOM.Item itmDiscountDS;
        SAPbouiCOM.UserDataSource uDiscountDS;

        SAPbouiCOM.Item itmnoteSlDS;
        SAPbouiCOM.UserDataSource unoteSlDS;

        SAPbouiCOM.Item itmnoteInDS;
        SAPbouiCOM.UserDataSource unoteInDS;

        SAPbouiCOM.Item itmEnOrPad;
        SAPbouiCOM.UserDataSource uEnOrPad;

        SAPbouiCOM.Item itmEnQuote;
        SAPbouiCOM.UserDataSource uEnQuote;

        /// <summary>
        /// Data table looked up by name in LoadScreen and released first in Release.
        /// </summary>
        private SAPbouiCOM.DataTable ddtOrderL;

        SAPbouiCOM.Item itmGeneral;
        SAPbouiCOM.Folder fGeneral;

        SAPbouiCOM.Item itmReportView;
        SAPbouiCOM.Folder fReportView;

        SAPbouiCOM.Item itmEmailSetup;
        SAPbouiCOM.Folder fEmailSetup;

        SAPbouiCOM.Item itmPasswdRst;
        SAPbouiCOM.CheckBox cPasswdRst;

        SAPbouiCOM.Item itmWebAddress;
        SAPbouiCOM.EditText eWebAddress;

        SAPbouiCOM.Item itmWebAddrLbl;
        SAPbouiCOM.StaticText sWebAddrLbl;

        SAPbouiCOM.Item itmOk;
        SAPbouiCOM.Button bOk;

        SAPbouiCOM.Item itmCancel;
        SAPbouiCOM.Button bCancel;

        SAPbouiCOM.Item itmWebDescLbl;
        SAPbouiCOM.StaticText sWebDescLbl;

        SAPbouiCOM.Item itmReprtLbl;
        SAPbouiCOM.StaticText sReprtLbl;

        SAPbouiCOM.Item itmEnblRptEdt;
        SAPbouiCOM.CheckBox cEnblRptEdt;

        SAPbouiCOM.Item itmLmtRptLbl;
        SAPbouiCOM.StaticText sLmtRptLbl;

        SAPbouiCOM.Item itmLmtRptCb;
        SAPbouiCOM.ComboBox cLmtRptCb;

        SAPbouiCOM.Item itmLmtTrpDes;
        SAPbouiCOM.StaticText sLmtTrpDes;

        SAPbouiCOM.Item itmRptVwAdLbl;
        SAPbouiCOM.StaticText sRptVwAdLbl;

        SAPbouiCOM.Item itmRptVwAdm;
        SAPbouiCOM.ComboBox cRptVwAdm;

        SAPbouiCOM.Item itmRptVwAdmDe;
        SAPbouiCOM.StaticText sRptVwAdmDe;

        SAPbouiCOM.Item itmDispLastV;
        SAPbouiCOM.CheckBox cDispLastV;

        SAPbouiCOM.Item itmDisLstVDes;
        SAPbouiCOM.StaticText sDisLstVDes;

        SAPbouiCOM.Item itmDftFromLbl;
        SAPbouiCOM.StaticText sDftFromLbl;

        SAPbouiCOM.Item itmDftFrom;
        SAPbouiCOM.EditText eDftFrom;

        SAPbouiCOM.Item itmSmtpLbl;
        SAPbouiCOM.StaticText sSmtpLbl;

        SAPbouiCOM.Item itmSmtp;
        SAPbouiCOM.EditText eSmtp;

        SAPbouiCOM.Item itmAdvLbl;
        SAPbouiCOM.StaticText sAdvLbl;

        SAPbouiCOM.Item itmUsrNameLbl;
        SAPbouiCOM.StaticText sUsrNameLbl;

        SAPbouiCOM.Item itmUserName;
        SAPbouiCOM.EditText eUserName;

        SAPbouiCOM.Item itmPasswd;
        SAPbouiCOM.StaticText sPasswd;

        SAPbouiCOM.Item itmPassword;
        SAPbouiCOM.EditText ePassword;

        SAPbouiCOM.Item itmDomainLbl;
        SAPbouiCOM.StaticText sDomainLbl;

        SAPbouiCOM.Item itmDomain;
        SAPbouiCOM.EditText eDomain;

        SAPbouiCOM.Item itmPortLbl;
        SAPbouiCOM.StaticText sPortLbl;

        SAPbouiCOM.Item itmPort;
        SAPbouiCOM.EditText ePort;

        SAPbouiCOM.Item itmEnableSsl;
        SAPbouiCOM.CheckBox cEnableSsl;

        SAPbouiCOM.Item itmDummy;
        SAPbouiCOM.EditText eDummy;

        /// <summary>
        /// U_zed_Config holds the whole serialized VendorPortalConfig in one field. U_ApplicationID
        /// filters the roles query in PopulateControls.
        /// </summary>
        const string UDF_ZED_CONFIG = "U_zed_Config";
        const string UDF_APPLICATIONID = "U_ApplicationID";

        /// <summary>
        /// Appended as is to the portal address in ReloadPortalOnlineConfig, so an address ending
        /// in "/" produces "//" before the handler name.
        /// </summary>
        const string RESET_HANDLER_ADDRESS = "/ResetConfig.ashx";
        #endregion Variables



        /// <summary>
        /// Does no setup. Every control field stays null until InitializeObject runs, so the
        /// instance must be initialised before any event reaches it.
        /// </summary>
        public ZEDS_VPSetup()
        { }

        #region Helpers
        /// <summary>
        /// Order matters here. FormXMLFile is set before the base overload runs, and
        /// SboForm.UniqueID is read only after it. LoadScreen comes last so the form's items
        /// already exist when it looks them up.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_VPSetup Form.");
            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, melreTro.enSboFormTypes.fiNORMAL, FormUID);

            // GetType returns the runtime type, so a subclass declared in another namespace
            // produces a different key.
            string ns = GetType().Namespace;
            // Strips ".Forms" (six characters) from the namespace, so
            // "melriNex.Forms" becomes "melriNex". If the namespace
            // has no ".Forms", IndexOf returns -1 and Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);

            // Key example: form UID "F_5" with namespace "melriNex.Forms" gives "F_5;melriNex".
            // Registration happens before LoadScreen, so the form stays in SBOForms even if
            // binding controls throws.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            LoadScreen();
        }

        /// <summary>
        /// Binds fields in a fixed pattern: fetch the item or data source by id, then cast
        /// Item.Specific to the expected control type. A missing id or a control of another type
        /// throws. Nothing here catches it, so the exception reaches InitializeObject's caller with
        /// some fields set and the rest null.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_VPSetup screen items.");
            ddtOrderL = SboForm.DataSources.DataTables.Item(DATATABLE_DTORDERL);
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            uResetPWDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RESETPWDS);
            uRptViewDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RPTVIEWDS);
            uLstViewDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LSTVIEWDS);
            uEnbSslDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENBSSLDS);
            uCustAddDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CUSTADDDS);
            uDiscountDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DISCOUNTDS);
            unoteSlDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NOTESLDS);
            unoteInDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NOTEINDS);
            uEnOrPad = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENORPAD);
            uEnQuote = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENQUOTE);
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            uFolderDS = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            itmGeneral = SboForm.Items.Item(FOLDER_GENERAL);
            fGeneral = (SAPbouiCOM.Folder)itmGeneral.Specific;
            itmReportView = SboForm.Items.Item(FOLDER_REPORTVIEW);
            fReportView = (SAPbouiCOM.Folder)itmReportView.Specific;
            itmEmailSetup = SboForm.Items.Item(FOLDER_EMAILSETUP);
            fEmailSetup = (SAPbouiCOM.Folder)itmEmailSetup.Specific;
            itmPasswdRst = SboForm.Items.Item(CHECKBOX_PASSWDRST);
            cPasswdRst = (SAPbouiCOM.CheckBox)itmPasswdRst.Specific;
            itmWebAddress = SboForm.Items.Item(EDITTEXT_WEBADDRESS);
            eWebAddress = (SAPbouiCOM.EditText)itmWebAddress.Specific;
            itmWebAddrLbl = SboForm.Items.Item(STATICTEXT_WEBADDRLBL);
            sWebAddrLbl = (SAPbouiCOM.StaticText)itmWebAddrLbl.Specific;
            itmOk = SboForm.Items.Item(BUTTON_OK);
            bOk = (SAPbouiCOM.Button)itmOk.Specific;
            itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
            bCancel = (SAPbouiCOM.Button)itmCancel.Specific;
            itmWebDescLbl = SboForm.Items.Item(STATICTEXT_WEBDESCLBL);
            sWebDescLbl = (SAPbouiCOM.StaticText)itmWebDescLbl.Specific;
            itmReprtLbl = SboForm.Items.Item(STATICTEXT_REPRTLBL);
            sReprtLbl = (SAPbouiCOM.StaticText)itmReprtLbl.Specific;
            itmEnblRptEdt = SboForm.Items.Item(CHECKBOX_ENBLRPTEDT);
            cEnblRptEdt = (SAPbouiCOM.CheckBox)itmEnblRptEdt.Specific;
            itmLmtRptLbl = SboForm.Items.Item(STATICTEXT_LMTRPTLBL);
            sLmtRptLbl = (SAPbouiCOM.StaticText)itmLmtRptLbl.Specific;
            itmLmtRptCb = SboForm.Items.Item(COMBOBOX_LMTRPTCB);
            cLmtRptCb = (SAPbouiCOM.ComboBox)itmLmtRptCb.Specific;
            itmLmtTrpDes = SboForm.Items.Item(STATICTEXT_LMTTRPDES);
            sLmtTrpDes = (SAPbouiCOM.StaticText)itmLmtTrpDes.Specific;
            itmRptVwAdLbl = SboForm.Items.Item(STATICTEXT_RPTVWADLBL);
            sRptVwAdLbl = (SAPbouiCOM.StaticText)itmRptVwAdLbl.Specific;
            itmRptVwAdm = SboForm.Items.Item(COMBOBOX_RPTVWADM);
            cRptVwAdm = (SAPbouiCOM.ComboBox)itmRptVwAdm.Specific;
            itmRptVwAdmDe = SboForm.Items.Item(STATICTEXT_RPTVWADMDE);
            sRptVwAdmDe = (SAPbouiCOM.StaticText)itmRptVwAdmDe.Specific;
            itmDispLastV = SboForm.Items.Item(CHECKBOX_DISPLASTV);
            cDispLastV = (SAPbouiCOM.CheckBox)itmDispLastV.Specific;
            itmDisLstVDes = SboForm.Items.Item(STATICTEXT_DISLSTVDES);
            sDisLstVDes = (SAPbouiCOM.StaticText)itmDisLstVDes.Specific;
            itmDftFromLbl = SboForm.Items.Item(STATICTEXT_DFTFROMLBL);
            sDftFromLbl = (SAPbouiCOM.StaticText)itmDftFromLbl.Specific;
            itmDftFrom = SboForm.Items.Item(EDITTEXT_DFTFROM);
            eDftFrom = (SAPbouiCOM.EditText)itmDftFrom.Specific;
            itmSmtpLbl = SboForm.Items.Item(STATICTEXT_SMTPLBL);
            sSmtpLbl = (SAPbouiCOM.StaticText)itmSmtpLbl.Specific;
            itmSmtp = SboForm.Items.Item(EDITTEXT_SMTP);
            eSmtp = (SAPbouiCOM.EditText)itmSmtp.Specific;
            itmAdvLbl = SboForm.Items.Item(STATICTEXT_ADVLBL);
            sAdvLbl = (SAPbouiCOM.StaticText)itmAdvLbl.Specific;
            itmUsrNameLbl = SboForm.Items.Item(STATICTEXT_USRNAMELBL);
            sUsrNameLbl = (SAPbouiCOM.StaticText)itmUsrNameLbl.Specific;
            itmUserName = SboForm.Items.Item(EDITTEXT_USERNAME);
            eUserName = (SAPbouiCOM.EditText)itmUserName.Specific;
            itmPasswd = SboForm.Items.Item(STATICTEXT_PASSWD);
            sPasswd = (SAPbouiCOM.StaticText)itmPasswd.Specific;
            itmPassword = SboForm.Items.Item(EDITTEXT_PASSWORD);
            ePassword = (SAPbouiCOM.EditText)itmPassword.Specific;
            itmDomainLbl = SboForm.Items.Item(STATICTEXT_DOMAINLBL);
            sDomainLbl = (SAPbouiCOM.StaticText)itmDomainLbl.Specific;
            itmDomain = SboForm.Items.Item(EDITTEXT_DOMAIN);
            eDomain = (SAPbouiCOM.EditText)itmDomain.Specific;
            itmPortLbl = SboForm.Items.Item(STATICTEXT_PORTLBL);
            sPortLbl = (SAPbouiCOM.StaticText)itmPortLbl.Specific;
            itmPort = SboForm.Items.Item(EDITTEXT_PORT);
            ePort = (SAPbouiCOM.EditText)itmPort.Specific;
            itmEnableSsl = SboForm.Items.Item(CHECKBOX_ENABLESSL);
            cEnableSsl = (SAPbouiCOM.CheckBox)itmEnableSsl.Specific;
            itmDummy = SboForm.Items.Item(EDITTEXT_DUMMY);
            eDummy = (SAPbouiCOM.EditText)itmDummy.Specific;
            // Called last because it reads the combo boxes, folders, edit boxes and data sources
            // bound above.
            PopulateControls();


        }

        /// <summary>
        /// Releases each COM wrapper with Marshal.ReleaseComObject and sets its field to null. The
        /// null checks skip any field that was never set or was already released, so a second call
        /// releases nothing more.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_VPSetup screen items.");
            if (ddtOrderL != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ddtOrderL);
                ddtOrderL = null;
            }
            if (itmFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS);
                itmFolderDS = null;
            }
            if (uFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uFolderDS);
                uFolderDS = null;
            }
            if (itmResetPWDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmResetPWDS);
                itmResetPWDS = null;
            }
            if (uResetPWDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uResetPWDS);
                uResetPWDS = null;
            }
            if (itmRptViewDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRptViewDS);
                itmRptViewDS = null;
            }
            if (uRptViewDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uRptViewDS);
                uRptViewDS = null;
            }
            if (itmLstViewDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLstViewDS);
                itmLstViewDS = null;
            }
            if (uLstViewDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uLstViewDS);
                uLstViewDS = null;
            }
            if (itmEnbSslDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnbSslDS);
                itmEnbSslDS = null;
            }
            if (uEnbSslDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uEnbSslDS);
                uEnbSslDS = null;
            }
            if (itmCustAddDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCustAddDS);
                itmCustAddDS = null;
            }
            if (uCustAddDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uCustAddDS);
                uCustAddDS = null;
            }
            if (itmDiscountDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDiscountDS);
                itmDiscountDS = null;
            }
            if (uDiscountDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uDiscountDS);
                uDiscountDS = null;
            }
            if (itmnoteSlDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmnoteSlDS);
                itmnoteSlDS = null;
            }
            if (unoteSlDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(unoteSlDS);
                unoteSlDS = null;
            }
            if (itmnoteInDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmnoteInDS);
                itmnoteInDS = null;
            }
            if (unoteInDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(unoteInDS);
                unoteInDS = null;
            }
            if (itmEnOrPad != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnOrPad);
                itmEnOrPad = null;
            }
            if (uEnOrPad != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uEnOrPad);
                uEnOrPad = null;
            }
            if (itmEnQuote != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnQuote);
                itmEnQuote = null;
            }
            if (uEnQuote != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uEnQuote);
                uEnQuote = null;
            }
            if (itmFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS);
                itmFolderDS = null;
            }
            if (uFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uFolderDS);
                uFolderDS = null;
            }
            if (itmFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS);
                itmFolderDS = null;
            }
            if (uFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uFolderDS);
                uFolderDS = null;
            }
            // Item and Specific wrappers are released separately because each came from its own
            // COM call in LoadScreen.
            if (itmGeneral != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmGeneral);
                itmGeneral = null;
            }
            if (fGeneral != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fGeneral);
                fGeneral = null;
            }
            if (itmReportView != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmReportView);
                itmReportView = null;
            }
            if (fReportView != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fReportView);
                fReportView = null;
            }
            if (itmEmailSetup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEmailSetup);
                itmEmailSetup = null;
            }
            if (fEmailSetup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fEmailSetup);
                fEmailSetup = null;
            }
            if (itmPasswdRst != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPasswdRst);
                itmPasswdRst = null;
            }
            if (cPasswdRst != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cPasswdRst);
                cPasswdRst = null;
            }
            if (itmWebAddress != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWebAddress);
                itmWebAddress = null;
            }
            if (eWebAddress != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eWebAddress);
                eWebAddress = null;
            }
            if (itmWebAddrLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWebAddrLbl);
                itmWebAddrLbl = null;
            }
            if (sWebAddrLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sWebAddrLbl);
                sWebAddrLbl = null;
            }
            if (itmOk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOk);
                itmOk = null;
            }
            if (bOk != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bOk);
                bOk = null;
            }
            if (itmCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCancel);
                itmCancel = null;
            }
            if (bCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bCancel);
                bCancel = null;
            }
            if (itmWebDescLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmWebDescLbl);
                itmWebDescLbl = null;
            }
            if (sWebDescLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sWebDescLbl);
                sWebDescLbl = null;
            }
            if (itmReprtLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmReprtLbl);
                itmReprtLbl = null;
            }
            if (sReprtLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sReprtLbl);
                sReprtLbl = null;
            }
            if (itmEnblRptEdt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnblRptEdt);
                itmEnblRptEdt = null;
            }
            if (cEnblRptEdt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cEnblRptEdt);
                cEnblRptEdt = null;
            }
            if (itmLmtRptLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLmtRptLbl);
                itmLmtRptLbl = null;
            }
            if (sLmtRptLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sLmtRptLbl);
                sLmtRptLbl = null;
            }
            if (itmLmtRptCb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLmtRptCb);
                itmLmtRptCb = null;
            }
            if (cLmtRptCb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cLmtRptCb);
                cLmtRptCb = null;
            }
            if (itmLmtTrpDes != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLmtTrpDes);
                itmLmtTrpDes = null;
            }
            if (sLmtTrpDes != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sLmtTrpDes);
                sLmtTrpDes = null;
            }
            if (itmRptVwAdLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRptVwAdLbl);
                itmRptVwAdLbl = null;
            }
            if (sRptVwAdLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sRptVwAdLbl);
                sRptVwAdLbl = null;
            }
            if (itmRptVwAdm != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRptVwAdm);
                itmRptVwAdm = null;
            }
            if (cRptVwAdm != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cRptVwAdm);
                cRptVwAdm = null;
            }
            if (itmRptVwAdmDe != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRptVwAdmDe);
                itmRptVwAdmDe = null;
            }
            if (sRptVwAdmDe != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sRptVwAdmDe);
                sRptVwAdmDe = null;
            }
            if (itmDispLastV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDispLastV);
                itmDispLastV = null;
            }
            if (cDispLastV != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cDispLastV);
                cDispLastV = null;
            }
            if (itmDisLstVDes != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDisLstVDes);
                itmDisLstVDes = null;
            }
            if (sDisLstVDes != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sDisLstVDes);
                sDisLstVDes = null;
            }
            if (itmDftFromLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDftFromLbl);
                itmDftFromLbl = null;
            }
            if (sDftFromLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sDftFromLbl);
                sDftFromLbl = null;
            }
            if (itmDftFrom != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDftFrom);
                itmDftFrom = null;
            }
            if (eDftFrom != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eDftFrom);
                eDftFrom = null;
            }
            if (itmSmtpLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSmtpLbl);
                itmSmtpLbl = null;
            }
            if (sSmtpLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sSmtpLbl);
                sSmtpLbl = null;
            }
            if (itmSmtp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmSmtp);
                itmSmtp = null;
            }
            if (eSmtp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eSmtp);
                eSmtp = null;
            }
            if (itmAdvLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmAdvLbl);
                itmAdvLbl = null;
            }
            if (sAdvLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sAdvLbl);
                sAdvLbl = null;
            }
            if (itmUsrNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUsrNameLbl);
                itmUsrNameLbl = null;
            }
            if (sUsrNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sUsrNameLbl);
                sUsrNameLbl = null;
            }
            if (itmUserName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmUserName);
                itmUserName = null;
            }
            if (eUserName != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eUserName);
                eUserName = null;
            }
            if (itmPasswd != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPasswd);
                itmPasswd = null;
            }
            if (sPasswd != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sPasswd);
                sPasswd = null;
            }
            if (itmPassword != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPassword);
                itmPassword = null;
            }
            if (ePassword != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ePassword);
                ePassword = null;
            }
            if (itmDomainLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDomainLbl);
                itmDomainLbl = null;
            }
            if (sDomainLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sDomainLbl);
                sDomainLbl = null;
            }
            if (itmDomain != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDomain);
                itmDomain = null;
            }
            if (eDomain != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eDomain);
                eDomain = null;
            }
            if (itmPortLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPortLbl);
                itmPortLbl = null;
            }
            if (sPortLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sPortLbl);
                sPortLbl = null;
            }
            if (itmPort != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmPort);
                itmPort = null;
            }
            if (ePort != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ePort);
                ePort = null;
            }
            if (itmEnableSsl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmEnableSsl);
                itmEnableSsl = null;
            }
            if (cEnableSsl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cEnableSsl);
                cEnableSsl = null;
            }
            if (itmDummy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDummy);
                itmDummy = null;
            }
            if (eDummy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eDummy);
                eDummy = null;
            }
        }

        /// <summary>
        /// Logs Message wrapped around ex, then shows Message followed by the message of ex and of
        /// each inner exception, each ending with "; ". Example: Message "Error populating form"
        /// and ex "A" with inner "B" gives "Error populating form: A; B; ". With ex null, only
        /// Message is shown, with no colon.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            // The new exception carries ex as its inner exception, so the log keeps ex's own stack
            // trace under the wrapper.
            log.Error(new Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);

            if (ex != null)
                sb.Append(": ");

            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar and to a modal one-button box, so the user has
            // to dismiss it before going on.
            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }
        #endregion Helpers

        #region Handle Events before and After

        /// <summary>
        /// Runs before the client acts on an item event. Each handler's return value becomes
        /// BubbleEvent, and false would stop the client's own processing. Presses on the listed
        /// items go to their own handlers; every other press and every other event type go to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which sets true. If an exception escapes, BubbleEvent
        /// keeps the value it came in with.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {

                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_PASSWDRST:
                                {
                                    BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            case BUTTON_OK:
                                {
                                    BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            case BUTTON_CANCEL:
                                {
                                    BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            case CHECKBOX_ENBLRPTEDT:
                                {
                                    BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            case CHECKBOX_DISPLASTV:
                                {
                                    BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            case CHECKBOX_ENABLESSL:
                                {
                                    BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE(pVal);
                                    break;
                                }
                            // Folder tabs and any other item without a case above land here.
                            default:
                                {
                                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                    break;
                                }
                        }
                        break;

                    default:
                        {
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Runs after the client has handled the event. Presses are routed as in the
        /// before-handler. A form-close event runs OnFormClose and then Release, and all other
        /// events go to HANDLE_EXPLICIT_ITEM_EVENT_AFTER. Errors are reported through
        /// HandleException rather than thrown back to the client.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        {
                            switch (pVal.ItemUID)
                            {
                                case CHECKBOX_PASSWDRST:
                                    {
                                        BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_OK:
                                    {
                                        BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case BUTTON_CANCEL:
                                    {
                                        BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case CHECKBOX_ENBLRPTEDT:
                                    {
                                        BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case CHECKBOX_DISPLASTV:
                                    {
                                        BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                case CHECKBOX_ENABLESSL:
                                    {
                                        BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER(pVal);
                                        break;
                                    }
                                // Folder tab presses reach SetPaneLevel through this branch, since
                                // General, ReportView and EmailSetup have no case of their own.
                                default:
                                    {
                                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                        break;
                                    }
                            }
                            break;
                        }
                    // OnFormClose runs before Release so it can still use the control fields;
                    // after Release they are all null.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        {
                            OnFormClose();

                            Release();
                            BubbleEvent = true;

                            break;
                        }
                    default:
                        {
                            HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
        }
        #endregion Handle Events before and After

        #region Events Functions
        #region LoadScreen

        /// <summary>
        /// Both table names are computed on each access through UDTComplianceHelper.GetUDTPrefix
        /// and are not cached. The config name is used as a UserTables key, and the roles name,
        /// prefixed with "@", as a SQL table name.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_PORTAL_CONFIG"); }
        }

        private string UDT_PORTAL_USER_ROLES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("ZEDS_USERROLES"); }
        }

        /// <summary>
        /// Reads the config row and fills both role combo boxes from the roles table. It then
        /// copies the deserialized settings into the controls, or sets defaults when the row or its
        /// field is empty. Any failure goes to HandleException, so the form stays open with
        /// whatever was filled before the error. The recordset and table wrappers are released in
        /// finally on both paths.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_VPSetup controls.");
            SAPbobsCOM.Recordset rs = null;
            SAPbobsCOM.UserTable ut = null;

            try
            {
                // UserTables.Item takes the table name without the "@" that the SQL query below
                // needs.
                ut = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                string config = string.Empty;

                // With no row, config stays empty and the default branch below is taken.
                if (ut.GetByKey("ZVPCFG1"))
                    config = ut.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();


                // Each combo box first gets an empty entry, which gives a blank choice ahead of
                // the roles.
                cLmtRptCb.ValidValues.Add(String.Empty, String.Empty);

                cRptVwAdm.ValidValues.Add(String.Empty, String.Empty);

                StringBuilder sb = new StringBuilder();

                // Builds SELECT "Code", "Name" FROM "@<roles table>" WHERE "U_ApplicationID" =
                // 'ZB1VP'. Identifiers are double-quoted so their exact case is kept.
                sb.Append("SELECT \"Code\", \"Name\" FROM \"@");
                sb.Append(UDT_PORTAL_USER_ROLES);
                sb.Append("\" WHERE \"");
                sb.Append(UDF_APPLICATIONID);
                sb.Append("\" = '");
                sb.Append("ZB1VP");
                sb.Append("'");

                rs = GetNewRecordSet();
                rs.DoQuery(sb.ToString());

                // Each row adds the same code and name to both combo boxes, so their lists always
                // hold the same roles in the same order. A query that returns no rows leaves only
                // the blank entry.
                rs.MoveFirst();
                while (!rs.EoF)
                {
                    string code = rs.Fields.Item("Code").Value.ToString();
                    string description = rs.Fields.Item("Name").Value.ToString();

                    cLmtRptCb.ValidValues.Add(code, description);

                    cRptVwAdm.ValidValues.Add(code, description);

                    rs.MoveNext();
                }

                // Stored settings: the four booleans become "Y" or "N" in data sources, and the
                // text settings go straight into the edit boxes.
                if (!String.IsNullOrEmpty(config))
                {
                    // If Deserialize throws, the catch reports it. The role lists stay filled, and
                    // the controls set after this point keep their initial values.
                    VendorPortalConfig portalConfiguration = VendorPortalConfig.Deserialize(config);
                    // Pairs used both here and in SaveSettings: SMTP_EnableSSL with EnbSslDS,
                    // DisplayLastViewed with LstViewDS, ForgotPassword with ResetPWDS, and
                    // AllowLayoutEdit with RptViewDS.
                    uEnbSslDS.Value = portalConfiguration.SMTP_EnableSSL ? "Y" : "N";
                    uLstViewDS.Value = portalConfiguration.DisplayLastViewed ? "Y" : "N";
                    uResetPWDS.Value = portalConfiguration.ForgotPassword ? "Y" : "N";
                    uRptViewDS.Value = portalConfiguration.AllowLayoutEdit ? "Y" : "N";
                    eWebAddress.Value = portalConfiguration.WebPortalAddress;

                    // Roles are stored by name (SaveSettings keeps the description), so they are
                    // selected by description. A role renamed since the save will not be found.
                    cLmtRptCb.Select(portalConfiguration.LayoutEditRole, SAPbouiCOM.BoSearchKey.psk_ByDescription);
                    // Makes the combo box show the role name instead of its code.
                    itmLmtRptCb.DisplayDesc = true;

                    cRptVwAdm.Select(portalConfiguration.ViewAdminRole, SAPbouiCOM.BoSearchKey.psk_ByDescription);
                    itmRptVwAdm.DisplayDesc = true;
                    // Called after RptViewDS is set, so the combo boxes follow the stored
                    // AllowLayoutEdit value. The no-config branch below does not call it.
                    SetReportViewSettingsActive();

                    eDftFrom.Value = portalConfiguration.DefaultFromEmail;
                    eSmtp.Value = portalConfiguration.SMTP;
                    eUserName.Value = portalConfiguration.SMTP_User;
                    ePassword.Value = portalConfiguration.SMTP_Password;
                    eDomain.Value = portalConfiguration.SMTP_Domain;
                    ePort.Value = portalConfiguration.SMTP_Port;
                }
                else
                {
                    // With no stored config, only these four data sources get values; every other
                    // control keeps its initial value.
                    uCustAddDS.Value = "Y";
                    uDiscountDS.Value = "Y";
                    uEnOrPad.Value = "Y";
                    uEnQuote.Value = "N";
                }


                // Grouping ReportView and EmailSetup with General makes the three tabs one set in
                // which only one is selected at a time. Selecting General makes it the open tab.
                fEmailSetup.GroupWith(FOLDER_GENERAL);
                fReportView.GroupWith(FOLDER_GENERAL);
                fGeneral.Select();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Runs on success and failure alike, releasing whichever wrappers were obtained.
                if (rs != null)

                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    rs = null;
                }
                if (ut != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ut);
                    ut = null;
                }
            }
        }

        /// <summary>
        /// Enables both role combo boxes when RptViewDS is "Y" and disables them otherwise, so "N"
        /// or an empty value disables both. The form is unfrozen in finally even if setting Enabled
        /// throws. Errors go to dorneNoMenuOption.HandleException, not to this class's
        /// HandleException.
        /// </summary>
        private void SetReportViewSettingsActive()
        {
            log.Debug("SetReportViewSettingsActive");
            try
            {
                // Freezing stops the form repainting between the two Enabled changes.
                SboForm.Freeze(true);

                itmLmtRptCb.Enabled = (uRptViewDS.Value == "Y");
                itmRptVwAdm.Enabled = (uRptViewDS.Value == "Y");
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Maps a folder UID to pane level 1, 2 or 3. Any other UID, such as a combo box press
        /// routed here by HANDLE_EXPLICIT_ITEM_EVENT_AFTER, leaves the pane level unchanged but
        /// still freezes and unfreezes the form.
        /// </summary>
        private void SetPaneLevel(string ItemUID)
        {
            log.Debug("SetPaneLevel");
            try
            {
                SboForm.Freeze(true);
                switch (ItemUID)
                {
                    case FOLDER_GENERAL:
                        SboForm.PaneLevel = 1;
                        break;
                    case FOLDER_REPORTVIEW:
                        SboForm.PaneLevel = 2;
                        break;
                    case FOLDER_EMAILSETUP:
                        SboForm.PaneLevel = 3;
                        break;
                }
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Error changing folders", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Starts from the stored config, or from a new VendorPortalConfig when there is no row or
        /// its field is empty, so properties not assigned below keep whatever Deserialize returned.
        /// It overwrites the edited settings, updates or adds the row, then asks the portal to
        /// reload. The table lookup sits outside the try, so a failure there is not caught here and
        /// goes to the catch in HANDLE_ITEM_EVENT_AFTER.
        /// </summary>
        private void SaveSettings()
        {
            log.Debug("SaveSettings");
            SAPbobsCOM.UserTable ut = null;

            ut = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);

            try
            {
                VendorPortalConfig config = new VendorPortalConfig();

                if (ut.GetByKey("ZVPCFG1"))
                {
                    string configSerialized = ut.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
                    if (!String.IsNullOrEmpty(configSerialized))
                    {
                        config = VendorPortalConfig.Deserialize(configSerialized);
                    }
                }

                config.ForgotPassword = uResetPWDS.Value == "Y";
                // The address saved here is the one ReloadPortalOnlineConfig calls below. A
                // mistyped address makes the reload fail after the row has been written.
                config.WebPortalAddress = eWebAddress.Value;

                config.AllowLayoutEdit = uRptViewDS.Value == "Y";
                // Roles are written only when layout editing is on; with it off, the role names
                // from the loaded config are kept. A combo box with nothing selected saves an
                // empty string.
                if (config.AllowLayoutEdit)
                {
                    config.LayoutEditRole = cLmtRptCb.Selected == null ? String.Empty : cLmtRptCb.Selected.Description;
                    config.ViewAdminRole = cRptVwAdm.Selected == null ? String.Empty : cRptVwAdm.Selected.Description;
                }

                config.DisplayLastViewed = uLstViewDS.Value == "Y";

                // Text settings, the port included, are copied exactly as the edit boxes hold
                // them, without checks.
                config.DefaultFromEmail = eDftFrom.Value;
                config.SMTP = eSmtp.Value;
                config.SMTP_User = eUserName.Value;
                config.SMTP_Password = ePassword.Value;
                config.SMTP_Domain = eDomain.Value;
                config.SMTP_Port = ePort.Value;
                config.SMTP_EnableSSL = uEnbSslDS.Value == "Y";

                // GetByKey runs again to choose between update and add. On success it also loads
                // the row into ut, which Update then writes back.
                int result = 0;
                if (ut.GetByKey("ZVPCFG1"))
                {
                    ut.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = VendorPortalConfig.Serialize(config);
                    result = ut.Update();
                }
                else
                {
                    // Code and Name are both set to the fixed key so that later GetByKey calls in
                    // this class find this row.
                    ut.Code = "ZVPCFG1";
                    ut.Name = "ZVPCFG1";
                    ut.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = VendorPortalConfig.Serialize(config);
                    result = ut.Add();
                }

                // Update and Add return 0 on success. For any other code, the company's last error
                // text is thrown. That skips the portal reload and ends in the catch below with
                // the form left open.
                if (result != 0)
                {
                    string errorMessage = string.Empty;
                    SBO_Company.GetLastError(out result, out errorMessage);
                    throw new Exception(errorMessage);
                }

                // Reached only after the row has been written. MessageBox returns the 1-based
                // index of the pressed button, so 1 (Yes) closes the form and 2 (No) keeps it
                // open.
                if (ReloadPortalOnlineConfig(config.WebPortalAddress))
                {
                    dorneNoMenuOption.ShowMessage("Site configuration successfully refreshed.");
                    CloseForm();
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Unable to reset site configuration. Please check the Query Portal web address setting.");
                    sb.Append(Environment.NewLine);
                    sb.Append("Save configuration anyway? ");
                    result = SBO_Application.MessageBox(sb.ToString(), 2, "Yes", "No");
                    if (result == 1)
                        CloseForm();
                }
            }
            catch (Exception ex)
            {
                // Failed writes and any other errors end here; the form is not closed.
                dorneNoMenuOption.HandleException("Unable to save settings.", ex);
            }
            finally
            {
                if (ut != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ut);
                    ut = null;
                }
            }

        }

        /// <summary>
        /// Sends a request to URL + RESET_HANDLER_ADDRESS using HttpWebRequest's default GET.
        /// Returns true only for status 200 whose status text is "OK" in any letter case. Any
        /// exception is logged and turns into false: the WebException GetResponse throws for error
        /// status codes, a malformed or empty address, or a network failure.
        /// </summary>
        private bool ReloadPortalOnlineConfig(string URL)
        {
            log.Debug("ReloadPortalOnlineConfig");
            try
            {
                // The cast holds for http and https addresses. Another scheme creates a different
                // request type, and the cast throws into the catch.
                System.Net.HttpWebRequest wr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL + RESET_HANDLER_ADDRESS);
                System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)wr.GetResponse();
                resp.Close();
                // Example: 200 with status text "ok" passes after ToUpper, while 200 with any
                // other text returns false.
                if (resp.StatusCode == System.Net.HttpStatusCode.OK && resp.StatusDescription.ToUpper() == "OK")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Only logged, not shown; SaveSettings turns false into its own Yes/No prompt.
                log.Error(ex);
                return false;
            }
        }

        #endregion LoadScreen

        /// <summary>
        /// Default for before-events that have no handler of their own: the event always goes on.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Default for after-events. Any press without its own handler is passed to SetPaneLevel,
        /// which acts only on folder UIDs. A click on Dummy reapplies the combo boxes' enabled
        /// state.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                    SetPaneLevel(pVal.ItemUID);
                    break;
                case SAPbouiCOM.BoEventTypes.et_CLICK:
                    // Also reached when CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE calls
                    // itmDummy.Click(), so the enabled state is reapplied once focus is on Dummy.
                    if (pVal.ItemUID == EDITTEXT_DUMMY)
                        SetReportViewSettingsActive();
                    break;
            }
            BubbleEvent = true;
        }

        #region User Form Item Events

        /// <summary>
        /// Only logs; returning true lets the press go on. The other handlers below that only log
        /// and return true behave the same way.
        /// </summary>
        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Saving happens after the press. SaveSettings reports its own errors and decides whether
        /// the form closes, so this always returns true.
        /// </summary>
        public bool BUTTON_OK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");

            SaveSettings();

            return true;
        }

        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// Closes the form without saving, so nothing edited since it opened is written.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }

        /// <summary>
        /// Moves focus to Dummy before the checkbox changes, so neither role combo box is the
        /// active item when its Enabled state is set.
        /// </summary>
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE");
            itmDummy.Click();
            return true;
        }

        /// <summary>
        /// Reapplies the enabled state unless a role combo box is still the active item; in that
        /// case nothing changes here. ActiveItem is compared as a UID string.
        /// </summary>
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER");
            if (SboForm.ActiveItem != COMBOBOX_LMTRPTCB && SboForm.ActiveItem != COMBOBOX_RPTVWADM)
                SetReportViewSettingsActive();
            return true;
        }

        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER");
            return true;
        }

        #endregion User Form Item Events



        /// <summary>
        /// Called from the form-close after-event just before Release, while every control field is
        /// still set; it only logs.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }
        #endregion Events Functions
    }
}
