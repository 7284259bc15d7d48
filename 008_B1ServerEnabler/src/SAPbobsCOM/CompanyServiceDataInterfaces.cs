/*
 * Sixteen company-service data-interface kinds numbered 0 to 15 in declaration order, so each
 * member's value is its position in the list.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3ABEC889-E41B-4602-84C7-A3F2CBF75E03"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.CompanyServiceDataInterfaces")]
    public enum CompanyServiceDataInterfaces
    {
        csdiCompanyInfo,
        csdiAdminInfo,
        csdiPeriodCategory,
        csdiPeriodCategoryParams,
        csdiFinancePeriod,
        csdiFinancePeriods,
        csdiFinancePeriodParams,
        csdiBlob,
        csdiBlobParams,
        csdiPathAdmin,
        csdiUserLicenseParams,
        csdiDecimalData,
        csdiItemPriceParams,
        csdiItemPriceReturnParams,
        /// <summary>
        /// csdiAdvancedGLAccountParams is 14, and its return-params partner below is 15, the last
        /// value.
        /// </summary>
        csdiAdvancedGLAccountParams,
        csdiAdvancedGLAccountReturnParams
    }
}
