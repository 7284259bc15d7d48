/*
 * Carries a currency's symbol, ISO code, B1 code and an unchecked decimal-place count.
 */
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class Currency
    {
        public string CurrencySymbol { get; set; }
        public string IsoCode { get; set; }
        public string B1Code { get; set; }
        public int DecimalPlaces { get; set; }
    }
}
