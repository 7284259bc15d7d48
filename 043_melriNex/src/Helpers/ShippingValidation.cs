/*
 * Checks whether an item has the dimension and weight data needed for realtime shipping. It first
 * runs a configuration query; if that query returns a non-zero Count, or returns no rows at all,
 * it runs a second query for the item's width, height, length, volume and weight. It returns false
 * if no row comes back or any of those values reads exactly "0". It returns true when the check is
 * turned off, and also when an exception is caught. Any error goes to the shared exception handler
 * instead of reaching the caller.
 */
using System;

namespace melriNex.Helpers
{
    public class ShippingValidation
    {
        public static bool ValidateRealtimeShipping(string itemCode, SAPbobsCOM.Company company)
        {
            string query = string.Empty;
            string width = string.Empty;
            string height = string.Empty;
            string length = string.Empty;
            string volume = string.Empty;
            string weight = string.Empty;

            SAPbobsCOM.Recordset recordSet = null;

            try
            {
                // Starting at true means a configuration query that returns no rows still leads to
                // the per-item dimension check.
                bool shippingEnabled = true;

                query = QueryHelper.GetResourceQuery("_ZEDS_RealtimeShipping_Configured", company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);

                if (string.IsNullOrEmpty(query))
                {
                    throw new Exception("Query does not exist");
                }

                recordSet = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                recordSet.DoQuery(query);
                if (recordSet.RecordCount > 0)
                {
                    // A Count of 0 turns the check off, and control then skips to the final return
                    // true.
                    shippingEnabled = Convert.ToInt32(recordSet.Fields.Item("Count").Value) > 0 ? true : false;
                }

                if (shippingEnabled)
                {
                    query = QueryHelper.GetResourceQuery("_ZEDS_RealTimeShippingValues", company.DbServerType == SAPbobsCOM.BoDataServerTypes.dst_HANADB);
                    // Single quotes in the item code are doubled before it is placed in the
                    // query's format placeholder, so O'Brien becomes O''Brien; a null item code is
                    // passed to string.Format as null.
                    query = string.Format(query, itemCode == null ? null : itemCode.Replace("'", "''"));

                    if (string.IsNullOrEmpty(query))
                    {
                        throw new Exception("Query does not exist");
                    }

                    recordSet = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                    recordSet.DoQuery(query);
                    if (recordSet.RecordCount > 0)
                    {
                        width = recordSet.Fields.Item("BWidth1").Value.ToString().Trim();
                        height = recordSet.Fields.Item("BHeight1").Value.ToString().Trim();
                        length = recordSet.Fields.Item("BLength1").Value.ToString().Trim();
                        volume = recordSet.Fields.Item("BVolume").Value.ToString().Trim();
                        weight = recordSet.Fields.Item("BWeight1").Value.ToString().Trim();

                        // Each value is trimmed and compared as text, so only the exact string "0"
                        // counts as missing; for example a width of "0" with every other value
                        // non-zero returns false.
                        return width != "0" && height != "0" && length != "0" && volume != "0" && weight != "0";
                    }
                    // No row for the item means its dimensions cannot be confirmed, so the item
                    // fails validation.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and swallowed, so control reaches return true below.
                dorneNoMenuOption.HandleException("Error loading web product form", ex);
            }
            finally
            {
                if (recordSet != null)
                {
                    // Releases the COM recordset held by the variable when the method exits, so it
                    // is not left waiting on garbage collection.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);
                }
            }
            // Reached when the configuration Count is 0, or after a caught exception.
            return true;
        }
    }
}
