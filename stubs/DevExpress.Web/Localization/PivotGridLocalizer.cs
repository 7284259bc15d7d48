// Stand-in for the DevExpress pivot grid localizer (DevExpress.XtraPivotGrid.Localization), written
// from the suite's caller (040 PivotLocalizer). The ids are those the caller names.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraPivotGrid.Localization
{
    public enum PivotGridStringId
    {
        Alt_BottomPanelOnly1by4Layout, Alt_BottomPanelOnly2by2Layout, Alt_Collapse,
        Alt_ColumnAreaHeaders, Alt_DataAreaHeaders, Alt_DragHideField, Alt_Expand,
        Alt_FieldListHeaders, Alt_FilterAreaHeaders, Alt_FilterButton, Alt_FilterButtonActive,
        Alt_FilterWindowSizeGrip, Alt_LayoutButton, Alt_RowAreaHeaders, Alt_SortedAscending,
        Alt_SortedDescending, Alt_StackedDefaultLayout, Alt_StackedSideBySideLayout,
        Alt_TopPanelOnlyLayout, CellError, ColumnArea, ColumnHeadersCustomization,
        CustomizationFormAddTo, CustomizationFormAvailableFields,
        CustomizationFormBottomPanelOnly1by4, CustomizationFormBottomPanelOnly2by2,
        CustomizationFormCaption, CustomizationFormDeferLayoutUpdate, CustomizationFormHiddenFields,
        CustomizationFormHint, CustomizationFormLayoutButtonTooltip, CustomizationFormListBoxText,
        CustomizationFormStackedDefault, CustomizationFormStackedSideBySide, CustomizationFormText,
        CustomizationFormTopPanelOnly, CustomizationFormUpdate, DataArea, DataFieldCaption,
        DataHeadersCustomization, DrillDownException, EditPrefilter, FilterArea, FilterBlank,
        FilterCancel, FilterHeadersCustomization, FilterInvert, FilterOk, FilterShowAll,
        FilterShowBlanks, GrandTotal, OLAPDrillDownFilterException, OLAPKPIsCaption,
        OLAPKPITypeGoal, OLAPKPITypeStatus, OLAPKPITypeTrend, OLAPKPITypeValue, OLAPKPITypeWeight,
        OLAPMeasuresCaption, OLAPNoOleDbProvidersMessage, PopupMenuClearSorting, PopupMenuCollapse,
        PopupMenuCollapseAll, PopupMenuExpand, PopupMenuExpandAll, PopupMenuFieldOrder,
        PopupMenuHideField, PopupMenuHideFieldList, PopupMenuHidePrefilter, PopupMenuKPIGraphic,
        PopupMenuKPIGraphicCylinder, PopupMenuKPIGraphicFaces, PopupMenuKPIGraphicGauge,
        PopupMenuKPIGraphicNone, PopupMenuKPIGraphicReversedCylinder,
        PopupMenuKPIGraphicReversedGauge, PopupMenuKPIGraphicReversedStatusArrow,
        PopupMenuKPIGraphicReversedThermometer, PopupMenuKPIGraphicRoadSigns,
        PopupMenuKPIGraphicServerDefined, PopupMenuKPIGraphicShapes,
        PopupMenuKPIGraphicStandardArrow, PopupMenuKPIGraphicStatusArrow,
        PopupMenuKPIGraphicThermometer, PopupMenuKPIGraphicTrafficLights,
        PopupMenuKPIGraphicVarianceArrow, PopupMenuMovetoBeginning, PopupMenuMovetoEnd,
        PopupMenuMovetoLeft, PopupMenuMovetoRight, PopupMenuRefreshData,
        PopupMenuRemoveAllSortByColumn, PopupMenuShowExpression, PopupMenuShowFieldList,
        PopupMenuShowPrefilter, PopupMenuSortAscending, PopupMenuSortDescending,
        PopupMenuSortFieldByColumn, PopupMenuSortFieldByRow, PrefilterFormCaption,
        PrefilterInvalidCriteria, PrefilterInvalidProperty, PrintDesigner,
        PrintDesignerCategoryDefault, PrintDesignerCategoryFieldValues,
        PrintDesignerCategoryHeaders, PrintDesignerCategoryLines, PrintDesignerColumnHeaders,
        PrintDesignerDataHeaders, PrintDesignerFilterHeaders, PrintDesignerHeadersOnEveryPage,
        PrintDesignerHorizontalLines, PrintDesignerMergeColumnFieldValues,
        PrintDesignerMergeRowFieldValues, PrintDesignerPageBehavior, PrintDesignerPageOptions,
        PrintDesignerRowHeaders, PrintDesignerUnusedFilterFields, PrintDesignerUsePrintAppearance,
        PrintDesignerVerticalLines, RowArea, RowHeadersCustomization, SearchBoxText, StatusBad,
        StatusGood, StatusNeutral, SummaryAverage, SummaryCount, SummaryCustom,
        SummaryFilterApplyToSpecificLevel, SummaryFilterClearButton, SummaryFilterColumnField,
        SummaryFilterLabelValues, SummaryFilterLegendHidden, SummaryFilterLegendVisible,
        SummaryFilterMaxValueCount, SummaryFilterMaxVisibleCount, SummaryFilterRangeFrom,
        SummaryFilterRangeTo, SummaryFilterRowField, SummaryMax, SummaryMin, SummaryStdDev,
        SummaryStdDevp, SummarySum, SummaryVar, SummaryVarp, TopValueOthersRow, Total, TotalFormat,
        TotalFormatAverage, TotalFormatCount, TotalFormatCustom, TotalFormatMax, TotalFormatMin,
        TotalFormatStdDev, TotalFormatStdDevp, TotalFormatSum, TotalFormatVar, TotalFormatVarp,
        TrendGoingDown, TrendGoingUp, TrendNoChange, ValueError
    }

    public class PivotGridLocalizer : XtraLocalizer<PivotGridStringId>
    {
        /// <summary>The text of the active localizer (the built-in one while none is active).</summary>
        public static string GetString(PivotGridStringId id)
        {
            return (Active ?? new PivotGridLocalizer()).GetLocalizedString(id);
        }
    }
}
