namespace B1ServerWeb
{
    public partial class ItemPriceLookup
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlCompany;
        protected global::System.Web.UI.WebControls.TextBox tbCardCode;
        protected global::System.Web.UI.WebControls.TextBox tbItemCode;
        protected global::System.Web.UI.WebControls.TextBox tbQuantity;
        protected global::System.Web.UI.WebControls.TextBox tbDate;
        protected global::System.Web.UI.WebControls.Button btnLookupSinglePrice;
        protected global::System.Web.UI.WebControls.LinkButton btnLoadMultiSample;
        protected global::System.Web.UI.WebControls.TextBox tbItemPriceQuery;
        protected global::System.Web.UI.WebControls.Button btnLookupMultiPrice;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkURL;
        protected global::System.Web.UI.WebControls.TextBox tbResults;
        protected global::System.Web.UI.WebControls.TextBox tbStatus;
    }
}
