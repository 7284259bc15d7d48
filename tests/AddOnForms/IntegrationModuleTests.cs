using System.Linq;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's (043) integration module (zIC): its configuration sections'
    /// parameters, the trading partners' configuration values and the validation rules, kept in
    /// the company's zIC tables.
    /// </summary>
    public class IntegrationModuleTests
    {
        [Fact]
        public void IntegrationConfigurationSavesATradingPartnersParameterValues()
        {
            Assert.Equal("form ZEDS_INT_CONFIG|rows 1|saved TP1;1;01;MAIN|shown TP1;1;01;MAIN,;;;",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(SaveConfiguration), "zIC"));
        }

        public static void SaveConfiguration(AddOnSession addOn)
        {
            Sections(addOn);
            addOn.ClickMenu("ZEDSzICCodeEntry");
            addOn.Write("form", addOn.Form.TypeEx);
            addOn.Set("CTypeCmb", "SO");
            addOn.Write("rows", addOn.Rows("Matrix", "B1Val").Count);
            Row(addOn, 1, "TP1", "1", "01", "MAIN");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("saved", string.Join(",", addOn.Query("SELECT \"U_TPID\", \"U_Parameter\", \"U_B1Value\", \"U_ExtValue\" FROM \"@ZEDS_CONFIG\"")));
            addOn.Write("shown", string.Join(",", addOn.Rows("Matrix", "TPID", "Par", "B1Val", "ExtVal")));
        }

        [Fact]
        public void IntegrationConfigurationRefusesASecondValueOfAPartnersParameter()
        {
            Assert.Equal("status The combination TPID-Parameter already exist|mode 2|saved 1;TP1;01",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(SaveDuplicateConfiguration), "zIC"));
        }

        public static void SaveDuplicateConfiguration(AddOnSession addOn)
        {
            Sections(addOn);
            addOn.AddRow("ZEDS_CONFIG", "1", "U_TPID", "TP1", "U_Parameter", "1", "U_B1Value", "01", "U_ExtValue", "MAIN");
            addOn.ClickMenu("ZEDSzICCodeEntry");
            addOn.Set("CTypeCmb", "SO");
            Row(addOn, 2, "TP1", "1", "02", "SECOND");
            addOn.Press("1");
            addOn.Write("status", addOn.Application.StatusBar.Text);
            addOn.Write("mode", (int)addOn.Form.Mode);
            addOn.Write("saved", string.Join(",", addOn.Query("SELECT \"Code\", \"U_TPID\", \"U_B1Value\" FROM \"@ZEDS_CONFIG\"")));
        }

        [Fact]
        public void IntegrationParametersAddsAParameterToASection()
        {
            Assert.Equal("sections A All,SO Sales Orders|types Text,Number,Date|saved WHSE;Warehouse;Text;SO",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(AddParameter), "zIC"));
        }

        public static void AddParameter(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CONFIGMASTER", "SO", "U_Type", "Sales Orders");
            addOn.ClickMenu("ZEDSzICListMap");
            var sections = (SAPbouiCOM.ComboBox)addOn.Form.Items.Item("CTypeCmb").Specific;
            addOn.Write("sections", string.Join(",", sections.ValidValues.Cast<SAPbouiCOM.ValidValue>().Select(v => v.Value + " " + v.Description)));
            addOn.Set("CTypeCmb", "SO");
            var matrix = (SAPbouiCOM.Matrix)addOn.Form.Items.Item("Matrix").Specific;
            addOn.Write("types", string.Join(",", matrix.Columns.Item("DataType").ValidValues.Cast<SAPbouiCOM.ValidValue>().Select(v => v.Value)));
            addOn.SetCell("Matrix", "TypeCode", 1, "WHSE");
            addOn.SetCell("Matrix", "TypeName", 1, "Warehouse");
            addOn.SetCell("Matrix", "Section", 1, "SO");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("saved", string.Join(",", addOn.Query("SELECT \"U_TypeCode\", \"U_TypeName\", \"U_DataType\", \"U_ConfigMaster\" FROM \"@ZEDS_CFGTYPEPARAMS\"")));
        }

        [Fact]
        public void IntegrationParametersRefuseATypeCodeTwiceInASection()
        {
            Assert.Equal("status This Unique ID (Type Code) already exist for the selected Configuration Type|saved 0",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(AddParameterTwice), "zIC"));
        }

        public static void AddParameterTwice(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CONFIGMASTER", "SO", "U_Type", "Sales Orders");
            addOn.ClickMenu("ZEDSzICListMap");
            addOn.Set("CTypeCmb", "SO");
            for (int row = 1; row <= 2; row++)
            {
                addOn.SetCell("Matrix", "TypeCode", row, "WHSE");
                addOn.SetCell("Matrix", "TypeName", row, "Warehouse");
                addOn.SetCell("Matrix", "Section", row, "SO");
                addOn.Press("AddRBtn");
            }
            addOn.Press("1");
            addOn.Write("status", addOn.Application.StatusBar.Text);
            addOn.Write("saved", addOn.Query("SELECT COUNT(*) FROM \"@ZEDS_CFGTYPEPARAMS\"").Single());
        }

        [Fact]
        public void ValidationRulesSaveARuleAndItsPartnersValues()
        {
            Assert.Equal("rule R1;Warehouse check;ERR;Y|values TP1;1;MAIN",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(SaveRule), "zIC"));
        }

        public static void SaveRule(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_RULESDEF", "R1", "U_ConfigMaster", "SO", "U_Validation", "WARN", "U_Enabled", "N");
            addOn.AddRow("ZEDS_CFGTYPEPARAMS", "1", "U_TypeCode", "WHSE", "U_ConfigMaster", "SO", "U_RuleMaster", "R1");
            addOn.AddRow("ZEDS_TRADEPARTNERS", "TP1", "U_DisplayName", "Acme");
            addOn.ClickMenu("ZEDSzICVRULES");
            addOn.Set("RuleCmb", "R1");
            addOn.Set("NameTxt", "Warehouse check");
            addOn.Set("VLevCmb", "ERR");
            addOn.Set("EnabChk", "Y");
            addOn.SetCell("Matrix", "TPID", 1, "TP1");
            addOn.SetCell("Matrix", "ParName", 1, "1");
            addOn.SetCell("Matrix", "TxtVal", 1, "MAIN");
            addOn.Press("1");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("rule", string.Join(",", addOn.Query("SELECT \"Code\", \"Name\", \"U_Validation\", \"U_Enabled\" FROM \"@ZEDS_RULESDEF\"")));
            addOn.Write("values", string.Join(",", addOn.Query("SELECT \"U_TPID\", \"U_Parameter\", \"U_TextValue\" FROM \"@ZEDS_VALRULESCONFIG\"")));
        }

        [Fact]
        public void ValidationRulesKeepTheEditsOfOtherRowsWhenARowIsDeleted()
        {
            Assert.Equal("shown TP1;NORTH,;|values TP1;MAIN",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(DeleteRuleValue), "zIC"));
        }

        public static void DeleteRuleValue(AddOnSession addOn)
        {
            RuleValues(addOn);
            addOn.SetCell("Matrix", "TxtVal", 1, "NORTH");
            addOn.ClickCell("Matrix", "#", 2);
            addOn.Application.MessageBoxAnswers.Enqueue(1);
            addOn.Press("DelRBtn");
            addOn.Write("shown", string.Join(",", addOn.Rows("Matrix", "TPID", "TxtVal")));
            addOn.Write("values", string.Join(",", addOn.Query("SELECT \"U_TPID\", \"U_TextValue\" FROM \"@ZEDS_VALRULESCONFIG\"")));
        }

        [Fact]
        public void ValidationRulesWithoutANameAreNotSavedAndKeepTheEdits()
        {
            Assert.Equal("mode 2|shown TP1;NORTH,TP2;BACK,;|values TP1;MAIN,TP2;BACK",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(SaveRuleWithoutName), "zIC"));
        }

        public static void SaveRuleWithoutName(AddOnSession addOn)
        {
            RuleValues(addOn);
            addOn.Set("NameTxt", "");
            addOn.SetCell("Matrix", "TxtVal", 1, "NORTH");
            addOn.Press("1");
            addOn.Write("mode", (int)addOn.Form.Mode);
            addOn.Write("shown", string.Join(",", addOn.Rows("Matrix", "TPID", "TxtVal")));
            addOn.Write("values", string.Join(",", addOn.Query("SELECT \"U_TPID\", \"U_TextValue\" FROM \"@ZEDS_VALRULESCONFIG\" ORDER BY \"Code\"")));
        }

        /// <summary>Rule R1 with two saved partner values, open in the validation rules form.</summary>
        private static void RuleValues(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_RULESDEF", "R1", "U_ConfigMaster", "SO", "U_Validation", "WARN", "U_Enabled", "N");
            addOn.AddRow("ZEDS_CFGTYPEPARAMS", "1", "U_TypeCode", "WHSE", "U_ConfigMaster", "SO", "U_RuleMaster", "R1");
            addOn.AddRow("ZEDS_TRADEPARTNERS", "TP1", "U_DisplayName", "Acme");
            addOn.AddRow("ZEDS_TRADEPARTNERS", "TP2", "U_DisplayName", "Bolt");
            addOn.AddRow("ZEDS_VALRULESCONFIG", "10", "U_TPID", "TP1", "U_Parameter", "1", "U_TextValue", "MAIN");
            addOn.AddRow("ZEDS_VALRULESCONFIG", "11", "U_TPID", "TP2", "U_Parameter", "1", "U_TextValue", "BACK");
            addOn.ClickMenu("ZEDSzICVRULES");
            addOn.Set("RuleCmb", "R1");
        }

        [Fact]
        public void MessageManagerListsTheDaysFailedMessagesAndRetriesTheSelectedOnes()
        {
            Assert.Equal("folder 2 Fail|messages 10;Orders Export;oOrders;1001;Warehouse missing|retried 10;3|left 0",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(RetryMessage), "zIC"));
        }

        public static void RetryMessage(AddOnSession addOn)
        {
            Messages(addOn);
            SAPbouiCOM.Form form = addOn.ClickMenu("ZEDSzICMesssageMGR");
            var folder = (SAPbouiCOM.ComboBox)form.Items.Item("FolderCmb").Specific;
            addOn.Write("folder", folder.Value, folder.Selected.Description);
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("messages", string.Join(",", addOn.Rows("Mtx", "Msg ID", "WorkFlow T", "B1ObjectTy", "DocNum", "System Mes")));
            addOn.SetCell("Mtx", "Sel", 1, "Y");
            addOn.Press("ProcBtn");
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("retried", string.Join(",", addOn.Query("SELECT \"Id\", \"WorkFlowFolder_Id\" FROM \"zed_WorkFlowMessages\" WHERE \"NextRetry\" IS NOT NULL")));
            addOn.Write("left", addOn.Rows("Mtx", "Msg ID").Count);
        }

        [Fact]
        public void MessageOpensFromTheManagerWithItsRuleResultsAndLinksToItsDocument()
        {
            Assert.Equal("form ZEDS_MSGDETAILNV|header 10;FAILURE;oOrders;1;B-7;Warehouse missing|xml <Order>|rules 1;0;Warehouse missing;Error|" +
                "document 139 1001 1",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(OpenMessage), "zIC"));
        }

        public static void OpenMessage(AddOnSession addOn)
        {
            Messages(addOn);
            addOn.ClickMenu("ZEDSzICMesssageMGR");
            addOn.ClickCell("Mtx", "Msg ID", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            SAPbouiCOM.Form form = addOn.Form;
            addOn.Write("form", form.TypeEx);
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write("header", string.Join(";", new[] { "TrnsTxt", "FolderTxt", "B1ObjTxt", "B1KeyTxt", "WFlowTxt", "SysErrTxt" }.Select(i => ((SAPbouiCOM.EditText)form.Items.Item(i).Specific).Value)));
            addOn.Write("xml", ((SAPbouiCOM.EditText)form.Items.Item("RxmlTxt").Specific).Value.Split('\n')[0].Trim());
            addOn.Write("rules", string.Join(";", new[] { "BRErrTxt", "WarTxt", "SummTxt", "TypeTxt" }.Select(i => ((SAPbouiCOM.EditText)form.Items.Item(i).Specific).Value)));
            addOn.Press("B1Lnk");
            SAPbouiCOM.Form order = addOn.Form;
            addOn.Write("document", order.TypeEx, ((SAPbouiCOM.EditText)order.Items.Item("8").Specific).Value, (int)order.Mode);
        }

        [Fact]
        public void MessageManagerOpensTheLogOfAMessagesBatch()
        {
            Assert.Equal("form ZEDS_BATCHLOG B-7|1;05/02/2024 10:00:01;INFO;Order read,2;05/02/2024 10:00:02;ERROR;Warehouse missing",
                AddOnSession.Run(typeof(IntegrationModuleTests), nameof(OpenBatchLog), "zIC"));
        }

        public static void OpenBatchLog(AddOnSession addOn)
        {
            Messages(addOn);
            addOn.Query("CREATE TABLE \"weltevia_log\" (\"Id\" INTEGER, \"Date\" TEXT, \"Thread\" TEXT, \"Level\" TEXT, \"Message\" TEXT, \"Exception\" TEXT, \"WorkFlowBatch\" TEXT)");
            addOn.Query("INSERT INTO \"weltevia_log\" VALUES (2, '2024-05-02 10:00:02', '5', 'ERROR', 'Warehouse missing', '', 'B-7'), " +
                "(1, '2024-05-02 10:00:01', '5', 'INFO', 'Order read', '', 'B-7'), (3, '2024-05-02 10:00:03', '6', 'INFO', 'Other batch', '', 'B-8')");
            addOn.ClickMenu("ZEDSzICMesssageMGR");
            addOn.ClickCell("Mtx", "Batch ID", 1, SAPbouiCOM.BoCellClickType.ct_Linked);
            SAPbouiCOM.Form form = addOn.Form;
            addOn.Write("form", form.TypeEx, ((SAPbouiCOM.StaticText)form.Items.Item("lblBatchID").Specific).Caption);
            addOn.Write(addOn.Messages.Select(m => "message " + m));
            addOn.Write(string.Join(",", addOn.Rows("mtxLog", "ID", "Date", "Level", "Message")));
        }

        /// <summary>
        /// The workflow tables the enabler's workflows keep in the company database, with a sales
        /// order's export that failed today (10), one that failed yesterday (11) and one sent (12),
        /// and the business rule results of the failed batch.
        /// </summary>
        private static void Messages(AddOnSession addOn)
        {
            var order = (SAPbobsCOM.Documents)addOn.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oOrders);
            order.CardCode = "C1";
            order.DocNum = 1001;
            Assert.Equal(0, order.Add());
            foreach (string table in new[] { "ODLN", "OINV" })
            {
                addOn.Query("CREATE TABLE " + table + " (\"DocEntry\" INTEGER, \"DocNum\" INTEGER)");
            }
            addOn.Query("CREATE TABLE OPKL (\"AbsEntry\" INTEGER)");
            addOn.Query("CREATE TABLE \"zed_WorkFlowFolders\" (\"Id\" INTEGER, \"Name\" TEXT, \"DisplayName\" TEXT)");
            addOn.Query("INSERT INTO \"zed_WorkFlowFolders\" VALUES (1, 'OUTGOING', 'Outgoing'), (2, 'FAILURE', 'Fail'), (3, 'RETRY', 'Retry'), (4, 'SUCCESS', 'Success')");
            addOn.Query("CREATE TABLE \"zed_WorkFlows\" (\"Id\" INTEGER, \"Name\" TEXT)");
            addOn.Query("INSERT INTO \"zed_WorkFlows\" VALUES (1, 'Orders Export')");
            addOn.Query("CREATE TABLE \"zed_WorkFlowMessages\" (\"Id\" INTEGER, \"MessageName\" TEXT, \"MessageXML\" TEXT, \"SystemMessage\" TEXT, \"B1ObjectType\" TEXT, " +
                "\"B1ObjectKey\" TEXT, \"B1TransactionType\" TEXT, \"WorkFlowName\" TEXT, \"WorkFlowBatchID\" TEXT, \"WorkFlowFolder_Id\" INTEGER, \"WorkFlow_Id\" INTEGER, " +
                "\"DateCreated\" TEXT, \"DateModified\" TEXT, \"NextRetry\" TEXT)");
            string today = System.DateTime.Today.ToString("yyyyMMdd") + " 10:00:00";
            string yesterday = System.DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + " 10:00:00";
            addOn.Query("INSERT INTO \"zed_WorkFlowMessages\" VALUES " +
                "(10, 'order1.xml', '<Order><DocNum>1001</DocNum></Order>', 'Warehouse missing', 'oOrders', '1', 'A', 'Orders Export', 'B-7', 2, 1, '" + today + "', '" + today + "', NULL), " +
                "(11, 'order0.xml', '<Order/>', 'Timeout', 'oOrders', '1', 'A', 'Orders Export', 'B-6', 2, 1, '" + yesterday + "', '" + yesterday + "', NULL), " +
                "(12, 'order2.xml', '<Order/>', 'Sent', 'oOrders', '1', 'A', 'Orders Export', 'B-8', 4, 1, '" + today + "', '" + today + "', NULL)");
            addOn.Query("CREATE TABLE \"zed_WorkFlowMessageLog\" (\"Id\" INTEGER, \"WorkFlowMessageId\" INTEGER, \"WorkFlowBatchId\" TEXT, \"ActionType\" TEXT, \"TransformedXML\" TEXT)");
            addOn.Query("INSERT INTO \"zed_WorkFlowMessageLog\" VALUES (1, 10, 'B-7', 'B1WebAPI.WorkFlow.Actions.BusinessRulesAction', " +
                "'&lt;Details&gt;&lt;Alerts&gt;&lt;Alert&gt;&lt;Message&gt;Warehouse missing&lt;/Message&gt;&lt;MessageDetails&gt;Line 1 has no warehouse&lt;/MessageDetails&gt;" +
                "&lt;AlertType&gt;Error&lt;/AlertType&gt;&lt;/Alert&gt;&lt;/Alerts&gt;&lt;/Details&gt;')");
        }

        /// <summary>The section SO with its parameter 1 (WHSE), and the trading partner TP1.</summary>
        private static void Sections(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_CONFIGMASTER", "SO", "U_Type", "Sales Orders");
            addOn.AddRow("ZEDS_CFGTYPEPARAMS", "1", "U_TypeCode", "WHSE", "U_ConfigMaster", "SO");
            addOn.AddRow("ZEDS_TRADEPARTNERS", "TP1", "U_DisplayName", "Acme");
        }

        private static void Row(AddOnSession addOn, int row, string partner, string parameter, string b1Value, string externalValue)
        {
            addOn.SetCell("Matrix", "TPID", row, partner);
            addOn.SetCell("Matrix", "Par", row, parameter);
            addOn.SetCell("Matrix", "B1Val", row, b1Value);
            addOn.SetCell("Matrix", "ExtVal", row, externalValue);
        }
    }
}
