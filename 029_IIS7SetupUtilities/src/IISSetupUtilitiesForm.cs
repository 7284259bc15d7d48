/*
 * A modal dialog that collects an IIS website and virtual directory choice into a shared
 * WebsiteData instance, then runs IIS7WebWorker with it. A caller seeds GlobalInstance and the
 * controls through DisplayDialog or DisplayDialogB1E2O, which then block in ShowDialog. On Load, a
 * background thread reads the sites through ServerManager and binds the combo boxes on the UI
 * thread via Invoke. Every control event funnels into ValidateControl, which enables OK only for a
 * complete, port-free choice. OK copies the control state into GlobalInstance and starts the
 * worker, whose completion closes the form.
 */
using System.Windows.Forms;
using System.Data;
using System;
using System.ComponentModel;
using IIS7SetupUtilities.Workers;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net;
using System.Net.Security;
using Microsoft.Web.Administration;
using Exception = System.Exception;
using System.Threading;
using System.Net.NetworkInformation;

namespace IIS7SetupUtilities
{
    public partial class IISSetupUtilitiesForm : Form
    {
        /// <summary>
        /// Settings shared by every handler: the dialog methods and do_load read it,
        /// btnContinue_Click fills it from the controls and hands it to IIS7WebWorker.
        /// </summary>
        WebsiteData GlobalInstance;
        private Thread loadThread;

        #region Constructor, Destructor
        public IISSetupUtilitiesForm()
        {
            
            //This controls the cross threading and avoids exceptions, Not recommended in general.
            
            Control.CheckForIllegalCrossThreadCalls = false;
            GlobalInstance = new WebsiteData("B1CustomerPortal");
            InitializeComponent();
            
        }
        /// <summary>
        /// Same as the default constructor, but also records where the web files live.
        /// </summary>
        public IISSetupUtilitiesForm(string webSiteDir)
        {
            //This controls the cross threading and avoids exceptions, Not recommended in general.
            
            Control.CheckForIllegalCrossThreadCalls = false;
            GlobalInstance = new WebsiteData("B1CustomerPortal");
            GlobalInstance.WebFilesLocation = webSiteDir;
            InitializeComponent();
            
        }
        public IISSetupUtilitiesForm(string webSiteDir, string AppPoolName, int numThreadsInAppPool, int periodicRestartMemory)
        {
            //This controls the cross threading and avoids exceptions, Not recommended in general.
            
            Control.CheckForIllegalCrossThreadCalls = false;
            // An empty name falls back to the fixed one, which is passed to WebsiteData and
            // written back to AppPoolName at the end; a null AppPoolName throws at the Length
            // check.
            if (AppPoolName.Length <= 0) AppPoolName = "B1CustomerPortal"; 
            GlobalInstance = new WebsiteData(AppPoolName);
            InitializeComponent();
            GlobalInstance.WebFilesLocation = webSiteDir;
            GlobalInstance.IISMaxProcesses = numThreadsInAppPool;
            GlobalInstance.IISPeriodicRestartMemory = periodicRestartMemory;
            this.GlobalInstance.AppPoolName = AppPoolName;
        }
        #endregion

        #region Public Methods - Open Dialog

