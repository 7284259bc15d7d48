/*
 * Y and N flag values, used for ExpenseRequest's Handwritten and HideFromDashboard defaults.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class YesNo
    {
        public const string Yes = "Y";
        public const string No = "N";
    }
}
