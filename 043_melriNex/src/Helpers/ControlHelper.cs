using System.Collections.Generic;
using SAPbobsCOM;
using SAPbouiCOM;
using melreTro.Helpers;
using melriNex.Utils;
using welnoTra.BLL.Objects;

namespace melriNex.Helpers
{
    /// <summary>
    /// Fills and reads the forms' combo boxes, matrices and grids. A combo's valid values hold the
    /// code as value and the name as description.
    /// </summary>
    public static class ControlHelper
    {
        /// <summary>
        /// The query portal configuration (row ZQPCFG1), or null when none is saved.
        /// </summary>
        public static QueryPortalConfig GetQueryPortalConfig(SAPbobsCOM.Company company)
        {
            return QPConfigUtils.GetEPConfig(company);
        }

        public static void ClearValidValues(this ComboBox combo)
        {
            FormHelper.ClearComboValidValues(combo.ValidValues);
        }

        /// <summary>
        /// Whether the combo lists the value; psk_ByDescription compares descriptions, the other
        /// keys compare values (as ComboBox.Select does for a string).
        /// </summary>
        public static bool ValidValuesHasValue(this ComboBox combo, string value, BoSearchKey searchKey = BoSearchKey.psk_ByValue)
        {
            foreach (ValidValue validValue in combo.ValidValues)
            {
                string compared = searchKey == BoSearchKey.psk_ByDescription ? validValue.Description : validValue.Value;
                if (compared == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the value when the combo lists it; otherwise the selection is left as it is.
        /// With psk_Index a number is the position of the entry, other text its value.
        /// </summary>
        public static void SetComboBoxDefault(SAPbobsCOM.Company company, ComboBox combo, string value, BoSearchKey searchKey = BoSearchKey.psk_ByValue)
        {
            int index;
            if (searchKey == BoSearchKey.psk_Index && int.TryParse(value, out index))
            {
                if (index >= 0 && index < combo.ValidValues.Count)
                {
                    combo.Select(index, BoSearchKey.psk_Index);
                }
            }
            else if (ValidValuesHasValue(combo, value, searchKey))
            {
                combo.Select(value, searchKey);
            }
        }

        /// <summary>
        /// Adds the pairs as value (Key) and description (Value), after an empty entry when asked.
        /// </summary>
        public static void LoadComboBoxFromList(SAPbobsCOM.Company company, ComboBox combo, List<KeyValuePair<string, string>> values, bool addEmptyRow)
        {
            if (addEmptyRow)
            {
                combo.ValidValues.Add(string.Empty, string.Empty);
            }
            foreach (KeyValuePair<string, string> pair in values)
            {
                combo.ValidValues.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Adds one entry per row of the query: the value from valueColumn and the description from
        /// descriptionColumn, or the first and second columns when they are not named. With
        /// selectFirst the first entry is selected.
        /// </summary>
        public static void LoadComboBoxFromQuery(SAPbobsCOM.Company company, ComboBox combo, string query, bool addEmptyRow, string valueColumn = null, string descriptionColumn = null, bool selectFirst = false)
        {
            LoadComboBox(company, combo, query, addEmptyRow ? string.Empty : null, string.Empty, valueColumn, descriptionColumn, selectFirst);
        }

        /// <summary>
        /// As above, after a first entry whose description is firstDescription and whose value is
        /// firstValue (for example "All" with an empty value).
        /// </summary>
        public static void LoadComboBoxFromQuery(SAPbobsCOM.Company company, ComboBox combo, string query, string firstDescription, string firstValue = "", bool selectFirst = false)
        {
            LoadComboBox(company, combo, query, firstDescription, firstValue, null, null, selectFirst);
        }

        /// <summary>
        /// LoadComboBoxFromQuery with the query of that name in Resources\Resource.resx (its _HANA
        /// form on HANA).
        /// </summary>
        public static void LoadComboBoxFromQueryName(SAPbobsCOM.Company company, ComboBox combo, string queryName, bool addEmptyRow, string valueColumn = null, string descriptionColumn = null, bool selectFirst = false)
        {
            LoadComboBoxFromQuery(company, combo, ResourceQuery(company, queryName), addEmptyRow, valueColumn, descriptionColumn, selectFirst);
        }

        public static void LoadComboBoxFromQueryName(SAPbobsCOM.Company company, ComboBox combo, string queryName, bool addEmptyRow, bool selectFirst)
        {
            LoadComboBoxFromQuery(company, combo, ResourceQuery(company, queryName), addEmptyRow, null, null, selectFirst);
        }

        public static void LoadComboBoxFromQueryName(SAPbobsCOM.Company company, ComboBox combo, string queryName, string firstDescription, string firstValue = "", bool selectFirst = false)
        {
            LoadComboBoxFromQuery(company, combo, ResourceQuery(company, queryName), firstDescription, firstValue, selectFirst);
        }

        /// <summary>
        /// Runs the query into the data table, binds the matrix columns to the table's columns in
        /// order (see FormHelper.BindMatrixColumns) and shows the rows.
        /// </summary>
        public static void LoadMatrixControl(SAPbouiCOM.DataTable dataTable, Matrix matrix, string query, BoMatrixSelect selectionMode)
        {
            dataTable.ExecuteQuery(query);
            FormHelper.BindMatrixColumns(matrix, dataTable);
            matrix.LoadFromDataSource();
            matrix.SelectionMode = selectionMode;
        }

        /// <summary>
        /// LoadMatrixControl with the first column after the row number linked to the object.
        /// </summary>
        public static void LoadMatrixControlWithLinkObject(SAPbouiCOM.DataTable dataTable, Matrix matrix, string query, BoLinkedObject linkedObject, BoMatrixSelect selectionMode, bool autoResizeColumns)
        {
            ((LinkedButton)matrix.Columns.Item(1).ExtendedObject).LinkedObject = linkedObject;
            LoadMatrixControl(dataTable, matrix, query, selectionMode);
            if (autoResizeColumns)
            {
                matrix.AutoResizeColumns();
            }
        }

        /// <summary>
        /// Colours a grid row (colours as in ColorUtils).
        /// </summary>
        public static void SetGridRowBackColor(Grid grid, int row, int color)
        {
            grid.CommonSetting.SetRowBackColor(row, color);
        }

        private static string ResourceQuery(SAPbobsCOM.Company company, string queryName)
        {
            return QueryHelper.GetResourceQuery(queryName, company.DbServerType == BoDataServerTypes.dst_HANADB);
        }

        private static void LoadComboBox(SAPbobsCOM.Company company, ComboBox combo, string query, string firstDescription, string firstValue, string valueColumn, string descriptionColumn, bool selectFirst)
        {
            if (firstDescription != null)
            {
                combo.ValidValues.Add(firstValue, firstDescription);
            }

            using (RecordSetReader reader = new RecordSetReader(company))
            {
                Recordset rs = reader.GetRecordSet(query);
                while (!rs.EoF)
                {
                    string value = (valueColumn == null ? rs.Fields.Item(0).Value : rs.Fields.Item(valueColumn).Value).ToString();
                    string description = descriptionColumn != null ? rs.Fields.Item(descriptionColumn).Value.ToString()
                        : rs.Fields.Count > 1 ? rs.Fields.Item(1).Value.ToString() : value;
                    combo.ValidValues.Add(value, description);
                    rs.MoveNext();
                }
            }

            if (selectFirst && combo.ValidValues.Count > 0)
            {
                combo.Select(0, BoSearchKey.psk_Index);
            }
        }
    }
}
