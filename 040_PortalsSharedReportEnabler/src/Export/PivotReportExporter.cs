/*
 * Adapts a DevExpress pivot grid exporter to the common exporter interface, and the factory also
 * uses it for chart controls. Each method fills a FileDataResult with a MIME type and a file name
 * based on the report name, asks the wrapped control to write into the caller's stream, and
 * returns the result. The bytes stay in the stream for the caller to collect. Unlike the grid
 * exporter, all six formats are supported here, including HTML and MHT, and Excel output uses the
 * legacy XLS format.
 */
using Portals.Shared.ReportEnabler.Export.Interfaces;
using Portals.Shared.Utility;
using System.Collections.Generic;
using System.IO;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.XtraPrinting;

namespace Portals.Shared.ReportEnabler.Export
{
    public class PivotReportExporter : IReportExporter
    {
        public static readonly List<string> ExportTypes = new List<string> { "csv", "excel" };
        /// <summary>
        /// Pivot reports default to excel, while grid reports default to csv.
        /// </summary>
        public static string DEFAULT_EXPORT_TYPE = "excel";

        protected readonly ASPxPivotGridExporter _exportControl;
        protected readonly string _reportName;

        public PivotReportExporter(ASPxPivotGridExporter exportControl, string reportName)
        {
            _exportControl = exportControl;
            _reportName = reportName;
        }


        #region IReportExporter Members

        public FileDataResult ExportToCsv(System.IO.Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "text/csv";
            result.Filename = _reportName + ".csv";

            // Empty rows and columns are kept so the CSV keeps the full shape of the pivot, and
            // cells hold values rather than formatted text.
            var csvOptions = new CsvExportOptions()
            {
                SkipEmptyColumns = false,
                SkipEmptyRows = false,
                TextExportMode = TextExportMode.Value
            };

            // FollowReportLayout is set on the CsvExportOptions type itself, so the setting is
            // shared by every CSV export in the process, not only this one.
            CsvExportOptions.FollowReportLayout = false;

            _exportControl.ExportToCsv(stream, csvOptions);

            return result;
        }

        public FileDataResult ExportToHtml(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            var result = new FileDataResult();
            result.ContentType = "text/html";
            result.Filename = _reportName + ".htm";

            _exportControl.ExportToHtml(stream, htmlCharSet, title, compressed);
            return result;
        }

        public FileDataResult ExportToMht(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            var result = new FileDataResult();
            result.ContentType = "multipart/related";
            result.Filename = _reportName + ".mht";

            _exportControl.ExportToMht(stream, htmlCharSet, title, compressed);
            return result;
        }

        public FileDataResult ExportToPdf(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "application/pdf";
            result.Filename = _reportName + ".pdf";

            _exportControl.ExportToPdf(stream);
            return result;
        }

        public FileDataResult ExportToRtf(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "text/enriched";
            result.Filename = _reportName + ".rtf";

            _exportControl.ExportToRtf(stream);
            return result;
        }

        public FileDataResult ExportToExcel(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "application/ms-excel";
            result.Filename = _reportName + ".xls";

            // Grouping is turned off so the XLS sheet comes out as flat rows without outline
            // groups.
            XlsExportOptionsEx optionsEx = new XlsExportOptionsEx();
            optionsEx.AllowGrouping = DevExpress.Utils.DefaultBoolean.False;

            _exportControl.ExportToXls(stream, optionsEx);

            return result;
        }

        #endregion
    }
}
