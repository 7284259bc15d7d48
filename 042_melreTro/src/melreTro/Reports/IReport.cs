/*
 * Declares a report's company and report names, and an internal pairing of a report with a menu
 * configuration string.
 */
namespace melreTro.Reports
{
    using System.Diagnostics.CodeAnalysis;

    public interface IReport
    {
        string CompanyName { get; set; }

        string ReportName { get; set; }
    }

    internal interface IReportConfig
    {
        string MenuConfig { get; set; }

        IReport Report { get; set; }
    }
}
