/*
 * Gets a shipping charge from the carrier rate service in the InShip library for one package,
 * using configuration supplied as two JSON strings. Init deserializes the provider account details
 * first, then uses the provider type to choose which definition subclass the second string is read
 * into. Calculate needs that state, so Init must run before it. Calculate copies the account, the
 * service, the sender and recipient state and postal code, and a weight formatted by FormatWeight
 * into an Ezrates request. It returns the first returned service's list net charge as the expense
 * line total.
 */
namespace B1OrderPad.Expenses
{
    using B1CustomerPortal.Expenses.Exceptions;
    using B1CustomerPortal.objects;
    using B1OrderPad.Expenses.Interfaces;
    using B1CustomerPortal.Expenses.Utility;
    using Newtonsoft.Json;
    using nsoftware.InShip;
    using System;
    using welnoTra.BLL.Objects.DOL.Expenses;
    using log4net;
    using System.Linq;
    using System.Reflection;
    using System.Globalization;

    public class EzRateProvider : RealtimeRate, IExpenseProvider
    {
        private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private EzProvider RateProvider { get; set; }

        private EzProviderDefinition Definition { get; set; }

        /// <summary>
        /// Index 0 holds the rate definition JSON and index 1 the provider JSON. Any other array
        /// length returns without setting anything, and a null entry throws ArgumentNullException.
        /// </summary>
        public void Init(params string[] definition)
        {
            if (definition.Length == 2)
            {
                EzProvider packageprovider = null;
                // The provider is read first because its ProviderType decides which definition
                // type index 0 is parsed as.
                if (definition[1] != null)
                {
                    packageprovider = JsonConvert.DeserializeObject<EzProvider>(definition[1]);
                    RateProvider = packageprovider;
                }
                else
                {
                    throw new ArgumentNullException("definition");
                }
                EzProviderDefinition rateDefinition = null;
                if (definition[0] != null)
                {
                    // The base type is parsed first and then replaced by a provider-specific
                    // subclass for USPS, Canada Post, UPS and FedEx; any other provider keeps the
                    // base definition.
                    rateDefinition = JsonConvert.DeserializeObject<EzProviderDefinition>(definition[0]);
                    if (packageprovider.ProviderType == EzratesProviders.epUSPS)
                    {
                        rateDefinition = JsonConvert.DeserializeObject<USPSDefinition>(definition[0]);
                    }
                    else if (packageprovider.ProviderType == EzratesProviders.epCanadaPost)
                    {
                        rateDefinition = JsonConvert.DeserializeObject<CanadaPostDefinition>(definition[0]);
                    }
                    else if (packageprovider.ProviderType == EzratesProviders.epUPS)
                    {
                        rateDefinition = JsonConvert.DeserializeObject<UPSDefinition>(definition[0]);
                    }
                    else if (packageprovider.ProviderType == EzratesProviders.epFedEx)
                    {
                        rateDefinition = JsonConvert.DeserializeObject<FedExDefinition>(definition[0]);
                    }
                    Definition = rateDefinition;
                    return;
                }
                throw new ArgumentNullException("definition");
            }
        }

        #region IExpenseProvider

