/*
 * Maps one region assignment row in a child user table, linked to its zone through the U_Zone
 * field, and gives it load, add, update and remove operations. Each operation fetches the row by
 * Code first and refuses when the row is present for an add or absent otherwise, setting Message
 * on any failure. The zone class creates these objects from its region query and drives the add,
 * update and remove calls.
 */
using SAPbobsCOM;
using melriNex.Helpers;
using System.Collections.Generic;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseZoneRegion
    {

        #region Constants
        public const string B1TABLENAME = "ZEDS_ADDEXPZONEREG";
        public const string B1FIELDNAME_ZONE = "U_Zone";
        public const string B1FIELDNAME_REGION = "U_Region";
        /// <summary>
        /// Unlike the other two names this one has no U_ prefix; it matches the RegionDesc column
        /// read from the zone's region query.
        /// </summary>
        public const string B1FIELDNAME_REGIONDESC = "RegionDesc";
        #endregion

        #region Private Variablees
        private string _message;
        #endregion

        #region Properties
        public string Code { get; set; }
        public string Region { get; set; }
        public string Zone { get; set; }
        /// <summary>
        /// Filled only from the zone's region query; LoadByKey does not read it and AddToB1 and
        /// UpdateToB1 do not write it.
        /// </summary>
        public string RegionDesc { get; set; }
        public string Message { get { return _message; } }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets Code, Region and Zone from the table row; RegionDesc keeps whatever value it had.
        /// </summary>
        public bool LoadByKey(string Code, Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            if (!B1zone.GetByKey(Code))
            {
                _message = "Unable to locate Zone Region with Code " + Code;
                return false;
            }

            this.Code = B1zone.Code;
            Region = B1zone.UserFields.Fields.Item(B1FIELDNAME_REGION).Value.ToString();
            Zone = B1zone.UserFields.Fields.Item(B1FIELDNAME_ZONE).Value.ToString();
            return true;
        }

        public bool AddToB1(Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                if (B1zone.GetByKey(Code))
                {
                    _message = "Record already exists: " + Code;
                    return false;
                }


                // The generated key goes only to the table row and its Name; the Code property
                // keeps its earlier value, so the object does not carry the new key after the add.
                B1zone.Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLENAME)).ToString();
                B1zone.Name = B1zone.Code;
                B1zone.UserFields.Fields.Item(B1FIELDNAME_REGION).Value = Region;
                B1zone.UserFields.Fields.Item(B1FIELDNAME_ZONE).Value = Zone;

                int retVal = B1zone.Add();

                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(B1zone);
            }
        }

        public bool UpdateToB1(Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                // Update needs an existing row, so Code must hold a stored key, as set by
                // LoadByKey or by the zone's region query.
                if (!B1zone.GetByKey(Code))
                {
                    _message = "Record does not exist: " + Code;
                    return false;
                }

                B1zone.UserFields.Fields.Item(B1FIELDNAME_REGION).Value = Region;
                B1zone.UserFields.Fields.Item(B1FIELDNAME_ZONE).Value = Zone;

                int retVal = B1zone.Update();

                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(B1zone);
            }
        }

        public bool RemoveFromB1(Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                if (!B1zone.GetByKey(Code))
                {
                    _message = "Unable to locate Zone Region record with Id " + Code;
                    return false;
                }

                int retVal = B1zone.Remove();
                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(B1zone);
            }
        }

        /// <summary>
        /// Removal needs only the key, so a bare instance with Code set is enough and nothing is
        /// loaded first.
        /// </summary>
        public static bool RemoveFromB1(Company company, string Code)
        {
            AdditionalExpenseZoneRegion zoneReg = new AdditionalExpenseZoneRegion();
            zoneReg.Code = Code;
            return zoneReg.RemoveFromB1(company);
        }

        #endregion
    }
}
