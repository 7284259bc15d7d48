namespace Portals.Shared.ReportEnabler.objects
{
    using System.Web;

    /// <summary>
    /// CUSTOM PARAMETER VALUE
    /// </summary>
    public class CustomParamValue
    {
        /// <summary>
        /// GETS OR SETS THE CODE FOR THIS CUSTOM PARAMETER VALUE
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// GETS OR SETS THE NAME FOR THIS CUSTOM PARAMETER VALUE
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// GETS OR SETS THE PORTAL QUERY ID THAT THIS VALUE IS ASSOCIATED WITH
        /// </summary>
        public string PortalQueryID { get; set; }

        /// <summary>
        /// GETS OR SETS THE ASSIGNED USER WHO CAN VIEW THIS CUSTOM PARAMETER VALUE
        /// </summary>
        public string AssignedUser { get; set; }

        /// <summary>
        /// GETS OR SETS THE PARAMETER NAME THAT THIS CUSTOM PARAMETER VALUE IS ASSOCIATED WITH
        /// </summary>
        public string ParamName { get; set; }

        /// <summary>
        /// GETS OR SETS THE SAVED VALUE IN THIS DATABASE FIELD
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// GETS OR SETS THE IF ITS A LAYOUT SAVED PARAMETER
        /// </summary>
        public string LayoutCode { get; set; }
    }
}
