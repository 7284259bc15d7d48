/*
 * Five general-service data-interface kinds valued 0 to 4: collection 0, data 1, collection params
 * 2, data params 3 and invoke params 4.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3B61D6C1-5943-486C-8116-435F2544D465"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.GeneralServiceDataInterfaces")]
    public enum GeneralServiceDataInterfaces
    {
        gsGeneralDataCollection,
        gsGeneralData,
        gsGeneralCollectionParams,
        gsGeneralDataParams,
        gsInvokeParams
    }
}
