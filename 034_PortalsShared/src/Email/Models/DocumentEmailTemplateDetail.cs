/*
 * Template view file and stylesheet chosen per document type for rendering the emailed PDF.
 */
namespace Portals.Shared.Email.Models
{
    public class DocumentEmailTemplateDetail
    {
        public string TemplateFile
        {
            get;
            set;
        }

        public string TemplateCssFile
        {
            get;
            set;
        }
    }
}
