using System.Linq;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// WP1 of the add-on (043), the integration module (zIC): its configuration sections'
    /// parameters, the trading partners' configuration values and the validation rules, kept in
    /// the company's zIC tables.
    /// </summary>
    public class WP1IntegrationTests
    {
        [Fact]
        public void IntegrationConfigurationSavesATradingPartnersParameterValues()
        {
            Assert.Equal("form ZEDS_INT_CONFIG|rows 1|saved TP1;1;01;MAIN|shown TP1;1;01;MAIN,;;;",
                AddOnSession.Run(typeof(WP1IntegrationTests), nameof(SaveConfiguration), "zIC"));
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
                AddOnSession.Run(typeof(WP1IntegrationTests), nameof(SaveDuplicateConfiguration), "zIC"));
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
                AddOnSession.Run(typeof(WP1IntegrationTests), nameof(AddParameter), "zIC"));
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
        public void ValidationRulesSaveARuleAndItsPartnersValues()
        {
            Assert.Equal("rule R1;Warehouse check;ERR;Y|values TP1;1;MAIN",
                AddOnSession.Run(typeof(WP1IntegrationTests), nameof(SaveRule), "zIC"));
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
