using System.Web.UI;

namespace Portal.Shared.Controls
{
    /// <summary>
    /// The "e-mail this document" control of the document viewers; its markup sends
    /// DocumentSessionKey, the key under which the page stored the document's HTML
    /// (DocumentEmailSessionManager), to the document e-mail controller.
    /// </summary>
    public class EmailDocument : UserControl
    {
        public string DocumentSessionKey
        {
            get { return ViewState["DocumentSessionKey"] as string; }
            set { ViewState["DocumentSessionKey"] = value; }
        }
    }
}