        /// <summary>
        /// Copies the caller's settings into GlobalInstance, mirrors port, site name and the
        /// T&amp;M flag into their controls, and blocks in ShowDialog until the form closes.
        /// </summary>
        public DialogResult DisplayDialogB1E2O(string webSiteDir, int numThreadsInAppPool, int periodicRestartMemory, int portNum, string defaultPagename, string newSiteName, string regKeyLoc, Boolean isIntegrated, Boolean setupE2O)
        {
            GlobalInstance.WebFilesLocation = webSiteDir;
            GlobalInstance.IISMaxProcesses = numThreadsInAppPool;
            GlobalInstance.IISPeriodicRestartMemory = periodicRestartMemory;
            GlobalInstance.NewSitePort = portNum;
            GlobalInstance.DefaultPagename = defaultPagename;
            GlobalInstance.NewSiteName = newSiteName;
            GlobalInstance.RegLocation = regKeyLoc;
            GlobalInstance.IsIntegrated = isIntegrated;
            GlobalInstance.SetupE2O = setupE2O;
            // A portNum outside the designer range 1 to 65535 makes this setter throw
            // ArgumentOutOfRangeException; a value other than the current one fires ValueChanged
            // and so ValidateControl.
            nUDNewSitePort.Value = portNum;
            tbNewSiteName.Text = newSiteName;
            CB_SetupE2O.Checked = setupE2O;
            
            return this.ShowDialog();
        }

        /// <summary>
        /// Same seeding as DisplayDialogB1E2O, but it hides and clears the T&amp;M checkbox, forces
        /// SetupE2O to false and shrinks the layout to close the gap the checkbox leaves.
        /// </summary>
        public DialogResult DisplayDialog(string webSiteDir, int numThreadsInAppPool, int periodicRestartMemory, int portNum, string defaultPagename, string newSiteName, string regKeyLoc, Boolean isIntegrated)
        {
            GlobalInstance.WebFilesLocation = webSiteDir;
            GlobalInstance.IISMaxProcesses = numThreadsInAppPool;
            GlobalInstance.IISPeriodicRestartMemory = periodicRestartMemory;
            GlobalInstance.NewSitePort = portNum;
            GlobalInstance.DefaultPagename = defaultPagename;
            GlobalInstance.NewSiteName = newSiteName;
            GlobalInstance.RegLocation = regKeyLoc;
           
            GlobalInstance.IsIntegrated = isIntegrated;
            CB_SetupE2O.Visible = false;
            CB_SetupE2O.Checked = false;
            GlobalInstance.SetupE2O = false;
            // Move buttons down
            groupBox2.Size = new System.Drawing.Size( groupBox2.Size.Width  , groupBox2.Size.Height -20);
            // Each call lifts these controls by another 20 pixels, so the shift accumulates if
            // this method runs twice on one form.
            groupBox3.Location = new System.Drawing.Point(groupBox3.Location.X  ,groupBox3.Location.Y - 20);
            btnCancel.Location = new System.Drawing.Point (btnCancel.Location.X  ,btnCancel.Location.Y -20);
            btnContinue.Location = new System.Drawing.Point(btnContinue.Location.X  ,btnContinue.Location.Y - 20);
            // The window loses the same 20 pixels so the bottom margin below the buttons stays as
            // designed.
            this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - 20);

            nUDNewSitePort.Value = portNum;
            tbNewSiteName.Text = newSiteName;
            return this.ShowDialog();
        }

        #endregion

        #region Private helper method GetSites(void), GetDirectories(string)
        /// <summary>
        /// Reads every IIS site into a two-column table, Id in ID and name in ServerComment, for
        /// cbWebSite. Any exception is swallowed, so a failure returns the table with whatever rows
        /// were added before it, possibly none.
        /// </summary>
        protected DataTable GetSites()
        {
            DataTable dtComboBox = new DataTable("DataTable");

            try
            {

                dtComboBox.Columns.Add("ID", typeof(string));
                dtComboBox.Columns.Add("ServerComment", typeof(string));

                DataRow dr;
                ServerManager iisManager = new ServerManager();

                foreach (Site oSite in iisManager.Sites)
                {
                    dr = dtComboBox.NewRow();
                    // Id is a long stored in a string column, which is why do_load selects the
                    // site by WebsiteIndex.ToString().
                    dr["ID"] = oSite.Id;
                    dr["ServerComment"] = oSite.Name;
                    dtComboBox.Rows.Add(dr);
                }
                dtComboBox.AcceptChanges();
            }
            catch (Exception)
            {
            }
            return dtComboBox;
        }

