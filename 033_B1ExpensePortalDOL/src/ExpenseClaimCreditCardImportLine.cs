/*
 * Maps one row of the UdtObject table ZEDS_EXPCCIMPRTLIN, which holds an imported credit card
 * transaction: date, transaction id, card name, details, credit flag, type and amount. Code is the
 * UdtKey, and both Code and Name are read-only. Linked has no column attribute. The constructor
 * fills RemovedByUser.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Expense Claim Credit Card Import object
    /// </summary>
    [UdtObject(ElementName = "ZEDS_EXPCCIMPRTLIN")]
    public class ExpenseClaimCreditCardImportLine : UdtObject
    {
        /// <summary>
        /// UdtName returns the same string given as ElementName in the class attribute, so the two
        /// must be changed together.
        /// </summary>
        public override string UdtName
        {
            get
            {
                return "ZEDS_EXPCCIMPRTLIN";
            }
        }

        /// <summary>
        /// Code is both read-only and the UdtKey for the row.
        /// </summary>
        [UdtObjectColumn(IsReadOnly = true), UdtKey]
        public string Code { get; set; }

        [UdtObjectColumn(IsReadOnly = true)]
        public string Name { get; set; }

        [UdtObjectColumn(ElementName = "U_CCImportCode")]
        public string CreditCardImportCode { get; set; }

        [UdtObjectColumn(ElementName = "U_EmpCICCId")]
        public string EmployeeCompanyIssuedCreditCardId { get; set; }

        /// <summary>
        /// Nullable, so a missing date stays null.
        /// </summary>
        [UdtObjectColumn(ElementName = "U_Date")]
        public DateTime? TransactionDate { get; set; }

        [UdtObjectColumn(ElementName = "U_TransId")]
        public string TransactionId { get; set; }

        [UdtObjectColumn(ElementName = "U_CCName")]
        public string CreditCardName { get; set; }

        [UdtObjectColumn(ElementName = "U_TransDetails")]
        public string TransactionDetails { get; set; }

        [UdtObjectColumn(ElementName = "U_IsCredit")]
        public string IsCredit { get; set; }

        [UdtObjectColumn(ElementName = "U_TransType")]
        public string TransactionType { get; set; }

        /// <summary>
        /// A nullable decimal, so an absent amount stays null instead of reading 0.
        /// </summary>
        [UdtObjectColumn(ElementName = "U_Amount")]
        public decimal? Amount { get; set; }

        [UdtObjectColumn(ElementName = "U_RemovedByUser")]
        public string RemovedByUser { get; set; }

        /// <summary>
        /// Uses the same element name, U_ClaimLineLinkGuid, as ExpenseClaimCreditCardLine.
        /// </summary>
        [UdtObjectColumn(ElementName = "U_ClaimLineLinkGuid")]
        public string ClaimLineLinkGuid { get; set; }

        /// <summary>
        /// Not a mapped column; it has no UdtObjectColumn attribute.
        /// </summary>
        public bool Linked { get; set; }

        /// <summary>
        /// After base() runs, RemovedByUser is set to "N" so a new row carries that column even
        /// when the caller leaves it untouched.
        /// </summary>
        public ExpenseClaimCreditCardImportLine() : base()
        {
            // Default column values
            RemovedByUser = "N";
        }

    }
}
