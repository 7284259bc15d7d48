/*
 * Declares a link from an expense line to an attachment through BaseLineId and BaseAttachId, with
 * its own DocEntry, LineId and a Linked string.
 */
using System;

namespace B1ExpensePortal.DOL.Interfaces
{
    public interface IExpenseLineAttachment
    {
        string DocEntry
        { get; set; }

        string LineId
        { get; set; }

        string BaseLineId
        { get; set; }

        string BaseAttachId
        { get; set; }

        string Linked
        { get; set; }

        Type ParentType
        { get; }

        string ParentCollectionName
        { get; }
    }
}
