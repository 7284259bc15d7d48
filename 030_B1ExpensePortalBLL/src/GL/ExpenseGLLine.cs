using B1ExpensePortal.DOL.Interfaces;
using B1ExpensePortal.DOL.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace B1ExpensePortal.BLL.GL
{
    public class ExpenseGLLine
    {
		/// <summary>
		/// GUID BaseLine
		/// </summary>
		public string BaseLineGuid { get; set; }
        /// <summary>
        /// Indicates if this GL line is a valid one for the segment combination that makes it up, not whether it
        /// is a valid GL line for posting on a particular business partner.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// When true indicates if there is an override for any segment dimension
        /// </summary>
        public bool EditingSegment { get; set; }
        /// <summary>
        /// When true the override property will be available to be used
        /// </summary>
        public bool AllowOverride { get; set; }
        /// <summary>
        /// If because of your B1 API version the GL account details can't be represented by the segment dimension lines
        /// return the code and name of the account.
        /// </summary>
        public string GLAccountDetails { get; set; }
        /// <summary>
        /// Gets the GL account details from the Segment Dimension Lines (if possible, otherwise uses the property GLAccountDetails.
        /// </summary>
        public string GlAcctDisplay
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NaturalAccount))
                {
                    // the GLAccountDetails are from the best source, use it.
                    return GLAccountDetails;
                }
                else
                {
                    // do the best we can to build a display string
                    StringBuilder acct = new StringBuilder();
                    // The display is the natural account followed by each segment value in
                    // ascending segment Number order, joined with '-'. For example natural account
                    // "6000" with segments "10" and "200" gives "6000-10-200".
                    acct.Append(NaturalAccount);
                    if (SegmentDimensions != null)
                    {
                        // Only segments are shown; dimensions never appear here. Number is a
                        // string, so ordering is textual and "10" would sort before "2".
                        foreach (SegmentDimensionLine segLine in SegmentDimensions.Where(x => x.SegDim.IsSegment).OrderBy(x => x.SegDim.Number))
                        {
                            SegmentDimensionValue value = null;
                            // A blank CurrentValue falls back to DefaultValue. A value not found
                            // in ValidValues is left out, and no separator is added for it.
                            if (!string.IsNullOrWhiteSpace(segLine.CurrentValue))
                            {
                                // ValidValues is not null-checked here, unlike in
                                // SegmentDimensionLine.ToString.
                                value = segLine.SegDim.ValidValues.Find(x => x.Value == segLine.CurrentValue);
                            }
                            else
                            {
                                value = segLine.SegDim.ValidValues.Find(x => x.Value == segLine.DefaultValue);
                            }
                            if (value != null && !string.IsNullOrWhiteSpace(value.Value))
                            {
                                acct.Append('-');
                                acct.Append(value.Value);
                            }
                        }
                    }
                    return acct.ToString();
                }
            }
        }

        /// <summary>
        /// Code of the natural account
        /// </summary>
        public string NaturalAccount { get; set; }

		
		/// <summary>
		/// Gets and sets the GLAccountCode property.  When set this is the actual GL Account ID.
		/// </summary>
		public string GLAccountCode { get; set; }

        /// <summary>
        /// Override account string, if specified this tells API Client to override the accounts posting employee
        /// default with the account specified here.  For screen binding purposes only, actually used to determine
        /// what the override for segment or dimension should be for a particular dimension.
        /// </summary>
        public string OverrideAccount { get; set; }
        /// <summary>
        /// List of SegmentDimensions (i.e. lookup sets)
        /// </summary>
        public List<SegmentDimensionLine> SegmentDimensions { get; set; }
        /// <summary>
        /// List of all "sibling" accounts in the chart, i.e. ones with the same account segment values and more to go
        /// determined by the count of segments in that array and organized in ascending order by the accounts segment
        /// number.  Only available when combo lookup server and client plugin not used.  Used to determine valid accounts
        /// that the user can select when initially setting their gl account.
        /// </summary>
        public List<ExpenseGLAccount> SiblingAccounts { get; set; }

        /// <summary>
        /// Copies the allocation's account, base line guid and Segment1-9 / Dimension1-5 values
        /// onto the matching lines. It expects SegmentDimensions to be non-null. Blank values on
        /// the allocation never clear an existing CurrentValue.
        /// </summary>
        public void SetAllocationDetails(IExpenseGLAllocation allocation)
        {
            bool isRequestAllocation = Utility.ExpenseUtility.IsRequestAllocation(allocation);
            if (!string.IsNullOrWhiteSpace(allocation.GLAccountNumber))
            {
                this.OverrideAccount = allocation.GLAccountNumber;
                // EditingSegment is only updated when an account number is present, and it is true
                // only for the exact string "Y".
                this.EditingSegment = allocation.IsOverridden == "Y";
            }
			if (!string.IsNullOrWhiteSpace(allocation.BaseLineGuid))
			{
				this.BaseLineGuid = allocation.BaseLineGuid;
			}
			Type allocationType = allocation.GetType();
            // Segment properties are read by name through reflection ("Segment1" to "Segment9").
            // The line matches on Number as a string plus IsSegment, so a segment and a dimension
            // may share the same Number.
            for (int iSegNum = 1; iSegNum <= 9; iSegNum++)
            {
                string currentSegmentValue = Utility.ExpenseUtility.GetPropertyValue(allocationType, allocation, string.Format("Segment{0}", iSegNum));
                if (!string.IsNullOrWhiteSpace(currentSegmentValue))
                {
                    SegmentDimensionLine seg = SegmentDimensions.Find(x => x.SegDim.Number == iSegNum.ToString() && x.SegDim.IsSegment);
                    if (seg != null)
                    {
                        seg.CurrentValue = currentSegmentValue;
                    }
                }
            }
            for (int iDimNum = 1; iDimNum <= 5; iDimNum++)
            {
                string currentDimensionValue = Utility.ExpenseUtility.GetPropertyValue(allocationType, allocation, string.Format("Dimension{0}", iDimNum));
                if (!string.IsNullOrWhiteSpace(currentDimensionValue))
                {
                    SegmentDimensionLine dim = SegmentDimensions.Find(x => x.SegDim.Number == iDimNum.ToString() && !x.SegDim.IsSegment);
                    if (dim != null)
                    {
                        dim.CurrentValue = currentDimensionValue;
                        // The override flag is read for every matched dimension, but it is applied
                        // only for request allocations. For other allocations, Overidden keeps its
                        // previous value.
                        string overriden = Utility.ExpenseUtility.GetPropertyValue(allocationType, allocation, string.Format("Dimension{0}Override", iDimNum));
                        if (isRequestAllocation)
                        {
                            dim.Overidden = (overriden == "Y");
                        }
                    }
                }
            }
        }
    }
}