        /// <summary>
        /// Finds the site whose Id equals the parsed SiteID and lists each application's path as
        /// both ID and Name. Columns are added before the try, so even on failure the binding finds
        /// ID and Name in an empty table.
        /// </summary>
        protected DataTable GetDirectories(string SiteID)
        {
            DataTable dtComboBox = new DataTable("DataTable");

            dtComboBox.Columns.Add("ID", typeof(string));
            dtComboBox.Columns.Add("Name", typeof(string));
            try
            {

                DataRow dr;
                ServerManager iisManager = new ServerManager();

                // A non-numeric SiteID throws FormatException here, which the catch turns into an
                // empty list.
                long siteId = Convert.ToInt64(SiteID);
                Site oSite = null;
                foreach (Site site in iisManager.Sites)
                {
                    if (site.Id == siteId)
                    {
                        oSite = site;
                        break;
                    }
                }

                if (oSite != null)
                {
                    foreach (Microsoft.Web.Administration.Application oApplication in oSite.Applications)
                    {
                        dr = dtComboBox.NewRow();
                        // The root application's path is "/", so the site root appears in the list
                        // under that text.
                        dr["Name"] = oApplication.Attributes["path"].Value.ToString();
                        dr["ID"] = oApplication.Attributes["path"].Value.ToString();
                        dtComboBox.Rows.Add(dr);
                    }
                }
                
                dtComboBox.AcceptChanges();

            }
            catch (Exception)
            {
            }
            // The sort is set on DefaultView, the view a ComboBox binds to for a DataTable, so
            // paths show alphabetically, e.g. "/", "/api", "/shop".
            dtComboBox.DefaultView.Sort = "Name";
            return dtComboBox;
        }


        /// <summary>
        /// With no site selected the old data source stays bound and only the member names are set
        /// again.
        /// </summary>
        private void LoadDirsDD()
        {
            if (cbWebSite.SelectedValue != null)
            {
                //find the web site then get the directories that interest you
                cbDirectory.DataSource = GetDirectories(cbWebSite.SelectedValue.ToString());
            }
            cbDirectory.DisplayMember = "Name";
            cbDirectory.ValueMember = "ID";
        }
        
        #endregion

        #region Control Events

        private void rbExisting_CheckedChanged(object sender, EventArgs e)
        {
            // The list is usable only when reusing a directory of an existing site; a new site has
            // nothing to pick from.
            cbDirectory.Enabled = rbExisting.Checked && rbExistingSite.Checked;
            ValidateControl();
        }

        private void rbNew_CheckedChanged(object sender, EventArgs e)
        {
            tbDir.Enabled = rbNew.Checked;
            ValidateControl();
        }

        private void tbPrivateKey_TextChanged(object sender, EventArgs e)
        {
            ValidateControl();
        }

        private void tbDir_TextChanged(object sender, EventArgs e)
        {
            ValidateControl();
        }

