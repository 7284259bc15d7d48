/*
 * Runs the license administration dialog. An administrator picks a configured company and a
 * Production or Development type, then ticks per-application and per-user modules in two grids to
 * assign or release license seats; the dialog also imports license files, creates license requests
 * and installs product metadata. Choosing a company rebuilds the connection strings, the
 * LicenseManager and the cached portal app list, then reloads the user list and both grids; later
 * handlers read the company back through CurrentCompanyConnectionInfo. Grid rows combine the
 * license manager's installed modules with metadata versions from MetaDataManager and the portal
 * app records. Product metadata installs run the portal metadata first, then the module's own
 * folder, and re-read the portal apps to report the new version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTab;
using MetaDataInstaller;
using log4net;
using B1ServerEnabler;
using B1ServerEnabler.Config;
using B1ServerEnabler.Util;
using welnoTra.BLL;
using welnoTra.LicenseAPI;
using LicenseManager = welnoTra.LicenseAPI.LicenseManager;
using welnoTra.ServerManager.TransactionMerger;
using B1ServerEnabler.Utils;

namespace welnoTra.ServerManager.License
{
    /// <summary>
    /// WinForms that deals with licensing
    /// </summary>
    public partial class frmLicenseAdministration : Form
    {
        /// <summary>
        /// One logger, named after the declaring type, shared by every instance of the form.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in CreateConnectionObjects each time a company is selected, so it is null until
        /// the first company selection; the other handlers expect it to be set.
        /// </summary>
        private LicenseManager licenseManager;

        /// <summary>
        /// Connection string to the selected company's own database, used by DeletePortalApp;
        /// CreateConnectionObjects overwrites it on every company selection, including any value
        /// passed to the second constructor.
        /// </summary>
        private string connectionString = string.Empty;
        /// <summary>
        /// Connection string to the license database, handed to the LicenseManager when it is
        /// created.
        /// </summary>
        private string licenseConnection = string.Empty;
        public string ConfigFileLocation = string.Empty;
        /// <summary>
        /// Module list captured once in Load; InstallProductMetaData reads it to decide whether the
        /// V33.TM metadata must be reinstalled alongside ZQP.
        /// </summary>
        private IEnumerable<InstalledModule> InstalledModules;
        /// <summary>
        /// Cache of the selected company's portal app records. PopulatePortalAppList refills it and
        /// CheckExceptionForApps sets it to null; CheckMetaDataStatus and InstallProductMetaData
        /// pick versions from it.
        /// </summary>
        private IList<PORTALAPP> PortalApps;
        private Object Lock = new Object();
        /// <summary>
        /// Source of the companies offered in cbCompanies. The default constructor leaves it null,
        /// so a caller using that constructor must set it before the form loads, or PopulateForm
        /// fails.
        /// </summary>
        public EnablerConfig enablerConfig;
        private MetaDataManager metaManager;
        /// <summary>
        /// Set once a license-validation or missing-portal message has been shown, so Load and
        /// CheckMetaDataStatus do not repeat the same message box; Load clears it again.
        /// </summary>
        private bool errorDisplayed;

        /// <summary>
        /// constructor
        /// </summary>
        public frmLicenseAdministration()
        {
            this.InitializeComponent();
            // One metadata manager per form supplies metadata versions and update checks for every
            // company picked later.
            this.metaManager = MetaDataManager.InitializeManager();
        }

        /// <summary>
        /// Opened from the add-on (043) in the B1 client: only the configured company whose
        /// database the client is logged on to is offered; the connection string is the add-on's
        /// company database connection.
        /// </summary>
        public frmLicenseAdministration(SAPbouiCOM.Application sboApplication, string connectionString)
            : this()
        {
            // The CompanyDb match ignores case. If no configured company matches, the list is
            // empty and PopulateForm throws when it selects index 0.
            this.enablerConfig = new EnablerConfig { CompanyList = B1EnablerConfigManager.EnablerConfig.CompanyList.Where(x => x.CompanyDb.Equals(sboApplication.Company.DatabaseName, StringComparison.OrdinalIgnoreCase)).ToList() };
            this.connectionString = connectionString;
        }

        /// <summary>
        /// function that gets called when Form loads for the first time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmLicenseAdministration_Load(object sender, EventArgs e)
        {
            try
            {
                // PopulateForm selects the first company, which raises
                // cbCompanies_SelectedIndexChanged. That handler creates licenseManager, so it
                // must run before the next line uses it.
                this.PopulateForm();

                InstalledModules = licenseManager.GetInstalledModules();

                // With no validation errors, Production is preselected. Otherwise the errors are
                // shown here only if the company handler has not already shown them; if it has,
                // the flag is cleared for the next selection.
                if (licenseManager.ValidationErrors.Count == 0)
                {
                    this.cboType.SelectedValue = "P";
                }
                else if (!errorDisplayed)
                {
                    MessageBox.Show(this, string.Join(";", licenseManager.ValidationErrors), "License Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    this.errorDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                this.CheckExceptionForApps(ex);
            }
        }

        /// <summary>
        /// Check actual exception for igored PORTALAPP exception and thorw or ignore based on the exception
        /// </summary>
        /// <param name="ex">Catched exception, to examine for portalapp exceptoin</param>
        private void CheckExceptionForApps(Exception ex)
        {
            log.Error("Error in License Administraction", ex);
            // && binds tighter than ||, so this matches when either the inner exception's message
            // or the outer message contains _APPS.
            if (ex.InnerException != null && ex.InnerException.Message.Contains("_APPS") || ex.Message.Contains("_APPS"))
            {
                // Show is called before the message box so the form is on screen behind it, even
                // when this runs from Load.
                this.Show();
                MessageBox.Show(this, "No Portal information found in selected company! Apply a product license to complete configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // With PortalApps null, every CheckMetaDataStatus call in the following refresh
                // throws inside its Where and falls back to N/A, so the grids still fill, using
                // the Production type.
                PortalApps = null;
                PopulateGrids();
            }
            else
            {
                MessageBox.Show(this, ex.Message, "License Failure!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates all the necessary connection string objects
        /// </summary>
        private void CreateConnectionObjects()
        {
            // Both strings are built from the company currently selected in cbCompanies, so this
            // must run after the selection has changed.
            this.connectionString = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.B1, CurrentCompanyConnectionInfo);

            this.licenseConnection = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.LicenseDatabase, this.CurrentCompanyConnectionInfo);

            // A new LicenseManager replaces the previous company's one; the grids and messages
            // read its validation errors and installed modules next.
            this.licenseManager = new LicenseManager(this.licenseConnection, false);

            // Portal apps are reloaded here so that CheckMetaDataStatus sees this company's
            // records when the grids are rebuilt.
            this.PopulatePortalAppList();
        }

        /// <summary>
        /// Selected index changed handler for company
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboType_SelectedIndexChanged(object sender, EventArgs e)
        {            
            // Rebuilds both grids for the chosen type; SelectedValue is P or D, the
            // DictionaryEntry keys bound in PopulateForm.
            this.PopulateGrids(this.cboType.SelectedValue.ToString());
        }

        /// <summary>
        /// Populates the grids with modules and selection states
        /// </summary>
        private void PopulateGrids(string type = "P")
        {
            try
            {
                // If the license does not validate, both grids keep their previous data source and
                // only the upgrade column visibility is refreshed.
                if (licenseManager.ValidateLicense())
                {
                    // The application grid gets every module that is not per-user; each row's Used
                    // and Available values depend on the type.
                    this.grdTypeApplication.DataSource = GenerateModulesDataTable(licenseManager.GetInstalledModules().Where(x => !x.IsPerUser), true, type);

                    //only populate user grid if theres more than one user
                    if (this.lstUsers.ItemCount > 0)
                    {
                        // Per-user rows read Used for the user selected in lstUsers; when the list
                        // has no users, the grid is cleared instead.
                        this.grdTypeUser.DataSource = GenerateModulesDataTable(licenseManager.GetInstalledModules().Where(x => x.IsPerUser), false, type);
                    }
                    else
                    {
                        this.grdTypeUser.DataSource = null;
                    }
                }

                DisplayHideUpgradeColumn();
            }
            catch(Exception ex)
            {
                // Failures, including the _APPS case, go through the shared handler, which may
                // call PopulateGrids again with the default type.
                CheckExceptionForApps(ex);
            }
        }

        /// <summary>
        /// Shows the Meta Update column when MetaDataManager reports any update for the current
        /// company and hides it otherwise. When this runs off the UI thread, the change is posted
        /// to the grid's thread with BeginInvoke.
        /// </summary>
        private void DisplayHideUpgradeColumn()
        {
            var temp = new RepositoryItemButtonEdit();
            temp.Buttons[0].Visible = false;

            var gridView = gvTypeApplication;

            if (metaManager.MetaUpdateAvailable(CurrentCompanyConnectionInfo))
            {
                if (grdTypeApplication.InvokeRequired)
                {
                    grdTypeApplication.BeginInvoke((MethodInvoker)delegate()
                    {
                        gridView.Columns.ColumnByName("colUpgrade").Visible = true;
                    });
                }
                else
                {
                    gridView.Columns.ColumnByName("colUpgrade").Visible = true;
                }
            }
            else
            {
                if (grdTypeApplication.InvokeRequired)
                {
                    grdTypeApplication.BeginInvoke((MethodInvoker)delegate()
                    {
                        gridView.Columns.ColumnByName("colUpgrade").Visible = false;
                    });
                }
                else
                {
                    gridView.Columns.ColumnByName("colUpgrade").Visible = false;
                }
            }
        }

        /// <summary>
        /// Chooses the editor for each Meta Update cell. The visible Update button appears only
        /// when the row's module is Used and has a metadata update; otherwise the cell gets an
        /// editor whose only button is hidden. Both editors are built fresh on every call, and
        /// other cells keep the designer's editor.
        /// </summary>
        private void gvTypeApplication_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            var nonActiveButton = new RepositoryItemButtonEdit();
            nonActiveButton.Buttons[0].Visible = false;
            nonActiveButton.TextEditStyle = TextEditStyles.DisableTextEditor;

            var currentRepo = new RepositoryItemButtonEdit();
            currentRepo.ButtonsStyle = BorderStyles.Simple;
            currentRepo.TextEditStyle = TextEditStyles.DisableTextEditor;

            // Each Update editor routes clicks to updateButtonClickEventHandler, which acts on the
            // grid's focused row rather than on the cell that was drawn.
            currentRepo.ButtonClick += new ButtonPressedEventHandler(updateButtonClickEventHandler);

            var button = currentRepo.Buttons[0];
            button.Visible = true;
            button.Caption = "Update";
            button.Appearance.Options.UseBackColor = true;
            button.Appearance.Options.UseBorderColor = true;
            button.Appearance.BorderColor = Color.Black;
            button.Appearance.BackColor = Color.LightGray;
            button.Kind = ButtonPredefines.Glyph;

            if (sender.GetType() == typeof(GridView))
            {
                var gv = (GridView)sender;
                // Only cells in the application view's colUpgrade column that still carry the
                // designer's UpgradeButton editor are replaced.
                if (gv.Name == "gvTypeApplication" && e.RepositoryItem.Name == "UpgradeButton" && e.Column.Name == "colUpgrade")
                {
                    var rowData = (DataRowView)gv.GetRow(e.RowHandle);
                    // The module name comes from the hidden colModules cell, not from the display
                    // text.
                    var modulename = gvTypeApplication.GetRowCellValue(e.RowHandle, colAppModules).ToString();
                    var metaUpgradeAvaialbe = metaManager.MetaUpdateAvialableForModule(CurrentCompanyConnectionInfo, modulename);
                    bool usedValue = false;
                    // Used stays false when the cell has no value.
                    if (gvTypeApplication.GetRowCellValue(e.RowHandle, colAppUsed) != null)
                    {
                       usedValue = (Boolean)gvTypeApplication.GetRowCellValue(e.RowHandle, colAppUsed);
                    }

                    // Example: Used ticked with no update for the module gives the hidden-button
                    // editor; Used ticked with an update available gives the Update button.
                    if (!usedValue || !metaUpgradeAvaialbe)
                    {
                        e.RepositoryItem = nonActiveButton;
                    }
                    else if(usedValue && metaUpgradeAvaialbe)
                    {
                        e.RepositoryItem = currentRepo;
                    }
                }
            }
        }

        /// <summary>
        /// Installs newer metadata for the module on the focused row. The module is looked up by
        /// the row's colModules name, and First throws if the license manager no longer lists it;
        /// the row's installed version is passed on as the starting version.
        /// </summary>
        private void updateButtonClickEventHandler(object sender, ButtonPressedEventArgs e)
        {
            var focusedRow = gvTypeApplication.GetFocusedDataRow();
            var moduleName = focusedRow.Field<String>("colModules");
            var module = licenseManager.GetInstalledModules().Where(x => x.Name == moduleName).First();
            var installVersion = focusedRow.Field<string>("colInstalledMetadata");

            // Availability is checked again at click time, so a click after the update has already
            // been applied does nothing.
            if(metaManager.MetaUpdateAvialableForModule(CurrentCompanyConnectionInfo, moduleName))
            {
                try
                {
                    log.Debug("gvTypeApplication.Calling Core InstallMetaData");
                    var newVersion = InstallProductMetaData(module, installVersion);
                    if (!string.IsNullOrWhiteSpace(newVersion))
                    {
                        log.Debug($"New version value is {newVersion} for {moduleName}.");
                        // Writing the new version into the row updates the Meta Installed cell;
                        // the button is then disabled and hidden on this editor instance.
                        focusedRow.SetField<string>("colInstalledMetadata", newVersion);

                        e.Button.Enabled = false;
                        e.Button.Visible = false;
                    }
                    else
                    {
                        // An empty result, such as when the portal metadata step fails, leaves the
                        // row unchanged.
                        log.Debug($"New version value is null for {moduleName}");
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("gvTypeApplication_CellValueChanging Internal Exception");
                    log.Error(ex);
                    MessageBox.Show(this, ex.Message, "Meta Data Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        /// <summary>
        /// Populates the list of portal 
        /// </summary>
        private void PopulatePortalAppList()
        {            
            // Rebuilds the cache from scratch with the GetPortalApps query for the current
            // company, copying only Code, Name, U_Version and U_Product from each row.
            var portalReader = QueryUtilities.GetDataViewFromQuery(QueryName.GetPortalApps, CurrentCompanyConnectionInfo);
            this.PortalApps = new List<PORTALAPP>();
            foreach (DataRowView d in portalReader)
            {
                var portalApp = new PORTALAPP();
                portalApp.Code = d.Row.Field<string>("Code");
                portalApp.Name = d.Row.Field<string>("Name");
                portalApp.U_Version = d.Row.Field<string>("U_Version");
                portalApp.U_Product = d.Row.Field<string>("U_Product");

                this.PortalApps.Add(portalApp);
            }
        }

        private void DeletePortalApp(PORTALAPP portalApp)
        {
            // Deletes one portal app record by its Code through the SBO_SP_DeletePortalApp query,
            // picking the HANA or SQL Server text; the using block closes the connection.
            var query = Queries.getQuery(QueryName.SBO_SP_DeletePortalApp, CurrentCompanyConnectionInfo.IsHana);

            using (DbConnection conn = ConnectionStringUtil.GetConnectionType(this.connectionString, CurrentCompanyConnectionInfo.IsHana))
            {
                conn.Open();
                var comm = conn.CreateCommand();
                // The parameter is added through the provider-specific command type, ODBC for HANA
                // and SqlClient otherwise, so the cast must match the connection type that
                // GetConnectionType returned.
                if (CurrentCompanyConnectionInfo.IsHana)
                {
                    ((OdbcCommand)comm).Parameters.Add("@Code", OdbcType.VarChar).Value = portalApp.Code;
                }
                else
                {
                    ((SqlCommand)comm).Parameters.Add("@Code", SqlDbType.VarChar).Value = portalApp.Code;
                }
                comm.CommandText = query;
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Populates the user list with values
        /// </summary>
        private void PopulateUserList()
        {
            // The GetUserCount result only decides whether to bind. When it has rows, lstUsers
            // shows each user's name and keeps the email as the value passed to the license
            // manager's user calls. Otherwise the list is cleared, which in turn empties the
            // per-user grid in PopulateGrids.
            DataView ds = new DataView();
            ds = QueryUtilities.GetDataViewFromQuery(QueryName.GetUserCount, CurrentCompanyConnectionInfo);

            if (ds != null && ds.Count > 0)
            {
                this.lstUsers.DisplayMember = "name";
                this.lstUsers.ValueMember = "email";
                // Setting DataSource can change the selected value and raise
                // lstUsers_SelectedValueChanged, which repopulates the grids.
                this.lstUsers.DataSource = QueryUtilities.GetDataViewFromQuery(QueryName.GetUsers, CurrentCompanyConnectionInfo);                
            }
            else
            {
                this.lstUsers.DataSource = null;
            }
        }

        /// <summary>
        /// Generated a Datatable for the App/User list
        /// </summary>
        /// <param name="modules">The source collection from which the datasource should be generated</param>
        /// <param name="application">Whether it is an application or per user</param>
        /// <returns>Datatable</returns>
        private DataTable GenerateModulesDataTable(IEnumerable<InstalledModule> modules, bool application, string type = "P")
        {
            // These column names match the FieldName values of the designer's grid columns, which
            // is how both views bind to this table; colUpgrade has no column in the table.
            DataTable dtModules = new DataTable();
            dtModules.Columns.Add("colModules", typeof(String));
            dtModules.Columns.Add("colDisplay", typeof(String));
            dtModules.Columns.Add("colVersion", typeof(String));
            dtModules.Columns.Add("colMetaVersion", typeof(String));
            dtModules.Columns.Add("colInstalledMetadata", typeof(String));
            dtModules.Columns.Add("colAvailableVersion", typeof(String));
            dtModules.Columns.Add("colUsed", typeof(Boolean));
            dtModules.Columns.Add("colAvailable", typeof(int));
            foreach (InstalledModule module in modules)
            {
                DataRow drNew = dtModules.NewRow();
                drNew["colModules"] = module.Name;
                drNew["colDisplay"] = module.DisplayName;
                drNew["colVersion"] = module.Version;
                // Meta Available is read from MetaDataManager's files by module name, while Meta
                // Installed below comes from the cached portal app records.
                drNew["colMetaVersion"] = metaManager.LoadLatestMetaVersionFromFile(module.Name);
                if (application)
                {
                    // Application rows check assignment for the whole current company and type.
                    drNew["colUsed"] = licenseManager.IsApplicationAssigned(module, CurrentCompanyConnectionInfo.CompanyDb, type);
                }
                else
                {
                    // With no user selected, Used is false and the license manager is not called.
                    drNew["colUsed"] = this.lstUsers.SelectedValue != null && licenseManager.IsUserAssigned(module, this.lstUsers.SelectedValue.ToString(), CurrentCompanyConnectionInfo.CompanyDb, type);
                }
                drNew["colInstalledMetadata"] = this.CheckMetaDataStatus(module);
                // Available is the license manager's remaining assignment count for this module
                // and type.
                drNew["colAvailable"] = licenseManager.CheckAvailableAssignments(module, type);
                dtModules.Rows.Add(drNew);
            }

            return dtModules;
        }

        /// <summary>
        /// Cell value changed event handler for the Users Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTypeUser_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Only the Used checkbox is acted on; e.Value holds the new value, not yet
                // committed to the row.
                if (e.Column.Name == "colUserUsed")
                {
                    string ModuleName = this.gvTypeUser.GetRowCellValue(e.RowHandle, this.colUserModules).ToString();
                    // First throws if no per-user module has this name; the catch below then shows
                    // validation errors and reloads the grids.
                    InstalledModule module = this.licenseManager.GetInstalledModules().Where(x => x.Name == ModuleName && x.IsPerUser).First();
                    if ((bool)e.Value)
                    {
                        // A zero available count blocks the assignment, and the grids are reloaded
                        // so the ticked box reverts to the stored state.
                        if (this.licenseManager.CheckAvailableAssignments(module, this.cboType.SelectedValue.ToString()) != 0)
                        {
                            log.Debug("gvTypeApplication.Assign User");                                                    
                            this.licenseManager.AssignUser(module, this.lstUsers.SelectedValue.ToString(), CurrentCompanyConnectionInfo.CompanyDb, this.cboType.SelectedValue.ToString());
                        }
                        else
                        {
                            MessageBox.Show($"Number of {this.cboType.SelectedText.ToString()} assignments exceeds that on purchased license");
                            this.PopulateGrids();
                        }
                    }
                    else
                    {
                        log.Debug("gvTypeApplication.UnAssign User");
                        this.licenseManager.UnassignUser(module, this.lstUsers.SelectedValue.ToString(), CurrentCompanyConnectionInfo.CompanyDb, this.cboType.SelectedValue.ToString());
                    }
                    log.Debug("gvTypeApplication.Set Row Cell Value");
                    // Available is read again from the license manager after the change rather
                    // than adjusted locally.
                    this.gvTypeUser.SetRowCellValue(e.RowHandle, this.colUserAvailable, this.licenseManager.CheckAvailableAssignments(module, this.cboType.SelectedValue.ToString()));

                    // Distinct collapses repeated messages before they are joined with the word
                    // and.
                    if (this.licenseManager.ValidationErrors.Distinct().Count() > 0)
                    {
                        MessageBox.Show(string.Join(" and ", this.licenseManager.ValidationErrors.Distinct()), "License Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch shows the license manager's validation errors rather than the
                // exception text, and reloads the grids so the checkbox matches the stored
                // assignments.
                MessageBox.Show(string.Join(";", this.licenseManager.ValidationErrors.Distinct()));
                this.PopulateGrids();
                log.Error(ex);
            }
        }

        /// <summary>
        /// Cell value changed event handler for the applications grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvTypeApplication_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // Ticking Used on an application row may first offer a metadata install and then
                // assigns the application; unticking only releases the assignment.
                if(e.Column.Name == "colAppUsed")
                {
                    string moduleName = this.gvTypeApplication.GetRowCellValue(e.RowHandle, this.colAppModules).ToString();
                    InstalledModule module = this.licenseManager.GetInstalledModules().Where(x => x.Name == moduleName && !x.IsPerUser).First();
                    var moduleVersion = this.gvTypeApplication.GetRowCellValue(e.RowHandle, this.colAppVersion).ToString();
                    var metadataVersion = this.gvTypeApplication.GetRowCellValue(e.RowHandle, this.colMetaVersion).ToString();
                    var metadataInstalled = this.gvTypeApplication.GetRowCellValue(e.RowHandle, this.colAppInstalledMetadata).ToString();

                    var task = DialogResult.None;
                    if ((bool)e.Value)
                    {
                        // Checks run in order. A Meta Available of 0.0, or a module whose name
                        // contains V33.TM, skips any prompt; otherwise a Meta Installed of N/A
                        // asks to install, and an available update asks to upgrade. Example: Meta
                        // Available 2.0 with Meta Installed N/A gives the install prompt.
                        if(metadataVersion == "0.0")
                        {
                            task = DialogResult.No;
                        }
                        else if (module.Name.Contains("V33.TM"))
                        {
                            task = DialogResult.No;
                        }
                        else if (metadataInstalled == "N/A")
                        {
                            task = MessageBox.Show("The metadata for this product has not been installed. Would you like to install it now?", "Invalid Metadata", MessageBoxButtons.YesNo);
                        }
                        else if(metaManager.MetaUpdateAvialableForModule(CurrentCompanyConnectionInfo, moduleName))
                        {
                            task = MessageBox.Show("The metadata for this product is out of date. Would you like to install up-to-date metadata now?", "Invalid Metadata", MessageBoxButtons.YesNo);
                        }

                        // Only Yes installs; a declined or failed install still falls through to
                        // the assignment below.
                        if (task == DialogResult.Yes)
                        {
                            try
                            {
                                log.Debug("gvTypeApplication.Calling Core InstallMetaData");
                                // The current Meta Installed value, possibly N/A, is passed as the
                                // starting version.
                                var newVersion = InstallProductMetaData(module, metadataInstalled);
                                if (!string.IsNullOrWhiteSpace(newVersion))
                                {
                                    log.Debug($"New version value is {newVersion} for {moduleName}.");
                                    this.gvTypeApplication.SetRowCellValue(e.RowHandle, this.colAppInstalledMetadata, newVersion);
                                }
                                else
                                {
                                    log.Debug($"New version value is null for {moduleName}");
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Debug("gvTypeApplication_CellValueChanging Internal Exception");
                                log.Error(ex);
                                MessageBox.Show(this, ex.Message, "Meta Data Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        // Assignment happens whether or not metadata was installed.
                        this.licenseManager.AssignApplication(module, CurrentCompanyConnectionInfo.CompanyDb, this.cboType.SelectedValue.ToString());
                    }
                    else
                    {
                        this.licenseManager.UnassignApplication(module, CurrentCompanyConnectionInfo.CompanyDb, this.cboType.SelectedValue.ToString());
                    }
                    log.Debug("gvTypeApplication.SetRowCellValue START");
                    // The row's Available cell is refreshed from the license manager after
                    // assigning or unassigning.
                    this.gvTypeApplication.SetRowCellValue(e.RowHandle, this.colAppAvailable, this.licenseManager.CheckAvailableAssignments(module, this.cboType.SelectedValue.ToString()));

                    if (this.licenseManager.ValidationErrors.Distinct().Count() > 0)
                    {
                        var errorstring = string.Join(" and ", this.licenseManager.ValidationErrors.Distinct());
                        log.Error(errorstring);
                        MessageBox.Show(errorstring, "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    log.Debug("gvTypeApplication.SetRowCellValue FINISH");
                }
            }
            catch (Exception ex)
            {
                log.Debug("gvTypeApplication_CellValueChanging EXTERNAL Exception");
                log.Error(ex);
                MessageBox.Show(ex.Message, "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The cursor is reset on every exit, including after an install that set the wait
                // cursor.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Click event handler for the import button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brnImportLicense_Click(object sender, EventArgs e)
        {
            try
            {
                var dialogResult = this.ofdImportLicense.ShowDialog();
                XmlDocument xmlLicense = new XmlDocument();
                // With XmlResolver set to null, loading the file does not resolve external DTDs or
                // entities.
                xmlLicense.XmlResolver = null;
                // Cancel or an empty file name ends the import without touching the grids.
                if (dialogResult != DialogResult.OK || this.ofdImportLicense.FileName == string.Empty)
                {
                    return;
                }

                xmlLicense.Load(this.ofdImportLicense.FileName);
                // The license is installed only if it validates; otherwise its validation errors
                // are shown. Either way the grids are reloaded afterwards.
                if (this.licenseManager.ValidateLicense(xmlLicense))
                {
                    this.licenseManager.InstallLicense(xmlLicense);
                }
                else
                {
                    MessageBox.Show(string.Join(";", this.licenseManager.ValidationErrors.Distinct()));
                }

                this.PopulateGrids();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "License Import Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Event handler for Users selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstUsers_SelectedValueChanged(object sender, EventArgs e)
        {
            // The user list is first bound inside the company handler, which PopulateForm triggers
            // before cboType is bound, so SelectedValue can still be null here; the grids are then
            // left for a later refresh.
            if (this.cboType.SelectedValue != null)
            {
                this.PopulateGrids(this.cboType.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// Click event handler for OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
              
        /// <summary>
        /// Calls the meta-data installation for the Base Portal
        /// </summary>
        /// <returns>Operation success or failure</returns>
        private bool InstallwelnoTraPortalMeta(bool prompt)
        {
            // Installs the base portal metadata into the current company, asking first only when
            // prompt is true. Returns true only when the install ran without error; a declined
            // prompt or a failed install returns false, and InstallProductMetaData then skips the
            // module install.
            var task = DialogResult.None;
            if (prompt)
            {
                task = MessageBox.Show("The metadata for the Portal has not been installed in the " + CurrentCompanyConnectionInfo.Name + " company. Would you like to install it now?", "Invalid Metadata", MessageBoxButtons.YesNo);
            }
            if (!prompt || task == DialogResult.Yes)
            {
                RunnerFactory runnerFactory = new RunnerFactory(CurrentCompanyConnectionInfo.Name);
                InstallRunner metaData = new InstallRunner();
                // The format string has no placeholders, so the folder is the literal
                // Metadata\WELNOTRA\ and the extra argument is ignored.
                metaData.FolderLocation = string.Format("Metadata\\WELNOTRA\\", "");
                metaData.OCompany = runnerFactory.GetCompany();
                metaData.CurrentCompanyConnectionInfo = CurrentCompanyConnectionInfo;
                this.tslMetaInstall.Text = "Installing Portal Metadata...";
                this.tspMetaInstall.Visible = true;
                // The progress bar starts at its Minimum and gains 30 on success; with the default
                // range of 0 to 100 it reads 30 before the module install adds more.
                this.tspMetaInstall.Value = this.tspMetaInstall.Minimum;
                try
                {
                    metaData.Install(true);
                    this.tspMetaInstall.Value += 30;
                    this.tslMetaInstall.Text = "Portal Metadata Installation Complete";
                    MessageBox.Show("Install of Portal Meta Data was successful!", "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    this.tslMetaInstall.Text = "Portal Metadata Installation Failed!";
                    MessageBox.Show("Portal Meta data installation failed with error : " + ex.Message, "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Failures inside the try are reported here and turned into false rather than
                    // rethrown; exceptions from creating the runner or company before the try
                    // still propagate.
                    return false;
                }
                return true;
            }
            else
            {
                log.Debug("User has cancelled core meta data install!");
                return false;
            }
        }

        /// <summary>
        /// Gets the metadata install status of the Modules
        /// </summary>
        /// <param name="module">The modules whose status needs to be verified</param>
        /// <returns>Meta Data status</returns>
        private string CheckMetaDataStatus(InstalledModule module)
        {
            // Returns the highest U_Version among portal app records whose U_Product equals the
            // module name, or N/A when there is none or the lookup fails.
            try
            {
                string moduleName = module.Name;

                // Any module whose name contains V33.TM is looked up under the single product name
                // V33.TM.
                if (moduleName.Contains("V33.TM"))
                {
                    moduleName = "V33.TM";
                }

                //finds and sorts the biggest number/latest version
                var result = PortalApps.Where(x => x.U_Product == moduleName).OrderBy(x => x.U_Version, Comparer<string>.Create(SBOAddonConfig.V33_AddonConfig.CompareVersions)).LastOrDefault();
                // After the ascending sort by CompareVersions, LastOrDefault gives the highest
                // version, or null when no record matches.
                if (result != null)
                {
                    return result.U_Version;
                }
                else
                {
                    return "N/A";
                }                
            }
            catch(Exception ex)
            {
                // Only an inner exception mentioning _APPS brings up the message, and
                // errorDisplayed limits it to one box while the grid rows are built; every failure
                // returns N/A.
                if(ex.InnerException!= null && ex.InnerException.Message.Contains("_APPS"))
                {
                    if(!this.errorDisplayed)
                    {
                        MessageBox.Show(this, "No Portal information found in selected company! Apply a product license to complete configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                    this.errorDisplayed = true;
                }

                return "N/A";
            }
        }

        /// <summary>
        /// Runs the InstallRunner passed as the worker argument on the background thread; an
        /// exception from Install reaches RunWorkerCompleted as e.Error instead of a result.
        /// </summary>
        private void bwMetaInstall_DoWork(object sender, DoWorkEventArgs e)
        {
            log.Debug("bwMetaInstall_DoWork Start");
            InstallRunner installer = (InstallRunner)e.Argument;
            installer.Install(true);
            e.Result = true;
            log.Debug("bwMetaInstall_DoWork FINISH");
        }

        private void bwMetaInstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            log.Debug("bwMetaInstall_RunWorkerCompleted Start");
            // The progress bar is filled and hidden before the outcome is reported in the status
            // label and a message box.
            this.tspMetaInstall.Value = this.tspMetaInstall.Maximum;
            this.tspMetaInstall.Visible = false;                        
            if (e.Error != null)
            {
                log.Error(e.Error);
                this.tslMetaInstall.Text = "Metadata Installation Failed!";
                MessageBox.Show("Meta data installation failed with error : " + e.Error.Message, "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                this.tslMetaInstall.Text = "Metadata Installation Complete";
                MessageBox.Show("Install of Meta Data was successful!", "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            log.Debug("bwMetaInstall_RunWorkerCompleted FINISH");
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            // The request dialog is shown modally with the current license manager's key and
            // disposed when it closes, so a company must have been selected first.
            LicenseRequest crlf = new LicenseRequest(licenseManager.KeyManager.Key);
            crlf.ShowDialog();
            crlf.Dispose();
        }

        private void PopulateForm()
        {
            // Fills cbCompanies from enablerConfig and selects the first entry, which raises the
            // company handler; cboType is then bound to two DictionaryEntry items so that
            // SelectedValue yields P or D.
            foreach (CompanyConnectionInfo CompanyConnectionInfo in this.enablerConfig.CompanyList)
            {
                this.cbCompanies.Items.Add(CompanyConnectionInfo.Name);
            }
            // With an empty company list this throws ArgumentOutOfRangeException, which Load's
            // catch passes to CheckExceptionForApps.
            this.cbCompanies.SelectedIndex = 0;

            this.cboType.Items.Add(new System.Collections.DictionaryEntry("P", "Production"));
            this.cboType.Items.Add(new System.Collections.DictionaryEntry("D", "Development"));
            
            this.cboType.DisplayMember = "Value";
            this.cboType.ValueMember = "Key";
            // DisplayMember Value shows Production or Development, while ValueMember Key gives the
            // code that the license manager calls receive.
            this.cboType.DataSource = this.cboType.Items;
        }

        /// <summary>
        /// Resolves the company selected in cbCompanies against the global B1EnablerConfigManager
        /// list, not this.enablerConfig. An empty selection gives the first global entry; otherwise
        /// the last entry whose Name matches, ignoring case, is returned, and no match returns
        /// null.
        /// </summary>
        private CompanyConnectionInfo CurrentCompanyConnectionInfo
        {
            get
            {
                var enablerConfig = B1EnablerConfigManager.EnablerConfig;
                CompanyConnectionInfo currentCC = null;
                if (string.IsNullOrEmpty(this.GetSelectedCompany()))
                {
                    currentCC = enablerConfig.CompanyList[0];
                }
                else
                {
                    foreach (CompanyConnectionInfo cc in enablerConfig.CompanyList)
                    {
                        if (cc.Name.Equals(this.GetSelectedCompany(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            currentCC = cc;
                        }
                    }
                }
                return currentCC;
            }
        }

        /// <summary>
        /// cbCompanies must be read on its owning thread, so a call from another thread queues the
        /// read onto it with BeginInvoke; a null SelectedItem makes ToString throw.
        /// </summary>
        private string GetSelectedCompany()
        {
            var rtn = "";
            if (this.cbCompanies.InvokeRequired)
            {
                this.cbCompanies.BeginInvoke((MethodInvoker)delegate () {
                    rtn = this.cbCompanies.SelectedItem.ToString();
                });
            }
            else
            {
                rtn = this.cbCompanies.SelectedItem.ToString();
            }
            return rtn;
        }

        /// <summary>
        /// Installs a module's metadata and returns the newly recorded version, or an empty string
        /// when the portal step or the module install fails. Portal metadata is installed first
        /// without a prompt, then the module install runs from Metadata\ plus the module name. The
        /// finally block resets the cursor and MetaDataManager.UpdateInProgress on every exit,
        /// including thrown exceptions.
        /// </summary>
        private string InstallProductMetaData(InstalledModule module, string installedVersion)
        {
            try
            {
                var moduleName = module?.Name ?? "";

                // UpdateInProgress is a static flag on MetaDataManager, raised for the whole
                // install and cleared in the finally block.
                MetaDataManager.UpdateInProgress = true;
                var retval = string.Empty;

                this.Cursor = Cursors.WaitCursor;
                if (this.InstallwelnoTraPortalMeta(false))
                {
                    // Names containing zIC collapse to zIC, so both the install folder and the
                    // later version lookup use zIC.
                    if (moduleName.Contains("zIC"))
                    {
                        moduleName = "zIC";
                    }

                    RunnerFactory runnerFactory = new RunnerFactory(CurrentCompanyConnectionInfo.Name);
                    InstallRunner productMetaData = new InstallRunner();
                    productMetaData.FolderLocation = string.Format("Metadata\\{0}", moduleName);
                    productMetaData.OCompany = runnerFactory.GetCompany();
                    // The version shown in the row, possibly N/A, tells the runner where the
                    // install starts from.
                    productMetaData.CurrentVersion = installedVersion;
                    productMetaData.CurrentCompanyConnectionInfo = CurrentCompanyConnectionInfo;

                    /*** At this section user decides if sample data or metadat x. ***/
                    if (moduleName == "ZQP")
                    {
                        // For ZQP the user chooses whether sample data is included in the install.
                        if (MessageBox.Show("Do you want to install/update sample metadata (queries, roles, menu categories)?", "Sample Data", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            productMetaData.RunSampleData = true;
                        }

                        // Determines if we need to rerun the V33.TM Metadata
                        if (InstalledModules.Any(x => x.Name.Contains("V33.TM")))
                        {
                            // When any installed module's name contains V33.TM, its metadata is
                            // reinstalled here with the same starting version as the ZQP install;
                            // an error at this point escapes to the caller.
                            log.Info("Installing V33.TM Metadata");
                            var v33metaData = new InstallRunner();
                            v33metaData.FolderLocation = string.Format("Metadata\\V33.TM");
                            v33metaData.OCompany = runnerFactory.GetCompany();
                            v33metaData.CurrentVersion = installedVersion;
                            v33metaData.CurrentCompanyConnectionInfo = CurrentCompanyConnectionInfo;
                            v33metaData.Install(true);

                            log.Debug($"Installed Metadata from directory {v33metaData.FolderLocation}");
                            log.Info("Completed installing V33.TM Metadata");
                        }
                    }

                    if (moduleName == "ZPORC")
                    {
                        var portalApps = this.PortalApps;
                        if (portalApps != null && portalApps.Count() > 0)
                        {
                            //picks the latest version
                            var topPortalApp = portalApps.Where(x => x.U_Product == moduleName).OrderBy(x => x.U_Version, Comparer<string>.Create(SBOAddonConfig.V33_AddonConfig.CompareVersions)).LastOrDefault();
                            if (topPortalApp != null)
                            {
                                // For ZPORC, the highest-sorted ZPORC portal record is deleted
                                // before the install runs if its U_Version is null or empty.
                                if (string.IsNullOrEmpty(topPortalApp.U_Version))
                                    DeletePortalApp(topPortalApp);
                            }
                        }
                    }

                    /* At this section the meta data is installed or updated */
                    try
                    {
                        this.tslMetaInstall.Text = "Installing " + module.DisplayName + "Product Metadata...";
                        // Progress adds 10 to the value left by the portal step, so 30 becomes 40,
                        // then jumps to Maximum once Install returns.
                        this.tspMetaInstall.Value += 10;
                        productMetaData.Install(true);
                        this.tspMetaInstall.Value = this.tspMetaInstall.Maximum;
                        this.tslMetaInstall.Text = module.DisplayName + " Product Metadata Completed...";

                        // This tests module.Name rather than the normalized moduleName, so only a
                        // module named exactly ZWEBAPI merges the transaction procedure.
                        if (module.Name == "ZWEBAPI")
                        {
                            //at this section transaction notices provided meta data is installed
                            try
                            {
                                // A TransactionMergerException is reported but does not fail the
                                // install; any other exception goes to the outer catch below.
                                productMetaData.MergeTransactionProcedure();
                                log.Debug("succesfully merged procedure SBO_SP_PostTransactionNotice please review.");
                                MessageBox.Show("The stored procedure 'SBO_SP_PostTransactionNotice' has been modifed, please review changes");
                            }
                            catch (TransactionMergerException tex)
                            {
                                log.Error("exception while attempting a merge of the procedure SBO_SP_PostTransactionNotice, please review the stored procedure", tex);
                                MessageBox.Show("Error while trying to modify the store procedure 'SBO_SP_PostTransactionNotice', please review the logs and stored procedure and manually merge in the required changes.");
                            }
                        }

                        MessageBox.Show("Install of " + module.DisplayName + " Product Meta Data was successful!", "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        this.tslMetaInstall.Text = module.DisplayName + " Metadata Installation Failed!";
                        MessageBox.Show(module.DisplayName + " Meta data installation failed with error : " + ex.Message, "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.tspMetaInstall.Value = 0;
                        // On failure the bar is reset to 0 and an empty string is returned, so
                        // callers leave the row's version unchanged.
                        return string.Empty;
                    }

                    //refresh portal list and pick the latest version of the module
                    this.PopulatePortalAppList();
                    // PortalApps is reloaded after the install so the returned version reflects
                    // the records just written.
                    var apps = this.PortalApps;
                    if (apps.Count() > 0)
                    {
                        //picks the latest version
                        var topPortalApp = apps.Where(x => x.U_Product == moduleName).OrderBy(x => x.U_Version, Comparer<string>.Create(SBOAddonConfig.V33_AddonConfig.CompareVersions)).LastOrDefault();

                        // A missing record, or one with an empty Code or U_Version, throws instead
                        // of returning, as does an empty portal app list below; the callers catch
                        // and display these messages.
                        if (topPortalApp != null && topPortalApp.Code != string.Empty && topPortalApp.U_Version != string.Empty)
                        {
                            retval = topPortalApp.U_Version;
                            log.Debug("Selected portal app " + topPortalApp.Code + " based on selected row " + module.Name);
                        }
                        else
                        {
                            log.Debug("Issue detected with selected Module! (" + module.Name + ")");
                            throw new Exception("There was a problem detected with the selected module! Verify license database tables and PORTALAPP UDT.");
                        }
                    }
                    else
                    {
                        throw new Exception("No active portal applications were found, verify the PORTALAPP UDT!");
                    }
                }

                return retval;
            }
            finally
            {
                this.Cursor = Cursors.Default;
                MetaDataManager.UpdateInProgress = false;
            }
        }

        private void cbCompanies_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads everything for the newly chosen company in a fixed order: connection objects
            // and license manager first, then users, then grids, because the grids read both.
            // Validation errors are shown once and errorDisplayed is set so Load does not repeat
            // them.
            try
            {
                this.CreateConnectionObjects();
                this.PopulateUserList();
                this.PopulateGrids();

                if (licenseManager.ValidationErrors.Count > 0)
                {
                    MessageBox.Show(string.Join(";", licenseManager.ValidationErrors), "License Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.errorDisplayed = true;
                }

                DisplayHideUpgradeColumn();
                if (metaManager.MetaUpdateAvailable(CurrentCompanyConnectionInfo))
                {
                    // The label tells the user that an update exists for this company; it is
                    // hidden again when a later company has none.
                    MessageLabel.Text = "New Meta Data Available!";
                    MessageLabel.Visible = true;
                } else{
                    MessageLabel.Visible = false;
                }
            }
            catch (Exception ex)
            {
                log.Debug("cbCompanies_SelectedIndexChanged Exception");
                log.Error(ex);
                this.CheckExceptionForApps(ex);
            }
        }

    }
}
