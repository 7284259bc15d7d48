using System.Net;

namespace melriNex
{
    /// <summary>
    /// Stored message details hold their XML entity-encoded ("&amp;lt;Details&amp;gt;..."); Decode
    /// gives back the XML text.
    /// </summary>
    public class XMLUtility
    {
        public static string Decode(string encodedXml)
        {
            return WebUtility.HtmlDecode(encodedXml);
        }
    }
}
