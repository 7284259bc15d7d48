/*
 * Marks a property as a user-table column, optionally naming the column. BaseUDTClass reads these
 * attributes through reflection when it builds column names.
 */
using System;

namespace B1IntegrationDAL.Udts
{
    /// <summary>
    /// AllowMultiple lets one property carry several column attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class UDTColumnAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Stays null with the parameterless constructor; BaseUDTClass then falls back to the
        /// property's own name.
        /// </summary>
        private string _columnName;

        #endregion

        #region Constructors

        public UDTColumnAttribute()
        {
        }
        public UDTColumnAttribute(string columnName)
        {
            _columnName = columnName;
        }

        #endregion

        #region Business Logic

        /// <summary>
        /// Gets the Column name.
        /// </summary>
        /// <value>The name of the Column.</value>
        public string ColumnName
        {
            get { return _columnName; }
        }

        #endregion
    }
}
