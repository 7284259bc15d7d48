/*
 * Wraps the current thread's culture settings and parses decimal text by trying the current
 * culture, then the invariant culture, then en-US. SetCulture changes only the UI culture.
 * SetCultureDatePattern replaces the formatting culture with a modified copy. Both setters affect
 * only the calling thread.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Portals.Shared.Locale
{
	public class LocaleHelper
	{
		public static CultureInfo CurrentCulture
		{
			get
			{
				return Thread.CurrentThread.CurrentCulture;
			}
		}

		public static CultureInfo CurrentUICulture
		{
			get
			{
				return Thread.CurrentThread.CurrentUICulture;
			}
		}

		public static CultureInfo InvariantCulture
		{
			get
			{
				return CultureInfo.InvariantCulture;
			}
		}

		public void SetCulture(string name)
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
		}

		public CultureInfo GetCulture(string name)
		{
			return new CultureInfo(name);
		}

		/// <summary>
		/// A parse counts only if formatting the value back with the same culture reproduces the
		/// input exactly. For example, "1.50" under the invariant culture parses to 1.50 and
		/// formats as "1.50", so it is accepted. "1,000" parses to 1000 but formats as "1000", so
		/// that culture is rejected. If no culture round-trips, defaultVal is returned.
		/// </summary>
		public static decimal ParseDecimal(string val, decimal defaultVal)
		{
			decimal currentCultureValue = 0;
			bool parsedCulture = decimal.TryParse(val, NumberStyles.Any, LocaleHelper.CurrentCulture, out currentCultureValue);
			decimal invariantValue = 0;
			bool parsedInvariantCulture = decimal.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out invariantValue);
			decimal enUsValue = 0;
			bool parsedEnCulture = decimal.TryParse(val, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out enUsValue);

			decimal result;

			if (parsedCulture && currentCultureValue.ToString(LocaleHelper.CurrentCulture) == val)
			{
				result = currentCultureValue;
			}
			else if (parsedInvariantCulture && invariantValue.ToString(CultureInfo.InvariantCulture) == val)
			{
				result = invariantValue;
			}
			else if (parsedEnCulture && enUsValue.ToString(CultureInfo.GetCultureInfo("en-US")) == val)
			{
				result = enUsValue;
			}
			else
			{
				result = defaultVal;
			}

			return result;
		}

		public static void SetCultureDatePattern(string dateformat)
		{
			// Lowercasing and then mapping m to M turns "DD/MM/YYYY" into "dd/MM/yyyy"; every m
			// becomes a month specifier.
			dateformat = dateformat.ToLower().Replace("m", "M");
            // Working on a clone keeps the change on a writable copy, because the thread's current
            // culture can be read-only and setting a pattern on it would throw.
            var culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
			culture.DateTimeFormat.ShortDatePattern = dateformat;
			Thread.CurrentThread.CurrentCulture = culture;
		}

	}
}
