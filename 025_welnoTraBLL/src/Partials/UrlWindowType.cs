/*
 * Key and display name pair for a URL window type.
 */
namespace welnoTra.BLL.Partials
{
    public class URLWindowType
    {
        public string TypeKey { get; set; }
        public string TypeName { get; set; }
    }
}
