namespace IIS7SetupUtilities
{
    partial class IISSetupUtilitiesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IISSetupUtilitiesForm));
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.CB_SetupE2O = new System.Windows.Forms.CheckBox();
            this.rbExistingSite = new System.Windows.Forms.RadioButton();
            this.cbWebSite = new System.Windows.Forms.ComboBox();
            this.lbPortInUse = new System.Windows.Forms.Label();
            this.tbNewSiteDomain = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.nUDNewSitePort = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.tbNewSiteIPAddr = new System.Windows.Forms.TextBox();
            this.lbIPAddress = new System.Windows.Forms.Label();
            this.lbNewSiteName = new System.Windows.Forms.Label();
            this.tbNewSiteName = new System.Windows.Forms.TextBox();
            this.rbNewWebSite = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbNew = new System.Windows.Forms.RadioButton();
            this.rbExisting = new System.Windows.Forms.RadioButton();
            this.cbDirectory = new System.Windows.Forms.ComboBox();
            this.tbDir = new System.Windows.Forms.TextBox();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDNewSitePort)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnContinue
            // 
            this.btnContinue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnContinue.Location = new System.Drawing.Point(332, 270);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(111, 23);
            this.btnContinue.TabIndex = 6;
            this.btnContinue.Text = "OK";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(12, 270);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(114, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.CB_SetupE2O);
            this.groupBox2.Controls.Add(this.rbExistingSite);
            this.groupBox2.Controls.Add(this.cbWebSite);
            this.groupBox2.Controls.Add(this.lbPortInUse);
            this.groupBox2.Controls.Add(this.tbNewSiteDomain);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.nUDNewSitePort);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tbNewSiteIPAddr);
            this.groupBox2.Controls.Add(this.lbIPAddress);
            this.groupBox2.Controls.Add(this.lbNewSiteName);
            this.groupBox2.Controls.Add(this.tbNewSiteName);
            this.groupBox2.Controls.Add(this.rbNewWebSite);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(431, 167);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "IIS Locations ";
            // 
            // CB_SetupE2O
            // 
            this.CB_SetupE2O.AutoSize = true;
            this.CB_SetupE2O.Location = new System.Drawing.Point(7, 140);
            this.CB_SetupE2O.Name = "CB_SetupE2O";
            this.CB_SetupE2O.Size = new System.Drawing.Size(79, 17);
            this.CB_SetupE2O.TabIndex = 45;
            this.CB_SetupE2O.Text = "Setup T&&M";
            this.CB_SetupE2O.UseVisualStyleBackColor = true;
            this.CB_SetupE2O.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // rbExistingSite
            // 
            this.rbExistingSite.AutoSize = true;
            this.rbExistingSite.Location = new System.Drawing.Point(6, 116);
            this.rbExistingSite.Name = "rbExistingSite";
            this.rbExistingSite.Size = new System.Drawing.Size(104, 17);
            this.rbExistingSite.TabIndex = 44;
            this.rbExistingSite.Text = "Use Existing Site";
            this.rbExistingSite.UseVisualStyleBackColor = true;
            this.rbExistingSite.CheckedChanged += new System.EventHandler(this.rbExistingSite_CheckedChanged);
            // 
            // cbWebSite
            // 
            this.cbWebSite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWebSite.Enabled = false;
            this.cbWebSite.Location = new System.Drawing.Point(116, 116);
            this.cbWebSite.Name = "cbWebSite";
            this.cbWebSite.Size = new System.Drawing.Size(302, 21);
            this.cbWebSite.TabIndex = 43;
            this.cbWebSite.SelectedIndexChanged += new System.EventHandler(this.cbWebSite_SelectedIndexChanged);
            // 
            // lbPortInUse
            // 
            this.lbPortInUse.AutoSize = true;
            this.lbPortInUse.Location = new System.Drawing.Point(45, 93);
            this.lbPortInUse.Name = "lbPortInUse";
            this.lbPortInUse.Size = new System.Drawing.Size(67, 13);
            this.lbPortInUse.TabIndex = 42;
            this.lbPortInUse.Text = "Port is in use";
            this.lbPortInUse.Visible = false;
            // 
            // tbNewSiteDomain
            // 
            this.tbNewSiteDomain.Location = new System.Drawing.Point(238, 70);
            this.tbNewSiteDomain.Name = "tbNewSiteDomain";
            this.tbNewSiteDomain.Size = new System.Drawing.Size(111, 20);
            this.tbNewSiteDomain.TabIndex = 41;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(158, 73);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 40;
            this.label3.Text = "Domain Name";
            // 
            // nUDNewSitePort
            // 
            this.nUDNewSitePort.Location = new System.Drawing.Point(48, 70);
            this.nUDNewSitePort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nUDNewSitePort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUDNewSitePort.Name = "nUDNewSitePort";
            this.nUDNewSitePort.Size = new System.Drawing.Size(66, 20);
            this.nUDNewSitePort.TabIndex = 39;
            this.nUDNewSitePort.Value = new decimal(new int[] {
            1025,
            0,
            0,
            0});
            this.nUDNewSitePort.ValueChanged += new System.EventHandler(this.nUDNewSitePort_ValueChanged);
            this.nUDNewSitePort.Leave += new System.EventHandler(this.nUDNewSitePort_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 38;
            this.label2.Text = "Port";
            // 
            // tbNewSiteIPAddr
            // 
            this.tbNewSiteIPAddr.Location = new System.Drawing.Point(238, 43);
            this.tbNewSiteIPAddr.Name = "tbNewSiteIPAddr";
            this.tbNewSiteIPAddr.Size = new System.Drawing.Size(111, 20);
            this.tbNewSiteIPAddr.TabIndex = 36;
            // 
            // lbIPAddress
            // 
            this.lbIPAddress.AutoSize = true;
            this.lbIPAddress.Location = new System.Drawing.Point(174, 46);
            this.lbIPAddress.Name = "lbIPAddress";
            this.lbIPAddress.Size = new System.Drawing.Size(58, 13);
            this.lbIPAddress.TabIndex = 35;
            this.lbIPAddress.Text = "IP Address";
            // 
            // lbNewSiteName
            // 
            this.lbNewSiteName.AutoSize = true;
            this.lbNewSiteName.Location = new System.Drawing.Point(6, 44);
            this.lbNewSiteName.Name = "lbNewSiteName";
            this.lbNewSiteName.Size = new System.Drawing.Size(35, 13);
            this.lbNewSiteName.TabIndex = 34;
            this.lbNewSiteName.Text = "Name";
            // 
            // tbNewSiteName
            // 
            this.tbNewSiteName.Location = new System.Drawing.Point(47, 43);
            this.tbNewSiteName.Name = "tbNewSiteName";
            this.tbNewSiteName.Size = new System.Drawing.Size(111, 20);
            this.tbNewSiteName.TabIndex = 33;
            this.tbNewSiteName.TextChanged += new System.EventHandler(this.tbNewSiteName_TextChanged);
            // 
            // rbNewWebSite
            // 
            this.rbNewWebSite.AutoSize = true;
            this.rbNewWebSite.Checked = true;
            this.rbNewWebSite.Location = new System.Drawing.Point(6, 20);
            this.rbNewWebSite.Name = "rbNewWebSite";
            this.rbNewWebSite.Size = new System.Drawing.Size(136, 17);
            this.rbNewWebSite.TabIndex = 32;
            this.rbNewWebSite.TabStop = true;
            this.rbNewWebSite.Text = "Generate New Website";
            this.rbNewWebSite.UseVisualStyleBackColor = true;
            this.rbNewWebSite.CheckedChanged += new System.EventHandler(this.rbNewWebSite_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbNew);
            this.groupBox3.Controls.Add(this.rbExisting);
            this.groupBox3.Controls.Add(this.cbDirectory);
            this.groupBox3.Controls.Add(this.tbDir);
            this.groupBox3.Location = new System.Drawing.Point(12, 185);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(431, 76);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Virtual Directory";
            // 
            // rbNew
            // 
            this.rbNew.AutoSize = true;
            this.rbNew.Location = new System.Drawing.Point(232, 21);
            this.rbNew.Name = "rbNew";
            this.rbNew.Size = new System.Drawing.Size(171, 17);
            this.rbNew.TabIndex = 34;
            this.rbNew.Text = "Generate New Virtual Directory";
            this.rbNew.UseVisualStyleBackColor = true;
            this.rbNew.CheckedChanged += new System.EventHandler(this.rbNew_CheckedChanged);
            // 
            // rbExisting
            // 
            this.rbExisting.AutoSize = true;
            this.rbExisting.Checked = true;
            this.rbExisting.Location = new System.Drawing.Point(7, 21);
            this.rbExisting.Name = "rbExisting";
            this.rbExisting.Size = new System.Drawing.Size(160, 17);
            this.rbExisting.TabIndex = 33;
            this.rbExisting.TabStop = true;
            this.rbExisting.Text = "Use Existing Virtual Directory";
            this.rbExisting.UseVisualStyleBackColor = true;
            this.rbExisting.CheckedChanged += new System.EventHandler(this.rbExisting_CheckedChanged);
            // 
            // cbDirectory
            // 
            this.cbDirectory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDirectory.Enabled = false;
            this.cbDirectory.Location = new System.Drawing.Point(3, 40);
            this.cbDirectory.Name = "cbDirectory";
            this.cbDirectory.Size = new System.Drawing.Size(220, 21);
            this.cbDirectory.TabIndex = 31;
            // 
            // tbDir
            // 
            this.tbDir.Enabled = false;
            this.tbDir.Location = new System.Drawing.Point(229, 41);
            this.tbDir.Name = "tbDir";
            this.tbDir.Size = new System.Drawing.Size(193, 20);
            this.tbDir.TabIndex = 32;
            this.tbDir.TextChanged += new System.EventHandler(this.tbDir_TextChanged);
            // 
            // IISSetupUtilitiesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(458, 305);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "IISSetupUtilitiesForm";
            this.Text = "IIS Website Setup Utility";
            this.Load += new System.EventHandler(this.IISSetupUtilitiesForm_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDNewSitePort)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbNewSiteName;
        private System.Windows.Forms.RadioButton rbNewWebSite;
        private System.Windows.Forms.Label lbIPAddress;
        private System.Windows.Forms.Label lbNewSiteName;
        private System.Windows.Forms.TextBox tbNewSiteIPAddr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbNew;
        private System.Windows.Forms.RadioButton rbExisting;
        private System.Windows.Forms.ComboBox cbDirectory;
        private System.Windows.Forms.TextBox tbDir;
        private System.Windows.Forms.NumericUpDown nUDNewSitePort;
        private System.Windows.Forms.TextBox tbNewSiteDomain;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbPortInUse;
        private System.Windows.Forms.RadioButton rbExistingSite;
        private System.Windows.Forms.ComboBox cbWebSite;
        private System.Windows.Forms.CheckBox CB_SetupE2O;
    }
}
