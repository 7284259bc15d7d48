/*
 * Keeps zone records and their region child rows in SAP Business One user tables in step with an
 * in-memory object. LoadByKey fills the zone's fields and then runs a resource query for its
 * regions. AddToB1, UpdateToB1 and DeleteFromB1 first check the zone row by Code, write or remove
 * it, and only then cascade to each AdditionalExpenseZoneRegion in the list. Any failure sets
 * Message and returns false; the COM UserTable is released in finally blocks.
 */
using System;
using SAPbobsCOM;
using melriNex.Helpers;
using System.Collections.Generic;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseZone
    {

        #region Constants
        public const string B1TABLENAME = "ZEDS_ADDEXPZONE";
        public const string B1FIELDNAME_NAME = "U_Name";
        public const string B1FIELDNAME_COUNTRY = "U_Country";
        public const string B1FIELDNAME_ACTIVE = "U_Active";
        #endregion

        #region Private Variablees
        private string _message;
        private List<AdditionalExpenseZoneRegion> _regions;
        #endregion

        #region Properties
        public string Code { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Holds the text from the last failed call; a later successful call does not clear it.
        /// </summary>
        public string Message { get { return _message; } }
        public List<AdditionalExpenseZoneRegion> Regions
        { 
            get 
            {
                // Created on first read so callers can add regions to a new zone; until then
                // _regions stays null, which AddToB1, UpdateToB1 and DeleteFromB1 test for.
                if (_regions == null) _regions = new List<AdditionalExpenseZoneRegion>();
                return _regions;
            } 
        }

        #endregion

        #region Public Methods
        public bool LoadByKey(string Code, Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            if (!B1zone.GetByKey(Code))
            {
                _message = "Unable to locate Zone with Id " + Code;
                return false;
            }

            this.Code = B1zone.Code;
            this.Name = B1zone.UserFields.Fields.Item(B1FIELDNAME_NAME).Value.ToString();
            this.Country = B1zone.UserFields.Fields.Item(B1FIELDNAME_COUNTRY).Value.ToString();
            // Only an exact "Y" counts as active; "N", empty or any other value gives false,
            // matching the Y/N written on save.
            this.Active = B1zone.UserFields.Fields.Item(B1FIELDNAME_ACTIVE).Value.ToString() == "Y";
            LoadRegions(company);
            return true;
        }

        private void LoadRegions(Company company)
        {
            Recordset rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                _regions = new List<AdditionalExpenseZoneRegion>();
                // The query text is picked from resources, with a separate variant when the
                // company database runs on HANA.
                string query = QueryHelper.GetResourceQuery("SQL_GetAddExpZoneRegions", company.DbServerType == BoDataServerTypes.dst_HANADB);
                // Single quotes in Code are doubled before it is formatted into the query, so a
                // Code of O'Neil becomes O''Neil; a null Code is passed as null, which
                // String.Format renders as an empty string.
                rs.DoQuery(String.Format(query, Code == null ? null : Code.Replace("'", "''")));
                while (!rs.EoF)
                {
                    // Zone is set from this zone's Code, and RegionDesc comes from a query column
                    // rather than from the region table's own fields.
                    _regions.Add(new AdditionalExpenseZoneRegion()
                    {
                        Code = rs.Fields.Item("Code").Value.ToString(),
                        Zone = Code,
                        Region = rs.Fields.Item("U_Region").Value.ToString(),
                        RegionDesc = rs.Fields.Item("RegionDesc").Value.ToString()
                    });
                    rs.MoveNext();
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
            }
        }

        public bool AddToB1(Company company)
        {
            UserTable zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                // Refuses to add when a row already has the current Code, so calling AddToB1 twice
                // on the same loaded object fails the second time.
                if (zone.GetByKey(Code))
                {
                    _message = "Record already exists: " + Name;
                    return false;
                }

                // The key is the next number from a sequence whose prefix is derived from the
                // table name; Name is set to the same value.
                zone.Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLENAME)).ToString();
                // Copied back so the regions below can be stamped with the new key.
                Code = zone.Code;

                zone.Name = zone.Code;
                zone.UserFields.Fields.Item(B1FIELDNAME_NAME).Value = Name;
                zone.UserFields.Fields.Item(B1FIELDNAME_COUNTRY).Value = Country;
                zone.UserFields.Fields.Item(B1FIELDNAME_ACTIVE).Value = Active ? "Y" : "N";
                int retVal = zone.Add();

                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                // Regions are written only after the zone row is added, so a failed zone add
                // leaves no orphan region rows; the method's result reflects only the zone row.
                if (_regions != null)
                {
                    _regions.ForEach(x => 
                    {
                        // Each region gets the newly generated zone Code, overwriting any Zone it
                        // had.
                        x.Zone = Code;
                        x.AddToB1(company); 
                    });
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(zone);
            }
        }

        public bool UpdateToB1(Company company)
        {
            UserTable zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                if (!zone.GetByKey(Code))
                {
                    _message = "Record does not exist: " + Name;
                    return false;
                }

                zone.UserFields.Fields.Item(B1FIELDNAME_NAME).Value = Name;
                zone.UserFields.Fields.Item(B1FIELDNAME_COUNTRY).Value = Country;
                zone.UserFields.Fields.Item(B1FIELDNAME_ACTIVE).Value = Active ? "Y" : "N";

                int retVal = zone.Update();

                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                if (_regions != null)
                {
                    _regions.ForEach(x =>
                    {
                        // A region with a Code is treated as already stored and updated; one
                        // without is treated as new and added.
                        if (!String.IsNullOrEmpty(x.Code))
                        {
                            x.UpdateToB1(company);
                        }
                        else
                        {
                            // An existing Zone value is kept; only an empty one is filled with
                            // this zone's Code.
                            if (String.IsNullOrEmpty(x.Zone)) x.Zone = Code;
                            x.AddToB1(company); 
                        }
                    });
                }

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(zone);
            }
        }

        /// <summary>
        /// Regions are taken from the Regions list as it was loaded, not re-queried. If _regions
        /// was never created, the regions are read from the database before the zone row is removed.
        /// </summary>
        public bool DeleteFromB1(Company company)
        {
            UserTable B1zone = company.UserTables.Item(B1TABLENAME);
            try
            {
                if (!B1zone.GetByKey(Code))
                {
                    _message = "Unable to locate Zone record with Id " + Code;
                    return false;
                }

                if (_regions == null) LoadRegions(company);

                // The zone row is removed before its regions, so a failed removal leaves the
                // regions untouched.
                int retVal = B1zone.Remove();
                if (retVal != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }

                _regions.ForEach(x => 
                {
                    x.RemoveFromB1(company);
                });

                return true;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(B1zone);
            }
        }

        /// <summary>
        /// Loading first fills the region list from the database, so the instance delete removes
        /// the regions currently stored for that Code; false is returned if either the load or the
        /// delete fails.
        /// </summary>
        public static bool DeleteFromB1(Company company, string Code)
        {
            AdditionalExpenseZone zone = new AdditionalExpenseZone();
            if (zone.LoadByKey(Code, company))
            {
                if (zone.DeleteFromB1(company))
                {
                    return true; 
                }
            }

            return false;
        }

        #endregion
    }
}
