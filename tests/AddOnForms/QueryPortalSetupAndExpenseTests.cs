using System;
using System.Linq;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's query and vendor portal setups and its expense types, categories and rules
    /// (043), through its menus and forms on a company with the ZQP package
    /// (AddOnSession).
    /// </summary>
    public class QueryPortalSetupAndExpenseTests
    {
        [Fact]
        public void VendorPortalSetupSavesItsSettingsAndReadsThemBack()
        {
            // The roles are kept by name and found again by name (the role's code differs).
            Assert.Equal("reloads 1|message Site configuration successfully refreshed.|setups open 0|" +
                "portal address|portal@example.com|127.0.0.1|2525|PasswdRst Y|EnblRptEdt Y|EnableSsl Y|DispLastV N|role Buyer",
                Run(nameof(VendorPortalSettings)));
        }

        public static void VendorPortalSettings(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_USERROLES", "VPBUYER", "U_ApplicationID", "ZB1VP");
            addOn.Query("UPDATE \"@ZEDS_USERROLES\" SET \"Name\" = 'Buyer' WHERE \"Code\" = 'VPBUYER'");
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSVendorConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Set("PasswdRst", "Y");
                addOn.Press("ReportView");
                addOn.Set("EnblRptEdt", "Y");
                addOn.Set("LmtRptCb", "VPBUYER");
                addOn.Press("EmailSetup");
                addOn.Set("DftFrom", "portal@example.com");
                addOn.Set("Smtp", "127.0.0.1");
                addOn.Set("Port", "2525");
                addOn.Set("EnableSsl", "Y");
                addOn.Press("1");
                addOn.Write("reloads", portal.Requests);
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write("setups open", Open(addOn, "ZEDS_VPSetup"));

                Form form = addOn.ClickMenu("ZEDSVendorConfig");
                addOn.Write(addOn.Messages.Skip(1).Select(m => "message " + m));
                addOn.Write(new[] { "WebAddress", "DftFrom", "Smtp", "Port" }.Select(i => Text(form, i)).Select(v => v == portal.Address ? "portal address" : v));
                addOn.Write(new[] { "PasswdRst", "EnblRptEdt", "EnableSsl", "DispLastV" }.Select(i => i + " " + Text(form, i)));
                addOn.Write("role", ((ComboBox)form.Items.Item("LmtRptCb").Specific).Selected.Description);
            }
        }

        [Fact]
        public void QueryPortalSetupSavesItsSettingsAndMappingRulesAndReadsThemBack()
        {
            Assert.Equal("1;Seg;Department;|2;Dim;Cost Centre;|rule form Segment Mapping Rule|Department;From Type;Type Specific;Type Specific|" +
                "1;Seg;Department;From Type;Type Specific;Type Specific|2;Dim;Cost Centre;;;|reloads 1|message Site configuration successfully refreshed.|setups open 0|" +
                "GLSegChk Y|CCDimChk Y|RMERChk Y|RMERTxt 250|EnblRptEdt Y|role Manager|" +
                "1;Seg;Department;From Type;Type Specific;Type Specific|2;Dim;Cost Centre;;;",
                Run(nameof(QueryPortalSettings)));
        }

        public static void QueryPortalSettings(AddOnSession addOn)
        {
            Company(addOn);
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Press("ReportView");
                addOn.Set("EnblRptEdt", "Y");
                addOn.Set("LmtRptCb", "ZQPMGR");
                addOn.Press("ExpPSetup");
                addOn.Set("EnERChk", "Y");
                addOn.Set("RMERChk", "Y");
                addOn.Set("RMERTxt", "250");
                addOn.Press("ExpGL");
                addOn.Set("GLSegChk", "Y");
                addOn.Set("CCDimChk", "Y");
                addOn.Write(addOn.Rows("SRulesMtx", "Code", "Type", "SegDim", "Source"));
                addOn.ClickCell("SRulesMtx", "SegDim", 1, BoCellClickType.ct_Linked);
                addOn.Write("rule form", addOn.Form.Title);
                addOn.Set("SrcCmb", "From Type");
                addOn.Write(string.Join(";", new[] { "SegTxt", "SrcCmb", "RuleCmb", "DefValCmb" }.Select(i => Text(addOn.Form, i))));
                addOn.Press("1");
                addOn.Write(addOn.Rows("SRulesMtx", "Code", "Type", "SegDim", "Source", "Rule", "ValueDes"));
                addOn.Press("1");
                addOn.Write("reloads", portal.Requests);
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write("setups open", Open(addOn, "ZEDS_QPSetup"));

                Form form = addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Write(new[] { "GLSegChk", "CCDimChk", "RMERChk", "RMERTxt", "EnblRptEdt" }.Select(i => i + " " + Text(form, i)));
                addOn.Write("role", ((ComboBox)form.Items.Item("LmtRptCb").Specific).Selected.Description);
                addOn.Write(addOn.Rows("SRulesMtx", "Code", "Type", "SegDim", "Source", "Rule", "ValueDes"));
            }
        }

        [Fact]
        public void QueryPortalSetupIsNotSavedWithASegmentRuleLeftUnset()
        {
            Assert.Equal("message Before save you need configure the follows Segments\\Dimesions: Type: Seg, Seg\\Dim: Department.|" +
                "setups open 1|saved 0", Run(nameof(SegmentRuleLeftUnset)));
        }

        public static void SegmentRuleLeftUnset(AddOnSession addOn)
        {
            Company(addOn);
            addOn.ClickMenu("ZEDSQueryConfig");
            addOn.Press("ExpGL");
            addOn.Set("GLSegChk", "Y");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("setups open", Open(addOn, "ZEDS_QPSetup"));
            addOn.Write("saved", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_PORTAL_CONFIG\" WHERE \"U_zed_Config\" LIKE '%<GLAMethodGLSeg>true%'").Single());
        }

        [Fact]
        public void QueryPortalSetupIsNotSavedWhileAMappingRuleFormIsOpen()
        {
            Assert.Equal("setups open 1|saved 0", Run(nameof(SavedWithRuleFormOpen)));
        }

        public static void SavedWithRuleFormOpen(AddOnSession addOn)
        {
            Company(addOn);
            using (var portal = new Portal())
            {
                Form setup = addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Press("ExpGL");
                addOn.Set("GLSegChk", "Y");
                addOn.ClickCell("SRulesMtx", "SegDim", 1, BoCellClickType.ct_Linked);
                addOn.Set("SrcCmb", "From Type");
                addOn.Press("1");
                addOn.ClickCell("SRulesMtx", "SegDim", 1, BoCellClickType.ct_Linked);
                // OK pressed from the keyboard: et_ITEM_PRESSED with no click before it.
                setup.Items.Item("1").UserAction(BoEventTypes.et_ITEM_PRESSED);
                addOn.Write("setups open", Open(addOn, "ZEDS_QPSetup"));
                addOn.Write("saved", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_PORTAL_CONFIG\" WHERE \"U_zed_Config\" LIKE '%<GLAMethodGLSeg>true%'").Single());
            }
        }

        [Fact]
        public void QueryPortalSetupReadsBackAnAssignedDimensionValueWithItsName()
        {
            Assert.Equal("2;Dim;Cost Centre;Fixed;Assigned;Head Office", Run(nameof(AssignedDimensionValue)));
        }

        public static void AssignedDimensionValue(AddOnSession addOn)
        {
            Company(addOn);
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Press("ExpGL");
                addOn.Set("CCDimChk", "Y");
                addOn.ClickCell("SRulesMtx", "SegDim", 1, BoCellClickType.ct_Linked);
                addOn.Set("SrcCmb", "Fixed");
                addOn.Set("DefValCmb", "CC1");
                addOn.Press("1");
                addOn.Press("1");

                addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Write(addOn.Rows("SRulesMtx", "Code", "Type", "SegDim", "Source", "Rule", "ValueDes"));
            }
        }

        [Fact]
        public void QueryPortalSetupReadsBackTheActivityTypeAndSubjectWithoutAScheduleQuery()
        {
            Assert.Equal("cbActType 2|cbDefSub 5", Run(nameof(ActivityTypeWithoutScheduleQuery)));
        }

        public static void ActivityTypeWithoutScheduleQuery(AddOnSession addOn)
        {
            Company(addOn);
            addOn.Query("INSERT INTO OCLT (\"Code\", \"Name\") VALUES (1, 'Call'), (2, 'Meeting')");
            addOn.Query("INSERT INTO OCLS (\"Code\", \"Name\", \"Type\") VALUES (5, 'Delivery', 2)");
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Press("SalesUser");
                addOn.Set("chkSigCap", "Y");
                addOn.Set("cbActType", "2");
                addOn.Set("cbDefSub", "5");
                addOn.Press("1");

                Form form = addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Write(new[] { "cbActType", "cbDefSub" }.Select(i => i + " " + Text(form, i)));
            }
        }

        [Fact]
        public void CardCodeOptionsClearAndDisableTheOtherOptionsCombos()
        {
            Assert.Equal("optNSeries frozen False CCQCat False CCQuery False NSeries True|" +
                "optCCQuery frozen False CCQCat True CCQuery True NSeries False|" +
                "optCCUser frozen False CCQCat False CCQuery False NSeries False|messages 0",
                Run(nameof(CardCodeOptions)));
        }

        public static void CardCodeOptions(AddOnSession addOn)
        {
            Company(addOn);
            addOn.Query("INSERT INTO NNM1 (\"ObjectCode\", \"Series\", \"SeriesName\", \"DocSubType\") VALUES ('2', 70, 'Customers', 'C')");
            Form form = addOn.ClickMenu("ZEDSQueryConfig");
            addOn.Press("SalesUser");
            foreach (string option in new[] { "optNSeries", "optCCQuery", "optCCUser" })
            {
                addOn.Press(option);
                addOn.Write(option, "frozen", form.Frozen, string.Join(" ", new[] { "CCQCat", "CCQuery", "NSeries" }.Select(c => c + " " + form.Items.Item("cmb" + c).Enabled)));
            }
            addOn.Write("messages", addOn.Messages.Count);
        }

        [Fact]
        public void ConfigurationCheckListsTheExpenseTypesMissingARuleValueUntilTheyAreSet()
        {
            Assert.Equal("check We discovered issues in the setup of Expense Types.|Expense;7;Mileage;Seg;Department|Expense;7;Mileage;Dim;Cost Centre|" +
                "type Expense Type - Edit Mileage|Seg;Department;;Type Specific|Dim;Cost Centre;;Type Specific|" +
                "checked 0|7;1;Fixed for Type;100;2;User Selected;CC1",
                Run(nameof(ConfigurationCheck)));
        }

        public static void ConfigurationCheck(AddOnSession addOn)
        {
            MappingRules(addOn);
            addOn.AddRow("ZEDS_EXPTYPE", "7", "U_Type", "Mileage", "U_ExpCatCode", "1", "U_SortOrder", "1", "U_IsMapped", "Y", "U_NatAcct", "6100", "U_Active", "Y");
            addOn.Query("UPDATE \"@ZEDS_EXPTYPE\" SET \"Name\" = 'Mileage'");
            addOn.ClickMenu("ZEDSQueryConfig");
            addOn.Write("check", Caption(addOn.Form, "Msg2Lbl"));
            addOn.Write(addOn.Rows("6", "Type", "Key", "Name", "DimSeg", "DSName"));
            addOn.ClickCell("6", "Key", 1, BoCellClickType.ct_Linked);
            addOn.Write("type", addOn.Form.Title, Text(addOn.Form, "NameTxt"));
            addOn.Write(addOn.Rows("RuleMtx", "Type", "SegDim", "Rule", "DefVal"));
            MatchRule(addOn, 1, "100");
            MatchRule(addOn, 2, "CC1");
            addOn.Press("1");
            addOn.Press("RefreshBtn");
            addOn.Write("checked", addOn.Rows("6", "Key").Count);
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_Segment_1\", \"U_RuleSeg_1\", \"U_ValSeg_1\", \"U_Dimension_2\", \"U_RuleDim_2\", \"U_ValDim_2\" FROM \"@ZEDS_EXPTYPE\""));
        }

        [Fact]
        public void ExpenseTypeWithAFieldAndMatchRulesIsAddedAndListedInItsCategory()
        {
            Assert.Equal("type Expense Type - New Entry|Seg;Department;;Type Specific|Dim;Cost Centre;;Type Specific|_SYS00000000101 Travel Expenses|" +
                "match rule Seg Department Fixed for Type|Seg;Department;Fixed for Type;Marketing|Dim;Cost Centre;User Selected;Head Office|" +
                "field U_Miles|U_Vehicle;Vehicle;Y|Taxi;6200200;Taxi Fares;Y|Mileage;;;Y|" +
                "1;Mileage;1;2;Y;6100;Fixed for Type;200;User Selected;CC1|1;U_Vehicle;Vehicle;Y;1;A",
                Run(nameof(NewExpenseType)));
        }

        public static void NewExpenseType(AddOnSession addOn)
        {
            MappingRules(addOn);
            addOn.AddRow("ZEDS_EXPAVAILUDFS", "1", "U_FieldName", "U_Miles", "U_Type", "N");
            addOn.AddRow("ZEDS_EXPAVAILUDFS", "2", "U_FieldName", "U_Vehicle", "U_Type", "A");
            addOn.AddRow("ZEDS_EXPTYPE", "9", "U_GLAcct", "_SYS00000000102", "U_ExpCatCode", "1", "U_SortOrder", "1", "U_IsMapped", "N", "U_Active", "Y");
            addOn.Query("UPDATE \"@ZEDS_EXPTYPE\" SET \"Name\" = 'Taxi'");
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Press("AddETBtn");
            addOn.Write("type", addOn.Form.Title);
            addOn.Set("NameTxt", "Mileage");
            addOn.Set("ActiveChk", "Y");
            addOn.Press("MAccOpt");
            addOn.Write(addOn.Rows("RuleMtx", "Type", "SegDim", "Rule", "DefVal"));
            addOn.Form.Items.Item("NGLAccTxt").ChooseFromList("_SYS00000000101");
            addOn.Write(Text(addOn.Form, "NGLAccTxt"), Text(addOn.Form, "NAccNTxt"));
            addOn.ClickCell("RuleMtx", "SegDim", 1, BoCellClickType.ct_Linked);
            addOn.Write("match rule", Text(addOn.Form, "TypeTxt"), Text(addOn.Form, "SegDimTxt"), Text(addOn.Form, "RuleCmb"));
            addOn.Set("ValueCmb", "200");
            addOn.Press("1");
            MatchRule(addOn, 2, "CC1");
            addOn.Write(addOn.Rows("RuleMtx", "Type", "SegDim", "Rule", "DefVal"));
            addOn.Press("AddBtn");
            addOn.Write("field", Text(addOn.Form, "FNameCmb"));
            addOn.Set("FNameCmb", "U_Vehicle");
            addOn.Set("LabelTxt", "Vehicle");
            addOn.Set("ReqChk", "Y");
            addOn.Press("1");
            addOn.Write(addOn.Rows("10", "FName", "Label", "Req"));
            addOn.Press("1");
            addOn.Write(addOn.Rows("Matrix", "Name", "GLAcc", "AccName", "Active"));
            addOn.Write(addOn.Query("SELECT \"Code\", \"Name\", \"U_ExpCatCode\", \"U_SortOrder\", \"U_IsMapped\", \"U_NatAcct\", \"U_RuleSeg_1\", \"U_ValSeg_1\", \"U_RuleDim_2\", \"U_ValDim_2\" FROM \"@ZEDS_EXPTYPE\" WHERE \"Code\" <> '9'"));
            addOn.Write(addOn.Query("SELECT \"U_ExpenseType\", \"U_FieldName\", \"U_Label\", \"U_Required\", \"U_Order\", \"U_Type\" FROM \"@ZEDS_EXPENSE_UDFS\""));
        }

        [Fact]
        public void ExpenseTypeIsNotSavedWhileAMatchRuleFormIsOpen()
        {
            Assert.Equal("saved 0", Run(nameof(TypeSavedWithRuleFormOpen)));
        }

        public static void TypeSavedWithRuleFormOpen(AddOnSession addOn)
        {
            MappingRules(addOn);
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Press("AddETBtn");
            Form type = addOn.Form;
            addOn.Set("NameTxt", "Mileage");
            addOn.Press("MAccOpt");
            type.Items.Item("NGLAccTxt").ChooseFromList("_SYS00000000101");
            MatchRule(addOn, 1, "200");
            MatchRule(addOn, 2, "CC1");
            addOn.ClickCell("RuleMtx", "SegDim", 1, BoCellClickType.ct_Linked);
            type.Select();
            addOn.Press("1");
            addOn.Write("saved", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_EXPTYPE\" WHERE \"Name\" = 'Mileage'").Single());
        }

        [Fact]
        public void MatchRulesReopenWithTheirRuleSelected()
        {
            Assert.Equal("rules Fixed for Type User Selected|Seg;Department;Fixed for Type;Marketing|Dim;Cost Centre;User Selected;Head Office",
                Run(nameof(ReopenMatchRules)));
        }

        public static void ReopenMatchRules(AddOnSession addOn)
        {
            MappingRules(addOn);
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Press("AddETBtn");
            addOn.Press("MAccOpt");
            MatchRule(addOn, 1, "200");
            MatchRule(addOn, 2, "CC1");
            var rules = new System.Collections.Generic.List<string>();
            for (int row = 1; row <= 2; row++)
            {
                addOn.ClickCell("RuleMtx", "SegDim", row, BoCellClickType.ct_Linked);
                rules.Add(Text(addOn.Form, "RuleCmb"));
                addOn.Press("1");
            }
            addOn.Write("rules", string.Join(" ", rules));
            addOn.Write(addOn.Rows("RuleMtx", "Type", "SegDim", "Rule", "DefVal"));
        }

        [Fact]
        public void ExpenseTypeWithASingleAccountIsAddedUnderThePortalSetupsDefaults()
        {
            // With no G/L mapping method on, the type takes a single account.
            Assert.Equal("type Expense Type - New Entry|options False False|6200200 Taxi Fares|Parking;6200200;Taxi Fares;Y|" +
                "Parking;1;1;N;_SYS00000000102;;Car parks and meters;Y",
                Run(nameof(SingleAccountExpenseType)));
        }

        public static void SingleAccountExpenseType(AddOnSession addOn)
        {
            Company(addOn);
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Press("AddETBtn");
            addOn.Write("type", addOn.Form.Title);
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("options", addOn.Form.Items.Item("SAccOpt").Enabled, addOn.Form.Items.Item("MAccOpt").Enabled);
            addOn.Set("NameTxt", "Parking");
            addOn.Set("HelpTxt", "Car parks and meters");
            addOn.Set("ActiveChk", "Y");
            addOn.Form.Items.Item("GLAccTxt").ChooseFromList("_SYS00000000102");
            addOn.Write(Text(addOn.Form, "GLAccTxt"), Text(addOn.Form, "AccNTxt"));
            addOn.Press("1");
            addOn.Write(addOn.Rows("Matrix", "Name", "GLAcc", "AccName", "Active"));
            addOn.Write(addOn.Query("SELECT \"Name\", \"U_ExpCatCode\", \"U_SortOrder\", \"U_IsMapped\", \"U_GLAcct\", \"U_NatAcct\", \"U_Help\", \"U_Active\" FROM \"@ZEDS_EXPTYPE\""));
        }

        [Fact]
        public void ExpenseTypeIsNotSavedWithoutANameOrNaturalAccountOrWithATakenName()
        {
            Assert.Equal("Must enter the Name field|Must select the natural account|The Name already exist|types open 1|types 1",
                Run(nameof(RefusedExpenseTypes)));
        }

        public static void RefusedExpenseTypes(AddOnSession addOn)
        {
            MappingRules(addOn);
            addOn.AddRow("ZEDS_EXPTYPE", "9", "U_GLAcct", "_SYS00000000102", "U_ExpCatCode", "1", "U_SortOrder", "1", "U_IsMapped", "N", "U_Active", "Y");
            addOn.Query("UPDATE \"@ZEDS_EXPTYPE\" SET \"Name\" = 'Taxi'");
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Press("AddETBtn");
            addOn.Press("1");
            addOn.Write(addOn.Application.StatusBar.Text);
            addOn.Set("NameTxt", "Taxi");
            addOn.Press("MAccOpt");
            addOn.Press("1");
            addOn.Write(addOn.Application.StatusBar.Text);
            addOn.Press("SAccOpt");
            addOn.Press("1");
            addOn.Write(addOn.Application.StatusBar.Text);
            addOn.Write("types open", Open(addOn, "ZEDS_ExpenseType"));
            addOn.Write("types", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_EXPTYPE\"").Single());
        }

        [Fact]
        public void ExpenseTypeFieldsAreRelabelledAndReordered()
        {
            Assert.Equal("U_Miles;Miles;N|U_Vehicle;Vehicle;Y|field Expense Type - Edit Field U_Miles False|U_Vehicle;Vehicle;Y|U_Miles;Miles driven;N|" +
                "11;U_Vehicle;Vehicle;1|12;U_Miles;Miles driven;2",
                Run(nameof(ReorderedFields)));
        }

        public static void ReorderedFields(AddOnSession addOn)
        {
            Company(addOn);
            addOn.AddRow("ZEDS_EXPAVAILUDFS", "1", "U_FieldName", "U_Miles", "U_Type", "N");
            addOn.AddRow("ZEDS_EXPAVAILUDFS", "2", "U_FieldName", "U_Vehicle", "U_Type", "A");
            addOn.AddRow("ZEDS_EXPTYPE", "7", "U_GLAcct", "_SYS00000000101", "U_ExpCatCode", "1", "U_SortOrder", "1", "U_IsMapped", "N", "U_Active", "Y");
            addOn.AddRow("ZEDS_EXPENSE_UDFS", "11", "U_ExpenseType", "7", "U_FieldName", "U_Vehicle", "U_Label", "Vehicle", "U_Required", "Y", "U_Order", "2", "U_Type", "A");
            addOn.AddRow("ZEDS_EXPENSE_UDFS", "12", "U_ExpenseType", "7", "U_FieldName", "U_Miles", "U_Label", "Miles", "U_Required", "N", "U_Order", "1", "U_Type", "N");
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.ClickCell("Matrix", "Name", 1, BoCellClickType.ct_Linked);
            addOn.Write(addOn.Rows("10", "FName", "Label", "Req"));
            addOn.ClickCell("10", "FName", 1, BoCellClickType.ct_Linked);
            addOn.Write("field", addOn.Form.Title, Text(addOn.Form, "FNameCmb"), addOn.Form.Items.Item("FNameCmb").Enabled);
            addOn.Set("LabelTxt", "Miles driven");
            addOn.Press("1");
            addOn.ClickCell("10", "Blank", 2);
            addOn.Press("UpBtn");
            addOn.Write(addOn.Rows("10", "FName", "Label", "Req"));
            addOn.Press("1");
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_FieldName\", \"U_Label\", \"U_Order\" FROM \"@ZEDS_EXPENSE_UDFS\" ORDER BY \"Code\""));
        }

        [Fact]
        public void ExpenseTypesMoveUpAndDownInTheirCategoryAndAreRemovedWithTheirFields()
        {
            Assert.Equal("Taxi|Hotel|Meals|Taxi|Meals|Hotel|Meals|Taxi|Hotel|Meals;1|Taxi;2|Hotel;3|" +
                "Meals|Hotel|types 2|fields 0", Run(nameof(ReorderedExpenseTypes)));
        }

        public static void ReorderedExpenseTypes(AddOnSession addOn)
        {
            ExpenseTypes(addOn);
            addOn.AddRow("ZEDS_EXPENSE_UDFS", "11", "U_ExpenseType", "1", "U_FieldName", "U_Vehicle", "U_Label", "Vehicle", "U_Order", "1");
            addOn.ClickMenu("ZEDSB1ManageExpTypes");
            addOn.Set("CatCmb", "1");
            addOn.Write(addOn.Rows("Matrix", "Name"));
            addOn.ClickCell("Matrix", "Name", 3);
            addOn.Press("UpBtn");
            addOn.Write(addOn.Rows("Matrix", "Name"));
            addOn.ClickCell("Matrix", "Name", 1);
            addOn.Press("DownBtn");
            addOn.Write(addOn.Rows("Matrix", "Name"));
            addOn.Write(addOn.Query("SELECT \"Name\", \"U_SortOrder\" FROM \"@ZEDS_EXPTYPE\" ORDER BY \"U_SortOrder\""));

            addOn.ClickCell("Matrix", "Name", 2);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("DelETBtn");
            addOn.Write(addOn.Rows("Matrix", "Name"));
            addOn.Write("types", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_EXPTYPE\"").Single());
            addOn.Write("fields", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_EXPENSE_UDFS\"").Single());
        }

        [Fact]
        public void ExpenseCategoryIsAddedAtTheEndOfTheOrderAndRenamedFromItsLink()
        {
            Assert.Equal("Travel;3|category Add Expense Type Category|Travel;3|Meals;0|1;Travel;1|2;Meals;2|" +
                "category Expense Type Category - Edit Meals|Travel;3|Meals and Drinks;0|Travel|Meals and Drinks",
                Run(nameof(NewCategory)));
        }

        public static void NewCategory(AddOnSession addOn)
        {
            ExpenseTypes(addOn);
            addOn.ClickMenu("ZEDSB1ManageExpTypesCat");
            addOn.Write(addOn.Rows("CatMtx", "Cat", "Nro"));
            addOn.Press("AddCBtn");
            addOn.Write("category", addOn.Form.Title);
            addOn.Set("CatNameTxt", "Meals");
            addOn.Press("1");
            addOn.Write(addOn.Rows("CatMtx", "Cat", "Nro"));
            addOn.Write(addOn.Query("SELECT \"Code\", \"U_CategoryName\", \"U_SortOrder\" FROM \"@ZEDS_EXPCATEGORY\" ORDER BY \"U_SortOrder\""));

            addOn.ClickCell("CatMtx", "Cat", 2, BoCellClickType.ct_Linked);
            addOn.Write("category", addOn.Form.Title, Text(addOn.Form, "CatNameTxt"));
            addOn.Set("CatNameTxt", "Meals and Drinks");
            addOn.Press("1");
            addOn.Write(addOn.Rows("CatMtx", "Cat", "Nro"));
            addOn.Write(addOn.Query("SELECT \"U_CategoryName\" FROM \"@ZEDS_EXPCATEGORY\" ORDER BY \"U_SortOrder\""));
        }

        [Fact]
        public void ExpenseCategoriesOpenNoSecondCategoryFormWhileOneIsOpen()
        {
            Assert.Equal("category forms 1|active Add Expense Type Category", Run(nameof(SecondCategoryForm)));
        }

        public static void SecondCategoryForm(AddOnSession addOn)
        {
            Categories(addOn);
            Form categories = addOn.ClickMenu("ZEDSB1ManageExpTypesCat");
            addOn.Press("AddCBtn");
            categories.Select();
            addOn.Press("AddCBtn");
            addOn.Write("category forms", Open(addOn, "ZEDS_ExpCategoryAddUdp"));
            addOn.Write("active", addOn.Form.Title);
        }

        [Fact]
        public void ExpenseCategoriesMoveUpAndDown()
        {
            Assert.Equal("Travel|Office|Meals|Office|Travel|Meals|Office;1|Travel;2|Meals;3", Run(nameof(ReorderedCategories)));
        }

        public static void ReorderedCategories(AddOnSession addOn)
        {
            Categories(addOn);
            addOn.ClickMenu("ZEDSB1ManageExpTypesCat");
            addOn.ClickCell("CatMtx", "Cat", 3);
            addOn.Press("UpCBtn");
            addOn.Write(addOn.Rows("CatMtx", "Cat"));
            addOn.ClickCell("CatMtx", "Cat", 1);
            addOn.Press("DwnCBtn");
            addOn.Write(addOn.Rows("CatMtx", "Cat"));
            addOn.Write(addOn.Query("SELECT \"U_CategoryName\", \"U_SortOrder\" FROM \"@ZEDS_EXPCATEGORY\" ORDER BY \"U_SortOrder\""));
        }

        [Fact]
        public void ExpenseCategoryIsRemovedOnlyWhenNoExpenseTypeOrUserHasIt()
        {
            // Travel holds an expense type, Meals is an employee's default category.
            Assert.Equal("message The selected Expense Type Category cannot be removed because it has Expense Types and/or Users assigned|" +
                "message The selected Expense Type Category cannot be removed because it has Expense Types and/or Users assigned|" +
                "message Are you sure you want remove the Expense Type Category?|Travel|Meals",
                Run(nameof(RemovedCategories)));
        }

        public static void RemovedCategories(AddOnSession addOn)
        {
            Categories(addOn);
            addOn.Query("INSERT INTO OHEM (\"U_ZEDS_DfltExpCat\") VALUES ('3')");
            addOn.ClickMenu("ZEDSB1ManageExpTypesCat");
            foreach (int row in new[] { 1, 2, 3 })
            {
                addOn.ClickCell("CatMtx", "Cat", row);
                addOn.Application.MessageBoxAnswers.Enqueue(1);
                addOn.Press("DelCBtn");
            }
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(addOn.Rows("CatMtx", "Cat"));
        }

        /// <summary>The categories Travel (holding an expense type), Meals and Office, in that order.</summary>
        private static void Categories(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_EXPCATEGORY", "1", "U_CategoryName", "Travel", "U_SortOrder", "1");
            addOn.AddRow("ZEDS_EXPCATEGORY", "3", "U_CategoryName", "Meals", "U_SortOrder", "2");
            addOn.AddRow("ZEDS_EXPCATEGORY", "2", "U_CategoryName", "Office", "U_SortOrder", "3");
            addOn.AddRow("ZEDS_EXPTYPE", "1", "U_ExpCatCode", "1", "U_SortOrder", "1");
        }

        /// <summary>The category Travel and its expense types Taxi, Hotel and Meals, in that order.</summary>
        private static void ExpenseTypes(AddOnSession addOn)
        {
            SystemTables(addOn);
            addOn.AddRow("ZEDS_EXPCATEGORY", "1", "U_CategoryName", "Travel", "U_SortOrder", "1");
            foreach (string[] type in new[] { new[] { "1", "Taxi" }, new[] { "2", "Hotel" }, new[] { "3", "Meals" } })
            {
                addOn.AddRow("ZEDS_EXPTYPE", type[0], "U_ExpCatCode", "1", "U_SortOrder", type[0], "U_Active", "Y");
                addOn.Query("UPDATE \"@ZEDS_EXPTYPE\" SET \"Name\" = '" + type[1] + "' WHERE \"Code\" = '" + type[0] + "'");
            }
        }

        /// <summary>Sets the value of the expense type's matching rule in the row, through its matching rule form.</summary>
        private static void MatchRule(AddOnSession addOn, int row, string value)
        {
            addOn.ClickCell("RuleMtx", "SegDim", row, BoCellClickType.ct_Linked);
            addOn.Set("ValueCmb", value);
            addOn.Press("1");
        }

        /// <summary>
        /// The company's chart of accounts, its Department segment (1) and Cost Centre dimension (2)
        /// with their values, an expense category and a query portal role.
        /// </summary>
        private static void Company(AddOnSession addOn)
        {
            SystemTables(addOn);
            addOn.Query("INSERT INTO OACT (\"AcctCode\", \"AcctName\", \"FormatCode\", \"Segment_0\") VALUES ('_SYS00000000101', 'Travel Expenses', '6100100', '6100'), ('_SYS00000000102', 'Taxi Fares', '6200200', '6200')");
            addOn.Query("INSERT INTO OASG (\"AbsId\", \"Name\") VALUES (0, 'Natural Account'), (1, 'Department')");
            addOn.Query("INSERT INTO OASC (\"SegmentId\", \"Code\", \"Name\") VALUES (1, '100', 'Sales'), (1, '200', 'Marketing')");
            addOn.Query("INSERT INTO ODIM (\"DimCode\", \"DimDesc\", \"DimActive\") VALUES (1, 'Region', 'N'), (2, 'Cost Centre', 'Y')");
            addOn.Query("INSERT INTO OOCR (\"OcrCode\", \"OcrName\", \"DimCode\", \"U_ZEDS_WebAbv\") VALUES ('CC1', 'Head Office', 2, 'Y'), ('CC2', 'Warehouse', 2, 'N')");
            addOn.AddRow("ZEDS_EXPCATEGORY", "1", "U_CategoryName", "Travel", "U_SortOrder", "1");
            addOn.AddRow("ZEDS_USERROLES", "ZQPMGR", "U_ApplicationID", "ZQP");
            addOn.Query("UPDATE \"@ZEDS_USERROLES\" SET \"Name\" = 'Manager'");
        }

        /// <summary>
        /// The company's system tables the forms read (the columns they read; the cost centres'
        /// table has the package's web flag already): the chart of accounts and its segments, the
        /// cost accounting dimensions and centres, the numbering series, activity types and subjects.
        /// </summary>
        private static void SystemTables(AddOnSession addOn)
        {
            foreach (string sql in new[]
            {
                "CREATE TABLE OACT (\"AcctCode\" TEXT, \"AcctName\" TEXT, \"FormatCode\" TEXT, \"Segment_0\" TEXT)",
                "CREATE TABLE OASG (\"AbsId\" INTEGER, \"Name\" TEXT)",
                "CREATE TABLE OASC (\"SegmentId\" INTEGER, \"Code\" TEXT, \"Name\" TEXT)",
                "CREATE TABLE ODIM (\"DimCode\" INTEGER, \"DimDesc\" TEXT, \"DimActive\" TEXT)",
                "ALTER TABLE OOCR ADD COLUMN \"OcrCode\" TEXT",
                "ALTER TABLE OOCR ADD COLUMN \"OcrName\" TEXT",
                "ALTER TABLE OOCR ADD COLUMN \"DimCode\" INTEGER",
                "CREATE TABLE NNM1 (\"ObjectCode\" TEXT, \"Series\" INTEGER, \"SeriesName\" TEXT, \"DocSubType\" TEXT)",
                "CREATE TABLE OCLT (\"Code\" INTEGER, \"Name\" TEXT)",
                "CREATE TABLE OCLS (\"Code\" INTEGER, \"Name\" TEXT, \"Type\" INTEGER)",
            })
            {
                addOn.Query(sql);
            }
        }

        /// <summary>The company, and the query portal setup saved with the Department segment and the Cost Centre dimension taken from the expense type.</summary>
        private static void MappingRules(AddOnSession addOn)
        {
            Company(addOn);
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSQueryConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Press("ExpGL");
                addOn.Set("GLSegChk", "Y");
                addOn.Set("CCDimChk", "Y");
                for (int row = 1; row <= 2; row++)
                {
                    addOn.ClickCell("SRulesMtx", "SegDim", row, BoCellClickType.ct_Linked);
                    addOn.Set("SrcCmb", "From Type");
                    addOn.Press("1");
                }
                addOn.Press("1");
            }
        }

        private static string Run(string script)
        {
            return AddOnSession.Run(typeof(QueryPortalSetupAndExpenseTests), script, "ZQP");
        }

        /// <summary>How many forms of the type are open.</summary>
        private static int Open(AddOnSession addOn, string formType)
        {
            return Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == formType);
        }

        private static string Caption(Form form, string itemUid)
        {
            return ((StaticText)form.Items.Item(itemUid).Specific).Caption;
        }

        /// <summary>The value an item of the form shows (a check box's Y or N, a combo box's value).</summary>
        private static string Text(Form form, string itemUid)
        {
            object control = form.Items.Item(itemUid).Specific;
            if (control is CheckBox check)
            {
                return check.Checked ? "Y" : "N";
            }
            return control is ComboBox combo ? combo.Value : ((EditText)control).Value;
        }

        /// <summary>The portal's configuration reset handler (ResetConfig.ashx) on this machine: answers 200 OK.</summary>
        private sealed class Portal : IDisposable
        {
            private readonly LocalService service = new LocalService(request => string.Empty);

            public string Address
            {
                get { return service.Url.TrimEnd('/'); }
            }

            public int Requests
            {
                get
                {
                    lock (service.Requests)
                    {
                        return service.Requests.Count(r => r.Url.AbsolutePath == "/ResetConfig.ashx");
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
