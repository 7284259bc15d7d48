/*
 * Picks a flat amount from an ordered list of ranges on the request's subtotal or weight and adds
 * a base charge. If no range fits, the expense is marked as not qualifying and its total stays 0.
 */
using B1OrderPad.Expenses.Interfaces;
using Newtonsoft.Json;
using System;
using System.Linq;
using welnoTra.BLL.Objects.DOL.Expenses;

namespace B1OrderPad.Expenses
{
    public class TieredProvider : Tiered, IExpenseProvider
    {
        public Expense Calculate(ExpenseCalculationRequest req)
        {
            var expense = new Expense();
            // For any other criteria type this default stays, so the expense qualifies and uses
            // its Amount.
            Criterion rate = new Criterion();
            double? lineTotal = 0.0;
            if (Type == CriteriaType.Subtotal)
            {
                // Ranges are inclusive, an Upper of 0 means no upper limit, and the first fitting
                // range wins. Example: with tiers 0–100 at 10 and 100–0 at 5, a subtotal of 100
                // takes 10 and a subtotal of 150 takes 5.
                rate = Criteria.FirstOrDefault(x => req.SubTotal >= x.Lower && (req.SubTotal <= x.Upper || x.Upper == 0));
            }
            else if (Type == CriteriaType.Weight)
            {
                rate = Criteria.FirstOrDefault(x => req.Weight >= x.Lower && (req.Weight <= x.Upper || x.Upper == 0));
            }
            if (rate == null)
            {
                expense.Qualifies = false;
            }
            else
            {
                lineTotal = rate.Amount + BaseCharge;
            }
            expense.LineTotal = lineTotal;
            expense.B1ExpenseCode = req.B1ExpenseCode;
            return expense;
        }

        public string DisplayName()
        {
            return string.Format("Tiered Expense, {0}", Type);
        }

        public void Init(params string[] definition)
        {
            var rate = JsonConvert.DeserializeObject<Tiered>(definition[0]);
            BaseCharge = rate.BaseCharge;
            Criteria = rate.Criteria;
            Type = rate.Type;
        }
    }
}
