using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Matrix Order type
    /// </summary>
    [Guid("755E99FB-6675-4C20-A01E-57AEB6E677FB")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoOrderType")]
    public enum BoOrderType
    {
        /// <summary>
        /// Order of selection (like the Contract form).
        /// </summary>
        ot_SelectionOrder,

        /// <summary>
        /// Order of rows
        /// </summary>
        ot_RowOrder,

        /// <summary>
        /// No order
        /// </summary>
        ot_NONE,
    }
}
