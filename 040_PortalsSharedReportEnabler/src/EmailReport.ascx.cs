using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using log4net;
using Portals.Shared.Models;
using Portals.Shared.ReportEnabler;
using Portals.Shared.ReportEnabler.Email;

using Portals.Shared.Email.Models;
using Portals.Shared.ReportEnabler.Export;
using B1ClientEnabler.Core.Data;
using Portals.Shared.ReportEnabler.Resources;

namespace Portals.Shared.ReportEnabler
{
  /// <summary>
  /// Email-report popup. Customer, sender and default values are kept in ViewState and hidden
  /// fields so they survive postbacks; validation errors go to the page's validator list.
  /// </summary>
  public class EmailReport : UserControl
  {
    #region Class Declarations

    protected static readonly ILog _log =
      LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Placeholder shown in the customer combobox and the recipient list; the getters and setters
    /// turn it into an empty code.
    /// </summary>
    private const string NONE = "(none)";

    #endregion

    #region Property Declarations

    protected Shared.Email.DocumentEmailHelper _emailHelper;
    protected BaseReportPage _baseReportPage;

    #endregion Property Declarations

    #region Controls

    protected HiddenField hdnReportName;
    protected HiddenField hdnSender;
    protected HiddenField hdnSenderName;
    protected HiddenField hdnSelectedCustomer;
    protected HiddenField hdnDefaultSubject;
    protected HiddenField hdnDefaultAttachmentType;
    protected UpdatePanel pnlEmailReport;
    protected ASPxPopupControl puEmlReport;
    protected PopupControlContentControl puEmlReportContentControl;
    protected ASPxPanel pnlEmlReportControls;
    protected Label SendTo;
    protected ASPxPanel pnlCustomers;
    protected Label lblEmailCustomer;
    protected ASPxComboBox cmbCustomer;
    protected ASPxPanel pnlEmployeeRecipients;
    protected Label lblEmailEmployeeRecipients;
    protected ASPxListBox lbEmailEmployeeRecipients;
    protected Panel pnlCustomerRecipientsLabel;
    protected Label lblEmailCustomerRecipients;
    protected Panel pnlRecipientsLabel;
    protected Label lblEmailRecipients;
    protected UpdatePanel pnlCustomerRecipients;
    protected ASPxListBox lbEmailCustomerRecipients;
    protected ASPxCheckBox chkEmailCopyToSender;
    protected Label lblEmailCopyToSender;
    protected Label lblEmailTo;
    protected ASPxLabel lblEmailToDisplay;
    protected HiddenField hdnEmailToDisplay;
    protected Label lblEmailFrom;
    protected ASPxLabel lblEmailFromDisplay;
    protected Label lblEmailSubject;
    protected ASPxTextBox txtSubject;
    protected Label lblEmailMessage;
    protected ASPxMemo txtEmailMessage;
    protected Label lblEmailAttachment;
    protected ASPxLabel lblEmailAttachmentName;
    protected Label lblEmailAttachmentType;
    protected ASPxComboBox cmbEmailAttachmentType;
    protected ValidationSummary vsEmailReport;
    protected Button btnEmailReportOk;
    protected Button btnEmailReportCancel;

    #endregion Controls

    #region Events

    public event EventHandler OnEmailReportClicked;

    /// <summary>
    /// Define and use our own delegate since we are calling this event from our subscriber.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void EmailShowMessageEventHandler(object sender, EmailShowMessageEventArgs args);
    public event EmailShowMessageEventHandler OnEmailReportSuccess;
    public event EmailShowMessageEventHandler OnEmailReportError;
    
    #endregion Events

    #region Properties

    /// <summary>
    /// The current report name, used for default subject and attachment name
    /// </summary>
    public string ReportName
    {
      get => hdnReportName.Value;
      set => hdnReportName.Value = value;
    }

    /// <summary>
    /// The list of customers for the customer/vendor selection combobox.
    /// </summary>
    public List<Choice> Customers
    {
      set
      {
        cmbCustomer.DataSource = value;
        cmbCustomer.DataBind();
      }
    }

