using System;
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
                WebClient Client = new WebClient();
                byte[] res = Client.UploadFile("http://testhost.example:4033/files/testpost.pdf", "C:\\Users\\sample.user\\Documents\\BoardingPass.pdf");
                string str = Encoding.UTF8.GetString(res);
                Response.Write(str);
            }
            catch(Exception ex)
            {
                Response.Write("<p>" + ex.Message + "</p>");
                Response.Write("<p>" + ex.StackTrace + "</p>");                
            }
            

        }
    }
}
