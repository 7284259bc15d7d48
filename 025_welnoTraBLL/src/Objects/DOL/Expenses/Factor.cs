namespace welnoTra.BLL.Objects.DOL.Expenses
{
    /// <summary>
    /// A rate per unit of subtotal or weight plus a base charge, stored as the rate's JSON
    /// definition.
    /// </summary>
    public class Factor
    {
        public CriteriaType Type { get; set; }

        public double Rate { get; set; }

        public string Unit { get; set; }

        public double BaseCharge { get; set; }
    }

    /// <summary>
    /// What a factor or tiered rate is measured on. The add-on writes Amount where the expense
    /// calculators read Subtotal: both name the same stored value.
    /// </summary>
    public enum CriteriaType
    {
        Subtotal,
        Weight,
        Amount = Subtotal
    }
}
