/*
 * Loads expense rate rows through a unit of work, creates a provider for each row by reflection,
 * and keeps the rate-to-provider pairs in a static dictionary that every instance shares. The
 * first instance constructed triggers the load, and Reset reloads it. GetProvider finds a provider
 * by rate code, and GetRates filters the loaded rates by group and region. Neither lookup works
 * until Initialize has run, because the dictionary is null before that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using B1OrderPad.Expenses.Interfaces;

namespace B1OrderPad.Expenses
{
    public class AdditionalExpenseManager : IAdditionalExpenseManager
    {
        /// <summary>
        /// Loads only once per app domain. If Initialize throws, Initialized stays false and the
        /// next construction tries the load again.
        /// </summary>
        public AdditionalExpenseManager()
        {
            if (!Initialized)
            {
                Initialize();
                Initialized = true;
            }
        }

        /// <summary>
        /// Reloads unconditionally. Initialize clears the shared dictionary first, so every
        /// instance sees the new set.
        /// </summary>
        public void Reset()
        {
            Initialized = false;
            Initialize();
        }

        public static bool Initialized { get; set; }

        /// <summary>
        /// Keyed by the definition object itself, which has no equality override, so two rows with
        /// the same rate code still add without colliding.
        /// </summary>
        private static Dictionary<ExpenseRateDefinition, IExpenseProvider> ExpenseProviders { get; set; }

        public static void Initialize()
        {
            if (ExpenseProviders == null)
            {
                ExpenseProviders = new Dictionary<ExpenseRateDefinition, IExpenseProvider>();
            }
            else
            {
                ExpenseProviders.Clear();
            }
            var unitOfWork = B1WebClientAPI.DAL.UnitOfWorkFactory.StartNew();

            var rates = unitOfWork.QueryAsDataset("CP/ExpenseRateProviders.aspx");
            // DBNull columns become empty strings through ToString. Both flags are true only for
            // the text Y, and a null expense type becomes 0.
            var ratesList = rates.Tables[0].AsEnumerable().Select(r => new ExpenseRateDefinition
            {
                RateCode = r["Code"].ToString(),
                AssemblyName = r["U_ImplementationDLL"].ToString(),
                Class = r["U_Implementation"].ToString(),
                Name = r["U_Name"].ToString(),
                Currency = r["U_Currency"].ToString(),
                ShipMethod = r["U_SysShipMethod"].ToString(),
                Definition = r["U_Definition"].ToString(),
                ProviderDefinition = r["ProviderDefinition"].ToString(),
                Optional = (Convert.IsDBNull(r["U_Optional"]) ? 0 : r["U_Optional"].ToString() == "Y" ? 1 : 0) != 0,
                WebDisplayName = r["U_WebDispName"].ToString(),
                AdditionalInfo = r["U_AdditionalInfo"].ToString(),
                RateTypeName = r["Name"].ToString(),
                RateType = r["U_Type"].ToString(),
                IsHandling = (Convert.IsDBNull(r["U_IsHandling"]) ? 0 : r["U_IsHandling"].ToString() == "Y" ? 1 : 0) != 0,
                IsoCode = r["U_IsoCode"].ToString(),
                ExpenseCode = Convert.IsDBNull(r["U_SysExpenseType"]) ? 0 : Convert.ToInt32(r["U_SysExpenseType"]),
                GroupCode = r["GroupCode"].ToString(),
                Region = r["Region"].ToString(),
                TaxLiable = true
            });
            foreach (var rate in ratesList)
            {
                // Searches only assemblies already loaded, matching by substring of the manifest
                // module name; only the first match is searched for the class.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.ManifestModule.Name.Contains(rate.AssemblyName)).ToArray();

                if (!string.IsNullOrWhiteSpace(rate.Class))
                {
                    var definitionType = assemblies.Length > 0 ? assemblies[0].GetType(rate.Class) : null;
                    if (definitionType != null)
                    {
                        // The type needs a public parameterless constructor and must implement
                        // IExpenseProvider. Otherwise this throws and ends the load with the
                        // dictionary partly filled.
                        var provider = (IExpenseProvider)Activator.CreateInstance(definitionType);
                        // Definition goes first and ProviderDefinition second, the order in which
                        // EzRateProvider's Init reads them.
                        provider.Init(rate.Definition, rate.ProviderDefinition);
                        log.Debug(string.Format("Adding rate and provider: {0},{1} - {2}", rate.Name, rate.WebDisplayName, rate.RateTypeName));
                        ExpenseProviders.Add(rate, provider);
                    }
                    else
                    {
                        log.Debug(string.Format("Expense Rate Definition not found: {0} does not exist in {1}.", rate.Class, rate.AssemblyName));
                    }
                }
                else
                {
                    log.Debug(string.Format("Expense Rate Definition {0} does not define a class property.", rate.Name));
                }

            }
            Initialized = true;
        }

        public IExpenseProvider GetProvider(string rateCode)
        {
            // Compares rate codes exactly; an unknown code returns null.
            var rate = ExpenseProviders.Keys.FirstOrDefault(x => x.RateCode == rateCode);
            if (rate != null)
            {
                return ExpenseProviders[rate];
            }
            return null;
        }

        public List<ExpenseRateDefinition> GetRates(string groupCode, string region)
        {
            region = region ?? string.Empty;
            if (string.IsNullOrWhiteSpace(groupCode))
            {
                return new List<ExpenseRateDefinition>();
            }
            // A rate matches its own region or, if it has none, any region. Example: region West
            // returns rates tagged West plus untagged ones, but not East; a null region returns
            // only untagged ones.
            return ExpenseProviders.Keys.Where(e => e.GroupCode == groupCode && ((e.Region ?? string.Empty) == region || string.IsNullOrEmpty(e.Region))).ToList();
        }


        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
