/*
 * Two object types with explicit values 1 and 3, so default(BoUDOObjType) is 0, which names
 * neither member.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("054F484C-9381-48F6-9A04-D38496798218"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoUDOObjType")]
    public enum BoUDOObjType
    {
        boud_MasterData = 1,
        boud_Document = 3
    }
}
