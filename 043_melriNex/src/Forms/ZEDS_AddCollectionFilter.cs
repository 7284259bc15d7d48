/*
 * Opens a small dialog where the user picks a filter field and a condition and types a value,
 * either to add a new smart filter or to edit an existing one. The overloads near the end choose
 * the mode first: each stores the parent form (a collection-details form or a web-store form), the
 * sort-field info and, for edits, either the existing filter object or a row index. Only then do
 * they call the core InitializeObject, which loads the form, registers it, binds the controls and
 * fills both combos. Pressing OK validates the three values and hands them to the matching parent
 * method. Closing the form releases the held COM references.
 */
namespace melriNex.Forms
{
    using System;
    using System.Collections.Generic;

    using System.Linq;
    using System.Text;

    using SAPbouiCOM;
    using welnoTra.BLL.Objects.B2B;
    using welnoTra.BLL.Objects.RestClients;

    public class ZEDS_AddCollectionFilter : melreTro.v33ParentSboForm
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public const string FORM_ID = "ZEDS_AddCollectionFilter";
        /// <summary>
        /// Row index of the web-store filter being edited; -1 means no row. Only the web-store edit
        /// overload sets it, and the OK handler tests it against -1 to choose the update-row path
        /// over the add paths.
        /// </summary>
        private int iDBRowWebStore = -1;
        /// <summary>
        /// True only in the web-store edit overload. It stops PopulateControls from calling the
        /// parameterless LoadFilterData, because that path fills the fields afterwards through the
        /// three-argument overload. The web-store add overload leaves it false, which is harmless
        /// because filterForEdit is then null.
        /// </summary>
        private bool bIsWebStore = false;

        public ZEDS_AddCollectionFilter() { }

        public void InitializeObject(
            melreTro.v33ParentSboAddOn ParentAddOn,
            string FormUID)
        {
            log.Debug("Initialise ZEDS_AddCollectionFilter Form.");

            this.FormXMLFile = FORM_ID;

            base.InitializeObject(
                ParentAddOn,
                melreTro.enSboFormTypes.ftOtherForm,
                FormUID);

            // The registry key uses the namespace without ".Forms", e.g. "melriNex.Forms" becomes
            // "melriNex". This throws if the namespace has no ".Forms".
            var ns = this.GetType().Namespace;
            ns = ns.Remove(ns.IndexOf(".Forms"), 6);
            // Registers this instance in the add-on's form table under "<form unique id>;<trimmed
            // namespace>", for example "<uid>;melriNex", so the add-on can find this object again
            // for events on the form.
            ParentAddOn.SBOForms.Add(this.SboForm.UniqueID + ";" + ns, this);

            // Runs only after the base call has created SboForm, because LoadScreen looks up every
            // item and data source on it.
            LoadScreen();
        }