    /// <summary>
    /// The selected customer/vendor code
    /// </summary>
    public string SelectedCustomer
    {
      get
      {
        // Starts from the value kept in ViewState and lets the combobox override it only while the
        // customer panel is shown, so a hidden combobox never replaces the stored customer.
        var customer = ViewState["SelectedCustomer"] as string ?? string.Empty;
        if (ShowCustomers)
        {
          var item = cmbCustomer.SelectedItem;
          if (item != null && item.Value != null)
          {
            var code = item.Value.ToString();
            // The "(none)" placeholder item maps to an empty code, so callers never see the
            // placeholder as a customer.
            customer = (code == NONE) ? string.Empty : code;
          }
        }

        return customer;
      }
      set
      {
        // A blank or whitespace value selects the "(none)" item, so the combobox always shows a
        // choice.
        cmbCustomer.Value = string.IsNullOrWhiteSpace(value) ? NONE : value;
        // Only the exact "(none)" text is turned into empty here; a blank value is stored as
        // given, for example "  " stays "  " in the hidden field and ViewState.
        hdnSelectedCustomer.Value = (value == NONE) ? string.Empty : value;
        ViewState["SelectedCustomer"] = hdnSelectedCustomer.Value;
      }
    }

    /// <summary>
    /// The recipients for the user's employee record (possibly multiple email address)
    /// </summary>
    public List<DocumentEmailRecipient> EmployeeRecipients
    {
      set
      {
        lbEmailEmployeeRecipients.DataSource = value;
        lbEmailEmployeeRecipients.DataBind();
      }
    }

    /// <summary>
    /// The user's employee recipient codes, e.g. Employee1 or Employee2
    /// </summary>
    public List<string> SelectedEmployeeRecipientIds
    {
      get
      {
        var ids = new List<string>();
        if (lbEmailEmployeeRecipients.SelectedValues != null)
        {
          foreach (var item in lbEmailEmployeeRecipients.SelectedValues)
          {
            ids.Add(item.ToString());
          }
        }

        return ids;
      }
    }

    /// <summary>
    /// The customer/vendor's recipients (e-mail addresses defined from their BP master data.)
    /// </summary>
    public List<DocumentEmailRecipient> CustomerRecipients
    {
      set
      {
        lbEmailCustomerRecipients.DataSource = value;
        lbEmailCustomerRecipients.DataBind();
      }
    }

    /// <summary>
    /// The customer codes, e.g. Ship/Bill for a Vendor or Customer
    /// </summary>
    public List<string> SelectedCustomerRecipientIds
    {
      get
      {
        var ids = new List<string>();
        if (lbEmailCustomerRecipients.SelectedValues != null)
        {
          foreach (var item in lbEmailCustomerRecipients.SelectedValues)
          {
            ids.Add(item.ToString());
          }
        }

        return ids;
      }
    }

    /// <summary>
    /// The logged in user.
    /// This is used for sender info & populating employee recipient choices.
    /// </summary>
    public string Sender 
    { 
      get => ViewState["Sender"] as string ?? string.Empty;
      set
      {
        ViewState["Sender"] = value;
        hdnSender.Value = value;
      }
    }

    public string SenderName
    {
      get => ViewState["SenderName"] as string ?? string.Empty;
      set
      {
        ViewState["SenderName"] = value;
        hdnSenderName.Value = value;
      }
    }

    /// <summary>
    /// Email the sender a copy of the report
    /// </summary>
    public bool CopyToSender
    {
      get { return chkEmailCopyToSender.Checked; } 
      set { chkEmailCopyToSender.Checked = value; }
    }

    /// <summary>
    /// The from e-email address for the email
    /// </summary>
    public string FromDisplay 
    { 
      get { return lblEmailFromDisplay.Text; }
      set { lblEmailFromDisplay.Text = value; }
    }

    /// <summary>
    /// The default attachment name
    /// </summary>
    public string AttachmentName
    {
      get { return lblEmailAttachmentName.Text; }
      set { lblEmailAttachmentName.Text = value; }
    }

    /// <summary>
    /// The user editable e-mail subject
    /// </summary>
    public string Subject 
    { 
      get { return txtSubject.Text; } 
      set { txtSubject.Text = value; }
    }

    /// <summary>
    /// The default email subject
    /// </summary>
    public string DefaultSubject
    {
      get => hdnDefaultSubject.Value;
      set => hdnDefaultSubject.Value = value;
    }

    /// <summary>
    /// The user editable e-mail body (text)
    /// </summary>
    public string Message                  
    { 
      get { return txtEmailMessage.Text; }
      set { txtEmailMessage.Text = value; }
    }

    /// <summary>
    /// Show/hide the customer dropdown.
    /// </summary>
    public bool ShowCustomers
    {
      get => pnlCustomers.ClientVisible;
      set => pnlCustomers.ClientVisible = value;
    }

