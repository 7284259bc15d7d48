using System.Collections.Generic;
using Suite.Tests.Portals;
using Xunit;

namespace Suite.Tests.CustomerPortal
{
    /// <summary>
    /// The document viewers: an invoice the enabler gives (/object/display/oInvoices/{DocEntry})
    /// shown through the site's XSLT with the arguments the page builds.
    /// </summary>
    public class DocumentViewerTests
    {
        private const string INVOICE = "<BOM><BO><AdmInfo><Object>13</Object></AdmInfo><Documents><row><DocEntry>7</DocEntry><DocNum>1007</DocNum>" +
            "<DocDate>2024-03-01</DocDate><CardCode>C001</CardCode><CardName>Acme Corp</CardName><DocTotal>150.00</DocTotal><DocTotalFc>135.00</DocTotalFc></row></Documents>" +
            "<Document_Lines><row><ItemCode>A100</ItemCode><ItemDescription>Widget</ItemDescription><Quantity>3</Quantity><Price>50.00</Price>" +
            "<LineTotal>150.00</LineTotal><RowTotalFC>135.00</RowTotalFC><UoMEntry>{0}</UoMEntry><UoMCode>Box</UoMCode></row></Document_Lines></BO></BOM>";

        private static string PrintInvoice(string uomEntry, string customerCurrency, List<string> requests)
        {
            string host;
            var replies = new Dictionary<string, string> { { "/object/display/oInvoices/7.aspx", string.Format(INVOICE, uomEntry) } };
            using (PortalSites.StartEnabler((method, path, body) => { requests.Add(path); return PortalEnabler.Answer(path, replies); }, out host))
            using (var site = new CustomerPortalSite())
            {
                return site.Portal.InvoicePrint(host, "b1datauri=%2fobject%2fdisplay%2foInvoices%2f7.aspx", customerCurrency);
            }
        }

        [Fact]
        public void InvoiceIsShownFromTheEnablersXmlThroughTheSiteXslt()
        {
            var requests = new List<string>();

            string html = PrintInvoice("2", "$", requests);

            Assert.Contains("/object/display/oInvoices/7.aspx", requests);
            Assert.Contains("<td class=\"DocNum\">1007</td>", html);
            Assert.Contains("<td>A100</td><td>Widget</td><td>3</td><td>Box</td><td>50.00</td><td>150.00</td>", html);
            Assert.Contains("150.00 USD", html);
        }

        [Theory]
        [InlineData("-1", "EUR", "<td>A100</td><td>Widget</td><td>3</td><td>50.00</td><td>135.00</td>", "135.00 EUR")]  // no unit of measure; a foreign-currency customer
        [InlineData("0", "$", "<td>A100</td><td>Widget</td><td>3</td><td>50.00</td><td>150.00</td>", "150.00 USD")]
        public void UnitColumnOnlyForUnitsOfMeasureAndForeignCustomersSeeForeignAmounts(string uomEntry, string currency, string line, string total)
        {
            string html = PrintInvoice(uomEntry, currency, new List<string>());

            Assert.Contains(line, html);
            Assert.Contains(total, html);
        }
    }
}
