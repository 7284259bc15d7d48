/*
 * Declares the fields of a file attached to an expense document: its DocEntry and LineId, file
 * name, extension and paths, type, who attached it, and display data such as content type and
 * thumbnail URL.
 */
using System;

namespace B1ExpensePortal.DOL.Interfaces
{
    public interface IExpenseAttachment
    {
        string DocEntry
        { get; set; }

        string LineId
        { get; set; }

        string Filename
        { get; set; }

        string FileExt
        { get; set; }

        string FilePath
        { get; set; }

        string Deleted
        { get; set; }

        string AttType
        { get; set; }

        string AttachedBy
        { get; set; }

        string Admin
        { get; set; }

        DateTime? CreatedDate
        { get; set; }

        string ContentType
        { get; set; }

        string ThumbnailUrl
        { get; set; }

        string WebPath
        { get; set; }

        string AttachID
        { get; set; }

        /// <summary>
        /// ParentType and ParentCollectionName are get-only, so each implementer fixes its parent
        /// type and collection.
        /// </summary>
        Type ParentType
        { get; }

        string ParentCollectionName
        { get; }
    }
}
