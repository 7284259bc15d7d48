/*
 * Gives typed access to B1 data by building a new manager object on each call (query, object, UDT,
 * UDO, message, price, batch, metadata and activity managers) and never keeping state between
 * calls apart from the static logger. Reads pass parser output back as typed objects stamped with
 * the requested access type, while writes first flatten the typed object to an EavObject through
 * the matching parser and then send it. Raw response strings from writes are wrapped by calling
 * Init on a new B1Data, or on B1BatchResultData for unit-of-work batches. Query overloads without
 * a RequestCacheConfig switch caching off, and those that take one attach a SystemCacheManager to
 * it before running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security;
using System.Linq;
using System.IO;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using B1WebClientAPI.DAL.Caching;
using B1WebClientAPI.DAL.Managers;
using B1WebClientAPI.DAL.Transaction;

using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Reflection;
using B1WebClientAPI.Utilities;
using B1WebClientAPI.Utilities.Parsers;

using B1ServerEnabler.Utils.DTO;

namespace B1WebClientAPI.DAL
{
    /// <summary>
    /// Concrete BaseUnitOfWork whose overrides each map to one manager call, so callers depend only
    /// on the base contract.
    /// </summary>
    public class UnitOfWork : BaseUnitOfWork
    {
        /// <summary>
        /// Logger named after the declaring type, resolved by reflection at type initialisation so
        /// the name follows this class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region query

        /// <summary>
        /// Each call gets its own B1QueryManager with caching off, so results always reflect the
        /// current data; the third argument "query" is the same label the other query methods pass,
        /// while choice lists pass "choices".
        /// </summary>
        public override string QueryAsJson(string query, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = new RequestCacheConfig() { UseCache = false };
            return queryManager.ExecuteQueryAsJson(query, parameters, "query");
        }

        /// <summary>
        /// Same uncached path as QueryAsJson but returns XML, and ExecuteQueryAsXML takes no label
        /// argument.
        /// </summary>
        public override string QueryAsXML(string query, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = new RequestCacheConfig() { UseCache = false };
            return queryManager.ExecuteQueryAsXML(query, parameters);
        }

        /// <summary>
        /// The caller's config decides whether caching applies, but its CacheManager is overwritten
        /// with a new SystemCacheManager on every call, so any cache manager the caller set does
        /// not survive.
        /// </summary>
        public override DataSet QueryAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = config;
            config.CacheManager = new SystemCacheManager();
            return queryManager.ExecuteQueryAsDataSet(query, parameters, "query");
        }

        /// <summary>
        /// Uncached counterpart of the config overload above, building a fresh RequestCacheConfig
        /// with UseCache false.
        /// </summary>
        public override DataSet QueryAsDataset(string query, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = new RequestCacheConfig() { UseCache = false };
            return queryManager.ExecuteQueryAsDataSet(query, parameters, "query");
        }

        /// <summary>
        /// Returns EavObject rows rather than a DataSet; cache handling matches the config overload
        /// of QueryAsDataset, including replacing the caller's CacheManager.
        /// </summary>
        public override IEnumerable<EavObject> QueryAsIEnumerable(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = config;
            config.CacheManager = new SystemCacheManager();
            return queryManager.ExecuteQuery(query, parameters);
        }

        /// <summary>
        /// Mobile variant of QueryAsIEnumerable that calls ExecuteMobileQuery, with the same cache
        /// setup.
        /// </summary>
        public override IEnumerable<MobileEavObject> MobileQueryAsIEnumerable(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = config;
            config.CacheManager = new SystemCacheManager();
            return queryManager.ExecuteMobileQuery(query, parameters);
        }

        #endregion

        #region choice lists

        public override DataSet ChoiceListAsDataset(string query, RequestCacheConfig config, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            // The caller's duration is always overwritten: 5000 seconds, about 83 minutes,
            // whatever was passed in; UseCache is left as the caller set it, so caching can still
            // be switched off.
            config.CacheDurationInSeconds = 5000;
            queryManager.CacheConfig = config;
            config.CacheManager = new SystemCacheManager();

            return queryManager.ExecuteQueryAsDataSet(query, parameters, "choices");
        }

        /// <summary>
        /// Choice list without a config, so caching is off and the "choices" label is passed as in
        /// the cached overload.
        /// </summary>
        public override DataSet ChoiceListAsDataset(string query, params KeyValuePair<string, object>[] parameters)
        {
            B1QueryManager queryManager = new B1QueryManager();
            queryManager.CacheConfig = new RequestCacheConfig() { UseCache = false };
            return queryManager.ExecuteQueryAsDataSet(query, parameters, "choices");
        }

        #endregion

        #region b1 object retrieval

        /// <summary>
        /// Resolves the B1ObjectType from T through GetObjectType and delegates, so T must carry
        /// whatever GetObjectType reads.
        /// </summary>
        public override T RetrieveB1Object<T>(B1ObjectActionType accessType, params object[] idValues)
        {
            return RetrieveB1Object<T>(accessType, typeof(T).GetObjectType(), idValues);
        }


        public override T RetrieveB1Object<T>(B1ObjectActionType accessType, B1ObjectType type, params object[] idValues)
        {
            B1ObjectManager objectManager = new B1ObjectManager();
            // The manager's raw result is turned into T by B1ObjectParser, then AccessType is
            // stamped on it; InsertB1Object and InsertB1DraftObject later read this value and
            // refuse objects stamped Display.
            T returnObject = B1ObjectParser.Parse<T>(objectManager.Retrieve(type, accessType, idValues));
            //set the access type
            returnObject.AccessType = accessType;
            return returnObject;
        }


        /// <summary>
        /// Same as the type-inferred overload but also attaches UDF metadata; a null includedUDFs
        /// leaves IncludedUDFs as the parser produced it.
        /// </summary>
        public override T RetrieveB1Object<T>(B1ObjectActionType accessType, Dictionary<string, UDFMeta> includedUDFs, params object[] idValues)
        {
            B1ObjectManager objectManager = new B1ObjectManager();
            T returnObject = B1ObjectParser.Parse<T>(objectManager.Retrieve(typeof(T).GetObjectType(), accessType, idValues));
            //set the appropriate udfs
            if (includedUDFs != null)
            {
                returnObject.IncludedUDFs = includedUDFs;
            }
            //set the access type
            returnObject.AccessType = accessType;
            return returnObject;
        }


        /// <summary>
        /// XML counterpart of RetrieveB1Object that infers the object type from T and delegates.
        /// </summary>
        public B1Data RetrieveB1ObjectForXML<T>(B1ObjectActionType accessType, params object[] idValues)
        {
            return RetrieveB1ObjectForXML<T>(accessType, typeof(T).GetObjectType(), idValues);
        }


        /// <summary>
        /// Unlike the typed retrievals, no parsing or AccessType stamping happens; the raw XML
        /// string is handed to B1Data.Init.
        /// </summary>
        public B1Data RetrieveB1ObjectForXML<T>(B1ObjectActionType accessType, B1ObjectType type, params object[] idValues)
        {
            B1ObjectManager objectManager = new B1ObjectManager();

            //retrieve the object as xml
            string b1Data = objectManager.RetrieveXML(type, accessType, idValues);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }


        /// <summary>
        /// The result of RetrieveJSON is cast to String, so a non-string result throws
        /// InvalidCastException, while null passes through as null.
        /// </summary>
        public string RetrieveB1ObjectForJSON<T>(B1ObjectActionType accessType, B1ObjectType type, params object[] idValues)
        {
            B1ObjectManager objectManager = new B1ObjectManager();

            //retrieve the object as json
            object returnJson = objectManager.RetrieveJSON(type, accessType, idValues);
            return (String) returnJson;
        }


        /// <summary>
        /// Retrieves a user-defined table row by type name and key and parses it into T through
        /// B1UDTParser.
        /// </summary>
        public override T RetrieveUdtObject<T>(string udtType, string id)
        {
            B1UDTManager udtManager = new B1UDTManager();
            return B1UDTParser.Parse<T>(udtManager.Retrieve(udtType, id));
        }


        /// <summary>
        /// The UDT type name comes from T's element name via GetElementName, then the explicit
        /// overload runs.
        /// </summary>
        public override T RetrieveUdtObject<T>(string id)
        {
            string udtType = typeof(T).GetElementName();
            return RetrieveUdtObject<T>(udtType, id);
        }

        /// <summary>
        /// UDO counterpart of the UDT overload above, deriving the UDO type name from T's element
        /// name.
        /// </summary>
        public override T RetrieveUdoObject<T>(string id)
        {
            string udoType = typeof(T).GetElementName();
            return RetrieveUdoObject<T>(udoType, id);
        }

        /// <summary>
        /// Retrieves by UDO type and id and parses the result through B1UDOParser.
        /// </summary>
        public override T RetrieveUdoObject<T>(string udoType, string id)
        {
            B1UDOManager udoManager = new B1UDOManager();
            return B1UDOParser.Parse<T>(udoManager.Retrieve(udoType, id));
        }
        #endregion

        #region b1 messages
        /// <summary>
        /// Converts through B1MessageParser rather than B1ObjectParser, sends the EAV form through
        /// the message service, and wraps the reply string in B1Data.
        /// </summary>
        public override B1Data CreateNewMessageServiceObject<T>(T obj, B1ObjectActionType accessType)
        {
            //convert to eav object
            EavObject eavObject = B1MessageParser.ToEavObject(obj, false);

            B1MessageServiceManager manager = new B1MessageServiceManager();
            //send object
            string b1Data = manager.Send(eavObject);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }
        #endregion
        #region b1 object


        public override T CreateNewB1Object<T>()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Display guard relies on the AccessType stamped at retrieval, so an object fetched
        /// for display cannot be sent back as an insert; the send uses T's object type and the
        /// object's own ObjectKey.
        /// </summary>
        public override B1Data InsertB1Object<T>(T obj, B1ObjectActionType accessType)
        {
            if (obj.AccessType == B1ObjectActionType.Display)
                throw new NotSupportedException("Cannot insert an object originally fetched in display mode.");

            //convert to eav object
            EavObject eavObject = B1ObjectParser.ToEavObject(obj, false);

            B1ObjectManager objectManager = new B1ObjectManager();
            //send object
            string b1Data = objectManager.Send(typeof(T).GetObjectType(), eavObject, accessType, obj.ObjectKey);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        /// <summary>
        /// Same as the overload above except the caller chooses the B1ObjectType instead of
        /// inferring it from T.
        /// </summary>
        public override B1Data InsertB1Object<T>(T obj, B1ObjectActionType accessType, B1ObjectType type)
        {
            if (obj.AccessType == B1ObjectActionType.Display)
                throw new NotSupportedException("Cannot insert an object originally fetched in display mode.");

            //convert to eav object
            EavObject eavObject = B1ObjectParser.ToEavObject(obj, false);

            B1ObjectManager objectManager = new B1ObjectManager();
            //send object

            string b1Data = objectManager.Send(type, eavObject, accessType, obj.ObjectKey);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        /// <summary>
        /// Builds the same EAV form an insert would and asks the manager for the XML it would
        /// produce, returning the string directly instead of wrapping it in B1Data.
        /// </summary>
        public string PreviewB1ObjectXML<T>(T obj, B1ObjectActionType accessType) where T : B1Object
        {
            EavObject eavObject = B1ObjectParser.ToEavObject(obj, false);

            B1ObjectManager objectManager = new B1ObjectManager();
            //send object
            return objectManager.PreviewB1ObjectXML(typeof(T).GetObjectType(), eavObject, accessType);
        }

        #endregion

        #region utility

        /// <summary>
		/// Returns the item price after executing an item price query
		/// </summary>
		/// <param name="priceQuery">The ItemPriceQuery to be executed</param>
		/// <returns>The ItemPrice contained in the received data</returns>
        public override ItemPrice GetItemPrice(ItemPriceQuery priceQuery)
        {
            // A fresh B1ItemPriceManager is used for each lookup.
            B1ItemPriceManager manager = new B1ItemPriceManager();
            return manager.Send(priceQuery);
        }

		/// <summary>
		/// Batch form that passes the whole lookup to SendBatch and returns the
		/// MultiItemPriceLookup that call gives back.
		/// </summary>
		public override MultiItemPriceLookup GetMultipleItemPrices(MultiItemPriceLookup batchPriceQuery)
		{
			B1ItemPriceManager manager = new B1ItemPriceManager();
			return manager.SendBatch(batchPriceQuery);
		}
        #endregion

        #region Service Item Prices

        /// <summary>
        /// Same contract as GetItemPrice but routed through B1ItemPriceServiceManager instead of
        /// B1ItemPriceManager.
        /// </summary>
        public override ItemPrice GetItemPriceFromService(ItemPriceQuery priceQuery)
        {
            B1ItemPriceServiceManager manager = new B1ItemPriceServiceManager();
            return manager.Send(priceQuery);
        }

        /// <summary>
        /// Batch variant of the service price lookup, using SendBatch on the service manager.
        /// </summary>
        public override MultiItemPriceLookup GetMultipleItemPricesFromService(MultiItemPriceLookup batchPriceQuery)
        {
            B1ItemPriceServiceManager manager = new B1ItemPriceServiceManager();
            return manager.SendBatch(batchPriceQuery);
        }

        #endregion

        #region b1 udt

        /// <summary>
        /// Inserts the UDT into the database.
        /// </summary>
        /// <param name="obj">The UDT to be inserted.</param>
        public override B1Data InsertUdtObject<T>(T obj, string udtType, string udtKey)
        {
            //convert to eav object
            EavObject eavObject = B1UDTParser.ToEavObject(obj, false);

            // Inserts use the two-argument Send, while UpdateUdtObject passes a key as a third
            // argument.
            B1UDTManager udtManager = new B1UDTManager();

            string b1Data = udtManager.Send(eavObject, udtType);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        /// <summary>
        /// The whole UDTBatch goes to B1UDTBatchManager in one Send, and a single B1Data wraps the
        /// reply.
        /// </summary>
        public override B1Data SendUDTBatch(UDTBatch batch)
        {
            B1UDTBatchManager udtBatch = new B1UDTBatchManager();

            string b1Data = udtBatch.Send(batch);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        public override B1BatchResultData SendUOWBatch(BatchTransaction batch)
        {
            B1BatchManager manager = new B1BatchManager();
            string b1Data = manager.Send(batch);

            B1BatchResultData returnB1Data = new B1BatchResultData();
            // Unlike B1Data.Init, this Init receives the original batch together with the reply
            // string, so the result is built from both.
            returnB1Data.Init(b1Data, batch);

            return returnB1Data;
        }

        /// <summary>
        /// Inserts the UDO into the database.
        /// </summary>
        /// <param name="obj">The UDO to be inserted.</param>
        public override B1Data InsertUdoObject<T>(T obj, string udoType)
        {
            //convert to eav object
            EavObject eavObject = B1UDOParser.ToEavObject(obj, false);

            B1UDOManager udoManager = new B1UDOManager();

            // A null key is passed for inserts; UpdateUdoObject passes the object's ObjectKey in
            // this position instead.
            string b1Data = udoManager.Send(eavObject, udoType, null);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        #endregion

        #region b1 object draft operations
        /// <summary>
        /// Inserts the draft version of an object into the database.
        /// </summary>
        /// <param name="obj">The obj to be inserted.</param>
        /// <param name="accessType">The AccessType of the obj to be inserted.</param>
        public override T InsertB1DraftObject<T>(T obj, B1ObjectActionType accessType)
        {
            //by default use the object type of T
            return InsertB1DraftObject<T>(obj, accessType, typeof(T).GetObjectType());
        }

        /// <summary>
        /// Inserts the draft version of an object into the database using the given type.
        /// </summary>
        /// <param name="obj">The obj to be inserted.</param>
        /// <param name="accessType">The AccessType of the obj to be inserted.</param>
        /// <param name="type">The type of B1Object to be inserted.</param>
        public override T InsertB1DraftObject<T>(T obj, B1ObjectActionType accessType, B1ObjectType type)
        {
            // Same Display guard as InsertB1Object, using the AccessType stamped at retrieval.
            if (obj.AccessType == B1ObjectActionType.Display)
                throw new NotSupportedException("Cannot insert an object originally fetched in display mode.");

            //convert to eav object
            EavObject eavObject = B1ObjectParser.ToEavObject(obj, false);

            // SendEavObject returns an EavObject rather than a string and is given a null key, so
            // the reply is parsed back into T and re-stamped with the requested access type
            // instead of being wrapped in B1Data.
            B1ObjectManager objectManager = new B1ObjectManager();
            //send object
            eavObject = objectManager.SendEavObject(type, eavObject, accessType, null);

            T returnObject = B1ObjectParser.Parse<T>(eavObject);
            //set the access type
            returnObject.AccessType = accessType;
            return returnObject;
        }
        #endregion

        #region b1 object update operations
        /// <summary>
        /// Delegates with T's object type, matching the insert overloads.
        /// </summary>
        public override B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType)
        {
            //by default use the object type of T
            return UpdateB1Object<T>(obj, accessType, typeof(T).GetObjectType());
        }


        /// <summary>
        /// No Display check is made here, unlike the insert methods, and the object's ObjectKey is
        /// sent alongside its EAV form.
        /// </summary>
        public override B1Data UpdateB1Object<T>(T obj, B1ObjectActionType accessType, B1ObjectType type)
        {
            //convert to eav object
            EavObject eavObject = B1ObjectParser.ToEavObject(obj, false);

            B1ObjectManager objectManager = new B1ObjectManager();
            //send object
            string b1Data = objectManager.Send(type, eavObject, accessType, obj.ObjectKey);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        /// <summary>
        /// Passes udtKey to the three-argument Send, unlike InsertUdtObject.
        /// </summary>
        public override B1Data UpdateUdtObject<T>(T obj, string udtType, string udtKey)
        {
            //convert to eav object
            EavObject eavObject = B1UDTParser.ToEavObject(obj, false);

            B1UDTManager udtManager = new B1UDTManager();

            string b1Data = udtManager.Send(eavObject, udtType, udtKey);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        public override B1Data UpdateUdoObject<T>(T obj, string udoType, string udoKey)
        {
            //convert to eav object
            EavObject eavObject = B1UDOParser.ToEavObject(obj, false);

            B1UDOManager udoManager = new B1UDOManager();

            // The "as" cast yields null when obj is not a UdoObject, and reading ObjectKey then
            // throws NullReferenceException, so T must derive from UdoObject.
            string b1Data = udoManager.Send(eavObject, udoType, (obj as UdoObject).ObjectKey);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        #endregion


        #region b1 object delete operations
        public override void DeleteB1Object<T>(T obj, B1ObjectActionType accessType)
        {
            throw new NotImplementedException();
        }

        public override void DeleteUdtObject<T>(T obj)
        {
            throw new NotImplementedException();
        }
        #endregion

        public override Dictionary<string, UDFMeta> GetUDFMeta(string tableName)
        {
            B1MetaDataManager metaDataManager = new B1MetaDataManager();
            // Keys the dictionary by FieldName, so two metadata entries with the same FieldName
            // make ToDictionary throw ArgumentException; a table with no UDFs yields an empty
            // dictionary.
            return metaDataManager.RetrieveUDFMetaForTable(tableName).ToDictionary(n => n.FieldName);
        }

        public override Dictionary<string, B1ObjectFields> GetFieldMeta(string objectName)
        {
            B1MetaDataManager metaDataManager = new B1MetaDataManager(); 
            // Returns a one-entry dictionary keyed by objectName, so callers use the same lookup
            // shape as GetUDFMeta.
            B1ObjectFields fields = metaDataManager.RetrieveFieldMetaForObject(objectName);

            return new Dictionary<string, B1ObjectFields>
            {
                {objectName, fields}
            };
        }


        #region Activities

        public override SalesActivity GetActivity(int activityCode)
        {
            B1ActivityManager manager = new B1ActivityManager();
            // Fetches the activity by its numeric code through a fresh B1ActivityManager.
            return manager.GetActivity(activityCode);
        }

        public override B1Data InsertActivity(SalesActivity activity, B1ObjectActionType accessType)
        {
            B1ActivityManager activityManager = new B1ActivityManager();

            // The action sent is fixed to Create, whatever accessType was passed.
            string b1Data = activityManager.Send(activity, B1ObjectActionType.Create);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        public override B1Data UpdateActivity(SalesActivity activity, B1ObjectActionType accessType)
        {
            B1ActivityManager activityManager = new B1ActivityManager();

            // The action sent is fixed to Update, mirroring InsertActivity, and the reply string
            // is wrapped in B1Data.
            string b1Data = activityManager.Send(activity, B1ObjectActionType.Update);

            B1Data returnB1Data = new B1Data();
            returnB1Data.Init(b1Data);

            return returnB1Data;
        }

        #endregion
    }
}
