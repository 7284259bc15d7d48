/*
 * Batch-number-detail data-interface kinds are bndsBatchNumberDetail = 0 and
 * bndsBatchNumberDetailParams = 1, and a cast from any other integer names neither member.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("BBA98EA6-8E30-4B59-83FE-924DB068F8FF"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BatchNumberDetailsServiceDataInterfaces")]
    public enum BatchNumberDetailsServiceDataInterfaces
    {
        bndsBatchNumberDetail,
        bndsBatchNumberDetailParams
    }
}
