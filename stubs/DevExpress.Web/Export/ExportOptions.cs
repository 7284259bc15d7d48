// Stand-in for the DevExpress export options (DevExpress.XtraPrinting), written from the suite's
// callers (040 GridReportExporter, PivotReportExporter).
using System.Text;
using DevExpress.Utils;

namespace DevExpress.XtraPrinting
{
    /// <summary>Value writes the cell values themselves (numbers stay numbers), Text the shown texts.</summary>
    public enum TextExportMode { Value, Text }

    public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }

    public class XlsxExportOptions
    {
        public bool RawDataMode { get; set; }

        public TextExportMode TextExportMode { get; set; }

        public bool ExportHyperlinks { get; set; } = true;

        public bool ShowGridLines { get; set; }

        public XlsxExportMode ExportMode { get; set; }

        public string SheetName { get; set; } = "Sheet";
    }

    /// <summary>Options of an Excel export of a pivot grid.</summary>
    public class XlsExportOptionsEx
    {
        /// <summary>False writes the row groups as plain rows rather than Excel outline groups.</summary>
        public DefaultBoolean AllowGrouping { get; set; } = DefaultBoolean.Default;

        public TextExportMode TextExportMode { get; set; }

        public bool ShowGridLines { get; set; } = true;

        public string SheetName { get; set; } = "Sheet";
    }

    public class CsvExportOptions
    {
        public CsvExportOptions()
        {
            Separator = ",";
            Encoding = Encoding.UTF8;
            TextExportMode = TextExportMode.Text;
        }

        /// <summary>Process-wide; kept for callers, every CSV export here follows the table as shown.</summary>
        public static bool FollowReportLayout { get; set; } = true;

        public string Separator { get; set; }

        public Encoding Encoding { get; set; }

        public TextExportMode TextExportMode { get; set; }

        public bool SkipEmptyRows { get; set; } = true;

        public bool SkipEmptyColumns { get; set; } = true;
    }
}
