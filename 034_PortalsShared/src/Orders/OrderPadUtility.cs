using B1ClientEnabler.Core.Data;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Orders
{
    /// <summary>
    /// Whether a signed-in user may start an order or a quote under the order pad settings.
    /// </summary>
    public class OrderPadUtility
    {
        public static bool IsAuthorizedOrderCreate(OrderPadConfig config, B1AuthenticationResultData authData)
        {
            return config != null && authData != null && config.AllowCreatingOrders;
        }

        public static bool IsAuthorizedQuoteCreate(OrderPadConfig config, B1AuthenticationResultData authData)
        {
            return config != null && authData != null && config.AllowCreatingQuotes;
        }
    }
}
