/*
 * Six residence number types valued 0 to 5, from rntSpanishFiscalID at 0 to rntOtherDocument at 5,
 * with declaration order fixing every value.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3E09066C-0548-4EF8-B096-FAC629B637D1"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.ResidenceNumberTypeEnum")]
    public enum ResidenceNumberTypeEnum
    {
        rntSpanishFiscalID,
        rntVATRegistrationNumber,
        rntPassport,
        rntFiscalIDIssuedbytheResidenceCountry,
        rntCertificateofFiscalResidence,
        rntOtherDocument
    }
}
