/*
 * Three inventory-counting data-interface kinds valued 0 to 2, with the params collection at 1
 * placed before the single params entry at 2.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("B84947AA-0C04-4B0D-A7FA-2758F85F127E"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.InventoryCountingsServiceDataInterfaces")]
    public enum InventoryCountingsServiceDataInterfaces
    {
        icsInventoryCounting,
        icsInventoryCountingParamsCollection,
        icsInventoryCountingParams
    }
}
