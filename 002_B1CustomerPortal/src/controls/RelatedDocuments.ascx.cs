namespace B1CustomerPortal.controls
{
    /// <summary>
    /// The related documents block of the invoice and payment viewers (gridDocuments).
    /// </summary>
    public class RelatedDocuments : System.Web.UI.UserControl
    {
    }
}
