/*
 * A yes/no pair where tNO = 0 and tYES = 1, so default values read as tNO.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("2BB4DFED-2B33-5CE2-F4A8-A4335A82E224"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoYesNoEnum")]
    public enum BoYesNoEnum
    {
        tNO,
        tYES
    }
}
