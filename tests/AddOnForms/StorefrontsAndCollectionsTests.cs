using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SAPbouiCOM;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's B2B forms through its menus: the B2B setup, store fronts with
    /// their design presets, collections with their smart filters and products, and the portals'
    /// additional fields. The customer portal the forms call (its template list and configuration
    /// reset) is a loopback stand-in (Portal); the catalogue search is the suite's search engine
    /// (005) started on this machine.
    /// </summary>
    public class StorefrontsAndCollectionsTests
    {
        [Fact]
        public void B2BSetupSavesTheStoreDefaults()
        {
            Assert.Equal("form ZEDS_B2BSetup B2B Setup|store fronts SF1|layouts search.liquid|mode 1|" +
                "SF1 GRP1 search.liquid product.liquid|reopened SF1",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(B2BSetup), "ZB2B", "ZPORC"));
        }

        public static void B2BSetup(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store");
                addOn.AddRow("ZEDS_ADDEXPGRP", "GRP1", "U_Name", "Ground");
                Form form = addOn.ClickMenu("B2BGlobalConfig");
                addOn.Write("form", form.TypeEx, form.Title);
                addOn.Write("store fronts", Values(form, "StoreCbo"));
                addOn.Write("layouts", Values(form, "SrchLayCbo"));
                addOn.Set("StoreCbo", "SF1");
                addOn.Set("ShipGrpCbo", "GRP1");
                addOn.Set("SrchLayCbo", "search.liquid");
                addOn.Set("PDTplCbo", "product.liquid");
                addOn.Press("1");
                addOn.Write("mode", (int)form.Mode);
                B2BConfig config = B2BConfig.Deserialize(addOn.Query("SELECT \"U_zed_Config\" FROM \"@ZEDS_PORTAL_CONFIG\" WHERE \"Code\" = 'ZB2BCFG1'").Single());
                addOn.Write(config.DefaultStoreFront, config.DefaultShippingGroup, config.DefaultSearchResultsLayout, config.DefaultProductDetailsTemplate);
                form.Close();
                addOn.Write("reopened", ((ComboBox)addOn.ClickMenu("B2BGlobalConfig").Items.Item("StoreCbo").Specific).Value);
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AStoreFrontIsAddedWithANewDesignPresetAndAssignedToACustomer()
        {
            Assert.Equal("form ZEDS_WEBSTORE Add Store Front|preset ZEDS_DesignPresets Blue|combo Blue|" +
                "saved 00000001 Main Store|00000001;Main Store;Blue|00000001;ZLOC0001|00000001;search.liquid|00000001;product.liquid|" +
                "1;00000001;Main Store;1|There are no labels configured for any language.|Please add new labels by clicking the add button.",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFront), "ZB2B", "ZPORC"));
        }

        public static void StoreFront(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.Press("btnAdd");
                Form store = addOn.Form;
                addOn.Write("form", store.TypeEx, store.Title);
                addOn.Set("NameTxt", "Main Store");
                addOn.Set("DesPresCbo", "New");
                Form preset = addOn.Form;
                addOn.Set("txtPreNam", "Blue");
                addOn.Set("txtPreset", "{\"primaryColor\": \"#003399\"}");
                addOn.Press("1");
                addOn.Write("preset", preset.TypeEx, string.Join(",", addOn.Query("SELECT \"U_Name\" FROM \"@ZEDS_WEBSTOREPRE\"")));
                preset.Close();
                addOn.Write("combo", ((ComboBox)store.Items.Item("DesPresCbo").Specific).Value);
                addOn.Press("1");
                addOn.Write("saved", ((EditText)store.Items.Item("CodeTxt").Specific).Value, ((EditText)store.Items.Item("NameTxt").Specific).Value);
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_Name\", \"U_DesignPreset\" FROM \"@ZEDS_WEBSTORE\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_LOCALECODE\" FROM \"@ZEDS_WEBSTORELABELS\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_Name\" FROM \"@ZEDS_WEBSTORETEMPLT\" ORDER BY \"LineId\""));
                Customer(addOn, "C100", "00000001");
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.Write(addOn.Rows("mxStore", "#", "Code", "StoreFts", "NumCusts"));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AStoreFrontAddedWithATypedCodeIsReopenedByThatCode()
        {
            Assert.Equal("saved Edit Add Store Front SF2 Main Store|SF1;Outlet|SF2;Main Store",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFrontTypedCode), "ZB2B", "ZPORC"));
        }

        public static void StoreFrontTypedCode(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Outlet");
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.Press("btnAdd");
                Form store = addOn.Form;
                addOn.Set("CodeTxt", "SF2");
                addOn.Set("NameTxt", "Main Store");
                addOn.Press("1");
                addOn.Write("saved", store.Title, ((EditText)store.Items.Item("CodeTxt").Specific).Value, ((EditText)store.Items.Item("NameTxt").Specific).Value);
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_Name\" FROM \"@ZEDS_WEBSTORE\" ORDER BY \"Code\""));
            }
        }

        [Fact]
        public void AStoreFrontWithoutLabelsGetsTheDefaultsUnderTheFirstLanguageWhenNoneIsEnglish()
        {
            Assert.Equal("language ZLOC0001",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFrontDefaultLabels), "ZB2B", "ZPORC"));
        }

        public static void StoreFrontDefaultLabels(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.Query("UPDATE \"@ZEDS_LOCALES\" SET \"U_IsoCode\" = 'fr', \"U_LanguageName\" = 'French'");
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store");
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.ClickCell("mxStore", "Code", 1, BoCellClickType.ct_Linked);
                addOn.Write("language", ((ComboBox)addOn.Form.Items.Item("cbLoc").Specific).Value);
            }
        }

        [Fact]
        public void AStoreFrontIsRenamedAndGivenAProductFilter()
        {
            // The filter field is shown by the search engine's friendly name and kept by its field name.
            Assert.Equal("form ZEDS_WEBSTORE Edit Store Front 1 Main Store|form ZEDS_AddCollectionFilter Item Code;Item Name|" +
                "filters 2 Item Name;contains;oak|saved 1|SF1;Main Store EU;ALL|SF1;1;ItemName;contains;oak|" +
                "list SF1;Main Store EU|reopened Item Name;contains;oak|There are no labels configured for any language.|Please add new labels by clicking the add button.",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFrontFilter), "ZB2B", "ZPORC"));
        }

        public static void StoreFrontFilter(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store", "U_FilterMatch", "ALL");
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.ClickCell("mxStore", "Code", 1, BoCellClickType.ct_Linked);
                Form store = addOn.Form;
                addOn.Write("form", store.TypeEx, store.Title, (int)store.Mode, ((EditText)store.Items.Item("NameTxt").Specific).Value);
                addOn.Press("AddPFBtn");
                addOn.Write("form", addOn.Form.TypeEx, Values(addOn.Form, "cbField"));
                addOn.Set("cbField", "Item Name");
                addOn.Set("cbCond", "contains");
                addOn.Set("cbValue", "oak");
                addOn.Press("btOK");
                addOn.Write("filters", (int)store.Mode, string.Join(",", addOn.Rows("ProdFMtx", "Field", "Condition", "Value")));
                addOn.Set("NameTxt", "Main Store EU");
                addOn.Press("1");
                addOn.Write("saved", (int)store.Mode);
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_Name\", \"U_FilterMatch\" FROM \"@ZEDS_WEBSTORE\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"LineId\", \"U_Field\", \"U_Condition\", \"U_Value\" FROM \"@ZEDS_WEBSTOREPFLTR\""));
                store.Close();
                addOn.Write("list", string.Join(",", addOn.Rows("mxStore", "Code", "StoreFts")));
                addOn.ClickCell("mxStore", "Code", 1, BoCellClickType.ct_Linked);
                addOn.Write("reopened", string.Join(",", addOn.Rows("ProdFMtx", "Field", "Condition", "Value")));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void StoreFrontsAreReordered()
        {
            // Online goes up twice, then Main Store down once.
            Assert.Equal("SF3,SF2,SF1 SF3,SF2,SF1|reopened SF3,SF2,SF1",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFrontOrder), "ZB2B", "ZPORC"));
        }

        public static void StoreFrontOrder(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store", "U_SortOrder", "0");
                addOn.AddRow("ZEDS_WEBSTORE", "SF2", "U_Name", "Outlet", "U_SortOrder", "1");
                addOn.AddRow("ZEDS_WEBSTORE", "SF3", "U_Name", "Online", "U_SortOrder", "2");
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.ClickCell("mxStore", "StoreFts", 3);
                addOn.Press("btnUp");
                addOn.Press("btnUp");
                addOn.ClickCell("mxStore", "StoreFts", 2);
                addOn.Press("btnDown");
                addOn.Write(string.Join(",", addOn.Rows("mxStore", "Code")), string.Join(",", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_WEBSTORE\" ORDER BY \"U_SortOrder\"")));
                addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.Write("reopened", string.Join(",", addOn.Rows("mxStore", "Code")));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AStoreFrontOrPresetInUseIsNotDeleted()
        {
            // Outlet has a customer and a collection, Main Store is the default: only Online goes.
            Assert.Equal("default Main Store|form ZEDS_StoreFrontAssignments C100;Customer C100 Chairs;Chairs|" +
                "preset ZEDS_DesignPresets The selected preset cannot be deleted as it is associated with a store front.|" +
                "presets Blue ;Blue;New|store fronts SF1,SF2 SF1,SF2|" +
                "Unable to delete store front.|| This store front is assigned as the default. Change the 'Default Store Front' on the Manage Store Fronts screen to proceed.|" +
                "There are no labels configured for any language.|Please add new labels by clicking the add button.|" +
                "Are you sure you want remove this preset?|Are you sure you want remove the selected store front?",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(StoreFrontDeletion), "ZB2B", "ZPORC"));
        }

        public static void StoreFrontDeletion(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.Query("UPDATE \"@ZEDS_PORTAL_CONFIG\" SET \"U_zed_Config\" = '" + B2BConfig.Serialize(new B2BConfig { DefaultStoreFront = "SF1" }).Replace("'", "''") + "' WHERE \"Code\" = 'ZB2BCFG1'");
                addOn.AddRow("ZEDS_WEBSTOREPRE", "1", "U_Name", "Blue", "U_DesignPreset", "\"{}\"");
                addOn.AddRow("ZEDS_WEBSTOREPRE", "2", "U_Name", "Red", "U_DesignPreset", "\"{}\"");
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store", "U_SortOrder", "0");
                addOn.AddRow("ZEDS_WEBSTORE", "SF2", "U_Name", "Outlet", "U_SortOrder", "1", "U_DesignPreset", "Blue");
                addOn.AddRow("ZEDS_WEBSTORE", "SF3", "U_Name", "Online", "U_SortOrder", "2");
                Customer(addOn, "C100", "SF2");
                addOn.Query("INSERT INTO \"@ZEDS_PORCOLL\" (\"Code\", \"Name\", \"U_TYPE\", \"U_ACTIVE\") VALUES ('Chairs', 'Chairs', 'S', 'Y')");
                addOn.Query("INSERT INTO \"@ZEDS_PORCOLSTORE\" (\"Code\", \"LineId\", \"U_STOREFRONTID\", \"U_NAME\") VALUES ('Chairs', 1, 'SF2', 'Outlet')");
                Form manage = addOn.ClickMenu("ZEDSManageStoreFronts");
                addOn.Write("default", ((StaticText)manage.Items.Item("lblDefVal").Specific).Caption);
                addOn.ClickCell("mxStore", "StoreFts", 2);
                addOn.Press("btnDelete");
                Form assignments = addOn.Form;
                addOn.Write("form", assignments.TypeEx, string.Join(",", addOn.Rows("Item_8", "CardCode", "CustName")), string.Join(",", addOn.Rows("Item_9", "Code", "Name")));
                addOn.Press("btnClose");
                addOn.ClickCell("mxStore", "StoreFts", 1);
                addOn.Press("btnDelete");
                // The preset of another store front is not deleted; an unused one is.
                addOn.ClickCell("mxStore", "Code", 3, BoCellClickType.ct_Linked);
                addOn.Set("DesPresCbo", "Blue");
                addOn.Press("DesPresLnk");
                addOn.Press("btnDelete");
                addOn.Write("preset", addOn.Form.TypeEx, addOn.Application.StatusBar.Text);
                addOn.Form.Close();
                addOn.Set("DesPresCbo", "Red");
                addOn.Press("DesPresLnk");
                addOn.Application.MessageBoxAnswers.Enqueue(1);
                addOn.Press("btnDelete");
                addOn.Write("presets", string.Join(",", addOn.Query("SELECT \"U_Name\" FROM \"@ZEDS_WEBSTOREPRE\"")), Values(addOn.Form, "DesPresCbo"));
                addOn.Form.Close();
                manage.Select();
                addOn.ClickCell("mxStore", "StoreFts", 3);
                addOn.Application.MessageBoxAnswers.Enqueue(1);
                addOn.Press("btnDelete");
                addOn.Write("store fronts", string.Join(",", addOn.Rows("mxStore", "Code")), string.Join(",", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_WEBSTORE\"")));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void ASmartCollectionListsTheProductsItsFilterMatches()
        {
            Assert.Equal("form ZEDS_CollectionDetails Add Collection Details|filters Item Name;starts with;chair|" +
                "Chairs;S;Y|Chairs;ZLOC0001;All chairs;search.liquid|Chairs;ItemName;starts with;chair;Any|" +
                "form ZEDS_SmartFilterResults 2 items found.|A100;Red chair, beech;English|A200;Blue chair, pine;English|" +
                "collections Chairs;Smart;Y",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(SmartCollection), "ZB2B", "ZPORC"));
        }

        public static void SmartCollection(AddOnSession addOn)
        {
            using (Portal portal = Portal.Configure(addOn))
            {
                Company(addOn);
                portal.Index("A100", "Red Chair", "Red chair, beech");
                portal.Index("A200", "Blue Chair", "Blue chair, pine");
                portal.Index("B300", "Oak Table", "Oak table");
                Form manage = addOn.ClickMenu("ZEDSManageColl");
                manage.Items.Item("picAdd").Click();
                Form details = addOn.Form;
                addOn.Write("form", details.TypeEx, details.Title);
                addOn.Set("edColName", "Chairs");
                addOn.Set("cbLang", "ZLOC0001");
                addOn.Set("edWebName", "All chairs");
                addOn.Set("cbTempl", "search.liquid");
                addOn.Press("ColTypFld");
                details.Items.Item("picAddFlt").Click();
                addOn.Set("cbField", "Item Name");
                addOn.Set("cbCond", "starts with");
                addOn.Set("cbValue", "chair");
                addOn.Press("btOK");
                addOn.Write("filters", string.Join(",", addOn.Rows("grFilters", "Field", "Condition", "Value")));
                addOn.Press("1");
                addOn.Write(addOn.Query("SELECT \"Name\", \"U_TYPE\", \"U_ACTIVE\" FROM \"@ZEDS_PORCOLL\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_LANGUAGE\", \"U_WEBNAME\", \"U_DISPTEMPLATE\" FROM \"@ZEDS_PORCOLDET\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_FIELDNAME\", \"U_CONDITION\", \"U_VALUE\", \"U_MATCHTYPE\" FROM \"@ZEDS_PORCOLFILT\""));
                addOn.Press("btVwProds");
                addOn.Write("form", addOn.Form.TypeEx, ((StaticText)addOn.Form.Items.Item("stResCount").Specific).Caption);
                addOn.Write(addOn.Rows("grResults", "ItemCode", "WebName", "Language"));
                addOn.Form.Close();
                details.Close();
                addOn.Write("collections", string.Join(",", addOn.Rows("grColl", "Collect", "Type", "Active")));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void CollectionsAreUniqueAndOneInUseIsNotDeleted()
        {
            // A filter needs a value; a second "Chairs" is refused; Chairs is Main Store's search
            // results collection, so only Tables is deleted.
            Assert.Equal("filter ZEDS_AddCollectionFilter|collections 3 Chairs,Tables|left Chairs Chairs|" +
                "Please select a filter value.|Collection name already exsits please enter another name.|" +
                "This search collection is currently assigned to at least one Store Front. Remove this search collection from all Store Fronts before deleting the search collection.|" +
                "Are you sure you want to delete this collection?",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(CollectionRules), "ZB2B", "ZPORC"));
        }

        public static void CollectionRules(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                addOn.Query("INSERT INTO \"@ZEDS_PORCOLL\" (\"Code\", \"Name\", \"U_TYPE\", \"U_ACTIVE\") VALUES ('Chairs', 'Chairs', 'S', 'Y')");
                addOn.Query("INSERT INTO \"@ZEDS_PORCOLL\" (\"Code\", \"Name\", \"U_TYPE\", \"U_ACTIVE\") VALUES ('Tables', 'Tables', 'M', 'Y')");
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store", "U_SearchColl", "Chairs");
                Form manage = addOn.ClickMenu("ZEDSManageColl");
                manage.Items.Item("picAdd").Click();
                Form details = addOn.Form;
                addOn.Set("edColName", "Chairs");
                addOn.Set("cbLang", "ZLOC0001");
                addOn.Set("edWebName", "More chairs");
                addOn.Set("cbTempl", "search.liquid");
                details.Items.Item("picAddFlt").Click();
                addOn.Set("cbField", "Item Name");
                addOn.Set("cbCond", "=");
                addOn.Press("btOK");
                addOn.Write("filter", addOn.Form.TypeEx);
                addOn.Form.Close();
                addOn.Press("1");
                addOn.Write("collections", (int)details.Mode, string.Join(",", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_PORCOLL\"")));
                details.Close();
                var grid = (Grid)manage.Items.Item("grColl").Specific;
                foreach (int row in new[] { 0, 1 })
                {
                    grid.Rows.SelectedRows.Clear();
                    grid.Rows.SelectedRows.Add(row);
                    manage.Items.Item("picDelete").Click();
                }
                addOn.Write("left", string.Join(",", addOn.Rows("grColl", "Collect")), string.Join(",", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_PORCOLL\"")));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AManualCollectionListsTheProductsAddedForTheStoreFrontsChosen()
        {
            Assert.Equal("form ZEDS_AddProductToCollection Add Products|" +
                "N;WP1;Red chair, beech;A100;Red Chair;Furniture;Nordic Wood|N;WP2;Blue chair, pine;A200;Blue Chair;Furniture;Nordic Wood|" +
                "products WP2;Blue chair, pine|form BRASANIX_AssignStoreFronts Y;Main Store;SF1,Y;Outlet;SF2|store fronts Main Store|" +
                "saved WP2;Blue chair, pine|Featured;M|Featured;SF1;Main Store|Featured;WP2|reopened Edit Collection Details WP2;Blue chair, pine Main Store|" +
                "lnkEdImg Customer Portal File Browser|lnkEdDesc Customer Portal HTML Editor",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(ManualCollection), "ZB2B", "ZPORC"));
        }

        public static void ManualCollection(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                Company(addOn);
                Products(addOn);
                addOn.AddRow("ZEDS_WEBSTORE", "SF1", "U_Name", "Main Store");
                addOn.AddRow("ZEDS_WEBSTORE", "SF2", "U_Name", "Outlet");
                Form manage = addOn.ClickMenu("ZEDSManageColl");
                manage.Items.Item("picAdd").Click();
                Form details = addOn.Form;
                addOn.Set("edColName", "Featured");
                addOn.Set("cbLang", "ZLOC0001");
                addOn.Set("edWebName", "Featured products");
                addOn.Set("cbTempl", "search.liquid");
                addOn.Press("ColTypFld");
                addOn.Press("optManual");
                details.Items.Item("picAddPro").Click();
                Form add = addOn.Form;
                addOn.Write("form", add.TypeEx, add.Title);
                addOn.Set("txtFilter", "chair");
                addOn.Press("btnLoad");
                addOn.Write(addOn.Rows("grProducts", "Select", "ProductCode", "ProductName", "ItemCode", "ItemName", "ItemGroup", "Manufacturer"));
                var grid = (Grid)add.Items.Item("grProducts").Specific;
                grid.DataTable.SetValue("Select", 1, "Y");
                add.Items.Item("grProducts").UserAction(BoEventTypes.et_CLICK, null, 1, "Select");
                addOn.Press("btAdd");
                addOn.Write("products", string.Join(",", addOn.Rows("grProduct", "ProductCode", "ProductName")));
                details.Items.Item("lnkStoreF").Click();
                Form stores = addOn.Form;
                addOn.Write("form", stores.TypeEx, string.Join(",", addOn.Rows("1", "Check", "StoreFront", "StoreId")));
                ((Grid)stores.Items.Item("1").Specific).DataTable.SetValue("Check", 1, "N");
                addOn.Press("btOK");
                addOn.Write("store fronts", ((EditText)details.Items.Item("edStoreF").Specific).Value);
                addOn.Press("1");
                addOn.Write("saved", string.Join(",", addOn.Rows("grProduct", "ProductCode", "ProductName")));
                addOn.Write(addOn.Query("SELECT \"Name\", \"U_TYPE\" FROM \"@ZEDS_PORCOLL\""));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_STOREFRONTID\", \"U_NAME\" FROM \"@ZEDS_PORCOLSTORE\""));
                addOn.Write(addOn.Query("SELECT \"U_COLLECTIONCODE\", \"U_PRODUCTCODE\" FROM \"@ZEDS_PORCOLPROD\""));
                details.Close();
                manage.Items.Item("grColl").UserAction(BoEventTypes.et_MATRIX_LINK_PRESSED, null, 0, "Collect");
                addOn.Write("reopened", addOn.Form.Title, string.Join(",", addOn.Rows("grProduct", "ProductCode", "ProductName")),
                    ((EditText)addOn.Form.Items.Item("edStoreF").Specific).Value);
                addOn.Write(addOn.Messages);
                // The image's link opens the file browser, the description's the HTML editor.
                foreach (string link in new[] { "lnkEdImg", "lnkEdDesc" })
                {
                    addOn.Press(link);
                    addOn.Write(link, addOn.Form.Title);
                    addOn.Form.Close();
                }
            }
        }

        /// <summary>Items, their groups and makers, and the web products made of them (English web names).</summary>
        private static void Products(AddOnSession addOn)
        {
            addOn.Query("CREATE TABLE \"OITB\" (\"ItmsGrpCod\" INTEGER, \"ItmsGrpNam\" TEXT)");
            addOn.Query("INSERT INTO \"OITB\" VALUES (100, 'Furniture')");
            addOn.Query("CREATE TABLE \"OMRC\" (\"FirmCode\" INTEGER, \"FirmName\" TEXT)");
            addOn.Query("INSERT INTO \"OMRC\" VALUES (1, 'Nordic Wood')");
            foreach (string[] item in new[] { new[] { "A100", "Red Chair", "WP1", "Red chair, beech" }, new[] { "A200", "Blue Chair", "WP2", "Blue chair, pine" }, new[] { "B300", "Oak Table", "WP3", "Oak table" } })
            {
                var entry = (SAPbobsCOM.Items)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                entry.ItemCode = item[0];
                entry.ItemName = item[1];
                Assert.Equal(0, entry.Add());
                addOn.Query("INSERT INTO \"@ZEDS_WEBITEMS\" (\"Code\", \"Name\", \"U_ITEMCODE\", \"U_ACTIVE\") VALUES ('" + item[2] + "', '" + item[2] + "', '" + item[0] + "', 'Y')");
                addOn.Query("INSERT INTO \"@ZEDS_WEBITEMDTL\" (\"Code\", \"LineId\", \"U_LOCALECODE\", \"U_WEBNAME\") VALUES ('" + item[2] + "', 1, 'ZLOC0001', '" + item[3] + "')");
            }
            addOn.Query("ALTER TABLE \"OITM\" ADD COLUMN \"ItmsGrpCod\" INTEGER");
            addOn.Query("ALTER TABLE \"OITM\" ADD COLUMN \"FirmCode\" INTEGER");
            addOn.Query("UPDATE \"OITM\" SET \"ItmsGrpCod\" = 100, \"FirmCode\" = 1");
        }

        [Fact]
        public void AdditionalFieldsAreAddedToAPortalPageInOrder()
        {
            // Each field saved has the customer portal reload its configuration (the third too).
            Assert.Equal("form ZEDS_ManageAdditionalFields Manage Additional Fields ;ZPORC|pages ;CPSO|" +
                "form ZEDS_PortalsAdditionalFields Add Portals Additional Field ;U_DelivNote;U_Project2;U_Dock|saved 1|" +
                "form ZEDS_PortalsAdditionalFields Add Portals Additional Field ;U_Project2;U_Dock|saved 1|" +
                "form ZEDS_PortalsAdditionalFields Add Portals Additional Field ;U_Dock|saved 1|" +
                "00000001;U_DelivNote;Delivery note;Y;1|00000002;U_Project2;Project;Y;2|00000003;U_Dock;Dock;Y;3|" +
                "moved up U_Project2;1,U_DelivNote;2,U_Dock;3|00000002;CPSO;U_Project2;Project;UDF;Y;1|00000001;CPSO;U_DelivNote;Delivery note;UDF;Y;2|" +
                "00000003;CPSO;U_Dock;Dock;UDF;Y;3|" +
                "Site configuration successfully refreshed.|Site configuration successfully refreshed.|Site configuration successfully refreshed.",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(AdditionalFields), "ZPORC"));
        }

        public static void AdditionalFields(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                addOn.AddRow("ZEDS_ADDFIELDSCTX", "CPSO", "U_ApplicationID", "ZPORC", "U_PageName", "Sales Order", "U_B1TableName", "ORDR", "U_ObjectType", "17");
                UserField(addOn, "ORDR", "DelivNote", "Delivery Note");
                UserField(addOn, "ORDR", "Project2", "Second Project");
                UserField(addOn, "ORDR", "Dock", "Dock");
                Form manage = addOn.ClickMenu("ZEDSB1ManageAdditionalFields");
                addOn.Write("form", manage.TypeEx, manage.Title, Values(manage, "cmbPortal"));
                addOn.Set("cmbPortal", "ZPORC");
                addOn.Write("pages", Values(manage, "cmbPage"));
                addOn.Set("cmbPage", "CPSO");
                foreach (string[] field in new[] { new[] { "U_DelivNote", "Delivery note" }, new[] { "U_Project2", "Project" }, new[] { "U_Dock", "Dock" } })
                {
                    addOn.Press("AddCBtn");
                    Form edit = addOn.Form;
                    addOn.Write("form", edit.TypeEx, edit.Title, Values(edit, "cmbFName"));
                    addOn.Set("txtLabel", field[1]);
                    addOn.Set("cmbFName", field[0]);
                    addOn.Set("chkActive", "Y");
                    addOn.Press("1");
                    addOn.Write("saved", (int)edit.Mode);
                    edit.Close();
                }
                addOn.Write(addOn.Rows("FieldsMtx", "Code", "Name", "Label", "Active", "Order"));
                addOn.ClickCell("FieldsMtx", "Name", 2);
                addOn.Press("UpCBtn");
                addOn.Write("moved up", string.Join(",", addOn.Rows("FieldsMtx", "Name", "Order")));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_ConsumerContext\", \"U_Name\", \"U_Label\", \"U_FieldType\", \"U_IsActive\", \"U_SortOrder\" FROM \"@ZEDS_ADDFIELDSMETA\" ORDER BY \"U_SortOrder\""));
                addOn.Write(addOn.Messages);
            }
        }

        [Fact]
        public void AnAdditionalFieldIsEditedAndRemoved()
        {
            Assert.Equal("form Update Portals Additional Field 1 U_DelivNote Delivery note|saved 1|" +
                "00000001;U_DelivNote;Delivery instructions|00000001;U_DelivNote;Delivery instructions;Y;1|" +
                "Site configuration successfully refreshed.|Are you sure you want remove the Additional Field?",
                AddOnSession.Run(typeof(StorefrontsAndCollectionsTests), nameof(AdditionalFieldChanges), "ZPORC"));
        }

        public static void AdditionalFieldChanges(AddOnSession addOn)
        {
            using (Portal.Configure(addOn))
            {
                addOn.AddRow("ZEDS_ADDFIELDSCTX", "CPSO", "U_ApplicationID", "ZPORC", "U_PageName", "Sales Order", "U_B1TableName", "ORDR", "U_ObjectType", "17");
                UserField(addOn, "ORDR", "DelivNote", "Delivery Note");
                UserField(addOn, "ORDR", "Project2", "Second Project");
                addOn.AddRow("ZEDS_ADDFIELDSMETA", "00000001", "U_ConsumerContext", "CPSO", "U_Name", "U_DelivNote", "U_Label", "Delivery note", "U_Type", "Text",
                    "U_FieldType", "UDF", "U_IsActive", "Y", "U_IsRequired", "N", "U_UseQueryForChoices", "N", "U_UseQueryForDefault", "N", "U_SortOrder", "1");
                addOn.AddRow("ZEDS_ADDFIELDSMETA", "00000002", "U_ConsumerContext", "CPSO", "U_Name", "U_Project2", "U_Label", "Project", "U_Type", "Text",
                    "U_FieldType", "UDF", "U_IsActive", "Y", "U_IsRequired", "N", "U_UseQueryForChoices", "N", "U_UseQueryForDefault", "N", "U_SortOrder", "2");
                Form manage = addOn.ClickMenu("ZEDSB1ManageAdditionalFields");
                addOn.Set("cmbPortal", "ZPORC");
                addOn.Set("cmbPage", "CPSO");
                addOn.ClickCell("FieldsMtx", "Code", 1, BoCellClickType.ct_Linked);
                Form edit = addOn.Form;
                addOn.Write("form", edit.Title, (int)edit.Mode, ((ComboBox)edit.Items.Item("cmbFName").Specific).Value, ((EditText)edit.Items.Item("txtLabel").Specific).Value);
                addOn.Set("txtLabel", "Delivery instructions");
                addOn.Set("chkIsReq", "Y");
                addOn.Press("1");
                addOn.Write("saved", (int)edit.Mode);
                edit.Close();
                addOn.ClickCell("FieldsMtx", "Name", 2);
                addOn.Application.MessageBoxAnswers.Enqueue(1);
                addOn.Press("DelCBtn");
                addOn.Write(addOn.Rows("FieldsMtx", "Code", "Name", "Label"));
                addOn.Write(addOn.Query("SELECT \"Code\", \"U_Name\", \"U_Label\", \"U_IsRequired\", \"U_SortOrder\" FROM \"@ZEDS_ADDFIELDSMETA\""));
                addOn.Write(addOn.Messages);
            }
        }

        private static void UserField(AddOnSession addOn, string table, string name, string description)
        {
            var field = (SAPbobsCOM.UserFieldsMD)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
            field.TableName = table;
            field.Name = name;
            field.Description = description;
            field.EditSize = 50;
            Assert.Equal(0, field.Add());
        }

        /// <summary>The company's English locale, warehouse and B2B settings the store forms read.</summary>
        private static void Company(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_LOCALES", "ZLOC0001", "U_IsoCode", "en", "U_LanguageName", "English", "U_B1Language", "3");
            addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZB2BCFG1", "U_zed_Config", B2BConfig.Serialize(new B2BConfig()));
            addOn.Query("CREATE TABLE \"OWHS\" (\"WhsCode\" TEXT, \"WhsName\" TEXT)");
            addOn.Query("INSERT INTO \"OWHS\" VALUES ('01', 'General Warehouse')");
        }

        /// <summary>A customer whose default store front is the one given (its business partner field).</summary>
        private static void Customer(AddOnSession addOn, string cardCode, string storeFront)
        {
            var partner = (SAPbobsCOM.BusinessPartners)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oBusinessPartners);
            partner.CardCode = cardCode;
            partner.CardName = "Customer " + cardCode;
            partner.UserFields.Fields.Item("U_zed_DfltStoreFront").Value = storeFront;
            Assert.Equal(0, partner.Add());
        }

        private static string Values(Form form, string combo)
        {
            return string.Join(";", ((ComboBox)form.Items.Item(combo).Specific).ValidValues.Cast<ValidValue>().Select(v => v.Value));
        }

        /// <summary>
        /// The customer portal the forms call: its template list (api/TemplateMeta) and its
        /// configuration reset (ResetConfig.ashx), on a loopback port named by the company's
        /// customer portal configuration (row ZCPCFG1), with the search engine beside it.
        /// </summary>
        private sealed class Portal : IDisposable
        {
            private static readonly string[] Templates =
            {
                "{\"FileName\":\"home.liquid\",\"FriendlyName\":\"Home\",\"TemplateContext\":\"Welcome\",\"TemplateFieldMeta\":[{\"FieldName\":\"banner\",\"DisplayName\":\"Banner\",\"DataType\":2,\"ValidValues\":[]}]}",
                "{\"FileName\":\"search.liquid\",\"FriendlyName\":\"Search\",\"TemplateContext\":\"Search,Collection\",\"TemplateFieldMeta\":[]}",
                "{\"FileName\":\"product.liquid\",\"FriendlyName\":\"Product\",\"TemplateContext\":\"ProductDetails,Products\",\"TemplateFieldMeta\":[{\"FieldName\":\"columns\",\"DisplayName\":\"Columns\",\"DataType\":1,\"ValidValues\":[]}]}",
                "{\"FileName\":\"cart.liquid\",\"FriendlyName\":\"Cart\",\"TemplateContext\":\"Cart\",\"TemplateFieldMeta\":[]}",
            };

            private readonly LocalService service = new LocalService(Answer);
            private readonly Process searchEngine;
            private readonly string folder;

            private Portal(string engineAddress)
            {
                folder = Path.Combine(Path.GetTempPath(), "searchengine-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                string bin = Path.GetDirectoryName(new Uri(typeof(Portal).Assembly.CodeBase).LocalPath);
                string engine = Directory.GetFiles(Path.Combine(bin, "..", "..", "..", "..", "005_B1SearchEngine", "bin"), "B1SearchEngine.dll", SearchOption.AllDirectories).First();
                File.Copy(Path.Combine(Path.GetDirectoryName(engine), "IndexConfig.json"), Path.Combine(folder, "IndexConfig.json"));
                searchEngine = Process.Start(new ProcessStartInfo("dotnet", "\"" + engine + "\" --urls " + engineAddress)
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                });
                searchEngine.BeginOutputReadLine();
                searchEngine.BeginErrorReadLine();
                // The search engine ends with the script, however the script ends.
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Stop();
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => Stop();
                for (int i = 0; i < 100 && Get(engineAddress + "/api/items/indexdetails") == null; i++)
                {
                    Thread.Sleep(200);
                }
                EngineAddress = engineAddress;
            }

            public string EngineAddress { get; private set; }

            /// <summary>The company's customer portal configuration pointing at a new portal and search engine.</summary>
            public static Portal Configure(AddOnSession addOn)
            {
                var portal = new Portal("http://127.0.0.1:" + LocalService.FreePort());
                addOn.Query("DELETE FROM \"@ZEDS_PORTAL_CONFIG\" WHERE \"Code\" = 'ZCPCFG1'");
                addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZCPCFG1", "U_zed_Config", BaseConfig<CustomerPortalConfig>.Serialize(
                    new CustomerPortalConfig { CustomerPortalAddress = portal.service.Url.TrimEnd('/'), SearchEngineServiceAddress = portal.EngineAddress + "/" }));
                return portal;
            }

            /// <summary>Adds a web product to the search engine's catalogue: its item, name, and web name in English.</summary>
            public void Index(string itemCode, string itemName, string webName)
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(EngineAddress + "/api/items", "{\"ItemCode\":\"" + itemCode + "\",\"ItemName\":\"" + itemName + "\",\"ItemName1\":\"" + webName + "\",\"LocaleCode\":\"ZLOC0001\"}");
                }
            }

            private static string Get(string url)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        return client.DownloadString(url);
                    }
                }
                catch (WebException)
                {
                    return null;
                }
            }

            private static string Answer(LocalRequest request)
            {
                string path = request.Url.AbsolutePath;
                request.ContentType = "application/json";
                return path.EndsWith("/ResetConfig.ashx") ? "OK"
                    : path.EndsWith("/GetAllTemplateMeta") ? "[" + string.Join(",", Templates) + "]"
                    : path.EndsWith("/GetTemplateMeta") ? Templates.FirstOrDefault(t => t.Contains("\"FileName\":\"" + System.Web.HttpUtility.ParseQueryString(request.Url.Query)["id"] + "\""))
                    : null;
            }

            public void Dispose()
            {
                service.Dispose();
                Stop();
                Directory.Delete(folder, true);
            }

            private void Stop()
            {
                if (!searchEngine.HasExited)
                {
                    searchEngine.Kill();
                    searchEngine.WaitForExit(5000);
                }
            }
        }
    }
}
