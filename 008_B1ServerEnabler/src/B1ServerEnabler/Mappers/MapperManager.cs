/*
 * Turns the mapper XML files of one configured directory into cached lookup objects and answers
 * queries from that cache. The constructor reads the directory from configuration. Every public
 * getter first calls InitializeCache, which runs a schema pass and then an xpath pass over each
 * *.xml file until the loaded flag for the current kind exists. The schema pass stores one mapper
 * per lowercased table_column key; the xpath pass stores a mapper list per object type and one
 * B1ObjectInfo per enabled file in the choices list. The entries live in the default cache from
 * CacheFactory, so every instance sees them.
 */
using B1ServerEnabler.Config;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;

namespace B1ServerEnabler.Mappers
{
    /// <summary>
    /// Loads the mapper XML files once per database kind into the shared default cache and serves xpath mappers,
    /// schema mappers and choices queries from it.
    /// </summary>
    public class MapperManager
    {
        #region members and properties
        /// <summary>
        /// Key prefix of the list of B1ObjectInfo entries; KindSuffix is appended because Hana
        /// companies may get a different choices query for the same object type.
        /// </summary>
        public static string CHOICE_CACHE = "CACHE_LIST";
        /// <summary>
        /// Only the presence of the entry is tested, never its value.
        /// </summary>
        public const string MAPPERS_LOADED_FLAG_CACHE_KEY = "MAPPERS_LOADED_FLAG_CACHE_KEY";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private CacheManager cacheMan;
        /// <summary>
        /// Static, so each constructor call overwrites it for all instances, and both passes read
        /// it from here.
        /// </summary>
        private static string mapperFileLocation = string.Empty;
        /// <summary>
        /// May be null, which counts as SQL Server both for KindSuffix and for choosing the choices
        /// query.
        /// </summary>
        public CompanyConnectionInfo CCI { get; set; }
        /// <summary>Tells the choices list and the loaded flag of Hana companies from those of SQL Server ones.</summary>
        private string KindSuffix { get { return (CCI != null && CCI.IsHana) ? "_HANA" : string.Empty; } }

        //Only used in here.
        private enum mapperTypes { XPathMapper, SchemaMapper };

        /// <summary>
        /// Holds the root attributes of one enabled mapper file: the key pattern, the choices query
        /// chosen for the company's kind, and the object type that GetB1ObjectChoicesSqlQuery
        /// matches on; the values are fixed at construction.
        /// </summary>
        public class B1ObjectInfo
        {
            private string keyPattern = string.Empty;
            private string choicesURL = string.Empty;
            private string objectType = string.Empty;

            public B1ObjectInfo(string pattern, string choices, string type)
            {
                keyPattern = pattern;
                choicesURL = choices;
                objectType = type;
            }
            public string KeyPattern
            {

                get { return keyPattern; }
            }

            public string ChoicesURL
            {
                get { return choicesURL; }

            }

            public string ObjectType
            {

                get { return objectType; }
            }

        }
        #endregion

        public MapperManager(CompanyConnectionInfo cci) : this()
        {
            this.CCI = cci;
        }

        #region constructors
        /// <summary>
        /// Throws B1EnablerException when the configured location is empty, before the cache is
        /// touched; only the public constructor reaches it, and it sets CCI right after.
        /// </summary>
        private MapperManager()
        {
            mapperFileLocation = Config.B1EnablerConfigManager.EnablerConfig.FilePaths.MapperFileLocation;
            if (mapperFileLocation.Length == 0)
            {
                throw new B1EnablerException("Mapper file location string is empty. Please update web config document.");
            }
            cacheMan = CacheFactory.GetCacheManager() as CacheManager;
        }
        #endregion constructors

