/*
 * Declares the data-access contract callers use to run queries; to read, create, insert, update,
 * delete and batch B1, UDT and UDO objects; to look up item prices and sales activities; and to
 * read field metadata. Query methods take a query string and optional name/value parameters, and
 * some overloads also take a RequestCacheConfig. The interface holds no state and declares no
 * required call order, so callers depend only on these signatures.
 */
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DAL.Caching;
using B1WebClientAPI.DAL.Transaction;
using B1WebClientAPI.DOL;
using System;
using System.Collections.Generic;
using System.Data;

namespace B1WebClientAPI.DAL{
    public interface IUnitOfWork
    {
        #region Query Methods
        /// <summary>
        /// The query overloads differ in return shape: a JSON string, an XML string or a DataSet.
        /// Parameter values are typed object, so any value can be passed per name, and a call with
        /// no parameters passes an empty array.
        /// </summary>
        string QueryAsJson(string query, params KeyValuePair<string, object>[] parameters);
        string QueryAsXML(string query, params KeyValuePair<string, object>[] parameters);
        DataSet QueryAsDataset(string query, params KeyValuePair<string, object>[] parameters);
        /// <summary>
        /// The RequestCacheConfig overloads sit beside the plain ones, and config comes before the
        /// parameters because a params parameter must be last.
        /// </summary>
        DataSet QueryAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        /// <summary>
        /// Returns EavObject items rather than a DataSet, and is declared only in a form that takes
        /// a config.
        /// </summary>
        IEnumerable<EavObject> QueryAsIEnumerable(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        DataSet ChoiceListAsDataset(string query, params KeyValuePair<string, object>[] parameters);
        DataSet ChoiceListAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        #endregion

        #region B1 Object Methods

        #region Get Methods
        /// <summary>
        /// The new() constraint lets implementations construct T themselves. idValues is a params
        /// array, so several key values can be passed. Other overloads add an explicit B1ObjectType
        /// or a string-keyed UDF map.
        /// </summary>
        T RetrieveB1Object<T>(B1ObjectActionType accessType, params object[] idValues) where T : B1Object, new();
        T RetrieveB1Object<T>(B1ObjectActionType accessType, B1ObjectType type, params object[] idValues) where T : B1Object, new();
        T RetrieveB1Object<T>(B1ObjectActionType accessType, Dictionary<string, UDFMeta> includedUDFs, params object[] idValues) where T : B1Object, new();
        /// <summary>
        /// UDT and UDO lookups take one string id, and the single-argument overloads take no type
        /// name.
        /// </summary>
        T RetrieveUdtObject<T>(string udtType, string id) where T : UdtObject, new();
        T RetrieveUdtObject<T>(string id) where T : UdtObject, new();
        T RetrieveUdoObject<T>(string udoType, string id) where T : UdoObject, new();
        T RetrieveUdoObject<T>(string id) where T : UdoObject, new();
        #endregion;

        #region Create Methods
        /// <summary>
        /// Requires T to have a parameterless constructor.
        /// </summary>
        T CreateNewB1Object<T>() where T : B1Object, new();
        #endregion

        #region Add Methods
        /// <summary>
        /// Insert and update calls return B1Data, and the UDT variants also take a key string.
        /// </summary>
        B1Data InsertB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        B1Data InsertUdtObject<T>(T obj, string udtType, string udtKey) where T : UdtObject;
        B1Data InsertUdoObject<T>(T obj, string udoType) where T : UdoObject;
        #endregion

        #region Update Methods

        B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType, B1ObjectType type) where T : B1Object;
        B1Data UpdateUdtObject<T>(T obj, string udtType, string udtKey) where T : UdtObject;
        B1Data UpdateUdoObject<T>(T obj, string udoType, string udoKey) where T : UdoObject;
        #endregion
        
        #region Batch Methods
        B1Data SendUDTBatch(UDTBatch batch);
        /// <summary>
        /// UOW batches return B1BatchResultData, unlike UDT batches, which return B1Data.
        /// </summary>
        B1BatchResultData SendUOWBatch(BatchTransaction batch);

        #region Item Price Query
        ItemPrice GetItemPrice (ItemPriceQuery priceQuery);
        /// <summary>
        /// Takes and returns the same MultiItemPriceLookup type.
        /// </summary>
        MultiItemPriceLookup GetMultipleItemPrices(MultiItemPriceLookup batchPriceQuery);
        /// <summary>
        /// Get item price using Service Layer
        /// </summary>
        /// <param name="priceQuery"></param>
        /// <returns></returns>
        ItemPrice GetItemPriceFromService(ItemPriceQuery priceQuery);
        /// <summary>
        /// Get multiple item price using Service Layer
        /// </summary>
        /// <param name="batchPriceQuery"></param>
        /// <returns></returns>
        MultiItemPriceLookup GetMultipleItemPricesFromService(MultiItemPriceLookup batchPriceQuery);
        #endregion

        #region SalesActivity Methods
        SalesActivity GetActivity(int activityCode);
        B1Data InsertActivity(SalesActivity activity, B1ObjectActionType accessType);
        B1Data UpdateActivity(SalesActivity activity, B1ObjectActionType accessType);
        #endregion

        #endregion
        
        #region Draft Entry methods
        /// <summary>
        /// Unlike InsertB1Object, this returns a T rather than B1Data and carries the new()
        /// constraint.
        /// </summary>
        T InsertB1DraftObject<T>(T obj, B1ObjectActionType accessType) where T : B1Object, new();
        #endregion
        
        #region Delete Methods
        /// <summary>
        /// Delete methods return void, so their outcome cannot be reported through a return value.
        /// </summary>
        void DeleteB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        void DeleteUdtObject<T>(T obj) where T : UdtObject;
        #endregion

        #endregion

        #region Meta Queries

        #region DI Data
        /// <summary>
        /// The UDF map has the same type that the RetrieveB1Object overload accepts as
        /// includedUDFs.
        /// </summary>
        Dictionary<string, UDFMeta> GetUDFMeta(string tableName);
        Dictionary<string, B1ObjectFields> GetFieldMeta(string objectName);
        #endregion

        #endregion
    }
}
