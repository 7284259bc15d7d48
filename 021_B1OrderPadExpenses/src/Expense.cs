/*
 * Result of a provider's Calculate call; it qualifies unless a provider clears Qualifies, and
 * LineTotal stays null until set.
 */
namespace B1OrderPad.Expenses
{
    public class Expense
    {
        public Expense()
        {
            Qualifies = true;
        }

        public double? LineTotal { get; set; }
        public int B1ExpenseCode { get; set; }
        public bool Qualifies { get; set; }
        public bool PreventOrder { get; set; }
        public bool PromptToAccept { get; set; }
    }
}
