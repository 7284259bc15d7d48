using System;
using System.Reflection;
using log4net;
using SAPbobsCOM;

namespace melreTro.Helpers
{
    public class SQLHelper
    {
        //initialize ILog to be used for logging functionality
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cached for the whole process after the first successful read; later calls never requery
        /// or reformat, even if a different company is passed.
        /// </summary>
        private static string sConnString;

        /// <summary>
        /// This method gets the SQLConnectionString from table:[@EVBERA_CONFIGRECS] 
        /// using the configuration record SQLConnectionString
        /// </summary>
        /// <param name="Company"> The current SAP Business One company object</param>
        /// <returns>SQLConnectionString</returns>
        public static string GetConnectionString(Company Company)
        {
            log.Debug("GetConnectionString");
            //return the Stored connection string if found previously
            if (!string.IsNullOrEmpty(sConnString))
                return sConnString;
            // Declared outside the try so the finally block can release it even when creating it
            // fails and it is still null.
            Recordset oRecordSet = null;

            try
            {
                //Step 1. Create the recordset object
                oRecordSet = v33ParentSboForm.GetNewRecordSet();

                //Step 2. Build the SQL query 
                var sqlSB = new System.Text.StringBuilder();
                sqlSB.Append("SELECT U_VALUE ");
                sqlSB.Append("FROM [@EVBERA_CONFIGRECS] ");
                // The stored value acts as a format string: {0} receives the server and {1} the
                // company database, e.g. "Server={0};Database={1}" becomes
                // "Server=SRV01;Database=DEMO".
                sqlSB.Append("WHERE U_NAME = 'SQLConnectionString'");

                //Step 3. Execute the query
                oRecordSet.DoQuery(sqlSB.ToString());

                //Step 4. Move to first record
                oRecordSet.MoveFirst();

                //Step 5. confirm we are not at the end
                if (!oRecordSet.EoF)
                {
                    //Step 6. Extract the value as string and store the connection string
                    sConnString = string.Format(oRecordSet.Fields.Item("U_VALUE").Value.ToString(), Company.Server, Company.CompanyDB);
                    // Only a found record is cached; a missing record returns empty without
                    // caching, so the next call queries again.
                    return sConnString;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so callers get an empty string and
                // must treat it as failure.
                v33ParentSboForm.HandleException("Could not retrieve Configuration Record SQLConnectionString from table [@EVBERA_CONFIGRECS]", ex);
                //set the store connection string as an empty string to signify the error
                sConnString = string.Empty;
                return string.Empty;
            }
            finally
            {
                // Runs on every path, including the early returns, so the recordset is always
                // released after use.
                FormHelper.ReleaseComObject(oRecordSet);
            }
        }
    }
}
