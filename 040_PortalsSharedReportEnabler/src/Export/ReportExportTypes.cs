/*
 * String keys that ExportReport switches on to pick the output format.
 */
namespace Portals.Shared.ReportEnabler.Export
{
    public class ReportExportTypes
    {
        public const string EXCEL = "excel";
        public const string PDF = "pdf";
        public const string RTF = "rtf";
        public const string CSV = "csv";
        public const string MHT = "mht";
        public const string HTML = "html";
    }
}
