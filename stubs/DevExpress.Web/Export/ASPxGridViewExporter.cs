// Stand-in for the DevExpress grid exporter (ASPxGridViewExporter), written from the suite's caller
// (040 GridReportExporter). It exports the grid named by GridViewID: its shown data columns and
// every filtered, sorted row (all pages), as CSV or as an .xlsx workbook (through ClosedXML).
// PDF and RTF are not written by this stand-in.
using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using DevExpress.Web.Internal;
using DevExpress.XtraPrinting;

namespace DevExpress.Web
{
    public class ASPxGridViewExporter : Control
    {
        /// <summary>The ID of the grid to export, looked up beside the exporter.</summary>
        public string GridViewID { get; set; }

        public string FileName { get; set; }

        private ASPxGridView Grid
        {
            get
            {
                var grid = ControlHelper.FindBeside(this, GridViewID) as ASPxGridView;
                if (grid == null)
                {
                    throw new InvalidOperationException("No ASPxGridView with ID '" + GridViewID + "' beside exporter '" + ID + "'.");
                }
                return grid;
            }
        }

        public void WriteCsv(Stream stream)
        {
            WriteCsv(stream, new CsvExportOptions());
        }

        public void WriteCsv(Stream stream, CsvExportOptions options)
        {
            Grid.CreateExportTable().WriteCsv(stream, options);
        }

        public void WriteXlsx(Stream stream)
        {
            WriteXlsx(stream, new XlsxExportOptions());
        }

        public void WriteXlsx(Stream stream, XlsxExportOptions options)
        {
            var mode = options.RawDataMode ? TextExportMode.Value : options.TextExportMode;
            Grid.CreateExportTable().WriteXlsx(stream, string.IsNullOrEmpty(FileName) ? options.SheetName : FileName, mode, options.ShowGridLines);
        }

        public void WritePdf(Stream stream)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and XLSX only.");
        }

        public void WriteRtf(Stream stream)
        {
            throw new NotSupportedException("The DevExpress stand-in exports CSV and XLSX only.");
        }
    }
}
