/*
 * Entity naming an XPath expression with its base ID and variable string. ParameterList holds the
 * query parameters that use it and starts empty.
 */
using System.Collections.Generic;

namespace welnoTra.BLL
{
    public class PORTALXPATHPARAMS
    {

        public PORTALXPATHPARAMS()
        {
            this.ParameterList = new HashSet<PORTALQUERYPARAM>();
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_XPathBaseID { get; set; }
        public string U_XPathVar { get; set; }
        public string U_XPath { get; set; }

        public virtual ICollection<PORTALQUERYPARAM> ParameterList { get; set; }
    }
}
