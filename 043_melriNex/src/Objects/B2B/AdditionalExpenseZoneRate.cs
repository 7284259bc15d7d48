/*
 * Stores and deletes rows in a SAP Business One user table, each pairing a rate code with a zone
 * code. Adding takes a new key from a sequence helper and writes both codes as user fields.
 * Deleting works either by row key or by first finding the key for a rate and zone pair. Each
 * operation returns false on failure and puts the reason in Message, which is never cleared on
 * success.
 */
using System;
using System.Collections.Generic;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseZoneRate
    {
        private string _message = "";
        public const string B1TABLENAME = "ZEDS_ADDEXPZONERATE";
        public const string B1FIELDNAME_RATE = "U_Rate";
        public const string B1FIELDNAME_ZONE = "U_Zone";

        public string RateCode { get; set; }
        public string ZoneCode { get; set; }
        public string Code { get; set; }

        public string Message
        {
            get { return _message; }
        }

        public bool AddToB1(SAPbobsCOM.Company company, string RateCode, string ZoneCode)
        {
            SAPbobsCOM.UserTable oTable = company.UserTables.Item(B1TABLENAME);
            // The generated key is stored on this instance and used as both Code and Name of the
            // new row.
            // A failed key request is returned like a failed add, so the caller removes the rate
            // it has just written.
            try
            {
                this.Code = melriNex.Helpers.SequenceHelper.GetNextKey(B1TABLENAME);
            }
            catch (InvalidOperationException ex)
            {
                this._message = ex.Message;
                return false;
            }
            oTable.Code = this.Code;
            oTable.Name = this.Code;
            // These parameters hide the RateCode and ZoneCode properties, so the properties are
            // not set here.
            oTable.UserFields.Fields.Item(B1FIELDNAME_RATE).Value = RateCode;
            oTable.UserFields.Fields.Item(B1FIELDNAME_ZONE).Value = ZoneCode;
            // A return of 0 means success; Code stays set on this instance even when the add
            // fails.
            int ret = oTable.Add();
            if (ret != 0)
            {
                this._message = company.GetLastErrorDescription();
                return false;
            }
            return true;
        }

        public bool RemoveFromB1(SAPbobsCOM.Company company, string Code)
        {
            SAPbobsCOM.UserTable oTable = company.UserTables.Item(B1TABLENAME);
            // GetByKey moves the table object onto the row, and Remove then deletes that row.
            if (oTable.GetByKey(Code))
            {
                int ret = oTable.Remove();
                if (ret != 0)
                {
                    this._message = company.GetLastErrorDescription();
                    return false;
                }
                return true;
            }
            else
            {
                this._message = "Code in table not found.";
                return false;
            }
        }

        public bool RemoveFromB1(SAPbobsCOM.Company company, string RateCode, string ZoneCode)
        {
            SAPbobsCOM.Recordset rS = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // Doubling single quotes escapes them inside the SQL literal, for example a'b
                // becomes a''b; a null code becomes an empty string.
                string safeRate = (RateCode ?? "").Replace("'", "''");
                string safeZone = (ZoneCode ?? "").Replace("'", "''");
                rS.DoQuery("SELECT Code FROM [@" + B1TABLENAME + "] WHERE " + B1FIELDNAME_RATE + " = '" + safeRate + "' AND " + B1FIELDNAME_ZONE + " = '" + safeZone + "'");
                // Only the first matching row is removed, and when no row matches the method
                // returns false without setting Message.
                if (rS.RecordCount > 0)
                {
                    return RemoveFromB1(company, rS.Fields.Item(0).Value.ToString());
                }
                return false;
            }
            finally
            {
                // Runs even when the query throws, so the COM recordset is always released.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(rS);
                rS = null;
            }
        }


    }
}