        /// <summary>
        /// Always throws, so callers cannot get a display name from this provider.
        /// </summary>
        public string DisplayName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Relies on RateProvider and Definition set by Init; before Init both are null and the
        /// first access throws.
        /// </summary>
        public Expense Calculate(ExpenseCalculationRequest request)
        {
            var ezrates = new Ezrates();
            ezrates.RuntimeLicense = NSoftwareRuntimeLicenseProvider.InShipLicenseKey;
            ezrates.Provider = RateProvider.ProviderType;
            ezrates.Account = new EzAccount()
            {
                AccessKey = RateProvider.AccessKey,
                AccountNumber = RateProvider.AccountNumber,
                DeveloperKey = RateProvider.DeveloperKey,
                MeterNumber = RateProvider.MeterNumber,
                Password = RateProvider.Password,
                Server = RateProvider.Server,
                UserId = RateProvider.UserId
            };

            ezrates.RequestedService = Definition.ServiceType;
            ezrates.SenderAddress.State = request.ShipFrom.ProvinceState;
            ezrates.SenderAddress.ZipCode = request.ShipFrom.ZipPostCode;

            ezrates.RecipientAddress.State = request.ShipTo.ProvinceState;
            ezrates.RecipientAddress.ZipCode = request.ShipTo.ZipPostCode;
            // Each request sends exactly one package, carrying the whole request weight.
            ezrates.Packages.Add(new PackageDetail());

            if (ezrates.Provider == EzratesProviders.epUSPS)
            {
                // The cast succeeds only because Init parsed USPS definitions as USPSDefinition.
                ezrates.Packages[0].Size = (Definition as USPSDefinition).Size;


            }

            // The same formatted string is used for the package weight and the total weight.
            string FormattedWeight = FormatWeight(request);
            ezrates.Packages[0].Weight = FormattedWeight;

            ezrates.Packages[0].PackagingType = Definition.PackageType;


            ezrates.TotalWeight = FormattedWeight;

            // The Substring calls drop the leading characters of each enum name in the log text,
            // so srUPSSurePost is logged as UPSSurePost.
            log.DebugFormat("Sending rate request for ProviderType = {0}, ServiceType = {1}, PackageType = {2}, Weight = {3}, WeightInMilligrams = {4}, FormattedWeight = {5}", Enum.GetName(typeof(EzratesProviders), ezrates.Provider).Substring(1), Enum.GetName(typeof(ServiceTypes), ezrates.RequestedService).Substring(2), Enum.GetName(typeof(TPackagingTypes), ezrates.Packages[0].PackagingType).Substring(2), request.Weight, request.WeightInMilligrams, FormattedWeight);

            ezrates.GetRates();

            // An empty answer raises NoRatesReturnedException instead of returning a zero charge.
            if (ezrates.Services == null || !ezrates.Services.Any())
            {
                throw new NoRatesReturnedException(string.Format("No rates returned for provider type {0}. Please check provider/shipping configuration setup in the add-on to ensure it is valid.", Enum.GetName(typeof(EzratesProviders), ezrates.Provider).Substring(1)));
            }

            // Only the first returned service is priced. Its charge is parsed with the invariant
            // culture, so "12.50" gives 12.5 whatever the server's locale.
            return new Expense()
            {
                LineTotal = double.Parse(ezrates.Services[0].ListNetCharge, CultureInfo.InvariantCulture)
            };
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Picks a unit and a precision for each carrier: USPS uses whole ounces ("F0"), Canada
        /// Post kilograms to three places, FedEx pounds to one place, and UPS depends on the
        /// service. Invariant culture keeps the decimal point, so 2.25 kilograms becomes "2.250".
        /// </summary>
        private string FormatWeight(ExpenseCalculationRequest request)
        {
            string result = string.Empty;
            EzratesProviders provider = this.RateProvider.ProviderType;
            ServiceTypes serviceType = this.Definition.ServiceType;
            TPackagingTypes packageType = this.Definition.PackageType;

            if (provider == EzratesProviders.epUSPS)
            {
                double ounces = WeightUtility.ConvertFromMilligrams(request.WeightInMilligrams, WeightUnit.Ounces);
                result = ounces.ToString("F0", CultureInfo.InvariantCulture);
            }
            else if (provider == EzratesProviders.epCanadaPost)
            {
                double kilograms = WeightUtility.ConvertFromMilligrams(request.WeightInMilligrams, WeightUnit.Kilograms);
                result = kilograms.ToString("F3", CultureInfo.InvariantCulture);
            }
            else if (provider == EzratesProviders.epFedEx)
            {
                double pounds = WeightUtility.ConvertFromMilligrams(request.WeightInMilligrams, WeightUnit.Pounds);
                result = pounds.ToString("F1", CultureInfo.InvariantCulture);
            }
            else if (provider == EzratesProviders.epUPS)
            {
                // UPS SurePost, Freight 1 Day, and Freight LTL with case, pallet or other
                // packaging get whole ounces; every other UPS service gets pounds to one decimal,
                // for example 3.46 becomes "3.5".
                if ((serviceType == ServiceTypes.srUPSSurePost || serviceType == ServiceTypes.srUPSFreight1Day) ||
                    (serviceType == ServiceTypes.srUPSFreightLTL && (packageType == TPackagingTypes.ptUPSCase || packageType == TPackagingTypes.ptUPSPallet || packageType == TPackagingTypes.ptUPSOtherPackaging))
                )
                {
                    double ounces = WeightUtility.ConvertFromMilligrams(request.WeightInMilligrams, WeightUnit.Ounces);
                    result = ounces.ToString("F0", CultureInfo.InvariantCulture);
                }
                else
                {
                    result = WeightUtility.ConvertFromMilligrams(request.WeightInMilligrams, WeightUnit.Pounds).ToString("F1", CultureInfo.InvariantCulture);
                }

            }

            // Any provider not handled above gets an empty string.
            return result;
        }

        #endregion
    }
}
