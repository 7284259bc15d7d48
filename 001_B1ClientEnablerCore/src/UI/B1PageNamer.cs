/*
 * Keeps a page name in session state under B1ClientEnabler.CurrentPageName, so later requests in
 * the same session can read it back; the getter returns "" when nothing is stored.
 */
using System.Web;
using System.Web.UI;
using System.ComponentModel;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// Keeps the name of the current page in the session.
    /// </summary>
    [
    DefaultProperty("PageName"),
    ToolboxData("<{0}:B1SelectableListItem runat=server></{0}:B1SelectableListItem>"),
    ]
    public class B1PageNamer : Control
    {
        [Bindable(true), Category("Behavior"), DefaultValue(""), Localizable(true)]
        public string PageName
        {
            get
            {
                // The stored value must be a string, or the cast throws InvalidCastException.
                string pageName = (string)Context.Session["B1ClientEnabler.CurrentPageName"];
                if (pageName != null)
                {
                    return pageName;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Context.Session["B1ClientEnabler.CurrentPageName"] = value;
            }
        }
        
    }
}
