using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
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
    /// The carrier service and packaging a live-quote rate asks for, with the add-on's markup on
    /// the quote, stored as the rate's JSON definition. The lists are the names the add-on offers
    /// for each choice.
    /// </summary>
    public class RealtimeRateDefinition
    {
        public ServiceTypes ServiceType { get; set; }

        public TPackagingTypes PackageType { get; set; }

        public TRecipientTypes CustomerType { get; set; }

        public string PickupType { get; set; }

        public TSignatureTypes SignatureType { get; set; }

        public bool DeliveryConfirmation { get; set; }

        public RealTimeRateMarkupType MarkupType { get; set; }

        public double MarkupAmount { get; set; }

        [JsonIgnore]
        public List<string> PackagingTypes
        {
            get { return Enum.GetNames(typeof(TPackagingTypes)).ToList(); }
        }

        [JsonIgnore]
        public List<string> RecipientTypes
        {
            get { return Enum.GetNames(typeof(TRecipientTypes)).ToList(); }
        }

        [JsonIgnore]
        public List<string> SignatureTypes
        {
            get { return Enum.GetNames(typeof(TSignatureTypes)).ToList(); }
        }

        [JsonIgnore]
        public List<string> MarkupTypes
        {
            get { return Enum.GetNames(typeof(RealTimeRateMarkupType)).ToList(); }
        }

        /// <summary>
        /// The services of the carrier: the service names carry it after "sr" (srUPS..., srFedEx...).
        /// </summary>
        public List<string> GetServiceTypes(EzratesProviders provider)
        {
            string prefix = "sr" + provider.ToString().Substring(2);
            return Enum.GetNames(typeof(ServiceTypes)).Where(name => name.StartsWith(prefix)).ToList();
        }

        /// <summary>
        /// The pickup codes the carrier's rating interface takes; none for the others.
        /// </summary>
        public List<string> GetPickupTypes(EzratesProviders provider)
        {
            switch (provider)
            {
                case EzratesProviders.epUPS:
                    return new List<string> { "01", "03", "06", "07", "19", "20" };
                case EzratesProviders.epFedEx:
                    return new List<string> { "REGULAR_PICKUP", "REQUEST_COURIER", "DROP_BOX", "BUSINESS_SERVICE_CENTER", "STATION" };
                default:
                    return new List<string>();
            }
        }
    }

    /// <summary>
    /// How MarkupAmount is added to a live quote: as an amount or as a percentage of it.
    /// </summary>
    public enum RealTimeRateMarkupType
    {
        Amount,
        Percentage
    }
}
