/*
 * Maps one credit card allocation row of an ExpenseClaim as a UdoObject under ZEDS_EXPFORMCCLINES.
 * It records the base entry and line, a link guid, the card line id, the amount allocated and the
 * employee who linked it. ParentType and ParentCollectionName bind the row to ExpenseClaim.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Expense Claim Credit Card object
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPFORMCCLINES")]
    public class ExpenseClaimCreditCardLine : UdoObject
    {
        /// <summary>
        /// DocEntry is read-only, and LineId below is skipped on null.
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true)]
        public string DocEntry { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        [B1ObjectColumn(ElementName = "U_BaseEntry")]
        public string BaseEntry { get; set; }

        [B1ObjectColumn(ElementName = "U_BaseLineId")]
        public string BaseLineId { get; set; }

        /// <summary>
        /// Uses the same element name as ClaimLineLinkGuid on ExpenseClaimCreditCardImportLine.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_ClaimLineLinkGuid")]
        public string ClaimLineLinkGuid { get; set; }

        [B1ObjectColumn(ElementName = "U_CreditCardLineId")]
        public string CreditCardLineId { get; set; }

        /// <summary>
        /// A nullable decimal, so an unallocated amount stays null rather than 0.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_AmountAllocated")]
        public decimal? AmountAllocated { get; set; }

        [B1ObjectColumn(ElementName = "U_LinkedByEmpId")]
        public string LinkedByEmpId { get; set; }

        /// <summary>
        /// The owning type for this row is ExpenseClaim.
        /// </summary>
        public override Type ParentType
        {
            get
            {
                return typeof(ExpenseClaim);
            }
        }

        /// <summary>
        /// Collection name under which these rows appear on the parent.
        /// </summary>
        public override string ParentCollectionName
        {
            get
            {
                return "ZEDS_EXPFORMCCLINESCollection";
            }
        }

    }
}
