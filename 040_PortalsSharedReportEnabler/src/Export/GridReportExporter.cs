/*
 * Wraps a DevExpress grid view exporter so that grid-based reports can be written as CSV, PDF, RTF
 * or XLSX through the common exporter interface. Each export method builds a FileDataResult with a
 * MIME type and a file name taken from the report name. It then has the wrapped control write the
 * bytes into the caller's stream and returns the result without data, so the caller reads the
 * stream afterwards. HTML and MHT are refused.
 */
using Portals.Shared.ReportEnabler.Export.Interfaces;
using Portals.Shared.Utility;
using DevExpress.Web;
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.XtraPrinting;

namespace Portals.Shared.ReportEnabler.Export
{
    public class GridReportExporter : IReportExporter
    {
        /// <summary>
        /// Formats offered for grid reports, given as keys that match ReportExportTypes; csv is the
        /// default.
        /// </summary>
        public static readonly List<string> ExportTypes = new List<string> { "csv", "excel" };
        public static string DEFAULT_EXPORT_TYPE = "csv";

        protected readonly ASPxGridViewExporter _exportControl;
        protected readonly string _reportName;

        public GridReportExporter(ASPxGridViewExporter exportControl, string reportName)
        {
            _exportControl = exportControl;
            _reportName = reportName;
        }


        #region IReportExporter Members

        /// <summary>
        /// The stream is filled as a side effect, and the returned result only describes the file;
        /// for example, the report name Sales gives Sales.csv.
        /// </summary>
        public FileDataResult ExportToCsv(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "text/csv";
            result.Filename = _reportName + ".csv";

            _exportControl.WriteCsv(stream);
            return result;
        }

        /// <summary>
        /// Grids have no HTML or MHT path, so the html and mht export types throw for grid reports.
        /// </summary>
        public FileDataResult ExportToHtml(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            throw new NotSupportedException();
        }

        public FileDataResult ExportToMht(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            throw new NotSupportedException();
        }

        public FileDataResult ExportToPdf(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "application/pdf";
            result.Filename = _reportName + ".pdf";
            _exportControl.WritePdf(stream);
            return result;
        }

        public FileDataResult ExportToRtf(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "text/enriched";
            result.Filename = _reportName + ".rtf";
            _exportControl.WriteRtf(stream);
            return result;
        }

        public FileDataResult ExportToExcel(Stream stream)
        {
            var result = new FileDataResult();
            result.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            result.Filename = _reportName + ".xlsx";

            // RawDataMode together with TextExportMode.Value writes the underlying cell values
            // rather than formatted display text, leaves out hyperlinks and produces a single-file
            // workbook.
            var xlsxExportOptions = new XlsxExportOptions()
            {
                RawDataMode = true
              , TextExportMode = TextExportMode.Value
              , ExportHyperlinks = false
              , ShowGridLines = true
              , ExportMode = XlsxExportMode.SingleFile
            };
            _exportControl.WriteXlsx(stream, xlsxExportOptions);

            return result;
        }

        #endregion
    }
}
