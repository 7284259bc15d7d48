namespace B1ServerEnabler.Objects
{
    using System.Collections.Generic;

    /// <summary>
    /// A B1 attachment entry (OATC) with its lines.
    /// </summary>
    public class AttachmentInfo
    {
        public int AbsEntry { get; set; }
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
    }
}
