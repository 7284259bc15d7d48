using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Maps to the user-defined table ZEDS_EXPTYPE; Code is the key and is marked read-only, so it
    /// is not written back on update.
    /// </summary>
    [UdtObject(ElementName = "ZEDS_EXPTYPE")]
    public class ExpenseTypeLine : UdtObject
    {
        /// <summary>
        /// Code of the expense type item, for e.g. T00001
        /// </summary>
        [UdtObjectColumn(IsReadOnly = true)]
        [UdtKey]
        public string Code { get; set; }

        /// <summary>
        /// Name of the expense type item, for e.g. Overnight Stay
        /// </summary>
        [UdtObjectColumn]
        public string Name { get; set; }

        /// <summary>
        /// Type of expense this requests is for
        /// </summary>
        [UdtObjectColumn(ElementName = "U_Type")]
        public string Type { get; set; }

        /// <summary>
        /// Mandatory field
        /// </summary>
        [UdtObjectColumn(ElementName = "U_InfoReqd")]
        public string InfoReqd { get; set; }

        /// <summary>
        /// Generic Ledger account mapped against the expense type
        /// </summary>
        [UdtObjectColumn(ElementName = "U_GLAcct")]
        public string GLAcct { get; set; }

        /// <summary>
        /// Every mapped field other than Code starts with a value, so a new instance never sends
        /// nulls for them.
        /// </summary>
        public ExpenseTypeLine()
        {
            // InfoReqd uses a text flag rather than a bool, and a new expense type defaults to
            // "F".
            InfoReqd = "F";
            Name = "0";
            Type = "0";
            GLAcct = "0";
        }
    }
}
