/*
 * Reads the shipping-group rows from the SAP Business One company database and adds one
 * AdditionalExpenseGroup per row to this list, taking its code, name and count.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;
using System.Runtime.InteropServices;
using melriNex.Helpers;

namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseGroupList : List<AdditionalExpenseGroup>
    {
        /// <summary>
        /// Adds to whatever the list already holds, so calling it twice gives each group twice.
        /// QueryHelper is asked for the HANA form of the query when the company's server type is
        /// HANA.
        /// </summary>
        public void LoadData(Company company)
        {
            Recordset rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                string sql = QueryHelper.GetResourceQuery("SQL_GetShippingGroupData", company.DbServerType == BoDataServerTypes.dst_HANADB);
                rs.DoQuery(sql);

                while (!rs.EoF)
                {
                    this.Add(new AdditionalExpenseGroup
                    {
                        GroupCode = rs.Fields.Item("Code").Value.ToString(),
                        GroupName = rs.Fields.Item("U_Name").Value.ToString(),
                        GroupCount = Convert.ToInt32(rs.Fields.Item("GroupCount").Value)
                    });
                    rs.MoveNext();
                }
            }
            finally
            {
                // Released in finally so the DI API recordset is freed even when the query or a
                // conversion throws.
                if (rs != null) Marshal.ReleaseComObject(rs);
                rs = null;
            }
        }
    }

}
