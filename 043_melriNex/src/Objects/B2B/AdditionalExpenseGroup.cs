/*
 * Wraps one row of the additional expense group user table and adds, updates or deletes it through
 * the SAP Business One DI API UserTable object. Each method fetches the table object from the
 * company and returns true on success. On failure it returns false and leaves a reason in Message.
 * The COM object is released in a finally block, so every return path frees it.
 */
using System.Collections.Generic;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseGroup
    {
        public const string B1TABLENAME = "ZEDS_ADDEXPGRP";
        public const string B1FIELDNAME_CODE = "Code";
        public const string B1FIELDNAME_GROUPNAME = "U_Name";
        public const string QUERYFIELDNAME_COUNT = "GroupCount";

        /// <summary>
        /// Set only on failure paths, so after a successful call it still holds the text of any
        /// earlier failure.
        /// </summary>
        private string _message;

        //Normal Properties
        public string GroupCode { get; set; }
        public string GroupName { get; set; }
        public int GroupCount { get; set; }

        //Helper Properties
        public string Message
        {
            get { return _message; }
        }

        /// <summary>
        /// Fails if a row already exists under the key GroupCode. Otherwise the new row gets Code
        /// and Name from the table's next sequence number and the group name in its user field.
        /// </summary>
        public bool AddToB1(SAPbobsCOM.Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);
            
            try
            {
                //Check for a duplicate in B1
                if (udt.GetByKey(this.GroupCode))
                {
                    _message = "Record already exists: " + this.GroupName;
                    return false;
                }

                //Use number series to get our next Code number
                udt.Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLENAME)).ToString();
                udt.Name = udt.Code;
                udt.UserFields.Fields.Item(B1FIELDNAME_GROUPNAME).Value = this.GroupName;
                // The DI API returns 0 on success; any other result leaves the company's last
                // error description in Message.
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
                // Runs on every exit, including the early returns for a duplicate or missing row.
                if (udt != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }

        public bool DeleteFromB1(SAPbobsCOM.Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);

            try
            {
                // Both delete and update look the row up by GroupCode and report a missing row by
                // its GroupName.
                if (!udt.GetByKey(GroupCode))
                {
                    _message = "Record does not exist: " + this.GroupName;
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
                if (udt != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }

        public bool UpdateToB1(SAPbobsCOM.Company company)
        {
            SAPbobsCOM.UserTable udt = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME);
            
            try
            {
                if (!udt.GetByKey(this.GroupCode))
                {
                    _message = "Record does not exist: " + this.GroupName;
                    return false;
                }
                
                // Only the name field is rewritten; the key stays the same.
                udt.UserFields.Fields.Item(B1FIELDNAME_GROUPNAME).Value = this.GroupName;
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
                if (udt != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }
    }
}
