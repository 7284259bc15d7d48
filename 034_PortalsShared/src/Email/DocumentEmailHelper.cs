/*
 * Builds and sends document emails for the portals. GetDocumentEmailViewModel fills the form model
 * with the sender, the selected customer and recipient lists. SendDocumentEmail checks the
 * downloaded file, turns the posted view model into a message model through
 * PopulateDocumentEmailMessageModel, and sends it with the file attached, using the mailer and
 * SMTP client built in the constructor. Recipients come from a portal-specific "EmailRecipients"
 * query. That query runs again at send time, so only addresses it returns for the selected
 * customer are kept. GetDocumentEmailTemplateDetails picks the template and stylesheet from a
 * document type string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using B1WebClientAPI.DAL;
using B1WebClientAPI.DOL;
using log4net;
using Mvc.Mailer;
using Portals.Shared.Email.Clients;
using Portals.Shared.Email.Clients.Interfaces;
using Portals.Shared.Email.Mailer;
using Portals.Shared.Email.Models;
using Portals.Shared.Language;
using Portals.Shared.Models;
using Portals.Shared.Notifications;
using Portals.Shared.Utility;
using welnoTra.B1Enabler.Utils.Extensions;
using welnoTra.BLL.Objects;

namespace Portals.Shared.Email
{
    /// <summary>
    /// Each instance builds one SMTP client and one mailer from the portal config and reuses them
    /// for every send made through it.
    /// </summary>
    public class DocumentEmailHelper
    {
        #region Statics

        protected static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructors

        public DocumentEmailHelper(IPortalConfig config, IUnitOfWork uow)
        {
            _config = config;
            // The SMTP config is kept as a field because GetDocumentEmailViewModel also reads its
            // DefaultFromEmail for the "from" text shown on the form.
            _smtpConfig = EmailUtility.GetPortalSMTPConfig(config);
            _smtpClientFactory = new SmtpClientFactory();
            // Send failures are rethrown, so the controller can report them.
            _smtpClient = _smtpClientFactory.Create(_smtpConfig, rethrowExceptions: true);
            _documentMailer = new DocumentMailer();
            // GetCustomers and GetRecipients query through this injected unit of work;
            // GetDocumentEmailViewModel uses the registry's current one instead.
            _uow = uow;
        }

        #endregion

        #region Attributes

        protected readonly IPortalConfig _config;
        protected readonly PortalSmtpConfig _smtpConfig;
        protected readonly ISmtpClientFactory _smtpClientFactory;
        protected readonly ISmtpClient _smtpClient;
        protected readonly IDocumentMailer _documentMailer;
        protected readonly IUnitOfWork _uow;

        #endregion

        #region Methods

        /// <summary>
        /// Send the document content as an email attachment
        /// </summary>
        /// <param name="model"></param>
        /// <param name="documentContent"></param>
        public void SendDocumentEmail(DocumentEmailViewModel model, FileDataResult documentContent)
        {
            // Check if file download was successful
            if (documentContent == null)
            {
                // A null result means the file download produced nothing, so the send stops here
                // with a localized message.
                throw new Exception(Resources.AppStrings.ResourceManager.GetString("LblEmailInvalidContentNull"));
            }
            else if (!documentContent.IsValid())
            {
                // IsValid is checked before Data is read into the attachment stream below.
                throw new Exception(Resources.AppStrings.ResourceManager.GetString("LblEmailInvalidContent"));
            }

            _log.Debug("Building document email message model");

            // Configure email message model based on view model
            var emailMessageModel = PopulateDocumentEmailMessageModel(model);
            // The attachment's name and content type come from the downloaded file, not from
            // anything the user posted.
            emailMessageModel.AttachmentName = documentContent.Filename;
            emailMessageModel.AttachmentType = documentContent.ContentType;

            // Send email with fileContent
            using (var stream = new MemoryStream(documentContent.Data))
            {
                // Send mail message. This process will render the view to append to the email template.
                _log.Debug("Sending document email message");

                // The send runs inside the using block, so the mailer reads the attachment stream
                // while it is still open; the stream is disposed only after Send returns.
                _documentMailer.DocumentEmailMessage(emailMessageModel, stream).Send(_smtpClient);
            }
        }

        public DocumentEmailViewModel GetDocumentEmailViewModel(B1AuthenticationResultData currentUser, string cardCode = "", string documentOwner = "")
        {
            var model = new DocumentEmailViewModel();

            // Only the business partner lookup below uses this registry unit of work.
            var uow = (B1ClientRegistry.UOWManager != null) ? B1ClientRegistry.UOWManager.GetCurrentUOW(true) : null;

            // Get default card name and customer recipients are the same for both cardholder / residential portals
            var encodedCardCode = Uri.EscapeDataString(cardCode);
            var cardName = string.Empty;
            // The card code is URL-escaped because it becomes a path segment; with no card code
            // there is no lookup and cardName stays empty.
            if (!string.IsNullOrEmpty(encodedCardCode))
            {
                var businessPartner = uow.GetB1Data($"/object/display/oBusinessPartners/{encodedCardCode}.aspx", false);
                // Reads the CardName element from the returned business partner XML payload.
                cardName = businessPartner.GetXPathValueFromPayload("/BOM/BO/BusinessPartners/row/CardName");
            }

            // Only the HOME portal lets the caller pick the customer; every other portal is fixed
            // to the signed-in user's own business partner code.
            model.SelectedCustomer = PortalUtility.Environment == PortalType.HOME ? cardCode : currentUser.B1BusinessPartnerCode;
            if (!string.IsNullOrWhiteSpace(model.SelectedCustomer))
            {
                // For example, customer "C001" with card name "Main Store" gives "C001 Main
                // Store"; with a blank card name it is just "C001".
                model.SelectedCustomerName = $"{model.SelectedCustomer}{(!string.IsNullOrWhiteSpace(cardName) ? $" {cardName}" : string.Empty)}";
            }

            var recipients = GetRecipients(model.SelectedCustomer);
            // Recipients are split by the Type column ("E" for employees, "C" for customers); rows
            // with any other type appear in neither list.
            model.EmployeeRecipients = recipients.Where(x => x.Type == "E").ToList();
            model.CustomerRecipients = recipients.Where(x => x.Type == "C").ToList();

            // Other settings
            model.Sender = currentUser.B1WebUserName;
            model.SenderName = currentUser.B1WebDisplayName;
            model.CopyToSender = false;

            // MAKE SURE THESE MATCH ANY CHANGES IN EMAIL HELPER
            model.FromDisplay = string.Format(Resources.AppStrings.ResourceManager.GetString("LblEmailFromDisplay"), _smtpConfig.DefaultFromEmail, model.Sender);
            // The customer picker and the employee list are both shown only on the HOME portal,
            // matching the customer choice made above.
            model.ShowCustomers = PortalUtility.Environment == PortalType.HOME;
            model.ShowEmployeeRecipients = PortalUtility.Environment == PortalType.HOME;

            // Default the selected reciepient to document owner if applicable
            if (model.ShowEmployeeRecipients && !string.IsNullOrWhiteSpace(documentOwner) && model.EmployeeRecipients.Any(x => x.Code == documentOwner))
            {
                // The Any check just before this guarantees a match, so FirstOrDefault is not null
                // here. If several employees share the owner code, the first one in name order
                // wins. The default is an email address, because recipient Ids are emails.
                model.DefaultEmployeeRecipientId = model.EmployeeRecipients.Where(x => x.Code == documentOwner).FirstOrDefault().Email;
            }

            return model;
        }

        /// <summary>
        /// Get list of customers
        /// </summary>
        /// <returns></returns>
        public List<Choice> GetCustomers()
        {
            _log.Debug($"Retrieving customers list");

            // Add a none option
            var customerList = new List<Choice>
            {
                new Choice()
                {
                    // The "(none)" entry is created first and the query results are appended after
                    // it, so it stays at the top whatever the sort order.
                    Code = "(none)",
                    Name = "(none)"
                }
            };

            // Retrieve list of customers
            var choiceListName = "oBusinessPartners.aspx";
            // Each row becomes a Choice whose Name is the code followed by the card name, for
            // example "C001 Main Store", or just "C001" when the name is blank.
            IEnumerable<Choice> query = _uow.ChoiceListAsDataset(choiceListName).Tables[0].AsEnumerable()
                .Select((r) =>
                {
                    return new Choice()
                    {
                        Code = r["CardCode"].ToString(),
                        Name = $"{r["CardCode"].ToString()}{(!string.IsNullOrWhiteSpace(r["CardName"].ToString()) ? $" {r["CardName"].ToString()}" : string.Empty)}"
                    };
                });

            // Discard choices with blank codes
            // Order selections by name
            query = query.Where(x => !string.IsNullOrWhiteSpace(x.Code)).OrderBy(x => x.Name).ToList();

            // If the list has no usable rows, the result is just the "(none)" entry.
            if (query.Any()) { customerList.AddRange(query); }

            return customerList;
        }

        /// <summary>
        /// If card code is provided, only employees (sales only) and cardholders ( non - sales only ) are returned.
        /// If no card code is provided, all employees and cardholders are returned.
        /// </summary>
        /// <param name="cardCode"></param>
        public List<DocumentEmailRecipient> GetRecipients(string cardCode, bool customersOnly = false)
        {
            if (!string.IsNullOrWhiteSpace(cardCode))
            {
                _log.DebugFormat("Retrieving list of email recipients for customer card code {0}", cardCode);
            }
            else
            {
                _log.Debug("Retrieving list of email recipients");
            }

            // Determine query
            var portalType = PortalUtility.Environment;
            var queryCategory = string.Empty;
            var queryName = "EmailRecipients";
            // The query category depends on the portal type. For any other portal type only an
            // error is logged, the category stays empty, and the query path becomes
            // "/EmailRecipients.aspx".
            if (portalType == PortalType.HOME)
            {
                queryCategory = "QueryPortal";
            }
            else if (portalType == PortalType.CUSTOMER)
            {
                queryCategory = "CP";
            }
            else if (portalType == PortalType.VENDOR)
            {
                queryCategory = "VendorPortal";
            }
            else
            {
                _log.Error("Failed to get list of email recipients. Unable to determine portal environment.");
            }
            _log.DebugFormat("Executing email recipient query {0}/{1}", queryCategory, queryName);

            // Execute query
            var queryList = new List<KeyValuePair<string, object>>();
            // The card code is URL-escaped before being passed as a query parameter; CustomersOnly
            // is sent as 1 or 0.
            queryList.Add(new KeyValuePair<string, object>("CardCode", Uri.EscapeDataString(cardCode)));
            queryList.Add(new KeyValuePair<string, object>("CustomersOnly", customersOnly ? 1 : 0));

            var result = _uow.QueryAsDataset($"{queryCategory}/{queryName}.aspx", queryList.ToArray());

            // Map results
            _log.Debug("Mapping email recipient query results");
            // Id is filled from the email column, so the ids the form posts back are email
            // addresses; PopulateDocumentEmailMessageModel matches on these. The mapping is lazy
            // and runs only when the list is built below.
            var recipients = result.Tables[0].AsEnumerable().Select(r => new DocumentEmailRecipient
            {
                Id = r["Email"].ToString(),
                Code = r["Code"].ToString(),
                Name = r["Name"].ToString(),
                Email = r["Email"].ToString(),
                Type = r["Type"].ToString()
            });

            // Only include recipients with valid emails
            _log.Debug("Extracting recipients with valid email addresses");
            // Rows with blank or malformed emails are dropped and the rest are sorted by name.
            // Duplicate addresses are not removed.
            return recipients.Where(x => !string.IsNullOrEmpty(x.Email)).Where(x => x.Email.IsValidEmail()).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Parse message and populate email message model
        /// </summary>
        /// <param name="model"></param>
        protected DocumentEmailMessageModel PopulateDocumentEmailMessageModel(DocumentEmailViewModel model)
        {
            // Validate bcc email if sender copy is selected
            var copyToSenderValid = (model.CopyToSender && model.Sender.IsValidEmail());
            // If the sender address is invalid, copy-to-self only logs a warning: Bcc stays null
            // and the email is still sent.
            if (model.CopyToSender && !copyToSenderValid)
            {
                _log.WarnFormat("Copy to self option selected but sender email address ('{0}') is not a valid email address.", model.Sender);
            }

            // Setup the base email message model
            var emailMessage = new DocumentEmailMessageModel
            {
                FromAddress = model.Sender,
                FromName = model.SenderName,
                Subject = model.Subject,
                Message = model.Message,
                Bcc = copyToSenderValid ? model.Sender : null,
            };

            // Populate list of to recipients from the recipients available for the selected customer
            emailMessage.ToAddresses = new List<string>();
            // The recipient query runs again for the posted customer, and a null customer is
            // turned into an empty card code. Posted ids are kept only if this fresh list contains
            // them.
            var availableRecipients = GetRecipients(model.SelectedCustomer ?? string.Empty);
            // For example, if ids A and B are posted as employees but only A is among this
            // customer's employees, only A is added. Matching ids keep their posted order and any
            // duplicates, with employees added before customers.
            if(model.SelectedEmployeeRecipientIds != null && model.SelectedEmployeeRecipientIds.Any())
            {
                var employeeIds = availableRecipients.Where(x => x.Type == "E").Select(x => x.Id).ToList();
                emailMessage.ToAddresses.AddRange(model.SelectedEmployeeRecipientIds.Where(id => employeeIds.Contains(id)));
            }
            if (model.SelectedCustomerRecipientIds != null && model.SelectedCustomerRecipientIds.Any())
            {
                var customerIds = availableRecipients.Where(x => x.Type == "C").Select(x => x.Id).ToList();
                emailMessage.ToAddresses.AddRange(model.SelectedCustomerRecipientIds.Where(id => customerIds.Contains(id)));
            }

            // ToAddresses can be empty when no posted id matched; this method does not reject that
            // case.
            return emailMessage;
        }

        /// <summary>
        /// Get document email template details
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DocumentEmailTemplateDetail GetDocumentEmailTemplateDetails(string type)
        {
            // These defaults are returned for object types, for unknown types, and for custom
            // types without a special case.
            var templateDetail = new DocumentEmailTemplateDetail()
            {
                TemplateFile = "DocumentEmailTemplate",
                TemplateCssFile = "documentEmail.css",
            };

            B1ObjectType documentType;
            DocumentEmailDocumentType emailDocumentType;

            // Determine if type is object type (basic usage of dynamic email template)
            if (Enum.TryParse<B1ObjectType>(type, out documentType))
            {
                // Any B1ObjectType name leads here, and so does any numeric string, because
                // Enum.TryParse accepts integer text even when no member has that value.
                return templateDetail;
            }
            // Determine if type is custom
            else if(Enum.TryParse<DocumentEmailDocumentType>(type, out emailDocumentType))
            {
                switch (emailDocumentType)
                {
                    // SELECTEDINVOICES is the only custom type that switches to the billing
                    // statement template and stylesheet.
                    case DocumentEmailDocumentType.SELECTEDINVOICES:
                        templateDetail.TemplateFile = "BillingStatementEmailTemplate";
                        templateDetail.TemplateCssFile = "billing-statement-email.css";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A type that parses as neither enum, including null, is logged as an error but
                // still gets the default template.
                _log.ErrorFormat("Unable to determine template details for document type {0}. Using default template for doc viewers.", type);
            }
            
            // Do not determine templates from PortalType at all

            return templateDetail;
        }

        #endregion
    }
}
