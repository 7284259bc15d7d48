/*
 * Two record classes built on BaseUDTClass, each with constructors for an optional B1DataSource
 * and string properties marked UDTColumn. ZEDS_NAMEDLAYOUTS has the same eight properties as
 * _PORTALNAMEDLAYOUTS plus PortalQueryID.
 */
using System.Web;

using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace Portals.Shared.ReportEnabler.objects
{
    public class _PORTALNAMEDLAYOUTS : BaseUDTClass
    {
        public _PORTALNAMEDLAYOUTS() { }
        /// <summary>
        /// Hands the data source to BaseUDTClass. The parameterless constructor leaves the base in
        /// its default state.
        /// </summary>
        public _PORTALNAMEDLAYOUTS(B1DataSource dataSource) : base(dataSource) { }
        public override string ColumnNamePrefix
        {
            get
            {
                // ZEDS_NAMEDLAYOUTS returns the same literal, so changing it here alone would give
                // the two classes different prefixes.
                return "zed";
            }
        }

        [UDTColumn()]
        public string LayoutName { get; set; }
        [UDTColumn()]
        public string Layout { get; set; }
        [UDTColumn()]
        public string Global { get; set; }
        [UDTColumn()]
        public string AssignedUser { get; set; }
        [UDTColumn()]
        public string ReportInstance { get; set; }
        /// <summary>
        /// Deleted is held as text rather than a bool, so any value stored in the column
        /// round-trips unchanged.
        /// </summary>
        [UDTColumn()]
        public string Deleted { get; set; }
        [UDTColumn()]
        public string DisplayType { get; set; }
        [UDTColumn()]
        public string Query { get; set; }
    }

    public class ZEDS_NAMEDLAYOUTS : BaseUDTClass
    {
        public ZEDS_NAMEDLAYOUTS() { }
        public ZEDS_NAMEDLAYOUTS(B1DataSource dataSource) : base(dataSource) { }
        public override string ColumnNamePrefix
        {
            get
            {
                return "zed";
            }
        }

        [UDTColumn()]
        public string LayoutName { get; set; }
        [UDTColumn()]
        public string Layout { get; set; }
        [UDTColumn()]
        public string Global { get; set; }
        [UDTColumn()]
        public string AssignedUser { get; set; }
        [UDTColumn()]
        public string ReportInstance { get; set; }
        [UDTColumn()]
        public string Deleted { get; set; }
        [UDTColumn()]
        public string DisplayType { get; set; }
        [UDTColumn()]
        public string Query { get; set; }
        /// <summary>
        /// PortalQueryID is the only property this class adds beyond _PORTALNAMEDLAYOUTS.
        /// </summary>
        [UDTColumn()]
        public string PortalQueryID { get; set; }
    }
}
