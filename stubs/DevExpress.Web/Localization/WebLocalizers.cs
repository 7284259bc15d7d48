// Stand-in for the DevExpress ASP.NET localizers (DevExpress.Web.Localization), written from the
// suite's callers (040 GridLocalizer, EditorsLocalizer). The ids are those the callers name.
using DevExpress.Utils.Localization;
using DevExpress.Utils.Localization.Internal;

namespace DevExpress.Web.Localization
{
    public enum ASPxGridViewStringId
    {
        FocusedThenFilteredRowFormat, Alt_FilterRowButton, Alt_HeaderFilterButton,
        Alt_HeaderFilterButtonActive, AutoFilterBeginsWith, AutoFilterContains,
        AutoFilterDoesNotContain, AutoFilterEndsWith, AutoFilterEquals, AutoFilterGreater,
        AutoFilterGreaterOrEqual, AutoFilterLess, AutoFilterLessOrEqual, AutoFilterLike,
        AutoFilterLikeToolTip, AutoFilterNotEqual, CommandClearFilter, HeaderFilterCancelButton,
        HeaderFilterOkButton, HeaderFilterSelectAll, HeaderFilterShowAllItem,
        HeaderFilterShowBlanksItem, HeaderFilterShowNonBlanksItem
    }

    public enum ASPxEditorsStringId
    {
        FilterControl_Empty, FilterControl_EmptyEnter, FilterControl_AddCondition,
        FilterControl_AddConditionHint, FilterControl_AddGroup, FilterControl_AddValueHint,
        FilterControl_BetweenAnd, FilterControl_Cancel, FilterControl_ClauseType,
        FilterControl_ClearFilter, FilterControl_GroupType, FilterControl_Not, FilterControl_OK,
        FilterControl_PopupHeaderText, FilterControl_Remove, FilterControl_RemoveHint
    }

    public class ASPxGridViewLocalizer : XtraLocalizer<ASPxGridViewStringId>
    {
        public static void Activate()
        {
            SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<ASPxGridViewStringId>(new ASPxGridViewLocalizer()));
        }

        /// <summary>The text of the active localizer (the built-in one while none is active).</summary>
        public static string GetString(ASPxGridViewStringId id)
        {
            return (Active ?? new ASPxGridViewLocalizer()).GetLocalizedString(id);
        }
    }

    public class ASPxEditorsLocalizer : XtraLocalizer<ASPxEditorsStringId>
    {
        public static void Activate()
        {
            SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<ASPxEditorsStringId>(new ASPxEditorsLocalizer()));
        }

        public static string GetString(ASPxEditorsStringId id)
        {
            return (Active ?? new ASPxEditorsLocalizer()).GetLocalizedString(id);
        }
    }
}
