/*
 * Five field data types, from db_Alpha = 0 through db_Float = 4, numbered in the order they are
 * declared.
 */
namespace SAPbobsCOM
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("D4CEAC7F-8997-4B65-BD02-0EB424C424F4"), TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.BoFieldTypes")]
    public enum BoFieldTypes
    {
        db_Alpha,
        db_Memo,
        db_Numeric,
        db_Date,
        db_Float
    }
}
