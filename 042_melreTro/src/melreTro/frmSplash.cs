using System.Drawing;
using System.Windows.Forms;

namespace melreTro
{
    /// <summary>
    /// Splash window shown on its own thread while the add-on starts; it is never closed, the
    /// thread showing it is aborted once start-up ends.
    /// </summary>
    public class frmSplash : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox picCompany;
        private System.Windows.Forms.Label lblAddOnName;
        private System.Windows.Forms.Label lblWaitMessage;
        private System.ComponentModel.IContainer components = null;

        public frmSplash()
        {
            InitializeComponent();
        }

        public void SetAddOnName(string addOnName)
        {
            this.lblAddOnName.Text = addOnName;
        }

        public void SetImage(Image image, PictureBoxSizeMode sizeMode)
        {
            this.picCompany.SizeMode = sizeMode;
            this.picCompany.Image = image;
        }

        public void SetWaitMessage(string message)
        {
            this.lblWaitMessage.Text = message;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.picCompany = new System.Windows.Forms.PictureBox();
            this.lblAddOnName = new System.Windows.Forms.Label();
            this.lblWaitMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picCompany)).BeginInit();
            this.SuspendLayout();
            // 
            // picCompany
            // 
            this.picCompany.Location = new System.Drawing.Point(12, 12);
            this.picCompany.Name = "picCompany";
            this.picCompany.Size = new System.Drawing.Size(336, 120);
            this.picCompany.TabStop = false;
            // 
            // lblAddOnName
            // 
            this.lblAddOnName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAddOnName.Location = new System.Drawing.Point(12, 140);
            this.lblAddOnName.Name = "lblAddOnName";
            this.lblAddOnName.Size = new System.Drawing.Size(336, 28);
            this.lblAddOnName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblWaitMessage
            // 
            this.lblWaitMessage.Location = new System.Drawing.Point(12, 172);
            this.lblWaitMessage.Name = "lblWaitMessage";
            this.lblWaitMessage.Size = new System.Drawing.Size(336, 20);
            this.lblWaitMessage.Text = "Loading...";
            this.lblWaitMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmSplash
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(360, 204);
            this.Controls.Add(this.picCompany);
            this.Controls.Add(this.lblAddOnName);
            this.Controls.Add(this.lblWaitMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSplash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSplash";
            ((System.ComponentModel.ISupportInitialize)(this.picCompany)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
