/*
 * Maps a user table that has a single string column, zed_Config, on BaseUDTClass, and can be built
 * with or without a B1DataSource.
 */
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace B1CustomerPortal.objects
{
    public class ZEDS_CPGLOBALCONFIG : BaseUDTClass
    {
        public ZEDS_CPGLOBALCONFIG() { }

        public ZEDS_CPGLOBALCONFIG(B1DataSource dataSource)
            :base(dataSource)
        {

        }

        /// <summary>
        /// Returns null in place of a prefix string for column names.
        /// </summary>
        public override string ColumnNamePrefix
        {
            get
            {
                return null;
            }
        }

        [UDTColumn]
        public string zed_Config { get; set; }

    }
}
