/*
 * Builds SQL that returns in-memory variant rows as a result set. Each item renders a one-row
 * SELECT of string literals with AS aliases, and the list joins the rows with UNION ALL. Every
 * field is escaped by doubling quotes, and a null or empty field becomes an empty literal. So none
 * of the value fields has to be set, but company does.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace melriNex.Objects
{
    public class VariantWebProductItemList : List<VariantWebProductItem>
    {
        public string QueryString
        {
            get
            {
                List<string> QueryList = new List<string>();
                this.ForEach(x =>
                {
                    QueryList.Add(x.QueryString);
                });

                // An empty list yields an empty string.
                return string.Join(" UNION ALL ", QueryList);
            }
        }
    }
    public class VariantWebProductItem
    {
        public string Select { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string Attrib1 { get; set; }
        public string Attrib2 { get; set; }
        public string Attrib3 { get; set; }
        public string Attrib4 { get; set; }
        public Company company { get; set; }

        public string QueryString
        {
            get
            {
                // Example: the ItemCode A'1 becomes A''1 and renders as 'A''1' AS "ItemCode".
                string mSelect = string.IsNullOrEmpty(this.Select) ? string.Empty : this.Select.Replace("'", "''");
                string mItemCode = string.IsNullOrEmpty(this.ItemCode) ? string.Empty : this.ItemCode.Replace("'", "''");
                string mItemName = string.IsNullOrEmpty(this.ItemName) ? string.Empty : this.ItemName.Replace("'", "''");
                string mAttrib1 = string.IsNullOrEmpty(this.Attrib1) ? string.Empty : this.Attrib1.Replace("'", "''");
                string mAttrib2 = string.IsNullOrEmpty(this.Attrib2) ? string.Empty : this.Attrib2.Replace("'", "''");
                string mAttrib3 = string.IsNullOrEmpty(this.Attrib3) ? string.Empty : this.Attrib3.Replace("'", "''");
                string mAttrib4 = string.IsNullOrEmpty(this.Attrib4) ? string.Empty : this.Attrib4.Replace("'", "''");

                string query = "SELECT '" + mSelect + "' AS \"Select\", '" + mItemCode + "' AS \"ItemCode\", '" + mItemName + "' AS \"ItemName\", '" + mAttrib1 + "' AS \"Attrib1\", '" + mAttrib2 + "' AS \"Attrib2\", '" + mAttrib3 + "' AS \"Attrib3\", '" + mAttrib4 + "' AS \"Attrib4\"";

                // HANA rejects a SELECT without FROM, so the one-row DUMMY table is added there;
                // other servers take the bare SELECT.
                if (company.DbServerType == BoDataServerTypes.dst_HANADB)
                {
                    query = query + " FROM DUMMY";
                }

                return query;
            }
        }
    }
}
