namespace B1OpportunityManager.BLL
{
    using B1ServerEnabler.Utils.DTO;
    using B1WebClientAPI.DAL;
    using B1WebClientAPI.DAL.Caching;
    using B1WebClientAPI.DOL;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// This class provides additional capability to extract/parse the Query parameters contained 
    /// in the attribute definitions of the query templates stored the B1 DB. 
    /// </summary>
    public class QueryRepository : BaseRepository
    {
        /// <summary>
        /// Gets Sales Opportunities Linked to specified Sales Person Code
        /// </summary>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOpps(string interval, string salesPersonCode)
        {
            // The interval code maps to the DatePart value the query expects. Any code not listed
            // below, including null or empty, becomes "1". For example, "QR" gives "2", "YR" gives
            // "3" and "AL" gives "4".
            string dateInterval = "1";
            // A null interval still gets past this check. It matches none of the codes, so the
            // value stays "1".
            if (interval != String.Empty)
            {
                // Only one code can match, so using a separate if here gives the same result as
                // else-if.
                if (interval == "QR")
                    dateInterval = "2";
                if (interval == "YR")
                    dateInterval = "3";
                else if (interval == "AL")
                    dateInterval = "4";

            }

            // The query reads its parameters by name, so "DatePart" and "SlpCode" must keep this
            // exact spelling.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("DatePart", dateInterval),
                new KeyValuePair<string, object>("SlpCode", salesPersonCode)
            };

            // All queries live in the "OP/" category on the server, so the full name here is
            // "OP/_OMAN_SALESOPPS.aspx".
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPPS.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets Sales Opportunities Linked to CardCode
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetCardCodeOpps(string cardCode, string salesPersonCode)
        {
            // Queries that take a business partner use the lower-case key "cardCode" together with
            // "SPCODE", which restricts results to the given sales person.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_OPPS_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets Sales Opportunity defails linked to Sales Opp ID
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity ID</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppDetails(string oppDocNum, string salesPersonCode)
        {
            // The opportunity detail queries all pass the same pair, "SPCODE" and "OPPNUM". Only
            // the query name differs from one method to the next.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_OPPDETAIL_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity and UDF fields from Table: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsPotential(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_PT.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity and UDF fields from Table: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsGeneral(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_GEN.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity Stage Steps Table: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsStages(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_STAGES.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity Partners child table from: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsPartners(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]  
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_PARTNERS.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity Competitors Child table From: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsComp(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_COMP.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Opportunity Summary fields From: OOPR
        /// </summary>
        /// <param name="oppDocNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsSummary(string oppDocNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_SUMMARY.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Oppportunity Activity Records Linked to B1 Opp Table: OCLG
        /// </summary>
        /// <param name="oppNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetActivitiesByOpportunity(string oppNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_ACT.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Interest Records linked to B1 Opp Table: U_ZEDS_OPPMAN_INTS
        /// </summary>
        /// <param name="oppNum">Sales Opportunity Number</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetInterestsByOpportunity(string oppNum, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("OPPNUM", oppNum)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_INTS.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner details from Table: OCRD
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <returns>Dataset</returns>
        public DataSet GetBusinessPartnerCode(string cardCode)
        {
            // The business partner code is sent as "TEXTVAL", the name the check query uses for
            // its parameter.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("TEXTVAL", cardCode)
            };

            // This call uses the overload without CacheConfig, so the cache settings of this
            // instance are not passed along.
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_BPCODE_CHECK.aspx", args);
        }
        /// <summary>
        /// Gets B1 Sales Opportunity Linked to BP Table: OOPR
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesOppsByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_SALESOPP_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Catalog Numbers Table: OSCN
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetSalesItemsByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_POPITEMS_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Addresses Table: CRD1.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetAddressesByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ADDY_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Conctacts Table: OCPR.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetContactsByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),                
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_CONTACTS_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Open Orders Table: ORDR.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetOrdersByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),                
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ORDERS_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Open Quotations Table: OQUT.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetQuotesByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_QUOTES_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Open Deliveries Table: ODLN.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetDeliveriesByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_DELIVERY_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Open Invoices Table: OINV.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetInvoicesByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_INVOICE_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets B1 Business Partner Open Activities Table: OCLG.
        /// </summary>
        /// <param name="cardCode">Business Partner Code</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetActivitiesByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ACT_CARDCODE.aspx", this.CacheConfig, args);
        }
        /// <summary>
        /// Gets Open Service Calls by carCode and salesPerson
        /// </summary>
        /// <param name="cardCode">BP Card Code.</param>
        /// <param name="salesPersonCode">Sales Person Code</param>
        public DataSet GetOpenServiceCallsByCardCode(string cardCode, string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("cardCode", cardCode)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_BP_SERVICE.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// This query is filtered by opportunity number alone and sends no sales person code.
        /// </summary>
        public DataSet GetActivitieStagesByOpportunity(string oppDocNum)
        {
            // The only parameter is "OPPNUM", so every sales person gets the same stage rows.
            var args = new KeyValuePair<string, object>[]
            {                
                new KeyValuePair<string, object>("OPPNUM", oppDocNum)
            };
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ACT_STAGES.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Gets B1 Activitites Assigned to specified Sales Person Code
        /// </summary>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <param name="startDate">Start datetime to gather records from</param>
        /// <param name="endDate">End datetime to gather records from</param>
        /// <returns>Dataset</returns>
        public DataSet GetActivitiesCalendarView(string salesPersonCode, string startDate, string endDate)
        {
            // The dates are passed on as strings without any parsing. Their format must be one the
            // query accepts.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("STARTDATE", startDate),
                new KeyValuePair<string, object>("ENDDATE", endDate)
            };
            // This turns caching off so each calendar request reads current activities. The
            // setting stays off for every later call on this instance, including calls to other
            // methods.
            this.CacheConfig.UseCache = false;
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ACT_CALVIEW.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Gets B1 Activitites Assigned to specified Sales Person Code
        /// </summary>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet GetActivitiesList(string salesPersonCode)
        {
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode)
            };
            // This has the same effect as in the calendar view: caching stays disabled on this
            // instance after the call returns.
            this.CacheConfig.UseCache = false;
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_ACT_LIST.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Query Opps and Activities by BP Code or Name.
        /// </summary>
        /// <param name="searchStr">Filter Expression. Supports LIKE syntax.</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet FindBusinessPartnersByCardCodeOrName(string searchStr, string salesPersonCode)
        {
            // The search text goes to the query unchanged, so any LIKE wildcards must already be
            // included by the caller.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("SearchStr", searchStr)
            };

            // This uses the overload without CacheConfig, as the opportunity search below also
            // does.
            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_BPSEARCH.aspx", args);
        }

