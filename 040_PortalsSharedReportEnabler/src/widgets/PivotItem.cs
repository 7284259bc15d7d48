/*
 * Drives a report viewer built on a DevExpress pivot grid, with an optional linked chart, saved
 * layouts, exports, e-mail and a drill-down grid for a clicked cell. Page_Init attaches the
 * cell-formatting and e-mail handlers. Page_Load binds the pivot, the saved-layout list and the
 * drill-down grid, and sets button visibility from the portal's role settings. Page_PreRender,
 * which runs after the button handlers, reapplies CurrentViewerSettings (chart options, pivot
 * layout, collapsed state) and reconciles the pivot's fields against those present before the
 * layout load. Data is loaded lazily: the grid's DataBinding handler calls BindLoadingLines while
 * the pivot has no DataSource. Fields whose names contain "$" are treated as currency, and Session
 * keeps the drill-down cell and page size between requests.
 */
using B1ClientEnabler.Core.Data;
using DevExpress.Web;
using DevExpress.Web.ASPxPivotGrid;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Web;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Data;
using Portals.Shared.Email;
using Portals.Shared.ReportEnabler.Configuration;
using Portals.Shared.ReportEnabler.Email;
using Portals.Shared.ReportEnabler.Export;
using Portals.Shared.ReportEnabler.objects;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Utils = Portals.Shared.ReportEnabler.objects.Utils;
using welnoTra.BLL.Objects;

namespace Portals.Shared.ReportEnabler.widgets
{
    public partial class PivotItem : BaseViewerControl
    {
        /// <summary>
        /// Session keys. ROW_INDEX and COL_INDEX hold the last drill-down cell as strings, written
        /// by PivotCellDetailCallBack and read by BindCellDetail. PAGE_SIZE holds an int written by
        /// grid_CustomCallback and reapplied on every Page_Load.
        /// </summary>
        private const string ROW_INDEX = "ROWINDEX";
        private const string COL_INDEX = "COLINDEX";
        private const string PAGE_SIZE = "PageSize";
        /// <summary>
        /// Shown by Page_PreRender whenever fields are added back to or removed from the pivot
        /// after a stored layout loads; reportAlertMsg carries the text from
        /// hdnReportChangedHeader.
        /// </summary>
        protected Panel reportAlert;
        protected Literal reportAlertMsg;
        protected CustomParams customParams;

        /// <summary>
        /// Its text always shows the current layout name, set in Page_PreRender and UpdateChart; it
        /// hosts the dgvLayoutDropDown grid that lists saved layouts.
        /// </summary>
        protected ASPxDropDownEdit ddeLayouts;

        protected Button btnSave;
        protected Button btnSaveAs;
        protected HtmlGenericControl liEmailReport;
        protected Button btnEmail;
        protected Button btnExportChart;

        //Export Panel
        protected Panel exportOptions;
        protected Label Label2;
        protected Button btnExportToExcel;
        protected Button btnExportToCSV;
        //End Exports

        protected Panel Panel1;
        protected Label Label3;
        protected Button btnRawExportToExcel;
        protected Button btnRawExportToCSV;

        //End Export Panel
        protected Panel advancedoptionsPanel;
        protected Label Label1;
        protected Button btnDefaultView;
        protected Button btnFilterParams;
        protected Button btnCustomizationWindow;
        protected Button btnCharts;
        protected Button btnDeleteAllLayouts;
        protected Button btnRefreshLiveData;
        protected ASPxPanel pivotMenu;
        protected PanelContent pivotMenuContent;

        /// <summary>
        /// Hidden by LogErrorMessage when loading fails, so that only the queryError panel shows.
        /// </summary>
        protected Panel rptPanel;
        protected WebChartControl pivotChart;
        protected ASPxPivotGrid pivotDisplay;
        /// <summary>
        /// Passed to the inherited Export, ExportRaw and EmailReport methods, so every export and
        /// e-mail reflects the pivot as currently laid out.
        /// </summary>
        protected ASPxPivotGridExporter pivotExporter;

        //PopUp and Grid to show cell details
        protected ASPxPopupControl puCellDetail;
        /// <summary>
        /// Drill-down grid whose columns are added lazily by BindCellDetail, one per pivot field
        /// name, the first time each name is seen.
        /// </summary>
        protected ASPxGridView gvCellDetail;

        //Text for any Error in displaying or Processing the Pivot
        protected Panel queryError;
        protected Literal ltlReportError;

        //Save Report PopUp
        protected ASPxPopupControl puSaveAs;
        protected PopupControlContentControl puSaveAsContentControl;
        protected Literal ltlPivotLayoutName;
        protected ASPxTextBox txtLayoutName;

        //Check box to allow users to save as global layout
        protected Panel pnlGlobalCheck;
        /// <summary>
        /// Its state becomes IsGlobal on layouts made through Save As.
        /// </summary>
        protected ASPxCheckBox chkGlobal;

        protected Button btnSaveAsOk;
        protected Button btnCancelSaveAs;
        //END Save


        //Chart Options Pop up
        protected ASPxPopupControl puChartOptions;
        protected PopupControlContentControl puChartOptionsContent;
        protected Literal ltlChartType;
        protected ASPxComboBox cbChartType;
        protected Literal ltlPallete;
        /// <summary>
        /// Filled by LoadPalleteOptions with one item per chart palette; UpdateChart reads its
        /// selected text as the palette name.
        /// </summary>
        protected ASPxComboBox cbPalleteOptions;
        protected Literal LtlChartWidth;
        protected ASPxTextBox tbWidth;
        protected Literal LtlChartHeight;
        protected ASPxTextBox tbHeight;
        protected ASPxCheckBox cbShowGrid;
        protected ASPxCheckBox cbShowLegend;
        protected ASPxCheckBox cbColumnTotals;
        protected ASPxCheckBox cbRowTotals;
        protected ASPxCheckBox cbShowPointLabels;
        protected Button btnSaveChart;
        protected Button btnCancel;

        //Email controls and panels
        protected EmailReport ucEmlReport;
        protected UpdatePanel updEmailReport;
        protected Panel pnlEmailSuccess;
        protected Label lblEmailSuccessMessage;
        protected Panel pnlEmailError;
        protected Label lblEmailErrorMessage;


        protected ASPxLabel lblPageSize;
        /// <summary>
        /// Shows the effective RowsPerPage; Page_Load and Page_PreRender both rewrite it after the
        /// page size is applied.
        /// </summary>
        protected ASPxComboBox cboPageSize;

        //Panels to resolve the Save and Save As issue
        protected HiddenField hdnSaveLayout;
        /// <summary>
        /// Compared with CurrentViewerSettings.LayoutName in btnSaveLayoutAsOk_Click; a match makes
        /// Save As replace that layout in SavedViewerSettings instead of keeping both.
        /// </summary>
        protected HiddenField hdnUntitled;
        /// <summary>
        /// Its value is HTML-encoded into reportAlertMsg during Page_PreRender.
        /// </summary>
        protected HiddenField hdnReportChangedHeader;



        /// <summary>
        /// Starts as a detached grid; Page_Load replaces it with the grid of the same name inside
        /// ddeLayouts, and the saved-layout handlers read row values from that grid.
        /// </summary>
        private ASPxGridView dgvLayoutDropDown = new ASPxGridView();

        #region Event Handlers