        /// <summary>
        /// Recomputes the OK button and the port warning from scratch on each call. For a new site
        /// the chosen port is compared with the local ports of active TCP connections and of TCP
        /// listeners; e.g. port 80 with a listener on 80 counts as busy.
        /// </summary>
        private void ValidateControl()
        {
            // Disabled first, so any path that fails the condition below leaves it off.
            this.btnContinue.Enabled = false;
            // Starts true, so for an existing site the port is never checked and the warning ends
            // up hidden.
            Boolean isPortFree = true;
            if (rbNewWebSite.Checked)
            {   

                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                TcpConnectionInformation[] tcpConnectionInformations = ipGlobalProperties.GetActiveTcpConnections();
                foreach (TcpConnectionInformation tcpConnectionInformation in tcpConnectionInformations)
                {
                    // NumericUpDown.Value is decimal, hence the cast before comparing.
                    if ((decimal)tcpConnectionInformation.LocalEndPoint.Port == this.nUDNewSitePort.Value)
                    {
                        isPortFree = false;
                        break;
                    }
                }
                IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();
                foreach (IPEndPoint ipEndPoint in ipEndPoints)
                {
                    if ((decimal)ipEndPoint.Port == this.nUDNewSitePort.Value)
                    {
                        isPortFree = false;
                        break;
                    }
                }
            
            }

            // OK needs a complete site part and a complete directory part, e.g. a new site named
            // "Portal" on a free port with an existing directory enables it, while clearing the
            // name disables it again.
            if (( rbExistingSite.Checked  || ( rbNewWebSite.Checked && tbNewSiteName.Text.Length > 0 && (isPortFree != false) ) )
                && ( rbExisting.Checked  || ( rbNew.Checked && tbDir.Text.Length >0 ))
                )
                btnContinue.Enabled = true;
            // The early return only skips hiding the label; the button state is already settled
            // above.
            if (!isPortFree)
            {
                this.lbPortInUse.Visible = true;
                return;
            }
            this.lbPortInUse.Visible = false;


        }
        /// <summary>
        /// Fires when this button gains or loses the check, so it handles switching both to and
        /// away from a new site and always disables the directory list.
        /// </summary>
        private void rbNewWebSite_CheckedChanged(object sender, EventArgs e)
        {
            cbWebSite.Enabled = !rbNewWebSite.Checked;

            rbNew.Enabled = rbNewWebSite.Checked;
            tbDir.Enabled = rbNewWebSite.Checked && rbNew.Checked;
            tbNewSiteDomain.Enabled = rbNewWebSite.Checked;

            cbDirectory.SelectedText = "[Root Directory]";
            cbDirectory.Enabled = false;

            ValidateControl();
        }

