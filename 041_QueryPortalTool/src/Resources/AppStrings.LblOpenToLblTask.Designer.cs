namespace Resources {
    internal partial class AppStrings {
        
        internal static string LblOpenFieldList {
            get {
                return ResourceManager.GetString("LblOpenFieldList", resourceCulture);
            }
        }
        
        internal static string LblOpenGLAllocation {
            get {
                return ResourceManager.GetString("LblOpenGLAllocation", resourceCulture);
            }
        }
        
        internal static string LblOpenMapQuest {
            get {
                return ResourceManager.GetString("LblOpenMapQuest", resourceCulture);
            }
        }
        
        internal static string LblOpportunities {
            get {
                return ResourceManager.GetString("LblOpportunities", resourceCulture);
            }
        }
        
        internal static string LblOpportunitiesCount {
            get {
                return ResourceManager.GetString("LblOpportunitiesCount", resourceCulture);
            }
        }
        
        internal static string LblOpportunity {
            get {
                return ResourceManager.GetString("LblOpportunity", resourceCulture);
            }
        }
        
        internal static string LblOpportunityDetails {
            get {
                return ResourceManager.GetString("LblOpportunityDetails", resourceCulture);
            }
        }
        
        internal static string LblOppZeroValidation {
            get {
                return ResourceManager.GetString("LblOppZeroValidation", resourceCulture);
            }
        }
        
        internal static string LblOrder {
            get {
                return ResourceManager.GetString("LblOrder", resourceCulture);
            }
        }
        
        internal static string LblOrderGo {
            get {
                return ResourceManager.GetString("LblOrderGo", resourceCulture);
            }
        }
        
        internal static string LblOrderNotes {
            get {
                return ResourceManager.GetString("LblOrderNotes", resourceCulture);
            }
        }
        
        internal static string LblOrderPad {
            get {
                return ResourceManager.GetString("LblOrderPad", resourceCulture);
            }
        }
        
        internal static string LblOrderPadSummary {
            get {
                return ResourceManager.GetString("LblOrderPadSummary", resourceCulture);
            }
        }
        
        internal static string LblOrderStamp {
            get {
                return ResourceManager.GetString("LblOrderStamp", resourceCulture);
            }
        }
        
        internal static string LblOrderSummaryStep {
            get {
                return ResourceManager.GetString("LblOrderSummaryStep", resourceCulture);
            }
        }
        
        internal static string LblOverride {
            get {
                return ResourceManager.GetString("LblOverride", resourceCulture);
            }
        }
        
        internal static string LblPageSize {
            get {
                return ResourceManager.GetString("LblPageSize", resourceCulture);
            }
        }
        
        internal static string LblPaid {
            get {
                return ResourceManager.GetString("LblPaid", resourceCulture);
            }
        }
        
        internal static string LblPaidBy {
            get {
                return ResourceManager.GetString("LblPaidBy", resourceCulture);
            }
        }
        
        internal static string LblPallete {
            get {
                return ResourceManager.GetString("LblPallete", resourceCulture);
            }
        }
        
        internal static string LblParamDropDownDefault {
            get {
                return ResourceManager.GetString("LblParamDropDownDefault", resourceCulture);
            }
        }
        
        internal static string LblPasswordExpired {
            get {
                return ResourceManager.GetString("LblPasswordExpired", resourceCulture);
            }
        }
        
        internal static string LblPasswordLength {
            get {
                return ResourceManager.GetString("LblPasswordLength", resourceCulture);
            }
        }
        
        internal static string LblPasswordMatchFailed {
            get {
                return ResourceManager.GetString("LblPasswordMatchFailed", resourceCulture);
            }
        }
        
        internal static string LblPasswordResetFailure {
            get {
                return ResourceManager.GetString("LblPasswordResetFailure", resourceCulture);
            }
        }
        
        internal static string LblPasswordReused {
            get {
                return ResourceManager.GetString("LblPasswordReused", resourceCulture);
            }
        }
        
        internal static string LblPasswordSameAsOld {
            get {
                return ResourceManager.GetString("LblPasswordSameAsOld", resourceCulture);
            }
        }
        
        internal static string LblPayment {
            get {
                return ResourceManager.GetString("LblPayment", resourceCulture);
            }
        }
        
        internal static string LblPDF {
            get {
                return ResourceManager.GetString("LblPDF", resourceCulture);
            }
        }
        
        internal static string LblPercentageDiscount {
            get {
                return ResourceManager.GetString("LblPercentageDiscount", resourceCulture);
            }
        }
        
        internal static string LblPercentDiscount {
            get {
                return ResourceManager.GetString("LblPercentDiscount", resourceCulture);
            }
        }
        
        internal static string LblPeriod {
            get {
                return ResourceManager.GetString("LblPeriod", resourceCulture);
            }
        }
        
        internal static string LblPerItem {
            get {
                return ResourceManager.GetString("LblPerItem", resourceCulture);
            }
        }
        
        internal static string LblPhone {
            get {
                return ResourceManager.GetString("LblPhone", resourceCulture);
            }
        }
        
        internal static string LblPhoneNumber {
            get {
                return ResourceManager.GetString("LblPhoneNumber", resourceCulture);
            }
        }
        
        internal static string LblPieChart {
            get {
                return ResourceManager.GetString("LblPieChart", resourceCulture);
            }
        }
        
        internal static string LblPinnedLinksTitle {
            get {
                return ResourceManager.GetString("LblPinnedLinksTitle", resourceCulture);
            }
        }
        
        internal static string LblPipeline {
            get {
                return ResourceManager.GetString("LblPipeline", resourceCulture);
            }
        }
        
        internal static string LblPivotLayoutName {
            get {
                return ResourceManager.GetString("LblPivotLayoutName", resourceCulture);
            }
        }
        
        internal static string LblPlaceOrder {
            get {
                return ResourceManager.GetString("LblPlaceOrder", resourceCulture);
            }
        }
        
        internal static string LblPlaceQuote {
            get {
                return ResourceManager.GetString("LblPlaceQuote", resourceCulture);
            }
        }
        
        internal static string LblPleaseAssignExpenseType {
            get {
                return ResourceManager.GetString("LblPleaseAssignExpenseType", resourceCulture);
            }
        }
        
        internal static string LblPleaseCheckAllLines {
            get {
                return ResourceManager.GetString("LblPleaseCheckAllLines", resourceCulture);
            }
        }
        
        internal static string LblPleaseCheckFollowing {
            get {
                return ResourceManager.GetString("LblPleaseCheckFollowing", resourceCulture);
            }
        }
        
        internal static string LblPleaseIncludeOneLine {
            get {
                return ResourceManager.GetString("LblPleaseIncludeOneLine", resourceCulture);
            }
        }
        
        internal static string LblPONumber {
            get {
                return ResourceManager.GetString("LblPONumber", resourceCulture);
            }
        }
        
        internal static string LblPosition {
            get {
                return ResourceManager.GetString("LblPosition", resourceCulture);
            }
        }
        
        internal static string LblPostalZip {
            get {
                return ResourceManager.GetString("LblPostalZip", resourceCulture);
            }
        }
        
        internal static string LblPostingDate {
            get {
                return ResourceManager.GetString("LblPostingDate", resourceCulture);
            }
        }
        
        internal static string LblPotentialAmount {
            get {
                return ResourceManager.GetString("LblPotentialAmount", resourceCulture);
            }
        }
        
        internal static string LblPrevious {
            get {
                return ResourceManager.GetString("LblPrevious", resourceCulture);
            }
        }
        
        internal static string LblPreviousValue {
            get {
                return ResourceManager.GetString("LblPreviousValue", resourceCulture);
            }
        }
        
        internal static string LblPrice {
            get {
                return ResourceManager.GetString("LblPrice", resourceCulture);
            }
        }
        
        internal static string LblPriceOrder {
            get {
                return ResourceManager.GetString("LblPriceOrder", resourceCulture);
            }
        }
        
        internal static string LblPriceOrderStep {
            get {
                return ResourceManager.GetString("LblPriceOrderStep", resourceCulture);
            }
        }
        
        internal static string LblPriceQuote {
            get {
                return ResourceManager.GetString("LblPriceQuote", resourceCulture);
            }
        }
        
        internal static string LblPriceQuoteStep {
            get {
                return ResourceManager.GetString("LblPriceQuoteStep", resourceCulture);
            }
        }
        
        internal static string LblPricingOrder {
            get {
                return ResourceManager.GetString("LblPricingOrder", resourceCulture);
            }
        }
        
        internal static string LblPrimaryInterest {
            get {
                return ResourceManager.GetString("LblPrimaryInterest", resourceCulture);
            }
        }
        
        internal static string LblPrint {
            get {
                return ResourceManager.GetString("LblPrint", resourceCulture);
            }
        }
        
        internal static string LblProcessing {
            get {
                return ResourceManager.GetString("LblProcessing", resourceCulture);
            }
        }
        
        internal static string LblProject {
            get {
                return ResourceManager.GetString("LblProject", resourceCulture);
            }
        }
        
        internal static string LblProvideAnswer {
            get {
                return ResourceManager.GetString("LblProvideAnswer", resourceCulture);
            }
        }
        
        internal static string LblPurchaseInvoice {
            get {
                return ResourceManager.GetString("LblPurchaseInvoice", resourceCulture);
            }
        }
        
        internal static string LblPurchaseOrder {
            get {
                return ResourceManager.GetString("LblPurchaseOrder", resourceCulture);
            }
        }
        
        internal static string LblPurpose {
            get {
                return ResourceManager.GetString("LblPurpose", resourceCulture);
            }
        }
        
        internal static string LblPurposeRequired {
            get {
                return ResourceManager.GetString("LblPurposeRequired", resourceCulture);
            }
        }
        
        internal static string LblQuantity {
            get {
                return ResourceManager.GetString("LblQuantity", resourceCulture);
            }
        }
        
        internal static string LblQuestion1 {
            get {
                return ResourceManager.GetString("LblQuestion1", resourceCulture);
            }
        }
        
        internal static string LblQuestion2 {
            get {
                return ResourceManager.GetString("LblQuestion2", resourceCulture);
            }
        }
        
        internal static string LblQuestion3 {
            get {
                return ResourceManager.GetString("LblQuestion3", resourceCulture);
            }
        }
        
        internal static string LblQuestion4 {
            get {
                return ResourceManager.GetString("LblQuestion4", resourceCulture);
            }
        }
        
        internal static string LblQuestion5 {
            get {
                return ResourceManager.GetString("LblQuestion5", resourceCulture);
            }
        }
        
        internal static string LblQuestion6 {
            get {
                return ResourceManager.GetString("LblQuestion6", resourceCulture);
            }
        }
        
        internal static string LblQuote {
            get {
                return ResourceManager.GetString("LblQuote", resourceCulture);
            }
        }
        
        internal static string LblQuotePad {
            get {
                return ResourceManager.GetString("LblQuotePad", resourceCulture);
            }
        }
        
        internal static string LblQuoteStamp {
            get {
                return ResourceManager.GetString("LblQuoteStamp", resourceCulture);
            }
        }
        
        internal static string LblQuoteSummaryStep {
            get {
                return ResourceManager.GetString("LblQuoteSummaryStep", resourceCulture);
            }
        }
        
        internal static string LblRawExport {
            get {
                return ResourceManager.GetString("LblRawExport", resourceCulture);
            }
        }
        
        internal static string LblReasons {
            get {
                return ResourceManager.GetString("LblReasons", resourceCulture);
            }
        }
        
        internal static string LblReceivedCash {
            get {
                return ResourceManager.GetString("LblReceivedCash", resourceCulture);
            }
        }
        
        internal static string LblReceiverName {
            get {
                return ResourceManager.GetString("LblReceiverName", resourceCulture);
            }
        }
        
        internal static string LblReceiverNameRequired {
            get {
                return ResourceManager.GetString("LblReceiverNameRequired", resourceCulture);
            }
        }
        
        internal static string LblReferenceNum {
            get {
                return ResourceManager.GetString("LblReferenceNum", resourceCulture);
            }
        }
        
        internal static string LblReferenceNumRequired {
            get {
                return ResourceManager.GetString("LblReferenceNumRequired", resourceCulture);
            }
        }
        
        internal static string lblRefill {
            get {
                return ResourceManager.GetString("lblRefill", resourceCulture);
            }
        }
        
        internal static string LblRefreshDashboard {
            get {
                return ResourceManager.GetString("LblRefreshDashboard", resourceCulture);
            }
        }
        
        internal static string LblRefreshPricing {
            get {
                return ResourceManager.GetString("LblRefreshPricing", resourceCulture);
            }
        }
        
        internal static string LblRejectClaim {
            get {
                return ResourceManager.GetString("LblRejectClaim", resourceCulture);
            }
        }
        
        internal static string LblRejectingClaim {
            get {
                return ResourceManager.GetString("LblRejectingClaim", resourceCulture);
            }
        }
        
        internal static string LblRejectingRequest {
            get {
                return ResourceManager.GetString("LblRejectingRequest", resourceCulture);
            }
        }
        
        internal static string LblRejectRequest {
            get {
                return ResourceManager.GetString("LblRejectRequest", resourceCulture);
            }
        }
        
        internal static string LblRemarks {
            get {
                return ResourceManager.GetString("LblRemarks", resourceCulture);
            }
        }
        
        internal static string LblRemarksCannotBeBlank {
            get {
                return ResourceManager.GetString("LblRemarksCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblRemove {
            get {
                return ResourceManager.GetString("LblRemove", resourceCulture);
            }
        }
        
        internal static string LblRemoveAndContinue {
            get {
                return ResourceManager.GetString("LblRemoveAndContinue", resourceCulture);
            }
        }
        
        internal static string LblRemoveClaimFromDashboard {
            get {
                return ResourceManager.GetString("LblRemoveClaimFromDashboard", resourceCulture);
            }
        }
        
        internal static string LblRemoveClaimFromDashboardFailed {
            get {
                return ResourceManager.GetString("LblRemoveClaimFromDashboardFailed", resourceCulture);
            }
        }
        
        internal static string LblRemoveLayoutChangesConfirm {
            get {
                return ResourceManager.GetString("LblRemoveLayoutChangesConfirm", resourceCulture);
            }
        }
        
        internal static string LblRepeatNewPassword {
            get {
                return ResourceManager.GetString("LblRepeatNewPassword", resourceCulture);
            }
        }
        
        internal static string LblRepeatPasswordRequired {
            get {
                return ResourceManager.GetString("LblRepeatPasswordRequired", resourceCulture);
            }
        }
        
        internal static string LblReportChangedHeader {
            get {
                return ResourceManager.GetString("LblReportChangedHeader", resourceCulture);
            }
        }
        
        internal static string LblReportError {
            get {
                return ResourceManager.GetString("LblReportError", resourceCulture);
            }
        }
        
        internal static string LblReportName {
            get {
                return ResourceManager.GetString("LblReportName", resourceCulture);
            }
        }
        
        internal static string LblReportNotFunctioning {
            get {
                return ResourceManager.GetString("LblReportNotFunctioning", resourceCulture);
            }
        }
        
        internal static string lblReportViewer {
            get {
                return ResourceManager.GetString("lblReportViewer", resourceCulture);
            }
        }
        
        internal static string LblReportViewerTitle {
            get {
                return ResourceManager.GetString("LblReportViewerTitle", resourceCulture);
            }
        }
        
        internal static string LblRequestID {
            get {
                return ResourceManager.GetString("LblRequestID", resourceCulture);
            }
        }
        
        internal static string LblRequestorName {
            get {
                return ResourceManager.GetString("LblRequestorName", resourceCulture);
            }
        }
        
        internal static string LblRequestRejected {
            get {
                return ResourceManager.GetString("LblRequestRejected", resourceCulture);
            }
        }
        
        internal static string LblRequestRejectedFailed {
            get {
                return ResourceManager.GetString("LblRequestRejectedFailed", resourceCulture);
            }
        }
        
        internal static string LblRequiresBooking {
            get {
                return ResourceManager.GetString("LblRequiresBooking", resourceCulture);
            }
        }
        
        internal static string LblResetDefaults {
            get {
                return ResourceManager.GetString("LblResetDefaults", resourceCulture);
            }
        }
        
        internal static string LblResetEmailBodyLink {
            get {
                return ResourceManager.GetString("LblResetEmailBodyLink", resourceCulture);
            }
        }
        
        internal static string LblResetEmailBodyRequest {
            get {
                return ResourceManager.GetString("LblResetEmailBodyRequest", resourceCulture);
            }
        }
        
        internal static string LblResetEmailBodyThankYou {
            get {
                return ResourceManager.GetString("LblResetEmailBodyThankYou", resourceCulture);
            }
        }
        
        internal static string LblResetEmailSubject {
            get {
                return ResourceManager.GetString("LblResetEmailSubject", resourceCulture);
            }
        }
        
        internal static string LblResetFailed {
            get {
                return ResourceManager.GetString("LblResetFailed", resourceCulture);
            }
        }
        
        internal static string LblResetImport {
            get {
                return ResourceManager.GetString("LblResetImport", resourceCulture);
            }
        }
        
        internal static string LblResetLayoutToDefault {
            get {
                return ResourceManager.GetString("LblResetLayoutToDefault", resourceCulture);
            }
        }
        
        internal static string LblResetLayoutToDefaultConfirm {
            get {
                return ResourceManager.GetString("LblResetLayoutToDefaultConfirm", resourceCulture);
            }
        }
        
        internal static string LblResetPassword {
            get {
                return ResourceManager.GetString("LblResetPassword", resourceCulture);
            }
        }
        
        internal static string LblResetPasswordMsg {
            get {
                return ResourceManager.GetString("LblResetPasswordMsg", resourceCulture);
            }
        }
        
        internal static string LblResetPasswordTitle {
            get {
                return ResourceManager.GetString("LblResetPasswordTitle", resourceCulture);
            }
        }
        
        internal static string LblResetPreface {
            get {
                return ResourceManager.GetString("LblResetPreface", resourceCulture);
            }
        }
        
        internal static string LblResetToDefault {
            get {
                return ResourceManager.GetString("LblResetToDefault", resourceCulture);
            }
        }
        
        internal static string LblRestartApp {
            get {
                return ResourceManager.GetString("LblRestartApp", resourceCulture);
            }
        }
        
        internal static string LblReturnToHomePage {
            get {
                return ResourceManager.GetString("LblReturnToHomePage", resourceCulture);
            }
        }
        
        internal static string LblReturntolist {
            get {
                return ResourceManager.GetString("LblReturntolist", resourceCulture);
            }
        }
        
        internal static string LblRevertToDefault {
            get {
                return ResourceManager.GetString("LblRevertToDefault", resourceCulture);
            }
        }
        
        internal static string LblRevertToDefaultConfirmation {
            get {
                return ResourceManager.GetString("LblRevertToDefaultConfirmation", resourceCulture);
            }
        }
        
        internal static string LblRichText {
            get {
                return ResourceManager.GetString("LblRichText", resourceCulture);
            }
        }
        
        internal static string lblRounding {
            get {
                return ResourceManager.GetString("lblRounding", resourceCulture);
            }
        }
        
        internal static string LblSalesOrderDetailsHeader {
            get {
                return ResourceManager.GetString("LblSalesOrderDetailsHeader", resourceCulture);
            }
        }
        
        internal static string LblSalesOrderDetailsTitle {
            get {
                return ResourceManager.GetString("LblSalesOrderDetailsTitle", resourceCulture);
            }
        }
        
        internal static string LblSalesPerson {
            get {
                return ResourceManager.GetString("LblSalesPerson", resourceCulture);
            }
        }
        
        internal static string LblSalesQuoteDetailsHeader {
            get {
                return ResourceManager.GetString("LblSalesQuoteDetailsHeader", resourceCulture);
            }
        }
        
        internal static string LblSalesQuoteDetailsTitle {
            get {
                return ResourceManager.GetString("LblSalesQuoteDetailsTitle", resourceCulture);
            }
        }
        
        internal static string LblSave {
            get {
                return ResourceManager.GetString("LblSave", resourceCulture);
            }
        }
        
        internal static string LblSaveActivityFor {
            get {
                return ResourceManager.GetString("LblSaveActivityFor", resourceCulture);
            }
        }
        
        internal static string LblSaveActivitySuccessful {
            get {
                return ResourceManager.GetString("LblSaveActivitySuccessful", resourceCulture);
            }
        }
        
        internal static string LblSaveAndClose {
            get {
                return ResourceManager.GetString("LblSaveAndClose", resourceCulture);
            }
        }
        
        internal static string LblSaveAsDashboardDefault {
            get {
                return ResourceManager.GetString("LblSaveAsDashboardDefault", resourceCulture);
            }
        }
        
        internal static string LblSaveBusinessPartnerSuccessful {
            get {
                return ResourceManager.GetString("LblSaveBusinessPartnerSuccessful", resourceCulture);
            }
        }
        
        internal static string LblSaveChanges {
            get {
                return ResourceManager.GetString("LblSaveChanges", resourceCulture);
            }
        }
        
        internal static string LblSaveDefaultLayout {
            get {
                return ResourceManager.GetString("LblSaveDefaultLayout", resourceCulture);
            }
        }
        
        internal static string LblSavedLayouts {
            get {
                return ResourceManager.GetString("LblSavedLayouts", resourceCulture);
            }
        }
        
        internal static string LblSavedLayoutsReset {
            get {
                return ResourceManager.GetString("LblSavedLayoutsReset", resourceCulture);
            }
        }
        
        internal static string LblSaveFailed {
            get {
                return ResourceManager.GetString("LblSaveFailed", resourceCulture);
            }
        }
        
        internal static string LblSaveGridLayout {
            get {
                return ResourceManager.GetString("LblSaveGridLayout", resourceCulture);
            }
        }
        
        internal static string LblSaveGridLayoutAs {
            get {
                return ResourceManager.GetString("LblSaveGridLayoutAs", resourceCulture);
            }
        }
        
        internal static string LblSaveImportedLines {
            get {
                return ResourceManager.GetString("LblSaveImportedLines", resourceCulture);
            }
        }
        
        internal static string LblSaveLayout {
            get {
                return ResourceManager.GetString("LblSaveLayout", resourceCulture);
            }
        }
        
        internal static string LblSaveLayoutAs {
            get {
                return ResourceManager.GetString("LblSaveLayoutAs", resourceCulture);
            }
        }
        
        internal static string LblSaveOpportunitySuccessful {
            get {
                return ResourceManager.GetString("LblSaveOpportunitySuccessful", resourceCulture);
            }
        }
        
        internal static string LblSaveSignature {
            get {
                return ResourceManager.GetString("LblSaveSignature", resourceCulture);
            }
        }
        
        internal static string LblSaveView {
            get {
                return ResourceManager.GetString("LblSaveView", resourceCulture);
            }
        }
        
        internal static string LblSaveViewAs {
            get {
                return ResourceManager.GetString("LblSaveViewAs", resourceCulture);
            }
        }
        
        internal static string LblSaving {
            get {
                return ResourceManager.GetString("LblSaving", resourceCulture);
            }
        }
        
        internal static string LblSBReportaccessMsg {
            get {
                return ResourceManager.GetString("LblSBReportaccessMsg", resourceCulture);
            }
        }
        
        internal static string LblSearch {
            get {
                return ResourceManager.GetString("LblSearch", resourceCulture);
            }
        }
        
        internal static string LblSecurityAnswerFailed {
            get {
                return ResourceManager.GetString("LblSecurityAnswerFailed", resourceCulture);
            }
        }
        
        internal static string LblSecurityAnswerRequired {
            get {
                return ResourceManager.GetString("LblSecurityAnswerRequired", resourceCulture);
            }
        }
        
        internal static string LblSecurityAnswerReset {
            get {
                return ResourceManager.GetString("LblSecurityAnswerReset", resourceCulture);
            }
        }
        
        internal static string LblSecurityOptions1 {
            get {
                return ResourceManager.GetString("LblSecurityOptions1", resourceCulture);
            }
        }
        
        internal static string LblSecurityOptions2 {
            get {
                return ResourceManager.GetString("LblSecurityOptions2", resourceCulture);
            }
        }
        
        internal static string LblSecurityQuestion {
            get {
                return ResourceManager.GetString("LblSecurityQuestion", resourceCulture);
            }
        }
        
        internal static string LblSelectCloseStatus {
            get {
                return ResourceManager.GetString("LblSelectCloseStatus", resourceCulture);
            }
        }
        
        internal static string LblSelectCreditCardStatement {
            get {
                return ResourceManager.GetString("LblSelectCreditCardStatement", resourceCulture);
            }
        }
        
        internal static string LblSelectCustomer {
            get {
                return ResourceManager.GetString("LblSelectCustomer", resourceCulture);
            }
        }
        
        internal static string LblSelectCustomerDocHeading {
            get {
                return ResourceManager.GetString("LblSelectCustomerDocHeading", resourceCulture);
            }
        }
        
        internal static string LblSelectImportTemplate {
            get {
                return ResourceManager.GetString("LblSelectImportTemplate", resourceCulture);
            }
        }
        
        internal static string LblSelectingCustomer {
            get {
                return ResourceManager.GetString("LblSelectingCustomer", resourceCulture);
            }
        }
        
        internal static string LblSelectingCustomerDetails {
            get {
                return ResourceManager.GetString("LblSelectingCustomerDetails", resourceCulture);
            }
        }
        
        internal static string LblSelectingCustomerError {
            get {
                return ResourceManager.GetString("LblSelectingCustomerError", resourceCulture);
            }
        }
        
        internal static string LblSelectingCustomerLimits {
            get {
                return ResourceManager.GetString("LblSelectingCustomerLimits", resourceCulture);
            }
        }
        
        internal static string LblSelectStage {
            get {
                return ResourceManager.GetString("LblSelectStage", resourceCulture);
            }
        }
        
        internal static string LblServiceCall {
            get {
                return ResourceManager.GetString("LblServiceCall", resourceCulture);
            }
        }
        
        internal static string LblSetAsDefault {
            get {
                return ResourceManager.GetString("LblSetAsDefault", resourceCulture);
            }
        }
        
        internal static string LblSharedLayouts {
            get {
                return ResourceManager.GetString("LblSharedLayouts", resourceCulture);
            }
        }
        
        internal static string LblShipDate {
            get {
                return ResourceManager.GetString("LblShipDate", resourceCulture);
            }
        }
        
        internal static string LblShippingAddress {
            get {
                return ResourceManager.GetString("LblShippingAddress", resourceCulture);
            }
        }
        
        internal static string LblShippingProvider {
            get {
                return ResourceManager.GetString("LblShippingProvider", resourceCulture);
            }
        }
        
        internal static string LblShipTo {
            get {
                return ResourceManager.GetString("LblShipTo", resourceCulture);
            }
        }
        
        internal static string LblShipToAddress {
            get {
                return ResourceManager.GetString("LblShipToAddress", resourceCulture);
            }
        }
        
        internal static string LblShowChartOptions {
            get {
                return ResourceManager.GetString("LblShowChartOptions", resourceCulture);
            }
        }
        
        internal static string LblShowColumnTotals {
            get {
                return ResourceManager.GetString("LblShowColumnTotals", resourceCulture);
            }
        }
        
        internal static string LblShowGrid {
            get {
                return ResourceManager.GetString("LblShowGrid", resourceCulture);
            }
        }
        
        internal static string LblShowLegend {
            get {
                return ResourceManager.GetString("LblShowLegend", resourceCulture);
            }
        }
        
        internal static string LblShowOnDashboard {
            get {
                return ResourceManager.GetString("LblShowOnDashboard", resourceCulture);
            }
        }
        
        internal static string LblShowPointLabels {
            get {
                return ResourceManager.GetString("LblShowPointLabels", resourceCulture);
            }
        }
        
        internal static string LblShowRowTotals {
            get {
                return ResourceManager.GetString("LblShowRowTotals", resourceCulture);
            }
        }
        
        internal static string LblSignature {
            get {
                return ResourceManager.GetString("LblSignature", resourceCulture);
            }
        }
        
        internal static string LblSignatureCapture {
            get {
                return ResourceManager.GetString("LblSignatureCapture", resourceCulture);
            }
        }
        
        internal static string LblSignatureCaptureAt {
            get {
                return ResourceManager.GetString("LblSignatureCaptureAt", resourceCulture);
            }
        }
        
        internal static string LblSignatureRequired {
            get {
                return ResourceManager.GetString("LblSignatureRequired", resourceCulture);
            }
        }
        
        internal static string LblSignatureUserNotLoggedIn {
            get {
                return ResourceManager.GetString("LblSignatureUserNotLoggedIn", resourceCulture);
            }
        }
        
        internal static string LblSignOut {
            get {
                return ResourceManager.GetString("LblSignOut", resourceCulture);
            }
        }
        
        internal static string LblSortAscending {
            get {
                return ResourceManager.GetString("LblSortAscending", resourceCulture);
            }
        }
        
        internal static string LblSortDescending {
            get {
                return ResourceManager.GetString("LblSortDescending", resourceCulture);
            }
        }
        
        internal static string LblStage {
            get {
                return ResourceManager.GetString("LblStage", resourceCulture);
            }
        }
        
        internal static string LblStageSuccessfullyUpdated {
            get {
                return ResourceManager.GetString("LblStageSuccessfullyUpdated", resourceCulture);
            }
        }
        
        internal static string LblStart {
            get {
                return ResourceManager.GetString("LblStart", resourceCulture);
            }
        }
        
        internal static string LblStartDate {
            get {
                return ResourceManager.GetString("LblStartDate", resourceCulture);
            }
        }
        
        internal static string LblStartDateCannotBeBlank {
            get {
                return ResourceManager.GetString("LblStartDateCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblStartdatecannotBeGreater {
            get {
                return ResourceManager.GetString("LblStartdatecannotBeGreater", resourceCulture);
            }
        }
        
        internal static string LblStartdatecannotBePast {
            get {
                return ResourceManager.GetString("LblStartdatecannotBePast", resourceCulture);
            }
        }
        
        internal static string LblStartImport {
            get {
                return ResourceManager.GetString("LblStartImport", resourceCulture);
            }
        }
        
        internal static string LblStartTime {
            get {
                return ResourceManager.GetString("LblStartTime", resourceCulture);
            }
        }
        
        internal static string LblStartTimeCannotBeBlank {
            get {
                return ResourceManager.GetString("LblStartTimeCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblState {
            get {
                return ResourceManager.GetString("LblState", resourceCulture);
            }
        }
        
        internal static string LblStatus {
            get {
                return ResourceManager.GetString("LblStatus", resourceCulture);
            }
        }
        
        internal static string LblStreet {
            get {
                return ResourceManager.GetString("LblStreet", resourceCulture);
            }
        }
        
        internal static string LblSubject {
            get {
                return ResourceManager.GetString("LblSubject", resourceCulture);
            }
        }
        
        internal static string LblSubmit {
            get {
                return ResourceManager.GetString("LblSubmit", resourceCulture);
            }
        }
        
        internal static string LblSubmitted {
            get {
                return ResourceManager.GetString("LblSubmitted", resourceCulture);
            }
        }
        
        internal static string LblSubmittedBy {
            get {
                return ResourceManager.GetString("LblSubmittedBy", resourceCulture);
            }
        }
        
        internal static string LblSubmitting {
            get {
                return ResourceManager.GetString("LblSubmitting", resourceCulture);
            }
        }
        
        internal static string LblSubmitWithoutAttachments {
            get {
                return ResourceManager.GetString("LblSubmitWithoutAttachments", resourceCulture);
            }
        }
        
        internal static string LblSubtotal {
            get {
                return ResourceManager.GetString("LblSubtotal", resourceCulture);
            }
        }
        
        internal static string LblSubTotalLine {
            get {
                return ResourceManager.GetString("LblSubTotalLine", resourceCulture);
            }
        }
        
        internal static string LblSubTotalOP {
            get {
                return ResourceManager.GetString("LblSubTotalOP", resourceCulture);
            }
        }
        
        internal static string LblSuccess {
            get {
                return ResourceManager.GetString("LblSuccess", resourceCulture);
            }
        }
        
        internal static string LblSuccessCancellingDocument {
            get {
                return ResourceManager.GetString("LblSuccessCancellingDocument", resourceCulture);
            }
        }
        
        internal static string LblSuggestedVendor {
            get {
                return ResourceManager.GetString("LblSuggestedVendor", resourceCulture);
            }
        }
        
        internal static string LblTarget {
            get {
                return ResourceManager.GetString("LblTarget", resourceCulture);
            }
        }
        
        internal static string LblTask {
            get {
                return ResourceManager.GetString("LblTask", resourceCulture);
            }
        }
        
        internal static string LblTaskCannotBeBlank {
            get {
                return ResourceManager.GetString("LblTaskCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblTasks {
            get {
                return ResourceManager.GetString("LblTasks", resourceCulture);
            }
        }
        
        internal static string LblTaskSuccessfullyClosed {
            get {
                return ResourceManager.GetString("LblTaskSuccessfullyClosed", resourceCulture);
            }
        }
    }
}
