using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using B1ServerEnabler.Config;
using log4net;
using welnoTra.ServerManager.License;

namespace welnoTra.ServerManager
{
    /// <summary>
    /// The start form: lists the companies of the enabler configuration with the state of their
    /// metadata (MetaDataManager), and opens the licence administration, where licences are
    /// imported and assigned and metadata is installed.
    /// </summary>
    public partial class LaunchScreen : Form
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until Load has read the configuration; the buttons stay disabled if it cannot.
        /// </summary>
        private EnablerConfig enablerConfig;
        private MetaDataManager metaManager;
        private string configFileLocation = string.Empty;

        /// <summary>
        /// constructor
        /// </summary>
        public LaunchScreen()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads the enabler configuration (the file the appSetting enabler.config.key names) and
        /// lists its companies, then watches the Metadata folder beside the program.
        /// </summary>
        private void LaunchScreen_Load(object sender, EventArgs e)
        {
            try
            {
                this.configFileLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[B1EnablerConfigManager.CONFIG_PATH_KEY] ?? string.Empty);
                this.lblConfigFile.Text = "Configuration: " + this.configFileLocation;
                this.enablerConfig = B1EnablerConfigManager.EnablerConfig;
                this.metaManager = MetaDataManager.InitializeManager();

                foreach (CompanyConnectionInfo companyConnectionInfo in this.enablerConfig.CompanyList)
                {
                    ListViewItem item = new ListViewItem(new string[] { companyConnectionInfo.Name, companyConnectionInfo.CompanyDb, companyConnectionInfo.IsHana ? "HANA" : "SQL Server", string.Empty });
                    item.Tag = companyConnectionInfo;
                    this.lvCompanies.Items.Add(item);
                }

                this.btnLicenseAdministration.Enabled = true;
                this.btnCheckMetaData.Enabled = true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "Server Manager Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // New metadata copied into the Metadata folder is checked at once.
                this.metaManager.CreateFileWatcher(this.MetaData_Changed);
            }
            catch (Exception ex)
            {
                log.Warn("The Metadata folder beside the program cannot be watched.", ex);
            }
        }

        /// <summary>
        /// The first check runs once the form is on screen, as it reads every company's database.
        /// </summary>
        private void LaunchScreen_Shown(object sender, EventArgs e)
        {
            if (this.enablerConfig != null)
            {
                this.CheckMetaData();
            }
        }

        /// <summary>
        /// Shows per company whether newer metadata than the installed one is available; a company
        /// whose check fails shows the error instead.
        /// </summary>
        private void CheckMetaData()
        {
            bool updateAvailable = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (ListViewItem item in this.lvCompanies.Items)
                {
                    CompanyConnectionInfo companyConnectionInfo = (CompanyConnectionInfo)item.Tag;
                    try
                    {
                        bool companyUpdate = this.metaManager.MetaUpdateAvailable(companyConnectionInfo);
                        item.SubItems[3].Text = companyUpdate ? "New Meta Data Available!" : "Up to date";
                        updateAvailable = updateAvailable || companyUpdate;
                    }
                    catch (Exception ex)
                    {
                        log.Error("Meta data check failed for company " + companyConnectionInfo.Name, ex);
                        item.SubItems[3].Text = "Check failed: " + ex.Message.Split('\n')[0];
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            this.MessageLabel.Visible = updateAvailable;
            this.tslStatus.Text = "Meta data checked at " + DateTime.Now.ToString();
        }

        /// <summary>
        /// Raised on a watcher thread. Files written while an install runs are not checked.
        /// </summary>
        private void MetaData_Changed(object sender, FileSystemEventArgs e)
        {
            if (!MetaDataManager.UpdateInProgress)
            {
                this.BeginInvoke((MethodInvoker)this.CheckMetaData);
            }
        }

        private void btnLicenseAdministration_Click(object sender, EventArgs e)
        {
            try
            {
                frmLicenseAdministration licenseAdministration = new frmLicenseAdministration();
                licenseAdministration.enablerConfig = this.enablerConfig;
                licenseAdministration.ConfigFileLocation = this.configFileLocation;
                licenseAdministration.ShowDialog(this);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "License Administration Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Metadata installed there changes the versions shown here.
            this.CheckMetaData();
        }

        private void btnCheckMetaData_Click(object sender, EventArgs e)
        {
            this.CheckMetaData();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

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
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblConfigFile = new System.Windows.Forms.Label();
            this.gbCompanies = new System.Windows.Forms.GroupBox();
            this.lvCompanies = new System.Windows.Forms.ListView();
            this.colCompany = new System.Windows.Forms.ColumnHeader();
            this.colDatabase = new System.Windows.Forms.ColumnHeader();
            this.colServerType = new System.Windows.Forms.ColumnHeader();
            this.colMetaData = new System.Windows.Forms.ColumnHeader();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.btnLicenseAdministration = new System.Windows.Forms.Button();
            this.btnCheckMetaData = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.gbCompanies.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(12, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(240, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "welnoTra Server Manager";
            // 
            // lblConfigFile
            // 
            this.lblConfigFile.AutoSize = true;
            this.lblConfigFile.Location = new System.Drawing.Point(14, 40);
            this.lblConfigFile.Name = "lblConfigFile";
            this.lblConfigFile.Size = new System.Drawing.Size(72, 13);
            this.lblConfigFile.TabIndex = 1;
            this.lblConfigFile.Text = "Configuration:";
            // 
            // gbCompanies
            // 
            this.gbCompanies.Controls.Add(this.lvCompanies);
            this.gbCompanies.Location = new System.Drawing.Point(12, 64);
            this.gbCompanies.Name = "gbCompanies";
            this.gbCompanies.Size = new System.Drawing.Size(660, 210);
            this.gbCompanies.TabIndex = 2;
            this.gbCompanies.TabStop = false;
            this.gbCompanies.Text = "Companies and Meta Data";
            // 
            // lvCompanies
            // 
            this.lvCompanies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCompany,
            this.colDatabase,
            this.colServerType,
            this.colMetaData});
            this.lvCompanies.FullRowSelect = true;
            this.lvCompanies.HideSelection = false;
            this.lvCompanies.Location = new System.Drawing.Point(10, 20);
            this.lvCompanies.MultiSelect = false;
            this.lvCompanies.Name = "lvCompanies";
            this.lvCompanies.Size = new System.Drawing.Size(640, 180);
            this.lvCompanies.TabIndex = 0;
            this.lvCompanies.UseCompatibleStateImageBehavior = false;
            this.lvCompanies.View = System.Windows.Forms.View.Details;
            // 
            // colCompany
            // 
            this.colCompany.Text = "Company";
            this.colCompany.Width = 120;
            // 
            // colDatabase
            // 
            this.colDatabase.Text = "Database";
            this.colDatabase.Width = 110;
            // 
            // colServerType
            // 
            this.colServerType.Text = "Server";
            this.colServerType.Width = 80;
            // 
            // colMetaData
            // 
            this.colMetaData.Text = "Meta Data";
            this.colMetaData.Width = 320;
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageLabel.Location = new System.Drawing.Point(14, 283);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(420, 16);
            this.MessageLabel.TabIndex = 3;
            this.MessageLabel.Text = "New Meta Data Available! Open License Administration to update.";
            this.MessageLabel.Visible = false;
            // 
            // btnLicenseAdministration
            // 
            this.btnLicenseAdministration.Enabled = false;
            this.btnLicenseAdministration.Location = new System.Drawing.Point(12, 310);
            this.btnLicenseAdministration.Name = "btnLicenseAdministration";
            this.btnLicenseAdministration.Size = new System.Drawing.Size(156, 23);
            this.btnLicenseAdministration.TabIndex = 4;
            this.btnLicenseAdministration.Text = "License Administration";
            this.btnLicenseAdministration.UseVisualStyleBackColor = true;
            this.btnLicenseAdministration.Click += new System.EventHandler(this.btnLicenseAdministration_Click);
            // 
            // btnCheckMetaData
            // 
            this.btnCheckMetaData.Enabled = false;
            this.btnCheckMetaData.Location = new System.Drawing.Point(180, 310);
            this.btnCheckMetaData.Name = "btnCheckMetaData";
            this.btnCheckMetaData.Size = new System.Drawing.Size(156, 23);
            this.btnCheckMetaData.TabIndex = 5;
            this.btnCheckMetaData.Text = "Check Meta Data";
            this.btnCheckMetaData.UseVisualStyleBackColor = true;
            this.btnCheckMetaData.Click += new System.EventHandler(this.btnCheckMetaData_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(597, 310);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 6;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 344);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(684, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 7;
            // 
            // tslStatus
            // 
            this.tslStatus.Name = "tslStatus";
            this.tslStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // LaunchScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 366);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnCheckMetaData);
            this.Controls.Add(this.btnLicenseAdministration);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.gbCompanies);
            this.Controls.Add(this.lblConfigFile);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LaunchScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "welnoTra Server Manager";
            this.Load += new System.EventHandler(this.LaunchScreen_Load);
            this.Shown += new System.EventHandler(this.LaunchScreen_Shown);
            this.gbCompanies.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblConfigFile;
        private System.Windows.Forms.GroupBox gbCompanies;
        private System.Windows.Forms.ListView lvCompanies;
        private System.Windows.Forms.ColumnHeader colCompany;
        private System.Windows.Forms.ColumnHeader colDatabase;
        private System.Windows.Forms.ColumnHeader colServerType;
        private System.Windows.Forms.ColumnHeader colMetaData;
        private System.Windows.Forms.Label MessageLabel;
        private System.Windows.Forms.Button btnLicenseAdministration;
        private System.Windows.Forms.Button btnCheckMetaData;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tslStatus;

        #endregion
    }
}
