using System;
using System.Collections.Generic;
using B1ExpensePortal.DOL.Interfaces;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Represents a lines of an Expense Claim
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPFORMLINES")]
    public class ExpenseClaimLine : UdoObject, IExpenseLine
    {
        /// <summary>
        /// Explicit interface members pass straight through to the base UdoObject storage, so
        /// IExpenseLine callers and the base class share one list and one dictionary.
        /// </summary>
        List<EavAttribute> IExpenseLine.UserDefinedAttributes
        {
            get { return base.UserDefinedAttributes; }
            set { base.UserDefinedAttributes = value; }
        }

        Dictionary<string, UDFMeta> IExpenseLine.IncludedUDFs
        {
            get { return base.IncludedUDFs; }
            set { base.IncludedUDFs = value; }
        }

        #region Properties

        /// <summary>
        /// Header DocEntry
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true)]
        public string DocEntry { get; set; }

        /// <summary>
        /// Link to Linked Expense Claim LineID
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        /// <summary>
        /// Expense ID
        /// </summary>
        [B1ObjectColumn(ElementName = "U_TypeID")]
        public string TypeID { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BookedBy")]
        public string BookedBy { get; set; }

        /// <summary>
        /// User
        /// </summary>
        [B1ObjectColumn(ElementName = "U_PaidBy")]
        public string PaidBy { get; set; }

        /// <summary>
        /// Vendor selected by User
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Vendor")]
        public string Vendor { get; set; }

        /// <summary>
        /// Vendor suggested by user
        /// </summary>
        [B1ObjectColumn(ElementName = "U_SuggestedVendor")]
        public string SuggestedVendor { get; set; }

        /// <summary>
        /// Expense Claim Line Level Attachment Line Link
        /// </summary>
        [B1ObjectColumn(ElementName = "U_ClaimLineLinkGuid")]
        public string ClaimLineLinkGuid { get; set; }

        /// <summary>
        /// Amount
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Amount")]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Booked status
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Booked")]
        public string Booked { get; set; }

        /// <summary>
        /// PO number
        /// </summary>
        [B1ObjectColumn(ElementName = "U_PONumber")]
        public string PONumber { get; set; }

        /// <summary>
        /// PO Line Number
        /// </summary>
        [B1ObjectColumn(ElementName = "U_POLineNumber")]
        public string POLineNumber { get; set; }

        /// <summary>
        /// Complete/Incomplete
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Complete")]
        public string Complete { get; set; }

        /// <summary>
        /// Is it deleted?
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Deleted")]
        public string Deleted { get; set; }

        /// <summary>
        /// PO Type
        /// </summary>
        [B1ObjectColumn(ElementName = "U_POType")]
        public string POType { get; set; }

        /// <summary>
        /// Base document DocEntry
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BaseEntry")]
        public string BaseEntry { get; set; }

        /// <summary>
        /// Base document LineId
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BaseLineId")]
        public string BaseLineId { get; set; }

        /// <summary>
        /// Approved Amount
        /// </summary>
        [B1ObjectColumn(ElementName = "U_ApprovedAmount")]
        public decimal? ApprovedAmount { get; set; }

        /// <summary>
        /// Does a approved amount require booking?
        /// </summary>
        [B1ObjectColumn(ElementName = "U_RequiresBooking")]
        public string RequiresBooking { get; set; }

        /// <summary>
        /// LineGuid has no description here; it maps to U_LineGuid.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_LineGuid")]
        public string LineGuid { get; set; }

        /// <summary>
        /// The line has been paid by a corporate credit card
        /// </summary>
        [B1ObjectColumn(ElementName = "U_IsCompanyIssuedCC")]
        public string IsCompanyIssuedCreditCard { get; set; }

        [B1ObjectColumn(ElementName = "U_ProjectCode")]
        public string ProjectCode { get; set; }

        #region Mega Expense Portal

        /// <summary>
        /// The six SkipOnNull fields below are left out of the write when null, so an unset value
        /// does not overwrite the stored one.
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string U_BillBack { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public DateTime? U_StartDate { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public DateTime? U_EndDate { get; set; }

        /// <summary>
        /// U_Vendor maps to the same element name "U_Vendor" that Vendor maps to explicitly above,
        /// so one line carries two properties for a single column.
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string U_Vendor { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string U_FlightRoute { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string U_AdditionalInfo { get; set; }

        #endregion

        #endregion

        #region Generated

        public override string UdoName
        {
            get { return "ZEDS_EXPFORMLINES"; }
        }

        /// <summary>
        /// The line belongs to ExpenseClaim, inside the collection named by ParentCollectionName.
        /// </summary>
        public override Type ParentType
        {
            get { return typeof(ExpenseClaim); }
        }

        public override string ParentCollectionName
        {
            // Must match the ElementName on ExpenseClaim.Lines, or the lines are not tied to their
            // claim.
            get { return "ZEDS_EXPFORMLINESCollection"; }
        }

        /// <summary>
        /// CompanyPaying has no column attribute on the claim line, so it is not mapped.
        /// </summary>
        public string CompanyPaying { get; set; }

        #endregion

        #region Miracles

        /// <summary>
        /// New lines start incomplete and not deleted, with POType "U", PaidBy "E" and the company
        /// card flag "NA".
        /// </summary>
        public ExpenseClaimLine()
        {
            Complete = "N";
            Deleted = "N";
            POType = "U";
            PaidBy = "E";
            IsCompanyIssuedCreditCard = "NA";
        }

        #endregion
    }
}
