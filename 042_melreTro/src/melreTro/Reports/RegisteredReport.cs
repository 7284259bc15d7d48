/*
 * Records how a report is registered: the menu UID that opens it, its form name, and its class and
 * assembly names. The constructor sets all four, and properties can change them later. Unlike a
 * registered form, it keeps no event types.
 */
#region using

using System;
using System.Diagnostics;
using System.Reflection;

using log4net;

using SAPbouiCOM;

#endregion

namespace melreTro.Reports
{
    public class RegisteredReport
    {

        #region Log Stuff

        // Create a logger for use in this class
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region Properties

        /// <summary>
        /// Filled from the constructor's mUID argument.
        /// </summary>
        private string menuUID;

        public string MenuUID
        {
            get { return menuUID; }
            set { menuUID = value; }
        }

        private string formName;

        public string FormName
        {
            get { return formName; }
            set { formName = value; }
        }

        private string assemblyName;

        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        private string className;

        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// formName must not be null, because Trim is called on it for both debug messages. The
        /// other arguments are stored as given, including null.
        /// </summary>
        public RegisteredReport(string mUID, string formName, string className, string assemblyName) {

            log.Debug("Registering report " + formName.Trim() + ".");

            menuUID = mUID;
            this.formName = formName;
            this.className = className;
            this.assemblyName = assemblyName;

            log.Debug("Report " + formName.Trim() + " registered.");

        }

        #endregion

    }
}
