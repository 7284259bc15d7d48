/*
 * Hosts a background add-on behind a tray icon. Main loads the Spring.NET application context and
 * passes it, along with a new add-on object built with a splash screen, to v33ParentSboAddOn. It
 * then runs a message loop with no main form. The single frmAddOnManager, obtained through
 * GetInstance, stays hidden until it is opened from the tray icon's double-click or context menu.
 * Closing its window only hides it, while the shutdown button and the Stop menu item go through
 * CloseApplication, which unloads the add-on, ends the message loop and kills the process if
 * unloading reports failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Spring.Context;
using Spring.Context.Support;
using melreTro;

namespace melriNex
{
    public class frmAddOnManager : System.Windows.Forms.Form
    {
        /// <summary>
        /// Logger keyed to frmAddOnManager, found by reflection when the type is initialized.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string LICENSING_DATABASE_ERROR = "Error connecting to Licensing Database.\n" +
            "Please verify the database is installed and running, then restart the Add-on.";
        private const string SHUT_DOWN_MESSAGE = "Application could not start properly. Shutting down.";

        private System.Windows.Forms.NotifyIcon v33SysTray;
        private System.Windows.Forms.ContextMenu cntxtManager;
        private System.Windows.Forms.MenuItem mnuRestore;
        private System.Windows.Forms.MenuItem mnuStopAddOn;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnShutDown;
        /// <summary>
        /// Lazily created single form. Main stores the same object in manager, so after Main has
        /// run both fields refer to one form.
        /// </summary>
        private static frmAddOnManager instance;
        private static frmAddOnManager manager;
        /// <summary>
        /// Set only by CloseApplication just before Close, so FormClosing lets that close through
        /// instead of turning it into a hide.
        /// </summary>
        private bool shuttingDown;

        public frmAddOnManager()
        {
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(this.frmAddOnManager_FormClosing);
        }

        private void frmAddOnManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The window close button only hides the manager; the tray icon stays reachable.
            if (!shuttingDown && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAddOnManager));
            this.v33SysTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.cntxtManager = new System.Windows.Forms.ContextMenu();
            this.mnuRestore = new System.Windows.Forms.MenuItem();
            this.mnuStopAddOn = new System.Windows.Forms.MenuItem();
            this.btnShutDown = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // v33SysTray
            // 
            this.v33SysTray.ContextMenu = this.cntxtManager;
            this.v33SysTray.Icon = ((System.Drawing.Icon)(resources.GetObject("v33SysTray.Icon")));
            this.v33SysTray.Text = "welviFen Integration Add-On Manager";
            this.v33SysTray.Visible = true;
            this.v33SysTray.DoubleClick += new System.EventHandler(this.notifyV33_DoubleClick);
            // 
            // cntxtManager
            // 
            this.cntxtManager.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRestore,
            this.mnuStopAddOn});
            // 
            // mnuRestore
            // 
            this.mnuRestore.Index = 0;
            this.mnuRestore.Text = "Show Manager";
            this.mnuRestore.Click += new System.EventHandler(this.mnuRestore_Click);
            // 
            // mnuStopAddOn
            // 
            this.mnuStopAddOn.Index = 1;
            this.mnuStopAddOn.Text = "Stop Add-On ";
            this.mnuStopAddOn.Click += new System.EventHandler(this.mnuStopAddOn_Click);
            // 
            // btnShutDown
            // 
            this.btnShutDown.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btnShutDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnShutDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShutDown.Location = new System.Drawing.Point(56, 96);
            this.btnShutDown.Name = "btnShutDown";
            this.btnShutDown.Size = new System.Drawing.Size(104, 36);
            this.btnShutDown.TabIndex = 1;
            this.btnShutDown.Text = "Close Add-On";
            this.btnShutDown.UseVisualStyleBackColor = false;
            this.btnShutDown.Click += new System.EventHandler(this.btnShutDown_Click);
            // 
            // frmAddOnManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightBlue;
            this.ClientSize = new System.Drawing.Size(216, 254);
            this.Controls.Add(this.btnShutDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmAddOnManager";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "welviFen Integration";
            this.Load += new System.EventHandler(this.frmAddOnManager_Load);
            this.Resize += new System.EventHandler(this.frmAddOnManager_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        [STAThread]
        static void Main()
        {
            try
            {
                // Reads the Spring.NET context from configuration. A failure here, or in the
                // add-on constructor below, lands in the catch block.
                IApplicationContext ctx = ContextRegistry.GetContext();
                v33ParentSboAddOn.SetContext(ctx);
                manager = GetInstance();

                v33SplashScreen splash = new v33SplashScreen();
                splash.AddOnName = "melriNex";
                splash.WaitMessage = "Loading....";
                v33ParentSboAddOn.SetInstance(new dorneNo_AddOn(Application.StartupPath, splash));
                manager.v33SysTray.Text = "InterConnect Manager Add-on - Running";

                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
                // A message loop with no main form keeps the process alive while the manager stays
                // hidden, until Application.Exit is called.
                Application.Run();
            }
            catch (Exception ex)
            {
                // A failed licensing database connection is recognized by exception message alone,
                // and Main ends without a message box or logging.
                if (ex.Message == "LicensingDBConnectionFailed")
                {
                    return;
                }
                // GetSAPHandle can return null, and in that case the message box has no owner
                // window.
                MessageBox.Show(GetSAPHandle(), SHUT_DOWN_MESSAGE);

                // Write to the event log.
                using (EventLog myLog = new EventLog("Application"))
                {
                    myLog.Source = "Application";
                    // Entries go to the Windows Application log as Information with event id 101
                    // and category 1. The second entry repeats the outer message followed by the
                    // inner exception's text.
                    myLog.WriteEntry("Main Exception - Add On Manager - " + ex.GetType().ToString() + ": " + ex.Message + ": " + ex.StackTrace,
                        EventLogEntryType.Information, 101, (short)1);
                    if (ex.InnerException != null)
                    {
                        myLog.WriteEntry("Main Exception - Add On Manager - " + ex.GetType().ToString() + ": " + ex.Message + ": " + ex.InnerException,
                            EventLogEntryType.Information, 101, (short)1);
                    }
                }

                log.Error(ex.Message, ex);


                GC.Collect();
                Application.Exit();

            }
        }

        private static NativeWindow GetSAPHandle()
        {
            // Returns the first process whose main window title contains the fixed text, wrapped
            // in a NativeWindow so it can own a dialog. Returns null if no title matches.
            foreach (Process p in Process.GetProcesses())
            {
                if (p.MainWindowTitle.Contains("SAP Business One"))
                {
                    NativeWindow owner = new NativeWindow();
                    owner.AssignHandle(p.MainWindowHandle);
                    return owner;
                }
            }

            return null;
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (instance != null) instance.Dispose();
            if (manager != null) manager.Dispose();
        }

        private static void CreateInstance()
        {
            // No locking is used. Once instance is set, later calls create nothing.
            if (instance == null)
            {
                instance = new frmAddOnManager();
            }
        }

        public static frmAddOnManager GetInstance()
        {
            if (instance == null) CreateInstance();
            return instance;
        }

        private void notifyV33_DoubleClick(object sender, System.EventArgs e)
        {
            // Puts back the taskbar entry that Resize removed on minimize.
            this.Show();
            this.ShowInTaskbar = true;
            this.WindowState = FormWindowState.Normal;
        }

        private void btnShutDown_Click(object sender, System.EventArgs e)
        {
            CloseApplication();
        }

        private void mnuStopAddOn_Click(object sender, System.EventArgs e)
        {
            CloseApplication();
        }

        private void mnuRestore_Click(object sender, System.EventArgs e)
        {
            // Unlike the double-click handler, this leaves ShowInTaskbar as it is.
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        public void CloseApplication()
        {
            v33SysTray.Text = "welviFen Integration - Shutting Down";
            this.Visible = false;
            this.Hide();
            // The result of Unload decides below whether the process is force-killed.
            bool close = v33ParentSboAddOn.Unload();
            // This must be set before Close(), because Close raises FormClosing, which cancels a
            // user-closing close while this flag is false.
            shuttingDown = true;
            Close();

            GC.Collect();
            Application.Exit();
            // When Unload returned false, the process is killed outright instead of waiting for
            // the message loop to wind down.
            if (!close)
            {
                Process myApp = Process.GetCurrentProcess();
                if (myApp != null) myApp.Kill();
            }
            
         
        }

        private void frmAddOnManager_Resize(object sender, EventArgs e)
        {
            // Minimizing drops the form from the taskbar, so the tray icon's double-click becomes
            // the way back.
            if (this.WindowState == FormWindowState.Minimized)
            {
                ShowInTaskbar = false;
                v33SysTray.Visible = true;
            }
        }
        private void frmAddOnManager_Load(object sender, EventArgs e)
        {
            // The same rule applies when the form is first loaded already minimized.
            if (this.WindowState == FormWindowState.Minimized)
            {
                ShowInTaskbar = false;
                v33SysTray.Visible = true;
            }
        }
    }
}
