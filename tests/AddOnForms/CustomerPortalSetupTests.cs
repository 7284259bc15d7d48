using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's customer portal setup (menu ZEDSCustConfig) with the forms it opens (payment
    /// gateway, languages, portal viewer), the media manager and the order pads, on a company with
    /// the customer portal's package (ZPORC), through the harness (AddOnSession).
    /// </summary>
    public class CustomerPortalSetupTests
    {
        private static string Run(string script)
        {
            return AddOnSession.Run(typeof(CustomerPortalSetupTests), script, "ZPORC");
        }

        [Fact]
        public void SettingsAreSavedToThePortalConfigAndReadBackOnReopening()
        {
            Assert.Equal("saved smtp.example.com 587 True False True Carrier https://track.example.com/{0} Welcome to the portal|" +
                "reopened smtp.example.com 587 Y N Y Carrier;https://track.example.com/{0},; Welcome to the portal", Run(nameof(SaveSettings)));
        }

        public static void SaveSettings(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("EmailSetup");
            addOn.Set("E_SMTPSer", "smtp.example.com");
            addOn.Set("E_Port", "587");
            addOn.Set("E_EnableSS", "Y");
            addOn.Press("General");
            addOn.Set("G_RstPass", "N");
            addOn.Press("Shipping");
            addOn.Set("S_EnbTrkNu", "Y");
            addOn.SetCell("S_Provider", "NameCol", 1, "Carrier");
            addOn.SetCell("S_Provider", "URLCol", 1, "https://track.example.com/{0}");
            addOn.Press("Welcome");
            addOn.Set("WTextTxt", "Welcome to the portal");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            CustomerPortalConfig saved = SavedConfig(addOn);
            addOn.Write("saved", saved.SMTP, saved.SMTP_Port, saved.SMTP_EnableSSL, saved.ForgotPassword, saved.ShipConfig.EnableTracking,
                string.Join(",", saved.ShipConfig.Providers.Select(p => p.Name + " " + p.URL)), saved.WelcomeText);

            addOn.Press("Cancel");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Write("reopened", Value(addOn, "E_SMTPSer"), Value(addOn, "E_Port"), Value(addOn, "E_EnableSS"), Value(addOn, "G_RstPass"),
                Value(addOn, "S_EnbTrkNu"), string.Join(",", addOn.Rows("S_Provider", "NameCol", "URLCol")), Value(addOn, "WTextTxt"));
        }

        [Fact]
        public void SavingWithSelectedCountriesButNoneChosenIsRefused()
        {
            Assert.Equal("message Payments Tab - Countries Available for payments - Option Use Selected countries - There are no countries selected. " +
                "Please select at least one country and try again.|saved nothing", Run(nameof(NoCountryChosen)));
        }

        public static void NoCountryChosen(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("Payments");
            addOn.Press("P_USCOpt");
            addOn.Press("EmailSetup");
            addOn.Set("E_SMTPSer", "smtp.example.com");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("saved", string.IsNullOrEmpty(SavedConfig(addOn).SMTP) ? "nothing" : SavedConfig(addOn).SMTP);
        }

        [Fact]
        public void SavingTellsThePortalToReloadItsConfiguration()
        {
            Assert.Equal("message Site configuration successfully refreshed.|portal GET /ResetConfig.ashx|saved portal", Run(nameof(SaveWithPortalAddress)));
        }

        public static void SaveWithPortalAddress(AddOnSession addOn)
        {
            StandardTables(addOn);
            using (var portal = new PortalStandIn(null))
            {
                addOn.ClickMenu("ZEDSCustConfig");
                addOn.Set("G_CstPtlWb", portal.Address);
                addOn.Press("1");
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write(portal.Requests);
                addOn.Write("saved", SavedConfig(addOn).CustomerPortalAddress == portal.Address ? "portal" : SavedConfig(addOn).CustomerPortalAddress);
            }
        }

        [Fact]
        public void ASaveTheCompanyRefusesIsShownAndThePortalNotReset()
        {
            Assert.Equal("message Abort due to constraint violation|The table is locked|saved", Run(nameof(SaveRefused)));
        }

        public static void SaveRefused(AddOnSession addOn)
        {
            StandardTables(addOn);
            using (var portal = new PortalStandIn(null))
            {
                addOn.ClickMenu("ZEDSCustConfig");
                addOn.Set("G_CstPtlWb", portal.Address);
                // Another user holds the configuration row, so the company refuses the update.
                addOn.Query("CREATE TRIGGER ConfigLocked BEFORE DELETE ON \"@ZEDS_PORTAL_CONFIG\" BEGIN SELECT RAISE(ABORT, 'The table is locked'); END");
                addOn.Press("1");
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write(portal.Requests);
                addOn.Write("saved", SavedConfig(addOn).CustomerPortalAddress);
            }
        }

        [Fact]
        public void SettingsAreSavedIntoAnEmptyConfigRow()
        {
            Assert.Equal("saved smtp.example.com", Run(nameof(SaveIntoEmptyRow)));
        }

        public static void SaveIntoEmptyRow(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.Query("UPDATE \"@ZEDS_PORTAL_CONFIG\" SET \"U_zed_Config\" = '' WHERE \"Code\" = 'ZCPCFG1'");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("Payments");
            addOn.Press("P_UACOpt");
            addOn.Press("EmailSetup");
            addOn.Set("E_SMTPSer", "smtp.example.com");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("saved", SavedConfig(addOn).SMTP);
        }

        [Fact]
        public void AGatewayAddedOnTheGatewayFormIsSavedWithTheSettings()
        {
            Assert.Equal("form ZEDS_PayGateway EUR|form ZEDS_CPSetup USD;gwPayPalPro|" +
                "saved USD gwPayPalPro https://gateway.example.com merchant 1 False", Run(nameof(AddGateway)));
        }

        public static void AddGateway(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("Payments");
            addOn.Press("P_NCURRBTN");
            addOn.Write("form", addOn.Form.TypeEx, Value(addOn, "P_GateCU"));
            addOn.Set("P_GateCU", "USD");
            addOn.Set("P_GateCC", "gwPayPalPro");
            addOn.Set("P_GtURLCC", "https://gateway.example.com");
            addOn.Set("P_MrcLogCC", "merchant");
            addOn.Press("1");
            addOn.Write("form", addOn.Form.TypeEx, string.Join(",", addOn.Rows("P_GWAYMTX", "P_GateCU", "P_GateCC")));
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(SavedConfig(addOn).CCGatewayConfig.CCreditCardConfiguration.Select(g =>
                string.Join(" ", "saved", g.Currency, g.Gateway, g.GatewayURL, g.MerchantLogin, g.B1CreditCardPaymentMethod, g.EnableCreditCardPayments)));
        }

        [Fact]
        public void AGatewayTakingCardsWithoutAGatewayChosenIsRefusedAndTheSetupIsLocked()
        {
            // Credit card payments need a gateway and a card; while the gateway form is open the
            // setup form takes no action.
            Assert.Equal("status Must add at least 1 valid B1 credit card with Web display name|form ZEDS_PayGateway|gateways 0|" +
                "status There is a Payment Gateway form opened|form ZEDS_PayGateway", Run(nameof(GatewayWithoutGateway)));
        }

        public static void GatewayWithoutGateway(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("Payments");
            addOn.Press("P_NCURRBTN");
            SAPbouiCOM.Form gateway = addOn.Form;
            addOn.Set("P_EnbCCPay", "Y");
            addOn.Press("1");
            addOn.Write("status " + addOn.Application.StatusBar.Text);
            addOn.Write("form", addOn.Form.TypeEx);
            SAPbouiCOM.Form setup = FormOfType(addOn, "ZEDS_CPSetup");
            addOn.Write("gateways", ((SAPbouiCOM.Matrix)setup.Items.Item("P_GWAYMTX").Specific).RowCount);
            setup.Items.Item("1").Click();
            addOn.Write("status " + addOn.Application.StatusBar.Text);
            addOn.Write("form", addOn.Form.TypeEx);
        }

        [Fact]
        public void DeletingAnACHRowKeepsTheOtherRowsEdits()
        {
            Assert.Equal("Routing;021000021", Run(nameof(DeleteACHRow)));
        }

        public static void DeleteACHRow(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Press("Payments");
            addOn.Press("P_ACHPLUS");
            addOn.SetCell("P_SPFACH", "Field", 1, "Routing");
            addOn.SetCell("P_SPFACH", "Value", 1, "021000021");
            ((SAPbouiCOM.Matrix)addOn.Form.Items.Item("P_SPFACH").Specific).SelectRow(2, true, false);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("P_ACHMIN");
            addOn.Write(addOn.Rows("P_SPFACH", "Field", "Value"));
        }

        [Fact]
        public void ALanguageAddedOnTheLanguagesFormIsSavedAndListed()
        {
            Assert.Equal("form BRASANIX_ManageLocales|form ZEDS_AddEditLocales Add Supported Language|" +
                "form BRASANIX_ManageLocales French;fr-FR;French|00000001;French;fr-FR;22|setup French;fr-FR;N", Run(nameof(AddLanguage)));
        }

        public static void AddLanguage(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Set("G_MLangChk", "Y");
            addOn.Press("G_MLocBtn");
            addOn.Write("form", addOn.Form.TypeEx);
            addOn.Press("ALocaleBtn");
            addOn.Write("form", addOn.Form.TypeEx, addOn.Form.Title);
            addOn.Set("txtLangNam", "French");
            addOn.Set("txtISOCode", "fr-FR");
            addOn.Set("cmbB1Lang", "22");
            addOn.Press("1");
            addOn.Write("form", addOn.Form.TypeEx, string.Join(",", addOn.Rows("LocalesMtx", "Name", "ISO", "B1Lang")));
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_LanguageName\", \"U_IsoCode\", \"U_B1Language\" FROM \"@ZEDS_LOCALES\""));
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            // Its button 1 refreshes the setup's list of supported languages.
            addOn.Press("1");
            SAPbouiCOM.Form setup = FormOfType(addOn, "ZEDS_CPSetup");
            setup.Select();
            addOn.Write("setup", string.Join(",", addOn.Rows("G_SLangMtx", "Name", "ISO", "Sel")));
        }

        [Fact]
        public void ALanguageIsRefusedWithoutItsFieldsOrWithAnIsoCodeInUse()
        {
            Assert.Equal("status Language Name, ISO Code and B1 Language are required fields. Please enter the required information and try again|" +
                "status ISO Code must be unique. Please check if the ISO Code you've entered is in use and try again|form ZEDS_AddEditLocales|" +
                "00000001;French", Run(nameof(RefusedLanguage)));
        }

        public static void RefusedLanguage(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.AddRow("ZEDS_LOCALES", "00000001", "U_LanguageName", "French", "U_IsoCode", "fr-FR", "U_B1Language", "22");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Set("G_MLangChk", "Y");
            addOn.Press("G_MLocBtn");
            addOn.Press("ALocaleBtn");
            addOn.Set("txtLangNam", "Canadian French");
            addOn.Press("1");
            addOn.Write("status " + addOn.Application.StatusBar.Text);
            addOn.Set("txtISOCode", "fr-FR");
            addOn.Set("cmbB1Lang", "22");
            addOn.Press("1");
            addOn.Write("status " + addOn.Application.StatusBar.Text);
            addOn.Write("form", addOn.Form.TypeEx);
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_LanguageName\" FROM \"@ZEDS_LOCALES\""));
        }

        [Fact]
        public void ALanguageTickedForThePortalGetsItsMenusAndStaysTicked()
        {
            Assert.Equal("00000001;00000001;ZPORC;Y|00000001;French - Main;Y;00000001;ZPORC001|00000002;French - Welcome;Y;00000001;ZPORCWEL001|" +
                "Y;French;fr-FR;French", Run(nameof(TickLanguage)));
        }

        public static void TickLanguage(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.AddRow("ZEDS_LOCALES", "00000001", "U_LanguageName", "French", "U_IsoCode", "fr-FR", "U_B1Language", "22");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Set("G_MLangChk", "Y");
            addOn.SetCell("G_SLangMtx", "Sel", 1, "Y");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_LocaleID\", \"U_AppID\", \"U_Active\" FROM \"@ZEDS_APPLOCALE\""));
            addOn.Write(addOn.Query("SELECT \"Code\", \"Name\", \"U_Active\", \"U_Locale\", \"U_MenuType\" FROM \"@ZEDS_MENU\""));
            addOn.Press("Cancel");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Write(addOn.Rows("G_SLangMtx", "Sel", "Name", "ISO", "B1Lang"));
        }

        [Fact]
        public void ALanguageTickedAgainHasItsMenusEnabledNotAddedAgain()
        {
            Assert.Equal("N;French|00000001;Y|00000002;Y|applocales 1", Run(nameof(TickLanguageAgain)));
        }

        public static void TickLanguageAgain(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.AddRow("ZEDS_LOCALES", "00000001", "U_LanguageName", "French", "U_IsoCode", "fr-FR", "U_B1Language", "22");
            addOn.AddRow("ZEDS_APPLOCALE", "00000001", "U_LocaleID", "00000001", "U_AppID", "ZPORC", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENU", "00000001", "U_Active", "N", "U_Locale", "00000001", "U_MenuType", "ZPORC001");
            addOn.AddRow("ZEDS_MENU", "00000002", "U_Active", "N", "U_Locale", "00000001", "U_MenuType", "ZPORCWEL001");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Write(addOn.Rows("G_SLangMtx", "Sel", "Name"));
            addOn.Set("G_MLangChk", "Y");
            addOn.SetCell("G_SLangMtx", "Sel", 1, "Y");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_Active\" FROM \"@ZEDS_MENU\" ORDER BY \"Code\""));
            addOn.Write("applocales", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_APPLOCALE\"").Count);
        }

        [Fact]
        public void ALanguageAPortalUsesCannotBeRemoved()
        {
            Assert.Equal("message Locale is associated with a menu. Please make sure there's no association with the selected Locale and try again|" +
                "French", Run(nameof(RemoveLanguageInUse)));
        }

        public static void RemoveLanguageInUse(AddOnSession addOn)
        {
            StandardTables(addOn);
            addOn.AddRow("ZEDS_LOCALES", "00000001", "U_LanguageName", "French", "U_IsoCode", "fr-FR", "U_B1Language", "22");
            addOn.AddRow("ZEDS_APPLOCALE", "00000001", "U_LocaleID", "00000001", "U_AppID", "ZPORC", "U_Active", "Y");
            addOn.ClickMenu("ZEDSCustConfig");
            addOn.Set("G_MLangChk", "Y");
            addOn.Press("G_MLocBtn");
            addOn.ClickCell("LocalesMtx", "Name", 1);
            addOn.Press("RLocaleBtn");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(addOn.Query("SELECT \"U_LanguageName\" FROM \"@ZEDS_LOCALES\""));
        }

        [Fact]
        public void MediaManagerAndPortalViewerOpenThePortal()
        {
            Assert.Equal("form ZEDS_PortalViewer Portal Viewer|form ZEDS_PortalViewer Manage Media|" +
                "url portal/files/index?id=item1&key=*&filter=jpg,jpeg,png,gif,bmp,svg,pdf,doc,docx,xls,xlsx,csv,txt,zip&hidesave=True|" +
                "portal POST /api/state {\"UID\":null,\"Value\":null}|portal HEAD /|portal POST /api/state {\"UID\":null,\"Value\":null}|portal HEAD /",
                Run(nameof(OpenViewers)));
        }

        public static void OpenViewers(AddOnSession addOn)
        {
            using (var portal = new PortalStandIn(null))
            {
                SetPortalAddress(addOn, portal.Address);
                SAPbouiCOM.Form viewer = addOn.ClickMenu("ZEDSB1PortalViewer");
                addOn.Write("form", viewer.TypeEx, viewer.Title);
                SAPbouiCOM.Form media = addOn.ClickMenu("ZEDSCPMediaManager");
                addOn.Write("form", media.TypeEx, media.Title);
                string url = ((SAPbouiCOM.WebBrowser)media.Items.Item("zedBrowser").Specific).Url.Replace(portal.Address, "portal");
                int key = url.IndexOf("&key=", StringComparison.Ordinal);
                addOn.Write("url " + url.Substring(0, key + 5) + "*" + url.Substring(url.IndexOf("&filter=", StringComparison.Ordinal)));
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write(portal.Requests);
            }
        }

        [Fact]
        public void TheWelcomeImageIsChosenInThePortalsFileBrowser()
        {
            Assert.Equal("form ZEDS_PortalViewer Customer Portal File Browser|image /assets/B2B/images/logo.png|" +
                "portal POST /api/state {\"UID\":null,\"Value\":\"/assets/B2B/old.png\"}|portal HEAD /|portal GET /api/state?id=item1",
                Run(nameof(ChooseWelcomeImage)));
        }

        public static void ChooseWelcomeImage(AddOnSession addOn)
        {
            StandardTables(addOn);
            using (var portal = new PortalStandIn("/Files/images/logo.png"))
            {
                SetPortalAddress(addOn, portal.Address);
                addOn.ClickMenu("ZEDSCustConfig");
                addOn.Press("Welcome");
                addOn.Set("WImgTxt", "/assets/B2B/old.png");
                addOn.Press("lnkEdWImg");
                addOn.Write("form", addOn.Form.TypeEx, addOn.Form.Title);
                addOn.Form.Close();
                addOn.Write("image " + Value(addOn, "WImgTxt"));
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write(portal.Requests);
            }
        }

        [Fact]
        public void OrderPadsAreRefusedAtTheLicensingCheck()
        {
            // The order pad settings check the licensing database as they open; it is SQL
            // Server, which does not answer here, so each form closes again.
            const string refusal = "message Error connecting to Licensing Database.|Please verify the database is installed and running, then restart the Add-on.|";
            Assert.Equal(refusal + "forms 0|" + refusal + "forms 0", Run(nameof(OpenOrderPads)));
        }

        public static void OpenOrderPads(AddOnSession addOn)
        {
            foreach (string menu in new[] { "ZEDSCPOrderPad", "ZEDSEPOrderPad" })
            {
                int before = addOn.Messages.Count;
                addOn.ClickMenu(menu);
                addOn.Write(addOn.Messages.Skip(before).Select(m => "message " + m));
                addOn.Write("forms", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "BRASANIX_OrderPad"));
            }
        }

        private static string Value(AddOnSession addOn, string item)
        {
            object control = addOn.Form.Items.Item(item).Specific;
            return control is SAPbouiCOM.CheckBox check ? (check.Checked ? "Y" : "N") : control is SAPbouiCOM.ComboBox combo ? combo.Value : ((SAPbouiCOM.EditText)control).Value;
        }

        private static SAPbouiCOM.Form FormOfType(AddOnSession addOn, string type)
        {
            return addOn.Application.Forms.GetForm(type, 1);
        }

        private static CustomerPortalConfig SavedConfig(AddOnSession addOn)
        {
            SAPbobsCOM.UserTable table = addOn.Company.UserTables.Item("ZEDS_PORTAL_CONFIG");
            table.GetByKey("ZCPCFG1");
            return CustomerPortalConfig.Deserialize((string)table.UserFields.Fields.Item("U_zed_Config").Value);
        }

        /// <summary>The customer portal's address (and the add-on's key for it) in the saved settings.</summary>
        private static void SetPortalAddress(AddOnSession addOn, string address)
        {
            SAPbobsCOM.UserTable table = addOn.Company.UserTables.Item("ZEDS_PORTAL_CONFIG");
            table.GetByKey("ZCPCFG1");
            table.UserFields.Fields.Item("U_zed_Config").Value = CustomerPortalConfig.Serialize(new CustomerPortalConfig { CustomerPortalAddress = address, HybridAddonPassword = "key" });
            table.Update();
        }

        /// <summary>The company's own tables the forms read (countries, accounts, languages, currencies, card payment methods, credit cards).</summary>
        private static void StandardTables(AddOnSession addOn)
        {
            foreach (string sql in new[]
            {
                "CREATE TABLE OCRY (\"Code\" TEXT, \"Name\" TEXT)",
                "INSERT INTO OCRY VALUES ('CA', 'Canada'), ('US', 'United States')",
                "CREATE TABLE OACT (\"AcctCode\" TEXT, \"AcctName\" TEXT, \"ActCurr\" TEXT)",
                "INSERT INTO OACT VALUES ('1000', 'Bank Transfers', 'USD'), ('1100', 'Card Clearing', '##')",
                "CREATE TABLE OLNG (\"Code\" INTEGER, \"Name\" TEXT)",
                "INSERT INTO OLNG VALUES (3, 'English (United States)'), (22, 'French')",
                "CREATE TABLE OCRN (\"CurrCode\" TEXT, \"CurrName\" TEXT)",
                "INSERT INTO OCRN VALUES ('EUR', 'Euro'), ('USD', 'US Dollar')",
                "CREATE TABLE OCRP (\"CrTypeCode\" INTEGER, \"CrTypeName\" TEXT, \"CreditCard\" INTEGER)",
                "INSERT INTO OCRP VALUES (1, 'Card Payment', 1)",
                "CREATE TABLE OCRC (\"CreditCard\" INTEGER, \"CardName\" TEXT, \"AcctCode\" TEXT)",
                "INSERT INTO OCRC VALUES (1, 'Visa', '1100')",
            })
            {
                addOn.Query(sql);
            }
        }

        /// <summary>
        /// The customer portal as the add-on reaches it, on this machine: its state service keeps
        /// the viewer's item (item1) and gives back the file chosen in it; its pages and its
        /// configuration reset answer. It logs the requests.
        /// </summary>
        private sealed class PortalStandIn : IDisposable
        {
            private readonly LocalService service;

            public PortalStandIn(string chosen)
            {
                service = new LocalService(request =>
                {
                    if (request.RawUrl.StartsWith("/api/state", StringComparison.Ordinal))
                    {
                        request.ContentType = "application/json";
                        return "{\"UID\":\"item1\",\"Value\":" + (chosen == null ? "null" : "\"" + chosen + "\"") + "}";
                    }
                    request.ContentType = "text/plain";
                    return "OK";
                });
            }

            public string Address
            {
                get { return service.Url.TrimEnd('/'); }
            }

            public List<string> Requests
            {
                get
                {
                    lock (service.Requests)
                    {
                        return service.Requests.Select(r => ("portal " + r.HttpMethod + " " + r.RawUrl + " " + r.Body).Trim()).ToList();
                    }
                }
            }

            public void Dispose()
            {
                service.Dispose();
            }
        }
    }
}
