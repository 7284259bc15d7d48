/*
 * Feeds the shared locale base class the quantity format from the app resources and the portal's
 * configured and system currencies, and formats amounts by looking up the currency from its ISO
 * code.
 */
using Portals.Shared.Locale;
using Portals.Shared.Locale.Objects;
using welnoTra.BLL.Objects;

namespace QueryPortalTool.objects
{
    public class LocaleExtensions : BaseLocaleExtensions
    {
        protected override string QuantityFormatString => Resources.AppStrings.QuantityFormat;

        protected override System.Collections.Generic.List<Currency> ConfiguredCurrencies => Global.QueryPortalConfig.ConfiguredCurrencies;

        protected override Currency SystemCurrency => Global.QueryPortalConfig.SystemCurrency;

        public override string FormatCurrency(string value, string isoCode, int decimalPlaces = 2)
        {
            // The predicate uses case-sensitive string equality, so "usd" does not match a
            // currency stored as "USD".
            return base.FormatCurrencyInternal(value, isoCode, x => x.IsoCode == isoCode, decimalPlaces);
        }
    }
}
