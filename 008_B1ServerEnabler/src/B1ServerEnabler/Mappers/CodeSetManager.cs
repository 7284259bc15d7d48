/*
 * Looks up the localized display text for a code value in per-type code-set XML files. Each parsed
 * file is cached in the default cache under "CODESET_XML." plus the type name. The two public
 * lookups differ only in whether the value is matched against a code's enumValue or its dbValue
 * attribute. Both run GetDisplayVal, which loads the document through GetCodeSetXML and selects
 * one displayText node by value and ISO language code.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System.Xml;

namespace B1ServerEnabler.Mappers
{
    class CodeSetManager
    {
        const string CODESET_CACHE_EXT = "CODESET_XML.";
        const string ENUM_DISPLAYTEXT_XPATH = @"/codeSet/code[@enumValue='{0}']/displays/display[@isoCode='{1}']/displayText";
        const string DB_DISPLAYTEXT_XPATH = @"/codeSet/code[@dbValue='{0}']/displays/display[@isoCode='{1}']/displayText";

        #region STATIC METHODS

        public static string GetDisplayByEnumValue(string enumType, string enumVal, string language)
        {
            return GetDisplayVal(enumType, enumVal, language, ENUM_DISPLAYTEXT_XPATH);
        }

        public static string GetDisplayByDbValue(string enumType, string dbVal, string language)
        {
            return GetDisplayVal(enumType, dbVal, language, DB_DISPLAYTEXT_XPATH);
        }

        private static string GetDisplayVal(string enumType, string enumVal, string language, string xpathString)
        {
            XmlDocument codeSetXML = GetCodeSetXML(enumType);
            // If we do not know about this enum type, just return the original value.
            if (codeSetXML == null)
            {
                return enumVal;
            }

            // The value goes into the XPath literally, inside single quotes, and the language must
            // equal isoCode exactly because XPath string comparison is case-sensitive.
            string curXpath = string.Format(xpathString, enumVal, language);
            XmlNode retNode = codeSetXML.SelectSingleNode(curXpath);
            if (retNode != null)
            {
                return retNode.InnerText;
            }
            // A known code set with no matching code or language gives null here, while an unknown
            // type gives back the input value.
            return null;
        }

        public static XmlDocument GetCodeSetXML(string enumType)
        {
            CacheManager codeSetCache = CacheFactory.GetCacheManager() as CacheManager;
            string cacheKey = CODESET_CACHE_EXT + enumType;
            XmlDocument codeSetDoc = (XmlDocument)codeSetCache[cacheKey];
            if (codeSetDoc == null)
            {
                codeSetDoc = new XmlDocument();
                codeSetDoc.XmlResolver = null;
                // The path is the configured base path, then the type name, then ".xml"; if that
                // file does not exist, Load throws and nothing is cached.
                string docLoc = Config.B1EnablerConfigManager.EnablerConfig.FilePaths.CodeSetBasePath + enumType + ".xml";
                codeSetDoc.Load(docLoc);
                codeSetCache.Add(cacheKey, codeSetDoc);
            }

            return codeSetDoc;
        }
        #endregion

    }
}
