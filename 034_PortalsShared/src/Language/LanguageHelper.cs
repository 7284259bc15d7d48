using B1WebClientAPI.DAL;
using B1WebClientAPI.DAL.Caching;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Web;

namespace Portals.Shared.Language
{
    /// <summary>
    /// Helper class to denote which language to use to get query.
    /// </summary>
    public class LanguageHelper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Query for test if translated version of current query is available
        private static readonly UnitOfWork UOW = new UnitOfWork();
        private static readonly RequestCacheConfig BaseCacheConfig = new RequestCacheConfig();

        public static string B1WEBAPI_PATH = "B1WebAPI_";

        /// <summary>
        /// Get the translated MenuID for a report
        /// </summary>
        /// <param name="reportID">MenuID</param>
        /// <param name="queries">List of Queries that have been translated</param>
        /// <param name="menuIDs">List of MenuIDs that have been translated</param>
        /// <returns>If translation can be found based on queries, return queries.Langauge version; otherwise, menuIDs itself.</returns>
        public static string GetTranslatedReport(string reportID, string[] queries, string[] menuIDs)
        {
            // English or no Locale cookie means no translation, so the report ID is used as is.
            if (string.IsNullOrEmpty(QueryLanguage))
            {
                return reportID;
            }
            if (queries == null || queries.Length == 0 || menuIDs == null || menuIDs.Length == 0)
            {
                return reportID;
            }

            try
            {
                // If reportID is not listed, i is -1 and the indexer throws; the catch below turns
                // that into returning reportID.
                int i = Array.FindIndex(menuIDs, w => w == reportID);

                string[] list = queries[i].Split('/');

                // Inserts the language before the slash, e.g. "accountData/list" with "de" becomes
                // "accountData_de/list"; a query with no slash throws and falls back.
                string translated_query = $"{list[0]}_{QueryLanguage}/{list[1]}";

                int found = Array.FindIndex(queries, k => k == translated_query);

                // A missing translation makes found -1, which throws and falls back to reportID.
                // queries and menuIDs must be parallel arrays of equal order.
                return menuIDs[found];
            }
            catch (Exception ex)
            {
                log.Debug(ex.ToString());
                return reportID;
            }
        }

        /// <summary>
        /// Iterate through all active queries and return the Query Title(s) and Query Category(s) to client if they are found.
        /// If not found, check if translate query is available.
        /// </summary>
        /// <param name="QueryCategory">Query Category</param>
        /// <param name="Query">Query Title</param>
        /// <returns>Query Category - Query Title</returns>
        /// <example>accountData/businessPartnerMasterDataList_de.aspx</example>
        public static string GetTranslatedQuery(string QueryCategory, string Query)
        {
            // Category is stored with the B1WebAPI_ prefix, e.g. "accountData/" becomes
            // "B1WebAPI_accountData".
            string B1QueryCategory = $"{B1WEBAPI_PATH}{QueryCategory.TrimEnd('/')}";
            // With no language this yields a trailing "_" category, which normally finds nothing
            // and falls to the default.
            string translatedQueryCategory = $"{B1QueryCategory}_{QueryLanguage}";
            // The existence check uses the title without ".aspx", while the returned path keeps
            // the caller's Query as given.
            string B1Query = Query.EndsWith(".aspx") ? Query.Substring(0, Query.Length - 5) : Query;
            // 1. We found Query with language suffix so return results immediately.  
            // 2.   If we do not find query with language suffix and we're not looking
            //      for an English version, fall back to the default query.
            if (ExistsQueryResults(translatedQueryCategory, B1Query).Tables[0].Rows.Count > 0)
            {
                log.Debug($"Found translation query for {QueryLanguage}");
                // Strips the B1WebAPI_ prefix again so the result is relative, e.g.
                // "accountData_de/businessPartnerMasterDataList_de.aspx".
                return $"{translatedQueryCategory.Substring(B1WEBAPI_PATH.Length, translatedQueryCategory.Length - B1WEBAPI_PATH.Length)}/{Query}";
            }
            else if (ExistsQueryResults(B1QueryCategory, B1Query).Tables[0].Rows.Count > 0)
            {
                log.Debug("Found default query");
                return $"{B1QueryCategory.Substring(B1WEBAPI_PATH.Length, B1QueryCategory.Length - B1WEBAPI_PATH.Length)}/{Query}";
            }
            else
            {
                // We didn't find the default query, and no alternate language query was found. 
                throw new Exception($"ERROR CODE: POR-36. Query Category {B1QueryCategory} not found. Ensure base metadata has been properly installed.");
            }
        }

        /// <summary>
        /// Check if a query category and query title exists in list of active queries in query file.
        /// </summary>
        /// <param name="B1QueryCategory"></param>
        /// <param name="B1Query"></param>
        /// <returns></returns>
        static DataSet ExistsQueryResults(string B1QueryCategory, string B1Query)
        {
            var list = new List<KeyValuePair<string, object>>();
            list.Add(new KeyValuePair<string, object>("B1Query", HttpUtility.UrlEncode(B1Query)));
            list.Add(new KeyValuePair<string, object>("B1Category", HttpUtility.UrlEncode(B1QueryCategory)));
            // Uses one static UnitOfWork and cache config shared by all requests.
            return UOW.QueryAsDataset($"{string.Empty}ExistsQuery.aspx", BaseCacheConfig, list.ToArray());
        }

        /// <summary>
        /// If current culture is not English, get two letter ISO language name.
        /// </summary>
        public static string QueryLanguage
        {
            get
            {
                if (HttpContext.Current.Request.Cookies["Locale"] != null
                    && !HttpContext.Current.Request.Cookies["Locale"].Value.StartsWith("en"))
                {
                    // Reading this property also sets the thread's UI culture from the cookie; an
                    // unknown culture name throws CultureNotFoundException.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(HttpContext.Current.Request.Cookies["Locale"].Value);
                    return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Return query language suffixed with underscore.
        /// </summary>
        public static string QueryLanguageSuffix
        {
            get
            {
                string language = QueryLanguage;
                // The "en" check repeats QueryLanguage's rule, so an empty result already covers
                // English.
                if (!string.IsNullOrEmpty(language) && !language.StartsWith("en"))
                {
                    return "_" + language;
                }
                return string.Empty;
            }
        }
    }
}