        /// <summary>
        /// Runs at the start of each public getter, so callers never load first themselves; once
        /// the flag for the current kind exists, a call costs one cache lookup.
        /// </summary>
        private void InitializeCache(bool isHana = false)
        {
            if (cacheMan == null)
            {
                log.Debug("Intializing Cache");
                cacheMan = CacheFactory.GetCacheManager() as CacheManager;
            }
            // The flag goes in only after both passes finish, so a pass that throws leaves it
            // unset and the next call loads everything again. Each database kind loads once, with
            // its own flag and choices list; the mappers themselves are the same for both.
            if (cacheMan[MAPPERS_LOADED_FLAG_CACHE_KEY + KindSuffix] == null)
            {
                ProcessMappersFromXML(mapperTypes.SchemaMapper);
                ProcessMappersFromXML(mapperTypes.XPathMapper);
                cacheMan.Add(MAPPERS_LOADED_FLAG_CACHE_KEY + KindSuffix, "Loaded", CacheItemPriority.None, null, (ICacheItemExpiration[])null);
            }
        }

        #region PUBLIC METHODS

        /// <summary>
        /// The type is used as the cache key exactly as given, with no lowercasing, unlike
        /// GetSchemaMapper. The result is null when no enabled file declared that type, else a list
        /// of EnumXPathMapper and ObjectXPathMapper items.
        /// </summary>
        public IList GetXpathMappers(string b1ObjectTypeString)
        {
            InitializeCache();
            string cacheKey = b1ObjectTypeString;
            return (ArrayList)cacheMan[cacheKey];
        }

        /// <summary>
        /// Lowercases both names to match the keys the schema pass builds, so ("OCRD", "GroupCode")
        /// looks up "ocrd_groupcode"; null means no enabled mapper covers that column.
        /// </summary>
        public ISchemaMapper GetSchemaMapper(string tableName, string columnName)
        {
            InitializeCache();
            string cacheKey = tableName.ToLower() + "_" + columnName.ToLower();
            return (ISchemaMapper)cacheMan[cacheKey];
        }

        /// <summary>
        /// Compares object types case-insensitively over the list for the current company kind and
        /// returns the query of the first match, or null when none matches.
        /// </summary>
        public string GetB1ObjectChoicesSqlQuery(string b1ObjectTypeString)
        {
            InitializeCache();
            ArrayList choicesList = (ArrayList)cacheMan[CHOICE_CACHE + KindSuffix];
            foreach (B1ObjectInfo b1ObjInfo in choicesList)
            {
                if (b1ObjInfo.ObjectType.ToLower() == b1ObjectTypeString.ToLower())
                {
                    return b1ObjInfo.ChoicesURL;
                }
            }

            return null;
        }

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS



