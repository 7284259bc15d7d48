/*
 * Holds a portal collection in memory and saves it to, or loads it from, the B1 user-defined
 * object ZEDS_PORCOLL through the DI API general service. Its detail, filter and store rows are
 * kept as child tables of that object. Products of manual collections live in a separate user
 * table, linked by the collection code. Add and Update write those product rows after the object
 * itself, and Delete and Update remove them by that code. Callers change the lists through the
 * Add/Remove/Update helpers, which drop duplicates, then call Add or Update; GetByCode fills an
 * instance from a stored record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SAPbobsCOM;
using melriNex.Helpers;
using melriNex.Objects.B2B;
using welnoTra.BLL.Objects.B2B;
using welnoTra.BLL.Objects.RestClients;
using B1Recordset = SAPbobsCOM.Recordset;

namespace melriNex.Objects.B2B
{
    public class PortalCollection
    {
        /// <summary>
        /// Name of the registered user-defined object passed to GetGeneralService; it is the same
        /// string as the header table name.
        /// </summary>
        public const string B1OBJECT_NAME = "ZEDS_PORCOLL";
        public const string B1TABLE_HEADER = "ZEDS_PORCOLL";
        /// <summary>
        /// Child tables of the object: details rows carry per-language text, filters rows carry
        /// smart-filter conditions, stores rows carry storefronts.
        /// </summary>
        public const string B1TABLE_DETAILS = "ZEDS_PORCOLDET";
        public const string B1TABLE_FILTERS = "ZEDS_PORCOLFILT";
        public const string B1TABLE_STORES = "ZEDS_PORCOLSTORE";
        /// <summary>
        /// Products are not a child table of the object; they sit in a separate user table whose
        /// rows point back to a collection through U_COLLECTIONCODE.
        /// </summary>
        public const string B1TABLE_PRODUCTS = "ZEDS_PORCOLPROD";

        public const string B1FIELD_DEFAULTSORT = "U_DEFAULTSORT";
        public const string B1FIELD_TYPE = "U_TYPE";
        public const string B1FIELD_SORTORDER = "U_SORTORDER";
        public const string B1FIELD_ACTIVE = "U_ACTIVE";

        /// <summary>
        /// Key column name, used both for the object's key and for the product table's row key.
        /// </summary>
        public const string B1FIELD_PRODUCT_CODE = "Code";
        public const string B1FIELD_PRODUCT_PRODUCTCODE = "U_PRODUCTCODE";
        /// <summary>
        /// U_WEBNAME is also the column used for a detail row's web name, so this constant serves
        /// both the product table and the details child table.
        /// </summary>
        public const string B1FIELD_PRODUCT_PRODUCTNAME = "U_WEBNAME";
        public const string B1FIELD_PRODUCT_COLLECTIONCODE = "U_COLLECTIONCODE";

        /// <summary>
        /// Backing lists are created on first read, so the list properties never return null and
        /// callers change them in place; GetByCode replaces _filters outright for manual
        /// collections.
        /// </summary>
        private List<PortalCollectionDetail> _details;
        private List<PortalCollectionFilter> _filters;
        private List<PortalCollectionStorefront> _stores;
        private List<PortalCollectionProduct> _products;

        /// <summary>
        /// Key of the stored record; Add and Update set it to Name after writing.
        /// </summary>
        public string Code { get; set; }

        public string Name { get; set; }

        public string DefaultSort { get; set; }

        public string CollectionType { get; set; }

        public string SortOrder { get; set; }

        public bool Active { get; set; }

        public List<PortalCollectionDetail> Details
        {
            get
            {
                if (_details == null)
                    _details = new List<PortalCollectionDetail>();

                return _details;
            }
        }

        public List<PortalCollectionFilter> Filters
        {
            get
            {
                if (_filters == null)
                    _filters = new List<PortalCollectionFilter>();

                return _filters;
            }
        }

        public List<PortalCollectionStorefront> Stores
        {
            get
            {
                if (_stores == null)
                    _stores = new List<PortalCollectionStorefront>();

                return _stores;
            }
        }

        /// <summary>
        /// Storefront names joined by commas with no spaces, for example "North,South"; an empty
        /// store list reads as "All".
        /// </summary>
        public string StoreFrontListString
        {
            get
            {
                if (Stores.Count == 0)
                    return "All";
                else
                    return string.Join(",", Stores.Select(x => x.Name).ToList());
            }
        }

        public List<PortalCollectionProduct> Products
        {
            get
            {
                if (_products == null)
                    _products = new List<PortalCollectionProduct>();

                return _products;
            }
        }

        /// <summary>
        /// Joins each filter's searchString with one connector chosen from the first filter only:
        /// MatchType "Any" gives " OR ", any other value " AND ". Two filters "a" and "b" whose
        /// first is Any give "a OR b". No filters give an empty string.
        /// </summary>
        public string SearchQuery
        {
            get
            {
                if (Filters.Count == 0)
                {
                    return string.Empty;
                }
                else
                {
                    var delimiter = Filters.FirstOrDefault().MatchType == "Any" ? " OR " : " AND ";

                    return string.Join(delimiter, Filters.Select(x => x.searchString));
                }
            }
        }

        /// <summary>
        /// The description, enum and Template properties are not written by Add or Update, which
        /// use the string CollectionType and SortOrder; the enums are set here only by GetByCode.
        /// </summary>
        public string CollectionTypeDescription { get; set; }

        public PortalCollectionType CollectionTypeEnum { get; set; }

        public string SortOrderDescription { get; set; }

        public PortalCollectionSortOrder SortOrderEnum { get; set; }

        public TemplateMeta Template { get; set; }

        /// <summary>
        /// Y/N form stored in U_ACTIVE; only an exact "Y" reads as true, so "y", null or any other
        /// value sets Active to false.
        /// </summary>
        public string ActiveString
        {
            get { return Active ? "Y" : "N"; }
            set { Active = value == "Y" ? true : false; }
        }

        /// <summary>
        /// Deletes the stored collection with the given key, then its product rows. The header goes
        /// first, so if that call throws, the product cleanup is skipped and both remain.
        /// </summary>
        public static bool Delete(string Code, Company company)
        {
            CompanyService oCompService = null;
            GeneralService oGeneralService = null;
            GeneralData oGeneralData = null;
            GeneralDataParams oGeneralParams = null;

            try
            {
                oCompService = company.GetCompanyService();
                oGeneralService = oCompService.GetGeneralService(B1OBJECT_NAME);
                oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

                // The object key is addressed through the column name Code.
                oGeneralParams.SetProperty(B1FIELD_PRODUCT_CODE, Code);

                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                oGeneralService.Delete(oGeneralParams);

                // Product rows sit outside the object and are not removed with it, so they are
                // deleted here by the same code.
                DeleteCollectionProducts(company, Code);

                return true;
            }
            catch (Exception ex)
            {
                // A failure in the product cleanup also lands here, after the header is already
                // gone; the original message is appended to a fixed prompt.
                throw new Exception("Error Deleting Collection:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                // Each COM wrapper is released explicitly so the DI API objects are freed without
                // waiting for garbage collection.
                if (oCompService != null)
                {
                    Marshal.ReleaseComObject(oCompService);
                    oCompService = null;
                }

                if (oGeneralService != null)
                {
                    Marshal.ReleaseComObject(oGeneralService);
                    oGeneralService = null;
                }

                if (oGeneralData != null)
                {
                    Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }

                if (oGeneralParams != null)
                {
                    Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }
            }
        }

        /// <summary>
        /// Finds the product rows of one collection with a resource query built from the table name
        /// and the escaped code, then removes each row by its Code key through the user table. A
        /// row whose key does not resolve is skipped. A nonzero Remove result stops the loop with
        /// the company's last error, and rows removed before it stay removed.
        /// </summary>
        private static void DeleteCollectionProducts(Company company, string Code)
        {
            using (RecordSetReader reader = new RecordSetReader(company))
            {
                // Single quotes in the code are replaced before it is placed into the query text.
                var sQuery = string.Format(QueryHelper.GetGenericResourceQuery("ZEDS_PortalCollections_DeleteCollectionProducts"), B1TABLE_PRODUCTS, Code.ReplaceSingleQuotesForQuery());
                var oRS = reader.GetRecordSet(sQuery);

                while (!oRS.EoF)
                {
                    using(UserTableReader xReader = new UserTableReader(company))
                    {
                        var udt = xReader.GetUserTable(B1TABLE_PRODUCTS);
                        if(udt.GetByKey(oRS.Fields.Item(B1FIELD_PRODUCT_CODE).Value.ToString()))
                        {
                            int Result = udt.Remove();
                            if (Result != 0)
                            {
                                throw new Exception("Error deleting collection product record: " + company.GetLastErrorDescription());
                            }
                        }

                        // The recordset advances whether or not the key was found, so each
                        // returned row is visited once.
                        oRS.MoveNext();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every filter whose field name is in the list, both from the stored record (read
        /// by the current Code) and from Filters. It matches on field name alone, so all conditions
        /// on that field go. The in-memory list changes only after the stored update succeeds.
        /// </summary>
        public void RemoveCollectionFilters(List<string> filterFieldsToRemove, Company company)
        {
            CompanyService oCompService = null;
            GeneralService oGeneralService = null;
            GeneralData oGeneralData = null;
            GeneralDataParams oGeneralParams = null;

            try
            {
                oCompService = company.GetCompanyService();
                oGeneralService = oCompService.GetGeneralService(B1OBJECT_NAME);
                oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

                oGeneralParams.SetProperty(B1FIELD_PRODUCT_CODE, Code);

                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                GeneralDataCollection oFilters = oGeneralData.Child(B1TABLE_FILTERS);

                // Walks backwards so removing row i does not shift rows not yet checked. With rows
                // [A, B, A] and A listed, index 2 goes, then index 0, leaving [B].
                for (int i = oFilters.Count - 1; i >= 0; i--)
                {
                    string sFilterName = oFilters.Item(i).GetProperty("U_FIELDNAME").ToString();

                    if (filterFieldsToRemove.Where(x => x == sFilterName).Count() > 0)
                    {
                        oFilters.Remove(i);
                    }
                }

                // Nothing is saved until this call; the removals above only change the loaded
                // data.
                oGeneralService.Update(oGeneralData);

                filterFieldsToRemove.ForEach(y =>
                {
                    Filters.RemoveAll(x => x.FieldName == y);
                });
            }
            catch (Exception ex)
            {
                throw new Exception("Error Deleting Smart Filters:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                if (oCompService != null)
                {
                    Marshal.ReleaseComObject(oCompService);
                    oCompService = null;
                }

                if (oGeneralService != null)
                {
                    Marshal.ReleaseComObject(oGeneralService);
                    oGeneralService = null;
                }

                if (oGeneralData != null)
                {
                    Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }

                if (oGeneralParams != null)
                {
                    Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }

            }
        }

        /// <summary>
        /// Creates the stored collection from this instance and then, for manual collections, its
        /// product rows. The key is taken from Name, so Name must not equal an existing
        /// collection's key. After success, Code equals Name.
        /// </summary>
        public bool Add(Company company)
        {
            CompanyService oCompService = null;
            GeneralService oGeneralService = null;
            GeneralData oGeneralData = null;
            GeneralData oDetail = null;
            GeneralDataCollection oDetails = null;
            bool IsProductsPresent = false;
            try
            {
                oCompService = company.GetCompanyService();
                oGeneralService = oCompService.GetGeneralService(B1OBJECT_NAME);
                // A blank data interface is filled and added as a new record, unlike Update, which
                // loads the stored one.
                oGeneralData = (SAPbobsCOM.GeneralData)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                // Name is written as the key as well as into the Name column.
                oGeneralData.SetProperty(B1FIELD_PRODUCT_CODE, Name);
                oGeneralData.SetProperty("Name", Name);
                oGeneralData.SetProperty(B1FIELD_DEFAULTSORT, DefaultSort);
                oGeneralData.SetProperty(B1FIELD_SORTORDER, SortOrder);
                oGeneralData.SetProperty(B1FIELD_ACTIVE, ActiveString);
                oGeneralData.SetProperty(B1FIELD_TYPE, CollectionType);

                // Every entry in Details is written; FlagAsRemove is not consulted when adding.
                if (Details.Count > 0)
                {
                    oDetails = oGeneralData.Child(B1TABLE_DETAILS);

                    Details.ForEach(x =>
                    {
                        oDetail = oDetails.Add();
                        oDetail.SetProperty("U_DESCRIPTION", x.Description);
                        oDetail.SetProperty("U_DISPTEMPLATE", x.DisplayTemplate);
                        oDetail.SetProperty("U_HELPTEXT", x.HelpText);
                        oDetail.SetProperty("U_IMAGE", x.Image);
                        oDetail.SetProperty("U_LANGUAGE", x.Language);
                        // Template properties are stored as a JSON string and parsed back into a
                        // dictionary by GetByCode.
                        oDetail.SetProperty("U_TEMPLATEPROPS", Newtonsoft.Json.JsonConvert.SerializeObject(x.TemplateProperties));
                        oDetail.SetProperty(B1FIELD_PRODUCT_PRODUCTNAME, x.WebName);
                    });
                }

                // Filter rows are saved only for Smart collections; a manual collection's filters
                // are instead derived from its products when loaded.
                if (CollectionType == PortalCollectionEnumUtils.CollectionTypeToString(PortalCollectionType.pct_Smart))
                {
                    if (Filters.Count > 0)
                    {
                        oDetails = oGeneralData.Child(B1TABLE_FILTERS);

                        Filters.ForEach(x =>
                        {
                            oDetail = oDetails.Add();
                            oDetail.SetProperty("U_FIELDNAME", x.FieldName);
                            oDetail.SetProperty("U_CONDITION", x.ConditionValue);
                            oDetail.SetProperty("U_VALUE", x.Value);
                            oDetail.SetProperty("U_MATCHTYPE", x.MatchType);
                        });
                    }
                }

                if (Stores.Count > 0)
                {
                    oDetails = oGeneralData.Child(B1TABLE_STORES);

                    Stores.ForEach(x =>
                    {
                        oDetail = oDetails.Add();
                        oDetail.SetProperty("U_NAME", x.Name);
                        oDetail.SetProperty("U_STOREFRONTID", x.StorefrontId);
                    });
                }

                // Products count only for Manual collections; the flag defers their insert until
                // the object exists.
                if (CollectionType == PortalCollectionEnumUtils.CollectionTypeToString(PortalCollectionType.pct_Manual))
                {
                    if (Products.Count > 0)
                    {
                        IsProductsPresent = true;
                    }
                }

                oGeneralService.Add(oGeneralData);            

                // Code must be set before InsertProductsToTable, which stamps each product row
                // with it.
                Code = Name;

              
                if (IsProductsPresent)
                {
                    InsertProductsToTable(company);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                // If the product insert throws after the object was added, the object stays stored
                // and only the error surfaces.
                throw new Exception("Error Adding Collection:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                if (oCompService != null)
                {
                    Marshal.ReleaseComObject(oCompService);
                    oCompService = null;
                }

                if (oGeneralService != null)
                {
                    Marshal.ReleaseComObject(oGeneralService);
                    oGeneralService = null;
                }

                if (oGeneralData != null)
                {
                    Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }

                if (oDetail != null)
                {
                    Marshal.ReleaseComObject(oDetail);
                    oDetail = null;
                }

                if (oDetails != null)
                {
                    Marshal.ReleaseComObject(oDetails);
                    oDetails = null;
                }

            }
        }

        /// <summary>
        /// Adds one product-table row per entry in Products, each linked to the current Code. Keys
        /// come from SequenceHelper using the table's prefix. A key already present, or a nonzero
        /// Add result, stops the loop with an exception, and rows added before it remain.
        /// </summary>
        private void InsertProductsToTable(Company company)
        {
            UserTable udt = company.UserTables.Item(B1TABLE_PRODUCTS);

            try
            {
                Products.ForEach(x =>
                {
                    var code = SequenceHelper.GetNextNo(UDTComplianceHelper.GetUDTPrefix(B1TABLE_PRODUCTS)).ToString();

                    // A hit means the sequence returned a key already in use, and the insert
                    // stops.
                    if (udt.GetByKey(code))
                        throw new Exception("UDT Key already exists.");

                    udt.Code = code;
                    // The row Name mirrors the generated Code.
                    udt.Name = udt.Code;
                    udt.UserFields.Fields.Item(B1FIELD_PRODUCT_COLLECTIONCODE).Value = Code;
                    udt.UserFields.Fields.Item(B1FIELD_PRODUCT_PRODUCTCODE).Value = x.ProductCode;

                    int Result = udt.Add();

                    if (Result != 0)
                    {
                        throw new Exception("Error adding UDT record: " + company.GetLastErrorDescription());
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The user table handle is released even when an insert throws.
                Marshal.ReleaseComObject(udt);
                udt = null;
            }
        }

        /// <summary>
        /// Deletes the stored record named by this instance's Code through the static Delete,
        /// including its product rows.
        /// </summary>
        public bool Delete(Company company)
        {
            return PortalCollection.Delete(Code, company);
        }

        /// <summary>
        /// Loads the stored collection with the given key into this instance: header fields and
        /// details, then filters for Smart, products and derived filters for Manual, then stores.
        /// Lists are appended to rather than cleared, so loading into an instance that already
        /// holds entries merges them, with the Add helpers dropping duplicates.
        /// </summary>
        public bool GetByCode(string Code, Company company)
        {
            CompanyService oCompService = null;
            GeneralService oGeneralService = null;
            GeneralData oGeneralData = null;
            GeneralDataCollection oDetails = null;
            GeneralDataParams oGeneralParams = null;

            try
            {
                oCompService = company.GetCompanyService();
                oGeneralService = oCompService.GetGeneralService(PortalCollection.B1OBJECT_NAME);
                oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
                oGeneralParams.SetProperty(PortalCollection.B1FIELD_PRODUCT_CODE, Code);
                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                this.Code = oGeneralData.GetProperty(PortalCollection.B1FIELD_PRODUCT_CODE).ToString();
                this.Name = oGeneralData.GetProperty("Name").ToString();
                // Only an exact "Y" is read as active.
                this.Active = oGeneralData.GetProperty(PortalCollection.B1FIELD_ACTIVE).ToString() == "Y" ? true : false;
                this.CollectionType = oGeneralData.GetProperty(PortalCollection.B1FIELD_TYPE).ToString();
                this.CollectionTypeEnum = PortalCollectionEnumUtils.CollectionTypeStringToEnum(CollectionType);
                this.DefaultSort = oGeneralData.GetProperty(PortalCollection.B1FIELD_DEFAULTSORT).ToString();
                this.SortOrder = oGeneralData.GetProperty(PortalCollection.B1FIELD_SORTORDER).ToString();
                this.SortOrderEnum = PortalCollectionEnumUtils.CollectionSortOrderStringToEnum(SortOrder);

                // On an empty instance, AddDetail numbers the details 1, 2, 3 in stored order,
                // matching their row positions; Update relies on this when it indexes rows by
                // LineId - 1.
                oDetails = oGeneralData.Child(PortalCollection.B1TABLE_DETAILS);

                for (int i = 0; i < oDetails.Count; i++)
                {
                    this.AddDetail(
                        oDetails.Item(i).GetProperty(PortalCollection.B1FIELD_PRODUCT_PRODUCTNAME).ToString(),
                        oDetails.Item(i).GetProperty("U_LANGUAGE").ToString(),
                        oDetails.Item(i).GetProperty("U_HELPTEXT").ToString(),
                        oDetails.Item(i).GetProperty("U_DESCRIPTION").ToString(),
                        oDetails.Item(i).GetProperty("U_IMAGE").ToString(),
                        oDetails.Item(i).GetProperty("U_DISPTEMPLATE").ToString(),
                        Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(oDetails.Item(i).GetProperty("U_TEMPLATEPROPS").ToString())
                    );
                }

                // Stored LineIds are kept for filters; a row repeating an existing field,
                // condition and value is dropped by AddSmartFilter.
                if (PortalCollectionEnumUtils.CollectionTypeStringToEnum(CollectionType) == PortalCollectionType.pct_Smart)
                {
                    oDetails = oGeneralData.Child(PortalCollection.B1TABLE_FILTERS);

                    for (int i = 0; i < oDetails.Count; i++)
                    {
                        this.AddSmartFilter(
                            Convert.ToInt32(oDetails.Item(i).GetProperty("LineId")),
                            oDetails.Item(i).GetProperty("U_FIELDNAME").ToString(),
                            oDetails.Item(i).GetProperty("U_CONDITION").ToString(),
                            oDetails.Item(i).GetProperty("U_VALUE").ToString(),
                            oDetails.Item(i).GetProperty("U_MATCHTYPE").ToString());
                    }
                }

                if (PortalCollectionEnumUtils.CollectionTypeStringToEnum(CollectionType) == PortalCollectionType.pct_Manual)
                {
                    B1Recordset rs = (B1Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                    // The query text differs by database type: the HANA flag picks the variant,
                    // and the escaped Code fills its placeholder.
                    var sQuery = QueryHelper.GetResourceQuery("SQL_GetCollectionProducts", company.DbServerType == BoDataServerTypes.dst_HANADB);
                    rs.DoQuery(string.Format(sQuery, Code.ReplaceSingleQuotesForQuery()));

                    while (!rs.EoF)
                    {
                        // A product code already in Products is skipped, so repeated rows from the
                        // query add a single entry.
                        if (Products.SingleOrDefault(x => x.ProductCode == rs.Fields.Item(B1FIELD_PRODUCT_PRODUCTCODE).Value.ToString()) == null)
                        {
                            var newProd = new PortalCollectionProduct();
                            newProd.Code = rs.Fields.Item(B1FIELD_PRODUCT_CODE).Value.ToString();
                            newProd.ProductCode = rs.Fields.Item(B1FIELD_PRODUCT_PRODUCTCODE).Value.ToString();
                            newProd.ProductName = rs.Fields.Item(B1FIELD_PRODUCT_PRODUCTNAME).Value.ToString();

                            this.AddProduct(newProd);
                        }

                        rs.MoveNext();
                    }

                    // For manual collections, the filters are rebuilt from the products as one
                    // Equal filter on Code per product, matched with Any and numbered from 1.
                    // Products P1 and P2 give LineIds 1 and 2, and SearchQuery joins them with OR.
                    // With no products, the filters are left as they were.
                    if (Products.Count > 0)
                    {
                        int lineId = 0;
                        _filters = Products.Select(x => new PortalCollectionFilter()
                        {
                            Condition = PortalCollectionFilterCondition.pcfc_Equal,
                            FieldName = B1FIELD_PRODUCT_CODE,
                            MatchType = "Any",
                            Value = x.ProductCode,
                            LineId = ++lineId
                        }).ToList();
                    }
                }

                // Stores are read for every collection type.
                oDetails = oGeneralData.Child(PortalCollection.B1TABLE_STORES);

                for (int i = 0; i < oDetails.Count; i++)
                {
                    this.AddStore(
                        oDetails.Item(i).GetProperty("U_STOREFRONTID").ToString(),
                        oDetails.Item(i).GetProperty("U_NAME").ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing is rethrown with a fixed prompt and the
                // original message appended.
                throw new Exception("Error Loading Collection:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                if (oCompService != null)
                {
                    Marshal.ReleaseComObject(oCompService);
                    oCompService = null;
                }

                if (oGeneralService != null)
                {
                    Marshal.ReleaseComObject(oGeneralService);
                    oGeneralService = null;
                }

                if (oGeneralData != null)
                {
                    Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }

                if (oGeneralParams != null)
                {
                    Marshal.ReleaseComObject(oGeneralParams);
                    oGeneralParams = null;
                }
            }
        }

        /// <summary>
        /// Writes this instance over the stored record found by its current Code. Details are
        /// matched to stored rows by LineId, while filters and stores are cleared and rewritten
        /// from the lists. The key is then changed to Name; the product rows of the old key are
        /// deleted and, for manual collections, inserted again under the new key.
        /// </summary>
        public bool Update(Company company)
        {
            CompanyService oCompService = null;
            GeneralService oGeneralService = null;
            GeneralData oGeneralData = null;
            GeneralData oDetail = null;
            GeneralDataCollection oDetails = null;
            GeneralDataParams oGeneralParams = null;
            bool IsProductsPresent = false;

            try
            {
                oCompService = company.GetCompanyService();
                oGeneralService = oCompService.GetGeneralService(B1OBJECT_NAME);
                oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

                oGeneralParams.SetProperty(B1FIELD_PRODUCT_CODE, Code);

                // The stored record is loaded first, so anything not set below keeps its stored
                // value.
                oGeneralData = oGeneralService.GetByParams(oGeneralParams);

                oGeneralData.SetProperty("Name", Name);
                oGeneralData.SetProperty(B1FIELD_DEFAULTSORT, DefaultSort);
                oGeneralData.SetProperty(B1FIELD_SORTORDER, SortOrder);
                oGeneralData.SetProperty(B1FIELD_ACTIVE, ActiveString);
                oGeneralData.SetProperty(B1FIELD_TYPE, CollectionType);

                // With an empty Details list, the stored detail rows are left untouched.
                if (Details.Count > 0)
                {
                    oDetails = oGeneralData.Child(B1TABLE_DETAILS);
                    // Counted before any appends, so the removal pass below only targets rows that
                    // were already stored.
                    int storedDetailCount = oDetails.Count;

                    Details.ForEach(x =>
                    {
                        if (x.FlagAsRemove)
                            return;

                        // A LineId past the current row count is new and appended, and the count
                        // grows with each append. With two stored rows and LineIds 1, 2 and 3,
                        // rows 1 and 2 are overwritten at indexes 0 and 1, and LineId 3 is added.
                        if (x.LineId > oDetails.Count)
                        {
                            oDetail = oDetails.Add();
                            oDetail.SetProperty("U_DESCRIPTION", x.Description);
                            oDetail.SetProperty("U_DISPTEMPLATE", x.DisplayTemplate);
                            oDetail.SetProperty("U_HELPTEXT", x.HelpText);
                            oDetail.SetProperty("U_IMAGE", x.Image);
                            oDetail.SetProperty("U_LANGUAGE", x.Language);
                            oDetail.SetProperty("U_TEMPLATEPROPS", Newtonsoft.Json.JsonConvert.SerializeObject(x.TemplateProperties));
                            oDetail.SetProperty(B1FIELD_PRODUCT_PRODUCTNAME, x.WebName);
                        }
                        else
                        {
                            // LineId is one-based; the collection index is zero-based.
                            oDetails.Item(x.LineId - 1).SetProperty("U_DESCRIPTION", x.Description);
                            oDetails.Item(x.LineId - 1).SetProperty("U_DISPTEMPLATE", x.DisplayTemplate);
                            oDetails.Item(x.LineId - 1).SetProperty("U_HELPTEXT", x.HelpText);
                            oDetails.Item(x.LineId - 1).SetProperty("U_IMAGE", x.Image);
                            oDetails.Item(x.LineId - 1).SetProperty("U_LANGUAGE", x.Language);
                            oDetails.Item(x.LineId - 1).SetProperty("U_TEMPLATEPROPS", Newtonsoft.Json.JsonConvert.SerializeObject(x.TemplateProperties));
                            oDetails.Item(x.LineId - 1).SetProperty(B1FIELD_PRODUCT_PRODUCTNAME, x.WebName);
                        }
                    });

                    // Flagged details that exist in the stored record are removed from the highest
                    // LineId down, so earlier indexes stay valid.
                    foreach (var x in Details.Where(d => d.FlagAsRemove && d.LineId >= 1 && d.LineId <= storedDetailCount).OrderByDescending(d => d.LineId))
                    {
                        oDetails.Remove(x.LineId - 1);
                    }
                }

                // Stored filters are always cleared, so a collection no longer Smart keeps none.
                oDetails = oGeneralData.Child(B1TABLE_FILTERS);

                // Backwards removal keeps the indexes of unvisited rows in place.
                for (int i = oDetails.Count - 1; i >= 0; i--)
                {
                    oDetails.Remove(i);
                }

                if (CollectionType == PortalCollectionEnumUtils.CollectionTypeToString(PortalCollectionType.pct_Smart))
                {
                    if (Filters.Count > 0)
                    {
                        oDetails = oGeneralData.Child(B1TABLE_FILTERS);

                        Filters.ForEach(x =>
                        {
                            oDetail = oDetails.Add();
                            oDetail.SetProperty("U_FIELDNAME", x.FieldName);
                            oDetail.SetProperty("U_CONDITION", x.ConditionValue);
                            oDetail.SetProperty("U_VALUE", x.Value);
                            oDetail.SetProperty("U_MATCHTYPE", x.MatchType);
                        });
                    }
                }

                // Stores are replaced wholesale; an empty Stores list leaves none stored.
                oDetails = oGeneralData.Child(B1TABLE_STORES);

                for (int i = oDetails.Count - 1; i >= 0; i--)
                {
                    oDetails.Remove(i);
                }

                if (Stores.Count > 0)
                {
                    oDetails = oGeneralData.Child(B1TABLE_STORES);

                    Stores.ForEach(x =>
                    {
                        oDetail = oDetails.Add();
                        oDetail.SetProperty("U_NAME", x.Name);
                        oDetail.SetProperty("U_STOREFRONTID", x.StorefrontId);
                    });
                }

                if (CollectionType == PortalCollectionEnumUtils.CollectionTypeToString(PortalCollectionType.pct_Manual))
                {
                    if (Products.Count > 0)
                    {
                        IsProductsPresent = true;
                    }
                }
                // The key is set to Name on the loaded record, while oldCode keeps the key the
                // product rows were saved under.
                oGeneralData.SetProperty(B1FIELD_PRODUCT_CODE, Name);
                var oldCode = Code;
                Code = Name;
                oGeneralService.Update(oGeneralData);

                // Product rows under the old key are deleted whatever the type, so a collection no
                // longer Manual keeps none. They are re-added under the new Code only for a Manual
                // collection with products.
                DeleteCollectionProducts(company, oldCode);

                if (IsProductsPresent)
                {
                    InsertProductsToTable(company);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error Updating Collection:\n• Please ensure this object is registered\nIf the problem persists please restart the addon.\n" + ex.Message);
            }
            finally
            {
                if (oCompService != null)
                {
                    Marshal.ReleaseComObject(oCompService);
                    oCompService = null;
                }

                if (oGeneralService != null)
                {
                    Marshal.ReleaseComObject(oGeneralService);
                    oGeneralService = null;
                }

                if (oGeneralData != null)
                {
                    Marshal.ReleaseComObject(oGeneralData);
                    oGeneralData = null;
                }

                if (oDetail != null)
                {
                    Marshal.ReleaseComObject(oDetail);
                    oDetail = null;
                }

                if (oDetails != null)
                {
                    Marshal.ReleaseComObject(oDetails);
                    oDetails = null;
                }

            }
        }

        /// <summary>
        /// Adds a filter unless one with the same field, condition and value already exists;
        /// MatchType is not part of that check. Condition text maps to the enum, and any text not
        /// listed in the switch falls back to StartsWith. SingleOrDefault throws if Filters already
        /// holds more than one match.
        /// </summary>
        public void AddSmartFilter(int LineId, string Field, string Condition, string Value, string MatchType)
        {
            PortalCollectionFilterCondition condition = PortalCollectionFilterCondition.pcfc_StartsWith;

            switch (Condition)
            {
                case "=":
                    condition = PortalCollectionFilterCondition.pcfc_Equal;
                    break;
                case "<":
                    condition = PortalCollectionFilterCondition.pcfc_LessThan;
                    break;
                case "<=":
                    condition = PortalCollectionFilterCondition.pcfc_LessThanEqual;
                    break;
                case ">":
                    condition = PortalCollectionFilterCondition.pcfc_GreaterThan;
                    break;
                case ">=":
                    condition = PortalCollectionFilterCondition.pcfc_GreaterThanEqual;
                    break;
                case "contains":
                    condition = PortalCollectionFilterCondition.pcfc_Contains;
                    break;
                case "starts with":
                    condition = PortalCollectionFilterCondition.pcfc_StartsWith;
                    break;
            }

            if (Filters.SingleOrDefault(x =>
                                            x.FieldName == Field &&
                                            x.Condition == condition &&
                                            x.Value == Value
                                        ) != null)
                return;

            Filters.Add(new PortalCollectionFilter()
            {
                LineId = LineId,
                FieldName = Field,
                Condition = condition,
                Value = Value,
                MatchType = MatchType
            });
        }

        /// <summary>
        /// Takes the enum rather than the text form and removes the single matching filter; no
        /// match leaves Filters unchanged.
        /// </summary>
        public void RemoveSmartFilter(string Field, PortalCollectionFilterCondition Condition, string Value)
        {
            PortalCollectionFilter oFilter = Filters.SingleOrDefault(x =>
                                                                        x.FieldName == Field &&
                                                                        x.Condition == Condition &&
                                                                        x.Value == Value
                                                                    );

            if (oFilter != null)
            {
                Filters.Remove(oFilter);
            }
        }

        /// <summary>
        /// Keeps one detail per language; a call with a language already present, even one flagged
        /// for removal, does nothing. LineId is the list count plus one, so with two details the
        /// next gets 3. Because RemoveDetail only flags, the count stays aligned with stored row
        /// positions.
        /// </summary>
        public void AddDetail(string WebName, string Language, string HelpText, string Description, string Image, string DisplayTemplate, Dictionary<string, object> Properties)
        {
            if (
                Details.SingleOrDefault(x => x.Language == Language) != null)
                return;

            Details.Add(new PortalCollectionDetail()
            {
                LineId = Details.Count + 1,
                WebName = WebName,
                Language = Language,
                HelpText = HelpText,
                Description = Description,
                Image = Image,
                DisplayTemplate = DisplayTemplate,
                TemplateProperties = Properties,
                FlagAsRemove = false
            });
        }

        /// <summary>
        /// Matches by language and only sets FlagAsRemove, leaving the entry in place so Update can
        /// remove the stored row by its LineId.
        /// </summary>
        public void RemoveDetail(string WebName, string Language)
        {
            PortalCollectionDetail oDetail = Details.SingleOrDefault(x => x.Language == Language);

            if (oDetail != null)
            {
                oDetail.FlagAsRemove = true;
            }
        }

        /// <summary>
        /// Overwrites the detail for the language and clears FlagAsRemove, which also undoes a
        /// pending removal; an unknown language changes nothing.
        /// </summary>
        public void UpdateDetail(string WebName, string Language, string HelpText, string Description, string Image, string DisplayTemplate, Dictionary<string, object> Properties)
        {
            PortalCollectionDetail oDetail = Details.SingleOrDefault(x => x.Language == Language);

            if (oDetail != null)
            {
                oDetail.WebName = WebName;
                oDetail.HelpText = HelpText;
                oDetail.Description = Description;
                oDetail.Image = Image;
                oDetail.DisplayTemplate = DisplayTemplate;
                oDetail.TemplateProperties = Properties;
                oDetail.FlagAsRemove = false;
            }
        }

        /// <summary>
        /// Keeps one entry per storefront id; a repeated id keeps the first name.
        /// </summary>
        public void AddStore(string StoreId, string Name)
        {
            if (
                Stores.SingleOrDefault(x => x.StorefrontId == StoreId) != null)
                return;

            Stores.Add(new PortalCollectionStorefront()
            {
                Name = Name,
                StorefrontId = StoreId
            });
        }

        /// <summary>
        /// Removes the storefront with this id from the list only; Update then rewrites the stored
        /// stores from the list.
        /// </summary>
        public void RemoveStore(string StoreId)
        {
            PortalCollectionStorefront oDetail = Stores.SingleOrDefault(x => x.StorefrontId == StoreId);

            if (oDetail != null)
            {
                Stores.Remove(oDetail);
            }
        }

        /// <summary>
        /// Ignores a product whose ProductCode is already listed.
        /// </summary>
        public void AddProduct(PortalCollectionProduct productToAdd)
        {
            var prod = Products.FirstOrDefault(x => x.ProductCode == productToAdd.ProductCode);

            if (prod != null)

                return;

            Products.Add(productToAdd);
        }

        /// <summary>
        /// Removes the first product with this code from the list only; the product table changes
        /// on the next Update.
        /// </summary>
        public void RemoveProduct(string ProductCode)
        {
            var oProd = Products.FirstOrDefault(x => x.ProductCode == ProductCode);

            if (oProd == null)
                return;

            Products.Remove(oProd);
        }

        /// <summary>
        /// Returns the rows of the code-list query as a map from Code to Name, using the query
        /// variant for the current database type. Dictionary.Add throws if a code repeats. The
        /// recordset is released in finally, whether or not the read succeeds.
        /// </summary>
        public static Dictionary<string, string> GetCollectionList(Company company)
        {
            B1Recordset oRS = (B1Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);

            try
            {
                var vRet = new Dictionary<string, string>();
                var sQuery = QueryHelper.GetResourceQuery("SQL_GetCollectionCodeList", company.DbServerType == BoDataServerTypes.dst_HANADB);

                oRS.DoQuery(sQuery);

                while (!oRS.EoF)
                {
                    vRet.Add(oRS.Fields.Item(B1FIELD_PRODUCT_CODE).Value.ToString(), oRS.Fields.Item("Name").Value.ToString());
                    oRS.MoveNext();
                }

                return vRet;
            }
            finally
            {
                if (oRS != null)
                {
                    Marshal.ReleaseComObject(oRS);
                    oRS = null;
                }
            }
        }
    }
}
