namespace QueryPortalTool
{
    using System;
    using System.Net;

    /// <summary>
    /// The system error page class
    /// </summary>
    /// <seealso cref="QueryPortalTool.BasePage" />
    public class ErrorPage : BasePage
    {
        /// <summary>
        /// The portal version
        /// </summary>
        protected System.Web.UI.WebControls.Literal Literal2;

        /// <summary>
        /// The error page
        /// </summary>
        protected System.Web.UI.WebControls.Literal ltlErrorPage;

        /// <summary>
        /// The b1webapi literal
        /// </summary>
        protected System.Web.UI.WebControls.Literal b1webapiLiteral;

        /// <summary>
        /// The error literal
        /// </summary>
        protected System.Web.UI.WebControls.Literal errorLiteral;

        /// <summary>
        /// The error page message
        /// </summary>
        protected System.Web.UI.WebControls.Literal ltlErrorPageMessage;

        /// <summary>
        /// The restart application message
        /// </summary>
        protected System.Web.UI.WebControls.Literal ltlRestartApp;

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load" /> event.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Argument.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Assumes the master page contains a control named MyHeader; FindControl returning
            // null would throw here.
            this.Page.Master.FindControl("MyHeader").Visible = false;
            try
            {
                // The stored error decides which message is shown; network failures (WebException
                // or SocketException) get the Web API message.
                if (Application["WELNOTRA_ERR"] != null)
                {
                    Exception err = (Exception)Application["WELNOTRA_ERR"];

                    if (err != null && (err is WebException || err is System.Net.Sockets.SocketException))
                    {
                        b1webapiLiteral.Visible = true;
                        errorLiteral.Visible = false;
                    }
                }
                else
                {
                    b1webapiLiteral.Visible = false;
                    errorLiteral.Visible = true;
                }
            }
            finally
            {
                // The stored error is cleared in all cases so it is shown only once.
                Application.Remove("WELNOTRA_ERR");
            }
        }
    }
}
