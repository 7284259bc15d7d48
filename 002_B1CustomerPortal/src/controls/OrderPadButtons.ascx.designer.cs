namespace B1CustomerPortal.controls {
    
    
    /// <summary>
    /// OrderPadButtons Control
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class which provides the definitions of the declared members. These values are populated by the web server based on the markup
    /// (.aspx, .ascx) associated with an inherited or control. 
    /// </remarks>
    public partial class OrderPadButtons {
        
        /// <summary>
        /// spOrderPadButtons control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::B1ClientEnabler.Core.UI.B1SecurityPanel spOrderPadButtons;
        
        /// <summary>
        /// placeOrderButton control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel placeOrderButton;
        
        /// <summary>
        /// hlPlaceOrder10 control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlPlaceOrder10;
        
        /// <summary>
        /// hlPlaceOrder control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlPlaceOrder;
        
        /// <summary>
        /// spQuotePadButtons control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::B1ClientEnabler.Core.UI.B1SecurityPanel spQuotePadButtons;
        
        /// <summary>
        /// placeQuoteButton control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel placeQuoteButton;
        
        /// <summary>
        /// hlCreateQuote10 control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlCreateQuote10;
        
        /// <summary>
        /// hlCreateQuote control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlCreateQuote;
    }
}