        private void LoadScreen()
        {
            log.Debug("Loading ZEDS_AddCollectionFilter screen items.");

            #region Controls Initialisation

            // The OK handler and both LoadFilterData overloads read and write the field, condition
            // and value through these user data sources, not through the control objects.
            this.uField = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_FIELD);
            this.uCond = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_COND);
            this.uValue = this.SboForm.DataSources.UserDataSources.Item(USERDATASOURCE_VALUE);

            this.itmcbField = this.SboForm.Items.Item(COMBOBOX_CBFIELD);
            this.ccbField = ((ComboBox)(this.itmcbField.Specific));

            this.itmstField = this.SboForm.Items.Item(STATICTEXT_STFIELD);
            this.sstField = ((StaticText)(this.itmstField.Specific));

            this.itmcbCond = this.SboForm.Items.Item(COMBOBOX_CBCOND);
            this.ccbCond = ((ComboBox)(this.itmcbCond.Specific));

            this.itmstCond = this.SboForm.Items.Item(STATICTEXT_STCOND);
            this.sstCond = ((StaticText)(this.itmstCond.Specific));

            this.itmcbValue = this.SboForm.Items.Item(EDITTEXT_CBVALUE);
            this.ecbValue = ((EditText)(this.itmcbValue.Specific));

            this.itmstValue = this.SboForm.Items.Item(STATICTEXT_STVALUE);
            this.sstValue = ((StaticText)(this.itmstValue.Specific));

            this.itmbtOK = this.SboForm.Items.Item(BUTTON_BTOK);
            this.bbtOK = ((Button)(this.itmbtOK.Specific));

            this.itmbtCancel = this.SboForm.Items.Item(BUTTON_BTCANCEL);
            this.bbtCancel = ((Button)(this.itmbtCancel.Specific));

            #endregion

            // Needs _searchFields, which the calling overload sets before InitializeObject;
            // otherwise PopulateFieldCombo has no field list to read.
            PopulateControls();
        }

        /// <summary>
        /// Releases each COM reference this form holds and sets the field to null, so a second call
        /// skips everything. It runs from the form-close branch of HANDLE_ITEM_EVENT_AFTER, after
        /// OnFormClose.
        /// </summary>
        private void Release()
        {
            log.Debug("Release ZEDS_AddCollectionFilter screen items.");

            if (this.itmField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmField);
                this.itmField = null;
            }

            if (this.uField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.uField);
                this.uField = null;
            }

            if (this.itmCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmCond);
                this.itmCond = null;
            }

            if (this.uCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.uCond);
                this.uCond = null;
            }

            if (this.itmValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmValue);
                this.itmValue = null;
            }

            if (this.uValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.uValue);
                this.uValue = null;
            }

            if (this.itmcbField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmcbField);
                this.itmcbField = null;
            }

            if (this.ccbField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.ccbField);
                this.ccbField = null;
            }

            if (this.itmstField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmstField);
                this.itmstField = null;
            }

            if (this.sstField != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.sstField);
                this.sstField = null;
            }

            if (this.itmcbCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmcbCond);
                this.itmcbCond = null;
            }

            if (this.ccbCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.ccbCond);
                this.ccbCond = null;
            }

            if (this.itmstCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmstCond);
                this.itmstCond = null;
            }

            if (this.sstCond != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.sstCond);
                this.sstCond = null;
            }

            if (this.itmcbValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmcbValue);
                this.itmcbValue = null;
            }

            if (this.ecbValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.ecbValue);
                this.ecbValue = null;
            }

            if (this.itmstValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmstValue);
                this.itmstValue = null;
            }

            if (this.sstValue != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.sstValue);
                this.sstValue = null;
            }

            if (this.itmbtOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmbtOK);
                this.itmbtOK = null;
            }

            if (this.bbtOK != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.bbtOK);
                this.bbtOK = null;
            }

            if (this.itmbtCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.itmbtCancel);
                this.itmbtCancel = null;
            }

            if (this.bbtCancel != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.bbtCancel);
                this.bbtCancel = null;
            }
        }

        /// <summary>
        /// Logs the error wrapped around the original exception, then shows one line in both the
        /// status bar and a message box. With Message "Error populating form", an exception "A" and
        /// its inner exception "B", the text is "Error populating form: A; B; ". With a null
        /// exception it is just the Message.
        /// </summary>
        private void HandleException(string Message, Exception ex)
        {
            log.Error(new System.Exception(Message, ex));

            StringBuilder sb = new StringBuilder();
            sb.Append(Message);

            if (ex != null)
                sb.Append(": ");

            // Wind through exceptions - collecting the info
            for (; ex != null; ex = ex.InnerException)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
            }

            this.SBO_Application.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            this.SBO_Application.MessageBox(sb.ToString(), 1, "&Ok", "", "");
        }

        /// <summary>
        /// Only item presses on OK or Cancel get their own handlers, and each handler's result
        /// becomes BubbleEvent. A false result from the OK validation stops the application from
        /// completing the press, so the matching AFTER handler does not run. Any other event just
        /// passes through.
        /// </summary>
        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            log.Debug("Handle Item Event Before");

            try
            {
                switch (pVal.EventType)
                {
                    case BoEventTypes.et_ITEM_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case BUTTON_BTOK: BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_BEFORE(pVal); break;
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;
                        } break;

                    default: HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(FormUID, ref pVal, ref BubbleEvent); break;
                }

            }
            catch (Exception e)
            {
                this.HandleException("Error in handle item event before", e);
            }
        }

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
                            case BUTTON_BTOK: BubbleEvent = BUTTON_BTOK_PRESSED_EVENT_AFTER(pVal); break;
                            case BUTTON_BTCANCEL: BubbleEvent = BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(pVal); break;
                            default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                        } break;

                    // Form close arrives through this item-event handler. OnFormClose runs before
                    // Release, so it can still use the bound controls.
                    case BoEventTypes.et_FORM_CLOSE:
                        OnFormClose();
                        Release();
                        BubbleEvent = true;
                        break;
                    default: HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent); break;
                }

            }
            catch (Exception e)
            {
                this.HandleException("Error in handle item event after", e);
            }
        }

        #region Constructors

        /// <summary>
        /// Add mode for a collection-details parent. The parent and sort fields are stored before
        /// InitializeObject, because PopulateControls reads _searchFields during that call.
        /// </summary>
        public void InitializeObject(ZEDS_CollectionDetails ParentForm, melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, SortFieldInfo sortFields)
        {
            this.parentForm = ParentForm;
            this._searchFields = sortFields;
            InitializeObject(ParentAddOn, FormUID);
        }

        /// <summary>
        /// Add mode for a web-store parent. bIsWebStore and iDBRowWebStore keep their defaults, so
        /// OK takes the add path with row -1.
        /// </summary>
        public void InitializeObject(ZEDS_WEBSTORE ParentForm, melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, SortFieldInfo sortFields)
        {
            this.parentFormWebStore = ParentForm;
            this._searchFields = sortFields;
            InitializeObject(ParentAddOn, FormUID);
        }

        /// <summary>
        /// Edit mode for a web-store row. LoadFilterData runs after InitializeObject, so its "Edit
        /// Filter" title and values replace the "Add Filter" title that PopulateControls set and
        /// the empty fields.
        /// </summary>
        public void InitializeObjectForEdit(ZEDS_WEBSTORE ParentForm, melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, SortFieldInfo sortFields, string sField,
            string sCondition, string sConditionValue, int iBDRow)
        {
            bIsWebStore = true;
            iDBRowWebStore = iBDRow;
            this.parentFormWebStore = ParentForm;
            this._searchFields = sortFields;
            InitializeObject(ParentAddOn, FormUID);
            LoadFilterData(sField, sCondition, sConditionValue);
        }

        /// <summary>
        /// Writes the given strings into the data sources as they are, with no lookup. The field
        /// value is later passed back to the web-store parent unchanged by the OK handler.
        /// </summary>
        private void LoadFilterData(string sField, string sCondition, string sConditionValue)
        {
            this.SboForm.Title = "Edit Filter";
            uField.Value = sField;
            uCond.Value = sCondition;
            uValue.Value = sConditionValue;
        }

        /// <summary>
        /// Edit mode for a collection-details filter. PopulateControls then loads the filter
        /// through the parameterless LoadFilterData, and OK later changes this same object in place
        /// before passing it to the parent.
        /// </summary>
        public void InitializeObjectForEdit(ZEDS_CollectionDetails ParentForm, melreTro.v33ParentSboAddOn ParentAddOn, string FormUID, PortalCollectionFilter filter, SortFieldInfo sortFields)
        {
            this.filterForEdit = filter;
            this.parentForm = ParentForm;
            this._searchFields = sortFields;
            InitializeObject(ParentAddOn, FormUID);
        }

        #endregion

        #region Private Variables

        private const string USERDATASOURCE_FIELD = "Field";
        private const string USERDATASOURCE_COND = "Cond";
        private const string USERDATASOURCE_VALUE = "Value";

        private const string COMBOBOX_CBFIELD = "cbField";
        private const string STATICTEXT_STFIELD = "stField";
        private const string COMBOBOX_CBCOND = "cbCond";
        private const string STATICTEXT_STCOND = "stCond";
        private const string EDITTEXT_CBVALUE = "cbValue";
        private const string STATICTEXT_STVALUE = "stValue";
        private const string BUTTON_BTOK = "btOK";
        private const string BUTTON_BTCANCEL = "btCancel";

        private Item itmField;
        private UserDataSource uField;
        private Item itmCond;
        private UserDataSource uCond;
        private Item itmValue;
        private UserDataSource uValue;

        private Item itmcbField;
        private ComboBox ccbField;
        private Item itmstField;
        private StaticText sstField;
        private Item itmcbCond;
        private ComboBox ccbCond;
        private Item itmstCond;
        private StaticText sstCond;
        private Item itmcbValue;
        private EditText ecbValue;
        private Item itmstValue;
        private StaticText sstValue;
        private Item itmbtOK;
        private Button bbtOK;
        private Item itmbtCancel;
        private Button bbtCancel;

        private ZEDS_CollectionDetails parentForm;
        private ZEDS_WEBSTORE parentFormWebStore;
        private SortFieldInfo _searchFields;
        private PortalCollectionFilter filterForEdit = null;

        #endregion

        #region Populate Controls

        /// <summary>
        /// Order matters here. The combos are filled and the title is set to "Add Filter" first,
        /// then LoadFilterData may switch the form to edit values and the "Edit Filter" title.
        /// </summary>
        private void PopulateControls()
        {
            log.Debug("Populating ZEDS_AddCollectionFilter controls.");

            SAPbobsCOM.Recordset rs = null;

            try
            {
                PopulateFieldCombo();
                PopulateConditionCombo();
                this.SboForm.Title = "Add Filter";

                if (!bIsWebStore)
                {
                    LoadFilterData();
                }
            }
            catch (System.Exception e)
            {
                this.HandleException("Error populating form", e);
            }
            finally
            {
                if (rs != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        private void LoadFilterData()
        {
            if (filterForEdit != null)
            {
                this.SboForm.Title = "Edit Filter";
                // The combo lists friendly names while the filter stores the internal FieldName,
                // so this maps back to the first IndexedFields entry with that FieldName. For
                // example, FieldName "price" with FriendlyName "Price" puts "Price" in the field
                // source.
                uField.Value = _searchFields.IndexedFields.FirstOrDefault(x => x.FieldName == filterForEdit.FieldName).FriendlyName;
                uCond.Value = filterForEdit.ConditionValue;
                uValue.Value = filterForEdit.Value;
            }
        }

        /// <summary>
        /// Rebuilds the condition combo from PortalCollectionFilter's list. It removes index 0
        /// until the list is empty, so the method can run again without duplicating entries. Each
        /// condition is added with an empty description.
        /// </summary>
        private void PopulateConditionCombo()
        {
            List<string> ConditionList = PortalCollectionFilter.GetFilterConditionList();

            //clear for refresh
            while (ccbCond.ValidValues.Count > 0)
            {
                this.ccbCond.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            ConditionList.ForEach(x => this.ccbCond.ValidValues.Add(x, ""));
        }

        /// <summary>
        /// Rebuilds the field combo with each IndexedFields friendly name, in list order, after
        /// clearing the old entries the same way as the condition combo.
        /// </summary>
        private void PopulateFieldCombo()
        {
            while (this.ccbField.ValidValues.Count > 0)
            {
                this.ccbField.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            for (int i = 0; i < _searchFields.IndexedFields.Count(); i++)
            {
                this.ccbField.ValidValues.Add(_searchFields.IndexedFields[i].FriendlyName, "");
            }
        }
        #endregion

        #region Form Specific EventHandlers
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        /// <summary>
        /// Validates and saves the filter in the before-press event; returning false keeps the
        /// dialog open. The values are trimmed, then checked in the order field, condition, value,
        /// and only the first empty one is reported. The condition enum produced here is used only
        /// on the collection-details edit path.
        /// </summary>
        public bool BUTTON_BTOK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_BEFORE");

            string fieldName = "";
            string sField = uField.Value.Trim();
            string sCond = uCond.Value.Trim();
            string sValue = uValue.Value.Trim();

            var condition = PortalCollectionFilter.StringToEnum(sCond);

            if (String.IsNullOrEmpty(sField))
            {
                this.SBO_Application.MessageBox("Please select a filter field.", 1, "Ok", "", "");
                return false;
            }

            if (String.IsNullOrEmpty(sCond))
            {
                this.SBO_Application.MessageBox("Please select a filter condition.", 1, "Ok", "", "");
                return false;
            }

            if (String.IsNullOrEmpty(sValue))
            {
                this.SBO_Application.MessageBox("Please select a filter value.", 1, "Ok", "", "");
                return false;
            }

            // Four routes. A web-store row index updates that row. An existing filter is edited in
            // place. Otherwise a web-store parent adds a row, and a collection-details parent adds
            // a filter.
            if (filterForEdit != null || iDBRowWebStore != -1)
            {
                if (iDBRowWebStore != -1)
                {
                    // The web-store result is returned directly without closing here. When it is
                    // true, the press completes and BUTTON_BTOK_PRESSED_EVENT_AFTER closes the
                    // form; when false, the dialog stays open.
                    return parentFormWebStore.AddUpdateCollectionSmartFilter(sField, sCond, sValue, iDBRowWebStore);
                }
                else
                {
                    // Maps the chosen friendly name back to its FieldName. The loop does not stop
                    // at the first match, so the last matching entry wins, and fieldName stays ""
                    // when nothing matches.
                    for (int i = 0; i < _searchFields.IndexedFields.Count(); i++)
                    {
                        if (_searchFields.IndexedFields[i].FriendlyName == sField)
                        {
                            fieldName = _searchFields.IndexedFields[i].FieldName;
                        }
                    }

                    filterForEdit.FieldName = fieldName;
                    filterForEdit.Condition = condition;
                    filterForEdit.Value = sValue;

                    parentForm.UpdateSmartFilter(filterForEdit);
                }

            }
            else
            {
                if (parentFormWebStore != null)
                {
                    // Row -1 asks the web-store parent to add a new filter instead of updating an
                    // existing row.
                    return parentFormWebStore.AddUpdateCollectionSmartFilter(sField, sCond, sValue, -1);
                }
                else
                {
                    // A false result from the parent cancels the press, so the dialog stays open
                    // with the user's input.
                    if (!parentForm.AddCollectionSmartFilter(sField, sCond, sValue))
                        return false;
                }
            }

            this.SboForm.Close();

            return true;
        }

        /// <summary>
        /// Closes the form after a press that the before handler let through. On the web-store
        /// paths this is the only close.
        /// </summary>
        public bool BUTTON_BTOK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTOK_PRESSED_EVENT_AFTER");
            this.SboForm.Close();
            return true;
        }

        /// <summary>
        /// Cancel closes the dialog during the before event, so nothing is passed to either parent
        /// form.
        /// </summary>
        public bool BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_BEFORE");
            this.SboForm.Close();
            return true;
        }

        public bool BUTTON_BTCANCEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_BTCANCEL_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region Form Events

        /// <summary>
        /// Only logs. It runs just before Release, while the controls are still bound.
        /// </summary>
        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        #endregion
    }
}
