/*
 * Configures log4net once, when the web application starts, from an XML file whose folder and name
 * come from the appSettings keys logFileDir and logFileName. If that file is absent, logging is
 * left unconfigured and no error is raised.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace B1ServerWeb
{
    public class Global : System.Web.HttpApplication
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected void Application_Start(object sender, EventArgs e)
        {
            StartLogging();
            log.Debug("Logging started successfully!");
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }

        private static void StartLogging()
        {   // get log config file..
            string logFileName = ConfigurationManager.AppSettings["logFileName"];
            // The folder and the name are joined with a single backslash, and no other path
            // handling is done.
            FileInfo logFile = new FileInfo(ConfigurationManager.AppSettings["logFileDir"] + "\\" + logFileName);
            if (logFile.Exists)
            {   // YES - we need to configure the logging
                XmlConfigurator.Configure(logFile);
            }
        }
    }
}
