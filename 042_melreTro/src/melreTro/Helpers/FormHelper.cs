using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using SAPbouiCOM;

namespace melreTro.Helpers
{
    /// <summary>
    /// This class provides some helpful methods for dealing with melreTro forms
    /// </summary>
    public class FormHelper
    {
        //initialize ILog to be used for logging functionality
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Clears all the valid values of a combo column inside a matrix
        /// </summary>
        /// <param name="values">The column valid values</param>
        public static void ClearComboValidValues(ValidValues values)
        {
            log.Debug("ClearComboColumnValidValues");
            // Removing by index 0 until Count reaches zero avoids skipping entries as the
            // remaining values shift down; an empty list exits at once.
            while (values.Count > 0)
            {
                // psk_Index makes the 0 a position, not a value or description, so this works even
                // when values repeat.
                values.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>
        /// Sets a dictionary of (key, value) pairs as the valid values of a combo column inside a matrix
        /// The valid values of a combo box are automatically added based on the key and the value
        /// </summary>
        /// <param name="values">The column valid values</param>
        /// <param name="newvalues">Dictionary of the new values to add</param>
        public static void SetComboValidValues(ValidValues values, Dictionary<string, string> newvalues)
        {
            log.Debug("SetComboValidValues");
            foreach (var valuepair in newvalues)
            {
                // Existing values are kept, so call ClearComboValidValues first when replacing the
                // list; keys are unique within the dictionary.
                values.Add(valuepair.Key, valuepair.Value);
            }
        }

        /// <summary>
        /// Bind all columns of a provided matrix to a provided data table based on data table column name
        /// </summary>
        /// <param name="m">The matrix to bind</param>
        /// <param name="dt">Data table to bind to matrix</param>
        public static void BindMatrixColumns(Matrix m, DataTable dt)
        {
            log.Debug("BindMatrixColumns");
            //clear the matrix
            m.Clear();

            //bind all the columns of this matrix to the provided data table
            for (var col = 0; col < m.Columns.Count; col++)
            {
                // Columns are paired by position, not name: matrix column 2 binds to data table
                // column 2, so both must list columns in the same order and the table needs at
                // least as many columns as the matrix.
                m.Columns.Item(col).DataBind.Bind(dt.UniqueID, dt.Columns.Item(col).Name);
            }
        }
        
        /// <summary>
        /// Releases an object
        /// </summary>
        /// <param name="i">the item to release</param>
        public static void ReleaseComObject(Item i)
        {
            log.Debug("ReleaseComObject");
            // The cast routes the call to the object overload rather than back into this one.
            ReleaseComObject((object)i);
        }

        /// <summary>
        /// Releases an object
        /// </summary>
        /// <param name="i">the object to release</param>
        public static void ReleaseComObject(object i)
        {
            log.Debug("ReleaseComObject");
            if (i != null)
            {
                // Marshal.ReleaseComObject throws for objects that are not COM wrappers, so plain
                // .NET objects and null are skipped.
                if (Marshal.IsComObject(i))
                {
                    Marshal.ReleaseComObject(i);
                    // This clears only the local parameter; the caller's reference still points at
                    // the released wrapper and must not be used again.
                    i = null;
                }
            }
        }
        
        /// <summary>
        /// A method to set the value of a text column inside a matrix
        /// </summary>
        /// <param name="m">The matrix to work on</param>
        /// <param name="Column">The column Name or UID</param>
        /// <param name="Row">The row index</param>
        /// <param name="Value">The value to set</param>
        public static void SetMatrixTextColumnValue(Matrix m, string Column, int Row, string Value)
        {
            log.Debug("SetMatrixTextColumnValue");
            ((EditText)m.Columns.Item(Column).Cells.Item(Row).Specific).Value = Value;
        }
    }
}
