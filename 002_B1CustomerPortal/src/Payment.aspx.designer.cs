namespace B1CustomerPortal
{
    public partial class Payment
    {
        protected global::System.Web.UI.WebControls.Literal ltlTitle;

        protected global::B1ClientEnabler.Core.UI.B1Validator B1Validator1;

        protected global::B1CustomerPortal.controls.ACHPaymentScreen achPayScreen;

        protected global::B1CustomerPortal.controls.PaymentScreen payScreen;

        protected global::DevExpress.Web.ASPxGridView gridDocuments;
    }
}
