namespace B1ServerWeb
{
    public partial class Miscellaneous
    {
        protected global::System.Web.UI.WebControls.Panel pnlMagento;
    }
}
