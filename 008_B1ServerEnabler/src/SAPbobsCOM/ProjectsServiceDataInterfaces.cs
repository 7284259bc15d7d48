/*
 * Three project data-interface kinds set by declaration order: psProject 0, psProjectsParams 1 and
 * psProjectParams 2.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8521AC07-1CE9-4CDD-BE0F-24904534E508"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.ProjectsServiceDataInterfaces")]
    public enum ProjectsServiceDataInterfaces
    {
        psProject,
        psProjectsParams,
        psProjectParams
    }
}
