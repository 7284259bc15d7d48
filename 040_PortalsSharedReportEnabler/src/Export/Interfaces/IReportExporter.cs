using System.IO;
using System.Web.UI;
using Portals.Shared.Utility;

namespace Portals.Shared.ReportEnabler.Export.Interfaces
{
    /// <summary>
    /// Interface for report form which have report viewer to display
    /// </summary>
    public interface IReportExporter
    {
        /// <summary>
        /// Exports to excel.
        /// </summary>
        /// <param name="stream">The stream.</param>
        FileDataResult ExportToExcel(Stream stream);

        /// <summary>
        /// Exports to PDF.
        /// </summary>
        /// <param name="stream">The stream.</param>
        FileDataResult ExportToPdf(Stream stream);

        /// <summary>
        /// Exports to MHT.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="htmlCharSet">The HTML char set.</param>
        /// <param name="title">The title.</param>
        /// <param name="compressed">if set to <c>true</c> [compressed].</param>
        FileDataResult ExportToMht(Stream stream, string htmlCharSet, string title, bool compressed);

        /// <summary>
        /// Exports to RTF.
        /// </summary>
        /// <param name="stream">The stream.</param>
        FileDataResult ExportToRtf(Stream stream);

        /// <summary>
        /// Exports to CSV.
        /// </summary>
        /// <param name="stream">The stream.</param>
        FileDataResult ExportToCsv(Stream stream);

        /// <summary>
        /// Exports to HTML.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="htmlCharSet">The HTML char set.</param>
        /// <param name="title">The title.</param>
        /// <param name="compressed">if set to <c>true</c> [compressed].</param>
        FileDataResult ExportToHtml(Stream stream, string htmlCharSet, string title, bool compressed);
    }
}
