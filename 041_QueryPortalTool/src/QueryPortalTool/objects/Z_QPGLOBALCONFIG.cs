/*
 * User-defined table record with one string column, zed_Config, marked UDTColumn; it can be built
 * empty or bound to a B1DataSource through the base class, and its ColumnNamePrefix returns null.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace QueryPortalTool.objects
{
    public class Z_QPGLOBALCONFIG : BaseUDTClass
    {
        public Z_QPGLOBALCONFIG() { }
        public Z_QPGLOBALCONFIG(B1DataSource dataSource) : base(dataSource) { }

        public override string ColumnNamePrefix
        {
            get { return null; }
        }

        [UDTColumn]
        public string zed_Config { get; set; }
    }
}
