/*
 * A BaseUDTClass subclass holding one user parameter value as five UDTColumn strings: parameter
 * name, value, assigned user, portal query id and layout code, with ColumnNamePrefix returning
 * null.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace Portals.Shared.ReportEnabler.objects
{
    public class ZEDS_USERPARAMVAL: BaseUDTClass
    {
        public ZEDS_USERPARAMVAL() { }
        public ZEDS_USERPARAMVAL(B1DataSource dataSource) : base(dataSource) { }
        [UDTColumn()]
        public string ParamName { get; set; }
        [UDTColumn()]
        public string Value { get; set; }
        [UDTColumn()]
        public string AssignedUser { get; set; }
        [UDTColumn()]
        public string PortalQueryID { get; set; }
        [UDTColumn()]
        public string LayoutCode { get; set; }
        public override string ColumnNamePrefix
        {
            get
            {
                return null;
            }
        }
    }
}
