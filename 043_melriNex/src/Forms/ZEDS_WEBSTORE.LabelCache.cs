/*
 * Keeps a per-locale cache of web store labels parsed from JSON, shows the labels for the selected
 * locale and template type in the labels grid, and deletes a chosen label from both.
 * LoadLabelsToLocalCache fills _labelsCache keyed by locale. Each cached value is an ExpandoObject
 * whose keys are template types, and each type holds label objects keyed by name.
 * PopulateLabelsGridFromCache copies the entry that matches the ccbLoc and ccbTmpType selections
 * into dDT_Labels. DeleteLabel removes a label name from the cache and from the grid's data table,
 * and each method that freezes the form releases it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using SAPbouiCOM;
using melreTro;
using melriNex.Helpers;
using melriNex.Utils;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace melriNex.Forms
{
    public partial class ZEDS_WEBSTORE : v33ParentSboForm
    {

        #region FormMethods

        /// <summary>
        /// Returns false when no row is selected, the label is a system label, or an exception
        /// occurs; otherwise it returns true, even when the user answers No.
        /// </summary>
        private bool DeleteLabel()
        {
            SboForm.Freeze(true);
            try
            {
                // The selection count is tested first because IsLabelRemovable reads the first
                // selected row before its own count check.
                if (ggrLabels.Rows.SelectedRows.Count == 0 || !IsLabelRemovable())
                {
                    SboForm.Freeze(false);
                    return false;
                }

                var labelToRemove = dDT_Labels.GetValue("Name", ggrLabels.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

                if (SBO_Application.MessageBox($"Are you sure you want to delete the label: {labelToRemove}?", 1, "Yes", "No") == 1)
                {
                    // Update mode flags the form as holding unsaved changes.
                    SboForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    // The label is removed by name from every locale in the combo, but only under
                    // the selected template type. For example, deleting "Title" under type X
                    // strips Title from X in each cached locale. Locales not yet cached, or
                    // without that type, are skipped.
                    for (var ix = 0; ix < ccbLoc.ValidValues.Count; ix++)
                    {
                        if (_labelsCache.ContainsKey(ccbLoc.ValidValues.Item(ix).Value))
                        {
                            IDictionary<string, object> localeLabels = _labelsCache[ccbLoc.ValidValues.Item(ix).Value] as ExpandoObject;
                            if (localeLabels != null && localeLabels.ContainsKey(ccbTmpType.Selected.Value))
                            {
                                IDictionary<string, object> typeLabels = localeLabels[ccbTmpType.Selected.Value] as ExpandoObject;
                                typeLabels?.Remove(labelToRemove);
                            }
                        }
                    }




                    // The grid row is removed last, after its name has been read for the cache
                    // removal.
                    dDT_Labels.Rows.Remove(ggrLabels.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));
                }
            }

            catch (Exception e)
            {
                HandleException("Error deleting label.", e);
                return false;
            }

            finally
            {
                SboForm.Freeze(false);
            }
            return true;
        }

        private bool IsLabelRemovable()
        {
            // A label whose Type column reads "System" cannot be deleted.
            var type = dDT_Labels.GetValue(DATACOLUMN_DT_LABELS_TYPE, ggrLabels.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder)).ToString();

            if (type == "System")
            {
                SBO_Application.MessageBox("You cannot delete system labels");
                return false;
            }

            if (ggrLabels.Rows.SelectedRows.Count == 0)
            {
                SBO_Application.MessageBox("Please select a row to delete.");
                return false;
            }

            return true;
        }

        private bool WebStoreHasLabels()
        {
            try
            {
                using (var rsReader = new RecordSetReader(SBO_Company))
                {
                    // Single quotes in the code are doubled so the value can sit inside a quoted
                    // SQL literal in the resource query.
                    var rs = rsReader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_WEBSTORE_HasLabels"), eCodeTxt.Value.Trim().Replace("'", "''")));
                    // Labels exist only when a row is returned and its default-labels field is
                    // neither empty nor the literal text "null".
                    return !rs.EoF && string.IsNullOrEmpty(rs.Fields.Item(FIELD_DEFAULT_LABELS).Value.ToString()) == false
                        && rs.Fields.Item(FIELD_DEFAULT_LABELS).Value.ToString() != "null";
                }
            }
            catch (Exception e)
            {
                HandleException("Error validating web store labels", e);
                return false;
            }
        }

        /// <summary>
        /// Each result row holds one locale and its labels JSON, parsed into an ExpandoObject. A
        /// locale that is already cached keeps its entry, so a reload does not replace existing
        /// data.
        /// </summary>
        private void LoadLabelsToLocalCache()
        {
            SboForm.Freeze(true);
            try
            {
                using (var rsReader = new RecordSetReader(SBO_Company))
                {
                    var rs = rsReader.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_WEBSTORE_LoadLabelsByCode"), eCodeTxt.Value.Trim().Replace("'", "''")));
                    while (!rs.EoF)
                    {
                        var labels = JsonConvert.DeserializeObject<ExpandoObject>(rs.Fields.Item("Labels").Value.ToString());
                        if (!_labelsCache.ContainsKey(rs.Fields.Item(FIELD_LOCALE).Value.ToString()))
                        {
                            _labelsCache.Add(rs.Fields.Item(FIELD_LOCALE).Value.ToString(), labels);
                        }
                        rs.MoveNext();
                    }
                }
            }
            catch (Exception e)
            {
                // An error ends the loop, and locales read before it stay in the cache.
                HandleException("Error loading labels to cache", e);
            }
            finally
            {
                SboForm.Freeze(false);
            }

        }

        private void PopulateLabelsGridFromCache()
        {
            ((GridColumn)ggrLabels.Columns.Item("Name")).BackColor = ColorUtils.Disabled;
            ((GridColumn)ggrLabels.Columns.Item(DATACOLUMN_DT_LABELS_TYPE)).BackColor = ColorUtils.Disabled;
            ((GridColumn)ggrLabels.Columns.Item("Value")).BackColor = ColorUtils.Disabled;
            ((GridColumn)ggrLabels.Columns.Item(DATACOLUMN_DT_LABELS_COMMENT)).BackColor = ColorUtils.Disabled;

            // The table is cleared first, so the grid stays empty when no locale or type is
            // selected or the cache lacks it.
            DataUtils.ClearDatatable(dDT_Labels);
            if (ccbLoc.Selected != null && _labelsCache.ContainsKey(ccbLoc.Selected.Value) && ccbTmpType.Selected != null)
            {
                IDictionary<string, object> temporary = _labelsCache[ccbLoc.Selected.Value] as ExpandoObject;
                if (temporary != null && temporary.ContainsKey(ccbTmpType.Selected.Value))
                {
                    IDictionary<string, object> typeLabels = temporary[ccbTmpType.Selected.Value] as ExpandoObject;
                    // All rows are added in one call and then filled by index in the dictionary's
                    // enumeration order. Each label value is a dynamic object with Type, Value and
                    // Comment.
                    dDT_Labels.Rows.Add(typeLabels.Count);
                    var ix = 0;
                    foreach (var item in typeLabels)
                    {
                        dynamic value = item.Value;
                        dDT_Labels.SetValue("Name", ix, item.Key);
                        dDT_Labels.SetValue(DATACOLUMN_DT_LABELS_TYPE, ix, value.Type);
                        dDT_Labels.SetValue("Value", ix, value.Value);
                        dDT_Labels.SetValue(DATACOLUMN_DT_LABELS_COMMENT, ix, value.Comment);
                        // IsImage is optional in the label JSON and is written only when present.
                        if (HasProperty(value, DATACOLUMN_DT_LABELS_IS_IMAGE))
                        {
                            dDT_Labels.SetValue(DATACOLUMN_DT_LABELS_IS_IMAGE, ix, value.IsImage);
                        }
                        ix++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Parsed JSON objects are ExpandoObjects whose members are dictionary keys, which
        /// reflection cannot see. Any other object is checked for a public property of that name.
        /// </summary>
        private bool HasProperty(dynamic obj, string name)
        {
            if (obj is ExpandoObject)
            {
                return ((IDictionary<String, Object>)obj).ContainsKey(name);
            }
            return obj.GetType().GetProperty(name) != null;
        }
    }
}
