/*
 * Two posting types, ecdNormal = 0 and ecdStatement = 1, so unset values mean ecdNormal.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("83B82E04-3278-4460-AED5-2D32BCB5A876"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.ECDPostingTypeEnum")]
    public enum ECDPostingTypeEnum
    {
        ecdNormal,
        ecdStatement
    }
}
