/*
 * Represents one row of the locales user-defined table and writes it through the SAPbobsCOM
 * UserTable API. Add takes a fresh Code from the sequence helper, refuses a key that already
 * exists, fills the fields and inserts the row. Remove and Update both require Code to match an
 * existing row. Each method fetches the UserTable by its prefixed name and releases that COM
 * object in finally, whether it succeeds or fails. A non-zero return code from the API is turned
 * into an exception carrying the company's last error description. Enabled, ShortName and Changed
 * are not written by any of these methods.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    public class PortalLanguage
    {
        /// <summary>
        /// Base table name only; every method passes it through GetUDTPrefix before use.
        /// </summary>
        private static string TABLE_NAME = "ZEDS_LOCALES";
        public bool Enabled { get; set; }
        public string WebLanguage { get; set; }
        public string ISOCode { get; set; }
        public string B1Language { get; set; }
        //UDT fields
        public string Code { get; set; } //seq
        public string ShortName { get; set; }
        public bool Changed { get; set; }




        public bool Add(Company oCompany)
        {
            // Assigns Code from the sequence before the key check, so any Code the caller set
            // beforehand is replaced.
            var ss = GetNextCode();
            SAPbobsCOM.UserTable uTable = oCompany.UserTables.Item(UDTComplianceHelper.GetUDTPrefix(TABLE_NAME));
            try
            {
                // Guards against a sequence value that already exists as a row key, failing
                // instead of overwriting that row.
                if (uTable.GetByKey(Code)) throw new Exception("UDT Key already exists.");
                uTable.Code = Code;
                // The row Name and the U_B1Language field both take B1Language, as Update
                // writes to that field.
                uTable.Name = B1Language;
                uTable.UserFields.Fields.Item("U_IsoCode").Value = ISOCode;
                uTable.UserFields.Fields.Item("U_B1Language").Value = B1Language;
                uTable.UserFields.Fields.Item("U_LanguageName").Value = WebLanguage;

                // The API returns 0 on success; any other value means the insert failed.
                int retVal = uTable.Add();
                if (retVal != 0)
                {
                    throw new Exception("Error adding UDT record: " + oCompany.GetLastErrorDescription());
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after the return and after any throw, so the COM table object is released
                // on every path.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uTable);
                uTable = null;
            }
        }

        public bool Remove(Company oCompany)
        {
            SAPbobsCOM.UserTable uTable = oCompany.UserTables.Item(UDTComplianceHelper.GetUDTPrefix(TABLE_NAME));
            try
            {
                // Code must already hold the key of an existing row, for example one loaded
                // earlier or set after Add.
                if (!uTable.GetByKey(Code)) throw new Exception("UDT Key does not exist.");
                int retVal = uTable.Remove();
                if (retVal != 0)
                {
                    throw new Exception("Error removing UDT record: " + oCompany.GetLastErrorDescription());
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uTable);
                uTable = null;
            }
        }

        public bool Update(Company oCompany)
        {
            SAPbobsCOM.UserTable uTable = oCompany.UserTables.Item(UDTComplianceHelper.GetUDTPrefix(TABLE_NAME));
            try
            {
                // Only the three user fields change; the row Name set by Add to B1Language is not
                // updated here.
                if (!uTable.GetByKey(Code)) throw new Exception("UDT Key not found.");
                uTable.UserFields.Fields.Item("U_IsoCode").Value = ISOCode;
                uTable.UserFields.Fields.Item("U_B1Language").Value = B1Language;
                uTable.UserFields.Fields.Item("U_LanguageName").Value = WebLanguage;

                int retVal = uTable.Update();
                if (retVal != 0)
                {
                    throw new Exception("Error updating UDT record: " + oCompany.GetLastErrorDescription());
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uTable);
                uTable = null;
            }
        }

        private string GetNextCode()
        {
            //Sequences are now tied to tables
            Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix("ZEDS_LOCALES")).ToString();
            return Code;
        }
    }
}
