using System;
using System.Collections.Generic;
using B1ExpensePortal.DOL.Interfaces;
using B1ServerEnabler.Utils.DTO;
using B1WebClientAPI.DOL.Attributes;
using B1WebClientAPI.DOL;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Represents the lines of an expense request
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPREQLINES")]
    public class ExpenseRequestLine : UdoObject, IExpenseLine
    {
        /// <summary>
        /// Passes straight through to the base UdoObject storage, like ExpenseClaimLine, so both
        /// line types serve IExpenseLine the same way.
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
        public int DocEntry { get; set; }

        /// <summary>
        /// Link to Linked Expense Claim LineID
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        /// <summary>
        /// LineGuid has no description here; it maps to U_LineGuid.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_LineGuid")]
        public string LineGuid { get; set; }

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
        /// Estimate
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Estimate")]
        public decimal? Estimate { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Booking Comments
        /// </summary>
        [B1ObjectColumn(ElementName = "U_AdminComments")]
        public string BookingComments { get; set; }

        /// <summary>
        /// PO number
        /// </summary>
        [B1ObjectColumn(ElementName = "U_PONUM")]
        public string PoNum { get; set; }

        /// <summary>
        /// PO Reference number
        /// </summary>
        [B1ObjectColumn(ElementName = "U_REFNUM")]
        public string RefNum { get; set; }

        /// <summary>
        /// Actual Amont
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Actual")]
        public decimal? Actual { get; set; }

        /// <summary>
        /// Vendor selected by User
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Vendor")]
        public string Vendor { get; set; }

        /// <summary>
        /// Vendor Code
        /// </summary>
        [B1ObjectColumn(ElementName = "U_VendorCode")]
        public string VendorCode { get; set; }

        /// <summary>
        /// Vendor Name
        /// </summary>
        [B1ObjectColumn(ElementName = "U_VendorName")]
        public string VendorName { get; set; }

        /// <summary>
        /// Vendor suggested by user
        /// </summary>
        [B1ObjectColumn(ElementName = "U_SuggestedVendor")]
        public string SuggestedVendor { get; set; }

        /// <summary>
        /// Create New Vendor (if required)
        /// </summary>
        [B1ObjectColumn(ElementName = "U_CreateVendorFlag")]
        public string CreateVendor { get; set; }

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
        /// Ready for PO
        /// </summary>
        [B1ObjectColumn(ElementName = "U_ReadyToPO")]
        public string ReadyToPO { get; set; }

        /// <summary>
        /// PO Type
        /// </summary>
        [B1ObjectColumn(ElementName = "U_POType")]
        public string POType { get; set; }

        /// <summary>
        /// Booked By Name
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BookedByName")]
        public string BookedByName { get; set; }

        /// <summary>
        /// Does a approved amount require booking?
        /// </summary>
        [B1ObjectColumn(ElementName = "U_RequiresBooking")]
        public string RequiresBooking { get; set; }

        //Used to Rebooking
        [B1ObjectColumn(ElementName = "U_BookingStatus")]
        public string BookingStatus { get; set; }

        /// <summary>
        /// Does a company need to pay?
        /// </summary>
        [B1ObjectColumn(ElementName = "U_CompanyPaying")]
        public string CompanyPaying { get; set; }

        /// <summary>
        /// What has been done regarding company paying
        /// </summary>
        [B1ObjectColumn(ElementName = "U_CompanyPayStatus")]
        public string CompanyPayStatus { get; set; }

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
        /// U_Vendor maps to the same element name "U_Vendor" that Vendor maps to explicitly above.
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string U_Vendor { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string U_FlightRoute { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string U_AdditionalInfo { get; set; }

        #endregion

        /// <summary>
        /// AttachLineNo has no column attribute, so it is not mapped to the table.
        /// </summary>
        public string AttachLineNo { get; set; }

        #endregion
        #region Generated

        /// <summary>
        /// The parent is ExpenseRequest, reached through the collection named by
        /// ParentCollectionName.
        /// </summary>
        public override Type ParentType
        {
            get { return typeof(ExpenseRequest); }
        }
        

        public override string UdoName
        {
            get { return "ZEDS_EXPREQLINES"; }
        }

        public override string ParentCollectionName
        {
            // Must match the collection name the parent request uses for its lines, or the lines
            // are not tied to it.
            get { return "ZEDS_EXPREQLINESCollection"; }
        }

        #endregion
        #region Miracles

        /// <summary>
        /// Text flags start at "N" or "NR" and POType at "U"; Complete is not set here, unlike on
        /// the claim line, so it stays null on a new request line.
        /// </summary>
        public ExpenseRequestLine()
        {
            Deleted = "N";
            POType = "U";
            ReadyToPO = "NR";
            CreateVendor = "N";
            RequiresBooking = "N";
            BookingStatus = "NR";
            CompanyPaying = "N";
            CompanyPayStatus = "NR";
        }

        #endregion
    }
}
