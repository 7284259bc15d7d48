using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.UOW;
using B1WebClientAPI.DAL;
using Xunit;

namespace Suite.Tests.Client
{
    [Collection("B1ClientRegistry")]
    public class EnablerQueryTests
    {
        // Answers on 127.0.0.1 as the enabler does: Basic authentication, then the reply envelope
        // with the stored query's querydata, or with format=dataset the DataSet and its schema.
        private static string Answer(LocalRequest request, List<string> requests)
        {
            requests.Add(request.User + ":" + request.Password + " " + request.Url.PathAndQuery);

            var rows = new DataTable("Table");
            rows.Columns.Add("CardCode");
            rows.Columns.Add("CardName");
            rows.Rows.Add("C20000", "Norm Thompson");
            rows.Rows.Add("C30000", "Microchips");
            string payload;
            if (HttpUtility.ParseQueryString(request.Url.Query)["format"] == "dataset")
            {
                var set = new DataSet("NewDataSet");
                set.Tables.Add(rows);
                var writer = new StringWriter();
                set.WriteXml(writer, XmlWriteMode.WriteSchema);
                payload = writer.ToString();
            }
            else
            {
                payload = "<querydata xmlns:b1Link=\"http://www.vendor.example/v1.0/b1Link\"><columns><column name=\"CardCode\" type=\"string\" key=\"Y\" alias=\"Code\"/><column name=\"CardName\" type=\"string\" key=\"N\" alias=\"Name\"/></columns><data>"
                    + "<row id=\"1\"><CardCode>C20000</CardCode><CardName>Norm Thompson</CardName></row><row id=\"2\"><CardCode>C30000</CardCode><CardName>Microchips</CardName></row></data></querydata>";
            }
            return EnablerReplies.Envelope("OK", payload, uri: HttpUtility.HtmlEncode(request.Url.PathAndQuery));
        }

        [Fact]
        public void StoredQueryIsReadAsXmlAndAsDataSet()
        {
            var requests = new List<string>();
            var listener = new LocalService(request => Answer(request, requests), basicLogin: true);

            B1ClientRegistry.UOWManager = new SessionUOWManager();
            try
            {
                ClientSessions.Start("query", listener.Url, "portal", "secret");
                IUnitOfWork uow = UnitOfWorkFactory.StartNew();
                var cardType = new KeyValuePair<string, object>("CardType", "C");

                XElement xml = XElement.Parse(uow.QueryAsXML("Customers.aspx", cardType));
                Assert.Equal(new[] { "C20000", "C30000" }, xml.Element("data").Elements("row").Select(r => r.Element("CardCode").Value));

                DataSet set = uow.QueryAsDataset("Customers.aspx", cardType);
                Assert.Equal(2, set.Tables[0].Rows.Count);
                Assert.Equal("Microchips", set.Tables[0].Rows[1]["CardName"]);

                Assert.Equal(new[] { "portal:secret /query/Customers.aspx?CardType=C", "portal:secret /query/Customers.aspx?CardType=C&format=dataset" }, requests);
            }
            finally
            {
                B1ClientRegistry.UOWManager = null;
                HttpContext.Current = null;
                listener.Dispose();
            }
        }
    }
}
