// Stand-in for n software InShip, written from its callers in 004_B1CustomerPortalExpenses and
// 021_B1OrderPadExpenses.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace nsoftware.InShip
{
    /// <summary>
    /// Asks a carrier for rates. GetRates posts the request as XML to Account.Server, or, when
    /// that is empty, to the address in appSetting "NSoftwareInShipServer", and reads back
    /// &lt;RateReply&gt;&lt;Service ListNetCharge="..."/&gt;...&lt;/RateReply&gt;. No answer, or
    /// no server named, raises InShipException.
    /// </summary>
    public class Ezrates
    {
        public Ezrates()
        {
            Account = new EzAccount();
            SenderAddress = new AddressDetail();
            RecipientAddress = new AddressDetail();
            Packages = new List<PackageDetail>();
        }

        public string RuntimeLicense { get; set; }

        public EzratesProviders Provider { get; set; }

        public EzAccount Account { get; set; }

        public ServiceTypes RequestedService { get; set; }

        public AddressDetail SenderAddress { get; private set; }

        public AddressDetail RecipientAddress { get; private set; }

        public List<PackageDetail> Packages { get; private set; }

        public string TotalWeight { get; set; }

        public List<ServiceDetail> Services { get; private set; }

        public void GetRates()
        {
            string server = string.IsNullOrEmpty(Account.Server) ? ConfigurationManager.AppSettings["NSoftwareInShipServer"] : Account.Server;
            if (string.IsNullOrEmpty(server))
            {
                throw new InShipException("No carrier server is named (Account.Server or appSetting NSoftwareInShipServer).", null);
            }
            XElement request = new XElement("RateRequest",
                new XAttribute("Provider", Provider),
                new XAttribute("RequestedService", RequestedService),
                new XAttribute("TotalWeight", TotalWeight ?? ""),
                new XElement("Account",
                    new XAttribute("AccountNumber", Account.AccountNumber ?? ""),
                    new XAttribute("UserId", Account.UserId ?? ""),
                    new XAttribute("Password", Account.Password ?? ""),
                    new XAttribute("AccessKey", Account.AccessKey ?? ""),
                    new XAttribute("DeveloperKey", Account.DeveloperKey ?? ""),
                    new XAttribute("MeterNumber", Account.MeterNumber ?? "")),
                Address("Sender", SenderAddress),
                Address("Recipient", RecipientAddress),
                Packages.Select(p => new XElement("Package",
                    new XAttribute("Weight", p.Weight ?? ""),
                    new XAttribute("PackagingType", p.PackagingType),
                    new XAttribute("Size", p.Size))));
            try
            {
                string reply;
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml";
                    reply = client.UploadString(server, request.ToString());
                }
                Services = XElement.Parse(reply).Elements("Service")
                    .Select(s => new ServiceDetail { ListNetCharge = (string)s.Attribute("ListNetCharge") })
                    .ToList();
            }
            catch (Exception ex) when (ex is WebException || ex is XmlException)
            {
                throw new InShipException("No rates from carrier " + Provider + " at '" + server + "': " + ex.Message, ex);
            }
        }

        private static XElement Address(string name, AddressDetail address)
        {
            return new XElement(name, new XAttribute("State", address.State ?? ""), new XAttribute("ZipCode", address.ZipCode ?? ""));
        }
    }
}
