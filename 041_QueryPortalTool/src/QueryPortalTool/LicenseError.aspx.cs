namespace QueryPortalTool
{
    using System;

    /// <summary>
    /// The license error class
    /// </summary>
    /// <seealso cref="System.Web.UI.Page" />
    public class LicenseError : System.Web.UI.Page
    {
        /// <summary>
        /// The license string
        /// </summary>
        protected System.Web.UI.WebControls.Literal Literal1;

        /// <summary>
        /// The invalid license
        /// </summary>
        protected System.Web.UI.WebControls.Literal Literal2;

        /// <summary>
        /// The license expired
        /// </summary>
        protected System.Web.UI.WebControls.Literal Literal3;

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_Load(object sender, EventArgs e)
        {           
        }
    }
}
