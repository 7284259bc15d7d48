/*
 * Always returns a zero expense; whether the order may proceed comes from the AllowCheckout flag
 * in the first JSON string.
 */
using B1OrderPad.Expenses.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace B1OrderPad.Expenses
{
    public class NoRateProvider : IExpenseProvider
    {
        private bool allowOrder;

        public void Init(params string[] definition)
        {
            var rate = JsonConvert.DeserializeObject<Dictionary<string, bool>>(definition[0]);
            // A definition without AllowCheckout throws KeyNotFoundException.
            allowOrder = rate["AllowCheckout"];
        }

        public string DisplayName()
        {
            return "No Rate Provider";
        }

        public Expense Calculate(ExpenseCalculationRequest req)
        {
            // Qualifies stays true, so only PreventOrder signals the block.
            return new Expense
            {
                LineTotal = 0.0,
                PreventOrder = !allowOrder,
            };
        }
    }
}
