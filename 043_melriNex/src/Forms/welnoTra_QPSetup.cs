using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using System.Xml;
using melriNex.Helpers;
using welnoTra.BLL.Objects;
using System.Reflection;
using welnoTra.BLL;

namespace melriNex.Forms
{ 
    /// <summary>
    /// Members used here but not declared, such as SboForm, SBO_Application, SBO_Company,
    /// m_ParentAddon and CloseForm, come from melreTro.v33ParentSboForm, whose item-event hooks
    /// this class overrides. In a before-event, a handler sets BubbleEvent to false to cancel the
    /// platform's own processing of that event.
    /// </summary>
    public class welnoTra_QPSetup : melreTro.v33ParentSboForm
    {
        #region Members
        /// <summary>
        /// The declaring type is taken from the running method through reflection, so log entries
        /// carry this class's full type name.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned to FormXMLFile in InitializeObject, so the form layout is looked up under this
        /// identifier.
        /// </summary>
        public const string FORM_ID = "ZEDS_QPSetup";

        #endregion

        #region Constant Members

        #region Data Sources - Private

        private const string USERDATASOURCE_FOLDERDS    = "FolderDS";       //Data Type: Text	Size:254
        private const string USERDATASOURCE_RESETPWDS   = "ResetPWDS";      //Data Type: Text	Size:10
        private const string USERDATASOURCE_ENSSO      = "ENSSO";           //Data Type: Text   Size:5
        private const string USERDATASOURCE_RPTVIEWDS   = "RptViewDS";      //Data Type: Text	Size:10
        private const string USERDATASOURCE_LSTVIEWDS   = "LstViewDS";      //Datatype: Text    Size:10
        private const string USERDATASOURCE_ENBSSLDS    = "EnbSslDS";       //Datatype: Text    Size:10
        private const string USERDATASOURCE_CUSTADDDS   = "CustAddDS";      //Datatype: Text    Size:10
        private const string USERDATASOURCE_DISCOUNTDS  = "DiscountDS";     //Datatype: Text    Size:10
        private const string USERDATASOURCE_NOTESLDS    = "noteSlDS";       //Datatype: Text    Size:50
        private const string USERDATASOURCE_NOTEINDS    = "noteInDS";       //Datatype: Text    Size:50
        private const string USERDATASOURCE_ENORPAD    = "EnOrPad";         //Datatype: Text    Size:50
        private const string USERDATASOURCE_ENQUOTE    = "EnQuote";         //Datatype: Text    Size:50
        private const string USERDATASOURCE_EEMAILDS    = "EEmailDS";       //Datatype: Text    Size:10
        private const string USERDATASOURCE_MAILDS      = "EmailDS";        //Datatype: Text    Size:50
        /// <summary>
        /// Each ReqM flag pairs with the AmtM amount of the same suffix. Flags hold "Y" or "N";
        /// amounts are kept as decimal text and parsed with Convert.ToDecimal when saving.
        /// </summary>
        private const string USERDATASOURCE_REQMRDS      = "ReqMRDS";        //Datatype: Text    Size:10
        private const string USERDATASOURCE_REQMMRDS     = "ReqMMRDS";       //Datatype: Text    Size:10
        private const string USERDATASOURCE_REQMCDS      = "ReqMCDS";        //Datatype: Text    Size:10
        private const string USERDATASOURCE_REQMMCDS     = "ReqMMCDS";       //Datatype: Text    Size:10
        private const string USERDATASOURCE_AMTMRDS      = "AmtMRDS";        //Datatype: Text    Size:10
        private const string USERDATASOURCE_AMTMMRDS     = "AmtMMRDS";       //Datatype: Text    Size:10
        private const string USERDATASOURCE_AMTMCDS      = "AmtMCDS";        //Datatype: Text    Size:10
        private const string USERDATASOURCE_AMTMMCDS     = "AmtMMCDS";       //Datatype: Text    Size:10
        /// <summary>
        /// These three hold the flags saved as AllowCompCreditCards, AllowExpenseRequest and
        /// AllowExpenseClaims. With no saved configuration, PopulateControls sets the request and
        /// claim flags to "Y".
        /// </summary>
        private const string USERDATASOURCE_ENBCREDS     = "EnbCreDS";       //Datatype: Text    Size:5
        private const string USERDATASOURCE_ENEERDS      = "EnbERDS";        //Datatype: Text    Size:5
        private const string USERDATASOURCE_ENBECDS      = "EnbECDS";        //Datatype: Text    Size:5
        /// <summary>
        /// Credit card import flags; both start as "N" when no configuration has been saved.
        /// </summary>
        private const string USERDATASOURCE_ENCCIMP      = "EnCCImp";        //Datatype: Text    Size:5
        private const string USERDATASOURCE_ENCCEUSR     = "EnCCEUsr";       //Datatype: Text    Size:5
        /// <summary>
        /// Holds the card code method chosen by the three grouped option buttons: "1" for
        /// optCCUser, "2" for optCCQuery and "3" for optNSeries. PopulateControls writes it from
        /// the saved flags, and SaveSettings turns "2" and "3" back into UseQueryNextCardCode and
        /// UseSeriesNextCardCode.
        /// </summary>
        private const string USERDATASOURCE_ENCCQUERY    = "EnCCQuery";      //Datatype: Text    Size:1

        /// <summary>
        /// Task e-mail flag, saved as SendEmailWhenTaskAssigned; the checkbox handlers for it only
        /// log.
        /// </summary>
        private const string USERDATASOURCE_ENTASKMAIL   = "EnTaskMail";     //Datatype:Text         Size:5
        private const string USERDATASOURCE_ENSIGCAP     = "EnSigCap";       //Datatype: Text       Size:5
        private const string USERDATASOURCE_ENCASH      = "EnCash";          //Datatype:Text         Size:5
        /// <summary>
        /// SaveSettings reads the activity type, default subject, query category and query from
        /// these four sources rather than from the combos. The stored values are whatever these
        /// sources hold when OK is pressed.
        /// </summary>
        private const string USERDATASOURCE_DSACTTYPE   = "DSAccType";       //Datatype:Text        Size:10
        private const string USERDATASOURCE_DSDEFSUB    = "DSDefSub";        //Datatype: Text       Size:100
        private const string USERDATASOURCE_DSSIGQUERYCAT = "DSSigQCat";    //Datatype:Text         Size:254
        private const string USERDATASOURCE_DSSIGQUERY  = "DSSigQry";      //Datatype: Text        Size:100

        #endregion

        #region General Button

        /// <summary>
        /// Item UIDs of the General tab. LoadScreen resolves each one to an Item and then to its
        /// typed Specific object.
        /// </summary>
        private const string FOLDER_GENERAL             = "General";        //Type:Folder
        private const string CHECKBOX_PASSWDRST         = "PasswdRst";      //Type:Checkbox
        private const string CHECKBOX_SSIGNON         = "SSignOn";          //Type:Checkbox
        private const string EDITTEXT_WEBADDRESS        = "WebAddress";     //Type:EditText
        private const string EDITTEXT_QUERYDESC        = "txDesc";          //Type:Text box
        private const string STATICTEXT_WEBADDRLBL      = "WebAddrLbl";     //Type:StaticText

        /// <summary>
        /// In Business One, "1" and "2" are the UIDs of a form's built-in OK and Cancel buttons.
        /// Both presses are routed to handlers here, and the OK press triggers the save.
        /// </summary>
        private const string BUTTON_OK                  = "1";              //Type:Button
        /// <summary>
        /// Linked button next to the signature query combos. Its press calls LoadQueryForm, which
        /// opens the Business One query matching the selected category and query names.
        /// </summary>
        private const string LINKEDBUTTON_LKBQRY        = "lkbQry";         //Type:Linked button
        private const string BUTTON_CANCEL              = "2";              //Type:Button

        private const string STATICTEXT_WEBDESCLBL      = "WebDescLbl";     //Type:StaticText
        #endregion

        #region Detail View Settings

        /// <summary>
        /// Report view tab. The two role combos are filled from the portal user roles table and are
        /// enabled only while the layout-edit flag uRptViewDS is "Y".
        /// </summary>
        private const string FOLDER_REPORTVIEW          = "ReportView";     //Type:Folder
        private const string STATICTEXT_REPRTLBL        = "ReprtLbl";       //Type:StaticText
        private const string CHECKBOX_ENBLRPTEDT        = "EnblRptEdt";     //Type:CheckBox
        private const string STATICTEXT_LMTRPTLBL       = "LmtRptLbl";      //Type:StaticText
        private const string COMBOBOX_LMTRPTCB          = "LmtRptCb";       //Type:ComboBox
        private const string STATICTEXT_LMTTRPDES       = "LmtTrpDes";      //Type:StaticText
        private const string STATICTEXT_RPTVWADLBL      = "RptVwAdLbl";     //Type:StaticText
        private const string COMBOBOX_RPTVWADM          = "RptVwAdm";       //Type:ComboBox
        private const string STATICTEXT_RPTVWADMDE      = "RptVwAdmDe";     //Type:StaticText
        private const string CHECKBOX_DISPLASTV         = "DispLastV";      //Type:CheckBox
        private const string STATICTEXT_DISLSTVDES      = "DisLstVDes";     //Type:StaticText
        #endregion

        #region Email Setup

        /// <summary>
        /// Email tab fields map one to one onto the SMTP and default sender properties of the
        /// configuration. The password is copied into the configuration object as typed.
        /// </summary>
        private const string FOLDER_EMAILSETUP          = "EmailSetup";     //Type:Folder
        private const string STATICTEXT_DFTFROMLBL      = "DftFromLbl";     //Type:StaticText
        private const string EDITTEXT_DFTFROM           = "DftFrom";        //Type:EditText
        private const string STATICTEXT_SMTPLBL         = "SmtpLbl";        //Type:StaticText
        private const string EDITTEXT_SMTP              = "Smtp";           //Type:EditText
        private const string STATICTEXT_ADVLBL          = "AdvLbl";         //Type:StaticText
        private const string STATICTEXT_USRNAMELBL      = "UsrNameLbl";     //Type:StaticText
        private const string EDITTEXT_USERNAME          = "UserName";       //Type:EditText
        private const string STATICTEXT_PASSWD          = "Passwd";         //Type:StaticText
        private const string EDITTEXT_PASSWORD          = "Password";       //Type:EditText
        private const string STATICTEXT_DOMAINLBL       = "DomainLbl";      //Type:StaticText
        private const string EDITTEXT_DOMAIN            = "Domain";         //Type:EditText
        private const string STATICTEXT_PORTLBL         = "PortLbl";        //Type:StaticText
        private const string EDITTEXT_PORT              = "Port";           //Type:EditText
        private const string CHECKBOX_ENABLESSL         = "EnableSsl";      //Type:CheckBox
        /// <summary>
        /// Focus is moved to this field before other items are enabled or disabled, since Business
        /// One does not allow disabling the item that has focus. A click on it also reruns
        /// SetReportViewSettingsActive.
        /// </summary>
        private const string EDITTEXT_DUMMY             = "Dummy";          //Type:EditText
        #endregion

        #region Expense Configuration

        /// <summary>
        /// Expense tab controls. The request and claim enable checkboxes switch their dependent
        /// review checkboxes and e-mail fields through EnableDisbleExpRequests and
        /// EnableDisbleExpClaims.
        /// </summary>
        private const string FOLDER_EXPPSETUP           = "ExpPSetup";      //Type:Folder
        private const string CHECKBOX_EPMAILCHK         = "EPMailChk";      //Type:CheckBox
        private const string CHECKBOX_ENERCHK           = "EnERChk";        //Type:CheckBox
        private const string CHECKBOX_RMERCHK           = "RMERChk";        //Type:CheckBox
        private const string CHECKBOX_RMMERCHK          = "RMMERChk";       //Type:CheckBox
        private const string CHECKBOX_ENECCHK           = "EnECChk";        //Type:CheckBox
        private const string CHECKBOX_RMECCHK           = "RMECChk";        //Type:CheckBox
        private const string CHECKBOX_RMMECCHK          = "RMMECChk";       //Type:CheckBox
        private const string CHECKBOX_ECCECCHK          = "ECCECChk";       //Type:CheckBox
        private const string EDITTEXT_EPMAILTXT         = "EPMailTxt";      //Type:EditText
        private const string EDITTEXT_RMERTXT           = "RMERTxt";        //Type:EditText
        private const string EDITTEXT_RMMERTXT          = "RMMERTxt";       //Type:EditText
        private const string EDITTEXT_RMECTXT           = "RMECTxt";        //Type:EditText
        private const string EDITTEXT_RMMECTXT          = "RMMECTxt";       //Type:EditText
        /// <summary>
        /// Reruns the data assumption checks on demand and opens the validation summary form when
        /// anything is reported.
        /// </summary>
        private const string BUTTON_VALCONFBTN          = "ValConfBtn";     //Type:Button

        #endregion

        #region Expense GL Mapping 
        private const string FOLDER_EXPGL               = "ExpGL";          //Type:Folder

        /// <summary>
        /// Rows of the mapping matrix, one per segment or dimension currently enabled by the GLSeg
        /// and CCDim checkboxes. These rows, not the view table, are written to the configuration.
        /// OrgSource keeps the Source as last loaded or cleared, so ValidateSourceChanges can tell
        /// which sources the user changed.
        /// </summary>
        private const string DATATABLE_DTSMRULES        = "dtSMRules";      //Data Type:DataTable
        private const string DATACOLUMN_DTSMRULES_CODE  = "Code";           //Data Type: Text Size: 100
        private const string DATACOLUMN_DTSMRULES_TYPE  = "Type";           //Data Type: Text Size: 3
        private const string DATACOLUMN_DTSMRULES_SEGDIM= "SegDim";         //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULES_SOURCE= "Source";         //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULES_RULE  = "Rule";           //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULES_VALUE = "Value";          //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULES_VALUEDES = "ValueDes";    //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULES_ORGSOURCE = "OrgSource";  //Data Type: Text Size: 120

        /// <summary>
        /// Cache holding every segment whose AbsId is not 0 and every active dimension with its
        /// saved rule, whatever the checkboxes say. Rebuilding dtSMRules copies rules back from
        /// here, so turning a checkbox off and on again keeps the earlier rules.
        /// </summary>
        private const string DATATABLE_DTSMRULESVIEW    = "dtSMRulesView";  //Data Type: DataTable        
        private const string DATACOLUMN_DTSMRULESVIEW_CODE  = "Code";       //Data Type: Text Size: 100
        private const string DATACOLUMN_DTSMRULESVIEW_TYPE  = "Type";       //Data Type: Text Size: 3
        private const string DATACOLUMN_DTSMRULESVIEW_SEGDIM= "SegDim";     //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULESVIEW_SOURCE= "Source";     //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULESVIEW_RULE  = "Rule";       //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULESVIEW_VALUE = "Value";      //Data Type: Text Size: 120
        private const string DATACOLUMN_DTSMRULESVIEW_VALUEDES = "ValueDes"; //Data Type: Text Size: 120

        /// <summary>
        /// Matrix columns are bound to dtSMRules in BindMatrixes. The matrix is refreshed with
        /// LoadFromDataSource and read back with FlushToDataSource.
        /// </summary>
        private const string MATRIX_SRULESMTX           = "SRulesMtx";      //Type: Matrix
        private const string MATRIXCOLUMN_SRULESMTX_CODE    = "Code";       //Data Type: Text Size: 100
        private const string MATRIXCOLUMN_SRULESMTX_TYPE    = "Type";       //Data Type: Text Size: 3
        private const string MATRIXCOLUMN_SRULESMTX_SEGDIM  = "SegDim";     //Data Type: Text Size: 120
        private const string MATRIXCOLUMN_SRULESMTX_SOURCE  = "Source";     //Data Type: Text Size: 120
        private const string MATRIXCOLUMN_SRULESMTX_RULE    = "Rule";       //Data Type: Text Size: 120
        private const string MATRIXCOLUMN_SRULESMTX_VALUE   = "Value";      //Data Type: Text Size: 120
        private const string MATRIXCOLUMN_SRULESMTX_VALUEDES  = "ValueDes"; //Data Type: Text Size: 120
        private const string MATRIXCOLUMN_SRULESMTX_ORGSOURCE = "OrgSource";//Data Type: Text Size: 120

        /// <summary>
        /// Expense GL method checkboxes. SimpleChk is always treated as on, while GLSegChk and
        /// CCDimChk decide which rows LoadSegmentMatchingRulesMatrix builds and whether the OK
        /// press is validated.
        /// </summary>
        private const string CHECKBOX_SIMPLECHK         = "SimpleChk";      //Type:CheckBox
        private const string CHECKBOX_GLSEGCHK          = "GLSegChk";       //Type:CheckBox
        private const string CHECKBOX_CCDIMCHK          = "CCDimChk";       //Type:CheckBox

        private const string USERDATASOURCE_SIMPLEDS    = "SimpleDS";       //Data Type: Text Size: 5
        private const string USERDATASOURCE_GLSEGDS     = "GLSegDS";        //Data Type: Text Size: 5
        private const string USERDATASOURCE_CCDIMDS     = "CCDimDS";        //Data Type: Text Size: 5
        #endregion

        #region Project and Task Support
        /// <summary>
        /// Project and task support flag, saved as AllowProjectTrackSupp.
        /// </summary>
        private const string USERDATASOURCE_EPRJTSDS    = "EPrjTSDS";       //Data Type: Text Size: 5

        private const string CHECKBOX_EPTSCHK           = "EPTSChk";        //Type:CheckBox
        #endregion

        #region B1WA User Configuration

        /// <summary>
        /// The first checkbox enables credit card import. While it is off, the end-user import
        /// checkbox is disabled.
        /// </summary>
        private const string CHECKBOX_ECCIMPCHK         = "ECCImpChk";      //Type:CheckBox
        private const string CHECKBOX_ECCEUCHK          = "ECCEUChk";       //Type:CheckBox

        #endregion

        #region Sales User
        /// <summary>
        /// Single-row table holding the card code query category and query, the numbering series
        /// and the map key. Row 0 is added in PopulateControls, and every read and write in this
        /// class uses row 0.
        /// </summary>
        private const string DATATABLE_DTSALESUS        = "dtSalesUs";      //Data Type:DataTable
        private const string DATACOLUMN_DTSALESUS_CCQUERYCAT    = "CCQueryCat"; //Data Type: Text Size: 254
        private const string DATACOLUMN_DTSALESUS_CCQUERY  = "CCQuery";     //Data Type: Text Size: 100

        private const string FOLDER_SALESUSER           = "SalesUser";      //Type:Folder

