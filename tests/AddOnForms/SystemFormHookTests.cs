using System.Linq;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's (043) hooks on the client's own windows: the employee and business
    /// partner master data (the web user's setup, the contacts' e-mail rule) and the item master
    /// data, behind the licensing check.
    /// </summary>
    public class SystemFormHookTests
    {
        private const string Refusal = "message Error connecting to Licensing Database. Please verify the database is installed and running, then restart the Add-on.";

        [Fact]
        public void EmployeeMasterDataSetsUpTheEmployeesWebUserBehindTheLicensingCheck()
        {
            Assert.Equal("button InterConnect User Setup|mode 1|" + Refusal + "|" + Refusal + "|web user forms 0",
                AddOnSession.Run(typeof(SystemFormHookTests), nameof(EmployeeWebUser)));
        }

        public static void EmployeeWebUser(AddOnSession addOn)
        {
            var employee = (SAPbobsCOM.EmployeesInfo)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oEmployeesInfo);
            employee.FirstName = "Ann";
            Assert.Equal(0, employee.Add());
            SAPbouiCOM.Form form = addOn.ClickMenu("3590");
            addOn.Write("button", ((SAPbouiCOM.Button)form.Items.Item("20130001").Specific).Caption);
            ((SAPbouiCOM.EditText)form.Items.Item("33").Specific).Value = "1";
            addOn.Press("1");
            addOn.Write("mode", (int)form.Mode);
            addOn.Press("20130001");
            addOn.Write(addOn.Messages.Select(m => "message " + m.Replace("\n", " ")));
            addOn.Write("web user forms", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "ZEDS_WebUserBP"));
        }

        [Fact]
        public void BusinessPartnerWithAWebLoginContactNeedsItsEmail()
        {
            // Choosing web login for a contact with no e-mail warns, adding the partner so is
            // refused; the customer portal's settings (folder fldCPConf) stay hidden: the licence
            // is not read.
            const string email = "message In order to enable a user to login an email address is required. Please enter an email and try again.";
            Assert.Equal("portal settings False|" + email + "|" + email + "|mode 3|messages then 0",
                AddOnSession.Run(typeof(SystemFormHookTests), nameof(ContactEmail)));
        }

        public static void ContactEmail(AddOnSession addOn)
        {
            SAPbouiCOM.Form form = addOn.ClickMenu("2561");
            addOn.Write("portal settings", form.Items.Item("fldCPConf").Visible);
            addOn.ClickMenu("1282");
            ((SAPbouiCOM.EditText)form.Items.Item("5").Specific).Value = "C1";
            ((SAPbouiCOM.Matrix)form.Items.Item("107").Specific).AddRow();
            addOn.SetCell("107", "U_v33_IsLoginEnabled", 1, "Y");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("mode", (int)form.Mode);
            int before = addOn.Messages.Count;
            addOn.SetCell("107", "8", 1, "ann@example.com");
            addOn.Press("1");
            addOn.Write("messages then", addOn.Messages.Count - before);
        }

        [Fact]
        public void ItemMasterDataIsClosedAtTheLicensingCheck()
        {
            // The hook checks the licensing database as the window opens; it does not answer here.
            Assert.Equal(Refusal + "|item windows 0",
                AddOnSession.Run(typeof(SystemFormHookTests), nameof(ItemMasterData)));
        }

        public static void ItemMasterData(AddOnSession addOn)
        {
            addOn.ClickMenu("3073");
            addOn.Write(addOn.Messages.Select(m => "message " + m.Replace("\n", " ")));
            addOn.Write("item windows", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "150"));
        }
    }
}
