using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Portals.Shared.Menu
{
    /// <summary>
    /// Represents a menu item.
    /// </summary>
    public interface IMenuItem
    {
        #region Menu Properties
        
        /// <summary>
        /// Identifies the menu; Parent values of other items refer to it, so changing a code
        /// detaches its children.
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// Menu text
        /// </summary>
        string Name { get; set; }

        string DisplayName { get; set; }
        /// <summary>
        /// Code of the sibling this item follows, used for ordering among items under the same
        /// Parent.
        /// </summary>
        string PreviousSibling { get; set; }

        /// <summary>
        /// Parent menu code, leave blank if this menu is a Top Menu
        /// </summary>
        string Parent { get; set; }

        string Type { get; set; }

        /// <summary>
        /// Resource Key to be used for multilanguage support. 
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// If this menu defined as Controller type, then enter the source controller and action in json format like this:
        /// {
        ///     "controller": "AP",
        ///     "action": "ViewPVInvoices"
        /// }
        /// 
        /// Usually anchor html has attribute named target, but since MenuItem will become Model for a View
        /// We cannot set attribute to equal target="blank" due to Razor limitation. <code>@target=""</code> is considered a Directive by Razor
        /// For workaround we rename to target and declare it as a property so that we can grab its value and fill it into html attribute
        /// </summary>
        string Target { get; set; }

        /// <summary>
        /// CSS class apply to this menu
        /// </summary>
        string CssClass { get; set; }
        string Icon { get; set; }
        string Href { get; set; }
        /// <summary>
        /// Flags such as Active, AvailableAll and IsPinned are strings rather than bools, so
        /// callers compare text values.
        /// </summary>
        string Active { get; set; }
        /// <summary>
        /// Holds nested items whose Parent is this item's Code, forming the tree rendered as a
        /// submenu.
        /// </summary>
        List<IMenuItem> Children { get; set; }
        string AvailableAll { get; set; }
        /// <summary>
        /// Dynamic bag of extra values for the view template; members are added at runtime, so none
        /// are guaranteed to exist.
        /// </summary>
        ExpandoObject TemplateProps { get; set; }
        string IsPinned { get; set; }
        string Menu { get; set; }
        string IsoCode { get; set; }
        string BaseUrl { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Compares against another item to detect a duplicate entry before it is added to the
        /// menu.
        /// </summary>
        bool CheckPerfectDup(IMenuItem item);

        #endregion
    }
}
