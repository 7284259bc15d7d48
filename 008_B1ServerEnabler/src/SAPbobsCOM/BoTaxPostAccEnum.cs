/*
 * Tax posting account choices, with tpa_Default = 0, so a zero-initialized field selects the
 * default member.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("C4980024-1FC8-4FBD-B939-42E2AEBBDDB7"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoTaxPostAccEnum")]
    public enum BoTaxPostAccEnum
    {
        tpa_Default,
        tpa_SalesTaxAccount,
        tpa_PurchaseTaxAccount
    }
}
