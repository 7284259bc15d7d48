/*
 * Picks the exporter class from a control type string and casts the control to the DevExpress
 * exporter that the class wraps.
 */
using Portals.Shared.ReportEnabler.Export.Interfaces;
using System.Web.UI;
using DevExpress.Web;
using DevExpress.Web.ASPxPivotGrid;

namespace Portals.Shared.ReportEnabler.Export
{
    public class ReportExporterFactory : IReportExporterFactory
    {
        #region IReportExporterFactory Members

        public IReportExporter Create(Control reportExportControl, string reportExportControlType, string reportName)
        {
            switch (reportExportControlType) {
                case "Grid":
                    return new GridReportExporter((ASPxGridViewExporter) reportExportControl, reportName);
                case "Pivot":
                // Chart controls share the pivot path, so the control passed for Chart must be an
                // ASPxPivotGridExporter or the cast throws.
                case "Chart":
                    return new PivotReportExporter((ASPxPivotGridExporter) reportExportControl, reportName);
                default:
                    return null;
            }
        }

        #endregion
    }
}
