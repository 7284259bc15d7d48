/*
 * Handles the item events of the web store setup form in the SAP Business One UI API and prepares
 * that form for adding or editing a store. HANDLE_ITEM_EVENT_AFTER routes each event by type and
 * item UID to a per-control handler, and each handler's bool result becomes BubbleEvent.
 * PopulateControls loads the combo boxes, templates and labels. For an existing store it also runs
 * a find on the store code and then tidies the filter and label rows that come back. Saving is
 * split between a before handler, which checks and fills fields, and an after handler, which
 * reloads the parent and re-finds a newly added store. The shared flag bIsFindAction keeps a find
 * started by code from being treated as a real save.
 */
using log4net;
using Newtonsoft.Json;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using melreTro;
using melriNex.Helpers;
using melriNex.Objects;
using melriNex.Utils;
using welnoTra.BLL.Objects.RestClients;
using melriNex.Objects.B2B;

namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {
        /// <summary>
        /// Routes after-events by event type, then by item UID. An unmatched item press, or an
        /// event type with no case, goes to HANDLE_EXPLICIT_ITEM_EVENT_AFTER, which sets
        /// BubbleEvent to true. For click, combo-select and matrix-link events, an unmatched item
        /// does nothing and BubbleEvent keeps its incoming value. An exception from any handler
        /// goes to HandleException, and BubbleEvent keeps whatever was last assigned.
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
                            case BUTTON_2:
                                BubbleEvent = BUTTON_2_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case BUTTON_1:
                                BubbleEvent = BUTTON_1_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.BUTTON_ADDPFBTN:
                                BubbleEvent = BUTTON_ADDPFBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.BUTTON_DELPFBTN:
                                BubbleEvent = BUTTON_DELPFBTN_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_WEBNAMECHK:
                                BubbleEvent = CHECKBOX_WEBNAMECHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_ITEMCODCHK:
                                BubbleEvent = CHECKBOX_ITEMCODCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_ORDSUBOPT:
                                BubbleEvent = CHECKBOX_ORDSUBOPT_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_LINESUBCHK:
                                BubbleEvent = CHECKBOX_LINESUBCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_INCARTCHK:
                                BubbleEvent = CHECKBOX_INCARTCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_DISPINVCHK:
                                BubbleEvent = CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.CHECKBOX_HIDEITMCHK:
                                BubbleEvent = CHECKBOX_HIDEITMCHK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.LINKEDBUTTON_DESPRESLNK:
                                BubbleEvent = LINKEDBUTTON_DESPRESLNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.LINKEDBUTTON_SRCHCOLLNK:
                                BubbleEvent = LINKEDBUTTON_SRCHCOLLNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.BUTTON_BTADDLBL:
                                BubbleEvent = BUTTON_ADDLABEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.BUTTON_BTCOPYLBL:
                                BubbleEvent = BUTTON_COPYLABEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.BUTTON_BTDELLLB:
                                BubbleEvent = BUTTON_DELLABEL_PRESSED_EVENT_AFTER(pVal);
                                break;
                            default:
                                HANDLE_EXPLICIT_ITEM_EVENT_AFTER(FormUID, ref pVal, ref BubbleEvent);
                                break;
                        }
                        break;
                    case BoEventTypes.et_CLICK:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_WEBSTORE.MATRIX_PRDHRDMTX:
                                BubbleEvent = MATRIX_PRDHRDMTX_CLIC_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.GRID_GRLABELS:
                                BubbleEvent = MATRIX_GRLABELS_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.LINKEDBUTTON_QUERYLNK:
                                BubbleEvent = LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    case SAPbouiCOM.BoEventTypes.et_COMBO_SELECT:
                        switch (pVal.ItemUID)
                        {
                            case ZEDS_WEBSTORE.COMBOBOX_CBLOC:
                                BubbleEvent = COMBOBOX_CBLOC_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.COMBOBOX_QUERYCACBO:
                                BubbleEvent = COMBOBOX_QUERYCACBO_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case ZEDS_WEBSTORE.COMBOBOX_DESPRESCBO:
                                BubbleEvent = COMBOBOX_COMBOBOX_DESPRESCBO_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CBTEMPL:
                                BubbleEvent = COMBOBOX_CBTEMPL_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                            case COMBOBOX_CBTMPTYPE:
                                BubbleEvent = COMBOBOX_CBTMPTYPE_COMBOSELECT_EVENT_AFTER(pVal);
                                break;
                        }
                        break;

                    case BoEventTypes.et_MATRIX_LINK_PRESSED:
                        switch (pVal.ItemUID)
                        {
                            case MATRIX_PRODFMTX:
                                BubbleEvent = MATRIX_PRODFMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                            case MATRIX_PRDLNMTX:
                                BubbleEvent = MATRIX_PRDLNMTX_LINK_PRESSED_EVENT_AFTER(pVal);
                                break;
                        }
                        break;
                    // OnFormClose runs before Release, and BubbleEvent is forced to true whatever
                    // either call does.
                    case SAPbouiCOM.BoEventTypes.et_FORM_CLOSE:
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

        private melriNex.Objects.B2B.PortalCollection _collection { get; set; }

        /// <summary>
        /// Table prefix worked out from FORM_ID. The save handler passes it to
        /// SequenceHelper.GetNextKey to generate a store code when none was typed in add mode.
        /// </summary>
        string UDO_Table
        {
            get
            {
                return melriNex.Helpers.UDTComplianceHelper.GetUDTPrefix(FORM_ID);
            }
        }

        private TemplateMeta propertyMetaTemplate { get; set; }
        private int selectedTemplatePropGridRow { get; set; }
        /// <summary>
        /// Template property values for the selected welcome template. When the dictionary holds at
        /// least one entry, the save handler serializes it to JSON into eWelTemplProps; otherwise
        /// that field is left as it is.
        /// </summary>
        private Dictionary<string, object> storeTemplateProperties { get; set; }

        public List<TemplateMeta> templateList { get; set; }
        public TemplateMeta currentTemplate { get; set; }
        /// <summary>
        /// Reset to an empty dictionary at the start of each PopulateControls call.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> templateProperties { get; set; }
        public Dictionary<string, object> templatePropertiesChild { get; set; }

        /// <summary>
        /// Fills the form for a new store when sStoreId is empty, or loads an existing one when it
        /// is not. Everything runs inside Freeze(true) and Freeze(false), and the finally block
        /// unfreezes the form even when a step throws. Any exception is passed to HandleException,
        /// and the steps after the failing one are skipped, so combos or labels later in the
        /// sequence may stay unloaded.
        /// </summary>
        public void PopulateControls(ZEDS_ManageStoreFronts pFather, string sStoreId = "")
        {
            log.Debug("Populating ZEDS_WEBSTORE controls.");

            try
            {
                SboForm.Freeze(true);

                LoadIcons();

                Father = pFather;

                _storeId = sStoreId;

                templateProperties = new Dictionary<string, Dictionary<string, object>>();

                //loading static info from the catalog service
                var catService = CatalogServiceUtils.InitService(SBO_Company);

                //field sorting dropdown
                this.sortFields = catService.CollectionSortFieldList();
                // With no sort fields the method cannot translate filter field names, so it stops
                // here. The catch block logs the error and the finally block still unfreezes the
                // form.
                if (this.sortFields == null) throw new NullReferenceException("Error retrieving Sort Fields from catalog service");

                itmProdFFld.Click();

                // Help text for the availability threshold. For example, an average of 4 on order
                // with a multiplier of 2.5 gives a threshold of 10.
                eAvlHlpTxt.Value = "The availability threshold is based on the average order size for an item multiplied by the availability multiplier. Treshhold = (avg # on order) X (availability multiplier)";

                SetOptionButtons();
                LoadComboPreset("");

                LoadComboSearchResultsCollection();
                LoadComboWarehouse();

                // Add mode: the title gets an "Add " prefix and focus moves to the name field.
                if (string.IsNullOrEmpty(sStoreId))
                {
                    SboForm.Mode = BoFormMode.fm_ADD_MODE;
                    SboForm.Title = "Add " + SboForm.Title;
                    itmNameTxt.Click();
                }
                else
                {
                    // Edit mode: the form switches to find mode with the store code filled in, and
                    // itm1 is clicked to load the record. bIsFindAction is set first so that the
                    // after-save handler treats this press as a find and does not reload the
                    // parent.
                    SboForm.Title = "Edit " + SboForm.Title;
                    SboForm.Mode = BoFormMode.fm_FIND_MODE;

                    eCodeTxt.Value = sStoreId;

                    bIsFindAction = true;
                    itm1.Click();

                    #region check for empty filter at the end

                    // After the find, the filter data source can end with an empty row. Only the
                    // last row is checked: if its field column is blank, it is removed and the
                    // matrix is reloaded. For example, 3 rows with a blank last one leave 2 rows.
                    DBDataSource matrixSource = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTOREPFLTR");
                    if (matrixSource.Size > 0 && matrixSource.GetValue(mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind.Alias, matrixSource.Size - 1).Trim().ToString() == string.Empty)
                    {
                        matrixSource.RemoveRecord(matrixSource.Size - 1);
                        mProdFMtx.LoadFromDataSource();
                    }
                    //update the translation from field to friendly name
                    if (matrixSource.Size > 0)
                    {
                        // Each stored U_Field value is replaced with the matching FriendlyName
                        // from the catalog's indexed fields. A value with no match keeps its raw
                        // name, and if two entries share a FieldName, FirstOrDefault takes the
                        // first. The matrix is reloaded once, after the loop. Before saving in add
                        // or update mode, the save handler calls UpdateFiltersToSaveFieldName.
                        string uFielName = "U_Field";
                        // get from data source and populate the control grid
                        for (int i = 0; i < matrixSource.Size; i++)
                        {
                            var fieldName = matrixSource.GetValue(uFielName, i).Trim();
                            var friendlyName = this.sortFields.IndexedFields.Where(x => x.FieldName == fieldName).FirstOrDefault();
                            if (friendlyName != null)
                            {
                                matrixSource.SetValue(uFielName, i, friendlyName.FriendlyName);
                            }
                        }
                        mProdFMtx.LoadFromDataSource();


                    }

                    #endregion
                    #region check for empty label at the end

                    // The same trailing-blank-row trim as above, applied to the label template
                    // data source and keyed on the alias of the "Name" column.
                    DBDataSource labelSource = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORETEMPLT");

                    if (labelSource.Size > 0 && labelSource.GetValue(mPrdHrdMtx.Columns.Item("Name").DataBind.Alias, labelSource.Size - 1).Trim().ToString() == string.Empty)
                    {
                        labelSource.RemoveRecord(labelSource.Size - 1);
                        mPrdHrdMtx.LoadFromDataSource();
                    }

                    #endregion
                }


                //Load select box choices
                LoadComboQueryCategory();
                // The query combo is filled only when a category is already selected. Its list
                // comes from the category's Description, not its Value.
                if (cQueryCaCbo.Selected != null)
                {
                    LoadComboQuery(cQueryCaCbo.Selected.Description.ToString());
                }
                LoadLocaleComboChoices();

                LoadLabelTemplatesCombo();
                LoadMatrixHdrTemplate();

                LoadWelcomeTemplatesCombo();

                //Load templates
                LoadTemplateProperties();

                LoadLabelsToLocalCache();

                // Read after the find, so in edit mode this holds the store's saved preset.
                _presetId = eDesPreTxt.Value.Trim();

                //check labels saved
                if (!WebStoreHasLabels())
                    LoadDefaultLabels();
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        private void LoadIcons()
        {
            bAddPFBtn.Image = ImageIcons.PlusIcon;
            bDelPFBtn.Image = ImageIcons.MinusIcon;

            bbtAddLbl.Image = ImageIcons.PlusIcon;
            bbtDelLlb.Image = ImageIcons.MinusIcon;
        }


        /// <summary>
        /// Clears the combo's valid values before loading the welcome-context templates, so
        /// repeated calls do not add the same entries twice. It then selects the entry whose value
        /// matches the template code stored in eWelTemplTxt.
        /// </summary>
        private void LoadWelcomeTemplatesCombo()
        {
            ControlHelper.ClearValidValues(this.ccbTempl);
            var welcomeValues = TemplateUtils.GetTemplateValues(this.SBO_Company, TEMPLATECONTEXTWELCOME);
            ControlHelper.LoadComboBoxFromList(this.SBO_Company, this.ccbTempl, welcomeValues, true);
            ControlHelper.SetComboBoxDefault(this.SBO_Company, this.ccbTempl, this.eWelTemplTxt.Value.Trim(), BoSearchKey.psk_ByValue);
        }

        /// <summary>
        /// When the stored welcome template code is no longer among the combo's valid values, both
        /// the template field and its properties field end up empty.
        /// </summary>
        private void ValidateComboHasValue()
        {
            //stored template is not listed in combo, clear field
            if (!ControlHelper.ValidValuesHasValue(this.ccbTempl, this.eWelTemplTxt.Value.Trim(), BoSearchKey.psk_ByValue))
            {
                eWelTemplTxt.Value = "REMOVED";
                eWelTemplProps.Value = "REMOVED";

                eWelTemplTxt.Value = string.Empty;
                eWelTemplProps.Value = string.Empty;
            }

        }

        /// <summary>
        /// A link press on the template property grid opens the edit form and sets BubbleEvent to
        /// false, which stops the UI's own link handling. Every other event passes through with
        /// BubbleEvent set to true.
        /// </summary>
        public void HANDLE_EXPLICIT_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;

            switch (pVal.EventType)
            {
                case BoEventTypes.et_MATRIX_LINK_PRESSED:
                    switch (pVal.ItemUID)
                    {
                        case ZEDS_WEBSTORE.GRID_GRTMPPROP:
                            LoadEditForm(pVal);
                            BubbleEvent = false;
                            break;
                    }
                    break;
            }
        }

        public void HANDLE_EXPLICIT_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            BubbleEvent = true;
        }

        #region COMBOSELECT EVENT

        #region Locale Events

        /// <summary>
        /// Runs only for a non-empty locale. It resets the template type combo to its first entry
        /// by index, then calls CheckLocaleHasLabels for the new locale.
        /// </summary>
        public bool COMBOBOX_CBLOC_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CBLOC_COMBOSELECT_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);
                if (ccbLoc.Selected != null && !string.IsNullOrEmpty(this.ccbLoc.Selected.Value))
                {
                    this.ccbTmpType.Select(0, BoSearchKey.psk_Index);
                    CheckLocaleHasLabels();
                }
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        #endregion

        #region Query Events

        public bool COMBOBOX_QUERYCACBO_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_QUERYCACBO_COMBOSELECT_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);
                // Rebuilds the query list from the Description of the selected category, as
                // PopulateControls does.
                LoadComboQuery(cQueryCaCbo.Selected.Description.ToString());
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }
        #endregion

        #region Preset Events

        public bool COMBOBOX_COMBOBOX_DESPRESCBO_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_COMBOBOX_DESPRESCBO_COMBOSELECT_EVENT_AFTER");

            // Only the special NEW_PRESET_CODE entry opens the preset form. Any other choice just
            // stays selected in the combo.
            if (cDesPresCbo.Selected.Value.Trim() == NEW_PRESET_CODE)
            {
                OpenPresetForm();
            }

            return true;
        }
        #endregion

        #region Template Events
        /// <summary>
        /// A non-empty selection copies the template code into eWelTemplTxt and reloads its
        /// properties. An empty selection clears the property datatable instead. An exception is
        /// swallowed and returns false, which becomes BubbleEvent. In every case the finally block
        /// unfreezes the form.
        /// </summary>
        public bool COMBOBOX_CBTEMPL_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CBTEMPL_COMBOSELECT_EVENT_AFTER");
            try
            {
                SboForm.Freeze(true);
                if (ccbTempl.Selected != null && !string.IsNullOrEmpty(this.ccbTempl.Selected.Value))
                {
                    eWelTemplTxt.Value = this.ccbTempl.Selected.Value.ToString().Trim();
                    LoadTemplateProperties();
                }
                else
                {
                    DataUtils.ClearDatatable(this.dDT_TMPPROP);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the labels grid from the local cache that PopulateControls fills through
        /// LoadLabelsToLocalCache. It does not query the database again. A failure is reported and
        /// returns false.
        /// </summary>
        public bool COMBOBOX_CBTMPTYPE_COMBOSELECT_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("COMBOBOX_CBTEMPL_COMBOSELECT_EVENT_AFTER");

            SboForm.Freeze(true);
            try
            {
                PopulateLabelsGridFromCache();
            }
            catch (Exception ex)
            {
                this.HandleException("Error loading labels.", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Public entry point to LoadComboPreset. It can pass a value to select once the list is
        /// rebuilt; the default, an empty string, is the same as the call in PopulateControls.
        /// </summary>
        public void ReloadPresetList(string selectedValue = "")
        {
            LoadComboPreset(selectedValue);
        }
        #endregion
        #region HANDLE SEARCH BEFORE FILTER
        public bool BUTTON_2_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_BEFORE");
            return true;
        }
        #endregion
        #region HANDLE SEARCH AFTER FILTER
        public bool BUTTON_2_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_2_PRESSED_EVENT_AFTER");
            return true;
        }
        #endregion

        #region SAVE BEFORE FILTER
        /// <summary>
        /// Prepares the form before a save. Returning false cancels the save, which happens when
        /// the name is empty in add or update mode or when any step throws. The locale selection is
        /// read on entry and selected again near the end, after the steps in between have run. Find
        /// mode skips the name check and the field conversion below.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_BEFORE");
            try
            {
                SboForm.Freeze(true);

                string localeId = string.Empty;

                if (ccbLoc.Selected != null)
                {
                    localeId = ccbLoc.Selected.Value;
                }

                // An empty name blocks the save only in add or update mode; in find mode an empty
                // name is allowed. The user gets a status bar error and focus moves to the name
                // field.
                if (this.eNameTxt.Value.ToString().Trim() == ""
                    && (this.SboForm.Mode == BoFormMode.fm_ADD_MODE || this.SboForm.Mode == BoFormMode.fm_UPDATE_MODE))
                {
                    this.SBO_Application.StatusBar.SetText("Must insert the a Name", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    this.itmNameTxt.Click();
                    return false;
                }
                // In add mode with no code entered, the next sequence key for this table becomes
                // the code. In add mode the code, typed or generated, is kept in _newStoreId so the
                // after-save handler can search for it.
                if (this.eCodeTxt.Value.Trim() == "" & this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    this.eCodeTxt.Value = Helpers.SequenceHelper.GetNextKey(UDO_Table).ToString();
                }
                if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    _newStoreId = this.eCodeTxt.Value;
                }

                if (storeTemplateProperties != null && storeTemplateProperties.Count > 0)
                {
                    // Template properties are written as JSON only when at least one is set. An
                    // empty or null dictionary leaves the stored JSON unchanged.
                    eWelTemplProps.Value = JsonConvert.SerializeObject(storeTemplateProperties);
                }

                // When IsFirstStore returns true, default labels are set during the save.
                if (IsFirstStore())
                {
                    SetDefaultLabels();
                }


                // The field conversion and template property step run only in add or update mode,
                // not when the button is acting as a find.
                if (SboForm.Mode == BoFormMode.fm_ADD_MODE || SboForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    UpdateFiltersToSaveFieldName();
                    SetPropertiesToTemplates();

                }

                if (ccbLoc.Selected != null)
                {
                    ccbLoc.Select(localeId, BoSearchKey.psk_ByValue);
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleException(nameof(BUTTON_1_PRESSED_EVENT_BEFORE), ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
        }
        #endregion
        #region SAVE AFTER FILTER
        /// <summary>
        /// After a successful save that was not a find, the parent list is reloaded. If the form is
        /// still in add mode, the new store is reopened for editing. Trace: adding code 15 stores
        /// "15" in _newStoreId. This handler sets find mode and code 15, clears _newStoreId, sets
        /// bIsFindAction and clicks itm1. The after-event of that find takes the else branch, which
        /// resets bIsFindAction to false without reloading the parent again.
        /// </summary>
        public bool BUTTON_1_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_1_PRESSED_EVENT_AFTER");
            try
            {
                if (pVal.ActionSuccess && !bIsFindAction)
                {
                    Father.ReloadParentData();
                    if (this.SboForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        SboForm.Title = "Edit " + SboForm.Title;
                        SboForm.Mode = BoFormMode.fm_FIND_MODE;
                        eCodeTxt.Value = _newStoreId;
                        _newStoreId = string.Empty;
                        bIsFindAction = true;
                        itm1.Click();
                    }
                }
                else bIsFindAction = false;
            }
            catch (Exception ex)
            {
                HandleException(nameof(BUTTON_1_PRESSED_EVENT_BEFORE), ex);
                return false;
            }
            return true;
        }
        #endregion

        public bool BUTTON_ADDPFBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDPFBTN_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool BUTTON_ADDPFBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDPFBTN_PRESSED_EVENT_AFTER");
            // Opens the collection filter form. The new filter row itself is not added here.
            ShowCollectionFilterForm();
            return true;
        }

        /// <summary>
        /// The result of DeleteFilter becomes the before-event result, so a false return cancels
        /// the button press.
        /// </summary>
        public bool BUTTON_DELPFBTN_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            return DeleteFilter();
        }

        /// <summary>
        /// The label buttons pass their helper's bool result straight back, and the dispatcher
        /// assigns it to BubbleEvent.
        /// </summary>
        public bool BUTTON_ADDLABEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_ADDLABEL_PRESSED_EVENT_AFTER");
            return LoadAddLabelForm();
        }
        public bool BUTTON_COPYLABEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_COPYLABEL_PRESSED_EVENT_AFTER");
            return CopyLabels();
        }
        public bool BUTTON_DELLABEL_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELLABEL_PRESSED_EVENT_AFTER");
            return DeleteLabel();
        }
        public bool BUTTON_DELPFBTN_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("BUTTON_DELPFBTN_PRESSED_EVENT_AFTER");
            return true;
        }

        /// <summary>
        /// Each checkbox before and after handler here only logs and returns true, so the press
        /// goes ahead and nothing else changes.
        /// </summary>
        public bool CHECKBOX_WEBNAMECHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_WEBNAMECHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_WEBNAMECHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_WEBNAMECHK_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_ITEMCODCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ITEMCODCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_ITEMCODCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ITEMCODCHK_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_ORDSUBOPT_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ORDSUBOPT_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_ORDSUBOPT_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_ORDSUBOPT_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_LINESUBCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_LINESUBCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_LINESUBCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_LINESUBCHK_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_INCARTCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_INCARTCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_INCARTCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_INCARTCHK_PRESSED_EVENT_AFTER");
            return true;
        }

        public bool CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPINVCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_DISPINVCHK_PRESSED_EVENT_AFTER");
            return true;
        }



        public bool CHECKBOX_HIDEITMCHK_PRESSED_EVENT_BEFORE(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_HIDEITMCHK_PRESSED_EVENT_BEFORE");
            return true;
        }

        public bool CHECKBOX_HIDEITMCHK_PRESSED_EVENT_AFTER(ItemEvent pVal)
        {
            log.Debug("CHECKBOX_HIDEITMCHK_PRESSED_EVENT_AFTER");
            return true;
        }



        /// <summary>
        /// Opens the template property edit form, as HANDLE_EXPLICIT_ITEM_EVENT_BEFORE does, but
        /// sets no BubbleEvent.
        /// </summary>
        public void GRTMPPROP_LINK_PRESSED_BEFORE(ItemEvent pVal)
        {
            log.Debug("GRTMPPROP_LINK_PRESSED_BEFORE");
            LoadEditForm(pVal);

        }

        /// <summary>
        /// Opens the label edit form for the row that was pressed, passing the event's Row value.
        /// </summary>
        public void GRLABELS_LINK_PRESSED_BEFORE(ItemEvent pVal)
        {
            log.Debug("MATRIX_PRODFMTX_LINK_PRESSED_EVENT_AFTER");
            LoadEditLabelForm(pVal.Row);
        }



    }
}
