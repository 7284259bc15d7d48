/*
 * Plain holder for a named query with its category details and language; Exists is kept as a
 * string, not a bool.
 */
using SAPbobsCOM;
using welnoTra.BLL.Objects.RestClients;

namespace melriNex.Objects
{
    public class TranslationQuery
    {
        public string InternalKey { get; set; }
        public string Name { get; set; }
        public string QueryString { get; set; }
        public string Category { get; set; }
        public string CategoryId { get; set; }
        public string FullCategory { get; set; }
        public string Language { get; set; }
        public string Exists { get; set; }
    }
}
