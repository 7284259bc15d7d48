/*
 * Definition types that EzRateProvider.Init deserializes into, one per carrier; only the USPS type
 * adds a field.
 */
using nsoftware.InShip;
using welnoTra.BLL.Objects.DOL.Expenses;

namespace B1OrderPad.Expenses
{
    public class EzProviderDefinition : RealtimeRateDefinition
    {
    }

    public class USPSDefinition : EzProviderDefinition
    {
        /// <summary>
        /// Calculate reads this only for USPS requests.
        /// </summary>
        public TPackages Size { get; set; }
    }

    public class CanadaPostDefinition : EzProviderDefinition
    {
    }

    public class UPSDefinition : EzProviderDefinition
    {
    }

    public class FedExDefinition : EzProviderDefinition
    {
    }
}
