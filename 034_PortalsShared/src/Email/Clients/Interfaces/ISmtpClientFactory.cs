/*
 * Builds an ISmtpClient from either a portal config or an SMTP config, with an optional rethrow
 * flag.
 */
using Mvc.Mailer;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Email.Clients.Interfaces
{
    public interface ISmtpClientFactory
    {
        ISmtpClient Create(IPortalConfig config, bool rethrowExceptions = false);
        ISmtpClient Create(PortalSmtpConfig config, bool rethrowExceptions = false);
    }
}
