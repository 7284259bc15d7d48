using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using B1ServerEnabler;
using B1ServerEnabler.Config;
using MetaDataInstaller;
using SAPbobsCOM;
using Xunit;

namespace Suite.Tests.ServerManager
{
    /// <summary>
    /// The stored queries the portals, the search engine, the expense service and the opportunity
    /// manager run through the enabler, installed from the shipped packages by the metadata
    /// installer as the licence administration runs it (the shared package before each module's),
    /// and read back from the company through the DI API.
    /// </summary>
    [Collection("SBO_DATA_DIR")]
    public class StoredQueryPackageTests
    {
        /// <summary>
        /// Each query the callers ask the enabler for ("category/name", no category for the
        /// B1WebAPI one) and the parameters they pass.
        /// </summary>
        private static readonly string[] Callers =
        {
            "SearchEngineItems", "SearchEngineItem?ItemCode", "SearchEngineItemCounts", "SearchEngineItemsBetween?StartNum&EndNum",
            "SearchEngineItemsToUpdate?LastB1TimeStamp", "PortalMenu?0&1&2&3", "PortalMenuRoles", "ExistsQuery?B1Query&B1Category",
            "_QPT_MENUS_LOCALE?PortalApp&Locale", "_QPT_REPORTS?APPID", "_QPT_QUERY_LINKS?QUERY", "_QPT_QUERY_CONFIG?QUERY&TYPE&name&AssignedUser",
            "_QPT_DELETE_LAYOUTS?QUERY&TYPE&name", "_QPT_OBS_LAYOUTS?AssignedUser&Query&DisplayType", "GetThumbnailInfo?reportId",
            "CP/AccountBalance?CARDCODE&b1webid", "CP/BPAddresses?CARDCODE&addresstype", "CP/QuoteIsEditable?docEntry", "CP/ServiceCallDetails?callID",
            "CP/ServiceCallActivities?callID", "CP/RecentActivity?CARDCODE", "CP/StoreFrontAssignedCollections", "CP/GetWeightUnits",
            "CP/ExpenseRateProviders", "CP/EmailRecipients?CardCode&CustomersOnly", "QUADAVIA/DASH_ORDERS?query&CARDCODE&BRANCHID",
            "QueryPortal/IsOrderEditable?docEntry&CardCode", "QueryPortal/IsQuoteEditable?docEntry&CardCode", "QueryPortal/IsOrderCancelable?docEntry&CardCode",
            "QueryPortal/IsQuoteCancelable?docEntry&CardCode", "QueryPortal/SalesPersonHasAccess?SlpCode&CardCode", "QueryPortal/SSOTokenCheck?Token",
            "QueryPortal/GetEmailEmpID?eMail", "QueryPortal/ItemPrice?CardCode&ItemCode", "QueryPortal/EmailRecipients?CardCode&CustomersOnly",
            "VendorPortal/EmailRecipients?CardCode&CustomersOnly", "Expense/ExpensePaidByList", "Expense/ExpenseCategoryList", "Expense/SVC_BOOKING_POS",
            "Expense/SVC_CLAIMS_POS", "Expense/SVC_CheckForExistingPOByTransId?TransId", "Expense/GetApproverList?DocEntry&DocType",
            "Expense/LinkAttachmentToPO?AttachID&DocEntry", "Expense/GetAvailableCreditCardLines?empid", "Expense/GetAvailableCreditCardLinesDetails?empid",
            "Expense/ExpenseUsers", "Expense/GLSegmentDimensionDetails", "Expense/GLAllAccountsDetails", "Expense/GetEmployeeGLConfig?empId",
            "Expense/ExpenseConfiguredUdfs", "Dashboard/Dashboards", "Dashboard/Dashboard Widgets", "Dashboard/Dashboard Layouts",
            "Dashboard/DeleteDashboardLayoutByIdUserId?DashboardID", "OP/_OMAN_UDFS?TABLENAME", "OP/_OMAN_SALESOPPS?DatePart&SlpCode",
            "OP/_OMAN_OPPS_CARDCODE?SPCODE&cardCode", "OP/_OMAN_OPPDETAIL_CARDCODE?SPCODE&OPPNUM", "OP/_OMAN_SALESOPP_PT?SPCODE&OPPNUM",
            "OP/_OMAN_SALESOPP_GEN?SPCODE&OPPNUM", "OP/_OMAN_SALESOPP_STAGES?SPCODE&OPPNUM", "OP/_OMAN_SALESOPP_PARTNERS?SPCODE&OPPNUM",
            "OP/_OMAN_SALESOPP_COMP?SPCODE&OPPNUM", "OP/_OMAN_SALESOPP_SUMMARY?SPCODE&OPPNUM", "OP/_OMAN_SALESOPP_ACT?SPCODE&OPPNUM",
            "OP/_OMAN_SALESOPP_INTS?SPCODE&OPPNUM", "OP/_OMAN_BPCODE_CHECK?TEXTVAL", "OP/_OMAN_SALESOPP_CARDCODE?SPCODE&cardCode",
            "OP/_OMAN_POPITEMS_CARDCODE?SPCODE&cardCode", "OP/_OMAN_ADDY_CARDCODE?SPCODE&cardCode", "OP/_OMAN_CONTACTS_CARDCODE?SPCODE&cardCode",
            "OP/_OMAN_ORDERS_CARDCODE?SPCODE&cardCode", "OP/_OMAN_QUOTES_CARDCODE?SPCODE&cardCode", "OP/_OMAN_DELIVERY_CARDCODE?SPCODE&cardCode",
            "OP/_OMAN_INVOICE_CARDCODE?SPCODE&cardCode", "OP/_OMAN_ACT_CARDCODE?SPCODE&cardCode", "OP/_OMAN_BP_SERVICE?SPCODE&cardCode",
            "OP/_OMAN_ACT_STAGES?OPPNUM", "OP/_OMAN_ACT_CALVIEW?SPCODE&STARTDATE&ENDDATE", "OP/_OMAN_ACT_LIST?SPCODE",
            "OP/_OMAN_BPSEARCH?SPCODE&SearchStr", "OP/_OMAN_OPPSEARCH?SPCODE&SearchStr"
        };

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ModulePackagesGiveEachCallerOneQueryReadingOnlyTheParametersItPasses(bool isHana)
        {
            string dir = Path.Combine(Path.GetTempPath(), "queries-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "SBODEMO.db"), string.Empty);
            File.WriteAllText(Path.Combine(dir, "EnablerConfig.xml"),
                "<EnablerConfig><CompanyList><CompanyConnectionInfo><Name>SBODEMO</Name><Server>127.0.0.1</Server><CompanyDb>SBODEMO</CompanyDb>" +
                "<B1UserName>manager</B1UserName><IsHana>" + isHana.ToString().ToLower() + "</IsHana></CompanyConnectionInfo></CompanyList></EnablerConfig>");
            File.WriteAllText(Path.Combine(dir, "app.config"),
                "<configuration><appSettings><add key=\"enabler.config.key\" value=\"" + dir + "/EnablerConfig.xml\" /></appSettings></configuration>");
            // A copy of the shipped tree, since re-installing writes the replaced queries' backups there.
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Metadata");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, "Metadata", file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable("SBO_DATA_DIR", dir);
            AppDomain domain = AppDomain.CreateDomain(dir, null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(dir, "app.config")
            });
            try
            {
                var installer = (Installer)domain.CreateInstanceAndUnwrap(typeof(Installer).Assembly.FullName, typeof(Installer).FullName);
                Dictionary<string, string> stored = installer.InstallAndReadQueries(Path.Combine(dir, "Metadata"), "ZPORC", "ZQP", "ZWEBAPI");

                Assert.True(Directory.GetFiles(Path.Combine(dir, "Metadata", "WELNOTRA", "query_bkups", "SBODEMO")).Length > 0);
                foreach (string caller in Callers)
                {
                    string[] path = caller.Split('?');
                    string category = path[0].Contains("/") ? "B1WebAPI_" + path[0].Substring(0, path[0].IndexOf('/')) : "B1WebAPI";
                    string name = path[0].Substring(path[0].IndexOf('/') + 1);
                    // The enabler on HANA also looks in B1WebAPI, so the name is found once in the
                    // caller's category or there.
                    List<string> found = stored.Keys.Where(k => k == category + "/" + name || k == "B1WebAPI/" + name).ToList();
                    Assert.Equal(new[] { category + "/" + name }, found);
                    string[] passed = path.Length > 1 ? path[1].Split('&') : new string[0];
                    Assert.All(Regex.Matches(stored[found[0]], @"\[%(\w*)\]").Cast<Match>(), m => Assert.Contains(m.Groups[1].Value, passed));
                }
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("SBO_DATA_DIR", null);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The installer run as the licence administration runs it, in the test domain.</summary>
        public class Installer : MarshalByRefObject
        {
            public Dictionary<string, string> InstallAndReadQueries(string metadata, params string[] modules)
            {
                CompanyConnectionInfo cci = B1EnablerConfigManager.EnablerConfig.CompanyList[0];
                Company company = new RunnerFactory(cci.Name).GetCompany();
                foreach (string module in modules)
                {
                    new InstallRunner { FolderLocation = Path.Combine(metadata, "WELNOTRA"), OCompany = company, CurrentCompanyConnectionInfo = cci }.Install(true);
                    new InstallRunner { FolderLocation = Path.Combine(metadata, module), OCompany = company, CurrentCompanyConnectionInfo = cci }.Install(true);
                }

                var queries = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                queries.DoQuery("SELECT T1.\"CatName\", T0.\"QName\", T0.\"QString\" FROM OUQR T0 INNER JOIN OQCN T1 ON T1.\"CategoryId\" = T0.\"QCategory\"");
                var stored = new Dictionary<string, string>();
                for (; !queries.EoF; queries.MoveNext())
                {
                    // A query stored twice makes Add throw.
                    stored.Add(queries.Fields.Item(0).Value + "/" + queries.Fields.Item(1).Value, (string)queries.Fields.Item(2).Value);
                }
                return stored;
            }
        }
    }
}
