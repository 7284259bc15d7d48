using System.Collections.Generic;
using System.Web;
using welnoTra.BLL.Objects;

namespace Suite.Tests.CustomerPortal
{
    /// <summary>
    /// What the enabler holds for the customer portal: its settings rows (the portal config table,
    /// as the add-on stores them), an unlicensed licence reply, and the given documents and
    /// queries by path.
    /// </summary>
    internal static class PortalEnabler
    {
        public static string Answer(string path, Dictionary<string, string> replies, bool customAddress = false)
        {
            if (path.StartsWith("/udt/ZEDS_PORTAL_CONFIG/ZCPCFG1.aspx"))
            {
                var usd = new Currency { CurrencySymbol = "$", IsoCode = "USD", B1Code = "$", DecimalPlaces = 2 };
                return Row("ZCPCFG1", CustomerPortalConfig.Serialize(new CustomerPortalConfig
                {
                    SystemCurrency = usd,
                    ConfiguredCurrencies = new List<Currency> { usd, new Currency { CurrencySymbol = "€", IsoCode = "EUR", B1Code = "EUR", DecimalPlaces = 2 } },
                    ConfiguredBranches = new List<Branch>()
                }));
            }
            if (path.StartsWith("/udt/ZEDS_PORTAL_CONFIG/CPZORDERPAD.aspx"))
            {
                return Row("CPZORDERPAD", OrderPadConfig.Serialize(new OrderPadConfig { EnableCustomAddress = customAddress }));
            }
            if (path.StartsWith("/license/"))
            {
                return "<Applications />";
            }
            foreach (var reply in replies)
            {
                if (path.StartsWith(reply.Key))
                {
                    return reply.Value;
                }
            }
            return "<none />";
        }

        private static string Row(string code, string config)
        {
            return "<UDTEntry><Code>" + code + "</Code><Name>" + code + "</Name><U_zed_Config>" + HttpUtility.HtmlEncode(config) + "</U_zed_Config></UDTEntry>";
        }
    }
}
