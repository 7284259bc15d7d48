/*
 * Builds a mail message from a document email model and a document stream.
 */
using System.IO;

using Mvc.Mailer;

using Portals.Shared.Email.Models;

namespace Portals.Shared.Email.Mailer {
    public interface IDocumentMailer {

        MvcMailMessage DocumentEmailMessage(DocumentEmailMessageModel model, Stream documentAttachment);
    }
}
