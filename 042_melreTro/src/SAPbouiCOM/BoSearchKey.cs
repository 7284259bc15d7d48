using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Search Key
    /// </summary>
    [Guid("2EC81AA9-90B4-48DA-8ECB-A1831B9B45D4")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoSearchKey")]
    public enum BoSearchKey
    {
        /// <summary>
        /// Search by value
        /// </summary>
        psk_ByValue,

        /// <summary>
        /// Search by description
        /// </summary>
        psk_ByDescription,

        /// <summary>
        /// Search by position
        /// </summary>
        psk_Index,
    }
}
