/*
 * Gets a live shipping quote from a carrier through the InShip Ezrates component. Init must run
 * first: it parses two JSON strings into carrier account settings and into a rate definition whose
 * concrete type depends on the carrier. Calculate then builds one package from the request weight,
 * the sender and recipient state and postal code, and the definition's service and packaging type.
 * It returns the quoted charge as the expense total.
 */
using System.Globalization;
using nsoftware.InShip;
using Newtonsoft.Json;
using welnoTra.BLL.Objects.DOL.Expenses;
using B1OrderPad.Expenses.Interfaces;

namespace B1OrderPad.Expenses
{
    public partial class EzRateProvider : RealtimeRate, IExpenseProvider
    {
        /// <summary>
        /// Credentials, server and carrier type, taken from the second Init string.
        /// </summary>
        private EzProvider RateProvider { get; set; }

        /// <summary>
        /// Service and packaging choices. For USPS this holds a USPSDefinition so that Calculate
        /// can read its size.
        /// </summary>
        private EzProviderDefinition Definition { get; set; }

        public void Init(params string[] definition)
        {
            // Any other argument count leaves both properties unset.
            if (definition.Length == 2)
            {
                EzProvider rateProvider = null;
                // The provider string is parsed first because its ProviderType picks the
                // definition subtype below.
                if (definition[1] != null)
                {
                    rateProvider = JsonConvert.DeserializeObject<EzProvider>(definition[1]);
                    RateProvider = rateProvider;

                }
                else
                {
                    throw new System.ArgumentException("Provider definition not found.");//couldn't find provider definition
                }
                EzProviderDefinition definedRate = null;

                if (definition[0] != null)
                {
                    // This base-type result is kept only when the carrier is none of the four
                    // handled below.
                    definedRate = JsonConvert.DeserializeObject<EzProviderDefinition>(definition[0]);

                    if (rateProvider.ProviderType == EzratesProviders.epUSPS)
                    {
                        // The same JSON is parsed again into the carrier's own subtype so that
                        // extra fields such as the USPS size are read.
                        definedRate = JsonConvert.DeserializeObject<USPSDefinition>(definition[0]);
                    }
                    else if (rateProvider.ProviderType == EzratesProviders.epCanadaPost)
                    {
                        definedRate = JsonConvert.DeserializeObject<CanadaPostDefinition>(definition[0]);
                    }
                    else if (rateProvider.ProviderType == EzratesProviders.epUPS)
                    {
                        definedRate = JsonConvert.DeserializeObject<UPSDefinition>(definition[0]);
                    }
                    else if (rateProvider.ProviderType == EzratesProviders.epFedEx)
                    {
                        definedRate = JsonConvert.DeserializeObject<FedExDefinition>(definition[0]);
                    }
                    Definition = definedRate;
                    return;
                }
                else
                {
                    throw new System.ArgumentException("Rate definition not found.");
                }//couldn't find the definition
            }

        }

        public Expense Calculate(ExpenseCalculationRequest request)
        {
            // Built new on each call, so settings from one request don't carry over to the next.
            var ratesToCalculate = new nsoftware.InShip.Ezrates();
            ratesToCalculate.Provider = RateProvider.ProviderType;
            ratesToCalculate.Account = new EzAccount
            {
                AccessKey = RateProvider.AccessKey,
                AccountNumber = RateProvider.AccountNumber,
                DeveloperKey = RateProvider.DeveloperKey,
                MeterNumber = RateProvider.MeterNumber,
                Password = RateProvider.Password,
                Server = RateProvider.Server,
                UserId = RateProvider.UserId
            };
            ratesToCalculate.RequestedService = Definition.ServiceType;
            // ShipFrom and ShipTo must not be null; only state and postal code are sent, not
            // street or country.
            ratesToCalculate.SenderAddress.State = request.ShipFrom.ProvinceState;
            ratesToCalculate.SenderAddress.ZipCode = request.ShipFrom.ZipPostCode;
            ratesToCalculate.RecipientAddress.State = request.ShipTo.ProvinceState;
            ratesToCalculate.RecipientAddress.ZipCode = request.ShipTo.ZipPostCode;
            ratesToCalculate.Packages.Add(new PackageDetail());
            // Both branches send the request's Weight; USPS also sets the package size.
            if (ratesToCalculate.Provider == EzratesProviders.epUSPS)
            {
                // Weight and total weight are sent as text formatted in the invariant culture.
                ratesToCalculate.Packages[0].Weight = request.Weight.ToString(CultureInfo.InvariantCulture);
                ratesToCalculate.Packages[0].Size = (Definition as USPSDefinition).Size;
            }
            else
            {
                ratesToCalculate.Packages[0].Weight = request.Weight.ToString(CultureInfo.InvariantCulture);
            }
            ratesToCalculate.Packages[0].PackagingType = Definition.PackageType;
            // TotalWeight equals the single package's weight because only one package is sent.
            ratesToCalculate.TotalWeight = request.Weight.ToString(CultureInfo.InvariantCulture);
            // Calls the carrier service. The first returned service's list net charge becomes the
            // line total, parsed in the invariant culture. B1ExpenseCode isn't set and stays 0.
            ratesToCalculate.GetRates();
            return new Expense
            {
                LineTotal = double.Parse(ratesToCalculate.Services[0].ListNetCharge, CultureInfo.InvariantCulture)
            };
        }
    }
}
