/*
 * Gets a DI API Company object for the running add-in by reusing the UI client's single sign-on
 * session instead of logging in separately. The constructor first asks the supplied Application
 * for its company. If that throws, RetryCompany opens a new UI API session from a command-line
 * connection string and takes the company from it. Dispose disconnects and releases the COM
 * company.
 */
#region applicationNS
using Spring.Context;
using System;

#endregion applicationNS

namespace melriNex
{
    public class SingleSignOnCompanyManager : IDisposable
    {
        private SAPbobsCOM.Company sbo_Company;
        private SAPbouiCOM.SboGuiApi sboGuiApi;

        private SAPbouiCOM.Application sbo_Application;
        public SAPbouiCOM.Application Sbo_Application
        {
            get { return sbo_Application; }
            set { sbo_Application = value; }
        }

        public SAPbobsCOM.Company Sbo_Company
        {
            get
            {
                return sbo_Company;
            }
        }

        private string sConnectionString = string.Empty;

        public SingleSignOnCompanyManager(SAPbouiCOM.Application currentApp)
        {
            try
            {
                log.Debug("SingleSignOnCompanyManager() - Init SSO Company");
                sbo_Company = new SAPbobsCOM.Company();
                // GetDICompany hands back a company already logged on through the UI session, so
                // no credentials are passed here.
                sbo_Company = (SAPbobsCOM.Company)currentApp.Company.GetDICompany();
            }
            catch (Exception ex)
            {
                log.Debug("SingleSignOnCompanyManager() - Init SSO Company FAILURE");
                log.Error(ex);
                // The retry is not wrapped, so an exception inside it escapes the constructor.
                this.RetryCompany();                
            }
        }

        private void RetryCompany()
        {
            log.Debug("SingleSignOnCompanyManager() - Retry SSO Company");
            sboGuiApi = new SAPbouiCOM.SboGuiApi();
            log.Debug("Params Passed: " + Environment.GetCommandLineArgs().ToString());
            // Index 1 is the first argument after the program path; starting without it throws
            // IndexOutOfRangeException.
            sConnectionString = Environment.GetCommandLineArgs().GetValue(1).ToString();
            log.Debug("Connection string received, length = " + sConnectionString.Length);
            
            sboGuiApi.Connect(sConnectionString);

            log.Debug("SingleSignOnCompanyManager() - Connected to GUIAPI");


            sbo_Application = sboGuiApi.GetApplication(-1);


            log.Debug("SingleSignOnCompanyManager() - Connected to Application");

            // Both sbo_Application and sbo_Company now come from the new GUI API connection.
            sbo_Company = (SAPbobsCOM.Company)sbo_Application.Company.GetDICompany();

            log.Debug("SingleSignOnCompanyManager() - Retreived new Company");
            
        }

        public void Dispose()
        {
            log.Debug("SingleSignOnCompanyManager() - Dispose SSO Company");
            if (this.sbo_Company != null)
            {
                sbo_Company.Disconnect();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.sbo_Company);
                // Clearing the field makes a second Dispose call skip Disconnect and
                // ReleaseComObject.
                this.sbo_Company = null;
                
            }
        }

        #region Member Vars

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Member Vars
    }
}
