using System;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>
    /// Table types
    /// </summary>
    [Guid("AA60CB2F-8722-4526-AC12-9C1B28949400")]
    [TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30090", "SAPbobsCOM.BoUTBTableType")]
    public enum BoUTBTableType
    {
        /// <summary>
        /// Table without Object and Auto Key
        /// </summary>
        bott_NoObject = 0,

        /// <summary>
        /// Master data table
        /// </summary>
        bott_MasterData = 1,

        /// <summary>
        /// Master data lines table
        /// </summary>
        bott_MasterDataLines = 2,

        /// <summary>
        /// Document table
        /// </summary>
        bott_Document = 3,

        /// <summary>
        /// Document lines table
        /// </summary>
        bott_DocumentLines = 4,

        /// <summary>
        /// Table without Object and Auto Increment column
        /// </summary>
        bott_NoObjectAutoIncrement = 5,
    }
}
