/*
 * Builds grid data for showing product variants. A variant type's definition is read as JSON from
 * the database, and its up to four attributes name the item columns to fetch.
 * AddGridItemsFromItemCodeList is the public entry: GetVariantItemsFromList loads the definition
 * and the item rows, then PopulateVariantDataDTO turns them into four header names plus one row
 * per item. Attribute values travel in a dictionary keyed by upper-cased column name, filled by
 * GetVariantFields and read by GetAttribValue. Query texts come from QueryHelper resources with
 * values inserted by string.Format after quote doubling, and recordsets are released in finally
 * blocks.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using melriNex.Helpers;
using Recordset = SAPbobsCOM.Recordset;

namespace melriNex.Objects
{
    /// <summary>
    /// All members are static and keep no state; each call gets new recordsets from the Company it
    /// is given.
    /// </summary>
    public class VariantHelper
    {
        /// <summary>
        /// Returns null when the variant type is not found for the language or when no item rows
        /// come back. Headers are taken from the first item's Details, which on this path is the
        /// same definition object for every item.
        /// </summary>
        public static VariantWebItemDTO AddGridItemsFromItemCodeList(Company company, string itemCode, string language, List<string> itemCodeList, string variantType)
        {
            var itemList = GetVariantItemsFromList(company, itemCode, language, itemCodeList, variantType);

            if (itemList == null) return null;

            var firstItem = itemList.FirstOrDefault();
            if (firstItem == null) return null;

            return PopulateVariantDataDTO(itemList, firstItem);
        }

        /// <summary>
        /// Puts the escaped code and locale into the resource query and deserializes the U_Details
        /// JSON of the first row; returns null when no row matches. The finally block still runs on
        /// that early return.
        /// </summary>
        public static VariantTypeObj GetVariantByCode(Company company, string code, string localCode)
        {
            Recordset rs = GetNewRecordSet(company);
            VariantTypeObj variant = new VariantTypeObj();

            try
            {
                rs.DoQuery(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddEditWebProducts_LoadVariantDetailsByCode"), EscapeSql(code), EscapeSql(localCode)));
                if (!rs.EoF)
                {
                    variant = Newtonsoft.Json.JsonConvert.DeserializeObject<VariantTypeObj>(rs.Fields.Item("U_Details").Value.ToString() ?? string.Empty);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including malformed JSON, comes out as a plain Exception with the
                // original as InnerException.
                throw new Exception("Get variant by code failed. See inner exception for details.", ex);
            }
            finally
            {
                if (rs != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    rs = null;
                }
            }

            return variant;
        }

        private static VariantWebItemDTO PopulateVariantDataDTO(List<VariantWebItem> itemList, VariantWebItem firstItem)
        {
            VariantWebItemDTO result = new VariantWebItemDTO();
            result.GridHeaders = GetGridHeader(firstItem);
            result.Items = GetGridData(itemList);
            return result;
        }

        /// <summary>
        /// Gives one VariantItem per input item, in the same order; each Attrib slot uses the
        /// matching attribute of that item's own Details, so the slot is empty when that attribute
        /// is not configured.
        /// </summary>
        private static List<VariantItem> GetGridData(List<VariantWebItem> itemList)
        {
            List<VariantItem> result = new List<VariantItem>();
            foreach (VariantWebItem item in itemList)
            {
                result.Add(new VariantItem
                {
                    ItemCode = item.ItemCode,
                    ItemName = item.ItemName,
                    Attrib1 = GetAttribValue(item, item.Details.Attribute1),
                    Attrib2 = GetAttribValue(item, item.Details.Attribute2),
                    Attrib3 = GetAttribValue(item, item.Details.Attribute3),
                    Attrib4 = GetAttribValue(item, item.Details.Attribute4)
                });
            }
            return result;
        }

        /// <summary>
        /// Looks up by the upper-cased column name because GetVariantFields stores its keys that
        /// way; Field "U_Color" reads key "U_COLOR". Returns an empty string when the attribute or
        /// its Field is null or the key is absent.
        /// </summary>
        private static string GetAttribValue(VariantWebItem item, VariantAttribute variantAttribute)
        {
            if (variantAttribute != null && variantAttribute.Field != null)
            {
                if (item.Fields.ContainsKey(variantAttribute.Field.ToUpper()))
                {
                    return item.Fields[variantAttribute.Field.ToUpper()];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Names of the attributes that are present are packed to the front, then the list is
        /// padded with empty strings. With only Attribute1 and Attribute3 set, it is
        /// [Attribute1.Name, Attribute3.Name, "", ""]. There are at most four attributes, so the
        /// result always has exactly four entries.
        /// </summary>
        private static List<string> GetGridHeader(VariantWebItem itemList)
        {
            List<string> result = new List<string>();

            if (itemList.Details.Attribute1 != null)
            {
                result.Add(itemList.Details.Attribute1.Name);
            }
            if (itemList.Details.Attribute2 != null)
            {
                result.Add(itemList.Details.Attribute2.Name);
            }
            if (itemList.Details.Attribute3 != null)
            {
                result.Add(itemList.Details.Attribute3.Name);
            }
            if (itemList.Details.Attribute4 != null)
            {
                result.Add(itemList.Details.Attribute4.Name);
            }
            if (result.Count < 4)
            {
                for (int n = result.Count; n < 4; n++)
                {
                    result.Add(string.Empty);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads variant rows for a single item code. Each row's own U_Details JSON becomes its
        /// Details, while the attribute columns read from the row come from the variant type
        /// definition fetched first.
        /// </summary>
        private static List<VariantWebItem> GetVariantItems(Company company, string itemCode, string language, string variantType)
        {
            Recordset rs = GetNewRecordSet(company);
            List<VariantWebItem> result = new List<VariantWebItem>();

            try
            {
                VariantTypeObj variant = GetVariantByCode(company, variantType, language);

                rs.DoQuery(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_EditWebProducts_LoadVariantDataByItemCode"), EscapeSql(itemCode), EscapeSql(language)));
                while (!rs.EoF)
                {
                    var fieldDictionary = GetVariantFields(rs, variant);
                    result.Add(new VariantWebItem
                    {
                        ItemCode = rs.Fields.Item("ItemCode").Value.ToString(),
                        ItemName = rs.Fields.Item("ItemName").Value.ToString(),
                        Details = Newtonsoft.Json.JsonConvert.DeserializeObject<VariantTypeObj>(rs.Fields.Item("U_Details").Value.ToString() ?? string.Empty),
                        Fields = fieldDictionary
                    });
                    rs.MoveNext();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get variant items failed. See inner exception for details.", ex);
            }
            finally
            {
                if (rs != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    rs = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the column list from the variant definition, then queries the given item codes.
        /// Returns null when the variant type is unknown and an empty list when none of the codes
        /// match.
        /// </summary>
        private static List<VariantWebItem> GetVariantItemsFromList(Company company, string itemCode, string language, List<string> itemCodeList, string variantType)
        {
            List<VariantWebItem> result = new List<VariantWebItem>();
            Recordset rs = GetNewRecordSet(company);

            try
            {
                VariantTypeObj variant = GetVariantByCode(company, variantType, language);
                if(variant == null)
                {
                    return null;
                }

                // Runs the definition query again on the first recordset; its result becomes the
                // Details shared by every returned item.
                var variantDetails = GetVariantDetails(itemCode, language, rs, variantType);
                var variantAttributes = string.Empty;

                // Attributes missing from the variant JSON are skipped, as are empty fields.
                if (string.IsNullOrEmpty(variant.Attribute1?.Field) == false)
                {
                    // Each configured attribute adds a quoted column aliased to its own name:
                    // Field U_Color gives , "U_Color" AS "U_Color". With no attributes the string
                    // stays empty, which removes the placeholder column.
                    variantAttributes = ", \"" + variant.Attribute1.Field + "\" AS \"" + variant.Attribute1.Field + "\"";
                }

                if (string.IsNullOrEmpty(variant.Attribute2?.Field) == false)
                {
                    variantAttributes = variantAttributes + ", \"" + variant.Attribute2.Field + "\" AS \"" + variant.Attribute2.Field + "\"";
                }

                if (string.IsNullOrEmpty(variant.Attribute3?.Field) == false)
                {
                    variantAttributes = variantAttributes + ", \"" + variant.Attribute3.Field + "\" AS \"" + variant.Attribute3.Field + "\"";
                }

                if (string.IsNullOrEmpty(variant.Attribute4?.Field) == false)
                {
                    variantAttributes = variantAttributes + ", \"" + variant.Attribute4.Field + "\" AS \"" + variant.Attribute4.Field + "\"";
                }

                rs = GetNewRecordSet(company);
                // Codes are quote-doubled and joined with ','. For ["A1", "B'2"] the inserted text
                // is A1','B''2. An empty list inserts an empty string, and a null list throws,
                // which is wrapped below.
                var query = string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_EditWebProducts_LoadAddedProductsDetails"), string.Join("','", itemCodeList.Select(EscapeSql)));

                // Swaps the placeholder column in the resource query for the attribute columns;
                // the columns keep their configured case so GetVariantFields can read them by name.
                query = query.Replace(", \"Attributes\"", variantAttributes);

                rs.DoQuery(query);

                while (!rs.EoF)
                {
                    var fieldDictionary = GetVariantFields(rs, variant);
                    result.Add(new VariantWebItem
                    {
                        ItemCode = rs.Fields.Item("ItemCode").Value.ToString(),
                        ItemName = rs.Fields.Item("ItemName").Value.ToString(),
                        Details = variantDetails,
                        Fields = fieldDictionary
                    });
                    rs.MoveNext();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetVariantItemsFromList failed. See inner exception for details.", ex);
            }
            finally
            {
                if (rs != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(rs);
                    rs = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads each configured attribute column from the current row and keys its value by the
        /// upper-cased name. Attributes with a null or empty Field are skipped. Two attributes
        /// naming the same column, even in different case, make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetVariantFields(Recordset rs, VariantTypeObj variant)
        {
            Dictionary<string, string> fieldDictionary = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(variant.Attribute1?.Field) == false)
            {
                fieldDictionary.Add(variant.Attribute1.Field.ToUpper(), rs.Fields.Item(variant.Attribute1.Field).Value.ToString());
            }
            if (string.IsNullOrEmpty(variant.Attribute2?.Field) == false)
            {
                fieldDictionary.Add(variant.Attribute2.Field.ToUpper(), rs.Fields.Item(variant.Attribute2.Field).Value.ToString());
            }
            if (string.IsNullOrEmpty(variant.Attribute3?.Field) == false)
            {
                fieldDictionary.Add(variant.Attribute3.Field.ToUpper(), rs.Fields.Item(variant.Attribute3.Field).Value.ToString());
            }
            if (string.IsNullOrEmpty(variant.Attribute4?.Field) == false)
            {
                fieldDictionary.Add(variant.Attribute4.Field.ToUpper(), rs.Fields.Item(variant.Attribute4.Field).Value.ToString());
            }

            return fieldDictionary;
        }

        /// <summary>
        /// Uses the caller's recordset and reads only the first row. When there are no rows it
        /// returns a new empty VariantTypeObj rather than null.
        /// </summary>
        private static VariantTypeObj GetVariantDetails(string itemCode, string language, Recordset rs, string variantType)
        {
            VariantTypeObj variantDetails = new VariantTypeObj();
            rs.DoQuery(string.Format(QueryHelper.GetGenericResourceQuery("_ZEDS_AddEditWebProducts_LoadVariantDetailsByCode"), EscapeSql(variantType), EscapeSql(language)));
            while (!rs.EoF)
            {
                variantDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<VariantTypeObj>(rs.Fields.Item("U_Details").Value.ToString() ?? string.Empty);
                break;
            }

            return variantDetails;
        }

        /// <summary>
        /// Doubles single quotes so that it's becomes it''s inside a quoted SQL literal; null stays
        /// null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Each recordset made here is a COM object that the caller releases with
        /// Marshal.ReleaseComObject, as the finally blocks do.
        /// </summary>
        private static Recordset GetNewRecordSet(Company company)
        {
            return (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
        }
    }
}
