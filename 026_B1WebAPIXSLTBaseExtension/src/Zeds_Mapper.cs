/*
 * Row type of a user-defined table, pairing a mapping entry type with a B1 value and an external
 * value, each marked as a table column.
 */
using B1ClientEnabler.Core.Data;

namespace B1WebAPI.XSLT.BaseExtension
{
    public class Zeds_Mapper : BaseUDTClass
    {
        /// <summary>
        /// The public parameterless constructor meets the new() constraint that LoadUDT places on
        /// the row types it loads.
        /// </summary>
        public Zeds_Mapper()
        {
        }

        public override string ColumnNamePrefix
        {
            get { return "zed"; }
        }

        [UDTColumn]
        public string MapEntryType { get; set; }

        [UDTColumn]
        public string B1Value { get; set; }

        [UDTColumn]
        public string ExternalValue { get; set; }

    }
}
