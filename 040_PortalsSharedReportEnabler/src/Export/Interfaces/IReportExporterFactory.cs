using System.Web.UI;

namespace Portals.Shared.ReportEnabler.Export.Interfaces
{
    /// <summary>
    /// A factory for report exporant.
    /// </summary>
    public interface IReportExporterFactory
    {
        /// <summary>
        /// Create report exporter.
        /// </summary>
        /// <param name="reportExportControl">Report export control.</param>
        /// <param name="reportExportControlType">Report export control type.</param>
        /// <param name="reportName">Name of the report which use for export file name.</param>
        IReportExporter Create(Control reportExportControl, string reportExportControlType, string reportName);
    }
}
