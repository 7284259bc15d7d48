using System.Linq;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on (043) through the harness (AddOnSession): web roles, web users, the
    /// shared dialogs, dashboards and the integration forms, opened from their menus with their
    /// shipped layouts and doing their jobs against the company.
    /// </summary>
    public class WebUsersAndIntegrationTests
    {
        [Fact]
        public void WebRolesAddsARoleToTheChosenApplication()
        {
            Assert.Equal("form BRASANIX_WebRoleNew Employee Portal|roles Approver;N|company Approver;ZQP;N;00000001",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(AddRole), "ZQP"));
        }

        public static void AddRole(AddOnSession addOn)
        {
            addOn.ClickMenu("ZEDSB1UserRolesListMenu");
            addOn.Set("AppCmb", "ZQP");
            addOn.Press("AddBtn");
            addOn.Write("form", addOn.Form.TypeEx, ((SAPbouiCOM.EditText)addOn.Form.Items.Item("AppTxt").Specific).Value);
            addOn.Set("RoleTxt", "Approver");
            addOn.Press("Ok");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("roles", string.Join(",", addOn.Rows("RolesMtx", "RoleName", "System")));
            addOn.Write("company", string.Join(",", addOn.Query("SELECT \"Name\", \"U_ApplicationID\", \"U_SystemRole\", \"Code\" FROM \"@ZEDS_USERROLES\" WHERE \"Name\" = 'Approver'")));
        }

        [Fact]
        public void WebRolesRefusesARoleNameAnyApplicationHolds()
        {
            // Role names are unique across the applications; the new-role form stays open.
            Assert.Equal("message Cannot create role. A role with the name Approver already exists for the ZB1VP application.|" +
                "form BRASANIX_WebRoleNew|company 00000001;ZB1VP",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(AddTakenRole), "ZQP"));
        }

        public static void AddTakenRole(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_USERROLES", "00000001", "U_ApplicationID", "ZB1VP", "U_SystemRole", "N");
            addOn.Query("UPDATE \"@ZEDS_USERROLES\" SET \"Name\" = 'Approver'");
            addOn.ClickMenu("ZEDSB1UserRolesListMenu");
            addOn.Set("AppCmb", "ZQP");
            addOn.Press("AddBtn");
            addOn.Set("RoleTxt", "Approver");
            addOn.Press("Ok");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("form", addOn.Form.TypeEx);
            addOn.Write("company", string.Join(",", addOn.Query("SELECT \"Code\", \"U_ApplicationID\" FROM \"@ZEDS_USERROLES\"")));
        }

        [Fact]
        public void WebRolesDeletesOnlyARoleNoUserHolds()
        {
            // A role an employee holds is refused; the other goes, with its menu entries, once the user confirms.
            Assert.Equal("message This role is currently assigned to 1 user(s).  Please remove the role from these before deleting|" +
                "message There are currently menu entries assigned to this role. Do you want to continue removing this role?|roles Buyer|company 00000001|menu roles 00000001",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(DeleteRoles), "ZQP"));
        }

        public static void DeleteRoles(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_USERROLES", "00000001", "U_ApplicationID", "ZQP", "U_SystemRole", "N");
            addOn.AddRow("ZEDS_USERROLES", "00000002", "U_ApplicationID", "ZQP", "U_SystemRole", "N");
            addOn.Query("UPDATE \"@ZEDS_USERROLES\" SET \"Name\" = CASE \"Code\" WHEN '00000001' THEN 'Buyer' ELSE 'Clerk' END");
            addOn.AddRow("ZEDS_USERROLEMTX", "1", "U_RoleName", "00000001");
            addOn.AddRow("ZEDS_USERROLEMTX", "2", "U_RoleName", "00000002");
            addOn.Query("INSERT INTO OHEM (\"U_v33_B1WebRoles\") VALUES ('Buyer')");
            addOn.ClickMenu("ZEDSB1UserRolesListMenu");
            addOn.Set("AppCmb", "ZQP");
            addOn.ClickCell("RolesMtx", "RoleName", 1);
            addOn.Press("DelBtn");
            addOn.ClickCell("RolesMtx", "RoleName", 2);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("DelBtn");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("roles", string.Join(",", addOn.Rows("RolesMtx", "RoleName")));
            addOn.Write("company", string.Join(",", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_USERROLES\"")));
            addOn.Write("menu roles", string.Join(",", addOn.Query("SELECT \"U_RoleName\" FROM \"@ZEDS_USERROLEMTX\"")));
        }

        [Fact]
        public void EmployeeUsersListsTheEmployeesFoundAndOpensTheChosenOnesWebUserBehindTheLicensingCheck()
        {
            // The web user form checks the licensing database as it opens and as it reads the
            // employee: it refuses (twice) and closes.
            const string refusal = "message Error connecting to Licensing Database. Please verify the database is installed and running, then restart the Add-on.|";
            Assert.Equal("form ZEDS_ListUsers List Employees|1;Ann;Lee;ann@example.com;Y|2;Bob;Ray;bob@example.com;N|found 2;Bob;Ray|" + refusal + refusal +
                "web user forms 0|employee 2 N",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(ListEmployeeUsers)));
        }

        public static void ListEmployeeUsers(AddOnSession addOn)
        {
            AddEmployee(addOn, "Ann", "Lee", "ann@example.com", "Y");
            AddEmployee(addOn, "Bob", "Ray", "bob@example.com", "N");
            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSB1EmployeeUsersListMenu");
            addOn.Write("form", form.TypeEx, form.Title);
            addOn.Write(addOn.Rows("Query", "EmpID", "FirstName", "LastName", "UserName", "LoginEnabled"));
            addOn.Set("Find", "Ray");
            form.Items.Item("Find").UserAction(SAPbouiCOM.BoEventTypes.et_KEY_DOWN);
            addOn.Write("found", string.Join(",", addOn.Rows("Query", "EmpID", "FirstName", "LastName")));
            addOn.ClickCell("Query", "FirstName", 1);
            addOn.Press("Choose");
            addOn.Write(addOn.Messages.Select(m => "message " + m.Replace("\n", " ")));
            addOn.Write("web user forms", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "ZEDS_WebUserBP"));
            addOn.Write("employee", string.Join(",", addOn.Query("SELECT \"empID\", \"U_v33_IsLoginEnabled\" FROM OHEM WHERE \"lastName\" = 'Ray'")).Replace(";", " "));
        }

        private static void AddEmployee(AddOnSession addOn, string firstName, string lastName, string email, string loginEnabled)
        {
            var employee = (SAPbobsCOM.EmployeesInfo)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oEmployeesInfo);
            employee.FirstName = firstName;
            employee.LastName = lastName;
            employee.eMail = email;
            employee.UserFields.Fields.Item("U_v33_IsLoginEnabled").Value = loginEnabled;
            Assert.Equal(0, employee.Add());
        }

        [Fact]
        public void BusinessPartnerUsersListsThePartnersContactsAndFindsOneByName()
        {
            // Contacts are numbered across the partners, as the DI API numbers them.
            Assert.Equal("form ZEDS_ListUsers List Business Partners|C1;Acme;1;Ann Lee;ann@example.com;Y|C1;Acme;2;Bob Ray;bob@example.com;N|" +
                "C2;Brix;3;Cy Day;cy@example.com;Y|found C2;3;Cy Day",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(ListPartnerUsers)));
        }

        public static void ListPartnerUsers(AddOnSession addOn)
        {
            AddPartner(addOn, "C1", "Acme", "Ann Lee;ann@example.com;Y", "Bob Ray;bob@example.com;N");
            AddPartner(addOn, "C2", "Brix", "Cy Day;cy@example.com;Y");
            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSB1BPUsersListMenu");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("form", form.TypeEx, form.Title);
            addOn.Write(addOn.Rows("Query", "CardCode", "CardName", "CntctCode", "ContactName", "UserName", "LoginEnabled"));
            addOn.Set("Find", "Day");
            form.Items.Item("Find").UserAction(SAPbouiCOM.BoEventTypes.et_KEY_DOWN);
            addOn.Write("found", string.Join(",", addOn.Rows("Query", "CardCode", "CntctCode", "ContactName")));
        }

        private static void AddPartner(AddOnSession addOn, string cardCode, string cardName, params string[] contacts)
        {
            var partner = (SAPbobsCOM.BusinessPartners)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oBusinessPartners);
            partner.CardCode = cardCode;
            partner.CardName = cardName;
            for (int i = 0; i < contacts.Length; i++)
            {
                string[] contact = contacts[i].Split(';');
                if (i > 0)
                {
                    partner.ContactEmployees.Add();
                }
                partner.ContactEmployees.Name = contact[0];
                partner.ContactEmployees.E_Mail = contact[1];
                partner.ContactEmployees.UserFields.Fields.Item("U_v33_IsLoginEnabled").Value = contact[2];
            }
            Assert.Equal(0, partner.Add());
        }

        [Fact]
        public void DefaultUserLanguageKeepsTheUsersChoiceInTheirPreferences()
        {
            Assert.Equal("form ZEDS_EditValue Edit User Working Language|choices en-US English,fr-FR French|preferences manager;fr-FR",
                AddOnSession.Run(typeof(WebUsersAndIntegrationTests), nameof(ChooseLanguage)));
        }

        public static void ChooseLanguage(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_LOCALES", "en-US", "U_LanguageName", "English");
            addOn.AddRow("ZEDS_LOCALES", "fr-FR", "U_LanguageName", "French");
            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSDefUserLang");
            addOn.Write("form", form.TypeEx, form.Title);
            var combo = (SAPbouiCOM.ComboBox)form.Items.Item("cbValue").Specific;
            addOn.Write("choices", string.Join(",", combo.ValidValues.Cast<SAPbouiCOM.ValidValue>().Select(v => v.Value + " " + v.Description)));
            addOn.Set("cbValue", "fr-FR");
            addOn.Press("btOK");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("preferences", string.Join(",", addOn.Query("SELECT \"Code\", \"U_DEFAULTLANG\" FROM \"@ZEDS_USERPREFS\"")));
        }
    }
}
