/*
 * Three landed-cost data-interface kinds set by declaration order: lcsLandedCost 0,
 * lcsLandedCostsParams 1 and lcsLandedCostParams 2.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("9172E20C-EE6E-49DE-A3ED-B1A1BFE5DC10"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.LandedCostsServiceDataInterfaces")]
    public enum LandedCostsServiceDataInterfaces
    {
        lcsLandedCost,
        lcsLandedCostsParams,
        lcsLandedCostParams
    }
}
