/*
 * Alert frequency units run from atfi_Minutes (0) to atfi_Monthly (4), so inserting a member would
 * shift every later value.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("112076B2-839C-4A2D-93D1-8973D1E63889"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.AlertManagementFrequencyType")]
    public enum AlertManagementFrequencyType
    {
        atfi_Minutes,
        atfi_Hours,
        atfi_Days,
        atfi_Weeks,
        atfi_Monthly
    }
}
