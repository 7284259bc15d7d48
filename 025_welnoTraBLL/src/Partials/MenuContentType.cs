/*
 * Key and display name pair for a kind of menu content.
 */
namespace welnoTra.BLL.Partials
{
    public class MenuContentType
    {
        public string ContentTypeKey { get; set; }
        public string ContentTypeName { get; set; }
    }
}
