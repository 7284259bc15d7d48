using log4net;
using Newtonsoft.Json.Linq;
using Portals.Shared.Email.Clients;
using System;
using System.Configuration;
using System.Net.Mail;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using Amazon;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;
using welnoTra.BLL.Objects;

using B1ServerEnabler.Utils;


namespace Portals.Shared.Email
{
    /*
    * Portal Common Email Utility Library
    * 
    * Provides Email Helper methods that can be implemented accross all
    * portal configurations.
    */
    public class EmailUtility
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /*
        * SendEmail Static Function
        * 
        * Parameters: portal configuration wrapper object, email body, subject, email sent to, and email sent from
        *
        * Purpose: Uses the MailMessage class to send an email to the given email.
        */
        public static void SendEmail(IPortalConfig config, string body, string subject, string toAddress, string fromAddress, bool htmlEnabled)
        {
            // Any failure while building or sending is logged and swallowed, so callers never
            // learn that the mail was not sent.
            try
            {
                _log.Debug("Start to send automatic email");
                MailMessage email = new MailMessage(fromAddress, toAddress, subject, body)
                {
                    IsBodyHtml = htmlEnabled,
                };
                // The factory resolves the SMTP settings on every call, so each send may reach the
                // secret store when the portal has no usable settings.
                SmtpClientFactory factory = new SmtpClientFactory();
                var client = factory.Create(config);
                client.Send(email);
                _log.Debug("End of sending automatic email");
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        /*
        * GetPortalSMTPConfig Function
        * 
        * Parameters: portalconfig (used to retrieve smtp details)
        *
        * Purpose: Retrieves smtp configuration. First tries to pull from portalconfig (provided via Global Preferences).
        * If this fails next step will it be to pull in smtp config from AWS 
        */
        public static PortalSmtpConfig GetPortalSMTPConfig(IPortalConfig config)
        {
            // Only employee, customer and vendor portal configs are read here; any other config
            // type leaves an empty config that fails IsSMTPEnabled and goes to the fallback.
            _log.Debug("Extracting SMTP configuration from portal config");
            PortalSmtpConfig smtpConfig = new PortalSmtpConfig();
            //Employee Portal Class
            var employeePortalConfig = config as QueryPortalConfig;
            if (employeePortalConfig != null)
            {
                _log.Debug("Extracting SMTP configuration from employee portal config");
                smtpConfig = new PortalSmtpConfig(employeePortalConfig);
            }
            else
            {
                //Customer Portal Class
                var customerPortalConfig = config as CustomerPortalConfig;
                if (customerPortalConfig != null)
                {
                    _log.Debug("Extracting SMTP configuration from customer portal config");
                    smtpConfig = new PortalSmtpConfig(customerPortalConfig);
                } 
                else
                {
                    //Vendor Portal Class
                    var vendorPortalConfig = config as VendorPortalConfig;
                    if (vendorPortalConfig != null)
                    {
                        _log.Debug("Extracting SMTP configuration from vendor portal config");
                        smtpConfig = new PortalSmtpConfig(vendorPortalConfig);
                    }

                }
            }

            // The fallback is used only when the portal settings lack a host, default sender, user
            // or password; a partly filled portal config is discarded as a whole.
            if (!smtpConfig.IsSMTPEnabled())
            {
                smtpConfig = GetDefaultSmtpConfig();
                if (smtpConfig.IsSMTPEnabled())
                {
                    _log.Debug("SMTP configuration successfully extracted from AWS");
                }
                else
                {
                    _log.Debug("Failed to extract SMTP configuration from AWS");
                }
            } 
            else
            {
                _log.Debug("SMTP configuration successfully extracted from portal config");
            }

            return smtpConfig;
        }

        /// <summary>
        /// Builds settings from the secret JSON, always with SSL on and an empty domain. An empty
        /// secret returns an empty config that fails IsSMTPEnabled.
        /// </summary>
        private static PortalSmtpConfig GetDefaultSmtpConfig()
        {
            // Task.Run moves the async call off the request context before blocking on Result, so
            // the wait does not deadlock on the ASP.NET synchronization context.
            var response = Task.Run(() => GetSecretAsync()).Result;
            PortalSmtpConfig smtpConfig = new PortalSmtpConfig();
            
            if (!string.IsNullOrEmpty(response))
            {
                //Instantiate a JSON body 
                var obj = JObject.Parse(response);
                smtpConfig.Domain = string.Empty;
                // A missing key makes the indexer return null and ToString throw, and this method
                // does not catch it.
                smtpConfig.Host = obj["smtp_server"].ToString();
                smtpConfig.EnableSSL = true;
                smtpConfig.DefaultFromEmail = obj["smtp_email"].ToString();
                smtpConfig.Port = obj["smtp_port"].ToString();

                //Now determine if we are in EP or CP, and attach proper username/ password
                if (HttpContext.Current.Application["QPWEBCONFIG"] != null)
                {
                    smtpConfig.User = obj["smtp_EP_username"].ToString();
                    smtpConfig.Password = obj["smtp_EP_password"].ToString();
                }
                else if (HttpContext.Current.Application["CUSTCONFIG"] != null)
                {
                    smtpConfig.User = obj["smtp_CP_username"].ToString();
                    smtpConfig.Password = obj["smtp_CP_password"].ToString();
                }
            }

            return smtpConfig;
        }

        /// <summary>
        /// Returns an empty string when keys or region are missing or when any error occurs, so the
        /// caller only ever sees text or empty.
        /// </summary>
        private static async Task<string> GetSecretAsync()
        {
            //At this point it is determined that smtp is not configured via global preferences.  
            //Attempt to load in from AWS as a back up
            //In the case no smtp configuration is in place, client will not automatically be able to change email notification
            //preferences of their employments.  That is all we are trying to achieve here.

            try
            {
                _log.Debug("Extracting SMTP configuration from AWS.");
                Encryption decrypt = new Encryption();

                //Retrieve api keys from app settings
                string access_key = decrypt.DecryptWithCode(ConfigurationManager.AppSettings["AWSAccessKeyID"]);
                string secret_key = decrypt.DecryptWithCode(ConfigurationManager.AppSettings["AWSSecretAccessKey"]);
                string region = ConfigurationManager.AppSettings["AWSRegion"];

                // All three settings must be present; otherwise no request is made and the empty
                // result is returned.
                if (!string.IsNullOrEmpty(access_key) && !string.IsNullOrEmpty(secret_key) && !string.IsNullOrEmpty(region))
                {
                    //Instantiate AWS Client
                    RegionEndpoint awsRegionEndpoint = RegionEndpoint.GetBySystemName(region);
                    AmazonSecretsManagerClient client = new AmazonSecretsManagerClient(access_key, secret_key, awsRegionEndpoint);
                    GetSecretValueRequest request = new GetSecretValueRequest
                    {
                        SecretId = "secret",
                        VersionStage = "AWSCURRENT"
                    };

                    GetSecretValueResponse response = await client.GetSecretValueAsync(request);
                    return response.SecretString;
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }

            return string.Empty;
        }
    }
}
