/*
 * Describes one attachment row that belongs to an ExpenseRequest, as a UdoObject under
 * ZEDS_EXPREQATT that implements IExpenseAttachment. Its columns match ExpenseClaimAttachment.
 * Only the element name, parent type and collection name differ. ThumbnailUrl, WebPath and
 * AttachID carry no column attribute, and the constructor fills the Deleted and AttType flags.
 */
using B1ExpensePortal.DOL.Interfaces;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Expense Request Attachment object
    /// </summary>
    [UdoObject(ElementName = "ZEDS_EXPREQATT")]
    public class ExpenseRequestAttachment : UdoObject, IExpenseAttachment
    {
        /// <summary>
        /// DocEntry is flagged IsReadOnly, unlike every other column here.
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true)]
        public string DocEntry { get; set; }

        /// <summary>
        /// LineId alone carries SkipOnNull; a new row may leave it null.
        /// </summary>
        [B1ObjectColumn(SkipOnNull = true)]
        public string LineId { get; set; }

        [B1ObjectColumn(ElementName = "U_Filename")]
        public string Filename { get; set; }

        [B1ObjectColumn(ElementName = "U_FileExt")]
        public string FileExt { get; set; }

        [B1ObjectColumn(ElementName = "U_FilePath")]
        public string FilePath { get; set; }

        [B1ObjectColumn(ElementName = "U_Deleted")]
        public string Deleted { get; set; }

        [B1ObjectColumn(ElementName = "U_AttType")]
        public string AttType { get; set; }

        [B1ObjectColumn(ElementName = "U_AttachedBy")]
        public string AttachedBy { get; set; }

        [B1ObjectColumn(ElementName = "U_Admin")]
        public string Admin { get; set; }

        /// <summary>
        /// Nullable, so an unset date stays null.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_CreatedDate")]
        public DateTime? CreatedDate { get; set; }

        [B1ObjectColumn(ElementName = "U_ContentType")]
        public string ContentType { get; set; }

        // not recorded on SAP B1 db, this only used by service
        public string ThumbnailUrl { get; set; }
        /// <summary>
        /// Like ThumbnailUrl, this and AttachID have no column attribute.
        /// </summary>
        public string WebPath { get; set; }
        public string AttachID { get; set; }

        /// <summary>
        /// Names ExpenseRequest as the owning type of this row.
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
                return "ZEDS_EXPREQATTCollection";
            }
        }

        /// <summary>
        /// The two flag columns are filled after base() runs, so a new row has values for them;
        /// later assignments from callers replace these.
        /// </summary>
        public ExpenseRequestAttachment() : base()
        {
            // Default column values
            Deleted = "N";
            AttType = "U";
        }
    }
}
