/*
 * Edits one user parameter through an SAP Business One form: the parameter row lives in
 * @ZEDS_USERPARAMS and its list entries or query choice live in @ZEDS_USERPARAMLISTS.
 * InitializeObject creates and registers the form and LoadScreen caches its data tables and items.
 * The caller then runs PopulateControls, which chooses between adding and updating, fills the
 * combos and, for an update, reads the stored parameter back into the form's data tables. Picking
 * a data type in DTypeCmb changes which value controls are visible, and the list matrix is edited
 * through add, delete, up, down and default-checkbox handlers that all work on the DTMtx table.
 * Pressing button 1 in update mode validates, writes everything inside one company transaction,
 * tells the calling menu-entry form to refresh its row and closes the form; the close event clears
 * the modal marker and releases the cached COM objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using melreTro;
using SAPbouiCOM;
using SAPbobsCOM;
using IApplication = SAPbouiCOM.IApplication;
using ICompany = SAPbobsCOM.ICompany;
using Item = SAPbouiCOM.Item;
using welnoTra;
using melriNex.Helpers;
using System.Globalization;
using System.Xml;
using BoDataServerTypes = SAPbobsCOM.BoDataServerTypes;
using BoObjectTypes = SAPbobsCOM.BoObjectTypes;
using BoWfTransOpt = SAPbobsCOM.BoWfTransOpt;
using SBObob = SAPbobsCOM.SBObob;

namespace melriNex.Forms
{
    /// <summary>
    /// Form controller built on v33ParentSboForm. SboForm, SBO_Application, SBO_Company and
    /// FormXMLFile are not declared here and come from that base: they give the open form, the UI
    /// application used for messages and menus, and the company connection used for recordsets and
    /// transactions.
    /// </summary>
    public class ZEDS_MEPUser : v33ParentSboForm
    {
        #region Declarations

        /// <summary>
        /// One logger for the class, named from the declaring type through reflection. Most methods
        /// write a Debug entry when they start, and HandleException sends errors through it.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // ReSharper disable InconsistentNaming
        public const string FORM_ID = "ZEDS_MEPUser";
        
        #region DataSource

        #region DataTables
            /// <summary>
            /// IDs of the form's data tables and their columns. SboForm.DataSources.DataTables.Item
            /// looks them up by these exact strings, so a renamed table or column must be changed
            /// here too. Every table except DTMtx is used as a single row, row 0.
            /// </summary>
            const string DATATABLE_DTDATE = "DTDATE";
            /// <summary>
            /// Default date for the DateTime type. SaveMEPUser turns it into yyyyMMdd text, and
            /// LoadPUValues parses that text back into this column.
            /// </summary>
            const string DATACOLUMN_DTDATE_DEFDATE = "DefDate";
            /// <summary>
            /// Header table with one row holding the parameter name, the caller's type (set to
            /// "User"), the label, the chosen data type, the caller's matrix row and the
            /// save-values flag.
            /// </summary>
            const string DATATABLE_DTHDR = "DTHDR";
            const string DATACOLUMN_DTHDR_NAME = "Name";
            const string DATACOLUMN_DTHDR_TYPE = "Type";
            const string DATACOLUMN_DTHDR_LABEL = "Label";
            const string DATACOLUMN_DTHDR_DTYPE = "DType";
            /// <summary>
            /// Row of the caller's parameter matrix, stored at population time and handed back to
            /// Father.UpdateParamMtx after a successful save so the matching line is refreshed.
            /// </summary>
            const string DATACOLUMN_DTHDR_ROW = "Row";
            /// <summary>
            /// Save-values flag. It starts as "Y" for a new parameter, and also when the stored
            /// U_SaveValues is blank; otherwise it holds the stored text.
            /// </summary>
            const string DATACOLUMN_DTHDR_SAVEVAL = "SaveVal";
            const string DATATABLE_DTLIST = "DTLIST";
            const string DATACOLUMN_DTLIST_DEFVALUE = "DefValue";
            /// <summary>
            /// One row per list entry shown in ListMtx. Choice and Text are saved as U_Text and
            /// U_Value, PLID holds the Code of an already stored list row (empty for entries not
            /// yet saved), and DValLst is "Y" on the entry chosen as default.
            /// </summary>
            const string DATATABLE_DTMTX = "DTMtx";
            const string DATACOLUMN_DTMTX_CHOICE = "Choice";
            const string DATACOLUMN_DTMTX_TEXT = "Text";
            const string DATACOLUMN_DTMTX_PLID = "PLID";
            const string DATACOLUMN_DTMTX_NUM = "Num";
            const string DATACOLUMN_DTMTX_DVALLST = "DValLst";
            /// <summary>
            /// Integer and Decimal defaults live in separate columns. VisibilityControls and
            /// LoadPUValues rebind DValueTxt to the column that matches the selected type, so one
            /// edit box serves both.
            /// </summary>
            const string DATATABLE_DTNUM = "DTNUM";
            const string DATACOLUMN_DTNUM_TYPE = "Type";
            const string DATACOLUMN_DTNUM_DEFVALINT = "DefValInt";
            const string DATACOLUMN_DTNUM_DEFVALDEC = "DefValDec";
            /// <summary>
            /// Query holds the internal key of the chosen query and Cat its category; both are
            /// saved only for the Query data type.
            /// </summary>
            const string DATATABLE_DTQUEY = "DTQUERY";
            const string DATACOLUMN_DTQUEY_QUERY = "Query";
            const string DATACOLUMN_DTQUEY_CAT = "Cat";
            /// <summary>
            /// Default text and validation expression for the Text type, saved to U_DefaultValue
            /// and U_ValidationRegEx.
            /// </summary>
            const string DATATABLE_DTTEXT = "DTTEXT";
            const string DATACOLUMN_DTTEXT_VALLOGIC = "ValLogic";
            const string DATACOLUMN_DTTEXT_DEFVAL = "DefVal";
        #endregion

        #endregion

        #region StaticTexts

        //Name Lbl
        const string STATICTEXT_NAMELBL = "NameLbl";

        //Type Lbl
        const string STATICTEXT_TYPELBL = "TypeLbl";

        //Label Lbl
        const string STATICTEXT_LABELLBL = "LabelLbl";
        #endregion

        #region EditTexts

        //Name
        const string EDITTEXT_NAMETXT = "NameTxt";

        //Type
        const string EDITTEXT_TYPETXT = "TypeTxt";

        #endregion

        #region Buttons

        // DataType
        const string BUTTON_1 = "1";

        //////////////////////////

        // RightPanel
        const string BUTTON_2 = "2";

        #endregion

        #region RightPanel

        #region StaticTexts
        //DType lbl
        const string STATICTEXT_DTYPELBL = "DTypeLbl";
        #endregion

        #region ComboBoxs
        //DTypeData
        const string COMBOBOX_DTYPECMB = "DTypeCmb";

        #endregion

        #region CheckBox

        const string CHECKBOX_SAVEVAL = "SaveVChk";

        #endregion

        #region EditTexts

        //Label data
        const string EDITTEXT_LABELTXT = "LabelTxt";

        //DValue lbl
        const string STATICTEXT_DVALUELBL = "DValueLbl";

        //DValue data
        const string EDITTEXT_DVALUETXT = "DValueTxt";

        //DValueT lbl
        const string STATICTEXT_DVALUETLBL = "DValueTLbl";

        //DValueT data
        const string EDITTEXT_DVALUETTXT = "DValueTTxt";

        //Vlogic lbl
        const string STATICTEXT_VLOGICLBL = "VlogicLbl";

        //Vlogic data
        const string EDITTEXT_VLOGICTXT = "VlogicTxt";

        //DDate lbl
        const string STATICTEXT_DDATELBL = "DDateLbl";

        //DDate data
        const string EDITTEXT_DDATETXT = "DDateTxt";

        #endregion

        #region Matrix
        //List 
        const string MATRIX_LISTMTX = "ListMtx";

        /// <summary>
        /// Matrix column UIDs. PopulateControls sets Blank to width 15 and Plid to width 0, so the
        /// stored Code travels with each row but is not shown.
        /// </summary>
        const string MATRIXCOLUMN_LISTMTX_V_0 = "Blank";
        const string MATRIXCOLUMN_LISTMTX_V_1 = "Choice";
        const string MATRIXCOLUMN_LISTMTX_V_2 = "Value";
        const string MATRIXCOLUMN_LISTMTX_V_3 = "Plid";
        /// <summary>
        /// Same string as DATACOLUMN_DTMTX_DVALLST. The click router compares ColUID with that
        /// data-column constant, so the two must stay equal for the default-checkbox handler to
        /// fire.
        /// </summary>
        const string MATRIXCOLUMN_LISTMTX_DVALLST = "DValLst";

        #endregion

        #region buttons
        /// <summary>
        /// List editing buttons, visible only for the List type. PopulateControls loads their
        /// images from the Resources folder next to the assembly.
        /// </summary>
        const string BUTTON_ADDTEXT = "AddText";

        const string BUTTON_DELTEXT = "DelText";

        const string BUTTON_UPTEXT = "UpText";

        const string BUTTON_DWNTEXT = "DwnText";
        #endregion

        #region StaticTexts

        /// <summary>
        /// Labels for the category and query combos, visible only together with those combos for
        /// the Query type.
        /// </summary>
        const string STATICTEXT_CATLBL = "CatLbl";

        const string STATICTEXT_QUERYLBL = "QueryLbl";
 
        #endregion

        #region comboboxes

        /// <summary>
        /// Category combo. Its selection drives the contents of QueryCmb through LoadComboQuery.
        /// </summary>
        const string COMBOBOX_CATCMB = "CatCmb";

        const string COMBOBOX_QUERYCMB = "QueryCmb";
  
        #endregion

        #region LinkedButtons
        /// <summary>
        /// Linked button that opens the query selected in QueryCmb by locating its SAP menu entry.
        /// </summary>
        const string LINKEDBUTTON_QUERYLNK = "QueryLnk";
        #endregion

        #endregion


        // ReSharper restore InconsistentNaming

        
        #region Controls

        
        #region DataSource

        #region DataTables
        private DataTable dDTDATE;
        /// <summary>
        /// Cached COM references, resolved once in LoadScreen. Release frees each one and sets it
        /// to null, so no handler may use them after the form closes.
        /// </summary>
        private DataTable dDTHDR;
        private DataTable dDTLIST;
        private DataTable dDTMTX;
        private DataTable dDTNUM;
        private DataTable dDTQUERY;
        private DataTable dDTTEXT;
        #endregion

        #endregion

        #region StaticTexts

        //Name Lbl
        private Item itmNameLbl;
        private StaticText sNameLbl;

        //Type Lbl
        private Item itmTypeLbl;
        private StaticText sTypeLbl;

        //Label Lbl
        private Item itmLabelLbl;
        private StaticText sLabelLbl;

        #endregion

        #region EditTexts

        //Name
        private Item itmNameTxt;
        private EditText eNameTxt;

        //Type
        private Item itmTypeTxt;
        private EditText eTypeTxt;
        #endregion

        #region Buttons

        // DataType
        private Item itm1;
        private Button b1;

        // RightPanel
        private Item itm2;
        private Button b2;
        #endregion

        #region RightPanel

        #region StaticTexts

        //DType lbl
        private Item itmDTypeLbl;
        private StaticText sDTypeLbl;
        #endregion

        #region ComboBoxs
        //DTypeData
        private Item itmDTypeCmb;
        private ComboBox cDTypeCmb;
        #endregion

        #region CheckBox

        private Item itmSaveVChk;
        private CheckBox cbSaveVChk;
        #endregion

        #region EditTexts

        //Label data
        private Item itmLabelTxt;
        private EditText eLabelTxt;

        //DValue lbl
        private Item itmDValueLbl;
        private StaticText sDValueLbl;

        //DValue data
        private Item itmDValueTxt;
        private EditText eDValueTxt;

        //DValueT lbl
        private Item itmDValueTLbl;
        private StaticText sDValueTLbl;

        //DValueT data
        private Item itmDValueTTxt;
        private EditText eDValueTTxt;

        //Vlogic lbl
        private Item itmVlogicLbl;
        private StaticText sVlogicLbl;

        //Vlogic data
        private Item itmVlogicTxt;
        private EditText eVlogicTxt;

        //DDate lbl
        private Item itmDDateLbl;
        private StaticText sDDateLbl;

        //DDate data
        private Item itmDDateTxt;
        private EditText eDDateTxt;

        #endregion

        #region Matrix

        //List 
        private Item itmListtMtx;
        /// <summary>
        /// Matrix control for the list entries. Its rows mirror DTMtx through LoadFromDataSource
        /// and FlushToDataSource, and every list handler flushes before it reads DTMtx.
        /// </summary>
        private SAPbouiCOM.Matrix mListtMtx;

        #endregion

        #region buttons

        private Item itmAddText;
        private Button bAddText;

        private Item itmDelText;
        private Button bDelText;

        private Item itmUpText;
        private Button bUpText;

        private Item itmDwnText;
        private Button bDwnText;

        #endregion

        #region StaticTexts

        private Item itmCatLbl;
        private StaticText sCatLbl;

        private Item itmQueryLbl;
        private StaticText sQueryLbl;

        #endregion

        #region comboboxes

        private Item itmCatCmb;
        private ComboBox cCatCmb;

        private Item itmQueryCmb;
        private ComboBox cQueryCmb;

        #endregion

        #region LinkedButtons
        private Item itmQueryLnk;
        private LinkedButton lQueryLnk;
        #endregion

        #endregion

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Menu-entry form that opened this one. It is set in PopulateControls and told about the
        /// saved parameter through UpdateParamMtx; it is null until PopulateControls runs.
        /// </summary>
        private welnoTra_MenuEntry Father;
        /// <summary>
        /// True from construction until PopulateControls ends, where the finally block clears it.
        /// While it is true, the combo routes skip their freeze, LoadCmbCategory also fills the
        /// query combo, and LoadComboQuery copies the first query key into DTQUERY.
        /// </summary>
        private bool bIsLoading = true;
        /// <summary>
        /// "Add" or "Update", fixed in PopulateControls. It chooses INSERT or UPDATE in
        /// SaveMEPUser, insert mode in GetSubQuerySQL, and the empty-matrix handling in
        /// LoadMatrixAddOrEmpty.
        /// </summary>
        private string sActionType = string.Empty;
        /// <summary>
        /// Code of the parameter row being edited. It is empty for an Add until the transaction
        /// commits, when SaveMEPUser stores the newly generated code here.
        /// </summary>
        private string sUserParameterCode = string.Empty;
        /// <summary>
        /// U_DataType as stored before editing, read in LoadPUValues. SaveMEPUser compares it with
        /// the new type to decide which list rows to delete, update or insert; it stays empty for
        /// an Add.
        /// </summary>
        private string sOriginalType = string.Empty;
        /// <summary>
        /// Portal query ID received from the caller, written to U_PortalQueryID on every insert and
        /// update.
        /// </summary>
        private string sPortalQueryID = string.Empty;
        private string sNumberType = string.Empty;
        /// <summary>
        /// PLID codes of list entries removed with the delete button. When a List parameter is
        /// updated, GetSubQuerySQL deletes them in one IN clause. Entries that had never been saved
        /// add empty strings, which are skipped there.
        /// </summary>
        private List<string> sParamListToDel = new List<string>();

        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Does no setup. InitializeObject and then PopulateControls must be called, in that order,
        /// before the form is used, because PopulateControls relies on the controls that LoadScreen
        /// caches.
        /// </summary>
        public ZEDS_MEPUser()
        {
          
        }
       
        
        #endregion
        
        #region Methods
        
        /// <summary>
        /// Creates the form, registers it with the add-on and caches its controls. The registration
        /// key is the form UniqueID, a semicolon and the namespace with ".Forms" cut out, so the
        /// class must stay in a namespace that contains ".Forms".
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_MEPUser Form.");
            // Assigned before the inherited three-argument InitializeObject runs, after which
            // SboForm is read for its UniqueID and by LoadScreen.
            FormXMLFile = FORM_ID;
            InitializeObject(ParentAddOn, enSboFormTypes.sft_Generic, FormUID);
            string sNameSpace = GetType().Namespace;
            // The 6 is the length of ".Forms". "melriNex.Forms" becomes "melriNex". If ".Forms"
            // were absent, IndexOf would give -1 and Remove would throw.
            sNameSpace = sNameSpace.Remove(sNameSpace.IndexOf(".Forms"), 6);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + sNameSpace, this);
            // Runs last, because it looks up items on the SboForm that was just created.
            LoadScreen();
        }
        
        /// <summary>
        /// Load all controls on the form
        /// </summary>
        private void LoadScreen()
        {
            // Each lookup throws if the ID is not on the form. Nothing here catches that, so the
            // exception reaches the caller of InitializeObject.
            log.Debug("Loading ZEDS_MEPUser screen items.");
            #region DataSource

            #region DataTables
                dDTDATE = SboForm.DataSources.DataTables.Item(DATATABLE_DTDATE);
                dDTHDR = SboForm.DataSources.DataTables.Item(DATATABLE_DTHDR);
                dDTLIST = SboForm.DataSources.DataTables.Item(DATATABLE_DTLIST);
                dDTMTX = SboForm.DataSources.DataTables.Item(DATATABLE_DTMTX); 
                dDTNUM = SboForm.DataSources.DataTables.Item(DATATABLE_DTNUM);
                dDTQUERY = SboForm.DataSources.DataTables.Item(DATATABLE_DTQUEY);
                dDTTEXT = SboForm.DataSources.DataTables.Item(DATATABLE_DTTEXT);
            #endregion
            #endregion

            #region StaticTexts

            //Name Lbl
            itmNameLbl = SboForm.Items.Item(STATICTEXT_NAMELBL);
            // Both the Item and its Specific are cached: Item carries layout state such as Visible
            // and Click, and Specific is the typed control used for values, images and selections.
            sNameLbl = ((StaticText)(itmNameLbl.Specific));

            //Type Lbl
            itmTypeLbl = SboForm.Items.Item(STATICTEXT_TYPELBL);
            sTypeLbl = ((StaticText)(itmTypeLbl.Specific));

            //Label Lbl
            itmLabelLbl = SboForm.Items.Item(STATICTEXT_LABELLBL);
            sLabelLbl = ((StaticText)(itmLabelLbl.Specific));

            #endregion

            #region EditTexts

            //Name
            itmNameTxt = SboForm.Items.Item(EDITTEXT_NAMETXT);
            eNameTxt = ((EditText)(itmNameTxt.Specific));

            //Type
            itmTypeTxt = SboForm.Items.Item(EDITTEXT_TYPETXT);
            eTypeTxt = ((EditText)(itmTypeTxt.Specific));

            #endregion

            #region Buttons

            // DataType
            itm1 = SboForm.Items.Item(BUTTON_1);
            b1 = ((Button)(itm1.Specific));

            // RightPanel
            itm2 = SboForm.Items.Item(BUTTON_2);
            b2 = ((Button)(itm2.Specific));

            #endregion

            #region RightPanel

            #region StaticTexts

            //DType lbl
            itmDTypeLbl = SboForm.Items.Item(STATICTEXT_DTYPELBL);
            sDTypeLbl = ((StaticText)(itmDTypeLbl.Specific));
            #endregion

            #region ComboBoxs
            //DTypeData
            itmDTypeCmb = SboForm.Items.Item(COMBOBOX_DTYPECMB);
            cDTypeCmb = ((ComboBox)(itmDTypeCmb.Specific));
            #endregion

            #region EditTexts

            //Label data
            itmLabelTxt = SboForm.Items.Item(EDITTEXT_LABELTXT);
            eLabelTxt = ((EditText)(itmLabelTxt.Specific));

            //CheckBox SaveValues
            itmSaveVChk = SboForm.Items.Item(CHECKBOX_SAVEVAL);
            cbSaveVChk = (CheckBox)itmSaveVChk.Specific;

            //DValue lbl
            itmDValueLbl = SboForm.Items.Item(STATICTEXT_DVALUELBL);
            sDValueLbl = ((StaticText)(itmDValueLbl.Specific));

            //DValue data
            itmDValueTxt = SboForm.Items.Item(EDITTEXT_DVALUETXT);
            eDValueTxt = ((EditText)(itmDValueTxt.Specific));

            //DValueT lbl
            itmDValueTLbl = SboForm.Items.Item(STATICTEXT_DVALUETLBL);
            sDValueTLbl = ((StaticText)(itmDValueTLbl.Specific));

            //DValueT data
            itmDValueTTxt = SboForm.Items.Item(EDITTEXT_DVALUETTXT);
            eDValueTTxt = ((EditText)(itmDValueTTxt.Specific));

            //Vlogic lbl
            itmVlogicLbl = SboForm.Items.Item(STATICTEXT_VLOGICLBL);
            sVlogicLbl = ((StaticText)(itmVlogicLbl.Specific));

            //Vlogic data
            itmVlogicTxt = SboForm.Items.Item(EDITTEXT_VLOGICTXT);
            eVlogicTxt = ((EditText)(itmVlogicTxt.Specific));

            //DDate lbl
            itmDDateLbl = SboForm.Items.Item(STATICTEXT_DDATELBL);
            sDDateLbl = ((StaticText)(itmDDateLbl.Specific));

            //DDate data
            itmDDateTxt = SboForm.Items.Item(EDITTEXT_DDATETXT);
            eDDateTxt = ((EditText)(itmDDateTxt.Specific));

            #endregion

            #region Matrix

            //List 
            itmListtMtx = SboForm.Items.Item(MATRIX_LISTMTX);
            mListtMtx = ((SAPbouiCOM.Matrix)(itmListtMtx.Specific));

            #endregion

            #region buttons

            itmAddText = SboForm.Items.Item(BUTTON_ADDTEXT);
            bAddText = ((Button)(itmAddText.Specific));

            itmDelText = SboForm.Items.Item(BUTTON_DELTEXT);
            bDelText = ((Button)(itmDelText.Specific));

            itmUpText = SboForm.Items.Item(BUTTON_UPTEXT);
            bUpText = ((Button)(itmUpText.Specific));

            itmDwnText = SboForm.Items.Item(BUTTON_DWNTEXT);
            bDwnText = ((Button)(itmDwnText.Specific));

            #endregion

            #region StaticTexts

            //Category Lbl
            itmCatLbl = SboForm.Items.Item(STATICTEXT_CATLBL);
            sCatLbl = ((StaticText)(itmCatLbl.Specific));

            //Query Lbl
            itmQueryLbl = SboForm.Items.Item(STATICTEXT_QUERYLBL);
            sQueryLbl = ((StaticText)(itmQueryLbl.Specific));

            #endregion

            #region comboboxes

            //Category data
            itmCatCmb = SboForm.Items.Item(COMBOBOX_CATCMB);
            cCatCmb = ((ComboBox)(itmCatCmb.Specific));

            //Query data
            itmQueryCmb = SboForm.Items.Item(COMBOBOX_QUERYCMB);
            cQueryCmb = ((ComboBox)(itmQueryCmb.Specific));

            #endregion

            #region LinkedButtons
            itmQueryLnk = SboForm.Items.Item(LINKEDBUTTON_QUERYLNK);
            lQueryLnk = ((LinkedButton)(itmQueryLnk.Specific));
            #endregion

            #endregion
           
        }
        /// <summary>
        /// Release all items on screen Com Object
        /// </summary>
        private void Release()
        {
            // Each field it covers is passed to Marshal.ReleaseComObject and then set to null. The
            // null checks let a field that was never assigned, or one already released, be skipped
            // without error. The form-close route calls this after OnFormClose.
            log.Debug("Release ZEDS_MEPUser screen items.");
            #region DataSource

            #region DataTables
            if (dDTDATE != null)
            {
                Marshal.ReleaseComObject(dDTDATE);
                dDTDATE = null;
            }

            if (dDTHDR != null)
            {
                Marshal.ReleaseComObject(dDTHDR);
                dDTHDR = null;
            }

            if (dDTLIST != null)
            {
                Marshal.ReleaseComObject(dDTLIST);
                dDTLIST = null;
            }

            if (dDTMTX != null)
            {
                Marshal.ReleaseComObject(dDTMTX);
                dDTMTX = null;
            }

            if (dDTNUM != null)
            {
                Marshal.ReleaseComObject(dDTNUM);
                dDTNUM = null;
            }

            if (dDTQUERY != null)
            {
                Marshal.ReleaseComObject(dDTQUERY);
                dDTQUERY = null;
            }

            if (dDTTEXT != null)
            {
                Marshal.ReleaseComObject(dDTTEXT);
                dDTTEXT = null;
            }
            #endregion

            #endregion

            #region StaticTexts

            //Name Lbl
            if (itmNameLbl != null)
            {
                Marshal.ReleaseComObject(itmNameLbl);
                itmNameLbl = null;
            }

            if (sNameLbl != null)
            {
                Marshal.ReleaseComObject(sNameLbl);
                sNameLbl = null;
            }

            //Type Lbl
            if (itmTypeLbl != null)
            {
                Marshal.ReleaseComObject(itmTypeLbl);
                itmTypeLbl = null;
            }

            if (sTypeLbl != null)
            {
                Marshal.ReleaseComObject(sTypeLbl);
                sTypeLbl = null;
            }

            //Label Lbl
            if (itmLabelLbl != null)
            {
                Marshal.ReleaseComObject(itmLabelLbl);
                itmLabelLbl = null;
            }

            if (sLabelLbl != null)
            {
                Marshal.ReleaseComObject(sLabelLbl);
                sLabelLbl = null;
            }

            #endregion

            #region EditTexts

            //Name
            if (itmNameTxt != null)
            {
                Marshal.ReleaseComObject(itmNameTxt);
                itmNameTxt = null;
            }

            if (eNameTxt != null)
            {
                Marshal.ReleaseComObject(eNameTxt);
                eNameTxt = null;
            }

            //Type
            if (itmTypeTxt != null)
            {
                Marshal.ReleaseComObject(itmTypeTxt);
                itmTypeTxt = null;
            }

            if (eTypeTxt != null)
            {
                Marshal.ReleaseComObject(eTypeTxt);
                eTypeTxt = null;
            }

            #endregion

            #region Buttons

            // DataType
            if (itm1 != null)
            {
                Marshal.ReleaseComObject(itm1);
                itm1 = null;
            }

            if (b1 != null)
            {
                Marshal.ReleaseComObject(b1);
                b1 = null;
            }

            // RightPanel
            if (itm2 != null)
            {
                Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }

            if (b2 != null)
            {
                Marshal.ReleaseComObject(b2);
                b2 = null;
            }

            #endregion

            #region RightPanel

            #region StaticTexts

            //DType lbl
            if (itmDTypeLbl != null)
            {
                Marshal.ReleaseComObject(itmDTypeLbl);
                itmDTypeLbl = null;
            }

            if (sDTypeLbl != null)
            {
                Marshal.ReleaseComObject(sDTypeLbl);
                sDTypeLbl = null;
            }
            #endregion

            #region ComboBoxs
            //DTypeData
            if (itmDTypeCmb != null)
            {
                Marshal.ReleaseComObject(itmDTypeCmb);
                itmDTypeCmb = null;
            }

            if (cDTypeCmb != null)
            {
                Marshal.ReleaseComObject(cDTypeCmb);
                cDTypeCmb = null;
            }
            #endregion

            #region EditTexts

            //Label data
            if (itmLabelTxt != null)
            {
                Marshal.ReleaseComObject(itmLabelTxt);
                itmLabelTxt = null;
            }

            if (eLabelTxt != null)
            {
                Marshal.ReleaseComObject(eLabelTxt);
                eLabelTxt = null;
            }

            // RightPanel
            if (itm2 != null)
            {
                Marshal.ReleaseComObject(itm2);
                itm2 = null;
            }

            if (b2 != null)
            {
                Marshal.ReleaseComObject(b2);
                b2 = null;
            }

            //DValue lbl
            if (itmDValueLbl != null)
            {
                Marshal.ReleaseComObject(itmDValueLbl);
                itmDValueLbl = null;
            }

            if (sDValueLbl != null)
            {
                Marshal.ReleaseComObject(sDValueLbl);
                sDValueLbl = null;
            }

            //DValue data
            if (itmDValueTxt != null)
            {
                Marshal.ReleaseComObject(itmDValueTxt);
                itmDValueTxt = null;
            }

            if (eDValueTxt != null)
            {
                Marshal.ReleaseComObject(eDValueTxt);
                eDValueTxt = null;
            }

            //DValueT lbl
            if (itmDValueTLbl != null)
            {
                Marshal.ReleaseComObject(itmDValueTLbl);
                itmDValueTLbl = null;
            }

            if (sDValueTLbl != null)
            {
                Marshal.ReleaseComObject(sDValueTLbl);
                sDValueTLbl = null;
            }

            //DValueT data
            if (itmDValueTTxt != null)
            {
                Marshal.ReleaseComObject(itmDValueTTxt);
                itmDValueTTxt = null;
            }

            if (eDValueTTxt != null)
            {
                Marshal.ReleaseComObject(eDValueTTxt);
                eDValueTTxt = null;
            }

            //Vlogic lbl
            if (itmVlogicLbl != null)
            {
                Marshal.ReleaseComObject(itmVlogicLbl);
                itmVlogicLbl = null;
            }

            if (sVlogicLbl != null)
            {
                Marshal.ReleaseComObject(sVlogicLbl);
                sVlogicLbl = null;
            }

            //Vlogic data
            if (itmVlogicTxt != null)
            {
                Marshal.ReleaseComObject(itmVlogicTxt);
                itmVlogicTxt = null;
            }

            if (eVlogicTxt != null)
            {
                Marshal.ReleaseComObject(eVlogicTxt);
                eVlogicTxt = null;
            }

            //DDate lbl
            if (itmDDateLbl != null)
            {
                Marshal.ReleaseComObject(itmDDateLbl);
                itmDDateLbl = null;
            }

            if (sDDateLbl != null)
            {
                Marshal.ReleaseComObject(sDDateLbl);
                sDDateLbl = null;
            }

            //DDate data
            if (itmDDateTxt != null)
            {
                Marshal.ReleaseComObject(itmDDateTxt);
                itmDDateTxt = null;
            }

            if (eDDateTxt != null)
            {
                Marshal.ReleaseComObject(eDDateTxt);
                eDDateTxt = null;
            }

            #endregion

            #region Matrix

            //List 
            if (itmListtMtx != null)
            {
                Marshal.ReleaseComObject(itmListtMtx);
                itmListtMtx = null;
            }

            if (mListtMtx != null)
            {
                Marshal.ReleaseComObject(mListtMtx);
                mListtMtx = null;
            }

            #endregion

            #region buttons

            if (itmAddText != null)
            {
                Marshal.ReleaseComObject(itmAddText);
                itmAddText = null;
            }

            if (bAddText != null)
            {
                Marshal.ReleaseComObject(bAddText);
                bAddText = null;
            }

            if (itmDelText != null)
            {
                Marshal.ReleaseComObject(itmDelText);
                itmDelText = null;
            }

            if (bDelText != null)
            {
                Marshal.ReleaseComObject(bDelText);
                bDelText = null;
            }

            if (itmUpText != null)
            {
                Marshal.ReleaseComObject(itmUpText);
                itmUpText = null;
            }

            if (bUpText != null)
            {
                Marshal.ReleaseComObject(bUpText);
                bUpText = null;
            }

            if (itmDwnText != null)
            {
                Marshal.ReleaseComObject(itmDwnText);
                itmDwnText = null;
            }

            if (bDwnText != null)
            {
                Marshal.ReleaseComObject(bDwnText);
                bDwnText = null;
            }

            #endregion

            #region StaticTexts

            if (itmCatLbl != null)
            {
                Marshal.ReleaseComObject(itmCatLbl);
                itmCatLbl = null;
            }

            if (sCatLbl != null)
            {
                Marshal.ReleaseComObject(sCatLbl);
                sCatLbl = null;
            }

            if (itmQueryLbl != null)
            {
                Marshal.ReleaseComObject(itmQueryLbl);
                itmQueryLbl = null;
            }

            if (sQueryLbl != null)
            {
                Marshal.ReleaseComObject(sQueryLbl);
                sQueryLbl = null;
            }
            #endregion

            #region comboboxes

            if (itmCatCmb != null)
            {
                Marshal.ReleaseComObject(itmCatCmb);
                itmCatCmb = null;
            }

            if (cCatCmb != null)
            {
                Marshal.ReleaseComObject(cCatCmb);
                cCatCmb = null;
            }

            if (itmQueryCmb != null)
            {
                Marshal.ReleaseComObject(itmQueryCmb);
                itmQueryCmb = null;
            }

            if (cQueryCmb != null)
            {
                Marshal.ReleaseComObject(cQueryCmb);
                cQueryCmb = null;
            }

            #endregion

            #region LinkedButtons
            if (itmQueryLnk != null)
            {
                Marshal.ReleaseComObject(itmQueryLnk);
                itmQueryLnk = null;
            }

            if (lQueryLnk != null)
            {
                Marshal.ReleaseComObject(lQueryLnk);
                lQueryLnk = null;
            }
            #endregion

            #endregion
        }
       
        /// <summary>
        /// Handle Exception.
        /// </summary>
        /// <param name="Message"> Error message.</param>
        /// <param name="ex"> Exception.</param>
        private void HandleException(string Message, Exception ex)
        {
            // The caller's message is logged as an exception that wraps the original. The text
            // shown to the user is the message followed by the whole InnerException chain.
            // Example: "SaveMEPUser" with exception "A" whose inner exception is "B" gives
            // "SaveMEPUser: A; B; ". With a null ex, only the message is shown.
            log.Error(new Exception(Message, ex));
            StringBuilder sMsg = new StringBuilder();
            sMsg.Append(Message);
            if (ex != null)
                sMsg.Append(": ");
            while (ex != null)
            {
                sMsg.Append(ex.Message);
                sMsg.Append("; ");
                ex = ex.InnerException;
            }

            // The same text goes to the status bar and to a message box, and the message box waits
            // for the user before the handler returns.
            SBO_Application.StatusBar.SetText(sMsg.ToString(), SAPbouiCOM.BoMessageTime.bmt_Medium,
                SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sMsg.ToString());
        }

        /// <summary>
        /// Escape a value pasted into a SQL string literal.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            // Doubling each single quote keeps a value inside its '...' literal, so it's becomes
            // it''s. Null becomes an empty string, so the concatenations that follow never see
            // null.
            return sValue == null ? string.Empty : sValue.Replace("'", "''");
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                // Only item presses are handled before the event, and button 1 is the only item
                // routed.
                if (pVal.EventType != SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED) return;

                switch (pVal.ItemUID)
                {
                    case BUTTON_1:
                        // A false result cancels SAP's own handling of the press, so a failed
                        // validation or save leaves the form open in update mode. If an exception
                        // is caught, BubbleEvent keeps the value it came in with.
                        BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
            finally
            {

            }

        }
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-event router for the list buttons, the linked button, matrix clicks, combo
                // selections and the form close.
                switch (pVal.EventType)
                {
                    #region BUTTONS
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case  BUTTON_ADDTEXT:
                                BubbleEvent = BUTTON_ADDTEXT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DELTEXT:
                                BubbleEvent = BUTTON_DELTEXT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPTEXT:
                                BubbleEvent = BUTTON_UPTEXT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_DWNTEXT:
                                BubbleEvent = BUTTON_DWNTEXT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case LINKEDBUTTON_QUERYLNK:
                                BubbleEvent = LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    #endregion
                    #region MATRIXS
                    case SAPbouiCOM.BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_LISTMTX:
                                // Row 0 is the matrix title row, so only data rows are
                                // highlighted. The delete and move buttons act on the first
                                // highlighted row, so this click chooses their target.
                                if (mListtMtx.VisualRowCount > 0 && pVal.Row > 0)
                                {
                                    mListtMtx.SelectRow(pVal.Row , true, false);
                                    BubbleEvent = true;
                                }
                                // A click in the DValLst column means the default flag changed;
                                // that handler sets every other row to "N".
                                if (pVal.ColUID == DATACOLUMN_DTMTX_DVALLST)
                                {
                                    BubbleEvent = MATRIX_PARMTX_MATRIX_CHECBOX_CLICK_EVENT_AFTER(pVal);
                                }
                                break;
                        }
                        break;
                    #endregion
                    #region COMBOBOXES 
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CATCMB:
                                // No freeze is applied while bIsLoading is true. The category
                                // handler freezes and unfreezes on its own as well, nested inside
                                // this pair.
                                if (!bIsLoading) SboForm.Freeze(true);
                                BubbleEvent = COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER(pVal);
                                if (!bIsLoading) SboForm.Freeze(false);
                                break;
                            case COMBOBOX_DTYPECMB:
                                if (!bIsLoading) SboForm.Freeze(true);
                                // Changing type only changes which controls are visible. Values
                                // already entered under another type stay in their tables, but
                                // SaveMEPUser reads only the table of the selected type.
                                VisibilityControls();
                                if (!bIsLoading) SboForm.Freeze(false);
                                break;
                        }
                        break;
                    #endregion
                    case BoEventTypes.et_FORM_CLOSE:
                        // OnFormClose clears the modal marker first, and Release then nulls the
                        // control fields, so any code added after this must not touch controls.
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event after", ex);
            }
            finally
            {

            }
        }
        /// <summary>
        /// Publishes this form's UniqueID in the ManageChild singleton's sgMenuEntityForm.
        /// ClearModal empties the field again when the form closes, and a later call from another
        /// form overwrites it.
        /// </summary>
        private void SetAsModal()
        {
            //Make the form modal
            ManageChild childclass = ManageChild.GetInstance();
            childclass.sgMenuEntityForm = SboForm.UniqueID;
        }
        /// <summary>
        /// Entry point after InitializeObject. An Add needs pValue to be the en-dash placeholder
        /// "–" and sUParamCode to be empty; any other pair is treated as an update of sUParamCode.
        /// Example: ("–", "") adds a parameter, while ("Text", "15") loads code 15 and selects Text
        /// in DTypeCmb.
        /// </summary>
        public void PopulateControls(welnoTra_MenuEntry father, string pName, string pType, int row, string pValue , string sUParamCode , string sQueryID)
        {
            log.Debug("Populating ZEDS_MEPUser controls.");
            Father = father;
            sPortalQueryID = sQueryID;
            // Called before the try block, so the modal marker is set even if population later
            // fails, and it stays set until the form closes.
            SetAsModal();
            try
            {
                if (pValue == "–" && sUParamCode == "")
                {
                    sActionType = "Add";
                }
                else
                {
                    sUserParameterCode = sUParamCode;
                    sActionType = "Update";
                }

                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                path = System.IO.Path.GetDirectoryName(path);

                // Paths are built from the folder holding this assembly, for example <assembly
                // folder>\Resources\plus.png.
                bAddText.Image = path + "\\Resources\\plus.png"; 
                bDelText.Image = path + "\\Resources\\minus.png";
                bUpText.Image = path + "\\Resources\\up-arrow.png";
                bDwnText.Image = path + "\\Resources\\down-arrow.png";
                
                // DTHDR gets its single row here, and every later read and write of the header
                // uses row 0.
                dDTHDR.Rows.Add(1);
                dDTHDR.SetValue(DATACOLUMN_DTHDR_NAME, 0, pName);
                dDTHDR.SetValue(DATACOLUMN_DTHDR_ROW, 0, row);
                // Only type "U", after trimming, gets the per-type rows, the "User" label and the
                // combo contents. LoadPUValues, SaveMEPUser and the list handlers read and write
                // row 0 of these tables, so they depend on these rows existing.
                if (pType.Trim() == "U")
                {
                    dDTNUM.Rows.Add(1);
                    dDTTEXT.Rows.Add(1);
                    dDTQUERY.Rows.Add(1);
                    dDTMTX.Rows.Add(1);
                    dDTLIST.Rows.Add(1);
                    dDTDATE.Rows.Add(1);
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_TYPE, 0, "User");
                    // pValue must be one of the keys that LoadCmbDataType adds, or its Select
                    // throws and the error is shown to the user.
                    LoadCmbDataType(pValue);
                    LoadCmbCategory(pValue);
                }
                mListtMtx.Columns.Item(MATRIXCOLUMN_LISTMTX_V_0).Width = 15;
                // Zero width keeps the stored Code column out of view while it still rides along
                // with each row.
                mListtMtx.Columns.Item(MATRIXCOLUMN_LISTMTX_V_3).Width = 0;

                if (sActionType == "Update")
                {
                    LoadPUValues();
                }
                else
                {
                    // A new parameter starts with saving of values enabled.
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_SAVEVAL, 0, "Y");
                }
                // In OK mode the first edit switches the form to update mode, which is the only
                // mode in which button 1 validates and saves.
                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Cleared in finally so the combo handlers behave as after loading even if
                // population threw.
                bIsLoading = false;
            }
        }
        
        //Lad Parameter User data
        private void LoadPUValues()
        {
            // Reads the stored parameter for sUserParameterCode with a resource query; QueryHelper
            // is given a flag for whether the company runs on HANA. It then copies the fields into
            // the form tables. When no row matches, the form keeps its blank values.
            log.Debug("LoadPUValues");
            SAPbobsCOM.Recordset recSet = null; ;
            StringBuilder oQuery;
            try
            {
                string sQuery = QueryHelper.GetResourceQuery("ZEDS_MEPUser_LoadPUValues", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // The query text gets the escaped parameter code as its {0} argument.
                recSet.DoQuery(String.Format(sQuery, EscapeSql(sUserParameterCode)));
                if (recSet.RecordCount > 0)
                {
                    recSet.MoveFirst();
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_LABEL, 0, recSet.Fields.Item("U_Label").Value.ToString().Trim());
                    dDTHDR.SetValue(DATACOLUMN_DTHDR_NAME, 0, recSet.Fields.Item("U_ParamName").Value.ToString().Trim());
                    // A blank stored U_SaveValues is shown as "Y", the same as for a new
                    // parameter.
                    if (recSet.Fields.Item("U_SaveValues").Value.ToString().Trim()=="")
                    {
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_SAVEVAL, 0, "Y");
                    }
                    else
                    {
                        dDTHDR.SetValue(DATACOLUMN_DTHDR_SAVEVAL, 0, recSet.Fields.Item("U_SaveValues").Value.ToString().Trim());
                    }
                    // Kept so SaveMEPUser can compare the stored type with the type chosen at save
                    // time.
                    sOriginalType = recSet.Fields.Item("U_DataType").Value.ToString().Trim();
                    // The switch uses the DType value already in DTHDR, not the U_DataType just
                    // read, so the default value goes to the table of the type currently selected
                    // in the form.
                    switch (dDTHDR.GetValue(DATACOLUMN_DTHDR_DTYPE, 0).ToString().Trim())
                    {
                        case "Integer":
                            // Binding before the value is set makes DValueTxt display the integer
                            // column.
                            eDValueTxt.DataBind.Bind(DATATABLE_DTNUM, DATACOLUMN_DTNUM_DEFVALINT);
                            dDTNUM.SetValue(DATACOLUMN_DTNUM_DEFVALINT, 0, recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim());
                            break;
                        case "Decimal":
                            eDValueTxt.DataBind.Bind(DATATABLE_DTNUM, DATACOLUMN_DTNUM_DEFVALDEC);
                            dDTNUM.SetValue(DATACOLUMN_DTNUM_DEFVALDEC, 0, recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim());
                            break;
                        case "Text":
                            if (CheckTextType())
                            {
                                dDTTEXT.SetValue(DATACOLUMN_DTTEXT_DEFVAL, 0, recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim());
                                dDTTEXT.SetValue(DATACOLUMN_DTTEXT_VALLOGIC, 0, recSet.Fields.Item("U_ValidationRegEx").Value.ToString().Trim());
                            }
                            break;
                        case "DateTime":
                            // Convert.ToDateTime uses the current culture. If it fails, the text
                            // is parsed as yyyyMMdd, the form that SaveMEPUser writes. Text
                            // matching neither form throws, and the outer catch reports it.
                            if (CheckDateType())
                            {
                                if (recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim() != "")
                                {
                                    DateTime dDate;
                                    try
                                    {
                                        dDate = Convert.ToDateTime(recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim());
                                    }
                                    catch
                                    {
                                        string dateFormat = "yyyyMMdd";
                                        dDate = DateTime.ParseExact(recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim(), dateFormat,
                                            CultureInfo.InvariantCulture);
                                    }
                                    
                                    dDTDATE.SetValue(DATACOLUMN_DTDATE_DEFDATE, 0, dDate);
                                }
                            }
                            break;
                        case "List":
                            string sDefList = recSet.Fields.Item("U_DefaultValue").Value.ToString().Trim();
                            // The stored default is passed along so the list entry with that
                            // U_Value is flagged and highlighted.
                            LoadQueryListData("List",sDefList);
                            break;
                        case "Query":
                            if (CheckQueryType())
                            {
                                // Restores the stored category and query selections in the combos.
                                LoadQueryListData("Query");
                            }
                            break;
                        default:
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException("Error loading parameter user data", ex);
            }
            finally
            {
            }
        }
        //Lad data for the Select type
        private void LoadQueryListData(string sType,string sDefList="")
        {
            // Loads the rows of @ZEDS_USERPARAMLISTS for the current parameter through a resource
            // query. For a query parameter it restores the two combo selections; for a list
            // parameter it fills DTMtx and the matrix, flagging the entry whose value equals
            // sDefList.
            log.Debug("LoadQueryListData");
            SAPbobsCOM.Recordset recSet = null; ;
            bool bIsFirst = true;
            int iRowToSel = 0;
            StringBuilder oQuery;
            try
            {
                // Callers pass the form's type names, which map to the stored U_Type letters: List
                // becomes S and Query becomes Q.
                if (sType == "List") sType = "S";
                else if (sType == "Query") sType = "Q";

                string sQuery = QueryHelper.GetResourceQuery("ZEDS_MEPUser_LoadQueryListData", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // {0} is the escaped parameter code and {1} is the type letter.
                recSet.DoQuery(String.Format(sQuery, EscapeSql(sUserParameterCode), sType));
                if (recSet.RecordCount > 0)
                {
                    recSet.MoveFirst();
                    // For the Q type only the first record is used: its category is selected first
                    // and then its query.
                    if (sType=="Query" || sType=="Q")
                    {
                        if (recSet.Fields.Item("U_Category").Value.ToString().Trim()!="")
                        {
                            // A value that is not among the combo's keys makes Select throw, and
                            // the catch below reports it.
                            cCatCmb.Select(recSet.Fields.Item("U_Category").Value.ToString().Trim());
                            if (recSet.Fields.Item("U_Query").Value.ToString().Trim() != "")
                            {
                                cQueryCmb.Select(recSet.Fields.Item("U_Query").Value.ToString().Trim());
                            }
                        }
                    }
                    else
                    {
                        // Builds one DTMtx row per stored entry, in the order the resource query
                        // returns them.
                        while (!recSet.EoF)
                        {
                            // The first record fills the DTMtx row that PopulateControls added,
                            // and each later record appends a new row.
                            if (!bIsFirst)
                            {
                                dDTMTX.Rows.Add();
                            }
                            if (sDefList == recSet.Fields.Item("U_Value").Value.ToString().Trim())
                            {
                                // Rows.Count is the 1-based matrix row of the entry just written.
                                // Example: records with values R, B and G and sDefList "B" give
                                // iRowToSel 2, with DValLst set to N, Y, N.
                                iRowToSel = dDTMTX.Rows.Count;
                                dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, dDTMTX.Rows.Count - 1, "Y");
                            }
                            else
                            {
                                dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, dDTMTX.Rows.Count - 1, "N");
                            }
                            // U_Text goes to Choice and U_Value goes to Text, the same mapping
                            // GetSubQuerySQL uses when it writes them back.
                            dDTMTX.SetValue(DATACOLUMN_DTMTX_CHOICE, dDTMTX.Rows.Count - 1, recSet.Fields.Item("U_Text").Value.ToString().Trim());
                            dDTMTX.SetValue(DATACOLUMN_DTMTX_TEXT, dDTMTX.Rows.Count - 1, recSet.Fields.Item("U_Value").Value.ToString().Trim());
                            dDTMTX.SetValue(DATACOLUMN_DTMTX_PLID, dDTMTX.Rows.Count - 1, recSet.Fields.Item("Code").Value.ToString().Trim());
                            bIsFirst = false;
                            recSet.MoveNext();
                        }
                        mListtMtx.LoadFromDataSource();
                        // Zero means no entry matched the stored default, so nothing is
                        // highlighted.
                        if (iRowToSel > 0)
                        {
                            mListtMtx.SelectRow(iRowToSel, true, false);
                        }
                    }
                }
                else
                {
                    
                }

            }
            catch (Exception ex)
            {
                HandleException("Error loading parameter user data, query type date", ex);
            }
            finally
            {
            }
        }
        //ConvertToDate
        private DateTime ConvertToDate(string sDate)
        {
            // Converts a date string through the company's SBObob bridge. Format_StringToDate
            // returns a recordset whose first field is parsed with DateTime.Parse. On any failure
            // the error is shown and DateTime.Now, taken when the method starts, is returned.
            DateTime dDate = DateTime.Now;
            SAPbobsCOM.Recordset recSet = null;
            SAPbobsCOM.SBObob sboBob = null;
            try
            {
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                sboBob = (SBObob)SBO_Company.GetBusinessObject(BoObjectTypes.BoBridge);
                recSet = sboBob.Format_StringToDate(sDate);
                dDate = DateTime.Parse(recSet.Fields.Item(0).Value.ToString());
                return dDate;
            }
            catch (Exception ex)
            {
                HandleException("Error loading parameter user data", ex);
                return dDate;
            }
            finally
            {
            }
        }

        //Button 1 (Add/Update/Cancel) events
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(SAPbouiCOM.ItemEvent pVal)
        {

            // Works only in update mode; in any other mode it returns true and SAP continues
            // normally. The order validate, save, notify Father, close matters: SaveMEPUser fills
            // sType and, for an Add, sUserParameterCode, and both are passed to UpdateParamMtx.
            bool bResult = true;
            string sType = string.Empty;
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            try
            {
                if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    bResult = ValidateData(pVal);
                    if (bResult)
                    {
                        bResult = SaveMEPUser(ref sType);
                        if (bResult)
                        {
                            // The caller's row comes from DTHDR. The empty string and "U" go to
                            // UpdateParamMtx as they stand.
                            Father.UpdateParamMtx(sType, "", int.Parse(dDTHDR.GetValue(DATACOLUMN_DTHDR_ROW, 0).ToString()), sUserParameterCode,"U");
                            SboForm.Close();
                        }
                    }
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("BUTTON_1_PRESSED_EVENT_BEFORE", ex);
                return false;
            }
        }
        //
        private Boolean SaveMEPUser(ref string sType)
        {
            // Writes the parameter and its list or query rows inside one company transaction. It
            // returns true only after a commit and sets sType to the saved data type for the
            // caller. Any exception rolls back, is shown to the user and gives false.
            log.Debug("Saving New MEPUser");
            SAPbobsCOM.Recordset recSet = null;
            StringBuilder oQuery;
            string sCode = "";
            string sDataType =string.Empty;
            string sDValue=string.Empty;
            string sDisplayName=string.Empty;
            string sLabel = string.Empty;
            string sParamName = string.Empty;
            string sSaveValue = string.Empty;
            string sValLogic = string.Empty;
            Boolean bIsDone = false ;
            try
            {
                // Every DoQuery below, including those run inside GetSubQuerySQL, belongs to this
                // transaction and is committed or rolled back with it.
                SBO_Company.StartTransaction();
                sDataType = dDTHDR.GetValue(DATACOLUMN_DTHDR_DTYPE, 0).ToString().Trim();
                sLabel = dDTHDR.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString().Trim();
                sParamName = dDTHDR.GetValue(DATACOLUMN_DTHDR_NAME, 0).ToString().Trim();
                sSaveValue = dDTHDR.GetValue(DATACOLUMN_DTHDR_SAVEVAL, 0).ToString().Trim();

                // Takes the default value from the table of the selected type. An unknown type
                // leaves sType and the default empty.
                switch (sDataType)
                {
                    case "Integer":
                        sType = "Integer";
                        sDataType = "Integer";
                        sDValue = dDTNUM.GetValue(DATACOLUMN_DTNUM_DEFVALINT, 0).ToString().Trim();
                        break;
                    case "Decimal":
                        sType = "Decimal";
                        sDataType = "Decimal";
                        sDValue = dDTNUM.GetValue(DATACOLUMN_DTNUM_DEFVALDEC, 0).ToString().Trim();
                        break;
                    case "Text":
                        sType = "Text";
                        sDValue = dDTTEXT.GetValue(DATACOLUMN_DTTEXT_DEFVAL, 0).ToString().Trim();
                        sValLogic = dDTTEXT.GetValue(DATACOLUMN_DTTEXT_VALLOGIC, 0).ToString().Trim();
                        break;
                    case "DateTime":
                        sType = "DateTime";
                        if (eDDateTxt.Value.ToString() != "")
                        {
                            // The date is read from DTDATE, not from the edit box, and written as
                            // yyyyMMdd, so a stored default is eight digits. An empty edit box
                            // stores an empty default.
                            sDValue = Convert.ToDateTime(dDTDATE.GetValue(DATACOLUMN_DTDATE_DEFDATE, 0)).ToString("yyyyMMdd");
                        }
                        else
                        {
                            sDValue = "";
                        }
                        break;
                    case "List":
                        sType = "List";
                        // The last row flagged "Y" wins, and its Text column, the one saved as
                        // U_Value, becomes the default. If no row is flagged, the default stays
                        // empty.
                        for (int i = 0; i < dDTMTX.Rows.Count; i++)
                        {
                            if (dDTMTX.GetValue(DATACOLUMN_DTMTX_DVALLST, i).ToString().Trim() == "Y")
                            {
                                sDValue = dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim();
                            }
                        }
                        break;
                    case "Query":
                        sType = "Query";
                        sDValue = dDTQUERY.GetValue(DATACOLUMN_DTQUEY_QUERY, 0).ToString().Trim();
                        break;
                    default:
                        break;
                }
                // The en-dash placeholder from DTypeCmb is stored as an empty default.
                if (sDValue=="–") sDValue = "";
                if (sType == "–" || sType == "-") sType = "";
                    
                oQuery = new StringBuilder();
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                if (sActionType == "Add")
                {
                    // The new sequence number is used as both Code and Name of the parameter row.
                    sCode = SequenceHelper.GetNextNo("ZEDS_USERPARAMS").ToString();
                    //// ADD NEW PARAMETER USER
                    oQuery.Append("INSERT INTO \"@ZEDS_USERPARAMS");
                    oQuery.Append("\" (\"Code\",\"Name\",\"U_DataType\",\"U_DefaultValue\",\"U_Label\",\"U_ParamName\",\"U_SaveValues\",\"U_ValidationRegEx\",\"U_PortalQueryID\")");
                    oQuery.Append("VALUES ('" + EscapeSql(sCode) + "','" + EscapeSql(sCode) + "','" + EscapeSql(sDataType) + "','" + EscapeSql(sDValue) + "','" + EscapeSql(sLabel) + "','" + EscapeSql(sParamName) + "','" + EscapeSql(sSaveValue) + "','" + EscapeSql(sValLogic) + "','" + EscapeSql(sPortalQueryID) + "')");
                    recSet.DoQuery(oQuery.ToString());
                    oQuery.Length = 0;

                    //// ADD LIST VALUES
                    if (sType == "List" || sType == "Query")
                    {
                        // GetSubQuerySQL runs its INSERT statements itself. What it returns is its
                        // leftover buffer, which is emptied after each executed statement.
                        oQuery.Append(" ");
                        oQuery.Append(GetSubQuerySQL(sCode, sType));
                    }
                }
                else
                {
                    //// UPDATE PARAMETER USER
                    oQuery.Append("UPDATE \"@ZEDS_USERPARAMS\" SET \"U_DataType\" = '',\"U_DefaultValue\" ='',\"U_Label\"= '',\"U_ParamName\" = '',\"U_SaveValues\" = ''");
                    oQuery.Append(",\"U_ValidationRegEx\" = '',\"U_PortalQueryID\" = ''");
                    oQuery.Append(" WHERE \"Code\"='" + EscapeSql(sUserParameterCode) + "'");
                    // This first UPDATE blanks every field of the row, and the next one writes the
                    // new values; both run in the same transaction.
                    recSet.DoQuery(oQuery.ToString());

                    oQuery.Length = 0;
                    oQuery.Append(" UPDATE \"@ZEDS_USERPARAMS\" SET \"U_DataType\" = '" + EscapeSql(sDataType) + "',\"U_DefaultValue\" ='" + EscapeSql(sDValue) + "',\"U_Label\"= '" + EscapeSql(sLabel) + "',\"U_ParamName\" = '" + EscapeSql(sParamName) + "',\"U_SaveValues\" = '" + EscapeSql(sSaveValue) + "'");
                    oQuery.Append(",\"U_ValidationRegEx\" = '" + EscapeSql(sValLogic) + "',\"U_PortalQueryID\" = '" + EscapeSql(sPortalQueryID) + "'");
                    oQuery.Append(" WHERE \"Code\"='" + EscapeSql(sUserParameterCode) + "'");
                    recSet.DoQuery(oQuery.ToString());

                    oQuery.Length = 0;
                    // The branches below are checked in order, and more than one can run. Query to
                    // List deletes all list rows and inserts the matrix; Query to Query updates
                    // the query row; any non-query type to Query inserts one query row; List to a
                    // non-list type deletes the rows; List to List updates in place; a plain type
                    // to List inserts the matrix.
                    if (sOriginalType == "Query" && sType != "Query")
                    {
                        oQuery.Append("    DELETE FROM \"@ZEDS_USERPARAMLISTS\" WHERE \"U_ParamCode\"='" + EscapeSql(sUserParameterCode) + "' ");
                        recSet.DoQuery(oQuery.ToString());

                        oQuery.Length = 0;
                        if (sType=="List")
                        {
                            oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType, "UpdateInsert"));
                        }

                    }
                    if (sOriginalType == "Query" && sType == "Query")
                    {
                        oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType,""));
                    }
                    // For a List to Query change this insert runs first. The List-to-non-list
                    // branch below then deletes every row of the parameter and inserts the query
                    // row again, leaving one query row.
                    if (sOriginalType != "Query" && sType == "Query")
                    {
                        oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType,"UpdateInsert"));
                    }
                    if (sOriginalType == "List" && sType != "List")
                    {
                        oQuery.Append("    DELETE FROM \"@ZEDS_USERPARAMLISTS\" WHERE \"U_ParamCode\"='" + EscapeSql(sUserParameterCode) + "' ");
                        recSet.DoQuery(oQuery.ToString());

                        oQuery.Length = 0;
                        if (sType=="Query")
                        {
                            oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType, "UpdateInsert"));
                        }

                    }
                    if (sOriginalType == "List" && sType == "List")
                    {
                        // Update mode of GetSubQuerySQL: new entries are inserted, saved ones are
                        // updated by Code, and queued deletions are removed.
                        oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType,""));
                    }
                    if (sOriginalType != "List" && sOriginalType != "Query" && sType == "List")
                    {
                        oQuery.Append(GetSubQuerySQL(sUserParameterCode, sType,"UpdateInsert"));
                    }
                }

                // Commits only while a transaction is open. If none is open, bIsDone stays false
                // and button 1 keeps the form open.
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_Commit);
                    if (sActionType == "Add")
                    {
                        // The new code is adopted only after the commit, so a rolled-back Add
                        // leaves sUserParameterCode empty.
                        sUserParameterCode = sCode;
                    }
                    bIsDone = true;

                }
                return bIsDone;
            }
            catch (System.Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    // Rolling back undoes the parameter row and any list rows written before the
                    // failure.
                    SBO_Company.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                bIsDone = false;
                HandleException("SaveMEPUser", ex);
                return bIsDone;
            }
            finally
            {
                // The recordset is released on both the success and the failure path.
                if (recSet != null) Marshal.ReleaseComObject(recSet);
            }
        }
        //
        private string GetSubQuerySQL(string pParamCode, string pType,string sUpdateType="")
        {
            // Runs the list-table statements for pParamCode itself. Insert mode, used for an Add
            // or when sUpdateType is "UpdateInsert", writes new rows. Otherwise it updates
            // existing rows and deletes queued ones. Errors are logged and rethrown so that
            // SaveMEPUser rolls back.
            log.Debug("Creating string.");
            StringBuilder oQuery;
            int iCode = 0;
            SAPbobsCOM.Recordset recSet = null;
            try
            {
                oQuery = new StringBuilder();
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                if (sActionType == "Add" || sUpdateType== "UpdateInsert")
                {
                    // The code drawn here serves the query row, or row 0 of the list.
                    iCode = SequenceHelper.GetNextNo("@ZEDS_USERPARAMLISTS");
                    // INSERT LIST TYPE
                    if (pType == "Query")
                    {
                        oQuery.Append("INSERT INTO \"@ZEDS_USERPARAMLISTS");
                        oQuery.Append("\" (\"Code\",\"Name\",\"U_ParamCode\",\"U_Query\",\"U_Type\",\"U_Category\")");
                        // A query parameter gets one row with U_Type 'Q', holding the query key
                        // and category from DTQUERY.
                        oQuery.Append("VALUES ('" + iCode.ToString() + "','" + iCode.ToString() + "','" + EscapeSql(pParamCode) + "','" + EscapeSql(dDTQUERY.GetValue(DATACOLUMN_DTQUEY_QUERY, 0).ToString().Trim()) + "','Q','" + EscapeSql(dDTQUERY.GetValue(DATACOLUMN_DTQUEY_CAT, 0).ToString().Trim()) + "')");
                        recSet.DoQuery(oQuery.ToString());
                        oQuery.Length = 0;
                    }
                    else
                    {
                        // INSERT SELECT TYPE
                        for (int i = 0; i < dDTMTX.Rows.Count; i++)
                        {
                            // Rows missing either Choice or Text, such as a trailing blank row,
                            // are skipped.
                            if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim() != "" && dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim() != "")
                            {
                                
                                //// ADD LIST VALUES BASED ON NUMBER
                                if (i > 0)
                                {
                                    //// GET NEXT LIST NUMBER
                                    iCode = SequenceHelper.GetNextNo("@ZEDS_USERPARAMLISTS");
                                }

                                // Rows after row 0 each draw a fresh code just before their
                                // INSERT.
                                oQuery.Append("   INSERT INTO \"@ZEDS_USERPARAMLISTS");
                                oQuery.Append("\" (\"Code\",\"Name\",\"U_ParamCode\",\"U_Text\",\"U_Type\",\"U_Value\")");
                                // Choice is saved as U_Text and Text as U_Value, with U_Type 'S'.
                                oQuery.Append("VALUES ('" + iCode.ToString() + "','" + iCode.ToString() + "','" + EscapeSql(pParamCode) + "','" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim()) + "','S','" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim()) + "')");
                                recSet.DoQuery(oQuery.ToString());
                                oQuery.Length = 0;
                            }
                        }
                    }
                }
                else
                {
                    if (pType == "Query")
                    {
                        //IS MODIFY EXIST PARAM
                        oQuery.Append("  UPDATE \"@ZEDS_USERPARAMLISTS\" SET \"U_Query\"='" + EscapeSql(dDTQUERY.GetValue(DATACOLUMN_DTQUEY_QUERY, 0).ToString().Trim()) + "' ,\"U_Category\" = '" + EscapeSql(dDTQUERY.GetValue(DATACOLUMN_DTQUEY_CAT, 0).ToString().Trim()) + "' ");
                        // Matches on sUserParameterCode, not pParamCode, and changes every list
                        // row stored for that parameter.
                        oQuery.Append("  WHERE \"U_ParamCode\"='" + EscapeSql(sUserParameterCode) + "'");
                        recSet.DoQuery(oQuery.ToString());
                        oQuery.Length = 0;
                    }
                    else
                    {
                        for (int i = 0; i < dDTMTX.Rows.Count; i++)
                        {
                            if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim() != "" && dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim() != "")
                            {
                                // An empty PLID marks an entry that was added in the form and has
                                // not been saved yet.
                                if (dDTMTX.GetValue(DATACOLUMN_DTMTX_PLID, i).ToString().Trim() == "")
                                {
                                    //// GET NEXT LIST NUMBER
                                    iCode = SequenceHelper.GetNextNo("@ZEDS_USERPARAMLISTS");
                                    
                                    //NEW PARAM 
                                    oQuery.Append("   INSERT INTO \"@ZEDS_USERPARAMLISTS");
                                    oQuery.Append("\" (\"Code\",\"Name\",\"U_ParamCode\",\"U_Text\",\"U_Type\",\"U_Value\")");
                                    oQuery.Append("VALUES ('" + iCode.ToString() + "','" + iCode.ToString() + "','" + EscapeSql(pParamCode) + "','" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim()) + "','S','" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim()) + "')");
                                    recSet.DoQuery(oQuery.ToString());
                                    oQuery.Length = 0;
                                }
                                else
                                {
                                    //IS MODIFY EXIST PARAM
                                    oQuery.Append("  UPDATE \"@ZEDS_USERPARAMLISTS\" SET \"U_Text\"='" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim()) + "' ,\"U_Value\" = '" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim()) + "' ");
                                    // Saved entries are matched by their own Code taken from the
                                    // PLID column.
                                    oQuery.Append("  WHERE \"Code\"='" + EscapeSql(dDTMTX.GetValue(DATACOLUMN_DTMTX_PLID, i).ToString().Trim()) + "'");    
                                    recSet.DoQuery(oQuery.ToString());
                                    oQuery.Length = 0;
                                }
                            }
                        }
                        string sParamToDel = string.Empty;
                        // Joins the queued codes into a quoted list, skipping empty ones. Example:
                        // "12", "" and "15" become '12','15'.
                        foreach (string sCode in sParamListToDel)
                        {
                            if (sCode.Trim() != "")
                            {
                                if (sParamToDel == "")
                                {
                                    sParamToDel = "'" + EscapeSql(sCode) + "'";
                                }
                                else
                                {
                                    sParamToDel = sParamToDel + ",'" + EscapeSql(sCode) + "'";
                                }
                            }
                        }
                        // If nothing was queued, no DELETE runs.
                        if (sParamToDel.Trim() != "")
                        {
                            //IS DELETE EXIST PARAM
                            oQuery.Append("  DELETE FROM \"@ZEDS_USERPARAMLISTS\" ");
                            oQuery.Append("  WHERE \"Code\" IN (" + sParamToDel + ")");
                            recSet.DoQuery(oQuery.ToString());
                            oQuery.Length = 0;
                        }
                    }
                }
                return oQuery.ToString();
            }
            catch (System.Exception ex)
            {
                log.Error("GetSubQuerySQL", ex);
                throw;
            }
        }
        //Validata data
        private Boolean ValidateData(SAPbouiCOM.ItemEvent pVal)
        {
            // Checks the header before a save. Outside update mode it passes. In update mode it
            // requires a label and a type other than the "–" placeholder, then asks the type's
            // check. A type missing from the switch, such as an empty DType, passes through the
            // default branch.
            bool bResult = false;
            if (SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                if (dDTHDR.GetValue(DATACOLUMN_DTHDR_LABEL, 0).ToString().Trim() != "")
                {
                    if (dDTHDR.GetValue(DATACOLUMN_DTHDR_DTYPE, 0).ToString().Trim() != "–")
                    {
                        switch (dDTHDR.GetValue(DATACOLUMN_DTHDR_DTYPE, 0).ToString().Trim())
                        {
                            case "–":
                                bResult = false;
                                break;
                            case "Integer":
                                bResult = true;
                                break;
                            case "Decimal":
                                bResult = true;
                                break;
                            case "Text":
                                if (CheckTextType())
                                {
                                    bResult = true;
                                }
                                break;
                            case "DateTime":
                                if (CheckDateType())
                                {
                                    bResult = true;
                                }
                                break;
                            case "List":
                                if (CheckListType())
                                {
                                    bResult = true;
                                }
                                else
                                {
                                    bResult = false;
                                    // Shown when a flagged default entry lacks Choice or Text;
                                    // CheckListType reports this case as false.
                                    SBO_Application.StatusBar.SetText("The selected defaul value must have the Choice and Text fields completed", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                }
                                break;
                            case "Query":
                                if (CheckQueryType())
                                {
                                    bResult = true;
                                }
                                break;
                            default:
                                bResult = true;
                                break;
                        }
                    }
                    else
                    {
                        SBO_Application.StatusBar.SetText("Must select a valid data type first", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        bResult = false;
                    }
                }
                else
                {
                    SBO_Application.StatusBar.SetText("Must insert the Label field fisrt", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    // Moves the cursor to the label box so the user can fill it in.
                    itmLabelTxt.Click();
                    bResult = false;
                }
                return bResult;
            }
            else
            {
                return true;
            }
        }
        //Check Text type
        private Boolean CheckTextType()
        {
            // Returns true in the shown code. ValidateData and LoadPUValues gate their Text
            // handling on its result.
            log.Debug("Checking data.");
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                HandleException("CheckTextType", ex);
                return false;
            }
        }
        //Check Date type
        private Boolean CheckDateType()
        {
            // Returns true in the shown code. ValidateData and LoadPUValues gate their DateTime
            // handling on its result.
            log.Debug("Checking data.");
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                HandleException("CheckDateType", ex);
                return false;
            }
        }
        //Check List type
        private Boolean CheckListType()
        {
            log.Debug("Checking data.");
            // Passes when no row is flagged as default, or when at least one flagged row has both
            // Choice and Text. Example: a single flagged row with Choice "Red" and an empty Text
            // fails, while no flagged row at all passes.
            bool bResult = false;
            int iNumberOfDefSelected = 0;
            try
            {
                // Copies what the user typed in the matrix into DTMtx before the rows are read.
                mListtMtx.FlushToDataSource();
                for (int i = 0; i < dDTMTX.Rows.Count; i++)
                {
                    if (dDTMTX.GetValue(DATACOLUMN_DTMTX_DVALLST, i).ToString().Trim() == "Y")
                    {
                        iNumberOfDefSelected = 1;
                        if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, i).ToString().Trim() != "" && dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, i).ToString().Trim() != "")
                        {
                            bResult = true;
                        }
                    }
                }
                if (!bResult && iNumberOfDefSelected == 0)
                {
                    bResult = true;
                }
                return bResult;
            }
            catch (Exception ex)
            {
                HandleException("CheckListType", ex);
                return bResult;
            }
        }
        //Check Query type
        private Boolean CheckQueryType()
        {
            // Returns true in the shown code. ValidateData and LoadPUValues gate their Query
            // handling on its result.
            log.Debug("Checking data.");
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                HandleException("CheckQueryType", ex);
                return false;
            }
        }

        #region LIST BUTTON EVENTS
        //Add row in matrix
        public bool BUTTON_ADDTEXT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {

            // Adds a row only when the last row already has both Choice and Text, so at most one
            // blank row sits at the end. Otherwise the cursor moves to the existing last row.
            log.Debug("BUTTON_ADDTEXT_PRESSED_EVENT_AFTER");
            try
            {
                mListtMtx.FlushToDataSource();
                if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, dDTMTX.Rows.Count - 1).ToString().Trim() != ""
                    && dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, dDTMTX.Rows.Count - 1).ToString().Trim() != "")
                {
                    // Adding one row at position -1 appends it to the end of the matrix.
                    mListtMtx.AddRow(1, -1);
                    mListtMtx.FlushToDataSource();
                    // The new row is cleared so it starts blank, with no PLID and no default flag,
                    // and is then shown through LoadFromDataSource.
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_CHOICE, dDTMTX.Rows.Count - 1, "");
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_TEXT, dDTMTX.Rows.Count - 1, "");
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_PLID, dDTMTX.Rows.Count - 1, "");
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, dDTMTX.Rows.Count - 1, "");
                    mListtMtx.LoadFromDataSource();
                    // Puts the cursor in the Choice cell of the new last row and highlights that
                    // row.
                    mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                    mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                }
                else
                {
                    mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                    mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadMatrixAddOrEmpty", ex);
            }

            return true;
        }

        //Del selected row in matrix 
        public bool BUTTON_DELTEXT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Removes the first highlighted row and queues its PLID for deletion when its Choice
            // is filled. Removing the only row leaves a blank row in its place. It then highlights
            // the row before the removed one, or row 1.
            log.Debug("BUTTON_DELTEXT_PRESSED_EVENT_AFTER");
            int iRow = 0;
            int iRowToSel = 0;
            try
            {
                // Returns the first highlighted 1-based row; a value that is not above zero means
                // nothing is highlighted and nothing happens.
                iRow = mListtMtx.GetNextSelectedRow(0);
                mListtMtx.FlushToDataSource();
                if (iRow > 0)
                {
                    // Both branches pick the row above. Example: removing row 3 of 3 highlights
                    // row 2, while removing row 1 gives 0 and falls through to highlighting the
                    // new row 1.
                    if (iRow == mListtMtx.VisualRowCount)
                    {
                        iRowToSel = iRow - 1;
                    }
                    else if (iRow < mListtMtx.VisualRowCount)
                    {
                        iRowToSel = iRow - 1;
                    }
                    // With a single row, nothing happens unless Choice or Text is filled. In that
                    // case the row is removed and a fresh blank row is appended, so the matrix is
                    // never left empty.
                    if (mListtMtx.VisualRowCount == 1)
                    {
                        if(dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, iRow - 1).ToString().Trim() != "" || dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, iRow - 1).ToString().Trim() != "")
                        {
                            if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, iRow - 1).ToString().Trim() != "")
                            {
                                // A PLID is queued only when Choice is filled; for a row never
                                // saved it is an empty string, which GetSubQuerySQL skips.
                                sParamListToDel.Add(dDTMTX.GetValue(DATACOLUMN_DTMTX_PLID, iRow-1).ToString().Trim());
                            }
                            dDTMTX.Rows.Remove(iRow -1);
                            mListtMtx.LoadFromDataSource();
                            mListtMtx.AddRow(1, -1);
                            mListtMtx.FlushToDataSource();
                            // Moving from OK mode to update mode lets button 1 save the removal.
                            if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                          
                    }
                    else if (mListtMtx.VisualRowCount > 1)
                    {
                        if (dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, iRow - 1).ToString().Trim() != "")
                        {
                            sParamListToDel.Add(dDTMTX.GetValue(DATACOLUMN_DTMTX_PLID, iRow-1).ToString().Trim());
                        }
                        dDTMTX.Rows.Remove(iRow-1);
                        mListtMtx.LoadFromDataSource();
                        if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    if (iRowToSel > 0)
                    {
                        mListtMtx.SelectRow(iRowToSel, true, false);
                    }
                    else if (iRowToSel == 0 && mListtMtx.RowCount > 0)
                    {
                        iRowToSel = 1;
                        mListtMtx.SelectRow(iRowToSel, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("Error deleting row", ex);
            }

            return true;
        }

        //Up selected list item
        public bool BUTTON_UPTEXT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {

            log.Debug("BUTTON_UPTEXT_PRESSED_EVENT_AFTER");
            // Swaps the highlighted entry with the one above it.
            UpDownListParamEntry("Up");
            return true;
        }

        //Down selected list item
        public bool BUTTON_DWNTEXT_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("BUTTON_DWNTEXT_PRESSED_EVENT_AFTER");
            // Swaps the highlighted entry with the one below it.
            UpDownListParamEntry("Down");
            return true;
        }
        #endregion

        #region QUERY COMBOBOX EVENT
        public bool COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CATCMB_COMBOSELECT_EVENT_AFTER");
            try
            {
                // Freezes the form while the query list is rebuilt, and the finally block always
                // unfreezes it.
                SboForm.Freeze(true);
                // The selected value is the category's CategoryId key that LoadCmbCategory stored.
                LoadComboQuery(((ComboBox)itmCatCmb.Specific).Selected.Value.ToString());
            }
            catch (Exception ex)
            {
                HandleException("Populating combobox QueryR", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        #endregion

        #region DATATYPE COMBOBOX
        //Load formcombo
        private void LoadCmbDataType(string pPValue)
        {
            // Rebuilds the data-type combo with the "–" placeholder followed by six types, and
            // selects pPValue. A value that is not one of these keys makes Select throw, and
            // HandleException reports it.
            log.Debug("Loading Data Types.");
            try
            {
                // Removing from the last index downward keeps the lower indices valid while the
                // list shrinks.
                for (int i = cDTypeCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cDTypeCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                // The key is an en dash, the placeholder that PopulateControls, ValidateData,
                // SaveMEPUser and VisibilityControls compare against.
                cDTypeCmb.ValidValues.Add("–", "-Select a type-");
                cDTypeCmb.ValidValues.Add("Integer", "Integer");
                cDTypeCmb.ValidValues.Add("Decimal", "Decimal");
                cDTypeCmb.ValidValues.Add("Text", "Text");
                cDTypeCmb.ValidValues.Add("DateTime", "DateTime");
                cDTypeCmb.ValidValues.Add("List", "List");
                cDTypeCmb.ValidValues.Add("Query", "Query");
                cDTypeCmb.Select(pPValue);

            }
            catch (Exception ex)
            {
                HandleException("LoadCmbDataType", ex);
            }
            finally
            {

            }
        }
        #endregion
        #region CATEGORY COMBOBOX
        //Consulta de categorías
        private void LoadCmbCategory(string pPValue)
        {
            // Fills the category combo with user query categories whose name contains B1WebAPI,
            // then selects the one named exactly B1WebAPI, or the first one if none has that name.
            log.Debug("Loading Categories.");
            SAPbobsCOM.Recordset recSet = null;
            try
            {
                // With AffectsFormMode set, choosing a category by hand switches an OK-mode form
                // into update mode.
                itmCatCmb.AffectsFormMode = true;

                for (int i = cCatCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cCatCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                StringBuilder oQuery = new StringBuilder();

                //// GET ALL USER QUERY CATEGORIES THAT ARE B1WEBAPI
                oQuery.Append("SELECT \"CategoryId\", \"CatName\" FROM OQCN WHERE \"CatName\" Like '%B1WebAPI%' ORDER BY REPLACE(\"CatName\",'B1WebAPI','')");
                
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Categories are sorted with B1WebAPI removed from their names, so "B1WebAPI
                // Sales" sorts as " Sales".
                recSet.DoQuery(oQuery.ToString());
                if (recSet.RecordCount > 0)
                {
                    recSet.MoveFirst();
                    while (!recSet.EoF)
                    {
                        cCatCmb.ValidValues.Add(recSet.Fields.Item("CategoryID").Value.ToString(), recSet.Fields.Item("CatName").Value.ToString().Trim());
                        recSet.MoveNext();
                    }
                }
                if (cCatCmb.ValidValues.Count > 0)
                {
                    try
                    {
                        // Selection by description needs an exact match. If none exists Select
                        // throws, and the catch falls back to index 0.
                        cCatCmb.Select("B1WebAPI", SAPbouiCOM.BoSearchKey.psk_ByDescription);
                    }
                    catch (Exception)
                    {

                        cCatCmb.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    }
                    // Only during loading; after that, a category change reaches LoadComboQuery
                    // through the combo-select handler.
                    if (bIsLoading)
                    {
                        LoadComboQuery(cCatCmb.Selected.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadCmbCategory", ex);
            }
            finally
            {
                if (recSet != null) Marshal.ReleaseComObject(recSet);
            }
        }
        #endregion
        #region QUERY COMBOBOX
        private void LoadComboQuery(string qCatID)
        {
            // Replaces the query combo's entries with the queries of one category, sorted by name,
            // and selects the first one.
            log.Debug("Populating combobox Query.");
            SAPbobsCOM.Recordset recSet = null;
            StringBuilder oQuery;
            string sIntKEY = string.Empty;
            try
            {
                // With AffectsFormMode set, choosing a query by hand switches an OK-mode form into
                // update mode.
                itmQueryCmb.AffectsFormMode = true;
                
                for (int i = cQueryCmb.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cQueryCmb.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                int iCatID;
                // Text that is not numeric leaves iCatID at 0, so "3" gives WHERE "QCategory" = 3
                // and "abc" gives 0.
                int.TryParse(qCatID, out iCatID);
                oQuery = new StringBuilder();
                oQuery.Append("SELECT * FROM OUQR WHERE \"QCategory\" = " + iCatID.ToString() + " ORDER BY \"QName\"");
                recSet = (SAPbobsCOM.Recordset)SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                recSet.DoQuery(oQuery.ToString());
                if (recSet.RecordCount > 0)
                {
                    recSet.MoveFirst();
                    // The first query's internal key is kept because index 0 is selected below.
                    sIntKEY = recSet.Fields.Item("IntrnalKey").Value.ToString().Trim();
                    while (!recSet.EoF)
                    {
                        cQueryCmb.ValidValues.Add(recSet.Fields.Item("IntrnalKey").Value.ToString(), recSet.Fields.Item("QName").Value.ToString());
                        recSet.MoveNext();
                    }
                    
                }
                if (cQueryCmb.ValidValues.Count > 0)
                {
                    // If the category has no queries, the combo stays empty and nothing is
                    // selected.
                    cQueryCmb.SelectExclusive(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    if (bIsLoading)
                    {
                        // During loading, DTQUERY gets the key of the query selected
                        // automatically, so saving without touching the combo stores that query.
                        dDTQUERY.SetValue(DATACOLUMN_DTQUEY_QUERY, 0, sIntKEY);
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException("LoadComboQuery", ex);
            }
            finally
            {
                if (recSet != null) Marshal.ReleaseComObject(recSet);
            }
        }
        #endregion

        private void VisibilityControls()
        {
            // Reads the selected key before the try block, so with nothing selected the exception
            // reaches the event router's catch instead of the one here.
            string sDataType = cDTypeCmb.Selected.Value.ToString().Trim();
            try
            {
                switch (sDataType)
                {
                    case "–":
                        // The cursor moves to the label box, which stays visible, before all value
                        // controls are hidden.
                        itmLabelTxt.Click();
                        itmDValueLbl.Visible = false;
                        itmDValueTxt.Visible = false;
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        break;
                    case "Integer":
                        // The same edit box is bound to the integer column, and the cursor is
                        // placed in it.
                        eDValueTxt.DataBind.Bind(DATATABLE_DTNUM, DATACOLUMN_DTNUM_DEFVALINT);
                        itmDValueLbl.Visible = true;
                        itmDValueTxt.Visible = true;
                        itmDValueTxt.Click();
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        break;
                    case "Decimal":
                        // The same edit box is bound to the decimal column, and the cursor is
                        // placed in it.
                        eDValueTxt.DataBind.Bind(DATATABLE_DTNUM, DATACOLUMN_DTNUM_DEFVALDEC);
                        itmDValueLbl.Visible = true;
                        itmDValueTxt.Visible = true;
                        itmDValueTxt.Click();
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        break;
                    // The Text case shows the validation-logic controls alongside the text
                    // default value.
                    case "Text":
                        itmDValueLbl.Visible = false;
                        itmDValueTxt.Visible = false;
                        itmDValueTLbl.Visible = true;
                        itmDValueTTxt.Visible = true;
                        itmVlogicLbl.Visible = true;
                        itmVlogicTxt.Visible = true;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        break;
                    case "DateTime":
                        itmDValueLbl.Visible = false;
                        itmDValueTxt.Visible = false;
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        // Only the date label and date box are shown for DateTime.
                        itmDDateLbl.Visible = true;
                        itmDDateTxt.Visible = true;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        break;
                    case "List":
                        itmDValueLbl.Visible = false;
                        itmDValueTxt.Visible = false;
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = true;
                        itmDelText.Visible = true;
                        itmUpText.Visible = true;
                        itmDwnText.Visible = true;
                        itmListtMtx.Visible = true;
                        itmCatLbl.Visible = false;
                        itmCatCmb.Visible = false;
                        itmQueryLbl.Visible = false;
                        itmQueryCmb.Visible = false;
                        itmQueryLnk.Visible = false;
                        // Makes sure the visible matrix has a row to type into.
                        LoadMatrixAddOrEmpty();
                        break;
                    case "Query":
                        itmDValueLbl.Visible = false;
                        itmDValueTxt.Visible = false;
                        itmDValueTLbl.Visible = false;
                        itmDValueTTxt.Visible = false;
                        itmVlogicLbl.Visible = false;
                        itmVlogicTxt.Visible = false;
                        itmDDateLbl.Visible = false;
                        itmDDateTxt.Visible = false;
                        itmAddText.Visible = false;
                        itmDelText.Visible = false;
                        itmUpText.Visible = false;
                        itmDwnText.Visible = false;
                        itmListtMtx.Visible = false;
                        // Shows the category and query combos, their labels and the linked button.
                        itmCatLbl.Visible = true;
                        itmCatCmb.Visible = true;
                        itmQueryLbl.Visible = true;
                        itmQueryCmb.Visible = true;
                        itmQueryLnk.Visible = true;
                        break;
                    // Any other value, for example an empty key, leaves visibility as it is.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadComboQuery", ex);
            }
        }

        //When pass to the list parameter type, generate row and matrix active even if not information
        private void LoadMatrixAddOrEmpty()
        {
            // Ensures the matrix shows at least one row and puts the cursor in the Choice cell of
            // its last row. For an update with nothing shown, the last DTMtx row is dropped and
            // the matrix reloaded before one row is appended and flushed back, so DTMtx and the
            // matrix agree.
            try
            {
                if (sActionType == "Add")
                {
                    if (mListtMtx.VisualRowCount == 0)
                    {
                        mListtMtx.AddRow(1, -1);
                        mListtMtx.FlushToDataSource();
                        mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                        mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                    }
                    else
                    {
                        mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                        mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                    }
                }
                else
                {
                    if (mListtMtx.VisualRowCount == 0)
                    {
                        if (dDTMTX.Rows.Count > 0)
                        {
                            // Drops the last DTMtx row and reloads the matrix before a single row
                            // is appended and flushed back.
                            dDTMTX.Rows.Remove(dDTMTX.Rows.Count - 1);
                            mListtMtx.LoadFromDataSource();
                        }
                        mListtMtx.AddRow(1, -1);
                        mListtMtx.FlushToDataSource();
                        mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                        mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                    }
                    else
                    {
                        mListtMtx.Columns.Item("Choice").Cells.Item(mListtMtx.VisualRowCount).Click();
                        mListtMtx.SelectRow(mListtMtx.VisualRowCount, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException("LoadMatrixAddOrEmpty", ex);
            }
        }
        #region LINKED BUTTON
        private bool LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Opening the query form is the whole response to the linked button.
            log.Debug("LINKEDBUTTON_QUERYLKB_PRESSED_EVENT_AFTER");
            OpenQueryForm();
            return true;
        }
        #endregion
        private void OpenQueryForm()
        {
            log.Debug("OpenQuerForm");
            try
            {
                // The description is the query's name, as loaded from QName.
                var qryName = cQueryCmb.Selected.Description.ToString();

                string menus = SBO_Application.Menus.GetAsXML();

                var doc = new XmlDocument();
                doc.LoadXml(menus);
                // Looks for a Menu element whose String attribute equals the query name. A name
                // containing a single quote breaks the XPath, and the exception goes to
                // HandleException; if nothing matches, nothing opens.
                XmlNode menu = doc.SelectSingleNode($"//Menu[@String='{qryName}']");
                if (menu != null)
                {
                    var uuid = menu.Attributes.GetNamedItem("UniqueID").InnerText;
                    // Activates the found menu entry through its UniqueID.
                    SBO_Application.ActivateMenuItem(uuid);
                }
            }
            catch (Exception ex)
            {
                HandleException("Error opening SBO Query form", ex);
            }
        }

        #region OnFormClose
        private void OnFormClose()
        {
            // Only the modal marker is cleared here; the close route releases the COM references
            // afterwards.
            log.Debug("OnFormClose");
            ClearModal();
        }
        #endregion

        #region ClearModal
        private void ClearModal()
        {
            //Clear Modal
            ManageChild childclass = ManageChild.GetInstance();
            // Empties the marker that SetAsModal set.
            childclass.sgMenuEntityForm = "";
        }
        #endregion
        public Boolean MATRIX_PARMTX_MATRIX_CHECBOX_CLICK_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            
            // Sets DValLst to "N" on every row except the clicked one, which keeps whatever value
            // the click left there, so at most one entry stays flagged. Example: clicking row 2 of
            // 4 resets data rows 0, 2 and 3.
            log.Debug("MATRIX_PARMTX_MATRIX_CHECBOX_CLICK_EVENT_AFTER");
            int iRow = 0;
            try
            {
                SboForm.Freeze(true);
                mListtMtx.FlushToDataSource();
                iRow = pVal.Row;
                for (int i = 0; i < dDTMTX.Rows.Count; i++)
                {
                    if (i != iRow-1)
                    {
                        dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, i, "N");
                    }
                }
                mListtMtx.LoadFromDataSource();
                if (iRow > 0)
                {
                    mListtMtx.SelectRow(iRow, true, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Unable to clear all selected default values", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        private void UpDownListParamEntry(string actionUpDown)
        {
            // Swaps the Choice, Text and DValLst values of the highlighted entry with its
            // neighbour, then highlights the neighbour's position and sets update mode. Moving up
            // needs row 2 or later, and moving down needs a row before the last one.
            log.Debug("UpDownListParamEntry");
            int iRow = 0;
            string sChoice = string.Empty;
            string sText = string.Empty;
            string sDValueLst = string.Empty;
            string sNumb = string.Empty;
            string sUseId = string.Empty;
            bool bIsDone = false;
            int iMoveTo = 0;
            int iRowToSel = 0;
            try
            {
                mListtMtx.FlushToDataSource();
                iRow = mListtMtx.GetNextSelectedRow(0);
                // Example: for Up with row 3 highlighted, data rows 2 and 1 are swapped and matrix
                // row 2 is highlighted. For Down with row 3 of 5, data rows 2 and 3 are swapped
                // and row 4 is highlighted.
                if (actionUpDown == "Up" && iRow > 1 && mListtMtx.VisualRowCount > 1 && iRow <= mListtMtx.VisualRowCount)
                {
                    bIsDone = true;
                    iMoveTo = 1;
                    iRowToSel = 2;
                }
                else if (actionUpDown == "Down" && iRow > 0 && iRow < mListtMtx.VisualRowCount)
                {
                    bIsDone = true;
                    iMoveTo = 1;
                    iRowToSel = 0;
                }
                if (bIsDone)
                {
                    SboForm.Freeze(true);

                    // iRow - iMoveTo is the 0-based index of the highlighted entry, and iRow -
                    // iRowToSel is its neighbour: the row above for Up and the row below for Down.
                    sChoice = dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, iRow - iMoveTo).ToString();
                    sText = dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, iRow - iMoveTo).ToString();
                    sDValueLst = dDTMTX.GetValue(DATACOLUMN_DTMTX_DVALLST, iRow - iMoveTo).ToString();

                    dDTMTX.SetValue(DATACOLUMN_DTMTX_CHOICE, iRow - iMoveTo, dDTMTX.GetValue(DATACOLUMN_DTMTX_CHOICE, iRow - iRowToSel).ToString());
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_TEXT, iRow - iMoveTo, dDTMTX.GetValue(DATACOLUMN_DTMTX_TEXT, iRow - iRowToSel).ToString());
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, iRow - iMoveTo, dDTMTX.GetValue(DATACOLUMN_DTMTX_DVALLST, iRow - iRowToSel).ToString());
                    
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_CHOICE, iRow - iRowToSel, sChoice);
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_TEXT, iRow - iRowToSel, sText);
                    dDTMTX.SetValue(DATACOLUMN_DTMTX_DVALLST, iRow - iRowToSel, sDValueLst);
                    mListtMtx.LoadFromDataSource();
                    if (actionUpDown == "Up")
                    {
                        mListtMtx.SelectRow(iRow - iMoveTo, true, false);
                    }
                    else
                    {
                        mListtMtx.SelectRow(iRow + iMoveTo, true, false);
                    }
                    // The changed order counts as an edit, so button 1 will save it.
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
            catch (Exception ex)
            {
                HandleException("Unable to change the List Entry order - up/down.", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion
    }
}
