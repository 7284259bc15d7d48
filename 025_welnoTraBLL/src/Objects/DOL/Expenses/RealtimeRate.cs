using nsoftware.InShip;

namespace welnoTra.BLL.Objects.DOL.Expenses
{
    /// <summary>
    /// A carrier account for live rate quotes, stored as the provider's JSON definition.
    /// </summary>
    public class RealtimeRate
    {
        public EzratesProviders ProviderType { get; set; }

        public string AccessKey { get; set; }

        public string AccountNumber { get; set; }

        public string DeveloperKey { get; set; }

        public string MeterNumber { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public string UserId { get; set; }
    }

    /// <summary>
    /// The carrier service and packaging a live-quote rate asks for, stored as the rate's JSON
    /// definition.
    /// </summary>
    public class RealtimeRateDefinition
    {
        public ServiceTypes ServiceType { get; set; }

        public TPackagingTypes PackageType { get; set; }
    }
}
