/*
 * Runs a SAP Business One settings form for a web portal add-on, storing its whole configuration
 * as one serialized QueryPortalConfig in a user table row keyed "ZVPCFG1". InitializeObject binds
 * the form, registers it with the add-on and calls LoadScreen, which caches every item and user
 * data source and then fills them from that row, or from defaults when the row is missing or
 * empty. Item events arrive through HANDLE_ITEM_EVENT_BEFORE and HANDLE_ITEM_EVENT_AFTER and are
 * routed by event type and item UID to per-control handlers. Most handlers only log; the checkbox
 * handlers enable or clear dependent fields, and the OK handler saves. Saving merges the form
 * values into the stored config, writes the row back, then asks the portal over HTTP to reload its
 * configuration. The cached COM references live from LoadScreen until the form-close event, when
 * Release frees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using log4net;

using B1 = SAPbouiCOM;
using SAP = SAPbobsCOM;
using System.Net;
using welnoTra.BLL.Objects;
using melreTro;
using melriNex.Helpers;

namespace melriNex.Forms
{
    /// <summary>
    /// Builds on v33ParentSboForm and takes SboForm, SBO_Application, SBO_Company, FormXMLFile,
    /// GetNewRecordSet and CloseForm from it. Every field below is filled by LoadScreen, so no
    /// handler may run before InitializeObject has finished.
    /// </summary>
    public class welnoTra_VPSetup : v33ParentSboForm
    {
        /// <summary>
        /// Passed to the base form as FormXMLFile before base initialization. Any rename has to
        /// match the layout the base form resolves from this name.
        /// </summary>
        public const string FORM_ID = "ZEDS_QPSetup";

        // static Data Source mappings
        private const string USERDATASOURCE_FOLDERDS = "FolderDS";
        /// <summary>
        /// Each user data source name must match one declared in the form layout. LoadScreen looks
        /// them up by these exact strings, and a missing name throws out of InitializeObject.
        /// </summary>
        private const string USERDATASOURCE_RESETPWDS = "ResetPWDS";
        /// <summary>
        /// The checkbox-backed data sources hold "Y" or "N". PopulateControls writes those two
        /// letters from config booleans, and SaveSettings turns them back into booleans by
        /// comparing with "Y", so any other value saves as false.
        /// </summary>
        private const string USERDATASOURCE_RPTVIEWDS = "RptViewDS";
        private const string USERDATASOURCE_LSTVIEWDS = "LstViewDS";
        private const string USERDATASOURCE_ENBSSLDS = "EnbSslDS";
        private const string USERDATASOURCE_CUSTADDDS = "CustAddDS";
        private const string USERDATASOURCE_DISCOUNTDS = "DiscountDS";
        private const string USERDATASOURCE_NOTESLDS = "noteSlDS";
        private const string USERDATASOURCE_NOTEINDS = "noteInDS";
        /// <summary>
        /// EnOrPad and EnQuote map to AllowOrderPad and AllowQuotePad. When no stored config exists
        /// they default to "Y" and "N".
        /// </summary>
        private const string USERDATASOURCE_ENORPAD = "EnOrPad";
        private const string USERDATASOURCE_ENQUOTE = "EnQuote";

        //static Folder mappings
        private const string FOLDER_GENERAL = "General";
        /// <summary>
        /// Folder UIDs double as keys in SetPaneLevel: General gives pane 1, ReportView pane 2,
        /// EmailSetup pane 3 and OpadSetup (declared further down) pane 4.
        /// </summary>
        private const string FOLDER_REPORTVIEW = "ReportView";
        private const string FOLDER_EMAILSETUP = "EmailSetup";

        //static control name mapping
        private const string CHECKBOX_PASSWDRST = "PasswdRst";
        /// <summary>
        /// The web address typed here is saved as WebPortalAddress and becomes the base of the
        /// reload request sent after saving.
        /// </summary>
        private const string EDITTEXT_WEBADDRESS = "WebAddress";
        private const string STATICTEXT_WEBADDRLBL = "WebAddrLbl";
        /// <summary>
        /// The OK and Cancel buttons use the numeric UIDs "1" and "2". Their pressed-after events
        /// go to SaveSettings and CloseForm.
        /// </summary>
        private const string BUTTON_OK = "1";
        private const string BUTTON_CANCEL = "2";
        private const string STATICTEXT_WEBDESCLBL = "WebDescLbl";
        private const string STATICTEXT_REPRTLBL = "ReprtLbl";
        /// <summary>
        /// Pressing this checkbox drives whether the two role combos LmtRptCb and RptVwAdm are
        /// enabled, through uRptViewDS.
        /// </summary>
        private const string CHECKBOX_ENBLRPTEDT = "EnblRptEdt";
        private const string STATICTEXT_LMTRPTLBL = "LmtRptLbl";
        /// <summary>
        /// Both role combos get the same list from the roles query, and they store and reselect
        /// roles by description (Name), not by Code.
        /// </summary>
        private const string COMBOBOX_LMTRPTCB = "LmtRptCb";
        private const string STATICTEXT_LMTTRPDES = "LmtTrpDes";
        private const string STATICTEXT_RPTVWADLBL = "RptVwAdLbl";
        private const string COMBOBOX_RPTVWADM = "RptVwAdm";
        private const string STATICTEXT_RPTVWADMDE = "RptVwAdmDe";
        private const string CHECKBOX_DISPLASTV = "DispLastV";
        private const string STATICTEXT_DISLSTVDES = "DisLstVDes";
        private const string STATICTEXT_DFTFROMLBL = "DftFromLbl";
        private const string EDITTEXT_DFTFROM = "DftFrom";
        private const string STATICTEXT_SMTPLBL = "SmtpLbl";
        private const string EDITTEXT_SMTP = "Smtp";
        private const string STATICTEXT_ADVLBL = "AdvLbl";
        private const string STATICTEXT_USRNAMELBL = "UsrNameLbl";
        private const string EDITTEXT_USERNAME = "UserName";
        private const string STATICTEXT_PASSWD = "Passwd";
        /// <summary>
        /// The SMTP password is read from and written to the config as plain form text, like the
        /// other email fields.
        /// </summary>
        private const string EDITTEXT_PASSWORD = "Password";
        private const string STATICTEXT_DOMAINLBL = "DomainLbl";
        private const string EDITTEXT_DOMAIN = "Domain";
        private const string STATICTEXT_PORTLBL = "PortLbl";
        /// <summary>
        /// The port stays a string end to end. It is copied into SMTP_Port without any numeric
        /// check.
        /// </summary>
        private const string EDITTEXT_PORT = "Port";
        private const string CHECKBOX_ENABLESSL = "EnableSsl";
        /// <summary>
        /// The hidden helper edit text takes focus and synthetic clicks. Clicking it triggers
        /// SetReportViewSettingsActive, and SetOrderDropDownState moves focus to it before changing
        /// the order type combo.
        /// </summary>
        private const string EDITTEXT_DUMMY = "Dummy";
        private const string FOLDER_OPADSETUP = "OpadSetup";
        /// <summary>
        /// The inside-sales email field is cleared and disabled whenever chkInside is unchecked.
        /// </summary>
        private const string EDITTEXT_INSIDESALE = "insideSale";
        private const string STATICTEXT_LBLINSIDE = "lblInside";
        private const string CHECKBOX_CHKCUSTOM = "chkCustom";
        /// <summary>
        /// The order type combo is filled in PopulateControls with two fixed values, UN_ORDR and
        /// ORDR. The value, not the description, is stored as OrderPadOrderType.
        /// </summary>
        private const string COMBOBOX_ORDERTYPE = "orderType";
        private const string STATICTEXT_LBLORDERTY = "lblOrderTy";
        private const string STATICTEXT_42 = "42";
        private const string CHECKBOX_CHKSALEEM = "chkSaleEm";
        private const string CHECKBOX_CHKINSIDE = "chkInside";
        private const string CHECKBOX_CHDISCOUNT = "chDiscount";
        /// <summary>
        /// The order and line discount fields are checked on validate to be blank or within 0 to
        /// 100. Unchecking chDiscount forces both to "0".
        /// </summary>
        private const string EDITTEXT_ORDERDIS = "orderDis";
        private const string STATICTEXT_LBLMAXDIS = "lblMaxDis";
        private const string EDITTEXT_LINEDIS = "lineDis";
        private const string STATICTEXT_LBLLINEDIS = "lblLineDis";
        /// <summary>
        /// chkEnable is the only checkbox whose handlers enable or disable the order type combo.
        /// chkEnableQ's handlers only log.
        /// </summary>
        private const string CHECKBOX_CHKENABLE = "chkEnable";
        private const string CHECKBOX_CHKENABLEQ = "chkEnableQ";

        /// <summary>
        /// Each control is kept as a pair: the generic Item, used for Enabled, Visible,
        /// DisplayDesc, UniqueID and Click, and its Specific cast, used for values and selection.
        /// Release frees both members of every pair.
        /// </summary>
        private B1.Item itmFolderDS;
        private B1.UserDataSource uFolderDS;
        private B1.Item itmResetPWDS;
        private B1.UserDataSource uResetPWDS;
        private B1.Item itmRptViewDS;
        private B1.UserDataSource uRptViewDS;
        private B1.Item itmLstViewDS;
        private B1.UserDataSource uLstViewDS;
        private B1.Item itmEnbSslDS;
        private B1.UserDataSource uEnbSslDS;
        private B1.Item itmCustAddDS;
        private B1.UserDataSource uCustAddDS;
        private B1.Item itmDiscountDS;
        private B1.UserDataSource uDiscountDS;
        private B1.Item itmnoteSlDS;
        private B1.UserDataSource unoteSlDS;
        private B1.Item itmnoteInDS;
        private B1.UserDataSource unoteInDS;
        private B1.Item itmEnOrPad;
        private B1.UserDataSource uEnOrPad;
        private B1.Item itmEnQuote;
        private B1.UserDataSource uEnQuote;
        private B1.Item itmGeneral;
        private B1.Folder fGeneral;
        private B1.Item itmReportView;
        private B1.Folder fReportView;
        private B1.Item itmEmailSetup;
        private B1.Folder fEmailSetup;
        private B1.Item itmPasswdRst;
        private B1.CheckBox cPasswdRst;
        private B1.Item itmWebAddress;
        private B1.EditText eWebAddress;
        private B1.Item itmWebAddrLbl;
        private B1.StaticText sWebAddrLbl;
        private B1.Item itmOk;
        private B1.Button bOk;
        private B1.Item itmCancel;
        private B1.Button bCancel;
        private B1.Item itmWebDescLbl;
        private B1.StaticText sWebDescLbl;
        private B1.Item itmReprtLbl;
        private B1.StaticText sReprtLbl;
        private B1.Item itmEnblRptEdt;
        private B1.CheckBox cEnblRptEdt;
        private B1.Item itmLmtRptLbl;
        private B1.StaticText sLmtRptLbl;
        private B1.Item itmLmtRptCb;
        private B1.ComboBox cLmtRptCb;
        private B1.Item itmLmtTrpDes;
        private B1.StaticText sLmtTrpDes;
        private B1.Item itmRptVwAdLbl;
        private B1.StaticText sRptVwAdLbl;
        private B1.Item itmRptVwAdm;
        private B1.ComboBox cRptVwAdm;
        private B1.Item itmRptVwAdmDe;
        private B1.StaticText sRptVwAdmDe;
        private B1.Item itmDispLastV;
        private B1.CheckBox cDispLastV;
        private B1.Item itmDisLstVDes;
        private B1.StaticText sDisLstVDes;
        private B1.Item itmDftFromLbl;
        private B1.StaticText sDftFromLbl;
        private B1.Item itmDftFrom;
        private B1.EditText eDftFrom;
        private B1.Item itmSmtpLbl;
        private B1.StaticText sSmtpLbl;
        private B1.Item itmSmtp;
        private B1.EditText eSmtp;
        private B1.Item itmAdvLbl;
        private B1.StaticText sAdvLbl;
        private B1.Item itmUsrNameLbl;
        private B1.StaticText sUsrNameLbl;
        private B1.Item itmUserName;
        private B1.EditText eUserName;
        private B1.Item itmPasswd;
        private B1.StaticText sPasswd;
        private B1.Item itmPassword;
        private B1.EditText ePassword;
        private B1.Item itmDomainLbl;
        private B1.StaticText sDomainLbl;
        private B1.Item itmDomain;
        private B1.EditText eDomain;
        private B1.Item itmPortLbl;
        private B1.StaticText sPortLbl;
        private B1.Item itmPort;
        private B1.EditText ePort;
        private B1.Item itmEnableSsl;
        private B1.CheckBox cEnableSsl;
        private B1.Item itmDummy;
        private B1.EditText eDummy;
        private B1.Item itmOpadSetup;
        private B1.Folder fOpadSetup;
        private B1.Item itminsideSale;
        private B1.EditText einsideSale;
        private B1.Item itmlblInside;
        private B1.StaticText slblInside;
        private B1.Item itmchkCustom;
        private B1.CheckBox cchkCustom;
        private B1.Item itmorderType;
        private B1.ComboBox corderType;
        private B1.Item itmlblOrderTy;
        private B1.StaticText slblOrderTy;
        private B1.Item itm42;
        private B1.StaticText s42;
        private B1.Item itmchkSaleEm;
        private B1.CheckBox cchkSaleEm;
        private B1.Item itmchkInside;
        private B1.CheckBox cchkInside;
        private B1.Item itmchDiscount;
        private B1.CheckBox cchDiscount;
        private B1.Item itmorderDis;
        private B1.EditText eorderDis;
        private B1.Item itmlblMaxDis;
        private B1.StaticText slblMaxDis;
        private B1.Item itmlineDis;
        private B1.EditText elineDis;
        private B1.Item itmlblLineDis;
        private B1.StaticText slblLineDis;
        private B1.Item itmchkEnable;
        private B1.CheckBox cchkEnable;
        private B1.Item itmchkEnableQ;
        private B1.CheckBox cchkEnableQ;

        /// <summary>
        /// Name of the user field that holds the serialized configuration text in the row keyed
        /// "ZVPCFG1".
        /// </summary>
        private const string UDF_ZED_CONFIG = "U_zed_Config";
        /// <summary>
        /// Column used to filter portal roles. The roles query keeps rows whose value is 'ZQP' and
        /// rows where it is NULL.
        /// </summary>
        private const string UDF_APPLICATIONID = "U_ApplicationID";
        /// <summary>
        /// Appended directly to WebPortalAddress, so an address that already ends in a slash
        /// produces a double slash before ResetConfig.ashx.
        /// </summary>
        private const string RESET_HANDLER_ADDRESS = "/ResetConfig.ashx";

        /// <summary>
        /// One logger for the class, named after the declaring type obtained through reflection. It
        /// is shared by all instances.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region ZED
        /// <summary>
        /// The constructor does nothing, so the object stays unbound until InitializeObject is
        /// called.
        /// </summary>
        public welnoTra_VPSetup()
        {
        }

        /// <summary>
        /// Must be called exactly once, right after construction. It sets the layout name, runs
        /// base initialization for FormUID, registers the instance in ParentAddOn.SBOForms, and
        /// only then loads controls, because LoadScreen needs SboForm from the base step.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_QPSetup Form.");

            //call base forms initialize
            FormXMLFile = FORM_ID;
            // Must follow the FormXMLFile assignment, since the base initialization receives the
            // layout name through that property.
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_System, FormUID);

            //Add Form to AddOn's SboForm collection
            string Namespace = this.GetType().Namespace;
            // Cuts the 6-character ".Forms" suffix, so "melriNex.Forms" becomes "melriNex". The
            // add-on key is then "<form UID>;melriNex". If the namespace does not contain ".Forms",
            // IndexOf returns -1 and Remove throws.
            Namespace = Namespace.Remove(Namespace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + Namespace, this);

            //Load form screen controls
            LoadScreen();
        }

        /// <summary>
        /// Binds every cached field by UID and has no try block, so a missing or differently typed
        /// item makes InitializeObject throw. PopulateControls is called last because it reads and
        /// writes through these references.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_QPSetup screen items.");

            //get references to datasources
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

            //get references to controls
            itmGeneral = SboForm.Items.Item(FOLDER_GENERAL);
            // Specific is cast to the expected control type. If the layout declares a different
            // item type under this UID, the cast throws InvalidCastException.
            fGeneral = (B1.Folder)itmGeneral.Specific;

            itmReportView = SboForm.Items.Item(FOLDER_REPORTVIEW);
            fReportView = (B1.Folder)itmReportView.Specific;

            itmEmailSetup = SboForm.Items.Item(FOLDER_EMAILSETUP);
            fEmailSetup = (B1.Folder)itmEmailSetup.Specific;

            itmPasswdRst = SboForm.Items.Item(CHECKBOX_PASSWDRST);
            cPasswdRst = (B1.CheckBox)itmPasswdRst.Specific;

            itmWebAddress = SboForm.Items.Item(EDITTEXT_WEBADDRESS);
            eWebAddress = (B1.EditText)itmWebAddress.Specific;

            itmWebAddrLbl = SboForm.Items.Item(STATICTEXT_WEBADDRLBL);
            sWebAddrLbl = (B1.StaticText)itmWebAddrLbl.Specific;

            // Binds the OK button, which has item UID "1".
            itmOk = SboForm.Items.Item(BUTTON_OK);
            bOk = (B1.Button)itmOk.Specific;

            itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
            bCancel = (B1.Button)itmCancel.Specific;

            itmWebDescLbl = SboForm.Items.Item(STATICTEXT_WEBDESCLBL);
            sWebDescLbl = (B1.StaticText)itmWebDescLbl.Specific;

            itmReprtLbl = SboForm.Items.Item(STATICTEXT_REPRTLBL);
            sReprtLbl = (B1.StaticText)itmReprtLbl.Specific;

            itmEnblRptEdt = SboForm.Items.Item(CHECKBOX_ENBLRPTEDT);
            cEnblRptEdt = (B1.CheckBox)itmEnblRptEdt.Specific;

            itmLmtRptLbl = SboForm.Items.Item(STATICTEXT_LMTRPTLBL);
            sLmtRptLbl = (B1.StaticText)itmLmtRptLbl.Specific;

            itmLmtRptCb = SboForm.Items.Item(COMBOBOX_LMTRPTCB);
            cLmtRptCb = (B1.ComboBox)itmLmtRptCb.Specific;

            itmLmtTrpDes = SboForm.Items.Item(STATICTEXT_LMTTRPDES);
            sLmtTrpDes = (B1.StaticText)itmLmtTrpDes.Specific;

            itmRptVwAdLbl = SboForm.Items.Item(STATICTEXT_RPTVWADLBL);
            sRptVwAdLbl = (B1.StaticText)itmRptVwAdLbl.Specific;

            itmRptVwAdm = SboForm.Items.Item(COMBOBOX_RPTVWADM);
            cRptVwAdm = (B1.ComboBox)itmRptVwAdm.Specific;

            itmRptVwAdmDe = SboForm.Items.Item(STATICTEXT_RPTVWADMDE);
            sRptVwAdmDe = (B1.StaticText)itmRptVwAdmDe.Specific;

            itmDispLastV = SboForm.Items.Item(CHECKBOX_DISPLASTV);
            cDispLastV = (B1.CheckBox)itmDispLastV.Specific;

            itmDisLstVDes = SboForm.Items.Item(STATICTEXT_DISLSTVDES);
            sDisLstVDes = (B1.StaticText)itmDisLstVDes.Specific;

            itmDftFromLbl = SboForm.Items.Item(STATICTEXT_DFTFROMLBL);
            sDftFromLbl = (B1.StaticText)itmDftFromLbl.Specific;

            itmDftFrom = SboForm.Items.Item(EDITTEXT_DFTFROM);
            eDftFrom = (B1.EditText)itmDftFrom.Specific;

            itmSmtpLbl = SboForm.Items.Item(STATICTEXT_SMTPLBL);
            sSmtpLbl = (B1.StaticText)itmSmtpLbl.Specific;

            itmSmtp = SboForm.Items.Item(EDITTEXT_SMTP);
            eSmtp = (B1.EditText)itmSmtp.Specific;

            itmAdvLbl = SboForm.Items.Item(STATICTEXT_ADVLBL);
            sAdvLbl = (B1.StaticText)itmAdvLbl.Specific;

            itmUsrNameLbl = SboForm.Items.Item(STATICTEXT_USRNAMELBL);
            sUsrNameLbl = (B1.StaticText)itmUsrNameLbl.Specific;

            itmUserName = SboForm.Items.Item(EDITTEXT_USERNAME);
            eUserName = (B1.EditText)itmUserName.Specific;

            itmPasswd = SboForm.Items.Item(STATICTEXT_PASSWD);
            sPasswd = (B1.StaticText)itmPasswd.Specific;

            itmPassword = SboForm.Items.Item(EDITTEXT_PASSWORD);
            ePassword = (B1.EditText)itmPassword.Specific;

            itmDomainLbl = SboForm.Items.Item(STATICTEXT_DOMAINLBL);
            sDomainLbl = (B1.StaticText)itmDomainLbl.Specific;

            itmDomain = SboForm.Items.Item(EDITTEXT_DOMAIN);
            eDomain = (B1.EditText)itmDomain.Specific;

            itmPortLbl = SboForm.Items.Item(STATICTEXT_PORTLBL);
            sPortLbl = (B1.StaticText)itmPortLbl.Specific;

            itmPort = SboForm.Items.Item(EDITTEXT_PORT);
            ePort = (B1.EditText)itmPort.Specific;

            itmEnableSsl = SboForm.Items.Item(CHECKBOX_ENABLESSL);
            cEnableSsl = (B1.CheckBox)itmEnableSsl.Specific;

            // The helper edit text is bound like any other control. PopulateControls then makes it
            // visible because other handlers set focus to it and click it.
            itmDummy = SboForm.Items.Item(EDITTEXT_DUMMY);
            eDummy = (B1.EditText)itmDummy.Specific;

            // The fourth folder is bound here, after the email controls. SetPaneLevel maps it to
            // pane 4.
            itmOpadSetup = SboForm.Items.Item(FOLDER_OPADSETUP);
            fOpadSetup = (B1.Folder)itmOpadSetup.Specific;

            itminsideSale = SboForm.Items.Item(EDITTEXT_INSIDESALE);
            einsideSale = (B1.EditText)itminsideSale.Specific;

            itmlblInside = SboForm.Items.Item(STATICTEXT_LBLINSIDE);
            slblInside = (B1.StaticText)itmlblInside.Specific;

            itmchkCustom = SboForm.Items.Item(CHECKBOX_CHKCUSTOM);
            cchkCustom = (B1.CheckBox)itmchkCustom.Specific;

            // Bound as a ComboBox. PopulateControls adds its two valid values before any Select
            // call uses them.
            itmorderType = SboForm.Items.Item(COMBOBOX_ORDERTYPE);
            corderType = (B1.ComboBox)itmorderType.Specific;

            itmlblOrderTy = SboForm.Items.Item(STATICTEXT_LBLORDERTY);
            slblOrderTy = (B1.StaticText)itmlblOrderTy.Specific;

            itm42 = SboForm.Items.Item(STATICTEXT_42);
            s42 = (B1.StaticText)itm42.Specific;

            itmchkSaleEm = SboForm.Items.Item(CHECKBOX_CHKSALEEM);
            cchkSaleEm = (B1.CheckBox)itmchkSaleEm.Specific;

            itmchkInside = SboForm.Items.Item(CHECKBOX_CHKINSIDE);
            cchkInside = (B1.CheckBox)itmchkInside.Specific;

            itmchDiscount = SboForm.Items.Item(CHECKBOX_CHDISCOUNT);
            cchDiscount = (B1.CheckBox)itmchDiscount.Specific;

            itmorderDis = SboForm.Items.Item(EDITTEXT_ORDERDIS);
            eorderDis = (B1.EditText)itmorderDis.Specific;

            itmlblMaxDis = SboForm.Items.Item(STATICTEXT_LBLMAXDIS);
            slblMaxDis = (B1.StaticText)itmlblMaxDis.Specific;

            itmlineDis = SboForm.Items.Item(EDITTEXT_LINEDIS);
            elineDis = (B1.EditText)itmlineDis.Specific;

            itmlblLineDis = SboForm.Items.Item(STATICTEXT_LBLLINEDIS);
            slblLineDis = (B1.StaticText)itmlblLineDis.Specific;

            // chkEnable and chkEnableQ are the last two bindings. PopulateControls runs after
            // this, so every field it touches is already set.
            itmchkEnable = SboForm.Items.Item(CHECKBOX_CHKENABLE);
            cchkEnable = (B1.CheckBox)itmchkEnable.Specific;

            itmchkEnableQ = SboForm.Items.Item(CHECKBOX_CHKENABLEQ);
            cchkEnableQ = (B1.CheckBox)itmchkEnableQ.Specific;


            // populate controls
            PopulateControls();
        }

        /// <summary>
        /// Frees every cached COM wrapper with Marshal.ReleaseComObject and nulls the field. Each
        /// block checks for null first, so a field that was never set is skipped and a repeated
        /// call does nothing. It runs only from the form-close branch of HANDLE_ITEM_EVENT_AFTER,
        /// after OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release welnoTra_QPSetup screen items.");

            if (itmFolderDS != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmFolderDS);
                itmFolderDS = null;
            }

            // User data sources come from SboForm.DataSources.UserDataSources in LoadScreen and
            // are released here alongside the item wrappers.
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

            // Releases the folder tabs. PopulateControls used them for GroupWith and the initial
            // Select.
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

            // Releases the OK and Cancel wrappers. By the time this runs, any save started by OK
            // has already finished inside its own handler.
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

            // Releases the helper edit text. Once it is gone, SetOrderDropDownState and the
            // checkbox before-handlers that click it can no longer run on this instance.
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

            if (itmOpadSetup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOpadSetup);
                itmOpadSetup = null;
            }

            if (fOpadSetup != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fOpadSetup);
                fOpadSetup = null;
            }

            if (itminsideSale != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itminsideSale);
                itminsideSale = null;
            }

            if (einsideSale != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(einsideSale);
                einsideSale = null;
            }

            if (itmlblInside != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblInside);
                itmlblInside = null;
            }

            if (slblInside != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblInside);
                slblInside = null;
            }

            if (itmchkCustom != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkCustom);
                itmchkCustom = null;
            }

            if (cchkCustom != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkCustom);
                cchkCustom = null;
            }

            if (itmorderType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmorderType);
                itmorderType = null;
            }

            if (corderType != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(corderType);
                corderType = null;
            }

            if (itmlblOrderTy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblOrderTy);
                itmlblOrderTy = null;
            }

            if (slblOrderTy != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblOrderTy);
                slblOrderTy = null;
            }

            if (itm42 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itm42);
                itm42 = null;
            }

            if (s42 != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(s42);
                s42 = null;
            }

            if (itmchkSaleEm != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkSaleEm);
                itmchkSaleEm = null;
            }

            if (cchkSaleEm != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkSaleEm);
                cchkSaleEm = null;
            }

            if (itmchkInside != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkInside);
                itmchkInside = null;
            }

            if (cchkInside != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkInside);
                cchkInside = null;
            }

            if (itmchDiscount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchDiscount);
                itmchDiscount = null;
            }

            if (cchDiscount != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchDiscount);
                cchDiscount = null;
            }

            if (itmorderDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmorderDis);
                itmorderDis = null;
            }

            if (eorderDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eorderDis);
                eorderDis = null;
            }

            if (itmlblMaxDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblMaxDis);
                itmlblMaxDis = null;
            }

            if (slblMaxDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblMaxDis);
                slblMaxDis = null;
            }

            if (itmlineDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlineDis);
                itmlineDis = null;
            }

            if (elineDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(elineDis);
                elineDis = null;
            }

            if (itmlblLineDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmlblLineDis);
                itmlblLineDis = null;
            }

            if (slblLineDis != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(slblLineDis);
                slblLineDis = null;
            }

            if (itmchkEnable != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkEnable);
                itmchkEnable = null;
            }

            if (cchkEnable != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkEnable);
                cchkEnable = null;
            }

            if (itmchkEnableQ != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkEnableQ);
                itmchkEnableQ = null;
            }

            // Last pair released. After this point every control field of the instance is null.
            if (cchkEnableQ != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkEnableQ);
                cchkEnableQ = null;
            }




        }

        /// <summary>
        /// Logs the message wrapped around ex, then shows the message plus the whole InnerException
        /// chain in the status bar and in a modal box. For example, "Error populating form" with ex
        /// "A" whose inner exception is "B" gives "Error populating form: A; B; ". With a null ex
        /// only Message is shown, without the colon.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            var st = new StringBuilder();

            st.Append(Message);
            if (ex != null)
                st.Append(": ");
            while (ex != null)
            {
                st.Append(ex.Message);
                st.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(st.ToString(), B1.BoMessageTime.bmt_Medium, B1.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(st.ToString());
        }

        /// <summary>
        /// Runs before the platform applies an item event. Setting BubbleEvent to false cancels
        /// that event. Press events go to a per-UID handler; every other event type goes to
        /// HANDLE_EXPLICIT_ITEM_EVENT_BEFORE, which performs the discount validation.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref B1.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // et_VALIDATE on the two discount fields reaches ValidatePercentData through this
                // path.
                if (pVal.EventType != B1.BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                switch (pVal.ItemUID)
                {
                    case CHECKBOX_PASSWDRST:
                        BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case BUTTON_OK:
                        BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case BUTTON_CANCEL:
                        BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_ENBLRPTEDT:
                        BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_DISPLASTV:
                        BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_ENABLESSL:
                        BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHKCUSTOM:
                        BubbleEvent = CHECKBOX_CHKCUSTOM_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHKSALEEM:
                        BubbleEvent = CHECKBOX_CHKSALEEM_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHKINSIDE:
                        BubbleEvent = CHECKBOX_CHKINSIDE_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHDISCOUNT:
                        BubbleEvent = CHECKBOX_CHDISCOUNT_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHKENABLE:
                        BubbleEvent = CHECKBOX_CHKENABLE_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    case CHECKBOX_CHKENABLEQ:
                        BubbleEvent = CHECKBOX_CHKENABLEQ_PRESSED_EVENT_BEFORE((B1.ItemEvent)pVal);
                        break;
                    // Presses on items without their own handler, such as folder tabs, fall
                    // through here. The explicit handler acts only on validate events, so it just
                    // sets BubbleEvent to true.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                // If a handler throws, BubbleEvent keeps the value it had before, so the event is
                // not cancelled by the failure itself.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Runs after the platform has applied an item event. Press events go to per-UID handlers,
        /// form close releases resources, and everything else, including clicks on the helper edit
        /// text, goes to HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref B1.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    case B1.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_PASSWDRST:
                                BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_ENBLRPTEDT:
                                BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_DISPLASTV:
                                BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_ENABLESSL:
                                BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHKCUSTOM:
                                BubbleEvent = CHECKBOX_CHKCUSTOM_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHKSALEEM:
                                BubbleEvent = CHECKBOX_CHKSALEEM_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHKINSIDE:
                                BubbleEvent = CHECKBOX_CHKINSIDE_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHDISCOUNT:
                                BubbleEvent = CHECKBOX_CHDISCOUNT_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHKENABLE:
                                BubbleEvent = CHECKBOX_CHKENABLE_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            case CHECKBOX_CHKENABLEQ:
                                BubbleEvent = CHECKBOX_CHKENABLEQ_PRESSED_EVENT_AFTER((B1.ItemEvent)pVal);
                                break;
                            // Unlisted pressed items, mainly the four folder tabs, end up in
                            // SetPaneLevel through the explicit after-handler.
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    // OnFormClose runs before Release so it can still use the cached controls.
                    // Reversing the order would leave it with null fields.
                    case B1.BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;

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

        /// <summary>
        /// The config table name is recomputed through UDTComplianceHelper.GetUDTPrefix on every
        /// access and passed to UserTables.Item.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); }
        }

        /// <summary>
        /// The role table name is also built through the helper and inserted between "[@" and "]"
        /// in the roles query.
        /// </summary>
        private string UDT_PORTAL_USER_ROLES
        {
            get { return UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES"); }
        }

        /// <summary>
        /// Fills the form in a fixed order: helper setup, the stored config text, the combo valid
        /// values, the role list, then either the config values or defaults, and finally folder
        /// grouping and the initial tab. Any exception skips all remaining steps, is shown through
        /// HandleException, and the finally block still releases the recordset and the table.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_QPSetup controls.");

            SAP.Recordset oRec = null;
            SAP.UserTable oTable = null;
            try
            {
                // Adds one row to the form's "dtOrderL" data table before anything else is loaded.
                SboForm.DataSources.DataTables.Item("dtOrderL").Rows.Add(1);

                itmDummy.Visible = true;

                // If no row has the key "ZVPCFG1", or its field is blank, UDFValue stays empty and
                // the defaults branch runs further down.
                oTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
                string UDFValue = string.Empty;
                if (oTable.GetByKey("ZVPCFG1"))
                    UDFValue = oTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();

                ((B1.ComboBox)corderType).ValidValues.Add("UN_ORDR", "Unapproved Order");
                ((B1.ComboBox)corderType).ValidValues.Add("ORDR", "Sales Order");

                ((B1.ComboBox)cLmtRptCb).ValidValues.Add(string.Empty, string.Empty);
                ((B1.ComboBox)cRptVwAdm).ValidValues.Add(string.Empty, string.Empty);

                //load combo box with portal roles that match this application
                StringBuilder sb = new StringBuilder();
                // Builds a SQL Server style query over the role table, selecting Code and Name
                // where U_ApplicationID is 'ZQP' or NULL. Only constants are concatenated, never
                // user input.
                sb.Append("SELECT Code, Name FROM [@");
                sb.Append(UDT_PORTAL_USER_ROLES);
                sb.Append("] WHERE ");
                sb.Append(UDF_APPLICATIONID);
                sb.Append(" = '");
                sb.Append("ZQP");
                sb.Append("' OR ");
                sb.Append(UDF_APPLICATIONID);
                sb.Append(" IS NULL");
                // The recordset comes from the base form's static factory and is released in the
                // finally block.
                oRec = v33ParentSboForm.GetNewRecordSet();
                oRec.DoQuery(sb.ToString());
                oRec.MoveFirst();
                // Each role row is added to both combos with Code as the value and Name as the
                // description. With zero rows, only the blank entry remains.
                while (!oRec.EoF)
                {
                    string value = oRec.Fields.Item("Code").Value.ToString();
                    string name = oRec.Fields.Item("Name").Value.ToString();

                    ((B1.ComboBox)cLmtRptCb).ValidValues.Add(value, name);
                    ((B1.ComboBox)cRptVwAdm).ValidValues.Add(value, name);
                    oRec.MoveNext();
                }
                if(!string.IsNullOrEmpty(UDFValue))
                {
                    // Deserialization goes through BaseConfig<QueryPortalConfig>, the same helper
                    // SaveSettings uses to serialize, so both sides share one format.
                    QueryPortalConfig UDVt = BaseConfig<QueryPortalConfig>.Deserialize(UDFValue);

                    //load values from deserialized config object
                    uEnbSslDS.Value = UDVt.SMTP_EnableSSL ? "Y" : "N";
                    uLstViewDS.Value = UDVt.DisplayLastViewed ? "Y" : "N";
                    uResetPWDS.Value = UDVt.ForgotPassword ? "Y" : "N";
                    uRptViewDS.Value = UDVt.AllowLayoutEdit ? "Y" : "N";
                    eWebAddress.Value = UDVt.WebPortalAddress;
                    //--------------QP-----------
                    uCustAddDS.Value = UDVt.AllowCustomAddress ? "Y" : "N";
                    uDiscountDS.Value = UDVt.AllowDiscounting ? "Y" : "N";
                    unoteInDS.Value = UDVt.NotifyInsideSales ? "Y" : "N";
                    unoteSlDS.Value = UDVt.NotifySalesEmployee ? "Y" : "N";
                    uEnOrPad.Value = UDVt.AllowOrderPad ? "Y" : "N";
                    uEnQuote.Value = UDVt.AllowQuotePad ? "Y" : "N";
                    einsideSale.Value = UDVt.InsideSalesEmail;
                    // Decimals are written with ToString in the current culture. SaveSettings
                    // reads them back with Convert.ToDecimal, which also uses the current culture.
                    eorderDis.Value = UDVt.MaximumOrderDiscount.ToString();
                    elineDis.Value = UDVt.MaximumLineDiscount.ToString();
                    // The order type is selected by value, matching how SaveSettings stores
                    // Selected.Value. A stored value missing from UN_ORDR and ORDR throws here and
                    // skips the rest of the load.
                    corderType.Select(UDVt.OrderPadOrderType, B1.BoSearchKey.psk_ByValue);
                    // DisplayDesc makes the combo show the description, for example "Sales Order"
                    // rather than "ORDR".
                    itmorderType.DisplayDesc = true;
                    // Roles are selected by description because SaveSettings stores
                    // Selected.Description. If that name has since left the roles query, Select
                    // throws and the remaining fields stay unfilled.
                    cLmtRptCb.Select(UDVt.LayoutEditRole, B1.BoSearchKey.psk_ByDescription);
                    itmLmtRptCb.DisplayDesc = true;
                    cRptVwAdm.Select(UDVt.ViewAdminRole, B1.BoSearchKey.psk_ByDescription);
                    itmRptVwAdm.DisplayDesc = true;

                    //set report view action item
                    SetReportViewSettingsActive();

                    // The email settings are copied after the report-view step, so a throw in the
                    // role selection above leaves them empty.
                    eDftFrom.Value = UDVt.DefaultFromEmail;
                    eSmtp.Value = UDVt.SMTP;
                    eUserName.Value = UDVt.SMTP_User;
                    ePassword.Value = UDVt.SMTP_Password;
                    eDomain.Value = UDVt.SMTP_Domain;
                    ePort.Value = UDVt.SMTP_Port;

                }
                else
                {
                    // With no stored config, the defaults are custom address, discounting and
                    // order pad on, quote pad off, both discounts "0", and order type ORDR. The
                    // other data sources keep whatever the layout gives them.
                    uCustAddDS.Value = "Y";
                    uDiscountDS.Value = "Y";
                    uEnOrPad.Value = "Y";
                    uEnQuote.Value = "N";
                    eorderDis.Value="0";
                    elineDis.Value = "0";
                    corderType.Select("ORDR", B1.BoSearchKey.psk_ByValue);
                }

                //group email setup folder with action items folder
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
                // Both COM objects are released whether the load succeeded or not. The null checks
                // cover a failure before either one was obtained.
                if (oRec != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oRec);
                    oRec = null;
                }

                if (oTable != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oTable);
                    oTable = null;
                }
            }
        }

        /// <summary>
        /// Enables both role combos only when uRptViewDS is "Y". For example, "N", or an empty
        /// value before anything has been loaded, disables both. The form is frozen during the
        /// change, and the finally block always unfreezes it, even after an error.
        /// </summary>
        private void SetReportViewSettingsActive()
        {
            log.Debug("SetReportViewSettingsActive");

            try
            {
                SboForm.Freeze(true);

                itmLmtRptCb.Enabled = uRptViewDS.Value == "Y";

                itmRptVwAdm.Enabled = uRptViewDS.Value == "Y";

            }
            catch (Exception ex)
            {
                // Errors here are reported through dorneNoMenuOption.HandleException with an empty
                // message, not through the form's own HandleException.
                dorneNoMenuOption.HandleException("", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Makes the order type combo's Enabled state follow chkEnable. Focus first moves to the
        /// helper edit text so the combo is not the active item when it is disabled.
        /// </summary>
        private void SetOrderDropDownState()
        {
            log.Debug("SetOrderDropDownState");

            try
            {
                SboForm.Freeze(true);
                SboForm.ActiveItem = itmDummy.UniqueID;
                //set enabled or disabled on order type drop down
                if (!cchkEnable.Checked)
                {
                    itmorderType.Enabled = false;
                }
                else
                {
                    itmorderType.Enabled = true;
                }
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
        /// Switches the visible pane by folder UID: General gives 1, ReportView 2, EmailSetup 3,
        /// OpadSetup 4. Any other UID leaves PaneLevel unchanged, and that path is taken for every
        /// pressed item that reaches the explicit after-handler.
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
                    case FOLDER_OPADSETUP:
                        SboForm.PaneLevel = 4;
                        break;

                    default:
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
        /// Reads the stored config, overwrites it with the form values, and writes it back to the
        /// "ZVPCFG1" row, adding the row if missing. It then asks the portal to reload. Reading
        /// first means config properties this form does not set keep their stored values. Any
        /// exception, including a failed write, is reported as "Unable to save settings." and the
        /// form stays open.
        /// </summary>
        private void SaveSettings()
        {
            log.Debug("SaveSettings");
            SAP.UserTable oTable = null;
            // The table object is fetched before the try, and the finally block releases it on
            // every exit path after that.
            oTable = SBO_Company.UserTables.Item(UDT_PORTAL_CONFIG);
            
            try
            {
                //get configuration data from UDT
                QueryPortalConfig UDVt = new QueryPortalConfig();

                // If the row is missing or its text is empty, a fresh QueryPortalConfig with
                // default property values is the base for the merge.
                if (oTable.GetByKey("ZVPCFG1"))
                {
                    string UDFValue = oTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();

                    if (!string.IsNullOrEmpty(UDFValue))
                    {
                        UDVt = BaseConfig<QueryPortalConfig>.Deserialize(UDFValue);
                    }
                }

                //set values from action items folder
                UDVt.ForgotPassword = uResetPWDS.Value == "Y";
                UDVt.WebPortalAddress = eWebAddress.Value;

                //set values from report view folder
                UDVt.AllowLayoutEdit = (uRptViewDS.Value == "Y");
                // Roles are replaced only when layout editing is on. With it off, for example, the
                // previously saved LayoutEditRole and ViewAdminRole are kept unchanged.
                if (UDVt.AllowLayoutEdit)
                {
                    UDVt.LayoutEditRole = cLmtRptCb.Selected == null ? string.Empty : cLmtRptCb.Selected.Description;
                    UDVt.ViewAdminRole = cRptVwAdm.Selected == null ? string.Empty : cRptVwAdm.Selected.Description;
                }
                UDVt.DisplayLastViewed = uLstViewDS.Value == "Y";

                //set values from email settings folder
                UDVt.DefaultFromEmail = eDftFrom.Value;
                UDVt.SMTP = eSmtp.Value;
                UDVt.SMTP_User = eUserName.Value;
                UDVt.SMTP_Password = ePassword.Value;
                UDVt.SMTP_Domain = eDomain.Value;
                UDVt.SMTP_Port = ePort.Value;
                // SSL is read from its data source the same way, so any value other than "Y" saves
                // as false.
                UDVt.SMTP_EnableSSL = uEnbSslDS.Value == "Y";

//-------------------------QP--------------
                UDVt.AllowCustomAddress = uCustAddDS.Value == "Y";
                UDVt.AllowDiscounting = uDiscountDS.Value == "Y";
                UDVt.NotifyInsideSales = unoteInDS.Value == "Y";
                UDVt.NotifySalesEmployee = unoteSlDS.Value == "Y";
                UDVt.AllowOrderPad = uEnOrPad.Value =="Y";
                UDVt.AllowQuotePad = uEnQuote.Value=="Y";
                UDVt.InsideSalesEmail = einsideSale.Value;
                // Parses with the current culture. "12.5" gives 12.5 under a dot-decimal culture,
                // but an empty field throws FormatException before anything is written, so a blank
                // discount aborts the save with the error message. Range checks happen earlier, on
                // validate, not here.
                UDVt.MaximumOrderDiscount = Convert.ToDecimal(eorderDis.Value);
                UDVt.MaximumLineDiscount = Convert.ToDecimal(elineDis.Value);
                // If no order type is selected, an empty string is stored, and the next load's
                // Select by value would not find it.
                UDVt.OrderPadOrderType = corderType.Selected == null ? string.Empty : corderType.Selected.Value;

                //serialize class object and write to UDT
                int iReturn = 0;
                // GetByKey is called again to position the table on the row before Update.
                // Otherwise Code and Name are both set to the fixed key and a new row is added.
                if (oTable.GetByKey("ZVPCFG1"))
                {
                        oTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = BaseConfig<QueryPortalConfig>.Serialize(UDVt);
                        iReturn = oTable.Update();
                }
                else
                {
                    oTable.Code = "ZVPCFG1";
                    oTable.Name = "ZVPCFG1";
                        oTable.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = BaseConfig<QueryPortalConfig>.Serialize(UDVt);
                    iReturn = oTable.Add();
                }
                // The DI API returns 0 on success. On failure, GetLastError replaces iReturn with
                // the error code, and its text is thrown so the catch block shows it.
                if (iReturn != 0)
                {
                    //throw with error details to the caller
                    string sError = string.Empty;
                    SBO_Company.GetLastError(out iReturn, out sError);
                    throw new Exception(sError);
                }

                //after the UDT is saved, refresh the portals configuration
                if (ReloadPortalOnlineConfig(UDVt.WebPortalAddress))
                {
                    //display a successful message to the end user
                    dorneNoMenuOption.ShowMessage("Site configuration successfully refreshed.");
                    //close the SAP window
                    CloseForm();
                }
                else
                {
                    // Reached only after the config was already written. The prompt just decides
                    // whether the form closes: "Yes", which MessageBox returns as 1, closes it,
                    // and "No" keeps it open.
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Unable to reset site configuration. Please check the Query Portal web address setting.");
                    sb.Append(Environment.NewLine);
                    sb.Append("Save configuration anyway? ");
                    iReturn = SBO_Application.MessageBox(sb.ToString(), 2, "Yes", "No");
                    if (iReturn == 1)
                        CloseForm();
                }
            }
            catch (Exception ex)
            {
                // Reports through dorneNoMenuOption. Nothing is rolled back, so a failure after
                // the write leaves the new config saved.
                dorneNoMenuOption.HandleException("Unable to save settings.", ex);
            }
            finally
            {
                if (oTable != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oTable);
                    oTable = null;
                }
            }
        }

        /// <summary>
        /// Sends a request with the default GET method to URL plus "/ResetConfig.ashx". It returns
        /// true only when the status is 200 and the status description is "OK" in any letter case.
        /// Any exception yields false and is only logged, for example an empty address, which gives
        /// the relative "/ResetConfig.ashx" and fails URI parsing, or an error status that makes
        /// GetResponse throw.
        /// </summary>
        private bool ReloadPortalOnlineConfig(string URL)
        {
            log.Debug("ReloadPortalOnlineConfig");

            try
            {
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(URL + RESET_HANDLER_ADDRESS);
                HttpWebResponse oResponse = (HttpWebResponse)oRequest.GetResponse();

                //check response for successful/unsuccessful message
                if ((oResponse.StatusCode == HttpStatusCode.OK) && (oResponse.StatusDescription.ToUpper() == "OK"))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Acts only on et_VALIDATE for the order and line discount fields. There, BubbleEvent
        /// takes the result of ValidatePercentData, so a value out of range rejects the validate
        /// event. Every other event leaves BubbleEvent true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref B1.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;

            if (pVal.EventType != B1.BoEventTypes.et_VALIDATE)
                return;

            if (pVal.ItemUID == EDITTEXT_ORDERDIS)
            {
                // The value is trimmed first, so a field holding only spaces counts as blank and
                // passes.
                BubbleEvent = ValidatePercentData(eorderDis.Value.Trim());
            }
            else if (pVal.ItemUID == EDITTEXT_LINEDIS)
            {
                BubbleEvent = ValidatePercentData(elineDis.Value.Trim());
            }
        }

        /// <summary>
        /// A press here changes the pane through SetPaneLevel. A click on the helper edit text
        /// refreshes the role combos, which is how the synthetic clicks from the checkbox
        /// before-handlers take effect. BubbleEvent is set to true for every event type.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref B1.ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case B1.BoEventTypes.et_ITEM_PRESSED:

                    SetPaneLevel(pVal.ItemUID);

                    break;

                case B1.BoEventTypes.et_CLICK:

                    if (pVal.ItemUID == EDITTEXT_DUMMY)
                        SetReportViewSettingsActive();

                    break;
            }
            BubbleEvent = true;
        }
		
		#endregion

        #region USF
		// all events go here
		
        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            // Logs only and returns true, so the press on the reset-password checkbox goes ahead
            // unchanged.
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE");
            return true;
        }
        
        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER");
            return true;
        }
        
        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            // Returning true lets the OK press go ahead. The save itself happens in the
            // after-handler.
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            return true;
        }
        
        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            // Logs only. The form is closed by the Cancel after-handler.
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }
        
        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE");
            return true;
        }
        
        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER");
            return true;
        }
        
        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE");
            return true;
        }
        
        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_CHKCUSTOM_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKCUSTOM_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHKSALEEM_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKSALEEM_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHKINSIDE_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKINSIDE_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHDISCOUNT_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHDISCOUNT_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHKCUSTOM_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKCUSTOM_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_CHKSALEEM_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKSALEEM_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_CHKENABLEQ_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKENABLEQ_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CHKENABLEQ_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            // The chkEnableQ checkbox only logs. The quote pad flag is saved from uEnQuote.
            log.Debug("CHECKBOX_CHKENABLEQ_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// When chkInside is unchecked, the email is cleared, focus moves to the order type combo
        /// so the email field is no longer the active item, and the field is disabled. When it is
        /// checked, the field is enabled again. The check state is read after the press has been
        /// applied.
        /// </summary>
        public bool CHECKBOX_CHKINSIDE_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKINSIDE_PRESSED_EVENT_AFTER");

            if (!cchkInside.Checked)
            {
                einsideSale.Value = string.Empty;
                SboForm.ActiveItem = itmorderType.UniqueID;
                itminsideSale.Enabled = false;
            }
            else
            {
                itminsideSale.Enabled = true;
            }

            return true;
        }

        /// <summary>
        /// When chDiscount is unchecked, both discount fields are set to "0", focus moves to the
        /// order type combo, and both fields are disabled. When it is checked, both are enabled
        /// again without restoring the earlier values, so they stay "0" until edited.
        /// </summary>
        public bool CHECKBOX_CHDISCOUNT_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHDISCOUNT_PRESSED_EVENT_AFTER");

            if (!cchDiscount.Checked)
            {
                eorderDis.Value = "0";
                elineDis.Value = "0";
                SboForm.ActiveItem = itmorderType.UniqueID;
                itmlineDis.Enabled = false;
                itmorderDis.Enabled = false;
            }
            else
            {
                itmlineDis.Enabled = true;
                itmorderDis.Enabled = true;
            }

            return true;
        }
        
       
        /// <summary>
        /// Returns true even when saving fails, because SaveSettings reports its own errors and
        /// does not return a result.
        /// </summary>
        public bool BUTTON_OK_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");

            SaveSettings();
            return true;
        }
        
        /// <summary>
        /// Closes the form without saving. The form-close event then triggers OnFormClose and
        /// Release.
        /// </summary>
        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");

            CloseForm();
            return true;
        }
        
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE");

            //we need a before event so that we can 
            //force a click event on the edit text boc control
            //EDITTEXT_DUMMY
            itmDummy.Click(B1.BoCellClickType.ct_Regular);

            return true;
        }

        /// <summary>
        /// Refreshes the role combos unless one of them is the active item, comparing the
        /// ActiveItem UID string with the combo UIDs.
        /// </summary>
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER");

          
                if (SboForm.ActiveItem != COMBOBOX_LMTRPTCB && SboForm.ActiveItem != COMBOBOX_RPTVWADM)
                    SetReportViewSettingsActive();

            return true;
        }

        /// <summary>
        /// The synthetic click on the helper edit text also fires its et_CLICK path, so the role
        /// combos are refreshed whenever this checkbox is pressed.
        /// </summary>
        public bool CHECKBOX_CHKENABLE_PRESSED_EVENT_BEFORE(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKENABLE_PRESSED_EVENT_BEFORE");
            itmDummy.Click(B1.BoCellClickType.ct_Regular);
            return true;
        }

        /// <summary>
        /// Runs after the checkbox has toggled, so the order type combo follows the new Checked
        /// value.
        /// </summary>
        public bool CHECKBOX_CHKENABLE_PRESSED_EVENT_AFTER(B1.ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKENABLE_PRESSED_EVENT_AFTER");

            SetOrderDropDownState();

            return true;
        }

        #endregion

        #region ZEDS - Utility Functions
        //NOTE:  do not remove this section
        //any functions required by welnotra to configure
        //, release, or re-configure the form should go here

        private void OnFormClose()
        {
            // Only logs. It runs before Release in the form-close branch, so any cleanup added
            // here can still use the cached controls.
            log.Debug("OnFormClose");
            
        }

        /// <summary>
        /// Blank input passes, and so does input that TryParse rejects, because the parsed value
        /// stays 0. Otherwise the value must lie from 0 to 100 inclusive. For example, "100" passes
        /// while "101" and "-5" fail, each showing the error in the status bar and a message box.
        /// Parsing uses the current culture.
        /// </summary>
        private bool ValidatePercentData(string value)
        {
            bool result = true;

            decimal pOrderValue = 0;
            decimal.TryParse(value, out pOrderValue);

            if (!string.IsNullOrWhiteSpace(value)
                && (pOrderValue < 0 || pOrderValue > 100))
            {
                result = false;
                string message = "Discount must be a valid percentage (between 0 - 100)!";
                SBO_Application.StatusBar.SetText(message, B1.BoMessageTime.bmt_Medium, B1.BoStatusBarMessageType.smt_Error);
                SBO_Application.MessageBox(message);
            }

            return result;
        }

        /// <summary>
        /// Applies the same 0 to 100 rule to the line and order discounts and reports each field
        /// separately, so two invalid fields give two messages and a false result.
        /// </summary>
        private bool ValidateForm()
        {
            bool result = true;
            
            string pLineLvlDiscount = this.elineDis.Value;
            string pOrderLvlDiscount = this.eorderDis.Value;

            decimal pLineValue = 0;
            decimal.TryParse(pLineLvlDiscount, out pLineValue);

            decimal pOrderValue = 0;
            decimal.TryParse(pOrderLvlDiscount, out pOrderValue);
            
            if (!string.IsNullOrWhiteSpace(pLineLvlDiscount)
                && (pLineValue < 0 || pLineValue > 100))
            {
                result = false;
                string message = "Line level discount must be a valid percentage (between 0 - 100)!";
                SBO_Application.StatusBar.SetText(message, B1.BoMessageTime.bmt_Medium, B1.BoStatusBarMessageType.smt_Error);
                SBO_Application.MessageBox(message);
            }
            
            if (!string.IsNullOrWhiteSpace(pOrderLvlDiscount)
                && (pOrderValue < 0 || pOrderValue > 100))
            {
                result = false;
                string message = "Order level discount must be a valid percentage (between 0 - 100)!";
                SBO_Application.StatusBar.SetText(message, B1.BoMessageTime.bmt_Medium, B1.BoStatusBarMessageType.smt_Error);
                SBO_Application.MessageBox(message);
            }

            return result;
        }
        #endregion
    }
}
