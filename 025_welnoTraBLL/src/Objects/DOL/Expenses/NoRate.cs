namespace welnoTra.BLL.Objects.DOL.Expenses
{
    /// <summary>
    /// A charge with no rate: only whether checkout may go ahead without one, stored as the rate's
    /// JSON definition.
    /// </summary>
    public class NoRate
    {
        public bool AllowCheckout { get; set; }
    }
}
