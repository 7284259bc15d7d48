/*
 * Collects customer and partner details in a dialog, packs them with a hardware key into a
 * LicenseInfo inside a LicenseContainer, and writes the container's XML to a folder the user
 * picks. The key arrives through a constructor, is kept in HardwareKey, and is copied into the
 * hidden txtWelnoTra box on Load. The generate handler later reads the key back from that box, not
 * from the property. Saving runs only after ValidateLicenseFields passes and a folder is chosen.
 * Errors are logged and shown in a message box rather than rethrown.
 */
using System;
using System.Windows.Forms;
using log4net;
using welnoTra.BLL;
using System.Xml;

namespace welnoTra.ServerManager.License
{
    public partial class LicenseRequest : Form
    {
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Carries the key from construction until Load puts it into the text box.
        /// </summary>
        protected string HardwareKey
        {
            get;
            set;
        }

        public LicenseRequest()
        {
        }

        /// <summary>
        /// Opened from the add-on (043) in the B1 client: the hardware key is the one the licence
        /// manager takes from the add-on's connection string (its server).
        /// </summary>
        public LicenseRequest(SAPbouiCOM.Application sboApplication, string connectionString)
            : this(new welnoTra.LicenseAPI.LicenseManager(connectionString, false).KeyManager.Key)
        {
        }

        public LicenseRequest(string hardwareKey)
        {
            try
            {
                // Set before InitializeComponent so the value is already there when Load fires.
                HardwareKey = hardwareKey;

                InitializeComponent();

                // Centres the form on the primary screen by halving the leftover space; for
                // example, a 1920-pixel-wide screen and a 371-pixel-wide form give X = (1920 -
                // 371) / 2 = 774.
                int screenWidth = Screen.PrimaryScreen.Bounds.Width;
                int screenHeight = Screen.PrimaryScreen.Bounds.Height;

                int locationX = screenWidth - this.Width;
                int locationY = screenHeight - this.Height;

                this.Location = new System.Drawing.Point(locationX / 2, locationY / 2);
            }
            catch (Exception ex)
            {
                // Construction errors are logged and shown here instead of thrown, so the caller
                // still gets a form object.
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "License Request Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LicenseRequest_Load(object sender, EventArgs e)
        {
            try
            {
                // The designer makes this box invisible, so the user cannot see or edit the key,
                // but it still travels to the file through this box.
                txtWelnoTra.Text = HardwareKey;

                // Restores a minimised window and brings the dialog to the front.
                this.WindowState = FormWindowState.Normal;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.Activate();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "License Request Data Load Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdGenerate_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateLicenseFields())
                {
                    // Cancelling the folder dialog leaves the form open and writes nothing.
                    if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                    {
                        LicenseContainer container = new LicenseContainer();
                        LicenseInfo license = new LicenseInfo();
                        XmlDocument xDoc = new XmlDocument();

                        try
                        {
                            license.Organization = txtName.Text;
                            license.ContactName = txtContactName.Text;
                            license.ContactEmail = txtContactMail.Text;
                            license.ContactPhone = txtContactPhone.Text;

                            license.PartnerName = txtPartnerName.Text;
                            license.PartnerContactName = txtPartnerContactName.Text;
                            license.PartnerContactEmail = txtPartnerContactEmail.Text;
                            license.PartnerContactPhone = txtPartnerContactPhone.Text;

                            license.welnoTraHardwareKey = txtWelnoTra.Text;

                            container.LicenseInfo = license;

                            xDoc = container.Serialize();
                            // The file is always named welnoTra.lic in the chosen folder, and
                            // XmlDocument.Save replaces any existing file with that name.
                            xDoc.Save(folderBrowserDialog1.SelectedPath + "\\welnoTra.lic");

                            MessageBox.Show(this, "The license request file was successfully saved to the selected folder", "License Request Generation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            // The dialog closes only after a successful save; on failure the inner
                            // catch keeps it open so the user can retry.
                            this.Close();
                        }
                        catch (Exception err)
                        {
                            log.Error(err);
                            MessageBox.Show(this, err.Message, "License Request Generation Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally
                        {
                            container = null;
                            license = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from validation or from the folder dialog itself.
                log.Error(ex);
                MessageBox.Show(this, ex.Message, "License Request Generation Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool ValidateLicenseFields()
        {
            // Every check runs even after one fails, so each missing field shows its own message;
            // empty company and partner names give two boxes before false is returned. Only these
            // three fields are required, and Trim makes whitespace-only input count as empty.
            bool isValid = true;

            //customer name
            if (txtName.Text.Trim() == string.Empty)
            {
                isValid = false;
                MessageBox.Show(this, "Company name is required!", "Validation Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //partner name
            if (txtPartnerName.Text.Trim() == string.Empty)
            {
                isValid = false;
                MessageBox.Show(this, "Partner name is required!", "Validation Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            //welnoTra
            if (txtWelnoTra.Text.Trim() == string.Empty)
            {
                // The key box is hidden, so an empty key cannot be corrected in this dialog.
                isValid = false;
                MessageBox.Show(this, "Hardware key is required!", "Validation Failed!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return isValid;
        }
    }
}
