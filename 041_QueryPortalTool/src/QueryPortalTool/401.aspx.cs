namespace QueryPortalTool
{
    using System;
    using System.Web.UI;

    /// <summary>
    /// Class to handle 401 errors.
    /// </summary>
    public partial class _401 : Page
    {
        /// <summary>
        /// Page load event.
        /// </summary>
        /// <param name="sender">Source & sender of the event.</param>
        /// <param name="e">Event Arguments.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
