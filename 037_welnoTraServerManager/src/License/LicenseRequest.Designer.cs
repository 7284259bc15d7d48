namespace welnoTra.ServerManager.License
{
    partial class LicenseRequest
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseRequest));
            this.gbCompanyInfo = new System.Windows.Forms.GroupBox();
            this.txtContactPhone = new System.Windows.Forms.TextBox();
            this.lblContactPhone = new System.Windows.Forms.Label();
            this.txtContactMail = new System.Windows.Forms.TextBox();
            this.lblContactMail = new System.Windows.Forms.Label();
            this.txtContactName = new System.Windows.Forms.TextBox();
            this.lblContactName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.gbPartnerInfo = new System.Windows.Forms.GroupBox();
            this.txtPartnerContactPhone = new System.Windows.Forms.TextBox();
            this.lblPIContacPhone = new System.Windows.Forms.Label();
            this.txtPartnerContactEmail = new System.Windows.Forms.TextBox();
            this.lblPIContactEmail = new System.Windows.Forms.Label();
            this.txtPartnerContactName = new System.Windows.Forms.TextBox();
            this.lblPIConctacName = new System.Windows.Forms.Label();
            this.txtPartnerName = new System.Windows.Forms.TextBox();
            this.lblPIName = new System.Windows.Forms.Label();
            this.cmdGenerate = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.lblWelnoTra = new System.Windows.Forms.Label();
            this.txtWelnoTra = new System.Windows.Forms.TextBox();
            this.gbCompanyInfo.SuspendLayout();
            this.gbPartnerInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbCompanyInfo
            // 
            this.gbCompanyInfo.Controls.Add(this.txtContactPhone);
            this.gbCompanyInfo.Controls.Add(this.lblContactPhone);
            this.gbCompanyInfo.Controls.Add(this.txtContactMail);
            this.gbCompanyInfo.Controls.Add(this.lblContactMail);
            this.gbCompanyInfo.Controls.Add(this.txtContactName);
            this.gbCompanyInfo.Controls.Add(this.lblContactName);
            this.gbCompanyInfo.Controls.Add(this.txtName);
            this.gbCompanyInfo.Controls.Add(this.lblName);
            this.gbCompanyInfo.Location = new System.Drawing.Point(13, 13);
            this.gbCompanyInfo.Name = "gbCompanyInfo";
            this.gbCompanyInfo.Size = new System.Drawing.Size(331, 137);
            this.gbCompanyInfo.TabIndex = 0;
            this.gbCompanyInfo.TabStop = false;
            this.gbCompanyInfo.Text = "Company Information";
            // 
            // txtContactPhone
            // 
            this.txtContactPhone.Location = new System.Drawing.Point(97, 105);
            this.txtContactPhone.Name = "txtContactPhone";
            this.txtContactPhone.Size = new System.Drawing.Size(216, 20);
            this.txtContactPhone.TabIndex = 7;
            // 
            // lblContactPhone
            // 
            this.lblContactPhone.AutoSize = true;
            this.lblContactPhone.Location = new System.Drawing.Point(6, 109);
            this.lblContactPhone.Name = "lblContactPhone";
            this.lblContactPhone.Size = new System.Drawing.Size(81, 13);
            this.lblContactPhone.TabIndex = 6;
            this.lblContactPhone.Text = "Contact Phone:";
            // 
            // txtContactMail
            // 
            this.txtContactMail.Location = new System.Drawing.Point(97, 79);
            this.txtContactMail.Name = "txtContactMail";
            this.txtContactMail.Size = new System.Drawing.Size(216, 20);
            this.txtContactMail.TabIndex = 5;
            // 
            // lblContactMail
            // 
            this.lblContactMail.AutoSize = true;
            this.lblContactMail.Location = new System.Drawing.Point(6, 83);
            this.lblContactMail.Name = "lblContactMail";
            this.lblContactMail.Size = new System.Drawing.Size(77, 13);
            this.lblContactMail.TabIndex = 4;
            this.lblContactMail.Text = "Contact e-mail:";
            // 
            // txtContactName
            // 
            this.txtContactName.Location = new System.Drawing.Point(97, 53);
            this.txtContactName.Name = "txtContactName";
            this.txtContactName.Size = new System.Drawing.Size(216, 20);
            this.txtContactName.TabIndex = 3;
            // 
            // lblContactName
            // 
            this.lblContactName.AutoSize = true;
            this.lblContactName.Location = new System.Drawing.Point(6, 57);
            this.lblContactName.Name = "lblContactName";
            this.lblContactName.Size = new System.Drawing.Size(78, 13);
            this.lblContactName.TabIndex = 2;
            this.lblContactName.Text = "Contact Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(97, 27);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(216, 20);
            this.txtName.TabIndex = 1;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(6, 30);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(85, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Company Name:";
            // 
            // gbPartnerInfo
            // 
            this.gbPartnerInfo.Controls.Add(this.txtPartnerContactPhone);
            this.gbPartnerInfo.Controls.Add(this.lblPIContacPhone);
            this.gbPartnerInfo.Controls.Add(this.txtPartnerContactEmail);
            this.gbPartnerInfo.Controls.Add(this.lblPIContactEmail);
            this.gbPartnerInfo.Controls.Add(this.txtPartnerContactName);
            this.gbPartnerInfo.Controls.Add(this.lblPIConctacName);
            this.gbPartnerInfo.Controls.Add(this.txtPartnerName);
            this.gbPartnerInfo.Controls.Add(this.lblPIName);
            this.gbPartnerInfo.Location = new System.Drawing.Point(12, 156);
            this.gbPartnerInfo.Name = "gbPartnerInfo";
            this.gbPartnerInfo.Size = new System.Drawing.Size(332, 140);
            this.gbPartnerInfo.TabIndex = 1;
            this.gbPartnerInfo.TabStop = false;
            this.gbPartnerInfo.Text = "Partner Information";
            // 
            // txtPartnerContactPhone
            // 
            this.txtPartnerContactPhone.Location = new System.Drawing.Point(98, 103);
            this.txtPartnerContactPhone.Name = "txtPartnerContactPhone";
            this.txtPartnerContactPhone.Size = new System.Drawing.Size(216, 20);
            this.txtPartnerContactPhone.TabIndex = 15;
            // 
            // lblPIContacPhone
            // 
            this.lblPIContacPhone.AutoSize = true;
            this.lblPIContacPhone.Location = new System.Drawing.Point(7, 106);
            this.lblPIContacPhone.Name = "lblPIContacPhone";
            this.lblPIContacPhone.Size = new System.Drawing.Size(81, 13);
            this.lblPIContacPhone.TabIndex = 14;
            this.lblPIContacPhone.Text = "Contact Phone:";
            // 
            // txtPartnerContactEmail
            // 
            this.txtPartnerContactEmail.Location = new System.Drawing.Point(98, 77);
            this.txtPartnerContactEmail.Name = "txtPartnerContactEmail";
            this.txtPartnerContactEmail.Size = new System.Drawing.Size(216, 20);
            this.txtPartnerContactEmail.TabIndex = 13;
            // 
            // lblPIContactEmail
            // 
            this.lblPIContactEmail.AutoSize = true;
            this.lblPIContactEmail.Location = new System.Drawing.Point(7, 80);
            this.lblPIContactEmail.Name = "lblPIContactEmail";
            this.lblPIContactEmail.Size = new System.Drawing.Size(77, 13);
            this.lblPIContactEmail.TabIndex = 12;
            this.lblPIContactEmail.Text = "Contact e-mail:";
            // 
            // txtPartnerContactName
            // 
            this.txtPartnerContactName.Location = new System.Drawing.Point(98, 51);
            this.txtPartnerContactName.Name = "txtPartnerContactName";
            this.txtPartnerContactName.Size = new System.Drawing.Size(216, 20);
            this.txtPartnerContactName.TabIndex = 11;
            // 
            // lblPIConctacName
            // 
            this.lblPIConctacName.AutoSize = true;
            this.lblPIConctacName.Location = new System.Drawing.Point(7, 54);
            this.lblPIConctacName.Name = "lblPIConctacName";
            this.lblPIConctacName.Size = new System.Drawing.Size(78, 13);
            this.lblPIConctacName.TabIndex = 10;
            this.lblPIConctacName.Text = "Contact Name:";
            // 
            // txtPartnerName
            // 
            this.txtPartnerName.Location = new System.Drawing.Point(98, 25);
            this.txtPartnerName.Name = "txtPartnerName";
            this.txtPartnerName.Size = new System.Drawing.Size(216, 20);
            this.txtPartnerName.TabIndex = 9;
            // 
            // lblPIName
            // 
            this.lblPIName.AutoSize = true;
            this.lblPIName.Location = new System.Drawing.Point(7, 28);
            this.lblPIName.Name = "lblPIName";
            this.lblPIName.Size = new System.Drawing.Size(75, 13);
            this.lblPIName.TabIndex = 8;
            this.lblPIName.Text = "Partner Name:";
            // 
            // cmdGenerate
            // 
            this.cmdGenerate.Location = new System.Drawing.Point(12, 302);
            this.cmdGenerate.Name = "cmdGenerate";
            this.cmdGenerate.Size = new System.Drawing.Size(75, 23);
            this.cmdGenerate.TabIndex = 3;
            this.cmdGenerate.Text = "Generate";
            this.cmdGenerate.UseVisualStyleBackColor = true;
            this.cmdGenerate.Click += new System.EventHandler(this.cmdGenerate_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(269, 302);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 4;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // lblWelnoTra
            // 
            this.lblWelnoTra.AutoSize = true;
            this.lblWelnoTra.Location = new System.Drawing.Point(9, 310);
            this.lblWelnoTra.Name = "lblWelnoTra";
            this.lblWelnoTra.Size = new System.Drawing.Size(123, 13);
            this.lblWelnoTra.TabIndex = 14;
            this.lblWelnoTra.Text = "Hardware Key: ";
            this.lblWelnoTra.Visible = false;
            // 
            // txtWelnoTra
            // 
            this.txtWelnoTra.Location = new System.Drawing.Point(139, 307);
            this.txtWelnoTra.Multiline = true;
            this.txtWelnoTra.Name = "txtWelnoTra";
            this.txtWelnoTra.Size = new System.Drawing.Size(204, 38);
            this.txtWelnoTra.TabIndex = 15;
            this.txtWelnoTra.Visible = false;
            // 
            // LicenseRequest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(355, 330);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdGenerate);
            this.Controls.Add(this.gbPartnerInfo);
            this.Controls.Add(this.gbCompanyInfo);
            this.Controls.Add(this.txtWelnoTra);
            this.Controls.Add(this.lblWelnoTra);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(371, 369);
            this.MinimizeBox = false;
            this.Name = "LicenseRequest";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Request";
            this.Load += new System.EventHandler(this.LicenseRequest_Load);
            this.gbCompanyInfo.ResumeLayout(false);
            this.gbCompanyInfo.PerformLayout();
            this.gbPartnerInfo.ResumeLayout(false);
            this.gbPartnerInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox gbCompanyInfo;
        private System.Windows.Forms.TextBox txtContactPhone;
        private System.Windows.Forms.Label lblContactPhone;
        private System.Windows.Forms.TextBox txtContactMail;
        private System.Windows.Forms.Label lblContactMail;
        private System.Windows.Forms.TextBox txtContactName;
        private System.Windows.Forms.Label lblContactName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.GroupBox gbPartnerInfo;
        private System.Windows.Forms.TextBox txtPartnerContactPhone;
        private System.Windows.Forms.Label lblPIContacPhone;
        private System.Windows.Forms.TextBox txtPartnerContactEmail;
        private System.Windows.Forms.Label lblPIContactEmail;
        private System.Windows.Forms.TextBox txtPartnerContactName;
        private System.Windows.Forms.Label lblPIConctacName;
        private System.Windows.Forms.TextBox txtPartnerName;
        private System.Windows.Forms.Label lblPIName;
        private System.Windows.Forms.Button cmdGenerate;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label lblWelnoTra;
        private System.Windows.Forms.TextBox txtWelnoTra;
    }
}
