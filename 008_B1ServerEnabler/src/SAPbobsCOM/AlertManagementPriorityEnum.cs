/*
 * Three alert priorities valued 0, 1 and 2, so atp_Low compares lowest and atp_High highest.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("67693F9D-3E8B-4209-BE3C-38BA19349C66"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.AlertManagementPriorityEnum")]
    public enum AlertManagementPriorityEnum
    {
        atp_Low,
        atp_Normal,
        atp_High
    }
}
