/*
 * Four time-sheet data-interface kinds valued 0 to 3: sheet data 0, line data collection 1, single
 * line data 2 and params 3.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("1E61C727-387F-405D-B8E7-D41F1572A5BE"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.ProjectManagementTimeSheetServiceDataInterfaces")]
    public enum ProjectManagementTimeSheetServiceDataInterfaces
    {
        pmtssPM_TimeSheetData,
        pmtssPM_TimeSheetLineDataCollection,
        pmtssPM_TimeSheetLineData,
        pmtssPM_TimeSheetParams
    }
}
