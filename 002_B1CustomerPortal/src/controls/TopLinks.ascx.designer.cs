namespace B1CustomerPortal.controls
{
    public partial class TopLinks
    {
        protected B1ClientEnabler.Core.UI.B1SecurityPanel spServiceLink;
        protected System.Web.UI.WebControls.HyperLink hlqlSupport;
        protected System.Web.UI.WebControls.HyperLink hlqlPrint;
        protected B1ClientEnabler.Core.UI.B1SecurityPanel spOrderButton;
        protected System.Web.UI.WebControls.HyperLink hlqlReorder;
        protected System.Web.UI.WebControls.HyperLink hlqlStatement;
        protected System.Web.UI.WebControls.HyperLink hlSearch;
        protected System.Web.UI.WebControls.TextBox docNumTb;
        protected System.Web.UI.WebControls.Button searchBtn;
        protected System.Web.UI.WebControls.HyperLink searchResultsLink;
    }
}
