using System;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Data types of database fields
    /// </summary>
    [Guid("D4CEAC7F-8997-4B65-BD02-0EB424C424F4")]
    [TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30090", "SAPbobsCOM.BoFieldTypes")]
    public enum BoFieldTypes
    {
        /// <summary>
        /// Alphanumeric field (VARCHAR)
        /// </summary>
        db_Alpha = 0,

        /// <summary>
        /// Memo field (SQL memo)
        /// </summary>
        db_Memo,

        /// <summary>
        /// Numeric field (SMALLINT, INTEGER, REAL, DATE…)
        /// </summary>
        db_Numeric,

        /// <summary>
        /// Date field (DATETIME, SMALLDATETIME…)
        /// </summary>
        db_Date,

        /// <summary>
        /// Float field (FLOAT. NUMERIC…)
        /// </summary>
        db_Float,
    }
}
