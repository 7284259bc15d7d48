/*
 * Wraps the per-currency card gateway list, creating it empty so GetGatewayForCurrency can search
 * it at once.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class CCGatewayConfiguration
    {
        public List<CreditCardConfiguration> CCreditCardConfiguration { get; set; }
        
        public CCGatewayConfiguration()
        {
            CCreditCardConfiguration = new List<CreditCardConfiguration>();
        }
    }
}
