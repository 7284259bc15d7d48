using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Suite.Tests.Portals;
using Suite.Tests.QueryPortal;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.CustomerPortal
{
    /// <summary>
    /// The customer portal's DocumentEmail/EmailDocument job (034's controller on 012's routes,
    /// which the site's Global registers), with the e-mail views the build copies into its Views/.
    /// </summary>
    public class DocumentEmailTests
    {
        [Fact]
        public void DocumentEmailIsRenderedFromTheSitesViewsAndSent()
        {
            var smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            Task<string> mail = Task.Factory.StartNew(() => PortalViewsTests.Receive(smtp), TaskCreationOptions.LongRunning);
            string stored = new XElement("UDTEntry", new XElement("Code", "ZCPCFG1"), new XElement("U_zed_Config", CustomerPortalConfig.Serialize(new CustomerPortalConfig
            {
                SMTP = "127.0.0.1", SMTP_Port = ((IPEndPoint)smtp.LocalEndpoint).Port.ToString(), SMTP_User = "portal", SMTP_Password = "secret", DefaultFromEmail = "portal@127.0.0.1"
            }))).ToString();
            var replies = new Dictionary<string, string> { { "/query/CP/EmailRecipients.aspx", PortalSites.DataSetPayload(PortalSites.Table("Table",
                new[] { "Code", "Name", "Email", "Type" }, new object[] { "C001", "Acme Buyer", "buyer@acme.example", "C" })) } };
            string host;
            using (PortalSites.StartEnabler((method, path, body) => path.StartsWith("/udt/ZEDS_PORTAL_CONFIG/ZCPCFG1.aspx") ? stored : PortalEnabler.Answer(path, replies), out host))
            using (var site = new CustomerPortalSite())
            {
                string reply = site.Portal.Post(host, "DocumentEmail/EmailDocument", "DocumentSessionKey=doc1&DocumentType=13&DocumentNumber=1007&SelectedCustomer=C001"
                    + "&SelectedCustomerRecipientIds=buyer%40acme.example&Sender=jdoe&SenderName=Jane+Doe&Subject=Invoice+1007&AttachmentName=Invoice_1007.pdf"
                    + "&Message=Your+invoice.", "<table><tr><td>Invoice 1007</td><td>150.00</td></tr></table>");
                smtp.Stop();

                Assert.Contains("\"Success\":true", reply);
                Assert.Contains("RCPT TO:<buyer@acme.example>\n", mail.Result);
                Assert.Contains("<p style=\"white-space: pre-line\">Your invoice.</p>", mail.Result);
                Assert.Contains("name=Invoice_1007.pdf", mail.Result);
                Assert.Contains("JVBERi", mail.Result);
            }
        }
    }
}
