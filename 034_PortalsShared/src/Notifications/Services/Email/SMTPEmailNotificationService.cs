using System.Net;
using System.Net.Mail;
using Portals.Shared.Notifications.Interfaces.Email;

namespace Portals.Shared.Notifications.Services.Email
{
    /// <summary>
    /// Sends through the SMTP server the settings name, with the user's credentials unless the
    /// settings ask for the default ones; an empty port means 25.
    /// </summary>
    public class SMTPEmailNotificationService : IEmailNotificationService
    {
        private readonly ISMTPEmailNotificationServiceConfig _config;

        public SMTPEmailNotificationService(ISMTPEmailNotificationServiceConfig config)
        {
            _config = config;
        }

        public void SendEmail(MailMessage mailMessage)
        {
            using (var client = new SmtpClient(_config.Host, string.IsNullOrWhiteSpace(_config.Port) ? 25 : int.Parse(_config.Port)))
            {
                client.EnableSsl = _config.EnableSSL;
                client.UseDefaultCredentials = _config.UseDefaultCredentials;
                if (!_config.UseDefaultCredentials)
                {
                    client.Credentials = new NetworkCredential(_config.User, _config.Password, _config.Domain);
                }
                client.Send(mailMessage);
            }
        }
    }
}
