/*
 * Shows the enabler configuration as XML serialized from EnablerConfig, and lets the user reformat
 * it, check it and save it back. Saving deserializes the text box into EnablerConfig before
 * handing it to the config manager. Format and validate only parse the text; neither checks that
 * it maps onto EnablerConfig.
 */
using System;
using System.IO;
using System.Xml.Linq;
using B1ServerEnabler.Config;
using System.Xml.Serialization;

namespace B1ServerWeb {
    public partial class B1EnablerConfig : System.Web.UI.Page {

        protected void Page_Load(object sender, EventArgs e) {
            // Postbacks skip the reload so that text the user has edited is not replaced by the
            // stored config.
            if (this.IsPostBack) {
                return;
            }
            try {
                var enablerConfig = B1EnablerConfigManager.LoadEnablerConfig();
                XmlSerializer x = new XmlSerializer(typeof(EnablerConfig));
                StringWriter textWriter = new StringWriter();
                x.Serialize(textWriter, enablerConfig);
                this.tbConfigTextbox.Text = textWriter.ToString();
            } catch (Exception ex) {
                this.tbConfigTextbox.Text = "An error occurred while loading the config file: " + ex.ToString() +
                                            ". Please check the Web.Config in the B1ServerWeb project and provide the enabler.config.key value.";
            }
        }

        protected void btnSaveConfig_Click(object sender, EventArgs e) {
            try {
                XmlSerializer x = new XmlSerializer(typeof(EnablerConfig));
                StringReader textReader = new StringReader(tbConfigTextbox.Text);
                // Text that is not well-formed, or that does not match the EnablerConfig shape,
                // throws here. The error is shown in the label and nothing is saved.
                var enablerConfig = (EnablerConfig)x.Deserialize(textReader);
                B1EnablerConfigManager.UpdateEnablerConfig(enablerConfig, false);
                // A successful save clears any earlier error.
                this.lblError.Text = string.Empty;
            } catch (Exception ex) {
                this.lblError.Text = Server.HtmlEncode("An error occurred while saving the config: " + ex.ToString());
            }
        }

        protected void btnFormatXML_Click(object sender, EventArgs e) {
            try {
                XDocument doc = XDocument.Parse(this.tbConfigTextbox.Text);
                // XDocument.ToString re-indents the XML and leaves out any XML declaration.
                this.tbConfigTextbox.Text = doc.ToString();
                this.lblError.Text = string.Empty;
            } catch {
                this.lblError.Text = "Error: Invalid XML";
            }
        }

        protected void btnValidateXML_Click(object sender, EventArgs e) {
            try {
                // Only well-formedness is checked; the parsed document is discarded.
                XDocument doc =  XDocument.Parse(this.tbConfigTextbox.Text);
                this.lblError.Text = "XML is valid!";
            } catch {
                this.lblError.Text = "Error: Invalid XML";
            }
        }
    }


}
