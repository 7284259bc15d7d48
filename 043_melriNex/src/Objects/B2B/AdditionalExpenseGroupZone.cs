/*
 * Maps one row of the table linking an additional expense group to a zone, and loads, adds,
 * updates or deletes it through the SAP Business One DI API. The instance methods work on a single
 * row keyed by Code: AddToB1 assigns that key and copies it back, while LoadByKey, UpdateToB1 and
 * DeleteFromB1 look it up. Two static helpers delete rows, one by Code and one by a group and zone
 * pair. The second queries the table with SQL and then deletes through the instance methods.
 * Failures return false with the reason in Message.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseGroupZone
    {
        /// <summary>
        /// The SQL in DeleteFromB1ByGroupAndZoneCode names this table and its fields literally, so
        /// a rename has to change both places.
        /// </summary>
        public const string B1TABLENAME = "ZEDS_ADDEXPGRPZONE";
        public const string B1FIELDNAME_GROUPCODE = "U_GroupCode";
        public const string B1FIELDNAME_ZONECODE = "U_ZoneCode";

        private string _message;

        //Normal Properties
        public string Code { get; set; }
        public string GroupCode { get; set; }
        public string ZoneCode { get; set; }

        public string Message
        {
            get { return _message; }
        }

        /// <summary>
        /// The parameter Code hides the property, hence this.Code for the assignments. On a miss
        /// the properties keep their old values.
        /// </summary>
        public bool LoadByKey(string Code, Company company)
        {
            UserTable udt = (UserTable)company.UserTables.Item(B1TABLENAME);
            if (!udt.GetByKey(Code))
            {
                this._message = "Unable to locate Zone with Id " + Code; 
                return false;
            }
            else
            {
                this.Code = udt.Code;
                this.GroupCode = udt.UserFields.Fields.Item(B1FIELDNAME_GROUPCODE).Value.ToString();
                this.ZoneCode = udt.UserFields.Fields.Item(B1FIELDNAME_ZONECODE).Value.ToString();
                return true;
            }
        }

        public bool AddToB1(Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);

            try
            {
                udt.Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLENAME)).ToString();
                // Copying the key back lets a later UpdateToB1 or DeleteFromB1 on this instance
                // find the new row.
                this.Code = udt.Code;
                udt.Name = udt.Code;
                udt.UserFields.Fields.Item(B1FIELDNAME_GROUPCODE).Value = this.GroupCode;
                udt.UserFields.Fields.Item(B1FIELDNAME_ZONECODE).Value = this.ZoneCode;
                int result = udt.Add();
                if (result != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
            }
        }

        public bool UpdateToB1(Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);

            try
            {
                // Looks up by Code, not by the group and zone pair, so Code must come from
                // LoadByKey or AddToB1.
                if (!udt.GetByKey(this.Code))
                {
                    _message = "Record does not exist: " + this.Code;
                    return false;
                }

                udt.UserFields.Fields.Item(B1FIELDNAME_GROUPCODE).Value = this.GroupCode;
                udt.UserFields.Fields.Item(B1FIELDNAME_ZONECODE).Value = this.ZoneCode;
                int result = udt.Update();
                if (result != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
            }
        }

        public bool DeleteFromB1(Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);

            try
            {
                if (!udt.GetByKey(this.Code))
                {
                    this._message = "Unable to locate Zone record with Id " + Code;
                    return false;
                }

                int result = udt.Remove();
                if (result != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
            }
        }

        public static bool DeleteFromB1(Company company, string Code)
        {
            // The temporary instance is discarded, so its failure message is not returned to the
            // caller.
            AdditionalExpenseGroupZone groupZone = new AdditionalExpenseGroupZone() { Code = Code };
            if (groupZone.DeleteFromB1(company))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Zone comes before group in the parameters, the reverse of the column order in the query.
        /// </summary>
        public static bool DeleteFromB1ByGroupAndZoneCode(Company company, string ZoneCode, string GroupCode)
        {
            SAPbobsCOM.Recordset oRecordSet = (SAPbobsCOM.Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Doubling single quotes keeps the values inside the SQL string literals. A null
            // becomes an empty string, which matches rows whose field is empty.
            string safeGroupCode = (GroupCode ?? string.Empty).Replace("'", "''");
            string safeZoneCode = (ZoneCode ?? string.Empty).Replace("'", "''");
            oRecordSet.DoQuery("SELECT \"Code\" FROM \"@ZEDS_ADDEXPGRPZONE\" WHERE \"U_GroupCode\" = '" + safeGroupCode + "' AND \"U_ZoneCode\" = '" + safeZoneCode + "'");

            if (oRecordSet.RecordCount != 0)
            {
                while (!oRecordSet.EoF)
                {
                    AdditionalExpenseGroupZone groupZone = new AdditionalExpenseGroupZone();
                    // The method returns at the first row that loads: true if its delete
                    // succeeded, false if not. With three matching rows, only the first is
                    // removed. Rows that fail to load are skipped.
                    if (groupZone.LoadByKey(oRecordSet.Fields.Item("Code").Value.ToString(), company))
                    {
                        if (groupZone.DeleteFromB1(company))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    oRecordSet.MoveNext();
                }
            }
            // Reached when no row matched or none loaded, which counts as success.
            return true;
        }
    }
}
