using System;
using System.Text;
using System.Reflection;

namespace B1IntegrationDAL.Udts
{
    /// <summary>
    /// Our base class for <see cref="UserTableRowHeader"/> and it's child classes.
    /// </summary>
    public abstract class BaseUDTClass
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Code.
        /// </summary>
        /// <value>The Code.</value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Returns empty by default, which means column names get no prefix. Subclasses override
        /// this to bind columns to a generic object.
        /// </summary>
        virtual public string ColumnNamePrefix
        {
            get { return string.Empty; }
        }

        #endregion

        #region Business Logic

        public string GenerateInsertXML()
        {
            StringBuilder stringBuild = new StringBuilder();

            InsertUDTColumnXML(stringBuild);
            return string.Empty;
        }

        public string GenerateUpdateXML()
        {
            StringBuilder stringBuild = new StringBuilder();

            //Generate Columns
            InsertUDTColumnXML(stringBuild);
            return string.Empty;
        }

        private void InsertUDTColumnXML(StringBuilder stringBuild)
        {
            // GetProperties returns only public instance properties. Code and Name have no
            // UDTColumn attribute, so they produce no column.
            foreach (PropertyInfo info in this.GetType().GetProperties())
            {
                // GetCustomAttributes returns an empty array rather than null when a property has
                // no attribute, so the inner loop simply does nothing for it.
                var columns = info.GetCustomAttributes(typeof(UDTColumnAttribute), true);

                if (columns != null)
                {
                    object propVal = info.GetValue(this, null);

                    foreach (UDTColumnAttribute attr in columns)
                    {
                        // A null ColumnName falls back to the property name. An empty string is
                        // kept as given.
                        string columnName = attr.ColumnName == null ? info.Name : attr.ColumnName;
                        //Now apply the ColumnNamePrefix functionality if this columns is to be bound to a Generic Object
                        columnName = string.IsNullOrEmpty(ColumnNamePrefix) ? columnName : ColumnNamePrefix + "_" + columnName;

                        // For example, prefix "Emp" and a property Title with no explicit name
                        // gives "U_Emp_Title"; with no prefix it gives "U_Title".
                        columnName = "U_" + columnName;
                    }
                }
            }
        }

        public string DoInsert()
        {
            return string.Empty;
        }

        public string DoUpdate()
        {
            return string.Empty;
        }
        #endregion
    }
}
