using System.Collections.Generic;

namespace welnoTra.BLL.Objects.DOL.Expenses
{
    /// <summary>
    /// Fixed amounts by subtotal or weight range plus a base charge, stored as the rate's JSON
    /// definition.
    /// </summary>
    public class Tiered
    {
        public CriteriaType Type { get; set; }

        public double BaseCharge { get; set; }

        public List<Criterion> Criteria { get; set; }

        /// <summary>
        /// For an optional (handling) charge only: whether the customer is asked to allow it.
        /// </summary>
        public bool? PromptAllowCharge { get; set; }
    }

    public class Criterion
    {
        public double Lower { get; set; }

        public double Upper { get; set; }

        public double Amount { get; set; }
    }
}
