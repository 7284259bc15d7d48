namespace B1OrderPad.Expenses.Interfaces
{
    /// <summary>
    /// A calculator. Init receives rate JSON, then provider JSON, before any Calculate call.
    /// </summary>
    public interface IExpenseProvider
    {
        void Init(params string[] definition);
        string DisplayName();
        Expense Calculate(ExpenseCalculationRequest doc);
    }
}
