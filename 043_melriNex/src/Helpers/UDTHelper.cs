/*
 * Deletes one user-table row by code through the DI API, then runs an optional refresh callback. A
 * missing key throws, and so does a nonzero Remove result, with the company's last error text. The
 * callback runs only after a successful remove.
 */
using System;
using SAPbobsCOM;

namespace melriNex.Helpers
{
    public class UDTHelper
    {
        public static bool RemoveUDT(string tableName, string Code,SAPbobsCOM.Company company, Action refreshDataSource)
        {
            SAPbobsCOM.UserTable userTable = company.UserTables.Item(tableName);

            try
            {
                if (!userTable.GetByKey(Code))
                {
                    throw new Exception("UDT Key does not exist.");

                }

                if (userTable.Remove() != 0)
                {
                    throw new Exception("Error removing UDT record: " + company.GetLastErrorDescription());
                }

                refreshDataSource?.Invoke();
                return true;
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {               
                // Released in finally, so the COM object is freed whether the remove succeeds or
                // throws.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(userTable);
                userTable = null;
            }
        }

    }
}
