/*
 * Edits one web product linked to a B1 item: per-language name, description, image and media paths
 * and template, plus tags, additional UDF-backed properties and, for variant products, a grid of
 * member items with one default. InitializeObject binds the form and calls LoadScreen, which
 * caches every control and data source and then fills the combos and property grid through
 * PopulateControls; LoadWebItemData then loads a WebItem by ItemCode and copies it onto the
 * screen. Language edits are kept per locale in WebItemDetailsCache, keyed by _localeCache, and
 * are flushed from the screen by UpdateWebItemDetailsCache before a language switch or a save.
 * Pressing OK outside OK mode validates every cached language, writes the cache, tags and
 * properties into the WebItem, saves it to B1 and asks the catalog service to reindex the item.
 * Child forms report back through SetHTMLDesc, RefreshList, CancelAddVariant and
 * AddWebProductsToGrid.
 */
namespace melriNex.Forms
{
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using melreTro;
    using melriNex.Helpers;
    using melriNex.Objects;
    using melriNex.Objects.B2B;
    using melriNex.Utils;
    using welnoTra.BLL.Objects;
    using welnoTra.BLL.Objects.RestClients;
    using Recordset = SAPbobsCOM.Recordset;

    /// <summary>
    /// Form for editing a web product: its language details, tags, additional properties and variants.
    /// </summary>
    public class ZEDS_EditWebProducts : v33ParentSboForm
    {
        #region Variables
        /// <summary>
        /// Also assigned to FormXMLFile in InitializeObject, so the form's layout file must carry
        /// this same name.
        /// </summary>
        public const string FORM_ID = "ZEDS_EditWebProducts";

        /// <summary>
        /// LoadAdditionalPropertiesGridInfo writes this table by column index 0, 1 and 2, while the
        /// other methods read it by name, so the table's column order must stay UDFName, Property,
        /// Value.
        /// </summary>
        private const string DATATABLE_DT_ADDPROP = "DT_ADDPROP";
        private const string DATACOLUMN_DT_ADDPROP_UDFNAME = "UDFName";
        private const string DATACOLUMN_DT_ADDPROP_PROPERTY = "Property";
        private const string DATACOLUMN_DT_ADDPROP_VALUE = "Value";

        /// <summary>
        /// Only the Tag column is read or written here; a row's index is the position passed to
        /// webItem.UpdateTag and webItem.DeleteTag, so rows and the WebItem's tags must keep the
        /// same order.
        /// </summary>
        private const string DATATABLE_DT_TAGS = "DT_TAGS";
        private const string DATACOLUMN_DT_TAGS_TAG = "Tag";
        private const string DATACOLUMN_DT_TAGS_LINEID = "LineId";

        /// <summary>
        /// Keys of the user data sources behind the edit fields; the code reads and writes field
        /// contents through these sources' Value rather than through the controls.
        /// </summary>
        private const string USERDATASOURCE_WEBCODE = "webCode";
        private const string USERDATASOURCE_LANGUAGE = "language";
        private const string USERDATASOURCE_WEBNAME = "webName";
        private const string USERDATASOURCE_WEBDESC = "webDesc";
        private const string USERDATASOURCE_PIMAGE = "pImage";
        private const string USERDATASOURCE_THUMB = "thumb";
        private const string USERDATASOURCE_MEDIAFLD = "mediaFld";
        private const string USERDATASOURCE_TAG = "tag";
        private const string USERDATASOURCE_TEMPLATE = "template";
        private const string USERDATASOURCE_TYPE = "type";
        private const string USERDATASOURCE_ITEMCODE = "itemCode";
        private const string USERDATASOURCE_ITEMNAME = "itemName";
        private const string USERDATASOURCE_ACTIVE = "active";

        /// <summary>
        /// The standard SAP Business One item IDs for the form's OK/Update and Cancel buttons;
        /// their before-press handlers can cancel the press.
        /// </summary>
        private const string BUTTON_BTOK = "1";
        private const string BUTTON_BTCANCEL = "2";

        /// <summary>
        /// Label items; they are only looked up and cached, apart from 28 and 31, whose captions
        /// and positions change with the Single/Variant layout.
        /// </summary>
        private const string STATICTEXT_3 = "3";

        private const string EDITTEXT_EDWEBPCODE = "edWebPCode";
        private const string STATICTEXT_5 = "5";

        private const string COMBOBOX_CBLANG = "cbLang";
        private const string STATICTEXT_7 = "7";

        private const string EDITTEXT_EDWEBNAME = "edWebName";
        private const string STATICTEXT_9 = "9";

        private const string EDITTEXT_EDWEBDESC = "edWebDesc";
        private const string STATICTEXT_11 = "11";

        private const string EDITTEXT_EDPRIMEIMG = "edPrimeImg";
        private const string STATICTEXT_13 = "13";

        private const string EDITTEXT_EDTHUMBIMG = "edThumbImg";
        private const string STATICTEXT_15 = "15";

        private const string EDITTEXT_EDADDMEDIA = "edAddMedia";

        private const string PICTUREBOX_PICADDTAG = "picAddTag";
        private const string PICTUREBOX_PICREMTAG = "picRemTag";
        private const string STATICTEXT_21 = "21";

        private const string GRID_GRADDPROP = "grAddProp";
        private const string STATICTEXT_23 = "23";

        private const string COMBOBOX_CBDETTEMP = "cbDetTemp";
        private const string STATICTEXT_25 = "25";

        /// <summary>
        /// Grouped with each other in SetupTypeOptions; at save, oopSingle.Selected decides whether
        /// the WebItem header is written as single or variant.
        /// </summary>
        private const string OPTIONBTN_OPSINGLE = "opSingle";
        private const string OPTIONBTN_OPVARIANT = "opVariant";

        private const string GRID_GRTAGS = "grTags";
        private const string STATICTEXT_28 = "28";

        private const string EDITTEXT_EDB1ITEM = "edB1Item";
        private const string STATICTEXT_31 = "31";

        private const string EDITTEXT_EDB1ITMNAM = "edB1ItmNam";

        private const string CHECKBOX_CBACTIVE = "cbActive";

        /// <summary>
        /// Despite the PICTUREBOX prefix, LoadScreen casts these four items to LinkedButton; their
        /// presses open the portal viewer for the matching field.
        /// </summary>
        private const string PICTUREBOX_PICVWPRI = "picVwPri";
        private const string PICTUREBOX_PICVWTHM = "picVwThm";
        private const string PICTUREBOX_PICVWMED = "picVwMed";
        private const string PICTUREBOX_PICEDDESC = "picEdDesc";

        /// <summary>
        /// Backing table of the variant grid; LoadVariantGrid fills its ItemCode, ItemName, Attrib1
        /// to Attrib4 and IsDefault columns.
        /// </summary>
        private const string DATATABLE_DTVARTYPE = "dtVarType";

        private const string DATACOLUMN_DTVARTYPE_ITEMCODE = "ItemCode";
        private const string DATACOLUMN_DTVARTYPE_ITEMNAME = "ItemName";

        private const string USERDATASOURCE_UVARTYPE = "uVarType";

        private const string STATICTEXT_LBVARTYPE = "lbVarType";

        private const string COMBOBOX_CBVARTYPE = "cbVarType";

        private const string BUTTON_BTDEFAULT = "btDefault";

        private const string GRID_GRVARTYPE = "grVarType";

        private const string TABLE_NAME_VARIANT_TYPES = "ZEDS_VARIANTTYPES";
        private const string TABLE_NAME_WEB_ITEM_VARS = "ZEDS_WEBITEMVARS";
        private const string DATACOLUMN_DT_DETAILS = "U_Details";
        /// <summary>
        /// Bound to uVariantType, the source the code reads for the chosen variant type code;
        /// VariantTypeSelected compares it with NEW_VARIANT.
        /// </summary>
        private const string USERDATASOURCE_VARRIANTTYPE = "uVarTypeD";

        /// <summary>
        /// Every SAPbouiCOM field below is freed by Release on et_FORM_CLOSE and then set to null,
        /// so none of them may be used after the form closes.
        /// </summary>
        private SAPbouiCOM.DataTable dDT_ADDPROP;
        private SAPbouiCOM.DataTable dDT_TAGS;

