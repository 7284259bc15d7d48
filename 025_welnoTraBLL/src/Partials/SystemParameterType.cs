/*
 * Key and display name pair for a kind of system parameter.
 */
namespace welnoTra.BLL.Partials
{
    public class SystemParameterType
    {
        public string ParameterTypeKey { get; set; }
        public string ParameterTypeName { get; set; }
    }
}
