namespace B1CustomerPortal.controls {
    
    
    /// <summary>
    /// LocaleSelector Control
    /// </summary>
    /// <remarks>
    /// Auto-generated partial class which provides the definitions of the declared members. These values are populated by the web server based on the markup
    /// (.aspx, .ascx) associated with an inherited or control. 
    /// </remarks>
    public partial class LocaleSelector {
        
        /// <summary>
        /// rptLocales control
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Repeater rptLocales;
    }
}
