/*
 * Builds the MvcMailMessage for a document email using MvcMailer's view rendering. The constructor
 * gives the mailer a ControllerContext over the current HTTP context, so views can render without
 * a controller. DocumentEmailMessage sets the model as view data; Populate then renders the
 * DocumentEmailNotification view and adds the subject, every To address, the attachment and an
 * optional single Bcc.
 */
using log4net;
using Mvc.Mailer;
using Portals.Shared.Email.Models;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;

namespace Portals.Shared.Email.Mailer
{
    public class DocumentMailer : MailerBase, IDocumentMailer
    {
        protected static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DocumentMailer()
        {
            ControllerContext = new ControllerContext(CurrentHttpContext, new RouteData(), this);
        }

        public MvcMailMessage DocumentEmailMessage(DocumentEmailMessageModel model, Stream attachment)
        {
            _log.Debug("Populating mail message for document email");

            // The model must be set before Populate so that the rendered view can read it.
            ViewData.Model = model;

            return Populate(x =>
            {
                x.ViewName = "DocumentEmailNotification";
                x.Subject = model.Subject;

                model.ToAddresses.ForEach(y =>
                {
                    // MailAddress throws FormatException for a malformed entry, and that stops the
                    // whole message from being built.
                    x.To.Add(new MailAddress(y));
                });

                // AttachmentType is used as the attachment's MIME media type, and the stream is
                // read from its current position.
                x.Attachments.Add(new Attachment(attachment, model.AttachmentName, model.AttachmentType));

                if (!string.IsNullOrWhiteSpace(model.Bcc))
                {
                    // Only one Bcc address is supported, and a blank value adds none.
                    x.Bcc.Add(new MailAddress(model.Bcc));
                }
            });
        }
    }
}
