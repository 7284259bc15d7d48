// Stand-in for the DevExpress pivot grid exporter (ASPxPivotGridExporter), written from the suite's
// caller (040 PivotReportExporter). It exports the data area of the pivot grid named by
// ASPxPivotGridID with its row and column headings: as CSV, or as an Excel workbook (written in the
// .xlsx format through ClosedXML). PDF, RTF, HTML and MHT are not written by this stand-in.
using System;
using System.IO;
using System.Web.UI;
using DevExpress.XtraPrinting;

namespace DevExpress.Web.ASPxPivotGrid
{
    public class ASPxPivotGridExporter : Control
    {
        /// <summary>The ID of the pivot grid to export, looked up beside the exporter.</summary>
        public string ASPxPivotGridID { get; set; }

        private ASPxPivotGrid PivotGrid
        {
            get
            {
                var grid = DevExpress.Web.Internal.ControlHelper.FindBeside(this, ASPxPivotGridID) as ASPxPivotGrid;
                if (grid == null)
                {
                    throw new InvalidOperationException("No ASPxPivotGrid with ID '" + ASPxPivotGridID + "' beside exporter '" + ID + "'.");
                }
                return grid;
            }
        }

        public void ExportToCsv(Stream stream, CsvExportOptions options)
        {
            PivotGrid.CreateExportTable().WriteCsv(stream, options);
        }

        /// <summary>The rows are written plainly, one per group (no Excel outline groups).</summary>
        public void ExportToXls(Stream stream, XlsExportOptionsEx options)
        {
            options = options ?? new XlsExportOptionsEx();
            PivotGrid.CreateExportTable().WriteXlsx(stream, options.SheetName, options.TextExportMode, options.ShowGridLines);
        }

        public void ExportToPdf(Stream stream)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and Excel only.");
        }

        public void ExportToRtf(Stream stream)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and Excel only.");
        }

        public void ExportToHtml(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and Excel only.");
        }

        public void ExportToMht(Stream stream, string htmlCharSet, string title, bool compressed)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and Excel only.");
        }
    }
}
