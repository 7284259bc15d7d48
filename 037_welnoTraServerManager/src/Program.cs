/*
 * Starts the server manager UI as a single instance per named mutex, sets up log4net from
 * log4net.xml in the current directory, and then runs LaunchScreen until it closes.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using log4net;
using System.IO;
using log4net.Config;

namespace welnoTra.ServerManager
{
    static class Program
    {
         public static readonly ILog log = LogManager.GetLogger(typeof(Program));


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool createdNew;
            // The mutex is requested as initially owned. createdNew is false when another process
            // already holds the name, so a second launch exits here.
            Mutex m = new Mutex(true, "welnoTra.ServerManager", out createdNew);

            if (!createdNew)
            {
                MessageBox.Show("Only one instance of the ServerManager is allowed at a time. Check the task bar to verify if it's running.");
                return;
            }

            StartLogging();
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LaunchScreen());
            // Keeps the mutex reachable until Run returns, so it is not collected, and its
            // ownership released, while the form is open.
            GC.KeepAlive(m);
        }
        
        private static void StartLogging()
        {
            try
            {
                // This is the process working directory, which can differ from the executable's
                // folder.
                string sPath = Environment.CurrentDirectory;
                string sLogFileName = "log4net.xml";


                FileInfo finfo = new FileInfo(sPath + "\\" + sLogFileName);

                // Without the file, log4net stays unconfigured and the start entry is not written.
                if (finfo.Exists)
                {
                    XmlConfigurator.Configure(finfo);
                    log.Debug("START LOG - " + DateTime.Now.ToString());
                }

                GC.Collect();
            }
            catch (Exception xEx)
            {
                log.Error("StartLogging: " + xEx.Message + " - " + xEx.StackTrace);
            }
        }
    }
}