        private const string STATICTEXT_LBLCCQCAT       = "lblCCQCat";      //Type:StaticText
        private const string COMBOBOX_CMBCCQCAT         = "cmbCCQCat";      //Type:Combobox        
        private const string STATICTEXT_LBLCCQUERY      = "lblCCQuery";    //Type:StaticText
        private const string COMBOBOX_CMBCCQUERY        = "cmbCCQuery";    //Type:Combobox        

        /// <summary>
        /// Column for the map API key, written from MapQuestAPIKey and saved back to it.
        /// </summary>
        private const string DATACOLUMN_DTSALESUS_MAPQUESTKEY   = "MapQuestKey";
        private const string STATICTEXT_LBLMAPQ         = "lblMapQ";         //Type:StaticText
        private const string EDITTEXT_TXTMAPQ           = "txtMapQ";        //Type:EditText

        private const string STATICTEXT_LBLCCGM         = "lblCCGM";        //Type:StaticText
        /// <summary>
        /// Values 1, 2 and 3 on these buttons are the values ENCCQUERY holds when the matching
        /// button is chosen.
        /// </summary>
        private const string OPTIONBUTTON_OPTCCUSER     = "optCCUser";      //Type:OptionBtn,Value:1
        private const string OPTIONBUTTON_OPTCCQUERY    = "optCCQuery";     //Type:OptionBtn,Value:2
        private const string CHECKBOX_CHKTMAIL          = "chkTMail";       //Type:CheckBox
        #endregion

        #region Sales User - Card code from numbering series
        /// <summary>
        /// Numbering series column. SaveSettings parses a non-blank value with Convert.ToInt16.
        /// </summary>
        private const string DATACOLUMN_DTSALESUS_NSERIES   = "NSeries";    //Data Type: Text Size: 100
        private const string STATICTEXT_LBLNSERIES      = "lblNSeries";     //Type:StaticText
        private const string COMBOBOX_CMBNSERIES        = "cmbNSeries";     //Type:Combobox        
        private const string OPTIONBUTTON_OPTNSERIES    = "optNSeries";     //Type:OptionBtn,Value:3
        #endregion

        #region Signature To Capture
        /// <summary>
        /// Signature capture checkbox. The cash-on-delivery checkbox and the four combos below are
        /// enabled only while it is on.
        /// </summary>
        private const string CHECKBOX_CHKSIGCAP         = "chkSigCap";      //Type:CheckBox
        private const string CHECKBOX_CHKENCASH         = "chkEnCash";      //Type:CheckBox

        private const string COMBOBOX_CBACTTYPE         = "cbActType";      //Type:ComboBox
        private const string COMBOBOX_CBDEFSUB          = "cbDefSub";       //Type:ComboBox
        private const string COMBOBOX_CBSIGCAT          = "cbSigCat";       //Type:ComboBox
        private const string COMBOBOX_CBSIGQUERY        = "cbSigQuery";     //Type:ComboBox
        #endregion

        #endregion

        #region Members

        //General Button
        private Item        itmFolderDS;
        /// <summary>
        /// Each Item field is paired with its typed Specific object or data source. All are set in
        /// LoadScreen and released by Release when the form closes.
        /// </summary>
        private UserDataSource uFolderDS;

        private Item        itmResetPWDS;
        private UserDataSource uResetPWDS;

        private Item        itmEnSSO;
        private UserDataSource uEnSSO;

        //Detail View Setting
        private Item        itmRptViewDS;
        private UserDataSource uRptViewDS;

        private Item        itmLstViewDS;
        private UserDataSource uLstViewDS;

        private Item        itmEnbSslDS;
        private UserDataSource uEnbSslDS;

        //Email Setup
        private Item        itmEEmailDS;
        private UserDataSource uEEmailDS;

        private Item        itmEmailDS;
        private UserDataSource uEmailDS;

        //Expense Configuration
        private Item        itmReqMRDS;
        private UserDataSource uReqMRDS;

        private Item        itmReqMMRDS;
        private UserDataSource uReqMMRDS;

        private Item        itmReqMCDS;
        private UserDataSource uReqMCDS;

        private Item        itmReqMMCDS;
        private UserDataSource uReqMMCDS;

        private Item        itmAmtMRDS;
        private UserDataSource uAmtMRDS;

        private Item        itmAmtMMRDS;
        private UserDataSource uAmtMMRDS;

        private Item        itmAmtMCDSe;
        private UserDataSource uAmtMCDS;

        private Item        itmAmtMMCDS;
        private UserDataSource uAmtMMCDS;

        private Item        itmEnbCreDS;
        private UserDataSource uEnbCreDS;

        private Item        itmEnbERDS;
        private UserDataSource uEnbERDS;

        private Item        itmEnbECDS;
        private UserDataSource uEnbECDS;

        //Signature To Capture
        private UserDataSource uEnSigCap;
        /// <summary>
        /// Read by LoadSignatureToCaptureOptions, by EnableDisableSignatureToCapture (uEnSigCap
        /// only) and by SaveSettings.
        /// </summary>
        private UserDataSource uEnCash;
        private UserDataSource uDSActType;
        private UserDataSource uDSDefSub;
        private UserDataSource uDSSigQueryCat;
        private UserDataSource uDSSigQuery;

        //General Button
        private Item itmGeneral;
        private Folder fGeneral;

        private Item itmPasswdRst;
        private CheckBox cPasswdRst;

        private Item itmSSignOn;
        private CheckBox cSSignOn;

        private Item itmWebAddress;
        private EditText eWebAddress;

        private Item itmTxtDesc;
        private EditText eTxtDesc;

        private Item itmWebAddrLbl;
        private StaticText sWebAddrLbl;

        private Item itmOk;
        private Button bOk;

        private Item itmLkbQry;
        private LinkedButton lLkbQry;

        private Item itmCancel;
        private Button bCancel;

        private Item itmWebDescLbl;
        private StaticText sWebDescLbl;

        //Detail View Setting
        private Item itmReportView;
        private Folder fReportView;

        private Item itmReprtLbl;
        private StaticText sReprtLbl;

        private Item itmEnblRptEdt;
        private CheckBox cEnblRptEdt;

        private Item itmLmtRptLbl;
        private StaticText sLmtRptLbl;

        private Item itmLmtRptCb;
        private ComboBox cLmtRptCb;

        private Item itmLmtTrpDes;
        private StaticText sLmtTrpDes;

        private Item itmRptVwAdLbl;
        private StaticText sRptVwAdLbl;

        private Item itmRptVwAdm;
        private ComboBox cRptVwAdm;

        private Item itmRptVwAdmDe;
        private StaticText sRptVwAdmDe;

        private Item itmDispLastV;
        private CheckBox cDispLastV;

        private Item itmDisLstVDes;
        private StaticText sDisLstVDes;

        //Email Setup
        private Item itmEmailSetup;     //Type:Folder
        private Folder fEmailSetup;

        private Item itmDftFromLbl;     //Type:StaticText
        private StaticText sDftFromLbl;

        private Item itmDftFrom;        //Type:EditText
        private EditText eDftFrom;

        private Item itmSmtpLbl;        //Type:StaticText
        private StaticText sSmtpLbl;    

        private Item itmSmtp;           //Type:EditText
        private EditText eSmtp;             

        private Item itmAdvLbl;         //Type:StaticText
        private StaticText sAdvLbl;

        private Item itmUsrNameLbl;     //Type:StaticText
        private StaticText sUsrNameLbl;

        private Item itmUserName;       //Type:EditText
        private EditText eUserName;

        private Item itmPasswd;         //Type:StaticText
        private StaticText sPasswd;

        private Item itmPassword;       //Type:EditText
        private EditText ePassword;

        private Item itmDomainLbl;      //Type:StaticText
        private StaticText sDomainLbl;

        private Item itmDomain;         //Type:EditText
        private EditText eDomain;

        private Item itmPortLbl;        //Type:StaticText
        private StaticText sPortLbl;

        private Item itmPort;           //Type:EditText
        private EditText ePort;

        private Item itmEnableSsl;      //Type:CheckBox
        private CheckBox cEnableSsl;

        private Item itmDummy;          //Type:EditText
        private EditText eDummy;        //Dummy Field

        //Expense Configuration
        private Item itmExpPSetup;      //Type:Folder
        private Folder fExpPSetup;

        private Item itm42;             //Type: StaticText
        private StaticText s42;

        private Item itmchkSaleEm;
        private Item itmchkInside;
        private CheckBox cchkEnable;

        private Item itmEPMailChk;      //Type:CheckBox
        private CheckBox cchEPMailChk;

        private Item itmEnERChk;        //Type:CheckBox
        private CheckBox cchEnERChk;

        private Item itmRMERChk;        //Type:CheckBox
        private CheckBox cchRMERChk;

        private Item itmRMMERChk;       //Type:CheckBox
        private CheckBox cchRMMERChk;

        private Item itmEnECChk;        //Type:CheckBox
        private CheckBox cchEnECChk;

        private Item itmRMECChk;        //Type:CheckBox
        private CheckBox cchRMECChk;

        private Item itmRMMECChk;       //Type:CheckBox
        private CheckBox cchRMMECChk;

        private Item itmECCECChk;       //Type:CheckBox
        private CheckBox cchECCECChk;

        private Item itmEPMailTxt;      //Type:EditText
        private EditText eEPMailTxt;

        private Item itmRMERTxt;        //Type:EditText
        private EditText eRMERTxt;

        private Item itmRMMERTxt;       //Type:EditText
        private EditText eRMMERTxt;

        private Item itmRMECTxt;        //Type:EditText
        private EditText eRMECTxt;

        private Item itmRMMECTxt;       //Type:EditText
        private EditText eRMMECTxt;
        
        #region Expense GL Mapping
        private Item itmExpGL;          //Type:Folder
        private Folder fExpGL;

        private Item itmSimpleDS;       //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uSimpleDS;

        private Item itmGLSegDS;        //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uGLSegDS;

        private Item itmCCDimDS;        //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uCCDimDS;

        private DataTable ddtSMRules;       //Type: DataTable

        private DataTable ddtSMRulesView;   //Type: DataTable

        private Item itmSRulesMtx;          //Type:Matrix
        private Matrix mSRulesMtx;

        private Item itmSimpleChk;          //Type:Checkbox
        private CheckBox cSimpleChk;

        private Item itmGLSegChk;           //Type:Checkbox
        private CheckBox cGLSegChk;

        private Item itmCCDimChk;           //Type:Checkbox
        private CheckBox cCCDimChk;

        #endregion

        #region Project and Task Support
        private Item itmEPrjTSDS;       //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uEPrjTSDS;

        private Item itmEPTSChk;        //Type:Checkbox
        private CheckBox cEPTSChk;
        #endregion

        #region B1WA User Configuration

        private Item itmEnCCImp;        //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uEnCCImp;

        private Item itmEnCCEUsr;       //Type:Userdatasource, Datatype:Text, Size:1
        private UserDataSource uEnCCEUsr;

        private Item itmECCImpChk;      //Type:CheckBox
        private CheckBox cECCImpChk;

        private Item itmECCEUChk;       //Type:CheckBox
        private CheckBox cECCEUChk;
        
        private Item itmValConfBtn;      //Type:Button
        private Button bValConfBtn;
        #endregion

        #region Sales User
        private DataTable ddtSalesUs;       //Type: DataTable

        private Item itmEnCCQuery;          //Type:Userdatasource, Datatype:Text, Size:2
        private UserDataSource uEnCCQuery;

        private Item itmSalesUser;          //Type:Folder
        private Folder fSalesUser;

        private Item itmlblCCQCat;          //Type:StaticText
        private StaticText slblCCQCat;

        private Item itmcmbCCQCat;          //Type:ComboBox
        private ComboBox ccmbCCQCat;

        private Item itmlblCCQuery;          //Type:StaticText
        private StaticText slblCCQuery;

        private Item itmcmbCCQuery;          //Type:ComboBox
        private ComboBox ccmbCCQuery;

        private UserDataSource uEnTaskMail;

        private Item itmlblMapQ;          //Type:StaticText
        private StaticText slblMapQ;

        private Item itmtxtMapQ;          //Type:EditText
        private EditText etxtMapQ;

        private Item itmlblCCQGM;          //Type:StaticText
        private StaticText slblCCQGM;
        private Item itmoptCCUser;          //Type:OptionBtn
        private OptionBtn ooptCCUser;
        private Item itmoptCCQuery;          //Type:OptionBtn
        private OptionBtn ooptCCQuery;

        private Item itmchkTMail;          //Type:CheckBox
        private CheckBox cchkTMail;
        #endregion

        #region Card code from numbering series
        private Item itmchkSigCap;          //Type:CheckBox
        private CheckBox cchkSigCap;
        private Item itmchkEnCash;          //Type:CheckBox
        private CheckBox cchkEnCash;
        private Item itmlblNSeries;         //Type:StaticText
        private StaticText slblNSeries;
        private Item itmcmbNSeries;         //Type:ComboBox
        private ComboBox ccmbNSeries;
        private Item itmoptNSeries;         //Type:OptionBtn,Value:3
        private OptionBtn ooptNSeries;
        #endregion

        #region Capture Signatures for Delivery Schedule
        private Item itmcbActType;          //Type:ComboBox
        private ComboBox ccbActType;
        private Item itmcbDefSub;           //Type:ComboBox
        private ComboBox ccbDefSub;
        private Item itmcbSigCat;           //Type:ComboBox
        private ComboBox ccbSigCat;
        private Item itmcbSigQuery;         //Type:ComboBox
        private ComboBox ccbSigQuery;
        #endregion
        #endregion

        #region Constants

        #region Config Data Dynamic Fields

        /// <summary>
        /// User field of the configuration row that holds the serialized XML; the row key used
        /// throughout is "ZQPCFG1".
        /// </summary>
        private const string UDF_ZED_CONFIG = "U_zed_Config";
        /// <summary>
        /// Filter column of the roles table. Roles for application "ZQP" and roles with no
        /// application are offered.
        /// </summary>
        private const string UDF_APPLICATIONID = "U_ApplicationID";

        #endregion

        #region Reset Handler URL Address
        /// <summary>
        /// Appended directly to WebPortalAddress in ReloadPortalOnlineConfig, so an address ending
        /// in a slash yields a double slash in the request path.
        /// </summary>
        private const string RESET_HANDLER_ADDRESS = "/ResetConfig.ashx";
        #endregion

        /// <summary>
        /// Prefix carried by query category names in the combos but stripped from the saved names.
        /// Substring(0, Length - 1) gives the same text without the trailing underscore.
        /// </summary>
        private const string B1WEBAPI_PREFIX = "B1WebAPI_";

        #endregion

        #region Constructor

        /// <summary>
        /// Does nothing. InitializeObject must run before any other member, since every control
        /// field is set from there.
        /// </summary>
        public welnoTra_QPSetup()
        {

        }

        #endregion

        #region Initialization

        /// <summary>
        /// Loads the form, registers it with the parent add-on under "&lt;form
        /// UID&gt;;&lt;namespace without .Forms&gt;", then resolves the controls and fills them.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_QPSetup Form.");
            //Setup the form
            this.FormXMLFile = FORM_ID;
            // FormXMLFile is set first because the base call is given no form name of its own; the
            // form opens as modal.
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sfModal, FormUID);

            String sNamespace = this.GetType().Namespace;
            // The ".Forms" segment (6 characters) is removed so the key is "<formUID>;melriNex",
            // which the parent add-on uses to route events to this instance.
            sNamespace = sNamespace.Remove(sNamespace.IndexOf(".Forms"), 6);
            // Registration uses the UID the platform gave the new form, so it must follow the base
            // call that creates SboForm.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + sNamespace, this);

