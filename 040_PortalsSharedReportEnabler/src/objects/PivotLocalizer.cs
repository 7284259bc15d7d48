/*
 * Replaces the pivot grid's built-in interface text with strings taken from the application's
 * AppStrings resources. Activate installs a new PivotLocalizer as the active localizer for
 * PivotGridStringId, and from then on the grid gets its captions, menu items, tooltips and
 * messages from GetLocalizedString. That method maps each listed identifier to a Pivot_ resource
 * property, and any identifier without a case falls back to the base PivotGridLocalizer text.
 * Activate has to run before the grid asks for its strings; text requested earlier comes from
 * whatever localizer was active at that time.
 */
using DevExpress.XtraPivotGrid.Localization;
using DevExpress.Utils.Localization.Internal;
using DevExpress.Utils.Localization;
using System.Web;

namespace Portals.Shared.ReportEnabler.objects
{
    public class PivotLocalizer : PivotGridLocalizer
    {
        /// <summary>
        /// Static, so it can be called once at startup without an instance. Each call builds a
        /// fresh PivotLocalizer and replaces the provider already set, so a repeated call installs
        /// an identical localizer again.
        /// </summary>
        public static void Activate()
        {
            // The setter is static on XtraLocalizer, so the localizer applies to every pivot grid
            // that looks up PivotGridStringId text, not to one grid instance.
            // DefaultActiveLocalizerProvider is the wrapper through which it hands this instance
            // out.
            XtraLocalizer<PivotGridStringId>.SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<PivotGridStringId>(new PivotLocalizer()));
        }
        /// <summary>
        /// Nothing is cached in this class. Each call reads the AppStrings property again, so the
        /// returned text is whatever the resource class yields at the moment of the call.
        /// </summary>
        public override string GetLocalizedString(PivotGridStringId id)
        {
            // Each case returns at once, so case order has no effect on the result. A resource
            // property named in a case must exist on AppStrings or the project will not compile,
            // which catches a typo before run time.
            switch (id)
            {
                // As a rule, the resource name is the enum member's name with a Pivot_ prefix. For
                // example, Alt_BottomPanelOnly1by4Layout reads
                // Pivot_Alt_BottomPanelOnly1by4Layout. Following the rule makes it quick to pair a
                // case with its resource entry.
                case PivotGridStringId.Alt_BottomPanelOnly1by4Layout:
                    return Resources.AppStrings.Pivot_Alt_BottomPanelOnly1by4Layout;
                case PivotGridStringId.Alt_BottomPanelOnly2by2Layout:
                    return Resources.AppStrings.Pivot_Alt_BottomPanelOnly2by2Layout;
                case PivotGridStringId.Alt_Collapse:
                    return Resources.AppStrings.Pivot_Alt_Collapse;
                case PivotGridStringId.Alt_ColumnAreaHeaders:
                    return Resources.AppStrings.Pivot_Alt_ColumnAreaHeaders;
                case PivotGridStringId.Alt_DataAreaHeaders:
                    return Resources.AppStrings.Pivot_Alt_DataAreaHeaders;
                case PivotGridStringId.Alt_DragHideField:
                    return Resources.AppStrings.Pivot_Alt_DragHideField;
                // Alt_Expand and Alt_Collapse are separate identifiers, so each needs its own
                // resource entry to be translated.
                case PivotGridStringId.Alt_Expand:
                    return Resources.AppStrings.Pivot_Alt_Expand;
                case PivotGridStringId.Alt_FieldListHeaders:
                    return Resources.AppStrings.Pivot_Alt_FieldListHeaders;
                case PivotGridStringId.Alt_FilterAreaHeaders:
                    return Resources.AppStrings.Pivot_Alt_FilterAreaHeaders;
                case PivotGridStringId.Alt_FilterButton:
                    return Resources.AppStrings.Pivot_Alt_FilterButton;
                // FilterButton and FilterButtonActive are separate identifiers with separate
                // resources, so the two states can carry different wording. Translating only one
                // leaves the other reading the resource's neutral text.
                case PivotGridStringId.Alt_FilterButtonActive:
                    return Resources.AppStrings.Pivot_Alt_FilterButtonActive;
                case PivotGridStringId.Alt_FilterWindowSizeGrip:
                    return Resources.AppStrings.Pivot_Alt_FilterWindowSizeGrip;
                case PivotGridStringId.Alt_LayoutButton:
                    return Resources.AppStrings.Pivot_Alt_LayoutButton;
                case PivotGridStringId.Alt_RowAreaHeaders:
                    return Resources.AppStrings.Pivot_Alt_RowAreaHeaders;
                case PivotGridStringId.Alt_SortedAscending:
                    return Resources.AppStrings.Pivot_Alt_SortedAscending;
                case PivotGridStringId.Alt_SortedDescending:
                    return Resources.AppStrings.Pivot_Alt_SortedDescending;
                // The layout names appear twice: once among these Alt_ entries and again in the
                // CustomizationForm entries below. A change of wording for one layout therefore
                // touches two resource entries.
                case PivotGridStringId.Alt_StackedDefaultLayout:
                    return Resources.AppStrings.Pivot_Alt_StackedDefaultLayout;
                case PivotGridStringId.Alt_StackedSideBySideLayout:
                    return Resources.AppStrings.Pivot_Alt_StackedSideBySideLayout;
                case PivotGridStringId.Alt_TopPanelOnlyLayout:
                    return Resources.AppStrings.Pivot_Alt_TopPanelOnlyLayout;
                // CellError is mapped here and ValueError near the end of the switch. They are
                // distinct identifiers and read distinct resources.
                case PivotGridStringId.CellError:
                    return Resources.AppStrings.Pivot_CellError;
                case PivotGridStringId.ColumnArea:
                    return Resources.AppStrings.Pivot_ColumnArea;
                case PivotGridStringId.ColumnHeadersCustomization:
                    return Resources.AppStrings.Pivot_ColumnHeadersCustomization;
                // The CustomizationForm cases cover the field-list window, from its caption and
                // hint to its buttons and layout choices. All of them resolve through the same
                // Pivot_ naming as the rest.
                case PivotGridStringId.CustomizationFormAddTo:
                    return Resources.AppStrings.Pivot_CustomizationFormAddTo;
                case PivotGridStringId.CustomizationFormAvailableFields:
                    return Resources.AppStrings.Pivot_CustomizationFormAvailableFields;
                case PivotGridStringId.CustomizationFormBottomPanelOnly1by4:
                    return Resources.AppStrings.Pivot_CustomizationFormBottomPanelOnly1by4;
                case PivotGridStringId.CustomizationFormBottomPanelOnly2by2:
                    return Resources.AppStrings.Pivot_CustomizationFormBottomPanelOnly2by2;
                case PivotGridStringId.CustomizationFormCaption:
                    return Resources.AppStrings.Pivot_CustomizationFormCaption;
                // DeferLayoutUpdate and Update are separate entries, so the check-box label and
                // the button it enables are translated independently.
                case PivotGridStringId.CustomizationFormDeferLayoutUpdate:
                    return Resources.AppStrings.Pivot_CustomizationFormDeferLayoutUpdate;
                case PivotGridStringId.CustomizationFormHiddenFields:
                    return Resources.AppStrings.Pivot_CustomizationFormHiddenFields;
                case PivotGridStringId.CustomizationFormHint:
                    return Resources.AppStrings.Pivot_CustomizationFormHint;
                case PivotGridStringId.CustomizationFormLayoutButtonTooltip:
                    return Resources.AppStrings.Pivot_CustomizationFormLayoutButtonTooltip;
                case PivotGridStringId.CustomizationFormListBoxText:
                    return Resources.AppStrings.Pivot_CustomizationFormListBoxText;
                case PivotGridStringId.CustomizationFormStackedDefault:
                    return Resources.AppStrings.Pivot_CustomizationFormStackedDefault;
                case PivotGridStringId.CustomizationFormStackedSideBySide:
                    return Resources.AppStrings.Pivot_CustomizationFormStackedSideBySide;
                case PivotGridStringId.CustomizationFormText:
                    return Resources.AppStrings.Pivot_CustomizationFormText;
                case PivotGridStringId.CustomizationFormTopPanelOnly:
                    return Resources.AppStrings.Pivot_CustomizationFormTopPanelOnly;
                case PivotGridStringId.CustomizationFormUpdate:
                    return Resources.AppStrings.Pivot_CustomizationFormUpdate;
                case PivotGridStringId.DataArea:
                    return Resources.AppStrings.Pivot_DataArea;
                case PivotGridStringId.DataFieldCaption:
                    return Resources.AppStrings.Pivot_DataFieldCaption;
                case PivotGridStringId.DataHeadersCustomization:
                    return Resources.AppStrings.Pivot_DataHeadersCustomization;
                // Messages such as DrillDownException, OLAPDrillDownFilterException and the
                // Prefilter errors are returned as plain text. This method adds no detail of its
                // own, so the resource text is the whole message the grid passes on.
                case PivotGridStringId.DrillDownException:
                    return Resources.AppStrings.Pivot_DrillDownException;
                case PivotGridStringId.EditPrefilter:
                    return Resources.AppStrings.Pivot_EditPrefilter;
                case PivotGridStringId.FilterArea:
                    return Resources.AppStrings.Pivot_FilterArea;
                // The Filter cases supply the filter drop-down's entries and buttons. FilterBlank
                // and FilterShowBlanks are separate identifiers with separate resources.
                case PivotGridStringId.FilterBlank:
                    return Resources.AppStrings.Pivot_FilterBlank;
                case PivotGridStringId.FilterCancel:
                    return Resources.AppStrings.Pivot_FilterCancel;
                case PivotGridStringId.FilterHeadersCustomization:
                    return Resources.AppStrings.Pivot_FilterHeadersCustomization;
                case PivotGridStringId.FilterInvert:
                    return Resources.AppStrings.Pivot_FilterInvert;
                case PivotGridStringId.FilterOk:
                    return Resources.AppStrings.Pivot_FilterOk;
                case PivotGridStringId.FilterShowAll:
                    return Resources.AppStrings.Pivot_FilterShowAll;
                case PivotGridStringId.FilterShowBlanks:
                    return Resources.AppStrings.Pivot_FilterShowBlanks;
                // GrandTotal, Total and the TotalFormat family are separate identifiers. The
                // TotalFormat texts are returned unformatted, so any placeholder the grid expects
                // to fill must already be in the resource text.
                case PivotGridStringId.GrandTotal:
                    return Resources.AppStrings.Pivot_GrandTotal;
                // The OLAP cases are mapped whatever the grid is bound to, since this method never
                // sees the binding. The KPI type names, measures caption and provider message all
                // follow the same Pivot_ rule.
                case PivotGridStringId.OLAPDrillDownFilterException:
                    return Resources.AppStrings.Pivot_OLAPDrillDownFilterException;
                case PivotGridStringId.OLAPKPIsCaption:
                    return Resources.AppStrings.Pivot_OLAPKPIsCaption;
                case PivotGridStringId.OLAPKPITypeGoal:
                    return Resources.AppStrings.Pivot_OLAPKPITypeGoal;
                case PivotGridStringId.OLAPKPITypeStatus:
                    return Resources.AppStrings.Pivot_OLAPKPITypeStatus;
                case PivotGridStringId.OLAPKPITypeTrend:
                    return Resources.AppStrings.Pivot_OLAPKPITypeTrend;
                case PivotGridStringId.OLAPKPITypeValue:
                    return Resources.AppStrings.Pivot_OLAPKPITypeValue;
                case PivotGridStringId.OLAPKPITypeWeight:
                    return Resources.AppStrings.Pivot_OLAPKPITypeWeight;
                case PivotGridStringId.OLAPMeasuresCaption:
                    return Resources.AppStrings.Pivot_OLAPMeasuresCaption;
                case PivotGridStringId.OLAPNoOleDbProvidersMessage:
                    return Resources.AppStrings.Pivot_OLAPNoOleDbProvidersMessage;
                // The PopupMenu cases cover the grid's context menu: sorting, expand and collapse,
                // field order, the field list and the prefilter. Each entry gets its own resource.
                case PivotGridStringId.PopupMenuClearSorting:
                    return Resources.AppStrings.Pivot_PopupMenuClearSorting;
                case PivotGridStringId.PopupMenuCollapse:
                    return Resources.AppStrings.Pivot_PopupMenuCollapse;
                case PivotGridStringId.PopupMenuCollapseAll:
                    return Resources.AppStrings.Pivot_PopupMenuCollapseAll;
                case PivotGridStringId.PopupMenuExpand:
                    return Resources.AppStrings.Pivot_PopupMenuExpand;
                case PivotGridStringId.PopupMenuExpandAll:
                    return Resources.AppStrings.Pivot_PopupMenuExpandAll;
                case PivotGridStringId.PopupMenuFieldOrder:
                    return Resources.AppStrings.Pivot_PopupMenuFieldOrder;
                case PivotGridStringId.PopupMenuHideField:
                    return Resources.AppStrings.Pivot_PopupMenuHideField;
                case PivotGridStringId.PopupMenuHideFieldList:
                    return Resources.AppStrings.Pivot_PopupMenuHideFieldList;
                case PivotGridStringId.PopupMenuHidePrefilter:
                    return Resources.AppStrings.Pivot_PopupMenuHidePrefilter;
                // The KPI graphic names label a list of indicator styles. PopupMenuKPIGraphic
                // itself reads a separate resource from the individual styles that follow it.
                case PivotGridStringId.PopupMenuKPIGraphic:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphic;
                case PivotGridStringId.PopupMenuKPIGraphicCylinder:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicCylinder;
                case PivotGridStringId.PopupMenuKPIGraphicFaces:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicFaces;
                case PivotGridStringId.PopupMenuKPIGraphicGauge:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicGauge;
                case PivotGridStringId.PopupMenuKPIGraphicNone:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicNone;
                case PivotGridStringId.PopupMenuKPIGraphicReversedCylinder:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicReversedCylinder;
                case PivotGridStringId.PopupMenuKPIGraphicReversedGauge:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicReversedGauge;
                case PivotGridStringId.PopupMenuKPIGraphicReversedStatusArrow:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicStatusArrow;
                case PivotGridStringId.PopupMenuKPIGraphicReversedThermometer:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicThermometer;
                case PivotGridStringId.PopupMenuKPIGraphicRoadSigns:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicRoadSigns;
                case PivotGridStringId.PopupMenuKPIGraphicServerDefined:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicServerDefined;
                case PivotGridStringId.PopupMenuKPIGraphicShapes:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicShapes;
                case PivotGridStringId.PopupMenuKPIGraphicStandardArrow:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicStandardArrow;
                case PivotGridStringId.PopupMenuKPIGraphicStatusArrow:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicStatusArrow;
                case PivotGridStringId.PopupMenuKPIGraphicThermometer:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicThermometer;
                case PivotGridStringId.PopupMenuKPIGraphicTrafficLights:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicTrafficLights;
                case PivotGridStringId.PopupMenuKPIGraphicVarianceArrow:
                    return Resources.AppStrings.Pivot_PopupMenuKPIGraphicVarianceArrow;
                // The four Moveto entries are independent resources, so the field-order submenu
                // can be worded as a set.
                case PivotGridStringId.PopupMenuMovetoBeginning:
                    return Resources.AppStrings.Pivot_PopupMenuMovetoBeginning;
                case PivotGridStringId.PopupMenuMovetoEnd:
                    return Resources.AppStrings.Pivot_PopupMenuMovetoEnd;
                case PivotGridStringId.PopupMenuMovetoLeft:
                    return Resources.AppStrings.Pivot_PopupMenuMovetoLeft;
                case PivotGridStringId.PopupMenuMovetoRight:
                    return Resources.AppStrings.Pivot_PopupMenuMovetoRight;
                case PivotGridStringId.PopupMenuRefreshData:
                    return Resources.AppStrings.Pivot_PopupMenuRefreshData;
                // RemoveAllSortByColumn and the two SortFieldBy entries are separate identifiers,
                // so the sort-by-summary commands can be translated apart from plain ascending and
                // descending sorting.
                case PivotGridStringId.PopupMenuRemoveAllSortByColumn:
                    return Resources.AppStrings.Pivot_PopupMenuRemoveAllSortByColumn;
                case PivotGridStringId.PopupMenuShowExpression:
                    return Resources.AppStrings.Pivot_PopupMenuShowExpression;
                case PivotGridStringId.PopupMenuShowFieldList:
                    return Resources.AppStrings.Pivot_PopupMenuShowFieldList;
                case PivotGridStringId.PopupMenuShowPrefilter:
                    return Resources.AppStrings.Pivot_PopupMenuShowPrefilter;
                case PivotGridStringId.PopupMenuSortAscending:
                    return Resources.AppStrings.Pivot_PopupMenuSortAscending;
                case PivotGridStringId.PopupMenuSortDescending:
                    return Resources.AppStrings.Pivot_PopupMenuSortDescending;
                case PivotGridStringId.PopupMenuSortFieldByColumn:
                    return Resources.AppStrings.Pivot_PopupMenuSortFieldByColumn;
                case PivotGridStringId.PopupMenuSortFieldByRow:
                    return Resources.AppStrings.Pivot_PopupMenuSortFieldByRow;
                // The Prefilter cases give the prefilter dialog its caption and its two validation
                // messages, which reach the user as returned here.
                case PivotGridStringId.PrefilterFormCaption:
                    return Resources.AppStrings.Pivot_PrefilterFormCaption;
                case PivotGridStringId.PrefilterInvalidCriteria:
                    return Resources.AppStrings.Pivot_PrefilterInvalidCriteria;
                case PivotGridStringId.PrefilterInvalidProperty:
                    return Resources.AppStrings.Pivot_PrefilterInvalidProperty;
                // The PrintDesigner cases supply the print options dialog: its title, category
                // names and every check-box label. Each one resolves through the usual Pivot_
                // resource.
                case PivotGridStringId.PrintDesigner:
                    return Resources.AppStrings.Pivot_PrintDesigner;
                case PivotGridStringId.PrintDesignerCategoryDefault:
                    return Resources.AppStrings.Pivot_PrintDesignerCategoryDefault;
                case PivotGridStringId.PrintDesignerCategoryFieldValues:
                    return Resources.AppStrings.Pivot_PrintDesignerCategoryFieldValues;
                case PivotGridStringId.PrintDesignerCategoryHeaders:
                    return Resources.AppStrings.Pivot_PrintDesignerCategoryHeaders;
                case PivotGridStringId.PrintDesignerCategoryLines:
                    return Resources.AppStrings.Pivot_PrintDesignerCategoryLines;
                case PivotGridStringId.PrintDesignerColumnHeaders:
                    return Resources.AppStrings.Pivot_PrintDesignerColumnHeaders;
                case PivotGridStringId.PrintDesignerDataHeaders:
                    return Resources.AppStrings.Pivot_PrintDesignerDataHeaders;
                case PivotGridStringId.PrintDesignerFilterHeaders:
                    return Resources.AppStrings.Pivot_PrintDesignerFilterHeaders;
                case PivotGridStringId.PrintDesignerHeadersOnEveryPage:
                    return Resources.AppStrings.Pivot_PrintDesignerHeadersOnEveryPage;
                case PivotGridStringId.PrintDesignerHorizontalLines:
                    return Resources.AppStrings.Pivot_PrintDesignerHorizontalLines;
                case PivotGridStringId.PrintDesignerMergeColumnFieldValues:
                    return Resources.AppStrings.Pivot_PrintDesignerMergeColumnFieldValues;
                case PivotGridStringId.PrintDesignerMergeRowFieldValues:
                    return Resources.AppStrings.Pivot_PrintDesignerMergeRowFieldValues;
                case PivotGridStringId.PrintDesignerPageBehavior:
                    return Resources.AppStrings.Pivot_PrintDesignerPageBehavior;
                case PivotGridStringId.PrintDesignerPageOptions:
                    return Resources.AppStrings.Pivot_PrintDesignerPageOptions;
                case PivotGridStringId.PrintDesignerRowHeaders:
                    return Resources.AppStrings.Pivot_PrintDesignerRowHeaders;
                case PivotGridStringId.PrintDesignerUnusedFilterFields:
                    return Resources.AppStrings.Pivot_PrintDesignerUnusedFilterFields;
                case PivotGridStringId.PrintDesignerUsePrintAppearance:
                    return Resources.AppStrings.Pivot_PrintDesignerUsePrintAppearance;
                case PivotGridStringId.PrintDesignerVerticalLines:
                    return Resources.AppStrings.Pivot_PrintDesignerVerticalLines;
                // RowArea, ColumnArea, DataArea and FilterArea name the grid's four field areas.
                // Each area also has a HeadersCustomization counterpart, which reads its own
                // resource.
                case PivotGridStringId.RowArea:
                    return Resources.AppStrings.Pivot_RowArea;
                case PivotGridStringId.RowHeadersCustomization:
                    return Resources.AppStrings.Pivot_RowHeadersCustomization;
                // SearchBoxText maps the same way as the other cases.
                case PivotGridStringId.SearchBoxText:
                    return Resources.AppStrings.Pivot_SearchBoxText;
                // The Status and Trend cases are words for KPI states, mapped one to one like the
                // rest.
                case PivotGridStringId.StatusBad:
                    return Resources.AppStrings.Pivot_StatusBad;
                case PivotGridStringId.StatusGood:
                    return Resources.AppStrings.Pivot_StatusGood;
                case PivotGridStringId.StatusNeutral:
                    return Resources.AppStrings.Pivot_StatusNeutral;
                // The Summary names label the aggregate types: average, count, custom, max, min,
                // standard deviation, sum and variance, the last two in sample and population
                // forms. Each name has a TotalFormat counterpart further down.
                case PivotGridStringId.SummaryAverage:
                    return Resources.AppStrings.Pivot_SummaryAverage;
                case PivotGridStringId.SummaryCount:
                    return Resources.AppStrings.Pivot_SummaryCount;
                case PivotGridStringId.SummaryCustom:
                    return Resources.AppStrings.Pivot_SummaryCustom;
                // The SummaryFilter cases supply the labels of the summary filter editor, from
                // range bounds to legend and count limits.
                case PivotGridStringId.SummaryFilterApplyToSpecificLevel:
                    return Resources.AppStrings.Pivot_SummaryFilterApplyToSpecificLevel;
                case PivotGridStringId.SummaryFilterClearButton:
                    return Resources.AppStrings.Pivot_SummaryFilterClearButton;
                case PivotGridStringId.SummaryFilterColumnField:
                    return Resources.AppStrings.Pivot_SummaryFilterColumnField;
                case PivotGridStringId.SummaryFilterLabelValues:
                    return Resources.AppStrings.Pivot_SummaryFilterLabelValues;
                case PivotGridStringId.SummaryFilterLegendHidden:
                    return Resources.AppStrings.Pivot_SummaryFilterLegendHidden;
                case PivotGridStringId.SummaryFilterLegendVisible:
                    return Resources.AppStrings.Pivot_SummaryFilterLegendVisible;
                case PivotGridStringId.SummaryFilterMaxValueCount:
                    return Resources.AppStrings.Pivot_SummaryFilterMaxValueCount;
                case PivotGridStringId.SummaryFilterMaxVisibleCount:
                    return Resources.AppStrings.Pivot_SummaryFilterMaxVisibleCount;
                case PivotGridStringId.SummaryFilterRangeFrom:
                    return Resources.AppStrings.Pivot_SummaryFilterRangeFrom;
                case PivotGridStringId.SummaryFilterRangeTo:
                    return Resources.AppStrings.Pivot_SummaryFilterRangeTo;
                case PivotGridStringId.SummaryFilterRowField:
                    return Resources.AppStrings.Pivot_SummaryFilterRowField;
                case PivotGridStringId.SummaryMax:
                    return Resources.AppStrings.Pivot_SummaryMax;
                case PivotGridStringId.SummaryMin:
                    return Resources.AppStrings.Pivot_SummaryMin;
                case PivotGridStringId.SummaryStdDev:
                    return Resources.AppStrings.Pivot_SummaryStdDev;
                case PivotGridStringId.SummaryStdDevp:
                    return Resources.AppStrings.Pivot_SummaryStdDevp;
                case PivotGridStringId.SummarySum:
                    return Resources.AppStrings.Pivot_SummarySum;
                case PivotGridStringId.SummaryVar:
                    return Resources.AppStrings.Pivot_SummaryVar;
                case PivotGridStringId.SummaryVarp:
                    return Resources.AppStrings.Pivot_SummaryVarp;
                // TopValueOthersRow is the label the grid uses for the row that gathers values
                // outside its top-values limit.
                case PivotGridStringId.TopValueOthersRow:
                    return Resources.AppStrings.Pivot_TopValueOthersRow;
                case PivotGridStringId.Total:
                    return Resources.AppStrings.Pivot_Total;
                case PivotGridStringId.TotalFormat:
                    return Resources.AppStrings.Pivot_TotalFormat;
                // Each TotalFormat variant pairs with a Summary name above. For example,
                // TotalFormatSum goes with SummarySum, so a grid can word a sum total differently
                // from the plain sum label.
                case PivotGridStringId.TotalFormatAverage:
                    return Resources.AppStrings.Pivot_TotalFormatAverage;
                case PivotGridStringId.TotalFormatCount:
                    return Resources.AppStrings.Pivot_TotalFormatCount;
                case PivotGridStringId.TotalFormatCustom:
                    return Resources.AppStrings.Pivot_TotalFormatCustom;
                case PivotGridStringId.TotalFormatMax:
                    return Resources.AppStrings.Pivot_TotalFormatMax;
                case PivotGridStringId.TotalFormatMin:
                    return Resources.AppStrings.Pivot_TotalFormatMin;
                case PivotGridStringId.TotalFormatStdDev:
                    return Resources.AppStrings.Pivot_TotalFormatStdDev;
                case PivotGridStringId.TotalFormatStdDevp:
                    return Resources.AppStrings.Pivot_TotalFormatStdDevp;
                case PivotGridStringId.TotalFormatSum:
                    return Resources.AppStrings.Pivot_TotalFormatSum;
                case PivotGridStringId.TotalFormatVar:
                    return Resources.AppStrings.Pivot_TotalFormatVar;
                case PivotGridStringId.TotalFormatVarp:
                    return Resources.AppStrings.Pivot_TotalFormatVarp;
                // The three Trend cases pair with the three Status cases above; each reads its own
                // resource.
                case PivotGridStringId.TrendGoingDown:
                    return Resources.AppStrings.Pivot_TrendGoingDown;
                case PivotGridStringId.TrendGoingUp:
                    return Resources.AppStrings.Pivot_TrendGoingUp;
                case PivotGridStringId.TrendNoChange:
                    return Resources.AppStrings.Pivot_TrendNoChange;
                case PivotGridStringId.ValueError:
                    return Resources.AppStrings.Pivot_ValueError;
                // Any PivotGridStringId value without a case above falls through to the base
                // localizer. Unlisted identifiers still get the base text instead of a resource
                // string.
                default:
                    return base.GetLocalizedString(id);
            }
        }
    }
}
