using System;
using System.IO;
using melreTro;
using melriNex;
using SAPbobsCOM;
using Suite.Tests.AddOn;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on (043) in a child process, as 042's start tests run an add-on, with the add-on's
    /// own settings (melriNex.exe.config: Spring's debugConnection names the company SBODEMO).
    /// </summary>
    public class AddOnFormsTests
    {
        [Fact]
        public void StartIsRefusedWhenTheLicensingDatabaseCannotBeReached()
        {
            Assert.Equal("refused LicensingDBConnectionFailed|message Error connecting to Licensing Database.|" +
                "Please verify the database is installed and running, then restart the Add-on.", Run("RefusedStart", null));
        }

        [Fact]
        public void MenuOpensItsFormThroughTheAddOnsMenuHandler()
        {
            // The layout holds what the form reads; the add-on's own .srf files are not shipped.
            string layout = "<Application><forms><action type=\"add\"><form FormType=\"ZEDS_LoginHistory\" uid=\"\" title=\"Login History\">" +
                "<datasources><DataTables><DataTable Uid=\"QueryDS\"><Columns><Column Uid=\"RowNo\"/><Column Uid=\"UserName\"/><Column Uid=\"LoginTime\"/>" +
                "<Column Uid=\"Status\"/><Column Uid=\"Action\"/><Column Uid=\"UserType\"/></Columns></DataTable></DataTables></datasources>" +
                "<items><action type=\"add\"><item uid=\"Query\" type=\"127\"><specific><columns><action type=\"add\"><column uid=\"Blank\"/>" +
                "<column uid=\"UserName\"/><column uid=\"LoginTime\"/><column uid=\"Status\"/><column uid=\"Action\"/><column uid=\"UserType\"/>" +
                "</action></columns></specific></item><item uid=\"Close\" type=\"4\"/><item uid=\"Show All\" type=\"4\"/></action></items>" +
                "</form></action></forms></Application>";

            Assert.Equal("form ZEDS_LoginHistory melriNex.Forms.welnoTra_LoginHistory", Run("MenuForm", layout));
        }

        private static string Run(string host, string layout)
        {
            string dir = Path.Combine(Path.GetTempPath(), "addonforms-" + Guid.NewGuid().ToString("N"));
            string bin = Path.GetDirectoryName(new Uri(typeof(dorneNo_AddOn).Assembly.CodeBase).LocalPath);
            Directory.CreateDirectory(Path.Combine(dir, "XML"));
            File.WriteAllText(Path.Combine(dir, "SBODEMO.db"), "");
            File.Copy(Path.Combine(bin, "melriNex.exe.config"), Path.Combine(dir, "AddOnHost.exe.config"));
            if (layout != null)
            {
                File.WriteAllText(Path.Combine(dir, "XML", "ZEDS_LoginHistory.srf"), layout);
            }
            AddOnStartTests.EmitHost(dir, typeof(AddOnFormsHost).GetMethod(host));
            try
            {
                return AddOnStartTests.Run(dir, null);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }

    public static class AddOnFormsHost
    {
        /// <summary>
        /// Starts the add-on on a company whose connections table (ZEDS_CONNECTIONS, from the
        /// metadata installer) names no licensing database.
        /// </summary>
        public static int RefusedStart(string[] args)
        {
            var company = new Company { CompanyDB = "SBODEMO" };
            company.Connect();
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            table.TableName = "ZEDS_CONNECTIONS";
            table.Add();
            company.Disconnect();

            v33ParentSboAddOn.SetContext(Spring.Context.Support.ContextRegistry.GetContext());
            try
            {
                new dorneNo_AddOn(AppDomain.CurrentDomain.BaseDirectory, new v33SplashScreen());
                Console.WriteLine("started");
            }
            catch (Exception ex)
            {
                Console.WriteLine("refused " + ex.Message);
            }
            foreach (string message in dorneNoMenuOption.oThisApplication.MessageBoxes)
            {
                Console.WriteLine("message " + message);
            }
            return 0;
        }

        /// <summary>
        /// On a started base add-on, the add-on's menu handler on the client's main menu form (as
        /// dorneNo_AddOn registers it) gets the click on "View Login History".
        /// </summary>
        public static int MenuForm(string[] args)
        {
            v33ParentSboAddOn.SetContext(Spring.Context.Support.ContextRegistry.GetContext());
            v33ParentSboAddOn addOn = new TestAddOn(AppDomain.CurrentDomain.BaseDirectory, new v33SplashScreen());
            var menuOption = new dorneNoMenuOption();
            menuOption.InitializeObject(addOn, addOn.SboApplication.Forms.GetForm("169", -1).UniqueID);
            addOn.SBOForms.Add(menuOption.UniqueID + ";melriNex", menuOption);
            string menu = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"ZEDSB1ViewHistory\" String=\"View Login History\" Type=\"1\"/></action></Menus></Application>";
            addOn.SboApplication.LoadBatchActions(ref menu);

            addOn.SboApplication.ActivateMenuItem("ZEDSB1ViewHistory");
            SAPbouiCOM.Form form = addOn.SboApplication.Forms.ActiveForm;
            Console.WriteLine("form " + form.TypeEx + " " + addOn.SBOForms[form.UniqueID + ";melriNex"]);
            return 0;
        }
    }
}
