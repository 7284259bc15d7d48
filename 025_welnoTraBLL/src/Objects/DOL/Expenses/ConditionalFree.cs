namespace welnoTra.BLL.Objects.DOL.Expenses
{
    /// <summary>
    /// Free while the order stays within the active limits (a maximum weight, a minimum amount),
    /// stored as the rate's JSON definition.
    /// </summary>
    public class ConditionalFree
    {
        public bool? MaximumWeightActive { get; set; }

        public double MaximumWeight { get; set; }

        public bool? MinimumAmountActive { get; set; }

        public double MinimumAmount { get; set; }
    }
}
