namespace B1CustomerPortal.Expenses.Utility
{
    /// <summary>
    /// One B1 weight unit (CP/GetWeightUnits.aspx) with its size in milligrams.
    /// </summary>
    public class WeightUnitDetail
    {
        public int Code { get; set; }

        public string DisplayText { get; set; }

        public string Name { get; set; }

        public double WeightInMilligrams { get; set; }
    }

    public enum WeightUnit
    {
        Ounces,
        Pounds,
        Kilograms
    }

    public static class WeightUtility
    {
        /// <summary>
        /// Converts a weight in milligrams to the given unit (1 oz = 28,349.523125 mg,
        /// 1 lb = 453,592.37 mg, 1 kg = 1,000,000 mg).
        /// </summary>
        public static double ConvertFromMilligrams(double milligrams, WeightUnit unit)
        {
            switch (unit)
            {
                case WeightUnit.Ounces:
                    return milligrams / 28349.523125;
                case WeightUnit.Pounds:
                    return milligrams / 453592.37;
                default:
                    return milligrams / 1000000.0;
            }
        }
    }
}