        /// <summary>
        /// Walks the directory for one pass. The existence check counts files of any extension, but
        /// only *.xml files are parsed. Any exception, including the B1EnablerException raised
        /// here, is logged and rethrown as "Error accessing configuration files." with the cause
        /// inside, which leaves the loaded flag unset.
        /// </summary>
        private void ProcessMappersFromXML(mapperTypes type)
        {
            DirectoryInfo dir = null;
            try
            {
                dir = new DirectoryInfo(mapperFileLocation);
                if (dir.Exists && dir.GetFiles().Length > 0)
                {

                    // Files are handled in the order GetFiles returns them; when two files write
                    // the same cache key, the later one's entry is the one left.
                    foreach (FileInfo file in dir.GetFiles("*.xml"))
                    {
                        if (type == mapperTypes.XPathMapper)
                        {
                            this.ParseXpathMappersFromXML(file.FullName);
                        }
                        else
                        {
                            this.ParseSchemaMappersFromXML(file.FullName);
                        }
                    }
                }
                else
                {
                    log.Error("Directory not found or no xml files.");
                    throw new B1EnablerException("Directory not found or no xml files.");
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw new B1EnablerException("Error accessing configuration files.", ex);
            }
            finally 
            {
                dir = null;
            }
        }

        /// <summary>
        /// Reads one file as a b1Object definition. The root needs type and keypattern attributes,
        /// plus choicesQuery unless the Hana query is used; a missing one throws
        /// NullReferenceException, which ProcessMappersFromXML rewraps. Files whose root is not
        /// named b1object, in any case, add nothing in this pass.
        /// </summary>
        private void ParseXpathMappersFromXML(string fullXMLFilePath)
        {
            string enabled = "true";
            ArrayList xpathMappers = new ArrayList();
            System.Xml.XmlTextReader xmlReader = new XmlTextReader(fullXMLFilePath);
            // With no resolver, DTDs and entities the file refers to are not fetched.
            xmlReader.XmlResolver = null;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            xmlReader.Close();

            XmlElement rootElement = xmlDoc.DocumentElement;
            if (rootElement.ChildNodes != null)
            {
                if (rootElement.Name.ToLower() == "b1object")
                {
                    string b1objecttype = rootElement.Attributes["type"].InnerText;
                    string keypattern = rootElement.Attributes["keypattern"].InnerText;
                    // use the hana URL if needed.
                    string choicesURL = string.Empty;
                    // A Hana company takes choicesQueryHana only when that attribute exists and is
                    // not empty; otherwise it uses choicesQuery like a SQL Server company.
                    if (CCI != null && CCI.IsHana && rootElement.Attributes["choicesQueryHana"] != null && !string.IsNullOrEmpty(rootElement.Attributes["choicesQueryHana"].InnerText))
                        choicesURL = rootElement.Attributes["choicesQueryHana"].InnerText;
                    else
                        choicesURL = rootElement.Attributes["choicesQuery"].InnerText;

                    if (rootElement.Attributes["enabled"] != null)
                    {
                        enabled = rootElement.Attributes["enabled"].InnerText;
                    }

                    // Only the text "true", in any case, enables the file; "yes", "1" or an empty
                    // value skip both its choices entry and all its mappers.
                    if (enabled.ToLower() == "true")
                    {
                        // The list is read, extended and stored again under the same key, so
                        // across a pass it gains one entry per enabled file; an empty cached list
                        // is swapped for a fresh one.
                        ArrayList choicesList = (ArrayList)cacheMan[CHOICE_CACHE + KindSuffix];
                        if ((choicesList == null) || (choicesList.Count == 0))
                        {
                            choicesList = new ArrayList();
                        }
                        B1ObjectInfo b1ObjInfo = new B1ObjectInfo(keypattern, choicesURL, b1objecttype);
                        choicesList.Add(b1ObjInfo);

                        cacheMan.Add(CHOICE_CACHE + KindSuffix, choicesList, CacheItemPriority.Normal, null);
                        // xpathMappers is created once per file, before this loop, and is cached
                        // under the root's type after each child is handled.
                        foreach (XmlNode mappernodes in rootElement.ChildNodes)
                        {
                            // The path starts with '/', so it is evaluated from the document root
                            // whatever mappernodes is. Its steps are case-sensitive, so the root
                            // must be spelled b1Object here even though the name check above
                            // ignores case.
                            foreach (XmlNode mapper in mappernodes.SelectNodes(@"/b1Object/mappers/xpathmappers/enummappers/enumxpathmapper"))
                            {
                                // so we check enabled on the element, and if that's not set, 
                                // then we'll check on the parent and if not set there then we'll go on.
                                // this is so we can set it primarily at the element level, or the higher-level .
                                // and effectively about the same as if we did not do this, in terms of performance. 
                                enabled = "true";
                                if (mapper.Attributes["enabled"] != null)
                                {
                                    // A mapper with no attribute of its own counts as enabled,
                                    // since the root was already found enabled.
                                    enabled = mapper.Attributes["enabled"].InnerText;
                                }
                                if (enabled.ToLower() == "true")
                                {
                                    // parentXPath, childNodeName and b1Enum must be child
                                    // elements; the indexer returns the first child with that
                                    // name, and a missing one is null, so reading InnerText
                                    // throws.
                                    string parentXPath = mapper["parentXPath"].InnerText;
                                    string childNodeName = mapper["childNodeName"].InnerText;
                                    string b1enum = mapper["b1Enum"].InnerText;
                                    EnumXPathMapper eMapper = new EnumXPathMapper(parentXPath, childNodeName, b1enum);
                                    xpathMappers.Add(eMapper);
                                }
                            }

                            foreach (XmlNode mapper in mappernodes.SelectNodes(@"/b1Object/mappers/xpathmappers/objectmappers/objectxpathmapper"))
                            {
                                // see comment in previous loop
                                enabled = "true";
                                if (mapper.Attributes["enabled"] != null)
                                {
                                    enabled = mapper.Attributes["enabled"].InnerText;
                                }
                                if (enabled.ToLower() == "true")
                                {
                                    string parentXPath = mapper["parentXPath"].InnerText;
                                    string childNodeName = mapper["childNodeName"].InnerText;
                                    string b1ObjectType = mapper["objectType"].InnerText;
                                    // The objectType text is parsed case-insensitively; a name not
                                    // in BoObjectTypes throws ArgumentException and fails the
                                    // whole load.
                                    SAPbobsCOM.BoObjectTypes b1OT = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectType, true);
                                    ObjectXPathMapper oMapper = new ObjectXPathMapper(parentXPath, childNodeName, b1OT);
                                    xpathMappers.Add(oMapper);
                                }
                            }
                            // An empty expiration array is passed, so the entry does not time out.
                            cacheMan.Add(b1objecttype, xpathMappers, CacheItemPriority.Normal, null, new ICacheItemExpiration[0]);

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Reads one file's schema mappers and caches each under its lowercased table_column.
        /// Unlike the xpath pass, it does not check the root's name, but it does read the root's
        /// type attribute, so a root without one throws. Enum and object mappers share one key
        /// space, so a later mapper for the same column replaces an earlier one.
        /// </summary>
        private void ParseSchemaMappersFromXML(string fullXMLFilePath)
        {
            string enabled = "true";
            System.Xml.XmlTextReader xmlReader = new XmlTextReader(fullXMLFilePath);
            xmlReader.XmlResolver = null;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            xmlReader.Close();

            XmlElement rootElement = xmlDoc.DocumentElement;
            if (rootElement.ChildNodes != null)
            {
                if (rootElement.Attributes["enabled"] != null)
                {
                    enabled = rootElement.Attributes["enabled"].InnerText;
                }
                string handlingType = rootElement.Attributes["type"].InnerText;
                if (enabled.ToLower() == "true")
                {

                    foreach (XmlNode mappernodes in rootElement.ChildNodes)
                    {
                        foreach (XmlNode mapper in mappernodes.SelectNodes(@"/b1Object/mappers/schemamappers/enummappers/enumschemamapper"))
                        {
                            enabled = "true";
                            if (mapper.Attributes["enabled"] != null)
                            {
                                enabled = mapper.Attributes["enabled"].InnerText;
                            }
                            if (enabled.ToLower() == "true")
                            {
                                // Lowercasing both names here, together with GetSchemaMapper
                                // lowercasing its arguments, makes lookups ignore case.
                                string tableName = mapper["tableName"].InnerText.ToLower();
                                string columnName = mapper["columnName"].InnerText.ToLower();
                                string b1enum = mapper["b1Enum"].InnerText;
                                EnumSchemaMapper eMapper = new EnumSchemaMapper(b1enum, tableName, columnName);

                                string cacheKey = tableName + "_" + columnName;
                                cacheMan.Add(cacheKey, eMapper, CacheItemPriority.Normal, null, new ICacheItemExpiration[0]);
                            }
                        }

                        foreach (XmlNode mapper in mappernodes.SelectNodes(@"/b1Object/mappers/schemamappers/objectmappers/objectschemamapper"))
                        {
                            enabled = "true";
                            if (mapper.Attributes["enabled"] != null)
                            {
                                enabled = mapper.Attributes["enabled"].InnerText;
                            }
                            if (enabled.ToLower() == "true")
                            {
                                string tableName = mapper["tableName"].InnerText.ToLower();
                                string columnName = mapper["columnName"].InnerText.ToLower();
                                string b1ObjectType = mapper["objectType"].InnerText;
                                // Object schema mappers also need a choicesUrl child element;
                                // without one, reading it throws before the mapper is built.
                                string choicesUrl = mapper["choicesUrl"].InnerText;
                                SAPbobsCOM.BoObjectTypes b1OT = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectType, true);
                                ObjectSchemaMapper oMapper = new ObjectSchemaMapper(tableName, columnName, b1OT, choicesUrl);
                                string cacheKey = tableName + "_" + columnName;
                                cacheMan.Add(cacheKey, oMapper, CacheItemPriority.Normal, null, new ICacheItemExpiration[0]);
                            }
                        }
                    }
                }
            }
        }

        #endregion PRIVATE METHODS
    }
}
