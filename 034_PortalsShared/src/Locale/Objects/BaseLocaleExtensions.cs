using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Schema;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Locale.Objects
{
    /// <summary>
    /// 
    /// This base class just handles the logic of locale extensions with common logic. 
    /// Child class will need to implement the following, which value would be retrieved from config based on its the portal type.
    /// 
    ///    protected abstract string QuantityFormatString { get; }
    ///    protected abstract List<Currency> ConfiguredCurrencies { get; }
    ///    protected abstract Currency SystemCurrency { get; }
    /// 
    /// </summary>
    public abstract class BaseLocaleExtensions : B1ServerEnabler.Utils.XSLT.IXsltExtension
    {
        /// <summary>
        /// Logger is static and shared by every subclass; it is named after this base type, not the
        /// derived one.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual string EnablerCompany { get; set; }

        public virtual string NamespaceUri => "urn:localize";

        protected abstract string QuantityFormatString { get; }
        protected abstract List<Currency> ConfiguredCurrencies { get; }
        protected abstract Currency SystemCurrency { get; }

        public virtual string FormatDateTime(string xsdDateTime, string format)
        {
            // Accepts only the compact eight-digit form such as "20240131"; a dashed date or a
            // blank string throws FormatException, unlike ToShortDateString below.
            var date = DateTime.ParseExact(xsdDateTime, "yyyyMMdd", null);

            // Format is applied with the thread's current culture, not
            // LocaleHelper.CurrentCulture.
            return date.ToString(format);
        }

        public virtual string ToShortDateString(string xsdDateTime)
        {
            // Null or blank input is returned unchanged rather than parsed, so callers may get
            // null back.
            if (string.IsNullOrWhiteSpace(xsdDateTime))
            {
                log.Debug("Date string to parse is null or blank.");

                return xsdDateTime;
            }

            try
            {
                log.Debug($"Parsing Date {xsdDateTime}");

                // Any dash selects the ISO form, e.g. "2024-01-31"; otherwise the compact form
                // "20240131" is expected.
                if (xsdDateTime.Contains("-"))
                {
                    var date = DateTime.ParseExact(xsdDateTime, "yyyy-MM-dd", LocaleHelper.CurrentCulture);
                    return date.ToShortDateString();
                }
                else
                {
                    var date = DateTime.ParseExact(xsdDateTime, "yyyyMMdd", LocaleHelper.CurrentCulture);
                    return date.ToShortDateString();
                }
            }
            catch (FormatException)
            {
                // The fallback parse is culture-aware and not caught, so a string neither form nor
                // the culture can read throws to the caller.
                log.Debug($"FormatException Parsing Date {xsdDateTime}.  Trying DateTime.Parse");
                // Try DateTime.Parse without an exact format
                return DateTime.Parse(xsdDateTime, LocaleHelper.CurrentCulture).ToShortDateString();
            }
        }

        public virtual string FormatQuantity(string value)
        {
            // Blank quantities are shown as zero instead of failing to parse.
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "0";
            }

            var decValue = value.ParseDecimal();

            // Format by 'Quantity' string
            return decValue.ToString(QuantityFormatString, LocaleHelper.CurrentCulture);
        }

        public virtual string FormatQuantity(string value, int decimalLimit)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "0";
            }

            // Parsing depends on the ParseDecimal extension; the value is not trimmed or validated
            // here.
            var decValue = value.ParseDecimal();

            // Format by 'Quantity' string
            var formatString = $"N{decimalLimit}";

            // decimalLimit sets the digits after the separator, e.g. 3 turns "1234.5" into
            // "1,234.500" in en-US; a negative value makes the format string invalid.
            return decValue.ToString(formatString, LocaleHelper.CurrentCulture);
        }

        public virtual string FormatCurrency(string value, string isoCode)
        {
            // Call to our internal so we can unit test seperatly
            return FormatCurrencyInternal(value, isoCode, (x) => x.IsoCode == isoCode);
        }

        public virtual string FormatCurrency(string value, string isoCode, int decimalPlaces)
        {
            // Call to our internal so we can unit test seperatly
            return FormatCurrencyInternal(value, isoCode, (x) => x.IsoCode == isoCode, decimalPlaces);
        }

        /// <summary>
        /// The predicate, not isoCode, decides the match; isoCode is only carried for the callers'
        /// signature.
        /// </summary>
        protected string FormatCurrencyInternal(string value, string isoCode, Func<Currency, bool> pred, int? decimalPlaces = null)
        {
            // List of configured currencies
            var currency = ConfiguredCurrencies.FirstOrDefault(pred);

            // If we didn't find a configured currency symbol, we need to override with system currency
            if (currency == null)
            {
                // An unknown or unconfigured ISO code falls back to the system currency, so the
                // output may show a different currency than requested.
                currency = SystemCurrency;
            }

            // The copy keeps the configured or system Currency instance unchanged when only this
            // call needs other decimal places.
            if (decimalPlaces.HasValue)
            {
                // make a copy so we don't have to worry about side affects
                currency = new Currency
                {
                    B1Code = currency.B1Code,
                    CurrencySymbol = currency.CurrencySymbol,
                    DecimalPlaces = decimalPlaces.Value,
                    IsoCode = currency.IsoCode,
                };
            }

            return FormatCurrency(value, currency);
        }

        public virtual string FormatCurrency(string value, Currency c, string xsltBlock = "")
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "0";
            }

            var decValue = value.ParseDecimal();

            // xsltBlock is not passed on; an empty string is always used.
            return FormatCurrency(decValue, c, "");
        }

        public virtual string FormatCurrency(decimal value, Currency c, string xsltBlock = "")
        {
            // A null currency falls back to the system currency, same as an unmatched ISO code.
            if (c == null)
            {
                c = SystemCurrency;
            }

            // Format by 'Currency' string
            var formatString = $"N{c.DecimalPlaces}";

            // Format depending on the number format pattern
            switch (LocaleHelper.CurrentCulture.NumberFormat.CurrencyPositivePattern)
            {
                // Patterns 0-3 follow NumberFormatInfo.CurrencyPositivePattern: symbol before or
                // after, with or without a space. The ISO code is always appended, e.g. "$1,234.50
                // USD" for pattern 0.
                case 0:
                    return $"{c.CurrencySymbol}{value.ToString(formatString, LocaleHelper.CurrentCulture)} {c.IsoCode}";
                case 1:
                    return $"{value.ToString(formatString, LocaleHelper.CurrentCulture)}{c.CurrencySymbol} {c.IsoCode}";
                case 2:
                    return $"{c.CurrencySymbol} {value.ToString(formatString, LocaleHelper.CurrentCulture)} {c.IsoCode}";
                case 3:
                    return $"{value.ToString(formatString, LocaleHelper.CurrentCulture)} {c.CurrencySymbol} {c.IsoCode}";
                // Any other pattern value is rendered like pattern 0.
                default:
                    return $"{c.CurrencySymbol}{value.ToString(formatString, LocaleHelper.CurrentCulture)} {c.IsoCode}";
            }
        }

        public virtual string FormatDecimal(string value, int decimalPlaces)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "0";
            }

            var decValue = value.ParseDecimal();

            // Format by 'Currency' string
            var formatString = $"N{(decimalPlaces > 0 ? decimalPlaces : 0)}";

            // Negative decimalPlaces are clamped to 0 above, e.g. -2 gives "N0".
            return decValue.ToString(formatString, LocaleHelper.CurrentCulture);
        }
    }
}
