/*
 * Creates PortalSmtpClient instances, either from SMTP settings resolved from a portal config by
 * EmailUtility.GetPortalSMTPConfig or from ready settings; rethrowExceptions defaults to false, so
 * send failures are logged and swallowed.
 */
using Mvc.Mailer;
using Portals.Shared.Email.Clients.Interfaces;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Email.Clients
{
    public class SmtpClientFactory : ISmtpClientFactory
    {
        public ISmtpClient Create(IPortalConfig config, bool rethrowExceptions = false)
        {
            PortalSmtpConfig smtpConfig = EmailUtility.GetPortalSMTPConfig(config);
            return Create(smtpConfig, rethrowExceptions);
        }

        public ISmtpClient Create(PortalSmtpConfig config, bool rethrowExceptions = false)
        {
            return new PortalSmtpClient(config, rethrowExceptions);
        }
    }
}
