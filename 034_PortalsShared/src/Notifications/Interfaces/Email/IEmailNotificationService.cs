using System.Net.Mail;

namespace Portals.Shared.Notifications.Interfaces.Email
{
    public interface IEmailNotificationService
    {
        void SendEmail(MailMessage mailMessage);
    }
}
