namespace Portals.Shared.Utility
{
    /// <summary>
    /// A file made in memory (an export or a rendered document): its bytes, name and MIME type.
    /// </summary>
    public class FileDataResult
    {
        public string ContentType { get; set; }
        public string Filename { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// A file can be sent only with content, a name and a type.
        /// </summary>
        public bool IsValid()
        {
            return Data != null && Data.Length > 0 && !string.IsNullOrWhiteSpace(Filename) && !string.IsNullOrWhiteSpace(ContentType);
        }
    }
}
