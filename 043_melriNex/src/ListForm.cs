using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace melriNex
{
    /// <summary>
    /// The add-on's list windows (opened from its menus): one grid filled on load with the rows of
    /// the window's query, read through the add-on's company database connection.
    /// </summary>
    public abstract class ListForm : Form
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected SAPbouiCOM.Application sboApplication;
        protected string connectionString;

        protected ListForm(string name, string title)
        {
            this.InitializeComponent();
            this.Name = name;
            this.Text = title;
        }

        /// <summary>
        /// The query whose rows the grid shows.
        /// </summary>
        protected abstract string Query { get; }

        private void ListForm_Load(object sender, EventArgs e)
        {
            try
            {
                DataTable rows = new DataTable();
                using (SqlConnection connection = new SqlConnection(this.connectionString))
                using (SqlDataAdapter adapter = new SqlDataAdapter(this.Query, connection))
                {
                    adapter.Fill(rows);
                }
                this.grdList.DataSource = rows;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, this.Text + " Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.DataGridView grdList;
        private System.Windows.Forms.Button btnClose;

        private void InitializeComponent()
        {
            this.grdList = new System.Windows.Forms.DataGridView();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdList)).BeginInit();
            this.SuspendLayout();
            // 
            // grdList
            // 
            this.grdList.AllowUserToAddRows = false;
            this.grdList.AllowUserToDeleteRows = false;
            this.grdList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grdList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grdList.Location = new System.Drawing.Point(12, 12);
            this.grdList.Name = "grdList";
            this.grdList.ReadOnly = true;
            this.grdList.Size = new System.Drawing.Size(660, 400);
            this.grdList.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(597, 422);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ListForm
            // 
            this.ClientSize = new System.Drawing.Size(684, 457);
            this.Controls.Add(this.grdList);
            this.Controls.Add(this.btnClose);
            this.Load += new System.EventHandler(this.ListForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdList)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
