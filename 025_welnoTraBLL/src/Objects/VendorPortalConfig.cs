/*
 * Adds no members; all of its settings come from BaseConfig<VendorPortalConfig>.
 */
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class VendorPortalConfig : BaseConfig<VendorPortalConfig>
    {
        // Empty Constructor
        public VendorPortalConfig()
        {
        }
    }
}
