using System.Windows.Forms;
using melreTro;

namespace melriNex.Forms
{
    /// <summary>
    /// Read-only window on one workflow message: its XML, indented, and the customer reference
    /// (PO) of the B1 document it concerns. Both are read from the detail form when the window is
    /// built, on the add-on's thread; the detail form then shows it on a thread of its own.
    /// </summary>
    public class ZEDS_WXML : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblPO;
        private System.Windows.Forms.TextBox txtPO;
        private System.Windows.Forms.TextBox txtXML;
        private System.Windows.Forms.Button btnClose;

        public ZEDS_WXML(ZEDS_MSGDETAILNV father, SAPbobsCOM.Company company, v33ParentSboAddOn addOn, string messageId)
        {
            InitializeComponent();
            this.Text = "Message " + messageId + " - XML";
            // The detail form's readers report their own errors and then give empty text.
            this.txtPO.Text = father.GetSPSPO();
            this.txtXML.Text = father.IndentXMLString(father.GetXML());
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblPO = new System.Windows.Forms.Label();
            this.txtPO = new System.Windows.Forms.TextBox();
            this.txtXML = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPO
            // 
            this.lblPO.Location = new System.Drawing.Point(12, 15);
            this.lblPO.Name = "lblPO";
            this.lblPO.Size = new System.Drawing.Size(80, 20);
            this.lblPO.Text = "Customer PO";
            // 
            // txtPO
            // 
            this.txtPO.Location = new System.Drawing.Point(98, 12);
            this.txtPO.Name = "txtPO";
            this.txtPO.ReadOnly = true;
            this.txtPO.Size = new System.Drawing.Size(200, 20);
            // 
            // txtXML
            // 
            this.txtXML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtXML.Font = new System.Drawing.Font("Courier New", 9F);
            this.txtXML.Location = new System.Drawing.Point(12, 44);
            this.txtXML.Multiline = true;
            this.txtXML.Name = "txtXML";
            this.txtXML.ReadOnly = true;
            this.txtXML.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtXML.Size = new System.Drawing.Size(760, 470);
            this.txtXML.WordWrap = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(672, 524);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 28);
            this.btnClose.Text = "Close";
            // 
            // ZEDS_WXML
            // 
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.lblPO);
            this.Controls.Add(this.txtPO);
            this.Controls.Add(this.txtXML);
            this.Controls.Add(this.btnClose);
            this.Name = "ZEDS_WXML";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
