using System.Linq;
using SAPbobsCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's portal menus, menu entries, reports, translations and categories (043),
    /// through its menu handler and forms on a company from the metadata packages (AddOnSession).
    /// </summary>
    public class PortalMenusAndReportsTests
    {
        [Fact]
        public void MenuCategoriesAndAnEntryAreAddedInOrderAndListed()
        {
            // The entry is a grid report on the stored query, in the first category; Sales then
            // moves up, and the categories' orders are saved.
            Assert.Equal("entries Open Orders;Grid|categories Sales;0|Finance;1|" +
                "category Sales;1001;1|category Finance;1001;2|entry Open Orders;Finance;G;1001;1|query Open Orders;B1WebAPI_QueryPortal;300",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(AddCategoriesAndEntry), "ZQP"));
        }

        public static void AddCategoriesAndEntry(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR WHERE \"CardCode\" = '[%CardCode]'");
            addOn.ClickMenu("ZEDSB1ListMenuEntries");
            addOn.Set("MenuCmb", "1001");
            foreach (string category in new[] { "Finance", "Sales" })
            {
                addOn.Press("AddCBtn");
                addOn.Set("CatTxt", category);
                addOn.Press("1");
            }
            addOn.ClickCell("CatMtx", "Cat", 1);
            addOn.Press("AddMEBtn");
            addOn.Set("NameTxt", "Open Orders");
            addOn.Set("TypeCmb", "G");
            addOn.Set("QCatCmb", addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = 'B1WebAPI_QueryPortal'")[0]);
            addOn.Set("QueryCmb", addOn.Query("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = 'Open Orders'")[0]);
            addOn.Press("1");
            addOn.Form.Close();
            addOn.Write("entries " + string.Join("|", addOn.Rows("MenuMtx", "MEName", "MType")));
            addOn.ClickCell("CatMtx", "Cat", 2);
            addOn.Press("UpCBtn");
            addOn.Write(addOn.Messages);
            addOn.Write("categories " + string.Join("|", addOn.Rows("CatMtx", "Cat", "Nro")));
            addOn.Write(addOn.Query("SELECT 'category ' || \"Name\" || ';' || \"U_PortalParentMenuID\" || ';' || \"U_MenuOrder\" FROM \"@ZEDS_CATEGORIES\" ORDER BY \"U_MenuOrder\""));
            addOn.Write(addOn.Query("SELECT 'entry ' || T0.\"Name\" || ';' || T1.\"Name\" || ';' || T0.\"U_DisplayType\" || ';' || T0.\"U_PortalParentMenuID\" || ';' || T0.\"U_MenuOrder\" " +
                "FROM \"@ZEDS_MENUMASTER\" T0 JOIN \"@ZEDS_CATEGORIES\" T1 ON T1.\"Code\" = T0.\"U_CategoryId\""));
            addOn.Write(addOn.Query("SELECT 'query ' || T0.\"U_B1QueryName\" || ';' || T1.\"CatName\" || ';' || T0.\"U_SecondsToCache\" FROM \"@ZEDS_QUERYMASTER\" T0 " +
                "JOIN OQCN T1 ON T1.\"CategoryId\" = T0.\"U_B1QueryCategory\" JOIN \"@ZEDS_MENUMASTER\" T2 ON T2.\"U_QueryMasterId\" = T0.\"Code\""));
        }

        [Fact]
        public void ClickingBesideTheCategoriesLeavesTheFormUnfrozen()
        {
            Assert.Equal("frozen False", AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(ClickBesideCategories), "ZQP"));
        }

        public static void ClickBesideCategories(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CATEGORIES", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "1");
            addOn.ClickMenu("ZEDSB1ListMenuEntries");
            addOn.Set("MenuCmb", "1001");
            addOn.Press("CatMtx");
            addOn.Write(addOn.Messages);
            addOn.Write("frozen", addOn.Form.Frozen);
        }

        [Fact]
        public void OnlyEmptyCategoriesAndNonSystemEntriesAreRemovedAndAnEntryGoesWithItsQuery()
        {
            Assert.Equal("The selected category cannot be removed There are currently menu entries assigned to the category|" +
                "The system menu entries cannot be deleted.|Are you sure you want remove the Menu Entry?|Are you sure you want remove the Category?|" +
                "categories Finance;1|entries Dashboard|left R2;0;0;0;0",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(RemoveEntries), "ZQP"));
        }

        public static void RemoveEntries(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CATEGORIES", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "1");
            addOn.AddRow("ZEDS_CATEGORIES", "C2", "U_PortalParentMenuID", "1001", "U_MenuOrder", "2");
            addOn.Query("UPDATE \"@ZEDS_CATEGORIES\" SET \"Name\" = CASE \"Code\" WHEN 'C1' THEN 'Finance' ELSE 'Empty' END");
            addOn.AddRow("ZEDS_MENUMASTER", "R1", "U_CategoryId", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "1", "U_DisplayType", "G", "U_QueryMasterId", "Q1");
            addOn.AddRow("ZEDS_MENUMASTER", "R2", "U_CategoryId", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "2", "U_DisplayType", "S", "U_System", "Y");
            addOn.Query("UPDATE \"@ZEDS_MENUMASTER\" SET \"Name\" = CASE \"Code\" WHEN 'R1' THEN 'Open Orders' ELSE 'Dashboard' END");
            addOn.AddRow("ZEDS_QUERYMASTER", "Q1", "U_B1QueryName", "Open Orders");
            addOn.AddRow("ZEDS_QUERYPARAM", "P1", "U_PortalQueryID", "Q1", "U_ParamName", "CardCode", "U_ParamType", "X");
            addOn.AddRow("ZEDS_USERPARAMS", "U1", "U_PortalQueryID", "Q1", "U_ParamName", "Status", "U_DataType", "List");
            addOn.AddRow("ZEDS_USERPARAMLISTS", "V1", "U_ParamCode", "U1", "U_Text", "Open", "U_Value", "O");
            addOn.ClickMenu("ZEDSB1ListMenuEntries");
            addOn.Set("MenuCmb", "1001");
            addOn.Press("DelCBtn");
            addOn.ClickCell("MenuMtx", "MEName", 2);
            addOn.Press("DelMEBtn");
            addOn.ClickCell("MenuMtx", "MEName", 1);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("DelMEBtn");
            addOn.ClickCell("CatMtx", "Cat", 2);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("DelCBtn");
            addOn.Write(addOn.Messages);
            addOn.Write("categories " + string.Join("|", addOn.Rows("CatMtx", "Cat", "Nro")));
            addOn.ClickCell("CatMtx", "Cat", 1);
            addOn.Write("entries " + string.Join("|", addOn.Rows("MenuMtx", "MEName")));
            addOn.Write("left " + string.Join(";", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_MENUMASTER\"").Concat(
                new[] { "ZEDS_QUERYMASTER", "ZEDS_QUERYPARAM", "ZEDS_USERPARAMS", "ZEDS_USERPARAMLISTS" }.Select(t => addOn.Query("SELECT COUNT(*) FROM \"@" + t + "\"")[0]))));
        }

        [Fact]
        public void ATakenCategoryOrMenuEntryNameIsRefused()
        {
            Assert.Equal("category The Category Name already exist BRASANIX_CategoryMenu|entry The Menu Entry Name already exist ZEDS_MenuEntry|categories 1|entries 1",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(TakenNames), "ZQP"));
        }

        public static void TakenNames(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CATEGORIES", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "1");
            addOn.AddRow("ZEDS_MENUMASTER", "R1", "U_CategoryId", "C1", "U_PortalParentMenuID", "1001", "U_MenuOrder", "1", "U_DisplayType", "S");
            addOn.Query("UPDATE \"@ZEDS_CATEGORIES\" SET \"Name\" = 'Finance'");
            addOn.Query("UPDATE \"@ZEDS_MENUMASTER\" SET \"Name\" = 'Help'");
            addOn.ClickMenu("ZEDSB1ListMenuEntries");
            addOn.Set("MenuCmb", "1001");
            addOn.Press("AddCBtn");
            addOn.Set("CatTxt", "Finance");
            addOn.Press("1");
            addOn.Write("category " + addOn.Application.StatusBar.Text, addOn.Form.TypeEx);
            addOn.Form.Close();
            addOn.Press("AddMEBtn");
            addOn.Set("NameTxt", "Help");
            addOn.Set("TypeCmb", "S");
            addOn.Set("URLTxt", "http://127.0.0.1/help");
            addOn.Set("OpenLnkCmb", "_blank");
            addOn.Press("1");
            addOn.Write("entry " + addOn.Application.StatusBar.Text, addOn.Form.TypeEx);
            addOn.Write("categories", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_CATEGORIES\"")[0]);
            addOn.Write("entries", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_MENUMASTER\"")[0]);
        }

        [Fact]
        public void AReportIsAddedInANewCategoryWithItsRoles()
        {
            Assert.Equal("categories All;Finance;Add New Category|reports Open Orders;Grid;Finance;N|" +
                "report Open Orders;ZQP;Finance;G|role Open Orders;ZQPMGR|query Open Orders",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(AddReport), "ZQP"));
        }

        public static void AddReport(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR");
            addOn.AddRow("ZEDS_USERROLES", "ZQPMGR", "U_ApplicationID", "ZQP");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.Set("cmbCat", "New");
            addOn.Set("txtName", "Finance");
            addOn.Press("1");
            addOn.Press("2");
            addOn.Write("categories " + string.Join(";", Descriptions(addOn.Form, "cmbCat")));
            addOn.Set("cmbCat", addOn.Query("SELECT \"Code\" FROM \"@ZEDS_CATEGORIES\" WHERE \"Name\" = 'Finance'")[0]);
            addOn.Press("btnNew");
            addOn.Set("NameTxt", "Open Orders");
            addOn.Set("TypeCmb", "G");
            addOn.SetCell("RoleMtx", "Sel", 1, "Y");
            addOn.Set("QCatCmb", addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = 'B1WebAPI_QueryPortal'")[0]);
            addOn.Set("QueryCmb", addOn.Query("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = 'Open Orders'")[0]);
            addOn.Press("1");
            addOn.Form.Close();
            addOn.Write(addOn.Messages);
            addOn.Write("reports " + string.Join("|", addOn.Rows("mxReports", "Name", "Type", "Category", "Active")));
            addOn.Write(addOn.Query("SELECT 'report ' || T0.\"Name\" || ';' || T0.\"U_AppID\" || ';' || T1.\"Name\" || ';' || T0.\"U_DisplayType\" FROM \"@ZEDS_MENUMASTER\" T0 JOIN \"@ZEDS_CATEGORIES\" T1 ON T1.\"Code\" = T0.\"U_CategoryId\""));
            addOn.Write(addOn.Query("SELECT 'role ' || T0.\"Name\" || ';' || T1.\"U_RoleName\" FROM \"@ZEDS_MENUMASTER\" T0 JOIN \"@ZEDS_USERROLEMTX\" T1 ON T1.\"U_PortalMenuID\" = T0.\"Code\""));
            addOn.Write(addOn.Query("SELECT 'query ' || T0.\"U_B1QueryName\" FROM \"@ZEDS_QUERYMASTER\" T0 JOIN \"@ZEDS_MENUMASTER\" T1 ON T1.\"U_QueryMasterId\" = T0.\"Code\""));
        }

        [Fact]
        public void AReportsParametersComeFromTheUsersProfileOrTheUsersEntry()
        {
            // CardCode is read from the portal user's profile (an XPath parameter), Status is
            // entered by the user with a text default; both are saved with the report's query.
            Assert.Equal("parameters CardCode;X;–|Status;X;–|" +
                "parameters CardCode;X;Customer Code|Status;U;Text|" +
                "profile CardCode;X;X1|user Status;Order Status;Text;O;Y;1",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(ReportParameters), "ZQP"));
        }

        public static void ReportParameters(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR WHERE \"CardCode\" = '[%CardCode]' AND \"DocStatus\" = '[%Status]'");
            addOn.AddRow("ZEDS_XPATHPARAMS", "X1", "U_XPath", "//CardCode");
            addOn.Query("UPDATE \"@ZEDS_XPATHPARAMS\" SET \"Name\" = 'Customer Code'");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.Press("btnNew");
            addOn.Set("NameTxt", "Open Orders");
            addOn.Set("TypeCmb", "G");
            addOn.Set("QCatCmb", addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = 'B1WebAPI_QueryPortal'")[0]);
            addOn.Set("QueryCmb", addOn.Query("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = 'Open Orders'")[0]);
            addOn.Write("parameters " + string.Join("|", addOn.Rows("ParMtx", "Parameter", "ParType", "ParValue")));
            addOn.ClickCell("ParMtx", "ParValue", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Set("ValueCmb", "X1");
            addOn.Press("1");
            addOn.SetCell("ParMtx", "ParType", 2, "U");
            addOn.ClickCell("ParMtx", "ParValue", 2, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Set("LabelTxt", "Order Status");
            addOn.Set("DTypeCmb", "Text");
            addOn.Set("DValueTTxt", "O");
            addOn.Press("1");
            addOn.Write("parameters " + string.Join("|", addOn.Rows("ParMtx", "Parameter", "ParType", "ParValue")));
            addOn.Press("1");
            addOn.Write(addOn.Messages);
            addOn.Write(addOn.Query("SELECT 'profile ' || T0.\"U_ParamName\" || ';' || T0.\"U_ParamType\" || ';' || T0.\"U_XPathParamID\" FROM \"@ZEDS_QUERYPARAM\" T0 " +
                "JOIN \"@ZEDS_MENUMASTER\" T1 ON T1.\"U_QueryMasterId\" = T0.\"U_PortalQueryID\""));
            addOn.Write(addOn.Query("SELECT 'user ' || T0.\"U_ParamName\" || ';' || T0.\"U_Label\" || ';' || T0.\"U_DataType\" || ';' || T0.\"U_DefaultValue\" || ';' || T0.\"U_SaveValues\" || ';' || T0.\"U_ParamSortOrder\" " +
                "FROM \"@ZEDS_USERPARAMS\" T0 JOIN \"@ZEDS_MENUMASTER\" T1 ON T1.\"U_QueryMasterId\" = T0.\"U_PortalQueryID\""));
        }

        [Fact]
        public void AReportsUserParameterIsKeptWhenItsParametersAreRetrievedAgainAndSaved()
        {
            Assert.Equal("parameters Status;U;Text|user Status;Order Status", AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(RetrieveParametersAgain), "ZQP"));
        }

        public static void RetrieveParametersAgain(AddOnSession addOn)
        {
            AddStoredReport(addOn, "SELECT \"DocNum\" FROM ORDR WHERE \"DocStatus\" = '[%Status]'");
            addOn.AddRow("ZEDS_USERPARAMS", "U1", "U_PortalQueryID", "Q1", "U_ParamName", "Status", "U_Label", "Order Status", "U_DataType", "Text");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.ClickCell("mxReports", "Name", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Press("RfshPBtn");
            addOn.Press("RfshPBtn");
            addOn.Press("RfshPBtn");
            addOn.Set("CacheTxt", "600");
            addOn.Press("1");
            addOn.Write(addOn.Messages);
            addOn.Write("parameters " + string.Join("|", addOn.Rows("ParMtx", "Parameter", "ParType", "ParValue")));
            addOn.Write(addOn.Query("SELECT 'user ' || \"U_ParamName\" || ';' || \"U_Label\" FROM \"@ZEDS_USERPARAMS\""));
        }

        [Fact]
        public void DeletingAReportShowsItsLayoutsAndQueryLinksAndDeletesThemWithIt()
        {
            Assert.Equal("message Are you sure you wish to delete this report?|" +
                "message The following configuration was detected for this report:|• Named Layout – 2 saved layouts|• Query Links – 1 query link|" +
                "reports |left 0;0;0;0;0;0;0;0|kept Sales Report",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(DeleteReport), "ZQP"));
        }

        public static void DeleteReport(AddOnSession addOn)
        {
            AddReportRows(addOn);
            addOn.AddRow("ZEDS_NAMEDLAYOUTS", "L1", "U_zed_PortalQueryID", "Q1", "U_zed_LayoutName", "Mine");
            addOn.AddRow("ZEDS_NAMEDLAYOUTS", "L2", "U_zed_PortalQueryID", "Q1", "U_zed_LayoutName", "Shared");
            addOn.AddRow("ZEDS_QUERYLINK", "K1", "U_PortalQueryID", "Q1", "U_LinkColumn", "DocNum");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.ClickCell("mxReports", "Name", 1);
            addOn.Press("btnDel");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("reports " + string.Join("|", addOn.Rows("mxReports", "Name")));
            addOn.Write("left " + string.Join(";", new[] { "ZEDS_MENUMASTER", "ZEDS_QUERYMASTER", "ZEDS_QUERYPARAM", "ZEDS_USERPARAMS", "ZEDS_USERPARAMLISTS", "ZEDS_USERPARAMVAL", "ZEDS_NAMEDLAYOUTS", "ZEDS_QUERYLINK" }
                .Select(t => addOn.Query("SELECT COUNT(*) FROM \"@" + t + "\" WHERE \"Code\" NOT LIKE 'X%'")[0])));
            addOn.Write(addOn.Query("SELECT 'kept ' || \"Name\" FROM \"@ZEDS_MENUMASTER\""));
        }

        [Fact]
        public void AReportWhoseLinksCouldNotBeDeletedIsDeletedOnTheNextTry()
        {
            Assert.Equal("message Are you sure you wish to delete this report?|message The following configuration was detected for this report:|• Query Links – 1 query link|" +
                "message Error deleting selected report.: Error deleting named layout and query links report dependencies.; Abort due to constraint violation|The table is locked; |" +
                "message Are you sure you wish to delete this report?|message The following configuration was detected for this report:|• Query Links – 1 query link|reports",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(DeleteReportAgain), "ZQP"));
        }

        public static void DeleteReportAgain(AddOnSession addOn)
        {
            AddReportRows(addOn);
            addOn.AddRow("ZEDS_QUERYLINK", "K1", "U_PortalQueryID", "Q1", "U_LinkColumn", "DocNum");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            // Another user holds the query links at the first try.
            addOn.Query("CREATE TRIGGER LinksLocked BEFORE DELETE ON \"@ZEDS_QUERYLINK\" BEGIN SELECT RAISE(ABORT, 'The table is locked'); END");
            addOn.ClickCell("mxReports", "Name", 1);
            addOn.Press("btnDel");
            addOn.Query("DROP TRIGGER LinksLocked");
            addOn.ClickCell("mxReports", "Name", 1);
            addOn.Press("btnDel");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("reports " + string.Join("|", addOn.Rows("mxReports", "Name")));
        }

        [Fact]
        public void AReportInAPortalMenuIsNotDeletedAndItsMenuEntriesAreShown()
        {
            Assert.Equal("message Are you sure you wish to delete this report?|" +
                "message Report Open Orders can’t be deleted.|Ensure the following dependencies are removed before deleting this report:|• Menu Entry for Employee Portal – My Orders|" +
                "reports Open Orders;Y|kept 1",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(DeleteReportInMenu), "ZQP"));
        }

        public static void DeleteReportInMenu(AddOnSession addOn)
        {
            AddReportRows(addOn);
            addOn.AddRow("ZEDS_MENU", "M1", "U_MenuType", "1001", "U_Locale", "en-US", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E1", "U_Menu", "M1", "U_WebDisplayName", "My Orders", "U_LinkType", "G", "U_LinkKey", "R1", "U_Active", "Y");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.ClickCell("mxReports", "Name", 1);
            addOn.Press("btnDel");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("reports " + string.Join("|", addOn.Rows("mxReports", "Name", "Active")));
            addOn.Write("kept", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_QUERYMASTER\" WHERE \"Code\" = 'Q1'")[0]);
        }

        [Fact]
        public void AReportsNewTypeReachesEveryPortalMenuEntryLinkingIt()
        {
            Assert.Equal("links E1;P|E2;P", AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(ChangeLinkedReportType), "ZQP"));
        }

        public static void ChangeLinkedReportType(AddOnSession addOn)
        {
            AddStoredReport(addOn, "SELECT \"DocNum\" FROM ORDR");
            addOn.AddRow("ZEDS_MENU", "M1", "U_MenuType", "1001", "U_Locale", "en-US", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E1", "U_Menu", "M1", "U_WebDisplayName", "My Orders", "U_LinkType", "G", "U_LinkKey", "R1", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E2", "U_Menu", "M1", "U_WebDisplayName", "Open Orders", "U_LinkType", "G", "U_LinkKey", "R1", "U_Active", "Y");
            addOn.ClickMenu("ZEDSManageReports");
            addOn.Set("cmbApp", "ZQP");
            addOn.ClickCell("mxReports", "Name", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Set("TypeCmb", "P");
            addOn.Press("1");
            addOn.Write(addOn.Messages);
            addOn.Write("links " + string.Join("|", addOn.Query("SELECT \"Code\" || ';' || \"U_LinkType\" FROM \"@ZEDS_MENUENTRY\" ORDER BY \"Code\"")));
        }

        [Fact]
        public void APortalMenuIsRearrangedAndSavedAsTheMenuQueryReadsIt()
        {
            // Invoices moves up before Open Orders, Help moves in under Reports and News is
            // removed; the saved entries keep their parents and previous siblings.
            Assert.Equal("menus ;Employee Portal Menu - English|" +
                "before Reports;Category;|-- Open Orders;Grid;Open Orders|-- Invoices;Grid;|Help;Static;|News;Static;|" +
                "after Reports;Category;|-- Invoices;Grid;|-- Open Orders;Grid;Open Orders|-- Help;Static;|" +
                "Are you sure you want remove the selected menu option and all its children (if any)?|" +
                "saved E1;;|E2;E1;E3|E3;E1;|E4;E1;E2|button Ok",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(RearrangeMenu), "ZQP"));
        }

        public static void RearrangeMenu(AddOnSession addOn)
        {
            AddReportRows(addOn);
            addOn.AddRow("ZEDS_MENU", "M1", "U_MenuType", "1001", "U_Locale", "en-US", "U_Active", "Y");
            addOn.Query("UPDATE \"@ZEDS_MENU\" SET \"Name\" = 'English' WHERE \"Code\" = 'M1'");
            addOn.AddRow("ZEDS_MENUENTRY", "E1", "U_Menu", "M1", "U_WebDisplayName", "Reports", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E2", "U_Menu", "M1", "U_WebDisplayName", "Open Orders", "U_LinkType", "G", "U_LinkKey", "R1", "U_ParentEntry", "E1", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E3", "U_Menu", "M1", "U_WebDisplayName", "Invoices", "U_LinkType", "G", "U_ParentEntry", "E1", "U_PrevSiblingEntry", "E2", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E4", "U_Menu", "M1", "U_WebDisplayName", "Help", "U_LinkType", "S", "U_PrevSiblingEntry", "E1", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E5", "U_Menu", "M1", "U_WebDisplayName", "News", "U_LinkType", "S", "U_PrevSiblingEntry", "E4", "U_Active", "Y");
            addOn.ClickMenu("ZEDSManageMenu");
            addOn.Set("cmbApp", "ZQP");
            addOn.Write("menus " + string.Join(";", Descriptions(addOn.Form, "cmbMenu")));
            addOn.Set("cmbMenu", "M1");
            addOn.Write("before " + string.Join("|", addOn.Rows("mtxEntries", "Name", "Type", "ItemName")));
            addOn.ClickCell("mtxEntries", "Name", 3);
            addOn.Press("btnUpM");
            addOn.ClickCell("mtxEntries", "Name", 4);
            addOn.Press("btnRightM");
            addOn.ClickCell("mtxEntries", "Name", 5);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("btnDelM");
            addOn.Write("after " + string.Join("|", addOn.Rows("mtxEntries", "Name", "Type", "ItemName")));
            addOn.Press("btnUpdate");
            addOn.Write(addOn.Messages);
            addOn.Write("saved " + string.Join("|", addOn.Query("SELECT \"Code\" || ';' || COALESCE(\"U_ParentEntry\", '') || ';' || COALESCE(\"U_PrevSiblingEntry\", '') FROM \"@ZEDS_MENUENTRY\" ORDER BY \"Code\"")));
            addOn.Write("button", ((SAPbouiCOM.Button)addOn.Form.Items.Item("btnUpdate").Specific).Caption);
        }

        [Fact]
        public void AMenuEntryLinkOpensNothingForACategoryAndLeavesTheFormUnfrozenOnCancel()
        {
            // Reports is a category; Open Orders is a report link, opened with the menu unsaved
            // and the save prompt cancelled.
            Assert.Equal("category ZEDS_ManageMenus Category link types cannot be opened.|" +
                "cancel ZEDS_ManageMenus frozen False|Pending menu changes will be overwritten if you modify this report.|Do you wish to save changes?",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(OpenEntryLinks), "ZQP"));
        }

        public static void OpenEntryLinks(AddOnSession addOn)
        {
            AddReportRows(addOn);
            addOn.AddRow("ZEDS_MENU", "M1", "U_MenuType", "1001", "U_Locale", "en-US", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E1", "U_Menu", "M1", "U_WebDisplayName", "Reports", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E2", "U_Menu", "M1", "U_WebDisplayName", "Open Orders", "U_LinkType", "G", "U_LinkKey", "R1", "U_PrevSiblingEntry", "E1", "U_Active", "Y");
            SAPbouiCOM.Form menus = addOn.ClickMenu("ZEDSManageMenu");
            addOn.Set("cmbApp", "ZQP");
            addOn.Set("cmbMenu", "M1");
            addOn.ClickCell("mtxEntries", "ItemName", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Write("category", addOn.Form.TypeEx, addOn.Application.StatusBar.Text);
            menus.Select();
            addOn.ClickCell("mtxEntries", "Name", 2);
            addOn.Press("btnUpM");
            addOn.Application.MessageBoxAnswers.Enqueue(3);
            addOn.ClickCell("mtxEntries", "ItemName", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            addOn.Write("cancel", addOn.Form.TypeEx, "frozen", addOn.Form.Frozen);
            addOn.Write(addOn.Messages);
        }

        [Fact]
        public void AddingAPortalMenuEntryIsRefusedAtTheLicensingCheck()
        {
            Assert.Equal("Error connecting to Licensing Database.|Please verify the database is installed and running, then restart the Add-on.|" +
                "Unable to open add/edit menu entry form.: LicensingDBConnectionFailed|entries 1",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(AddMenuEntry), "ZQP"));
        }

        public static void AddMenuEntry(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_MENU", "M1", "U_MenuType", "1001", "U_Locale", "en-US", "U_Active", "Y");
            addOn.AddRow("ZEDS_MENUENTRY", "E1", "U_Menu", "M1", "U_WebDisplayName", "Reports", "U_Active", "Y");
            addOn.ClickMenu("ZEDSManageMenu");
            addOn.Set("cmbApp", "ZQP");
            addOn.Set("cmbMenu", "M1");
            addOn.ClickCell("mtxEntries", "Name", 1);
            addOn.Press("btnAddM");
            addOn.Write(addOn.Messages.Select(m => m.Split(';')[0]));
            addOn.Write("entries", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_MENUENTRY\"")[0]);
        }

        [Fact]
        public void ATranslationLabelIsEditedAndSavedToThePortal()
        {
            Assert.Equal("languages ;de-DE|labels Logout;Abmelden;Sign out link|Welcome;Willkommen;Home page title|queries Open Orders;N|" +
                "edit Welcome;Home page title;Willkommen|labels Logout;Abmelden;Sign out link|Welcome;Hallo;Home page title|" +
                "saved {\"Language\":\"de-DE\",\"Resources\":{\"Welcome\":{\"Type\":\"System\",\"Value\":\"Hallo\",\"Comment\":\"Home page title\"}}}|update False",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(SaveLabel), "ZQP"));
        }

        public static void SaveLabel(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR");
            addOn.AddRow("ZEDS_LOCALES", "DE", "U_IsoCode", "de-DE", "U_LanguageName", "German");
            var saved = new System.Collections.Generic.List<string>();
            // The customer portal's resource and query information service (Resource/*, Info/Queries).
            using (var portal = new LocalService(request =>
            {
                string path = request.Url.PathAndQuery;
                if (path == "/Resource/AddOrUpdateResx")
                {
                    saved.Add(request.Body);
                }
                request.ContentType = "application/json";
                return path == "/Info/Queries" ? "{\"Open Orders\":{\"Description\":\"A customer's open orders\",\"Requirements\":\"CardCode\"}}"
                    : path == "/Resource/GetLanguages" ? "[\"de-DE\"]"
                    : path.StartsWith("/Resource/GetResx") ? "{\"Logout\":{\"Value\":\"Abmelden\",\"Comment\":\"Sign out link\"},\"Welcome\":{\"Value\":\"Willkommen\",\"Comment\":\"Home page title\"}}"
                    : "{}";
            }))
            {
                addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZCPCFG1", "U_zed_Config",
                    welnoTra.BLL.Objects.CustomerPortalConfig.Serialize(new welnoTra.BLL.Objects.CustomerPortalConfig { CustomerPortalAddress = portal.Url.TrimEnd('/') }));

                addOn.ClickMenu("ZEDSManageTranslations");
                addOn.Write("languages " + string.Join(";", ((SAPbouiCOM.ComboBox)addOn.Form.Items.Item("cbLang").Specific).ValidValues.Cast<SAPbouiCOM.ValidValue>().Select(v => v.Value)));
                addOn.Set("cbLang", "de-DE");
                addOn.Write("labels " + string.Join("|", addOn.Rows("grAppSet", "Name", "Value", "Comment")));
                addOn.Write("queries " + string.Join("|", addOn.Rows("grQueries", "Query", "Exists")));
                addOn.Form.Items.Item("grAppSet").UserAction(SAPbouiCOM.BoEventTypes.et_MATRIX_LINK_PRESSED, null, 1, "Name");
                addOn.Write("edit", string.Join(";", new[] { "txName", "txComment", "txValue" }.Select(i => ((SAPbouiCOM.EditText)addOn.Form.Items.Item(i).Specific).Value)));
                addOn.Set("txValue", "Hallo");
                addOn.Press("1");
                addOn.Write("labels " + string.Join("|", addOn.Rows("grAppSet", "Name", "Value", "Comment")));
                addOn.Press("btUpdate");
                addOn.Write(addOn.Messages);
                addOn.Write("saved " + string.Join("|", saved));
                addOn.Write("update", addOn.Form.Items.Item("btUpdate").Enabled);
            }
        }

        [Fact]
        public void LabelsAreCopiedFromTheLanguageChosen()
        {
            // French is given German's labels, which the form has not loaded yet.
            Assert.Equal("saved {\"Language\":\"fr-FR\",\"Resources\":{\"Welcome\":{\"Value\":\"Willkommen\",\"Comment\":\"\"}}}",
                AddOnSession.Run(typeof(PortalMenusAndReportsTests), nameof(CopyLabels), "ZQP"));
        }

        public static void CopyLabels(AddOnSession addOn)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", "SELECT \"DocNum\" FROM ORDR");
            addOn.AddRow("ZEDS_LOCALES", "DE", "U_IsoCode", "de-DE", "U_LanguageName", "German");
            addOn.AddRow("ZEDS_LOCALES", "FR", "U_IsoCode", "fr-FR", "U_LanguageName", "French");
            var saved = new System.Collections.Generic.List<string>();
            using (var portal = new LocalService(request =>
            {
                string path = request.Url.PathAndQuery;
                if (path == "/Resource/AddOrUpdateResx")
                {
                    saved.Add(request.Body);
                }
                request.ContentType = "application/json";
                return path == "/Info/Queries" ? "{\"Open Orders\":{\"Description\":\"A customer's open orders\",\"Requirements\":\"CardCode\"}}"
                    : path == "/Resource/GetLanguages" ? "[\"de-DE\",\"fr-FR\"]"
                    : path == "/Resource/GetResx?language=de-DE" ? "{\"Welcome\":{\"Value\":\"Willkommen\",\"Comment\":\"\"}}"
                    : path == "/Resource/GetResx?language=fr-FR" ? "{\"Welcome\":{\"Value\":\"Bienvenue\",\"Comment\":\"\"}}"
                    : path == "/Resource/GetResx" ? "{\"Welcome\":{\"Value\":\"Welcome\",\"Comment\":\"\"}}"
                    : "{}";
            }))
            {
                addOn.AddRow("ZEDS_PORTAL_CONFIG", "ZCPCFG1", "U_zed_Config",
                    welnoTra.BLL.Objects.CustomerPortalConfig.Serialize(new welnoTra.BLL.Objects.CustomerPortalConfig { CustomerPortalAddress = portal.Url.TrimEnd('/') }));
                addOn.ClickMenu("ZEDSManageTranslations");
                addOn.Set("cbApp", "ZQP");
                addOn.Set("cbLang", "fr-FR");
                addOn.Press("btCopySet");
                addOn.Set("cbValue", "de-DE");
                addOn.Application.MessageBoxAnswers.Enqueue(1);
                addOn.Press("btOK");
                addOn.Press("btUpdate");
                addOn.Write("saved " + string.Join("|", saved));
            }
        }

        /// <summary>A grid report of the employee portal on its portal query Q1, with a user parameter; another report (X) of another application.</summary>
        private static void AddReportRows(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_MENUMASTER", "R1", "U_AppID", "ZQP", "U_DisplayType", "G", "U_QueryMasterId", "Q1", "U_PortalParentMenuID", "ZQP");
            addOn.Query("UPDATE \"@ZEDS_MENUMASTER\" SET \"Name\" = 'Open Orders' WHERE \"Code\" = 'R1'");
            addOn.AddRow("ZEDS_QUERYMASTER", "Q1", "U_B1QueryName", "Open Orders");
            addOn.AddRow("ZEDS_QUERYPARAM", "P1", "U_PortalQueryID", "Q1", "U_ParamName", "CardCode", "U_ParamType", "X");
            addOn.AddRow("ZEDS_USERPARAMS", "U1", "U_PortalQueryID", "Q1", "U_ParamName", "Status", "U_DataType", "List");
            addOn.AddRow("ZEDS_USERPARAMLISTS", "V1", "U_ParamCode", "U1", "U_Text", "Open", "U_Value", "O");
            addOn.AddRow("ZEDS_USERPARAMVAL", "W1", "U_PortalQueryID", "Q1", "U_ParamName", "Status", "U_Value", "O");
            addOn.AddRow("ZEDS_MENUMASTER", "X1", "U_AppID", "ZB1VP", "U_DisplayType", "G", "U_QueryMasterId", "X2");
            addOn.Query("UPDATE \"@ZEDS_MENUMASTER\" SET \"Name\" = 'Sales Report' WHERE \"Code\" = 'X1'");
            addOn.AddRow("ZEDS_QUERYMASTER", "X2", "U_B1QueryName", "Sales Report");
        }

        /// <summary>A grid report R1 of the employee portal on its portal query Q1, which runs the stored query Open Orders.</summary>
        private static void AddStoredReport(AddOnSession addOn, string sql)
        {
            AddQuery(addOn, "B1WebAPI_QueryPortal", "Open Orders", sql);
            addOn.AddRow("ZEDS_MENUMASTER", "R1", "U_AppID", "ZQP", "U_DisplayType", "G", "U_QueryMasterId", "Q1", "U_PortalParentMenuID", "ZQP");
            addOn.Query("UPDATE \"@ZEDS_MENUMASTER\" SET \"Name\" = 'Open Orders'");
            addOn.AddRow("ZEDS_QUERYMASTER", "Q1", "U_B1QueryName", "Open Orders", "U_SecondsToCache", "300",
                "U_B1QueryID", addOn.Query("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = 'Open Orders'")[0],
                "U_B1QueryCategory", addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = 'B1WebAPI_QueryPortal'")[0]);
        }

        private static System.Collections.Generic.IEnumerable<string> Descriptions(SAPbouiCOM.Form form, string combo)
        {
            return ((SAPbouiCOM.ComboBox)form.Items.Item(combo).Specific).ValidValues.Cast<SAPbouiCOM.ValidValue>().Select(v => v.Description);
        }

        /// <summary>A stored query of the company (the client's query manager), in the category named.</summary>
        private static void AddQuery(AddOnSession addOn, string category, string name, string sql)
        {
            var query = (UserQueries)addOn.Company.GetBusinessObject(BoObjectTypes.oUserQueries);
            query.QueryCategory = int.Parse(addOn.Query("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" + category + "'")[0]);
            query.QueryDescription = name;
            query.Query = sql;
            Assert.Equal(0, query.Add());
        }
    }
}
