/*
 * Image button that, before rendering, looks up the B1 data source named by XMLDataSourceID,
 * registers itself with it, and reads the displayLink attribute under its XPath for its row. A
 * non-empty link is URL-encoded and added to PostBackUrl as the b1datauri query parameter. The
 * same encoded link is also substituted into OnClientClick as its {0} placeholder. The row comes
 * from the data source's GetRow and is kept in RenderOrder. The edit, code set and choices URI
 * properties are only stored here and never filled from data.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Xml.XPath;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace B1ClientEnabler.Core.UI
{
    public class B1ImageButton : ImageButton, IB1WebControl
    {
        private string xPath = string.Empty;
        private string xmlDataSourceID = string.Empty;
        /// <summary>
        /// Stays -1 until OnPreRender gets the row index from GetRow, and is then passed to the
        /// attribute read for this control.
        /// </summary>
        private int renderOrder = -1;
        private string editURI = string.Empty;
        private string displayURI = string.Empty;
        private string codeSetURI = string.Empty;
        private string choicesURI = string.Empty;
        private string userControlID = string.Empty;

        /// <summary>
        /// Set during OnPreRender and null until then.
        /// </summary>
        private B1DataSource textData;

        protected override void OnPreRender(EventArgs e)
        {
            // Without an XPath the button renders as a plain ImageButton, and no data source is
            // looked up.
            if (xPath.Length > 0)
            {
                // Throws B1ClientEnablerException when the page has no data source with this
                // XMLDataSourceID, so a button with an XPath requires one.
                textData = B1ControlUtility.GetB1DataSourceFromControl(this.Page, this.UserControlID, this.xmlDataSourceID);
                if (textData != null)
                {
                    textData.RegisterControl(this);
                }
                // Empty data leaves RenderOrder at -1 and PostBackUrl untouched.
                if (textData != null && textData.Data.Length > 0)
                {
                    renderOrder = textData.GetRow(this);
                    // Reads the b1Link:displayLink attribute of the node at XPath for this row. An
                    // empty result skips every URL change below.
                    displayURI = textData.ReadXMLNodeValue(xPath + "/@b1Link:displayLink", renderOrder);
                    if (displayURI.Length > 0)
                    {
                        // A PostBackUrl that already carries b1datauri is left alone, so repeated
                        // pre-render passes do not stack the parameter.
                        if (PostBackUrl.IndexOf("b1datauri") < 0)
                        {

                            // Encoding keeps characters such as & and ? inside the link from
                            // splitting the outer query string.
                            string encodedUri = HttpUtility.UrlEncode(displayURI);

                            if (PostBackUrl.IndexOf("b1datauri") < 0)
                            {
                                // Chooses the separator: Edit.aspx becomes
                                // Edit.aspx?b1datauri=..., while Edit.aspx?id=1 becomes
                                // Edit.aspx?id=1&b1datauri=....
                                if (PostBackUrl.IndexOf("?") >= 0)
                                {
                                    PostBackUrl = PostBackUrl + "&b1datauri=" + encodedUri;
                                }
                                else
                                {
                                    PostBackUrl = PostBackUrl + "?b1datauri=" + encodedUri;
                                }
                                if (this.OnClientClick.Length > 0)
                                {
                                    // OnClientClick is treated as a format string, with the
                                    // encoded link as {0}. Any other literal brace in the script
                                    // must be doubled, or string.Format throws FormatException.
                                    this.OnClientClick = string.Format(this.OnClientClick, encodedUri);
                                }

                            }
                        }

                    }
                }
            }
            base.OnPreRender(e);
        }
        #region IB1WebControl Members

        public string UserControlID
        {
            get
            {

                return userControlID;
            }
            set
            {
                userControlID = value;
            }
        }
        public string XMLDataSourceID
        {
            get
            {
                return xmlDataSourceID;
            }
            set
            {
                xmlDataSourceID = value;
            }
        }

        public string XPath
        {
            get
            {
                return xPath;
            }
            set
            {
                xPath = value;
            }
        }

        public B1Cache CacheType
        {
            get
            {

                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public int CacheDuration
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");

            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public B1Data B1Data
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string UniqueXPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region IB1WebControl Members


        /// <summary>
        /// Can be set from outside, but OnPreRender overwrites it whenever the button has an XPath
        /// and non-empty data.
        /// </summary>
        public int RenderOrder
        {
            get
            {
                return renderOrder;
            }
            set
            {
                renderOrder = value;
            }
        }

        #endregion

        #region IB1WebControl Members

        /// <summary>
        /// Gets or sets the choices URI.
        /// </summary>
        /// <value>The choices URI.</value>
        public string ChoicesURI
        {
            get { return choicesURI; }
            set { choicesURI = value; }
        }

        /// <summary>
        /// Gets or sets the code set URI.
        /// </summary>
        /// <value>The code set URI.</value>
        public string CodeSetURI
        {
            get { return codeSetURI; }
            set { codeSetURI = value; }
        }

        /// <summary>
        /// Gets or sets the display URI.
        /// </summary>
        /// <value>The display URI.</value>
        public string DisplayURI
        {
            get { return displayURI; }
            set { displayURI = value; }
        }

        /// <summary>
        /// Gets or sets the edit URI.
        /// </summary>
        /// <value>The edit URI.</value>
        public string EditURI
        {
            get { return editURI; }
            set { editURI = value; }
        }
        #endregion
    }
}