        /// <summary>
        /// Toggles the new-site fields off for an existing site. It does not revalidate itself;
        /// rbNewWebSite_CheckedChanged, raised by the same switch within the group, does.
        /// </summary>
        private void rbExistingSite_CheckedChanged(object sender, EventArgs e)
        {
           
            tbDir.Enabled = rbNew.Checked && rbExistingSite.Checked;
            rbNew.Enabled = rbExistingSite.Checked;

            tbNewSiteName.Enabled = !rbExistingSite.Checked;
            tbNewSiteIPAddr.Enabled = !rbExistingSite.Checked;
            nUDNewSitePort.Enabled = !rbExistingSite.Checked;
            cbDirectory.Enabled = rbExistingSite.Checked && rbExisting.Checked;
            
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disabling Cancel keeps the dialog from being closed through that button while the worker
        /// runs.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            btnCancel.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;

            if (rbExisting.Checked)
            {
                // With nothing selected, the earlier VirtualDirectoryName is kept.
                if (cbDirectory.SelectedValue != null)
                {
                    GlobalInstance.VirtualDirectoryName = cbDirectory.SelectedValue.ToString();
                }
            }
            else
            {
                GlobalInstance.VirtualDirectoryName = tbDir.Text;
            }

            // SelectedValue is the string ID column, parsed back to int; Convert.ToInt32 of a null
            // selection gives 0.
            GlobalInstance.WebsiteIndex = Convert.ToInt32(this.cbWebSite.SelectedValue);

            GlobalInstance.CreateNewVirtualDirectory = rbNew.Checked;
            GlobalInstance.CreateNewSite = rbNewWebSite.Checked;
            GlobalInstance.NewSiteIPAddr = tbNewSiteIPAddr.Text;
            GlobalInstance.NewSiteName = tbNewSiteName.Text;
            GlobalInstance.NewSiteDomainName = tbNewSiteDomain.Text;
            GlobalInstance.NewSitePort = (int)nUDNewSitePort.Value;
            GlobalInstance.SetupE2O = CB_SetupE2O.Checked;

            // Completion is reported through RunWorkerCompleted, handled by
            // WebWorker_RunWorkerCompleted.
            IIS7WebWorker iis7WebWorker = new IIS7WebWorker(GlobalInstance);
            iis7WebWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WebWorker_RunWorkerCompleted);
            iis7WebWorker.RunWorkerAsync();

            
        }

        private void cbWebSite_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is not recorded, so choosing the first site in the list leaves WebsiteIndex
            // unchanged.
            if (cbWebSite.SelectedIndex != -1 && cbWebSite.SelectedIndex != 0)
            {
                GlobalInstance.WebsiteIndex = Convert.ToInt32(cbWebSite.SelectedValue);
            }
            // During the first binding in do_load cbDirectory has no data yet, so this is skipped
            // and do_load calls LoadDirsDD itself.
            if (cbDirectory.SelectedIndex != -1)    //If someone selected the comboBox before populating
            {
                LoadDirsDD();
            }
        }
        private void IISSetupUtilitiesForm_Load(object sender, EventArgs e)
        {
            //this launches a thread in order to prevent the gui from freezing while the comboboxes are being populated
            loadThread = new Thread(new ThreadStart(do_load));
            // Only GetSites runs on this thread; all control changes in do_load go back through
            // Invoke.
            loadThread.Start();
        }
        /// <summary>
        /// Runs on loadThread. Sites are bound first, then the stored site is restored, then its
        /// directories are loaded and the stored directory is selected. The SelectedIndex = 0
        /// assignments need at least one row, or they throw.
        /// </summary>
        private void do_load()
        {
            DataTable sites = GetSites();
            // Invoke blocks this thread until the delegate has run on the UI thread.
            this.Invoke((MethodInvoker)delegate
            {
            cbWebSite.DataSource = sites;
            cbWebSite.DisplayMember = "ServerComment";
            cbWebSite.ValueMember  = "ID";

            //This is to load the comboboxes 
            if (GlobalInstance.WebsiteIndex != 0)
            {
                cbWebSite.SelectedValue = GlobalInstance.WebsiteIndex.ToString();
            }
            else
            {
                cbWebSite.SelectedIndex = 0;
            }


            LoadDirsDD();

            // A stored name goes to the textbox when a new directory is to be made; otherwise it
            // selects the matching path in the list.
            if (GlobalInstance.VirtualDirectoryName != null && GlobalInstance.VirtualDirectoryName != "")
            {
                if (GlobalInstance.CreateNewVirtualDirectory)
                    tbDir.Text = GlobalInstance.VirtualDirectoryName;
                else
                    cbDirectory.SelectedValue = GlobalInstance.VirtualDirectoryName;
            }
            else
            {
                cbDirectory.SelectedIndex = 0;
            }

            // Setting rbNew last fires its CheckedChanged only if the state differs, so
            // ValidateControl is called again afterwards to settle the button either way.
            rbNew.Checked = GlobalInstance.CreateNewVirtualDirectory;
            ValidateControl();
            });

        }
        #endregion

        private void tbNewSiteName_TextChanged(object sender, EventArgs e)
        {
            ValidateControl();
        }

        /// <summary>
        /// A cancelled run leaves the form open, but Cancel stays disabled from btnContinue_Click.
        /// </summary>
        private void WebWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Cursor.Current = Cursors.Default;
            if (!e.Cancelled)
            {
                this.Close();
            }
        }

        private void nUDNewSitePort_ValueChanged(object sender, EventArgs e)
        {
            ValidateControl();
        }

        /// <summary>
        /// Leave revalidates even when the value is unchanged, so the port check reruns against
        /// ports taken in the meantime.
        /// </summary>
        private void nUDNewSitePort_Leave(object sender, EventArgs e)
        {
            ValidateControl();
        }

        /// <summary>
        /// Toggling the T&amp;M box only revalidates; its state is read into SetupE2O in
        /// btnContinue_Click.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            ValidateControl();
        }
    }
}
