/*
 * Six activities-service data-interface kinds, valued 0 to 5 in declaration order.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid and TypeIdentifier attributes tie this enum to the same-named type in the COM
    /// library.
    /// </summary>
    [Guid("4037041E-62DC-4A45-91C3-03799E068F8D"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.ActivitiesServiceDataInterfaces")]
    public enum ActivitiesServiceDataInterfaces
    {
        asActivity,
        asActivitiesParams,
        asActivityParams,
        asActivityInstancesParams,
        asActivityInstanceParams,
        asActivityInstancesListParams
    }
}
