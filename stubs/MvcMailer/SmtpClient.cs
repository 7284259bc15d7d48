// Stand-in for MvcMailer's ISmtpClient, SmtpClientWrapper and the Send extension (not served
// here), written from 034_PortalsShared (PortalSmtpClient, SmtpClientFactory,
// DocumentEmailHelper). Send uses the client given, or System.Net.Mail's SmtpClient, which takes
// its host, port and credentials from the system.net/mailSettings configuration.
using System;
using System.Net.Mail;

namespace Mvc.Mailer
{
    public interface ISmtpClient : IDisposable
    {
        void Send(MailMessage mailMessage);
    }

    public class SmtpClientWrapper : ISmtpClient
    {
        readonly SmtpClient _client = new SmtpClient();

        public void Send(MailMessage mailMessage)
        {
            _client.Send(mailMessage);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }

    public static class MailMessageExtensions
    {
        public static void Send(this MailMessage message, ISmtpClient smtpClient = null)
        {
            using (var client = smtpClient ?? new SmtpClientWrapper())
            {
                client.Send(message);
            }
        }
    }
}
