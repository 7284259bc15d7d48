/*
 * Settings for a B2B storefront built on BaseConfig<B2BConfig>: default names held as strings,
 * plus a template list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class B2BConfig : BaseConfig<B2BConfig>
    {
        public string DefaultStoreFront { get; set; }
        public string DefaultShippingGroup { get; set; }
        public string DefaultSearchResultsLayout { get; set; }
        public string DefaultProductDetailsTemplate { get; set; }
        public List<string> Templates { get; set; }

        public B2BConfig()
        {
            // Only Templates is initialized; the default strings start out null.
            this.Templates = new List<string>();
        }
    }
}
