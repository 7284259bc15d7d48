/*
 * Supplies the DevExpress ASPx editors' filter control texts from the AppStrings resources instead
 * of the built-in English ones. Activate installs an instance of this class as the active
 * localizer provider for ASPxEditorsStringId. After that, each time an editor needs a text it
 * calls GetLocalizedString with an id. Listed filter control ids get a resource string, and every
 * other id falls back to the base localizer.
 */
namespace Portals.Shared.ReportEnabler.objects
{
    using System.Web;
    using DevExpress.Utils.Localization;
    using DevExpress.Utils.Localization.Internal;
    using DevExpress.Web.Localization;
    using Resources;

    /// <summary>
    /// LOCALIZER FOR THE FILTER CONTROL TEXTS
    /// </summary>
    public class EditorsLocalizer : ASPxEditorsLocalizer
    {
        /// <summary>
        /// The new modifier hides the base class's static Activate, so callers must call
        /// EditorsLocalizer.Activate by this class name; calling ASPxEditorsLocalizer.Activate runs
        /// the base version and installs no overrides here.
        /// </summary>
        public static new void Activate()
        {
            // The provider keeps this single instance for every later lookup of an
            // ASPxEditorsStringId, until another Activate call replaces it.
            XtraLocalizer<ASPxEditorsStringId>.SetActiveLocalizerProvider(new DefaultActiveLocalizerProvider<ASPxEditorsStringId>(new EditorsLocalizer()));
        }

        public override string GetLocalizedString(ASPxEditorsStringId id)
        {
            // Each case returns a resource property, so the text follows whatever culture the
            // AppStrings resources resolve for the current request.
            switch (id)
            {
                case ASPxEditorsStringId.FilterControl_Empty:
                    return AppStrings.Edit_FilterControl_Empty;
                case ASPxEditorsStringId.FilterControl_EmptyEnter:
                    return AppStrings.Edit_FilterControl_EmptyEnter;
                case ASPxEditorsStringId.FilterControl_AddCondition:
                    return AppStrings.Edit_FilterControl_AddCondition;
                case ASPxEditorsStringId.FilterControl_AddConditionHint:
                    return AppStrings.Edit_FilterControl_AddConditionHint;
                case ASPxEditorsStringId.FilterControl_AddGroup:
                    return AppStrings.Edit_FilterControl_AddGroup;
                case ASPxEditorsStringId.FilterControl_AddValueHint:
                    return AppStrings.Edit_FilterControl_AddValueHint;
                case ASPxEditorsStringId.FilterControl_BetweenAnd:
                    return AppStrings.Edit_FilterControl_BetweenAnd;
                case ASPxEditorsStringId.FilterControl_Cancel:
                    return AppStrings.Edit_FilterControl_Cancel;
                case ASPxEditorsStringId.FilterControl_ClauseType:
                    return AppStrings.Edit_FilterControl_ClauseType;
                case ASPxEditorsStringId.FilterControl_ClearFilter:
                    return AppStrings.Edit_FilterControl_ClearFilter;
                case ASPxEditorsStringId.FilterControl_GroupType:
                    return AppStrings.Edit_FilterControl_GroupType;
                case ASPxEditorsStringId.FilterControl_Not:
                    return AppStrings.Edit_FilterControl_Not;
                case ASPxEditorsStringId.FilterControl_OK:
                    return AppStrings.Edit_FilterControl_OK;
                case ASPxEditorsStringId.FilterControl_PopupHeaderText:
                    return AppStrings.Edit_FilterControl_PopupHeaderText;
                case ASPxEditorsStringId.FilterControl_Remove:
                    return AppStrings.Edit_FilterControl_Remove;
                case ASPxEditorsStringId.FilterControl_RemoveHint:
                    return AppStrings.Edit_FilterControl_AddConditionHint;
                // Ids not listed here, such as non-filter editor texts, keep the DevExpress
                // default returned by the base localizer.
                default:
                    return base.GetLocalizedString(id);
            }
        }
    }
}
