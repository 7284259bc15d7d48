/*
 * Holds one pushed change event (company database, object type, transaction kind, key columns and
 * values, summary map) and renders it as one readable line.
 */
using B1ServerEnabler.Utils;
using System.Collections.Generic;

namespace B1Push.DTO
{
    public class B1Event
    {
        public string B1CompanyDB { get; set; }
        public int ObjectType { get; set; }
        public Utility.SBOTransactionTypeEnum TransactionType { get; set; }
        public string KeyCols { get; set; }
        public string KeyVals { get; set; }
        public Dictionary<string, string> Summary { get; set; }

        public override string ToString()
        {
            // Summary goes in as the dictionary itself, so its default ToString shows the type
            // name, not the pairs; any null property prints as empty text.
            return string.Format("PushEvent Received: b1Company = {0}, objectType = {1}, keyCols = {2}, keyVals = {3}, transType = {4}, summary = {5}",
                B1CompanyDB,
                ObjectType,
                KeyCols,
                KeyVals,
                TransactionType,
                Summary);
        }
    }
}
