/*
 * Global config row whose order and quote switches are strings, not bools, plus a U_zed_Config
 * text column.
 */
namespace welnoTra.BLL
{
    public class Z_CPGLOBALCONFIG
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string U_ordersUnapproved { get; set; }
        public string U_canCreateOrder { get; set; }
        public string U_canCreateQuote { get; set; }
        public string U_zed_Config { get; set; }
    }
}
