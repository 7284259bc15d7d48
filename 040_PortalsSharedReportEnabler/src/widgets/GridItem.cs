/*
 * Shows a report's data in a DevExpress grid and lets users save and load named grid layouts,
 * export the grid, and email it. Page_Init stores the host page, picks the default column filter
 * and hooks the email control's events. Page_Load binds the grid, loads the default layout on the
 * first request and applies the page size kept in Session. Page_PreRender applies the current
 * layout and then sets which controls show, based on the user's roles. Data reaches the grid
 * through BindLoadingLines, which builds the columns and footer sums; row and cell events then
 * fill in links, currency text and thumbnails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core.Data;
using DevExpress.Web;
using DevExpress.XtraGrid;
using Portals.Shared.Email;
using Portals.Shared.ReportEnabler.Configuration;
using Portals.Shared.ReportEnabler.Export;
using Portals.Shared.ReportEnabler.objects;
using welnoTra.BLL.Objects;
using Portals.Shared.ReportEnabler.Email;
using System.Web.UI;
using DevExpress.Utils;

namespace Portals.Shared.ReportEnabler.widgets
{
    /// <summary>
    /// Grid report viewer. Almost every handler reads configuration, user data and layouts through
    /// baseReportPage, so that field must be set in Page_Init before any of them runs.
    /// </summary>
    public class GridItem : BaseViewerControl
    {
        /// <summary>
        /// From here to hdnFilterDefault, the protected fields are the server controls declared in
        /// the markup, matched by ID. Renaming a field means renaming its control too.
        /// </summary>
        protected DevExpress.Web.ASPxPanel ASPxPanel1;
        protected DevExpress.Web.PanelContent PanelContent1;
        protected CustomParams customParams;
        protected DevExpress.Web.ASPxDropDownEdit ddeLayouts;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.Button btnSaveAs;
        protected System.Web.UI.HtmlControls.HtmlGenericControl liEmailReport;
        protected System.Web.UI.WebControls.Button btnEmail;
        protected System.Web.UI.WebControls.Panel exportOptions;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Button btnExportToExcel;
        protected System.Web.UI.WebControls.Button btnExportToCSV;
        protected System.Web.UI.WebControls.Panel advancedoptionsPanel;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.Button btnDefaultView;
        protected System.Web.UI.WebControls.Button btnFilterParams;
        protected System.Web.UI.WebControls.Button btnCustomizationWindow;
        protected System.Web.UI.WebControls.Button btnDeleteAllLayouts;
        protected System.Web.UI.WebControls.Button btnRefreshLiveData;
        protected DevExpress.Web.ASPxPanel advancedMenu;
        protected DevExpress.Web.PanelContent advancedMenuContent;
        protected System.Web.UI.WebControls.Panel rptPanel;
        protected DevExpress.Web.ASPxGridView gridReportCtrl;
        protected DevExpress.Web.ASPxGridViewExporter aspxGridViewExport;
        protected System.Web.UI.WebControls.Panel queryError;
        protected System.Web.UI.WebControls.Literal ltlReportNonFunctioning;
        protected DevExpress.Web.ASPxPopupControl puSaveAs;
        protected DevExpress.Web.PopupControlContentControl PopupControlContentControl1;
        protected System.Web.UI.WebControls.Panel layoutContols;
        protected System.Web.UI.WebControls.Literal ltlEnterName;
        protected DevExpress.Web.ASPxTextBox txtLayoutName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.Panel pnlGlobalCheck;
        protected DevExpress.Web.ASPxCheckBox chkGlobal;
        protected System.Web.UI.WebControls.Button btnSaveLayoutAsOk;
        protected System.Web.UI.WebControls.Button btnSaveLayoutCancel;
        protected EmailReport ucEmlReport;
        protected System.Web.UI.UpdatePanel updEmailReport;
        protected System.Web.UI.WebControls.Panel pnlEmailSuccess;
        protected System.Web.UI.WebControls.Label lblEmailSuccessMessage;
        protected System.Web.UI.WebControls.Panel pnlEmailError;
        protected System.Web.UI.WebControls.Label lblEmailErrorMessage;
        protected System.Web.UI.WebControls.Label lblPageSize;
        protected DevExpress.Web.ASPxComboBox cboPagerSize;
        /// <summary>
        /// Together with hdnUntitled and hdnFilterDefault, these hidden fields carry values from
        /// the markup. hdnFilterDefault sets the auto-filter condition, and hdnUntitled names the
        /// placeholder layout that Save As removes.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdnSaveLayout;
        protected System.Web.UI.WebControls.HiddenField hdnUntitled;
        protected System.Web.UI.WebControls.HiddenField hdnFilterDefault;

        /// <summary>
        /// Starts as a detached grid so the field is not null. Page_Load replaces it with the grid
        /// nested in ddeLayouts, and that nested grid is the one the layout handlers bind and read.
        /// </summary>
        ASPxGridView dgvLayoutDropDown = new ASPxGridView();
        /// <summary>
        /// Applied as the AutoFilterCondition of every column that GenerateColumns and
        /// AddDataLinkColumn create. It stays Contains unless Page_Init maps hdnFilterDefault to
        /// another condition.
        /// </summary>
        AutoFilterCondition DEFAULT_FILTER = AutoFilterCondition.Contains;

        // Web form events
        #region Web Form Events
        protected void Page_Init(object sender, EventArgs e)
        {
            // This is a hard cast, so hosting the control on a page not derived from
            // BaseReportPage throws InvalidCastException here.
            baseReportPage = (BaseReportPage)this.Page;
            
            // Hyperlink columns over integer values are given ColumnSortMode.Custom in
            // AddDataLinkColumn, and this handler is what sorts them.
            gridReportCtrl.CustomColumnSort += CustomColumnSort;
            // Runs before the columns are generated, so every column made later in the request
            // gets this condition.
            DEFAULT_FILTER = InitDefaultFilter(hdnFilterDefault.Value);
            _exportUtility = new ReportExportUtility();
            
            // The email control raises these three events, and each handler updates this control's
            // panels or the email control's message area.
            ucEmlReport.OnEmailReportClicked += ucEmlReport_OnEmailReportClicked;
            ucEmlReport.OnEmailReportSuccess += ucEmlReport_OnEmailReportSuccess;
            ucEmlReport.OnEmailReportError += ucEmlReport_OnEmailReportError;
        }

    

        /// <summary>
        /// Turns a filter name into an AutoFilterCondition, ignoring case. For example,
        /// "GreaterOrEqual" lowers to "greaterorequal" and gives GreaterOrEqual. The values
        /// "contains" and "default", an empty string, and any unknown text all give Contains.
        /// </summary>
        private DevExpress.Web.AutoFilterCondition InitDefaultFilter(string filterTypeString)
        {
            AutoFilterCondition defaultFilter = AutoFilterCondition.Contains;
            // The cases are all lowercase, so the lowered input must match them exactly, with no
            // spaces or separators.
            switch (filterTypeString.ToLower())
            {
                case "beginswith": defaultFilter = AutoFilterCondition.BeginsWith; break;
                case "doesnotcontain": defaultFilter = AutoFilterCondition.DoesNotContain; break;
                case "endswith": defaultFilter = AutoFilterCondition.EndsWith; break;
                case "equals": defaultFilter = AutoFilterCondition.Equals; break;
                case "greater": defaultFilter = AutoFilterCondition.Greater; break;
                case "greaterorequal": defaultFilter = AutoFilterCondition.GreaterOrEqual; break;
                case "less": defaultFilter = AutoFilterCondition.Less; break;
                case "lessorequal": defaultFilter = AutoFilterCondition.LessOrEqual; break;
                case "like": defaultFilter = AutoFilterCondition.Like; break;
                case "notequal": defaultFilter = AutoFilterCondition.NotEqual; break;
                case "contains": break;
                case "default": break;
                default: defaultFilter = AutoFilterCondition.Contains; break;
            }
            return defaultFilter;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Fetches the layout list grid from inside the drop-down's template, so
            // BindSavedLayoutList and the layout button handlers work on the rendered grid.
            dgvLayoutDropDown = (DevExpress.Web.ASPxGridView)ddeLayouts.FindControl("dgvLayoutDropDown");
            var view = Request.Params["name"];

            // On the first plain request, DataBind raises grid_DataBinding. With no DataSource set
            // yet, that handler calls BindLoadingLines to load the report data.
            if (!IsPostBack && !Page.IsCallback)
            {
                gridReportCtrl.DataBind();
            }

            // Plain requests refresh the saved-layout list. Grid callbacks instead rebind the
            // report grid, so the callback handler has its data and columns; grid_DataBinding
            // rebuilds them when DataSource is empty.
            if (!Page.IsCallback)
            {
                BindSavedLayoutList();
            }
            else
            {

                gridReportCtrl.DataBind();
            }

            //only allow at the Page_Aload, not at Page_PreRender
            if (!IsPostBack)
            {
                try
                {
                    // If the default layout fails to load, LogErrorMessage hides rptPanel and
                    // shows the message, instead of the page failing.
                    LoadDefault();
                }
                catch (Exception ex)
                {
                    LogErrorMessage(ex, "Load Default Layout:");
                }
            }
			
			// grid_CustomCallback stores the page size in Session, and it is reapplied on every
			// request. For example, 50 stored gives a pager of 50 rows and a combo box showing
			// "50".
			if (Session["PageSize"] != null) {
				gridReportCtrl.SettingsPager.PageSize = (int)Session["PageSize"];
			}
			
            cboPagerSize.Text = Convert.ToString(gridReportCtrl.SettingsPager.PageSize);
			
			// The email menu item shows only when the portal's SMTP configuration reports that
			// sending is enabled.
			if ( EmailUtility.GetPortalSMTPConfig(baseReportPage.PortalConfig).IsSMTPEnabled()) {
				liEmailReport.Visible = true;
			} else {
				liEmailReport.Visible = false;
			}
        }

        /// <summary>
        /// Sets up controls in three tiers. Admins (layout editing allowed, plus a ViewAdminRole
        /// match or an empty ViewAdminRole) get the full set. Editors (a LayoutEditRole match or an
        /// empty LayoutEditRole) get saving and grouping. Everyone else sees the saved-layout list
        /// at most. The admin branch returns early, so it leaves btnSave, btnSaveAs and the
        /// grouping settings as they were.
        /// </summary>
        private void ToggleEditLayoutControls()
        {
            bool allowLayoutEdit = baseReportPage.PortalConfig.AllowLayoutEdit;
            string layoutEditRole = baseReportPage.PortalConfig.LayoutEditRole;
            string viewAdminRole = baseReportPage.PortalConfig.ViewAdminRole;
            // The live-data refresh button appears only when the host page reports a real-time
            // report.
            btnRefreshLiveData.Visible = baseReportPage.isRealTime();
            if (allowLayoutEdit && (Utils.TestForIntersection(viewAdminRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || viewAdminRole == string.Empty))
            {
                //admin , public view
                btnDefaultView.Visible = true;
                btnDeleteAllLayouts.Visible = true;
                advancedMenu.Visible = true;
                ddeLayouts.Visible = true;
                pnlGlobalCheck.Visible = true;
                return;
            }
            
            
            btnDefaultView.Visible = false;
            btnDeleteAllLayouts.Visible = false;

            if (allowLayoutEdit)
            {
                //If user is admin
                if (Utils.TestForIntersection(layoutEditRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || layoutEditRole == string.Empty)
                {
                    // Save is hidden when the current layout is the one named by the "view"
                    // request parameter, so that layout can only be saved under a new name with
                    // Save As.
                    btnSave.Visible = !(CurrentViewerSettings.LayoutName == Request["view"]);
                    btnSaveAs.Visible = true;
                    advancedMenu.Visible = true;
                    ddeLayouts.Visible = true;
                    pnlGlobalCheck.Visible = true;
                    gridReportCtrl.SettingsBehavior.AllowGroup = true;
                    this.gridReportCtrl.Settings.ShowGroupPanel = true;
                    gridReportCtrl.Settings.ShowGroupedColumns = true;
                    return;
                }

            }
            //If user does not have access to any admin features disable them
            advancedMenu.Visible = false;
            pnlGlobalCheck.Visible = false;
            // Users without edit rights still get the layout drop-down, but only when at least one
            // saved layout exists.
            ddeLayouts.Visible = SavedViewerSettings.Count > 0 ? true : false;
			btnSave.Visible = false;
			btnSaveAs.Visible = false;
            advancedoptionsPanel.Visible = false;
            this.gridReportCtrl.SettingsBehavior.AllowGroup = false;
            this.gridReportCtrl.Settings.ShowGroupPanel = false;
            this.gridReportCtrl.Settings.ShowGroupedColumns = false;
        }

        /// <summary>
        /// The steps run in this order: apply the layout, label the drop-down, choose the group
        /// panel by row count, rebind on postbacks, then set control visibility. For editors and
        /// read-only users, ToggleEditLayoutControls runs last and overrides the row-count choice
        /// for ShowGroupPanel.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // SetGridLayout clears the filter expression first, so a filter survives here only if
            // the layout string carries one.
            SetGridLayout(CurrentViewerSettings.GridSettings.Layout);
            if (string.IsNullOrEmpty(CurrentViewerSettings.LayoutName))
            {
                // With no current layout name, the drop-down shows the LAYOUT_TEXT placeholder
                // instead of an empty box.
                ddeLayouts.Text = LAYOUT_TEXT;
            }
            else
            {
                ddeLayouts.Text = CurrentViewerSettings.LayoutName;
            }
            
            // An empty or unbound result hides the group panel, since there are no rows to group.
            if(GetDataSourceRowCount() <= 0)
            {
                gridReportCtrl.Settings.ShowGroupPanel = false;
            }
            else
            {
                gridReportCtrl.Settings.ShowGroupPanel = true; ;
            }

            if (this.IsPostBack)
            {
                // Postbacks rebind so the grid renders with the layout just applied and with data
                // changed by the click handlers.
                gridReportCtrl.DataBind();
            }
            ToggleEditLayoutControls();
        }
        #endregion            

        // Web form control events
        #region Web Form Control Events

        /// <summary>
        /// Setting saved grid layout 
        /// This is Added for Change localization (DateTime Issue - Resolved) 
        /// </summary>
        /// <param name="GridLayout">Grid Layout</param>
        protected void SetGridLayout(string GridLayout)
        {
            // Example: a DefaultGridWidth of 1200 with 8 columns gives 150 per column. With zero
            // columns, the integer division throws DivideByZeroException before the layout is
            // applied.
            int totalWidth = 0;
            int numCols = gridReportCtrl.Columns.Count;
            int defaultWidth = Config.Instance.DefaultGridWidth / numCols;
            gridReportCtrl.FilterExpression = string.Empty;
            if (GridLayout != string.Empty)
            {
                // Restores column order, widths, visibility, sorting and filtering from the string
                // that SaveClientLayout produced in btnSave_Click or btnSaveLayoutAsOk_Click.
                gridReportCtrl.LoadClientLayout(GridLayout);

                //adjust width to saved load layout because when you click download thumbnail it loses it
                foreach (GridViewColumn col in gridReportCtrl.Columns)
                {
                    // Example: saved widths of 200, 150 and 100 sum to 450. That is above 300, so
                    // the grid width becomes 410. With a total of 300 or less, the grid width is
                    // left unchanged.
                    totalWidth = totalWidth + Convert.ToInt32(col.Width.Value);
                }
                if (totalWidth > 300)
                {
                    gridReportCtrl.Width = (Unit)(totalWidth - 40);
                }
            }
            else
            {
                foreach (GridViewColumn col in gridReportCtrl.Columns)
                {
                    // With no saved layout, every column gets the same share of the configured
                    // width. Columns offered in the customization form are made visible again,
                    // undoing columns the user hid earlier.
                    col.Width = (Unit)defaultWidth;//default width from configuration divided by the numCols to set the width per column.
                    if (gridReportCtrl.Columns[col.ToString()].ShowInCustomizationForm == true)
                    {
                        col.Visible = true;
                    }
                }

            }
        }

        /// <summary>
        /// BindLoadingLines sets DataSource and then calls DataBind, which raises this event again.
        /// The early return stops that second pass from loading the data a second time.
        /// </summary>
        protected void grid_DataBinding(object sender, EventArgs e)
        {
            if (gridReportCtrl.DataSource != null)
            {
                return;
            }
            BindLoadingLines();
        }
        
        private void BindSavedLayoutList()
        {
            // GetLayoutsForReport supplies the rows, including the myLayouts and sharedLayouts
            // header rows that dgvSavedLayouts_HtmlRowPrepared styles and
            // dgvSavedLayouts_CustomButtonInitialize disables.
            dgvLayoutDropDown.DataSource = GetLayoutsForReport();
            dgvLayoutDropDown.DataBind();
        }

        protected void RefreshLiveData(object sender, EventArgs e)
        {
            // Passing true asks LoadReportDataSet to fetch fresh data instead of reusing what it
            // already loaded.
            BindLoadingLines(true);
        }

        /// <summary>
        /// Call back method to add html elements at Template level
        /// Initially was implemented to dynamically change tract file names to url detail pages
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event argument</param>
        protected void grid_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
        {
            // DocLink is set by GenerateColumns when the data has a column containing "Z_". Rows
            // then get a detail link built from the configured key, type and display columns.
            if (e.RowType == GridViewRowType.Data && this.DocLink)
            {
                HyperLink link = gridReportCtrl.FindRowCellTemplateControl(e.VisibleIndex, null, "urlDetails") as HyperLink;
                HyperLink arrowLink = gridReportCtrl.FindRowCellTemplateControl(e.VisibleIndex, null, "urlDetailsArrow") as HyperLink;

                string[] colNames = { Configuration.Config.Instance.ObjectKeyColumn, Configuration.Config.Instance.ObjectTypeColumn, Configuration.Config.Instance.ObjectDisplayColumn };
                // The values come back in the order of colNames: key, object type, then display
                // text.
                object[] arrColNameValue = (object[])gridReportCtrl.GetRowValues(e.VisibleIndex, colNames);

                if (arrColNameValue != null && arrColNameValue.Length > 0 && link != null)
                {
                    string key_value = HttpUtility.HtmlEncode(arrColNameValue[0].ToString());
                    string keytype_value = HttpUtility.HtmlEncode(arrColNameValue[1].ToString());
                    string name_value = HttpUtility.HtmlEncode(arrColNameValue[2].ToString());

                    // The template's {0} takes the object type and {1} the key. For example,
                    // "detail.aspx?t={0}&k={1}" with type 17 and key 42 gives
                    // "detail.aspx?t=17&k=42".
                    link.NavigateUrl = string.Format(link.NavigateUrl, keytype_value, key_value);
                    arrowLink.NavigateUrl = string.Format(link.NavigateUrl, keytype_value, key_value);
                    link.Text = name_value;
                }

            }
            
            // Each QueryDocLink fills its own template controls. Their IDs are built from
            // LinkColumn plus "_urlLink" or "_imgLink", and rows whose templates lack them are
            // skipped.
            foreach (QueryDocLink link in baseReportPage.QueryLinks)
            {

                if (e.RowType == GridViewRowType.Data)
                {
                    HyperLink hl = gridReportCtrl.FindRowCellTemplateControl(e.VisibleIndex,
                                                                             null, //Normally pass a DataColumn, but we don't need it here
                                                                             link.LinkColumn + "_urlLink")
                        as HyperLink;

                    HyperLink hlImg = gridReportCtrl.FindRowCellTemplateControl(e.VisibleIndex,
                                                                             null,
                                                                             link.LinkColumn + "_imgLink")
                        as HyperLink;

                    if (hl != null)
                    {
                        // LinkColumn may list several columns separated by '~'. The first one is
                        // the key, and it is read together with the display column.
                        var linkColumns = link.LinkColumn.Split('~');
                        var addColumn = new string[2] { linkColumns[0], link.DisplayColumn };
                        object[] rows = (object[])gridReportCtrl.GetRowValues(e.VisibleIndex, addColumn);
                        if (rows != null && rows.Length > 0)
                        {
                            var key_value = string.Empty;
                            // A key that already contains '?' or starts with "http"/"https" is
                            // only HTML-encoded. Any other key is URL-escaped, so "A B/1" becomes
                            // "A%20B%2F1".
                            if (rows[0].ToString().Contains("?"))
                            {
                                key_value = HttpUtility.HtmlEncode(rows[0].ToString());
                            }
                            else
                            {
                                //Encode except if value is already a URL.
                                Regex regex = new Regex(@"^http(s)?");

                                if (regex.IsMatch(rows[0].ToString()))
                                {
									key_value = HttpUtility.HtmlEncode(rows[0].ToString());
                                }
                                else
                                {
									key_value = Uri.EscapeDataString(rows[0].ToString());
                                }
                            }
							
							//Check If there are multiple key value than only it will run
							if (linkColumns.Length > 1)
							{
								// With LinkColumn "DocEntry~ObjType" and values 15 and 17, the key
								// becomes "15~17". It replaces the escaped single key only if
								// every listed column returned a value.
								var rowColumns = (object[])gridReportCtrl.GetRowValues(e.VisibleIndex, linkColumns);
								if (rowColumns.Length == linkColumns.Length)
								{
								    // Convert to have ~ in the place of key column.
								    key_value = string.Join("~", rowColumns);
								}
							}


                          var name_value = HttpUtility.HtmlEncode(rows[1].ToString());
                            // A key containing '~' is split into format arguments. For example,
                            // "15~17" with template "doc.aspx?e={0}&t={1}" gives
                            // "doc.aspx?e=15&t=17". A single key value that itself contains '~' is
                            // split the same way.
                            if (key_value != string.Empty && key_value.Contains("~"))
                            {
                                hl.NavigateUrl = string.Format(link.URLTemplate, key_value.Split('~'));
                                hl.Text = " " + name_value;

                                if (hlImg != null)
                                {
                                    hlImg.NavigateUrl = string.Format(link.URLTemplate, key_value.Split('~'));
                                }
                            }
                            else if (key_value != string.Empty)
                            {
                                hl.NavigateUrl = string.Format(link.URLTemplate, key_value);
                                hl.Text = " " + name_value;

                                if (hlImg != null)
                                {
                                    hlImg.NavigateUrl = string.Format(link.URLTemplate, key_value);
                                }
                            }
                            else
                            {
                                // An empty key leaves nothing to link to, so both the text link
                                // and the image link are hidden.
                                hl.Visible = false;
                                if (hlImg != null)
                                {
                                    hlImg.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Call back method to add currency prefix for amount column
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Agrument</param>
        protected void gridSummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
        {
            // Footer totals are formatted as currency when the field name contains "$" or
            // "Amount". The "Total $" and "DocTotal$" checks are already covered by the "$" check.
            if (e.Item.FieldName.Contains("Total $") || e.Item.FieldName.Contains("$") || e.Item.FieldName.Contains("Amount") || e.Item.FieldName.Contains("DocTotal$"))
            {
                if (e.Value != null)
                {
                    // The currency is the one matching the business partner's currency code,
                    // falling back to the portal's system currency.
                    Currency currency = baseReportPage.PortalConfig.GetUserCurrency(baseReportPage.B1UserData.B1BusinessPartnerCurrency);
                    if (currency == null)
                    {
                        //Use the system default
                        currency = baseReportPage.PortalConfig.SystemCurrency;
                    }

                    // With no currency at all, the error is logged, stored under "WELNOTRA_ERR" in
                    // Application state, and the request is redirected. Response.Redirect(url)
                    // ends the request, so the formatting line is not reached.
                    if (currency == null)
                    {
                        Exception ex = new Exception("No currency defined in portal");
                        log.Error("GetLastError()");
                        log.Error("Source IP: " + Request.ServerVariables["REMOTE_ADDR"]);
                        log.Error(ex);
                        Application.Add("WELNOTRA_ERR", ex);
                        Response.Redirect("~/ErrorPage.aspx");
                    }
                    // The unboxing cast needs the summary value to be a Decimal, which holds for
                    // Sum over the decimal "$" columns that AddFooterTotals registers.
                    e.Text = FormatCurrency((Decimal)e.Value, currency);
                }
            }
        }

        /// <summary>
        /// Displays thumbnail images in the grid
        /// </summary>
        /// <param name="sender"> sender param</param>
        /// <param name="e"> datacell event args</param>
        protected void gridsHtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
        {
            // Runs once per data cell. Without a current unit of work the cell is left exactly as
            // bound.
            var uow = B1ClientEnabler.Core.B1ClientRegistry.UOWManager?.GetCurrentUOW(true);

            if (uow != null)
            {
                // Both this handler and GenerateColumns read the thumbnail settings: the first
                // row's first value names the image column and its second value names the note
                // column.
                var thumbnailInfo = uow.GetB1Data("/query/GetThumbnailInfo.aspx?reportId=" + baseReportPage.QueryID + "&format=DataSet", false);
                DataSet thumbnailSet = new DataSet();

                thumbnailSet.ReadXml(new System.Xml.XmlNodeReader(thumbnailInfo.Payload));
                if (thumbnailSet.Tables.Count > 0)
                {
                    if (thumbnailSet.Tables[0].Rows.Count > 0)
                    {
                        var thumbnailColumnName = thumbnailSet.Tables[0].Rows[0][0].ToString();
                        var thumbnailNoteColumnName = thumbnailSet.Tables[0].Rows[0][1].ToString();
                        // Unlike the footer, only fields containing "$" are formatted here;
                        // "Amount" fields keep their bound text.
                        if (e.DataColumn.FieldName.Contains("Total $") || e.DataColumn.FieldName.Contains("$") || e.DataColumn.FieldName.Contains("DocTotal$"))
                        {
                            Decimal newCellValue;
                            if (!string.IsNullOrWhiteSpace(e.CellValue.ToString()))
                            {
                                // A blank cell gives 0, and so does a failed parse, because
                                // TryParse sets its out value to 0. For example, "1234.5" gives
                                // 1234.5, which FormatCurrency then renders.
                                Decimal.TryParse(e.CellValue.ToString(), out newCellValue);
                            }
                            else
                            {
                                newCellValue = 0;
                            }

                            Currency currency = baseReportPage.PortalConfig.GetUserCurrency(baseReportPage.B1UserData.B1BusinessPartnerCurrency);
                            string queryName = baseReportPage.QueryID;
                            if (currency == null)
                            {
                                //Use the system default
                                currency = baseReportPage.PortalConfig.SystemCurrency;
                            }

                            // Same fallback and redirect as in gridSummaryDisplayText, in case
                            // neither the user's currency nor the system currency is set.
                            if (currency == null)
                            {
                                Exception ex = new Exception("No currency defined in portal");
                                log.Error("GetLastError()");
                                log.Error("Source IP: " + Request.ServerVariables["REMOTE_ADDR"]);
                                log.Error(ex);
                                Application.Add("WELNOTRA_ERR", ex);
                                Response.Redirect("~/ErrorPage.aspx");
                            }
                            e.Cell.Text = FormatCurrency(newCellValue, currency);
                        }
                        else if (e.DataColumn.FieldName == thumbnailColumnName)
                        {
                            // The note column is not shown as a column (GenerateColumns skips it),
                            // so its text appears only as this tooltip.
                            var tooltip = Convert.ToString(e.GetValue(thumbnailNoteColumnName));
                            e.Cell.ToolTip = string.IsNullOrEmpty(tooltip) ? string.Empty : tooltip;

                            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                            // Example: ThumbnailsPath "../thumbs/" plus "a.png", with base
                            // directory "C:\site\", checks "C:\site\thumbs\a.png" on disk.
                            var fullFilePath = new System.IO.FileInfo((Config.Instance.ThumbnailsPath + e.CellValue.ToString()).Replace("../", baseDir).Replace("/", "\\"));
                            if (fullFilePath.Exists)
                            {
                                // The browser gets the configured relative path,
                                // HTML-attribute-encoded. If the file is missing, the configured
                                // default image is shown instead.
                                e.Cell.Text = "<img class=\"grid-thumbnails\" src='" + HttpUtility.HtmlAttributeEncode(Config.Instance.ThumbnailsPath + e.CellValue.ToString()) + "'/>";
                            }
                            else
                            {
                                e.Cell.Text = "<img class=\"grid-thumbnails\" src='" + Config.Instance.DefaultThumbnailImage + "'/>";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Captures the grid's current client layout into the active settings, naming them
        /// "untitled" if they have no name. Custom parameters are saved before the settings, and
        /// the list is rebound so the name shows in the drop-down.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {

            string layout = gridReportCtrl.SaveClientLayout();
            ViewerSettings settings = CurrentViewerSettings;
            if (string.IsNullOrEmpty(settings.LayoutName))
            {
                settings.LayoutName = baseReportPage.untitled;
            }
            settings.GridSettings.Layout = layout;
            baseReportPage.SaveCustomParams();
            this.SaveCurrentSettings();
            BindSavedLayoutList();
        }

        protected void btnSaveLayoutAsOk_Click(object sender, EventArgs e)
        {
            string layoutName = txtLayoutName.Text;
            string layout = gridReportCtrl.SaveClientLayout();
            // Works on a copy, so the active settings keep their old name and layout until the
            // copy replaces them at the end.
            ViewerSettings settings = CurrentViewerSettings.Copy();

            //remove untitled layout
            if (CurrentViewerSettings.LayoutName == hdnUntitled.Value)
            {
                // Saving the placeholder layout under a real name drops the placeholder entry.
                // Saving from a named layout first copies its custom parameters.
                SavedViewerSettings.Remove(hdnUntitled.Value);
            }
            else
            {
                CopyCustomParameters();
            }
            settings.LayoutName = layoutName;
            settings.GridSettings.Layout = layout;
            settings.IsGlobal = chkGlobal.Checked;

            // Reusing an existing name overwrites that entry but keeps its Code and Name, and
            // marks it not new. Removing before Add keeps one entry per name.
            if (SavedViewerSettings.ContainsKey(layoutName))
            {
                settings.Code = SavedViewerSettings[layoutName].Code;
                settings.Name = SavedViewerSettings[layoutName].Name;
                SavedViewerSettings.Remove(layoutName);
                settings.IsNew = false;
            }
            else
            {
                settings.Code = string.Empty;
                settings.Name = string.Empty;
            }
            SavedViewerSettings.Add(layoutName, settings);
            CurrentViewerSettings = settings;
            this.SaveCurrentSettings();
            BindSavedLayoutList();
        }

        /// <summary>
        /// IsGlobal is set before btnSave_Click runs, so the saved settings are global. The layout
        /// is then registered as the default under its name, which btnSave_Click may have just set
        /// to "untitled".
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

        protected void buttonExport_Click(object sender, EventArgs e)
        {
            var button = (System.Web.UI.WebControls.Button)sender;
            // The clicked button's CommandName from the markup picks the export format. Failures
            // are only logged, by the private Export wrapper.
            this.Export(button.CommandName, true);
        }
        
        protected void btnDeleteAllLayouts_Click(object sender, EventArgs e)
        {
            // Removes every saved layout through the host page. This control does not rebind its
            // list or reset the current layout here.
            baseReportPage.DeleteAllLayouts();
        }

        #endregion


        #region Grid View Control Events

        /// <summary>
        /// This function is used to refresh grid
        /// Changing setting to refresh grid - resultCount +  pageSize
        /// </summary>
        /// <param name="sender">grid</param>
        /// <param name="e">Grid Custom Call Back event</param>
        /// 
        protected void grid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
            // The client sends the new page size as the callback parameter. For example, "25" sets
            // the pager to 25 and stores it in Session so Page_Load reapplies it. Non-numeric text
            // makes Convert.ToInt32 throw FormatException.
            if (e.Parameters == null)
            {
                return;
            }
            ASPxGridView grid = sender as ASPxGridView;
            if (e.Parameters != null)
            {
                grid.SettingsPager.PageSize = Convert.ToInt32(e.Parameters);
                Session["PageSize"] = Convert.ToInt32(e.Parameters);
                BindLoadingLines();
            }
        }
        
        /// <summary>
        /// Grid View Load/Delete Layout
        /// </summary>
        /// <param name="sender">grid</param>
        /// <param name="e">Grid Custom Call Back event</param>
        /// 
        protected void dgvSavedLayouts_CustomButtonCallback(object sender, ASPxGridViewCustomButtonCallbackEventArgs e)
        {
            // The layout name comes from the clicked row. Loading and deleting are told apart by
            // the button ID set in the markup. After a delete the default layout is loaded, and
            // any failure is only logged.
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
                log.Error(ex.Message);
            }
        }

        protected void dgvSavedLayouts_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
        {
            // A VisibleIndex of -1 means the row has no data row to read a layout name from.
            if (e.VisibleIndex != -1)
            {
                string layoutName = (string)dgvLayoutDropDown.GetRowValues(e.VisibleIndex, "LayoutName");
                if (layoutName == baseReportPage.myLayouts || layoutName == baseReportPage.sharedLayouts)
                {
                    e.Row.CssClass = "savedLayoutHeader";
                }
            }
        }

        /// <summary>
        /// Decides, per saved-layout row, whether its buttons are shown and what they read. The
        /// myLayouts and sharedLayouts header rows show only their name, with both buttons
        /// disabled.
        /// </summary>
        protected void dgvSavedLayouts_CustomButtonInitialize(object sender, ASPxGridViewCustomButtonEventArgs e)
        {
            //Is this the first postback the savedViewerSettings is empty here since it doesnt hold it information between server calls
            //This is safe to do here since it wont ever wipe out and layouts customized are they are created and saved into the cache
            if (SavedViewerSettings == null)
            {
                BindSavedLayoutList();
            }

            string layoutName = (string)dgvLayoutDropDown.GetRowValues(e.VisibleIndex, "LayoutName");

            bool allowLayoutEdit = baseReportPage.PortalConfig.AllowLayoutEdit;
            string layoutEditRole = baseReportPage.PortalConfig.LayoutEditRole != null ? baseReportPage.PortalConfig.LayoutEditRole : string.Empty;
            string viewAdminRole = baseReportPage.PortalConfig.ViewAdminRole != null ? baseReportPage.PortalConfig.ViewAdminRole : string.Empty;

            //Change this condition so personal layouts show up for the Admin user who is the only one who gets editing privleges
            //still works if a persoinal editor user is created who isnt admin
            if (!string.IsNullOrEmpty(layoutName) && layoutName != baseReportPage.sharedLayouts && layoutName != baseReportPage.myLayouts)
            {
                if (e.ButtonID == "btnDelete")
                {
                    if (allowLayoutEdit && Utils.TestForIntersection(viewAdminRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles))
                    {
                        e.Visible = DefaultBoolean.True;
                    }
                    else if (allowLayoutEdit && (Utils.TestForIntersection(layoutEditRole, B1AuthenticationResultData.CurrentAuthenticationResultData.Roles) || string.IsNullOrEmpty(layoutEditRole)) || SavedViewerSettings[layoutName].IsGlobal == false)
                    {
                        if (layoutName != Request["view"])
                        {
                            e.Visible = DefaultBoolean.True;
                        }
                        else
                        {
                            e.Visible = DefaultBoolean.False;
                        }
                    }
                    else
                    {
                        e.Visible = DefaultBoolean.False;
                    }
                }
                if (e.ButtonID == "btnLoad")
                {
                    e.Text = layoutName;
                }
            }
            else
            {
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
        /// <summary>
        /// Custom function for sorting URL Link column/Doc Link data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Only hyperlink columns over integer values get Custom sort mode, so the DataSource
            // must be a DataTable and e.Column a hyperlink column here. Comparer.Default compares
            // the raw display values, so 9 sorts before 10.
            var row1 = (gridReportCtrl.DataSource as DataTable).Rows[e.ListSourceRowIndex1];
            var row2 = (gridReportCtrl.DataSource as DataTable).Rows[e.ListSourceRowIndex2];
            var column = e.Column as GridViewDataHyperLinkColumn;

            e.Handled = true;
            e.Result = System.Collections.Comparer.Default.Compare(row1[column.PropertiesHyperLinkEdit.TextField],
                row2[column.PropertiesHyperLinkEdit.TextField]);
        }

        #endregion



        #region Report events
        protected void ucEmlReport_OnEmailReportClicked(object sender, EventArgs e)
        {
           
            try
            {
                // EmailReport exports through aspxGridViewExport. Any exception shows
                // "LblEmailError" text plus the message in the email control instead of breaking
                // the page.
                this.EmailReport(sender, e, this.aspxGridViewExport);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                this.ucEmlReport.Show(false);
                this.ucEmlReport.ShowMessage(Resources.AppStrings.ResourceManager.GetString("LblEmailError") + ": " + ex.Message, false);
            }
        }

        protected void ucEmlReport_OnEmailReportSuccess(object sender, EmailShowMessageEventArgs e)
        {
            // The email control reports the outcome through this event and the error event below,
            // each filling its own panel.
            lblEmailSuccessMessage.Text = e.Message;
            pnlEmailSuccess.Visible = true;
        }

        protected void ucEmlReport_OnEmailReportError(object sender, EmailShowMessageEventArgs e)
        {
            lblEmailErrorMessage.Text = e.Message;
            pnlEmailError.Visible = true;
        }
        #endregion


        #region Public Methods
        public override void BindLoadingLines(bool refreshB1Data = false)
        {
            try
            {
                // Nothing is loaded while the custom parameters are invalid, so the grid keeps
                // whatever it showed before.
                if (customParams.ParametersValid())
                {
                    DataSet ds = baseReportPage.LoadReportDataSet(baseReportPage.ViewerControlType, refreshB1Data);

                    //Add dynamic grids
                    GenerateColumns(ds);

                    // Example: with ColumnCount 10 and ColumnSpacer 120, a 12-column result is
                    // 1440 wide. A 6-column result uses DefaultGridWidth.
                    int gridWidth = ds.Tables[0].Columns.Count < Config.Instance.ColumnCount ?
                        Config.Instance.DefaultGridWidth :
                        Config.Instance.ColumnSpacer * ds.Tables[0].Columns.Count;

                    this.gridReportCtrl.Width = new Unit(gridWidth);
                    this.gridReportCtrl.DataSource = ds.Tables[0];
                    this.gridReportCtrl.DataBind();

                    gridReportCtrl.Settings.ShowFooter = true;

                    // Footer sums are rebuilt after binding, from the same table's "$" columns.
                    AddFooterTotals(ds.Tables[0]);

                    if (!DocLink)
                    {
                        // Without doc links, the first grid column is hidden, whatever it holds.
                        this.gridReportCtrl.Columns[0].Visible = false;
                    }

                    this.gridReportCtrl.Settings.ShowColumnHeaders = true;
                }
            }
            catch (Exception ex)
            {
                // Any load failure hides the report and shows the message through LogErrorMessage
                // with an empty label.
                LogErrorMessage(ex, "");
            }
        }

        public override int GetDataSourceRowCount()
        {
            // Returns 0 when the grid is unbound or bound to anything other than a DataTable,
            // which hides the group panel in Page_PreRender.
            DataTable dt = gridReportCtrl.DataSource as DataTable;
            if(dt != null)
            {
                return dt.Rows.Count;
            }

            return 0;
        }

        #endregion
        // Common void
        #region Private Methods

        private void AddFooterTotals(DataTable gridData)
        {
            // Cleared first so that repeated binds do not add a second sum for the same column.
            this.gridReportCtrl.TotalSummary.Clear();

            foreach (DataColumn column in gridData.Columns)
            {
                if (column.ColumnName.Contains("$"))
                {
                    ASPxSummaryItem totalItem = new ASPxSummaryItem();
                    totalItem.FieldName = column.ColumnName;
                    totalItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
                    this.gridReportCtrl.TotalSummary.Add(totalItem);
                }
            }
        }

        private void Export(string exportAs, bool saveAs)
        {
            try
            {
                // Swallows and logs failures so a failed export leaves the page usable.
                this.Export(exportAs, saveAs, this.aspxGridViewExport);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Generating a column for grid data
        /// Avoid developers from having to modify grid.  Grid columns are only column to display
        /// if there are doclink over it.  Otherwise it will select data base on the column data type.
        /// </summary>
        /// <param name="ds"></param>
        private void GenerateColumns(DataSet ds)
        {
            // Unlike gridsHtmlDataCellPrepared, this path does not check for a missing
            // unit-of-work manager or unit of work.
            var uow = B1ClientEnabler.Core.B1ClientRegistry.UOWManager.GetCurrentUOW(true);
            var thumbnailInfo = uow.GetB1Data("/query/GetThumbnailInfo.aspx?reportId=" + baseReportPage.QueryID + "&format=DataSet", false);
            DataSet thumbnailSet = new DataSet();

            thumbnailSet.ReadXml(new System.Xml.XmlNodeReader(thumbnailInfo.Payload));
            // Null when the thumbnail info has no rows. In that case no column is skipped as a
            // note column.
            var thumbnailNoteColumnName = thumbnailSet.Tables.Count > 0 && thumbnailSet.Tables[0].Rows.Count > 0 ?
                thumbnailSet.Tables[0].Rows[0][1].ToString() : null;
            try
            {
                foreach (DataColumn col in ds.Tables[0].Columns)
                {
                    // Branches are tested in order: DateTime, then "Z_" names, then configured
                    // links, then plain text columns. Only the first matching branch runs.
                    if (string.IsNullOrEmpty(thumbnailNoteColumnName) || col.ColumnName != thumbnailNoteColumnName)
                    {
                        // Links are matched on the first '~'-separated segment of LinkColumn, the
                        // same key column used in grid_HtmlRowCreated.
                        QueryDocLink link = baseReportPage.QueryLinks.Find(p => p.LinkColumn.Split('~')[0] == col.ColumnName);

                        if (col.DataType == Type.GetType("System.DateTime"))
                        {
                            GridViewDataColumn column = new GridViewDataColumn();
                            column.Caption = col.Caption;
                            column.FieldName = col.ColumnName;
                            column.CellStyle.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Top;
                            column.Settings.AutoFilterCondition = DEFAULT_FILTER;

                            // A column is added only if none with this caption exists, so
                            // rebinding on later requests does not duplicate columns.
                            if (gridReportCtrl.Columns[col.Caption] == null ||
                                gridReportCtrl.Columns[col.Caption].Caption != column.Caption)
                            {
                                gridReportCtrl.Columns.Add(column);
                            }
                        }
                        else if (col.ColumnName.ToUpper().Contains("Z_"))
                        {
                            DocLink = true;

                            // The name is compared uppercased against the configured values as
                            // they stand, so those values match only when written in uppercase.
                            if (col.ColumnName.ToUpper() == Configuration.Config.Instance.ObjectTypeColumn ||
                                col.ColumnName.ToUpper() == Configuration.Config.Instance.ObjectDisplayColumn ||
                                col.ColumnName.ToUpper() == Configuration.Config.Instance.ObjectKeyColumn)
                            {
                                continue;
                            }
                        }
                        else if (link != null && link.URLTemplate != string.Empty)
                        {
                            // The display column is fetched by name and passed to
                            // AddDataLinkColumn, which reads its DataType to choose the sort mode.
                            DataColumn displayCol = ds.Tables[0].Columns[link.DisplayColumn];
                            AddDataLinkColumn(col, displayCol, link);

                            log.Debug("Adding link column " + link.LinkColumn + " as a hyperlink, it is defined in UDT.");
                        }
                        else
                        {

                            GridViewDataTextColumn column = new GridViewDataTextColumn();

                            // Decimal "$" columns keep the default format, because
                            // gridsHtmlDataCellPrepared replaces their cell text with currency
                            // text.
                            if (col.DataType == Type.GetType("System.Decimal") && col.ColumnName.Contains("$"))
                            {
                                // currency columns are formatted when the cell is prepared
                            }
                            else if (col.DataType == Type.GetType("System.Decimal") || col.DataType == Type.GetType("System.Double"))
                            {
                                if (!baseReportPage.PortalConfig.DisableReportDecimalFormatting)
                                {
                                    // "N" shows group separators and two decimals, so 1234.5 reads
                                    // "1,234.50" under en-US culture.
                                    column.PropertiesEdit.DisplayFormatString = "N";
                                }

                            }

                            // A trailing "$" marks a currency column; it is dropped from the
                            // caption, so "Total$" shows as "Total".
                            column.Caption = col.Caption.EndsWith("$") ?
                                col.Caption.Replace("$", "") : col.Caption;
                            column.FieldName = col.ColumnName;
                            column.CellStyle.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Top;
                            column.Settings.AutoFilterCondition = DEFAULT_FILTER;

                            //We don't want to show the columns from an active UDT
                            QueryDocLink existingLink = baseReportPage.QueryLinks.Find(p => p.DisplayColumn == col.ColumnName);
                            if (existingLink == null)
                            {
                                if (gridReportCtrl.Columns[col.Caption] == null ||
                                    gridReportCtrl.Columns[col.Caption].Caption != column.Caption)
                                {
                                    gridReportCtrl.Columns.Add(column);
                                }
                            }
                            else
                            {
                                log.Debug("Hiding column " + col.ColumnName + ", it is included as part of Doc Link " + existingLink.LinkColumn);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error generating columns.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a hyperlink column whose cells MyTemplate renders, with text taken from the
        /// link's display column.
        /// </summary>
        private void AddDataLinkColumn(DataColumn dataColumn, DataColumn displayColumn, QueryDocLink linkObj)
        {
            GridViewDataHyperLinkColumn column = new GridViewDataHyperLinkColumn();
            column.HeaderStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
            column.CellStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
            column.Settings.AutoFilterCondition = DEFAULT_FILTER;

            //DocEntry and other numeric fields need to be sorted in ascending order
            if (displayColumn.DataType == Type.GetType("System.Int32")
                || displayColumn.DataType == Type.GetType("System.Int64"))
            {
                column.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
                column.Settings.SortMode = ColumnSortMode.Custom;
            }
            else
            {
                column.Settings.SortMode = ColumnSortMode.DisplayText;
            }

            column.Settings.FilterMode = ColumnFilterMode.DisplayText;

            column.PropertiesHyperLinkEdit.TextField = linkObj.DisplayColumn;

            if (!string.IsNullOrEmpty(linkObj.Target))
            {
                column.PropertiesHyperLinkEdit.Target = linkObj.Target;
            }

            column.Caption = linkObj.GridColumnTitle;
            column.FieldName = dataColumn.ColumnName;
            column.DataItemTemplate = new MyTemplate(linkObj.LinkColumn, linkObj.Target);

            // Existence is tested by caption but the existing column is fetched by column name.
            // When one exists, only its template is replaced, keeping its other settings.
            if (gridReportCtrl.Columns[dataColumn.Caption] == null ||
                    gridReportCtrl.Columns[dataColumn.Caption].Caption != column.Caption)
            {
                gridReportCtrl.Columns.Add(column);
            }
            else
            {
                column = (GridViewDataHyperLinkColumn)gridReportCtrl.Columns[dataColumn.ColumnName];
                column.DataItemTemplate = new MyTemplate(linkObj.LinkColumn, linkObj.Target);
            }

        }

        #endregion

        /// <summary>
        /// Hides the report panel and appends a message to queryError. For example, label "Load
        /// Default Layout:" with message "Timeout" shows "Load Default Layout: Timeout". An empty
        /// message shows the "LblReportNotFunctioning" resource text instead.
        /// </summary>
        private void LogErrorMessage(Exception ex, string label)
        {
            log.Error(ex);
            this.rptPanel.Visible = false;
            if (string.IsNullOrEmpty(ex.Message))
            {
                this.queryError.Controls.Add(new LiteralControl(Resources.AppStrings.ResourceManager.GetString("LblReportNotFunctioning")));
            }
            else
            {
                this.queryError.Controls.Add(new LiteralControl(label + " " + ex.Message));
            }

            this.queryError.Visible = true;
        }
    }
}
