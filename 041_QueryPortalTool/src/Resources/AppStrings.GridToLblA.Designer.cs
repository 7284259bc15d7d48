namespace Resources {
    
    internal partial class AppStrings {

        internal static string Grid_AutoFilterEquals {
            get {
                return ResourceManager.GetString("Grid_AutoFilterEquals", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterGreater {
            get {
                return ResourceManager.GetString("Grid_AutoFilterGreater", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterGreaterOrEqual {
            get {
                return ResourceManager.GetString("Grid_AutoFilterGreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterLess {
            get {
                return ResourceManager.GetString("Grid_AutoFilterLess", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterLessOrEqual {
            get {
                return ResourceManager.GetString("Grid_AutoFilterLessOrEqual", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterLike {
            get {
                return ResourceManager.GetString("Grid_AutoFilterLike", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterLikeToolTip {
            get {
                return ResourceManager.GetString("Grid_AutoFilterLikeToolTip", resourceCulture);
            }
        }
        
        internal static string Grid_AutoFilterNotEqual {
            get {
                return ResourceManager.GetString("Grid_AutoFilterNotEqual", resourceCulture);
            }
        }

        internal static string Grid_CardView_CustomizationWindowCaption {
            get {
                return ResourceManager.GetString("Grid_CardView_CustomizationWindowCaption", resourceCulture);
            }
        }
        
        internal static string Grid_CardView_EndlessPagingShowMoreCardsButton {
            get {
                return ResourceManager.GetString("Grid_CardView_EndlessPagingShowMoreCardsButton", resourceCulture);
            }
        }
        
        internal static string Grid_CardView_PagerRowPerPage {
            get {
                return ResourceManager.GetString("Grid_CardView_PagerRowPerPage", resourceCulture);
            }
        }
        
        internal static string Grid_CommandApplyFilter {
            get {
                return ResourceManager.GetString("Grid_CommandApplyFilter", resourceCulture);
            }
        }
        
        internal static string Grid_CommandApplySearchPanelFilter {
            get {
                return ResourceManager.GetString("Grid_CommandApplySearchPanelFilter", resourceCulture);
            }
        }
        
        internal static string Grid_CommandBatchEditCancel {
            get {
                return ResourceManager.GetString("Grid_CommandBatchEditCancel", resourceCulture);
            }
        }
        
        internal static string Grid_CommandBatchEditUpdate {
            get {
                return ResourceManager.GetString("Grid_CommandBatchEditUpdate", resourceCulture);
            }
        }
        
        internal static string Grid_CommandCancel {
            get {
                return ResourceManager.GetString("Grid_CommandCancel", resourceCulture);
            }
        }
        
        internal static string Grid_CommandClearFilter {
            get {
                return ResourceManager.GetString("Grid_CommandClearFilter", resourceCulture);
            }
        }
        
        internal static string Grid_CommandClearSearchPanelFilter {
            get {
                return ResourceManager.GetString("Grid_CommandClearSearchPanelFilter", resourceCulture);
            }
        }
        
        internal static string Grid_CommandDelete {
            get {
                return ResourceManager.GetString("Grid_CommandDelete", resourceCulture);
            }
        }
        
        internal static string Grid_CommandDeselectAllOnAllPages {
            get {
                return ResourceManager.GetString("Grid_CommandDeselectAllOnAllPages", resourceCulture);
            }
        }
        
        internal static string Grid_CommandDeselectAllOnPage {
            get {
                return ResourceManager.GetString("Grid_CommandDeselectAllOnPage", resourceCulture);
            }
        }
        
        internal static string Grid_CommandEdit {
            get {
                return ResourceManager.GetString("Grid_CommandEdit", resourceCulture);
            }
        }
        
        internal static string Grid_CommandHideAdaptiveDetail {
            get {
                return ResourceManager.GetString("Grid_CommandHideAdaptiveDetail", resourceCulture);
            }
        }
        
        internal static string Grid_CommandNew {
            get {
                return ResourceManager.GetString("Grid_CommandNew", resourceCulture);
            }
        }
        
        internal static string Grid_CommandSelect {
            get {
                return ResourceManager.GetString("Grid_CommandSelect", resourceCulture);
            }
        }
        
        internal static string Grid_CommandSelectAllOnAllPages {
            get {
                return ResourceManager.GetString("Grid_CommandSelectAllOnAllPages", resourceCulture);
            }
        }
        
        internal static string Grid_CommandSelectAllOnPage {
            get {
                return ResourceManager.GetString("Grid_CommandSelectAllOnPage", resourceCulture);
            }
        }
        
        internal static string Grid_CommandShowAdaptiveDetail {
            get {
                return ResourceManager.GetString("Grid_CommandShowAdaptiveDetail", resourceCulture);
            }
        }
        
        internal static string Grid_CommandUpdate {
            get {
                return ResourceManager.GetString("Grid_CommandUpdate", resourceCulture);
            }
        }
        
        internal static string Grid_ConfirmDelete {
            get {
                return ResourceManager.GetString("Grid_ConfirmDelete", resourceCulture);
            }
        }
        
        internal static string Grid_ConfirmOnLosingBatchChanges {
            get {
                return ResourceManager.GetString("Grid_ConfirmOnLosingBatchChanges", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ClearFilter {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ClearFilter", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ClearGrouping {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ClearGrouping", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ClearSorting {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ClearSorting", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_CollapseDetailRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_CollapseDetailRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_CollapseRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_CollapseRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_DeleteRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_DeleteRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_EditRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_EditRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ExpandDetailRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ExpandDetailRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ExpandRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ExpandRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_FullCollapse {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_FullCollapse", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_FullExpand {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_FullExpand", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_GroupByColumn {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_GroupByColumn", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_HideColumn {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_HideColumn", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_NewRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_NewRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_Refresh {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_Refresh", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowColumn {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowColumn", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowCustomizationWindow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowCustomizationWindow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowFilterEditor {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowFilterEditor", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowFilterRow {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowFilterRow", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowFilterRowMenu {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowFilterRowMenu", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowFooter {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowFooter", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowGroupPanel {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowGroupPanel", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_ShowSearchPanel {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_ShowSearchPanel", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SortAscending {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SortAscending", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SortDescending {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SortDescending", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummaryAverage {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummaryAverage", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummaryCount {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummaryCount", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummaryMax {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummaryMax", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummaryMin {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummaryMin", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummaryNone {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummaryNone", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_SummarySum {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_SummarySum", resourceCulture);
            }
        }
        
        internal static string Grid_ContextMenu_UngroupColumn {
            get {
                return ResourceManager.GetString("Grid_ContextMenu_UngroupColumn", resourceCulture);
            }
        }
        
        internal static string Grid_CustomizationWindowCaption {
            get {
                return ResourceManager.GetString("Grid_CustomizationWindowCaption", resourceCulture);
            }
        }
        
        internal static string Grid_EmptyDataRow {
            get {
                return ResourceManager.GetString("Grid_EmptyDataRow", resourceCulture);
            }
        }
        
        internal static string Grid_EmptyHeaders {
            get {
                return ResourceManager.GetString("Grid_EmptyHeaders", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterCancelButton {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterCancelButton", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterFrom {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterFrom", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterLastMonth {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterLastMonth", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterLastWeek {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterLastWeek", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterLastYear {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterLastYear", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterNextMonth {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterNextMonth", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterNextWeek {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterNextWeek", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterNextYear {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterNextYear", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterOkButton {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterOkButton", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterSelectAll {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterSelectAll", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterShowAllItem {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterShowAllItem", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterShowBlanksItem {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterShowBlanksItem", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterShowNonBlanksItem {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterShowNonBlanksItem", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterThisMonth {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterThisMonth", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterThisWeek {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterThisWeek", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterThisYear {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterThisYear", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterTo {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterTo", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterToday {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterToday", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterTomorrow {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterTomorrow", resourceCulture);
            }
        }
        
        internal static string Grid_HeaderFilterYesterday {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterYesterday", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_BeyondNextMonth {
            get {
                return ResourceManager.GetString("Grid_Outlook_BeyondNextMonth", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_EarlierThisMonth {
            get {
                return ResourceManager.GetString("Grid_Outlook_EarlierThisMonth", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_LastMonth {
            get {
                return ResourceManager.GetString("Grid_Outlook_LastMonth", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_LastWeek {
            get {
                return ResourceManager.GetString("Grid_Outlook_LastWeek", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_LaterThisMonth {
            get {
                return ResourceManager.GetString("Grid_Outlook_LaterThisMonth", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_NextMonth {
            get {
                return ResourceManager.GetString("Grid_Outlook_NextMonth", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_NextWeek {
            get {
                return ResourceManager.GetString("Grid_Outlook_NextWeek", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_Older {
            get {
                return ResourceManager.GetString("Grid_Outlook_Older", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_ThreeWeeksAgo {
            get {
                return ResourceManager.GetString("Grid_Outlook_ThreeWeeksAgo", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_ThreeWeeksAway {
            get {
                return ResourceManager.GetString("Grid_Outlook_ThreeWeeksAway", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_Today {
            get {
                return ResourceManager.GetString("Grid_Outlook_Today", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_Tomorrow {
            get {
                return ResourceManager.GetString("Grid_Outlook_Tomorrow", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_TwoWeeksAgo {
            get {
                return ResourceManager.GetString("Grid_Outlook_TwoWeeksAgo", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_TwoWeeksAway {
            get {
                return ResourceManager.GetString("Grid_Outlook_TwoWeeksAway", resourceCulture);
            }
        }
        
        internal static string Grid_Outlook_Yesterday {
            get {
                return ResourceManager.GetString("Grid_Outlook_Yesterday", resourceCulture);
            }
        }
        
        internal static string Grid_PopupEditFormCaption {
            get {
                return ResourceManager.GetString("Grid_PopupEditFormCaption", resourceCulture);
            }
        }
        
        internal static string Grid_SearchPanelEditorNullText {
            get {
                return ResourceManager.GetString("Grid_SearchPanelEditorNullText", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Average {
            get {
                return ResourceManager.GetString("Grid_Summary_Average", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Average_OtherColumn {
            get {
                return ResourceManager.GetString("Grid_Summary_Average_OtherColumn", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Count {
            get {
                return ResourceManager.GetString("Grid_Summary_Count", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Max {
            get {
                return ResourceManager.GetString("Grid_Summary_Max", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Max_OtherColumn {
            get {
                return ResourceManager.GetString("Grid_Summary_Max_OtherColumn", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Min {
            get {
                return ResourceManager.GetString("Grid_Summary_Min", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Min_OtherColumn {
            get {
                return ResourceManager.GetString("Grid_Summary_Min_OtherColumn", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Sum {
            get {
                return ResourceManager.GetString("Grid_Summary_Sum", resourceCulture);
            }
        }
        
        internal static string Grid_Summary_Sum_OtherColumn {
            get {
                return ResourceManager.GetString("Grid_Summary_Sum_OtherColumn", resourceCulture);
            }
        }
        
        internal static string GroupContinuedOnNextPage {
            get {
                return ResourceManager.GetString("GroupContinuedOnNextPage", resourceCulture);
            }
        }
        
        internal static string ImgGoldenArrow {
            get {
                return ResourceManager.GetString("ImgGoldenArrow", resourceCulture);
            }
        }
        
        internal static string ImportFromCreditCardStatement {
            get {
                return ResourceManager.GetString("ImportFromCreditCardStatement", resourceCulture);
            }
        }
        
        internal static string IsCompanyIssuedCreditCard {
            get {
                return ResourceManager.GetString("IsCompanyIssuedCreditCard", resourceCulture);
            }
        }
        
        internal static string Lbl401ErrorPageErrorText {
            get {
                return ResourceManager.GetString("Lbl401ErrorPageErrorText", resourceCulture);
            }
        }
        
        internal static string Lbl401ErrorPageMessage {
            get {
                return ResourceManager.GetString("Lbl401ErrorPageMessage", resourceCulture);
            }
        }
        
        internal static string Lbl404ErrorPageErrorText {
            get {
                return ResourceManager.GetString("Lbl404ErrorPageErrorText", resourceCulture);
            }
        }
        
        internal static string Lbl404ErrorPageMessage {
            get {
                return ResourceManager.GetString("Lbl404ErrorPageMessage", resourceCulture);
            }
        }
        
        internal static string Lbl404Message {
            get {
                return ResourceManager.GetString("Lbl404Message", resourceCulture);
            }
        }
        
        internal static string Lbl404Title {
            get {
                return ResourceManager.GetString("Lbl404Title", resourceCulture);
            }
        }
        
        internal static string Lbl500ErrorPageErrorText {
            get {
                return ResourceManager.GetString("Lbl500ErrorPageErrorText", resourceCulture);
            }
        }
        
        internal static string Lbl500ErrorPageMessage {
            get {
                return ResourceManager.GetString("Lbl500ErrorPageMessage", resourceCulture);
            }
        }
        
        internal static string LblAccordionMenuCategoryLinkPrefix {
            get {
                return ResourceManager.GetString("LblAccordionMenuCategoryLinkPrefix", resourceCulture);
            }
        }
        
        internal static string LblAccordionMenuTitle {
            get {
                return ResourceManager.GetString("LblAccordionMenuTitle", resourceCulture);
            }
        }
        
        internal static string LblAccount {
            get {
                return ResourceManager.GetString("LblAccount", resourceCulture);
            }
        }
        
        internal static string LblAccountInactive {
            get {
                return ResourceManager.GetString("LblAccountInactive", resourceCulture);
            }
        }
        
        internal static string LblAccountInvalid {
            get {
                return ResourceManager.GetString("LblAccountInvalid", resourceCulture);
            }
        }
        
        internal static string LblAccountLocked {
            get {
                return ResourceManager.GetString("LblAccountLocked", resourceCulture);
            }
        }
        
        internal static string LblAccountNotConfigured {
            get {
                return ResourceManager.GetString("LblAccountNotConfigured", resourceCulture);
            }
        }
        
        internal static string LblAccountOverridden {
            get {
                return ResourceManager.GetString("LblAccountOverridden", resourceCulture);
            }
        }
        
        internal static string LblAccountVerification {
            get {
                return ResourceManager.GetString("LblAccountVerification", resourceCulture);
            }
        }
        
        internal static string LblAction {
            get {
                return ResourceManager.GetString("LblAction", resourceCulture);
            }
        }
        
        internal static string LblActive {
            get {
                return ResourceManager.GetString("LblActive", resourceCulture);
            }
        }
        
        internal static string LblActiveContact {
            get {
                return ResourceManager.GetString("LblActiveContact", resourceCulture);
            }
        }
        
        internal static string LblActivities {
            get {
                return ResourceManager.GetString("LblActivities", resourceCulture);
            }
        }
        
        internal static string LblActivity {
            get {
                return ResourceManager.GetString("LblActivity", resourceCulture);
            }
        }
        
        internal static string LblActivityAssigned {
            get {
                return ResourceManager.GetString("LblActivityAssigned", resourceCulture);
            }
        }
        
        internal static string LblActivityAssignedToYou {
            get {
                return ResourceManager.GetString("LblActivityAssignedToYou", resourceCulture);
            }
        }
        
        internal static string LblActivityLocation {
            get {
                return ResourceManager.GetString("LblActivityLocation", resourceCulture);
            }
        }
        
        internal static string LblActivityRemarks {
            get {
                return ResourceManager.GetString("LblActivityRemarks", resourceCulture);
            }
        }
        
        internal static string LblActivityType {
            get {
                return ResourceManager.GetString("LblActivityType", resourceCulture);
            }
        }
        
        internal static string LblActivityUnauthorizedAccess {
            get {
                return ResourceManager.GetString("LblActivityUnauthorizedAccess", resourceCulture);
            }
        }
        
        internal static string LblActualAmount {
            get {
                return ResourceManager.GetString("LblActualAmount", resourceCulture);
            }
        }
        
        internal static string LblAdd {
            get {
                return ResourceManager.GetString("LblAdd", resourceCulture);
            }
        }
        
        internal static string LblAddActivity {
            get {
                return ResourceManager.GetString("LblAddActivity", resourceCulture);
            }
        }
        
        internal static string LblAddAddress {
            get {
                return ResourceManager.GetString("LblAddAddress", resourceCulture);
            }
        }
        
        internal static string LblAddAttachments {
            get {
                return ResourceManager.GetString("LblAddAttachments", resourceCulture);
            }
        }
        
        internal static string LblAddContact {
            get {
                return ResourceManager.GetString("LblAddContact", resourceCulture);
            }
        }
        
        internal static string LblAddedBy {
            get {
                return ResourceManager.GetString("LblAddedBy", resourceCulture);
            }
        }
        
        internal static string LblAddedDate {
            get {
                return ResourceManager.GetString("LblAddedDate", resourceCulture);
            }
        }
        
        internal static string LblAddExpenseCommentsHere {
            get {
                return ResourceManager.GetString("LblAddExpenseCommentsHere", resourceCulture);
            }
        }
        
        internal static string LblAddFiles {
            get {
                return ResourceManager.GetString("LblAddFiles", resourceCulture);
            }
        }
        
        internal static string LblAddMeeting {
            get {
                return ResourceManager.GetString("LblAddMeeting", resourceCulture);
            }
        }
        
        internal static string LblAddNewActivity {
            get {
                return ResourceManager.GetString("LblAddNewActivity", resourceCulture);
            }
        }
        
        internal static string LblAddNewAddress {
            get {
                return ResourceManager.GetString("LblAddNewAddress", resourceCulture);
            }
        }
        
        internal static string LblAddNewAttachment {
            get {
                return ResourceManager.GetString("LblAddNewAttachment", resourceCulture);
            }
        }
        
        internal static string LblAddNewExpense {
            get {
                return ResourceManager.GetString("LblAddNewExpense", resourceCulture);
            }
        }
        
        internal static string LblAddNewExpenseItem {
            get {
                return ResourceManager.GetString("LblAddNewExpenseItem", resourceCulture);
            }
        }
        
        internal static string LblAddNewLead {
            get {
                return ResourceManager.GetString("LblAddNewLead", resourceCulture);
            }
        }
        
        internal static string LblAddNewMeeting {
            get {
                return ResourceManager.GetString("LblAddNewMeeting", resourceCulture);
            }
        }
        
        internal static string LblAddNewNote {
            get {
                return ResourceManager.GetString("LblAddNewNote", resourceCulture);
            }
        }
        
        internal static string LblAddNewRow {
            get {
                return ResourceManager.GetString("LblAddNewRow", resourceCulture);
            }
        }
        
        internal static string LblAddNewTask {
            get {
                return ResourceManager.GetString("LblAddNewTask", resourceCulture);
            }
        }
        
        internal static string LblAddNote {
            get {
                return ResourceManager.GetString("LblAddNote", resourceCulture);
            }
        }
        
        internal static string LblAddOpportunity {
            get {
                return ResourceManager.GetString("LblAddOpportunity", resourceCulture);
            }
        }
        
        internal static string LblAddRemarks {
            get {
                return ResourceManager.GetString("LblAddRemarks", resourceCulture);
            }
        }
        
        internal static string LblAddressAlreadyExists {
            get {
                return ResourceManager.GetString("LblAddressAlreadyExists", resourceCulture);
            }
        }
        
        internal static string LblAddresses {
            get {
                return ResourceManager.GetString("LblAddresses", resourceCulture);
            }
        }
        
        internal static string LblAddressID {
            get {
                return ResourceManager.GetString("LblAddressID", resourceCulture);
            }
        }
        
        internal static string LblAddressIDCannotBeBlank {
            get {
                return ResourceManager.GetString("LblAddressIDCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblAddSelectedLineToClaim {
            get {
                return ResourceManager.GetString("LblAddSelectedLineToClaim", resourceCulture);
            }
        }
        
        internal static string LblAddTask {
            get {
                return ResourceManager.GetString("LblAddTask", resourceCulture);
            }
        }
        
        internal static string LblAdmin {
            get {
                return ResourceManager.GetString("LblAdmin", resourceCulture);
            }
        }
        
        internal static string LblAdvancedMenu {
            get {
                return ResourceManager.GetString("LblAdvancedMenu", resourceCulture);
            }
        }
        
        internal static string LblAdvancedOptions {
            get {
                return ResourceManager.GetString("LblAdvancedOptions", resourceCulture);
            }
        }
        
        internal static string LblAll {
            get {
                return ResourceManager.GetString("LblAll", resourceCulture);
            }
        }
        
        internal static string LblAllClaims {
            get {
                return ResourceManager.GetString("LblAllClaims", resourceCulture);
            }
        }
        
        internal static string LblAllFieldsRequiredForReport {
            get {
                return ResourceManager.GetString("LblAllFieldsRequiredForReport", resourceCulture);
            }
        }
        
        internal static string LblAllOpen {
            get {
                return ResourceManager.GetString("LblAllOpen", resourceCulture);
            }
        }
        
        internal static string LblAllRequests {
            get {
                return ResourceManager.GetString("LblAllRequests", resourceCulture);
            }
        }
        
        internal static string LblAllRightsReserved {
            get {
                return ResourceManager.GetString("LblAllRightsReserved", resourceCulture);
            }
        }
        
        internal static string LblAllWidgetsUsed {
            get {
                return ResourceManager.GetString("LblAllWidgetsUsed", resourceCulture);
            }
        }
        
        internal static string LblAmount {
            get {
                return ResourceManager.GetString("LblAmount", resourceCulture);
            }
        }
        
        internal static string LblAmountCannotBeBlank {
            get {
                return ResourceManager.GetString("LblAmountCannotBeBlank", resourceCulture);
            }
        }
        
        internal static string LblAmountDue {
            get {
                return ResourceManager.GetString("LblAmountDue", resourceCulture);
            }
        }
        
        internal static string LblAmountGreaterThanZero {
            get {
                return ResourceManager.GetString("LblAmountGreaterThanZero", resourceCulture);
            }
        }
        
        internal static string LblAmountRequired {
            get {
                return ResourceManager.GetString("LblAmountRequired", resourceCulture);
            }
        }
        
        internal static string LblApplyDiscounts {
            get {
                return ResourceManager.GetString("LblApplyDiscounts", resourceCulture);
            }
        }
        
        internal static string LblApprovals {
            get {
                return ResourceManager.GetString("LblApprovals", resourceCulture);
            }
        }
        
        internal static string LblApproveClaim {
            get {
                return ResourceManager.GetString("LblApproveClaim", resourceCulture);
            }
        }
        
        internal static string LblApprovedAmount {
            get {
                return ResourceManager.GetString("LblApprovedAmount", resourceCulture);
            }
        }
        
        internal static string LblApproveRequest {
            get {
                return ResourceManager.GetString("LblApproveRequest", resourceCulture);
            }
        }
        
        internal static string LblApprovingClaim {
            get {
                return ResourceManager.GetString("LblApprovingClaim", resourceCulture);
            }
        }
        
        internal static string LblApprovingRequest {
            get {
                return ResourceManager.GetString("LblApprovingRequest", resourceCulture);
            }
        }
        
        internal static string LblAssignedTo {
            get {
                return ResourceManager.GetString("LblAssignedTo", resourceCulture);
            }
        }
        
        internal static string LblAtLeastOneRowRequired {
            get {
                return ResourceManager.GetString("LblAtLeastOneRowRequired", resourceCulture);
            }
        }
        
        internal static string LblAttachedQuote {
            get {
                return ResourceManager.GetString("LblAttachedQuote", resourceCulture);
            }
        }

        internal static string LblAttachments {
            get {
                return ResourceManager.GetString("LblAttachments", resourceCulture);
            }
        }

        internal static string LblAttachmentsFor {
            get {
                return ResourceManager.GetString("LblAttachmentsFor", resourceCulture);
            }
        }
        
        internal static string LblAttachmentTypeNotAllowed {
            get {
                return ResourceManager.GetString("LblAttachmentTypeNotAllowed", resourceCulture);
            }
        }
    }
}