        /// <summary>
        /// Runs before Page_Load, so baseReportPage and the export utility are ready for every
        /// later handler in the request.
        /// </summary>
        protected void Page_Init(Object sender, EventArgs e)
        {

            // The hosting page must derive from BaseReportPage, or this cast throws and the
            // control cannot initialise.
            baseReportPage = (BaseReportPage)Page;

            // The currency parse and display handlers are attached only for non-chart viewers;
            // chart viewers format values in DrawAxisLabels and DrawSeriesPoint instead.
            if (baseReportPage.ViewerControlType != "Chart")
            {
                pivotDisplay.CustomCellValue += pivotDisplay_CustomCellValue;
                pivotDisplay.CustomCellDisplayText += pivotDisplay_CustomCellDisplayText;
            }

            _exportUtility = new ReportExportUtility();

            #region Email functionality
            ucEmlReport.OnEmailReportClicked += ucEmlReport_OnEmailReportClicked;
            ucEmlReport.OnEmailReportSuccess += ucEmlReport_OnEmailReportSuccess;
            ucEmlReport.OnEmailReportError += ucEmlReport_OnEmailReportError;
            #endregion

        }


        /// <summary>
        /// For data fields whose name contains "$", a decimal value is shown through
        /// FormatCurrency; any other value, including the empty string that
        /// pivotDisplay_CustomCellValue leaves for unparsable text, is shown as blank. For example,
        /// 1234.5m becomes the text "1234.5", which FormatCurrency parses back and formats with the
        /// current currency.
        /// </summary>
        private void pivotDisplay_CustomCellDisplayText(object sender, PivotCellDisplayTextEventArgs e)
        {
            if (e.DataField != null && e.DataField.FieldName.Contains("$"))
            {
                // The "as decimal?" test yields null for anything that is not a boxed decimal, so
                // string or null cells fall to the empty-text branch.
                var val = e.Value as decimal?;
                if (val.HasValue)
                {
                    e.DisplayText = FormatCurrency(val.Value.ToString());
                }
                else
                {
                    e.DisplayText = string.Empty;
                }
            }
        }


