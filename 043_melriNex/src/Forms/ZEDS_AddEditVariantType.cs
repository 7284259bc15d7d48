/*
 * Adds or edits one variant type. The type's name and web template go in a header row in
 * ZEDS_VARIANTS, and each language gets its own row in ZEDS_VARIANTTYPES whose U_Details column
 * holds JSON for up to four attribute field/name pairs. Initialize loads the form, LoadScreen
 * binds the data sources and items, and PopulateControls fills the combos. Attribute edits for
 * each language visited are kept in DetailsCache: before the language combo changes, the form is
 * copied into the old language's entry; after it changes, the new language is loaded from the
 * cache or the database. Button 1 validates, saves the header and every cached language in one
 * company transaction, then refreshes whichever parent form opened this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using melriNex.Helpers;
using melriNex.Objects;
using Newtonsoft.Json;

namespace melriNex.Forms
{
    /// <summary>
    /// Class of type v33ParentSboForm implements an add/edit form for Variant Types
    /// </summary>
    public class ZEDS_AddEditVariantType : melreTro.v33ParentSboForm
    {

        #region CONSTANTS

        /// <summary>
        /// Used both as the form's identifier and as the value given to FormXMLFile in Initialize.
        /// </summary>
        public const string FORM_ID = "ZEDS_AddEditVariantType";
        
        /// <summary>
        /// UIDs of the form's user data sources. LoadScreen looks each one up by UID, so each must
        /// exist in the form definition.
        /// </summary>
        private const string USERDATASOURCE_VARTYPE = "VarType";
        private const string USERDATASOURCE_WEBTMPL = "WebTmpl";
        private const string USERDATASOURCE_LANGUAGE = "Language";
        private const string USERDATASOURCE_FLDATTR1 = "FldAttr1";
        private const string USERDATASOURCE_NAMEATTR1 = "NameAttr1";
        private const string USERDATASOURCE_FLDATTR2 = "FldAttr2";
        private const string USERDATASOURCE_NAMEATTR2 = "NameAttr2";
        private const string USERDATASOURCE_FLDATTR3 = "FldAttr3";
        private const string USERDATASOURCE_NAMEATTR3 = "NameAttr3";
        private const string USERDATASOURCE_FLDATTR4 = "FldAttr4";
        private const string USERDATASOURCE_NAMEATTR4 = "NameAttr4";

        private const string STATICTEXT_LBLVARTYPE = "lblVarType";

        private const string EDITTEXT_EDVARTYPE = "edVarType";

        private const string STATICTEXT_LBLWEBTEM = "lblWebTem";

        private const string COMBOBOX_CMBWEBTMP = "cmbWebTmp";

        /// <summary>
        /// Item UID of the form's main action button. ValidateForm runs before its press is
        /// processed, and UpdateVariantType runs after it.
        /// </summary>
        private const string BUTTON_1 = "1";

        /// <summary>
        /// Item UID of the cancel button. Its before-press handler notifies the products parent and
        /// asks before discarding changes.
        /// </summary>
        private const string BUTTON_2 = "2";

        private const string STATICTEXT_LBLLANG = "lblLang";

        private const string COMBOBOX_CMBLANG = "cmbLang";

        private const string STATICTEXT_LBLATTR1 = "lblAttr1";

        private const string STATICTEXT_LBLFIELD1 = "lblField1";

        private const string COMBOBOX_CMBFIELD1 = "cmbField1";

        private const string STATICTEXT_LBLNAME1 = "lblName1";

        private const string EDITTEXT_EDNAME4 = "edName4";

        private const string STATICTEXT_LBLATTR2 = "lblAttr2";

        private const string STATICTEXT_LBLFIELD2 = "lblField2";

        private const string COMBOBOX_CMBFIELD2 = "cmbField2";

        private const string STATICTEXT_LBLNAME2 = "lblName2";

        private const string EDITTEXT_EDNAME3 = "edName3";

        private const string STATICTEXT_LBLATTR3 = "lblAttr3";

        private const string STATICTEXT_LBLFIELD3 = "lblField3";

        private const string COMBOBOX_CMBFIELD3 = "cmbField3";

        private const string STATICTEXT_LBLNAME3 = "lblName3";

        private const string EDITTEXT_EDNAME2 = "edName2";

        private const string STATICTEXT_LBLATTR4 = "lblAttr4";

        private const string STATICTEXT_LBLFIELD4 = "lblField4";

        private const string COMBOBOX_CMBFIELD4 = "cmbField4";

        private const string STATICTEXT_LBLNAME4 = "lblName4";

        private const string EDITTEXT_EDNAME1 = "edName1";

        /// <summary>
        /// Detail table with one row per language. U_Details holds the serialized VariantTypeObj,
        /// U_Language the language and U_VARIANTCODE the Code of the header row in ZEDS_VARIANTS.
        /// </summary>
        private const string TABLE_NAME_VARIANT_TYPES = "ZEDS_VARIANTTYPES";

        /// <summary>
        /// Header table with one row per variant type, holding U_VARIANTNAME and U_WEBTEMPLATE.
        /// </summary>
        private const string TABLE_NAME_VARIANTS = "ZEDS_VARIANTS";

        private const string DATACOLUMN_DT_VARIANTTYPE = "variantType";
        private const string DATACOLUMN_DT_WEBTEMPLATE = "template";
        private const string DATACOLUMN_DT_ATTRIBUTE1 = "attribute1";
        private const string DATACOLUMN_DT_ATTRIBUTE2 = "attribute2";
        private const string DATACOLUMN_DT_ATTRIBUTE3 = "attribute3";
        private const string DATACOLUMN_DT_ATTRIBUTE4 = "attribute4";
        private const string DATACOLUMN_DT_FIELD = "field";
        private const string DATACOLUMN_DT_NAME = "name";
        /// <summary>
        /// Column of the detail table that holds the JSON written by UpdateDetails and read by
        /// LoadVariantTypeByCode.
        /// </summary>
        private const string DATACOLUMN_DT_DETAILS = "U_Details";

        /// <summary>
        /// Column names passed to LoadComboBoxFromQueryName when the web template combo is filled.
        /// </summary>
        private const string WEBTEMPLATE_TEMPLATE = "Template";
        private const string WEBTEMPLATE_DISPAYNAME = "DisplayName";

        private const string ATTRIBUTE_NAMES_CLEARED_MESSAGE = "Attribute names without fields have be cleared.";
        /// <summary>
        /// Messages shown by ValidateForm. Only the first failing check shows its message, because
        /// each failure returns at once.
        /// </summary>
        private const string SELECT_VARIANT_TYPE_MESSAGE = "Please enter a Variant Type.";
        private const string SELECT_WEB_TEMPLATE_MESSAGE = "Please select a Web Template.";
        private const string TYPE_EXISTS_MESSAGE = "Variant type already exists.\r\nPlease change the type and try again or update the existing type.";
        private const string DUPLICATE_NAME_MESSAGE = "Duplicate names found, please make each name unique.";
        private const string SELECT_LANGUAGE_MESSAGE = "Please select a language.";
        private const string ENTER_BOTH_FIELD_AND_NAME = "Both field and name must be supplied if using an attribute.";

        /// <summary>
        /// Column read from the result of the LoadDetails query. An empty value means the variant
        /// has no detail row yet for the chosen language.
        /// </summary>
        private const string DATACOLUMN_DT_CODE = "Code";

        /// <summary>
        /// Columns of ZEDS_VARIANTTYPES that UpdateDetails fills when it adds a new language row.
        /// </summary>
        private const string DATACOLUMN_DT_VARIANTCODE = "U_VARIANTCODE";
        private const string DATACOLUMN_DT_LANGUAGE = "U_Language";
        private const string DATACOLUMN_DT_VARIANTNAME = "U_VARIANTNAME";
        private const string DATACOLUMN_DT_TEMPLATE = "U_WEBTEMPLATE";

        #endregion

        #region FIELDS

        private SAPbouiCOM.Item itmVarType;
        /// <summary>
        /// The four uFldAttr/uNameAttr pairs are what UpdateCacheFromForm copies into the cache and
        /// ComboSelect clears. uVarType and uWebTmpl feed the header row.
        /// </summary>
        private SAPbouiCOM.UserDataSource uVarType;
        private SAPbouiCOM.Item itmWebTmpl;
        private SAPbouiCOM.UserDataSource uWebTmpl;
        private SAPbouiCOM.Item itmLanguage;
        private SAPbouiCOM.UserDataSource uLanguage;
        private SAPbouiCOM.Item itmFldAttr1;
        private SAPbouiCOM.UserDataSource uFldAttr1;
        private SAPbouiCOM.Item itmNameAttr1;
        private SAPbouiCOM.UserDataSource uNameAttr1;
        private SAPbouiCOM.Item itmFldAttr2;
        private SAPbouiCOM.UserDataSource uFldAttr2;
        private SAPbouiCOM.Item itmNameAttr2;
        private SAPbouiCOM.UserDataSource uNameAttr2;
        private SAPbouiCOM.Item itmFldAttr3;
        private SAPbouiCOM.UserDataSource uFldAttr3;
        private SAPbouiCOM.Item itmNameAttr3;
        private SAPbouiCOM.UserDataSource uNameAttr3;
        private SAPbouiCOM.Item itmFldAttr4;
        private SAPbouiCOM.UserDataSource uFldAttr4;
        private SAPbouiCOM.Item itmNameAttr4;
        private SAPbouiCOM.UserDataSource uNameAttr4;

        /// <summary>
        /// These Item and control references are cached once by LoadScreen. Release nulls them on
        /// form close, so no code may use them after that.
        /// </summary>
        private SAPbouiCOM.Item itmlblVarType;
        private SAPbouiCOM.StaticText slblVarType;
        private SAPbouiCOM.Item itmedVarType;
        private SAPbouiCOM.EditText eedVarType;
        private SAPbouiCOM.Item itmlblWebTem;
        private SAPbouiCOM.StaticText slblWebTem;
        private SAPbouiCOM.Item itmcmbWebTmp;
        private SAPbouiCOM.ComboBox ccmbWebTmp;
        private SAPbouiCOM.Item itm1;
        private SAPbouiCOM.Button b1;
        private SAPbouiCOM.Item itm2;
        private SAPbouiCOM.Button b2;
        private SAPbouiCOM.Item itmlblLang;
        private SAPbouiCOM.StaticText slblLang;
        private SAPbouiCOM.Item itmcmbLang;
        private SAPbouiCOM.ComboBox ccmbLang;
        private SAPbouiCOM.Item itmlblAttr1;
        private SAPbouiCOM.StaticText slblAttr1;
        private SAPbouiCOM.Item itmlblField1;
        private SAPbouiCOM.StaticText slblField1;
        private SAPbouiCOM.Item itmcmbField1;
        private SAPbouiCOM.ComboBox ccmbField1;
        private SAPbouiCOM.Item itmlblName1;
        private SAPbouiCOM.StaticText slblName1;
        private SAPbouiCOM.Item itmedName4;
        private SAPbouiCOM.EditText eedName4;
        private SAPbouiCOM.Item itmlblAttr2;
        private SAPbouiCOM.StaticText slblAttr2;
        private SAPbouiCOM.Item itmlblField2;
        private SAPbouiCOM.StaticText slblField2;
        private SAPbouiCOM.Item itmcmbField2;
        private SAPbouiCOM.ComboBox ccmbField2;
        private SAPbouiCOM.Item itmlblName2;
        private SAPbouiCOM.StaticText slblName2;
        private SAPbouiCOM.Item itmedName3;
        private SAPbouiCOM.EditText eedName3;
        private SAPbouiCOM.Item itmlblAttr3;
        private SAPbouiCOM.StaticText slblAttr3;
        private SAPbouiCOM.Item itmlblField3;
        private SAPbouiCOM.StaticText slblField3;
        private SAPbouiCOM.Item itmcmbField3;
        private SAPbouiCOM.ComboBox ccmbField3;
        private SAPbouiCOM.Item itmlblName3;
        private SAPbouiCOM.StaticText slblName3;
        private SAPbouiCOM.Item itmedName2;
        private SAPbouiCOM.EditText eedName2;
        private SAPbouiCOM.Item itmlblAttr4;
        private SAPbouiCOM.StaticText slblAttr4;
        private SAPbouiCOM.Item itmlblField4;
        private SAPbouiCOM.StaticText slblField4;
        private SAPbouiCOM.Item itmcmbField4;
        private SAPbouiCOM.ComboBox ccmbField4;
        private SAPbouiCOM.Item itmlblName4;
        private SAPbouiCOM.StaticText slblName4;
        private SAPbouiCOM.Item itmedName1;
        private SAPbouiCOM.EditText eedName1;

        /// <summary>
        /// Set only by the ZEDS_ManageVariantTypes overload. After a save its grid is refreshed
        /// whenever _productsFather is null.
        /// </summary>
        private ZEDS_ManageVariantTypes _father;
        /// <summary>
        /// Set only by the ZEDS_EditWebProducts overload. When set, cancelling notifies it, and
        /// saving refreshes its list and closes this form.
        /// </summary>
        private ZEDS_EditWebProducts _productsFather;
        /// <summary>
        /// Keyed by the language data source value, with one entry per language loaded during this
        /// session. An entry with an empty Code has no row in ZEDS_VARIANTTYPES yet, so
        /// UpdateDetails adds one.
        /// </summary>
        private Dictionary<string, VariantCache> _detailsCache;
        /// <summary>
        /// Attribute field names that no slot has selected yet. UpdateAvailableValidValues rebuilds
        /// this list, and UpdateComboWithAvailableAttributes reads it.
        /// </summary>
        private List<string> AvailableValidValues = new List<string>();

        #endregion

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region FORM LOAD

        /// <summary>
        /// Entry point used by the variant-types list. LoadHeader reads Name and WebTemplate during
        /// Initialize, so both must be assigned before this call. _father is assigned only once the
        /// form has been populated.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, ZEDS_ManageVariantTypes father)
        {
            log.Debug("Initialise ZEDS_AddEditVariantType Form.");
            Initialize(ParentAddOn, FormUID);

            _father = father;
        }

        /// <summary>
        /// Builds the SBOForms registration key from the form's UID and the simple assembly name.
        /// For example, a full name of "Abc, Version=..., Culture=..." is cut at the first comma to
        /// "Abc", which gives the key "&lt;UniqueID&gt;;Abc".
        /// </summary>
        private void Initialize(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            this.FormXMLFile = FORM_ID;

            // Intialize Form
            this.InitializeObject(ParentAddOn, melreTro.enSboFormTypes.enFormTypeThis, FormUID);

            // add this form to the applications addon forms dictionary with a key that identifies this form
            string assemblyName = this.GetType().Assembly.FullName;
            assemblyName = assemblyName.Remove(assemblyName.IndexOf(","));
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + assemblyName, this);

            // Runs last because LoadScreen reads this.SboForm, which exists only after the base
            // InitializeObject call.
            LoadScreen();
        }

        /// <summary>
        /// Entry point used by the web products form. It follows the same load path as the other
        /// overload, and here too Name and WebTemplate must be set beforehand.
        /// </summary>
        public void InitializeObject(melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, ZEDS_EditWebProducts father)
        {
            Initialize(ParentAddOn, FormUID);
            _productsFather = father;
        }

        /// <summary>
        /// Looks up every data source and item by UID and keeps the typed control in a field, so
        /// later code never has to query the form again. PopulateControls is called only after all
        /// of these fields are bound, because the loaders it calls use them.
        /// </summary>
        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddEditVariantType screen items.");

            uVarType = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_VARTYPE);
            uWebTmpl = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_WEBTMPL);
            uLanguage = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_LANGUAGE);
            uFldAttr1 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FLDATTR1);
            uNameAttr1 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAMEATTR1);
            uFldAttr2 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FLDATTR2);
            uNameAttr2 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAMEATTR2);
            uFldAttr3 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FLDATTR3);
            uNameAttr3 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAMEATTR3);
            uFldAttr4 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FLDATTR4);
            uNameAttr4 = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_NAMEATTR4);

            itmlblVarType = this.SboForm.Items.Item(STATICTEXT_LBLVARTYPE);
            slblVarType = ((SAPbouiCOM.StaticText)(itmlblVarType.Specific));

            itmedVarType = this.SboForm.Items.Item(EDITTEXT_EDVARTYPE);
            eedVarType = ((SAPbouiCOM.EditText)(itmedVarType.Specific));

            itmlblWebTem = this.SboForm.Items.Item(STATICTEXT_LBLWEBTEM);
            slblWebTem = ((SAPbouiCOM.StaticText)(itmlblWebTem.Specific));

            itmcmbWebTmp = this.SboForm.Items.Item(COMBOBOX_CMBWEBTMP);
            ccmbWebTmp = ((SAPbouiCOM.ComboBox)(itmcmbWebTmp.Specific));

            itm1 = this.SboForm.Items.Item(BUTTON_1);
            b1 = ((SAPbouiCOM.Button)(itm1.Specific));

            itm2 = this.SboForm.Items.Item(BUTTON_2);
            b2 = ((SAPbouiCOM.Button)(itm2.Specific));

            itmlblLang = this.SboForm.Items.Item(STATICTEXT_LBLLANG);
            slblLang = ((SAPbouiCOM.StaticText)(itmlblLang.Specific));

            itmcmbLang = this.SboForm.Items.Item(COMBOBOX_CMBLANG);
            ccmbLang = ((SAPbouiCOM.ComboBox)(itmcmbLang.Specific));

            itmlblAttr1 = this.SboForm.Items.Item(STATICTEXT_LBLATTR1);
            slblAttr1 = ((SAPbouiCOM.StaticText)(itmlblAttr1.Specific));

            itmlblField1 = this.SboForm.Items.Item(STATICTEXT_LBLFIELD1);
            slblField1 = ((SAPbouiCOM.StaticText)(itmlblField1.Specific));

            itmcmbField1 = this.SboForm.Items.Item(COMBOBOX_CMBFIELD1);
            ccmbField1 = ((SAPbouiCOM.ComboBox)(itmcmbField1.Specific));

            itmlblName1 = this.SboForm.Items.Item(STATICTEXT_LBLNAME1);
            slblName1 = ((SAPbouiCOM.StaticText)(itmlblName1.Specific));

            itmedName4 = this.SboForm.Items.Item(EDITTEXT_EDNAME4);
            eedName4 = ((SAPbouiCOM.EditText)(itmedName4.Specific));

            itmlblAttr2 = this.SboForm.Items.Item(STATICTEXT_LBLATTR2);
            slblAttr2 = ((SAPbouiCOM.StaticText)(itmlblAttr2.Specific));

            itmlblField2 = this.SboForm.Items.Item(STATICTEXT_LBLFIELD2);
            slblField2 = ((SAPbouiCOM.StaticText)(itmlblField2.Specific));

            itmcmbField2 = this.SboForm.Items.Item(COMBOBOX_CMBFIELD2);
            ccmbField2 = ((SAPbouiCOM.ComboBox)(itmcmbField2.Specific));

            itmlblName2 = this.SboForm.Items.Item(STATICTEXT_LBLNAME2);
            slblName2 = ((SAPbouiCOM.StaticText)(itmlblName2.Specific));

            itmedName3 = this.SboForm.Items.Item(EDITTEXT_EDNAME3);
            eedName3 = ((SAPbouiCOM.EditText)(itmedName3.Specific));

            itmlblAttr3 = this.SboForm.Items.Item(STATICTEXT_LBLATTR3);
            slblAttr3 = ((SAPbouiCOM.StaticText)(itmlblAttr3.Specific));

            itmlblField3 = this.SboForm.Items.Item(STATICTEXT_LBLFIELD3);
            slblField3 = ((SAPbouiCOM.StaticText)(itmlblField3.Specific));

            itmcmbField3 = this.SboForm.Items.Item(COMBOBOX_CMBFIELD3);
            ccmbField3 = ((SAPbouiCOM.ComboBox)(itmcmbField3.Specific));

            itmlblName3 = this.SboForm.Items.Item(STATICTEXT_LBLNAME3);
            slblName3 = ((SAPbouiCOM.StaticText)(itmlblName3.Specific));

            itmedName2 = this.SboForm.Items.Item(EDITTEXT_EDNAME2);
            eedName2 = ((SAPbouiCOM.EditText)(itmedName2.Specific));

            itmlblAttr4 = this.SboForm.Items.Item(STATICTEXT_LBLATTR4);
            slblAttr4 = ((SAPbouiCOM.StaticText)(itmlblAttr4.Specific));

            itmlblField4 = this.SboForm.Items.Item(STATICTEXT_LBLFIELD4);
            slblField4 = ((SAPbouiCOM.StaticText)(itmlblField4.Specific));

            itmcmbField4 = this.SboForm.Items.Item(COMBOBOX_CMBFIELD4);
            ccmbField4 = ((SAPbouiCOM.ComboBox)(itmcmbField4.Specific));

            itmlblName4 = this.SboForm.Items.Item(STATICTEXT_LBLNAME4);
            slblName4 = ((SAPbouiCOM.StaticText)(itmlblName4.Specific));

            itmedName1 = this.SboForm.Items.Item(EDITTEXT_EDNAME1);
            eedName1 = ((SAPbouiCOM.EditText)(itmedName1.Specific));

            PopulateControls();
        }

        /// <summary>
        /// Walks this instance's non-public fields by reflection. Every non-null field whose type
        /// name contains SAPbouiCOM is passed to Marshal.ReleaseComObject and then set to null. An
        /// exception stops the loop partway and is only logged, so any fields after the failing one
        /// keep their references.
        /// </summary>
        private void Release()
        {
            try
            {
                System.Reflection.FieldInfo[] fieldInfos = this.GetType()
                    .GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                foreach (System.Reflection.FieldInfo fieldInfo in fieldInfos)
                {
                    if (fieldInfo.FieldType.FullName.Contains("SAPbouiCOM"))
                    {
                        object value = fieldInfo.GetValue(this);
                        if (null != value)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(fieldInfo.GetValue(this));
                            fieldInfo.SetValue(this, null);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                string message = string.Format("Release COM objects: {0}", exc.Message.ToString());
                log.Error(message, exc);
            }
        }

        /// <summary>
        /// Logs the message wrapped around ex, then shows the message and the whole InnerException
        /// chain in both the status bar and a modal box. For example, "Error saving variant." with
        /// ex "A" whose inner exception is "B" shows "Error saving variant.: A; B; ". When ex is
        /// null, only the message is shown.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new Exception(Message, ex));
            StringBuilder sbError = new StringBuilder();
            sbError.Append(Message);
            if (ex != null)
                sbError.Append(": ");
            while (ex != null)
            {
                sbError.Append(ex.Message);
                sbError.Append("; ");
                ex = ex.InnerException;
            }
            SBO_Application.StatusBar.SetText(sbError.ToString(), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            SBO_Application.MessageBox(sbError.ToString(), 1, "&Ok", "", "");
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// An empty value means a new variant. UpdateHeader then assigns the generated key, and the
        /// LoadDetails query and new detail rows use this value as the parent code.
        /// </summary>
        public string VariantCode { get; set; }
        public string Name { get; set; }
        public string WebTemplate { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Set by the cancel button so the close event that follows skips the confirmation prompt.
        /// ValidateCloseForm clears it when the user chooses to keep the form open.
        /// </summary>
        public bool CancelCloseValidation { get; set; }

        /// <summary>
        /// Created on first access, so callers never see null.
        /// </summary>
        private Dictionary<string, VariantCache> DetailsCache
        {
            get
            {
                if (_detailsCache == null)
                {
                    _detailsCache = new Dictionary<string, VariantCache>();
                }

                return _detailsCache;
            }
            set
            {
                _detailsCache = value;
            }
        }

        #endregion

        #region INITIALIZE FORM

        /// <summary>
        /// Drawing is frozen while the combos and header are filled. The finally block unfreezes
        /// the form even when a loader throws; the error is then reported and the form stays open,
        /// partly filled.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddEditVariantType controls.");

            try
            {
                // Suppress Form drawing
                SboForm.Freeze(true);

                LoadAttributeComboBoxes();
                LoadLocaleComboChoices();
                LoadWebTemplatesCombo();
                LoadHeader();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                // Restore form drawing
                SboForm.Freeze(false);
            }
        }

        #endregion

        #region EVENT HANDLERS

        #region BEFORE

        /// <summary>
        /// Default before-handler for events not routed elsewhere. It lets the event continue.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Reached only when the before-press handler allowed the event. The save result becomes
        /// the BubbleEvent value.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");

            return UpdateVariantType();
        }

        /// <summary>
        /// A false result from ValidateForm sets BubbleEvent to false in the caller, which cancels
        /// the press, so the save never runs.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");

            return ValidateForm();
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public bool HANDLE_COMBO_SELECT_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("HANDLE_COMBO_SELECT_EVENT_AFTER");

            return ComboSelect(pVal.ItemUID);
        }

        /// <summary>
        /// In the before event, uLanguage still holds the language that is being left. The current
        /// attribute edits are therefore stored under the old key before ComboSelect loads the
        /// newly chosen language.
        /// </summary>
        public bool HANDLE_COMBO_SELECT_EVENT_BEFORE(ItemEvent pVal)
        {
            switch (pVal.ItemUID)
            {
                case COMBOBOX_CMBLANG:
                    UpdateCacheFromForm();
                    break;
            }

            return true;
        }

        #endregion

        #region AFTER

        /// <summary>
        /// Routes before-events. For a form close, the user is asked about pending changes unless
        /// the cancel button already asked. Any exception is reported through HandleException
        /// instead of propagating to the framework.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    // Any result from ValidateCloseForm leaves CancelCloseValidation false here.
                    case BoEventTypes.et_FORM_CLOSE:

                        if (!CancelCloseValidation)
                        {
                            BubbleEvent = ValidateCloseForm();
                            CancelCloseValidation = false;
                        }
                        break;

                    case BoEventTypes.et_COMBO_SELECT:
                        BubbleEvent = HANDLE_COMBO_SELECT_EVENT_BEFORE(pVal);
                        break;

                    case BoEventTypes.et_ITEM_PRESSED:

                        switch (pVal.ItemUID)
                        {
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_BEFORE(pVal);

                                break;

                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_BEFORE(pVal);
                                break;
                        }
                        break;

                    // Events not listed above pass through with BubbleEvent set to true.
                    default:
                        HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException("Error in handle item event before", ex);
            }
        }

        /// <summary>
        /// Routes after-events to the save, combo and close handlers. Exceptions are reported
        /// instead of propagating.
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
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;

                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;

                    case BoEventTypes.et_COMBO_SELECT:
                        BubbleEvent = HANDLE_COMBO_SELECT_EVENT_AFTER(pVal);
                        break;

                    case BoEventTypes.et_FORM_CLOSE:
                        // Release runs after OnFormClose because it nulls every SAPbouiCOM field
                        // this class holds.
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
        /// The flag is set first so the close that follows this press is not confirmed a second
        /// time. The products parent is told about the cancel before the user answers the prompt. A
        /// false result keeps the form open.
        /// </summary>
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");

            CancelCloseValidation = true;
            if (_productsFather != null)
            {
                _productsFather.CancelAddVariant();
            }
            return ValidateCloseForm();
        }

        #endregion

        #endregion

        #region NON EVENT HANDLER

        /// <summary>
        /// Only logs the close. Cleanup is done separately by Release.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Shows the values a caller put in Name and WebTemplate before initialization.
        /// </summary>
        private void LoadHeader()
        {
            uVarType.Value = Name;
            uWebTmpl.Value = WebTemplate;
        }

        /// <summary>
        /// In OK mode there are no unsaved edits, so the form closes without a prompt. Otherwise
        /// MessageBox returns the 1-based index of the button clicked, and 2 ("No") cancels the
        /// close and resets the flag so a later close asks again.
        /// </summary>
        private bool ValidateCloseForm()
        {
            if (SboForm.Mode != BoFormMode.fm_OK_MODE)
            {
                if (SBO_Application.MessageBox(string.Format("You have pending changes, are you sure you wish to disgard these changes and close form?"), 1, "Yes", "No", "") == 2)
                {
                    CancelCloseValidation = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For the language combo, details come from the cache when that language was already
        /// visited; otherwise they are read from the database. Clearing an attribute field also
        /// clears its name, which keeps the rule ValidateForm enforces that field and name come in
        /// pairs. Any selection then rebuilds the field combos, and the result is always true, even
        /// after a reported error.
        /// </summary>
        private bool ComboSelect(string comboId)
        {
            try
            {
                SboForm.Freeze(true);

                switch (comboId)
                {
                    case COMBOBOX_CMBLANG:
                        if (DetailsCache.ContainsKey(uLanguage.Value))
                        {
                            LoadDetailsToForm(DetailsCache[uLanguage.Value].Details);
                        }
                        else
                        {
                            LoadDetailsDataByCode();
                        }
                        break;

                    case COMBOBOX_CMBFIELD1:
                        if (string.IsNullOrEmpty(uFldAttr1.Value))
                        {
                            uNameAttr1.Value = string.Empty;
                        }
                        break;

                    case COMBOBOX_CMBFIELD2:

                        if (string.IsNullOrEmpty(uFldAttr2.Value))
                        {
                            uNameAttr2.Value = string.Empty;
                        }
                        break;

                    case COMBOBOX_CMBFIELD3:

                        if (string.IsNullOrEmpty(uFldAttr3.Value))
                        {
                            uNameAttr3.Value = string.Empty;
                        }
                        break;

                    case COMBOBOX_CMBFIELD4:

                        if (string.IsNullOrEmpty(uFldAttr4.Value))
                        {
                            uNameAttr4.Value = string.Empty;
                        }
                        break;
                }

                UpdateAvailableValidValues();
                UpdateComboBoxes();
            }
            catch (Exception ex)
            {
                HandleException(ex.Message.ToString(), ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }

            return true;
        }

        /// <summary>
        /// Clears the four slots so no values from the previous language remain. It then reads the
        /// detail row for this language and VariantCode. If no Code comes back, a cache entry
        /// holding only the language is added; otherwise the stored row is loaded. Any failure is
        /// wrapped and rethrown to ComboSelect.
        /// </summary>
        private void LoadDetailsDataByCode()
        {
            try
            {
                ClearDetails();

                using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                {
                    // The language and the variant code fill the resource query's placeholders
                    // after single quotes are escaped. For a new variant, VariantCode is null and
                    // is passed as an empty string.
                    SAPbobsCOM.Recordset rst = reader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddEditVariantType_LoadDetails"), (uLanguage.Value ?? string.Empty).ReplaceSingleQuotesForQuery(), (this.VariantCode ?? string.Empty).ReplaceSingleQuotesForQuery()));
                    string code = rst.Fields.Item(DATACOLUMN_DT_CODE).Value.ToString();

                    if (string.IsNullOrEmpty(code))
                    {
                        VariantCache details = new VariantCache();
                        details.Langauage = uLanguage.Value;
                        DetailsCache.Add(uLanguage.Value, details);
                    }
                    else
                    {
                        LoadVariantTypeByCode(code);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Load details data by code", ex);
            }
        }

        private void ClearDetails()
        {
            uFldAttr1.Value = string.Empty;
            uFldAttr2.Value = string.Empty;
            uFldAttr3.Value = string.Empty;
            uFldAttr4.Value = string.Empty;
            uNameAttr1.Value = string.Empty;
            uNameAttr2.Value = string.Empty;
            uNameAttr3.Value = string.Empty;
            uNameAttr4.Value = string.Empty;
        }

        /// <summary>
        /// Starts again from all four attribute fields and removes each one already selected. For
        /// example, with slot 1 on U_Var_Attrib_2 and slot 3 on U_Var_Attrib_4, the list becomes
        /// U_Var_Attrib_1 and U_Var_Attrib_3.
        /// </summary>
        private void UpdateAvailableValidValues()
        {
            AvailableValidValues = new List<string>();

            LoadAvailableValidValues();

            if (!string.IsNullOrEmpty(uFldAttr1.Value))
            {
                AvailableValidValues.Remove(uFldAttr1.Value);
            }

            if (!string.IsNullOrEmpty(uFldAttr2.Value))
            {
                AvailableValidValues.Remove(uFldAttr2.Value);
            }

            if (!string.IsNullOrEmpty(uFldAttr3.Value))
            {
                AvailableValidValues.Remove(uFldAttr3.Value);
            }

            if (!string.IsNullOrEmpty(uFldAttr4.Value))
            {
                AvailableValidValues.Remove(uFldAttr4.Value);
            }
        }

        /// <summary>
        /// The four selections are captured first and written back after every combo is rebuilt, so
        /// the data sources hold the same fields afterwards.
        /// </summary>
        private void UpdateComboBoxes()
        {
            string attr1 = uFldAttr1.Value;
            string attr2 = uFldAttr2.Value;
            string attr3 = uFldAttr3.Value;
            string attr4 = uFldAttr4.Value;

            UpdateComboWithAvailableAttributes(ccmbField1);
            UpdateComboWithAvailableAttributes(ccmbField2);
            UpdateComboWithAvailableAttributes(ccmbField3);
            UpdateComboWithAvailableAttributes(ccmbField4);

            uFldAttr1.Value = attr1;
            uFldAttr2.Value = attr2;
            uFldAttr3.Value = attr3;
            uFldAttr4.Value = attr4;
        }

        /// <summary>
        /// An empty entry is always added first so a slot can be cleared. Only unused fields and
        /// the combo's own current value are offered, so the same field cannot be picked in two
        /// slots.
        /// </summary>
        private void UpdateComboWithAvailableAttributes(ComboBox combo)
        {
            // Captured before the valid values are cleared, so the combo's own selection can be
            // offered again at the end.
            string current = combo.Value;
            ControlHelper.ClearValidValues(combo);

            if (!ControlHelper.ValidValuesHasValue(combo, string.Empty, SAPbouiCOM.BoSearchKey.psk_Index))
            {
                combo.ValidValues.Add(string.Empty, string.Empty);
            }

            foreach (var attribute in AvailableValidValues)
            {
                if (!ControlHelper.ValidValuesHasValue(combo, attribute, SAPbouiCOM.BoSearchKey.psk_Index))
                {
                    combo.ValidValues.Add(attribute, attribute);
                }
            }

            // For example, if slot 2 holds U_Var_Attrib_3 and the available list is U_Var_Attrib_1
            // and U_Var_Attrib_2, slot 2 ends up offering the empty entry, _1, _2 and _3.
            if (!string.IsNullOrEmpty(current) && !ControlHelper.ValidValuesHasValue(combo, current, SAPbouiCOM.BoSearchKey.psk_Index))
            {
                combo.ValidValues.Add(current, current);
            }
        }

        /// <summary>
        /// Appends U_Var_Attrib_1 through U_Var_Attrib_4 (i runs from 1 to 4) without clearing
        /// first. Callers therefore start from an empty list, as UpdateAvailableValidValues does.
        /// </summary>
        private void LoadAvailableValidValues()
        {
            for (int i = 1; i < 5; i++)
            {
                AvailableValidValues.Add("U_Var_Attrib_" + i);
            }
        }

        /// <summary>
        /// The first fill offers the empty entry and all four fields in every slot, because nothing
        /// is selected yet. It leaves AvailableValidValues holding all four.
        /// </summary>
        private void LoadAttributeComboBoxes()
        {
            LoadAvailableValidValues();

            // add each value for each
            ccmbField1.ValidValues.Add(string.Empty, string.Empty);
            ccmbField2.ValidValues.Add(string.Empty, string.Empty);
            ccmbField3.ValidValues.Add(string.Empty, string.Empty);
            ccmbField4.ValidValues.Add(string.Empty, string.Empty);

            foreach (var attribute in AvailableValidValues)
            {
                ccmbField1.ValidValues.Add(attribute, attribute);
                ccmbField2.ValidValues.Add(attribute, attribute);
                ccmbField3.ValidValues.Add(attribute, attribute);
                ccmbField4.ValidValues.Add(attribute, attribute);
            }
        }

        /// <summary>
        /// Throws when the detail row is missing or its U_Details is empty. Otherwise the JSON is
        /// deserialized, shown on the form and cached under the current language with its Code, so
        /// that the next save updates this row instead of adding another.
        /// </summary>
        private void LoadVariantTypeByCode(string code)
        {
            using (UserTableReader reader = new UserTableReader(SBO_Company))
            {
                SAPbobsCOM.UserTable udt = reader.GetUserTable(TABLE_NAME_VARIANT_TYPES);

                if (!udt.GetByKey(code))
                {
                    throw new Exception("Variant type key does not exist.");
                }

                var detailsInDb = udt.UserFields.Fields.Item(DATACOLUMN_DT_DETAILS).Value;

                if (detailsInDb == null || string.IsNullOrEmpty(detailsInDb.ToString()))
                {
                    throw new Exception("No details entered for variant type");
                }

                VariantCache details = new VariantCache();
                details.Code = code;
                details.Langauage = uLanguage.Value;
                details.Details = JsonConvert.DeserializeObject<VariantTypeObj>(detailsInDb.ToString());
                LoadDetailsToForm(details.Details);
                DetailsCache.Add(uLanguage.Value, details);
            }
        }

        /// <summary>
        /// Null details change nothing. A slot whose attribute is null keeps the value it already
        /// shows.
        /// </summary>
        private void LoadDetailsToForm(VariantTypeObj details)
        {
            if (details != null)
            {
                if (details.Attribute1 != null)
                {
                    uFldAttr1.Value = details.Attribute1.Field;
                    uNameAttr1.Value = details.Attribute1.Name;
                }
                if (details.Attribute2 != null)
                {
                    uFldAttr2.Value = details.Attribute2.Field;
                    uNameAttr2.Value = details.Attribute2.Name;
                }
                if (details.Attribute3 != null)
                {
                    uFldAttr3.Value = details.Attribute3.Field;
                    uNameAttr3.Value = details.Attribute3.Name;
                }
                if (details.Attribute4 != null)
                {
                    uFldAttr4.Value = details.Attribute4.Field;
                    uNameAttr4.Value = details.Attribute4.Name;
                }
            }
        }

        /// <summary>
        /// Only refreshes a language that is already in the cache. Details is replaced with a new
        /// object built from the four slots, and a slot gets an attribute object whenever its field
        /// value is not null.
        /// </summary>
        private void UpdateCacheFromForm()
        {
            VariantTypeObj details = new VariantTypeObj();

            if (DetailsCache.ContainsKey(uLanguage.Value))
            {

                if (uFldAttr1.Value != null)
                {
                    details.Attribute1 = new VariantAttribute();
                    details.Attribute1.Field = uFldAttr1.Value;
                    details.Attribute1.Name = uNameAttr1.Value;
                }
                if (uFldAttr2.Value != null)
                {
                    details.Attribute2 = new VariantAttribute();
                    details.Attribute2.Field = uFldAttr2.Value;
                    details.Attribute2.Name = uNameAttr2.Value;
                }
                if (uFldAttr3.Value != null)
                {
                    details.Attribute3 = new VariantAttribute();
                    details.Attribute3.Field = uFldAttr3.Value;
                    details.Attribute3.Name = uNameAttr3.Value;
                }
                if (uFldAttr4.Value != null)
                {
                    details.Attribute4 = new VariantAttribute();
                    details.Attribute4.Field = uFldAttr4.Value;
                    details.Attribute4.Name = uNameAttr4.Value;
                }

                DetailsCache[uLanguage.Value].Details = details;
            }
        }

        /// <summary>
        /// originalCode and the list of cache entries without a Code are captured before anything
        /// is written. If the transaction rolls back, VariantCode and those Codes are restored, so
        /// the next attempt adds the rows again instead of updating rows that do not exist.
        /// </summary>
        private bool UpdateVariantType()
        {
            string originalCode = VariantCode;
            List<VariantCache> newEntries = DetailsCache.Values.Where(c => string.IsNullOrEmpty(c.Code)).ToList();

            try
            {
                SboForm.Freeze(true);

                SBO_Company.StartTransaction();

                // The header is written first because UpdateDetails stores VariantCode, which
                // UpdateHeader assigns for a new variant, in each new detail row.
                UpdateHeader();

                if (UpdateDetails())
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);

                    SBO_Application.StatusBar.SetText(string.Format("Variant successfully {0}.", SboForm.Mode == BoFormMode.fm_ADD_MODE ? "added" : "updated"), BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                }
                else
                {
                    if (SBO_Company.InTransaction)
                    {
                        SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }

                    VariantCode = originalCode;
                    newEntries.ForEach(c => c.Code = null);

                    // ADD mode stays ADD and any other mode becomes UPDATE, so the form again
                    // shows pending changes that can be resubmitted.
                    SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                if (SBO_Company.InTransaction)
                {
                    SBO_Company.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }

                VariantCode = originalCode;
                newEntries.ForEach(c => c.Code = null);

                HandleException("Error saving variant.", ex);
                // Only the exception path returns early. The rollback path without an exception
                // also continues to the parent refresh below.
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }

            // Works for both cases
            if (_productsFather == null)
            {
                _father.RefreshGrid();
            }
            else
            {
                _productsFather.RefreshList(VariantCode);
                SboForm.Close();
            }

            return true;
        }

        /// <summary>
        /// Adds a header row when VariantCode is empty and updates the existing row otherwise.
        /// Either way, U_VARIANTNAME and U_WEBTEMPLATE come from the form. A failure from the DI
        /// API throws with its last error description, and the caller then rolls back.
        /// </summary>
        private void UpdateHeader()
        {
            using (UserTableReader reader = new UserTableReader(SBO_Company))
            {
                SAPbobsCOM.UserTable udt = reader.GetUserTable(TABLE_NAME_VARIANTS);

                if (string.IsNullOrEmpty(VariantCode))
                {
                    // Code and Name are both set to the next sequence value for the table's
                    // prefix.
                    var newKey = SequenceHelper.GetNextKey(UDTComplianceHelper.GetUDTPrefix(TABLE_NAME_VARIANTS)).ToString();

                    udt.Code = newKey;
                    udt.Name = newKey;

                    udt.UserFields.Fields.Item(DATACOLUMN_DT_VARIANTNAME).Value = uVarType.Value;
                    udt.UserFields.Fields.Item(DATACOLUMN_DT_TEMPLATE).Value = uWebTmpl.Value;

                    if (udt.Add() != 0)
                    {
                        throw new Exception("Error adding variant record: " + SBO_Company.GetLastErrorDescription());
                    }

                    // The new code is stored before the details are saved so the detail rows can
                    // reference it. If the transaction is later rolled back, UpdateVariantType
                    // restores the previous code.
                    this.VariantCode = newKey;
                    SboForm.Mode = BoFormMode.fm_OK_MODE;
                }
                else
                {
                    if (!udt.GetByKey(this.VariantCode))
                    {
                        throw new Exception("Variant type key does not exist.");
                    }

                    udt.UserFields.Fields.Item(DATACOLUMN_DT_VARIANTNAME).Value = uVarType.Value;
                    udt.UserFields.Fields.Item(DATACOLUMN_DT_TEMPLATE).Value = uWebTmpl.Value;

                    if (udt.Update() != 0)
                    {
                        throw new Exception("Error updating variant record: " + SBO_Company.GetLastErrorDescription());
                    }
                }
            }
        }

        /// <summary>
        /// First copies the current form into the cache for the selected language, then writes
        /// every cached language using one reused UserTable object. Invalid characters in any name
        /// stop the save with a message and return false, which makes the caller roll back. A row
        /// that fails to add or update throws instead.
        /// </summary>
        private bool UpdateDetails()
        {
            using (UserTableReader reader = new UserTableReader(SBO_Company))
            {
                UpdateCacheFromForm();

                SAPbobsCOM.UserTable udt = reader.GetUserTable(TABLE_NAME_VARIANT_TYPES);
                string json = string.Empty;

                foreach (KeyValuePair<string, VariantCache> entry in DetailsCache)
                {
                    // A cache entry is written only when all four attribute objects exist; other
                    // entries are skipped without a message.
                    if (entry.Value.Details.Attribute1 != null && entry.Value.Details.Attribute2 != null &&
                        entry.Value.Details.Attribute3 != null && entry.Value.Details.Attribute4 != null)
                    {
                        if(ValidationHelper.HasInvalidCharacters(new string[] {
                                     entry.Value.Details.Attribute1.Name, entry.Value.Details.Attribute2.Name, entry.Value.Details.Attribute3.Name, entry.Value.Details.Attribute4.Name}))
                        {
                            SBO_Application.SetStatusBarMessage(ValidationHelper.InvalidCharactersMessage, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                            SBO_Application.MessageBox(ValidationHelper.InvalidCharactersMessage);
                            return false;
                        }
                        else
                        {
                            json = JsonConvert.SerializeObject(entry.Value.Details);

                            if (string.IsNullOrEmpty(entry.Value.Code))
                            {
                                // New detail rows get their own sequence key, and Name is set to
                                // the same value.
                                udt.Code = SequenceHelper.GetNextKey(UDTComplianceHelper.GetUDTPrefix(TABLE_NAME_VARIANT_TYPES)).ToString();
                                udt.Name = udt.Code;
                                udt.UserFields.Fields.Item(DATACOLUMN_DT_DETAILS).Value = json;
                                udt.UserFields.Fields.Item(DATACOLUMN_DT_LANGUAGE).Value = entry.Value.Langauage;
                                udt.UserFields.Fields.Item(DATACOLUMN_DT_VARIANTCODE).Value = VariantCode;

                                if (udt.Add() != 0)
                                {
                                    throw new Exception("Error adding UDT record: " + SBO_Company.GetLastErrorDescription());
                                }

                                // Recorded right away, so a later save of this form updates the
                                // row. If the transaction rolls back, UpdateVariantType clears it
                                // again.
                                entry.Value.Code = udt.Code;

                                SboForm.Mode = BoFormMode.fm_OK_MODE;
                            }
                            else
                            {
                                if (!udt.GetByKey(entry.Value.Code))
                                {
                                    throw new Exception("Variant type key does not exist.");
                                }

                                // An existing row only has its JSON rewritten. Its language and
                                // parent code stay as they are.
                                udt.UserFields.Fields.Item(DATACOLUMN_DT_DETAILS).Value = json;

                                if (udt.Update() != 0)
                                {
                                    throw new Exception("Error updating variant type record: " + SBO_Company.GetLastErrorDescription());
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The trailing true and false flags are passed through to ControlHelper unchanged.
        /// </summary>
        private void LoadWebTemplatesCombo()
        {
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccmbWebTmp,
                "ZEDS_VariantTypes_LoadWebTemplates", true, WEBTEMPLATE_TEMPLATE, WEBTEMPLATE_DISPAYNAME, false);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, which shows a message and
        /// returns false to cancel Button 1. Most failures reset the form to ADD or UPDATE mode so
        /// it stays editable. Every check reads the values currently on the form.
        /// </summary>
        private bool ValidateForm()
        {
            if (string.IsNullOrEmpty(uVarType.Value))
            {
                SBO_Application.MessageBox(SELECT_VARIANT_TYPE_MESSAGE);
                SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;

                return false;
            }
            else if (ValidationHelper.HasInvalidCharacters(uVarType.Value))
            {
                SBO_Application.SetStatusBarMessage(ValidationHelper.InvalidCharactersMessage, SAPbouiCOM.BoMessageTime.bmt_Long, true);
                SBO_Application.MessageBox(ValidationHelper.InvalidCharactersMessage);
                return false;
            }
            else if (string.IsNullOrEmpty(uWebTmpl.Value))
            {
                SBO_Application.MessageBox(SELECT_WEB_TEMPLATE_MESSAGE);
                SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                return false;
            }
            else
            {
                if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // In ADD mode, the trimmed type name must not already exist.
                    string sql = QueryHelper.GetGenericResourceQuery("ZEDS_VariantTypes_ValidateType");

                    if (!QueryHelper.ValidateIsUniqueItem(sql, uVarType.Value.Trim().ReplaceSingleQuotesForQuery()))
                    {
                        SBO_Application.MessageBox(TYPE_EXISTS_MESSAGE);
                        SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                        return false;
                    }
                }

                if (this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // In UPDATE mode, the name is checked together with this variant's own code,
                    // so keeping the current name does not count as a clash.
                    string sql = QueryHelper.GetGenericResourceQuery("ZEDS_VariantTypes_ValidateType_ForEdit");

                    if (!QueryHelper.ValidateIsUniqueItem(SBO_Company, string.Format(sql, uVarType.Value.Trim().ReplaceSingleQuotesForQuery(), (VariantCode ?? string.Empty).ReplaceSingleQuotesForQuery())))
                    {
                        SBO_Application.MessageBox(TYPE_EXISTS_MESSAGE);
                        SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                        return false;
                    }
                }

                if (!VariantNameIsUnique())
                {
                    SBO_Application.MessageBox(DUPLICATE_NAME_MESSAGE);
                    SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    return false;
                }
                else if (string.IsNullOrEmpty(uLanguage.Value))
                {
                    SBO_Application.MessageBox(SELECT_LANGUAGE_MESSAGE);
                    SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    return false;
                }
                else if (string.IsNullOrEmpty(uFldAttr1.Value) && !string.IsNullOrEmpty(uNameAttr1.Value) ||
                    !string.IsNullOrEmpty(uFldAttr1.Value) && string.IsNullOrEmpty(uNameAttr1.Value) ||
                    string.IsNullOrEmpty(uFldAttr2.Value) && !string.IsNullOrEmpty(uNameAttr2.Value) ||
                    !string.IsNullOrEmpty(uFldAttr2.Value) && string.IsNullOrEmpty(uNameAttr2.Value) ||
                    string.IsNullOrEmpty(uFldAttr3.Value) && !string.IsNullOrEmpty(uNameAttr3.Value) ||
                    !string.IsNullOrEmpty(uFldAttr3.Value) && string.IsNullOrEmpty(uNameAttr3.Value) ||
                    string.IsNullOrEmpty(uFldAttr4.Value) && !string.IsNullOrEmpty(uNameAttr4.Value) ||
                    !string.IsNullOrEmpty(uFldAttr4.Value) && string.IsNullOrEmpty(uNameAttr4.Value))
                {
                    SBO_Application.MessageBox(ENTER_BOTH_FIELD_AND_NAME);
                    SboForm.Mode = SboForm.Mode == BoFormMode.fm_ADD_MODE ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_UPDATE_MODE;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Collects the non-empty names from the four edit texts, so blank slots never clash.
        /// Duplicates are found by grouping and skipping the first item of each group. For example,
        /// "Size", "Colour", "Size" leaves one "Size", so the result is false. Equality is exact,
        /// so "Size" and "size" count as different names.
        /// </summary>
        private bool VariantNameIsUnique()
        {
            List<string> names = new List<string>();

            if (!string.IsNullOrEmpty(eedName1.Value))
            {
                names.Add(eedName1.Value);
            }

            if (!string.IsNullOrEmpty(eedName2.Value))
            {
                names.Add(eedName2.Value);
            }

            if (!string.IsNullOrEmpty(eedName3.Value))
            {
                names.Add(eedName3.Value);
            }

            if (!string.IsNullOrEmpty(eedName4.Value))
            {
                names.Add(eedName4.Value);
            }

            if (names.Count == 0)
            {
                return true;
            }
            else
            {
                List<string> duplicates = names
                  .GroupBy(s => s)
                  .SelectMany(grp => grp.Skip(1))
                  .ToList();

                return duplicates.Count() == 0;
            }
        }

        /// <summary>
        /// Fills the language combo from the SQL_LoadPortalLanguageChoices query, then selects a
        /// default.
        /// </summary>
        private void LoadLocaleComboChoices()
        {
            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccmbLang, "SQL_LoadPortalLanguageChoices", false);
            // Defaults the language combo to the session's selected language. The combo-select
            // event this raises loads that language's details.
            ControlHelper.SetComboBoxDefault(SBO_Company, ccmbLang, this.SelectedLanguage, SAPbouiCOM.BoSearchKey.psk_Index);

            // Click on start
            itmedVarType.Click();
        }

        #endregion

    }
}
