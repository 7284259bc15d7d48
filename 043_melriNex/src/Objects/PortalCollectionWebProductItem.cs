/*
 * Turns in-memory product rows into SQL that returns them as a row set. Each item becomes a
 * one-row SELECT of quoted literals, and the list joins those SELECTs with UNION ALL.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace melriNex.Objects
{
    public class PortalCollectionWebProductItemList : List<PortalCollectionWebProductItem>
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

                // Two items give SELECT ... UNION ALL SELECT ..., and an empty list gives an empty
                // string.
                return string.Join(" UNION ALL ", QueryList);
            }
        }
    }
    public class PortalCollectionWebProductItem
    {
        public string Select { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string ItemGroup { get; set; }
        public string Manufacturer { get; set; }
        public Company company { get; set; }

        public string QueryString
        {
            get
            {
                // Quotes inside values are doubled so each value stays inside its literal. Only
                // Select falls back to empty when null; every other field must be set, because
                // Replace is called on it directly.
                string query = "SELECT '" + (Select ?? string.Empty).Replace("'", "''") + "' \"Select\", '" + ProductCode.Replace("'", "''") + "' \"ProductCode\", '" + ProductName.Replace("'", "''") + "' \"ProductName\", '" + ItemCode.Replace("'", "''") + "' \"ItemCode\", '" + ItemName.Replace("'", "''") + "' \"ItemName\", '" + ItemGroup.Replace("'", "''") + "' \"ItemGroup\", '" + Manufacturer.Replace("'","''") + "' \"Manufacturer\"";

                // HANA needs a FROM clause and uses its one-row DUMMY table for this; on other
                // servers the SELECT stands bare. company must be set before this property is
                // read.
                if (company.DbServerType == BoDataServerTypes.dst_HANADB)
                { 
                    query = query + " FROM DUMMY";
                }

                return query;
            }
        }
    }
}
