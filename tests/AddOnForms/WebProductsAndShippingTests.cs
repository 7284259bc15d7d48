using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using B1OrderPad.Expenses;
using B1OrderPad.Expenses.Interfaces;
using SAPbobsCOM;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's web products, variants, shipping and handling, real-time carriers and
    /// pre-authorised payments (WP6), through its menus and forms on a company from the metadata
    /// packages (AddOnSession). The customer portal, the search engine and a carrier answer on this
    /// machine (LocalService).
    /// </summary>
    public class WebProductsAndShippingTests
    {
        [Fact]
        public void PreAuthorisedPaymentsAreListedAndTheTickedOneMarkedProcessed()
        {
            Assert.Equal("Found: 2 items. Page 1 of 1|AUTH-2;Acme Ltd;N|AUTH-1;Acme Ltd;N|" +
                "AUTH-1;Processed|AUTH-2;Pending|AUTH-3;Processed|AUTH-2;Acme Ltd;N",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(ProcessPreAuthorisedPayment), "ZPORC"));
        }

        public static void ProcessPreAuthorisedPayment(AddOnSession addOn)
        {
            AddBusinessPartner(addOn, "C001", "Acme Ltd");
            AddPreAuthorisation(addOn, "1", "AUTH-1", "2024-05-01 10:00:00", "Pending");
            AddPreAuthorisation(addOn, "2", "AUTH-2", "2024-05-02 11:00:00", "Pending");
            AddPreAuthorisation(addOn, "3", "AUTH-3", "2024-04-30 09:00:00", "Processed");

            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSPreAuthPaymentsSummary");
            addOn.Write(((StaticText)form.Items.Item("lbPaging").Specific).Caption);
            addOn.Write(addOn.Rows("grPreAuth", "AuthRef", "BPName", "Select"));
            ((Grid)form.Items.Item("grPreAuth").Specific).DataTable.SetValue("Select", 1, "Y");
            addOn.Press("btnProces");
            addOn.Write(addOn.Query("SELECT \"U_AuthRef\", \"U_ProcessingStatus\" FROM \"@ZEDS_PREAUTHPAY\" ORDER BY \"Code\""));
            addOn.Write(addOn.Rows("grPreAuth", "AuthRef", "BPName", "Select"));
            addOn.Write(addOn.Messages);
        }

        [Fact]
        public void ACarrierConfiguredIsTheOneTheRealTimeRatesAsk()
        {
            Assert.Equal("FedEx Ground;FedEx;Y|Save all changes?|Provider 0 FEDEX|rate 12.34 asked of carrier for account 123456",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(ConfigureCarrier), "ZPORC"));
        }

        public static void ConfigureCarrier(AddOnSession addOn)
        {
            using (var carrier = new LocalService(request => "<RateReply><Service ListNetCharge=\"12.34\"/></RateReply>"))
            {
                addOn.ClickMenu("B2BShipRealTimeSetup");
                addOn.Press("picAdd");
                addOn.Set("edName", "FedEx Ground");
                addOn.Set("cbProType", "0");
                addOn.Set("edServer", carrier.Url);
                addOn.Set("edAcctNum", "123456");
                addOn.Set("edUserID", "shipper");
                addOn.Set("edPass", "secret");
                addOn.Set("cbEnabled", "Y");
                addOn.Press("btUpdate");
                addOn.Write(addOn.Rows("grCarrier", "CarrierName", "Provider", "Enabled"));
                addOn.Write(addOn.Messages);

                // The portal's real-time rate reads the carrier's definition and asks the carrier.
                string[] stored = addOn.Query("SELECT \"U_Definition\", \"U_Type\" FROM \"@ZEDS_ADDEXPPROVIDER\"").Single().Split(new[] { ';' }, 2);
                addOn.Write("Provider", Newtonsoft.Json.Linq.JObject.Parse(stored[0])["ProviderType"], stored[1].Split(';').Last());
                var provider = (IExpenseProvider)new EzRateProvider();
                provider.Init("{\"ServiceType\":0,\"PackageType\":0}", stored[0]);
                Expense expense = provider.Calculate(new ExpenseCalculationRequest
                {
                    WeightInMilligrams = 1000000,
                    ShipFrom = new Address { ProvinceState = "ON", ZipPostCode = "K1A0B1" },
                    ShipTo = new Address { ProvinceState = "NY", ZipPostCode = "10001" },
                });
                addOn.Write("rate", expense.LineTotal, "asked of carrier for account",
                    System.Xml.Linq.XElement.Parse(carrier.Requests.Single().Body).Element("Account").Attribute("AccountNumber").Value);
            }
        }

        [Fact]
        public void AShippingGroupIsSavedWithAZoneAndARate()
        {
            Assert.Equal("Standard;Shipping Factor;Ground|" +
                "Retail|East;US;Y|NY|Standard;1;USD;1;{\"Type\":0,\"Rate\":0.1,\"Unit\":\"\",\"BaseCharge\":5.0}|en;Standard Shipping|" +
                "Save changes?",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(SetUpShipping), "ZPORC"));
        }

        public static void SetUpShipping(AddOnSession addOn)
        {
            SeedShippingMasterData(addOn);
            addOn.ClickMenu("B2BShipHandleSetup");
            addOn.Press("picAddGrp");
            addOn.Set("edShortStr", "Retail");
            addOn.Press("btOK");
            addOn.Press("btClose");
            addOn.Set("cbShipGrp", "Retail");

            addOn.Press("picAddZon");
            addOn.Set("edZoneName", "East");
            addOn.Set("cbCtry", "US");
            addOn.Press("picAddReg");
            addOn.Set("cbValue", "NY");
            addOn.Press("btOK");
            addOn.Press("btUpdate");

            SelectGridRow(addOn, "grZone", 0);
            addOn.Press("picAddShp");
            addOn.Set("edRatNam", "Standard");
            addOn.Set("cbLang", "en");
            addOn.Set("edWebNam", "Standard Shipping");
            addOn.Set("cbCurr", "US Dollar");
            addOn.Set("cbType", "Shipping Factor");
            addOn.Set("cbShpMet", "Ground");
            addOn.Set("cbExpType", "Freight");
            addOn.Set("edBasAmt", "5");
            addOn.Set("edRatFct", "0.1");
            addOn.Press("btUpdate");

            addOn.Write(addOn.Rows("grMethods", "Method", "Type", "Shipping"));
            addOn.Write(addOn.Query("SELECT G.\"U_Name\" FROM \"@ZEDS_ADDEXPGRP\" G INNER JOIN \"@ZEDS_ADDEXPGRPZONE\" L ON L.\"U_GroupCode\" = G.\"Code\""));
            addOn.Write(addOn.Query("SELECT \"U_Name\", \"U_Country\", \"U_Active\" FROM \"@ZEDS_ADDEXPZONE\""));
            addOn.Write(addOn.Query("SELECT \"U_Region\" FROM \"@ZEDS_ADDEXPZONEREG\""));
            addOn.Write(addOn.Query("SELECT R.\"U_Name\", R.\"U_Type\", R.\"U_Currency\", R.\"U_SysShipMethod\", R.\"U_Definition\" FROM \"@ZEDS_ADDEXPRATE\" R " +
                "INNER JOIN \"@ZEDS_ADDEXPZONERATE\" Z ON Z.\"U_Rate\" = R.\"Code\""));
            addOn.Write(addOn.Query("SELECT \"U_Locale\", \"U_WebDispName\" FROM \"@ZEDS_ADDEXPRATEDTL\""));
            addOn.Write(addOn.Messages);
        }

        /// <summary>The company's countries, states, currencies, shipping methods, freight types and portal language.</summary>
        private static void SeedShippingMasterData(AddOnSession addOn)
        {
            Seed(addOn, "OCRY", "\"Code\", \"Name\"", "'US', 'United States'");
            Seed(addOn, "OCST", "\"Code\", \"Name\", \"Country\"", "'NY', 'New York', 'US'", "'CA', 'California', 'US'");
            Seed(addOn, "OCRN", "\"CurrCode\", \"CurrName\"", "'USD', 'US Dollar'");
            Seed(addOn, "OSHP", "\"TrnspCode\", \"TrnspName\"", "1, 'Ground'");
            Seed(addOn, "OEXD", "\"ExpnsCode\", \"ExpnsName\"", "1, 'Freight'");
            addOn.AddRow("ZEDS_LOCALES", "en", "U_LanguageName", "English", "U_IsoCode", "en-US");
        }

        private static void Seed(AddOnSession addOn, string table, string columns, params string[] rows)
        {
            addOn.Query("CREATE TABLE \"" + table + "\" (" + columns + ")");
            foreach (string row in rows)
            {
                addOn.Query("INSERT INTO \"" + table + "\" (" + columns + ") VALUES (" + row + ")");
            }
        }

        /// <summary>Selects a grid row with a click on its row header.</summary>
        private static void SelectGridRow(AddOnSession addOn, string gridUid, int row)
        {
            SAPbouiCOM.Item item = addOn.Form.Items.Item(gridUid);
            ((Grid)item.Specific).Rows.SelectedRows.Clear();
            ((Grid)item.Specific).Rows.SelectedRows.Add(row);
            item.UserAction(BoEventTypes.et_CLICK, null, row, "RowsHeader");
        }

        private static void AddBusinessPartner(AddOnSession addOn, string code, string name)
        {
            var partner = (BusinessPartners)addOn.Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
            partner.CardCode = code;
            partner.CardName = name;
            Assert.Equal(0, partner.Add());
        }

        private static void AddPreAuthorisation(AddOnSession addOn, string code, string reference, string timestamp, string status)
        {
            addOn.AddRow("ZEDS_PREAUTHPAY", code, "U_Timestamp", timestamp, "U_AuthRef", reference, "U_OrderNum", "10" + code,
                "U_CardCode", "C001", "U_CardType", "Visa", "U_AuthAmount", "120.5", "U_Currency", "USD", "U_Gateway", "Card Gateway",
                "U_GatewayStatus", "Approved", "U_ProcessingStatus", status);
        }

        /// <summary>A service on this machine (the portal, the search engine, a carrier): answers each request, keeps what it was asked.</summary>
        private sealed class LocalService : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Thread thread;

            public LocalService(Func<Request, string> answer)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                thread = new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = listener.GetContext();
                        }
                        catch (HttpListenerException)
                        {
                            return;
                        }
                        var request = new Request { Path = context.Request.Url.PathAndQuery, Body = new StreamReader(context.Request.InputStream).ReadToEnd() };
                        lock (Requests)
                        {
                            Requests.Add(request);
                        }
                        using (var writer = new StreamWriter(context.Response.OutputStream))
                        {
                            writer.Write(answer(request));
                        }
                    }
                }) { IsBackground = true };
                thread.Start();
            }

            public string Url { get; private set; }
            public List<Request> Requests { get; } = new List<Request>();

            public void Dispose()
            {
                listener.Close();
            }
        }

        private sealed class Request
        {
            public string Path;
            public string Body;
        }
    }
}
