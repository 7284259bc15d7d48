namespace B1WebAPI.WorkFlow.DAL.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Reflection;
    using System.Text;
    using log4net;

    /// <summary>
    /// Utility class for serializing and deserializing the WorkFlow entity.
    /// Added with the addition of custom types to the list of known types!
    /// </summary>
    public static class WorkFlowUtility<T>
    {
        /// <summary>
        /// Logger functionality.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// For using lock on initializing the serializer!
        /// </summary>
        private static object theLock = new object();

        /// <summary>
        /// The serialization object!
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer serializer;

        /// <summary>
        /// The types that should be listed in the serializer for this class!
        /// </summary>
        internal static List<Type> extraTypes = new List<Type>();

        /// <summary>
        /// Loads the Serializer!
        /// </summary>
        /// <param name="nvc"></param>
        private static void Init(NameValueCollection nvc)
        {
            lock (theLock)
            {
                // Locking so the types are not loaded over and over by concurrent callers.
                log.Debug("Loading XML Serializer with lock code!");
                LoadTypes(nvc);
                // XmlSerializer needs every derived type it may meet up front; a step, branch or
                // message source whose type is not in this array fails at serialize or deserialize
                // time, so the array must be complete before construction.
                serializer = new System.Xml.Serialization.XmlSerializer(typeof(T), extraTypes.ToArray());
            }
        }

        /// <summary>
        /// Given an entity, it will serilize into an XML format for persistence
        /// </summary>
        /// <param name="config">the entity to serialize</param>
        /// <returns>the serialized entity</returns>
        public static string Serialize(T config, NameValueCollection nvc)
        {
            // The check sits outside the lock, so two first callers can both enter Init; the
            // second just rebuilds the serializer from the already filled list.
            if (serializer == null) Init(nvc);

            string xmlString = string.Empty;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                serializer.Serialize(stream, config);
                // The serializer writes UTF-8 bytes to the stream; decoding with UTF-8 turns them
                // back into text.
                xmlString = Encoding.UTF8.GetString(stream.ToArray());
                return xmlString;
            }
        }

        /// <summary>
        /// Deserializes an XML string and turns it into the entity.
        /// </summary>
        /// <param name="xmlConfig">the xml file/string to deserialize</param>
        /// <returns>the deserialized entity</returns>
        public static T Deserialize(string xmlConfig, NameValueCollection nvc)
        {
            if (serializer == null) Init(nvc);

            using (System.IO.StringReader reader = new System.IO.StringReader(xmlConfig))
            {
                // The cast fails if the root element is not a T.
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Loading the WIT base types!
        /// </summary>
        private static void LoadTypes(NameValueCollection nvc)
        {
            log.Debug("LoadTypes");

            // Per closed generic T, extraTypes is filled only while empty, so a second Init does
            // not add duplicates, and a collection passed on a later call is ignored once the base
            // types are in.
            if (extraTypes.Count == 0)
            {
                log.Debug("Loading the base system types for WIT!");

                extraTypes.Add(typeof(Actions.B1Object));
                extraTypes.Add(typeof(Actions.PersistMessage));
                extraTypes.Add(typeof(Actions.BaseAction));
                extraTypes.Add(typeof(Branches.Conditional));
                extraTypes.Add(typeof(Actions.B1Query));
                extraTypes.Add(typeof(Actions.B1XMLObject));
                extraTypes.Add(typeof(Actions.BaseSender));
                extraTypes.Add(typeof(MessageSources.Message));
                extraTypes.Add(typeof(MessageSources.LocalXmlFile));
                extraTypes.Add(typeof(MessageSources.LocalCSVFile));
                extraTypes.Add(typeof(MessageSources.FTPXmlFile));
                extraTypes.Add(typeof(MessageSources.FTPCSVFile));
                extraTypes.Add(typeof(MessageSources.HTTPXml));

                if (nvc != null)
                {
                    log.Debug("Loading the external types for WIT!");
                    LoadExternalTypes(extraTypes, nvc);
                }
                else
                {
                    log.Debug("Skipping load of external types as name value collection is empty!");
                }
            }

            log.Debug("Extra Types Count: " + extraTypes.Count.ToString());
        }

        /// <summary>
        /// Loads external serializable types!
        /// </summary>
        /// <param name="extraTypes"></param>
        private static void LoadExternalTypes(List<Type> extraTypes, NameValueCollection nvc)
        {
            // Each key is a full type name and its value is a library file name relative to this
            // program's folder, e.g. key "My.Ns.Step", value "My.dll" loads "<program
            // folder>\My.dll".
            foreach (string fullyQualifiedTypeName in nvc)
            {
                string typeName = fullyQualifiedTypeName;
                string fileLocation = nvc[fullyQualifiedTypeName];
                Assembly loadedAssembly;

                // Loading the assembly from the folder of the executing assembly.
                string path = Assembly.GetExecutingAssembly().Location;
                // Cuts the file name off the location, keeping the folder without a trailing
                // backslash, which the format below adds back.
                path = path.Substring(0, path.LastIndexOf('\\'));

                loadedAssembly = Assembly.LoadFile(string.Format("{0}\\{1}", path, fileLocation));

                if (loadedAssembly == null)
                {
                    throw new Exception("Custom Assembly " + fileLocation + " cannot be loaded correctly!");
                }

                // GetType returns null instead of throwing when the name is not found in that
                // library, hence the check below.
                Type externalType = loadedAssembly.GetType(typeName);
                if (externalType == null)
                {
                    // Throwing here leaves the base types and any external types loaded so far in
                    // extraTypes, so a later call skips loading and builds the serializer without
                    // the rest.
                    throw new Exception("WorkFlow type " + typeName + " cannot be loaded correctly!");
                }

                log.Debug("Added type : " + externalType.ToString());
                extraTypes.Add(externalType);
            }
        }
    }
}
