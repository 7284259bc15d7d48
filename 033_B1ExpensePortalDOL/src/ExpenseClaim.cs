/*
 * Maps an expense claim header onto the "ZEDS_EXPCLAIM" user-defined object through attributes.
 * B1ObjectColumn properties become fields, and an ElementName overrides the stored field name.
 * B1ObjectCollection lists carry the child rows: lines, attachments, line attachments, credit card
 * links and GL allocations. The constructor seeds the default flags and creates empty child lists.
 * Total is worked out from Lines on each read, and the setter's value is returned only when Lines
 * is empty.
 */
using System;
using System.Collections.Generic;
using B1ExpensePortal.DOL.Interfaces;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Represents an Expense Claim
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPCLAIM")]
    public class ExpenseClaim : UdoObject, IExpense
    {
        /// <summary>
        /// Backing value for Total. Any read with at least one line overwrites it with the line
        /// sum, so a value set earlier is lost.
        /// </summary>
        private decimal _total;

        #region Properties

        [B1ObjectColumn]
        public string DocNum { get; set; }

        /// <summary>
        /// DocEntry, not DocNum, is marked as the object key.
        /// </summary>
        [B1ObjectColumn]
        [B1ObjectKey]
        public string DocEntry { get; set; }

        [B1ObjectColumn]
        public string Series { get; set; }

        [B1ObjectColumn(ElementName = "U_Branch")]
        public string Branch { get; set; }

        /// <summary>
        /// The element name is spelled differently from the property. Renaming either side changes
        /// which stored field is read and written.
        /// </summary>
        [B1ObjectColumn(ElementName = "Handwrtten")]
        public string Handwritten { get; set; }

        [B1ObjectColumn]
        public DateTime? CreateDate { get; set; }

        [B1ObjectColumn]
        public DateTime? UpdateDate { get; set; }

        [B1ObjectColumn(ElementName = "U_OwnerBP")]
        public string OwnerBP { get; set; }

        [B1ObjectColumn(ElementName = "U_Status")]
        public string Status { get; set; }

        [B1ObjectColumn(ElementName = "U_Submitted")]
        public DateTime? Submitted { get; set; }

        [B1ObjectColumn(ElementName = "U_Purpose")]
        public string Purpose { get; set; }

        [B1ObjectColumn(ElementName = "U_EmpComments")]
        public string EmpComments { get; set; }

        [B1ObjectColumn(ElementName = "U_ManComments")]
        public string ManComments { get; set; }

        [B1ObjectColumn(ElementName = "U_AdminComments")]
        public string AdminComments { get; set; }

        [B1ObjectColumn(ElementName = "U_From")]
        public DateTime? From { get; set; }

        [B1ObjectColumn(ElementName = "U_To")]
        public DateTime? To { get; set; }

        [B1ObjectColumn(ElementName = "U_ReadyToPO")]
        public string ReadyToPO { get; set; }

        private string _hideFromDashboard;
        [B1ObjectColumn(ElementName = "U_HideFromDashboard")]
        public string HideFromDashboard
        {
            get
            {
                // Null, empty or whitespace values are replaced with "N" and stored, so a read
                // also fixes the field. For example, setting " " and then reading gives "N".
                if (string.IsNullOrWhiteSpace(_hideFromDashboard))
                {
                    _hideFromDashboard = "N";
                }
                return _hideFromDashboard;
            }
            set
            {
                _hideFromDashboard = value;
            }
        }

        [B1ObjectCollection(ElementName = "ZEDS_EXPFORMLINESCollection")]
        public List<ExpenseClaimLine> Lines { get; set; }

        [B1ObjectCollection(ElementName = "ZEDS_EXPFORMATTCollection")]
        public List<ExpenseClaimAttachment> Attachments { get; set; }

        [B1ObjectCollection(ElementName = "ZEDS_EXPFORMATTLINECollection")]
        public List<ExpenseClaimLineAttachment> LinesAttachments { get; set; }

        [B1ObjectCollection(ElementName = "ZEDS_EXPFORMCCLINESCollection")]
        public List<ExpenseClaimCreditCardLine> LinesToCreditCardLines { get; set; }

        [B1ObjectCollection(ElementName = "ZEDS_EXPFORMGLALLOCCollection")]
        public List<ExpenseClaimGLAllocation> GLAllocations { get; set; }

        [B1ObjectColumn(ElementName = "U_ProjectCode")]
        public string ProjectCode { get; set; }

        /// <summary>
        /// OwnerDetails, ExpenseCategory and the two credit card line members below carry no
        /// B1ObjectColumn or B1ObjectCollection attribute, unlike the mapped properties.
        /// </summary>
        public DocOwnerDetails OwnerDetails { get; set; }

        public string ExpenseCategory { get; set; }

        /// <summary>
        /// Total imported credit card expense lines
        /// </summary>
        public int AvailableCreditCardLines { get; set; }

        public List<ExpenseClaimCreditCardImportLine> AvailableCreditCardLinesDetails { get; set; }

        public decimal Total
        {
            get
            {
                // Lines must not be null when Total is read. With an empty list, the last value
                // passed to the setter is returned unchanged.
                if (Lines.Count <= 0)
                {
                    return _total;
                }

                _total = 0.00m;

                foreach (var line in Lines)
                {
                    // A line with no Amount counts as zero. For example, lines of 10.50, null and
                    // 4.25 give a Total of 14.75.
                    _total += (line.Amount.HasValue ? line.Amount.Value : 0.00m);
                }

                return _total;
            }
            set
            {
                _total = value;
            }
        }

        /// <summary>
        /// Must stay equal to the ElementName on the class attribute.
        /// </summary>
        public override string UdoName
        {
            get
            {
                return "ZEDS_EXPCLAIM";
            }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// HideFromDashboard is set explicitly even though its getter would already yield "N". The
        /// lists are created here so Total and callers can add rows without null checks.
        /// </summary>
        public ExpenseClaim()
        {
            Series = "-1";
            Handwritten = "N";
            HideFromDashboard = "N";
            ReadyToPO = "NR";
            Lines = new List<ExpenseClaimLine>();
            Attachments = new List<ExpenseClaimAttachment>();
            LinesAttachments = new List<ExpenseClaimLineAttachment>();
            LinesToCreditCardLines = new List<ExpenseClaimCreditCardLine>();
            GLAllocations = new List<ExpenseClaimGLAllocation>();
        }

        #endregion
    }
}
