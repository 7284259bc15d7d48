/*
 * Drives the form for creating and editing a portal collection: header fields, per-language
 * details, display template properties, smart filters, a manual product list and storefronts.
 * InitializeObject creates and registers the form, LoadScreen binds every control, and
 * PopulateControls fills the combos from the database, catalog and template services.
 * LoadCollectionData then fills the form from a stored collection. Per-language text is kept in
 * CollectionDetailsCache and swapped in and out of the shared user data sources as the language
 * combo changes. Pressing button 1 validates the form, copies its state into the PortalCollection
 * and adds or updates it; child forms call back through the public methods.
 */
namespace melriNex.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using log4net;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using melreTro;
    using melriNex.Objects;
    using melriNex.Objects.B2B;
    using melriNex.Forms.B1Forms.Interfaces;
    using melriNex.Helpers;
    using melriNex.Utils;
    using welnoTra.BLL.Objects;
    using welnoTra.BLL.Objects.B2B;
    using welnoTra.BLL.Objects.RestClients;

    /// <summary>
    /// Other forms can open this one for an existing collection through the ICFLQueryNew members
    /// Initialize and PopulateControls(father, linkVal). The public callbacks let child forms push
    /// filters, products and storefronts back into this form.
    /// </summary>
    public class ZEDS_CollectionDetails : v33ParentSboForm, ICFLQueryNew
    {
        #region Constants
        /// <summary>
        /// Assigned to FormXMLFile before the base initialisation; the same text is the form type
        /// that gets registered.
        /// </summary>
        public const string FORM_ID = "ZEDS_CollectionDetails";

        /// <summary>
        /// LoadTemplateComboChoices splits this list on commas and offers a template when any of
        /// the template's own comma-separated contexts equals one entry exactly. For example, a
        /// context of "Search,Product" matches on "Search". The comparison is ordinal, so "search"
        /// would not match.
        /// </summary>
        private const string TEMPLATECONTEXT = "Collection,Search"; // Collection,Search

        // DT_PRODUCT
        private const string DATATABLE_DT_PRODUCT = "DT_PRODUCT";
        /// <summary>
        /// The product grid columns are filled by LoadCollectionProducts, AddWebProductsToGrid and
        /// AddWebProduct. SetCollectionProducts reads them back into the collection at save time.
        /// </summary>
        private const string DATACOLUMN_DT_PRODUCT_PRODUCTCODE = "ProductCode";
        private const string DATACOLUMN_DT_PRODUCT_PRODUCTNAME = "ProductName";

        // DT_SMFLTR
        private const string DATATABLE_DT_SMFLTR = "DT_SMFLTR";
        /// <summary>
        /// The Field column holds the IndexedField FriendlyName shown to the user, not the internal
        /// FieldName. SetCollectionSmartFilter maps it back through sortFields when saving.
        /// </summary>
        private const string DATACOLUMN_DT_SMFLTR_FIELD = "Field";
        private const string DATACOLUMN_DT_SMFLTR_CONDITION = "Condition";
        private const string DATACOLUMN_DT_SMFLTR_VALUE = "Value";

        // DT_TMPPROP
        private const string DATATABLE_DT_TMPPROP = "DT_TMPPROP";
        private const string DATACOLUMN_DT_TMPPROP_PROPERTY = "Property";
        private const string DATACOLUMN_DT_TMPPROP_VALUE = "Value";
        /// <summary>
        /// Holds the TemplateDataTypes value as an integer. The column is hidden by giving it width
        /// 0, and LoadEditForm reads it to choose the editor type.
        /// </summary>
        private const string DATACOLUMN_DT_TMPPROP_DATATYPE = "DataType";

        // Userdatasource
        private const string USERDATASOURCE_NAME = "Name";
        private const string USERDATASOURCE_LANGUAGE = "language";
        private const string USERDATASOURCE_WEBNAME = "WebName";
        private const string USERDATASOURCE_HELPTEXT = "HelpText";
        private const string USERDATASOURCE_DESC = "Desc";
        private const string USERDATASOURCE_TEMPLATE = "Template";
        /// <summary>
        /// Bound to the default sort combo, whose values are IndexedField FieldName strings.
        /// </summary>
        private const string USERDATASOURCE_DEFSORT = "DefSort";
        /// <summary>
        /// Holds the integer string of a PortalCollectionSortOrder, produced by
        /// CollectionSortOrderToIntString.
        /// </summary>
        private const string USERDATASOURCE_SORTTYPE = "SortType";
        /// <summary>
        /// "1" means match Any filter. SetCollectionSmartFilter treats any other value as All, and
        /// LoadCollectionSmartFilter writes "2" for All.
        /// </summary>
        private const string USERDATASOURCE_FLTCONDS = "FltConds";
        /// <summary>
        /// Holds "Y" or "N"; SetCollectionHeader treats only a trimmed "Y" as active.
        /// </summary>
        private const string USERDATASOURCE_ACTIVE = "Active";
        private const string USERDATASOURCE_STOREF = "StoreF";
        /// <summary>
        /// Holds the integer string of a PortalCollectionType. SetCollectionType compares it
        /// against the Smart and Manual strings to decide which widgets are visible.
        /// </summary>
        private const string USERDATASOURCE_COLTYPE = "ColType";
        private const string USERDATASOURCE_IMAGE = "Image";

        // Controls
        private const string BUTTON_1 = "1";
        private const string BUTTON_2 = "2";
        private const string EDITTEXT_EDCOLNAME = "edColName";
        private const string STATICTEXT_LBCOLNAME = "lbColName";
        private const string COMBOBOX_CBLANG = "cbLang";
        private const string STATICTEXT_STLANG = "stLang";
        private const string EDITTEXT_EDWEBNAME = "edWebName";
        private const string STATICTEXT_STWEBNAME = "stWebName";
        private const string STATICTEXT_STHELPTXT = "stHelpTxt";
        private const string STATICTEXT_STDESC = "stDesc";
        private const string STATICTEXT_STCOLIMG = "stColImg";
        private const string EDITTEXT_EDHELPTXT = "edHelpTxt";
        private const string EDITTEXT_EDDESC = "edDesc";
        private const string EDITTEXT_EDCOLIMG = "edColImg";
        private const string LINKEDBUTTON_EDDESC = "lnkEdDesc";
        private const string LINKEDBUTTON_EDIMG = "lnkEdImg";
        private const string COMBOBOX_CBTEMPL = "cbTempl";
        private const string STATICTEXT_STTEMPL = "stTempl";
        private const string STATICTEXT_STTMPPROP = "stTmpProp";
        private const string GRID_GRTMPPROP = "grTmpProp";
        private const string COMBOBOX_CBDEFSORT = "cbDefSort";
        private const string STATICTEXT_STDEFSORT = "stDefSort";
        private const string OPTIONBTN_OPTASC = "optAsc";
        private const string OPTIONBTN_OPTDESC = "optDesc";
        private const string STATICTEXT_STCOLTYPE = "stColType";
        private const string OPTIONBTN_OPTSMART = "optSmart";
        private const string OPTIONBTN_OPTMANUAL = "optManual";
        private const string OPTIONBTN_OPTRESULT = "optResult";
        private const string FOLDER_FLDPROP = "PropFld";
        private const string STATICTEXT_STFILTERS = "stFilters";
        private const string GRID_GRFILTERS = "grFilters";
        private const string PICTUREBOX_PICREMFLT = "picRemFlt";
        private const string PICTUREBOX_PICADDFLT = "picAddFlt";
        private const string STATICTEXT_STFLTMATCH = "stFltMatch";
        private const string OPTIONBTN_OPTANYCND = "optAnyCnd";
        private const string OPTIONBTN_OPTALLCND = "optAllCnd";
        private const string BUTTON_BTVWPRODS = "btVwProds";
        private const string CHECKBOX_CKACTIVE = "ckActive";
        private const string STATICTEXT_STSTOREF = "stStoreF";
        private const string EDITTEXT_EDSTOREF = "edStoreF";
        private const string LINKEDBUTTON_LNKSTOREF = "lnkStoreF";
        private const string STATICTEXT_STPRODUCT = "stProduct";
        private const string PICTUREBOX_PICREMPRO = "picRemPro";
        private const string PICTUREBOX_PICADDPRO = "picAddPro";
        private const string GRID_GRPRODUCT = "grProduct";
        private const string BUTTON_BTADDPROD = "btAddProd";
        #endregion

        // Forms DataTable
        private DataTable dDT_PRODUCT;
        private DataTable dDT_SMFLTR;
        private DataTable dDT_TMPPROP;
        private Item itmFolderDS;
        private UserDataSource uFolderDS;
        private Item itmName;
        private UserDataSource uName;
        private Item itmlanguage;
        private UserDataSource ulanguage;
        private Item itmWebName;
        private UserDataSource uWebName;
        private Item itmHelpText;
        private UserDataSource uHelpText;
        private Item itmDesc;
        private UserDataSource uDesc;
        private Item itmTemplate;
        private UserDataSource uTemplate;
        private Item itmDefSort;
        private UserDataSource uDefSort;
        private Item itmSortType;
        private UserDataSource uSortType;
        private Item itmFltConds;
        private UserDataSource uFltConds;
        private Item itmActive;
        private UserDataSource uActive;
        private Item itmStoreF;
        private UserDataSource uStoreF;
        private Item itmColType;
        private UserDataSource uColType;
        private Item itmImage;
        private UserDataSource uImage;
        private UserDataSource uPrdToAdd;

        //Controls
        private Item itm1;
        private Button b1;
        private Item itm2;
        private Button b2;
        private Item itmedColName;
        private EditText eedColName;
        private Item itmlbColName;
        private StaticText slbColName;
        private Item itmcbLang;
        private ComboBox ccbLang;
        private Item itmstLang;
        private StaticText sstLang;
        private Item itmedWebName;
        private EditText eedWebName;
        private Item itmstWebName;
        private StaticText sstWebName;
        private Item itmstHelpTxt;
        private StaticText sstHelpTxt;
        private Item itmstDesc;
        private StaticText sstDesc;
        private Item itmstColImg;
        private StaticText sstColImg;
        private Item itmedHelpTxt;
        private EditText eedHelpTxt;
        private Item itmedDesc;
        private EditText eedDesc;
        private Item itmedColImg;
        private EditText eedColImg;
        private Item itmlbtnEdDesc;
        private LinkedButton lbtnEdDesc;
        private Item itmlbtnEdImg;
        private LinkedButton lbtnEdImg;
        private Item itmcbTempl;
        private ComboBox ccbTempl;
        private Item itmstTempl;
        private StaticText sstTempl;
        private Item itmstTmpProp;
        private StaticText sstTmpProp;
        private Item itmgrTmpProp;
        private Grid ggrTmpProp;
        private Item itmcbDefSort;
        private ComboBox ccbDefSort;
        private Item itmstDefSort;
        private StaticText sstDefSort;
        private Item itmoptAsc;
        private OptionBtn ooptAsc;
        private Item itmoptDesc;
        private OptionBtn ooptDesc;
        private Item itmstColType;
        private StaticText sstColType;
        private Item itmoptSmart;
        private OptionBtn ooptSmart;
        private Item itmoptManual;
        private OptionBtn ooptManual;
        private Item itmoptResult;
        private OptionBtn ooptResult;
        private Item itmfldProp;
        private Folder ffldProp;
        private Item itmstFilters;
        private StaticText sstFilters;
        private Item itmgrFilters;
        private Grid ggrFilters;
        private Item itmpicRemFlt;
        private PictureBox ppicRemFlt;
        private Item itmpicAddFlt;
        private PictureBox ppicAddFlt;
        private Item itmstFltMatch;
        private StaticText sstFltMatch;
        private Item itmoptAnyCnd;
        private OptionBtn ooptAnyCnd;
        private Item itmoptAllCnd;
        private OptionBtn ooptAllCnd;
        private Item itmbtVwProds;
        private Button bbtVwProds;
        private Item itmckActive;
        private CheckBox cckActive;
        private Item itmstStoreF;
        private StaticText sstStoreF;
        private Item itmedStoreF;
        private EditText eedStoreF;
        private Item itmlnkStoreF;
        private LinkedButton llnkStoreF;
        private Item itmstProduct;
        private StaticText sstProduct;
        private Item itmpicRemPro;
        private PictureBox ppicRemPro;
        private Item itmpicAddPro;
        private PictureBox ppicAddPro;
        private Item itmgrProduct;
        private Grid ggrProduct;

        /// <summary>
        /// Loaded once in PopulateControls from the catalog service. IndexedFields supplies the
        /// sortable entries for the default sort combo and the FieldName to FriendlyName mapping
        /// used for filters.
        /// </summary>
        private SortFieldInfo sortFields;

        /// <summary>
        /// Set by the ICFLQueryNew PopulateControls overload. When it is present, CloseMe reloads
        /// it instead of parentForm.
        /// </summary>
        private IMenuFather _father;
        /// <summary>
        /// Points at the data source that SetHTMLDesc writes the portal viewer's result into:
        /// uImage for the image link and uDesc for the description link. SetHTMLDesc clears it
        /// after each callback.
        /// </summary>
        private UserDataSource udSignalControl;
        /// <summary>
        /// Backing list for CollectionDetailsCache, which creates it on first access.
        /// </summary>
        private List<PortalCollectionDetail> _colectionDetails;
        /// <summary>
        /// The filter grid row being edited. ShowCollectionFilterFormForEdit sets it on a
        /// double-click, and UpdateSmartFilter writes the edited filter back into it.
        /// </summary>
        private int iFilterEditRow = -1;
        /// <summary>
        /// The field value captured just before the portal viewer opens. SetHTMLDesc compares the
        /// returned value with it to decide whether the form becomes dirty.
        /// </summary>
        private string _portalViewerCache = string.Empty;
        /// <summary>
        /// The language whose details the edit fields currently show. UpdateCollectionDetailsCache
        /// writes the fields back into the cache entry for this language.
        /// </summary>
        private string _localeCache = string.Empty;
        /// <summary>
        /// Code of the loaded collection. ValidateFields skips the unique-name check while the name
        /// still equals it, and puts the name back to it when a duplicate is entered.
        /// </summary>
        private string _collectionCode = string.Empty;

        public ZEDS_CollectionDetails()
        {
        }

        /// <summary>
        /// The order matters. FormXMLFile must be set before the base call, SboForm only exists
        /// after the base call, and LoadScreen needs the live form to look up its items.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_CollectionDetails Form.");
            this.FormXMLFile = ZEDS_CollectionDetails.FORM_ID;
            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.TypeEx, FormUID);
            string ns = this.GetType().Namespace;
            // The namespace has ".Forms" (6 characters) cut out, so "melriNex.Forms" becomes
            // "melriNex" and the form is registered under "<UniqueID>;melriNex". If the namespace
            // ever lacks ".Forms", IndexOf returns -1 and Remove throws.
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // The key is the form's UniqueID joined by a semicolon to the trimmed namespace, for
            // example "<UniqueID>;melriNex".
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + ns, this);
            this.LoadScreen();
        }

        /// <summary>
        /// Looks up each data table, user data source and item by its ID and casts Specific to the
        /// expected control type. An ID missing from the form layout, or a control of another type,
        /// makes these lookups fail before PopulateControls runs.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_CollectionDetails screen items.");
            this.dDT_PRODUCT = SboForm.DataSources.DataTables.Item(DATATABLE_DT_PRODUCT);
            this.dDT_SMFLTR = SboForm.DataSources.DataTables.Item(DATATABLE_DT_SMFLTR);
            this.dDT_TMPPROP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_TMPPROP);
            this.uName = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAME);
            this.ulanguage = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LANGUAGE);
            this.uWebName = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBNAME);
            this.uHelpText = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_HELPTEXT);
            this.uDesc = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DESC);
            this.uTemplate = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TEMPLATE);
            this.uDefSort = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_DEFSORT);
            this.uSortType = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_SORTTYPE);
            this.uFltConds = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FLTCONDS);
            this.uActive = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACTIVE);
            this.uStoreF = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_STOREF);
            this.uColType = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_COLTYPE);
            this.uImage = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_IMAGE);

            this.itm1 = this.SboForm.Items.Item(BUTTON_1);
            this.b1 = (Button)itm1.Specific;

            this.itm2 = this.SboForm.Items.Item(BUTTON_2);
            this.b2 = (Button)itm2.Specific;

            this.itmedColName = this.SboForm.Items.Item(EDITTEXT_EDCOLNAME);
            this.eedColName = (EditText)itmedColName.Specific;

            this.itmlbColName = this.SboForm.Items.Item(STATICTEXT_LBCOLNAME);
            this.slbColName = (StaticText)itmlbColName.Specific;

            this.itmcbLang = this.SboForm.Items.Item(COMBOBOX_CBLANG);
            this.ccbLang = (ComboBox)itmcbLang.Specific;

            this.itmstLang = this.SboForm.Items.Item(STATICTEXT_STLANG);
            this.sstLang = (StaticText)itmstLang.Specific;

            this.itmedWebName = this.SboForm.Items.Item(EDITTEXT_EDWEBNAME);
            this.eedWebName = (EditText)itmedWebName.Specific;

            this.itmstWebName = this.SboForm.Items.Item(STATICTEXT_STWEBNAME);
            this.sstWebName = (StaticText)itmstWebName.Specific;

            this.itmstHelpTxt = this.SboForm.Items.Item(STATICTEXT_STHELPTXT);
            this.sstHelpTxt = (StaticText)itmstHelpTxt.Specific;

            this.itmstDesc = this.SboForm.Items.Item(STATICTEXT_STDESC);
            this.sstDesc = (StaticText)itmstDesc.Specific;

            this.itmstColImg = this.SboForm.Items.Item(STATICTEXT_STCOLIMG);
            this.sstColImg = (StaticText)itmstColImg.Specific;

            this.itmedHelpTxt = this.SboForm.Items.Item(EDITTEXT_EDHELPTXT);
            this.eedHelpTxt = (EditText)itmedHelpTxt.Specific;

            this.itmedDesc = this.SboForm.Items.Item(EDITTEXT_EDDESC);
            this.eedDesc = (EditText)itmedDesc.Specific;

            this.itmedColImg = this.SboForm.Items.Item(EDITTEXT_EDCOLIMG);
            this.eedColImg = (EditText)itmedColImg.Specific;

            this.itmlbtnEdDesc = this.SboForm.Items.Item(LINKEDBUTTON_EDDESC);
            this.lbtnEdDesc = (LinkedButton)itmlbtnEdDesc.Specific;

            this.itmlbtnEdImg = this.SboForm.Items.Item(LINKEDBUTTON_EDIMG);
            this.lbtnEdImg = (LinkedButton)itmlbtnEdImg.Specific;

            this.itmcbTempl = this.SboForm.Items.Item(COMBOBOX_CBTEMPL);
            this.ccbTempl = (ComboBox)itmcbTempl.Specific;

            this.itmstTempl = this.SboForm.Items.Item(STATICTEXT_STTEMPL);
            this.sstTempl = (StaticText)itmstTempl.Specific;

            this.itmstTmpProp = this.SboForm.Items.Item(STATICTEXT_STTMPPROP);
            this.sstTmpProp = (StaticText)itmstTmpProp.Specific;

            this.itmgrTmpProp = this.SboForm.Items.Item(GRID_GRTMPPROP);
            this.ggrTmpProp = (Grid)itmgrTmpProp.Specific;

            this.itmcbDefSort = this.SboForm.Items.Item(COMBOBOX_CBDEFSORT);
            this.ccbDefSort = (ComboBox)itmcbDefSort.Specific;

            this.itmstDefSort = this.SboForm.Items.Item(STATICTEXT_STDEFSORT);
            this.sstDefSort = (StaticText)itmstDefSort.Specific;

            this.itmoptAsc = this.SboForm.Items.Item(OPTIONBTN_OPTASC);
            this.ooptAsc = (OptionBtn)itmoptAsc.Specific;

            this.itmoptDesc = this.SboForm.Items.Item(OPTIONBTN_OPTDESC);
            this.ooptDesc = (OptionBtn)itmoptDesc.Specific;

            this.itmstColType = this.SboForm.Items.Item(STATICTEXT_STCOLTYPE);
            this.sstColType = (StaticText)itmstColType.Specific;

            this.itmoptSmart = this.SboForm.Items.Item(OPTIONBTN_OPTSMART);
            this.ooptSmart = (OptionBtn)itmoptSmart.Specific;

            this.itmoptManual = this.SboForm.Items.Item(OPTIONBTN_OPTMANUAL);
            this.ooptManual = (OptionBtn)itmoptManual.Specific;

            this.itmoptResult = this.SboForm.Items.Item(OPTIONBTN_OPTRESULT);
            this.ooptResult = (OptionBtn)itmoptResult.Specific;

            this.itmfldProp = this.SboForm.Items.Item(FOLDER_FLDPROP);
            this.ffldProp = (Folder)itmfldProp.Specific;

            this.itmstFilters = this.SboForm.Items.Item(STATICTEXT_STFILTERS);
            this.sstFilters = (StaticText)itmstFilters.Specific;

            this.itmgrFilters = this.SboForm.Items.Item(GRID_GRFILTERS);
            this.ggrFilters = (Grid)itmgrFilters.Specific;

            this.itmpicRemFlt = this.SboForm.Items.Item(PICTUREBOX_PICREMFLT);
            this.ppicRemFlt = (PictureBox)itmpicRemFlt.Specific;

            this.itmpicAddFlt = this.SboForm.Items.Item(PICTUREBOX_PICADDFLT);
            this.ppicAddFlt = (PictureBox)itmpicAddFlt.Specific;

            this.itmstFltMatch = this.SboForm.Items.Item(STATICTEXT_STFLTMATCH);
            this.sstFltMatch = (StaticText)itmstFltMatch.Specific;

            this.itmoptAnyCnd = this.SboForm.Items.Item(OPTIONBTN_OPTANYCND);
            this.ooptAnyCnd = (OptionBtn)itmoptAnyCnd.Specific;

            this.itmoptAllCnd = this.SboForm.Items.Item(OPTIONBTN_OPTALLCND);
            this.ooptAllCnd = (OptionBtn)itmoptAllCnd.Specific;

            this.itmbtVwProds = this.SboForm.Items.Item(BUTTON_BTVWPRODS);
            this.bbtVwProds = (Button)itmbtVwProds.Specific;

            this.itmckActive = this.SboForm.Items.Item(CHECKBOX_CKACTIVE);
            this.cckActive = (CheckBox)itmckActive.Specific;

            this.itmstStoreF = this.SboForm.Items.Item(STATICTEXT_STSTOREF);
            this.sstStoreF = (StaticText)itmstStoreF.Specific;

            this.itmedStoreF = this.SboForm.Items.Item(EDITTEXT_EDSTOREF);
            this.eedStoreF = (EditText)itmedStoreF.Specific;

            this.itmlnkStoreF = this.SboForm.Items.Item(LINKEDBUTTON_LNKSTOREF);
            this.llnkStoreF = (LinkedButton)itmlnkStoreF.Specific;

            this.itmstProduct = this.SboForm.Items.Item(STATICTEXT_STPRODUCT);
            this.sstProduct = (StaticText)itmstProduct.Specific;

            this.itmpicRemPro = this.SboForm.Items.Item(PICTUREBOX_PICREMPRO);
            this.ppicRemPro = (PictureBox)itmpicRemPro.Specific;

            this.itmpicAddPro = this.SboForm.Items.Item(PICTUREBOX_PICADDPRO);
            this.ppicAddPro = (PictureBox)itmpicAddPro.Specific;

            this.itmgrProduct = this.SboForm.Items.Item(GRID_GRPRODUCT);
            this.ggrProduct = (Grid)itmgrProduct.Specific;

            // Runs last because it uses the controls and data sources bound above.
            this.PopulateControls();
        }

        /// <summary>
        /// Releases the COM wrapper held by each field and then nulls the field. The null checks
        /// make a second call harmless. HANDLE_ITEM_EVENT_AFTER calls it on form close, after
        /// OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_CollectionDetails screen items.");
            if (this.dDT_PRODUCT != null)
            {
                Marshal.ReleaseComObject(this.dDT_PRODUCT);
                this.dDT_PRODUCT = null;
            }

            if (this.dDT_SMFLTR != null)
            {
                Marshal.ReleaseComObject(this.dDT_SMFLTR);
                this.dDT_SMFLTR = null;
            }

            if (this.dDT_TMPPROP != null)
            {
                Marshal.ReleaseComObject(this.dDT_TMPPROP);
                this.dDT_TMPPROP = null;
            }

            if (this.itmFolderDS != null)
            {
                Marshal.ReleaseComObject(this.itmFolderDS);
                this.itmFolderDS = null;
            }

            if (this.uFolderDS != null)
            {
                Marshal.ReleaseComObject(this.uFolderDS);
                this.uFolderDS = null;
            }

            if (this.itmName != null)
            {
                Marshal.ReleaseComObject(this.itmName);
                this.itmName = null;
            }

            if (this.uName != null)
            {
                Marshal.ReleaseComObject(this.uName);
                this.uName = null;
            }

            if (this.itmlanguage != null)
            {
                Marshal.ReleaseComObject(this.itmlanguage);
                this.itmlanguage = null;
            }

            if (this.ulanguage != null)
            {
                Marshal.ReleaseComObject(this.ulanguage);
                this.ulanguage = null;
            }

            if (this.itmWebName != null)
            {
                Marshal.ReleaseComObject(this.itmWebName);
                this.itmWebName = null;
            }

            if (this.uWebName != null)
            {
                Marshal.ReleaseComObject(this.uWebName);
                this.uWebName = null;
            }

            if (this.itmHelpText != null)
            {
                Marshal.ReleaseComObject(this.itmHelpText);
                this.itmHelpText = null;
            }

            if (this.uHelpText != null)
            {
                Marshal.ReleaseComObject(this.uHelpText);
                this.uHelpText = null;
            }

            if (this.itmDesc != null)
            {
                Marshal.ReleaseComObject(this.itmDesc);
                this.itmDesc = null;
            }

            if (this.uDesc != null)
            {
                Marshal.ReleaseComObject(this.uDesc);
                this.uDesc = null;
            }

            if (this.itmTemplate != null)
            {
                Marshal.ReleaseComObject(this.itmTemplate);
                this.itmTemplate = null;
            }

            if (this.uTemplate != null)
            {
                Marshal.ReleaseComObject(this.uTemplate);
                this.uTemplate = null;
            }

            if (this.itmDefSort != null)
            {
                Marshal.ReleaseComObject(this.itmDefSort);
                this.itmDefSort = null;
            }

            if (this.uDefSort != null)
            {
                Marshal.ReleaseComObject(this.uDefSort);
                this.uDefSort = null;
            }

            if (this.itmSortType != null)
            {
                Marshal.ReleaseComObject(this.itmSortType);
                this.itmSortType = null;
            }

            if (this.uSortType != null)
            {
                Marshal.ReleaseComObject(this.uSortType);
                this.uSortType = null;
            }

            if (this.itmFltConds != null)
            {
                Marshal.ReleaseComObject(this.itmFltConds);
                this.itmFltConds = null;
            }

            if (this.uFltConds != null)
            {
                Marshal.ReleaseComObject(this.uFltConds);
                this.uFltConds = null;
            }

            if (this.itmActive != null)
            {
                Marshal.ReleaseComObject(this.itmActive);
                this.itmActive = null;
            }

            if (this.uActive != null)
            {
                Marshal.ReleaseComObject(this.uActive);
                this.uActive = null;
            }

            if (this.itmStoreF != null)
            {
                Marshal.ReleaseComObject(this.itmStoreF);
                this.itmStoreF = null;
            }

            if (this.uStoreF != null)
            {
                Marshal.ReleaseComObject(this.uStoreF);
                this.uStoreF = null;
            }

            if (this.itmColType != null)
            {
                Marshal.ReleaseComObject(this.itmColType);
                this.itmColType = null;
            }

            if (this.uColType != null)
            {
                Marshal.ReleaseComObject(this.uColType);
                this.uColType = null;
            }

            if (this.itmImage != null)
            {
                Marshal.ReleaseComObject(this.itmImage);
                this.itmImage = null;
            }

            if (this.uImage != null)
            {
                Marshal.ReleaseComObject(this.uImage);
                this.uImage = null;
            }

            if (this.itmFolderDS != null)
            {
                Marshal.ReleaseComObject(this.itmFolderDS);
                this.itmFolderDS = null;
            }

            if (this.uFolderDS != null)
            {
                Marshal.ReleaseComObject(this.uFolderDS);
                this.uFolderDS = null;
            }

            if (this.uPrdToAdd != null)
            {
                Marshal.ReleaseComObject(this.uPrdToAdd);
                this.uPrdToAdd = null;
            }

            if (this.itm1 != null)
            {
                Marshal.ReleaseComObject(this.itm1);
                this.itm1 = null;
            }

            if (this.b1 != null)
            {
                Marshal.ReleaseComObject(this.b1);
                this.b1 = null;
            }

            if (this.itm2 != null)
            {
                Marshal.ReleaseComObject(this.itm2);
                this.itm2 = null;
            }

            if (this.b2 != null)
            {
                Marshal.ReleaseComObject(this.b2);
                this.b2 = null;
            }

            if (this.itmedColName != null)
            {
                Marshal.ReleaseComObject(this.itmedColName);
                this.itmedColName = null;
            }

            if (this.eedColName != null)
            {
                Marshal.ReleaseComObject(this.eedColName);
                this.eedColName = null;
            }

            if (this.itmlbColName != null)
            {
                Marshal.ReleaseComObject(this.itmlbColName);
                this.itmlbColName = null;
            }

            if (this.slbColName != null)
            {
                Marshal.ReleaseComObject(this.slbColName);
                this.slbColName = null;
            }

            if (this.itmcbLang != null)
            {
                Marshal.ReleaseComObject(this.itmcbLang);
                this.itmcbLang = null;
            }

            if (this.ccbLang != null)
            {
                Marshal.ReleaseComObject(this.ccbLang);
                this.ccbLang = null;
            }

            if (this.itmstLang != null)
            {
                Marshal.ReleaseComObject(this.itmstLang);
                this.itmstLang = null;
            }

            if (this.sstLang != null)
            {
                Marshal.ReleaseComObject(this.sstLang);
                this.sstLang = null;
            }

            if (this.itmedWebName != null)
            {
                Marshal.ReleaseComObject(this.itmedWebName);
                this.itmedWebName = null;
            }

            if (this.eedWebName != null)
            {
                Marshal.ReleaseComObject(this.eedWebName);
                this.eedWebName = null;
            }

            if (this.itmstWebName != null)
            {
                Marshal.ReleaseComObject(this.itmstWebName);
                this.itmstWebName = null;
            }

            if (this.sstWebName != null)
            {
                Marshal.ReleaseComObject(this.sstWebName);
                this.sstWebName = null;
            }

            if (this.itmstHelpTxt != null)
            {
                Marshal.ReleaseComObject(this.itmstHelpTxt);
                this.itmstHelpTxt = null;
            }

            if (this.sstHelpTxt != null)
            {
                Marshal.ReleaseComObject(this.sstHelpTxt);
                this.sstHelpTxt = null;
            }

            if (this.itmstDesc != null)
            {
                Marshal.ReleaseComObject(this.itmstDesc);
                this.itmstDesc = null;
            }

            if (this.sstDesc != null)
            {
                Marshal.ReleaseComObject(this.sstDesc);
                this.sstDesc = null;
            }

            if (this.itmstColImg != null)
            {
                Marshal.ReleaseComObject(this.itmstColImg);
                this.itmstColImg = null;
            }

            if (this.sstColImg != null)
            {
                Marshal.ReleaseComObject(this.sstColImg);
                this.sstColImg = null;
            }

            if (this.itmedHelpTxt != null)
            {
                Marshal.ReleaseComObject(this.itmedHelpTxt);
                this.itmedHelpTxt = null;
            }

            if (this.eedHelpTxt != null)
            {
                Marshal.ReleaseComObject(this.eedHelpTxt);
                this.eedHelpTxt = null;
            }

            if (this.itmedDesc != null)
            {
                Marshal.ReleaseComObject(this.itmedDesc);
                this.itmedDesc = null;
            }

            if (this.eedDesc != null)
            {
                Marshal.ReleaseComObject(this.eedDesc);
                this.eedDesc = null;
            }

            if (this.itmedColImg != null)
            {
                Marshal.ReleaseComObject(this.itmedColImg);
                this.itmedColImg = null;
            }

            if (this.eedColImg != null)
            {
                Marshal.ReleaseComObject(this.eedColImg);
                this.eedColImg = null;
            }

            if (this.itmlbtnEdDesc != null)
            {
                Marshal.ReleaseComObject(this.itmlbtnEdDesc);
                this.itmlbtnEdDesc = null;
            }

            if (this.lbtnEdDesc != null)
            {
                Marshal.ReleaseComObject(this.lbtnEdDesc);
                this.lbtnEdDesc = null;
            }

            if (this.itmlbtnEdImg != null)
            {
                Marshal.ReleaseComObject(this.itmlbtnEdImg);
                this.itmlbtnEdImg = null;
            }

            if (this.lbtnEdImg != null)
            {
                Marshal.ReleaseComObject(this.lbtnEdImg);
                this.lbtnEdImg = null;
            }

            if (this.itmcbTempl != null)
            {
                Marshal.ReleaseComObject(this.itmcbTempl);
                this.itmcbTempl = null;
            }

            if (this.ccbTempl != null)
            {
                Marshal.ReleaseComObject(this.ccbTempl);
                this.ccbTempl = null;
            }

            if (this.itmstTempl != null)
            {
                Marshal.ReleaseComObject(this.itmstTempl);
                this.itmstTempl = null;
            }

            if (this.sstTempl != null)
            {
                Marshal.ReleaseComObject(this.sstTempl);
                this.sstTempl = null;
            }

            if (this.itmstTmpProp != null)
            {
                Marshal.ReleaseComObject(this.itmstTmpProp);
                this.itmstTmpProp = null;
            }

            if (this.sstTmpProp != null)
            {
                Marshal.ReleaseComObject(this.sstTmpProp);
                this.sstTmpProp = null;
            }

            if (this.itmgrTmpProp != null)
            {
                Marshal.ReleaseComObject(this.itmgrTmpProp);
                this.itmgrTmpProp = null;
            }

            if (this.ggrTmpProp != null)
            {
                Marshal.ReleaseComObject(this.ggrTmpProp);
                this.ggrTmpProp = null;
            }

            if (this.itmcbDefSort != null)
            {
                Marshal.ReleaseComObject(this.itmcbDefSort);
                this.itmcbDefSort = null;
            }

            if (this.ccbDefSort != null)
            {
                Marshal.ReleaseComObject(this.ccbDefSort);
                this.ccbDefSort = null;
            }

            if (this.itmstDefSort != null)
            {
                Marshal.ReleaseComObject(this.itmstDefSort);
                this.itmstDefSort = null;
            }

            if (this.sstDefSort != null)
            {
                Marshal.ReleaseComObject(this.sstDefSort);
                this.sstDefSort = null;
            }

            if (this.itmoptAsc != null)
            {
                Marshal.ReleaseComObject(this.itmoptAsc);
                this.itmoptAsc = null;
            }

            if (this.ooptAsc != null)
            {
                Marshal.ReleaseComObject(this.ooptAsc);
                this.ooptAsc = null;
            }

            if (this.itmoptDesc != null)
            {
                Marshal.ReleaseComObject(this.itmoptDesc);
                this.itmoptDesc = null;
            }

            if (this.ooptDesc != null)
            {
                Marshal.ReleaseComObject(this.ooptDesc);
                this.ooptDesc = null;
            }

            if (this.itmstColType != null)
            {
                Marshal.ReleaseComObject(this.itmstColType);
                this.itmstColType = null;
            }

            if (this.sstColType != null)
            {
                Marshal.ReleaseComObject(this.sstColType);
                this.sstColType = null;
            }

            if (this.itmoptSmart != null)
            {
                Marshal.ReleaseComObject(this.itmoptSmart);
                this.itmoptSmart = null;
            }

            if (this.ooptSmart != null)
            {
                Marshal.ReleaseComObject(this.ooptSmart);
                this.ooptSmart = null;
            }

            if (this.itmoptManual != null)
            {
                Marshal.ReleaseComObject(this.itmoptManual);
                this.itmoptManual = null;
            }

            if (this.ooptManual != null)
            {
                Marshal.ReleaseComObject(this.ooptManual);
                this.ooptManual = null;
            }

            if (this.itmoptResult != null)
            {
                Marshal.ReleaseComObject(this.itmoptResult);
                this.itmoptResult = null;
            }

            if (this.ooptResult != null)
            {
                Marshal.ReleaseComObject(this.ooptResult);
                this.ooptResult = null;
            }

            if (this.itmstFilters != null)
            {
                Marshal.ReleaseComObject(this.itmstFilters);
                this.itmstFilters = null;
            }

            if (this.sstFilters != null)
            {
                Marshal.ReleaseComObject(this.sstFilters);
                this.sstFilters = null;
            }

            if (this.itmgrFilters != null)
            {
                Marshal.ReleaseComObject(this.itmgrFilters);
                this.itmgrFilters = null;
            }

            if (this.ggrFilters != null)
            {
                Marshal.ReleaseComObject(this.ggrFilters);
                this.ggrFilters = null;
            }

            if (this.itmpicRemFlt != null)
            {
                Marshal.ReleaseComObject(this.itmpicRemFlt);
                this.itmpicRemFlt = null;
            }

            if (this.ppicRemFlt != null)
            {
                Marshal.ReleaseComObject(this.ppicRemFlt);
                this.ppicRemFlt = null;
            }

            if (this.itmpicAddFlt != null)
            {
                Marshal.ReleaseComObject(this.itmpicAddFlt);
                this.itmpicAddFlt = null;
            }

            if (this.ppicAddFlt != null)
            {
                Marshal.ReleaseComObject(this.ppicAddFlt);
                this.ppicAddFlt = null;
            }

            if (this.itmstFltMatch != null)
            {
                Marshal.ReleaseComObject(this.itmstFltMatch);
                this.itmstFltMatch = null;
            }

            if (this.sstFltMatch != null)
            {
                Marshal.ReleaseComObject(this.sstFltMatch);
                this.sstFltMatch = null;
            }

            if (this.itmoptAnyCnd != null)
            {
                Marshal.ReleaseComObject(this.itmoptAnyCnd);
                this.itmoptAnyCnd = null;
            }

            if (this.ooptAnyCnd != null)
            {
                Marshal.ReleaseComObject(this.ooptAnyCnd);
                this.ooptAnyCnd = null;
            }

            if (this.itmoptAllCnd != null)
            {
                Marshal.ReleaseComObject(this.itmoptAllCnd);
                this.itmoptAllCnd = null;
            }

            if (this.ooptAllCnd != null)
            {
                Marshal.ReleaseComObject(this.ooptAllCnd);
                this.ooptAllCnd = null;
            }

            if (this.itmbtVwProds != null)
            {
                Marshal.ReleaseComObject(this.itmbtVwProds);
                this.itmbtVwProds = null;
            }

            if (this.bbtVwProds != null)
            {
                Marshal.ReleaseComObject(this.bbtVwProds);
                this.bbtVwProds = null;
            }

            if (this.itmckActive != null)
            {
                Marshal.ReleaseComObject(this.itmckActive);
                this.itmckActive = null;
            }

            if (this.cckActive != null)
            {
                Marshal.ReleaseComObject(this.cckActive);
                this.cckActive = null;
            }

            if (this.itmstStoreF != null)
            {
                Marshal.ReleaseComObject(this.itmstStoreF);
                this.itmstStoreF = null;
            }

            if (this.sstStoreF != null)
            {
                Marshal.ReleaseComObject(this.sstStoreF);
                this.sstStoreF = null;
            }

            if (this.itmedStoreF != null)
            {
                Marshal.ReleaseComObject(this.itmedStoreF);
                this.itmedStoreF = null;
            }

            if (this.eedStoreF != null)
            {
                Marshal.ReleaseComObject(this.eedStoreF);
                this.eedStoreF = null;
            }

            if (this.itmlnkStoreF != null)
            {
                Marshal.ReleaseComObject(this.itmlnkStoreF);
                this.itmlnkStoreF = null;
            }

            if (this.llnkStoreF != null)
            {
                Marshal.ReleaseComObject(this.llnkStoreF);
                this.llnkStoreF = null;
            }

            if (this.itmstProduct != null)
            {
                Marshal.ReleaseComObject(this.itmstProduct);
                this.itmstProduct = null;
            }

            if (this.sstProduct != null)
            {
                Marshal.ReleaseComObject(this.sstProduct);
                this.sstProduct = null;
            }

            if (this.itmpicRemPro != null)
            {
                Marshal.ReleaseComObject(this.itmpicRemPro);
                this.itmpicRemPro = null;
            }

            if (this.ppicRemPro != null)
            {
                Marshal.ReleaseComObject(this.ppicRemPro);
                this.ppicRemPro = null;
            }

            if (this.itmpicAddPro != null)
            {
                Marshal.ReleaseComObject(this.itmpicAddPro);
                this.itmpicAddPro = null;
            }

            if (this.ppicAddPro != null)
            {
                Marshal.ReleaseComObject(this.ppicAddPro);
                this.ppicAddPro = null;
            }

            if (this.itmgrProduct != null)
            {
                Marshal.ReleaseComObject(this.itmgrProduct);
                this.itmgrProduct = null;
            }

            if (this.ggrProduct != null)
            {
                Marshal.ReleaseComObject(this.ggrProduct);
                this.ggrProduct = null;
            }
        }

        /// <summary>
        /// Logs the exception wrapped with the message, then builds one text from the message and
        /// every exception in the InnerException chain. For example, message "Error populating
        /// form" with an outer exception "A" and an inner "B" gives "Error populating form: A; B;
        /// ". The text goes to the status bar and to a modal message box.
        /// </summary>
        private void HandleException(string Message, System.Exception ex)
        {
            log.Error(new System.Exception(Message, ex));
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // The colon is added only when there is an exception, so a null ex yields the bare
            // message.
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }

            SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", string.Empty, string.Empty);
        }

        // Overridded Function for HANDLE_ITEM_EVENT_BEFORE
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");
            try
            {
                if (pVal.EventType != BoEventTypes.et_ITEM_PRESSED)
                {
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                    return;
                }

                // Pressed items not listed here, such as BUTTON_BTADDPROD, leave BubbleEvent
                // unchanged in the before phase.
                switch (pVal.ItemUID)
                {
                    case BUTTON_1:
                        BubbleEvent = this.BUTTON_1_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_2:
                        BubbleEvent = this.BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case BUTTON_BTVWPRODS:
                        BubbleEvent = this.BUTTON_BTVWPRODS_PRESSED_EVENT_BEFORE(pVal);
                        break;
                    case CHECKBOX_CKACTIVE:
                        BubbleEvent = this.CHECKBOX_CKACTIVE_PRESSED_EVENT_BEFORE(pVal);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event before", ex);
            }
        }

        // Overridded Function for HANDLE_ITEM_EVENT_AFTER
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                switch (pVal.EventType)
                {
                    case SAPbouiCOM.BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = this.BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_2:
                                BubbleEvent = this.BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTVWPRODS:
                                BubbleEvent = this.BUTTON_BTVWPRODS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case CHECKBOX_CKACTIVE:
                                BubbleEvent = this.CHECKBOX_CKACTIVE_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTADDPROD:
                                BubbleEvent = this.BUTTON_BTADDPROD_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }

                        break;
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
                        {
                            // The parent reload runs first; Release then drops this form's COM
                            // references.
                            OnFormClose();
                            Release();
                            BubbleEvent = true;
                        }

                        break;
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error in handle item event after", ex);
            }
        }

        /// <summary>
        /// The collection being edited. PopulateControls and LoadCollectionData replace it with a
        /// new instance. The filter, product and store handlers change it directly, while the
        /// header and details are copied in only by SetCollectionData at save.
        /// </summary>
        private PortalCollection _collection { get; set; }

        /// <summary>
        /// Chooses Add or Update when saving. It is cleared after a successful add and when the
        /// form is opened with a link value.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Remembers which property row LoadEditForm opened an editor for, so that
        /// SetTempPropertyValue writes to that row when the editor returns.
        /// </summary>
        private int selectedTemplatePropGridRow { get; set; }

        /// <summary>
        /// Holds every template returned by the service. The combo lists only the templates that
        /// match TEMPLATECONTEXT, but GetTemplateProperties searches this full list by FileName.
        /// </summary>
        public List<TemplateMeta> templateList { get; set; }
        /// <summary>
        /// The template whose fields are in the property grid. GetTemplateProperties reloads the
        /// grid only when the selected template is a different object from this one.
        /// </summary>
        public TemplateMeta currentTemplate { get; set; }
        /// <summary>
        /// Maps template FieldName to value for the language being shown; LoadCollectionDetails
        /// replaces it with that language's TemplateProperties. SetCollectionDetails passes this
        /// one dictionary with each language's detail.
        /// </summary>
        public Dictionary<string, object> templateProperties { get; set; }

        /// <summary>
        /// Holds one PortalCollectionDetail per language. Lookups use SingleOrDefault, so two
        /// entries with the same Language would make those lookups throw.
        /// </summary>
        private List<PortalCollectionDetail> CollectionDetailsCache
        {
            get
            {
                if (_colectionDetails == null)
                {
                    _colectionDetails = new List<PortalCollectionDetail>();
                }

                return _colectionDetails;
            }
        }

        public ZEDS_ManageCollections parentForm { get; set; }
        public ZEDS_WEBSTORE parentWebForm { get; set; }

        /// <summary>
        /// Runs the steps in this order: icons, language choices, template choices, and sort fields
        /// from the catalog service followed by the combo that needs them. Then come option groups,
        /// defaults, a new empty collection, grid layout and the user's language. Clicking the
        /// folder and then the name field shows the properties pane and puts focus on the name. The
        /// finally block unfreezes the form even after an error.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_CollectionDetails controls.");
            SAPbobsCOM.Recordset oRecSet = null;
            try
            {
                this.SboForm.Freeze(true);
                LoadIcons();
                LoadLocaleComboChoices(oRecSet);
                LoadTemplateComboChoices();
                var catalog = CatalogServiceUtils.InitService(this.SBO_Company);
                // This must run before LoadSortFieldComboChoices, which throws when sortFields is
                // null.
                this.sortFields = catalog.CollectionSortFieldList();
                LoadSortFieldComboChoices();
                SetOptionButtonGroups();
                SetDefaults();
                // A form opened without a link value edits this empty collection, and it is saved
                // as new when IsNew is set.
                _collection = new PortalCollection();
                ConfigureGrids();
                melriNex.Utils.LanageUtils.SetUserLanguage(this.SBO_Company, ccbLang, this.SelectedLanguage);
                itmfldProp.Click();
                eedColName.Item.Click();
            }
            catch (Exception ex)
            {
                this.HandleException("Error populating form", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
                if (oRecSet != null) Marshal.ReleaseComObject(oRecSet);
            }
        }

        private void ConfigureGrids()
        {
            this.ConfigureTemplatePropertiesGrid();
            this.ConfigureFilterGrid();
            this.ConfigureProductsGrid();
        }

        private void ConfigureProductsGrid()
        {
            // The row header column is narrowed to 16 pixels with a blank caption; the same is
            // done for the other two grids.
            this.ggrProduct.Columns.Item("RowsHeader").Width = 16;
            this.ggrProduct.Columns.Item("RowsHeader").TitleObject.Caption = " ";
            this.ggrProduct.Columns.Item(DATACOLUMN_DT_PRODUCT_PRODUCTCODE).Width = 221;
            this.ggrProduct.Columns.Item(DATACOLUMN_DT_PRODUCT_PRODUCTNAME).Width = 220;
        }

        private void ConfigureFilterGrid()
        {
            this.ggrFilters.Columns.Item("RowsHeader").Width = 16;
            this.ggrFilters.Columns.Item("RowsHeader").TitleObject.Caption = " ";
            this.ggrFilters.Columns.Item(DATACOLUMN_DT_SMFLTR_FIELD).Width = 160;
            this.ggrFilters.Columns.Item(DATACOLUMN_DT_SMFLTR_CONDITION).Width = 121;
            this.ggrFilters.Columns.Item("Value").Width = 160;
        }

        private void ConfigureTemplatePropertiesGrid()
        {
            this.ggrTmpProp.Columns.Item("RowsHeader").Width = 16;
            this.ggrTmpProp.Columns.Item("RowsHeader").TitleObject.Caption = " ";
            this.ggrTmpProp.Columns.Item(DATACOLUMN_DT_TMPPROP_PROPERTY).Width = 221;
            // A width of 0 hides the data type column but keeps its value in the table for
            // LoadEditForm.
            this.ggrTmpProp.Columns.Item(DATACOLUMN_DT_TMPPROP_DATATYPE).Width = 0;
            this.ggrTmpProp.Columns.Item("Value").Width = 220;
        }

        private void LoadIcons()
        {
            this.ppicAddFlt.Picture = melriNex.Objects.ImageIcons.PlusIcon;
            this.ppicRemFlt.Picture = melriNex.Objects.ImageIcons.MinusIcon;
            this.ppicAddPro.Picture = melriNex.Objects.ImageIcons.PlusIcon;
            this.ppicRemPro.Picture = melriNex.Objects.ImageIcons.MinusIcon;
        }

        /// <summary>
        /// Defaults are: active, ascending sort, smart type, match Any ("1"), pane 1, and
        /// storefront text "All".
        /// </summary>
        private void SetDefaults()
        {
            this.uActive.Value = "Y";
            this.uSortType.Value = PortalCollectionEnumUtils.CollectionSortOrderToIntString(PortalCollectionSortOrder.pcso_Ascending);
            this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart);
            this.uFltConds.Value = "1";
            this.SboForm.PaneLevel = 1;
            // SetCollectionData compares this literal at save time. While the field still reads
            // "All", every store in the store table is assigned to the collection.
            this.eedStoreF.Value = "All";
        }

        /// <summary>
        /// Links each group so that only one button in it can be selected: Any and All, Ascending
        /// and Descending, and the three-way Smart, Manual and Result group anchored on Smart.
        /// </summary>
        private void SetOptionButtonGroups()
        {
            this.ooptAllCnd.GroupWith(this.ooptAnyCnd.Item.UniqueID);
            this.ooptDesc.GroupWith(this.ooptAsc.Item.UniqueID);
            this.ooptManual.GroupWith(this.ooptSmart.Item.UniqueID);
            this.ooptResult.GroupWith(this.ooptSmart.Item.UniqueID);
        }

        /// <summary>
        /// Empties the combo by removing index 0 until none are left, then adds only the sortable
        /// indexed fields. Each entry uses FieldName as its value and FriendlyName as its
        /// description, so uDefSort ends up holding a FieldName.
        /// </summary>
        private void LoadSortFieldComboChoices()
        {
            if (this.sortFields == null)
            {
                throw new NullReferenceException("Error retrieving Sort Fields from catalog service");
            }

            while (this.ccbDefSort.ValidValues.Count > 0)
            {
                this.ccbDefSort.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            for (int i = 0; i < this.sortFields.IndexedFields.Count(); i++)
            {
                if (this.sortFields.IndexedFields[i].Sortable)
                {
                    this.ccbDefSort.ValidValues.Add(
                        this.sortFields.IndexedFields[i].FieldName,
                        this.sortFields.IndexedFields[i].FriendlyName);
                }
            }
        }

        private void LoadTemplateComboChoices()
        {
            // Each combo entry uses the template FileName as its value and FriendlyName as its
            // description. Templates with a null TemplateContext are skipped, and a null list from
            // the service throws.
            ccbTempl.ClearValidValues();
            var templateMetaService = TemplateMetaServiceUtils.InitService(this.SBO_Company);
            templateList = templateMetaService.GetAllTemplateMeta();
            if (templateList == null) throw new ArgumentNullException("Template Meta Service returned null");
            templateList.ForEach(x =>
               {
                   if (x.TemplateContext != null)
                   {
                       if(x.TemplateContext.Split(',').ToList().Any(y=> TEMPLATECONTEXT.Split(',').ToList().Contains(y)))
                        ccbTempl.ValidValues.Add(x.FileName, x.FriendlyName);
                   }
               }
            );
        }

        private void LoadLocaleComboChoices(SAPbobsCOM.Recordset oRecSet)
        {
            // The resource query is chosen by the database server type, with one variant for HANA
            // and one for everything else.
            string sql = QueryHelper.GetResourceQuery("SQL_LoadPortalLanguageChoices", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
            oRecSet = v33ParentSboForm.GetNewRecordSet();
            oRecSet.DoQuery(sql);
            while (ccbLang.ValidValues.Count > 0)
            {
                ccbLang.ValidValues.Remove(0, BoSearchKey.psk_ByDescription);
            }

            // The leading blank entry lets the user pick no language. LoadCollectionDetails
            // disables the detail fields and clears them in that case.
            ccbLang.ValidValues.Add(string.Empty, string.Empty);
            while (!oRecSet.EoF)
            {
                // Each row contributes its Code column as the value and its Name column as the
                // description; the Name constant is reused as the column name.
                ccbLang.ValidValues.Add(oRecSet.Fields.Item("Code").Value.ToString(), oRecSet.Fields.Item(USERDATASOURCE_NAME).Value.ToString());
                oRecSet.MoveNext();
            }
        }

        /// <summary>
        /// For combo select on the language combo, this runs before the selection completes. The
        /// language read here is the one being left, and the edit fields are flushed into its cache
        /// entry; HANDLE_CBLANG_COMBO_SELECT in the after phase then loads the newly chosen
        /// language. For double-clicks on the three grids, it opens an edit form and sets
        /// BubbleEvent to false to suppress the default handling.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    switch (pVal.ItemUID)
                    {
                        case COMBOBOX_CBLANG:
                            _localeCache = ccbLang.Value.Trim();
                            // An empty language, the blank combo entry, skips the flush because
                            // there is no detail to write into.
                            if (!string.IsNullOrEmpty(_localeCache))
                            {
                                UpdateCollectionDetailsCache();
                            }

                            break;

                    }

                    break;
                case BoEventTypes.et_DOUBLE_CLICK:
                    switch (pVal.ItemUID)
                    {
                        case GRID_GRFILTERS:
                            ShowCollectionFilterFormForEdit(pVal);
                            BubbleEvent = false;
                            break;
                        case GRID_GRPRODUCT:
                            LoadWebItemForm(pVal);
                            BubbleEvent = false;
                            break;
                        case GRID_GRTMPPROP:
                            LoadEditForm(pVal);
                            BubbleEvent = false;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Uses the grid row as an index into _collection.Filters, so grid row i must describe
        /// _collection.Filters[i]. The row is also stored for UpdateSmartFilter to use when the
        /// edit form returns.
        /// </summary>
        private void ShowCollectionFilterFormForEdit(ItemEvent pVal)
        {
            iFilterEditRow = pVal.Row;
            ZEDS_AddCollectionFilter smFilterAdd = new ZEDS_AddCollectionFilter();
            PortalCollectionFilter filterForEdit = _collection.Filters[iFilterEditRow];
            smFilterAdd.InitializeObjectForEdit(this, m_ParentAddon, "", filterForEdit, this.sortFields);
        }

        /// <summary>
        /// Freezes the form while the detail fields and the template grid are refilled for the
        /// chosen language.
        /// </summary>
        private void HANDLE_CBLANG_COMBO_SELECT(ItemEvent pVal)
        {
            this.SboForm.Freeze(true);
            LoadCollectionDetails(ccbLang.Selected.Value);
            this.SboForm.Freeze(false);
        }

        /// <summary>
        /// Combo selects either reload the language details or reload template properties. Clicks
        /// on option buttons change the collection type, show the matching widgets and make the
        /// form dirty. Clicks on pictures and links open the filter, product, storefront, image and
        /// description editors. BubbleEvent is set to true afterwards in every case.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    {
                        switch (pVal.ItemUID)
                        {
                            case COMBOBOX_CBLANG:
                                HANDLE_CBLANG_COMBO_SELECT(pVal);
                                break;
                            case COMBOBOX_CBTEMPL:
                                GetTemplateProperties();
                                break;
                        }
                    }

                    break;
                case BoEventTypes.et_CLICK:
                    switch (pVal.ItemUID)
                    {
                        // Re-derives uColType from the option buttons when ColTypFld is clicked.
                        // The Smart branch runs only while the filter grid is hidden; if Smart is
                        // selected and the grid is already visible, uColType keeps its value.
                        case "ColTypFld":
                            if (ooptSmart.Selected && itmgrFilters.Visible == false)
                            {
                                this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart);
                            }
                            else if (ooptManual.Selected)
                            {
                                this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual);
                            }
                            else if (ooptResult.Selected)
                            {
                                this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Results);
                            }

                            SetCollectionType();
                            break;
                        case OPTIONBTN_OPTMANUAL:
                            this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual);
                            SetCollectionType();
                            // A form in OK mode becomes dirty. Add mode is left alone so that a
                            // new collection is still saved as new and name-checked under add
                            // mode; the same check is repeated throughout this class.
                            if (SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                                SboForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            break;
                        case OPTIONBTN_OPTRESULT:
                            this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Results);
                            SetCollectionType();
                            if (SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                               SboForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            break;
                        case OPTIONBTN_OPTSMART:
                            this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart);
                            SetCollectionType();
                            if (SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                               SboForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            break;
                        case PICTUREBOX_PICADDFLT:
                            ShowCollectionFilterForm();
                            break;
                        case PICTUREBOX_PICREMFLT:
                            RemoveCollectionFilter(pVal);
                            break;
                        case LINKEDBUTTON_EDIMG:
                            HANDLE_LINDEDBUTTON_EDIMG_CLICK(pVal);
                            break;
                        case LINKEDBUTTON_EDDESC:
                            HANDLE_LINDEDBUTTONEDDESC_CLICK(pVal);
                            break;
                        case LINKEDBUTTON_LNKSTOREF:
                            LoadStoreFrontForm();
                            break;
                        case PICTUREBOX_PICADDPRO: // manual add products to collection
                            HANDLE_PICTUREBOX_PICADDPRO_CLICK();
                            break;
                        case PICTUREBOX_PICREMPRO:
                            HANDLE_PICTUREBOX_PICREMPRO_CLICK();
                            break;
                    }

                    break;
            }

            BubbleEvent = true;
        }

        /// <summary>
        /// Shows 8 filter-related items only for Smart and 4 product-related items only for Manual.
        /// For Results, all 12 items are hidden.
        /// </summary>
        private void SetCollectionType()
        {
            this.itmgrFilters.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmpicRemFlt.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmpicAddFlt.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmoptAnyCnd.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmoptAllCnd.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmstFltMatch.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmbtVwProds.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));
            this.itmstFilters.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Smart));

            this.itmgrProduct.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual));
            this.itmpicAddPro.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual));
            this.itmpicRemPro.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual));
            this.itmstProduct.Visible = (this.uColType.Value == PortalCollectionEnumUtils.CollectionTypeToIntString(PortalCollectionType.pct_Manual));
        }

        /// <summary>
        /// Chooses the editor type for the double-clicked property. If the matching template field
        /// has valid values, a combo is used. Otherwise tdt_Date gives Date, tdt_Int gives
        /// LongNumber and tdt_String gives LongText; any other type keeps the initial Date.
        /// SetTempPropertyValue is passed as the callback that receives the edited value.
        /// </summary>
        private void LoadEditForm(ItemEvent pVal)
        {
            ZEDS_EditValue editValForm = new ZEDS_EditValue();
            // The stored integer is cast straight to TemplateDataTypes; LoadPropertiesGrid wrote
            // it from the field's DataType.
            TemplateDataTypes dataType = (TemplateDataTypes)Convert.ToInt32(this.dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_DATATYPE, pVal.Row));
            var editVal = this.dDT_TMPPROP.GetValue("Value", pVal.Row).ToString();
            EditFormValueType valueType = EditFormValueType.Date;

            List<string> validValues = new List<string>();
            selectedTemplatePropGridRow = pVal.Row;

            bool comboBox = false;
            // Fields are matched on DisplayName because that is what the grid shows. If two fields
            // share a display name, the first one wins.
            for (var i = 0; i < currentTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (currentTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, pVal.Row).ToString())
                {
                    if (currentTemplate.TemplateFieldMeta[i].ValidValues.Count() > 0)
                    {
                        valueType = EditFormValueType.Combo;

                        foreach (var val in currentTemplate.TemplateFieldMeta[i].ValidValues)
                        {
                            validValues.Add(val);
                        }

                        comboBox = true;
                    }

                    break;
                }
            }


            if (comboBox == false)
            {
                switch (dataType)
                {
                    case TemplateDataTypes.tdt_Date:
                        valueType = EditFormValueType.Date;
                        break;
                    case TemplateDataTypes.tdt_Int:
                        valueType = EditFormValueType.LongNumber;
                        break;
                    case TemplateDataTypes.tdt_String:
                        valueType = EditFormValueType.LongText;
                        break;
                    default:
                        break;
                }
            }
            
            editValForm.InitializeObject(m_ParentAddon, "", valueType, this, SetTempPropertyValue, dDT_TMPPROP.GetValue("Value", pVal.Row), validValues);
            editValForm.FormTitle = "Edit " + this.dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, pVal.Row) + " value";
        }

        /// <summary>
        /// Writes the new value into the grid row remembered by LoadEditForm and finds that row's
        /// template field by display name. It stores the value under the field's FieldName in
        /// templateProperties, creating the dictionary when it is null, and makes the form dirty.
        /// It throws when no field has that display name.
        /// </summary>
        private void SetTempPropertyValue(object newValue)

        {
            this.dDT_TMPPROP.SetValue("Value", selectedTemplatePropGridRow, newValue.ToString());
            TemplateFieldMeta tmpField = null;

            for (var i = 0; i < currentTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (currentTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, selectedTemplatePropGridRow).ToString())
                {
                    tmpField = currentTemplate.TemplateFieldMeta[i];
                    break;
                }
            }
            if (tmpField == null) throw new Exception("Invalid template property " + dDT_TMPPROP.GetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, selectedTemplatePropGridRow).ToString());
            if (templateProperties == null)
            {
                templateProperties = new Dictionary<string, object>();
                templateProperties.Add(tmpField.FieldName, newValue);
            }
            else
            {
                // The indexer adds the key when it is missing and overwrites it when it is
                // present.
                templateProperties[tmpField.FieldName] = newValue;
            }

            if (this.SboForm.Mode != BoFormMode.fm_UPDATE_MODE
                && this.SboForm.Mode != BoFormMode.fm_ADD_MODE)
            {
                this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        /// <summary>
        /// Finds the template whose FileName equals uTemplate; SingleOrDefault throws if two
        /// templates share a FileName. An empty or unknown value leaves both the grid and
        /// currentTemplate unchanged. Selecting a different template empties the grid row by row
        /// and reloads it for that template.
        /// </summary>
        private void GetTemplateProperties()
        {
            this.SboForm.Freeze(true);
            var templateMetaService = TemplateMetaServiceUtils.InitService(this.SBO_Company);
            var selectedTemplate = templateList.SingleOrDefault(x => x.FileName == this.uTemplate.Value);

            if (selectedTemplate != null)
            {
                if (selectedTemplate != currentTemplate)
                {
                    // Clear Template Properties
                    while (this.dDT_TMPPROP.Rows.Count > 0)
                    {
                        this.dDT_TMPPROP.Rows.Remove(0);
                    }

                    currentTemplate = selectedTemplate;
                    LoadPropertiesGrid(currentTemplate);
                }
            }

            this.SboForm.Freeze(false);
        }

        /// <summary>
        /// Appends one row per template field without clearing existing rows and sets the hidden
        /// data type and the display name on each. Values are filled only when templateProperties
        /// exists: a missing key or a null value gives an empty string.
        /// </summary>
        private void LoadPropertiesGrid(TemplateMeta template)
        {
            if (template != null && template.TemplateFieldMeta != null)
            {
                // The new rows are then addressed by index from 0, which matches the new rows only
                // when the table started empty.
                this.dDT_TMPPROP.Rows.Add(template.TemplateFieldMeta.Count());

                for (int i = 0; i < template.TemplateFieldMeta.Count(); i++)
                {
                    this.dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_DATATYPE, i, template.TemplateFieldMeta[i].DataType);

                    this.dDT_TMPPROP.SetValue(DATACOLUMN_DT_TMPPROP_PROPERTY, i, template.TemplateFieldMeta[i].DisplayName);

                    if (templateProperties != null)
                    {
                        if (templateProperties.ContainsKey(template.TemplateFieldMeta[i].FieldName))
                        {
                            var valObj = this.templateProperties[template.TemplateFieldMeta[i].FieldName];
                            if (valObj != null)
                            {
                                this.dDT_TMPPROP.SetValue("Value", i, valObj.ToString());
                            }
                            else
                            {
                                this.dDT_TMPPROP.SetValue("Value", i, "");
                            }
                        }
                        else
                        {
                            this.dDT_TMPPROP.SetValue("Value", i, "");
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Uses the double-clicked product code to look up its item code and locale with a resource
        /// query. When the stored locale is empty, the form's current language is used and
        /// isDefLocale is passed as true. The recordset is released in finally whether or not the
        /// lookup succeeds.
        /// </summary>
        private void LoadWebItemForm(ItemEvent pVal)
        {
            ZEDS_EditWebProducts EditWebProducts = new ZEDS_EditWebProducts();
            SAPbobsCOM.Recordset oRecSet = v33ParentSboForm.GetNewRecordSet();
            try
            {
                bool isDefLocale = false;
                string sql = QueryHelper.GetResourceQuery("SQL_GetItemCodeByWebItem", this.SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB);
                // Single quotes in the code are doubled before it is formatted into the SQL, so
                // A'1 becomes A''1 inside the literal.
                oRecSet.DoQuery(string.Format(sql, this.dDT_PRODUCT.GetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, pVal.Row).ToString().Replace("'", "''")));
                EditWebProducts.ItemCode = oRecSet.Fields.Item("U_ITEMCODE").Value.ToString();
                EditWebProducts.LocaleCode = oRecSet.Fields.Item("U_LOCALECODE").Value.ToString();
                if (string.IsNullOrEmpty(EditWebProducts.LocaleCode))
                {
                    isDefLocale = true;
                    EditWebProducts.LocaleCode = this.ccbLang.Value.Trim();
                }

                EditWebProducts.InitializeObject(this.m_ParentAddon, string.Empty);
                EditWebProducts.LoadWebItemData(isDefLocale);
            }
            finally
            {
                if (oRecSet != null)
                {
                    Marshal.ReleaseComObject(oRecSet);
                    oRecSet = null;
                }
            }
        }

        /// <summary>
        /// Acts on the first selected row in row order only. It removes that product from
        /// _collection and from the grid and makes the form dirty. Nothing happens when no row is
        /// selected.
        /// </summary>
        private void HANDLE_PICTUREBOX_PICREMPRO_CLICK()
        {
            if (this.ggrProduct.Rows.SelectedRows.Count > 0)
            {
                var selRow = this.ggrProduct.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder);
                string prodCode = this.dDT_PRODUCT.GetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, this.ggrProduct.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();
                _collection.RemoveProduct(prodCode);
                this.dDT_PRODUCT.Rows.Remove(this.ggrProduct.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));

                if (SboForm.Mode != BoFormMode.fm_ADD_MODE &&
                SboForm.Mode != BoFormMode.fm_UPDATE_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        /// <summary>
        /// Collects the product codes already in the grid and hands them, together with this form
        /// as owner, to the add-product form. AddWebProductsToGrid is the public method that takes
        /// that form's selection.
        /// </summary>
        private void HANDLE_PICTUREBOX_PICADDPRO_CLICK()
        {
            ZEDS_AddProductToCollection addProductForm = new ZEDS_AddProductToCollection();
            List<string> prodCodes = new List<string>();
            for (int i = 0; i < this.dDT_PRODUCT.Rows.Count; i++)
            {
                prodCodes.Add(this.dDT_PRODUCT.GetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, i).ToString());
            }

            addProductForm.InitializeObject(this.m_ParentAddon, "", prodCodes, this);
        }

        /// <summary>
        /// Empties the grid and adds each product flagged Select == "Y" to _collection. It then
        /// rebuilds the grid from the full _collection.Products list, so products already in the
        /// collection stay visible beside the new ones. The form then becomes dirty unless it is in
        /// add mode.
        /// </summary>
        public void AddWebProductsToGrid(PortalCollectionWebProductItemList selectedProducts)
        {
            try
            {
                while (this.dDT_PRODUCT.Rows.Count > 0)
                {
                    this.dDT_PRODUCT.Rows.Remove(0);
                }

                selectedProducts.ForEach(x =>
                    {
                        if (x.Select == "Y")
                        {
                            _collection.AddProduct(new melriNex.Objects.B2B.PortalCollectionProduct { ProductCode = x.ProductCode, ProductName = x.ProductName });
                        }
                    });

                // Adds all rows at once, then fills them by a running index.
                this.dDT_PRODUCT.Rows.Add(_collection.Products.Count);
                int iRowAt = 0;
                _collection.Products.ForEach(x =>
                {
                    this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, iRowAt, x.ProductCode);
                    // The index is advanced only after the second column is set, so the code and
                    // name of one product land on the same row.
                    this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTNAME, iRowAt++, x.ProductName);
                });

                if (SboForm.Mode != BoFormMode.fm_ADD_MODE &&
                SboForm.Mode != BoFormMode.fm_UPDATE_MODE)
                {
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens the storefront assignment form with the collection's current stores.
        /// SetCollectionStoreFronts is the public method that applies a chosen storefront list.
        /// </summary>
        private void LoadStoreFrontForm()
        {
            BRASANIX_AssignStoreFronts assignStores = new BRASANIX_AssignStoreFronts();
            assignStores.InitializeObject(this.m_ParentAddon, "", _collection.Stores, this);
        }

        /// <summary>
        /// Opens the portal viewer in file-browse mode restricted to images. Pointing
        /// udSignalControl at uImage makes SetHTMLDesc write the chosen file into the image field,
        /// and the current value is cached for the change check.
        /// </summary>
        private void HANDLE_LINDEDBUTTON_EDIMG_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_LINDEDBUTTON_EDIMG_CLICK");
            ZEDS_PortalViewer portalViewer = new ZEDS_PortalViewer();
            portalViewer.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            portalViewer.SetHTMLField = this.SetHTMLDesc;
            portalViewer.RestrictFileTypes(AllowedFileTypes.Image);
            this.udSignalControl = this.uImage;
            _portalViewerCache = uImage.Value.Trim();
            portalViewer.InitializeObject(this.m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Opens the portal viewer as an HTML editor seeded with the current description. The
        /// edited result comes back through SetHTMLDesc into uDesc.
        /// </summary>
        private void HANDLE_LINDEDBUTTONEDDESC_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_LINDEDBUTTONEDDESC_CLICK");
            ZEDS_PortalViewer portalViewer = new ZEDS_PortalViewer();
            portalViewer.BrowserMode = zed_BrowserMode.zed_en_HTMLEdit;
            portalViewer.SetHTMLField = this.SetHTMLDesc;
            portalViewer.Content = uDesc.Value.Trim();
            this.udSignalControl = this.uDesc;
            _portalViewerCache = uDesc.Value.Trim();
            portalViewer.InitializeObject(this.m_ParentAddon, string.Empty);

        }

        /// <summary>
        /// Writes the returned value into whichever data source the last link handler selected and
        /// makes the form dirty only when the value differs from the cached one. For example, a
        /// description returned unchanged leaves the mode as it was. Both fields are then reset, so
        /// a later callback without a fresh open writes nothing.
        /// </summary>
        private void SetHTMLDesc(string value)
        {
            if (udSignalControl != null)
            {
                udSignalControl.Value = value;
            }

            if (_portalViewerCache != value)
            {
                if (this.SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                  this.SboForm.Mode != BoFormMode.fm_ADD_MODE)
                {
                    this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

            udSignalControl = null;
            _portalViewerCache = string.Empty;
        }

        #region Collection Filter

        /// <summary>
        /// Removes only the first selected filter row: the grid row first, then the matching filter
        /// in _collection, identified by friendly name, parsed condition and value. It then makes
        /// the form dirty and returns. If no row is selected, a message box asks for a selection.
        /// </summary>
        private void RemoveCollectionFilter(ItemEvent pVal)
        {
            for (int i = 0; i < this.ggrFilters.Rows.Count; i++)
            {
                if (this.ggrFilters.Rows.IsSelected(i))
                {
                    // The grid stores the FriendlyName, and that text is what gets passed to
                    // RemoveSmartFilter.
                    string FriendlyName = this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_FIELD, i).ToString();
                    string Condition = this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_CONDITION, i).ToString();
                    string Value = this.dDT_SMFLTR.GetValue("Value", i).ToString();
                    this.dDT_SMFLTR.Rows.Remove(i);
                    _collection.RemoveSmartFilter(FriendlyName, welnoTra.BLL.Objects.B2B.PortalCollectionFilter.StringToEnum(Condition), Value);
                    if (this.SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                       this.SboForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    return;
                }
            }

            this.SBO_Application.MessageBox("Please select a filter row to delete.", 1, "Ok", string.Empty, string.Empty);
        }

        /// <summary>
        /// Opens the filter form with the sort field list for choosing a field.
        /// AddCollectionSmartFilter is the public method that accepts a new filter row.
        /// </summary>
        private void ShowCollectionFilterForm()
        {
            ZEDS_AddCollectionFilter smFilterAdd = new ZEDS_AddCollectionFilter();
            smFilterAdd.InitializeObject(this, m_ParentAddon, "", sortFields);
        }
        #endregion

        #region Formwide Button Events
        /// <summary>
        /// Saves only in add or update mode; in OK mode it returns true without doing anything. It
        /// flushes the shown language, validates, copies the form into _collection, then adds or
        /// updates. A validation failure or an exception returns false, which cancels the press.
        /// ValidateFields unfreezes the form for its message boxes, and the finally block always
        /// unfreezes it at the end.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            // Freeze inside value events and stop flicker.
            try
            {
                SboForm.Freeze(true);
                log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
                bool isOk = true;
                if (pVal.FormMode == (int)BoFormMode.fm_UPDATE_MODE ||
                    pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)
                {
                    // Flushing before validation makes sure the language shown on screen is
                    // checked with the values the user just typed.
                    UpdateCollectionDetailsCache();
                    isOk = ValidateFields();
                    if (isOk)
                    {
                        SetCollectionData();

                        if (IsNew)
                        {
                            // After a successful add, the form moves to update mode and IsNew is
                            // cleared, so the next save runs Update.
                            _collection.Add(this.SBO_Company);
                            this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            this.IsNew = false;
                            // The filter and product grids are emptied before reloading because
                            // LoadCollectionSmartFilter and LoadCollectionProducts add rows rather
                            // than replacing them. The reload uses the name as the code.
                            while (this.dDT_SMFLTR.Rows.Count > 0)
                            {
                                this.dDT_SMFLTR.Rows.Remove(0);
                            }
                            this.dDT_PRODUCT.Rows.Clear();
                            LoadCollectionData(_collection.Name);
                        }
                        else
                        {
                            _collection.Update(this.SBO_Company);
                        }

                        // After a save, the remembered code follows the current name only when a
                        // code was already set.
                        if (!string.IsNullOrEmpty(_collectionCode))
                        {
                            _collectionCode = this.uName.Value;
                        }
                    }
                }

                return isOk;
            }
            catch (Exception ex)
            {
                this.HandleException("Error saving collection.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs the checks in this order: name required, unique name, invalid characters, language
        /// selected, and a web name and a template for each cached language. The first failure
        /// shows a message, moves focus to the field concerned and returns false. The form is
        /// unfrozen so the message boxes and focus changes display, and it is refrozen only on the
        /// final path.
        /// </summary>
        private bool ValidateFields()
        {
            this.SboForm.Freeze(false);
            if (string.IsNullOrEmpty(this.uName.Value))
            {
                this.SBO_Application.MessageBox("Name is a required field.", 1, "Ok", string.Empty, string.Empty);
                eedColName.Item.Click();
                return false;
            }

            // Validate that the name is unique.
            if ((SboForm.Mode == BoFormMode.fm_ADD_MODE) || (_collectionCode != this.uName.Value.ToString()))
            {
                string sql = QueryHelper.GetGenericResourceQuery("ZEDS_Collections_ValidateUniqueName");
                if (!QueryHelper.ValidateIsUniqueItem(sql, this.uName.Value.ToString()))
                {
                    SBO_Application.MessageBox("Collection name already exsits please enter another name.", 1, "Ok", string.Empty, string.Empty);
                    // Keeps add mode when adding; otherwise forces update mode so the form stays
                    // dirty after the name is reset.
                    SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    // For a new collection _collectionCode is empty, so the name field is cleared.
                    this.uName.Value = _collectionCode;
                    return false;
                }
            }

            if (melriNex.Helpers.ValidationHelper.HasInvalidCharacters(this.uName.Value))
            {
                SBO_Application.MessageBox(melriNex.Helpers.ValidationHelper.InvalidCharactersMessage, 1, "Ok", string.Empty, string.Empty);
                SBO_Application.SetStatusBarMessage(melriNex.Helpers.ValidationHelper.InvalidCharactersMessage);
                eedColName.Item.Click();
                return false;
            }

            if (string.IsNullOrEmpty(this.ulanguage.Value))
            {
                this.SBO_Application.MessageBox("Please select a language.", 1, "Ok", string.Empty, string.Empty);
                itmcbLang.Click();
                return false;
            }

            bool returnVal = true;
            // Stops at the first cached language that is missing a web name or a template. That
            // language is selected in the combo so its fields are shown for correction.
            foreach (PortalCollectionDetail item in this.CollectionDetailsCache)
            {
                if (string.IsNullOrEmpty(item.WebName))
                {
                    SBO_Application.MessageBox("Collection must have a Web Name for each language you selected.", 1, "Ok", string.Empty, string.Empty);
                    ccbLang.SelectExclusive(item.Language, BoSearchKey.psk_ByValue);
                    eedWebName.Item.Click();
                    returnVal = false;
                    break;
                }

                if (string.IsNullOrEmpty(item.DisplayTemplate))
                {
                    SBO_Application.MessageBox("Collection must have a Template for each language you selected.", 1, "Ok", string.Empty, string.Empty);
                    ccbLang.SelectExclusive(item.Language, BoSearchKey.psk_ByValue);
                    ccbTempl.Item.Click();
                    returnVal = false;
                    break;
                }
            }

            SboForm.Freeze(true);
            return returnVal;
        }

        /// <summary>
        /// Copies the form into _collection in this order: header, per-language details, smart
        /// filters, products, and finally all storefronts when the storefront field still reads
        /// "All".
        /// </summary>
        private void SetCollectionData()
        {
            SetCollectionHeader();
            SetCollectionDetails();
            SetCollectionSmartFilter();
            SetCollectionProducts();
            if (eedStoreF.Value == "All")
            {
                SetAllStorefrontList();
            }
        }

        private void SetCollectionHeader()
        {
            _collection.Name = uName.Value.Trim();
            _collection.Active = (uActive.Value.Trim() == "Y");
            _collection.DefaultSort = uDefSort.Value.Trim();
            // The stored integer strings are converted back to enums and then to the string form
            // the collection keeps.
            _collection.SortOrder = PortalCollectionEnumUtils.CollectionSortOrderToString((PortalCollectionSortOrder)Convert.ToInt32(this.uSortType.Value));
            _collection.CollectionType = PortalCollectionEnumUtils.CollectionTypeToString((PortalCollectionType)Convert.ToInt32(this.uColType.Value));
        }

        /// <summary>
        /// Flushes the shown language, then adds or updates one detail in _collection for each
        /// cached language, matched on Language. The current templateProperties dictionary is
        /// passed with each of them.
        /// </summary>
        private void SetCollectionDetails()
        {
            UpdateCollectionDetailsCache();
            CollectionDetailsCache.ForEach(item =>
            {
                var cd = _collection.Details.SingleOrDefault(x => x.Language == item.Language);
                if (cd == null)
                {
                    _collection.AddDetail(item.WebName, item.Language, item.HelpText, item.Description, item.Image, item.DisplayTemplate, templateProperties);
                }
                else
                {
                    _collection.UpdateDetail(item.WebName, item.Language, item.HelpText, item.Description, item.Image, item.DisplayTemplate, templateProperties);
                }
            });
        }

        /// <summary>
        /// For Smart collections only, empties _collection.Filters one at a time and rebuilds it
        /// from the grid rows. Each row's friendly name is mapped back to its FieldName, and one
        /// match type applies to all filters: uFltConds "1" gives "Any" and anything else gives
        /// "All".
        /// </summary>
        private void SetCollectionSmartFilter()
        {
            if (PortalCollectionEnumUtils.CollectionTypeStringToEnum(_collection.CollectionType) == PortalCollectionType.pct_Smart)
            {
                var indexedFields = sortFields.IndexedFields.ToList();
                while (_collection.Filters.Count > 0)
                {
                    var filterFindFirst = _collection.Filters.FirstOrDefault();
                    if (filterFindFirst != null)
                    {
                        _collection.Filters.Remove(filterFindFirst);
                    }
                }

                for (int rCount = 0; rCount < dDT_SMFLTR.Rows.Count; rCount++)
                {
                    // Uses the first IndexedField whose FriendlyName equals the grid text.
                    string fldn = indexedFields.FirstOrDefault(x => x.FriendlyName ==
                                this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_FIELD, rCount).ToString()).FieldName;
                    _collection.AddSmartFilter(-1, fldn,
                                this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_CONDITION, rCount).ToString(),
                                this.dDT_SMFLTR.GetValue("Value", rCount).ToString(), this.uFltConds.Value == "1" ? "Any" : "All");
                }
            }
        }

        /// <summary>
        /// For Manual collections, passes each grid row to AddProduct with an empty Code. For any
        /// other type, the product grid is emptied so no stale rows remain.
        /// </summary>
        private void SetCollectionProducts()
        {
            if (PortalCollectionEnumUtils.CollectionTypeStringToEnum(_collection.CollectionType) == PortalCollectionType.pct_Manual)
            {
                for (int rCount = 0; rCount < dDT_PRODUCT.Rows.Count; rCount++)
                {
                    PortalCollectionProduct pcp = new PortalCollectionProduct();
                    pcp.Code = "";
                    pcp.ProductCode = dDT_PRODUCT.GetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, rCount).ToString();
                    pcp.ProductName = dDT_PRODUCT.GetValue(DATACOLUMN_DT_PRODUCT_PRODUCTNAME, rCount).ToString();
                    _collection.AddProduct(pcp);
                }
            }
            else
            {
                dDT_PRODUCT.Rows.Clear();
            }
        }

        /// <summary>
        /// Replaces the collection's stores with the given list and shows their combined text. The
        /// form becomes dirty only when that text changed, and add mode is left alone.
        /// </summary>
        public void SetCollectionStoreFronts(List<PortalCollectionStorefront> storeFronts)
        {
            var oldVal = this.eedStoreF.Value;
            _collection.Stores.Clear();
            storeFronts.ForEach(x => { _collection.AddStore(x.StorefrontId, x.Name); });
            this.eedStoreF.Value = _collection.StoreFrontListString;

            if (oldVal != this.eedStoreF.Value)
            {
                BoFormMode fmMode = this.SboForm.Mode;
                if (fmMode != BoFormMode.fm_UPDATE_MODE && fmMode != BoFormMode.fm_ADD_MODE)
                {
                    this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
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

        public bool BUTTON_BTADDPROD_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTADDPROD_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Opens the results form with _collection.Filters, not the grid rows, so it runs only when
        /// ValidateFilter finds both in step. Returning false cancels the press.
        /// </summary>
        public bool BUTTON_BTVWPRODS_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTVWPRODS_PRESSED_EVENT_BEFORE");
            if (!ValidateFilter()) return false;
            ZEDS_SmartFilterResults smartFilterResults = new ZEDS_SmartFilterResults();
            smartFilterResults.InitializeObject(this.m_ParentAddon, "", _collection.Filters);
            return true;
        }

        /// <summary>
        /// Outside OK mode, a filter grid whose row count differs from the saved filter count
        /// blocks viewing. For example, 3 saved filters plus 1 added row gives 4 against 3, so the
        /// user is asked to save first. Edits that keep the count pass this check.
        /// </summary>
        private bool ValidateFilter()
        {
            if (SboForm.Mode != BoFormMode.fm_OK_MODE)
            {
                if (dDT_SMFLTR.Rows.Count != _collection.Filters.Count)
                {
                    SBO_Application.SetStatusBarMessage("Please save the collection before viewing products.", BoMessageTime.bmt_Short, true);
                    return false;
                }
            }
            return true;
        }

        public bool BUTTON_BTVWPRODS_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTVWPRODS_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_CKACTIVE_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CKACTIVE_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_CKACTIVE_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_CKACTIVE_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region FormwideFormEvents
        /// <summary>
        /// Reloads the parent through CloseMe; HANDLE_ITEM_EVENT_AFTER calls Release right after
        /// this.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            CloseMe();
        }
        #endregion

        #region Form Specific Methods

        /// <summary>
        /// Rejects a filter whose field, condition and value all equal an existing grid row
        /// exactly, showing a message and returning false. Otherwise it appends a row and makes the
        /// form dirty. Only the grid changes here; _collection receives the filter at save time in
        /// SetCollectionSmartFilter.
        /// </summary>
        public bool AddCollectionSmartFilter(string FriendlyName, string Condition, string Value)
        {
            for (int i = 0; i < dDT_SMFLTR.Rows.Count; i++)
            {
                string fldn = "";
                string cond = "";
                string val = "";
                fldn = this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_FIELD, i).ToString();
                cond = this.dDT_SMFLTR.GetValue(DATACOLUMN_DT_SMFLTR_CONDITION, i).ToString();
                val = this.dDT_SMFLTR.GetValue("Value", i).ToString();
                if (fldn == FriendlyName && cond == Condition && val == Value)
                {
                    this.SBO_Application.MessageBox("Filter already exists.", 1, "Ok", string.Empty, string.Empty);
                    return false;
                }
            }

            dDT_SMFLTR.Rows.Add();
            this.dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_FIELD, dDT_SMFLTR.Rows.Count - 1, FriendlyName);
            this.dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_CONDITION, dDT_SMFLTR.Rows.Count - 1, Condition);
            this.dDT_SMFLTR.SetValue("Value", dDT_SMFLTR.Rows.Count - 1, Value);
            if (SboForm.Mode != BoFormMode.fm_UPDATE_MODE &&
                SboForm.Mode != BoFormMode.fm_ADD_MODE)
            {
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            return true;
        }

        /// <summary>
        /// Sets the language combo to the user's language. The B2B config's default search results
        /// layout becomes the template only if the template combo offers that value.
        /// </summary>
        public void SetNewCollectionDefaults()
        {
            melriNex.Utils.LanageUtils.SetUserLanguage(this.SBO_Company, ccbLang, this.SelectedLanguage);
            var portalConfiguration = Objects.B2B.PortalConfig.GetB2BConfig(SBO_Company);
            if (portalConfiguration != null)
            {
                if (ccbTempl.ValidValuesHasValue(portalConfiguration.DefaultSearchResultsLayout))
                {
                    ccbTempl.Select(portalConfiguration.DefaultSearchResultsLayout, BoSearchKey.psk_ByValue);
                }
            }

            itmfldProp.Click();
            eedColName.Item.Click();
        }

        /// <summary>
        /// Sets the code and loads a fresh collection by that code. The order matters: the details
        /// cache is filled before LoadCollectionDetails reads it, and the header sets the
        /// collection type before the filter and product loaders test it. Clicking ColTypFld runs
        /// the same handler as a user click, re-deriving the type from the option buttons. The
        /// freeze is lifted in finally.
        /// </summary>
        internal void LoadCollectionData(string Code)
        {
            this.SboForm.Freeze(true);
            try
            {
                _collectionCode = Code;
                _collection = new PortalCollection();
                _collection.GetByCode(Code, this.SBO_Company);
                LoadCollectionDetailsCache();
                LoadCollectionHeader();
                LoadCollectionDetails(ccbLang.Value.Trim());
                LoadCollectionSmartFilter();
                LoadCollectionProducts();
                LoadCollectionStoreFronts();
                eedColName.Item.Click();
                this.SboForm.Items.Item("ColTypFld").Click();
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the cache from the loaded collection's details, so each stored language starts
        /// with its saved values.
        /// </summary>
        private void LoadCollectionDetailsCache()
        {
            CollectionDetailsCache.Clear();
            foreach (var item in _collection.Details)
            {
                CollectionDetailsCache.Add(item);
            }
        }

        /// <summary>
        /// Writes the loaded header into the data sources, converting the sort order and type enums
        /// to their integer strings, and then shows the matching widgets.
        /// </summary>
        private void LoadCollectionHeader()
        {
            this.uName.Value = _collection.Name;
            this.uActive.Value = _collection.Active ? "Y" : "N";
            this.uDefSort.Value = _collection.DefaultSort;
            this.uSortType.Value = PortalCollectionEnumUtils.CollectionSortOrderToIntString(_collection.SortOrderEnum);
            this.uColType.Value = PortalCollectionEnumUtils.CollectionTypeToIntString(_collection.CollectionTypeEnum);
            SetCollectionType();
            ffldProp.Item.Click();
        }

        /// <summary>
        /// Does nothing while the cache is empty. An empty locale disables the detail fields and
        /// blanks them. Otherwise it finds the entry for the locale, adding an empty one when none
        /// exists, copies it into the fields, takes its template properties and loads its template.
        /// The property grid is refilled from currentTemplate at the end either way.
        /// </summary>
        private void LoadCollectionDetails(string localeCode)
        {
            if (CollectionDetailsCache.Count > 0)
            {
                bool enabled = !string.IsNullOrEmpty(localeCode);
                itmedWebName.Enabled = enabled;
                itmedHelpTxt.Enabled = enabled;
                itmedDesc.Enabled = enabled;
                itmedColImg.Enabled = enabled;
                itmcbTempl.Enabled = enabled;
                if (enabled)
                {
                    _localeCache = localeCode;
                    var locale = CollectionDetailsCache.SingleOrDefault(x => x.Language == localeCode);
                    if (locale == null)
                    {
                        // AddCollectionDetailCache takes its language from the combo, which is
                        // also where both callers get localeCode.
                        AddCollectionDetailCache();
                        locale = CollectionDetailsCache.SingleOrDefault(x => x.Language == localeCode);
                    }

                    this.uWebName.Value = locale.WebName;
                    this.uHelpText.Value = locale.HelpText;
                    this.uDesc.Value = locale.Description;
                    this.uImage.Value = locale.Image;
                    this.ulanguage.Value = locale.Language;
                    this.uTemplate.Value = locale.DisplayTemplate;
                    templateProperties = locale.TemplateProperties;
                    GetTemplateProperties();
                }
                else
                {
                    this.uWebName.Value = string.Empty;
                    this.uHelpText.Value = string.Empty;
                    this.uDesc.Value = string.Empty;
                    this.uImage.Value = string.Empty;
                    this.ulanguage.Value = string.Empty;
                    this.uTemplate.Value = string.Empty;
                }

                LoadPropertiesGrid(currentTemplate);
            }
        }

        /// <summary>
        /// Copies the six detail fields into the cache entry for _localeCache. When no entry
        /// exists, for example on a new form where _localeCache is still empty, an entry is added
        /// for the combo language and _localeCache switches to it first. The entry's Language is
        /// then overwritten from the language data source.
        /// </summary>
        private void UpdateCollectionDetailsCache()
        {
            var locale = CollectionDetailsCache.SingleOrDefault(x => x.Language == _localeCache);
            if (locale == null)
            {
                AddCollectionDetailCache();
                _localeCache = ccbLang.Value.Trim();
                locale = CollectionDetailsCache.SingleOrDefault(x => x.Language == _localeCache);
            }

            locale.WebName = this.uWebName.Value;
            locale.HelpText = this.uHelpText.Value;
            locale.Description = this.uDesc.Value;
            locale.Image = this.uImage.Value;
            locale.Language = this.ulanguage.Value;
            locale.DisplayTemplate = this.uTemplate.Value;
        }

        /// <summary>
        /// Creates a cache entry with empty texts for the language currently in the combo.
        /// </summary>
        private void AddCollectionDetailCache()
        {
            PortalCollectionDetail locale = new PortalCollectionDetail
            {
                WebName = string.Empty,
                HelpText = string.Empty,
                Description = string.Empty,
                Image = string.Empty,
                Language = ccbLang.Value.Trim(),
                DisplayTemplate = string.Empty
            };
            CollectionDetailsCache.Add(locale);
        }

        /// <summary>
        /// For Smart collections only, adds one grid row per filter up front. Filters whose
        /// FieldName is not among the indexed fields are listed once each; if there are any, the
        /// user is told, they are removed through RemoveCollectionFilters, the grid is emptied and
        /// the method runs again. The repeat relies on RemoveCollectionFilters having taken those
        /// filters out of _collection.Filters. The remaining filters are shown with their friendly
        /// names.
        /// </summary>
        private void LoadCollectionSmartFilter()
        {
            if (_collection.CollectionTypeEnum == PortalCollectionType.pct_Smart)
            {
                dDT_SMFLTR.Rows.Add(_collection.Filters.Count);
                if (_collection.Filters.Count > 0)
                {
                    List<string> filterFieldsToRemove = new List<string>();
                    List<IndexedField> filterFields = sortFields.IndexedFields.ToList();
                    _collection.Filters.ForEach(x =>
                    {
                        if (filterFields.FirstOrDefault(y => y.FieldName == x.FieldName) == null)
                        {
                            // IndexOf keeps each unknown field name in the list only once.
                            if (filterFieldsToRemove.IndexOf(x.FieldName) < 0)  filterFieldsToRemove.Add(x.FieldName);
                        }
                    });
                    
                    if (filterFieldsToRemove.Count > 0)
                    {
                        SBO_Application.MessageBox("There are smart filters in this collection that are not valid and will be removed.", 1, "Ok", string.Empty, string.Empty);
                        _collection.RemoveCollectionFilters(filterFieldsToRemove, SBO_Company);
                        while (dDT_SMFLTR.Rows.Count > 0)
                        {
                            dDT_SMFLTR.Rows.Remove(0);
                        }

                        LoadCollectionSmartFilter();
                        return;
                    }

                    // The first filter's match type is shown for the whole group, with "Any"
                    // mapped to "1" and anything else to "2".
                    uFltConds.Value = _collection.Filters.First().MatchType == "Any" ? "1" : "2";
                    int iRowAt = 0;
                    _collection.Filters.ForEach(x =>
                        {
                            dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_FIELD, iRowAt, filterFields.FirstOrDefault(y => y.FieldName == x.FieldName).FriendlyName);
                            dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_CONDITION, iRowAt, x.ConditionValue);
                            dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_VALUE, iRowAt++, x.Value);
                        });
                }
            }
        }

        /// <summary>
        /// Only Manual collections fill the product grid; rows are added in one call and filled by
        /// a running index.
        /// </summary>
        private void LoadCollectionProducts()
        {
            if (_collection.CollectionTypeEnum == PortalCollectionType.pct_Manual)
            {
                this.dDT_PRODUCT.Rows.Add(_collection.Products.Count);
                int iRowAt = 0;
                _collection.Products.ForEach(x =>
                    {
                        this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, iRowAt, x.ProductCode);
                        this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTNAME, iRowAt++, x.ProductName);
                    });
            }
        }

        /// <summary>
        /// Shows the collection's combined storefront text; SetCollectionData later compares this
        /// field against "All".
        /// </summary>
        private void LoadCollectionStoreFronts()
        {
            this.eedStoreF.Value = _collection.StoreFrontListString;
        }

        /// <summary>
        /// Writes the edited filter into the row saved by ShowCollectionFilterFormForEdit, showing
        /// the FriendlyName that matches the filter's FieldName, and makes the form dirty.
        /// _collection.Filters itself is rebuilt from the grid at save time.
        /// </summary>
        internal void UpdateSmartFilter(PortalCollectionFilter filterForEdit)
        {
            this.dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_FIELD, iFilterEditRow, this.sortFields.IndexedFields.FirstOrDefault(x => x.FieldName == filterForEdit.FieldName).FriendlyName);
            this.dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_CONDITION, iFilterEditRow, filterForEdit.ConditionValue);
            this.dDT_SMFLTR.SetValue(DATACOLUMN_DT_SMFLTR_VALUE, iFilterEditRow, filterForEdit.Value);
            if (!(this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE))
                this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// Appends one product row to the grid only. _collection receives it when
        /// SetCollectionProducts runs at save.
        /// </summary>
        public void AddWebProduct(string ProductCode, string ProductName)
        {
            dDT_PRODUCT.Rows.Add();
            this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTCODE, dDT_PRODUCT.Rows.Count - 1, ProductCode);
            this.dDT_PRODUCT.SetValue(DATACOLUMN_DT_PRODUCT_PRODUCTNAME, dDT_PRODUCT.Rows.Count - 1, ProductName);
        }

        /// <summary>
        /// Reads every row of the store table and applies them through SetCollectionStoreFronts. An
        /// empty table leaves the stores unchanged. Errors are reported through HandleException
        /// rather than rethrown, so the save carries on.
        /// </summary>
        private void SetAllStorefrontList()
        {
            SAPbobsCOM.Recordset oRecSet = null;
            List<PortalCollectionStorefront> storeFronts = new System.Collections.Generic.List<PortalCollectionStorefront>();
            try
            {
                string sql = "SELECT \"Code\", \"U_Name\" FROM \"@ZEDS_WEBSTORE\"";
                oRecSet = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                oRecSet.DoQuery(sql);
                if (oRecSet.RecordCount > 0)
                {
                    oRecSet.MoveFirst();
                    while (!oRecSet.EoF)
                    {
                        storeFronts.Add(new PortalCollectionStorefront { Name = oRecSet.Fields.Item("U_Name").Value.ToString(), StorefrontId = oRecSet.Fields.Item("Code").Value.ToString() });
                        oRecSet.MoveNext();
                    }

                    SetCollectionStoreFronts(storeFronts);
                }
            }
            catch (Exception ex)
            {
                HandleException("SetAllStorefrontList", ex);
            }
            finally
            {
                if (oRecSet != null) Marshal.ReleaseComObject(oRecSet);
            }
        }
        #endregion

        #region ICFLQueryNew Implementation
        /// <summary>
        /// ICFLQueryNew entry point that runs the full form initialisation.
        /// </summary>
        public void Initialize(melreTro.v33ParentSboAddOn parentAddOn, string formUID)
        {
            this.InitializeObject(parentAddOn, formUID);
        }

        /// <summary>
        /// Keeps the father for CloseMe. A non-empty link value loads that collection and clears
        /// IsNew; an empty one leaves the blank collection set up by the parameterless
        /// PopulateControls.
        /// </summary>
        public void PopulateControls(IMenuFather father = null, string linkVal = "")
        {
            _father = father;
            if (!string.IsNullOrEmpty(linkVal))
            {
                this.IsNew = false;
                LoadCollectionData(linkVal);
            }
        }

        /// <summary>
        /// Reloads the father form when one was supplied and then forgets it. Otherwise it reloads
        /// parentForm when that form is still reachable.
        /// </summary>
        private void CloseMe()
        {
            if (_father != null)
            {
                _father.ReLoadParentData(true);
                _father = null;
            }
            else
            {
                if (ExistFormFather())
                    parentForm.ReloadCollectionData();
            }
        }

        /// <summary>
        /// Probes parentForm by reading its form type. Any exception during that read, including
        /// one from a null parentForm, is treated as no parent.
        /// </summary>
        private bool ExistFormFather()
        {
            string myCompareString = null;
            try
            {
                myCompareString = parentForm.SboForm.TypeEx;
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }

        #endregion

     

        /// <summary>
        /// Selects the user's language in the combo only when it is set and the combo offers it.
        /// </summary>
        public void SetLanguage()
        {
            if (!string.IsNullOrEmpty(SelectedLanguage))
            {
                if (this.ccbLang.ValidValuesHasValue(SelectedLanguage))
                {
                    this.ccbLang.Select(SelectedLanguage, BoSearchKey.psk_ByValue);
                }
            }
        }
        #region Log4net initialisation
        /// <summary>
        /// One logger is shared by all instances and named after the declaring type.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
