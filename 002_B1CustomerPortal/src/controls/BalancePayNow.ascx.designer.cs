namespace B1CustomerPortal.controls {
    
    
    /// <summary>
    /// BalancePayNow Control
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class which provides the definitions of the declared members. These values are populated by the web server based on the markup
    /// (.aspx, .ascx) associated with an inherited or control. 
    /// </remarks>
    public partial class BalancePayNow {
        
        /// <summary>
        /// ltlBalance control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Literal ltlBalance;
        
        /// <summary>
        /// ltlBalanceAmount control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Literal ltlBalanceAmount;
        
        /// <summary>
        /// hlPayNow control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlPayNow;
        
        /// <summary>
        /// GlanceData control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::B1ClientEnabler.Core.UI.B1DataSource GlanceData;
    }
}
