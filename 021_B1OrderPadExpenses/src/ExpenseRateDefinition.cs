/*
 * One loaded rate row, which also serves as the dictionary key for its provider in
 * AdditionalExpenseManager; keys compare by reference.
 */
namespace B1OrderPad.Expenses
{
    public class ExpenseRateDefinition
    {
        public string RateCode { get; set; }
        public string AssemblyName { get; set; }
        /// <summary>
        /// Initialize never sets this, so loaded rates keep false.
        /// </summary>
        public bool Active { get; set; }
        public string Class { get; set; }
        public string Name { get; set; }
        public string Currency { get; set; }
        public string ShipMethod { get; set; }
        public string Definition { get; set; }
        /// <summary>
        /// Passed to the provider's Init as the second string, after Definition.
        /// </summary>
        public string ProviderDefinition { get; set; }
        public bool Optional { get; set; }
        public string WebDisplayName { get; set; }
        public string AdditionalInfo { get; set; }
        public string RateTypeName { get; set; }
        public string RateType { get; set; }
        public bool IsHandling { get; set; }
        public string IsoCode { get; set; }
        public int ExpenseCode { get; set; }
        /// <summary>
        /// Initialize sets this to true for every row.
        /// </summary>
        public bool TaxLiable { get; set; }
        public string GroupCode { get; set; }
        public string Region { get; set; }

    }
}
