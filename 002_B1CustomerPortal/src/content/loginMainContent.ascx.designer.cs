namespace B1CustomerPortal.content
{
    public partial class loginMainContent
    {
        protected System.Web.UI.WebControls.Literal hlFirst;
        protected System.Web.UI.WebControls.Literal hlSecond;
        protected System.Web.UI.WebControls.Literal hlThird;
        protected System.Web.UI.WebControls.Literal hlFourth;
    }
}
