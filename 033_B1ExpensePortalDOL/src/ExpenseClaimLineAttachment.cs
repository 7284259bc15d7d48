/*
 * Maps one line-attachment row of an ExpenseClaim as a UdoObject under ZEDS_EXPFORMATTLINE that
 * implements IExpenseLineAttachment. Each row refers to a base line and a base attachment by id
 * and keeps a Linked flag. The constructor sets that flag, and ParentType binds the row to
 * ExpenseClaim.
 */
using B1ExpensePortal.DOL.Interfaces;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Expense Claim Line Attachment object
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPFORMATTLINE")]
    public class ExpenseClaimLineAttachment : UdoObject, IExpenseLineAttachment
    {
        [B1ObjectColumn(IsReadOnly = true)]
        public string DocEntry { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        /// <summary>
        /// Both base references are strings, like DocEntry and LineId.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BaseLineId")]
        public string BaseLineId { get; set; }

        [B1ObjectColumn(ElementName = "U_BaseAttachId")]
        public string BaseAttachId { get; set; }

        /// <summary>
        /// A string flag rather than a bool.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Linked")]
        public string Linked { get; set; }

        /// <summary>
        /// The owning type is ExpenseClaim, matching the claim attachment and allocation rows.
        /// </summary>
        public override Type ParentType
        {
            get
            {
                return typeof(ExpenseClaim);
            }
        }

        public override string ParentCollectionName
        {
            get
            {
                return "ZEDS_EXPFORMATTLINECollection";
            }
        }

        /// <summary>
        /// Linked is set to "N" after base() runs, so a new row carries the flag even if the caller
        /// never assigns it.
        /// </summary>
        public ExpenseClaimLineAttachment() : base()
        {
            // Default column values
            Linked = "N";
        }
    }
}
