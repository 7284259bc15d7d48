/*
 * Implements Mvc.Mailer's ISmtpClient by passing messages to an email notification service that
 * the constructor builds from PortalSmtpConfig. Every public Send and SendAsync overload ends in
 * SendMessage with sendAsync false, so each message is sent synchronously on the calling thread.
 * SendMessage checks the message and its recipients, fills a missing From or Sender from the
 * configured default address, logs, and sends. When sending fails, the error is logged and then
 * either rethrown or swallowed, depending on the flag given to the constructor.
 */
using log4net;
using Mvc.Mailer;
using Portals.Shared.Notifications.Interfaces.Email;
using Portals.Shared.Notifications.Services.Email;
using Resources;
using System;
using System.Linq;
using System.Net.Mail;
using System.Reflection;

namespace Portals.Shared.Email.Clients
{
    public class PortalSmtpClient : ISmtpClient, IDisposable
    {
        protected PortalSmtpConfig _config;
        protected readonly IEmailNotificationServiceFactory _emailNotificationServiceFactory;
        protected readonly IEmailNotificationService _emailNotificationService;
        /// <summary>
        /// When true, a failure inside SendMessage's try block is rethrown after logging; when
        /// false, the caller sees no error at all.
        /// </summary>
        protected bool _rethrowExceptions;

        protected static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PortalSmtpClient(PortalSmtpConfig config, bool rethrowExceptions)
        {
            _config = config;
            _emailNotificationServiceFactory = new EmailNotificationServiceFactory();
            // The service is created once per client and is used for every message this client
            // sends.
            _emailNotificationService = _emailNotificationServiceFactory.Create(_config);
            _rethrowExceptions = rethrowExceptions;
        }

        public void Send(MailMessage mailMessage)
        {
            this.SendMessage(mailMessage);
        }

        public void SendAsync(MailMessage mailMessage, object userState)
        {
            // Sent through the service synchronously; with sendAsync true, SendMessage would never call the service.
            this.SendMessage(mailMessage, false, userState);
        }

        /// <summary>
        /// This runs synchronously like the overload above, and no completion event is raised.
        /// </summary>
        public void SendAsync(MailMessage mailMessage)
        {
            this.SendMessage(mailMessage, false, null);
        }

        protected void SendMessage(MailMessage mailMessage)
        {
            this.SendMessage(mailMessage, false, null);
        }
        
        /// <summary>
        /// A null message or an empty To list throws before the try block, so those errors always
        /// reach the caller whatever the rethrow flag.
        /// </summary>
        protected void SendMessage(MailMessage mailMessage, Boolean sendAsync, object userState)
        {
            if (mailMessage == null)
            {
                throw new Exception(AppStrings.ResourceManager.GetString("LblEmailInvalidNull"));
            }
            else if(mailMessage.To == null || mailMessage.To.Count <= 0 )
            {
                throw new Exception(AppStrings.ResourceManager.GetString("LblEmailInvalidNoRecipients"));
            }

            // This is computed before the try block so that the catch block can use the same value
            // to choose its log format.
            Boolean hasBcc = mailMessage.Bcc != null && mailMessage.Bcc.Count > 0;

            try
            {
                // With no default sender configured, the message must already carry both a From
                // and a Sender address; otherwise the method throws inside the try block, so the
                // rethrow flag applies.
                if (String.IsNullOrWhiteSpace(_config.DefaultFromEmail))
                {
                    if (mailMessage.From == null || mailMessage.Sender == null ||
                        String.IsNullOrWhiteSpace(mailMessage.From.Address) ||
                        String.IsNullOrWhiteSpace(mailMessage.Sender.Address))
                    {
                        throw new Exception(AppStrings.ResourceManager.GetString("LblEmailInvalidConfigFrom"));
                    }
                } 

                // The check above ensures DefaultFromEmail is non-blank whenever these fallbacks
                // run; for example, a message with a From but no Sender keeps its From and gets
                // the default as Sender.
                if (mailMessage.From == null || String.IsNullOrWhiteSpace(mailMessage.From.Address))
                {
                    mailMessage.From = new MailAddress(_config.DefaultFromEmail);
                }

                if (mailMessage.Sender == null || String.IsNullOrWhiteSpace(mailMessage.Sender.Address))
                {
                    mailMessage.Sender = new MailAddress(_config.DefaultFromEmail);
                }

                if (hasBcc)
                {
                    // Bcc addresses are written only when present, which keeps blind copies out of
                    // the log for ordinary mail.
                    _log.Debug($"Sending email to: {mailMessage.To}, Bcc: {mailMessage.Bcc}, Subject: '{mailMessage.Subject}'");
                }
                else
                {
                    _log.Debug($"Sending email to: {mailMessage.To}, Subject: '{mailMessage.Subject}'");
                }

                // Every caller passes false, so the service is always called here.
                if(!sendAsync)
                {
                    _emailNotificationService.SendEmail(mailMessage);
                }

                if (hasBcc)
                {
                    _log.Debug($"Finished sending email to: {mailMessage.To}, Bcc: {mailMessage.Bcc}, Subject: '{mailMessage.Subject}'");
                }
                else
                {
                    _log.Debug($"Finished sending email to: {mailMessage.To}, Subject: '{mailMessage.Subject}'");
                }       
            }
            catch (Exception ex)
            {
                if (mailMessage != null)
                {
                    if (hasBcc)
                    {
                        _log.Error(string.Format("Failed to send email to: {0}, Bcc: {1}, Subject: '{2}', {3}", mailMessage.To, mailMessage.Bcc, mailMessage.Subject, ex.Message), ex);
                    } 
                    else
                    {
                        _log.Error(string.Format("Failed to send email to: {0}, Subject: '{1}', {2}", mailMessage.To, mailMessage.Subject, ex.Message), ex);
                    }
                }
                else
                {
                    _log.Error(string.Format("Failed to send email, {0}", ex.Message), ex);
                }

                if (_rethrowExceptions)
                {
                    // A bare throw keeps the original exception and its stack trace for the
                    // caller.
                    throw;
                }
            }
        }

        public event SendCompletedEventHandler SendCompleted;

        private void MailSent(Object o, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if(e.Cancelled)
            {
                _log.Error("Mail send cancelled");
            }
            else
            {
                _log.Info("Mail send complete");
            }
        }

        public void Dispose()
        {
            
        }
    }
}
