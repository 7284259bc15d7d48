using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Message box display time before autoclose
    /// </summary>
    [Guid("370D697D-3383-4AE2-B5C9-8CDD1A9296C3")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoMessageTime")]
    public enum BoMessageTime 
    {
        /// <summary>
        /// Short display time (5 seconds)
        /// </summary>
        bmt_Short = 5,

        /// <summary>
        /// Medium display time (20 seconds)
        /// </summary>
        bmt_Medium = 20,

        /// <summary>
        /// Long display time (50 seconds)
        /// </summary>
        bmt_Long = 50,
    }
}
