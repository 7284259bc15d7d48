/*
 * Reads and writes one row of the ZEDS_ADDEXPPROVIDER user-defined table through the SAP Business
 * One DI API. LoadByKey copies a row into the properties and looks up ProviderName in the
 * provider-type table. AddToB1 and UpdateToB1 write the properties back, and the static
 * RemoveFromB1 deletes a row by key. Definition is kept as JSON text in a user field and
 * round-trips through Json.NET. Each method gets its UserTable COM objects from company.UserTables
 * and releases them in a finally block.
 */
using Newtonsoft.Json;
using SAPbobsCOM;
using System;
using System.Runtime.InteropServices;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseProvider
    {
        /// <summary>
        /// Main table for these records; Code is its key.
        /// </summary>
        public const string B1TABLENAME_RTCARRIERS = "ZEDS_ADDEXPPROVIDER";
        /// <summary>
        /// Lookup table keyed by the value held in U_Type; its Name column fills ProviderName.
        /// </summary>
        public const string B1TABLENAME_PROVIDERS = "ZEDS_ADDEXPPROVTYPE";

        public const string B1FIELD_NAME = "Name";
        public const string B1FIELD_PROVIDERTYPE = "U_Type";
        public const string B1FIELD_DEFINITION = "U_Definition";
        public const string B1FIELD_ENABLED = "U_Active";

        /// <summary>
        /// Holds the text of the last failure. Add and Update clear it first, but LoadByKey does
        /// not, so after a successful load it still holds any earlier message.
        /// </summary>
        private string _message;
        
        public string Code { get; set; }
        
        public string Name { get; set; }
        
        public string Provider { get; set; }
        
        public string ProviderName { get; set; }
        
        public AdditionalExpenseProviderDefinition Definition { get; set; }
        
        /// <summary>
        /// Stored as "Y" or "N"; on load, any value other than exactly "Y" becomes false.
        /// </summary>
        public bool Enabled { get; set; }
        
        public string Message => _message;

        /// <summary>
        /// Returns false if the key is not found, or if U_Type is non-empty but has no matching
        /// provider row. In that second case Code, Name and Provider have already been overwritten
        /// from the found row.
        /// </summary>
        public bool LoadByKey(SAPbobsCOM.Company company, string Code)
        {
            var tableCarrier = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME_RTCARRIERS);
            var tableProviders = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME_PROVIDERS);

            try 
            {                  
                if (!tableCarrier.GetByKey(Code))
                {
                    _message = $"Unable to locate Realtime Carrier record {Code}.";
                    return false;
                }
                this.Code = tableCarrier.Code;
                this.Name = tableCarrier.Name;
                this.Provider = tableCarrier.UserFields.Fields.Item(B1FIELD_PROVIDERTYPE).Value.ToString();
                // Cleared first so that a blank U_Type gives an empty name rather than a value
                // from an earlier load.
                this.ProviderName = "";
                if (!string.IsNullOrEmpty(this.Provider))
                {
                    if (!tableProviders.GetByKey(this.Provider))
                    {
                        _message = $"Unable to locate Shipping Provider record {this.Provider}.";
                        return false;
                    }
                    this.ProviderName = tableProviders.Name;
                }

                this.Enabled = tableCarrier.UserFields.Fields.Item(B1FIELD_ENABLED).Value.ToString() == "Y";

                // Replaces the whole Definition object with one built from the JSON text in
                // U_Definition.
                this.Definition = JsonConvert.DeserializeObject<AdditionalExpenseProviderDefinition>(tableCarrier.UserFields.Fields.Item(B1FIELD_DEFINITION).Value.ToString());
                return true;
            } 
            finally
            {
                // The COM objects are released explicitly so the DI API handles do not wait for
                // garbage collection.
                if (tableCarrier != null)
                {
                    Marshal.ReleaseComObject(tableCarrier);
                    tableCarrier = null;
                }
                if (tableProviders != null)
                {
                    Marshal.ReleaseComObject(tableProviders);
                    tableCarrier = null;
                }            
            }
        }

        public bool AddToB1(SAPbobsCOM.Company company)
        {
            _message = "";
            var table = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME_RTCARRIERS);
            try
            {
                // Overwrites any Code the caller set with the next number from the sequence
                // helper. If the add then fails, Code still holds that generated value.
                this.Code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLENAME_RTCARRIERS)).ToString();

                table.Code = this.Code;
                table.Name = this.Name;
                table.UserFields.Fields.Item(B1FIELD_PROVIDERTYPE).Value = this.Provider;
                table.UserFields.Fields.Item(B1FIELD_ENABLED).Value = this.Enabled ? "Y" : "N";
                table.UserFields.Fields.Item(B1FIELD_DEFINITION).Value = JsonConvert.SerializeObject(this.Definition);

                // The DI API returns 0 on success; any other value means failure, and the reason
                // is read from the company's last error.
                int result = table.Add();
                if (result != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _message = $"Error deleting carrier record: {ex.Message}";
                return false;
            }
            finally { if (table != null) Marshal.ReleaseComObject(table); }
        }

        /// <summary>
        /// Code must name an existing row. Name, U_Type, U_Active and U_Definition are overwritten
        /// from the properties, and the key itself is left unchanged.
        /// </summary>
        public bool UpdateToB1(SAPbobsCOM.Company company)
        {
            _message = "";
            var table = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME_RTCARRIERS);
            try
            {
                if (!table.GetByKey(this.Code))
                {
                    _message = $"Unable to locate Provider record.";
                    return false;
                }

                table.Name = this.Name;
                table.UserFields.Fields.Item(B1FIELD_PROVIDERTYPE).Value = this.Provider;
                table.UserFields.Fields.Item(B1FIELD_ENABLED).Value = this.Enabled ? "Y" : "N";
                table.UserFields.Fields.Item(B1FIELD_DEFINITION).Value = JsonConvert.SerializeObject(this.Definition);

                int result = table.Update();
                if (result != 0)
                {
                    _message = company.GetLastErrorDescription();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _message = $"Error deleting carrier record: {ex.Message}";
                return false;
            }
            finally { if (table != null) Marshal.ReleaseComObject(table); }
        }

        /// <summary>
        /// Static so a row can be deleted by key without loading it first; because there is no
        /// instance Message, it reports through the out parameter.
        /// </summary>
        public static bool RemoveFromB1(SAPbobsCOM.Company company, string CarrierCode, out string Message)
        {
            Message = "";
            var table = (SAPbobsCOM.UserTable)company.UserTables.Item(B1TABLENAME_RTCARRIERS);
            try
            {
                if (!table.GetByKey(CarrierCode))
                {
                    Message = $"Unable to locate carrier record {CarrierCode}";
                    return false;
                }

                // Removes the row located by GetByKey above; a nonzero result is turned into the
                // company's last error description.
                int result = table.Remove();
                if (result != 0)
                {
                    Message = company.GetLastErrorDescription();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Message = $"Error deleting carrier record: {ex.Message}";
                return false;
            }
            finally { if (table != null) Marshal.ReleaseComObject(table); }
        }
    }
}
