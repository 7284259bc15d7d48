namespace B1CustomerPortal.controls {
    
    
    /// <summary>
    /// HeaderLinks Control
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class which provides the definitions of the declared members. These values are populated by the web server based on the markup
    /// (.aspx, .ascx) associated with an inherited or control. 
    /// </remarks>
    public partial class HeaderLinks {
        
        /// <summary>
        /// hlChangePassword control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlChangePassword;
        
        /// <summary>
        /// logoutBtn control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::B1ClientEnabler.Core.UI.B1LogoutButton logoutBtn;
        
        /// <summary>
        /// hlLogout control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink hlLogout;
    }
}
