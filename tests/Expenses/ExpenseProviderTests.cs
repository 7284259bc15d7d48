using System;
using System.Linq;
using B1CustomerPortal.Expenses;
using B1CustomerPortal.Expenses.Exceptions;
using B1OrderPad.Expenses;
using B1OrderPad.Expenses.Interfaces;
using Newtonsoft.Json;
using welnoTra.BLL.Objects.DOL.Expenses;
using Xunit;

namespace Suite.Tests.Expenses
{
    public class ExpenseProviderTests
    {
        // As the loader builds a provider from a rate row: U_ImplementationDLL, U_Implementation,
        // then Init(U_Definition, ProviderDefinition).
        private static IExpenseProvider Load(string implementation, string definition, string providerDefinition = "")
        {
            var provider = (IExpenseProvider)Activator.CreateInstance("B1OrderPad.Expenses", implementation).Unwrap();
            provider.Init(definition, providerDefinition);
            return provider;
        }

        [Theory]
        [InlineData(CriteriaType.Amount, 200, 0, 20.0)]      // the add-on's Amount charges on the subtotal
        [InlineData(CriteriaType.Weight, 0, 3.333, 7.0)]     // 3.333 x 1.5 + 2 = 6.9995, rounded to 2 places
        public void FactorRateChargesSubtotalOrWeight(CriteriaType type, double subTotal, double weight, double expected)
        {
            var factor = new Factor { Type = type, Rate = type == CriteriaType.Amount ? 0.05 : 1.5, BaseCharge = type == CriteriaType.Amount ? 10 : 2, Unit = "" };
            var provider = Load("B1OrderPad.Expenses.FactorProvider", JsonConvert.SerializeObject(factor));

            Expense expense = provider.Calculate(new ExpenseCalculationRequest { SubTotal = subTotal, Weight = weight, B1ExpenseCode = 3 });

            Assert.Equal(expected, expense.LineTotal);
            Assert.Equal(3, expense.B1ExpenseCode);
        }

        [Theory]
        [InlineData(50, 7.0, true)]    // bounds are inclusive: the first tier wins
        [InlineData(500, 14.0, true)]  // upper bound 0 means no limit
        [InlineData(5, 0.0, false)]    // below every tier: does not qualify
        public void TieredRateTakesFirstMatchingTier(double subTotal, double expected, bool qualifies)
        {
            string definition = @"{""Type"":0,""BaseCharge"":2,""Criteria"":[
                {""Lower"":10,""Upper"":50,""Amount"":5},{""Lower"":50,""Upper"":100,""Amount"":8},{""Lower"":100,""Upper"":0,""Amount"":12}]}";
            var provider = Load("B1OrderPad.Expenses.TieredProvider", definition);

            Expense expense = provider.Calculate(new ExpenseCalculationRequest { SubTotal = subTotal });

            Assert.Equal(expected, expense.LineTotal);
            Assert.Equal(qualifies, expense.Qualifies);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void NoRateChargesNothingAndMayStopTheOrder(bool allowCheckout, bool preventOrder)
        {
            var provider = Load("B1OrderPad.Expenses.NoRateProvider", "{\"AllowCheckout\":" + allowCheckout.ToString().ToLower() + "}");

            Expense expense = provider.Calculate(new ExpenseCalculationRequest { SubTotal = 100 });

            Assert.Equal(0.0, expense.LineTotal);
            Assert.Equal(preventOrder, expense.PreventOrder);
        }

        [Fact]
        public void RealtimeRateAsksTheCarrierInItsUnits()
        {
            string asked = null, rates = "<RateReply><Service ListNetCharge=\"12.34\"/></RateReply>";
            using (var carrier = new LocalService(r => { asked = r.Body; return rates; }))
            {
                var provider = Load("B1OrderPad.Expenses.EzRateProvider", "{\"ServiceType\":0,\"PackageType\":0}",
                    "{\"ProviderType\":\"epFedEx\",\"AccountNumber\":\"1\",\"Server\":\"" + carrier.Url + "\"}");
                var request = new ExpenseCalculationRequest
                {
                    WeightInMilligrams = 1000000,
                    ShipFrom = new Address { ProvinceState = "ON", ZipPostCode = "K1A0B1" },
                    ShipTo = new Address { ProvinceState = "NY", ZipPostCode = "10001" }
                };

                Expense expense = provider.Calculate(request);
                Assert.Equal(12.34, expense.LineTotal);
                Assert.Contains("Weight=\"2.2\"", asked); // 1 kg to FedEx is 2.2 lb

                rates = "<RateReply/>";
                Assert.Throws<NoRatesReturnedException>(() => provider.Calculate(request));
            }
        }
    }

    [Collection("B1ClientRegistry")]
    public class ExpenseLoaderTests
    {
        [Fact]
        public void RateOfAnAssemblyNotLoadedIsSkipped()
        {
            // The portal's stored queries with format=dataset: the weight units, then the rate rows.
            string[] columns = { "Code", "U_ImplementationDLL", "U_Implementation", "U_Name", "U_Currency", "U_SysShipMethod", "U_Definition", "ProviderDefinition", "U_Optional",
                "U_WebDispName", "U_AdditionalInfo", "Name", "U_Type", "U_IsHandling", "U_IsoCode", "U_SysExpenseType", "GroupCode", "Region" };
            var rates = Portals.PortalSites.Table("Table", columns,
                new object[] { "R1", "Carrier.Rates", "Carrier.Rates.Ground", "Ground", "USD", "1", "{}", "", "N", "Ground", "", "Freight", "R", "N", "USD", "1", "100", "" },
                new object[] { "R2", "B1OrderPad.Expenses", typeof(NoRateProvider).FullName, "Pickup", "USD", "2", "{\"AllowCheckout\":true}", "", "N", "Pickup", "", "Freight", "N", "N", "USD", "1", "100", "" });
            var units = Portals.PortalSites.Table("Table", new[] { "Code", "DisplayText", "Name", "WeightInMilligrams" }, new object[] { "3", "kg", "Kilogram", "1000000" });
            var enabler = new LocalService(request => Client.EnablerReplies.Envelope("OK",
                Portals.PortalSites.DataSetPayload(request.Url.AbsolutePath.Contains("GetWeightUnits") ? units : rates)), basicLogin: true);

            B1ClientEnabler.Core.B1ClientRegistry.UOWManager = new B1ClientEnabler.Core.UOW.SessionUOWManager();
            try
            {
                Client.ClientSessions.Start("expenses", enabler.Url);
                AdditionalExpenseManager.Initialize();

                Assert.Equal(new[] { "R2" }, new AdditionalExpenseManager().GetRates("100", "").Select(r => r.RateCode));
            }
            finally
            {
                B1ClientEnabler.Core.B1ClientRegistry.UOWManager = null;
                System.Web.HttpContext.Current = null;
                enabler.Dispose();
            }
        }
    }
}
