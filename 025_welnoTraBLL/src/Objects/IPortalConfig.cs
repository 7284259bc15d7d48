namespace welnoTra.BLL.Objects
{
    /// <summary>
    /// The portal settings that pages read without knowing which portal's config they hold.
    /// </summary>
    public interface IPortalConfig
    {
        Currency SystemCurrency { get; }

        bool AllowLayoutEdit { get; }

        string LayoutEditRole { get; }

        string ViewAdminRole { get; }

        bool DisableReportDecimalFormatting { get; }

        Currency GetUserCurrency(string userCurrencyCode);
    }
}
