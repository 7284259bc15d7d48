/*
 * Four inventory-posting data-interface kinds numbered 0 to 3, with ipsInventoryPostingCopyOption
 * last at 3, so appending a member after it leaves the existing values unchanged.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("B4D7109B-C023-4AEC-9556-A905DD1EBF06"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.InventoryPostingsServiceDataInterfaces")]
    public enum InventoryPostingsServiceDataInterfaces
    {
        ipsInventoryPosting,
        ipsInventoryPostingParamsCollection,
        ipsInventoryPostingParams,
        ipsInventoryPostingCopyOption
    }
}
