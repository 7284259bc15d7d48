namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// What the portals' shared controls read from an MVC page's model (023's DashboardView, the
    /// customer portal's views): the order pad licence and the user's currency.
    /// </summary>
    public interface IBaseModel
    {
        bool IsCustomerPortalOrderPadLicensed { get; }

        string UserCurrencyCode { get; }
    }
}