    /// <summary>
    /// Show/hide the employee recipients dropdown
    /// </summary>
    public bool ShowEmployeeRecipients
    {
      set
      {
        pnlEmployeeRecipients.ClientVisible = value;
        pnlCustomerRecipientsLabel.Visible = value;
        pnlRecipientsLabel.Visible = !value;
      }
    }

    /// <summary>
    /// Enable/disable the customer recipient dropdown.
    /// </summary>
    public bool EnableCustomerRecipients
    {
      get => lbEmailCustomerRecipients.Enabled;
      set => lbEmailCustomerRecipients.Enabled = value;
    }

    /// <summary>
    /// The list of export choices for the dropdown
    /// </summary>
    public List<Choice> AttachmentTypes
    {
      set
      {
        cmbEmailAttachmentType.DataSource = value;
        cmbEmailAttachmentType.DataBind();
      }
    }

    /// <summary>
    /// The selected export type
    /// </summary>
    public string SelectedAttachmentType
    {
      get
      {
        var attachmentType = string.Empty;
        var item = cmbEmailAttachmentType.SelectedItem;
        if (item != null && item.Value != null)
        {
          attachmentType = item.Value.ToString();
        }

        return attachmentType;
      }
      set
      {
        cmbEmailAttachmentType.Value = value;
      }
    }

    /// <summary>
    /// The default export type (either passed from the viewer or the first item in the export combobox.)
    /// </summary>
    public string DefaultAttachmentType
    {
      get => hdnDefaultAttachmentType.Value; 
      set => hdnDefaultAttachmentType.Value = value;
    }

    #endregion Properties

    #region Events

    protected void Page_Init(object sender, EventArgs e)
    {
      _baseReportPage = (BaseReportPage)Page;

      // Makes the OK button post back asynchronously inside the email panel, so a send only
      // refreshes the popup.
      pnlEmailReport.Triggers.Add(
        new AsyncPostBackTrigger
        {
          EventName = "Click",
          ControlID = btnEmailReportOk.UniqueID
        });

      // Changing the customer refreshes only the customer recipients panel.
      pnlCustomerRecipients.Triggers.Add(
        new AsyncPostBackTrigger
        {
          EventName = "SelectedIndexChanged",
          ControlID = cmbCustomer.UniqueID
        });
    }

    /// <summary>
    /// Populate the form on the first postback.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
      // The helper is created on every request, before the first-load check, because the customer
      // change handler also needs it on postbacks.
      _emailHelper = new Shared.Email.DocumentEmailHelper(BaseReportPage.config, BaseReportPage.UOW);

      // Populates the form only on the first request; on later postbacks and callbacks the
      // controls keep their posted and ViewState values, and repopulating would overwrite the
      // user's entries.
      if (!IsPostBack && !Page.IsCallback)
      {
        ReportName = Context.Request.Params["name"];

        var viewModel = _emailHelper.GetDocumentEmailViewModel(B1AuthenticationResultData.CurrentAuthenticationResultData, "", "");
        PopulateForm(viewModel);
      }

      // Runs on every request so the attachment name follows the currently selected export type.
      SetAttachmentName(SelectedAttachmentType);
      // The "to" label is restored from the hidden field, which keeps its posted value across
      // postbacks.
      lblEmailToDisplay.Text = hdnEmailToDisplay.Value;
    }

    protected void UpdatePanel_Unload(object sender, EventArgs e)
    {
      // Re-registers the panel with the ScriptManager each time it unloads, so the panel stays
      // known to partial-page rendering when it sits inside the popup.
      RegisterUpdatePanel((UpdatePanel)sender);
    }

    protected void RegisterUpdatePanel(UpdatePanel panel)
    {
      // ScriptManager exposes no public way to re-register an UpdatePanel, so the internal
      // interface method is found by reflection; if the lookup returns null nothing is registered
      // and no error is raised.
      var methodInfo = typeof(ScriptManager).GetMethod(
          "System.Web.UI.IScriptManagerInternal.RegisterUpdatePanel",
          BindingFlags.Instance | BindingFlags.NonPublic);

      if (methodInfo != null)
      {
        methodInfo.Invoke(
          ScriptManager.GetCurrent(Page), new object[] { panel });
      }
    }

    protected void btnEmailReportOk_Click(object sender, EventArgs e)
    {
      if (OnEmailReportClicked != null)
      {
        OnEmailReportClicked(this, new EventArgs());
      }
    }

