// The report enabler's own strings (Portals.Shared.ReportEnabler.Resources.AppStrings): the keys
// 040's code reads, each typed property looking up its own name. Their English texts are in
// AppStrings.resx beside this file, embedded as Portals.Shared.ReportEnabler.Resources.AppStrings.
namespace Portals.Shared.ReportEnabler.Resources {
    internal class AppStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Portals.Shared.ReportEnabler.Resources.AppStrings", typeof(AppStrings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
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

        internal static string Grid_CommandClearFilter {
            get {
                return ResourceManager.GetString("Grid_CommandClearFilter", resourceCulture);
            }
        }

        internal static string Grid_HeaderFilterCancelButton {
            get {
                return ResourceManager.GetString("Grid_HeaderFilterCancelButton", resourceCulture);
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

        internal static string LblAllFieldsRequiredForReport {
            get {
                return ResourceManager.GetString("LblAllFieldsRequiredForReport", resourceCulture);
            }
        }

        internal static string LblSavedLayouts {
            get {
                return ResourceManager.GetString("LblSavedLayouts", resourceCulture);
            }
        }

        internal static string LblUnsupportedDataType {
            get {
                return ResourceManager.GetString("LblUnsupportedDataType", resourceCulture);
            }
        }

        internal static string Pivot_Alt_BottomPanelOnly1by4Layout {
            get {
                return ResourceManager.GetString("Pivot_Alt_BottomPanelOnly1by4Layout", resourceCulture);
            }
        }

        internal static string Pivot_Alt_BottomPanelOnly2by2Layout {
            get {
                return ResourceManager.GetString("Pivot_Alt_BottomPanelOnly2by2Layout", resourceCulture);
            }
        }

        internal static string Pivot_Alt_Collapse {
            get {
                return ResourceManager.GetString("Pivot_Alt_Collapse", resourceCulture);
            }
        }

        internal static string Pivot_Alt_ColumnAreaHeaders {
            get {
                return ResourceManager.GetString("Pivot_Alt_ColumnAreaHeaders", resourceCulture);
            }
        }

        internal static string Pivot_Alt_DataAreaHeaders {
            get {
                return ResourceManager.GetString("Pivot_Alt_DataAreaHeaders", resourceCulture);
            }
        }

        internal static string Pivot_Alt_DragHideField {
            get {
                return ResourceManager.GetString("Pivot_Alt_DragHideField", resourceCulture);
            }
        }

        internal static string Pivot_Alt_Expand {
            get {
                return ResourceManager.GetString("Pivot_Alt_Expand", resourceCulture);
            }
        }

        internal static string Pivot_Alt_FieldListHeaders {
            get {
                return ResourceManager.GetString("Pivot_Alt_FieldListHeaders", resourceCulture);
            }
        }

        internal static string Pivot_Alt_FilterAreaHeaders {
            get {
                return ResourceManager.GetString("Pivot_Alt_FilterAreaHeaders", resourceCulture);
            }
        }

        internal static string Pivot_Alt_FilterButton {
            get {
                return ResourceManager.GetString("Pivot_Alt_FilterButton", resourceCulture);
            }
        }

        internal static string Pivot_Alt_FilterButtonActive {
            get {
                return ResourceManager.GetString("Pivot_Alt_FilterButtonActive", resourceCulture);
            }
        }

        internal static string Pivot_Alt_FilterWindowSizeGrip {
            get {
                return ResourceManager.GetString("Pivot_Alt_FilterWindowSizeGrip", resourceCulture);
            }
        }

        internal static string Pivot_Alt_LayoutButton {
            get {
                return ResourceManager.GetString("Pivot_Alt_LayoutButton", resourceCulture);
            }
        }

        internal static string Pivot_Alt_RowAreaHeaders {
            get {
                return ResourceManager.GetString("Pivot_Alt_RowAreaHeaders", resourceCulture);
            }
        }

        internal static string Pivot_Alt_SortedAscending {
            get {
                return ResourceManager.GetString("Pivot_Alt_SortedAscending", resourceCulture);
            }
        }

        internal static string Pivot_Alt_SortedDescending {
            get {
                return ResourceManager.GetString("Pivot_Alt_SortedDescending", resourceCulture);
            }
        }

        internal static string Pivot_Alt_StackedDefaultLayout {
            get {
                return ResourceManager.GetString("Pivot_Alt_StackedDefaultLayout", resourceCulture);
            }
        }

        internal static string Pivot_Alt_StackedSideBySideLayout {
            get {
                return ResourceManager.GetString("Pivot_Alt_StackedSideBySideLayout", resourceCulture);
            }
        }

        internal static string Pivot_Alt_TopPanelOnlyLayout {
            get {
                return ResourceManager.GetString("Pivot_Alt_TopPanelOnlyLayout", resourceCulture);
            }
        }

        internal static string Pivot_CellError {
            get {
                return ResourceManager.GetString("Pivot_CellError", resourceCulture);
            }
        }

        internal static string Pivot_ColumnArea {
            get {
                return ResourceManager.GetString("Pivot_ColumnArea", resourceCulture);
            }
        }

        internal static string Pivot_ColumnHeadersCustomization {
            get {
                return ResourceManager.GetString("Pivot_ColumnHeadersCustomization", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormAddTo {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormAddTo", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormAvailableFields {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormAvailableFields", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormBottomPanelOnly1by4 {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormBottomPanelOnly1by4", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormBottomPanelOnly2by2 {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormBottomPanelOnly2by2", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormCaption {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormCaption", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormDeferLayoutUpdate {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormDeferLayoutUpdate", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormHiddenFields {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormHiddenFields", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormHint {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormHint", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormLayoutButtonTooltip {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormLayoutButtonTooltip", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormListBoxText {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormListBoxText", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormStackedDefault {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormStackedDefault", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormStackedSideBySide {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormStackedSideBySide", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormText {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormText", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormTopPanelOnly {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormTopPanelOnly", resourceCulture);
            }
        }

        internal static string Pivot_CustomizationFormUpdate {
            get {
                return ResourceManager.GetString("Pivot_CustomizationFormUpdate", resourceCulture);
            }
        }

        internal static string Pivot_DataArea {
            get {
                return ResourceManager.GetString("Pivot_DataArea", resourceCulture);
            }
        }

        internal static string Pivot_DataFieldCaption {
            get {
                return ResourceManager.GetString("Pivot_DataFieldCaption", resourceCulture);
            }
        }

        internal static string Pivot_DataHeadersCustomization {
            get {
                return ResourceManager.GetString("Pivot_DataHeadersCustomization", resourceCulture);
            }
        }

        internal static string Pivot_DrillDownException {
            get {
                return ResourceManager.GetString("Pivot_DrillDownException", resourceCulture);
            }
        }

        internal static string Pivot_EditPrefilter {
            get {
                return ResourceManager.GetString("Pivot_EditPrefilter", resourceCulture);
            }
        }

        internal static string Pivot_FilterArea {
            get {
                return ResourceManager.GetString("Pivot_FilterArea", resourceCulture);
            }
        }

        internal static string Pivot_FilterBlank {
            get {
                return ResourceManager.GetString("Pivot_FilterBlank", resourceCulture);
            }
        }

        internal static string Pivot_FilterCancel {
            get {
                return ResourceManager.GetString("Pivot_FilterCancel", resourceCulture);
            }
        }

        internal static string Pivot_FilterHeadersCustomization {
            get {
                return ResourceManager.GetString("Pivot_FilterHeadersCustomization", resourceCulture);
            }
        }

        internal static string Pivot_FilterInvert {
            get {
                return ResourceManager.GetString("Pivot_FilterInvert", resourceCulture);
            }
        }

        internal static string Pivot_FilterOk {
            get {
                return ResourceManager.GetString("Pivot_FilterOk", resourceCulture);
            }
        }

        internal static string Pivot_FilterShowAll {
            get {
                return ResourceManager.GetString("Pivot_FilterShowAll", resourceCulture);
            }
        }

        internal static string Pivot_FilterShowBlanks {
            get {
                return ResourceManager.GetString("Pivot_FilterShowBlanks", resourceCulture);
            }
        }

        internal static string Pivot_GrandTotal {
            get {
                return ResourceManager.GetString("Pivot_GrandTotal", resourceCulture);
            }
        }

        internal static string Pivot_OLAPDrillDownFilterException {
            get {
                return ResourceManager.GetString("Pivot_OLAPDrillDownFilterException", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPITypeGoal {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPITypeGoal", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPITypeStatus {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPITypeStatus", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPITypeTrend {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPITypeTrend", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPITypeValue {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPITypeValue", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPITypeWeight {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPITypeWeight", resourceCulture);
            }
        }

        internal static string Pivot_OLAPKPIsCaption {
            get {
                return ResourceManager.GetString("Pivot_OLAPKPIsCaption", resourceCulture);
            }
        }

        internal static string Pivot_OLAPMeasuresCaption {
            get {
                return ResourceManager.GetString("Pivot_OLAPMeasuresCaption", resourceCulture);
            }
        }

        internal static string Pivot_OLAPNoOleDbProvidersMessage {
            get {
                return ResourceManager.GetString("Pivot_OLAPNoOleDbProvidersMessage", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuClearSorting {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuClearSorting", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuCollapse {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuCollapse", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuCollapseAll {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuCollapseAll", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuExpand {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuExpand", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuExpandAll {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuExpandAll", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuFieldOrder {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuFieldOrder", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuHideField {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuHideField", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuHideFieldList {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuHideFieldList", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuHidePrefilter {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuHidePrefilter", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphic {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphic", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicCylinder {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicCylinder", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicFaces {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicFaces", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicGauge {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicGauge", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicNone {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicNone", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicReversedCylinder {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicReversedCylinder", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicReversedGauge {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicReversedGauge", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicRoadSigns {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicRoadSigns", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicServerDefined {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicServerDefined", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicShapes {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicShapes", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicStandardArrow {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicStandardArrow", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicStatusArrow {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicStatusArrow", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicThermometer {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicThermometer", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicTrafficLights {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicTrafficLights", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuKPIGraphicVarianceArrow {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuKPIGraphicVarianceArrow", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuMovetoBeginning {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuMovetoBeginning", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuMovetoEnd {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuMovetoEnd", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuMovetoLeft {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuMovetoLeft", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuMovetoRight {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuMovetoRight", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuRefreshData {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuRefreshData", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuRemoveAllSortByColumn {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuRemoveAllSortByColumn", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuShowExpression {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuShowExpression", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuShowFieldList {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuShowFieldList", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuShowPrefilter {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuShowPrefilter", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuSortAscending {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuSortAscending", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuSortDescending {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuSortDescending", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuSortFieldByColumn {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuSortFieldByColumn", resourceCulture);
            }
        }

        internal static string Pivot_PopupMenuSortFieldByRow {
            get {
                return ResourceManager.GetString("Pivot_PopupMenuSortFieldByRow", resourceCulture);
            }
        }

        internal static string Pivot_PrefilterFormCaption {
            get {
                return ResourceManager.GetString("Pivot_PrefilterFormCaption", resourceCulture);
            }
        }

        internal static string Pivot_PrefilterInvalidCriteria {
            get {
                return ResourceManager.GetString("Pivot_PrefilterInvalidCriteria", resourceCulture);
            }
        }

        internal static string Pivot_PrefilterInvalidProperty {
            get {
                return ResourceManager.GetString("Pivot_PrefilterInvalidProperty", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesigner {
            get {
                return ResourceManager.GetString("Pivot_PrintDesigner", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerCategoryDefault {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerCategoryDefault", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerCategoryFieldValues {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerCategoryFieldValues", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerCategoryHeaders {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerCategoryHeaders", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerCategoryLines {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerCategoryLines", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerColumnHeaders {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerColumnHeaders", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerDataHeaders {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerDataHeaders", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerFilterHeaders {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerFilterHeaders", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerHeadersOnEveryPage {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerHeadersOnEveryPage", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerHorizontalLines {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerHorizontalLines", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerMergeColumnFieldValues {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerMergeColumnFieldValues", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerMergeRowFieldValues {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerMergeRowFieldValues", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerPageBehavior {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerPageBehavior", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerPageOptions {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerPageOptions", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerRowHeaders {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerRowHeaders", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerUnusedFilterFields {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerUnusedFilterFields", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerUsePrintAppearance {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerUsePrintAppearance", resourceCulture);
            }
        }

        internal static string Pivot_PrintDesignerVerticalLines {
            get {
                return ResourceManager.GetString("Pivot_PrintDesignerVerticalLines", resourceCulture);
            }
        }

        internal static string Pivot_RowArea {
            get {
                return ResourceManager.GetString("Pivot_RowArea", resourceCulture);
            }
        }

        internal static string Pivot_RowHeadersCustomization {
            get {
                return ResourceManager.GetString("Pivot_RowHeadersCustomization", resourceCulture);
            }
        }

        internal static string Pivot_SearchBoxText {
            get {
                return ResourceManager.GetString("Pivot_SearchBoxText", resourceCulture);
            }
        }

        internal static string Pivot_StatusBad {
            get {
                return ResourceManager.GetString("Pivot_StatusBad", resourceCulture);
            }
        }

        internal static string Pivot_StatusGood {
            get {
                return ResourceManager.GetString("Pivot_StatusGood", resourceCulture);
            }
        }

        internal static string Pivot_StatusNeutral {
            get {
                return ResourceManager.GetString("Pivot_StatusNeutral", resourceCulture);
            }
        }

        internal static string Pivot_SummaryAverage {
            get {
                return ResourceManager.GetString("Pivot_SummaryAverage", resourceCulture);
            }
        }

        internal static string Pivot_SummaryCount {
            get {
                return ResourceManager.GetString("Pivot_SummaryCount", resourceCulture);
            }
        }

        internal static string Pivot_SummaryCustom {
            get {
                return ResourceManager.GetString("Pivot_SummaryCustom", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterApplyToSpecificLevel {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterApplyToSpecificLevel", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterClearButton {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterClearButton", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterColumnField {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterColumnField", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterLabelValues {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterLabelValues", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterLegendHidden {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterLegendHidden", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterLegendVisible {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterLegendVisible", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterMaxValueCount {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterMaxValueCount", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterMaxVisibleCount {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterMaxVisibleCount", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterRangeFrom {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterRangeFrom", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterRangeTo {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterRangeTo", resourceCulture);
            }
        }

        internal static string Pivot_SummaryFilterRowField {
            get {
                return ResourceManager.GetString("Pivot_SummaryFilterRowField", resourceCulture);
            }
        }

        internal static string Pivot_SummaryMax {
            get {
                return ResourceManager.GetString("Pivot_SummaryMax", resourceCulture);
            }
        }

        internal static string Pivot_SummaryMin {
            get {
                return ResourceManager.GetString("Pivot_SummaryMin", resourceCulture);
            }
        }

        internal static string Pivot_SummaryStdDev {
            get {
                return ResourceManager.GetString("Pivot_SummaryStdDev", resourceCulture);
            }
        }

        internal static string Pivot_SummaryStdDevp {
            get {
                return ResourceManager.GetString("Pivot_SummaryStdDevp", resourceCulture);
            }
        }

        internal static string Pivot_SummarySum {
            get {
                return ResourceManager.GetString("Pivot_SummarySum", resourceCulture);
            }
        }

        internal static string Pivot_SummaryVar {
            get {
                return ResourceManager.GetString("Pivot_SummaryVar", resourceCulture);
            }
        }

        internal static string Pivot_SummaryVarp {
            get {
                return ResourceManager.GetString("Pivot_SummaryVarp", resourceCulture);
            }
        }

        internal static string Pivot_TopValueOthersRow {
            get {
                return ResourceManager.GetString("Pivot_TopValueOthersRow", resourceCulture);
            }
        }

        internal static string Pivot_Total {
            get {
                return ResourceManager.GetString("Pivot_Total", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormat {
            get {
                return ResourceManager.GetString("Pivot_TotalFormat", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatAverage {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatAverage", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatCount {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatCount", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatCustom {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatCustom", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatMax {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatMax", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatMin {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatMin", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatStdDev {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatStdDev", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatStdDevp {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatStdDevp", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatSum {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatSum", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatVar {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatVar", resourceCulture);
            }
        }

        internal static string Pivot_TotalFormatVarp {
            get {
                return ResourceManager.GetString("Pivot_TotalFormatVarp", resourceCulture);
            }
        }

        internal static string Pivot_TrendGoingDown {
            get {
                return ResourceManager.GetString("Pivot_TrendGoingDown", resourceCulture);
            }
        }

        internal static string Pivot_TrendGoingUp {
            get {
                return ResourceManager.GetString("Pivot_TrendGoingUp", resourceCulture);
            }
        }

        internal static string Pivot_TrendNoChange {
            get {
                return ResourceManager.GetString("Pivot_TrendNoChange", resourceCulture);
            }
        }

        internal static string Pivot_ValueError {
            get {
                return ResourceManager.GetString("Pivot_ValueError", resourceCulture);
            }
        }
    }
}
