/*
 * Test page for message calls through the enabler: it loads a mailbox listing, a single message or
 * the schema into tbMessageXML, and posts that box's text to send a message. Every URL starts with
 * the company fragment from the drop-down. Load handlers show the first child of the reply
 * payload, while send shows the whole reply in tbStatus. No handler catches exceptions, so a
 * failed call or an unexpected reply shape propagates out of the page.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using B1ServerEnabler.Util;
using System.Xml.Linq;

namespace B1ServerWeb
{
    public partial class Messages : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Items are added only on the first request, because view state restores them on
            // postbacks.
            if (!this.IsPostBack)
            {
                this.LoadCompanyDropDownList();
            }
        }

        private void LoadCompanyDropDownList()
        {
            var companyList = B1ServerEnabler.Config.B1EnablerConfigManager.EnablerConfig.CompanyList;
            foreach (var c in companyList)
            {
                this.ddlCompany.Items.Add(new System.Web.UI.WebControls.ListItem(c.Name, c.Name));
            }
        }

        /// <summary>
        /// Returns "/" plus the selected company, or an empty string when the selected value is
        /// empty.
        /// </summary>
        private string CompanyURLFragment { 
            get {
                if (this.ddlCompany.SelectedValue != string.Empty)
                {
                    return "/" + this.ddlCompany.SelectedValue;
                }
                return string.Empty;
            }
        }

        protected void btnLoadMessages_Command(object sender, CommandEventArgs e)
        {
            // The button's command name is used as the path segment, so a command name of "inbox"
            // with company "X" requests "/X/message/inbox.aspx".
            XmlDocument doc = EnablerInterfaceUtility.DoEnablerGet(string.Format("{0}/message/{1}.aspx", this.CompanyURLFragment, e.CommandName));
            XElement root = XElement.Load(new XmlNodeReader(doc));
            XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // Takes the first element under payload. If payload has no children, the result is
            // null and the following ToString throws.
            var result = root.Element(ns + "payload").Elements().FirstOrDefault();
            this.tbMessageXML.Text = result.ToString();
            this.lblMessageId.Text = e.CommandName + ":";
        }

        protected void btnLoadMessage_Command(object sender, CommandEventArgs e)
        {
            string messageID = this.tbMsgId.Text.Trim();
            // A blank id returns silently, without a request or a message.
            if (string.IsNullOrEmpty(messageID))
            {
                return;
            }

            XmlDocument doc = EnablerInterfaceUtility.DoEnablerGet(string.Format("{0}/message/{1}.aspx", this.CompanyURLFragment, messageID));
            XElement root = XElement.Load(new XmlNodeReader(doc));
            XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            var result = root.Element(ns + "payload").Elements().FirstOrDefault();
            this.tbMessageXML.Text = result.ToString();
            this.lblMessageId.Text = string.Format("message #{0}:", messageID);
        }

        protected void btnSendMessage_Command(object sender, CommandEventArgs e)
        {
            string url = string.Format("{0}/message/send.aspx", this.CompanyURLFragment);
            // The text box content is posted as typed, and the full reply, status included, is
            // shown.
            XmlDocument doc = EnablerInterfaceUtility.DoEnablerPost(this.tbMessageXML.Text, url);
            XElement results = XElement.Load(new XmlNodeReader(doc));
            this.tbStatus.Text = results.ToString();
        }

        /// <summary>
        /// Handles the Command event of the btnLoadSchema control.
        /// URL in the form {host}/{app context}/{company}/message/schema.aspx
        /// </summary>
        protected void btnLoadSchema_Command(object sender, CommandEventArgs e)
        {
            XmlDocument doc = EnablerInterfaceUtility.DoEnablerGet(string.Format("{0}/message/schema.aspx", this.CompanyURLFragment));
            XElement root = XElement.Load(new XmlNodeReader(doc));
            XNamespace ns = B1ServerEnabler.Utils.WireNamespaces.B1Reply;
            // As with the other loads, only the first payload child is displayed.
            var result = root.Element(ns + "payload").Elements().FirstOrDefault();
            this.tbMessageXML.Text = result.ToString();
            this.lblMessageId.Text = "schema XML:";
        }
}
}
