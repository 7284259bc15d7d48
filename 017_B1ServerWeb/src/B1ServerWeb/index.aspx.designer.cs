namespace B1ServerWeb
{
    public partial class index
    {
        protected global::System.Web.UI.WebControls.Label lblLogDisplayTitle;
    }
}
