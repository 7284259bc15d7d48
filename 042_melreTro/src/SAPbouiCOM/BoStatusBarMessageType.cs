using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Application statusbar message types
    /// </summary>
    [Guid("26433FA4-6CB5-4A57-AD75-E0AD6564EA68")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoStatusBarMessageType")]
    public enum BoStatusBarMessageType
    {
        /// <summary>
        /// None
        /// </summary>
        smt_None = -1,

        /// <summary>
        /// Warning - orange
        /// </summary>
        smt_Warning = 1,

        /// <summary>
        /// Error - red
        /// </summary>
        smt_Error = 2,

        /// <summary>
        /// Success - green
        /// </summary>
        smt_Success = 3,
    }
}
