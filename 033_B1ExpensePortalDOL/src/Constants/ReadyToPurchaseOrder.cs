/*
 * Purchase order readiness codes; C, F and X mean Complete, Failed and Cancelled, as in
 * CompanyPayStatus.
 */
namespace B1ExpensePortal.DOL.Constants
{
    public class ReadyToPurchaseOrder
    {
        public const string NotReady = "NR";
        public const string Ready = "R";
        public const string Complete = "C";
        public const string Failed = "F";
        public const string Cancelled = "X";
    }
}
