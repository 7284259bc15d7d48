/*
 * Data given to the PDF template view: the document HTML from session, a formatted details header,
 * the portal type and the template's stylesheet file.
 */
using Portals.Shared.Utility;

namespace Portals.Shared.Email.Models
{
    public class DocumentEmailContentModel
    {
        public string Content
        {
            get;
            set;
        }

        public string DetailsHeader
        {
            get;
            set;
        }

        public PortalType Environment
        {
            get;
            set;
        }

        public string CustomCssFile
        {
            get;
            set;
        }
    }
}
