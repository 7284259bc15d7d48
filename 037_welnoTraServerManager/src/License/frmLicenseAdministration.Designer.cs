namespace welnoTra.ServerManager.License
{
    partial class frmLicenseAdministration
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DevExpress.Utils.KeyShortcut keyShortcut1 = new DevExpress.Utils.KeyShortcut();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicenseAdministration));
            this.tcLicenceAdmin = new DevExpress.XtraTab.XtraTabControl();
            this.tabAllocation = new DevExpress.XtraTab.XtraTabPage();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.lblUsers = new System.Windows.Forms.Label();
            this.cbCompanies = new System.Windows.Forms.ComboBox();
            this.lstUsers = new DevExpress.XtraEditors.ListBoxControl();
            this.lblType = new System.Windows.Forms.Label();
            this.cboType = new System.Windows.Forms.ComboBox();
            this.lblCompany = new System.Windows.Forms.Label();
            this.grdTypeApplication = new DevExpress.XtraGrid.GridControl();
            this.gvTypeApplication = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colAppDisplay = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAppModules = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAppVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMetaVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAppInstalledMetadata = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAppUsed = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAppAvailable = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUpgrade = new DevExpress.XtraGrid.Columns.GridColumn();
            this.UpgradeButton = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.grdTypeUser = new DevExpress.XtraGrid.GridControl();
            this.gvTypeUser = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colUserVersion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserInstalledMetadata = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserModules = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserUsed = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserAvailable = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnOK = new System.Windows.Forms.Button();
            this.brnImportLicense = new System.Windows.Forms.Button();
            this.ofdImportLicense = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tslMetaInstall = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspMetaInstall = new System.Windows.Forms.ToolStripProgressBar();
            this.bwMetaInstall = new System.ComponentModel.BackgroundWorker();
            this.btnCreate = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tcLicenceAdmin)).BeginInit();
            this.tcLicenceAdmin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTypeApplication)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTypeApplication)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpgradeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTypeUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTypeUser)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcLicenceAdmin
            // 
            this.tcLicenceAdmin.Location = new System.Drawing.Point(13, 12);
            this.tcLicenceAdmin.Name = "tcLicenceAdmin";
            this.tcLicenceAdmin.SelectedTabPage = this.tabAllocation;
            this.tcLicenceAdmin.Size = new System.Drawing.Size(886, 395);
            this.tcLicenceAdmin.TabIndex = 0;
            this.tcLicenceAdmin.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabAllocation});
            // 
            // tabAllocation
            // 
            this.tabAllocation.Controls.Add(this.MessageLabel);
            this.tabAllocation.Controls.Add(this.lblUsers);
            this.tabAllocation.Controls.Add(this.cbCompanies);
            this.tabAllocation.Controls.Add(this.lstUsers);
            this.tabAllocation.Controls.Add(this.lblType);
            this.tabAllocation.Controls.Add(this.cboType);
            this.tabAllocation.Controls.Add(this.lblCompany);
            this.tabAllocation.Controls.Add(this.grdTypeApplication);
            this.tabAllocation.Controls.Add(this.grdTypeUser);
            this.tabAllocation.Enabled = true;
            this.tabAllocation.Name = "tabAllocation";
            this.tabAllocation.Size = new System.Drawing.Size(880, 367);
            this.tabAllocation.Text = "Allocation";
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageLabel.Location = new System.Drawing.Point(255, 21);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(47, 16);
            this.MessageLabel.TabIndex = 15;
            this.MessageLabel.Text = "label1";
            this.MessageLabel.Visible = false;
            // 
            // lblUsers
            // 
            this.lblUsers.AutoSize = true;
            this.lblUsers.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUsers.Location = new System.Drawing.Point(18, 51);
            this.lblUsers.Name = "lblUsers";
            this.lblUsers.Size = new System.Drawing.Size(85, 15);
            this.lblUsers.TabIndex = 14;
            this.lblUsers.Text = "Active Users";
            // 
            // cbCompanies
            // 
            this.cbCompanies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCompanies.FormattingEnabled = true;
            this.cbCompanies.Location = new System.Drawing.Point(72, 20);
            this.cbCompanies.Name = "cbCompanies";
            this.cbCompanies.Size = new System.Drawing.Size(175, 21);
            this.cbCompanies.TabIndex = 13;
            this.cbCompanies.SelectedIndexChanged += new System.EventHandler(this.cbCompanies_SelectedIndexChanged);
            // 
            // lstUsers
            // 
            this.lstUsers.Appearance.BackColor = System.Drawing.Color.LightGray;
            this.lstUsers.Appearance.Options.UseBackColor = true;
            this.lstUsers.Location = new System.Drawing.Point(18, 69);
            this.lstUsers.Name = "lstUsers";
            this.lstUsers.Size = new System.Drawing.Size(181, 295);
            this.lstUsers.TabIndex = 12;
            this.lstUsers.SelectedValueChanged += new System.EventHandler(this.lstUsers_SelectedValueChanged);
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(508, 22);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(126, 13);
            this.lblType.TabIndex = 9;
            this.lblType.Text = "Development/Production";
            // 
            // cboType
            // 
            this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboType.FormattingEnabled = true;
            this.cboType.Location = new System.Drawing.Point(654, 14);
            this.cboType.Name = "cboType";
            this.cboType.Size = new System.Drawing.Size(116, 21);
            this.cboType.TabIndex = 8;
            this.cboType.SelectedIndexChanged += new System.EventHandler(this.cboType_SelectedIndexChanged);
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.Location = new System.Drawing.Point(15, 22);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(51, 13);
            this.lblCompany.TabIndex = 4;
            this.lblCompany.Text = "Company";
            // 
            // grdTypeApplication
            // 
            this.grdTypeApplication.Location = new System.Drawing.Point(216, 212);
            this.grdTypeApplication.MainView = this.gvTypeApplication;
            this.grdTypeApplication.Name = "grdTypeApplication";
            this.grdTypeApplication.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.UpgradeButton});
            this.grdTypeApplication.Size = new System.Drawing.Size(652, 152);
            this.grdTypeApplication.TabIndex = 3;
            this.grdTypeApplication.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvTypeApplication});
            // 
            // gvTypeApplication
            // 
            this.gvTypeApplication.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colAppDisplay,
            this.colAppModules,
            this.colAppVersion,
            this.colMetaVersion,
            this.colAppInstalledMetadata,
            this.colAppUsed,
            this.colAppAvailable,
            this.colUpgrade});
            this.gvTypeApplication.GridControl = this.grdTypeApplication;
            this.gvTypeApplication.Name = "gvTypeApplication";
            this.gvTypeApplication.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvTypeApplication.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gvTypeApplication.OptionsBehavior.AutoSelectAllInEditor = false;
            this.gvTypeApplication.OptionsCustomization.AllowColumnMoving = false;
            this.gvTypeApplication.OptionsCustomization.AllowColumnResizing = false;
            this.gvTypeApplication.OptionsCustomization.AllowFilter = false;
            this.gvTypeApplication.OptionsCustomization.AllowGroup = false;
            this.gvTypeApplication.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvTypeApplication.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gvTypeApplication.OptionsFilter.AllowFilterEditor = false;
            this.gvTypeApplication.OptionsFilter.AllowMRUFilterList = false;
            this.gvTypeApplication.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvTypeApplication.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gvTypeApplication.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gvTypeApplication.OptionsSelection.UseIndicatorForSelection = false;
            this.gvTypeApplication.OptionsView.ShowGroupedColumns = true;
            this.gvTypeApplication.OptionsView.ShowGroupPanel = false;
            this.gvTypeApplication.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gvTypeApplication_CustomRowCellEdit);
            this.gvTypeApplication.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvTypeApplication_CellValueChanging);
            // 
            // colAppDisplay
            // 
            this.colAppDisplay.Caption = "Per-application Modules";
            this.colAppDisplay.FieldName = "colDisplay";
            this.colAppDisplay.Name = "colAppDisplay";
            this.colAppDisplay.Visible = true;
            this.colAppDisplay.VisibleIndex = 0;
            this.colAppDisplay.Width = 175;
            // 
            // colAppModules
            // 
            this.colAppModules.Caption = "Per-application Modules";
            this.colAppModules.FieldName = "colModules";
            this.colAppModules.Name = "colAppModules";
            this.colAppModules.OptionsColumn.AllowEdit = false;
            // 
            // colAppVersion
            // 
            this.colAppVersion.Caption = "Licensed Version";
            this.colAppVersion.FieldName = "colVersion";
            this.colAppVersion.Name = "colAppVersion";
            this.colAppVersion.OptionsColumn.AllowEdit = false;
            this.colAppVersion.Visible = true;
            this.colAppVersion.VisibleIndex = 1;
            this.colAppVersion.Width = 101;
            // 
            // colMetaVersion
            // 
            this.colMetaVersion.Caption = "Meta Available";
            this.colMetaVersion.FieldName = "colMetaVersion";
            this.colMetaVersion.Name = "colMetaVersion";
            this.colMetaVersion.OptionsColumn.AllowEdit = false;
            this.colMetaVersion.Visible = true;
            this.colMetaVersion.VisibleIndex = 2;
            this.colMetaVersion.Width = 95;
            // 
            // colAppInstalledMetadata
            // 
            this.colAppInstalledMetadata.Caption = "Meta Installed";
            this.colAppInstalledMetadata.FieldName = "colInstalledMetadata";
            this.colAppInstalledMetadata.Name = "colAppInstalledMetadata";
            this.colAppInstalledMetadata.OptionsColumn.AllowEdit = false;
            this.colAppInstalledMetadata.Visible = true;
            this.colAppInstalledMetadata.VisibleIndex = 3;
            this.colAppInstalledMetadata.Width = 80;
            // 
            // colAppUsed
            // 
            this.colAppUsed.Caption = "Used";
            this.colAppUsed.FieldName = "colUsed";
            this.colAppUsed.Name = "colAppUsed";
            this.colAppUsed.Visible = true;
            this.colAppUsed.VisibleIndex = 4;
            this.colAppUsed.Width = 48;
            // 
            // colAppAvailable
            // 
            this.colAppAvailable.Caption = "Available";
            this.colAppAvailable.FieldName = "colAvailable";
            this.colAppAvailable.Name = "colAppAvailable";
            this.colAppAvailable.OptionsColumn.AllowEdit = false;
            this.colAppAvailable.Visible = true;
            this.colAppAvailable.VisibleIndex = 5;
            this.colAppAvailable.Width = 48;
            // 
            // colUpgrade
            // 
            this.colUpgrade.Caption = "Meta Update";
            this.colUpgrade.ColumnEdit = this.UpgradeButton;
            this.colUpgrade.FieldName = "colUpgrade";
            this.colUpgrade.Name = "colUpgrade";
            this.colUpgrade.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.colUpgrade.Visible = true;
            this.colUpgrade.VisibleIndex = 6;
            // 
            // UpgradeButton
            // 
            this.UpgradeButton.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.UpgradeButton.Appearance.Options.UseBackColor = true;
            this.UpgradeButton.Appearance.Options.UseBorderColor = true;
            this.UpgradeButton.Appearance.Options.UseFont = true;
            this.UpgradeButton.Appearance.Options.UseForeColor = true;
            this.UpgradeButton.AutoHeight = false;
            serializableAppearanceObject1.BackColor = System.Drawing.Color.DarkOrange;
            serializableAppearanceObject1.BorderColor = System.Drawing.Color.DimGray;
            serializableAppearanceObject1.Options.UseBackColor = true;
            serializableAppearanceObject1.Options.UseBorderColor = true;
            this.UpgradeButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Upgrade", 40, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleLeft, null, keyShortcut1, serializableAppearanceObject1, "", null, null, true)});
            this.UpgradeButton.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.UpgradeButton.Name = "UpgradeButton";
            this.UpgradeButton.ReadOnly = true;
            this.UpgradeButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // grdTypeUser
            // 
            this.grdTypeUser.Location = new System.Drawing.Point(216, 51);
            this.grdTypeUser.MainView = this.gvTypeUser;
            this.grdTypeUser.Name = "grdTypeUser";
            this.grdTypeUser.Size = new System.Drawing.Size(652, 134);
            this.grdTypeUser.TabIndex = 1;
            this.grdTypeUser.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvTypeUser});
            // 
            // gvTypeUser
            // 
            this.gvTypeUser.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colUserVersion,
            this.colUserInstalledMetadata,
            this.colUserModules,
            this.colUserUsed,
            this.colUserAvailable,
            this.gridColumn1});
            this.gvTypeUser.GridControl = this.grdTypeUser;
            this.gvTypeUser.Name = "gvTypeUser";
            this.gvTypeUser.OptionsCustomization.AllowColumnMoving = false;
            this.gvTypeUser.OptionsCustomization.AllowColumnResizing = false;
            this.gvTypeUser.OptionsCustomization.AllowFilter = false;
            this.gvTypeUser.OptionsCustomization.AllowGroup = false;
            this.gvTypeUser.OptionsCustomization.AllowQuickHideColumns = false;
            this.gvTypeUser.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gvTypeUser.OptionsFilter.AllowFilterEditor = false;
            this.gvTypeUser.OptionsFilter.AllowMRUFilterList = false;
            this.gvTypeUser.OptionsView.ShowGroupPanel = false;
            this.gvTypeUser.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvTypeUser_CellValueChanging);
            // 
            // colUserVersion
            // 
            this.colUserVersion.Caption = "Licensed Version";
            this.colUserVersion.FieldName = "colVersion";
            this.colUserVersion.Name = "colUserVersion";
            this.colUserVersion.OptionsColumn.AllowEdit = false;
            this.colUserVersion.Width = 95;
            // 
            // colUserInstalledMetadata
            // 
            this.colUserInstalledMetadata.Caption = "Installed Version";
            this.colUserInstalledMetadata.FieldName = "colInstalledMetadata";
            this.colUserInstalledMetadata.Name = "colUserInstalledMetadata";
            this.colUserInstalledMetadata.OptionsColumn.AllowEdit = false;
            this.colUserInstalledMetadata.Width = 95;
            // 
            // colUserModules
            // 
            this.colUserModules.Caption = "Per-user License Modules";
            this.colUserModules.FieldName = "colModules";
            this.colUserModules.Name = "colUserModules";
            this.colUserModules.OptionsColumn.AllowEdit = false;
            this.colUserModules.OptionsFilter.AllowFilter = false;
            // 
            // colUserUsed
            // 
            this.colUserUsed.Caption = "Used";
            this.colUserUsed.FieldName = "colUsed";
            this.colUserUsed.Name = "colUserUsed";
            this.colUserUsed.OptionsFilter.AllowFilter = false;
            this.colUserUsed.Visible = true;
            this.colUserUsed.VisibleIndex = 1;
            this.colUserUsed.Width = 95;
            // 
            // colUserAvailable
            // 
            this.colUserAvailable.Caption = "Available";
            this.colUserAvailable.FieldName = "colAvailable";
            this.colUserAvailable.Name = "colUserAvailable";
            this.colUserAvailable.OptionsColumn.AllowEdit = false;
            this.colUserAvailable.OptionsFilter.AllowFilter = false;
            this.colUserAvailable.Visible = true;
            this.colUserAvailable.VisibleIndex = 2;
            this.colUserAvailable.Width = 97;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Per-user License Modules";
            this.gridColumn1.FieldName = "colDisplay";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 170;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(14, 413);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // brnImportLicense
            // 
            this.brnImportLicense.Location = new System.Drawing.Point(738, 413);
            this.brnImportLicense.Name = "brnImportLicense";
            this.brnImportLicense.Size = new System.Drawing.Size(156, 23);
            this.brnImportLicense.TabIndex = 3;
            this.brnImportLicense.Text = "Import License File";
            this.brnImportLicense.UseVisualStyleBackColor = true;
            this.brnImportLicense.Click += new System.EventHandler(this.brnImportLicense_Click);
            // 
            // ofdImportLicense
            // 
            this.ofdImportLicense.Filter = "welnoTra License Files|*.lic";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslMetaInstall,
            this.tspMetaInstall});
            this.statusStrip1.Location = new System.Drawing.Point(0, 439);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.statusStrip1.Size = new System.Drawing.Size(911, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tslMetaInstall
            // 
            this.tslMetaInstall.AutoSize = false;
            this.tslMetaInstall.Name = "tslMetaInstall";
            this.tslMetaInstall.Size = new System.Drawing.Size(400, 17);
            this.tslMetaInstall.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tspMetaInstall
            // 
            this.tspMetaInstall.Name = "tspMetaInstall";
            this.tspMetaInstall.Size = new System.Drawing.Size(380, 16);
            this.tspMetaInstall.Visible = false;
            // 
            // bwMetaInstall
            // 
            this.bwMetaInstall.WorkerReportsProgress = true;
            this.bwMetaInstall.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwMetaInstall_DoWork);
            this.bwMetaInstall.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwMetaInstall_RunWorkerCompleted);
            // 
            // btnCreate
            // 
            this.btnCreate.Location = new System.Drawing.Point(576, 413);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(156, 23);
            this.btnCreate.TabIndex = 5;
            this.btnCreate.Text = "Create License Request";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // frmLicenseAdministration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(911, 461);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.brnImportLicense);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tcLicenceAdmin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1100, 500);
            this.MinimizeBox = false;
            this.Name = "frmLicenseAdministration";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Administration";
            this.Load += new System.EventHandler(this.frmLicenseAdministration_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tcLicenceAdmin)).EndInit();
            this.tcLicenceAdmin.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTypeApplication)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTypeApplication)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpgradeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdTypeUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTypeUser)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraTab.XtraTabControl tcLicenceAdmin;
        private DevExpress.XtraTab.XtraTabPage tabAllocation;
        private DevExpress.XtraGrid.GridControl grdTypeUser;
        private DevExpress.XtraGrid.Views.Grid.GridView gvTypeUser;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button brnImportLicense;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.ComboBox cboType;
        private DevExpress.XtraGrid.Columns.GridColumn colUserModules;
        private DevExpress.XtraGrid.Columns.GridColumn colUserUsed;
        private DevExpress.XtraGrid.Columns.GridColumn colUserAvailable;
        private DevExpress.XtraGrid.GridControl grdTypeApplication;
        private DevExpress.XtraGrid.Views.Grid.GridView gvTypeApplication;
        private DevExpress.XtraGrid.Columns.GridColumn colAppModules;
        private DevExpress.XtraGrid.Columns.GridColumn colAppUsed;
        private DevExpress.XtraGrid.Columns.GridColumn colAppAvailable;
        private System.Windows.Forms.OpenFileDialog ofdImportLicense;
        private DevExpress.XtraEditors.ListBoxControl lstUsers;
        private DevExpress.XtraGrid.Columns.GridColumn colAppVersion;
        private DevExpress.XtraGrid.Columns.GridColumn colUserVersion;
        private DevExpress.XtraGrid.Columns.GridColumn colAppInstalledMetadata;
        private DevExpress.XtraGrid.Columns.GridColumn colUserInstalledMetadata;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tslMetaInstall;
        private System.Windows.Forms.ToolStripProgressBar tspMetaInstall;
        private System.ComponentModel.BackgroundWorker bwMetaInstall;
        private DevExpress.XtraGrid.Columns.GridColumn colAppDisplay;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.ComboBox cbCompanies;
        private System.Windows.Forms.Label lblUsers;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn colMetaVersion;
        private System.Windows.Forms.Label MessageLabel;
        private DevExpress.XtraGrid.Columns.GridColumn colUpgrade;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit UpgradeButton;
    }
}
