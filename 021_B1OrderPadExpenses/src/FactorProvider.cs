/*
 * Computes a linear expense: a rate times the request's subtotal or weight, plus a base charge,
 * configured from one JSON string.
 */
using B1OrderPad.Expenses.Interfaces;
using Newtonsoft.Json;
using System;
using welnoTra.BLL.Objects.DOL.Expenses;

namespace B1OrderPad.Expenses
{
    public class FactorProvider : Factor, IExpenseProvider
    {
        public Expense Calculate(ExpenseCalculationRequest req)
        {
            double? lineTotal = 0.0;
            // Any type other than Subtotal uses weight. Example: subtotal 200, rate 0.05 and base
            // charge 5 give 15.
            switch (Type)
            {
                case CriteriaType.Subtotal:
                    lineTotal = (req.SubTotal * Rate) + BaseCharge;
                    break;
                default:
                    lineTotal = (req.Weight * Rate) + BaseCharge;
                    break;
            }
            // Rounded to two decimals with Math.Round's default midpoint-to-even rule.
            return new Expense
            {
                LineTotal = Math.Round((double)lineTotal, 2),
                B1ExpenseCode = req.B1ExpenseCode,
            };

        }

        public string DisplayName()
        {
            return string.Format("Factor Expense, {0}", Type);
        }

        public void Init(params string[] definition)
        {

            // Only the first string is read, and its values are copied onto this instance.
            var rate = JsonConvert.DeserializeObject<Factor>(definition[0]);
            Type = rate.Type;
            Rate = rate.Rate;
            Unit = rate.Unit;
            BaseCharge = rate.BaseCharge;
        }
    }
}
