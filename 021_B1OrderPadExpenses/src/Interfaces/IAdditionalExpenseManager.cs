using System.Collections.Generic;

namespace B1OrderPad.Expenses.Interfaces
{
    /// <summary>
    /// Lookups over the rates loaded from the business system; Reset reloads them.
    /// </summary>
    public interface IAdditionalExpenseManager
    {
        IExpenseProvider GetProvider(string rateCode);
        List<ExpenseRateDefinition> GetRates(string group, string region);
        void Reset();
    }
}
