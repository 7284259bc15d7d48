using System;
using DevExpress.XtraCharts;
using welnoTra.BLL.Objects;

namespace Portals.Shared.ReportEnabler.widgets
{
    /// <summary>
    /// The rest of the pivot viewer: its stored layout, the chart types offered and the report's
    /// currency.
    /// </summary>
    public partial class PivotItem
    {
        /// <summary>The pivot layout of the layout in view (empty for a new one) for the report at reportPath.</summary>
        private string GetSettingsForPivot(string reportPath, string reportInstance)
        {
            return CurrentViewerSettings.PivotSettings.Layout ?? string.Empty;
        }

        /// <summary>Drops the pivot layout of the layout in view, which could not be loaded.</summary>
        private void ClearReportSettings(string settings, string reportInstance)
        {
            log.Warn("The pivot layout of report " + reportInstance + " could not be loaded and is cleared.");
            CurrentViewerSettings.PivotSettings.Layout = string.Empty;
            CurrentViewerSettings.PivotSettings.CollapsedState = string.Empty;
        }

        /// <summary>Offers every chart view type by name (the names ViewType parses).</summary>
        private void LoadChartTypes()
        {
            cbChartType.Items.Clear();
            foreach (string name in Enum.GetNames(typeof(ViewType)))
            {
                cbChartType.Items.Add(name, name);
            }
        }

        /// <summary>The user's business partner currency, else the portal's system currency.</summary>
        private Currency GetCurrency()
        {
            return baseReportPage.PortalConfig.GetUserCurrency(baseReportPage.B1UserData.B1BusinessPartnerCurrency) ?? baseReportPage.PortalConfig.SystemCurrency;
        }
    }
}
