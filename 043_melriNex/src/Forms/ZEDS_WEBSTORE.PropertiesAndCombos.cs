/*
 * Runs part of a SAP Business One web store setup form: it reacts to matrix clicks and link
 * presses, edits template property values, fills combo boxes from company database queries, sets
 * up option buttons and opens related forms. Clicking a template row in the header matrix makes
 * that template current and loads its field metadata into the property data table. A link press on
 * a property row opens a value editor whose callback writes the chosen value back to that row and
 * into a nested dictionary keyed by template file name and then field name, so values entered for
 * one template are shown again when it is reselected. The fields currentTemplate,
 * selectedTemplatePropGridRow, templateProperties and templatePropertiesChild carry this state
 * between calls. Most methods catch exceptions and report them through HandleException instead of
 * letting them escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;

using welnoTra.BLL;
using welnoTra.BLL.Objects;
using welnoTra.BLL.Objects.RestClients;

using SAPbouiCOM;
using SAPbobsCOM;
using melreTro;
using Newtonsoft.Json.Linq;

using log4net;
using melriNex.Helpers;

namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {
        #region [Events for Forms Controls]
        public bool MATRIX_GRLABELS_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            // Only acts when a row is selected; with no selection the delete button keeps whatever
            // visibility it had.
            if (this.ggrLabels.Rows.SelectedRows.Count > 0)
            {
                string type = this.dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_TYPE, this.ggrLabels.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder)).ToString();
                // Rows whose type is exactly "System" hide the label delete button, and any other
                // type shows it.
                this.itmbtDelLlb.Visible = type == "System" ? false : true;
            }

            return true;
        }


        public bool MATRIX_PRODFMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {

            log.Debug("MATRIX_PRODFMTX_LINK_PRESSED_EVENT_AFTER");

            int iRowMtx2 = 0;
            int iRow;
            SAPbouiCOM.EditText eShow;
            SAPbouiCOM.DBDataSource DBDS;
            IndexedField field;
            string sCondition;
            string sFieldDescription = string.Empty;
            string sValue;


            try
            {
                // The form stays frozen while cells and data sources are read, and the finally
                // block unfreezes it on both the success and the failure path.
                this.SboForm.Freeze(true);

                iRowMtx2 = pVal.Row;

                // Only the field column opens the filter editor; a link press on any other column
                // falls through and returns true.
                switch (pVal.ColUID)
                {
                    case MATRIXCOLUMN_PRODFMTX_FIELD:
                        eShow = ((EditText)this.mProdFMtx.Columns.Item("LineId").Cells.Item(pVal.Row).Specific);
                        // An empty LineId means the row has no stored filter line, so nothing is
                        // opened.
                        if (eShow.Value.ToString().Trim() != "")
                        {
                            DBDS = this.SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTOREPFLTR");
                            // LineId counts from 1 and the data source offset from 0, so LineId 4
                            // reads offset 3.
                            iRow = System.Convert.ToInt32(eShow.Value.ToString().Trim()) - 1;
                            //validateIfFieldExists
                            string fieldName = DBDS.GetValue(this.mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_FIELD).DataBind.Alias, iRow).Trim();
                            // The stored field name is matched against the friendly names of the
                            // sort fields; on no match the description passed on stays empty.
                            field = this.sortFields.IndexedFields.Where(x => x.FriendlyName == fieldName).FirstOrDefault();

                            sFieldDescription = string.Empty;
                            if (field != null)
                            {
                                sFieldDescription = field.FriendlyName;
                            }

                            sCondition = DBDS.GetValue(this.mProdFMtx.Columns.Item(MATRIXCOLUMN_PRODFMTX_CONDITION).DataBind.Alias, iRow);
                            sValue = DBDS.GetValue(this.mProdFMtx.Columns.Item("Value").DataBind.Alias, iRow);

                            ZEDS_AddCollectionFilter addFilter = new ZEDS_AddCollectionFilter();
                            // The filter form is opened in edit mode with the current field,
                            // condition, value and the data source offset of the row.
                            addFilter.InitializeObjectForEdit(this, m_ParentAddon, "", sortFields, sFieldDescription, sCondition, sValue, iRow);
                        }
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open the link button.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        public bool MATRIX_PRDLNMTX_LINK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {

            log.Debug("MATRIX_PRDLNMTX_LINK_PRESSED_EVENT_AFTER");
            try
            {
                // Only the display name column opens the value editor, and that path returns
                // false; every other column returns true.
                switch (pVal.ColUID)
                {
                    case DATACOLUMN_DTTMPPROP_DISPNAME:
                        LoadEditValuePropertyForm(pVal);
                        return false;
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to open the form related to the link button.", ex);
                return false;
            }
        }
        #endregion

        #region [Methods]


        private bool IsFirstStore()
        {
            string query = melriNex.Helpers.QueryHelper.GetGenericResourceQuery("ZEDS_WEBSTORE_HasWebStores");
            // True when the resource query finds no records, meaning no web store exists yet.
            return !melriNex.Helpers.QueryHelper.HasRecords(this.SBO_Company, query);
        }

        private void LoadEditValuePropertyForm(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("LoadEditValuePropertyForm");
            try
            {
                ZEDS_EditValue valueEditor = new ZEDS_EditValue();

                // Matrix rows count from 1 and data table rows from 0, so matrix row 3 reads data
                // table row 2.
                welnoTra.BLL.Objects.RestClients.TemplateDataTypes dataType = (welnoTra.BLL.Objects.RestClients.TemplateDataTypes)Convert.ToInt32(this.dDTTmpProp.GetValue("DataType", pVal.Row - 1));
                string value = this.dDTTmpProp.GetValue("Value", pVal.Row - 1).ToString();

                EditFormValueType valueType = EditFormValueType.Date;
                List<string> validValues = new List<string>();
                // The clicked row is kept so SetTempPropertyValue, called back later by the
                // editor, writes into the same row.
                selectedTemplatePropGridRow = pVal.Row;

                bool validValueOption = false;
                // The first metadata entry whose display name equals the row's display name
                // decides the editor type; the loop stops at it whether or not it has valid
                // values.
                for (int j = 0; j < this.currentTemplate.TemplateFieldMeta.Count(); j++)
                {

                    if (this.currentTemplate.TemplateFieldMeta[j].DisplayName == this.dDTTmpProp.GetValue(DATACOLUMN_DTTMPPROP_DISPNAME, pVal.Row - 1).ToString())
                    {
                        if (this.currentTemplate.TemplateFieldMeta[j].ValidValues != null && this.currentTemplate.TemplateFieldMeta[j].ValidValues.Count() > 0)
                        {
                            // A field with one or more valid values is edited as a combo listing
                            // them, whatever its data type.
                            valueType = EditFormValueType.Combo;
                            foreach (string temp in this.currentTemplate.TemplateFieldMeta[j].ValidValues)
                            {
                                validValues.Add(temp);
                            }

                            validValueOption = true;
                        }

                        break;

                    }
                }

                if (!validValueOption)
                {
                    // Without valid values the data type picks the editor; a type not listed here
                    // keeps the initial Date type.
                    switch (dataType)
                    {
                        case welnoTra.BLL.Objects.RestClients.TemplateDataTypes.TypeDate:
                            valueType = EditFormValueType.Date;
                            break;
                        case welnoTra.BLL.Objects.RestClients.TemplateDataTypes.TypeNumber:
                            valueType = EditFormValueType.LongNumber;
                            break;
                        case welnoTra.BLL.Objects.RestClients.TemplateDataTypes.TypeText:
                            valueType = EditFormValueType.LongText;
                            break;
                    }
                }


                // SetTempPropertyValue is handed over as the callback that receives the edited
                // value, together with the row's current value and the valid values list.
                valueEditor.InitializeObject(m_ParentAddon,
                    "",
                    valueType,
                    this,
                    new Action<object>(SetTempPropertyValue),
                    this.dDTTmpProp.GetValue("Value", pVal.Row - 1), validValues, null);

                valueEditor.FormTitle = "Edit " + this.dDTTmpProp.GetValue("Property", pVal.Row - 1).ToString() + " value";
            }
            catch (Exception ex)
            {
                this.HandleException("Error loading form Edit Value.", ex);
            }
        }

        private void SetTempPropertyValue(object newValue)
        {
            log.Debug("SetTempPropertyValue");
            try
            {
                this.SboForm.Freeze(true);

                // The data table is updated first and the matrix reloaded from it, so the grid
                // shows the new value at once.
                this.dDTTmpProp.SetValue("Value", selectedTemplatePropGridRow - 1, newValue.ToString());
                this.mPrdLnMtx.LoadFromDataSource();

                TemplateFieldMeta fieldMeta = null;
                // The metadata entry is found by display name again, to get the field name used as
                // the dictionary key.
                for (int j = 0; j < this.currentTemplate.TemplateFieldMeta.Count(); j++)
                {

                    if (this.currentTemplate.TemplateFieldMeta[j].DisplayName == this.dDTTmpProp.GetValue(DATACOLUMN_DTTMPPROP_DISPNAME, selectedTemplatePropGridRow - 1).ToString())
                    {
                        fieldMeta = this.currentTemplate.TemplateFieldMeta[j];
                        break;
                    }
                }

                if (fieldMeta == null)
                {
                    // The exception is caught below and reported through HandleException, so it
                    // does not reach the editor form.
                    throw new Exception("Invalid template property " + (this.dDTTmpProp.GetValue(DATACOLUMN_DTTMPPROP_DISPNAME, selectedTemplatePropGridRow - 1)).ToString());
                }

                // On the first stored value both dictionaries are created, with the current
                // template's file name as outer key and the field name as inner key.
                if (templateProperties == null)
                {
                    templatePropertiesChild = new Dictionary<string, object>();
                    templateProperties = new Dictionary<string, Dictionary<string, object>>();
                    templatePropertiesChild.Add(fieldMeta.FieldName, newValue);
                    templateProperties.Add(currentTemplate.FileName, templatePropertiesChild);
                }
                else
                {
                    // Once the dictionaries exist, the value is replaced for a template and field
                    // already present, and added for a new template or field.
                    if ((templateProperties.ContainsKey(this.currentTemplate.FileName)))
                    {
                        templatePropertiesChild = templateProperties[currentTemplate.FileName];
                        if (templatePropertiesChild.ContainsKey(fieldMeta.FieldName))
                        {
                            templateProperties[currentTemplate.FileName][fieldMeta.FieldName] = newValue;
                        }
                        else
                        {
                            templatePropertiesChild.Add(fieldMeta.FieldName, newValue);
                        }
                    }
                    else
                    {
                        templatePropertiesChild = new Dictionary<string, object>();
                        templatePropertiesChild.Add(fieldMeta.FieldName, newValue);
                        templateProperties.Add(currentTemplate.FileName, templatePropertiesChild);
                    }
                }

                // Moving from OK mode to update mode marks the form as changed; other modes, such
                // as add mode, are left as they are.
                if (this.SboForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    this.SboForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Error setting the value for the selected property.", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }


        public bool MATRIX_PRDHRDMTX_CLIC_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("MATRIX_PRDHRDMTX_CLIC_EVENT_AFTER");
            try
            {
                //si la fila esta dentro del rango, marca la fila correspondiente
                if ((pVal.Row > 0) && (pVal.Row <= this.mPrdHrdMtx.VisualRowCount))
                {
                    // Selects the clicked row as the single selection, then loads that template's
                    // properties.
                    this.mPrdHrdMtx.SelectRow(pVal.Row, true, false);
                    GetTemplateProperties(pVal.Row);

                }

                return true;
            }
            catch (Exception ex)
            {
                this.HandleException("Unable select the row button.", ex);
                return false;
            }
            finally
            {
                this.SboForm.Freeze(false);
            }

        }

        private void GetTemplateProperties(int iRowMtx)
        {
            log.Debug("GetTemplateProperties");
            try
            {
                TemplateMeta template;

                SAPbouiCOM.DBDataSource DBDSTemplate = this.SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORETEMPLT");

                // Rows are removed one at a time from the front until the table is empty, so
                // LoadPropertiesMatrix starts from no rows and does not append to the previous
                // template's rows.
                while (this.dDTTmpProp.Rows.Count > 0)
                {
                    this.dDTTmpProp.Rows.Remove(0);
                }

                // The template is found by comparing its file name with the trimmed Name column of
                // the clicked header row; if two templates share the name, SingleOrDefault throws
                // and the error is reported below.
                template = templateList.SingleOrDefault(x => x.FileName == DBDSTemplate.GetValue(this.mPrdHrdMtx.Columns.Item("Name").DataBind.Alias, iRowMtx - 1).ToString().Trim());

                // When no template matches, currentTemplate keeps its previous value and the
                // property table stays empty.
                if (template != null)
                {
                    currentTemplate = template;
                    LoadPropertiesMatrix(currentTemplate);
                }
            }
            catch (Exception ex)
            {
                this.HandleException("Unable to load the matrix1.", ex);
            }
        }

        private void LoadPropertiesMatrix(TemplateMeta template)
        {
            log.Debug("LoadPropertiesMatrix");
            try
            {
                this.SboForm.Freeze(true);
                if (template.TemplateFieldMeta != null)
                {
                    // All rows are added in one call, then filled by index, one row per field
                    // metadata entry.
                    this.dDTTmpProp.Rows.Add(template.TemplateFieldMeta.Count());
                    for (int i = 0; i < template.TemplateFieldMeta.Count(); i++)
                    {
                        this.dDTTmpProp.SetValue("DataType", i, template.TemplateFieldMeta[i].DataType);
                        this.dDTTmpProp.SetValue(DATACOLUMN_DTTMPPROP_DISPNAME, i, template.TemplateFieldMeta[i].DisplayName);
                        this.dDTTmpProp.SetValue("Property", i, template.TemplateFieldMeta[i].FieldName);
                        // Each value starts empty and is replaced only when a value for this
                        // template and field has been stored earlier.
                        this.dDTTmpProp.SetValue("Value", i, "");

                        if (templateProperties != null)
                        {
                            if (templateProperties.ContainsKey(template.FileName.ToString().Trim()))
                            {
                                templatePropertiesChild = templateProperties[template.FileName.ToString().Trim()];
                                if (templatePropertiesChild.ContainsKey(template.TemplateFieldMeta[i].FieldName.ToString().Trim()))
                                {
                                    object propertyValue = templatePropertiesChild[template.TemplateFieldMeta[i].FieldName];
                                    // A stored null shows as an empty value.
                                    if (propertyValue != null)
                                        this.dDTTmpProp.SetValue("Value", i, propertyValue.ToString());
                                    else
                                        this.dDTTmpProp.SetValue("Value", i, "");
                                }
                            }
                        }

                    }
                }
                // The matrix is reloaded even when the template has no field metadata, so it then
                // shows the emptied table.
                this.mPrdLnMtx.LoadFromDataSource();

            }
            catch (Exception ex)
            {
                this.HandleException("Unable to load the matrix2.", ex);
            }
            finally
            {
                this.SboForm.Freeze(false);
            }
        }

        #endregion



        #region [Load Controls]
        /// <summary>
        /// Load Query Categories into a Combobox.
        /// </summary>
        private void LoadComboQueryCategory()
        {
            log.Debug(@"Populating combobox Query Categories.");
            Recordset oRs = null;
            try
            {
                StringBuilder sQuery = new StringBuilder();
                // Only categories whose name contains B1WebAPI are listed, ordered by the name
                // with that text removed.
                string query = @"SELECT ""CategoryId"", ""CatName"" FROM OQCN WHERE ""CatName"" Like '%B1WebAPI%' ORDER BY REPLACE(""CatName"",'B1WebAPI','')";

                oRs = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRs.DoQuery(query);

                if (oRs.RecordCount > 0)
                {
                    oRs.MoveFirst();

                    while (!oRs.EoF)
                    {

                        // A category already in the combo is skipped, so calling this again does
                        // not add it twice.
                        if (!ControlHelper.ValidValuesHasValue(this.cQueryCaCbo,
                            oRs.Fields.Item("CatName").Value.ToString(),
                            BoSearchKey.psk_ByValue))
                        {

                            // The category name is the combo value and the category id the
                            // description; OpenQueryForm later matches the menu by this value.
                            this.cQueryCaCbo.ValidValues.Add(oRs.Fields.Item("CatName").Value.ToString(),
                                oRs.Fields.Item("CategoryID").Value.ToString());

                        }

                        oRs.MoveNext();
                    }
                }
            }

            catch (Exception ex)
            {
                this.HandleException("LoadComboQueryCategory", ex);
            }
            finally
            {
                if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs);
            }
        }
        /// <summary>
        /// Load Queries into a Combobox.
        /// </summary>
        /// <param name="qCatID">Query Category ID</param>
        private void LoadComboQuery(string qCatID)
        {
            log.Debug(@"Populating combobox Query.");
            int qCatIDInt = 0;

            // A text that is not a whole number leaves the id at 0.
            int.TryParse(qCatID, out qCatIDInt);

            string sQuery = string.Format("SELECT * FROM OUQR WHERE \"QCategory\" = '{0}' ORDER BY \"QName\"", qCatIDInt);

            // Existing entries are cleared before loading, so switching category replaces the list
            // instead of adding to it.
            ControlHelper.ClearValidValues(this.cQueryCbo);
            ControlHelper.LoadComboBoxFromQuery(this.SBO_Company, this.cQueryCbo, sQuery, true, "IntrnalKey", "QName");
            // After loading, the default selection is set with an empty value.
            ControlHelper.SetComboBoxDefault(this.SBO_Company, this.cQueryCbo, string.Empty, BoSearchKey.psk_ByValue);

        }


        /// <summary>
        /// Load Search Results Collections into a Combobox.
        /// </summary>
        private void LoadComboSearchResultsCollection()
        {
            log.Debug(@"Populating combobox Search Results Collection.");
            Recordset oRs = null;
            try
            {
                StringBuilder sQuery = new StringBuilder();
                // Only collections flagged active with U_ACTIVE = 'Y' are listed.
                string query = @"SELECT ""Code"", ""Name"" FROM ""@ZEDS_PORCOLL"" WHERE ""U_ACTIVE"" = 'Y'";

                oRs = (SAPbobsCOM.Recordset)base.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRs.DoQuery(query);


                if (oRs.RecordCount > 0)
                {
                    oRs.MoveFirst();

                    while (!oRs.EoF)
                    {

                        // No check for existing values is made here, unlike in
                        // LoadComboQueryCategory.
                        this.cSrchColCbo.ValidValues.Add(oRs.Fields.Item("Code").Value.ToString(),
                                oRs.Fields.Item("Name").Value.ToString());
                        oRs.MoveNext();
                    }
                }
            }

            catch (Exception ex)
            {
                this.HandleException("LoadComboSearchResultsCollection", ex);
            }
            finally
            {
                if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs);
            }
        }
        /// <summary>
        /// Load combo box Preset.
        /// </summary>
        /// <param name="selectedValue"></param>
        private void LoadComboPreset(string selectedValue = "")
        {
            log.Debug(@"Populating combobox Preset.");
            Recordset oRs = null;

            try
            {
                string query;

                // The flag picks the HANA form of the query when the company database runs on
                // HANA, and the other form for any other server type.
                query = melriNex.Helpers.QueryHelper.GetResourceQuery("_ZEDS_MenuManager_LoadPresets",
                    Convert.ToBoolean(SBO_Company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB));


                if (string.IsNullOrEmpty(query))
                {
                    throw new Exception("Query does not exist");
                }


                //Remove Valid Values.
                for (int i = cDesPresCbo.ValidValues.Count - 1; i >= 0; i += -1)
                {
                    cDesPresCbo.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                // An empty entry comes first, so with the default empty selectedValue the combo
                // shows no preset.
                cDesPresCbo.ValidValues.Add(string.Empty, string.Empty);

                oRs = v33ParentSboForm.GetNewRecordSet();

                // The preset text fills the query's placeholder, with each single quote doubled so
                // it stays inside the SQL string literal.
                oRs.DoQuery(string.Format(query, this.eDesPreTxt.Value.Trim().Replace("'", "''")));

                if (oRs.RecordCount > 0)
                {
                    oRs.MoveFirst();

                    while (!oRs.EoF)
                    {
                        this.cDesPresCbo.ValidValues.Add(oRs.Fields.Item("Code").Value.ToString(),
                                    oRs.Fields.Item("Name").Value.ToString());
                        oRs.MoveNext();
                    }
                }

                // The new-preset entry is always added last, after the stored presets.
                this.cDesPresCbo.ValidValues.Add(NEW_PRESET_CODE, NEW_PRESET_NAME);

                // The given value is selected after the list is rebuilt; the default empty string
                // selects the empty first entry.
                this.cDesPresCbo.Select(selectedValue, BoSearchKey.psk_ByValue);
            }

            catch (Exception ex)
            {
                this.HandleException("LoadComboPreset", ex);
            }
            finally
            {
                if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs);
            }
        }
        /// <summary>
        /// Load combo box Default warehouse.
        /// </summary>
        private void LoadComboWarehouse()
        {
            log.Debug(@"Populating combobox Default warehouse.");
            string query = string.Empty;
            Recordset oRs = null;

            try
            {
                // Every warehouse is listed, with code as value and name as description.
                query = @"SELECT ""WhsCode"", ""WhsName"" FROM ""OWHS"" ";


                oRs = v33ParentSboForm.GetNewRecordSet();
                oRs.DoQuery(query);


                if (oRs.RecordCount > 0)
                {
                    oRs.MoveFirst();

                    while (!oRs.EoF)
                    {
                        this.cDefWhs.ValidValues.Add(oRs.Fields.Item("WhsCode").Value.ToString(),
                                oRs.Fields.Item("WhsName").Value.ToString());
                        oRs.MoveNext();
                    }
                }
            }

            catch (Exception ex)
            {
                this.HandleException("LoadComboWarehouse", ex);
            }
            finally
            {
                if (oRs != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(oRs);
            }
        }

        /// <summary>
        /// Sets radio button options.
        /// </summary>
        private void SetOptionButtons()
        {
            log.Debug(@"Setting option buttons.");
            try
            {
                // Paired buttons share a group so that checking one clears the other; the image
                // group has three buttons.
                this.oAnyCondOpt.GroupWith(OPTIONBTN_ALLCONDOPT);
                this.oRedOPadOpt.GroupWith(OPTIONBTN_CARTPRVOPT);
                this.oSImageOpt.GroupWith(OPTIONBTN_PIMAGEOPT);
                this.oNImageOpt.GroupWith(OPTIONBTN_PIMAGEOPT);

                // Each paired button's off value is its partner's on value, so the bound field
                // gets the same text whichever button of the pair is looked at.
                this.oAllCondOpt.ValOff = @"ANY";
                this.oAnyCondOpt.ValOff = @"ALL";
                this.oCartPrvOpt.ValOff = @"N";
                this.oRedOPadOpt.ValOff = @"Y";
                this.oPImageOpt.ValOff = @"";
                this.oSImageOpt.ValOff = @"";
                this.oNImageOpt.ValOff = @"";

                this.oAllCondOpt.ValOn = @"ALL";
                this.oAnyCondOpt.ValOn = @"ANY";
                this.oCartPrvOpt.ValOn = @"Y";
                // The reduced-padding button is checked with "N" and the cart preview button with
                // "Y", so both write the same Y/N choice in opposite senses.
                this.oRedOPadOpt.ValOn = @"N";
                // The three image buttons store P, S or N, and an empty string when not checked.
                this.oPImageOpt.ValOn = @"P";
                this.oSImageOpt.ValOn = @"S";
                this.oNImageOpt.ValOn = @"N";
            }
            catch (Exception ex)
            {
                this.HandleException("SetOptionButtons", ex);
            }
        }

        public bool LINKEDBUTTON_DESPRESLNK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_DESPRESLNK_PRESSED_EVENT_AFTER");
            OpenPresetForm();
            return true;
        }

        public bool LINKEDBUTTON_SRCHCOLLNK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_SRCHCOLLNK_PRESSED_EVENT_AFTER");
            OpenCollectionScreen();
            return true;
        }

        public bool LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER(SAPbouiCOM.ItemEvent pVal)
        {
            log.Debug("LINKEDBUTTON_QUERYLNK_PRESSED_EVENT_AFTER");
            OpenQueryForm();
            return true;
        }
        #endregion


        #region [Open forms]
        /// <summary>
        /// Open SBO Query form.
        /// </summary>
        private void OpenQueryForm()
        {
            log.Debug(@"OpenQuerForm");
            try
            {
                string sQueryCategory = this.cQueryCaCbo.Selected.Value.ToString();
                string query = this.cQueryCbo.Selected.Value.ToString();


                var xmlDoc = new XmlDocument();

                // The application's whole menu tree is read as XML to find the menu entry for the
                // chosen query.
                var menuString = SBO_Application.Menus.GetAsXML();

                xmlDoc.LoadXml(menuString);

                // The XPath looks for a menu whose caption equals the chosen query, nested
                // somewhere under a menu whose caption equals the chosen category.
                XmlNodeList xmlNodes = xmlDoc.SelectNodes($"//Menu[@String='{sQueryCategory}']//Menu[@String='{query}']");


                // Only the first match is activated; when nothing matches the method does nothing.
                if (xmlNodes.Count > 0)
                {
                    SBO_Application.ActivateMenuItem(xmlNodes.Item(0).Attributes.GetNamedItem("UniqueID").InnerText);
                }
            }

            catch (Exception ex)
            {
                this.HandleException("Error opening SBO Query form", ex);
            }
        }

        /// <summary>
        /// Open ZEDS_DesignPresets.
        /// </summary>
        private void OpenPresetForm()
        {
            ZEDS_DesignPresets _Form = new ZEDS_DesignPresets();
            _Form.InitializeObject(m_ParentAddon, "");
            // The preset form receives this form, the trimmed code of the selected preset and the
            // stored preset id.
            _Form.PopulateControls(this, this.cDesPresCbo.Selected.Value.Trim(), this._presetId);
        }
        /// <summary>
        /// Open ZEDS_AddCollectionFilter form.
        /// </summary>
        private void ShowCollectionFilterForm()
        {
            ZEDS_AddCollectionFilter _Form = new ZEDS_AddCollectionFilter();
            // Opens the filter form for a new filter, passing only the sort fields; editing an
            // existing filter goes through InitializeObjectForEdit instead.
            _Form.InitializeObject(this, m_ParentAddon, "", this.sortFields);
        }
        #endregion



    }
}
