using System;
using System.IO;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.SapStubs
{
    /// <summary>
    /// The SAP Business One stand-ins (stubs/SAPbobsCOM, stubs/SAPbouiCOM): a form opened from an
    /// .srf batch, an item's value set and read, and a query run through the company database.
    /// Tests that set SBO_DATA_DIR (process-wide) share this collection, so they do not run at once.
    /// </summary>
    [Collection("SBO_DATA_DIR")]
    public class SapStubsTests
    {
        private const string Srf =
            "<Application><forms><action type=\"add\">" +
            "<form appformnumber=\"ZTEST\" FormType=\"ZTEST\" type=\"0\" uid=\"F_1\" title=\"Partners\" visible=\"1\" left=\"10\" top=\"10\" width=\"300\" height=\"200\">" +
            "<datasources><userdatasources><action type=\"add\"><datasource uid=\"UD_Name\" type=\"9\" size=\"100\"/></action></userdatasources>" +
            "<DataTables><DataTable Uid=\"DT_0\"><Query>SELECT [CardCode], \"CardName\" FROM [OCRD] ORDER BY [CardCode]</Query></DataTable></DataTables></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"txtName\" type=\"16\" left=\"5\" top=\"5\" width=\"100\" height=\"14\"><databind databound=\"1\" table=\"\" alias=\"UD_Name\"/><specific/></item>" +
            "<item uid=\"grdBP\" type=\"128\" left=\"5\" top=\"25\" width=\"280\" height=\"150\"><specific DataTable=\"DT_0\"/></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void FormFromSrfBatchHoldsItemValueAndShowsQueryRows()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sapstubs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "SBODEMO.db"), new byte[0]);
            Environment.SetEnvironmentVariable("SBO_DATA_DIR", dir);
            try
            {
                var api = new SboGuiApi();
                api.Connect("CompanyDB=SBODEMO;UserName=manager;Server=127.0.0.1");
                Application app = api.GetApplication(-1);

                var company = (SAPbobsCOM.Company)app.Company.GetDICompany();
                var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                rs.DoQuery("CREATE TABLE OCRD (CardCode TEXT, CardName TEXT)");
                rs.DoQuery("INSERT INTO OCRD VALUES ('C002', 'Beta'), ('C001', 'Alpha')");

                string xml = Srf;
                app.LoadBatchActions(ref xml);
                Assert.Equal("<Result><errors /></Result>", app.GetLastBatchResults());

                Form form = app.Forms.Item("F_1");
                Assert.Equal("Partners", form.Title);
                var name = (EditText)form.Items.Item("txtName").Specific;
                name.Value = "Gamma";
                Assert.Equal("Gamma", form.DataSources.UserDataSources.Item("UD_Name").Value);
                Assert.Equal("Gamma", ((EditText)form.Items.Item("txtName").Specific).Value);

                var grid = (Grid)form.Items.Item("grdBP").Specific;
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("Alpha", (string)grid.DataTable.GetValue("CardName", 0));

                rs.DoQuery("SELECT COUNT(*) FROM OCRD WHERE CardName LIKE 'B%'");
                Assert.Equal(1, (int)rs.Fields.Item(0).Value);
                company.Disconnect();
            }
            finally
            {
                Environment.SetEnvironmentVariable("SBO_DATA_DIR", null);
                Directory.Delete(dir, true);
            }
        }
    }
}
