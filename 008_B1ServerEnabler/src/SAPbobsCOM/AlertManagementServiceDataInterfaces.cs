/*
 * Two alert-management data-interface kinds, where declaration order sets atsdiAlertManagement to
 * 0 and atsdiAlertManagementParams to 1.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("944132CE-5D15-4EDE-8636-EC51B9605130"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.AlertManagementServiceDataInterfaces")]
    public enum AlertManagementServiceDataInterfaces
    {
        atsdiAlertManagement,
        atsdiAlertManagementParams
    }
}
