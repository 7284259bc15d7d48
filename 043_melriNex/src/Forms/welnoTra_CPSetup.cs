/*
 * Holds the state of a SAP Business One UI API form that derives from melreTro.v33ParentSboForm.
 * For most screen elements it keeps two handles: a generic Item for layout, and a typed one
 * (CheckBox, EditText, Matrix, Folder, Grid and so on) for values. UserDataSources and DataTables
 * hold values that are not bound to database tables. The string constants are the IDs under which
 * those items, data sources, data tables and columns exist on the form, so every lookup by ID must
 * use exactly these strings. Every handle is null until assigned, and a list of PortalLanguage
 * objects is kept alongside.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
namespace melriNex.Forms
{
    public partial class welnoTra_CPSetup : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// Each Item is paired with a UserDataSource: the Item handles position, visibility and
        /// enablement, and the data source carries the value. In the UI API a check box or option
        /// button needs a bound data source before its state can be set or read reliably, so the
        /// value lives in the source rather than in the control.
        /// </summary>
        SAPbouiCOM.Item itmO_EQAQRY;
        SAPbouiCOM.UserDataSource uO_EQAQRY;
        SAPbouiCOM.Item itmO_UOP10;
        SAPbouiCOM.UserDataSource uO_UOP10;

        /// <summary>
        /// The check boxes O_Eqaq and O_Uop10 are separate objects from the O_EQAQRY and O_UOP10
        /// data sources above. Their IDs differ only in spelling and case, so always use the
        /// constant for the kind of object being fetched (item or data source).
        /// </summary>
        SAPbouiCOM.Item itmO_Eqaq;
        SAPbouiCOM.CheckBox cO_Eqaq;
        SAPbouiCOM.Item itmO_Uop10;
        SAPbouiCOM.CheckBox cO_Uop10;

        /// <summary>
        /// These are form-level DataTables addressed by the names EACHDS, SHIPPRVDS and DTLANGS.
        /// Their column names are fixed by the DATACOLUMN_ constants further down, and a column
        /// must be addressed by exactly that string.
        /// </summary>
        SAPbouiCOM.DataTable dEACHDS;
        SAPbouiCOM.DataTable dSHIPPRVDS;
        SAPbouiCOM.DataTable dDTLANGS;
        /// <summary>
        /// Each ...DS source matches the same-named USERDATASOURCE_ constant; for example, uG_EMLS
        /// goes with "G_EMLS". FolderDS follows the UI API rule that folders in one group are bound
        /// to a single data source. That source records which tab is selected.
        /// </summary>
        SAPbouiCOM.Item itmFolderDS;
        SAPbouiCOM.UserDataSource uFolderDS;
        SAPbouiCOM.Item itmPaymentsDS;
        SAPbouiCOM.UserDataSource uPaymentsDS;
        SAPbouiCOM.Item itmG_EURPDS;
        SAPbouiCOM.UserDataSource uG_EURPDS;
        SAPbouiCOM.Item itmG_EMLS;
        SAPbouiCOM.UserDataSource uG_EMLS;
        SAPbouiCOM.Item itmG_ESSZEDS;
        SAPbouiCOM.UserDataSource uG_ESSZEDS;
        SAPbouiCOM.Item itmG_ERVEDS;
        SAPbouiCOM.UserDataSource uG_ERVEDS;
        SAPbouiCOM.Item itmE_ODFADS;
        SAPbouiCOM.UserDataSource uE_ODFADS;
        SAPbouiCOM.Item itmE_ESSLDS;
        SAPbouiCOM.UserDataSource uE_ESSLDS;
        SAPbouiCOM.Item itmP_EPOADS;
        SAPbouiCOM.UserDataSource uP_EPOADS;
        SAPbouiCOM.Item itmP_APQDS;
        SAPbouiCOM.UserDataSource uP_APQDS;
        SAPbouiCOM.Item itmP_APPDS;
        SAPbouiCOM.UserDataSource uP_APPDS;
        SAPbouiCOM.Item itmP_EACHDS;
        SAPbouiCOM.UserDataSource uP_EACHDS;
        SAPbouiCOM.Item itmP_NURPDS;
        SAPbouiCOM.UserDataSource uP_NURPDS;
        SAPbouiCOM.Item itmP_NARPDS;
        SAPbouiCOM.UserDataSource uP_NARPDS;
        SAPbouiCOM.Item itmSE_EXSLTDS;
        SAPbouiCOM.UserDataSource uSE_EXSLTDS;
        SAPbouiCOM.Item itmO_SOCXDS;
        SAPbouiCOM.UserDataSource uO_SOCXDS;
        SAPbouiCOM.Item itmO_NAOPFDS;
        SAPbouiCOM.UserDataSource uO_NAOPFDS;
        SAPbouiCOM.Item itmSE_EADS;
        SAPbouiCOM.UserDataSource uSE_EADS;
        SAPbouiCOM.Item itmSE_NUNSCDS;
        SAPbouiCOM.UserDataSource uSE_NUNSCDS;
        SAPbouiCOM.Item itmSE_NSDDS;
        SAPbouiCOM.UserDataSource uSE_NSDDS;
        SAPbouiCOM.Item itmSH_ETNDS;
        SAPbouiCOM.UserDataSource uSH_ETNDS;
        SAPbouiCOM.Item itmSH_EFPDS;
        SAPbouiCOM.UserDataSource uSH_EFPDS;

        /// <summary>
        /// These are Item/Folder pairs for the tabs. In the UI API, items are shown per form pane,
        /// so switching tabs works through each Item's FromPane/ToPane range and the form's
        /// PaneLevel. The Folder handle is used for grouping and selection.
        /// </summary>
        SAPbouiCOM.Item itmGeneral;
        SAPbouiCOM.Folder fGeneral;
        SAPbouiCOM.Item itmEmailSetup;
        SAPbouiCOM.Folder fEmailSetup;
        SAPbouiCOM.Item itmPayments;
        SAPbouiCOM.Folder fPayments;
        SAPbouiCOM.Item itmServCalls;
        SAPbouiCOM.Folder fServCalls;
        SAPbouiCOM.Item itmShipping;
        SAPbouiCOM.Folder fShipping;
        /// <summary>
        /// DTGWAY, DTGWFIELD and DTGWCCARD each have a P_GateCU column. Rows of the field table and
        /// the credit card table can therefore be matched to a gateway row by that value.
        /// </summary>
        SAPbouiCOM.DataTable dDTCNTRY;
        SAPbouiCOM.DataTable dDTGWAY;
        SAPbouiCOM.DataTable dDTGWFIELD;
        SAPbouiCOM.DataTable dDTGWCCARD;
        /// <summary>
        /// A matrix column can be bound to a data table column. CN_Matrix's column UIDs Code,
        /// Country and Sel are the same strings as the DTCNTRY column names, so here the UID and
        /// the source column name coincide.
        /// </summary>
        SAPbouiCOM.Item itmCN_Matrix;
        SAPbouiCOM.Matrix mCN_Matrix;
        SAPbouiCOM.Item itmGWAY_Matrix;
        SAPbouiCOM.Matrix mGWAY_Matrix;

        /// <summary>
        /// These are the Welcome tab controls: edit texts for the text, link, page title, header
        /// and image, with their labels. For the link pair, STATICTEXT_WLINKTXT holds "WLinkLbl"
        /// and EDITTEXT_WLINKLBL holds "WLinkTxt". When matching a constant to a field, go by the
        /// string value, not the constant's name.
        /// </summary>
        SAPbouiCOM.Item itmWelcome;
        SAPbouiCOM.Folder fWelcome;
        SAPbouiCOM.Item itmWTextLbl;
        SAPbouiCOM.StaticText sWTextLbl;
        SAPbouiCOM.Item itmWTextTxt;
        SAPbouiCOM.EditText eWTextTxt;
        SAPbouiCOM.Item itmWLinkLbl;
        SAPbouiCOM.StaticText sWLinkLbl;
        SAPbouiCOM.Item itmWLinkTxt;
        SAPbouiCOM.EditText eWLinkTxt;
        SAPbouiCOM.Item itmWPTitTxt;
        SAPbouiCOM.EditText eWTitTxt;
        SAPbouiCOM.Item itmWPHdrTxt;
        SAPbouiCOM.EditText eWHdrTxt;
        SAPbouiCOM.Item itmP_NCURRBTN;
        SAPbouiCOM.Button bP_NCURRBTN;
        SAPbouiCOM.Item itmP_DCURRBTN;
        SAPbouiCOM.Button bP_DCURRBTN;


        SAPbouiCOM.Item itmWImgTxt;
        SAPbouiCOM.EditText eWImgTxt;

        SAPbouiCOM.Item itmS_PLUSBTN;
        SAPbouiCOM.Button bS_PLUSBTN;
        SAPbouiCOM.Item itmS_MINBTN;
        SAPbouiCOM.Button bS_MINBTN;

        SAPbouiCOM.Item itmP_ACHPLUSBTN;
        SAPbouiCOM.Button bP_ACHPLUSBTN;
        SAPbouiCOM.Item itmP_ACHMINBTN;
        SAPbouiCOM.Button bP_ACHMINBTN;

        /// <summary>
        /// One user data source, P_UAB1CFP, sits beside two option buttons, P_UACOpt and P_USCOpt.
        /// In the UI API, grouped option buttons are bound to the same data source. When both are
        /// bound, the source holds the value of whichever button is selected.
        /// </summary>
        SAPbouiCOM.Item itmP_UAB1CFP;
        SAPbouiCOM.UserDataSource uP_UAB1CFP;

        SAPbouiCOM.Item itmP_UACOpt;
        SAPbouiCOM.OptionBtn optP_UACOpt;
        SAPbouiCOM.Item itmP_USCOpt;
        SAPbouiCOM.OptionBtn optP_USCOpt;
       
        /// <summary>
        /// These are the General tab controls for password reset, single sign-on, report view and
        /// the portal web address. The SSO and report fields come as label/field pairs. Showing or
        /// enabling a pair goes through its Item handles, while text, checked state and combo
        /// selection go through the typed handles.
        /// </summary>
        SAPbouiCOM.Item itmG_RstPass;
        SAPbouiCOM.CheckBox cG_RstPass;
        SAPbouiCOM.Item itmG_ESnglSgn;
        SAPbouiCOM.CheckBox cG_ESnglSgn;
        SAPbouiCOM.Item itmG_SSTNlbl;
        SAPbouiCOM.StaticText sG_SSTNlbl;
        SAPbouiCOM.Item itmG_SSTokN;
        SAPbouiCOM.EditText eG_SSTokN;
        SAPbouiCOM.Item itmG_SSOLBlbl;
        SAPbouiCOM.StaticText sG_SSOLBlbl;
        SAPbouiCOM.Item itmG_SSLpURL;
        SAPbouiCOM.EditText eG_SSLpURL;
        SAPbouiCOM.Item itmG_EnbRptVw;
        SAPbouiCOM.CheckBox cG_EnbRptVw;
        SAPbouiCOM.Item itmG_LmRptLbl;
        SAPbouiCOM.StaticText sG_LmRptLbl;
        SAPbouiCOM.Item itmG_RptVwEd;
        SAPbouiCOM.ComboBox cG_RptVwEd;
        SAPbouiCOM.Item itmG_EditLay;
        SAPbouiCOM.StaticText sG_EditLay;
        SAPbouiCOM.Item itmG_CPWlbl;
        SAPbouiCOM.StaticText sG_CPWlbl;
        SAPbouiCOM.Item itmEdSchAdd;
        SAPbouiCOM.EditText eEdSchAdd;
        SAPbouiCOM.Item itmG_CstPtlWb;
        SAPbouiCOM.EditText eG_CstPtlWb;
        SAPbouiCOM.Item itmG_CPExLbl;
        SAPbouiCOM.StaticText sG_CPExLbl;

        SAPbouiCOM.Item itmOk;
        SAPbouiCOM.Button bOk;
        SAPbouiCOM.Item itmCancel;
        SAPbouiCOM.Button bCancel;

        /// <summary>
        /// These are the email setup controls: a default sender with an override check box,
        /// addresses for payment, paid-order and service-call mail, and the SMTP server, user name,
        /// password, domain, port and an enable check box. eE_Port is an EditText, so its value
        /// arrives as text and must be parsed before it can be used as a number.
        /// </summary>
        SAPbouiCOM.Item itmE_DftFrmLb;
        SAPbouiCOM.StaticText sE_DftFrmLb;
        SAPbouiCOM.Item itmE_DftFrom;
        SAPbouiCOM.EditText eE_DftFrom;
        SAPbouiCOM.Item itmE_OvrDef;
        SAPbouiCOM.CheckBox cE_OvrDef;
        SAPbouiCOM.Item itmE_PymLbl;
        SAPbouiCOM.StaticText sE_PymLbl;
        SAPbouiCOM.Item itmE_EmlPay;
        SAPbouiCOM.EditText eE_EmlPay;
        SAPbouiCOM.Item itmE_OrdPLbl;
        SAPbouiCOM.StaticText sE_OrdPLbl;
        SAPbouiCOM.Item itmE_EmlOrdPd;
        SAPbouiCOM.EditText eE_EmlOrdPd;
        SAPbouiCOM.Item itmE_SerClLb;
        SAPbouiCOM.StaticText sE_SerClLb;
        SAPbouiCOM.Item itmE_EmlSrvCl;
        SAPbouiCOM.EditText eE_EmlSrvCl;
        SAPbouiCOM.Item itmE_SMTPlbl;
        SAPbouiCOM.StaticText sE_SMTPlbl;
        SAPbouiCOM.Item itmE_SMTPSer;
        SAPbouiCOM.EditText eE_SMTPSer;
        SAPbouiCOM.Item itmE_UsrNmLbl;
        SAPbouiCOM.StaticText sE_UsrNmLbl;
        SAPbouiCOM.Item itmE_UsrName;
        SAPbouiCOM.EditText eE_UsrName;
        SAPbouiCOM.Item itmE_PsswdLbl;
        SAPbouiCOM.StaticText sE_PsswdLbl;
        SAPbouiCOM.Item itmE_Password;
        SAPbouiCOM.EditText eE_Password;
        SAPbouiCOM.Item itmE_DmnLbl;
        SAPbouiCOM.StaticText sE_DmnLbl;
        SAPbouiCOM.Item itmE_Domain;
        SAPbouiCOM.EditText eE_Domain;
        SAPbouiCOM.Item itmE_PortLbl;
        SAPbouiCOM.StaticText sE_PortLbl;
        SAPbouiCOM.Item itmE_Port;
        SAPbouiCOM.EditText eE_Port;
        SAPbouiCOM.Item itmE_EnableSS;
        SAPbouiCOM.CheckBox cE_EnableSS;

        SAPbouiCOM.Item itmP_EnablePy;
        SAPbouiCOM.CheckBox cP_EnablePy;
        SAPbouiCOM.Item itmP_AllowQte;
        SAPbouiCOM.CheckBox cP_AllowQte;
        SAPbouiCOM.Item itmP_AllowPPt;
        SAPbouiCOM.CheckBox cP_AllowPPt;

        SAPbouiCOM.Item itmC_EblAttc;
        SAPbouiCOM.CheckBox cC_EblAttc;
        SAPbouiCOM.Item itmC_FlUpDiLb;
        SAPbouiCOM.StaticText sC_FlUpDiLb;
        SAPbouiCOM.Item itmC_FleUpDir;
        SAPbouiCOM.EditText eC_FleUpDir;
        SAPbouiCOM.Item itmC_flUpUrLb;
        SAPbouiCOM.StaticText sC_flUpUrLb;
        SAPbouiCOM.Item itmC_FleUpURL;
        SAPbouiCOM.EditText eC_FleUpURL;
        SAPbouiCOM.Item itmC_URLLbl;
        SAPbouiCOM.StaticText sC_URLLbl;
        SAPbouiCOM.Item itmC_NtyUsrCa;
        SAPbouiCOM.CheckBox cC_NtyUsrCa;
        SAPbouiCOM.Item itmC_NtyServC;
        SAPbouiCOM.CheckBox cC_NtyServC;
        SAPbouiCOM.Item itmC_SrvDskEL;
        SAPbouiCOM.StaticText sC_SrvDskEL;
        SAPbouiCOM.Item itmC_SrvDskEm;
        SAPbouiCOM.EditText eC_SrvDskEm;
        /// <summary>
        /// These are the shipping controls: tracking and fallback check boxes, a fallback edit
        /// text, and the S_Provider matrix. Its column UIDs NameCol, URLCol and ExpCol are not the
        /// same strings as the SHIPPRVDS columns Name, URL and Expression. Pairing a matrix column
        /// with its data column therefore needs both sets of constants.
        /// </summary>
        SAPbouiCOM.Item itmS_EnbTrkNu;
        SAPbouiCOM.CheckBox cS_EnbTrkNu;
        SAPbouiCOM.Item itmS_EnblFall;
        SAPbouiCOM.CheckBox cS_EnblFall;
        SAPbouiCOM.Item itmS_FallbkPr;
        SAPbouiCOM.EditText eS_FallbkPr;
        SAPbouiCOM.Item itmS_ShipPvLb;
        SAPbouiCOM.StaticText sS_ShipPvLb;
        SAPbouiCOM.Item itmS_Provider;
        SAPbouiCOM.Matrix mS_Provider;
        /// <summary>
        /// This is the ACH section: gateway and transaction GL combos, a gateway URL, merchant
        /// login and password edit texts, and the P_SPFACH matrix of Field/Value rows. sP_GteACHLb
        /// and sP_GtUrlACH are static labels; the entered URL is the Value of eP_GteUrlAC.
        /// </summary>
        SAPbouiCOM.Item itmP_B1CPMlbl;
        SAPbouiCOM.StaticText sP_B1CPMlbl;
        SAPbouiCOM.Item itmP_SFCCLbl;
        SAPbouiCOM.StaticText sP_SFCCLbl;
        SAPbouiCOM.Item itmP_EnbACH;
        SAPbouiCOM.CheckBox cP_EnbACH;
        SAPbouiCOM.Item itmP_GteACHLb;
        SAPbouiCOM.StaticText sP_GteACHLb;
        SAPbouiCOM.Item itmP_GtUrlACH;
        SAPbouiCOM.StaticText sP_GtUrlACH;
        SAPbouiCOM.Item itmP_GteUrlAC;
        SAPbouiCOM.EditText eP_GteUrlAC;
        SAPbouiCOM.Item itmP_McLgACHL;
        SAPbouiCOM.StaticText sP_McLgACHL;
        SAPbouiCOM.Item itmP_MchLgACH;
        SAPbouiCOM.EditText eP_MchLgACH;
        SAPbouiCOM.Item itmP_McPwACHl;
        SAPbouiCOM.StaticText sP_McPwACHl;
        SAPbouiCOM.Item itmP_MchPwdAH;
        SAPbouiCOM.EditText eP_MchPwdAH;
        SAPbouiCOM.Item itmP_TrGLACHL;
        SAPbouiCOM.StaticText sP_TrGLACHL;
        SAPbouiCOM.Item itmP_SpFdACHL;
        SAPbouiCOM.StaticText sP_SpFdACHL;
        SAPbouiCOM.Item itmP_SPFACH;
        SAPbouiCOM.Matrix mP_SPFACH;
        SAPbouiCOM.Item itmP_TrnSrvLb;
        SAPbouiCOM.StaticText sP_TrnSrvLb;
        SAPbouiCOM.Item itmP_TransSer;
        SAPbouiCOM.EditText eP_TransSer;
        SAPbouiCOM.Item itmP_NtfyRecP;
        SAPbouiCOM.CheckBox cP_NtfyRecP;

        /// <summary>
        /// cP_GateACH and cP_TransGLA are combo boxes. Their choices come from ValidValues, and
        /// selecting a value that is not listed fails in the UI API. Load the valid values first,
        /// then select.
        /// </summary>
        SAPbouiCOM.Item itmP_NtfAccPa;
        SAPbouiCOM.CheckBox cP_NtfAccPa;
        SAPbouiCOM.Item itmP_AccEmlLb;
        SAPbouiCOM.StaticText sP_AccEmlLb;
        SAPbouiCOM.Item itmP_AccEmlAd;
        SAPbouiCOM.EditText eP_AccEmlAd;
        SAPbouiCOM.Item itmP_GateACH;
        SAPbouiCOM.ComboBox cP_GateACH;
        SAPbouiCOM.Item itmP_TransGLA;
        SAPbouiCOM.ComboBox cP_TransGLA;

        SAPbouiCOM.Item itmDECOY;
        SAPbouiCOM.EditText eDECOY;

        /// <summary>
        /// Rectangles have no typed control worth keeping, so only the Item handle is held. Their
        /// frame is set through Item Left, Top, Width and Height, and the pane range decides on
        /// which tab they appear.
        /// </summary>
        SAPbouiCOM.Item itmRectBorder;
        SAPbouiCOM.Item itmRectG_SingleSg;
        SAPbouiCOM.Item itmRectG_ReportVw;
        SAPbouiCOM.Item itmRectE_ManagFr;
        SAPbouiCOM.Item itmRectE_AdvSMTP;
        SAPbouiCOM.Item itmRectC_Attachme;
        SAPbouiCOM.Item itmRectC_Notifica;
        SAPbouiCOM.Item itmRectP_PayRect;
        SAPbouiCOM.Item itmRectP_ACHRect;
        SAPbouiCOM.Item itmRectP_Notifcat;

        /// <summary>
        /// This is the language section: a multi-language check box, a supported-language label,
        /// the G_SLangMtx matrix whose columns line up with the GSLANG table, and the G_MLocBtn and
        /// btDefLang buttons.
        /// </summary>
        SAPbouiCOM.Item itmG_LangRct;
        SAPbouiCOM.DataTable dGSLANG;
        SAPbouiCOM.Item itmG_MLangChk;
        SAPbouiCOM.CheckBox cG_MLangChk;
        SAPbouiCOM.Item itmG_SLangLbl;
        SAPbouiCOM.StaticText sG_SLangLbl;
        SAPbouiCOM.Item itmG_SLangMtx;
        SAPbouiCOM.Matrix mG_SLangMtx;
        SAPbouiCOM.Item itmG_MLocBtn;
        SAPbouiCOM.Button bG_MLocBtn;
        SAPbouiCOM.Item itmDefaultLang;
        SAPbouiCOM.Button btDefaultLang;
        SAPbouiCOM.Item itmlbtnEdImg;
        SAPbouiCOM.LinkedButton lbtnEdImg;

        /// <summary>
        /// This is a second language layout: the recLangs rectangle, the ckMulti check box with the
        /// multiLang data source, the stSupLang label, the grLangs grid and the lbDefLang label. A
        /// Grid takes a whole DataTable through Grid.DataTable, unlike a Matrix, which is bound
        /// column by column.
        /// </summary>
        SAPbouiCOM.Item itmRect_recLangs;
        SAPbouiCOM.UserDataSource umultiLang;
        SAPbouiCOM.Item itmCheckBox_ckMulti;
        SAPbouiCOM.CheckBox cckMulti;
        SAPbouiCOM.Item itmStatic_stSupLang;
        SAPbouiCOM.StaticText sstSupLang;
        SAPbouiCOM.Item itmGrid_grLangs;
        SAPbouiCOM.Grid ggrLangs;
        SAPbouiCOM.Item itmLbDefLang;
        SAPbouiCOM.StaticText sLbDefLang;

        /// <summary>
        /// FORM_ID is the only member declared public here, so code outside the class can recognise
        /// this form by "ZED_CPSetup", for example when comparing a form's type in an event
        /// handler.
        /// </summary>
        public const string FORM_ID = "ZED_CPSetup";

        /// <summary>
        /// EACHDS rows are Field/Value pairs. The ECCDS constants, the DTGWFIELD columns and the
        /// P_SPFACH matrix columns repeat the same two strings, "Field" and "Value", so one
        /// column-name pair fits all of these tables.
        /// </summary>
        const string DATATABLE_EACHDS = "EACHDS";
        const string DATACOLUMN_EACHDS_FIELD = "Field";
        const string DATACOLUMN_EACHDS_VALUE = "Value";

        const string DATACOLUMN_ECCDS_FIELD = "Field";
        const string DATACOLUMN_ECCDS_VALUE = "Value";

        const string DATATABLE_SHIPPRVDS = "SHIPPRVDS";
        const string DATACOLUMN_SHIPPRVDS_NAME = "Name";
        const string DATACOLUMN_SHIPPRVDS_URL = "URL";
        const string DATACOLUMN_SHIPPRVDS_EXPRESSION = "Expression";

        /// <summary>
        /// DTLANGS column names mix case ("check", "webLang", "ISOCode"). Reuse these constants
        /// rather than retyping the strings, so every lookup matches the defined columns.
        /// </summary>
        const string DATATABLE_DTLANGS = "DTLANGS";
        const string DATACOLUMN_DTLANGS_CHECK = "check";
        const string DATACOLUMN_DTLANGS_WEBLANG = "webLang";
        const string DATACOLUMN_DTLANGS_ISOCODE = "ISOCode";
        const string DATACOLUMN_DTLANGS_B1LANG = "B1Lang";
        const string DATACOLUMN_DTLANGS_CODE = "Code";
        const string DATACOLUMN_DTLANGS_SHORTNAME = "ShortName";
        /// <summary>
        /// CCFee and CCFTP carry the DTGWCCARD prefix, so they are columns of that table even
        /// though they are listed among the DTLANGS names.
        /// </summary>
        const string DATACOLUMN_DTGWCCARD_CCFee = "CCFee";
        const string DATACOLUMN_DTGWCCARD_CCFTP = "CCFTP";

        const string USERDATASOURCE_FOLDERDS = "FolderDS";
        const string USERDATASOURCE_PAYMENTSDS = "PaymentsDS";
        const string USERDATASOURCE_G_EURPDS = "G_EURPDS";
        const string USERDATASOURCE_G_EMLS = "G_EMLS";
        const string USERDATASOURCE_G_ESSZEDS = "G_ESSZEDS";
        const string USERDATASOURCE_G_ERVEDS = "G_ERVEDS";
        const string USERDATASOURCE_E_ODFADS = "E_ODFADS";
        const string USERDATASOURCE_E_ESSLDS = "E_ESSLDS";
        const string USERDATASOURCE_P_EPOADS = "P_EPOADS";
        const string USERDATASOURCE_P_APQDS = "P_APQDS";
        const string USERDATASOURCE_P_APPDS = "P_APPDS";
        const string USERDATASOURCE_P_EACHDS = "P_EACHDS";
        const string USERDATASOURCE_P_NURPDS = "P_NURPDS";
        const string USERDATASOURCE_P_NARPDS = "P_NARPDS";
        const string USERDATASOURCE_SE_EADS = "SE_EADS";
        const string USERDATASOURCE_SE_NUNSCDS = "SE_NUNSCDS";
        const string USERDATASOURCE_SE_NSDDS = "SE_NSDDS";
        const string USERDATASOURCE_SE_EXSLTDS = "SE_EXSLTDS";
        const string USERDATASOURCE_MULTILANG = "multiLang";
        const string USERDATASOURCE_SH_ETNDS = "SH_ETNDS";
        const string USERDATASOURCE_SH_EFPDS = "SH_EFPDS";

        const string FOLDER_GENERAL = "General";
        const string FOLDER_EMAILSETUP = "EmailSetup";
        const string FOLDER_PAYMENTS = "Payments";
        const string FOLDER_SERVCALLS = "ServCalls";
        const string FOLDER_SHIPPING = "Shipping";

        /// <summary>
        /// CHECKBOX_C_NTYSERVC and CHECKBOX_C_NTYP_GtURLCCSERVC both hold "C_NtyServC", so either
        /// constant reaches the same check box item.
        /// </summary>
        const string CHECKBOX_C_NTYSERVC = "C_NtyServC";

        const string DATATABLE_DTCNTRY = "DTCNTRY";
        const string DATACOLUMN_DTCNTRY_CODE = "Code";
        const string DATACOLUMN_DTCNTRY_COUNTRY = "Country";
        const string DATACOLUMN_DTCNTRY_SEL = "Sel";

        const string MATRIX_CN_MATRIX = "CN_Matrix";
        const string MATRIXCOLUMN_CN_CODE = "Code";
        const string MATRIXCOLUMN_CN_COUNTRY = "Country";
        const string MATRIXCOLUMN_CN_SEL = "Sel";

        /// <summary>
        /// The gateway matrix is found under "P_GWAYMTX", not under a string that echoes the
        /// constant's name. Rows of its companion table DTGWAY are keyed by P_GateCU.
        /// </summary>
        const string MATRIX_GWAY_MATRIX = "P_GWAYMTX";
        const string DATATABLE_DTGWAY = "DTGWAY";

        const string DATATABLE_DTGWCCARD = "DTGWCCARD";
        const string DATACOLUMN_DTGWCCARD_P_GATECU = "P_GateCU";
        const string DATACOLUMN_DTGWCCARD_CCCODE = "CCCode";
        const string DATACOLUMN_DTGWCCARD_CCARD = "CCard";
        const string DATACOLUMN_DTGWCCARD_NAME = "Name";

        /// <summary>
        /// The DTGWAY column for B2B enabling is "P_EnbB2B", shorter than its constant name
        /// suggests. As with every constant here, the string value is what the table knows.
        /// </summary>
        const string DATACOLUMN_DTGWAY_P_GATECU = "P_GateCU";
        const string DATACOLUMN_DTGWAY_P_MRCLOGCC = "P_MrcLogCC";
        const string DATACOLUMN_DTGWAY_P_ENBCCPAY = "P_EnbCCPay";
        const string DATACOLUMN_DTGWAY_P_GATECC = "P_GateCC";
        const string DATACOLUMN_DTGWAY_P_B1CCPAYM = "P_B1CCPayM";
        const string DATACOLUMN_DTGWAY_P_GTURLCC = "P_GtURLCC";
        const string DATACOLUMN_DTGWAY_P_MRCPASSC = "P_MrcPassC";
        const string DATACOLUMN_DTGWAY_P_ENBB2BPAY = "P_EnbB2B";
        const string DATACOLUMN_DTGWAY_P_B2BPAYM = "P_B2BPayM";

        const string DATATABLE_DTGWFIELD = "DTGWFIELD";
        const string DATACOLUMN_DTGWFIELD_P_GATECU = "P_GateCU";
        const string DATACOLUMN_DTGWFIELD_FIELD = "Field";
        const string DATACOLUMN_DTGWFIELD_VALUE = "Value";

        const string FOLDER_WELCOME = "Welcome";
        const string STATICTEXT_WTEXTLBL = "WTextLbl";
        const string EDITTEXT_WTEXTTXT = "WTextTxt";
        const string EDITTEXT_WPTITTXT = "WPTitTxt";
        const string EDITTEXT_WPHDRTXT = "WPHdrTxt";
        const string STATICTEXT_WLINKTXT = "WLinkLbl";
        const string EDITTEXT_WLINKLBL = "WLinkTxt";
        const string EDITTEXT_WIMGTXT = "WImgTxt";
        const string LINKEDBUTTON_EDIMG = "lnkEdWImg";
        const string USERDATASOURCE_IMAGE = "Image";
        const string BUTTON_P_NCURRBTN = "P_NCURRBTN";
        const string BUTTON_P_DCURRBTN = "P_DCURRBTN";

        const string USERDATASOURCE_O_EQAQRY = "O_EQAQRY";
        const string USERDATASOURCE_O_UOP10 = "O_UOP10";
        const string CHECKBOX_O_EQAQ = "O_Eqaq";
        const string CHECKBOX_O_UOP10 = "O_Uop10";
        const string BUTTON_O_HELPB = "O_HelpB";

        const string BUTTON_P_ACHPLUS = "P_ACHPLUS";
        const string BUTTON_P_ACHMIN = "P_ACHMIN";
        const string BUTTON_S_PLUS = "S_PLUS";
        const string BUTTON_S_MIN = "S_MIN";
        const string USERDATASOURCE_P_UAB1CFP = "P_UAB1CFP";
        const string OPTIONBUTTON_P_UACOPT = "P_UACOpt";
        const string OPTIONBUTTON_P_USCOPTB = "P_USCOpt";
        const string CHECKBOX_G_RSTPASS = "G_RstPass";
        const string CHECKBOX_G_ESNGLSGN = "G_ESnglSgn";
        const string STATICTEXT_G_SSTNLBL = "G_SSTNlbl";
        const string EDITTEXT_G_SSTOKN = "G_SSTokN";
        const string STATICTEXT_G_SSOLBLBL = "G_SSOLBlbl";
        const string EDITTEXT_G_SSLPURL = "G_SSLpURL";
        const string CHECKBOX_G_ENBRPTVW = "G_EnbRptVw";
        const string STATICTEXT_G_LMRPTLBL = "G_LmRptLbl";
        const string COMBOBOX_G_RPTVWED = "G_RptVwEd";
        const string STATICTEXT_G_EDITLAY = "G_EditLay";
        const string STATICTEXT_G_CPWLBL = "G_CPWlbl";
        const string EDITTEXT_G_CSTPTLWB = "G_CstPtlWb";
        const string EDITTEXT_E_DSCHADD = "edSchAdd";
        const string STATICTEXT_G_CPEXLBL = "G_CPExLbl";
        /// <summary>
        /// Item UID "1" is the one the SAP Business One client reserves for a form's standard
        /// OK/Add/Update button, so this button gets the client's built-in handling. "Cancel" is
        /// not a reserved UID.
        /// </summary>
        const string BUTTON_OK = "1";
        const string BUTTON_CANCEL = "Cancel";
        const string STATICTEXT_E_DFTFRMLB = "E_DftFrmLb";
        const string EDITTEXT_E_DFTFROM = "E_DftFrom";
        const string CHECKBOX_E_OVRDEF = "E_OvrDef";
        const string STATICTEXT_E_PYMLBL = "E_PymLbl";
        const string EDITTEXT_E_EMLPAY = "E_EmlPay";
        const string STATICTEXT_E_ORDPLBL = "E_OrdPLbl";
        const string EDITTEXT_E_EMLORDPD = "E_EmlOrdPd";
        const string STATICTEXT_E_SERCLLB = "E_SerClLb";
        const string EDITTEXT_E_EMLSRVCL = "E_EmlSrvCl";
        const string STATICTEXT_E_SMTPLBL = "E_SMTPlbl";
        const string EDITTEXT_E_SMTPSER = "E_SMTPSer";
        const string STATICTEXT_E_USRNMLBL = "E_UsrNmLbl";
        const string EDITTEXT_E_USRNAME = "E_UsrName";
        const string STATICTEXT_E_PSSWDLBL = "E_PsswdLbl";
        const string EDITTEXT_E_PASSWORD = "E_Password";
        const string STATICTEXT_E_DMNLBL = "E_DmnLbl";
        const string EDITTEXT_E_DOMAIN = "E_Domain";
        const string STATICTEXT_E_PORTLBL = "E_PortLbl";
        const string EDITTEXT_E_PORT = "E_Port";
        const string CHECKBOX_E_ENABLESS = "E_EnableSS";
        const string CHECKBOX_P_ENABLEPY = "P_EnablePy";
        const string CHECKBOX_P_ALLOWQTE = "P_AllowQte";
        const string CHECKBOX_P_ALLOWPPT = "P_AllowPPt";
        const string STATICTEXT_O_ORDTYPLB = "O_OrdTypLb";
        const string COMBOBOX_O_ORDERTYP = "O_OrderTyp";
        const string CHECKBOX_O_ENBLPREV = "O_EnblPrev";
        const string CHECKBOX_O_EBLCUSTA = "O_EblCustA";
        const string CHECKBOX_O_ACREOR = "O_AllowOr";
        const string CHECKBOX_O_ACREQT = "O_AllowQt";
        const string CHECKBOX_O_AEDOR = "O_EditOr";
        const string CHECKBOX_O_AEDQT = "O_EditQt";
        const string STATICTEXT_O_DFTTXLBL = "O_DftTxLbl";
        const string COMBOBOX_O_DFTTAXCO = "O_DftTaxCo";
        const string CHECKBOX_O_NTFYUSR = "O_NtfyUsr";
        const string CHECKBOX_O_NTFYSLEM = "O_NtfySlEm";
        const string CHECKBOX_O_NTFYINSS = "O_NtfyInsS";
        const string STATICTEXT_O_INSSLSLB = "O_InsSlsLb";
        const string EDITTEXT_O_INSSLSEM = "O_InsSlsEm";
        const string CHECKBOX_O_ENBORDPA = "O_EnbOrdPa";
        const string CHECKBOX_O_STPORDCR = "O_StpOrdCr";
        const string CHECKBOX_O_NTFYADMF = "O_NtfyAdmF";
        const string STATICTEXT_O_ADMEMLLB = "O_AdmEmlLb";
        const string EDITTEXT_O_ADMEML = "O_AdmEml";
        const string CHECKBOX_C_EBLATTC = "C_EblAttc";
        const string STATICTEXT_C_FLUPDILB = "C_FlUpDiLb";
        const string EDITTEXT_C_FLEUPDIR = "C_FleUpDir";
        const string STATICTEXT_C_FLUPURLB = "C_flUpUrLb";
        const string EDITTEXT_C_FLEUPURL = "C_FleUpURL";
        const string STATICTEXT_C_URLLBL = "C_URLLbl";
        const string CHECKBOX_C_NTYUSRCA = "C_NtyUsrCa";
        const string CHECKBOX_C_NTYP_GtURLCCSERVC = "C_NtyServC";
        const string STATICTEXT_C_SRVDSKEL = "C_SrvDskEL";
        const string EDITTEXT_C_SRVDSKEM = "C_SrvDskEm";
        const string CHECKBOX_S_ENBTRKNU = "S_EnbTrkNu";
        const string CHECKBOX_S_ENBLFALL = "S_EnblFall";
        const string EDITTEXT_S_FALLBKPR = "S_FallbkPr";
        const string STATICTEXT_S_SHIPPVLB = "S_ShipPvLb";
        const string MATRIX_S_PROVIDER = "S_Provider";
        const string MATRIXCOLUMN_S_PROVIDER_ROW = "Row";
        const string MATRIXCOLUMN_S_PROVIDER_NAMECOL = "NameCol";
        const string MATRIXCOLUMN_S_PROVIDER_URLCOL = "URLCol";
        const string MATRIXCOLUMN_S_PROVIDER_EXPCOL = "ExpCol";

        /// <summary>
        /// P_B1CCPayM holds "P_B1CPMlbl", the UID of the label item itmP_B1CPMlbl. The DTGWAY
        /// column with the string "P_B1CCPayM" is reached through DATACOLUMN_DTGWAY_P_B1CCPAYM
        /// instead.
        /// </summary>
        const string P_B1CCPayM = "P_B1CPMlbl";
        const string CHECKBOX_P_ENBACH = "P_EnbACH";
        const string STATICTEXT_P_GTEACHLB = "P_GteACHLb";
        const string STATICTEXT_P_GTURLACH = "P_GtUrlACH";
        const string EDITTEXT_P_GTEURLAC = "P_GteUrlAC";
        const string STATICTEXT_P_MCLGACHL = "P_McLgACHL";
        const string EDITTEXT_P_MCHLGACH = "P_MchLgACH";
        const string STATICTEXT_P_MCPWACHL = "P_McPwACHl";
        const string EDITTEXT_P_MCHPWDAH = "P_MchPwdAH";
        const string STATICTEXT_P_TRGLACHL = "P_TrGLACHL";
        const string STATICTEXT_P_SPFDACHL = "P_SpFdACHL";
        const string MATRIX_P_SPFACH = "P_SPFACH";
        const string MATRIXCOLUMN_P_SPFACH_ROW = "Row";
        const string MATRIXCOLUMN_P_SPFACH_FIELD = "Field";
        const string MATRIXCOLUMN_P_SPFACH_VALUE = "Value";
        const string STATICTEXT_P_TRNSRVLB = "P_TrnSrvLb";
        const string EDITTEXT_P_TRANSSER = "P_TransSer";
        const string CHECKBOX_P_NTFYRECP = "P_NtfyRecP";
        const string CHECKBOX_P_NTFACCPA = "P_NtfAccPa";
        const string STATICTEXT_P_ACCEMLLB = "P_AccEmlLb";
        const string EDITTEXT_P_ACCEMLAD = "P_AccEmlAd";
        const string COMBOBOX_P_GATEACH = "P_GateACH";
        const string COMBOBOX_P_TRANSGLA = "P_TransGLA";
        const string EDITTEXT_DECOY = "DECOY";

        /// <summary>
        /// OAFHDR and OAFLNS share the same five column names: Code, FieldName, Label, Req and
        /// Order. Code that reads rows of one table can read the other by changing only the table
        /// name.
        /// </summary>
        const string DATATABLE_OAFHDR = "OAFHDR";
        const string DATACOLUMN_OAFHDR_CODE = "Code";
        const string DATACOLUMN_OAFHDR_FIELDNAME = "FieldName";
        const string DATACOLUMN_OAFHDR_LABEL = "Label";
        const string DATACOLUMN_OAFHDR_REQ = "Req";
        const string DATACOLUMN_OAFHDR_ORDER = "Order";
        const string DATATABLE_OAFLNS = "OAFLNS";
        const string DATACOLUMN_OAFLNS_CODE = "Code";
        const string DATACOLUMN_OAFLNS_FIELDNAME = "FieldName";
        const string DATACOLUMN_OAFLNS_LABEL = "Label";
        const string DATACOLUMN_OAFLNS_REQ = "Req";
        const string DATACOLUMN_OAFLNS_ORDER = "Order";

        const string STATICTEXT_OAFHDRLBL = "OAFHDRlbl";
        const string RECTANGLE_BORDER = "Border";
        const string RECTANGLE_G_SINGLESG = "G_SingleSg";
        const string RECTANGLE_G_REPORTVW = "G_ReportVw";
        const string RECTANGLE_E_MANAGFR = "E_ManagFr";
        const string RECTANGLE_E_ADVSMTP = "E_AdvSMTP";
        const string RECTANGLE_O_NOTIFIC = "O_Notific";
        const string RECTANGLE_O_ADVPROCE = "O_AdvProce";
        const string RECTANGLE_C_ATTACHME = "C_Attachme";
        const string RECTANGLE_C_NOTIFICA = "C_Notifica";
        const string RECTANGLE_P_PAYRECT = "P_PayRect";
        const string RECTANGLE_P_ACHRECT = "P_ACHRect";
        const string RECTANGLE_P_NOTIFCAT = "P_Notifcat";
        const string STATICTEXT_O_OP10LB = "O_Op10Lb";

        //Languages
        const string RECTANGLE_G_LANGRCT = "G_LangRct";
        /// <summary>
        /// Apart from V_0, each G_SLangMtx column UID below equals a GSLANG column name, so each
        /// matrix column can be bound to the data column of the same name. V_0 has no GSLANG
        /// counterpart.
        /// </summary>
        const string DATATABLE_GSLANG = "GSLANG";
        const string DATACOLUMN_GSLANG_SEL = "Sel";
        const string DATACOLUMN_GSLANG_CODE = "Code";
        const string DATACOLUMN_GSLANG_NAME = "Name";
        const string DATACOLUMN_GSLANG_ISO = "ISO";
        const string DATACOLUMN_GSLANG_LOCALECODE = "LocaleCode";
        const string DATACOLUMN_GSLANG_B1LANG = "B1Lang";
        const string CHECKBOX_G_MLANGCHK = "G_MLangChk";
        const string STATICTEXT_G_SLANGLBL = "G_SLangLbl";
        const string MATRIX_G_SLANGMTX = "G_SLangMtx";
        const string MATRIXCOLUMN_G_SLANGMTX_BLANK = "V_0";
        const string MATRIXCOLUMN_G_SLANGMTX_SEL = "Sel";
        const string MATRIXCOLUMN_G_SLANGMTX_CODE = "Code";
        const string MATRIXCOLUMN_G_SLANGMTX_NAME = "Name";
        const string MATRIXCOLUMN_G_SLANGMTX_ISO = "ISO";
        const string MATRIXCOLUMN_G_SLANGMTX_B1LANG = "B1Lang";
        const string MATRIXCOLUMN_G_SLANGMTX_LOCALECODE = "LocaleCode";
        const string BUTTON_G_MLOCBTN = "G_MLocBtn";
        const string BUTTON_SET_DEFAULT_LANGUAGE = "btDefLang";
        const string RECTANGLE_RECLANGS = "recLangs";
        const string CHECKBOX_CKMULTI = "ckMulti";
        const string STATICTEXT_STSUPLANG = "stSupLang";
        const string GRID_GRLANGS = "grLangs";
        const string STATICTEXT_DEFAULTLANGUAGE = "lbDefLang";

        /// <summary>
        /// The U_ prefix is the SAP Business One convention for user-defined field columns, so
        /// "U_zed_Config" is the database column name of a user-defined field. That name is needed
        /// wherever the field is read or written by column.
        /// </summary>
        const string UDF_ZED_CONFIG = "U_zed_Config";
        /// <summary>
        /// Menu events identify menus by a string UID, so the add-row and delete-row menu IDs are
        /// kept as strings and compared as text.
        /// </summary>
        const string ADD_ROW_MENU = "1292";
        const string DELETE_ROW_MENU = "1293";
        const string HELP_URL = "https://productdocs.example";
        const string LOCATION_HEADER = "Header";
        const string LOCATION_LINE = "Line";
        /// <summary>
        /// "ZPORCO" begins with "ZPORC". A starts-with or contains test against CP_APPLICATION
        /// would also match ORDERPAD_APPLICATION; only an equality test tells the two apart.
        /// </summary>
        const string CP_APPLICATION = "ZPORC";
        const string ORDERPAD_APPLICATION = "ZPORCO";
        const string DEFAULT_FEETYPE = "FIXED";

        /// <summary>
        /// This list is not initialised in its declaration, so it is null until it is assigned.
        /// Enumerating it or adding to it before then throws a NullReferenceException.
        /// </summary>
        List<melriNex.Objects.B2B.PortalLanguage> languages;

    }//end class
}//end namespace
