/*
 * Attribute that maps a property to a column name; one property may carry several.
 */
using System;

namespace B1ClientEnabler.Core.Data
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class UDTColumnAttribute : Attribute
    {
        private string _columnName;

        public string ColumnName
        {
            get
            {
                return _columnName;
            }
        }

        /// <summary>
        /// Leaves ColumnName null.
        /// </summary>
        public UDTColumnAttribute():base() { }

        public UDTColumnAttribute(string columnName)
        {
            _columnName = columnName;
        }
    }
}
