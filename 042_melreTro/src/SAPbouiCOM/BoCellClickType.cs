using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Cell Click types
    /// </summary>
    [Guid("28104D59-F277-4A25-9C3D-CDE62E3059EC")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoCellClickType")]
    public enum BoCellClickType
    {
        /// <summary>
        /// Regular click
        /// </summary>
        ct_Regular,

        /// <summary>
        /// Double Click
        /// </summary>
        ct_Double,

        /// <summary>
        /// "Link" arrow button click
        /// </summary>
        ct_Linked,

        /// <summary>
        /// "Collapse/expand" button click
        /// </summary>
        ct_Collapsed,

        /// <summary>
        /// Right click with blocking
        /// </summary>
        ct_Right,

        /// <summary>
        /// Right click with NO blocking
        /// </summary>
        ct_RightNoBlocking,
    }
}