    protected void cmbEmailCustomer_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Recipients are reloaded only on a real postback; during a callback the combobox callback
      // sets the customer instead.
      if (!Page.IsCallback)
      {
        try
        {
          var cardCode = SelectedCustomer;
          var recipients = new List<DocumentEmailRecipient>();
          if (!string.IsNullOrWhiteSpace(cardCode))
          {
            recipients = _emailHelper.GetRecipients(cardCode, true);
          }

          // With no customer selected or no addresses found, the list gets one disabled "(none)"
          // entry rather than being left empty.
          var hasRecipients = recipients.Any();
          if (!hasRecipients)
          {
            _log.DebugFormat("No email recipients returned for customer card code {0}", cardCode);
            recipients = new List<DocumentEmailRecipient>
            {
              new DocumentEmailRecipient
              {
                Code = NONE,
                Name = NONE
              }
            };
          }

          CustomerRecipients = recipients;
          lbEmailCustomerRecipients.Enabled = hasRecipients;
        }
        catch (Exception ex)
        {
          // Errors are logged and swallowed, so a lookup failure leaves the earlier recipient list
          // in place.
          _log.Error(ex.Message, ex);
        }
      }
    }

    protected void cmbEmailCustomer_Callback(object sender, CallbackEventArgsBase e)
    {
      // The callback parameter is taken as the new customer code; a blank value selects "(none)".
      SelectedCustomer = e.Parameter;
    }

    #endregion Events

    #region Public Methods

    /// <summary>
    /// Validate that the user has minimally made entries that will work for the chosen document.
    /// </summary>
    /// <returns></returns>
    public bool IsValid()
    {
      var result = true;
      var errors = new List<string>();


      var employeeIds = SelectedEmployeeRecipientIds;
      var customerIds = SelectedCustomerRecipientIds;

      // At least one recipient of either kind is needed; only when both lists are empty is an
      // error added.
      var hasEmployeeIds = employeeIds != null && employeeIds.Any();
      var hasCustomerIds = customerIds != null && customerIds.Any();

      /* We currently do not enable (or have selected) a "(none)" contact person control on the email
       * control.  Therefore, we enforce this on the server.  A (none) will mean no standard contact person 
       * functionality happening at this time.
       * 
       * If both of these are empty, then flag an error.
       * */
      if (!hasEmployeeIds && !hasCustomerIds)
      {
        errors.Add(AppStrings.ResourceManager.GetString("LblEmailNoRecipients"));
      }

      // The message may hold at most 1000 characters; 1001 fails, and an empty or whitespace-only
      // message passes.
      if (!string.IsNullOrWhiteSpace(Message) && Message.Length > 1000)
      {
        errors.Add(AppStrings.ResourceManager.GetString("LblEmailMessageTooLong"));
      }

      if (string.IsNullOrWhiteSpace(SelectedAttachmentType))
      {
        errors.Add(AppStrings.ResourceManager.GetString("LblEmailAttachmentTypeRequired"));
      }

      // Every failing rule is added, so the summary lists all problems at once rather than only
      // the first.
      if (errors.Any())
      {
        AddErrorsToPageValidators(errors);
        result = false;
      }

      return result;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Creates new validators and adds them to the page for displaying in the error summary.
    /// Adding an already validated validator here wouldn't validate correctly, hence the new instances
    /// not attached anywher else.
    /// </summary>
    /// <param name="errors"></param>
    private void AddErrorsToPageValidators(List<string> errors)
    {
      foreach (var error in errors)
      {
        // Each validator is created already invalid and joins the "EmailReportGroup" group, so its
        // message shows in the summary for that group.
        var validator = new CustomValidator
        {
          ValidationGroup = "EmailReportGroup",
          IsValid = false,
          ErrorMessage = error
        };

        Page.Validators.Add(validator);
      }
    }

    /// <summary>
    /// Update the form controls.
    /// </summary>
    /// <param name="model"></param>
    private void PopulateForm(DocumentEmailViewModel model)
    {
      _log.Debug("Populating report email form from view model");

      Customers = model.Customers;
      SelectedCustomer = model.SelectedCustomer;
      EmployeeRecipients = model.EmployeeRecipients;
      CustomerRecipients = model.CustomerRecipients;
      Sender = model.Sender;
      SenderName = model.SenderName;
      CopyToSender = false;
      FromDisplay = model.FromDisplay;
      Message = string.Empty;

      ShowCustomers = model.ShowCustomers;
      ShowEmployeeRecipients = model.ShowEmployeeRecipients;

      // Customer recipients are enabled only when a customer was preselected.
      EnableCustomerRecipients = !string.IsNullOrWhiteSpace(SelectedCustomer);

      // This is the base report subject.  We keep a copy of the
      // original so it can always be reset by the user.
      Subject = string.Format(AppStrings.ResourceManager.GetString("LblEmailReportSubject"), ReportName);
      // Keeps the first generated subject so the user can reset to it later.
      DefaultSubject = Subject;

      var exportTypes = new List<string>();
      var exportType = string.Empty;

      // Choose Export Types based on the viewer type.
      switch (_baseReportPage.ViewerControlType)
      {
        case "Grid":
          exportTypes = GridReportExporter.ExportTypes;
          exportType = GridReportExporter.DEFAULT_EXPORT_TYPE;
          break;
        case "Pivot":
        case "Chart":
          exportTypes = PivotReportExporter.ExportTypes;
          exportType = PivotReportExporter.DEFAULT_EXPORT_TYPE;
          break;
      }

      // Codes stay as they are while the display names are upper-cased and sorted, for example
      // "pdf" is shown as "PDF".
      AttachmentTypes = exportTypes.Select(x => new Choice { Code = x, Name = x.ToUpper() })
        .OrderBy(x => x.Name).ToList();

      // The default is only overwritten when the viewer type supplies one, so a blank default
      // never clears an earlier value.
      if (!string.IsNullOrWhiteSpace(exportType))
      {
        DefaultAttachmentType = exportType;
      }

      SetAttachmentName(exportType);
    }

    /// <summary>
    /// Use the report name & export type to set the default attachment name.
    /// </summary>
    /// <param name="reportExportType"></param>
    private void SetAttachmentName(string reportExportType)
    {
      // With no known type the extension is "?".
      var extension = GetExtension(reportExportType);

      // Spaces in the report name become underscores, so "Sales Summary" gives "Sales_Summary" in
      // the name.
      AttachmentName = string.Format(AppStrings.ResourceManager.GetString("LblEmailReportAttachmentName"), ReportName.Replace(" ", "_"), extension);
    }

    /// <summary>
    /// Given the chosen type, define the "extension".
    /// </summary>
    /// <param name="reportExportType"></param>
    /// <returns></returns>
    private string GetExtension(string reportExportType)
    {
      // Only "pdf", "csv" and "excel" are mapped, and the match is case-sensitive; "PDF" or any
      // other value gives "?". "excel" maps to "xlsx".
      var result = "?";

      if (!string.IsNullOrWhiteSpace(reportExportType))
      {
        switch(reportExportType)
        {
          case "pdf":
            result = "pdf";
            break;
          case "csv":
            result = "csv";
            break;
          case "excel":
            result = "xlsx";
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Return a model that has the user-editable email portions of this control.
    /// </summary>
    /// <returns></returns>
    public DocumentEmailViewModel GetData()
    {
      _log.Debug("Building document email view model from form data");

      // Only the fields the user can edit are returned; the attachment type is read separately
      // through SelectedAttachmentType.
      return new DocumentEmailViewModel
      {
        SelectedCustomer = SelectedCustomer,
        SelectedEmployeeRecipientIds = SelectedEmployeeRecipientIds,
        SelectedCustomerRecipientIds = SelectedCustomerRecipientIds,
        Sender = Sender,
        SenderName = SenderName,
        CopyToSender = CopyToSender,
        Subject = Subject,
        Message = Message
      };
    }

    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Bubble any errors/messages up to the main control instead of showing them
    /// in the email modal.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="success"></param>
    public void ShowMessage(string message, bool success)
    {
      // Exactly one of the two events is raised, chosen by the success flag, and nothing happens
      // if no handler is attached.
      if (success && OnEmailReportSuccess != null)
      {
        OnEmailReportSuccess(this, new EmailShowMessageEventArgs(message));
      }

      if (!success && OnEmailReportError != null)
      {
        OnEmailReportError(this, new EmailShowMessageEventArgs(message));
      }
    }

    /// <summary>
    /// Show/hide the modal email form
    /// </summary>
    /// <param name="show"></param>
    public void Show(bool show)
    {
      // Only sets whether the popup opens when the page loads, so the effect is seen on the next
      // render.
      puEmlReport.ShowOnPageLoad = show;
    }

    #endregion Public Methods
  }
}
