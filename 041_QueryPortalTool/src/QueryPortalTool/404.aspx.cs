namespace QueryPortalTool
{
    using System;
    using System.Web.UI;

    /// <summary>
    /// Class to handle 404 errors.
    /// </summary>
    public partial class _404 : Page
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
