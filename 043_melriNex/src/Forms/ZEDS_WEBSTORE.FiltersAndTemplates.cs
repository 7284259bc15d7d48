/*
 * Manages the webstore form's product filter rows, its template rows with per-template JSON
 * settings, a template property grid with a popup editor, and the label and locale combo boxes.
 * Template settings make a round trip: LoadMatrixHdrTemplate reads the saved JSON through
 * GetStoredTemplates, merges it with metadata from TemplateMetaService into the shared
 * templateProperties map, and SetPropertiesToTemplates serializes that map back into the
 * properties column. The property grid works the same way: LoadTemplateProperties fills
 * dDT_TMPPROP through LoadPropertiesGrid, and LoadEditForm opens an editor whose callback,
 * SetStoreTempPropertyValue, writes the grid and storeTemplateProperties. The editor and its
 * callback share the row index selectedTemplatePropGridRow and the metadata propertyMetaTemplate.
 * Most methods that change the filter or template data switch the form out of OK mode so the
 * change can be saved.
 */
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using SAPbobsCOM;
using melreTro;
using Newtonsoft.Json;
using welnoTra.BLL.Objects.RestClients;
using System.Collections.Generic;
using log4net;
using melriNex.Utils;
using System.Linq;
using melriNex.Helpers;
using melriNex.Objects;

namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {
        #region Public functions
        /// <summary>
        /// Writes one filter row into the filter data source. When iDBId is -1 a row is appended,
        /// otherwise the row at that index is overwritten. Returns false only when an exception was
        /// handled. Example: with Size 3 and an empty last row, that row is dropped (Size 2), the
        /// insert goes at 2 and iRow is 2.
        /// </summary>
        public Boolean AddUpdateCollectionSmartFilter(string FriendlyName, string Condition, string Value, int iDBId = -1)
        {
            log.Debug("AddUpdateCollectionSmartFilter");
            DBDataSource DBDSShoppingCart = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTOREPFLTR");
            int iRow;

            try
            {
                //Remove last row of matrix is empty
                if (DBDSShoppingCart.Size > 0 && DBDSShoppingCart.GetValue((mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind as IDataBind).Alias, DBDSShoppingCart.Size - 1).ToString().Trim() == "")
                {
                    // Size - 1 is the last zero-based record, and the matrix is reloaded so it
                    // matches the data source before the new row is inserted.
                    DBDSShoppingCart.RemoveRecord(DBDSShoppingCart.Size - 1);
                    mProdFMtx.LoadFromDataSource();
                }

                // The default of -1 is the append case, and any other value is treated as an
                // existing record index.
                if (iDBId == -1)
                {
                    // Inserting at Size appends at the end, so Size - 1 right after is the new
                    // row's index.
                    DBDSShoppingCart.InsertRecord(DBDSShoppingCart.Size);
                    iRow = DBDSShoppingCart.Size - 1;
                    // The LineId comes from UDOHelper.GetNextLineId, applied over the alias bound
                    // to the matrix's LineId column, so it is worked out from the rows already in
                    // the data source.
                    DBDSShoppingCart.SetValue("LineId", iRow, UDOHelper.GetNextLineId(DBDSShoppingCart, (mProdFMtx.Columns.Item("LineId").DataBind as IDataBind).Alias));
                }
                else
                {
                    // iDBId is used directly as a zero-based data source offset, so callers must
                    // pass a value below Size.
                    iRow = iDBId;
                }

                // Columns are written through each matrix column's DataBind alias, so the values
                // go to the bound database fields, not to matrix cells.
                DBDSShoppingCart.SetValue((mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind as IDataBind).Alias, iRow, FriendlyName);
                DBDSShoppingCart.SetValue((mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_CONDITION).DataBind as IDataBind).Alias, iRow, Condition);
                DBDSShoppingCart.SetValue((mProdFMtx.Columns.Item("Value").DataBind as IDataBind).Alias, iRow, Value);
                mProdFMtx.LoadFromDataSource();

                //Set form to update mode
                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    // Only OK mode is switched, so a form in add mode stays in add mode.
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The error is reported through HandleException and signalled by returning false,
                // not rethrown.
                HandleException("Error adding/updating filters", ex);
                return false;
            }
        }
        /// <summary>
        /// Opens the collection details form for the value selected in cSrchColCbo and does nothing
        /// when there is no selection or the value is empty. The child gets a reference back to
        /// this form and is loaded as an existing collection, with IsNew false, keyed by the combo
        /// value.
        /// </summary>
        private void OpenCollectionScreen()
        {
            if (cSrchColCbo.Selected != null && !string.IsNullOrEmpty(cSrchColCbo.Selected.Value))
            {
                ZEDS_CollectionDetails newCollectionForm = new ZEDS_CollectionDetails();
                newCollectionForm.InitializeObject(m_ParentAddon, "");
                newCollectionForm.parentWebForm = this;
                newCollectionForm.IsNew = false;
                newCollectionForm.LoadCollectionData(cSrchColCbo.Selected.Value);
                newCollectionForm.SetLanguage();
            }
        }
        /// <summary>
        /// Rebuilds the template rows from TemplateMetaService and merges in the settings saved on
        /// the current rows. Stored JSON must be read before the delete loop, because the data
        /// source rows are its only source. Only templates whose comma-separated TemplateContext
        /// shares an entry with TEMPLATECONTEXT_PRODUCTDETAILS get a row. Example: a context of
        /// "A,B" is kept when the constant's list contains "B".
        /// </summary>
        private void LoadMatrixHdrTemplate()
        {
            log.Debug("LoadMatrixHdrTemplate");
            Dictionary<string, Dictionary<string, object>> StoredTemplates = new Dictionary<string, Dictionary<string, object>>();

            try
            {

                DBDataSource DBDSTemplate = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORETEMPLT");

                TemplateMetaService templateMetaSrv = TemplateMetaServiceUtils.InitService(SBO_Company);
                // Kept in the templateList field, not a local, so the fetched metadata stays on
                // the form.
                templateList = templateMetaSrv.GetAllTemplateMeta();

                //Remove last row of matrix is empty
                if (DBDSTemplate.Size > 0 && ( DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item("Name").DataBind as IDataBind).Alias, DBDSTemplate.Size - 1).ToString().Trim() == ""))
                {
                    // A trailing row with an empty Name is removed before the stored settings are
                    // read.
                    DBDSTemplate.RemoveRecord(DBDSTemplate.Size - 1);
                }

                // This must run before the loop below, which removes every row that holds the
                // saved JSON.
                GetStoredTemplates(ref StoredTemplates);

                // Records are deleted from the last to the first so the lower indices stay valid
                // as rows go.
                for (int iDelete = DBDSTemplate.Size - 1; iDelete >= 0; iDelete--)
                {
                    DBDSTemplate.RemoveRecord(iDelete);
                }

                templateList.ForEach(x => {
                    // Templates with a null context are skipped. The split parts are compared as
                    // exact strings, without trimming.
                    if (x.TemplateContext != null && x.TemplateContext.Split(',').ToList().Any(y => TEMPLATECONTEXT_PRODUCTDETAILS.Split(',').ToList().Contains(y)))
                    {
                        DBDSTemplate.InsertRecord(DBDSTemplate.Size);
                        // After the insert, Size is the new row's one-based position, so LineIds
                        // run "1", "2", … in insertion order.
                        DBDSTemplate.SetValue("LineId", DBDSTemplate.Size - 1, DBDSTemplate.Size.ToString());
                        DBDSTemplate.SetValue((mPrdHrdMtx.Columns.Item("Name").DataBind as IDataBind).Alias, DBDSTemplate.Size - 1, x.FileName);
                        // The properties column is left blank here either way;
                        // SetPropertiesToTemplates later fills it with JSON from
                        // templateProperties.
                        if (x.TemplateFieldMeta != null)
                        {
                            DBDSTemplate.SetValue((mPrdHrdMtx.Columns.Item(MATRIXCOLUMN_PRDHRDMTX_PROPERTIES).DataBind as IDataBind).Alias, DBDSTemplate.Size - 1, "");
                        }
                        else
                        {
                            DBDSTemplate.SetValue((mPrdHrdMtx.Columns.Item(MATRIXCOLUMN_PRDHRDMTX_PROPERTIES).DataBind as IDataBind).Alias, DBDSTemplate.Size - 1, "");
                        }
                        if (x.TemplateFieldMeta != null)
                        {
                            // A fresh dictionary for each template gives each templateProperties
                            // entry its own map. The field itself is also reassigned in
                            // SetPropertiesToTemplates.
                            templatePropertiesChild = new Dictionary<string, object>();
                            templatePropertiesChild.Clear();

                            for (int iMeta = 0; iMeta < x.TemplateFieldMeta.Count(); iMeta++)
                            {
                                // A saved value is reused only when the stored JSON has both the
                                // template name and the field name; otherwise the field starts as
                                // "". Example: saved {"title":"X"} with meta fields title and
                                // count gives {title:"X", count:""}.
                                if (StoredTemplates.ContainsKey(x.FileName) && StoredTemplates[x.FileName.ToString().Trim()].ContainsKey(x.TemplateFieldMeta[iMeta].FieldName))
                                {
                                    templatePropertiesChild.Add(x.TemplateFieldMeta[iMeta].FieldName, StoredTemplates[x.FileName.ToString().Trim()][x.TemplateFieldMeta[iMeta].FieldName]);
                                }
                                else
                                {
                                    templatePropertiesChild.Add(x.TemplateFieldMeta[iMeta].FieldName, "");
                                }
                            }
                            // Dictionary.Add throws when FileName is already a key, which ends the
                            // ForEach in the catch below before the matrix is reloaded.
                            templateProperties.Add(x.FileName, templatePropertiesChild);
                        }
                    }
                    
                });

                mPrdHrdMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("Error loading template header matrix", ex);
            }
        }
        /// <summary>
        /// Fills StoredTemplates with template name → the deserialized JSON of that row's
        /// properties column, skipping rows whose properties are blank. A duplicate name or invalid
        /// JSON throws, and the exception is handled here, leaving the map with the entries added
        /// up to that point.
        /// </summary>
        private void GetStoredTemplates(ref Dictionary<string, Dictionary<string, object>> StoredTemplates)
        {
            DBDataSource DBDSTemplate = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORETEMPLT");
            try
            {
                for (int iTmpl = 0; iTmpl < DBDSTemplate.Size; iTmpl++)
                {
                    if (DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item(MATRIXCOLUMN_PRDHRDMTX_PROPERTIES).DataBind as IDataBind).Alias, iTmpl).Trim() != "")
                    {
                        var metaData = new Dictionary<string, object>();
                        // With Json.NET, the values come back as primitives such as string, long
                        // or double, and nested objects or arrays come back as JObject or JArray.
                        metaData = JsonConvert.DeserializeObject<Dictionary<string, object>>(DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item(MATRIXCOLUMN_PRDHRDMTX_PROPERTIES).DataBind as IDataBind).Alias, iTmpl).Trim());

                        StoredTemplates.Add(DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item("Name").DataBind as IDataBind).Alias, iTmpl).Trim(), metaData);
                    }
                }

            }
            catch (Exception ex)
            {
                HandleException("GetStoredTemplates", ex);
            }
        }
        /// <summary>
        /// Does the reverse of the load. Each row whose trimmed Name is a key in templateProperties
        /// gets that map serialized into its properties column, for example
        /// {"title":"X","count":""}. Rows with no matching key keep their current text, and nothing
        /// happens when templateProperties is null or empty.
        /// </summary>
        private void SetPropertiesToTemplates()

        {
            log.Debug("Setting properties");

            DBDataSource DBDSTemplate = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORETEMPLT");

            string jsonMetadata = string.Empty;
            string propertiesJsonFromDecimal = string.Empty;
            
            try
            {
                if (templateProperties != null && templateProperties.Count() > 0)
                {
                    for (int iRows = 0; iRows < DBDSTemplate.Size; iRows++)
                    {
                        propertiesJsonFromDecimal = string.Empty;

                        if (templateProperties.ContainsKey(DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item("Name").DataBind as IDataBind).Alias, iRows).Trim()))
                        {
                            // This reassigns the shared templatePropertiesChild field to the map
                            // for this row.
                            templatePropertiesChild = templateProperties[(DBDSTemplate.GetValue((mPrdHrdMtx.Columns.Item("Name").DataBind as IDataBind).Alias, iRows).Trim())];

                            propertiesJsonFromDecimal = JsonConvert.SerializeObject(templatePropertiesChild);

                            DBDSTemplate.SetValue((mPrdHrdMtx.Columns.Item(MATRIXCOLUMN_PRDHRDMTX_PROPERTIES).DataBind as IDataBind).Alias, iRows, propertiesJsonFromDecimal);

                        }
                    }

                    mPrdHrdMtx.LoadFromDataSource();
                }
               
            }
            catch (Exception ex)
            {
                HandleException("SetPropertiesToTemplates", ex);
            }
        }
        /// <summary>
        /// Overwrites every existing label row with DEFAULT_LOCALE and the DefaultWebStoreLabels
        /// resource text. No rows are added, so an empty data source stays empty. The resource is
        /// read before the try, so a failure there is not handled by this method's catch.
        /// </summary>
        private void SetDefaultLabels()

        {
            log.Debug("Setting default labels");

            DBDataSource DBDSLabels = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORELABELS");

            string defaultLabels = ResourceHelper.GetResourceValue("DefaultWebStoreLabels");

            try
            {
                for (int iRows = 0; iRows < DBDSLabels.Size; iRows++)
                {
                    DBDSLabels.SetValue("U_LOCALECODE", iRows, DEFAULT_LOCALE);
                    DBDSLabels.SetValue(FIELD_DEFAULT_LABELS, iRows, defaultLabels);
                }

            }
            catch (Exception ex)
            {
                HandleException("SetPropertiesToTemplates", ex);
            }
        }
        /// <summary>
        /// Replaces the friendly name in each filter's field column with the matching
        /// IndexedField.FieldName from sortFields. The first match by FriendlyName wins. Rows whose
        /// text matches no friendly name, such as ones already converted, are left unchanged.
        /// </summary>
        private void UpdateFiltersToSaveFieldName()
        {
            log.Debug("UpdateFilters");

            DBDataSource DBDSPFilter = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTOREPFLTR");

            try
            {
                for (int iFilterRow = 0; iFilterRow < DBDSPFilter.Size; iFilterRow++)
                {
                    string friendlyName = DBDSPFilter.GetValue((mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind as IDataBind).Alias, iFilterRow).Trim();
                    //Search for every fieldname related to the friendly fieldname
                    IndexedField modifiedIndexField = sortFields.IndexedFields.Where(x => x.FriendlyName == friendlyName).FirstOrDefault();
                    if (modifiedIndexField != null)
                    {
                        DBDSPFilter.SetValue((mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind as IDataBind).Alias, iFilterRow, modifiedIndexField.FieldName);
                    }
                }
                mProdFMtx.LoadFromDataSource();
            }
            catch (Exception ex)
            {
                HandleException("UpdateFilters", ex);
            }
        }

        private void OnFormClose()
        {
            log.Debug("OnFormClose");
        }

        /// <summary>
        /// Removes the filter selected in the matrix after the user confirms. It returns true
        /// whether or not a row was selected or confirmed, and false only after a handled
        /// exception. The form is frozen for the whole operation and unfrozen in finally even on
        /// error.
        /// </summary>
        private bool DeleteFilter()
        {
            try
            {
                SboForm.Freeze(true);

                // GetNextSelectedRow returns -1 when no matrix row is selected, which leads to the
                // status bar prompt below.
                int row = mProdFMtx.GetNextSelectedRow();

                if (row != -1)
                {
                    // MessageBox returns the one-based index of the button pressed, so 1 means
                    // "Yes".
                    int iMessage = SBO_Application.MessageBox("Are you sure you want remove the selected filter?", 2, "Yes", "No", string.Empty);

                    if (iMessage == 1)
                    {
                        //Get the LineId 
                        EditText oEdt = (mProdFMtx.Columns.Item("LineId").Cells.Item(row).Specific as EditText);

                        // Records are matched by LineId rather than by the matrix row number,
                        // because matrix rows are one-based and not tied to data source offsets.
                        DBDataSource DBDSPFilter = SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTOREPFLTR");

                        for (int iFilterRow = 0; iFilterRow < DBDSPFilter.Size; iFilterRow++)
                        {
                            string sLineId = DBDSPFilter.GetValue("LineId", iFilterRow).Trim();

                            //Find the record with the correct LineId to remove it in the database
                            if (sLineId == oEdt.Value.ToString())
                            {
                                DBDSPFilter.RemoveRecord(iFilterRow);
                            }
                        }

                        mProdFMtx.LoadFromDataSource();
                    }
                }
                else
                {
                    SBO_Application.SetStatusBarMessage("Please select a filter to delete.", BoMessageTime.bmt_Short, true);
                }

                //Set form to update mode
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;

                // This is reached after the form is put in update mode, even when the user chose
                // "No" or nothing was selected.
                return true;
            }
            catch (Exception ex)
            {
                HandleException("Error deleting filter", ex);
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return false;
        }
        /// <summary>
        /// Loads the metadata of the template named in eWelTemplTxt into propertyMetaTemplate,
        /// which LoadEditForm and SetStoreTempPropertyValue search later, and rebuilds the grid
        /// from it. An empty name returns at once. When no metadata is found the grid keeps its old
        /// rows.
        /// </summary>
        private void LoadTemplateProperties()
        {

            if (string.IsNullOrEmpty(eWelTemplTxt.Value.Trim()))
                return;

            TemplateMetaService templateMetaSrv = TemplateMetaServiceUtils.InitService(SBO_Company);
            propertyMetaTemplate = templateMetaSrv.GetTemplateMeta(eWelTemplTxt.Value.Trim());

            if (propertyMetaTemplate != null)
            {

                //remove the records from the datatable
                while (dDT_TMPPROP.Rows.Count > 0)
                {
                    // Removing index 0 until the count reaches zero empties the table, so the next
                    // row indices start at 0.
                    dDT_TMPPROP.Rows.Remove(0);
                }
                LoadPropertiesGrid(propertyMetaTemplate);
            }


        }
        /// <summary>
        /// Takes the saved values from the JSON in eWelTemplProps into storeTemplateProperties;
        /// when that text is empty, the dictionary from before is kept. Adds one grid row per
        /// field, with DataType and display name. Value is the stored entry for the FieldName, or
        /// "" when there is none. When storeTemplateProperties is null, Value is not set at all.
        /// </summary>
        private void LoadPropertiesGrid(TemplateMeta template)
        {
            if (!string.IsNullOrEmpty(eWelTemplProps.Value.Trim()))
            {
                storeTemplateProperties = JsonConvert.DeserializeObject<Dictionary<string, object>>(eWelTemplProps.Value.Trim());
            }

            if (template != null && template.TemplateFieldMeta != null)
            {
                // Adds all rows in one call. Because the grid was emptied first, grid row index
                // equals the TemplateFieldMeta index.
                dDT_TMPPROP.Rows.Add(template.TemplateFieldMeta.Count());

                for (int index = 0; index < template.TemplateFieldMeta.Count(); index++)
                {

                    dDT_TMPPROP.SetValue("DataType", index, template.TemplateFieldMeta[index].DataType);
                    dDT_TMPPROP.SetValue("Property", index, template.TemplateFieldMeta[index].DisplayName);

                    if (storeTemplateProperties != null)
                    {
                        if (storeTemplateProperties.ContainsKey(template.TemplateFieldMeta[index].FieldName))
                        {
                            object value = storeTemplateProperties[template.TemplateFieldMeta[index].FieldName];

                            if (value != null)
                            {
                                dDT_TMPPROP.SetValue("Value", index, value.ToString());
                            }
                            else
                            {
                                dDT_TMPPROP.SetValue("Value", index, "");
                            }
                        }
                        else
                        {
                            dDT_TMPPROP.SetValue("Value", index, "");

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Opens the value editor for grid row pVal.Row. The field's metadata is found by display
        /// name, and the first match wins. When that field has ValidValues the editor is a combo;
        /// otherwise it is chosen from DataType. SetStoreTempPropertyValue is passed as the
        /// callback that applies the edited value.
        /// </summary>
        private void LoadEditForm(ItemEvent pVal)
        {
            ZEDS_EditValue editForm = new ZEDS_EditValue();

            // The DataType column holds the integer value of TemplateDataTypes, as written by
            // LoadPropertiesGrid.
            TemplateDataTypes dataType = (TemplateDataTypes)System.Convert.ToInt32(dDT_TMPPROP.GetValue("DataType", pVal.Row));
            string value = dDT_TMPPROP.GetValue("Value", pVal.Row).ToString();
            EditFormValueType fieldDataType = EditFormValueType.Date;
            List<string> validValues = new List<string>();

            //keep the row selected for use by the modal window;
            selectedTemplatePropGridRow = pVal.Row;

            // If no metadata row matches the display name, this stays false and the editor type
            // comes from DataType alone.
            Boolean IsValidValueField = false;
            for (int i = 0; i < propertyMetaTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (propertyMetaTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue("Property", pVal.Row).ToString())
                {
                    if (propertyMetaTemplate.TemplateFieldMeta[i].ValidValues.Count() > 0)
                    {
                        fieldDataType = EditFormValueType.Combo;

                        foreach (string item in propertyMetaTemplate.TemplateFieldMeta[i].ValidValues)
                        {
                            validValues.Add(item);
                        }

                        IsValidValueField = true;
                    }

                    break;
                }
            }

            if (!IsValidValueField)
            {
                // Data types not listed here keep the initial Date editor type.
                switch (dataType)
                {
                    case TemplateDataTypes.Date:
                        fieldDataType = EditFormValueType.Date;
                        break;
                    case TemplateDataTypes.Int:
                        fieldDataType = EditFormValueType.LongNumber;
                        break;
                    case TemplateDataTypes.NVarChar:
                        fieldDataType = EditFormValueType.LongText;
                        break;
                }
            }

            // The current grid value becomes the editor's starting value, and validValues stays
            // empty unless the combo case filled it.
            editForm.InitializeObject(m_ParentAddon, "",fieldDataType, this, SetStoreTempPropertyValue, dDT_TMPPROP.GetValue("Value", pVal.Row), validValues, null);
            editForm.FormTitle = ("Edit " + dDT_TMPPROP.GetValue("Property", pVal.Row).ToString() + " value");

        }
        /// <summary>
        /// Callback from the value editor. It relies on selectedTemplatePropGridRow and
        /// propertyMetaTemplate set by LoadEditForm. The form goes to update mode only when Equals
        /// finds the grid's stored object different from newValue. The grid gets the text form,
        /// while storeTemplateProperties keeps newValue as an object under the field's FieldName.
        /// </summary>
        private void SetStoreTempPropertyValue(object newValue)
        {

            if(!dDT_TMPPROP.GetValue("Value", selectedTemplatePropGridRow).Equals(newValue))
            {
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            
            dDT_TMPPROP.SetValue("Value", selectedTemplatePropGridRow, newValue.ToString());

            TemplateFieldMeta templateFieldmeta = null;

            for (int i = 0; i < propertyMetaTemplate.TemplateFieldMeta.Count(); i++)
            {
                if (propertyMetaTemplate.TemplateFieldMeta[i].DisplayName == dDT_TMPPROP.GetValue("Property", selectedTemplatePropGridRow).ToString())
                {
                    templateFieldmeta = propertyMetaTemplate.TemplateFieldMeta[i];
                    break;
                }
            }
            // This throw comes after the grid cell has already been updated, so the grid and
            // storeTemplateProperties can differ when no display name matches.
            if (templateFieldmeta == null)
                throw new Exception("Invalid template property " + dDT_TMPPROP.GetValue("Property", selectedTemplatePropGridRow).ToString());

            // The dictionary is created here when no saved JSON was loaded into
            // storeTemplateProperties beforehand.
            if (storeTemplateProperties == null)
            {
                storeTemplateProperties = new Dictionary<string, object>();
                storeTemplateProperties.Add(templateFieldmeta.FieldName, newValue);
            }
            else
            {
                storeTemplateProperties[templateFieldmeta.FieldName] = newValue;
            }
        }

        /// <summary>
        /// Clears the locale text when it holds a value not among the combo's current choices. That
        /// check runs before the choices are reloaded from the SQL_LoadPortalLanguageChoices query
        /// and the default is set to SelectedLanguage.
        /// </summary>
        private void LoadLocaleComboChoices()
        {
            if (!string.IsNullOrEmpty(eLocaleCode.Value) && !ControlHelper.ValidValuesHasValue(ccbLoc, eLocaleCode.Value))
            {
                eLocaleCode.Value = "_";
                eLocaleCode.Value = string.Empty;
            }

            ControlHelper.LoadComboBoxFromQueryName(SBO_Company, ccbLoc, "SQL_LoadPortalLanguageChoices", true);
            ControlHelper.SetComboBoxDefault(SBO_Company, ccbLoc, SelectedLanguage);
        }

        /// <summary>
        /// Refills the template type combo from TemplateUtils, without the stylesheet and theme
        /// entries, and leaves no default selected.
        /// </summary>
        private void LoadLabelTemplatesCombo()
        {
            ControlHelper.ClearValidValues(ccbTmpType);
            List<KeyValuePair<string, string>> templateValuePairs = TemplateUtils.GetAllTemplateValues(SBO_Company);
            //remove css and theme entries, as they are not to be displayed
            templateValuePairs.Remove(templateValuePairs.Where(x => x.Key == "styles.css.liquid").SingleOrDefault());
            // When a key is absent, SingleOrDefault yields a default pair, and removing it changes
            // nothing. Two entries with the same key would make SingleOrDefault throw.
            templateValuePairs.Remove(templateValuePairs.Where(x => x.Key == "theme.liquid").SingleOrDefault());

            ControlHelper.LoadComboBoxFromList(SBO_Company, ccbTmpType, templateValuePairs, true);
            ControlHelper.SetComboBoxDefault(SBO_Company, ccbTmpType, string.Empty);
        }

        /// <summary>
        /// Opens the add-label form for the selected template type and returns true once it is
        /// shown. Returns false after a warning when no type is selected, or when opening fails.
        /// The child gets this form as WebstoreFather and an empty StoreFrontLabelDetails, and is
        /// put in add mode before SetFormType runs.
        /// </summary>
        private bool LoadAddLabelForm()
        {
            if (ccbTmpType.Selected == null || string.IsNullOrEmpty(ccbTmpType.Selected.Value))
            {
                SBO_Application.MessageBox("Please select a template type", 1, "Ok", "", "");
                return false;
            }

            try
            {
                SboForm.Freeze(true);

                BRASANIX_AddEditLabels labelsForm = new BRASANIX_AddEditLabels();
                labelsForm.WebstoreFather = this;
                labelsForm.LabelDetails = new StoreFrontLabelDetails();
                labelsForm.InitializeObject(m_ParentAddon, string.Empty);
                labelsForm.SboForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                labelsForm.SetFormType();
            }
            catch (Exception ex)
            {
                HandleException("Error loading add label form", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }
        #endregion
    }

}
