using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace B1ClientEnabler.Core.UI
{
    /// <summary>
    /// Primarily used in the menu UserControl.  This item takes the place of a B1DataGrid.
    /// It is used to automatically generated an HTML "a" link to subpages (meant for the menu, only).
    /// </summary>
    [   DefaultProperty("Text"),
        ToolboxData("<{0}:B1SelectableListItem runat=server></{0}:B1SelectableListItem>")
    ]
    public class B1SelectableListItem : WebControl
    {

        #region Constants

        /// <summary>
        /// The name under which this class will store the current page name 
        /// in a session.
        /// </summary>
        public const string CURRENT_PAGE_NAME = "B1ClientEnabler.CurrentPageName";

        #endregion

        #region Public Properties

        [   Bindable(true),
            Category("Appearance"),
            DefaultValue(""),
            Localizable(true)
        ]
        public string Text
        {
            get
            {
                // Unset text reads as an empty string, as do the other string properties here.
                String s = (String)ViewState["Text"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        [ Bindable(true),
            Category("Behavior"),
            DefaultValue(""),
            Localizable(true)
        ]
        public string Href
        {
            get
            {
                String s = (String)ViewState["Href"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["Href"] = value;
            }
        }

        [   Bindable(true),
            Category("Behavior"),
            DefaultValue(""),
            Localizable(true)
        ]
        public string PageName
        {
            get
            {
                String s = (String)ViewState["PageName"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["PageName"] = value;
            }
        }

        /// <summary>
        /// DefaultValue is designer metadata only. When unset, the getter returns an empty string,
        /// so a selected item renders with an empty class attribute.
        /// </summary>
        [   Category("Appearance"),
            DefaultValue("selected"),
            Localizable(true)
        ]
        public string SelectedCssClass
        {
            get
            {
                String s = (String)ViewState["SelectedCssClass"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["SelectedCssClass"] = value;
            }
        }

        [ Category("Appearance"),
            DefaultValue(""),
            Localizable(true)
        ]
        public string NotSelectedCssClass
        {
            get
            {
                String s = (String)ViewState["NotSelectedCssClass"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["NotSelectedCssClass"] = value;
            }
        }

        #endregion

        #region Overridable Properties

        /// <summary>
        /// Return the HTML tag to process for this control.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Renders as an li with the a link inside, so items belong in a ul or ol.
                return HtmlTextWriterTag.Li;
            }
        }
        #endregion

        #region Overridable Methods

        /// <summary>
        /// Generates the HTML for the control's start tag. 
        /// </summary>
        /// <param name="writer">
        /// The HtmlTextWriter that renders the HTML.
        /// </param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (ThisItemIsSelected())
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, SelectedCssClass);
            }
            else
            {
                // Without NotSelectedCssClass, unselected items get no class attribute from this
                // method.
                if (!String.IsNullOrEmpty(NotSelectedCssClass))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, NotSelectedCssClass);
                }
            }
        }


        private bool ThisItemIsSelected() {

            // An item with no PageName is never shown as selected.
            if (String.IsNullOrEmpty(PageName)) {
                return false;
            }

            //get the current name of the page out of a session...
            String currentPageName = (String)this.Context.Session[CURRENT_PAGE_NAME];
            // The current page name must be put in session under CURRENT_PAGE_NAME elsewhere;
            // without it nothing is selected. The match ignores case using current-culture rules.
            if (String.IsNullOrEmpty(currentPageName)) {
                return false;
            }
            
            //compare them ignoring case
            return currentPageName.Equals(PageName, StringComparison.CurrentCultureIgnoreCase);

        }

        /// <summary>
        /// Renders the contents of the control to the specified writer. This method is used 
        /// primarily by control developers.
        /// </summary>
        /// <param name="output">
        /// A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML 
        /// content on the client.
        /// </param>
        protected override void RenderContents(HtmlTextWriter output)
        {
            // ResolveClientUrl turns an app-relative "~/page.aspx" into a path the browser can
            // follow from the current page.
            output.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(Href));
            output.RenderBeginTag(HtmlTextWriterTag.A);
            // Text is HTML-encoded, so "<b>" shows as the literal "&lt;b&gt;" rather than bold.
            output.WriteEncodedText(Text);
            output.RenderEndTag();

        }
        #endregion


    }
}
