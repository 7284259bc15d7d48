/*
 * Supplies the DevExpress ASPx grid view's filter texts from the AppStrings resources. These cover
 * the filter row and header filter buttons and their alternate texts, the auto-filter condition
 * names, the clear filter command and the header filter popup items. Activate registers an
 * instance of this class as the active localizer provider for ASPxGridViewStringId. The grid then
 * calls GetLocalizedString for each text id it shows. Ids in the switch come from resources, and
 * all others are delegated to the base localizer.
 */
namespace Portals.Shared.ReportEnabler.objects
{
    using System.Web;
    using DevExpress.Utils.Localization;
    using DevExpress.Utils.Localization.Internal;
    using DevExpress.Web.Localization;
    using Resources;

    /// <summary>
    /// LOCALIZER FOR THE GRID FILTER TEXTS
    /// </summary>
    public class GridLocalizer : ASPxGridViewLocalizer
    {
        /// <summary>
        /// Because this static method hides the base one with new, it only takes effect when called
        /// as GridLocalizer.Activate; the editors localizer is separate and needs its own Activate
        /// call.
        /// </summary>
        public static new void Activate()
        {
            // One GridLocalizer instance is wrapped and shared by all later grid text lookups
            // until the provider is replaced.
            XtraLocalizer<ASPxGridViewStringId>.SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<ASPxGridViewStringId>(new GridLocalizer()));
        }

        public override string GetLocalizedString(ASPxGridViewStringId id)
        {
            // For example, when the grid asks for AutoFilterContains, the switch returns
            // AppStrings.Grid_AutoFilterContains, the value stored in the resources for the
            // current culture.
            switch (id)
            {
                case ASPxGridViewStringId.FocusedThenFilteredRowFormat:
                    return AppStrings.Grid_Alt_FilterRowButton;
                case ASPxGridViewStringId.Alt_FilterRowButton:
                    return AppStrings.Grid_Alt_FilterRowButton;
                case ASPxGridViewStringId.Alt_HeaderFilterButton:
                    return AppStrings.Grid_Alt_HeaderFilterButton;
                case ASPxGridViewStringId.Alt_HeaderFilterButtonActive:
                    return AppStrings.Grid_Alt_HeaderFilterButtonActive;
                // The AutoFilter ids name the condition choices offered by the grid's filter row,
                // from BeginsWith through NotEqual.
                case ASPxGridViewStringId.AutoFilterBeginsWith:
                    return AppStrings.Grid_AutoFilterBeginsWith;
                case ASPxGridViewStringId.AutoFilterContains:
                    return AppStrings.Grid_AutoFilterContains;
                case ASPxGridViewStringId.AutoFilterDoesNotContain:
                    return AppStrings.Grid_AutoFilterDoesNotContain;
                case ASPxGridViewStringId.AutoFilterEndsWith:
                    return AppStrings.Grid_AutoFilterEndsWith;
                case ASPxGridViewStringId.AutoFilterEquals:
                    return AppStrings.Grid_AutoFilterEquals;
                case ASPxGridViewStringId.AutoFilterGreater:
                    return AppStrings.Grid_AutoFilterGreater;
                case ASPxGridViewStringId.AutoFilterGreaterOrEqual:
                    return AppStrings.Grid_AutoFilterGreaterOrEqual;
                case ASPxGridViewStringId.AutoFilterLess:
                    return AppStrings.Grid_AutoFilterLess;
                case ASPxGridViewStringId.AutoFilterLessOrEqual:
                    return AppStrings.Grid_AutoFilterLessOrEqual;
                case ASPxGridViewStringId.AutoFilterLike:
                    return AppStrings.Grid_AutoFilterLike;
                case ASPxGridViewStringId.AutoFilterLikeToolTip:
                    return AppStrings.Grid_AutoFilterLikeToolTip;
                case ASPxGridViewStringId.AutoFilterNotEqual:
                    return AppStrings.Grid_AutoFilterNotEqual;
                case ASPxGridViewStringId.CommandClearFilter:
                    return AppStrings.Grid_CommandClearFilter;
                case ASPxGridViewStringId.HeaderFilterCancelButton:
                    return AppStrings.Grid_HeaderFilterCancelButton;
                case ASPxGridViewStringId.HeaderFilterOkButton:
                    return AppStrings.Grid_HeaderFilterOkButton;
                // The HeaderFilter ids cover the header filter popup: its OK and Cancel buttons,
                // select all, and the show all, blanks and non-blanks entries.
                case ASPxGridViewStringId.HeaderFilterSelectAll:
                    return AppStrings.Grid_HeaderFilterSelectAll;
                case ASPxGridViewStringId.HeaderFilterShowAllItem:
                    return AppStrings.Grid_HeaderFilterShowAllItem;
                case ASPxGridViewStringId.HeaderFilterShowBlanksItem:
                    return AppStrings.Grid_HeaderFilterShowBlanksItem;
                case ASPxGridViewStringId.HeaderFilterShowNonBlanksItem:
                    return AppStrings.Grid_HeaderFilterShowNonBlanksItem;
                // Every grid id not handled above, for example paging or grouping texts, falls
                // through to the DevExpress default text.
                default:
                    return base.GetLocalizedString(id);
            }
        }
    }
}
