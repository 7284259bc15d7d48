/*
 * Holds one GL allocation row of an ExpenseRequest as a UdoObject under ZEDS_EXPREQGLALLOC that
 * implements IExpenseGLAllocation. Each row points to a base line by a guid and carries GL and
 * natural account numbers, the employee who last changed it and the amount allocated. Nine segment
 * columns, five dimension columns and five matching override columns follow, with an IsOverridden
 * flag. ExpenseClaimGLAllocation has the same columns and differs only in element name, parent
 * type and collection name.
 */
using B1ExpensePortal.DOL.Interfaces;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Expense Request GL Allocation object
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPREQGLALLOC")]
    public class ExpenseRequestGLAllocation : UdoObject, IExpenseGLAllocation
    {
        /// <summary>
        /// DocEntry is read-only, and LineId is the only column marked SkipOnNull.
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true)]
        public string DocEntry { get; set; }

        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        /// <summary>
        /// BaseLineGuid names its base line by a guid string, not by a numeric line id.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_BaseLineGuid")]
        public string BaseLineGuid { get; set; }

        [B1ObjectColumn(ElementName = "U_GLAccountNum")]
        public string GLAccountNumber { get; set; }

        [B1ObjectColumn(ElementName = "U_NaturalAcctNum")]
        public string NaturalAccountNumber { get; set; }

        [B1ObjectColumn(ElementName = "U_LastModEmpId")]
        public string LastModifiedByEmployeeId { get; set; }

        /// <summary>
        /// AmountAllocated is stored as a string, not as a number.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_AmountAllocated")]
        public string AmountAllocated { get; set; }

        /// <summary>
        /// Segments 1 to 9 are separate string columns. Their element names use an underscore
        /// before the number, so Segment1 maps to U_Segment_1.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Segment_1")]
        public string Segment1 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_2")]
        public string Segment2 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_3")]
        public string Segment3 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_4")]
        public string Segment4 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_5")]
        public string Segment5 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_6")]
        public string Segment6 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_7")]
        public string Segment7 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_8")]
        public string Segment8 { get; set; }

        [B1ObjectColumn(ElementName = "U_Segment_9")]
        public string Segment9 { get; set; }

        /// <summary>
        /// Stored as a string flag rather than a bool.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_IsOverridden")]
        public string IsOverridden { get; set; }

        /// <summary>
        /// Dimensions 1 to 5 pair by number with Dimension1Override to Dimension5Override below.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_Dimension_1")]
        public string Dimension1 { get; set; }

        [B1ObjectColumn(ElementName = "U_Dimension_2")]
        public string Dimension2 { get; set; }

        [B1ObjectColumn(ElementName = "U_Dimension_3")]
        public string Dimension3 { get; set; }

        [B1ObjectColumn(ElementName = "U_Dimension_4")]
        public string Dimension4 { get; set; }

        [B1ObjectColumn(ElementName = "U_Dimension_5")]
        public string Dimension5 { get; set; }

        /// <summary>
        /// Override columns follow the same numbering, so Dimension2Override maps to
        /// U_DimOverride_2.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_DimOverride_1")]
        public string Dimension1Override { get; set; }

        [B1ObjectColumn(ElementName = "U_DimOverride_2")]
        public string Dimension2Override { get; set; }

        [B1ObjectColumn(ElementName = "U_DimOverride_3")]
        public string Dimension3Override { get; set; }

        [B1ObjectColumn(ElementName = "U_DimOverride_4")]
        public string Dimension4Override { get; set; }

        [B1ObjectColumn(ElementName = "U_DimOverride_5")]
        public string Dimension5Override { get; set; }

        /// <summary>
        /// The owning type for this row is ExpenseRequest.
        /// </summary>
        public override Type ParentType
        {
            get
            {
                return typeof(ExpenseRequest);
            }
        }

        /// <summary>
        /// Collection name under which these rows are listed on the request.
        /// </summary>
        public override string ParentCollectionName
        {
            get
            {
                return "ZEDS_EXPREQGLALLOCCollection";
            }
        }
    }
}