        /// <summary>
        /// Query Oppportunities by BP Code or Name.
        /// </summary>
        /// <param name="searchStr">Filter Expression. Supports LIKE syntax.</param>
        /// <param name="salesPersonCode">Sales Person Code linked to UI User</param>
        /// <returns>Dataset</returns>
        public DataSet FindOpportunityByCardCodeOrName(string searchStr, string salesPersonCode)
        {
            // The search text is passed on unchanged in the same way as in the business partner
            // search.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("SPCODE", salesPersonCode),
                new KeyValuePair<string, object>("SearchStr", searchStr)
            };

            return UnitOfWork.QueryAsDataset(QUERY_CATEGORY + "_OMAN_OPPSEARCH.aspx", args);
        }

        /// <summary>
        /// Tool of Extracting XPath Parameter Nodes values. 
        /// </summary>
        /// <param name="startNode">XML Node to Start from.</param>
        /// <param name="xpath">XML XPath to query parameters under the provided Start node.</param>
        public static string ExtractXpathParamValue(XmlNode startNode, string xpath)
        {
            // An empty string is returned whenever nothing usable is found, and never null.
            string returnText = string.Empty;
            // A null or empty XPath returns an empty string without touching startNode. For any
            // other XPath, startNode must not be null.
            if (!string.IsNullOrEmpty(xpath))
            {
                // Only the first node that matches is used.
                XmlNode xmlnode = startNode.SelectSingleNode(xpath);
                if (xmlnode != null)
                {
                    if (xmlnode.NodeType == XmlNodeType.Element)
                    {
                        // Only the first child's text is read. For <a>x<b/>y</a> the result is
                        // "x", and an element whose first child is not text gives an empty string.
                        if (xmlnode.HasChildNodes)
                            if (xmlnode.FirstChild.NodeType == XmlNodeType.Text)
                                returnText = xmlnode.FirstChild.InnerText;
                    }
                    else if (xmlnode.NodeType == XmlNodeType.Attribute | xmlnode.NodeType == XmlNodeType.Text)
                        returnText = xmlnode.Value;
                }
            }
            // Nodes of any type other than element, attribute or text, such as CDATA, also give an
            // empty string.
            return returnText;
        }
    }
}
