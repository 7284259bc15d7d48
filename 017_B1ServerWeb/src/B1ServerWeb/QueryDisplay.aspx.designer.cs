namespace B1ServerWeb
{
    public partial class QueryDisplay
    {
        protected global::System.Web.UI.WebControls.GridView grdQueryDisplay;
    }
}
