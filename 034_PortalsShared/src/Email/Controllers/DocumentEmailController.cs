/*
 * Serves two authorized POST actions for emailing a document as a PDF. Index builds the dialog
 * model through DocumentEmailHelper for the context's card code and owner, then names the
 * attachment and subject from the document type and number. EmailDocument receives the filled
 * model and the same context. It renders the HTML stored in session under DocumentSessionKey into
 * a PDF through a template chosen by document type, then has the helper send it. Both actions
 * catch every exception and return it as JSON with Success false and one error, not as an HTTP
 * error status.
 */
using B1WebClientAPI.MVC;
using B1WebClientAPI.MVC.Controllers;
using log4net;
using Portals.Shared.Email.Models;
using Portals.Shared.Locale.Attributes;
using Portals.Shared.Utility;
using Portals.Shared.Utility.Configuration;
using System;
using System.Reflection;
using System.Web.Mvc;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Email.Controllers
{
    [Localizable]
    public class DocumentEmailController : BaseController
    {
        protected readonly DocumentEmailHelper _emailHelper;
        protected readonly ILog _log;

        public DocumentEmailController() : base()
        {
            // The portal config comes from the current request context, and the helper is built
            // once per controller instance with the base controller's unit of work.
            IPortalConfig portalconfig = ConfigUtility.GetPortalConfigFromContext();

            _emailHelper = new DocumentEmailHelper(portalconfig, UOW);
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        [HttpPost]
        [B1Authorize]
        public B1WebClientAPI.MVC.Models.Helpers.JsonNetResult Index(DocumentEmailContext context)
        {
            try
            {
                _log.Debug("Building document email view model");

                // AuthData identifies the signed-in user to the helper when it builds the
                // recipient lists.
                DocumentEmailViewModel model = _emailHelper.GetDocumentEmailViewModel(AuthData, context.CardCode, context.DocumentOwner);
                SetAdditionalModelProperties(model, context);

                return new B1WebClientAPI.MVC.Models.Helpers.JsonNetResult
                {
                    Data = model,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);

                DocumentEmailStatusResult errorResult = new DocumentEmailStatusResult();
                // The client receives only a fixed message; the exception details go only to the
                // log.
                errorResult.Errors.Add(new Portals.Shared.Models.Error { Code = "ERROR", Message = "An error occurred while preparing the document email." });
                errorResult.Success = false;

                return new B1WebClientAPI.MVC.Models.Helpers.JsonNetResult
                {
                    Data = errorResult,
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet
                };
            }
        }

        [HttpPost]
        [B1Authorize]
        public B1WebClientAPI.MVC.Models.Helpers.JsonNetResult EmailDocument(DocumentEmailViewModel model, DocumentEmailContext context)
        {
            // The result starts with Success true and an empty error list, so only the catch block
            // needs to change it.
            DocumentEmailStatusResult result = new DocumentEmailStatusResult();

            try
            {
                _log.Debug("Retrieving document content");
                // The PDF is built before sending, so a rendering failure means no email is sent.
                FileDataResult doc = GetDocument(model, context);

                _log.Debug("Sending document email");
                _emailHelper.SendDocumentEmail(model, doc);

                result.Success = true;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);

                // Unlike Index, this action returns the exception message to the client.
                result.Errors.Add(new Portals.Shared.Models.Error { Code = "ERROR", Message = "An exception occurred: " + ex.Message });
                result.Success = false;
            }

            return new B1WebClientAPI.MVC.Models.Helpers.JsonNetResult
            {
                Data = result,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        protected FileDataResult GetDocument(DocumentEmailViewModel model, DocumentEmailContext context)
        {
            _log.Debug("Retrieving document HTML content from session");
            // The content is document HTML stored earlier in session under this key; this action
            // does not create it.
            string content = DocumentEmailSessionManager.GetSessionDocument(context.DocumentSessionKey);

            _log.Debug("Building document email content model");
            // The template view and its stylesheet depend only on the document type.
            DocumentEmailTemplateDetail templateDetail = _emailHelper.GetDocumentEmailTemplateDetails(context.DocumentType);
            DocumentEmailContentModel contentModel = new DocumentEmailContentModel
            {
                Content = content,
                DetailsHeader = String.Format(Resources.AppStrings.ResourceManager.GetString("LblEmailDocDetailsHeader"), PortalUtility.GetDocumentTypeName(context.DocumentType)),
                Environment = PortalUtility.Environment,
                CustomCssFile = templateDetail.TemplateCssFile
            };

            _log.Debug("Creating PDF document from model");
            ViewToPDFConverter converter = new ViewToPDFConverter(templateDetail.TemplateFile, contentModel);
            // Rendering uses this controller's ControllerContext to find and execute the template
            // view.
            Byte[] buffer = converter.Convert(ControllerContext);

            return new FileDataResult
            {
                ContentType = "application/pdf",
                Filename = model.AttachmentName,
                Data = buffer
            };
        }

        protected void SetAdditionalModelProperties(DocumentEmailViewModel model, DocumentEmailContext context)
        {
            var typeName = PortalUtility.GetDocumentTypeName(context.DocumentType);

            // The type name fills both resource formats; for example, if the attachment format
            // yields "Invoice" and the number is "1001", the name becomes "Invoice_1001.pdf".
            model.AttachmentName = String.Format(Resources.AppStrings.ResourceManager.GetString("LblEmailDocAttachmentName"), typeName);
            model.Subject = String.Format(Resources.AppStrings.ResourceManager.GetString("LblEmailDocSubject"), typeName);

            if (!String.IsNullOrWhiteSpace(context.DocumentNumber))
            {
                model.AttachmentName += String.Format("_{0}", context.DocumentNumber);
                model.Subject += String.Format(" {0}", context.DocumentNumber);
            }

            // The extension is added last so the document number comes before it; a blank number
            // gives the type-based name plus ".pdf".
            model.AttachmentName += ".pdf";
        }
    }
}
