using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using B1ServerEnabler.Config;
using log4net;
using MetaDataInstaller;

namespace melriNex
{
    /// <summary>
    /// Installs the portal's metadata (Metadata\WELNOTRA) into the company the client is logged
    /// on to, with the metadata installer, as the licence administration does. The company's
    /// connection settings are its entry in the enabler configuration.
    /// </summary>
    public class B1MetaInstaller : Form
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string connectionString;
        private readonly SAPbobsCOM.Company company;
        private readonly string sqlPassword;

        public B1MetaInstaller(string connectionString, SAPbobsCOM.Company company, string sqlPassword)
        {
            this.connectionString = connectionString;
            this.company = company;
            this.sqlPassword = sqlPassword;
            this.InitializeComponent();
            this.lblStatus.Text = "Install the Portal metadata into " + company.CompanyDB + ".";
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            try
            {
                CompanyConnectionInfo companyConnectionInfo = B1EnablerConfigManager.EnablerConfig.CompanyList.FirstOrDefault(x => x.CompanyDb.Equals(this.company.CompanyDB, StringComparison.OrdinalIgnoreCase));
                if (companyConnectionInfo == null)
                {
                    throw new Exception("The company " + this.company.CompanyDB + " is not in the enabler configuration.");
                }

                InstallRunner metaData = new InstallRunner();
                metaData.FolderLocation = "Metadata\\WELNOTRA\\";
                metaData.OCompany = this.company;
                metaData.CurrentCompanyConnectionInfo = companyConnectionInfo;
                metaData.CompConnectionString = this.connectionString;
                metaData.Password = this.sqlPassword;

                this.btnInstall.Enabled = false;
                this.lblStatus.Text = "Installing Portal Metadata...";
                this.bwMetaInstall.RunWorkerAsync(metaData);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "Meta Data Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void bwMetaInstall_DoWork(object sender, DoWorkEventArgs e)
        {
            ((InstallRunner)e.Argument).Install(true);
        }

        private void bwMetaInstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.btnInstall.Enabled = true;
            if (e.Error != null)
            {
                log.Error(e.Error);
                this.lblStatus.Text = "Portal Metadata Installation Failed!";
                MessageBox.Show(this, "Portal Meta data installation failed with error : " + e.Error.Message, "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                this.lblStatus.Text = "Portal Metadata Installation Complete";
                MessageBox.Show(this, "Install of Portal Meta Data was successful!", "Meta Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnInstall;
        private System.Windows.Forms.Button btnClose;
        private System.ComponentModel.BackgroundWorker bwMetaInstall;

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnInstall = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.bwMetaInstall = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(360, 40);
            this.lblStatus.TabIndex = 0;
            // 
            // btnInstall
            // 
            this.btnInstall.Location = new System.Drawing.Point(216, 62);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new System.Drawing.Size(75, 23);
            this.btnInstall.TabIndex = 1;
            this.btnInstall.Text = "Install";
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(297, 62);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // bwMetaInstall
            // 
            this.bwMetaInstall.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwMetaInstall_DoWork);
            this.bwMetaInstall.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwMetaInstall_RunWorkerCompleted);
            // 
            // B1MetaInstaller
            // 
            this.ClientSize = new System.Drawing.Size(384, 97);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnInstall);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "B1MetaInstaller";
            this.Text = "Portal Meta Data";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
