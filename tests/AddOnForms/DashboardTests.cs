using System;
using System.Collections.Generic;
using System.Linq;
using welnoTra.BLL.Objects;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's (043) dashboards: the employee portal's dashboard opened in the client
    /// for the web user the client's user is, and the dashboard management behind the licensing check.
    /// </summary>
    public class DashboardTests
    {
        [Fact]
        public void DashboardOpensThePortalSignedInWithANewTokenOfTheUsersWebUser()
        {
            Assert.Equal("form ZEDS_Dashboard|requests HEAD /Dashboard/Index|url /Dashboard/Index?SSOToken=(token)&addon=true|" +
                "tokens ann@example.com|refresh 1",
                AddOnSession.Run(typeof(DashboardTests), nameof(OpenDashboard)));
        }

        [Fact]
        public void DashboardReusesTheWebUsersTokenOfTheLastDay()
        {
            Assert.Equal("url /Dashboard/Index?SSOToken=T1&addon=true|tokens T1",
                AddOnSession.Run(typeof(DashboardTests), nameof(OpenDashboardWithToken)));
        }

        [Fact]
        public void DashboardIsUnconfiguredWhileTheShippedPortalSetupHoldsNoAddress()
        {
            Assert.Equal("message Dashboard unconfigured. Update Employee Portal Config settings using InterConnect Manager.",
                AddOnSession.Run(typeof(DashboardTests), nameof(OpenUnconfiguredDashboard), "ZQP"));
        }

        public static void OpenUnconfiguredDashboard(AddOnSession addOn)
        {
            addOn.ClickMenu("ZEDSDashboard");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
        }

        public static void OpenDashboard(AddOnSession addOn)
        {
            OpenDashboard(addOn, null);
        }

        public static void OpenDashboardWithToken(AddOnSession addOn)
        {
            OpenDashboard(addOn, "T1");
        }

        private static void OpenDashboard(AddOnSession addOn, string token)
        {
            // The client's user (OUSR) is the employee's (OHEM.userId), a web user.
            addOn.Query("CREATE TABLE OUSR (\"USERID\" INTEGER, \"USER_CODE\" TEXT)");
            addOn.Query("INSERT INTO OUSR VALUES (7, 'manager')");
            var employee = (SAPbobsCOM.EmployeesInfo)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oEmployeesInfo);
            employee.FirstName = "Ann";
            employee.eMail = "ann@example.com";
            employee.UserFields.Fields.Item("U_v33_IsLoginEnabled").Value = "Y";
            Assert.Equal(0, employee.Add());
            addOn.Query("ALTER TABLE OHEM ADD COLUMN \"userId\" INTEGER");
            addOn.Query("UPDATE OHEM SET \"userId\" = 7");
            if (token != null)
            {
                addOn.AddRow("ZEDS_SSOTOKENS", "1", "U_WebUserID", "ann@example.com", "U_SSOToken", token, "U_TimeStamp", DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            using (var portal = new LocalService(request => string.Empty))
            {
                string address = portal.Url.TrimEnd('/');
                addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZQPCFG1", "U_zed_Config", BaseConfig<QueryPortalConfig>.Serialize(new QueryPortalConfig { WebPortalAddress = address }));
                SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSDashboard");
                string url = ((SAPbouiCOM.WebBrowser)form.Items.Item("zedBrowser").Specific).Url.Replace(address, string.Empty);
                if (token != null)
                {
                    addOn.Write("url", url);
                    addOn.Write("tokens", string.Join(",", addOn.Query("SELECT \"U_SSOToken\" FROM \"@ZEDS_SSOTOKENS\"")));
                    return;
                }
                addOn.Write("form", form.TypeEx);
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write("requests", string.Join(",", portal.Requests.Select(r => r.HttpMethod + " " + r.Url.AbsolutePath)));
                string stored = addOn.Query("SELECT \"U_SSOToken\" FROM \"@ZEDS_SSOTOKENS\"").Single();
                addOn.Write("url", Uri.UnescapeDataString(url).Replace(stored, "(token)"));
                addOn.Write("tokens", string.Join(",", addOn.Query("SELECT \"U_WebUserID\" FROM \"@ZEDS_SSOTOKENS\"")));
                addOn.Write("refresh", form.Items.Item("btnRefresh").Visible ? 1 : 0);
            }
        }

        [Fact]
        public void ManageDashboardsRefusesAtTheLicensingCheck()
        {
            // The licensing database (SQL Server) does not answer: the form says so and closes.
            Assert.Equal("message Error connecting to Licensing Database. Please verify the database is installed and running, then restart the Add-on.|forms 0",
                AddOnSession.Run(typeof(DashboardTests), nameof(ManageDashboards)));
        }

        public static void ManageDashboards(AddOnSession addOn)
        {
            addOn.ClickMenu("ZEDSB1ManageDashboard");
            addOn.Write(addOn.Messages.Select(m => "message " + m.Replace("\n", " ")));
            addOn.Write("forms", Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == "ZEDS_ManageDashboards"));
        }
    }
}
