/*
 * Builds and holds a process-wide cache of weight units and expense rate providers, then answers
 * lookups against it. Initialize reads two result sets through a unit of work, turns the rate rows
 * into ExpenseRateDefinition objects, creates a provider object for each row whose class can be
 * found among the loaded assemblies, and calls its Init with the row's two definition strings. The
 * cache lives in static properties, so every instance reads the same data. Construction fills the
 * cache only while the static Initialized flag is false, and Reset refills it. GetProvider,
 * GetRates and GetWeightUnitDetail only read the cache, so they need Initialize to have run first.
 */
namespace B1CustomerPortal.Expenses
{
    using B1OrderPad.Expenses;
    using B1OrderPad.Expenses.Interfaces;
    using B1CustomerPortal.Expenses.Utility;
    using B1WebClientAPI.DAL;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Loads and manages all additional expenses for the system
    /// </summary>
    public class AdditionalExpenseManager : IAdditionalExpenseManager
    {
        #region Members

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region State

        /// <summary>
        /// Shared by all instances; once it is true, later constructors skip loading and reuse the
        /// cache built earlier.
        /// </summary>
        public static bool Initialized { get; set; } = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the first instance created while Initialized is false pays the database cost; every
        /// later instance sees the same static dictionaries.
        /// </summary>
        public AdditionalExpenseManager()
        {
            if (!Initialized)
            {
                Initialize();
                Initialized = true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Because the cache is static, a reset reloads it for every instance at once; Initialize
        /// sets the flag back to true when it finishes.
        /// </summary>
        public void Reset()
        {
            Initialized = false;
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Keys are the rate rows, values are their initialized providers; GetProvider and GetRates
        /// search the keys instead of hashing, since they match on fields.
        /// </summary>
        private static Dictionary<ExpenseRateDefinition, IExpenseProvider> ExpenseProviders { get; set; }

        private static List<WeightUnitDetail> WeightUnits { get; set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// Clears any earlier cache before reloading, so a second call replaces the data instead of
        /// appending to it.
        /// </summary>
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

            if (WeightUnits == null)
            {
                WeightUnits = new List<WeightUnitDetail>();
            }
            else
            {
                WeightUnits.Clear();
            }

            IUnitOfWork unitOfWork = UnitOfWorkFactory.StartNew();

            var weightUnits = from DataRow r in unitOfWork.QueryAsDataset("CP/GetWeightUnits.aspx").Tables[0].AsEnumerable()
                              select new WeightUnitDetail
                              {
                                  // A missing WeightInMilligrams becomes 1, so every unit carries
                                  // a nonzero factor.
                                  Code = Convert.ToInt32(r["Code"]),
                                  DisplayText = r["DisplayText"].ToString(),
                                  Name = r["Name"].ToString(),
                                  WeightInMilligrams = Convert.IsDBNull(r["WeightInMilligrams"]) ? 1 : Convert.ToDouble(r["WeightInMilligrams"])
                              };

            // The LINQ query runs here, and the new list replaces the one cleared above.
            WeightUnits = weightUnits.ToList();

            var expenseProviderResultSet = unitOfWork.QueryAsDataset("CP/ExpenseRateProviders.aspx");
            var expenses = from DataRow r in expenseProviderResultSet.Tables[0].AsEnumerable()
                           select new ExpenseRateDefinition
                           {
                               // Flag columns are true only for the text Y; DBNull or any other
                               // text gives false. A null U_SysExpenseType gives expense code 0,
                               // and every definition is marked TaxLiable.
                               RateCode = r["Code"].ToString(),
                               AssemblyName = r["U_ImplementationDLL"].ToString(),
                               Class = r["U_Implementation"].ToString(),
                               Name = r["U_Name"].ToString(),
                               Currency = r["U_Currency"].ToString(),
                               ShipMethod = r["U_SysShipMethod"].ToString(),
                               Definition = r["U_Definition"].ToString(),
                               ProviderDefinition = r["ProviderDefinition"].ToString(),
                               Optional = Convert.IsDBNull(r["U_Optional"]) ? false : r["U_Optional"].ToString() == "Y",
                               WebDisplayName = r["U_WebDispName"].ToString(),
                               AdditionalInfo = r["U_AdditionalInfo"].ToString(),
                               RateTypeName = r["Name"].ToString(),
                               RateType = r["U_Type"].ToString(),
                               IsHandling = Convert.IsDBNull(r["U_IsHandling"]) ? false : r["U_IsHandling"].ToString() == "Y",
                               IsoCode = r["U_IsoCode"].ToString(),
                               ExpenseCode = Convert.IsDBNull(r["U_SysExpenseType"]) ? 0 : Convert.ToInt32(r["U_SysExpenseType"]),
                               GroupCode = r["GroupCode"].ToString(),
                               Region = r["Region"].ToString(),
                               TaxLiable = true
                           };

            foreach (var r in expenses)
            {
                // Only assemblies already loaded into the AppDomain are searched, and the match is
                // a substring test on the module name, so the first assembly whose name contains
                // AssemblyName is used.
                var asms = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.ManifestModule.Name.Contains(r.AssemblyName)).ToArray();

                // Rows without a class name, or whose type cannot be found, are logged and left
                // out of the cache, so GetProvider returns null for their rate codes.
                if (!string.IsNullOrWhiteSpace(r.Class))
                {
                    Type type = asms.Length > 0 ? asms[0].GetType(r.Class) : null;
                    if (type != null)
                    {
                        // The type must implement IExpenseProvider and have a parameterless
                        // constructor. Init receives Definition first and ProviderDefinition
                        // second, the order EzRateProvider reads them in.
                        IExpenseProvider rateProvider = (IExpenseProvider)Activator.CreateInstance(type);
                        rateProvider.Init(r.Definition, r.ProviderDefinition);
                        log.Debug(string.Format("Adding rate and provider: {0},{1} - {2}", r.Name, r.WebDisplayName, r.RateTypeName));

                        // Dictionary.Add throws if an equal key is already present.
                        ExpenseProviders.Add(r, rateProvider);
                    }
                    else
                    {
                        log.Debug(string.Format("Expense Rate Definition not found: {0} does not exist in {1}.", r.Class, r.AssemblyName));
                    }
                }
                else
                {
                    log.Debug(string.Format("Expense Rate Definition {0} does not define a class property.", r.Name));
                }
            }
            Initialized = true;
        }
        #endregion

        #region IAdditionalExpenseManager

        /// <summary>
        /// Retrieves and IExpenseProvider based on the rate code specified.
        /// </summary>
        /// <param name="rateCode">Rate code from A/P Other Charges Rates table (OOCR)</param>
        /// <returns>The IExpenseProvider associated with the specified rate code, or null if no provider with that code exists.</returns>
        public IExpenseProvider GetProvider(string rateCode)
        {
            // Takes the first definition whose RateCode matches, or null when none does or when
            // rateCode is null and no key has a null code.
            ExpenseRateDefinition rate = ExpenseProviders.Keys.FirstOrDefault(x => x.RateCode == rateCode);
            if (rate != null)
            {
                return ExpenseProviders[rate];
            }
            else
            {
                return null;
            }
        }

        public static WeightUnitDetail GetWeightUnitDetail(int? weightUnitCode)
        {
            // A null code is searched as 0. The result is null when no unit has that code.
            return WeightUnits.Where(x => x.Code == (weightUnitCode ?? 0)).FirstOrDefault();
        }

        public List<ExpenseRateDefinition> GetRates(string groupCode, string region)
        {
            region = region ?? string.Empty;
            // A blank group code matches nothing, so an empty list is returned rather than every
            // rate.
            if (string.IsNullOrWhiteSpace(groupCode)) { return new List<ExpenseRateDefinition>(); }
            // A rate matches on an equal group code and on either an equal region or no region of
            // its own. For group "G1" and region "EU", rates in G1 with Region "EU" or "" are
            // returned; with a null region, only G1 rates without a region match.
            return ExpenseProviders.Keys.Where(e => e.GroupCode == groupCode && ((e.Region ?? string.Empty) == region || String.IsNullOrEmpty(e.Region))).ToList();
        }

        #endregion
    }
}
