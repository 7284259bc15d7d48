/*
 * Entity for one parameter of a portal query, with its name, type, sort order and an optional
 * XPath parameter.
 */
namespace welnoTra.BLL
{
    public class PORTALQUERYPARAM
    {
        public const string UDT_NAME = "_PORTALQUERYPARAMS";

        public string Code { get; set; }
        public string Name { get; set; }
        public string U_ParamName { get; set; }
        public string U_PortalQueryID { get; set; }
        public string U_ParamType { get; set; }
        public string U_XPathParamID { get; set; }
        /// <summary>
        /// Sort order is stored as a string, so ordering by it is textual: "10" sorts before "9".
        /// </summary>
        public string U_ParamSortOrder { get; set; }

        public virtual PORTALXPATHPARAMS PortalXpathParam { get; set; }
        public virtual PORTALQUERYMASTER PortalQuery { get; set; }
    }
}
