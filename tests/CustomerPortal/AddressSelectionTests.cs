using System.Collections.Generic;
using Suite.Tests.Portals;
using Xunit;

namespace Suite.Tests.CustomerPortal
{
    /// <summary>
    /// The bill-to/ship-to picker: the customer's addresses of one type from the enabler, the
    /// picked one shown, a custom address entry when the order pad allows it, countries and states.
    /// </summary>
    public class AddressSelectionTests
    {
        private static Dictionary<string, string> Pick(string picked, bool customAddress, List<string> requests)
        {
            string host;
            var replies = new Dictionary<string, string>
            {
                { "/query/CP/BPAddresses.aspx", PortalSites.DataSetPayload(PortalSites.Table("Table", new[] { "Address", "Street", "Block", "City", "State", "Country", "ZipCode" },
                    new object[] { "Main", "1 Main St", "Unit 2", "Albany", "NY", "US", "12207" },
                    new object[] { "O'Neil Depot", "9 Dock Rd", "", "Buffalo", "NY", "US", "14201" })) }
            };
            using (PortalSites.StartEnabler((method, path, body) => { requests.Add(path); return PortalEnabler.Answer(path, replies, customAddress); }, out host))
            using (var site = new CustomerPortalSite())
            {
                return site.Portal.AddressSelection(host, "S", picked);
            }
        }

        [Fact]
        public void CustomersAddressesOfTheTypeAreListedAndThePickedOneShown()
        {
            var requests = new List<string>();

            Dictionary<string, string> shown = Pick("O'Neil Depot", false, requests);

            Assert.Contains("/query/CP/BPAddresses.aspx?format=dataset&CARDCODE=C001&addresstype=S", requests);
            Assert.Equal("Main=Main|O'Neil Depot=O'Neil Depot", shown["entries"]);
            Assert.Equal("O'Neil Depot|9 Dock Rd||Buffalo|NY|14201|US", shown["address"]);
            Assert.Equal("2", shown["session"]);
        }

        [Fact]
        public void CustomAddressEntryIsAddedWhenTheOrderPadAllowsIt()
        {
            Dictionary<string, string> shown = Pick("Main", true, new List<string>());

            Assert.Equal("Main=Main|O'Neil Depot=O'Neil Depot|Custom Address=c", shown["entries"]);
        }

        [Fact]
        public void UnknownAddressFallsBackToTheFirstAndCountryDefaultsToUS()
        {
            Dictionary<string, string> shown = Pick("Elsewhere", false, new List<string>());

            Assert.Equal("Main|1 Main St|Unit 2|Albany|NY|12207|US", shown["address"]);
            Assert.Equal("US", shown["country"]);
            Assert.Equal("NY", shown["states"]);
        }
    }
}
