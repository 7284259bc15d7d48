/*
 * Two transaction options where wf_Commit is 0 even though it is listed second, so a default value
 * means commit.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("03CD9D32-EB3B-4BB3-B28D-195AD0B032E9"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoWfTransOpt")]
    public enum BoWfTransOpt
    {
        wf_RollBack = 1,
        wf_Commit = 0
    }
}
