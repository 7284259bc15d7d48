/*
 * Two BaseUDTClass subclasses of identical shape: one DefaultView string marked with UDTColumn and
 * a ColumnNamePrefix override returning null. They differ only in type name.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace Portals.Shared.ReportEnabler.objects
{
    public class _PORTALMENUMASTER : BaseUDTClass
    {
        public _PORTALMENUMASTER() { }
        public _PORTALMENUMASTER(B1DataSource dataSource) : base(dataSource) { }
        [UDTColumn()]
        public string DefaultView { get; set; }

        public override string ColumnNamePrefix
        {
            get
            {
                return null;
            }
        }
    }
    public class ZEDS_MENUMASTER : BaseUDTClass
    {
        public ZEDS_MENUMASTER() { }
        public ZEDS_MENUMASTER(B1DataSource dataSource) : base(dataSource) { }
        [UDTColumn()]
        public string DefaultView { get; set; }

        public override string ColumnNamePrefix
        {
            get
            {
                return null;
            }
        }
    }
}
