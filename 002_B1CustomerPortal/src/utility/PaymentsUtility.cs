/*
 * Tells whether a gateway name denotes the EBIZCHARGE gateway by parsing it into the gateway enum.
 */
using System.Web;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.utility
{
    public class PaymentsUtility
    {
        public static bool IsEbizGateway(string gateway)
        {
            zed_IchargeGateways gatewayEnum;

            // Unparseable names return false; parsing is case-sensitive and also accepts numeric
            // strings.
            if (System.Enum.TryParse(gateway, out gatewayEnum))
            {
                if (gatewayEnum == zed_IchargeGateways.EBIZCHARGE)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
