/*
 * Declares the SAP Business One user form for web store settings and starts it up. The form is
 * driven by string UIDs of items, matrix and grid columns, data tables and user data sources, and
 * it holds a typed field for each control the code works with. It also keeps state for the store
 * and preset being edited, the matrix row under edit, the label being picked and a label cache.
 * InitializeObject sets the form XML name, runs the base setup as a user form, registers the form
 * with the add-on and only then calls LoadScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using melriNex;
using welnoTra.BLL.Objects.RestClients;
namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : melreTro.v33ParentSboForm
    {
        /// <summary>
        /// The same value is given to FormXMLFile in InitializeObject, so this one string names the
        /// form and picks its XML layout. It is public, so other code can use it as well.
        /// </summary>
        public const string FORM_ID = "ZEDS_WEBSTORE";
        /// <summary>
        /// The DTTmpProp table has four columns, including DispName. The DT_TMPPROP table further
        /// down has the same Property, Value and DataType column names but no DispName, so lookups
        /// must name the right table.
        /// </summary>
        private const string DATATABLE_DTTMPPROP = "DTTmpProp";
        private const string DATACOLUMN_DTTMPPROP_PROPERTY = "Property";
        private const string DATACOLUMN_DTTMPPROP_VALUE = "Value";
        private const string DATACOLUMN_DTTMPPROP_DISPNAME = "DispName";
        private const string DATACOLUMN_DTTMPPROP_DATATYPE = "DataType";
        private const string USERDATASOURCE_FOLDERDS = "FolderDS";
        /// <summary>
        /// In the SAP Business One UI API, item UIDs "1" and "2" are the ones the client treats as
        /// the standard OK/Add and Cancel buttons. That is why these two buttons have bare numbers
        /// instead of descriptive UIDs.
        /// </summary>
        private const string BUTTON_2 = "2";
        private const string BUTTON_1 = "1";
        private const string STATICTEXT_NAMELBL = "NameLbl";
        private const string STATICTEXT_DESPRESLBL = "DesPresLbl";
        private const string STATICTEXT_SRCHCOLLBL = "SrchColLbl";
        private const string EDITTEXT_NAMETXT = "NameTxt";
        /// <summary>
        /// The constant's name says PresetId, but its UID is "DesPreTxt", and the backing fields
        /// itmDesPreTxt and eDesPreTxt follow the UID. Searches for this control should use the
        /// string value.
        /// </summary>
        private const string EDITTEXT_PRESETIDTXT = "DesPreTxt";
        private const string COMBOBOX_DESPRESCBO = "DesPresCbo";
        private const string COMBOBOX_SRCHCOLCBO = "SrchColCbo";
        private const string LINKEDBUTTON_SRCHCOLLNK = "SrchColLnk";
        private const string LINKEDBUTTON_DESPRESLNK = "DesPresLnk";
        private const string EDITTEXT_CODETXT = "CodeTxt";
        private const string FOLDER_PRODFFLD = "ProdFFld";
        private const string FOLDER_PRODTFLD = "ProdTFld";
        private const string FOLDER_CARTFLD = "CartFld";
        private const string FOLDER_INVAVFLD = "InvAvFld";
        /// <summary>
        /// The ProdFMtx matrix has five columns: V_1, LineId, Field, Condition and Value.
        /// </summary>
        private const string MATRIX_PRODFMTX = "ProdFMtx";
        private const string MATRIXCOLUMN_PRODFMTX_V_1 = "V_1";
        private const string MATRIXCOLUMN_PRODFMTX_LINEID = "LineId";
        private const string MATRIXCOLUMN_PRODFMTX_FIELD = "Field";
        private const string MATRIXCOLUMN_PRODFMTX_CONDITION = "Condition";
        private const string MATRIXCOLUMN_PRODFMTX_VALUE = "Value";
        private const string BUTTON_ADDPFBTN = "AddPFBtn";
        private const string BUTTON_DELPFBTN = "DelPFBtn";
        private const string STATICTEXT_FILTEMLBL = "filteMLbl";
        private const string OPTIONBTN_ALLCONDOPT = "AllCondOpt";
        private const string OPTIONBTN_ANYCONDOPT = "AnyCondOpt";
        private const string OPTIONBTN_CARTPRVOPT = "CartPrvOpt";
        private const string OPTIONBTN_REDOPADOPT = "RedOPadOpt";
        private const string OPTIONBTN_PIMAGEOPT = "PImageOpt";
        private const string OPTIONBTN_SIMAGEOPT = "SImageOpt";
        private const string OPTIONBTN_NIMAGEOPT = "NImageOpt";
        private const string CHECKBOX_WEBNAMECHK = "WebNameChk";
        private const string CHECKBOX_ITEMCODCHK = "ItemCodChk";
        /// <summary>
        /// This control is a checkbox despite the "Opt" suffix in its UID, and it is held in the
        /// CheckBox field cOrdSubOpt.
        /// </summary>
        private const string CHECKBOX_ORDSUBOPT = "OrdSubOpt";
        private const string CHECKBOX_LINESUBCHK = "LineSubChk";
        private const string CHECKBOX_INCARTCHK = "InCartChk";
        private const string STATICTEXT_IMAGELBL = "ImageLbl";
        private const string CHECKBOX_DISPINVCHK = "DispInvChk";
        private const string STATICTEXT_DEFBCKLBL = "DefBckLbl";
        private const string STATICTEXT_ALLOWBOLBL = "AllowBOLbl";
        private const string STATICTEXT_AVLTHRLBL = "AvlThrLbl";
        private const string STATICTEXT_INVLCKLBL = "InvLckLbl";
        private const string STATICTEXT_QUERYCALBL = "QueryCaLbl";
        private const string STATICTEXT_QUERYLBL = "QueryLbl";
        private const string COMBOBOX_ALLOWBOCBO = "AllowBOCbo";
        private const string COMBOBOX_QUERYCACBO = "QueryCaCbo";
        private const string COMBOBOX_QUERYCBO = "QueryCbo";
        private const string LINKEDBUTTON_QUERYLNK = "QueryLnk";
        /// <summary>
        /// The UID ends in "Cbo", but the control is an edit text and is held in the EditText field
        /// eAvlThrCbo.
        /// </summary>
        private const string EDITTEXT_AVLTHRCBO = "AvlThrCbo";
        private const string CHECKBOX_HIDEITMCHK = "HideItmChk";
        private const string MATRIX_PRDLNMTX = "PrdLnMtx";
        private const string MATRIXCOLUMN_PRDLNMTX_V_0 = "V_0";
        private const string MATRIX_PRDHRDMTX = "PrdHrdMtx";
        /// <summary>
        /// The constant's name ends in V_1, but its UID is "V_-1". It differs from the ProdFMtx
        /// column "V_1", so the two matrices cannot share one column constant.
        /// </summary>
        private const string MATRIXCOLUMN_PRDHRDMTX_V_1 = "V_-1";
        /// <summary>
        /// "LineId" is also the UID of a ProdFMtx column. Column UIDs are looked up per matrix, so
        /// the same string does not clash.
        /// </summary>
        private const string MATRIXCOLUMN_PRDHRDMTX_LINEID = "LineId";
        private const string MATRIXCOLUMN_PRDHRDMTX_NAME = "Name";
        private const string MATRIXCOLUMN_PRDHRDMTX_PROPERTIES = "Properties";
        private const string EDITTEXT_AVLHLPTXT = "AvlHlpTxt";
        private const string COMBOBOX_DEFWHS = "DefWhs";
        private const string FOLDER_WELFLD = "WelFld";
        private const string COMBOBOX_CBTEMPL = "cbTempl";
        private const string STATICTEXT_STTEMPL = "stTempl";
        private const string STATICTEXT_STTMPPROP = "stTmpProp";
        private const string GRID_GRTMPPROP = "grTmpProp";
        /// <summary>
        /// The DT_TMPPROP table is separate from DTTmpProp and has only three columns.
        /// </summary>
        private const string DATATABLE_DT_TMPPROP = "DT_TMPPROP";
        private const string DATACOLUMN_DT_TMPPROP_PROPERTY = "Property";
        private const string DATACOLUMN_DT_TMPPROP_VALUE = "Value";
        private const string DATACOLUMN_DT_TMPPROP_DATATYPE = "DataType";
        private const string STATICTEXT_LBLTMPPROPS = "lTmpProps";
        private const string EDITTEXT_WELTEMPLATE = "WelTmpTxt";
        private const string EDITTEXT_WELTEMPLATEPROPS = "WelTmpPrps";
        private const string STATICTEXT_LBTMPTYPE = "lbTmpType";
        private const string COMBOBOX_CBTMPTYPE = "cbTmpType";
        private const string STATICTEXT_LBLOC = "lbLoc";
        private const string COMBOBOX_CBLOC = "cbLoc";
        private const string GRID_GRLABELS = "grLabels";
        private const string STATICTEXT_LBLABELS = "lbLabels";
        private const string BUTTON_BTADDLBL = "btAddLbl";
        private const string BUTTON_BTDELLLB = "btDelLlb";
        private const string BUTTON_BTCOPYLBL = "btCopyLbl";
        /// <summary>
        /// The DTLabels table has five columns: Name, Type, Value, Comment and IsImage.
        /// </summary>
        private const string DATATABLE_DT_LABELS = "DTLabels";
        /// <summary>
        /// FIELD_LABELS and EDITTEXT_LABELS are both "Labels". One is used as a field name and the
        /// other as an item UID, so changing one string does not change the other.
        /// </summary>
        private const string FIELD_LABELS = "Labels";
        private const string FIELD_LOCALE = "Locale";
        private const string DATACOLUMN_DT_LABELS_NAME = "Name";
        private const string DATACOLUMN_DT_LABELS_TYPE = "Type";
        private const string DATACOLUMN_DT_LABELS_VALUE = "Value";
        private const string DATACOLUMN_DT_LABELS_COMMENT = "Comment";
        private const string DATACOLUMN_DT_LABELS_IS_IMAGE = "IsImage";
        private const string EDITTEXT_LOCALECODE = "LocaleCode";
        private const string EDITTEXT_LABELS = "Labels";
        /// <summary>
        /// These are UIDs of user data sources. The form binds controls to them without tying them
        /// to a database table.
        /// </summary>
        private const string USERDATASOURCE_TMPLATETYPE = "UDTmpType";
        private const string USERDATASOURCE_IMAGE = "Image";
        /// <summary>
        /// Each UI element below is held twice. The Item field gives access to layout, visibility
        /// and enabled state, and the second field is the typed object for that element's own API,
        /// such as a Button, Matrix or Grid.
        /// </summary>
        private SAPbouiCOM.DataTable dDTTmpProp;
        private SAPbouiCOM.Item itmFolderDS;
        private SAPbouiCOM.UserDataSource uFolderDS;
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itmNameLbl;
        private SAPbouiCOM.StaticText sNameLbl;
        private SAPbouiCOM.Item itmDesPresLbl;
        private SAPbouiCOM.StaticText sDesPresLbl;
        private SAPbouiCOM.Item itmSrchColLbl;
        private SAPbouiCOM.StaticText sSrchColLbl;
        private SAPbouiCOM.Item itmNameTxt;
        private SAPbouiCOM.EditText eNameTxt;
        private SAPbouiCOM.Item itmDesPreTxt;
        private SAPbouiCOM.EditText eDesPreTxt;
        private SAPbouiCOM.Item itmDesPresCbo;
        private SAPbouiCOM.ComboBox cDesPresCbo;
        private SAPbouiCOM.Item itmSrchColCbo;
        private SAPbouiCOM.ComboBox cSrchColCbo;
        private SAPbouiCOM.Item itmSrchColLnk;
        private SAPbouiCOM.LinkedButton lSrchColLnk;
        private SAPbouiCOM.Item itmDesPresLnk;
        private SAPbouiCOM.LinkedButton lDesPresLnk;
        private SAPbouiCOM.Item itmCodeTxt;
        private SAPbouiCOM.EditText eCodeTxt;
        private SAPbouiCOM.Item itmProdFFld;
        private SAPbouiCOM.Folder fProdFFld;
        private SAPbouiCOM.Item itmProdTFld;
        private SAPbouiCOM.Folder fProdTFld;
        private SAPbouiCOM.Item itmCartFld;
        private SAPbouiCOM.Folder fCartFld;
        private SAPbouiCOM.Item itmInvAvFld;
        private SAPbouiCOM.Folder fInvAvFld;
        private SAPbouiCOM.Item itmProdFMtx;
        private SAPbouiCOM.Matrix mProdFMtx;
        private SAPbouiCOM.Item itmAddPFBtn;
        private SAPbouiCOM.Button bAddPFBtn;
        private SAPbouiCOM.Item itmDelPFBtn;
        private SAPbouiCOM.Button bDelPFBtn;
        private SAPbouiCOM.Item itmfilteMLbl;
        private SAPbouiCOM.StaticText sfilteMLbl;
        private SAPbouiCOM.Item itmAllCondOpt;
        private SAPbouiCOM.OptionBtn oAllCondOpt;
        private SAPbouiCOM.Item itmAnyCondOpt;
        private SAPbouiCOM.OptionBtn oAnyCondOpt;
        private SAPbouiCOM.Item itmCartPrvOpt;
        private SAPbouiCOM.OptionBtn oCartPrvOpt;
        private SAPbouiCOM.Item itmRedOPadOpt;
        private SAPbouiCOM.OptionBtn oRedOPadOpt;
        private SAPbouiCOM.Item itmPImageOpt;
        private SAPbouiCOM.OptionBtn oPImageOpt;
        private SAPbouiCOM.Item itmSImageOpt;
        private SAPbouiCOM.OptionBtn oSImageOpt;
        private SAPbouiCOM.Item itmNImageOpt;
        private SAPbouiCOM.OptionBtn oNImageOpt;
        private SAPbouiCOM.Item itmWebNameChk;
        private SAPbouiCOM.CheckBox cWebNameChk;
        private SAPbouiCOM.Item itmItemCodChk;
        private SAPbouiCOM.CheckBox cItemCodChk;
        private SAPbouiCOM.Item itmOrdSubOpt;
        private SAPbouiCOM.CheckBox cOrdSubOpt;
        private SAPbouiCOM.Item itmLineSubChk;
        private SAPbouiCOM.CheckBox cLineSubChk;
        private SAPbouiCOM.Item itmInCartChk;
        private SAPbouiCOM.CheckBox cInCartChk;
        private SAPbouiCOM.Item itmImageLbl;
        private SAPbouiCOM.StaticText sImageLbl;
        private SAPbouiCOM.Item itmDispInvChk;
        private SAPbouiCOM.CheckBox cDispInvChk;
        private SAPbouiCOM.Item itmDefBckLbl;
        private SAPbouiCOM.StaticText sDefBckLbl;
        private SAPbouiCOM.Item itmAllowBOLbl;
        private SAPbouiCOM.StaticText sAllowBOLbl;
        private SAPbouiCOM.Item itmAvlThrLbl;
        private SAPbouiCOM.StaticText sAvlThrLbl;
        private SAPbouiCOM.Item itmInvLckLbl;
        private SAPbouiCOM.StaticText sInvLckLbl;
        private SAPbouiCOM.Item itmQueryCaLbl;
        private SAPbouiCOM.StaticText sQueryCaLbl;
        private SAPbouiCOM.Item itmQueryLbl;
        private SAPbouiCOM.StaticText sQueryLbl;
        private SAPbouiCOM.Item itmAllowBOCbo;
        private SAPbouiCOM.ComboBox cAllowBOCbo;
        private SAPbouiCOM.Item itmQueryCaCbo;
        private SAPbouiCOM.ComboBox cQueryCaCbo;
        private SAPbouiCOM.Item itmQueryCbo;
        private SAPbouiCOM.ComboBox cQueryCbo;
        private SAPbouiCOM.Item itmQueryLnk;
        private SAPbouiCOM.LinkedButton lQueryLnk;
        private SAPbouiCOM.Item itmAvlThrCbo;
        private SAPbouiCOM.EditText eAvlThrCbo;
        private SAPbouiCOM.Item itmHideItmChk;
        private SAPbouiCOM.CheckBox cHideItmChk;
        private SAPbouiCOM.Item itmPrdLnMtx;
        private SAPbouiCOM.Matrix mPrdLnMtx;
        private SAPbouiCOM.Item itmPrdHrdMtx;
        private SAPbouiCOM.Matrix mPrdHrdMtx;
        private SAPbouiCOM.Item itmAvlHlpTxt;
        private SAPbouiCOM.EditText eAvlHlpTxt;
        private SAPbouiCOM.Item itmDefWhs;
        private SAPbouiCOM.ComboBox cDefWhs;
        private SAPbouiCOM.Item itmLblFld;
        private SAPbouiCOM.Folder fLblFld;
        private SAPbouiCOM.Item itmWelFld;
        private SAPbouiCOM.Folder fWelFld;
        private SAPbouiCOM.Item itmcbTempl;
        private SAPbouiCOM.ComboBox ccbTempl;
        private SAPbouiCOM.Item itmstTempl;
        private SAPbouiCOM.StaticText sstTempl;
        private SAPbouiCOM.Item itmstTmpProp;
        private SAPbouiCOM.StaticText sstTmpProp;
        private SAPbouiCOM.Item itmgrTmpProp;
        private SAPbouiCOM.Grid ggrTmpProp;
        /// <summary>
        /// This DataTable object backs the DT_TMPPROP table and is separate from dDTTmpProp above.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_TMPPROP;
        private SAPbouiCOM.Item itmWelTemplTxt;
        private SAPbouiCOM.EditText eWelTemplTxt;
        private SAPbouiCOM.Item itmWelTemplProps;
        private SAPbouiCOM.EditText eWelTemplProps;
        private SAPbouiCOM.Item itmlbTmpType;
        private SAPbouiCOM.StaticText slbTmpType;
        private SAPbouiCOM.Item itmcbTmpType;
        private SAPbouiCOM.ComboBox ccbTmpType;
        private SAPbouiCOM.Item itmlbLoc;
        private SAPbouiCOM.StaticText slbLoc;
        private SAPbouiCOM.Item itmcbLoc;
        private SAPbouiCOM.ComboBox ccbLoc;
        private SAPbouiCOM.Item itmgrLabels;
        private SAPbouiCOM.Grid ggrLabels;
        private SAPbouiCOM.Item itmlbLabels;
        private SAPbouiCOM.StaticText slbLabels;
        private SAPbouiCOM.Item itmbtAddLbl;
        private SAPbouiCOM.Button bbtAddLbl;
        private SAPbouiCOM.Item itmbtDelLlb;
        private SAPbouiCOM.Button bbtDelLlb;
        /// <summary>
        /// This DataTable object backs DTLabels, the table with the Name, Type, Value, Comment and
        /// IsImage columns.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_Labels;
        private SAPbouiCOM.Item itmLocaleCode;
        private SAPbouiCOM.EditText eLocaleCode;
        private SAPbouiCOM.Item itmLabels;
        private SAPbouiCOM.EditText eLabels;
        /// <summary>
        /// These hold the UDTmpType and Image user data sources.
        /// </summary>
        private SAPbouiCOM.UserDataSource uTmpType;
        private SAPbouiCOM.UserDataSource uImage;
        /// <summary>
        /// The code "New" and the caption "Add New Preset" are paired, for a choice that stands for
        /// creating a preset rather than an existing preset code.
        /// </summary>
        private const string NEW_PRESET_CODE = "New";
        private const string NEW_PRESET_NAME = "Add New Preset";
        private const string TEMPLATECONTEXTWELCOME = "Welcome";
        /// <summary>
        /// This one string holds three comma-separated contexts. Code that matches a single context
        /// against it has to split it or search inside it.
        /// </summary>
        private const string TEMPLATECONTEXT_PRODUCTDETAILS = "ProductDetails,Products,Search";
        private const string DEFAULT_LOCALE = "ZLOC0001";
        /// <summary>
        /// The U_ prefix is the SAP Business One naming rule for user-defined fields.
        /// </summary>
        private const string FIELD_DEFAULT_LABELS = "U_LABELS";
        private SAPbouiCOM.UserDataSource udSignalControl;
        /// <summary>
        /// These three caches start as empty strings, not null, so string comparisons and length
        /// checks on them work before the first value is stored.
        /// </summary>
        private string _currentLanguage = string.Empty;
        private string _portalViewerCache = string.Empty;
        private string _currentTemplate = string.Empty;
        /// <summary>
        /// The reference is typed to ZEDS_ManageStoreFronts and is not set during InitializeObject,
        /// so it stays null until other code assigns it.
        /// </summary>
        private ZEDS_ManageStoreFronts Father;
        /// <summary>
        /// This flag starts false, so the form does not start in find mode.
        /// </summary>
        private bool bIsFindAction = false;
        /// <summary>
        /// _storeId and _presetId start as null, while _newStoreId starts empty. Checks on these
        /// fields must allow for both states.
        /// </summary>
        private string _storeId;
        private string _presetId;
        private string _newStoreId = string.Empty;
        /// <summary>
        /// The value -1 means no matrix row is being edited. SAP Business One matrix rows are
        /// numbered from 1, so -1 can never match a real row.
        /// </summary>
        private int iFilterEditRow = -1;
        /// <summary>
        /// This starts at 0 because int fields default to 0.
        /// </summary>
        private int _selectedLabel;
        private welnoTra.BLL.Objects.RestClients.SortFieldInfo sortFields;
        /// <summary>
        /// An ExpandoObject used through IDictionary&lt;string, object&gt; allows keys to be added
        /// at run time. Its keys are case-sensitive. Setting a key through the indexer replaces its
        /// value, while Add with a key that already exists throws ArgumentException.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _labelsCache = new System.Dynamic.ExpandoObject();
        /// <summary>
        /// The order of the steps matters: first the XML name, then the base setup, then
        /// registration, then LoadScreen. SboForm is only used after the base setup has run.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_WEBSTORE Form.");
            // The XML name is assigned before base.InitializeObject is called, so the value is
            // already in place while the base setup runs.
            base.FormXMLFile = ZEDS_WEBSTORE.FORM_ID;
            // sft_User marks this as a user-defined form rather than a system form.
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.sft_User, FormUID);
            // GetType is not virtual, so "base." has no effect and this returns the runtime type.
            // For this class its namespace is "melriNex.Forms". For a type in the global
            // namespace, Namespace is null and the Remove call below would throw
            // NullReferenceException.
            string text = base.GetType().Namespace;
            // Drops the ".Forms" segment from the namespace to get the add-on's root namespace, so
            // "melriNex.Forms" becomes "melriNex". The length 6 is the length of ".Forms", and only
            // the first occurrence is removed. If the class is moved to a namespace without
            // ".Forms", IndexOf returns -1 and Remove throws ArgumentOutOfRangeException, so the
            // form would fail to initialize.
            text = text.Remove(text.IndexOf(".Forms"), 6);
            // Registers the form with the add-on under a key of the form UID, a semicolon and the
            // root namespace, for example "F_123;melriNex". This needs SboForm, so it must come
            // after base.InitializeObject. The key includes the namespace, so forms with the same
            // UID from different namespaces get different entries.
            ParentAddOn.SBOForms.Add(((SAPbouiCOM.IForm)this.SboForm).UniqueID + ";" + text, this);
            // LoadScreen is called last, so by the time it runs the form is already registered in
            // SBOForms and base.InitializeObject has already run.
            this.LoadScreen();
        }
    }
}
