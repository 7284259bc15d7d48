namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// Payment gateway names offered in the gateway set-up; the name is what is stored.
    /// </summary>
    public enum zed_IchargeGateways
    {
        gwNoGateway,
        gwPayPalPro,
        gwPayPalPayFlow,
        gwPayPalPayFlow2,
        gwPayPalPayFlow3,
        gwWebpaypal2,
        EBIZCHARGE
    }
}