            // Any exception from LoadScreen is not caught here and reaches the caller.
            LoadScreen();
        }

        /// <summary>
        /// Binds every control and data source by UID, then calls PopulateControls. There is no
        /// error handling here, so an exception from a UID absent in the form definition stops the
        /// rest of the binding.
        /// </summary>
        void LoadScreen()
        {
            log.Debug("Loading welnoTra_QPSetup screen items.");

            #region General Button
            
            // Data sources come from SboForm.DataSources and controls from SboForm.Items. Each
            // control's Specific is cast to the type noted beside its UID constant.
            uFolderDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FOLDERDS);
            uResetPWDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RESETPWDS);
            uEnSSO = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENSSO);
            itmGeneral = SboForm.Items.Item(FOLDER_GENERAL);
            fGeneral = (Folder)itmGeneral.Specific;
            itmPasswdRst = SboForm.Items.Item(CHECKBOX_PASSWDRST);
            cPasswdRst = (CheckBox)itmPasswdRst.Specific;
            itmSSignOn = SboForm.Items.Item(CHECKBOX_SSIGNON);
            cSSignOn = (CheckBox)itmSSignOn.Specific;
            itmTxtDesc = SboForm.Items.Item(EDITTEXT_QUERYDESC);
            eTxtDesc = (EditText)itmTxtDesc.Specific;
            itmWebAddress = SboForm.Items.Item(EDITTEXT_WEBADDRESS);
            eWebAddress = (EditText)itmWebAddress.Specific;
            itmWebAddrLbl = SboForm.Items.Item(STATICTEXT_WEBADDRLBL);
            sWebAddrLbl = (StaticText)itmWebAddrLbl.Specific;
            itmOk = SboForm.Items.Item(BUTTON_OK);
            bOk = (Button)itmOk.Specific;
            itmLkbQry = SboForm.Items.Item(LINKEDBUTTON_LKBQRY);
            lLkbQry = (LinkedButton)itmLkbQry.Specific;
            itmCancel = SboForm.Items.Item(BUTTON_CANCEL);
            bCancel = (Button)itmCancel.Specific;
            itmWebDescLbl = SboForm.Items.Item(STATICTEXT_WEBDESCLBL);
            sWebDescLbl = (StaticText)itmWebDescLbl.Specific;

            #endregion

            #region Detail View Settings
            uRptViewDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_RPTVIEWDS);
            uLstViewDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LSTVIEWDS);
            uEnbSslDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENBSSLDS);
            
            itmReportView = SboForm.Items.Item(FOLDER_REPORTVIEW);
            fReportView = (Folder)itmReportView.Specific;
            itmReprtLbl = SboForm.Items.Item(STATICTEXT_REPRTLBL);
            sReprtLbl = (StaticText)itmReprtLbl.Specific;
            itmEnblRptEdt = SboForm.Items.Item(CHECKBOX_ENBLRPTEDT);
            cEnblRptEdt = (CheckBox)itmEnblRptEdt.Specific;
            itmLmtRptLbl = SboForm.Items.Item(STATICTEXT_LMTRPTLBL);
            sLmtRptLbl = (StaticText)itmLmtRptLbl.Specific;
            itmLmtRptCb = SboForm.Items.Item(COMBOBOX_LMTRPTCB);
            cLmtRptCb = (ComboBox)itmLmtRptCb.Specific;
            itmLmtTrpDes = SboForm.Items.Item(STATICTEXT_LMTTRPDES);
            sLmtTrpDes = (StaticText)itmLmtTrpDes.Specific;
            itmRptVwAdLbl = SboForm.Items.Item(STATICTEXT_RPTVWADLBL);
            sRptVwAdLbl = (StaticText)itmRptVwAdLbl.Specific;
            itmRptVwAdm = SboForm.Items.Item(COMBOBOX_RPTVWADM);
            cRptVwAdm = (ComboBox)itmRptVwAdm.Specific;
            itmRptVwAdmDe = SboForm.Items.Item(STATICTEXT_RPTVWADMDE);
            sRptVwAdmDe = (StaticText)itmRptVwAdmDe.Specific;
            itmDispLastV = SboForm.Items.Item(CHECKBOX_DISPLASTV);
            cDispLastV = (CheckBox)itmDispLastV.Specific;
            itmDisLstVDes = SboForm.Items.Item(STATICTEXT_DISLSTVDES);
            sDisLstVDes = (StaticText)itmDisLstVDes.Specific;
            #endregion

            #region Email Setup

            uEEmailDS       = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_EEMAILDS);
            uEmailDS        = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MAILDS);

            itmEmailSetup   = SboForm.Items.Item(FOLDER_EMAILSETUP);
            fEmailSetup     = (Folder)itmEmailSetup.Specific;
            itmDftFromLbl   = SboForm.Items.Item(STATICTEXT_DFTFROMLBL);
            sDftFromLbl     = (StaticText)itmDftFromLbl.Specific;
            itmDftFrom      = SboForm.Items.Item(EDITTEXT_DFTFROM);
            eDftFrom        = (EditText)itmDftFrom.Specific;
            itmSmtpLbl      = SboForm.Items.Item(STATICTEXT_SMTPLBL);
            sSmtpLbl        = (StaticText)itmSmtpLbl.Specific;
            itmSmtp         = SboForm.Items.Item(EDITTEXT_SMTP);
            eSmtp           = (EditText)itmSmtp.Specific;
            itmAdvLbl       = SboForm.Items.Item(STATICTEXT_ADVLBL);
            sAdvLbl         = (StaticText)itmAdvLbl.Specific;
            itmUsrNameLbl   = SboForm.Items.Item(STATICTEXT_USRNAMELBL);
            sUsrNameLbl     = (StaticText)itmUsrNameLbl.Specific;
            itmUserName     = SboForm.Items.Item(EDITTEXT_USERNAME);
            eUserName       = (EditText)itmUserName.Specific;
            itmPasswd       = SboForm.Items.Item(STATICTEXT_PASSWD);
            sPasswd         = (StaticText)itmPasswd.Specific;
            itmPassword     = SboForm.Items.Item(EDITTEXT_PASSWORD);
            ePassword       = (EditText)itmPassword.Specific;
            itmDomainLbl    = SboForm.Items.Item(STATICTEXT_DOMAINLBL);
            sDomainLbl      = (StaticText)itmDomainLbl.Specific;
            itmDomain       = SboForm.Items.Item(EDITTEXT_DOMAIN);
            eDomain         = (EditText)itmDomain.Specific;
            itmPortLbl      = SboForm.Items.Item(STATICTEXT_PORTLBL);
            sPortLbl        = (StaticText)itmPortLbl.Specific;
            itmPort         = SboForm.Items.Item(EDITTEXT_PORT);
            ePort           = (EditText)itmPort.Specific;
            itmEnableSsl     = SboForm.Items.Item(CHECKBOX_ENABLESSL);
            cEnableSsl       = (CheckBox)itmEnableSsl.Specific;
            itmDummy        = SboForm.Items.Item(EDITTEXT_DUMMY);
            eDummy          = (EditText)itmDummy.Specific;
            #endregion

            #region Expense Configuration

            uReqMRDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_REQMRDS);
            uReqMMRDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_REQMMRDS);
            uReqMCDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_REQMCDS);
            uReqMMCDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_REQMMCDS);
            uAmtMRDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AMTMRDS);
            uAmtMMRDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AMTMMRDS);
            uAmtMCDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AMTMCDS);
            uAmtMMCDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_AMTMMCDS);
            uEnbCreDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENBCREDS);
            uEnbERDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENEERDS);
            uEnbECDS = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENBECDS);
            
            itmExpPSetup = SboForm.Items.Item(FOLDER_EXPPSETUP);
            fExpPSetup = (Folder)itmExpPSetup.Specific;
            itmEPMailChk = SboForm.Items.Item(CHECKBOX_EPMAILCHK);
            cchEPMailChk = (CheckBox)itmEPMailChk.Specific;
            itmEnERChk = SboForm.Items.Item(CHECKBOX_ENERCHK);
            cchEnERChk = (CheckBox)itmEnERChk.Specific;
            itmRMERChk = SboForm.Items.Item(CHECKBOX_RMERCHK);
            cchRMERChk = (CheckBox)itmRMERChk.Specific;
            itmRMMERChk = SboForm.Items.Item(CHECKBOX_RMMERCHK);
            cchRMMERChk = (CheckBox)itmRMMERChk.Specific;
            itmEnECChk = SboForm.Items.Item(CHECKBOX_ENECCHK);
            cchEnECChk = (CheckBox)itmEnECChk.Specific;
            itmRMECChk = SboForm.Items.Item(CHECKBOX_RMECCHK);
            cchRMECChk = (CheckBox)itmRMECChk.Specific;
            itmRMMECChk = SboForm.Items.Item(CHECKBOX_RMMECCHK);
            cchRMMECChk = (CheckBox)itmRMMECChk.Specific;
            itmECCECChk = SboForm.Items.Item(CHECKBOX_ECCECCHK);
            cchECCECChk = (CheckBox)itmECCECChk.Specific;
            itmEPMailTxt    = SboForm.Items.Item(EDITTEXT_EPMAILTXT);
            eEPMailTxt      = (EditText)itmEPMailTxt.Specific;
            itmRMERTxt      = SboForm.Items.Item(EDITTEXT_RMERTXT);
            eRMERTxt        = (EditText)itmRMERTxt.Specific;
            itmRMMERTxt     = SboForm.Items.Item(EDITTEXT_RMMERTXT);
            eRMMERTxt      = (EditText)itmRMMERTxt.Specific;
            itmRMECTxt      = SboForm.Items.Item(EDITTEXT_RMECTXT);
            eRMECTxt       = (EditText)itmRMECTxt.Specific;
            itmRMMECTxt     = SboForm.Items.Item(EDITTEXT_RMMECTXT);
            eRMMECTxt      = (EditText)itmRMMECTxt.Specific;

            #region Expense GL Mapping
            itmExpGL        = SboForm.Items.Item(FOLDER_EXPGL);
            fExpGL          = (Folder)itmExpGL.Specific;
            uSimpleDS       = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SIMPLEDS);
            uGLSegDS        = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_GLSEGDS);
            uCCDimDS        = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_CCDIMDS);
            // Both rule tables must be resolved here, because BindMatrixes and the loaders called
            // from PopulateControls use them.
            ddtSMRules      = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTSMRULES);

            ddtSMRulesView  = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTSMRULESVIEW);
            itmSimpleChk    = SboForm.Items.Item(CHECKBOX_SIMPLECHK);
            cSimpleChk      = (CheckBox)itmSimpleChk.Specific;
            itmGLSegChk     = SboForm.Items.Item(CHECKBOX_GLSEGCHK);
            cGLSegChk       = (CheckBox)itmGLSegChk.Specific;
            itmCCDimChk     = SboForm.Items.Item(CHECKBOX_CCDIMCHK);
            cCCDimChk       = (CheckBox)itmCCDimChk.Specific;
            itmSRulesMtx    = SboForm.Items.Item(MATRIX_SRULESMTX);
            mSRulesMtx      = (Matrix)itmSRulesMtx.Specific;
            #endregion

            #region Project and Task Support
            uEPrjTSDS    = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_EPRJTSDS);

            itmEPTSChk     = SboForm.Items.Item(CHECKBOX_EPTSCHK);
            cEPTSChk       = (CheckBox)itmEPTSChk.Specific;
            #endregion

            #region B1WA User Configuration
            uEnCCImp    = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENCCIMP);
            uEnCCEUsr   = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENCCEUSR);
            itmECCImpChk= SboForm.Items.Item(CHECKBOX_ECCIMPCHK);
            cECCImpChk  = (CheckBox)itmECCImpChk.Specific;
            itmECCEUChk = SboForm.Items.Item(CHECKBOX_ECCEUCHK);
            cECCEUChk   = (CheckBox)itmECCEUChk.Specific;
            itmValConfBtn=  SboForm.Items.Item(BUTTON_VALCONFBTN);
            bValConfBtn  =  (Button)itmValConfBtn.Specific;
            #endregion

            #region Sales User
            // dtSalesUs has no rows yet; PopulateControls adds the single row it uses.
            ddtSalesUs = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTSALESUS);
            uEnCCQuery = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENCCQUERY);
            itmSalesUser = SboForm.Items.Item(FOLDER_SALESUSER);
            fSalesUser = (Folder)itmSalesUser.Specific;

            itmlblCCQCat = SboForm.Items.Item(STATICTEXT_LBLCCQCAT);
            slblCCQCat = (StaticText)itmlblCCQCat.Specific;
            itmcmbCCQCat = SboForm.Items.Item(COMBOBOX_CMBCCQCAT);
            ccmbCCQCat = (ComboBox)itmcmbCCQCat.Specific;
            itmlblCCQuery = SboForm.Items.Item(STATICTEXT_LBLCCQUERY);
            slblCCQuery = (StaticText)itmlblCCQuery.Specific;
            itmcmbCCQuery = SboForm.Items.Item(COMBOBOX_CMBCCQUERY);
            ccmbCCQuery = (ComboBox)itmcmbCCQuery.Specific;
            uEnTaskMail = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENTASKMAIL);
            itmlblMapQ = SboForm.Items.Item(STATICTEXT_LBLMAPQ);
            slblMapQ = (StaticText)itmlblMapQ.Specific;
            itmtxtMapQ = SboForm.Items.Item(EDITTEXT_TXTMAPQ);
            etxtMapQ = (EditText)itmtxtMapQ.Specific;
            itmlblCCQGM = SboForm.Items.Item(STATICTEXT_LBLCCGM);
            slblCCQGM = (StaticText)itmlblCCQGM.Specific;
            itmoptCCUser = SboForm.Items.Item(OPTIONBUTTON_OPTCCUSER);
            ooptCCUser = (OptionBtn)itmoptCCUser.Specific;
            itmoptCCQuery = SboForm.Items.Item(OPTIONBUTTON_OPTCCQUERY);
            ooptCCQuery = (OptionBtn)itmoptCCQuery.Specific;
            itmchkTMail = SboForm.Items.Item(CHECKBOX_CHKTMAIL);
            cchkTMail = (CheckBox)itmchkTMail.Specific;
            #endregion

            #region Card code from numbering series
            itmchkSigCap = SboForm.Items.Item(CHECKBOX_CHKSIGCAP);
            cchkSigCap = (CheckBox)itmchkSigCap.Specific;

            itmchkEnCash = SboForm.Items.Item(CHECKBOX_CHKENCASH);
            cchkEnCash = (CheckBox)itmchkEnCash.Specific;

            itmlblNSeries = SboForm.Items.Item(STATICTEXT_LBLNSERIES);
            slblNSeries = (StaticText)itmlblNSeries.Specific;
            itmcmbNSeries = SboForm.Items.Item(COMBOBOX_CMBNSERIES);
            ccmbNSeries = (ComboBox)itmcmbNSeries.Specific;
            itmoptNSeries = SboForm.Items.Item(OPTIONBUTTON_OPTNSERIES);
            ooptNSeries = (OptionBtn)itmoptNSeries.Specific;
            #endregion

            #region Capture Signatures for Delivery Schedule

            uEnSigCap = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENSIGCAP);
            uEnCash = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ENCASH);
            uDSActType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSACTTYPE);
            uDSDefSub = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSDEFSUB);
            uDSSigQueryCat = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSSIGQUERYCAT);
            uDSSigQuery = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DSSIGQUERY);

            itmcbActType = SboForm.Items.Item(COMBOBOX_CBACTTYPE);
            ccbActType = (ComboBox)itmcbActType.Specific;

            itmcbDefSub = SboForm.Items.Item(COMBOBOX_CBDEFSUB);
            ccbDefSub = (ComboBox)itmcbDefSub.Specific;

            itmcbSigCat = SboForm.Items.Item(COMBOBOX_CBSIGCAT);
            ccbSigCat = (ComboBox)itmcbSigCat.Specific;

            itmcbSigQuery = SboForm.Items.Item(COMBOBOX_CBSIGQUERY);
            ccbSigQuery = (ComboBox)itmcbSigQuery.Specific;
            #endregion
            #endregion

            // Populating runs last, once every field it touches is set.
            PopulateControls();
        }

        /// <summary>
        /// Walks the instance fields that reflection returns for this type. Every non-null field
        /// whose type name contains "SAPbouiCOM" is released and set to null. An exception is
        /// logged rather than thrown, so form close processing continues.
        /// </summary>
        void Release()
        {
            try
            {
                FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    // The check uses the field's declared type name, so Item, Folder, DataTable,
                    // UserDataSource and the other UI wrappers all match, while string fields do
                    // not. Static fields such as log are not in the list at all.
                    if (field.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        Object fieldValue = field.GetValue(this);
                        if (fieldValue != null)
                        {
                            // ReleaseComObject drops the runtime wrapper's reference count.
                            // Nulling the field keeps later code from calling through a released
                            // wrapper.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(field.GetValue(this));
                            field.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                String sErrorMsg = String.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(sErrorMsg, ex);
            }
        }
        #endregion

        #region Error Handling

        /// <summary>
        /// Logs the message wrapped around ex, then shows the same text in the status bar and in a
        /// one-button message box. The text joins the message with every exception in the inner
        /// chain: "Error populating form" with ex "A", whose inner exception is "B", gives "Error
        /// populating form: A; B; ". With ex null, only the message is shown.
        /// </summary>
        void HandleException(String Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder msg = new StringBuilder();

            msg.Append(Message);
            if (ex != null)
                msg.Append(": ");

            while (ex != null)
            {
                msg.Append(ex.Message);
                msg.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(msg.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(msg.ToString(), 1, "&Ok", "", "");
        }

        #endregion

        #region Events

        #region HANDLE_ITEM_EVENT

        /// <summary>
        /// Runs before the platform processes an item event. While ManageChild reports an open
        /// child form, press, close, click, validate and matrix link events on this form are
        /// cancelled and the child is brought forward, so this form cannot change underneath it.
        /// Otherwise presses are dispatched to the handlers, whose result decides whether the press
        /// goes ahead.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            // The controller is a shared instance. sgSegDimMappingRule and sgExpVal hold the UIDs
            // of the open child forms and are empty when none is open; the mapping rule child is
            // checked before the validation summary.
            ManageChild controller = ManageChild.GetInstance();

            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        if (controller.sgSegDimMappingRule != "")
                        {
                            // Setting BubbleEvent to false here cancels the press before any
                            // handler sees it.
                            BubbleEvent = false;
                            ShowChildMessage("Segment\\Dimension Mapping Rule");
                            // Forms.Item looks the child up by its stored UID, and Select brings
                            // it to the front.
                            SBO_Application.Forms.Item(controller.sgSegDimMappingRule).Select();
                        }
                        else if (controller.sgExpVal != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense User Validation Summary");
                            SBO_Application.Forms.Item(controller.sgExpVal).Select();
                        }

                        // The dispatch below is skipped while a child form is open, so the
                        // cancelled press stays cancelled.
                        if (controller.sgSegDimMappingRule != "" || controller.sgExpVal != "")
                            break;

                        // Each handler's return value is assigned to BubbleEvent, so a false
                        // return cancels the press. Items not listed go ahead untouched.
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_PASSWDRST:
                                BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            // A false result from the OK validation cancels the press, so
                            // BUTTON_OK_PRESSED_EVENT_AFTER and its save never run.
                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_ENBLRPTEDT:
                                BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_DISPLASTV:
                                BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_ENABLESSL:
                                BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case CHECKBOX_CHKTMAIL:
                                BubbleEvent = CHECKBOX_CHKTMAIL_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case OPTIONBUTTON_OPTCCUSER:
                                BubbleEvent = OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case OPTIONBUTTON_OPTCCQUERY:
                                BubbleEvent = OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case OPTIONBUTTON_OPTNSERIES:
                                BubbleEvent = OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_BEFORE(pVal);
                                break;

                            case BUTTON_VALCONFBTN:
                                BubbleEvent = BUTTON_VALCONFBTN_PRESSED_EVENT_BEFORE(pVal);
                                break;
                        }

                        break;

                    // Cancelling the close keeps this form alive while a child form that was given
                    // a reference to it is still open.
                    case BoEventTypes.et_FORM_CLOSE:
                        if (controller.sgSegDimMappingRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Segment\\Dimension Mapping Rule");
                            SBO_Application.Forms.Item(controller.sgSegDimMappingRule).Select();
                        }
                        else if (controller.sgExpVal != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense User Validation Summary");
                            SBO_Application.Forms.Item(controller.sgExpVal).Select();
                        }

                        break;

                    // The same guard applies to plain clicks, which include folder tabs and combo
                    // openings.
                    case BoEventTypes.et_CLICK:
                        if (controller.sgSegDimMappingRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Segment\\Dimension Mapping Rule");
                            SBO_Application.Forms.Item(controller.sgSegDimMappingRule).Select();
                        }
                        else if (controller.sgExpVal != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense User Validation Summary");
                            SBO_Application.Forms.Item(controller.sgExpVal).Select();
                        }
                        break;

                    // Validate events are cancelled too, so no edit field can commit a value while
                    // a child is open.
                    case BoEventTypes.et_VALIDATE:
                        if (controller.sgSegDimMappingRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Segment\\Dimension Mapping Rule");
                            SBO_Application.Forms.Item(controller.sgSegDimMappingRule).Select();
                        }
                        else if (controller.sgExpVal != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense User Validation Summary");
                            SBO_Application.Forms.Item(controller.sgExpVal).Select();
                        }
                        break;

                    // Matrix link presses are also cancelled, so a second mapping rule form cannot
                    // be opened from the matrix.
                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        if (controller.sgSegDimMappingRule != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Segment\\Dimension Mapping Rule");
                            SBO_Application.Forms.Item(controller.sgSegDimMappingRule).Select();
                        }
                        else if (controller.sgExpVal != "")
                        {
                            BubbleEvent = false;
                            ShowChildMessage("Expense User Validation Summary");
                            SBO_Application.Forms.Item(controller.sgExpVal).Select();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported through HandleException; BubbleEvent keeps whatever
                // value it had when the exception was thrown.
                HandleException("Error in handle item event before", ex);
            }
            
        }

        /// <summary>
        /// Runs after the platform has processed an item event. Presses go to the per-control
        /// handlers, combo selections reload dependent lists, matrix link presses open the mapping
        /// rule form, and close releases the COM fields. Presses on any other item, and event types
        /// not listed, fall through to HANDLE_EXPLICIT_ITEM_EVENT_AFTER, which treats presses as
        /// folder changes.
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
                            case CHECKBOX_CHKSIGCAP:
                                BubbleEvent = CHECKBOX_CHECKBOX_CHKSIGCAP_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_PASSWDRST:
                                BubbleEvent = CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case LINKEDBUTTON_LKBQRY:
                                BubbleEvent = LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case BUTTON_OK:
                                BubbleEvent = BUTTON_OK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case BUTTON_CANCEL:
                                BubbleEvent = BUTTON_CANCEL_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_ENBLRPTEDT:
                                BubbleEvent = CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_DISPLASTV:
                                BubbleEvent = CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_ENABLESSL:
                                BubbleEvent = CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_ENERCHK:
                                BubbleEvent = CHECKBOX_ENERCHK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_ENECCHK:
                                BubbleEvent = CHECKBOX_ENECCHK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_GLSEGCHK:
                                BubbleEvent = CHECKBOX_GLSEGCHK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CCDIMCHK:
                                BubbleEvent = CHECKBOX_CCDIMCHK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_ECCIMPCHK:
                                BubbleEvent = CHECKBOX_ECCIMPCHK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case CHECKBOX_CHKTMAIL:
                                BubbleEvent = CHECKBOX_CHKTMAIL_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case OPTIONBUTTON_OPTCCUSER:
                                BubbleEvent = OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case OPTIONBUTTON_OPTCCQUERY:
                                BubbleEvent = OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_AFTER(pVal);
                                break;

                            case OPTIONBUTTON_OPTNSERIES:
                                BubbleEvent = OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                // Folder tabs are not listed above, so their presses reach
                                // SetPaneLevel through this call.
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CMBCCQCAT:
                                // The stored query is blanked before the new category's queries
                                // are loaded, so a query from the previous category does not stay
                                // paired with the new one.
                                ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_CCQUERY, 0, string.Empty);
                                BubbleEvent = COMBOBOX_CMBCCQCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;

                            case COMBOBOX_CBACTTYPE:
                                BubbleEvent = COMBOBOX_CBACTTYPE_COMBOSELECT_EVENT_AFTER(pVal);
                                break;

                            case COMBOBOX_CBSIGCAT:
                                // The signature category combo reloads its query list through the
                                // handler named for CBSCHCAT.
                                BubbleEvent = COMBOBOX_CBSCHCAT_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_SRULESMTX:
                                BubbleEvent = MATRIX_SRULESMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case BoEventTypes.et_FORM_CLOSE:
                        // Release nulls the UI fields, so OnFormClose must run first, and nothing
                        // after this line may use a control field.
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
        /// Only shows a status bar warning. The caller cancels the event and selects the child.
        /// </summary>
        private void ShowChildMessage(string type)
        {
            SBO_Application.StatusBar.SetText("There is a " + type + " form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }
        #endregion

        /// <summary>
        /// Name of the configuration user table as returned by UDTComplianceHelper. UserTables.Item
        /// takes it without the "@" that the SQL text elsewhere puts in front.
        /// </summary>
        private string UDT_PORTAL_CONFIG
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG");
            }
        }

        /// <summary>
        /// Roles table name, used only in the SQL built by PopulateControls, where "@" is prefixed.
        /// </summary>
        private string UDT_PORTAL_USER_ROLES
        {
            get
            {
                return UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES");
            }
        }

        #region PopulateControls
        /// <summary>
        /// Fills the whole form under one Freeze, in a fixed order. The sales-user row and matrix
        /// bindings come first, then the role lists, then either the saved configuration or
        /// defaults, then folder grouping, the load-time data checks (which may open the validation
        /// summary) and the signature options. Any exception stops populating at that point and is
        /// reported; the finally block still unfreezes the form and releases the recordset and user
        /// table.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating welnoTra_QPSetup controls.");

            // Both COM objects are declared outside the try, so the finally block can release
            // whatever was created.
            SAPbobsCOM.Recordset recordSet = null;
            SAPbobsCOM.UserTable table = null;
            StringBuilder sbQry = null;

            try
            {
                //suppress painting of the form
                SboForm.Freeze(true);
                //Add one row
                ddtSalesUs.Rows.Add(1);

                #region Matrixes
                // Bindings must exist before any LoadFromDataSource call below, which
                // SetGLExpenseMapping and LoadSegmentMatchingRulesMatrix make.
                BindMatrixes();
                //Add one row
                this.SboForm.DataSources.DataTables.Item("dtOrderL").Rows.Add(1);
                // The Dummy field is made visible so it can take focus whenever other controls are
                // disabled.
                itmDummy.Visible = true;
                #endregion

                #region Main
                // GetByKey positions the table on the configuration row. When there is no row, xml
                // stays empty and the defaults branch below runs.
                table = this.SBO_Company.UserTables.Item(this.UDT_PORTAL_CONFIG);
                string xml = string.Empty;
                if (table.GetByKey("ZQPCFG1"))
                    xml = table.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();

                #region Detail View Setting
                // Each role combo starts with a blank entry, so no role can be chosen.
                cLmtRptCb.ValidValues.Add(string.Empty, string.Empty);
                cRptVwAdm.ValidValues.Add(string.Empty, string.Empty);
                // The finished text reads SELECT "Code", "Name" FROM "@<roles table>" WHERE
                // "U_ApplicationID" = 'ZQP' OR "U_ApplicationID" IS NULL, which offers roles for
                // this application and roles tied to none.
                sbQry = new StringBuilder();
                sbQry.Append("SELECT \"Code\", \"Name\" FROM \"@");
                sbQry.Append(UDT_PORTAL_USER_ROLES);
                sbQry.Append("\" WHERE \"");
                sbQry.Append(UDF_APPLICATIONID);
                sbQry.Append("\" = '");
                sbQry.Append("ZQP");
                sbQry.Append("' OR \"");
                sbQry.Append(UDF_APPLICATIONID);
                sbQry.Append("\" IS NULL");
                // GetNewRecordSet is called on the base type itself; the recordset is released in
                // the finally block.
                recordSet = melreTro.v33ParentSboForm.GetNewRecordSet();
                recordSet.DoQuery(sbQry.ToString());
                recordSet.MoveFirst();
                while (!recordSet.EoF)
                {
                    string key = recordSet.Fields.Item("Code").Value.ToString();
                    string text = recordSet.Fields.Item("Name").Value.ToString();
                    // Both combos receive the same role list, with Code as value and Name as
                    // description.
                    cLmtRptCb.ValidValues.Add(key, text);
                    cRptVwAdm.ValidValues.Add(key, text);
                    recordSet.MoveNext();
                }

                //Grouping the Option button
                ooptCCQuery.GroupWith("optCCUser");
                // The grouping is chained: optCCQuery joins optCCUser's group and optNSeries joins
                // optCCQuery's, so all three form one exclusive group.
                ooptNSeries.GroupWith("optCCQuery");

                // With saved XML, every control is set from it, and each boolean becomes "Y" or
                // "N" in its flag source.
                if (!string.IsNullOrEmpty(xml))
                {
                    QueryPortalConfig portalConfig = QueryPortalConfig.Deserialize(xml);

                    uEnbSslDS.Value = portalConfig.SMTP_EnableSSL ? "Y" : "N";
                    uLstViewDS.Value = portalConfig.DisplayLastViewed ? "Y" : "N";
                    uResetPWDS.Value = portalConfig.ForgotPassword ? "Y" : "N";
                    uEnSSO.Value = portalConfig.EnableSSO ? "Y" : "N";
                    uRptViewDS.Value = portalConfig.AllowLayoutEdit ? "Y" : "N";
                    eWebAddress.Value = portalConfig.WebPortalAddress;
                    // SaveSettings saves roles by Name, so they are selected here by description.
                    // DisplayDesc makes the combo show the Name rather than the Code.
                    cLmtRptCb.Select(portalConfig.LayoutEditRole, BoSearchKey.psk_ByDescription);
                    itmLmtRptCb.DisplayDesc = true;
                    cRptVwAdm.Select(portalConfig.ViewAdminRole, BoSearchKey.psk_ByDescription);
                    itmRptVwAdm.DisplayDesc = true;
                    // Enables the role combos only when uRptViewDS, set just above, is "Y".
                    SetReportViewSettingsActive();
                    eDftFrom.Value = portalConfig.DefaultFromEmail;
                    eSmtp.Value = portalConfig.SMTP;
                    eUserName.Value = portalConfig.SMTP_User;
                    ePassword.Value = portalConfig.SMTP_Password;
                    eDomain.Value = portalConfig.SMTP_Domain;
                    ePort.Value = portalConfig.SMTP_Port;
                    uEEmailDS.Value = portalConfig.NotifyApprover ? "Y" : "N";
                    uEmailDS.Value = portalConfig.ApproverEmail;
                    uReqMRDS.Value = portalConfig.RequireMgrRApproval ? "Y" : "N";
                    uReqMMRDS.Value = portalConfig.RequireMMRApproval ? "Y" : "N";
                    uReqMCDS.Value = portalConfig.RequireMgrCApproval ? "Y" : "N";
                    uReqMMCDS.Value = portalConfig.RequireMMCApproval ? "Y" : "N";
                    // Amounts are turned into text with the current culture, and SaveSettings
                    // parses them back with Convert.ToDecimal under the same culture.
                    uAmtMRDS.Value = portalConfig.MgrRApprovalAmnt.ToString();
                    uAmtMMRDS.Value = portalConfig.MMRApprovalAmnt.ToString();
                    uAmtMCDS.Value = portalConfig.MgrCApprovalAmnt.ToString();
                    uAmtMMCDS.Value = portalConfig.MMCApprovalAmnt.ToString();
                    uEnbCreDS.Value = portalConfig.AllowCompCreditCards ? "Y" : "N";
                    uEnbERDS.Value = portalConfig.AllowExpenseRequest ? "Y" : "N";
                    uEnbECDS.Value = portalConfig.AllowExpenseClaims ? "Y" : "N";
                    uEPrjTSDS.Value = portalConfig.AllowProjectTrackSupp ? "Y" : "N";
                    // The simple method is always on, matching SaveSettings, which always stores
                    // GLAMethodSimple as true.
                    uSimpleDS.Value = "Y";
                    uGLSegDS.Value = portalConfig.GLAMethodGLSeg ? "Y" : "N";
                    uCCDimDS.Value = portalConfig.GLAMethodCCDim ? "Y" : "N";
                    uEnCCImp.Value = portalConfig.AllowCreditCardImp ? "Y" : "N";
                    uEnCCEUsr.Value = portalConfig.AllowCCEndUser ? "Y" : "N";

                    // Credit card import starts out enabled on the form, so only the off case
                    // needs action.
                    if (uEnCCImp.Value != "Y")
                    {
                        EnableDisbleCreditCardImport(false);
                    }

                    // The view cache must be built before SetGLExpenseMapping, which looks up
                    // saved rules in it. The "LoadEvent" argument keeps
                    // LoadSegmentMatchingRulesMatrix from copying from the still empty cache;
                    // SetGLExpenseMapping then fills both tables and sets OrgSource.
                    LoadAllSegmentDimension();
                    LoadSegmentMatchingRulesMatrix("LoadEvent");
                    SetGLExpenseMapping(portalConfig);

                    if (uEnbERDS.Value != "Y")
                    {
                        EnableDisbleExpRequests(false);
                    }

                    if (uEnbECDS.Value != "Y")
                    {
                        EnableDisbleExpClaims(false);
                    }

                    // The series list must be loaded before a saved series can be selected below.
                    LoadNumberingSeriesCombo(ccmbNSeries, itmcmbNSeries);

                    // The checks run in this order, so the series option wins if both flags were
                    // saved as true: UseSeriesNextCardCode true gives "3" even when
                    // UseQueryNextCardCode is also true.
                    if (portalConfig.UseSeriesNextCardCode)
                    {
                        uEnCCQuery.Value = "3";
                    }
                    else if (portalConfig.UseQueryNextCardCode)
                    {
                        uEnCCQuery.Value = "2";
                    }
                    else
                    {
                        uEnCCQuery.Value = "1";
                    }

                    // Loading the categories selects their blank first entry, which the query
                    // branch below replaces.
                    LoadCardCodeQueryCategoryCombo(ccmbCCQCat, itmcmbCCQCat);

                    // Query method: the category and query combos are enabled and the series combo
                    // disabled. Focus goes to Dummy first, so the series combo does not hold focus
                    // when it is disabled.
                    if (portalConfig.UseQueryNextCardCode)
                    {
                        itmcmbCCQCat.Enabled = true;
                        itmcmbCCQuery.Enabled = true;
                        eDummy.Active = true;
                        itmcmbNSeries.Enabled = false;

                        // The value is saved as "<category>/<query>", so "Sales/NextCode" splits
                        // into "Sales" and "NextCode". A value with no slash has no index 1, and
                        // the resulting exception ends populating with "Error populating form".
                        string[] sSubStr = portalConfig.QueryNextCardCode.Split('/');

                        // The table keeps the category with the prefix put back, the form in which
                        // the combo lists it.
                        ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_CCQUERYCAT, 0, B1WEBAPI_PREFIX + sSubStr[0]);

                        // SaveSettings strips "B1WebAPI_" from the category description. A
                        // category named "B1WebAPI_Sales" was saved as "Sales" and gets the prefix
                        // back here. One named exactly "B1WebAPI" had no "B1WebAPI_" to strip, so
                        // it is matched as saved.
                        if (sSubStr[0] == B1WEBAPI_PREFIX.Substring(0, B1WEBAPI_PREFIX.Length - 1))
                        {
                            ccmbCCQCat.Select(sSubStr[0], BoSearchKey.psk_ByDescription);
                        }
                        else
                        {
                            ccmbCCQCat.Select(B1WEBAPI_PREFIX + sSubStr[0], BoSearchKey.psk_ByDescription);
                        }

                        // The query list depends on the category's value, its CategoryId, so it is
                        // loaded only after the category is selected; the saved query is then
                        // matched by name.
                        LoadCardCodeQueryNameCombo(ccmbCCQCat.Selected.Value, ccmbCCQuery, itmcmbCCQuery);
                        ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_CCQUERY, 0, sSubStr[1]);
                        ccmbCCQuery.Select(sSubStr[1], BoSearchKey.psk_ByDescription);
                    }
                    else if (portalConfig.UseSeriesNextCardCode)
                    {
                        itmcmbNSeries.Enabled = true;
                        eDummy.Active = true;
                        itmcmbCCQCat.Enabled = false;
                        itmcmbCCQuery.Enabled = false;
                        // The series is matched by value, which is the Series number the combo
                        // stores as its Code.
                        int nSeries = portalConfig.SeriesNextCardCode;
                        ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_NSERIES, 0, nSeries);
                        ccmbNSeries.Select(nSeries.ToString(), BoSearchKey.psk_ByValue);
                    }
                    else
                    {
                        // User method: there is nothing to select, so all three combos are
                        // disabled after focus moves to Dummy.
                        ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_CCQUERY, 0, string.Empty);
                        eDummy.Active = true;
                        itmcmbCCQCat.Enabled = false;
                        itmcmbCCQuery.Enabled = false;
                        itmcmbNSeries.Enabled = false;
                    }

                    // The task mail flag and map key are restored whichever card code method is
                    // saved.
                    uEnTaskMail.Value = portalConfig.SendEmailWhenTaskAssigned ? "Y" : "N";
                    ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_MAPQUESTKEY, 0, portalConfig.MapQuestAPIKey);
                }
                else
                {
                    // Defaults for a company with no saved configuration: expense requests and
                    // claims on, credit card import off, card code by user, no task mail and no
                    // map key.
                    uEnbERDS.Value = "Y";
                    uEnbECDS.Value = "Y";
                    uEnCCImp.Value = "N";
                    uEnCCEUsr.Value = "N";
                    LoadCardCodeQueryCategoryCombo(ccmbCCQCat, itmcmbCCQCat);
                    ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_CCQUERY, 0, string.Empty);
                    itmcmbCCQCat.Enabled = false;
                    itmcmbCCQuery.Enabled = false;
                    uEnCCQuery.Value = "1";
                    uEnTaskMail.Value = "N";
                    ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_MAPQUESTKEY, 0, string.Empty);

                    LoadNumberingSeriesCombo(ccmbNSeries, itmcmbNSeries);
                    ddtSalesUs.SetValue(DATACOLUMN_DTSALESUS_NSERIES, 0, string.Empty);
                    itmcmbNSeries.Enabled = false;
                }

                // Grouping with General makes these folders behave as tabs of one set, and the
                // form opens on the General tab.
                fEmailSetup.GroupWith(FOLDER_GENERAL);
                fReportView.GroupWith(FOLDER_GENERAL);
                fGeneral.Select();

                // This load-time call creates the oDTValidate table that later calls reuse. It
                // opens the validation summary when any expense type or user lacks required
                // values.
                ValidateDataAssumptions(true, null, false);

                // Signature options are read from the configuration returned by
                // QPConfigUtils.GetEPConfig, not from the object deserialized above, and are
                // applied even when no XML was saved.
                QueryPortalConfig EPConfig = melriNex.Utils.QPConfigUtils.GetEPConfig(SBO_Company);
                LoadSignatureToCaptureOptions(EPConfig);

                #endregion

                // Filling the controls can move the form into update mode, so it is reset to OK
                // mode and the form opens unchanged. Any other mode is left as it is.
                SboForm.Mode = (SboForm.Mode == BoFormMode.fm_UPDATE_MODE) ? BoFormMode.fm_OK_MODE : SboForm.Mode;
                #endregion
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                //Resume painting of the form
                SboForm.Freeze(false);

                // Released here on every path, including after an exception.
                if (recordSet != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
                    recordSet = null;
                }

                if (table != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                    table = null;
                }

                sbQry = null;
            }
        }
        #endregion

        #region Signature To Capture

        /// <summary>
        /// Load Signature To Capture Options
        /// </summary>
        /// <param name="config">Cofig Object</param>
        private void LoadSignatureToCaptureOptions(QueryPortalConfig config)
        {
            // Sets the signature flags, the help text and the enabled state, then fills each combo
            // before restoring its saved value. The subject list depends on the selected activity
            // type and the query list on the selected category, so each dependent list is loaded
            // only after its parent combo has been set.
            uEnSigCap.Value = config.EnableSignatureCapture ? "Y" : "N";
            uEnCash.Value = config.EnableAcceptCashOnDelivery ? "Y" : "N";

            // Fixed guidance for the schedule query, shown in a text field on the form.
            eTxtDesc.Value = "1st column must be the text name/description of the delivery type (UPS, Van 1, etc). By default this comes from the TrnspName field on the OSHP table.\r\n" +
                "This column does not appear on the report screen as it is hidden and is used to populate the drop down.\r\n\r\n" +
                "There must be a column named 'Signed' somewhere in the query which must have the values 'Yes' and 'No' to indicate if the delivery has been signed for.";

            // Must follow the two flag assignments, because it reads uEnSigCap.
            EnableDisableSignatureToCapture();

            // Activity types come from a named query run by ControlHelper. Nothing is restored
            // when no type was saved.
            ControlHelper.LoadComboBoxFromQueryName(this.SBO_Company, ccbActType,
                "welnoTra_QPSetup_LoadActivityTypes", true);

            // The activity type is restored when one is saved.
            if (!String.IsNullOrEmpty(config.ActivityType))
            {
                ControlHelper.SetComboBoxDefault(this.SBO_Company, ccbActType,
                    config.ActivityType, BoSearchKey.psk_ByValue);
            }

            // Loads subjects for whatever type is now selected, or clears the list when none is
            // selected.
            LoadActivitySubjectByType();

            if (!String.IsNullOrEmpty(config.DefaultSubject))
            {
                ControlHelper.SetComboBoxDefault(this.SBO_Company, ccbDefSub,
                    config.DefaultSubject, BoSearchKey.psk_ByValue);
            }

            ControlHelper.LoadComboBoxFromQueryName(this.SBO_Company, ccbSigCat,
                "welnoTra_QPSetup_LoadQryCategories", true, "Code", "Name", false);

            if (!string.IsNullOrEmpty(config.ScheduleQueryCategory))
            {
                // The category is saved without the "B1WebAPI_" prefix, so the prefix is added
                // back before the value is matched: "Sales" is looked up as "B1WebAPI_Sales".
                string sCat = !string.IsNullOrEmpty(config.ScheduleQueryCategory) ? string.Format("{0}{1}", 
                    B1WEBAPI_PREFIX, config.ScheduleQueryCategory) : string.Empty;

                ControlHelper.SetComboBoxDefault(this.SBO_Company, ccbSigCat,
                sCat, BoSearchKey.psk_ByValue);
            }

            // Loads the queries of the selected category, found by the category's description.
            LoadCategoryQueries();

            if (!String.IsNullOrEmpty(config.ScheduleQuery))
            {
                ControlHelper.SetComboBoxDefault(this.SBO_Company, ccbSigQuery,
                    config.ScheduleQuery, BoSearchKey.psk_ByValue);
            }
        }

        private void EnableDisableSignatureToCapture()
        {
            // Clicking the map key field moves focus off any of the combos about to be disabled.
            itmtxtMapQ.Click(SAPbouiCOM.BoCellClickType.ct_Regular);

            // All five dependents follow the same flag, so they are enabled together and disabled
            // together.
            itmchkEnCash.Enabled = uEnSigCap.Value == "Y";
            itmcbActType.Enabled = uEnSigCap.Value == "Y";
            itmcbDefSub.Enabled = uEnSigCap.Value == "Y";
            itmcbSigCat.Enabled = uEnSigCap.Value == "Y";
            itmcbSigQuery.Enabled = uEnSigCap.Value == "Y";
        }

        #endregion

        #region Detail View Setting
        /// <summary>
        /// SetReportViewSettingsActive
        /// </summary>
        private void SetReportViewSettingsActive()
        {
            // Enables both role combos only when uRptViewDS is "Y". The change is made under a
            // freeze, and an exception goes to dorneNoMenuOption.HandleException with an empty
            // message.
            log.Debug("SetReportViewSettingsActive");

            try
            {
                SboForm.Freeze(true);

                itmLmtRptCb.Enabled = uRptViewDS.Value == "Y";
                itmRptVwAdm.Enabled = uRptViewDS.Value == "Y";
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
        #endregion

        #region SetPaneLevel
        /// <summary>
        /// SetPaneLevel
        /// </summary>
        private void SetPaneLevel(String ItemUID)
        {
            // Maps each folder UID to the pane level its items were laid out on: General 1, report
            // view 2, email 3, expense setup 5, GL mapping 6, sales user 7. Any other UID leaves
            // the pane level unchanged, which is what happens for every non-folder press routed
            // here.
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
                    case FOLDER_EXPPSETUP:
                        SboForm.PaneLevel = 5;
                        break;
                    case FOLDER_EXPGL:
                        SboForm.PaneLevel = 6;
                        break;
                    case FOLDER_SALESUSER:
                        SboForm.PaneLevel = 7;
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
        #endregion

        #region KeySaveSettings
        /// <summary>
        /// Saves the form into the configuration row. It starts from the stored object so that
        /// properties not on this form keep their values, then checks that the chosen card code
        /// method has its inputs and asks before any source change that would clear data. It then
        /// copies every control into the object, writes it back, runs the clearing statements and
        /// finally asks the site to reload. A failed check or a declined prompt returns without
        /// writing anything.
        /// </summary>
        private void SaveSettings()
        {
            log.Debug("SaveSettings");

            SAPbobsCOM.UserTable table = null;
            // The user table is fetched before the try, so the finally block always has it to
            // release.
            table = this.SBO_Company.UserTables.Item(this.UDT_PORTAL_CONFIG);
            string sSQLSegDim1 = string.Empty;
            string sSQLSegDim2 = string.Empty;
            // Set only when the user confirms a source change that clears data.
            bool bIsChangeSource = false;
            try
            {
                QueryPortalConfig portalConfig = new QueryPortalConfig();

                // Without a row, or with an empty field, the new default object is used.
                if (table.GetByKey("ZQPCFG1"))
                {
                    string xml = table.UserFields.Fields.Item(UDF_ZED_CONFIG).Value.ToString();
                    if (!string.IsNullOrEmpty(xml))
                    {
                        portalConfig = QueryPortalConfig.Deserialize(xml);
                    }
                }

                string sCatName = string.Empty;
                // Stored names drop the prefix: a category described as "B1WebAPI_Sales" becomes
                // "Sales".
                if (ccmbCCQCat.Selected != null)
                    sCatName = ccmbCCQCat.Selected.Description.Replace(B1WEBAPI_PREFIX, string.Empty);

                string sQueryName = string.Empty;
                if (ccmbCCQuery.Selected != null)
                    sQueryName = ccmbCCQuery.Selected.Description;

                string sNSeries = string.Empty;
                // The series is taken by value, which is the Series number.
                if (ccmbNSeries.Selected != null)
                    sNSeries = ccmbNSeries.Selected.Value;

                #region Validations
                // Method "3" with no series selected is rejected, and so is "2" with either the
                // category or the query missing. The message is shown, the Sales User tab is
                // opened, nothing is saved and the form stays open.
                if (uEnCCQuery.Value == "3" && sNSeries == string.Empty)
                {
                    this.SBO_Application.MessageBox("Numbering Series information missing. If the use of a numbering series to determine a new Card Code is enabled at Sales User tab, all numbering series related fields are required. Please enter the required information and try again");
                    itmSalesUser.Click();
                }
                else if (uEnCCQuery.Value == "2" && (sCatName == string.Empty || sQueryName == string.Empty))
                {
                    this.SBO_Application.MessageBox("Query information missing. If the use of a user query to determine a new Card Code is enabled at Sales User tab, all query related fields are required. Please enter the required information and try again");
                    itmSalesUser.Click();
                }
                else
                {
                    #region Change Source Event
                    // ValidateSourceChanges returns false when some rule's source changed in a way
                    // that clears stored values, and it fills both UPDATE statements. Answering No
                    // returns with nothing saved.
                    if (!ValidateSourceChanges(ref sSQLSegDim1, ref sSQLSegDim2))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("You have made changes to the configuration which will result in the removal of data currently assigned at the expense type and\\or user level.  If you continue this data will not be retrievable.");
                        sb.Append(Environment.NewLine);
                        sb.Append(" Are you sure you wish to proceed?? ");

                        // Button 1 is "Yes".
                        if (this.SBO_Application.MessageBox(sb.ToString(), 2, "Yes", "No") == 1)
                        {
                            bIsChangeSource = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    #endregion
                    // From here on every property is overwritten from the form, except the roles
                    // while layout editing is off and the series while it is blank.
                    portalConfig.ForgotPassword = uResetPWDS.Value == "Y";
                    portalConfig.EnableSSO = uEnSSO.Value == "Y";
                    portalConfig.WebPortalAddress = eWebAddress.Value;
                    portalConfig.AllowLayoutEdit = uRptViewDS.Value == "Y";

                    // The roles are updated only while layout editing is allowed; otherwise the
                    // stored roles from the loaded object are kept.
                    if (portalConfig.AllowLayoutEdit)
                    {
                        portalConfig.LayoutEditRole = cLmtRptCb.Selected == null ? string.Empty : cLmtRptCb.Selected.Description;
                        portalConfig.ViewAdminRole = cRptVwAdm.Selected == null ? string.Empty : cRptVwAdm.Selected.Description;
                    }

                    portalConfig.DisplayLastViewed = uLstViewDS.Value == "Y";

                    #region Email Setup
                    // Email fields are copied as typed; the port stays text, since SMTP_Port takes
                    // the field value directly.
                    portalConfig.DefaultFromEmail = eDftFrom.Value;
                    portalConfig.SMTP = eSmtp.Value;
                    portalConfig.SMTP_User = eUserName.Value;
                    portalConfig.SMTP_Password = ePassword.Value;
                    portalConfig.SMTP_Domain = eDomain.Value;
                    portalConfig.SMTP_Port = ePort.Value;
                    portalConfig.SMTP_EnableSSL = uEnbSslDS.Value == "Y";
                    portalConfig.NotifyApprover = uEEmailDS.Value == "Y";
                    portalConfig.ApproverEmail = uEmailDS.Value;
                    portalConfig.RequireMgrRApproval = uReqMRDS.Value == "Y";
                    portalConfig.RequireMMRApproval = uReqMMRDS.Value == "Y";
                    portalConfig.RequireMgrCApproval = uReqMCDS.Value == "Y";
                    portalConfig.RequireMMCApproval = uReqMMCDS.Value == "Y";
                    // Convert.ToDecimal parses with the current culture. An empty or non-numeric
                    // amount throws, and the save is abandoned with "Unable to save settings."
                    // before anything is written.
                    portalConfig.MgrRApprovalAmnt = Convert.ToDecimal(uAmtMRDS.Value);
                    portalConfig.MMRApprovalAmnt = Convert.ToDecimal(uAmtMMRDS.Value);
                    portalConfig.MgrCApprovalAmnt = Convert.ToDecimal(uAmtMCDS.Value);
                    portalConfig.MMCApprovalAmnt = Convert.ToDecimal(uAmtMMCDS.Value);
                    portalConfig.AllowCompCreditCards = uEnbCreDS.Value == "Y";
                    portalConfig.AllowExpenseRequest = uEnbERDS.Value == "Y";
                    portalConfig.AllowExpenseClaims = uEnbECDS.Value == "Y";
                    portalConfig.AllowProjectTrackSupp = uEPrjTSDS.Value == "Y";

                    //Simple is always activate method
                    portalConfig.GLAMethodSimple = true;
                    portalConfig.GLAMethodGLSeg = uGLSegDS.Value == "Y";
                    portalConfig.GLAMethodCCDim = uCCDimDS.Value == "Y";
                    portalConfig.AllowCreditCardImp = uEnCCImp.Value == "Y";
                    portalConfig.AllowCCEndUser = uEnCCEUsr.Value == "Y";
                    #endregion

                    #region Signature To Capture
                    // Signature settings come from their data sources, so they hold what
                    // LoadSignatureToCaptureOptions restored unless the user changed it.
                    portalConfig.EnableSignatureCapture = uEnSigCap.Value == "Y";
                    portalConfig.EnableAcceptCashOnDelivery = uEnCash.Value == "Y";
                    portalConfig.ActivityType = uDSActType.Value;
                    portalConfig.DefaultSubject = uDSDefSub.Value;
                    // The saved category drops the prefix, the reverse of
                    // LoadSignatureToCaptureOptions: "B1WebAPI_Sales" is saved as "Sales".
                    portalConfig.ScheduleQueryCategory = !string.IsNullOrEmpty(uDSSigQueryCat.Value) ? 
                        uDSSigQueryCat.Value.Replace(B1WEBAPI_PREFIX, string.Empty) : string.Empty;
                    portalConfig.ScheduleQuery = uDSSigQuery.Value;
                    #endregion

                    #region Card code from numbering series
                    portalConfig.UseQueryNextCardCode = uEnCCQuery.Value == "2";
                    // Written whatever the method; with nothing selected the value is just "/".
                    // PopulateControls splits it on the slash only when the query method is on.
                    portalConfig.QueryNextCardCode = sCatName + "/" + sQueryName;
                    portalConfig.SendEmailWhenTaskAssigned = uEnTaskMail.Value == "Y";
                    portalConfig.MapQuestAPIKey = ddtSalesUs.GetValue(DATACOLUMN_DTSALESUS_MAPQUESTKEY, 0).ToString();
                    // With method "1" both flags end up false, which PopulateControls reads back
                    // as the user option.
                    portalConfig.UseSeriesNextCardCode = uEnCCQuery.Value == "3";

                    // A blank series leaves the previously saved SeriesNextCardCode untouched.
                    // Convert.ToInt16 accepts -32768 to 32767; a larger number throws and the save
                    // is abandoned.
                    if (ddtSalesUs.GetValue(DATACOLUMN_DTSALESUS_NSERIES, 0).ToString().Trim() != string.Empty)
                    {
                        portalConfig.SeriesNextCardCode = Convert.ToInt16(ddtSalesUs.GetValue(DATACOLUMN_DTSALESUS_NSERIES, 0).ToString().Trim());
                    }
                    #endregion

                    // Pushes any values edited in the matrix into dtSMRules before the rows are
                    // read.
                    mSRulesMtx.FlushToDataSource();

                    // The saved list is rebuilt from dtSMRules alone, so rules for segments or
                    // dimensions whose checkbox is off are dropped. ValueDes and OrgSource are not
                    // stored; ValueDes is looked up again on load.
                    portalConfig.ExpenseGLMapping.SegDimMappingRule.RemoveAll(p=>true);

                    for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                    {
                        QueryPortalConfig.SegDimMappingRuleElement mappingRule = new QueryPortalConfig.SegDimMappingRuleElement();
                        mappingRule.Code = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString();
                        mappingRule.Type = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString();
                        mappingRule.SegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, i).ToString();
                        mappingRule.Source = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString();
                        mappingRule.Rule = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString();
                        mappingRule.Value = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_VALUE, i).ToString();
                        portalConfig.ExpenseGLMapping.SegDimMappingRule.Add(mappingRule);
                    }

                    int lRetCode = 0;

                    // GetByKey is repeated to position the table on the row for Update. With no
                    // row yet, a new one is added with Code and Name "ZQPCFG1".
                    if (table.GetByKey("ZQPCFG1"))
                    {
                        table.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = QueryPortalConfig.Serialize(portalConfig);
                        lRetCode = table.Update();
                    }
                    else
                    {
                        table.Code = "ZQPCFG1";
                        table.Name = "ZQPCFG1";
                        table.UserFields.Fields.Item(UDF_ZED_CONFIG).Value = QueryPortalConfig.Serialize(portalConfig);
                        lRetCode = table.Add();
                    }

                    // A non-zero return becomes an exception carrying the DI API's last error
                    // text, and the clearing and reload steps are skipped.
                    if (lRetCode != 0)
                    {
                        var sErrMsg = string.Empty;
                        SBO_Company.GetLastError(out lRetCode, out sErrMsg);
                        throw new Exception(sErrMsg);
                    }

                    // Stored values are cleared only after the configuration has been written,
                    // only when the user confirmed, and only when both statements were built. If
                    // clearing fails, the saved configuration stays as written.
                    if (bIsChangeSource && (sSQLSegDim1.Trim() != "" && sSQLSegDim2.Trim() != ""))
                    {
                        ClearDataExpenseTypeUser(sSQLSegDim1, sSQLSegDim2);
                    }

                    // A failed reload does not undo the save. The question only decides whether
                    // the form closes, and "No" leaves it open.
                    if (ReloadPortalOnlineConfig(portalConfig.WebPortalAddress))
                    {
                        dorneNoMenuOption.ShowMessage("Site configuration successfully refreshed.");
                        CloseForm();
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Unable to reset site configuration automatically. Please review the Web Address field in the General tab.");
                        sb.Append(Environment.NewLine);
                        sb.Append("Save configuration anyway? ");
                        int answer = this.SBO_Application.MessageBox(sb.ToString(), 2, "Yes", "No");
                        if(answer == 1)
                            CloseForm();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                dorneNoMenuOption.HandleException("Unable to save settings.", ex);
            }
            finally
            {
                if (table != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(table);
                    table = null;
                }
            }
        }
        #endregion

        #region Control Events for Enable\Disble Methods
        /// <summary>
        /// Switches the request review checkbox and e-mail field for both review levels together;
        /// the expense request checkbox itself is not affected.
        /// </summary>
        private void EnableDisbleExpRequests(bool bAction)
        {
            itmRMERChk.Enabled = bAction;                   //CheckBox: Require Manger Review for Requests
            itmRMERTxt.Enabled = bAction;                   //EditText: email Text box for review

            itmRMMERChk.Enabled = bAction;                  //CheckBox: Require Mid Manger Review for Requests
            itmRMMERTxt.Enabled = bAction;                  //EditText: email Text box for review
        }

        /// <summary>
        /// Switches the claim review checkboxes, the e-mail copy checkbox and both claim review
        /// e-mail fields together.
        /// </summary>
        private void EnableDisbleExpClaims(bool bAction)
        {
            itmRMECChk.Enabled = bAction;                   //CheckBox: Require Manger Review for Claims
            itmRMMECChk.Enabled = bAction;                  //CheckBox: Require Mid Manger Review for Claims
            itmECCECChk.Enabled = bAction;                  //CheckBox: Allow email copies

            itmRMECTxt.Enabled = bAction;                   //EditText: email Text box for review
            itmRMMECTxt.Enabled = bAction;                  //EditText: email Text box for review
        }
        #endregion

        #region ReloadPortalConfig
        /// <summary>
        /// Sends a GET to the site's reset handler and returns true only for status 200 with status
        /// description "OK" in any letter case. Any exception, including one for a non-success
        /// status or a URL that cannot be parsed, is logged and gives false. An empty address
        /// leaves only the relative handler path, which WebRequest.Create rejects.
        /// </summary>
        private bool ReloadPortalOnlineConfig(string URL)
        {
            log.Debug("ReloadPortalOnlineConfig");

            try
            {
                System.Net.HttpWebRequest wrGETURL;
                wrGETURL = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL + RESET_HANDLER_ADDRESS);

                var objResponse = (System.Net.HttpWebResponse)wrGETURL.GetResponse();
                objResponse.Close();
                if (objResponse.StatusCode == System.Net.HttpStatusCode.OK && objResponse.StatusDescription.ToUpper() == "OK")
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Handles what the per-control dispatch does not: any other press is treated as a possible
        /// folder change, and a click on Dummy refreshes the role combos. It always lets the event
        /// continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED:
                    SetPaneLevel(pVal.ItemUID);
                    break;

                case BoEventTypes.et_CLICK:
                    if (pVal.ItemUID == EDITTEXT_DUMMY)
                        SetReportViewSettingsActive();
                    break;
            }
            BubbleEvent = true;
        }

        #region COMBOBOX_CMBCCQUERY
        /// <summary>
        /// COMBOBOX_CMBCCQCAT_COMBOSELECT_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool COMBOBOX_CMBCCQCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            // Reloads the query combo for the category's value, its CategoryId; the caller has
            // already blanked the stored query.
            log.Debug("COMBOBOX_CMBCCQCAT_COMBOSELECT_EVENT_AFTER");

            LoadCardCodeQueryNameCombo(ccmbCCQCat.Selected.Value.ToString(), ccmbCCQuery, itmcmbCCQuery);

            return true;
        }
        #endregion

        #region COMBOBOX_CBACTTYPE
        /// <summary>
        /// COMBOBOX_CBACTTYPE_COMBOSELECT_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool COMBOBOX_CBACTTYPE_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            // Reloads the subject list for the new activity type under a freeze. An error is
            // reported and returned as false.
            try
            {
                SboForm.Freeze(true);
                LoadActivitySubjectByType();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error selecting activity type", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadActivitySubjectByType()
        {
            if (ccbActType.Selected == null || string.IsNullOrEmpty(ccbActType.Selected.Value))
            {
                ControlHelper.ClearValidValues(ccbDefSub);
            }
            else
            {
                // The list is emptied first, as restoring a saved type loads it through the combo
                // select event before the form loads it again.
                ControlHelper.ClearValidValues(ccbDefSub);
                // GetResourceQuery is given a HANA flag so it can return the matching dialect. The
                // query takes the activity type as its single placeholder.
                string sQuery = QueryHelper.GetResourceQuery("welnoTra_QPSetup_LoadActivitySubjectsByType", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                ControlHelper.LoadComboBoxFromQuery(this.SBO_Company, ccbDefSub,
                    string.Format(sQuery, EscapeSqlValue(ccbActType.Selected.Value)), true);
            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote for use inside a quoted SQL literal, so O'Neil becomes
            // O''Neil. Null stays null, which string.Format renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region COMBOBOX_CBSCHCAT
        /// <summary>
        /// COMBOBOX_CBSCHCAT_COMBOSELECT_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool COMBOBOX_CBSCHCAT_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            // Reloads the signature query list for the newly selected category under a freeze.
            try
            {
                SboForm.Freeze(true);
                LoadCategoryQueries();
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error selecting schedule query categories", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadCategoryQueries()
        {
            // An empty category description clears the query list. Otherwise queries are loaded by
            // the category's name, with the Code and Name columns as value and description.
            if (string.IsNullOrEmpty(ccbSigCat.Selected.Description))
            {
                ControlHelper.ClearValidValues(ccbSigQuery);
            }
            else
            {
                string sQuery = QueryHelper.GetResourceQuery("welnoTra_QPSetup_LoadQryByCat", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                ControlHelper.LoadComboBoxFromQuery(this.SBO_Company, ccbSigQuery,
                    string.Format(sQuery, EscapeSqlValue(ccbSigCat.Selected.Description)), true, "Code", "Name");
            }
        }
        #endregion

        #region OPTIONBUTTON_OPTCCUSER
        /// <summary>
        /// OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // The three option BEFORE handlers only log and let the press go ahead.
            log.Debug("OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // User method: all three combos are cleared and disabled, and focus goes to Dummy
            // before any of them is disabled.
            log.Debug("OPTIONBUTTON_OPTCCUSER_PRESSED_EVENT_AFTER");
            SboForm.Freeze(true);
            // Index 0 is the blank entry that each loader adds first, so this clears the
            // selection. A combo that nothing was loaded into has no entry to select.
            if (ccmbCCQCat.ValidValues.Count > 0) ccmbCCQCat.Select(0, BoSearchKey.psk_Index);
            if (ccmbCCQuery.ValidValues.Count > 0) ccmbCCQuery.Select(0, BoSearchKey.psk_Index);
            if (ccmbNSeries.ValidValues.Count > 0) ccmbNSeries.Select(0, BoSearchKey.psk_Index);
            eDummy.Active = true;
            itmcmbCCQCat.Enabled = false;
            itmcmbCCQuery.Enabled = false;
            itmcmbNSeries.Enabled = false;
            SboForm.Freeze(false);

            return true;
        }
        #endregion

        #region OPTIONBUTTON_OPTCCQUERY
        /// <summary>
        /// OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Query method: enables the category and query combos, clears the series combo and
            // disables it once focus has moved.
            log.Debug("OPTIONBUTTON_OPTCCQUERY_PRESSED_EVENT_AFTER");
            SboForm.Freeze(true);
            itmcmbCCQCat.Enabled = true;
            itmcmbCCQuery.Enabled = true;
            if (ccmbNSeries.ValidValues.Count > 0) ccmbNSeries.Select(0, BoSearchKey.psk_Index);
            eDummy.Active = true;
            itmcmbNSeries.Enabled = false;
            SboForm.Freeze(false);
            
            return true;
        }
        #endregion

        #region OPTIONBUTTON_OPTNSERIES
        /// <summary>
        /// OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Series method: enables the series combo, clears the query category and query combos,
            // and disables both.
            log.Debug("OPTIONBUTTON_OPTNSERIES_PRESSED_EVENT_AFTER");
            SboForm.Freeze(true);
            itmcmbNSeries.Enabled = true;
            if (ccmbCCQCat.ValidValues.Count > 0) ccmbCCQCat.Select(0, BoSearchKey.psk_Index);
            if (ccmbCCQuery.ValidValues.Count > 0) ccmbCCQuery.Select(0, BoSearchKey.psk_Index);
            eDummy.Active = true;
            itmcmbCCQCat.Enabled = false;
            itmcmbCCQuery.Enabled = false;
            SboForm.Freeze(false);

            return true;
        }
        #endregion

        #region CHECKBOX_CHKTMAIL
        /// <summary>
        /// CHECKBOX_CHKTMAIL_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_CHKTMAIL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Both task mail handlers only log, under the CHKCCQUERY name, and let the press go
            // ahead.
            log.Debug("CHECKBOX_CHKCCQUERY_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// CHECKBOX_CHKTMAIL_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_CHKTMAIL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKCCQUERY_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region CHECKBOX_PASSWDRST
        /// <summary>
        /// CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Both reset password handlers only log and let the press go ahead.
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_PASSWDRST_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region CHECKBOX_CHECKBOX_CHKSIGCAP
        /// <summary>
        /// CHECKBOX_CHECKBOX_CHKSIGCAP_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_CHECKBOX_CHKSIGCAP_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Refreshes the dependents after the press under a freeze, reading uEnSigCap with the
            // checkbox's new state. Errors are reported and returned as false.
            log.Debug("CHECKBOX_CHECKBOX_CHKSIGCAP_PRESSED_EVENT_AFTER");

            try
            {
                SboForm.Freeze(true);
                EnableDisableSignatureToCapture();                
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

        #region BUTTON_OK
        /// <summary>
        /// BUTTON_OK_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_OK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Runs before the press, and validates only when the GL segment or dimension method is
            // checked. The combination check runs first and the completeness check only if it
            // passes; either failing cancels the press, so no save happens.
            log.Debug("BUTTON_OK_PRESSED_EVENT_BEFORE");
            if (cGLSegChk.Checked || cCCDimChk.Checked)
            {
                if (ValidateSegmentCombination())
                    return ValidateSegDimConfigured();
                else
                    return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region BUTTON_VALCONFBTN
        /// <summary>
        /// BUTTON_VALCONFBTN_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_VALCONFBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Reruns both data checks as a button event, so the summary form opens when any row is
            // reported; the press always goes ahead.
            log.Debug("BUTTON_VALCONFBTN_PRESSED_EVENT_BEFORE");

            ValidateDataAssumptions(false, null, true);

            return true;
        }
        #endregion

        #region BUTTON_CANCEL
        /// <summary>
        /// BUTTON_CANCEL_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_CANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Only logs; closing happens in BUTTON_CANCEL_PRESSED_EVENT_AFTER.
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_BEFORE");
            return true;
        }
        #endregion

        #region CHECKBOX_DISPLASTV
        /// <summary>
        /// CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Both handlers only log; the flag is read in SaveSettings.
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPLASTV_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region CHECKBOX_ENABLESSL
        /// <summary>
        /// CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Both handlers only log; SaveSettings reads the SSL flag from uEnbSslDS.
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_BEFORE");
            return true;
        }

        /// <summary>
        /// CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ENABLESSL_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Control Events
        #region CHECKBOX_ENERCHK
        /// <summary>
        /// CHECKBOX_ENERCHK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENERCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Follows the new checkbox state. Off moves focus to the approver e-mail field and
            // disables the request review controls; on enables them.
            log.Debug("CHECKBOX_ENERCHK_PRESSED_EVENT_AFTER");

            if (!cchEnERChk.Checked)
            {
                itmEPMailTxt.Click();
                EnableDisbleExpRequests(false);
            }
            else
            {
                EnableDisbleExpRequests(true);
            }

            return true;
        }
        #endregion

        #region CHECKBOX_ENECCHK
        /// <summary>
        /// CHECKBOX_ENECCHK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENECCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // The same pattern for claims, using EnableDisbleExpClaims.
            log.Debug("CHECKBOX_ENECCHK_PRESSED_EVENT_AFTER");

            if (!cchEnECChk.Checked)
            {
                itmEPMailTxt.Click();
                EnableDisbleExpClaims(false);
            }
            else
            {
                EnableDisbleExpClaims(true);
            }

            return true;
        }
        #endregion
        #endregion

        #region SetGLExpenseMapping
        /// <summary>
        /// For each saved rule, finds the row with the same Code and Type, first in the view cache
        /// and then in dtSMRules, and copies Source, Rule and Value into both. Rules with no
        /// matching row are skipped, and dtSMRules has rows only for checked methods, so some rules
        /// land only in the cache. OrgSource is set to the saved Source, which later source-change
        /// checks compare against.
        /// </summary>
        private void SetGLExpenseMapping(QueryPortalConfig oConfig)
        {
            log.Debug("SetGLExpenseMapping");
            oConfig.ExpenseGLMapping.SegDimMappingRule.ForEach(delegate(QueryPortalConfig.SegDimMappingRuleElement p)
            {
                int iView = -1;
                for (int i = 0; i < ddtSMRulesView.Rows.Count; i++)
                {
                    // Rows are matched on both Code and Type, because a segment and a dimension
                    // can have the same code.
                    if (ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_CODE, i).ToString() == p.Code &&
                        ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_TYPE, i).ToString() == p.Type)
                    {
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_SOURCE, i, p.Source);
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_RULE, i, p.Rule);
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_VALUE, i, p.Value);

                        // For "Assigned" and "Default" rules the value is a code, so its name is
                        // looked up in the database; for other rules the value itself is shown.
                        if (ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_RULE, i).ToString() == "Assigned" || ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_RULE, i).ToString() == "Default")
                        {
                            ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_VALUEDES, i, GetDefaultValueDescription(i));
                        }
                        else
                        {
                            ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_VALUEDES, i, ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_VALUE, i).ToString());
                        }

                        // Remembering the view row lets the dtSMRules pass reuse its description
                        // without a second database query.
                        iView = i;
                        break;
                    }
                }

                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                {
                    if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString() == p.Code &&
                        ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString() == p.Type)
                    {
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_SOURCE, i, p.Source);
                        // OrgSource starts equal to Source, so nothing counts as changed until the
                        // user edits a rule.
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_ORGSOURCE, i, p.Source);
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_RULE, i, p.Rule);
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUE, i, p.Value);

                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString() == "Assigned" || ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString() == "Default")
                        {
                            // The description is taken from the matching view row found above.
                            ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUEDES, i, iView >= 0 ? ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_VALUEDES, iView).ToString() : string.Empty);
                        }
                        else
                        {
                            ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUEDES, i, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_VALUE, i).ToString());
                        }
                        break;
                    }
                }
            });

            mSRulesMtx.LoadFromDataSource();
        }

        #endregion

        /// <summary>
        /// Looks up the display name of the value stored on view row iDTRow. Type "Seg" selects the
        /// segment query and any other type the dimension query; both receive the row's Code and
        /// Value, quote-escaped, as placeholders 0 and 1. Returns the Name of the first result, or
        /// an empty string when there is no result or the query fails, in which case the error is
        /// also reported.
        /// </summary>
        private string GetDefaultValueDescription(int iDTRow)
        {
            log.Debug("GetDefaultValueDescription");
            string sResult = "";

            SAPbobsCOM.Recordset recordSet = null;
            string sQuery = "";

            try
            {
                if (ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_TYPE, iDTRow).ToString().Trim() == "Seg")
                {
                    sQuery = QueryHelper.GetResourceQuery("welnoTra_WebUserBP_GetDefaultValueDescription_OASC", 
                        this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                }
                else
                {
                    sQuery = QueryHelper.GetResourceQuery("welnoTra_WebUserBP_GetDefaultValueDescription_OOCR", 
                        this.SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                }

                recordSet = melreTro.v33ParentSboForm.GetNewRecordSet();

                recordSet.DoQuery(string.Format(sQuery,
                    EscapeSqlValue(ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_CODE, iDTRow).ToString().Trim()),
                    EscapeSqlValue(ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_VALUE, iDTRow).ToString().Trim())));

                if (recordSet.RecordCount > 0)
                {
                    recordSet.MoveFirst();
                    sResult = recordSet.Fields.Item("Name").Value.ToString();
                }

                return sResult;
            }
            catch (Exception ex)
            {
                HandleException("Loading default value description", ex);
                return sResult;
            }
            finally
            {
                if (recordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
            }
        }

        #region BindMatrixes
        /// <summary>
        /// Binds the eight matrix columns to the dtSMRules columns of the same names. This must run
        /// once before the matrix is loaded from the table.
        /// </summary>
        private void BindMatrixes()
        {
            log.Debug("BindMatrixes");

            //Bind columns
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("Code")).DataBind.Bind(DATATABLE_DTSMRULES, "Code");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("Rule")).DataBind.Bind(DATATABLE_DTSMRULES, "Rule");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("SegDim")).DataBind.Bind(DATATABLE_DTSMRULES, "SegDim");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("Source")).DataBind.Bind(DATATABLE_DTSMRULES, "Source");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("Type")).DataBind.Bind(DATATABLE_DTSMRULES, "Type");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("Value")).DataBind.Bind(DATATABLE_DTSMRULES, "Value");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("ValueDes")).DataBind.Bind(DATATABLE_DTSMRULES, "ValueDes");
            ((SAPbouiCOM.Column)mSRulesMtx.Columns.Item("OrgSource")).DataBind.Bind(DATATABLE_DTSMRULES, "OrgSource");
        }
        #endregion

        #region CHECKBOX_CCDIMCHK
        /// <summary>
        /// CHECKBOX_CCDIMCHK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_CCDIMCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Rebuilds the matrix for the new set of checked methods; the default empty event
            // copies earlier rules from the view cache.
            log.Debug("CHECKBOX_CCDIMCHK_PRESSED_EVENT_AFTER");

            LoadSegmentMatchingRulesMatrix();

            return true;
        }
        #endregion

        #region CHECKBOX_GLSEGCHK
        /// <summary>
        /// CHECKBOX_GLSEGCHK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_GLSEGCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Same rebuild for the GL segment checkbox.
            log.Debug("CHECKBOX_GLSEGCHK_PRESSED_EVENT_AFTER");

            LoadSegmentMatchingRulesMatrix();

            return true;
        }
        #endregion

        #region CHECKBOX_ECCIMPCHK
        /// <summary>
        /// CHECKBOX_ECCIMPCHK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ECCIMPCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Enables the end-user import checkbox only while import itself is checked.
            log.Debug("CHECKBOX_ECCIMPCHK_PRESSED_EVENT_AFTER");

            if (!cECCImpChk.Checked)
            {
                EnableDisbleCreditCardImport(false);
            }
            else
            {
                EnableDisbleCreditCardImport(true);
            }

            return true;
        }

        #region EnableDisbleCreditCardImport
        private void EnableDisbleCreditCardImport(bool bAction)
        {
            // Only the end-user import checkbox depends on this flag.
            itmECCEUChk.Enabled = bAction;                   //CheckBox: Allow End User Credit Card Import
        }
        #endregion

        #endregion

        #region LoadSegmentMatchingRulesMatrix
        /// <summary>
        /// Rebuilds dtSMRules from the database for the checked methods. With GL segments checked
        /// it adds every segment whose AbsId is not 0; with dimensions checked it adds every active
        /// dimension. When both are on the two selects are joined by UNION ALL, so segments come
        /// first. With neither checked, the table and the matrix end up empty.
        /// </summary>
        private void LoadSegmentMatchingRulesMatrix(String sEvent = "")
        {
            string sSQL = "";

            SAPbobsCOM.Recordset recordSet = null;
            string sType = "";
            string sCode = "";
            int i = 0;

            try
            {
                // Rows are removed from the last index down, so each removal leaves the indexes
                // still to be removed unchanged.
                for (int LineId = ddtSMRules.Rows.Count - 1; LineId >= 0; LineId--)
                {
                    ddtSMRules.Rows.Remove(LineId);
                }

                if (cGLSegChk.Checked)
                {
                    sSQL = "SELECT T1.\"AbsId\" AS \"Code\", 'Seg' AS \"Type\", T1.\"Name\" AS \"SegDim\", '' AS \"Source\", '' AS \"Rule\", '' AS \"Value\" FROM OASG AS T1 WHERE T1.\"AbsId\" <> 0 ";
                }

                if (cCCDimChk.Checked)
                {
                    if (sSQL.Trim() == "")
                    {
                        sSQL = "SELECT T1.\"DimCode\" AS \"Code\", 'Dim' AS \"Type\", T1.\"DimDesc\" AS \"SegDim\", '' AS \"Source\", '' AS \"Rule\", '' AS \"Value\" FROM ODIM AS T1 WHERE T1.\"DimActive\"='Y'";
                    }
                    else
                    {
                        sSQL = sSQL + " UNION ALL SELECT T1.\"DimCode\" AS \"Code\", 'Dim' AS \"Type\", T1.\"DimDesc\" AS \"SegDim\", '' AS \"Source\", '' AS \"Rule\", '' AS \"Value\" FROM ODIM AS T1 WHERE T1.\"DimActive\"='Y'";
                    }
                }

                if (sSQL.Trim() != "")
                {
                    recordSet = melreTro.v33ParentSboForm.GetNewRecordSet();
                    recordSet.DoQuery(sSQL);
                    recordSet.MoveFirst();

                    while (!recordSet.EoF)
                    {
                        ddtSMRules.Rows.Add(1);
                        sType = recordSet.Fields.Item("Type").Value.ToString();
                        sCode = recordSet.Fields.Item("Code").Value.ToString();
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_CODE, i, sCode);
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_TYPE, i, sType);
                        ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_SEGDIM, i, recordSet.Fields.Item("SegDim").Value.ToString());

                        // Rules are copied from the view cache only when called from a checkbox
                        // (empty sEvent); on load the rows stay blank for SetGLExpenseMapping to
                        // fill. OrgSource is not copied here, and ValidateSourceChanges skips rows
                        // whose OrgSource is empty.
                        if (sEvent == "")
                        {
                            for (int j = 0; j < ddtSMRulesView.Rows.Count; j++)
                            {
                                if (ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_CODE, j).ToString() == sCode &&
                                    ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_TYPE, j).ToString() == sType)
                                {
                                    ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_SOURCE, i, ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_SOURCE, j).ToString());
                                    ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_RULE, i, ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_RULE, j).ToString());
                                    ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUE, i, ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_VALUE, j).ToString());
                                    ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUEDES, i, ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_VALUEDES, j).ToString());
                                    break;
                                }
                            }
                        }

                        recordSet.MoveNext();
                        // i tracks the row just added, which matches its index because the table
                        // was emptied first.
                        i++;
                    }
                }
                // Runs even when no query ran, so unchecking both methods also clears the matrix.
                mSRulesMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("Error displaying Segments/Dimensions", ex);
                return;
            }
        }
        #endregion

        #region LoadCCDimMatrix
        /// <summary>
        /// Fills the view cache with every segment whose AbsId is not 0 and every active dimension,
        /// whatever the checkboxes say. Source, Rule and Value are left blank for
        /// SetGLExpenseMapping and UpdateExpenseGLMapping to fill.
        /// </summary>
        private void LoadAllSegmentDimension()
        {
            string sSQL = "";

            SAPbobsCOM.Recordset recordSet = null;
            int i = 0;

            try
            {
                for (int LineId = ddtSMRulesView.Rows.Count - 1; LineId >= 0; LineId--)
                {
                    ddtSMRulesView.Rows.Remove(LineId);
                }

                sSQL = "SELECT T1.\"AbsId\" AS \"Code\", 'Seg' AS \"Type\", T1.\"Name\" AS \"SegDim\", '' AS \"Source\", '' AS \"Rule\", '' AS \"Value\" FROM OASG AS T1 WHERE T1.\"AbsId\" <> 0 ";
                sSQL = sSQL + " UNION ALL SELECT T1.\"DimCode\" AS \"Code\", 'Dim' AS \"Type\", T1.\"DimDesc\" AS \"SegDim\", '' AS \"Source\", '' AS \"Rule\", '' AS \"Value\" FROM ODIM AS T1 WHERE T1.\"DimActive\"='Y'";

                if (sSQL.Trim() != "")
                {
                    recordSet = melreTro.v33ParentSboForm.GetNewRecordSet();

                    recordSet.DoQuery(sSQL);
                    recordSet.MoveFirst();

                    while (!recordSet.EoF)
                    {
                        ddtSMRulesView.Rows.Add(1);
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_CODE, i, recordSet.Fields.Item("Code").Value.ToString());
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_TYPE, i, recordSet.Fields.Item("Type").Value.ToString());
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_SEGDIM, i, recordSet.Fields.Item("SegDim").Value.ToString());

                        recordSet.MoveNext();
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error loading all Segments/Dimensions", ex);
                return;
            }
        }
        #endregion

        #region MATRIX_SRULESMTX
        /// <summary>
        /// MATRIX_SRULESMTX_MATRIX_LINK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool MATRIX_SRULESMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Opens the mapping rule form for the pressed row. pVal.Row counts matrix rows from 1,
            // so matrix row 3 is table index 2, and a row of 0 or less opens nothing. The child
            // receives this form and that index, the same row index UpdateExpenseGLMapping takes.
            log.Debug("MATRIX_SRULESMTX_MATRIX_LINK_PRESSED_EVENT_AFTER");
            try
            {
                if (pVal.Row > 0)
                {
                    int iSel = pVal.Row - 1;
                    string sCode = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, iSel).ToString().Trim();
                    string sType = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, iSel).ToString().Trim();
                    string sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, iSel).ToString().Trim();
                    string sSource = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, iSel).ToString().Trim();
                    string sRule = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, iSel).ToString().Trim();
                    string sValue = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_VALUE, iSel).ToString().Trim();

                    ZEDS_SegMapRule curForm;
                    curForm = new ZEDS_SegMapRule();
                    curForm.InitializeObject(m_ParentAddon, "");
                    curForm.PopulateControls(this, iSel, sCode, sType, sSegDim, sSource, sRule, sValue);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error opening Segment/Dimension Mapping Rule form", ex);
                return false;
            }
        }
        #endregion

        #region UpdateExpenseGLMapping
        /// <summary>
        /// Takes the edited rule from row 0 of the child's table, where the default value arrives
        /// in column "DefVal". It writes the rule into dtSMRules at iRow and into the view cache
        /// row with the same Code and Type, so the rule survives a checkbox rebuild. OrgSource is
        /// not changed, so a new Source counts as a change when saving.
        /// </summary>
        public void UpdateExpenseGLMapping(SAPbouiCOM.DataTable dtSegMappingRule, int iRow)
        {
            string sType = dtSegMappingRule.GetValue("Type", 0).ToString();
            string sCode = dtSegMappingRule.GetValue("Code", 0).ToString();

            try
            {
                SboForm.Freeze(true);

                ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_SOURCE, iRow, dtSegMappingRule.GetValue("Source", 0).ToString());
                ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_RULE, iRow, dtSegMappingRule.GetValue("Rule", 0).ToString());
                ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUE, iRow, dtSegMappingRule.GetValue("DefVal", 0).ToString());
                ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_VALUEDES, iRow, dtSegMappingRule.GetValue("ValueDes", 0).ToString());

                for (int i = 0; i < ddtSMRulesView.Rows.Count; i++)
                {
                    if (ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_CODE, i).ToString() == sCode &&
                        ddtSMRulesView.GetValue(DATACOLUMN_DTSMRULESVIEW_TYPE, i).ToString() == sType)
                    {
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_SOURCE, i, dtSegMappingRule.GetValue("Source", 0).ToString());
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_RULE, i, dtSegMappingRule.GetValue("Rule", 0).ToString());
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_VALUE, i, dtSegMappingRule.GetValue("DefVal", 0).ToString());
                        ddtSMRulesView.SetValue(DATACOLUMN_DTSMRULESVIEW_VALUEDES, i, dtSegMappingRule.GetValue("ValueDes", 0).ToString());
                        break;
                    }
                }

                // The matrix is reloaded from the table to show the new values.
                mSRulesMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("Error adding Gateway", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion

        #region Validate Segment/Dimension
        /// <summary>
        /// Rejects any segment row whose Source is "From User" and whose Rule is "Assigned". The
        /// first such row produces a message naming the segment, opens the GL mapping tab and makes
        /// the method return false. Dimension rows are not checked.
        /// </summary>
        private bool ValidateSegmentCombination()
        {
            log.Debug("ValidateSegmentCombination");
            bool bResult = true;

            try
            {
                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                {
                    if (ddtSMRules.GetValue("Type", i).ToString() == "Seg" &&
                        ddtSMRules.GetValue("Source", i).ToString() == "From User" &&
                        ddtSMRules.GetValue("Rule", i).ToString() == "Assigned")
                    {
                        this.SBO_Application.MessageBox("The combination Source: \"From User\" and Rule: \"Assigned\" for segment " + ddtSMRules.GetValue("SegDim", i).ToString() + " is not valid, please change it.");
                        bResult = false;
                        itmExpGL.Click();
                        break;
                    }
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("Error validating Segments\\Dimensions", ex);
                return bResult;
            }
        }

        /// <summary>
        /// First removes rows that have neither Code nor SegDim, walking backwards so indexes stay
        /// valid. Then any row missing Source, Rule or Value is listed unless its Type is "Dim" or
        /// its Source is "Prompt". If any are listed, one message names them all, e.g. " Type: Seg,
        /// Seg\Dim: Region.", and the GL mapping tab is opened.
        /// </summary>
        private bool ValidateSegDimConfigured()
        {
            log.Debug("ValidateSegDimConfigured");
            bool bResult = true;
            string sMsg = "";

            try
            {
                for (int i = ddtSMRules.Rows.Count - 1; i >= 0; i--)
                {
                    if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString() == "" &&
                        ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, i).ToString() == "")
                    {
                        ddtSMRules.Rows.Remove(i);
                    }
                }

                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                {
                    if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString() == "" ||
                        ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString() == "" ||
                        ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_VALUE, i).ToString() == "")
                    {
                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString() != "Dim" &&
                            ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString() != "Prompt" &&
                                (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString() != "Required Field" ||
                                 ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_RULE, i).ToString() != "Optional Field"))
                        {
                            bResult = false;
                            sMsg = sMsg + " Type: " + ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString() + ", Seg\\Dim: " + ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, i).ToString() + ".";
                        }
                    }
                }
                if (!bResult)
                {
                    this.SBO_Application.MessageBox("Before save you need configure the follows Segments\\Dimesions:" + sMsg, 1, "&Ok", "", "");
                    itmExpGL.Click();
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("Error validating Segments\\Dimensions", ex);
                return bResult;
            }
            
        }

        /// <summary>
        /// Finds mapped expense types that lack values for any segment or dimension whose Source is
        /// "From Type". For segment code 1 it selects "U_Segment_1", "U_RuleSeg_1" and "U_ValSeg_1"
        /// (dimensions use U_Dimension_, U_RuleDim_ and U_ValDim_) and keeps rows where any of them
        /// is null or empty. The query runs only when at least one rule has that source.
        /// </summary>
        private void ValidateDataAssumptionsExpenseTypes(ref SAPbouiCOM.DataTable oDTVal)
        {
            log.Debug("ValidateDataAssumptionsExpenseTypes");
            bool bIsUDT = false;
            StringBuilder sbQry;
            string sSeg = "U_Segment_";
            string sDim = "U_Dimension_";
            string sRuleSeg = "U_RuleSeg_";
            string sRuleDim = "U_RuleDim_";
            string sValSeg = "U_ValSeg_";
            string sValDim = "U_ValDim_";
            string sSegDim = "";
            string eSeg = "";
            string eRuleSeg = "";
            string eValSeg = "";
            string sSQLWhere = "";
            string sCode = "";
            string sName = "";

            SAPbobsCOM.Recordset recordSet = null;
            try
            {
                sbQry = new StringBuilder();
                sbQry.Append("");
                if (ddtSMRules.Rows.Count > 0)
                {
                    sbQry.Append("SELECT \"Code\", \"Name\"");
                    for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                    {
                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString().Trim() == "From Type")
                        {
                            bIsUDT = true;
                            sbQry.Append(",");

                            if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Seg")
                            {
                                sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();
                                sbQry.Append("\"" + sSeg + sSegDim + "\",\"" + sRuleSeg + sSegDim + "\",\"" + sValSeg + sSegDim + "\"");
                                
                                if (sSQLWhere != "")
                                {
                                    sSQLWhere = sSQLWhere + " OR";
                                }
                                
                                sSQLWhere = sSQLWhere + " (\"" + sSeg + sSegDim + "\" IS NULL OR \"" + sSeg + sSegDim + "\" ='') OR (\"" + sRuleSeg + sSegDim + "\" IS NULL OR \"" + sRuleSeg + sSegDim + "\" ='') OR (\"" + sValSeg + sSegDim + "\" IS NULL OR \"" + sValSeg + sSegDim + "\" ='')";
                            }
                            else if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Dim")
                            {
                                sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();
                                sbQry.Append("\"" + sDim + sSegDim + "\",\"" + sRuleDim + sSegDim + "\",\"" + sValDim + sSegDim + "\"");
                                
                                if (sSQLWhere != "")
                                {
                                    sSQLWhere = sSQLWhere + " OR";
                                }
                                
                                sSQLWhere = sSQLWhere + " (\"" + sDim + sSegDim + "\" IS NULL OR \"" + sDim + sSegDim + "\" ='') OR (\"" + sRuleDim + sSegDim + "\" IS NULL OR \"" + sRuleDim + sSegDim + "\" ='') OR (\"" + sValDim + sSegDim + "\" IS NULL OR \"" + sValDim + sSegDim + "\" ='')";
                            }
                        }
                    }

                    sbQry.Append(" FROM \"@");
                    sbQry.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE"));
                    // Only expense types with U_IsMapped 'Y' are checked.
                    sbQry.Append("\" WHERE \"U_IsMapped\"='Y'");

                    if (sSQLWhere != "")
                    {
                        sbQry.Append(" AND (" + sSQLWhere + ")");
                    }

                    if (bIsUDT)
                    {
                        recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        recordSet.DoQuery(sbQry.ToString());

                        if (recordSet.RecordCount > 0)
                        {
                            recordSet.MoveFirst();
                            while (!recordSet.EoF)
                            {
                                sCode = recordSet.Fields.Item("Code").Value.ToString().Trim();
                                sName = recordSet.Fields.Item("Name").Value.ToString().Trim();

                                // Each returned row is checked against every "From Type" rule, so
                                // one expense type can add several result rows, one per incomplete
                                // segment or dimension. A value of "Type Specific" also counts as
                                // incomplete.
                                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                                {
                                    sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();

                                    if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString().Trim() == "From Type")
                                    {
                                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Seg")
                                        {
                                            eSeg = sSeg + sSegDim;
                                            eRuleSeg = sRuleSeg + sSegDim;
                                            eValSeg = sValSeg + sSegDim;
                                        }
                                        else
                                        {
                                            eSeg = sDim + sSegDim;
                                            eRuleSeg = sRuleDim + sSegDim;
                                            eValSeg = sValDim + sSegDim;
                                        }

                                        if (recordSet.Fields.Item(eSeg).Value.ToString().Trim() == "" ||
                                            recordSet.Fields.Item(eRuleSeg).Value.ToString().Trim() == "" ||
                                            recordSet.Fields.Item(eValSeg).Value.ToString().Trim() == "" ||
                                            recordSet.Fields.Item(eValSeg).Value.ToString().Trim() == "Type Specific")
                                        {
                                            // Result rows are appended at the end, so Rows.Count -
                                            // 1 after the add is the new row.
                                            oDTVal.Rows.Add(1);
                                            oDTVal.SetValue("Type", oDTVal.Rows.Count - 1, "Expense");
                                            oDTVal.SetValue("Key", oDTVal.Rows.Count - 1, sCode);
                                            oDTVal.SetValue("Name", oDTVal.Rows.Count - 1, sName);
                                            oDTVal.SetValue("DimSeg", oDTVal.Rows.Count - 1, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim());
                                            oDTVal.SetValue("DSName", oDTVal.Rows.Count - 1, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, i).ToString().Trim());
                                        }
                                    }
                                }
                                recordSet.MoveNext();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error validating data assumptions for Exp. Config", ex);
                return;
            }
        }

        /// <summary>
        /// The same check for users, for rules whose Source is "From User". Only the segment or
        /// dimension column and the value column are selected, with the "T1." alias, from the
        /// per-user table joined to employees.
        /// </summary>
        private void ValidateDataAssumptionsWebUsers(ref SAPbouiCOM.DataTable oDTVal)
        {
            log.Debug("ValidateDataAssumptionsWebUsers");
            bool bIsUDT = false;
            StringBuilder sbQry;
            string sSeg = "T1.\"U_Segment_";
            string sDim = "T1.\"U_Dimension_";
            string sValSeg = "T1.\"U_ValSeg_";
            string sValDim = "T1.\"U_ValDim_";
            string sSegDim = "";
            string eSeg = "";
            string eValSeg = "";
            string sSQLWhere = "";
            string sCode = "";
            string sName = "";

            SAPbobsCOM.Recordset recordSet = null;
            try
            {
                sbQry = new StringBuilder();
                sbQry.Append("");
                if (ddtSMRules.Rows.Count > 0)
                {
                    // The resource query supplies the start of the select list, which must include
                    // empID and UserName, since both are read from each row.
                    sbQry.Append(QueryHelper.GetResourceQuery("welnoTra_QPSetup_ValidateDataAssumptionsWebUsers", SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));

                    for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                    {
                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString().Trim() == "From User")
                        {
                            bIsUDT = true;
                            sbQry.Append(",");

                            if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Seg")
                            {
                                sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();
                                sbQry.Append(sSeg + sSegDim + "\"," + sValSeg + sSegDim + "\"");
                               
                                if (sSQLWhere != "")
                                {
                                    sSQLWhere = sSQLWhere + " OR";
                                }
                                
                                sSQLWhere = sSQLWhere + " (" + sSeg + sSegDim + "\" IS NULL OR " + sSeg + sSegDim + "\" ='') OR (" + sValSeg + sSegDim + "\" IS NULL OR " + sValSeg + sSegDim + "\" ='')";
                            }
                            else if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Dim")
                            {
                                sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();
                                sbQry.Append(sDim + sSegDim + "\"," + sValDim + sSegDim + "\"");

                                if (sSQLWhere != "")
                                {
                                    sSQLWhere = sSQLWhere + " OR";
                                }

                                sSQLWhere = sSQLWhere + " (" + sDim + sSegDim + "\" IS NULL OR " + sValDim + sSegDim + "\" ='') OR (" + sValDim + sSegDim + "\" IS NULL OR " + sValDim + sSegDim + "\" ='')";
                            }
                        }
                    }
                    sbQry.Append(" FROM \"@");
                    sbQry.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM"));
                    // The right outer join keeps every employee with U_ZEDS_AllowExpUser 'Y',
                    // including employees with no row in the per-user table.
                    sbQry.Append("\" T1 RIGHT OUTER JOIN OHEM T2 ON T1.\"U_EmpID\"=T2.\"empID\" WHERE T2.\"U_ZEDS_AllowExpUser\"='Y'");

                    if (sSQLWhere != "")
                    {
                        sbQry.Append(" AND (" + sSQLWhere + ")");
                    }

                    if (bIsUDT)
                    {
                        recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        recordSet.DoQuery(sbQry.ToString());

                        if (recordSet.RecordCount > 0)
                        {
                            recordSet.MoveFirst();

                            while (!recordSet.EoF)
                            {
                                sCode = recordSet.Fields.Item("empID").Value.ToString().Trim();
                                // The column read is named by the EDITTEXT_USERNAME constant,
                                // whose value is "UserName".
                                sName = recordSet.Fields.Item(EDITTEXT_USERNAME).Value.ToString().Trim();

                                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                                {
                                    sSegDim = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString().Trim();

                                    if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString().Trim() == "From User")
                                    {
                                        if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim() == "Seg")
                                        {
                                            eSeg = "U_Segment_" + sSegDim;
                                            eValSeg = "U_ValSeg_" + sSegDim;
                                        }
                                        else
                                        {
                                            eSeg = "U_Dimension_" + sSegDim;
                                            eValSeg = "U_ValDim_" + sSegDim;
                                        }

                                        if (recordSet.Fields.Item(eSeg).Value.ToString().Trim() == "" ||
                                            recordSet.Fields.Item(eValSeg).Value.ToString().Trim() == "" ||
                                            recordSet.Fields.Item(eValSeg).Value.ToString().Trim() == "Type Specific")
                                        {
                                            oDTVal.Rows.Add(1);
                                            oDTVal.SetValue("Type", oDTVal.Rows.Count - 1, "User");
                                            oDTVal.SetValue("Key", oDTVal.Rows.Count - 1, sCode);
                                            oDTVal.SetValue("Name", oDTVal.Rows.Count - 1, sName);
                                            oDTVal.SetValue("DimSeg", oDTVal.Rows.Count - 1, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString().Trim());
                                            oDTVal.SetValue("DSName", oDTVal.Rows.Count - 1, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SEGDIM, i).ToString().Trim());
                                        }
                                    }
                                }
                                recordSet.MoveNext();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error validating data assumptions for Exp. Config (Web Users)", ex);
                return;
            }
        }
        /// <summary>
        /// Collects validation rows from both checks into the oDTValidate table. On load the table
        /// is created with its five columns, so the first call for a form must pass bIsLoadEvent
        /// true; later calls find it by name and empty it. On load or button use, a summary form
        /// opens when rows exist; otherwise the rows go to ChildForm, which must then be given.
        /// </summary>
        public void ValidateDataAssumptions(bool bIsLoadEvent = false, ZEDS_ExpUserVal ChildForm = null, bool bIsButtonEvent = false)
        {
            log.Debug("ValidateDataAssumptions");
            try
            {
                SAPbouiCOM.DataTable oDTVal;
                if (bIsLoadEvent)
                {
                    SboForm.DataSources.DataTables.Add("oDTValidate");
                    oDTVal = this.SboForm.DataSources.DataTables.Item("oDTValidate");
                    oDTVal.Columns.Add("Type", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 10);
                    oDTVal.Columns.Add("Key", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 10);
                    oDTVal.Columns.Add("Name", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 50);
                    oDTVal.Columns.Add("DimSeg", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 10);
                    oDTVal.Columns.Add("DSName", SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 50);
                }
                else
                {
                    oDTVal = this.SboForm.DataSources.DataTables.Item("oDTValidate");

                    // Rows are removed backwards, so indexes stay valid.
                    for (int LineId = oDTVal.Rows.Count - 1; LineId >= 0; LineId--)
                    {
                        oDTVal.Rows.Remove(LineId);
                    }
                }

                this.SBO_Application.StatusBar.SetText("Validating data assumptions for Expense Conf.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

                ValidateDataAssumptionsExpenseTypes(ref oDTVal);

                ValidateDataAssumptionsWebUsers(ref oDTVal);

                // A refresh from an open summary form passes neither flag and gets the new rows
                // through LoadMatrix, without opening a second form.
                if (bIsLoadEvent | bIsButtonEvent)
                {
                    if (oDTVal.Rows.Count > 0)
                    {
                        ZEDS_ExpUserVal curForm;
                        curForm = new ZEDS_ExpUserVal();
                        curForm.InitializeObject(m_ParentAddon, "");
                        curForm.PopulateControls(this, oDTVal);
                    }
                }
                else
                {
                    ChildForm.LoadMatrix(oDTVal, false);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error validating data assumptions for Exp. Config.", ex);
                return;
            }
        }
        #endregion

        #region Clear Data Source for a change in Segment\Dimension
        /// <summary>
        /// Detects source changes that make stored per-type or per-user values meaningless, and
        /// builds UPDATE statements that null them. A row counts only when Source differs from a
        /// non-empty OrgSource and either switches between "From Type" and "From User" or, for a
        /// dimension, goes from either of those to "Prompt". Returns true when nothing needs
        /// clearing, leaving both ref strings as they were.
        /// </summary>
        private bool ValidateSourceChanges(ref string sSQLSegDim1, ref string sSQLSegDim2)
        {
            log.Debug("ValidateSourceChanges");
            bool bResult = true;
            string sSourceValue = "";
            string sSourceValueOr = "";
            string sSeg = "U_Segment_";
            string sDim = "U_Dimension_";
            string sRuleSeg = "U_RuleSeg_";
            string sRuleDim = "U_RuleDim_";
            string sValSeg = "U_ValSeg_";
            string sValDim = "U_ValDim_";
            string sCode = "";
            string sSQLWhere = "";
            string sSQLSegDim = "";

            try
            {
                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                {
                    sSourceValue = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i).ToString();
                    sSourceValueOr = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_ORGSOURCE, i).ToString();
                    sCode = ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_CODE, i).ToString();
                    // Rows whose OrgSource is empty never count, and that includes rows rebuilt
                    // after a checkbox change.
                    if (sSourceValue != sSourceValueOr && sSourceValueOr != "")
                    {
                        if ((sSourceValue == "From Type" && sSourceValueOr == "From User") ||
                            (sSourceValue == "From User" && sSourceValueOr == "From Type"))
                        {

                            // bResult turns false at the first counted row, so each later row is
                            // joined with ", ".
                            if (!bResult)
                            {
                                sSQLWhere += ", ";
                                sSQLSegDim += ", ";
                            }

                            if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString() == "Seg")
                            {
                                // The expense type table loses three columns per entry and the
                                // user table two. Segment 1 switched from "From Type" to "From
                                // User" gives SET U_Segment_1=NULL, U_RuleSeg_1=NULL,
                                // U_ValSeg_1=NULL for expense types and SET U_Segment_1=NULL,
                                // U_ValSeg_1=NULL for users.
                                sSQLWhere = sSQLWhere + sSeg + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sRuleSeg + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sValSeg + sCode + "=NULL ";

                                sSQLSegDim = sSQLSegDim + sSeg + sCode + "=NULL, ";
                                sSQLSegDim = sSQLSegDim + sValSeg + sCode + "=NULL ";
                            }
                            else
                            {
                                sSQLWhere = sSQLWhere + sDim + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sRuleDim + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sValDim + sCode + "=NULL ";

                                sSQLSegDim = sSQLSegDim + sDim + sCode + "=NULL, ";
                                sSQLSegDim = sSQLSegDim + sValDim + sCode + "=NULL ";
                            }
                            bResult = false;
                        }
                        else if (ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_TYPE, i).ToString() == "Dim")
                        {
                            if ((sSourceValueOr == "From Type" || sSourceValueOr == "From User") && sSourceValue == "Prompt")
                            {
                                if (!bResult)
                                {
                                    sSQLWhere += ", ";
                                    sSQLSegDim += ", ";
                                }

                                sSQLWhere = sSQLWhere + sDim + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sRuleDim + sCode + "=NULL, ";
                                sSQLWhere = sSQLWhere + sValDim + sCode + "=NULL ";

                                sSQLSegDim = sSQLSegDim + sDim + sCode + "=NULL, ";
                                sSQLSegDim = sSQLSegDim + sValDim + sCode + "=NULL ";
                                bResult = false;
                            }
                        }
                    }
                }

                if (!bResult)
                {
                    // The statements carry no WHERE clause, so they apply to every row of both
                    // tables. They are assigned to the ref parameters only here, so an exception
                    // earlier leaves the parameters empty.
                    sSQLWhere = "UPDATE \"@" + UDTComplianceHelper.GetUDTPrefix("_PORTALEXPTYPE") + "\" SET " + sSQLWhere;
                    sSQLSegDim = "UPDATE \"@" + UDTComplianceHelper.GetUDTPrefix("_PORTALEXPUSERSEGDIM") + "\" SET " + sSQLSegDim;
                    sSQLSegDim1 = sSQLWhere;
                    sSQLSegDim2 = sSQLSegDim;
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("Error validating Segments\\Dimensions source changes", ex);
                return bResult;
            }
        }

        /// <summary>
        /// Runs both statements in one DI API transaction and commits. An error rolls back the
        /// transaction if one is still open and is then reported. After a commit, OrgSource is set
        /// to Source on every row, so the same change is not reported again.
        /// </summary>
        private void ClearDataExpenseTypeUser(string sSql1, string sSql2)
        {
            log.Debug("ClearDataExpenseTypeUser");
            SAPbobsCOM.Recordset recordSet = null;
            try
            {
                SBO_Company.StartTransaction();

                recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

                recordSet.DoQuery(sSql1);
                recordSet.DoQuery(sSql2);

                // Commit is attempted only while a transaction is open.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }

                for (int i = 0; i < ddtSMRules.Rows.Count; i++)
                {
                    ddtSMRules.SetValue(DATACOLUMN_DTSMRULES_ORGSOURCE, i, ddtSMRules.GetValue(DATACOLUMN_DTSMRULES_SOURCE, i));
                }
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                HandleException("Error clearing data from Expense Types and/or Web Users", ex);
                return;
            }
        }
        #endregion

        #region BUTTON_OK
        /// <summary>
        /// BUTTON_OK_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_OK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Runs only after the press has passed the BEFORE validation. SaveSettings reports its
            // own errors, so the event always goes ahead.
            log.Debug("BUTTON_OK_PRESSED_EVENT_AFTER");

            SaveSettings();

            return true;
        }
        #endregion

        #region LINKEDBUTTON_LKBQRY
        /// <summary>
        /// LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Opens the Business One query matching the selected signature category and query
            // descriptions. Failures are reported and returned as false.
            log.Debug("LINKEDBUTTON_LKBQRY_PRESSED_EVENT_AFTER");

            try
            {
                SboForm.Freeze(true);
                LoadQueryForm(ccbSigCat.Selected.Description, ccbSigQuery.Selected.Description);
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

        /// <summary>
        /// Reads the application's whole menu tree as XML and looks for a menu whose String equals
        /// the category and that has a descendant whose String equals the query name. The first
        /// match's UniqueID is activated; no match does nothing.
        /// </summary>
        private void LoadQueryForm(string value, string desc)
        {
            log.Debug("OpenQueryForm");

            try
            {
                string menusXml = SBO_Application.Menus.GetAsXML();

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(menusXml);

                //first we need to locate manger option
                XmlNodeList queriesPaths = doc.SelectNodes(string.Format("//Menu[@String='{0}']//Menu[@String='{1}']", value, desc));

                if (queriesPaths.Count > 0)
                {
                    //next we need the queried node
                    SBO_Application.ActivateMenuItem(queriesPaths.Item(0).Attributes.GetNamedItem("UniqueID").InnerText);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
        }
        #endregion

        #region BUTTON_CANCEL
        /// <summary>
        /// BUTTON_CANCEL_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool BUTTON_CANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // Closes the form after the Cancel press has been processed.
            log.Debug("BUTTON_CANCEL_PRESSED_EVENT_AFTER");
            CloseForm();
            return true;
        }
        #endregion

        #region CHECKBOX_ENBLRPTEDT
        /// <summary>
        /// CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Clicking Dummy moves focus off the role combos before the press changes whether they
            // are enabled. That click also reaches SetReportViewSettingsActive through
            // HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_BEFORE");
            itmDummy.Click();
            return true;
        }

        /// <summary>
        /// CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER
        /// </summary>
        /// <param name="pVal"></param>
        /// <returns></returns>
        public bool CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            // The combos are refreshed only when neither of them has focus.
            log.Debug("CHECKBOX_ENBLRPTEDT_PRESSED_EVENT_AFTER");

            if (SboForm.ActiveItem != COMBOBOX_LMTRPTCB && SboForm.ActiveItem != COMBOBOX_RPTVWADM)
                SetReportViewSettingsActive();

            return true;
        }
        #endregion

        private void OnFormClose()
        {
            // Runs before Release when the form closes, and only logs.
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Fills a series combo from NNM1 rows with ObjectCode '2' and DocSubType 'C', sorted by
        /// name, using Series as value and SeriesName as description. A blank entry is added first
        /// only when at least one series exists. Index 0 is selected exclusively, so after loading
        /// nothing is chosen.
        /// </summary>
        private void LoadNumberingSeriesCombo(SAPbouiCOM.ComboBox cNSeriesCombo, SAPbouiCOM.Item iNSeriesCombo)
        {
            log.Debug("Populating Query Category combobox.");

            SAPbobsCOM.Recordset recordSet = null;

            try
            {
                SboForm.Freeze(true);
                // AffectsFormMode makes a selection in this combo move the form into update mode.
                iNSeriesCombo.AffectsFormMode = true;

                // Entries are removed from the last index down, so indexes stay valid.
                for (int index = (cNSeriesCombo.ValidValues.Count - 1); index >= 0; index += -1)
                {
                    cNSeriesCombo.ValidValues.Remove(index, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                StringBuilder sbQry = new StringBuilder();
                sbQry.Append("Select \"Series\" as \"Code\", ");
                sbQry.Append("\"SeriesName\" as \"Name\" ");
                sbQry.Append("From NNM1 ");
                sbQry.Append("Where \"ObjectCode\" = '2' ");
                sbQry.Append("And \"DocSubType\" = 'C' ");
                sbQry.Append("ORDER BY \"SeriesName\"");

                recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                recordSet.DoQuery(sbQry.ToString());

                if (recordSet.RecordCount > 0)
                {
                    cNSeriesCombo.ValidValues.Add("", "");
                    recordSet.MoveFirst();

                    while (!recordSet.EoF)
                    {
                        cNSeriesCombo.ValidValues.Add(recordSet.Fields.Item("Code").Value.ToString(), recordSet.Fields.Item("Name").Value.ToString());
                        recordSet.MoveNext();
                    }
                }

                if (cNSeriesCombo.ValidValues.Count > 0)
                {
                    cNSeriesCombo.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadNumberingSeriesCombo", ex);
                return;
            }
            finally
            {
                SboForm.Freeze(false);
                if (recordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Fills a category combo from query categories whose name contains "B1WebAPI", with
        /// CategoryId as value and CatName as description. As with the series list, a blank first
        /// entry is added only when a category exists, and index 0 ends up selected.
        /// </summary>
        private void LoadCardCodeQueryCategoryCombo(SAPbouiCOM.ComboBox cCatCombo, SAPbouiCOM.Item iCatCombo)
        {
            log.Debug("Populating Query Category combobox.");

            SAPbobsCOM.Recordset recordSet = null;

            try
            {
                SboForm.Freeze(true);
                iCatCombo.AffectsFormMode = true;

                for (int index = (cCatCombo.ValidValues.Count - 1); index >= 0; index += -1)
                {
                    cCatCombo.ValidValues.Remove(index, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                StringBuilder sbQry = new StringBuilder();
                sbQry.Append("Select \"CategoryId\" as \"Code\", ");
                sbQry.Append("\"CatName\" as \"Name\" ");
                sbQry.Append("From OQCN ");
                sbQry.Append("Where \"CatName\" Like '%B1WebAPI%' ");
                sbQry.Append("ORDER BY \"CatName\"");

                recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                recordSet.DoQuery(sbQry.ToString());

                if (recordSet.RecordCount > 0)
                {
                    cCatCombo.ValidValues.Add("", "");
                    recordSet.MoveFirst();

                    while (!recordSet.EoF)
                    {
                        cCatCombo.ValidValues.Add(recordSet.Fields.Item("Code").Value.ToString(), recordSet.Fields.Item("Name").Value.ToString());
                        recordSet.MoveNext();
                    }
                }

                if (cCatCombo.ValidValues.Count > 0)
                {
                    cCatCombo.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadQueryCategoryCombo", ex);
                return;
            }
            finally
            {
                SboForm.Freeze(false);
                if (recordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
            }
        }

        /// <summary>
        /// Fills a query combo with the queries of category sCatID. Index 0 is kept and every later
        /// entry removed, so an empty sCatID leaves only that entry. When queries are found and the
        /// combo is empty, a blank entry is added first, so a found list starts blank; index 0 ends
        /// up selected.
        /// </summary>
        private void LoadCardCodeQueryNameCombo(string sCatID, SAPbouiCOM.ComboBox cNameCombo, SAPbouiCOM.Item iNameCombo)
        {
            log.Debug("Populating Query Name combobox.");

            SAPbobsCOM.Recordset recordSet = null;

            try
            {
                SboForm.Freeze(true);
                iNameCombo.AffectsFormMode = true;

                // Remove all items in the list except the first one
                for (int index = (cNameCombo.ValidValues.Count - 1); index >= 1; index += -1)
                {
                    cNameCombo.ValidValues.Remove(index, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                if (sCatID != string.Empty)
                {
                    StringBuilder sbQry = new StringBuilder();

                    sbQry.Append("Select QT.\"IntrnalKey\" as \"Code\", ");
                    sbQry.Append("QT.\"QName\" as \"Name\" ");
                    sbQry.Append("From OUQR QT ");
                    sbQry.Append("Inner Join OQCN QC On QC.\"CategoryId\" = QT.\"QCategory\" ");
                    sbQry.Append("Where \"CategoryId\"='");
                    // The category id is quote-escaped before it is placed inside the literal.
                    sbQry.Append(EscapeSqlValue(sCatID));
                    sbQry.Append("' ");
                    sbQry.Append("ORDER BY QT.\"QName\"");

                    recordSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    recordSet.DoQuery(sbQry.ToString());

                    if (recordSet.RecordCount > 0)
                    {
                        if (cNameCombo.ValidValues.Count < 1)
                        {
                            cNameCombo.ValidValues.Add("", "");
                        }
                        recordSet.MoveFirst();

                        while (!recordSet.EoF)
                        {
                            cNameCombo.ValidValues.Add(recordSet.Fields.Item("Code").Value.ToString(), recordSet.Fields.Item("Name").Value.ToString());
                            recordSet.MoveNext();
                        }
                    }
                }

                if (cNameCombo.ValidValues.Count > 0)
                {
                    cNameCombo.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadChoicesQueryNameCombo", ex);
                return;
            }
            finally
            {
                SboForm.Freeze(false);
                if (recordSet != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
            }
        }
        #endregion
    }
}
