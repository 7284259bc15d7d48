/*
 * Turns a report control into a downloadable file in one call. It asks the factory for an exporter
 * that matches the control type, runs the export chosen by the format key into an in-memory
 * stream, and copies the bytes into the returned FileDataResult.
 */
using Portals.Shared.ReportEnabler.Export.Interfaces;
using Portals.Shared.Utility;
using System.IO;
using System.Web.UI;

namespace Portals.Shared.ReportEnabler.Export
{
    public class ReportExportUtility
    {
        protected readonly IReportExporterFactory _exporterFactory;

        public ReportExportUtility()
        {
            _exporterFactory = new ReportExporterFactory();
        }

        public FileDataResult ExportReport(string reportName, Control exportControl, 
            string exportControlType, string exportType)
        {
            var fileResult = new FileDataResult();
            // The factory returns null for any control type other than Grid, Pivot or Chart, so
            // only those types can be exported.
            IReportExporter exporter = _exporterFactory.Create(exportControl, exportControlType, reportName);

            using (var exportStream = new MemoryStream())
            {
                // A format key that matches no case leaves an empty FileDataResult whose Data is
                // an empty array.
                switch (exportType) {
                    case ReportExportTypes.EXCEL:
                        fileResult = exporter.ExportToExcel(exportStream);
                        break;
                    case ReportExportTypes.PDF:
                        fileResult = exporter.ExportToPdf(exportStream);
                        break;
                    case ReportExportTypes.MHT:
                        fileResult = exporter.ExportToMht(exportStream, "utf-8", reportName, true);
                        break;
                    case ReportExportTypes.RTF:
                        fileResult = exporter.ExportToRtf(exportStream);
                        break;
                    case ReportExportTypes.CSV:
                        fileResult = exporter.ExportToCsv(exportStream);
                        break;
                    case ReportExportTypes.HTML:
                        fileResult = exporter.ExportToHtml(exportStream, "utf-8", reportName, true);
                        break;
                }
                // The exporters return only metadata, so the bytes are copied here, after the
                // export has written them and before the stream is disposed.
                fileResult.Data = exportStream.ToArray();
            }
            return fileResult;
        }
    }
}
