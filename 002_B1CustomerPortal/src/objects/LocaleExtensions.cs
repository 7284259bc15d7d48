/*
 * Gives the shared locale extension base this portal's quantity format, its configured currencies
 * and its system currency, all read when accessed, and it implements IXsltExtension.
 */
using Portals.Shared.Locale.Objects;
using System.Collections.Generic;
using B1ServerEnabler.Utils.XSLT;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.objects
{
    public class LocaleExtensions : BaseLocaleExtensions, IXsltExtension
    {
        protected override string QuantityFormatString => Resources.AppStrings.QuantityFormat;

        protected override List<Currency> ConfiguredCurrencies => Global.CustomerPortalConfig.ConfiguredCurrencies;

        protected override Currency SystemCurrency => Global.CustomerPortalConfig.SystemCurrency;

        public override string FormatCurrency(string value, string isoCode)
        {
            // Finds the currency whose IsoCode equals the given code by string ==, which compares
            // ordinally and is case-sensitive.
            return base.FormatCurrencyInternal(value, isoCode, x => x.IsoCode == isoCode);
        }
    }
}
