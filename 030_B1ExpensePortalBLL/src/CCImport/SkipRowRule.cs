/*
 * A regex that, when it matches the given column's text, makes the loader skip the row.
 */
using System.Xml.Serialization;

namespace B1ExpensePortal.BLL.CCImport
{
    public class SkipRowRule
    {
        public string RuleName { get; set; }
        public int ColumnNumber { get; set; }
        public string MatchRegEx { get; set; }
    }
}