        /// <summary>
        /// Turns text cells such as "$1200.50" on currency fields into the decimal 1200.50, so that
        /// display and totals treat them as numbers. The "$" is stripped before parsing, and text
        /// that still fails to parse becomes an empty string. Cells whose text has no "$" are left
        /// unchanged.
        /// </summary>
        private void pivotDisplay_CustomCellValue(object sender, PivotCellValueEventArgs e)
        {
            if (e.DataField != null && e.DataField.FieldName.Contains("$") && e.Value != null && e.Value.ToString().Contains("$"))
            {
                decimal val;
                if (decimal.TryParse(e.Value.ToString().Replace("$", ""), out val))
                {
                    e.Value = val;
                }
                else
                {
                    e.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a failure part way through leaves the
        /// remaining visibility settings as the markup declared them.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                //Check if user is permitted to do things
                Page page = Page;


                bool allowLayoutEdit = baseReportPage.PortalConfig.AllowLayoutEdit;
                string layoutEditRole = baseReportPage.PortalConfig.LayoutEditRole;
                string viewAdminRole = baseReportPage.PortalConfig.ViewAdminRole;
                string newViewMessage = Request.Params["name"];
                // Must happen before BindSavedLayoutList below, which binds the grid this field
                // points to.
                dgvLayoutDropDown = (ASPxGridView)ddeLayouts.FindControl("dgvLayoutDropDown");
                // Binding here raises grid_DataBinding, which loads the data when the pivot has
                // none yet; a request that is both a postback and a callback skips this step.
                if (!IsPostBack || !Page.IsCallback)
                {
                    log.Debug("Calling pivotDisplay.DataBind()");
                    pivotDisplay.DataBind();
                    if (baseReportPage.ViewerControlType == "Chart")
                    {
                        // The chart takes its series from the pivot through DataSourceID, so chart
                        // content follows the pivot's layout and its chart data source options.
                        pivotChart.DataSourceID = pivotDisplay.ID;
                        LoadChartTypes();
                        LoadPalleteOptions();
                    }
                }
                // Runs on every load, so the drill-down grid rebuilds its columns and rebinds the
                // cell stored in Session, even on callbacks.
                BindCellDetail();
                if (baseReportPage.ViewerControlType != "Chart")
                {
                    pivotChart.Visible = false;
                    btnCharts.Visible = false;
                    btnExportChart.Visible = false;
                }

                BindSavedLayoutList();
                // LoadDefault runs only on the first request; postbacks keep whatever layout the
                // handlers set.
                if (!IsPostBack)
                {
                    LoadDefault();
                }

                // A page size chosen through grid_CustomCallback overrides the markup default for
                // the rest of the session.
                if (Session[PAGE_SIZE] != null)
                {
                    pivotDisplay.OptionsPager.RowsPerPage = (int)Session[PAGE_SIZE];
                }
                cboPageSize.Text = Convert.ToString(pivotDisplay.OptionsPager.RowsPerPage);

                //Refresh Button visibility
                btnRefreshLiveData.Visible = baseReportPage.isRealTime();

                #region Permissions
                // Rules for save buttons
                if (allowLayoutEdit && (Utils.TestForIntersection(viewAdminRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || viewAdminRole == string.Empty)
                        )
                {
                    // Top tier: layout editing is on and the user matches viewAdminRole, or no
                    // admin role is configured. This tier gets default-view, delete-all and the
                    // layout list, while Save and Save As keep their markup visibility.
                    btnDefaultView.Visible = true;
                    btnDeleteAllLayouts.Visible = true;
                    ddeLayouts.Visible = true;
                    pnlGlobalCheck.Visible = true;
                }
                else
                {
                    // Lower tiers never get default-view or delete-all.
                    btnDefaultView.Visible = false;
                    btnDeleteAllLayouts.Visible = false;
                    if (allowLayoutEdit && (Utils.TestForIntersection(layoutEditRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || layoutEditRole == string.Empty))
                    {
                        // When the current layout's name equals the request's "view" value, Save
                        // is hidden and only Save As is offered.
                        btnSave.Visible = (CurrentViewerSettings.LayoutName != Request["view"]);
                        btnSaveAs.Visible = true;
                        btnFilterParams.Visible = true;
                        btnCustomizationWindow.Visible = true;
                        pnlGlobalCheck.Visible = true;
                    }
                    else
                    {
                        // No editing rights: every editing control is hidden, and the layout list
                        // appears only when at least one saved layout exists.
                        btnSave.Visible = false;
                        btnSaveAs.Visible = false;
                        advancedoptionsPanel.Visible = false;
                        btnFilterParams.Visible = false;
                        btnDefaultView.Visible = false;
                        btnCustomizationWindow.Visible = false;
                        btnCharts.Visible = false;
                        pnlGlobalCheck.Visible = false;
                        ddeLayouts.Visible = (SavedViewerSettings.Count > 0);
                    }
                }
                #endregion

                // Email button visibility
                var smtpConfigData = EmailUtility.GetPortalSMTPConfig(baseReportPage.PortalConfig);
                // The e-mail menu item appears only when the portal's SMTP configuration reports
                // itself enabled.
                if (smtpConfigData.IsSMTPEnabled())
                {
                    liEmailReport.Visible = true;
                }
                else
                {
                    liEmailReport.Visible = false;
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reapplies CurrentViewerSettings after all postback events, so changes made by save, load
        /// and chart handlers appear in this render. Any exception is logged, and the steps after
        /// it are skipped.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            try
            {
                // Prefilter criteria are cleared at the start of each render, before any stored
                // layout is loaded.
                pivotDisplay.Prefilter.CriteriaString = string.Empty;
                // A snapshot of the field objects present before LoadLayoutFromString, used below
                // to detect fields the stored layout adds or drops.
                List<PivotGridField> fieldsList_before = new List<PivotGridField>();
                foreach (PivotGridField field in pivotDisplay.Fields)
                {
                    fieldsList_before.Add(field);
                }

                if (CurrentViewerSettings != null)
                {
                    pivotChart.SeriesTemplate.ShowInLegend = CurrentViewerSettings.ChartSettings.ShowLegend;
                    cbShowLegend.Checked = CurrentViewerSettings.ChartSettings.ShowLegend;

                    List<PivotGridField> fieldsToAdd;
                    List<PivotGridField> fieldsKept;
                    List<PivotGridField> fieldsRemoved;
                    if (pivotChart.Visible)
                    {
                        // An empty stored chart type falls back to "Line". The name must match a
                        // ViewType member, or Enum.Parse throws and the catch skips the rest of
                        // this method.
                        string chartType = (String.IsNullOrEmpty(CurrentViewerSettings.ChartSettings.ChartType) ? "Line" : CurrentViewerSettings.ChartSettings.ChartType);
                        pivotChart.SeriesTemplate.ChangeView((ViewType)Enum.Parse(typeof(ViewType), chartType));
                        cbChartType.Text = CurrentViewerSettings.ChartSettings.ChartType;
                        cbShowGrid.Checked = CurrentViewerSettings.ChartSettings.ShowGrid;
                        cbShowPointLabels.Checked = CurrentViewerSettings.ChartSettings.ShowPointLabels;
                        cbRowTotals.Checked = CurrentViewerSettings.ChartSettings.ShowRowGrandTotals;
                        cbColumnTotals.Checked = CurrentViewerSettings.ChartSettings.ShowColumnGrandTotals;
                        cbPalleteOptions.Text = CurrentViewerSettings.ChartSettings.PalleteName;

                        // A stored size of 0 or less counts as unset, so the chart's current size
                        // is shown instead and then parsed back and applied. For example, a stored
                        // height of 0 with a chart height of 300 gives tbHeight "300" and a chart
                        // height of 300.
                        if (CurrentViewerSettings.ChartSettings.ChartHeight > 0)
                        {
                            tbHeight.Text = CurrentViewerSettings.ChartSettings.ChartHeight.ToString();
                        }
                        else
                        {
                            tbHeight.Text = pivotChart.Height.Value.ToString();
                        }

                        if (CurrentViewerSettings.ChartSettings.ChartWidth > 0)
                        {
                            tbWidth.Text = CurrentViewerSettings.ChartSettings.ChartWidth.ToString();
                        }
                        else
                        {
                            tbWidth.Text = pivotChart.Width.Value.ToString();
                        }

                        pivotChart.Width = int.Parse(tbWidth.Text);
                        pivotChart.Height = int.Parse(tbHeight.Text);


                        // The chart's own layout is stored as the UTF-8 text produced by
                        // GetChartLayout, so it is read back through a memory stream of the same
                        // bytes.
                        if (!String.IsNullOrEmpty(CurrentViewerSettings.ChartSettings.Layout))
                        {
                            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(CurrentViewerSettings.ChartSettings.Layout));
                            pivotChart.LoadFromStream(stream);
                        }
                    }
                    pivotDisplay.OptionsLayout.LayoutVersion = "5.4";
                    pivotDisplay.LoadLayoutFromString(CurrentViewerSettings.PivotSettings.Layout, PivotGridWebOptionsLayout.DefaultLayout);
                    // The collapsed state is restored only when one was saved; otherwise the
                    // loaded layout's own expand state stands.
                    if (!String.IsNullOrEmpty(CurrentViewerSettings.PivotSettings.CollapsedState))
                        pivotDisplay.LoadCollapsedStateFromString(CurrentViewerSettings.PivotSettings.CollapsedState);

                    cboPageSize.Text = Convert.ToString(pivotDisplay.OptionsPager.RowsPerPage);

                    // Grand totals are always passed to the chart from the checkboxes. Per-group
                    // totals are set only for Pie charts; for other types they keep their earlier
                    // values.
                    pivotDisplay.OptionsChartDataSource.ProvideColumnGrandTotals = cbColumnTotals.Checked;
                    pivotDisplay.OptionsChartDataSource.ProvideRowGrandTotals = cbRowTotals.Checked;
                    if (cbChartType.Text == "Pie")
                    {
                        pivotDisplay.OptionsChartDataSource.ProvideColumnTotals = cbColumnTotals.Checked;
                        pivotDisplay.OptionsChartDataSource.ProvideRowTotals = cbRowTotals.Checked;
                    }

                    fieldsToAdd = new List<PivotGridField>();
                    fieldsKept = new List<PivotGridField>();
                    fieldsRemoved = new List<PivotGridField>();

                    // Reconciliation: each field from the snapshot that is still in the collection
                    // is kept and its caption normalised, and the other snapshot fields are queued
                    // to be added back. Fields in the collection that were not kept are then
                    // removed. Example: before {A, B} and after the load {A, C}, A is kept, B is
                    // added, C is removed, and reportAlert becomes visible.
                    foreach (PivotGridField field in fieldsList_before)
                    {
                        if (pivotDisplay.Fields.Contains(field))
                        {
                            // Date grouping fields get their caption reset to FieldName, the
                            // source column name, so the "_Year", "_Month" or "_Quarter" suffix
                            // from LoadPivotFields is lost when the caption differs.
                            if (field != null && !field.FieldName.Equals(field.Caption) &&
                                (field.GroupInterval.Equals(PivotGroupInterval.DateMonth) ||
                                field.GroupInterval.Equals(PivotGroupInterval.DateQuarter) ||
                                field.GroupInterval.Equals(PivotGroupInterval.DateYear)))
                            {
                                field.Caption = field.FieldName;
                            }
                            else if (field.GroupInterval.Equals(PivotGroupInterval.Default))
                            {
                                // Ungrouped fields lose trailing "$" signs from their caption, so
                                // "Amount$" becomes "Amount".
                                if (field.Caption.EndsWith("$"))
                                {
                                    field.Caption = field.Caption.TrimEnd(new[] { '$' });
                                }
                            }

                            fieldsKept.Add(field);
                        }
                        else
                        {
                            fieldsToAdd.Add(field);
                        }
                    }
                    foreach (PivotGridField field in pivotDisplay.Fields)
                    {
                        if (!fieldsKept.Contains(field))
                        {
                            fieldsRemoved.Add(field);
                        }
                    }
                    reportAlertMsg.Text = HttpUtility.HtmlEncode(hdnReportChangedHeader.Value);


                    // Any field added or removed shows the report-changed alert.
                    foreach (PivotGridField field in fieldsToAdd)
                    {
                        pivotDisplay.Fields.AddField(field);
                        reportAlert.Visible = true;
                    }
                    foreach (PivotGridField field in fieldsRemoved)
                    {
                        pivotDisplay.Fields.Remove(field);
                        reportAlert.Visible = true;
                    }
                }

                // Set the Pivot Width based on the user selection in settings
                if (Session["CLIENT_TOUCH_ENABLED"] != null)
                {
                    // On touch clients the pivot fills the width, and a horizontal scroll bar is
                    // shown only when the stored screen width exceeds 600.
                    if ((Session["CLIENT_TOUCH_ENABLED"] as bool?).Value == true)
                    {
                        pivotDisplay.Width = Unit.Percentage(100);
                        if ((Session["CLIENT_SCREEN_WIDTH"] as int?).Value > 600)
                            pivotDisplay.OptionsView.ShowHorizontalScrollBar = true;
                        else
                            pivotDisplay.OptionsView.ShowHorizontalScrollBar = false;
                    }
                }
                // Set the layout name text
                ddeLayouts.Text = CurrentViewerSettings.LayoutName;

                // Non-callback postbacks bind again here, after the layout and the field changes
                // above have been applied.
                if (IsPostBack && !Page.IsCallback)
                {
                    pivotDisplay.DataBind();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " - " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Loads data lazily: BindLoadingLines runs only while the pivot has no DataSource, so
        /// later binds in the same request reuse the loaded table.
        /// </summary>
        protected void grid_DataBinding(object sender, EventArgs e)
        {
            try
            {
                if (pivotDisplay.DataSource == null)
                {
                    BindLoadingLines();
                }
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, "DataBinding Issue:");
            }

        }

        /// <summary>
        /// Rebinds the layout drop-down grid from GetLayoutsForReport; failures are only logged,
        /// which leaves the list as it was.
        /// </summary>
        protected void BindSavedLayoutList()
        {
            try
            {
                dgvLayoutDropDown.DataSource = GetLayoutsForReport();
                dgvLayoutDropDown.DataBind();
            }

            catch (Exception ex)
            {
                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Loads the report DataSet through the page, passing refreshB1Data on, and uses its first
        /// table both as the pivot source and as ReportDataTable. On the first request it also
        /// builds fields from the columns, turns on totals and customisation, and applies the
        /// stored pivot settings. Any exception ends in LogErrorMessage, which swaps the report for
        /// an error panel.
        /// </summary>
        public override void BindLoadingLines(bool refreshB1Data = false)
        {
            try
            {
                string dataPath = Page.Request.QueryString["b1datauri"];
                string cachedTime = Page.Request.QueryString["b1cachetime"];

                DataSet userViewData = baseReportPage.LoadReportDataSet(baseReportPage.ViewerControlType, refreshB1Data);
                pivotDisplay.DataSource = userViewData.Tables[0];
                ReportDataTable = userViewData.Tables[0];

                // On postbacks only the data source is replaced; the fields and layout set earlier
                // are kept.
                if (!IsPostBack)
                {
                    LoadPivotFields(userViewData.Tables[0]);
                    pivotDisplay.OptionsView.ShowColumnTotals = true;
                    pivotDisplay.OptionsView.ShowRowTotals = true;
                    pivotDisplay.OptionsView.ShowRowGrandTotals = true;
                    pivotDisplay.OptionsView.ShowColumnGrandTotals = true;
                    pivotDisplay.OptionsView.ShowFilterHeaders = true;

                    pivotDisplay.OptionsCustomization.AllowDrag = true;
                    pivotDisplay.OptionsCustomization.AllowExpand = true;
                    pivotDisplay.OptionsCustomization.AllowSort = true;
                    pivotDisplay.OptionsCustomization.AllowFilter = true;

                    // If these settings fail to load and are non-empty, they are cleared through
                    // ClearReportSettings and fetched again, and whatever remains is loaded. Empty
                    // settings that fail to load raise an exception that reaches LogErrorMessage.
                    string settings = GetSettingsForPivot(baseReportPage.ReportPath, ReportInstance);
                    try
                    {
                        pivotDisplay.LoadLayoutFromString(settings, PivotGridWebOptionsLayout.DefaultLayout);
                    }
                    catch
                    {
                        if (settings != null && settings != string.Empty)
                        {
                            ClearReportSettings(settings, ReportInstance);
                            settings = GetSettingsForPivot(baseReportPage.ReportPath, ReportInstance);
                            if (!string.IsNullOrEmpty(settings))
                                pivotDisplay.LoadLayoutFromString(settings, PivotGridWebOptionsLayout.DefaultLayout);
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                LogErrorMessage(ex, "");
            }
        }

        /// <summary>
        /// Captures the pivot's current layout and collapsed state into a copy of
        /// CurrentViewerSettings. IsNew is read before Copy and written back afterwards, so the
        /// copy carries the same flag whatever Copy does with it. RefreshLiveData calls this before
        /// reloading data.
        /// </summary>
        public override void SaveLayout()
        {
            // StoreAllOptions is set so that the saved string carries every option, not only the
            // field arrangement.
            pivotDisplay.OptionsLayout.StoreAllOptions = true;
            pivotDisplay.OptionsLayout.Columns.StoreAllOptions = true;
            bool isNew = CurrentViewerSettings.IsNew;
            CurrentViewerSettings = (CurrentViewerSettings).Copy();
            CurrentViewerSettings.IsNew = isNew;


            CurrentViewerSettings.PivotSettings.Layout = pivotDisplay.SaveLayoutToString();
            CurrentViewerSettings.PivotSettings.CollapsedState = pivotDisplay.SaveCollapsedStateToString();
        }

        /// <summary>
        /// Counts the rows of the bound table; a missing source or one that is not a DataTable
        /// gives 0.
        /// </summary>
        public override int GetDataSourceRowCount()
        {
            DataTable dt = pivotDisplay.DataSource as DataTable;
            if (dt != null)
            {
                return dt.Rows.Count;
            }
            return 0;
        }
        #endregion

        #region Internal Members

        /// <summary>
        /// For each pivot field name that has no drill-down column yet, a decimal-typed field gets
        /// the numeric "N" cell format. Type.GetType("System.Decimal") is the same type as
        /// typeof(decimal).
        /// </summary>
        private void FormatCellValue()
        {
            string[] fieldList = pivotDisplay.GetFieldList();
            for (int i = 0; i < fieldList.Length; i++)
            {

                if (gvCellDetail.Columns[fieldList[i]] == null)
                {
                    GridViewDataTextColumn column = new GridViewDataTextColumn();
                    PivotGridField field = pivotDisplay.Fields[fieldList[i]];

                    if (field != null && field.DataType == Type.GetType("System.Decimal"))
                    {
                        field.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        field.CellFormat.FormatString = "N";
                        column.PropertiesEdit.DisplayFormatString = "N";
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilds the drill-down columns and binds gvCellDetail to the records behind the cell
        /// stored in Session. Nothing is bound unless both Session keys exist and neither parsed
        /// index is negative. Errors are logged, and the grid keeps its previous data.
        /// </summary>
        private void BindCellDetail()
        {
            FormatCellValue();

            log.Debug("BindCellDetail");
            try
            {
                if (Session[ROW_INDEX] != null && Session[COL_INDEX] != null)
                {
                    int rowIndex = -1;
                    int colIndex = -1;

                    int.TryParse(Session[ROW_INDEX].ToString(), out rowIndex);
                    int.TryParse(Session[COL_INDEX].ToString(), out colIndex);

                    if (rowIndex > -1 && colIndex > -1)
                    {

                        string[] fieldList = pivotDisplay.GetFieldList();
                        for (int i = 0; i < fieldList.Length; i++)
                        {

                            // Columns are added once for each field name. Names ending in "$" get
                            // a caption with every "$" removed, so "Price$" is shown as "Price".
                            if (gvCellDetail.Columns[fieldList[i]] == null)
                            {
                                GridViewDataTextColumn column = new GridViewDataTextColumn();
                                PivotGridField field = pivotDisplay.Fields[fieldList[i]];

                                if (field != null)
                                {
                                    if (field.DataType == Type.GetType("System.Decimal"))
                                    {
                                        // Decimal columns show two decimal places, so 3.456 is
                                        // shown as "3.46".
                                        column.PropertiesEdit.DisplayFormatString = "{0:0.00}";
                                    }

                                    column.Caption = field.FieldName.EndsWith("$") ? field.FieldName.Replace("$", "") : field.FieldName;
                                    column.FieldName = field.FieldName;
                                    gvCellDetail.Columns.Add(column);
                                }
                            }

                        }

                        // The grid is bound only when the stored row index is below the pivot's
                        // RowCount.
                        if (rowIndex < pivotDisplay.RowCount)
                        {
                            // CreateDrillDownDataSource returns the source records that make up
                            // the chosen pivot cell.
                            gvCellDetail.DataSource = pivotDisplay.CreateDrillDownDataSource(colIndex, rowIndex);
                            gvCellDetail.DataBind();
                        }

                        if (gvCellDetail.VisibleRowCount < gvCellDetail.SettingsPager.PageSize)
                        {
                            gvCellDetail.PageIndex = 1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Fills the palette combo with one item per chart palette name, each with a swatch image
        /// in the application's images folder. A bitmap is generated through CreateEditorImage only
        /// when its file is missing, so later loads reuse the file. Page_Load calls this for chart
        /// viewers on loads that bind the pivot.
        /// </summary>
        protected void LoadPalleteOptions()
        {
            try
            {
                cbPalleteOptions.Items.Clear();
                string[] paletteNames = pivotChart.PaletteRepository.PaletteNames;
                System.Drawing.Image[] images = new System.Drawing.Image[paletteNames.Length];
                System.Drawing.Size maxSize = System.Drawing.Size.Empty;

                for (int i = 0; i < paletteNames.Length; i++)
                {
                    string paletteName = paletteNames[i];
                    if (!File.Exists(Server.MapPath("images") + @"\" + paletteName + ".bmp"))
                    {
                        System.Drawing.Image img;
                        img = CreateEditorImage(pivotChart.PaletteRepository[paletteName]);
                        string imagePath = Server.MapPath("images") + @"\" + paletteName + ".bmp";
                        // Written through a file stream, whose path MONO_IOMAP maps as it does
                        // File.Exists's above (the image's own Save hands the path to GDI+ as is).
                        using (FileStream file = File.Create(imagePath))
                        {
                            img.Save(file, ImageFormat.Bmp);
                        }
                    }

                    ListEditItem item = new ListEditItem();
                    item.Value = paletteName;
                    item.Text = paletteName;
                    // This relative URL points to the same file written under
                    // Server.MapPath("images") above.
                    item.ImageUrl = "images/" + paletteName + ".bmp";
                    cbPalleteOptions.Items.Add(item);
                }
            }
            catch (Exception ex)
            {

                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Draws one 10x10 swatch for each palette colour with a one-pixel gray border, placed 11
        /// pixels apart, so the width is count*11-1. A 6-colour palette gives a 65x10 bitmap with
        /// one-pixel gaps. Any failure, including the width of -1 that an empty palette yields,
        /// disposes the bitmap and returns null.
        /// </summary>
        private static System.Drawing.Image CreateEditorImage(DevExpress.XtraCharts.Palette palette)
        {
            Bitmap bitmap = null;
            try
            {
                bitmap = new Bitmap((palette.Count * 11) - 1, 10);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Rectangle rect = new Rectangle(Point.Empty, new System.Drawing.Size(10, 10));
                    for (int i = 0; i < palette.Count; i++)
                    {
                        using (Brush brush = new SolidBrush(palette[i].Color))
                        {
                            g.FillRectangle(brush, rect);
                        }
                        Rectangle border = rect;
                        // The border is shrunk by one pixel because DrawRectangle covers width+1
                        // pixels; a 9x9 outline therefore fills exactly the 10x10 swatch.
                        border.Width--;
                        border.Height--;
                        using (Pen pen = new Pen(System.Drawing.Color.Gray))
                        {
                            g.DrawRectangle(pen, border);
                        }
                        rect.X += 11;
                    }
                }
            }
            catch
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                    bitmap = null;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Chart axis-label handler: when any data-area field name contains "$", Y-axis label text
        /// is reformatted as currency and antialiased. X-axis labels are left unchanged.
        /// </summary>
        protected void DrawAxisLabels(object sender, CustomDrawAxisLabelEventArgs e)
        {
            pivotDisplay.CustomCellValue += pivotDisplay_CustomCellValue;

            try
            {
                // We need to make sure that atleast one of the report fields is a currency
                bool isCurrency = false;
                foreach (PivotGridField fld in pivotDisplay.GetFieldsByArea(PivotArea.DataArea))
                {
                    if (fld.FieldName.Contains("$"))
                    {
                        isCurrency = true;
                        break;
                    }
                }

                // If the axis is Y and we have a currency format it
                if ((e.Item.Axis is AxisY) && (isCurrency))
                {
                    e.Item.Text = FormatCurrency(e.Item.Text);
                    e.Item.Antialiasing = true;
                }

            }
            catch (Exception ex)
            {

                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Chart point-label handler. With point labels off, every label is blanked. Otherwise,
        /// series names are split on '|': a non-empty second part containing "$" makes the label
        /// currency. With no such part, Pie charts show a percent, and other types use currency
        /// when any data field is currency. Example: series "East|Sales$" gets a currency label.
        /// </summary>
        protected void DrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            try
            {
                if (CurrentViewerSettings.ChartSettings.ShowPointLabels)
                {
                    string[] seriesValues = e.Series.Name.Split(new[] { '|' });
                    if (seriesValues.Length > 1 && !String.IsNullOrEmpty(seriesValues[1]))
                    {
                        if (seriesValues[1].Contains("$"))
                        {
                            e.LabelText = FormatCurrency(e.LabelText);
                        }
                    }
                    else if (CurrentViewerSettings.ChartSettings.ChartType == "Pie")
                    {
                        e.LabelText = FormatPercent(e.LabelText);
                    }
                    else
                    {
                        // We need to make sure that atleast one of the report fields is a currency
                        bool isCurrency = false;
                        foreach (PivotGridField fld in pivotDisplay.GetFieldsByArea(PivotArea.DataArea))
                        {
                            if (fld.FieldName.Contains("$"))
                            {
                                isCurrency = true;
                                break;
                            }
                        }
                        if (isCurrency)
                        {
                            e.LabelText = FormatCurrency(e.LabelText);
                        }
                    }
                }
                else
                {
                    e.LabelText = string.Empty;
                }

            }
            catch (Exception ex)
            {

                log.Error(ex.Message + " - " + ex.StackTrace);
            }

        }


        /// <summary>
        /// Applies the chart options chosen in the popup to the chart and writes them into
        /// CurrentViewerSettings.ChartSettings, so that Page_PreRender and a later Save pick them
        /// up. Width and height change only when both boxes are filled. Any exception, such as
        /// non-numeric size text, is logged, and the settings after it are not applied.
        /// </summary>
        private void UpdateChart(string type)
        {
            try
            {
                pivotChart.SeriesTemplate.ChangeView((ViewType)Enum.Parse(typeof(ViewType), type));
                pivotChart.PaletteName = cbPalleteOptions.SelectedItem.Text;
                pivotChart.SeriesTemplate.ShowInLegend = cbShowLegend.Checked;
                CurrentViewerSettings.ChartSettings.ChartType = type;
                CurrentViewerSettings.ChartSettings.ShowLegend = cbShowLegend.Checked;
                CurrentViewerSettings.ChartSettings.ShowGrid = cbShowGrid.Checked;
                CurrentViewerSettings.ChartSettings.ShowPointLabels = cbShowPointLabels.Checked;
                CurrentViewerSettings.ChartSettings.ShowRowGrandTotals = cbRowTotals.Checked;
                CurrentViewerSettings.ChartSettings.ShowColumnGrandTotals = cbColumnTotals.Checked;
                CurrentViewerSettings.ChartSettings.PalleteName = cbPalleteOptions.SelectedItem.Text;

                if (!String.IsNullOrEmpty(tbWidth.Text) && !String.IsNullOrEmpty(tbHeight.Text))
                {
                    CurrentViewerSettings.ChartSettings.ChartWidth = int.Parse(tbWidth.Text);
                    CurrentViewerSettings.ChartSettings.ChartHeight = int.Parse(tbHeight.Text);
                    pivotChart.Width = int.Parse(tbWidth.Text);
                    pivotChart.Height = int.Parse(tbHeight.Text);
                }

                pivotDisplay.OptionsChartDataSource.ProvideColumnGrandTotals = cbColumnTotals.Checked;
                pivotDisplay.OptionsChartDataSource.ProvideRowGrandTotals = cbRowTotals.Checked;
                ddeLayouts.Text = CurrentViewerSettings.LayoutName;

                if (cbChartType.Text == "Pie")
                {
                    pivotDisplay.OptionsChartDataSource.ProvideColumnTotals = cbColumnTotals.Checked;
                    pivotDisplay.OptionsChartDataSource.ProvideRowTotals = cbRowTotals.Checked;
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }
        #endregion

        #region buttonEvents
        /// <summary>
        /// The clicked button's CommandName selects the export format, and the export always runs
        /// with saveAs true.
        /// </summary>
        protected void buttonExport_Click(object sender, EventArgs e)
        {
            Button exportButton = (Button)sender;
            this.Export(exportButton.CommandName,  true);
        }

        protected void buttonExportRaw_Click(object sender, EventArgs e)
        {
            Button exportButton = (Button)sender;
            ExportRaw(exportButton.CommandName, true);
        }

        /// <summary>
        /// Overwrites the current layout in place. An unnamed layout takes the page's untitled
        /// name. The pivot layout and collapsed state are stored unless the viewer type is "G", and
        /// chart settings are stored only for types "C" and "Chart". Custom parameters are saved
        /// before SaveCurrentSettings, and the layout list is rebound last so the menu shows the
        /// saved state.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            pivotDisplay.OptionsLayout.StoreAllOptions = true;
            pivotDisplay.OptionsLayout.Columns.StoreAllOptions = true;

            string pivotLayout = pivotDisplay.SaveLayoutToString();
            string collapsedState = pivotDisplay.SaveCollapsedStateToString();
            string chartLayout = GetChartLayout();

            ViewerSettings setting = CurrentViewerSettings;

            if (String.IsNullOrEmpty(setting.LayoutName))
                setting.LayoutName = baseReportPage.untitled;

            if (baseReportPage.ViewerControlType != "G")
            {
                setting.PivotSettings.Layout = pivotLayout;
                setting.PivotSettings.CollapsedState = collapsedState;
            }

            if (baseReportPage.ViewerControlType == "C" ||
                baseReportPage.ViewerControlType == "Chart")
            {
                setting.ChartSettings.Layout = chartLayout;
                setting.ChartSettings.ChartType = cbChartType.Value.ToString();
                setting.ChartSettings.ShowGrid = cbShowGrid.Checked;
                setting.ChartSettings.ShowLegend = cbShowLegend.Checked;
                setting.ChartSettings.ShowColumnGrandTotals = cbColumnTotals.Checked;
                setting.ChartSettings.ShowRowGrandTotals = cbRowTotals.Checked;
                setting.ChartSettings.ShowPointLabels = cbShowPointLabels.Checked;
                // Width and height are parsed from the popup text boxes and must hold integers.
                setting.ChartSettings.ChartWidth = int.Parse(tbWidth.Text);
                setting.ChartSettings.ChartHeight = int.Parse(tbHeight.Text);
            }

            //Binding this here again so that  the latest current settings are viewable in Save menu
            baseReportPage.SaveCustomParams();
            SaveCurrentSettings();
            BindSavedLayoutList();
        }

        /// <summary>
        /// Creates or replaces a named layout from a copy of the current settings. If the current
        /// layout is the untitled one, it is removed from SavedViewerSettings; otherwise custom
        /// parameters are copied. The new layout becomes current, is persisted, and the list is
        /// rebound.
        /// </summary>
        protected void btnSaveLayoutAsOk_Click(object sender, EventArgs e)
        {
            // Save As stores appearance options, whereas btnSave_Click stores all options.
            pivotDisplay.OptionsLayout.StoreAppearance = true;
            pivotDisplay.OptionsLayout.Columns.StoreAppearance = true;
            var layoutName = txtLayoutName.Text;
            var pivotLayout = pivotDisplay.SaveLayoutToString();
            var collapsedState = pivotDisplay.SaveCollapsedStateToString();
            var chartLayout = GetChartLayout();
            ViewerSettings layout = CurrentViewerSettings.Copy();
            if (CurrentViewerSettings.LayoutName == hdnUntitled.Value)
            {
                // Replace the existing setting with save as item
                SavedViewerSettings.Remove(hdnUntitled.Value);
            }
            else
            {
                CopyCustomParameters();
            }

            layout.LayoutName = layoutName;
            layout.PivotSettings.Layout = pivotLayout;
            layout.PivotSettings.CollapsedState = collapsedState;
            layout.ChartSettings.Layout = chartLayout;
            layout.IsGlobal = chkGlobal.Checked;
            // When a layout with that name already exists, its Code and Name are kept and IsNew is
            // cleared, so persisting updates that record instead of adding a second one.
            if (SavedViewerSettings.ContainsKey(layoutName))
            {
                layout.Code = SavedViewerSettings[layoutName].Code;
                layout.Name = SavedViewerSettings[layoutName].Name;
                SavedViewerSettings.Remove(layoutName);
                layout.IsNew = false;
            }
            SavedViewerSettings.Add(layoutName, layout);
            CurrentViewerSettings = layout;
            SaveCurrentSettings();
            BindSavedLayoutList();
        }

        /// <summary>
        /// Marks the current layout global and saves it through btnSave_Click. SaveDefaultSettings
        /// runs afterwards with the layout name, which btnSave_Click may just have set to the
        /// untitled name.
        /// </summary>
        protected void btnSaveDefaultForAll(object sender, EventArgs e)
        {
            if (!CurrentViewerSettings.IsGlobal)
            {
                CurrentViewerSettings.IsGlobal = true;
            }
            btnSave_Click(sender, e);

            SaveDefaultSettings(CurrentViewerSettings.LayoutName);
        }

        protected void btnDeleteAllLayouts_Click(object sender, EventArgs e)
        {
            baseReportPage.DeleteAllLayouts();
        }

        /// <summary>
        /// SaveLayout first captures the user's layout into CurrentViewerSettings, so
        /// Page_PreRender can restore it after BindLoadingLines(true) reloads the data with a
        /// refresh.
        /// </summary>
        protected void RefreshLiveData(object sender, EventArgs e)
        {
            SaveLayout();
            BindLoadingLines(true);
        }
        #endregion

        /// <summary>
        /// Grid Events
        /// </summary>

        #region gridEvents

        protected void dgvSavedLayouts_CustomButtonCallback(object sender, ASPxGridViewCustomButtonCallbackEventArgs e)
        {
            // Row buttons: btnLoad loads the row's layout by name, and btnDelete deletes it and
            // then falls back to LoadDefault. Errors are logged only.
            try
            {
                string layoutName = (string)dgvLayoutDropDown.GetRowValues(e.VisibleIndex, "LayoutName");

                if (e.ButtonID == "btnLoad")
                {
                    LoadLayout(layoutName);
                }
                if (e.ButtonID == "btnDelete")
                {
                    DeleteLayout(layoutName);
                    LoadDefault();
                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        protected void dgvSavedLayouts_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            string layoutName = (string)dgvLayoutDropDown.GetRowValues(e.VisibleIndex, "LayoutName");

            // Rows named like the page's myLayouts or sharedLayouts entries are group headers, so
            // they get the header style.
            if (layoutName == baseReportPage.myLayouts || layoutName == baseReportPage.sharedLayouts)
            {
                e.Row.CssClass = "savedLayoutHeader";
            }
        }

        protected void dgvSavedLayouts_CustomButtonInitialize(object sender, ASPxGridViewCustomButtonEventArgs e)
        {
            // When SavedViewerSettings is null, the list is rebound before the row's layout is
            // looked up by name below.
            if (SavedViewerSettings == null)
                BindSavedLayoutList();

            string layoutName = (string)dgvLayoutDropDown.GetRowValues(e.VisibleIndex, "LayoutName");
            bool allowLayoutEdit = baseReportPage.PortalConfig.AllowLayoutEdit;
            // Null role settings become empty strings; an empty layoutEditRole then counts as open
            // to every editor.
            string layoutEditRole = (baseReportPage.PortalConfig.LayoutEditRole != null) ? baseReportPage.PortalConfig.LayoutEditRole : string.Empty;
            string viewAdminRole = (baseReportPage.PortalConfig.ViewAdminRole != null) ? baseReportPage.PortalConfig.ViewAdminRole : string.Empty;

            if (layoutName != baseReportPage.sharedLayouts && layoutName != baseReportPage.myLayouts && !string.IsNullOrEmpty(layoutName))
            {
                /*delete button visibility logic*/
                if (e.ButtonID == "btnDelete")
                {
                    // Delete is visible to view admins when editing is on. Layout editors, or
                    // anyone when no editor role is set, see it only for non-global layouts other
                    // than the one named by the request's "view" value. Everyone else has it
                    // hidden.
                    if (allowLayoutEdit && Utils.TestForIntersection(viewAdminRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles))
                        e.Visible = DevExpress.Utils.DefaultBoolean.True;
                    else if (allowLayoutEdit && (Utils.TestForIntersection(layoutEditRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || string.IsNullOrEmpty(layoutEditRole)))
                    {
                        /*global and default layout cannot be deleted. */
                        if (!SavedViewerSettings[layoutName].IsGlobal)
                        {
                            if (layoutName != Request["view"])
                                e.Visible = DevExpress.Utils.DefaultBoolean.True;
                            else
                                e.Visible = DevExpress.Utils.DefaultBoolean.False;
                        }
                        else
                            e.Visible = DevExpress.Utils.DefaultBoolean.False;
                    }
                    else
                        e.Visible = DevExpress.Utils.DefaultBoolean.False;
                }

                if (e.ButtonID == "btnLoad")
                {
                    e.Text = layoutName;
                }
            }
            else
            {
                // Header rows and blank names show the name as load text and no delete text, and
                // both buttons are disabled.
                if (e.ButtonID == "btnLoad")
                {
                    e.Text = layoutName;
                }

                if (e.ButtonID == "btnDelete")
                {
                    e.Text = string.Empty;
                }
                e.Enabled = false;
            }
        }

        #endregion

        #region Chart Options And Event Handlers
        protected void ChartCallBack(object sender, CustomCallbackEventArgs e)
        {
            // The chart type comes from the combo's selected item text, which UpdateChart passes
            // to Enum.Parse as a ViewType name.
            UpdateChart(cbChartType.SelectedItem.Text);
        }
        #endregion
        #region Pivot Events

        protected void PivotCellDetailCallBack(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
            // Parameters arrive as a query string such as "row=3&col=1".
            string param = e.Parameters;

            if (!string.IsNullOrEmpty(param))
            {
                NameValueCollection coll = HttpUtility.ParseQueryString(param);

                // The previous pair is read before the Session values are overwritten, so the
                // comparison below can spot an unchanged cell.
                string rowIndex = (Session[ROW_INDEX] != null) ? Session[ROW_INDEX].ToString() : "";
                string colIndex = (Session[COL_INDEX] != null) ? Session[COL_INDEX].ToString() : "";

                // Session is updated only when both values are present.
                if (!string.IsNullOrEmpty(coll["row"]) && !string.IsNullOrEmpty(coll["col"]))
                {
                    Session.Add(ROW_INDEX, coll["row"]);
                    Session.Add(COL_INDEX, coll["col"]);
                }

                // The drill-down rebinds only when the requested cell differs from the one stored
                // before, so clicking the same cell again does no work.
                if (rowIndex != coll["row"] || colIndex != coll["col"])
                {
                    BindCellDetail();
                }
            }
        }

        /// <summary>
        /// The parameter is "CollapseAll", "ExpandAll" or a number. A number such as "50" sets 50
        /// rows per page and stores it in Session for later loads, while other text is ignored.
        /// </summary>
        protected void grid_CustomCallback(object sender, PivotGridCustomCallbackEventArgs e)
        {
            ASPxPivotGrid grid = sender as ASPxPivotGrid;
            if (!string.IsNullOrEmpty(e.Parameters))
            {
                if (e.Parameters.Equals("CollapseAll"))
                {
                    grid.CollapseAll();
                    return;
                }
                if (e.Parameters.Equals("ExpandAll"))
                {
                    grid.ExpandAll();
                    return;
                }
                // Set RowsPerPage
                int pageSize = 0;
                if (int.TryParse(e.Parameters, out pageSize))
                {
                    grid.OptionsPager.RowsPerPage = pageSize;
                    Session[PAGE_SIZE] = pageSize;
                }
            }
        }

        #endregion

        #region Email Event Handlers
        protected void ucEmlReport_OnEmailReportClicked(object sender, EventArgs e)
        {
            try
            {
                //Click event handler for Email button click. 
                EmailReport(sender, e, pivotExporter);
            }
            catch (Exception ex)
            {
                // On failure the error is logged, Show(false) is called on the e-mail control, and
                // it displays the LblEmailError resource text followed by the exception message.
                log.Error(ex.Message, ex);
                ucEmlReport.Show(false);
                ucEmlReport.ShowMessage((Resources.AppStrings.ResourceManager.GetString("LblEmailError")) + ": " + ex.Message, false);
            }
        }

        protected void ucEmlReport_OnEmailReportSuccess(object sender, EmailShowMessageEventArgs e)
        {
            lblEmailSuccessMessage.Text = e.Message;
            pnlEmailSuccess.Visible = true;
        }

        protected void ucEmlReport_OnEmailReportError(object sender, EmailShowMessageEventArgs e)
        {
            lblEmailErrorMessage.Text = e.Message;
            pnlEmailError.Visible = true;
        }
        #endregion

        #region helpers
        /// <summary>
        /// Unparsable text becomes 0, so a label such as "abc" is shown as zero in the currency
        /// from GetCurrency.
        /// </summary>
        private string FormatCurrency(string text)
        {
            decimal d = 0;
            decimal.TryParse(text, out d);
            Currency cur = GetCurrency();
            return FormatCurrency(d, cur);
        }

        /// <summary>
        /// Multiplies by 100 and puts "%" in front, so "0.25" becomes "%25". Zero and unparsable
        /// text are returned unchanged.
        /// </summary>
        private string FormatPercent(string text)
        {
            double d = 0;
            double.TryParse(text, out d);
            if (d != 0)
            {
                return string.Format("%{0}", d * 100);
            }
            return text;
        }
        
        /// <summary>
        /// Serialises the chart into a memory stream and decodes it as UTF-8; Page_PreRender
        /// reverses this by encoding the string back to bytes for LoadFromStream.
        /// </summary>
        private string GetChartLayout()
        {
            MemoryStream stream = new MemoryStream();
            pivotChart.SaveToStream(stream);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Rebuilds every pivot field from the table's columns, each starting in the filter area.
        /// Currency decimals (a "$" in the name) use the currency format string. Other decimals
        /// show up to two decimals, so 3.456 is shown as "3.46" and 2.5 as "2.5". Each DateTime
        /// column also gets Year, Month and Quarter grouping fields over the same column. Errors
        /// are logged, and the fields added so far remain.
        /// </summary>
        private void LoadPivotFields(DataTable reportTable)
        {
            try
            {
                pivotDisplay.OptionsLayout.StoreAllOptions = true;
                pivotDisplay.Fields.Clear();
                foreach (DataColumn column in reportTable.Columns)
                {
                    var field = new PivotGridField();
                    field.FieldName = column.ColumnName;
                    // The "_1" suffix keeps base field IDs apart from the "_Year", "_Month" and
                    // "_Qtr" IDs that date fields get from the same column name.
                    field.ID = column.ColumnName + "_1";
                    field.Caption = column.ColumnName;
                    field.SortOrder = PivotSortOrder.Ascending;

                    if (column.DataType == Type.GetType("System.Decimal") && column.ColumnName.Contains("$"))
                    {
                        // Only a name ending in "$" has its signs removed from the caption; a name
                        // with "$" elsewhere keeps its full name as caption.
                        field.Caption = field.FieldName.EndsWith("$") ? field.FieldName.Replace("$", "") : field.FieldName;

                        field.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;

                        field.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        Currency cur = GetCurrency();
                        field.ValueFormat.FormatString = CurrencyFormatString(cur);
                    }
                    else if (column.DataType == Type.GetType("System.Decimal"))
                    {
                        field.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        field.CellFormat.FormatString = "{0:0.##}";

                        field.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        field.ValueFormat.FormatString = "{0:0.##}";
                    }

                    // Filtering and sorting permissions come from the global Config for every
                    // field, including the date grouping fields.
                    field.Options.AllowFilter = Config.Instance.AllowFiltering;
                    field.Options.AllowSort = Config.Instance.AllowSorting;
                    pivotDisplay.Fields.Add(field);
                    field.SetAreaPosition(PivotArea.FilterArea, 0);

                    if (column.DataType == Type.GetType("System.DateTime"))
                    {

                        // Added drag field: Year_,quarter_ & Month_
                        var field_Year = new PivotGridField();
                        field_Year.FieldName = column.ColumnName;
                        field_Year.ID = column.ColumnName + "_Year";
                        field_Year.Caption = column.ColumnName + "_Year";
                        field_Year.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        field_Year.SortOrder = PivotSortOrder.Ascending;
                        field_Year.Options.AllowFilter = Config.Instance.AllowFiltering;
                        field_Year.Options.AllowSort = Config.Instance.AllowSorting;
                        field_Year.GroupInterval = PivotGroupInterval.DateYear;
                        pivotDisplay.Fields.Add(field_Year);
                        field_Year.SetAreaPosition(PivotArea.FilterArea, 0);

                        #region Added quarter Month
                        var field_Month = new PivotGridField();
                        field_Month.FieldName = column.ColumnName;
                        field_Month.ID = column.ColumnName + "_Month";
                        field_Month.Caption = column.ColumnName + "_Month";
                        field_Month.ValueFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                        // "MMMM" shows the full month name of the grouped value.
                        field_Month.ValueFormat.FormatString = "MMMM";
                        field_Month.SortOrder = PivotSortOrder.Ascending;
                        field_Month.Options.AllowFilter = Config.Instance.AllowFiltering;
                        field_Month.Options.AllowSort = Config.Instance.AllowSorting;
                        field_Month.GroupInterval = PivotGroupInterval.DateMonth;
                        pivotDisplay.Fields.Add(field_Month);
                        field_Month.SetAreaPosition(PivotArea.FilterArea, 0);


                        var field_Qtr = new PivotGridField();
                        field_Qtr.FieldName = column.ColumnName;
                        field_Qtr.ID = column.ColumnName + "_Qtr";
                        field_Qtr.Caption = column.ColumnName + "_Quarter";
                        // Quarter values are shown with the "Qtr" prefix, so quarter 2 is shown as
                        // "Qtr 2".
                        field_Qtr.ValueFormat.FormatString = "Qtr {0}";
                        field_Qtr.ValueFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                        field_Qtr.SortOrder = PivotSortOrder.Ascending;
                        field_Qtr.Options.AllowFilter = Config.Instance.AllowFiltering;
                        field_Qtr.Options.AllowSort = Config.Instance.AllowSorting;
                        field_Qtr.GroupInterval = PivotGroupInterval.DateQuarter;
                        pivotDisplay.Fields.Add(field_Qtr);
                        field_Qtr.SetAreaPosition(PivotArea.FilterArea, 0);
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " - " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Wraps the inherited export with pivotExporter; failures are only logged, so the user
        /// gets no file and no message.
        /// </summary>
        private void Export(string exportAs, bool saveAs)
        {
            try
            {
                Export(exportAs, saveAs, pivotExporter);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void ExportRaw(string exportAs, bool saveAs)
        {
            try
            {
                ExportRaw(exportAs, saveAs, pivotExporter);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Hides the report and shows queryError with the label and exception message, or the
        /// LblReportNotFunctioning resource text when the message is empty. Each call adds another
        /// literal, so several errors in one request are shown together.
        /// </summary>
        private void LogErrorMessage(Exception ex, string label)
        {
            log.Error(ex);
            
            rptPanel.Visible = false;
            if (string.IsNullOrEmpty(ex.Message))
            {
                queryError.Controls.Add(new LiteralControl(Resources.AppStrings.ResourceManager.GetString("LblReportNotFunctioning")));
            }
            else
            {
                queryError.Controls.Add(new LiteralControl(label + " " + ex.Message));
            }
            queryError.Visible = true;
        }
        #endregion
    }
}
