namespace Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class AppStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal AppStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.AppStrings", global::System.Reflection.Assembly.Load("App_GlobalResources"));
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccessExpenseDenied {
            get {
                return ResourceManager.GetString("AccessExpenseDenied", resourceCulture);
            }
        }
        
        internal static string AccessRequestDenied {
            get {
                return ResourceManager.GetString("AccessRequestDenied", resourceCulture);
            }
        }

        internal static string AddedCreditCardLinesToClaim {
            get {
                return ResourceManager.GetString("AddedCreditCardLinesToClaim", resourceCulture);
            }
        }
        
        internal static string AddedCreditCardLinesToClaimFailed {
            get {
                return ResourceManager.GetString("AddedCreditCardLinesToClaimFailed", resourceCulture);
            }
        }
        
        internal static string AddExpenseOwnerNotLoggedIn {
            get {
                return ResourceManager.GetString("AddExpenseOwnerNotLoggedIn", resourceCulture);
            }
        }
        
        internal static string AddExpenseToDashboardFailed {
            get {
                return ResourceManager.GetString("AddExpenseToDashboardFailed", resourceCulture);
            }
        }
        
        internal static string AttachmentAdded {
            get {
                return ResourceManager.GetString("AttachmentAdded", resourceCulture);
            }
        }
        
        internal static string AttachmentsAttachError {
            get {
                return ResourceManager.GetString("AttachmentsAttachError", resourceCulture);
            }
        }

        internal static string AttachmentsDeleteError {
            get {
                return ResourceManager.GetString("AttachmentsDeleteError", resourceCulture);
            }
        }

        internal static string AttachmentsDownloadError {
            get {
                return ResourceManager.GetString("AttachmentsDownloadError", resourceCulture);
            }
        }

        internal static string AttachmentsEmptyFileWarning {
            get {
                return ResourceManager.GetString("AttachmentsEmptyFileWarning", resourceCulture);
            }
        }

        internal static string AttachmentsUploadError {
            get {
                return ResourceManager.GetString("AttachmentsUploadError", resourceCulture);
            }
        }

        internal static string AttachmentTypeNotAllowed {
            get {
                return ResourceManager.GetString("AttachmentTypeNotAllowed", resourceCulture);
            }
        }
        
        internal static string AttachmentUpdated {
            get {
                return ResourceManager.GetString("AttachmentUpdated", resourceCulture);
            }
        }
        
        internal static string AutoSaveClaimFailed {
            get {
                return ResourceManager.GetString("AutoSaveClaimFailed", resourceCulture);
            }
        }
        
        internal static string AutoSaveClaimSuccessful {
            get {
                return ResourceManager.GetString("AutoSaveClaimSuccessful", resourceCulture);
            }
        }

        internal static string BookingForRequestUpdated {
            get {
                return ResourceManager.GetString("BookingForRequestUpdated", resourceCulture);
            }
        }
        
        internal static string BreadcrumbBrutos {
            get {
                return ResourceManager.GetString("BreadcrumbBrutos", resourceCulture);
            }
        }
        
        internal static string BreadcrumbCustomerSearch {
            get {
                return ResourceManager.GetString("BreadcrumbCustomerSearch", resourceCulture);
            }
        }
        
        internal static string BreadcrumbDashboard {
            get {
                return ResourceManager.GetString("BreadcrumbDashboard", resourceCulture);
            }
        }
        
        internal static string BreadcrumbDashboardEdit {
            get {
                return ResourceManager.GetString("BreadcrumbDashboardEdit", resourceCulture);
            }
        }
        
        internal static string BreadcrumbDeliveryDetails {
            get {
                return ResourceManager.GetString("BreadcrumbDeliveryDetails", resourceCulture);
            }
        }
        
        internal static string BreadcrumbDeliveryRerpot {
            get {
                return ResourceManager.GetString("BreadcrumbDeliveryRerpot", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseBookingPaymentDetail {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseBookingPaymentDetail", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseBookingQueue {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseBookingQueue", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseCreditCardLines {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseCreditCardLines", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseEditClaim {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseEditClaim", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseEditRequest {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseEditRequest", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseExpenseBooking {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseExpenseBooking", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseImportCreditCardLines {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseImportCreditCardLines", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseNewClaim {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseNewClaim", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseNewRequest {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseNewRequest", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpensePaymentQueue {
            get {
                return ResourceManager.GetString("BreadcrumbExpensePaymentQueue", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseUserDashboard {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseUserDashboard", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseViewClaim {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseViewClaim", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseViewClaimEmail {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseViewClaimEmail", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseViewRequest {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseViewRequest", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExpenseViewRequestEmail {
            get {
                return ResourceManager.GetString("BreadcrumbExpenseViewRequestEmail", resourceCulture);
            }
        }
        
        internal static string BreadcrumbExternalPage {
            get {
                return ResourceManager.GetString("BreadcrumbExternalPage", resourceCulture);
            }
        }
        
        internal static string BreadcrumbHome {
            get {
                return ResourceManager.GetString("BreadcrumbHome", resourceCulture);
            }
        }
        
        internal static string BreadcrumbInvoiceDetails {
            get {
                return ResourceManager.GetString("BreadcrumbInvoiceDetails", resourceCulture);
            }
        }
        
        internal static string BreadcrumbJalteToOrderFinalizeOrder {
            get {
                return ResourceManager.GetString("BreadcrumbJalteToOrderFinalizeOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbJalteToOrderFinalizeQuote {
            get {
                return ResourceManager.GetString("BreadcrumbJalteToOrderFinalizeQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbJalteToOrderOrderForm {
            get {
                return ResourceManager.GetString("BreadcrumbJalteToOrderOrderForm", resourceCulture);
            }
        }
        
        internal static string BreadcrumbJalteToOrderQuoteForm {
            get {
                return ResourceManager.GetString("BreadcrumbJalteToOrderQuoteForm", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderCreateOrder {
            get {
                return ResourceManager.GetString("BreadcrumbOrderCreateOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderEdit {
            get {
                return ResourceManager.GetString("BreadcrumbOrderEdit", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderEditOrder {
            get {
                return ResourceManager.GetString("BreadcrumbOrderEditOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderEditQuote {
            get {
                return ResourceManager.GetString("BreadcrumbOrderEditQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderOrder {
            get {
                return ResourceManager.GetString("BreadcrumbOrderOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderPlace {
            get {
                return ResourceManager.GetString("BreadcrumbOrderPlace", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderPlaceOrder {
            get {
                return ResourceManager.GetString("BreadcrumbOrderPlaceOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderPlaceQuote {
            get {
                return ResourceManager.GetString("BreadcrumbOrderPlaceQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderQuickAdd {
            get {
                return ResourceManager.GetString("BreadcrumbOrderQuickAdd", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderQuote {
            get {
                return ResourceManager.GetString("BreadcrumbOrderQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderReview {
            get {
                return ResourceManager.GetString("BreadcrumbOrderReview", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderReviewOrder {
            get {
                return ResourceManager.GetString("BreadcrumbOrderReviewOrder", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderReviewQuote {
            get {
                return ResourceManager.GetString("BreadcrumbOrderReviewQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbOrderSummary {
            get {
                return ResourceManager.GetString("BreadcrumbOrderSummary", resourceCulture);
            }
        }
        
        internal static string BreadcrumbPlaceOrderListCusts {
            get {
                return ResourceManager.GetString("BreadcrumbPlaceOrderListCusts", resourceCulture);
            }
        }
        
        internal static string BreadcrumbPlaceQuoteListCusts {
            get {
                return ResourceManager.GetString("BreadcrumbPlaceQuoteListCusts", resourceCulture);
            }
        }
        
        internal static string BreadcrumbQuoteCreateQuote {
            get {
                return ResourceManager.GetString("BreadcrumbQuoteCreateQuote", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesOrderDetails {
            get {
                return ResourceManager.GetString("BreadcrumbSalesOrderDetails", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesQuoteDetails {
            get {
                return ResourceManager.GetString("BreadcrumbSalesQuoteDetails", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesUser {
            get {
                return ResourceManager.GetString("BreadcrumbSalesUser", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesUserActivityEdit {
            get {
                return ResourceManager.GetString("BreadcrumbSalesUserActivityEdit", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesUserActivityView {
            get {
                return ResourceManager.GetString("BreadcrumbSalesUserActivityView", resourceCulture);
            }
        }
        
        internal static string BreadcrumbSalesUserAddNew {
            get {
                return ResourceManager.GetString("BreadcrumbSalesUserAddNew", resourceCulture);
            }
        }
        
        internal static string ClaimAddedToDashboard {
            get {
                return ResourceManager.GetString("ClaimAddedToDashboard", resourceCulture);
            }
        }
        
        internal static string ClaimAddedToDashboardFailed {
            get {
                return ResourceManager.GetString("ClaimAddedToDashboardFailed", resourceCulture);
            }
        }
        
        internal static string ClaimAlreadyContainsGLAllocations {
            get {
                return ResourceManager.GetString("ClaimAlreadyContainsGLAllocations", resourceCulture);
            }
        }
        
        internal static string ClaimApprovalFailed {
            get {
                return ResourceManager.GetString("ClaimApprovalFailed", resourceCulture);
            }
        }
        
        internal static string ClaimApproved {
            get {
                return ResourceManager.GetString("ClaimApproved", resourceCulture);
            }
        }
        
        internal static string ClaimSuccessfullyDeleted {
            get {
                return ResourceManager.GetString("ClaimSuccessfullyDeleted", resourceCulture);
            }
        }
        
        internal static string ClaimSuccessfullySubmitted {
            get {
                return ResourceManager.GetString("ClaimSuccessfullySubmitted", resourceCulture);
            }
        }

        internal static string ColAction {
            get {
                return ResourceManager.GetString("ColAction", resourceCulture);
            }
        }

        internal static string ColLayoutName {
            get {
                return ResourceManager.GetString("ColLayoutName", resourceCulture);
            }
        }


        internal static string CurrencyDecimalSeparator {
            get {
                return ResourceManager.GetString("CurrencyDecimalSeparator", resourceCulture);
            }
        }
        
        internal static string CurrencyFormat {
            get {
                return ResourceManager.GetString("CurrencyFormat", resourceCulture);
            }
        }
        
        internal static string CurrencySymbol {
            get {
                return ResourceManager.GetString("CurrencySymbol", resourceCulture);
            }
        }
        
        internal static string CurrencyThousandsSeparator {
            get {
                return ResourceManager.GetString("CurrencyThousandsSeparator", resourceCulture);
            }
        }

        internal static string CustomizationWindowCaption {
            get {
                return ResourceManager.GetString("CustomizationWindowCaption", resourceCulture);
            }
        }

        internal static string DateFormat {
            get {
                return ResourceManager.GetString("DateFormat", resourceCulture);
            }
        }
        
        internal static string DeliveryReportNoDeliveries {
            get {
                return ResourceManager.GetString("DeliveryReportNoDeliveries", resourceCulture);
            }
        }

        internal static string Edit_FilterControl_AddCondition {
            get {
                return ResourceManager.GetString("Edit_FilterControl_AddCondition", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_AddConditionHint {
            get {
                return ResourceManager.GetString("Edit_FilterControl_AddConditionHint", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_AddGroup {
            get {
                return ResourceManager.GetString("Edit_FilterControl_AddGroup", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_AddValueHint {
            get {
                return ResourceManager.GetString("Edit_FilterControl_AddValueHint", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_AggregateType {
            get {
                return ResourceManager.GetString("Edit_FilterControl_AggregateType", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_BetweenAnd {
            get {
                return ResourceManager.GetString("Edit_FilterControl_BetweenAnd", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_Cancel {
            get {
                return ResourceManager.GetString("Edit_FilterControl_Cancel", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_ClauseType {
            get {
                return ResourceManager.GetString("Edit_FilterControl_ClauseType", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_ClearFilter {
            get {
                return ResourceManager.GetString("Edit_FilterControl_ClearFilter", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_DateTimeOperatorMenuCaption {
            get {
                return ResourceManager.GetString("Edit_FilterControl_DateTimeOperatorMenuCaption", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_Empty {
            get {
                return ResourceManager.GetString("Edit_FilterControl_Empty", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_EmptyEnter {
            get {
                return ResourceManager.GetString("Edit_FilterControl_EmptyEnter", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_GroupType {
            get {
                return ResourceManager.GetString("Edit_FilterControl_GroupType", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_Not {
            get {
                return ResourceManager.GetString("Edit_FilterControl_Not", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_OK {
            get {
                return ResourceManager.GetString("Edit_FilterControl_OK", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_OperandTypeButtonHint {
            get {
                return ResourceManager.GetString("Edit_FilterControl_OperandTypeButtonHint", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_PopupHeaderText {
            get {
                return ResourceManager.GetString("Edit_FilterControl_PopupHeaderText", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_Remove {
            get {
                return ResourceManager.GetString("Edit_FilterControl_Remove", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_RemoveConditionHint {
            get {
                return ResourceManager.GetString("Edit_FilterControl_RemoveConditionHint", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_ShowFilterControl {
            get {
                return ResourceManager.GetString("Edit_FilterControl_ShowFilterControl", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_TextFilterTabCaption {
            get {
                return ResourceManager.GetString("Edit_FilterControl_TextFilterTabCaption", resourceCulture);
            }
        }
        
        internal static string Edit_FilterControl_VisualFilterTabCaption {
            get {
                return ResourceManager.GetString("Edit_FilterControl_VisualFilterTabCaption", resourceCulture);
            }
        }

        internal static string ExpenseAddedToDashboard {
            get {
                return ResourceManager.GetString("ExpenseAddedToDashboard", resourceCulture);
            }
        }
        
        internal static string ExpenseAlreadyContainsGLAllocations {
            get {
                return ResourceManager.GetString("ExpenseAlreadyContainsGLAllocations", resourceCulture);
            }
        }
        
        internal static string ExpenseApprovalFailed {
            get {
                return ResourceManager.GetString("ExpenseApprovalFailed", resourceCulture);
            }
        }
        
        internal static string ExpenseApproved {
            get {
                return ResourceManager.GetString("ExpenseApproved", resourceCulture);
            }
        }
        
        internal static string ExpenseApprovedSubject {
            get {
                return ResourceManager.GetString("ExpenseApprovedSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseBooked {
            get {
                return ResourceManager.GetString("ExpenseBooked", resourceCulture);
            }
        }
        
        internal static string ExpenseClaim {
            get {
                return ResourceManager.GetString("ExpenseClaim", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimApprovalEmailBody {
            get {
                return ResourceManager.GetString("ExpenseClaimApprovalEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimApprovalEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseClaimApprovalEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimApproved {
            get {
                return ResourceManager.GetString("ExpenseClaimApproved", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimApprovedEmailBody {
            get {
                return ResourceManager.GetString("ExpenseClaimApprovedEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimApprovedEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseClaimApprovedEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimRejected {
            get {
                return ResourceManager.GetString("ExpenseClaimRejected", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimRejectedEmailBody {
            get {
                return ResourceManager.GetString("ExpenseClaimRejectedEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimRejectedEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseClaimRejectedEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimRequiresApproval {
            get {
                return ResourceManager.GetString("ExpenseClaimRequiresApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimSubmitted {
            get {
                return ResourceManager.GetString("ExpenseClaimSubmitted", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimSubmittedApproval {
            get {
                return ResourceManager.GetString("ExpenseClaimSubmittedApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseClaimSubmittedForApproval {
            get {
                return ResourceManager.GetString("ExpenseClaimSubmittedForApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseRejected {
            get {
                return ResourceManager.GetString("ExpenseRejected", resourceCulture);
            }
        }
        
        internal static string ExpenseRejectedFailed {
            get {
                return ResourceManager.GetString("ExpenseRejectedFailed", resourceCulture);
            }
        }
        
        internal static string ExpenseRejectedSubject {
            get {
                return ResourceManager.GetString("ExpenseRejectedSubject", resourceCulture);
            }
        }

        internal static string ExpenseRemovedFromDashboard {
            get {
                return ResourceManager.GetString("ExpenseRemovedFromDashboard", resourceCulture);
            }
        }
        
        internal static string ExpenseRequest {
            get {
                return ResourceManager.GetString("ExpenseRequest", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestApprovalEmailBody {
            get {
                return ResourceManager.GetString("ExpenseRequestApprovalEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestApprovalEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseRequestApprovalEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestApproved {
            get {
                return ResourceManager.GetString("ExpenseRequestApproved", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestApprovedEmailBody {
            get {
                return ResourceManager.GetString("ExpenseRequestApprovedEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestApprovedEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseRequestApprovedEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestBooked {
            get {
                return ResourceManager.GetString("ExpenseRequestBooked", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestBookedEmailBody {
            get {
                return ResourceManager.GetString("ExpenseRequestBookedEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestBookedEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseRequestBookedEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestRejected {
            get {
                return ResourceManager.GetString("ExpenseRequestRejected", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestRejectedEmailBody {
            get {
                return ResourceManager.GetString("ExpenseRequestRejectedEmailBody", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestRejectedEmailSubject {
            get {
                return ResourceManager.GetString("ExpenseRequestRejectedEmailSubject", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestRequiresApproval {
            get {
                return ResourceManager.GetString("ExpenseRequestRequiresApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseRequests {
            get {
                return ResourceManager.GetString("ExpenseRequests", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestSubmitted {
            get {
                return ResourceManager.GetString("ExpenseRequestSubmitted", resourceCulture);
            }
        }
        
        internal static string ExpenseRequestSubmittedForApproval {
            get {
                return ResourceManager.GetString("ExpenseRequestSubmittedForApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseRequiresApproval {
            get {
                return ResourceManager.GetString("ExpenseRequiresApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseSubmittedForApproval {
            get {
                return ResourceManager.GetString("ExpenseSubmittedForApproval", resourceCulture);
            }
        }
        
        internal static string ExpenseSuccessfullyDeleted {
            get {
                return ResourceManager.GetString("ExpenseSuccessfullyDeleted", resourceCulture);
            }
        }
        
        internal static string ExpenseSuccessfullySubmitted {
            get {
                return ResourceManager.GetString("ExpenseSuccessfullySubmitted", resourceCulture);
            }
        }
        
        internal static string ExpenseTypeRequired {
            get {
                return ResourceManager.GetString("ExpenseTypeRequired", resourceCulture);
            }
        }

        internal static string FailedToCompleteBooking {
            get {
                return ResourceManager.GetString("FailedToCompleteBooking", resourceCulture);
            }
        }
        
        internal static string FailedToCopyCliam {
            get {
                return ResourceManager.GetString("FailedToCopyCliam", resourceCulture);
            }
        }
        
        internal static string FailedToCopyExpense {
            get {
                return ResourceManager.GetString("FailedToCopyExpense", resourceCulture);
            }
        }
        
        internal static string FailedToCopyRequest {
            get {
                return ResourceManager.GetString("FailedToCopyRequest", resourceCulture);
            }
        }
        
        internal static string FailedToCopyRequestToClaim {
            get {
                return ResourceManager.GetString("FailedToCopyRequestToClaim", resourceCulture);
            }
        }
        
        internal static string FailedToDeleteClaim {
            get {
                return ResourceManager.GetString("FailedToDeleteClaim", resourceCulture);
            }
        }
        
        internal static string FailedToDeleteExpense {
            get {
                return ResourceManager.GetString("FailedToDeleteExpense", resourceCulture);
            }
        }
        
        internal static string FailedToDeleteRequest {
            get {
                return ResourceManager.GetString("FailedToDeleteRequest", resourceCulture);
            }
        }
        
        internal static string FailedToImportCreditCardLines {
            get {
                return ResourceManager.GetString("FailedToImportCreditCardLines", resourceCulture);
            }
        }
        
        internal static string FailedToImportFile {
            get {
                return ResourceManager.GetString("FailedToImportFile", resourceCulture);
            }
        }
        
        internal static string FailedToImportFileType {
            get {
                return ResourceManager.GetString("FailedToImportFileType", resourceCulture);
            }
        }
        
        internal static string FailedToSaveImportedLines {
            get {
                return ResourceManager.GetString("FailedToSaveImportedLines", resourceCulture);
            }
        }
        
        internal static string FailedToSaveNewClaim {
            get {
                return ResourceManager.GetString("FailedToSaveNewClaim", resourceCulture);
            }
        }
        
        internal static string FailedToSaveNewExpense {
            get {
                return ResourceManager.GetString("FailedToSaveNewExpense", resourceCulture);
            }
        }
        
        internal static string FailedToSaveNewRequest {
            get {
                return ResourceManager.GetString("FailedToSaveNewRequest", resourceCulture);
            }
        }
        
        internal static string FailedToSubmitClaim {
            get {
                return ResourceManager.GetString("FailedToSubmitClaim", resourceCulture);
            }
        }
        
        internal static string FailedToSubmitExpense {
            get {
                return ResourceManager.GetString("FailedToSubmitExpense", resourceCulture);
            }
        }
        
        internal static string FailedToSubmitRequest {
            get {
                return ResourceManager.GetString("FailedToSubmitRequest", resourceCulture);
            }
        }
        
        internal static string FailedToUpdateBooking {
            get {
                return ResourceManager.GetString("FailedToUpdateBooking", resourceCulture);
            }
        }
        
        internal static string FailedToUpdateExpense {
            get {
                return ResourceManager.GetString("FailedToUpdateExpense", resourceCulture);
            }
        }
        
        internal static string FailedToUpdateRequest {
            get {
                return ResourceManager.GetString("FailedToUpdateRequest", resourceCulture);
            }
        }

        internal static string FileSizeWarning {
            get {
                return ResourceManager.GetString("FileSizeWarning", resourceCulture);
            }
        }

        internal static string FileTypeWarning {
            get {
                return ResourceManager.GetString("FileTypeWarning", resourceCulture);
            }
        }

        internal static string Freight1LC {
            get {
                return ResourceManager.GetString("Freight1LC", resourceCulture);
            }
        }
        
        internal static string Freight1TaxCode {
            get {
                return ResourceManager.GetString("Freight1TaxCode", resourceCulture);
            }
        }
        
        internal static string Freight2LC {
            get {
                return ResourceManager.GetString("Freight2LC", resourceCulture);
            }
        }
        
        internal static string Freight2TaxCode {
            get {
                return ResourceManager.GetString("Freight2TaxCode", resourceCulture);
            }
        }
        
        internal static string Freight3LC {
            get {
                return ResourceManager.GetString("Freight3LC", resourceCulture);
            }
        }
        
        internal static string Freight3TaxCode {
            get {
                return ResourceManager.GetString("Freight3TaxCode", resourceCulture);
            }
        }

        internal static string Grid_Alt_Collapse {
            get {
                return ResourceManager.GetString("Grid_Alt_Collapse", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_DragAndDropHideColumnIcon {
            get {
                return ResourceManager.GetString("Grid_Alt_DragAndDropHideColumnIcon", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_Expand {
            get {
                return ResourceManager.GetString("Grid_Alt_Expand", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_FilterRowButton {
            get {
                return ResourceManager.GetString("Grid_Alt_FilterRowButton", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_HeaderFilterButton {
            get {
                return ResourceManager.GetString("Grid_Alt_HeaderFilterButton", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_HeaderFilterButtonActive {
            get {
                return ResourceManager.GetString("Grid_Alt_HeaderFilterButtonActive", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_SortedAscending {
            get {
                return ResourceManager.GetString("Grid_Alt_SortedAscending", resourceCulture);
            }
        }
        
        internal static string Grid_Alt_SortedDescending {
            get {
                return ResourceManager.GetString("Grid_Alt_SortedDescending", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterBeginsWith {
            get {
                return ResourceManager.GetString("Grid_AutoFilterBeginsWith", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterContains {
            get {
                return ResourceManager.GetString("Grid_AutoFilterContains", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterDoesNotContain {
            get {
                return ResourceManager.GetString("Grid_AutoFilterDoesNotContain", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterEndsWith {
            get {
                return ResourceManager.GetString("Grid_AutoFilterEndsWith", resourceCulture);
            }
        }

        internal static string Grid_FilterRowCriteriaAbsent {
            get {
                return ResourceManager.GetString("Grid_FilterRowCriteriaAbsent", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowInfoSearch {
            get {
                return ResourceManager.GetString("Grid_FilterRowInfoSearch", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowInfoText {
            get {
                return ResourceManager.GetString("Grid_FilterRowInfoText", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowOperatorType {
            get {
                return ResourceManager.GetString("Grid_FilterRowOperatorType", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_Between {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_Between", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_Contains {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_Contains", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_Equals {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_Equals", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_Greater {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_Greater", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_GreaterOrEqual {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_GreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_Less {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_Less", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_LessOrEqual {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_LessOrEqual", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowPopup_NotEqual {
            get {
                return ResourceManager.GetString("Grid_FilterRowPopup_NotEqual", resourceCulture);
            }
        }
        
        internal static string Grid_FilterRowStatusAllPages {
            get {
                return ResourceManager.GetString("Grid_FilterRowStatusAllPages", resourceCulture);
            }
        }

        internal static string Grid_FilterRowStatusEmpty {
            get {
                return ResourceManager.GetString("Grid_FilterRowStatusEmpty", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterAll {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterAll", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterBlanks {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterBlanks", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterClear {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterClear", resourceCulture);
            }
        }

        internal static string Grid_HeaderFilterCustomValue {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterCustomValue", resourceCulture);
            }
        }

        internal static string Grid_HeaderFilterNonBlanks {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterNonBlanks", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterOK {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterOK", resourceCulture);
            }
        }
        
        internal static string Grid_NewRow {
            get {
                return ResourceManager.GetString("Grid_NewRow", resourceCulture);
            }
        }
        
        internal static string Grid_PageFooterRowCount {
            get {
                return ResourceManager.GetString("Grid_PageFooterRowCount", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_First {
            get {
                return ResourceManager.GetString("Grid_PageRow_First", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_Last {
            get {
                return ResourceManager.GetString("Grid_PageRow_Last", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_Next {
            get {
                return ResourceManager.GetString("Grid_PageRow_Next", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_NextPages {
            get {
                return ResourceManager.GetString("Grid_PageRow_NextPages", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_Prev {
            get {
                return ResourceManager.GetString("Grid_PageRow_Prev", resourceCulture);
            }
        }
        
        internal static string Grid_PageRow_PrevPages {
            get {
                return ResourceManager.GetString("Grid_PageRow_PrevPages", resourceCulture);
            }
        }
        
        internal static string Grid_SummaryAverage {
            get {
                return ResourceManager.GetString("Grid_SummaryAverage", resourceCulture);
            }
        }
        
        internal static string Grid_SummaryCount {
            get {
                return ResourceManager.GetString("Grid_SummaryCount", resourceCulture);
            }
        }
        
        internal static string Grid_SummaryMax {
            get {
                return ResourceManager.GetString("Grid_SummaryMax", resourceCulture);
            }
        }

        internal static string Grid_SummaryMin {
            get {
                return ResourceManager.GetString("Grid_SummaryMin", resourceCulture);
            }
        }

        internal static string Grid_SummarySum {
            get {
                return ResourceManager.GetString("Grid_SummarySum", resourceCulture);
            }
        }
        
        internal static string Grid_SummaryTotal {
            get {
                return ResourceManager.GetString("Grid_SummaryTotal", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarButtonFilter {
            get {
                return ResourceManager.GetString("Grid_StatusBarButtonFilter", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarButtonRow {
            get {
                return ResourceManager.GetString("Grid_StatusBarButtonRow", resourceCulture);
            }
        }

        internal static string Grid_StatusBarButtonSearch {
            get {
                return ResourceManager.GetString("Grid_StatusBarButtonSearch", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarButtonGroups {
            get {
                return ResourceManager.GetString("Grid_StatusBarButtonGroups", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarPanelFilterText {
            get {
                return ResourceManager.GetString("Grid_StatusBarPanelFilterText", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarPanelRowText {
            get {
                return ResourceManager.GetString("Grid_StatusBarPanelRowText", resourceCulture);
            }
        }

        internal static string Grid_StatusBarPanelSearchText {
            get {
                return ResourceManager.GetString("Grid_StatusBarPanelSearchText", resourceCulture);
            }
        }
        
        internal static string Grid_StatusBarPanelGroupText {
            get {
                return ResourceManager.GetString("Grid_StatusBarPanelGroupText", resourceCulture);
            }
        }
        
        internal static string InvoiceMode {
            get {
                return ResourceManager.GetString("InvoiceMode", resourceCulture);
            }
        }
        
        internal static string LoadingDocumentPlease_Wait {
            get {
                return ResourceManager.GetString("LoadingDocumentPlease_Wait", resourceCulture);
            }
        }

        internal static string MaximumAttachments {
            get {
                return ResourceManager.GetString("MaximumAttachments", resourceCulture);
            }
        }

        internal static string ModalFormCancelButton {
            get {
                return ResourceManager.GetString("ModalFormCancelButton", resourceCulture);
            }
        }

        internal static string ModalFormDeleteGridRowMessage {
            get {
                return ResourceManager.GetString("ModalFormDeleteGridRowMessage", resourceCulture);
            }
        }

        internal static string ModalFormDeleteTitle {
            get {
                return ResourceManager.GetString("ModalFormDeleteTitle", resourceCulture);
            }
        }

        internal static string ModalFormOkButton {
            get {
                return ResourceManager.GetString("ModalFormOkButton", resourceCulture);
            }
        }

        internal static string ModalFormResetDefaultsMessage {
            get {
                return ResourceManager.GetString("ModalFormResetDefaultsMessage", resourceCulture);
            }
        }

        internal static string ModalFormResetDefaultsMessageTitle {
            get {
                return ResourceManager.GetString("ModalFormResetDefaultsMessageTitle", resourceCulture);
            }
        }

        internal static string NotuseOneRow_Id {
            get {
                return ResourceManager.GetString("NotuseOneRow_Id", resourceCulture);
            }
        }

        internal static string NoUser {
            get {
                return ResourceManager.GetString("NoUser", resourceCulture);
            }
        }

        internal static string PageSizeExceededMessage {
            get {
                return ResourceManager.GetString("PageSizeExceededMessage", resourceCulture);
            }
        }
        
        internal static string PlaceOrderForCustomerInCSR {
            get {
                return ResourceManager.GetString("PlaceOrderForCustomerInCSR", resourceCulture);
            }
        }
        
        internal static string RequestAlreadyContainsGLAllocations {
            get {
                return ResourceManager.GetString("RequestAlreadyContainsGLAllocations", resourceCulture);
            }
        }
        
        internal static string RequestApprovalFailed {
            get {
                return ResourceManager.GetString("RequestApprovalFailed", resourceCulture);
            }
        }

        internal static string RequestCopiedAsClaim {
            get {
                return ResourceManager.GetString("RequestCopiedAsClaim", resourceCulture);
            }
        }
        
        internal static string RequestSubmittedForApproval {
            get {
                return ResourceManager.GetString("RequestSubmittedForApproval", resourceCulture);
            }
        }
        
        internal static string SaveClaimForApprovalFail {
            get {
                return ResourceManager.GetString("SaveClaimForApprovalFail", resourceCulture);
            }
        }
        
        internal static string SaveRequestForApprovalFail {
            get {
                return ResourceManager.GetString("SaveRequestForApprovalFail", resourceCulture);
            }
        }
        
        internal static string SignatureAlt {
            get {
                return ResourceManager.GetString("SignatureAlt", resourceCulture);
            }
        }
        
        internal static string TaxCode_ID {
            get {
                return ResourceManager.GetString("TaxCode_ID", resourceCulture);
            }
        }
        
        internal static string UnexpectedUnknownErrorCode {
            get {
                return ResourceManager.GetString("UnexpectedUnknownErrorCode", resourceCulture);
            }
        }
        
        internal static string UnhandledExceptionRaiseIncidentMessage {
            get {
                return ResourceManager.GetString("UnhandledExceptionRaiseIncidentMessage", resourceCulture);
            }
        }
        
        internal static string UnhandledExceptionTitleMessageFormat {
            get {
                return ResourceManager.GetString("UnhandledExceptionTitleMessageFormat", resourceCulture);
            }
        }
        
        internal static string UpdatedCreditCardLinesToClaim {
            get {
                return ResourceManager.GetString("UpdatedCreditCardLinesToClaim", resourceCulture);
            }
        }
        
        internal static string UrlRedirectInvalidMessage {
            get {
                return ResourceManager.GetString("UrlRedirectInvalidMessage", resourceCulture);
            }
        }
        
        internal static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        internal static string UserId {
            get {
                return ResourceManager.GetString("UserId", resourceCulture);
            }
        }
        
        internal static string UserInvalidMessage {
            get {
                return ResourceManager.GetString("UserInvalidMessage", resourceCulture);
            }
        }
        
        internal static string ValidateReceiptDate {
            get {
                return ResourceManager.GetString("ValidateReceiptDate", resourceCulture);
            }
        }
    }
}
