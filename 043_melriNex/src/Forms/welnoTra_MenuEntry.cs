/*
 * Runs an SAP Business One add-on form that creates or edits a portal menu entry: name, category,
 * display type, description and role access, plus either a URL with an open mode (types S and V)
 * or a stored B1 query with cache seconds and parameter bindings. InitializeObject loads and
 * registers the form and LoadScreen binds the controls; a parent then calls PopulateControls to
 * fill combos and, for updates, read the saved rows. Item events go to small handlers, and
 * pressing OK validates the header and writes every table inside one company transaction. The
 * header row, parameter rows, role rows, sQueryCode, sMenuEntryID and sListToDel are shared by all
 * these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using melriNex.Helpers;
using melriNex.Objects;
using System.Reflection;
using System.Text.RegularExpressions;
using SAPbouiCOM;
using SAPbobsCOM;
using welnoTra.BLL;
using melriNex.Forms.B1Forms.Interfaces;
using welnoTra.DAL;
using welnoTra.BLL.Partials;
using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// Keeps a COM handle for each control in a field, so LoadScreen has to run before any event
    /// handler touches a control, and Release drops them all when the form closes. The form mode
    /// (add, update, OK) drives most branches: which save path runs, which combo entries are
    /// preselected and which user parameters are deleted on close.
    /// </summary>
    public class welnoTra_MenuEntry : v33ParentSboForm, ICFLQueryNew
    {
        #region Private Variables
        /// <summary>
        /// Parent form given to PopulateControls. After a successful OK press its ReLoadParentData
        /// is called, and when it is a welnoTra_ManageMenu its list is told about the added or
        /// changed entry. It is dereferenced without a null check, so PopulateControls must run
        /// first.
        /// </summary>
        private IMenuFather Father;
        /// <summary>
        /// Menu id passed to PopulateControls. It doubles as the application id for types and
        /// roles, and AddUpdateHDR writes it to both U_PortalParentMenuID and U_AppID of a new
        /// entry.
        /// </summary>
        private string sMenuFatherID = string.Empty;
        /// <summary>
        /// Code of the menu master row. It stays empty in add mode until AddUpdateHDR inserts the
        /// row and stores the new sequence code here; AddUpdateRoles, AddQuery and the linked-entry
        /// lookup all read it afterwards, so the header must be written first.
        /// </summary>
        private string sMenuEntryID = string.Empty;
        /// <summary>
        /// Menu order handed to the parent list. It is set only when AddUpdateHDR computes a fresh
        /// order (on insert or after a category change); otherwise it keeps its previous value.
        /// </summary>
        private string sMenuOrder = string.Empty;
        /// <summary>
        /// Copy of sMenuFatherID, used to fetch menu types and to filter the roles query.
        /// </summary>
        private string sApplicationID = string.Empty;
        /// <summary>
        /// Category read by LoadHDRData. AddUpdateHDR compares the current category with it to
        /// decide whether the entry needs a new order in its new category.
        /// </summary>
        private string sOrgCategory = string.Empty;
        /// <summary>
        /// Code of the query master row linked to this entry. It is loaded from U_QueryMasterId or
        /// set by AddQuery, and it scopes every parameter lookup, insert and delete. While it is
        /// empty, UpdateMenuEntry inserts a query row instead of updating one.
        /// </summary>
        private string sQueryCode = string.Empty;
        private string sqlPassword = string.Empty;
        /// <summary>
        /// True until PopulateControls finishes. While it is set, handlers skip their own Freeze
        /// calls, so the freeze held during population is not lifted part way through.
        /// </summary>
        private bool bIsLoading = true;
        /// <summary>
        /// Codes of user-parameter rows met while editing. LoadParameters and UpdateParamMtx add
        /// codes, AddUpdateParameters removes those still bound to a matrix row, and
        /// DeleteUserParams deletes whatever remains. Anything left here is therefore treated as
        /// orphaned.
        /// </summary>
        private List<string> sListToDel = new List<string>();
        private string connectionstring = string.Empty;
        /// <summary>
        /// Set from PopulateControls. When true, the category controls are hidden, the type combo
        /// is locked on update and AddUpdateHDR saves an empty category.
        /// </summary>
        private bool _isMenuEntry = false;
        /// <summary>
        /// Holds whichever of OK or Cancel was pressed last, recorded after the event. OnFormClose
        /// deletes session user parameters unless this equals BUTTON_1.
        /// </summary>
        private string sButtonPressed = string.Empty;
        #endregion

        #region Constants
        //Form Name - MAIN
        public const string FORM_ID = "ZEDS_MenuEntry";                                //Form type

        //Data tables
        private const string DATATABLE_DTHDR = "DTHDR";                                 //Data table Header
        private const string DATACOLUMN_DTHDR_MNAME = "MName";                          //Data column Menu Name
        private const string DATACOLUMN_DTHDR_CATEGORY = "Category";                    //Data column Category
        private const string DATACOLUMN_DTHDR_TYPE = "Type";                            //Data column Type
        private const string DATACOLUMN_DTHDR_DESCRIPTION = "Description";              //Data column Description
        private const string DATACOLUMN_DTHDR_SELALL = "SelAll";                        //Data column Selectall
        private const string DATACOLUMN_DTHDR_AALL = "AvaiAll";                         //Data column Available All
        private const string DATACOLUMN_DTHDR_QUERYCAT = "QueryCat";                    //Data column queryCat
        private const string DATACOLUMN_DTHDR_QUERY = "Query";                          //Data column Query
        private const string DATACOLUMN_DTHDR_TQUERY = "TQuery";                        //Data column Query String
        private const string DATACOLUMN_DTHDR_CACHE = "Cache";                          //Data column Cache
        private const string DATACOLUMN_DTHDR_URL = "URL";                              //Data column URL
        private const string DATACOLUMN_DTHDR_OPENLNK = "OpenLnk";                      //Data column Open Link

        private const string DATATABLE_DTPARAMS = "DTParams";                           //Data table Parameters
        private const string DATACOLUMN_DTPARAMS_BLANK = "Blank";                       //Data column Blank
        private const string DATACOLUMN_DTPARAMS_PARAMETER = "Parameter";               //Data column Parameter
        private const string DATACOLUMN_DTPARAMS_PARTYPE = "ParType";                   //Data column Parameter type
        private const string DATACOLUMN_DTPARAMS_PARVALUE = "ParValue";                 //Data column Parameter Value
        private const string DATACOLUMN_DTPARAMS_PARVARORG = "ParVarOrg";               //Data column Parameter Variable origin
        private const string DATACOLUMN_DTPARAMS_PARUSERID = "ParUserID";               //Data column Parameter User ID
        private const string DATACOLUMN_DTPARAMS_PARORGT = "ParOrgT";                   //Data column Parameter origin type
        private const string DATACOLUMN_DTPARAMS_ADDTYPE = "AddType";
        private const string DATACOLUMN_DTPARAMS_PUSERVAL = "PUserVal";                 //Data column Parameter User Val
        private const string DATACOLUMN_DTPARAMS_PUSERID = "PUserID";                   //Data column Parameter User ID
        private const string DATACOLUMN_DTPARAMS_PPROVAL = "PProVal";                   //Data column Parameter Profile Val
        private const string DATACOLUMN_DTPARAMS_PPRONAME = "PProName";                 //Data column Parameter Profile Name

        private const string DATATABLE_DTROLES = "DTRoles";                             //Data table Roles
        private const string DATACOLUMN_DTROLES_SEL = "Sel";                            //Data column Roles Selected
        private const string DATACOLUMN_DTROLES_ROLES = "Roles";                        //Data column Roles
        private const string DATACOLUMN_DTROLES_RCODE = "RCode";                        //Data column Role Code
        private const string DATACOLUMN_DTROLES_ORGSEL = "OrgSel";                      //Data column Roles original selection
        private const string DATACOLUMN_DTROLES_CODE = "Code";                          //Data column Code

        //User Data Source
        private const string USERDATASOURCE_FOLDERDS = "FolderDS";                      //Folder data source

        //Screen Controls
        private const string STATICTEXT_NAMELBL = "NameLbl";                            //Static Text Name Label
        private const string STATICTEXT_TYPELBL = "TypeLbl";                            //Static Text Type Label
        private const string EDITTEXT_NAMETXT = "NameTxt";                              //Edit Text Name
        private const string STATICTEXT_CATLBL = "CatLbl";                              //Static Text Category Label
        private const string COMBOBOX_CATCMB = "CatCmb";                                //Combo Box Category
        private const string COMBOBOX_TYPECMB = "TypeCmb";                              //Combo Box Type
        private const string EDITTEXT_DESCETX = "DescEtx";                              //Edit Text Description
        private const string MATRIX_ROLEMTX = "RoleMtx";                                //Matrix Roles
        private const string MATRIXCOLUMN_ROLEMTX_BLANK = "Blank";                      //Matrix Roles Column blank
        private const string MATRIXCOLUMN_ROLEMTX_SEL = "Sel";                          //Matrix Roles Column selector
        private const string MATRIXCOLUMN_ROLEMTX_ROLES = "Roles";                      //Matrix Roles Column Roles
        private const string MATRIXCOLUMN_ROLEMTX_ORGSEL = "OrgSel";                    //Matrix Roles Column Original selection
        private const string MATRIXCOLUMN_ROLEMTX_CODE = "Code";                        //Matrix Roles Code
        private const string MATRIXCOLUMN_ROLEMTX_RCODE = "RCode";                      //Matrix Roles Column Role Code
        private const string STATICTEXT_DESCLBL = "DescLbl";                            //Static Text Description Label
        private const string STATICTEXT_ROLELBL = "RoleLbl";                            //Static Text Role Label
        private const string CHECKBOX_CHKROLE = "chkRole";                              //CheckBox Roles
        private const string CHECKBOX_CHKAALL = "chkAAll";                              //CheckBox Available All Roles
        private const string BUTTON_2 = "2";                                  //Button Cancel
        private const string BUTTON_1 = "1";                                  //Button Ok

        private const string FOLDER_QIFLD = "QIFld";                                    //Folder Query Interface
        private const string FOLDER_PARFLD = "ParFld";                                  //Folder Parameters
        private const string STATICTEXT_QUERYLBL = "QueryLbl";                          //Static Text Query Label
        private const string STATICTEXT_QCATLBL = "QCatLbl";                            //Static Text Query Category Label
        private const string STATICTEXT_CACHELBL = "CacheLbl";                          //Static Text Query Cache Label
        private const string COMBOBOX_QCATCMB = "QCatCmb";                              //Combo Box Query Category
        private const string LINKEDBUTTON_QUERYLKB = "QueryLkb";                        //Link Button Query
        private const string COMBOBOX_QUERYCMB = "QueryCmb";                            //Combo Box Query 
        private const string EDITTEXT_CACHETXT = "CacheTxt";                            //Edit Text Cache
        private const string EDITTEXT_QUERYETX = "QueryEtx";                            //Edit Text Quert

        private const string FOLDER_LNKIFLD = "LnkIFld";                                //Folder Link Interface
        private const string STATICTEXT_URLLBL = "URLLbl";                              //Static Text URL Label       
        private const string STATICTEXT_OPENLNKLBL = "OpenLnkLbl";                      //Static Text Open Link Label
        private const string EDITTEXT_URLTXT = "URLTxt";                                //Edit Text URL     
        private const string COMBOBOX_OPENLNKCMB = "OpenLnkCmb";                        //Combo Box Open Link

        private const string BUTTON_REFRESHBTN = "RefreshBtn";                          //Button Refresh Query button
        private const string BUTTON_RFSHPBTN = "RfshPBtn";                              //Button Retrieve Parameters button
        private const string MATRIX_PARMTX = "ParMtx";                                  //Matrix Parameters
        private const string MATRIXCOLUMN_PARMTX_BLANK = "Blank";                       //Matrix Parameters Column blank
        private const string MATRIXCOLUMN_PARMTX_PARAMETER = "Parameter";               //Matrix Parameters Column Parameter
        private const string MATRIXCOLUMN_PARMTX_PARTYPE = "ParType";                   //Matrix Parameters Column Parameter type
        private const string MATRIXCOLUMN_PARMTX_PARVALUE = "ParValue";                 //Matrix Parameters Column Parameter value
        /// <summary>
        /// This matrix column UID differs from the data column name ParVarOrg. PopulateControls
        /// hides the column by width, and its value is what gets saved as U_XPathParamID.
        /// </summary>
        private const string MATRIXCOLUMN_PARMTX_PARVARORG = "PVarOrg";                 //Matrix Parameters Column Parameter variable origin
        private const string MATRIXCOLUMN_PARMTX_PARUSERID = "ParUserID";               //Matrix Parameters Column Parameter User ID
        private const string MATRIXCOLUMN_PARMTX_PARORGTY = "ParOrgTy";                 //Matrix Parameters Column Parameter origin type
        private const string MATRIXCOLUMN_PARMTX_ADDTYPE = "AddType";                   //Matrix Parameters Column Parameter add type
        private const string MATRIXCOLUMN_PARMTX_PUSERVAL = "PUserVal";                 //Matrix Parameters Column Parameter User Value
        private const string MATRIXCOLUMN_PARMTX_PUSERID = "PUserName";                 //Matrix Parameters Column Parameter User ID
        private const string MATRIXCOLUMN_PARMTX_PPRONAME = "PProName";                 //Matrix Parameters Column Parameter Profile Name
        private const string MATRIXCOLUMN_PARMTX_PPROVAL = "PProVal";                   //Matrix Parameters Column Parameter Profile Value


        private const string BUTTON_UPPARAM = "UpParam";                                //Button Up Parameter
        private const string BUTTON_DWNPARAM = "DwnParam";                              //Button Down Parameter

        private const string DEFAULT_QP_CATEGORY = "B1WebAPI_QueryPortal";
        /// <summary>
        /// Category description that is preselected in add mode. It is also used as the category
        /// when a stored query name has no slash.
        /// </summary>
        private const string DEFAULT_B1WEBAPI_CATEGORY = "B1WebAPI";

        #endregion

        #region DATATABLE MENUENTRY

        public const string VALUE_COLUMN = "U_Z_Value";
        private const string ANSWER_YES = "Yes";
        private const string ANSWER_NO = "No";
        /// <summary>
        /// User table that UpdateMenuEntryRecords opens to rewrite the link type of entries that
        /// point at this one.
        /// </summary>
        private const string ZEDS_MENU_ENTRY_TABLE = "ZEDS_MENUENTRY";
        private const string DATACOLUMN_CODE = "Code";
        private const string DATACOLUMN_LINKKEY = "U_LinkKey";
        /// <summary>
        /// Field in that table that is set to the current display type on every update.
        /// </summary>
        private const string DATACOLUMN_LINKTYPE = "U_LinkType";

        #endregion

        #region Form Controls

        #region DataTables
        /// <summary>
        /// Single-row header table. Every header value is read and written at row 0, which
        /// PopulateControls creates with Rows.Add(1).
        /// </summary>
        private DataTable dDTHDR;                                                       //Data table Header
        /// <summary>
        /// One row per query parameter. Matrix row n maps to table row n - 1, which is why handlers
        /// subtract one from pVal.Row. Besides the shown values, each row keeps per-type memories
        /// (PUserVal/PUserID, PProVal/PProName) and the original type in ParOrgT.
        /// </summary>
        private DataTable dDTParams;                                                    //Data table Parameters
        /// <summary>
        /// One row per role. Sel is the current tick, OrgSel the tick as loaded, Code the existing
        /// role-matrix row and RCode the role code; AddUpdateRoles writes only rows where Sel and
        /// OrgSel differ.
        /// </summary>
        private DataTable dDTRoles;                                                     //Data table Roles
        #endregion

        #region User Data sources
        private Item itmFolderDS;                                                       //Folder data source
        private UserDataSource uFolderDS;
        #endregion

        #region Screen Controls
        private Item itmNameLbl;                                                        //Static Text Name Label
        private StaticText sNameLbl;
        private Item itmTypeLbl;                                                        //Static Text Type Label
        private StaticText sTypeLbl;
        private Item itmNameTxt;                                                        //Edit Text Name
        private EditText eNameTxt;
        private Item itmCatLbl;                                                         //Static Text Category Label
        private StaticText sCatLbl;
        private Item itmCatCmb;                                                         //Combo Box Category
        private ComboBox cCatCmb;
        private Item itmTypeCmb;                                                        //Combo Box Type
        private ComboBox cTypeCmb;
        private Item itmDescEtx;                                                        //Edit Text Description
        private EditText eDescEtx;
        private Item itmRoleMtx;                                                        //Matrix Roles
        private Matrix mRoleMtx;
        private Item itmDescLbl;                                                        //Static Text Description Label
        private StaticText sDescLbl;  
        private Item itmRoleLbl;                                                        //Static Text Role Label
        private StaticText sRoleLbl;
        private Item itmchkRole;                                                        //CheckBox Roles       
        private CheckBox cchkRole;
        private Item itmchkAAll;                                                        //CheckBox Available All Roles    
        private CheckBox cchkAAll;
        private Item itm2;                                                              //Button Cancel
        private Button b2;
        private Item itm1;                                                              //Button Ok
        private Button b1;

        private Item itmQIFld;                                                          //Folder Query Interface
        private Folder fQIFld;
        private Item itmParFld;                                                         //Folder Parameters
        private Folder fParFld;
        private Item itmQueryLbl;                                                       //Static Text Query Label
        private StaticText sQueryLbl;
        private Item itmQCatLbl;                                                        //Static Text Query Category Label
        private StaticText sQCatLbl;
        private Item itmCacheLbl;                                                       //Static Text Query Cache Label
        private StaticText sCacheLbl;  
        private Item itmQCatCmb;                                                        //Combo Box Query Category
        private ComboBox cQCatCmb;
        private Item itmQueryLkb;                                                       //Link Button Query
        private LinkedButton lQueryLkb;
        private Item itmQueryCmb;                                                       //Combo Box Query
        private ComboBox cQueryCmb;
        private Item itmCacheTxt;                                                       //Edit Text Cache
        private EditText eCacheTxt;
        private Item itmQueryEtx;                                                       //Edit Text Quert
        private EditText eQueryEtx;

        private Item itmLnkIFld;                                                        //Folder Link Interface
        private Folder fLnkIFld;
        private Item itmURLLbl;                                                         //Static Text URL Label 
        private StaticText sURLLbl;       
        private Item itmOpenLnkLbl;                                                     //Static Text Open Link Label
        private StaticText sOpenLnkLbl;
        private Item itmURLTxt;                                                         //Edit Text URL
        private EditText eURLTxt;
        private Item itmOpenLnkCmb;                                                     //Combo Box Open Link
        private ComboBox cOpenLnkCmb;

        private Item itmRefreshBtn;                                                     //Button Refresh Query button
        private Button bRefreshBtn;
        private Item itmRfshPBtn;                                                       //Button Retrieve Parameters button
        private Button bRfshPBtn;
        private Item itmParMtx;                                                         //Matrix Parameters
        private Matrix mParMtx;
        private Button bUpParam;                                                        //Button Up Parameter
        private Item itmUpParam;
        private Button bDwnParam;                                                       //Button Down Parameter
        private Item itmDwnParam;
        #endregion

        #endregion

        #region Public Methods

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in PopulateControls from its connectionString argument.
        /// </summary>
        protected welnoTraService Service { get; set; }

        /// <summary>
        /// Does nothing on its own; Initialize or InitializeObject, followed by PopulateControls,
        /// prepares the form.
        /// </summary>
        public welnoTra_MenuEntry()
        {
        }

        /// <summary>
        /// Forwards to InitializeObject.
        /// </summary>
        public void Initialize(v33ParentSboAddOn parentAddOn, string formUID)
        {
            InitializeObject(parentAddOn, formUID);
        }

        /// <summary>
        /// Loads the form definition named by FORM_ID, registers the instance with the add-on so
        /// that events reach it, then binds the controls. It must complete before PopulateControls
        /// is called.
        /// </summary>
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, String FormUID)
        {
            log.Debug("Initialise ZEDS_MenuEntry Form.");

            // Load the form from file
            this.FormXMLFile = FORM_ID;

            // Initialise Sbo Object
            this.InitializeObject(ParentAddOn, enSboFormTypes.None, FormUID);

            // Add this oform to the parent colection
            string ns = GetType().Namespace;
            // Strips ".Forms" (6 characters) from the namespace, so "melriNex.Forms" becomes
            // "melriNex". A namespace without ".Forms" gives IndexOf -1, and Remove then throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);  //length of ".Forms"
            // The key is "<form UID>;<root namespace>", which lets the add-on find this object
            // when events for the form arrive.
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);

            // Do general form load actions
            LoadScreen();
        }

        /// <summary>
        /// Fetches the three data tables and every control by UID from the loaded form XML. A
        /// missing UID throws here, before any handler runs.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading welnoTra_MenuEntry screen items.");

            // DataTables
            dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
            dDTParams = SboForm.DataSources.DataTables.Item(DATATABLE_DTPARAMS);
            dDTRoles = SboForm.DataSources.DataTables.Item(DATATABLE_DTROLES);

            // Screen Controls
            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            sNameLbl = itmNameLbl.Specific;
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = itmTypeLbl.Specific;
            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = itmNameTxt.Specific;
            itmCatLbl = SboForm.Items.Item(STATICTEXT_CATLBL);
            sCatLbl = itmCatLbl.Specific;
            itmCatCmb = SboForm.Items.Item(COMBOBOX_CATCMB);
            cCatCmb = itmCatCmb.Specific;
            itmTypeCmb = SboForm.Items.Item(COMBOBOX_TYPECMB);
            cTypeCmb = itmTypeCmb.Specific;
            itmDescEtx = SboForm.Items.Item(EDITTEXT_DESCETX);
            eDescEtx = itmDescEtx.Specific;
            itmRoleMtx = SboForm.Items.Item(MATRIX_ROLEMTX);
            mRoleMtx = itmRoleMtx.Specific;
            itmDescLbl = SboForm.Items.Item(STATICTEXT_DESCLBL);
            sDescLbl = itmDescLbl.Specific;
            itmRoleLbl = SboForm.Items.Item(STATICTEXT_ROLELBL);
            sRoleLbl = itmRoleLbl.Specific;
            itmchkRole = SboForm.Items.Item(CHECKBOX_CHKROLE);
            cchkRole = itmchkRole.Specific;
            itmchkAAll = SboForm.Items.Item(CHECKBOX_CHKAALL);
            cchkAAll = itmchkAAll.Specific;
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = itm2.Specific;
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = itm1.Specific;
            itmQIFld = SboForm.Items.Item(FOLDER_QIFLD);
            fQIFld = itmQIFld.Specific;
            itmParFld = SboForm.Items.Item(FOLDER_PARFLD);
            fParFld = itmParFld.Specific;
            itmQueryLbl = SboForm.Items.Item(STATICTEXT_QUERYLBL);
            sQueryLbl = itmQueryLbl.Specific;
            itmQCatLbl = SboForm.Items.Item(STATICTEXT_QCATLBL);
            sQCatLbl = itmQCatLbl.Specific;
            itmCacheLbl = SboForm.Items.Item(STATICTEXT_CACHELBL);
            sCacheLbl = itmCacheLbl.Specific;
            itmQCatCmb = SboForm.Items.Item(COMBOBOX_QCATCMB);
            cQCatCmb = itmQCatCmb.Specific;
            itmQueryLkb = SboForm.Items.Item(LINKEDBUTTON_QUERYLKB);
            lQueryLkb = itmQueryLkb.Specific;
            itmQueryCmb = SboForm.Items.Item(COMBOBOX_QUERYCMB);
            cQueryCmb = itmQueryCmb.Specific;
            itmCacheTxt = SboForm.Items.Item(EDITTEXT_CACHETXT);
            eCacheTxt = itmCacheTxt.Specific;
            itmQueryEtx = SboForm.Items.Item(EDITTEXT_QUERYETX);
            eQueryEtx = itmQueryEtx.Specific;
            itmLnkIFld = SboForm.Items.Item(FOLDER_LNKIFLD);
            fLnkIFld = itmLnkIFld.Specific;
            itmURLLbl = SboForm.Items.Item(STATICTEXT_URLLBL);
            sURLLbl = itmURLLbl.Specific;
            itmOpenLnkLbl = SboForm.Items.Item(STATICTEXT_OPENLNKLBL);
            sOpenLnkLbl = itmOpenLnkLbl.Specific;
            itmURLTxt = SboForm.Items.Item(EDITTEXT_URLTXT);
            eURLTxt = itmURLTxt.Specific;
            itmOpenLnkCmb = SboForm.Items.Item(COMBOBOX_OPENLNKCMB);
            cOpenLnkCmb = itmOpenLnkCmb.Specific;
            itmRefreshBtn = SboForm.Items.Item(BUTTON_REFRESHBTN);
            bRefreshBtn = itmRefreshBtn.Specific;
            itmRfshPBtn = SboForm.Items.Item(BUTTON_RFSHPBTN);
            bRfshPBtn = itmRfshPBtn.Specific;
            itmParMtx = SboForm.Items.Item(MATRIX_PARMTX);
            mParMtx = itmParMtx.Specific;
            itmUpParam = SboForm.Items.Item(BUTTON_UPPARAM);
            bUpParam = itmUpParam.Specific;
            itmDwnParam = SboForm.Items.Item(BUTTON_DWNPARAM);
            bDwnParam = itmDwnParam.Specific;

        }

        /// <summary>
        /// Releases each data table and control wrapper and nulls the field, skipping any already
        /// null. It is called on FORM_CLOSE after OnFormClose, which still needs the form and the
        /// parameter table.
        /// </summary>
        private void Release()
        {
            log.Debug("Release welnoTra_MenuEntry screen items.");

            // DataTables
            if (dDTHDR != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }
            if (dDTParams != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTParams);
                dDTParams = null;
            }
            if (dDTRoles != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dDTRoles);
                dDTRoles = null;
            }

            if (itmNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameLbl);
                itmNameLbl = null;
            }
            if (sNameLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sNameLbl);
                sNameLbl = null;
            }
            if (itmTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }
            if (sTypeLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }
            if (itmNameTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmNameTxt);
                itmNameTxt = null;
            }
            if (eNameTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eNameTxt);
                eNameTxt = null;
            }
            if (itmCatLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCatLbl);
                itmCatLbl = null;
            }
            if (sCatLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sCatLbl);
                sCatLbl = null;
            }
            if (itmCatCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCatCmb);
                itmCatCmb = null;
            }
            if (cCatCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cCatCmb);
                cCatCmb = null;
            }
            if (itmTypeCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmTypeCmb);
                itmTypeCmb = null;
            }
            if (cTypeCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cTypeCmb);
                cTypeCmb = null;
            }
            if (itmDescEtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDescEtx);
                itmDescEtx = null;
            }
            if (eDescEtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eDescEtx);
                eDescEtx = null;
            }
            if (itmRoleMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRoleMtx);
                itmRoleMtx = null;
            }
            if (mRoleMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mRoleMtx);
                mRoleMtx = null;
            }
            if (itmDescLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmDescLbl);
                itmDescLbl = null;
            }
            if (sDescLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sDescLbl);
                sDescLbl = null;
            }
            if (itmRoleLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRoleLbl);
                itmRoleLbl = null;
            }
            if (sRoleLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sRoleLbl);
                sRoleLbl = null;
            }
            if (itmchkRole != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmchkRole);
                itmchkRole = null;
            }
            if (cchkRole != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cchkRole);
                cchkRole = null;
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
            if (itmQIFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQIFld);
                itmQIFld = null;
            }
            if (fQIFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fQIFld);
                fQIFld = null;
            }
            if (itmParFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmParFld);
                itmParFld = null;
            }
            if (fParFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fParFld);
                fParFld = null;
            }
            if (itmQueryLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQueryLbl);
                itmQueryLbl = null;
            }
            if (sQueryLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sQueryLbl);
                sQueryLbl = null;
            }
            if (itmQCatLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQCatLbl);
                itmQCatLbl = null;
            }
            if (sQCatLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sQCatLbl);
                sQCatLbl = null;
            }
            if (itmCacheLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCacheLbl);
                itmCacheLbl = null;
            }
            if (sCacheLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sCacheLbl);
                sCacheLbl = null;
            }
            if (itmQCatCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQCatCmb);
                itmQCatCmb = null;
            }
            if (cQCatCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cQCatCmb);
                cQCatCmb = null;
            }
            if (itmQueryLkb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQueryLkb);
                itmQueryLkb = null;
            }
            if (lQueryLkb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(lQueryLkb);
                lQueryLkb = null;
            }
            if (itmQueryCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQueryCmb);
                itmQueryCmb = null;
            }
            if (cQueryCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cQueryCmb);
                cQueryCmb = null;
            }
            if (itmCacheTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmCacheTxt);
                itmCacheTxt = null;
            }
            if (eCacheTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eCacheTxt);
                eCacheTxt = null;
            }
            if (itmQueryEtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmQueryEtx);
                itmQueryEtx = null;
            }
            if (eQueryEtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eQueryEtx);
                eQueryEtx = null;
            }
            if (itmLnkIFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmLnkIFld);
                itmLnkIFld = null;
            }
            if (fLnkIFld != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(fLnkIFld);
                fLnkIFld = null;
            }
            if (itmURLLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmURLLbl);
                itmURLLbl = null;
            }
            if (sURLLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sURLLbl);
                sURLLbl = null;
            }
            if (itmOpenLnkLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOpenLnkLbl);
                itmOpenLnkLbl = null;
            }
            if (sOpenLnkLbl != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sOpenLnkLbl);
                sOpenLnkLbl = null;
            }
            if (itmURLTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmURLTxt);
                itmURLTxt = null;
            }
            if (eURLTxt != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(eURLTxt);
                eURLTxt = null;
            }
            if (itmOpenLnkCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmOpenLnkCmb);
                itmOpenLnkCmb = null;
            }
            if (cOpenLnkCmb != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(cOpenLnkCmb);
                cOpenLnkCmb = null;
            }
            if (itmRefreshBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRefreshBtn);
                itmRefreshBtn = null;
            }
            if (bRefreshBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bRefreshBtn);
                bRefreshBtn = null;
            }
            if (itmRfshPBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmRfshPBtn);
                itmRfshPBtn = null;
            }
            if (bRfshPBtn != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(bRfshPBtn);
                bRfshPBtn = null;
            }
            if (itmParMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itmParMtx);
                itmParMtx = null;
            }
            if (mParMtx != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mParMtx);
                mParMtx = null;
            }
        }

        #endregion

        #region General Functions

        /// <summary>
        /// Logs the error with the original exception as inner, then shows one text in both the
        /// status bar and a modal box. The text is the message followed by each exception message
        /// down the inner chain, e.g. "Save: outer; inner; ". With ex null it is only the message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));

            StringBuilder sbErr = new StringBuilder();
            sbErr.Append(Message);
            if (ex != null)
                sbErr.Append(": ");
            while (ex != null)
            {
                sbErr.Append(ex.Message);
                sbErr.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sbErr.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbErr.ToString(), 1, "&Ok", "", "");
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Before-event hook that inspects only item-pressed events. Setting BubbleEvent to false
        /// for the OK button cancels the press, so the form stays open and unchanged.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // Every other event type is passed to the explicit before-handler, which lets it
                // through unchanged.
                if (pVal.EventType != BoEventTypes.et_ITEM_PRESSED)
                {
                    this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                switch (pVal.ItemUID)
                {
                    case BUTTON_1:   //OK - Add/Update
                        // Validation and saving happen here, before the platform processes the
                        // press, and the return value decides whether the press continues.
                        BubbleEvent = this.BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    #region BOXES

                    case MATRIX_PARMTX:
                        // Clicking the type column of a real row (1 to VisualRowCount) selects
                        // that row, which UpDownParameterOrder later reads as the row to move.
                        if (pVal.Row > 0 && this.mParMtx.RowCount > 0 && pVal.Row <= this.mParMtx.VisualRowCount && pVal.ColUID == DATACOLUMN_DTPARAMS_PARTYPE)
                        {
                            this.mParMtx.SelectRow(pVal.Row, true, false);
                        }

                        break;
                    #endregion

                    #region EOForm
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                        #endregion
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, and BubbleEvent keeps whatever value it held.
                this.HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// After-event hook that dispatches presses, combo selections, matrix links and form close
        /// to the handlers below. Items not listed fall through to
        /// HANDLE_EXPLICIT_ITEM_EVENT_AFTER.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");

            try
            {
                switch (pVal.EventType)
                {
                    #region ITEM PRESSED

                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case CHECKBOX_CHKROLE:
                                BubbleEvent = this.CHECKBOX_CHKROLE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:      //OK - Add/Update
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:      //Cancel
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_REFRESHBTN:     //Refresh Query button
                                BubbleEvent = this.BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_QUERYLKB: //Query Link button
                                BubbleEvent = this.LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_RFSHPBTN:       //Refresh link button
                                BubbleEvent = this.BUTTON_RFSHPBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPPARAM:        //Up Param Button
                                BubbleEvent = this.BUTTON_UPPARAM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNPARAM:       //Down Param Button
                                BubbleEvent = this.BUTTON_DWNPARAM_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CHKAALL:      //Check Available All
                                BubbleEvent = this.CHECKBOX_CHKAALL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    #endregion

                    #region FORM CLOSE
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose reads the form mode and the parameter rows, so it has to run
                        // before Release drops those handles.
                        this.OnFormClose();
                        this.Release();
                        BubbleEvent = true;
                        break;
                    #endregion

                    #region COMBO_SELECT

                    case BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_TYPECMB:
                                BubbleEvent = this.COMBOBOX_TYPECMB_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_QCATCMB:
                                // Clears the query text before the query list of the new category
                                // is loaded, so text from the previous query is not kept.
                                this.dDTHDR.SetValue(DATACOLUMN_DTHDR_TQUERY, 0, "");
                                BubbleEvent = this.COMBOBOX_QCATCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                if (!this.bIsLoading) this.SboForm.Freeze(false);
                                break;
                            case COMBOBOX_QUERYCMB:
                                // The freeze around the query change is skipped during loading, so
                                // the freeze taken by PopulateControls stays in place.
                                if (!this.bIsLoading) this.SboForm.Freeze(true);
                                BubbleEvent = this.COMBOBOX_QUERYCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                if (!this.bIsLoading) this.SboForm.Freeze(false);
                                break;
                            case MATRIX_PARMTX:
                                // Copies matrix edits into the data table first. The handler
                                // rewrites the row and reloads the matrix from the table, which
                                // would otherwise discard those edits.
                                this.mParMtx.FlushToDataSource();
                                BubbleEvent = this.MATRIX_PARMTX_MATRIX_LINK_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion

                    #region MATRIX_LINK_PRESSED

                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_PARMTX:
                                BubbleEvent = this.MATRIX_PARMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion

                    #region EOForm
                    default:
                        this.HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }

        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Handles role ticks and folder tabs after the press, and always lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
            #region ITEM PRESSED
            if (pVal.EventType != BoEventTypes.et_ITEM_PRESSED) return;

            switch (pVal.ItemUID)
            {
                #region BOXES

                case MATRIX_ROLEMTX:
                    // Only a press on the Sel column of a real row counts; pVal.Row is 1-based
                    // while the data table is 0-based.
                    if (pVal.Row > 0 && pVal.Row <= this.mRoleMtx.VisualRowCount && pVal.ColUID == DATACOLUMN_DTROLES_SEL)
                    {
                        this.mRoleMtx.FlushToDataSource();
                        // Unticking any single role clears the header SelAll flag, so the
                        // select-all box no longer claims that every role is ticked.
                        if (this.dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, pVal.Row - 1).ToString() == "N")
                        {
                            this.dDTHDR.SetValue(DATACOLUMN_DTHDR_SELALL, 0, "N");
                        }
                    }
                    break;
                // Tabs map to panes: query 1, parameters 2, link 3. Setting PaneLevel shows the
                // items placed on that pane, and the check avoids resetting a pane that is already
                // shown.
                case FOLDER_QIFLD:
                    if (this.SboForm.PaneLevel != 1)
                    {
                        this.SboForm.PaneLevel = 1;
                    }
                    break;
                case FOLDER_PARFLD:
                    if (this.SboForm.PaneLevel != 2)
                    {
                        this.SboForm.PaneLevel = 2;
                    }
                    break;
                case FOLDER_LNKIFLD:
                    if (this.SboForm.PaneLevel != 3)
                    {
                        this.SboForm.PaneLevel = 3;
                    }
                    break;
                    #endregion
            }
            #endregion


        }

        #endregion

        #region Functions

        /// <summary>
        /// Pushes the header SelAll value to every role row via SelectAllRoles.
        /// </summary>
        public bool CHECKBOX_CHKROLE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKROLE_PRESSED_EVENT_AFTER");

            SelectAllRoles();

            return true;

        }

        /// <summary>
        /// Enables or disables the roles matrix according to the AvaiAll header value.
        /// </summary>
        public bool CHECKBOX_CHKAALL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CHKAALL_PRESSED_EVENT_AFTER");

            ChangeEnableRoleMtx();

            return true;

        }

        /// <summary>
        /// Validates and saves when OK is pressed. Checks run in order: a non-blank name, no
        /// invalid characters, a type other than the "select" placeholder, then a unique name. In
        /// update or add mode, link types S and V also need a URL and an open-link choice before
        /// UpdateMenuEntry or SaveNewMenuEntry runs. Returning false cancels the press.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            try
            {
                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MNAME, 0).ToString().Trim() == "")
                {
                    this.SBO_Application.StatusBar.SetText("Must enter the Menu Entry Name", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.itmNameTxt.Click();
                    return false;

                }
                else if (ValidationHelper.HasInvalidCharacters(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MNAME, 0).ToString().Trim()))
                {
                    this.SBO_Application.SetStatusBarMessage(ValidationHelper.InvalidCharactersMessage, BoMessageTime.bmt_Medium, true);
                    this.SBO_Application.MessageBox(ValidationHelper.InvalidCharactersMessage, 1, "Ok", "", "");
                    this.itmNameTxt.Click();
                    return false;
                }
                else if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim() != "select")
                {
                    // CheckMenuEntryName returns true when no other entry has this name. It also
                    // returns false on a query error, which then reads as a duplicate.
                    if (this.CheckMenuEntryName())
                    {
                        // Update mode validates the link fields for S/V, then writes everything in
                        // one transaction; a failed save cancels the press.
                        if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "S" ||
                                this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "V")
                            {
                                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_URL, 0).ToString().Trim() == "")
                                {
                                    this.SBO_Application.StatusBar.SetText("Must enter the URL", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.itmURLTxt.Click();
                                    return false;
                                }
                                else if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_OPENLNK, 0).ToString().Trim() == "")
                                {
                                    this.SBO_Application.StatusBar.SetText("Must select an Open Link", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    return false;
                                }
                            }

                            if (!UpdateMenuEntry())
                            {
                                return false;
                            }
                        }
                        else if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            // Add mode applies the same URL and open-link checks to link types,
                            // and both branches end in SaveNewMenuEntry.
                            if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "S" || this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "V")
                            {
                                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_URL, 0).ToString().Trim() == "")
                                {
                                    this.SBO_Application.StatusBar.SetText("Must enter the URL", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.itmURLTxt.Click();
                                    return false;
                                }
                                else if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_OPENLNK, 0).ToString().Trim() == "")
                                {
                                    this.SBO_Application.StatusBar.SetText("Must select an Open Link", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    return false;
                                }

                                if (!SaveNewMenuEntry())
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (!SaveNewMenuEntry())
                                {
                                    return false;
                                }
                            }

                        }

                    }
                    else
                    {
                        // A duplicate name is refused in add and update mode. In any other mode,
                        // such as OK with nothing changed, the press goes ahead without saving.
                        if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE || this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        {
                            this.SBO_Application.StatusBar.SetText("The Menu Entry Name already exist", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            this.itmNameTxt.Click();
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    this.SBO_Application.StatusBar.SetText("Must select a Type", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                // The portal menu entries form lists the entry saved in its category.
                welnoTra_ManageMenu manageMenu = this.Father as welnoTra_ManageMenu;
                // The parent list is updated only when a save actually ran, not in OK mode. It
                // receives the type's display text and sMenuOrder as set by AddUpdateHDR.
                if (manageMenu != null && this.SboForm.Mode != BoFormMode.fm_OK_MODE)
                {
                    string category = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString().Trim();
                    string name = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MNAME, 0).ToString().Trim();
                    if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                        manageMenu.AddMenuEntry(category, this.sMenuEntryID, name, this.cTypeCmb.Selected.Description, this.sMenuOrder);
                    else
                        manageMenu.UpdateMenuEntry(category, this.sMenuEntryID, name, this.cTypeCmb.Selected.Description, this.sMenuOrder);
                }

                // Switching to update mode makes a later OK press update the row that now has a
                // code in sMenuEntryID, instead of inserting again.
                this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;

                // Tells the parent to refresh its data; Father must have been set by
                // PopulateControls.
                this.Father.ReLoadParentData(true);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception cancels the press.
                this.HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
            finally
            {
            }

        }

        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            try
            {
                // Marks OK as pressed, so OnFormClose keeps the user parameters that were just
                // saved.
                this.sButtonPressed = BUTTON_1;

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("BUTTON_1_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
            }
        }

        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");

            try
            {

                // Recorded before closing because Close raises FORM_CLOSE. OnFormClose then sees
                // BUTTON_2 and, in add or update mode, runs RemoveUserParams.
                this.sButtonPressed = BUTTON_2;

                this.SboForm.Close();

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("BUTTON_2_PRESSED_EVENT_AFTER", ex);
                return false;
            }
            finally
            {
            }
        }

        public bool BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_REFRESHBTN_PRESSED_EVENT_AFTER");

            // Re-reads the SQL text of the selected query. With no selection, Selected is null and
            // the exception is caught by the dispatcher.
            this.LoadSelectedQuery(this.cQueryCmb.Selected.Value.ToString());

            return true;

        }

        public bool BUTTON_RFSHPBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_RFSHPBTN_PRESSED_EVENT_AFTER");

            // Rebuilds the parameter rows from the current query text.
            this.LoadParameters();

            return true;

        }

        public bool COMBOBOX_TYPECMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_TYPECMB_COMBOSELECT_EVENT_AFTER");

            // Shows the panes that fit the type: S and V show the link pane, while G, C, P and M
            // show the query and parameter panes.
            switch (this.cTypeCmb.Selected.Value.ToString())
            {
                case "S":   //Subquery
                case "V":
                    this.DisplayLink();
                    break;
                case "G":   //Query
                case "C":   //Chart
                case "P":   //PivotGrid
                case "M":   //Matrix
                    this.DisplayQuery();
                    if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        // New query entries default to 300 seconds of cache.
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_CACHE, 0, 300);
                    }

                    // Opens the query tab, then reloads the query categories; in add mode that
                    // preselects the B1WebAPI category.
                    this.itmQIFld.Click();
                    this.LoadComboQueryCats();
                    break;
            }

            // Keeps the header Type in step with the combo, so validation and the save methods see
            // the new type.
            if (this.cTypeCmb.Selected != null && this.cTypeCmb.Selected.Value.Trim() != this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString())
            {
                this.dDTHDR.SetValue(DATACOLUMN_DTHDR_TYPE, 0, this.cTypeCmb.Selected.Value.Trim());
            }
            return true;
        }

        public bool COMBOBOX_QCATCMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_QCATCMB_COMBOSELECT_EVENT_AFTER");

            // Reloads the queries for the selected category id.
            this.LoadComboQuery(this.cQCatCmb.Selected.Value.ToString());

            return true;

        }

        public bool COMBOBOX_QUERYCMB_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("COMBOBOX_QUERYCMB_COMBOSELECT_EVENT_AFTER");

            // Order matters here, because LoadParameters parses the TQuery text that
            // LoadSelectedQuery has just written.
            this.LoadSelectedQuery(this.cQueryCmb.Selected.Value.ToString());
            this.LoadParameters();

            return true;
        }
        
        public bool LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER");

            // Opens the platform's own query window for the selected query.
            this.OpenQueryForm();

            return true;

        }

        /// <summary>
        /// Handles the link arrow on a parameter row. Profile rows (X) open the profile form and
        /// user-defined rows (U) the user parameter form; other types open nothing. Both forms
        /// receive this form and the 1-based row, the same numbering that UpdateParamMtx expects.
        /// </summary>
        public bool MATRIX_PARMTX_MATRIX_LINK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_PARMTX_MATRIX_LINK_PRESSED_EVENT_AFTER");

            DataTable dDTParams;
            string ParName = string.Empty;
            string ParType = string.Empty;
            string ParVal = string.Empty;
            string ParUserID = string.Empty;
            int iRecord = 0;

            try
            {
                // Flushes first, so the row values read below include the latest matrix edits.
                this.mParMtx.FlushToDataSource();

                // This local variable shadows the field but fetches the same table by UID.
                dDTParams = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTPARAMS);
                iRecord = pVal.Row;
                ParName = dDTParams.GetValue("Parameter", iRecord - 1).ToString();
                ParType = dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, iRecord - 1).ToString();
                ParVal = dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARVALUE, iRecord - 1).ToString();
                ParUserID = dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, iRecord - 1).ToString();

                if (ParType == "X")
                { //Profile


                    ZEDS_MEPProfile oForm = new ZEDS_MEPProfile();

                    oForm.InitializeObject(this.m_ParentAddon, string.Empty);
                    oForm.PopulateControls(this, ParName, ParType, iRecord, ParVal);


                }
                else if (ParType == "U") //User defined
                {

                    ZEDS_MEPUser oForm = new ZEDS_MEPUser();

                    oForm.InitializeObject(this.m_ParentAddon, string.Empty);
                    oForm.PopulateControls(this, ParName, ParType, iRecord, ParVal, ParUserID, this.sQueryCode);

                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open the link button.", ex);
                return false;
            }
            finally { dDTParams = null; }

        }

        /// <summary>
        /// Runs after a parameter row's type is changed and restores the value remembered for the
        /// new type. For example, a row with PProName "Branch" and PProVal "7" that is switched to
        /// U and back to X shows ParValue "Branch" again with ParVarOrg "7". A type with nothing
        /// remembered shows a dash.
        /// </summary>
        public bool MATRIX_PARMTX_MATRIX_LINK_COMBOSELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("MATRIX_PARMTX_MATRIX_LINK_COMBOSELECT_EVENT_AFTER");

            DataTable dDTParams;
            int iRecord = 0;
            ComboBox cCombo;

            try
            {
                dDTParams = this.SboForm.DataSources.DataTables.Item(DATATABLE_DTPARAMS);
                iRecord = pVal.Row;
                // Reads the new type from the cell itself; matrix row iRecord is table row iRecord
                // - 1.
                cCombo = (ComboBox)this.mParMtx.Columns.Item(DATACOLUMN_DTPARAMS_PARTYPE).Cells.Item(iRecord).Specific;

                if (cCombo.Selected.Value.ToString().Trim() == "X")
                {
                    if (dDTParams.GetValue(DATACOLUMN_DTPARAMS_PPRONAME, iRecord - 1).ToString().Trim() == "")
                    {
                        dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, iRecord - 1, "–");
                    }
                    else
                    {
                        dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, iRecord - 1, dDTParams.GetValue(DATACOLUMN_DTPARAMS_PPRONAME, iRecord - 1).ToString().Trim());
                    }

                    // For a profile row, the stored profile id goes into ParVarOrg, which
                    // AddUpdateParameters saves as U_XPathParamID.
                    dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, iRecord - 1, dDTParams.GetValue(DATACOLUMN_DTPARAMS_PPROVAL, iRecord - 1).ToString().Trim());
                }
                else
                {
                    if (dDTParams.GetValue(DATACOLUMN_DTPARAMS_PUSERVAL, iRecord - 1).ToString().Trim() == "")
                    {
                        dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, iRecord - 1, "–");
                    }
                    else
                    {
                        dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, iRecord - 1, dDTParams.GetValue(DATACOLUMN_DTPARAMS_PUSERVAL, iRecord - 1).ToString().Trim());
                    }

                    // For a user-defined row, the user parameter code is restored and ParVarOrg is
                    // cleared, so no profile id is saved for it.
                    dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARUSERID, iRecord - 1, dDTParams.GetValue(DATACOLUMN_DTPARAMS_PUSERID, iRecord - 1).ToString().Trim());
                    dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, iRecord - 1, "");
                }

                // Reloads the matrix and reselects the row, so the up and down buttons still
                // target it.
                this.mParMtx.LoadFromDataSource();
                this.mParMtx.SelectRow(iRecord, true, false);

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("MATRIX_PARMTX_MATRIX_LINK_COMBOSELECT_EVENT_AFTER.", ex);
                return false;
            }
            finally { dDTParams = null; }
        }

        public bool BUTTON_UPPARAM_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_UPPARAM_PRESSED_EVENT_AFTER");

            this.UpDownParameterOrder("Up");

            return true;

        }

        public bool BUTTON_DWNPARAM_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNPARAM_PRESSED_EVENT_AFTER");

            this.UpDownParameterOrder("Down");

            return true;

        }
        #endregion

        #region Internal Methods

        /// <summary> 
        /// Populate all the controls on the form
        /// </summary>
        public void PopulateControls(string menuID, IMenuFather father, int row, string actionType, string category, string menuEntrytID, string type, string connectionString = "", bool isMenuEntry = false)
        {
            // Prepares the form for add or update. Order matters: the header row is added and add
            // mode is set first, because several fillers branch on form mode. Categories, roles
            // and types are then filled; for updates the stored row is loaded and the form
            // returned to OK mode. Errors are shown, and the finally block always ends loading,
            // unfreezes and focuses the name.
            log.Debug("Populating welnoTra_MenuEntry controls.");

            this.Father = father;

            try
            {
                this.SboForm.Freeze(true);

                //Location of the assemblies and the resources 
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The button images are taken from a Resources folder beside the executing
                // assembly.
                path = System.IO.Path.GetDirectoryName(path);

                //Modification of the Picture Buttons
                (this.bUpParam).Image = path + @"\Resources\up-arrow.png";
                (this.bDwnParam).Image = path + @"\Resources\down-arrow.png";
                this.mParMtx.Columns.Item(MATRIXCOLUMN_PARMTX_BLANK).Width = 18;

                //Parameters
                this.sMenuFatherID = menuID;
                this.sMenuEntryID = menuEntrytID;

                //Inicitialize DataTable

                this.dDTHDR.Rows.Add(1);

                // Header row 0, just added, is the row every header read and write uses; a second
                // PopulateControls call would add another row while the code keeps using row 0.
                // Add mode is set before the combos are filled, so the fillers take their add-mode
                // defaults; updates switch to OK mode below.
                this.SboForm.Mode = BoFormMode.fm_ADD_MODE;

                // Whether the licensed applications contain "ZQP" is passed on to decide which
                // menu types are offered.
                bool _isQueryPortalWorkflowEnabled = dorneNo_AddOn.LicensedApplications.Contains("ZQP");

                // Assign connection string
                Service = new welnoTraService(connectionString);

                List<MenuContentType> MenuTypes = new List<MenuContentType>();

                //Populate controls
                PopulateCmbCategory(menuID, category);

                this._isMenuEntry = isMenuEntry;

                this.sApplicationID = this.sMenuFatherID;

                // The menu types depend on the application id and on that license flag.
                MenuTypes = QueryHelper.GetDefinedMenuTypes(this.sApplicationID, _isQueryPortalWorkflowEnabled, this.SBO_Company);

                // Roles for the application are loaded next. The type combo, filled right after,
                // must be filled before PopulateCmbOpenLink, which selects within it.
                this.PopulateRolesMatrix(this.sApplicationID, actionType, menuEntrytID);

                //Populate Menu Entry Type
                this.PopulateCmbType(MenuTypes, actionType);

                // In add mode the type argument, when given, preselects and locks the type combo
                // inside PopulateCmbOpenLink.
                if (actionType == "Add")
                {
                    this.SboForm.Title = "Menu Entry - New Entry";
                    List<URLWindowType> oLnkList = new List<URLWindowType>();
                    oLnkList = QueryHelper.GetDefinedURLWindowTypes();
                    this.PopulateCmbOpenLink(oLnkList, type);
                }
                else
                {
                    this.SboForm.Title = "Menu Entry - Update Entry";
                    // OK mode is set before loading, so the combo fillers called from LoadHDRData
                    // take their non-add branches.
                    this.SboForm.Mode = BoFormMode.fm_OK_MODE;

                    if (isMenuEntry)
                    {
                        this.itmTypeCmb.Enabled = false;
                    }

                    //Load Header data
                    this.LoadHDRData(this.sMenuEntryID);

                    // Open-link values are added after the header is loaded, and no type is
                    // preselected for updates.
                    List<URLWindowType> oLnkList = new List<URLWindowType>();
                    oLnkList = QueryHelper.GetDefinedURLWindowTypes();
                    this.PopulateCmbOpenLink(oLnkList, "");

                    // Link types need the link pane; query types were already switched to the
                    // query panes inside LoadHDRData.
                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "S" ||
                        this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "V")
                    {
                        this.DisplayLink();
                    }

                    // Set again after loading, so the form opens in OK mode whatever the loading
                    // steps changed.
                    this.SboForm.Mode = BoFormMode.fm_OK_MODE;
                }


                // Redraws the select-all box so it matches the loaded data.
                this.itmchkRole.Refresh();
                this.itmchkRole.Update();

                Matrix mParMtx;

                mParMtx = (Matrix)this.itmParMtx.Specific;

                // Hides the column holding the stored profile id by giving it zero width; the id
                // is still saved from the data table.
                SAPbouiCOM.Column colId = mParMtx.Columns.Item(MATRIXCOLUMN_PARMTX_PARVARORG);
                colId.Width = 0;

                // The category controls are hidden when the form edits an entry in isMenuEntry
                // mode.
                this.itmCatCmb.Visible = !isMenuEntry;
                this.itmCatLbl.Visible = !isMenuEntry;

            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                // Cleared even on error, so later handlers freeze and unfreeze normally.
                this.bIsLoading = false;
                this.SboForm.Freeze(false);
                this.itmchkRole.Refresh();
                this.itmchkRole.Update();
                this.itmNameTxt.Click();
            }
        }

        /// <summary>
        /// Reads the menu master row with Code menuEntryID into the header row. For link types it
        /// also copies the URL and open mode. Otherwise it switches to the query panes, loads the
        /// categories and, when a query master id is stored, loads the query settings.
        /// </summary>
        private void LoadHDRData(string menuEntryID)
        {
            log.Debug("LoadHDRData.");

            Recordset oRS = null;

            try
            {
                StringBuilder oBuilder = new StringBuilder();

                oBuilder.Append("SELECT \"Name\",\"U_CategoryId\",\"U_DisplayType\",\"U_Description\",\"U_QueryMasterId\",\"U_URL\",\"U_OpenNew\",\"U_AvailableAll\" ");
                oBuilder.Append("FROM \"@");
                oBuilder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                oBuilder.Append("\" ");
                oBuilder.Append("WHERE \"Code\"='");
                oBuilder.Append(menuEntryID);
                oBuilder.Append("'");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(oBuilder.ToString());


                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_MNAME, 0, oRS.Fields.Item("Name").Value.ToString());
                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_CATEGORY, 0, oRS.Fields.Item("U_CategoryId").Value.ToString());
                    // Kept so that a category change can be detected at save time.
                    this.sOrgCategory = oRS.Fields.Item("U_CategoryId").Value.ToString();

                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_TYPE, 0, oRS.Fields.Item("U_DisplayType").Value.ToString());
                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_DESCRIPTION, 0, oRS.Fields.Item("U_Description").Value.ToString());
                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_AALL, 0, oRS.Fields.Item("U_AvailableAll").Value.ToString());

                    // An entry available to all roles has the role matrix and the select-all box
                    // disabled.
                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_AALL, 0).ToString() == "Y")
                    {
                        this.itmRoleMtx.Enabled = false;
                        this.itmchkRole.Enabled = false;
                    }

                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "S" || this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() == "V")
                    {
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_URL, 0, oRS.Fields.Item("U_URL").Value.ToString());
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_OPENLNK, 0, oRS.Fields.Item("U_OpenNew").Value.ToString());
                    }
                    else
                    { //Query
                        // The panes and the category list must be ready before LoadQueryData
                        // selects the stored category and query.
                        this.DisplayQuery();
                        this.LoadComboQueryCats();
                        this.sQueryCode = oRS.Fields.Item("U_QueryMasterId").Value.ToString();

                        if (this.sQueryCode != "")
                        {
                            this.LoadQueryData();
                        }
                    }

                }


            }
            catch (Exception ex)
            {
                this.HandleException("Error loading Header data", ex);
            }
            finally
            {

                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Fills the cache seconds and selects the stored query. A category of "0" means the query
        /// is stored by name in U_B1QueryName and is resolved through LookupInternalQueryKey. Any
        /// other value is a category id, with U_B1QueryID as the query key. A key of "0" leaves the
        /// query combo unselected.
        /// </summary>
        private void LoadQueryData()
        {
            log.Debug("LoadQueryData.");

            Recordset oRS = null;

            try
            {
                StringBuilder oBuilder = new StringBuilder();
                oBuilder.Append("SELECT T1.\"U_SecondsToCache\",T1.\"U_B1QueryName\",T1.\"U_B1QueryID\",T1.\"U_B1QueryCategory\" FROM \"@");
                oBuilder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYMASTER"));
                oBuilder.Append("\" T1 WHERE \"Code\"='");
                oBuilder.Append(this.sQueryCode);
                oBuilder.Append("'");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(oBuilder.ToString());

                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();

                    this.dDTHDR.SetValue(DATACOLUMN_DTHDR_CACHE, 0, oRS.Fields.Item("U_SecondsToCache").Value.ToString());

                    // For a name-based entry, the name is resolved to a category and a key before
                    // anything is selected.
                    if (oRS.Fields.Item("U_B1QueryCategory").Value.ToString() == "0")
                    {
                        if (oRS.Fields.Item("U_B1QueryName").Value.ToString() != "")
                        {
                            string categoryID;
                            string internalKey = LookupInternalQueryKey(oRS.Fields.Item("U_B1QueryName").Value.ToString(), out categoryID);

                            // No match leaves both combos as they are.
                            if (!string.IsNullOrWhiteSpace(internalKey))
                            {
                                // The category's query list must be loaded before the key can be
                                // selected in the query combo.
                                this.cQCatCmb.SelectExclusive(categoryID);
                                this.LoadComboQuery(categoryID);

                                if (internalKey != "0")
                                {
                                    this.cQueryCmb.Select(internalKey);
                                }
                            }
                        }
                        else
                        {
                            // With no name stored, the B1WebAPI category is selected by
                            // description.
                            this.cQCatCmb.SelectExclusive(DEFAULT_B1WEBAPI_CATEGORY, BoSearchKey.psk_ByDescription);
                        }
                    }
                    else
                    {
                        // Writing QueryCat sets the category in the header, and the query list is
                        // then loaded for that id.
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_QUERYCAT, 0, oRS.Fields.Item("U_B1QueryCategory").Value.ToString());
                        this.LoadComboQuery(oRS.Fields.Item("U_B1QueryCategory").Value.ToString());

                        if (oRS.Fields.Item("U_B1QueryID").Value.ToString() != "0")
                        {
                            this.cQueryCmb.Select(oRS.Fields.Item("U_B1QueryID").Value.ToString());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error loading Query data", ex);
            }
            finally
            {

                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }

        }

        /// <summary>
        /// Turns a stored query name into its internal key and category id. A name with a slash
        /// splits into a category suffix and a query name: "Sales/Open Orders" looks up category
        /// "B1WebAPI_Sales" and query "Open Orders", while "Open Orders" alone looks in category
        /// "B1WebAPI". Only the first two parts are used, so "A/B/C" searches for query "B".
        /// </summary>
        private string LookupInternalQueryKey(string queryName, out string categoryID)
        {
            string queryCategory = DEFAULT_QP_CATEGORY;
            string queryField = string.Empty;
            string internalKey = string.Empty;
            categoryID = string.Empty;

            Recordset oRS = null;
            string[] nameElements = queryName.Split('/');

            if (nameElements.Length > 1)
            {
                queryCategory = "B1WebAPI_" + nameElements[0];
                queryField = nameElements[1];
            }
            else
            {
                queryCategory = DEFAULT_B1WEBAPI_CATEGORY;
                queryField = queryName;
            }

            // Joins stored queries (OUQR) to their categories (OQCN) so that both the category
            // name and the query name must match.
            string query = "SELECT \"QCategory\", \"IntrnalKey\" FROM OUQR INNER JOIN OQCN ON (OQCN.\"CategoryId\" = \"QCategory\" AND \"CatName\" = '" + queryCategory + "') AND \"QName\" = '" + queryField + "'";

            oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
            oRS.DoQuery(query);

            // The first row supplies the key and the category id; categoryID stays empty when
            // nothing is read.
            if (oRS.Fields.Count > 0)
            {
                oRS.MoveFirst();
                internalKey = oRS.Fields.Item("IntrnalKey").Value.ToString();
                categoryID = oRS.Fields.Item("QCategory").Value.ToString();
            }

            return internalKey;
        }


        /// <summary>
        /// Reads U_ApplicationID from the parents-menu table with a resource query chosen for HANA
        /// or other servers, filtered by sMenuFatherID. Returns an empty string when nothing is
        /// found or on error.
        /// </summary>
        private string GetApplicationID(string menuID)
        {
            log.Debug("GetApplicationID.");

            Recordset oRS = null;
            string ApplicationID = "";

            try
            {
                string sTableName = UDTComplianceHelper.GetUDTPrefix("_PORTALPARENTSMENU");

                string sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry_GetApplicationID", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                oRS.DoQuery(string.Format(sQuery, sTableName, this.sMenuFatherID));

                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();

                    ApplicationID = oRS.Fields.Item("U_ApplicationID").Value.ToString();
                }

                return ApplicationID;
            }
            catch (Exception ex)
            {
                this.HandleException("Error getting Application ID", ex);

                return ApplicationID;
            }
            finally
            {

                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }

        }

        /// <summary>
        /// In add mode a "select" placeholder goes first, which OK refuses as a type; updates list
        /// only real types. Index 0 is then selected, which is the placeholder on add; on update,
        /// LoadHDRData later writes the stored type into the header.
        /// </summary>
        private void PopulateCmbType(List<MenuContentType> types, string actionType)
        {
            log.Debug("Populating Type ComboBox.");

            try
            {
                if (actionType == "Add")
                {
                    this.cTypeCmb.ValidValues.Add("select", "-- Select --");
                }

                for (int i = 0; i < types.Count; i++)
                {
                    cTypeCmb.ValidValues.Add(types[i].ContentTypeKey, types[i].ContentTypeName);
                }

                if (this.cTypeCmb.ValidValues.Count > 0)
                {
                    this.cTypeCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Type ComboBox", ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Adds every open-link mode to its combo. In add mode it also sets the type combo: a given
        /// type is selected by value and locked, otherwise the first entry is chosen.
        /// </summary>
        private void PopulateCmbOpenLink(List<URLWindowType> oLnkList, string type = "")
        {
            log.Debug("Populating Open Link ComboBox.");

            try
            {

                for (int i = 0; i < oLnkList.Count; i++)
                {
                    cOpenLnkCmb.ValidValues.Add(oLnkList[i].TypeKey, oLnkList[i].TypeName);
                }

                if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    if (this.cTypeCmb.ValidValues.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(type))
                        {
                            this.cTypeCmb.SelectExclusive(type, BoSearchKey.psk_ByValue);
                            this.itmTypeCmb.Enabled = false;
                        }
                        else
                        {
                            this.cTypeCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error Populating Open Link ComboBox", ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Fills the category combo with the categories of the given application plus those with a
        /// null or empty application, in U_MenuOrder order, after making sure a blank entry exists.
        /// A non-empty selCategory is selected by value; otherwise index 0, the blank entry, is
        /// selected.
        /// </summary>
        private void PopulateCmbCategory(string menuParent, string selCategory)
        {
            log.Debug("PopulateCmbCategory");

            Recordset oRS = null;

            try
            {

                // An empty id is turned into null. StringBuilder appends nothing for null, so in
                // both cases the filter reads U_AppID = ''.
                if (string.IsNullOrEmpty(menuParent))
                {
                    menuParent = null;
                }

                StringBuilder oBuilder = new StringBuilder();
                oBuilder.Append("SELECT \"Code\", \"Name\" ");
                oBuilder.Append("FROM \"@");
                oBuilder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALCATEGORIES"));
                oBuilder.Append("\" T1 ");
                oBuilder.Append("WHERE \"U_AppID\" = '");
                oBuilder.Append(menuParent);
                oBuilder.Append("' OR \"U_AppID\" IS NULL");
                oBuilder.Append(" OR \"U_AppID\" = ''");
                oBuilder.Append(" ORDER BY \"U_MenuOrder\"");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(oBuilder.ToString());

                // The blank entry is added only once, so a repeat call does not fail on a
                // duplicate value.
                if (!ControlHelper.ValidValuesHasValue(cCatCmb, string.Empty, BoSearchKey.psk_ByValue))
                {
                    cCatCmb.ValidValues.Add(string.Empty, string.Empty);
                }

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();

                    while (!oRS.EoF)
                    {

                        cCatCmb.ValidValues.Add(oRS.Fields.Item("Code").Value.ToString(), oRS.Fields.Item("Name").Value.ToString());

                        oRS.MoveNext();

                    }

                }

                if (this.cCatCmb.ValidValues.Count > 0)
                {
                    if (selCategory != string.Empty)
                    {
                        this.cCatCmb.SelectExclusive(selCategory);
                    }
                    else
                    {
                        this.cCatCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }
                }


            }
            catch (Exception ex)
            {
                this.HandleException("Unable to populate combo box category", ex);
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Loads dDTRoles with every role of the application. On add, all flags are N and Code is
        /// blank. On update, roles already granted to the entry (from GetActiveRoles) get Sel and
        /// OrgSel Y, and Code holds the matching role-matrix row code needed to delete it later.
        /// With no granted roles, the flags are literal N.
        /// </summary>
        private void PopulateRolesMatrix(string appId, string actionType, string menuEntrytID)
        {
            log.Debug("PopulateRolesMatrix");

            string roles = string.Empty;

            try
            {
                StringBuilder builder = new StringBuilder();

                if (actionType == "Add")
                {
                    builder.Append("SELECT 'N' AS \"");
                    builder.Append(DATACOLUMN_DTROLES_SEL);
                    builder.Append("\", \"Name\" AS \"");
                    builder.Append(DATACOLUMN_DTROLES_ROLES);
                    builder.Append("\", 'N' AS \"");
                    builder.Append(DATACOLUMN_DTROLES_ORGSEL);
                    builder.Append("\", '' AS \"");
                    builder.Append(DATACOLUMN_DTROLES_CODE);
                    builder.Append("\", \"Code\" AS \"");
                    builder.Append(DATACOLUMN_DTROLES_RCODE);
                    builder.Append("\" FROM \"@");
                    builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES"));
                    builder.Append("\" T1 WHERE \"U_ApplicationID\" = '");
                    builder.Append(appId);
                    builder.Append("'");
                }
                else
                {
                    roles = GetActiveRoles(menuEntrytID);

                    builder.Append("SELECT ");

                    if (roles != "")
                    {
                        // For example, roles "'R1','R2'" produce CASE WHEN T1."Code"
                        // IN('R1','R2')THEN 'Y' ELSE 'N' END.
                        builder.Append("CASE WHEN T1.\"Code\" IN(");
                        builder.Append(roles);
                        builder.Append(")");
                        builder.Append("THEN 'Y' ");
                        builder.Append("ELSE 'N' ");
                        builder.Append("END ");

                    }
                    else
                    {
                        builder.Append("'N' ");
                    }

                    builder.Append("AS \"");
                    builder.Append(DATACOLUMN_DTROLES_SEL);
                    builder.Append("\", T1.\"Name\" AS \"");
                    builder.Append(DATACOLUMN_DTROLES_ROLES);

                    if (roles != "")
                    {
                        builder.Append("\", CASE WHEN T1.\"Code\" IN(");
                        builder.Append(roles);
                        builder.Append(")");
                        builder.Append("THEN 'Y' ");
                        builder.Append("ELSE 'N' ");
                        builder.Append("END ");
                    }
                    else
                    {
                        builder.Append("\",'N' ");
                    }

                    builder.Append("AS \"");
                    builder.Append(DATACOLUMN_DTROLES_ORGSEL);

                    if (roles != "")
                    {
                        // HANA uses IFNULL and other servers ISNULL; a role without a matrix row
                        // gets an empty Code.
                        if (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                        {
                            builder.Append("\", IFNULL((SELECT MAX(T2.\"Code\") FROM \"@");
                        }
                        else
                        {
                            builder.Append("\", ISNULL((SELECT MAX(T2.\"Code\") FROM \"@");
                        }

                        builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX"));
                        builder.Append("\" T2 WHERE T2.\"U_PortalMenuID\"='");
                        builder.Append(this.sMenuEntryID);
                        builder.Append("' AND T2.\"U_RoleName\"=T1.\"Code\"),'') AS \"");
                        builder.Append(DATACOLUMN_DTROLES_CODE);

                    }
                    else
                    {
                        builder.Append("\", '' AS \"");
                        builder.Append(DATACOLUMN_DTROLES_CODE);
                    }

                    builder.Append("\", T1.\"Code\" AS \"");
                    builder.Append(DATACOLUMN_DTROLES_RCODE);
                    builder.Append("\" FROM \"@");
                    builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLES"));
                    builder.Append("\" T1 WHERE \"U_ApplicationID\" = '");
                    builder.Append(appId);
                    builder.Append("'");
                }

                // HANA sorts by the lower-cased name, other servers by the name itself.
                if (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB)
                {
                    builder.Append(" order by Lower(\"Name\")");
                }
                else
                {
                    builder.Append(" order by \"Name\"");
                }

                // ExecuteQuery replaces the table's rows with the result, and the matrix is then
                // reloaded from it.
                this.dDTRoles.ExecuteQuery(builder.ToString());
                this.mRoleMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to populate Roles matrix", ex);
            }
            finally { }
        }

        /// <summary>
        /// Returns the granted role codes of a menu entry as a quoted, comma-separated SQL list.
        /// For example, matrix rows ADMIN and SALES give "'ADMIN','SALES'", while no rows give an
        /// empty string, which PopulateRolesMatrix treats as nothing granted. Quotes inside each
        /// code are escaped by ReplaceSingleQuotesForQuery.
        /// </summary>
        private string GetActiveRoles(string sMenuEntryID)
        {
            string roles = string.Empty;

            //Array of arrRoles
            string[] arrRoles;

            StringBuilder builder = new StringBuilder();

            Recordset oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

            builder.Append("SELECT \"U_RoleName\" FROM \"@");
            builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX"));
            builder.Append("\" WHERE \"U_PortalMenuID\"='");
            builder.Append(sMenuEntryID);
            builder.Append("'");

            oRS.DoQuery(builder.ToString());

            if (oRS.RecordCount > 0)
            {
                oRS.MoveFirst();

                while (!oRS.EoF)
                {
                    if (roles.Trim() == "")
                    {
                        roles = oRS.Fields.Item("U_RoleName").Value.ToString();
                    }
                    else
                    {
                        roles = roles + "," + oRS.Fields.Item("U_RoleName").Value.ToString();
                    }

                    oRS.MoveNext();

                }
            }

            // The joined text is split again so that blank codes can be dropped before quoting.
            arrRoles = roles.Split(',');

            roles = String.Empty;

            foreach (var role in arrRoles)
            {
                if (role.Trim() != "")
                {
                    if (roles == "")
                    {
                        roles = "'" + role.ReplaceSingleQuotesForQuery() + "'";
                    }
                    else
                    {
                        roles = roles + ",'" + role.ReplaceSingleQuotesForQuery() + "'";
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// Copies the header SelAll value into the Sel column of every role row, then reloads the
        /// matrix; freezing is skipped while loading.
        /// </summary>
        private void SelectAllRoles()
        {
            log.Debug("SelectAllRoles");

            string sSelAll = string.Empty;

            try
            {
                if (!this.bIsLoading) this.SboForm.Freeze(true);

                sSelAll = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_SELALL, 0).ToString();

                for (int i = 0; i < this.dDTRoles.Rows.Count; i++)
                {

                    this.dDTRoles.SetValue(DATACOLUMN_DTROLES_SEL, i, sSelAll);
                }


                this.mRoleMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                this.HandleException("Error selecting all rows", ex);
            }
            finally
            {
                if (!this.bIsLoading) this.SboForm.Freeze(false);
            }

        }

        /// <summary>
        /// Reads AvaiAll from the header: N enables the roles matrix and its select-all box, and
        /// any other value disables both.
        /// </summary>
        private void ChangeEnableRoleMtx()
        {
            log.Debug("ChangeEnableRoleMtx");

            string sAvailableAll = string.Empty;

            try
            {
                sAvailableAll = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_AALL, 0).ToString();

                if (sAvailableAll == "N")
                {
                    this.itmRoleMtx.Enabled = true;
                    this.itmchkRole.Enabled = true;
                }
                else
                {
                    // Focus moves to the name field first, so neither item being disabled holds
                    // focus.
                    this.eNameTxt.Active = true;
                    this.itmRoleMtx.Enabled = false;
                    this.itmchkRole.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error changin matrix role", ex);
            }
            finally
            {
                if (!this.bIsLoading) this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the query-category combo from the categories whose name contains B1WebAPI,
        /// ordered by the name with that text removed, so "B1WebAPI" (empty remainder) comes before
        /// "B1WebAPI_Sales" ("_Sales"). In add mode B1WebAPI is preselected by description;
        /// otherwise index 0 is selected and LoadQueryData picks the stored category.
        /// </summary>
        private void LoadComboQueryCats()
        {
            log.Debug("Populating combobox Query Categories.");

            Recordset oRS = null;
            int i;


            try
            {
                this.SboForm.Freeze(true);

                // User changes to this combo switch the form to update mode.
                itmQCatCmb.AffectsFormMode = true;

                // Removing by index from the end keeps the remaining indexes valid.
                for (i = this.cQCatCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    this.cQCatCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                string sQuery = "SELECT \"CategoryId\", \"CatName\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' ORDER BY REPLACE(\"CatName\",'B1WebAPI','')";

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                oRS.DoQuery(sQuery);

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();

                    while (!oRS.EoF)
                    {

                        cQCatCmb.ValidValues.Add(oRS.Fields.Item("CategoryID").Value.ToString(), oRS.Fields.Item("CatName").Value.ToString());

                        oRS.MoveNext();

                    }

                }

                if (this.cQCatCmb.ValidValues.Count > 0)
                {
                    if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        try
                        {
                            // SelectExclusive throws when no entry has that description, and the
                            // catch falls back to the first entry.
                            this.cQCatCmb.SelectExclusive(DEFAULT_B1WEBAPI_CATEGORY, BoSearchKey.psk_ByDescription);
                        }
                        catch (Exception)
                        {
                            this.cQCatCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                        }
                    }
                    else
                    {
                        this.cQCatCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }

                }

            }
            catch (Exception ex)
            {
                this.HandleException("LoadComboQueryCats", ex);
            }
            finally
            {
                if (null != oRS) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);

                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the query combo from the stored queries of category qCatID, ordered by name,
        /// with the internal key as value and the name as description. The id is inserted as a bare
        /// number, so it must be numeric.
        /// </summary>
        private void LoadComboQuery(string qCatID)
        {
            log.Debug("Populating combobox Query.");

            Recordset oRS = null;
            int i;

            try
            {
                this.itmQueryCmb.AffectsFormMode = true;

                for (i = this.cQueryCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cQueryCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                string sQ = "SELECT * FROM OUQR WHERE \"QCategory\" = " + qCatID + " ORDER BY \"QName\"";

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                oRS.DoQuery(sQ);

                if (oRS.RecordCount > 0)
                {
                    // A blank first entry is added only when the category has queries. In add mode
                    // it is selected, so no query is chosen by default.
                    this.cQueryCmb.ValidValues.Add("", "");
                    oRS.MoveFirst();

                    while (!oRS.EoF)
                    {

                        this.cQueryCmb.ValidValues.Add(oRS.Fields.Item("IntrnalKey").Value.ToString(), oRS.Fields.Item("QName").Value.ToString());

                        oRS.MoveNext();

                    }

                }

                if (this.cQueryCmb.ValidValues.Count > 0)
                {
                    if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        this.cQueryCmb.SelectExclusive(0, BoSearchKey.psk_Index);
                    }
                    else
                    {
                        // Outside add mode the header query is cleared; callers such as
                        // LoadQueryData select the stored key right after.
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_QUERY, 0, "");
                    }

                }

            }
            catch (Exception ex)
            {
                this.HandleException("LoadComboQuery", ex);
            }
            finally
            {
                if (null != oRS) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);

            }
        }

        /// <summary>
        /// Clears the header query text and, for a non-empty internal key, copies that query's
        /// QString into it. An empty key leaves the text blank.
        /// </summary>
        private void LoadSelectedQuery(string queryID)
        {
            log.Debug("Populating selected Query.");

            Recordset oRS = null;

            try
            {
                this.dDTHDR.SetValue(DATACOLUMN_DTHDR_TQUERY, 0, "");

                if (queryID != "")
                {
                    string sQ = "Select \"QString\" From OUQR WHERE \"IntrnalKey\" = " + queryID;

                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                    oRS.DoQuery(sQ);

                    if (oRS.RecordCount > 0)
                    {
                        this.dDTHDR.SetValue(DATACOLUMN_DTHDR_TQUERY, 0, oRS.Fields.Item("QString").Value.ToString());
                    }
                }

                this.itmLnkIFld.Refresh();
            }
            catch (Exception ex)
            {
                this.HandleException("LoadSelectedQuery", ex);
            }
            finally
            {
                if (null != oRS) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Rebuilds the parameter matrix from the [%name] tokens in the header query text. In
        /// update or OK mode the names are sorted by stored order and each row is filled from saved
        /// settings. In add mode every row starts as type X with a dash as value. When any
        /// parameter exists, the type combo is filled and row 1 selected.
        /// </summary>
        private void LoadParameters()
        {
            log.Debug("Loading Parameters.");

            string sUserParCode = string.Empty;
            string sParType = string.Empty;
            string sUserParType = string.Empty;
            string sUserParValue = string.Empty;

            List<PORTALQUERYPARAM> oLstParams = new List<PORTALQUERYPARAM>();

            try
            {
                // Clear the params matrix

                this.mParMtx.Clear();
                // Clear empties the matrix, and the flush makes the table match it before its rows
                // are removed from the end.
                this.mParMtx.FlushToDataSource();

                // Clear the params DataTable  

                for (int i = this.dDTParams.Rows.Count; 0 < i; i--)
                {
                    this.dDTParams.Rows.Remove(i - 1);
                }

                // Parse the query string and build a list of PORTALQUERYPARAM

                oLstParams = ParseParameters(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TQUERY, 0).ToString(), oLstParams);

                if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE || this.SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    SortParameters(ref oLstParams);

                    for (int i = 0; i < oLstParams.Count; i++)
                    {

                        this.dDTParams.Rows.Add(1);
                        this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARAMETER, this.dDTParams.Rows.Count - 1, oLstParams[i].U_ParamName);
                        #region Find Parameter Value

                        // GetParameterValue returns the profile id (type X) or the data type (type
                        // U). It also sets sParType and, for U rows, puts the user parameter code
                        // in sUserParValue.
                        sUserParCode = GetParameterValue(ref sUserParValue, ref sParType, oLstParams[i].U_ParamName);
                        string sUserParName = GetParameterName(sUserParCode);

                        // ParType holds the current type and ParOrgT the type as loaded;
                        // RemoveUserParams relies on ParOrgT when cleaning up after a cancelled
                        // update.
                        if (sParType != "")
                        {
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARTYPE, this.dDTParams.Rows.Count - 1, sParType);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARORGT, this.dDTParams.Rows.Count - 1, sParType);
                        }
                        else
                        {
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARTYPE, this.dDTParams.Rows.Count - 1, "X");
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARORGT, this.dDTParams.Rows.Count - 1, "X");
                        }

                        // For a profile row with a stored id, e.g. id "12" named "Branch",
                        // ParVarOrg and PProVal become "12" and ParValue and PProName become
                        // "Branch".
                        if (sParType == "X" && sUserParCode != "")
                        {
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, this.dDTParams.Rows.Count - 1, sUserParName);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PPROVAL, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PPRONAME, this.dDTParams.Rows.Count - 1, sUserParName);
                        }
                        else if (sParType == "X" && sUserParCode == "")
                        {
                            // A profile row without an id shows a dash.
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PPROVAL, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, this.dDTParams.Rows.Count - 1, "–");
                        }
                        else if (sParType == "U" && sUserParCode != "")
                        {
                            // For a user row, the value column shows the stored data type text and
                            // ParUserID holds the user parameter code. The code is also added to
                            // sListToDel, so it is deleted on save unless a row still refers to
                            // it.
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARUSERID, this.dDTParams.Rows.Count - 1, sUserParValue);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PUSERVAL, this.dDTParams.Rows.Count - 1, sUserParCode);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PUSERID, this.dDTParams.Rows.Count - 1, sUserParValue);
                            if (!sListToDel.Contains(sUserParValue)) sListToDel.Add(sUserParValue);
                        }
                        else if (sParType == "U" && sUserParCode == "")
                        {
                            // A user row with an empty data type shows a dash but keeps its code.
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, this.dDTParams.Rows.Count - 1, "–");
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARUSERID, this.dDTParams.Rows.Count - 1, sUserParValue);
                            this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PUSERID, this.dDTParams.Rows.Count - 1, sUserParValue);
                            if (!sListToDel.Contains(sUserParValue)) sListToDel.Add(sUserParValue);
                        }

                        #endregion



                    }

                    this.mParMtx.LoadFromDataSource();

                    // Set the Parameter combobox

                    if (oLstParams.Count > 0)
                    {
                        // The type combo is reached through row 1, hence the count check.
                        LoadCmbParameterType();
                        this.mParMtx.SelectRow(1, true, false);
                    }
                }
                else
                {
                    // Add mode

                    for (int i = 0; i < oLstParams.Count; i++)
                    {
                        // In add mode no saved settings exist yet, so each row starts as a profile
                        // parameter with a dash and empty ids.
                        this.dDTParams.Rows.Add(1);

                        this.dDTParams.SetValue("Parameter", this.dDTParams.Rows.Count - 1, oLstParams[i].U_ParamName);
                        this.dDTParams.SetValue("ParType", this.dDTParams.Rows.Count - 1, "X");
                        this.dDTParams.SetValue("ParValue", this.dDTParams.Rows.Count - 1, "–");
                        this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARORGT, this.dDTParams.Rows.Count - 1, "");
                        this.dDTParams.SetValue("ParUserID", this.dDTParams.Rows.Count - 1, "");
                        this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, this.dDTParams.Rows.Count - 1, "");
                    }

                    this.mParMtx.LoadFromDataSource();

                    // Set the Parameter combobox

                    if (oLstParams.Count > 0)
                    {
                        LoadCmbParameterType();
                        this.mParMtx.SelectRow(1, true, false);
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException("LoadParameters", ex);
            }
            finally { }
        }

        /// <summary>
        /// Gives each parameter a sort key and orders the list by it. Names found through the first
        /// resource query get an empty key; otherwise the second resource query supplies
        /// U_ParamSortOrder. Keys are strings, so "" sorts first and "10" comes before "2". OrderBy
        /// is stable, so equal keys keep their parsed order. The list is replaced through ref.
        /// </summary>
        private void SortParameters(ref List<PORTALQUERYPARAM> parameters)
        {
            log.Debug("Sorting Parameters.");

            Recordset oRS = null;

            try
            {
                for (int i = 0; i < parameters.Count; i++)
                {

                    string sTableName = UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM");

                    string sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry_SortParameters", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                    oRS.DoQuery(string.Format(sQuery, sTableName, parameters[i].U_ParamName, this.sQueryCode));


                    if (oRS.RecordCount > 0)
                    {
                        oRS.MoveFirst();

                        // An empty key puts parameters found by the first query ahead of the
                        // ordered ones.
                        parameters[i].U_ParamSortOrder = "";


                    }
                    else
                    {

                        sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry_SortParameters2", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                        oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                        oRS.DoQuery(string.Format(sQuery, parameters[i].U_ParamName, this.sQueryCode));


                        if (oRS.RecordCount > 0)
                        {
                            parameters[i].U_ParamSortOrder = oRS.Fields.Item("U_ParamSortOrder").Value.ToString();

                        }



                    }
                }

                // Now sort the params

                parameters = (parameters.OrderBy(c => c.U_ParamSortOrder)).ToList();
            }
            catch (Exception ex)
            {
                this.HandleException("SortParameters", ex);
            }
        }

        /// <summary>
        /// Looks up a parameter by name for the current query. If the query-parameter table has it,
        /// pType is its U_ParamType and the result its U_XPathParamID. Otherwise, if the second
        /// resource query finds it, pType is U, sUserParCode receives its Code and the result is
        /// its U_DataType. Because pType starts as X, an unknown name returns "" with type X.
        /// </summary>
        private string GetParameterValue(ref string sUserParCode, ref string pType, string pName)
        {
            log.Debug("GetParameterValue.");

            Recordset oRS = null;

            string Value = "";
            pType = "X";

            try
            {
                string sTableName = UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM");

                string sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry__GetParameterValue", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(string.Format(sQuery, sTableName, pName, this.sQueryCode));

                if (oRS.RecordCount > 0) //Has parameter XM
                {
                    oRS.MoveFirst();
                    pType = oRS.Fields.Item("U_ParamType").Value.ToString();
                    Value = oRS.Fields.Item("U_XPathParamID").Value.ToString();
                }
                else
                {

                    sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry__GetParameterValue2", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                    oRS.DoQuery(string.Format(sQuery, pName, this.sQueryCode));

                    if (oRS.RecordCount > 0) //Has user parameter
                    {
                        pType = "U";

                        oRS.MoveFirst();
                        sUserParCode = oRS.Fields.Item("Code").Value.ToString();
                        Value = oRS.Fields.Item("U_DataType").Value.ToString();
                        // Each listed data type maps to the same text, so the result equals the
                        // stored U_DataType.
                        switch (Value)
                        {
                            case "Integer":
                                Value = "Integer";
                                break;
                            case "Decimal":
                                Value = "Decimal";
                                break;
                            case "Text":
                                Value = "Text";
                                break;
                            case "DateTime":
                                Value = "DateTime";
                                break;
                            case "List":
                                Value = "List";
                                break;
                            case "Query":
                                Value = "Query";
                                break;
                        }
                    }
                }

                return Value;

            }
            catch (Exception ex)
            {
                this.HandleException("Error getting Parameter Value", ex);

                return Value;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the Name of the XPath parameter row with Code pParVal, or an empty string when
        /// there is none or the query fails.
        /// </summary>
        private string GetParameterName(string pParVal)
        {
            log.Debug("GetParameterValue.");

            Recordset oRS = null;

            try
            {
                StringBuilder builder = new StringBuilder();

                string sName = "";

                builder.Append("SELECT \"Code\", \"Name\" FROM \"@");
                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALXPATHPARAMS"));
                builder.Append("\"");
                builder.Append("WHERE \"Code\"='");
                builder.Append(pParVal);
                builder.Append("'");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                oRS.DoQuery(builder.ToString());

                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    sName = oRS.Fields.Item("Name").Value.ToString();
                }

                return sName;
            }
            catch (Exception ex)
            {
                this.HandleException("Error getting Parameter Name Value", ex);

                return "";
            }
            finally
            {

                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Clears the value combo reached through row 1 of the value column and fills it with every
        /// XPath parameter, using Code as value and Name as description. It needs at least one
        /// matrix row.
        /// </summary>
        private void LoadCmbParameterValue()
        {
            log.Debug("Loading Parameters value.");

            Recordset oRS = null;

            try
            {
                int i;
                SAPbouiCOM.ComboBox oCmbPV = (SAPbouiCOM.ComboBox)(this.mParMtx.Columns.Item(DATACOLUMN_DTPARAMS_PARVALUE).Cells.Item(1).Specific);

                for (i = oCmbPV.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    oCmbPV.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }


                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("SELECT \"Code\", \"Name\" FROM \"@");
                    builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALXPATHPARAMS"));
                    builder.Append("\"");

                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                    oRS.DoQuery(builder.ToString());

                    if (oRS.RecordCount > 0)
                    {
                        oRS.MoveFirst();

                        while (!oRS.EoF)
                        {
                            oCmbPV.ValidValues.Add(oRS.Fields.Item("Code").Value.ToString(), oRS.Fields.Item("Name").Value.ToString());
                            oRS.MoveNext();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("LoadCmbParameterValue", ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Adds the two parameter types, X (profile) and U (user-defined), to the type combo
        /// reached through row 1. Values are added only when the list is empty, so calling it after
        /// every reload does not duplicate them.
        /// </summary>
        private void LoadCmbParameterType()
        {
            log.Debug("Loading Parameters type.");

            try
            {
                int i;
                SAPbouiCOM.ComboBox oCmbPT = (SAPbouiCOM.ComboBox)(this.mParMtx.Columns.Item(DATACOLUMN_DTPARAMS_PARTYPE).Cells.Item(1).Specific);

                if (oCmbPT.ValidValues.Count == 0)
                {
                    for (i = oCmbPT.ValidValues.Count - 1; i >= 0; i += -1)
                    {
                        oCmbPT.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                    }
                    oCmbPT.ValidValues.Add("X", "Profile (Xpath)");
                    oCmbPT.ValidValues.Add("U", "User Defined");
                }

            }
            catch (Exception ex)
            {
                this.HandleException("LoadCmbParameterType", ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Shows only the link pane items and selects the link folder.
        /// </summary>
        private void DisplayLink()
        {
            this.itmQIFld.Visible = false;
            this.itmParFld.Visible = false;
            this.itmLnkIFld.Visible = true;
            this.itmURLLbl.Visible = true;
            this.itmURLTxt.Visible = true;
            this.itmOpenLnkCmb.Visible = true;
            this.itmOpenLnkLbl.Visible = true;

            this.itmLnkIFld.Click(BoCellClickType.ct_Regular);
        }

        /// <summary>
        /// Shows the query and parameter folders and every query control, and hides the link
        /// folder.
        /// </summary>
        private void DisplayQuery()
        {
            this.itmLnkIFld.Visible = false;
            this.itmParFld.Visible = true;
            this.itmQIFld.Visible = true;

            this.itmQueryCmb.Visible = true;

            this.itmQueryEtx.Visible = true;

            this.itmQueryLbl.Visible = true;
            this.itmQueryLkb.Visible = true;

            this.itmQCatCmb.Visible = true;

            this.itmQCatLbl.Visible = true;
            this.itmRefreshBtn.Visible = true;

            this.itmCacheLbl.Visible = true;
            this.itmCacheTxt.Visible = true;
        }

        /// <summary>
        /// Returns true when no other menu entry has the header name. The name is quote-escaped,
        /// and in update mode the entry's own Code is excluded, so saving without renaming passes.
        /// For example, renaming entry 15 to a name already used by entry 20 counts 1 and returns
        /// false. A query error also returns false.
        /// </summary>
        private bool CheckMenuEntryName()
        {
            log.Debug("CheckMenuEntryName.");

            Recordset oRS = null;

            int iCount = 0;
            bool bVal = false;

            try
            {
                StringBuilder builder = new StringBuilder();

                builder.Append("SELECT COUNT(\"Name\")AS \"Count\" ");
                builder.Append("FROM \"@");
                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                builder.Append("\" ");
                builder.Append("WHERE \"Name\"='");
                builder.Append(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MNAME, 0).ToString().ReplaceSingleQuotesForQuery());
                builder.Append("'");

                if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    builder.Append(" AND \"Code\" <> '");
                    builder.Append(this.sMenuEntryID);
                    builder.Append("'");
                }

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(builder.ToString());

                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    iCount = int.Parse(oRS.Fields.Item("Count").Value.ToString());

                    if (iCount == 0)
                    {
                        bVal = true;
                    }
                    else
                    {
                        bVal = false;
                    }

                }
                else
                {
                    bVal = false;
                }

                return bVal;

            }
            catch (Exception ex)
            {
                this.HandleException("Error checking Category name", ex);

                return false;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Inserts a new entry inside a company transaction. The header goes first, because it sets
        /// the sMenuEntryID that the role rows and AddQuery use; then the roles, then, for non-link
        /// types, the query row and its parameters. Returns true only after a commit; any exception
        /// rolls back, is shown and returns false.
        /// </summary>
        private bool SaveNewMenuEntry()
        {
            log.Debug("Saving New MenuEntry");

            //Existing company transaction
            bool bInTrsns = false;

            try
            {

                this.SBO_Company.StartTransaction();

                this.AddUpdateHDR("Add", this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString());

                this.AddUpdateRoles("Add");

                //Save parameters
                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() != "S" &&
                    this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() != "V")
                {
                    this.AddQuery();
                    this.AddUpdateParameters("Add");
                }

                // Returns false when no transaction is active at this point.
                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    bInTrsns = true;
                }


                return bInTrsns;
            }
            catch (Exception ex)
            {
                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                bInTrsns = false;

                this.HandleException("SaveNewMenuEntry", ex);

                return bInTrsns;
            }
            finally { }
        }

        /// <summary>
        /// Inserts a query master row for the selected query and points the menu entry at it; cache
        /// text that is not an integer becomes 0. For example, code 42, query "Open Orders", cache
        /// 300, key 117 and category 5 give VALUES ('42','42','Open Orders',300,117,5) and then
        /// U_QueryMasterId = '42'. Errors are shown and rethrown so the caller rolls back.
        /// </summary>
        private void AddQuery()
        {
            log.Debug("AddQuery.");

            Recordset oRS = null;
            string sNewCode = "";
            int iSecondsToCache = 0;
            string sB1QueryName = string.Empty;

            try
            {
                if (!int.TryParse(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CACHE, 0).ToString(), out iSecondsToCache))
                {
                    iSecondsToCache = 0;
                }

                sB1QueryName = this.MakeB1QueryName();


                StringBuilder builder = new StringBuilder();

                // The new row's Code and Name both take the next sequence number.
                sNewCode = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYMASTER")).ToString();

                builder.Append("INSERT INTO \"@");
                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYMASTER"));
                builder.Append("\" (\"Code\",\"Name\",\"U_B1QueryName\",\"U_SecondsToCache\",");

                // U_B1QueryID is listed and given a value only when a query is selected; the query
                // key and category values go in unquoted.
                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERY, 0).ToString() != "")
                {
                    builder.Append("\"U_B1QueryID\",");
                }

                builder.Append("\"U_B1QueryCategory\") VALUES ('");
                builder.Append(sNewCode);
                builder.Append("','");
                builder.Append(sNewCode);
                builder.Append("','");
                builder.Append(sB1QueryName.ReplaceSingleQuotesForQuery());
                builder.Append("',");
                builder.Append(iSecondsToCache);
                builder.Append(",");

                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERY, 0).ToString() != "")
                {
                    builder.Append(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERY, 0).ToString());
                    builder.Append(",");
                }

                builder.Append(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERYCAT, 0).ToString());
                builder.Append(")");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(builder.ToString());

                builder.Length = 0;
                builder.Append("UPDATE \"@");
                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                builder.Append("\" SET \"U_QueryMasterId\" ='");
                builder.Append(sNewCode);
                builder.Append("' WHERE \"Code\"='");
                builder.Append(this.sMenuEntryID);
                builder.Append("'");


                oRS.DoQuery(builder.ToString());
                // Stored so that AddUpdateParameters links the new parameters to this query row.
                this.sQueryCode = sNewCode;


            }
            catch (Exception ex)
            {
                this.HandleException("Error adding query", ex);

                throw;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Writes the parameter rows for sQueryCode. X rows become query-parameter rows, updated in
        /// place when one already exists on update and inserted otherwise. U rows are numbered by
        /// position among U rows and either get a new blank user-parameter row or have their
        /// existing one re-linked. On update, query-parameter rows not kept are then deleted and
        /// user parameters left in sListToDel are removed. Errors are shown and rethrown.
        /// </summary>
        private void AddUpdateParameters(string actionType)
        {
            log.Debug("AddParameters.");

            Recordset oRS = null;
            StringBuilder builder = new StringBuilder();
            int iParcode = 0;
            string sParCode = string.Empty;
            string sParCodeValidity = string.Empty;
            int iSortIndex = 0;

            try
            {
                if (this.mParMtx.VisualRowCount > 0)
                {
                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                    this.mParMtx.FlushToDataSource();

                    for (int i = 0; i < this.dDTParams.Rows.Count; i++)
                    {
                        sParCodeValidity = "";
                        #region Check Parameter Origin
                        // On update only, a U row keeps its user parameter, so its code leaves
                        // sListToDel; any other row looks for an existing query-parameter row with
                        // the same name.
                        if (actionType == "Update")
                        {
                            if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().Trim() == "U")
                            {
                                this.sListToDel.Remove(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim());
                            }
                            else
                            {
                                sParCodeValidity = CheckParameter(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARAMETER, i).ToString());
                            }
                        }
                        #endregion

                        #region Save Parameter
                        // An empty code means no row exists yet, so the row is inserted or, for U
                        // rows, a user parameter is linked.
                        if (sParCodeValidity == "")
                        {
                            if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().Trim() == "X")
                            {
                                iParcode = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM"));

                                // On update, each new code joins the list of rows to keep, e.g.
                                // "'31','40'".
                                if (actionType == "Update")
                                {
                                    if (sParCode == "")
                                    {
                                        sParCode = "'" + iParcode + "'";
                                    }
                                    else
                                    {
                                        sParCode = sParCode + ",'" + iParcode + "'";
                                    }

                                }

                                builder.Append(" INSERT INTO \"@");
                                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM"));
                                builder.Append("\" (\"Code\",\"Name\",\"U_ParamName\",\"U_PortalQueryID\"");
                                builder.Append(",\"U_ParamType\",\"U_XPathParamID\") VALUES('");
                                builder.Append(iParcode.ToString());
                                builder.Append("','");
                                builder.Append(iParcode.ToString());
                                builder.Append("','");
                                builder.Append(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARAMETER, i).ToString().ReplaceSingleQuotesForQuery());
                                builder.Append("','");
                                builder.Append(this.sQueryCode);
                                builder.Append("','");
                                builder.Append(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().ReplaceSingleQuotesForQuery());
                                builder.Append("','");
                                // The hidden ParVarOrg column supplies the profile id.
                                builder.Append(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARVARORG, i).ToString().ReplaceSingleQuotesForQuery());
                                builder.Append("') ");

                                oRS.DoQuery(builder.ToString());
                                builder.Length = 0;
                            }
                            else if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().Trim() == "U")
                            {
                                if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().Trim() == "U")
                                {
                                    // iSortIndex counts U rows only, so with rows X, U, U the user
                                    // rows get orders 1 and 2, following the matrix order set by
                                    // the up and down buttons.
                                    iSortIndex = iSortIndex + 1;
                                    // A U row without a user parameter code gets a new blank
                                    // ZEDS_USERPARAMS row that carries only its name, query and
                                    // sort order.
                                    if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim() == "")
                                    {
                                        #region ADD User Params

                                        string nextCode = string.Empty;
                                        nextCode = SequenceHelper.GetNextNo("@ZEDS_USERPARAMS").ToString();

                                        builder.Append("INSERT INTO \"@ZEDS_USERPARAMS");
                                        builder.Append("\" (\"Code\",\"Name\",\"U_DataType\",\"U_DefaultValue\",\"U_Label\",\"U_ParamName\",\"U_SaveValues\",\"U_ValidationRegEx\",\"U_PortalQueryID\",\"U_ParamSortOrder\")");
                                        builder.Append("VALUES ('" + nextCode + "','" + nextCode + "','','','','" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARAMETER, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "','','','" + this.sQueryCode + "'," + iSortIndex + ")");

                                        oRS.DoQuery(builder.ToString());
                                        builder.Length = 0;
                                        #endregion
                                    }
                                    else
                                    {
                                        #region Update User Params

                                        // An existing user parameter is re-linked to this query
                                        // with its new sort order, and its code leaves sListToDel
                                        // so it survives DeleteUserParams.
                                        builder.Append(" UPDATE \"@ZEDS_USERPARAMS\" SET \"U_PortalQueryID\" = '" + this.sQueryCode + "', \"U_ParamSortOrder\" = " + iSortIndex.ToString().Trim() ?? "");
                                        builder.Append(" WHERE \"Code\"='" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "'   ");

                                        oRS.DoQuery(builder.ToString());
                                        builder.Length = 0;

                                        this.sListToDel.Remove(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim());
                                        #endregion
                                    }
                                }

                            }
                        }
                        else
                        {
                            // For an existing query-parameter row, its code is kept and its
                            // profile id and type are updated.
                            if (sParCode == "")
                            {
                                sParCode = "'" + sParCodeValidity + "'";
                            }
                            else
                            {
                                sParCode = sParCode + ",'" + sParCodeValidity + "'";
                            }

                            #region Update Parameter
                            builder.Append(" UPDATE \"@");
                            builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM"));
                            builder.Append("\" SET \"U_XPathParamID\" = '");
                            builder.Append(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARVARORG, i).ToString().ReplaceSingleQuotesForQuery());
                            builder.Append("', \"U_ParamType\" = '");
                            builder.Append(this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARTYPE, i).ToString().ReplaceSingleQuotesForQuery());
                            builder.Append("' WHERE \"Code\"='");
                            builder.Append(sParCodeValidity);
                            builder.Append("'");

                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;
                            #endregion
                        }

                        #endregion

                    }

                    // With kept codes '31','40', for example, every other query-parameter row of
                    // this query is deleted; user parameters still in sListToDel are deleted next.
                    if (actionType == "Update")
                    {

                        #region Delete Parameters

                        builder.Append(this.GetStringDeleteParams(sParCode, this.sQueryCode));

                        if (builder.ToString().Trim() != "")
                        {
                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;
                        }

                        this.DeleteUserParams("", this.sQueryCode, actionType);

                        #endregion
                    }
                }
                else
                {
                    // With no rows, an update removes all query-parameter rows of the query (the
                    // keep list is empty) along with leftover user parameters; an add deletes only
                    // the leftover user parameters.
                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                    if (actionType == "Update")
                    {
                        #region Delete Parameters
                        builder.Append(this.GetStringDeleteParams(sParCode, this.sQueryCode));

                        if (builder.ToString().Trim() != "")
                        {
                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;
                        }

                        this.DeleteUserParams("", this.sQueryCode, actionType);

                        builder.Length = 0;
                        #endregion

                    }
                    else if (actionType == "Add")
                    {
                        #region Delete Parameters

                        this.DeleteUserParams("", this.sQueryCode, actionType);

                        #endregion
                    }
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Error adding/updating parameters", ex);

                throw ex;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Builds a DELETE for the query's parameter rows, e.g. WHERE "U_PortalQueryID"='42' AND
        /// "Code" NOT IN('31','40'). With an empty keep list, every row of the query is removed.
        /// </summary>
        private string GetStringDeleteParams(string sParToDelete, string sQueryCode)
        {
            string query = string.Empty;

            try
            {
                query = " DELETE FROM \"@" + UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM") + "\" WHERE \"U_PortalQueryID\"='" + sQueryCode + "'";

                if (sParToDelete.Trim() != "")
                {
                    query = query + " AND \"Code\" NOT IN(" + sParToDelete + ")";
                }

                return query;
            }
            catch (Exception) { return query; }
        }

        /// <summary>
        /// Deletes every user parameter whose code is still in sListToDel, together with its list
        /// rows. Blank codes are skipped, an empty list runs nothing, and both action types run the
        /// same two statements. Exceptions are rethrown to the caller's transaction handling.
        /// </summary>
        private void DeleteUserParams(string sParToDelete, string sQueryCode, string actionType)
        {
            string sQuery = string.Empty;
            string sParamCodes = string.Empty;
            Recordset oRS = null;

            try
            {

                foreach (string value in sListToDel)
                {
                    if (value.Trim() != "")
                    {
                        if (sParamCodes == "")
                        {
                            sParamCodes = "'" + value.ReplaceSingleQuotesForQuery() + "'";
                        }
                        else
                        {
                            sParamCodes = sParamCodes + ",'" + value.ReplaceSingleQuotesForQuery() + "'";
                        }
                    }
                }

                if (sParamCodes.Trim() != "")
                {
                    oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                    if (actionType == "Update")
                    {
                        sQuery = "DELETE FROM \"@ZEDS_USERPARAMS\" WHERE \"Code\" IN(" + sParamCodes + ")";
                        oRS.DoQuery(sQuery);

                        sQuery = " DELETE FROM \"@ZEDS_USERPARAMLISTS\" WHERE \"U_ParamCode\" IN(" + sParamCodes + ")  ";
                        oRS.DoQuery(sQuery);


                    }
                    else if (actionType == "Add")
                    {
                        sQuery = "DELETE FROM \"@ZEDS_USERPARAMS\" WHERE \"Code\" IN(" + sParamCodes + ")";
                        oRS.DoQuery(sQuery);

                        sQuery = " DELETE FROM \"@ZEDS_USERPARAMLISTS\" WHERE \"U_ParamCode\" IN(" + sParamCodes + ")  ";
                        oRS.DoQuery(sQuery);
                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Collects the codes of a query's user parameters, minus an optional exclusion list, and
        /// returns a DELETE for the list rows with those codes. Returns an empty string when
        /// nothing is found or anything fails.
        /// </summary>
        private string GetStringDeleteUserParamsList(string sParToDelete, string sQueryCode)
        {
            string query = string.Empty;

            Recordset oRS = null;

            try
            {
                StringBuilder builder = new StringBuilder();

                builder.Append("SELECT \"Code\" FROM \"@ZEDS_USERPARAMS\" WHERE \"U_PortalQueryID\"='" + sQueryCode + "' ");

                if (sParToDelete.Trim() != "")
                {
                    builder.Append(" AND \"Code\" NOT IN(" + sParToDelete + ")");
                }

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(builder.ToString());

                string sListValOr = string.Empty;
                if (oRS.RecordCount > 0)
                {
                    oRS.MoveFirst();
                    while (!oRS.EoF)
                    {
                        if (sListValOr.Trim() != "")
                        {
                            sListValOr = sListValOr + ",'" + oRS.Fields.Item("CategoryID").Value.ToString().Trim() + "'";
                        }
                        else
                        {
                            sListValOr = "'" + oRS.Fields.Item("CategoryID").Value.ToString().Trim() + "'";
                        }
                        oRS.MoveNext();
                    }

                    query = "       DELETE FROM [@ZEDS_USERPARAMLISTS] WHERE U_ParamCode IN(" + sListValOr + ")  ";

                }

                return query;
            }
            catch (Exception) { return query; }

        }

        /// <summary>
        /// Writes the menu master row from the header. The URL and open mode are kept only for
        /// types S and V and blanked otherwise, and in isMenuEntry mode the category is saved
        /// empty. Add inserts a row with a new sequence code and the next order and stores the code
        /// in sMenuEntryID; update rewrites the row. There is no catch, so failures reach the
        /// caller's rollback.
        /// </summary>
        private void AddUpdateHDR(string action, string type)
        {
            log.Debug("SaveHDRLNK.");

            Recordset oRS = null;
            StringBuilder builder = new StringBuilder();

            string sNewCode = "";
            string sMenuOrderSet = "";

            int iOrder = 0;

            string sMName = string.Empty;
            string sCategory = string.Empty;
            string sType = string.Empty;
            string sDescription = string.Empty;
            string sAvailableAll = string.Empty;
            string sURL = string.Empty;
            string sOpenLnk = string.Empty;

            try
            {
                sMName = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_MNAME, 0).ToString().Trim();
                if (!_isMenuEntry)
                {
                    sCategory = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString().Trim();
                }
                sType = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim();
                sDescription = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_DESCRIPTION, 0).ToString().Trim();
                sAvailableAll = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_AALL, 0).ToString().Trim();
                sURL = (type.Equals("S") || type.Equals("V")) ? this.dDTHDR.GetValue(DATACOLUMN_DTHDR_URL, 0).ToString().Trim() : string.Empty;
                sOpenLnk = (type.Equals("S") || type.Equals("V")) ? this.dDTHDR.GetValue(DATACOLUMN_DTHDR_OPENLNK, 0).ToString().Trim() : string.Empty;

                builder = new StringBuilder();

                if (action == "Add")
                {
                    sNewCode = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER")).ToString();
                    // The order is computed from the header category and taken before the insert.
                    iOrder = this.GetNextMenuEntryOrder();
                    this.sMenuOrder = iOrder.ToString();

                    builder.Append("INSERT INTO \"@");
                    builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                    builder.Append("\" (\"Code\",\"Name\",\"U_CategoryId\",\"U_DisplayType\",\"U_MenuOrder\",\"U_Description\",\"U_AvailableAll\",\"U_PortalParentMenuID\",\"U_URL\",\"U_OpenNew\",\"U_AppID\")");
                    // The parent menu id is stored both as U_PortalParentMenuID and as U_AppID.
                    builder.Append("VALUES ('" + sNewCode + "','" + sMName.ReplaceSingleQuotesForQuery() + "','" + sCategory.ReplaceSingleQuotesForQuery() + "','" + sType.ReplaceSingleQuotesForQuery() + "'," + iOrder + ",'" + sDescription.ReplaceSingleQuotesForQuery() + "','" + sAvailableAll.ReplaceSingleQuotesForQuery() + "','" + this.sMenuFatherID + "','" + sURL.ReplaceSingleQuotesForQuery() + "','" + sOpenLnk.ReplaceSingleQuotesForQuery() + "','" + this.sMenuFatherID + "')");

                    this.sMenuEntryID = sNewCode;
                }
                else
                {
                    // Moving to another category takes the next order there. For example, category
                    // 3 changed to 5 with a next order of 7 adds ,"U_MenuOrder" = '7' to the SET
                    // list; an unchanged category leaves the order alone.
                    if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString().Trim() != this.sOrgCategory.Trim())
                    {
                        iOrder = this.GetNextMenuEntryOrder();
                        this.sMenuOrder = iOrder.ToString();
                        sMenuOrderSet = ",\"U_MenuOrder\" = '" + this.sMenuOrder + "'";
                    }
                    else
                    {
                        sMenuOrderSet = "";
                    }

                    builder.Append("UPDATE \"@");
                    builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER"));
                    builder.Append("\"");
                    // U_DisplayType takes the type argument, which callers pass from the header.
                    builder.Append("SET \"Name\" = '" + sMName.ReplaceSingleQuotesForQuery() + "',\"U_CategoryId\" = '" + sCategory.ReplaceSingleQuotesForQuery() + "',\"U_DisplayType\" = '" + type.ReplaceSingleQuotesForQuery() + "',\"U_AvailableAll\" = '" + sAvailableAll.ReplaceSingleQuotesForQuery() + "',\"U_Description\" = '" + sDescription.ReplaceSingleQuotesForQuery() + "'" + sMenuOrderSet + ",\"U_URL\" = '" + sURL.ReplaceSingleQuotesForQuery() + "',\"U_OpenNew\" = '" + sOpenLnk.ReplaceSingleQuotesForQuery() + "'");
                    builder.Append(" WHERE \"Code\"='" + this.sMenuEntryID + "'");
                }

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(builder.ToString());

            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Builds an INSERT for a role-matrix row linking role rCode to menu entry menuEID, using
        /// Code as both Code and Name.
        /// </summary>
        private string GetStringInsertRole(string Code, string menuEID, string rCode)
        {
            string query = string.Empty;

            try
            {
                query = " INSERT INTO \"@" + UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX") + "\" (\"Code\",\"Name\",\"U_PortalMenuID\",\"U_RoleName\") VALUES ('" + Code + "','" + Code + "','" + menuEID + "','" + rCode.ReplaceSingleQuotesForQuery() + "') ";

                return query;

            }
            catch (Exception) { return query; }
        }

        /// <summary>
        /// Returns the "Order" value that the resource query gives for the header category,
        /// defaulting to 1. On error the message is shown and 1 is returned.
        /// </summary>
        private int GetNextMenuEntryOrder()
        {
            log.Debug("GetNextMenuEntryOrder.");

            Recordset oRS = null;

            int iOrder = 1;

            try
            {
                string sTableName = UDTComplianceHelper.GetUDTPrefix("_PORTALMENUMASTER");
                string sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry_GetNextMenuEntryOrder", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                oRS.DoQuery(string.Format(sQuery, sTableName, this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CATEGORY, 0).ToString()));

                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    iOrder = int.Parse(oRS.Fields.Item("Order").Value.ToString());
                }

                return iOrder;

            }
            catch (Exception ex)
            {
                this.HandleException("Error geting next Order value", ex);

                return iOrder;
            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the display name of the selected query, which becomes U_B1QueryName. With no
        /// selection, the resulting exception is shown and an empty name is returned.
        /// </summary>
        private string MakeB1QueryName()
        {
            log.Debug("Make U_B1QueryName.");

            string sCategory = "";
            string sQueryName = "";
            string sB1QueryName = "";

            try
            {
                sCategory = cQCatCmb.Selected.Description;
                sQueryName = cQueryCmb.Selected.Description;
                sB1QueryName = sQueryName;

                return sB1QueryName;
            }
            catch (Exception ex)
            {
                this.HandleException("Error creating U_MakeB1QueryName", ex);

                return sB1QueryName;
            }
            finally
            {

            }

        }

        /// <summary>
        /// Updates an existing entry in one company transaction: header, then roles, then, for
        /// non-link types, either a new query row with its parameters added (when there is no
        /// sQueryCode yet) or the existing query row with its parameters updated. Finally it
        /// rewrites the link type of linked entries. Returns true only after a commit; an exception
        /// rolls back and returns false.
        /// </summary>
        private bool UpdateMenuEntry()
        {
            log.Debug("Updating MenuEntry");

            //Existing company transaction
            bool bInTrsns = false;

            try
            {
                this.SBO_Company.StartTransaction();

                this.AddUpdateHDR("Update", this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString());

                this.AddUpdateRoles("Update");

                // The linked entry codes are read here, and their link type is rewritten after the
                // query work.
                List<string> linkedMenuEntryCodes = GetLinkedMenuEntryCodes();

                if (this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() != "S" &&
                    this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString() != "V")
                {
                    if (string.IsNullOrEmpty(this.sQueryCode))
                    {
                        this.AddQuery();

                        this.AddUpdateParameters("Add");
                    }
                    else
                    {
                        this.UpdateQuery();
                        this.AddUpdateParameters("Update");
                    }
                }

                this.UpdateMenuEntryRecords(linkedMenuEntryCodes);

                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    bInTrsns = true;
                }

                return bInTrsns;
            }
            catch (Exception ex)
            {
                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                bInTrsns = false;

                this.HandleException("UpdateMenuEntry", ex);

                return bInTrsns;
            }
        }

        /// <summary>
        /// Returns the Code of every row that the MenuEntry_GetLinkedMenuEntries resource query
        /// finds for this entry. On error the message is shown and the rows read so far are
        /// returned.
        /// </summary>
        private List<string> GetLinkedMenuEntryCodes()
        {
            var linkedMenuEntryCodes = new List<string>();

            try
            {
                using (var reader = new RecordSetReader(this.SBO_Company))
                {
                    Recordset rs = reader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("MenuEntry_GetLinkedMenuEntries"), this.sMenuEntryID));

                    while (!rs.EoF)
                    {
                        linkedMenuEntryCodes.Add(rs.Fields.Item("Code").Value.ToString());
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error getting menu entry records", ex);
            }
            return linkedMenuEntryCodes;
        }

        /// <summary>
        /// Sets U_LinkType of each linked row in the ZEDS_MENUENTRY user table to the current type.
        /// A missing code throws and stops the loop; the catch shows the error, so UpdateMenuEntry
        /// still goes on to commit.
        /// </summary>
        private void UpdateMenuEntryRecords(List<string> linkedMenuEntryCodes)
        {
            try
            {
                foreach (string linkKey in linkedMenuEntryCodes)
                {
                    using (var sUT = new UserTableReader(this.SBO_Company))
                    {
                        SAPbobsCOM.UserTable oUT = sUT.GetUserTable(ZEDS_MENU_ENTRY_TABLE);

                        if (!oUT.GetByKey(linkKey))
                        {
                            throw new Exception("Code does not exist.");
                        }

                        oUT.UserFields.Fields.Item(DATACOLUMN_LINKTYPE).Value = this.dDTHDR.GetValue(DATACOLUMN_DTHDR_TYPE, 0).ToString().Trim();
                        oUT.Update();
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error updating menu entry records", ex);
            }
        }

        /// <summary>
        /// Rewrites the existing query master row sQueryCode with the selected query name, the
        /// cache seconds (non-integer text becomes 0), the query key and the category. There is no
        /// catch, so errors reach the caller's rollback.
        /// </summary>
        private void UpdateQuery()
        {
            log.Debug("Update Query.");

            Recordset oRS = null;
            StringBuilder builder;
            int iSecondsToCache = 0;
            string sB1QueryName = string.Empty;

            try
            {
                if (!int.TryParse(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_CACHE, 0).ToString(), out iSecondsToCache))
                {
                    iSecondsToCache = 0;
                }

                sB1QueryName = this.MakeB1QueryName();

                builder = new StringBuilder();
                builder.Append("UPDATE \"@");
                builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYMASTER"));
                builder.Append("\"");
                builder.Append("SET \"U_B1QueryName\"='");
                builder.Append(sB1QueryName.ReplaceSingleQuotesForQuery());
                builder.Append("',\"U_SecondsToCache\" = ");
                builder.Append(iSecondsToCache);
                builder.Append(",\"U_B1QueryID\" = '");
                builder.Append(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERY, 0).ToString().ReplaceSingleQuotesForQuery());
                builder.Append("',\"U_B1QueryCategory\"  = '");
                builder.Append(this.dDTHDR.GetValue(DATACOLUMN_DTHDR_QUERYCAT, 0).ToString().ReplaceSingleQuotesForQuery());
                builder.Append("' ");
                builder.Append("WHERE \"Code\"='");
                builder.Append(this.sQueryCode);
                builder.Append("'");

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(builder.ToString());

            }
            finally
            {
                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Returns the Code of the query-parameter row that the resource query finds for this name
        /// and sQueryCode, or an empty string. Errors are shown and also give an empty string,
        /// which AddUpdateParameters treats as a new parameter.
        /// </summary>
        private string CheckParameter(string pName)
        {
            log.Debug("CheckParameter.");

            Recordset oRS = null;

            try
            {
                string Code = "";

                string sTableName = UDTComplianceHelper.GetUDTPrefix("_PORTALQUERYPARAM");

                string sQuery = QueryHelper.GetResourceQuery("welnoTra_MenuEntry_CheckParameter", (this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));
                oRS.DoQuery(string.Format(sQuery, sTableName, pName, this.sQueryCode));

                if (oRS.Fields.Count > 0)
                {
                    oRS.MoveFirst();
                    Code = oRS.Fields.Item("Code").Value.ToString();
                }

                return Code;
            }
            catch (Exception ex)
            {
                this.HandleException("Error checking Parameter", ex);

                return "";
            }
            finally
            {

                if (oRS != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }

        }

        /// <summary>
        /// Writes only role changes. A role ticked now but not at load (Sel Y, OrgSel N) gets a new
        /// role-matrix row, and a role unticked now but ticked at load is deleted by its stored
        /// Code. Unchanged roles run no SQL, and on add every OrgSel is N, so only inserts happen.
        /// There is no catch, so errors reach the caller's rollback.
        /// </summary>
        private void AddUpdateRoles(string actionType)
        {
            log.Debug("Adding Updating Roles.");

            Recordset oRS = null;
            StringBuilder builder;

            string ordCode = string.Empty;

            try
            {
                this.mRoleMtx.FlushToDataSource();

                builder = new StringBuilder();
                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                for (int i = 0; i < this.dDTRoles.Rows.Count; i++)
                {
                    if (this.dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString() == "Y" && this.dDTRoles.GetValue(DATACOLUMN_DTROLES_ORGSEL, i).ToString() == "N")
                    {
                        string nextCode = SequenceHelper.GetNextKey(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX"));
                        builder.Append(this.GetStringInsertRole(nextCode, this.sMenuEntryID, this.dDTRoles.GetValue(DATACOLUMN_DTROLES_RCODE, i).ToString()));
                        oRS.DoQuery(builder.ToString());
                        builder.Length = 0;
                    }
                    else if (this.dDTRoles.GetValue(DATACOLUMN_DTROLES_SEL, i).ToString() == "N" && this.dDTRoles.GetValue(DATACOLUMN_DTROLES_ORGSEL, i).ToString() == "Y")
                    {
                        ordCode = this.dDTRoles.GetValue(DATACOLUMN_DTROLES_CODE, i).ToString();

                        if (ordCode != "")
                        {
                            builder.Append(" DELETE FROM \"@");
                            builder.Append(UDTComplianceHelper.GetUDTPrefix("_PORTALUSERROLEMTX"));
                            builder.Append("\" WHERE \"Code\"='" + ordCode.ReplaceSingleQuotesForQuery() + "'  ");

                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;
                        }
                    }
                }
            }
            finally
            {
                if (null != oRS) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRS);
            }
        }

        /// <summary>
        /// Swaps the selected parameter row with its neighbour in every data column, reloads the
        /// matrix, keeps the moved row selected and puts the form in update mode. Up needs a
        /// selected row below row 1, and Down needs one above the last row. With three rows and row
        /// 2 selected, Up swaps table rows 1 and 0 and selects row 1, while Down swaps 1 and 2 and
        /// selects row 3.
        /// </summary>
        private void UpDownParameterOrder(string actionUpDown)
        {
            log.Debug("UpDownParameterOrder");

            int iSelRow = 0;
            bool bMove = false;
            int iRowOffset = 0;
            int iOtherOffset = 0;

            string[] columns = new string[]
            {
                DATACOLUMN_DTPARAMS_BLANK,
                DATACOLUMN_DTPARAMS_PARAMETER,
                DATACOLUMN_DTPARAMS_PARTYPE,
                DATACOLUMN_DTPARAMS_PARVALUE,
                DATACOLUMN_DTPARAMS_PARVARORG,
                DATACOLUMN_DTPARAMS_PARUSERID,
                DATACOLUMN_DTPARAMS_PARORGT,
                DATACOLUMN_DTPARAMS_PUSERVAL,
                DATACOLUMN_DTPARAMS_PPROVAL,
                DATACOLUMN_DTPARAMS_PUSERID,
                DATACOLUMN_DTPARAMS_PPRONAME
            };

            try
            {
                this.mParMtx.FlushToDataSource();

                // Gives the 1-based number of the first selected row. A non-positive result means
                // no row is selected, and neither move applies.
                iSelRow = this.mParMtx.GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);

                if (actionUpDown == "Up" && iSelRow > 1 && this.mParMtx.VisualRowCount > 1 && iSelRow <= this.mParMtx.VisualRowCount)
                {
                    bMove = true;
                    iRowOffset = 1;
                    iOtherOffset = 2;
                }
                else if (actionUpDown == "Down" && iSelRow > 0 && iSelRow < this.mParMtx.VisualRowCount)
                {
                    bMove = true;
                    iRowOffset = 1;
                    iOtherOffset = 0;
                }

                if (bMove)
                {
                    this.SboForm.Freeze(true);

                    // Swap the selected row with its neighbour
                    foreach (string column in columns)
                    {
                        // With iRowOffset 1, the first index is the selected row in 0-based terms;
                        // iOtherOffset 2 points at the row above it and 0 at the row below.
                        string sTemp = this.dDTParams.GetValue(column, iSelRow - iRowOffset).ToString();
                        this.dDTParams.SetValue(column, iSelRow - iRowOffset, this.dDTParams.GetValue(column, iSelRow - iOtherOffset).ToString());
                        this.dDTParams.SetValue(column, iSelRow - iOtherOffset, sTemp);
                    }

                    this.mParMtx.LoadFromDataSource();

                    if (actionUpDown == "Up")
                    {
                        this.mParMtx.SelectRow(iSelRow - iRowOffset, true, false);
                    }
                    else
                    {
                        this.mParMtx.SelectRow(iSelRow + iRowOffset, true, false);
                    }

                    // Update mode lets OK save the new order, which AddUpdateParameters turns into
                    // sort numbers.
                    this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to change the Parameter order - up/down.", ex);
            }
            finally
            {
                // Unfreezes even when nothing moved.
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Finds the first menu in the application's menu XML whose String equals the selected
        /// query's display name and activates it. When none matches, nothing happens.
        /// </summary>
        private void OpenQueryForm()
        {
            log.Debug("OpenQuerForm");

            try
            {
                string queryName = this.cQueryCmb.Selected.Description.ToString();
                string mxmItems = SBO_Application.Menus.GetAsXML();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(mxmItems);

                XmlNode menuNode = xmlDoc.SelectSingleNode("//Menu[@String='" + queryName + "']");
                if (menuNode != null)
                {
                    string menuUID = menuNode.Attributes.GetNamedItem("UniqueID").InnerText;

                    SBO_Application.ActivateMenuItem(menuUID);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error opening SBO Query form", ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Closing without OK as the last press undoes user parameters in add or update mode; OK
        /// mode does nothing.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");

            if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                if (this.sButtonPressed != BUTTON_1)
                {
                    this.RemoveUserParams("CloseCancelADD");
                }
            }
            else if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                if (this.sButtonPressed != BUTTON_1)
                {
                    this.RemoveUserParams("CloseCancelUPDATE");
                }
            }


        }

        /// <summary>Extract the [%name] parameters from a query string</summary>
        protected List<PORTALQUERYPARAM> ParseParameters(string rawQuery, List<PORTALQUERYPARAM> selectedParams)
        {
            // Returns one entry per distinct [%name] token in the text, in order of first
            // appearance, each typed X. For example, "a=[%CardCode] AND b=[%CardCode] AND
            // c=[%Date]" gives CardCode and Date. A bare "[%]" yields an empty name, which is
            // added again on each repeat.
            List<PORTALQUERYPARAM> parameters = new List<PORTALQUERYPARAM>();

            // \w* allows letters, digits and underscore, so "[%Card Code]" is not matched.
            string pattern = @"\[%[\w]*\]";
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
            Regex regex = new Regex(pattern, options);

            MatchCollection matches = regex.Matches(rawQuery);

            foreach (Match match in matches)
            {
                string matchValue = match.Value;

                if (string.IsNullOrEmpty(matchValue))
                {
                    break;
                }

                string paramName = matchValue.Replace("[%", "").Replace("]", "");

                PORTALQUERYPARAM existing = parameters.FirstOrDefault(x => x.U_ParamName == paramName);

                if (existing == null)
                {
                    parameters.Add(new PORTALQUERYPARAM()
                    {
                        Code = string.Empty,
                        Name = string.Empty,
                        U_ParamName = paramName,
                        U_ParamType = "X",
                        U_XPathParamID = string.Empty
                    });
                }
                else
                {
                    PORTALQUERYPARAM duplicate = parameters.FirstOrDefault(x => x.U_ParamName == paramName);

                    if (duplicate == null || duplicate.U_ParamName == string.Empty)
                    {
                        parameters.Add(existing);
                    }
                }
            }

            return parameters;
        }

        /// <summary>Update the parameter in the matrix</summary> 
        /// <param name="pParValName"></param>
        /// <param name="pParVal"></param>
        public void UpdateParamMtx(string pParValName, string pParVal, int pRow, string sPUserID, string sParamType)
        {
            // Writes a chosen value into parameter row pRow (1-based): display name, profile id
            // and user parameter code. It also remembers them under the matching type, so a later
            // type switch can restore them. The user code joins sListToDel unless already present.
            // OK mode becomes update mode while add mode stays, and the form is unfrozen at the
            // end.
            log.Debug("UpdateParamMtx");

            bool bRow = false;

            try
            {
                this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVALUE, pRow - 1, pParValName);
                this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARVARORG, pRow - 1, pParVal);
                this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARUSERID, pRow - 1, sPUserID);

                // Blank entries in the list are skipped here, so an empty sPUserID is appended on
                // every call; DeleteUserParams ignores blanks.
                foreach (string value in sListToDel)
                {
                    if (value.Trim() != "")
                    {
                        if (value.Trim() == sPUserID)
                        {
                            bRow = true;
                            break;
                        }
                    }
                }

                if (!bRow)
                {
                    sListToDel.Add(sPUserID);
                }

                if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // In add mode the row is marked as having no original type.
                    this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PARORGT, pRow - 1, "");
                }

                if (sParamType == "X")
                {
                    this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PPROVAL, pRow - 1, pParVal);
                    this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PPRONAME, pRow - 1, pParValName);
                }
                else
                {
                    this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PUSERVAL, pRow - 1, pParValName);
                    this.dDTParams.SetValue(DATACOLUMN_DTPARAMS_PUSERID, pRow - 1, sPUserID);
                }

                this.mParMtx.LoadFromDataSource();

                if (this.SboForm.Mode != BoFormMode.fm_ADD_MODE && this.SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
            catch (Exception ex)
            {
                this.HandleException("Unable to update the Parameter Matrix.", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Deletes the user parameters, and their list rows, from an abandoned edit inside its own
        /// company transaction. After an add, every row's PUserID is deleted. After an update, only
        /// rows whose type was X when loaded are cleaned, using ParUserID, since any user parameter
        /// on such a row was attached during this session. It commits on success; an error rolls
        /// back and is shown.
        /// </summary>
        private void RemoveUserParams(string sAType = "")
        {
            log.Debug("Removing User parameters");

            Recordset oRS = null;

            try
            {

                StringBuilder builder = new StringBuilder();


                //Existing company transaction
                this.SBO_Company.StartTransaction();

                oRS = ((Recordset)(this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset)));

                if (sAType == "CloseCancelADD")
                {


                    for (int i = 0; i < this.dDTParams.Rows.Count; i++)
                    {

                        builder.Append("DELETE FROM \"@ZEDS_USERPARAMS\" WHERE \"Code\" = '" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PUSERID, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "'");
                        oRS.DoQuery(builder.ToString());
                        builder.Length = 0;

                        builder.Append("DELETE FROM \"@ZEDS_USERPARAMLISTS\" ");
                        builder.Append("WHERE \"U_ParamCode\" = '" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PUSERID, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "'");
                        oRS.DoQuery(builder.ToString());
                        builder.Length = 0;
                    }

                }
                else if (sAType == "CloseCancelUPDATE")
                {

                    for (int i = 0; i < this.dDTParams.Rows.Count; i++)
                    {

                        if (this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARORGT, i).ToString().Trim() == "X")
                        {
                            builder.Append("DELETE FROM \"@ZEDS_USERPARAMS\" WHERE \"Code\" = '" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "'");
                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;

                            builder.Append("DELETE FROM \"@ZEDS_USERPARAMLISTS\" ");
                            builder.Append("WHERE \"U_ParamCode\" = '" + this.dDTParams.GetValue(DATACOLUMN_DTPARAMS_PARUSERID, i).ToString().Trim().ReplaceSingleQuotesForQuery() + "'");
                            oRS.DoQuery(builder.ToString());
                            builder.Length = 0;
                        }
                    }
                }

                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                }

            }
            catch (Exception ex)
            {
                if (this.SBO_Company.InTransaction)
                {
                    this.SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                this.HandleException("RemoveUserParams", ex);
            }
        }

        #endregion
    }
}
