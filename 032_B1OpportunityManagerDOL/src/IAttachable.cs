/*
 * Requires implementing types to expose two string properties describing document attachments.
 */
namespace B1OpportunityManager.DOL
{
    public interface IAttachable
    {
        /// <summary>
        /// Document Attachments
        /// </summary>
        string AttachmentEntry { get; set; }
        string U_AttachmentList { get; set; }
    }
}
