/*
 * Declares the abstract unit-of-work contract that concrete data-access classes fill in. Callers
 * use it to run queries returning JSON, XML, DataSets or EAV object lists, to fetch, create,
 * insert, update and delete B1, UDT and UDO objects, to send batches, and to look up item prices,
 * sales activities and field metadata. The class holds no state or logic of its own. Every member
 * is abstract, so each behaviour, including any caching driven by RequestCacheConfig, lives in
 * derived classes.
 */
using System.Collections.Generic;
using B1WebClientAPI;
using B1WebClientAPI.DOL;
using B1WebClientAPI.Utilities;
using B1WebClientAPI.DAL.Caching;
using B1WebClientAPI.Utilities.Parsers;
using System.Data;
using B1WebClientAPI.DAL.Transaction;
using B1WebClientAPI.Utilities.Serializers;
using B1ServerEnabler.Utils.DTO;
using log4net;
using B1ServerEnabler.Utils.DTO.UOW;

namespace B1WebClientAPI.DAL
{
    /// <summary>
    /// Implements IUnitOfWork only by declaring its members abstract, so a subclass must override
    /// all of them before it can be instantiated.
    /// </summary>
    public abstract class BaseUnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Query methods take the query text plus optional name/value pairs; because of params,
        /// callers may pass none, which gives an empty array.
        /// </summary>
        public abstract string QueryAsJson(string query, params KeyValuePair<string, object>[] parameters);
        public abstract string QueryAsXML(string query, params KeyValuePair<string, object>[] parameters);
        public abstract DataSet QueryAsDataset(string query, params KeyValuePair<string, object>[] parameters);
        /// <summary>
        /// Overloads that take a RequestCacheConfig pass the caching settings to the implementation
        /// along with the query.
        /// </summary>
        public abstract DataSet QueryAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        public abstract IEnumerable<EavObject> QueryAsIEnumerable(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        public abstract IEnumerable<MobileEavObject> MobileQueryAsIEnumerable(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        /// <summary>
        /// The new() constraint lets implementations create an empty T to fill, and idValues is a
        /// variable-length list of key values that identifies the record.
        /// </summary>
        public abstract T RetrieveB1Object<T>(B1ObjectActionType accessType, params object[] idValues) where T : B1Object, new();
        public abstract T RetrieveB1Object<T>(B1ObjectActionType accessType, B1ObjectType type, params object[] idValues) where T : B1Object, new();
        public abstract T RetrieveB1Object<T>(B1ObjectActionType accessType, Dictionary<string, UDFMeta> includedUDFs, params object[] idValues) where T : B1Object, new();
        public abstract T RetrieveUdtObject<T>(string udtType, string id) where T : UdtObject, new();
        public abstract T RetrieveUdtObject<T>(string id) where T : UdtObject, new();
        public abstract T RetrieveUdoObject<T>(string udoType, string id) where T : UdoObject, new();
        public abstract T RetrieveUdoObject<T>(string id) where T : UdoObject, new();
        public abstract B1Data CreateNewMessageServiceObject<T>(T obj, B1ObjectActionType accessType) where T: MessageServiceObject, new();
        public abstract T CreateNewB1Object<T>() where T : B1Object, new();
        public abstract B1Data InsertB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        public abstract B1Data InsertB1Object<T>(T obj, B1ObjectActionType accessType, B1ObjectType type) where T : B1Object;
        public abstract B1Data InsertUdtObject<T>(T obj, string udtType, string udtKey) where T : UdtObject;
        public abstract B1Data InsertUdoObject<T>(T obj, string udoType) where T : UdoObject;
        /// <summary>
        /// Unlike the other insert methods, draft inserts return an object of type T rather than
        /// B1Data.
        /// </summary>
        public abstract T InsertB1DraftObject<T>(T obj, B1ObjectActionType accessType) where T : B1Object, new();
        public abstract T InsertB1DraftObject<T>(T obj, B1ObjectActionType accessType, B1ObjectType type) where T : B1Object, new();
        public abstract B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        public abstract B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType, B1ObjectType type) where T : B1Object;
        public abstract B1Data UpdateUdtObject<T>(T obj, string udtType, string udtKey) where T : UdtObject;
        public abstract B1Data UpdateUdoObject<T>(T obj, string udoType, string udoKey) where T : UdoObject;
        public abstract void DeleteB1Object<T>(T obj, B1ObjectActionType accessType) where T : B1Object;
        public abstract void DeleteUdtObject<T>(T obj) where T : UdtObject;
        /// <summary>
        /// Each batch sender returns one result object for the whole batch: B1Data for UDT batches
        /// and B1BatchResultData for unit-of-work transactions.
        /// </summary>
        public abstract B1Data SendUDTBatch(UDTBatch batch);
        public abstract B1BatchResultData SendUOWBatch(BatchTransaction batch);
        /// <summary>
        /// Price lookups come in pairs with matching signatures, the plain methods and the
        /// FromService variants, and the implementation decides where each gets its prices.
        /// </summary>
        public abstract ItemPrice GetItemPrice(ItemPriceQuery priceQuery);
        public abstract MultiItemPriceLookup GetMultipleItemPrices(MultiItemPriceLookup batchPriceQuery);
        public abstract ItemPrice GetItemPriceFromService(ItemPriceQuery priceQuery);
        public abstract MultiItemPriceLookup GetMultipleItemPricesFromService(MultiItemPriceLookup batchPriceQuery);

        public abstract SalesActivity GetActivity(int activityCode);
        public abstract B1Data InsertActivity(SalesActivity activity, B1ObjectActionType accessType);
        public abstract B1Data UpdateActivity(SalesActivity activity, B1ObjectActionType accessType);
        public abstract DataSet ChoiceListAsDataset(string query, params KeyValuePair<string, object>[] parameters);
        public abstract DataSet ChoiceListAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters);
        /// <summary>
        /// Metadata lookups are keyed by table name and return dictionaries with string keys.
        /// </summary>
        public abstract Dictionary<string, UDFMeta> GetUDFMeta(string tableName);
        public abstract Dictionary<string, B1ObjectFields> GetFieldMeta(string tableName);

    }
}
