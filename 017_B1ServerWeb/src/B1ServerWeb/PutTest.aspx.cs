/*
 * Each request uploads the file named by PutTestFile, mapped from an app-relative path, to the
 * PutTestUrl address. It then writes the server's reply, decoded as UTF-8, straight into the page.
 */
using System;
using System.Configuration;
using System.Text;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace B1ServerWeb
{
    public partial class PutTest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                WebClient client = new WebClient();
                byte[] reply = client.UploadFile(ConfigurationManager.AppSettings["PutTestUrl"], Server.MapPath(ConfigurationManager.AppSettings["PutTestFile"]));
                string replyText = Encoding.UTF8.GetString(reply);
                Response.Write(replyText);
            }
            catch(Exception ex)
            {
                // On failure, the exception message and stack trace are written instead of the
                // reply.
                Response.Write("<p>" + ex.Message + "</p>");
                Response.Write("<p>" + ex.StackTrace + "</p>");                
            }
            

        }
    }
}
