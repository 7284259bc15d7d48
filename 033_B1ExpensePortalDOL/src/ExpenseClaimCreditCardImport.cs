using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Represents the Expense Claims Credict Card Import header udt
    /// </summary>
    [UdtObject(ElementName = "ZEDS_EXPCCIMPORT")]
    public class ExpenseClaimCreditCardImport : UdtObject
    {
        /// <summary>
        /// Returns the udt name
        /// </summary>
        public override string UdtName
        {
            // The name must match the ElementName given in the UdtObject attribute above, since
            // both identify the same user-defined table.
            get
            {
                // Changing this string without changing the attribute would point reads and writes
                // at different tables.
                return "ZEDS_EXPCCIMPORT";
            }
        }

        /// <summary>
        /// Gets or sets the import code
        /// </summary>
        [UdtObjectColumn(IsReadOnly = true)]
        [UdtKey]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the import name
        /// </summary>
        [UdtObjectColumn(IsReadOnly = true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the import file code
        /// </summary>
        [UdtObjectColumn(ElementName = "U_CCImportCode")]
        public string CreditCardImportCode { get; set; }

        /// <summary>
        /// Gets or sets the employee code
        /// </summary>
        [UdtObjectColumn(ElementName = "U_ImportedByEmpId")]
        public string ImportedBy { get; set; }

        /// <summary>
        /// Gets or sets the import date
        /// </summary>
        [UdtObjectColumn(ElementName = "U_ImportDate")]
        public DateTime? ImportDate { get; set; }

        /// <summary>
        /// Gets or sets the credit card template applied
        /// </summary>
        [UdtObjectColumn(ElementName = "U_TemplateId")]
        public string TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the number of successfully imported lines
        /// </summary>
        [UdtObjectColumn(ElementName = "U_NumLinesImported")]
        public string NumberOfLinesImported { get; set; }

        /// <summary>
        /// Gets or sets the number of failed lines
        /// </summary>
        [UdtObjectColumn(ElementName = "U_NumLinesFailed")]
        public string NumberOfLinesFailed { get; set; }

        /// <summary>
        /// Flag to determine whether admin performed import
        /// </summary>
        [UdtObjectColumn(ElementName = "U_ImportedByAdmin")]
        public string ImportedByAdmin { get; set; }
    }
}
