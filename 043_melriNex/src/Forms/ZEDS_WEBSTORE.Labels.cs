/*
 * Keeps a per-language cache of webstore labels in `_labelsCache`, lets the user edit it, and
 * writes the cache back into the form's labels DB data source. The cache maps a locale code to
 * page-template keys, each holding label names that map to an object with the label's type, value
 * and comment. Add, update, copy and default-load paths each change the cache first. They then
 * call SerializeLabelsAddToDataSource, restore the language (and sometimes template) combo
 * selection from `_currentLanguage`/`_currentTemplate`, and refresh the grid from the cache. Image
 * labels go through a portal viewer whose callback, SetHTMLDesc, uses the shared fields
 * `_selectedLabel`, `udSignalControl` and `_portalViewerCache` set before the viewer opened.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SAPbobsCOM;
using melriNex.Helpers;
using melriNex.Utils;
using Newtonsoft.Json;
using SAPbouiCOM;
using melreTro;
using System.Linq;
using System.Collections;
using System.Dynamic;
using System.Reflection;
using melriNex.Objects;

namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {
        /// <summary>
        /// One logger shared by every instance of the form, named after the declaring type.
        /// </summary>
        protected static readonly log4net.ILog log =
                    log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Records the grid row in `_selectedLabel` so the image callback knows which label to
        /// update later. It then opens either the image browser or the add/edit label form for that
        /// row.
        /// </summary>
        private void LoadEditLabelForm(int iRow)
        {
            _selectedLabel = iRow;
            BRASANIX_AddEditLabels frm = new BRASANIX_AddEditLabels();
            frm.LabelDetails = new Objects.StoreFrontLabelDetails()
            {
                Name = dDT_Labels.GetValue("Name", iRow).ToString(),
                Type = dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_TYPE, iRow).ToString(),
                Comment = dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_COMMENT, iRow).ToString(),
                Value = dDT_Labels.GetValue("Value", iRow).ToString()
            };

            // The IsImage cell is checked for emptiness before Convert.ToBoolean, so a blank cell
            // takes the non-image path instead of throwing.
            if (!string.IsNullOrEmpty(dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_IS_IMAGE, iRow).ToString())
                && Convert.ToBoolean(dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_IS_IMAGE, iRow).ToString()))
            {
                this.LoadPortalViewer();
            }
            else
            {
                // The edit form gets a reference back to this form, presumably so it can call
                // AddUpdateLabel when the user confirms.
                frm.WebstoreFather = this;
                frm.InitializeObject(this.m_ParentAddon, string.Empty);
                frm.SetFormType();
            }
        }

        /// <summary>
        /// Opens a file browser limited to image types, seeded with the current `uImage` text. The
        /// chosen value comes back through SetHTMLDesc.
        /// </summary>
        private void LoadPortalViewer()
        {
            ZEDS_PortalViewer frm = new ZEDS_PortalViewer();
            frm.BrowserMode = zed_BrowserMode.zed_en_FileBrowse;
            frm.SetHTMLField = new Action<string>(this.SetHTMLDesc);
            frm.Content = uImage.Value.Trim();
            frm.RestrictFileTypes(AllowedFileTypes.Image, "");
            // The starting value is cached so SetHTMLDesc can tell whether the user actually
            // changed anything.
            _portalViewerCache = uImage.Value.Trim();
            // Marks `uImage` as the control that the callback must write the returned value into.
            udSignalControl = uImage;

            frm.InitializeObject(this.m_ParentAddon, string.Empty);
        }

        /// <summary>
        /// Callback from the portal viewer. It writes the returned value into the pending control
        /// and marks the form as modified only when the value differs from the cached one. If a
        /// label row was pending, it saves the new value onto that label. All three shared fields
        /// are reset afterwards, so a later callback without a new LoadPortalViewer writes nothing
        /// and updates no label.
        /// </summary>
        private void SetHTMLDesc(string value)
        {
            if (udSignalControl != null)
            {
                udSignalControl.Value = value;
            }

            if (_portalViewerCache != value)
            {
                SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }

            udSignalControl = null;
            _portalViewerCache = string.Empty;

            if (_selectedLabel > -1)
            {
                var labelDetails = new Objects.StoreFrontLabelDetails()
                {
                    Name = dDT_Labels.GetValue("Name", _selectedLabel).ToString(),
                    Type = dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_TYPE, _selectedLabel).ToString(),
                    Comment = dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_COMMENT, _selectedLabel).ToString(),
                    Value = value
                };

                // The label is added only when the form is in add mode and updated otherwise.
                // Name, type and comment come from the grid row, while the value comes from the
                // viewer.
                AddUpdateLabel(labelDetails, this.SboForm.Mode == BoFormMode.fm_ADD_MODE ? true : false);
            }

            _selectedLabel = -1;
        }

        /// <summary>
        /// Applies an add or update to the cache, then rebuilds the data source and grid while the
        /// form is frozen. Returns false when validation or lookup fails, or when any step throws.
        /// </summary>
        public bool AddUpdateLabel(StoreFrontLabelDetails labelDetails, bool isAdd)
        {
            bool result = true;
            SboForm.Freeze(true);
            try
            {
                // Only the cache is changed here. Nothing reaches the DB data source until
                // SerializeLabelsAddToDataSource below.
                result = isAdd ? AddLabel(labelDetails) : UpdateLabel(labelDetails);

                // Both combo selections are saved before the data source is rebuilt, and the Set*
                // calls below restore them afterwards.
                _currentLanguage = ccbLoc.Selected.Value;
                _currentTemplate = ccbTmpType.Selected.Value;

                SerializeLabelsAddToDataSource();
                this.SetCurrentLanguage();
                this.SetCurrentTemplate();
                PopulateLabelsGridFromCache();

                // An edit in OK mode is turned into update mode so the change is saved.
                if (SboForm.Mode == BoFormMode.fm_OK_MODE)
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (Exception ex)
            {
                // The freeze is released here too, because this path returns before the release at
                // the end.
                this.HandleException("Error updating label.", ex);
                SboForm.Freeze(false);
                return false;
            }
            SboForm.Freeze(false);

            return result;
        }

        /// <summary>
        /// A name counts as a duplicate if it already exists under the selected template in any
        /// language listed in the combo, not just the current one. For example, if "Welcome" exists
        /// under the selected template for only one of three languages, the add is still refused.
        /// </summary>
        private bool ValidateIsUniqueLabel(StoreFrontLabelDetails labelDetails)
        {
            for (int i = 0; i < ccbLoc.ValidValues.Count; i++)
            {
                if (_labelsCache.ContainsKey(ccbLoc.ValidValues.Item(i).Value))
                {
                    IDictionary<string, object> properties = _labelsCache[ccbLoc.ValidValues.Item(i).Value] as ExpandoObject;
                    if (properties != null && properties.ContainsKey(ccbTmpType.Selected.Value))
                    {
                        IDictionary<string, object> labels = properties[ccbTmpType.Selected.Value] as ExpandoObject;
                        if (labels != null && labels.ContainsKey(labelDetails.Name))
                        {
                            SBO_Application.MessageBox(string.Format("Duplicate label name: {0} found.", labelDetails.Name), 1, "Ok", "");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the label under the selected template for every language in the combo. Each
        /// language gets its own new property object, so a later edit in one language does not
        /// change the others.
        /// </summary>
        private bool AddLabel(StoreFrontLabelDetails labelDetails)
        {
            if (!ValidateIsUniqueLabel(labelDetails))
            {
                return false;
            }

            for (int i = 0; i < ccbLoc.ValidValues.Count; i++)
            {
                IDictionary<string, object> property = new ExpandoObject();
                property.Add(DATACOLUMN_DT_LABELS_TYPE, labelDetails.Type);
                property.Add("Value", labelDetails.Value);
                property.Add(DATACOLUMN_DT_LABELS_COMMENT, labelDetails.Comment);

                if (_labelsCache.ContainsKey(ccbLoc.ValidValues.Item(i).Value))
                {
                    IDictionary<string, object> labels = _labelsCache[ccbLoc.ValidValues.Item(i).Value] as ExpandoObject;
                    if (labels != null)
                    {
                        // The locale already holds a template map, so the label is merged into it.
                        this.UpdateExistingLocale(labelDetails, property, labels);
                    }
                    else
                    {
                        // The locale key exists but does not hold an ExpandoObject, so its entry
                        // is replaced with a new map holding only this template and label.
                        this.AddLabelToExistingLocale(labelDetails, property, ccbLoc.ValidValues.Item(i).Value);
                    }
                }
                else
                {
                    this.AddNewLocaleAndLabel(labelDetails, i, property);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds locale → selected template → label name → property for a locale not yet in the
        /// cache.
        /// </summary>
        private void AddNewLocaleAndLabel(StoreFrontLabelDetails labelDetails, int localeIndex, IDictionary<string, object> property)
        {
            IDictionary<string, object> pageTypes = new ExpandoObject();
            IDictionary<string, object> labels = new ExpandoObject();
            labels.Add(labelDetails.Name, property);
            pageTypes.Add(ccbTmpType.Selected.Value, labels);

            _labelsCache.Add(ccbLoc.ValidValues.Item(localeIndex).Value, pageTypes);
        }

        private void AddLabelToExistingLocale(StoreFrontLabelDetails labelDetails, IDictionary<string, object> property, string locale)
        {
            IDictionary<string, object> pageTypes = new ExpandoObject();
            IDictionary<string, object> labels = new ExpandoObject();
            labels.Add(labelDetails.Name, property);
            pageTypes.Add(ccbTmpType.Selected.Value, labels);

            // Overwrites whatever was stored for the locale.
            _labelsCache[locale] = pageTypes;
        }

        /// <summary>
        /// Adds the label under the selected template in an existing locale. If the template is
        /// missing, a new one is created holding just this label. An existing label with the same
        /// name is left unchanged.
        /// </summary>
        private void UpdateExistingLocale(StoreFrontLabelDetails labelDetails, IDictionary<string, object> property, IDictionary<string, object> labels)
        {
            if (labels != null && labels.ContainsKey(ccbTmpType.Selected.Value))
            {
                IDictionary<string, object> tempValue = labels[ccbTmpType.Selected.Value] as ExpandoObject;
                if (tempValue != null)
                {
                    if (!tempValue.Keys.Contains(labelDetails.Name))
                        tempValue.Add(labelDetails.Name, property);
                }
            }
            else
            {
                IDictionary<string, object> temp = new ExpandoObject();
                temp.Add(labelDetails.Name, property);
                labels.Add(ccbTmpType.Selected.Value, temp);
            }
        }

        /// <summary>
        /// Changes only the selected language's copy of the label. Returns false when the template
        /// or the label name is not in that language.
        /// </summary>
        private bool UpdateLabel(StoreFrontLabelDetails labelDetails)
        {
            IDictionary<string, object> properties = _labelsCache[ccbLoc.Selected.Value] as ExpandoObject;
            if (properties != null && properties.ContainsKey(ccbTmpType.Selected.Value))
            {
                IDictionary<string, object> labels = properties[ccbTmpType.Selected.Value] as ExpandoObject;
                if (labels != null && labels.ContainsKey(labelDetails.Name))
                {
                    // Through dynamic access, the members set are named Type, Value and Comment.
                    dynamic property = labels[labelDetails.Name] as ExpandoObject;
                    property.Type = labelDetails.Type;
                    property.Value = labelDetails.Value;
                    property.Comment = labelDetails.Comment;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs when a language has no labels. With an empty cache it only shows a message.
        /// Otherwise it asks whether to copy another language's labels or start a new set.
        /// </summary>
        private void CheckLocaleHasLabels()
        {
            if (_labelsCache.Count == 0)
            {
                SBO_Application.MessageBox("There are no labels configured for any language.\r\nPlease add new labels by clicking the add button.", 1, "Ok", "");
            }
            else if (!_labelsCache.ContainsKey(ccbLoc.Selected.Value))
            {
                int selectedFromExisting = SBO_Application.MessageBox("There are no labels set for this language.\r\nWould you like to copy from an existing language or create a new set?", 2, "Copy", NEW_PRESET_CODE);

                // MessageBox returns the 1-based button index, so 1 means the first button,
                // "Copy".
                if (selectedFromExisting == 1)
                {
                    LoadEditForm();
                }
                else
                {
                    LoadNewLabels();
                }
            }
        }

        /// <summary>
        /// Lists only the languages that already have labels in the cache as copy sources. The
        /// choice is passed to CopyLanguageLabels through the edit form's callback.
        /// </summary>
        private void LoadEditForm()
        {
            ZEDS_EditValue zEDS_EditValue = new ZEDS_EditValue();
            List<KeyValuePair<string, string>> dupes = new List<KeyValuePair<string, string>>();
            try
            {
                using (RecordSetReader reader = new RecordSetReader(SBO_Company))
                {
                    // The query text is chosen by server type, so HANA and other servers can use
                    // different SQL.
                    var rs = reader.GetRecordSet(QueryHelper.GetResourceQuery("SQL_LoadPortalLanguageChoices", SBO_Company.DbServerType == BoDataServerTypes.dst_HANADB));
                    while (!rs.EoF)
                    {
                        if (_labelsCache.ContainsKey(rs.Fields.Item("Code").Value.ToString()))
                        {
                            dupes.Add(new KeyValuePair<string, string>(rs.Fields.Item("Code").Value.ToString(), rs.Fields.Item("Name").Value.ToString()));
                        }

                        rs.MoveNext();
                    }
                }

                var selectedLanguage = dupes.Find(x => x.Key == this.SelectedLanguage);

                zEDS_EditValue.InitializeObject(
                    this.m_ParentAddon,
                    string.Empty,
                    EditFormValueType.Combo,
                    this,
                    CopyLanguageLabels,
                    string.Empty,
                    (List<string>)null,
                    dupes);
                zEDS_EditValue.FormTitle = "Select Language To Copy From";
            }
            catch (Exception ex)
            {
                HandleException("Error populating form", ex);
            }
        }

        /// <summary>
        /// Checks that a copy makes sense before opening the source-language picker. The finally
        /// block releases the freeze on every path, including the early returns.
        /// </summary>
        private bool CopyLabels()
        {
            try
            {
                SboForm.Freeze(true);
                // A combo with exactly two entries is treated as having only one language.
                if (ccbLoc.ValidValues.Count == 2)
                {
                    SBO_Application.MessageBox("There is only one language available", 1, "Ok", "");
                    return false;
                }

                if (ccbLoc.Selected == null || string.IsNullOrEmpty(ccbLoc.Selected.Value))
                {
                    SBO_Application.MessageBox("Please select a language", 1, "Ok", "");
                    return false;
                }

                this.LoadEditForm();

            }
            catch (Exception ex)
            {
                HandleException("Error copying labels", ex);
                return false;
            }
            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        /// <summary>
        /// Callback from the picker; the value is a code/name pair taken from the `dupes` list. The
        /// source is deep-cloned so that later edits to the target language do not change the
        /// source.
        /// </summary>
        private void CopyLanguageLabels(object newValue)
        {
            KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)newValue;
            var toCopy = _labelsCache[kvp.Key];
            IDictionary<string, object> properties = CloneExpandoObject(toCopy as ExpandoObject);
            if (_labelsCache.ContainsKey(ccbLoc.Selected.Value))
            {
                // The overwrite happens only on "Yes" (button 1). The data source and grid are
                // refreshed below either way.
                if (SBO_Application.MessageBox(string.Format("Are you sure you wish to overwrite the values in {0} with the values from {1}?", ccbLoc.Selected.Description, kvp.Value), 2, "Yes", "No") == 1)
                {
                    _labelsCache[ccbLoc.Selected.Value] = properties;
                }
            }
            else
            {
                _labelsCache.Add(ccbLoc.Selected.Value, properties);
            }

            _currentLanguage = ccbLoc.Selected.Value;
            SerializeLabelsAddToDataSource();
            this.SetCurrentLanguage();
            this.PopulateLabelsGridFromCache();
        }

        /// <summary>
        /// Starts the selected language from the default label set with empty values. Its only
        /// caller reaches it after checking that the language is not yet in the cache.
        /// </summary>
        private void LoadNewLabels()
        {
            WebstoreUtils wu = new WebstoreUtils(SBO_Company);
            var properties = wu.EmptyValueDefaultLabels;
            _labelsCache.Add(ccbLoc.Selected.Value, properties);
            _currentLanguage = ccbLoc.Selected.Value;
            SerializeLabelsAddToDataSource();
            this.SetCurrentLanguage();
            this.PopulateLabelsGridFromCache();
        }

        /// <summary>
        /// Loads the bundled default label JSON into the English locale, replacing any labels that
        /// locale already had. If no English locale code is known, the combo entry at index 1 is
        /// used. Unlike the other paths, the combo is not reselected from `_currentLanguage`
        /// afterwards.
        /// </summary>
        private void LoadDefaultLabels()
        {
            WebstoreUtils wu = new WebstoreUtils(SBO_Company);
            string defaultLabelString = ResourceHelper.GetResourceValue("DefaultWebStoreLabels");
            var defaultLabels = JsonConvert.DeserializeObject<ExpandoObject>(defaultLabelString);

            if (string.IsNullOrEmpty(wu.EnglishLocaleCode))
            {
                ccbLoc.Select(1, BoSearchKey.psk_Index);
            }
            else
            {
                ccbLoc.Select(wu.EnglishLocaleCode, BoSearchKey.psk_ByValue);
            }

            if (!_labelsCache.ContainsKey(ccbLoc.Selected.Value))
            {
                _labelsCache.Add(ccbLoc.Selected.Value, defaultLabels);
            }
            else
            {
                _labelsCache[ccbLoc.Selected.Value] = defaultLabels;
            }

            _currentLanguage = ccbLoc.Selected.Value;
            SerializeLabelsAddToDataSource();
            this.PopulateLabelsGridFromCache();
        }

        /// <summary>
        /// Rebuilds the labels data source from scratch, one row per cached language, with that
        /// language's whole template tree stored as JSON. Errors are reported, not rethrown, so
        /// callers continue to refresh the grid.
        /// </summary>
        private void SerializeLabelsAddToDataSource()
        {
            log.Debug("SerializeLabelsAddToDataSource");
            try
            {
                DBDataSource dbDs = this.SboForm.DataSources.DBDataSources.Item("@ZEDS_WEBSTORELABELS");

                dbDs.Clear();
                foreach (KeyValuePair<string, object> kvp in _labelsCache)
                {
                    dbDs.InsertRecord(dbDs.Size);
                    dbDs.SetValue("Code", dbDs.Size - 1, _storeId);
                    // The size is read after the insert, so LineId is 1-based. With two languages,
                    // the first row gets "1" and the second "2".
                    dbDs.SetValue("LineId", dbDs.Size - 1, dbDs.Size.ToString());
                    dbDs.SetValue("U_LOCALECODE", dbDs.Size - 1, kvp.Key.ToString());
                    dbDs.SetValue("U_Labels", dbDs.Size - 1, JsonConvert.SerializeObject(kvp.Value));
                }
            }
            catch (Exception ex)
            {
                HandleException("SerializeLabelsAddToDataSource", ex);
            }
        }

        /// <summary>
        /// Restores the saved language selection and clears it, so each saved value is used once.
        /// </summary>
        private void SetCurrentLanguage()
        {
            ccbLoc.Select(_currentLanguage, BoSearchKey.psk_ByValue);
            _currentLanguage = string.Empty;
        }

        /// <summary>
        /// Same one-shot restore for the template combo.
        /// </summary>
        private void SetCurrentTemplate()
        {
            ccbTmpType.Select(_currentTemplate, BoSearchKey.psk_ByValue);
            _currentTemplate = string.Empty;
        }

        /// <summary>
        /// Copies nested ExpandoObjects recursively so the copy's tree can be changed on its own.
        /// Values of any other type, including collections, are shared with the original.
        /// </summary>
        private ExpandoObject CloneExpandoObject(ExpandoObject original)
        {
            ExpandoObject clone = new ExpandoObject();
            IDictionary<string, object> originalDictionary = original;
            IDictionary<string, object> clonedDictionary = clone;

            foreach (var kvp in originalDictionary)
            {
                clonedDictionary.Add(kvp.Key, kvp.Value is ExpandoObject ? CloneExpandoObject((ExpandoObject)kvp.Value) : kvp.Value);
            }
            return clone;
        }
    }
}