        private SAPbouiCOM.Item itmwebCode;
        private SAPbouiCOM.UserDataSource uwebCode;
        private SAPbouiCOM.Item itmlanguage;
        private SAPbouiCOM.UserDataSource ulanguage;
        private SAPbouiCOM.Item itmwebName;
        private SAPbouiCOM.UserDataSource uwebName;
        private SAPbouiCOM.Item itmwebDesc;
        private SAPbouiCOM.UserDataSource uwebDesc;
        private SAPbouiCOM.Item itmpImage;
        private SAPbouiCOM.UserDataSource upImage;
        private SAPbouiCOM.Item itmthumb;
        private SAPbouiCOM.UserDataSource uthumb;
        private SAPbouiCOM.Item itmmediaFld;
        private SAPbouiCOM.UserDataSource umediaFld;
        private SAPbouiCOM.Item itmtag;
        private SAPbouiCOM.UserDataSource utag;
        private SAPbouiCOM.Item itmtemplate;
        private SAPbouiCOM.UserDataSource utemplate;
        private SAPbouiCOM.Item itmtype;
        private SAPbouiCOM.UserDataSource utype;
        private SAPbouiCOM.Item itmitemCode;
        private SAPbouiCOM.UserDataSource uitemCode;
        private SAPbouiCOM.Item itmitemName;
        private SAPbouiCOM.UserDataSource uitemName;
        private SAPbouiCOM.Item itmactive;
        private SAPbouiCOM.UserDataSource uactive;
        private SAPbouiCOM.Item itmbtOK;
        private SAPbouiCOM.Button bbtOK;
        private SAPbouiCOM.Item itmbtCancel;
        private SAPbouiCOM.Button bbtCancel;
        private SAPbouiCOM.Item itm3;
        private SAPbouiCOM.StaticText s3;
        private SAPbouiCOM.Item itmedWebPCode;
        private SAPbouiCOM.EditText eedWebPCode;
        private SAPbouiCOM.Item itm5;
        private SAPbouiCOM.StaticText s5;
        private SAPbouiCOM.Item itmcbLang;
        private SAPbouiCOM.ComboBox ccbLang;
        private SAPbouiCOM.Item itm7;
        private SAPbouiCOM.StaticText s7;
        private SAPbouiCOM.Item itmedWebName;
        private SAPbouiCOM.EditText eedWebName;
        private SAPbouiCOM.Item itm9;
        private SAPbouiCOM.StaticText s9;
        private SAPbouiCOM.Item itmedWebDesc;
        private SAPbouiCOM.EditText eedWebDesc;
        private SAPbouiCOM.Item itm11;
        private SAPbouiCOM.StaticText s11;
        private SAPbouiCOM.Item itmedPrimeImg;
        private SAPbouiCOM.EditText eedPrimeImg;
        private SAPbouiCOM.Item itm13;
        private SAPbouiCOM.StaticText s13;
        private SAPbouiCOM.Item itmedThumbImg;
        private SAPbouiCOM.EditText eedThumbImg;
        private SAPbouiCOM.Item itm15;
        private SAPbouiCOM.StaticText s15;
        private SAPbouiCOM.Item itmedAddMedia;
        private SAPbouiCOM.EditText eedAddMedia;
        private SAPbouiCOM.Item itmpicAddTag;
        private SAPbouiCOM.PictureBox ppicAddTag;
        private SAPbouiCOM.Item itmpicRemTag;
        private SAPbouiCOM.PictureBox ppicRemTag;
        private SAPbouiCOM.Item itm21;
        private SAPbouiCOM.StaticText s21;
        private SAPbouiCOM.Item itmgrAddProp;
        private SAPbouiCOM.Grid ggrAddProp;
        private SAPbouiCOM.Item itm23;
        private SAPbouiCOM.StaticText s23;
        private SAPbouiCOM.Item itmcbDetTemp;
        private SAPbouiCOM.ComboBox ccbDetTemp;
        private SAPbouiCOM.Item itm25;
        private SAPbouiCOM.StaticText s25;
        private SAPbouiCOM.Item itmopSingle;
        private SAPbouiCOM.OptionBtn oopSingle;
        private SAPbouiCOM.Item itmopVariant;
        private SAPbouiCOM.OptionBtn oopVariant;
        private SAPbouiCOM.Item itmgrTags;
        private SAPbouiCOM.Grid ggrTags;
        private SAPbouiCOM.Item itm28;
        private SAPbouiCOM.StaticText s28;
        private SAPbouiCOM.Item itmedB1Item;
        private SAPbouiCOM.EditText eedB1Item;
        private SAPbouiCOM.Item itm31;
        private SAPbouiCOM.StaticText s31;
        private SAPbouiCOM.Item itmedB1ItmNam;
        private SAPbouiCOM.EditText eedB1ItmNam;
        private SAPbouiCOM.Item itmcbActive;
        private SAPbouiCOM.CheckBox ccbActive;
        private SAPbouiCOM.Item itmpicVwPri;
        private SAPbouiCOM.LinkedButton ppicVwPri;
        private SAPbouiCOM.Item itmpicVwThm;
        private SAPbouiCOM.LinkedButton ppicVwThm;
        private SAPbouiCOM.Item itmpicVwMed;
        private SAPbouiCOM.LinkedButton ppicVwMed;
        private SAPbouiCOM.Item itmpicEdDesc;
        private SAPbouiCOM.LinkedButton ppicEdDesc;
        private SAPbouiCOM.DataTable ddtVarType;
        private SAPbouiCOM.Item itmuVarType;
        private SAPbouiCOM.UserDataSource uVarType;
        private SAPbouiCOM.Item itmlbVarType;
        private SAPbouiCOM.StaticText slbVarType;
        private SAPbouiCOM.Item itmcmVarType;
        private SAPbouiCOM.ComboBox ccmVarType;
        private SAPbouiCOM.Item itmbtDefault;
        private SAPbouiCOM.Button bbtDefault;
        private SAPbouiCOM.Item itmgrVarType;
        private SAPbouiCOM.UserDataSource uVariantType;
        private SAPbouiCOM.Item itmpicAddVar;
        private SAPbouiCOM.PictureBox ppicAddVar;
        private SAPbouiCOM.Item itmpicDelVar;
        private SAPbouiCOM.PictureBox ppicDelVar;
        private SAPbouiCOM.Grid ggrVarType;
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the specified parent add on.
        /// </summary>
        /// <param name="ParentAddOn">The parent add on.</param>
        /// <param name="FormUID">The form uid.</param>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            log.Debug("Initialise ZEDS_EditWebProducts Form.");
            // Assigned before base.InitializeObject; SboForm is used right after that call.
            this.FormXMLFile = ZEDS_EditWebProducts.FORM_ID;

            base.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.NativeForm, FormUID);
            string strNameSpace = this.GetType().Namespace;

            // Strips the first ".Forms" (six characters) from the namespace, so "melriNex.Forms"
            // becomes "melriNex". The form is registered under "UniqueID;namespace". If the
            // namespace has no ".Forms", IndexOf returns -1 and Remove throws
            // ArgumentOutOfRangeException.
            strNameSpace = strNameSpace.Remove(strNameSpace.IndexOf(".Forms"), 6);

