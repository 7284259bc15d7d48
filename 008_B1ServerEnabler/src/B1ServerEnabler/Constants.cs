namespace B1ServerEnabler
{
    /// <summary>
    /// Constants that define the MIME types of the service layer.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The MIME type for returning of XML data.
        /// </summary>
        public const string XML_MIME_TYPE = "text/xml";

        /// <summary>
        /// The MIME type for returning of JSON data.
        /// </summary>
        public const string JSON_MIME_TYPE = "application/json";
    }
}
