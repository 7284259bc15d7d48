namespace B1OpportunityManager.BLL
{
    using B1ServerEnabler.Utils.DTO;
    using B1WebClientAPI.DAL.Caching;
    using B1WebClientAPI.DOL;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Extracts and Parses B1 Meta-Data Mapping content and stores that content in hash-tables for query performance.    
    /// </summary>
    public class MetaDataRepository : BaseRepository
    {
        /// <summary>
        /// This is a query name without the category prefix. QUERY_CATEGORY is added in front of it
        /// when the query runs.
        /// </summary>
        private const string METADATA_QUERY = "_OMAN_UDFS.aspx";
        /// <summary>
        /// This is the attribute on each returned row that holds the user defined field name used
        /// as the filter key.
        /// </summary>
        private const string METADATA_FIELD = "udt_ZEDS_OPPMAN_UDFS_U_Z_FIELDNAME";

        /// <summary>
        /// Gets the Meta Data collection filtered to the configured user defined fields.
        /// </summary>
        public Dictionary<string, UDFMeta> GetFilteredUDFMeta(string tableName)
        {
            // This is the full set of user defined field metadata for the table. The returned
            // dictionary keeps only the names listed by the configured query.
            Dictionary<string, UDFMeta> udfMetaData = UnitOfWork.GetUDFMeta(tableName);
            Dictionary<string, UDFMeta> udfMetaDataFiltered = new Dictionary<string, UDFMeta>();
            // When the table has no user defined fields, or the lookup returns null, the result is
            // an empty dictionary and the configuration query is never run.
            if (udfMetaData != null && udfMetaData.Keys.Count > 0)
            {
                var args = new KeyValuePair<string, object>[]
                {
                    new KeyValuePair<string, object>("TABLENAME", tableName),
                };
                // This raises the cache duration on the shared CacheConfig. The new value stays in
                // effect for any later query made through this instance.
                CacheConfig.CacheDurationInSeconds = 5000;
                // ToList below runs the whole sequence once before filtering begins.
                var udfEavObjects = UnitOfWork.QueryAsIEnumerable(QUERY_CATEGORY + METADATA_QUERY, this.CacheConfig, args);
                foreach (EavObject eavObject in udfEavObjects.ToList())
                {
                    // filter the UDF Metadata to the set specified in _OMAN_UDFS.aspx.
                    String udfPropName = eavObject.Attributes.First(t => t.Name == METADATA_FIELD).Value;
                    // The field name is read outside this try block. A row without METADATA_FIELD
                    // throws InvalidOperationException from First, and that exception is not
                    // wrapped.
                    try
                    {
                        // First throws InvalidOperationException when the configured name is
                        // missing from the table's metadata, and that case is wrapped below. If
                        // the same name is listed twice, Add throws ArgumentException, which is
                        // not caught here.
                        udfMetaDataFiltered.Add(udfPropName, udfMetaData.First(t => t.Key == udfPropName).Value);
                    }
                    catch (InvalidOperationException e)
                    {
                        // The new message names both the table and the missing field. The original
                        // exception is kept as the inner exception.
                        throw new Exception(tableName + "- User defined field named " + udfPropName + " not found in collection!", e);
                    }
                }
            }
            // Keys are added in the order the configuration query returns them.
            return udfMetaDataFiltered;
        }



    }
}
