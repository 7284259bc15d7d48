/*
 * Loads a named XML file from the configured static XML folder once and then serves it from the
 * default cache under "XMLDOC." plus the name. Resolving external references is turned off. A file
 * that does not exist makes Load throw, and nothing is cached.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System.Xml;

namespace B1ServerEnabler
{
    public class XMLDocumentRunner
    {
        const string XMLDOC_CACHE_EXT = "XMLDOC.";

        public static XmlDocument GetXMLDocument(string docName)
        {
            CacheManager codeSetCache = CacheFactory.GetCacheManager() as CacheManager;
            string cacheKey = XMLDOC_CACHE_EXT + docName;
            XmlDocument codeSetDoc = (XmlDocument)codeSetCache[cacheKey];
            if (codeSetDoc == null)
            {
                codeSetDoc = new XmlDocument();
                codeSetDoc.XmlResolver = null;
                string docLoc = Config.B1EnablerConfigManager.EnablerConfig.FilePaths.StaticXmlBasePath + docName + ".xml";
                codeSetDoc.Load(docLoc);
                codeSetCache.Add(cacheKey, codeSetDoc);
            }

            return codeSetDoc;
        }
    }
}
