/*
 * Six table types with explicit values 0 to 5, in which master data and document are each followed
 * by their lines type.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("AA60CB2F-8722-4526-AC12-9C1B28949400"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoUTBTableType")]
    public enum BoUTBTableType
    {
        bott_NoObject = 0,
        bott_MasterData = 1,
        bott_MasterDataLines = 2,
        bott_Document = 3,
        bott_DocumentLines = 4,
        bott_NoObjectAutoIncrement = 5
    }
}
