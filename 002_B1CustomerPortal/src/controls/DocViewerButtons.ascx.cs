namespace B1CustomerPortal.controls
{
    /// <summary>
    /// The action links of the quote viewer (orderButtons), shown inside its B1SecurityPanel.
    /// </summary>
    public class DocViewerButtons : System.Web.UI.UserControl
    {
    }
}
