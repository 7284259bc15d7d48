/*
 * Keeps a list of code/country pairs, created empty so callers can add or iterate without a null
 * check.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class MCCountryConfiguration
    {
        public List<MultiCurrencyCountryElement> MultiCurrencyCountries { get; set; }
        
        public MCCountryConfiguration()
        {
            MultiCurrencyCountries = new List<MultiCurrencyCountryElement>();
        }
    }

    public class MultiCurrencyCountryElement
    {
        public string Code { get; set; }

        public string Country { get; set; }
    }
}
