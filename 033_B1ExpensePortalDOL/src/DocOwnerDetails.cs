namespace B1ExpensePortal.DOL
{
    /// <summary>
    /// Business One Doc Owner Details object
    /// </summary>
    public class DocOwnerDetails
    {
        /// <summary>
        /// This type has no column attributes, so it holds looked-up owner details and is never
        /// mapped to a table.
        /// </summary>
        public string Name { get; set; }
        public string Email { get; set; }
        public string EmployeeVendor { get; set; }
        public string EmployeeVendorCreditCard { get; set; }
    }
}
