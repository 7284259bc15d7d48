/*
 * Four XML export modes with explicit values 0 to 3, so xet_AllNodes = 0 is what an unset field
 * holds.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("F3FFE9B6-15DF-4D51-A122-E025B6DE9B16"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoXmlExportTypes")]
    public enum BoXmlExportTypes
    {
        xet_AllNodes = 0,
        xet_ValidNodesOnly = 1,
        xet_NodesAsProperties = 2,
        xet_ExportImportMode = 3
    }
}
