/*
 * Holds the SMTP settings used to build the notification service, filled either property by
 * property or by copying the same eight SMTP fields from one of three portal config types.
 * IsSMTPEnabled decides whether the settings are complete; EmailUtility.GetPortalSMTPConfig uses
 * it to choose between the portal's settings and the Secrets Manager fallback.
 */
using System;
using Portals.Shared.Notifications.Interfaces.Email;
using welnoTra.BLL.Objects;


namespace Portals.Shared.Email.Clients
{
    public class PortalSmtpConfig : ISMTPEmailNotificationServiceConfig, IEmailNotificationServiceConfig
    {
        public string Host
        {
            get;
            set;
        }

        /// <summary>
        /// The port is kept as text and copied unchanged, with no parsing or range check here.
        /// </summary>
        public string Port
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string Domain
        {
            get;
            set;
        }

        public bool EnableSSL
        {
            get;
            set;
        }

        public bool UseDefaultCredentials
        {
            get;
            set;
        }

        public string DefaultFromEmail
        {
            get;
            set;
        }

        /// <summary>
        /// With this constructor all strings start null and both flags false, so IsSMTPEnabled
        /// returns false until properties are set.
        /// </summary>
        public PortalSmtpConfig()
        {

        }

        /// <summary>
        /// The three portal constructors copy identical fields, so a new SMTP setting must be added
        /// to each of them.
        /// </summary>
        public PortalSmtpConfig(QueryPortalConfig config)
        {
            Host = config.SMTP;
            Port = config.SMTP_Port;
            User = config.SMTP_User;
            Password = config.SMTP_Password;
            Domain = config.SMTP_Domain;
            EnableSSL = config.SMTP_EnableSSL;
            UseDefaultCredentials = config.SMTP_UseDefaultCredentials;
            DefaultFromEmail = config.DefaultFromEmail;
        }

        public PortalSmtpConfig(CustomerPortalConfig config)
        {
            Host = config.SMTP;
            Port = config.SMTP_Port;
            User = config.SMTP_User;
            Password = config.SMTP_Password;
            Domain = config.SMTP_Domain;
            EnableSSL = config.SMTP_EnableSSL;
            UseDefaultCredentials = config.SMTP_UseDefaultCredentials;
            DefaultFromEmail = config.DefaultFromEmail;
        }

        public PortalSmtpConfig(VendorPortalConfig config)
        {
            Host = config.SMTP;
            Port = config.SMTP_Port;
            User = config.SMTP_User;
            Password = config.SMTP_Password;
            Domain = config.SMTP_Domain;
            EnableSSL = config.SMTP_EnableSSL;
            UseDefaultCredentials = config.SMTP_UseDefaultCredentials;
            DefaultFromEmail = config.DefaultFromEmail;
        }

        /// <summary>
        /// Only Host, DefaultFromEmail, User and Password are checked, and whitespace counts as a
        /// value; for example, a host and sender with an empty password give false, while Port,
        /// Domain and the flags never affect the result.
        /// </summary>
        public Boolean IsSMTPEnabled()
        {
            if (!String.IsNullOrEmpty(Host) && !String.IsNullOrEmpty(DefaultFromEmail) 
                && !String.IsNullOrEmpty(User) && !String.IsNullOrEmpty(Password))
            {
                return true;
            }

            return false;
        }
    }
}
