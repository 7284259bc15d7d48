namespace B1ExpensePortal.DOL.Constants
{
    /// <summary>
    /// Codes for how the expense is paid; the letters do not follow the names, so use the
    /// constants.
    /// </summary>
    public class PaidBy
    {
        public const string Employee = "E";
        public const string CorporateCreditCard = "C";
        public const string CompanyIssuedCreditCard = "I";
        public const string OnAccount = "A";
    }
}
