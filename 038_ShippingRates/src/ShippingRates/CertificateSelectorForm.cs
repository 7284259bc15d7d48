/*
 * A modal dialog for choosing a certificate or key from a Windows user store, a system store, a
 * PFX file, PEM or PPK key files, or pasted public-key and SSH key text. Each tab loads its
 * candidates through a CertificateStore object, which reports back through this form's
 * ICertificateSink methods into the shared certs and results lists. The chosen entry lives in
 * selectedCert, and the OK and Clear buttons are enabled whenever it is set. ShowSelectedEntry
 * reopens a saved entry on its matching tab, and GetSelectedEntry reads the choice back after the
 * dialog closes.
 */
namespace ShippingRates
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;

	/// <summary>
	/// Summary description for CertificateSelector.
	/// </summary>
	internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertificateSink
	{
		protected System.Windows.Forms.CheckBox ShowPasswordCheckBox;
		protected System.Windows.Forms.Button CancelBtn;
		protected System.Windows.Forms.Button OkButton;
		protected System.Windows.Forms.Button ClearButton;
		protected System.Windows.Forms.TabControl MainTabs;
		protected System.Windows.Forms.TabPage SystemStoreTab;
		protected System.Windows.Forms.TabPage UserStoreTab;
		protected System.Windows.Forms.TabPage PfxFileTab;
		protected System.Windows.Forms.TabPage PemFileTab;
		protected System.Windows.Forms.TabPage PpkFileTab;
		protected System.Windows.Forms.TabPage PublicKeyTab;
		protected System.Windows.Forms.TabPage SshPublicKeyTab;
		protected System.Windows.Forms.GroupBox SystemStoreGroup;
		protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
		protected System.Windows.Forms.ComboBox SystemStoreCombo;
		protected System.Windows.Forms.ListView SystemCertList;
		protected System.Windows.Forms.ColumnHeader SystemIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader SystemIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader SystemExpirationColumn;
		protected System.Windows.Forms.GroupBox UserCertificatesGroup;
		protected System.Windows.Forms.ListView UserCertList;
		protected System.Windows.Forms.ColumnHeader UserIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader UserIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader UserExpirationColumn;
		protected System.Windows.Forms.GroupBox UserStoreGroup;
		protected System.Windows.Forms.ComboBox UserStoreCombo;
		protected System.Windows.Forms.GroupBox UserAccountGroup;
		protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
		protected System.Windows.Forms.ListView PfxCertList;
		protected System.Windows.Forms.ColumnHeader PfxIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader PfxIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader PfxExpirationColumn;
		protected System.Windows.Forms.GroupBox PfxFileGroup;
		protected System.Windows.Forms.Button PfxOpenButton;
		protected System.Windows.Forms.GroupBox PemKeyGroup;
		protected System.Windows.Forms.TextBox PemKeyText;
		protected System.Windows.Forms.GroupBox PpkKeyGroup;
		protected System.Windows.Forms.TextBox PpkKeyText;
		protected System.Windows.Forms.TextBox PfxPathText;
		protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
		protected System.Windows.Forms.TextBox PublicKeyDataText;
		protected System.Windows.Forms.GroupBox PublicKeyGroup;
		protected System.Windows.Forms.Button PublicKeyOpenButton;
		protected System.Windows.Forms.Button PublicKeyBrowseButton;
		protected System.Windows.Forms.TextBox PublicKeyPathText;
		protected System.Windows.Forms.OpenFileDialog FileOpenDialog;
		protected System.Windows.Forms.Label CurrentUserLabel;
		protected System.Windows.Forms.Button ChangeUserButton;
		protected System.Windows.Forms.Label PfxPasswordLabel;
		protected System.Windows.Forms.TextBox PfxPasswordText;
		protected System.Windows.Forms.Label PfxFileLocationLabel;
		protected System.Windows.Forms.GroupBox PemFileGroup;
		protected System.Windows.Forms.Label PemPasswordLabel;
		protected System.Windows.Forms.TextBox PemPasswordText;
		protected System.Windows.Forms.Label PemFileLocationLabel;
		protected System.Windows.Forms.Button PemOpenButton;
		protected System.Windows.Forms.TextBox PemPathText;
		protected System.Windows.Forms.Button PemBrowseButton;
		protected System.Windows.Forms.GroupBox PpkFileGroup;
		protected System.Windows.Forms.Label PpkPasswordLabel;
		protected System.Windows.Forms.TextBox PpkPasswordText;
		protected System.Windows.Forms.Label PpkFileLocationLabel;
		protected System.Windows.Forms.Button PpkOpenButton;
		protected System.Windows.Forms.TextBox PpkPathText;
		protected System.Windows.Forms.Button PpkBrowseButton;
		protected System.Windows.Forms.GroupBox SshPublicKeyDataGroup;
		protected System.Windows.Forms.TextBox SshPublicKeyDataText;
		protected System.Windows.Forms.GroupBox SshPublicKeyGroup;
		protected System.Windows.Forms.Button SshPublicKeyOpenButton;
		protected System.Windows.Forms.Button SshPublicKeyBrowseButton;
		protected System.Windows.Forms.TextBox SshPublicKeyPathText;
		private System.Resources.ResourceManager resourceManager;

		public CertificateSelectorForm() : this(false) {}
			
		/// <summary>
		/// Invariant culture keeps ParseExact independent of the user's locale, so the "MMM" month
		/// abbreviations in certificate dates are read the same way on every machine.
		/// </summary>
		private static IFormatProvider fmt = System.Globalization.CultureInfo.InvariantCulture; 

        /// <summary>
        /// Converts a certificate expiry string in "dd-MMM-yyyy HH:mm:ss" form to the local short
        /// date shown in the Expiration Date column; any other layout makes ParseExact throw a
        /// FormatException, which escapes RefreshStoreCertsList.
        /// </summary>
        private static string FormatXsdDate(string strDate)
        {
            return DateTime.ParseExact(strDate, "dd-MMM-yyyy HH:mm:ss", fmt).ToShortDateString();
        }

		/// <summary>
		/// Current choice; null means nothing is selected, and GetSelectedEntry returns it as is.
		/// </summary>
		private CertificateData selectedCert = null;
		private CertificateStore certStore = null;
		private UserSettings certMgr = null;
		/// <summary>
		/// Filled by CertChainEntry while certStore.EnumCerts runs, and emptied before and after
		/// each refresh so stale entries never carry over.
		/// </summary>
		private ArrayList certs = new ArrayList();
		/// <summary>
		/// Filled only by Message; UpdateStoreNameList clears it around each store enumeration so
		/// it holds just that call's store names.
		/// </summary>
		private ArrayList results = new ArrayList(); 
		/// <summary>
		/// When true, the dialog accepts private keys only: the two public-key tabs are removed,
		/// CertChainEntry keeps only verified entries, and the PEM browse filter offers private key
		/// files.
		/// </summary>
		private bool bPrivKeyOnly = false;

		/// <summary>
		/// certStore gets this form as its callback sink, so construction must finish
		/// InitializeComponent first; the closing UpdateStates fills the user store list for the
		/// initially selected tab.
		/// </summary>
		public CertificateSelectorForm(bool bPriv)
		{
			this.bPrivKeyOnly = bPriv;
            //Required for Windows Form Designer support			
            InitializeComponent();

            certStore = new CertificateStore(this, this); //notification interface
            certMgr = new UserSettings();                

			if (this.bPrivKeyOnly) 
            {
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				MainTabs.TabPages.Remove(PublicKeyTab);
				MainTabs.TabPages.Remove(SshPublicKeyTab);
			}

			MainTabs.SelectedTab = UserStoreTab;

			UpdateStates(null, null);
		}

		/// <summary>
		/// Windows Form Designer generated code.
		/// </summary>
		private void InitializeComponent() 
		{
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.ClearButton = new System.Windows.Forms.Button();
            this.FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.MainTabs = new System.Windows.Forms.TabControl();
            this.UserStoreTab = new System.Windows.Forms.TabPage();
            this.UserAccountGroup = new System.Windows.Forms.GroupBox();
            this.CurrentUserLabel = new System.Windows.Forms.Label();
            this.ChangeUserButton = new System.Windows.Forms.Button();
            this.UserCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.UserCertList = new System.Windows.Forms.ListView();
            this.UserIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.UserIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.UserExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.UserStoreGroup = new System.Windows.Forms.GroupBox();
            this.UserStoreCombo = new System.Windows.Forms.ComboBox();
            this.SystemStoreTab = new System.Windows.Forms.TabPage();
            this.SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.SystemCertList = new System.Windows.Forms.ListView();
            this.SystemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemStoreGroup = new System.Windows.Forms.GroupBox();
            this.SystemStoreCombo = new System.Windows.Forms.ComboBox();
            this.PfxFileTab = new System.Windows.Forms.TabPage();
            this.PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.PfxCertList = new System.Windows.Forms.ListView();
            this.PfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxFileGroup = new System.Windows.Forms.GroupBox();
            this.ShowPasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.PfxPasswordLabel = new System.Windows.Forms.Label();
            this.PfxPathText = new System.Windows.Forms.TextBox();
            this.PfxPasswordText = new System.Windows.Forms.TextBox();
            this.PfxOpenButton = new System.Windows.Forms.Button();
            this.PfxFileLocationLabel = new System.Windows.Forms.Label();
            this.PemFileTab = new System.Windows.Forms.TabPage();
            this.PemFileGroup = new System.Windows.Forms.GroupBox();
            this.PemPasswordLabel = new System.Windows.Forms.Label();
            this.PemPasswordText = new System.Windows.Forms.TextBox();
            this.PemFileLocationLabel = new System.Windows.Forms.Label();
            this.PemOpenButton = new System.Windows.Forms.Button();
            this.PemPathText = new System.Windows.Forms.TextBox();
            this.PemBrowseButton = new System.Windows.Forms.Button();
            this.PemKeyGroup = new System.Windows.Forms.GroupBox();
            this.PemKeyText = new System.Windows.Forms.TextBox();
            this.PpkFileTab = new System.Windows.Forms.TabPage();
            this.PpkFileGroup = new System.Windows.Forms.GroupBox();
            this.PpkPasswordLabel = new System.Windows.Forms.Label();
            this.PpkPasswordText = new System.Windows.Forms.TextBox();
            this.PpkFileLocationLabel = new System.Windows.Forms.Label();
            this.PpkOpenButton = new System.Windows.Forms.Button();
            this.PpkPathText = new System.Windows.Forms.TextBox();
            this.PpkBrowseButton = new System.Windows.Forms.Button();
            this.PpkKeyGroup = new System.Windows.Forms.GroupBox();
            this.PpkKeyText = new System.Windows.Forms.TextBox();
            this.PublicKeyTab = new System.Windows.Forms.TabPage();
            this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.PublicKeyDataText = new System.Windows.Forms.TextBox();
            this.PublicKeyGroup = new System.Windows.Forms.GroupBox();
            this.PublicKeyOpenButton = new System.Windows.Forms.Button();
            this.PublicKeyPathText = new System.Windows.Forms.TextBox();
            this.PublicKeyBrowseButton = new System.Windows.Forms.Button();
            this.SshPublicKeyTab = new System.Windows.Forms.TabPage();
            this.SshPublicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.SshPublicKeyDataText = new System.Windows.Forms.TextBox();
            this.SshPublicKeyGroup = new System.Windows.Forms.GroupBox();
            this.SshPublicKeyOpenButton = new System.Windows.Forms.Button();
            this.SshPublicKeyPathText = new System.Windows.Forms.TextBox();
            this.SshPublicKeyBrowseButton = new System.Windows.Forms.Button();
            this.MainTabs.SuspendLayout();
            this.UserStoreTab.SuspendLayout();
            this.UserAccountGroup.SuspendLayout();
            this.UserCertificatesGroup.SuspendLayout();
            this.UserStoreGroup.SuspendLayout();
            this.SystemStoreTab.SuspendLayout();
            this.SystemCertificatesGroup.SuspendLayout();
            this.SystemStoreGroup.SuspendLayout();
            this.PfxFileTab.SuspendLayout();
            this.PfxCertificatesGroup.SuspendLayout();
            this.PfxFileGroup.SuspendLayout();
            this.PemFileTab.SuspendLayout();
            this.PemFileGroup.SuspendLayout();
            this.PemKeyGroup.SuspendLayout();
            this.PpkFileTab.SuspendLayout();
            this.PpkFileGroup.SuspendLayout();
            this.PpkKeyGroup.SuspendLayout();
            this.PublicKeyTab.SuspendLayout();
            this.PublicKeyDataGroup.SuspendLayout();
            this.PublicKeyGroup.SuspendLayout();
            this.SshPublicKeyTab.SuspendLayout();
            this.SshPublicKeyDataGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(525, 334);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 6;
            this.CancelBtn.Text = "Cancel";
            // 
            // OkButton
            // 
            this.OkButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(444, 334);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 5;
            this.OkButton.Text = "OK";
            this.OkButton.Enabled = false;
            // 
            // ClearButton
            // 
            this.ClearButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.ClearButton.Location = new System.Drawing.Point(12, 334);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(75, 23);
            this.ClearButton.TabIndex = 6;
            this.ClearButton.Text = "Clear";
            this.ClearButton.Click += new System.EventHandler(this.buttonClear_Click);
            this.ClearButton.Enabled = false;
            // 
            // MainTabs
            // 
            this.MainTabs.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.MainTabs.Controls.Add(this.SystemStoreTab);
            this.MainTabs.Controls.Add(this.UserStoreTab);
            this.MainTabs.Controls.Add(this.PfxFileTab);
            this.MainTabs.Controls.Add(this.PemFileTab);
            this.MainTabs.Controls.Add(this.PpkFileTab);
            this.MainTabs.Controls.Add(this.PublicKeyTab);
            this.MainTabs.Controls.Add(this.SshPublicKeyTab);            
            this.MainTabs.Location = new System.Drawing.Point(12, 12);
            this.MainTabs.Name = "MainTabs";
            this.MainTabs.SelectedIndex = 0;
            this.MainTabs.Size = new System.Drawing.Size(588, 316);
            this.MainTabs.TabIndex = 7;
            this.MainTabs.SelectedIndexChanged += new System.EventHandler(this.UpdateStates);
            // 
            // SystemStoreTab
            // 
            this.SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
            this.SystemStoreTab.Controls.Add(this.SystemStoreGroup);
            this.SystemStoreTab.Location = new System.Drawing.Point(4, 22);
            this.SystemStoreTab.Name = "SystemStoreTab";
            this.SystemStoreTab.Size = new System.Drawing.Size(580, 290);
            this.SystemStoreTab.TabIndex = 0;
            this.SystemStoreTab.Text = "System Store";
            // 
            // SystemCertificatesGroup
            // 
            this.SystemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.SystemCertificatesGroup.Controls.Add(this.SystemCertList);
            this.SystemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.SystemCertificatesGroup.Name = "SystemCertificatesGroup";
            this.SystemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.SystemCertificatesGroup.TabIndex = 1;
            this.SystemCertificatesGroup.TabStop = false;
            this.SystemCertificatesGroup.Text = "Certificates";
            // 
            // SystemCertList
            // 
            this.SystemCertList.AllowColumnReorder = true;
            this.SystemCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.SystemCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.SystemIssuedToColumn, this.SystemIssuedByColumn, this.SystemExpirationColumn});
            this.SystemCertList.Location = new System.Drawing.Point(6, 19);
            this.SystemCertList.Name = "SystemCertList";
            this.SystemCertList.MultiSelect = false;
            this.SystemCertList.HideSelection = false;
            this.SystemCertList.FullRowSelect = true;            
            this.SystemCertList.Size = new System.Drawing.Size(562, 207);
            this.SystemCertList.TabIndex = 0;
            this.SystemCertList.View = System.Windows.Forms.View.Details;
            this.SystemCertList.Click += new System.EventHandler(this.CertSelected);
            // 
            // SystemIssuedToColumn
            // 
            this.SystemIssuedToColumn.Text = "Issued To";
            this.SystemIssuedToColumn.Width = 204;
            // 
            // SystemIssuedByColumn
            // 
            this.SystemIssuedByColumn.Text = "Issued By";
            this.SystemIssuedByColumn.Width = 204;
            // 
            // SystemExpirationColumn
            // 
            this.SystemExpirationColumn.Text = "Expiration Date";
            this.SystemExpirationColumn.Width = 150;
            // 
            // SystemStoreGroup
            // 
            this.SystemStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.SystemStoreGroup.Controls.Add(this.SystemStoreCombo);
            this.SystemStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.SystemStoreGroup.Name = "SystemStoreGroup";
            this.SystemStoreGroup.Size = new System.Drawing.Size(574, 46);
            this.SystemStoreGroup.TabIndex = 0;
            this.SystemStoreGroup.TabStop = false;
            this.SystemStoreGroup.Text = "Store";
            // 
            // SystemStoreCombo
            // 
            this.SystemStoreCombo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.SystemStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.SystemStoreCombo.Name = "SystemStoreCombo";
            this.SystemStoreCombo.Size = new System.Drawing.Size(562, 21);
            this.SystemStoreCombo.TabIndex = 0;
            this.SystemStoreCombo.SelectedIndexChanged += new System.EventHandler(this.cboSysStore_SelectedIndexChanged);
            // 
            // UserStoreTab
            // 
            this.UserStoreTab.Controls.Add(this.UserAccountGroup);
            this.UserStoreTab.Controls.Add(this.UserCertificatesGroup);
            this.UserStoreTab.Controls.Add(this.UserStoreGroup);
            this.UserStoreTab.Location = new System.Drawing.Point(4, 22);
            this.UserStoreTab.Name = "UserStoreTab";
            this.UserStoreTab.Size = new System.Drawing.Size(580, 290);
            this.UserStoreTab.TabIndex = 1;
            this.UserStoreTab.Text = "User Store";
            // 
            // UserAccountGroup
            // 
            this.UserAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.UserAccountGroup.Controls.Add(this.CurrentUserLabel);
            this.UserAccountGroup.Controls.Add(this.ChangeUserButton);
            this.UserAccountGroup.Location = new System.Drawing.Point(329, 3);
            this.UserAccountGroup.Name = "UserAccountGroup";
            this.UserAccountGroup.Size = new System.Drawing.Size(248, 46);
            this.UserAccountGroup.TabIndex = 1;
            this.UserAccountGroup.TabStop = false;
            this.UserAccountGroup.Text = "User Account";
            // 
            // CurrentUserLabel
            // 
            this.CurrentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.CurrentUserLabel.Location = new System.Drawing.Point(6, 22);
            this.CurrentUserLabel.Name = "CurrentUserLabel";
            this.CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
            this.CurrentUserLabel.TabIndex = 0;
            this.CurrentUserLabel.Text = "Current User";
            // 
            // ChangeUserButton
            // 
            this.ChangeUserButton.Location = new System.Drawing.Point(167, 17);
            this.ChangeUserButton.Name = "ChangeUserButton";
            this.ChangeUserButton.Size = new System.Drawing.Size(75, 23);
            this.ChangeUserButton.TabIndex = 1;
            this.ChangeUserButton.Text = "Change...";
            this.ChangeUserButton.Click += new System.EventHandler(this.buttonChangeUser_Click);
            // 
            // UserCertificatesGroup
            // 
            this.UserCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.UserCertificatesGroup.Controls.Add(this.UserCertList);
            this.UserCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.UserCertificatesGroup.Name = "UserCertificatesGroup";
            this.UserCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.UserCertificatesGroup.TabIndex = 2;
            this.UserCertificatesGroup.TabStop = false;
            this.UserCertificatesGroup.Text = "Certificates";
            // 
            // UserCertList
            // 
            this.UserCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.UserCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.UserIssuedToColumn, this.UserIssuedByColumn, this.UserExpirationColumn});
            this.UserCertList.Location = new System.Drawing.Point(6, 19);
            this.UserCertList.Name = "UserCertList";            
            this.UserCertList.MultiSelect = false;
            this.UserCertList.HideSelection = false;
            this.UserCertList.FullRowSelect = true;
            this.UserCertList.Size = new System.Drawing.Size(562, 207);
            this.UserCertList.TabIndex = 0;
            this.UserCertList.View = System.Windows.Forms.View.Details;
            this.UserCertList.Click += new System.EventHandler(this.CertSelected);
            // 
            // UserIssuedToColumn
            // 
            this.UserIssuedToColumn.Text = "Issued To";
            this.UserIssuedToColumn.Width = 204;
            // 
            // UserIssuedByColumn
            // 
            this.UserIssuedByColumn.Text = "Issued By";
            this.UserIssuedByColumn.Width = 204;
            // 
            // UserExpirationColumn
            // 
            this.UserExpirationColumn.Text = "Expiration Date";
            this.UserExpirationColumn.Width = 150;
            // 
            // UserStoreGroup
            // 
            this.UserStoreGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.UserStoreGroup.Controls.Add(this.UserStoreCombo);
            this.UserStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.UserStoreGroup.Name = "UserStoreGroup";
            this.UserStoreGroup.Size = new System.Drawing.Size(320, 46);
            this.UserStoreGroup.TabIndex = 0;
            this.UserStoreGroup.TabStop = false;
            this.UserStoreGroup.Text = "Store";
            // 
            // UserStoreCombo
            // 
            this.UserStoreCombo.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.UserStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.UserStoreCombo.Name = "UserStoreCombo";
            this.UserStoreCombo.Size = new System.Drawing.Size(308, 21);
            this.UserStoreCombo.TabIndex = 0;
            this.UserStoreCombo.SelectedIndexChanged += new System.EventHandler(this.cboUserStore_SelectedIndexChanged);
            // 
            // PfxFileTab
            // 
            this.PfxFileTab.Controls.Add(this.PfxCertificatesGroup);
            this.PfxFileTab.Controls.Add(this.PfxFileGroup);
            this.PfxFileTab.Location = new System.Drawing.Point(4, 22);
            this.PfxFileTab.Name = "PfxFileTab";
            this.PfxFileTab.Size = new System.Drawing.Size(580, 290);
            this.PfxFileTab.TabIndex = 2;
            this.PfxFileTab.Text = "PFX File";
            // 
            // PfxCertificatesGroup
            // 
            this.PfxCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PfxCertificatesGroup.Controls.Add(this.PfxCertList);
            this.PfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
            this.PfxCertificatesGroup.Name = "PfxCertificatesGroup";
            this.PfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
            this.PfxCertificatesGroup.TabIndex = 1;
            this.PfxCertificatesGroup.TabStop = false;
            this.PfxCertificatesGroup.Text = "Certificates";
            // 
            // PfxCertList
            // 
            this.PfxCertList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PfxCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.PfxIssuedToColumn, this.PfxIssuedByColumn, this.PfxExpirationColumn});
            this.PfxCertList.Location = new System.Drawing.Point(6, 19);
            this.PfxCertList.Name = "PfxCertList";            
            this.PfxCertList.MultiSelect = false;
            this.PfxCertList.HideSelection = false;
            this.PfxCertList.FullRowSelect = true;
            this.PfxCertList.Size = new System.Drawing.Size(562, 179);
            this.PfxCertList.TabIndex = 0;
            this.PfxCertList.View = System.Windows.Forms.View.Details;
            this.PfxCertList.Click += new System.EventHandler(this.CertSelected);
            // 
            // PfxIssuedToColumn
            // 
            this.PfxIssuedToColumn.Text = "Issued To";
            this.PfxIssuedToColumn.Width = 204;
            // 
            // PfxIssuedByColumn
            // 
            this.PfxIssuedByColumn.Text = "Issued By";
            this.PfxIssuedByColumn.Width = 204;
            // 
            // PfxExpirationColumn
            // 
            this.PfxExpirationColumn.Text = "Expiration Date";
            this.PfxExpirationColumn.Width = 150;
            // 
            // PfxFileGroup
            // 
            this.PfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PfxFileGroup.Controls.Add(this.ShowPasswordCheckBox);
            this.PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
            this.PfxFileGroup.Controls.Add(this.PfxPathText);
            this.PfxFileGroup.Controls.Add(this.PfxPasswordText);
            this.PfxFileGroup.Controls.Add(this.PfxOpenButton);
            this.PfxFileGroup.Controls.Add(this.PfxFileLocationLabel);
            this.PfxFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PfxFileGroup.Name = "PfxFileGroup";
            this.PfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PfxFileGroup.TabIndex = 0;
            this.PfxFileGroup.TabStop = false;
            this.PfxFileGroup.Text = "PFX File";
            // 
            // ShowPasswordCheckBox
            // 
            this.ShowPasswordCheckBox.AutoSize = true;
            this.ShowPasswordCheckBox.Location = new System.Drawing.Point(466, 49);
            this.ShowPasswordCheckBox.Name = "ShowPasswordCheckBox";
            this.ShowPasswordCheckBox.Size = new System.Drawing.Size(102, 17);
            this.ShowPasswordCheckBox.TabIndex = 5;
            this.ShowPasswordCheckBox.Text = "Show Password";
            this.ShowPasswordCheckBox.UseVisualStyleBackColor = true;
            this.ShowPasswordCheckBox.CheckedChanged += new EventHandler(cbPasswordShow_CheckedChanged);
            // 
            // PfxPasswordLabel
            // 
            this.PfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PfxPasswordLabel.Name = "PfxPasswordLabel";
            this.PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PfxPasswordLabel.TabIndex = 3;
            this.PfxPasswordLabel.Text = "Password (Optional):";
            // 
            // PfxPathText
            // 
            this.PfxPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PfxPathText.Location = new System.Drawing.Point(132, 18);
            this.PfxPathText.Name = "PfxPathText";            
            this.PfxPathText.Size = new System.Drawing.Size(328, 20);
            this.PfxPathText.TabIndex = 1;
            // 
            // PfxPasswordText
            // 
            this.PfxPasswordText.Location = new System.Drawing.Point(132, 47);
            this.PfxPasswordText.Name = "PfxPasswordText";
            this.PfxPasswordText.Size = new System.Drawing.Size(328, 20);
            this.PfxPasswordText.TabIndex = 4;
            this.PfxPasswordText.UseSystemPasswordChar = true;
            // 
            // PfxOpenButton
            // 
            this.PfxOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PfxOpenButton.Location = new System.Drawing.Point(466, 16);
            this.PfxOpenButton.Name = "PfxOpenButton";
            this.PfxOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PfxOpenButton.TabIndex = 2;
            this.PfxOpenButton.Text = "Open";
            this.PfxOpenButton.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // PfxFileLocationLabel
            // 
            this.PfxFileLocationLabel.Location = new System.Drawing.Point(6, 21);
            this.PfxFileLocationLabel.Name = "PfxFileLocationLabel";
            this.PfxFileLocationLabel.Size = new System.Drawing.Size(120, 13);
            this.PfxFileLocationLabel.TabIndex = 0;
            this.PfxFileLocationLabel.Text = "PFX File Location:";
            // 
            // PemFileTab
            // 
            this.PemFileTab.Controls.Add(this.PemFileGroup);
            this.PemFileTab.Controls.Add(this.PemKeyGroup);
            this.PemFileTab.Location = new System.Drawing.Point(4, 22);
            this.PemFileTab.Name = "PemFileTab";
            this.PemFileTab.Size = new System.Drawing.Size(580, 290);
            this.PemFileTab.TabIndex = 3;
            this.PemFileTab.Text = "PEM";
            // 
            // PemFileGroup
            // 
            this.PemFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
            this.PemFileGroup.Controls.Add(this.PemPasswordText);
            this.PemFileGroup.Controls.Add(this.PemFileLocationLabel);
            this.PemFileGroup.Controls.Add(this.PemOpenButton);
            this.PemFileGroup.Controls.Add(this.PemPathText);
            this.PemFileGroup.Controls.Add(this.PemBrowseButton);            
            this.PemFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PemFileGroup.Name = "PemFileGroup";
            this.PemFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PemFileGroup.TabIndex = 0;
            this.PemFileGroup.TabStop = false;
            this.PemFileGroup.Text = "PEM File";
            // 
            // PemPasswordLabel
            // 
            this.PemPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PemPasswordLabel.Name = "PemPasswordLabel";
            this.PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PemPasswordLabel.TabIndex = 3;
            this.PemPasswordLabel.Text = "Password (Optional):";
            // 
            // PemPasswordText
            // 
            this.PemPasswordText.Location = new System.Drawing.Point(132, 47);
            this.PemPasswordText.Name = "PemPasswordText";
            this.PemPasswordText.Size = new System.Drawing.Size(200, 20);
            this.PemPasswordText.TabIndex = 4;
            this.PemPasswordText.UseSystemPasswordChar = true;
            // 
            // PemFileLocationLabel
            // 
            this.PemFileLocationLabel.Location = new System.Drawing.Point(6, 21);
            this.PemFileLocationLabel.Name = "PemFileLocationLabel";
            this.PemFileLocationLabel.Size = new System.Drawing.Size(120, 13);
            this.PemFileLocationLabel.TabIndex = 0;
            this.PemFileLocationLabel.Text = "PEM File Location:";
            // 
            // PemOpenButton
            // 
            this.PemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PemOpenButton.Name = "bPEMOpen";
            this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PemOpenButton.TabIndex = 5;
            this.PemOpenButton.Text = "Open";
            this.PemOpenButton.Click += new System.EventHandler(this.buttonPEMOpen_Click);
            // 
            // PemPathText
            // 
            this.PemPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PemPathText.Location = new System.Drawing.Point(132, 18);
            this.PemPathText.Name = "PemPathText";            
            this.PemPathText.Size = new System.Drawing.Size(355, 20);
            this.PemPathText.TabIndex = 1;
            // 
            // PemBrowseButton
            // 
            this.PemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PemBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PemBrowseButton.Name = "bPEMBrowse";
            this.PemBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PemBrowseButton.TabIndex = 2;
            this.PemBrowseButton.Text = "Browse...";
            this.PemBrowseButton.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // PemKeyGroup
            // 
            this.PemKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PemKeyGroup.Controls.Add(this.PemKeyText);
            this.PemKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.PemKeyGroup.Name = "PemKeyGroup";
            this.PemKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.PemKeyGroup.TabIndex = 1;
            this.PemKeyGroup.TabStop = false;
            this.PemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PemKeyText
            // 
            this.PemKeyText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PemKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);
            this.PemKeyText.Location = new System.Drawing.Point(6, 19);
            this.PemKeyText.Multiline = true;
            this.PemKeyText.Name = "PemKeyText";
            this.PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PemKeyText.Size = new System.Drawing.Size(562, 179);
            this.PemKeyText.TabIndex = 0;
            // 
            // PpkFileTab
            // 
            this.PpkFileTab.Controls.Add(this.PpkFileGroup);
            this.PpkFileTab.Controls.Add(this.PpkKeyGroup);
            this.PpkFileTab.Location = new System.Drawing.Point(4, 22);
            this.PpkFileTab.Name = "PpkFileTab";
            this.PpkFileTab.Size = new System.Drawing.Size(580, 290);
            this.PpkFileTab.TabIndex = 3;
            this.PpkFileTab.Text = "PPK";
            // 
            // PpkFileGroup
            // 
            this.PpkFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
            this.PpkFileGroup.Controls.Add(this.PpkPasswordText);
            this.PpkFileGroup.Controls.Add(this.PpkFileLocationLabel);
            this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
            this.PpkFileGroup.Controls.Add(this.PpkPathText);
            this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
            this.PpkFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PpkFileGroup.Name = "PpkFileGroup";
            this.PpkFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PpkFileGroup.TabIndex = 0;
            this.PpkFileGroup.TabStop = false;
            this.PpkFileGroup.Text = "PPK File";
            // 
            // PpkPasswordLabel
            // 
            this.PpkPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PpkPasswordLabel.Name = "PpkPasswordLabel";
            this.PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PpkPasswordLabel.TabIndex = 3;
            this.PpkPasswordLabel.Text = "Password (Optional):";
            // 
            // PpkPasswordText
            // 
            this.PpkPasswordText.Location = new System.Drawing.Point(132, 47);
            this.PpkPasswordText.Name = "PpkPasswordText";
            this.PpkPasswordText.Size = new System.Drawing.Size(200, 20);
            this.PpkPasswordText.TabIndex = 4;
            this.PpkPasswordText.UseSystemPasswordChar = true;
            // 
            // PpkFileLocationLabel
            // 
            this.PpkFileLocationLabel.Location = new System.Drawing.Point(6, 21);
            this.PpkFileLocationLabel.Name = "PpkFileLocationLabel";
            this.PpkFileLocationLabel.Size = new System.Drawing.Size(120, 13);
            this.PpkFileLocationLabel.TabIndex = 0;
            this.PpkFileLocationLabel.Text = "PPK File Location:";
            // 
            // PpkOpenButton
            // 
            this.PpkOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PpkOpenButton.Name = "bPPKOpen";
            this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PpkOpenButton.TabIndex = 5;
            this.PpkOpenButton.Text = "Open";
            this.PpkOpenButton.Click += new System.EventHandler(this.buttonPEMOpen_Click);
            // 
            // PpkPathText
            // 
            this.PpkPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PpkPathText.Location = new System.Drawing.Point(132, 18);
            this.PpkPathText.Name = "PpkPathText";            
            this.PpkPathText.Size = new System.Drawing.Size(355, 20);
            this.PpkPathText.TabIndex = 1;
            // 
            // PpkBrowseButton
            // 
            this.PpkBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PpkBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PpkBrowseButton.Name = "bPPKBrowse";
            this.PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PpkBrowseButton.TabIndex = 2;
            this.PpkBrowseButton.Text = "Browse...";
            this.PpkBrowseButton.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // PpkKeyGroup
            // 
            this.PpkKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PpkKeyGroup.Controls.Add(this.PpkKeyText);
            this.PpkKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.PpkKeyGroup.Name = "PpkKeyGroup";
            this.PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.PpkKeyGroup.TabIndex = 1;
            this.PpkKeyGroup.TabStop = false;
            this.PpkKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PpkKeyText
            // 
            this.PpkKeyText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PpkKeyText.Font = new System.Drawing.Font("Courier New", 8.25f);
            this.PpkKeyText.Location = new System.Drawing.Point(6, 19);
            this.PpkKeyText.Multiline = true;
            this.PpkKeyText.Name = "PpkKeyText";
            this.PpkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PpkKeyText.Size = new System.Drawing.Size(562, 179);
            this.PpkKeyText.TabIndex = 0;
            // 
            // PublicKeyTab
            // 
            this.PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
            this.PublicKeyTab.Controls.Add(this.PublicKeyGroup);
            this.PublicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.PublicKeyTab.Name = "PublicKeyTab";
            this.PublicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.PublicKeyTab.TabIndex = 4;
            this.PublicKeyTab.Text = "Public Key / Certificate";
            // 
            // PublicKeyDataGroup
            // 
            this.PublicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PublicKeyDataGroup.Controls.Add(this.PublicKeyDataText);
            this.PublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.PublicKeyDataGroup.Name = "PublicKeyDataGroup";
            this.PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.PublicKeyDataGroup.TabIndex = 1;
            this.PublicKeyDataGroup.TabStop = false;
            this.PublicKeyDataGroup.Text = "Public Key Data";
            // 
            // PublicKeyDataText
            // 
            this.PublicKeyDataText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.PublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.PublicKeyDataText.Location = new System.Drawing.Point(6, 19);
            this.PublicKeyDataText.Multiline = true;
            this.PublicKeyDataText.Name = "PublicKeyDataText";
            this.PublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PublicKeyDataText.Size = new System.Drawing.Size(562, 207);
            this.PublicKeyDataText.TabIndex = 0;
            this.PublicKeyDataText.ModifiedChanged += new EventHandler(this.txtKeyData_ModifiedChanged);
            // 
            // PublicKeyGroup
            // 
            this.PublicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PublicKeyGroup.Controls.Add(this.PublicKeyOpenButton);
            this.PublicKeyGroup.Controls.Add(this.PublicKeyPathText);
            this.PublicKeyGroup.Controls.Add(this.PublicKeyBrowseButton);
            this.PublicKeyGroup.Location = new System.Drawing.Point(3, 3);
            this.PublicKeyGroup.Name = "PublicKeyGroup";
            this.PublicKeyGroup.Size = new System.Drawing.Size(574, 46);
            this.PublicKeyGroup.TabIndex = 0;
            this.PublicKeyGroup.TabStop = false;
            this.PublicKeyGroup.Text = "Public Key";
            // 
            // PublicKeyOpenButton
            // 
            this.PublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
            this.PublicKeyOpenButton.Name = "PublicKeyOpenButton";
            this.PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PublicKeyOpenButton.TabIndex = 2;
            this.PublicKeyOpenButton.Text = "Open";
            this.PublicKeyOpenButton.Click += new System.EventHandler(this.buttonPEMOpen_Click);
            // 
            // PublicKeyPathText
            // 
            this.PublicKeyPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | (System.Windows.Forms.AnchorStyles.Right));
            this.PublicKeyPathText.Location = new System.Drawing.Point(6, 19);
            this.PublicKeyPathText.Name = "PublicKeyPathText";
            this.PublicKeyPathText.Size = new System.Drawing.Size(400, 20);
            this.PublicKeyPathText.TabIndex = 0;
            // 
            // PublicKeyBrowseButton
            // 
            this.PublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
            this.PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
            this.PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PublicKeyBrowseButton.TabIndex = 1;
            this.PublicKeyBrowseButton.Text = "Browse...";
            this.PublicKeyBrowseButton.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // SshPublicKeyTab
            // 
            this.SshPublicKeyTab.Controls.Add(this.SshPublicKeyGroup);
            this.SshPublicKeyTab.Controls.Add(this.SshPublicKeyDataGroup);
            this.SshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.SshPublicKeyTab.Name = "SshPublicKeyTab";
            this.SshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.SshPublicKeyTab.TabIndex = 5;
            this.SshPublicKeyTab.Text = "SSH Public Key";
            // 
            // SshPublicKeyDataGroup
            // 
            this.SshPublicKeyDataGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.SshPublicKeyDataGroup.Controls.Add(this.SshPublicKeyDataText);
            this.SshPublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.SshPublicKeyDataGroup.Name = "SshPublicKeyDataGroup";
            this.SshPublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.SshPublicKeyDataGroup.TabIndex = 1;
            this.SshPublicKeyDataGroup.TabStop = false;
            this.SshPublicKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // SshPublicKeyDataText
            // 
            this.SshPublicKeyDataText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.SshPublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.SshPublicKeyDataText.Location = new System.Drawing.Point(6, 19);
            this.SshPublicKeyDataText.Multiline = true;
            this.SshPublicKeyDataText.Name = "SshPublicKeyDataText";
            this.SshPublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.SshPublicKeyDataText.Size = new System.Drawing.Size(562, 207);
            this.SshPublicKeyDataText.TabIndex = 0;
            this.SshPublicKeyDataText.ModifiedChanged += new EventHandler(this.txtSSHKey_ModifiedChanged);
            // 
            // SshPublicKeyGroup
            // 
            this.SshPublicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right));
            this.SshPublicKeyGroup.Controls.Add(this.SshPublicKeyOpenButton);
            this.SshPublicKeyGroup.Controls.Add(this.SshPublicKeyPathText);
            this.SshPublicKeyGroup.Controls.Add(this.SshPublicKeyBrowseButton);
            this.SshPublicKeyGroup.Location = new System.Drawing.Point(3, 3);
            this.SshPublicKeyGroup.Name = "SshPublicKeyGroup";
            this.SshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
            this.SshPublicKeyGroup.TabIndex = 0;
            this.SshPublicKeyGroup.TabStop = false;
            this.SshPublicKeyGroup.Text = "SSH Public Key";
            // 
            // SshPublicKeyOpenButton
            // 
            this.SshPublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.SshPublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
            this.SshPublicKeyOpenButton.Name = "SshPublicKeyOpenButton";
            this.SshPublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.SshPublicKeyOpenButton.TabIndex = 2;
            this.SshPublicKeyOpenButton.Text = "Open";
            this.SshPublicKeyOpenButton.Click += new System.EventHandler(this.buttonPEMOpen_Click);
            // 
            // SshPublicKeyPathText
            // 
            this.SshPublicKeyPathText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | (System.Windows.Forms.AnchorStyles.Right));
            this.SshPublicKeyPathText.Location = new System.Drawing.Point(6, 19);
            this.SshPublicKeyPathText.Name = "SshPublicKeyPathText";
            this.SshPublicKeyPathText.Size = new System.Drawing.Size(400, 20);
            this.SshPublicKeyPathText.TabIndex = 0;
            // 
            // SshPublicKeyBrowseButton
            // 
            this.SshPublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.SshPublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
            this.SshPublicKeyBrowseButton.Name = "SshPublicKeyBrowseButton";
            this.SshPublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.SshPublicKeyBrowseButton.TabIndex = 1;
            this.SshPublicKeyBrowseButton.Text = "Browse...";
            this.SshPublicKeyBrowseButton.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // CertificateSelectorForm
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.MainTabs);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select a Public Key or Certificate";
            this.MainTabs.ResumeLayout(false);
            this.UserStoreTab.ResumeLayout(false);
            this.UserAccountGroup.ResumeLayout(false);
            this.UserCertificatesGroup.ResumeLayout(false);
            this.UserStoreGroup.ResumeLayout(false);
            this.SystemStoreTab.ResumeLayout(false);
            this.SystemCertificatesGroup.ResumeLayout(false);
            this.SystemStoreGroup.ResumeLayout(false);
            this.PfxFileTab.ResumeLayout(false);
            this.PfxCertificatesGroup.ResumeLayout(false);
            this.PfxFileGroup.ResumeLayout(false);
            this.PfxFileGroup.PerformLayout();
            this.PemFileTab.ResumeLayout(false);
            this.PemFileGroup.ResumeLayout(false);
            this.PemFileGroup.PerformLayout();
            this.PemKeyGroup.ResumeLayout(false);
            this.PemKeyGroup.PerformLayout();
            this.PpkFileTab.ResumeLayout(false);
            this.PpkFileGroup.ResumeLayout(false);
            this.PpkFileGroup.PerformLayout();
            this.PpkKeyGroup.ResumeLayout(false);
            this.PpkKeyGroup.PerformLayout();
            this.PublicKeyTab.ResumeLayout(false);
            this.PublicKeyDataGroup.ResumeLayout(false);
            this.PublicKeyDataGroup.PerformLayout();
            this.PublicKeyGroup.ResumeLayout(false);
            this.PublicKeyGroup.PerformLayout();
            this.SshPublicKeyTab.ResumeLayout(false);
            this.SshPublicKeyDataGroup.ResumeLayout(false);
            this.SshPublicKeyDataGroup.PerformLayout();
            this.SshPublicKeyGroup.ResumeLayout(false);
            this.SshPublicKeyGroup.PerformLayout();
            this.ResumeLayout(false);
        }
		#region Utility Methods

		/// <summary>
		/// Drops the choice on every list tab. The PEM, PPK and key text fields keep their
		/// contents, and the OK button's state is left unchanged.
		/// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
            SystemCertList.SelectedItems.Clear();
            UserCertList.SelectedItems.Clear();
            PfxCertList.SelectedItems.Clear();
            selectedCert = null;
            ClearButton.Enabled = false;
		}

        /// <summary>
        /// Runs on every tab change. It disables OK until something is picked on the new tab and
        /// re-enumerates store names for the two store tabs; file and key tabs keep their fields.
        /// </summary>
        private void UpdateStates(object sender, System.EventArgs e)
        {
            // prevents firing during design time
            if (DesignMode) 
                return;

            OkButton.Enabled = false;

            if (MainTabs.SelectedTab == SystemStoreTab) 
            {
                UpdateStoreNameList(1, SystemStoreCombo);
            } 
            else if (MainTabs.SelectedTab == UserStoreTab) 
            {
                UpdateUserStatus();
            }
            
        }

		void ICertificateSink.Status(byte[] certificate, string subject, string issuer, string issuerStore, int depth, int type) {}

		/// <summary>
		/// Builds each entry from certStore's current location, store name and password, so
		/// LoadWinStoreCerts must set those before EnumCerts triggers these callbacks.
		/// </summary>
		void ICertificateSink.CertChainEntry(byte[] certificate, string subject, string issuer, string issuerStore, bool verified) 
		{
			if (!bPrivKeyOnly || verified) 
				certs.Add(new CertificateData(certStore.CertLocation, certStore.StoreName, certStore.Password, subject));
		}

		void ICertificateSink.Certificate(string subject, int validFrom, string issuer, int validTo) {}
		void ICertificateSink.SecurityError(int reason, string text) {}

		void ICertificateSink.Message(string message) 
		{
			results.Add(message);
		}

		protected CertificateData GetSelectedEntry()
		{
			return this.selectedCert;
		}

		/// <summary>
		/// Restores a previously chosen entry: the first switch picks the tab for its StoreType (a
		/// null entry falls back to System Store), UpdateStates reloads that tab's store list, and
		/// the second switch refills fields and reselects the entry. An unlisted StoreType changes
		/// nothing, and any exception is shown in a message box.
		/// </summary>
		protected void ShowSelectedEntry(CertificateData value)
		{
			try
			{
				if (value != null)  
                {
					switch (value.StoreType) 
					{
						case 0: MainTabs.SelectedTab = UserStoreTab; break;
						case 1: MainTabs.SelectedTab = SystemStoreTab; break;
						case 2: MainTabs.SelectedTab = PfxFileTab; break;
						case 6: MainTabs.SelectedTab = PemFileTab; break;
						case 14: MainTabs.SelectedTab = PpkFileTab; break;
						case 8:
						case 9: MainTabs.SelectedTab = PublicKeyTab; break;
						case 10:
						case 13: MainTabs.SelectedTab = SshPublicKeyTab; break;
					}
				} 
                else
				{
					MainTabs.SelectedTab = SystemStoreTab;
				}

				UpdateStates(null, null);

				if (value != null) 
                {
					switch (value.StoreType) 
					{
						case 0: ShowStoreCert(UserCertList, value); break;
						case 1: ShowStoreCert(SystemCertList, value); break;
						// For PFX entries the file path is kept in HashHex, so the file is
						// reopened with the saved password and its list rebuilt before the entry
						// is reselected by subject.
						case 2: 
							PfxPathText.Text = HttpHelper.HexDecode(value.HashHex);
							PfxPasswordText.Text = value.Password;
							LoadWinStoreCerts(2, PfxPathText.Text, PfxPasswordText.Text);
							RefreshStoreCertsList(PfxCertList);
							ShowStoreCert(PfxCertList, value);
							break;
						case 6: PopulatePEMFields(value); break;
						case 14: PopulatePPKFields(value); break;
						case 8:
						case 9: PopulatePubCertTab(value); break;
						case 10:
						case 13: PopulateSSHKeyTab(value); break;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void UpdateUserStatus() 
        {
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;

			if (domain.Length > 0) CurrentUserLabel.Text = domain + "\\" + user;
			else CurrentUserLabel.Text = user;

            UpdateStoreNameList(0, UserStoreCombo);
		}
		
		/// <summary>
		/// Store type 0 lists user stores and 1 lists system stores; any other value enumerates
		/// nothing and leaves the combo empty.
		/// </summary>
		private void UpdateStoreNameList(int certStoreType, ComboBox cboStoreNames) 
		{
			results.Clear();
			cboStoreNames.Items.Clear();

			certStore.CertLocation = certStoreType;

			if (certStoreType == 0) // user
				certStore.EnumCertStores();
			else if (certStoreType == 1) // system
				certStore.EnumLocationStores();

			foreach (string storeName in results)
			{
				cboStoreNames.Items.Add(storeName);
			}

			// Because the items were just cleared, choosing index 0 raises SelectedIndexChanged,
			// which loads and lists the first store's certificates.
			if (cboStoreNames.Items.Count > 0)
			{
				cboStoreNames.SelectedIndex = 0;
			}

			results.Clear();
		}
		
		/// <summary>
		/// Only records the location, password and encoded store name on certStore; nothing is read
		/// until RefreshStoreCertsList calls EnumCerts.
		/// </summary>
		private void LoadWinStoreCerts(int certStoreType, string storeName, string keyValue)
		{
			certStore.CertLocation = certStoreType;
			certStore.Password = keyValue;
			certStore.StoreName = HttpHelper.HexEncode(storeName);		
		}

		private void cboSysStore_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            LoadWinStoreCerts(1, (string)((ComboBox)sender).SelectedItem, ""); // system
			RefreshStoreCertsList(SystemCertList);
		}

		private void cboUserStore_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            LoadWinStoreCerts(0, (string)((ComboBox)sender).SelectedItem, ""); // user
			RefreshStoreCertsList(UserCertList);
		}

		/// <summary>
		/// Rebuilds a list from one EnumCerts pass: each entry becomes a row of subject, issuer and
		/// formatted expiry, with the CertificateData kept in Tag for selection. The first row is
		/// then preselected, which also enables OK.
		/// </summary>
		private void RefreshStoreCertsList(ListView lstCerts)
		{
			lstCerts.Items.Clear();
            lstCerts.Focus();     
			
			certs.Clear();
			certStore.EnumCerts();

			foreach(CertificateData certCurrent in certs)
			{ 
				ListViewItem li = new ListViewItem();
				li.Text = certCurrent.Subject;
				li.SubItems.Add(certCurrent.Issuer);
                li.SubItems.Add(FormatXsdDate(certCurrent.ValidTo));
                li.Tag = certCurrent;				
				lstCerts.Items.Add(li);				
			}

			certs.Clear();			
			
			if (lstCerts.Items.Count > 0) 
				ShowStoreCert(lstCerts, (CertificateData)lstCerts.Items[0].Tag);
		}

		/// <summary>
		/// Handles clicks on all three certificate lists. It ignores clicks that leave no row
		/// selected, and passes the chosen entry to certStore.SelectCert.
		/// </summary>
		private void CertSelected(object sender, System.EventArgs e) 
		{
			ListView lstView = sender as ListView;
			if (lstView == null || lstView.SelectedItems.Count <= 0) return;
			
			selectedCert = (CertificateData)lstView.SelectedItems[0].Tag;
			certStore.SelectCert(selectedCert);
			
            // show or hide buttons

			ClearButton.Enabled = OkButton.Enabled = true;		
			
		}

		/// <summary>
		/// Matches by subject using HttpHelper.AreEqual. Every matching row is selected, and
		/// selectedCert ends up as the last match; if none match, the selection stays cleared and
		/// selectedCert is unchanged.
		/// </summary>
		private void ShowStoreCert(ListView lstView, CertificateData ci)  
        {
            //select the cert in the list if possible.
            lstView.SelectedItems.Clear();
            lstView.Focus();
            foreach (ListViewItem li in lstView.Items)
            {
                CertificateData liCert = (CertificateData)li.Tag;
                if (HttpHelper.AreEqual(ci.Subject, liCert.Subject))
                {
                    li.Selected = true;
                    li.Focused = true;
                    selectedCert = liCert;
                    ClearButton.Enabled = OkButton.Enabled = true;
                }
            }
		}

		/// <summary>
		/// Shared by all browse buttons and PfxOpenButton, which browses and then loads at once; if
		/// loading throws for any reason, the user is prompted for a PFX password instead.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if (sender == PfxOpenButton)
			{
				if (LookupPFXFile(PfxPathText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
				{
					try 
					{
						LoadWinStoreCerts(2, PfxPathText.Text, PfxPasswordText.Text);
						RefreshStoreCertsList(PfxCertList);
					} 
					catch (Exception) 
					{
						handlePFXBrowse();
					}
				}
			}
			else if (sender == PublicKeyBrowseButton)
			{
				LookupPFXFile(PublicKeyPathText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == SshPublicKeyBrowseButton)
			{
				LookupPFXFile(SshPublicKeyPathText, "SSH Public Key Files (*)|*");
			}
            else if (sender == PpkBrowseButton)
            {
                LookupPFXFile(PpkPathText, "PuTTY Private Key Files (*.ppk)|*.ppk");
            }      
			else if (bPrivKeyOnly)
			{
                // The PEM browse button reaches this branch because it matches none of the earlier
                // senders.
                LookupPFXFile(PemPathText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
                LookupPFXFile(PemPathText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		/// <summary>
		/// Keeps prompting until a password loads the file, or until the user cancels; bRetry true
		/// means a load succeeded. On success the working password is copied back into the password
		/// box so the next reload uses it.
		/// </summary>
		private void handlePFXBrowse()
		{
			PasswordPromptForm showDlg = new PasswordPromptForm();
			bool bRetry = false;

			do 
			{
				try 
				{
					DialogResult dlgResult = showDlg.ShowDialog(this);
                    if (DialogResult.OK == dlgResult)
                    {
                        LoadWinStoreCerts(2, PfxPathText.Text, showDlg.Password);
                        RefreshStoreCertsList(PfxCertList);
                        bRetry = true;

                    }
                    else
                    {
                        break;
                    }
				} 
				catch 
				{
					bRetry = false;
				}
			} while(bRetry == false);

            if (bRetry)
                PfxPasswordText.Text = showDlg.Password;

            showDlg.Dispose();
		}

		/// <summary>
		/// Always adds an "All Files" choice to the filter, and writes the picked path into the
		/// given box only when the dialog returns OK.
		/// </summary>
		private bool LookupPFXFile(TextBox tb, string filter)
		{
			FileOpenDialog.Filter = filter + "|All Files (*.*)|*.*";
			DialogResult dr = FileOpenDialog.ShowDialog();
			if(dr == DialogResult.OK)
			{
				tb.Text = FileOpenDialog.FileName;
				return true;
			}
			return false;
		}

        /// <summary>
        /// Shows the private key and, if one was decoded, the public key on a following line. It
        /// selects the entry even when both keys are empty.
        /// </summary>
        private void PopulatePEMFields(CertificateData ci)
        {
            PemPathText.Text = HttpHelper.HexDecode(ci.HashHex);
            PemPasswordText.Text = ci.Password;

            PemKeyText.Text = ci.PrivKey;
            string pubKey = HttpHelper.HexDecode(ci.PubKey);
            if (pubKey.Length > 0)
            {
                PemKeyText.Text += "\r\n" + pubKey;
            }
            selectedCert = ci;
            ClearButton.Enabled = OkButton.Enabled = true;
        }

        private void PopulatePPKFields(CertificateData ci)
        {
            PpkPathText.Text = HttpHelper.HexDecode(ci.HashHex);
            PpkPasswordText.Text = ci.Password;

            PpkKeyText.Text = ci.PrivKey;
            string pubKey = HttpHelper.HexDecode(ci.PubKey);
            if (pubKey.Length > 0)
            {
                PpkKeyText.Text += "\r\n" + pubKey;
            }
            selectedCert = ci;
            ClearButton.Enabled = OkButton.Enabled = true;
        }

        /// <summary>
        /// Reacts only to user edits, meaning Modified is true. An empty box clears the selection,
        /// and any other text is parsed into a new entry whose errors are shown rather than thrown.
        /// </summary>
        private void txtKeyData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if (!PublicKeyDataText.Modified) return;

			try
			{
				string keyData = PublicKeyDataText.Text;

				if (keyData.Length == 0)
				{
					PopulatePubCertTab(null);
				}
				else
				{
					PopulatePubCertTab(new CertificateData(HttpHelper.HexEncode(keyData)));
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// For StoreType 8 the path and key text come from the entry; for any other type the path
		/// is blanked and the text comes from HashHex. A null entry disables OK and Clear.
		/// </summary>
		private void PopulatePubCertTab(CertificateData ci)
		{
			if (ci != null)
			{
				if (ci.StoreType == 8)
				{
					PublicKeyPathText.Text = HttpHelper.HexDecode(ci.HashHex);
					PublicKeyDataText.Text = HttpHelper.HexDecode(ci.PubKey);
				}
				else
				{
					PublicKeyPathText.Text = "";
					PublicKeyDataText.Text = HttpHelper.HexDecode(ci.HashHex);
				}

				ClearButton.Enabled = OkButton.Enabled = true;
			}
			else
			{
				ClearButton.Enabled = OkButton.Enabled = false;
			}

			// Resetting Modified lets the next user edit flip it back to true and raise
			// ModifiedChanged again.
			PublicKeyDataText.Modified = false;
			selectedCert = ci;
		}

		private void txtSSHKey_ModifiedChanged(object sender, EventArgs e)
		{
			if (!SshPublicKeyDataText.Modified) return;

			try
			{
				string keyData = SshPublicKeyDataText.Text;

				if (keyData.Length == 0)
				{
					PopulateSSHKeyTab(null);
				}
				else
				{
					// Pasted SSH text is built as type 10 with an empty password, while a file
					// opened with SshPublicKeyOpenButton is built as type 13; ShowSelectedEntry
					// sends both types to this tab.
					PopulateSSHKeyTab(new CertificateData(10, HttpHelper.HexEncode(keyData), "", "*"));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void PopulateSSHKeyTab(CertificateData ci)
		{
			if (ci != null)
			{
				SshPublicKeyDataText.Text = HttpHelper.HexDecode(ci.PubKey);

				ClearButton.Enabled = OkButton.Enabled = true;
			}
			else
			{
				ClearButton.Enabled = OkButton.Enabled = false;
			}

			SshPublicKeyDataText.Modified = false;
			selectedCert = ci;
		}

		/// <summary>
		/// Builds an entry from the path and password boxes of whichever Open button was clicked
		/// and fills that tab. Parse or file errors appear in a message box, and the previous
		/// selection is kept.
		/// </summary>
		private void buttonPEMOpen_Click(object sender, System.EventArgs e)
		{
			try 
			{
				if (sender == PemOpenButton)
				{
					PopulatePEMFields(new CertificateData(6, PemPathText.Text, PemPasswordText.Text, "*"));
				}
                else if (sender == PpkOpenButton)
                {
                    PopulatePPKFields(new CertificateData(14, PpkPathText.Text, PpkPasswordText.Text, "*"));
                }
				else if (sender == PublicKeyOpenButton)
				{
					PopulatePubCertTab(new CertificateData(PublicKeyPathText.Text));
				}
				else if (sender == SshPublicKeyOpenButton)
				{
					PopulateSSHKeyTab(new CertificateData(13, SshPublicKeyPathText.Text, "", "*"));
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// On OK, the new credentials are stored and the user store list is rebuilt under them.
		/// </summary>
		private void buttonChangeUser_Click(object sender, System.EventArgs e)
		{
			try 
			{
				UserChangeForm locMgr = new UserChangeForm();
				locMgr.ResourceManager = GetResources();

				if (locMgr.ShowDialog(this) == DialogResult.OK)
				{
					certMgr.SetUserInfo(locMgr.UserName, locMgr.Password);
					UpdateUserStatus();
				}
			} 
			catch(Exception ex) 
			{
				// Any failure, including one from the dialog itself, resets the user token before
				// the error is shown.
				certMgr.ResetUserToken();
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Affects only the PFX password box; the PEM and PPK password boxes stay masked.
		/// </summary>
		private void cbPasswordShow_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == ShowPasswordCheckBox)
			{
				PfxPasswordText.UseSystemPasswordChar = !ShowPasswordCheckBox.Checked;
			}
		}

		/// <summary>
		/// Hands this form's resource manager to UserChangeForm in buttonChangeUser_Click.
		/// </summary>
		public System.Resources.ResourceManager GetResources()
		{
			return this.resourceManager;
		}

		#endregion
	}
}
