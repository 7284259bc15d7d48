/*
 * Shipment tracking settings: named providers, each with a URL and a matching expression, plus a
 * fallback URL. The constructor enables tracking and fallback and creates the provider list empty.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class ShipProviderConfiguration
    {
        public bool EnableTracking { get; set; }

        public List<ShippingProvider> Providers { get; set; }

        public bool EnableFallBack { get; set; }

        public string FallBackURL { get; set; }

        public ShipProviderConfiguration()
        {
            EnableTracking = true;
            EnableFallBack = true;
            // {0} is a composite-format slot for one string.Format argument.
            FallBackURL = "http://www.google.ca/search?q={0}";
            Providers = new List<ShippingProvider>();
        }
    }

    public class ShippingProvider
    {
        public string Name { get; set; }

        public string URL { get; set; }

        public string MatchingExpression { get; set; }

        /// <summary>
        /// Empties all three strings so a new provider never holds null.
        /// </summary>
        public ShippingProvider()
        {
            Name = string.Empty;
            URL = string.Empty;
            MatchingExpression = string.Empty;
        }
    }
}
