using System.Linq;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on (043) on a company from the metadata package, through the harness (AddOnSession):
    /// its start refused at the licensing check, then its menus opening its forms with their
    /// shipped layouts (XML\*.srf).
    /// </summary>
    public class AddOnFormsTests
    {
        [Fact]
        public void StartIsRefusedAtTheLicensingCheckAfterTheMenusAreLoaded()
        {
            Assert.Equal("message Error connecting to Licensing Database.|Please verify the database is installed and running, then restart the Add-on.|" +
                "menus 42", AddOnSession.Run(typeof(AddOnFormsTests), nameof(RefusedStart)));
        }

        public static void RefusedStart(AddOnSession addOn)
        {
            addOn.Write(addOn.Application.MessageBoxes.Select(m => "message " + m));
            addOn.Write("menus", addOn.Application.Menus.Item("ZEDSRoot").SubMenus.Count);
        }

        [Fact]
        public void ViewLoginHistoryListsTheCompanysWebLogins()
        {
            // The form lists the newest 100 logins first (SELECT TOP 100 ... ORDER BY time DESC).
            Assert.Equal("form ZEDS_LoginHistory Web Login History|" +
                "bob;2024-05-02 09:30;Failed;Login;C|alice;2024-05-01 08:00;Success;Login;E",
                AddOnSession.Run(typeof(AddOnFormsTests), nameof(ViewLoginHistory)));
        }

        [Fact]
        public void EveryClickOfAMenuOpensItsForm()
        {
            // The add-on's forms hook themselves up as they load their layout; a form load
            // handled by the framework as well would leave an empty handler that fails the next
            // menu event.
            Assert.Equal("forms ZEDS_LoginHistory 2", AddOnSession.Run(typeof(AddOnFormsTests), nameof(OpenTwice)));
        }

        public static void OpenTwice(AddOnSession addOn)
        {
            addOn.ClickMenu("ZEDSB1ViewHistory");
            addOn.ClickMenu("ZEDSB1ViewHistory");
            addOn.Write("forms ZEDS_LoginHistory", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "ZEDS_LoginHistory"));
        }

        public static void ViewLoginHistory(AddOnSession addOn)
        {
            addOn.AddRow("V33_WEBLOGINAUDIT", "1", "U_v33_UserName", "alice", "U_v33_LoginTimeStamp", "2024-05-01 08:00",
                "U_v33_LoginStatus", "Success", "U_v33_LoginAction", "Login", "U_v33_WebUserType", "E");
            addOn.AddRow("V33_WEBLOGINAUDIT", "2", "U_v33_UserName", "bob", "U_v33_LoginTimeStamp", "2024-05-02 09:30",
                "U_v33_LoginStatus", "Failed", "U_v33_LoginAction", "Login", "U_v33_WebUserType", "C");

            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSB1ViewHistory");
            addOn.Write("form", form.TypeEx, form.Title);
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(addOn.Rows("Query", "UserName", "LoginTime", "Status", "Action", "UserType"));
        }
    }
}
