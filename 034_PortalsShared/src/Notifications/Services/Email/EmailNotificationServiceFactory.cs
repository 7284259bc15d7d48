using System;
using Portals.Shared.Notifications.Interfaces.Email;

namespace Portals.Shared.Notifications.Services.Email
{
    /// <summary>
    /// Picks the service the settings describe; SMTP settings are the only kind there is.
    /// </summary>
    public class EmailNotificationServiceFactory : IEmailNotificationServiceFactory
    {
        public IEmailNotificationService Create(IEmailNotificationServiceConfig config)
        {
            var smtpConfig = config as ISMTPEmailNotificationServiceConfig;
            if (smtpConfig == null)
            {
                throw new ArgumentException("No e-mail notification service for these settings.", "config");
            }
            return new SMTPEmailNotificationService(smtpConfig);
        }
    }
}
