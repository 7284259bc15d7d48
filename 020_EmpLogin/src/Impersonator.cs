/*
 * Renders a link only while an impersonation is stored in session. The link is built from the
 * configured URL and text, plus an optional class and click handler.
 */
using System.ComponentModel;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace EmpLogin
{
    [DefaultProperty("Text"), ToolboxData("<{0}:Impersonator runat=server></{0}:Impersonator>")]
    public class Impersonator : WebControl
    {
        public string RedirectURL { get; set; }

        public string Text { get; set; }

        public string CssClass { get; set; }

        public string OnClick { get; set; }

        protected override void RenderContents(HtmlTextWriter output)
        {
            if (Context.Session["IMPERSONATEB1USERSESSIONDATA"] != null)
            {
                string htmlTemplate = @"<a href=""{0}""{1}{2}>{3}</a>";
                // An empty or whitespace CssClass or OnClick leaves that attribute out entirely
                // instead of writing it empty.
                string classArtifact = string.IsNullOrWhiteSpace(CssClass) ? "" : $@" class=""{CssClass}""";
                string onClickArtifact = string.IsNullOrWhiteSpace(OnClick) ? "" : $@" onclick=""{OnClick}""";
                output.Write(string.Format(htmlTemplate, RedirectURL, classArtifact, onClickArtifact, Text));
            }
        }
    }
}
