/*
 * Models a B1Object bound to oAttachments2 as a parent with a list of nested Line records, each
 * holding a source path, file name and extension; the lines go under the Attachments2_Lines
 * element.
 */
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using System;
using System.Collections.Generic;

namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Attachment object
    /// </summary>
    [B1Object(B1ObjectType.oAttachments2, ElementName = "Attachments2")]
    public class Attachment : B1Object
    {
        [B1ObjectCollection(ElementName = "Attachments2_Lines")]
        public List<Line> Lines { get; set; }

        public Attachment()
        {
            // The list starts empty rather than null, so callers can add lines straight after
            // construction.
            Lines = new List<Line>();
        }

        /// <summary>
        /// The nested line is tagged with the same oAttachments2 object type as its parent, but
        /// with its own element name.
        /// </summary>
        [Serializable]
        [B1Object(B1ObjectType.oAttachments2, ElementName = "Attachments2_Lines")]
        public class Line : B1Object
        {
            [B1ObjectColumn]
            public string SourcePath { get; set; }

            [B1ObjectColumn]
            public string FileName { get; set; }

            [B1ObjectColumn]
            public string FileExtension { get; set; }
        }
    }
}
