/*
 * Loads web store settings for a company at construction: the default store front from the portal
 * configuration table, and the English locale code from a resource query. GetDefaultStoreCode
 * reads the row keyed "ZB2BCFG1" and throws if it is missing. It sets DefaultStoreCode only when
 * the config field is not empty. GetEnglishLocaleCode takes the Code of the first returned row and
 * leaves EnglishLocaleCode null when no row comes back.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;
using SAPbobsCOM;

namespace melriNex.Helpers
{
    public class WebstoreUtils
    {
        private const string UDF_WELTEVIA_CONFIG = "U_zed_Config";

        private static string UDT_PORTAL_CONFIG { get { return UDTComplianceHelper.GetUDTPrefix("Z_PORTAL_CONFIG"); } }


        private Company Company { get; set; }

        private string DefaultStoreCode { get; set; }

        public string DefaultStoreFront { get; set; }

        public string EnglishLocaleCode { get; set; }

        public ExpandoObject DefaultLabels { get; set; }
        /// <summary>
        /// Blanks the Value of every nested label in DefaultLabels in place and returns that same
        /// object, so reading this property also clears DefaultLabels. Each outer entry must hold
        /// an ExpandoObject whose entries are objects with a Value member.
        /// </summary>
        public ExpandoObject EmptyValueDefaultLabels
        {
            get
            {
                IDictionary<string, object> dic = DefaultLabels;
                if (dic.Count > 0)
                {
                    foreach (var outerKv in dic)
                    {
                        IDictionary<string, object> inner = outerKv.Value as ExpandoObject;
                        if (inner.Count > 0)
                        {
                            foreach (var innerKv in inner)
                            {
                                dynamic uieltrans = inner[innerKv.Key] as ExpandoObject;
                                uieltrans.Value = string.Empty;
                            }
                        }
                    }
                }

                return dic as ExpandoObject;
            }
        }

        public WebstoreUtils(Company company)
        {
            Company = company;
            // The store code is read first; if that throws, the locale lookup never runs and the
            // constructor fails.
            GetDefaultStoreCode();
            GetEnglishLocaleCode();
        }

        private void GetDefaultStoreCode()
        {
            using (var userTableReader = new UserTableReader(Company))
            {
                var webCFG = userTableReader.GetUserTable(UDT_PORTAL_CONFIG);

                if (!webCFG.GetByKey("ZB2BCFG1"))
                {
                    throw new Exception("Key does not exist.");
                }

                var default_config = webCFG.UserFields.Fields.Item(UDF_WELTEVIA_CONFIG).Value.ToString();

                if (!string.IsNullOrEmpty(default_config))
                {
                    // Deserialized through B2BConfig, keeping only its DefaultStoreFront, which
                    // goes into the private DefaultStoreCode rather than the public
                    // DefaultStoreFront.
                    var cfg = welnoTra.BLL.Objects.B2BConfig.Deserialize(default_config);

                    DefaultStoreCode = cfg.DefaultStoreFront;
                }
            }
        }

        private void GetEnglishLocaleCode()
        {
            using (var recordReader = new RecordSetReader(Company))
            {
                string query = QueryHelper.GetGenericResourceQuery("_ZEDS_GetEnglishLocaleCode");
                var rec_locale = recordReader.GetRecordSet(query);
                if (rec_locale.RecordCount > 0)
                {
                    EnglishLocaleCode = rec_locale.Fields.Item("Code").Value.ToString();
                }

            }
        }
    }
}
