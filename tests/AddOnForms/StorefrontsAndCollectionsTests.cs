using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SAPbouiCOM;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's B2B forms (package WP5) through its menus: the B2B setup, store fronts with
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
                "1;00000001;Main Store;1",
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

            private readonly HttpListener listener = new HttpListener();
            private readonly Process searchEngine;
            private readonly string folder;

            private Portal(string address, string engineAddress)
            {
                listener.Prefixes.Add(address + "/");
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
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
                string address = "http://127.0.0.1:" + FreePort(), engine = "http://127.0.0.1:" + FreePort();
                addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZCPCFG1", "U_zed_Config", BaseConfig<CustomerPortalConfig>.Serialize(
                    new CustomerPortalConfig { CustomerPortalAddress = address, SearchEngineServiceAddress = engine + "/" }));
                return new Portal(address, engine);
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

            private static int FreePort()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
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

            private void Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string path = context.Request.Url.AbsolutePath;
                    string body = path.EndsWith("/ResetConfig.ashx") ? "OK"
                        : path.EndsWith("/GetAllTemplateMeta") ? "[" + string.Join(",", Templates) + "]"
                        : path.EndsWith("/GetTemplateMeta") ? Templates.FirstOrDefault(t => t.Contains("\"FileName\":\"" + context.Request.QueryString["id"] + "\""))
                        : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Stop();
                if (!searchEngine.HasExited)
                {
                    searchEngine.Kill();
                }
                searchEngine.WaitForExit(5000);
                Directory.Delete(folder, true);
            }
        }
    }
}