            // Example key: a form whose UniqueID is "F_12" is stored under "F_12;melriNex".
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + strNameSpace, this);
            // Comes after registration and base initialization because LoadScreen reads SboForm's
            // items and data sources.
            LoadScreen();
        }

        /// <summary>
        /// Loads the screen.
        /// </summary>
        /// <returns></returns>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_EditWebProducts screen items.");
            // Each lookup names an ID that has to exist in the form layout, and each cast fixes
            // the control type the rest of the class expects for that item.
            dDT_ADDPROP = SboForm.DataSources.DataTables.Item(DATATABLE_DT_ADDPROP);
            dDT_TAGS = SboForm.DataSources.DataTables.Item(DATATABLE_DT_TAGS);

            uwebCode = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBCODE);
            ulanguage = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LANGUAGE);
            uwebName = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBNAME);
            uwebDesc = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBDESC);
            upImage = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_PIMAGE);
            uthumb = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_THUMB);
            umediaFld = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_MEDIAFLD);
            utag = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TAG);
            utemplate = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TEMPLATE);
            utype = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_TYPE);
            uitemCode = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ITEMCODE);
            uitemName = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ITEMNAME);
            uactive = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_ACTIVE);

            itmbtOK = SboForm.Items.Item(BUTTON_BTOK);
            bbtOK = (Button)(itmbtOK.Specific);
            itmbtCancel = SboForm.Items.Item(BUTTON_BTCANCEL);
            bbtCancel = (Button)(itmbtCancel.Specific);
            itm3 = SboForm.Items.Item(STATICTEXT_3);
            s3 = (StaticText)(itm3.Specific);
            itmedWebPCode = SboForm.Items.Item(EDITTEXT_EDWEBPCODE);
            eedWebPCode = (EditText)(itmedWebPCode.Specific);
            itm5 = SboForm.Items.Item(STATICTEXT_5);
            s5 = (StaticText)(itm5.Specific);
            itmcbLang = SboForm.Items.Item(COMBOBOX_CBLANG);
            ccbLang = (ComboBox)(itmcbLang.Specific);
            itm7 = SboForm.Items.Item(STATICTEXT_7);
            s7 = (StaticText)(itm7.Specific);
            itmedWebName = SboForm.Items.Item(EDITTEXT_EDWEBNAME);
            eedWebName = (EditText)(itmedWebName.Specific);
            itm9 = SboForm.Items.Item(STATICTEXT_9);
            s9 = (StaticText)(itm9.Specific);
            itmedWebDesc = SboForm.Items.Item(EDITTEXT_EDWEBDESC);
            eedWebDesc = (EditText)(itmedWebDesc.Specific);
            itm11 = SboForm.Items.Item(STATICTEXT_11);
            s11 = (StaticText)(itm11.Specific);
            itmedPrimeImg = SboForm.Items.Item(EDITTEXT_EDPRIMEIMG);
            eedPrimeImg = (EditText)(itmedPrimeImg.Specific);
            itm13 = SboForm.Items.Item(STATICTEXT_13);
            s13 = (StaticText)(itm13.Specific);
            itmedThumbImg = SboForm.Items.Item(EDITTEXT_EDTHUMBIMG);
            eedThumbImg = (EditText)(itmedThumbImg.Specific);
            itm15 = SboForm.Items.Item(STATICTEXT_15);
            s15 = (StaticText)(itm15.Specific);
            itmedAddMedia = SboForm.Items.Item(EDITTEXT_EDADDMEDIA);
            eedAddMedia = (EditText)(itmedAddMedia.Specific);
            itmpicAddTag = SboForm.Items.Item(PICTUREBOX_PICADDTAG);
            ppicAddTag = (PictureBox)(itmpicAddTag.Specific);
            itmpicRemTag = SboForm.Items.Item(PICTUREBOX_PICREMTAG);
            ppicRemTag = (PictureBox)(itmpicRemTag.Specific);
            itm21 = SboForm.Items.Item(STATICTEXT_21);
            s21 = (StaticText)(itm21.Specific);
            itmgrAddProp = SboForm.Items.Item(GRID_GRADDPROP);
            ggrAddProp = (Grid)(itmgrAddProp.Specific);
            itm23 = SboForm.Items.Item(STATICTEXT_23);
            s23 = (StaticText)(itm23.Specific);
            itmcbDetTemp = SboForm.Items.Item(COMBOBOX_CBDETTEMP);
            ccbDetTemp = (ComboBox)(itmcbDetTemp.Specific);
            itm25 = SboForm.Items.Item(STATICTEXT_25);
            s25 = (StaticText)(itm25.Specific);
            itmopSingle = SboForm.Items.Item(OPTIONBTN_OPSINGLE);
            oopSingle = (OptionBtn)(itmopSingle.Specific);
            itmopVariant = SboForm.Items.Item(OPTIONBTN_OPVARIANT);
            oopVariant = (OptionBtn)(itmopVariant.Specific);
            itmgrTags = SboForm.Items.Item(GRID_GRTAGS);
            ggrTags = (Grid)(itmgrTags.Specific);
            itm28 = SboForm.Items.Item(STATICTEXT_28);
            s28 = (StaticText)(itm28.Specific);
            itmedB1Item = SboForm.Items.Item(EDITTEXT_EDB1ITEM);
            eedB1Item = (EditText)(itmedB1Item.Specific);
            itm31 = SboForm.Items.Item(STATICTEXT_31);
            s31 = (StaticText)(itm31.Specific);
            itmedB1ItmNam = SboForm.Items.Item(EDITTEXT_EDB1ITMNAM);
            eedB1ItmNam = (EditText)(itmedB1ItmNam.Specific);
            itmcbActive = SboForm.Items.Item(CHECKBOX_CBACTIVE);
            ccbActive = (CheckBox)(itmcbActive.Specific);
            itmpicVwPri = SboForm.Items.Item(PICTUREBOX_PICVWPRI);
            ppicVwPri = (LinkedButton)(itmpicVwPri.Specific);
            itmpicVwThm = SboForm.Items.Item(PICTUREBOX_PICVWTHM);
            ppicVwThm = (LinkedButton)(itmpicVwThm.Specific);
            itmpicVwMed = SboForm.Items.Item(PICTUREBOX_PICVWMED);
            ppicVwMed = (LinkedButton)(itmpicVwMed.Specific);
            itmpicEdDesc = SboForm.Items.Item(PICTUREBOX_PICEDDESC);
            ppicEdDesc = (LinkedButton)(itmpicEdDesc.Specific);
            // Variant controls: the grid's table, the variant type combo and the Set Default
            // button, all shown or hidden together by ShowSingleOptions and ShowVariantOptions.
            ddtVarType = SboForm.DataSources.DataTables.Item(DATATABLE_DTVARTYPE);
            uVarType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_UVARTYPE);
            itmlbVarType = SboForm.Items.Item(STATICTEXT_LBVARTYPE);
            slbVarType = (StaticText)(itmlbVarType.Specific);
            itmcmVarType = SboForm.Items.Item(COMBOBOX_CBVARTYPE);
            ccmVarType = (ComboBox)(itmcmVarType.Specific);
            itmbtDefault = SboForm.Items.Item(BUTTON_BTDEFAULT);
            bbtDefault = (Button)(itmbtDefault.Specific);
            itmgrVarType = SboForm.Items.Item(GRID_GRVARTYPE);
            ggrVarType = (Grid)(itmgrVarType.Specific);
            uVariantType = SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_VARRIANTTYPE);

            // The IDs for these four items are constants declared near the end of the class.
            itmpicAddVar = SboForm.Items.Item(PICTUREBOX_BTADDVAR);
            ppicAddVar = (PictureBox)(itmpicAddVar.Specific);
            itmpicDelVar = SboForm.Items.Item(PICTUREBOX_BTDELVAR);
            ppicDelVar = (PictureBox)(itmpicDelVar.Specific);
            itmbtRefresh = SboForm.Items.Item(BUTTON_BTREFRESH);
            bbtRefresh = (Button)(itmbtRefresh.Specific);
            itmbtUpdateWeb = SboForm.Items.Item(BUTTON_UPDATE_SEARCH_INDEX);
            bbtUpdateWeb = (Button)(itmbtUpdateWeb.Specific);

            // Runs last, since it fills the combos and grids whose fields were cached above.
            PopulateControls();
        }

        /// <summary>
        /// Releases the buffer and set forms as nothing.
        /// </summary>
        private void Release()
        {
            try
            {
                // Reflection over non-public instance fields picks up both the explicitly private
                // fields and the undeclared-access ones near the end of the class.
                FieldInfo[] roFieldInfos = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo RelaseField in roFieldInfos)
                {
                    // The name filter takes every SAPbouiCOM type (Item, DataTable,
                    // UserDataSource, controls) and leaves out webItem, the caches and SAPbobsCOM
                    // recordsets.
                    if (RelaseField.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object fieldValue = RelaseField.GetValue(this);
                        if (fieldValue != null)
                        {
                            // After ReleaseComObject the wrapper can no longer be used, so the
                            // field is nulled to turn any later access into a null reference
                            // instead of a call on a released object.
                            Marshal.ReleaseComObject(RelaseField.GetValue(this));
                            RelaseField.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string sErr = string.Format("Release COM objects: {0}", ex.Message.ToString());
                log.Error(sErr, ex);
            }
        }

        /// <summary>
        /// Handles the exceptionith logging and display.
        /// </summary>
        /// <param name="Message">The message.</param>
        /// <param name="ex">The ex.</param>
        private void HandleException(string Message, Exception ex)
        {
            // Logs a wrapped exception, then builds one text from the message and the whole
            // inner-exception chain for both the status bar and a message box. Example: "Error
            // populating form" with an exception "Query failed" whose inner is "Timeout" gives
            // "Error populating form: Query failed; Timeout; ". With ex null only the message is
            // shown.
            log.Error(new Exception(Message, ex));

            var sb = new System.Text.StringBuilder();
            sb.Append(Message);
            if (ex != null)
                sb.Append(": ");
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sb.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sb.ToString(), 1, "&Ok");
        }
        #endregion

        #region Handling Events
        /// <summary>
        /// Handles all Item Before Events for the Form.
        /// </summary>
        /// <param name="FormUID">The form uid.</param>
        /// <param name="pVal">The p val.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                // Item_Before_Event returns false when a child modal form is still open; it has
                // already set BubbleEvent to false, so the event is cancelled and nothing else
                // runs.
                if (!Item_Before_Event(FormUID, ref pVal, ref BubbleEvent))
                {
                    return;
                }

                // OK and Cancel presses get their own handlers, whose result becomes BubbleEvent:
                // false cancels the press, so a failed validation or a declined cancel keeps the
                // form open.
                BoEventTypes EventType = pVal.EventType;
                if (EventType == BoEventTypes.et_ITEM_PRESSED)
                {
                    switch (pVal.ItemUID)
                    {
                        case ZEDS_EditWebProducts.BUTTON_BTOK:
                            BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        case ZEDS_EditWebProducts.BUTTON_BTCANCEL:
                            BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal);
                            break;
                        default:
                            HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                            break;
                    }
                }
                else
                {
                    // Every other event goes to the shared before-handler, which flushes the
                    // language being left and rejects duplicate tags.
                    HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                }
            }
            catch (Exception ex)
            {
                // A thrown handler is reported to the user, but BubbleEvent keeps whatever value
                // it had before the exception.
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Handles all Item After Events for the Form
        /// </summary>
        /// <param name="FormUID">The form uid.</param>
        /// <param name="pVal">The p val.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event After");
            try
            {
                // After-events: buttons are handled on et_ITEM_PRESSED, while the add and delete
                // variant picture boxes are handled on et_CLICK.
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTDEFAULT:
                                BubbleEvent = BUTTON_BTDEFAULT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_BTREFRESH:
                                BubbleEvent = BUTTON_BTREFRESH_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_UPDATE_SEARCH_INDEX:
                                BubbleEvent = BUTTON_BTUPDATEWEB_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case PICTUREBOX_BTADDVAR:
                                BubbleEvent = BUTTON_BTADDVAR_EVENT_AFTER(pVal);
                                break;
                            case PICTUREBOX_BTDELVAR:
                                BubbleEvent = BUTTON_BTDELVAR_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    // OnFormClose runs first because it still uses Father and the properties;
                    // Release then frees every SAPbouiCOM field, so nothing on the form can be
                    // used afterwards.
                    case BoEventTypes.et_FORM_CLOSE:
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

        #region Properties
        /// <summary>
        /// B1 item code the WebItem is loaded by in LoadWebItemData, sent to the catalog service
        /// and compared in ValidateDefaultItem; it must be set before LoadWebItemData and is
        /// cleared on close.
        /// </summary>
        public String ItemCode { get; set; }

        /// <summary>
        /// Language to open with. LoadLocaleComboChoices reads it during InitializeObject, so it
        /// must be set before that call to take effect; when empty the user's default language is
        /// chosen. It is cleared on close.
        /// </summary>
        public String LocaleCode { get; set; }

        /// <summary>
        /// Write-only; forwards straight to the SBO form's mode.
        /// </summary>
        public BoFormMode Mode
        {
            set
            {
                this.SboForm.Mode = value;
            }
        }

        private string InitialItemCode { get; set; }

        /// <summary>
        /// Parent list form; when set, its results are reloaded on close so edits show there.
        /// </summary>
        public ZEDS_ManageWebCats Father { get; set; }

        /// <summary>
        /// Lazily created list with one entry per locale; lookups use SingleOrDefault, which throws
        /// InvalidOperationException if two entries share a LocaleCode.
        /// </summary>
        private List<WebItemDetail> WebItemDetailsCache
        {
            get
            {
                if (_webItemDetails == null)
                {
                    _webItemDetails = new List<WebItemDetail>();
                }
                return _webItemDetails;
            }
        }

        /// <summary>
        /// Last variant grid content built by VariantHelper; DeleteVariant removes items from it in
        /// place, and UpdateWebItemData takes the variant item codes from it at save.
        /// </summary>
        private VariantWebItemDTO gridDTO { get; set; }
        #endregion

        #region Procedures

        /// <summary>
        /// Populates the controls.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_EditWebProducts controls.");
            Recordset rs = null;
            try
            {
                // Order matters: the template combo is filled here, before LoadWebItemData can
                // create cache entries or default selections that read it.
                LoadIcons();
                SetupTypeOptions();

                // Column 0 of the tags grid is widened and sorted ascending by clicking its title.
                ggrTags.Columns.Item(0).Width = 362;
                ggrTags.Columns.Item(0).TitleObject.Sortable = true;
                ggrTags.Columns.Item(0).TitleObject.Sort(BoGridSortType.gst_Ascending);

                // Runs before the WebItem is loaded, so the language combo is filled and
                // preselected from LocaleCode when LoadWebItemData starts.
                LoadLocaleComboChoices();
                LoadAdditionalPropertiesGridInfo(rs);
                PopulateTemplateCombo();
                // Auto selection lets DeleteTagRow find the selected row through Rows.IsSelected.
                ggrTags.SelectionMode = BoMatrixSelect.ms_Auto;
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                if (rs != null)
                    Marshal.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Loads the icons.
        /// </summary>
        private void LoadIcons()
        {
            ppicAddTag.Picture = ImageIcons.PlusIcon;
            ppicRemTag.Picture = ImageIcons.MinusIcon;
            ppicAddVar.Picture = ImageIcons.PlusIcon;
            ppicDelVar.Picture = ImageIcons.MinusIcon;
        }

        /// <summary>
        /// Setups the type options.
        /// </summary>
        private void SetupTypeOptions()
        {
            // Grouping in both directions makes the two buttons mutually exclusive.
            oopSingle.GroupWith(oopVariant.Item.UniqueID);
            oopVariant.GroupWith(oopSingle.Item.UniqueID);
        }

        private void LoadVariantTypesCombo()
        {
            // Clears and refills the combo from a named query, then appends the "New" entry; the
            // existence check keeps it from being added twice when RefreshList reloads the list.
            ControlHelper.ClearValidValues(ccmVarType);
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccmVarType, "ZEDS_VariantTypes_LoadVariants", "Select Variant Type");
            if (!ControlHelper.ValidValuesHasValue(ccmVarType, NEW_VARIANT, BoSearchKey.psk_ByValue))
            {
                ccmVarType.ValidValues.Add(NEW_VARIANT, NEW_VARIANT_TYPE);
            }
        }

        /// <summary>
        /// Handles the explicit item event before.
        /// </summary>
        /// <param name="FormUID">The form uid.</param>
        /// <param name="pVal">The p val.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Allows the event unless a case below cancels it.
            BubbleEvent = true;
            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    switch (pVal.ItemUID)
                    {
                        case COMBOBOX_CBLANG:
                            // In the before phase the combo still shows the language being left,
                            // so this stores the screen into that language's cache entry before
                            // the after handler loads the new one. An empty value means nothing
                            // was selected yet, so there is nothing to flush.
                            _localeCache = ccbLang.Value.Trim();
                            if (!string.IsNullOrEmpty(_localeCache))
                            {
                                UpdateWebItemDetailsCache();
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case BoEventTypes.et_VALIDATE:
                    switch (pVal.ItemUID)
                    {
                        case ZEDS_EditWebProducts.GRID_GRTAGS:
                            // Cancels validation of a Tag cell when any two tags are equal, so the
                            // edit is refused and the user sees the message.
                            if (pVal.ColUID == DATACOLUMN_DT_TAGS_TAG)
                            {
                                if (IsDuplicateTag())
                                {
                                    BubbleEvent = false;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the button pressed event.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        public bool BUTTON_BTADDVAR_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTADDVAR_EVENT_AFTER");
            // Returns true whether or not the picker opens; AddProductAsVariant reports its own
            // refusals.
            AddProductAsVariant();
            return true;
        }

        /// <summary>
        /// Handles the button pressed event.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        public bool BUTTON_BTDELVAR_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTDELVAR_EVENT_AFTER");
            // Returns false when no row is selected or the default item is selected.
            return DeleteVariant(pVal);
        }

        /// <summary>
        /// Buttons the keyselectdefault pressed event.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        /// <returns></returns>
        public bool BUTTON_BTDEFAULT_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTDEFAULT_PRESSED_EVENT_AFTER");

            return SetAsDefault(pVal);
        }

        /// <summary>
        /// Buttons the key select refresh pressed event.
        /// </summary>
        /// <param name="pVal">The pVal.</param>
        /// <returns></returns>
        public bool BUTTON_BTREFRESH_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTREFRESH_PRESSED_EVENT_AFTER");

            // Re-queries the stored variant codes and merges them with the rows already in the
            // grid.
            PopulateVariants();

            return true;
        }

        /// <summary>
        /// Buttons the keyselectok pressed event.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        public bool BUTTON_BTOK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_BEFORE");

            // In Add or Update mode: flush the current language, validate all languages, write the
            // WebItem, save it to B1, then reindex. A failed validation returns false and cancels
            // the press.
            if (pVal.FormMode != (int)BoFormMode.fm_OK_MODE)
            {
                UpdateWebItemDetailsCache();
                if (ValidateWebItemData())
                {
                    UpdateWebItemData();
                    // The reindex runs only after UpdateToB1 returns, so a save that throws skips
                    // it and is reported by HANDLE_ITEM_EVENT_BEFORE's catch.
                    webItem.UpdateToB1();
                    UpdateProduct();
                }
                else
                {
                    return false;
                }
            }

            // pVal.FormMode is the mode when the press began, so a save in this same press does
            // not close the form; only a press in OK mode closes it.
            if (pVal.FormMode == (int)BoFormMode.fm_OK_MODE)
            {
                SboForm.Close();
            }
            return true;
        }

        /// <summary>
        /// Buttons the keyselectupdateweb pressed event.
        /// </summary>
        /// <param name="pVal">The p val.</param>
        public bool BUTTON_BTUPDATEWEB_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTUPDATEWEB_PRESSED_EVENT_AFTER");
            UpdateProduct();
            return true;
        }

        private void UpdateProduct()
        {
            // Sends ItemCode, the item the form was opened for, not the default variant item in
            // uitemCode; the success text is set only if Update returns without throwing.
            welnoTra.BLL.Objects.RestClients.CatalogService client = Utils.CatalogServiceUtils.InitService(SBO_Company);
            client.Update(ItemCode);
            SBO_Application.StatusBar.SetText("Search index updated.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
        }

        /// <summary>
        /// Handles the explicit item event.
        /// </summary>
        /// <param name="FormUID">The form uid.</param>
        /// <param name="pVal">The p val.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Lets every after-event continue; the cases below only react to it.
            BubbleEvent = true;
            switch (pVal.EventType)
            {
                case BoEventTypes.et_COMBO_SELECT:
                    switch (pVal.ItemUID)
                    {
                        case COMBOBOX_CBVARTYPE:
                            VariantTypeSelected();
                            break;

                        case COMBOBOX_CBLANG:
                            // After a WebItem is loaded and a language was given, switching loads
                            // that language's cached details. Before that, for example while
                            // webItem is still null, the choice is only stored in LocaleCode.
                            if (!string.IsNullOrEmpty(LocaleCode) && webItem != null)
                            {
                                HANDLE_CBLANG_COMBO_SELECT(pVal);
                            }
                            else
                            {
                                LocaleCode = ccbLang.Selected.Value;
                            }
                            break;
                    }
                    break;

                case BoEventTypes.et_ITEM_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case OPTIONBTN_OPVARIANT:
                            // Freezing stops the form from redrawing for each of the many moves
                            // and visibility changes.
                            SboForm.Freeze(true);
                            ShowVariantOptions();
                            SboForm.Freeze(false);
                            break;

                        case OPTIONBTN_OPSINGLE:
                            SboForm.Freeze(true);
                            ShowSingleOptions();
                            SboForm.Freeze(false);
                            break;

                        case PICTUREBOX_PICADDTAG:
                            AddTagRow();
                            break;

                        case PICTUREBOX_PICREMTAG:
                            DeleteTagRow();
                            break;

                        case PICTUREBOX_PICVWMED:
                            HANDLE_PICVWMED_CLICK(pVal);
                            break;

                        case PICTUREBOX_PICVWPRI:
                            HANDLE_PICVWPRI_CLICK(pVal);
                            break;

                        case PICTUREBOX_PICVWTHM:
                            HANDLE_PICVWTHM_CLICK(pVal);
                            break;

                        case PICTUREBOX_PICEDDESC:
                            HANDLE_PICEDDESC_CLICK(pVal);
                            break;

                        default:
                            break;
                    }
                    break;
                case BoEventTypes.et_LOST_FOCUS:
                    switch (pVal.ItemUID)
                    {
                        // Clearing the web name and leaving the field unticks Active, so a product
                        // without a name is not saved as active.
                        case EDITTEXT_EDWEBNAME:
                            if (string.IsNullOrEmpty(eedWebName.Value))
                            {
                                uactive.Value = "N";
                            }
                            break;
                        default:
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// "New" opens the variant type editor in Add mode with this form as owner; any other type
        /// seeds the grid only if the grid is still empty.
        /// </summary>
        private void VariantTypeSelected()
        {
            if (uVariantType.Value == NEW_VARIANT)
            {
                ZEDS_AddEditVariantType newVariantType = new ZEDS_AddEditVariantType();
                newVariantType.InitializeObject(m_ParentAddon, string.Empty, this);
                newVariantType.SboForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            else
            {
                if (ddtVarType.Rows.Count == 0 && !string.IsNullOrEmpty(ccmVarType.Selected.Value))
                {
                    // Seeds the grid with this product alone and makes its first row the default
                    // item, filling the default code and name fields from row 0.
                    AddWebProductsToGrid(new List<string>() { ItemCode });
                    uitemCode.Value = ddtVarType.GetValue("ItemCode", 0).ToString();
                    eedB1ItmNam.Value = ddtVarType.GetValue("ItemName", 0).ToString();
                }
            }
        }

        /// <summary>
        /// Shows the single options.
        /// </summary>
        private void ShowSingleOptions()
        {
            // Focus moves to the web name field first so none of the controls hidden below keeps
            // the focus.
            eedWebName.Item.Click();
            itmbtDefault.Visible = false;
            itmlbVarType.Visible = false;
            itmcmVarType.Visible = false;
            itmgrVarType.Visible = false;
            itmpicAddVar.Visible = false;
            itmpicDelVar.Visible = false;
            itmbtRefresh.Visible = false;
            // The single layout moves label 31 and the item-code field to 407 and label 28 and the
            // name field to 428, so each label sits beside its field with the captions set below.
            itm31.Top = 407;
            itm28.Top = 428;
            itmedB1Item.Top = 407;
            itmedB1ItmNam.Top = 428;
            s31.Caption = "B1 Item Code";
            s28.Caption = "B1 Item Name";
            // The form is 131 shorter than in the variant layout (575 against 706), and OK,
            // Cancel, Active and Update Web each move up by the same 131 (e.g. 638 to 507).
            SboForm.Height = 575;
            itmbtOK.Top = 507;
            itmbtCancel.Top = 507;
            itmcbActive.Top = 479;
            itmbtUpdateWeb.Top = 507;
        }

        /// <summary>
        /// Shows the variant options.
        /// </summary>
        private void ShowVariantOptions()
        {
            itmbtDefault.Visible = true;
            itmlbVarType.Visible = true;
            itmcmVarType.Visible = true;
            itmgrVarType.Visible = true;
            itmpicAddVar.Visible = true;
            itmpicDelVar.Visible = true;
            itmbtRefresh.Visible = true;
            // In this layout label 28 is placed beside the item-code field at 428 and label 31
            // beside the name field at 449, so the captions below swap which label says code and
            // which says name.
            itm31.Top = 449;
            itm28.Top = 428;
            itmedB1Item.Top = 428;
            itmedB1ItmNam.Top = 449;
            s28.Caption = "Default B1 Item Code";
            s31.Caption = "Default B1 Item Name";
            SboForm.Height = 706;
            itmbtOK.Top = 638;
            itmbtCancel.Top = 638;
            itmcbActive.Top = 610;
            itmbtUpdateWeb.Top = 638;
        }

        /// <summary>
        /// Determines whether the specified show message is duplicate tag.
        /// </summary>
        /// <param name="showMessage">if set to <c>true</c> [show message].</param>
        /// <returns></returns>
        private bool IsDuplicateTag(bool showMessage = true)
        {
            // Compares raw, untrimmed, case-sensitive cell text. Example: "red", "blue", "red"
            // returns true at row 2; "red" and "Red" are different, and two blank rows count as
            // duplicates.
            List<string> tags = new List<string>();
            for (int i = 0; i < dDT_TAGS.Rows.Count; i++)
            {
                if (tags.IndexOf(dDT_TAGS.GetValue(DATACOLUMN_DT_TAGS_TAG, i).ToString()) >= 0)
                {
                    if (showMessage)
                    {
                        SBO_Application.MessageBox("Duplicate tags are not allowed.", 1, "Ok");
                    }
                    return true;
                }
                tags.Add(dDT_TAGS.GetValue(DATACOLUMN_DT_TAGS_TAG, i).ToString());
            }
            return false;
        }

        private void HANDLE_PICEDDESC_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_PICVWTHM_CLICK");
            // Opens the portal viewer as an HTML editor on the description. udSignalControl marks
            // which data source SetHTMLDesc writes back to, and _portalViewerCache keeps the
            // starting text so a change can be detected.
            ZEDS_PortalViewer pv = new ZEDS_PortalViewer();
            pv.BrowserMode = zed_BrowserMode.zed_en_HTMLEdit;
            pv.SetHTMLField = SetHTMLDesc;
            pv.Content = uwebDesc.Value.Trim();
            udSignalControl = uwebDesc;
            _portalViewerCache = uwebDesc.Value.Trim();
            pv.InitializeObject(m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Handles the pic vw thm click.
        /// </summary>
        /// <param name="pVal">The p val.</param>
        private void HANDLE_PICVWTHM_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_PICVWTHM_CLICK");
            // Same callback scheme as the description editor, but the viewer browses for files
            // restricted to images and writes back to the thumbnail field.
            ZEDS_PortalViewer pv = new ZEDS_PortalViewer();
            pv.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            pv.SetHTMLField = SetHTMLDesc;
            pv.Content = uthumb.Value.Trim();
            pv.RestrictFileTypes(AllowedFileTypes.Image, string.Empty);
            _portalViewerCache = uthumb.Value.Trim();
            udSignalControl = uthumb;
            pv.InitializeObject(m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Handles the pic vw pri click.
        /// </summary>
        /// <param name="pVal">The p val.</param>
        private void HANDLE_PICVWPRI_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_PICVWPRI_CLICK");
            // Image-restricted file browse for the primary image, written back through
            // SetHTMLDesc.
            ZEDS_PortalViewer pv = new ZEDS_PortalViewer();
            pv.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            pv.SetHTMLField = SetHTMLDesc;
            pv.RestrictFileTypes(AllowedFileTypes.Image, string.Empty);
            pv.Content = upImage.Value.Trim();
            _portalViewerCache = upImage.Value.Trim();
            udSignalControl = upImage;
            pv.InitializeObject(m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Handles the pic vw med click.
        /// </summary>
        /// <param name="pVal">The p val.</param>
        private void HANDLE_PICVWMED_CLICK(ItemEvent pVal)
        {
            log.Debug("HANDLE_PICVWMED_CLICK");
            // File browse for the media folder with no file type restriction.
            ZEDS_PortalViewer pv = new ZEDS_PortalViewer();
            pv.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            pv.SetHTMLField = SetHTMLDesc;
            pv.Content = umediaFld.Value.Trim();
            _portalViewerCache = umediaFld.Value.Trim();
            udSignalControl = umediaFld;
            pv.InitializeObject(m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Handles the cblang combo select.
        /// </summary>
        /// <param name="pVal">The p val.</param>
        private void HANDLE_CBLANG_COMBO_SELECT(ItemEvent pVal)
        {
            // LoadWebItemDetails may set OK mode; Update mode is forced afterwards so the form
            // shows a change after a language switch.
            LoadWebItemDetails(ccbLang.Selected.Value);
            SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        private bool ValidateWebItemData()
        {
            // Checks every cached language, not just the one on screen, but focuses the name field
            // that shows the current language only.
            foreach (var details in WebItemDetailsCache)
            {
                if (string.IsNullOrEmpty(details.WebName))
                {
                    SBO_Application.MessageBox("Web products must have a Product Web Name for each language you selected.");
                    eedWebName.Item.Click();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Buttons the keyselectcancel pressed event.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");
            // Only Update mode asks; MessageBox returns the 1-based index of the pressed button,
            // so 2 means "Cancel", which cancels the close.
            if (pVal.FormMode == (int)BoFormMode.fm_UPDATE_MODE)
            {
                if (SBO_Application.MessageBox("Are you sure you want to cancel unsaved changes?", 1, "OK", "Cancel") == 2) return false;
            }
            return true;
        }

        /// <summary>
        /// On the form close.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
            // Clearing both properties means a reused instance must have them set again before the
            // next load.
            ItemCode = "";
            LocaleCode = "";
            if (Father != null)
            {
                Father.ReloadResults();
            }
        }

        private void LoadDefaultSelections()
        {
            // Starts from the first template, then switches to the B2B configuration's default
            // only if the combo holds it, because selecting a missing value by value would fail.
            if (ccbDetTemp.ValidValues.Count > 0) ccbDetTemp.Select(0, BoSearchKey.psk_Index);

            welnoTra.BLL.Objects.B2BConfig config = PortalConfig.GetB2BConfig(SBO_Company);
            if (config != null)
            {
                if (ControlHelper.ValidValuesHasValue(ccbDetTemp, config.DefaultProductDetailsTemplate, BoSearchKey.psk_ByValue))
                {
                    ccbDetTemp.Select(config.DefaultProductDetailsTemplate, BoSearchKey.psk_ByValue);
                }
            }
        }

        /// <summary>
        /// Loads the details of the web item.
        /// </summary>
        /// <param name="localeCode">The locale code.</param>
        private void LoadWebItemDetails(string localeCode)
        {
            SboForm.Freeze(true);
            try
            {
                // Gets or creates the cache entry for the language, copies its fields onto the
                // screen, reloads the variants, and fills each property row's value for this
                // language or blanks it.
                bool CacheAdded = false;
                _localeCache = localeCode;
                WebItemDetail details = WebItemDetailsCache.SingleOrDefault(x => x.LocaleCode == localeCode);
                if (details == null)
                {
                    AddWebItemDetailCache();
                    details = WebItemDetailsCache.SingleOrDefault(x => x.LocaleCode == localeCode);
                    CacheAdded = true;
                }

                uwebName.Value = details.WebName;
                uwebDesc.Value = details.WebDescription;
                upImage.Value = details.PrimaryImage;
                uthumb.Value = details.ThumbnailImage;
                umediaFld.Value = details.MediaFolder;
                utemplate.Value = details.Template;
                // PopulateVariants already rebuilds the grid and sets gridDTO through
                // AddWebProductsToGrid; the check below redraws from gridDTO or empties the grid
                // when there is none.
                PopulateVariants();
                if (gridDTO != null)
                {
                    LoadVariantGrid(gridDTO);
                }
                else
                {
                    ClearVariantsGrid();
                }

                for (int i = 0; i < dDT_ADDPROP.Rows.Count; i++)
                {
                    string UDFName = dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_UDFNAME, i).ToString();
                    // Rows are matched on both locale and UDF name; a property with no stored
                    // value for this language shows as blank instead of keeping the previous
                    // language's value.
                    WebItemAdditionalProperty addProperty = details.AdditionalProperties.Where(x => x.LocaleCode == _localeCache && x.UDFName == UDFName).FirstOrDefault();
                    if (addProperty != null)
                        dDT_ADDPROP.SetValue(DATACOLUMN_DT_ADDPROP_VALUE, i, addProperty.Value);
                    else
                        dDT_ADDPROP.SetValue(DATACOLUMN_DT_ADDPROP_VALUE, i, "");
                }
                // An existing entry returns the form to OK mode, so just viewing a language does
                // not mark it dirty; a new entry leaves the mode as is.
                if (!CacheAdded)
                {
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void AddTagRow()
        {
            // With duplicates already present nothing is added and no message is shown. Example:
            // one blank row exists, so a second blank row can be added, but a third add is refused
            // silently.
            if (!IsDuplicateTag(false))
            {
                dDT_TAGS.Rows.Add();
                ggrTags.SetCellFocus(ggrTags.Rows.Count - 1, 0);
            }
        }

        private void DeleteTagRow()
        {
            // Only the first selected row is deleted, from the WebItem and the table at the same
            // index. Example: tags "a", "b", "c" with row 1 selected leave "a", "c". Update mode
            // is set even when nothing was selected.
            bool selected = false;
            for (int i = 0; i < ggrTags.Rows.Count; i++)
            {
                if (ggrTags.Rows.IsSelected(i))
                {
                    webItem.DeleteTag(i);
                    dDT_TAGS.Rows.Remove(i);
                    selected = true;
                    break;
                }
            }
            if (!selected)
            {
                SBO_Application.MessageBox("Please select a tag row to delete.", 1, "Ok");
            }
            SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// Updates the web item data.
        /// </summary>
        private void UpdateWebItemData()
        {
            // Update Header
            List<string> items = new List<string>();
            // The variant codes come from gridDTO; with no grid an empty list is passed, as for a
            // single product.
            if (gridDTO != null && gridDTO.Items.Count > 0)
            {
                items = gridDTO.Items.Select(x => x.ItemCode).ToList();
            }
            webItem.UpdateHeader((oopSingle.Selected ? zed_WebItemType.zwit_Single : zed_WebItemType.zwit_Variant),
                (uactive.Value == "Y" ? true : false), uitemCode.Value, uVariantType.Value, items);

            // Each cached language is added to the WebItem or updated if it already has a detail
            // for that locale; values are trimmed only here at save.
            foreach (WebItemDetail item in WebItemDetailsCache)
            {
                var wid = webItem.Details.FirstOrDefault(x => x.LocaleCode == item.LocaleCode);
                if (wid == null)
                {
                    webItem.AddDetail(item.WebName.Trim(), item.WebDescription.Trim(), item.LocaleCode, item.PrimaryImage.Trim(),
                    item.ThumbnailImage.Trim(), item.MediaFolder.Trim(), item.Template.Trim());
                }
                else
                {
                    webItem.UpdateDetail(item.WebName.Trim(), item.WebDescription.Trim(), item.LocaleCode, item.PrimaryImage.Trim(),
                        item.ThumbnailImage.Trim(), item.MediaFolder.Trim(), item.Template.Trim());
                }
            }
            // Tags are written by row index, so row i overwrites WebItem tag i.
            for (int i = 0; i < dDT_TAGS.Rows.Count; i++)
            {
                webItem.UpdateTag(i, dDT_TAGS.GetValue(DATACOLUMN_DT_TAGS_TAG, i).ToString().Trim());
            }
            // Properties of every cached language are written, not only those of the language on
            // screen.
            foreach (WebItemDetail wid in WebItemDetailsCache)
            {
                foreach (WebItemAdditionalProperty wiap in wid.AdditionalProperties)
                {
                    webItem.UpdateAdditionalProperty(wiap.Name, wiap.UDFName, wiap.Value, wiap.LocaleCode);
                }
            }
        }

        /// <summary>
        /// Updates the web item details cache.
        /// </summary>
        private void UpdateWebItemDetailsCache()
        {
            // Creates the entry for _localeCache if missing, replaces that locale's properties
            // with the grid rows, then copies the header fields; _localeCache must name the
            // language whose values the screen shows.
            WebItemDetail item = WebItemDetailsCache.SingleOrDefault(x => x.LocaleCode == _localeCache);
            if (item == null)
            {
                AddWebItemDetailCache();
                item = WebItemDetailsCache.SingleOrDefault(x => x.LocaleCode == _localeCache);
            }
            item.AdditionalProperties.RemoveAll(x => x.LocaleCode == _localeCache);
            for (int i = 0; i < dDT_ADDPROP.Rows.Count; i++)
            {
                item.AdditionalProperties.Add(new WebItemAdditionalProperty()
                {
                    LocaleCode = _localeCache,
                    UDFName = dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_UDFNAME, i).ToString().Trim(),
                    Name = dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_PROPERTY, i).ToString().Trim(),
                    Value = dDT_ADDPROP.GetValue(DATACOLUMN_DT_ADDPROP_VALUE, i).ToString().Trim()
                });
            }
            item.WebName = uwebName.Value;
            item.WebDescription = uwebDesc.Value;
            item.PrimaryImage = upImage.Value;
            item.ThumbnailImage = uthumb.Value;
            item.MediaFolder = umediaFld.Value;
            item.Template = utemplate.Value;
        }

        /// <summary>
        /// Adds the web item detail cache.
        /// </summary>
        private void AddWebItemDetailCache()
        {
            // New language entries start blank and take the first template in the combo, not the
            // B2B configuration default.
            WebItemDetail item = new WebItemDetail();
            item.LocaleCode = _localeCache;
            item.PrimaryImage = string.Empty;
            item.Template = ccbDetTemp.ValidValues.Count > 0 ? ccbDetTemp.ValidValues.Item(0).Value : string.Empty;
            item.ThumbnailImage = string.Empty;
            item.WebDescription = string.Empty;
            item.WebName = string.Empty;
            item.MediaFolder = string.Empty;
            WebItemDetailsCache.Add(item);
        }

        /// <summary>
        /// Loads the additional properties grid information.
        /// </summary>
        /// <param name="rs">The rs.</param>
        private void LoadAdditionalPropertiesGridInfo(Recordset rs)
        { 
           SboForm.Freeze(true);
            try
            {
                // Picks the HANA or the other dialect of the named query according to the
                // company's database server type.
                string strQry = QueryHelper.GetResourceQuery("SQL_LoadWebItemAdditionalPropertyNames", (SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB ? true : false));

                rs = v33ParentSboForm.GetNewRecordSet();
                rs.DoQuery(strQry);

                // Rows are preallocated from RecordCount and filled by index. Example: three
                // property definitions give three rows holding UDFName, Description and a blank
                // value.
                dDT_ADDPROP.Rows.Add(rs.RecordCount);
                int iRowCount = 0;
                while (!rs.EoF)
                {
                    dDT_ADDPROP.SetValue(0, iRowCount, ((rs.Fields.Item(ZEDS_EditWebProducts.DATACOLUMN_DT_ADDPROP_UDFNAME).Value)).ToString());
                    dDT_ADDPROP.SetValue(1, iRowCount, ((rs.Fields.Item("Description").Value)).ToString());
                    dDT_ADDPROP.SetValue(2, iRowCount, "");
                    iRowCount++;
                    rs.MoveNext();
                }
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Populates the template combo.
        /// </summary>
        private void PopulateTemplateCombo()
        {
            log.Debug("Populating combobox Product Details template.");
            ControlHelper.ClearValidValues(ccbDetTemp);

            List<TemplateMeta> templates = new List<TemplateMeta>();
            var client = TemplateMetaServiceUtils.InitService(SBO_Company);
            templates = client.GetAllTemplateMeta();
            templates.ForEach(x =>
            {
                // Keeps templates whose comma-separated context contains an exact "ProductDetails"
                // entry. Example: "Category,ProductDetails" is kept, "ProductList" is not, and
                // "Category, ProductDetails" with a space is not. The file name is the stored
                // value and the friendly name is shown.
                if (x.TemplateContext != null &&
                    x.TemplateContext.Split(',').ToList().Any(y => TEMPLATECONTEXT.Split(',').ToList().Contains(y)))
                {
                    ccbDetTemp.ValidValues.Add(x.FileName, x.FriendlyName);
                }
            });
        }

        /// <summary>
        /// Loads the locale combo choices.
        /// </summary>
        private void LoadLocaleComboChoices()
        {
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccbLang, "SQL_LoadPortalLanguageChoices", false);

            // With no LocaleCode the combo is set to SelectedLanguage after
            // LoadDefaultUserLanguage; otherwise to the given LocaleCode.
            if (string.IsNullOrEmpty(LocaleCode))
            {
                LoadDefaultUserLanguage();
                LanageUtils.SetUserLanguage(SBO_Company, ccbLang, SelectedLanguage);
            }
            else
            {
                LanageUtils.SetUserLanguage(SBO_Company, ccbLang, LocaleCode);
            }
        }

        /// <summary>
        /// Loads the web item data.
        /// </summary>
        public void LoadWebItemData(bool isAdd = false)
        {
            try
            {
                // A fresh WebItem is loaded each call, but the details cache is appended to, so
                // loading is meant to happen once per form.
                webItem = new WebItem();
                webItem.Company = SBO_Company;
                webItem.LoadFromB1ByItem(ItemCode);
                if (string.IsNullOrEmpty(LocaleCode))
                {
                    ccbLang.Select(0, BoSearchKey.psk_Index);
                }

                // When adding, the cache is filled only if the item already has details, then the
                // combo is set to LocaleCode; otherwise every stored language is cached.
                if (isAdd)
                {
                    if (webItem.Details.Count > 0)
                    {
                        LoadWebItemDetailsCache();
                    }
                    ccbLang.Select(LocaleCode, BoSearchKey.psk_ByValue);
                }
                else
                {
                    LoadWebItemDetailsCache();
                }
                LoadWebItemToForm();
                // Set after loading so that only later edits put the form in Update mode.
                SboForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This exact message from LoadFromB1ByItem opens the product validation form and
                // closes this one instead of showing the generic error.
                if (ex.Message == "Duplicate Item Master references for Web Item, unable to load object.")
                {
                    SBO_Application.MessageBox("There are duplicate web items for this product, please remove the invalid item.");
                    ZEDS_ValidateProducts uf = new ZEDS_ValidateProducts();
                    uf.InitializeObject(m_ParentAddon, string.Empty);
                    SboForm.Close();
                    return;
                }
                HandleException("Error loading web item", ex);
            }
        }

        private void LoadWebItemDetailsCache()
        {
            // Each stored detail is added as it is, and the WebItem's additional properties for
            // the same locale are attached to the entry found for that locale.
            foreach (var item in webItem.Details)
            {
                WebItemDetailsCache.Add(item);
                var detailObj = WebItemDetailsCache.FirstOrDefault(x => x.LocaleCode == item.LocaleCode);
                var addProperties = webItem.AdditionalProperties.Where(x => x.LocaleCode == item.LocaleCode).ToList();
                if (addProperties != null)
                    foreach (var addProp in addProperties)
                        detailObj.AdditionalProperties.Add(addProp);
            }
        }

        /// <summary>
        /// Loads the web item to the screen.
        /// </summary>
        private void LoadWebItemToForm()
        {
            try
            {
                // Loads the variant types before setting uVariantType so the stored type is in the
                // combo's list.
                SboForm.Freeze(true);
                uitemCode.Value = webItem.ItemCode;
                InitialItemCode = webItem.ItemCode;
                uitemName.Value = webItem.ItemName;
                uwebCode.Value = webItem.Code;
                uactive.Value = webItem.Active ? "Y" : "N";
                utype.Value = webItem.WebItemType.ToString();

                LoadVariantTypesCombo();
                uVariantType.Value = webItem.VariantType;

                // utype holds the enum name; any value other than the single type's name shows the
                // variant layout.
                if (utype.Value == zed_WebItemType.zwit_Single.ToString())
                {
                    oopSingle.Selected = true;
                    ShowSingleOptions();
                }
                else
                {
                    oopVariant.Selected = true;
                    ShowVariantOptions();
                }
                // A new item gets the default template and a cache entry for LocaleCode built from
                // the current screen; tags and languages are loaded only for an existing item.
                if (webItem.IsNew)
                {
                    LoadDefaultSelections();
                    _localeCache = LocaleCode;
                    UpdateWebItemDetailsCache();
                }
                else
                {
                    if (WebItemDetailsCache.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(LocaleCode))
                        {
                            ulanguage.Value = LocaleCode;
                            LoadWebItemDetails(LocaleCode);
                        }
                        else//There is no locale context so just select first webitemdetail locale
                        {
                            // With no language given, the first stored detail's locale is shown.
                            ulanguage.Value = webItem.Details.FirstOrDefault().LocaleCode;
                            LoadWebItemDetails(webItem.Details.FirstOrDefault().LocaleCode);
                            PopulateVariants();
                        }
                    }

                    //DT_Tags
                    dDT_TAGS.Rows.Add(webItem.Tags.Count);
                    webItem.Tags.ForEach(x =>
                    {
                        dDT_TAGS.SetValue(DATACOLUMN_DT_TAGS_TAG, webItem.Tags.IndexOf(x), x.Tag);

                    });
                }

                eedWebName.Item.Click();
            }
            catch (Exception ex)
            {
                HandleException(ex.Message, ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        public void SetHTMLDesc(string value)
        {
            // Callback from the portal viewer: writes the returned value into the field that
            // opened it and sets Update mode only if the value changed. Example: "a.jpg" returned
            // as "b.jpg" marks the form dirty; returned unchanged it does not. One viewer target
            // is tracked at a time.
            if ((udSignalControl != null))
            {
                udSignalControl.Value = value;
            }

            if (_portalViewerCache != value)
            {
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            udSignalControl = null;
            _portalViewerCache = string.Empty;
        }

        private void PopulateVariants()
        {
            List<string> codes = new List<string>();
            Recordset rs = v33ParentSboForm.GetNewRecordSet();
            try
            {
                // Single quotes in the web code are doubled before formatting into the query, e.g.
                // "AB'1" becomes "AB''1".
                rs.DoQuery(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddEditWebProducts_LoadProductVariantsByCode"), uwebCode.Value.ToString().Replace("'", "''")));

                while (!rs.EoF)
                {
                    codes.Add(rs.Fields.Item("U_OITMCODE").Value.ToString());
                    rs.MoveNext();
                }
                // The collected codes are merged with the grid's rows, and the result replaces
                // gridDTO and moves an OK-mode form to Update mode.
                AddWebProductsToGrid(codes);
            }
            catch (Exception ex)
            {
                // Rethrown with context; the recordset is still released in finally.
                throw new Exception("Populate variants failed. See inner exception for details.", ex);
            }
            finally
            {
                if (rs != null)
                {
                    Marshal.ReleaseComObject(rs);
                    rs = null;
                }
            }
        }

        private void LoadVariantGrid(VariantWebItemDTO gridItems)
        {
            // The grid is rebuilt from scratch: cleared, preallocated, then filled.
            if (gridItems == null) return;

            Recordset rs = v33ParentSboForm.GetNewRecordSet();
            try
            {
                SboForm.Freeze(true);
                ClearVariantsGrid();
                //Fill the grid
                ddtVarType.Rows.Add(gridItems.Items.Count);
                int iRowAt = 0;

                gridItems.Items.ForEach(x =>
                {
                    ddtVarType.SetValue("ItemCode", iRowAt, x.ItemCode);
                    ddtVarType.SetValue("ItemName", iRowAt, x.ItemName);
                    ddtVarType.SetValue("Attrib1", iRowAt, x.Attrib1);
                    ddtVarType.SetValue("Attrib2", iRowAt, x.Attrib2);
                    ddtVarType.SetValue("Attrib3", iRowAt, x.Attrib3);
                    ddtVarType.SetValue("Attrib4", iRowAt, x.Attrib4);
                    // The default item's row is yellow and flagged IsDefault "Y", other rows
                    // white. The color helper is given iRowAt + 1, so table row 0 is colored as
                    // row 1.
                    if (x.ItemCode == uitemCode.Value.ToString())
                    {
                        ControlHelper.SetGridRowBackColor(ggrVarType, iRowAt + 1, ColorUtils.Yellow);
                        ddtVarType.SetValue("IsDefault", iRowAt, "Y");
                    }
                    else
                    {
                        ControlHelper.SetGridRowBackColor(ggrVarType, iRowAt + 1, ColorUtils.White);
                    }
                    iRowAt++;
                });
                // Four headers are required; fewer makes ElementAt throw, which is reported by
                // HandleException below.
                ggrVarType.Columns.Item("Attrib1").TitleObject.Caption = gridItems.GridHeaders.ElementAt(0);
                ggrVarType.Columns.Item("Attrib2").TitleObject.Caption = gridItems.GridHeaders.ElementAt(1);
                ggrVarType.Columns.Item("Attrib3").TitleObject.Caption = gridItems.GridHeaders.ElementAt(2);
                ggrVarType.Columns.Item("Attrib4").TitleObject.Caption = gridItems.GridHeaders.ElementAt(3);
            }
            catch (Exception ex)
            {
                HandleException(ex.Message.ToString(), ex);
            }
            finally
            {
                Marshal.ReleaseComObject(rs);
                SboForm.Freeze(false);
            }
        }

        private void ClearVariantsGrid()
        {
            // Removes row 0 until the table is empty.
            while (ddtVarType.Rows.Count > 0)
            {
                ddtVarType.Rows.Remove(0);
            }
        }

        public void AddWebProductsToGrid(List<string> selectedProducts)
        {
            // AddItems is the caller's list, so grid codes are appended to it. Example: selected
            // "A" with grid rows "A" and "B" gives "A", "B".
            List<string> AddItems = selectedProducts;
            for (int i = 0; i < ddtVarType.Rows.Count; i++)
            {
                if (!AddItems.Contains(ddtVarType.GetValue("ItemCode", i).ToString()))
                {
                    AddItems.Add(ddtVarType.GetValue("ItemCode", i).ToString());
                }
            }

            VariantWebItemDTO gridDTO = VariantHelper.AddGridItemsFromItemCodeList(SBO_Company, uwebCode.Value, _localeCache, AddItems, uVariantType.Value);
            LoadVariantGrid(gridDTO);

            // The local gridDTO shadows the property, so this line is what stores the new grid
            // content for saving and deleting.
            this.gridDTO = gridDTO;

            //Set mode to update
            SetFormModeToUpdate();
        }

        #region Add Product As Variant
        private void AddProductAsVariant()
        {
            // A variant type must be chosen and must have attributes for the current language
            // before the product picker opens.
            if (string.IsNullOrEmpty(uVariantType.Value))
            {
                SBO_Application.MessageBox("Please select a variant type.");
            }
            else if (!VariantHasAttributes())
            {
                SBO_Application.MessageBox("There are no attributes setup for this variant type." + Environment.NewLine + "Please update this variant.");
            }
            else
            {
                ZEDS_AddProductAsVariant addProd = new ZEDS_AddProductAsVariant();
                // The picker gets this form as owner and the item codes already in the grid.
                addProd.itemCode = ItemCode;
                addProd.VariantTypeCode = uVariantType.Value.Trim();
                addProd.LocaleCode = ulanguage.Value;
                List<string> filteredProducts = new List<string>();
                for (int i = 0; i < ddtVarType.Rows.Count; i++)
                {
                    filteredProducts.Add(ddtVarType.GetValue("ItemCode", i).ToString());
                }
                addProd.InitializeObject(m_ParentAddon, string.Empty, filteredProducts, this);
            }
        }

        private bool VariantHasAttributes()
        {
            Recordset rs = v33ParentSboForm.GetNewRecordSet();
            try
            {
                // Quotes in the variant type and language are doubled; any returned row means the
                // type has attributes for this language.
                rs.DoQuery(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddEditWebProducts_LoadVariantDetailsByCode"),
                    uVariantType.Value.Trim().Replace("'", "''"), ulanguage.Value.Replace("'", "''")));

                if (rs.RecordCount > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Check for variant attributes error. See inner exception for details.", ex);
            }
            finally
            {
                if (rs != null)
                {
                    Marshal.ReleaseComObject(rs);
                    rs = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Deletes the variant.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        private bool DeleteVariant(ItemEvent pVal)
        {
            // Works on the first selected row; the default item cannot be removed.
            if (ggrVarType.Rows.SelectedRows.Count > 0)
            {
                string itemCode = ddtVarType.GetValue("ItemCode", ggrVarType.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

                if (itemCode == uitemCode.Value)
                {
                    SBO_Application.MessageBox("Cannot delete the default item.");
                    return false;
                }
                else
                {
                    // newGridDTO is the same object as gridDTO, so the removal also changes the
                    // codes written at save.
                    VariantWebItemDTO newGridDTO = gridDTO;
                    VariantItem itmToRemove = newGridDTO.Items.Where(x => x.ItemCode == itemCode).FirstOrDefault();
                    if (itmToRemove != null)
                    {
                        newGridDTO.Items.Remove(itmToRemove);
                    }
                    ddtVarType.Rows.Remove(ggrVarType.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));
                    //Set mode to update
                    SetFormModeToUpdate();

                    // Recolors the rows remaining after the delete, yellow for the default item
                    // and white otherwise.
                    int iRowAt = 0;
                    newGridDTO.Items.ForEach(x =>
                    {
                        if (x.ItemCode == uitemCode.Value.ToString())
                        {
                            ControlHelper.SetGridRowBackColor(ggrVarType, iRowAt + 1, ColorUtils.Yellow);
                        }
                        else
                        {
                            ControlHelper.SetGridRowBackColor(ggrVarType, iRowAt + 1, ColorUtils.White);
                        }
                        iRowAt++;
                    });
                }
            }
            else
            {
                SBO_Application.MessageBox("Please select a row to remove.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets as default.
        /// </summary>
        /// <param name="pVal">The pv al.</param>
        private bool SetAsDefault(ItemEvent pVal)
        {
            // Makes the selected row's item the default after ValidateDefaultItem accepts it, then
            // reloads the variants so the yellow row follows the new default.
            if (ggrVarType.Rows.SelectedRows.Count > 0)
            {
                string newItemCode = ddtVarType.GetValue("ItemCode", ggrVarType.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

                if (!ValidateDefaultItem(newItemCode))
                {
                    SBO_Application.MessageBox("Invalid default item.");
                    SetFormModeToUpdate();
                    return false;
                }
                uitemCode.Value = newItemCode;
                eedB1ItmNam.Value = ddtVarType.GetValue("ItemName", ggrVarType.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

                SetFormModeToUpdate();
                PopulateVariants();
            }
            else
            {
                SBO_Application.MessageBox("Please select a row to set as default.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the form mode to update.
        /// </summary>
        private void SetFormModeToUpdate()
        {
            // Only OK mode becomes Update, so a form in Add mode stays in Add mode.
            if (this.SboForm.Mode == BoFormMode.fm_OK_MODE)
            {
                this.SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        private bool ValidateDefaultItem(string defaultItemCode)
        {
            try
            {
                // An item is rejected only when the query finds a record whose U_ItemCode differs
                // from this form's ItemCode. Example: U_ItemCode "X" with ItemCode "Y" is
                // rejected; no record is accepted.
                using (RecordSetReader recordSetReader = new RecordSetReader(SBO_Company))
                {
                    string strQuery = string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_EditWebProducts_ValidateDefault"), defaultItemCode.Replace("'", "''"));
                    Recordset rs = recordSetReader.GetRecordSet(strQuery);
                    if (rs.RecordCount > 0 && rs.Fields.Item("U_ItemCode").Value.ToString() != ItemCode)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error validating default item.", ex);
            }
        }

        /// <summary>
        /// Reloads the variant type list and selects the given variant type.
        /// </summary>
        /// <param name="code">The variant type code.</param>
        public void RefreshList(string code)
        {
            try
            {
                // Reloads the variant types, including a newly added one, and selects the given
                // code.
                LoadVariantTypesCombo();
                ControlHelper.SetComboBoxDefault(SBO_Company, ccmVarType, code, BoSearchKey.psk_ByValue);
            }
            catch (Exception ex)
            {
                HandleException("Error refreshing list", ex);
            }
        }

        public void CancelAddVariant()
        {
            // Puts the combo back on its first entry after the new-type form is abandoned.
            ccmVarType.Select(0, BoSearchKey.psk_Index);
        }

        private bool overrideModalWarning { get; set; }

        /// <summary>
        /// Set and cleared through SetParentModal and ClearParentModal; while set,
        /// Item_Before_Event cancels the listed event types.
        /// </summary>
        private bool hasModal { get; set; }

        public void SetParentModal()
        {
            hasModal = true;
        }

        public void ClearParentModal()
        {
            hasModal = false;
        }

        private void ShowChildMessage()
        {
            SBO_Application.StatusBar.SetText("There is a modal form opened", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }

        private bool Item_Before_Event(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            // Only event types in FormEventTypes are blocked while a modal child is open.
            if (FormEventTypes.Contains(pVal.EventType))
            {
                if (hasModal && !overrideModalWarning)
                {
                    BubbleEvent = false;
                    ManageChild manageForm = ManageChild.GetInstance();
                    // If the registry still holds a form for modalKey, that form is brought to the
                    // front and the event is refused. Otherwise hasModal is cleared as stale and
                    // the method returns true.
                    if (manageForm.modals.ContainsKey(modalKey) && !string.IsNullOrEmpty(manageForm.modals[modalKey]))
                    {
                        ShowChildMessage();
                        SBO_Application.Forms.Item(manageForm.modals[modalKey]).Select();
                        return false;
                    }
                    hasModal = false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// One logger for the declaring type, shared by all instances.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private WebItem webItem;
        private List<WebItemDetail> _webItemDetails;
        /// <summary>
        /// Key in the ManageChild registry under which the open modal child form's ID is looked up.
        /// </summary>
        private const string modalKey = "sgEditWebProductsForm";

        /// <summary>
        /// Data source the next SetHTMLDesc callback writes to; cleared after each callback.
        /// </summary>
        private UserDataSource udSignalControl = null;
        private string _portalViewerCache = string.Empty;
        /// <summary>
        /// Locale whose values the screen currently shows; it keys UpdateWebItemDetailsCache and
        /// AddWebItemDetailCache and is also passed to VariantHelper.
        /// </summary>
        private string _localeCache = string.Empty;
        #endregion

        /// <summary>
        /// Matched against each template's comma-separated TemplateContext in
        /// PopulateTemplateCombo.
        /// </summary>
        private const string TEMPLATECONTEXT = "ProductDetails";

        /// <summary>
        /// Value of the extra combo entry that opens the variant type editor; NEW_VARIANT_TYPE is
        /// its visible text.
        /// </summary>
        private const string NEW_VARIANT = "New";
        private const string NEW_VARIANT_TYPE = "New Variant Type";

        #region Private Variables
        private const string DT_COLUMN_ITEMCODE = "ItemCode";
        private const string DT_COLUMN_ITEMNAME = "ItemName";
        private const string DT_COLUMN_ISDEFAULT = "IsDefault";
        private const string DT_COLUMN_ATTRIB1 = "Attrib1";
        private const string DT_COLUMN_ATTRIB2 = "Attrib2";
        private const string DT_COLUMN_ATTRIB3 = "Attrib3";
        private const string DT_COLUMN_ATTRIB4 = "Attrib4";

        /// <summary>
        /// These picture boxes are handled on et_CLICK, unlike the tag picture boxes, which are
        /// handled on et_ITEM_PRESSED.
        /// </summary>
        private const string PICTUREBOX_BTADDVAR = "btAddVar";
        private const string PICTUREBOX_BTDELVAR = "btDelVar";
        private const string BUTTON_BTREFRESH = "btRefresh";
        private const string BUTTON_UPDATE_SEARCH_INDEX = "btUpSrInd";

        /// <summary>
        /// Declared without a modifier, so they are private and Release frees them with the other
        /// SAPbouiCOM fields.
        /// </summary>
        SAPbouiCOM.Item itmbtRefresh;
        SAPbouiCOM.Button bbtRefresh;
        SAPbouiCOM.Item itmbtUpdateWeb;
        SAPbouiCOM.Button bbtUpdateWeb;
        #endregion
    }
}
