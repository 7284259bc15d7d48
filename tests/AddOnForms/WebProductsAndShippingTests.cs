using System;
using System.Collections.Generic;
using System.Linq;
using B1OrderPad.Expenses;
using B1OrderPad.Expenses.Interfaces;
using SAPbobsCOM;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's web products, variants, shipping and handling, real-time carriers and
    /// pre-authorised payments, through its menus and forms on a company from the metadata
    /// packages (AddOnSession). The customer portal, the search engine and a carrier answer on this
    /// machine (LocalService).
    /// </summary>
    public class WebProductsAndShippingTests
    {
        [Fact]
        public void AWebProductFoundByTheSearchIsEditedAndReindexed()
        {
            Assert.Equal("A100;Blue Shirt;Shirt;Y|ZEDS_EditWebProducts en Shirt summer Product|" +
                "Blue Oxford Shirt;summer|GET /api/TemplateMeta/GetAllTemplateMeta|GET /api/items/A100/rebuild|A100;Blue Shirt;Blue Oxford Shirt;Y",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(EditWebProduct), "ZPORC", "ZB2B"));
        }

        public static void EditWebProduct(AddOnSession addOn)
        {
            using (LocalService portal = StartPortal(addOn))
            {
                AddItem(addOn, "A100", "Blue Shirt");
                AddItem(addOn, "B200", "Red Hat");
                AddWebProduct(addOn, "1", "A100", "Shirt");
                addOn.Query("INSERT INTO \"@ZEDS_WEBITEMTAGS\" (\"Code\", \"LineId\", \"U_TAG\") VALUES ('1', 1, 'summer')");

                addOn.ClickMenu("ZEDSManageProd");
                addOn.Set("edFind", "Shirt");
                addOn.Press("btFind");
                addOn.Write(addOn.Rows("grProd", "ItemCode", "ItemName", "WebName", "Active"));

                addOn.Form.Items.Item("grProd").UserAction(BoEventTypes.et_DOUBLE_CLICK, null, 0, "ItemCode");
                SAPbouiCOM.Form product = addOn.Form;
                addOn.Write(product.TypeEx, product.DataSources.UserDataSources.Item("language").Value, product.DataSources.UserDataSources.Item("webName").Value,
                    addOn.Rows("grTags", "Tag").Single(), ((ComboBox)product.Items.Item("cbDetTemp").Specific).Selected.Description);
                addOn.Set("edWebName", "Blue Oxford Shirt");
                addOn.Press("1");
                addOn.Write(addOn.Query("SELECT D.\"U_WEBNAME\", T.\"U_TAG\" FROM \"@ZEDS_WEBITEMDTL\" D INNER JOIN \"@ZEDS_WEBITEMTAGS\" T ON T.\"Code\" = D.\"Code\""));
                addOn.Write(portal.Requests.Select(r => r.HttpMethod + " " + r.Url.PathAndQuery));
                addOn.Press("1");
                addOn.Write(addOn.Rows("grProd", "ItemCode", "ItemName", "WebName", "Active"));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AWebProductDuplicatedForAnItemIsListedAndTheExtraOneDeleted()
        {
            Assert.Equal("ZEDS_ValidateProducts Results: The following items have duplicate ItemCodes|1;A100|2;A100|" +
                "Results: No duplicate ItemCodes found.|1;Shirt|GET /api/items/A100/rebuild|" +
                "There are duplicate web items for this product, please remove the invalid item.|Are you sure you want to delete web product?",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(RemoveDuplicateWebProduct), "ZPORC", "ZB2B"));
        }

        public static void RemoveDuplicateWebProduct(AddOnSession addOn)
        {
            using (LocalService portal = StartPortal(addOn))
            {
                AddItem(addOn, "A100", "Blue Shirt");
                AddWebProduct(addOn, "1", "A100", "Shirt");
                AddWebProduct(addOn, "2", "A100", "Shirt copy");

                addOn.ClickMenu("ZEDSManageProd");
                addOn.Form.Items.Item("grProd").UserAction(BoEventTypes.et_DOUBLE_CLICK, null, 0, "ItemCode");
                addOn.Write(addOn.Form.TypeEx, ((StaticText)addOn.Form.Items.Item("lblResult").Specific).Caption);
                addOn.Write(addOn.Rows("grResults", "Code", "U_ITEMCODE"));
                portal.Requests.Clear();
                SelectGridRow(addOn, "grResults", 1);
                addOn.Press("btnDelete");
                addOn.Write(((StaticText)addOn.Form.Items.Item("lblResult").Specific).Caption);
                addOn.Write(addOn.Query("SELECT W.\"Code\", D.\"U_WEBNAME\" FROM \"@ZEDS_WEBITEMS\" W LEFT OUTER JOIN \"@ZEDS_WEBITEMDTL\" D ON D.\"Code\" = W.\"Code\""));
                addOn.Write(portal.Requests.Select(r => r.HttpMethod + " " + r.Url.PathAndQuery));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AVariantTypeIsDefinedWithItsAttributes()
        {
            Assert.Equal("Shirt Sizes;variant-grid.cshtml;0|" +
                "Shirt Sizes;variant-grid.cshtml|en;U_Var_Attrib_1 Size;U_Var_Attrib_2 Colour",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(DefineVariantType), "ZPORC", "ZB2B"));
        }

        public static void DefineVariantType(AddOnSession addOn)
        {
            AddShirtSizes(addOn);
            addOn.Set("cmbField2", "U_Var_Attrib_2");
            addOn.Set("edName2", "Colour");
            addOn.Press("1");
            addOn.Press("2");
            addOn.Write(addOn.Rows("grVarTypes", "Name", "WebTemplate", "NumProducts"));

            addOn.Write(addOn.Query("SELECT \"U_VARIANTNAME\", \"U_WEBTEMPLATE\" FROM \"@ZEDS_VARIANTS\""));
            string[] details = addOn.Query("SELECT T.\"U_Language\", T.\"U_Details\" FROM \"@ZEDS_VARIANTTYPES\" T INNER JOIN \"@ZEDS_VARIANTS\" V ON V.\"Code\" = T.\"U_VARIANTCODE\"").Single().Split(new[] { ';' }, 2);
            var attributes = Newtonsoft.Json.Linq.JObject.Parse(details[1]);
            addOn.Write(details[0] + ";" + string.Join(";", Enumerable.Range(1, 4).Select(i => attributes["Attribute" + i]).Where(a => !string.IsNullOrEmpty((string)a["Field"])).Select(a => a["Field"] + " " + a["Name"])));
            addOn.Write(addOn.Messages);
        }

        [Fact]
        public void AVariantTypeSavedTwiceKeepsOneRowPerLanguage()
        {
            // The editor stays open after the first save; the second save updates the language's row.
            Assert.Equal("en;U_Var_Attrib_1 Sizes", AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(SaveVariantTypeTwice), "ZPORC", "ZB2B"));
        }

        public static void SaveVariantTypeTwice(AddOnSession addOn)
        {
            AddShirtSizes(addOn);
            addOn.Press("1");
            addOn.Set("edName1", "Sizes");
            addOn.Press("1");
            addOn.Write(addOn.Query("SELECT \"U_Language\", \"U_Details\" FROM \"@ZEDS_VARIANTTYPES\"").Select(row =>
            {
                var attribute = Newtonsoft.Json.Linq.JObject.Parse(row.Split(new[] { ';' }, 2)[1])["Attribute1"];
                return row.Split(';')[0] + ";" + attribute["Field"] + " " + attribute["Name"];
            }));
        }

        /// <summary>A new variant type, Shirt Sizes, with its web template, language and first attribute (Size).</summary>
        private static void AddShirtSizes(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_LOCALES", "en", "U_LanguageName", "English", "U_IsoCode", "en-US");
            addOn.Query("INSERT INTO \"@ZEDS_WEBSTORETEMPLT\" (\"Code\", \"LineId\", \"U_Name\") VALUES ('1', 1, 'variant-grid.cshtml')");

            addOn.ClickMenu("ZEDSManageVariantTypes");
            addOn.Press("btnAdd");
            addOn.Set("edVarType", "Shirt Sizes");
            addOn.Set("cmbWebTmp", "variant-grid.cshtml");
            addOn.Set("cmbLang", "en");
            addOn.Set("cmbField1", "U_Var_Attrib_1");
            addOn.Set("edName1", "Size");
        }

        [Fact]
        public void AVariantTypeInUseOrANameTakenIsKept()
        {
            // Web products use Shirt Sizes: it stays; Hat Sizes goes with its languages; a new
            // type may not take a name in use.
            Assert.Equal("Shirt Sizes;1|V1;Shirt Sizes|V1EN|" +
                "Are you sure you want to delete this variant type: Hat Sizes?|" +
                "Are you sure you want to delete this variant type: Shirt Sizes?|This variant type has products associated with it and cannot be removed.|" +
                "Variant type already exists.|Please change the type and try again or update the existing type.",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(KeepVariantTypes), "ZPORC", "ZB2B"));
        }

        public static void KeepVariantTypes(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_LOCALES", "en", "U_LanguageName", "English", "U_IsoCode", "en-US");
            addOn.Query("INSERT INTO \"@ZEDS_WEBSTORETEMPLT\" (\"Code\", \"LineId\", \"U_Name\") VALUES ('1', 1, 'variant-grid.cshtml')");
            AddVariantType(addOn, "V1", "Shirt Sizes");
            AddVariantType(addOn, "V2", "Hat Sizes");
            AddWebProduct(addOn, "1", "A100", "Shirt");
            addOn.Query("UPDATE \"@ZEDS_WEBITEMS\" SET \"U_TYPE\" = '2', \"U_VARIANTTYPE\" = 'V1'");

            addOn.ClickMenu("ZEDSManageVariantTypes");
            SelectGridRow(addOn, "grVarTypes", 0);
            addOn.Press("btnDelete");
            SelectGridRow(addOn, "grVarTypes", 0);
            addOn.Press("btnDelete");
            addOn.Write(addOn.Rows("grVarTypes", "Name", "NumProducts"));

            addOn.Press("btnAdd");
            addOn.Set("edVarType", "Shirt Sizes");
            addOn.Set("cmbWebTmp", "variant-grid.cshtml");
            addOn.Set("cmbLang", "en");
            addOn.Press("1");
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_VARIANTNAME\" FROM \"@ZEDS_VARIANTS\""));
            addOn.Write(addOn.Query("SELECT \"Code\" FROM \"@ZEDS_VARIANTTYPES\""));
            addOn.Write(addOn.Messages);
        }

        [Fact]
        public void AProductIsAddedAsAVariantOfAWebProduct()
        {
            Assert.Equal("A100;Shirt S;S;Blue|A101;Shirt M|A100;Shirt S;S;Blue|A101;Shirt M;M;Blue|2;V1;A100,A101|GET /api/items/A100/rebuild",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(AddProductAsVariant), "ZPORC", "ZB2B"));
        }

        public static void AddProductAsVariant(AddOnSession addOn)
        {
            using (LocalService portal = StartPortal(addOn))
            {
                AddItem(addOn, "A100", "Shirt S", "S", "Blue");
                AddItem(addOn, "A101", "Shirt M", "M", "Blue");
                AddItem(addOn, "B200", "Red Hat", "L", "Red");
                AddWebProduct(addOn, "1", "A100", "Shirt");
                AddVariantType(addOn, "V1", "Shirt Sizes");

                addOn.ClickMenu("ZEDSManageProd");
                addOn.Set("edFind", "A100");
                addOn.Press("btFind");
                addOn.Form.Items.Item("grProd").UserAction(BoEventTypes.et_DOUBLE_CLICK, null, 0, "ItemCode");
                addOn.Press("opVariant");
                addOn.Set("cbVarType", "V1");
                addOn.Write(addOn.Rows("grVarType", "ItemCode", "ItemName", "Attrib1", "Attrib2"));

                addOn.Press("btAddVar");
                addOn.Set("txtFilter", "Shirt");
                addOn.Press("btnLoad");
                addOn.Write(addOn.Rows("grProducts", "ItemCode", "ItemName"));
                SAPbouiCOM.Item products = addOn.Form.Items.Item("grProducts");
                products.UserAction(BoEventTypes.et_CLICK, () => ((Grid)products.Specific).DataTable.SetValue("Select", 0, "Y"), 0, "Select");
                addOn.Press("btAdd");
                addOn.Write(addOn.Rows("grVarType", "ItemCode", "ItemName", "Attrib1", "Attrib2"));

                portal.Requests.Clear();
                addOn.Press("1");
                addOn.Write(addOn.Query("SELECT W.\"U_TYPE\", W.\"U_VARIANTTYPE\" FROM \"@ZEDS_WEBITEMS\" W").Single() + ";" +
                    string.Join(",", addOn.Query("SELECT \"U_OITMCODE\" FROM \"@ZEDS_WEBITEMVARS\" ORDER BY \"U_OITMCODE\"")));
                addOn.Write(portal.Requests.Select(r => r.HttpMethod + " " + r.Url.PathAndQuery));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AVariantTypeWithTwoAttributesTakesProductsAsVariants()
        {
            Assert.Equal("A100;Shirt S;S;Blue|A101;Shirt M;M;Blue",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(AddProductAsVariantOfTwoAttributes), "ZPORC", "ZB2B"));
        }

        public static void AddProductAsVariantOfTwoAttributes(AddOnSession addOn)
        {
            using (StartPortal(addOn))
            {
                AddItem(addOn, "A100", "Shirt S", "S", "Blue");
                AddItem(addOn, "A101", "Shirt M", "M", "Blue");
                AddWebProduct(addOn, "1", "A100", "Shirt");
                addOn.AddRow("ZEDS_VARIANTS", "V1", "U_VARIANTNAME", "Shirt Sizes", "U_WEBTEMPLATE", "variant-grid.cshtml");
                addOn.AddRow("ZEDS_VARIANTTYPES", "V1EN", "U_VARIANTCODE", "V1", "U_Language", "en", "U_Details",
                    "{\"Attribute1\":{\"Field\":\"U_Var_Attrib_1\",\"Name\":\"Size\"},\"Attribute2\":{\"Field\":\"U_Var_Attrib_2\",\"Name\":\"Colour\"}}");

                addOn.ClickMenu("ZEDSManageProd");
                addOn.Set("edFind", "A100");
                addOn.Press("btFind");
                addOn.Form.Items.Item("grProd").UserAction(BoEventTypes.et_DOUBLE_CLICK, null, 0, "ItemCode");
                addOn.Press("opVariant");
                addOn.Set("cbVarType", "V1");
                addOn.Press("btAddVar");
                addOn.Set("txtFilter", "Shirt");
                addOn.Press("btnLoad");
                SAPbouiCOM.Item products = addOn.Form.Items.Item("grProducts");
                products.UserAction(BoEventTypes.et_CLICK, () => ((Grid)products.Specific).DataTable.SetValue("Select", 0, "Y"), 0, "Select");
                addOn.Press("btAdd");
                addOn.Write(addOn.Rows("grVarType", "ItemCode", "ItemName", "Attrib1", "Attrib2"));
                addOn.Write(addOn.Messages);
            }
        }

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
        public void APreAuthorisationSearchFindsAFailedOneAndProcessesNone()
        {
            Assert.Equal("AUTH-3|False|AUTH-3;NA",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(SearchPreAuthorisation), "ZPORC"));
        }

        public static void SearchPreAuthorisation(AddOnSession addOn)
        {
            AddBusinessPartner(addOn, "C001", "Acme Ltd");
            AddPreAuthorisation(addOn, "1", "AUTH-1", "2024-05-01 10:00:00", "Pending");
            AddPreAuthorisation(addOn, "3", "AUTH-3", "2024-04-30 09:00:00", "NA");

            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSPreAuthPaymentsSummary");
            addOn.Set("txtSearch", "AUTH-3");
            addOn.Press("btSearch");
            addOn.Write(addOn.Rows("grPreAuth", "AuthRef"));
            addOn.Write(form.Items.Item("btnProces").Enabled);
            ((Grid)form.Items.Item("grPreAuth").Specific).DataTable.SetValue("Select", 0, "Y");
            addOn.Press("btnProces");
            addOn.Write(addOn.Query("SELECT \"U_AuthRef\", \"U_ProcessingStatus\" FROM \"@ZEDS_PREAUTHPAY\" WHERE \"U_AuthRef\" = 'AUTH-3'"));
            addOn.Write(addOn.Messages);
        }

        [Fact]
        public void APreAuthorisationWithoutItsBusinessPartnerIsLeftOutOfTheList()
        {
            Assert.Equal("Found: 3 items. Page 1 of 1|AUTH-2;Acme Ltd|AUTH-1;Acme Ltd",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(ListPreAuthorisationsWithoutPartner), "ZPORC"));
        }

        public static void ListPreAuthorisationsWithoutPartner(AddOnSession addOn)
        {
            AddBusinessPartner(addOn, "C001", "Acme Ltd");
            AddPreAuthorisation(addOn, "1", "AUTH-1", "2024-05-01 10:00:00", "Pending");
            AddPreAuthorisation(addOn, "2", "AUTH-2", "2024-05-02 11:00:00", "Pending");
            AddPreAuthorisation(addOn, "3", "AUTH-3", "2024-05-03 12:00:00", "Pending");
            addOn.Query("UPDATE \"@ZEDS_PREAUTHPAY\" SET \"U_CardCode\" = 'C999' WHERE \"Code\" = '3'");

            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSPreAuthPaymentsSummary");
            addOn.Write(((StaticText)form.Items.Item("lbPaging").Specific).Caption);
            addOn.Write(addOn.Rows("grPreAuth", "AuthRef", "BPName"));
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

        [Fact]
        public void AShippingGroupEditThatFailsLeavesTheGroupsFormUnfrozen()
        {
            // Wholesale is deleted while its edit is still open, so the edit cannot find it.
            Assert.Equal("frozen False|Retail", AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(EditDeletedShippingGroup), "ZPORC"));
        }

        public static void EditDeletedShippingGroup(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_ADDEXPGRP", "1", "U_Name", "Retail");
            addOn.AddRow("ZEDS_ADDEXPGRP", "2", "U_Name", "Wholesale");
            SAPbouiCOM.Form groups = addOn.ClickMenu("B2BShippingGroups");
            groups.Items.Item("grGroups").UserAction(BoEventTypes.et_MATRIX_LINK_PRESSED, null, 1, "GroupName");
            SAPbouiCOM.Form edit = addOn.Form;
            groups.Select();
            SelectGridRow(addOn, "grGroups", 1);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("picDel");
            edit.Select();
            addOn.Set("edShortStr", "Trade");
            addOn.Press("btOK");
            addOn.Write("frozen", groups.Frozen);
            addOn.Write(addOn.Query("SELECT \"U_Name\" FROM \"@ZEDS_ADDEXPGRP\""));
        }

        [Fact]
        public void ShippingSetupInUseIsKeptAndARateWithoutFreightTypeRefused()
        {
            Assert.Equal("Unable to delete a Shipping Group that has been assigned to customers.|" +
                "There are rates associated with this zone. Please delete all zone rates before deleting the zone.|" +
                "Save changes?|Please select an Expense type.|A carrier with additional expense rates cannot be deleted.|" +
                "1;1;1;1;1",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(KeepShippingSetup), "ZPORC"));
        }

        public static void KeepShippingSetup(AddOnSession addOn)
        {
            SeedShippingMasterData(addOn);
            addOn.AddRow("ZEDS_ADDEXPGRP", "1", "U_Name", "Retail");
            addOn.AddRow("ZEDS_ADDEXPZONE", "1", "U_Name", "East", "U_Country", "US", "U_Active", "Y");
            addOn.AddRow("ZEDS_ADDEXPGRPZONE", "1", "U_GroupCode", "1", "U_ZoneCode", "1");
            addOn.AddRow("ZEDS_ADDEXPPROVIDER", "1", "U_Type", "FEDEX", "U_Active", "Y", "U_Definition", "{\"ProviderType\":\"0\"}");
            addOn.Query("INSERT INTO \"@ZEDS_ADDEXPRATE\" (\"Code\", \"Name\", \"U_Name\", \"U_Type\", \"U_Provider\") VALUES ('R1', 'R1', 'Express', '5', '1')");
            addOn.AddRow("ZEDS_ADDEXPZONERATE", "1", "U_Rate", "R1", "U_Zone", "1");
            var partner = (BusinessPartners)addOn.Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
            partner.CardCode = "C001";
            partner.CardName = "Acme Ltd";
            partner.UserFields.Fields.Item("U_zed_DfltShipGrp").Value = "1";
            Assert.Equal(0, partner.Add());

            addOn.ClickMenu("B2BShippingGroups");
            SelectGridRow(addOn, "grGroups", 0);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("picDel");
            addOn.Press("btClose");

            addOn.ClickMenu("B2BShipHandleSetup");
            SelectGridRow(addOn, "grZone", 0);
            addOn.Press("picRemZon");
            addOn.Press("picAddShp");
            addOn.Set("edRatNam", "Standard");
            addOn.Set("cbLang", "en");
            addOn.Set("cbCurr", "US Dollar");
            addOn.Set("cbType", "Shipping Factor");
            addOn.Set("cbShpMet", "Ground");
            addOn.Set("edBasAmt", "5");
            addOn.Set("edRatFct", "0.1");
            addOn.Press("btUpdate");

            addOn.ClickMenu("B2BShipRealTimeSetup");
            SelectGridRow(addOn, "grCarrier", 0);
            addOn.Press("picDel");
            addOn.Write(addOn.Messages.Where(m => !m.StartsWith("Are you sure")));
            addOn.Write(addOn.Query("SELECT (SELECT COUNT(*) FROM \"@ZEDS_ADDEXPGRP\"), (SELECT COUNT(*) FROM \"@ZEDS_ADDEXPZONE\"), " +
                "(SELECT COUNT(*) FROM \"@ZEDS_ADDEXPGRPZONE\"), (SELECT COUNT(*) FROM \"@ZEDS_ADDEXPPROVIDER\"), (SELECT COUNT(*) FROM \"@ZEDS_ADDEXPRATE\")"));
        }

        [Fact]
        public void AShippingRateOpensInItsLanguage()
        {
            Assert.Equal("en;Standard Shipping|Save changes?|en;Standard Shipping",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(EditShippingRate), "ZPORC"));
        }

        public static void EditShippingRate(AddOnSession addOn)
        {
            SeedShippingZone(addOn);
            addOn.Query("INSERT INTO \"@ZEDS_ADDEXPRATE\" (\"Code\", \"Name\", \"U_Name\", \"U_Type\", \"U_Currency\", \"U_SysShipMethod\", \"U_SysExpenseType\", \"U_Definition\") " +
                "VALUES ('R1', 'R1', 'Standard', '1', 'USD', '1', 1, '{\"Type\":0,\"Rate\":0.1,\"Unit\":\"\",\"BaseCharge\":5.0}')");
            addOn.Query("INSERT INTO \"@ZEDS_ADDEXPRATEDTL\" (\"Code\", \"LineId\", \"U_Locale\", \"U_WebDispName\") VALUES ('R1', 1, 'en', 'Standard Shipping')");
            addOn.AddRow("ZEDS_ADDEXPZONERATE", "1", "U_Rate", "R1", "U_Zone", "1");

            addOn.ClickMenu("B2BShipHandleSetup");
            SelectGridRow(addOn, "grZone", 0);
            addOn.Form.Items.Item("grMethods").UserAction(BoEventTypes.et_MATRIX_LINK_PRESSED, null, 0, "Method");
            addOn.Write(addOn.Form.DataSources.UserDataSources.Item("Lang").Value + ";" + addOn.Form.DataSources.UserDataSources.Item("WebNam").Value);
            addOn.Press("btUpdate");
            addOn.Write(addOn.Messages);
            addOn.Write(addOn.Query("SELECT \"U_Locale\", \"U_WebDispName\" FROM \"@ZEDS_ADDEXPRATEDTL\""));
        }

        [Fact]
        public void AZoneRefusedForItsEmptyNameSavesItsNewRegionOnce()
        {
            Assert.Equal("Please enter a name.|NY",
                AddOnSession.Run(typeof(WebProductsAndShippingTests), nameof(SaveZoneAfterRefusal), "ZPORC"));
        }

        public static void SaveZoneAfterRefusal(AddOnSession addOn)
        {
            SeedShippingZone(addOn);
            addOn.ClickMenu("B2BShipHandleSetup");
            addOn.Form.Items.Item("grZone").UserAction(BoEventTypes.et_MATRIX_LINK_PRESSED, null, 0, "ZoneName");
            addOn.Press("picAddReg");
            addOn.Set("cbValue", "NY");
            addOn.Press("btOK");
            addOn.Set("edZoneName", "");
            addOn.Press("btUpdate");
            addOn.Set("edZoneName", "East");
            addOn.Press("btUpdate");
            addOn.Write(addOn.Messages);
            addOn.Write(addOn.Query("SELECT \"U_Region\" FROM \"@ZEDS_ADDEXPZONEREG\""));
        }

        /// <summary>The master data, and the group Retail with its zone East (US).</summary>
        private static void SeedShippingZone(AddOnSession addOn)
        {
            SeedShippingMasterData(addOn);
            addOn.AddRow("ZEDS_ADDEXPGRP", "1", "U_Name", "Retail");
            addOn.AddRow("ZEDS_ADDEXPZONE", "1", "U_Name", "East", "U_Country", "US", "U_Active", "Y");
            addOn.AddRow("ZEDS_ADDEXPGRPZONE", "1", "U_GroupCode", "1", "U_ZoneCode", "1");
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

        /// <summary>The customer portal and the search engine on this machine, named by the portal configuration.</summary>
        private static LocalService StartPortal(AddOnSession addOn)
        {
            var portal = new LocalService(request => request.Url.PathAndQuery.Contains("TemplateMeta")
                ? "[{\"FileName\":\"product.cshtml\",\"FriendlyName\":\"Product\",\"TemplateContext\":\"Category,ProductDetails\"}]" : string.Empty);
            UserTable config = addOn.Company.UserTables.Item("ZEDS_PORTAL_CONFIG");
            Assert.True(config.GetByKey("ZCPCFG1"));
            config.UserFields.Fields.Item("U_zed_Config").Value = "<CustomerPortalConfig><CustomerPortalAddress>" + portal.Url +
                "</CustomerPortalAddress><SearchEngineServiceAddress>" + portal.Url + "</SearchEngineServiceAddress></CustomerPortalConfig>";
            Assert.Equal(0, config.Update());
            addOn.AddRow("ZEDS_LOCALES", "en", "U_LanguageName", "English", "U_IsoCode", "en-US");
            return portal;
        }

        private static void AddItem(AddOnSession addOn, string code, string name, params string[] attributes)
        {
            var item = (SAPbobsCOM.Items)addOn.Company.GetBusinessObject(BoObjectTypes.oItems);
            item.ItemCode = code;
            item.ItemName = name;
            for (int i = 0; i < attributes.Length; i++)
            {
                item.UserFields.Fields.Item("U_Var_Attrib_" + (i + 1)).Value = attributes[i];
            }
            Assert.Equal(0, item.Add());
        }

        /// <summary>A web product of the item, in English.</summary>
        private static void AddWebProduct(AddOnSession addOn, string code, string itemCode, string webName)
        {
            addOn.Query("INSERT INTO \"@ZEDS_WEBITEMS\" (\"Code\", \"Name\", \"U_ITEMCODE\", \"U_ACTIVE\", \"U_TYPE\", \"U_VARIANTTYPE\") VALUES ('" + code + "', '" + code + "', '" + itemCode + "', 'Y', '1', '')");
            addOn.Query("INSERT INTO \"@ZEDS_WEBITEMDTL\" (\"Code\", \"LineId\", \"U_LOCALECODE\", \"U_WEBNAME\", \"U_WEBDESCRIPTION\", \"U_PRIMEIMAGE\", \"U_THUMBNAILIMAGE\", " +
                "\"U_ADDITIONALMEDIA\", \"U_TEMPLATE\") VALUES ('" + code + "', 1, 'en', '" + webName + "', '', '', '', '', 'product.cshtml')");
        }

        /// <summary>A variant type whose English attributes are the items' size and colour.</summary>
        private static void AddVariantType(AddOnSession addOn, string code, string name)
        {
            addOn.AddRow("ZEDS_VARIANTS", code, "U_VARIANTNAME", name, "U_WEBTEMPLATE", "variant-grid.cshtml");
            addOn.AddRow("ZEDS_VARIANTTYPES", code + "EN", "U_VARIANTCODE", code, "U_Language", "en", "U_Details",
                "{\"Attribute1\":{\"Field\":\"U_Var_Attrib_1\",\"Name\":\"Size\"},\"Attribute2\":{\"Field\":\"U_Var_Attrib_2\",\"Name\":\"Colour\"}," +
                "\"Attribute3\":{\"Field\":\"\",\"Name\":\"\"},\"Attribute4\":{\"Field\":\"\",\"Name\":\"\"}}");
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
    }
}
