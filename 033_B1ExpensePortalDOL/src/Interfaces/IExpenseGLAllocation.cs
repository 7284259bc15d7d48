/*
 * Declares one general-ledger allocation row of an expense document. It holds the amount, GL and
 * natural account numbers, five dimensions each paired with an override value, nine segments, and
 * who last modified the row. Every value is a string, including AmountAllocated and IsOverridden,
 * so callers must parse numbers and flags themselves.
 */
using System;

namespace B1ExpensePortal.DOL.Interfaces
{
    public interface IExpenseGLAllocation
    {
        string AmountAllocated
        { get; set; }

        string BaseLineGuid
        { get; set; }

        string Dimension1
        { get; set; }

        /// <summary>
        /// Each DimensionN has a matching DimensionNOverride property, while IsOverridden is a
        /// separate string member.
        /// </summary>
        string Dimension1Override
        { get; set; }

        string Dimension2
        { get; set; }

        string Dimension2Override
        { get; set; }

        string Dimension3
        { get; set; }

        string Dimension3Override
        { get; set; }

        string Dimension4
        { get; set; }

        string Dimension4Override
        { get; set; }

        string Dimension5
        { get; set; }

        string Dimension5Override
        { get; set; }

        string DocEntry
        { get; set; }

        string GLAccountNumber
        { get; set; }

        string IsOverridden
        { get; set; }

        string LastModifiedByEmployeeId
        { get; set; }

        string LineId
        { get; set; }

        string NaturalAccountNumber
        { get; set; }

        /// <summary>
        /// Get-only, like ParentType, so each implementer fixes which parent collection it belongs
        /// to.
        /// </summary>
        string ParentCollectionName
        { get; }

        Type ParentType
        { get; }

        string Segment1
        { get; set; }

        string Segment2
        { get; set; }

        string Segment3
        { get; set; }

        string Segment4
        { get; set; }

        string Segment5
        { get; set; }

        string Segment6
        { get; set; }

        string Segment7
        { get; set; }

        string Segment8
        { get; set; }

        string Segment9
        { get; set; }
    }
}
